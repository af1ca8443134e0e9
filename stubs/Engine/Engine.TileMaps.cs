// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Engine;
using Engine.Animation;
using Engine.Audio;
using Engine.Audio.API;
using Engine.Games;
using Engine.Games.API;
using Engine.Games.Action;
using Engine.Games.Resources;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;

namespace Engine.TileMaps
{
    public abstract class CMaze
    {
        public Point StartTile { get; internal set; }
        public int RoomCount { get; internal set; }
        public int GetStartingRoomIndex() => default;
        public Point GetFirstNeighbor(int x, int y) => default;
        public bool TileIsRoomCenter(int x, int y, int tolerance) => default;
        public void ForEachEmptyTile(TileCallback callback) { }
        public CArray<TTile> GetRoomTiles(bool includeStartingRoom) => default;
        public CArray<TTile> GetNonRoomTiles() => default;
        public struct TTile
        {
            public int X { get; internal set; }
            public int Y { get; internal set; }
            public int RoomIndex { get; internal set; }
            public TIntFlags Flags { get; internal set; }
        }
        public delegate void TileCallback(int x, int y, TTile tile);
    }

    public class CKarceroParams
    {
        public CKarceroParams() { }
        public int Width { get; set; }
        public int Height { get; set; }
        public float Randomness { get; set; }
        public float Sparseness { get; set; }
        public float DeadEndRemoval { get; set; }
        public int RoomCount { get; set; }
        public int MinRoomWidth { get; set; }
        public int MinRoomHeight { get; set; }
        public int MaxRoomWidth { get; set; }
        public int MaxRoomHeight { get; set; }
    }

    public class CKarceroMaze : CMaze
    {
        public CKarceroMaze(CKarceroParams param) { }
    }

    public class CTileMap
    {
        public CTileMap(int width, int height, TVector2 tileSize, string tileSetFileName, Engine.Gui.CLayer minimapLayer, TVector2 minimapTileSize) { }
        public Engine.Graphics.TColor MinimapColor { get; set; }
        public void Release() { }
        public CArray<Engine.Graphics.ILight> CreateLights(string lightTemplateName, string[] dummyNames) => default;
        public void GetSpawnPoints(string[] dummyNames, CArray<TMatrix> points) { }
        public void GetTileSpawnPoints(int x, int y, string[] dummyNames, CArray<TMatrix> points) { }
        public TVector2 GetTilePosition(int x, int y) => default;
        public CArray<int> FindMatchingTiles(TIntFlags flags) => default;
        public int FindTileIndex(string tileName) => default;
        public void PlaceTile(int tileIndex, int x, int y, TAngle3 rotation) { }
        public void ShowMinimapTile(TVector3 position) { }
        public TVector2 GetMinimapPoint(TVector3 position) => default;
    }

}
