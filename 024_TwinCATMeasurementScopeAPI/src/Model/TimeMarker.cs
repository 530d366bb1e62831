/*
 * Vertical time cursor with configurable 2D and 3D marker styles and a ShowFullArray mode, each
 * editable in a property grid. MarkerType and Marker3DType changes are validated by events and
 * recorded as undo/redo commands, and they raise changing/changed notifications. ShowFullArray is
 * validated and notified but not recorded. The Hide* flags and AttachToAxis control which
 * properties the grid shows and which converter Position uses, through UpdatePropertyAttributes.
 * The marker forwards AttachToAxis to its ClientMarker as absolute positioning, and it lets
 * listeners veto pushing TimePosition to that client.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Utilities;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class TimeMarker : Marker
    {
        /// <summary>
        /// Backing flags for grid visibility; UpdatePropertyAttributes reads them when deciding
        /// what to show.
        /// </summary>
        private bool _HideMarkerTypeProperty;
        private bool _HideMarker3DTypeProperty;
        private bool _HideShowFullArray;
        private MarkerType _MarkerType;
        private Marker3DParts _Marker3DType;
        private bool _ShowFullArray;

        /// <summary>
        /// With user settings enabled, MarkerType goes into the field directly, while Marker3DType
        /// goes through its setter and so passes validation and undo recording. Without user
        /// settings, both go through the setters.
        /// </summary>
        public TimeMarker()
        :base()
        {
            Orientation = Measurement.ControlBaseModels.CursorAlignment.Vertical;

            if (ScopeProjectBase.UseUserSettings)
            {
                this._MarkerType = ScopeUserSettings.Instance.Marker.MarkerType;
                this.Marker3DType = ScopeUserSettings.Instance.Marker.Marker3DType;
            }
            else
            {
                MarkerType = MarkerType.Circle;
                Marker3DType = Marker3DParts.AllPoints;
            }
            AttachToAxisBrowsable = true;

            Name = Resource.TimeMarker_TimeMarker_Time_Marker;
            // A new marker starts at int.MaxValue, and ShowFullArray is set on the field, so no
            // validation or events run.
            Position = int.MaxValue;
            _ShowFullArray = true;
        }

        /// <summary>
        /// Unlike the default constructor, the copy takes Position and ShowFullArray from the
        /// source and does not touch the style fields here; _SetCopy copies those.
        /// </summary>
        public TimeMarker(TimeMarker timeMarker):base(timeMarker)
        {
            Orientation = Measurement.ControlBaseModels.CursorAlignment.Vertical;
            AttachToAxisBrowsable = true;

            Name = Resource.TimeMarker_TimeMarker_Time_Marker;
            Position = timeMarker.Position;
            _ShowFullArray = timeMarker.ShowFullArray;
        }

        /// <summary>
        /// Raised by the CenterMarker context command, which exists only while AttachToAxis is
        /// true.
        /// </summary>
        public event EventHandler CenterToScreen;

        /// <summary>
        /// Listeners may set Cancel to stop RefreshTimePosition from writing TimePosition to the
        /// client marker.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RefreshClientTimePosition;

        internal event EventHandler MoveMarkerToCurrentScreen;

        /// <summary>
        /// Setting a new value triggers OnPropertyAttributesChanged, so the grid reevaluates
        /// visibility; setting the same value does nothing.
        /// </summary>
        internal bool HideMarkerTypeProperty
        {
            get
            {
                return _HideMarkerTypeProperty;
            }
            set
            {
                if (_HideMarkerTypeProperty != value)
                {
                    _HideMarkerTypeProperty = value;
                    OnPropertyAttributesChanged();
                }
            }
        }

        internal bool HideMarker3DTypeProperty
        {
            get
            {
                return _HideMarker3DTypeProperty;
            }
            set
            {
                if (_HideMarker3DTypeProperty != value)
                {
                    _HideMarker3DTypeProperty = value;
                    OnPropertyAttributesChanged();
                }
            }
        }

        internal bool HideShowFullArray
        {
            get
            {
                return _HideShowFullArray;
            }
            set
            {
                if (_HideShowFullArray != value)
                {
                    if (_HideShowFullArray != value)
                    {
                        _HideShowFullArray = value;
                        OnPropertyAttributesChanged();
                    }
                }
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [ResourceDisplayName("TimeMarker.Style")]
        [ResourceDescription("TimeMarker.Style")]
        [ResourceCategory("Style")]
        [TypeConverter(typeof(MarkerTypeConverter))]
        public MarkerType MarkerType
        {
            get
            {
                return _MarkerType;
            }
            set
            {
                // The command's text lists the requested value first, then the current one.
                if (_MarkerType != value)
                {
                    MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.MarkerType <{1}->{2}>", Title, value, _MarkerType),Namespace);

                    // Validation
                    if (OnMarkerTypeValidating(value))
                    {
                        // Undo / Redo
                        measurementCommand.PreValue = _MarkerType;
                        measurementCommand.SetValue = value;
                        // Undo and redo replay the same changing/changed notifications as a direct
                        // set but skip validation and do not append another command.
                        measurementCommand.UndoAction = delegate(object preVal)
                        {
                            OnBeforeMarkerTypeChanged();
                            _MarkerType = (MarkerType)preVal;
                            OnMarkerTypeChanged();
                        };
                        measurementCommand.RedoAction = delegate(object setVal)
                        {
                            OnBeforeMarkerTypeChanged();
                            _MarkerType = (MarkerType)setVal;
                            OnMarkerTypeChanged();
                        };

                        // Value Request
                        OnBeforeMarkerTypeChanged();
                        _MarkerType = value;
                        OnMarkerTypeChanged();
                        UndoRedoManager.Instance.Append(measurementCommand);
                    }
                }
            }
        }

		/// <summary>
		/// Returns true unless a MarkerTypeValidating handler set Cancel; with no handlers, the
		/// change is allowed.
		/// </summary>
		protected internal virtual bool OnMarkerTypeValidating(MarkerType value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			MarkerTypeValidating?.Invoke(this, e);
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> MarkerTypeValidating;

		protected internal virtual void OnBeforeMarkerTypeChanged()
		{
			RaisePropertyChanging("MarkerType");
		}

		public event EventHandler MarkerTypeChanged;

		protected internal virtual void OnMarkerTypeChanged()
		{
			MarkerTypeChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("MarkerType", true);
		}

		[RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [ResourceDisplayName("TimeMarker.Style3D")]
        [ResourceDescription("TimeMarker.Style3D")]
        [ResourceCategory("Style")]
        [TypeConverter(typeof(Marker3DPartsConverter))]
        public Marker3DParts Marker3DType
        {
            get
            {
                return _Marker3DType;
            }
            set
            {
                if (_Marker3DType != value)
                {
                    MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.Marker3DType <{1}->{2}>", Title, value, _Marker3DType),Namespace);

                    // Validation
                    if (OnMarker3DTypeValidating(value))
                    {
                        // Undo / Redo
                        measurementCommand.PreValue = _Marker3DType;
                        measurementCommand.SetValue = value;
                        measurementCommand.UndoAction = delegate(object preVal)
                        {
                            OnBeforeMarker3DTypeChanged();
                            _Marker3DType = (Marker3DParts)preVal;
                            OnMarker3DTypeChanged();
                        };
                        measurementCommand.RedoAction = delegate(object setVal)
                        {
                            OnBeforeMarker3DTypeChanged();
                            _Marker3DType = (Marker3DParts)setVal;
                            OnMarker3DTypeChanged();
                        };

                        // Value Request
                        OnBeforeMarker3DTypeChanged();
                        _Marker3DType = value;
                        OnMarker3DTypeChanged();
                        UndoRedoManager.Instance.Append(measurementCommand);
                    }
                }
            }
        }

		protected internal virtual bool OnMarker3DTypeValidating(Marker3DParts value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			Marker3DTypeValidating?.Invoke(this, e);
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> Marker3DTypeValidating;

		protected internal virtual void OnBeforeMarker3DTypeChanged()
		{
			RaisePropertyChanging("Marker3DType");
		}

		public event EventHandler Marker3DTypeChanged;

		protected internal virtual void OnMarker3DTypeChanged()
		{
			Marker3DTypeChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Marker3DType", true);
		}

		[RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [ResourceDisplayName("TimeMarker.ShowFullArray")]
        [ResourceDescription("TimeMarker.ShowFullArray")]
        [ResourceCategory("Style")]
        public bool ShowFullArray
        {
            get
            {
                return _ShowFullArray;
            }
            set
            {
                // Unlike the style properties, this change creates no undo command.
                if (_ShowFullArray != value)
                {
                    // Validation
                    if (OnShowFullArrayValidating(value))
                    {
                        OnBeforeShowFullArrayChanged();
                        _ShowFullArray = value;
                        OnShowFullArrayChanged();
                    }
                }
            }
        }

		protected internal virtual bool OnShowFullArrayValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ShowFullArrayValidating?.Invoke(this, e);
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> ShowFullArrayValidating;

		public event EventHandler ShowFullArrayChanging;

		protected internal virtual void OnBeforeShowFullArrayChanged()
		{
			ShowFullArrayChanging?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanging("ShowFullArray");
		}

		public event EventHandler ShowFullArrayChanged;

		protected internal virtual void OnShowFullArrayChanged()
		{
			// Stored values are cleared before listeners hear of the change, so anything they read
			// reflects the new mode. Attributes are then refreshed because Position's visibility
			// and converter depend on this flag.
			ClearValues(true);
			ShowFullArrayChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("ShowFullArray", true);
			OnPropertyAttributesChanged();
		}

		protected internal override void OnBeforeClientMarkerChanged()
		{
			base.OnBeforeClientMarkerChanged();
		}

		protected internal override void OnClientMarkerChanged()
		{
			base.OnClientMarkerChanged();
			// PropertyUpdaterMarker is skipped because its own override forces relative
			// positioning.
			if (null != ClientMarker && !(this is PropertyUpdaterMarker))
			{
				ClientMarker.IsAbsolutePosition = AttachToAxis;
			}
		}

		protected internal override void OnTimePositionChanged()
		{
			base.OnTimePositionChanged();
		}

		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();

			this.SetBrowsable(!HideMarkerTypeProperty, "MarkerType");
			this.SetBrowsable(!HideMarker3DTypeProperty, "Marker3DType");
			this.SetBrowsable(!HideShowFullArray, "ShowFullArray");

			this.SetBrowsable(AttachToAxis, "TimePosition");
			// Example: attached to the axis with ShowFullArray true, TimePosition is shown and
			// Position is hidden. Attached with ShowFullArray false, both are shown. Not attached,
			// only Position is shown.
			this.SetBrowsable(!AttachToAxis || (AttachToAxis && !ShowFullArray), "Position");

			// In full-array mode Position is edited through PositionChannelConverter; otherwise
			// the default conversion applies.
			if (!ShowFullArray)
			{
				this.SetConverter(null, "Position");
			}
			else
			{
				this.SetConverter(typeof(PositionChannelConverter), "Position");
			}
		}

		/// <summary>
		/// Adds axis-related commands only while the marker is attached to the axis.
		/// </summary>
		public override MenuCommand[] GetCommands()
		{
			List<MenuCommand> menuCommandsList = new List<MenuCommand>(base.GetCommands());

			if (AttachToAxis)
			{
				menuCommandsList.Add(new MenuCommand("CenterMarker", delegate (object o)
				{
					CenterToScreen?.Invoke(this, EventArgs.Empty);
				}));

				// Move Marker
				if (null == MoveMarkerToCurrentScreen)
				{
					menuCommandsList.Add(new MenuCommand("BringMarkerIntoView", delegate (object o)
					{
					}));
				}
				else
				{
					menuCommandsList.Add(new MenuCommand("BringIntoView", delegate (object o)
					{
						MoveMarkerToCurrentScreen?.Invoke(this, EventArgs.Empty);
					}));
				}
			}

			return menuCommandsList.ToArray();
		}

		/// <summary>
		/// Copies the backing fields directly, so copying triggers no validation, notifications or
		/// undo commands.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            TimeMarker timeMarker = org as TimeMarker;
            if (null != timeMarker)
            {
                _MarkerType = timeMarker.MarkerType;
                _Marker3DType = timeMarker.Marker3DType;
                _ShowFullArray = timeMarker.ShowFullArray;
            }
        }

        /// <summary>
        /// Keeps the client marker's absolute-position flag in step with AttachToAxis; this applies
        /// to subclasses as well.
        /// </summary>
        protected override void OnAttachToAxisChanged()
        {
            base.OnAttachToAxisChanged();
            if (null != ClientMarker)
            {
                ClientMarker.IsAbsolutePosition = AttachToAxis;
            }
        }

        protected override void RefreshTimePosition()
        {
            if (null != ClientMarker)
            {
                // Unless a RefreshClientTimePosition handler cancels, the client marker takes this
                // marker's TimePosition; without a client marker, nothing happens and no event is
                // raised.
                ValidatingEventArgs e = new ValidatingEventArgs(true);
                RefreshClientTimePosition?.Invoke(this, e);
                if (!e.Cancel)
                {
                    ClientMarker.TimePosition = TimePosition;
                }
            }
        }
    }
}
