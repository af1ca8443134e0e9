/*
 * Builds a dungeon level from the layer's custom properties: a tile map and a generated maze of
 * the same size, with one room picked as the boss room. The constructor fixes the order: load and
 * start the fire animation, read the properties, build the maze, pick the boss room, place a tile
 * in each empty maze cell, then create torch lights and torch-fire model instances at the tile
 * map's torch dummies. Callers then query spawn points and the player start, and call
 * UpdateMinimap and UpdateFireAnimation as the game runs; Release clears the lights and the tile
 * map.
 */
using System;
using System.Linq;
using Engine;
using Engine.TileMaps;
using Engine.Games;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Animation;

namespace Dungeons
{
    public class CDungeon
    {
        //
        // PRIVATE MEMBERS
        //
        private CTileMap mTileMap;
        private CMaze mMaze;
        private CMinimapLayer mMinimapLayer;
        /// <summary>
        /// Index of the boss room among the maze's rooms; PlaceTile reads it, so it has to be set
        /// before any tile is placed.
        /// </summary>
        private int mBossRoomIndex;
        /// <summary>
        /// Latest player position that passed the height test in UpdateMinimap; the minimap keeps
        /// using it while the player is at or below that height.
        /// </summary>
        private TVector3 mLastValidPlayerPos;
        /// <summary>
        /// One container holding a TorchFire model instance per torch spawn point found in
        /// CreateTorches.
        /// </summary>
        private IModelInstanceContainer mTorchFires;
        /// <summary>
        /// Single animation shared by all torches; its current frame texture is pushed to the whole
        /// torch-fire container.
        /// </summary>
        private CTextureAnimation mFireAnimation;
        /// <summary>
        /// Lights created by the tile map for the torch dummies, cleared in Release.
        /// </summary>
        private CArray<ILight> mLights;        

        //
        // CONSTRUCTORS
        //
        public CDungeon(CArenaParams param)
        {
            // If param or its custom properties are null, mTileMap and mMaze stay null and every
            // public method guarded on mTileMap does nothing.
            mMaze = null;
            mBossRoomIndex = 0;
            mTorchFires = null;
            mFireAnimation = null;

            //
            // Load the fire animation
            //
            CTextureAnimationDictionary fireAnimations = new CTextureAnimationDictionary("animations\\FireAnims");
            if (fireAnimations != null)
            {
                // Textures are loaded before the animation is fetched and started; this happens
                // whether or not level properties exist.
                fireAnimations.LoadTextures();
				mFireAnimation = fireAnimations.GetTextureAnimation(1);
                if (mFireAnimation != null)
                {
                    mFireAnimation.Play();
                }
            }

            if (param != null)
            {
                CPropertyParser propertyParser = param.GetCustomProperties();
                if (propertyParser != null)
                {
                    //
                    // Create the tile map
                    //
                    string tileSetFileName = propertyParser.GetStringProperty("TileSetFileName");
                    TVector2 tileSize = propertyParser.GetVector2Property("TileSize");
                    string minimapLayer = propertyParser.GetStringProperty("MinimapLayer");
                    // The layer is looked up by the name from the properties; if it is not a
                    // CMinimapLayer the field is null and UpdateMinimap skips the arrow.
                    mMinimapLayer = LayerManager.GetLayer(minimapLayer) as CMinimapLayer;
                    TVector2 minimapTileSize = propertyParser.GetVector2Property("MinimapTileSize");
                    int mapWidth = propertyParser.GetIntProperty("MapWidth");
                    int mapHeight = propertyParser.GetIntProperty("MapHeight");
                    // The maze below uses the same MapWidth and MapHeight, so maze cell (x, y) is
                    // placed directly at tile (x, y) by PlaceTile.
                    mTileMap = new CTileMap(mapWidth, mapHeight, tileSize, tileSetFileName, mMinimapLayer, minimapTileSize);
                    mTileMap.MinimapColor = new TColor(1f, 1f, 1f, 0.8f);

                    //
                    // Generate the maze
                    //
                    CKarceroParams mazeParams = new CKarceroParams()
                    {
                        Width = mapWidth,
                        Height = mapHeight,
                        Randomness = propertyParser.GetFloatProperty("Randomness"),
                        Sparseness = propertyParser.GetFloatProperty("Sparseness"),
                        DeadEndRemoval = propertyParser.GetFloatProperty("DeadEndRemoval"),
                        RoomCount = propertyParser.GetIntProperty("RoomCount"),
                        MinRoomWidth = propertyParser.GetIntProperty("MinRoomWidth"),
                        MinRoomHeight = propertyParser.GetIntProperty("MinRoomHeight"),
                        MaxRoomWidth = propertyParser.GetIntProperty("MaxRoomWidth"),
                        MaxRoomHeight = propertyParser.GetIntProperty("MaxRoomHeight")
                    };
                    // The maze is built from these parameters here; SetBossRoomIndex reads its
                    // room count right after.
                    mMaze = new CKarceroMaze(mazeParams);

                    // Must come before ForEachEmptyTile, since PlaceTile compares each cell's room
                    // index with mBossRoomIndex.
                    SetBossRoomIndex();

                    //
                    // Set the tiles for each cell of the maze
                    //
                    mMaze.ForEachEmptyTile(PlaceTile);

					if (mTileMap != null)
                    {
                        // The same twelve dummy names are used by CreateTorches to position the
                        // fire models, so lights and flames are tied to the same torch dummies.
                        mLights = mTileMap.CreateLights("Torch", new string[]
                        {
                            "TorchLight1", "TorchLight2", "TorchLight3", "TorchLight4",
                            "TorchLight5", "TorchLight6", "TorchLight7", "TorchLight8",
                            "TorchLight9", "TorchLight10", "TorchLight11", "TorchLight12"
                        });

						//
						// Create the torch-fire effects
						//
						CreateTorches();
                    }
                }
            }
        }

        //
        // PUBLIC METHODS
        //

		public void Release()
		{
			// Lights are cleared before the tile map is released; both fields are nulled, so a
			// second Release skips them.
			if (mLights != null)
			{
				mLights.Clear();
				mLights = null;
			}

			if( mTileMap != null )
			{
				mTileMap.Release();
				mTileMap = null;
			}
		}

		/// <summary>
		/// Collects every spawn point on the tile map matching the torch dummy names, creates one
		/// container sized to that count, and sets instance t to the transform of spawn point t.
		/// With 30 matching points the container holds 30 instances, indexed 0 to 29 in spawn-point
		/// order. If the container is not created, nothing is positioned and UpdateFireAnimation
		/// skips the texture change.
		/// </summary>
		private void CreateTorches()
		{
			if (mTileMap != null)
			{
				//
				// Get the torch light names, used as dummy names for the torch-fire spawn points
				//
				string[] lightNames = new string[]
				{
					"TorchLight1", "TorchLight2", "TorchLight3", "TorchLight4",
					"TorchLight5", "TorchLight6", "TorchLight7", "TorchLight8",
					"TorchLight9", "TorchLight10", "TorchLight11", "TorchLight12"
				};

				//
				// Find all the spawn points for torch-fire
				//
				CArray<TMatrix> spawnPoints = new CArray<TMatrix>();
				mTileMap.GetSpawnPoints(lightNames, spawnPoints);

				int numTorchFires = spawnPoints.Size;
				mTorchFires = SceneManager.CreateModelInstanceContainer("TorchFire", null, numTorchFires);

				if (mTorchFires != null)
				{
					//
					// Move them to their final destination
					//
					for (int t = 0; t < numTorchFires; t++)
					{
						TMatrix spawnPoint = spawnPoints.Get(t);
						mTorchFires.SetInstanceTransform(t, spawnPoint.XnaMatrix);
					}
				}
			}
		}

        /// <summary>
        /// Gives the player's start: the position of the dummy named dummyName on the maze's start
        /// tile, and a horizontal unit vector toward the first neighbouring tile. If the tile map
        /// or maze is missing, or the start tile has no such dummy, pos keeps its default value and
        /// dir stays UnitZ.
        /// </summary>
        public void GetStartingPositionAndDirection(
            string dummyName,
            out TVector3 pos,
            out TVector3 dir)
        {
            pos = new TVector3();
            dir = TVector3.UnitZ;

            if ((mTileMap != null) && (mMaze != null))
            {
                CArray<TMatrix> spawnPoints = new CArray<TMatrix>();
                mTileMap.GetTileSpawnPoints(mMaze.StartTile.X, mMaze.StartTile.Y, new string[] { dummyName }, spawnPoints);
                if (spawnPoints.Size > 0)
                {
                    // Only the first match is used if the start tile has several.
                    pos = spawnPoints.Get(0).Translation;

                    Point p = mMaze.GetFirstNeighbor(mMaze.StartTile.X, mMaze.StartTile.Y);
                    TVector3 neighborPos = mTileMap.GetTilePosition(p.X, p.Y).ToVector3XZ();
                    // Example: pos (2, 1, 2) and neighbour position (2, 0, 6) give (0, -1, 4);
                    // zeroing Y gives (0, 0, 4), normalized to (0, 0, 1), so only the horizontal
                    // heading counts.
                    dir = neighborPos - pos;
                    dir.Y = 0;
                    dir.Normalize();
                }
            }
        }

        //
        // PRIVATE METHODS
        //
        private void SetBossRoomIndex()
        {
            // A random room becomes the boss room; if that is the starting room and another room
            // exists, the next index is taken, wrapping by modulo. Example: with 5 rooms and
            // starting room 4, a pick of 4 becomes (4 + 1) % 5 = 0. With a single room the boss
            // room stays the starting room, and PlaceTile then gives its centre the boss tile
            // because the boss test comes first.
            mBossRoomIndex = CMath.GetRandomInt(mMaze.RoomCount);
            if ((mBossRoomIndex == mMaze.GetStartingRoomIndex()) &&
                (mMaze.RoomCount > 1))
            {
                mBossRoomIndex = (mBossRoomIndex + 1) % mMaze.RoomCount;
            }
        }

        //
        // This method is executed for each tile of the dungeon
        //
        private void PlaceTile(int x, int y, CMaze.TTile tile)
        {
            // Candidates come from the tile map's tile set, matched on the maze cell's flags; room
            // centres may override the choice by tile name.
            if (mTileMap != null)
            {
                TIntFlags flags = tile.Flags;
                CArray<int> tileIndexes = mTileMap.FindMatchingTiles(flags);
                // If nothing matches the full flag set, flag 3 is cleared and the search is
                // repeated once; if that also finds nothing, the cell gets no tile.
                if (tileIndexes.Size == 0)
                {
                    //
                    // No tile found, re-try without the door flag
                    //
                    flags[3] = false;
                    tileIndexes = mTileMap.FindMatchingTiles(flags);
                }

                if (tileIndexes.Size > 0)
                {
                    //
                    // Choose a tile. If it's the center of a room, use the right center room tile
                    //
                    int tileIndex = -1;
                    // The starting room's centre keeps the random pick; for boss and other rooms,
                    // if FindTileIndex returns a negative index, tileIndex stays negative and the
                    // random pick below is used too.
                    if (mMaze.TileIsRoomCenter(x, y, 1))
                    {
                        if (tile.RoomIndex == mBossRoomIndex)
                        {
                            tileIndex = mTileMap.FindTileIndex("UndergroundRoom");
                        }
                        else if (tile.RoomIndex != mMaze.GetStartingRoomIndex())
                        {
                            tileIndex = mTileMap.FindTileIndex("JunctionNSEW2");
                        }
                    }
                    if (tileIndex < 0)
                    {
                        //
                        // Select a random tile from the tile set
                        //
                        tileIndex = tileIndexes.Get(CMath.GetRandomInt(tileIndexes.Size));
                    }
                    // Every tile is placed unrotated.
                    mTileMap.PlaceTile(tileIndex, x, y, TAngle3.Zero);
                }
            }
        }

        /// <summary>
        /// Returns a new array on each call; it is empty when dummyNames or the tile map is null.
        /// </summary>
        public CArray<TMatrix> GetSpawnPoints(params string[] dummyNames)
        {
            CArray<TMatrix> spawnPoints = new CArray<TMatrix>();
            if ((dummyNames != null) && (mTileMap != null))
            {
                mTileMap.GetSpawnPoints(dummyNames, spawnPoints);
            }
            return spawnPoints;
        }

        /// <summary>
        /// Gathers matches for the given dummies from each room tile the maze reports, optionally
        /// including the starting room, all into the caller's array; nothing is added when an
        /// argument or the tile map is null.
        /// </summary>
        public void GetRoomSpawnPoints(
            string[] dummyNames,
            bool includeStartingRoom,
            CArray<TMatrix> points)
        {
            if ((dummyNames != null) && (mTileMap != null) && (points != null))
            {
                CArray<CMaze.TTile> roomTiles = mMaze.GetRoomTiles(includeStartingRoom);
                for (int i = 0; i < roomTiles.Size; i++)
                {
                    CMaze.TTile roomTile = roomTiles.Get(i);
                    mTileMap.GetTileSpawnPoints(roomTile.X, roomTile.Y, dummyNames, points);
                }
            }
        }

        /// <summary>
        /// Same as GetRoomSpawnPoints but over the maze's non-room tiles, with no starting-room
        /// option.
        /// </summary>
        public void GetNonRoomSpawnPoints(
            string[] dummyNames,
            CArray<TMatrix> points)
        {
            if ((dummyNames != null) && (mTileMap != null) && (points != null))
            {
                CArray<CMaze.TTile> tiles = mMaze.GetNonRoomTiles();
                for (int i = 0; i < tiles.Size; i++)
                {
                    CMaze.TTile tile = tiles.Get(i);
                    mTileMap.GetTileSpawnPoints(tile.X, tile.Y, dummyNames, points);
                }
            }
        }

        /// <summary>
        /// Reveals the minimap tile under the player and moves the minimap arrow to that point with
        /// the given orientation.
        /// </summary>
        public void UpdateMinimap(TVector3 playerPos, TAngle playerOrientation)
        {
            if (mTileMap != null)
            {
                // Positions with Y at or below -4 are not recorded, so the reveal and arrow stay
                // at the last position above that; for example Y = -5 leaves mLastValidPlayerPos
                // unchanged. Before any valid position the field holds its default value.
                if (playerPos.Y > -4f)
                {
                    mLastValidPlayerPos = playerPos;
                }
                mTileMap.ShowMinimapTile(mLastValidPlayerPos);
                if (mMinimapLayer != null)
                {
                    mMinimapLayer.UpdateArrow(mTileMap.GetMinimapPoint(mLastValidPlayerPos), playerOrientation);
                }
            }
        }

        /// <summary>
        /// Advances the shared animation by the elapsed time, then applies its current frame
        /// texture to the torch-fire container, so the torches change frame together.
        /// </summary>
        public void UpdateFireAnimation(TTime elapsed)
        {
            if (mFireAnimation != null)
            {
                mFireAnimation.Update(elapsed);
                if (mTorchFires != null)
                {
                    mTorchFires.ChangeTexture(mFireAnimation.CurrentTexture);
                }
            }
        }
    }
}
