// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.IO;
using Engine.Games.Action;
using Engine.TileMaps;

namespace Engine.Graphics.Effects
{
    /// <summary>
    /// The text view that replaces the renderer while a level runs: the maze (two characters a
    /// tile: # wall/rock, . floor; D/G closed door/gate, / open one; k key, + health, $ gold,
    /// a ammo; b bot, B boss, x dead bot; ^ &gt; v &lt; the player facing north/east/south/west,
    /// north up) and one status line.
    /// </summary>
    internal static class CLevelView
    {
        private static readonly string[] mStates = { "Waiting", "Playing", "Finishing", "Results" };
        private static readonly int[] mDx = { 0, 1, 0, -1 }, mDy = { -1, 0, 1, 0 };

        internal static void Print(CLevel level, bool paused, TextWriter output)
        {
            CCharacter player = level.GetLocalCharacter(0);
            if (level.State == CLevel.Loading || player == null)
            {
                output.WriteLine("(level loading)");
                return;
            }
            CTileMap map = CTileMap.Current;
            if (map != null)
            {
                char[,] grid = Maze(map);
                foreach (CTrigger t in level.Triggers)
                {
                    if (!t.Hidden)
                        Put(grid, map, t.Position, TriggerChar(t));
                }
                for (int i = 0; i < level.BotCharactersCount; i++)
                {
                    CCharacter bot = level.GetBotCharacter(i);
                    bool boss = bot.CharacterParams.BotParams.GetCustomProperties().GetBoolProperty("Boss");
                    if (bot.Visible)
                        Put(grid, map, bot.Position, bot.FullDamage ? 'x' : boss ? 'B' : 'b');
                }
                TVector3 f = player.ForwardVector;
                Put(grid, map, player.Position, Math.Abs(f.X) > Math.Abs(f.Z) ? (f.X > 0 ? '>' : '<') : (f.Z > 0 ? 'v' : '^'));
                for (int y = 0; y < grid.GetLength(0); y++)
                {
                    char[] row = new char[grid.GetLength(1)];
                    for (int x = 0; x < row.Length; x++)
                        row[x] = grid[y, x];
                    output.WriteLine(new string(row));
                }
            }
            TVector3 p = player.Position;
            output.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "you {0:0.0},{1:0.0}  health {2}/{3}  {4}{5}", p.X, p.Z, player.MaxDamage - player.Damage, player.MaxDamage,
                paused ? "Paused" : mStates[level.State], Bots(level, player)));
        }

        /// <summary>Where the living visible bots are, as a first-person view would show them: distance and turn.</summary>
        private static string Bots(CLevel level, CCharacter player)
        {
            string text = "";
            TVector3 f = player.ForwardVector;
            for (int i = 0; i < level.BotCharactersCount; i++)
            {
                CCharacter bot = level.GetBotCharacter(i);
                if (!bot.Visible || bot.FullDamage)
                    continue;
                bool boss = bot.CharacterParams.BotParams.GetCustomProperties().GetBoolProperty("Boss");
                TVector3 d = bot.Position - player.Position;
                double angle = Math.Atan2(f.X * d.Z - f.Z * d.X, f.X * d.X + f.Z * d.Z) * 180 / Math.PI;
                text += string.Format(System.Globalization.CultureInfo.InvariantCulture, "  {0} {1:0.0} away {2:0}deg {3}",
                    boss ? 'B' : 'b', Math.Sqrt(d.X * d.X + d.Z * d.Z), Math.Abs(angle), angle < 0 ? "left" : "right");
            }
            return text;
        }

        /// <summary>Walls and floors: tile (x, y) at [2y+1, 2x+1], its sides around it.</summary>
        private static char[,] Maze(CTileMap map)
        {
            int w = 2 * map.Width + 1, h = 2 * map.Height + 1;
            char[,] grid = new char[h, w];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    grid[y, x] = '#';
            for (int y = 0; y < map.Height; y++)
            {
                for (int x = 0; x < map.Width; x++)
                {
                    if (map.GetTileName(x, y) == null)
                        continue;
                    TIntFlags flags = map.GetTileFlags(x, y);
                    grid[2 * y + 1, 2 * x + 1] = '.';
                    for (int d = 0; d < 4; d++)
                    {
                        if (flags[CMaze.North + d])
                            grid[2 * y + 1 + mDy[d], 2 * x + 1 + mDx[d]] = '.';
                    }
                }
            }
            // A corner with open sides all round is floor (inside a room).
            for (int y = 2; y < h - 1; y += 2)
                for (int x = 2; x < w - 1; x += 2)
                    if (grid[y - 1, x] == '.' && grid[y + 1, x] == '.' && grid[y, x - 1] == '.' && grid[y, x + 1] == '.')
                        grid[y, x] = '.';
            return grid;
        }

        /// <summary>Marks a world position: the tile's centre, or its side when near the edge.</summary>
        private static void Put(char[,] grid, CTileMap map, TVector3 position, char c)
        {
            int x = Slot(position.X / map.TileSize.X), y = Slot(position.Z / map.TileSize.Y);
            if (y >= 0 && y < grid.GetLength(0) && x >= 0 && x < grid.GetLength(1))
                grid[y, x] = c;
        }

        private static int Slot(float tiles)
        {
            int cell = (int)Math.Floor(tiles + 0.5f);
            float offset = (tiles - cell) * 2;
            return 2 * cell + 1 + (offset > 0.75f ? 1 : offset < -0.75f ? -1 : 0);
        }

        private static char TriggerChar(CTrigger t)
        {
            bool open = t.Model.Translation.Y > t.Position.Y + 1;
            switch (t.Id)
            {
                case 1: return open ? '/' : 'D';
                case 2: return open ? '/' : 'G';
                case 3: return 'a';
                case 4: return '+';
                case 5: return '$';
                default: return 'k';
            }
        }
    }
}
