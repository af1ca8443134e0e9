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

namespace Engine.Audio.API
{
    public static class SoundPlayer
    {
        public static void PlaySound(string name) { }
        public static void PlaySound(string name, float pan) { }
        public static void PlaySound3D(string name, TVector3 position) { }
        public static CSource CreateSoundSource(string name) => default;
    }

    public static class MusicPlayer
    {
        public static void FadeIn(TTime duration) { }
        public static void FadeOut(TTime duration, bool stopWhenFaded) { }
    }

}
