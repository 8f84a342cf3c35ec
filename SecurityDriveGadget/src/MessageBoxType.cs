namespace SecurityDrive
{
    /// <summary>
    /// Identifier for different MessageBox type 
    /// </summary>
    public enum MessageBoxType
    {
        /// <summary>
        /// OK-only dialog; OKCANCEL adds a cancel choice.
        /// </summary>
        MB_OK =0,
        MB_OKCANCEL = 1
    }
}
