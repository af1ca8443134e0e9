// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

using Engine.Games.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Persistence;

namespace Engine.Games
{
    /// <summary>Pad A, Start and Enter bound to one callback, as the splash and start screens take them.</summary>
    internal static class CStartActions
    {
        public static void AddStartActions(this CLayer layer, ActionCallback callback)
        {
            CActionGroup group = new CActionGroup();
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.A, callback));
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.Start, callback));
            group.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Enter, callback));
            layer.AddInputActionGroup(group);
        }
    }

    /// <summary>A splash that stays for its `Time` (seconds), or until pad A/Start/Enter, then opens its `Next` layer.</summary>
    public class CSkippableSplashScreen : CLayer
    {
        private float mShownTime;

        public CSkippableSplashScreen(CLayerParams param) : base(param)
        {
            this.AddStartActions(Skip);
        }

        public bool PollActiveControllersOnly { get; set; }

        protected internal override void OnOpen(object param)
        {
            mShownTime = 0;
            base.OnOpen(param);
        }

        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);
            mShownTime += elapsed.FloatSeconds;
            if (mShownTime >= CDataStore.Float(Params.Element, "Time", 5))
                Skip(default, EControllerId.One);
        }

        private void Skip(TAction action, EControllerId controllerId)
        {
            CloseThisLayer();
            string next = CDataStore.Text(Params.Element, "Next");
            if (next != null)
                LayerManager.OpenLayer(next);
        }
    }

    /// <summary>The "press start" screen shown while the layers are created; pad A/Start/Enter opens the main menu.</summary>
    public class CStartScreen : CLayer
    {
        public CStartScreen(CLayerParams param) : base(param)
        {
            this.AddStartActions(OnStart);
        }

        protected internal string LoadingLabel => "Loading";

        protected internal virtual void OnLoadingStep(int percent) { }

        private void OnStart(TAction action, EControllerId controllerId)
        {
            CloseThisLayer();
            LayerManager.OpenLayer(CDataStore.Text(CDataStore.Root, "MainMenu"));
        }
    }

    public class CLoadingScreen : CLayer
    {
        public CLoadingScreen(CLayerParams param) : base(param) { }

        protected internal string LoadingLabel => "Loading";
    }

    /// <summary>
    /// The local or global list of ScoreBoardManager in the labels Row1, Row2, ...; up and down (DPad, left
    /// stick, Up/Down keys) scroll it by one entry, at most once per ScrollingDelay while held.
    /// </summary>
    public class CScoreBoardLayer : CMenu
    {
        private bool mGlobal;
        private int mFirstRow;
        private float mSinceScroll;

        public CScoreBoardLayer(CLayerParams param) : base(param)
        {
            CActionGroup group = new CActionGroup();
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.DPadUp, (a, c) => Scroll(-1, true)));
            group.AddAction(new TAction(TAction.EDescriptor.Gamepad, Buttons.DPadDown, (a, c) => Scroll(1, true)));
            group.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Up, (a, c) => Scroll(-1, true)));
            group.AddAction(new TAction(TAction.EDescriptor.KeyA, Keys.Down, (a, c) => Scroll(1, true)));
            group.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.Up, (a, c) => Scroll(-1, false)));
            group.AddAction(new TAction(TAction.EDescriptor.KeyH, Keys.Down, (a, c) => Scroll(1, false)));
            group.AddAction(new TAction(TAction.EDescriptor.GamepadAnalogLeft, (a, c) => Scroll(a.Analog.Y > 0.5f ? -1 : a.Analog.Y < -0.5f ? 1 : 0, false)));
            AddInputActionGroup(group);
        }

        protected internal string ScoreDisplayFormat { get; set; } = "{0} {1} {2}";
        protected internal string TimeDisplayFormat { get; set; } = "{0} {1} {2}";
        protected internal string ScoreBoardDescriptionLabel { get; set; }

        protected internal override void OnOpen(object param)
        {
            mGlobal = false;
            mFirstRow = 0;
            base.OnOpen(param);
            ShowList();
        }

        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);
            mSinceScroll += elapsed.FloatSeconds;
        }

        protected internal void ToggleLocalGlobal()
        {
            mGlobal = !mGlobal;
            mFirstRow = 0;
            ShowList();
        }

        private List<ScoreBoardManager.CEntry> Entries => (mGlobal ? ScoreBoardManager.Global : ScoreBoardManager.Local).OrderByDescending(e => e.Score).ToList();

        private int Rows => Windows.Count(w => w.Name.StartsWith("Row"));

        /// <summary>Moves the shown rows by one entry; a held input waits for ScrollingDelay between steps.</summary>
        private void Scroll(int step, bool pressed)
        {
            if (!pressed && mSinceScroll < ScrollingDelay.FloatSeconds)
                return;
            int first = System.Math.Clamp(mFirstRow + step, 0, System.Math.Max(0, Entries.Count - Rows));
            if (first == mFirstRow)
                return;
            mFirstRow = first;
            mSinceScroll = 0;
            ShowList();
        }

        private void ShowList()
        {
            List<ScoreBoardManager.CEntry> list = Entries;
            int rows = Rows;
            for (int i = 0; i < rows; i++)
            {
                int n = mFirstRow + i;
                ChangeLabelText("Row" + (i + 1), n < list.Count ? string.Format(ScoreDisplayFormat, n + 1, list[n].Name, list[n].Score) : "");
            }
            ChangeLabelText(ScoreBoardDescriptionLabel, list.Count == 0 ? "No scores yet" : list.Count + " scores");
            ShowUpArrow(mFirstRow > 0);
            ShowDownArrow(list.Count > mFirstRow + rows);
            UpdateTitle(mGlobal);
        }

        protected internal virtual void ShowUpArrow(bool show) { }
        protected internal virtual void ShowDownArrow(bool show) { }
        protected internal virtual void UpdateTitle(bool showingGlobal) { }
    }
}
