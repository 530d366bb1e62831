/*
 * A marker-table container, hidden from the VS hierarchy, that refers to one other project member.
 * The reference is kept twice: UsedValue holds the object and is excluded from XML, while
 * GuidUsedValue holds its Guid and is serialized. A loaded or copied instance therefore carries
 * only the Guid until RefreshGUIDReferences looks it up and assigns UsedValue. Both setters run
 * validation handlers, raise changing and changed notifications, and append an undoable
 * MeasurementCommand to UndoRedoManager. Assigning UsedValue also rewrites GuidUsedValue, so the
 * two stay in step whenever the object is set.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Tools;
    using TwinCAT.IoT.MQTT;
    using TwinCAT.Measurement.WizardBase;
    using System.Linq;

    [DeletableFromUIHierarchy(false)]
    [InlineInParentVSProperties(false)]
    public class MarkerTable_SingleContainer : MarkerTable_Container
    {
        /// <summary>
        /// <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase.Guid" />
        /// </summary>
        private Guid _GuidUsedValue;
        /// <summary>
        /// Both constructors hide the container in the VS hierarchy; the copy constructor leaves
        /// the copying to the base.
        /// </summary>
        public MarkerTable_SingleContainer () : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Hidden;
        }

        /// <summary>
        /// Copy-Constructor
        /// </summary>
        /// <param name="markerTable_SingleContainer">This instance will be copied</param>
        public MarkerTable_SingleContainer(MarkerTable_SingleContainer markerTable_SingleContainer) : base(markerTable_SingleContainer)
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Hidden;
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("GuidUsedValue")]
        [Description("")]
        [Category("Misc")]
        public Guid GuidUsedValue
        {
            get { return this._GuidUsedValue; }
            set
            {
                // Equal Guids are ignored entirely: no validation, no notification and no undo
                // entry.
                if (this._GuidUsedValue != value)
                {
                    // The command label shows the new value, then the old one; it is built before
                    // validation and is dropped if validation fails.
                    var command = new MeasurementCommand($"{this.Title}.GuidUsedValue <{value}->{ this._GuidUsedValue}>", this.Namespace);
                    var isValid = this.OnGuidUsedValueValidating(value);
                    if (isValid)
                    {
                        command.PreValue = this._GuidUsedValue;
                        command.SetValue = value;

                        // Undo and redo replay the same before, store and after sequence as the
                        // direct assignment below, so listeners see an undo just like a normal
                        // change.
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeGuidUsedValueChanged();
                            this._GuidUsedValue = (Guid)preVal;
                            this.OnGuidUsedValueChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeGuidUsedValueChanged();
                            this._GuidUsedValue = (Guid)setVal;
                            this.OnGuidUsedValueChanged();
                        };
                        this.OnBeforeGuidUsedValueChanged();
                        this._GuidUsedValue = value;
                        this.OnGuidUsedValueChanged();

                        // Appended only after the value is applied; the live change does not go
                        // through RedoAction.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Any handler that sets Cancel rejects the value; with no handlers attached, every value
        /// is accepted.
        /// </summary>
        protected internal virtual bool OnGuidUsedValueValidating(Guid value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            this.GuidUsedValueValidating?.Invoke(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> GuidUsedValueValidating;

        protected internal virtual void OnBeforeGuidUsedValueChanged()
        {
            this.RaisePropertyChanging("GuidUsedValue");
        }
        public event EventHandler GuidUsedValueChanged;

        /// <summary>
        /// GuidUsedValueChanged handlers run once before the property-changed notification and once
        /// again after it.
        /// </summary>
        protected internal virtual void OnGuidUsedValueChanged()
        {
            this.GuidUsedValueChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("GuidUsedValue", true);
            ///Raise events after everything is refreshed
            this.GuidUsedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase" />
        /// </summary>
        private MeasurementMemberBase _UsedValue;
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("UsedValue")]
        [Description("")]
        [Category("Misc")]
        public MeasurementMemberBase UsedValue
        {
            get { return this._UsedValue; }
            set
            {
                if (this._UsedValue != value)
                {
                    var command = new MeasurementCommand($"{this.Title}.UsedValue <{value}->{ this._UsedValue}>", this.Namespace);
                    var isValid = this.OnUsedValueValidating(value);
                    if (isValid)
                    {
                        command.PreValue = this._UsedValue;
                        command.SetValue = value;

                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeUsedValueChanged();
                            this._UsedValue = (MeasurementMemberBase)preVal;
                            this.OnUsedValueChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeUsedValueChanged();
                            this._UsedValue = (MeasurementMemberBase)setVal;
                            this.OnUsedValueChanged();
                        };
                        // Unlike undo and redo, the direct assignment raises the changing
                        // notification and BeforeUsedValueChanged only when a previous member
                        // exists; going from null to a member skips both.
                        if (this._UsedValue != null)
                        {
                            this.OnBeforeUsedValueChanged();
                        }
                        this._UsedValue = value;
                        // This call also sets GuidUsedValue, which appends its own undo command
                        // when the Guid differs; that command lands before the UsedValue command
                        // appended below.
                        this.OnUsedValueChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnUsedValueValidating(MeasurementMemberBase value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            this.UsedValueValidating?.Invoke(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> UsedValueValidating;

        public event EventHandler BeforeUsedValueChanged;
        protected internal virtual void OnBeforeUsedValueChanged()
        {
            this.RaisePropertyChanging("UsedValue");
            this.BeforeUsedValueChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler UsedValueChanged;

        protected internal virtual void OnUsedValueChanged()
        {
            // Keeps the serialized Guid in step: null maps to Guid.Empty, otherwise to the
            // member's own Guid.
            this.GuidUsedValue = this.UsedValue == null ? Guid.Empty : this.UsedValue.Guid;
            this.UsedValueChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("UsedValue", true);
        }

        /// <summary>
        /// Copies only the Guid, not the object; the copy's UsedValue stays as it was until
        /// RefreshGUIDReferences resolves the Guid.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            var org_MarkerTable_SingleContainer = org as MarkerTable_SingleContainer;
            if (org_MarkerTable_SingleContainer != null)
            {
                this.GuidUsedValue = org_MarkerTable_SingleContainer.GuidUsedValue;
            }
        }

        /// <summary>
        /// Resolves the stored Guid to a member through keyValuePairs; if the Guid is absent,
        /// UsedValue is left unchanged, and Guid.Empty resolves only if the dictionary holds that
        /// key. The assignment goes through the full UsedValue setter, so it validates, notifies
        /// and records an undo entry.
        /// </summary>
        protected override void RefreshGUIDReferences(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferences(keyValuePairs);
            if (keyValuePairs.ContainsKey(this.GuidUsedValue))
            {
                this.UsedValue = keyValuePairs[this.GuidUsedValue];
            }
        }
    }
}
