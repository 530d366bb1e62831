using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Export.Diadem;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Klasse zum speichern der Daten im DAT-Format
    /// </summary>
    internal class DATExporter : ScopeExporter
    {
        #region ExportProperty

        #region UserText

        /// <summary>
        /// Herausgeber der Datei
        /// </summary>
        private readonly string Author;

        #endregion UserText

        #region DataProperty

        /// <summary>
        /// Einheiten mit exportieren: TRUE = Ingenieurswerte, FALSE = Rohwerte
        /// </summary>
        private readonly bool IncludeUnit;

        /// <summary>
        /// Keine eigene Zeitspalte für alle Messungen
        /// </summary>
        private readonly bool ImplicitTimeChannel;

        /// <summary>
        /// Jeder Messungen erhält eine eigene Zeitspalte
        /// </summary>
        private readonly bool GeneralTimeChannel;

        /// <summary>
        /// Offset und Skalenfaktor wird in den Header geschrieben
        /// </summary>
        private readonly bool OffsetAndScaleFactor;

        #endregion DataProperty

        #endregion ExportProperty

        #region exportComponent

        /// <summary>
        /// Exportklasse für die DAT Datei
        /// </summary>
        private DatContainer DataFile;

        #endregion exportComponent

        #region DelegateProperty

        /// <summary>
        /// Letzter geschriebene Zeit
        /// </summary>
        private long lastExportTime;

        /// <summary>
        /// Schreibdelegat für einzelne Kanäle
        /// </summary>
        private WriteValueDelegate WriteValues;

        /// <summary>
        /// Aktueller Kanal
        /// </summary>
        private Channel currentChannel;

        #endregion DelegateProperty

        #region CTor + Destruktor

        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="ExportKonfig">Konfigurationsparameter für den Export</param>
        /// <param name="ActiveClient">Scopeclient, der für den Export verwendet wird</param>
        public DATExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient) :
            base(ExportKonfig, ActiveClient)
        {
            // Only DAT properties are accepted; any other format configuration throws before any
            // file is created.
            if (ExportKonfig.Format_Properties is DATProperties)
            {
                DATProperties props = ExportKonfig.Format_Properties as DATProperties;

                // A null author is stored as empty, so CreateGeneralHeader skips the originator
                // entry.
                Author = props.Author ?? string.Empty;
                IncludeUnit = props.Unit;
                ImplicitTimeChannel = props.ImplicitTimeStamp;
                GeneralTimeChannel = props.GeneralTimeChannel;
                OffsetAndScaleFactor = props.OffsetAndScaleFactor;
            }
            else
            {
                throw new ArgumentException(Properties.Resource.DATExporter_DATExporter_Invalid_ExportKonfiguration, nameof(ExportKonfig));
            }

            // The container and all headers are built in the constructor, so the channel list must
            // already be set up and nonempty when GeneralTimeChannel is on.
            DataFile = new DatContainer(DirectoryName);

            CreateHeader();
        }

        #endregion CTor + Destruktor

        #region Methods

        /// <summary>
        /// Startet den Export in das DAT-Format
        /// </summary>
        /// <returns>Ergebnis des Exports</returns>
        public override bool Export()
        {
            try
            {
                InitExport();
                DIAdemData.UTCTimeOffset = GetTimeOffset();

                // The value counts are known only after all data is written, so they are added to
                // the channel headers here, just before the header file is created.
                if (StartExport() == true)
                {
                    foreach (var hdr in DataFile.DATHeaderFile.DATChannelHeader)
                    {
                        if (!hdr.Value.isTimeHeader)
                        {
                            string fileName = hdr.Value.FileName;
                            uint count = DataFile.DATDataFile.getDIAdemChannelDataFile(fileName).nValueCount;
                            (DataFile.DATHeaderFile.DATChannelHeader[hdr.Key] as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, count);

                            // The time header is keyed "#TIME#_" plus the data file name and gets
                            // the count from the first data header that shares it; later headers
                            // in the same file do not overwrite it.
                            if (!(DataFile.DATHeaderFile.DATChannelHeader[$"{"#TIME#"}_{fileName}"] as DatHeader).containsHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount))
                            {
                                (DataFile.DATHeaderFile.DATChannelHeader[$"{"#TIME#"}_{fileName}"] as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, count);
                            }
                        }
                    }

                    DataFile.DATHeaderFile.createDATHeaderFile(FileName);
                    Informationhandler(string.Format(Properties.Resource.DATExporter_Export_DAT_Export_to___0___succeeded_, FilePath));
                    return true;
                }
                else
                {
                    // A cancel deletes the partial output without an error message; any other
                    // unsuccessful run throws, reaching the catch, which also deletes the files.
                    if (Canceled)
                    {
                        DeleteFiles();
                    }
                    else
                    {
                        throw new ApplicationException(string.Format(Properties.Resource.DATExporter_Export_DAT_Export_to___0___failed__Enable_tracing_for_more_informations_, FilePath));
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                DeleteFiles();
                Errorhandler(ex);
                return false;
            }
            finally
            {
                // Zeitverschiebung löschen
                DIAdemData.UTCTimeOffset = 0;

                // Always closes and clears the container, so the exporter cannot run Export twice
                // with the same object.
                if (DataFile != null)
                {
                    DataFile.DATDataFile.Close();
                    DataFile.Clear();
                    DataFile = null;
                }
            }
        }

        /// <summary>
        /// Schreibt einen letzte Datenanzahl in die Datei
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">EventArg</param>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                // Nur Display Events betrachten, die neue Werte haben
                if (!e.RefreshTimeOnly && sender is DisplayGroup)
                {
                    foreach (var channelFrame in e.ChannelFrames)
                    {
                        // A frame without timestamps is treated as an incompatible scope server
                        // rather than as an empty frame.
                        if (channelFrame.Times.Count > 0)
                        {
                            long time = WriteValues(channelFrame);
                            // Keeps the largest time written so far; the write routines skip
                            // entries at or before it, so overlapping frames are not written
                            // twice.
                            if (time > lastExportTime)
                            {
                                lastExportTime = time;
                            }
                        }
                        else // no new data
                        {
                            throw new InvalidOperationException(Properties.Resource.Export_Error_ScopeServerVersion);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Fehlermeldung
                Error = true;
                Errorhandler(ex);
                // Sets Error and reports both the cause and a DAT-specific message; the ready
                // event is still released in finally so the group loop never stalls.
                Errorhandler(new Exception(Properties.Resource.DATExporter_DisplayEvent_Writing_data_in_DAT_format_failed_, ex));
            }
            finally
            {
                // Freigeben für nächstes Groupevent
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Exportiert alle gewählten Kanäle
        /// </summary>
        /// <param name="worker">Backgroundworker auf dem der Export läuft</param>
        /// <param name="e">BackgroundworkerArg</param>
        /// <returns>True, wenn der Export erfolgreich beendet wurde</returns>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                foreach (var channel in Channels)
                {
                    // A false result means cancel; remaining channels are not exported.
                    if (ExportChannel(channel) == false)
                    {
                        // Abbruchsignal empfangen
                        e.Result = false;
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                Errorhandler(new Exception(Properties.Resource.DATExporter_ExportInternal_Error_on_exporting_data_to_DAT_format, ex));

                return false;
            }
        }

        /// <summary>
        /// Exportiert alle ausgewählten Daten in den DatenStream
        /// </summary>
        /// <param name="channel">Kanal der exportiert wird</param>
        /// <returns>True, wenn der Export erfolgreich ist</returns>
        private bool ExportChannel(Channel channel)
        {
            try
            {
                currentChannel = channel;
                // Each channel starts from time zero, so the duplicate filter from the previous
                // channel does not cut off this channel's data.
                lastExportTime = 0L;

                List<ClientChannel> mchannels = GetClientChannels(channel);

                DataUsage[] dataUses = channel.GetDataUsages();

                WriteValues = WriteSingleValues;

                // Several data usages are exported in Value_YT mode, one data file per usage,
                // named channel_usage to match the header names.
                if (dataUses.Length > 1)
                {
                    // Im Visualisierungsmodus Array fehlen leider Zeiten
                    // so wird jeder Kanal Einzelnt exportiert

                    // is channel a digital "array"?
                    SetDisplayGroup(scopeDisplayModes.XT);

                    foreach (var datause in dataUses)
                    {
                        DataFile.DATDataFile.CreateDIAdemDATChannelDataFile($"{channel.Name}_{datause}", $"{this.FileName}_{channel.Name}_{datause}", "R64");
                    }
                }
                else
                {
                    // Array channels use the interval mode and the array write routine; plain
                    // channels use YT mode and single values.
                    if (channel.IsArrayChannel())
                    {
                        SetDisplayGroup(scopeDisplayModes.XT);
                        WriteValues = WriteArrayValues;
                    }
                    else
                    {
                        SetDisplayGroup(scopeDisplayModes.XT);
                    }

                    DataFile.DATDataFile.CreateDIAdemDATChannelDataFile(channel.Name, this.FileName + "_" + channel.Name, "R64");
                }

                dg.BindChannel(mchannels, -1);

                uint sampletime = GetSampleTimeFromChannel(channel);
                return OrderSamples(sampletime, 1f);
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                // Rethrowing with "throw ex" resets the stack trace; the error is reported here
                // and again by ExportInternal.
                throw ex;
            }
            finally
            {
                // The display group is removed even on failure so the next channel can bind its
                // own group.
                RemoveGroup();
                currentChannel = null;
            }
        }

        /// <summary>
        /// Erstellung des Headers
        /// </summary>
        private void CreateHeader()
        {
            // Genereller Header
            CreateGeneralHeader();

            // General Timeheader
            if (GeneralTimeChannel)
            {
                // The general time axis uses the sample time of the first channel only.
                CreateGeneralTimeHeader(GetSampleTimeFromChannel(Channels[0]));
            }

            // Daten Header
            foreach (var channel in Channels)
            {
                CreateChannelHeader(channel);
            }
        }

        /// <summary>
        /// Erstellung eines einzelnen Datenheaders
        /// </summary>
        /// <param name="channel">Messung zu der der Header erzeugt werden soll</param>
        private void CreateChannelHeader(Channel channel)
        {
            // With an implicit time axis the data starts in block 1; otherwise block 1 holds the
            // explicit time values and data starts in block 2.
            int startPosition = ImplicitTimeChannel ? 1 : 2;

            uint sampleTime = GetSampleTimeFromChannel(channel);
            var inters = channel.GetAcquisitionInterpreter();
            var datausages = channel.GetDataUsages();

            if (IsArrayChannel(channel))
            {
                // im Arraymodus benötigen wir zum Eigenarray ein zweites Array für die Exportzeit,
                // wir müssen auch nur Usage 0 exportieren
                if (ImplicitTimeChannel)
                {
                    // Zeit ist überall implizit einzusetzen
                    AddTimeImplicitHeader(channel.Name, sampleTime);
                }
                else
                {
                    // Zeitarray wird benötigt
                    AddTimeExplicitHeader(channel.Name, inters[0].Acquisition.ArrayLength + 1);
                }

                // usage 0
                for (int cnt = 0; cnt < inters[0].Acquisition.ArrayLength; cnt++)
                {
                    // Block count per file: array length, plus one if an explicit time block is
                    // present.
                    int filePosition = inters[0].Acquisition.ArrayLength + (ImplicitTimeChannel ? 0 : 1);

                    // Every element header points at the same file named after the channel, at
                    // block cnt + startPosition.
                    AddChannelHeader($"{channel.Name}[{cnt}]", inters[0], filePosition, cnt + startPosition, channel.Name);
                }
            }
            else
            {
                // Einzelwert oder Digitalarray
                foreach (DataUsage item in datausages)
                {
                    // Time headers are named channel_usage only when there are several usages,
                    // matching the data file names from ExportChannel.
                    string name = datausages.Length > 1 ? $"{channel.Name}_{item}" : channel.Name;

                    if (ImplicitTimeChannel)
                    {
                        // Zeit ist überall implizit einzusetzen
                        AddTimeImplicitHeader(name, sampleTime);
                    }
                    else
                    {
                        // Zeit ist überall explizit einzusetzen
                        AddTimeExplicitHeader(name, 2);
                    }
                }

                foreach (AcquisitionInterpreter inter in inters)
                {
                    string name = inters.Length > 1 ? $"{channel.Name}_{inter.Usage}" : channel.Name;
                    // For single values the block count equals the start position: 1 for data
                    // only, 2 for time plus data.
                    AddChannelHeader(name, inter, startPosition, startPosition, "");
                }
            }
        }

        /// <summary>
        /// General-Header wird gesetzt
        /// </summary>
        private void CreateGeneralHeader()
        {
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e101_DataSetDescription, Project.Name);
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e2_DataSetRevisionNr, string.Empty);
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e106_Description, "Comment");
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e102_DataSetComment, "TwinCAT3 Scope View data export");
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e106_Description, "ChannelCount");
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e102_DataSetComment, Channels.Count);
            if (!string.IsNullOrEmpty(Author))
            {
                (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e103_DataSetPerson, Author);
            }
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e104_DataSetDate, TwinCAT.Scope2.Tools.TimeNDateConversions.DateToMDY(StartTime));
            (DataFile.DATHeaderFile.DATGeneralHeader as DatHeader).addHeaderEntry(DatHeader.E_HeaderEntryType.e105_DataSetTime, TwinCAT.Scope2.Tools.TimeNDateConversions.DateToHMS(StartTime));
        }

        /// <summary>
        /// Erstellung eines einzelnen Zeitheaders
        /// </summary>
        /// <param name="sampleTime">Zykluszeit des Tasks</param>
        private void CreateGeneralTimeHeader(uint sampleTime)
        {
            DatChannelHeader header = new DatChannelHeader();

            header.sChannelName = "#TIME#";
            header.isTimeHeader = true;
            header.FileName = string.Empty;

            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, "Time axis");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "IMPLICIT");
            // The count is the recorded span divided by the sample time, both in the same time
            // unit, e.g. a span of 10,000,000 at 100,000 gives 100 values.
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, (EndTime - StartTime) / sampleTime);
            // Converts the start into seconds on a shifted epoch: the constant is 365 days in 100
            // ns ticks, e.g. 315,360,000,000,000 / 10,000,000 = 31,536,000 seconds.
            double offset = ((DateTime.FromFileTime(StartTime)).Ticks + 315360000000000) / 10000000.0;
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, offset);
            // Sample time is in 100 ns units, so 10,000 becomes a step of 0.001 s.
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, sampleTime / 10000000.0);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e130_Reserve1, offset);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e131_Reserve2, "No");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e253_MonotonyKeyword, "increasing");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");

            DataFile.DATHeaderFile.DATChannelHeader.Add(header.sChannelName, header);
        }

        /// <summary>
        /// Erstellung eines expliziten Zeitheaders
        /// </summary>
        /// <param name="name">Eindeutiger Name</param>
        /// <param name="fileChannelCount">Benötigter Zeit-Kanal im File</param>
        private void AddTimeExplicitHeader(string name, int fileChannelCount = 2)
        {
            DatChannelHeader header = new DatChannelHeader();

            header.sChannelName = $"{"#TIME#"}_{name}";
            header.isTimeHeader = true;
            header.FileName = name;

            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, $"Time axis ({name})");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "EXPLICIT");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e211_FileBinding, $"{this.FileName}_{name}.R64");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e213_StoringMode, "BLOCK");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e214_DataType, "REAL64");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e221_FirstValuePointer, 1);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e222_Offset, fileChannelCount);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");

            DataFile.DATHeaderFile.DATChannelHeader.Add(header.sChannelName, header);
        }

        /// <summary>
        /// Erstellung eines impliziten Zeitheaders
        /// </summary>
        /// <param name="name">Eindeutiger Name</param>
        /// <param name="sampleTime">Zykluszeit des Tasks</param>
        private void AddTimeImplicitHeader(string name, uint sampleTime)
        {
            DatChannelHeader header = new DatChannelHeader();

            header.sChannelName = $"{"#TIME#"}_{name}";
            header.isTimeHeader = true;
            header.FileName = string.Empty;

            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, $"Time axis ({name})");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, "X-Axis t(s)");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, "s");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "IMPLICIT");
            // Same start offset as the general time axis, so implicit axes of all channels line
            // up.
            double offset = (DateTime.FromFileTime(StartTime).Ticks + 315360000000000) / 10000000.0;
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, offset);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, sampleTime / 10000000.0);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e253_MonotonyKeyword, "increasing");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "TIME");

            DataFile.DATHeaderFile.DATChannelHeader.Add(header.sChannelName, header);
        }

        /// <summary>
        /// Einen einzenlen Header für einen Kanal erzeugen
        /// </summary>
        /// <param name="name">Name des Kanals</param>
        /// <param name="inter">Zu dem Kanal korrespondierenden Acquisition Interpreter</param>
        private void AddChannelHeader(string name, AcquisitionInterpreter inter, int fileChannelCount = 1, int filePosition = 1, string fileName = "")
        {
            // Without a file name the data goes to a file named like the channel; array elements
            // pass the channel name to share one file.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = name;
            }

            Acquisition acq = inter.Acquisition;

            DatChannelHeader header = new DatChannelHeader();

            header.sChannelName = name;
            header.isTimeHeader = false;
            header.FileName = fileName;

            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e201_ChannelComment, name);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, acq.Comment);
            if (IncludeUnit)
            {
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, inter.ResultingUnit.ToString());
            }
            else
            {
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e202_ChannelUnit, acq.DataType.ToString());
            }
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "EXPLICIT");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e211_FileBinding, $"{this.FileName}_{fileName}.R64");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e213_StoringMode, "BLOCK");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e214_DataType, "REAL64");
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e221_FirstValuePointer, filePosition);
            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e222_Offset, fileChannelCount);

            if (OffsetAndScaleFactor)
            {
                // Umrechnungsfaktor (Y_Wert in DIAdem = (Raw + Offset) * LinearFactor)
                double offset = IncludeUnit ? inter.OffsetResult : inter.Offset;
                // Offset and factor follow the exported value kind: result values with units, raw
                // conversion values otherwise.
                double scale = IncludeUnit ? inter.ScaleResult : inter.ScaleFactor;

                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e240_StartValue, offset);
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e241_StepValue, scale);
            }

            header.addHeaderEntry(DatHeader.E_HeaderEntryType.e260_DataInterfaceDisplay, "Numeric");

            DataFile.DATHeaderFile.DATChannelHeader.Add(header.sChannelName, header);
        }

        /// <summary>
        /// Schreibt eine Wertesequenz in die Datei
        /// </summary>
        /// <param name="name">Eindeutiger Name des Kanals</param>
        /// <param name="frmStartTime">Zeit des ersten Eintrags, der nicht exportiert wird</param>
        /// <param name="frame">Datenframe für einen einzelnen Kanal</param>
        private void WriteFrameValues(string name, long frmStartTime, SingleChannelFrame frame)
        {
            // The cast fails if Values is not a List of object.
            WriteFrameValues(name, frmStartTime, frame.Times, (List<object>)frame.Values);
        }

        /// <summary>
        /// Schreibt eine Wertesequenz in die Datei
        /// </summary>
        /// <param name="name">Eindeutiger Name des Kanals</param>
        /// <param name="frmStartTime">Zeit des ersten Eintrags, der nicht exportiert wird</param>
        /// <param name="times">Zeitstempel der Einträge</param>
        /// <param name="values">Menge der Einträge</param>
        private void WriteFrameValues(string name, long frmStartTime, List<long> times, List<object> values)
        {
            var file = DataFile.DATDataFile.getDIAdemChannelDataFile(name);

            int count = 0;
            // Skips every entry at or before the last exported time; if all are older, nothing is
            // written.
            for (; count < times.Count; count++)
            {
                if (times[count] > frmStartTime)
                {
                    break;
                }
            }

            for (; count < times.Count; count++)
            {
                // The time is written only for an explicit time axis; each value is converted to
                // double for REAL64 storage.
                file.WriteChannelData(new DIAdemChannelData(times[count], System.Convert.ToDouble(values[count])), !ImplicitTimeChannel);
            }
        }

        /// <summary>
        /// Schreibt eine Wertesequenz aus einem Array in die Datei
        /// </summary>
        /// <param name="name">Name des Kanals</param>
        /// <param name="frmStartTime">Zeit des ersten Eintrags, der nicht exportiert wird</param>
        /// <param name="times">Zeitstempel der Einträge</param>
        /// <param name="values">Menge der Einträge, mit jeweils einem Array</param>
        private void WriteArrayFrameValues(string name, long frmStartTime, List<long> times, List<object> values)
        {
            var file = DataFile.DATDataFile.getDIAdemChannelDataFile(name);

            int count = 0;
            for (; count < times.Count; count++)
            {
                if (times[count] > frmStartTime)
                {
                    break;
                }
            }

            for (; count < times.Count; count++)
            {
                // Writes the whole array of one sample together with its time, which fills the
                // element blocks of the shared file.
                file.WriteArrayChannelData(new DIAdemArrayChannelValue(times[count], values[count]), !ImplicitTimeChannel);
            }
        }

        /// <summary>
        /// Schreibt alle Werte aus dem Frame in die jeweilige Datei
        /// </summary>
        /// <param name="frame">Frame, das bearbeitet wird</param>
        /// <returns>Den letzten geschriebenen Zeitstempel</returns>
        private long WriteSingleValues(DisplayFrameEventArgs.ChannelFrame frame)
        {
            DataUsage[] datasr = currentChannel.GetDataUsages();

            foreach (DataUsage item in datasr)
            {
                // Each usage has its own client channel and its own data file name.
                SingleChannelFrame singleFrame = frame[FindClientChannel(currentChannel, item)];
                string name = datasr.Length > 1 ? $"{currentChannel.Name}_{item}" : currentChannel.Name;
                WriteFrameValues(name, lastExportTime, singleFrame);
            }

            // Returns the last frame time, which the caller keeps as the new lower bound.
            return frame.Times[frame.Times.Count - 1];
        }

        /// <summary>
        /// Schreibt alle Werte aus dem Frame eines Arrays in die jeweilige Datei
        /// </summary>
        /// <param name="frame">Frame, das bearbeitet wird</param>
        /// <returns>Den letzten geschriebenen Zeitstempel</returns>
        private long WriteArrayValues(DisplayFrameEventArgs.ChannelFrame frame)
        {
            SingleChannelFrame singleFrame = frame.FirstFrame();
            WriteArrayFrameValues(currentChannel.Name, lastExportTime, singleFrame.Times, (List<object>)singleFrame.Values);

            return frame.Times[frame.Times.Count - 1];
        }

        /// <inheritdoc />
        protected override void DeleteFiles()
        {
            // die einzelnen Dateien sind schon geschlossen, nur noch löschen
            if (DataFile != null)
            {
                // Sets DataFile to null afterwards, so the cleanup in Export skips closing.
                DataFile.Delete();
            }

            DataFile = null;
        }

        /// <summary>
        /// Prüft die Exportparameter auf ungültige Werte und setzt sie auf Definiertenstatus
        /// </summary>
        protected override void ValidatePath()
        {
            // Only the .dat extension is allowed for the header file.
            ValidatePath(new[] { ".dat" });
        }

        #endregion Methods

        #region Delegate

        /// <summary>
        /// Schreibdelegat für einzelne Kanäle
        /// </summary>
        /// <param name="frame">Frame, daß mit den Daten gefüllt ist</param>
        private delegate long WriteValueDelegate(DisplayFrameEventArgs.ChannelFrame frame);

        #endregion Delegate
    }
}
