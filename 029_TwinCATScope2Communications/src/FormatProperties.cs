using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Settings of one export format. Each format writes itself as an element named after its
    /// class (WriteXML) and reads that element back (ReadXml); the XmlSerializer of
    /// ExporterSettings goes through these two methods.
    /// </summary>
    public abstract class FormatProperties : IXmlSerializable
    {
        [XmlIgnore]
        public abstract ExportFormat Format { get; }

        [XmlIgnore]
        public abstract string Extension { get; }

        public bool ScaleValues { get; set; }

        /// <summary>
        /// IXmlSerializable requires this method. Null is the expected return when no schema is
        /// supplied.
        /// </summary>
        public XmlSchema GetSchema() { return null; }

        public abstract void ReadXml(XmlReader reader);

        public abstract void WriteXML(XmlWriter writer);

        /// <summary>
        /// Implemented explicitly so the serializer reaches WriteXML, the differently cased name
        /// the subclasses override.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            WriteXML(writer);
        }

        /// <summary>
        /// Default settings of a format.
        /// </summary>
        public static FormatProperties GetFormatProperties(ExportFormat format)
        {
            // Any format without a case, CSV included, gets CSVProperties.
            switch (format)
            {
                case ExportFormat.BIN: return new BINProperties();
                case ExportFormat.DAT: return new DATProperties();
                case ExportFormat.TDMS: return new TDMSProperties();
                case ExportFormat.SVD: return new SVDProperties();
                case ExportFormat.Event: return new EventProperties();
                case ExportFormat.DataBaseServer: return new DataBaseProperties();
                case ExportFormat.JPEG: return new JPEGProperties();
                default: return new CSVProperties();
            }
        }

        /// <summary>
        /// Reads the elements inside the element rootName, as BINProperties and CSVProperties do:
        /// read gets each element's name and text; elements it does not know are skipped, and the
        /// reader ends behind the closing tag.
        /// </summary>
        protected static void ReadElements(XmlReader reader, string rootName, Action<string, string> read)
        {
            // The loop ends only at the end tag of rootName. Other end tags and nodes fall through
            // to Read in the last branch.
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The root's own start tag is stepped into rather than read as content, so
                    // this works whether the reader starts on the root or before it.
                    if (reader.Name == rootName)
                    {
                        reader.Read();
                        continue;
                    }
                    string name = reader.Name;
                    // ReadElementContentAsString consumes the whole element and leaves the reader
                    // on the following node, so no Read follows. An element that holds child
                    // elements makes it throw.
                    read(name, reader.ReadElementContentAsString());
                }
                else if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
                else if (!reader.Read()) { break; }
            }
            // Steps past the root's end tag. The whitespace skip below leaves the caller on the
            // next content node.
            reader.Read();
            if (reader.NodeType == XmlNodeType.Whitespace) { reader.MoveToContent(); }
        }

        protected static bool ReadBool(string value, bool current)
        {
            // A missing or unparseable value keeps current, so entries absent from the XML keep
            // the constructor defaults. TryParse takes "True" and "False" in any case, as
            // bool.ToString writes them.
            return bool.TryParse(value, out bool parsed) ? parsed : current;
        }
    }

    #region DAT
    public class DATProperties : FormatProperties
    {
        /// <summary>
        /// Defaults: empty author, implicit time stamp and unit on, general time channel and
        /// offset/scale factor off.
        /// </summary>
        public DATProperties()
            : this(string.Empty, true, false, false, true)
        {
        }

        public DATProperties(string author, bool implicitTimeStamp, bool generalTimeChannel, bool offsetAndScaleFactor, bool unit)
        {
            Author = author;
            ImplicitTimeStamp = implicitTimeStamp;
            GeneralTimeChannel = generalTimeChannel;
            OffsetAndScaleFactor = offsetAndScaleFactor;
            Unit = unit;
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.DAT;

        [XmlIgnore]
        public override string Extension => ".dat";

        public string Author { get; set; }
        public bool ImplicitTimeStamp { get; set; }
        public bool GeneralTimeChannel { get; set; }
        public bool OffsetAndScaleFactor { get; set; }
        public bool Unit { get; set; }

        public override void ReadXml(XmlReader reader)
        {
            ReadElements(reader, "DATProperties", (name, value) =>
            {
                switch (name)
                {
                    case "ScaleValues": ScaleValues = ReadBool(value, ScaleValues); break;
                    case "Author": Author = value; break;
                    case "ImplicitTimeStamp": ImplicitTimeStamp = ReadBool(value, ImplicitTimeStamp); break;
                    case "GeneralTimeChannel": GeneralTimeChannel = ReadBool(value, GeneralTimeChannel); break;
                    case "OffsetAndScaleFactor": OffsetAndScaleFactor = ReadBool(value, OffsetAndScaleFactor); break;
                    case "Unit": Unit = ReadBool(value, Unit); break;
                }
            });
        }

        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("DATProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            // A null Author is written as an empty element and reads back as an empty string, not
            // null.
            writer.WriteElementString("Author", Author ?? string.Empty);
            writer.WriteElementString("ImplicitTimeStamp", ImplicitTimeStamp.ToString());
            writer.WriteElementString("GeneralTimeChannel", GeneralTimeChannel.ToString());
            writer.WriteElementString("OffsetAndScaleFactor", OffsetAndScaleFactor.ToString());
            writer.WriteElementString("Unit", Unit.ToString());
            writer.WriteEndElement();
        }
    }
    #endregion DAT

    #region TDMS
    public class TDMSProperties : FormatProperties
    {
        public TDMSProperties()
        {
            Author = string.Empty;
            Title = string.Empty;
            GroupBy = TDMSGroupBY.Axis;
            FilePer = TDMSGroupBY.Projekt;
            IncludeUnit = true;
            AllTimeLines = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so FilePer, which has no parameter here,
        /// keeps its default of Projekt.
        /// </summary>
        public TDMSProperties(bool allTimeLines, TDMSGroupBY groupBy, string author, string title, bool includeActualTime,
            bool scaleValues, bool includeUnit, bool includeMinMax, bool includeRecStartStop)
            : this()
        {
            AllTimeLines = allTimeLines;
            GroupBy = groupBy;
            Author = author;
            Title = title;
            IncludeActualTime = includeActualTime;
            ScaleValues = scaleValues;
            IncludeUnit = includeUnit;
            IncludeMinMax = includeMinMax;
            IncludeRecStartStop = includeRecStartStop;
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.TDMS;

        [XmlIgnore]
        public override string Extension => ".tdms";

        public string Author { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// One channel group per chart, axis or channel of the configuration.
        /// </summary>
        public TDMSGroupBY GroupBy { get; set; }
        /// <summary>
        /// One file per project, chart, axis or channel.
        /// </summary>
        public TDMSGroupBY FilePer { get; set; }
        public bool IncludeActualTime { get; set; }
        public bool IncludeRecStartStop { get; set; }
        public bool IncludeUnit { get; set; }
        public bool IncludeMinMax { get; set; }
        public bool AllTimeLines { get; set; }

        public override void ReadXml(XmlReader reader)
        {
            ReadElements(reader, "TDMSProperties", (name, value) =>
            {
                switch (name)
                {
                    case "ScaleValues": ScaleValues = ReadBool(value, ScaleValues); break;
                    case "Author": Author = value; break;
                    case "Title": Title = value; break;
                    // Enum.TryParse reads back the names ToString writes. An unknown name keeps
                    // the current value.
                    case "GroupBy": if (Enum.TryParse(value, out TDMSGroupBY groupBy)) GroupBy = groupBy; break;
                    case "FilePer": if (Enum.TryParse(value, out TDMSGroupBY filePer)) FilePer = filePer; break;
                    case "IncludeActualTime": IncludeActualTime = ReadBool(value, IncludeActualTime); break;
                    case "IncludeRecStartStop": IncludeRecStartStop = ReadBool(value, IncludeRecStartStop); break;
                    case "IncludeUnit": IncludeUnit = ReadBool(value, IncludeUnit); break;
                    case "IncludeMinMax": IncludeMinMax = ReadBool(value, IncludeMinMax); break;
                    case "AllTimeLines": AllTimeLines = ReadBool(value, AllTimeLines); break;
                }
            });
        }

        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("TDMSProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            writer.WriteElementString("Author", Author ?? string.Empty);
            writer.WriteElementString("Title", Title ?? string.Empty);
            writer.WriteElementString("GroupBy", GroupBy.ToString());
            writer.WriteElementString("FilePer", FilePer.ToString());
            writer.WriteElementString("IncludeActualTime", IncludeActualTime.ToString());
            writer.WriteElementString("IncludeRecStartStop", IncludeRecStartStop.ToString());
            writer.WriteElementString("IncludeUnit", IncludeUnit.ToString());
            writer.WriteElementString("IncludeMinMax", IncludeMinMax.ToString());
            writer.WriteElementString("AllTimeLines", AllTimeLines.ToString());
            writer.WriteEndElement();
        }
    }
    #endregion TDMS

    #region SVD
    public class SVDProperties : FormatProperties
    {
        public SVDProperties()
        {
            IncludedImages = new List<string>();
            ExcludedImages = new List<string>();
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.SVD;

        [XmlIgnore]
        public override string Extension => ".svdx";

        /// <summary>
        /// Image markers whose images are saved with every sample, or only the first time.
        /// </summary>
        public List<string> IncludedImages { get; set; }
        public List<string> ExcludedImages { get; set; }

        public override void ReadXml(XmlReader reader)
        {
            ReadElements(reader, "SVDProperties", (name, value) =>
            {
                switch (name)
                {
                    case "ScaleValues": ScaleValues = ReadBool(value, ScaleValues); break;
                    // Entries are appended, so reading into an instance that already lists images
                    // adds to those lists instead of replacing them.
                    case "IncludedImage": IncludedImages.Add(value); break;
                    case "ExcludedImage": ExcludedImages.Add(value); break;
                }
            });
        }

        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("SVDProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            // One element per list entry, under the singular names ReadXml matches.
            foreach (string image in IncludedImages)
                writer.WriteElementString("IncludedImage", image);
            foreach (string image in ExcludedImages)
                writer.WriteElementString("ExcludedImage", image);
            writer.WriteEndElement();
        }
    }
    #endregion SVD

    #region Event
    /// <summary>
    /// Export to a handler in blocks of BlockWidth instead of to a file; the handler itself is not
    /// saved.
    /// </summary>
    public class EventProperties : FormatProperties
    {
        /// <summary>
        /// Defaults: one row per sample, blocks of 250 and no handler.
        /// </summary>
        public EventProperties()
            : this((int)ExportEventMode.RowPerSample, 250, null)
        {
        }

        public EventProperties(int mode, long blockWidth, InvokeExportEvent exportEvent)
        {
            // The int is cast without a range check. An undefined value is written by ToString as
            // digits, which Enum.TryParse also accepts on reading.
            Mode = (ExportEventMode)mode;
            BlockWidth = blockWidth;
            ExportEvent = exportEvent;
        }

        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.Event;

        [XmlIgnore]
        public override string Extension => ".event";

        public ExportEventMode Mode { get; set; }
        public long BlockWidth { get; set; }

        /// <summary>
        /// Never written by WriteXML, so after ReadXml a new instance has a null handler that must
        /// be assigned again.
        /// </summary>
        [XmlIgnore]
        public InvokeExportEvent ExportEvent { get; set; }

        public override void ReadXml(XmlReader reader)
        {
            ReadElements(reader, "EventProperties", (name, value) =>
            {
                switch (name)
                {
                    case "ScaleValues": ScaleValues = ReadBool(value, ScaleValues); break;
                    case "Mode": if (Enum.TryParse(value, out ExportEventMode mode)) Mode = mode; break;
                    case "BlockWidth": if (long.TryParse(value, out long width)) BlockWidth = width; break;
                }
            });
        }

        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("EventProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            writer.WriteElementString("Mode", Mode.ToString());
            writer.WriteElementString("BlockWidth", BlockWidth.ToString());
            writer.WriteEndElement();
        }
    }
    #endregion Event

    #region JPEG
    /// <summary>
    /// Export of the images of image channels and markers as JPEG files into a folder: the path
    /// names the folder, without an extension.
    /// </summary>
    public class JPEGProperties : FormatProperties
    {
        [XmlIgnore]
        public override ExportFormat Format => ExportFormat.JPEG;

        [XmlIgnore]
        public override string Extension => string.Empty;

        /// <summary>
        /// Only ScaleValues is stored for this format.
        /// </summary>
        public override void ReadXml(XmlReader reader) =>
            ReadElements(reader, "JPEGProperties", (name, value) => { if (name == "ScaleValues") ScaleValues = ReadBool(value, ScaleValues); });

        public override void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("JPEGProperties");
            writer.WriteElementString("ScaleValues", ScaleValues.ToString());
            writer.WriteEndElement();
        }
    }
    #endregion JPEG

    #region DataBase tables
    /// <summary>
    /// A table of a database export: its title and one column per exported channel.
    /// </summary>
    public class DataBaseTableDefinition
    {
        public DataBaseTableDefinition()
        {
            Title = string.Empty;
            Columns = new List<DataBaseColumnDefintion>();
        }

        private string title;
        public event EventHandler TitleChanged;

        /// <summary>
        /// TitleChanged fires only on an actual change, after the new title is stored.
        /// </summary>
        public string Title { get { return title; } set { if (title != value) { title = value; TitleChanged?.Invoke(this, EventArgs.Empty); } } }
        public List<DataBaseColumnDefintion> Columns { get; set; }

        /// <summary>
        /// Column titles must differ: a doubled title gets a free " (n)" suffix, or throws.
        /// </summary>
        public void ValidateColumns(bool CorrectTitles)
        {
            // Holds the titles of earlier columns, renamed ones included. The first column with a
            // title keeps it and later duplicates are renamed, e.g. three "Speed" columns become
            // "Speed", "Speed (1)" and "Speed (2)".
            List<string> titles = new List<string>();
            foreach (DataBaseColumnDefintion column in Columns)
            {
                if (titles.Contains(column.Title))
                {
                    if (!CorrectTitles)
                        throw new InvalidOperationException("No doubled ColumnTitles are allowed in DataBaseExport");
                    int j = 1;
                    while (Columns.Any(x => x.Title == string.Format("{0} ({1})", column.Title, j))) j++;
                    // Renaming goes through the Title setter and so raises the column's
                    // TitleChanged.
                    column.Title = string.Format("{0} ({1})", column.Title, j);
                }
                titles.Add(column.Title);
            }
        }

        /// <summary>
        /// Reads a Table element as WriteXML writes it; the reader ends behind it.
        /// </summary>
        public void ReadXML(XmlReader reader)
        {
            // Attributes are read while the reader is still on the Table start tag. A missing
            // title becomes empty.
            Title = reader.GetAttribute("Title") ?? string.Empty;
            Columns = new List<DataBaseColumnDefintion>();
            // An empty Table element has no end tag, so one Read steps past it.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Column")
                {
                    // A missing or unparseable Index gives -1, the no-array value. A missing
                    // Direction stays null.
                    Columns.Add(new DataBaseColumnDefintion(reader.GetAttribute("ChannelName"), reader.GetAttribute("Title"))
                    {
                        Direction = reader.GetAttribute("Direction"),
                        Index = int.TryParse(reader.GetAttribute("Index"), out int index) ? index : -1
                    });
                    // Skip moves past the Column element together with any content it holds.
                    reader.Skip();
                }
                else if (!reader.Read()) { return; }
            }
            // Steps past the Table end tag.
            reader.Read();
        }

        public void WriteXML(XmlWriter writer)
        {
            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Title", Title ?? string.Empty);
            foreach (DataBaseColumnDefintion column in Columns)
            {
                writer.WriteStartElement("Column");
                writer.WriteAttributeString("ChannelName", column.ChannelName ?? string.Empty);
                writer.WriteAttributeString("Title", column.Title ?? string.Empty);
                // Direction is left out when null so that GetAttribute returns null again on
                // reading. ChannelName and Title are always written, so a null one reads back as
                // empty.
                if (column.Direction != null)
                    writer.WriteAttributeString("Direction", column.Direction);
                writer.WriteAttributeString("Index", column.Index.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A column of a database export table: the channel it takes its values from.
    /// </summary>
    public class DataBaseColumnDefintion
    {
        public DataBaseColumnDefintion(string channelName, string title)
        {
            ChannelName = channelName;
            Title = title;
        }

        /// <summary>
        /// Index keeps -1 unless the four-argument constructor sets it.
        /// </summary>
        public DataBaseColumnDefintion(string channelName, string direction, string title) : this(channelName, title)
        {
            Direction = direction;
        }

        public DataBaseColumnDefintion(string channelName, int index, string direction, string title) : this(channelName, direction, title)
        {
            Index = index;
        }

        private string title;
        public event EventHandler TitleChanged;

        public string ChannelName { get; set; }
        public string Title { get { return title; } set { if (title != value) { title = value; TitleChanged?.Invoke(this, EventArgs.Empty); } } }
        /// <summary>
        /// Which data of the channel (e.g. X or Y of an XY channel); null for the channel's own.
        /// </summary>
        public string Direction { get; set; }
        /// <summary>The element of an array channel; -1 for a channel that is no array.</summary>
        public int Index { get; set; } = -1;
    }
    #endregion DataBase tables
}
