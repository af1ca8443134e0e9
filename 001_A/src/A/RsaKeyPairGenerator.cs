/*
 * Builds an RSA key pair. Init wraps plain parameters with a default exponent of 65537 and
 * certainty 12. GenerateKeyPair draws p and then q from the random source, retrying until each
 * passes its checks and the modulus's XK equals Strength. It then orders the two and derives the
 * private exponent and the CRT values.
 */
using System;

namespace A
{
	internal class RsaKeyPairGenerator
	{
		private RsaKeyGenerationParameters parameters;

		private static readonly J DefaultPublicExponent = A.J.WE(65537L);

		private const int DefaultCertainty = 12;

		internal void Init(KeyGenerationParameters parameters)
		{
			if (parameters is RsaKeyGenerationParameters)
			{
				this.parameters = (RsaKeyGenerationParameters)parameters;
				return;
			}
			this.parameters = new RsaKeyGenerationParameters(RsaKeyPairGenerator.DefaultPublicExponent, parameters.Random, parameters.Strength, RsaKeyPairGenerator.DefaultCertainty);
		}

		internal KeyPair GenerateKeyPair()
		{
			// Example: Strength 1025 gives pBitLength (1025 + 1) / 2 = 513 and qBitLength 512; an
			// even strength splits evenly.
			int pBitLength = (this.parameters.Strength + 1) / 2;
			int qBitLength = this.parameters.Strength - pBitLength;
			J publicExponent = this.parameters.PublicExponent;
			J p;
			J q;
			J modulus;
			while (true)
			{
				p = new J(pBitLength, 1, this.parameters.Random);
				if (!p.HK(publicExponent).Equals(A.J.KW) && p.NK(this.parameters.Certainty) && publicExponent.DK(p.AM(A.J.KW)).Equals(A.J.KW))
				{
					break;
				}
			}
			while (true)
			{
				q = new J(qBitLength, 1, this.parameters.Random);
				if (!q.Equals(p) && !q.HK(publicExponent).Equals(A.J.KW) && q.NK(this.parameters.Certainty))
				{
					if (publicExponent.DK(q.AM(A.J.KW)).Equals(A.J.KW))
					{
						modulus = p.KM(q);
						// If the product's XK misses Strength, p is replaced by p.OK(q) and the q
						// loop draws again.
						if (modulus.XK == this.parameters.Strength)
						{
							break;
						}
						p = p.OK(q);
					}
				}
			}
			// p and q are swapped when p.TK(q) is negative, so they are ordered before dP, dQ and
			// qInv are derived from them.
			if (p.TK(q) < 0)
			{
				J temp = p;
				p = q;
				q = temp;
			}
			J pSub1 = p.AM(A.J.KW);
			J qSub1 = q.AM(A.J.KW);
			J phi = pSub1.KM(qSub1);
			J privateExponent = publicExponent.FK(phi);
			J dP = privateExponent.VM(pSub1);
			J dQ = privateExponent.VM(qSub1);
			J qInv = q.FK(p);
			return new KeyPair(new RsaKeyParameters(false, modulus, publicExponent), new RsaPrivateCrtKeyParameters(modulus, publicExponent, privateExponent, p, q, dP, dQ, qInv));
		}
	}
}
