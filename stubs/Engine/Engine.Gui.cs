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
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Gui
{
    public delegate void ButtonCallback();

    public delegate void FocusCallback(CButton button, bool gain);

    public delegate void SpinnerCallback(CSpinner spinner, int spinnerValue);

    public class CLayerParams
    {
        public CPropertyParser GetCustomProperties() => default;
    }

    public class CWindow
    {
        public bool Visible { get; set; }
        public Vector2 Position { get; set; }
        public TAngle Rotation { get; set; }
        public Engine.Graphics.TColor Color { get; set; }
        public Texture2D Texture { get; set; }
        public string TextureName { get; set; }
    }

    public class CLabel : CWindow
    {
        public StringBuilder Text { get; internal set; }
    }

    public class CButton : CWindow
    {
        public bool HasFocus { get; internal set; }
    }

    public class CSpinner : CButton
    {
        public int CurrentIndex { get; set; }
        public int PreviousIndex { get; internal set; }
        public string CurrentLabel { get; internal set; }
        public int MaxLimit { get; set; }
    }

    public class CLayer
    {
        public CLayer(CLayerParams param) { }
        protected internal virtual void OnOpen(object param) { }
        protected internal virtual void OnClose(bool closingAllLayers) { }
        public virtual void Update(TTime elapsed) { }
        protected internal virtual void OnGamePurchased() { }
        public bool IsOpen { get; internal set; }
        public bool IsFadingOut { get; internal set; }
        public bool CaptureInput { get; internal set; }
        public TVector2 Position { get; set; }
        protected internal void CloseThisLayer() { }
        protected internal void AddInputActionGroup(CActionGroup group) { }
        public CWindow GetWindow(string name) => default;
        protected internal void HideWindow(string name, bool hide) { }
        protected internal void ShowWindow(string name, bool show, TTime duration) { }
        protected internal void ClearTimedWindows() { }
        protected internal void ChangeLabelText(string labelName, string text) { }
        protected internal void ChangeLabelText(string labelName, StringBuilder text) { }
        protected internal void SetClippingArea(int x, int y, int width, int height) { }
        protected internal void SetDefaultClippingArea() { }
    }

    public class CMenu : CLayer
    {
        public CMenu(CLayerParams param) : base(param) { }
        public TTime ScrollingDelay { get; set; }
        protected internal void RegisterButtonCallback(string buttonName, ButtonCallback callback) { }
        protected internal void RegisterFocusCallback(string buttonName, FocusCallback callback) { }
        protected internal void RegisterSpinnerCallback(string spinnerName, SpinnerCallback callback) { }
        protected internal void EnableButton(string buttonName, bool enable) { }
        protected internal void ClearFocus() { }
        protected internal void ResetFocus() { }
        protected internal void SetSpinnerValue(string spinnerName, int index) { }
        protected internal void SetSpinnerValue(string spinnerName, string label) { }
        protected internal void SetSpinnerMinLimit(string spinnerName, int minIndex) { }
        protected internal void SetSpinnerLoop(string spinnerName, bool loop) { }
        protected internal string GetSpinnerLabel(string spinnerName) => default;
        protected internal virtual void OnAccept(TAction action, EControllerId controllerId) { }
        protected internal virtual void OnCancel(TAction action, EControllerId controllerId) { }
        protected internal virtual void OnXButtonPressed(TAction action, EControllerId controllerId) { }
        protected internal virtual void OnYButtonPressed(TAction action, EControllerId controllerId) { }
    }

    public class CDialogParams
    {
        public CDialogParams(ButtonCallback onAccept, ButtonCallback onCancel) { }
    }

    public class CDialog : CMenu
    {
        public CDialog(CLayerParams param) : base(param) { }
    }

}
