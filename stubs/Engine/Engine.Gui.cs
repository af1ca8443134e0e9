// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Engine.Gui.API;
using Engine.Input;
using Engine.Persistence;

namespace Engine.Gui
{
    public delegate void ButtonCallback();

    public delegate void FocusCallback(CButton button, bool gain);

    public delegate void SpinnerCallback(CSpinner spinner, int spinnerValue);

    /// <summary>A `Layer` element of the data: name, class, windows, custom properties.</summary>
    public class CLayerParams
    {
        internal CLayerParams(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        internal string Name => CDataStore.Text(Element, "Name");

        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
    }

    /// <summary>A window of a layer; a plain one prints its name and text.</summary>
    public class CWindow
    {
        private Vector2 mPosition;
        private TAngle mRotation;
        private bool mPlaced;

        internal string Name;
        internal string Caption;

        public bool Visible { get; set; } = true;
        public Vector2 Position { get => mPosition; set { mPosition = value; mPlaced = true; } }
        public TAngle Rotation { get => mRotation; set { mRotation = value; mPlaced = true; } }
        public Engine.Graphics.TColor Color { get; set; }
        public Texture2D Texture { get; set; }
        public string TextureName { get; set; }

        internal virtual string Describe() => "(" + Name + ") " + Caption;

        internal string Line()
        {
            string line = "  " + Describe().TrimEnd();
            return mPlaced ? line + string.Format(" @{0:0},{1:0} rot {2}", mPosition.X, mPosition.Y, mRotation) : line;
        }
    }

    public class CLabel : CWindow
    {
        public StringBuilder Text { get; } = new StringBuilder();

        internal override string Describe() => Name + ": " + Text.ToString().Replace("\n", " ");
    }

    public class CButton : CWindow
    {
        internal bool Enabled = true;
        internal string Opens;
        internal ButtonCallback Callback;
        internal FocusCallback OnFocus;

        public bool HasFocus { get; internal set; }

        internal override string Describe()
        {
            return "[" + Name + "] " + Caption + (Enabled ? "" : " (disabled)") + (HasFocus ? " <" : "");
        }
    }

    public class CSpinner : CButton
    {
        internal string[] Items;
        internal int MinLimit;
        internal bool Loop = true;
        internal SpinnerCallback OnSpin;

        public int CurrentIndex { get; set; }
        public int PreviousIndex { get; internal set; }
        public string CurrentLabel => CurrentIndex >= 0 && CurrentIndex < Items.Length ? Items[CurrentIndex] : "";
        public int MaxLimit { get; set; }

        internal override string Describe()
        {
            return Name + ": < " + CurrentLabel + " >" + (Enabled ? "" : " (disabled)") + (HasFocus ? " <" : "");
        }
    }

    /// <summary>A screen layer: windows from the data, input groups, timed windows.</summary>
    public class CLayer
    {
        internal readonly CLayerParams Params;
        internal readonly List<CWindow> Windows = new List<CWindow>();
        private readonly List<CActionGroup> mGroups = new List<CActionGroup>();
        private readonly Dictionary<CWindow, float> mTimed = new Dictionary<CWindow, float>();
        private TVector2 mPosition;
        private bool mPlaced;
        /// <summary>"x,y widthxheight", "none" after SetDefaultClippingArea, null while never set.</summary>
        private string mClip;

        public CLayer(CLayerParams param)
        {
            Params = param;
            CaptureInput = CDataStore.Bool(param.Element, "CaptureInput");
            foreach (XElement e in param.Element.Elements("Window"))
            {
                string kind = CDataStore.Text(e, "Kind", "Window");
                CWindow window = kind == "Label" ? new CLabel() : kind == "Button" ? new CButton() : kind == "Spinner" ? new CSpinner() : new CWindow();
                window.Name = CDataStore.Text(e, "Name");
                window.Caption = CDataStore.Text(e, "Text", "");
                window.Visible = CDataStore.Bool(e, "Visible", true);
                if (window is CLabel label)
                    label.Text.Append(window.Caption);
                if (window is CButton button)
                    button.Opens = CDataStore.Text(e, "Opens");
                if (window is CSpinner spinner)
                {
                    spinner.Items = CDataStore.Text(e, "Items", "").Split(',');
                    spinner.MaxLimit = spinner.Items.Length - 1;
                }
                Windows.Add(window);
            }
        }

        internal string Name => Params.Name;

        protected internal virtual void OnOpen(object param) { }

        protected internal virtual void OnClose(bool closingAllLayers) { }

        public virtual void Update(TTime elapsed)
        {
            foreach (CWindow window in mTimed.Keys.ToList())
            {
                mTimed[window] -= elapsed.FloatSeconds;
                if (mTimed[window] <= 0)
                {
                    window.Visible = false;
                    mTimed.Remove(window);
                }
            }
        }

        protected internal virtual void OnGamePurchased() { }

        public bool IsOpen { get; internal set; }
        public bool IsFadingOut => false;
        public bool CaptureInput { get; internal set; }
        public TVector2 Position { get => mPosition; set { mPosition = value; mPlaced = true; } }

        protected internal void CloseThisLayer() => LayerManager.CloseLayer(Name);

        protected internal void AddInputActionGroup(CActionGroup group) => mGroups.Add(group);

        /// <summary>Calls every binding of this layer that matches the input.</summary>
        internal void Dispatch(TAction input)
        {
            List<TAction> matches = mGroups.SelectMany(g => g.Actions).Where(a => a.Matches(input)).ToList();
            foreach (TAction action in matches)
                action.Callback(input, EControllerId.One);
            (this as CMenu)?.FinishCancel();
        }

        public CWindow GetWindow(string name) => Windows.FirstOrDefault(w => w.Name == name);

        protected internal void HideWindow(string name, bool hide)
        {
            CWindow window = GetWindow(name);
            if (window != null)
                window.Visible = !hide;
        }

        protected internal void ShowWindow(string name, bool show, TTime duration)
        {
            CWindow window = GetWindow(name);
            if (window == null)
                return;
            window.Visible = show;
            if (show && duration.FloatSeconds > 0)
                mTimed[window] = duration.FloatSeconds;
        }

        protected internal void ClearTimedWindows()
        {
            foreach (CWindow window in mTimed.Keys)
                window.Visible = false;
            mTimed.Clear();
        }

        protected internal void ChangeLabelText(string labelName, string text)
        {
            if (GetWindow(labelName) is CLabel label)
                label.Text.Clear().Append(text);
        }

        protected internal void ChangeLabelText(string labelName, StringBuilder text) => ChangeLabelText(labelName, text.ToString());

        protected internal void SetClippingArea(int x, int y, int width, int height) => mClip = x + "," + y + " " + width + "x" + height;

        protected internal void SetDefaultClippingArea() => mClip = "none";

        /// <summary>Prints the layer: its name, position and clip where set, then its visible windows.</summary>
        internal virtual void Print(TextWriter output)
        {
            string position = mPlaced ? string.Format(" @{0:0},{1:0}", mPosition.X, mPosition.Y) : "";
            output.WriteLine("== " + Name + position + (mClip == null ? "" : " clip " + mClip));
            foreach (CWindow window in Windows.Where(w => w.Visible && !(w is CLabel label && label.Text.ToString().Trim().Length == 0)))
                output.WriteLine(window.Line());
        }
    }

    /// <summary>A layer with focusable buttons and spinners; pad A/B/X/Y and Enter/Escape.</summary>
    public class CMenu : CLayer
    {
        private CButton mFocus;

        public CMenu(CLayerParams param) : base(param)
        {
            CActionGroup group = new CActionGroup();
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.A, OnAccept));
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.B, OnCancel));
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.X, OnXButtonPressed));
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.Y, OnYButtonPressed));
            group.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Enter, OnAccept));
            group.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Escape, OnCancel));
            AddInputActionGroup(group);
        }

        public TTime ScrollingDelay { get; set; }

        private CButton Button(string name) => GetWindow(name) as CButton;

        protected internal void RegisterButtonCallback(string buttonName, ButtonCallback callback)
        {
            if (Button(buttonName) is CButton button)
                button.Callback = callback;
        }

        protected internal void RegisterFocusCallback(string buttonName, FocusCallback callback)
        {
            if (Button(buttonName) is CButton button)
                button.OnFocus = callback;
        }

        protected internal void RegisterSpinnerCallback(string spinnerName, SpinnerCallback callback)
        {
            if (GetWindow(spinnerName) is CSpinner spinner)
                spinner.OnSpin = callback;
        }

        protected internal void EnableButton(string buttonName, bool enable)
        {
            if (Button(buttonName) is CButton button)
                button.Enabled = enable;
        }

        protected internal void ClearFocus()
        {
            CButton old = mFocus;
            mFocus = null;
            if (old != null)
            {
                old.HasFocus = false;
                old.OnFocus?.Invoke(old, false);
            }
        }

        protected internal void ResetFocus()
        {
            ClearFocus();
            CButton first = Windows.OfType<CButton>().FirstOrDefault(b => b.Visible && b.Enabled);
            if (first != null)
                SetFocus(first);
        }

        /// <summary>Moves the focus: focus callbacks of the old (false) and the new (true) button; none if it has the focus.</summary>
        internal void SetFocus(CButton button)
        {
            if (button == mFocus)
                return;
            ClearFocus();
            mFocus = button;
            button.HasFocus = true;
            button.OnFocus?.Invoke(button, true);
        }

        /// <summary>Activates a button: its callback, else the layer it opens; not when disabled or hidden.</summary>
        internal void Press(CButton button)
        {
            if (button == null || !button.Enabled || !button.Visible)
                return;
            if (button.Callback != null)
                button.Callback();
            else if (button.Opens != null)
                LayerManager.OpenLayer(button.Opens);
        }

        /// <summary>Moves a spinner one step within its limits and its items, and calls its callback.</summary>
        internal void Spin(CSpinner spinner, int step)
        {
            int index = spinner.CurrentIndex + step;
            int max = System.Math.Min(spinner.MaxLimit, spinner.Items.Length - 1);
            if (index < spinner.MinLimit || index > max)
            {
                if (!spinner.Loop)
                    return;
                index = index < spinner.MinLimit ? max : spinner.MinLimit;
            }
            spinner.PreviousIndex = spinner.CurrentIndex;
            spinner.CurrentIndex = index;
            spinner.OnSpin?.Invoke(spinner, index);
        }

        protected internal void SetSpinnerValue(string spinnerName, int index)
        {
            if (GetWindow(spinnerName) is CSpinner spinner)
                spinner.CurrentIndex = index;
        }

        protected internal void SetSpinnerValue(string spinnerName, string label)
        {
            if (GetWindow(spinnerName) is CSpinner spinner && System.Array.IndexOf(spinner.Items, label) >= 0)
                spinner.CurrentIndex = System.Array.IndexOf(spinner.Items, label);
        }

        protected internal void SetSpinnerMinLimit(string spinnerName, int minIndex)
        {
            if (GetWindow(spinnerName) is CSpinner spinner)
                spinner.MinLimit = minIndex;
        }

        protected internal void SetSpinnerLoop(string spinnerName, bool loop)
        {
            if (GetWindow(spinnerName) is CSpinner spinner)
                spinner.Loop = loop;
        }

        protected internal string GetSpinnerLabel(string spinnerName) => (GetWindow(spinnerName) as CSpinner)?.CurrentLabel;

        protected internal override void OnOpen(object param)
        {
            base.OnOpen(param);
            ResetFocus();
        }

        protected internal override void OnClose(bool closingAllLayers)
        {
            if (mFocus != null)
                mFocus.HasFocus = false;
            mFocus = null;
            base.OnClose(closingAllLayers);
        }

        /// <summary>Presses the focused button.</summary>
        protected internal virtual void OnAccept(TAction action, EControllerId controllerId) => Press(mFocus);

        /// <summary>Leaves the menu (not the main menu) and opens its parent menu if it is not open.</summary>
        protected internal virtual void OnCancel(TAction action, EControllerId controllerId)
        {
            // The layer closes once the input is handled, so an override still runs on an open layer.
            mClosingOnCancel = Name != CDataStore.Text(CDataStore.Root, "MainMenu");
        }

        private bool mClosingOnCancel;

        /// <summary>Closes the menu after a cancel and opens its parent menu.</summary>
        internal void FinishCancel()
        {
            if (!mClosingOnCancel)
                return;
            mClosingOnCancel = false;
            CloseThisLayer();
            string parent = CDataStore.Text(Params.Element, "Parent");
            if (parent != null && !LayerManager.GetLayer(parent).IsOpen)
                LayerManager.OpenLayer(parent);
        }

        protected internal virtual void OnXButtonPressed(TAction action, EControllerId controllerId) { }

        protected internal virtual void OnYButtonPressed(TAction action, EControllerId controllerId) { }
    }

    public class CDialogParams
    {
        internal readonly ButtonCallback Yes;
        internal readonly ButtonCallback No;

        public CDialogParams(ButtonCallback onAccept, ButtonCallback onCancel)
        {
            Yes = onAccept;
            No = onCancel;
        }
    }

    /// <summary>A dialog: accept closes it and calls yes, cancel closes it and calls no.</summary>
    public class CDialog : CMenu
    {
        private CDialogParams mParams;

        public CDialog(CLayerParams param) : base(param) { }

        protected internal override void OnOpen(object param)
        {
            mParams = param as CDialogParams;
            base.OnOpen(param);
        }

        protected internal override void OnAccept(TAction action, EControllerId controllerId)
        {
            CloseThisLayer();
            mParams?.Yes?.Invoke();
        }

        protected internal override void OnCancel(TAction action, EControllerId controllerId)
        {
            CloseThisLayer();
            mParams?.No?.Invoke();
        }
    }
}
