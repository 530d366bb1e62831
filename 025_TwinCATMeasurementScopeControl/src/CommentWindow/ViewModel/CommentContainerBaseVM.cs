/*
 * Base view model for comment tree entries that hold child entries in an observable SubMember
 * list. It adds a recursive search for the group view model tied to a given model object. It also
 * offers a static test for which model types act as comment containers. A delete click asks for
 * confirmation using the comment-group wording.
 */
using System.Linq;
using System.Collections.ObjectModel;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.Control.Properties;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    public abstract class CommentContainerBaseVM : CommentBaseVM
    {
        /// <summary>
        /// Referenzvariable
        /// </summary>
        private ObservableCollection<CommentBaseVM> _SubMember;
        internal static readonly object _lock = new object();

        public CommentContainerBaseVM(ToolBarVM toolBarVM) :
            base(toolBarVM)
        {
        }

        /// <summary>
        /// Submember-Liste
        /// </summary>
        public ObservableCollection<CommentBaseVM> SubMember
        {
            get
            {
                return this._SubMember;
            }
            set
            {
                if (this._SubMember != value)
                {
                    this._SubMember = value;
                    this.OnSubMemberChanged();
                }
            }
        }
        private void OnSubMemberChanged()
        {
            RaisePropertyChanged(nameof(SubMember));
        }

        /// <summary>
        /// Searches depth first: each group child is compared with mmb using == and then searched
        /// recursively before its next sibling is tried, so the first match in that order wins;
        /// null means no match anywhere below.
        /// </summary>
        public virtual CommentGroupVM FindCommentGroupVM(MeasurementMemberBase mmb)
        {
            foreach (CommentGroupVM vm in SubMember.OfType<CommentGroupVM>())
            {
                if (vm.ReferencedModel == mmb)
                    return vm;

                CommentGroupVM vmFound = vm.FindCommentGroupVM(mmb);
                if (vmFound != null)
                {
                    return vmFound;
                }
                       
            }
            return null;
        }

        /// <summary>
        /// Checked with is, so subclasses of these nine model types also count as containers.
        /// </summary>
        internal static bool IsCommentContainer(MeasurementMemberBase member)
        {
            return (member is ScopeProject ||
             member is DataPool ||
                  member is Acquisition ||
                  member is Chart ||
                  member is AxisGroup ||
                  member is Channel ||
                  member is TriggerModule ||
                  member is TriggerGroup ||
                  member is CommentGroup);
        }

        protected override void OnDeleteClicked(object args)
        {
            // Supplies the group-specific dialog text; the confirmed deletion is still handled by
            // DeleteConfirmend overrides.
            CallQuestionWindowForDelete(Resources.RemoveCommentGroupDialogWindowContent, "DeleteCommentgroup");
        }
    }
}
