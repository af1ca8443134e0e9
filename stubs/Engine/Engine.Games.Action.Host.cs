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
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Games.Action
{
    public static class CActionGame
    {
        public static void Run(string gameParamsFileName, string gameParamsType, string debugFontName) { }
    }

    public class CCommonProfileData
    {
        public CCommonProfileData(string userName) { }
        public void Save() { }
        protected internal virtual void SaveData(BinaryWriter writer) { }
        protected internal virtual void LoadData(BinaryReader reader) { }
        public int InvertYAxis { get; set; }
        public bool YAxisInverted { get; internal set; }
        public bool RumbleEnabled { get; internal set; }
        public int AimingSensitivityX { get; set; }
        public int AimingSensitivityY { get; set; }
    }

    public class COptionsMenu : CMenu
    {
        public COptionsMenu(CLayerParams param) : base(param) { }
        protected internal CCommonProfileData GetProfileData() => default;
        protected internal bool CopyFromProfile { get; internal set; }
        protected internal bool SaveChanges { get; set; }
        protected internal void OnMusicVolume(CSpinner spinner, int spinnerValue) { }
        protected internal void OnSoundVolume(CSpinner spinner, int spinnerValue) { }
        protected internal void OnRumbleEnabled(CSpinner spinner, int spinnerValue) { }
    }

    public class CCharacterSetupMenu : CMenu
    {
        public CCharacterSetupMenu(CLayerParams param) : base(param) { }
    }
}

