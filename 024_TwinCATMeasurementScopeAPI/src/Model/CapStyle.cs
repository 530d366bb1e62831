/*
 * Holds a style's cap settings, which are a float size and flags for showing a start cap and an
 * end cap, and sends every change through validation, change notification and the undo/redo
 * history. The CapSize, StartCap and EndCap setters share one path: ignore an unchanged value, ask
 * the matching On...Validating hook, build a MeasurementCommand with undo and redo delegates,
 * apply the value between the changing and changed notifications, then append the command to the
 * shared UndoRedoManager. _SetCopy writes the backing fields directly, so copying raises none of
 * these events and records no history. UpdatePropertyAttributes re-exposes the inherited
 * DisplayColor in the "Cap" category.
 */
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using System;
using System.Drawing;
using System.ComponentModel;


namespace TwinCAT.Measurement.Scope.API.Model
{
	/// <summary>
    /// Class for Cap style which contains startcap, endcap and cap size.
	/// </summary>
	public class CapStyle : ScopeMemberBase
    {
       
        /// <summary>
        /// Cap size, set to 3 by the constructor; through the CapSize setter it only takes values
        /// from 2 to 20 inclusive.
        /// </summary>
        private float _CapSize;
        /// <summary>
        /// Whether a start cap is shown; false after construction.
        /// </summary>
        private bool _StartCap;

        /// <summary>
        /// Whether an end cap is shown; false after construction.
        /// </summary>
        private bool _EndCap;
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the<see cref="CapStyle"/>
        /// </summary>
        public CapStyle():base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowInToolbox | HierarchyVisibility.ShowInHierarchy;

            // The fields are set directly rather than through the properties, so construction runs
            // no validation, raises no change events and adds nothing to the undo history.
            _StartCap = false;
            _EndCap = false;
            _CapSize = 3.0F;
            DisplayColor = Color.Red;
            Name = "Cap Style";
            this.Suffix = ".svstyle";

        }
        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="org"></param>
        public CapStyle(CapStyle org)
            : base(org)
        {

        }

        #endregion
        #region Public Properties
        /// <summary>
        /// CapSize. Default is 3
        /// </summary>    
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("CapStyle.CapSize", null)]
        [ResourceDescription("CapStyle.CapSize", null)]
        [ResourceCategory("Cap", null)]
        public float CapSize
        {
            get
            {
                return this._CapSize;
            }
            set
            {
                // Assigning the current value does nothing: no command, no validation and no
                // events.
                if (this._CapSize != value)
                {
                    // The command text shows the new value before the old one, so changing from 3
                    // to 5 gives "<5->3>" after the title. The command is built before validation
                    // and is dropped if validation fails.
                    MeasurementCommand Cmd = new MeasurementCommand(string.Format("{0}.CapSize <{1}->{2}>",
                                                      Title, value, _CapSize), Namespace);
                    // A rejected value leaves _CapSize unchanged, and nothing is appended to the
                    // history.
                    if (this.OnCapSizeValidating(value))
                    {
                        // The history later passes these values back to the delegates as object,
                        // where they are cast to float, so they must stay boxed floats.
                        Cmd.PreValue = _CapSize;
                        Cmd.SetValue = value;
                        // Undo repeats the same changing, assign and changed sequence as a normal
                        // edit, so listeners and bindings see an undo just like any other change.
                        Cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeCapSizeChanged();
                            this._CapSize = (float)preVal;
                            OnCapSizeChanged();
                        };
                        Cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeCapSizeChanged();
                            this._CapSize = (float)setVal;
                            OnCapSizeChanged();
                        };
                        // The changing notification goes out while the old value is still stored,
                        // and the changed notification after the new one is in place. The command
                        // is appended only after the change is applied, so the history holds only
                        // changes that took effect.
                        OnBeforeCapSizeChanged();
                        this._CapSize = value;
                        OnCapSizeChanged();
                        UndoRedoManager.Instance.Append(Cmd);
                    }
                }
            }
        }
        /// <summary>
        /// CapSizeValidating Event happen
        /// </summary>
        /// <returns></returns>
        protected internal virtual bool OnCapSizeValidating(float value)
        {
            // This range check runs before any subscriber is asked. For example, 1.5 or 25 raises
            // an error message and is rejected, while 2 and 20 pass to the event.
            if ((value < 2.0F) || (value > 20.0F))
            {
                this.RaiseMessage(string.Format(Resource.Message_PropertyValueOutOfRange, value,
                          "Cap Size", 2, 20), MessageEventArgs.MessageType.Error);
                return false;
            }
            // All handlers of the event share one args object, so any handler can veto by setting
            // Cancel, and a later handler can see or overwrite that choice.
            ValidatingEventArgs ArgValidating = new ValidatingEventArgs(value);
            if (this.CapSizeValidating != null)
            {
                this.CapSizeValidating(this, ArgValidating);
            }
            return !ArgValidating.Cancel;
        }
        /// <summary>
        /// CapSizeValidating Event
        /// </summary>
        public event EventHandler<ValidatingEventArgs> CapSizeValidating;
        /// <summary>
        /// Called before CapSizeChanged Event
        /// </summary>
        protected internal virtual void OnBeforeCapSizeChanged()
        {
            // Announces the coming change while CapSize still returns the old value.
            this.RaisePropertyChanging("CapSize");
        }
        /// <summary>
        /// CapSizeChanged Event
        /// </summary>
        public event EventHandler CapSizeChanged;
        /// <summary>
        /// Called after CapSizeChanged Event
        /// </summary>
        protected internal virtual void OnCapSizeChanged()
        {
            // The dedicated CapSizeChanged event fires before the general property-changed
            // notification.
            if (this.CapSizeChanged != null)
            {
                this.CapSizeChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("CapSize", true);
        }
        /// <summary>
        /// DisplayColor
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Cap", null)]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("CapStyle.CapColor", null)]
        [ResourceDescription("CapStyle.CapColor", null)]
        [Visible(true)]
        [Description("")]
        public override System.Drawing.Color DisplayColor
        {
            get
            {
                // DisplayColor adds no behavior of its own; the override only attaches the
                // cap-specific display and category attributes to the base property.
                return base.DisplayColor;
            }
            set
            {
                base.DisplayColor = value;
            }
        }
        /// <summary>
        /// StartCap. Default is false
        /// </summary>      
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("CapStyle.ShowStartcap", null)]
        [ResourceDescription("CapStyle.ShowStartcap", null)]
        [ResourceCategory("Cap", null)]
        public bool StartCap
        {
            get
            {
                return this._StartCap;
            }
            set
            {
                // Same undo/redo path as CapSize. A bool has no range to check, so only
                // StartCapValidating handlers can reject a value.
                if (this._StartCap != value)
                {
                    MeasurementCommand Cmd = new MeasurementCommand(string.Format("{0}.StartCap <{1}->{2}>",
                                                     Title, value, _StartCap), Namespace);
                    // If a handler cancels, the flag keeps its old value and no command is
                    // recorded.
                    if (this.OnStartCapValidating(value))
                    {
                        Cmd.PreValue = _StartCap;
                        Cmd.SetValue = value;
                        // The boxed bool stored in PreValue and SetValue comes back here and is
                        // cast to bool.
                        Cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeStartCapChanged();
                            this._StartCap = (bool)preVal;
                            OnStartCapChanged();
                        };
                        Cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeStartCapChanged();
                            this._StartCap = (bool)setVal;
                            OnStartCapChanged();
                        };
                        OnBeforeStartCapChanged();
                        this._StartCap = value;
                        OnStartCapChanged();
                        UndoRedoManager.Instance.Append(Cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Raise StartCapValidating Event
        /// </summary>
        /// <returns></returns>
        protected internal virtual bool OnStartCapValidating(bool value)
        {
            // No built-in rule applies; the value is accepted unless a subscriber sets Cancel.
            ValidatingEventArgs ArgValidating = new ValidatingEventArgs(value);
            if (this.StartCapValidating != null)
            {
                this.StartCapValidating(this, ArgValidating);
            }
            return !ArgValidating.Cancel;
        }
        /// <summary>
        /// StartCapValidating Event
        /// </summary>
        public event EventHandler<ValidatingEventArgs> StartCapValidating;
        /// <summary>
        /// Called before StartCapChanged Event
        /// </summary>
        protected internal virtual void OnBeforeStartCapChanged()
        {
            // Raised before _StartCap is assigned, both on a direct set and on undo or redo.
            this.RaisePropertyChanging("StartCap");
        }
        /// <summary>
        /// StartCapChanged Event
        /// </summary>
        public event EventHandler StartCapChanged;
        /// <summary>
        /// Called after StartCapChanged Event
        /// </summary>
        protected internal virtual void OnStartCapChanged()
        {
            // The StartCapChanged event fires first, then the general property-changed
            // notification.
            if (this.StartCapChanged != null)
            {
                this.StartCapChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("StartCap", true);
        }
        /// <summary>
        /// EndCap. Default is false
        /// </summary>  
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("CapStyle.ShowEndcap", null)]
        [ResourceDescription("CapStyle.ShowEndcap", null)]
        [ResourceCategory("Cap", null)]
        public bool EndCap
        {
            get
            {
                return this._EndCap;
            }
            set
            {
                // Mirrors StartCap, with the same undo/redo path and the same handler-only veto.
                if (this._EndCap != value)
                {
                    MeasurementCommand Cmd = new MeasurementCommand(string.Format("{0}.EndCap <{1}->{2}>",
                                                      Title, value, _EndCap), Namespace);
                    // A cancelled validation leaves _EndCap unchanged and adds no history entry.
                    if (this.OnEndCapValidating(value))
                    {
                        Cmd.PreValue = _EndCap;
                        Cmd.SetValue = value;
                        Cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeEndCapChanged();
                            this._EndCap = (bool)preVal;
                            OnEndCapChanged();
                        };
                        Cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeEndCapChanged();
                            this._EndCap = (bool)setVal;
                            OnEndCapChanged();
                        };
                        OnBeforeEndCapChanged();
                        this._EndCap = value;
                        OnEndCapChanged();
                        UndoRedoManager.Instance.Append(Cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Raise EndCapValidating Event
        /// </summary>
        /// <returns></returns>
        protected internal virtual bool OnEndCapValidating(bool value)
        {
            // No fixed rule applies; the result depends only on EndCapValidating subscribers.
            ValidatingEventArgs ArgValidating = new ValidatingEventArgs(value);
            if (this.EndCapValidating != null)
            {
                this.EndCapValidating(this, ArgValidating);
            }
            return !ArgValidating.Cancel;
        }
        /// <summary>
        /// EndCapValidating Event
        /// </summary>
        public event EventHandler<ValidatingEventArgs> EndCapValidating;
        /// <summary>
        /// Called before EndCapChanged Event
        /// </summary>
        protected internal virtual void OnBeforeEndCapChanged()
        {
            // Sent while EndCap still returns the previous flag.
            this.RaisePropertyChanging("EndCap");
        }
        /// <summary>
        /// EndCapChanged Event
        /// </summary>
        public event EventHandler EndCapChanged;
        /// <summary>
        /// Called after EndCapChanged Event
        /// </summary>
        protected internal virtual void OnEndCapChanged()
        {
            // The EndCapChanged event fires before the general property-changed notification, as
            // in the other two properties.
            if (this.EndCapChanged != null)
            {
                this.EndCapChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("EndCap", true);
        }
        #endregion

        /// <summary>
        /// overload of _SetCopy.
        /// Set the values of its private data member.
        /// This is called in the copy constructor and SetCopy function
        /// </summary>
        /// <param name="org">refernece to origin object</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Base members are copied first; the cap fields follow only when the source is a
            // CapStyle.
            base._SetCopy(org);

            // For a source of any other type, only the base state is copied and the cap fields
            // keep their current values.
            if (org is CapStyle)
            {
                CapStyle Orgn = (CapStyle)org;
                // The values are read through the source's getters but written straight into this
                // object's fields, so the copy raises no changing or changed events and creates no
                // undo entries.
                this._StartCap = Orgn.StartCap;
                this._EndCap = Orgn.EndCap;
                this._CapSize = Orgn.CapSize;
            }
        }
        /// <summary>
        /// call MeasurementMemberBase.UpdatePropertyAttributes to set all browsable false for all property
        /// you can call Call SetBrowsable/SetCategory/SetReadOnly/SetDisplayName to set attribute. See Also EnvironmentSettingsAttribute
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // The base call runs first, then the three calls below make DisplayColor visible
            // again, in the "Cap" category with the cap-color display name, matching the
            // attributes on the override.
            base.UpdatePropertyAttributes();
            //if this function is overridden, you should call SetBrowsable
            SetBrowsable(true, "DisplayColor");
            SetCategory("Cap", "DisplayColor");
            SetDisplayName("CapStyle.CapColor", "DisplayColor",null);
        }
    }
}
