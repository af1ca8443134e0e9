// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.IO;

namespace Engine.Serialization
{
    /// <summary>The profiles' save files: Profiles/USER.dat in the working directory.</summary>
    internal static class CProfileFiles
    {
        private static string GetFileName(string userName) => Path.Combine("Profiles", userName + ".dat");

        /// <summary>A new save file for the user.</summary>
        public static Stream Create(string userName)
        {
            Directory.CreateDirectory("Profiles");
            return File.Create(GetFileName(userName));
        }

        /// <summary>The user's save file, or null when there is none.</summary>
        public static Stream OpenRead(string userName)
        {
            string fileName = GetFileName(userName);
            return File.Exists(fileName) ? File.OpenRead(fileName) : null;
        }
    }
}
