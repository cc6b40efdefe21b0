namespace DalleRex.GeremiFormat
{
    /// <summary>
    /// Delimiter between fields of a GereMi measurement text file
    /// </summary>
    public enum SeparatorType : int
    {
        /// <summary>
        /// Only these three values are produced, from the "tab", "comma" and "space" entries in the
        /// config file.
        /// </summary>
        Tab = 0,
        Comma = 1,
        Space = 2,
    }
}
