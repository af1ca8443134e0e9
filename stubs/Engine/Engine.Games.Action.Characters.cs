// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

using Engine.Animation;
using Engine.Audio;
using Engine.Graphics;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Logic;
using Engine.Persistence;
using Engine.Physics;

namespace Engine.Games.Action
{
    /// <summary>A weapon of the database (a `Weapon` element of the data).</summary>
    public class CWeaponParams
    {
        internal CWeaponParams(XElement element)
        {
            Element = element;
            Icon = CDataStore.Text(element, "Icon");
        }

        internal XElement Element { get; }
        internal string Name => CDataStore.Text(Element, "Name");
        internal string ClassName => CDataStore.Text(Element, "Class", typeof(CWeapon).FullName);
        internal int Damage => CDataStore.Int(Element, "Damage");
        internal float Range => CDataStore.Float(Element, "Range");
        internal int ClipSize => CDataStore.Int(Element, "ClipSize");
        internal int Clips => CDataStore.Int(Element, "Clips");

        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
        public string Icon { get; internal set; }
    }

    /// <summary>The weapons of the data, by name ("None" is none).</summary>
    public class CDatabase
    {
        private static CDatabase mSingleton;
        private readonly Dictionary<string, CWeaponParams> mWeapons = new Dictionary<string, CWeaponParams>();

        private CDatabase()
        {
            foreach (XElement element in CDataStore.Elements("Weapon"))
                mWeapons[CDataStore.Text(element, "Name")] = new CWeaponParams(element);
        }

        public static CDatabase Singleton => mSingleton ?? (mSingleton = new CDatabase());

        internal static void Reset() => mSingleton = null;

        public CWeaponParams GetWeaponParams(string weaponName)
        {
            return weaponName != null && mWeapons.TryGetValue(weaponName, out CWeaponParams param) ? param : null;
        }
    }

    /// <summary>A trigger definition (a `Trigger` element): type id, class, radius, custom properties.</summary>
    public class CTriggerParams
    {
        internal CTriggerParams(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }
    }

    /// <summary>A door, gate, key or pickup; the level reports a local player within its radius through OnTrigger.</summary>
    public class CTrigger
    {
        private readonly CTriggerParams mParams;
        private readonly TMatrix mWorld;

        public CTrigger(CTriggerParams param, int uniqueId, Engine.Games.CArena arena, System.Random randGen)
            : this(param, uniqueId, new TMatrix(new TVector3()))
        {
        }

        public CTrigger(CTriggerParams param, int uniqueId, TMatrix world)
        {
            mParams = param;
            mWorld = world;
            Model = world;
            Id = CDataStore.Int(param.Element, "Id");
            ItemAmount = CDataStore.Int(param.Element, "ItemAmount");
            Position = world.Translation;
            Enabled = true;
        }

        /// <summary>Creates the trigger of that name of the data at a world transform (null: no such trigger).</summary>
        internal static CTrigger Create(string name, int uniqueId, TMatrix world)
        {
            XElement element = CDataStore.Find("Trigger", name);
            if (element == null)
                return null;
            string className = CDataStore.Text(element, "Class", typeof(CTrigger).FullName);
            return CReflectionHelper.Create<CTrigger>(className, new CTriggerParams(element), uniqueId, world);
        }

        internal float Radius => CDataStore.Float(mParams.Element, "Radius", 1);
        internal bool Enabled { get; private set; }
        internal bool Hidden { get; private set; }

        /// <summary>World matrix of the model, as moved by TranslateModel and RotateModel.</summary>
        internal TMatrix Model { get; private set; }

        protected internal virtual void Update(TTime elapsed) { }
        public int Id { get; internal set; }
        public TVector3 Position { get; internal set; }
        public int ItemAmount { get; set; }
        public CPropertyParser GetCustomProperties() => CDataStore.Properties(mParams.Element);

        protected internal void RotateModel(TAngle3 rotation)
        {
            TMatrix turn = TMatrix.CreateWorld(new TVector3(), rotation.LookAtVector);
            TMatrix model = Model;
            Model = TMatrix.Multiply(ref turn, ref model);
        }

        protected internal void TranslateModel(TVector3 translation)
        {
            TMatrix move = new TMatrix(translation);
            TMatrix model = Model;
            Model = TMatrix.Multiply(ref model, ref move);
        }

        public void Disable(bool hide)
        {
            Enabled = false;
            Hidden = hide;
        }

        /// <summary>True if the sphere lies on the side the trigger faces (its world matrix's forward).</summary>
        protected internal bool SphereInFront(TVector3 center, float radius)
        {
            TVector3 forward = mWorld.Forward;
            TVector3 offset = center - Position;
            return offset.X * forward.X + offset.Y * forward.Y + offset.Z * forward.Z >= radius;
        }
    }

    public struct TSharedCharacterData
    {
        public int mEntityId;
        public bool mIsLocal;
        public bool mIsDead;
        public TVector3 mPosition;
    }

    /// <summary>A bot of a level (a `Bot` element): template, weapons, attack distance, spline, custom properties.</summary>
    public class CBotParams
    {
        internal CBotParams(XElement element)
        {
            Element = element;
            AttackDistance = CDataStore.Float(element, "AttackDistance");
        }

        internal XElement Element { get; }
        internal string TemplateName => CDataStore.Text(Element, "Template");
        internal string[] Weapons => CStringHelper.SplitCommaSeparated(CDataStore.Text(Element, "Weapons", ""), true);

        /// <summary>The spline points ("x,y,z, x,y,z, ..."), none when the bot has no spline.</summary>
        internal TVector3[] Spline
        {
            get
            {
                float[] v = CDataStore.Floats(CDataStore.Text(Element, "Spline"));
                return Enumerable.Range(0, v.Length / 3).Select(i => new TVector3(v[3 * i], v[3 * i + 1], v[3 * i + 2])).ToArray();
            }
        }

        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
        public float AttackDistance { get; internal set; }
    }

    /// <summary>A character template (a `CharacterTemplate` element) with its skeletal animations.</summary>
    public class CCharacterTemplate
    {
        private CCharacterTemplate(XElement element)
        {
            Element = element;
            WalkSpeed = CDataStore.Float(element, "WalkSpeed");
            RunSpeed = CDataStore.Float(element, "RunSpeed");
            LookSpeed = Pair(CDataStore.Text(element, "LookSpeed"));
            LookSensitivityFactor = Pair(CDataStore.Text(element, "LookSensitivityFactor"));
            Animations = element.Elements("Animation").Select(e => new CAnimation(e)).ToList();
        }

        /// <summary>The template of that name, or null.</summary>
        internal static CCharacterTemplate Find(string name)
        {
            XElement element = CDataStore.Find("CharacterTemplate", name);
            return element == null ? null : new CCharacterTemplate(element);
        }

        private static Vector2 Pair(string text)
        {
            float[] v = CDataStore.Floats(text);
            return v.Length < 2 ? Vector2.One : new Vector2(v[0], v[1]);
        }

        internal XElement Element { get; }
        internal string Name => CDataStore.Text(Element, "Name");
        internal string ClassName => CDataStore.Text(Element, "Class");
        internal string Hud => CDataStore.Text(Element, "Hud");
        internal List<CAnimation> Animations { get; }

        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
        public float WalkSpeed { get; internal set; }
        public float RunSpeed { get; internal set; }
        public Vector2 LookSpeed { get; internal set; }
        public Vector2 LookSensitivityFactor { get; internal set; }

        /// <summary>A skeletal animation: id, length, loops, event times, whether it moves the whole skeleton.</summary>
        internal class CAnimation
        {
            public CAnimation(XElement e)
            {
                Id = CDataStore.Int(e, "Id");
                Length = CDataStore.Float(e, "Length", 1);
                Loops = CDataStore.Bool(e, "Loops");
                FullSkeleton = CDataStore.Bool(e, "FullSkeleton", true);
                Events = CDataStore.Floats(CDataStore.Text(e, "Events"));
            }

            public readonly int Id;
            public readonly float Length;
            public readonly bool Loops;
            public readonly bool FullSkeleton;
            public readonly float[] Events;
        }
    }

    public class CCharacterParams
    {
        public int LocalIndex { get; internal set; }
        public CCharacterTemplate Template { get; internal set; }
        public CBotParams BotParams { get; internal set; }
        public CPropertyParser CustomLevelProperties { get; internal set; }
        public int LevelDifficulty { get; internal set; }
        public CArray<TSharedCharacterData> SharedData { get; internal set; }
        public bool PublishScores { get; internal set; }
        public int GameModeId { get; internal set; }
        public int StageId { get; internal set; }
        internal EControllerId ControllerId { get; set; }
        internal string PlayerName { get; set; }

        public enum EOwner
        {
            Local,
            Bot,
        }
    }

    public interface IBotGuide
    {
        bool HasSpline { get; }
        TVector3 Position { get; }
        void ResetToFirstNode();
        void SetSpline(CCharacterParams param);
    }

    public interface IPathFinder
    {
        TVector3 StartPoint { get; set; }
        TVector3 EndPoint { get; set; }
        bool ValidWalkDirection { get; }
        TVector3 WalkDirection { get; }
        bool EndPointReached(float distance);
    }

    /// <summary>Follows the spline points of the bot's data, if any.</summary>
    internal class CBotGuide : IBotGuide
    {
        private TVector3[] mPoints = new TVector3[0];
        private int mNode;

        public bool HasSpline => mPoints.Length > 0;
        public TVector3 Position { get; private set; }

        public void ResetToFirstNode()
        {
            mNode = 0;
            Position = mPoints[0];
        }

        public void SetSpline(CCharacterParams param)
        {
            mPoints = param.BotParams != null ? param.BotParams.Spline : new TVector3[0];
            if (HasSpline)
                ResetToFirstNode();
        }

        /// <summary>Moves the distance along the spline, node to node.</summary>
        public void Advance(float distance)
        {
            while (distance > 0 && mNode + 1 < mPoints.Length)
            {
                TVector3 toNext = mPoints[mNode + 1] - Position;
                float length = toNext.Length;
                if (length <= distance)
                {
                    Position = mPoints[++mNode];
                    distance -= length;
                }
                else
                {
                    Position = Position + toNext * (distance / length);
                    distance = 0;
                }
            }
        }
    }

    /// <summary>Walks straight from the start point to the end point (the stand-in has no obstacles).</summary>
    internal class CPathFinder : IPathFinder
    {
        public TVector3 StartPoint { get; set; }
        public TVector3 EndPoint { get; set; }
        public bool ValidWalkDirection => (EndPoint - StartPoint).Length > 0.01f;
        public TVector3 WalkDirection => (EndPoint - StartPoint).GetNormalized();
        public bool EndPointReached(float distance) => (EndPoint - StartPoint).Length <= distance;
    }

    /// <summary>A particle emitter of a character: its rate and position (nothing is drawn).</summary>
    internal class CParticleEmitter : IParticleEmitter
    {
        public float Rate { get; set; }
        public TVector3 Position { get; set; }
    }

    /// <summary>What a shot would hit: a character's capsule.</summary>
    internal class CCollisionData : ICollisionData
    {
        public bool IsCharacterController => true;
        public int BodyId { get; set; }
    }

    public interface IWeapon
    {
        int CurrentClipAmmo { get; }
        int RemainingClipsAmmo { get; }
        bool AmmoExhausted { get; }
        float DamageFactor { get; set; }
        CTextureAnimation GetTextureAnimation(int animationId);
        void PlayFireSound();
        void PlaySwapInSound();
    }

    /// <summary>A weapon carried by a character: damage, range, ammo (ranged), sounds and HUD texture animations.</summary>
    public class CWeapon : CEntity, IWeapon
    {
        private readonly Dictionary<int, CTextureAnimation> mAnimations = new Dictionary<int, CTextureAnimation>();
        private bool mFiring;

        public CWeapon(int entityId, CWeaponParams param) : base(entityId)
        {
            Params = param;
            AngleAnimationEnabled = AutoPlayFireSound = AutoPlaySwapInSound = true;
            DamageFactor = 1;
            ResetAmmo();
            LoadTextureAnimations();
        }

        internal CWeaponParams Params { get; }
        internal CCharacter Owner { get; set; }
        public bool AngleAnimationEnabled { get; set; }
        public bool AutoPlayFireSound { get; set; }
        public bool AutoPlaySwapInSound { get; set; }
        protected internal CCharacterParams.EOwner OwnerType { get; internal set; }

        protected internal virtual void OnEnterFiringState() { }

        /// <summary>Firing lasts one frame: the base returns the ready state (0).</summary>
        protected internal virtual int OnLoopFiringState(TTime elapsed) => 0;

        protected internal virtual void OnLeaveFiringState() { }
        protected internal virtual void BeforeShootBullet() { }
        protected internal virtual void AfterShootBullet() { }

        protected internal void DetectBulletImpact(ref ICollisionData collisionData)
        {
            CCharacter target = Owner?.FindTarget(Params.Range, out TVector3 contact);
            collisionData = target == null ? null : new CCollisionData { BodyId = target.Id };
        }

        public int CurrentClipAmmo { get; internal set; }
        public int RemainingClipsAmmo { get; internal set; }
        public bool AmmoExhausted => Params.ClipSize > 0 && CurrentClipAmmo == 0 && RemainingClipsAmmo == 0;
        public float DamageFactor { get; set; }

        /// <summary>The HUD animation of that id (2 attack, 3 swap in, 4 swap out) with its owner's event handlers.</summary>
        public CTextureAnimation GetTextureAnimation(int animationId)
        {
            if (!mAnimations.TryGetValue(animationId, out CTextureAnimation animation))
                return null;
            animation.Handlers = Owner?.GetTextureAnimationHandlers(animationId);
            return animation;
        }

        public void PlayFireSound() => PlaySound("FireSound");

        public void PlaySwapInSound() => PlaySound("SwapInSound");

        private void PlaySound(string attribute)
        {
            string name = CDataStore.Text(Params.Element, attribute);
            if (name != null)
                Engine.Audio.API.SoundPlayer.PlaySound(name);
        }

        public override void Update(TTime elapsed)
        {
            if (mFiring && OnLoopFiringState(elapsed) != 1)
            {
                mFiring = false;
                OnLeaveFiringState();
            }
        }

        internal void LoadTextureAnimations()
        {
            mAnimations.Clear();
            foreach (XElement element in Params.Element.Elements("TextureAnimation"))
            {
                CTextureAnimation animation = new CTextureAnimation(element);
                mAnimations[animation.Id] = animation;
            }
        }

        internal void ResetAmmo()
        {
            CurrentClipAmmo = Params.ClipSize;
            RemainingClipsAmmo = Params.ClipSize * Params.Clips;
        }

        internal void AddClips(int clips)
        {
            RemainingClipsAmmo += clips * Params.ClipSize;
            Reload();
        }

        private void Reload()
        {
            if (CurrentClipAmmo == 0)
            {
                CurrentClipAmmo = Math.Min(Params.ClipSize, RemainingClipsAmmo);
                RemainingClipsAmmo -= CurrentClipAmmo;
            }
        }

        /// <summary>One shot: hits the first other character in range along the owner's aim; ranged weapons use a round.</summary>
        internal void Fire(bool autoReload)
        {
            if (Params.ClipSize > 0 && CurrentClipAmmo == 0)
                return;
            mFiring = true;
            OnEnterFiringState();
            if (AutoPlayFireSound)
                PlayFireSound();
            BeforeShootBullet();
            CCharacter target = Owner.FindTarget(Params.Range, out TVector3 contact);
            target?.OnBulletImpact(contact, (int)Math.Round(Params.Damage * DamageFactor), Owner.Id, 0);
            AfterShootBullet();
            if (Params.ClipSize > 0)
            {
                CurrentClipAmmo--;
                if (autoReload)
                    Reload();
            }
        }
    }

    /// <summary>Base of a character's HUD layer.</summary>
    public class CCharacterDisplayLayer : CLayer
    {
        public CCharacterDisplayLayer(CLayerParams param) : base(param) { }

        /// <summary>Writes "current/target" into the label's text.</summary>
        protected internal void UpdateDoubleCounterDisplay(CLabel label, int current, int target)
        {
            label?.Text.Clear().Append(current).Append('/').Append(target);
        }
    }

    /// <summary>
    /// A player or a bot: states Waiting (0), Playing (1), Finished (2) run by the game's hooks, a sub-state machine,
    /// skeletal animations with events, damage, weapons, sounds, particle emitters, sub-entities and the HUD.
    /// </summary>
    public class CCharacter : CEntity
    {
        /// <summary>The characters alive, where shots look for their targets.</summary>
        private static readonly List<CCharacter> mCharacters = new List<CCharacter>();

        private readonly Dictionary<int, AnimationEventHandler[]> mAnimationHandlers = new Dictionary<int, AnimationEventHandler[]>();
        private readonly Dictionary<int, AnimationEventHandler[]> mTextureHandlers = new Dictionary<int, AnimationEventHandler[]>();
        private readonly Dictionary<int, CSource> mSounds = new Dictionary<int, CSource>();
        private readonly Dictionary<int, IParticleEmitter> mEmitters = new Dictionary<int, IParticleEmitter>();
        private readonly List<CEntity> mSubEntities = new List<CEntity>();
        private readonly List<CWeapon> mWeapons = new List<CWeapon>();
        private readonly CBotGuide mBotGuide = new CBotGuide();
        private CAnimationState mMain;
        private CAnimationState mUpper;
        private TVector3 mForward = new TVector3(0, 0, 1);
        private TVector3 mAimPosition;
        private TVector3 mAimDirection;
        private bool mStarted;

        public CCharacter(CCharacterParams param) : base(0)
        {
            CharacterParams = param;
            CharacterTemplate = param.Template;
            ControllerId = param.ControllerId;
            Name = param.PlayerName ?? CharacterTemplate?.Name;
            XElement template = CharacterTemplate?.Element;
            MaxDamage = CDataStore.Int(template, "MaxDamage", 100);
            CapsuleHeight = CDataStore.Float(template, "CapsuleHeight", 1.8f);
            CapsuleRadius = CDataStore.Float(template, "CapsuleRadius", 0.4f);
            CapsuleEnabled = true;
            BotGuide = mBotGuide;
            PathFinder = new CPathFinder();
            StateMachine = new CStateMachine();
            StateMachine.AddState(new TState(0, OnEnterWaitingState, OnLoopWaitingState, OnLeaveWaitingState));
            StateMachine.AddState(new TState(1, OnEnterPlayingState, OnLoopPlayingState, OnLeavePlayingState));
            StateMachine.AddState(new TState(2, OnEnterFinishedState, OnLoopFinishedState, null));
            SubStateMachine = new CStateMachine();
            Display = LayerManager.GetLayer(CharacterTemplate?.Hud) as CCharacterDisplayLayer;
            if (param.BotParams != null)
                SetAvailableWeapons(param.BotParams.Weapons);
            mCharacters.Add(this);
        }

        internal static void Reset() => mCharacters.Clear();

        internal bool IsLocal => CharacterParams.BotParams == null;

        public override void Release()
        {
            foreach (CEntity entity in mSubEntities)
                entity.Release();
            foreach (CWeapon weapon in mWeapons)
                weapon.Release();
            foreach (CSource source in mSounds.Values)
                source?.Stop();
            mCharacters.Remove(this);
            Engine.Logic.API.World.Remove(this);
            base.Release();
        }

        /// <summary>
        /// The sub-entities (the camera), then the state machine (the game's loop), the sub-state machine while playing,
        /// the skeletal animations, the move and the weapons. A zero time only updates the sub-entities.
        /// </summary>
        public override void Update(TTime elapsed)
        {
            ElapsedTime = elapsed;
            foreach (CEntity entity in mSubEntities)
                entity.Update(elapsed);
            float seconds = elapsed.FloatSeconds;
            if (seconds > 0 && mStarted)
            {
                StateMachine.Update(elapsed);
                if (IsPlaying)
                    SubStateMachine.Update(elapsed);
                UpdateAnimation(mMain, seconds);
                UpdateAnimation(mUpper, seconds);
                if (DefaultAnimationEnabled && MainAnimationIsStopped && CharacterTemplate?.Animations.Count > 0)
                    PlayAnimation(CharacterTemplate.Animations[0].Id, false);
                Position = Position + LinearVelocity * seconds;
                OnAttachWeapons();
                foreach (CWeapon weapon in mWeapons)
                    weapon.Update(elapsed);
            }
        }

        /// <summary>Goes to that main state (0 Waiting, 1 Playing, 2 Finished) if not in it.</summary>
        internal void ChangeState(int stateId)
        {
            if (StateMachine.CurrentStateId != stateId)
                StateMachine.ChangeState(stateId);
        }

        /// <summary>Back to Waiting (in the world under its id), no damage, standing still, no skeletal animation.</summary>
        protected internal virtual void Restart()
        {
            if (mStarted)
                StateMachine.End();
            mStarted = true;
            StateMachine.Begin(0);
            Engine.Logic.API.World.Add(this);
            ClearDamage();
            ResetLinearVelocity();
            mMain = mUpper = null;
        }

        protected internal virtual void InitCameras() { }

        protected internal virtual void EnableDisplay(bool enable)
        {
            if (Display == null)
                return;
            if (enable)
                LayerManager.OpenLayer(CharacterTemplate.Hud);
            else
                LayerManager.CloseLayer(CharacterTemplate.Hud);
        }

        protected internal virtual void OnPause(bool pause) { }
        protected internal virtual void OnEnterWaitingState() { }
        protected internal virtual int OnLoopWaitingState(TTime elapsed) => 0;
        protected internal virtual void OnLeaveWaitingState() { }
        protected internal virtual void OnEnterPlayingState() { }
        protected internal virtual int OnLoopPlayingState(TTime elapsed) => 1;
        protected internal virtual void OnLeavePlayingState() { }
        protected internal virtual void OnEnterFinishedState() { }
        protected internal virtual int OnLoopFinishedState(TTime elapsed) => 2;

        public virtual void Spawn(TVector3 position, TVector3 direction)
        {
            Position = position;
            ForwardVector = direction;
        }

        protected internal virtual void ApplyProfileSettings() { }
        protected internal virtual void OnAttachWeapons() { }
        protected internal virtual void OnBulletImpact(TVector3 contactPoint, int damagePoints, int shooterEntityId, byte shooterOnlineId) { }
        protected internal virtual void OnTrigger(CTrigger trigger) { }
        protected internal virtual void OnWeaponChanged(IWeapon previous, IWeapon next) { }
        protected internal virtual void OnIncreasedDamage(int points) { }
        protected internal virtual bool ObjectiveAchieved => false;
        protected internal virtual CPlayerResults GetPlayerResults(bool success) => new CPlayerResults(Name);
        protected internal virtual void StoreLevelResultsInProfile(int levelIndex, bool success) { }
        protected internal virtual void SubmitScores(bool success) { }
        protected internal CCharacterParams CharacterParams { get; internal set; }
        protected internal CCharacterTemplate CharacterTemplate { get; internal set; }
        public string Name { get; internal set; }
        protected internal EControllerId ControllerId { get; internal set; }
        protected internal CStateMachine StateMachine { get; internal set; }
        protected internal CStateMachine SubStateMachine { get; internal set; }
        public bool IsPlaying => mStarted && StateMachine.CurrentStateId == 1;
        public bool IsFinished => mStarted && StateMachine.CurrentStateId == 2;
        protected internal TTime ElapsedTime { get; internal set; }
        public TVector3 Position { get; set; }

        /// <summary>Heading around Y; follows ForwardVector.</summary>
        public TAngle Orientation
        {
            get => mForward.AngleXZ;
            set => mForward = new TAngle3(value.Degrees, 0, 0).LookAtVector;
        }

        /// <summary>Unit facing direction; turns are immediate in the stand-in.</summary>
        public TVector3 ForwardVector
        {
            get => mForward;
            set
            {
                if (value.Length > 0)
                    mForward = value.GetNormalized();
            }
        }

        public TVector3 LinearVelocity { get; set; }
        public bool Visible { get; set; }
        protected internal float CapsuleRadius { get; internal set; }
        protected internal float CapsuleHeight { get; internal set; }
        protected internal bool CapsuleEnabled { get; set; }

        /// <summary>Turns are already immediate: nothing left to apply.</summary>
        protected internal void SnapOrientation() { }

        public void ResetLinearVelocity() => LinearVelocity = new TVector3();

        protected internal void AddSubEntity(CEntity subEntity) => mSubEntities.Add(subEntity);

        internal IReadOnlyList<CEntity> SubEntities => mSubEntities;

        protected internal IBotGuide BotGuide { get; internal set; }
        protected internal IPathFinder PathFinder { get; internal set; }

        protected internal void AdvanceBotGuide(TTime elapsed, float distance)
        {
            mBotGuide.Advance(distance);
            Position = mBotGuide.Position;
        }

        public int Damage { get; internal set; }
        public int MaxDamage { get; internal set; }
        public bool FullDamage => Damage >= MaxDamage;

        protected internal void IncreaseDamage(int points, bool notify)
        {
            Damage = Math.Min(Damage + points, MaxDamage);
            if (notify)
                OnIncreasedDamage(points);
        }

        protected internal void DecreaseDamage(int points, bool notify) => Damage = Math.Max(Damage - points, 0);

        protected internal void ClearDamage() => Damage = 0;

        protected internal void ScaleMaxDamage(float factor) => MaxDamage = (int)Math.Round(MaxDamage * factor);

        protected internal bool DefaultAnimationEnabled { get; set; }
        protected internal int MainAnimationId => mMain?.Animation.Id ?? 0;
        protected internal bool MainAnimationIsStopped => mMain == null || mMain.Stopped;
        protected internal float MainAnimationTimeRelative => mMain == null ? 0 : mMain.Time / mMain.Animation.Length;
        protected internal bool UpperAnimationIsActive => mUpper != null && !mUpper.Stopped;
        protected internal float UpperAnimationTimeRelative => mUpper == null ? 0 : mUpper.Time / mUpper.Animation.Length;

        protected internal void PlayAnimation(int animationId, bool restart) => PlayAnimation(animationId, restart, 1);

        /// <summary>Plays on the whole skeleton or as the upper-body overlay, as the animation says; a running one goes on unless restart.</summary>
        protected internal void PlayAnimation(int animationId, bool restart, float speedFactor)
        {
            CCharacterTemplate.CAnimation animation = FindAnimation(animationId);
            if (animation == null)
                return;
            CAnimationState state = animation.FullSkeleton ? mMain : mUpper;
            if (!restart && state != null && state.Animation == animation && !state.Stopped)
                return;
            state = new CAnimationState { Animation = animation, Speed = speedFactor };
            if (animation.FullSkeleton)
                mMain = state;
            else
                mUpper = state;
        }

        protected internal void StopUpperAnimation() => mUpper = null;

        protected internal bool AnimationAffectsFullSkeleton(int animationId) => FindAnimation(animationId)?.FullSkeleton ?? false;

        protected internal void RegisterAnimationEventHandlers(int animationId, params AnimationEventHandler[] handlers)
        {
            mAnimationHandlers[animationId] = handlers;
        }

        protected internal void RegisterTextureAnimationEventHandlers(int animationId, params AnimationEventHandler[] handlers)
        {
            mTextureHandlers[animationId] = handlers;
        }

        internal AnimationEventHandler[] GetTextureAnimationHandlers(int animationId)
        {
            return mTextureHandlers.TryGetValue(animationId, out AnimationEventHandler[] handlers) ? handlers : null;
        }

        protected internal void AddSoundSource(int id, string soundName)
        {
            mSounds[id] = Engine.Audio.API.SoundPlayer.CreateSoundSource(soundName);
        }

        protected internal CSource GetSoundSource(int id) => mSounds.TryGetValue(id, out CSource source) ? source : null;

        protected internal void AddParticleEmitter(int id, string emitterName, TVector3 offset)
        {
            mEmitters[id] = new CParticleEmitter { Position = Position + offset };
        }

        protected internal IParticleEmitter GetParticleEmitter(int id) => mEmitters.TryGetValue(id, out IParticleEmitter emitter) ? emitter : null;

        protected internal bool WeaponAutoReloading { get; set; }
        public IWeapon ActiveWeapon => mActive;
        private CWeapon mActive;

        /// <summary>Carries the weapons of those names; names the database does not know ("None") are skipped.</summary>
        protected internal void SetAvailableWeapons(string[] weaponNames)
        {
            mWeapons.Clear();
            mActive = null;
            foreach (string name in weaponNames)
            {
                CWeaponParams param = CDatabase.Singleton.GetWeaponParams(name);
                if (param == null)
                    continue;
                CWeapon weapon = CReflectionHelper.Create<CWeapon>(param.ClassName, 0, param);
                weapon.Owner = this;
                weapon.OwnerType = IsLocal ? CCharacterParams.EOwner.Local : CCharacterParams.EOwner.Bot;
                mWeapons.Add(weapon);
            }
        }

        protected internal IWeapon FindWeapon(string weaponName) => mWeapons.Find(w => w.Params.Name == weaponName);

        protected internal void ResetWeapons() => mWeapons.ForEach(w => w.ResetAmmo());

        protected internal void LoadWeaponTextureAnimations(bool reload) => mWeapons.ForEach(w => w.LoadTextureAnimations());

        protected internal void SelectFirstWeapon() => SelectWeapon(0);

        public void SelectNextWeapon() => SelectWeapon(mWeapons.IndexOf(mActive) + 1);

        public void SelectPreviousWeapon() => SelectWeapon(mWeapons.IndexOf(mActive) + mWeapons.Count - 1);

        private void SelectWeapon(int index)
        {
            CWeapon previous = mActive;
            if (mWeapons.Count == 0 || mWeapons[index % mWeapons.Count] == previous)
                return;
            mActive = mWeapons[index % mWeapons.Count];
            if (mActive.AutoPlaySwapInSound)
                mActive.PlaySwapInSound();
            OnWeaponChanged(previous, mActive);
        }

        /// <summary>Fires the active weapon once along the aim given by SetWeaponTransform.</summary>
        protected internal void FireWeapon(bool playSound) => mActive?.Fire(WeaponAutoReloading);

        protected internal void HideWeapon() => mActive = null;

        protected internal void AddClipsToAllWeapons(int clips) => mWeapons.ForEach(w => w.AddClips(clips));

        protected internal void SetWeaponTransform(TMatrix modelTransform, TMatrix aimTransform)
        {
            mAimPosition = aimTransform.Translation;
            mAimDirection = aimTransform.Forward;
        }

        protected internal CCharacterDisplayLayer Display { get; internal set; }

        /// <summary>
        /// The first other visible character whose capsule (a vertical segment from its feet, with its radius) the aim
        /// passes within range; the contact is the nearest point of the aim to the capsule's axis. A character whose
        /// collision group (1 the player, 2 the bots) has its collisions with the shots' group (4) turned off is missed.
        /// </summary>
        internal CCharacter FindTarget(float range, out TVector3 contact)
        {
            CCharacter found = null;
            contact = new TVector3();
            float flat = mAimDirection.X * mAimDirection.X + mAimDirection.Z * mAimDirection.Z;
            if (flat <= 0)
                return null;
            foreach (CCharacter other in mCharacters)
            {
                if (other == this || !other.Visible || !other.CapsuleEnabled || !other.IsPlaying
                    || !Engine.Physics.API.Simulator.CollisionsEnabled(other.IsLocal ? 1 : 2, 4))
                    continue;
                TVector3 toOther = other.Position - mAimPosition;
                float along = (toOther.X * mAimDirection.X + toOther.Z * mAimDirection.Z) / flat;
                TVector3 point = mAimPosition + mAimDirection * along;
                TVector3 off = point - other.Position;
                float height = off.Y;
                off.Y = 0;
                if (along >= 0 && along <= range && off.Length <= other.CapsuleRadius
                    && height >= -other.CapsuleRadius && height <= other.CapsuleHeight + other.CapsuleRadius)
                {
                    range = along;
                    found = other;
                    contact = point;
                }
            }
            return found;
        }

        private CCharacterTemplate.CAnimation FindAnimation(int id) => CharacterTemplate?.Animations.Find(a => a.Id == id);

        /// <summary>Advances an animation, firing its events as their times pass; a looping one wraps, the others stop.</summary>
        private void UpdateAnimation(CAnimationState state, float seconds)
        {
            if (state == null || state.Stopped)
                return;
            CCharacterTemplate.CAnimation animation = state.Animation;
            state.Time += seconds * state.Speed;
            mAnimationHandlers.TryGetValue(animation.Id, out AnimationEventHandler[] handlers);
            while (state.NextEvent < animation.Events.Length && animation.Events[state.NextEvent] <= state.Time)
            {
                int index = state.NextEvent++;
                if (handlers != null && index < handlers.Length)
                    handlers[index](index, animation.Events.Length);
            }
            if (state.Time >= animation.Length)
            {
                if (animation.Loops)
                {
                    state.Time -= animation.Length;
                    state.NextEvent = 0;
                }
                else
                {
                    state.Time = animation.Length;
                    state.Stopped = true;
                }
            }
        }

        private class CAnimationState
        {
            public CCharacterTemplate.CAnimation Animation;
            public float Time;
            public float Speed;
            public int NextEvent;
            public bool Stopped;
        }
    }
}
