/*
 * Shows the project's comments as a tree of group view models under a single root group for the
 * project. Chains of containers that lead to comments without branching are folded into one group,
 * with the chain shown as breadcrumb items; branching points become nested groups. Attaching a
 * project builds the whole tree through CreateTreeItem. After that, added comments and containers
 * are placed by building a container path from the project downward and following it through
 * existing groups and breadcrumbs. Containers with no comments are left out, except comment
 * groups.
 */
namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.ProjectBase;

    public class HierarchyFormPresenterVM : PresenterBaseVM
    {
        /// <summary>
        /// The root group for the project. All incremental additions start from it, and it is null
        /// while no project is attached.
        /// </summary>
        private CommentGroupVM _ProjectViewModel;

        public HierarchyFormPresenterVM(ToolBarVM tempToolBarVM)
            : base(tempToolBarVM)
        {
        }

        protected override void FocusComment(Comment comment)
        {
            // Searches the whole tree depth first, not just the top level.
            CommentVM commentVM = FindCommentVM(comment, SubMember);
            if (commentVM != null)
                commentVM.AutoFocus = true; 
        }

        protected override void OnBeforeScopeProjectChanged()
        {
            base.OnBeforeScopeProjectChanged();

            // A non-null root means a project was attached and its handlers were subscribed.
            if (_ProjectViewModel != null)
            {
                ScopeProject.SubMemberContentChanged -= ScopeProject_SubMemberContentChanged;
                ScopeProject.MemberContentChanged -= ScopeProject_MemberContentChanged;
                RemoveSubMember(_ProjectViewModel);
                _ProjectViewModel = null;
            }
        }

        protected override void OnScopeProjectChanged()
        {
            if (ScopeProject != null)
            {
                Stack<MeasurementMemberContainerBase> parentStack;
                List<CommentBaseVM> childElements;
                CreateTreeItem(ScopeProject, out parentStack, out childElements);

                // The project goes on top so it becomes the root's first breadcrumb item. Example:
                // a project with no comments and one chart C holding comment X gives one root
                // group with breadcrumbs project, C and X as its only child.
                parentStack.Push(ScopeProject);
                _ProjectViewModel = CreateViewModel(parentStack, childElements);

                SubMember.Add(_ProjectViewModel);

                ScopeProject.SubMemberContentChanged += ScopeProject_SubMemberContentChanged;
                ScopeProject.MemberContentChanged += ScopeProject_MemberContentChanged;
            }

            base.OnScopeProjectChanged();
        }

        /// <summary>
        /// Returns the container's content as a stack of folded sub containers (topmost first) plus
        /// the elements shown beneath them. The stack is non-empty only while the container's sole
        /// content is a single chain of sub containers.
        /// </summary>
        private void CreateTreeItem(MeasurementMemberContainerBase container, out Stack<MeasurementMemberContainerBase> childStack, out List<CommentBaseVM> childElements)
        {
            childElements = container.GetSubMember<Comment>().Select(x => (CommentBaseVM)new CommentVM(x, this.ToolBarVM)).ToList();

            childStack = new Stack<MeasurementMemberContainerBase>();
            foreach (MeasurementMemberContainerBase subContainer in GetOrderSubContainer(container))
            {
                Stack<MeasurementMemberContainerBase> subStack;
                List<CommentBaseVM> subElements;
                CreateTreeItem(subContainer, out subStack, out subElements);

                // Sub containers with no comments are dropped, but comment groups stay so that
                // empty groups remain visible.
                if (subElements.Count == 0 && !(subContainer is CommentGroup))
                {
                    continue;
                }

                subStack.Push(subContainer);

                // Nothing collected yet, so the sub container's chain is adopted and folded into
                // this container's breadcrumbs.
                if (childElements.Count == 0 && childStack.Count == 0)
                {
                    childStack = subStack;
                    childElements = subElements;
                }
                else
                {
                    // A second branch appears, so a folded chain adopted earlier becomes a group
                    // of its own. Example: sub containers C1 holding X and C2 holding Y end as two
                    // groups, [C1: X] and [C2: Y], with an empty stack.
                    if (childStack.Count > 0)
                    {
                        CommentGroupVM viewModel = CreateViewModel(childStack, childElements);
                        childElements = new List<CommentBaseVM>() { viewModel };
                        childStack.Clear();
                    }

                    CommentGroupVM viewModel2 = CreateViewModel(subStack, subElements);
                    childElements.Add(viewModel2);
                }
            }
        }

        private CommentGroupVM CreateViewModel(Stack<MeasurementMemberContainerBase> childStack, List<CommentBaseVM> childElements)
        {
            // The stack must not be empty; the group references the outermost container, the one
            // on top.
            CommentGroupVM viewModel = new CommentGroupVM(childStack.Peek(), this.ToolBarVM);
            AppendElements(childStack, childElements, viewModel);
            return viewModel;
        }

        private static void AppendElements(Stack<MeasurementMemberContainerBase> childStack, List<CommentBaseVM> childElements, CommentGroupVM viewModel)
        {
            while (childStack.Count > 0)
            {
                // Popping adds breadcrumb items from the outermost container inward.
                viewModel.AddBreadCrumpItem(new CommentGroupBarItemVM(childStack.Pop()), true);
            }
            foreach (CommentBaseVM childElement in childElements)
            {
                viewModel.AddSubMember(childElement);
            }
        }

        private void ScopeProject_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            // The project's own changes come through MemberContentChanged (041 raises both).
            if (e.Container == ScopeProject) return;
            // Comments added directly to a nested container are placed using that container's path
            // from the project.
            var comments = e.Added.OfType<Comment>().Select(x => (CommentBaseVM)new CommentVM(x, this.ToolBarVM)).ToList();
            if (comments.Count > 0)
            {
                Stack<MeasurementMemberContainerBase> parentStack = new Stack<MeasurementMemberContainerBase>();
                parentStack.Push(e.Container);
                // GetParents pushes the containers from the project down to the container's
                // parent, leaving the project on top and the container itself at the bottom.
                GetParents(ScopeProject, e.Container, ref parentStack);
                AddChildren(ref parentStack, _ProjectViewModel, comments);
            }

            var graphicItems = e.Added.OfType<MeasurementMemberContainerBase>();
            foreach (MeasurementMemberContainerBase graphicItem in graphicItems)
            {
                Stack<MeasurementMemberContainerBase> stack;
                List<CommentBaseVM> childElements;
                CreateTreeItem(graphicItem, out stack, out childElements);

                if (childElements.Count > 0 || (graphicItem is CommentGroup))
                {
                    // The stack now reads, from the top: the project, its path down to the
                    // container, the added item, then the item's folded chain.
                    stack.Push(graphicItem);
                    stack.Push(e.Container);
                    GetParents(ScopeProject, e.Container, ref stack);
                    AddChildren(ref stack, _ProjectViewModel, childElements);
                }
            }
        }

        /// <summary>
        /// The stack's top matches this group's first breadcrumb and is popped. The remaining
        /// breadcrumbs are compared with the path in turn. If the path ends or leaves the chain,
        /// OpenGroup is called with the last matching breadcrumb, and this group is returned.
        /// Otherwise the search continues in the child group matching the next path entry.
        /// Containers left on the stack afterwards have no group yet.
        /// </summary>
        private CommentGroupVM FindParentViewModel(ref Stack<MeasurementMemberContainerBase> stack, CommentGroupVM groupVM)
        {
            stack.Pop();
            for (int breadCrumpIndex = 1; breadCrumpIndex < groupVM.CommentGroupBar.Count; ++breadCrumpIndex)
            {
                if (stack.Count == 0 || stack.Peek() != groupVM.CommentGroupBar[breadCrumpIndex].ReferencedModel)
                {
                    groupVM.OpenGroup(groupVM.CommentGroupBar[breadCrumpIndex - 1]);
                    return groupVM;
                }

                stack.Pop();
            }

            if (stack.Count == 0)
            {
                return groupVM;
            }

            foreach (CommentGroupVM commentGroupVM in groupVM.SubMember.OfType<CommentGroupVM>())
            {
                if (commentGroupVM.ReferencedModel == stack.Peek())
                {
                    return FindParentViewModel(ref stack, commentGroupVM);
                }
            }

            // No child group matches, so the containers still on the stack lie below this group.
            return groupVM;
        }

        /// <summary>
        /// Depth-first search through comments and nested containers; the first match wins, and
        /// null means not found.
        /// </summary>
        internal CommentVM FindCommentVM(Comment comment, IEnumerable<CommentBaseVM> subMember)
        {
            foreach (CommentBaseVM commentBaseVM in subMember)
            {
                CommentVM commentVM = commentBaseVM as CommentVM;
                if (commentVM != null)
                {
                    if (commentVM.ReferencedModel != comment)
                    {
                        continue;
                    }

                    return commentVM;
                }

                CommentContainerBaseVM commentContainerBaseVM = commentBaseVM as CommentContainerBaseVM;
                if (commentContainerBaseVM != null)
                {
                    CommentVM commentVM2 = FindCommentVM(comment, commentContainerBaseVM.SubMember);
                    if (commentVM2 != null)
                    {
                        return commentVM2;
                    }
                }
            }
            return null;
        }

        private void AddChildren(ref Stack<MeasurementMemberContainerBase> stack, CommentGroupVM groupVM, List<CommentBaseVM> viewModels)
        {
            CommentGroupVM parentVM = FindParentViewModel(ref stack, groupVM);
            // An empty parent, or a fully consumed path, takes the leftover containers as extra
            // breadcrumbs and the view models as direct children. Otherwise the leftover path
            // becomes a new child group.
            if (parentVM.SubMember.Count == 0 || stack.Count == 0)
            {
                AppendElements(stack, viewModels, parentVM);
            }
            else
            {
                CommentGroupVM viewModel = CreateViewModel(stack, viewModels);
                parentVM.AddSubMember(viewModel);
            }
        }

        /// <summary>
        /// On success, pushes the element's direct parent first and each ancestor above it, so the
        /// outermost container ends on top. It returns false and pushes nothing when the element is
        /// not found under the parent.
        /// </summary>
        private static bool GetParents(MeasurementMemberContainerBase parent, MeasurementMemberBase element, ref Stack<MeasurementMemberContainerBase> stack)
        {
            if (parent.Contains(element, false))
            {
                stack.Push(parent);
                return true;
            }
            foreach (MeasurementMemberContainerBase container in parent.GetSubMember<MeasurementMemberContainerBase>())
            {
                if (GetParents(container, element, ref stack))
                {
                    stack.Push(parent);
                    return true;
                }
            }
            return false;
        }

        private void ScopeProject_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Handles members added directly to the project; here the path starts and ends at the
            // project itself.
            List<CommentBaseVM> comments = e.Added.OfType<Comment>().Select(x => (CommentBaseVM)new CommentVM(x, this.ToolBarVM)).ToList();
            if (comments.Count > 0)
            {
                Stack<MeasurementMemberContainerBase> stack = new Stack<MeasurementMemberContainerBase>();
                stack.Push(ScopeProject);
                AddChildren(ref stack, _ProjectViewModel, comments);
            }

            IEnumerable<MeasurementMemberContainerBase> graphicItems = e.Added.OfType<MeasurementMemberContainerBase>();
            foreach (MeasurementMemberContainerBase graphicItem in graphicItems)
            {
                Stack<MeasurementMemberContainerBase> stack2;
                List<CommentBaseVM> childElements;
                CreateTreeItem(graphicItem, out stack2, out childElements);

                if (childElements.Count > 0 || (graphicItem is CommentGroup))
                {
                    stack2.Push(graphicItem);
                    stack2.Push(ScopeProject);
                    AddChildren(ref stack2, _ProjectViewModel, childElements);
                }
            }
        }

        private void RemoveSubMember(CommentGroupVM viewModel)
        {
            // The reference is cleared before the root leaves SubMember.
            viewModel.ReferencedModel = null;
            SubMember.Remove(viewModel);
        }
    }
}
