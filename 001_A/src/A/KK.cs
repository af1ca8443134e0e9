/*
 * Declares an empty internal interface with no members to implement.
 */
namespace A
{
	internal interface KK
	{
	}
}
