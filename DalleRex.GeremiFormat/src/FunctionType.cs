namespace DalleRex.GeremiFormat
{
    /// <summary>
    /// Type of functionality saved in a GereMi measurement text file
    /// </summary>
    public enum FunctionType : int
    {
        /// <summary>
        /// Flow
        /// </summary>
        DEB = 0,
        /// <summary>
        /// Pressure
        /// </summary>
        PRE = 1,
        /// <summary>
        /// Totalised flow index
        /// </summary>
        INX = 2,
    }
}
