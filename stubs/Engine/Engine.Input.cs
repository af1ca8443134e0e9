// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Engine;
using Engine.Animation;
using Engine.Audio;
using Engine.Audio.API;
using Engine.Games;
using Engine.Games.API;
using Engine.Games.Action;
using Engine.Games.Resources;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Input
{
    public enum EControllerId
    {
        One = 0,
        Two,
        Three,
        Four,
    }

    public delegate void ActionCallback(TAction action, EControllerId controllerId);

    public struct TAction
    {
        public TAction(EDescriptor descriptor, Keys key, ActionCallback callback) { }
        public TAction(EDescriptor descriptor, Buttons button, ActionCallback callback) { }
        public TAction(EDescriptor descriptor, EMouseButton mouseButton, ActionCallback callback) { }
        public TAction(EDescriptor descriptor, ActionCallback callback) { }
        public TVector2 Analog { get; internal set; }
        public TVector2 MouseMove { get; internal set; }
        public int MouseScroll { get; internal set; }
        public bool IsMouse { get; internal set; }
        public enum EDescriptor
        {
            KeyA,
            KeyH,
            KeyI,
            MouseMove,
            MousePress,
            MouseScroll,
            Gamepad,
            GamepadTrigger,
            GamepadAnalogLeft,
            GamepadAnalogRight,
        }
        public enum EMouseButton
        {
            Left,
            Right,
            Middle,
        }
    }

    public class CActionGroup
    {
        public CActionGroup() { }
        public void AddAction(TAction action) { }
    }

    public interface IController
    {
        bool CanPurchase { get; }
        PlayerIndex PlayerIndex { get; }
        float LeftMotorVibrationAmount { get; set; }
        TTime LeftMotorVibrationTimer { get; set; }
    }

}
