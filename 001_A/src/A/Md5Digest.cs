/*
 * Computes an MD5 hash incrementally. Update and BlockUpdate gather input bytes into 4-byte words,
 * and ProcessWord packs each word little-endian into the 16-word block. When the block fills,
 * ProcessBlock folds it into the chaining values h1 to h4. DoFinal pads the message through
 * Finish, appends the bit length, writes the 16-byte result little-endian and resets, so the same
 * instance can then hash a new message. The word buffer, block, offsets and byte count are shared
 * mutable state, so one instance must handle one message at a time.
 */
using System;

namespace A
{
	internal class Md5Digest
	{
		/// <summary>
		/// Holds the bytes of a partly filled 32-bit word; wordBufferOffset counts them and is 0 to
		/// 3 between calls.
		/// </summary>
		private byte[] wordBuffer;

		private int wordBufferOffset;

		/// <summary>
		/// Total message bytes seen so far; Finish turns this into the bit length appended at the
		/// end.
		/// </summary>
		private long byteCount;

		private const int DigestLength = 16;

		/// <summary>
		/// Sixteen message words making one 64-byte block; blockOffset is the next free slot, and
		/// ProcessBlock runs when it reaches 16.
		/// </summary>
		private int[] block = new int[16];

		/// <summary>
		/// h1 to h4 are the chaining state carried from block to block and emitted as the digest.
		/// </summary>
		private int h1;

		private int h2;

		private int h3;

		private int h4;

		private int blockOffset;

		/// <summary>
		/// Per-step left-rotation amounts; each of the four rounds cycles through its own group of
		/// four.
		/// </summary>
		private static readonly int S11 = 7;

		private static readonly int S12 = 12;

		private static readonly int S13 = 17;

		private static readonly int S14 = 22;

		private static readonly int S21 = 5;

		private static readonly int S22 = 9;

		private static readonly int S23 = 14;

		private static readonly int S24 = 20;

		private static readonly int S31 = 4;

		private static readonly int S32 = 11;

		private static readonly int S33 = 16;

		private static readonly int S34 = 23;

		private static readonly int S41 = 6;

		private static readonly int S42 = 10;

		private static readonly int S43 = 15;

		private static readonly int S44 = 21;

		internal Md5Digest()
		{
			this.wordBuffer = new byte[4];
			this.Reset();
		}

		internal void Update(byte input)
		{
			// Each single byte counts toward byteCount here, and a completed word is flushed to
			// ProcessWord immediately.
			this.wordBuffer[this.wordBufferOffset++] = input;
			if (this.wordBufferOffset == this.wordBuffer.Length)
			{
				this.ProcessWord(this.wordBuffer, 0);
				this.wordBufferOffset = 0;
			}
			this.byteCount += 1L;
		}

		internal void BlockUpdate(byte[] input, int offset, int length)
		{
			// Any partly filled word is finished byte by byte first, so that the whole-word reads
			// below start on a word boundary.
			while (this.wordBufferOffset != 0 && length > 0)
			{
				this.Update(input[offset]);
				offset++;
				length--;
			}
			// Whole words go straight from input to ProcessWord. Because the test is strictly
			// greater, a tail of exactly 4 bytes goes through the byte loop. Example: 10 bytes on
			// an empty buffer give two direct words and leave 2 bytes buffered.
			while (length > this.wordBuffer.Length)
			{
				this.ProcessWord(input, offset);
				offset += this.wordBuffer.Length;
				length -= this.wordBuffer.Length;
				// ProcessWord does not touch byteCount, so it has to be advanced here by hand.
				this.byteCount += (long)this.wordBuffer.Length;
			}
			while (length > 0)
			{
				this.Update(input[offset]);
				offset++;
				length--;
			}
		}

		internal void Finish()
		{
			// The length is captured before padding, because the padding Updates below also
			// increase byteCount.
			long bitLength = this.byteCount << 3;
			// 0x80 marks the end of the message, and zeros then complete the current word.
			this.Update(128);
			while (this.wordBufferOffset != 0)
			{
				this.Update(0);
			}
			// Example: a 56-byte message fills 14 words; the padding word lands in slot 14, so
			// ProcessLength flushes that block and writes the length into a fresh, cleared block.
			this.ProcessLength(bitLength);
			this.ProcessBlock();
		}

		internal void ProcessWord(byte[] input, int offset)
		{
			// Bytes are combined little-endian, with input[offset] as the low byte; DigestLength
			// here only supplies the shift of 16.
			this.block[this.blockOffset++] = (int)(input[offset] & byte.MaxValue | (input[offset + 1] & byte.MaxValue) << 8 | (input[offset + 2] & byte.MaxValue) << Md5Digest.DigestLength | (input[offset + 3] & byte.MaxValue) << 24);
			if (this.blockOffset == Md5Digest.DigestLength)
			{
				this.ProcessBlock();
			}
		}

		internal void ProcessLength(long bitLength)
		{
			// Words 14 and 15 hold the length. If the padding has already reached slot 14, the
			// block is processed first and the length goes into the next, cleared block.
			if (this.blockOffset > 14)
			{
				this.ProcessBlock();
			}
			// The low 32 bits go to word 14 and the high 32 bits to word 15. For example, 3 hashed
			// bytes give 24 in word 14 and 0 in word 15.
			this.block[14] = (int)(bitLength & 4294967295L);
			this.block[15] = (int)(bitLength >> 32);
		}

		private void UnpackWord(int word, byte[] output, int offset)
		{
			// Writes the word least significant byte first.
			output[offset] = (byte)word;
			output[offset + 1] = (byte)((uint)word >> 8);
			output[offset + 2] = (byte)((uint)word >> Md5Digest.DigestLength);
			output[offset + 3] = (byte)((uint)word >> 24);
		}

		/// <summary>
		/// Needs 16 bytes of room at output[offset] and returns the count written. Because of the
		/// reset, a second DoFinal with no new input yields the digest of the empty message.
		/// </summary>
		internal int DoFinal(byte[] output, int offset)
		{
			this.Finish();
			this.UnpackWord(this.h1, output, offset);
			this.UnpackWord(this.h2, output, offset + 4);
			this.UnpackWord(this.h3, output, offset + 8);
			this.UnpackWord(this.h4, output, offset + 12);
			this.Reset();
			return Md5Digest.DigestLength;
		}

		internal void Reset()
		{
			this.byteCount = 0L;
			this.wordBufferOffset = 0;
			Array.Clear(this.wordBuffer, 0, this.wordBuffer.Length);
			// These are the standard MD5 initial chaining values, written as signed ints.
			this.h1 = 1732584193;
			this.h2 = -271733879;
			this.h3 = -1732584194;
			this.h4 = 271733878;
			this.blockOffset = 0;
			for (int i = 0; i != this.block.Length; i++)
			{
				this.block[i] = 0;
			}
		}

		private int RotateLeft(int value, int shift)
		{
			// Unsigned shifts keep the sign bit from smearing into the rotated value; the shift
			// amounts used here range from 4 to 23.
			return (int)((uint)value << shift | (uint)value >> 32 - shift);
		}

		private int RoundF(int u, int v, int w)
		{
			// RoundF to RoundI are the four MD5 auxiliary functions, used in rounds one to four
			// respectively.
			return (u & v) | (~u & w);
		}

		private int RoundG(int u, int v, int w)
		{
			return (u & w) | (v & ~w);
		}

		private int RoundH(int u, int v, int w)
		{
			return u ^ v ^ w;
		}

		private int RoundI(int u, int v, int w)
		{
			return v ^ (u | ~w);
		}

		internal void ProcessBlock()
		{
			// The work runs on copies, so the chaining values change only through the feed-forward
			// additions at the end.
			int stateA = this.h1;
			int stateB = this.h2;
			int stateC = this.h3;
			int stateD = this.h4;
			// Each step adds the round function, one message word and a fixed constant to one
			// state word, rotates the sum, then adds the neighbouring word. Targets rotate A, D,
			// C, B, and round one reads words 0 to 15 in order.
			stateA = this.RotateLeft(stateA + this.RoundF(stateB, stateC, stateD) + this.block[0] + -680876936, Md5Digest.S11) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundF(stateA, stateB, stateC) + this.block[1] + -389564586, Md5Digest.S12) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundF(stateD, stateA, stateB) + this.block[2] + 606105819, Md5Digest.S13) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundF(stateC, stateD, stateA) + this.block[3] + -1044525330, Md5Digest.S14) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundF(stateB, stateC, stateD) + this.block[4] + -176418897, Md5Digest.S11) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundF(stateA, stateB, stateC) + this.block[5] + 1200080426, Md5Digest.S12) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundF(stateD, stateA, stateB) + this.block[6] + -1473231341, Md5Digest.S13) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundF(stateC, stateD, stateA) + this.block[7] + -45705983, Md5Digest.S14) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundF(stateB, stateC, stateD) + this.block[8] + 1770035416, Md5Digest.S11) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundF(stateA, stateB, stateC) + this.block[9] + -1958414417, Md5Digest.S12) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundF(stateD, stateA, stateB) + this.block[10] + -42063, Md5Digest.S13) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundF(stateC, stateD, stateA) + this.block[11] + -1990404162, Md5Digest.S14) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundF(stateB, stateC, stateD) + this.block[12] + 1804603682, Md5Digest.S11) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundF(stateA, stateB, stateC) + this.block[13] + -40341101, Md5Digest.S12) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundF(stateD, stateA, stateB) + this.block[14] + -1502002290, Md5Digest.S13) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundF(stateC, stateD, stateA) + this.block[15] + 1236535329, Md5Digest.S14) + stateC;
			// Round two reads message words starting at 1 and stepping by 5 modulo 16: 1, 6, 11,
			// 0, 5 and so on.
			stateA = this.RotateLeft(stateA + this.RoundG(stateB, stateC, stateD) + this.block[1] + -165796510, Md5Digest.S21) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundG(stateA, stateB, stateC) + this.block[6] + -1069501632, Md5Digest.S22) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundG(stateD, stateA, stateB) + this.block[11] + 643717713, Md5Digest.S23) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundG(stateC, stateD, stateA) + this.block[0] + -373897302, Md5Digest.S24) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundG(stateB, stateC, stateD) + this.block[5] + -701558691, Md5Digest.S21) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundG(stateA, stateB, stateC) + this.block[10] + 38016083, Md5Digest.S22) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundG(stateD, stateA, stateB) + this.block[15] + -660478335, Md5Digest.S23) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundG(stateC, stateD, stateA) + this.block[4] + -405537848, Md5Digest.S24) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundG(stateB, stateC, stateD) + this.block[9] + 568446438, Md5Digest.S21) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundG(stateA, stateB, stateC) + this.block[14] + -1019803690, Md5Digest.S22) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundG(stateD, stateA, stateB) + this.block[3] + -187363961, Md5Digest.S23) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundG(stateC, stateD, stateA) + this.block[8] + 1163531501, Md5Digest.S24) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundG(stateB, stateC, stateD) + this.block[13] + -1444681467, Md5Digest.S21) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundG(stateA, stateB, stateC) + this.block[2] + -51403784, Md5Digest.S22) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundG(stateD, stateA, stateB) + this.block[7] + 1735328473, Md5Digest.S23) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundG(stateC, stateD, stateA) + this.block[12] + -1926607734, Md5Digest.S24) + stateC;
			// Round three starts at word 5 and steps by 3: 5, 8, 11, 14, 1 and so on.
			stateA = this.RotateLeft(stateA + this.RoundH(stateB, stateC, stateD) + this.block[5] + -378558, Md5Digest.S31) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundH(stateA, stateB, stateC) + this.block[8] + -2022574463, Md5Digest.S32) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundH(stateD, stateA, stateB) + this.block[11] + 1839030562, Md5Digest.S33) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundH(stateC, stateD, stateA) + this.block[14] + -35309556, Md5Digest.S34) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundH(stateB, stateC, stateD) + this.block[1] + -1530992060, Md5Digest.S31) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundH(stateA, stateB, stateC) + this.block[4] + 1272893353, Md5Digest.S32) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundH(stateD, stateA, stateB) + this.block[7] + -155497632, Md5Digest.S33) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundH(stateC, stateD, stateA) + this.block[10] + -1094730640, Md5Digest.S34) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundH(stateB, stateC, stateD) + this.block[13] + 681279174, Md5Digest.S31) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundH(stateA, stateB, stateC) + this.block[0] + -358537222, Md5Digest.S32) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundH(stateD, stateA, stateB) + this.block[3] + -722521979, Md5Digest.S33) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundH(stateC, stateD, stateA) + this.block[6] + 76029189, Md5Digest.S34) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundH(stateB, stateC, stateD) + this.block[9] + -640364487, Md5Digest.S31) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundH(stateA, stateB, stateC) + this.block[12] + -421815835, Md5Digest.S32) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundH(stateD, stateA, stateB) + this.block[15] + 530742520, Md5Digest.S33) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundH(stateC, stateD, stateA) + this.block[2] + -995338651, Md5Digest.S34) + stateC;
			// Round four starts at word 0 and steps by 7: 0, 7, 14, 5, 12 and so on.
			stateA = this.RotateLeft(stateA + this.RoundI(stateB, stateC, stateD) + this.block[0] + -198630844, Md5Digest.S41) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundI(stateA, stateB, stateC) + this.block[7] + 1126891415, Md5Digest.S42) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundI(stateD, stateA, stateB) + this.block[14] + -1416354905, Md5Digest.S43) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundI(stateC, stateD, stateA) + this.block[5] + -57434055, Md5Digest.S44) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundI(stateB, stateC, stateD) + this.block[12] + 1700485571, Md5Digest.S41) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundI(stateA, stateB, stateC) + this.block[3] + -1894986606, Md5Digest.S42) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundI(stateD, stateA, stateB) + this.block[10] + -1051523, Md5Digest.S43) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundI(stateC, stateD, stateA) + this.block[1] + -2054922799, Md5Digest.S44) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundI(stateB, stateC, stateD) + this.block[8] + 1873313359, Md5Digest.S41) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundI(stateA, stateB, stateC) + this.block[15] + -30611744, Md5Digest.S42) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundI(stateD, stateA, stateB) + this.block[6] + -1560198380, Md5Digest.S43) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundI(stateC, stateD, stateA) + this.block[13] + 1309151649, Md5Digest.S44) + stateC;
			stateA = this.RotateLeft(stateA + this.RoundI(stateB, stateC, stateD) + this.block[4] + -145523070, Md5Digest.S41) + stateB;
			stateD = this.RotateLeft(stateD + this.RoundI(stateA, stateB, stateC) + this.block[11] + -1120210379, Md5Digest.S42) + stateA;
			stateC = this.RotateLeft(stateC + this.RoundI(stateD, stateA, stateB) + this.block[2] + 718787259, Md5Digest.S43) + stateD;
			stateB = this.RotateLeft(stateB + this.RoundI(stateC, stateD, stateA) + this.block[9] + -343485551, Md5Digest.S44) + stateC;
			// The feed-forward additions wrap at 32 bits, because C# int arithmetic is unchecked
			// by default.
			this.h1 += stateA;
			this.h2 += stateB;
			this.h3 += stateC;
			this.h4 += stateD;
			// Clearing is required: ProcessLength writes only words 14 and 15 and relies on the
			// rest being zero after a flush.
			this.blockOffset = 0;
			for (int i = 0; i != this.block.Length; i++)
			{
				this.block[i] = 0;
			}
		}
	}
}
