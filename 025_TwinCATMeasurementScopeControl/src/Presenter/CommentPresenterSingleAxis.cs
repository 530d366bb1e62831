namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// Shows a linked comment as a cursor at the comment's time position on the Y axes of an axis
    /// group; the cursor carries the comment's name and follows the comment's changes.
    /// </summary>
    internal class CommentPresenterSingleAxis : CommentPresenterBase
    {
        public CommentPresenterSingleAxis(Comment comment)
            : base(comment)
        {
            ChartingMarker = new AttachableMarker(true);
            ChartingMarker.ShowAlways = true;
            ChartingMarker.AttachToAxis = true;
            ChartingMarker.ShowNameInHeader = true;
            Update();
            comment.PropertyChanged += Comment_PropertyChanged;
            ChartingMarker.MouseClick += ChartElement_Clicked;
        }

        /// <summary>The cursor on the chart.</summary>
        public AttachableMarker ChartingMarker { get; }

        private void Update()
        {
            ChartingMarker.Name = Comment.Name;
            ChartingMarker.RelatedValue = new ValueRangeItem(Comment.Position);
        }

        private void Comment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Comment.Position) || e.PropertyName == nameof(Comment.Name))
                SaveInvokation(() => Invoke(Update));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Comment.PropertyChanged -= Comment_PropertyChanged;
                ChartingMarker.MouseClick -= ChartElement_Clicked;
            }
        }
    }
}
