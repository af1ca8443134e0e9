// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
namespace Engine.Games.Resources.API
{
    /// <summary>"Loads" the named assets over a few frames (the level steps it once a frame).</summary>
    internal class CContentLoader : IContentLoader
    {
        private const int FramesPerAsset = 3;
        private int mTotal;
        private int mDone;

        public void BeginLoadingAssets(string[] assetNames)
        {
            mDone = 0;
            mTotal = 0;
            foreach (string name in assetNames)
                mTotal += name == null ? 0 : FramesPerAsset;
        }

        /// <summary>One frame of loading.</summary>
        internal void Step()
        {
            if (mDone < mTotal)
                mDone++;
        }

        public bool LoadingInProgress => mDone < mTotal;
        public int LoadingPercent => mTotal == 0 ? 100 : mDone * 100 / mTotal;
    }
}
