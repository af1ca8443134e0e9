// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Persistence;

namespace Engine.TileMaps
{
    /// <summary>
    /// A grid maze: open cells (rooms and corridors) and rock. Cell flags: bit 3 = the corridor cell opens into a
    /// room (a door), bits 4..7 = open to the north (y - 1), east (x + 1), south (y + 1), west (x - 1).
    /// </summary>
    public abstract class CMaze
    {
        internal const int Door = 3, North = 4;
        private static readonly int[] mDx = { 0, 1, 0, -1 }, mDy = { -1, 0, 1, 0 };

        internal int Width, Height;
        /// <summary>Flags per cell, 0 for rock.</summary>
        internal int[,] Flags;
        /// <summary>Room index per cell, -1 outside rooms.</summary>
        internal int[,] RoomIndexes;
        internal readonly List<Rectangle> Rooms = new List<Rectangle>();
        internal int StartRoom = -1;

        public Point StartTile { get; internal set; }
        public int RoomCount => Rooms.Count;
        public int GetStartingRoomIndex() { return StartRoom; }

        public Point GetFirstNeighbor(int x, int y)
        {
            for (int d = 0; d < 4; d++)
            {
                if (IsOpen(x, y, d))
                    return Neighbor(new Point(x, y), d);
            }
            return new Point(x, y);
        }

        public bool TileIsRoomCenter(int x, int y, int tolerance)
        {
            if (!Inside(x, y) || RoomIndexes[x, y] < 0)
                return false;
            Rectangle room = Rooms[RoomIndexes[x, y]];
            return Math.Abs(x - (room.X + room.Width / 2)) < tolerance && Math.Abs(y - (room.Y + room.Height / 2)) < tolerance;
        }

        public void ForEachEmptyTile(TileCallback callback)
        {
            foreach (TTile tile in Tiles(t => true).ToList())
                callback(tile.X, tile.Y, tile);
        }

        public CArray<TTile> GetRoomTiles(bool includeStartingRoom)
        {
            return Tiles(t => t.RoomIndex >= 0 && (includeStartingRoom || t.RoomIndex != StartRoom));
        }

        public CArray<TTile> GetNonRoomTiles() { return Tiles(t => t.RoomIndex < 0); }

        public struct TTile
        {
            public int X { get; internal set; }
            public int Y { get; internal set; }
            public int RoomIndex { get; internal set; }
            public TIntFlags Flags { get; internal set; }
        }

        public delegate void TileCallback(int x, int y, TTile tile);

        /// <summary>The open cells that pass the filter, row by row.</summary>
        private CArray<TTile> Tiles(Predicate<TTile> filter)
        {
            CArray<TTile> tiles = new CArray<TTile>();
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    TTile tile = new TTile { X = x, Y = y, RoomIndex = RoomIndexes[x, y], Flags = new TIntFlags { Value = Flags[x, y] } };
                    if (Flags[x, y] != 0 && filter(tile))
                        tiles.Add(tile);
                }
            }
            return tiles;
        }

        internal bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < Width && y < Height; }
        internal static Point Neighbor(Point p, int direction) { return new Point(p.X + mDx[direction], p.Y + mDy[direction]); }
        internal bool IsOpen(int x, int y, int direction) { return (Flags[x, y] & (1 << (North + direction))) != 0; }

        /// <summary>Opens or closes the side of a cell and the matching side of its neighbour.</summary>
        internal void SetOpen(Point p, int direction, bool open)
        {
            Point n = Neighbor(p, direction);
            int side = 1 << (North + direction), back = 1 << (North + (direction + 2) % 4);
            Flags[p.X, p.Y] = open ? Flags[p.X, p.Y] | side : Flags[p.X, p.Y] & ~side;
            Flags[n.X, n.Y] = open ? Flags[n.X, n.Y] | back : Flags[n.X, n.Y] & ~back;
        }

        internal int OpenSides(Point p) { return Enumerable.Range(0, 4).Count(d => IsOpen(p.X, p.Y, d)); }

        /// <summary>The sides of a cell towards cells inside the grid.</summary>
        internal IEnumerable<int> Sides(Point p)
        {
            return Enumerable.Range(0, 4).Where(d => Inside(Neighbor(p, d).X, Neighbor(p, d).Y));
        }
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

    /// <summary>
    /// A maze of rooms (one cell apart) joined by corridors: a random spanning tree over the cells (each room
    /// counts as one node), then dead-end corridor cells removed (sparseness) and dead ends joined to a
    /// neighbour (dead-end removal). The start tile is the centre of a random room.
    /// </summary>
    public class CKarceroMaze : CMaze
    {
        private readonly Random mRandom = CMath.Random;

        public CKarceroMaze(CKarceroParams param)
        {
            Width = Math.Max(1, param.Width);
            Height = Math.Max(1, param.Height);
            Flags = new int[Width, Height];
            RoomIndexes = new int[Width, Height];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    RoomIndexes[x, y] = -1;
            PlaceRooms(param);
            CarveTree(param.Randomness);
            RemoveCorridorEnds(param.Sparseness);
            JoinDeadEnds(param.DeadEndRemoval);
            if (RoomCount > 0)
            {
                StartRoom = mRandom.Next(RoomCount);
                Rectangle room = Rooms[StartRoom];
                StartTile = new Point(room.X + room.Width / 2, room.Y + room.Height / 2);
            }
        }

        /// <summary>Places the rooms at random, one cell apart; retries the whole layout when not all of them fit.</summary>
        private void PlaceRooms(CKarceroParams param)
        {
            List<Rectangle> rooms = new List<Rectangle>();
            for (int layout = 0; layout < 50 && Rooms.Count < param.RoomCount; layout++)
            {
                rooms.Clear();
                for (int attempt = 0; attempt < 20 * param.RoomCount && rooms.Count < param.RoomCount; attempt++)
                {
                    int w = CMath.Clamp(mRandom.Next(param.MinRoomWidth, Math.Max(param.MinRoomWidth, param.MaxRoomWidth) + 1), 1, Width);
                    int h = CMath.Clamp(mRandom.Next(param.MinRoomHeight, Math.Max(param.MinRoomHeight, param.MaxRoomHeight) + 1), 1, Height);
                    Rectangle room = new Rectangle(mRandom.Next(Width - w + 1), mRandom.Next(Height - h + 1), w, h);
                    Rectangle margin = room;
                    margin.Inflate(1, 1);
                    if (!rooms.Exists(r => r.Intersects(margin)))
                        rooms.Add(room);
                }
                if (rooms.Count > Rooms.Count)
                {
                    Rooms.Clear();
                    Rooms.AddRange(rooms);
                }
            }
            for (int i = 0; i < RoomCount; i++)
            {
                Rectangle room = Rooms[i];
                for (int x = room.Left; x < room.Right; x++)
                {
                    for (int y = room.Top; y < room.Bottom; y++)
                    {
                        RoomIndexes[x, y] = i;
                        if (x + 1 < room.Right)
                            SetOpen(new Point(x, y), 1, true);
                        if (y + 1 < room.Bottom)
                            SetOpen(new Point(x, y), 2, true);
                    }
                }
            }
        }

        /// <summary>Randomized depth-first spanning tree; Randomness is the chance of turning when going straight is possible.</summary>
        private void CarveTree(float randomness)
        {
            bool[,] visited = new bool[Width, Height];
            Stack<Point> stack = new Stack<Point>();
            Visit(new Point(mRandom.Next(Width), mRandom.Next(Height)), visited, stack);
            int lastDirection = -1;
            while (stack.Count > 0)
            {
                Point cell = stack.Peek();
                List<int> directions = Sides(cell).Where(d => !visited[Neighbor(cell, d).X, Neighbor(cell, d).Y]).ToList();
                if (directions.Count == 0)
                {
                    stack.Pop();
                    continue;
                }
                bool straight = directions.Contains(lastDirection) && mRandom.NextDouble() >= randomness;
                lastDirection = straight ? lastDirection : directions[mRandom.Next(directions.Count)];
                SetOpen(cell, lastDirection, true);
                Visit(Neighbor(cell, lastDirection), visited, stack);
            }
        }

        /// <summary>Marks a cell visited; a room cell visits its whole room (entered cell on top).</summary>
        private void Visit(Point cell, bool[,] visited, Stack<Point> stack)
        {
            int room = RoomIndexes[cell.X, cell.Y];
            if (room >= 0)
            {
                Rectangle r = Rooms[room];
                for (int x = r.Left; x < r.Right; x++)
                {
                    for (int y = r.Top; y < r.Bottom; y++)
                    {
                        visited[x, y] = true;
                        if (x != cell.X || y != cell.Y)
                            stack.Push(new Point(x, y));
                    }
                }
            }
            visited[cell.X, cell.Y] = true;
            stack.Push(cell);
        }

        /// <summary>Turns dead-end corridor cells back into rock, Sparseness of the corridor cells at most.</summary>
        private void RemoveCorridorEnds(float sparseness)
        {
            for (int count = (int)(sparseness * GetNonRoomTiles().Size); count > 0; count--)
            {
                List<Point> ends = DeadEnds();
                ends.RemoveAll(p => OpenSides(Neighbor(p, FirstOpenSide(p))) < 2);
                if (ends.Count == 0)
                    return;
                Point end = ends[mRandom.Next(ends.Count)];
                SetOpen(end, FirstOpenSide(end), false);
            }
        }

        /// <summary>Joins a DeadEndRemoval share of the dead ends to another open neighbour; then marks the doors.</summary>
        private void JoinDeadEnds(float deadEndRemoval)
        {
            foreach (Point end in DeadEnds())
            {
                if (mRandom.NextDouble() >= deadEndRemoval)
                    continue;
                List<int> directions = Sides(end).Where(d => !IsOpen(end.X, end.Y, d) && Flags[Neighbor(end, d).X, Neighbor(end, d).Y] != 0).ToList();
                if (directions.Count > 0)
                    SetOpen(end, directions[mRandom.Next(directions.Count)], true);
            }
            foreach (TTile tile in GetNonRoomTiles().ToList())
            {
                Point p = new Point(tile.X, tile.Y);
                if (Sides(p).Any(d => IsOpen(p.X, p.Y, d) && RoomIndexes[Neighbor(p, d).X, Neighbor(p, d).Y] >= 0))
                    Flags[p.X, p.Y] |= 1 << Door;
            }
        }

        private List<Point> DeadEnds()
        {
            return GetNonRoomTiles().ToList().Select(t => new Point(t.X, t.Y)).Where(p => OpenSides(p) == 1).ToList();
        }

        private int FirstOpenSide(Point p)
        {
            int d = 0;
            while (d < 3 && !IsOpen(p.X, p.Y, d))
                d++;
            return d;
        }
    }

    /// <summary>
    /// Tiles placed per cell from a tile set file (root TileSet: `&lt;Tile Name= Open="NESW" [Door=] [Unique=]&gt;
    /// &lt;Dummy Name= [Pos="x,y,z"] [Yaw=]/&gt;&lt;/Tile&gt;`); cell (x, y) is centred at world (x * width, 0, y * height).
    /// Unique tiles are placed by name only.
    /// </summary>
    public class CTileMap
    {
        private class CTile
        {
            public string Name;
            public int Flags;
            public bool Unique;
            public readonly List<(string Name, Matrix Local)> Dummies = new List<(string, Matrix)>();
        }

        private readonly List<CTile> mTiles = new List<CTile>();
        private readonly int[,] mPlaced;
        private readonly Matrix[,] mWorlds;
        private readonly bool[,] mVisited;
        private readonly TVector2 mMinimapTileSize;

        /// <summary>The live tile map (for the level's text view), null once released.</summary>
        internal static CTileMap Current;
        internal static void Reset() { Current = null; }

        internal readonly int Width, Height;
        internal readonly TVector2 TileSize;
        /// <summary>The torch lights made by CreateLights.</summary>
        internal readonly List<CLight> Lights = new List<CLight>();

        public CTileMap(int width, int height, TVector2 tileSize, string tileSetFileName, Engine.Gui.CLayer minimapLayer, TVector2 minimapTileSize)
        {
            Width = width;
            Height = height;
            TileSize = tileSize;
            mMinimapTileSize = minimapTileSize;
            mPlaced = new int[width, height];
            mWorlds = new Matrix[width, height];
            mVisited = new bool[width, height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    mPlaced[x, y] = -1;
            foreach (XElement element in CDataStore.LoadFile(tileSetFileName, "TileSet").Elements("Tile"))
            {
                CTile tile = new CTile { Name = CDataStore.Text(element, "Name"), Unique = CDataStore.Bool(element, "Unique") };
                foreach (char side in CDataStore.Text(element, "Open", ""))
                    tile.Flags |= 1 << (CMaze.North + "NESW".IndexOf(side));
                tile.Flags |= CDataStore.Bool(element, "Door") ? 1 << CMaze.Door : 0;
                foreach (XElement dummy in element.Elements("Dummy"))
                {
                    float[] pos = CDataStore.Floats(CDataStore.Text(dummy, "Pos", "0,0,0"));
                    Matrix local = Matrix.CreateRotationY(MathHelper.ToRadians(CDataStore.Float(dummy, "Yaw")))
                        * Matrix.CreateTranslation(pos[0], pos[1], pos[2]);
                    tile.Dummies.Add((CDataStore.Text(dummy, "Name"), local));
                }
                mTiles.Add(tile);
            }
            Current = this;
        }

        public Engine.Graphics.TColor MinimapColor { get; set; }

        public void Release()
        {
            foreach (CLight light in Lights)
                SceneManager.Lights.Remove(light);
            Lights.Clear();
            if (Current == this)
                Current = null;
        }

        public CArray<ILight> CreateLights(string lightTemplateName, string[] dummyNames)
        {
            CArray<ILight> lights = new CArray<ILight>();
            ForEachDummy(dummyNames, (name, world) =>
            {
                CLight light = SceneManager.CreateLight(lightTemplateName, name, new TMatrix(world));
                if (light != null)
                {
                    Lights.Add(light);
                    lights.Add(light);
                }
            });
            return lights;
        }

        public void GetSpawnPoints(string[] dummyNames, CArray<TMatrix> points)
        {
            ForEachDummy(dummyNames, (name, world) => points.Add(new TMatrix(world)));
        }

        public void GetTileSpawnPoints(int x, int y, string[] dummyNames, CArray<TMatrix> points)
        {
            ForTileDummies(x, y, dummyNames, (name, world) => points.Add(new TMatrix(world)));
        }

        public TVector2 GetTilePosition(int x, int y) { return new TVector2(x * TileSize.X, y * TileSize.Y); }

        public CArray<int> FindMatchingTiles(TIntFlags flags)
        {
            CArray<int> indexes = new CArray<int>();
            for (int i = 0; i < mTiles.Count; i++)
            {
                if (!mTiles[i].Unique && mTiles[i].Flags == flags.Value)
                    indexes.Add(i);
            }
            return indexes;
        }

        public int FindTileIndex(string tileName) { return mTiles.FindIndex(t => t.Name == tileName); }

        public void PlaceTile(int tileIndex, int x, int y, TAngle3 rotation)
        {
            if (!Inside(x, y) || tileIndex < 0 || tileIndex >= mTiles.Count)
                return;
            mPlaced[x, y] = tileIndex;
            TVector2 position = GetTilePosition(x, y);
            mWorlds[x, y] = rotation.Xna * Matrix.CreateTranslation(position.X, 0, position.Y);
        }

        public void ShowMinimapTile(TVector3 position)
        {
            Point cell = GetCell(position);
            if (Inside(cell.X, cell.Y))
                mVisited[cell.X, cell.Y] = true;
        }

        public TVector2 GetMinimapPoint(TVector3 position)
        {
            return new TVector2((position.X / TileSize.X + 0.5f) * mMinimapTileSize.X, (position.Z / TileSize.Y + 0.5f) * mMinimapTileSize.Y);
        }

        /// <summary>The cell that contains a world position.</summary>
        internal Point GetCell(TVector3 position)
        {
            return new Point((int)Math.Round(position.X / TileSize.X), (int)Math.Round(position.Z / TileSize.Y));
        }

        /// <summary>Name of the tile placed on the cell, null for none (rock).</summary>
        internal string GetTileName(int x, int y) { return Inside(x, y) && mPlaced[x, y] >= 0 ? mTiles[mPlaced[x, y]].Name : null; }

        /// <summary>Flags of the tile placed on the cell (open sides, door; see CMaze), none for rock.</summary>
        internal TIntFlags GetTileFlags(int x, int y)
        {
            return new TIntFlags { Value = Inside(x, y) && mPlaced[x, y] >= 0 ? mTiles[mPlaced[x, y]].Flags : 0 };
        }

        /// <summary>Whether the minimap shows the cell (the player has been on it).</summary>
        internal bool IsVisited(int x, int y) { return Inside(x, y) && mVisited[x, y]; }

        private bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < Width && y < Height; }

        /// <summary>Calls back for each dummy with one of the names on the placed tiles, row by row.</summary>
        private void ForEachDummy(string[] dummyNames, Action<string, Matrix> callback)
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    ForTileDummies(x, y, dummyNames, callback);
        }

        /// <summary>Calls back for each dummy with one of the names on the tile of a cell, with its world transform.</summary>
        private void ForTileDummies(int x, int y, string[] dummyNames, Action<string, Matrix> callback)
        {
            if (!Inside(x, y) || mPlaced[x, y] < 0)
                return;
            foreach (var dummy in mTiles[mPlaced[x, y]].Dummies)
            {
                if (Array.IndexOf(dummyNames, dummy.Name) >= 0)
                    callback(dummy.Name, dummy.Local * mWorlds[x, y]);
            }
        }
    }
}
