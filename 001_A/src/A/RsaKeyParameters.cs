/*
 * An RSA key made of a modulus and one exponent. It also defines the block format shared by both
 * key classes: a two-byte length followed by that many bytes.
 */
using System;

namespace A
{
	internal class RsaKeyParameters : AsymmetricKeyParameter
	{
		internal readonly J modulus;

		internal readonly J exponent;

		internal J Modulus
		{
			get
			{
				return this.modulus;
			}
		}

		internal J Exponent
		{
			get
			{
				return this.exponent;
			}
		}

		internal RsaKeyParameters(bool isPrivate, J modulus, J exponent) : base(isPrivate)
		{
			this.modulus = modulus;
			this.exponent = exponent;
		}

		internal static int WriteBlock(byte[] data, byte[] buffer, int offset)
		{
			// Each block takes 2 + data.Length bytes, and the method returns the offset just past
			// it so calls can be chained.
			BitConverter.GetBytes((short)data.Length).CopyTo(buffer, offset);
			offset += 2;
			data.CopyTo(buffer, offset);
			offset += data.Length;
			return offset;
		}

		internal static byte[] ReadBlock(byte[] buffer, ref int offset)
		{
			// The length is read through LittleEndian.ToInt16, then offset moves past both the
			// length and the data.
			int length = LittleEndian.ToInt16(buffer, offset);
			offset += 2;
			byte[] data = new byte[length];
			Array.Copy(buffer, offset, data, 0, length);
			offset += length;
			return data;
		}

		internal static RsaKeyParameters FromBytes(byte[] data)
		{
			// Starts at offset 3 to skip the header that ToShortBytes writes: a type byte and a
			// two-byte field.
			int offset = 3;
			byte[] modulusBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			byte[] exponentBytes = RsaKeyParameters.ReadBlock(data, ref offset);
			return new RsaKeyParameters(false, new J(1, modulusBytes), new J(1, exponentBytes));
		}
	}
}
