// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Engine.Audio;
using Engine.Games.Resources;
using Engine.Games.Resources.API;
using Engine.Graphics;
using Engine.Graphics.Effects;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Instrumentation;
using Engine.Persistence;

namespace Engine.Games.Action
{
    /// <summary>One level of a game mode, read from its `Level` element (a fresh copy per selection).</summary>
    public class CLevelParams
    {
        internal readonly XElement Element;

        internal CLevelParams(XElement element)
        {
            Element = element;
            Difficulty = CDataStore.Int(element, "Difficulty");
            LevelDescription = CDataStore.Text(element, "Description", "");
            BotSpawnPoints = CDataStore.Text(element, "BotSpawnPoints", "");
        }

        internal string Name => CDataStore.Text(Element, "Name");
        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
        public int Difficulty { get; set; }
        public string LevelDescription { get; internal set; }
        public string BotSpawnPoints { get; internal set; }
    }

    public class CPlayerResults
    {
        public CPlayerResults(string playerName) { PlayerName = playerName; }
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
        internal readonly List<CPlayerResults> Entries = new List<CPlayerResults>();
        public int NumEntries => Entries.Count;
        public CPlayerResults GetEntry(int index) => Entries[index];
    }

    /// <summary>Creates the characters of a level: the local player from its template, one bot per `Bot` entry.</summary>
    public class CCharacterManager
    {
        private readonly CLevelParams mParams;
        internal readonly List<CCharacter> Locals = new List<CCharacter>();
        internal readonly List<CCharacter> Bots = new List<CCharacter>();
        internal readonly CArray<TSharedCharacterData> SharedData = new CArray<TSharedCharacterData>();

        /// <summary>The `GameModeId` of the game mode layer that runs the level.</summary>
        internal int GameModeId;

        public CCharacterManager(CLevelParams param) { mParams = param; }

        internal IEnumerable<CCharacter> All => Locals.Concat(Bots);

        internal void CreatePlayer()
        {
            CCharacterParams p = NewParams(CDataStore.Text(mParams.Element, "Player"));
            p.ControllerId = EControllerId.One;
            p.PlayerName = "Player1";
            Locals.Add(Create(p));
        }

        internal void CreateBots()
        {
            foreach (XElement e in mParams.Element.Elements("Bot"))
            {
                CBotParams bot = new CBotParams(e);
                CCharacterParams p = NewParams(bot.TemplateName);
                p.BotParams = bot;
                Bots.Add(Create(p));
            }
        }

        private CCharacterParams NewParams(string templateName)
        {
            XElement e = mParams.Element;
            return new CCharacterParams
            {
                Template = CCharacterTemplate.Find(templateName),
                CustomLevelProperties = mParams.GetCustomProperties(),
                LevelDifficulty = mParams.Difficulty,
                SharedData = SharedData,
                PublishScores = CDataStore.Bool(e, "PublishScores", true),
                GameModeId = GameModeId,
                StageId = CDataStore.Int(e, "StageId"),
            };
        }

        private CCharacter Create(CCharacterParams p)
        {
            CCharacter character = CReflectionHelper.Create<CCharacter>(p.Template.ClassName, p);
            character.Id = Locals.Count + Bots.Count + 1;
            SharedData.Insert(new TSharedCharacterData(), SharedData.Size);
            return character;
        }

        /// <summary>Copies every character's state into the shared data.</summary>
        internal void UpdateSharedData()
        {
            SharedData.Clear();
            foreach (CCharacter c in All)
            {
                SharedData.Insert(new TSharedCharacterData
                {
                    mEntityId = c.Id,
                    mIsLocal = Locals.Contains(c),
                    mIsDead = c.FullDamage,
                    mPosition = c.Position,
                }, SharedData.Size);
            }
        }
    }

    /// <summary>
    /// A running level: loads one step per frame, then Waiting, Playing, Finishing (a couple of
    /// seconds) and Results (the results dialog), then asks its game mode to end it.
    /// </summary>
    public class CLevel
    {
        internal const int Loading = -1, Waiting = 0, Playing = 1, Finishing = 2, Results = 3;
        private const float FinishingSeconds = 2;

        internal CGameMode Mode;
        internal int LevelIndex;
        internal int State = Loading;
        internal CCharacterManager Manager;
        internal readonly List<CTrigger> Triggers = new List<CTrigger>();
        internal CArena Arena;
        internal bool Success;
        private int mLoadStep;
        private int mCustomStep;
        private float mStateSeconds;
        private bool mResultsShown;
        private IVoicePlayer mVoice;

        public CLevel(CLevelParams param)
        {
            LevelParams = param;
            ContentLoader = new CContentLoader();
        }

        protected internal CLevelParams LevelParams { get; internal set; }
        protected internal IContentLoader ContentLoader { get; internal set; }
        protected internal int BotCharactersCount => Manager == null ? 0 : Manager.Bots.Count;

        internal IEnumerable<CCharacter> Characters => Manager == null ? Enumerable.Empty<CCharacter>() : Manager.All;
        internal IEnumerable<CCharacter> Locals => Manager == null ? Enumerable.Empty<CCharacter>() : Manager.Locals;

        protected internal CCharacter GetLocalCharacter(int index) => index >= 0 && index < Locals.Count() ? Manager.Locals[index] : null;
        protected internal CCharacter GetBotCharacter(int index) => index >= 0 && index < BotCharactersCount ? Manager.Bots[index] : null;

        protected internal CTrigger CreateTrigger(string triggerName, TMatrix transform)
        {
            CTrigger trigger = CTrigger.Create(triggerName, Triggers.Count + 1, transform);
            if (trigger != null)
                Triggers.Add(trigger);
            return trigger;
        }

        /// <summary>Tears the level down: releases the characters.</summary>
        protected internal virtual void End()
        {
            foreach (CCharacter c in Characters.ToList())
                c.Release();
            Manager = null;
            Triggers.Clear();
        }

        /// <summary>Restarts every character.</summary>
        protected internal virtual void Restart()
        {
            foreach (CCharacter c in Characters)
                c.Restart();
        }

        /// <summary>One frame of the level once loaded: the loop of its state, then a state change if any.</summary>
        protected internal virtual void Update(TTime elapsed)
        {
            mStateSeconds += elapsed.FloatSeconds;
            int next = State;
            switch (State)
            {
                case Waiting: next = Playing; break;
                case Playing: next = OnLoopPlayingState(elapsed); break;
                case Finishing: next = OnLoopFinishingState(elapsed); break;
                case Results: next = OnLoopResultsState(elapsed); break;
            }
            if (next != State && Mode != null && Mode.Level == this)
                Enter(next);
        }

        private void Enter(int state)
        {
            State = state;
            mStateSeconds = 0;
            if (state == Playing)
            {
                CEventLog.Write("level playing");
                foreach (CCharacter c in Characters)
                    c.ChangeState(Playing);
                OnEnterPlayingState();
                Say("StartVoice");
            }
            else if (state == Finishing)
            {
                Success = ObjectiveAchieved;
                CEventLog.Write(Success ? "level won" : "level lost");
                foreach (CCharacter c in Characters)
                    c.ChangeState(2);
                OnEnterFinishingState();
                Say(Success ? "WonVoice" : "LostVoice");
            }
            else if (state == Results)
            {
                OnEnterResultsState();
            }
        }

        private void Say(string attribute)
        {
            string sample = CDataStore.Text(LevelParams.Element, attribute);
            if (mVoice != null && sample != null)
                mVoice.Play(sample);
        }

        /// <summary>Runs one loading step (one per frame); the last one starts the level.</summary>
        internal void LoadStep()
        {
            switch (mLoadStep++)
            {
                case 0:
                    string voice = CDataStore.Text(LevelParams.Element, "VoicePlayer");
                    mVoice = voice == null ? null : CReflectionHelper.Create<IVoicePlayer>(voice);
                    InitArena(new CArenaParams(LevelParams.Element.Element("Arena")));
                    return;
                case 1:
                    InitTriggers();
                    return;
                case 2:
                    Manager = CReflectionHelper.Create<CCharacterManager>(CDataStore.Text(LevelParams.Element, "CharacterManager", typeof(CCharacterManager).FullName), LevelParams);
                    Manager.GameModeId = CDataStore.Int(Mode.Params.Element, "GameModeId");
                    OnLoadingStep(1);
                    return;
                case 3:
                    Manager.CreatePlayer();
                    OnLoadingStep(2);
                    return;
                case 4:
                    Manager.CreateBots();
                    Manager.UpdateSharedData();
                    OnLoadingStep(3);
                    return;
                case 5:
                    if (mCustomStep > 0)
                        ((CContentLoader)ContentLoader).Step();
                    OnCustomLoadingStep(mCustomStep++, out bool completed);
                    if (!completed)
                        mLoadStep--;
                    return;
                case 6:
                    OnFinalLoadingStep();
                    return;
                default:
                    Restart();
                    LayerManager.CloseLayer("LoadingScreen");
                    foreach (CCharacter c in Locals)
                    {
                        c.InitCameras();
                        c.EnableDisplay(true);
                    }
                    State = Waiting;
                    return;
            }
        }

        /// <summary>Characters, triggers (and their touches by local players), shared data.</summary>
        private void UpdateWorld(TTime elapsed)
        {
            foreach (CCharacter c in Characters.ToList())
                c.Update(elapsed);
            foreach (CTrigger t in Triggers.ToList())
            {
                t.Update(elapsed);
                foreach (CCharacter c in Locals)
                {
                    float dx = c.Position.X - t.Position.X, dz = c.Position.Z - t.Position.Z;
                    if (t.Enabled && c.IsPlaying && dx * dx + dz * dz < t.Radius * t.Radius)
                        c.OnTrigger(t);
                }
            }
            Manager?.UpdateSharedData();
        }

        protected internal virtual void InitArena(CArenaParams param) { Arena = new CArena(param); }
        protected internal virtual void InitTriggers() { }
        protected internal virtual void OnLoadingStep(int step) { }
        protected internal virtual void OnCustomLoadingStep(int step, out bool completed) { completed = true; }
        protected internal virtual void OnFinalLoadingStep() { }
        protected internal virtual void OnGamePurchased() { }
        protected internal virtual void OnEnterPlayingState() { }

        protected internal virtual int OnLoopPlayingState(TTime elapsed)
        {
            UpdateWorld(elapsed);
            bool finished = Locals.Any(c => c.IsFinished);
            return finished || ObjectiveAchieved ? Finishing : Playing;
        }

        protected internal virtual void OnEnterFinishingState() { }

        protected internal virtual int OnLoopFinishingState(TTime elapsed)
        {
            UpdateWorld(elapsed);
            return mStateSeconds >= FinishingSeconds ? Results : Finishing;
        }

        /// <summary>Builds the results, stores and submits the scores, opens the results dialog.</summary>
        protected internal virtual void OnEnterResultsState()
        {
            CLevelResults results = new CLevelResults();
            foreach (CCharacter c in Locals)
            {
                results.Entries.Add(c.GetPlayerResults(Success));
                c.StoreLevelResultsInProfile(LevelIndex, Success);
                c.SubmitScores(Success);
            }
            LayerManager.OpenLayer("LevelResults", results);
            mResultsShown = true;
        }

        /// <summary>Once the results dialog is closed, the game mode ends the level.</summary>
        protected internal virtual int OnLoopResultsState(TTime elapsed)
        {
            UpdateWorld(elapsed);
            CLayer dialog = LayerManager.GetLayer("LevelResults");
            if (mResultsShown && (dialog == null || !dialog.IsOpen))
            {
                mResultsShown = false;
                Mode?.FinishLevel(Success);
            }
            return Results;
        }

        protected internal virtual bool ObjectiveAchieved => Locals.Any(c => c.ObjectiveAchieved);
    }

    public interface IGameMode
    {
        CLevelParams CurrentLevelParams { get; }
        void PauseLevel(bool pause);
        void QuitLevel(bool closingAllLayers);
        void StartLevel();
        void OnCancelLevelSetup();
    }

    /// <summary>
    /// A game-mode layer: its level list (`Level` children of its `Layer` element), the running
    /// level (driven from Update), pause, and its parent menu or epilogue (`Next`) on close.
    /// </summary>
    public class CGameMode : CLayer, IGameMode
    {
        private readonly List<XElement> mLevels = new List<XElement>();
        private readonly string mEpilogue;
        private bool mLastLevelWon;

        public CGameMode(CLayerParams param) : base(param)
        {
            foreach (XElement e in param.Element.Elements("Level"))
                mLevels.Add(CDataStore.Find("Level", CDataStore.Text(e, "Name")));
            ParentMenuName = CDataStore.Text(param.Element, "Parent");
            mEpilogue = CDataStore.Text(param.Element, "Next");
        }

        /// <summary>The running level (loading or playing), or null.</summary>
        internal CLevel Level { get; private set; }
        internal bool Paused { get; private set; }

        protected internal string ParentMenuName { get; set; }
        protected internal virtual IFreeCamera FreeCamera => null;
        public CLevelParams CurrentLevelParams { get; internal set; }
        protected internal int LevelCount => mLevels.Count;
        protected internal int CurrentLevelIndex { get; internal set; }
        protected internal bool LevelFinished { get; internal set; }
        protected internal bool LevelObjectiveAchieved { get; internal set; }

        protected internal override void OnOpen(object param)
        {
            base.OnOpen(param);
            mLastLevelWon = false;
        }

        /// <summary>Ends a running level; opens the epilogue when the last level was won, else the parent menu.</summary>
        protected internal override void OnClose(bool closingAllLayers)
        {
            EndLevel();
            base.OnClose(closingAllLayers);
            if (closingAllLayers)
                return;
            string next = mLastLevelWon && mEpilogue != null ? mEpilogue : ParentMenuName;
            if (next != null)
                LayerManager.OpenLayer(next);
        }

        /// <summary>Runs one frame of the level unless paused.</summary>
        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);
            if (Level == null || Paused)
                return;
            if (Level.State == CLevel.Loading)
                Level.LoadStep();
            else
                Level.Update(elapsed);
        }

        /// <summary>Ends the running level without results.</summary>
        public virtual void QuitLevel(bool closingAllLayers)
        {
            EndLevel();
            LevelFinished = false;
            LevelObjectiveAchieved = false;
        }

        /// <summary>Called by the level once its results dialog is closed.</summary>
        internal void FinishLevel(bool success)
        {
            LevelFinished = true;
            LevelObjectiveAchieved = success;
            mLastLevelWon = success && CurrentLevelIndex == LevelCount - 1;
            QuitLevel(false);
        }

        private void EndLevel()
        {
            CLevel level = Level;
            if (level == null)
                return;
            PauseLevel(false);
            Level = null;
            foreach (CCharacter c in level.Locals)
                c.EnableDisplay(false);
            LayerManager.CloseLayer("LoadingScreen");
            level.End();
            CEventLog.Write("level ended");
        }

        public void PauseLevel(bool pause)
        {
            if (Level == null || Paused == pause)
                return;
            Paused = pause;
            foreach (CCharacter c in Level.Characters)
                c.OnPause(pause);
        }

        /// <summary>Opens the loading screen and starts loading the selected level.</summary>
        public void StartLevel()
        {
            if (CurrentLevelParams == null)
                return;
            EndLevel();
            LevelFinished = false;
            LevelObjectiveAchieved = false;
            mLastLevelWon = false;
            LayerManager.OpenLayer("LoadingScreen", CurrentLevelParams);
            CEventLog.Write("level " + CurrentLevelParams.Name + " loading");
            Level = CReflectionHelper.Create<CLevel>(CDataStore.Text(CurrentLevelParams.Element, "Class", typeof(CLevel).FullName), CurrentLevelParams);
            Level.Mode = this;
            Level.LevelIndex = CurrentLevelIndex;
        }

        public void OnCancelLevelSetup() => QuitLevel(false);

        protected internal void SelectLevel(int levelIndex)
        {
            CurrentLevelIndex = levelIndex;
            CurrentLevelParams = levelIndex >= 0 && levelIndex < LevelCount ? new CLevelParams(mLevels[levelIndex]) : null;
        }

        protected internal void MoveToNextLevel() => SelectLevel(System.Math.Min(CurrentLevelIndex + 1, LevelCount - 1));

        protected internal CCharacter GetLocalCharacter(EControllerId controllerId) =>
            Level?.Locals.FirstOrDefault(c => c.ControllerId == controllerId);

        /// <summary>Input handler: opens the pause menu while the level plays.</summary>
        protected internal void OnPause(TAction action, EControllerId controllerId)
        {
            if (Level != null && Level.State == CLevel.Playing && !Paused)
                LayerManager.OpenLayer("PauseMenu", this);
        }

        /// <summary>Called by the host once the game is paid.</summary>
        internal void NotifyGamePurchased() => Level?.OnGamePurchased();

        /// <summary>The layer, then the text view of the running level.</summary>
        internal override void Print(TextWriter output)
        {
            base.Print(output);
            if (Level != null)
                CLevelView.Print(Level, Paused, output);
        }
    }
}
