/*
 * Keeps a flat, ordered list of comment view models for every comment in the current scope
 * project, however deeply the comment is nested. The order is the project's direct comments, then
 * comments inside comment groups, then comments of sub containers in their sort order. When the
 * project is attached, the list is built once. After that, the project's change events insert or
 * remove entries at their ordered positions. All edits to SubMember hold the shared
 * CommentContainerBaseVM._lock.
 */
namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model;

    public class FreeFormPresenterVM : PresenterBaseVM
    {
        public FreeFormPresenterVM(ToolBarVM tempToolBarVM)
            : base(tempToolBarVM)
        {
        }

        protected override void FocusComment(Comment comment)
        {
            CommentVM first = SubMember.OfType<CommentVM>().Where(member => member.ReferencedModel == comment).FirstOrDefault();
            if (first != null)
                first.AutoFocus = true;
        }

        protected override void OnBeforeScopeProjectChanged()
        {
            // Handlers are detached from the old project and toolbar before the base switches
            // projects, so events from the old project no longer reach this list.
            this.ToolBarVM.AddMember -= ToolBarVM_AddMember;
            ScopeProject.SubMemberContentChanged -= ScopeProject_SubMemberContentChanged;
            ScopeProject.MemberContentChanged -= ScopeProject_MemberContentChanged;

            //Remove References to old Data
            foreach(CommentVM commentVM in SubMember.ToArray())
            {
                // Iterating over an array copy lets RemoveCommentVM take entries out of SubMember
                // during the loop; each removal also detaches that view model's handlers.
                RemoveCommentVM(commentVM);
            }

            base.OnBeforeScopeProjectChanged();
        }

        protected override void OnScopeProjectChanged()
        {
            // Adding is offered only while a project is attached.
            this.ToolBarVM.CanAdd = ScopeProject != null;

            if (ScopeProject != null)
            {
                this.ToolBarVM.AddMember += ToolBarVM_AddMember;
                ScopeProject.SubMemberContentChanged += ScopeProject_SubMemberContentChanged;
                ScopeProject.MemberContentChanged += ScopeProject_MemberContentChanged;
                ConstructForm(ScopeProject);
            }

            base.OnScopeProjectChanged();
        }

        private void ToolBarVM_AddMember(object sender, EventArgs e)
        {
            // AddComment changes the project. FocusComment can mark the new comment only if its
            // view model is already in SubMember by then; otherwise nothing is focused.
            Comment comment = ScopeProject.AddComment();
            FocusComment(comment);
        }

        private void ConstructForm(MeasurementMemberContainerBase mmb)
        {
            if(mmb == null)
            {
                return;
            }

            foreach (Comment comment in GetCommentsRecursive(mmb))
            {
                AddCommentVM(comment);
            }
        }

        /// <summary>
        /// Takes the members carried by a change event. It yields the comments among them first,
        /// then every comment inside the comment groups among them, then those of their
        /// ScopeMemberContainerBase items ordered by OrderBySortPrioAndName. An added or removed
        /// group or container therefore carries all comments beneath it.
        /// </summary>
        private static IEnumerable<Comment> GetCommentsRecursive(IEnumerable<MeasurementMemberBase> member)
        {
            //First Handover Comments
            foreach(Comment comment in member.OfType<Comment>())
            {
                yield return comment;
            }

            //Second Handover Comments within Comment Groups
            foreach(CommentGroup commentGroup in member.OfType<CommentGroup>())
            {
                // The cast sends the group to the container overload below.
                foreach(Comment groupComment in GetCommentsRecursive((MeasurementMemberContainerBase)commentGroup))
                {
                    yield return groupComment;
                }
            }

            //Put SubContainers in the Right Ordering
            foreach(MeasurementMemberContainerBase subContainer in(member.OfType<ScopeMemberContainerBase>()).OrderBySortPrioAndName())
            {
                foreach (Comment subContainerComment in GetCommentsRecursive(subContainer))
                {
                    yield return subContainerComment;
                }
            }
        }

        /// <summary>
        /// Yields the container's own comments first, then recurses depth first into its sub
        /// containers in GetOrderSubContainer order. FindInsertIdx relies on this being the order
        /// the list was built in.
        /// </summary>
        private static IEnumerable<Comment> GetCommentsRecursive(MeasurementMemberContainerBase container)
        {
            //First Yield comments from normal collection
            foreach (Comment comment in container.GetSubMember<Comment>())
            {
                yield return comment;
            }

            //Put SubContainers in the Right Ordering
            foreach (MeasurementMemberContainerBase subContainer in GetOrderSubContainer(container))
            {
                foreach (Comment subContainerComment in GetCommentsRecursive(subContainer))
                {
                    yield return subContainerComment;
                }
            }
        }

        private void ScopeProject_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            // The project's own changes come through MemberContentChanged (041 raises both).
            if (e.Container == ScopeProject) return;
            AddComments(e.Added);

            RemoveComments(e.Removed);
        }

        private void ScopeProject_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            AddComments(e.Added);

            RemoveComments(e.Removed);
        }

        private void RemoveComments(MeasurementMemberBase[] Removed)
        {
            foreach(Comment comment in GetCommentsRecursive(Removed))
            {
                RemoveCommentM(comment);
            }
        }

        /// <summary>
        /// Each comment is inserted at its ordered position rather than appended, so the flat list
        /// keeps the project order.
        /// </summary>
        private void AddComments(MeasurementMemberBase[] Added)
        {
            foreach(Comment comment in GetCommentsRecursive(Added))
            {
                InsertCommentVM(comment);
            }
        }

        private void InsertCommentVM(Comment model)
        {
            AddCommentVM(model, FindInsertIdx(model));
        }

        /// <summary>
        /// Walks the project's full ordered comment sequence in step with SubMember. For each
        /// listed view model, it advances until that model is met; if the new model shows up first,
        /// its index is the answer. Example: ordered A, B, C with A and C listed, inserting B. At
        /// i=0 the sequence yields A, which matches, so the loop moves on. At i=1 it yields B,
        /// which is not C but is the model, so the result is 1.
        /// </summary>
        private int FindInsertIdx(Comment model)
        {
            // The shared lock keeps SubMember from changing while the index is worked out.
            lock (CommentContainerBaseVM._lock)
            {
                IEnumerator<Comment> comments = GetCommentsRecursive((MeasurementMemberContainerBase)ScopeProject).GetEnumerator();
                for (int i = 0; i < SubMember.Count; i++)
                {
                    while (comments.MoveNext() && ((CommentVM)(SubMember[i])).ReferencedModel != comments.Current)
                    {
                        if (comments.Current == model)
                        {
                            return i;
                        }
                    }
                }
                // If the model comes after every listed comment, or is never met, it is appended.
                return SubMember.Count;
            }
        }

        /// <summary>
        /// The default Int32.MaxValue, like any index at or past the end, appends.
        /// </summary>
        private void AddCommentVM(Comment model, int insertIdx = Int32.MaxValue)
        {
            CommentVM commentVM = new CommentVM(model, this.ToolBarVM);

            // RemoveCommentVM undoes these subscriptions.
            commentVM.GoToPosition += CommentVM_GoToPosition;
            commentVM.DeleteMember += CommentVM_DeleteMember;

            lock (CommentContainerBaseVM._lock)
            {
                if (insertIdx >= SubMember.Count)
                {
                    SubMember.Add(commentVM);
                }
                else
                {
                    SubMember.Insert(insertIdx, commentVM);
                }
            }
        }

        private void RemoveCommentVM(CommentVM viewModel)
        {
            if(viewModel == null)
            {
                return;
            }

            viewModel.GoToPosition -= CommentVM_GoToPosition;
            viewModel.DeleteMember -= CommentVM_DeleteMember;

            lock (CommentContainerBaseVM._lock)
            {
                SubMember.Remove(viewModel);
            }
        }

        private void RemoveCommentM(Comment model)
        {
            // If no view model references the model, null is passed, and RemoveCommentVM returns
            // without changing anything.
            RemoveCommentVM(SubMember.OfType<CommentVM>().FirstOrDefault(x => x.ReferencedModel == model));
        }

        internal void CommentVM_GoToPosition(object sender, PositionEventArgs e)
        {
            if (ScopeProject != null)
            {
                // Every chart returned for the project stops its display and jumps to the
                // comment's position.
                foreach (Chart chart in ScopeProject.GetSubMember<Chart>())
                {
                    chart.StopDisplay();
                    chart.JumpToWithOffset(e.Position, 0.2);
                }
            }
        }

        internal void CommentVM_DeleteMember(object sender, EventArgs e)
        {
            CommentVM commentVM = sender as CommentVM;
            if (commentVM != null)
            {
                // Only the model is removed from its parent container; the list entry is left to
                // RemoveComments, which runs on the project's change events.
                FindParent(commentVM.ReferencedModel, ScopeProject).RemoveMember(commentVM.ReferencedModel);
            }
        }
    }
}
