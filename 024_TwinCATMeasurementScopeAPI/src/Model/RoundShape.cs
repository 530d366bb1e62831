/*
 * Models an elliptical arc shape made of a centre point, separate X and Y radii, a start angle and
 * an aperture (sweep) in degrees. The five editable values share one setter pattern. A setter
 * returns early when the value is unchanged, then validates it with built-in range checks and a
 * cancellable event. It then raises a changing notification, stores the value, and raises the
 * changed event and property-changed notification. Last, it recomputes the cached arc endpoints
 * and records an undo/redo command. Property updaters and XML loading feed values through those
 * setters, while copying writes the fields directly. ShapePoints exposes the centre, the four axis
 * extremes and both arc endpoints.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Xml;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Tools;
    using Converter;
    using Properties;

    /// <summary>
    /// Round shape class
    /// </summary>
    public class RoundShape : ScopeShape
    {
        #region Constructors (2) 

        /// <summary>
        /// Defaults describe a closed unit circle: both radii 1, centre (0,0), start 0 and aperture
        /// 360, so the start point (1,0) and the end point at 360 degrees coincide up to rounding.
        /// </summary>
        public RoundShape()
        {
            // The radii are written to their fields, bypassing the setters, so no validation,
            // events or undo commands are produced for these defaults.
            this._xRadius = 1;
            this._yRadius = 1;
            // This assignment goes through the Center setter. The old centre is null, so no
            // changing notification is raised and no undo step is recorded, but the changed event
            // and an endpoint refresh do run.
            this.Center = new double[2];

            this.Name = Resource.RoundShape_RoundShape_Round_Shape;
            this.aperture = 360.0;
            // Recomputes the endpoints once more. The refresh triggered by the Center assignment
            // ran while the aperture field was still 0, before the 360 aperture was written
            // directly.
            this._refreshVisibleCirclePoints();  
        }

        /// <summary>
        /// The body sets nothing itself; all state for the copy comes from the base constructor.
        /// </summary>
        public RoundShape(RoundShape roundShape) : base(roundShape)
        {
        }

        #endregion Constructors 

        #region Properties (6) 

        /// <summary>
        /// Builds a new list on every read with seven points in fixed order: centre, the +X, +Y, -X
        /// and -Y extremes, then the arc start and end points. For example, centre (3,4) with
        /// XRadius 2 and YRadius 1 gives (3,4), (5,4), (3,5), (1,4), (3,3), followed by the two arc
        /// points.
        /// </summary>
        public override ReadOnlyCollection<double[]> ShapePoints
        {
            get
            {
                List<double[]> points = new List<double[]>();
                points.Add(this.Center);
                points.Add(new double[] { this.Center[0] + this.XRadius, this.Center[1] });
                points.Add(new double[] { this.Center[0], this.Center[1] + this.YRadius });
                points.Add(new double[] { this.Center[0] - this.XRadius, this.Center[1] });
                points.Add(new double[] { this.Center[0], this.Center[1] - this.YRadius });
                // The arc points are the values cached by the last endpoint refresh, not computed
                // here.
                points.Add(this.startPoint);
                points.Add(this.endPoint);
                return new ReadOnlyCollection<double[]>(points);
            }
        }

        #region Center
        private double[] _center;
        /// <summary>
        /// Two-element array holding the X and Y coordinates of the centre. The setters replace the
        /// array as a whole rather than changing its elements.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("RoundShape.Center", null)]
        [ResourceDescription("RoundShape.Center", null)]
        [ResourceCategory("ShapeDefinition", null)]
        [TypeConverter(typeof(CoordinateConverter))]
        public double[] Center
        {
            get
            {
                return this._center;
            }
            set
            {
                // Reference comparison first, so assigning the same array instance does nothing at
                // all.
                if (this._center != value)
                {
                    // A different array with equal contents also returns early, so re-entering the
                    // same coordinates raises no events and adds no undo step.
                    if (this._center != null && value != null
                        && Enumerable.SequenceEqual<double>(this._center, value))
                    {
                        return;
                    }
                    string szMessage = string.Format("{0}.Center <{1}->{2}>", this.Title, value, this._center);
                    MeasurementCommand command = new MeasurementCommand(szMessage, this.Namespace);
                    // Validation rejects arrays that do not have exactly two elements and lets
                    // CenterValidating handlers cancel. A rejected value leaves the centre and the
                    // history untouched.
                    if (this.OnCenterValidating(value))
                    {
                        command.PreValue = this._center;
                        command.SetValue = value;
                        // Undo and redo replay the same before and after notifications as a normal
                        // set, so listeners and the cached arc points follow the restored value.
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeCenterChanged();
                            this._center = (double[])preVal;
                            this.OnCenterChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeCenterChanged();
                            this._center = (double[])setVal;
                            this.OnCenterChanged();
                        };
                        // No changing notification is raised when there was no centre before,
                        // which is the case during construction.
                        if (this._center != null)
                        {
                            this.OnBeforeCenterChanged();
                        }
                        this._center = value;
                        this.OnCenterChanged();

                        // The command is added to the history only after the value is applied, so
                        // a change that fails validation leaves no undo step. The first assignment
                        // from no centre is not recorded, so undo never goes back to a null centre.
                        if (command.PreValue != null)
                        {
                            UndoRedoManager.Instance.Append(command);
                        }
                    }
                }
            }
        }

        #endregion Center


        #region CenterValidating
        ///<summary>
        ///Occurs before Center value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        public event EventHandler<ValidatingEventArgs> CenterValidating;
        ///<summary>
        ///Raised before Center value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        protected internal virtual bool OnCenterValidating(double[] value)
        {
            // Arrays of the wrong length are refused silently, with no user message, and handlers
            // never see them. For example, {1, 2, 3} returns false here.
            if (value.Length != 2)
            {
                return false;
            }
            ValidatingEventArgs validateEvent = new ValidatingEventArgs(value);
            if (this.CenterValidating != null) this.CenterValidating(this, validateEvent);
            return !validateEvent.Cancel;
        }
        #endregion Center


        #region CenterChanged
        ///<summary>
        ///Occurs before Center value changes.
        ///</summary>
        protected internal virtual void OnBeforeCenterChanged()
        {
            this.RaisePropertyChanging("Center");
            return;
        }
 
        ///<summary>
        ///Occurs after Center value changed.
        ///</summary>
        ///<remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        public event EventHandler CenterChanged;
        ///<summary>
        ///Raised after Center value changed.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        protected internal virtual void OnCenterChanged()
        {
            // Order is changed event, then property-changed notification, then endpoint refresh.
            // Handlers of the first two still see the arc start and end points computed from the
            // previous centre.
            if (this.CenterChanged != null)
            {
                this.CenterChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Center", true);
            this._refreshVisibleCirclePoints();
            return;
        }
        #endregion Center

        #region XRadius
        private double _xRadius;
        /// <summary>
        /// Unlike StartDegree and Aperture, there is no built-in range check: only an
        /// XRadiusValidating handler can reject a value, so zero or negative radii are accepted
        /// otherwise.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("RoundShape.XRadius", null)]
        [ResourceDescription("RoundShape.XRadius", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double XRadius
        {
            get
            {
                return _xRadius;
            }
            set
            {
                // Exact double comparison, so setting the current value is a no-op without
                // notification or undo entry.
                if (this._xRadius != value)
                {
                    string szMessage = string.Format("{0}.XRadius <{1}->{2}>", this.Title, value, this._xRadius);
                    MeasurementCommand command = new MeasurementCommand(szMessage, this.Namespace);
                    if (this.OnXRadiusValidating(value))
                    {
                        command.PreValue = this._xRadius;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeXRadiusChanged();
                            this._xRadius = (double)preVal;
                            this.OnXRadiusChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeXRadiusChanged();
                            this._xRadius = (double)setVal;
                            this.OnXRadiusChanged();
                        };
                        this.OnBeforeXRadiusChanged();
                        this._xRadius = value;
                        this.OnXRadiusChanged();

                        // The command is always appended once the value is applied, because a
                        // radius always has a previous value, unlike the centre.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        #endregion XRadius


        #region XRadiusValidating
        ///<summary>
        ///Occurs before XRadius value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        public event EventHandler<ValidatingEventArgs> XRadiusValidating;
        ///<summary>
        ///Raised before XRadius value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        protected internal virtual bool OnXRadiusValidating(double value)
        {
            ValidatingEventArgs validateEvent = new ValidatingEventArgs(value);
            if (this.XRadiusValidating != null) this.XRadiusValidating(this, validateEvent);
            return !validateEvent.Cancel;
        }
        #endregion XRadius


        #region XRadiusChanged
        ///<summary>
        ///Occurs before XRadius value changes.
        ///</summary>
        protected internal virtual void OnBeforeXRadiusChanged()
        {
            this.RaisePropertyChanging("XRadius");
            return;
        }

        ///<summary>
        ///Occurs after XRadius value changed.
        ///</summary>
        ///<remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        public event EventHandler XRadiusChanged;
        ///<summary>
        ///Raised after XRadius value changed.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        protected internal virtual void OnXRadiusChanged()
        {
            if (this.XRadiusChanged != null)
            {
                this.XRadiusChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("XRadius", true);
            this._refreshVisibleCirclePoints();
            return;
        }
        #endregion XRadius

        #region YRadius
        private double _yRadius;
        /// <summary>
        /// Follows the XRadius pattern, with no built-in range check, and scales the Y components
        /// of the axis extremes and arc points.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("RoundShape.YRadius", null)]
        [ResourceDescription("RoundShape.YRadius", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double YRadius
        {
            get
            {
                return _yRadius;
            }
            set
            {
                if (this._yRadius != value)
                {
                    string szMessage = string.Format("{0}.YRadius <{1}->{2}>", this.Title, value, this._yRadius);
                    MeasurementCommand command = new MeasurementCommand(szMessage, this.Namespace);
                    // Only a YRadiusValidating handler can cancel; a rejected value leaves the
                    // radius and undo history unchanged.
                    if (this.OnYRadiusValidating(value))
                    {
                        command.PreValue = this._yRadius;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeYRadiusChanged();
                            this._yRadius = (double)preVal;
                            this.OnYRadiusChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeYRadiusChanged();
                            this._yRadius = (double)setVal;
                            this.OnYRadiusChanged();
                        };
                        this.OnBeforeYRadiusChanged();
                        this._yRadius = value;
                        this.OnYRadiusChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        #endregion YRadius


        #region YRadiusValidating
        ///<summary>
        ///Occurs before YRadius value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        public event EventHandler<ValidatingEventArgs> YRadiusValidating;
        ///<summary>
        ///Raised before YRadius value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        protected internal virtual bool OnYRadiusValidating(double value)
        {
            ValidatingEventArgs validateEvent = new ValidatingEventArgs(value);
            if (this.YRadiusValidating != null) this.YRadiusValidating(this, validateEvent);
            return !validateEvent.Cancel;
        }
        #endregion YRadius


        #region YRadiusChanged
        ///<summary>
        ///Occurs before YRadius value changes.
        ///</summary>
        protected internal virtual void OnBeforeYRadiusChanged()
        {
            this.RaisePropertyChanging("YRadius");
            return;
        }

        ///<summary>
        ///Occurs after YRadius value changed.
        ///</summary>
        ///<remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        public event EventHandler YRadiusChanged;
        ///<summary>
        ///Raised after YRadius value changed.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        protected internal virtual void OnYRadiusChanged()
        {
            if (this.YRadiusChanged != null)
            {
                this.YRadiusChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("YRadius", true);
            this._refreshVisibleCirclePoints();
            return;
        }
        #endregion YRadius

        #region StartDegree
        /// <summary>
        /// Start angle in degrees. 0 points along +X, and angles grow toward +Y, as computed in the
        /// endpoint refresh.
        /// </summary>
        private double startDegree;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("RoundShape.StartDegree", null)]
        [ResourceDescription("RoundShape.StartDegree", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double StartDegree
        {
            get
            {
                return startDegree;
            }
            set
            {
                if (this.startDegree != value)
                {
                    string szMessage = string.Format("{0}.StartDegree <{1}->{2}>", this.Title, value, this.startDegree);
                    MeasurementCommand command = new MeasurementCommand(szMessage, this.Namespace);
                    // Out-of-range values are filtered inside the validation call, which reports
                    // them to the user and returns false, so nothing is set or recorded.
                    if (this.OnStartDegreeValidating(value))
                    {
                        command.PreValue = this.startDegree;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeStartDegreeChanged();
                            this.startDegree = (double)preVal;
                            this.OnStartDegreeChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeStartDegreeChanged();
                            this.startDegree = (double)setVal;
                            this.OnStartDegreeChanged();
                        };
                        this.OnBeforeStartDegreeChanged();
                        this.startDegree = value;
                        this.OnStartDegreeChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        #endregion StartDegree


        #region StartDegreeValidating
        ///<summary>
        ///Occurs before StartDegree value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        public event EventHandler<ValidatingEventArgs> StartDegreeValidating;
        ///<summary>
        ///Raised before StartDegree value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        protected internal virtual bool OnStartDegreeValidating(double value)
        {
            // The allowed range is 0 to 360 inclusive, checked before any handler runs. For
            // example, 400 raises the out-of-range user message and is refused.
            if (value < 0.0 || value > 360.0)
            {
                this.RaiseMessage(
                    string.Format(
                        Resource.Message_PropertyValueOutOfRange,
                        value, 
                        "Start Degree",
                        0,
                        360), 
                    MessageEventArgs.MessageType.UserMessageID);
                return false;
            }
            ValidatingEventArgs validateEvent = new ValidatingEventArgs(value);
            if (this.StartDegreeValidating != null) this.StartDegreeValidating(this, validateEvent);
            return !validateEvent.Cancel;
        }
        #endregion StartDegree


        #region StartDegreeChanged
        ///<summary>
        ///Occurs before StartDegree value changes.
        ///</summary>
        protected internal virtual void OnBeforeStartDegreeChanged()
        {
            this.RaisePropertyChanging("StartDegree");
            return;
        }

        ///<summary>
        ///Occurs after StartDegree value changed.
        ///</summary>
        ///<remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        public event EventHandler StartDegreeChanged;
        ///<summary>
        ///Raised after StartDegree value changed.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        protected internal virtual void OnStartDegreeChanged()
        {
            if (this.StartDegreeChanged != null)
            {
                this.StartDegreeChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("StartDegree", true);
            // Recomputing here moves both arc points, since the end angle is StartDegree plus
            // Aperture.
            this._refreshVisibleCirclePoints();
            return;
        }
        #endregion StartDegree

        #region Aperture
        /// <summary>
        /// Sweep of the visible arc in degrees, measured from StartDegree. The constructor sets 360
        /// directly for a full ellipse.
        /// </summary>
        private double aperture;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("RoundShape.Aperture", null)]
        [ResourceDescription("RoundShape.Aperture", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double Aperture
        {
            get
            {
                return aperture;
            }
            set
            {
                if (this.aperture != value)
                {
                    string szMessage = string.Format("{0}.Aperture <{1}->{2}>", this.Title, value, this.aperture);
                    MeasurementCommand command = new MeasurementCommand(szMessage, this.Namespace);
                    // As with StartDegree, range failures are reported inside the validation call
                    // and leave the value unchanged.
                    if (this.OnApertureValidating(value))
                    {
                        command.PreValue = this.aperture;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeApertureChanged();
                            this.aperture = (double)preVal;
                            this.OnApertureChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeApertureChanged();
                            this.aperture = (double)setVal;
                            this.OnApertureChanged();
                        };
                        this.OnBeforeApertureChanged();
                        this.aperture = value;
                        this.OnApertureChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        #endregion Aperture


        #region ApertureValidating
        ///<summary>
        ///Occurs before Aperture value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        public event EventHandler<ValidatingEventArgs> ApertureValidating;
        ///<summary>
        ///Raised before Aperture value changes.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanging event.
        ///</remarks> 
        protected internal virtual bool OnApertureValidating(double value)
        {
            // The allowed range is 1 to 360 inclusive, so a zero or fractional sub-degree sweep
            // such as 0.5 is refused with a user message before handlers run.
            if (value < 1.0 || value > 360.0)
            {
                this.RaiseMessage(
                    string.Format(
                        Resource.Message_PropertyValueOutOfRange,
                        value, 
                        "Aperture",
                        1,
                        360), 
                    MessageEventArgs.MessageType.UserMessageID);
                return false;
            }
            ValidatingEventArgs validateEvent = new ValidatingEventArgs(value);
            if (this.ApertureValidating != null) this.ApertureValidating(this, validateEvent);
            return !validateEvent.Cancel;
        }
        #endregion Aperture


        #region ApertureChanged
        ///<summary>
        ///Occurs before Aperture value changes.
        ///</summary>
        protected internal virtual void OnBeforeApertureChanged()
        {
            this.RaisePropertyChanging("Aperture");
            return;
        }

        ///<summary>
        ///Occurs after Aperture value changed.
        ///</summary>
        ///<remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        public event EventHandler ApertureChanged;
        ///<summary>
        ///Raised after Aperture value changed.
        ///</summary>
        /// <remarks>
        ///This event happend before OnPropertyChanged event.
        ///</remarks>
        protected internal virtual void OnApertureChanged()
        {
            if (this.ApertureChanged != null)
            {
                this.ApertureChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Aperture", true);
            // Only the end point actually moves on an aperture change, but both cached points are
            // rebuilt.
            this._refreshVisibleCirclePoints();
            return;
        }
        #endregion Aperture

        #endregion Properties 
        #region Methods 
        
        /// <summary>
        /// Cached arc endpoints, replaced as new arrays on every refresh and exposed as the last
        /// two entries of ShapePoints.
        /// </summary>
        private double[] startPoint;
        private double[] endPoint;

        /// <summary>
        /// Places both points on the ellipse as radius times cos or sin of the angle in radians,
        /// offset by the centre; Center must already be non-null. Example: centre (0,0), XRadius 2,
        /// YRadius 1, StartDegree 0 and Aperture 90 give start (2,0) and end (about 0, 1). The end
        /// angle may exceed 360, up to 720, which cos and sin handle by wrapping.
        /// </summary>
        private void _refreshVisibleCirclePoints()
        {
            this.startPoint = new double[2];
            this.startPoint[0] = this.XRadius * Math.Cos(Math.PI * this.StartDegree / 180) + Center[0];
            this.startPoint[1] = this.YRadius * Math.Sin(Math.PI * this.StartDegree / 180) + Center[1];
            this.endPoint = new double[2];
            this.endPoint[0] = this.XRadius * Math.Cos(Math.PI * (this.StartDegree + this.Aperture) / 180) + Center[0];
            this.endPoint[1] = this.YRadius * Math.Sin(Math.PI * (this.StartDegree + this.Aperture) / 180) + Center[1];
            // Notifies only after both arrays are rebuilt, so a listener never sees a new start
            // point with an old end point.
            this.RaiseRefreshPoints();
        }
        /// <summary>
        /// Create the icon for the shape
        /// </summary>
        protected override void CreateIcon()
        {
            // Draws a 32x32 icon at 96 dpi: the whole square is filled with DisplayColor and the
            // round-shape mask image is drawn over it.
            using (Bitmap roundShapeBitmap = new Bitmap(32, 32))
            {
                roundShapeBitmap.SetResolution(96, 96);
                using (Graphics grap = Graphics.FromImage(roundShapeBitmap))
                {
                    Bitmap mask;
                    // The invisible mask is used only when a style exists and is hidden; a null
                    // Style gets the normal mask.
                    if (this.Style != null && !this.Style.Visible)
                    {
                        mask = Resource.RoundShapeMaskInvisible;
                    }
                    else
                    {
                        mask = Resource.RoundShapeMask;
                    }
                    grap.FillRectangle(new SolidBrush(this.DisplayColor), 0, 0, 32, 32);
                    grap.DrawImage(mask, new Point(0, 0));
                    // GetHicon creates a native icon handle that Icon.FromHandle does not own. The
                    // icon is cloned into a managed copy so that the native handle can be
                    // destroyed right after.
                    Icon icon = Icon.FromHandle(roundShapeBitmap.GetHicon());
                    this.Icon = (Icon)icon.Clone();
                    IconHelper.DestroyIcon(icon.Handle);
                }
            }
        }
        /// <summary>
        /// Set copy
        /// </summary>
        /// <param name="org"></param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Copies the shape's own values straight into the fields, bypassing the setters, so no
            // validation, events or undo commands occur. Center is taken from the source's getter,
            // so both shapes hold the same array instance.
            if (org is RoundShape)
            {
                this._center = ((RoundShape)org).Center;
                this._yRadius = ((RoundShape)org).YRadius;
                this._xRadius = ((RoundShape)org).XRadius;
                this.startDegree = ((RoundShape)org).StartDegree;
                this.aperture = ((RoundShape)org).Aperture;
                // Fields were written directly, so the cached arc points must be recomputed here
                // to match them.
                this._refreshVisibleCirclePoints();
            }
            // The base copy runs for every source, after the round-shape fields when the source is
            // a RoundShape.
            base._SetCopy(org);
        }

        /// <summary>
        /// Double-array properties such as Center are read as an array of "Double" elements.
        /// Assigning them through reflection invokes the property setter, so the length check,
        /// events and undo logic apply to loaded values.
        /// </summary>
        protected override void ReadXmlProperty(XmlReader reader, System.Reflection.PropertyInfo pInfo, string name)
        {
            if (pInfo.PropertyType == typeof(double[]))
            {
                pInfo.SetValue(this, this.ReadXmlArrayProperty<double>(reader, pInfo, "Double"), null);
            }
            else
            {
                base.ReadXmlProperty(reader, pInfo, name);
            }
        }

#endregion Methods

        #region Property attribute setting and refreshing (8)
        /// <summary>
        /// Each geometric property becomes read-only while a property updater with a reference
        /// acquisition interpreter drives it, so manual edits cannot conflict with the dynamic
        /// value.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            SetBrowsable(true, "Name");

            SetReadOnly(Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "Aperture"), "Aperture");
            SetReadOnly(Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "StartDegree"), "StartDegree");

            SetReadOnly(Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "XRadius"), "XRadius");
            SetReadOnly(Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "YRadius"), "YRadius");
            // Center is locked only when both its X and Y updaters exist. With just an X updater,
            // for example, the centre stays editable.
            SetReadOnly(Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "Center" && x.AdditionalPropertyInfo == "X")
                && Any<PropertyUpdater>((x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == "Center" && x.AdditionalPropertyInfo == "Y"), "Center");
        }
        /// <summary>
        /// Routes a dynamic updater to the matching value setter by property name. Names not listed
        /// here get no setter assigned.
        /// </summary>
        protected override void addedPropertyUpdater(PropertyUpdater propertyUpdater)
        {
            base.addedPropertyUpdater(propertyUpdater);
            // Every added updater is placed in the dynamic definition category, whatever property
            // it targets.
            propertyUpdater.CategoryName = "ShapeDefinitionDynamic";
            if (propertyUpdater != null)
            {
                switch (propertyUpdater.PropertyName)
                {
                    case "Aperture":
                        propertyUpdater._PropertySetter = refreshValue_Aperture;
                        break;
                    case "StartDegree":
                        propertyUpdater._PropertySetter = refreshValue_StartDegree;
                        break;
                    case "XRadius":
                        propertyUpdater.PropertyDisplayName = Resource.RoundShape_XRadius_DisplayName;
                        propertyUpdater._PropertySetter = refreshValue_XRadius;
                        break;
                    case "YRadius":
                        propertyUpdater.PropertyDisplayName = Resource.RoundShape_YRadius_DisplayName;
                        propertyUpdater._PropertySetter = refreshValue_YRadius;
                        break;
                    case "Center":
                        // Center needs two updaters, one per coordinate, selected by
                        // AdditionalPropertyInfo; any other value assigns no setter.
                        switch (propertyUpdater.AdditionalPropertyInfo)
                        {
                            case "X":
                                propertyUpdater.PropertyDisplayName = "Center (X)";
                                propertyUpdater._PropertySetter = refreshValue_XCenter;
                                break;
                            case "Y":
                                propertyUpdater.PropertyDisplayName = "Center (Y)";
                                propertyUpdater._PropertySetter = refreshValue_YCenter;
                                break;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// The incoming value is converted via ToString and parsed as a double, so unparseable
        /// values are ignored silently. Parsed values still pass the Aperture validation, so "0"
        /// parses but is refused with a user message.
        /// </summary>
        private void refreshValue_Aperture(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value))
            {
                this.Aperture = value;
            }
        }
        /// <summary>
        /// "45" parses and sets StartDegree to 45 through the setter, with events and an undo step;
        /// "400" parses but fails the range check.
        /// </summary>
        private void refreshValue_StartDegree(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value))
            {
                this.StartDegree = value;
            }
        }
        /// <summary>
        /// Values that parse are applied through the XRadius setter, so XRadiusValidating handlers
        /// can still cancel them.
        /// </summary>
        private void refreshValue_XRadius(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value))
            {
                this.XRadius = value;
            }
        }
        /// <summary>
        /// Same path as the X radius, ending in the YRadius setter.
        /// </summary>
        private void refreshValue_YRadius(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value))
            {
                this.YRadius = value;
            }
        }
        /// <summary>
        /// Replaces only the X coordinate by building a new array that keeps the current Y. For
        /// example, centre (3,4) with "7" becomes (7,4). Nothing happens unless a two-element
        /// centre already exists.
        /// </summary>
        private void refreshValue_XCenter(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value) && this.Center != null && this.Center.Length == 2)
            {
                this.Center = new double[] { value, this.Center[1] };
            }
        }

        /// <summary>
        /// Mirror of the X case: centre (3,4) with "9" becomes (3,9). An unchanged Y yields an
        /// equal array that the Center setter discards.
        /// </summary>
        private void refreshValue_YCenter(PropertyUpdater propertyUpdater, object setter)
        {
            double value;
            if (double.TryParse(setter.ToString(), out value) && this.Center != null && this.Center.Length == 2)
            {
                this.Center = new double[] { this.Center[0], value };
            }
        }
        #endregion Property attribute setting and refreshing

    }
}
