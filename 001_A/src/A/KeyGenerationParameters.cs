/*
 * Holds the random source and the requested strength for key generation, and rejects a null source
 * or a strength below 1 when constructed.
 */
using System;

namespace A
{
	internal class KeyGenerationParameters
	{
		private M random;

		private int strength;

		internal M Random
		{
			get
			{
				return this.random;
			}
		}

		internal int Strength
		{
			get
			{
				return this.strength;
			}
		}

		internal KeyGenerationParameters(M random, int strength)
		{
			if (random == null)
			{
				throw new ArgumentNullException(GX.J(7373));
			}
			// RsaKeyPairGenerator later splits this value into the two bit lengths it asks for, so
			// zero or a negative value is refused here.
			if (strength < 1)
			{
				throw new ArgumentException(GX.J(7386), GX.J(7453));
			}
			this.random = random;
			this.strength = strength;
		}
	}
}
