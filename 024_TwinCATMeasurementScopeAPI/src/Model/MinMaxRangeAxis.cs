using System;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Xml.Serialization;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Minimal and Maximal Time Range, can be retrieved in Non-Online Mode.
    /// </summary>
    public abstract class MinMaxRangeAxis : Axis
    {
        #region Variables

        /// <summary>
        /// Is true when the Min or Max Time changed not a application run
        /// but from the UI
        /// </summary>
        [XmlIgnore]
        protected bool ManualMinMaxChanged;

        /// <summary>
        /// Get the Minimum and Maximum Time unit
        /// </summary>
        /// <param name="Min"></param>
        /// <param name="Max"></param>
        public delegate void GetRange(out double Min, out double Max);

        /// <summary>
        /// Delegate to the Function for retrieving the x-Axis minimal and maximal time
        /// </summary>
        GetRange _GetDisplayRange;

        /// <summary>
        /// Minimal and maximal time value on the display, can not be changed during online mode
        /// </summary>
        double _DisplayMin;
        /// <summary>
        /// Minimal and maximal time value on the display, can not be changed during online mode
        /// </summary>
        double _DisplayMax;

        /// <summary>
        /// Is Autoscaling active, can not be changed during online mode
        /// </summary>
        bool _DisplayAutoscale;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MinMaxRangeAxis()
            : base()
        {
            ManualMinMaxChanged = false;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="axis"></param>
        public MinMaxRangeAxis(MinMaxRangeAxis axis)
            : base(axis)
        {

        }
        #endregion

        /// <summary>
        /// Delegate to the Function for retrieving the x-Axis minimal and maximal time
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public GetRange GetDisplayRange
        {
            set { _GetDisplayRange = value; }
            get { return _GetDisplayRange; }
        }

        #region DisplayMin
        /// <summary>
        /// Minimal displayed time, can only changed when <see cref="DisplayAutoscale"/> == false
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public double DisplayMin
        {
            set
            {
                // Assigning an equal value does nothing: no events and no command. A
                // DisplayMinValidating handler can veto the change.
                if (_DisplayMin != value &&
                    OnDisplayMinValidating(value))
                {
                    string stackNamespace;
                    // The namespace is left unset while autoscale is on, or when no
                    // CollectUndoStackInfo handler is attached. In that case no undo entry is
                    // made.
                    this.GetUndoRedoStackInfo(out stackNamespace);

                    // The description lists the new value first, then the old one.
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.DisplayMin <{1}->{2}>", Title, value, _DisplayMin), stackNamespace);
                    cmd.PreValue = _DisplayMin;
                    cmd.SetValue = value;
                    // Undo and redo bypass the setter. They run no validation and create no new
                    // command, but they still raise the changing and changed notifications.
                    cmd.UndoAction = delegate(object preVal)
                    {
                        OnBeforeDisplayMinChanged();
                        _DisplayMin = (double)preVal;
                        OnDisplayMinChanged();
                    };
                    cmd.RedoAction = delegate(object setVal)
                    {
                        OnBeforeDisplayMinChanged();
                        _DisplayMin = (double)setVal;
                        OnDisplayMinChanged();
                    };

                    // The value takes effect at once, whether or not the command is recorded.
                    OnBeforeDisplayMinChanged();
                    _DisplayMin = value;
                    OnDisplayMinChanged();

                    // While autoscale is on, changes are not recorded, so automatic range updates
                    // do not fill the undo stack.
                    if (!string.IsNullOrEmpty(stackNamespace) && !DisplayAutoscale)
                    {
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }

            get { return _DisplayMin; }
        }

        /// <summary>
        /// Validate min
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnDisplayMinValidating(double value)
        {
            return this.RaiseValidationEvent(DisplayMinValidating, value);
        }
        /// <summary>
        /// Minimal time change validate event
        /// </summary>
        public event EventHandler<ValidatingEventArgs>
           DisplayMinValidating;

        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnBeforeDisplayMinChanged()
        {
            RaisePropertyChanging("DisplayMin");
        }
        /// <summary>
        /// Minimal Measurement time changed event
        /// </summary>
        public event System.EventHandler DisplayMinChanged;
        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnDisplayMinChanged()
        {
            RaisePropertyChanged("DisplayMin", DisplayMinChanged);
        }

        #endregion

        #region DisplayMax
        /// <summary>
        /// Maximal displayed time, can only changed when <see cref="DisplayAutoscale"/> == false
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public double DisplayMax
        {
            set
            {
                // Same rules as DisplayMin: equal values are ignored and a handler can veto.
                if (_DisplayMax != value)
                {
                    if (OnDisplayMaxValidating(value))
                    {
                        string stackNamespace;
                        this.GetUndoRedoStackInfo(out stackNamespace);

                        MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.DisplayMax <{1}->{2}>", Title, value, _DisplayMax), stackNamespace);
                        cmd.PreValue = _DisplayMax;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeDisplayMaxChanged();
                            _DisplayMax = (double)preVal;
                            OnDisplayMaxChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeDisplayMaxChanged();
                            _DisplayMax = (double)setVal;
                            OnDisplayMaxChanged();
                        };

                        OnBeforeDisplayMaxChanged();
                        _DisplayMax = value;
                        OnDisplayMaxChanged();

                        // As with DisplayMin, changes made under autoscale stay off the undo
                        // stack.
                        if (!string.IsNullOrEmpty(stackNamespace) && !DisplayAutoscale)
                        {
                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
            get { return _DisplayMax; }
        }
        /// <summary>
        /// Validate max
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnDisplayMaxValidating(double value)
        {
            return this.RaiseValidationEvent(DisplayMaxValidating, value);
        }
        /// <summary>
        /// Maximal time change validate event
        /// </summary>
        public event EventHandler<ValidatingEventArgs>
           DisplayMaxValidating;
        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnBeforeDisplayMaxChanged()
        {
            RaisePropertyChanging("DisplayMax");
        }
        /// <summary>
        /// Maximal Measurement time changed event
        /// </summary>
        public event System.EventHandler DisplayMaxChanged;
        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnDisplayMaxChanged()
        {
            RaisePropertyChanged("DisplayMax", DisplayMaxChanged);
        }
        #endregion
        
        #region DisplayAutoscale
        /// <summary>
        /// Is Autoscaling active, can not be changed during online mode
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public bool DisplayAutoscale
        {
            set
            {
                if (_DisplayAutoscale != value &&
                    OnDisplayAutoscaleValidating(value))
                {
                    string stackNamespace;
                    // forceCheck is true, so switching autoscale is recorded even while autoscale
                    // is currently on.
                    this.GetUndoRedoStackInfo(out stackNamespace, true);

                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.DisplayAutoscale <{1}->{2}>", Title, value, _DisplayAutoscale), stackNamespace);
                    cmd.PreValue = _DisplayAutoscale;
                    cmd.SetValue = value;
                    cmd.UndoAction = delegate(object preVal)
                    {
                        OnBeforeDisplayAutoscaleChanged();
                        _DisplayAutoscale = (bool)preVal;
                        OnDisplayAutoscaleChanged();
                    };
                    cmd.RedoAction = delegate(object setVal)
                    {
                        OnBeforeDisplayAutoscaleChanged();
                        _DisplayAutoscale = (bool)setVal;
                        OnDisplayAutoscaleChanged();
                    };

                    OnBeforeDisplayAutoscaleChanged();
                    _DisplayAutoscale = value;
                    OnDisplayAutoscaleChanged();

                    // DisplayAutoscale itself is not checked here. Toggling is undoable whenever a
                    // namespace is supplied.
                    if (!string.IsNullOrEmpty(stackNamespace))
                    {
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }

            get { return _DisplayAutoscale; }
        }

        /// <summary>
        /// Validate autoscale of axes, which has their own steering
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnDisplayAutoscaleValidating(bool value)
        {
            return RaiseValidationEvent(DisplayAutoscaleValidating, value);
        }
        /// <summary>
        /// Autoscale change validate event
        /// </summary>
        public event EventHandler<ValidatingEventArgs>
           DisplayAutoscaleValidating;

        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnBeforeDisplayAutoscaleChanged()
        {
            RaisePropertyChanging("DisplayAutoscale");
        }
        /// <summary>
        /// Autoscale time changed event
        /// </summary>
        public event System.EventHandler DisplayAutoscaleChanged;
        /// <summary>
        /// Necesary to change the Property without occur commands
        /// </summary>
        internal protected virtual void OnDisplayAutoscaleChanged()
        {
            RaisePropertyChanged("DisplayAutoscale", DisplayAutoscaleChanged);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Collect informations for the undo redo stack, e.g. get the namespace
        /// </summary>
        internal event System.EventHandler<CollectUndoStackInfoArgs> CollectUndoStackInfo;

        /// <summary>
        /// Get the Undo Redo Stack namespace from outside
        /// </summary>
        /// <param name="stackNamespace"></param>
        private void GetUndoRedoStackInfo(out string stackNamespace, bool forceCheck = false)
        {
            CollectUndoStackInfoArgs args = new CollectUndoStackInfoArgs();
            // The handlers are asked only when forced or when autoscale is off. Otherwise the
            // namespace keeps the initial value of the args.
            if (forceCheck ||
                (!DisplayAutoscale))
            {
                if (CollectUndoStackInfo != null)
                {
                    CollectUndoStackInfo(this, args);
                }
            }
            stackNamespace = args.UndoRedoNamespace;
        }
        #endregion


        /// <summary>
        /// Starts a multi-command which can be used to go along the timeline
        /// </summary>
        /// <returns>new <see cref="MeasurementMultiCommand"/> or null when no undo redo namespace is available</returns>
        public MeasurementMultiCommand StartPositionMultiCommand()
        {
            string stackNamespace;
            this.GetUndoRedoStackInfo(out stackNamespace);

            // Only a null namespace stops the multi-command.
            if (stackNamespace != null)
            {
                // Later position changes are grouped under this command until
                // EndPositionMultiCommand is called.
                MeasurementCommand cmd = new MeasurementCommand(this.Name + Resource.Chart_StartPositionMultiCommand____Set_Display_Position, stackNamespace);
                return UndoRedoManager.Instance.StartMultiCommand(cmd);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Ends a go along timeline move multi command.
        /// call StartPositionMultiCommand of being in move state
        /// </summary>
        /// <param name="MultiCommand">End Move M -> Pos=0 -> End MultiCommand</param>
        public void EndPositionMultiCommand(MeasurementMultiCommand MultiCommand)
        {
            UndoRedoManager.Instance.EndMultiCommand(MultiCommand, false);
        }


        #region Manual Min Max changed
        /// <summary>
        /// Marks the manual range as changed, so the current Min and Max
        /// will be kept when the <see cref="ScaleModes"/> changes
        /// </summary>
        protected internal override void  OnManualMinChanged()
        {
 	         base.OnManualMinChanged();
             // The flag is set on every change, including those made in constructors. That is why
             // derived constructors reset it at the end.
             ManualMinMaxChanged = true;
        }


        /// <summary>
        /// Marks the manual range as changed, so the current Min and Max
        /// will be kept when the <see cref="ScaleModes"/> changes
        /// </summary>
        protected internal override void OnManualMaxChanged()
        {
            base.OnManualMaxChanged();
            ManualMinMaxChanged = true;
        }
        #endregion

        #region ScalingMode

        /// <summary>
        /// Validate changed from UI the Scaling Mode
        /// Set new <see cref="ManualMinMax"/> Range because current scalingmode 
        /// unequal <see cref="ScaleModes.MinMax"/> and value equal 
        /// <see cref="ScaleModes.MinMax"/>.
        /// 
        /// <see cref="ManualMinMaxChanged"/> is true when ManualMin/Max
        /// was changed manual from UI
        /// </summary>
        /// <param name="value"></param>
        protected internal override bool OnScalingModeValidating(ScaleModes value)
        {
            // A base veto wins before any range capture happens here.
            if (!base.OnScalingModeValidating(value))
            {
                return false;
            }

            // The current display range is captured only on the first switch into ManualMinMax,
            // only if the manual range has not been edited, and only if a range source is
            // attached. For example, a display of 2.5..7.5 becomes ManualMin 2.5 and ManualMax
            // 7.5.
            if (!ManualMinMaxChanged &&
                // current <> new
                 ScalingMode != ScaleModes.MinMax &&
                 value == ScaleModes.MinMax &&
                 // must be online having all data
                 GetDisplayRange != null)
            {
                double dblDisplayMin;
                double dblDisplayMax;
                GetDisplayRange(out dblDisplayMin, out dblDisplayMax);

                // Equal bounds, for example 0..0 before any data arrives, give an empty range. In
                // that case the existing manual range is kept.
                if (dblDisplayMin != dblDisplayMax)
                {
                    // These assignments raise OnManualMinChanged/OnManualMaxChanged, which set
                    // ManualMinMaxChanged. Later switches therefore keep this range.
                    ManualMin = dblDisplayMin;
                    ManualMax = dblDisplayMax;
                }
            }

            // The mode is accepted even when no range was captured.
            return true;
        }

        #endregion
    }


}
