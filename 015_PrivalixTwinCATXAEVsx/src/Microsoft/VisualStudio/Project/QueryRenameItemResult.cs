namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines a result if the item has been renamed : either nthing to do or we just performed 
    /// the operation
    /// </summary>
    public enum QueryRenameItemResult
    {
        /// <summary>
        /// : there name is the same everythings if fine, nothing to do
        /// </summary>
        NothingToDo,
        /// <summary>
        /// The rename operation is okay and it has been done
        /// </summary>
        Ok,
        /// <summary>
        /// The rename operation is forbidden
        /// </summary>
        Forbidden
    }
}
