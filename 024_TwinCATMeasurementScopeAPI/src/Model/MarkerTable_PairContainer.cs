/*
 * Marker-table row that refers to two measurement members, keeping each one twice: as an object
 * reference, which is excluded from XML, and as a Guid that persists it. Setting an element
 * updates its Guid in OnFirstElementChanged or OnSecondElementChanged, so every element change
 * also produces a Guid change. After loading or copying, only the Guids are present, and
 * RefreshGUIDReferences or the base SetElementForGuid turns them back into references. Every
 * property setter follows the same pattern: an equality check, a vetoable validating event,
 * before/after notifications, and a MeasurementCommand appended to the shared undo manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    [DeletableFromUIHierarchy(false)]
    [InlineInParentVSProperties(false)]
    public class MarkerTable_PairContainer : MarkerTable_Container
    {
        public MarkerTable_PairContainer() : base()
        {
            VSHierarchySettings = HierarchyVisibility.HideChildrenFromUI;
        }

        public MarkerTable_PairContainer(MarkerTable_PairContainer markerTable_PairContainer) : base(markerTable_PairContainer) 
        {
            VSHierarchySettings = HierarchyVisibility.HideChildrenFromUI;
        }

        /// <summary>
        /// Persisted identifier of FirstElement. It holds Guid.Empty while no element is set.
        /// </summary>
        private System.Guid _GuidFirstElement;
        /// <summary>
        /// Gets or sets the System.Guid value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("GuidFirstElement"), Description(""), Category("Misc")]
        public System.Guid GuidFirstElement
        {
            get => _GuidFirstElement;
            set
            {
                // Equal values short-circuit. This is also what stops the element-to-Guid sync
                // from recording a command when the Guid is unchanged.
                if (_GuidFirstElement != value)
                {
                    var cmd = new MeasurementCommand($"{Title}.GuidFirstElement <{value}->{_GuidFirstElement}>",Namespace);
                    if (OnGuidFirstElementValidating(value))
                    {
                        cmd.PreValue    = _GuidFirstElement;
                        cmd.SetValue    = value;
                        cmd.UndoAction  = (preVal) =>
                        {
                            OnBeforeGuidFirstElementChanged();
                                    _GuidFirstElement   = (System.Guid)preVal;
                            OnGuidFirstElementChanged();
                        };
                        cmd.RedoAction  = (setVal) =>
                        {
                            OnBeforeGuidFirstElementChanged();
                                    _GuidFirstElement   = (System.Guid)setVal;
                            OnGuidFirstElementChanged();
                        };
                        // The Guid setters always raise the changing notification, unlike the
                        // element setters below, which skip it when the old element is null.
                        OnBeforeGuidFirstElementChanged();

                        _GuidFirstElement   = value;

                        OnGuidFirstElementChanged();
                        // When this setter runs from OnFirstElementChanged, its command is
                        // appended before the element's own command, so one element assignment
                        // leaves two entries.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [GuidFirstElement validating].
        /// </summary>
        /// <returns>true if the validation is successfull; otherwise false.</returns>
        protected internal virtual bool OnGuidFirstElementValidating(System.Guid value)
        {
            // A handler that sets Cancel rejects the Guid, and no command is recorded.
            var args = new ValidatingEventArgs(value);
            GuidFirstElementValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs>  GuidFirstElementValidating;
        protected internal virtual void OnBeforeGuidFirstElementChanged()
        {
            RaisePropertyChanging("GuidFirstElement");
        }
        public event EventHandler                       GuidFirstElementChanged;
        protected internal virtual void OnGuidFirstElementChanged()
        {
            this.GuidFirstElementChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("GuidFirstElement", true);
        }

        /// <summary>
        /// Object reference is not serialized. After loading it is rebuilt from _GuidFirstElement.
        /// </summary>
        private MeasurementMemberBase _FirstElement;
        /// <summary>
        /// Gets or sets the MeasurementMemberBase value.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("FirstElement"), Description(""), Category("Misc")]
        public MeasurementMemberBase FirstElement
        {
            get => _FirstElement;
            set
            {
                if (_FirstElement != value)
                {
                    var cmd = new MeasurementCommand($"{Title}.FirstElement <{value}->{_FirstElement}>",Namespace);
                    // Validation receives the new element, which may be null when the reference is
                    // being cleared.
                    if (OnFirstElementValidating(value))
                    {
                        cmd.PreValue    = _FirstElement;
                        cmd.SetValue    = value;
                        cmd.UndoAction  = (preVal) =>
                        {
                            OnBeforeFirstElementChanged();
                                    // Undo and redo also call OnFirstElementChanged, so they
                                    // reassign GuidFirstElement through its setter.
                                    _FirstElement   = (MeasurementMemberBase)preVal;
                            OnFirstElementChanged();
                        };
                        cmd.RedoAction  = (setVal) =>
                        {
                            OnBeforeFirstElementChanged();
                                    _FirstElement   = (MeasurementMemberBase)setVal;
                            OnFirstElementChanged();
                        };
                        // Going from null to an element skips RaisePropertyChanging and
                        // BeforeFirstElementChanged. The undo and redo actions raise them
                        // unconditionally.
                        if (_FirstElement != null)
                            OnBeforeFirstElementChanged();

                        _FirstElement   = value;

                        // Runs the Guid sync after the field is updated, so GuidFirstElement
                        // reflects the new element before the element command is appended.
                        OnFirstElementChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [FirstElement validating].
        /// </summary>
        /// <returns>true if the validation is successfull; otherwise false.</returns>
        protected internal virtual bool OnFirstElementValidating(MeasurementMemberBase value)
        {
            var args = new ValidatingEventArgs(value);
            FirstElementValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs>  FirstElementValidating;
        /// <summary>
        /// In the setter path this runs while _FirstElement still holds the old element, so
        /// BeforeFirstElementChanged handlers can still read it.
        /// </summary>
        protected internal virtual void OnBeforeFirstElementChanged()
        {
            RaisePropertyChanging("FirstElement");
            BeforeFirstElementChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler                       BeforeFirstElementChanged;
        public event EventHandler                       FirstElementChanged;
        protected internal virtual void OnFirstElementChanged()
        {
            this.FirstElementChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("FirstElement", true);

            // Keeps the persisted Guid in step with the reference. For example, assigning a member
            // with Guid G makes GuidFirstElement G, and clearing to null makes it Guid.Empty, each
            // through the undoable setter.
            GuidFirstElement = FirstElement == null ? System.Guid.Empty : FirstElement.Guid;
        }

        /// <summary>
        /// Persisted identifier of SecondElement. It follows the same rules as _GuidFirstElement.
        /// </summary>
        private System.Guid _GuidSecondElement;
        /// <summary>
        /// Gets or sets the System.Guid value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("GuidSecondElement"), Description(""), Category("Misc")]
        public System.Guid GuidSecondElement
        {
            get => _GuidSecondElement;
            set
            {
                // An unchanged Guid is ignored, which ends the sync when RefreshGUIDReferences
                // reassigns an element whose Guid already matches.
                if (_GuidSecondElement != value)
                {
                    var cmd = new MeasurementCommand($"{Title}.GuidSecondElement <{value}->{_GuidSecondElement}>",Namespace);
                    if (OnGuidSecondElementValidating(value))
                    {
                        cmd.PreValue    = _GuidSecondElement;
                        cmd.SetValue    = value;
                        cmd.UndoAction  = (preVal) =>
                        {
                            OnBeforeGuidSecondElementChanged();
                                    _GuidSecondElement  = (System.Guid)preVal;
                            OnGuidSecondElementChanged();
                        };
                        cmd.RedoAction  = (setVal) =>
                        {
                            OnBeforeGuidSecondElementChanged();
                                    _GuidSecondElement  = (System.Guid)setVal;
                            OnGuidSecondElementChanged();
                        };
                        // This is raised even when the previous Guid is empty.
                        OnBeforeGuidSecondElementChanged();

                        _GuidSecondElement  = value;

                        OnGuidSecondElementChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [GuidSecondElement validating].
        /// </summary>
        /// <returns>true if the validation is successfull; otherwise false.</returns>
        protected internal virtual bool OnGuidSecondElementValidating(System.Guid value)
        {
            var args = new ValidatingEventArgs(value);
            GuidSecondElementValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs>  GuidSecondElementValidating;
        protected internal virtual void OnBeforeGuidSecondElementChanged()
        {
            RaisePropertyChanging("GuidSecondElement");
        }
        public event EventHandler                       GuidSecondElementChanged;
        protected internal virtual void OnGuidSecondElementChanged()
        {
            this.GuidSecondElementChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("GuidSecondElement", true);
        }

        /// <summary>
        /// Not serialized. It is restored from _GuidSecondElement after loading.
        /// </summary>
        private MeasurementMemberBase _SecondElement;
        /// <summary>
        /// Gets or sets the MeasurementMemberBase value.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("SecondElement"), Description(""), Category("Misc")]
        public MeasurementMemberBase SecondElement
        {
            get => _SecondElement;
            set
            {
                if (_SecondElement != value)
                {
                    var cmd = new MeasurementCommand($"{Title}.SecondElement <{value}->{_SecondElement}>",Namespace);
                    if (OnSecondElementValidating(value))
                    {
                        cmd.PreValue    = _SecondElement;
                        cmd.SetValue    = value;
                        cmd.UndoAction  = (preVal) =>
                        {
                            OnBeforeSecondElementChanged();
                                    _SecondElement  = (MeasurementMemberBase)preVal;
                            OnSecondElementChanged();
                        };
                        cmd.RedoAction  = (setVal) =>
                        {
                            OnBeforeSecondElementChanged();
                                    _SecondElement  = (MeasurementMemberBase)setVal;
                            OnSecondElementChanged();
                        };
                        // As for FirstElement, the changing notification is skipped when there was
                        // no previous element.
                        if (_SecondElement != null)
                            OnBeforeSecondElementChanged();

                        _SecondElement  = value;

                        OnSecondElementChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [SecondElement validating].
        /// </summary>
        /// <returns>true if the validation is successfull; otherwise false.</returns>
        protected internal virtual bool OnSecondElementValidating(MeasurementMemberBase value)
        {
            var args = new ValidatingEventArgs(value);
            SecondElementValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs>  SecondElementValidating;
        protected internal virtual void OnBeforeSecondElementChanged()
        {
            RaisePropertyChanging("SecondElement");
            // Raised before the field changes, so handlers see the outgoing element.
            BeforeSecondElementChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler                       BeforeSecondElementChanged;
        public event EventHandler                       SecondElementChanged;
        protected internal virtual void OnSecondElementChanged()
        {
            SecondElementChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("SecondElement", true);
            // An element assignment therefore also sets GuidSecondElement, to the element's Guid
            // or to Guid.Empty for null.
            GuidSecondElement = SecondElement == null ? System.Guid.Empty : SecondElement.Guid;
            
        }

        #region Support
        /// <summary>
        /// Copies only the two Guids, not the element references. The references stay unset until a
        /// later Guid lookup resolves them.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            var mtObj = org as MarkerTable_PairContainer;
            if (null != mtObj)
            {
                // Assigned through the properties, so the copy goes through validation and
                // produces undo commands.
                GuidFirstElement = mtObj.GuidFirstElement;
                GuidSecondElement = mtObj.GuidSecondElement;
            }
        }

        /// <summary>
        /// Restores both references from a Guid-to-member map. A Guid missing from the map leaves
        /// that element as it was.
        /// </summary>
        protected override void RefreshGUIDReferences(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferences(keyValuePairs);
            if (keyValuePairs.ContainsKey(GuidFirstElement))
            {
                // Assigning the element calls OnFirstElementChanged, which writes back the same
                // Guid. The Guid setter's equality check makes that a no-op.
                FirstElement = keyValuePairs[GuidFirstElement];
            }

            if (keyValuePairs.ContainsKey(GuidSecondElement))
            {
                // Same lookup for the second slot, independent of whether the first one was found.
                SecondElement = keyValuePairs[GuidSecondElement];
            }
        }
        #endregion
    }
}
