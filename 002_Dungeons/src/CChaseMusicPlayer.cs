/*
 * A chase-music player shared by all bots. Bots call FadeIn and FadeOut with their ids, and a
 * dictionary records whether each bot is chasing. Update must run every frame to move the volume
 * by mIncrement per second. Fading in fades out the ambient music; fading out starts only when no
 * bot is chasing.
 */
using System;

namespace Dungeons
{
	public class CChaseMusicPlayer
	{		
		private static CChaseMusicPlayer mInstance;
		
		Engine.Audio.CSource mSound;
		/// <summary>
		/// Volume change per second: positive while rising, negative while falling, zero when
		/// steady.
		/// </summary>
		float mIncrement;
		Engine.CDictionary<int,bool> mChasingBots;
		
		public CChaseMusicPlayer()
		{
			// Each constructed instance replaces the shared one.
			mInstance = this;
			
			mSound = Engine.Audio.API.SoundPlayer.CreateSoundSource("ChaseMusic");
			mIncrement = 0.0f;
			mChasingBots = new Engine.CDictionary<int, bool>();
			IsPlaying = false;
			
			if (mSound != null)
			{
				mSound.Volume = 0.0f;
			}
		}
		
		internal static CChaseMusicPlayer Singleton
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new CChaseMusicPlayer();
				}
				
				return mInstance;
			}
		}
		
		public void Release()
		{
			mChasingBots.Clear();
			
			// After Release, the next Singleton access creates a new player.
			mInstance = null;
			
			if (mSound != null)
			{
				mSound.Stop();
				mSound = null;
			}
		}
		
		public void Update(Engine.TTime elapsed)
		{
			if (mSound != null)
			{
				if (mIncrement > 0.0f)
				{
					float nextVolume = mSound.Volume + mIncrement * elapsed.FloatSeconds;
					mSound.Volume = nextVolume;
					
					if (nextVolume >= 1.0f)
					{
						mIncrement = 0.0f;
					}
				}
				else if (mIncrement < 0.0f)
				{
					float nextVolume = mSound.Volume + mIncrement * elapsed.FloatSeconds;
					mSound.Volume = nextVolume;
					
					// Example: at -0.25 per second, a volume of 1.0 reaches zero after 4 s, and
					// then the sound stops.
					if (nextVolume <= 0.0f)
					{
						mIncrement = 0.0f;
						mSound.Stop();
					}
				}
			}
		}
		
		bool AreAnyBotsChasing
		{
			get
			{
				bool isChasing = false;
				
				mChasingBots.BeginEnumeration();
				// Stops at the first true value; an empty dictionary gives false.
				while (mChasingBots.Enumerate(ref isChasing) && !isChasing)
				{
					// empty
				}
				
				return isChasing;
			}
		}
		
		public void FadeIn(int botId)
		{
			mChasingBots.Replace(botId, true);
			
			// Ignored while already rising. The ambient music fades out over 1/1.0 = 1 s.
			if (mIncrement <= 0.0f)
			{
				mIncrement = 1.0f;
				Engine.Audio.API.MusicPlayer.FadeOut(Engine.TTime.FromSeconds(1.0f / mIncrement), false);

				IsPlaying = true;
				
				if (mSound != null)
				{
					// A stopped sound starts at full volume at once and no ramp runs; a sound that
					// is still fading out ramps back up from its current volume.
					if (mSound.IsStopped)
					{
						mSound.Volume = 1.0f;
						mSound.Play();
						mIncrement = 0.0f;
					}
				}
			}
		}

		public void FadeOut(int botId, bool fadeInAmbientMusic)
		{
			mChasingBots.Replace(botId, false);
			
			// Fades only if not already falling and no recorded bot is still chasing.
			if (mIncrement >= 0.0f && !AreAnyBotsChasing)
			{
				mIncrement = -0.25f;
				
				if (fadeInAmbientMusic)
				{
					// Ambient music returns over -1/-0.25 = 4 s, matching the chase fade-out.
					Engine.Audio.API.MusicPlayer.FadeIn(Engine.TTime.FromSeconds(-1.0f / mIncrement));
				}

				IsPlaying = false;
			}
		}

		public bool IsPlaying
		{
			get;
			private set;
		}
	}
}
