/*
 * A private RSA key in CRT form. The base class stores the private exponent as Exponent, and this
 * class adds the public exponent, p, q, dP, dQ and qInv. ToFullBytes and ToShortBytes write a
 * 3-byte header followed by length-prefixed blocks, and header byte 0 decides which FromBytes
 * RsaEngine uses to read the result. FromCryptoApiBlob builds the same key from a fixed-layout
 * binary blob and wraps any parse failure in LicensingException.
 */
using System;

namespace A
{
	internal class RsaPrivateCrtKeyParameters : RsaKeyParameters
	{
		private readonly J publicExponent;

		private readonly J p;

		private readonly J q;

		private readonly J dP;

		private readonly J dQ;

		private readonly J qInv;

		internal J PublicExponent
		{
			get
			{
				return this.publicExponent;
			}
		}

		internal J P
		{
			get
			{
				return this.p;
			}
		}

		internal J Q
		{
			get
			{
				return this.q;
			}
		}

		internal J DP
		{
			get
			{
				return this.dP;
			}
		}

		internal J DQ
		{
			get
			{
				return this.dQ;
			}
		}

		internal J QInv
		{
			get
			{
				return this.qInv;
			}
		}

		/// <summary>
		/// isPrivate is true, and the base Exponent holds the private exponent; the public exponent
		/// lives only in this class.
		/// </summary>
		internal RsaPrivateCrtKeyParameters(J modulus, J publicExponent, J privateExponent, J p, J q, J dP, J dQ, J qInv) : base(true, modulus, privateExponent)
		{
			this.publicExponent = publicExponent;
			this.p = p;
			this.q = q;
			this.dP = dP;
			this.dQ = dQ;
			this.qInv = qInv;
		}

		internal byte[] ToFullBytes()
		{
			byte[] modulusBytes = this.modulus.HM();
			byte[] exponentBytes = this.exponent.HM();
			byte[] publicExponentBytes = this.publicExponent.HM();
			byte[] pBytes = this.p.HM();
			byte[] qBytes = this.q.HM();
			byte[] dPBytes = this.dP.HM();
			byte[] dQBytes = this.dQ.HM();
			byte[] qInvBytes = this.qInv.HM();
			// The overhead is 19 bytes: 3 header bytes plus a 2-byte length for each of the 8
			// blocks. Blocks of 128, 128, 3 and five times 64 bytes give 19 + 579 = 598.
			byte[] result = new byte[19 + modulusBytes.Length + exponentBytes.Length + publicExponentBytes.Length + pBytes.Length + qBytes.Length + dPBytes.Length + dQBytes.Length + qInvBytes.Length];
			result[0] = 1;
			// Bytes 1 and 2 hold q's XK value as a 16-bit number; both FromBytes methods skip them
			// by starting at offset 3.
			BitConverter.GetBytes((short)this.q.XK).CopyTo(result, 1);
			int offset = 3;
			// The block order must match FromBytes: modulus, private exponent, public exponent, p,
			// q, dP, dQ, qInv.
			offset = RsaKeyParameters.WriteBlock(modulusBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(exponentBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(publicExponentBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(pBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(qBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(dPBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(dQBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(qInvBytes, result, offset);
			return result;
		}

		/// <summary>
		/// Writes only the modulus and the public exponent under header byte 0, so RsaEngine reads
		/// the result back as a public key through RsaKeyParameters.FromBytes.
		/// </summary>
		internal byte[] ToShortBytes()
		{
			byte[] modulusBytes = this.modulus.HM();
			byte[] exponentBytes = this.publicExponent.HM();
			// The overhead is 7 bytes: 3 header bytes plus two 2-byte lengths. A 128-byte modulus
			// and a 3-byte exponent give 138 bytes.
			byte[] result = new byte[7 + modulusBytes.Length + exponentBytes.Length];
			result[0] = 0;
			BitConverter.GetBytes((short)this.q.XK).CopyTo(result, 1);
			int offset = 3;
			offset = RsaKeyParameters.WriteBlock(modulusBytes, result, offset);
			offset = RsaKeyParameters.WriteBlock(exponentBytes, result, offset);
			return result;
		}

		internal static RsaPrivateCrtKeyParameters FromBytes(byte[] data)
		{
			int offset = 3;
			byte[] modulusBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			// The second block is the private exponent, which the constructor takes third, after
			// the public exponent.
			byte[] privateExponentBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] publicExponentBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] pBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] qBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] dPBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] dQBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] qInvBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			return new RsaPrivateCrtKeyParameters(new J(1, modulusBytes), new J(1, publicExponentBytes), new J(1, privateExponentBytes), new J(1, pBytes), new J(1, qBytes), new J(1, dPBytes), new J(1, dQBytes), new J(1, qInvBytes));
		}

		private static int ReadInt32(byte[] data, int offset)
		{
			// The value is read little-endian with data[offset] as the low byte; a top byte of
			// 0x80 or more yields a negative int.
			return (int)data[offset + 3] << 24 | (int)data[offset + 2] << 16 | (int)data[offset + 1] << 8 | (int)data[offset];
		}

		private static uint ReadUInt32(byte[] data, int offset)
		{
			return (uint)((ulong)data[offset + 3] << 24 | (ulong)((ulong)data[offset + 2] << 16) | (ulong)((ulong)data[offset + 1] << 8) | (ulong)data[offset]);
		}

		private static byte[] TrimLeadingZeros(byte[] data)
		{
			// Returns a copy from the first non-zero byte on; for example, {0, 0, 5, 7} gives {5,
			// 7}. An empty or all-zero array returns null.
			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] != 0)
				{
					byte[] array = new byte[data.Length - i];
					Buffer.BlockCopy(data, i, array, 0, array.Length);
					return array;
				}
			}
			return null;
		}

		internal static RsaPrivateCrtKeyParameters FromCryptoApiBlob(byte[] blob, int offset)
		{
			if (blob == null)
			{
				throw new ArgumentNullException(GX.J(7470));
			}
			// Only the start offset is range-checked here; reads past the end inside the try
			// surface as LicensingException.
			if (offset >= blob.Length)
			{
				throw new ArgumentException(GX.J(7479));
			}
			RsaPrivateCrtKeyParameters result;
			try
			{
				// The first four bytes and the 32-bit value at offset+8 must match fixed values.
				// The LicensingException thrown here is caught below and rewrapped as the inner
				// exception.
				if (blob[offset] != 7 || blob[offset + 1] != 2 || blob[offset + 2] != 0 || blob[offset + 3] != 0 || RsaPrivateCrtKeyParameters.ReadUInt32(blob, offset + 8) != 843141970u)
				{
					throw new LicensingException(GX.J(7516));
				}
				// Example: a bitLength of 1024 puts a 128-byte modulus at +20, five 64-byte fields
				// at +148, +212, +276, +340 and +404, and the private exponent at +468 to +596.
				int bitLength = RsaPrivateCrtKeyParameters.ReadInt32(blob, offset + 12);
				byte[] publicExponentBytes = new byte[4];
				Buffer.BlockCopy(blob, offset + 16, publicExponentBytes, 0, 4);
				// Every field is reversed from its order in the blob before it is passed to J.
				Array.Reverse(publicExponentBytes);
				int position = offset + 20;
				// The shifts drop remainder bits, so a bitLength not divisible by 16 shortens the
				// field sizes.
				int modulusLength = bitLength >> 3;
				byte[] modulusBytes = new byte[modulusLength];
				Buffer.BlockCopy(blob, position, modulusBytes, 0, modulusLength);
				Array.Reverse(modulusBytes);
				position += modulusLength;
				int halfLength = modulusLength >> 1;
				byte[] pBytes = new byte[halfLength];
				Buffer.BlockCopy(blob, position, pBytes, 0, halfLength);
				Array.Reverse(pBytes);
				position += halfLength;
				byte[] qBytes = new byte[halfLength];
				Buffer.BlockCopy(blob, position, qBytes, 0, halfLength);
				Array.Reverse(qBytes);
				position += halfLength;
				byte[] dPBytes = new byte[halfLength];
				Buffer.BlockCopy(blob, position, dPBytes, 0, halfLength);
				Array.Reverse(dPBytes);
				position += halfLength;
				byte[] dQBytes = new byte[halfLength];
				Buffer.BlockCopy(blob, position, dQBytes, 0, halfLength);
				Array.Reverse(dQBytes);
				position += halfLength;
				byte[] qInvBytes = new byte[halfLength];
				Buffer.BlockCopy(blob, position, qInvBytes, 0, halfLength);
				Array.Reverse(qInvBytes);
				position += halfLength;
				byte[] privateExponentBytes = new byte[modulusLength];
				// The private exponent at the tail is copied only if the blob is long enough to
				// hold it; otherwise the array stays as allocated.
				if (position + modulusLength <= blob.Length)
				{
					Buffer.BlockCopy(blob, position, privateExponentBytes, 0, modulusLength);
					Array.Reverse(privateExponentBytes);
				}
				result = new RsaPrivateCrtKeyParameters(new J(1, modulusBytes), new J(1, publicExponentBytes), new J(1, privateExponentBytes), new J(1, pBytes), new J(1, qBytes), new J(1, dPBytes), new J(1, dQBytes), new J(1, qInvBytes));
			}
			catch (Exception ex)
			{
				// Any failure in the try block, including a header mismatch or an out-of-range
				// copy, is reported as one LicensingException that carries the cause.
				throw new LicensingException(GX.J(7555), ex);
			}
			return result;
		}
	}
}
