/*
 * Exports recorded scope data for the selected channels into one or more TDMS files through the
 * Diadem TDMS wrapper. The constructor reads the TDMS settings and builds a tree of files, groups
 * and channels from the file and group levels. It then writes every group header and channel
 * header before any sample data is read. Export starts the base export, and the ExportInternal
 * override creates one display group per shared time axis and per channel, then runs the files one
 * after another or in parallel. Each parameter's handler is attached only while its samples are
 * ordered, and it appends only times after the part's last written timestamp. Files are saved per
 * file, closed when Export ends, and deleted on cancel or failure.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using Diadem = TwinCAT.Scope2.Export.Diadem;
    using Tools = TwinCAT.Scope2.Tools;

    /// <summary>
    /// The Class <see cref="TDMSExporter"/>.
    /// </summary>
    /// <seealso cref="TwinCAT.Measurement.Scope.API.Export.ParallelScopeExporter" />
    internal class TDMSExporter : ParallelScopeExporter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TDMSExporter"/> class.
        /// </summary>
        /// <param name="ExportKonfig">The export konfig.</param>
        /// <param name="ActiveClient">The active client.</param>
        /// <exception cref="System.ArgumentException">Resource.TDMSExporter_TDMSExporter_Invalid_ExportKonfiguration</exception>
        public TDMSExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient) : base(ExportKonfig, ActiveClient)
        {
            // Only a TDMSProperties format configuration is accepted; any other format object,
            // null included, ends construction with an ArgumentException.
            if (!(ExportKonfig.Format_Properties is Scope2.Communications.TDMSProperties TDMSCfg))
            {
                throw new ArgumentException(Resource.TDMSExporter_TDMSExporter_Invalid_ExportKonfiguration, nameof(ExportKonfig));
            }
            // A missing author or title becomes an empty string, so the TDMS file header always
            // gets a non-null text.
            this.Author = TDMSCfg.Author ?? String.Empty;
            this.Title = TDMSCfg.Title ?? String.Empty;
            this.GroupLevel = TDMSCfg.GroupBy;
            this.IncludeActualTime = TDMSCfg.IncludeActualTime;
            this.IncludeRecStartStop = TDMSCfg.IncludeRecStartStop;
            this.IncludeUnit = TDMSCfg.IncludeUnit;
            this.IncludeMinMax = TDMSCfg.IncludeMinMax;
            this.IncludeAllTimeLines = TDMSCfg.AllTimeLines;
            this.FileLevel = TDMSCfg.FilePer;
            // Points the native TDMS library loader at the scope server functions path first and
            // falls back to the function folder only when that call returns false.
            if (!Diadem.TdmsWrapper.SetDllDirectory(Tools.SystemEnvironment.GetTc3ScopeServerFunctionsPath()))
            {
                Diadem.TdmsWrapper.SetDllDirectory(Tools.SystemEnvironment.GetTc3ScopeFunctionFolder());
            }
            // The order matters: CreateHeader needs the TdmsFile that Init creates in
            // CreateFileList, and ChannelCount needs the final, filtered file list.
            this.ExportFiles = this.CreateFileList();
            this.CreateHeader();
            // ChannelCount is the denominator of every ProgressFactor and counts one unit per
            // exported channel. For example, two files with 3 and 2 channels give 5.
            this.ChannelCount = ExportFiles.SelectMany(x => x.Groups).SelectMany(x => x.Channels).Count();
            if (!IncludeAllTimeLines)
            {
                // A group whose channels share one sample time gets an extra time-axis export
                // parameter when all time lines are off, so it counts as one more unit. Three
                // equal-rate channels in one group plus two mixed-rate channels in another give 5
                // + 1 = 6.
                this.ChannelCount += ExportFiles.SelectMany(x => x.Groups).Where(x => this.EqualSampleTime(x.Channels)).Count();
            }
        }

        /// <summary>
        /// Creates the file list.
        /// </summary>
        private List<ExportFile> CreateFileList()
        {
            List<ExportFile> Files = new();
            // Builds a name template from the target path for per-chart, per-axis or per-channel
            // files. A target of "run.tdms" gives "run_{0}.tdms", and chart "A" then gets
            // "run_A.tdms".
            string FileName = Path.Combine(Path.GetDirectoryName(this.FilePath), Path.GetFileNameWithoutExtension(this.FilePath) + "_{0}.tdms");
            ExportFile File = null;
            ExportGroup Group = null;
            // At project level one file is written at the target path itself. At every other level
            // File stays null until the loop reaches that level.
            if (this.FileLevel == TDMSGroupBY.Projekt)
            {
                File = new(this.FilePath);
                Files.Add(File);
            }
            // The null-conditional add skips the project group when no project-level file exists
            // yet. That group is then only reused through Group and re-created per file further
            // down.
            if (this.GroupLevel == TDMSGroupBY.Projekt)
            {
                Group = new(Project.Name);
                File?.Groups.Add(Group);
            }
            foreach (var detailList in Project.GetSubMember<Chart>())
            {
                // Array bar charts get no chart-level or axis-level group; each of their channels
                // gets its own group below.
                var IsArrayChart = detailList is ArrayBarChart;
                if (this.FileLevel == TDMSGroupBY.Chart)
                {
                    File = new(String.Format(FileName, detailList.Name));
                    Files.Add(File);
                }
                if (this.GroupLevel == TDMSGroupBY.Chart && !IsArrayChart)
                {
                    Group = new(detailList.Name);
                    File?.Groups.Add(Group);
                }
                foreach (var ag in detailList.GetSubMember<AxisGroup>())
                {
                    if (this.FileLevel == TDMSGroupBY.Axis)
                    {
                        File = new(String.Format(FileName, ag.Name));
                        Files.Add(File);
                    }
                    if (this.GroupLevel == TDMSGroupBY.Axis && !IsArrayChart)
                    {
                        Group = new(ag.Name);
                        File?.Groups.Add(Group);
                    }
                    foreach (var channel in ag.GetSubMember<Channel>())
                    {
                        // Channels not selected for export are skipped, but the files and groups
                        // already made for their chart or axis stay. Those end up empty and are
                        // removed by Init and the final filter.
                        if (!this.Channels.Contains(channel))
                            continue;
                        if (this.FileLevel == TDMSGroupBY.Channel)
                        {
                            File = new(String.Format(FileName, channel.Name));
                            Files.Add(File);
                        }
                        // Array channels always get a group of their own, whatever the group
                        // level, because their TDMS group is sized by the channel's array length.
                        if (IsArrayChart || this.GroupLevel == TDMSGroupBY.Channel)
                        {
                            Group = new(channel.Name);
                            File.Groups.Add(Group);
                        }
                        // Group and File are reused from the enclosing levels, so each channel
                        // lands in the innermost file and group created so far. With a file level
                        // finer than the group level, each new file gets its own group of that
                        // name; the group left behind in an older file stays empty and is dropped
                        // by Init.
                        if (!File.Groups.Contains(Group))
                        {
                            Group = new(Group.GroupName);
                            File.Groups.Add(Group);
                        }
                        Group.Channels.Add(new ExportChannel(channel));
                    }
                }
            }
            // Init drops groups without channels and opens a TDMS wrapper only for files that
            // still have a group.
            foreach (var file in Files)
            {
                file.Init(Project.Name, Author, Title, IncludeActualTime);
            }
            // Files left without groups have no TdmsFile and are filtered out. Every returned file
            // therefore has an open wrapper and at least one non-empty group.
            return Files.Where(x => x.Groups.Count > 0).ToList();
        }

        /// <summary>
        /// Runs once per group in every file, before InitExportParameter, which reads the
        /// OneTimeStamp flag that this step fixes on each TDMS group.
        /// </summary>
        private void CreateHeader()
        {
            foreach (ExportFile file in ExportFiles)
            {
                foreach (ExportGroup group in file.Groups)
                {
                    this.AddTDMSGroupHeaderAndSupChannelHeader(file, group);
                }
            }
        }

        private void AddTDMSGroupHeaderAndSupChannelHeader(ExportFile file, ExportGroup group)
        {
            // A group shares a single time axis only when all its channels sample at the same rate
            // and all time lines are off. Otherwise each channel gets its own time channel.
            group.TDMS_Group = this.AddTDMSGoupHeaderAndSupChannelHeader(file.TdmsFile, group, group.Channels, EqualSampleTime(group.Channels) && !IncludeAllTimeLines);
        }

        /// <summary>
        /// Creates the TDMS group and, when it shares one time axis, the group's "Time axis"
        /// channel, then a header for each channel. Callers must pass a non-empty list, since the
        /// first channel is read directly.
        /// </summary>
        private Diadem.TDMS_ChannelGroup AddTDMSGoupHeaderAndSupChannelHeader(Diadem.TdmsWrapper TDMSFile, ExportGroup group, List<ExportChannel> channels, bool OneTimeStamp)
        {
            Diadem.TDMS_ChannelGroup TDMS_Group;
            // For an array channel, the group is created with the array length of the first
            // acquisition interpreter of the first channel. The shared time axis is turned off so
            // the channel writes its own time channel.
            if (channels[0].Channel.IsArrayChannel())
            {
                TDMS_Group = TDMSFile.AddTDMSGroup(group.GroupName, "ChannelCount: 1", channels[0].Channel.SubMember.OfType<AcquisitionInterpreter>().First().Acquisition.ArrayLength);
                OneTimeStamp = false;
            }
            else
            {
                TDMS_Group = TDMSFile.AddTDMSGroup(group.GroupName, "ChannelCount: " + channels.Count.ToString(), OneTimeStamp);
            }
            if (OneTimeStamp)
            {
                // The shared time channel is stored on the group, where
                // DisplayEvent_ExportTimeAxis appends to it. Channels of this group then keep a
                // null TimeChannel.
                group.TimeChannel = TDMSFile.AddTDMSChannel(group.GroupName, "Time axis", Diadem.CommonTdms.DDCDataType.DDC_Timestamp, "Time axis", "s", 1.0, 0.0, UInt64.MaxValue, false);
            }
            foreach (var channel in channels)
            {
                this.CreateChannelHeader(TDMSFile, TDMS_Group, OneTimeStamp, channel);
            }
            return TDMS_Group;
        }

        /// <summary>
        /// Adds an optional per-channel time channel plus one data channel for each acquisition
        /// interpreter, and records each data channel under its data usage.
        /// </summary>
        private void CreateChannelHeader(Diadem.TdmsWrapper TDMSFile, Diadem.TDMS_ChannelGroup group, bool OneTimeStamp, ExportChannel channel)
        {
            string name = channel.Channel.Name;
            if (!OneTimeStamp)
            {
                channel.TimeChannel = group.addChannel("Time axis (" + name + ")", Diadem.CommonTdms.DDCDataType.DDC_Timestamp, "Time axis", "s", 1.0, 0.0, UInt64.MaxValue, false);
            }
            // A channel can carry several interpreters. Each becomes a separate TDMS data channel,
            // so one scope channel may map to several TDMS channels.
            AcquisitionInterpreter[] aus = channel.Channel.GetAcquisitionInterpreter();
            foreach (var au in aus)
            {
                UInt64 bitmask = UInt64.MaxValue;
                Double ScaleFactor = 1;
                Double offset = 0;
                // Without value scaling, data is written raw: scale factor 1, offset 0 and a
                // bitmask with all 64 bits set. With scaling, the interpreter supplies the mask,
                // and with units included the unit-aware scale result and offset result replace
                // the plain factor and offset.
                if (ScaleValues)
                {
                    bitmask = au.BitMask;
                    ScaleFactor = IncludeUnit ? au.ScaleResult : au.ScaleFactor;
                    offset = IncludeUnit ? au.OffsetResult : au.Offset;
                }
                // Names get a usage suffix only when there is more than one interpreter. A channel
                // "Speed" with two interpreters yields "Speed_" followed by each usage, while a
                // single interpreter keeps "Speed".
                string chName = aus.Length > 1 ? String.Format("{0}_{1}", name, au.Usage) : name;
                var c = AddTDMSDataChannelHeader(group, chName, au.Acquisition.DataType, au.Acquisition.Comment, IncludeUnit ? au.ResultingUnit.ToString() : null, ScaleFactor, offset, bitmask);
                // When units are wanted but values stay unscaled, the unit's own scale and offset
                // are stored as channel properties so that raw values can still be converted.
                if (IncludeUnit && !ScaleValues)
                {
                    c.AddProperty("Unit_Scalefactor", au.ResultingUnit.UnitScaleResult);
                    c.AddProperty("Unit_Offset", au.ResultingUnit.UnitOffsetResult);
                }
                // DisplayEvent_ExportChannel looks the TDMS channel up by this usage key. A second
                // interpreter with the same usage replaces the first entry.
                channel.Channels[au.Usage] = c;
            }
        }


        /// <summary>
        /// Add a channel to a TDMS group
        /// </summary>
        /// <param name="group">The current Group, where the channel should be added</param>
        /// <param name="chName">The name og the channel</param>
        /// <param name="dType">The output type of the channel</param>
        /// <param name="comment">The channel representative decription</param>
        /// <param name="sUnit"><b>Optinal:</b> userdefinde formating typ (null=the name of output type)</param>
        /// <param name="ScaleFactor"><b>Optinal:</b> Channel value multiplier (default = 1)</param>
        /// <param name="Offset"><b>Optinal:</b> Channel value offset (default = 0)</param>
        /// <param name="BitMask"><b>Optinal:</b> Bitmask</param>
        private Diadem.TDMS_Channel AddTDMSDataChannelHeader(Diadem.TDMS_ChannelGroup group, String chName, Scope2DataType dType, String comment, String sUnit = null, Double ScaleFactor = 1, Double Offset = 0, UInt64 BitMask = UInt64.MaxValue)
        {
            // With no unit given, the unit text is the data type name, except that BIT is labelled
            // "BOOLEAN".
            if (sUnit == null)
            {
                sUnit = dType.ToString();
                if (dType == Scope2DataType.BIT)
                {
                    sUnit = "BOOLEAN";
                }
            }
            // Maps scope types to TDMS storage types. BIT and UINT8 become UInt8, and INT8 is
            // widened to Int16. INT64 and all unsigned types of 16 bits and more are stored as
            // Double.
            switch (dType)
            {
                case Scope2DataType.BIT:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_UInt8, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.INT16:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Int16, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.INT32:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Int32, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.INT64:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Double, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.INT8:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Int16, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.REAL32:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Float, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.REAL64:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Double, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.UINT16:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Double, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.UINT32:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Double, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.UINT64:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_Double, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                case Scope2DataType.UINT8:
                    return group.addChannel(chName, Diadem.CommonTdms.DDCDataType.DDC_UInt8, comment, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                default:
                    break;
            }
            // Any data type not listed above yields null instead of a channel.
            return null;
        }
        
        /// <summary>
        /// Equals the sample time.
        /// </summary>
        /// <param name="channels">The channels.</param>
        private bool EqualSampleTime(List<ExportChannel> channels)
        {
            // Compares only the underlying scope channels, so the answer is the same as for the
            // plain channel list.
            return this.EqualSampleTime(channels.Select(x => x.Channel).ToList());
        }

        /// <summary>
        /// Equals the sample time.
        /// </summary>
        /// <param name="channels">The channels.</param>
        private bool EqualSampleTime(List<Channel> channels)
        {
            // The list must be non-empty because its first element is the reference. A single
            // channel gives true, and sample times of 1000, 1000 and 500 give false at the third
            // entry.
            uint t = GetSampleTimeFromChannel(channels[0]);
            for (int i = 1; i < channels.Count; i++)
            {
                if (t != GetSampleTimeFromChannel(channels[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Write down the Exportbuffer to file
        /// </summary>
        public override bool Export()
        {
            try
            {
                // The UTC time offset is a static setting on the wrapper and is set before the
                // export starts, because the wrapper's timestamp writing depends on it.
                InitExport();
                TwinCAT.Scope2.Export.Diadem.TdmsWrapper.UTCTimeOffset = GetTimeOffset();
                if (StartExport() == true)
                {
                    Informationhandler(String.Format(Resource.TDMSExporter_Export_TDMS_Export_to___0___succeeded_, FilePath));
                    return true;
                }
                else if (this.Canceled)
                {
                    // A canceled export removes the partly written files and returns false without
                    // raising an error.
                    this.DeleteFiles();
                }
                else
                {
                    // A failed export that was not canceled is turned into an exception, so it
                    // goes through the same delete-and-report path as any other error.
                    throw new ApplicationException(String.Format(Resource.TDMSExporter_Export_TDMS_Export_to___0___failed__Enable_tracing_for_more_informations_, FilePath));
                }
                return false;
            }
            catch (Exception ex)
            {
                this.DeleteFiles();
                this.Errorhandler(ex);
                return false;
            }
            finally
            {
                // DeleteFiles has already cleared the list on the failure and cancel paths, so
                // closing happens only for kept files. Clearing it afterwards leaves this instance
                // with no files to export again.
                if (this.ExportFiles != null)
                {
                    foreach (var file in ExportFiles.Select(x => x.TdmsFile))
                    {
                        file.TDMSFile_Close();
                    }
                    this.ExportFiles = null;
                }
            }
        }

        /// <summary>
        /// Left empty so that frames reach only the per-parameter handlers attached in DoExport.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            // The file export handler will performe itself
        }

        /// <summary>
        /// Main Export function
        /// </summary>
        /// <param name="worker">Exportworker</param>
        /// <param name="e">Export event parameters</param>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // Display groups and export parameters are created here, after the headers exist,
                // and the finally block removes them again whether the export succeeds or not.
                InitExportParameter();
                // A single file runs on the calling thread with no loop state; ExportSingleFile
                // handles the null state through its null-conditional Break call.
                if (this.ExportFiles.Count == 1)
                {
                    this.ExportSingleFile(ExportFiles[0], null);
                }
                else
                {
                    // Files are written concurrently, so breaked and Error are shared by all file
                    // tasks.
                    System.Threading.Tasks.Parallel.ForEach(ExportFiles, this.ExportSingleFile);
                }
                if (
                    this.breaked
                    ||
                    this.Error
                    )
                {
                    // An interrupted or failed run reports a false result through the event
                    // arguments, while the method itself still returns true.
                    e.Result = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                this.Errorhandler(new Exception(Resource.TDMSExporter_ExportInternal_Error_on_exporting_data_to_TDMS_format, ex));
                return false;
            }
            finally
            {
                RemoveExportParameter();
            }
        }

        /// <summary>
        /// Removes the display group of every parameter created for every file, the time-axis
        /// parameters included.
        /// </summary>
        private void RemoveExportParameter()
        {
            foreach (var file in ExportFiles)
            {
                foreach (ExportParameter param in file.GetExportParameters())
                {
                    this.RemoveGroup(param.dg);
                }
            }
        }

        private void InitExportParameter()
        {
            foreach (ExportFile file in ExportFiles)
            {
                foreach (ExportGroup group in file.Groups)
                {
                    // A group with a shared time axis gets its time parameter from the first
                    // channel. That channel's sample time stands for the whole group, since all
                    // its channels match.
                    if (group.TDMS_Group.OneTimeStamp)
                    {
                        group.ExportParameter = this.CreateTimeParameter(group.Channels[0], group);
                    }
                    foreach (ExportChannel channel in group.Channels)
                    {
                        channel.ExportParameter = this.CreateChannelParameter(channel);
                    }
                }
            }
        }

        /// <summary>
        /// Set by any file task when a parameter fails to export. It is never reset, so it covers
        /// the whole run.
        /// </summary>
        private bool breaked = false;

        /// <summary>
        /// Exports the parameters of one file in the order GetExportParameters yields them and
        /// saves the file once all of them have run.
        /// </summary>
        private void ExportSingleFile(ExportFile file, ParallelLoopState state)
        {
            try
            {
                foreach (ExportParameter param in file.GetExportParameters())
                {
                    // A failed parameter marks the run as broken and asks the parallel loop to
                    // stop starting further iterations. The remaining parameters of this file
                    // still run.
                    if (this.DoExport(param) == false)
                    {
                        this.breaked = true;
                        state?.Break();
                    }
                }
                file.TdmsFile.TDMSFile_Save();
            }
            catch (Exception ex)
            {
                breaked = true;
                // Only the first error of the run, when Error is not yet set, is reported in
                // detail together with the file it occurred in.
                if (!this.Error)
                {
                    this.Errorhandler(ex);
                    this.Errorhandler(new Exception(String.Format(Resource.CSVExporter_ExportInternal_Error_on_Export_Data_to___0____Export_will_be_canceled_, file.FilePath)));
                }
                this.Error = true;
            }
        }

        /// <summary>
        /// One output file: its path, its groups, and the TDMS wrapper that Init opens once the
        /// groups are final.
        /// </summary>
        private class ExportFile
        {
            public ExportFile(String FilePath)
            {
                this.FilePath = FilePath;
                this.Groups = new List<ExportGroup>();
            }

            /// <summary>
            /// Must run after all channels are assigned. It removes groups without channels and
            /// opens the wrapper only if any group is left, so TdmsFile stays null otherwise.
            /// </summary>
            internal void Init(String Name, String Author, String Title, bool IncludeActualTime)
            {
                this.Groups = this.Groups.Where(x => x.Channels.Count > 0).ToList();
                if (this.Groups.Count > 0)
                {
                    this.TdmsFile = new Diadem.TdmsWrapper(this.FilePath, Name, Author, Title, IncludeActualTime);
                }
            }

            internal Diadem.TdmsWrapper TdmsFile;
            internal List<ExportGroup> Groups;

            internal String FilePath { get; }

            /// <summary>
            /// Yields each group's time-axis parameter, present only for groups with a shared time
            /// axis, followed by that group's channel parameters. This is the order in which
            /// ExportSingleFile exports them.
            /// </summary>
            public IEnumerable<ExportParameter> GetExportParameters()
            {
                foreach (ExportGroup group in this.Groups)
                {
                    if (group.ExportParameter != null)
                    {
                        yield return group.ExportParameter;
                    }
                    foreach (ExportChannel channel in group.Channels)
                    {
                        yield return channel.ExportParameter;
                    }
                }
            }
        }

        /// <summary>
        /// State shared by a time-axis writer and a channel writer. It holds the TDMS time channel
        /// to append to, the newest timestamp written so far, and the event set after each handled
        /// frame.
        /// </summary>
        private class ExportPart
        {
            public Diadem.TDMS_Channel TimeChannel;
            public ExportParameter ExportParameter;
            public long LastTimeStamp;
            public AutoResetEvent ReadyEvent;
        }

        /// <summary>
        /// A TDMS group with its channels. Its TimeChannel and ExportParameter are set only when
        /// the group shares one time axis.
        /// </summary>
        private class ExportGroup : ExportPart
        {
            public Diadem.TDMS_ChannelGroup TDMS_Group;
            public String GroupName;
            public List<ExportChannel> Channels;
            public ExportGroup(String GroupName)
            {
                this.GroupName = GroupName;
                this.Channels = new List<ExportChannel>();
            }
        }

        /// <summary>
        /// One scope channel and its TDMS data channels keyed by data usage. Its TimeChannel stays
        /// null when the group has a shared time axis.
        /// </summary>
        private class ExportChannel : ExportPart
        {
            public Channel Channel { get; }
            public Dictionary<DataUsage, Diadem.TDMS_Channel> Channels;
            public ExportChannel(Channel Channel)
            {
                this.Channel = Channel;
                this.Channels = new Dictionary<DataUsage, Diadem.TDMS_Channel>();
            }
        }

        /// <summary>
        /// Everything DoExport hands to OrderSamples for one part, plus the handler that writes
        /// that part's frames.
        /// </summary>
        private class ExportParameter
        {
            internal DisplayGroup dg;
            internal AutoResetEvent ReadyEvent;
            internal uint SampleTime;
            internal float ProgressFactor;
            internal EventHandler<DisplayFrameEventArgs> handler;
        }

        /// <summary>
        /// The TDMS files to export
        /// </summary>
        private List<ExportFile> ExportFiles;

        /// <summary>
        /// The tdms author name
        /// </summary>
        private readonly String Author;

        /// <summary>
        /// The tdms title name
        /// </summary>
        private readonly String Title;

        /// <summary>
        /// The export property GroupLevel
        /// </summary>
        private readonly TDMSGroupBY GroupLevel;

        /// <summary>
        /// The export property FileLevel
        /// </summary>
        private readonly TDMSGroupBY FileLevel;

        /// <summary>
        /// Export property IncludeActualTime
        /// </summary>
        private readonly bool IncludeActualTime;

        /// <summary>
        /// Export property IncludeRecStartStop
        /// </summary>
        private readonly bool IncludeRecStartStop;

        /// <summary>
        /// Export property IncludeUnit
        /// </summary>
        private readonly bool IncludeUnit;

        /// <summary>
        /// Export property IncludeMinMax
        /// </summary>
        private readonly bool IncludeMinMax;

        /// <summary>
        /// Export property IncludeAllTimeLines
        /// </summary>
        private readonly bool IncludeAllTimeLines;

        /// <summary>
        /// The count of datachannel, which are to export
        /// </summary>
        private int ChannelCount = 0;

        /// <summary>
        /// Delete all files to clean up
        /// </summary>
        protected override void DeleteFiles()
        {
            // Deletes the file of every wrapper and clears the list, so the close loop in Export
            // finds nothing left to close.
            if (this.ExportFiles != null)
            {
                foreach (var file in this.ExportFiles.Select(x => x.TdmsFile))
                {
                    file.Delete();
                }
            }
            ExportFiles = null;
        }

        /// <summary>
        /// Validate the file path
        /// </summary>
        protected override void ValidatePath()
        {
            // Only the .tdms extension is passed to the base path check.
            base.ValidatePath(new[] { ".tdms" });
        }

        /// <summary>
        /// Builds the time-axis parameter of a group: an XT display group bound to the first client
        /// channel of the given channel, and a handler that writes into the group's shared time
        /// channel.
        /// </summary>
        private ExportParameter CreateTimeParameter(ExportChannel channel, ExportGroup group)
        {
            DisplayGroup dg = null;
            AutoResetEvent ReadyEvent = null;
            try
            {
                this.SetDisplayGroup(out dg, scopeDisplayModes.XT);

                ReadyEvent = new AutoResetEvent(false);
                UInt32 SampleTime = GetSampleTimeFromChannel(channel.Channel);

                group.ReadyEvent = ReadyEvent;
                // The start mark lies one sample before the start time so that the first sample
                // passes the "later than last" test. With a start of 1000 and a sample time of 10,
                // the mark is 990 and the sample at 1000 is written.
                group.LastTimeStamp = StartTime - SampleTime;
                // For all samples of the channel get the data...
                void handler(object sender, DisplayFrameEventArgs args) => this.DisplayEvent_ExportTimeAxis(group, sender, args);

                // Bind Channels
                BindChannel(dg, FindClientChannels(channel.Channel).First());

                // Every parameter gets the same progress share: the number of selected channels
                // divided by ChannelCount. For example, 5 selected channels with a ChannelCount of
                // 6 give about 0.83.
                return new ExportParameter()
                {
                    dg = dg,
                    ReadyEvent = ReadyEvent,
                    SampleTime = SampleTime,
                    ProgressFactor = (float)Channels.Count / (float)ChannelCount,
                    handler = handler
                };
            }
            catch (Exception ex)
            {
                // On failure the half-built display group and event are released before the
                // exception is passed on, since no parameter exists to clean them up later.
                if (dg != null) { this.RemoveGroup(dg); }
                ReadyEvent?.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// Exports the specified time parameter.
        /// </summary>
        /// <param name="Parameter">The Parameter.</param>
        private bool DoExport(ExportParameter Parameter)
        {
            // The handler is attached only for the duration of OrderSamples and detached in
            // finally. Frames arriving afterwards, or for other parameters sharing the event
            // source, no longer write into this part.
            try
            {
                Parameter.dg.DisplayEvent += Parameter.handler;
                return OrderSamples(Parameter.dg, Parameter.ReadyEvent, Parameter.SampleTime, Parameter.ProgressFactor);
            }
            finally
            {
                Parameter.dg.DisplayEvent -= Parameter.handler;
            }
        }

        /// <summary>
        /// Adds the Channels, which contains the measurement values.
        /// </summary>
        /// <param name="channel">The channel, which contains the date to plot</param>
        private ExportParameter CreateChannelParameter(ExportChannel channel)
        {
            // Like CreateTimeParameter, but the display group binds all of the channel's client
            // channels, using the display mode chosen for that channel, and the handler writes
            // data values.
            DisplayGroup dg = null;
            AutoResetEvent ReadyEvent = null;
            try
            {
                UInt32 SampleTime = GetSampleTimeFromChannel(channel.Channel);
                dg = CreateDisplayGroupForChannel(channel.Channel);

                ReadyEvent = new AutoResetEvent(false);

                channel.ReadyEvent = ReadyEvent;
                // Uses the same start mark of one sample before the start time, so the channel's
                // first sample is written.
                channel.LastTimeStamp = StartTime - SampleTime;
                // For all samples of the channel get the data...
                void handler(object sender, DisplayFrameEventArgs args) => this.DisplayEvent_ExportChannel(channel, sender, args);

                return new ExportParameter()
                {
                    dg = dg,
                    ReadyEvent = ReadyEvent,
                    SampleTime = SampleTime,
                    ProgressFactor = (float)Channels.Count / (float)ChannelCount,
                    handler = handler
                };
            }
            catch (Exception ex)
            {
                if (dg != null) { this.RemoveGroup(dg); }
                ReadyEvent?.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// Process the displayed data
        /// </summary>
        /// <param name="tag">Callback handle</param>
        /// <param name="sender">Sender of the display event</param>
        /// <param name="e">Display event parameters</param>
        private void DisplayEvent_ExportTimeAxis(ExportGroup tag, object sender, DisplayFrameEventArgs e)
        {
            // Frames that only refresh the time are ignored and, since this return comes before
            // the try, do not set the ready event.
            if (e.RefreshTimeOnly)
            {
                return;
            }
            try
            {
                long lasttime = tag.LastTimeStamp;
                for (int i = 0; i < e.ChannelFrames.Count; i++)
                {
                    var ef = e.ChannelFrames[i];
                    // Find start time int the data
                    int start = ef.Times.FindIndex(t => t > lasttime);
                    if (start >= 0)
                    {
                        // Any data available?
                        if (ef.Times.Count - start > 0)
                        {
                            tag.TimeChannel.AddChannelTimeValue(ef.Times, start);
                        }
                        // The mark moves to the frame's last time only when that time is newer. A
                        // frame whose times are all old leaves it unchanged, because the start
                        // index is then -1.
                        long last = ef.Times[ef.Times.Count - 1];
                        if (last > lasttime) { lasttime = last; }
                    }
                }

                tag.LastTimeStamp = lasttime;
            }
            catch (Exception ex)
            {
                // Errors are recorded on the shared Error flag instead of being rethrown, and the
                // finally block still wakes whoever waits on the ready event.
                this.Error = true;
                this.Errorhandler(new Exception(Resource.TDMSExporter_DisplayEvent_ExportTimeAxis_Writing_data_in_TDMS_format_failed_, ex));
            }
            finally
            {
                // Signal the enumerator that we finished
                tag.ReadyEvent.Set();
            }
        }

        private DisplayGroup CreateDisplayGroupForChannel(Channel channel)
        {
            List<ClientChannel> clientChannels = GetClientChannels(channel);

            // The display mode is derived from the channel and its client channels, which lets
            // array channels be read in array mode.
            SetDisplayGroup(out DisplayGroup dg, GetDisplayMode(channel, clientChannels));
            dg.BindChannel(clientChannels, -1);
            return dg;
        }

        /// <summary>
        /// Process the displayed data
        /// </summary>
        /// <param name="tag">Callback handle</param>
        /// <param name="sender">Sender of the display event</param>
        /// <param name="e">Display event parameters</param>
        private void DisplayEvent_ExportChannel(ExportChannel tag, object sender, DisplayFrameEventArgs e)
        {
            if (e.RefreshTimeOnly)
            {
                return;
            }

            // Senders that are not display groups are ignored, and the ready event is not set for
            // them.
            if (!(sender is DisplayGroup dg))
                return;

            try
            {
                long lasttime = tag.LastTimeStamp;

                for (int i = 0; i < e.ChannelFrames.Count; i++)
                {
                    var ef = e.ChannelFrames[i];
                    // An array-mode frame without timestamps is treated as an error and reported
                    // with the scope server version message.
                    if (
                        ef.Times.Count == 0
                        &&
                        dg.DisplayMode == scopeDisplayModes.ARRAY
                        )
                    {
                        throw new InvalidOperationException(Resource.Export_Error_ScopeServerVersion);
                    }
                    // Find start time int the data
                    int start = ef.Times.FindIndex(t => t > lasttime);
                    if (start >= 0)
                    {
                        // Any data available?
                        if (ef.Times.Count - start > 0)
                        {
                            // Only channels without a shared group time axis own a time channel,
                            // and their times are appended from the same start index as their
                            // values.
                            if (tag.TimeChannel != null)
                            {
                                tag.TimeChannel.AddChannelTimeValue(ef.Times, start);
                            }
                            foreach (DataUsage du in tag.Channel.GetDataUsages())
                            {
                                // A value is written only when the usage has a TDMS channel, a
                                // matching client channel exists, and the frame carries values for
                                // that client channel. Values are cut at the same start index as
                                // the times, which keeps both in step.
                                if (tag.Channels.TryGetValue(du, out var Channel) && this.TryFindClientChannel(tag.Channel, du, out var clientChannel) && ef.SingleFrames.TryGetValue(clientChannel, out var val))
                                {
                                    Channel.addChannelValues(val?.Values?.ToArray(), start);
                                }
                            }
                        }
                        long last = ef.Times[ef.Times.Count - 1];
                        if (last > lasttime) { lasttime = last; }
                    }
                }
                // The updated mark is stored once after all frames, so the next display event
                // continues right after the newest time written here.
                tag.LastTimeStamp = lasttime;
            }
            catch (Exception ex)
            {
                this.Error = true;
                this.Errorhandler(new Exception(Resource.TDMSExporter_DisplayEvent_ExportTimeAxis_Writing_data_in_TDMS_format_failed_, ex));
            }
            finally
            {
                // Signal the enumerator that we finished
                tag.ReadyEvent.Set();
            }
        }
    }
}
