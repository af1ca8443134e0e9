// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;

namespace Engine
{
    public static class CReflectionHelper
    {
        private static readonly List<System.Reflection.Assembly> mAssemblies = new List<System.Reflection.Assembly>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddCurrentAssembly()
        {
            Add(System.Reflection.Assembly.GetCallingAssembly());
        }

        /// <summary>Registers an assembly whose classes the data names (tests register the game's).</summary>
        internal static void Add(System.Reflection.Assembly assembly)
        {
            if (!mAssemblies.Contains(assembly))
                mAssemblies.Add(assembly);
        }

        /// <summary>The class of that full name in the registered assemblies or the engine.</summary>
        internal static Type FindType(string className)
        {
            foreach (System.Reflection.Assembly assembly in mAssemblies)
            {
                Type type = assembly.GetType(className);
                if (type != null)
                    return type;
            }
            return typeof(CReflectionHelper).Assembly.GetType(className)
                ?? throw new TypeLoadException("Unknown class in the data: " + className);
        }

        /// <summary>Creates a class named in the data with the given constructor arguments.</summary>
        internal static T Create<T>(string className, params object[] args)
        {
            return (T)Activator.CreateInstance(FindType(className), args);
        }
    }

    /// <summary>A PC; the demo until the marketplace stand-in says paid (only tests can).</summary>
    public static class CPlatform
    {
        public static bool IsDemoVersion => !Engine.Platform.CMarketplace.Paid;
        public static bool IsPC => true;
        public static void ShowMarketplaceDialog(Microsoft.Xna.Framework.PlayerIndex playerIndex) => Engine.Platform.CMarketplace.Show(playerIndex);
    }
}
