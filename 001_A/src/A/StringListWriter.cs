/*
 * Encodes a sequence of strings, nulls and empty strings into UTF-8 bytes that
 * PropertyStore.ParseList splits again. Every item ends with Separator, and separators inside
 * values are escaped first. ToArray fixes the result on its first call.
 */
using System;
using System.IO;
using System.Text;

namespace A
{
    internal class StringListWriter
    {
        internal MemoryStream output;
        internal byte[] data;

        internal byte[] buffer = new byte[200];

        internal StringListWriter()
        {
            this.output = new MemoryStream();
        }

        static byte[] SeparatorBytes = Encoding.UTF8.GetBytes(Utilities.Separator);
        static byte[] EmptyMarkerBytes = Encoding.UTF8.GetBytes(GX.J(6356));

        internal void Write(string value)
        {
            // Null becomes a bare separator and an empty string becomes the GX.J(6356) marker, so
            // ParseList can tell them apart. A real one-character GX.J(6356) value is written as
            // GX.J(6359).
            if (value == null)
            {
                this.output.Write(SeparatorBytes, 0, SeparatorBytes.Length);
                return;
            }
            if (value.Length == 0)
            {
                this.output.Write(EmptyMarkerBytes, 0, EmptyMarkerBytes.Length);
                this.output.Write(SeparatorBytes, 0, SeparatorBytes.Length);
                return;
            }
            if (value.Length == 1)
            {
                if (value == GX.J(6356))
                {
                    value = GX.J(6359);
                }
            }
            value = Utilities.Escape(value);
            int byteCount = Encoding.UTF8.GetByteCount(value);
            // The buffer grows to at least double its size; a 300-byte value against the initial
            // 200 gives max(300, 400) = 400.
            if (byteCount > this.buffer.Length)
            {
                this.buffer = new byte[Math.Max(byteCount, this.buffer.Length * 2)];
            }
            int written = Encoding.UTF8.GetBytes(value, 0, value.Length, this.buffer, 0);
            this.output.Write(this.buffer, 0, written);
            this.output.Write(SeparatorBytes, 0, SeparatorBytes.Length);
        }

        internal byte[] ToArray()
        {
            // Once computed, the array is cached and later Writes are not reflected, so call this
            // after the last Write. With nothing written, it returns null.
            if (this.data != null)
            {
                return this.data;
            }
            if (this.output.Position == 0)
            {
                return null;
            }
            this.data = this.output.ToArray();
            return this.data;
        }

        internal void SetData(byte[] data)
        {
            this.data = data;
        }
    }
}
