/*
 * Converts an in-memory ScopeProject model tree into a ScopeViewSerializable object graph and
 * writes it to a .tcscope file through ScopeXmlSerializer. CreateSerializableScope walks the
 * project from the top down: first the view settings, then each chart with its axis groups,
 * channels, acquisitions and cursors, and last the first trigger module. Two static fields carry
 * state through that walk. Names keeps every name given out unique across all object kinds.
 * HandleGuidDictionary records the integer handle given to each converted channel. Charts must be
 * converted before triggers, because trigger sets look up their channel handles in that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Utilities;
using CursorAlignment = TwinCAT.Measurement.ControlBaseModels.CursorAlignment;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Every member is static and the conversion state lives in static fields. One conversion must
    /// therefore finish before the next CreateSerializableScope call replaces that state.
    /// </summary>
    public static class ScopeConverterSVProjectToTcScope
    {

        /// <summary>
        /// Holds the names already given out during the current conversion, shared by every object
        /// whose name passes through GetFreeName, whatever its kind. It is null outside
        /// CreateSerializableScope.
        /// </summary>
        static List<string> Names;
        /// <summary>
        /// Maps each converted Channel model to the IdentHandle written for it. The two channel
        /// converters fill it and CreateSerializableTriggerSet reads it. Its Count also produces
        /// the next handle number.
        /// </summary>
        static Dictionary<Channel, int> HandleGuidDictionary;

        /// <summary>
        /// Checks the target path and makes sure the directory and file exist. It then builds the
        /// serializable view and passes it to ScopeXmlSerializer.WriteScope.
        /// </summary>
        public static void ConvertScopeProjectToTcScope(ScopeProject Project, string DestinationPath)
        {
            FileInfo fi = new FileInfo(DestinationPath);

            // FileInfo.Extension includes the leading dot, and this comparison is case-sensitive.
            // A path ending in .TCSCOPE, or with no extension, is rejected with
            // ApplicationException before anything is created.
            if (fi.Extension != ".tcscope")
            {
                throw new ApplicationException(Resource.ScopeConverterSVProjectToTcScope_ConvertScopeProjectToTcScope_Wrong_File_Extension_for_SaveFilePath_);
            }

            if (!fi.Directory.Exists)
                fi.Directory.Create();
            // An empty file is created and its stream disposed at once, so no handle stays open on
            // the path when the serializer writes to it.
            if (!fi.Exists)
                fi.Create().Dispose();

            // The view is built only after the file exists. An exception during conversion
            // therefore leaves the file as it was created or found, and WriteScope is never
            // reached.
            ScopeXmlSerializer.WriteScope(CreateSerializableScope(Project), DestinationPath);

        }

        /// <summary>
        /// Returns Name unchanged if no earlier call used it. Otherwise it returns the first free
        /// Name_i, counting i up from 1, and reserves the result. Example: with "Axis" and "Axis_1"
        /// taken, "Axis" yields "Axis_2". Uniqueness covers all kinds, so a chart and a channel
        /// both named "Temp" come out as "Temp" and "Temp_1", in conversion order.
        /// </summary>
        static private string GetFreeName(string Name)
        {
            if (!Names.Contains(Name))
            {
                Names.Add(Name);
                return Name;
            }

            // The suffixed form is checked against the list as well, so a literal name such as
            // "Axis_1" used earlier is skipped over.
            int i = 1;
            while (Names.Contains(string.Format(@"{0}_{1}", Name, i)))
            { i++; }

            Names.Add(string.Format(@"{0}_{1}", Name, i));
            return string.Format(@"{0}_{1}", Name, i);

        }

        /// <summary>
        /// Flattens the axes of every AxisGroup directly under the chart. Axes placed anywhere else
        /// in the chart are not included.
        /// </summary>
        static private IEnumerable<TwinCAT.Measurement.Scope.API.Model.Axis> GetAllAxis(Chart chart)
        {
            return chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Axis>());
        }


        /// <summary>
        /// Public entry point, also used by ConvertScopeProjectToTcScope. It resets the shared
        /// state, so names and channel handles start fresh for each project.
        /// </summary>
        public static ScopeViewSerializable CreateSerializableScope(ScopeProject Project)
        {
            Names = new List<string>();
            HandleGuidDictionary = new Dictionary<Channel, int>();

            // The project title is reserved before any chart is converted, so it always keeps its
            // own spelling. Later objects with the same name get a suffix.
            ScopeViewSerializable sView = new ScopeViewSerializable
            {
                Title = GetFreeName(Project.Title),
                Operating = CreateSerializableOperating(Project),
                SortPriority = Project.SortPriority,
                ViewDetailLevel = ConvertDetailLevel(Project.ViewDetailLevel)
            };

            // Only charts directly under the project are converted, in SubMember order. That order
            // also fixes the order of suffixed names and of channel handles.
            foreach (var chart in Project.SubMember.OfType<Chart>())
            {
                ScopeChartSerializable sChart = CreateSerializableChart(chart);

                // A null chart means a chart type that has no converter, and it is left out of the
                // view.
                if (sChart != null)
                {
                    // Project-level markers are appended to each chart's cursors, after that
                    // chart's own ones, so every chart gets its own copy. Each copy is named
                    // through GetFreeName. Example: a project marker "M" becomes "M" on the first
                    // chart and "M_1" on the second, unless other objects already use those names.
                    UpdateSerializableCursorModule(
                        Project.SubMember.OfType<MarkerContainer>()
                        .SelectMany(x => x.GetUserUsableMarker())
                        , sChart);

                    sView.Charts.Add(sChart);
                }
            }

            // Only the first trigger module is written, and only after all charts. Trigger sets
            // resolve their channel handles from HandleGuidDictionary, which chart conversion
            // fills. Without a trigger module, TriggerModule keeps the value the view was created
            // with.
            var Trigger = Project.SubMember.OfType<TriggerModule>().FirstOrDefault();
            if (Trigger != null)
                sView.TriggerModule = CreateSerializableTriggerModule(Trigger);

            // Clearing both fields drops the references to the project's channel models once the
            // view is built.
            Names = null;
            HandleGuidDictionary = null;
            return sView;
        }

        /// <summary>
        /// FullAly becomes Extended, ExtendedXYOnly and Default both become Default, and any other
        /// value becomes ExtendedXYOnly.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeViewDetailLevel ConvertDetailLevel(Measurement.Scope.API.ScopeViewDetailLevel level)
        {
            switch (level)
            {
                case Measurement.Scope.API.ScopeViewDetailLevel.FullAly:
                    return TwinCAT.Scope2.Communications.ScopeViewDetailLevel.Extended;
                case Measurement.Scope.API.ScopeViewDetailLevel.ExtendedXYOnly:
                case Measurement.Scope.API.ScopeViewDetailLevel.Default:
                    return TwinCAT.Scope2.Communications.ScopeViewDetailLevel.Default;
                default:
                    return TwinCAT.Scope2.Communications.ScopeViewDetailLevel.ExtendedXYOnly;
            }
        }


        /// <summary>
        /// Copies the project's recording, run and auto-save settings. The graphic library is
        /// always GDI. StartMode is carried into RunMode by numeric value, so both enums must keep
        /// matching member values.
        /// </summary>
        static private ScopeOperatingSerializable CreateSerializableOperating(ScopeProject project)
        {
            return new ScopeOperatingSerializable()
            {
                RecordTime = project.RecordTime,
                StopMode = project.StopMode,
                ServerUseFileStore = project.UseFileStore,
                Comment = project.Comment,
                RestartRecord = project.AutoRestartRecord,
                UseGraphic = TwinCAT.Scope2.Communications.GraphicLibrary.GDI,
                RunMode = (TwinCAT.Scope2.Communications.RunMode)project.StartMode,
                ScopeStopAutoSave = new ScopeStopAutoSave()
                {

                    UseAutoSave = project.UseAutoSave,
                    AutoSavePath = project.AutoSavePath,
                    FileNameMask = project.AutoSaveFileNameMask,
                    AutoDelete = new AutoDelete()
                    {
                        AutoDeleteMode = project.AutoDeleteMode,
                        Capacity = project.AutoDeleteCapacity,
                        OlderThan = project.AutoDeleteOlderThan,
                    },
                },
            };




        }
        /// <summary>
        /// Converts each TriggerGroup directly under the module, in order. Other child types are
        /// ignored.
        /// </summary>
        static private ScopeTriggerModuleSerializable CreateSerializableTriggerModule(Measurement.Scope.API.Model.TriggerModule triggerModule)
        {
            return new ScopeTriggerModuleSerializable()
            {

                TriggerGroups = new List<ScopeTriggerGroupSerializable>(from x in triggerModule.SubMember.OfType<TriggerGroup>() select CreateSerializableTriggerGroup(x)),
            };

        }
        /// <summary>
        /// Object initializer members are assigned in textual order. Release infos and trigger sets
        /// are therefore converted before Title, so the sets' names are reserved ahead of the
        /// group's own title. The chop flags are the negation of the use flags: UsePreTrigger true
        /// gives ChopPreTrigger false.
        /// </summary>
        static private ScopeTriggerGroupSerializable CreateSerializableTriggerGroup(Measurement.Scope.API.Model.TriggerGroup tg)
        {
            return new ScopeTriggerGroupSerializable()
            {
                ReleaseInfos = new List<TriggerGroupReleaseInfoSerializable>(from x in tg.GetTriggerReleaseInfos() select CreateSerializableTriggerReleaseInfo(x)),
                TriggerSets = new List<ScopeTriggerSingleSetSerializable>(from x in tg.SubMember.OfType<ChannelTriggerSet>() select CreateSerializableTriggerSet(x)),
                TriggerAction = tg.TriggerAction,
                Title = GetFreeName(tg.Title),
                TriggerPrePercent = tg.TriggerPrePercent,
                ClearChartWithTrigger = tg.ClearChart,
                Comment = tg.Comment,
                ChopPostTrigger = !tg.UsePostTrigger, 
                ChopPreTrigger = !tg.UsePreTrigger,
                PretriggerTime = tg.PretriggerTime,
                PosttriggerTime = tg.PosttriggerTime,
                SubSavePath = tg.SubSavePath,
                SubSaveLength = tg.SubSaveLength,
                Enabled = tg.Enabled,
                SortPriority = tg.SortPriority,
                RestartRecord = tg.RestartRecord,
                ReleaseInfoCapacity = tg.ReleaseInfoCapacity,

                AutoDelete = new AutoDelete()
                {
                    AutoDeleteMode = tg.AutoDeleteMode,
                    Capacity = tg.AutoDeleteCapacity,
                    OlderThan = tg.AutoDeleteOlderThan,
                },
                Category = tg.Category,
                CategoryContentValue = tg.CategoryContentValue,
                Color = tg.DisplayColor,
                ImageSize = tg.ImageSize,

            };

        }
        /// <summary>
        /// Copies the count, time and comment of one release record unchanged.
        /// </summary>
        static private TwinCAT.Scope2.Communications.TriggerGroupReleaseInfoSerializable CreateSerializableTriggerReleaseInfo(Measurement.Scope.API.Model.TriggerReleaseInfo triggerInfo)
        {
            return new TriggerGroupReleaseInfoSerializable()
            {
                ReleaseCount = triggerInfo.ReleaseCount,
                ReleaseTime = triggerInfo.ReleaseTime,
                Comment = triggerInfo.Comment,

            };

        }
        /// <summary>
        /// Builds one trigger set and, when it can, links it to the channel whose data it watches.
        /// CombineOption is converted by numeric value.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeTriggerSingleSetSerializable CreateSerializableTriggerSet(Measurement.Scope.API.Model.ChannelTriggerSet channelTriggerSet)
        {
            TwinCAT.Scope2.Communications.ScopeTriggerSingleSetSerializable sg = new ScopeTriggerSingleSetSerializable()
            {
                CombineOption = (TwinCAT.Scope2.Communications.TriggerCombineOptions)channelTriggerSet.CombineOption,
                Name = GetFreeName(channelTriggerSet.Name),
                ReleaseOption = channelTriggerSet.ReleaseOption,
                Threshold = channelTriggerSet.Threshold,
                Enabled = channelTriggerSet.Enabled,
                SortPriority = channelTriggerSet.SortPriority,

            };

            // Searches the channels converted so far for one holding an AcquisitionInterpreter
            // with the set's interpreter Guid, and the first matching key wins. When none matches,
            // ConnectedChannelHandle and UseXScopeClient keep their defaults.
            var Channel = HandleGuidDictionary.Keys.FirstOrDefault(x => x.SubMember.OfType<Measurement.Scope.API.Model.AcquisitionInterpreter>().Any(y => y.Guid == channelTriggerSet.AcquisitionInterpreterGuid));
            if (Channel != null)
            {
                sg.ConnectedChannelHandle = HandleGuidDictionary[Channel];
                // UseXScopeClient is true only when the matching interpreter supplies the
                // channel's X data. A Y interpreter gives false.
                sg.UseXScopeClient = Channel.SubMember.OfType<Measurement.Scope.API.Model.AcquisitionInterpreter>().FirstOrDefault(x => x.Guid == channelTriggerSet.AcquisitionInterpreterGuid)?.Usage == DataUsage.X;

            }

            return sg;
        }


        /// <summary>
        /// Fills the fields shared by every chart type, then passes the object to the overload for
        /// the concrete chart type. It returns null for any other Chart type, and the name reserved
        /// here stays taken even then.
        /// </summary>
        static private ScopeChartSerializable CreateSerializableChart(Chart chart)
        {
            // A chart counts as master when MasterChart equals Guid.Empty. Otherwise it refers to
            // its master chart by that Guid.
            ScopeChartSerializable sChart = new ScopeChartSerializable()
            {
                Name = GetFreeName(chart.Name),
                GUID = chart.Guid,
                SortPriority = chart.SortPriority,
                AssignedCore = chart.AssignedCore,
                IsMaster = (chart.MasterChart == Guid.Empty),
                Operating = CreateSerializableChartOperating(chart),
                MasterChart = chart.MasterChart,
                Style = CreateSerializableChartStyle(chart),
            };

            // The checks run in this order and the first matching type picks the overload. The as
            // casts cannot yield null, because each follows a matching is check.
            if (chart is Measurement.Scope.API.Model.YTChart)
            {
                CreateSerializableChart(chart as Measurement.Scope.API.Model.YTChart, ref sChart);
            }
            else if (chart is Measurement.Scope.API.Model.XYChart)
            {
                CreateSerializableChart(chart as Measurement.Scope.API.Model.XYChart, ref sChart);
            }
            else if (chart is Measurement.Scope.API.Model.ArrayBarChart)
            {
                CreateSerializableChart(chart as Measurement.Scope.API.Model.ArrayBarChart, ref sChart);
            }
            else
            {
                return null;
            }

            return sChart;

        }

        /// <summary>
        /// Only the current display width is written here. The default width is written as BaseTime
        /// in the chart style.
        /// </summary>
        static private ScopeChartOperatingSerializable CreateSerializableChartOperating(TwinCAT.Measurement.Scope.API.Model.Chart Chart)
        {
            return new ScopeChartOperatingSerializable()
            {
                DisplayWidth = Chart.DisplayWidth,
            };
        }

        /// <summary>
        /// Fills a YT chart with one Y axis per axis group, a single shared X axis, and cursors.
        /// Cursors are appended in three batches: chart-level markers, then horizontal group
        /// markers, then vertical group markers. That order fixes their place in the list and
        /// decides which ones keep an unsuffixed name.
        /// </summary>
        static private void CreateSerializableChart(Measurement.Scope.API.Model.YTChart Chart, ref ScopeChartSerializable sChart)
        {
            // Converting each group also converts its channels, so channel handles are numbered
            // here in axis-group order.
            sChart.YAxes = new List<ScopeYAxisSerializable>(from x in Chart.SubMember.OfType<AxisGroup>() select CreateSerializableYAxis(x));
            // The first X-oriented axis across all groups becomes the chart's X axis. If there is
            // none, the Axis overload receives null and returns an empty ScopeXAxisSerializable,
            // so XAxis is never left unset.
            sChart.XAxis = CreateSerializableXAxis(Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Axis>()
                .Where(y => y.Orientation == AxisOrientation.X)).FirstOrDefault());
            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<MarkerContainer>()
                .SelectMany(x => x.GetUserUsableMarker()), sChart);

            // Only one axis group supplies the horizontal cursors: the one holding the most
            // horizontal markers. On a tie, the first group in SubMember order is used, because
            // OrderByDescending is stable. A chart without axis groups adds no cursors here.
            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<AxisGroup>()
                .OrderByDescending(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.GetUserUsableMarker()).Where(z => z.Orientation == CursorAlignment.Horizontal).Count())
                .Take(1)
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>())
                .SelectMany(x => x.GetUserUsableMarker().Where(y => y.Orientation == CursorAlignment.Horizontal)),
                sChart);

            // Vertical cursors are picked by the same rule but independently, so they can come
            // from a different group. Example: group A has two horizontal and no vertical markers,
            // and group B has one horizontal and three vertical markers. Horizontal cursors then
            // come from A and vertical cursors from B.
            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<AxisGroup>()
                .OrderByDescending(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.GetUserUsableMarker()).Where(z => z.Orientation == CursorAlignment.Vertical).Count())
                .Take(1)
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>())
                .SelectMany(x => x.GetUserUsableMarker().Where(y => y.Orientation == CursorAlignment.Vertical)),
                sChart);
            // Overwrite mode is set on the style that CreateSerializableChartStyle already built,
            // which always returns an object.
            sChart.Style.DisplayOverwriteMode = Chart.DisplayOverwriteMode;

            sChart.ChartType = TwinCAT.Scope2.Communications.scopeDisplayModes.XT;
        }

        /// <summary>
        /// Fills an XY chart: one XY axis per group, then horizontal and vertical group cursors,
        /// then the chart-level cursors. This is the reverse of the YT order.
        /// </summary>
        static private void CreateSerializableChart(Measurement.Scope.API.Model.XYChart Chart, ref ScopeChartSerializable sChart)
        {
            // Each group becomes a ScopeXYAxisSerializable whose channels are converted as XY
            // channels, receiving handles in group order.
            sChart.XYAxes = new List<ScopeXYAxisSerializable>(from x in Chart.SubMember.OfType<AxisGroup>() select CreateSerializableXYAxis(x));

            // The group with the most horizontal markers supplies horizontal cursors. Ties go to
            // the first group; a chart without axis groups adds none.
            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<AxisGroup>()
                .OrderByDescending(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.GetUserUsableMarker()).Where(z => z.Orientation == CursorAlignment.Horizontal).Count())
                .Take(1)
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>())
                .SelectMany(x => x.GetUserUsableMarker().Where(y => y.Orientation == CursorAlignment.Horizontal)),
                sChart);

            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<AxisGroup>()
                .OrderByDescending(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.GetUserUsableMarker()).Where(z => z.Orientation == CursorAlignment.Vertical).Count())
                .Take(1)
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>())
                .SelectMany(x => x.GetUserUsableMarker().Where(y => y.Orientation == CursorAlignment.Vertical)),
                sChart);

            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<MarkerContainer>()
                .SelectMany(x => x.GetUserUsableMarker()), sChart);

            sChart.ChartType = TwinCAT.Scope2.Communications.scopeDisplayModes.XY;
            sChart.MaxResolution = Chart.MaxResolution;
            // Unlike the YT case, XAxis is assigned only when an X-oriented axis exists. Otherwise
            // it keeps the value the chart object was created with.
            var XAxis = Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Axis>()
                .Where(y => y.Orientation == AxisOrientation.X)).FirstOrDefault();

            if (XAxis != null)
                sChart.XAxis = CreateSerializableXAxis(XAxis);
        }

        /// <summary>
        /// Fills an array bar chart. Only horizontal group markers become cursors here. The
        /// vertical markers of each group's first marker container are written as markers of that
        /// group's index axis instead.
        /// </summary>
        static private void CreateSerializableChart(Measurement.Scope.API.Model.ArrayBarChart Chart, ref ScopeChartSerializable sChart)
        {

            // Cast requires each ScopeArrayAxisSerializable to be a ScopeYAxisSerializable at run
            // time. The list constructor enumerates the query at once, so a mismatch would throw
            // here.
            sChart.YAxes = new List<ScopeYAxisSerializable>((from x in Chart.SubMember.OfType<AxisGroup>() select CreateSerializableArrayAxis(x))
                    .Cast<ScopeYAxisSerializable>());

            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<AxisGroup>()
                .OrderByDescending(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.GetUserUsableMarker()).Where(z => z.Orientation == CursorAlignment.Horizontal).Count())
                .Take(1)
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>())
                .SelectMany(x => x.GetUserUsableMarker().Where(y => y.Orientation == CursorAlignment.Horizontal)),
                sChart);

            UpdateSerializableCursorModule(
                Chart.SubMember.OfType<MarkerContainer>()
                .SelectMany(x => x.GetUserUsableMarker()), sChart);

            sChart.ChartType = TwinCAT.Scope2.Communications.scopeDisplayModes.ARRAY;
            // As for XY charts, XAxis is replaced only when an X-oriented axis exists.
            var XAxis = Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Axis>()
                .Where(y => y.Orientation == AxisOrientation.X)).FirstOrDefault();

            if (XAxis != null)
                sChart.XAxis = CreateSerializableXAxis(XAxis);
        }

        /// <summary>
        /// Builds the chart style from the chart, its Style object, and that style's zoom and menu
        /// children. A chart without a Style gets a default style object.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeChartStyleSerializable CreateSerializableChartStyle(Chart Chart)
        {
            var ChartStyle = Chart.Style;
            // These lookups run before the null check below, so they use null-conditional access
            // to tolerate a missing Style.
            var ZoomStyle = ChartStyle?.SubMember.OfType<ChartZoomStyle>().FirstOrDefault();
            var MenuStyle = ChartStyle?.SubMember.OfType<ChartMenuStyle>().FirstOrDefault();

            if (ChartStyle == null)
            {
                return new ScopeChartStyleSerializable();
            }
            else
            {
                // BackgroundColorValue comes from the first axis group's display color, or Plum
                // when the chart has no axis group. MenuStyle is read without a null check, so a
                // Style lacking a ChartMenuStyle child throws NullReferenceException. A missing
                // zoom style gives YZoom and ScaleOnZoom true, and a missing overview gives
                // VisibleOverview false.
                return new ScopeChartStyleSerializable()
                {
                    BackgroundColorValue = Chart.SubMember.OfType<AxisGroup>().FirstOrDefault() != null
                            ? Chart.SubMember.OfType<AxisGroup>().FirstOrDefault().DisplayColor.ToArgb() : Color.Plum.ToArgb(),
                    VisibleOverview = Chart.SubMember.OfType<OverviewChart>().FirstOrDefault()?.OverviewVisible ?? false,
                    BorderColorValue = Chart.DisplayColor.ToArgb(),
                    BaseTime = Chart.DefaultDisplayWidth,
                    AutoStartOnRecord = Chart.AutoStart,
                    Comment = Chart.Comment,

                    ShowName = ChartStyle.ShowName,
                    StackedYAxes = ChartStyle.StackedAxes,
                    DataPointToolTip = ChartStyle.ToolTipEnabled,

                    VisibleToolstrip = MenuStyle.VisibleToolStrip,
                    VisibleTimestrip = MenuStyle.VisibleTimeStrip,
                    ButtonSize = MenuStyle.ButtonSize,
                    ToolStripFontSize = MenuStyle.ToolStripFontSize,
                    TimeStripFontSize = MenuStyle.TimeStripFontSize,
                    ExtendTimeStringFormat = MenuStyle.UseLongTimeFormat,
                    EnabledButtons = (TwinCAT.Scope2.Communications.ButtonsEnabled)(int)MenuStyle.EnabledButtons,
                    EnabledTimeLabels = (TwinCAT.Scope2.Communications.TimesEnabled)MenuStyle.EnabledTimeLabels,
                    YZoom = ZoomStyle?.YZoom ?? true,
                    ScaleOnZoom = ZoomStyle?.ScaleOnZoom ?? true

                };
            }

        }

        /// <summary>
        /// Appends cursors for the given markers to the chart's cursor module, creating the module
        /// on first use. It is called several times per chart and adds cursors in call order.
        /// </summary>
        static private void UpdateSerializableCursorModule(IEnumerable<Marker> Markers, ScopeChartSerializable chart)
        {
            if (chart.CursorModule == null) chart.CursorModule = new ScopeCursorModuleSerializable();

            //Precision needs to be the same for all markers of a chart.
            if (Markers.Count() > 0)
            {
                // Precision only ever grows, so after all calls it equals the highest
                // ValuePrecision among all markers added to the chart. Example: chart markers at 2
                // and a project marker at 4 leave 4. The count check keeps Max from running on an
                // empty sequence.
                if (chart.CursorModule.Precision < Markers.Select(x => x.ValuePrecision).Max())
                {
                    chart.CursorModule.Precision = Markers.Select(x => x.ValuePrecision).Max();
                }
            }

            // Markers is a lazy query that is enumerated again here. This last enumeration is the
            // one that creates the cursors and reserves their names.
            chart.CursorModule.Cursors.AddRange(CreateSerializableCursorList(Markers));

        }

        /// <summary>
        /// ToList materializes the result immediately, so GetFreeName runs for each marker, in
        /// sequence order, at this point.
        /// </summary>
        static private List<ScopeCursorSerializable> CreateSerializableCursorList(IEnumerable<Marker> markers)
        {
            return markers.Select(x => CreateScopeCursorSerializable(x)).ToList();
        }

        /// <summary>
        /// A cursor carries only its sort priority and style. Position, GUID and lock state are
        /// written only by CreateSerializableMarker.
        /// </summary>
        static private ScopeCursorSerializable CreateScopeCursorSerializable(Marker m)
        {
            return new ScopeCursorSerializable()
            {
                SortPriority = m.SortPriority,
                Style = CreateSerializableCursorStyle(m),
            };
        }

        /// <summary>
        /// Orientation is stored as a bool: true for a horizontal marker, false for any other
        /// alignment.
        /// </summary>
        static private ScopeCursorStyleSerializable CreateSerializableCursorStyle(Model.Marker marker)
        {
            return new ScopeCursorStyleSerializable()
                {
                    ColorValue = marker.DisplayColor.ToArgb(),
                    Width = marker.Width,
                    Orientation = marker.Orientation == CursorAlignment.Horizontal,
                    Name = GetFreeName(marker.Name),
                    Comment = marker.Comment,
                };

        }

        /// <summary>
        /// Converts a marker together with its position, bandwidth and lock state. It is used only
        /// for the vertical markers of an array chart's index axis. Orientation is converted by
        /// numeric value between the two CursorAlignment enums.
        /// </summary>
        static private ScopeMarkerSerializable CreateSerializableMarker(Model.Marker marker)
        {
            return new ScopeMarkerSerializable()
            {
                Name = GetFreeName(marker.Name),
                GUID = marker.Guid,
                Position = marker.Position,
                Bandwidth = marker.Bandwidth,
                Width = marker.Width,
                ColorValue = marker.DisplayColor.ToArgb(),
                Orientation = (TwinCAT.Scope2.Communications.CursorAlignment)marker.Orientation,
                Locked = marker.Locked,
                ShowPosition = marker.ShowPosition,
                ValuePrecision = marker.ValuePrecision,
            };
        }

        /// <summary>
        /// Converts one axis group of a YT chart. The group supplies name, order and channels, and
        /// its first Y-oriented axis supplies caption and style.
        /// </summary>
        static private ScopeYAxisSerializable CreateSerializableYAxis(AxisGroup axgroup)
        {
            Axis Axis = axgroup.SubMember.OfType<Axis>().Where(x => x.Orientation == AxisOrientation.Y).FirstOrDefault();

            // The group name is reserved before its channels are converted, so a channel with the
            // same name gets a suffix.
            ScopeYAxisSerializable sgAxis = new ScopeYAxisSerializable()
            {
                Name = GetFreeName(axgroup.Name),
                Channels = new List<ScopeChannelSerializable>(from x in axgroup.SubMember.OfType<Channel>() select CreateSerializableChannel(x)),
                SortPriority = axgroup.SortPriority,
            };

            // Without a Y axis, or with an axis that has no Style, Caption and Style keep the
            // values ScopeYAxisSerializable was created with.
            if (Axis != null)
            {
                sgAxis.Caption = Axis.Title;
                if (Axis.Style != null)
                    sgAxis.Style = CreateSerializableYAxisStyle(Axis);
            }

            // Enabled comes from the axis group, not the axis. This line needs Style to be
            // non-null even when no axis style was converted.
            sgAxis.Style.Enabled = axgroup.Enabled;

            return sgAxis;
        }

        /// <summary>
        /// Converts one axis group of an XY chart. The group's Y axis gives caption and style, and
        /// a dependent X axis is built from the same group, so each XY axis carries its own X
        /// scaling.
        /// </summary>
        static private ScopeXYAxisSerializable CreateSerializableXYAxis(AxisGroup axgroup)
        {
            Axis Axis = axgroup.SubMember.OfType<Axis>().Where(x => x.Orientation == AxisOrientation.Y).FirstOrDefault();

            // The group name is copied as is, without GetFreeName, so it gets no suffix and does
            // not reserve the name for later objects.
            ScopeXYAxisSerializable sgAxis = new ScopeXYAxisSerializable()
            {
                Name = axgroup.Name,
                XYChannels = new List<ScopeXYChannelSerializable>(from x in axgroup.SubMember.OfType<Channel>() select CreateSerializableXYChannel(x)),
                SortPriority = axgroup.SortPriority,
                DependentXAxis = CreateSerializableXAxis(axgroup),
                AspectRatioScaling = axgroup.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.AspectRatioScalingStyle>().FirstOrDefault()?.AspectRatioScaling ?? string.Empty,
            };

            if (Axis != null)
            {
                sgAxis.Caption = Axis.Title;
                // Style is set whenever a Y axis exists. CreateSerializableYAxisStyle returns an
                // empty style if the axis has none.
                sgAxis.Style = CreateSerializableYAxisStyle(Axis);
            }

            sgAxis.Style.Enabled = axgroup.Enabled;

            return sgAxis;
        }

        /// <summary>
        /// Converts one axis group of an array bar chart. The group's X axis becomes an index axis,
        /// which also holds the group's vertical markers.
        /// </summary>
        static private ScopeArrayAxisSerializable CreateSerializableArrayAxis(AxisGroup axgroup)
        {
            Axis Axis = axgroup.SubMember.OfType<Axis>().Where(x => x.Orientation == AxisOrientation.Y).FirstOrDefault(); ;

            ScopeArrayAxisSerializable sgAxis = new ScopeArrayAxisSerializable()
            {
                Name = axgroup.Name,
                Channels = new List<ScopeChannelSerializable>(from x in axgroup.SubMember.OfType<Channel>() select CreateSerializableChannel(x)),
                SortPriority = axgroup.SortPriority,
                DependentXAxis = CreateSerializableIndexAxis(axgroup),
            };

            if (Axis != null)
            {
                sgAxis.Caption = Axis.Title;
                if (Axis.Style != null)
                    sgAxis.Style = CreateSerializableYAxisStyle(Axis);
            }

            sgAxis.Style.Enabled = axgroup.Enabled;

            return sgAxis;
        }

        /// <summary>
        /// Builds the index axis of an array group from the group's first X-oriented axis, using
        /// the Y axis type for it.
        /// </summary>
        static private ScopeYAxisSerializable CreateSerializableIndexAxis(AxisGroup axgroup)
        {
            Axis Axis = axgroup.SubMember.OfType<Axis>().Where(x => x.Orientation == AxisOrientation.X).FirstOrDefault();

            ScopeYAxisSerializable sgAxis = new ScopeYAxisSerializable()
            {
                Name = axgroup.Name,
                SortPriority = axgroup.SortPriority,
            };

            if (Axis != null)
            {
                sgAxis.Caption = Axis.Title;
                sgAxis.Style = CreateSerializableYAxisStyle(Axis);
            }

            // The Any check ensures FirstOrDefault finds a container. Only the first
            // MarkerContainer is read, and only its vertical markers are kept.
            if (axgroup.SubMember.Any(x => x is MarkerContainer))
            {
                sgAxis.Markers = new List<ScopeMarkerSerializable>(axgroup.SubMember.OfType<MarkerContainer>().FirstOrDefault().GetUserUsableMarker()
                    .Where(y => y.Orientation == CursorAlignment.Vertical).Select(x => CreateSerializableMarker(x)));
            }

            sgAxis.Style.Enabled = axgroup.Enabled;

            return sgAxis;
        }

        /// <summary>
        /// Builds the dependent X axis of an XY axis group from the group's first X-oriented axis.
        /// It uses the Y axis type, and so gets the full Y axis style, including min, max and
        /// scaling.
        /// </summary>
        static private ScopeYAxisSerializable CreateSerializableXAxis(AxisGroup axgroup)
        {
            Axis Axis = axgroup.SubMember.OfType<Axis>().Where(x => x.Orientation == AxisOrientation.X).FirstOrDefault();

            ScopeYAxisSerializable sgAxis = new ScopeYAxisSerializable()
            {
                Name = axgroup.Name,
                SortPriority = axgroup.SortPriority,
            };

            if (Axis != null)
            {
                sgAxis.Caption = Axis.Title;
                sgAxis.Style = CreateSerializableYAxisStyle(Axis);
            }

            sgAxis.Style.Enabled = axgroup.Enabled;

            return sgAxis;
        }

        /// <summary>
        /// Converts the chart-wide X axis. A null axis gives an empty ScopeXAxisSerializable, and
        /// the YT converter relies on that.
        /// </summary>
        static private ScopeXAxisSerializable CreateSerializableXAxis(Model.Axis axis)
        {
            if (axis == null)
                return new ScopeXAxisSerializable();

            return new ScopeXAxisSerializable
            {
                Invert = axis.Inverted,
                SortPriority = axis.SortPriority,
                Style = CreateSerializableXAxisStyle(axis),
            };
        }


        /// <summary>
        /// Combines scaling values from the axis with drawing values from its AxisStyle. Without an
        /// AxisStyle, a default style object is returned and the axis's scaling settings are not
        /// copied.
        /// </summary>
        static private ScopeYAxisStyleSerializable CreateSerializableYAxisStyle(Axis axis)
        {
            AxisStyle Style = axis.Style;

            if (Style == null)
            {
                return new ScopeYAxisStyleSerializable();
            }
            else
            {

                // ScaleMode and AutoScale are derived separately. AutoGrowOnly gives ScaleMode
                // AutoGrowNShrink with AutoScale false. AutoGrowNShrink gives AutoGrowNShrink with
                // true, and MinMax gives MinMax with true. ShowName is true only for
                // UseTitleFrom.True.
                return new ScopeYAxisStyleSerializable()
                {
                    AxisMin = axis.ManualMin,
                    AxisMax = axis.ManualMax,
                    Logarithmic = axis.Logarithmic,
                    ScaleMode = ToOldScaleMode(axis.ScalingMode),
                    AutoScale = IsAutoScaleMode(axis.ScalingMode),
                    Comment = axis.Comment,

                    Visible = Style.Visible,
                    ColorValue = Style.DisplayColor.ToArgb(),
                    UseGrid = Style.Grid,
                    Ticks = Style.GridDivisions,
                    LineWidth = Style.LineWidth,
                    GridColorValue = Style.GridColor.ToArgb(),
                    GridLineWidth = Style.GridLineWidth,
                    UseSubGrid = Style.SubGrid,
                    SubDivisions = Style.SubGridDivisions,
                    ShowName = Style.ShowName == UseTitleFrom.True,
                    Precision = Style.Precision,

                };

            }
        }

        /// <summary>
        /// Folds AutoGrowOnly into AutoGrowNShrink and returns every other mode unchanged.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScaleModes ToOldScaleMode(ScaleModes Mode)
        {
            switch (Mode)
            {
                case ScaleModes.AutoGrowNShrink:
                case ScaleModes.AutoGrowOnly:
                    return ScaleModes.AutoGrowNShrink;
                case ScaleModes.MinMax:
                    return ScaleModes.MinMax;
                default:
                    return Mode;
            }
        }

        /// <summary>
        /// True only for AutoGrowNShrink and MinMax. AutoGrowOnly and every other mode give false.
        /// </summary>
        static private bool IsAutoScaleMode(ScaleModes Mode)
        {
            switch (Mode)
            {
                case ScaleModes.AutoGrowNShrink:
                case ScaleModes.MinMax:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The X axis style takes only color, grid and line settings. Min, max, scaling, visibility
        /// and precision are not part of it.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeXAxisStyleSerializable CreateSerializableXAxisStyle(Model.Axis axis)
        {
            AxisStyle Style = axis.Style;

            if (Style == null)
            {
                return new ScopeXAxisStyleSerializable();
            }
            else
            {

                return new ScopeXAxisStyleSerializable()
                {
                    Comment = axis.Comment,

                    ColorValue = Style.DisplayColor.ToArgb(),
                    UseGrid = Style.Grid,
                    Ticks = Style.GridDivisions,
                    LineWidth = Style.LineWidth,
                    GridColorValue = Style.GridColor.ToArgb(),
                    GridLineWidth = Style.GridLineWidth,
                    UseSubGrid = Style.SubGrid,
                    SubDivisions = Style.SubGridDivisions,

                };
            }
        }
        /// <summary>
        /// Converts a YT or array channel. IdentHandle is one more than the number of channels
        /// converted so far in the whole project, so handles run 1, 2, 3 across all charts in
        /// conversion order.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeChannelSerializable CreateSerializableChannel(TwinCAT.Measurement.Scope.API.Model.Channel channel)
        {
            ScopeChannelSerializable sgChannel = new ScopeChannelSerializable()
            {
                GUID = channel.Guid,
                Name = GetFreeName(channel.Name),
                IdentHandle = HandleGuidDictionary.Count + 1,
                SortPriority = channel.SortPriority,
                Style = CreateSerializableChannelStyle(channel),
            };

            // Only the Y interpreter's acquisition is written. Without a Y interpreter, or when it
            // has no Acquisition, the channel keeps its default Acquisition.
            var Interpreter = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y);

            if (Interpreter?.Acquisition != null)
            {
                sgChannel.Acquisition = CreateSerializableAcquisition(Interpreter?.Acquisition);
            }

            // Registering the channel lets trigger sets find its handle later. Dictionary.Add
            // throws ArgumentException if the same Channel object is converted twice.
            HandleGuidDictionary.Add(channel, sgChannel.IdentHandle);
            return sgChannel;

        }

        /// <summary>
        /// Converts an XY channel, which reads Y and X data through separate interpreters. Handles
        /// are numbered and registered as for other channels.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeXYChannelSerializable CreateSerializableXYChannel(TwinCAT.Measurement.Scope.API.Model.Channel channel)
        {
            ScopeXYChannelSerializable sgChannel = new ScopeXYChannelSerializable()
            {
                GUID = channel.Guid,
                Name = GetFreeName(channel.Name),
                IdentHandle = HandleGuidDictionary.Count + 1,
                SortPriority = channel.SortPriority,
                Style = CreateSerializableChannelStyle(channel),
            };

            var YInterpreter = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y);

            // Unlike the YT case, both acquisitions are always assigned. A missing interpreter
            // passes null, which matches no acquisition type and yields an empty
            // ScopeChannelAcquisitionSerializable.
            sgChannel.Acquisition = CreateSerializableAcquisition(YInterpreter?.Acquisition);

            var XInterpreter = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.X);

            sgChannel.XAcquisition = CreateSerializableAcquisition(XInterpreter?.Acquisition);

            HandleGuidDictionary.Add(channel, sgChannel.IdentHandle);
            return sgChannel;

        }

        /// <summary>
        /// Builds the channel style from the channel, its Y and X interpreters, and the sub-styles
        /// under channel.Style. Each sub-style is optional and has its own fallback.
        /// </summary>
        static private TwinCAT.Scope2.Communications.ScopeChannelStyleSerializable CreateSerializableChannelStyle(TwinCAT.Measurement.Scope.API.Model.Channel channel)
        {
            ScopeChannelStyleSerializable sgChannelStyle = new ScopeChannelStyleSerializable()
            {
                Comment = channel.Comment,
                ColorValue = channel.DisplayColor.ToArgb(),
            };

            // The Y interpreter fills Offset, BitMask, ScaleFactor and ResultingUnit, and the X
            // interpreter fills their X-prefixed counterparts. A missing interpreter leaves those
            // fields at their defaults.
            var Interpreter = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y);
            if (Interpreter != null)
            {
                sgChannelStyle.Offset = Interpreter.Offset;
                sgChannelStyle.BitMask = Interpreter.BitMask;
                sgChannelStyle.ScaleFactor = Interpreter.ScaleFactor;
                sgChannelStyle.ResultingUnit = Interpreter.ResultingUnit;

            }

            var XInterpreter = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.X);
            if (XInterpreter != null)
            {
                sgChannelStyle.XOffset = XInterpreter.Offset;
                sgChannelStyle.XBitMask = XInterpreter.BitMask;
                sgChannelStyle.XScaleFactor = XInterpreter.ScaleFactor;
                sgChannelStyle.XResultingUnit = XInterpreter.ResultingUnit;
            }

            // Without channel.Style, only comment, color and interpreter values are set. The
            // defaults below apply only when a Style exists but lacks that sub-style.
            if (channel.Style != null)
            {

                var Style = channel.Style;

                sgChannelStyle.Visible = Style.Visible;

                var MinMaxStyle = Style.SubMember.FirstOrDefault(x => x is TwinCAT.Measurement.Scope.API.Model.MinMaxStyle) as TwinCAT.Measurement.Scope.API.Model.MinMaxStyle;
                if (MinMaxStyle != null)
                {
                    sgChannelStyle.ShowMin = MinMaxStyle.ShowMin;
                    sgChannelStyle.ShowMax = MinMaxStyle.ShowMax;
                }

                // MarkState maps to two flags: On sets Marks, Auto sets AutoMarks, and any other
                // state clears both.
                var SeriesStyle = Style.SubMember.FirstOrDefault(x => x is TwinCAT.Measurement.Scope.API.Model.SeriesStyle) as TwinCAT.Measurement.Scope.API.Model.SeriesStyle;
                if (SeriesStyle != null)
                {

                    sgChannelStyle.Marks = (SeriesStyle.MarkState == MarkConfiguration.On);
                    sgChannelStyle.AutoMarks = (SeriesStyle.MarkState == MarkConfiguration.Auto);
                    sgChannelStyle.MarkSize = SeriesStyle.MarkSize;
                    sgChannelStyle.MarkColorValue = SeriesStyle.MarkColor.ToArgb();

                    sgChannelStyle.LineWidth = (float)SeriesStyle.LineWidth;
                    sgChannelStyle.Antialias = SeriesStyle.Antialias;
                    sgChannelStyle.FillMode = (uint)SeriesStyle.FillMode;
                    sgChannelStyle.FillColorValue = SeriesStyle.FillColor.ToArgb();
                    sgChannelStyle.SeriesType = SeriesStyle.SeriesType;
                }
                else
                {
                    // Without a SeriesStyle, fixed defaults are used, and ColorValue is
                    // overwritten with Plum, replacing the channel's DisplayColor set above.
                    sgChannelStyle.MarkSize = 2;
                    sgChannelStyle.MarkColorValue = Color.Plum.ToArgb();

                    sgChannelStyle.ColorValue = Color.Plum.ToArgb();
                    sgChannelStyle.LineWidth = 1;
                    sgChannelStyle.Antialias = true;
                    sgChannelStyle.FillMode = 0;
                    sgChannelStyle.FillColorValue = Color.Plum.ToArgb();
                    sgChannelStyle.SeriesType = TwinCAT.Scope2.Communications.SeriesTypes.Line;

                }

                // A missing CapStyle gives cap size 3 in red. A missing TimeShiftStyle gives a
                // time shift of 0.
                var CapStyle = Style.SubMember.FirstOrDefault(x => x is TwinCAT.Measurement.Scope.API.Model.CapStyle) as TwinCAT.Measurement.Scope.API.Model.CapStyle;
                if (CapStyle != null)
                {
                    sgChannelStyle.EndCap = CapStyle.EndCap;
                    sgChannelStyle.StartCap = CapStyle.StartCap;
                    sgChannelStyle.CapColorValue = CapStyle.DisplayColor.ToArgb();
                    sgChannelStyle.CapSize = CapStyle.CapSize;
                }
                else
                {
                    sgChannelStyle.CapSize = 3;
                    sgChannelStyle.CapColorValue = Color.Red.ToArgb();
                }

                var TimeShiftStyle = Style.SubMember.FirstOrDefault(x => x is TwinCAT.Measurement.Scope.API.Model.TimeShiftStyle) as TwinCAT.Measurement.Scope.API.Model.TimeShiftStyle;
                if (TimeShiftStyle != null)
                {
                    sgChannelStyle.TimeShift = TimeShiftStyle.TimeShift;
                }
                else
                {
                    sgChannelStyle.TimeShift = 0;
                }

            }

            return sgChannelStyle;

        }

        /// <summary>
        /// Picks the converter for the runtime acquisition type, and the first matching check wins.
        /// Null or any other type yields an empty object without even the base fields, which is
        /// what XY channels get for a missing interpreter.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.Acquisition acquisition)
        {
            if (acquisition is Model.AdsAcquisition)
            {
                return CreateSerializableAcquisition(acquisition as Model.AdsAcquisition);
            }
            else if (acquisition is Model.OpcAcquisition)
            {
                return CreateSerializableAcquisition(acquisition as Model.OpcAcquisition);
            }
            else if (acquisition is Model.IotFileAcquisition)
            {
                return CreateSerializableAcquisition(acquisition as Model.IotFileAcquisition);
            }
            else if (acquisition is Model.MqttAcquisition)
            {
                return CreateSerializableAcquisition(acquisition as Model.MqttAcquisition);
            }
            else if (acquisition is Model.DbAcquisition)
            {
                return CreateSerializableAcquisition(acquisition as Model.DbAcquisition);
            }
            else
            {
                return new ScopeChannelAcquisitionSerializable();
            }
        }
        /// <summary>
        /// Copies the fields shared by all acquisition kinds. The AMS Net ID is stored in its
        /// string form, Disabled is the negation of Enabled, and Unit comes from RawUnit, which
        /// must be non-null.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable GetBaseAcquisition(Model.Acquisition acquisition)
        {
            ScopeChannelAcquisitionSerializable acq = new ScopeChannelAcquisitionSerializable()
            {
                DataType = acquisition.DataType,
                VariableSize = acquisition.VariableSize,
                FileHandle = acquisition.FileHandle,
                UseLocalServer = acquisition.UseLocalServer,
                AmsNetIdString = acquisition.AmsNetId.ToString(),
                SampleTime = acquisition.SampleTime,
                Disabled = !acquisition.Enabled,
                Oversample = acquisition.Oversample,
                ForceOversampling = acquisition.ForceOversampling,
                IsArray = acquisition.IsArray,
                ArrayLength = acquisition.ArrayLength,
                TimeOffset = acquisition.TimeOffset,
                DataAccess = acquisition.DataAccess,
                SymbolComment = acquisition.Comment,
                Unit = acquisition.RawUnit.Unit,
                UseTaskSampletime = acquisition.UseTaskSampleTime
            };

            return acq;
        }
        /// <summary>
        /// Adds the database query fields to the base acquisition.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.DbAcquisition acquisition)
        {
            var acq = GetBaseAcquisition(acquisition);
            acq.DbSelect = acquisition.Select;
            acq.DbColumn = acquisition.Column;
            acq.DbId = acquisition.ID;
            acq.DbTable = acquisition.Table;
            acq.DbTimeCol = acquisition.TimeColumn;
            // Records is copied into a new list, so later changes to the model's collection do not
            // change what is written. The MQTT and IoT file records are copied the same way.
            acq.DbRecords = new List<RecordTimeRange>(acquisition.Records);

            return acq;
        }

        /// <summary>
        /// Adds MQTT host, topic, command topic, layout and history settings to the base
        /// acquisition.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.MqttAcquisition acquisition)
        {
            var acq = GetBaseAcquisition(acquisition);

            acq.MqttHost = acquisition.Host;
            acq.MqttLayout = acquisition.Layout;
            acq.MqttTopic = acquisition.Topic;
            acq.MqttTimeRangeId = acquisition.TimeRangeId;
            acq.MqttRecords = new List<RecordTimeRange>(acquisition.Records);
            acq.MqttConnectionSettings = acquisition.ConnectionSettings;
            acq.MqttSymbolName = acquisition.SymbolName;
            acq.MqttValueByteOffset = acquisition.ValueByteOffset;
            acq.MqttCmdTopic = acquisition.CmdTopic;
            acq.IsHistorical = acquisition.IsHistorical;
            
            return acq;
        }

        /// <summary>
        /// Adds the IoT file path, symbol name and value byte offset to the base acquisition.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.IotFileAcquisition acquisition)
        {
            var acq = GetBaseAcquisition(acquisition);

            acq.IotFilePath = acquisition.Path;
            acq.IotFileRecords = new List<RecordTimeRange>(acquisition.Records);
            acq.IotFileSymbolName = acquisition.SymbolName;
            acq.IotFileValueByteOffset = acquisition.ValueByteOffset;

            return acq;
        }

        /// <summary>
        /// The OPC UA address and symbol come from the acquisition's accessor methods rather than
        /// from plain properties.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.OpcAcquisition acquisition)
        {
            var acq = GetBaseAcquisition(acquisition);

            acq.OpcUaAddress = acquisition.GetOPCAddress();
            acq.OpcUaSymbol = acquisition.GetOpcSymbol();

            return acq;
        }

        /// <summary>
        /// Adds ADS addressing: index group and offset, target port, and the symbol name. Both the
        /// index-based and the symbol-based fields are written whatever SymbolBased says.
        /// </summary>
        static private ScopeChannelAcquisitionSerializable CreateSerializableAcquisition(Model.AdsAcquisition acquisition)
        {
            var acq = GetBaseAcquisition(acquisition);

            acq.IndexGroup = acquisition.IndexGroup;
            acq.IndexOffset = acquisition.IndexOffset;
            acq.TargetPort = acquisition.TargetPort;
            acq.IsSymbolBased = acquisition.SymbolBased;
            acq.SymbolName = acquisition.SymbolName;
            acq.ContextMask = acquisition.ContextMask;

            return acq;
        }

    }
}
