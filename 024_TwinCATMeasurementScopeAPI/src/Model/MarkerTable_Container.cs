/*
 * Abstract base for a marker-table row that owns an undoable Type value and looks up referenced
 * elements by Guid. Each Type change is validated through TypeValidating, applied between changing
 * and changed notifications, and recorded as a MeasurementCommand whose undo and redo replay the
 * same notifications. Elements are found by raising ElementGuidChanged and reading the element a
 * handler puts into the event args. After loading, SetElementForGuid fills in the references of
 * single or pair subclasses whose stored Guid matches a member.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    [DeletableFromUIHierarchy(false)]
    [InlineInParentVSProperties(false)]
    public abstract class MarkerTable_Container : ScopeMemberBase
    {
        /// <summary>
        /// Only this constructor sets SortPriority. The copy constructor leaves it to the base.
        /// </summary>
        public MarkerTable_Container() : base()
        {
            VSHierarchySettings = HierarchyVisibility.HideChildrenFromUI;
            SortPriority = -200;
        }

        public MarkerTable_Container(MarkerTable_Container markerTable_Container) : base(markerTable_Container) 
        {
            VSHierarchySettings = HierarchyVisibility.HideChildrenFromUI;
        }

        private MarkerTable_ChooserType _Type;
        /// <summary>
        /// Gets or sets the MarkerTable_ChooserType value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("Type"), Description(""), Category("Misc")]
        public MarkerTable_ChooserType Type
        {
            get => _Type;
            set
            {
                // Assigning the current value does nothing and records no command.
                if (_Type != value)
                {
                    // The command label shows the new value first and then the old one. The
                    // command is discarded if validation fails.
                    var cmd = new MeasurementCommand($"{Title}.Type <{value}->{_Type}>",Namespace);
                    if (OnTypeValidating(value))
                    {
                        cmd.PreValue    = _Type;
                        cmd.SetValue    = value;
                        // Undo and redo repeat the setter's before/after notifications, so
                        // listeners see the same sequence for every path.
                        cmd.UndoAction  = (preVal) =>
                        {
                            OnBeforeTypeChanged();
                                    _Type   = (MarkerTable_ChooserType)preVal;
                            OnTypeChanged();
                        };
                        cmd.RedoAction  = (setVal) =>
                        {
                            OnBeforeTypeChanged();
                                    _Type   = (MarkerTable_ChooserType)setVal;
                            OnTypeChanged();
                        };
                        OnBeforeTypeChanged();

                        _Type   = value;

                        OnTypeChanged();
                        // The command is appended after the value is already applied, so the undo
                        // manager records a change that has already happened.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [Type validating].
        /// </summary>
        /// <returns>true if the validation is successfull; otherwise false.</returns>
        protected internal virtual bool OnTypeValidating(MarkerTable_ChooserType value)
        {
            // Any subscriber can veto by setting Cancel. With no subscribers the change is always
            // accepted.
            var args = new ValidatingEventArgs(value);
            TypeValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs>  TypeValidating;
        protected internal virtual void OnBeforeTypeChanged()
        {
            RaisePropertyChanging("Type");
        }
        public event EventHandler                       TypeChanged;

        /// <summary>
        /// Asks the project for the element of a Guid that the container keeps.
        /// </summary>
        public event EventHandler<ElementGUIDEventArgs> ElementGuidChanged;

        /// <summary>
        /// Tells the views that the values related to the container changed.
        /// </summary>
        public event EventHandler UpdateRelatedValue;

        internal void RaiseUpdateRelatedValue()
        {
            UpdateRelatedValue?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The result depends on an ElementGuidChanged subscriber filling args.Element. Without
        /// one, the value comes back as the args constructor left it.
        /// </summary>
        protected MeasurementMemberBase ResolveElement(Guid guid)
        {
            var args = new ElementGUIDEventArgs(guid);
            ElementGuidChanged?.Invoke(this, args);
            return args.Element;
        }
        /// <summary>
        /// Links the member to the row where the row holds it by its Guid only (after loading).
        /// </summary>
        internal void SetElementForGuid(MeasurementMemberBase member)
        {
            // Fills only references that are still null and whose stored Guid equals the member's,
            // so a linked element is never overwritten.
            if (this is MarkerTable_SingleContainer single && single.UsedValue == null && single.GuidUsedValue == member.Guid)
            {
                single.UsedValue = member;
            }
            else if (this is MarkerTable_PairContainer pair)
            {
                // The two slots are checked independently, so one member fills both when both
                // Guids equal its Guid.
                if (pair.FirstElement == null && pair.GuidFirstElement == member.Guid)
                    pair.FirstElement = member;
                if (pair.SecondElement == null && pair.GuidSecondElement == member.Guid)
                    pair.SecondElement = member;
            }
        }

        protected internal virtual void OnTypeChanged()
        {
            this.TypeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Type", true);
        }
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            var mtcontainer = org as MarkerTable_Container;
            if (null != mtcontainer)
            {
                // Assigning through the property rather than the field means the copy goes through
                // validation, notifications and undo recording.
                Type                = mtcontainer.Type;
            }
        }
    }
}
