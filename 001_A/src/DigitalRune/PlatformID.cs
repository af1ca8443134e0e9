/*
 * Public enumeration with a single member, whose value is therefore zero.
 */
namespace DigitalRune
{
	public enum PlatformID
	{
		Xbox360
	}
}
