// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;

namespace Engine.Physics.API
{
    /// <summary>The physics simulator: a ray detector that hits nothing, and the collision switches between groups.</summary>
    public static class Simulator
    {
        private static readonly HashSet<(int, int)> mDisabled = new HashSet<(int, int)>();

        public static ICollisionDetector CollisionDetector { get; private set; } = new CCollisionDetector();

        public static void EnableCollisions(int groupA, int groupB, bool enable)
        {
            var pair = groupA < groupB ? (groupA, groupB) : (groupB, groupA);
            if (enable)
                mDisabled.Remove(pair);
            else
                mDisabled.Add(pair);
        }

        /// <summary>Whether collisions between the two groups are on (as EnableCollisions left them).</summary>
        internal static bool CollisionsEnabled(int groupA, int groupB)
        {
            return !mDisabled.Contains(groupA < groupB ? (groupA, groupB) : (groupB, groupA));
        }

        internal static void Reset()
        {
            mDisabled.Clear();
            CollisionDetector = new CCollisionDetector();
        }
    }
}
