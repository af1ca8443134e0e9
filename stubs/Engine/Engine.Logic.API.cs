// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using Engine.Logic;

namespace Engine.Logic.API
{
    /// <summary>The world's entities by id.</summary>
    public static class World
    {
        private static readonly Dictionary<int, CEntity> mEntities = new Dictionary<int, CEntity>();

        public static T GetEntityAs<T>(int entityId) where T : CEntity
        {
            return mEntities.TryGetValue(entityId, out CEntity entity) ? entity as T : null;
        }

        internal static void Add(CEntity entity) { mEntities[entity.Id] = entity; }

        internal static void Remove(CEntity entity)
        {
            if (GetEntityAs<CEntity>(entity.Id) == entity)
                mEntities.Remove(entity.Id);
        }

        internal static void Reset() { mEntities.Clear(); }
    }
}
