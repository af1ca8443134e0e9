/*
 * Entry point for strong-name checks; as written, IsValid returns true for any path.
 */
namespace A
{
	internal class StrongNameValidator
	{
		internal static bool IsValid(string assemblyPath)
		{
			return true;
		}
	}
}
