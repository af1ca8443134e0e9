/*
 * Exception type that RsaPrivateCrtKeyParameters raises when a key blob cannot be parsed,
 * optionally wrapping the underlying failure.
 */
using System;

namespace A
{
	internal class LicensingException : Exception
	{
		internal LicensingException(string message) : base(message)
		{
		}

		internal LicensingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
