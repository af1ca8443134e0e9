namespace A
{
    /// <summary>
    /// The licence information of LicenseEventArgs.
    /// </summary>
    internal class DW
    {
    }
}
