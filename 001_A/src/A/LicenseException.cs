/*
 * Exception raised with a message only, passed straight to Exception.
 */
using System;

namespace A
{
    internal class LicenseException : Exception
    {
        internal LicenseException(string message) : base(message)
        {
        }
    }
}
