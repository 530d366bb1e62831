using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
	/// <summary>
	/// Implementation of a Track Marker for the Trak Editor.
	/// </summary>
	public class TrackMarker : MeasurementMemberBase
	{
		#region Properties

		#region Member Variables

		private bool _setPosition;
		private bool _setDisplayPosition;
		private long _position;
		private double _displayPosition;
		private string _positionString;
		private long _maxPosition;
		private Color _markerColor;

		#endregion //Member Variables

		/// <summary>
		/// Constructor of the Track Marker
		/// </summary>
		public TrackMarker()
			: base()
		{
			// Every marker starts with this name; the copy constructor leaves naming to the base
			// copy.
			base.Name = "Marker";
		}

		/// <summary>
		/// Constructor of the Track Marker with position.
		/// </summary>
		/// <param name="position">Position for Track Marker</param>
		public TrackMarker(long position)
			: this()
		{
			// MaxPosition is set first because Position validation clamps against it; with the
			// default maximum of 0 any positive position would become 0.
			MaxPosition = position;
			Position = position;
		}

		/// <summary>
		/// A copy implementation of an Track Marker
		/// </summary>
		/// <param name="org">Track Marker</param>
		public TrackMarker(TrackMarker org)
			: base(org)
		{
		}

		/// <summary>
		/// Event raised when the marker asks to be removed from its parent.
		/// </summary>
		public event EventHandler RemoveFromParent;

		/// <summary>
		/// Event for updating the Position String in the TrackEditor view.
		/// </summary>
		public event EventHandler UpdatePositionString;

		/// <summary>
		/// Position of the Track Marker
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Browsable(true)]
		[ReadOnly(false)]
		[DisplayName("Position")]
		[Description("Sample position in the track editor.")]
		[Category("Positioning")]
		public long Position
		{
			get { return this._position; }
			set
			{
				if (this._position != value)
				{
					// The command text is built before validation, so it is simply discarded when
					// validation cancels the change; note it lists the new value before the old
					// one.
					MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.Position <{1}->{2}>", this.Title, value, this._position), Namespace);

					if (OnPositionValidating(value))
					{
						mc.PreValue = _position;
						mc.SetValue = value;
						// Undo and redo write the field directly and skip validation, so a
						// restored value is not clamped again against the current maximum.
						mc.UndoAction = (preVal) =>
						{
							OnBeforePositionChanged();
							this._position = (long)preVal;
							OnPositionChanged();
						};
						mc.RedoAction = (setVal) =>
						{
							OnBeforePositionChanged();
							this._position = (long)setVal;
							OnPositionChanged();
						};
						OnBeforePositionChanged();
						this._position = value;
						OnPositionChanged();
						// The command is appended only after the value is applied, and undo and
						// redo repeat the same changing/changed notifications so listeners see
						// identical sequences.
						UndoRedoManager.Instance.Append(mc);
					}
				}
			}
		}

		/// <summary>
		/// Validates a new position and clamps it to the allowed range.
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns>OnPositionValidating succeeded</returns>
		protected internal virtual bool OnPositionValidating(long value)
		{
			// Subscribers may set Cancel to veto the change; clamping below can still cancel even
			// when no subscriber does.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			e.Cancel = false;
			this.PositionValidating?.Invoke(this, e);

			// Clamping assigns Position again, which re-enters this setter with the maximum,
			// records its own undo step and raises its own notifications; the outer call is then
			// cancelled so the out-of-range value is never stored or recorded.
			if ((value > this._maxPosition) && (!isCloning) && (!onReadXML))
			{
				// During cloning or XML reading the maximum may not be loaded yet, so values above
				// it are accepted there instead of being cut down.
				Position = this._maxPosition;
				e.Cancel = true;
			}

			// Negative values are clamped to 0 even while cloning or reading XML, unlike the upper
			// limit.
			if (value < 0)
			{
				Position = 0;
				e.Cancel = true;
			}

			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> PositionValidating;

		/// <summary>
		/// Raises the property changing notification for Position.
		/// </summary>
		protected internal virtual void OnBeforePositionChanged()
		{
			RaisePropertyChanging("Position");
		}

		public event EventHandler PositionChanged;

		/// <summary>
		/// Notifies about the new position and updates the display position.
		/// </summary>
		protected internal virtual void OnPositionChanged()
		{
			this.PositionChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Position", true);

			this._setPosition = true;

			if (!this._setDisplayPosition)
			{
				DisplayPosition = Position;
			}

			this._setPosition = false;
			// UpdatePositionString is raised after both positions are in sync, so the view can
			// compute the time label from the final Position.
			this.UpdatePositionString?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Display position of the Track Marker
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DisplayName("Display Position")]
		[Description("Current view position of the marker")]
		[Category("Positioning")]
		[XmlIgnore]
		public double DisplayPosition
		{
			get { return this._displayPosition; }
			set
			{
				if (this._displayPosition != value)
				{
					MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.DisplayPosition <{1}->{2}>", this.Title, value, this._displayPosition), Namespace);
					if (OnDisplayPositionValidating(value))
					{
						mc.PreValue = _displayPosition;
						mc.SetValue = value;
						mc.UndoAction = (preVal) =>
						{
							OnBeforeDisplayPositionChanged();
							this._displayPosition = (double)preVal;
							OnDisplayPositionChanged();
						};
						mc.RedoAction = (setVal) =>
						{
							OnBeforeDisplayPositionChanged();
							this._displayPosition = (double)setVal;
							OnDisplayPositionChanged();
						};
						OnBeforeDisplayPositionChanged();
						this._displayPosition = value;
						OnDisplayPositionChanged();
						UndoRedoManager.Instance.Append(mc);
					}
				}
			}
		}

		/// <summary>
		/// Validates a new display position and clamps it to the allowed range.
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns>OnDisplayPositionValidating succeeded</returns>
		protected internal virtual bool OnDisplayPositionValidating(double value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			// Any subscriber veto is kept; the range checks can only add a cancellation, never
			// clear one.
			this.DisplayPositionValidating?.Invoke(this, e);
			// Same clamping as for Position: values above the maximum become the maximum except
			// while cloning or reading XML, and negatives become 0, each through a nested recorded
			// assignment.
			if ((value > this._maxPosition)  && (!isCloning) && (!onReadXML))
			{
				DisplayPosition = this._maxPosition;
				e.Cancel = true;
			}

			if (value < 0)
			{
				DisplayPosition = 0;
				e.Cancel = true;
			}
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> DisplayPositionValidating;

		/// <summary>
		/// Raises the property changing notification for DisplayPosition.
		/// </summary>
		protected internal virtual void OnBeforeDisplayPositionChanged()
		{
			RaisePropertyChanging("DisplayPosition");
		}

		public event EventHandler DisplayPositionChanged;

		/// <summary>
		/// Notifies about the new display position and updates the position.
		/// </summary>
		protected internal virtual void OnDisplayPositionChanged()
		{
			this.DisplayPositionChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("DisplayPosition", true);

			this._setDisplayPosition = true;

			if (!this._setPosition)
			{
				// Rounds to the nearest sample, so a display position of 12.6 gives Position 13
				// and 12.4 gives 12; the reverse push from OnPositionChanged is suppressed by
				// _setDisplayPosition.
				Position = (long)Math.Round(DisplayPosition);
			}

			this._setDisplayPosition = false;
		}

        /// <summary>
        /// PositionString property for the TrackEditor
        /// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DisplayName("Time Position")]
		[Description("The time line position of the marker.")]
		[Category("Positioning")]
		public string PositionString
		{
			get { return this._positionString; }
			set
			{
				if(this._positionString != value)
				{
					MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.PositionString <{1}->{2}>", this.Title, value, this._positionString), Namespace);
					if (OnPositionStringValidating(value))
					{
						mc.PreValue = this._positionString;
						mc.SetValue = value;
						mc.UndoAction = (preVal) =>
						{
							OnBeforePositionStringChanged();
							this._positionString = (string)preVal;
							OnPositionStringChanged();
						};
						mc.RedoAction = (setVal) =>
						{
							OnBeforePositionStringChanged();
							this._positionString = (string)setVal;
							OnPositionStringChanged();
						};
						// No changing notification is raised while the string is still null, so
						// the first assignment reports only the change itself.
						if (this._positionString != null)
						{
							OnBeforePositionStringChanged();
						}
						this._positionString = value;

						OnPositionStringChanged();
						UndoRedoManager.Instance.Append(mc);
					}
				}
			}
		}

		/// <summary>
		/// Validates a new position string.
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns>OnPositionStringValidating succeeded</returns>
		protected internal virtual bool OnPositionStringValidating(string value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			PositionStringValidating?.Invoke(this, e);
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> PositionStringValidating;

		/// <summary>
		/// Raises the property changing notification for PositionString.
		/// </summary>
		protected internal virtual void OnBeforePositionStringChanged()
		{
			RaisePropertyChanging("PositionString");
		}

		public event EventHandler PositionStringChanged;

		/// <summary>
		/// Notifies about the new position string.
		/// </summary>
		protected internal virtual void OnPositionStringChanged()
		{
			this.PositionStringChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("PositionString", true);
		}

        /// <summary>
        /// MaximalPosition property for the TrackEditor
        /// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public long MaxPosition
		{
			get { return this._maxPosition; }
			set
			{
				if (this._maxPosition != value)
				{
					MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.MaxPosition <{1}->{2}>", this.Title, value, this._maxPosition), Namespace);

					if (OnMaxPositionValidating(value))
					{
						mc.PreValue = this._maxPosition;
						mc.SetValue = value;
						mc.UndoAction = (preVal) =>
						{
							OnBeforeMaxPositionChanged();
							this._maxPosition = (long)preVal;
							OnMaxPositionChanged();
						};
						mc.RedoAction = (setVal) =>
						{
							OnBeforeMaxPositionChanged();
							this._maxPosition = (long)setVal;
							OnMaxPositionChanged();
						};
						OnBeforeMaxPositionChanged();
						this._maxPosition = value;
						OnMaxPositionChanged();
						UndoRedoManager.Instance.Append(mc);
					}
				}
			}
		}

		/// <summary>
		/// Validates a new maximal position; negative values are rejected.
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns>OnMaxPositionValidating succeeded</returns>
		protected internal virtual bool OnMaxPositionValidating(long value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			this.MaxPositionValidating?.Invoke(this, e);
			// A negative maximum is rejected outright rather than clamped, so MaxPosition keeps
			// its previous value.
			if (value < 0)
			{
				e.Cancel = true;
			}

			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> MaxPositionValidating;

		/// <summary>
		/// Raises the property changing notification for MaxPosition.
		/// </summary>
		protected internal virtual void OnBeforeMaxPositionChanged()
		{
			RaisePropertyChanging("MaxPosition");
		}

		public event EventHandler MaxPositionChanged;

		/// <summary>
		/// Clamps the position to the new maximum and notifies about the change.
		/// </summary>
		protected internal virtual void OnMaxPositionChanged()
		{
			// Lowering the maximum pulls an out-of-range Position down through its setter, which
			// records a separate undo step and also moves DisplayPosition; raising it leaves
			// Position unchanged.
			if (Position > this._maxPosition)
			{
				Position = this._maxPosition;
			}

			this.MaxPositionChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("MaxPosition", true);
		}

        /// <summary>
        /// MarkerColor property for the TrackEditor
        /// </summary>
		[Browsable(true)]
		[ReadOnly(false)]
		[DisplayName("Color")]
		[Description("Header and line color of the marker")]
		[Category("Style")]
		public Color MarkerColor
		{
			get { return this._markerColor; }
			set
			{
				if (this._markerColor != value)
				{
					MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.MarkerColor <{1}->{2}>", this.Title, value, this._markerColor), Namespace);
					if (OnMarkerColorValidating(value))
					{
						mc.PreValue = this._markerColor;
						mc.SetValue = value;
						mc.UndoAction = (preVal) =>
						{
							OnBeforeMarkerColorChanged();
							this._markerColor = (Color)preVal;
							OnMarkerColorChanged();
						};
						mc.RedoAction = (setVal) =>
						{
							OnBeforeMarkerColorChanged();
							this._markerColor = (Color)setVal;
							OnMarkerColorChanged();
						};
						OnBeforeMarkerColorChanged();
						this._markerColor = value;
						OnMarkerColorChanged();
						UndoRedoManager.Instance.Append(mc);
					}
				}
			}
		}

		/// <summary>
		/// Validates a new marker color.
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns>OnMarkerColorValidating succeeded</returns>
		protected internal virtual bool OnMarkerColorValidating(Color value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			e.Cancel = false;
			this.MarkerColorValidating?.Invoke(this, e);
			return !e.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> MarkerColorValidating;

		/// <summary>
		/// Raises the property changing notification for MarkerColor.
		/// </summary>
		protected internal virtual void OnBeforeMarkerColorChanged()
		{
			RaisePropertyChanging("MarkerColor");
		}

		public event EventHandler MarkerColorChanged;

		/// <summary>
		/// Notifies about the new marker color.
		/// </summary>
		protected internal virtual void OnMarkerColorChanged()
		{
			this.MarkerColorChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("MarkerColor", true);
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Requests the removal of the marker from its parent.
		/// </summary>
		public void Remove()
		{
			// The marker does not detach itself; the parent must handle this event to actually
			// remove it.
			RemoveFromParent?.Invoke(this, EventArgs.Empty);
		}

		#endregion Methods
		/// <summary>
		/// Title of the marker, hidden from the property view.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[Visible(false)]
		public override string Title
		{
			get
			{
				return base.Title;
			}

			set
			{
				base.Title = value;
			}
		}

		/// <summary>
		/// Display color of the marker, hidden from the property view.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[Visible(false)]
		public override Color DisplayColor
		{
			get
			{
				return base.DisplayColor;
			}

			set
			{
				base.DisplayColor = value;
			}
		}

		/// <summary>
		/// Ovrride method for copy implementation
		/// </summary>
		/// <param name="org">measrurement memeber</param>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			TrackMarker marker = org as TrackMarker;
			if (marker != null)
			{
				// MaxPosition is copied before Position so the copied position is clamped against
				// the copied maximum rather than against this marker's previous one.
				MarkerColor = marker.MarkerColor;
				MaxPosition = marker.MaxPosition;
				PositionString = marker.PositionString;
				Position = marker.Position;
				// DisplayPosition is copied last and may differ from a rounded Position; assigning
				// it pushes its rounded value back into Position.
				DisplayPosition = marker.DisplayPosition;
			}
		}
	}
}
