using System;

namespace A
{
    /// <summary>
    /// The flags read by Utilities.ReadFlags.
    /// </summary>
    [Flags]
    internal enum GW
    {
        None = 0
    }
}
