// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;

namespace Engine.Instrumentation
{
    /// <summary>
    /// Event lines of the stand-in (layer opened, sound played, profile saved, ...): one short line
    /// each, printed as they happen; a line repeated within one command is summed ("x3") when the
    /// command ends.
    /// </summary>
    internal static class CEventLog
    {
        private static readonly List<string> mOrder = new List<string>();
        private static readonly Dictionary<string, int> mCounts = new Dictionary<string, int>();

        /// <summary>Where the lines go (the console host's output).</summary>
        public static TextWriter Output = Console.Out;

        /// <summary>Every line written so far in this run (read by the tests).</summary>
        public static readonly List<string> History = new List<string>();

        /// <summary>Notes an event; repeated ones within one command are summed.</summary>
        public static void Write(string line)
        {
            History.Add(line);
            if (mCounts.TryGetValue(line, out int count))
            {
                mCounts[line] = count + 1;
                return;
            }
            mCounts[line] = 1;
            mOrder.Add(line);
        }

        /// <summary>Prints the events of the command that ended.</summary>
        public static void Flush()
        {
            foreach (string line in mOrder)
            {
                int count = mCounts[line];
                Output.WriteLine(count > 1 ? "* " + line + " x" + count : "* " + line);
            }
            mOrder.Clear();
            mCounts.Clear();
        }
    }
}
