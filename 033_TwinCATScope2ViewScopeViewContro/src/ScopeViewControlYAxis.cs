using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using TCD = TwinCAT.Scope2.Charting.ChartingBase;
using TSC = TwinCAT.Scope2.Communications;
using TwinCAT.Ads;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;
using System.Windows.Forms;

namespace TwinCAT.Scope2.View.ScopeViewControlLib {
	/// <summary>
	/// A ScopeViewControlAxis implements the Y-Axis of a chart and defines a list of channels to be displayed on this chart.
	/// </summary>
	[Serializable]
	public class ScopeViewControlYAxis : TSC.IScopeYAxis, IScopeStyled, IDisposable {
		#region YZoom-Stack
		/// <summary>
		/// YZoom-Stack saves zoom-factors
		/// </summary>
		internal Stack<float[]> YZoomStack;
		#endregion

		#region internal Attributes

		#region [hide] Axesnumbering
		/// <summary>
		/// Internal numbering of unnamed axes
		/// </summary>
		private static int Counter = 0;
		#endregion

		/// <summary>
		/// Displayname of the axis
		/// </summary>
		private string name;		

        /// <summary>
        /// caption which is shown at the right side of the axis
        /// </summary>
        private string caption;

		/// <summary>
		/// Parent of Axis, ChartControlGDI
		/// </summary>
		private ScopeViewControlChart parentChart;
	
		/// <summary>
		/// Visualsettings of the Axis
		/// </summary>
		private YAxisStyle style;

		/// <summary>
		/// Channels belonging to this axis
		/// </summary>
		protected Tools.EventList<ScopeViewControlChannel> channels;
		/// <summary>
		/// Channels which are only enabled
		/// </summary>
		protected Tools.EventList<ScopeViewControlChannel> enabledChannels;
		
		/// <summary>
		/// The equivalent class form the Charting assembly
		/// </summary>
		private TCD.Axis chartAxis;

		/// <summary>
		/// Additional empty chart needed for user defined axis placement
		/// </summary>
		private TCD.Chart charting;

		/// <summary>
		/// all markers of this axis
		/// </summary>
		private ObservableCollection<ScopeViewControlMarker> markers;

		/// <summary>
		/// Style of the markers belonging to this axis
		/// </summary>
		private MarkerControlStyle markerControlStyle;

		/// <summary>
		/// true if the axis has changes which are not saved yet
		/// </summary>
		private bool unsavedChanges;

		/// <summary>
		/// user defined object attached to the axis
		/// </summary>
		private object tag;

		/// <summary>
		/// true if the axis is displayed inverted
		/// </summary>
		private bool invert;

		/// <summary>
		/// true if the axis has been disposed
		/// </summary>
		private bool disposed;

		/// <summary>
		/// layout level of the axis
		/// </summary>
		private int level;

		/// <summary>
		/// sort priority of the axis
		/// </summary>
		private int sortPriority;
		#endregion



		#region internal Construction & standard settings
		/// <summary>
		/// internal constructor
		/// </summary>
		internal ScopeViewControlYAxis() {
			// create channel list
			if (channels == null) {
				channels = new Tools.EventList<ScopeViewControlChannel>();
				channels.ContentChanged += new EventHandler<Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(channels_ContentChanged);
			}
			else {				
				channels.Clear();
			}
			if (enabledChannels == null) {
				enabledChannels = new Tools.EventList<ScopeViewControlChannel>();
			}
			else {
				enabledChannels.Clear();
			}

			style = new YAxisStyle();

			// set the default name
			name = String.Format("Axis ({0})", ++Counter);
            caption = name;

            //Init the yZoomStack needed for zooming to area
	        YZoomStack = new Stack<float[]>();

			level = 3;
			sortPriority = -1;

			markers = new ObservableCollection<ScopeViewControlMarker>();
			markers.CollectionChanged += Markers_CollectionChanged;

			// Assigning through the property subscribes to the style and sets UnsavedChanges. A
			// new axis therefore starts out flagged, though nothing is propagated while
			// parentChart is null.
			MarkerControlStyle = new MarkerControlStyle();
		}


		/// <summary>
		/// internal copy constructor
		/// </summary>
		/// <param name="iaxis">IScopeYAxis</param>
		internal ScopeViewControlYAxis(TSC.IScopeYAxis iaxis, Orientation orientation = Orientation.Vertical)
			: this() {                        
			// create the channels
            ((TSC.IScopeYAxis)this).Channels = iaxis.Channels;
            

			// yaxis settings
			Name = iaxis.Name;
            Caption = iaxis.Caption;         
            ((TSC.IScopeYAxis)this).Style = iaxis.Style;
            // The field is written directly. No chart axis exists yet in this constructor, so
            // nothing else depends on it.
            this.orientation = orientation;

		    level = 3;

		    // Going through the property raises SortPriorityChanged and sets UnsavedChanges.
		    SortPriority = iaxis.SortPriority;

            ((TSC.IScopeYAxis)this).Markers = iaxis.Markers;

			((TSC.IScopeYAxis)this).MarkerControlStyle = iaxis.MarkerControlStyle;
		}


		/// <summary>
		/// internal constructor
		/// </summary>
		/// <param name="parent">the parent ChartControlGDI</param>
		internal ScopeViewControlYAxis(ScopeViewControlChart parent, Orientation orientation = Orientation.Vertical)
			: this() {
            // This must be set before ParentChart, because OnParentChartChanged builds the chart
            // axis from this orientation and creates the extra chart only for vertical axes.
            this.orientation = orientation;
			// implies addigin it to parent-chart
			ParentChart = parent;

		    level = 3;
		}
		#endregion
		public event System.EventHandler<NotifyCollectionChangedEventArgs> MarkerListChanged;

		private Orientation orientation = Orientation.Vertical;
		/// <summary>
		/// This only stores the value. A chart axis already built for the parent keeps its
		/// orientation, and markers created afterwards use the new one.
		/// </summary>
		public Orientation Orinetation
		{
			get { return orientation; }
			set
			{
				if (orientation != value)
				{
					orientation = value;
				}
			}
		}
        #region Implementation of IScopeYAxis		
		#region Name
		/// <summary>
		/// Sets or Gets the display-name of the axis
		/// </summary>
		public string Name {
			get { return name; }
            set{
                if (name != value) {
                    name = value;
                    OnNameChanged();                    
                }
            }
		} // Name		
        /// <summary>
        /// Occurs when the name property of the axis changes
        /// </summary> 
        [field: NonSerialized]
        public event System.EventHandler NameChanged;
        /// <summary>
        /// raises the NameChanged event
        /// </summary>
        protected internal virtual void OnNameChanged() {
            // Renames made while detached, for example during copying, do not flag unsaved
            // changes. TitleChanged is raised too, because Title maps to Name.
            if (parentChart != null) {
                UnsavedChanges = true;
            }
            if (NameChanged != null) {
                NameChanged(this, EventArgs.Empty);
            }
            if (TitleChanged != null) {
                TitleChanged(this, EventArgs.Empty);
            }
        }
        #endregion Name

        #region Caption		
        public string Caption {
            get { return caption; }
            set {
                if (caption != value) {
                    caption = value;
                    OnCaptionChanged();
                }
            }
        } // Caption		
        /// <summary>
        /// Occurs when the caption property of the axis changes
        /// </summary>  
        [field: NonSerialized]
        public event System.EventHandler CaptionChanged;
        /// <summary>
        /// raises the CaptionChanged event
        /// </summary>
        protected internal virtual void OnCaptionChanged() {
            if (parentChart != null) {
                UnsavedChanges = true;
                // chartAxis exists whenever parentChart is set, because it is created in
                // OnParentChartChanged.
                chartAxis.TitleLabel.Text = caption;
            }
            if (CaptionChanged != null) {
                CaptionChanged(this, EventArgs.Empty);
            }
        }
        #endregion Caption
		#region ParentChart
		/// <summary>
		/// Sets or Gets the parent of the axis
		/// </summary>
		[XmlIgnore]
		public ScopeViewControlChart ParentChart {
			get { return parentChart; }
			internal set {
				if (parentChart != value) {
                    // remove the old chart axis
                    if (chartAxis != null) {
                        chartAxis.Dispose();
                        chartAxis = null;
                    }
                    // The old extra chart is removed through the old parent's ChartControl, so
                    // this must run before parentChart is reassigned below. Charting is only
                    // non-null while a parent was set, so parentChart is not null here.
                    if (Charting != null) {                     
                        parentChart.ChartControl.Charts.Remove(charting);
                        charting.Dispose();
                        charting = null;
                    }
					parentChart = value;
					OnParentChartChanged();
				}
			}
		} // ParentChart
		/// <summary>
        /// Occurs when the ParentChart property of the axis changes
		/// </summary>        
		internal event System.EventHandler ParentChartChanged;
		/// <summary>
		/// raises the ParentChartChanged event
		/// </summary>
		protected internal virtual void OnParentChartChanged() {
            // This always sets the flag, detaching included. The parent is only flagged when the
            // value actually changes while a parent is set.
            UnsavedChanges = true;

            if (parentChart != null) {
                
                // create new axis                
                chartAxis = new TCD.Axis(this.orientation);
                
                // array chart needs special configuration            
                if (parentChart.ChartType == TSC.scopeDisplayModes.ARRAY) {
                    // Array charts always autoscale, whatever the style says.
                    chartAxis.Autoscale = true;
                }

                chartAxis.EnabledChanged += new EventHandler(chartAxis_EnabledChanged);
                chartAxis.DisplayRangeChanged += new EventHandler(ChartAxis_DisplayRangeChanged);

                // Only vertical axes get the extra chart. For horizontal axes charting stays null.
                if (orientation == Orientation.Vertical) 
                    charting = parentChart.NewChart(-1);

                // set the parent information for the corresponding x-axis if this is an XY- or array-chart
                if (this is ScopeViewControlXYAxis) {
                    // Dependent XAxis is null, if the chart is constructed with the ScopeViewControlChart copy constructor
                    // and after in the ScopeViewControl copy constructor
                    if (((ScopeViewControlXYAxis)this).DependentXAxis != null) {
                        ((ScopeViewControlXYAxis)this).DependentXAxis.ParentChart = parentChart;
                    }

                } else if (this is ScopeViewControlArrayAxis) {
                    // Dependent XAxis is null, if the chart is constructed with the ScopeViewControlChart copy constructor
                    // and after in the ScopeViewControl copy constructor
                    if (((ScopeViewControlArrayAxis)this).DependentXAxis != null) {
                        ((ScopeViewControlArrayAxis)this ).DependentXAxis.ParentChart = parentChart;
                    }

                }
				style.ParentAxis = this;
            } else {
				// On detaching, the style no longer refers back to this axis.
				style.ParentAxis = null;

                // we are removed from the parent-chart
                if (this is ScopeViewControlXYAxis) {
                    (this as ScopeViewControlXYAxis).DependentXAxis.ParentChart = null;
                }
            }
            // Channels assigned through IScopeYAxis.Channels get their ParentAxis only here.
            foreach (ScopeViewControlChannel channel in channels) {                
                channel.ParentAxis = this;
            }
            // Listeners run before the markers are added to the new chart axis.
            if (ParentChartChanged != null) {
                ParentChartChanged(this, EventArgs.Empty);
            }

			// The new chart axis starts with no markers, and markers added while detached were not
			// mirrored. All of them are therefore added here.
			foreach (var marker in markers)
				ChartAxis.AddAxesMarker(marker.Marker);
		} // OnParentChartChanged

        private void ChartAxis_DisplayRangeChanged(object sender, EventArgs e) {
            // With a collapsed or reversed range the division is skipped and the markers keep
            // their last normalized positions.
            if (ChartAxis.DisplayRange.Difference > 0) {
                foreach (var tmarker in Markers) {
                    // Marker positions are stored in axis units and normalized to the visible
                    // range here. For example, a range of 10 to 30 has Difference 20, so a marker
                    // at 15 becomes 0.25 and a bandwidth of 4 becomes 0.2.
                    tmarker.Marker.Position = (tmarker.Position - ChartAxis.DisplayRange.Min.ExplicitDouble) /
                        ChartAxis.DisplayRange.Difference.ExplicitDouble;
                    tmarker.Marker.Bandwidth = tmarker.Bandwidth / chartAxis.DisplayRange.Difference.ExplicitDouble;
                }
            }
        }

        private void chartAxis_EnabledChanged(object sender, EventArgs e) {
            
        }
		#endregion ParentChart

		#region Style
		/// <summary>
		/// Visualsettings of the Axis
		/// </summary>
		public YAxisStyle Style {
			get { return style; }
			set {
				// This is a reference comparison. Unlike most setters here, swapping the style
				// does not set UnsavedChanges.
				if (style != value) {
					style = value;
					OnStyleChanged();
				}
			}
		} // Style
		/// <summary>
		/// Occurs when the Style property of the axis changes
		/// </summary>        
		public event System.EventHandler StyleChanged;
		/// <summary>
		/// raises the StyleChanged event
		/// </summary>
		protected internal virtual void OnStyleChanged() {
			if (StyleChanged != null) {
				StyleChanged(this, EventArgs.Empty);
			}
		}
		#endregion Style

		#region Channels

        /// <summary>
        /// This exposes the mutable list. DisabledChanged subscriptions follow its ContentChanged
        /// event, but graphs and enabledChannels do not.
        /// </summary>
        internal Tools.EventList<ScopeViewControlChannel> InternChannels {
            get{ return channels; }
		}

		/// <summary>
		/// The list of internal ScopeViewControlChannels currently belonging to this axis 
		/// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ScopeViewControlChannel> Channels
        {
            get { return channels.AsReadOnly(); }
        }

		/// <summary>
		/// The list of all channels belonging to this axis and currently set to enabled 
		/// </summary>
        internal Tools.EventList<ScopeViewControlChannel> EnabledChannels
        {
            get { return enabledChannels; }
            set { enabledChannels = value; }
        }

		/// <summary>
		/// The current number of channels belonging to this axis and currently set to enabled
		/// </summary>
		[XmlIgnore]
		public int EnabledChannelCount {				
			// Valid only before Dispose, which sets enabledChannels to null.
			get { return enabledChannels.Count; }
		}
		#endregion Channels
		#endregion IScopeYAxis

        #region internal methods and properties

        #region ChartAxis
        /// <summary>
        /// The equivalent class form the Charting assembly
        /// </summary>
        internal TCD.Axis ChartAxis {
            get { return chartAxis; }
        }

        #endregion ChartAxis

	    #region Charting
        internal TCD.Chart Charting {
            get { return charting; }
        }
	    #endregion Charting

	    #region Marker
        /// <summary>
        /// Collection of Markers belonging to this axis
        /// </summary>
		public ReadOnlyCollection<ScopeViewControlMarker> Markers {
			get
			{
				// Each call wraps the live list rather than copying it. Changing markers while
				// enumerating this view throws.
				return new ReadOnlyCollection<ScopeViewControlMarker>(markers);
			} 
		}

		#region Style
		/// <summary>
		/// Style relevant to marker labels on this axis
		/// </summary>
		public MarkerControlStyle MarkerControlStyle {
			get { return markerControlStyle; }
			set {
				if (markerControlStyle != value) {
					markerControlStyle = value;
					OnMarkerControlStyleChanged();
				}
			}
		}
		/// <summary>
		/// Occurs when the MarkerControlStyle property of the axis changes
		/// </summary>     
		public event System.EventHandler MarkerControlStyleChanged;
		/// <summary>
		/// raises the MarkerControlStyleChanged event
		/// </summary>
		protected internal virtual void OnMarkerControlStyleChanged() {
			// This runs before the subscription below. The flag that OnUnsavedChangesChanged
			// pushes onto the new style therefore does not call back into this axis.
			UnsavedChanges = true;
			// The handler is attached to the style that has just been assigned.
			markerControlStyle.UnsavedChangesChanged += MarkerControlStyle_UnsavedChangesChanged;
			if (MarkerControlStyleChanged != null) {
				MarkerControlStyleChanged(this, EventArgs.Empty);
			}
		}
		#endregion Style

		#region UnsavedChanges
		/// <summary>
		/// Sets or Gets whether the axis has changes which are not saved yet
		/// </summary>
		[XmlIgnore]
		public bool UnsavedChanges {
			get { return unsavedChanges; }
			set {
				if (unsavedChanges != value) {
					unsavedChanges = value;
					OnUnsavedChangesChanged();
				}
			}
		}
		/// <summary>
		/// Occurs when the UnsavedChanges property of the axis changes
		/// </summary>
		public event System.EventHandler UnsavedChangesChanged;
		/// <summary>
		/// raises the UnsavedChangesChanged event
		/// </summary>
		protected internal virtual void OnUnsavedChangesChanged() {
			// Only a true flag travels up to the chart. Clearing the flag after a save is pushed
			// down to channels, markers and the marker style, but never clears the parent.
			if (parentChart != null && unsavedChanges) {
				parentChart.UnsavedChanges = true;
			}
			foreach (ScopeViewControlChannel channel in channels) {
				channel.UnsavedChanges = unsavedChanges;
			}
			// Markers that switch to true call back into Marker_UnsavedChangesChanged. That
			// handler does nothing because this flag is already set, so there is no recursion.
			foreach (ScopeViewControlMarker marker in Markers) {
				marker.UnsavedChanges = unsavedChanges;
			}
			markerControlStyle.UnsavedChanges = unsavedChanges;
			if (UnsavedChangesChanged != null) {
				UnsavedChangesChanged(this, EventArgs.Empty);
			}
		}
		#endregion UnsavedChanges

		#region Tag
		/// <summary>
		/// User defined object attached to the axis
		/// </summary>
		[XmlIgnore]
		public object Tag {
			get { return tag; }
			set {
				// Tag is not persisted, so changing it leaves UnsavedChanges alone.
				if (tag != value) {
					tag = value;
					OnTagChanged();
				}
			}
		}
		/// <summary>
		/// Occurs when the Tag property of the axis changes
		/// </summary>
		public event System.EventHandler TagChanged;
		/// <summary>
		/// raises the TagChanged event
		/// </summary>
		protected internal virtual void OnTagChanged() {
			if (TagChanged != null) {
				TagChanged(this, EventArgs.Empty);
			}
		}
		#endregion Tag

		#region Invert
		/// <summary>
		/// Sets or Gets whether the axis is displayed inverted
		/// </summary>
		public bool Invert {
			get { return invert; }
			set {
				if (invert != value) {
					invert = value;
					// This needs a chart axis, that is, the axis must be attached to a chart.
					chartAxis.Invert = invert;
					OnInvertChanged();
				}
			}
		}
		/// <summary>
		/// Occurs when the Invert property of the axis changes
		/// </summary>
		public event System.EventHandler InvertChanged;
		/// <summary>
		/// raises the InvertChanged event
		/// </summary>
		protected internal virtual void OnInvertChanged() {
			UnsavedChanges = true;
			if (InvertChanged != null) {
				InvertChanged(this, EventArgs.Empty);
			}
		}
		#endregion Invert

		#region Dispose
		/// <summary>
		/// true if the axis has been disposed
		/// </summary>
		public bool Disposed {
			get { return disposed; }
		}

		/// <summary>
		/// releases the chart elements and the channels of the axis
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					if (chartAxis != null) {
						chartAxis.Dispose();
						chartAxis = null;
					}
					if (charting != null) {
						charting.Dispose();
						charting = null;
					}
					if (channels != null) {
						foreach (ScopeViewControlChannel channel in channels) {
							channel.Dispose();
						}
						channels.Clear();
					}
					if (enabledChannels != null) {
						enabledChannels.Clear();
						enabledChannels = null;
					}
				}
			}
			// The flag is set on the finalizer path too, where no managed objects are released.
			disposed = true;
		}

		~ScopeViewControlYAxis() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion Dispose

		#region Channel management
		/// <summary>
		/// Adds a new empty channel to the axis
		/// </summary>
		/// <returns>The added ScopeViewControlChannel</returns>
		public ScopeViewControlChannel NewChannel() {
			// The feature check comes before the state check. Channels can only be added in CONFIG
			// state, and a parent chart with a scope is required.
			parentChart.ParentScope.ValidateFeature("Add new empty channel", new TSC.Scope2ProductLevel[] {
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.BASE,
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.ULTIMATE });
			if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG) {
				throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
			}
			ScopeViewControlChannel channel = new ScopeViewControlChannel(this);
			channels.Add(channel);
			// Unlike the other overloads, the new channel goes into enabledChannels without
			// checking Disabled.
			enabledChannels.Add(channel);
			channel.ParentAxis = this;
			// The graph is drawn only if the axis is enabled, attached, and its chart has an
			// x-axis. Otherwise the channel is only listed.
			if (style.Enabled && chartAxis != null && chartAxis.ParentChart != null && chartAxis.ParentChart.XAxes.Count > 0) {
				chartAxis.ParentChart.InsertGraph(channel.ChartChannel, chartAxis.ParentChart.XAxes[0], chartAxis);
			}
			UnsavedChanges = true;
			return channel;
		}

		/// <summary>
		/// Adds a new channel created from the given interface
		/// </summary>
		/// <returns>The added ScopeViewControlChannel</returns>
		public ScopeViewControlChannel NewChannel(TSC.IScopeChannel iChannel) {
			parentChart.ParentScope.ValidateFeature("Add new channel from interface", new TSC.Scope2ProductLevel[] {
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.BASE,
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.ULTIMATE });
			if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG) {
				throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
			}
			ScopeViewControlChannel channel = new ScopeViewControlChannel(iChannel);
			channel.ParentAxis = this;
			channels.Add(channel);
			if (!channel.Acquisition.Disabled) {
				enabledChannels.Add(channel);
			}
			if (style.Enabled && chartAxis != null && chartAxis.ParentChart != null && chartAxis.ParentChart.XAxes.Count > 0) {
				// An array axis plots against its dependent x-axis, with value, minimum and
				// maximum series.
				if (!(this is ScopeViewControlArrayAxis)) {
					chartAxis.ParentChart.InsertGraph(channel.ChartChannel, chartAxis.ParentChart.XAxes[0], chartAxis);
				} else {
					TCD.Axis xAxis = ((ScopeViewControlArrayAxis)this).DependentXAxis.ChartAxis;
					chartAxis.ParentChart.InsertGraph(channel.ChartChannel, xAxis, chartAxis);
					chartAxis.ParentChart.InsertGraph(channel.ChartChannelMin, xAxis, chartAxis);
					chartAxis.ParentChart.InsertGraph(channel.ChartChannelMax, xAxis, chartAxis);
					// Any exception from these settings is swallowed. The channel is still added,
					// keeping whatever was set before the failure.
					try {
						channel.Acquisition.UseTaskSampletime = false;
						// The sample time is raised to at least 1000000. For example, 500000
						// becomes 1000000 and 2000000 stays as it is.
						if (channel.Acquisition.SampleTime <= 1000000) {
							channel.Acquisition.SampleTime = 1000000u;
						}
						channel.Style.SeriesType = TSC.SeriesTypes.Bar;
						channel.Style.Marks = false;
						channel.Style.AutoMarks = false;
					} catch {
					}
				}
			}
			UnsavedChanges = true;
			return channel;
		}

		/// <summary>
		/// Adds a new channel created from the given interface and symbol information
		/// </summary>
		/// <returns>The added ScopeViewControlChannel</returns>
		public ScopeViewControlChannel NewChannel(TSC.IScopeChannel iChannel, TSC.SymbolAcquisitionInfo symbol) {
			parentChart.ParentScope.ValidateFeature("Add new channel from interface", new TSC.Scope2ProductLevel[] {
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.BASE,
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.ULTIMATE });
			if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG) {
				throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
			}
			ScopeViewControlChannel channel = new ScopeViewControlChannel(iChannel);
			channel.TryParseComment();
			channel.TryParseAttributes(symbol);
			channel.ParentAxis = this;
			channels.Add(channel);
			if (!channel.Acquisition.Disabled) {
				enabledChannels.Add(channel);
			}
			if (style.Enabled && chartAxis != null && chartAxis.ParentChart != null && chartAxis.ParentChart.XAxes.Count > 0) {
				// This overload plots the array series against the chart's first x-axis, while the
				// overload above uses the dependent x-axis.
				TCD.Axis xAxis = chartAxis.ParentChart.XAxes[0];
				chartAxis.ParentChart.InsertGraph(channel.ChartChannel, xAxis, chartAxis);
				if (this is ScopeViewControlArrayAxis) {
					chartAxis.ParentChart.InsertGraph(channel.ChartChannelMin, xAxis, chartAxis);
					chartAxis.ParentChart.InsertGraph(channel.ChartChannelMax, xAxis, chartAxis);
					try {
						channel.Acquisition.UseTaskSampletime = false;
						if (channel.Acquisition.SampleTime <= 1000000) {
							channel.Acquisition.SampleTime = 1000000u;
						}
						channel.Style.SeriesType = TSC.SeriesTypes.Bar;
						channel.Style.Marks = false;
						channel.Style.AutoMarks = false;
					} catch {
					}
				}
			}
			UnsavedChanges = true;
			return channel;
		}

		/// <summary>
		/// Adds a new symbol based channel with the given target settings
		/// </summary>
		/// <returns>The added ScopeViewControlChannel</returns>
		public ScopeViewControlChannel NewChannel(string name, AmsNetId TargetNetId, int TargetPort, TcAdsSymbolInfo symbol) {
			parentChart.ParentScope.ValidateFeature("Add new channel with parameter", new TSC.Scope2ProductLevel[] {
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.BASE,
				TSC.Scope2ProductLevel.PROFESSIONAL, TSC.Scope2ProductLevel.ULTIMATE });
			// Only the public entry checks the product level. NewChannelIntern checks just the
			// state.
			return NewChannelIntern(name, TargetNetId, TargetPort, symbol);
		}

		private ScopeViewControlChannel NewChannelIntern(string name, AmsNetId TargetNetId, int TargetPort, TcAdsSymbolInfo symbol) {
			if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG) {
				throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
			}
			ScopeViewControlChannel channel = new ScopeViewControlChannel();
			channel.Name = name;
			channel.Acquisition.AmsNetId = TargetNetId;
			channel.Acquisition.TargetPort = TargetPort;
			channel.Acquisition.DataType = TSC.DataTypeConverter.AdsToScope2Datatype(symbol.Datatype);
			// C# casts are unchecked by default, so out-of-range values wrap instead of throwing.
			channel.Acquisition.IndexGroup = (uint)symbol.IndexGroup;
			channel.Acquisition.IndexOffset = (uint)symbol.IndexOffset;
			channel.Acquisition.IsSymbolBased = true;
			channel.Acquisition.SymbolComment = symbol.Comment;
			channel.Acquisition.SymbolName = symbol.Name;
			channel.Acquisition.VariableSize = (uint)symbol.Size;
			channel.ParentAxis = this;
			channels.Add(channel);
			if (!channel.Acquisition.Disabled) {
				enabledChannels.Add(channel);
			}
			if (style.Enabled && chartAxis != null && chartAxis.ParentChart != null && chartAxis.ParentChart.XAxes.Count > 0) {
				chartAxis.ParentChart.InsertGraph(channel.ChartChannel, chartAxis.ParentChart.XAxes[0], chartAxis);
			}
			UnsavedChanges = true;
			return channel;
		}

		/// <summary>
		/// Moves an existing channel to this axis
		/// </summary>
		internal void NewChannel(ScopeViewControlChannel moveChannel) {
			// This has no product or state check, because an existing channel is only moved.
			channels.Add(moveChannel);
			if (!moveChannel.Acquisition.Disabled) {
				enabledChannels.Add(moveChannel);
			}
			moveChannel.ParentAxis = this;
			if (style.Enabled && chartAxis != null && chartAxis.ParentChart != null && chartAxis.ParentChart.XAxes.Count > 0) {
				if (this is ScopeViewControlXYAxis) {
					chartAxis.ParentChart.InsertGraph(moveChannel.ChartChannel, ((ScopeViewControlXYAxis)this).DependentXAxis.ChartAxis, chartAxis);
				} else if (this is ScopeViewControlArrayAxis) {
					chartAxis.ParentChart.InsertGraph(moveChannel.ChartChannel, ((ScopeViewControlArrayAxis)this).DependentXAxis.ChartAxis, chartAxis);
				} else {
					chartAxis.ParentChart.InsertGraph(moveChannel.ChartChannel, chartAxis.ParentChart.XAxes[0], chartAxis);
				}
				if (this is ScopeViewControlArrayAxis) {
					chartAxis.ParentChart.InsertGraph(moveChannel.ChartChannelMin, chartAxis.ParentChart.XAxes[0], chartAxis);
					chartAxis.ParentChart.InsertGraph(moveChannel.ChartChannelMax, chartAxis.ParentChart.XAxes[0], chartAxis);
				}
			}
			UnsavedChanges = true;
		}

		/// <summary>
		/// Deletes the given channel from the axis
		/// </summary>
		public void DeleteChannel(ScopeViewControlChannel delChannel) {
			if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG) {
				throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
			}
			// Contains guards let an unknown channel pass without error.
			if (channels.Contains(delChannel)) {
				channels.Remove(delChannel);
			}
			if (enabledChannels.Contains(delChannel)) {
				enabledChannels.Remove(delChannel);
			}
			delChannel.ParentAxis = null;
			// Unlike RemoveChannel, the chart channel is dropped.
			delChannel.ChartChannel = null;
			// The axis flag is not set directly. Flagging the markers raises it through
			// Marker_UnsavedChangesChanged when a marker's flag changes.
			foreach (ScopeViewControlMarker marker in Markers) {
				marker.UnsavedChanges = true;
			}
		}

		/// <summary>
		/// Removes the given channel from the axis without deleting it
		/// </summary>
		internal void RemoveChannel(ScopeViewControlChannel delChannel) {
			if (channels.Contains(delChannel)) {
				channels.Remove(delChannel);
			}
			if (enabledChannels.Contains(delChannel)) {
				enabledChannels.Remove(delChannel);
			}
			// ChartChannel is kept so the channel can be reattached with NewChannel(moveChannel).
			delChannel.ParentAxis = null;
			UnsavedChanges = true;
		}
		#endregion Channel management

		/// <summary>
		/// Updates the marker positions after the offset changed
		/// </summary>
		public void UpdateMarkerPositionWOffset(double oldXOffset, double offsetValue) {
			foreach (ScopeViewControlMarker marker in Markers) {
				marker.RefreshOffset(oldXOffset, offsetValue);
			}
		}

		/// <summary>
		/// Updates the marker positions after the scale factor changed
		/// </summary>
		public void UpdateMarkerPositionWScalefactor(double oldScalefactorValue, double scalefactorValue) {
			foreach (ScopeViewControlMarker marker in Markers) {
				marker.SetScalefactor(oldScalefactorValue, scalefactorValue);
			}
		}

		/// <summary>
        /// Adds a new ScopeViewControlMarker to the collection of Markers
		/// </summary>
		/// <returns>The added ScopeViewControlMarker</returns>
		public ScopeViewControlMarker NewMarker() {
			ScopeViewControlMarker marker = new ScopeViewControlMarker();
			// The flag is reset before subscribing, so creating the marker does not flag the axis.
			marker.UnsavedChanges = false;
			// This returns the channels of this axis at the time the delegate is called.
			marker.GetSuitableChannels = delegate { return new List<ScopeViewControlChannel>(Channels); };
            marker.UnsavedChangesChanged += new EventHandler(Marker_UnsavedChangesChanged);
			// The cursor runs perpendicular to the axis: a horizontal axis gets a vertical cursor.
			marker.Orientation = orientation == Orientation.Horizontal ? TSC.CursorAlignment.Vertical : TSC.CursorAlignment.Horizontal;

		    markers.Add(marker);

		    // This needs a chart axis. Unlike the other overloads, no display-range or colour
		    // handling is set up.
		    if (ChartAxis.ParentChart != null)
		        ChartAxis.ParentChart.Cursors.Add(marker.Marker.Cursor);
		    return marker;
		}

		/// <summary>
		/// Collects the channels of the axis (or of the axis this one is the x-axis of)
		/// </summary>
		private List<ScopeViewControlChannel> getSuitableChannels() {
			// This returns the channels of this axis, or of the y-axis whose dependent x-axis is
			// this one. The first match wins, and null is returned when none matches.
			foreach (ScopeViewControlYAxis axis in parentChart.Axes) {
				if (axis == this
					|| (parentChart.ChartType == TSC.scopeDisplayModes.XY && ((ScopeViewControlXYAxis)axis).DependentXAxis == this
						|| parentChart.ChartType == TSC.scopeDisplayModes.ARRAY && ((ScopeViewControlArrayAxis)axis).DependentXAxis == this)) {
					return new List<ScopeViewControlChannel>(axis.Channels);
				}
			}
			return null;
		}

		private TCD.ValueRange getDisplayRange() {
			return ChartAxis.DisplayRange;
		}

		/// <summary>
		/// Finds the array element position nearest to the given position
		/// </summary>
		private double getNearestPosition(double position) {
			// double.MaxValue means nothing has been found yet. It is returned unchanged when no
			// related axis has channels.
			double nearest = double.MaxValue;
			foreach (ScopeViewControlYAxis axis in ParentChart.Axes) {
				bool related = axis == this
					|| (ParentChart.ChartType == TSC.scopeDisplayModes.XY && ((ScopeViewControlXYAxis)axis).DependentXAxis == this
						|| ParentChart.ChartType == TSC.scopeDisplayModes.ARRAY && ((ScopeViewControlArrayAxis)axis).DependentXAxis == this);
				if (!related)
					continue;

				foreach (ScopeViewControlChannel channel in axis.Channels) {
					// For this axis the channel's y scaling applies. For a y-axis whose dependent
					// x-axis is this one, the channel's x scaling applies.
					double scale = axis == this ? channel.Style.ScaleFactor : channel.Style.XScaleFactor;
					double offset = axis == this ? channel.Style.Offset : channel.Style.XOffset;
					// This is the position of the last array element. For example, ArrayLength 5,
					// scale 0.5 and offset 2 give 4, with elements at 2, 2.5, 3, 3.5 and 4.
					double last = (channel.Acquisition.ArrayLength - 1) * scale + offset;

					if (position <= offset) {
						// before the first element
						if (nearest == double.MaxValue || nearest - position > scale + offset - position) {
							nearest = offset;
						}
					} else if (position > last) {
						// behind the last element
						if (nearest == double.MaxValue || position - nearest > position - last) {
							nearest = last;
						}
					} else {
						// This is the distance down to the element below the position. For
						// example, position 3.2 with offset 2 and scale 0.5 gives below 0.2 and
						// above 0.3, so the result is 3.0. Floating-point remainders can keep an
						// apparently exact hit from taking the early return.
						double below = (position - offset) % scale;
						// An exact hit on an element is returned at once, without looking at
						// further channels.
						if (below == 0d) {
							return position;
						}
						double above = position - below + scale - position;
						double distance = Math.Abs(position - nearest);

						// The position snaps to the closer neighbour only if that neighbour beats
						// the best match from earlier channels and lies within this channel's
						// element range.
						if (below <= above && below < distance && position - below >= offset && position - below <= last) {
							nearest = position - below;
						} else if (above < below && above < distance && position - above >= offset && position - above <= last) {
							nearest = position + above;
						}
					}
				}
			}
			return nearest;
		}

        public ScopeViewControlMarker NewMarker(TSC.IScopeMarker iMarker) {
            ScopeViewControlMarker marker = new ScopeViewControlMarker(iMarker);
            marker.UnsavedChanges = false;
            marker.GetSuitableChannels = getSuitableChannels;
            // The exact type is compared, so subclasses of these two axis types get no position
            // snapping.
            if (GetType() == typeof(ScopeViewControlArrayXAxis) || GetType() == typeof(ScopeViewControlArrayAxis))
                marker.GetNearestPosition = getNearestPosition;
            marker.GetDisplayRange = getDisplayRange;
            marker.UnsavedChangesChanged += Marker_UnsavedChangesChanged;
            

            markers.Add(marker);

            // Plum is treated as "no colour chosen". The colour table index uses the count after
            // the Add. For example, with 8 table colours the first marker gets index 1 and the
            // eighth gets index 0. This needs parentChart to be set.
            if (marker.ColorValue == Color.Plum.ToArgb())
                marker.Color = Color.FromArgb(parentChart.Style.ColorTable[markers.Count % parentChart.Style.ColorTable.Length]);
            
            if (ChartAxis != null && ChartAxis.ParentChart != null)
                ChartAxis.ParentChart.Cursors.Add(marker.Marker.Cursor);
            return marker;
        }

        public ScopeViewControlMarker NewMarker(float position) {
            ScopeViewControlMarker marker = new ScopeViewControlMarker(position,
                orientation == Orientation.Vertical ? TSC.CursorAlignment.Horizontal : TSC.CursorAlignment.Vertical);
            marker.UnsavedChanges = false;
            marker.GetSuitableChannels = getSuitableChannels;
            if (GetType() == typeof(ScopeViewControlArrayXAxis) || GetType() == typeof(ScopeViewControlArrayAxis))
                marker.GetNearestPosition = getNearestPosition;
            marker.GetDisplayRange = getDisplayRange;
            marker.UnsavedChangesChanged += Marker_UnsavedChangesChanged;

            markers.Add(marker);

            if (marker.ColorValue == Color.Plum.ToArgb())
                marker.Color = Color.FromArgb(parentChart.Style.ColorTable[markers.Count % parentChart.Style.ColorTable.Length]);

            if (ChartAxis.ParentChart != null)
                ChartAxis.ParentChart.Cursors.Add(marker.Marker.Cursor);
            return marker;
        }

        public ScopeViewControlMarker NewMarker(string name, float position) {
			ScopeViewControlMarker marker = new ScopeViewControlMarker(name, position,
				orientation == Orientation.Vertical ? TSC.CursorAlignment.Horizontal : TSC.CursorAlignment.Vertical);
            marker.UnsavedChanges = false;
            marker.GetSuitableChannels = getSuitableChannels;
            if (GetType() == typeof(ScopeViewControlArrayXAxis) || GetType() == typeof(ScopeViewControlArrayAxis))
                marker.GetNearestPosition = getNearestPosition;
            marker.GetDisplayRange = getDisplayRange;
            marker.UnsavedChangesChanged += Marker_UnsavedChangesChanged;

            markers.Add(marker);

            if (marker.ColorValue == Color.Plum.ToArgb())
                marker.Color = Color.FromArgb(parentChart.Style.ColorTable[markers.Count % parentChart.Style.ColorTable.Length]);

            if (ChartAxis.ParentChart != null)
                ChartAxis.ParentChart.Cursors.Add(marker.Marker.Cursor);
            return marker;
        }

		internal ScopeViewControlMarker AddMarker(ScopeViewControlMarker moveMarker) {			           
			// The moved marker keeps its own unsaved flag and colour unless the colour is still
			// Plum.
			moveMarker.UnsavedChangesChanged += Marker_UnsavedChangesChanged;
			// update the delegate to fetch the valid channels
			moveMarker.GetSuitableChannels = getSuitableChannels;
			if (GetType() == typeof(ScopeViewControlArrayXAxis) || GetType() == typeof(ScopeViewControlArrayAxis))
				moveMarker.GetNearestPosition = getNearestPosition;
			moveMarker.GetDisplayRange = getDisplayRange;

		    markers.Add(moveMarker);

			if (moveMarker.ColorValue == Color.Plum.ToArgb())
				moveMarker.Color = Color.FromArgb(parentChart.Style.ColorTable[markers.Count % parentChart.Style.ColorTable.Length]);

		    if (ChartAxis.ParentChart != null)
		        ChartAxis.ParentChart.Cursors.Add(moveMarker.Marker.Cursor);
		    return moveMarker;
		}

        /// <summary>
        /// Removes the given marker from the axis
        /// </summary>
        /// <param name="marker">marker to remove</param>
		public void RemoveMarker(ScopeViewControlMarker marker) {			
            
			// Unsubscribing first stops the removed marker from flagging this axis afterwards.
			marker.UnsavedChangesChanged -= Marker_UnsavedChangesChanged;
            
            // Raises Remove, which takes the marker off the chart axis. The marker is not
            // disposed, so it can be passed to AddMarker.
            markers.Remove(marker);
            
            UnsavedChanges = true;

		    if (ChartAxis.ParentChart != null)
		        ChartAxis.ParentChart.Cursors.Remove(marker.Marker.Cursor);

			// The header space is cleared only when no axis of the chart has markers and no
			// trigger groups exist.
			if (markers.Count == 0) {
				if (parentChart == null || parentChart.ParentScope == null)
					return;
				foreach (ScopeViewControlYAxis axis in parentChart.Axes) {
					if (axis.markers.Count > 0)
						return;
				}
				if (parentChart.ParentScope.TriggerModule.TriggerGroups.Count > 0)
					return;
				// neither markers nor triggers are left: no header space needed
				foreach (ScopeViewControlYAxis axis in parentChart.Axes) {
					axis.charting.MarkerXHeaderPlaceholder = 0;
				}
			}
		}
	    #endregion Marker

		#region function YZoom()
        /// <summary>
        /// A function for zooming in y-axis.<br/>
        /// not implemented right now
        /// </summary>
        /// <param name="ystart">this parameter is not used in this function</param>
        /// <param name="yend">this parameter is not used in this function</param>
		/// <returns>false</returns>
		internal bool YZoom(float ystart, float yend) {
		    return false;
		}
		#endregion function YZoom()

		#region function UndoYChange()
		/// <summary>
		/// not implemented right now
		/// </summary>
		internal void UndoYChange() {			
		}
        #endregion function UndoYChange()

		#region function PanY()
		/// <summary>
		/// not implemented right now
		/// </summary>
		internal void PanY(float pany) {			
		}
        #endregion function PanY()

		#region function ClearYZoom()
		/// <summary>
		/// not implemented right now
		/// </summary>
		internal void ClearYZoom() {			
		}
        #endregion function ClearYZoom()

        protected virtual void channels_ContentChanged(object sender, Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e) {
            foreach (ScopeViewControlChannel added in e.Added) {
                added.Acquisition.DisabledChanged += new System.EventHandler(channel_DisabledChanged);
            }
            foreach (ScopeViewControlChannel removed in e.Removed) {
                // Removing a new delegate instance works because delegate equality compares target
                // and method.
                removed.Acquisition.DisabledChanged -= new System.EventHandler(channel_DisabledChanged);
            }
        }
        protected virtual void channel_DisabledChanged(object sender, EventArgs e) {
            ScopeViewControlChannel channel = ((Acquisition)sender).ParentChannel;

            // Changes from an acquisition without a parent channel are ignored. The Contains
            // checks keep the list free of duplicates.
            if(channel != null){
                if (channel.Acquisition.Disabled){
                    // remove the channel if it is disabled
                    if (enabledChannels.Contains(channel)) {
                        enabledChannels.Remove(channel);
                    }
                } else {
                    // add the channel if it is not disabled
                    if (!enabledChannels.Contains(channel)) {
                        enabledChannels.Add(channel);
                    }
                }
            }
        }

		private void chartAxisParentChart_EnabledChanged(object sender, EventArgs e) {
			style.Enabled = chartAxis.ParentChart.Enabled;
			if (parentChart.Style.StackedYAxes) {
				// only the lowest enabled chart shows its x-axis
				bool enabledBelow = false;
				// The axes are walked from last to first. For example, with axes 0 to 2 and axis 2
				// disabled, axes 2 and 1 show their x-axis and axis 0 hides it.
				for (int i = parentChart.Axes.Count - 1; i >= 0; i--) {
					parentChart.Axes[i].chartAxis.ParentChart.XAxes[0].Visible = !enabledBelow;
					if (parentChart.Axes[i].style.Enabled) {
						enabledBelow = true;
					}
				}
			}
		}
		#endregion


		#region IScopeYAxis Members
		/// <summary>
		/// Returns a new list, so changing it does not change the axis.
		/// </summary>
		List<TSC.IScopeChannel> TSC.IScopeYAxis.Channels {
			get {
				var ichannels = new List<TSC.IScopeChannel>();
				foreach (ScopeViewControlChannel channel in channels) {
					ichannels.Add(channel);
				}
				return ichannels;
			}
			set {
				if (channels == null) {
					channels = new Tools.EventList<ScopeViewControlChannel>();
					channels.ContentChanged += new EventHandler<Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(channels_ContentChanged);
				}
				else {
					// Old channels are dropped without graph or ParentAxis handling, and the new
					// wrappers do not set UnsavedChanges.
					channels.Clear();
				}
				if (enabledChannels == null) {
					enabledChannels = new Tools.EventList<ScopeViewControlChannel>();
				}
				else {
					enabledChannels.Clear();
				}

			    foreach (TSC.IScopeChannel iChannel in value) {
			        var channel = new ScopeViewControlChannel(iChannel);
			        channels.Add(channel);
			        if (!channel.Acquisition.Disabled) {
			            enabledChannels.Add(channel);
			        }
			    }
			}
		}

		List<TSC.IScopeMarker> TSC.IScopeYAxis.Markers {
			get
			{
				var imarkers = new List<TSC.IScopeMarker>();
				foreach (var marker in markers)
					imarkers.Add(marker);
                return imarkers;
			}
			set
			{
				if (markers == null)
				{
					markers = new ObservableCollection<ScopeViewControlMarker>();
					markers.CollectionChanged += Markers_CollectionChanged;
				}
				else
				{
					// Existing markers are removed one by one, which also takes them off the chart
					// axis, and then disposed.
					ClearAllMarkers();
				}

			    foreach (TSC.IScopeMarker marker in value) {
			        NewMarker(marker);
			    }
			}
		}

		TSC.IMarkerControlStyle TSC.IScopeYAxis.MarkerControlStyle {
			get { return MarkerControlStyle; }
			set {
				// The axis keeps its own copy. The new reference always differs, so
				// OnMarkerControlStyleChanged always runs.
				MarkerControlStyle = new MarkerControlStyle(value);
			}
		}

		string TSC.IScopeYAxis.Name {
			get { return name; }
			set { Name = value; }
		}

		TSC.IScopeYAxisStyle TSC.IScopeYAxis.Style {
			get { return style; }
			// This always raises StyleChanged. The copy's ParentAxis is set only in
			// OnParentChartChanged.
			set { Style = new YAxisStyle(value); }
		}
		#endregion

        #region Overrides
		public override string ToString() {
			return Name;
		}
		#endregion

		private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The sender passed on is the marker collection, not the axis. The event is raised
			// even while the axis has no chart.
			if (MarkerListChanged != null)
				MarkerListChanged(sender, e);
			// While detached, the chart-side marker list is not updated. OnParentChartChanged adds
			// all markers once a parent is set. Only Add and Remove are mirrored, and this class
			// changes markers only through Add, Remove and RemoveAt.
			if (chartAxis == null) return;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (ScopeViewControlMarker item in e.NewItems)
					{
						chartAxis.AddAxesMarker(item.Marker);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (ScopeViewControlMarker item in e.OldItems)
					{
						chartAxis.RemoveAxesMarker(item.Marker);
					}
					break;
			}
		}
		private void Marker_UnsavedChangesChanged(object sender, EventArgs e) {
			// Only a marker turning dirty raises the axis flag. A marker being cleared never
			// clears the axis.
			if (!UnsavedChanges && ((ScopeViewControlMarker)sender).UnsavedChanges) {
				UnsavedChanges = true;
			}
		}
		private void MarkerControlStyle_UnsavedChangesChanged(object sender, EventArgs e) {
			if (!UnsavedChanges && ((MarkerControlStyle)sender).UnsavedChanges) {
				UnsavedChanges = true;
			}
		}

	    /// <summary>
	    /// This needs an attached chart axis. With autoscale off, the range comes from the style's
	    /// AxisMin and AxisMax.
	    /// </summary>
	    public virtual void SetDefaultScaling() {
            if (Style.AutoScale) {
                ChartAxis.Autoscale = true;
            } else {
                ChartAxis.Autoscale = false;
                ChartAxis.ManualRange = new TCD.ValueRange(Style.AxisMin, Style.AxisMax);
            }
        }

	    /// <summary>
	    /// Markers are removed one at a time from the front rather than with Clear(). Each removal
	    /// then raises a Remove event, which Markers_CollectionChanged mirrors into the chart axis.
	    /// A Clear() would raise Reset, which that handler ignores. Each marker is disposed only
	    /// after it has left the list.
	    /// </summary>
	    private void ClearAllMarkers() {
			while (markers.Count > 0)
			{
				var marker = markers[0];
				markers.RemoveAt(0);
				marker.Dispose();
			}
	    }

		#region Implementation of ILayoutEvents

		[XmlIgnore]
		public ILayoutEvents Settings
		{
			get { return Style; }
		}

		[XmlIgnore]
		public string Title {
			get { return Name; }
			// This is an alias for Name, and TitleChanged is raised from OnNameChanged.
			set { Name = value; }
		}

		[XmlIgnore]
		public int Level {
			get { return level; }
		}
		#region Title
        [field: NonSerialized]
        public event EventHandler TitleChanged;
        #endregion Title
		#region SortPriority
		public int SortPriority {
			get { return sortPriority; }
			set {
				if (sortPriority != value) {
					sortPriority = value;
					OnSortPriorityChanged();
				}
			} // SortPriority
		}
		#endregion SortPriority

		#region Selected
		[field: NonSerialized]
		public event System.EventHandler SortPriorityChanged;
		/// <summary>
		/// raises the SortPriorityChanged event
		/// </summary>
		protected internal virtual void OnSortPriorityChanged() {
			UnsavedChanges = true;
			if (SortPriorityChanged != null) {
				SortPriorityChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when axis is selected in GUI
		/// </summary>
		[field: NonSerialized]
		public event System.EventHandler Selected;
		
		/// <summary>
		/// raises the Selected event
		/// </summary>
		internal virtual void RaiseSelected()
		{
            if (Selected != null) {
                Selected(this, EventArgs.Empty);
            }
		}
		#endregion Selected
		#endregion
	}
}
