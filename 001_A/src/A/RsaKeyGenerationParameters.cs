/*
 * Extends the base generation parameters with the public exponent and the certainty value that
 * RsaKeyPairGenerator passes to p.NK and q.NK.
 */
namespace A
{
	internal class RsaKeyGenerationParameters : KeyGenerationParameters
	{
		private readonly J publicExponent;

		private readonly int certainty;

		internal J PublicExponent
		{
			get
			{
				return this.publicExponent;
			}
		}

		internal int Certainty
		{
			get
			{
				return this.certainty;
			}
		}

		internal RsaKeyGenerationParameters(J publicExponent, M random, int strength, int certainty) : base(random, strength)
		{
			this.publicExponent = publicExponent;
			this.certainty = certainty;
		}
	}
}
