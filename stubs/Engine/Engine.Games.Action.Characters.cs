// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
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
    public class CWeaponParams
    {
        public CPropertyParser GetCustomProperties() => default;
        public string Icon { get; internal set; }
    }

    public class CDatabase
    {
        public static CDatabase Singleton { get; internal set; }
        public CWeaponParams GetWeaponParams(string weaponName) => default;
    }

    public class CTriggerParams
    {
    }

    public class CTrigger
    {
        public CTrigger(CTriggerParams param, int uniqueId, Engine.Games.CArena arena, System.Random randGen) { }
        public CTrigger(CTriggerParams param, int uniqueId, TMatrix world) { }
        protected internal virtual void Update(TTime elapsed) { }
        public int Id { get; internal set; }
        public TVector3 Position { get; internal set; }
        public int ItemAmount { get; set; }
        public CPropertyParser GetCustomProperties() => default;
        protected internal void RotateModel(TAngle3 rotation) { }
        protected internal void TranslateModel(TVector3 translation) { }
        public void Disable(bool hide) { }
        protected internal bool SphereInFront(TVector3 center, float radius) => default;
    }

    public struct TSharedCharacterData
    {
        public int mEntityId;
        public bool mIsLocal;
        public bool mIsDead;
        public TVector3 mPosition;
    }

    public class CBotParams
    {
        public CPropertyParser GetCustomProperties() => default;
        public float AttackDistance { get; internal set; }
    }

    public class CCharacterTemplate
    {
        public CPropertyParser GetCustomProperties() => default;
        public float WalkSpeed { get; internal set; }
        public float RunSpeed { get; internal set; }
        public Vector2 LookSpeed { get; internal set; }
        public Vector2 LookSensitivityFactor { get; internal set; }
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

    public class CWeapon : CEntity, IWeapon
    {
        public CWeapon(int entityId, CWeaponParams param) : base(entityId) { }
        public bool AngleAnimationEnabled { get; set; }
        public bool AutoPlayFireSound { get; set; }
        public bool AutoPlaySwapInSound { get; set; }
        protected internal CCharacterParams.EOwner OwnerType { get; internal set; }
        protected internal virtual void OnEnterFiringState() { }
        protected internal virtual int OnLoopFiringState(TTime elapsed) => default;
        protected internal virtual void OnLeaveFiringState() { }
        protected internal virtual void BeforeShootBullet() { }
        protected internal virtual void AfterShootBullet() { }
        protected internal void DetectBulletImpact(ref ICollisionData collisionData) { }
        public int CurrentClipAmmo { get; internal set; }
        public int RemainingClipsAmmo { get; internal set; }
        public bool AmmoExhausted { get; internal set; }
        public float DamageFactor { get; set; }
        public CTextureAnimation GetTextureAnimation(int animationId) => default;
        public void PlayFireSound() { }
        public void PlaySwapInSound() { }
    }

    public class CCharacterDisplayLayer : CLayer
    {
        public CCharacterDisplayLayer(CLayerParams param) : base(param) { }
        protected internal void UpdateDoubleCounterDisplay(CLabel label, int current, int target) { }
    }

    public class CCharacter : CEntity
    {
        public CCharacter(CCharacterParams param) : base(0) { }
        public override void Release() { }
        public override void Update(TTime elapsed) { }
        protected internal virtual void Restart() { }
        protected internal virtual void InitCameras() { }
        protected internal virtual void EnableDisplay(bool enable) { }
        protected internal virtual void OnPause(bool pause) { }
        protected internal virtual void OnEnterWaitingState() { }
        protected internal virtual int OnLoopWaitingState(TTime elapsed) => default;
        protected internal virtual void OnLeaveWaitingState() { }
        protected internal virtual void OnEnterPlayingState() { }
        protected internal virtual int OnLoopPlayingState(TTime elapsed) => default;
        protected internal virtual void OnLeavePlayingState() { }
        protected internal virtual void OnEnterFinishedState() { }
        protected internal virtual int OnLoopFinishedState(TTime elapsed) => default;
        public virtual void Spawn(TVector3 position, TVector3 direction) { }
        protected internal virtual void ApplyProfileSettings() { }
        protected internal virtual void OnAttachWeapons() { }
        protected internal virtual void OnBulletImpact(TVector3 contactPoint, int damagePoints, int shooterEntityId, byte shooterOnlineId) { }
        protected internal virtual void OnTrigger(CTrigger trigger) { }
        protected internal virtual void OnWeaponChanged(IWeapon previous, IWeapon next) { }
        protected internal virtual void OnIncreasedDamage(int points) { }
        protected internal virtual bool ObjectiveAchieved { get; internal set; }
        protected internal virtual CPlayerResults GetPlayerResults(bool success) => default;
        protected internal virtual void StoreLevelResultsInProfile(int levelIndex, bool success) { }
        protected internal virtual void SubmitScores(bool success) { }
        protected internal CCharacterParams CharacterParams { get; internal set; }
        protected internal CCharacterTemplate CharacterTemplate { get; internal set; }
        public string Name { get; internal set; }
        protected internal EControllerId ControllerId { get; internal set; }
        protected internal CStateMachine StateMachine { get; internal set; }
        protected internal CStateMachine SubStateMachine { get; internal set; }
        public bool IsPlaying { get; internal set; }
        public bool IsFinished { get; internal set; }
        protected internal TTime ElapsedTime { get; internal set; }
        public TVector3 Position { get; set; }
        public TAngle Orientation { get; set; }
        public TVector3 ForwardVector { get; set; }
        public TVector3 LinearVelocity { get; set; }
        public bool Visible { get; set; }
        protected internal float CapsuleRadius { get; internal set; }
        protected internal float CapsuleHeight { get; internal set; }
        protected internal bool CapsuleEnabled { get; set; }
        protected internal void SnapOrientation() { }
        public void ResetLinearVelocity() { }
        protected internal void AddSubEntity(CEntity subEntity) { }
        protected internal IBotGuide BotGuide { get; internal set; }
        protected internal IPathFinder PathFinder { get; internal set; }
        protected internal void AdvanceBotGuide(TTime elapsed, float distance) { }
        public int Damage { get; internal set; }
        public int MaxDamage { get; internal set; }
        public bool FullDamage { get; internal set; }
        protected internal void IncreaseDamage(int points, bool notify) { }
        protected internal void DecreaseDamage(int points, bool notify) { }
        protected internal void ClearDamage() { }
        protected internal void ScaleMaxDamage(float factor) { }
        protected internal bool DefaultAnimationEnabled { get; set; }
        protected internal int MainAnimationId { get; internal set; }
        protected internal bool MainAnimationIsStopped { get; internal set; }
        protected internal float MainAnimationTimeRelative { get; internal set; }
        protected internal bool UpperAnimationIsActive { get; internal set; }
        protected internal float UpperAnimationTimeRelative { get; internal set; }
        protected internal void PlayAnimation(int animationId, bool restart) { }
        protected internal void PlayAnimation(int animationId, bool restart, float speedFactor) { }
        protected internal void StopUpperAnimation() { }
        protected internal bool AnimationAffectsFullSkeleton(int animationId) => default;
        protected internal void RegisterAnimationEventHandlers(int animationId, params AnimationEventHandler[] handlers) { }
        protected internal void RegisterTextureAnimationEventHandlers(int animationId, params AnimationEventHandler[] handlers) { }
        protected internal void AddSoundSource(int id, string soundName) { }
        protected internal Engine.Audio.CSource GetSoundSource(int id) => default;
        protected internal void AddParticleEmitter(int id, string emitterName, TVector3 offset) { }
        protected internal IParticleEmitter GetParticleEmitter(int id) => default;
        protected internal bool WeaponAutoReloading { get; set; }
        public IWeapon ActiveWeapon { get; internal set; }
        protected internal void SetAvailableWeapons(string[] weaponNames) { }
        protected internal IWeapon FindWeapon(string weaponName) => default;
        protected internal void ResetWeapons() { }
        protected internal void LoadWeaponTextureAnimations(bool reload) { }
        protected internal void SelectFirstWeapon() { }
        public void SelectNextWeapon() { }
        public void SelectPreviousWeapon() { }
        protected internal void FireWeapon(bool playSound) { }
        protected internal void HideWeapon() { }
        protected internal void AddClipsToAllWeapons(int clips) { }
        protected internal void SetWeaponTransform(TMatrix modelTransform, TMatrix aimTransform) { }
        protected internal CCharacterDisplayLayer Display { get; internal set; }
    }
}
