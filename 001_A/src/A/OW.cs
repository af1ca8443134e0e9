namespace A
{
    /// <summary>
    /// The mode of Utilities.SplitPair: with J the first part takes the whole text when there is
    /// no separator, with K the second part does.
    /// </summary>
    internal enum OW
    {
        J,
        K
    }
}
