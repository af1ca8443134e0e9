// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Engine.Audio.API;
using Engine.Games.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input.API;
using Engine.Instrumentation;
using Engine.Persistence;
using Engine.Platform;
using Engine.Profiling;
using Engine.Sprites;

namespace Engine.Games.Action
{
    public static class CActionGame
    {
        /// <summary>Loads the data, signs in "Player1", creates the layers, then runs the console host.</summary>
        public static void Run(string gameParamsFileName, string gameParamsType, string debugFontName)
        {
            ResetAll();
            CDataStore.Load(gameParamsFileName, gameParamsType);
            XElement root = CDataStore.Root;

            CCommonProfileData profile = CReflectionHelper.Create<CCommonProfileData>(CDataStore.Text(root, "ProfileClass"), "Player1");
            profile.Load();
            ControllerManager.Profile = profile;

            // The start layer first, then the others, reporting the progress on the start layer.
            string startName = CDataStore.Text(root, "StartLayer");
            XElement[] layers = CDataStore.Elements("Layer").OrderBy(e => CDataStore.Text(e, "Name") != startName).ToArray();
            CLayer start = CreateLayer(layers[0]);
            LayerManager.OpenLayer(startName);
            int shown = 0;
            for (int i = 1; i < layers.Length; i++)
            {
                CreateLayer(layers[i]);
                int percent = i * 100 / (layers.Length - 1);
                (start as CStartScreen)?.OnLoadingStep(percent);
                if (percent / 25 != shown / 25 && percent < 100)
                    CConsoleHost.PrintScreen();
                shown = percent;
            }
            CConsoleHost.Run();
        }

        private static CLayer CreateLayer(XElement element)
        {
            CLayer layer = CReflectionHelper.Create<CLayer>(CDataStore.Text(element, "Class"), new CLayerParams(element));
            LayerManager.Add(layer);
            return layer;
        }

        /// <summary>Resets the engine's static state, so one process can run the program again.</summary>
        private static void ResetAll()
        {
            LayerManager.Reset();
            CEventLog.Flush();
            CEventLog.Output = Console.Out;
            CEventLog.History.Clear();
            CFrameClock.FrameCount = 0;
            ControllerManager.Reset();
            ScoreBoardManager.Reset();
            SoundPlayer.Reset();
            MusicPlayer.Reset();
            CMarketplace.Reset();
            CDatabase.Reset();
            CCharacter.Reset();
            CMath.Reset();
            Engine.Logic.API.World.Reset();
            Engine.Graphics.API.SceneManager.Reset();
            Engine.Graphics.API.CameraManager.Reset();
            Engine.Physics.API.Simulator.Reset();
            Engine.TileMaps.CTileMap.Reset();
        }
    }

    /// <summary>The common options of a player's profile, saved to Profiles/USER.dat with the game's data.</summary>
    public class CCommonProfileData
    {
        private readonly string mUserName;

        public CCommonProfileData(string userName)
        {
            mUserName = userName;
        }

        public int InvertYAxis { get; set; }
        public bool YAxisInverted => InvertYAxis != 0;
        public bool RumbleEnabled { get; internal set; } = true;
        public int AimingSensitivityX { get; set; }
        public int AimingSensitivityY { get; set; }

        /// <summary>Music and sound volume as spinner index (0..10).</summary>
        internal int MusicVolume = 8;
        internal int SoundVolume = 8;

        public void Save()
        {
            using (BinaryWriter writer = new BinaryWriter(Engine.Serialization.CProfileFiles.Create(mUserName)))
            {
                writer.Write(InvertYAxis);
                writer.Write(AimingSensitivityX);
                writer.Write(AimingSensitivityY);
                writer.Write(MusicVolume);
                writer.Write(SoundVolume);
                writer.Write(RumbleEnabled);
                SaveData(writer);
            }
            CEventLog.Write("profile saved");
        }

        /// <summary>Reads the save file back, if there is one.</summary>
        internal void Load()
        {
            Stream file = Engine.Serialization.CProfileFiles.OpenRead(mUserName);
            if (file == null)
                return;
            using (BinaryReader reader = new BinaryReader(file))
            {
                InvertYAxis = reader.ReadInt32();
                AimingSensitivityX = reader.ReadInt32();
                AimingSensitivityY = reader.ReadInt32();
                MusicVolume = reader.ReadInt32();
                SoundVolume = reader.ReadInt32();
                RumbleEnabled = reader.ReadBoolean();
                LoadData(reader);
            }
        }

        protected internal virtual void SaveData(BinaryWriter writer) { }
        protected internal virtual void LoadData(BinaryReader reader) { }
    }

    /// <summary>Options bound to the profile: spinners filled from it on open, saved on close when changed.</summary>
    public class COptionsMenu : CMenu
    {
        public COptionsMenu(CLayerParams param) : base(param) { }

        protected internal CCommonProfileData GetProfileData() => ControllerManager.Profile;
        protected internal bool CopyFromProfile { get; private set; }
        protected internal bool SaveChanges { get; set; }

        protected internal override void OnOpen(object param)
        {
            SaveChanges = false;
            CopyFromProfile = true;
            foreach (CSpinner spinner in Windows.OfType<CSpinner>().Where(s => s.OnSpin != null))
                spinner.OnSpin(spinner, spinner.CurrentIndex);
            CopyFromProfile = false;
            base.OnOpen(param);
        }

        protected internal override void OnClose(bool closingAllLayers)
        {
            if (SaveChanges)
                GetProfileData()?.Save();
            SaveChanges = false;
            base.OnClose(closingAllLayers);
        }

        protected internal void OnMusicVolume(CSpinner spinner, int spinnerValue)
        {
            CCommonProfileData profile = GetProfileData();
            profile.MusicVolume = Option(spinner, spinnerValue, profile.MusicVolume);
            MusicPlayer.Volume = profile.MusicVolume / 10f;
        }

        protected internal void OnSoundVolume(CSpinner spinner, int spinnerValue)
        {
            CCommonProfileData profile = GetProfileData();
            profile.SoundVolume = Option(spinner, spinnerValue, profile.SoundVolume);
            SoundPlayer.Volume = profile.SoundVolume / 10f;
        }

        protected internal void OnRumbleEnabled(CSpinner spinner, int spinnerValue)
        {
            CCommonProfileData profile = GetProfileData();
            profile.RumbleEnabled = Option(spinner, spinnerValue, profile.RumbleEnabled ? 1 : 0) == 1;
        }

        /// <summary>Copies the profile's value to the spinner, or takes the spinner's value and marks the change.</summary>
        private int Option(CSpinner spinner, int spinnerValue, int profileValue)
        {
            if (CopyFromProfile)
            {
                spinner.CurrentIndex = profileValue;
                return profileValue;
            }
            SaveChanges = true;
            return spinnerValue;
        }
    }

    public class CCharacterSetupMenu : CMenu
    {
        public CCharacterSetupMenu(CLayerParams param) : base(param) { }
    }
}
