/*
 * Defines the data scout project type: a scope project with its own file suffix whose project
 * state stays fixed to the runtime, view and editor flags, which builds YI fusion charts and
 * fusion axis groups and also accepts track editors as members. Drag-and-drop and paste first go
 * through _PrepaireInteraction, which picks the allowed interaction. _Copy then turns plain scope
 * channels and foreign axis groups into fusion channels inside new YI fusion charts, and calls the
 * base copy only when nothing was converted. Added YI fusion charts get an overview element, and
 * mailing zips the project file with the files of the data pool's sequences.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// A data scout type project. 
    /// </summary>
    public class DataScoutProject : ScopeProjectBase
    {
        /// <summary>
        /// Initialize a new instance of <see cref="DataScoutProject"/>
        /// </summary>
        public DataScoutProject() 
            : base(new Version(1, 0, 0, 0), true)
        {
            // Prepare a new project
            // Set default name
            this.Name = CheckName(this, Properties.Resources.DataScoutProject_DataScoutProject_Analytics_Data_Scout); 
            // Apply default icon
            this.Icon = Properties.Resources.AnalyticsDataScout;
            // Set specific file extension
            this.Suffix = DataScoutProjectFileExtension;
            // The project starts with the Runtime, View and Editor flags combined; the
            // SetProjectState override below keeps the state at this same combination.
            base.SetProjectState(UndoRedoStackEntryType.Runtime | UndoRedoStackEntryType.View | UndoRedoStackEntryType.Editor);

            // Set default undo command limit for local undo manager
            UndoRedoManager.Instance[Namespace + "Data"].IfNotNull(s => s.MaxCommandCount = 50);
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="project"></param>
        public DataScoutProject(DataScoutProject project) 
            : base(project)
        {
        }

        /// <summary>
        /// Get the special file extension
        /// </summary>
        public static string DataScoutProjectFileExtension => ".tcscout";

        /// <inheritdoc/>
        protected override void CreateIcon()
        {
            base.CreateIcon();
        }

        /// <inheritdoc/>
        public override List<Attachment> GetMailAttachments()
        {
            // With no data pool the method returns this empty list, so the caller gets no
            // attachment and no unsaved-changes prompt.
            var attach = new List<Attachment>();
            if (DataPool != null)
            {
                // A null result, as opposed to an empty list, means the user declined the
                // unsaved-changes question and mailing should not go ahead.
                if (!MailUnsavedChangesQuestion())
                    return null;
                // The zip goes into the temp folder and is named after the project file, e.g. a
                // project named Line1.tcscout gives Line1.zip; FileMode.Create overwrites any zip
                // of that name left there earlier.
                var tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(FilePath) + ".zip");
                try
                {
                    using (FileStream zipToOpen = new FileStream(tempFile, FileMode.Create))
                    {
                        using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                        {
                            // The project file goes in at the archive root under the project's
                            // file name.
                            ZipFileExtensions.CreateEntryFromFile(archive, FilePath, this.FileName);
                            var fi = new FileInfo(FilePath);
                            foreach (var seq in DataPool.SubMember.OfType<Sequence>())
                            {
                                // Each sequence file is stored under its path relative to the
                                // project file, so the project can find its data again once the
                                // zip is unpacked.
                                foreach (var f in seq.GetAllFileInfos())
                                    ZipFileExtensions.CreateEntryFromFile(archive, f.FullName, GetRelativePath(fi.FullName,f.FullName));
                            }
                        }
                    }
                    // The attachment is added only after both using blocks have closed, so the
                    // archive has been fully written to disk by then.
                    attach.Add(new Attachment(tempFile, true));
                }
                catch (Exception e)
                {
                    // A half-written zip is removed; any error while deleting it is swallowed so
                    // that the original exception is still reported below.
                    try
                    {
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                    catch { }
                    Errorhandler(e);
                    return null;
                }
            }


            return attach;
        }

        /// <inheritdoc/>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            // Acquisitions dropped as XML text are refused; any other string falls through to the
            // base handling at the end.
            if (Element is string str)
            {
                switch (InteractionHelper.GetStringType(str, out var dropped))
                {
                    case StringType.MemberBaseXML when dropped is Acquisition:
                        return InteractionType.Nothing;
                }
            }
            else if (Element is FusionChannel channel)
            {
                // Fusion channels from another project, or dragged with Ctrl held, are moved; one
                // from this project without Ctrl gets the copy-and-move option. This branch has to
                // come before the Channel check below, because a fusion channel is also a Channel
                // and would be refused there.
                if (channel.Namespace != Namespace || InteractionHelper.CtrlPressed(KeyState))
                    return InteractionType.Drag_And_Move;
                if (channel.Namespace == Namespace)
                    return InteractionType.DragCopy_And_Move;
            }
            else if (Element is Chart)
                return InteractionType.Nothing;
            else if (Element is Channel)
                return InteractionType.Nothing;
            else if (Element is AxisGroup)
                return InteractionType.Nothing;
            else if (Element is Acquisition)
                return InteractionType.Nothing;
            else if (Element is TrackEditor)
                return InteractionType.Drag_And_Move;

            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <inheritdoc/>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            // One output chart is created lazily and shared by all converted plain channels, and
            // with UseOneParent also by all foreign axis groups; axis is the shared group used
            // when UseOneParent is set.
            FusionAxisGroup axis = null;
            YIFusionChart outchart = null;
            var done = false;
            foreach (var item in Elements)
            {
                // Plain scope channels are converted into fusion channels. Example: three such
                // channels from one chart give one new YI fusion chart; with UseOneParent it holds
                // a single axis group with three channels, otherwise three axis groups with one
                // channel each.
                if (item is Channel chan && !(chan is FusionChannel))
                {
                    var chart = InteractionHelper.GetChart(chan);
                    if (chart != null)
                    {
                        if (outchart == null)
                        {
                            outchart = new YIFusionChart();
                            AddMember(outchart);
                        }
                        if (UseOneParent)
                        {
                            if (axis == null)
                            {
                                axis = new FusionAxisGroup();
                                outchart.AddMember(axis);
                            }
                            axis.ChannelToSequence(chan, chart);
                        }
                        else
                        {
                            var newaxis = new FusionAxisGroup();
                            outchart.AddMember(newaxis);
                            newaxis.ChannelToSequence(chan, chart);
                        }
                    }
                    // done is set even when no source chart was found and nothing was added, so
                    // the base copy is skipped all the same.
                    done = true;
                }
                else if (item is AxisGroup ax)
                {
                    // Axis groups that already belong to this project are skipped and do not set
                    // done.
                    if (ax.Namespace == Namespace)
                        continue;
                    // Unlike plain channels, each foreign axis group gets its own new chart unless
                    // UseOneParent is set; its channels all go into one new fusion axis group.
                    YIFusionChart outc;
                    if (UseOneParent)
                    {
                        if (outchart == null)
                        {
                            outchart = new YIFusionChart();
                            AddMember(outchart);
                        }
                        outc = outchart;
                    }
                    else
                    {
                        outc = new YIFusionChart();
                        AddMember(outc);
                    }
                    var outax = new FusionAxisGroup();
                    outc.AddMember(outax);
                    foreach (var axChan in ax.SubMember.OfType<Channel>())
                    {
                        var chart = InteractionHelper.GetChart(axChan);
                        if (chart != null)
                            outax.ChannelToSequence(axChan, chart);
                    }

                    done = true;
                }
                else if (item is TrackEditor track)
                {
                    // Track editors are added as clones and do not set done.
                    AddMember((MeasurementMemberBase)track.Clone());
                }
            }

            // Once anything was converted, the base copy is skipped for the whole list, including
            // elements this loop left alone.
            if (done)
                return;
            base._Copy(Elements, UseOneParent, SortPriority);
        }

        /// <inheritdoc/>
        protected override void AddedChart(Chart chart)
        {
            if (chart is YIFusionChart)
            {
                // The check keeps a chart that already has an overview, e.g. one that was copied
                // or loaded, from getting a second one.
                if (!chart.SubMember.Any(x => x is FusionOverview))
                    chart.AddMember(new FusionOverview());
            }

            base.AddedChart(chart);
        }

        /// <inheritdoc/>
        protected override void SetProjectState(int state)
        {
            // The requested state is ignored; the project always stays at Runtime, View and Editor
            // combined.
            base.SetProjectState((int)UndoRedoStackEntryType.Runtime | (int)UndoRedoStackEntryType.View | (int)UndoRedoStackEntryType.Editor);
        }

        /// <inheritdoc/>
        protected override bool IsAllowedMember(MeasurementMemberBase add) => base.IsAllowedMember(add) || add is TrackEditor;

        /// <inheritdoc/>
        protected override Chart CreateChart(ChartType type)
        {
            // Only the YIFusion type maps to the fusion classes; every other chart type is created
            // by the base class, as is every other axis group type in CreateAxisGroup below.
            if(type == ChartType.YIFusion)
                return new YIFusionChart();
            return base.CreateChart(type);
        }

        /// <inheritdoc/>
        protected override AxisGroup CreateAxisGroup(ChartType type)
        {
            if (type == ChartType.YIFusion)
                return new FusionAxisGroup();
            return base.CreateAxisGroup(type);
        }

        /// <inheritdoc/>
        protected override void AddChartSubMember(Chart chart, MeasurementMemberBase member)
        {
            // Members are wrapped until they fit under a chart: a fusion axis group is added as it
            // is, a fusion channel gets a new group, and a sequence gets a new channel and a new
            // group. Any other member type is dropped without an error and without calling the
            // base method.
            switch (member)
            {
                case FusionAxisGroup _:
                    chart.AddMember(member);
                    break;
                case FusionChannel fusionChannel:
                    chart.AddMember(new FusionAxisGroup(fusionChannel));
                    break;
                case Sequence sequence:
                    chart.AddMember(new FusionAxisGroup(new FusionChannel(sequence)));
                    break;
            }
        }

        /// <inheritdoc/>
        protected override void AddAxisGroupSubMember(AxisGroup axis, MeasurementMemberBase member)
        {
            // Same wrapping one level lower: a sequence becomes a new fusion channel, and any
            // other member type is ignored.
            switch (member)
            {
                case FusionChannel fusionChannel:
                    axis.AddMember(fusionChannel);
                    break;
                case Sequence sequence:
                    axis.AddMember(new FusionChannel(sequence));
                    break;
            }
        }

        /// <inheritdoc/>
        public override MenuCommand[] GetCommands()
        {
            // Only the track editor command is returned; the base class's commands are not added
            // here.
            return new List<MenuCommand>
            {
                new MenuCommand("NewTrackEditor", o => AddMember(new TrackEditor()))
            }.ToArray();
        }
    }
}
