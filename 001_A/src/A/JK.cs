/*
 * Reads one block from the start of the data through RsaKeyParameters.ReadBlock and keeps it; QW
 * returns that array.
 */
namespace A
{
	internal class JK
	{
		private readonly byte[] payload;

		private JK(byte[] payload)
		{
			this.payload = payload;
		}

		internal static JK RW(byte[] data)
		{
			int offset = 0;
			return new JK(RsaKeyParameters.ReadBlock(data, ref offset));
		}

		internal byte[] QW()
		{
			return this.payload;
		}
	}
}
