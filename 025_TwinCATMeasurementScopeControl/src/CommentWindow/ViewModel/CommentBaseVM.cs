/*
 * Base view model for one entry in the comment tree, holding the toolbar it works with, the
 * expanded and delete-allowed flags, and lazily created commands that bind the UI to overridable
 * handlers. Subclasses must decide whether sub-members can be added and what a delete click does.
 * The usual delete path runs from the DeleteClicked command to the subclass's OnDeleteClicked,
 * then CallQuestionWindowForDelete, and on OK to DeleteConfirmend. Parents hear of a deletion or a
 * navigation request through the DeleteMember and GoToPosition events, which subclasses raise.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.Control.Properties;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// Abstract, so only concrete comment or container view models are ever built from it.
    /// </summary>
    public abstract class CommentBaseVM : ModelBase
    {
        /// <summary>
        /// Referenzvariable
        /// </summary>
        private ToolBarVM _ToolBarVM;
        private System.Windows.Input.ICommand _DeleteClicked;
        private bool _CanDelete;
        private bool _IsExpanded;
        private System.Windows.Input.ICommand _AddNewCommentGroup;
        private System.Windows.Input.ICommand _AddNewComment;

        public event EventHandler DeleteMember;
        public event EventHandler<PositionEventArgs> GoToPosition;

        public CommentBaseVM(ToolBarVM toolBarVM)
        {
            // Assigned through the property, so a PropertyChanged for ToolBarVM is raised at
            // construction when the argument is not null.
            ToolBarVM = toolBarVM;
        }

        /// <summary>
        /// Toolbar
        /// </summary>
        public ToolBarVM ToolBarVM
        {
            get
            {               
                return _ToolBarVM;
            }
            set
            {
                // Change notifications are raised only on an actual change, so assigning the same
                // value repeatedly triggers no UI updates; the same guard is used by CanDelete and
                // IsExpanded.
                if (this._ToolBarVM != value)
                {
                    this._ToolBarVM = value;
                    this.OnToolBarVMChanged();
                }
            }
        }
        private void OnToolBarVMChanged()
        {
            RaisePropertyChanged(nameof(ToolBarVM));
        }

        public System.Windows.Input.ICommand DeleteClicked
        {
            get
            {
                // Each command is created on first read and then cached, so every binding shares
                // one command instance bound to the handler.
                if (this._DeleteClicked == null)
                    this._DeleteClicked = new RelayCommand(new System.Action<object>(this.OnDeleteClicked));
                return this._DeleteClicked;
            }
        }

        public bool CanDelete
        {
            get
            {
                return this._CanDelete;
            }
            set
            {
                if (this._CanDelete != value)
                {
                    this._CanDelete = value;
                    this.OnCanDeleteChanged();
                }
            }
        }
        private void OnCanDeleteChanged()
        {
            this.RaisePropertyChanged(nameof(CanDelete));
        }

        public bool IsExpanded
        {
            get
            {
                return this._IsExpanded;
            }
            set
            {
                if (this._IsExpanded != value)
                {
                    this._IsExpanded = value;
                    this.OnIsExpandedChanged();
                }
            }
        }
        /// <summary>
        /// Virtual so subclasses can react to expanding or collapsing; an override should still
        /// call this base to keep the IsExpanded notification.
        /// </summary>
        protected virtual void OnIsExpandedChanged()
        {
            this.RaisePropertyChanged(nameof(IsExpanded));
        }

        /// <summary>
        /// Each subclass supplies whether sub-members may be added under this entry.
        /// </summary>
        public abstract bool CanAddSubMember
        {
            get;
        }

        public System.Windows.Input.ICommand AddNewCommentGroup
        {
            get
            {
                if (this._AddNewCommentGroup == null)
                    this._AddNewCommentGroup = new RelayCommand(new System.Action<object>(this.OnAddNewCommentGroup));
                return this._AddNewCommentGroup;
            }
        }
        /// <summary>
        /// Does nothing here, so the AddNewCommentGroup command has no effect unless a subclass
        /// overrides it; the same holds for OnAddNewComment.
        /// </summary>
        protected virtual void OnAddNewCommentGroup(object args)
        {
        }

        public System.Windows.Input.ICommand AddNewComment
        {
            get
            {
                if (this._AddNewComment == null)
                    this._AddNewComment = new RelayCommand(new System.Action<object>(this.OnAddNewComment));
                return this._AddNewComment;
            }
        }
        protected virtual void OnAddNewComment(object args)
        {
        }

        /// <summary>
        /// Wraps the position in PositionEventArgs; with no subscribers nothing happens.
        /// </summary>
        protected void RaiseGoToPosition(long position)
        {
            GoToPosition?.Invoke(this, new PositionEventArgs(position));
        }

        protected void RaiseDeleteMember()
        {
            DeleteMember?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reached from CallQuestionWindowForDelete only after the user confirms; the base does
        /// nothing, so the removal itself belongs to overrides.
        /// </summary>
        public virtual void DeleteConfirmend()
        {

        }

        protected abstract void OnDeleteClicked(object args);

        protected void CallQuestionWindowForDelete(string windowContent, string name)
        {
            // The question goes to the manager registered under the ScopeProject type, offering OK
            // and Cancel with OK as the standard answer.
            StandardAnswer sa = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
             new OKCancelQuestion(Resources.RemoveCommentDialogWindowTitle, windowContent, name, StandardAnswers.OK)) as StandardAnswer;
            // A cancel, or any reply that is not a StandardAnswer (the cast then yields null),
            // leaves the member untouched.
            if (sa != null && sa.Result == StandardAnswers.OK)
            {
                DeleteConfirmend();
            }
        }
    }
}
