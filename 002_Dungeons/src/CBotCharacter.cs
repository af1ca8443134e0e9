/*
 * An enemy bot whose behaviour runs as a sub-state machine (Hidden, Search, Chase, Attack, Hit,
 * Dead) inside the base character's playing state. Each playing-state loop updates the path
 * finder's start point and the facing, and caches the local player's shared data; the sub-state
 * loops then read that data for sight checks and distances. Search turns into Chase once the
 * player is seen, Chase into Attack within attack distance, and Attack back into Chase or Search.
 * Bullet impacts drive Hit and Dead. Spawn and Awake act only while Hidden, and chase music is
 * faded through the shared music player as chases start and end.
 */
using System;

namespace Dungeons
{
	public class CBotCharacter : CGameCharacter
	{
		/// <summary>
		/// The local player's data, refreshed by CacheLocalCharacterData on every playing-state
		/// loop; when no entry matches, the previous value stays.
		/// </summary>
		Engine.Games.Action.TSharedCharacterData mLocalCharacterData;
		/// <summary>
		/// The player position last seen during an attack; null means none. It is consumed when an
		/// attack ends so the bot can chase toward it.
		/// </summary>
		Engine.TVector3? mLastSeenPosition;
		float mViewDistance;
		float mHideDistance;
		/// <summary>
		/// Chooses how OnBulletImpact reacts: the full Hit sub-state when true, or only a Hit
		/// animation replay when false.
		/// </summary>
		bool mFullBodyHitAnimation;
		bool mAlwaysRun;
		int mXP;
		bool mBoss;
		float mAttackSpeedFactor;
		/// <summary>
		/// The last sight result. PlayerInSight returns it on odd loop counts instead of casting a
		/// new ray.
		/// </summary>
		bool mPlayerWasInSight;
	
		enum ESubState
		{
			Hidden,
			Search,
			Chase,
			Attack,
			Hit,
			Dead
		};
	
		public CBotCharacter(Engine.Games.Action.CCharacterParams param) : base(param)
		{
			mLastSeenPosition = null;
			mViewDistance = param.CustomLevelProperties.GetFloatProperty("BotViewDistance");
			mHideDistance = param.CustomLevelProperties.GetFloatProperty("BotHideDistance");
			mFullBodyHitAnimation = AnimationAffectsFullSkeleton((int)EAnimationId.Hit);
			mAlwaysRun = false;
			mXP = 0;
			// The sight range set above is also the distance at which a dead bot hides, and the
			// hide distance decides when Search returns to Hidden.
			mBoss = param.BotParams.GetCustomProperties().GetBoolProperty("Boss");
			mPlayerWasInSight = false;
			// Hides the bot and rewinds its spline guide before the handlers and sub-states are
			// registered.
			Reset();

			RegisterAnimationEventHandlers((int)EAnimationId.Walk,   WalkAnimationEventHandler, WalkAnimationEventHandler);
			RegisterAnimationEventHandlers((int)EAnimationId.Run,    RunAnimationEventHandler, RunAnimationEventHandler);
			RegisterAnimationEventHandlers((int)EAnimationId.Attack, AttackAnimationEventHandler, AttackAnimationEventHandler, AttackAnimationEventHandler);
			RegisterAnimationEventHandlers((int)EAnimationId.Death,    DeathAnimationEventHandler);
			
			// Only registration happens here; the machine starts in Hidden in OnEnterPlayingState.
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Hidden, OnEnterHiddenSubState, OnLoopHiddenSubState, OnLeaveHiddenSubState));
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Chase,  OnEnterChaseSubState,  OnLoopChaseSubState,  OnLeaveChaseSubState));
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Attack, OnEnterAttackSubState, OnLoopAttackSubState, OnLeaveAttackSubState));
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Search, OnEnterSearchSubState, OnLoopSearchSubState, OnLeaveSearchSubState));
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Hit,    OnEnterHitSubState,    OnLoopHitSubState,    OnLeaveHitSubState));
			SubStateMachine.AddState(new Engine.Logic.TState((int)ESubState.Dead,   OnEnterDeadSubState,   OnLoopDeadSubState,   OnLeaveDeadSubState));

			AddSoundSource((int)ESoundId.FootStep, "BotFootStep");
			AddSoundSource((int)ESoundId.Fall, "BotFall");

			Engine.CPropertyParser properties = param.BotParams.GetCustomProperties();
			// Overwrites the zero set above with the bot's configured XP, which is passed to the
			// shooter on a kill.
			mXP = properties.GetIntProperty("XP");

			// Template properties are optional; without them there is no blood emitter and no hurt
			// sound, and AlwaysRun stays false.
			properties = (CharacterTemplate != null) ? CharacterTemplate.GetCustomProperties() : null;
			if (properties != null)
			{			
				string emitterName = properties.GetStringProperty("BloodParticleSystem");
				AddParticleEmitter((int)EParticleEmitterId.Blood, emitterName, new Engine.TVector3());

				mAlwaysRun = properties.GetBoolProperty("AlwaysRun");
				AddSoundSource((int)ESoundId.Hurt, properties.GetStringProperty("HurtSound"));
			}

			// Example: on Easy the attack animation plays at 0.8x speed and max damage is scaled
			// by 0.75; any difficulty other than Easy or Hard keeps 1.0 and the default damage.
			mAttackSpeedFactor = 1.0f;
			switch ((EDifficulty)CharacterParams.LevelDifficulty)
			{
				case EDifficulty.Easy:
					mAttackSpeedFactor = 0.8f;
					ScaleMaxDamage(0.75f);
					break;
				case EDifficulty.Hard:
					mAttackSpeedFactor = 1.2f;
					ScaleMaxDamage(1.25f);
					break;
			}
		}

		void Reset()
		{
			Visible = false;

			Engine.Games.Action.IBotGuide botGuide = BotGuide;
			if (botGuide.HasSpline) botGuide.ResetToFirstNode();
		}

		public override void Release()
		{
			base.Release();
		}
		
		protected override void Restart()
		{
			// Ending the sub-state machine before Reset means no sub-state loop runs while the bot
			// is hidden and rewound.
			base.Restart();			
			SubStateMachine.End();
			Reset();
		}

		public override void Update(Engine.TTime elapsed)
		{
			base.Update(elapsed);
		}

		protected override void OnPause(bool pause)
		{
			base.OnPause(pause);
		}
		
		// helpers

		void SetOrientation(bool snap)
		{
			// Turns the bot only when the path finder has a usable direction; snap applies the new
			// facing immediately.
			if (PathFinder.ValidWalkDirection)
			{
				ForwardVector = PathFinder.WalkDirection;
				if (snap) SnapOrientation();
			}
		}

		void Walk(bool run, Engine.TVector3 direction)
		{
			// Without a template nothing moves. The Y part of the velocity is zeroed, so the speed
			// comes only from the horizontal part of the direction, e.g. direction (0.6, 0.8, 0)
			// at walk speed 2 gives (1.2, 0, 0).
			if (CharacterTemplate != null)
			{
				float moveSpeed = (run) ? CharacterTemplate.RunSpeed : CharacterTemplate.WalkSpeed;
				Engine.TVector3 moveVelocity = direction * moveSpeed;
				moveVelocity.Y = 0;
				LinearVelocity = moveVelocity;

				EAnimationId animationId = (run) ? EAnimationId.Run : EAnimationId.Walk;				
				PlayAnimation((int)animationId, false);
			}
		}

		void CacheLocalCharacterData()
		{
			bool found = false;
			
			Engine.CArray<Engine.Games.Action.TSharedCharacterData> allPlayerData = CharacterParams.SharedData;			
			int count = allPlayerData.Size;
			// Takes the first entry that is local and is not this bot, then stops scanning.
			for (int i = 0; i < count && !found; ++i)
			{
				Engine.Games.Action.TSharedCharacterData data = allPlayerData.Get(i);
				if (data.mIsLocal && (data.mEntityId != Id))
				{
					found = true;
					mLocalCharacterData = data;
				}
			}
		}

		// scene overrides

		protected override void OnEnterPlayingState()
		{			
			base.OnEnterPlayingState();

			// Binds the guide to a spline, places the bot at the guide's start and advances the
			// guide by two capsule radii.
			Engine.Games.Action.IBotGuide botGuide = BotGuide;
			
			botGuide.SetSpline(CharacterParams);

			if (botGuide.HasSpline)
			{
				Position = botGuide.Position;
				AdvanceBotGuide(Engine.TTime.Zero, CapsuleRadius * 2.0f);
			}
			
			DefaultAnimationEnabled = true;
			// Applies the new position and state once with zero elapsed time before the bot is
			// shown.
			Update(Engine.TTime.Zero);
			Visible = true;
			// Hidden does not leave by itself; Awake is what moves the bot into Search.
			SubStateMachine.Begin((int)ESubState.Hidden);
		}
	
		protected override int OnLoopPlayingState(Engine.TTime elapsed)
		{
			int code = base.OnLoopPlayingState(elapsed);
			
			// update pathfinding params
			
			PathFinder.StartPoint = Position;
			// Facing follows the path direction on every loop without snapping.
			SetOrientation(false);
			CacheLocalCharacterData();
			
			// update emitters
			
			Engine.Graphics.IParticleEmitter bloodEmitter = GetParticleEmitter((int)EParticleEmitterId.Blood);
			if (bloodEmitter != null)
			{
				// Blood fades at 2 per second: a hit sets the rate to 1.0, so it is 0.5 after 0.25
				// s and zero after 0.5 s. The clamp keeps it between 0 and 1.
				float amount = 2.0f * elapsed.FloatSeconds;
				bloodEmitter.Rate = Engine.CMath.Clamp(bloodEmitter.Rate - amount, 0, 1);
			}
			
			return code;
		}

		protected override void OnLeavePlayingState()
		{
			base.OnLeavePlayingState();

			// Read before End because IsDead depends on the current sub-state.
			bool dead = IsDead;
			
			SubStateMachine.End();
						
			ResetLinearVelocity();
			// Dead bots keep their death pose; any other bot goes to idle.
			if (!dead)
			{
				PlayAnimation((int)EAnimationId.Idle, false);
			}

			Engine.Graphics.IParticleEmitter bloodEmitter = GetParticleEmitter((int)EParticleEmitterId.Blood);
			if (bloodEmitter != null)
			{
				bloodEmitter.Rate = 0.0f;
			}
		}

		protected override void OnEnterFinishedState()
		{
			base.OnEnterFinishedState();
		}
	
		protected override int OnLoopFinishedState(Engine.TTime elapsed)
		{
			int code = base.OnLoopFinishedState(elapsed);			
			return code;
		}

		// game logic
		
		public bool IsHidden
		{
			get
			{
				return SubStateMachine.CurrentStateId == (int)ESubState.Hidden;
			}
		}
		
		public bool IsDead
		{
			get
			{
				return SubStateMachine.CurrentStateId == (int)ESubState.Dead;
			}
		}
		
		bool IsAttacking
		{
			get
			{
				// True only while the attack animation is the main one and has not stopped.
				return MainAnimationId == (int)EAnimationId.Attack && !MainAnimationIsStopped;	
			}
		}

		void OnEnterHiddenSubState()
		{
			Visible = false;
		}
		
		int OnLoopHiddenSubState(Engine.TTime elapsed)
		{
			// Hidden never chooses another state; only Awake leaves it.
			ESubState next = ESubState.Hidden; // same state
			return (int)next;
		}
		
		void OnLeaveHiddenSubState()
		{
		}
		
		void OnEnterChaseSubState()
		{
		}
	
		int OnLoopChaseSubState(Engine.TTime elapsed)
		{
			ESubState next = ESubState.Chase; // same state

			// Sight is checked before the distance test, so both branches use the same result.
			bool inSight = PlayerInSight(ref mLocalCharacterData);
			if (PathFinder.EndPointReached(CharacterParams.BotParams.AttackDistance))
			{
				ResetLinearVelocity();
				// If the player is seen but dead, or an attack is still playing, the bot stays
				// stopped in Chase.
				if (inSight && !mLocalCharacterData.mIsDead && !IsAttacking)
				{
					next = ESubState.Attack;
				}
				else if (!inSight && !IsAttacking)
				{
					next = ESubState.Search;
					CChaseMusicPlayer.Singleton.FadeOut(Id, true);
				}
			}
			else
			{
				if (!IsAttacking && PathFinder.ValidWalkDirection)
				{
					Walk(mAlwaysRun, PathFinder.WalkDirection);
				}
				
				// The target follows the player only while seen; otherwise the bot keeps heading
				// to the last target point.
				if (inSight)
				{
					PathFinder.EndPoint = mLocalCharacterData.mPosition;
				}				
			}
			
			return (int)next;
		}

		void OnLeaveChaseSubState()
		{
		}
		
		void OnEnterSearchSubState()
		{
		}
		
		int OnLoopSearchSubState(Engine.TTime elapsed)
		{
			ESubState next = ESubState.Search; // same state
			
			if (PlayerInSight(ref mLocalCharacterData))
			{
				// A sighting retargets the path, starts the chase music and switches to Chase.
				PathFinder.EndPoint = mLocalCharacterData.mPosition;
				CChaseMusicPlayer.Singleton.FadeIn(Id);
				next = ESubState.Chase;
			}
			else if (SubStateMachine.PreviousStateId != (int)ESubState.Hidden &&
						SubStateMachine.CurrentStateLoopTime.Milliseconds < 2500)
			{
				// For the first 2.5 s of a search that did not start from Hidden, the bot keeps
				// walking straight ahead.
				Walk(mAlwaysRun, ForwardVector);
			}
			else
			{
				// Otherwise it stands idle and hides only when the player is at least the hide
				// distance away, e.g. with a hide distance of 30 a player 25 away keeps it
				// searching.
				PathFinder.EndPoint = Position;
				ResetLinearVelocity();
				PlayAnimation((int)EAnimationId.Idle, false);
				
				float distance = (mLocalCharacterData.mPosition - Position).Length;
				if (distance >= mHideDistance)
				{
					next = ESubState.Hidden;
				}
			}
			
			return (int)next;
		}
		
		void OnLeaveSearchSubState()
		{
		}
		
		void OnEnterAttackSubState()
		{
			// The difficulty factor sets how fast the attack animation plays.
			PlayAnimation((int)EAnimationId.Attack, false, mAttackSpeedFactor);
		}

		int OnLoopAttackSubState(Engine.TTime elapsed)
		{
			ESubState next = ESubState.Attack; // same state

			if (IsAttacking)
			{
				if (PlayerInSight(ref mLocalCharacterData))
				{
					// smoothly change direction if player moves

					PathFinder.EndPoint = PathFinder.EndPoint.Lerp(mLocalCharacterData.mPosition, 0.1f);
					mLastSeenPosition = mLocalCharacterData.mPosition;
				}
			}
			else if (mLastSeenPosition != null)
			{
				// continue moving towards player's last known position

				PathFinder.EndPoint = mLastSeenPosition.Value;

				// Cleared so that the next attack ending without a sighting falls back to Search.
				mLastSeenPosition = null;	
				next = ESubState.Chase;
			}
			else
			{
				// back to search mode
				
				next = ESubState.Search;
				CChaseMusicPlayer.Singleton.FadeOut(Id, true);				
			}
			
			return (int)next;
		}
		
		void OnLeaveAttackSubState()
		{
		}
		
		void OnEnterHitSubState()
		{
			PlayAnimation((int)EAnimationId.Hit, true);
			ResetLinearVelocity();
		}

		int OnLoopHitSubState(Engine.TTime elapsed)
		{
			ESubState next = ESubState.Hit; // same state
			// Once Hit is no longer the main animation, the bot goes back to searching.
			if (MainAnimationId != (int)EAnimationId.Hit)
			{
				next = ESubState.Search;
			}
			
			return (int)next;
		}
		
		void OnLeaveHitSubState()
		{
		}
		
		void OnEnterDeadSubState()
		{
			// Default animation is turned off so that the death animation is not replaced.
			DefaultAnimationEnabled = false;
			ResetLinearVelocity();
			PlayAnimation((int)EAnimationId.Death, true);
			
			CChaseMusicPlayer.Singleton.FadeOut(Id, true);

			DropItems();
		}
	
		int OnLoopDeadSubState(Engine.TTime elapsed)
		{
			ESubState next = ESubState.Dead; // same state
			
			// Dead is final. After the death animation stops, the body is hidden once the player
			// is at least the view distance away.
			if (MainAnimationIsStopped && Visible)
			{
				float distance = (mLocalCharacterData.mPosition - Position).Length;
				if (distance >= mViewDistance)
				{
					Visible = false;
				}
			}

			return (int)next;
		}
		
		void OnLeaveDeadSubState()
		{
		}

		void DropItems()
		{
		}
		
		Engine.TVector3 HeadPosition
		{
			get
			{
				Engine.TVector3 position = Position;
				// Head height is 70% of the capsule height, e.g. 1.4 above Position for a height
				// of 2.
				position.Y += CapsuleHeight * 0.7f;
				return position;
			}
		}
		
		bool PlayerInSight(ref Engine.Games.Action.TSharedCharacterData playerData)
		{
			bool found = false;

			// A dead player is never seen, and the cached result is cleared.
			if (playerData.mIsDead)
			{
				mPlayerWasInSight = false;				
			}
			else if (SubStateMachine.CurrentStateLoopCount % 2 == 0)
			{
				Engine.TVector3 botPosition = Position;	
				botPosition.Y += 1.0f;
			
				Engine.TVector3 playerPosition = playerData.mPosition;
				playerPosition.Y += 1.0f;
				
				Engine.TVector3 direction = playerPosition - botPosition;
				float distance = direction.Length;
				
				// A zero distance is skipped, so a zero-length vector is never normalized;
				// anything beyond the view distance counts as unseen.
				if (distance > 0 && distance <= mViewDistance)
				{
					direction.Normalize();

					Engine.Physics.ICollisionDetector detector = Engine.Physics.API.Simulator.CollisionDetector;
					// The BotVision group is set only for this ray and then reset to the default
					// for other ray queries.
					detector.RayCollisionGroupId = (int)ECollisionGroupId.BotVision;					
					// The player counts as seen only if nothing blocks the ray over the full
					// distance.
					found = !detector.RayIntersectsAnything(botPosition, direction, distance);
					detector.RayCollisionGroupId = detector.DefaultRayCollisionGroupId;
				}

				mPlayerWasInSight = found;
			}
			else
			{
				found = mPlayerWasInSight;
			}
			
			return found;
		}
	
		// animation
	
		void WalkAnimationEventHandler(int eventIndex, int eventsCount)
		{
			PlaySound3D(ESoundId.FootStep, Engine.TTime.Zero, Position);
		}

		void RunAnimationEventHandler(int eventIndex, int eventsCount)
		{
			PlaySound3D(ESoundId.FootStep, Engine.TTime.Zero, Position);
		}

		void AttackAnimationEventHandler(int eventIndex, int eventsCount)
		{
			// Each attack event fires the weapon, then plays its fire sound if a weapon is active.
			FireWeapon(false);	
			
			Engine.Games.Action.IWeapon weapon = ActiveWeapon;
			if (weapon != null)
			{
				weapon.PlayFireSound();
			}
		}

		void DeathAnimationEventHandler(int eventIndex, int eventsCount)
		{
			// The capsule is turned off at the death animation's event.
			CapsuleEnabled = false;
			PlaySound3D(ESoundId.Fall, Engine.TTime.Zero, Position);
		}
		
		// weapon handling
		
		protected override void OnAttachWeapons()
		{			
			// Weapons are placed at head height, facing the bot's forward direction.
			Engine.TMatrix world = Engine.TMatrix.CreateWorld(HeadPosition, ForwardVector);
			SetWeaponTransform(world, world); 
		}

		// hit confirmation
		
		protected override void OnBulletImpact(Engine.TVector3 contactPoint, int damagePoints, int shooterEntityId, byte shooterOnlineId)
		{
			// Hits on a dead bot are ignored.
			if (!IsDead)
			{
				Engine.Graphics.IParticleEmitter bloodEmitter = GetParticleEmitter((int)EParticleEmitterId.Blood);
				if (bloodEmitter != null)
				{
					// The emitter moves to the contact point at full rate and decays in
					// OnLoopPlayingState.
					bloodEmitter.Rate = 1.0f;
					bloodEmitter.Position = contactPoint;
				}
				
				PlaySound3D(ESoundId.Hurt, Engine.TTime.FromMilliseconds(300), HeadPosition);
				
				IncreaseDamage(damagePoints, true);
				
				// On full damage, a shooter that resolves as a CLocalCharacter gets the XP and
				// boss flag, and then the bot dies.
				if (FullDamage)
				{
					CLocalCharacter shooter = Engine.Logic.API.World.GetEntityAs<CLocalCharacter>(shooterEntityId);
					if (shooter != null)
					{
						shooter.OnEnemyKilled(mXP, mBoss);						
					}

					SubStateMachine.ChangeState((int)ESubState.Dead);
				}
				// hit reaction
				else if (mFullBodyHitAnimation)
				{
					// If the bot is already in Hit and the animation is past 80%, only the
					// animation is replayed; otherwise it enters Hit.
					if (SubStateMachine.CurrentStateId == (int)ESubState.Hit && MainAnimationTimeRelative > 0.8f)
					{
						PlayAnimation((int)EAnimationId.Hit, true);
					}
					else
					{
						SubStateMachine.ChangeState((int)ESubState.Hit);
					}
				}
				else if (!UpperAnimationIsActive || UpperAnimationTimeRelative > 0.5f)
				{
					PlayAnimation((int)EAnimationId.Hit, true);
				}
			}
		}
		
		// BOT only:
		
		public override void Spawn(Engine.TVector3 position, Engine.TVector3 direction)
		{
			// Spawning applies only to a hidden bot: it sets the position and aims the path one
			// direction length ahead.
			if (SubStateMachine.CurrentStateId == (int)ESubState.Hidden)
			{
				Position = position;
				PathFinder.StartPoint = position;
				PathFinder.EndPoint = position + direction;
			}
		}

		public void Awake(Engine.TVector3 direction)
		{
			if (SubStateMachine.CurrentStateId == (int)ESubState.Hidden)
			{
				// The direction is measured from the start point that Spawn set or the playing
				// loop last updated.
				PathFinder.EndPoint = PathFinder.StartPoint + direction;
				
				SetOrientation(true);
				Update(Engine.TTime.Zero);
				
				Visible = true;
				SelectFirstWeapon();
				
				SubStateMachine.ChangeState((int)ESubState.Search);

				// The sight cache is cleared so that Search starts without a stale result.
				mPlayerWasInSight = false;
			}
		}
	}
}
