// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Xml.Linq;

using Engine.Audio.API;
using Engine.Instrumentation;
using Engine.Persistence;

namespace Engine.Audio
{
    /// <summary>A sound that "plays" for its length from the data (a printed line, nothing heard).</summary>
    public class CSource
    {
        private readonly string mName;
        private readonly float mLength;
        private float mPlayTime;

        internal CSource(string soundName)
        {
            mName = soundName;
            mLength = CDataStore.Float(CDataStore.Find("Sound", soundName), "Length", 1);
            IsStopped = true;
            SoundPlayer.Sources.Add(this);
        }

        public bool IsStopped { get; private set; }
        public TTime StoppedTime { get; private set; }
        public float Volume { get; set; } = 1;

        public void Play()
        {
            IsStopped = false;
            mPlayTime = 0;
            CEventLog.Write("sound " + mName);
        }

        public void Play3D(TVector3 position) => Play();

        public void Stop()
        {
            if (!IsStopped)
            {
                IsStopped = true;
                StoppedTime = TTime.Zero;
            }
        }

        /// <summary>Plays on until its length, then counts the time since it stopped.</summary>
        internal void Update(TTime elapsed)
        {
            if (IsStopped)
            {
                StoppedTime = StoppedTime + elapsed;
                return;
            }
            mPlayTime += elapsed.FloatSeconds;
            if (mPlayTime >= mLength)
                Stop();
        }
    }

    public interface IVoicePlayer
    {
        void Play(string sampleName);
        void Play(string sampleName, float pan);
    }
}
