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
using Engine.TileMaps;

namespace Engine
{
    public static class CReflectionHelper
    {
        private static readonly List<System.Reflection.Assembly> mAssemblies = new List<System.Reflection.Assembly>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddCurrentAssembly()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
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

    public static class CPlatform
    {
        public static bool IsDemoVersion { get; internal set; }
        public static bool IsPC { get; internal set; }
        public static void ShowMarketplaceDialog(Microsoft.Xna.Framework.PlayerIndex playerIndex) { }
    }
}

