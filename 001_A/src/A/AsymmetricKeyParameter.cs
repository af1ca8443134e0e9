/*
 * Base key type that only records whether a key is private; KeyPair relies on this flag.
 */
namespace A
{
	internal class AsymmetricKeyParameter : KK
	{
		private readonly bool isPrivate;

		internal bool IsPrivate
		{
			get
			{
				return this.isPrivate;
			}
		}

		internal AsymmetricKeyParameter(bool isPrivate)
		{
			this.isPrivate = isPrivate;
		}
	}
}
