using System;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A class representing the aspect ratio scaling style.
    /// </summary>
    public class AspectRatioScalingStyle : ScopeMemberBase
    {
        #region member fields
        string _aspectRatioScaling;
        AxisOrientation _referenceAxis;
        bool _keepAspectRatio;
        #endregion

        
        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public AspectRatioScalingStyle()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = (HierarchyVisibility)3;
            // Built-in defaults are set first. User settings may override them through _SetCopy,
            // which assigns the fields directly, so no undo commands or change events are
            // produced.
            _keepAspectRatio = false;
            _referenceAxis = AxisOrientation.X;
            _aspectRatioScaling = "1:1";
            // These defaults match the "1:1" ratio. A ratio copied from user settings brings its
            // scale factors along through _SetCopy.
            XScaleFactor = 1.0;
            YScaleFactor = 1.0;
            Suffix = ".svstyle";
            if (ScopeProjectBase.UseUserSettings)
            {
                _SetCopy(ScopeUserSettings.Instance.AspectRatioScalingStyle);
            }
            // These are assigned after the user-settings copy, so the copy never leaves this
            // instance file based or with a path.
            IsFileBased = false;
            FilePath = string.Empty;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="org">the style to copy</param>
        public AspectRatioScalingStyle(AspectRatioScalingStyle org)
            : base(org)
        {
            // The base copy constructor runs _SetCopy, which takes the ratio and its factors.
        }
        #endregion

        #region properties

        internal double XScaleFactor { get; private set; }
        internal double YScaleFactor { get; private set; }

        #region AspectRatioScaling properties

        /// <summary>
        /// gets/sets the <see cref="AspectRatioScalingStyle"/>'s AspectRatioScaling. Valid values are width:height e.g. 4:3, whereas width and height are non-zero double values. 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("AspectRatioScalingStyle.AspectRatioScaling")]
        [ResourceCategory("AspectRatio")]
        [ResourceDisplayName("AspectRatioScalingStyle.AspectRatioScaling")]
        [Browsable(true)]
        [ReadOnly(false)]
        public string AspectRatioScaling
        {
            get { return _aspectRatioScaling; }
            set
            {
                if (_aspectRatioScaling != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AspectRatioScaling <{1}->{2}>",
                        Title, value, _aspectRatioScaling), Namespace);
                    // Validation runs before the command is filled. A rejected value leaves the
                    // field unchanged, raises no change events and appends nothing to the undo
                    // history.
                    if (OnAspectRatioScalingValidating(value))
                    {
                        cmd.PreValue = _aspectRatioScaling;
                        cmd.SetValue = value;
                        // Undo and redo repeat the same changing, assign and changed order as a
                        // direct set. This keeps the scale factors and listeners in step after
                        // either action.
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeAspectRatioScalingChanged();
                            _aspectRatioScaling = (string)preVal;
                            OnAspectRatioScalingChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeAspectRatioScalingChanged();
                            _aspectRatioScaling = (string)setVal;
                            OnAspectRatioScalingChanged();
                        };

                        // The changing notification is skipped only while the field is still null.
                        // After construction it holds "1:1" or a copied value, so it normally
                        // fires.
                        if (_aspectRatioScaling != null)
                            OnBeforeAspectRatioScalingChanged();

                        _aspectRatioScaling = (string)value;
                        OnAspectRatioScalingChanged();

                        // The command is appended only after the new value is applied and
                        // announced, so undo history holds only changes that actually happened.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="AspectRatioScalingValidating"/> event.
        /// Returns 'false' if the value is not of the form width:height with non-zero numbers,
        /// otherwise 'true' unless cancel property of event data is set 'true'. 
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>'true' unless the value is invalid or event's cancel property set 'true' </returns>
        protected internal virtual bool OnAspectRatioScalingValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // For example, "4:3" splits into two parts and passes. "4:3:2", "4" and "0:3" return
            // false before any validating handler runs.
            string[] arr = value.Split(new char[]{':'});
            if(arr.Length != 2)
                return false;

            foreach (string str in arr)
            {
                double x;
                // Zero is rejected because OnAspectRatioScalingChanged divides by each part.
                // TryParse uses the current culture, so the decimal separator follows it.
                if (!double.TryParse(str, out x) || x==0)
                    return false;
            }

            // Attributes are refreshed only for well-formed values, and before handlers get the
            // chance to cancel.
            OnPropertyAttributesChanged();

            // The handler can veto even a well-formed ratio by setting Cancel.
            e.Cancel = false;
            AspectRatioScalingValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs, when <see cref="AspectRatioScaling"/> is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> AspectRatioScalingValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="AspectRatioScaling"/>.
        /// </summary>
        protected internal virtual void OnBeforeAspectRatioScalingChanged()
        {
              RaisePropertyChanging("AspectRatioScaling");
        }

        /// <summary>
        /// Occurs, when <see cref="AspectRatioScaling"/> has been changed.
        /// </summary>
        public event EventHandler AspectRatioScalingChanged;

        /// <summary>
        /// Raises the <see cref="AspectRatioScalingChanged"/> event.
        /// </summary>
        protected internal virtual void OnAspectRatioScalingChanged()
        {
            // This relies on the stored value having passed validation, so both parts parse and
            // neither is zero. double.Parse uses the same culture as the validation.
            string[] arr = AspectRatioScaling.Split(new char[] { ':' });
            double mainTrendWidth = double.Parse(arr[0]);
            double mainTrendHeight = double.Parse(arr[1]);
            // The two factors are reciprocals. For "4:3", XScaleFactor = 3/4 = 0.75 and
            // YScaleFactor = 4/3 ≈ 1.333.
            XScaleFactor = mainTrendHeight / mainTrendWidth;
            YScaleFactor = mainTrendWidth / mainTrendHeight;

            // The factors are recomputed before any listener is notified, so handlers read the
            // updated values.
            AspectRatioScalingChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("AspectRatioScaling", true);
        }
        #endregion


        #region ReferenceAxis properties

        /// <summary>
        /// gets/sets the <see cref="AspectRatioScalingStyle"/>'s ReferenceAxis. An axis defining the primary dimension during scaling. 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("AspectRatioScalingStyle.ReferenceAxis")]
        [ResourceCategory("AspectRatio")]
        [ResourceDisplayName("AspectRatioScalingStyle.ReferenceAxis")]
        [Browsable(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(ReferenceAxisConverter))]
        public AxisOrientation ReferenceAxis
        {
            get { return _referenceAxis; }
            set
            {
                if (_referenceAxis != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ReferenceAxis <{1}->{2}>",
                        Title, value, _referenceAxis), Namespace);
                    if (OnReferenceAxisValidating(value))
                    {
                        cmd.PreValue = _referenceAxis;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeReferenceAxisChanged();
                            _referenceAxis = (AxisOrientation)preVal;
                            OnReferenceAxisChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeReferenceAxisChanged();
                            _referenceAxis = (AxisOrientation)setVal;
                            OnReferenceAxisChanged();
                        };

                        // Unlike AspectRatioScaling, the changing notification here is
                        // unconditional because an enum field is never null.
                        OnBeforeReferenceAxisChanged();

                        _referenceAxis = value;
                        OnReferenceAxisChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ReferenceAxisValidating"/> event.
        /// Returns 'true' unless cancel property of event data is set 'true'. 
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>'true' unless event's cancel property set 'true' </returns>
        protected internal virtual bool OnReferenceAxisValidating(AxisOrientation value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Only X and Y are accepted. Any other AxisOrientation value is cancelled before
            // handlers run, although a handler still receives the event and can reset Cancel.
            if(value != AxisOrientation.X && value != AxisOrientation.Y)
                e.Cancel = true;

            ReferenceAxisValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs, when <see cref="ReferenceAxis"/> is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ReferenceAxisValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="ReferenceAxis"/>.
        /// </summary>
        protected internal virtual void OnBeforeReferenceAxisChanged()
        {
              RaisePropertyChanging("ReferenceAxis");
        }

        /// <summary>
        /// Occurs, when <see cref="ReferenceAxis"/> has been changed.
        /// </summary>
        public event EventHandler ReferenceAxisChanged;

        /// <summary>
        /// Raises the <see cref="ReferenceAxisChanged"/> event.
        /// </summary>
        protected internal virtual void OnReferenceAxisChanged()
        {
            ReferenceAxisChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ReferenceAxis", true);
        }
        #endregion


        #region KeepAspectRatio properties

        /// <summary>
        /// gets/sets the <see cref="AspectRatioScalingStyle"/>'s KeepAspectRatio. Flag to indicate whether the aspect ratio should be kept during resizing.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("AspectRatioScalingStyle.KeepAspectRatio")]
        [ResourceCategory("AspectRatio")]
        [ResourceDisplayName("AspectRatioScalingStyle.KeepAspectRatio")]
        [Browsable(true)]
        [ReadOnly(false)]
        public bool KeepAspectRatio
        {
            get { return _keepAspectRatio; }
            set
            {
                if (_keepAspectRatio != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.KeepAspectRatio <{1}->{2}>",
                        Title, value, _keepAspectRatio), Namespace);
                    if (OnKeepAspectRatioValidating(value))
                    {
                        cmd.PreValue = _keepAspectRatio;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeKeepAspectRatioChanged();
                            _keepAspectRatio = (bool)preVal;
                            OnKeepAspectRatioChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeKeepAspectRatioChanged();
                            _keepAspectRatio = (bool)setVal;
                            OnKeepAspectRatioChanged();
                        };

                        OnBeforeKeepAspectRatioChanged();

                        _keepAspectRatio = value;
                        OnKeepAspectRatioChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="KeepAspectRatioValidating"/> event.
        /// Returns 'true' unless cancel property of event data is set 'true'. 
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>'true' unless event's cancel property set 'true' </returns>
        protected internal virtual bool OnKeepAspectRatioValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            KeepAspectRatioValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs, when <see cref="KeepAspectRatio"/> is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> KeepAspectRatioValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="KeepAspectRatio"/>.
        /// </summary>
        protected internal virtual void OnBeforeKeepAspectRatioChanged()
        {
              RaisePropertyChanging("KeepAspectRatio");
        }

        /// <summary>
        /// Occurs, when <see cref="KeepAspectRatio"/> has been changed.
        /// </summary>
        public event EventHandler KeepAspectRatioChanged;

        /// <summary>
        /// Raises the <see cref="KeepAspectRatioChanged"/> event.
        /// </summary>
        protected internal virtual void OnKeepAspectRatioChanged()
        {
            // Attributes are refreshed first because UpdatePropertyAttributes makes ReferenceAxis
            // and AspectRatioScaling read-only while this flag is false.
            OnPropertyAttributesChanged();
            KeepAspectRatioChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("KeepAspectRatio", true);
        }
        #endregion


        #endregion

        #region methods


        /// <summary>
        /// Updates the enabled and readonly attribute of property manager.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            SetBrowsable(false, "DisplayColor");
            // Ratio and reference axis can be edited only while KeepAspectRatio is true.
            SetReadOnly(!KeepAspectRatio, "ReferenceAxis", "AspectRatioScaling");
        }
        /// <summary>
        /// Copies the three style fields and the scale factors directly, without validation, undo
        /// commands or change notifications.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            // A source of another type only gets the base copy, and the three fields here keep
            // their current values.
            AspectRatioScalingStyle source = org as AspectRatioScalingStyle;
            if (source != null)
            {
                _aspectRatioScaling = source._aspectRatioScaling;
                _keepAspectRatio = source._keepAspectRatio;
                _referenceAxis = source._referenceAxis;
                XScaleFactor = source.XScaleFactor;
                YScaleFactor = source.YScaleFactor;
            }
        }
        #endregion
    }
}
