using System;
using System.IO;
using System.Reflection;
using Engine.Gui;
using Engine.Gui.API;
using Xunit;

namespace Tests
{
    /// <summary>Tests that run the console host or touch the Profiles folder run one at a time.</summary>
    [CollectionDefinition("Host", DisableParallelization = true)]
    public class HostCollection
    {
    }

    /// <summary>Runs Dungeons' Program.Main on a script as standard input and returns what it printed.</summary>
    internal static class Host
    {
        /// <summary>
        /// Runs the program. <paramref name="paid"/> sets the marketplace stand-in to paid from the
        /// start; <paramref name="hook"/> runs just before script line <paramref name="hookLine"/>
        /// (0-based) is read; <paramref name="keepProfiles"/> keeps the saves of an earlier run.
        /// </summary>
        public static string Run(string script, bool paid = false, int hookLine = -1, Action hook = null, bool keepProfiles = false)
        {
            if (!keepProfiles && Directory.Exists("Profiles"))
                Directory.Delete("Profiles", true);
            Engine.Platform.CMarketplace.Paid = paid;
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new Script(script, hookLine, hook));
                Console.SetOut(output);
                MethodInfo main = typeof(Dungeons.CMainMenu).Assembly.GetType("Dungeons.Program")
                    .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                main.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Engine.Platform.CMarketplace.Paid = false;
                Engine.Platform.CMarketplace.PurchaseAllowed = true;
            }
            return output.ToString();
        }

        /// <summary>A window of a layer as the last run left it.</summary>
        public static CWindow Window(string layer, string name) => LayerManager.GetLayer(layer).GetWindow(name);

        public static bool IsOpen(string layer) => LayerManager.GetLayer(layer).IsOpen;

        /// <summary>Test code run between two commands, e.g. paying for the game.</summary>
        public static void Pay() => Engine.Platform.CMarketplace.Paid = true;

        /// <summary>The script, with a test hook before one of its lines.</summary>
        private class Script : StringReader
        {
            private readonly int mHookLine;
            private readonly Action mHook;
            private int mLine;

            public Script(string text, int hookLine, Action hook) : base(text)
            {
                mHookLine = hookLine;
                mHook = hook;
            }

            public override string ReadLine()
            {
                if (mLine++ == mHookLine)
                    mHook();
                return base.ReadLine();
            }
        }
    }
}
