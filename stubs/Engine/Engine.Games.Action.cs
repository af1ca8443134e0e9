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
    public class CLevelParams
    {
        public CPropertyParser GetCustomProperties() => default;
        public int Difficulty { get; set; }
        public string LevelDescription { get; internal set; }
        public string BotSpawnPoints { get; internal set; }
    }

    public class CPlayerResults
    {
        public CPlayerResults(string playerName) { }
        public string PlayerName { get; internal set; }
        public int Score { get; set; }
        public int MaxScore { get; set; }
        public TTime Time { get; set; }
        public int Kills { get; set; }
        public int XP { get; set; }
        public int Gold { get; set; }
    }

    public class CLevelResults
    {
        public int NumEntries { get; internal set; }
        public CPlayerResults GetEntry(int index) => default;
    }

    public class CCharacterManager
    {
        public CCharacterManager(CLevelParams param) { }
    }

    public class CLevel
    {
        public CLevel(CLevelParams param) { }
        protected internal CLevelParams LevelParams { get; internal set; }
        protected internal Engine.Games.Resources.IContentLoader ContentLoader { get; internal set; }
        protected internal int BotCharactersCount { get; internal set; }
        protected internal CCharacter GetLocalCharacter(int index) => default;
        protected internal CCharacter GetBotCharacter(int index) => default;
        protected internal CTrigger CreateTrigger(string triggerName, TMatrix transform) => default;
        protected internal virtual void End() { }
        protected internal virtual void Restart() { }
        protected internal virtual void Update(TTime elapsed) { }
        protected internal virtual void InitArena(Engine.Games.CArenaParams param) { }
        protected internal virtual void InitTriggers() { }
        protected internal virtual void OnLoadingStep(int step) { }
        protected internal virtual void OnCustomLoadingStep(int step, out bool completed) { completed = true; }
        protected internal virtual void OnFinalLoadingStep() { }
        protected internal virtual void OnGamePurchased() { }
        protected internal virtual void OnEnterPlayingState() { }
        protected internal virtual int OnLoopPlayingState(TTime elapsed) => default;
        protected internal virtual void OnEnterFinishingState() { }
        protected internal virtual int OnLoopFinishingState(TTime elapsed) => default;
        protected internal virtual void OnEnterResultsState() { }
        protected internal virtual int OnLoopResultsState(TTime elapsed) => default;
        protected internal virtual bool ObjectiveAchieved { get; internal set; }
    }

    public interface IGameMode
    {
        CLevelParams CurrentLevelParams { get; }
        void PauseLevel(bool pause);
        void QuitLevel(bool closingAllLayers);
        void StartLevel();
        void OnCancelLevelSetup();
    }

    public class CGameMode : CLayer, IGameMode
    {
        public CGameMode(CLayerParams param) : base(param) { }
        protected internal string ParentMenuName { get; set; }
        protected internal virtual IFreeCamera FreeCamera { get; internal set; }
        public virtual void QuitLevel(bool closingAllLayers) { }
        public void PauseLevel(bool pause) { }
        public void StartLevel() { }
        public void OnCancelLevelSetup() { }
        public CLevelParams CurrentLevelParams { get; internal set; }
        protected internal int LevelCount { get; internal set; }
        protected internal int CurrentLevelIndex { get; internal set; }
        protected internal bool LevelFinished { get; internal set; }
        protected internal bool LevelObjectiveAchieved { get; internal set; }
        protected internal void SelectLevel(int levelIndex) { }
        protected internal void MoveToNextLevel() { }
        protected internal CCharacter GetLocalCharacter(EControllerId controllerId) => default;
        protected internal void OnPause(TAction action, EControllerId controllerId) { }
    }

}
