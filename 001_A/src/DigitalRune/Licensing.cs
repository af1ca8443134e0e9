/*
 * Keeps a static list of serial numbers. AddSerialNumber rejects null, ignores duplicates and
 * refuses new entries once the list holds more than 20.
 */
using A;
using System;
using System.Collections.Generic;

namespace DigitalRune
{
	public static class Licensing
	{
		internal static List<string> SerialNumbers = new List<string>();

		public static void AddSerialNumber(string serialNumber)
		{
			if (serialNumber == null)
			{
				throw new ArgumentNullException(GX.J(7726));
			}
			// This check runs before the duplicate test. An add is still allowed at exactly 20
			// entries, so the list stops at 21, and at 21 even a repeat throws.
			if (Licensing.SerialNumbers.Count > 20)
			{
				throw new InvalidOperationException(GX.J(7751));
			}
			if (Licensing.SerialNumbers.Contains(serialNumber))
			{
				return;
			}
			Licensing.SerialNumbers.Add(serialNumber);
		}
	}
}
