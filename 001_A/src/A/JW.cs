using System;

namespace A
{
    /// <summary>
    /// State flags of a licence key (RW.LM); 0 means the key verified.
    /// </summary>
    [Flags]
    internal enum JW
    {
        JW = 1,
        WW = 2,
        NotVerified = 4
    }
}
