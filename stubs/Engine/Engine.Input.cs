// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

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

    /// <summary>An input binding; also the input event handed to its callback.</summary>
    public struct TAction
    {
        internal EDescriptor Descriptor;
        internal Keys Key;
        internal Buttons Button;
        internal EMouseButton MouseButton;
        internal ActionCallback Callback;

        public TAction(EDescriptor descriptor, Keys key, ActionCallback callback) : this(descriptor, callback)
        {
            Key = key;
        }

        public TAction(EDescriptor descriptor, Buttons button, ActionCallback callback) : this(descriptor, callback)
        {
            Button = button;
        }

        public TAction(EDescriptor descriptor, EMouseButton mouseButton, ActionCallback callback) : this(descriptor, callback)
        {
            MouseButton = mouseButton;
        }

        public TAction(EDescriptor descriptor, ActionCallback callback)
        {
            this = default;
            Descriptor = descriptor;
            Callback = callback;
        }

        public TVector2 Analog { get; internal set; }
        public TVector2 MouseMove { get; internal set; }
        public int MouseScroll { get; internal set; }
        public bool IsMouse { get; internal set; }

        /// <summary>True when this binding listens for that input (same kind and key/button).</summary>
        internal bool Matches(TAction input)
        {
            return Descriptor == input.Descriptor && Key == input.Key && Button == input.Button && MouseButton == input.MouseButton;
        }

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
        internal readonly List<TAction> Actions = new List<TAction>();

        public CActionGroup() { }

        public void AddAction(TAction action) => Actions.Add(action);
    }

    public interface IController
    {
        bool CanPurchase { get; }
        PlayerIndex PlayerIndex { get; }
        float LeftMotorVibrationAmount { get; set; }
        TTime LeftMotorVibrationTimer { get; set; }
    }
}
