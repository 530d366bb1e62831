/*
 * Holds measurement event records and converts them to and from XML. MeasurementEventInfo writes
 * and reads its own child elements through IXmlSerializable, and MeasurementEventInfoCollection
 * hands an array of them to XmlSerializer, which calls those methods for each element.
 * SerializeToXmlString and DeserializeFromXmlString are the two ends of the round trip: a
 * collection becomes a UTF-8 decoded string and back. PreviousFilesArgs is an event payload
 * carrying a list of file paths.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// All fields start as empty strings or zero, so a default-constructed instance serializes to
    /// empty elements and a zero timestamp; the properties have private setters, so values come
    /// from the six-argument constructor or from ReadXml.
    /// </summary>
    public class MeasurementEventInfo : IMeasurementEventInfo, IXmlSerializable
    {
        /// <summary>
        /// Kept as a 64-bit integer and written with XmlConvert, so the XML holds plain invariant
        /// digits, for example 42 becomes "42".
        /// </summary>
        private long timeStamp = 0;

        #region XML_LITERALS

        /// <summary>
        /// Internal, so other code in the assembly can use it; ReadXml throws unless the reader
        /// sits on an element with exactly this name.
        /// </summary>
        internal const string XML_ROOT = "MeasurementEventInfo"; //root element

        private const string XML_EVENTNAME = "EventName";
        private const string XML_PROVOKER = "Provoker";
        private const string XML_TIMESTAMP = "TimeStamp";
        private const string XML_VALUE = "Value";
        private const string XML_COMMENT = "Comment";
        /// <summary>
        /// Spelled with a lower-case t; element names are matched case-sensitively, so this
        /// spelling is part of the format.
        /// </summary>
        private const string XML_EVENTTYPE = "Eventtype";
        #endregion

        #region Properties

        private string eventName = "";
        private string provoker = "";
        private string _value = "";
        private string comment = "";
        private string eventtype = "";

        #endregion

        #region Constructors

        public MeasurementEventInfo() { }

        public MeasurementEventInfo
        (
            string eventName, string provoker, long timestamp, string value, string comment, string eventtype)
        {
            this.eventName = eventName; this.provoker = provoker; this.timeStamp = timestamp; this._value = value; this.comment = comment; this.eventtype = eventtype;
        }
        #endregion

        #region IMeasurementEventInfo

        public string EventName
        {
            get { return eventName; }
            private set { eventName = value; }
        }

        public string Provoker
        {
            get { return provoker; }
            private set { provoker = value; }
        }


        public long TimeStamp
        {
            get { return timeStamp; }
            private set { timeStamp = value; }
        }

        public string Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string Comment
        {
            get { return comment; }
            private set { comment = value; }
        }

        public string Eventtype
        {
            get { return eventtype; }
            private set { eventtype = value; }
        }
        #endregion

        #region IXmlSerializable implementation

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Expects the reader on the opening root tag. Child elements may come in any order, a
        /// repeated element overwrites the earlier value, and unknown elements are skipped with
        /// their content. Reaching the end of input before the closing root tag throws
        /// XmlException. On return the reader sits after the closing tag, so XmlSerializer can
        /// continue with the next sibling.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            //parse root element
            if (reader.NodeType != XmlNodeType.Element || reader.Name != XML_ROOT) throw new XmlException();

            reader.ReadStartElement();
            // MoveToContent skips whitespace, comments and processing instructions, so the loop
            // only sees elements, end tags or text.
            reader.MoveToContent();
            while (true)
            {
                if (reader.EOF) throw new XmlException();
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == XML_ROOT)
                {
                    reader.ReadEndElement();
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case XML_EVENTNAME:
                            eventName = reader.ReadElementString();
                            reader.MoveToContent();
                            continue;
                        case XML_PROVOKER:
                            provoker = reader.ReadElementString();
                            reader.MoveToContent();
                            continue;
                        case XML_TIMESTAMP:
                            // XmlConvert.ToInt64 throws FormatException or OverflowException on
                            // text that is not an integer in Int64 range, which aborts the whole
                            // read.
                            timeStamp = System.Xml.XmlConvert.ToInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            continue;
                        case XML_VALUE:
                            _value = reader.ReadElementString();
                            reader.MoveToContent();
                            continue;
                        case XML_COMMENT:
                            comment = reader.ReadElementString();
                            reader.MoveToContent();
                            continue;
                        case XML_EVENTTYPE:
                            eventtype = reader.ReadElementContentAsString();
                            reader.MoveToContent();
                            continue;
                        default:
                            // Skip moves past the whole unrecognised element, including its
                            // children, so extra elements do not stop the read.
                            reader.Skip();
                            reader.MoveToContent();
                            continue;
                    }//case
                }//if NodeType.Element
                else
                {
                    // Text or other non-element nodes directly inside the root are stepped over
                    // one node at a time.
                    reader.Read(); //move to next element
                    reader.MoveToContent();
                }

            }//while true
        }

        /// <summary>
        /// Writes only the six children in a fixed order; the surrounding element tags come from
        /// the XmlSerializer that calls this method, which is why ReadXml has to consume them
        /// itself.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString(XML_EVENTNAME, eventName);
            writer.WriteElementString(XML_PROVOKER, provoker);
            writer.WriteElementString(XML_TIMESTAMP, System.Xml.XmlConvert.ToString(timeStamp));
            writer.WriteElementString(XML_VALUE, _value);
            writer.WriteElementString(XML_COMMENT, comment);
            writer.WriteElementString(XML_EVENTTYPE, Eventtype);
        }
        #endregion

    }

    public class MeasurementEventInfoCollection
    {

        #region public methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "<Pending>")]
        public static string SerializeToXmlString(MeasurementEventInfoCollection symbolCollection)
        {
            // A null collection yields an empty string rather than an exception.
            if (symbolCollection == null)
                return string.Empty;

            string retVal = string.Empty;
            XmlSerializer xSer = new XmlSerializer(typeof(MeasurementEventInfoCollection));
            MemoryStream ms = new MemoryStream();
            // StreamWriter defaults to UTF-8 without a byte order mark, which is why the bytes are
            // decoded with Encoding.UTF8 below.
            System.IO.TextWriter tw = new StreamWriter(ms);
            try
            {
                xSer.Serialize(tw, symbolCollection);
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the data written, so decoding is limited to ms.Length bytes.
                retVal = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
            }
            finally
            {
                tw.Flush();
                ms.Flush();
                ms.Close();
            }
            return retVal;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "<Pending>")]
        public static MeasurementEventInfoCollection DeserializeFromXmlString(string symbolCollectionString)
        {
            MeasurementEventInfoCollection retVal = null;

            // Null or empty input returns null without creating a serializer.
            if (string.IsNullOrEmpty(symbolCollectionString))
                return retVal;

            XmlSerializer Info = new XmlSerializer(typeof(MeasurementEventInfoCollection));
            XmlTextReader xml = new XmlTextReader(new StringReader(symbolCollectionString));
            // With DTD processing prohibited and no resolver, any DOCTYPE in the input makes the
            // reader throw XmlException, and no external entity is fetched.
            xml.DtdProcessing = DtdProcessing.Prohibit;
            xml.XmlResolver = null;

            // CanDeserialize checks that the first element is the one XmlSerializer expects for
            // this type; any other root returns null instead of throwing.
            if (Info.CanDeserialize(xml))
            {
                retVal = (MeasurementEventInfoCollection)Info.Deserialize(xml);
            }
            return retVal;
        }
        #endregion


#pragma warning disable CA1062 // Validate arguments of public methods
        /// <summary>
        /// Takes over the EventInfos array of the instance deserialized from xmlString rather than
        /// copying its elements.
        /// </summary>
        public MeasurementEventInfoCollection(string xmlString)
        {
            var collection = MeasurementEventInfoCollection.DeserializeFromXmlString(xmlString);
            this.eventInfos = collection.eventInfos;
        }
#pragma warning restore CA1062 // Validate arguments of public methods

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; starting with an empty array
        /// keeps EventInfos non-null for new instances.
        /// </summary>
        public MeasurementEventInfoCollection() { eventInfos = new MeasurementEventInfo[0]; }

        public string ToXmlString()
        {
            return SerializeToXmlString(this);
        }

        /// <summary>
        /// Stores the caller's array itself, so later changes to that array show up in this
        /// collection.
        /// </summary>
        public MeasurementEventInfoCollection(params MeasurementEventInfo[] symbolInfos)
        {
            this.eventInfos = symbolInfos;
        }

        private MeasurementEventInfo[] eventInfos;
        /// <summary>
        /// XmlSerializer serializes this public read-write property as the list of items, calling
        /// each item's ReadXml or WriteXml.
        /// </summary>
        public MeasurementEventInfo[] EventInfos
        {
            get { return this.eventInfos; }
            set { this.eventInfos = value; }
        }
    }

    public class PreviousFilesArgs : System.EventArgs
    {
        /// <summary>
        /// Starts with an empty list so handlers can add paths without a null check.
        /// </summary>
        public PreviousFilesArgs()
        {
            this.PreviousFiles = new System.Collections.Generic.List<string>();
        }
        public System.Collections.Generic.List<string> PreviousFiles { get; set; }
    }
}
