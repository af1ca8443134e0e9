// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Xml.Linq;
using Engine.Persistence;

namespace Engine.Games
{
    /// <summary>The level's arena: only its params (the game builds the dungeon itself).</summary>
    public class CArena
    {
        internal readonly CArenaParams Params;

        internal CArena(CArenaParams param) { Params = param; }
    }

    /// <summary>The `Arena` element of a level: its custom properties (tile set, map size, maze params, minimap).</summary>
    public class CArenaParams
    {
        internal readonly XElement Element;

        internal CArenaParams(XElement element) { Element = element; }

        public CPropertyParser GetCustomProperties() => CDataStore.Properties(Element);
    }
}
