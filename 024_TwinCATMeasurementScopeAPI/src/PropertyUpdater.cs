/*
 * Binds one named property to a PLC value: raw values arrive through UpdateValue, optionally pass
 * through a referenced AcquisitionInterpreter, and are handed to the _PropertySetter delegate.
 * Every settable property follows the same sequence: a cancellable validating event, then a
 * MeasurementCommand with undo and redo delegates, then changing and changed notifications around
 * the field write, and finally the command is appended to UndoRedoManager. Setting
 * ReferenceAcquisitionInterpreter detaches from the old interpreter and may remove it from the
 * sub-members. It then subscribes to the new interpreter's offset, scale and bitmask changes and
 * syncs InterpreterGUID and ReusedAcquisitionOrInterpreter from it. The last raw value is kept so
 * RefreshData and those interpreter events can recompute the output without a new sample.
 */
namespace TwinCAT.Measurement.Scope.API
{
    using Converter;
    using Model;
    using ProjectBase;
    using TwinCAT.Scope2.ScopeClient;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a .NET base PLC variable property.
    /// </summary>
    public class PropertyUpdater : ScopeMemberContainerBase, IAcquisitionInterpreterRefencer
    {
        #region private properties
        private bool _binded = false;
        /// <summary>
        /// Last non-null raw value passed to UpdateValue, stored before any conversion. It stays
        /// null until the first value arrives, and while it is null RefreshData and
        /// RefAI_ResultChanged do nothing.
        /// </summary>
        private object latestRawValue;
        #endregion

        #region internal properties
        /// <summary>
        /// Receives this updater and either the interpreted or the raw value. It is invoked with
        /// ?., so while it is unassigned, incoming values are dropped without error.
        /// </summary>
        internal Action<PropertyUpdater, object> _PropertySetter { get; set; }

        /// <summary>
        /// Only stores the flag; assigning the current value does nothing, and no change event or
        /// undo command is produced either way.
        /// </summary>
        internal bool Binded
        {
            get => _binded;
            set 
            {
                if (value != _binded)
                {
                    _binded = value;
                }
            }
        }

        /// <summary>
        /// Reference to the channels ClientChannel
        /// </summary>
        internal ClientChannel ClientChannel
        {
            get 
            {
                // Yields null unless both the referenced interpreter and its Acquisition are
                // present, so callers must handle a missing channel before a reference is set.
                if (ReferenceAcquisitionInterpreter != null && ReferenceAcquisitionInterpreter.Acquisition!= null)
                {
                    return ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannel;
                }
                return null;
            }
        }
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyUpdater"/> class.
        /// </summary>
        public PropertyUpdater()
        {
            // We never want to see some of our underlying settings items anyways
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.All & (~HierarchyVisibility.Propertysets);
            // The copy constructor sets the same hierarchy mask and suffix, so a change to either
            // belongs in both constructors.
            Suffix = ".svpu";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyUpdater"/> class.
        /// </summary>
        /// <param name="propertyName">PropertyName</param>
        /// <param name="propertyDisplayName">Displayname</param>
        /// <param name="categoryName">CategoryName</param>
        public PropertyUpdater(string propertyName, string propertyDisplayName, string categoryName)
            : this()
        {
            // These assignments go through the public setters, so even during construction each
            // one raises its validating and changed events and appends an undo command.
            PropertyName = propertyName;
            PropertyDisplayName = propertyDisplayName;
            CategoryName = categoryName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyUpdater"/> class.
        /// </summary>
        /// <param name="propertyName">PropertyName</param>
        /// <param name="additionalPropertyInfo">Additional info such as: Datatype</param>
        /// <param name="propertyDisplayName">Displayname</param>
        /// <param name="categoryName">CategoryName</param>
        public PropertyUpdater(string propertyName, string additionalPropertyInfo, string propertyDisplayName, string categoryName)
            : this(propertyName, propertyDisplayName, categoryName)
        {
            // Assigned after the three-argument constructor has run, so its undo command is
            // recorded after those of name, display name and category.
            AdditionalPropertyInfo = additionalPropertyInfo;
        }

        /// <summary>
        /// Copies none of this class's string or Guid fields itself; those are copied by the
        /// _SetCopy override when it runs. This constructor only re-applies the hierarchy mask and
        /// suffix.
        /// </summary>
        public PropertyUpdater(PropertyUpdater propertyUpdater)
            : base(propertyUpdater)
        {
            // We never want to see some of our underlying settings items anyways
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.All & (~HierarchyVisibility.Propertysets);
            Suffix = ".svpu";

        }

        #region public properties

        #region Name
        /// <summary>
        /// The Name from the <see cref="PropertyUpdater"/>/>
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public string PropertyName
        {
            get => _PropertyName;
            set
            {
                // An equal value returns immediately: no validation, no notifications and no undo
                // entry.
                if (_PropertyName != value)
                {
                    // The description puts the new value before the old one: with Title "X" and a
                    // change from "a" to "b" it reads "X.PropertyName <b->a>".
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.PropertyName <{1}->{2}>", Title, value, _PropertyName), Namespace);
                    // If any handler cancels, the field keeps its value and no command is
                    // recorded.
                    if (OnPropertyNameValidating(value))
                    {
                        NewAction.PreValue = _PropertyName;
                        NewAction.SetValue = value;
                        // Undo and redo replay the same changing and changed notifications around
                        // the field write, so listeners see the same sequence as for a direct
                        // assignment.
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforePropertyNameChanged();
                            _PropertyName = (string)preVal;
                            OnPropertyNameChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforePropertyNameChanged();
                            _PropertyName = (string)setVal;
                            OnPropertyNameChanged();
                        };
                        // The changing notification is skipped when the old value is null, as on
                        // first assignment, while the changed notification is still raised.
                        if (null != _PropertyName)
                        {
                            OnBeforePropertyNameChanged();
                        }
                        _PropertyName = value;
                        OnPropertyNameChanged();
                        // The command is appended only after the value has been applied, so the
                        // manager records an action that has already taken effect.
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:PropertyNameValidating"/> event.
        /// </summary>
        protected internal virtual bool OnPropertyNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            // All handlers share one args object, so any single handler setting Cancel rejects the
            // value.
            PropertyNameValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> PropertyNameValidating;

        protected internal virtual void OnBeforePropertyNameChanged()
        {
            RaisePropertyChanging("PropertyName");
        }
        public event EventHandler PropertyNameChanged;
        protected internal virtual void OnPropertyNameChanged()
        {
            PropertyNameChanged?.Invoke(this, EventArgs.Empty);
            // Passes true as the second argument, unlike the ReferenceAcquisitionInterpreter
            // change, which passes false.
            RaisePropertyChanged("PropertyName", true);
        }
        #endregion
        #endregion Name

        #region AdditionalPropertyInfo
        /// <summary>
        /// Gets or sets the additional property info representing the string which is proposed in the variables declaration int the plc code e.g. : INT interpreted decimal
        ///                  Can be used depending on the implementing object e.g. twincat channel enum member for displaying Cycle time in microseconds
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(true)]
        [TwinCAT.Measurement.ProjectBase.Visible(false)]
        public string AdditionalPropertyInfo
        {
            get => _AdditionalPropertyInfo;
            set
            {
                if (_AdditionalPropertyInfo != value)
                {
                    // Same validate, record, notify and append sequence as PropertyName; the
                    // description again lists the new value first.
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.AdditionalPropertyInfo <{1}->{2}>", Title, value, _AdditionalPropertyInfo), Namespace);
                    if (OnAdditionalPropertyInfoValidating(value))
                    {
                        NewAction.PreValue = _AdditionalPropertyInfo;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforeAdditionalPropertyInfoChanged();
                            _AdditionalPropertyInfo = (string)preVal;
                            OnAdditionalPropertyInfoChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforeAdditionalPropertyInfoChanged();
                            _AdditionalPropertyInfo = (string)setVal;
                            OnAdditionalPropertyInfoChanged();
                        };
                        // As with PropertyName, the changing notification is not raised when the
                        // previous value is null.
                        if (null != _AdditionalPropertyInfo)
                        {
                            OnBeforeAdditionalPropertyInfoChanged();
                        }
                        _AdditionalPropertyInfo = value;
                        OnAdditionalPropertyInfoChanged();
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:AdditionalPropertyInfoValidating"/> event.
        /// </summary>
        protected internal virtual bool OnAdditionalPropertyInfoValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            AdditionalPropertyInfoValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> AdditionalPropertyInfoValidating;

        protected internal virtual void OnBeforeAdditionalPropertyInfoChanged()
        {
            RaisePropertyChanging("AdditionalPropertyInfo");
        }
        public event EventHandler AdditionalPropertyInfoChanged;
        protected internal virtual void OnAdditionalPropertyInfoChanged()
        {
            AdditionalPropertyInfoChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("AdditionalPropertyInfo", true);
        }
        #endregion
        #endregion AdditionalPropertyInfo

        #region PropertyDisplayName
        /// <summary>
        /// The display name from the <see cref="PropertyUpdater"/>/>
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public string PropertyDisplayName
        {
            get => _PropertyDisplayName;
            set
            {
                // Display name changes follow the same undoable pattern as PropertyName.
                if (_PropertyDisplayName != value)
                {
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.PropertyDisplayName <{1}->{2}>", Title, value, _PropertyDisplayName), Namespace);
                    if (OnPropertyDisplayNameValidating(value))
                    {
                        NewAction.PreValue = _PropertyDisplayName;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforePropertyDisplayNameChanged();
                            _PropertyDisplayName = (string)preVal;
                            OnPropertyDisplayNameChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforePropertyDisplayNameChanged();
                            _PropertyDisplayName = (string)setVal;
                            OnPropertyDisplayNameChanged();
                        };
                        if (null != _PropertyDisplayName)
                        {
                            OnBeforePropertyDisplayNameChanged();
                        }
                        _PropertyDisplayName = value;
                        OnPropertyDisplayNameChanged();
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:PropertyDisplayNameValidating"/> event.
        /// </summary>
        protected internal virtual bool OnPropertyDisplayNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            PropertyDisplayNameValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> PropertyDisplayNameValidating;

        protected internal virtual void OnBeforePropertyDisplayNameChanged()
        {
            RaisePropertyChanging("PropertyDisplayName");
        }
        public event EventHandler PropertyDisplayNameChanged;
        protected internal virtual void OnPropertyDisplayNameChanged()
        {
            PropertyDisplayNameChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("PropertyDisplayName", true);
            // CategoryName and PropertyDisplayName are the two values UpdatePropertyAttributes
            // reads, and only their changed handlers also call OnPropertyAttributesChanged.
            OnPropertyAttributesChanged();
        }
        #endregion
        #endregion PropertyDisplayName

        #region CategoryName
        /// <summary>
        /// The category name from the <see cref="PropertyUpdater"/>/>
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public string CategoryName
        {
            get => _CategoryName;
            set
            {
                // Category changes follow the same undoable pattern; the changing notification is
                // skipped while the old category is null.
                if (_CategoryName != value)
                {
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.CategoryName <{1}->{2}>", Title, value, _CategoryName), Namespace);
                    if (OnCategoryNameValidating(value))
                    {
                        NewAction.PreValue = _CategoryName;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforeCategoryNameChanged();
                            _CategoryName = (string)preVal;
                            OnCategoryNameChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforeCategoryNameChanged();
                            _CategoryName = (string)setVal;
                            OnCategoryNameChanged();
                        };
                        if (null != _CategoryName)
                        {
                            OnBeforeCategoryNameChanged();
                        }
                        _CategoryName = value;
                        OnCategoryNameChanged();
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:CategoryNameValidating"/> event.
        /// </summary>
        protected internal virtual bool OnCategoryNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            CategoryNameValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> CategoryNameValidating;

        protected internal virtual void OnBeforeCategoryNameChanged()
        {
            RaisePropertyChanging("CategoryName");
        }
        public event EventHandler CategoryNameChanged;
        protected internal virtual void OnCategoryNameChanged()
        {
            CategoryNameChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("CategoryName", true);
            // Follows the changed notification so attribute handling sees the new category already
            // stored.
            OnPropertyAttributesChanged();
        }
        #endregion
        #endregion CategoryName

        #region AcquisitionOrInterpreter
        /// <summary>
        /// Not serialized; shown in the property grid under the name "Variable", with
        /// AcquisitionAndInterpreterConverter translating between the Guid and its display text.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Variable")]
        [TwinCAT.Measurement.Scope.ResourceDescriptionAttribute("PropertyUpdater.ReusedAcquisitionOrInterpreter", null)]
        [TwinCAT.Measurement.Scope.ResourceCategoryAttribute("PropertyUpdater", null)]
        [TypeConverter(typeof(AcquisitionAndInterpreterConverter))]
        public Guid ReusedAcquisitionOrInterpreter
        {
            get => _reusedAcquisitionOrInterpreter;
            set
            {
                if (_reusedAcquisitionOrInterpreter != value)
                {
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.ReusedAcquisitionOrInterpreter <{1}->{2}>", Title, value, _reusedAcquisitionOrInterpreter), Namespace);
                    // Validation may redirect the assignment instead of accepting it; see
                    // OnReusedAcquisitionOrInterpreterValidating.
                    if (OnReusedAcquisitionOrInterpreterValidating(value))
                    {
                        NewAction.PreValue = _reusedAcquisitionOrInterpreter;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforeReusedAcquisitionOrInterpreterChanged();
                            _reusedAcquisitionOrInterpreter = (Guid)preVal;
                            OnReusedAcquisitionOrInterpreterChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforeReusedAcquisitionOrInterpreterChanged();
                            _reusedAcquisitionOrInterpreter = (Guid)setVal;
                            OnReusedAcquisitionOrInterpreterChanged();
                        };
                        // Unlike the string properties, the changing notification is raised
                        // unconditionally, since a Guid cannot be null.
                        OnBeforeReusedAcquisitionOrInterpreterChanged();
                        _reusedAcquisitionOrInterpreter = value;
                        OnReusedAcquisitionOrInterpreterChanged();
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }


        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:ReusedAcquisitionOrInterpreterValidating"/> event.
        /// </summary>
        protected internal virtual bool OnReusedAcquisitionOrInterpreterValidating(Guid value)
        {
            AcquisitionInterpreter newAcqritp = subMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Guid == value);
            if (newAcqritp != null)
            {
                this.ReusedAcquisitionOrInterpreter = newAcqritp.AcquisitionGUID;
                return false;
            }
            // Handlers are consulted only when the value matched no sub-member interpreter; in the
            // redirect case they see only the substituted acquisition Guid.
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            ReusedAcquisitionOrInterpreterValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ReusedAcquisitionOrInterpreterValidating;

        protected internal virtual void OnBeforeReusedAcquisitionOrInterpreterChanged()
        {
            RaisePropertyChanging("ReusedAcquisitionOrInterpreter");
        }

        public event EventHandler ReusedAcquisitionOrInterpreterChanged;

        protected internal virtual void OnReusedAcquisitionOrInterpreterChanged()
        {
            ReusedAcquisitionOrInterpreterChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ReusedAcquisitionOrInterpreter", true);
        }
        #endregion
        #endregion

        #region ReferencedAcquisitionInterpreter
        /// <summary>
        /// Reference to the associated <see cref="AcquisitionInterpreter"/> 
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public AcquisitionInterpreter ReferenceAcquisitionInterpreter
        {
            get => _ReferenceAcquisitionInterpreter;
            set
            {
                // Compared by reference, so assigning the same interpreter object again does
                // nothing.
                if (_ReferenceAcquisitionInterpreter != value)
                {
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.ReferenceAcquisitionInterpreter <{1}->{2}>", Title, value, _ReferenceAcquisitionInterpreter), Namespace);
                    if (OnReferenceAcquisitionInterpreterValidating(value))
                    {
                        NewAction.PreValue = _ReferenceAcquisitionInterpreter;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforeReferenceAcquisitionInterpreterChanged();
                            _ReferenceAcquisitionInterpreter = (AcquisitionInterpreter)preVal;
                            OnReferenceAcquisitionInterpreterChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforeReferenceAcquisitionInterpreterChanged();
                            _ReferenceAcquisitionInterpreter = (AcquisitionInterpreter)setVal;
                            OnReferenceAcquisitionInterpreterChanged();
                        };
                        // For a first assignment from null,
                        // OnBeforeReferenceAcquisitionInterpreterChanged is skipped, so neither
                        // ReferenceAcquisitionInterpreterChanging nor the changing notification is
                        // raised.
                        if (null != _ReferenceAcquisitionInterpreter)
                        {
                            OnBeforeReferenceAcquisitionInterpreterChanged();
                        }
                        _ReferenceAcquisitionInterpreter = value;
                        // The changed handler may itself set InterpreterGUID and
                        // ReusedAcquisitionOrInterpreter, each appending its own command, so one
                        // assignment can leave up to three entries in the undo history, the
                        // reference command last.
                        OnReferenceAcquisitionInterpreterChanged();

                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:ReferenceAcquisitionInterpreterValidating"/> event.
        /// </summary>
        protected internal virtual bool OnReferenceAcquisitionInterpreterValidating(AcquisitionInterpreter value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            ReferenceAcquisitionInterpreterValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ReferenceAcquisitionInterpreterValidating;


        public event EventHandler ReferenceAcquisitionInterpreterChanging;
        /// <summary>
        /// Runs while the field still holds the outgoing interpreter. It unsubscribes from that
        /// interpreter so its later offset, scale or bitmask changes no longer recompute this
        /// updater's value. Undo and redo call this without the null guard used by the setter.
        /// </summary>
        protected internal virtual void OnBeforeReferenceAcquisitionInterpreterChanged()
        {
            if (ReferenceAcquisitionInterpreter != null)
            {
                ReferenceAcquisitionInterpreter.OffsetResultChanged -= RefAI_ResultChanged;
                ReferenceAcquisitionInterpreter.ScaleResultChanged -= RefAI_ResultChanged;
                ReferenceAcquisitionInterpreter.BitMaskChanged -= RefAI_ResultChanged;
            }
            ReferenceAcquisitionInterpreterChanging?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanging("ReferenceAcquisitionInterpreter");
            // The outgoing interpreter is removed from this container only if the current
            // InterpreterGUID passes the InterpreterGUID validating handlers and Contains(…,
            // false) finds it. A handler cancelling that validation keeps the old interpreter as a
            // member.
            if (OnInterpreterGUIDValidating(InterpreterGUID) && Contains(ReferenceAcquisitionInterpreter, false))
            {
                this.RemoveMember(ReferenceAcquisitionInterpreter);
            }
        }
        public event EventHandler ReferenceAcquisitionInterpreterChanged;
        /// <summary>
        /// Syncs dependent state from the new reference. InterpreterGUID takes the interpreter's
        /// Guid. If the interpreter is a sub-member, ReusedAcquisitionOrInterpreter takes its
        /// Acquisition's Guid when there is one; otherwise it takes the interpreter's own Guid. A
        /// null reference resets InterpreterGUID to Guid.Empty but leaves
        /// ReusedAcquisitionOrInterpreter unchanged.
        /// </summary>
        protected internal virtual void OnReferenceAcquisitionInterpreterChanged()
        {
            if (ReferenceAcquisitionInterpreter != null)
            {
                InterpreterGUID = ReferenceAcquisitionInterpreter.Guid;
                // The three subscriptions mirror the three removals in
                // OnBeforeReferenceAcquisitionInterpreterChanged; both lists must stay identical
                // or handlers accumulate across reassignments.
                ReferenceAcquisitionInterpreter.OffsetResultChanged += RefAI_ResultChanged;
                ReferenceAcquisitionInterpreter.ScaleResultChanged += RefAI_ResultChanged;
                ReferenceAcquisitionInterpreter.BitMaskChanged += RefAI_ResultChanged;
                if (subMember.Contains(ReferenceAcquisitionInterpreter))
                {
                    // A sub-member interpreter without an Acquisition leaves
                    // ReusedAcquisitionOrInterpreter untouched.
                    if (ReferenceAcquisitionInterpreter.Acquisition != null)
                    {
                        ReusedAcquisitionOrInterpreter = ReferenceAcquisitionInterpreter.Acquisition.Guid;
                    }
                }
                else
                {
                    ReusedAcquisitionOrInterpreter = ReferenceAcquisitionInterpreter.Guid;
                }
            }
            else
            {
                InterpreterGUID = Guid.Empty;
            }
            ReferenceAcquisitionInterpreterChanged?.Invoke(this, EventArgs.Empty);
            // Raised with false, whereas the other properties pass true.
            RaisePropertyChanged("ReferenceAcquisitionInterpreter", false);
        }
        #endregion
        #endregion ReferencedAcquisitionInterpreter

        #region InterpreterGUID
        /// <summary>
        /// The guid of the interpreter referenced by the <see cref="PropertyUpdater"/> />
        /// </summary>
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public Guid InterpreterGUID
        {
            get => _InterpreterGUID;
            set
            {
                // Same undoable pattern as the other properties; as with the reused Guid, the
                // changing notification is raised even when the old value is Guid.Empty.
                if (_InterpreterGUID != value)
                {
                    MeasurementCommand NewAction = new MeasurementCommand(string.Format("{0}.InterpreterGUID <{1}->{2}>", Title, value, _InterpreterGUID), Namespace);
                    // The validating handlers for this property also decide whether an outgoing
                    // referenced interpreter is removed from the container.
                    if (OnInterpreterGUIDValidating(value))
                    {
                        NewAction.PreValue = _InterpreterGUID;
                        NewAction.SetValue = value;
                        NewAction.UndoAction = delegate (object preVal)
                        {
                            OnBeforeInterpreterGUIDChanged();
                            _InterpreterGUID = (Guid)preVal;
                            OnInterpreterGUIDChanged();
                        };
                        NewAction.RedoAction = delegate (object setVal)
                        {
                            OnBeforeInterpreterGUIDChanged();
                            _InterpreterGUID = (Guid)setVal;
                            OnInterpreterGUIDChanged();
                        };
                        OnBeforeInterpreterGUIDChanged();
                        _InterpreterGUID = value;
                        OnInterpreterGUIDChanged();
                        UndoRedoManager.Instance.Append(NewAction);
                    }
                }
            }
        }
        #region Eventhandling
        /// <summary>
        /// Raises the <see cref="E:InterpreterGUIDValidating"/> event.
        /// </summary>
        protected internal virtual bool OnInterpreterGUIDValidating(Guid value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            InterpreterGUIDValidating?.Invoke(this, e);

            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> InterpreterGUIDValidating;

        protected internal virtual void OnBeforeInterpreterGUIDChanged()
        {
            RaisePropertyChanging("InterpreterGUID");
        }
        public event EventHandler InterpreterGUIDChanged;
        protected internal virtual void OnInterpreterGUIDChanged()
        {
            InterpreterGUIDChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("InterpreterGUID", true);
        }
        #endregion
        #endregion InterpreterGUID
        #endregion

        #region binding
        /// <summary>
        /// Null samples are ignored entirely, so latestRawValue is never reset to null here, and
        /// the last real value stays available for refreshes.
        /// </summary>
        internal void UpdateValue(object neoValue)
        {
            if (neoValue == null)
            {
                return;
            }
            _UpdateValue(neoValue);
        }
        private void _UpdateValue(object neoValue)
        {
            // The raw input is stored before conversion, so later interpreter changes re-run
            // CalcValue on the original value rather than on an already converted result.
            latestRawValue = neoValue;
            // Any exception from CalcValue or from the setter is caught and discarded, so a failed
            // update leaves the target as it was while the raw value is still stored.
            try
            {
                // Conversion happens only when both the interpreter and its Acquisition exist;
                // otherwise the raw value is passed through unchanged.
                if (ReferenceAcquisitionInterpreter != null && ReferenceAcquisitionInterpreter.Acquisition != null)
                {
                    _PropertySetter?.Invoke(this, ReferenceAcquisitionInterpreter.CalcValue(neoValue));
                }
                else
                {
                    _PropertySetter?.Invoke(this, neoValue);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the <see cref="AcquisitionInterpreter"/> with the guid or null
        /// </summary>
        /// <param name="guid"><see cref="Guid"/> of the interpreter</param>
        /// <returns><see cref="AcquisitionInterpreter"/> or null</returns>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            // Searches the members through the base FirstOrDefault with a Guid match and returns
            // null when no interpreter has that Guid.
            return base.FirstOrDefault<AcquisitionInterpreter>(x => x.Guid == guid);
        }
        #endregion

        #region Privat methods
        /// <summary>
        /// Subscribed to the referenced interpreter's offset, scale and bitmask change events. It
        /// re-applies the last raw value so the bound property reflects the new settings without
        /// waiting for the next sample.
        /// </summary>
        private void RefAI_ResultChanged(object sender, EventArgs e)
        {
            if (latestRawValue != null)
            {
                UpdateValue(latestRawValue);
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Updates the propertygrid attributes
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Hides inherited members from the property grid so only this updater's own variable
            // selection is shown.
            this.SetBrowsable(false, new string[] { nameof(DisplayColor), nameof(Comment), nameof(Name), nameof(Title) });
            // Places ReusedAcquisitionOrInterpreter under the current CategoryName at runtime, and
            // builds its display name by formatting a resource string with PropertyDisplayName.
            this.SetCategory(CategoryName, new string[] { nameof(ReusedAcquisitionOrInterpreter) });
            this.SetDisplayName(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.PropertyUpdater_ReusedAcquisitionOrInterpreter_DisplayName, PropertyDisplayName), nameof(ReusedAcquisitionOrInterpreter));
        }

        /// <summary>
        /// Is called when a submember has been added. Used here to allow propagation 
        /// </summary>
        /// <param name="Added"></param>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // ReferenceAcquisitionInterpreter is not serialized but InterpreterGUID is, so an
            // added interpreter whose Guid matches the stored InterpreterGUID becomes the
            // reference again.
            if (Added is AcquisitionInterpreter addedAI)
            {
                if(addedAI.Guid == InterpreterGUID)
                {
                    ReferenceAcquisitionInterpreter = addedAI;
                }
                // Every added interpreter, matching or not, gets Style usage, the display name as
                // short info, and its AcquisitionGUID as ReusedAcquisitionOrInterpreter; that last
                // assignment goes through validation and adds an undo command.
                addedAI.Usage = DataUsage.Style;
                addedAI.ShortInfo = PropertyDisplayName;
                this.ReusedAcquisitionOrInterpreter = addedAI.AcquisitionGUID;
            }
            // The base handler runs only after the reference and the reused Guid have been
            // updated.
            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// Overrides base in order to copy the inner structure 
        /// </summary>
        /// <param name="org">Org to inwardly copy</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Writes the backing fields directly, bypassing the setters, so copying raises no
            // validation or change events and records no undo commands. The reference object and
            // the reused Guid are not copied here.
            if (org is PropertyUpdater orgPuph)
            {
                _PropertyName = orgPuph.PropertyName;
                _PropertyDisplayName = orgPuph.PropertyDisplayName;
                _CategoryName = orgPuph.CategoryName;
                _InterpreterGUID = orgPuph.InterpreterGUID;
                _AdditionalPropertyInfo = orgPuph.AdditionalPropertyInfo;
            }
            base._SetCopy(org);
        }
        #endregion

        /// <summary>
        /// Re-applies the last raw value through the interpreter and setter, the same way an
        /// interpreter setting change does; it does nothing before the first non-null value.
        /// </summary>
        public void RefreshData()
        {
            if (latestRawValue != null)
            {
                UpdateValue(latestRawValue);
            }
        }

        #region private fields

        private string _PropertyName;
        private string _AdditionalPropertyInfo;
        private string _PropertyDisplayName;
        private string _CategoryName;
        /// <summary>
        /// Holds an acquisition Guid after the redirect in validation, or an interpreter's own Guid
        /// when that interpreter is not a sub-member.
        /// </summary>
        private Guid _reusedAcquisitionOrInterpreter;
        private AcquisitionInterpreter _ReferenceAcquisitionInterpreter;
        /// <summary>
        /// Kept in step with the reference by OnReferenceAcquisitionInterpreterChanged, and used in
        /// OnSubMemberAdded to restore the reference by Guid.
        /// </summary>
        private Guid _InterpreterGUID;

        #region interface IAcquisitionInterpreterRefencer
        /// <summary>
        /// Explicit interface members forward to the public properties and events, so interface
        /// callers go through the same validation, notifications and undo recording.
        /// </summary>
        Guid IAcquisitionInterpreterRefencer.AcquisitionOrInterpreter 
        { 
            get { return ReusedAcquisitionOrInterpreter; }
            set { ReusedAcquisitionOrInterpreter = value; }
        }

        /// <summary>
        /// Validation of the referenced interpreter Guid through the interface is served by
        /// InterpreterGUIDValidating, which also gates removal of an outgoing interpreter.
        /// </summary>
        event EventHandler<ValidatingEventArgs> IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuidValidating
        {
            add { InterpreterGUIDValidating += value; }
            remove { InterpreterGUIDValidating -= value; }
        }

        /// <summary>
        /// Both interface events for the acquisition-or-interpreter Guid map onto the
        /// ReusedAcquisitionOrInterpreter events.
        /// </summary>
        event EventHandler<ValidatingEventArgs> IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterValidating
        {
            add { ReusedAcquisitionOrInterpreterValidating += value; }
            remove { ReusedAcquisitionOrInterpreterValidating -= value; }
        }

        event EventHandler IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterChanged
        {
            add { ReusedAcquisitionOrInterpreterChanged += value; }
            remove { ReusedAcquisitionOrInterpreterChanged -= value; }
        }

        /// <summary>
        /// Maps the interface Guid onto InterpreterGUID, not onto the reference object, so setting
        /// it does not by itself change ReferenceAcquisitionInterpreter.
        /// </summary>
        Guid IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuid
        {
            get { return InterpreterGUID; }
            set { InterpreterGUID = value; }
        }
        /// <summary>
        /// Setting the reference through the interface runs the full detach, removal and
        /// resubscribe sequence of the public setter.
        /// </summary>
        AcquisitionInterpreter IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreter
        {
            get { return ReferenceAcquisitionInterpreter; }
            set { ReferenceAcquisitionInterpreter = value; }
        }



        #endregion
        #endregion
    }
}
