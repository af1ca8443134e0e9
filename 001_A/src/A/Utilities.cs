/*
 * Shared helpers for the licensing code: alphabets and separator strings, base32 and hex encoding,
 * URL query building, string splitting and grouping, and small byte-array tools. Escape and
 * Unescape pair with StringListWriter and PropertyStore.ParseList. ToBase32, FromBase32 and Group
 * form and read the grouped base32 keys built in LicenseCrypto. ComputeId turns LicenseCrypto's
 * hash into a formatted Guid string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.RegularExpressions;

namespace A
{
    internal class Utilities
    {
        /// <summary>
        /// Alphabet for FilterChars and for the index checks in LicenseCrypto.VerifyKey.
        /// </summary>
        internal static readonly string Base64Chars = GX.J(6488);

        /// <summary>
        /// A character's index here is its 5-bit value in ToBase32 and FromBase32.
        /// </summary>
        internal static string Base32Chars = GX.J(6620);

        /// <summary>
        /// Ends every StringListWriter item; Escape replaces it inside values with
        /// EscapedSeparator, and Unescape reverses that.
        /// </summary>
        internal static string Separator = GX.J(6685);

        internal static string EscapedSeparator = GX.J(6688);

        internal const string ExceptionPrefix = "##exception:";

        internal const char SeparatorChar = '`';

        internal const char EscapeChar = '~';

        internal const string ExclamationMark = "!";

        internal const string EscapedExclamationMark = "~!";

        public Utilities()
        {
        }

        /// <summary>
        /// Without the separator, the whole text goes to first when mode is OW.J and to second
        /// otherwise. With it, text splits at the first occurrence only, so a=b=c on '=' gives a
        /// and b=c.
        /// </summary>
        internal static void SplitPair(string text, char separator, out string first, out string second, OW mode)
        {
            if (mode == OW.J)
            {
                first = text;
                second = null;
            }
            else
            {
                first = null;
                second = text;
            }
            if (text != null)
            {
                int index = text.IndexOf(separator);
                if (index >= 0)
                {
                    first = text.Substring(0, index);
                    second = text.Substring(index + 1);
                }
            }
        }

        internal static string WildcardToRegex(string pattern)
        {
            StringBuilder builder = new StringBuilder(pattern.Length + 8);
            builder.Append(GX.J(6385));
            int i = 0;
            // '*' and '?' become the GX.J(6388) and GX.J(6393) fragments, a backslash makes the
            // next character literal (a lone trailing backslash is dropped), and every other
            // character is regex-escaped. The result is wrapped in GX.J(6385) and GX.J(6396).
            for (; i < pattern.Length; i++)
            {
                switch (pattern[i])
                {
                    case '*':
                        builder.Append(GX.J(6388));
                        break;
                    case '?':
                        builder.Append(GX.J(6393));
                        break;
                    case '\\':
                        if (i < pattern.Length - 1)
                        {
                            builder.Append(Regex.Escape(pattern[++i].ToString()));
                        }
                        break;
                    default:
                        builder.Append(Regex.Escape(pattern[i].ToString()));
                        break;
                }
            }
            builder.Append(GX.J(6396));
            return builder.ToString();
        }

        internal const char PadChar = 'Z';

        internal const string PadString = "Z";

        internal static bool IsNullOrEmpty(string text)
        {
            if (text != null)
            {
                return text.Length == 0;
            }
            return true;
        }

        internal static byte[] CloneBytes(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            byte[] copy = new byte[data.Length];
            data.CopyTo(copy, 0);
            return copy;
        }

        /// <summary>
        /// Null counts as all zero, as does an empty array.
        /// </summary>
        internal static bool IsAllZero(byte[] data)
        {
            if (data == null)
            {
                return true;
            }
            foreach (byte value in data)
            {
                if (value != 0)
                {
                    return false;
                }
            }
            return true;
        }

        internal static byte[] TrimTrailingZeros(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            // Scans back to the last nonzero byte, so [1 0 2 0 0] gives [1 0 2]; an all-zero or
            // empty array gives null rather than an empty one.
            int i = data.Length - 1;
            for (; i >= 0; i--)
            {
                if (data[i] != 0)
                {
                    break;
                }
            }
            if (i == -1)
            {
                return null;
            }
            byte[] result = new byte[i + 1];
            for (i = 0; i < result.Length; i++)
            {
                result[i] = data[i];
            }
            return result;
        }

        internal static GW ReadFlags(byte[] data)
        {
            uint value = 0;
            // Packs up to four bytes little-endian, then clears bit 31. [FF FF FF FF] gives
            // 0x7FFFFFFF, and a two-byte [01 02] gives 0x0201.
            for (int i = 0; i < 4 && i < data.Length; i++)
            {
                value |= ((uint)data[i] << 8 * i);
            }
            value &= 2147483647;
            return (GW)value;
        }

        internal static void Trace(string message)
        {
        }

        internal static bool IsNullOrEmpty(Array array)
        {
            if (array != null)
            {
                return array.Length == 0;
            }
            return true;
        }

        internal static string ComputeId(string text)
        {
            return ComputeId(text, false);
        }

        internal static string ComputeId(string text, bool reverse)
        {
            try
            {
                if (text == null)
                {
                    return string.Empty;
                }
                // Null text gives an empty string, but empty text gives null, because ComputeHash
                // returns null for it.
                byte[] hash = LicenseCrypto.ComputeHash(text, 32771u);
                if (IsNullOrEmpty(hash))
                {
                    return null;
                }
                if (reverse)
                {
                    Array.Reverse(hash);
                }
                // The 16 hash bytes become a Guid formatted with GX.J(6399). Each GX.J(6402) is
                // then preceded by the digit hash[0] % 9, taken after any reversal. Any exception
                // gives an empty string.
                Guid id = new Guid(hash);
                return id.ToString(GX.J(6399)).Replace(GX.J(6402), ((hash[0] % 9)).ToString() + GX.J(6402));
            }
            catch
            {
            }
            return string.Empty;
        }

        internal static string BuildQuery(string[] names, string[] values)
        {
            string result = string.Empty;
            StringBuilder builder = new StringBuilder();
            try
            {
                // Pairs names[i] with values[i], skips empty names, URL-encodes values and joins
                // pairs with GX.J(6405). Any exception inside the loop makes the whole result
                // empty.
                for (int i = 0; i < names.Length; i++)
                {
                    if (!IsNullOrEmpty(names[i]))
                    {
                        if (builder.Length > 0)
                        {
                            builder.Append(GX.J(6405));
                        }
                        builder.Append(names[i]);
                        builder.Append(GX.J(6408));
                        builder.Append(UrlEncode(values[i]));
                    }
                }
                result = builder.ToString();
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

        internal static string AppendSegment(string path, string segment)
        {
            string result = path;
            // Adds the GX.J(6411) joiner only when the path does not already end with it, so the
            // joiner is never doubled.
            if (result.EndsWith(GX.J(6411)))
            {
                result += segment;
            }
            else
            {
                result += GX.J(6411) + segment;
            }
            return result;
        }

        internal static string FilterChars(string text)
        {
            if (text == null || text.Length == 0)
            {
                return text;
            }
            StringBuilder builder = new StringBuilder(text.Length);
            string source = text;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                // Keeps only characters present in Base64Chars, in their original order.
                if (Base64Chars.IndexOf(c) != -1)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        internal static byte[] FromBase32(string text)
        {
            if (text == null || text.Length == 0)
            {
                return null;
            }
            try
            {
                // The group separator from Group and one other string are removed before decoding.
                text = text.Replace(GX.J(2453), string.Empty);
                text = text.Replace(GX.J(5527), string.Empty);
                uint bits = 0;
                int bitCount = 0;
                // Five bits per character, rounded down: 8 characters fill 5 bytes, and partial
                // bits left at the end are dropped.
                byte[] result = new byte[(text.Length * 5) / 8];
                int index = 0;
                string source = text;
                for (int i = 0; i < source.Length; i++)
                {
                    char c = source[i];
                    int value = Utilities.Base32Chars.IndexOf(c);
                    // An unknown character throws, and the catch below turns it into null, so
                    // callers get null rather than an exception.
                    if (value == -1)
                    {
                        throw new ArgumentException(GX.J(6414));
                    }
                    // Bits are packed least significant first, the order in which ToBase32 emits
                    // them.
                    bits |= ((uint)(value) << bitCount);
                    bitCount += 5;
                    if (bitCount >= 8)
                    {
                        bitCount -= 8;
                        result[index++] = (byte)(bits & 255);
                        bits >>= 8;
                    }
                }
                return result;
            }
            catch
            {
            }
            return null;
        }

        internal static void Invert(byte[] data)
        {
            // Flips every bit in place, so running it twice restores the data; InvertBytes does
            // the same.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)~data[i];
            }
        }

        [ComVisible(false)]
        internal static string[] SplitBy(string text, string[] separators)
        {
            if (separators == null || separators.Length == 0)
            {
                // Without separators, String.Split(null) splits on whitespace.
                return text.Split(null);
            }
            // The match arrays are sized to the text length, which caps how many matches
            // FindSeparators records.
            int[] positions = new int[text.Length];
            int[] lengths = new int[text.Length];
            int count = FindSeparators(text, separators, ref positions, ref lengths);
            if (count == 0)
            {
                return new string[] { text };
            }
            return SplitAt(text, positions, lengths, count, int.MaxValue);
        }

        internal static int FindSeparators(string text, string[] separators, ref int[] positions, ref int[] lengths)
        {
            // At each position, the first separator in array order that matches wins, and scanning
            // resumes after it, so matches never overlap. With {"-", "--"}, the text a--b matches
            // - twice. Null or empty separators are ignored.
            int count = 0, max = positions.Length, i = 0;
            while (i < text.Length && count < max)
            {
                for (int j = 0; j < separators.Length; j++)
                {
                    string separator = separators[j];
                    if (!IsNullOrEmpty(separator))
                    {
                        int length = separator.Length;
                        if (text[i] == separator[0])
                        {
                            if (length <= text.Length - i)
                            {
                                if (length == 1 || string.CompareOrdinal(text, i, separator, 0, length) == 0)
                                {
                                    positions[count] = i;
                                    lengths[count] = length;
                                    count++;
                                    i += length - 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                i++;
            }
            return count;
        }

        internal static string[] SplitAt(string text, int[] positions, int[] lengths, int count, int limit)
        {
            int start = 0, index = 0;
            // limit counts pieces, so at most limit - 1 separators are used, and the text past the
            // last one used becomes the final piece.
            limit--;
            int parts = (count < limit) ? count : limit;
            string[] result = new string[parts + 1];
            for (int i = 0; i < parts && start < text.Length; i++)
            {
                result[index++] = text.Substring(start, positions[i] - start);
                int position = positions[i];
                int length;
                if (lengths != null)
                {
                    length = lengths[i];
                }
                else
                {
                    length = 1;
                }
                start = position + length;
            }
            if (start < text.Length && parts >= 0)
            {
                result[index] = text.Substring(start);
            }
            else
            {
                // Text ending in a separator gets an empty final piece: a,b, split on , gives a, b
                // and the empty string.
                if (index == parts)
                {
                    result[index] = string.Empty;
                }
            }
            return result;
        }

        internal static string ToBase32(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }
            string result = string.Empty;
            uint high = 0, index = 0;
            int bitOffset = 0;
            for (int position = 0; position < data.Length; )
            {
                // Takes 5 bits from bitOffset in the current byte. When bitOffset is above 3,
                // fewer than 5 remain, so the low bits of the next byte fill the top, with zero
                // past the end. One byte gives two characters, and five bytes give eight.
                int low = data[position] >> bitOffset & 31;
                high = 0;
                if (bitOffset - 3 > 0)
                {
                    int next;
                    if (position != data.Length - 1)
                    {
                        next = data[position + 1];
                    }
                    else
                    {
                        next = 0;
                    }
                    high = (uint)next;
                    high &= (1u << (bitOffset - 3)) - 1;
                    high <<= (int)(8 - bitOffset);
                }
                index = (uint)low + high;
                result += Base32Chars[(int)index];
                bitOffset += 5;
                if (bitOffset >= 8)
                {
                    position++;
                    bitOffset -= 8;
                }
            }
            return result;
        }

        internal static string UrlEncode(string text)
        {
            if (text == null)
            {
                return null;
            }
            return UrlEncode(text, Encoding.UTF8);
        }

        internal static string UrlEncode(string text, Encoding encoding)
        {
            if (text == null)
            {
                return null;
            }
            byte[] bytes = UrlEncodeToBytes(text, encoding);
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        internal static byte[] UrlEncodeToBytes(string text, Encoding encoding)
        {
            if (text == null)
            {
                return null;
            }
            byte[] bytes = encoding.GetBytes(text);
            return UrlEncodeBytes(bytes, 0, bytes.Length, false);
        }

        private static byte[] UrlEncodeBytes(byte[] data, int offset, int count, bool alwaysCreateNewArray)
        {
            int spaces = 0;
            int unsafeChars = 0;
            for (int i = 0; i < count; i++)
            {
                char c = (char)data[offset + i];
                if (c == ' ')
                {
                    spaces++;
                }
                else if (!IsSafeUrlChar(c))
                {
                    unsafeChars++;
                }
            }
            // With nothing to encode, the input array itself is returned, not a copy.
            if (!alwaysCreateNewArray && spaces == 0 && unsafeChars == 0)
            {
                return data;
            }
            // Spaces become a single '+', so only other unsafe bytes need two extra; a b& gives
            // a+b%26. Bytes of 128 and above are unsafe, so UTF-8 é becomes %c3%a9.
            byte[] result = new byte[count + unsafeChars * 2];
            int position = 0;
            for (int i = 0; i < count; i++)
            {
                byte value = data[offset + i];
                char c = (char)value;
                if (IsSafeUrlChar(c))
                {
                    result[position++] = value;
                }
                else
                {
                    if (c == ' ')
                    {
                        result[position++] = 43;
                    }
                    else
                    {
                        result[position++] = 37;
                        result[position++] = (byte)ToHexDigit((int)((value >> 4) & 15));
                        result[position++] = (byte)ToHexDigit((int)(value & 15));
                    }
                }
            }
            return result;
        }

        internal static char ToHexDigit(int value)
        {
            // Lowercase: values 10 to 15 map to a to f.
            if (value <= 9)
            {
                return (char)((int)value + 48);
            }
            return (char)((int)value - 10 + 97);
        }

        internal static bool IsSafeUrlChar(char c)
        {
            // ASCII letters and digits, plus ! ' ( ) * - . _, are left as they are; space returns
            // false and UrlEncodeBytes handles it.
            if ((((c >= 97) && (c <= 122)) || ((c >= 65) && (c <= 90))) || ((c >= 48) && (c <= 57)))
            {
                return true;
            }
            switch (c)
            {
                case '!':
                case '\'':
                case '(':
                case ')':
                case '*':
                case '-':
                case '.':
                case '_':
                    return true;
            }
            return false;
        }

        internal static string ToHex(byte[] data)
        {
            if (data != null)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // Each byte is formatted with GX.J(6483); null data gives an empty string.
                    builder.Append(data[i].ToString(GX.J(6483)));
                }
                return builder.ToString();
            }
            return string.Empty;
        }

        internal static byte[] FromHex(string text)
        {
            // Two characters per byte; an odd last character is ignored, and non-hex text makes
            // byte.Parse throw.
            byte[] result = new byte[text.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return result;
        }

        internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            try
            {
                // Any index out of range is caught and reported as false, so a short array
                // compares unequal instead of throwing.
                for (int i = 0; i < count; i++)
                {
                    if (first[firstOffset + i] != second[secondOffset + i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        internal static byte[] Concat(byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts)
            {
                length += part.Length;
            }
            byte[] result = new byte[length];
            int offset = 0;
            foreach (byte[] part in parts)
            {
                part.CopyTo(result, offset);
                offset += part.Length;
            }
            return result;
        }

        internal static byte[] TakeEvenBytes(byte[] data)
        {
            // Keeps bytes at even indexes, half the length rounded down: for 5 bytes, indexes 0
            // and 2 are kept and 4 is dropped.
            byte[] result = new byte[data.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = data[i * 2];
            }
            return result;
        }

        internal static string Group(string text, string separator, int groupSize, bool pad)
        {
            int i = 0;
            string result = string.Empty;
            // Chunks of groupSize are joined by separator, and pad fills the last chunk with
            // PadChar, so ABCDEFG in fives with - gives ABCDE-FGZZZ.
            for (; i < text.Length; i += groupSize)
            {
                result += text.Substring(i, Math.Min(groupSize, text.Length - i)) + separator;
            }
            if (result.EndsWith(separator))
            {
                result = result.Substring(0, result.Length - separator.Length);
            }
            if (pad && text.Length % groupSize > 0)
            {
                string padding = new string('Z', groupSize - (text.Length % groupSize));
                result = result + padding;
            }
            return result;
        }

        internal static void SplitBytes(byte[] data, out byte[] first, out byte[] second, int firstLength)
        {
            // firstLength must not exceed data.Length; the rest becomes second, which may be
            // empty.
            first = new byte[firstLength];
            Array.Copy(data, 0, first, 0, firstLength);
            second = new byte[data.Length - firstLength];
            Array.Copy(data, firstLength, second, 0, second.Length);
        }

        internal static string Escape(string text)
        {
            // Every occurrence of Separator is replaced; Unescape reverses this for
            // PropertyStore.ParseList.
            if (text.IndexOf(Separator) != -1)
            {
                return text.Replace(Separator, EscapedSeparator);
            }
            return text;
        }

        internal static string Unescape(string text)
        {
            return text.Replace(EscapedSeparator, Separator);
        }

        internal static void InvertBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)~data[i];
            }
        }
    }
}
