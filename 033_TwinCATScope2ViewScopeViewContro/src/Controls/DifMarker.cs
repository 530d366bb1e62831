/*
 * Computes the difference between a chosen cursor marker's reading and a reference value, and
 * exposes it as formatted text. Attaching a Marker subscribes to the marker's position and value
 * updates. Each update reads either the marker's position or its value for UsedChannel into
 * DifMarkerValue. Which of the two is read depends on UsedAxis and the marker's orientation. A
 * change to DifMarkerValue or RefValue then recomputes DifValue, and the On... methods chain
 * further notifications, so setting one property can fire several events in turn.
 */
using System;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class DifMarker : IDifMarker
    {
        #region [...]protected internal values
        /// <summary>
        /// Marker treated as the start selection line. When it is the attached Marker, MarkerGUID
        /// is stored as Guid.Empty instead of the marker's GUID.
        /// </summary>
        internal ScopeViewControlMarker startSelectionMarker;
        #endregion

        #region [..]private Values
        private ChartAxis usedAxis;
        private ScopeViewControlChannel usedChannel;
        /// <summary>
        /// Reference reading that the difference is taken against. The owning row supplies it as
        /// its MarkerValue.
        /// </summary>
        private object refValue;
        /// <summary>
        /// Reading taken from the attached marker; DifValue is this value minus refValue.
        /// </summary>
        private object difMarkerValue;
        private bool unsavedChanges;
        private ScopeViewControlMarker marker;
        private Guid markerGUID;
        /// <summary>
        /// Formatted difference text built by updateValue. It is cleared whenever a new marker is
        /// attached.
        /// </summary>
        private String difValue;
        #endregion

        #region [..]Constructor
        public DifMarker()
        {

        }

        /// <summary>
        /// Constructior for a reference marker tp the start selection line 
        /// </summary>
        /// <param name="StartSelectionMarker">reference marker to the start selection line</param>
        public DifMarker(ScopeViewControlMarker StartSelectionMarker)
            : this()
        {
            // The field must be set before Marker, so that the Marker setter recognises the start
            // selection line and stores Guid.Empty as MarkerGUID.
            this.startSelectionMarker = StartSelectionMarker;
            this.Marker = StartSelectionMarker;
        }

        public DifMarker(IDifMarker difMarker)
            : this()
        {
            // Only the GUID is copied. No marker is attached, so updateDifValue and updateValue
            // return early until Marker is set.
            this.MarkerGUID = difMarker.MarkerGUID;   
        }

        #endregion

        #region [..]Public Properties

        internal ChartAxis UsedAxis
        {
            get
            {
                return this.usedAxis;
            }
            set
            {
                // Changing the axis switches between reading the position and reading a
                // per-channel value, so the reading is taken again.
                if (this.usedAxis != value)
                {
                    this.usedAxis = value;
                    this.OnUsedAxisChanged();
                }
            }
        }

        protected internal virtual void OnUsedAxisChanged()
        {
            this.updateDifValue();
        }

        internal ScopeViewControlChannel UsedChannel
        {
            get
            {
                return this.usedChannel;
            }
            set
            {
                if (this.usedChannel != value)
                {
                    this.usedChannel = value;
                    this.updateDifValue();
                }
            }
        }

        /// <summary>
        /// gets or sets the value for reference.
        /// </summary>
        /// <value> The reference value.</value>

        public object RefValue
        {
            get
            {
                return this.refValue;
            }
            set
            {
                // Comparing two object values with != compares references. Assigning a newly boxed
                // value equal to the old one therefore still counts as a change and recomputes
                // DifValue.
                if (this.refValue != value)
                {
                    this.refValue = value;
                    this.OnRefValueChanged();
                }
            }
        }

        protected internal virtual void OnRefValueChanged()
        {
            this.updateValue();
        }

        /// <summary>
        /// gets or sets the value of the marker.
        /// </summary>
        /// <value> The value of the marker.</value>
        public object DifMarkerValue
        {
            get
            {
                return this.difMarkerValue;
            }
            set
            {
                if (this.difMarkerValue != value)
                {
                    this.difMarkerValue = value;
                    this.OnDifMarkerValueChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised when difMarkerValue was changed.
        /// </summary>
        public event EventHandler DifMarkerValueChanged;
        protected internal virtual void OnDifMarkerValueChanged()
        {
            // The event is raised before DifValue is recomputed, so handlers see the new reading
            // alongside the old difference text.
            this.DifMarkerValueChanged?.Invoke(this, EventArgs.Empty);
            this.updateValue();
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the marker has unsaved changes.
        /// </summary>
        /// <value>
        /// <para>If <c>True</c>, then the marker has unsaved changes.</para>
        /// <para>if <c>False</c>, then the marker does not have unsaved changes.</para>
        /// </value>
        public bool UnsavedChanges
        {
            get
            {
                return this.unsavedChanges;
            }
            set
            {
                if (this.unsavedChanges != value)
                {
                    this.unsavedChanges = value;
                    this.OnUnsavedChangesChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="UnsavedChanges"/> changed.
        /// </summary>
        public event EventHandler UnsavedChangesChanged;
        protected internal virtual void OnUnsavedChangesChanged()
        {
            if (this.UnsavedChangesChanged != null)
            {
                this.UnsavedChangesChanged(this, EventArgs.Empty);
            }
        }


        public ScopeViewControlMarker Marker
        {
            get
            {
                return this.marker;
            }
            set
            {
                if (this.marker != value)
                {
                    //unregister the event handler for positio change.
                    if (this.marker != null)
                    {
                        // Handlers are removed from the previous marker so that its later moves no
                        // longer overwrite DifMarkerValue.
                        this.marker.PositionChanged -= new EventHandler(Marker_PositionChanged);
                        this.marker.UpdatedValues -= new EventHandler(Marker_UpdatedValues);
                    }
                    this.marker = value;
                    // The new value is subscribed without a null check, so Marker must not be set
                    // to null.
                    this.marker.PositionChanged += new EventHandler(Marker_PositionChanged);
                    this.marker.UpdatedValues += new EventHandler(Marker_UpdatedValues);
                    // Reads the new marker's value at once instead of waiting for its next event.
                    Marker_UpdatedValues(null, EventArgs.Empty);
                    //save the GUID for resotring propose.
                    if (this.marker == this.startSelectionMarker)
                        this.MarkerGUID = Guid.Empty;
                    else
                        this.MarkerGUID = this.marker.GUID;

                    // This runs after the immediate read, so the difference text is cleared. It is
                    // rebuilt only if a later update assigns a different DifMarkerValue reference.
                    this.DifValue = String.Empty;
                    this.OnMarkerChanged();
                }
            }

        }

        /// <summary>
        /// Event is raised when marker was changed.
        /// </summary>
        public event EventHandler MarkerChanged;
        protected internal virtual void OnMarkerChanged()
        {
            // Attaching a marker marks the difference as unsaved; the owning row picks this up
            // through UnsavedChangesChanged.
            UnsavedChanges = true;
            if (this.MarkerChanged != null)
            {
                this.MarkerChanged(this, EventArgs.Empty);
            }
            this.updateDifValue();
        }

        public Guid MarkerGUID
        {
            get
            {
                return this.markerGUID;
            }
            set
            {
                if (value != this.markerGUID)
                {
                    this.markerGUID = value;
                }
            }
        }
        public String DifValue
        {
            get
            {
                return difValue;
            }
            set
            {
                if (difValue != value)
                {
                    difValue = value;
                    this.OnDifValueChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised when difValue was changed.
        /// </summary>
        public event EventHandler DifValueChanged;
        protected internal virtual void OnDifValueChanged()
        {
            if (this.DifValueChanged != null)
            {
                this.DifValueChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region [..]Methods
        internal void updateDifValue()
        {
            // With no marker, or a marker whose GUID is empty, DifMarkerValue is left untouched.
            if (this.marker == null || this.marker.GUID == Guid.Empty)
                return;

            // On the main axis, vertical cursors give a per-channel value and horizontal ones give
            // their position; on the time axis the roles swap. For example, with TimeAxis and a
            // vertical marker, DifMarkerValue becomes Marker.Position. If no entry in Values has
            // UsedChannel as its key, DifMarkerValue keeps its previous value.
            if (this.UsedAxis == ChartAxis.MainAxis)
            {
                //not screen orientation
                if (this.Marker.Orientation == CursorAlignment.Vertical)
                {
                    //get the position the difMarker should be set
                    foreach (var item in this.Marker.Values)
                    {
                        if (item.Key == this.UsedChannel) //channel is equal to selected channel
                        {
                            DifMarkerValue = item.Value; //set the value;
                            break;
                        }
                    }
                }
                else
                {
                    DifMarkerValue = this.Marker.Position; //set the value
                }
            }
            else if (this.UsedAxis == ChartAxis.TimeAxis)
            {
                if (this.Marker.Orientation == CursorAlignment.Vertical)
                {
                    //get the position the difMarker should be set
                    DifMarkerValue = this.Marker.Position; //set the value
                }
                else
                {
                    //get the position the difMarker should be set
                    foreach (var item in this.Marker.Values)
                    {
                        if (item.Key == this.UsedChannel) //channel is equal to selected channel
                        {
                            DifMarkerValue = item.Value; //set the value;
                            break;
                        }
                    }
                }
            }
        }

        internal void updateValue()
        {
            // Unlike updateDifValue, this clears the text when no usable marker is attached.
            if (this.marker == null || this.marker.GUID == Guid.Empty)
            {
                this.DifValue = string.Empty;
                return;
            }

            // Both readings must be present and of the same runtime type; otherwise DifValue is
            // left as it was.
            if (this.difMarkerValue != null && this.RefValue != null)
            {

                if (this.difMarkerValue.GetType() == this.RefValue.GetType())
                {
                    object val = null;
                    // The precision becomes a general format string. For example, ValuePrecision 3
                    // gives G3, so a double 5.5 minus 2.25 gives 3.25, formatted as 3.25.
                    string formatStr = "G" + this.Marker.ValuePrecision;
                    var difVal = difMarkerValue;
                    var refVal = refValue;
                    // Arithmetic on small integer types yields int, so short, sbyte, ushort and
                    // byte differences can be negative: byte 3 minus byte 5 gives -2. uint is
                    // widened to long and ulong to decimal so that their differences can be
                    // negative as well. A bool leaves val as a string, and any type not listed
                    // leaves it null; neither is IFormattable, so DifValue becomes empty.
                    if (difVal is bool) val = string.Empty;
                    else if (difVal is short) val = (short)difVal - (short)refVal;
                    else if (difVal is int) val = (int)difVal - (int)refVal;
                    else if (difVal is long) val = (long)difVal - (long)refVal;
                    else if (difVal is sbyte) val = (sbyte)difVal - (sbyte)refVal;
                    else if (difVal is float) val = (float)difVal - (float)refVal;
                    else if (difVal is double) val = (double)difVal - (double)refVal;
                    else if (difVal is ushort) val = (ushort)difVal - (ushort)refVal;
                    else if (difVal is uint) val = (long)(uint)difVal - (long)(uint)refVal;
                    else if (difVal is ulong) val = (decimal)(ulong)difVal - (decimal)(ulong)refVal;
                    else if (difVal is byte) val = (byte)difVal - (byte)refVal;
                    IFormattable formattable = val as IFormattable;
                    this.DifValue = formattable != null ? formattable.ToString(formatStr, null) : string.Empty;

                }
            }
        }
        #endregion

        #region  EventHandler
        /// <summary>
        /// Both marker events take the reading again through updateDifValue, which in turn
        /// recomputes DifValue when the reading changes.
        /// </summary>
        private void Marker_PositionChanged(object sender, EventArgs e)
        {
            this.updateDifValue();
        }

        private void Marker_UpdatedValues(object sender, EventArgs e)
        {
            this.updateDifValue();
        }
        #endregion
    }
}
