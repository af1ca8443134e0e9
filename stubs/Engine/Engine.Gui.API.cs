// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.Linq;

using Engine.Instrumentation;

namespace Engine.Gui.API
{
    /// <summary>Every layer of the data, created once; the open ones bottom to top.</summary>
    public static class LayerManager
    {
        private static readonly Dictionary<string, CLayer> mLayers = new Dictionary<string, CLayer>();

        /// <summary>The open layers, bottom to top.</summary>
        internal static readonly List<CLayer> Open = new List<CLayer>();

        /// <summary>Closes the open layers top to bottom, as when every layer closes, then forgets all layers.</summary>
        internal static void Reset()
        {
            while (Open.Count > 0)
                Close(Open[Open.Count - 1], true);
            mLayers.Clear();
        }

        internal static void Add(CLayer layer) => mLayers[layer.Name] = layer;

        /// <summary>The top-most open layer that captures input, or null.</summary>
        internal static CLayer TopInputLayer => Open.LastOrDefault(l => l.CaptureInput);

        /// <summary>Update of every open layer, bottom to top.</summary>
        internal static void Update(TTime elapsed)
        {
            foreach (CLayer layer in Open.ToList())
            {
                if (layer.IsOpen)
                    layer.Update(elapsed);
            }
        }

        public static void OpenLayer(string name, object param = null)
        {
            CLayer layer = GetLayer(name);
            if (layer == null)
                throw new KeyNotFoundException("No layer in the data: " + name);
            if (layer.IsOpen)
                return;
            Open.Add(layer);
            layer.IsOpen = true;
            CEventLog.Write("open " + name);
            layer.OnOpen(param);
        }

        public static void CloseLayer(string name) => Close(GetLayer(name), false);

        private static void Close(CLayer layer, bool closingAllLayers)
        {
            if (layer == null || !layer.IsOpen)
                return;
            Open.Remove(layer);
            layer.IsOpen = false;
            CEventLog.Write("close " + layer.Name);
            layer.OnClose(closingAllLayers);
        }

        public static CLayer GetLayer(string name) => name != null && mLayers.TryGetValue(name, out CLayer layer) ? layer : null;
    }
}
