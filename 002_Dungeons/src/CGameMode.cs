/*
 * Maps player input to requests on the local character of each controller. When the layer captures
 * input, the constructor builds one action group, with keyboard and mouse bindings on PC and
 * gamepad bindings on every platform, and registers it with the base game mode. Each binding names
 * a callback that looks up the character for the controller that fired it and, if it is a
 * CLocalCharacter, forwards a walk, turn, stop, camera, weapon or attack request. The layer
 * lifecycle overrides only pass through to the base class.
 */
using System;
using Engine.Games.Action;
using Engine.Gui;
using Engine;
using Engine.Graphics;
using Engine.Games;
using Microsoft.Xna.Framework.Input;
using Engine.Sprites;
using Engine.Input;
using Engine.Graphics.Effects;
using Engine.Physics;
using Engine.Gui.API;
using Engine.Graphics.API;
using Engine.Audio.API;
using Engine.Games.Resources;
using Engine.Games.Resources.API;
using Engine.Games.API;

namespace Dungeons
{
    //
    // The game mode, responsible of
    //     handling the player input (not the enemies input)
    // 
    public class CGameMode : Engine.Games.Action.CGameMode
    {
        //
        // CONSTRUCTOR / DESTRUCTOR
        //
        public CGameMode(CLayerParams param)
            : base(param)
	    {
            // Without CaptureInput no player bindings are registered, so none of the callbacks
            // below can fire from this layer.
            if (CaptureInput)
            {
                CActionGroup playerInputGroup = CreatePlayerInputGroup();
                AddInputActionGroup(playerInputGroup);
            }
	    }

        //
        // Layer methods
        //

        override protected void OnOpen(object param)
        {
            // Pure pass-through, as are OnClose, Update and QuitLevel below.
            base.OnOpen(param);
        }

        override protected void OnClose(bool closingAllLayers)
        {
            base.OnClose(closingAllLayers);
        }

        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);
        }

        public override void QuitLevel(bool closingAllLayers)
        {
            base.QuitLevel(closingAllLayers);
        }
            
        protected override IFreeCamera FreeCamera
        {
	        get
	        {
                // The camera named Free is fetched from the camera manager on each access, not
                // cached.
                return CameraManager.GetCamera<IFreeCamera>("Free");
	        }
        }

        //
        // Initialize input action mapping
        // 
        CActionGroup CreatePlayerInputGroup()
        {
	        CActionGroup playerInputGroup = new CActionGroup();

            //
            // Keyboard and mouse 
            // Highest action input priority first (priority increases with the order of adding)
            //
            if (CPlatform.IsPC)
            {
                // 
                // Keyboard 
                // 
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Tab, OnChangeCamera));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.PageUp, OnNextWeapon));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.PageDown, OnPrevWeapon));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Escape, OnPause));
                // W, S, A and D each get two bindings: the KeyH entry walks in a fixed direction
                // and the KeyI entry on the same key calls OnStopWalking.
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.W, OnWalkForwardDigital ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.S, OnWalkBackwardDigital ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.A, OnWalkLeftDigital ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.D, OnWalkRightDigital ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyI, Keys.W, OnStopWalking ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyI, Keys.S, OnStopWalking ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyI, Keys.A, OnStopWalking ));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.KeyI, Keys.D, OnStopWalking ));

                // 
                // Mouse 
                // 
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.MouseMove, TAction.EMouseButton.Left, OnTurnMouse));
                // The left mouse button appears under three descriptors: movement turns, a press
                // fires, and scrolling cycles weapons through OnSwapWeapon.
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.MousePress, TAction.EMouseButton.Left, OnFireWeapon));
                playerInputGroup.AddAction(new TAction(TAction.EDescriptor.MouseScroll, TAction.EMouseButton.Left, OnSwapWeapon));
            }


            //
            // Gamepad 
            // Highest action input priority first (priority increases with the order of adding)
            //

            // Note: The game currently reads *both* digital and analog input simultaneously
            // Meaning that you can press the buttons anytime, to override the analog signal
            Engine.Input.TAction.EDescriptor gamepad = Engine.Input.TAction.EDescriptor.Gamepad;
            Engine.Input.TAction.EDescriptor gamepadTrigger = Engine.Input.TAction.EDescriptor.GamepadTrigger;
            // Pause is reachable from Start and, through the trigger descriptor, from the A
            // button.
            playerInputGroup.AddAction(new TAction(gamepad, Buttons.Start, OnPause));
            playerInputGroup.AddAction(new TAction(gamepadTrigger, Buttons.A, OnPause));

            // Analog
            playerInputGroup.AddAction(new TAction(TAction.EDescriptor.GamepadAnalogLeft, OnWalkAnalog));
            // Left stick drives walking and right stick turning; both pass their analog values
            // straight through, the turn values negated.
            playerInputGroup.AddAction(new TAction(TAction.EDescriptor.GamepadAnalogRight, OnTurnAnalog));
            // Digital

            // fire first weapon
            playerInputGroup.AddAction(new TAction(gamepad, Buttons.RightTrigger, OnFireWeapon));

            // Switch Weapon
            playerInputGroup.AddAction(new TAction(gamepad, Buttons.RightShoulder, OnNextWeapon));
            // The shoulders share OnNextWeapon and OnPrevWeapon with PageUp and PageDown, so they
            // pass the same playing and CanSwapWeapon checks.
            playerInputGroup.AddAction(new TAction(gamepad, Buttons.LeftShoulder, OnPrevWeapon));

            return playerInputGroup;
        }

        //
	    // Move, Turn, Rotate weapon method callbacks 
	    //
        private void OnWalkForwardDigital(TAction action, EControllerId controllerId)
	    {
            // If there is no character for this controller, or it is not a CLocalCharacter, the
            // cast yields null and the input is ignored; every callback below follows this
            // pattern.
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {            
                // Digital walking uses unit vectors: forward (0, 1), backward (0, -1), left (-1,
                // 0), right (1, 0); unlike the camera and weapon callbacks, walking does not check
                // IsPlaying.
                localCharacter.Walk(new TVector2(0, 1));
            }
	    }
        private void OnWalkBackwardDigital(TAction action, EControllerId controllerId)
	    {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {            
                localCharacter.Walk(new TVector2(0, -1));
            }
	    }
        private void OnWalkLeftDigital(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {
                localCharacter.Walk(new TVector2(-1, 0));
            }
        }
        private void OnWalkRightDigital(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {
                localCharacter.Walk(new TVector2(1, 0));
            }
        }
        private void OnWalkAnalog(TAction action, EControllerId controllerId)
	    {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {            
                // Stick values go through unscaled: a stick at (0.5, 0) walks with (0.5, 0) where
                // key D gives (1, 0).
                localCharacter.Walk(new TVector2(action.Analog.X, action.Analog.Y));
            }
	    }
        private void OnStopWalking(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {            
                // Bound to W, S, A and D; it resets the whole linear velocity rather than one
                // direction.
                localCharacter.ResetLinearVelocity();
            }
	    }
	    private void OnTurnAnalog(TAction action, EControllerId controllerId)
	    {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null)
            {            
                // Both axes are negated: a stick at (0.5, 0.2) turns by (-0.5, -0.2).
                localCharacter.Turn(new TVector2(-action.Analog.X, -action.Analog.Y)); 
            }
	    }
	    private void OnTurnMouse(TAction action, EControllerId controllerId)
	    {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            // Mouse movement is scaled by 0.1 with X negated and Y kept: a move of (20, -10) turns
            // by (-2, -1), so mouse X matches the stick's sign but mouse Y does not.
            if (localCharacter != null)
            {            
                // Turn controller sign is negative sometimes, but turn mouse is positive, so set static sensitivity value
                    localCharacter.Turn(new TVector2(action.MouseMove.X * -0.1f, action.MouseMove.Y * 0.1f)); 
            }
	    }

        //
	    // Action method callbacks 
	    //
        private void OnChangeCamera(TAction action, EControllerId controllerId)
	    {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            // Camera switching is ignored while the character is not playing.
            if (localCharacter != null && localCharacter.IsPlaying)
            {            
                localCharacter.ChangeCamera();
            }
        }

        private void OnNextWeapon(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            // Weapon changes need the character to be playing and CanSwapWeapon to be true;
            // OnPrevWeapon and OnSwapWeapon use the same check.
            if (localCharacter != null && localCharacter.IsPlaying && localCharacter.CanSwapWeapon)
            {
                localCharacter.SelectNextWeapon();
            }
        }

        private void OnPrevWeapon(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            if (localCharacter != null && localCharacter.IsPlaying && localCharacter.CanSwapWeapon)
            {
                localCharacter.SelectPreviousWeapon();
            }
        }

        private void OnSwapWeapon(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            // Only mouse actions count; a scroll above zero selects the next weapon, below zero
            // the previous one, and exactly zero does nothing.
            if (localCharacter != null && localCharacter.IsPlaying && localCharacter.CanSwapWeapon && action.IsMouse)
            {
                if (action.MouseScroll > 0)
                {
                    localCharacter.SelectNextWeapon();
                }
                else if (action.MouseScroll < 0)
                {
                    localCharacter.SelectPreviousWeapon();
                }
            }
        }

        private void OnFireWeapon(TAction action, EControllerId controllerId)
        {
            CLocalCharacter localCharacter = GetLocalCharacter(controllerId) as CLocalCharacter;
            // Reached from the left mouse press and the gamepad right trigger; attacks happen only
            // while playing.
            if (localCharacter != null && localCharacter.IsPlaying)
            {
                localCharacter.Attack();
            }
        }
    }
}
