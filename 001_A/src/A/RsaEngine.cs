/*
 * Wraps RsaCoreEngine for whole-buffer use. Encrypt and Decrypt choose a key parser from the first
 * byte of the key blob and initialise the engine for the right direction. They then cut the data
 * into chunks of the input block size and concatenate each chunk's output. GenerateKeyPair hands
 * off to RsaKeyPairGenerator, whose Init fills in its default exponent and certainty.
 */
using System;
using System.Collections.Generic;

namespace A
{
	internal class RsaEngine
	{
		private RsaCoreEngine core;

		internal string AlgorithmName
		{
			get
			{
				return GX.J(7582);
			}
		}

		internal void Init(bool forEncryption, KK parameters)
		{
			// The core is created on first Init and reused on later calls.
			if (this.core == null)
			{
				this.core = new RsaCoreEngine();
			}
			this.core.Init(forEncryption, parameters);
		}

		internal int GetInputBlockSize()
		{
			return this.core.GetInputBlockSize();
		}

		internal int GetOutputBlockSize()
		{
			return this.core.GetOutputBlockSize();
		}

		internal byte[] ProcessBlock(byte[] input, int offset, int length)
		{
			// Calling ProcessBlock before any Init throws InvalidOperationException.
			if (this.core == null)
			{
				throw new InvalidOperationException(GX.J(7589));
			}
			return this.core.ConvertOutput(this.core.ProcessBlock(this.core.ConvertInput(input, offset, length)));
		}

		internal static KeyPair GenerateKeyPair(int strength)
		{
			RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
			generator.Init(new KeyGenerationParameters(new M(), strength));
			return generator.GenerateKeyPair();
		}

		internal static byte[] Encrypt(byte[] data, byte[] keyBytes)
		{
			RsaEngine engine = new RsaEngine();
			KK key;
			// A first byte of 0 selects the short layout (modulus and exponent), and any other
			// value selects the full CRT layout; ToShortBytes writes 0 there and ToFullBytes
			// writes 1.
			if (keyBytes[0] == 0)
			{
				key = RsaKeyParameters.FromBytes(keyBytes);
			}
			else
			{
				key = RsaPrivateCrtKeyParameters.FromBytes(keyBytes);
			}
			engine.Init(true, key);
			int blockSize = engine.GetInputBlockSize();
			List<byte> list = new List<byte>();
			int position = 0;
			while (position < data.Length)
			{
				// The last chunk may be shorter. With a 127-byte input size and 300 bytes of data,
				// the chunks are 127, 127 and 46 bytes, and each yields 128 bytes, 384 in all.
				int count = Math.Min(blockSize, data.Length - position);
				list.AddRange(engine.ProcessBlock(data, position, count));
				position += blockSize;
			}
			return list.ToArray();
		}

		internal static byte[] Decrypt(byte[] data, byte[] keyBytes)
		{
			RsaEngine engine = new RsaEngine();
			KK key;
			if (keyBytes[0] == 0)
			{
				key = RsaKeyParameters.FromBytes(keyBytes);
			}
			else
			{
				key = RsaPrivateCrtKeyParameters.FromBytes(keyBytes);
			}
			engine.Init(false, key);
			// When decrypting, the input size is the full (bitSize + 7) / 8, so each padded
			// 128-byte block that Encrypt produced is read back whole.
			int blockSize = engine.GetInputBlockSize();
			List<byte> list = new List<byte>();
			int position = 0;
			while (position < data.Length)
			{
				int count = Math.Min(blockSize, data.Length - position);
				list.AddRange(engine.ProcessBlock(data, position, count));
				position += blockSize;
			}
			return list.ToArray();
		}
	}
}
