using System.Globalization;

namespace A
{
    /// <summary>
    /// The accessor of the library's hidden strings. Nothing is decoded: each call returns a
    /// placeholder naming the offset, in digits only.
    /// </summary>
    internal class GX
    {
        internal static string J(int offset)
        {
            return offset.ToString(CultureInfo.InvariantCulture);
        }
    }
}
