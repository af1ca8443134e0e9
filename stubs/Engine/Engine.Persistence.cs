// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Engine.Persistence
{
    /// <summary>
    /// The stand-in's data loader: the game's data file (Content/NAME.xml) and the other content
    /// files, with backslashes in asset names mapped to folders under Content/.
    /// </summary>
    internal static class CDataStore
    {
        /// <summary>Root element of the loaded data file.</summary>
        public static XElement Root { get; private set; }

        /// <summary>Folder of the content files (beside the program, else the working directory).</summary>
        public static string ContentFolder
        {
            get
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Content");
                return Directory.Exists(folder) ? folder : Path.Combine(Directory.GetCurrentDirectory(), "Content");
            }
        }

        /// <summary>Path of an asset: "animations\\FireAnims" is Content/animations/FireAnims.xml.</summary>
        public static string GetPath(string assetName)
        {
            string path = Path.Combine(ContentFolder, assetName.Replace('\\', Path.DirectorySeparatorChar));
            return Path.HasExtension(path) ? path : path + ".xml";
        }

        /// <summary>Loads a content XML file and checks its root element's name.</summary>
        public static XElement LoadFile(string assetName, string rootName)
        {
            XElement root = XDocument.Load(GetPath(assetName)).Root;
            if (rootName != null && root.Name.LocalName != rootName)
                throw new InvalidDataException(assetName + ": root element is not " + rootName);
            return root;
        }

        /// <summary>Loads the game's data file.</summary>
        public static void Load(string fileName, string rootName)
        {
            Root = LoadFile(fileName, rootName);
        }

        /// <summary>The elements of one kind (Layer, Level, Weapon, ...) of the data file.</summary>
        public static IEnumerable<XElement> Elements(string kind)
        {
            return Root == null ? Enumerable.Empty<XElement>() : Root.Elements(kind);
        }

        /// <summary>The element of one kind with the given Name attribute, or null.</summary>
        public static XElement Find(string kind, string name)
        {
            return Elements(kind).FirstOrDefault(e => (string)e.Attribute("Name") == name);
        }

        public static string Text(XElement e, string attribute, string missing = null)
        {
            return (string)e?.Attribute(attribute) ?? missing;
        }

        public static int Int(XElement e, string attribute, int missing = 0)
        {
            string text = Text(e, attribute);
            return text == null ? missing : int.Parse(text, CultureInfo.InvariantCulture);
        }

        public static float Float(XElement e, string attribute, float missing = 0)
        {
            string text = Text(e, attribute);
            return text == null ? missing : float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static bool Bool(XElement e, string attribute, bool missing = false)
        {
            string text = Text(e, attribute);
            return text == null ? missing : bool.Parse(text);
        }

        /// <summary>A comma-separated list of floats ("1, 2, 3").</summary>
        public static float[] Floats(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return new float[0];
            return text.Split(',').Select(t => float.Parse(t.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>The custom properties of a definition: the attributes of its Properties child.</summary>
        public static CPropertyParser Properties(XElement e)
        {
            return new CPropertyParser(e?.Element("Properties"));
        }
    }
}
