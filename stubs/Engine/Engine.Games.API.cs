// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;

using Engine.Instrumentation;

namespace Engine.Games.API
{
    /// <summary>Local and global score lists kept in memory for the run (the global one stands in for a score server).</summary>
    public static class ScoreBoardManager
    {
        internal class CEntry
        {
            public int GameModeId;
            public int StageId;
            public string Name;
            public int Score;
        }

        internal static readonly List<CEntry> Local = new List<CEntry>();
        internal static readonly List<CEntry> Global = new List<CEntry>();

        internal static void Reset()
        {
            Local.Clear();
            Global.Clear();
            SharingEnabled = false;
        }

        public static bool SharingEnabled { get; set; }

        public static void InsertGlobalScore(int gameModeId, int stageId, string playerName, int score) => Insert(Global, "global", gameModeId, stageId, playerName, score);

        public static void InsertLocalScore(int gameModeId, int stageId, string playerName, int score) => Insert(Local, "local", gameModeId, stageId, playerName, score);

        private static void Insert(List<CEntry> list, string board, int gameModeId, int stageId, string playerName, int score)
        {
            list.Add(new CEntry { GameModeId = gameModeId, StageId = stageId, Name = playerName, Score = score });
            CEventLog.Write(string.Format("{0} score {1} {2} (mode {3}, stage {4})", board, playerName, score, gameModeId, stageId));
        }
    }
}
