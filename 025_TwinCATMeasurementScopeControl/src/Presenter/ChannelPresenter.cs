/*
 * Builds and maintains the chart graphs for one measurement channel. It keeps two lists: graph
 * presenters (a main channel graph plus one per channel layer) and acquisition interpreter
 * presenters. When the channel is set, the main and layer presenters are created and wired to
 * handlers here, which answer tooltip, time and min/max requests and forward add/remove graph
 * notifications. ResetGraphs removes and recreates the graph objects, picking the graph type from
 * the number of contained acquisitions and their data types, then refreshes data and rescales
 * through the acquisition presenters. Display width and resolution drive the automatic mark
 * decision, and changes to the channel's members trigger matching presenter additions, removals or
 * graph rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Charting.ChartingBase;
using ChartLibAdapter = TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Presentation Model of Channel
    /// </summary>
    internal abstract class ChannelPresenter : ChannelPresenterBase
    {
        #region Properties

        /// <summary>
        /// Cache behind DynamicStyleConverter; stays null until that property is first read.
        /// </summary>
        private Converter<object, double> _DynamicStyleConverter = null;
        /// <summary>
        /// One entry per interpreter added through AcquisitionInterpreterAdded; every entry is
        /// asked to set scales whenever a graph is added or the graphs are reset.
        /// </summary>
        protected List<AcquisitionInterpreterPresenter> AcquisitionPresenter = new List<AcquisitionInterpreterPresenter>();
        /// <summary>
        /// Holds the main ChannelGraphPresenter and any LayerGraphPresenters; each entry carries
        /// the handlers attached in AddGraphPresenter, which RemoveGraphPresenter detaches again.
        /// </summary>
        protected List<GraphPresenter> _GraphPresenter = new List<GraphPresenter>();
        /// <summary>
        /// Used in the same units as the file-time start time it is subtracted from in
        /// generateMinMaxToolTipText.
        /// </summary>
        private long _DisplayWidth = 100 * 1000 * 1000;
        /// <summary>
        /// Built once and reused; converts any IConvertible value to double with the default (null)
        /// format provider, and a value that is not IConvertible throws InvalidCastException.
        /// </summary>
        private Converter<object, double> DynamicStyleConverter
        {
            get
            {
                if (_DynamicStyleConverter == null)
                {
                    _DynamicStyleConverter = new Converter<object, double>((v) =>
                    {
                        return ((IConvertible)v).ToDouble(null);
                    });
                }
                return _DynamicStyleConverter;
            }
        }
        /// <summary>
        /// Kept above zero because the Resolution setter ignores zero and negative values.
        /// </summary>
        private long _Resolution = 140;

        #region Minimum/Maximum
        /// <summary>
        /// Parallel index/value arrays for the min and max curves, paired element by element in
        /// CreateMinMaxGraph; they are not filled in this class, and while either is null the
        /// min/max graphs are created empty.
        /// </summary>
        protected long[] Min_Index = null;
        protected long[] Max_Index = null;
        protected double[] Min_Value = null;
        protected double[] Max_Value = null;
        #endregion Minimum/Maximum

        #endregion Properties
        #region Contructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Channel">
        /// Channel Model
        /// </param>
        /// <param name="DisplayWidth">
        /// Width of the display into which measurement data to be displayed will be scaled
        /// </param>
        /// <param name="Resolution">
        /// Estimated resolution of the display
        /// </param>
        internal ChannelPresenter(Channel Channel, long DisplayWidth, long Resolution)
            : base(Channel)
        {
            // Assigned through the properties so change handling runs; if the passed resolution is
            // zero or negative, the default of 140 stays.
            this.DisplayWidth = DisplayWidth;
            this.Resolution = Resolution;
        }

        #endregion Constructor
        #region Event (Model/Presenter)
        /// <summary>
        /// Exposes the channel as the generic model member.
        /// </summary>
        protected override MeasurementMemberBase Model
        {
            get { return this.Channel; }
        }

        /// <summary>
        /// Yields the presenters one by one so callers cannot change the list; adding or removing
        /// presenters during the enumeration makes the List enumerator throw.
        /// </summary>
        internal IEnumerable<GraphPresenter> GraphPresenters
        {
            get
            {
                foreach (var p in this._GraphPresenter)
                {
                    yield return p;
                }
            }
        }

        /// <summary>
        /// Raised by generateMinMaxToolTipText to ask a subscriber for the current start time; with
        /// no subscriber the args keep their default StartTime.
        /// </summary>
        internal event EventHandler<GetStartTimeArgs> GetStartTime;
        internal long DisplayWidth
        {
            get
            {
                return _DisplayWidth;
            }
            set
            {
                // Only a real change triggers the width hook, so setting the same value again does
                // no mark recalculation.
                if (_DisplayWidth != value)
                {
                    _DisplayWidth = value;
                    OnDisplayWidthChanged();
                }
            }
        }
        /// <summary>
        /// The number of samples visible in the display depends on the width, so auto marks are
        /// recomputed for every graph presenter.
        /// </summary>
        protected virtual void OnDisplayWidthChanged()
        {
            UpdateAutoMarks();
        }
        internal long Resolution
        {
            get
            {
                return _Resolution;
            }
            set
            {
                // Zero or negative values are ignored, so the mark threshold in UpdateAutoMarks
                // never becomes zero or negative through this setter.
                if (value > 0 && _Resolution != value)
                {
                    _Resolution = value;
                    UpdateAutoMarks();
                }
            }
        }

        /// <summary>
        /// First ChannelGraphPresenter in the list, or null before OnChannelChanged has added one.
        /// </summary>
        protected ChannelGraphPresenter MainChannelGraph => _GraphPresenter.OfType<ChannelGraphPresenter>().FirstOrDefault();
        private DynamicStyleContainer _DynStyle;
        /// <summary>
        /// Assigning the same container does nothing; otherwise the before-hook runs only when an
        /// old container exists, and the after-hook runs even when the new value is null.
        /// </summary>
        private DynamicStyleContainer DynStyle
        {
            get { return _DynStyle; }
            set
            {
                if (_DynStyle != value)
                {
                    if (_DynStyle != null)
                    {
                        OnBeforeDynStyleChanged();
                    }
                    _DynStyle = value;
                    OnDynStyleChanged();
                }
            }
        }
        /// <summary>
        /// Empty hooks for derived classes, called around a change of the dynamic style container.
        /// </summary>
        protected virtual void OnBeforeDynStyleChanged()
        {
        }
        protected virtual void OnDynStyleChanged()
        {
        }
        #endregion Event (Model/Presenter)
        #region Methods
        /// <summary>
        /// Called from OnChannelChanged before any layer presenters are added, so the main
        /// presenter is normally the first ChannelGraphPresenter in the list.
        /// </summary>
        internal virtual void AddMainGraphPresenter()
        {
            ChannelGraphPresenter graphPresenter = new ChannelGraphPresenter(Channel);

            AddGraphPresenter(graphPresenter);
        }
        /// <summary>
        /// Wraps one channel layer in its own graph presenter and wires it like the main one.
        /// </summary>
        internal virtual void AddLayerPresenter(ChannelLayer channelLayer)
        {
            LayerGraphPresenter layerPresenter = new LayerGraphPresenter(channelLayer);

            AddGraphPresenter(layerPresenter);
        }
        /// <summary>
        /// Detaches the same twelve handlers AddGraphPresenter attaches, drops the presenter from
        /// the list and removes its graphs; it does not dispose the presenter, so the callers here
        /// dispose it first.
        /// </summary>
        internal virtual void RemoveGraphPresenter(GraphPresenter graphPresenter)
        {
            #region Detach Event
            graphPresenter.AddGraph -= GraphPresenter_AddGraph;
            graphPresenter.RemoveGraph -= GraphPresenter_RemoveGraph;
            graphPresenter.Member_Clicked -= GraphPresenter_Member_Clicked;
            graphPresenter.CreateMinGraph -= GraphPresenter_CreateMinGraph;
            graphPresenter.CreateMaxGraph -= GraphPresenter_CreateMaxGraph;
            graphPresenter.RefreshAutoMarks -= GraphPresenter_RefreshAutoMarks;
            graphPresenter.RefreshStyle -= GraphPresenter_RefreshStyle;
            graphPresenter.GetAdditionalGraphInfo -= GraphPresenter_GetAdditionalGraphInfo;
            graphPresenter.GetAdditionalMinGraphInfo -= GraphPresenter_GetAdditionalMinGraphInfo;
            graphPresenter.GetAdditionalMaxGraphInfo -= GraphPresenter_GetAdditionalMaxGraphInfo;
            graphPresenter.GetChannelTime -= GraphPresenter_GetChannelTime;
            graphPresenter.NewData -= GraphPresenter_NewData;
            #endregion

            this._GraphPresenter.Remove(graphPresenter);

            this.RemoveGraphs(graphPresenter);
        }
        /// <summary>
        /// Attaches the handlers, adds the presenter to the list, then resets graphs for this one
        /// presenter only, which creates its graph object when the channel is enabled.
        /// </summary>
        internal virtual void AddGraphPresenter(GraphPresenter graphPresenter)
        {
            #region Attach Event
            graphPresenter.AddGraph += GraphPresenter_AddGraph;
            graphPresenter.RemoveGraph += GraphPresenter_RemoveGraph;
            graphPresenter.Member_Clicked += GraphPresenter_Member_Clicked;
            graphPresenter.CreateMinGraph += GraphPresenter_CreateMinGraph;
            graphPresenter.CreateMaxGraph += GraphPresenter_CreateMaxGraph;
            graphPresenter.RefreshStyle += GraphPresenter_RefreshStyle;
            graphPresenter.RefreshAutoMarks += GraphPresenter_RefreshAutoMarks;
            graphPresenter.GetAdditionalGraphInfo += GraphPresenter_GetAdditionalGraphInfo;
            graphPresenter.GetAdditionalMinGraphInfo += GraphPresenter_GetAdditionalMinGraphInfo;
            graphPresenter.GetAdditionalMaxGraphInfo += GraphPresenter_GetAdditionalMaxGraphInfo;
            graphPresenter.GetChannelTime += GraphPresenter_GetChannelTime;
            graphPresenter.NewData += GraphPresenter_NewData;
            #endregion

            this._GraphPresenter.Add(graphPresenter);

            this.ResetGraphs(graphPresenter);
        }
        /// <summary>
        /// Any member click is forwarded as a synthetic right-button click with zero clicks,
        /// coordinates and wheel delta.
        /// </summary>
        void GraphPresenter_Member_Clicked(object sender, MeasurementMemberBase e)
        {
            ChartElement_Clicked(sender, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 0, 0, 0, 0));
        }
        /// <summary>
        /// Events whose sender is not a GraphPresenter are ignored; the same pattern is used by the
        /// min/max creation handlers below.
        /// </summary>
        void GraphPresenter_RefreshAutoMarks(object sender, EventArgs e)
        {
            var graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                UpdateAutoMarks(graphPresenter);
            }
        }
        void GraphPresenter_CreateMaxGraph(object sender, EventArgs e)
        {
            var graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                CreateMaxGraph(graphPresenter);
            }
        }
        void GraphPresenter_CreateMinGraph(object sender, EventArgs e)
        {
            var graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                CreateMinGraph(graphPresenter);
            }
        }
        protected virtual void GraphPresenter_RefreshStyle(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Min and max tooltips differ only in the header suffix; the body comes from
        /// generateMinMaxToolTipText.
        /// </summary>
        private void GraphPresenter_GetAdditionalMaxGraphInfo(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = string.Format("{0} (max)", Channel.Name);

            generateMinMaxToolTipText(e);
        }
        private void GraphPresenter_GetAdditionalMinGraphInfo(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = string.Format("{0} (min)", Channel.Name);

            generateMinMaxToolTipText(e);
        }
        /// <summary>
        /// The sample's channel time is read as a file time; when GetTimeForToolTip returns null
        /// (its default here) the text holds only the absolute T line, otherwise a relative t line
        /// comes first.
        /// </summary>
        protected virtual void GraphPresenter_GetAdditionalGraphInfo(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = Channel.Name;

            SetXYValue(e);

            long channelTime = this.Channel.GetChannelTime(e.PosIdx);
            System.DateTime time = System.DateTime.FromFileTime(channelTime);
            string relativeTime = GetTimeForToolTip(channelTime);
            if (relativeTime == null)
            {
                e.AdditionalInfoString = $"T: {TwinCAT.Scope2.Tools.TimeNDateConversions.DateToDMYHMSF(time)}";
            }
            else
            {
                e.AdditionalInfoString = $"t: {relativeTime} (Time) {Environment.NewLine}T: {TwinCAT.Scope2.Tools.TimeNDateConversions.DateToDMYHMSF(time)}";
            }
        }
        /// <summary>
        /// Lets a graph presenter turn a position index into a channel time without knowing the
        /// channel.
        /// </summary>
        private void GraphPresenter_GetChannelTime(object sender, GetChannelTimeArgs e)
        {
            e.ChannelTime = this.Channel.GetChannelTime(e.PosIdx);
        }
        protected virtual void GraphPresenter_RemoveGraph(object sender, IGraph e)
        {
            this.RaiseRemoveGraph(e);
        }
        /// <summary>
        /// A new graph takes its scale from every acquisition presenter before it is forwarded; a
        /// null graph skips scaling but is still forwarded.
        /// </summary>
        protected virtual void GraphPresenter_AddGraph(object sender, IGraph e)
        {
            if (e != null)
            {
                foreach (var apre in this.AcquisitionPresenter)
                {
                    apre.SetScale(e);
                }
            }
            this.RaiseAddGraph(e);
        }
        protected void raiseGetStartTime(GetStartTimeArgs args)
        {
            GetStartTime?.Invoke(this, args);
        }
        /// <summary>
        /// Recomputes marks for all presenters; used when display width or resolution changes.
        /// </summary>
        protected void UpdateAutoMarks()
        {
            foreach (var graphPresenter in _GraphPresenter)
            {
                UpdateAutoMarks(graphPresenter);
            }
        }
        /// <summary>
        /// Marks are drawn when fewer samples fit into the display width than the allowed samples
        /// per mark slot.
        /// </summary>
        protected virtual void UpdateAutoMarks(GraphPresenter graphPresenter)
        {
            // Runs only for the Auto mark state with an existing graph; for any other state, Marks
            // is left as it is.
            if (graphPresenter.SStyle?.MarkState == MarkConfiguration.Auto && graphPresenter.Graph != null)
            {
                // Example: Resolution 140 and MarkSize 4 give 140 / 5 = 28 allowed values.
                double maxValuesPerPixel = (double)Resolution / (graphPresenter.SStyle.MarkSize + 1);
                long sampleTime = 10 * 1000;

                // Only the first contained acquisition decides the sample time; with none, the
                // default of 10,000 is kept.
                var acquisition = this.Channel.ContainedAcquisitions.FirstOrDefault();
                if (acquisition != null)
                {
                    if (acquisition.IsArray == false || acquisition.ForceOversampling == true)
                    {
                        // DisplayWidth (100ms) / SampleTime Acquisition (1ms) == 100 values possible
                        sampleTime = acquisition.SampleTime;
                    }
                    else
                    {
                        // Oversampling / PlcSampling == 1
                        sampleTime = DisplayWidth / acquisition.ArrayLength;
                    }
                }

                // Example: width 100,000,000 and sample time 10,000 give 10,000 visible values,
                // above 28, so marks go off; an array acquisition of length 10 without forced
                // oversampling gives a sample time of 10,000,000, so 10 visible values, and marks
                // go on.
                double newestelementsvisible = (double)DisplayWidth / sampleTime;     //number of elements

                graphPresenter.Graph.Marks = newestelementsvisible < maxValuesPerPixel;
            }
        }
        /// <summary>
        /// Converts the dynamic style's line states for a frame into the charting library type by
        /// casting each state; returns null when the channel has no dynamic style container.
        /// </summary>
        protected ChartLibAdapter.LinestateIndexPair[] ConverterValuesToLineStateIndexPair(DisplayFrameEventArgs.ChannelFrame Frame)
        {
            if (DynStyle == null)
            {
                return null;
            }

            var lineStateIndexPairs = DynStyle.ValuesToLineStateIndexPair(Frame);
            var lineStateIndexPairsArgs = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[lineStateIndexPairs.Count];

            for (int i = 0; i < lineStateIndexPairs.Count; i++)
            {
                lineStateIndexPairsArgs[i] = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair(lineStateIndexPairs[i].Index, lineStateIndexPairs[i].LineState.Select(x => (TwinCAT.Scope2.Charting.ChartingBase.Linestate)x).ToArray());
            }
            return lineStateIndexPairsArgs;
        }
        /// <summary>
        /// Same conversion as the frame overload, fed by a plain list of values.
        /// </summary>
        protected ChartLibAdapter.LinestateIndexPair[] ConverterValuesToLineStateIndexPair(List<object> values)
        {
            if (DynStyle == null)
            {
                return null;
            }

            var lineStateIndexPairs = DynStyle.ValuesToLineStateIndexPair(values);
            var lineStateIndexPairsArgs = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[lineStateIndexPairs.Count];

            for (int i = 0; i < lineStateIndexPairs.Count; i++)
            {
                lineStateIndexPairsArgs[i] = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair(lineStateIndexPairs[i].Index, lineStateIndexPairs[i].LineState.Select(x => (TwinCAT.Scope2.Charting.ChartingBase.Linestate)x).ToArray());
            }
            return lineStateIndexPairsArgs;
        }
        /// <summary>
        /// Shows the axis value unrounded, with the interpreter's resulting unit as extra text, or
        /// an empty string when there is no unit.
        /// </summary>
        protected virtual void SetInformation(AcquisitionInterpreter interpreter, AdditionalDimensionInfo info)
        {
            info.Allow = true;
            info.Round = false;
            info.AdditionalInfo = interpreter.ResultingUnit?.ToString() ?? "";
        }
        /// <summary>
        /// Both axes are disabled first, so an axis without a matching interpreter stays hidden;
        /// the Y interpreter is looked up before the X one.
        /// </summary>
        protected virtual void SetXYValue(GetAdditionalInformationArgs e)
        {
            e.XInfo.Allow = false;
            e.YInfo.Allow = false;

            AcquisitionInterpreter yAxis;
            if (this.Channel.Find(x => x.Usage == DataUsage.Y, out yAxis))
            {
                this.SetInformation(yAxis, e.YInfo);
            }

            AcquisitionInterpreter xAxis;
            if (this.Channel.Find(x => x.Usage == DataUsage.X, out xAxis))
            {
                this.SetInformation(xAxis, e.XInfo);
            }
        }
        /// <summary>
        /// Same tooltip content as GraphPresenter_GetAdditionalGraphInfo, but the absolute time
        /// uses the fixed pattern "HH:mm:ss.fff dd.MM.yyyy".
        /// </summary>
        protected virtual void Graph_GetAdditionalInformation(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = Channel.Name;

            SetXYValue(e);

            long channelTime = this.Channel.GetChannelTime(e.PosIdx);
            System.DateTime time = System.DateTime.FromFileTime(channelTime);
            string relativeTime = GetTimeForToolTip(channelTime);
            if (relativeTime == null)
            {
                e.AdditionalInfoString = $"T: {time.ToString("HH:mm:ss.fff dd.MM.yyyy")}";
            }
            else
            {
                e.AdditionalInfoString = $"t: {relativeTime} (Time) {Environment.NewLine}T: {time.ToString("HH:mm:ss.fff dd.MM.yyyy")}";
            }
        }
        /// <summary>
        /// The tooltip covers the visible window, from the start time minus DisplayWidth (T0) to
        /// the start time itself (T1).
        /// </summary>
        private void generateMinMaxToolTipText(GetAdditionalInformationArgs e)
        {
            SetXYValue(e);

            GetStartTimeArgs recGSTA = new GetStartTimeArgs();

            this.raiseGetStartTime(recGSTA);
            // Example: a start time S gives T0 = S − 100,000,000 with the default width; the
            // combined string appends the date as " dd.MM.yyyy".
            System.DateTime time1 = System.DateTime.FromFileTime(recGSTA.StartTime - this.DisplayWidth);
            string strTime1 = TwinCAT.Scope2.Tools.TimeNDateConversions.DateToHMSFmy(time1) + time1.ToString(" dd.MM.yyyy");
            System.DateTime time2 = System.DateTime.FromFileTime(recGSTA.StartTime);
            string strTime2 = TwinCAT.Scope2.Tools.TimeNDateConversions.DateToHMSFmy(time2) + time2.ToString(" dd.MM.yyyy");

            e.AdditionalInfoString = $"T0: {strTime1}{Environment.NewLine}T1: {strTime2}";
        }
        /// <summary>
        /// Returns the time string displayed for the tooltip
        /// </summary>
        /// <param name="absoluteTime">Time expressed in filetime</param>
        /// <returns>Time as string</returns>
        protected virtual string GetTimeForToolTip(long absoluteTime)
        {
            // Null makes the tooltips show only the absolute time; derived classes return a string
            // to add a relative time line.
            return null;
        }
        /// <summary>
        /// Gets the selected range of the graph
        /// </summary>
        public Range<int> GetGraphSelectedRange()
        {
            // Only the first ChannelGraphPresenter is asked; null is returned while it or its
            // graph is missing.
            var chgp = this._GraphPresenter.OfType<ChannelGraphPresenter>().FirstOrDefault();
            if ((chgp != null && chgp.Graph != null))
            {
                return chgp.Graph.SelectedRange;
            }
            return null;
        }

        protected override void Channel_Highlight(object sender, HighlightEventArgs e)
        {
            // Highlighting goes only to the main channel graph presenter, not to layers.
            var chgp = this._GraphPresenter.OfType<ChannelGraphPresenter>().FirstOrDefault();
            if (chgp != null)
            {
                chgp.Highlight(e);
            }
        }
        /// <summary>
        /// Flattens the graphs of all presenters, in list order, including any min/max graphs each
        /// presenter returns.
        /// </summary>
        internal override IEnumerable<IGraph> GetGraphs()
        {
            foreach (var g in _GraphPresenter)
            {
                foreach (var h in g.GetGraphs())
                {
                    yield return h;
                }
            }
        }
        internal IGraph GetMainGraph(IGraph relGraph)
        {
            // Finds the presenter that owns relGraph among its graphs and returns that presenter's
            // primary Graph, or null when no presenter owns it.
            return this._GraphPresenter.FirstOrDefault(x => x.GetGraphs().Any(y => y == relGraph ))?.Graph;
        }
        internal protected override void ResetGraphs()
        {
            // A snapshot array is passed so the reset does not enumerate the live list.
            this.ResetGraphs(_GraphPresenter.ToArray());
        }
        internal protected virtual void ResetGraphs(params GraphPresenter[] updatePresenter)
        {
            // An empty array means every presenter, so calling with no arguments resets
            // everything.
            if (updatePresenter.Length == 0)
            {
                updatePresenter = _GraphPresenter.ToArray();
            }

            // Order matters: old graphs are removed before new ones are created, data is refreshed
            // into the new graphs, and only then are scales applied to them.
            RemoveGraphs(updatePresenter);
            AddGraphs(updatePresenter);

            this.RefreshGraphData(this, EventArgs.Empty);

            foreach (var apre in this.AcquisitionPresenter)
            {
                apre.SetScale();
            }
        }
        internal override void RemoveGraphs()
        {
            this.RemoveGraphs(_GraphPresenter.ToArray());
        }

        /// <summary>
        /// Removes the graph from the graph presenters
        /// </summary>
        /// <param name="updatePresenters">Graphs to remove</param>
        internal void RemoveGraphs(params GraphPresenter[] updatePresenters)
        {
            // As in ResetGraphs, an empty argument list means all presenters.
            if (updatePresenters.Length == 0)
            {
                updatePresenters = _GraphPresenter.ToArray();
            }

            foreach (var graphPresenter in updatePresenters)
            {
                graphPresenter.RemoveGraphs();
            }
        }
        internal override void AddGraphs()
        {
            this.AddGraphs(_GraphPresenter.ToArray());
        }
        internal virtual TypeCode GetXAxisType()
        {
            // Default x axis is a long value; derived classes override it to change the x type for
            // single-acquisition graphs.
            return Type.GetTypeCode(typeof(long));
        }
        /// <summary>
        /// With switchXY, the chart value goes on x and the long on y, so the type codes are passed
        /// swapped to match the generic order.
        /// </summary>
        protected virtual ChartLibAdapter.IGraph createGraph(TypeCode xType, TypeCode yType, bool switchXY)
        {
            if (switchXY == true)
            {
                return ChartLibAdapter.Graph<ChartLibAdapter.ChartValue, Int64>.GetUnconnectedInstance(yType, xType);
            }
            else
            {
                return ChartLibAdapter.Graph<Int64, ChartLibAdapter.ChartValue>.GetUnconnectedInstance(xType, yType);
            }
        }
        internal virtual void AddGraphs(params GraphPresenter[] updatePresenters)
        {
            // A disabled channel gets no graphs, so after a reset its presenters are left without
            // graph objects.
            if (Channel.Enabled == true)
            {
                TypeCode xType = TypeCode.Empty;
                TypeCode yType = TypeCode.Empty;

                int acquisitions = Channel.ContainedAcquisitions.Count();

                // Exactly one acquisition gives a value-over-x graph; exactly two give an x/y
                // graph; any other count creates no graph.
                switch (acquisitions)
                {
                    case 1:
                        xType = GetXAxisType();
                        yType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(this.Channel.ContainedAcquisitions.First().DataType));

                        var subMember = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();

                        foreach (var graphPresenter in updatePresenters)
                        {
                            // An interpreter used as X puts the data on the horizontal axis, so
                            // the swapped graph type is built; a usage other than X or Y creates
                            // no graph.
                            if (subMember.Usage == DataUsage.X)
                            {
                                addGraph(createGraph(xType, yType, true), graphPresenter);
                            }
                            else if (subMember.Usage == DataUsage.Y)
                            {
                                addGraph(createGraph(xType, yType, false), graphPresenter);
                            }
                        }
                        break;

                    case 2:
                        Scope2DataType? xscope = Channel.SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Usage == DataUsage.X && x.Acquisition != null).FirstOrDefault()?.Acquisition.DataType;
                        Scope2DataType? yscope = Channel.SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Usage == DataUsage.Y && x.Acquisition != null).FirstOrDefault()?.Acquisition.DataType;

                        // Both an X and a Y interpreter with an acquisition are needed, and
                        // neither data type may be VOID; otherwise no graph is created.
                        if (xscope != null && yscope != null)
                        {
                            if (xscope != Scope2DataType.VOID && yscope != Scope2DataType.VOID)
                            {
                                xType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(xscope.Value));
                                yType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(yscope.Value));
                                foreach (var graphPresenter in updatePresenters)
                                {
                                    addGraph(Graph<ChartValue, ChartValue>.GetUnconnectedInstance(xType, yType), graphPresenter);
                                }
                            }
                        }
                        break;
                    default: // do nothing
                        break;

                }
                // Min/max graphs are created only once a style is set.
                if (this.Style != null)
                {
                    this.CreateMinGraphs();
                    this.CreateMaxGraphs();
                }

            }
        }
        /// <summary>
        /// Override point; by default the new graph replaces the presenter's Graph.
        /// </summary>
        protected virtual void addGraph(IGraph graph, GraphPresenter graphPresenter)
        {
            graphPresenter.Graph = graph;
        }
        protected virtual void CreateMinGraphs()
        {
            // Min graphs exist only for a single-acquisition channel, and only for presenters
            // whose min/max style asks for them.
            if (Channel.Enabled == true && Channel.ContainedAcquisitions.Count() == 1)
            {
                foreach (var graphPresenter in _GraphPresenter.Where(x => x.MMStyle != null && x.MMStyle.ShowMin))
                {
                    CreateMinGraph(graphPresenter);
                }
            }
        }
        protected virtual void CreateMinGraph(GraphPresenter graphPresenter)
        {
            // Also reached from the CreateMinGraph event, which skips the acquisition count check;
            // CreateMinMaxGraph then returns null for any count other than one.
            if (Channel.Enabled == true && graphPresenter.MMStyle != null)
            {
                if (graphPresenter.MMStyle.ShowMin == true)
                {
                    graphPresenter.MinGraph = CreateMinMaxGraph(this.Min_Value, this.Min_Index);
                }
            }
        }
        protected virtual void CreateMaxGraphs()
        {
            if (Channel.Enabled == true && Channel.ContainedAcquisitions.Count() == 1)
            {

                foreach (var graphPresenter in _GraphPresenter.Where(x => x.MMStyle != null && x.MMStyle.ShowMax))
                {
                    CreateMaxGraph(graphPresenter);
                }
            }
        }
        /// <summary>
        /// Mirrors CreateMinGraph for the max curve and the Max arrays.
        /// </summary>
        protected virtual void CreateMaxGraph(GraphPresenter graphPresenter)
        {
            if (Channel.Enabled == true && graphPresenter.MMStyle != null)
            {
                if (graphPresenter.MMStyle.ShowMax == true)
                {
                    graphPresenter.MaxGraph = CreateMinMaxGraph(this.Max_Value, this.Max_Index);
                }
            }
        }
        /// <summary>
        /// Example: values [1.5, 2.0] with indices [10, 20] give the points (10, 1.5) and (20, 2.0)
        /// for Y usage, and (1.5, 10) and (2.0, 20) for X usage; a usage other than X or Y returns
        /// null.
        /// </summary>
        protected virtual IGraph CreateMinMaxGraph(double[] Values, long[] Indicees)
        {
            if (Channel.ContainedAcquisitions.Count() == 1)
            {
                var subMember = Channel.FirstOrDefault<AcquisitionInterpreter>();

                if (subMember.Usage == DataUsage.X)
                {
                    var graph = ChartLibAdapter.Graph<double, Int64>.GetUnconnectedInstance();
                    graph.ScaleManual = false;
                    if (Indicees != null && Values != null)
                    {
                        graph.AddRange(Values, Indicees, null);
                    }

                    return graph;
                }
                else if (subMember.Usage == DataUsage.Y)
                {
                    var graph = ChartLibAdapter.Graph<Int64, double>.GetUnconnectedInstance();
                    graph.ScaleManual = false;
                    if (Indicees != null && Values != null)
                    {
                        graph.AddRange(Indicees, Values, null);
                    }

                    return graph;
                }
            }
            return null;
        }
        /// <summary>
        /// Channel graph presenters drop the old style before the base class handles the change;
        /// the new style is handed to them in OnStyleChanged.
        /// </summary>
        protected override void OnBeforeStyleChanged()
        {
            foreach (var cgp in _GraphPresenter.OfType<ChannelGraphPresenter>())
            {
                cgp.Style = null;
            }

            base.OnBeforeStyleChanged();
        }
        protected override void OnStyleChanged()
        {
            foreach (var cgp in _GraphPresenter.OfType<ChannelGraphPresenter>())
            {
                cgp.Style = Style;
            }

            base.OnStyleChanged();
        }
        protected override void OnBeforeChannelChanged()
        {
            // The dynamic style belongs to the outgoing channel, so it is cleared before the
            // switch.
            DynStyle = null;

            base.OnBeforeChannelChanged();
        }

        protected override void OnChannelChanged()
        {
            // Takes the first dynamic style container, then adds the main presenter and one
            // presenter per existing layer before the base class runs.
            if (Channel != null)
            {
                DynStyle = Channel.SubMember.OfType<DynamicStyleContainer>().FirstOrDefault();

                AddMainGraphPresenter();

                foreach (var channelLayer in Channel.GetSubMember<ChannelLayer>())
                {
                    AddLayerPresenter(channelLayer);
                }
            }
            base.OnChannelChanged();
        }
        /// <summary>
        /// Passes new data from a graph presenter on through InvokeAddData; other senders are
        /// ignored.
        /// </summary>
        void GraphPresenter_NewData(object sender, AddDataEventArgs e)
        {
            var graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                this.InvokeAddData(graphPresenter, e);
            }
        }
        protected override void Channel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // An added dynamic style container replaces the current one; each added layer gets its
            // own presenter.
            foreach (var member in e.Added)
            {
                var DynamicStyleContainer = member as DynamicStyleContainer;
                if (DynamicStyleContainer != null)
                {
                    DynStyle = DynamicStyleContainer;
                }

                var channelLayer = member as ChannelLayer;
                if (channelLayer != null)
                {
                    AddLayerPresenter(channelLayer);
                }

            }

            // Removing a dynamic style clears the current container.
            if (e.Removed.Any(x => x is DynamicStyle))
            {
                DynStyle = null;
            }

            foreach (var member in e.Removed)
            {
                var cl = member as ChannelLayer;
                if (cl != null)
                {
                    // Copied to a list because RemoveGraphPresenter changes the presenter list
                    // while the matching layers are handled.
                    List<LayerGraphPresenter> layerGraphs = this._GraphPresenter.OfType<LayerGraphPresenter>().Where(x => x.ChannelLayer == cl).ToList();

                    foreach (var graphPresenter in layerGraphs)
                    {
                        graphPresenter.Dispose();
                        this.RemoveGraphPresenter(graphPresenter);
                    }
                    layerGraphs.Clear();
                }
            }

            base.Channel_MemberContentChanged(sender, e);
        }
        #endregion Methods
        #region AcquisitionInterpreterPresenter
        protected override void AcquisitionInterpreterAdded(AcquisitionInterpreter Interpreter)
        {
            // Forwards the interpreter presenter's events, lets it reset graphs and find graphs
            // here, and watches the interpreter for acquisition changes.
            var subConnectorPresenter = new AcquisitionInterpreterPresenter(Interpreter);
            subConnectorPresenter.InvokeEvent += SubConnector_InvokeEvent;
            subConnectorPresenter.ResetGraphsEvent += this.ResetGraphs;
            Interpreter.AcquisitionChanged += Interpreter_AcquisitionChanged;
            subConnectorPresenter.GetRelGraphs = GetGraphs;
            subConnectorPresenter.GetRelMainGraph = GetMainGraph;

            this.AcquisitionPresenter.Add(subConnectorPresenter);

            // Graphs are rebuilt so the new interpreter's acquisition is shown, and only then is
            // the new presenter's scale applied.
            this.ResetGraphs();

            subConnectorPresenter.SetScale();
        }
        protected override void AcquisitionInterpreterRemoved(AcquisitionInterpreter Interpreter)
        {
            // An interpreter with no presenter here is ignored.
            AcquisitionInterpreterPresenter subConnectorPresenter = AcquisitionPresenter.FirstOrDefault(x => x.Interpreter == Interpreter);
            if (subConnectorPresenter != null)
            {
                subConnectorPresenter.InvokeEvent -= SubConnector_InvokeEvent;
                subConnectorPresenter.ResetGraphsEvent -= this.ResetGraphs;
                Interpreter.AcquisitionChanged -= Interpreter_AcquisitionChanged;
                subConnectorPresenter.GetRelGraphs -= GetGraphs;
                subConnectorPresenter.GetRelMainGraph -= GetMainGraph;
                subConnectorPresenter.Dispose();

                this.AcquisitionPresenter.Remove(subConnectorPresenter);

                // After an interpreter is removed, the graphs are rebuilt for the remaining
                // acquisitions.
                this.ResetGraphs();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing == true)
                {
                    // A snapshot is iterated because RemoveGraphPresenter removes entries from the
                    // live list; the Disposed check makes later calls skip this work.
                    foreach (var graphPresenter in _GraphPresenter.ToList())
                    {
                        graphPresenter.Dispose();
                        this.RemoveGraphPresenter(graphPresenter);
                    }
                }

                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// A new acquisition can change the data type and so the graph type, so all graphs are
        /// rebuilt.
        /// </summary>
        protected virtual void Interpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            this.ResetGraphs();
        }
        #endregion
    }
}
