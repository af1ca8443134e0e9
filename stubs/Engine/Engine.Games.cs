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
using Engine.Games.API;
using Engine.Games.Action;
using Engine.Games.Resources;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Games
{
    public class CSkippableSplashScreen : CLayer
    {
        public CSkippableSplashScreen(CLayerParams param) : base(param) { }
        public bool PollActiveControllersOnly { get; set; }
    }

    public class CStartScreen : CLayer
    {
        public CStartScreen(CLayerParams param) : base(param) { }
        protected internal string LoadingLabel { get; internal set; }
        protected internal virtual void OnLoadingStep(int percent) { }
    }

    public class CLoadingScreen : CLayer
    {
        public CLoadingScreen(CLayerParams param) : base(param) { }
        protected internal string LoadingLabel { get; internal set; }
    }

    public class CScoreBoardLayer : CMenu
    {
        public CScoreBoardLayer(CLayerParams param) : base(param) { }
        protected internal string ScoreDisplayFormat { get; set; }
        protected internal string TimeDisplayFormat { get; set; }
        protected internal string ScoreBoardDescriptionLabel { get; set; }
        protected internal void ToggleLocalGlobal() { }
        protected internal virtual void ShowUpArrow(bool show) { }
        protected internal virtual void ShowDownArrow(bool show) { }
        protected internal virtual void UpdateTitle(bool showingGlobal) { }
    }

}
