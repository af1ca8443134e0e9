using Engine;
using Engine.Games.Action;

namespace Dungeons
{
	/// <summary>
	/// Character with auto-reloading weapons and helpers that play a sound only once it has
	/// stopped.
	/// </summary>
	public class CGameCharacter : CCharacter
	{
        public CGameCharacter(CCharacterParams param)
            : base(param)
        {
            // Weapons reload automatically.
            WeaponAutoReloading = true;
        }

		public override void Release()
		{
			// Base.
			base.Release();
		}

		protected override void Restart()
		{
			// Base.
			base.Restart();
		}

		protected override void InitCameras()
		{
			// Base.
			base.InitCameras();
		}

		protected override void EnableDisplay(bool enable)
		{
			// Base.
			base.EnableDisplay(enable);
		}

		public override void Update(TTime elapsed)
		{
			// Base.
			base.Update(elapsed);
		}

		protected override void OnPause(bool pause)
		{
			// Base.
			base.OnPause(pause);
		}

		// Called when entering the waiting state.
		protected override void OnEnterWaitingState()
		{
			// Base.
			base.OnEnterWaitingState();
		}

		// Called to loop the waiting state.
		protected override int OnLoopWaitingState(TTime elapsed)
		{
			// Base.
			int id = base.OnLoopWaitingState(elapsed);

			// Done.
			return id;
		}

		// Called when leaving the waiting state.
		protected override void OnLeaveWaitingState()
		{
			// Base.
			base.OnLeaveWaitingState();
		}

		// Called when entering the playing state.
		protected override void OnEnterPlayingState()
		{
			// Base.
			base.OnEnterPlayingState();
		}

		// Called to loop the playing state.
		protected override int OnLoopPlayingState(TTime elapsed)
		{
			// Base.
			int id = base.OnLoopPlayingState(elapsed);

			// Done.
			return id;
		}

		// Called when leaving the playing state.
		protected override void OnLeavePlayingState()
		{
			// Base.
			base.OnLeavePlayingState();
		}

		// Called when entering the finished state.
		protected override void OnEnterFinishedState()
		{
			// Base.
			base.OnEnterFinishedState();
		}

		// Called to loop the finished state.
		protected override int OnLoopFinishedState(TTime elapsed)
		{
			// Base.
			int id = base.OnLoopFinishedState(elapsed);

			// Done.
			return id;
		}

		// Play sound if the current sound is now stopped.
		protected void PlaySound(ESoundId id, TTime stoppedTime)
		{
			Engine.Audio.CSource source = GetSoundSource((int)id);
			// The sound plays only after it has stopped and its StoppedTime is at least the given
			// time. A sound that is still playing is never restarted.
			if (source != null && source.IsStopped && source.StoppedTime >= stoppedTime)
			{
				source.Play();
			}
		}

		// Play sound if the current sound is now stopped.
		protected void PlaySound3D(ESoundId id, TTime stoppedTime, TVector3 position)
		{
			Engine.Audio.CSource source = GetSoundSource((int)id);
			if (source != null && source.IsStopped && source.StoppedTime >= stoppedTime)
			{
				source.Play3D(position);
			}
		}

		protected void StopSound(ESoundId id)
		{
			Engine.Audio.CSource source = GetSoundSource((int)id);
			// Calls Stop only on a source that is still playing.
			if (source != null && !source.IsStopped)
			{
				source.Stop();
			}
		}
	}
}
