/*
 * Exports recorded scope channels into a TDMS file through TdmsWrapper. The constructor reads the
 * TDMS options, builds the channel groups and writes all group and channel headers before any data
 * is read. Export then runs the base export; for each group, ExportInternal first writes a shared
 * time axis if the group has one and then each channel. Each export phase points
 * DisplayEventDelegate at a handler, which appends only the samples newer than lastExportTime. The
 * file is saved on success, deleted on cancel or failure, and always closed.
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
    public class TDMSExporter : ScopeExporter
    {
        /// <summary>
        /// Signature of the handlers that receive display frames during an export phase.
        /// </summary>
        private delegate void ExportDelegate(object sender, DisplayFrameEventArgs e);
        private TdmsWrapper TDMSFile = null;
        /// <summary>
        /// Maps a group name to the channels written into that TDMS group. Dictionary keys must be
        /// unique, so two groups with the same name make Add throw.
        /// </summary>
        private Dictionary<string, List<IScopeChannel>> GroupedChannelList;
        private string Author;
        private string Title;
        private TDMSGroupBY groupBY;
        private bool IncludeActualTime;
        private bool IncludeRecStartStop;
        private bool IncludeUnit;
        private bool IncludeMinMax;
        private bool IncludeAllTimeLines;
        /// <summary>
        /// Counts the header entries written: one per channel, plus one per shared time axis. The
        /// count is later used as the divisor of the ratio passed to OrderSamples.
        /// </summary>
        private int ChannelCount;
        /// <summary>
        /// Time stamp of the newest sample already written. Only frame times greater than this
        /// value are appended.
        /// </summary>
        private long lastExportTime;
        /// <summary>
        /// Group into which the current export phase writes its values.
        /// </summary>
        private string ActualGroupName;
        /// <summary>
        /// Starts as a no-op, so display frames that arrive before an export phase has set a
        /// handler are ignored.
        /// </summary>
        private ExportDelegate DisplayEventDelegate = new ExportDelegate((c, i) => { });

        /// <summary>
        /// Only TDMSProperties are accepted as format properties; any other type throws
        /// ArgumentException before the file is created.
        /// </summary>
        public TDMSExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
        : base(ExportKonfig, ActiveClient)
        {

            TDMSProperties PropertiesTDMS;
            if (ExportKonfig.Format_Properties is TDMSProperties)
            {
                PropertiesTDMS = ExportKonfig.Format_Properties as TDMSProperties;
            }
            else
            {
                throw new ArgumentException("Invalid ExportKonfiguration", nameof(ExportKonfig));
            }
            Author = PropertiesTDMS.Author == null ? string.Empty : PropertiesTDMS.Author;
            Title = PropertiesTDMS.Author == null ? string.Empty : PropertiesTDMS.Author;
            groupBY = PropertiesTDMS.GroupBy;
            IncludeActualTime = PropertiesTDMS.IncludeActualTime;
            IncludeRecStartStop = PropertiesTDMS.IncludeRecStartStop;
            IncludeUnit = PropertiesTDMS.IncludeUnit;
            IncludeMinMax = PropertiesTDMS.IncludeMinMax;
            IncludeAllTimeLines = PropertiesTDMS.AllTimeLines;
            ScopeView = ExportKonfig.ScopeView;

            // The TDMS library's DLL directory is set before the first TdmsWrapper is constructed.
            // If the scope server functions path cannot be set, the scope function folder is tried
            // instead.
            if (!TdmsWrapper.SetDllDirectory(SystemEnvironment.GetTc3ScopeServerFunctionsPath()))
            {
                TdmsWrapper.SetDllDirectory(SystemEnvironment.GetTc3ScopeFunctionFolder());
            }
            TDMSFile = new TdmsWrapper(FilePath, ScopeView.Title, Author, Title, IncludeActualTime);

            // The groups must exist before CreateHader, because the headers are written by
            // iterating GroupedChannelList.
            CreateGroupChannelList();
            CreateHader();
        }

        /// <summary>
        /// Referenz zu den Kanälen erstellen, die nach der Gruppierung exportiert werden sollen
        /// Gruppierung:
        /// 0 - eine Gruppe für den gesamten Scope
        /// 1 - für jeden Chart eine Gruppe bzw. eine pro XY-Diagramm
        /// 2 - für jede Achse eine Gruppe
        /// 3 - für jeden Channel eine Gruppe
        /// </summary>
        private void CreateGroupChannelList()
        {
            // Only channels contained in Channels are taken. Channels in ARRAY charts always get
            // one group each, named after the channel, whatever groupBY says. For the other
            // charts, one list collects channels and is handed to the dictionary and replaced by a
            // new one at the end of each channel, axis, chart or, for Projekt, the whole scope,
            // depending on groupBY. A group is added only when its list is not empty, so no group
            // ever has zero channels.
            GroupedChannelList = new Dictionary<string, List<IScopeChannel>>();
            List<IScopeChannel> channels = new List<IScopeChannel>();

            foreach (IScopeChart chart in ScopeView.Charts)
            {
                if (chart.ChartType == scopeDisplayModes.ARRAY)
                {
                    foreach (IScopeYAxis scopeYAxis in chart.YAxes)
                    {
                        foreach (IScopeChannel channel in ((IScopeYAxis)scopeYAxis).Channels)
                        {
                            if (Channels.Contains(channel))
                            {
                                GroupedChannelList.Add(channel.Name, new List<IScopeChannel> { channel });
                            }
                        }
                    }
                }
                else
                {
                    foreach (IScopeYAxis scopeYAxis in chart.YAxes)
                    {
                        foreach (IScopeChannel channel in scopeYAxis.Channels)
                        {
                            if (Channels.Contains(channel))
                            {
                                channels.Add(channel);

                                if (groupBY == TDMSGroupBY.Channel)
                                {
                                    GroupedChannelList.Add(channel.Name, channels);
                                    channels = new List<IScopeChannel>();
                                }
                            }
                        }
                        if (groupBY == TDMSGroupBY.Axis && channels.Count != 0)
                        {
                            GroupedChannelList.Add(scopeYAxis.Name, channels);
                            channels = new List<IScopeChannel>();
                        }
                    }
                    foreach (IScopeXYAxis scopeXYAxis in chart.XYAxes)
                    {
                        foreach (IScopeXYChannel channel in scopeXYAxis.Channels)
                        {
                            if (Channels.Contains(channel))
                            {
                                channels.Add(channel);

                                if (groupBY == TDMSGroupBY.Channel)
                                {
                                    GroupedChannelList.Add(channel.Name, channels);
                                    channels = new List<IScopeChannel>();
                                }
                            }
                        }
                        if (groupBY == TDMSGroupBY.Axis && channels.Count != 0)
                        {
                            GroupedChannelList.Add(scopeXYAxis.Name, channels);
                            channels = new List<IScopeChannel>();
                        }
                    }
                    if (groupBY == TDMSGroupBY.Chart && channels.Count != 0)
                    {
                        GroupedChannelList.Add(chart.Name, channels);
                        channels = new List<IScopeChannel>();
                    }
                }
            }

            // In Projekt mode the list is never handed over inside the loop, so every non-array
            // channel of every chart ends up in one group named ScopeName.
            if (groupBY == TDMSGroupBY.Projekt && channels.Count != 0)
            {
                GroupedChannelList.Add(ScopeName, channels);
            }
        }
        /// <summary>
        /// Kopfzeilen erstellen
        /// </summary>
        private void CreateHader()
        {
            foreach (KeyValuePair<string, List<IScopeChannel>> item in GroupedChannelList)
            {
                // A group uses a single shared time axis only if all its channels have the same
                // sample time and AllTimeLines is off.
                AddTDMSGoupHeaderAndSupChannelHeader(item.Key, item.Value, EqualSampleTime(item.Value) && !IncludeAllTimeLines);
            }
        }

        /// <summary>
        /// Array groups are created with the array length and never share a time axis. Otherwise,
        /// with OneTimeStamp set, the group gets one "Time axis" channel followed by its data
        /// channels. Without it, each channel gets its own "Time axis (name)" channel. XY channels
        /// are split into Name_X and Name_Y data channels.
        /// </summary>
        private void AddTDMSGoupHeaderAndSupChannelHeader(string groupName, List<IScopeChannel> channels, bool OneTimeStamp)
        {
            if (!IsArrayChannel(channels[0]))
            {
                TDMSFile.AddTDMSGroup(groupName, "ChannelCount: " + channels.Count.ToString(), OneTimeStamp);
            }
            else
            {
                TDMSFile.AddTDMSGroup(groupName, "ChannelCount: 1", channels[0].Acquisition.ArrayLength);
                OneTimeStamp = false;
            }
            if (OneTimeStamp)
            {
                TDMSFile.AddTDMSChannel(groupName, "Time axis", CommonTdms.DDCDataType.DDC_Timestamp, "Time axis",
                    "s", 1, 0, ulong.MaxValue, false);
                ChannelCount++;
            }
            foreach (var channel in channels)
            {
                ulong xBitMask = ulong.MaxValue;
                ulong yBitMask = ulong.MaxValue;
                double xScaleFactor = 1;
                double yScaleFactor = 1;
                double xOffset = 0;
                double yOffset = 0;
                // With ScaleValues off, the factors stay 1, the offsets 0 and the masks all ones.
                // With IncludeUnit on, the unit conversion is folded into the factor and offset.
                // For example, with ScaleFactor 2, Offset 1, UnitScaleResult 1000 and
                // UnitOffsetResult 0.5, this gives a factor of 2000 and an offset of 2·0.5+1 = 2.
                if (ScaleValues)
                {
                    IScopeChannelStyle Style = channel.Style;
                    xBitMask = Style.XBitMask;
                    yBitMask = Style.BitMask;
                    yScaleFactor = IncludeUnit ? Style.ResultingUnit.UnitScaleResult * Style.ScaleFactor : Style.ScaleFactor;
                    xScaleFactor = IncludeUnit ? Style.XResultingUnit.UnitScaleResult * Style.XScaleFactor : Style.XScaleFactor;
                    yOffset = IncludeUnit ? Style.ScaleFactor * Style.ResultingUnit.UnitOffsetResult + Style.Offset : Style.Offset;
                    xOffset = IncludeUnit ? Style.XScaleFactor * Style.XResultingUnit.UnitOffsetResult + Style.XOffset : Style.XOffset;
                }

                if (OneTimeStamp)
                {
                    if (!(channel is IScopeXYChannel))
                    {
                        AddTDMSDataChannelHeader(groupName, channel.Name,
                                                        channel.Acquisition.DataType,
                                                        channel.Acquisition.SymbolComment,
                                                        IncludeUnit ? channel.Style.ResultingUnit.ToString() : null,
                                                        yScaleFactor,
                                                        yOffset,
                                                        yBitMask);


                    }
                    else
                    { 
                        IScopeXYChannel XYChannel = (IScopeXYChannel)channel;
                        string XChannelName = XYChannel.Name + "_X";
                        AddTDMSDataChannelHeader(groupName, XChannelName,
                                                        XYChannel.XAcquisition.DataType,
                                                        XYChannel.XAcquisition.SymbolComment,
                                                        IncludeUnit ? channel.Style.XResultingUnit.ToString() : null,
                                                        xScaleFactor,
                                                        xOffset,
                                                        xBitMask);
                        string YchannelName = XYChannel.Name + "_Y";
                        AddTDMSDataChannelHeader(groupName, YchannelName,
                                                        XYChannel.Acquisition.DataType,
                                                        XYChannel.Acquisition.SymbolComment,
                                                        IncludeUnit ? channel.Style.ResultingUnit.ToString() : null,
                                                        yScaleFactor,
                                                        yOffset,
                                                        yBitMask);
                    }
                }
                else
                {
                    if (!(channel is IScopeXYChannel))
                    {
                        // The unit string is passed here unconditionally; AddTdmsChannelHeader
                        // replaces it with null unless IncludeUnit is set.
                        AddTdmsChannelHeader(groupName, channel.Name,
                                                        channel.Acquisition.DataType,
                                                        channel.Acquisition.SymbolComment,
                                                        channel.Style.ResultingUnit.ToString(),
                                                        yScaleFactor,
                                                        yOffset,
                                                        yBitMask);

                    }
                    else
                    {
                        IScopeXYChannel XYChannel = (IScopeXYChannel)channel;
                        string XChannelName = XYChannel.Name + "_X";
                        AddTDMSDataChannelHeader(groupName, XChannelName,
                                                        XYChannel.XAcquisition.DataType,
                                                        XYChannel.XAcquisition.SymbolComment,
                                                        IncludeUnit ? channel.Style.XResultingUnit.ToString() : null,
                                                        xScaleFactor,
                                                        xOffset,
                                                        xBitMask);
                        string YchannelName = XYChannel.Name + "_Y";
                        AddTDMSDataChannelHeader(groupName, YchannelName,
                                                        XYChannel.Acquisition.DataType,
                                                        XYChannel.Acquisition.SymbolComment,
                                                        IncludeUnit ? channel.Style.ResultingUnit.ToString() : null,
                                                        yScaleFactor,
                                                        yOffset,
                                                        yBitMask);
                        // An XY channel without a shared time axis gets one time channel for its
                        // X/Y pair, added after both data channels.
                        TDMSFile.AddTDMSChannel(groupName, string.Format("Time axis ({0})", XYChannel.Name),
                            CommonTdms.DDCDataType.DDC_Timestamp, "Time axis",
                            "s", 1, 0, ulong.MaxValue, false);
                    }
                }
                // Counted once per channel, including XY channels that add two data channels and
                // their own time channel.
                ChannelCount++;
            }
        }
        /// <summary>
        /// Writes the channel's own time-axis channel first and then its data channel.
        /// </summary>
        private void AddTdmsChannelHeader(string grpName, string chName, Scope2DataType dType, string comt, string Unit, double ScaleFactor, double Offset, ulong BitMask)
        {
            TDMSFile.AddTDMSChannel(grpName, string.Format("Time axis ({0})", chName),
                            CommonTdms.DDCDataType.DDC_Timestamp, "Time axis",
                            "s", 1, 0, ulong.MaxValue, false);
            AddTDMSDataChannelHeader(grpName, chName, dType, comt, IncludeUnit? Unit: null, ScaleFactor, Offset, BitMask);
        }
        private void AddTDMSDataChannelHeader(string grpName, string chName, Scope2DataType dType, string comment, 
            string sUnit = null, double ScaleFactor = 1, double Offset = 0, ulong BitMask = ulong.MaxValue)
        {
            // Without a unit, the data type name becomes the unit, with BIT shown as "BOOLEAN".
            if (sUnit == null)
            {
                sUnit = dType.ToString();
                if (dType == Scope2DataType.BIT)
                    sUnit = "BOOLEAN";
            }

            // Maps scope data types to TDMS storage types. INT64, UINT16, UINT32, UINT64 and
            // REAL64 are stored as double, INT8 as Int16, and BIT and UINT8 as UInt8. A data type
            // not listed here adds no channel.
            switch (dType)
            {
                case Scope2DataType.BIT:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_UInt8, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.INT32:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Int32, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.INT16:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Int16, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.INT64:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Double, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.REAL64:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Double, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.REAL32:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Float, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.INT8:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Int16, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.UINT32:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_Double, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.UINT8:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                    CommonTdms.DDCDataType.DDC_UInt8, comment,
                    sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
                case Scope2DataType.UINT16:
                case Scope2DataType.UINT64:
                    TDMSFile.AddTDMSChannel(grpName, chName,
                   CommonTdms.DDCDataType.DDC_Double, comment,
                   sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);
                    break;
            }
        }
        /// <summary>
        /// Compares every channel's sample time with the first channel's. A single-channel list
        /// returns true. The list must not be empty, because channels[0] is read first.
        /// </summary>
        private bool EqualSampleTime(List<IScopeChannel> channels)
        {
            uint firstSampleTime = GetSampleTimeFromChannel(channels[0]);
            for (int i = 1; i < channels.Count; i++)
            {
                if (firstSampleTime != GetSampleTimeFromChannel(channels[i]))
                    return false;
            }
            return true;
        }

        public override bool Export()
        {
            try
            {
                // The UTC offset is set on TdmsWrapper before the base export starts writing time
                // stamps.
                TdmsWrapper.UTCTimeOffset = GetTimeOffset();
                // Only an OK result saves the file and returns true. A cancel deletes the file.
                // Any other result is turned into an exception, so that the catch block deletes
                // the file and reports the error.
                if (StartExport() == DialogResult.OK)
                {
                    TDMSFile.TDMSFile_Save();
                    Informationhandler(string.Format("TDMS-Export to '{0}' succeeded.", FilePath));
                    return true;
                }
                else if (Canceled)
                {
                    DeleteFiles();
                }
                else
                {
                    throw new ApplicationException(string.Format("TDMS-Export to '{0}' failed: " +
                    "Enable tracing for more informations!", FilePath));
                }
            }
            catch (Exception ex)
            {
                DeleteFiles();
                Errorhandler(ex);
            }
            finally
            {
                // DeleteFiles sets TDMSFile to null, so after a delete there is nothing left to
                // close here.
                if (null != TDMSFile)
                {
                    TDMSFile.TDMSFile_Close();
                    TDMSFile = null;
                }
            }
            return false;
        }

        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            DisplayEventDelegate(sender, e);
        }

        /// <summary>
        /// Groups are written in dictionary order. Within each group, the shared time axis, when
        /// the group has one, is exported from the first channel's times before the channels
        /// themselves. The first phase that returns false stops the whole export with e.Result set
        /// to false. An exception cancels the work and is reported wrapped.
        /// </summary>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            
            try
            {
                foreach (KeyValuePair<string, List<IScopeChannel>> item in GroupedChannelList)
                {
                    if (TDMSFile.GetGroup(item.Key).OneTimeStamp)
                    {
                        if (!ExportTimeAxis(worker, e, item.Value[0], item.Key))
                        {
                            e.Result = false;
                            return false;
                        }
                    }

                    foreach (var channel in item.Value)
                    {
                        if (!ExportChannel(worker, e, channel, item.Key))
                        {
                            e.Result = false;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                Errorhandler(new Exception("Error on exporting data to TDMS format", ex));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Binds only the first channel of the group in XT mode and writes its sample times into
        /// the group's "Time axis" channel. The error is reported and rethrown, so ExportInternal
        /// stops. RemoveGroup runs in every case.
        /// </summary>
        private bool ExportTimeAxis(BackgroundWorker worker, DoWorkEventArgs e, IScopeChannel channel, string groupName)
        {
            try
            {
                SetDisplayGroup(scopeDisplayModes.XT);
                DisplayEventDelegate = DisplayEvent_ExportTimeAxis;
                uint SampleTime = GetSampleTimeFromChannel(channel);

                ActualGroupName = groupName;
                // Starting one sample time before StartTime lets the first sample pass the strict
                // "newer than" test. For example, StartTime 1000 and SampleTime 10 give 990, so a
                // sample at 1000 is written.
                lastExportTime = StartTime - SampleTime;

                BindChannel(channel.Acquisition.FileHandle);

                return OrderSamples(SampleTime, (float)Channels.Count / (float)ChannelCount);
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw;
            }
            finally
            {
                RemoveGroup();
            }
        }
        /// <summary>
        /// Frames flagged RefreshTimeOnly are skipped. For the others, times after lastExportTime
        /// are appended from the first newer index onward. lastExportTime then moves to the largest
        /// last time seen across the frames.
        /// </summary>
        private void DisplayEvent_ExportTimeAxis(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                const string ChannelName = "Time axis";

                if (!e.RefreshTimeOnly)
                {

                    long lasttime = lastExportTime;
                    for (int i = 0; i < e.ChannelFrames.Count; i++)
                    {
                        DisplayFrameEventArgs.ChannelFrame Frame = e.ChannelFrames[i];
                        // For times [980, 990, 1000, 1010] and lasttime 990, index is 2, so 1000
                        // and 1010 are appended.
                        int index = Frame.Times.FindIndex(t => t > lasttime);
                        if (index >= 0)
                        {
                            if ((Frame.Times.Count - index) > 0)
                            {
                                TDMSFile.addTDMSTimeChannelValue(ActualGroupName, ChannelName, Frame.Times, index);
                            }

                            // The frame's last time is taken as its newest, so lasttime only moves
                            // forward.
                            long newTime = Frame.Times[Frame.Times.Count - 1];
                            if (newTime > lasttime)
                            {
                                lasttime = newTime;
                            }
                        }
                    }
                    lastExportTime = lasttime;
                }
            }
            catch (Exception ex)
            {
                Error = true;
                Errorhandler(new Exception("Writing data in TDMS format failed.", ex));
            }
            finally
            {
                // Set in every case, including after a write error, which is reported through
                // Error and Errorhandler rather than thrown.
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Chooses the display mode from the channel kind: XY binds the X and Y acquisitions, array
        /// channels use ARRAY mode and the others use XT. The chosen handler then receives the
        /// frames, and array channels go through OrderArraySamples.
        /// </summary>
        private bool ExportChannel(BackgroundWorker worker, DoWorkEventArgs e, IScopeChannel channel, string groupName)
        {
            try
            {
                
                if (channel is IScopeXYChannel)
                {
                    SetDisplayGroup(scopeDisplayModes.XY);
                    BindChannel(((IScopeXYChannel)channel).XAcquisition.FileHandle, channel.Acquisition.FileHandle);
                }
                else
                {
                    if(IsArrayChannel(channel))
                        SetDisplayGroup(scopeDisplayModes.ARRAY);

                    else
                        SetDisplayGroup(scopeDisplayModes.XT);

                    BindChannel(channel.Acquisition.FileHandle);
                }

                DisplayEventDelegate = DisplayEvent_ExportChannel;
                uint SampleTime = GetSampleTimeFromChannel(channel);
                lastExportTime = StartTime - SampleTime;
                ActualGroupName = groupName;
                
                if (IsArrayChannel(channel))
                {
                    return OrderArraySamples(SampleTime, (float)Channels.Count / (float)ChannelCount);
                }
                return OrderSamples(SampleTime, (float)Channels.Count / (float)ChannelCount);
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw;
            }
            finally
            {
                // This cleanup runs only when dg is set; RemoveGroup is called only inside it.
                if (null != dg)
                {
                    if (channel is IScopeXYChannel)
                    {
                        // Min and max are written after all the channel's data, once per data
                        // channel.
                        if (IncludeMinMax)
                        {
                            TDMSFile.setChannelMinMax(ActualGroupName, channel.Name + "_Y");
                            TDMSFile.setChannelMinMax(ActualGroupName, channel.Name + "_X");
                        }
                        // Unit scale and offset become channel properties only when the values
                        // were not scaled, because in that case the header did not fold the unit
                        // into the scale factor and offset.
                        if (IncludeUnit && !ScaleValues)
                        {
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name + "_Y", "Unit_Scalefactor", 
                                channel.Style.ResultingUnit.UnitScaleResult);
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name + "_Y", "Unit_Offset", 
                                channel.Style.ResultingUnit.UnitOffsetResult);
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name + "_X", "Unit_Scalefactor", 
                                channel.Style.XResultingUnit.UnitScaleResult);
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name + "_X", "Unit_Offset", 
                                channel.Style.XResultingUnit.UnitOffsetResult);
                        }
                        RemoveGroup();
                    }
                    else
                    {
                        if (IncludeMinMax)
                        {
                            TDMSFile.setChannelMinMax(ActualGroupName, channel.Name);
                        }
                        if (IncludeUnit && !ScaleValues)
                        {
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name, "Unit_Scalefactor", 
                                channel.Style.ResultingUnit.UnitScaleResult);
                            TDMSFile.AddTDMSChannelProperty(ActualGroupName, channel.Name, "Unit_Offset", 
                                channel.Style.ResultingUnit.UnitOffsetResult);
                        }
                        RemoveGroup();
                    }
                }
            }
        }
        /// <summary>
        /// Same filtering as the time-axis handler, but it writes values, x values and times under
        /// the frame channel's name in the current group.
        /// </summary>
        private void DisplayEvent_ExportChannel(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                if (!e.RefreshTimeOnly)
                {
                    long lasttime = lastExportTime;
                    foreach (var Frame in e.ChannelFrames)
                    {                      
                        int index = Frame.Times.FindIndex(t => t > lastExportTime);
                        if (index >= 0)
                        {
                            if ((Frame.Times.Count - index) > 0)
                            {
                                TDMSFile.addTDMSChannelValue(ActualGroupName, Frame.Channel.Name,
                                    Frame.Values, Frame.xValues, Frame.Times, index);
                            }
                            long newTime = Frame.Times[Frame.Times.Count - 1]; 
                            if (newTime > lasttime)
                            {
                                lasttime = newTime;
                            }
                        }
                    }
                    lastExportTime = lasttime;
                }
            }
            catch (Exception ex)
            {
                Error = true;
                Errorhandler(new Exception("Writing data in TDMS format failed.", ex));
            }
            finally
            {
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Clears the reference after deleting, so Export's finally block does not close a deleted
        /// file.
        /// </summary>
        protected override void DeleteFiles()
        {
            if (null != TDMSFile)
            {
                TDMSFile.Delete();
            }
            TDMSFile = null;
        }
    }
}
