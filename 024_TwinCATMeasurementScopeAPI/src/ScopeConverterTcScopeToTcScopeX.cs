/*
 * Converts a scope configuration read from a .tcscope or .sv2 file into a Model.ScopeProject tree.
 * ProjectConverter copies the project settings and builds each chart through ChartConverter.
 * ChartConverter in turn builds axis groups, axes, channels, acquisitions and markers. The trigger
 * module is converted last, and its trigger sets look up channels both in the source view and in
 * the finished charts. The three static fields carry one conversion's state between these methods:
 * the source view, the project under construction and the GUIDs already handed out. Charts must
 * therefore be converted before triggers, and every helper relies on ProjectConverter having set
 * the fields first.
 */
using System.Linq;

namespace TwinCAT.Measurement.Scope.API
{
    public static class ScopeConverterTcScopeToTcScopeX
    {
        /// <summary>
        /// Source view of the conversion in progress; ConvertTriggerSet reads it to find which
        /// source channel a trigger set points at. It is not cleared when ProjectConverter
        /// finishes, so it keeps referencing the last converted view.
        /// </summary>
        private static Scope2.Communications.ScopeViewSerializable ScopeViewSerializable;
        /// <summary>
        /// Project being built; ConvertTriggerSet searches its charts, so it must already hold
        /// every converted chart when triggers are converted. Like ScopeViewSerializable, it still
        /// references the last result after ProjectConverter returns.
        /// </summary>
        private static Model.ScopeProject ScopeProject;
        /// <summary>
        /// GUIDs assigned so far in the current conversion, used by ChartConverter and
        /// ChannelConverter to keep chart and channel GUIDs unique. It exists only while
        /// ProjectConverter runs and is set back to null in its finally block, so those helpers
        /// depend on being called from inside a conversion.
        /// </summary>
        private static System.Collections.Generic.List<System.Guid> Guids;

        /// <summary>
        /// Reads a scope file and converts it, returning null instead of throwing when the
        /// extension is not one of the two accepted ones. The comparison is case-sensitive and
        /// ordinal, so "view.TCSCOPE" is rejected while "view.tcscope" passes.
        /// </summary>
        public static Model.ScopeProject ConvertTcScopeToNewBase(string tcScopePath)
        {
            if (System.IO.Path.GetExtension(tcScopePath).Equals(".tcscope") == false && System.IO.Path.GetExtension(tcScopePath).Equals(".sv2") == false)
            {
                return null;
            }
            else
            {
                // Only the extension was checked; reading and parsing errors from ReadScope are
                // not caught here and reach the caller.
                var xd = Scope2.Communications.ScopeXmlSerializer.ReadScope(tcScopePath);
                return ProjectConverter(new Scope2.Communications.ScopeViewSerializable(xd));
            }
        }

        /// <summary>
        /// Entry point for an already parsed view. It resets the GUID list, stores the view in the
        /// shared field and copies the project-wide run and auto-save settings. It then builds the
        /// children between StartInitalizing and EndInitalizing. The nested finally blocks make
        /// EndInitalizing run whenever StartInitalizing was reached, and they drop the GUID list on
        /// every exit, including exceptions from a chart or trigger conversion.
        /// </summary>
        public static Model.ScopeProject ProjectConverter(Scope2.Communications.ScopeViewSerializable scopeViewSerializable)
        {
            try
            {
                // A fresh list per call means GUIDs are deduplicated only within one project, not
                // across separate conversions.
                Guids = new System.Collections.Generic.List<System.Guid>();
                ScopeViewSerializable = scopeViewSerializable;
                var operating = scopeViewSerializable.Operating;
                var stopSave = operating.ScopeStopAutoSave;
                var autoDelete = stopSave.AutoDelete;

                // RunMode is a plain enum cast, so the source and target enums must share numeric
                // values. The nested auto-save and auto-delete settings are flattened into project
                // properties, and HandleExceptions is switched on for every converted project.
                ScopeProject = new Model.ScopeProject
                {
                    Title = scopeViewSerializable.Title,
                    ViewDetailLevel = ConvertDetailLevel(scopeViewSerializable.ViewDetailLevel),
                    StartMode = (RunMode)operating.RunMode,
                    StopMode = operating.StopMode,
                    AutoRestartRecord = operating.RestartRecord,
                    UseFileStore = operating.ServerUseFileStore,
                    RecordTime = operating.RecordTime,
                    UseAutoSave = stopSave.UseAutoSave,
                    AutoSavePath = stopSave.AutoSavePath,
                    AutoSaveFileNameMask = stopSave.FileNameMask,
                    AutoDeleteMode = autoDelete.AutoDeleteMode,
                    AutoDeleteOlderThan = autoDelete.OlderThan,
                    AutoDeleteCapacity = autoDelete.Capacity,
                    Comment = operating.Comment,
                    HandleExceptions = true
                };

                // The DataPool is added before initialization starts; the acquisition loop after
                // the trigger module later enumerates ScopeProject.DataPool.
                ScopeProject.AddMember(new Model.DataPool());
                ScopeProject.StartInitalizing();
                // Set before any chart or acquisition is added, so it is in place while the whole
                // tree is built.
                ScopeProject.AvoidAdsComPool = true;

                try
                {
                    // Charts are added in source order; their display order is fixed afterwards by
                    // SetChartSortPriority.
                    foreach (var item in scopeViewSerializable.Charts)
                    {
                        ScopeProject.AddMember(ChartConverter(item));
                    }
                    // Must run after all charts are added, since it only renumbers charts already
                    // in the project.
                    SetChartSortPriority(ScopeProject);

                    // Triggers come last because ConvertTriggerSet resolves channel references
                    // against the charts already in ScopeProject; converted earlier, no trigger
                    // set would find an interpreter.
                    ScopeProject.AddMember(ConvertTriggerModule(scopeViewSerializable.TriggerModule));
                    // AcquisitionInterpreterConverter sets SuppressRefreshSymbol to true on every
                    // acquisition it creates. Here the flag is cleared on the acquisitions found
                    // under the DataPool once the tree is complete, still inside the
                    // initialization bracket.
                    foreach (var item in ScopeProject.DataPool.SubMember.OfType<Model.Acquisition>())
                    {
                        item.SuppressRefreshSymbol = false;
                    }
                    return ScopeProject;
                }
                finally
                {
                    ScopeProject.EndInitalizing();
                }
            }
            finally
            {
                Guids = null;
            }
        }

        /// <summary>
        /// Sorts the project's charts by their copied SortPriority, breaking ties by Name, and
        /// renumbers them consecutively from 10. For example, priorities 5 (name B), 5 (name A) and
        /// 2 (name C) become C = 10, A = 11, B = 12; gaps and duplicates in the source values
        /// disappear.
        /// </summary>
        private static void SetChartSortPriority(Model.ScopeProject scopeProject)
        {
            // ToList gives a separate list to sort, so the order of SubMember itself is left as
            // is; only the SortPriority values are rewritten.
            var charts = scopeProject.SubMember.OfType<Model.Chart>().ToList();
            charts.Sort(ChartCompare);

            for (var i = 0; i < charts.Count; i++)
            {
                charts[i].SortPriority = i + 10;
            }
        }

        /// <summary>
        /// Equal priorities fall back to string.CompareTo on Name, which compares
        /// culture-sensitively.
        /// </summary>
        private static int ChartCompare(Model.Chart x, Model.Chart y)
        {
            if (x.SortPriority != y.SortPriority)
            {
                return x.SortPriority.CompareTo(y.SortPriority);
            }
            else
            {
                return x.Name.CompareTo(y.Name);
            }
        }

        /// <summary>
        /// Maps the source detail level onto the local enum member of the same name; any value
        /// outside the three known members falls back to Default instead of throwing.
        /// </summary>
        private static ScopeViewDetailLevel ConvertDetailLevel(Scope2.Communications.ScopeViewDetailLevel level)
        {
            switch (level)
            {
                case Scope2.Communications.ScopeViewDetailLevel.Default:
                    return ScopeViewDetailLevel.Default;
                case Scope2.Communications.ScopeViewDetailLevel.Extended:
                    return ScopeViewDetailLevel.Extended;
                case Scope2.Communications.ScopeViewDetailLevel.ExtendedXYOnly:
                    return ScopeViewDetailLevel.ExtendedXYOnly;
                default:
                    return ScopeViewDetailLevel.Default;
            }
        }

        /// <summary>
        /// Builds one chart by picking the chart class from the display mode, attaching style, zoom
        /// and menu style objects and copying the chart settings. It then converts XY and Y axes
        /// into axis groups and turns the source cursors into markers. XT and YTOverwrite produce a
        /// YTChart and XY produces an XYChart, each with an overview child; SingleValue produces an
        /// ArrayBarChart without one.
        /// </summary>
        private static Model.Chart ChartConverter(Scope2.Communications.ScopeChartSerializable chart)
        {
            Model.Chart neoChart = null;

            // Created up front for the two chart kinds that use it; the ArrayBarChart branch never
            // attaches it.
            var overviewChart = new Model.OverviewChart()
            {
                OverviewVisible = chart.Style.VisibleOverview,
                ForeColor = System.Drawing.Color.DarkSlateGray,
                DisplayColor = System.Drawing.Color.FromArgb(0xee, 0xee, 0xee)
            };

            switch (chart.ChartType)
            {
                case Scope2.Communications.scopeDisplayModes.XT:
                case Scope2.Communications.scopeDisplayModes.YTOverwrite:
                    neoChart = new Model.YTChart()
                    {
                        DisplayOverwriteMode = chart.Style.DisplayOverwriteMode
                    };
                    neoChart.AddMember(overviewChart);
                    break;
                case Scope2.Communications.scopeDisplayModes.XY:
                    neoChart = new Model.XYChart()
                    {
                        MaxResolution = chart.MaxResolution
                    };
                    neoChart.AddMember(overviewChart);
                    break;
                case Scope2.Communications.scopeDisplayModes.SingleValue:
                    neoChart = new Model.ArrayBarChart();
                    break;

                default:
                    break;
            }

            // The zoom and menu styles live under the chart style; all three are attached first
            // and filled from chart.Style further down.
            var chartStyle = new Model.ChartStyle();
            var chartZoomStyle = new Model.ChartZoomStyle();
            var chartMenuStyle = new Model.ChartMenuStyle();
            chartStyle.AddMember(chartZoomStyle);
            chartStyle.AddMember(chartMenuStyle);

            neoChart.AddMember(chartStyle);
            neoChart.AssignedCore = chart.AssignedCore;

            // A GUID already used in this conversion, or an empty one, is replaced by a new one.
            // The new GUID is also written back to the source chart, so every chart in the project
            // ends up with a distinct non-empty GUID.
            if (Guids.Contains(chart.GUID) || chart.GUID == System.Guid.Empty)
            {
                chart.GUID = System.Guid.NewGuid();
            }
            neoChart.Guid = chart.GUID;
            // Recording the GUID makes any later chart or channel with the same source GUID
            // receive a fresh one.
            Guids.Add(neoChart.Guid);

            neoChart.MasterChart = chart.MasterChart;
            // Resolution takes the source MaxResolution, the same value XY charts already received
            // as MaxResolution.
            neoChart.Resolution = chart.MaxResolution;
            neoChart.Name = chart.Name;
            neoChart.Title = chart.Name;
            neoChart.AutoStart = chart.Style.AutoStartOnRecord;
            // The source stores colors as packed ARGB integers, which Color.FromArgb(int) unpacks.
            neoChart.DisplayColor = System.Drawing.Color.FromArgb(chart.Style.BorderColorValue);
            neoChart.DisplayWidth = chart.Operating.DisplayWidth;
            // DisplayWidth comes from the chart's operating settings, while the default width
            // comes from the style's BaseTime.
            neoChart.DefaultDisplayWidth = chart.Style.BaseTime;
            neoChart.Comment = chart.Style.Comment;
            neoChart.SortPriority = chart.SortPriority;

            chartStyle.Comment = chart.Style.Comment;
            chartStyle.ToolTipEnabled = chart.Style.DataPointToolTip;
            chartStyle.ShowName = chart.Style.ShowName;
            chartStyle.StackedAxes = chart.Style.StackedYAxes;

            chartZoomStyle.YZoom = chart.Style.YZoom;
            chartZoomStyle.ScaleOnZoom = chart.Style.ScaleOnZoom;

            chartMenuStyle.TimeStripFontSize = chart.Style.TimeStripFontSize;
            chartMenuStyle.ToolStripFontSize = chart.Style.ToolStripFontSize;
            chartMenuStyle.VisibleTimeStrip = chart.Style.VisibleTimestrip;
            chartMenuStyle.VisibleToolStrip = chart.Style.VisibleToolstrip;
            // EnabledTimeLabels is cast numerically to TimesEnabled, so both enums must share
            // values.
            chartMenuStyle.EnabledTimeLabels = (TimesEnabled)chart.Style.EnabledTimeLabels;
            chartMenuStyle.UseLongTimeFormat = chart.Style.ExtendTimeStringFormat;
            chartMenuStyle.ButtonSize = chart.Style.ButtonSize;

            // Only YTChart and XYChart have an overview child; for an ArrayBarChart the lookup
            // returns null and the step is skipped.
            var oc = neoChart.SubMember.OfType<Model.OverviewChart>().FirstOrDefault();
            if (!(oc is null))
            {
                oc.OverviewVisible = chart.Style.VisibleOverview;
            }

            // XY axes become self-contained axis groups with their own X and Y value axes, and the
            // chart's background color is applied to each group.
            foreach (var item in chart.XYAxes)
            {
                var neoAxisGroup = AxisGroupConverter(item);
                neoAxisGroup.DisplayColor = System.Drawing.Color.FromArgb(chart.Style.BackgroundColorValue);
                neoChart.AddMember(neoAxisGroup);
            }

            // The main time axis is converted once, and the same instance is handed to every plain
            // Y axis group below.
            var neoMainXAxis = AxisConverter(chart.XAxis);

            // OfType keeps only Y axis entries. Array axes are Y axes too, so the type test splits
            // them off, and they get an index X axis instead of the shared time axis.
            foreach (var item in chart.YAxes.OfType<Scope2.Communications.ScopeYAxisSerializable>())
            {
                Model.AxisGroup neoAxisGroup;
                if (item is Scope2.Communications.ScopeArrayAxisSerializable)
                {
                    neoAxisGroup = AxisGroupConverter((Scope2.Communications.ScopeArrayAxisSerializable)item);
                }
                else
                {
                    neoAxisGroup = AxisGroupConverter(item, neoMainXAxis);
                }
                // Y and array groups receive the same background color as the XY groups above.
                neoAxisGroup.DisplayColor = System.Drawing.Color.FromArgb(chart.Style.BackgroundColorValue);
                neoChart.AddMember(neoAxisGroup);
            }

            // Collects the series styles of every channel in every axis group of this chart,
            // walking AxisGroup.Channels and then the SeriesStyle children of each channel's
            // style.
            var neoSStyles = neoChart.SubMember.OfType<Model.AxisGroup>()
                                            .SelectMany(x => x.Channels)
                                            .Select(x => x.Style)
                                            .SelectMany(x => x.SubMember.OfType<Model.SeriesStyle>());

            // ChannelConverter subscribed SStyle_FillModeValidating, which cancels every fill mode
            // validation. Removing it here, once all channels of the chart exist, limits that
            // cancellation to the time the chart is being assembled.
            foreach (var item in neoSStyles)
            {
                item.FillModeValidating -= SStyle_FillModeValidating;
            }

            //Markers
            var markerPositionCount = 11;

            // Markers get positions starting at 11 and advancing by 11, wrapping past 100 by
            // subtracting 100: 11, 22, …, 99, then 110 becomes 10, followed by 21, 32 and so on.
            // The chart-level MarkerContainer holds the vertical markers and is created if the
            // chart has none.
            var mCont = neoChart.FirstOrDefault<Model.MarkerContainer>();
            if (mCont is null)
            {
                mCont = new Model.MarkerContainer();
                neoChart.AddMember(mCont);
            }

            foreach (var item in chart.CursorModule.Cursors)
            {
                Model.Marker marker = null;

                // The source stores Orientation as a boolean: true yields a horizontal Marker,
                // false a vertical TimeMarker.
                if (item.Style.Orientation)
                {
                    marker = new Model.Marker()
                    {
                        Orientation = TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Horizontal
                    };
                }
                else
                {
                    marker = new Model.TimeMarker()
                    {
                        Orientation = TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Vertical
                    };
                }

                marker.Name = item.Style.Name;
                marker.Title = item.Style.Name;
                marker.Width = item.Style.Width;
                marker.DisplayColor = System.Drawing.Color.FromArgb(item.Style.ColorValue);
                marker.Comment = item.Style.Comment;
                // Every converted cursor gets AttachToAxis false and a position from the cycle,
                // not a position read from the source cursor.
                marker.AttachToAxis = false;
                marker.Position = markerPositionCount;
                markerPositionCount += 11;
                if (markerPositionCount > 100)
                {
                    markerPositionCount = markerPositionCount - 100;
                }

                // A horizontal marker is cloned into the MarkerContainer of each axis group of the
                // chart, creating the container when missing. The marker object itself is never
                // added, only its clones, so with no axis groups the horizontal cursor is dropped.
                // Vertical markers go once into the chart-level container.
                if (item.Style.Orientation)
                {
                    foreach (var xGroup in neoChart.SubMember.OfType<Model.AxisGroup>())
                    {
                        var localXShiftCont = xGroup.SubMember.OfType<Model.MarkerContainer>().FirstOrDefault();
                        if (localXShiftCont is null)
                        {
                            localXShiftCont = new Model.MarkerContainer();
                            xGroup.AddMember(localXShiftCont);
                        }
                        // CloneRecursive gives each group its own copy, so one source cursor
                        // becomes one marker per axis group.
                        localXShiftCont.AddMember(marker.CloneRecursive());
                    }
                }
                else
                {
                    mCont.AddMember(marker);
                }
            }

            return neoChart;
        }

        /// <summary>
        /// Builds the chart's time axis from the source X axis, copying inversion, comment, color
        /// and grid settings into its AxisStyle. The style is created when the new axis has none.
        /// </summary>
        private static Model.Axis AxisConverter(Scope2.Communications.ScopeXAxisSerializable axis)
        {
            var neoMainXAxis = new Model.TimeAxis
            {
                Inverted = axis.Invert,
                Comment = axis.Style.Comment,
            };

            var xAxisStyle = neoMainXAxis.Style;
            if (xAxisStyle is null)
            {
                xAxisStyle = new Model.AxisStyle();
                neoMainXAxis.AddMember(xAxisStyle);
            }

            xAxisStyle.DisplayColor = System.Drawing.Color.FromArgb(axis.Style.ColorValue);

            xAxisStyle.Grid = axis.Style.UseGrid;
            xAxisStyle.SubGrid = axis.Style.UseSubGrid;
            xAxisStyle.GridDivisions = axis.Style.Ticks;
            xAxisStyle.SubGridDivisions = axis.Style.SubDivisions;
            xAxisStyle.GridLineWidth = axis.Style.GridLineWidth;
            xAxisStyle.GridColor = System.Drawing.Color.FromArgb(axis.Style.GridColorValue);
            xAxisStyle.LineWidth = axis.Style.LineWidth;
            return neoMainXAxis;
        }

        /// <summary>
        /// Fills a Y axis or dependent X axis from its source and moves that axis's markers into
        /// the group's MarkerContainer, creating the container on the first axis with markers. For
        /// XY groups both axes call this with the same group, so their markers share one container.
        /// </summary>
        private static void AxisConverter(Model.AxisGroup neoAxisGroup, Model.Axis neoAxis, Scope2.Communications.ScopeYAxisSerializable axis)
        {
            if (axis.Markers.Count > 0)
            {
                var localShiftCont = neoAxisGroup.SubMember.OfType<Model.MarkerContainer>().FirstOrDefault();
                if (localShiftCont is null)
                {
                    localShiftCont = new Model.MarkerContainer();
                    neoAxisGroup.AddMember(localShiftCont);
                }

                foreach (var marker in axis.Markers)
                {
                    localShiftCont.AddMember(MarkerConverter(marker));
                }
            }

            // ManualMax and ManualMin are always copied, whatever scaling mode is chosen below.
            neoAxis.ManualMax = axis.Style.AxisMax;
            neoAxis.ManualMin = axis.Style.AxisMin;
            neoAxis.Logarithmic = axis.Style.Logarithmic;

            // With auto scaling off, the source ScaleMode is ignored and MinMax is used, so the
            // manual bounds apply. With auto scaling on, the source ScaleMode is copied unchanged.
            if (axis.Style.AutoScale == false)
            {
                neoAxis.ScalingMode = Scope2.Communications.ScaleModes.MinMax;
            }
            else
            {
                neoAxis.ScalingMode = axis.Style.ScaleMode;
            }

            neoAxis.Title = axis.Caption;
            neoAxis.Comment = axis.Style.Comment;

            var style = neoAxis.Style;
            if (style is null)
            {
                style = new Model.AxisStyle();
                neoAxis.AddMember(style);
            }
            style.DisplayColor = System.Drawing.Color.FromArgb(axis.Style.ColorValue);
            style.Grid = axis.Style.UseGrid;
            style.SubGrid = axis.Style.UseSubGrid;
            style.GridDivisions = axis.Style.Ticks;
            style.SubGridDivisions = axis.Style.SubDivisions;
            style.GridLineWidth = axis.Style.GridLineWidth;
            style.GridColor = System.Drawing.Color.FromArgb(axis.Style.GridColorValue);
            style.Precision = axis.Style.Precision;
            // The boolean ShowName is mapped to the two UseTitleFrom values True and False.
            style.ShowName = axis.Style.ShowName ? UseTitleFrom.True : UseTitleFrom.False;
            style.LineWidth = axis.Style.LineWidth;
            style.Visible = axis.Style.Visible;
        }

        /// <summary>
        /// Builds one channel with its style tree, one Y acquisition interpreter and, for XY
        /// channels, a second X interpreter. XY channels get a CapStyle and all other channels a
        /// MinMaxStyle; a TimeShiftStyle is added only when UseTimeShift is true. Callers pass
        /// (false, true) for XY groups, the defaults for array groups and (true, true) for Y groups
        /// over the time axis.
        /// </summary>
        private static Model.Channel ChannelConverter(Scope2.Communications.ScopeChannelSerializable channel, bool UseTimeShift = false, bool OverrideForceOversampling = false)
        {
            var neoChannel = new Model.Channel();

            var channelStyle = new Model.ChannelStyle();
            var seriesStyle = new Model.SeriesStyle();
            var capStyle = new Model.CapStyle();
            var minMaxStyle = new Model.MinMaxStyle();
            var timeShiftStyle = new Model.TimeShiftStyle();

            channelStyle.AddMember(seriesStyle);

            if (channel is Scope2.Communications.ScopeXYChannelSerializable)
            {
                channelStyle.AddMember(capStyle);
            }
            else
            {
                channelStyle.AddMember(minMaxStyle);
            }
            if (UseTimeShift)
            {
                channelStyle.AddMember(timeShiftStyle);
            }

            // Same uniqueness rule as for charts. Writing the new GUID back into the source
            // channel matters because ConvertTriggerSet reads the GUID from the source channel and
            // matches it against the model channel, so both must agree.
            if (Guids.Contains(channel.GUID) || channel.GUID == System.Guid.Empty)
            {
                channel.GUID = System.Guid.NewGuid();
            }
            neoChannel.Guid = channel.GUID;
            Guids.Add(neoChannel.Guid);

            neoChannel.Name = channel.Name;
            neoChannel.Comment = channel.Style.Comment;
            neoChannel.DisplayColor = System.Drawing.Color.FromArgb(channel.Style.ColorValue);
            neoChannel.SortPriority = channel.SortPriority;

            channelStyle.Visible = channel.Style.Visible;

            minMaxStyle.ShowMax = channel.Style.ShowMax;
            minMaxStyle.ShowMin = channel.Style.ShowMin;

            // Marks takes precedence over AutoMarks: both true gives On, only AutoMarks gives
            // Auto, and neither gives Off.
            if (channel.Style.Marks)
            {
                seriesStyle.MarkState = MarkConfiguration.On;
            }
            else if (channel.Style.AutoMarks)
            {
                seriesStyle.MarkState = MarkConfiguration.Auto;
            }
            else
            {
                seriesStyle.MarkState = MarkConfiguration.Off;
            }

            seriesStyle.MarkColor = System.Drawing.Color.FromArgb(channel.Style.MarkColorValue);
            seriesStyle.MarkSize = channel.Style.MarkSize;
            seriesStyle.FillColor = System.Drawing.Color.FromArgb(channel.Style.FillColorValue);
            // FillMode is cast from the source numeric value, so both enums must share numbering.
            // It is set before the validating handler is attached below.
            seriesStyle.FillMode = (GraphFillMode)channel.Style.FillMode;
            seriesStyle.LineWidth = channel.Style.LineWidth;
            seriesStyle.SeriesType = channel.Style.SeriesType;
            seriesStyle.Antialias = channel.Style.Antialias;

            capStyle.DisplayColor = System.Drawing.Color.FromArgb(channel.Style.CapColorValue);
            capStyle.CapSize = (float)channel.Style.CapSize;
            capStyle.EndCap = channel.Style.EndCap;
            capStyle.StartCap = channel.Style.StartCap;

            timeShiftStyle.TimeShift = channel.Style.TimeShift;

            // The Y interpreter carries the channel's bit mask, offset, unit and scale factor; for
            // XY channels the X interpreter below uses the X-prefixed counterparts.
            var channelInterpreter = AcquisitionInterpreterConverter(channel.Acquisition, OverrideForceOversampling);
            channelInterpreter.BitMask = channel.Style.BitMask;
            channelInterpreter.Offset = channel.Style.Offset;
            channelInterpreter.ResultingUnit = channel.Style.ResultingUnit;
            channelInterpreter.ScaleFactor = channel.Style.ScaleFactor;
            channelInterpreter.Usage = DataUsage.Y;
            neoChannel.AddMember(channelInterpreter);

            // Subscribed here and removed again in ChartConverter after all axis groups of the
            // chart are built.
            seriesStyle.FillModeValidating += SStyle_FillModeValidating;

            neoChannel.AddMember(channelStyle);

            if (channel is Scope2.Communications.ScopeXYChannelSerializable)
            {
                // The X interpreter is built from the XY channel's XAcquisition with the same
                // oversampling override as the Y interpreter.
                var channelInterpreter2 = AcquisitionInterpreterConverter(((Scope2.Communications.ScopeXYChannelSerializable)channel).XAcquisition, OverrideForceOversampling);
                channelInterpreter2.BitMask = channel.Style.XBitMask;
                channelInterpreter2.Offset = channel.Style.XOffset;
                channelInterpreter2.ResultingUnit = channel.Style.XResultingUnit;
                channelInterpreter2.ScaleFactor = channel.Style.XScaleFactor;
                channelInterpreter2.Usage = DataUsage.X;
                neoChannel.AddMember(channelInterpreter2);
            }
            return neoChannel;
        }

        /// <summary>
        /// Wraps one source acquisition in an AcquisitionInterpreter, choosing the acquisition
        /// class from the data source: ADS or ADS push for TwinCAT, database, Analytics file, MQTT
        /// stream or OPC UA. Common settings such as sample time, data type and enable state are
        /// copied afterwards, whichever class was chosen.
        /// </summary>
        private static Model.AcquisitionInterpreter AcquisitionInterpreterConverter(Scope2.Communications.ScopeChannelAcquisitionSerializable acquisition, bool OverrideForceOversampling = false)
        {
            var neoInterpreter = new Model.AcquisitionInterpreter();

            Model.Acquisition neoAcquisition = null;

            switch (acquisition.DataAccess.Source)
            {
                case Scope2.Communications.DataAccessMode.SourceType.TwinCAT:
                    if (acquisition.DataAccess.Protocoll == Scope2.Communications.DataAccessMode.ProtocollType.ADS)
                    {
                        neoAcquisition = new Model.AdsAcquisition()
                        {
                            TargetPort = acquisition.TargetPort,
                            IndexGroup = acquisition.IndexGroup,
                            IndexOffset = acquisition.IndexOffset,
                            SymbolBased = acquisition.IsSymbolBased,
                            SymbolName = acquisition.SymbolName,
                            ContextMask = acquisition.ContextMask
                        };
                    }
                    else if (acquisition.DataAccess.Protocoll == Scope2.Communications.DataAccessMode.ProtocollType.ADS_Push)
                    {
                        // For push acquisitions the source IndexGroup is reused as SourceId.
                        neoAcquisition = new Model.AdsPushAcquisition()
                        {
                            SourceId = acquisition.IndexGroup,
                            SymbolName = acquisition.SymbolName
                        };
                    }
                    break;
                case Scope2.Communications.DataAccessMode.SourceType.DataBaseServer:
                    neoAcquisition = new Model.DbAcquisition()
                    {
                        Column = acquisition.DbColumn,
                        ID = acquisition.DbId,
                        Records = new Scope2.Communications.TargetDefinitions.RecordsContainer(acquisition.DbRecords),
                        Select = acquisition.DbSelect,
                        Table = acquisition.DbTable,
                        TimeColumn = acquisition.DbTimeCol
                    };
                    break;
                case Scope2.Communications.DataAccessMode.SourceType.Analytics:
                    neoAcquisition = new Model.IotFileAcquisition()
                    {
                        Path = acquisition.IotFilePath,
                        Records = new Scope2.Communications.TargetDefinitions.RecordsContainer(acquisition.IotFileRecords),
                        SymbolName = acquisition.IotFileSymbolName,
                        TimeRangeId = acquisition.IotFileTimeRangeId,
                        ValueByteOffset = acquisition.IotFileValueByteOffset
                    };
                    break;
                case Scope2.Communications.DataAccessMode.SourceType.Stream:
                    var mqttAcquisition = new Model.MqttAcquisition()
                    {
                        CmdTopic = acquisition.MqttCmdTopic,
                        ConnectionSettings = acquisition.MqttConnectionSettings,
                        Host = acquisition.MqttHost,
                        Layout = acquisition.MqttLayout,
                        Records = new Scope2.Communications.TargetDefinitions.RecordsContainer(acquisition.MqttRecords),
                        SymbolName = acquisition.MqttSymbolName,
                        TimeRangeId = acquisition.MqttTimeRangeId
                    };
                    mqttAcquisition.Topic = acquisition.MqttTopic;
                    mqttAcquisition.ValueByteOffset = acquisition.MqttValueByteOffset;
                    neoAcquisition = mqttAcquisition;
                    break;
                case Scope2.Communications.DataAccessMode.SourceType.OpcUaServer:
                    // If either the OPC UA symbol or the address is missing, an OpcAcquisition
                    // with default settings is created instead of reading from them.
                    if (acquisition.OpcUaSymbol is null || acquisition.OpcUaAddress is null)
                    {
                        neoAcquisition = new Model.OpcAcquisition();
                    }
                    else
                    {
                        neoAcquisition = new Model.OpcAcquisition()
                        {
                            SymbolName = acquisition.OpcUaSymbol.Name,
                            SymbolPath = acquisition.OpcUaSymbol.Path,
                            BitSize = acquisition.OpcUaSymbol.BitSize,
                            BaseType = acquisition.OpcUaSymbol.BaseType,
                            NodeClass = acquisition.OpcUaSymbol.NodeClass,
                            NodeID = acquisition.OpcUaSymbol.NodeId,
                            OPCNamespaceName = acquisition.OpcUaSymbol.NamespaceName,
                            ArrayLength = acquisition.OpcUaSymbol.ArrayLength,
                            IsMatrix = acquisition.OpcUaSymbol.IsMatrix,
                            Dimensions = acquisition.OpcUaSymbol.Dimensions,
                            EndPointName = acquisition.OpcUaAddress.EndpointName,
                            IdentityType = acquisition.OpcUaAddress.IdentityType,
                            SecurityPolicyUri = acquisition.OpcUaAddress.SecurityPolicyUri,
                            ServerURL = acquisition.OpcUaAddress.ServerUrl,
                            UserName = acquisition.OpcUaAddress.UserName
                        };
                    }
                    break;
            }

            // Every new acquisition starts with symbol refresh suppressed; ProjectConverter clears
            // the flag on the DataPool's acquisitions once the whole project is built.
            neoAcquisition.SuppressRefreshSymbol = true;
            // An AmsNetId string that does not parse leaves AmsNetId at the new acquisition's
            // default, without raising an error.
            if (TwinCAT.Ads.AmsNetId.TryParse(acquisition.AmsNetIdString, out var netId))
            {
                neoAcquisition.AmsNetId = netId;
            }

            neoAcquisition.VariableSize = acquisition.VariableSize;
            // Non-array acquisitions get length 0, whatever ArrayLength the source holds.
            neoAcquisition.ArrayLength = (acquisition.IsArray ? acquisition.ArrayLength : 0);
            neoAcquisition.DataType = acquisition.DataType;
            neoAcquisition.Enabled = !acquisition.Disabled;
            neoAcquisition.FileHandle = acquisition.FileHandle;
            // The override forces oversampling only for array acquisitions, while the source flag
            // forces it in any case. For example, override true with IsArray false and the source
            // flag false gives false, while override true with IsArray true gives true.
            neoAcquisition.ForceOversampling = ((OverrideForceOversampling && acquisition.IsArray) || acquisition.ForceOversampling);
            neoAcquisition.IsHistorical = acquisition.IsHistorical;
            neoAcquisition.Oversample = acquisition.Oversample;
            neoAcquisition.SampleTime = acquisition.SampleTime;
            neoAcquisition.Comment = acquisition.SymbolComment;
            neoAcquisition.TimeOffset = acquisition.TimeOffset;
            neoAcquisition.UseLocalServer = acquisition.UseLocalServer;
            neoAcquisition.UseTaskSampleTime = acquisition.UseTaskSampletime;

            neoInterpreter.AddMember(neoAcquisition);
            return neoInterpreter;
        }

        /// <summary>
        /// Converts an XY axis into a group holding a Y ValueAxis from the axis itself, an X
        /// ValueAxis from its dependent X axis, all XY channels and an aspect ratio style. Channels
        /// are added before the axes here, unlike in the other two group converters.
        /// </summary>
        private static Model.AxisGroup AxisGroupConverter(Scope2.Communications.ScopeXYAxisSerializable axis)
        {
            var neoAxisGroup = new Model.AxisGroup()
            {
                Name = axis.Name,
                Title = axis.Name,
                Enabled = axis.Style.Enabled
            };

            var yAxis = new Model.ValueAxis()
            {
                Orientation = AxisOrientation.Y
            };
            // The XY axis is passed as its Y axis base type, so the Y axis settings and markers
            // come from the XY axis object itself.
            AxisConverter(neoAxisGroup, yAxis, (Scope2.Communications.ScopeYAxisSerializable)axis);

            var xAxis = new Model.ValueAxis()
            {
                Orientation = AxisOrientation.X
            };
            AxisConverter(neoAxisGroup, xAxis, axis.DependentXAxis);

            foreach (var item in axis.XYChannels)
            {
                // XY channels get no time shift, and oversampling is forced for their array
                // acquisitions.
                neoAxisGroup.AddMember(ChannelConverter(item, false, true));
            }

            neoAxisGroup.AddMember(yAxis);
            neoAxisGroup.AddMember(xAxis);
            neoAxisGroup.AddMember(AspectRationScalingStyleConverter(axis));

            return neoAxisGroup;
        }

        /// <summary>
        /// Keeps the aspect ratio when either axis uses SynchronizeXY, and picks X as the reference
        /// only when the dependent X axis does. For example, a Y axis on SynchronizeXY with an X
        /// axis that is not gives keep ratio with reference Y. An X axis on SynchronizeXY gives
        /// keep ratio with reference X, and neither gives no keeping with reference Y.
        /// </summary>
        private static Model.AspectRatioScalingStyle AspectRationScalingStyleConverter(Scope2.Communications.ScopeXYAxisSerializable axis)
        {
            return new Model.AspectRatioScalingStyle()
            {
                AspectRatioScaling = axis.AspectRatioScaling,
                ReferenceAxis = axis.DependentXAxis.Style.ScaleMode == Scope2.Communications.ScaleModes.SynchronizeXY ? AxisOrientation.X : AxisOrientation.Y,
                KeepAspectRatio = axis.Style.ScaleMode == Scope2.Communications.ScaleModes.SynchronizeXY || axis.DependentXAxis.Style.ScaleMode == Scope2.Communications.ScaleModes.SynchronizeXY
            };
        }

        /// <summary>
        /// Converts an array axis into a group with a Y ValueAxis and an IndexAxis taken from its
        /// dependent X axis. Its channels are added without time shift and without the oversampling
        /// override.
        /// </summary>
        private static Model.AxisGroup AxisGroupConverter(Scope2.Communications.ScopeArrayAxisSerializable axis)
        {
            var neoAxisGroup = new Model.AxisGroup()
            {
                Name = axis.Name,
                Title = axis.Name,
                Enabled = axis.Style.Enabled
            };

            var yAxis = new Model.ValueAxis();
            AxisConverter(neoAxisGroup, yAxis, (Scope2.Communications.ScopeYAxisSerializable)axis);

            var xAxis = new Model.IndexAxis();
            AxisConverter(neoAxisGroup, xAxis, axis.DependentXAxis);

            neoAxisGroup.AddMember(yAxis);
            neoAxisGroup.AddMember(xAxis);

            foreach (var item in axis.Channels)
            {
                neoAxisGroup.AddMember(ChannelConverter(item));
            }
            return neoAxisGroup;
        }

        /// <summary>
        /// Converts a plain Y axis into a group that shares the chart's main time axis and has its
        /// own Y ValueAxis. Its channels get a TimeShiftStyle and the oversampling override for
        /// array acquisitions.
        /// </summary>
        private static Model.AxisGroup AxisGroupConverter(Scope2.Communications.ScopeYAxisSerializable axis, Model.Axis xAxis)
        {
            var neoAxisGroup = new Model.AxisGroup()
            {
                Name = axis.Name,
                Title = axis.Name,
                Enabled = axis.Style.Enabled
            };

            // xAxis is the instance built once in ChartConverter and added unchanged to every such
            // group.
            neoAxisGroup.AddMember(xAxis);

            Model.Axis yAxis = new Model.ValueAxis();
            AxisConverter(neoAxisGroup, yAxis, axis);
            neoAxisGroup.AddMember(yAxis);

            foreach (var item in axis.Channels)
            {
                neoAxisGroup.AddMember(ChannelConverter(item, UseTimeShift: true, OverrideForceOversampling: true));
            }
            return neoAxisGroup;
        }

        /// <summary>
        /// Copies an axis marker one-to-one. Unlike chart and channel GUIDs, its GUID is taken as
        /// is and not checked against the shared GUID list. Orientation is a numeric cast to
        /// CursorAlignment.
        /// </summary>
        private static Model.Marker MarkerConverter(Scope2.Communications.ScopeMarkerSerializable marker)
        {
            var neoMarker = new Model.Marker()
            {
                Bandwidth = marker.Bandwidth,
                DisplayColor = System.Drawing.Color.FromArgb(marker.ColorValue),
                Locked = marker.Locked,
                Title = marker.Name,
                Name = marker.Name,
                Orientation = (TwinCAT.Measurement.ControlBaseModels.CursorAlignment)marker.Orientation,
                Position = marker.Position,
                ShowPosition = marker.ShowPosition,
                ValuePrecision = marker.ValuePrecision,
                Width = marker.Width,
                Guid = marker.GUID,
            };

            return neoMarker;
        }

        /// <summary>
        /// Converts each trigger group in source order; must be called after all charts are in
        /// ScopeProject, because trigger sets resolve their channel through it.
        /// </summary>
        private static Model.TriggerModule ConvertTriggerModule(Scope2.Communications.ScopeTriggerModuleSerializable triggerModule)
        {
            var neoTriggerModule = new Model.TriggerModule();

            foreach (var item in triggerModule.TriggerGroups)
            {
                neoTriggerModule.AddMember(ConvertTriggerGroup(item));
            }

            return neoTriggerModule;
        }

        /// <summary>
        /// Copies a trigger group's settings. The source stores chop flags, so UsePreTrigger and
        /// UsePostTrigger are their negations; for example, ChopPreTrigger true gives UsePreTrigger
        /// false.
        /// </summary>
        private static Model.TriggerGroup ConvertTriggerGroup(Scope2.Communications.ScopeTriggerGroupSerializable triggerGroup)
        {
            var neoTriggerGroup = new Model.TriggerGroup()
            {
                AutoDeleteMode = triggerGroup.AutoDelete.AutoDeleteMode,
                AutoDeleteCapacity = triggerGroup.AutoDelete.Capacity,
                AutoDeleteOlderThan = triggerGroup.AutoDelete.OlderThan,
                Category = triggerGroup.Category,
                CategoryContentValue = triggerGroup.CategoryContentValue,
                UsePostTrigger = !triggerGroup.ChopPostTrigger,
                UsePreTrigger = !triggerGroup.ChopPreTrigger,
                ClearChart = triggerGroup.ClearChartWithTrigger,
                Comment = triggerGroup.Comment,
                Enabled = triggerGroup.Enabled,
                PosttriggerTime = triggerGroup.PosttriggerTime,
                PretriggerTime = triggerGroup.PretriggerTime,
                ReleaseInfoCapacity = triggerGroup.ReleaseInfoCapacity,
                RestartRecord = triggerGroup.RestartRecord,
                SubSaveLength = triggerGroup.SubSaveLength,
                SubSavePath = triggerGroup.SubSavePath,
                Title = triggerGroup.Title,
                TriggerAction = triggerGroup.TriggerAction,
                TriggerPrePercent = triggerGroup.TriggerPrePercent,
                DisplayColor = triggerGroup.Color,
                ImageSize = triggerGroup.ImageSize,
            };

            foreach (var item in triggerGroup.TriggerSets)
            {
                neoTriggerGroup.AddMember(ConvertTriggerSet(item));
            }

            return neoTriggerGroup;
        }

        /// <summary>
        /// Converts a trigger set and links it to an acquisition interpreter in two passes. The
        /// first pass finds the source channel whose IdentHandle equals ConnectedChannelHandle in
        /// the source view. The second searches the converted project for the model channel with
        /// the same GUID. Both passes keep scanning after a hit, so the last match wins.
        /// </summary>
        private static Model.ChannelTriggerSet ConvertTriggerSet(Scope2.Communications.ScopeTriggerSingleSetSerializable triggerSet)
        {
            var neoTriggerSet = new Model.ChannelTriggerSet()
            {
                CombineOption = (TriggerCombineOptions)triggerSet.CombineOption,
                Enabled = triggerSet.Enabled,
                Title = triggerSet.Name,
                ReleaseOption = triggerSet.ReleaseOption,
                Threshold = triggerSet.Threshold
            };

            // Stays Empty when no source channel has the handle. Every converted channel received
            // a non-empty GUID, so the set then stays unconnected.
            var GuidOfChannel = System.Guid.Empty;
            // The GUIDs read here are the ones ChannelConverter may have replaced and written
            // back, so they agree with the model channels.
            foreach (var item in ScopeViewSerializable.Charts)
            {
                foreach (var item2 in item.XYAxes)
                {
                    foreach (var item3 in item2.XYChannels)
                    {
                        if (item3.IdentHandle == triggerSet.ConnectedChannelHandle)
                        {
                            GuidOfChannel = item3.GUID;
                        }
                    }
                }

                // YAxes also holds array axes, so their channels are searched too.
                foreach (var item2 in item.YAxes)
                {
                    foreach (var item3 in item2.Channels)
                    {
                        if (item3.IdentHandle == triggerSet.ConnectedChannelHandle)
                        {
                            GuidOfChannel = item3.GUID;
                        }
                    }
                }
            }

            // Searches only channels directly under the axis groups of charts in ScopeProject,
            // matching them by GUID.
            foreach (var item in ScopeProject.SubMember.OfType<Model.Chart>())
            {
                foreach (var item2 in item.SubMember.OfType<Model.AxisGroup>())
                {
                    foreach (var item3 in item2.SubMember.OfType<Model.Channel>())
                    {
                        if (item3.Guid == GuidOfChannel)
                        {
                            foreach (var item4 in item3.SubMember.OfType<Model.AcquisitionInterpreter>())
                            {
                                // A Y interpreter always qualifies; an X interpreter qualifies
                                // only when UseXScopeClient is set. If both interpreters of an XY
                                // channel qualify, the one enumerated later in SubMember is kept.
                                if ((item4.Usage == DataUsage.X && triggerSet.UseXScopeClient) || item4.Usage == DataUsage.Y)
                                {
                                    neoTriggerSet.AcquisitionInterpreterGuid = item4.Guid;
                                    neoTriggerSet.ConnectedAcquisitionInterpreter = item4;
                                }
                            }
                        }
                    }
                }
            }
            return neoTriggerSet;
        }

        /// <summary>
        /// Cancels every FillMode validation it receives; ChannelConverter attaches it to each
        /// SeriesStyle, and ChartConverter detaches it again.
        /// </summary>
        private static void SStyle_FillModeValidating(object sender, TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
