/*
 * Process-wide settings: ValidationLevel reads and writes one static field that starts at 0, and
 * PlatformID returns a fixed value.
 */
namespace DigitalRune
{
	public static class GlobalSettings
	{
		internal const int ValidationLevelNone = 0;

		internal const int ValidationLevelUserHighCheap = 1;

		internal const int ValidationLevelUserHighExpensive = 2;

		/// <summary>
		/// The User levels occupy the low byte (255) and the Dev levels the high byte (65280);
		/// Debug, 65535, sets both, since 255 | 65280 = 65535.
		/// </summary>
		internal const int ValidationLevelUser = 255;

		internal const int ValidationLevelDev = 65280;

		internal const int ValidationLevelDevBasic = 256;

		internal const int ValidationLevelDebug = 65535;

		internal static int ValidationLevelInternal;

		public static int ValidationLevel
		{
			get
			{
				return GlobalSettings.ValidationLevelInternal;
			}
			set
			{
				GlobalSettings.ValidationLevelInternal = value;
			}
		}

		public static PlatformID PlatformID
		{
			get
			{
				return PlatformID.Xbox360;
			}
		}
	}
}
