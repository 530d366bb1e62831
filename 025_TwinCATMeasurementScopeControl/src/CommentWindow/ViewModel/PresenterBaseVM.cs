namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Data;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// The root of a comment window layout (the flat list or the hierarchy): the entries of one
    /// scope project, rebuilt by the layout when the project changes.
    /// </summary>
    public abstract class PresenterBaseVM : CommentContainerBaseVM, IDisposable
    {
        private ScopeProject _ScopeProject;

        protected PresenterBaseVM(ToolBarVM toolBarVM)
            : base(toolBarVM)
        {
            this.SubMember = new ObservableCollection<CommentBaseVM>();
            // Same lock as the comment groups, so comments may be added from another thread.
            BindingOperations.EnableCollectionSynchronization(this.SubMember, _lock);
        }

        public override bool CanAddSubMember => ScopeProject != null;

        /// <summary>
        /// The project shown; the layout is told before the old one goes (only when there was one)
        /// and after the new one is set.
        /// </summary>
        public ScopeProject ScopeProject
        {
            get { return _ScopeProject; }
            set
            {
                if (_ScopeProject != value)
                {
                    if (_ScopeProject != null)
                    {
                        OnBeforeScopeProjectChanged();
                    }
                    _ScopeProject = value;
                    OnScopeProjectChanged();
                }
            }
        }

        protected virtual void OnBeforeScopeProjectChanged()
        {
        }

        protected virtual void OnScopeProjectChanged()
        {
            RaisePropertyChanged(nameof(ScopeProject));
        }

        /// <summary>Brings the entry of the comment into view and gives it the focus.</summary>
        protected abstract void FocusComment(Comment comment);

        /// <summary>
        /// The members of the container that can hold comments: comment groups first, then the
        /// others by sort priority and name.
        /// </summary>
        protected static IEnumerable<MeasurementMemberContainerBase> GetOrderSubContainer(MeasurementMemberContainerBase container)
        {
            var containers = container.SubMember.OfType<MeasurementMemberContainerBase>().Where(IsCommentContainer).ToList();
            return containers.OfType<CommentGroup>().Cast<MeasurementMemberContainerBase>()
                .Concat(containers.Where(x => !(x is CommentGroup)).OrderBySortPrioAndName());
        }

        /// <summary>The container under the root (itself included) that holds the member, or null.</summary>
        protected static MeasurementMemberContainerBase FindParent(MeasurementMemberBase member, MeasurementMemberContainerBase root)
        {
            if (root.SubMember.Contains(member))
            {
                return root;
            }
            return root.SubMember.OfType<MeasurementMemberContainerBase>().Select(x => FindParent(member, x)).FirstOrDefault(x => x != null);
        }

        /// <summary>Lets go of the project (the layout removes its entries and handlers).</summary>
        public void Dispose()
        {
            ScopeProject = null;
        }
    }
}
