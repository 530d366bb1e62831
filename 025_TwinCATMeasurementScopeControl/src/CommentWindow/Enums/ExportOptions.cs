namespace TwinCAT.Measurement.Scope.Control.CommentWindow.Enums
{
    /// <summary>
    /// ExportOptions while export comments process
    /// </summary>
    public enum ExportOptions
    {
        /// <summary>
        /// export options : single so single file export in hierarchy form
        /// </summary>
        SingleFileHierarchy,
        /// <summary>
        /// export options : single so single file export in a simple ordered form
        /// </summary>
        SingleFileOrdered,
        /// <summary>
        /// export options : multiple so multiple files export in hierarchy form
        /// </summary>
        MultipleFilesHierarchy,
        /// <summary>
        /// export options : multiple so multiple files export in a simple ordered form
        /// </summary>
        MultipleFilesOrdered
    }
}
