/*
 * Pairs a public key with a private key, checking each key's IsPrivate flag so the two cannot be
 * stored in swapped order.
 */
using System;

namespace A
{
	internal class KeyPair
	{
		private readonly AsymmetricKeyParameter publicKey;

		private readonly AsymmetricKeyParameter privateKey;

		internal AsymmetricKeyParameter Public
		{
			get
			{
				return this.publicKey;
			}
		}

		internal AsymmetricKeyParameter Private
		{
			get
			{
				return this.privateKey;
			}
		}

		internal KeyPair(AsymmetricKeyParameter publicKey, AsymmetricKeyParameter privateKey)
		{
			// A private key in the public slot, or a public key in the private slot, throws
			// ArgumentException before either field is assigned.
			if (publicKey.IsPrivate)
			{
				throw new ArgumentException(GX.J(7221), GX.J(7264));
			}
			if (!privateKey.IsPrivate)
			{
				throw new ArgumentException(GX.J(7295), GX.J(7340));
			}
			this.publicKey = publicKey;
			this.privateKey = privateKey;
		}
	}
}
