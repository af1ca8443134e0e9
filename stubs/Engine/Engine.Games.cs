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

    /// <summary>The local or global list of ScoreBoardManager in the labels Row1, Row2, ...</summary>
    public class CScoreBoardLayer : CMenu
    {
        private bool mGlobal;

        public CScoreBoardLayer(CLayerParams param) : base(param) { }

        protected internal string ScoreDisplayFormat { get; set; } = "{0} {1} {2}";
        protected internal string TimeDisplayFormat { get; set; } = "{0} {1} {2}";
        protected internal string ScoreBoardDescriptionLabel { get; set; }

        protected internal override void OnOpen(object param)
        {
            mGlobal = false;
            base.OnOpen(param);
            ShowList();
        }

        protected internal void ToggleLocalGlobal()
        {
            mGlobal = !mGlobal;
            ShowList();
        }

        private void ShowList()
        {
            List<ScoreBoardManager.CEntry> list = (mGlobal ? ScoreBoardManager.Global : ScoreBoardManager.Local).OrderByDescending(e => e.Score).ToList();
            int rows = Windows.Count(w => w.Name.StartsWith("Row"));
            for (int i = 0; i < rows; i++)
                ChangeLabelText("Row" + (i + 1), i < list.Count ? string.Format(ScoreDisplayFormat, i + 1, list[i].Name, list[i].Score) : "");
            ChangeLabelText(ScoreBoardDescriptionLabel, list.Count == 0 ? "No scores yet" : list.Count + " scores");
            ShowUpArrow(false);
            ShowDownArrow(list.Count > rows);
            UpdateTitle(mGlobal);
        }

        protected internal virtual void ShowUpArrow(bool show) { }
        protected internal virtual void ShowDownArrow(bool show) { }
        protected internal virtual void UpdateTitle(bool showingGlobal) { }
    }
}
