// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace Engine
{
    /// <summary>Math helpers; owns the one shared random generator of the stand-in.</summary>
    public static class CMath
    {
        public const float Pi = 3.14159265358979f;

        /// <summary>The shared generator (also used by the maze and given to triggers).</summary>
        internal static Random Random = new Random(1);

        /// <summary>Restarts the shared generator, for reproducible runs.</summary>
        internal static void Reset(int seed = 1)
        {
            Random = new Random(seed);
        }

        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Sin(float radians) { return (float)Math.Sin(radians); }
        public static int Round(float value) { return (int)Math.Round(value, MidpointRounding.AwayFromZero); }
        public static float Lerp(float from, float to, float amount) { return from + (to - from) * amount; }
        public static int GetRandomInt(int maxExclusive) { return maxExclusive <= 0 ? 0 : Random.Next(maxExclusive); }
    }

    /// <summary>StringBuilder helpers that edit a label's text in place.</summary>
    public static class CStringHelper
    {
        public static void CopyNumberDigitsLeftAlign(int number, StringBuilder text, ref int index)
        {
            string digits = number.ToString(CultureInfo.InvariantCulture);
            Write(text, index, digits);
            index += digits.Length;
        }

        public static void FillString(char c, StringBuilder text, int startIndex)
        {
            for (int i = startIndex; i < text.Length; i++)
                text[i] = c;
        }

        public static string[] SplitCommaSeparated(string text, bool trim)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];
            string[] parts = text.Split(',');
            for (int i = 0; trim && i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            return parts;
        }

        /// <summary>Overwrites text from index with str, growing it when needed.</summary>
        internal static void Write(StringBuilder text, int index, string str)
        {
            while (text.Length < index + str.Length)
                text.Append(' ');
            for (int i = 0; i < str.Length; i++)
                text[index + i] = str[i];
        }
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

    /// <summary>A growable array.</summary>
    public class CArray<T>
    {
        private readonly List<T> mItems = new List<T>();

        public CArray() { }
        public int Size => mItems.Count;
        public T Get(int index) { return mItems[index]; }
        public void Clear() { mItems.Clear(); }
        public void RemoveAt(int index) { mItems.RemoveAt(index); }
        public void Insert(T item, int index) { mItems.Insert(index, item); }
        internal void Add(T item) { mItems.Add(item); }
        internal List<T> ToList() { return new List<T>(mItems); }
    }

    /// <summary>A hash map with a cursor over its values.</summary>
    public class CDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> mItems = new Dictionary<TKey, TValue>();
        private List<TValue> mCursor = new List<TValue>();
        private int mNext;

        public CDictionary() { }
        public void Add(TKey key, TValue value) { mItems.Add(key, value); }
        public void Replace(TKey key, TValue value) { mItems[key] = value; }
        public bool ContainsKey(TKey key) { return mItems.ContainsKey(key); }
        public void Clear() { mItems.Clear(); }

        public CArray<TKey> GetKeys()
        {
            CArray<TKey> keys = new CArray<TKey>();
            foreach (TKey key in mItems.Keys)
                keys.Add(key);
            return keys;
        }

        public void BeginEnumeration()
        {
            mCursor = new List<TValue>(mItems.Values);
            mNext = 0;
        }

        public bool Enumerate(ref TValue value)
        {
            if (mNext >= mCursor.Count)
                return false;
            value = mCursor[mNext++];
            return true;
        }
    }

    /// <summary>A time span in seconds (default zero).</summary>
    public struct TTime
    {
        private double mSeconds;

        public static TTime Zero => new TTime();
        public static TTime FromMilliseconds(int milliseconds) { return new TTime { mSeconds = milliseconds / 1000.0 }; }
        public static TTime FromSeconds(float seconds) { return new TTime { mSeconds = seconds }; }
        public float FloatSeconds => (float)mSeconds;
        public int IntSeconds => (int)mSeconds;
        public int Milliseconds => (int)(mSeconds * 1000);
        public bool IsPositive => mSeconds > 0;

        public void GetAsStopWatch(out int minutes, out int seconds, out int milliseconds)
        {
            int total = Math.Max(Milliseconds, 0);
            minutes = total / 60000;
            seconds = total / 1000 % 60;
            milliseconds = total % 1000;
        }

        public void GetAsStopWatch(StringBuilder text, int startIndex)
        {
            GetAsStopWatch(out int minutes, out int seconds, out int milliseconds);
            CStringHelper.Write(text, startIndex, minutes + ":" + seconds.ToString("00"));
        }

        public static TTime operator +(TTime a, TTime b) { return new TTime { mSeconds = a.mSeconds + b.mSeconds }; }
        public static TTime operator -(TTime a, TTime b) { return new TTime { mSeconds = a.mSeconds - b.mSeconds }; }
        public static bool operator <(TTime a, TTime b) { return a.mSeconds < b.mSeconds; }
        public static bool operator >(TTime a, TTime b) { return a.mSeconds > b.mSeconds; }
        public static bool operator <=(TTime a, TTime b) { return a.mSeconds <= b.mSeconds; }
        public static bool operator >=(TTime a, TTime b) { return a.mSeconds >= b.mSeconds; }
        public override string ToString() { return FloatSeconds.ToString("0.00", CultureInfo.InvariantCulture) + "s"; }
    }

    public struct TVector2
    {
        public float X;
        public float Y;

        public TVector2(float x, float y) { X = x; Y = y; }
        public TVector3 ToVector3XZ() { return new TVector3(X, 0, Y); }
        public Vector2 ToXnaVector2() { return new Vector2(X, Y); }
        public static TVector2 operator -(TVector2 a, TVector2 b) { return new TVector2(a.X - b.X, a.Y - b.Y); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#})", X, Y); }
    }

    /// <summary>A 3D vector, Y up.</summary>
    public struct TVector3
    {
        public float X;
        public float Y;
        public float Z;

        public TVector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public TVector3(TVector3 other) { X = other.X; Y = other.Y; Z = other.Z; }
        internal TVector3(Vector3 v) { X = v.X; Y = v.Y; Z = v.Z; }
        internal Vector3 Xna => new Vector3(X, Y, Z);
        public static TVector3 UnitZ => new TVector3(0, 0, 1);
        public float Length => (float)Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Heading on the ground plane: 0 along +Z, 90 along +X.</summary>
        public TAngle AngleXZ => new TAngle(MathHelper.ToDegrees((float)Math.Atan2(X, Z)));

        public void Normalize()
        {
            float length = Length;
            if (length > 0)
                this = this * (1 / length);
        }

        public TVector3 GetNormalized()
        {
            TVector3 v = this;
            v.Normalize();
            return v;
        }

        public TVector3 Lerp(TVector3 target, float amount) { return this + (target - this) * amount; }
        public static TVector3 operator +(TVector3 a, TVector3 b) { return new TVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static TVector3 operator -(TVector3 a, TVector3 b) { return new TVector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static TVector3 operator -(TVector3 v) { return new TVector3(-v.X, -v.Y, -v.Z); }
        public static TVector3 operator *(TVector3 v, float s) { return new TVector3(v.X * s, v.Y * s, v.Z * s); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", X, Y, Z); }
    }

    /// <summary>A world transform over the XNA matrix (row vectors: local, then parent).</summary>
    public struct TMatrix
    {
        private Matrix mMatrix;

        public TMatrix(TVector3 translation) { mMatrix = Matrix.CreateTranslation(translation.Xna); }
        internal TMatrix(Matrix matrix) { mMatrix = matrix; }
        public TVector3 Translation => new TVector3(mMatrix.Translation);
        public Matrix XnaMatrix => mMatrix;

        /// <summary>The direction the transform faces.</summary>
        internal TVector3 Forward => new TVector3(mMatrix.Forward);

        public static TMatrix CreateWorld(TVector3 position, TVector3 forward)
        {
            if (forward.X == 0 && forward.Z == 0)
                forward = TVector3.UnitZ;
            return new TMatrix(Matrix.CreateWorld(position.Xna, forward.GetNormalized().Xna, Vector3.Up));
        }

        public static TMatrix Multiply(ref TMatrix a, ref TMatrix b) { return new TMatrix(a.mMatrix * b.mMatrix); }
    }

    /// <summary>An angle in degrees.</summary>
    public struct TAngle
    {
        internal float Degrees;

        public TAngle(float degrees) { Degrees = degrees; }
        internal float Radians => MathHelper.ToRadians(Degrees);
        public TAngle GetInvertedClockwise() { return new TAngle(((360 - Degrees) % 360 + 360) % 360); }
        public static TAngle operator +(TAngle a, TAngle b) { return new TAngle(a.Degrees + b.Degrees); }
        public override string ToString() { return Degrees.ToString("0", CultureInfo.InvariantCulture) + "deg"; }
    }

    /// <summary>Yaw (heading; 0 looks along +Z), pitch (up positive) and roll, in degrees.</summary>
    public struct TAngle3
    {
        internal float Yaw;
        internal float Pitch;
        internal float Roll;

        public TAngle3(float yawDegrees, float pitchDegrees, float rollDegrees) { Yaw = yawDegrees; Pitch = pitchDegrees; Roll = rollDegrees; }
        public static TAngle3 Zero => new TAngle3();

        public TVector3 LookAtVector
        {
            get
            {
                float yaw = MathHelper.ToRadians(Yaw), pitch = MathHelper.ToRadians(Pitch);
                return new TVector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }

        internal Matrix Xna => Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(Yaw), MathHelper.ToRadians(Pitch), MathHelper.ToRadians(Roll));
    }

    /// <summary>Bit flags over an int.</summary>
    public struct TIntFlags
    {
        internal int Value;
        public bool this[int bit] { get { return (Value & (1 << bit)) != 0; } set { Value = value ? Value | (1 << bit) : Value & ~(1 << bit); } }
    }
}
