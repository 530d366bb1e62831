using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.Control.Properties;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// View for a comment which is displayed inside a comment group.
    /// </summary>
    public class CommentTextBoxVM<T> : CommentTextBoxVM where T : CommentBase
    {
        /// <summary>
        /// The comment model which references this VM.
        /// </summary>
        private T _ReferencedModel;
        /// <inheritdoc/>
        public CommentTextBoxVM(T referenceModel, ToolBarVM toolBarVM) : base(toolBarVM)
        {
            // The model has to be set before IsEmpty is read, because IsEmpty reads the content
            // through ReferencedModel.
            ReferencedModel = referenceModel;
            // Only new, empty comments take the toolbar's current style; comments that already
            // have content keep their own formatting.
            if (IsEmpty)
            {
                Color = toolBarVM.TextColor;
                FontSize = toolBarVM.SelectedFontSize;
                FontFamily = toolBarVM.SelectedFontFamily;
            }
        }

        /// <summary>
        /// The comment model which references this VM.
        /// </summary>
        public T ReferencedModel
        {
            get { return _ReferencedModel; }
            set
            {
                if (_ReferencedModel != value)
                {
                    _ReferencedModel = value;
                    OnReferencedModelChanged();
                }
            }
        }
        /// <summary>
        /// Raises prop changed
        /// </summary>
        protected virtual void OnReferencedModelChanged()
        {
            RaisePropertyChanged("ReferencedModel");
        }

        /// <inheritdoc/>
        public override byte[] CommentValue
        {
            // Reads give null and writes are ignored while no model is attached, for example after
            // the model was removed.
            get => ReferencedModel?.CommentValue;
            set
            {
                if (ReferencedModel != null)
                    ReferencedModel.CommentValue = value;
            }
        }
        /// <inheritdoc/>
        public override string CommentTextValue
        {
            get => ReferencedModel?.CommentStartValue;
            set
            {
                if (ReferencedModel != null)
                    ReferencedModel.CommentStartValue = value;
            }
        }
        /// <inheritdoc/>
        public override string CommentHtmlValue
        {
            get => ReferencedModel?.CommentValueHtml;
            set
            {
                if (ReferencedModel != null)
                    ReferencedModel.CommentValueHtml = value;
            }
        }

        /// <summary>
        /// No question is asked here because the user has already confirmed in the window opened by
        /// OnDeleteClicked.
        /// </summary>
        public override void DeleteConfirmend()
        {
            RaiseDeleteMember();
        }

        /// <summary>
        /// Prompts the question wether to delete or not.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnDeleteClicked(object args)
        {
            CallQuestionWindowForDelete(Resources.RemoveCommentDialogWindowContent, "DeleteComment");
        }
    }
}
