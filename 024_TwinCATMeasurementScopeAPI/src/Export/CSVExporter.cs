/*
 * Exports scope channel data to one CSV or text file. Each channel is first written into its own
 * temporary file in parallel, and those files are then merged row by row beneath a header. The
 * constructor runs a short probe block on one reference channel to move StartTime back to the
 * earliest delivered timestamp, then switches the display event handler to data mode and creates
 * one temp file per channel. ExportInternal gives each channel its own display group, and
 * DisplayEvent_Data routes that group's frames through DGChannels into the matching temp file.
 * CopyTempFiles then writes the header and joins one line from each file per row until every file
 * reports finished.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.Scope.API.Helper;

using static TwinCAT.Measurement.Scope.API.Export.ChannelExtension;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.Scope.API.Model;
using Channel = TwinCAT.Measurement.Scope.API.Model.Channel;
using MarkerControlStyle = TwinCAT.Measurement.Scope.API.Model.MarkerControlStyle;
using TwinCAT.Measurement.ProjectBase;
using TriggerGroup = TwinCAT.Measurement.Scope.API.Model.TriggerGroup;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class CSVExporter : ParallelScopeExporter
    {
        /// <summary>
        /// Field separator used between cells, in header lines, in trigger rows and in marker
        /// tables; a blank switches the common header to its quoted variant.
        /// </summary>
        protected char Seperator;
        /// <summary>
        /// Count of temp files that raised FinishedChanged; the merge loop in CopyTempFiles runs
        /// until it equals the channel count, and InitFileStream resets it to zero.
        /// </summary>
        protected int ChannelsReady;
        /// <summary>
        /// Separator between array elements inside one cell, handed to the array temp file types.
        /// </summary>
        private char ArraySeperator;
        /// <summary>
        /// Only NumberDecimalSeparator is set from the configuration; WriteRow also uses it to
        /// decide how marker table values are rewritten.
        /// </summary>
        protected NumberFormatInfo nfi;
        private HeaderKonfig header;
        private Timelines IncludedTimestamps;
        private InterpolationMode Interpolation;
        /// <summary>
        /// One temp file per exported channel, keyed by the channel object; CopyTempFiles reads
        /// them in Channels order, not in dictionary order.
        /// </summary>
        protected ConcurrentDictionary<Channel, CSVTempFile> Files;
        /// <summary>
        /// Maps each per-channel display group to its channel so display events can find the temp
        /// file to write; entries are removed when the groups are removed after the parallel
        /// export.
        /// </summary>
        private ConcurrentDictionary<DisplayGroup, Channel> DGChannels;
        /// <summary>
        /// Holds DisplayEvent_SetTime during the constructor's probe block and DisplayEvent_Data
        /// afterwards; DisplayEvent invokes whichever is set.
        /// </summary>
        private readonly DisplayEventDelegate displayEventDelegate;
        /// <summary>
        /// The temp file whose line ends an output row; CopyTempFiles writes no separator after it
        /// and skips the files that follow it.
        /// </summary>
        protected CSVTempFile lastTempFile;
        private bool ContainEOF;
        private bool IncludeTriggerInfos;
        private bool ShouldSortChannels;
        private bool FullTimeStamp;
        private bool IncludeMarkerWindow;
        private List<MarkerControlStyle> MarkerTables;
        private bool MTOnlyIncludedChannels;
        private bool MTOnlyIncludedMarker;
        private bool AdditionalEmptyLine;
        private bool AdditionalArraySeperator;
        

        /// <summary>
        /// Any exception is reported through Errorhandler and rethrown, so a half-built exporter is
        /// never returned.
        /// </summary>
        public CSVExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            try
            {
                // When sorting is on, the reference channel is whatever ends up at index 0 after
                // the sort; otherwise the loop below picks the channel with the smallest sample
                // time, the first one winning on ties.
                if (ShouldSortChannels) SortChannels();
                displayEventDelegate = DisplayEvent_SetTime;
                Channel groupRef = Channels[0];
                if (!ShouldSortChannels)
                    foreach (Channel item in Channels)
                        if (GetSampleTimeFromChannel(groupRef) > GetSampleTimeFromChannel(item))
                            groupRef = item;
                // Probe: a single-value group bound to the reference channel's first scope
                // channel, 100 samples wide; for example a sample time of 10 gives a display width
                // of 1000 in sample-time units. DisplayEvent_SetTime handles the resulting frames
                // and may lower StartTime.
                SetDisplayGroup(scopeDisplayModes.SingleValue);
                BindChannel(groupRef.ScopeChannels.First());
                SamplesPerBlock = 100;
                dg.SetDisplayWidth(SamplesPerBlock * GetSampleTimeFromChannel(groupRef), (uint)SamplesPerBlock);
                OrderBlock(0, GetSampleTimeFromChannel(groupRef));
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw ex;
            }
            finally
            {
                // Runs even when the probe fails: the configured block size is restored, the probe
                // group removed and the handler switched, so later frames go to the temp files.
                SamplesPerBlock = ExportKonfig.SamplesPerBlock;
                RemoveGroup();
                displayEventDelegate = DisplayEvent_Data;
            }
            try
            {
                // Temp files are created only after the probe, so the StartTime they receive
                // already includes any correction made by the probe.
                InitFileStream();
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw ex;
            }

        }

        protected override string DirectoryName
        {
            get => base.DirectoryName;
            // Exports go into a subfolder named after FileName. If that folder exists and holds
            // files, FileName(1), FileName(2) and so on are tried up to FileName(99). For example,
            // with "run" full and "run(1)" missing, "run(1)" is used. After the last attempt that
            // candidate is used as it is.
            set
            {
                string pathName = Path.Combine(value, FileName);
                for (int i = 1; i < 100 && Directory.Exists(pathName) && Directory.GetFiles(pathName).Length > 0; i++)
                {
                    pathName = Path.Combine(value, $"{FileName}({i})");
                }
                base.DirectoryName = pathName;
            }
        }

        /// <summary>
        /// Can be called again: earlier temp files are disposed and dropped before a fresh set is
        /// made in Channels order, so the last channel's file becomes lastTempFile.
        /// </summary>
        protected virtual void InitFileStream()
        {
            ChannelsReady = 0;
            lastTempFile = null;
            if (Files != null)
            {
                foreach (var item in Files)
                {
                    item.Value.Dispose();
                }
                Files.Clear();
            }
            Files = new ConcurrentDictionary<Channel, CSVTempFile>();
            // With FullTimeStamp the temp files get 0 as start time instead of the export start,
            // so their timestamps are not shifted by StartTime.
            long StartTime = FullTimeStamp ? 0 : this.StartTime;
            uint lastSampleTime = 0;
            // The smallest sampling rate over all channels is the common base; each file's
            // SamplingFactor relates that base to its own channel's rate.
            var samplingRate = SamplingRate.MinOrDefault(Channels.Select(x => GetSamplingRate(x))).Short();
            foreach (Channel channel in Channels)
            {
                CSVTempFile file = CreateTempfile(StartTime, channel);
                file.FinishedChanged += File_FinishedChanged;
                // lastSampleTime carries over between iterations, so with OnePerSampleTime only
                // the first channel of each run of equal sample times gets its own timeline.
                file.IsExtended = IsExtended(channel, ref lastSampleTime);
                file.SamplingFactor = new SamplingFactor(samplingRate, GetSamplingRate(channel).Short());
                // A channel listed twice fails here and aborts with an exception.
                if (!Files.TryAdd(channel, file))
                    throw new Exception(Resource.CSVExporter_InitFileStream_Error_on_creating_temp_Files);
                lastTempFile = file;
            }
        }

        private CSVTempFile CreateTempfile(long StartTime, Channel channel)
        {
            var file = CreateTempfile(channel);
            // Files.Count is read before this file is added, so it is the zero-based position of
            // the channel in the export order.
            file.Initialize(channel, DirectoryName, Files.Count, Seperator
                , nfi, ScaleValues, header.IncludeUnit()
                , StartTime, EndTime
                , FindClientChannel, Interpolation
                , ChannelExtension.GetDataUsages(channel)
                );
            return file;
        }
        /// <summary>
        /// The file type follows the channel shape: two acquisitions give an XY file, three an XYZ
        /// file, an array channel an array file (with the extra separator if configured), and
        /// anything else a plain file.
        /// </summary>
        private CSVTempFile CreateTempfile(Channel channel)
        {
            if(channel.ContainedAcquisitions.Count() == 2)
            {
                return new CSVXYTempFile();
            }
            else if (channel.ContainedAcquisitions.Count() == 3)
            {
                return new CSVXYZTempFile();
            }
            else
            {
                if (channel.IsArrayChannel())
                {
                    if (AdditionalArraySeperator)
                        return new CSVArrayAddSepTempFile(ArraySeperator);
                    return new CSVArrayTempFile(ArraySeperator);
                }
                return new CSVTempFile();
            }

        }

        /// <summary>
        /// All gives every channel a timeline and None gives none. OnePerSampleTime compares with
        /// the previous channel's sample time, starting from 0: sample times 1, 1, 2 yield true,
        /// false, true. Any other mode falls through to true.
        /// </summary>
        private bool IsExtended(Channel channel, ref uint lastSampleTime)
        {
            switch (IncludedTimestamps)
            {
                case Timelines.All:
                    return true;
                case Timelines.None:
                    return false;
                case Timelines.OnePerSampleTime:
                    uint SampleTime = GetSampleTimeFromChannel(channel);
                    if (SampleTime == lastSampleTime)
                        return false;
                    else
                    {
                        lastSampleTime = SampleTime;
                        return true;
                    }

            }
            return true;
        }
        /// <summary>
        /// CompareSampleTimes decides the order; the header columns, file order and merge order all
        /// follow this list.
        /// </summary>
        private void SortChannels()
        {
            Channels.Sort((x, y) => CompareSampleTimes(x, y));
        }
        /// <summary>
        /// Every finish bumps ChannelsReady. lastTempFile is then moved to the last unfinished file
        /// in channel order, so finished trailing files drop out of each row; if all files are
        /// finished it keeps its old value.
        /// </summary>
        protected void File_FinishedChanged(object sender, EventArgs e)
        {
            ChannelsReady++;
            foreach (Channel channel in Channels)
            {
                if (!Files[channel].Finished)
                {
                    lastTempFile = Files[channel];
                }
            }
        }

        protected override void InitParams(ExportConfiguration ExportKonfig)
        {
            base.InitParams(ExportKonfig);
            InitParams(ExportKonfig.Format_Properties);
        }
        /// <summary>
        /// Only CSVProperties are accepted; anything else raises ArgumentException.
        /// </summary>
        protected virtual void InitParams(FormatProperties properties)
        {
            if (properties is CSVProperties sConfig)
            {
                Seperator = sConfig.SeperatorChar;
                ArraySeperator = sConfig.ArraySeperatorChar;
                IncludedTimestamps = sConfig.TimelineMode;
                Interpolation = sConfig.Interpolation;
                ContainEOF = sConfig.ContainEOF;
                IncludeTriggerInfos = sConfig.IncludeTriggerInfos;
                // DGChannels is created here rather than in the constructor and is filled later by
                // the parameterless InitParams overload.
                DGChannels = new ConcurrentDictionary<DisplayGroup, Channel>();
                ShouldSortChannels = sConfig.SortChannels;
                FullTimeStamp = sConfig.FullTimeStamp;

                MarkerTables = new List<MarkerControlStyle>();
                MTOnlyIncludedMarker = sConfig.MarkerTableOnlyIncludedMarker;
                MTOnlyIncludedChannels = sConfig.MarkerTableOnlyIncludedChannels;
                AdditionalEmptyLine = sConfig.AdditionalEmptyLine;
                AdditionalArraySeperator = sConfig.AdditionalArraySeperator;
                // With GroupSelect.All every marker style of the first marker container is taken;
                // otherwise only styles whose name is in sConfig.MarkerTables. No container means
                // no tables.
                if (sConfig.IncludeMarkerTables != GroupSelect.None)
                {
                    MarkerContainer container = Project.FirstOrDefault<MarkerContainer>();
                    if (container != null)
                    {
                        foreach (MarkerControlStyle markerControlStyle in container.GetSubMember<MarkerControlStyle>())
                        {
                            if (sConfig.IncludeMarkerTables == GroupSelect.All || sConfig.MarkerTables.Contains(markerControlStyle.Name))
                                MarkerTables.Add(markerControlStyle);
                        }
                    }
                }
                // Marker tables are written only when at least one style was selected.
                IncludeMarkerWindow = MarkerTables.Count > 0;
                nfi = new NumberFormatInfo() { NumberDecimalSeparator = sConfig.DecimalMark };
                header = sConfig.HeaderKonfiguration;
            }
            else
                throw new ArgumentException(Resource.CSVExporter_InitParams_Invalid_ExportKonfiguration, "ExportKonfig");
        }
        protected override void ValidatePath()
        {
            ValidatePath(new string[] { ".csv", ".txt" });
        }
        /// <summary>
        /// Never throws: a timeout or other failure is raised inside the try and turned into a
        /// false result by the catch, which also deletes the output files.
        /// </summary>
        public override bool Export()
        {
            try
            {
                InitExport();
                bool? isExported = StartExport();
                // True means the export finished; null or false means it was canceled or failed,
                // which the flags below tell apart.
                if (isExported == true)
                    return true;
                if (Canceled)
                    DeleteFiles();
                else
                {
                    if (TimeOut)
                        throw new TimeoutException(string.Format(Resource.CSVExporter_Export_A_Timeout_has_occured_during_the_Export_to___0__, FilePath));
                    else
                        throw new ApplicationException(string.Format(Resource.CSVExporter_Export_CSV_Export_to___0___failed__Enable_tracing_for_more_informations_, FilePath));
                }
                return false;
            }
            catch (Exception ex)
            {
                DeleteFiles();
                Errorhandler(ex);
                return false;
            }
            finally
            {
                // Temp files are always disposed. The export folder is removed only if it ends up
                // with neither files nor subfolders, for example after a cancel.
                if (Files != null)
                {
                    foreach (var file in Files)
                    {
                        file.Value.Dispose();
                    }
                }
                if (Directory.Exists(DirectoryName) && Directory.GetFiles(DirectoryName).Length == 0 && Directory.GetDirectories(DirectoryName).Length == 0)
                {
                    Directory.Delete(DirectoryName);
                }
            }
        }
        /// <summary>
        /// The channel header comes last so that it sits directly above the data rows; the trigger
        /// and marker blocks are written between the common header and the channel header.
        /// </summary>
        protected virtual void WriteHeader(StreamWriter writer)
        {
            if (header != HeaderKonfig.None) WriteCommonHeader(writer);
            if (IncludeTriggerInfos) WriteTriggerInfos(writer);
            if (IncludeMarkerWindow) WriteMarkerTables(writer);

            if (header != HeaderKonfig.None) WriteChannelHeader(writer);
        }


        /// <summary>
        /// Returning on cancel still closes the stream through using, but leaves out the EOF line
        /// and the success message.
        /// </summary>
        private void CopyTempFiles()
        {
            using (ExportStream = File.Create(FilePath, FileBufferSize))
            using (StreamWriter writer = new StreamWriter(ExportStream))
            {
                WriteHeader(writer);
                AddProgress(1);
                if (Cancel()) return;
                foreach (var item in Files)
                {
                    // Each temp file is positioned relative to StartTime before the merge starts.
                    item.Value.InitReading(StartTime);
                }
                List<CSVTempFile> orderedfiles = Channels.Select(x => Files[x]).ToList();
                // One output row per pass: a line is read from each file up to lastTempFile, with
                // separators between them. With channels A, B, C where only C has finished,
                // lastTempFile is B and the row is A's line, separator, B's line.
                while (ChannelsReady < Channels.Count)
                {
                    foreach (CSVTempFile file in orderedfiles)
                    {
                        if (file == lastTempFile)
                        {
                            writer.Write(file.ReadLine());
                            break;
                        }
                        else
                        {
                            writer.Write(file.ReadLine());
                            writer.Write(Seperator);
                        }
                    }
                    writer.WriteLine();
                    if (Cancel()) return;
                }
                if (ContainEOF)
                    writer.WriteLine("EOF");
                Informationhandler(string.Format(Resource.CSVExporter_CopyTempFiles_CSV_Export_to___0___succeeded_, FilePath));
            }
        }
        /// <summary>
        /// Returns false without writing the final file when any channel failed or broke off; only
        /// a complete run reaches CopyTempFiles.
        /// </summary>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool breaked;
            try
            {
                breaked = false;
                List<ParallelForeachParam> arr = InitParams();
                try
                {
                    // breaked is shared by all iterations through the closure, so one failing
                    // channel marks the whole export as broken.
                    Parallel.ForEach(arr, delegate (ParallelForeachParam param, ParallelLoopState state)
                    {
                        ExportParallel(e, param, state, ref breaked);
                    });
                }
                finally
                {
                    // Runs even if the parallel loop throws, so no per-channel display group stays
                    // registered with the client or in DGChannels.
                    foreach (DisplayGroup dg in arr.Select(x => x.dg))
                    {
                        RemoveGroup(dg);
                        DGChannels.TryRemove(dg, out _);
                    }
                }
                if (breaked)
                {
                    return false;
                }
                CopyTempFiles();
                return true;
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                Errorhandler(ex);
                return false;
            }
        }
        /// <summary>
        /// Only the first error is reported in detail, together with the cancel message; later ones
        /// just set the flags. On success the method waits until the temp file has finished writing
        /// before the iteration ends.
        /// </summary>
        private void ExportParallel(DoWorkEventArgs e, ParallelForeachParam param, ParallelLoopState state, ref bool breaked)
        {
            try
            {
                if (!ExportChannel(param))
                {
                    breaked = true;
                    e.Result = false;
                    // Break stops new iterations from starting, while ones already running finish.
                    state.Break();
                }
                else
                {
                    param.File.WaitForWriting();
                }
            }
            catch (Exception ex)
            {
                if (!Error)
                {
                    Errorhandler(ex);
                    Errorhandler(new Exception(string.Format(Resource.CSVExporter_ExportInternal_Error_on_Export_Data_to___0____Export_will_be_canceled_, FilePath)));
                }
                Error = true;
                breaked = true;
                return;
            }
        }

        /// <summary>
        /// Builds one display group per channel in the display mode that fits its client channels.
        /// Each group's frame is SamplesPerBlock samples wide; for example 1000 samples at sample
        /// time 10 gives a width of 10000.
        /// </summary>
        private List<ParallelForeachParam> InitParams()
        {
            List<ParallelForeachParam> arr = new List<ParallelForeachParam>();
            DisplayGroup dgTemp = null;
            try
            {
                foreach (Channel channel in Channels)
                {
                    List<ClientChannel> cChannels = GetClientChannels(channel);
                    SetDisplayGroup(out dgTemp, GetDisplayMode(channel, cChannels));

                    dgTemp.BindChannel(cChannels);
                    if (dgTemp == null || !DGChannels.TryAdd(dgTemp, channel))
                    {
                        throw new ApplicationException(Resource.CSVExporter_InitParams_Error_on_initializing_DisplayGroup_for_ChannelExport_);
                    }
                    uint sampleTime = GetSampleTimeFromChannel(channel);
                    dgTemp.SetFrameWidth(SamplesPerBlock * sampleTime, (uint)SamplesPerBlock);
                    ParallelForeachParam param = new ParallelForeachParam()
                    {
                        channel = channel,
                        dg = dgTemp,
                        File = Files[channel]
                    };
                    arr.Add(param);
                    // Cleared after the group is stored in arr, so the catch block never removes
                    // the same group twice.
                    dgTemp = null;
                }
            }
            catch (Exception ex)
            {
                // Groups already created are removed from the client before rethrowing; the
                // current half-set-up group is removed as well when it exists.
                if (ActiveClient != null)
                {
                    if (dgTemp != null)
                        ActiveClient.RemoveGroup(dgTemp.ClientHandle);
                    foreach (ParallelForeachParam item in arr)
                    {
                        if (item.dg != null)
                            ActiveClient.RemoveGroup(item.dg.ClientHandle);
                    }
                }
                throw ex;
            }
            return arr;
        }
        private bool ExportChannel(ParallelForeachParam param)
        {
            // Single-value groups use OrderArraySamples and all others OrderSamples. The file's
            // ReadyEvent is passed so that the writing side can release the ordering loop.
            if (param.dg.DisplayMode == scopeDisplayModes.SingleValue)
                return OrderArraySamples(param.dg, param.File.ReadyEvent, GetSampleTimeFromChannel(param.channel), 0.95f);
            return OrderSamples(param.dg, param.File.ReadyEvent, GetSampleTimeFromChannel(param.channel), 0.95f);
        }

        /// <summary>
        /// The file times are read as Windows file times (100 ns ticks) and shown both raw and as
        /// local long date plus time to the millisecond.
        /// </summary>
        private void WriteCommonHeader(StreamWriter writer)
        {
            if (Seperator == ' ')
            {
                WriteCommonHeaderBlankSep(writer);
                return;
            }

            writer.WriteLine($"Name{Seperator}{ScopeName}{Seperator}");
            writer.WriteLine($"File{Seperator}{FilePath}{Seperator}");
            DateTime st = DateTime.FromFileTime(StartTime);
            string stDate = st.ToLongDateString();
            string stTime = st.ToString("HH:mm:ss.fff");
            writer.WriteLine($"Starttime of export{Seperator}{StartTime}{Seperator}{stDate}{Seperator}{stTime}");
            DateTime et = DateTime.FromFileTime(EndTime);
            string etDate = et.ToLongDateString();
            string etTime = et.ToString("HH:mm:ss.fff");
            writer.WriteLine($"Endtime of export{Seperator}{EndTime}{Seperator}{etDate}{Seperator}{etTime}");
            writer.WriteLine();
            writer.Flush();
        }
        /// <summary>
        /// One line for each single entry of the header configuration, with each channel's part
        /// in the order of the channels; XYScaling is an option, not a line.
        /// </summary>
        private void WriteChannelHeader(StreamWriter writer)
        {
            foreach (HeaderKonfig line in Enum.GetValues(typeof(HeaderKonfig)))
            {
                // Skips None and XYScaling, flags missing from header, and combined enum values: a
                // value with more than one bit set fails line & (line - 1) == 0, for example 6 & 5
                // = 4, while 4 & 3 = 0 passes.
                if (line == HeaderKonfig.None || line == HeaderKonfig.XYScaling || (line & (line - 1)) != 0 || (header & line) != line)
                    continue;
                writer.WriteLine(string.Join(Seperator.ToString(), Channels.Select(channel => Files[channel].GetProperty(line))));
            }
            writer.Flush();
        }

        /// <summary>
        /// Used when the separator is a blank: text that may contain spaces, such as names, paths
        /// and the long date, is quoted so each value stays one field.
        /// </summary>
        private void WriteCommonHeaderBlankSep(StreamWriter writer)
        {
            writer.WriteLine($"Name \"{ScopeName}\" ");
            writer.WriteLine($"File \"{FilePath}\" ");
            DateTime st = DateTime.FromFileTime(StartTime);
            string stDate = st.ToLongDateString();
            string stTime = st.ToString("HH:mm:ss.fff");
            writer.WriteLine($"\"Starttime of export\" {StartTime} \"{stDate}\" {stTime} ");
            DateTime et = DateTime.FromFileTime(EndTime);
            string etDate = et.ToLongDateString();
            string etTime = et.ToString("HH:mm:ss.fff");
            writer.WriteLine($"\"Endtime of export\" {EndTime} \"{etDate}\" {etTime} ");
            writer.WriteLine();
            writer.Flush();
        }
        /// <summary>
        /// The trigger column header is written even when there is no trigger module, in which case
        /// no rows follow it.
        /// </summary>
        private void WriteTriggerInfos(StreamWriter writer)
        {
            TriggerModule mod = Project.TriggerModule;
            WriteTriggerHeader(writer);
            if (mod != null)
                foreach (TriggerGroup group in mod.SubMember.OfType<TriggerGroup>())
                {
                    WriteTriggerInfos(writer, group);
                }
        }

        private void WriteTriggerHeader(StreamWriter writer)
        {
            writer.WriteLine();
            writer.WriteLine($"{"TriggerGroup"}{Seperator}{"Count"}{Seperator}{"ReleaseTime"}{Seperator}{"Comment"}{Seperator}");
        }
        private void WriteTriggerInfos(StreamWriter writer, TriggerGroup group)
        {
            // Only releases inside the export window, with both ends inclusive, are listed.
            foreach (TriggerReleaseInfo info in group.GetTriggerReleaseInfos().Where(x => x.ReleaseTime >= StartTime && x.ReleaseTime <= EndTime))
            {
                writer.Write(group.Name);
                writer.Write(Seperator);
                WriteTriggerInfo(writer, info);
                writer.WriteLine();
            }
        }
        private void WriteTriggerInfo(StreamWriter writer, TriggerReleaseInfo info)
        {
            writer.Write(info.ReleaseCount);
            writer.Write(Seperator);
            // The release time is given relative to StartTime, divided by 10000 to turn 100 ns
            // ticks into milliseconds: 25,000,000 ticks after the start gives 2500.
            writer.Write((info.ReleaseTime - StartTime) / 10000d);
            writer.Write(Seperator);
            writer.Write(info.Comment);
            writer.Write(Seperator);
        }
        private void WriteMarkerTables(StreamWriter writer)
        {
            foreach (var style in MarkerTables)
            {
                WriteMarkerTable(writer, style);
            }
        }
        /// <summary>
        /// A table is written only if at least one row and one column pass the inclusion checks;
        /// otherwise not even its blank line appears.
        /// </summary>
        private void WriteMarkerTable(StreamWriter writer, MarkerControlStyle Style)
        {
            MarkerTableVM vM = new MarkerTableVM(Project, Style);
            if (CheckTableVM(vM))
            {
                writer.WriteLine();
                WriteTableColumnHeader(writer, vM);
                foreach (MarkerTable_RowVM row in vM.Rows.Where(x => CheckRow(x)))
                {
                    WriteRow(writer, row);
                }
            }
        }

        private void WriteRow(StreamWriter writer, MarkerTable_RowVM row)
        {
            WriteMarkerTableContainer(writer, row.ElementSelector.ReferencedMember);
            foreach (CellValue value in row.Values.Where(x => CheckValue(x)))
            {
                writer.Write(Seperator);
                // The value's decimal mark is made to match nfi, and any separator character left
                // is replaced by '_'. With decimal "," and separator ',', "1.5" becomes "1,5" and
                // then "1_5"; with decimal "." and separator ';', "1,5" becomes "1.5".
                if (nfi.NumberDecimalSeparator == ".")
                    writer.Write(value.Value.Replace(',', '.').Replace(Seperator, '_'));
                else
                    writer.Write(value.Value.Replace('.', ',').Replace(Seperator, '_'));
            }
            writer.WriteLine();
        }
        /// <summary>
        /// A cell is written only if both its channel and its marker selection pass the inclusion
        /// checks.
        /// </summary>
        private bool CheckValue(CellValue value)
        {
            return CheckElementSelection(value.ChannelSelector)
                && CheckElementSelection(value.MarkerSelector);

        }
        private void WriteTableColumnHeader(StreamWriter writer, BaseMarkerTableVM table)
        {

            // The first header cell is the table's name, with separators replaced so it stays one
            // cell.
            writer.Write(table.ControlStyle.Name.Replace(Seperator, '_'));
            foreach (CC_ElementChooser col in table.Columns.OfType<CC_ElementChooser>().
                Where(x => CheckColumn(x)))
            {
                writer.Write(Seperator);
                WriteMarkerTableContainer(writer, col.ElementSelector.ReferencedMember);
            }
            writer.WriteLine();
        }

        /// <summary>
        /// The position placeholder is written as "Position", a single element as its name, and a
        /// pair as "first - second"; any other container type writes nothing.
        /// </summary>
        private void WriteMarkerTableContainer(StreamWriter writer, MarkerTable_Container Container)
        {
            if (Container is MarkerTable_SingleContainer SingleContainer)
            {
                if (SingleContainer.GuidUsedValue == OneElementSelection_VM.PositionPlaceholderGuid)
                {
                    writer.Write("Position");
                    return;
                }
                writer.Write(SingleContainer.UsedValue.Name.Replace(Seperator, '_'));
                return;
            }
            if (Container is MarkerTable_PairContainer Pair)
            {
                writer.Write(MarkerTable_PairContainerToString(Pair));
            }
            return;
        }
        private string MarkerTable_PairContainerToString(MarkerTable_PairContainer Container)
        {
            return (Container.FirstElement.Name + " - " + Container.SecondElement.Name).Replace(Seperator, '_');
        }
        private bool CheckTableVM(BaseMarkerTableVM VM)
        {
            return VM.Rows.Where(x => CheckRow(x)).Any() &&
                   VM.Columns.Where(x => CheckColumn(x)).Any();
        }
        private bool CheckRow(MarkerTable_RowVM Row)
        {
            return CheckElementSelection(Row.ElementSelector);
        }
        private bool CheckColumn(ColumnConfig Column)
        {
            // Only element chooser columns can qualify; a missing selector yields null, which
            // CheckMarkerTableContainer rejects.
            return Column is CC_ElementChooser chooser ? CheckMarkerTableContainer(chooser.ElementSelector?.ReferencedMember) : false;
        }
        private bool CheckElementSelection(ElementSelectionVM elementSelectionVM)
        {
            // False for a null selection or when the referenced member is not a marker table
            // container.
            return elementSelectionVM?.ReferencedMember is MarkerTable_Container container && CheckMarkerTableContainer(container);
        }
        private bool CheckMarkerTableContainer(MarkerTable_Container markerTable_Container)
        {
            // The position placeholder always qualifies; a pair qualifies only if both of its
            // elements do.
            if (markerTable_Container is MarkerTable_SingleContainer Single)
            {
                if (Single.GuidUsedValue == OneElementSelection_VM.PositionPlaceholderGuid)
                {
                    return true;
                }
                return CheckElement(Single.UsedValue);
            }
            if (markerTable_Container is MarkerTable_PairContainer Pair)
            {
                return CheckElement(Pair.FirstElement) && CheckElement(Pair.SecondElement);
            }
            return false;
        }

        /// <summary>
        /// With the "only included" options off, interpreters, time markers and channels always
        /// pass. With them on, an interpreter must belong to an exported channel, a marker must lie
        /// inside StartTime..EndTime inclusive, and a channel must be exported. Other member types
        /// never pass.
        /// </summary>
        private bool CheckElement(MeasurementMemberBase Element)
        {
            if (Element is AcquisitionInterpreter Interpreter)
            {
                return !MTOnlyIncludedChannels ||  Channels.Any(x => x.Contains(Interpreter));
            }
            if (Element is TimeMarker Timemarker)
            {
                return !MTOnlyIncludedMarker || (Timemarker.TimePosition >= StartTime && Timemarker.TimePosition <= EndTime);
            }
            if (Element is Channel channel)
            {
                return !MTOnlyIncludedChannels ||  Channels.Contains(channel);
            }
            return false;
        }

        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            displayEventDelegate?.Invoke(sender, e);
        }
        //Evaluates the start time of the export.
        private void DisplayEvent_SetTime(object sender, DisplayFrameEventArgs e)
        {
            if (e.RefreshTimeOnly) return;
            try
            {
                int maxTimestamps = 0;
                foreach (DisplayFrameEventArgs.ChannelFrame frame in e.ChannelFrames)
                {
                    if (frame.Times.Count > maxTimestamps)
                        maxTimestamps = frame.Times.Count;
                }
                if (maxTimestamps != 0)
                {
                    // StartTime only ever moves earlier, to the first timestamp of the first
                    // channel frame.
                    long newStartTime = e.ChannelFrames[0].Times[0];
                    if (newStartTime < StartTime)
                        StartTime = newStartTime;
                }
            }
            finally
            {
                ReadyEvent.Set();
            }
        }
        /// <summary>
        /// Frames from groups no longer in DGChannels are dropped. A single-value frame without
        /// timestamps is treated as an error.
        /// </summary>
        private void DisplayEvent_Data(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                if (sender is DisplayGroup DG)
                {
                    if (e.RefreshTimeOnly) return;
                    foreach (DisplayFrameEventArgs.ChannelFrame frame in e.ChannelFrames)
                    {
                        if (frame.Times.Count == 0 && DG.DisplayMode == scopeDisplayModes.SingleValue)
                        {
                            throw new InvalidOperationException(Resource.Export_Error_ScopeServerVersion);
                        }
                        if (DGChannels.ContainsKey(DG))
                            Files[DGChannels[DG]].WriteValuesAsync(frame);
                    }
                }
            }
            catch (Exception ex)
            {
                Error = true;
                Errorhandler(ex);
                // On error the affected temp file's ReadyEvent is still set, so the ordering loop
                // for that channel is released; a failure while doing so is reported as well.
                try
                {
                    if (sender is DisplayGroup DG && DGChannels.ContainsKey(DG))
                        Files[DGChannels[(DisplayGroup)sender]]?.ReadyEvent?.Set();
                }
                catch (Exception ex2)
                {
                    Errorhandler(ex2);
                }
            }
        }
        /// <summary>
        /// Temp files are disposed only on the first call; the base class still runs every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed && Files != null)
            {
                foreach (var item in Files)
                {
                    item.Value.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // The display event delegate changes its value for usage during the init process.
        private delegate void DisplayEventDelegate(object sender, DisplayFrameEventArgs e);
    }
}
