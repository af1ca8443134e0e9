// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
namespace Engine.Games.Resources
{
    /// <summary>Incremental asset loader of a level (CLevel.ContentLoader).</summary>
    public interface IContentLoader
    {
        void BeginLoadingAssets(string[] assetNames);
        bool LoadingInProgress { get; }
        int LoadingPercent { get; }
    }
}
