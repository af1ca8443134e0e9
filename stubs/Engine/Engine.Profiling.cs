// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
namespace Engine.Profiling
{
    /// <summary>The stand-in's fixed time step: 1/30 s a frame, no wall clock.</summary>
    internal static class CFrameClock
    {
        public const int FramesPerSecond = 30;

        /// <summary>Time of one frame.</summary>
        public static TTime FrameTime { get { return TTime.FromSeconds(1f / FramesPerSecond); } }

        /// <summary>Frames run since the start.</summary>
        public static long FrameCount;

        /// <summary>Time since the start.</summary>
        public static TTime Now { get { return TTime.FromSeconds(FrameCount / (float)FramesPerSecond); } }
    }
}
