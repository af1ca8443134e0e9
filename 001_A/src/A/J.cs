/*
 * Wraps a BigInteger in an immutable value, and each operation returns a new instance. Byte arrays
 * going in and out are unsigned big-endian magnitudes. The random-prime constructor draws bytes
 * from M and retries, with no limit, until the Miller–Rabin test in NK passes.
 */
using System;
using System.Numerics;

namespace A
{
	internal class J
	{
		private static readonly int[] SmallPrimes = new int[] { 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97 };

		internal static readonly J KW = new J(BigInteger.One);

		private readonly BigInteger value;

		private J(BigInteger value)
		{
			this.value = value;
		}

		/// <summary>
		/// The sign argument only picks the result's sign, and zero forces zero whatever the bytes
		/// hold. For example, sign -1 with the bytes {1, 0} gives -256.
		/// </summary>
		internal J(int sign, byte[] magnitude)
		{
			BigInteger result = new BigInteger(magnitude, true, true);
			this.value = sign < 0 ? -result : (sign == 0 ? BigInteger.Zero : result);
		}

		internal J(int bitLength, int certainty, M random)
		{
			if (bitLength < 2)
			{
				throw new ArgumentException("bitLength");
			}
			byte[] bytes = new byte[(bitLength + 7) / 8];
			int excessBits = bytes.Length * 8 - bitLength;
			while (true)
			{
				random.r(bytes);
				// For bitLength 12 there are two bytes and excessBits is 4. The mask 0x0F clears
				// the surplus bits and 0x08 sets bit 11, so the value has exactly 12 bits, and the
				// last byte makes it odd.
				bytes[0] &= (byte)(255 >> excessBits);
				bytes[0] |= (byte)(128 >> excessBits);
				bytes[bytes.Length - 1] |= 1;
				this.value = new BigInteger(bytes, true, true);
				if (this.NK(certainty))
				{
					return;
				}
			}
		}

		internal static J WE(long value)
		{
			return new J(new BigInteger(value));
		}

		internal int XK
		{
			get
			{
				return (int)BigInteger.Abs(this.value).GetBitLength();
			}
		}

		internal byte[] HM()
		{
			return BigInteger.Abs(this.value).ToByteArray(true, true);
		}

		internal J AM(J other)
		{
			return new J(this.value - other.value);
		}

		internal J SK(J other)
		{
			return new J(this.value + other.value);
		}

		internal J KM(J other)
		{
			return new J(this.value * other.value);
		}

		/// <summary>
		/// The remainder takes the dividend's sign, so a negative result is lifted by the modulus's
		/// absolute value: -7 and 5 give -2, then 3. A zero modulus throws.
		/// </summary>
		internal J HK(J modulus)
		{
			BigInteger result = BigInteger.Remainder(this.value, modulus.value);
			if (result.Sign < 0)
			{
				result += BigInteger.Abs(modulus.value);
			}
			return new J(result);
		}

		internal J VM(J divisor)
		{
			return new J(BigInteger.Remainder(this.value, divisor.value));
		}

		internal J SM(J exponent, J modulus)
		{
			BigInteger result = BigInteger.ModPow(this.value, exponent.value, modulus.value);
			if (result.Sign < 0)
			{
				result += BigInteger.Abs(modulus.value);
			}
			return new J(result);
		}

		/// <summary>
		/// Extended Euclid: oldR ends as the gcd and oldS as the coefficient of a. For 3 mod 7,
		/// oldS ends as -2, which reduces to 5, and 3·5 = 15 ≡ 1. A gcd other than 1 throws.
		/// </summary>
		internal J FK(J modulus)
		{
			BigInteger m = modulus.value;
			BigInteger a = new J(this.value).HK(modulus).value;
			BigInteger oldR = a, r = m, oldS = BigInteger.One, s = BigInteger.Zero;
			while (!r.IsZero)
			{
				BigInteger quotient = BigInteger.Divide(oldR, r);
				BigInteger temp = r;
				r = oldR - quotient * r;
				oldR = temp;
				temp = s;
				s = oldS - quotient * s;
				oldS = temp;
			}
			if (!oldR.IsOne)
			{
				throw new ArithmeticException("not invertible");
			}
			return new J(oldS).HK(modulus);
		}

		internal J DK(J other)
		{
			return new J(BigInteger.GreatestCommonDivisor(this.value, other.value));
		}

		internal bool NK(int certainty)
		{
			BigInteger n = BigInteger.Abs(this.value);
			if (n < 2)
			{
				return false;
			}
			if (n == 2)
			{
				return true;
			}
			if (n.IsEven)
			{
				return false;
			}
			foreach (int prime in SmallPrimes)
			{
				if (n == prime)
				{
					return true;
				}
				if ((n % prime).IsZero)
				{
					return false;
				}
			}
			// With certainty below 1 only trial division runs, so 10403 = 101·103 passes as prime.
			if (certainty < 1)
			{
				return true;
			}
			// Writes n-1 as d·2^shifts with d odd; for n = 221, 220 gives d 55 and shifts 2.
			BigInteger nMinus1 = n - 1;
			BigInteger d = nMinus1;
			int shifts = 0;
			while (d.IsEven)
			{
				d >>= 1;
				shifts++;
			}
			M random = new M();
			byte[] bytes = new byte[n.GetByteCount(true)];
			int rounds = (certainty + 1) / 2;
			for (int round = 0; round < rounds; round++)
			{
				BigInteger a;
				// Witnesses come from [2, n-2]. Here n is at least 101, because smaller odd values
				// were settled by trial division, so the range is never empty.
				do
				{
					random.r(bytes);
					a = new BigInteger(bytes, true, true) % n;
				}
				while (a < 2 || a >= nMinus1);
				BigInteger x = BigInteger.ModPow(a, d, n);
				if (x.IsOne || x == nMinus1)
				{
					continue;
				}
				bool composite = true;
				for (int i = 1; i < shifts && composite; i++)
				{
					x = BigInteger.ModPow(x, 2, n);
					if (x == nMinus1)
					{
						composite = false;
					}
				}
				if (composite)
				{
					return false;
				}
			}
			return true;
		}

		internal J OK(J other)
		{
			return this.value >= other.value ? this : other;
		}

		internal int TK(J other)
		{
			return this.value.CompareTo(other.value);
		}

		public override bool Equals(object obj)
		{
			J other = obj as J;
			return other != null && this.value == other.value;
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}
	}
}
