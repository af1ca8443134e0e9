/*
 * Marked obsolete. Each property forwards to the matching GlobalSettings member, so reads and
 * writes through either class share one value.
 */
using System;

namespace DigitalRune
{
	[Obsolete("Use GlobalSettings instead of Global. (Reason: The name Global may conflict with the global keyword in languages other than C#. Therefore the class Global has been renamed to GlobalSettings.)")]
	public static class Global
	{
		public static int ValidationLevel
		{
			get
			{
				return GlobalSettings.ValidationLevel;
			}
			set
			{
				GlobalSettings.ValidationLevel = value;
			}
		}

		public static PlatformID PlatformID
		{
			get
			{
				return GlobalSettings.PlatformID;
			}
		}
	}
}
