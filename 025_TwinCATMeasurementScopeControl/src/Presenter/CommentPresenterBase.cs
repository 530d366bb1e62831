namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// Presenter of a project comment in a chart.
    /// </summary>
    internal abstract class CommentPresenterBase : BasePresenter
    {
        protected CommentPresenterBase(Comment comment)
        {
            Comment = comment;
        }

        /// <summary>The comment shown.</summary>
        public Comment Comment { get; }

        protected override MeasurementMemberBase Model => Comment;
    }
}
