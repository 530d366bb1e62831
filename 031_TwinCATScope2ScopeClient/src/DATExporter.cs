/*
 * Exports the channels of a scope view to a DIAdem DAT data set: a header file describing every
 * channel, plus R64 binary data files for each channel. The constructor reads DATProperties and
 * builds all header entries up front. Export starts the base-class run through StartExport, and
 * ExportInternal walks the channels. For each channel, ExportChannel binds it, picks a writer
 * delegate and creates its data files. Frames arrive through DisplayEvent, which routes them
 * through WriteValues and advances lastExportTime so overlapping frames are not written twice.
 * Export then patches value counts into the headers, writes the header file and releases DataFile
 * in every outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Export.Diadem;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.ScopeClient
{

    public class DATExporter : ScopeExporter
    {
        /// <summary>
        /// Header author; never null after the constructor, and written to the general header only
        /// when not empty.
        /// </summary>
        private string Author;
        /// <summary>
        /// Options copied from DATProperties. IncludeUnit picks the resulting unit over the data
        /// type name and folds the unit into offset/scale. ImplicitTimeChannel chooses a computed
        /// time axis over an explicit time column stored beside the values. GeneralTimeChannel adds
        /// one shared #TIME# header, and OffsetAndScaleFactor adds start/step entries to value
        /// headers.
        /// </summary>
        private bool IncludeUnit, ImplicitTimeChannel, GeneralTimeChannel, OffsetAndScaleFactor;
        /// <summary>
        /// Holds both the header file being assembled and the channel data files; set to null by
        /// Export's finally block and by DeleteFiles, so it serves a single export.
        /// </summary>
        private DatContainer DataFile;
        /// <summary>
        /// Newest sample time written for the current channel; reset to 0 per channel in
        /// ExportChannel and used as the lower bound that filters out samples already written.
        /// </summary>
        private long lastExportTime;
        /// <summary>
        /// Writer chosen per channel in ExportChannel (YT, XY or array) and called from
        /// DisplayEvent; it must be set before frames for that channel arrive.
        /// </summary>
        private WriteValueDelegate WriteValues;

        /// <summary>
        /// Throws ArgumentException unless the configuration carries DATProperties. Headers are
        /// built here from StartTime, EndTime and Channels as they stand at construction, before
        /// any data is read.
        /// </summary>
        public DATExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient) : base(ExportKonfig, ActiveClient)
        {
            DATProperties DATPorp;

            if (ExportKonfig.Format_Properties is DATProperties)
                DATPorp = ExportKonfig.Format_Properties as DATProperties;
            else
                throw new ArgumentException("Invalid ExportKonfiguration", "ExportKonfig");

            // Copy to local members from readonly configuration
            Author = DATPorp.Author ?? string.Empty;
            IncludeUnit = DATPorp.Unit;
            ImplicitTimeChannel = DATPorp.ImplicitTimeStamp;
            GeneralTimeChannel = DATPorp.GeneralTimeChannel;
            OffsetAndScaleFactor = DATPorp.OffsetAndScaleFactor;

            // The container is rooted in the export directory; header and data files are created
            // under it later.
            DataFile = new DatContainer(DirectoryName);


            // Must run after DataFile exists and the option flags are copied, since every header
            // builder reads them.
            CreateHeader();
        }
        /// <summary>
        /// Returns true only when the base run ends with DialogResult.OK. A cancel deletes the
        /// partial files and returns false. Any other non-OK result is turned into an exception so
        /// it goes through the catch, which also deletes the files and reports the error.
        /// </summary>
        public override bool Export()
        {
            try
            {
                // The UTC offset is set on DIAdemData for the duration of the export and reset to
                // 0 in finally so it does not carry into later exports.
                DIAdemData.UTCTimeOffset = GetTimeOffset();

                if (StartExport() == DialogResult.OK)
                {
                    // Value counts are known only after all data is written, so they are added
                    // here rather than in CreateHeader.
                    foreach (KeyValuePair<string, DatChannelHeader> kvp in DataFile.DATHeaderFile.DATChannelHeader)
                    {
                        if (!kvp.Value.isTimeHeader)
                        {
                            string channelName = kvp.Key;
                            // Array element headers are keyed "Name[i]" but share one data file
                            // and one time header keyed by the bare name, so the index suffix is
                            // stripped: "Axis[3]" becomes "Axis", which finds the file of "Axis"
                            // and the header "#TIME#_Axis".
                            if (channelName.EndsWith("]") && channelName.Contains("["))
                                channelName = channelName.Remove(channelName.LastIndexOf('['));
                            // This lookup relies on the header key matching the name the data file
                            // was registered under in ExportChannel.
                            uint nValueCount = DataFile.DATDataFile.getDIAdemChannelDataFile(channelName).nValueCount;
                            DataFile.DATHeaderFile.DATChannelHeader[kvp.Key].addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, nValueCount);
                            // Several array elements map to the same time header, so the count is
                            // added there only once, while each element header gets its own count
                            // entry.
                            if (!DataFile.DATHeaderFile.DATChannelHeader["#TIME#_" + channelName].containsHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount))
                                DataFile.DATHeaderFile.DATChannelHeader["#TIME#_" + channelName].addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, nValueCount);
                        }
                    }

                    // The header file is written only after all counts are patched in.
                    DataFile.DATHeaderFile.createDATHeaderFile(FileName);

                    Informationhandler($"DAT-Export to '{FilePath}' succeeded.");
                    return true;
                }
                else
                {
                    // Canceled separates a user abort, which quietly removes the partial output,
                    // from a failed run.
                    if (Canceled)
                        DeleteFiles();
                    else
                        throw new ApplicationException($"DAT-Export to '{FilePath}' failed: Enable tracing for more informations!");
                }

                return false;
            }
            catch (Exception e)
            {
                // DeleteFiles also nulls DataFile, so the finally block skips closing it.
                DeleteFiles();
                Errorhandler(e);
                return false;
            }
            finally
            {
                // Reset internal DatFileExporter parameters
                DIAdemData.UTCTimeOffset = 0;

                // Null when DeleteFiles already ran; otherwise the open data files are closed
                // before the container is cleared and dropped.
                if (DataFile != null)
                {
                    DataFile.DATDataFile.Close();
                    DataFile.Clear();
                    DataFile = null;
                }
            }
        }

        /// <summary>
        /// Called per display frame while a channel is being exported. Frames that only refresh the
        /// time are ignored, and each channel frame with values goes to the current writer;
        /// lastExportTime is raised to the largest returned time. ReadyEvent is set in finally so
        /// anything waiting on it is released even when writing throws; the failure is recorded
        /// through Error and Errorhandler instead of propagating.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                if (!e.RefreshTimeOnly)
                {
                    foreach (DisplayFrameEventArgs.ChannelFrame ChannelFrame in e.ChannelFrames)
                    {
                        // The writers read Times[Count - 1], so frames without values must be
                        // skipped here.
                        if (ChannelFrame.Values.Count > 0)
                        {
                            long time = WriteValues(ChannelFrame.Channel.Name, ChannelFrame.Times, ChannelFrame.xValues, ChannelFrame.Values);
                            // Keeps the maximum, so a frame ending earlier than one already
                            // written cannot move the lower bound back.
                            if (time > lastExportTime)
                                lastExportTime = time;
                        }
                    }
                }
            }
            catch (Exception e2)
            {
                Error = true;
                Errorhandler(new Exception(string.Format("Writing data in DAT format failed."), e2));
            }
            finally
            {
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Exports channels one after another in Channels order. The first channel that returns
        /// false stops the run and sets e.Result to false, and the channels after it are not
        /// exported. An exception cancels the worker and is reported wrapped.
        /// </summary>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                foreach (IScopeChannel channel in Channels)
                {
                    if (!ExportChannel(channel))
                    {
                        e.Result = false;
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e2)
            {
                e.Cancel = true;

                Errorhandler(new Exception("Error on exporting data to DAT format", e2));
                return false;
            }
        }

        /// <summary>
        /// Sets the display group for the channel kind, binds the acquisition file handle(s),
        /// chooses the matching writer and creates R64 data files before ordering samples; the
        /// ordering call's result is the channel's result. RemoveGroup in finally undoes the group
        /// whether the channel succeeded or threw, and exceptions are reported and rethrown to
        /// ExportInternal.
        /// </summary>
        private bool ExportChannel(IScopeChannel channel)
        {
            try
            {
                // Each channel starts with nothing written, so its first frame is written from its
                // first sample whose time is above 0.
                lastExportTime = 0L;

                // XY channels bind both the X and Y acquisition handles and write to two files,
                // suffixed _X and _Y.
                if (channel is IScopeXYChannel)
                {
                    SetDisplayGroup(scopeDisplayModes.XY);
                    BindChannel(((IScopeXYChannel)channel).XAcquisition.FileHandle, channel.Acquisition.FileHandle);
                    WriteValues = WriteXYValues;
                }
                else
                {
                    // Array channels need the ARRAY group and the array writer; plain channels use
                    // XT.
                    if (IsArrayChannel(channel))
                    {
                        SetDisplayGroup(scopeDisplayModes.ARRAY);
                        WriteValues = WriteArrayValues;
                    }
                    else
                    {
                        SetDisplayGroup(scopeDisplayModes.XT);
                        WriteValues = WriteYTValues;
                    }
                    BindChannel(channel.Acquisition.FileHandle);
                }

                if (channel is IScopeXYChannel)
                {
                    // Data files are registered under the client channel name while their paths
                    // use channel.Name, matching the file bindings written by AddChannelHeader.
                    DataFile.DATDataFile.CreateDIAdemDATChannelDataFile(GetClientChannelName(channel.Acquisition.FileHandle) + "_X", $"{FileName}_{channel.Name + "_X"}", "R64");
                    DataFile.DATDataFile.CreateDIAdemDATChannelDataFile(GetClientChannelName(channel.Acquisition.FileHandle) + "_Y", $"{FileName}_{channel.Name + "_Y"}", "R64");
                }
                else
                    DataFile.DATDataFile.CreateDIAdemDATChannelDataFile(GetClientChannelName(channel.Acquisition.FileHandle), $"{FileName}_{channel.Name}", "R64");

                // The array variant is chosen by the same test as the writer above, which keeps
                // writer and sample layout consistent.
                uint sampleTime = GetSampleTimeFromChannel(channel);

                if (IsArrayChannel(channel))
                {
                    return OrderArraySamples(sampleTime, 1f);
                }
                else
                {
                    return OrderSamples(sampleTime, 1f);
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw ex;
            }
            finally
            {
                RemoveGroup();
            }
        }

        /// <summary>
        /// Builds the general header, the optional shared time header and the per-channel headers,
        /// in that order. The shared time header takes the sample time of the first channel, so
        /// with GeneralTimeChannel set Channels must not be empty.
        /// </summary>
        private void CreateHeader()
        {
            CreateGeneralHeader();

            if (GeneralTimeChannel)
                CreateGeneralTimeHeader(Channels[0].Acquisition.SampleTime);          

            foreach (IScopeChannel channel in Channels)
            {
                CreateChannelHeader(channel);
            }
        }

        /// <summary>
        /// Each channel gets a time header keyed "#TIME#_" plus its name, and value headers. In
        /// those headers, e222 is the number of columns in the bound R64 file and e221 is the
        /// column of the value. A plain channel with explicit time has time in column 1 and the
        /// value in column 2 of 2; with implicit time the value is column 1 of 1.
        /// </summary>
        private void CreateChannelHeader(IScopeChannel channel)
        {
            uint sampleTimeNs = GetSampleTimeFromChannel(channel);
            if (channel is IScopeXYChannel)
            {
                // Create time header
                if (!ImplicitTimeChannel)
                {
                    // XY time headers declare two columns for both the _X and _Y files, and the
                    // value headers below are fixed at column 2 of 2 whatever ImplicitTimeChannel
                    // is.
                    AddTimeExplicitHeader(channel.Name + "_Y", 2);
                    AddTimeExplicitHeader(channel.Name + "_X", 2);
                }
                else
                {
                    AddTimeImplicitHeader(channel.Name + "_Y", sampleTimeNs);
                    AddTimeImplicitHeader(channel.Name + "_X", sampleTimeNs);
                }

                // Create channel headers
                AddChannelHeader(channel.Name + "_Y", channel, false, 2, 2);
                AddChannelHeader(channel.Name + "_X", channel, true, 2, 2);
            }
            else
            {
                if (IsArrayChannel(channel))
                {
                    if (ImplicitTimeChannel)
                        AddTimeImplicitHeader(channel.Name, sampleTimeNs);
                    else
                        AddTimeExplicitHeader(channel.Name, channel.Acquisition.ArrayLength + 1);

                    // All element headers bind to the same file through channel.Name. For
                    // ArrayLength 3 with explicit time, elements 0 to 2 sit in columns 2 to 4 of
                    // 4; with implicit time they sit in columns 1 to 3 of 3.
                    for (int arrayIndex = 0; arrayIndex < channel.Acquisition.ArrayLength; arrayIndex++)
                    {
                        // Create channel header
                        if (ImplicitTimeChannel)
                            AddChannelHeader($"{channel.Name}[{arrayIndex}]", channel, false, channel.Acquisition.ArrayLength, arrayIndex + 1, channel.Name);
                        else
                            AddChannelHeader($"{channel.Name}[{arrayIndex}]", channel, false, channel.Acquisition.ArrayLength + 1, arrayIndex + 2, channel.Name);
                    }
                }
                else
                {
                    // Create time header
                    if (!ImplicitTimeChannel)
                    {
                        AddTimeExplicitHeader(channel.Name, 2);
                    }
                    else
                        AddTimeImplicitHeader(channel.Name, sampleTimeNs);

                    // Create channel header
                    AddChannelHeader(channel.Name, channel, false, ImplicitTimeChannel ? 1 : 2, ImplicitTimeChannel ? 1 : 2);
                }
            }
        }

        /// <summary>
        /// Description and comment entries are added in pairs: an e106 label followed by its e102
        /// value. This gives "Comment" with a fixed text and "ChannelCount" with Channels.Count.
        /// Date and time come from StartTime, formatted as month-day-year and
        /// hours-minutes-seconds.
        /// </summary>
        private void CreateGeneralHeader()
        {
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e101_DataSetDescription, ScopeView.Title);
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e2_DataSetRevisionNr, string.Empty);
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e106_Description, "Comment");
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e102_DataSetComment, "TwinCAT3 Scope View data export");
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e106_Description, "ChannelCount");
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e102_DataSetComment, Channels.Count);            
            if (!string.IsNullOrEmpty(Author))
                DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e103_DataSetPerson, Author);
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e104_DataSetDate, TimeNDateConversions.DateToMDY(StartTime));
            DataFile.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e105_DataSetTime, TimeNDateConversions.DateToHMS(StartTime));
        }
        /// <summary>
        /// Adds one implicit time axis keyed "#TIME#" for the whole data set. It is flagged as a
        /// time header, so Export does not patch a value count into it; the count is computed here
        /// instead.
        /// </summary>
        private void CreateGeneralTimeHeader(uint sampleTime)
        {
            DatChannelHeader timeHeader = new DatChannelHeader();
            timeHeader.sChannelName = "#TIME#";
            timeHeader.isTimeHeader = true;
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, "Time axis");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "IMPLICIT");

            // Integer division of the recorded span by the sample time: a span of 10,000,000 with
            // a sample time of 10,000 gives 1000 values. A sample time of 0 throws
            // DivideByZeroException.
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, (EndTime - StartTime)/(long)sampleTime);

            // StartTime is read as a Windows file time, shifted by a fixed tick count and divided
            // by 10,000,000 ticks per second, giving the start in seconds; the same value also
            // goes into Reserve1.
            double valueOffset = (DateTime.FromFileTime(StartTime).Ticks + 315360000000000L) / 10000000.0;
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, valueOffset);
            // The same division by 10,000,000 turns the sample time into the step value.
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, sampleTime / 10000000.0);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e130_Reserve1, valueOffset);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e131_Reserve2, "No");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e253_MonotonyKeyword, "increasing");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");

            DataFile.DATHeaderFile.DATChannelHeader.Add(timeHeader.sChannelName, timeHeader);
        }

        /// <summary>
        /// Declares a time column stored in the channel's own R64 file, so the file binding follows
        /// the same {FileName}_{name} pattern as the value header. Time always sits in column 1,
        /// and fileChannelCount gives that file's column count.
        /// </summary>
        private void AddTimeExplicitHeader(string name, int fileChannelCount = 2)
        {
            DatChannelHeader timeHeader = new DatChannelHeader();
            timeHeader.sChannelName = "#TIME#_" + name;
            timeHeader.isTimeHeader = true;
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, $"Time axis ({name})");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "EXPLICIT");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e211_FileBinding, $"{FileName}_{name}.R64"); // e.g. "DIAdem Vehdat Test_#TIME#.R64"
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e213_StoringMode, "BLOCK");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e214_DataType, "REAL64");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e221_FirstValuePointer, 1);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e222_Offset, fileChannelCount);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");
            DataFile.DATHeaderFile.DATChannelHeader.Add(timeHeader.sChannelName, timeHeader);
        }

        /// <summary>
        /// Declares a computed time axis with no file binding. It has a start in seconds derived
        /// from StartTime as in CreateGeneralTimeHeader and a step of sampleTime / 10,000,000.
        /// Export patches the value count in later.
        /// </summary>
        private void AddTimeImplicitHeader(string name, uint sampleTime)
        {
            DatChannelHeader timeHeader = new DatChannelHeader();
            timeHeader.sChannelName = "#TIME#_" + name;
            timeHeader.isTimeHeader = true;
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, $"Time axis ({name})");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "IMPLICIT");

            double valueOffset = (DateTime.FromFileTime(StartTime).Ticks + 315360000000000L) / 10000000.0;
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, valueOffset);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, sampleTime / 10000000.0);
            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e253_MonotonyKeyword, "increasing");

            timeHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");
            DataFile.DATHeaderFile.DATChannelHeader.Add(timeHeader.sChannelName, timeHeader);
        }

        /// <summary>
        /// The header key is name, and the bound file is {FileName}_{fileName}.R64. fileName
        /// defaults to name and is the bare channel name for array elements, so they share one
        /// file. IsXChannel counts only for XY channels; otherwise it is forced to false so unit
        /// and scaling come from the Y style.
        /// </summary>
        private void AddChannelHeader(string name, IScopeChannel channel, bool IsXChannel = false, int fileChannelCount = 1, int filePosition = 1, string fileName = "")
        {
            if (string.IsNullOrEmpty(fileName))
                fileName = name;

            IScopeChannelAcquisition ChannelAcquisition;

            if (IsXChannel && channel is IScopeXYChannel)
                ChannelAcquisition = ((IScopeXYChannel)channel).XAcquisition;
            else
            {
                IsXChannel = false;
                ChannelAcquisition = channel.Acquisition;
            }


            DatChannelHeader channelHeader = new DatChannelHeader();
            channelHeader.sChannelName = name;
            channelHeader.isTimeHeader = false;
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, name);
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, ChannelAcquisition.SymbolComment);
            // With IncludeUnit the resulting unit text is written; without it, the acquisition
            // data type name fills the unit entry.
            if (IncludeUnit)
            {
                // Resulting unit (inkl. prefix)
                if (IsXChannel)
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, channel.Style.XResultingUnit.ToString());
                else
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, channel.Style.ResultingUnit.ToString());
            }
            else
            {
                // Symbol type
                channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, ChannelAcquisition.DataType.ToString());
            }
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "EXPLICIT");
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e211_FileBinding, $"{FileName}_{fileName}.R64"); // e.g. "DIAdem Vehdat Test_#TIME#.R64"
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e213_StoringMode, "BLOCK");
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e214_DataType, "REAL64");
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e221_FirstValuePointer, filePosition);
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e222_Offset, fileChannelCount);

            // Start and step carry offset and scale, with the unit conversion folded in when
            // IncludeUnit is set: offset = ScaleFactor × UnitOffsetResult + Offset and scale =
            // UnitScaleResult × ScaleFactor. With Offset 1, ScaleFactor 2, UnitOffsetResult 0 and
            // UnitScaleResult 1000, start is 1 and step 2000; without IncludeUnit they are 1 and
            // 2.
            if (OffsetAndScaleFactor)
            {
                if (IsXChannel)
                {
                    double offset = IncludeUnit ? (channel.Style.XScaleFactor * channel.Style.XResultingUnit.UnitOffsetResult) + channel.Style.XOffset : channel.Style.XOffset;
                    double scaleFactor = IncludeUnit ? channel.Style.XResultingUnit.UnitScaleResult * channel.Style.XScaleFactor : channel.Style.XScaleFactor;
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, offset);
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, scaleFactor);
                }
                else
                {
                    double offset = IncludeUnit ? (channel.Style.ScaleFactor * channel.Style.ResultingUnit.UnitOffsetResult) + channel.Style.Offset : channel.Style.Offset;
                    double scaleFactor = IncludeUnit ? channel.Style.ResultingUnit.UnitScaleResult * channel.Style.ScaleFactor : channel.Style.ScaleFactor;
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, offset);
                    channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, scaleFactor);
                }
            }
            channelHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "Numeric");
            DataFile.DATHeaderFile.DATChannelHeader.Add(channelHeader.sChannelName, channelHeader);
        }


        /// <summary>
        /// Writes one frame's samples into the named data file, skipping those already covered by
        /// frmStartTime. The first loop finds the first time strictly above frmStartTime, relying
        /// on times ascending within the frame; times 400, 500, 600 with frmStartTime 500 write
        /// only 600. Each value is converted to double and written with !ImplicitTimeChannel.
        /// </summary>
        private void WriteFrameValues(string name, long frmStartTime, List<long> times, List<object> values)
        {
            DIAdemChannelDataFile channelDatafile = DataFile.DATDataFile.getDIAdemChannelDataFile(name);
            int i = 0;
            for (; i < times.Count; i++) { if (times[i] > frmStartTime) break; }
            for (; i < times.Count; i++)
            {
                channelDatafile.WriteChannelData(new DIAdemChannelData(times[i], Convert.ToDouble(values[i])), !ImplicitTimeChannel);
            }
        }

        /// <summary>
        /// Writes one whole array sample to the array's shared file when its time is newer than
        /// frmStartTime; otherwise the sample is dropped.
        /// </summary>
        private void WriteArrayValue(string name, long frmStartTime, long time, object value)
        {
            if (time > frmStartTime)
            {
                DataFile.DATDataFile.getDIAdemChannelDataFile(name).WriteArrayChannelData(new DIAdemArrayChannelValue(time, value), !ImplicitTimeChannel);
            }
        }

        /// <summary>
        /// Common shape of the three writers, so DisplayEvent can call whichever one ExportChannel
        /// chose. Each returns the last time in Times, which DisplayEvent uses as the candidate for
        /// lastExportTime.
        /// </summary>
        private delegate long WriteValueDelegate(string ChannelName, List<long> Times, List<object> xValues, List<object> yValues);
        private long WriteYTValues(string ChannelName, List<long> Times, List<object> xValues, List<object> yValues)
        {
            WriteFrameValues(ChannelName, lastExportTime, Times, yValues);

            return Times[Times.Count - 1];
        }

        /// <summary>
        /// The X and Y files are filtered against the same lastExportTime, which is updated only
        /// after this returns, so the two files stay sample-aligned.
        /// </summary>
        private long WriteXYValues(string ChannelName, List<long> Times, List<object> xValues, List<object> yValues)
        {
            string xName = ChannelName + "_X";
            WriteFrameValues(xName, lastExportTime, Times, xValues);
            string yName = ChannelName + "_Y";
            WriteFrameValues(yName, lastExportTime, Times, yValues);

            return Times[Times.Count - 1];
        }

        /// <summary>
        /// Only the first time and value of the frame are written; the returned time is still the
        /// frame's last one.
        /// </summary>
        private long WriteArrayValues(string ChannelName, List<long> Times, List<object> xValues, List<object> yValues)
        {
            WriteArrayValue(ChannelName, lastExportTime, Times[0], yValues[0]);

            return Times[Times.Count - 1];
        }

        /// <summary>
        /// Removes the container's files and drops the reference; Export's finally checks for null,
        /// so nothing is closed after deletion.
        /// </summary>
        protected override void DeleteFiles()
        {
            if (DataFile != null)
                DataFile.Delete();
            DataFile = null;
        }
    }

}
