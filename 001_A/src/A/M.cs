/*
 * Fills a caller's byte array with cryptographically strong random bytes.
 */
using System.Security.Cryptography;

namespace A
{
	internal partial class M
	{
		internal void r(byte[] bytes)
		{
			RandomNumberGenerator.Fill(bytes);
		}
	}
}
