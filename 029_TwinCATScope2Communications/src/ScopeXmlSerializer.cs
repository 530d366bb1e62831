/*
 * Saves scope view settings as XML to files, streams and strings, loads them back, and upgrades
 * older configuration files to the current layout before reading them. Writing wraps an IScopeView
 * in ScopeViewSerializable, which writes its own content inside a root element named after that
 * type. Reading a file first strips a leading binary header when the extension is .svd. The
 * remaining stream then passes through CheckVersion, which loads it into an XmlDocument, applies
 * the migration steps chosen by the stored version text, stamps the current version and saves the
 * result into a temporary file that ScopeViewSerializable then parses. Loading and each migration
 * step report what they changed through the static MessageEvent, which Message raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using TwinCAT.Ads;


namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Provides acccess to the serializers and other static methods used for
    /// rerieving and saving of the Scope data.
    /// </summary>
    public static class ScopeXmlSerializer
    {
        // cached serializers
        internal static Dictionary<string, XmlSerializer> CachedSerializers = new Dictionary<string, XmlSerializer>();
        /// <summary>
        /// This event occurs if the PLC-DLL sends debug message such as the number lost samples.
        /// </summary>
        /// <remarks>
        /// Use this event only for debugging purposes.
        /// </remarks>
        public static event EventHandler<MessageEventArgs> MessageEvent;

        /// <summary>
        /// Numbers the temporary files made by ReadScope(Stream) within the process; it is
        /// incremented before use, so the first file is named interim_1.tcscope and the second
        /// interim_2.tcscope.
        /// </summary>
        private static uint interimCount = 0;

        /// <summary>
        /// Gets the use version thats needed to read a "tcscope"-file
        /// </summary>
        public const string ActualVersion = "1.0.0.7";

        /// <summary>
        /// The seven older version strings that CheckVersion recognises, each selecting its own set
        /// of migration steps; a file with any other version text is treated as if it were already
        /// current.
        /// </summary>
        private const string PreviousVersion_01 = "1.0.0.0";
        private const string PreviousVersion_02 = "1.0.0.1";
        private const string PreviousVersion_03 = "1.0.0.2";
        private const string PreviousVersion_04 = "1.0.0.3";
        private const string PreviousVersion_05 = "1.0.0.4";
        private const string PreviousVersion_06 = "1.0.0.5";
        private const string PreviousVersion_07 = "1.0.0.6";

        /// <summary>
        /// Save chart setting in a file.
        /// </summary>
        /// <param name="scope">The scope chart settings to be writen.</param>
        /// <param name="file">Path of the save file.</param>
        public static void WriteScope(IScopeView scope, string file)
        {
            // An existing file is overwritten, a new one created.
            using (FileStream f = File.Open(file, FileMode.Create, FileAccess.ReadWrite))
            {
                // The stream overload leaves the stream open, so the using block here is what
                // closes the file once writing is done.
                WriteScope(scope, f);
            }
        }

        /// <summary>
        /// Save chart setting to stream.
        /// </summary>
        /// <param name="scope">The scope chart settings to be writen.</param>
        /// <param name="stream">The stream where to write to.</param>
        /// <remarks>You need to close this stream yourself.</remarks>
        public static void WriteScope(IScopeView scope, Stream stream)
        {
            // The settings are written through the serializable wrapper rather than through the
            // IScopeView itself; the same wrapper type is later created empty and filled on
            // reading.
            ScopeViewSerializable s = new ScopeViewSerializable(scope);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // With CloseOutput false, closing the XmlWriter below flushes it but keeps the
            // caller's stream open, as the remark on this method requires.
            settings.CloseOutput = false;
            XmlWriter xw = XmlWriter.Create(stream, settings);

			// The root element is named after the wrapper type; ReadScope searches for a
			// descendant with this same name, and CheckVersion's XPath queries start at it, so
			// renaming the type changes the file format.
			xw.WriteStartElement(s.GetType().Name);
			s.WriteXml(xw);
            xw.WriteEndElement();
            // Closing the writer flushes its buffered output into the stream; without this call
            // the stream can be left holding only part of the XML.
            xw.Close();
		}

        /// <summary>
        /// Set chart settings form file.
        /// </summary>
        /// <param name="file">Path of the setting file.</param>
        /// <returns></returns>
        public static IScopeView ReadScope(string file)
        {
            // FileInfo supplies the extension used below to tell an .svd acquisition image from a
            // plain settings file.
            FileInfo fileInfo = new FileInfo(file);
            Stream stream = null;
            try
            {
                // FileShare.ReadWrite lets the file be opened even while another process still
                // holds it open for reading or writing.
                stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // check if we have an image from a acquisition
                if (string.Equals(fileInfo.Extension, ".svd", StringComparison.CurrentCultureIgnoreCase))
                {
                    // An .svd file holds a binary header followed by the settings XML;
                    // DataConfigFileHeader reads the header from the stream, and its ConfigStart
                    // gives the offset where the XML begins.
                    DataConfigFileHeader DataHeader = new DataConfigFileHeader(stream);   // extract the header information
                    BinaryReader br = new BinaryReader(stream);
                    stream.Position = DataHeader.ConfigStart;
                    // Reads everything from ConfigStart to the end of the file; for example, a
                    // 5000-byte file with ConfigStart 1200 yields 3800 bytes of XML.
                    byte[] ba = br.ReadBytes((int) (stream.Length - DataHeader.ConfigStart));
                    // The file is closed here and the variable replaced by a stream built from the
                    // extracted bytes, so the finally block closes that stream instead of the
                    // file.
                    stream.Close();
                    stream = new AdsStream(ba);
                }
                // The stream overload handles the version check and parsing for both cases, so an
                // .svd payload is migrated exactly like a plain settings file.
                return ReadScope(stream);
            }
            finally
            {
                // Closes whichever stream the variable holds at that moment, including when header
                // reading, migration or parsing throws.
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// Set chart settings form stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <returns>The created scope view setting.</returns>
        /// <remarks>You need to close this stream yourself.</remarks>
        public static IScopeView ReadScope(Stream stream)
        {
            // The temporary file goes into the application's common data folder and is deleted
            // when the using block ends, because of FileOptions.DeleteOnClose. Its initial buffer
            // size is the input length times 1.3, truncated, so 10000 input bytes give 13000.
            // Reading Length requires a stream that supports seeking.
            using (FileStream f = File.Create(Path.Combine(Application.CommonAppDataPath, string.Format("interim_{0}.tcscope", ++interimCount)), (int)(stream.Length * 1.3), FileOptions.DeleteOnClose))
            {
                // CheckVersion writes the migrated XML into the temporary file and returns that
                // same file, rewound to position 0, so parsing always reads current-version
                // content.
                Stream file = CheckVersion(stream, f);
                ScopeViewSerializable s = new ScopeViewSerializable();
                using (XmlReader xr = XmlReader.Create(file))
                {
                    // Moves the reader onto the first element named ScopeViewSerializable, which
                    // is where ReadXml expects to start.
                    xr.ReadToDescendant(typeof(ScopeViewSerializable).Name);
                    s.ReadXml(xr);
                }
                // The returned object is handed back after the reader is disposed and the
                // temporary file is gone.
                return s;
            }
        }

        #region Version
        private static Stream CheckVersion(Stream inStream, Stream outStream)
        {
            // ReadToEnd moves the input to its end, so this position is kept in order to put the
            // input back where reading began.
            long position = inStream.Position;  // remember position in stream

            // load stream in xmlDocument
            string RawContent = new StreamReader(inStream, true).ReadToEnd();
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the document does not fetch external resources such as
            // DTDs or referenced entities.
            doc.XmlResolver = null;
            doc.LoadXml(RawContent);
            
            // search vor version item of scope
            XmlNode VersionXmlNode = doc.SelectSingleNode("ScopeViewSerializable//Version");

            // The comparison is an exact string match. A current file needs no edits but is still
            // copied into outStream, because ReadScope always parses from the stream this method
            // returns.
            if (VersionXmlNode.InnerText == ActualVersion)
            {
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;  // file is up to date
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_01)
            {
                // The oldest layout runs the most steps: rename ROLL charts, convert ADST_ data
                // types, replace the toolbar list and drop the channel lists of XY axes.
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                // All edits go to the in-memory document, so they must all happen before
                // SaveDocument below; anything changed after saving would not reach the temporary
                // file.
                VersionXmlNode.InnerText = ActualVersion;
                ChageChartType(doc);
                ChangeDataType(doc);
                ChangeEnabledButtons(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_02)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                ChangeDataType(doc);
                ChangeEnabledButtons(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_03)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                ChangeDataType(doc);
                ChangeOversamplingSampleTime(doc);
                ChangeEnabledButtons(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_04)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                ChangeDataType(doc);
                ChangeOversamplingSampleTime(doc);
                ChangeEnabledButtons2(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_05)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                ChangeOversamplingSampleTime(doc);
                ChangeEnabledButtons3(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_06)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                ChangeEnabledButtons3(doc);
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else if (VersionXmlNode.InnerText == PreviousVersion_07)
            {
                Message(string.Format("Load previous version ({0}) of config file.", VersionXmlNode.InnerText), MessageEventArgs.MessageType.Warning);
                VersionXmlNode.InnerText = ActualVersion;
                RemoveChannelsListFromXYAxes(doc);
                inStream.Position = position;
                SaveDocument(doc, outStream);
                outStream.Position = 0L;
                return outStream;
            }
            else // unknow version - try to use the content like the actual version
            {
                // An unrecognised version, whether older or newer, gets no structural edits; only
                // its version text is overwritten. Any exception raised while saving is replaced
                // by an ApplicationException carrying the invalid-file message from the resources.
                try
                {
                    VersionXmlNode.InnerText = ActualVersion;
                    inStream.Position = position;
                    SaveDocument(doc, outStream);
                    outStream.Position = 0L;
                    return outStream;
                }
                catch
                {
                    throw new ApplicationException(Properties.Resources.Exception_Message_InvalidScopeFile);
                }
            }
        }

        /// <summary>
        /// Saves the document indented through an XmlWriter, which writes an empty element as it
        /// was read (XmlDocument.Save(Stream) on Mono puts a line break into it, which then reads
        /// back as text); the stream stays open.
        /// </summary>
        private static void SaveDocument(XmlDocument doc, Stream outStream)
        {
            // Disposing the writer at the end of the using block flushes the output into outStream
            // before the caller rewinds it and reads it back.
            using (XmlWriter writer = XmlWriter.Create(outStream, new XmlWriterSettings() { Indent = true, CloseOutput = false }))
            {
                doc.Save(writer);
            }
        }

        /// <summary>
        /// For each child of the first Charts element, a ChartType of exactly "ROLL" is changed to
        /// "XT" and reported. Other values, and charts without a ChartType child, are left
        /// unchanged.
        /// </summary>
        private static void ChageChartType(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (var chartNode in ChartsXMLNode.ChildNodes)
                {
                    XmlNode ChartTypeXmlNode = ((XmlNode)chartNode).SelectSingleNode("ChartType");
                    if (ChartTypeXmlNode != null && ChartTypeXmlNode.InnerText == "ROLL") // ROLLXT -> XT
                    {
                        Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", ChartTypeXmlNode.Name, ChartTypeXmlNode.InnerText, "XT"), MessageEventArgs.MessageType.Message);
                        ChartTypeXmlNode.InnerText = "XT";
                    }
                }
            }
        }
        /// <summary>
        /// Walks Charts, then each chart, its YAxes, each axis, its Channels and each channel.
        /// Every DataType below the channel's Acquisition whose text starts with "ADST_" is
        /// replaced by the name of a Scope2DataType member, and the change is reported. Values
        /// without that prefix are left as they are.
        /// </summary>
        private static void ChangeDataType(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (XmlNode chartNode in ChartsXMLNode.ChildNodes)
                {
                    if (chartNode.HasChildNodes)
                    {
                        XmlNode YAxesXmlNode = chartNode.SelectSingleNode("YAxes");
                        if (YAxesXmlNode.HasChildNodes)
                        {
                            foreach (XmlNode yAxisNode in YAxesXmlNode.ChildNodes)
                            {
                                if (yAxisNode.HasChildNodes)
                                {
                                    XmlNode ChannelsXmlNode = yAxisNode.SelectSingleNode("Channels");
                                    if (ChannelsXmlNode != null && ChannelsXmlNode.HasChildNodes)
                                    {
                                        foreach (XmlNode channelNode in ChannelsXmlNode.ChildNodes)
                                        {
                                            // The // step selects the first DataType element
                                            // anywhere below the Acquisition child, not only a
                                            // direct child.
                                            XmlNode DataTypeXmlNode = channelNode.SelectSingleNode("Acquisition//DataType");
                                            if (DataTypeXmlNode.NodeType != XmlNodeType.None && DataTypeXmlNode.InnerText.StartsWith("ADST_"))
                                            {
                                                // The old text is kept so the message after the
                                                // switch can show both the old and the new value.
                                                string OldDataType = DataTypeXmlNode.InnerText;
                                                switch (DataTypeXmlNode.InnerText)
                                                {
                                                    // ADST_BIGTYPE is first set to VOID and then chosen
                                                    // by VariableSize: "1" gives BIT, "2" INT16, "4"
                                                    // INT32 and "8" INT64. Any other size, such as "3",
                                                    // keeps VOID.
                                                    case "ADST_BIGTYPE":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        XmlNode VariableSizeXmlNode = channelNode.SelectSingleNode("Acquisition//VariableSize");
                                                        if (VariableSizeXmlNode.NodeType != XmlNodeType.None)
                                                        {
                                                            switch (VariableSizeXmlNode.InnerText)
                                                            {
                                                                case "1":
                                                                    DataTypeXmlNode.InnerText = Scope2DataType.BIT.ToString();
                                                                    break;
                                                                case "2":
                                                                    DataTypeXmlNode.InnerText = Scope2DataType.INT16.ToString();
                                                                    break;
                                                                case "4":
                                                                    DataTypeXmlNode.InnerText = Scope2DataType.INT32.ToString();
                                                                    break;
                                                                case "8":
                                                                    DataTypeXmlNode.InnerText = Scope2DataType.INT64.ToString();
                                                                    break;
                                                            }
                                                        }
                                                        break;
                                                    case "ADST_BIT":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.BIT.ToString();
                                                        break;
                                                    case "ADST_INT16":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.INT16.ToString();
                                                        break;
                                                    case "ADST_INT32":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.INT32.ToString();
                                                        break;
                                                    case "ADST_INT64":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.INT64.ToString();
                                                        break;
                                                    case "ADST_INT8":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.INT8.ToString();
                                                        break;
                                                    case "ADST_MAXTYPES":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                    case "ADST_REAL32":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.REAL32.ToString();
                                                        break;
                                                    case "ADST_REAL64":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.REAL64.ToString();
                                                        break;
                                                    case "ADST_REAL80":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                    case "ADST_STRING":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                    case "ADST_UINT16":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.UINT16.ToString();
                                                        break;
                                                    case "ADST_UINT32":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.UINT32.ToString();
                                                        break;
                                                    case "ADST_UINT64":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.UINT64.ToString();
                                                        break;
                                                    case "ADST_UINT8":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.UINT8.ToString();
                                                        break;
                                                    case "ADST_VOID":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                    case "ADST_WSTRING":
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                    // Any ADST_ name not listed above also becomes VOID.
                                                    default:
                                                        DataTypeXmlNode.InnerText = Scope2DataType.VOID.ToString();
                                                        break;
                                                }
                                                // One message is raised for every converted channel,
                                                // including those that ended up as VOID.
                                                Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", DataTypeXmlNode.Name, OldDataType, DataTypeXmlNode.InnerText), MessageEventArgs.MessageType.Message);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Per chart, a toolbar list under Style that exactly matches the old list is replaced by
        /// the new one. The new list replaces PanButton and ZoomButton with PanXButton and
        /// ZoomXButton and appends the XY, overview and master controls. Any other list is kept
        /// unchanged.
        /// </summary>
        private static void ChangeEnabledButtons(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (var chartNode in ChartsXMLNode.ChildNodes)
                {
                    XmlNode EnabledButtonsXmlNode = ((XmlNode)chartNode).SelectSingleNode("Style//EnabledButtons");
                    string OldButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanButton ZoomButton UnzoomButton";
                    string NewButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanXButton ZoomXButton UnzoomButton " +
                        "PanXYButton ZoomXYButton ZoomOutMaxButton OverviewButton Splitter6 MasterLabel";

                    if (EnabledButtonsXmlNode != null && EnabledButtonsXmlNode.InnerText == OldButtons)
                    {
                        EnabledButtonsXmlNode.InnerText = NewButtons;
                        Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", EnabledButtonsXmlNode.Name, OldButtons, NewButtons), MessageEventArgs.MessageType.Message);
                    }
                }
            }
        }
        private static void ChangeEnabledButtons2(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (var chartNode in ChartsXMLNode.ChildNodes)
                {
                    XmlNode EnabledButtonsXmlNode = ((XmlNode)chartNode).SelectSingleNode("Style//EnabledButtons");
                    string OldButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanButton ZoomButton UnzoomButton PanXYButton ZoomXYButton ZoomOutMaxButton";
                    string NewButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanXButton ZoomXButton UnzoomButton " +
                        "PanXYButton ZoomXYButton ZoomOutMaxButton OverviewButton Splitter6 MasterLabel";

                    if (EnabledButtonsXmlNode != null && EnabledButtonsXmlNode.InnerText.Length == OldButtons.Length)
                    {
                        EnabledButtonsXmlNode.InnerText = NewButtons;
                        Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", EnabledButtonsXmlNode.Name, OldButtons, NewButtons), MessageEventArgs.MessageType.Message);
                    }
                }
            }
        }
        private static void ChangeEnabledButtons3(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (var chartNode in ChartsXMLNode.ChildNodes)
                {
                    XmlNode EnabledButtonsXmlNode = ((XmlNode)chartNode).SelectSingleNode("Style//EnabledButtons");
                    string OldButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanButton ZoomButton UnzoomButton PanXYButton ZoomXYButton ZoomOutMaxButton OverviewButton";
                    string NewButtons = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig " +
                        "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanXButton ZoomXButton UnzoomButton " +
                        "PanXYButton ZoomXYButton ZoomOutMaxButton OverviewButton Splitter6 MasterLabel";

                    if (EnabledButtonsXmlNode != null && EnabledButtonsXmlNode.InnerText.Length == OldButtons.Length)
                    {
                        EnabledButtonsXmlNode.InnerText = NewButtons;
                        Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", EnabledButtonsXmlNode.Name, OldButtons, NewButtons), MessageEventArgs.MessageType.Message);
                    }
                }
            }
        }
        /// <summary>
        /// For each chart whose ChartType is exactly "XY", every ScopeXYAxisSerializable element
        /// below its XYAxes loses its Channels child. Axes without that child, and charts of any
        /// other type, are left unchanged.
        /// </summary>
        private static void RemoveChannelsListFromXYAxes(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (XmlNode chartNode in ChartsXMLNode.ChildNodes)
                {
                    // Because of short-circuit evaluation, charts with no children are skipped
                    // before their ChartType is looked up.
                    if (chartNode.HasChildNodes && chartNode.SelectSingleNode("ChartType").InnerText.Equals("XY"))
                    {
                        foreach (XmlNode XYAxes in chartNode.SelectNodes("XYAxes//ScopeXYAxisSerializable"))
                        {
                            XmlNode channelList = XYAxes.SelectSingleNode("Channels");
                            // SelectSingleNode finds only the first Channels child of each axis,
                            // so exactly one such element is removed per axis.
                            if(channelList != null) XYAxes.RemoveChild(channelList);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same chart, axis and channel path as ChangeDataType. Where Oversample parses
        /// as an unsigned number greater than 1 and SampleTime also parses, SampleTime is divided
        /// by the oversampling factor and the change is reported. An Oversample of 0 or 1, or text
        /// that does not parse, leaves the channel unchanged.
        /// </summary>
        private static void ChangeOversamplingSampleTime(XmlDocument doc)
        {
            XmlNode ChartsXMLNode = doc.SelectSingleNode("ScopeViewSerializable//Charts");
            if (ChartsXMLNode.HasChildNodes)
            {
                foreach (XmlNode chartNode in ChartsXMLNode.ChildNodes)
                {
                    if (chartNode.HasChildNodes)
                    {
                        XmlNode YAxesXmlNode = chartNode.SelectSingleNode("YAxes");
                        if (YAxesXmlNode.HasChildNodes)
                        {
                            foreach (XmlNode yAxisNode in YAxesXmlNode.ChildNodes)
                            {
                                if (yAxisNode.HasChildNodes)
                                {
                                    XmlNode ChannelsXmlNode = yAxisNode.SelectSingleNode("Channels");
                                    if (ChannelsXmlNode != null && ChannelsXmlNode.HasChildNodes)
                                    {
                                        foreach (XmlNode channelNode in ChannelsXmlNode.ChildNodes)
                                        {
                                            XmlNode OversampleXmlNode = channelNode.SelectSingleNode("Acquisition//Oversample");
                                            if (OversampleXmlNode.NodeType != XmlNodeType.None)
                                            {
                                                uint oversample = 0;
                                                if (uint.TryParse(OversampleXmlNode.InnerText, out oversample) && oversample > 1)
                                                {
                                                    XmlNode SampleTimeXmlNode = channelNode.SelectSingleNode("Acquisition//SampleTime");
                                                    if (SampleTimeXmlNode.NodeType != XmlNodeType.None)
                                                    {
                                                        // The starting value 10000 never reaches the
                                                        // division: TryParse overwrites it, and the division
                                                        // below runs only when parsing succeeds.
                                                        uint sampleTime = 10000;
                                                        if (uint.TryParse(SampleTimeXmlNode.InnerText, out sampleTime))
                                                        {
                                                            string oldSampleTime = SampleTimeXmlNode.InnerText;
                                                            // Integer division truncates, so a sample time of
                                                            // 10000 with oversampling 3 becomes 3333.
                                                            sampleTime = sampleTime / oversample;
                                                            SampleTimeXmlNode.InnerText = sampleTime.ToString();
                                                            Message(string.Format("Substitude config element '{0}' form '{1}' to '{2}'.", SampleTimeXmlNode.Name, oldSampleTime, SampleTimeXmlNode.InnerText), MessageEventArgs.MessageType.Message);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        #endregion Version

        /// <summary>
        /// Set chart settings form string.
        /// </summary>
        /// <param name="text">The string containing the scope setting to read from.</param>
        /// <returns>The created scope view setting.</returns>
        public static IScopeView ReadScopeFromString(string text)
		{
            // No version check or migration runs here, so the text must already be in the current
            // layout, such as the output of WriteScopeToString.
            XmlReader xr = XmlReader.Create(new StringReader(text));
            ScopeViewSerializable s = new ScopeViewSerializable();
            // Positions the reader on the first ScopeViewSerializable element, which
            // WriteScopeToString writes as the root.
            xr.ReadToDescendant(typeof(ScopeViewSerializable).Name);
			s.ReadXml(xr);
			return s;
        }

        /// <summary>
        /// Save chart setting to string.
        /// </summary>
        /// <param name="scope">The scope chart settings to be writen.</param>
        /// <returns>The string containing the saved scope setting.</returns>
        public static string WriteScopeToString(IScopeView scope)
        {
            // Produces the same XML layout as WriteScope(IScopeView, Stream), only collected into
            // a string instead of a stream.
            ScopeViewSerializable s = new ScopeViewSerializable(scope);
            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = false;
            XmlWriter xw = XmlWriter.Create(stringWriter, settings);

            xw.WriteStartElement(s.GetType().Name);
            s.WriteXml(xw);
            xw.WriteEndElement();
            xw.Close();
            // The text is taken only after the XmlWriter is closed, because closing flushes the
            // writer's buffer into the StringWriter.
            string str = stringWriter.ToString();
            stringWriter.Close();
            return str;
        }

        #region Logging
        /// <summary>
        /// Raises MessageEvent with a null sender and the given text and type. When no handler is
        /// subscribed, the message is dropped and nothing else happens.
        /// </summary>
        internal static void Message(string msg, MessageEventArgs.MessageType type)
        {
            if (MessageEvent != null)
            {
                MessageEventArgs msgEventArgs = new MessageEventArgs(msg, type);
                MessageEvent(null, msgEventArgs);
            }
        }
        #endregion Logging
    }
}
