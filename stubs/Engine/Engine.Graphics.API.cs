// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.Xml.Linq;
using Engine.Persistence;
using Engine.Cameras;

namespace Engine.Graphics.API
{
    /// <summary>The scene: its lights (from the data's `&lt;Light Name= Radius=/&gt;`) and instanced models.</summary>
    public static class SceneManager
    {
        /// <summary>Every light of the scene.</summary>
        internal static readonly List<CLight> Lights = new List<CLight>();

        internal static void Reset() { Lights.Clear(); }

        public static ILight GetLight(string name)
        {
            CLight light = Lights.Find(l => l.Name == name);
            return light ?? CreateLight(name, name, new TMatrix(new TVector3()));
        }

        /// <summary>Adds a light made from the data's light named templateName; null when there is none.</summary>
        internal static CLight CreateLight(string templateName, string name, TMatrix transform)
        {
            XElement element = CDataStore.Find("Light", templateName);
            if (element == null)
                return null;
            CLight light = new CLight { Name = name, Radius = CDataStore.Float(element, "Radius"), Transform = transform };
            Lights.Add(light);
            return light;
        }

        public static TColor CalculateLightingAtPoint(TVector3 point, float ambientFactor, float lightFactor)
        {
            float light = 0;
            foreach (CLight l in Lights)
            {
                if (l.Radius > 0)
                    light += System.Math.Max(0, 1 - (l.Transform.Translation - point).Length / l.Radius);
            }
            float c = CMath.Clamp(0.2f * ambientFactor + light * lightFactor, 0, 1);
            return new TColor(c, c, c, 1);
        }

        public static IModelInstanceContainer CreateModelInstanceContainer(string modelName, string textureName, int instanceCount)
        {
            Engine.Instrumentation.CEventLog.Write("model " + modelName + " x" + instanceCount);
            return new CModelInstances { Name = modelName, Transforms = new Microsoft.Xna.Framework.Matrix[instanceCount] };
        }
    }

    /// <summary>Cameras by name: "Free".</summary>
    public static class CameraManager
    {
        private static readonly Dictionary<string, object> mCameras = new Dictionary<string, object>();

        internal static void Reset()
        {
            mCameras.Clear();
            mCameras["Free"] = new CFreeCamera();
        }

        public static T GetCamera<T>(string name) where T : class
        {
            if (mCameras.Count == 0)
                Reset();
            return mCameras.TryGetValue(name, out object camera) ? camera as T : null;
        }
    }
}
