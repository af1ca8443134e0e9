// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;

using Engine.Instrumentation;
using Engine.Persistence;

namespace Engine.Audio.API
{
    /// <summary>One-shot sounds and sound sources: printed lines.</summary>
    public static class SoundPlayer
    {
        /// <summary>Every source created, updated each frame.</summary>
        internal static readonly List<CSource> Sources = new List<CSource>();

        /// <summary>Sound effects volume 0..1 (options).</summary>
        internal static float Volume = 1;

        internal static void Reset()
        {
            Sources.Clear();
            Volume = 1;
        }

        internal static void Update(TTime elapsed)
        {
            foreach (CSource source in Sources.ToArray())
                source.Update(elapsed);
        }

        public static void PlaySound(string name) => CEventLog.Write("sound " + name);

        public static void PlaySound(string name, float pan) => PlaySound(name);

        public static void PlaySound3D(string name, TVector3 position) => PlaySound(name);

        public static CSource CreateSoundSource(string name) => CDataStore.Find("Sound", name) == null ? null : new CSource(name);
    }

    /// <summary>The ambient music: a volume that fades over time.</summary>
    public static class MusicPlayer
    {
        private static float mTarget;
        private static float mSpeed;

        /// <summary>Music volume 0..1 (options) and the current fade level 0..1.</summary>
        internal static float Volume = 1;
        internal static float Level = 1;

        internal static void Reset()
        {
            Volume = Level = mTarget = 1;
            mSpeed = 0;
        }

        internal static void Update(TTime elapsed)
        {
            float step = mSpeed * elapsed.FloatSeconds;
            Level = Level < mTarget ? System.Math.Min(Level + step, mTarget) : System.Math.Max(Level - step, mTarget);
        }

        public static void FadeIn(TTime duration) => Fade(1, duration, "music fade in");

        public static void FadeOut(TTime duration, bool stopWhenFaded) => Fade(0, duration, stopWhenFaded ? "music fade out, stop" : "music fade out");

        private static void Fade(float target, TTime duration, string line)
        {
            mTarget = target;
            mSpeed = duration.FloatSeconds > 0 ? 1 / duration.FloatSeconds : 1000;
            CEventLog.Write(line);
        }
    }
}
