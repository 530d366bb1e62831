/*
 * View model for a single data element on a track. It wraps a DataElement and shows its target
 * start and end times as editable strings. It also keeps the element's border color in step with
 * its source color and provides relay commands for removing the element, previewing values on
 * hover and dragging its start and end edges. Two flags separate edits made by the user from
 * refreshes made from the model, so a refresh is not parsed and written back. A start-edge drag
 * must begin with StartDragStartingCommand, which captures the base time that StartDragCommand
 * offsets from. OnElementChanged attaches the model event handlers and OnBeforeElementChanged
 * detaches them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.Control
{
    public class DataElementVM : TrackElementVM
    {
        #region Private Data
        /// <summary>
        /// Set only while UpdateEndTimeString writes the string from the model, so
        /// OnEndTimeStringChanged skips parsing it back into the model.
        /// </summary>
        private bool _endTimeModelChange = false;
        /// <summary>
        /// Same role as the end-time flag, for StartTimeString and UpdateStartTimeString.
        /// </summary>
        private bool _startTimeModelChange = false;
        /// <summary>
        /// Start time captured when a start-edge drag begins. StartDragCommand adds each new offset
        /// to this fixed base instead of to the current TargetStartTime, so successive move events
        /// do not add up.
        /// </summary>
        private long _dragStartTime;
        #endregion

        #region Constructor

        /// <summary>
        /// Commands are created here once, after the base constructor has run with the element and
        /// detail level.
        /// </summary>
        public DataElementVM(DataElement element, TrackViewMode detailLevel) : base(element, detailLevel)
        {
            InitCommands();
        }
        #endregion
        #region Public EventHandler
        /// <summary>
        /// Raised by BeginDragDrop only after the element has been placed into the drag payload.
        /// </summary>
        internal event EventHandler<DataObject> StartingDragDrop;
        #endregion
        #region Properties
        private Source _target;
        /// <summary>
        /// The old source's color handler is detached before the field is replaced, and the new
        /// source's handler is attached after. PropertyChanging and PropertyChanged bracket the
        /// switch.
        /// </summary>
        public Source Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target != value)
                {
                    OnBeforeTargetChanged();
                    _target = value;
                    OnTargetChanged();
                }
            }
        }

        /// <summary>
        /// Without this unsubscribe, a source that was replaced would keep changing BorderColor
        /// when its own color changed.
        /// </summary>
        private void OnBeforeTargetChanged()
        {
            RaisePropertyChanging("Target");
            if (_target != null)
            {
                _target.SourceColorChanged -= Target_SourceColorChanged;
            }
        }
        /// <summary>
        /// The new source's current color is applied at once instead of waiting for its next change
        /// event. A null target leaves BorderColor as it was.
        /// </summary>
        private void OnTargetChanged()
        {
            RaisePropertyChanged("Target");
            if (_target != null)
            {
                BorderColor = ConvertColor(_target.SourceColor);
                _target.SourceColorChanged += Target_SourceColorChanged;
            }
        }

        private ElementDisplay _displayMode;
        public ElementDisplay DisplayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    OnDisplayModeChanged();
                }
            }
        }

        private void OnDisplayModeChanged()
        {
            RaisePropertyChanged("DisplayMode");
        }

        private bool _showCursor;
        public bool ShowCursor
        {
            get
            {
                return _showCursor;
            }
            set
            {
                if (_showCursor != value)
                {
                    _showCursor = value;
                    OnShowCursorChanged();
                }
            }
        }

        private void OnShowCursorChanged()
        {
            RaisePropertyChanged("ShowCursor");
        }

        private double _previewCursor;
        public double PreviewCursor
        {
            get
            {
                return _previewCursor;
            }
            set
            {
                if (_previewCursor != value)
                {
                    _previewCursor = value;
                    OnPreviewCursorChanged();
                }
            }
        }

        private void OnPreviewCursorChanged()
        {
            RaisePropertyChanged("PreviewCursor");
        }

        /// <summary>
        /// Backing field for PreviewValue, set by UpdatePreviewValue on hover.
        /// </summary>
        private string _previewVlaue;
        public string PreviewValue
        {
            get
            {
                return _previewVlaue;
            }
            set
            {
                if (_previewVlaue != value)
                {
                    _previewVlaue = value;
                    OnPreviewValueChanged();
                }
            }
        }

        private void OnPreviewValueChanged()
        {
            RaisePropertyChanged("PreviewValue");
        }

        private RelayCommand _previewValueCommand;
        public RelayCommand PreviewValueCommand
        {
            get
            {
                return _previewValueCommand;
            }
            set
            {
                if (_previewValueCommand != value)
                {
                    _previewValueCommand = value;
                    OnPreviewValueCommandChanged();
                }
            }
        }

        private void OnPreviewValueCommandChanged()
        {
            RaisePropertyChanged("PreviewValueCommand");
        }

        private RelayCommand _removeCommand;
        public RelayCommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
            set
            {
                if (_removeCommand != value)
                {
                    _removeCommand = value;
                    OnRemoveCommandChanged();
                }
            }
        }

        private void OnRemoveCommandChanged()
        {
            RaisePropertyChanged("RemoveCommand");
        }

        private bool _contextMenuOpen;
        public bool ContextMenuOpen
        {
            get
            {
                return _contextMenuOpen;
            }
            set
            {
                if (_contextMenuOpen != value)
                {
                    _contextMenuOpen = value;
                    OnContextMenuOpenChanged();
                }
            }
        }

        private void OnContextMenuOpenChanged()
        {
            RaisePropertyChanged("ContextMenuOpen");
        }

        private string _startTimeString;
        public string StartTimeString
        {
            get
            {
                return _startTimeString;
            }
            set
            {
                if (_startTimeString != value)
                {
                    _startTimeString = value;
                    OnStartTimeStringChanged();
                }
            }
        }

        /// <summary>
        /// A user edit is parsed and accepted only if it is a valid date, not later than the target
        /// end time, and inside the element's bounds. Otherwise the string is rewritten from the
        /// model, which undoes the edit. That rewrite sets the flag, so it does not come back
        /// through here and loop.
        /// </summary>
        private void OnStartTimeStringChanged()
        {
            RaisePropertyChanged("StartTimeString");
            if (_startTimeModelChange == false)
            {
                if (Element is DataElement data)
                {
                    // The parsed date is compared and stored as a file-time value, the same unit
                    // as TargetStartTime and TargetEndTime.
                    if (TimeNDateConversions.TryParseDate(StartTimeString, out DateTime startDate) && startDate.ToFileTime() <= data.TargetEndTime && data.CheckBounds(startDate.ToFileTime()))
                    {
                        data.TargetStartTime = startDate.ToFileTime();
                    }
                    else
                    {
                        UpdateStartTimeString();
                    }
                }
            }
        }

        private string _endTimeString;
        public string EndTimeString
        {
            get
            {
                return _endTimeString;
            }
            set
            {
                if (_endTimeString != value)
                {
                    _endTimeString = value;
                    OnEndTimeStringChanged();
                }
            }
        }

        /// <summary>
        /// Mirror of the start-time handler: the end must not be earlier than the target start time
        /// and must pass CheckBounds. A rejected edit is replaced by the model's end time.
        /// </summary>
        private void OnEndTimeStringChanged()
        {
            RaisePropertyChanged("EndTimeString");
            if (_endTimeModelChange == false)
            {
                if (Element is DataElement data)
                {
                    // For example, an end date typed before the current start fails the second
                    // test, and EndTimeString is reset to the model's end time.
                    if (TimeNDateConversions.TryParseDate(EndTimeString, out DateTime endDate) && endDate.ToFileTime() >= data.TargetStartTime && data.CheckBounds(endDate.ToFileTime()))
                    {
                        data.TargetEndTime = endDate.ToFileTime();
                    }
                    else
                    {
                        UpdateEndTimeString();
                    }
                }
            }
        }

        private RelayCommand _endDragCommand;
        public RelayCommand EndDragCommand
        {
            get
            {
                return _endDragCommand;
            }
            set
            {
                if (_endDragCommand != value)
                {
                    _endDragCommand = value;
                    OnEndDragCommandChanged();
                }
            }
        }

        private void OnEndDragCommandChanged()
        {
            RaisePropertyChanged("EndDragCommand");
        }

        private RelayCommand _endDragEndingCommand;
        public RelayCommand EndDragEndingCommand
        {
            get
            {
                return _endDragEndingCommand;
            }
            set
            {
                if (_endDragEndingCommand != value)
                {
                    _endDragEndingCommand = value;
                    OnEndDragEndingCommandChanged();
                }
            }
        }

        private void OnEndDragEndingCommandChanged()
        {
            RaisePropertyChanged("EndDragEndingCommand");
        }

        private RelayCommand _startDragCommand;
        public RelayCommand StartDragCommand
        {
            get
            {
                return _startDragCommand;
            }
            set
            {
                if (_startDragCommand != value)
                {
                    _startDragCommand = value;
                    OnStartDragCommandChanged();
                }
            }
        }

        private void OnStartDragCommandChanged()
        {
            RaisePropertyChanged("StartDragCommand");
        }


        private RelayCommand _startDragStartingCommand;
        public RelayCommand StartDragStartingCommand
        {
            get
            {
                return _startDragStartingCommand;
            }
            set
            {
                if (_startDragStartingCommand != value)
                {
                    _startDragStartingCommand = value;
                    OnStartDragStartingCommandChanged();
                }
            }
        }

        private void OnStartDragStartingCommandChanged()
        {
            RaisePropertyChanged("StartDragStartingCommand");
        }

        private RelayCommand _startDragEndingCommand;
        public RelayCommand StartDragEndingCommand
        {
            get
            {
                return _startDragEndingCommand;
            }
            set
            {
                if (_startDragEndingCommand != value)
                {
                    _startDragEndingCommand = value;
                    OnStartDragEndingCommandChanged();
                }
            }
        }

        private void OnStartDragEndingCommandChanged()
        {
            RaisePropertyChanged("StartDragEndingCommand");
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Creates all six commands. The drag commands read Element and ValuesPerPixel when they
        /// run, not when they are created.
        /// </summary>
        private void InitCommands()
        {
            // Deletes the wrapped element; does nothing if no element is set.
            RemoveCommand = new RelayCommand(x =>
            {
                if (Element != null)
                {
                    Element.Delete();
                }
            }
          );

            // Acts only on HoverEventArgs; any other parameter is ignored.
            PreviewValueCommand = new RelayCommand(x =>
            {
                if (x is HoverEventArgs eventArgs)
                {
                    UpdatePreviewValue(eventArgs.MouseXPos);
                }
            });

            // Each mouse move during an end-edge drag recomputes the end time from the start time
            // and the pointer position.
            EndDragCommand = new RelayCommand(x =>
            {
                if (Element is DataElement data)
                {
                    if (x is MouseCommandArgs xPos)
                    {
                        // The pointer X is corrected by the grab offset and a constant 25 pixels
                        // is added, giving a distance in pixels measured from the element's start.
                        double position = xPos.CurrentPosition.X + (25d - xPos.PositionOffset.X);
                        // Pixels are turned into a whole number of samples, then into time. For
                        // example, position 100, ValuesPerPixel 0.5 and CycleTime 10 give
                        // TargetStartTime + 10 × 50 = TargetStartTime + 500.
                        long time = data.TargetStartTime + (data.CycleTime * (long)Math.Round(position * ValuesPerPixel));

                        // CheckEndBound receives the time by reference and may change it. The end
                        // time is assigned only when it returns true.
                        if (data.CheckEndBound(ref time))
                        {
                            data.TargetEndTime = time;
                        }
                    }
                }
            });

            // The connected track is updated when the drag ends rather than on every move.
            EndDragEndingCommand = new RelayCommand(x =>
            {
                if (Element is DataElement data)
                {
                    data.RaiseUpdateConnectedTrack();
                }
            });

            // Must run before StartDragCommand, because that command reads _dragStartTime.
            StartDragStartingCommand = new RelayCommand(x =>
            {
                if (Element is DataElement data)
                {
                    _dragStartTime = data.TargetStartTime;
                }
            });
            StartDragEndingCommand = new RelayCommand(x =>
            {
                if (Element is DataElement data)
                {
                    data.RaiseUpdateConnectedTrack();
                }
            });

            // Moves the start edge by the pointer's travel from where it was grabbed.
            StartDragCommand = new RelayCommand(x =>
            {
                if (Element is DataElement data)
                {
                    if (x is MouseCommandArgs xPos)
                    {
                        // Unlike the end drag, no constant is added: position is only the
                        // pointer's offset from the grab point, and it can be negative when
                        // dragging left.
                        double position = xPos.CurrentPosition.X - xPos.PositionOffset.X;
                        // For example, a drag of -40 pixels with ValuesPerPixel 0.25 and CycleTime
                        // 10 gives _dragStartTime - 100.
                        long time = _dragStartTime + (data.CycleTime * (long)Math.Round(position * ValuesPerPixel));

                        // CheckStartBound may change the time by reference. TargetStartTime is
                        // assigned only when it returns true.
                        if (data.CheckStartBound(ref time))
                        {
                            data.TargetStartTime = time;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Copies the alpha, red, green and blue channels from a System.Drawing color into a WPF
        /// media color.
        /// </summary>
        private Color ConvertColor(System.Drawing.Color convert)
        {
            return Color.FromArgb(convert.A, convert.R, convert.G, convert.B);
        }

        /// <summary>
        /// Sets the preview value and the cursor position together, so the cursor is drawn where
        /// the sampled value was taken.
        /// </summary>
        private void UpdatePreviewValue(double mouseXPos)
        {
            if (Element is DataElement data)
            {
                // Maps the pointer's share of the width onto the sample range. For example, 1000
                // samples, width 200 and mouse X 50 give index 250. The fraction is truncated
                // toward zero by the cast.
                long index = (long)((double)data.SampleCount * (mouseXPos / Width));
                PreviewValue = data.GetSample(index);
                PreviewCursor = mouseXPos;
            }
        }

        /// <summary>
        /// Refreshes both strings from the model, for example after a new element is attached.
        /// </summary>
        private void UpdateTimeStrings()
        {
            UpdateStartTimeString();
            UpdateEndTimeString();
        }

        /// <summary>
        /// The flag brackets the assignment so the change handler treats it as coming from the
        /// model. If the element is not a DataElement, the string is left as it was.
        /// </summary>
        private void UpdateStartTimeString()
        {
            _startTimeModelChange = true;
            if (Element is DataElement data)
            {
                StartTimeString = TimeNDateConversions.DateToDMYHMSF(data.TargetStartTime);
            }
            _startTimeModelChange = false;
        }

        private void UpdateEndTimeString()
        {
            _endTimeModelChange = true;
            if (Element is DataElement data)
            {
                EndTimeString = TimeNDateConversions.DateToDMYHMSF(data.TargetEndTime);
            }
            _endTimeModelChange = false;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Adds this element to the drag payload only if the payload does not yet hold a
        /// DataElement and the element has at least one variable. In any other case the payload is
        /// left unchanged and no event is raised.
        /// </summary>
        public void BeginDragDrop(DataObject data)
        {
            if (data.GetDataPresent(typeof(DataElement)) == false)
            {
                if (Element is DataElement dataElement)
                {
                    if (dataElement.Variables.Count > 0)
                    {
                        data.SetData(typeof(DataElement), dataElement);
                        StartingDragDrop?.Invoke(this, data);
                    }
                }
            }

        }
        #endregion
        #region On and After Changed.
        /// <summary>
        /// Clearing Target also detaches the color handler from the old source, through the Target
        /// setter.
        /// </summary>
        protected internal override void OnBeforeElementChanged()
        {
            base.OnBeforeElementChanged();

            if (Element is DataElement data)
            {
                Target = null;
                // These unsubscribes match the subscribes in OnElementChanged, so the old element
                // stops driving this view model.
                data.TargetChanged -= Data_TargetChanged;
                data.TargetStartTimeChanged -= Data_TargetStartTimeChanged;
                data.TargetEndTimeChanged -= Data_TargetEndTimeChanged;
            }
        }
        /// <summary>
        /// Reads the new element's target, subscribes to its changes and fills both time strings
        /// from its current times.
        /// </summary>
        protected internal override void OnElementChanged()
        {
            base.OnElementChanged();

            if (Element is DataElement data)
            {
                Target = data.Target;
                data.TargetChanged += Data_TargetChanged;
                data.TargetStartTimeChanged += Data_TargetStartTimeChanged;
                data.TargetEndTimeChanged += Data_TargetEndTimeChanged;
                UpdateTimeStrings();
                // Display is switched to Nothing only when the variable list exists and is empty.
                // A null list leaves DisplayMode unchanged.
                if (data?.Variables?.Count == 0)
                {
                    DisplayMode = ElementDisplay.Nothing;
                }
            }
        }

        #endregion
        #region Dispose
        /// <summary>
        /// Guarded by IsDisposed so a second call does nothing. Only RemoveCommand is cleared here;
        /// the other commands are kept.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed == false)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    RemoveCommand = null;
                }
            }
        }
        #endregion
        #region EventHandler
        /// <summary>
        /// Reads the color from the element's current Target rather than from the event sender.
        /// </summary>
        private void Target_SourceColorChanged(object sender, EventArgs e)
        {
            if (Element is DataElement data)
            {
                BorderColor = ConvertColor(data.Target.SourceColor);
            }
        }

        /// <summary>
        /// Goes through the Target setter, so the color handler moves from the old source to the
        /// new one.
        /// </summary>
        private void Data_TargetChanged(object sender, EventArgs e)
        {
            if (Element is DataElement data)
            {
                Target = data.Target;
            }
        }

        /// <summary>
        /// The model changed the end time, for example during a drag, so the string is refreshed
        /// without being parsed back.
        /// </summary>
        private void Data_TargetEndTimeChanged(object sender, EventArgs e)
        {
            UpdateEndTimeString();
        }

        /// <summary>
        /// Counterpart for the start time; the flag set in UpdateStartTimeString blocks the
        /// write-back.
        /// </summary>
        private void Data_TargetStartTimeChanged(object sender, EventArgs e)
        {
            UpdateStartTimeString();
        }
        #endregion
    }
}
