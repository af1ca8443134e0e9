// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
namespace Engine.Physics
{
    public interface ICollisionData
    {
        bool IsCharacterController { get; }
        int BodyId { get; }
    }

    public interface ICollisionDetector
    {
        int RayCollisionGroupId { get; set; }
        int DefaultRayCollisionGroupId { get; }
        bool RayIntersectsAnything(TVector3 origin, TVector3 direction, float length);
    }

    /// <summary>Ray tests of the stand-in: there is no collision geometry, so rays hit nothing.</summary>
    internal class CCollisionDetector : ICollisionDetector
    {
        public int RayCollisionGroupId { get; set; }
        public int DefaultRayCollisionGroupId => 0;
        public bool RayIntersectsAnything(TVector3 origin, TVector3 direction, float length) { return false; }
    }
}
