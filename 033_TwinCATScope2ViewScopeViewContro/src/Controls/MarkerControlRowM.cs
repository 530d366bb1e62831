/*
 * Models one marker row: a selected cursor marker whose reading, chosen by axis and orientation,
 * is kept in MarkerValue. That reading is handed as the reference value to each DifMarker in the
 * row. Changes of axis, channel or marker are passed on to every DifMarker and trigger
 * refreshValue. The unsaved-changes flag flows both ways: the row pushes it to its DifMarkers and
 * takes over any change they report. Channel and marker are also kept as GUIDs, which is all the
 * copy constructor carries over.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class MarkerControlRowM : IMarkerControlRow 
    {
        #region [..]Private Values
        /// <summary>module valuie for the unsaved changes.</summary>
        private Boolean unsavedChanges;
        private ChartAxis choosenAxis;
        private ScopeViewControlChannel selChannel;
        /// <summary>
        /// GUID of the selected channel. It is kept even after the channel is set to null.
        /// </summary>
        private Guid channelGUID;
        private object markerValue;
        private ScopeViewControlMarker selMarker;
        private Guid markerGUID;
        private System.Collections.ObjectModel.ObservableCollection<DifMarker> difMarkerCollection;
        #endregion

        #region [..]Constructor

        public MarkerControlRowM()
        {
            //create the collections
            this.DifMarkerCol = new System.Collections.ObjectModel.ObservableCollection<DifMarker>();
            // A boxed int 0 serves as the initial reading. The collection is still empty, so no
            // DifMarker receives it, and ValueText shows 0 while no marker is selected.
            this.MarkerValue = 0;
        }

        public MarkerControlRowM(ScopeViewControlMarker StartSelectionMarker) 
            : this()
        {
            // Setting the marker runs refreshValue. TimeAxis is already the default axis, so
            // setting it changes nothing and the value read stays.
            this.SelMarker = StartSelectionMarker;
            this.ChoosenAxis = ChartAxis.TimeAxis;
        }

        public MarkerControlRowM(IMarkerControlRow markerControlRow)
            : this()
        {
            // The collection is filled first so that the DifMarker copies receive the axis set
            // next. Only the GUIDs of channel and marker are copied, so SelChannel and SelMarker
            // stay null and refreshValue returns early.
            this.DifMarkerCollection = markerControlRow.DifMarkerCollection;
            this.ChoosenAxis = markerControlRow.ChoosenAxis;
            this.SelChannelGuid = markerControlRow.SelChannelGuid;
            this.MarkerGUID = markerControlRow.MarkerGUID;
        }
        #endregion

        #region [..]Public Properties

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the row has unsaved changes.
        /// </summary>
        /// <value>
        /// <para>If <c>True</c>, then the row has unsaved changes.</para>
        /// <para>if <c>False</c>, then the row does not have unsaved changes.</para>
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
            // Pushing the flag makes each DifMarker report back through
            // Marker_UnsavedChangesChanged with the same value. That no longer counts as a change,
            // so the exchange stops after one round.
            foreach (DifMarker item in this.DifMarkerCol)
            {
                item.UnsavedChanges = this.UnsavedChanges;
            }
            if (this.UnsavedChangesChanged != null)
            {
                this.UnsavedChangesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// gets or setsthe choosen axis for markerValue
        /// </summary>
        /// <value>The choosen axis value.</value>
        public ChartAxis ChoosenAxis
        {
            get
            {
                return this.choosenAxis;
            }
            set 
            {
                if (this.choosenAxis != value) 
                {
                    this.choosenAxis = value;
                    this.OnChoosenAxisChanged();
                } 
            }
        }


        /// <summary>
        /// Event is raised when choosenAxis was changed.
        /// </summary>
        public event EventHandler ChoosenAxisChanged;
        protected internal virtual void OnChoosenAxisChanged()
        {
            // The order is: flag, event, axis to every DifMarker (each takes its reading again in
            // its UsedAxis setter), then the row's own reading.
            this.UnsavedChanges = true;
            if (this.ChoosenAxisChanged != null)
            {
                this.ChoosenAxisChanged(this, EventArgs.Empty);
            }
            foreach (DifMarker item in this.DifMarkerCollection)
            {
                item.UsedAxis = this.ChoosenAxis;
            }
            this.refreshValue();
        }

        /// <summary>
        /// gets or sets the selected channel
        /// </summary>
        /// <value>The selected channel.</value>
        public ScopeViewControlChannel SelChannel
        {
            get
            {
                return this.selChannel;
            }
            set
            {
                if (this.selChannel != value)
                {
                    this.selChannel = value;
                    this.OnSelChannelChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised when SelChannel was changed.
        /// </summary>
        public event EventHandler SelChannelChanged;
        protected internal virtual void OnSelChannelChanged()
        {
            // Each DifMarker takes its per-channel value again for the new channel.
            foreach (DifMarker item in this.DifMarkerCollection)
            {
                item.UsedChannel = this.SelChannel;
            }
            // A null channel keeps the previous SelChannelGuid.
            if (this.selChannel != null)
            {
                this.SelChannelGuid = this.selChannel.GUID;
            }
            if (this.SelChannelChanged != null)
            {
                this.SelChannelChanged(this, EventArgs.Empty);
            }
            this.UnsavedChanges = true;
            this.refreshValue();
        }

        public Guid SelChannelGuid
        {
            get
            {
                return this.channelGUID;
            }
            set
            {
                if (value != this.channelGUID)
                {
                    this.channelGUID = value;
                }
            }
        }

        /// <summary>
        /// gets or sets the value of the marker.
        /// </summary>
        /// <value>The value of the marker.</value>
        public object MarkerValue
        {
            get
            {
                return this.markerValue;
            }
            set
            {
                // Objects are compared by reference, so a freshly boxed equal value counts as a
                // change and is passed on again.
                if (this.markerValue != value)
                {
                    this.markerValue = value;
                    this.OnMarkerValueChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised when MarkerValue was changed.
        /// </summary>
        public event EventHandler MarkerValueChanged;
        protected internal virtual void OnMarkerValueChanged()
        {
            if (this.MarkerValueChanged != null)
            {
                this.MarkerValueChanged(this, EventArgs.Empty);
            }
            foreach (DifMarker item in this.DifMarkerCol)
            {
                // Every DifMarker gets the same object as its RefValue, which recomputes its
                // difference text.
                item.RefValue = this.MarkerValue;
            }
        }

        /// <summary>
        /// Gets the text of the current value<see cref="markerValue"/>
        /// </summary>
        /// <value>string value.</value>
        public string ValueText
        {
            get
            {
                // Formats with the marker's precision; for example, ValuePrecision 4 and a double
                // 3.14159 give 3.142. Non-formattable values, such as the empty string set by
                // refreshValue, use plain ToString, as does any value while no marker is selected.
                if (!(this.MarkerValue is IFormattable) || this.SelMarker == null)
                {
                    return this.MarkerValue.ToString();
                }
                else
                {
                     return ((IFormattable)this.MarkerValue).ToString("G" + this.SelMarker.ValuePrecision, null);
                }
            }
        }

        /// <summary>
        /// gets or sets the selected marker.
        /// </summary>
        /// <value> The selected marker.</value>
        public ScopeViewControlMarker SelMarker
        {
            get
            {
                return this.selMarker;
            }
            set
            {
                if (this.selMarker != value)
                {
                    if (this.selMarker != null)
                    {
                        // Handlers move from the previous marker. The new marker is subscribed
                        // without a null check, so it must not be null.
                        this.selMarker.PositionChanged -= new EventHandler(SelMarker_PositionChanged);
                        this.selMarker.UpdatedValues -= new EventHandler(SelMarker_UpdatedValues);
                    }
                    this.selMarker = value;
                    this.selMarker.PositionChanged += new EventHandler(SelMarker_PositionChanged);
                    this.selMarker.UpdatedValues += new EventHandler(SelMarker_UpdatedValues);
                    this.OnSelMarkerChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised when marker was changed.
        /// </summary>
        public event EventHandler SelMarkerChanged;
        protected internal virtual void OnSelMarkerChanged()
        {
            // The GUID is stored before the event is raised, so handlers already see the new
            // MarkerGUID.
            this.MarkerGUID = this.SelMarker != null ? this.SelMarker.GUID : Guid.Empty;
            if (this.SelMarkerChanged != null)
            {
                this.SelMarkerChanged(this, EventArgs.Empty);
            }
            this.UnsavedChanges = true;
            this.refreshValue();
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

        public System.Collections.ObjectModel.ObservableCollection<DifMarker> DifMarkerCol 
        {
            get 
            { 
                return this.difMarkerCollection;
            }
            set 
            {
                if (this.difMarkerCollection != value)
                {
                    if (this.difMarkerCollection != null)
                    {
                        this.DifMarkerCol.CollectionChanged 
                            -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(
                                                                            DifMarkerCol_CollectionChanged);
                    }
                    this.difMarkerCollection = value;
                    // Replacing the collection counts as an unsaved change. Only DifMarkers added
                    // after this assignment get UnsavedChangesChanged handlers, through the Add
                    // case below.
                    this.UnsavedChanges = true;
                    this.DifMarkerCol.CollectionChanged 
                        += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(
                                                                            DifMarkerCol_CollectionChanged);
                }
            }
        }

        private void DifMarkerCol_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection, including a Move, marks the row unsaved.
            this.UnsavedChanges = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (DifMarker dMarker in e.NewItems)
                    {
                        // Lets a change on a single DifMarker mark the whole row.
                        dMarker.UnsavedChangesChanged += new EventHandler(Marker_UnsavedChangesChanged);
                    }
                    break; ;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (DifMarker dMarker in e.OldItems)
                    {
                        dMarker.UnsavedChangesChanged -= new EventHandler(Marker_UnsavedChangesChanged);
                    }
                    break; ;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    foreach (DifMarker dMarker in this.DifMarkerCol)
                    {
                        dMarker.UnsavedChangesChanged -= new EventHandler(Marker_UnsavedChangesChanged);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                default:
                    break;
            }            
        }


        private void Marker_UnsavedChangesChanged(object sender, EventArgs e)
        {
            // Copies the DifMarker's flag, so one DifMarker going to false also clears the row's
            // flag.
            this.UnsavedChanges = ((DifMarker)sender).UnsavedChanges;
        }

        /// <summary>
        /// Collection which contains the markers.
        /// </summary>
        public List<IDifMarker> DifMarkerCollection
        {
            get
            {
                // Returns a new list on each call, so adding to the returned list does not change
                // the row.
                return new List<IDifMarker>(this.DifMarkerCol);
            }
            set
            {
                // A null value is ignored. Otherwise Clear raises a Reset, and each entry is
                // rebuilt as a DifMarker carrying only its marker GUID; each Add subscribes that
                // marker's unsaved-changes handler.
                if (value == null)
                    return;
                this.DifMarkerCol.Clear();
                foreach (IDifMarker col in value)
                {
                    this.DifMarkerCol.Add(new DifMarker(col));
                }
            }
        }
        #endregion

        #region [..]Methods
        internal void refreshValue()
        {
            if (this.SelMarker == null)
                return;

            // Uses the same choice as DifMarker.updateDifValue: vertical markers give a channel
            // value on the main axis and their position on the time axis, and horizontal ones the
            // reverse. For example, TimeAxis with a horizontal marker and no Values entry for
            // SelChannel sets MarkerValue to an empty string. MainAxis with a vertical marker and
            // no match keeps the old value.
            if (choosenAxis == ChartAxis.MainAxis)
            {
                if (this.SelMarker.Orientation == CursorAlignment.Vertical)
                {
                    foreach (var item in this.SelMarker.Values)
                    {
                        if (item.Key == this.SelChannel)
                        {
                            MarkerValue = item.Value;
                            return;
                        }
                    }
                }
                else
                {
                    MarkerValue = this.SelMarker.Position;
                    return;
                }
            }
            else if (choosenAxis == ChartAxis.TimeAxis)
            {
                if (this.SelMarker.Orientation == CursorAlignment.Vertical)
                {
                    MarkerValue = this.SelMarker.Position;
                    return;
                }
                else
                {
                    foreach (var item in this.SelMarker.Values)
                    {
                        if (item.Key == this.SelChannel)
                        {
                            MarkerValue = item.Value;
                            return;
                        }
                    }
                    MarkerValue = "";
                }
            }
        }
        #endregion

        #region EventHandler
        /// <summary>
        /// Both marker events take the row's reading again, which then flows to each DifMarker as
        /// RefValue.
        /// </summary>
        private void SelMarker_PositionChanged(object sender, EventArgs e)
        {
            this.refreshValue();
        }

        private void SelMarker_UpdatedValues(object sender, EventArgs e)
        {
            this.refreshValue();
        }
        #endregion
    }
}
