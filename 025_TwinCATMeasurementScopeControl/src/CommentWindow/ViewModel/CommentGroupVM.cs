using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.Helper;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.Properties;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// Represents a group of comments in the comment window.
    /// </summary>
    public class CommentGroupVM : CommentContainerBaseVM
    {
        private ObservableCollection<CommentGroupBarItemVM> _CommentGroupBar;
        private MeasurementMemberContainerBase _ReferencedModel;

        /// <summary>
        /// Creates a new comment group.
        /// </summary>
        /// <param name="referencedModel"></param>
        /// <param name="toolBar"></param>
        public CommentGroupVM(MeasurementMemberContainerBase referencedModel, ToolBarVM toolBar) : base(toolBar)
        {
            // The project root is never deletable as a group; every other referenced model starts
            // deletable until UpdateCanDelete recomputes it from the bar and sub members.
            CanDelete = !(referencedModel is ScopeProject);

            CommentGroupBar = new ObservableCollection<CommentGroupBarItemVM>();
            ToolBarVM = toolBar;

            ReferencedModel = referencedModel;
            this.SubMember = new ObservableCollection<CommentBaseVM>();
            // Both collections share one lock so the WPF binding engine can read them while
            // another thread adds or removes items.
            BindingOperations.EnableCollectionSynchronization(this.SubMember, _lock); // Allows to create Comments on a differend Thread (for example on a HardwareChanged-Event)
            BindingOperations.EnableCollectionSynchronization(this.CommentGroupBar, _lock);
        }

        public override bool CanAddSubMember => true;

        /// <summary>
        /// The name fo all parent comment groups. This will be displayed in the header.
        /// </summary>
        public ObservableCollection<CommentGroupBarItemVM> CommentGroupBar
        {
            get { return _CommentGroupBar; }
            set
            {
                if (_CommentGroupBar != value)
                {
                    _CommentGroupBar = value;
                    OnCommentGroupBarChanged();
                }
            }
        }
        private void OnCommentGroupBarChanged()
        {
            RaisePropertyChanged("CommentGroupBar");
        }

        /// <summary>
        /// Will add a <see cref="CommentGroupBarItemVM"/> to the bar.
        /// </summary>
        /// <param name="breadCrumpItem"></param>
        /// <param name="setVisiblity"></param>
        internal void AddBreadCrumpItem(CommentGroupBarItemVM breadCrumpItem, bool setVisiblity = true)
        {
            // Only the newest bar item hides its arrow, so the previous last item gets its arrow
            // shown before the new one is appended.
            if (CommentGroupBar.Any())
            {
                CommentGroupBar.Last().IsArrowVisible = Visibility.Visible;
            }
            CommentGroupBar.Add(breadCrumpItem);
            // Passing false keeps the arrow state the item already had, which is used when bar
            // items are moved between groups.
            if (setVisiblity)
            {
                breadCrumpItem.IsArrowVisible = Visibility.Hidden;
            }
            breadCrumpItem.OnArrowClicked += BreadCrumpItem_OnArrowClicked;
            // Each bar item's model is watched so removals anywhere along the bar path can update
            // this group; the handlers are detached again in _RemoveBreadCrumpItem.
            breadCrumpItem.ReferencedModel.MemberContentChanged += ReferencedModel_MemberContentChanged;
            UpdateCanDelete();
            CheckLastArrowState();
        }
        /// <summary>
        /// Removes a <see cref="CommentGroupBarItemVM"/> from the bar.
        /// </summary>
        /// <param name="breadCrumpItem"></param>
        private void RemoveBreadCrumpItem(CommentGroupBarItemVM breadCrumpItem)
        {
            CommentGroupBar.Remove(breadCrumpItem);
            _RemoveBreadCrumpItem(breadCrumpItem);

            UpdateCanDelete();
            CheckLastArrowState();
        }
        /// <summary>
        /// Updates the parameter <see cref="CommentBaseVM.CanDelete"/>.
        /// </summary>
        private void UpdateCanDelete()
        {
            CanDelete = ValidateCanDelete();
        }
        /// <summary>
        /// Checks if the parameter <see cref="CommentBaseVM.CanDelete"/> should be true.
        /// </summary>
        /// <returns></returns>
        private bool ValidateCanDelete()
        {
            //if the project comment is not shown the model can also be deleted if no submember can be deleted.
            if (CommentGroupBar.Count > 0 && !(CommentGroupBar.Last().ReferencedModel is ScopeProject))
                return true;

            return SubMember.Any(IsDeletable);
        }
        /// <summary>
        /// Removes  a breadcrump item without canceling the arrow clicked.
        /// </summary>
        /// <param name="breadCrumpItem"></param>
        private void _RemoveBreadCrumpItem(CommentGroupBarItemVM breadCrumpItem)
        {
            // Only the event handlers are detached here; the item stays in the bar, which lets
            // callers loop over CommentGroupBar without changing it.
            breadCrumpItem.OnArrowClicked -= BreadCrumpItem_OnArrowClicked;
            breadCrumpItem.ReferencedModel.MemberContentChanged -= ReferencedModel_MemberContentChanged;

        }

        /// <summary>
        /// If the model of this viewmodel.
        /// Clicking on the root Comment-Navigation-Bar will show the submember of this <see cref="MeasurementMemberContainerBase"/>
        /// </summary>
        public MeasurementMemberContainerBase ReferencedModel
        {
            get { return _ReferencedModel; }
            set
            {
                if (_ReferencedModel != value)
                {
                    // The old model's bar subscriptions and child references are released before
                    // the new model is stored, so no events from the old model reach this group.
                    if (_ReferencedModel != null)
                        OnBeforeReferencedModelChanged();

                    _ReferencedModel = value;

                    if (_ReferencedModel != null)
                        OnReferencedModelChanged();
                }
            }
        }
        private void OnBeforeReferencedModelChanged()
        {
            RaisePropertyChanged("ReferencedModel");

            // Iterates backwards although nothing is removed from the collection, so the order has
            // no effect on the result.
            for (int i = CommentGroupBar.Count - 1; i >= 0; i--)
                _RemoveBreadCrumpItem(CommentGroupBar[i]);

            foreach (var item in SubMember)
            {
                if (item is CommentVM commentVM)
                {
                    commentVM.ReferencedModel = null;
                }
                else if (item is CommentGroupVM groupVM)
                {
                    groupVM.ReferencedModel = null;
                }
            }
        }
        private void OnReferencedModelChanged()
        {
            RaisePropertyChanged("ReferencedModel");
            CommentGroup cG = ReferencedModel as CommentGroup;
            // Models that are not a CommentGroup have no stored expansion state, so their groups
            // always start expanded.
            IsExpanded = cG == null || cG.IsExpanded;
        }

        /// <summary>
        /// Adds a new comment to the collection in a correct order.
        /// </summary>
        /// <param name="viewModel"></param>
        internal void AddSubMember(CommentBaseVM viewModel)
        {
            // Handlers are attached before insertion so the member can report delete or
            // go-to-position as soon as it is visible; RemoveSubMember detaches them again.
            viewModel.DeleteMember += Comment_DeleteMember;
            viewModel.GoToPosition += Comment_GoToPosition;
            SubMember.Insert(FindInsertIndex(viewModel), viewModel);
            UpdateCanDelete();
            CheckLastArrowState();
        }
        /// <summary>
        /// Finds the insert index for the new view model.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected int FindInsertIndex(CommentBaseVM viewModel)
        {
            // Comments are kept before all groups: a new comment goes in front of the first group,
            // or at the end if there is none.
            if (viewModel is CommentVM)
            {
                for (int i = 0; i < SubMember.Count; i++)
                {
                    if (SubMember[i] is CommentGroupVM)
                        return i;
                }
            }
            else if (viewModel is CommentGroupVM groupVM)
            {
                // Comment groups are placed before groups of other containers; any other group is
                // appended at the end.
                if (groupVM.ReferencedModel is CommentGroup)
                {
                    //Searches for the first group submember that is no comment container.
                    for (int i = 0; i < SubMember.Count; i++)
                    {
                        if (SubMember[i] is CommentGroupVM viewModel1 && !(viewModel1.ReferencedModel is CommentGroup))
                            return i;
                    }
                }
            }

            // Also the result for an empty collection, so the first member is inserted at index 0.
            return SubMember.Count;
        }
        /// <summary>
        /// Removes the submember.
        /// </summary>
        /// <param name="viewModel"></param>
        protected void RemoveSubMember(CommentBaseVM viewModel)
        {
            viewModel.DeleteMember -= Comment_DeleteMember;
            viewModel.GoToPosition -= Comment_GoToPosition;
            SubMember.Remove(viewModel);
            UpdateCanDelete();
            CheckLastArrowState();
        }

        /// <summary>
        /// Checks if the delete button should be clickable for the viewModel.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private static bool IsDeletable(CommentBaseVM viewModel)
        {
            // Anything that is neither a comment nor a group is never deletable.
            if (viewModel is CommentVM)
                return true;
            else if (viewModel is CommentGroupVM groupVM)
                return !(groupVM.ReferencedModel is ScopeProject);

            return false;
        }
        /// <summary>
        /// Counts every MeasurementMember that cönntains comment container somewhere.
        /// </summary>
        /// <param name="mmb"></param>
        /// <returns></returns>
        private int GetSubCommentContainerCount(MeasurementMemberContainerBase mmb)
        {
            return mmb.SubMember.Count(IsCommentContainer);
        }

        #region Handling Comment Transition

        /// <summary>
        /// The arrow of an clicked item is either clicked which means a group will open below it,
        /// or the arrow has a direction to the bar which means that the first comment will be opend.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BreadCrumpItem_OnArrowClicked(object sender, EventArgs e)
        {
            if (sender is CommentGroupBarItemVM item)
            {
                // A downward arrow means a child group is already shown below, so clicking
                // collapses it back into this group.
                if (item.ArrowToBottom)
                    CloseGroup(item);
                else
                    OpenGroup(item);

            }
        }
        /// <summary>
        /// Will open a new group for a <see cref="CommentGroupBarItemVM"/>.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal void OpenGroup(CommentGroupBarItemVM item)
        {
            // Expects item to be followed by at least one bar item; the next item's model becomes
            // the new child group's model. Example: bar A,B,C with item A gives a child for B
            // holding bar B,C while this bar keeps A.
            int insertIndex = CommentGroupBar.IndexOf(item);
            CommentGroupVM groupVM = new CommentGroupVM(CommentGroupBar[insertIndex + 1].ReferencedModel, ToolBarVM);
            while (insertIndex + 1 < CommentGroupBar.Count)
            {
                // The bar item is added to the child before it is removed here, and each removal
                // shifts the next item to insertIndex + 1 until only item is left.
                groupVM.AddBreadCrumpItem(CommentGroupBar[insertIndex + 1], false);
                RemoveBreadCrumpItem(CommentGroupBar[insertIndex + 1]);
            }
            // ToList takes a snapshot because RemoveSubMember changes SubMember during the loop.
            foreach (var subMember in SubMember.ToList())
            {
                groupVM.AddSubMember(subMember);
                RemoveSubMember(subMember);
            }
            AddSubMember(groupVM);
        }
        /// <summary>
        /// When pressing the arrow that shows to its parrent group this method will be called.
        /// </summary>
        /// <param name="item"></param>
        private void CloseGroup(CommentGroupBarItemVM item)
        {
            //Every Bar Item and SubMemeber of the first submember needs to be added to this group and the child group should be removed.
            CommentGroupVM first = SubMember[0] as CommentGroupVM; //there should be only one submember in a group if one of them is a group itself.
            // Removing the child first lets its bar items and members move back here; afterwards
            // its model is cleared so its subscriptions are released.
            RemoveSubMember(first);
            foreach (var item2 in first.CommentGroupBar)
            {
                AddBreadCrumpItem(item2, false);
            }

            foreach (var item2 in first.SubMember.ToList())
            {
                first.RemoveSubMember(item2);
                AddSubMember(item2);
            }

            first.ReferencedModel = null;
        }
        #endregion

        /// <summary>
        /// If the event was executed by any container which can get an child container removed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReferencedModel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (sender is MeasurementMemberContainerBase parent)
            {
                foreach (var item in e.Removed)
                    MemberRemoved(parent, item);
            }
        }
        /// <summary>
        /// Will be called if a member is removed or changed.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="removed"></param>
        private void MemberRemoved(MeasurementMemberContainerBase parent, MeasurementMemberBase removed)
        {
            if (IsCommentContainer(removed) && removed is MeasurementMemberContainerBase containerRemoved)
            {
                // A removed container directly under the last bar model is only shown as a sub
                // group, so just that group view model is dropped.
                if (parent == CommentGroupBar.Last().ReferencedModel)
                {
                    //Removing the GrrupComment
                    CommentGroupVM group = FindCommentGroupVM(removed) as CommentGroupVM; //should be one since the subMember property updates on a child clear
                    if (group == null)
                        return; //Could happen when the submember propery change is executed before the breadcrump remove.
                    group.ReferencedModel = null;
                    RemoveSubMember(group);
                }
                else if (ModelExitsInCommentGroupBar(removed))
                {
                    //Clear all Submember
                    for (int i = SubMember.Count - 1; i >= 0; i--)
                    {
                        var item = SubMember[i];
                        if (item is CommentGroupVM groupVM)
                        {
                            groupVM.ReferencedModel = null;
                        }
                        else if (item is CommentVM commentVM)
                        {
                            commentVM.ReferencedModel = null;
                        }
                        RemoveSubMember(item);
                    }
                    CommentGroupBarItemVM barItem = FindBarItem(containerRemoved);
                    int removeIndex = CommentGroupBar.IndexOf(barItem);
                    for (int i = CommentGroupBar.Count - 1; i >= removeIndex; i--)
                    {
                        RemoveBreadCrumpItem(CommentGroupBar[i]);
                    }
                }
            }
            else if (removed is Comment c)
            {
                CommentVM commentVM = FindCommentVM(c);
                if (commentVM == null)
                    return;
                commentVM.ReferencedModel = null;
                RemoveSubMember(commentVM);
            }
        }

        /// <summary>
        /// Changes the displayed arrow in the comment navigation bar.
        /// </summary>
        private void CheckLastArrowState()
        {
            // Last() throws on an empty bar, so the bar must hold an item before members are added
            // or removed.
            CommentGroupBarItemVM lastItem = CommentGroupBar.Last();
            // The arrow points down only when the single sub member is a group, which is the state
            // that CloseGroup expects.
            lastItem.ArrowToBottom = this.SubMember.Count == 1 && !(this.SubMember[0] is CommentVM);
            lastItem.IsArrowVisible = lastItem.ArrowToBottom ? Visibility.Visible : Visibility.Hidden;
        }

        #region Delete
        /// <summary>
        /// When the user confirmed the delete of a comment only the last bar item needs to be removed.
        /// </summary>
        public override void DeleteConfirmend()
        {
            MeasurementMemberContainerBase barM = CommentGroupBar.Last().ReferencedModel;
            // Containers that are not comment groups are not removed themselves; only their
            // comments and comment groups are deleted.
            if (!(barM is CommentGroup))
            {
                //clear all submemeber
                DeleteAllCommentSubmember(barM);
            }
            // When the shown model is this group's own model, the parent handles removing this
            // group.
            if (ReferencedModel == barM)
            {
                RaiseDeleteMember();
                return;
            }

            if (barM is CommentGroup commentGroup)
            {
                // A comment group is removed from the model one level up in the bar; the resulting
                // MemberContentChanged event then updates the view models.
                CommentGroupBar[CommentGroupBar.Count - 2].ReferencedModel.RemoveMember(commentGroup);
            }
            else
                RemoveBreadCrumpItem(CommentGroupBar.Last());
        }
        #endregion

        /// <summary>
        /// tries to find the <see cref="CommentGroupBarItemVM"/> that references the <see cref="ReferencedModel"/> param
        /// </summary>
        /// <param name="referenceModel"></param>
        /// <returns></returns>
        private CommentGroupBarItemVM FindBarItem(MeasurementMemberContainerBase referenceModel)
        {
            foreach (var item in CommentGroupBar)
            {
                if (item.ReferencedModel == referenceModel)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// Tries to Find the CommentVM which references the <see cref="Comment"/>.
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        private CommentVM FindCommentVM(Comment comment)
        {
            foreach (CommentVM commentVM in SubMember.OfType<CommentVM>())
            {
                if (commentVM.ReferencedModel == comment)
                    return commentVM;
            }
            return null;
        }

        #region ApiMembers

        ///<inheritdoc></inheritdoc>
        protected override void OnAddNewCommentGroup(object args)
        {
            CommentGroupBar.Last().ReferencedModel.AddMember(new CommentGroup());
        }
        ///<inheritdoc></inheritdoc> 
        protected override void OnAddNewComment(object args)
        {
            Comment c = CommentGroupBar.Last().ReferencedModel.AddComment();
            FocusHelper.RaiseFocus(this, c);
        }
        /// <summary>
        /// Deletes all SubMember viewmodels when the container is deleted.
        /// </summary>
        public void DeleteApiMemberVMs()
        {
            MeasurementMemberContainerBase memberContainerBase = CommentGroupBar.Last().ReferencedModel;
            DeleteAllCommentSubmember(memberContainerBase);
            foreach (var item in CommentGroupBar)
            {
                _RemoveBreadCrumpItem(item);
            }

            RaiseDeleteMember();
        }

        /// <summary>
        /// Deletes all comments from the collection.
        /// </summary>
        /// <param name="model"></param>
        private void DeleteAllCommentSubmember(MeasurementMemberContainerBase model)
        {
            // Snapshots with ToArray because RemoveMemberRange changes the collection that
            // GetSubMember reads from.
            model.RemoveMemberRange(model.GetSubMember<Comment>().ToArray());
            model.RemoveMemberRange(model.GetSubMember<CommentGroup>().ToArray());

            // Child groups delete their own content recursively; ToList keeps the loop stable if a
            // child's delete event removes it from SubMember.
            foreach (var item in this.SubMember.OfType<CommentGroupVM>().ToList())
            {
                item.DeleteApiMemberVMs();
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Checks if the spezified model is inside the bar.
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        private bool ModelExitsInCommentGroupBar(MeasurementMemberBase member)
        {
            foreach (var item in this.CommentGroupBar)
            {
                if (item.ReferencedModel == member)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the position of the chart that is connected this this comment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Comment_GoToPosition(object sender, PositionEventArgs e)
        {
            if (ReferencedModel is Chart chart)
            {
                chart.StopDisplay();
                // Live display is stopped first so the jump stays in place; 0.2 is passed as the
                // offset for the target position.
                chart.JumpToWithOffset(e.Position, 0.2);
            }
            else if (ReferencedModel is ScopeProject proj)
            {
                foreach (var item in proj.GetSubMember<Chart>())
                {
                    item.StopDisplay();
                    item.JumpToWithOffset(e.Position, 0.2);
                }
            }
            else
                RaiseGoToPosition(e.Position);
        }

        /// <summary>
        /// Will get Called when a submember comment should be removed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Comment_DeleteMember(object sender, EventArgs e)
        {
            MeasurementMemberContainerBase model = CommentGroupBar.Last().ReferencedModel;
            if (sender is CommentVM commentVM)
            {
                model.RemoveMember(commentVM.ReferencedModel);
            }
            else if (sender is CommentGroupVM groupVM)
            {
                if (groupVM.ReferencedModel is CommentGroup containerM)
                {
                    model.RemoveMember(containerM);
                }
                else
                {
                    // Groups without a CommentGroup model have nothing to remove in the model, so
                    // only the view model is dropped.
                    RemoveSubMember(groupVM);
                }
            }
        }
        #endregion
    }
}
