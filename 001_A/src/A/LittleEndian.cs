/*
 * Reads little-endian integers of 2, 4 or 8 bytes from a byte array at a given offset, regardless
 * of the machine's byte order. Every public reader goes through ReadValue and narrows its result
 * by cast.
 */
namespace A
{
    internal class LittleEndian
    {
        public LittleEndian()
        {
        }

        private static long ReadValue(byte[] data, int offset, int size)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException(GX.J(6088));
            }
            // Requires size bytes from offset, checked before any read so a short array throws
            // here.
            if (offset < 0 || offset > data.Length - size)
            {
                throw new System.ArgumentOutOfRangeException(GX.J(6364));
            }
            long result = 0;
            for (int i = 0; i < size; i++)
            {
                // Bytes are taken from the highest address down, shifting earlier ones left; [34
                // 12] at offset 0 gives 0x12, then 0x1234. Narrowing casts keep the low bits, so
                // ToInt16 of [FF FF] is -1 while ToUInt16 gives 65535.
                result = result << 8 | data[offset + size - 1 - i];
            }
            return result;
        }

        public static int ToInt32(byte[] data, int offset)
        {
            return (int)LittleEndian.ReadValue(data, offset, 4);
        }

        public static short ToInt16(byte[] data, int offset)
        {
            return (short)LittleEndian.ReadValue(data, offset, 2);
        }

        public static long ToInt64(byte[] data, int offset)
        {
            return LittleEndian.ReadValue(data, offset, 8);
        }

        internal static ushort ToUInt16(byte[] data, int offset)
        {
            return (ushort)LittleEndian.ReadValue(data, offset, 2);
        }

        internal static uint ToUInt32(byte[] data, int offset)
        {
            return (uint)LittleEndian.ReadValue(data, offset, 4);
        }
    }
}
