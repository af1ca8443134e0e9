/*
 * Wraps another stream and flips every bit of the bytes passing through it. Read inverts what the
 * inner stream delivered, Write sends an inverted copy, and every other member forwards unchanged
 * to the inner stream. Inversion is its own inverse, so data written through one wrapper reads
 * back as the original through another.
 */
namespace A
{
    internal class InvertingStream : System.IO.Stream
    {
        private System.IO.Stream inner;

        internal InvertingStream(System.IO.Stream inner)
        {
            this.inner = inner;
        }

        public override bool CanRead
        {
            get
            {
                return this.inner.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return this.inner.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return this.inner.CanWrite;
            }
        }

        public override void Flush()
        {
            this.inner.Flush();
        }

        public override long Length
        {
            get
            {
                return this.inner.Length;
            }
        }

        public override long Position
        {
            get
            {
                return this.inner.Position;
            }
            set
            {
                this.inner.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = this.inner.Read(buffer, offset, count);
            // Only the bytes actually read are inverted; buffer positions from offset + read
            // onward keep whatever the caller had there.
            for (int i = 0; i < read; i++)
            {
                buffer[offset + i] = (byte)~buffer[offset + i];
            }
            return read;
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return this.inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            this.inner.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // A copy is inverted so the caller's buffer stays unchanged; the copy starts at index
            // 0, hence offset 0 in the inner Write.
            byte[] inverted = new byte[count];
            for (int i = 0; i < count; i++)
            {
                inverted[i] = (byte)~buffer[offset + i];
            }
            this.inner.Write(inverted, 0, count);
        }
    }
}
