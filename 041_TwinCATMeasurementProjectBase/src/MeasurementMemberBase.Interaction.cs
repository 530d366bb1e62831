using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Drag and drop of members: PrepaireInteraction answers what dropping the elements here would
    /// do; Copy, Link and (on containers) Move do it as one undo step.
    /// </summary>
    public abstract partial class MeasurementMemberBase
    {
        /// <summary>Key state bits of a drag: Shift, Ctrl and Alt.</summary>
        public const uint ShiftKey = 4, CtrlKey = 8, AltKey = 32;

        public InteractionType PrepaireInteraction(List<object> Elements, uint KeyState)
        {
            return _PrepaireInteraction(Elements, KeyState);
        }

        /// <summary>
        /// One answer for all elements: None when one of them is refused or they disagree;
        /// Interact becomes Link (Ctrl+Shift or Alt), Copy (Ctrl, or an element of another project)
        /// or Move.
        /// </summary>
        protected virtual InteractionType _PrepaireInteraction(List<object> Elements, uint KeyState)
        {
            InteractionType? result = null;
            foreach (var element in Elements ?? new List<object>())
            {
                var answer = _PrepaireInteraction(element, KeyState);
                switch (answer)
                {
                    case InteractionType.None:
                    case InteractionType.Invalid:
                    case InteractionType.Denied:
                    case InteractionType.Nothing:
                    case InteractionType.NoInteraction:
                    case InteractionType.NotDefined:
                        return InteractionType.None;
                    case InteractionType.ValidNoInteract:
                        continue;
                    case InteractionType.Interact:
                        answer = ByKeyState(element, KeyState);
                        break;
                }
                if (result.HasValue && result.Value != answer)
                    return InteractionType.None;
                result = answer;
            }
            return result ?? InteractionType.None;
        }

        private InteractionType ByKeyState(object element, uint keyState)
        {
            if ((keyState & AltKey) != 0 || (keyState & (CtrlKey | ShiftKey)) == (CtrlKey | ShiftKey))
                return InteractionType.Link;
            var member = element as MeasurementMemberBase;
            if (element is Guid guid)
                member = MeasurementProjectBase.GetProject(Namespace)?.FindElement(guid);
            if ((keyState & CtrlKey) != 0 || (member != null && member.Namespace != Namespace && member.Namespace != EmptyNamespace))
                return InteractionType.Copy;
            return InteractionType.Move;
        }

        /// <summary>
        /// The answer for one element; a member that holds no members takes none.
        /// </summary>
        protected virtual InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            return InteractionType.None;
        }

        /// <summary>
        /// Whether the member is being moved to another container: it leaves one and joins the
        /// other, and is neither new nor gone.
        /// </summary>
        public bool IsMoving { get; private set; }

        /// <summary>
        /// Marks the member and the members below it as moving (StopMoving ends it).
        /// </summary>
        public void StartMoving()
        {
            SetMoving(true);
        }

        public void StopMoving()
        {
            SetMoving(false);
        }

        private void SetMoving(bool moving)
        {
            IsMoving = moving;
            foreach (var member in (this as MeasurementMemberContainerBase)?.GetSubMember() ?? Enumerable.Empty<MeasurementMemberBase>())
                member.SetMoving(moving);
        }

        public virtual void Copy(List<object> Elements, bool UseOneParent = false, int SortPriority = -1)
        {
            Grouped("Copy", () => _Copy(Elements, UseOneParent, SortPriority));
        }

        public void Link(List<object> Elements)
        {
            Grouped("Link", () => _Link(Elements));
        }

        /// <summary>
        /// A member that holds no members passes the elements to the container holding it.
        /// </summary>
        protected virtual void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            ParentInProject()?.Copy(Elements, UseOneParent, SortPriority);
        }

        protected virtual void _Link(List<object> Elements)
        {
            ParentInProject()?.Link(Elements);
        }

        private MeasurementMemberContainerBase ParentInProject()
        {
            return MeasurementProjectBase.GetProject(Namespace)?.FindParent(this);
        }

        /// <summary>
        /// The members among the elements; a Guid stands for the member of this project with it.
        /// </summary>
        protected IEnumerable<MeasurementMemberBase> ResolveElements(IEnumerable<object> Elements)
        {
            var project = MeasurementProjectBase.GetProject(Namespace);
            foreach (var element in Elements ?? Enumerable.Empty<object>())
            {
                var member = element as MeasurementMemberBase;
                if (element is Guid guid)
                    member = project?.FindElement(guid);
                if (member != null)
                    yield return member;
            }
        }

        /// <summary>
        /// Runs the action as one undo step; a failed step is dropped from the history and
        /// handed to Errorhandler.
        /// </summary>
        protected void Grouped(string description, Action action)
        {
            var multi = UndoRedoManager.Instance.StartMultiCommand(new MeasurementCommand(Title + "->" + description, Namespace));
            bool failed = true;
            try
            {
                action();
                failed = false;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
            finally
            {
                UndoRedoManager.Instance.EndMultiCommand(multi, failed);
            }
        }

        internal void WriteMember(XmlWriter writer, bool qualifyAssembly)
        {
            WriteXml(writer, qualifyAssembly);
        }

        internal void RefreshGUIDReferencesRecursiveInternal(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            RefreshGUIDReferencesRecursive(keyValuePairs);
        }
    }
}
