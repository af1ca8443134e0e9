/*
 * Runs one RSA block at a time. Init stores the key and the direction and keeps the modulus's XK
 * value as bitSize, and the block-size methods derive byte counts from that value. RsaEngine calls
 * ConvertInput, then ProcessBlock, then ConvertOutput, so Init must come first.
 */
using System;

namespace A
{
	internal class RsaCoreEngine
	{
		private RsaKeyParameters key;

		private bool forEncryption;

		private int bitSize;

		internal void Init(bool forEncryption, KK parameters)
		{
			// The cast throws InvalidCastException unless parameters is an RsaKeyParameters or a
			// subclass of it.
			this.key = (RsaKeyParameters)parameters;
			this.forEncryption = forEncryption;
			this.bitSize = this.key.Modulus.XK;
		}

		internal int GetInputBlockSize()
		{
			int result;
			if (this.forEncryption)
			{
				// Example: bitSize 1024 gives (1024 - 1) / 8 = 127 input bytes when encrypting and
				// (1024 + 7) / 8 = 128 when decrypting; the output sizes are the mirror image.
				result = (this.bitSize - 1) / 8;
			}
			else
			{
				result = (this.bitSize + 7) / 8;
			}
			return result;
		}

		internal int GetOutputBlockSize()
		{
			int result;
			if (this.forEncryption)
			{
				result = (this.bitSize + 7) / 8;
			}
			else
			{
				result = (this.bitSize - 1) / 8;
			}
			return result;
		}

		internal J ConvertInput(byte[] input, int offset, int length)
		{
			byte[] block;
			// The caller's array is used as is only when the block spans all of it; otherwise the
			// slice is copied.
			if (offset != 0 || length != input.Length)
			{
				block = new byte[length];
				Array.Copy(input, offset, block, 0, length);
			}
			else
			{
				block = input;
			}
			return new J(1, block);
		}

		internal byte[] ConvertOutput(J result)
		{
			byte[] array = result.HM();
			if (this.forEncryption)
			{
				int outputSize = this.GetOutputBlockSize();
				// When encrypting, a shorter result is left-padded with zeros to the full output
				// size; for example, 126 bytes are copied into a 128-byte array starting at index
				// 2. Decrypted output keeps its natural length.
				if (array.Length < outputSize)
				{
					byte[] array2 = new byte[outputSize];
					array.CopyTo(array2, array2.Length - array.Length);
					array = array2;
				}
			}
			return array;
		}

		internal J ProcessBlock(J input)
		{
			// A CRT private key takes a branch built from P, Q, DP, DQ and QInv; any other key
			// uses only Exponent and Modulus.
			if (this.key is RsaPrivateCrtKeyParameters)
			{
				RsaPrivateCrtKeyParameters crtKey = (RsaPrivateCrtKeyParameters)this.key;
				J p = crtKey.P;
				J q = crtKey.Q;
				J dP = crtKey.DP;
				J dQ = crtKey.DQ;
				J qInv = crtKey.QInv;
				J mP = input.VM(p).SM(dP, p);
				J mQ = input.VM(q).SM(dQ, q);
				return mP.AM(mQ).KM(qInv).HK(p).KM(q).SK(mQ);
			}
			return input.SM(this.key.Exponent, this.key.Modulus);
		}
	}
}
