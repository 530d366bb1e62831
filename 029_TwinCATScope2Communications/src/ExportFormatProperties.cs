/*
 * Holds per-format export options and round-trips them through XML by hand. BINProperties,
 * CSVProperties and DataBaseProperties each fix their format tag and file extension and set
 * defaults in their constructors. Each pairs a WriteXML that emits one wrapper element named after
 * the class with a ReadXml that walks the reader to the matching end tag, dispatching on child
 * element names. Some enum settings also get int proxies, so attribute-based XML serialization
 * stores them as numbers. TableListExtension.ValidateTables checks database table lists, renaming
 * or rejecting duplicate titles before each table validates its columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    #region BIN
    /// <summary>
    /// Options for the binary export written to .svb files; the parameterless constructor gives the
    /// standard BIN header with nothing excluded or scaled.
    /// </summary>
    public class BINProperties : FormatProperties
    {
        /// <summary>
        /// Copies each argument unchanged; ScaleValues is inherited from FormatProperties rather
        /// than declared here.
        /// </summary>
        public BINProperties(bool excludeHeader, HeaderKonfig header, bool scaleValues, bool excludeTimeLines)
        {
            ExcludeHeader = excludeHeader;
            Header = header;
            ScaleValues = scaleValues;
            ExcludeTimeLines = excludeTimeLines;
        }
        public BINProperties()
        {
            ExcludeHeader = false;
            Header = HeaderKonfig.StandardBIN;
            ScaleValues = false;
            ExcludeTimeLines = false;
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.BIN;

        [XmlIgnore]
        public override string Extension => ".svb";

        public bool ExcludeHeader { get; set; }
        public bool ExcludeTimeLines { get; set; }

        [XmlIgnore]
        public HeaderKonfig Header { get; set; }
        /// <summary>
        /// Int proxy for Header. The enum itself is marked XmlIgnore, so attribute-based
        /// serialization writes its numeric value under the element name Header. The setter casts
        /// any integer back without checking that it is a defined HeaderKonfig member.
        /// </summary>
        [XmlElement("Header")]
        public int HeaderValue
        {
            get { return (int)Header; }
            set { Header = (HeaderKonfig)value; }
        }

        /// <summary>
        /// Reads the children of a BINProperties element. Each recognised element is consumed by a
        /// ReadElementContent call, which leaves the reader on the following node, so the loop
        /// continues without another Read. The loop ends at the BINProperties end tag, or earlier
        /// if Read reports the end of the input.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != "BINProperties")
            {
                bool flag = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "ScaleValues":
                            // A value bool.TryParse rejects (anything but true or false, in any
                            // letter case) is dropped and the property keeps its current value;
                            // the element has already been consumed either way.
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ScaleValues = flag;
                            continue;
                        case "Header":
                            // Unlike the boolean fields this is not guarded by a TryParse, so
                            // non-numeric Header content makes the reader throw out of ReadXml.
                            HeaderValue = reader.ReadElementContentAsInt();
                            continue;
                        case "ExcludeHeader":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ExcludeHeader = flag;
                            continue;
                        case "ExcludeTimeLines":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ExcludeTimeLines = flag;
                            continue;
                        // The wrapper start tag carries no value; Read steps inside it so its
                        // children are visited.
                        case "BINProperties":
                            reader.Read();
                            continue;
                        // Unknown elements are skipped whole, including any children, so foreign
                        // settings do not stop the read.
                        default:
                            reader.ReadInnerXml();
                            continue;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
                else if (!reader.Read()) { break; }
            }
            // Consumes the BINProperties end tag and skips trailing whitespace, so the caller
            // resumes at the next sibling.
            reader.Read();
            if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
        }

        /// <summary>
        /// Writes one BINProperties element whose children use the names ReadXml recognises.
        /// Booleans come out as True or False, which bool.TryParse reads back, and Header is
        /// written as its integer value.
        /// </summary>
        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("BINProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            writer.WriteElementString("Header", HeaderValue.ToString());
            writer.WriteElementString("ExcludeHeader", ExcludeHeader.ToString());
            writer.WriteElementString("ExcludeTimeLines", ExcludeTimeLines.ToString());
            writer.WriteEndElement();
        }
    }

    #endregion BIN

    #region CSV

    /// <summary>
    /// Options for delimited text export (.csv). The parameterless constructor defaults to a tab
    /// separator, comma decimal mark, all timelines, full header, EOF marker on, no marker tables,
    /// and both marker-table filters on.
    /// </summary>
    public class CSVProperties : FormatProperties
    {
        private List<string> _MarkerTables;

        /// <summary>
        /// Maps the single excludeDoubleTimestamp flag onto TimelineMode through ExportEnumHelper
        /// and always starts with no marker tables; ArraySeperator and the Additional options keep
        /// their type defaults.
        /// </summary>
        public CSVProperties(CSVSeperator seperator, bool excludeDoubleTimestamp,
            HeaderKonfig headerKonfiguration, string decimalMark, bool scaleValues, bool sortChannels, bool containEOF, bool IncludeTriggerInfos = false, bool FullTimeStamp = false)
        {
            Seperator = seperator;
            TimelineMode = ExportEnumHelper.TimelinesFromExclude(excludeDoubleTimestamp);
            HeaderKonfiguration = headerKonfiguration;
            DecimalMark = decimalMark;
            ScaleValues = scaleValues;
            SortChannels = sortChannels;
            ContainEOF = containEOF;
            this.IncludeTriggerInfos = IncludeTriggerInfos;
            this.FullTimeStamp = FullTimeStamp;
            IncludeMarkerTables = GroupSelect.None;
            MarkerTables = new List<string>();
            MarkerTableOnlyIncludedChannels = true;
            MarkerTableOnlyIncludedMarker = true;
        }

        public CSVProperties()
        {
            Seperator = CSVSeperator.Tab;
            TimelineMode = Timelines.All;
            HeaderKonfiguration = HeaderKonfig.All;
            DecimalMark = ",";
            ScaleValues = false;
            SortChannels = false;
            ContainEOF = true;
            FullTimeStamp = false;
            IncludeMarkerTables = GroupSelect.None;
            MarkerTables = new List<string>();
            MarkerTableOnlyIncludedChannels = true;
            MarkerTableOnlyIncludedMarker = true;
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.CSV;

        [XmlIgnore]
        public override string Extension => ".csv";

        public string DecimalMark { get; set; }

        [XmlIgnore]
        public CSVSeperator Seperator { get; set; }
        /// <summary>
        /// XmlSerializer stores Seperator as an integer through this proxy, while WriteXML and
        /// ReadXml use the string form from CSVSeperatorHelper instead.
        /// </summary>
        [XmlElement("Seperator")]
        public int SeperatorValue
        {
            get { return (int)Seperator; }
            set { Seperator = (CSVSeperator)value; }
        }
        /// <summary>
        /// Character view of Seperator, converted both ways by CSVSeperatorHelper; only the
        /// underlying enum is serialized.
        /// </summary>
        [XmlIgnore]
        public char SeperatorChar
        {
            get { return CSVSeperatorHelper.ToChar(Seperator); }
            set { Seperator = CSVSeperatorHelper.SeperatorFromChar(value); }
        }

        /// <summary>
        /// Unlike Seperator, ArraySeperator has no int proxy, so attribute-based serialization
        /// writes the enum itself. Neither constructor sets it, so it starts at the enum's zero
        /// value.
        /// </summary>
        public CSVSeperator ArraySeperator { get; set; }
        [XmlIgnore]
        public char ArraySeperatorChar
        {
            get { return CSVSeperatorHelper.ToChar(ArraySeperator); }
            set { ArraySeperator = CSVSeperatorHelper.SeperatorFromChar(value); }
        }

        /// <summary>
        /// Derived and read-only: true for any TimelineMode other than All. Only this flag is
        /// written to XML, and ReadXml turns it back into a mode through
        /// ExportEnumHelper.TimelinesFromExclude. A save and reload therefore keeps only whether
        /// the mode was All, not which other mode was chosen.
        /// </summary>
        public bool ExcludeDoubleTimestamp => TimelineMode != Timelines.All;

        public Timelines TimelineMode { get; set; }

        public InterpolationMode Interpolation { get; set; }

        [XmlIgnore]
        public HeaderKonfig HeaderKonfiguration { get; set; }
        [XmlElement("HeaderKonfiguration")]
        public int HeaderValue
        {
            get { return (int)HeaderKonfiguration; }
            set { HeaderKonfiguration = (HeaderKonfig)value; }
        }

        public bool SortChannels { get; set; }

        public bool ContainEOF { get; set; }

        public bool IncludeTriggerInfos { get; set; }

        public bool FullTimeStamp { get; set; }

        public GroupSelect IncludeMarkerTables { get; set; }
        /// <summary>
        /// Marker table identifiers, written by WriteXML as MarkerTable children of a MarkerTables
        /// element. The setter replaces null with a new empty list. Both constructors assign it, so
        /// WriteXML and ReadXml can use Count and Add without a null check.
        /// </summary>
        [XmlIgnore]
        public List<string> MarkerTables
        {
            get { return _MarkerTables; }
            set
            {
                if(value == null) { value = new List<string>(); }
                if (_MarkerTables != value)
                {
                    _MarkerTables = value;
                }
            }
        }
        public bool MarkerTableOnlyIncludedChannels { get; set; }
        public bool MarkerTableOnlyIncludedMarker { get; set; }

        public bool AdditionalEmptyLine { get; set; }

        public bool AdditionalArraySeperator { get; set; }

        /// <summary>
        /// Same reading scheme as BINProperties.ReadXml, ending at the CSVProperties end tag.
        /// Dispatch is by name, so element order does not matter. Elements absent from the XML
        /// leave the constructor defaults in place.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != "CSVProperties")
            {
                bool flag = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "ScaleValues":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ScaleValues = flag;
                            continue;
                        case "DecimalMark":
                            DecimalMark = reader.ReadElementContentAsString();
                            continue;
                        case "Seperator":
                            // Separators are read from the string form written by
                            // CSVSeperatorHelper.ConverterToString, not from the integer
                            // SeperatorValue.
                            Seperator = CSVSeperatorHelper.SeperatorFromString(reader.ReadElementContentAsString());
                            continue;
                        case "ArraySeperator":
                            ArraySeperator = CSVSeperatorHelper.SeperatorFromString(reader.ReadElementContentAsString());
                            continue;
                        case "ExcludeDoubleTimestamp":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            // The stored flag is turned back into a timeline mode; if the element
                            // is missing, the default of All stays.
                            TimelineMode = ExportEnumHelper.TimelinesFromExclude(flag);
                            continue;
                        case "HeaderKonfiguration":
                            HeaderValue = reader.ReadElementContentAsInt();
                            continue;
                        case "SortChannels":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            SortChannels = flag;
                            continue;
                        case "ContainEOF":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ContainEOF = flag;
                            continue;
                        case "IncludeTriggerInfos":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            IncludeTriggerInfos = flag;
                            continue;
                        case "FullTimeStamp":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            FullTimeStamp = flag;
                            continue;
                        case "AdditionalEmptyLine":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            AdditionalEmptyLine = flag;
                            continue;
                        case "AdditionalArraySeperator":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            AdditionalArraySeperator = flag;
                            continue;
                        case "IncludeMarkerTables":
                            // Enum.TryParse accepts the member name that WriteXML writes, and also
                            // a numeric string; anything else leaves IncludeMarkerTables
                            // unchanged.
                            if (!Enum.TryParse(reader.ReadElementContentAsString(), out GroupSelect groups)) { continue; }
                            IncludeMarkerTables = groups;
                            continue;
                        case "MarkerTableOnlyIncludedChannels":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            MarkerTableOnlyIncludedChannels = flag;
                            continue;
                        case "MarkerTableOnlyIncludedMarker":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            MarkerTableOnlyIncludedMarker = flag;
                            continue;
                        case "MarkerTable":
                            // Each MarkerTable child is appended to the existing list, so reading
                            // into an object that already holds entries adds to them rather than
                            // replacing them.
                            string markerID = reader.ReadElementContentAsString();
                            MarkerTables.Add(markerID);
                            continue;
                        // MarkerTables is only a container; stepping inside lets its MarkerTable
                        // children reach the case above.
                        case "MarkerTables":
                        case "CSVProperties":
                            reader.Read();
                            continue;                                               
                        default:
                            reader.ReadInnerXml();
                            continue;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
                else if (!reader.Read()) { break; }
            }
            reader.Read();
            if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
        }

        /// <summary>
        /// Writes a CSVProperties element that ReadXml can read back. The two Additional flags are
        /// written only when true, and the MarkerTables container only when non-empty. On reading,
        /// their absence yields false and an empty list, so the outcome is the same.
        /// </summary>
        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("CSVProperties");
            writer.WriteElementString("DecimalMark", DecimalMark);
            writer.WriteElementString("Seperator", CSVSeperatorHelper.ConverterToString(Seperator));
            writer.WriteElementString("ArraySeperator", CSVSeperatorHelper.ConverterToString(ArraySeperator));
            // TimelineMode is stored only as this derived flag.
            writer.WriteElementString("ExcludeDoubleTimestamp", ExcludeDoubleTimestamp.ToString());
            writer.WriteElementString("HeaderKonfiguration", HeaderValue.ToString());
            writer.WriteElementString("SortChannels", SortChannels.ToString());
            writer.WriteElementString("ContainEOF", ContainEOF.ToString());
            writer.WriteElementString("IncludeTriggerInfos", IncludeTriggerInfos.ToString());
            writer.WriteElementString("FullTimeStamp", FullTimeStamp.ToString());
            // Written by member name, which Enum.TryParse in ReadXml reads back.
            writer.WriteElementString("IncludeMarkerTables", Enum.GetName(typeof(GroupSelect), IncludeMarkerTables));
            writer.WriteElementString("MarkerTableOnlyIncludedChannels", MarkerTableOnlyIncludedChannels.ToString());
            writer.WriteElementString("MarkerTableOnlyIncludedMarker", MarkerTableOnlyIncludedMarker.ToString());
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            if (AdditionalEmptyLine) { writer.WriteElementString("AdditionalEmptyLine", AdditionalEmptyLine.ToString()); }           
            if (AdditionalArraySeperator) { writer.WriteElementString("AdditionalArraySeperator", AdditionalArraySeperator.ToString()); }
            if (MarkerTables.Count > 0)
            {
                writer.WriteStartElement("MarkerTables");
                foreach (string markerPath in MarkerTables)
                {
                    writer.WriteElementString("MarkerTable", markerPath);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    #endregion CSV

    #region ".Net" MS SQL Server
    /// <summary>
    /// Options for export to a database target. The parameterless constructor describes a CSV-type
    /// target at AmsNetId.LocalHost with database ID 0. The AmsNetId constructor switches Type to
    /// MS_SQL.
    /// </summary>
    public class DataBaseProperties : FormatProperties
    {
        /// <summary>
        /// Constructor to initalize DataBaseProperties with CSV type
        /// </summary>
        public DataBaseProperties()
        {
            Type = DataBaseType.CSV;
            Tables = new List<DataBaseTableDefinition>();
            AmsNetId = AmsNetId.LocalHost;
            DataBaseID = 0;
            CreateTables = false;
            OverwriteTables = false;
            Folder = "";
        }

        public DataBaseProperties(AmsNetId AmsNetId = null, uint DataBaseID = 0, bool CreateTables = false, bool OverwriteTables = false) : this()
        {
            Type = DataBaseType.MS_SQL;

            if (AmsNetId == null) { this.AmsNetId = AmsNetId.LocalHost; } else { this.AmsNetId = AmsNetId; }
            this.DataBaseID = DataBaseID;
            this.CreateTables = CreateTables;
            this.OverwriteTables = OverwriteTables;
            DBServerVersion = new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Keeps Type at CSV from the parameterless constructor and changes only OverwriteTables. A
        /// single bool argument binds here, because the other optional constructor's first
        /// parameter is an AmsNetId.
        /// </summary>
        public DataBaseProperties(bool OverwriteTables = false) : this()
        {
            this.OverwriteTables = OverwriteTables;
        }

        [XmlIgnore]
        public override ExportFormat Format
        {
            get { return ExportFormat.DataBaseServer; }
        }

        [XmlIgnore]
        public override string Extension
        {
            get { return ".db"; }
        }
        public enum DataBaseType{
            None,
            CSV,
            MS_SQL
        }
        public DataBaseType Type { get; set; }
        public AmsNetId AmsNetId { get; set; }
        public uint DataBaseID { get; set; }
        public bool CreateTables { get; set; }
        /// <summary>
        /// Excluded from XML and not handled by ReadXml or WriteXML. It is null after the
        /// parameterless or bool constructor unless set in code.
        /// </summary>
        [XmlIgnore]
        public Version DBServerVersion { get; set; }
        public bool OverwriteTables { get; set; }
        public string Folder { get; set; } = "";
        /// <summary>
        /// Contains all tables, which are written from scope data to data base server.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<DataBaseTableDefinition>  Tables { get; set; }
        /// <summary>
        /// Validates the content for the database export
        /// </summary>
        public void ValidateTables(bool CorrectTitles)
        {
            // With CorrectTitles false, a duplicate table title throws InvalidOperationException;
            // with it true, the duplicate is renamed in place in Tables.
            TableListExtension.ValidateTables(Tables, CorrectTitles);
        }
        /// <summary>
        /// Same reading scheme as the other ReadXml methods, ending at the DataBaseProperties end
        /// tag. A value that fails its TryParse, such as a non-numeric or negative DataBaseID,
        /// leaves the current value.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != "DataBaseProperties")
            {
                bool flag = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "ScaleValues":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            ScaleValues = flag;
                            continue;
                        case "Type":
                            if (!Enum.TryParse(reader.ReadElementContentAsString(), out DataBaseType type)) { continue; }
                            Type = type;
                            continue;
                        case "AmsNetId":
                            AmsNetId id;
                            if (!AmsNetId.TryParse(reader.ReadElementContentAsString(), out id)) { continue; }
                            AmsNetId = id;
                            continue;
                        case "DataBaseID":
                            uint dataBaseId;
                            if (!uint.TryParse(reader.ReadElementContentAsString(), out dataBaseId)) { continue; }
                            DataBaseID = dataBaseId;
                            continue;
                        case "CreateTables":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            CreateTables = flag;
                            continue;
                        case "OverwriteTables":
                            if (!bool.TryParse(reader.ReadElementContentAsString(), out flag)) { continue; }
                            OverwriteTables = flag;
                            continue;
                        case "Folder":
                            Folder = reader.ReadElementContentAsString();
                            continue;
                        case "Table":
                            // Each Table element is read by a new DataBaseTableDefinition through
                            // its own ReadXML and appended to Tables in document order; existing
                            // entries are kept.
                            DataBaseTableDefinition table = new DataBaseTableDefinition();
                            table.ReadXML(reader);
                            Tables.Add(table); 
                            continue;
                        case "Tables":
                        case "DataBaseProperties":
                            reader.Read();
                            continue;
                        default:
                            reader.ReadInnerXml();
                            continue;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
                else if (!reader.Read()) { break; }
            }
            reader.Read();
            if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
        }

        /// <summary>
        /// Writes the database settings. Tables are written only when the list is non-empty, each
        /// through its own WriteXML inside a Tables element that ReadXml steps into. Type is
        /// written by member name for Enum.TryParse, and AmsNetId through ToString for
        /// AmsNetId.TryParse.
        /// </summary>
        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("DataBaseProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            writer.WriteElementString("Type", Enum.GetName(typeof(DataBaseType), Type));
            writer.WriteElementString("AmsNetId", AmsNetId.ToString());
            writer.WriteElementString("DataBaseID", DataBaseID.ToString());
            writer.WriteElementString("CreateTables", CreateTables.ToString());
            writer.WriteElementString("OverwriteTables", OverwriteTables.ToString());
            writer.WriteElementString("Folder", Folder.ToString());
            if(Tables.Count > 0)
            {
                writer.WriteStartElement("Tables");
                    foreach (DataBaseTableDefinition table in Tables)
                    {
                        table.WriteXML(writer);
                    }
                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();
        }
    }

    public static class TableListExtension
    {
        /// <summary>
        /// Walks the tables in list order, recording each title once it is accepted. The first
        /// table with a given title keeps it. A later duplicate is renamed through
        /// GetFreeTableTitle or, with CorrectTitles false, stops with InvalidOperationException,
        /// leaving earlier tables already validated. Example: for titles A, A, A with correction
        /// on, the second becomes A (1) and the third A (2), because the third's search finds A (1)
        /// in use.
        /// </summary>
        public static void ValidateTables(this List<DataBaseTableDefinition> Tables, bool CorrectTitles)
        {
            List<string> titleList = new List<string>();
            for(int i = 0; i < Tables.Count; i++)
            {
                DataBaseTableDefinition t = Tables[i];
                if (titleList.Contains(t.Title))
                {
                    if (CorrectTitles)
                    {
                        t.Title = Tables.GetFreeTableTitle(t.Title);
                    }
                    else
                    {
                        throw new InvalidOperationException("No doubled TableTitles are allowed in DataBaseExport");
                    }
                }
                // Columns are validated after the title is settled, using the same CorrectTitles
                // choice. The final title is recorded so later tables are compared against it.
                t.ValidateColumns(CorrectTitles);
                titleList.Add(t.Title);
            }
        }

        /// <summary>
        /// Returns the first title of the form RefTitle (n), counting n up from 1, that no table in
        /// the list currently uses. The check covers every table, including ones ValidateTables has
        /// not reached yet.
        /// </summary>
        private static string GetFreeTableTitle(this List<DataBaseTableDefinition> Tables, string RefTitle)
        {
            int j = 1;
            string Title = string.Format("{0} ({1})", RefTitle, j);
            while (Tables.Any(x => x.Title == Title))
            {
                Title = string.Format("{0} ({1})", RefTitle, j++);
            }
            return Title;
        }
    }
    #endregion ".Net" MS SQL Server
}
