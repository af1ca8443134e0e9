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
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Graphics.API
{
    public static class SceneManager
    {
        public static ILight GetLight(string name) => default;
        public static TColor CalculateLightingAtPoint(TVector3 point, float ambientFactor, float lightFactor) => default;
        public static IModelInstanceContainer CreateModelInstanceContainer(string modelName, string textureName, int instanceCount) => default;
    }

    public static class CameraManager
    {
        public static T GetCamera<T>(string name) where T : class => default;
    }

}
