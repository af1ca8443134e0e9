// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
namespace Engine.Cameras
{
    /// <summary>The namespace is only named in a using of the game; the cameras live in Engine.Graphics.</summary>
    public static class NamespaceAnchor
    {
    }
}
