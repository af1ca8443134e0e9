// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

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
    public static class CMath
    {
        public const float Pi = 3.14159265358979f;
        public static int Clamp(int value, int min, int max) => default;
        public static float Clamp(float value, float min, float max) => default;
        public static int Max(int a, int b) => default;
        public static float Max(float a, float b) => default;
        public static float Sin(float radians) => default;
        public static int Round(float value) => default;
        public static float Lerp(float from, float to, float amount) => default;
        public static int GetRandomInt(int maxExclusive) => default;
    }

    public static class CStringHelper
    {
        public static void CopyNumberDigitsLeftAlign(int number, StringBuilder text, ref int index) { }
        public static void FillString(char c, StringBuilder text, int startIndex) { }
        public static string[] SplitCommaSeparated(string text, bool trim) => default;
    }

    public class CPropertyParser
    {
        private readonly System.Xml.Linq.XElement mElement;

        /// <summary>Properties read from the attributes of a data element (null: none).</summary>
        internal CPropertyParser(System.Xml.Linq.XElement element)
        {
            mElement = element;
        }

        public int GetIntProperty(string name) { return Engine.Persistence.CDataStore.Int(mElement, name); }
        public float GetFloatProperty(string name) { return Engine.Persistence.CDataStore.Float(mElement, name); }
        public bool GetBoolProperty(string name) { return Engine.Persistence.CDataStore.Bool(mElement, name); }
        public string GetStringProperty(string name) { return Engine.Persistence.CDataStore.Text(mElement, name); }
        public TVector2 GetVector2Property(string name)
        {
            float[] values = Engine.Persistence.CDataStore.Floats(GetStringProperty(name));
            return values.Length < 2 ? new TVector2() : new TVector2(values[0], values[1]);
        }
        public TVector3 GetVector3Property(string name)
        {
            float[] values = Engine.Persistence.CDataStore.Floats(GetStringProperty(name));
            return values.Length < 3 ? new TVector3() : new TVector3(values[0], values[1], values[2]);
        }
    }

    public class CArray<T>
    {
        public CArray() { }
        public int Size { get; internal set; }
        public T Get(int index) => default;
        public void Clear() { }
        public void RemoveAt(int index) { }
        public void Insert(T item, int index) { }
    }

    public class CDictionary<TKey, TValue>
    {
        public CDictionary() { }
        public void Add(TKey key, TValue value) { }
        public void Replace(TKey key, TValue value) { }
        public bool ContainsKey(TKey key) => default;
        public void Clear() { }
        public CArray<TKey> GetKeys() => default;
        public void BeginEnumeration() { }
        public bool Enumerate(ref TValue value) => default;
    }

    public struct TTime
    {
        public static TTime Zero { get; internal set; }
        public static TTime FromMilliseconds(int milliseconds) => default;
        public static TTime FromSeconds(float seconds) => default;
        public float FloatSeconds { get; internal set; }
        public int IntSeconds { get; internal set; }
        public int Milliseconds { get; internal set; }
        public bool IsPositive { get; internal set; }
        public void GetAsStopWatch(out int minutes, out int seconds, out int milliseconds) { minutes = seconds = milliseconds = 0; }
        public void GetAsStopWatch(StringBuilder text, int startIndex) { }
        public static TTime operator +(TTime a, TTime b) => default;
        public static TTime operator -(TTime a, TTime b) => default;
        public static bool operator <(TTime a, TTime b) => default;
        public static bool operator >(TTime a, TTime b) => default;
        public static bool operator <=(TTime a, TTime b) => default;
        public static bool operator >=(TTime a, TTime b) => default;
    }

    public struct TVector2
    {
        public float X;
        public float Y;
        public TVector2(float x, float y) { }
        public TVector3 ToVector3XZ() => default;
        public Microsoft.Xna.Framework.Vector2 ToXnaVector2() => default;
        public static TVector2 operator -(TVector2 a, TVector2 b) => default;
    }

    public struct TVector3
    {
        public float X;
        public float Y;
        public float Z;
        public TVector3(float x, float y, float z) { }
        public TVector3(TVector3 other) { }
        public static TVector3 UnitZ { get; internal set; }
        public float Length { get; internal set; }
        public TAngle AngleXZ { get; internal set; }
        public void Normalize() { }
        public TVector3 GetNormalized() => default;
        public TVector3 Lerp(TVector3 target, float amount) => default;
        public static TVector3 operator +(TVector3 a, TVector3 b) => default;
        public static TVector3 operator -(TVector3 a, TVector3 b) => default;
        public static TVector3 operator -(TVector3 v) => default;
        public static TVector3 operator *(TVector3 v, float s) => default;
    }

    public struct TMatrix
    {
        public TMatrix(TVector3 translation) { }
        public TVector3 Translation { get; internal set; }
        public Microsoft.Xna.Framework.Matrix XnaMatrix { get; internal set; }
        public static TMatrix CreateWorld(TVector3 position, TVector3 forward) => default;
        public static TMatrix Multiply(ref TMatrix a, ref TMatrix b) => default;
    }

    public struct TAngle
    {
        public TAngle(float degrees) { }
        public TAngle GetInvertedClockwise() => default;
        public static TAngle operator +(TAngle a, TAngle b) => default;
    }

    public struct TAngle3
    {
        public TAngle3(float yawDegrees, float pitchDegrees, float rollDegrees) { }
        public static TAngle3 Zero { get; internal set; }
        public TVector3 LookAtVector { get; internal set; }
    }

    public struct TIntFlags
    {
        public int Value;
        public bool this[int bit] { get { return (Value & (1 << bit)) != 0; } set { Value = value ? Value | (1 << bit) : Value & ~(1 << bit); } }
    }

}
