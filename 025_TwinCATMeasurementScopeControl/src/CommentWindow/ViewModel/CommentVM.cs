using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// View for a comment which is displayed inside a comment group.
    /// </summary>
    public class CommentVM : CommentTextBoxVM<Comment>
    {
        /// <summary>
        /// Handles the mouse click on the top of the comment grid.
        /// </summary>
        private ICommand _DateClicked;
        /// <inheritdoc/>
        public CommentVM(Comment commentM, ToolBarVM toolBarVM) : base(commentM, toolBarVM) { }


        /// <summary>
        /// If the comment top is clicked this event will get called.
        /// </summary>
        public ICommand DateClicked
        {
            get
            {
                if (_DateClicked == null)
                {
                    _DateClicked = new RelayCommand(OnDateClicked);
                }
                return _DateClicked;
            }
        }
        /// <summary>
        /// Raises the <see cref="CommentBaseVM.GoToPosition"/> event when the comment is linked.
        /// </summary>
        /// <param name="args"></param>
        private void OnDateClicked(object args)
        {
            // Unlinked comments have no chart position, so clicking them does nothing.
            if (ReferencedModel?.IsLinked ?? false)
            {
                RaiseGoToPosition(ReferencedModel.Position);
            }
        }

        /// <inheritdoc/>
        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();
            // The expansion state is written back to the model so it is kept, and nothing is
            // written while no model is attached.
            if (ReferencedModel != null)
                ReferencedModel.IsExpanded = IsExpanded;
        }

        /// <inheritdoc/>
        protected override void OnReferencedModelChanged()
        {
            // The expansion state comes from the new model before the change is raised; with no
            // model the comment is shown collapsed.
            IsExpanded = ReferencedModel?.IsExpanded ?? false;
            base.OnReferencedModelChanged();
        }
    }
}
