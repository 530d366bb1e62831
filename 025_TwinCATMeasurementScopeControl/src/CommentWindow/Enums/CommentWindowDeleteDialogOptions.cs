namespace TwinCAT.Measurement.Scope.Control.CommentWindow.Enums
{
    /// <summary>
    /// DialogOptions while dialog to delete comment
    /// </summary>
    public enum CommentWindowDeleteDialogOptions
    {
        /// <summary>
        /// delete comment confirmed
        /// </summary>
        DeleteCommentConfirmed,

        /// <summary>
        /// dialog cancelled
        /// </summary>
        DeleteCommentCancelled
    }
}
