namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Enumerates result of a message box.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// Result unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// User selected OK button.
        /// </summary>
        Ok,

        /// <summary>
        /// User selected Cancel button.
        /// </summary>
        Cancel,

        /// <summary>
        /// User selected Yes button.
        /// </summary>
        Yes,

        /// <summary>
        /// User selected No button.
        /// </summary>
        No
    }

    /// <summary>
    /// Chooses between the long and the short form of a description text.
    /// </summary>
    public enum DescriptionLength
    {
        Long,
        Short
    }


}
