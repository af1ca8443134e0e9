/*
 * Drives the locally controlled first-person character: reads template and profile values, turns
 * analog input into movement and look changes, and runs the weapon animation sequence (swap out,
 * swap in, attack with one queued repeat). Pickups and enemy kills arrive as trigger and kill
 * callbacks. They update per-level counters, the stored profile and the HUD layer held in Display.
 * While playing, each loop keeps the camera on the character, plays footsteps and advances the
 * weapon animation. Level end turns kill count, time left and remaining health into a score. The
 * results object built by GetPlayerResults is later read when the score is stored in the profile.
 */
using System.Diagnostics.CodeAnalysis;
using Engine;
using Engine.Input;
using Engine.Animation;
using Engine.Audio;
using Engine.Games.Action;
using Engine.Gui;
using Engine.Logic;

namespace Dungeons
{
    /// <summary>
    /// Controlled by the local player
    /// </summary>
    public class CLocalCharacter : CGameCharacter
    {
        #region Types

        // sub-entities
        enum ESubEntityId
        {
            Camera = 0
        }

        #endregion

        #region Properties

        /// <summary>
        /// Number of key items the gate needs; OnTrigger compares the picked-up item count against
        /// it.
        /// </summary>
        public int TargetItems { get; set; }

        #endregion

        #region Fields

        // subentities
        CPlayerCamera mCamera = null;
        // item collectors pending
        int mPickedItems = 0;
        // time used to complete level
        TTime mLevelTime;
        // xp collected in level
        int mLevelXP = 0;
        // gold collected in level
        int mLevelGold = 0;
        // aiming and camera control
        bool mInvertYAxis = false;
        bool mRumbleEnabled = false;
        TVector2 mAimingSensitivity = new TVector2(1.0f, 1.0f);
        // player playing results
        CPlayerResults mPlayerResults;
        // weapon animation logic
        CTextureAnimation mWeaponAnimation = null;
        /// <summary>
        /// Read from the template's custom properties in the constructor; it stays at zero when the
        /// template has no custom properties.
        /// </summary>
        float mGridMoveDistance;
        // profile settings
        int mEndurance = 1;
        /// <summary>
        /// Profile agility scales walking and run speed in Walk; the constructor also copies it
        /// into the attack factor, which sets the speed of every weapon animation.
        /// </summary>
        float mMoveSpeedFactor = 1.0f;
        float mAttackSpeedFactor = 1.0f;
        /// <summary>
        /// Set when attack is pressed during the tail of an attack animation, so one more attack
        /// starts as soon as it ends.
        /// </summary>
        bool mAttackQueued = false;
        /// <summary>
        /// Latched on the first boss kill. ObjectiveAchieved then waits on mFinishTimer, which only
        /// grows while this is set.
        /// </summary>
        bool mBossKilled = false;
        TTime mFinishTimer;

        #endregion

        #region Init / Release

        public CLocalCharacter(CCharacterParams param)
            : base(param)
        {
            // local player entities
            CCharacterTemplate template = param.Template;
            // A missing template or missing custom properties leave the defaults below: no
            // flashlight name, zero offset and zero bounce.
            CPropertyParser customProp = template != null ? template.GetCustomProperties() : null;
            string flashLightName = null;
            TVector3 flashLightOffset = new TVector3();
            float cameraBounceHeight = 0.0f;
            if (customProp != null)
            {
                mGridMoveDistance = customProp.GetFloatProperty("GridMoveDistance");
                flashLightName = customProp.GetStringProperty("FlashLightName");
                flashLightOffset = customProp.GetVector3Property("FlashLightOffset");
                cameraBounceHeight = customProp.GetFloatProperty("CameraBounceHeight");
            }
            // camera
            mCamera = new CPlayerCamera((int)ESubEntityId.Camera, param.LocalIndex, false, flashLightName,
                flashLightOffset, cameraBounceHeight);
            // Sub-entity id 0 is the camera slot from ESubEntityId.
            AddSubEntity(mCamera);

            // profile
            ApplyProfileSettings();
            CProfileData profile = GetProfileData();
            if (profile != null)
            {
                mEndurance = profile.Endurance;
                // Agility 1..10 maps to a speed factor of 1.0..1.25, clamped outside that range.
                // For example, agility 5 gives 1 + (4/9)*0.25 ≈ 1.11, and agility 10 gives 1.25.
                mMoveSpeedFactor = (1f + CMath.Clamp((profile.Agility - 1) / 9f, 0f, 1f) * 0.25f);
                mAttackSpeedFactor = mMoveSpeedFactor;
                // Only the profile's melee and ranged weapons are made available; the damage bonus
                // below goes on the melee one.
                SetAvailableWeapons(new string[] { profile.MeleeWeapon, profile.RangedWeapon });
                IWeapon meleeWeapon = FindWeapon(profile.MeleeWeapon);
                if (meleeWeapon != null)
                {
                    // Strength 1..10 scales melee damage from 1x to 2x. Strength 10 gives 2.0 and
                    // strength 4 gives 1 + 3/9 ≈ 1.33.
                    meleeWeapon.DamageFactor = 1f + CMath.Clamp((profile.Strength - 1) / 9f, 0f, 1f);
                }
            }

            // weapon events
            RegisterTextureAnimationEventHandlers((int)EWeaponAnimationId.SwapIn, SwapInAnimationEventHandler);
            // Of the attack animation's events, index 0 plays the fire sound and later ones fire
            // the weapon (see AttackAnimationEventHandler).
            RegisterTextureAnimationEventHandlers((int)EWeaponAnimationId.Attack, AttackAnimationEventHandler, AttackAnimationEventHandler, AttackAnimationEventHandler);

            // sounds
            AddSoundSource((int)ESoundId.FootStep, "PlayerFootStep");
            AddSoundSource((int)ESoundId.Hurt, "PlayerImpact");
        }

        public override void Release()
        {
            base.Release();
        }

        CProfileData GetProfileData()
        {
            // Returns null when no profile is bound to this controller; every caller checks for
            // that.
            return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>(ControllerId);
        }

        protected override void ApplyProfileSettings()
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // invert y axis
                mInvertYAxis = profileData.YAxisInverted;
                // aiming sensitivity
                mAimingSensitivity = GetAimingSensitivity(profileData);
                mRumbleEnabled = profileData.RumbleEnabled;
            }
        }

        TVector2 GetAimingSensitivity(CProfileData profileData)
        {
            TVector2 sensitivity = new TVector2(1.0f, 1.0f);
            // Without a profile or template, the sensitivity stays at 1.0 on both axes.
            if (profileData != null && CharacterTemplate != null)
            {
                // x
                switch (profileData.AimingSensitivityX)
                {
                    // High multiplies by the template factor and Low divides by it; any other
                    // value keeps 1.0. With a factor of 2, High gives 2.0 and Low gives 0.5.
                    case (int)EAimingSensitivity.High:
                        sensitivity.X *= CharacterTemplate.LookSensitivityFactor.X;
                        break;
                    case (int)EAimingSensitivity.Low:
                        sensitivity.X /= CharacterTemplate.LookSensitivityFactor.X;
                        break;
                    default: break;
                }
                // y
                switch (profileData.AimingSensitivityY)
                {
                    case (int)EAimingSensitivity.High:
                        sensitivity.Y *= CharacterTemplate.LookSensitivityFactor.Y;
                        break;
                    case (int)EAimingSensitivity.Low:
                        sensitivity.Y /= CharacterTemplate.LookSensitivityFactor.Y;
                        break;
                    default: break;
                }
            }
            return sensitivity;
        }

        protected override void Restart()
        {
            // reset base
            base.Restart();
        }

        public override void Spawn(TVector3 position, TVector3 direction)
        {
            // pos
            this.Position = position;
            // Orientation is snapped before the zero-time Update, so that update runs with the new
            // position and facing.
            this.ForwardVector = direction;
            SnapOrientation();

            // update
            Update(TTime.Zero);

            // show
            Visible = true;

            // restore texture
            StopUpperAnimation();
            // Clears any damage left from an earlier life so the character respawns at full
            // health.
            ClearDamage();

            // init weapons
            ResetWeapons();
            // Weapon texture animations are loaded before a weapon is selected; OnWeaponChanged
            // reads the weapon's swap animations.
            LoadWeaponTextureAnimations(true);
            SelectFirstWeapon();
        }

        protected override void InitCameras()
        {
            base.InitCameras();

            // camera
            mCamera.Activate(0);
            mCamera.ResetRoll();
            mCamera.Position = Position;
            mCamera.LookAtVector = ForwardVector;
            mCamera.Speed = 0.0f;
        }

        protected override void EnableDisplay(bool enable)
        {
            base.EnableDisplay(enable);

            // minimap is not shown on Hard
            var showMinimap = (CharacterParams.LevelDifficulty != (int)EDifficulty.Hard);
            // The minimap layer opens only on enable when difficulty is not Hard. Disabling always
            // closes it, whatever the difficulty.
            if (enable)
            {
                if (showMinimap) Engine.Gui.API.LayerManager.OpenLayer("Minimap", null);
            }
            else
            {
                Engine.Gui.API.LayerManager.CloseLayer("Minimap");
            }

            // init display
            CPlayerDisplay display = Display as CPlayerDisplay;
            if (display != null)
            {
                // initial values from profile
                CProfileData profile = GetProfileData();
                // The XP and gold counters show the profile's running totals rather than this
                // level's, and 0 when there is no profile.
                int xp = (profile != null ? profile.ExperiencePoints : 0);
                int gold = (profile != null ? profile.Gold : 0);

                // update
                display.UpdateAmmoDisplay(ActiveWeapon, false);
                display.UpdateDamageDisplay(Damage, MaxDamage, false, false);
                display.UpdateXPDisplay(xp, false);
                display.UpdateGoldDisplay(gold, false);
                display.UpdateCrosshair(ActiveWeapon);
                display.ShowMinimapFrame(showMinimap);
            }
        }

        #endregion

        #region Methods

        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);
        }

        protected override void OnPause(bool pause)
        {
            base.OnPause(pause);
            // Settings are reapplied only when unpausing, so changes made in a pause menu take
            // effect on resume.
            if (!pause)
            {
                // refresh profile data (settings may have changed)
                ApplyProfileSettings();
            }
        }

        protected override void OnTrigger(CTrigger trigger)
        {
            base.OnTrigger(trigger);

            // get display
            CPlayerDisplay display = Display as CPlayerDisplay;
            bool easy = (CharacterParams.LevelDifficulty == (int)EDifficulty.Easy);

            // process
            switch (trigger.Id)
            {
                case (int)ETriggerId.Door: // open door
                    {
                        CDoor door = trigger as CDoor;
                        if (door != null)
                            door.OnTrigger(this.Position);
                    }
                    break;
                case (int)ETriggerId.Gate:  // open gate (go to next level)
                    // If the count is short and a display exists, only the message is shown. If no
                    // display exists, the door still stays shut because the count is checked again
                    // below.
                    if (display != null && mPickedItems < TargetItems)
                    {
                        display.ShowLockedDoorMessage(TargetItems);
                    }
                    else
                    {
                        CDoor door = trigger as CDoor;
                        if (door != null && mPickedItems >= TargetItems)
                            door.OnTrigger(this.Position);
                    }
                    break;
                case (int)ETriggerId.Key:  // item collected
                    trigger.Disable(true);
                    Engine.Audio.API.SoundPlayer.PlaySound("PickItem");
                    // ItemAmount is added, so one trigger can count as several items toward
                    // TargetItems.
                    mPickedItems += trigger.ItemAmount;
                    UpdateItemsDisplay(true);
                    break;
                case (int)ETriggerId.Ammo: // ammo collected
                    trigger.Disable(true);
                    Engine.Audio.API.SoundPlayer.PlaySound("PickItem");
                    AddClipsToAllWeapons(trigger.ItemAmount);
                    // update
                    if (display != null)
                    {
                        display.UpdateAmmoDisplay(ActiveWeapon, true);
                    }
                    break;
                case (int)ETriggerId.Health:   // health collected
                    trigger.Disable(true);
                    Engine.Audio.API.SoundPlayer.PlaySound("PickItem");
                    // Health pickups work by lowering accumulated damage.
                    DecreaseDamage(trigger.ItemAmount, true);
                    // update
                    if (display != null)
                    {
                        display.UpdateDamageDisplay(Damage, MaxDamage, false, true);
                    }
                    break;
                case (int)ETriggerId.Gold:   // gold collected
                    trigger.Disable(true);
                    Engine.Audio.API.SoundPlayer.PlaySound("PickItem");
                    // Easy gives 25% more gold, rounded down by integer division: 10 becomes 50/4
                    // = 12 and 3 becomes 15/4 = 3.
                    int gold = (easy ? (trigger.ItemAmount * 5) / 4 : trigger.ItemAmount);
                    // The level total counts the adjusted amount even when no profile exists to
                    // receive it.
                    mLevelGold += gold;
                    CProfileData profile = GetProfileData();
                    if (profile != null)
                    {
                        profile.AddGold(gold);
                        if (display != null)
                        {
                            display.UpdateGoldDisplay(profile.Gold, true);
                        }
                    }
                    break;
            }
        }

        public void ChangeCamera()
        {
            mCamera.ChangeCamera();
        }

        public void Walk(TVector2 direction)
        {
            // Movement input only has an effect in first-person view, and only while playing or
            // finished without full damage.
            if (mCamera.IsFirstPerson && CharacterTemplate != null)
            {
                bool attacking = IsAttacking;
                if (IsPlaying || (IsFinished && !FullDamage))
                {
                    float moveSpeed = CharacterTemplate.WalkSpeed;
                    // perform initial of total movement along current direction
                    float forwardSpeed = (direction.Y > 0 && !attacking ? CharacterTemplate.RunSpeed : moveSpeed);
                    TVector3 forwardVector = mCamera.LookAtVector;       // look at
                    TVector3 sideVector = mCamera.RightVector;   // right
                    // keep movement along horizontal plane
                    forwardVector.Y = 0;
                    sideVector.Y = 0;
                    // calculate movement
                    TVector3 forwardMove = forwardVector.GetNormalized() * direction.Y * forwardSpeed * mMoveSpeedFactor;
                    TVector3 sideMove = sideVector.GetNormalized() * direction.X * moveSpeed * mMoveSpeedFactor;
                    // add both to apply final direction
                    TVector3 move = forwardMove + sideMove;

                    // set linear velocity
                    if (move.Length > 0.1f)
                    {
                        base.LinearVelocity = move;
                    }
                    else
                    {
                        ResetLinearVelocity();
                    }
                }
            }
        }

        public void Turn(TVector2 analog)
        {
            if (mCamera.IsFirstPerson && CharacterTemplate != null)
            {
                if (IsPlaying || (IsFinished && !FullDamage))
                {
                    // Rates are scaled by this frame's elapsed time. Analog X = 1, look speed 2,
                    // sensitivity 1 and 0.5 s elapsed turn by 1.0 angle unit.
                    float time = ElapsedTime.FloatSeconds;
                    // left/right look
                    Microsoft.Xna.Framework.Vector2 lookSpeed = CharacterTemplate.LookSpeed;
                    float azimuth = analog.X * lookSpeed.X * mAimingSensitivity.X;
                    Orientation += new TAngle(azimuth * time);
                    // up/down look
                    float inclination = (mInvertYAxis ? -analog.Y : analog.Y) * lookSpeed.Y * mAimingSensitivity.Y;
                    mCamera.LookVertical(new TAngle(inclination * time));

                    // update camera
                    mCamera.LookAtVector = ForwardVector;
                }
            }
        }

        protected override void OnAttachWeapons()
        {
            // attach weapons to camera position
            TMatrix transform = TMatrix.CreateWorld(mCamera.Position, mCamera.LookAtVector);
            // The same camera world transform is passed for both weapon slots, so the weapon
            // follows the camera's view.
            SetWeaponTransform(transform, transform);
        }

        public void Attack()
        {
            // allow attack when weapon is ready
            if (mWeaponAnimation != null && mWeaponAnimation.Finished)
            {
                // require certain animations
                if (mWeaponAnimation.Id == (int)EWeaponAnimationId.SwapIn || mWeaponAnimation.Id == (int)EWeaponAnimationId.Attack)
                {
                    // get normal animation
                    IWeapon weapon = ActiveWeapon;
                    // With ammo exhausted, the press is ignored and the current animation stays as
                    // it is.
                    if (weapon != null && !weapon.AmmoExhausted)
                    {
                        // get attack animation
                        mWeaponAnimation = weapon.GetTextureAnimation((int)EWeaponAnimationId.Attack);
                        if (mWeaponAnimation != null)
                        {
                            // play
                            mWeaponAnimation.SpeedFactor = mAttackSpeedFactor;
                            mWeaponAnimation.Play();
                            mAttackQueued = false;
                        }
                    }
                }
            }
            else if (mWeaponAnimation != null && mWeaponAnimation.Id == (int)EWeaponAnimationId.Attack && mWeaponAnimation.AllEventsDispatched())
            {
                // remember attack attempt
                mAttackQueued = true;
            }
        }

        public bool CanSwapWeapon
        {
            get
            {
                // allow swapping weapons if not attacking
                return (mWeaponAnimation != null && mWeaponAnimation.Finished
                    && (mWeaponAnimation.Id == (int)EWeaponAnimationId.SwapIn || mWeaponAnimation.Id == (int)EWeaponAnimationId.Attack));
            }
        }

        bool IsAttacking
        {
            get
            {
                // True only while an attack animation is still running; Walk uses it to deny
                // running.
                return (mWeaponAnimation != null && mWeaponAnimation.Id == (int)EWeaponAnimationId.Attack && !mWeaponAnimation.Finished);
            }
        }

        protected override void OnWeaponChanged(IWeapon prev, IWeapon next)
        {
            base.OnWeaponChanged(prev, next);

            // reset
            mAttackQueued = false;

            // load weapon animations (if any)
            if (prev != null)
            {
                // start swapping weapon out
                mWeaponAnimation = prev.GetTextureAnimation((int)EWeaponAnimationId.SwapOut);
            }
            else if (next != null)
            {
                // start swapping weapon in
                mWeaponAnimation = next.GetTextureAnimation((int)EWeaponAnimationId.SwapIn);
            }

            // play
            if (mWeaponAnimation != null)
            {
                // Swap animations also use the agility-based speed factor.
                mWeaponAnimation.SpeedFactor = mAttackSpeedFactor;
                mWeaponAnimation.Play();
            }

            // update display
            CPlayerDisplay display = Display as CPlayerDisplay;
            if (display != null)
            {
                display.UpdateWeaponTexture(mWeaponAnimation, mCamera.Position);
                display.UpdateAmmoDisplay(ActiveWeapon, false);
            }
        }

        protected override void OnEnterWaitingState()
        {
            // base
            base.OnEnterWaitingState();
        }

        protected override void OnEnterPlayingState()
        {
            // base
            base.OnEnterPlayingState();

            // reset pickup inventory
            mPickedItems = 0;
            UpdateItemsDisplay(false);
            // Calls Turn with a small upward input. Its own checks decide whether this applies,
            // and when it does it also copies ForwardVector into the camera look-at.
            Turn(new TVector2(0, 0.1f));
        }

        protected override int OnLoopPlayingState(TTime elapsed)
        {
            int signal = base.OnLoopPlayingState(elapsed);

            // update level time
            mLevelTime = StateMachine.CurrentStateLoopTime;

            // update camera
            float velocity = LinearVelocity.Length;
            mCamera.Speed = velocity;
            mCamera.Position = Position;

            // Play sounds
            PlaySounds(velocity);

            // update functions
            UpdateWeaponAnimation(elapsed);

            // for some reason the first couple of rendering frames are screwed up, so update every so often
            CPlayerDisplay display = Display as CPlayerDisplay;
            if (display != null)
            {
                display.UpdateWeaponTexture(mWeaponAnimation, mCamera.Position);
                display.UpdateTimeDisplay(mLevelTime);
                // The crosshair is refreshed on every other playing loop only.
                if (StateMachine.CurrentStateLoopCount % 2 == 0)
                {
                    display.UpdateCrosshair(ActiveWeapon);
                }
            }

            // when the player dies...
            if (FullDamage)
            {
                // Full damage replaces the base state signal with 2 and hides the weapon.
                signal = 2;
                // destroy weapon
                HideWeapon();
            }

            // wait for animation to complete if boss is done
            if (mBossKilled)
            {
                // Counts time only after a boss kill; ObjectiveAchieved compares it to 4 seconds.
                mFinishTimer += elapsed;
            }

            return signal;
        }

        protected override void OnLeavePlayingState()
        {
            // reset
            mCamera.Speed = 0.0f;

            // base
            base.OnLeavePlayingState();
        }

        protected override void OnEnterFinishedState()
        {
            // base
            base.OnEnterFinishedState();
        }

        protected override int OnLoopFinishedState(TTime elapsed)
        {
            int signal = base.OnLoopFinishedState(elapsed);

            // camera
            if (FullDamage)
            {
                // The death camera fall runs over 3.5 seconds. t is 0.5 at 1.75 s and stays at 1
                // after 3.5 s.
                float t = CMath.Clamp(StateMachine.CurrentStateLoopTime.FloatSeconds / 3.5f, 0.0f, 1.0f);
                mCamera.Fall(t);
            }
            else
            {
                // update camera
                float velocity = LinearVelocity.Length;
                mCamera.Position = Position;
                mCamera.LookAtVector = ForwardVector;
                mCamera.Speed = velocity;
            }

            return signal;
        }

        void UpdateItemsDisplay(bool blink)
        {
            CPlayerDisplay display = Display as CPlayerDisplay;
            if (display != null)
            {
                display.UpdateItemsDisplay(mPickedItems, TargetItems, blink);
            }
        }

        protected override bool ObjectiveAchieved
        {
            get
            {
                // ensure boss dies and allow
                // a bit of time for its final
                // animation to complete
                return (mBossKilled && mFinishTimer.IntSeconds > 4);
            }
        }

        int CalculateLevelScore(bool success)
        {
            // base score multiplied by elements
            int kills = CountKills();
            // Time bonus counts seconds under 180 and never goes below zero. On failure, only
            // kills score. Example of a success: 3 kills, 60 s, health 70 left gives 300 + 120*20
            // + 70*10 = 3400.
            int timeLeft = (success ? CMath.Max(180 - mLevelTime.IntSeconds, 0) : 0);
            int endurance = (success ? CMath.Max(MaxDamage - Damage, 0) : 0);
            return (kills * 100 + timeLeft * 20 + endurance * 10);
        }

        protected override CPlayerResults GetPlayerResults(bool success)
        {
            // get profile data
            CProfileData profileData = GetProfileData();

            // calculate core score before adding other sources
            int score = CalculateLevelScore(success);

            // final results
            mPlayerResults = new CPlayerResults(Name)
            {
                Score = score,
                MaxScore = (score + (profileData != null ? profileData.GetTotalScore() : 0)),
                Time = mLevelTime,
                Kills = CountKills(),
                XP = mLevelXP,
                Gold = mLevelGold
            };
            // Kept in a field because StoreLevelResultsInProfile reads its Score. That method
            // needs this one to have run first, or the field is still null.
            return mPlayerResults;
        }

        protected override void StoreLevelResultsInProfile(int levelIndex, bool success)
        {
            // get profile data
            CProfileData profileData = GetProfileData();

            // store score on given slot
            if (profileData != null)
                profileData.SetLevelScore(levelIndex, mPlayerResults.Score);
        }

        protected override void SubmitScores(bool success)
        {
            // submit final score to selected modes
            if (CharacterParams.PublishScores)
            {
                CProfileData profileData = GetProfileData();
                int totalScore = (profileData != null ? profileData.GetTotalScore() : 0);
                Engine.Games.API.ScoreBoardManager.InsertGlobalScore(CharacterParams.GameModeId, CharacterParams.StageId,
                    Name, totalScore);
                Engine.Games.API.ScoreBoardManager.InsertLocalScore(CharacterParams.GameModeId, CharacterParams.StageId,
                    Name, totalScore);
            }
        }

        protected override void OnBulletImpact(TVector3 contactPoint, int damagePoints, int shooterEntityId, byte shooterOnlineId)
        {
            // adjust damge value according to the player's endurance
            float normalEndurance = ((mEndurance - 1) / 9f);
            normalEndurance = CMath.Clamp(normalEndurance, 0f, 1f);
            float adjustedDamage = CMath.Lerp((float)damagePoints, (float)(damagePoints / 2), normalEndurance);
            IncreaseDamage(CMath.Round(adjustedDamage), true);

            // play hurt sound
            PlaySound(ESoundId.Hurt, TTime.Zero);
        }

        protected override void OnIncreasedDamage(int points)
        {
            base.OnIncreasedDamage(points);

            // update hud
            CPlayerDisplay display = Display as CPlayerDisplay;
            if (display != null)
            {
                // Taking damage blinks the health counter and requests the blood overlay.
                display.UpdateDamageDisplay(Damage, MaxDamage, true, true);
            }

            // shake camera a bit
            mCamera.Shake(TTime.FromMilliseconds(200));

            // play rumble if enabled
            ApplyImpactRumble();
        }

        public void OnEnemyKilled(int xp, bool boss)
        {
            bool easy = (CharacterParams.LevelDifficulty == (int)EDifficulty.Easy);
            // Easy adds 25% XP, rounded down by integer division: 10 becomes 12.
            xp = (easy ? (xp * 5) / 4 : xp);

            // collect xp
            mLevelXP += xp;
            // Once set, later non-boss kills cannot clear it.
            mBossKilled = mBossKilled || boss;

            // update profile
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                profileData.AddExperiencePoints(xp);
            }

            // update display
            CPlayerDisplay display = Display as CPlayerDisplay;
            // The XP display shows the profile total, so it is skipped when there is no profile
            // even though mLevelXP was updated.
            if (display != null && profileData != null)
            {
                display.UpdateXPDisplay(profileData.ExperiencePoints, true);
            }
        }

        void PlaySounds(float velocity)
        {
            CSource footSnd = GetSoundSource((int)ESoundId.FootStep);
            if (footSnd != null)
            {
                if (velocity > 0)
                {
                    const float StepWidth = 0.5f;
                    // One step per 0.5 units travelled. Velocity 2 gives 4 steps per second, so a
                    // new footstep starts once the last one has been stopped for more than 0.25 s.
                    // Zero velocity plays nothing.
                    float playSpeed = (velocity / StepWidth);
                    float nextStepInterval = 1f / playSpeed;
                    if (footSnd.IsStopped)
                    {
                        if (footSnd.StoppedTime.FloatSeconds > nextStepInterval)
                        {
                            footSnd.Play();
                        }
                    }
                }
            }
        }

        void ApplyImpactRumble()
        {
            IController controller = Engine.Input.API.ControllerManager.GetController(ControllerId);
            if (controller != null && mRumbleEnabled)
            {
                // Rumble runs the left motor at full strength for 250 ms, only when the profile
                // allows rumble and a controller exists.
                controller.LeftMotorVibrationAmount = 1.0f;
                controller.LeftMotorVibrationTimer = TTime.FromMilliseconds(250);
            }
        }

        int CountBots()
        {
            int count = 0;
            CArray<TSharedCharacterData> sharedData = CharacterParams.SharedData;
            for (int i = 0, size = sharedData.Size; i < size; i++)
            {
                TSharedCharacterData data = sharedData.Get(i);
                if (!data.mIsLocal) count++;
            }
            return count;
        }

        int CountKills()
        {
            int count = 0;
            CArray<TSharedCharacterData> sharedData = CharacterParams.SharedData;
            for (int i = 0, size = sharedData.Size; i < size; i++)
            {
                TSharedCharacterData data = sharedData.Get(i);
                // A kill is any shared entry that is not local and is marked dead, so the count
                // covers every dead non-local character in the shared data.
                if (!data.mIsLocal && data.mIsDead) count++;
            }
            return count;
        }

        void UpdateWeaponAnimation(TTime elapsed)
        {
            // check
            if (mWeaponAnimation != null)
            {
                // A finished swap-out is replaced by the active weapon's swap-in. If that weapon
                // has no swap-in animation, mWeaponAnimation becomes null and the weapon sequence
                // stops advancing.
                if (mWeaponAnimation.Id == (int)EWeaponAnimationId.SwapOut && mWeaponAnimation.Finished)
                {
                    // start swapping weapon in
                    IWeapon weapon = ActiveWeapon;
                    if (weapon != null)
                    {
                        // get texture animation
                        mWeaponAnimation = weapon.GetTextureAnimation((int)EWeaponAnimationId.SwapIn);
                        if (mWeaponAnimation != null)
                        {
                            mWeaponAnimation.SpeedFactor = mAttackSpeedFactor;
                            mWeaponAnimation.Play();
                        }
                    }
                }
                else if (mWeaponAnimation.Id == (int)EWeaponAnimationId.Attack && mWeaponAnimation.Finished && mAttackQueued)
                {
                    mAttackQueued = false;
                    Attack();
                }
                else
                {
                    mWeaponAnimation.Update(elapsed);
                }
            }
        }

        void SwapInAnimationEventHandler(int eventIndex, int eventsCount)
        {
            // play change weapon sound
            IWeapon weapon = ActiveWeapon;
            if (weapon != null)
            {
                // Every registered swap-in event plays the active weapon's swap-in sound.
                weapon.PlaySwapInSound();
            }
        }

        void AttackAnimationEventHandler(int eventIndex, int eventsCount)
        {
            // fire
            if (eventIndex == 0)
            {
                // play shoot sound
                IWeapon weapon = ActiveWeapon;
                if (weapon != null)
                {
                    weapon.PlayFireSound();
                }
            }
            else
            {
                // Events after index 0 fire the weapon and refresh the ammo counter without
                // blinking. With the three handlers registered, one attack can fire on up to two
                // events.
                FireWeapon(false);
                // update ammo
                CPlayerDisplay display = Display as CPlayerDisplay;
                if (display != null)
                {
                    display.UpdateAmmoDisplay(ActiveWeapon, false);
                }
            }
        }
        #endregion
    }
}
