using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Holds an id and a start and end time as FILETIME ticks, with custom XML read and write.
    /// </summary>
    public class AnalyticsTimeRangeInfo : IXmlSerializable
    {

        ulong _id;
        long _startTimeStamp, _endTimeStamp;

        /// <summary>
        /// This spelling is an enclosing element name accepted on read; changing it breaks
        /// existing XML.
        /// </summary>
        internal const string XML_ROOT = "AnalyticTimeTangeInfo";
        const string XML_STARTTIMESTAMP = "StartTimeStamp";
        const string XML_ENDTIMESTAMP = "EndTimeStamp";
        const string XML_ID = "Id";



        public AnalyticsTimeRangeInfo() { }
        public AnalyticsTimeRangeInfo(ulong id, long startTime, long endTime)
        {
            _id = id;
            _startTimeStamp = startTime;
            _endTimeStamp = endTime;
        }

        /// <summary>
        /// Identifier of matching notification
        /// </summary>
        public ulong Id { get { return _id; } private set { _id = value; } }

        /// <summary>
        /// start time <see cref="StartTime"/>
        /// </summary>
        public long StartTimeStamp { get { return _startTimeStamp; } private set { _startTimeStamp = value; } }

        /// <summary>
        /// end time <see cref="EndTime"/>
        /// </summary>
        public long EndTimeStamp { get { return _endTimeStamp; } private set { _endTimeStamp = value; } }


        /// <summary>
        /// Start <see cref="DateTime"/> of corresponding <see cref="AnalyticsTable"/>
        /// </summary>
        [XmlIgnore]
        public DateTime StartTime { get { return DateTime.FromFileTime(_startTimeStamp); } private set { _startTimeStamp = value.ToFileTime(); } }

        /// <summary>
        /// End <see cref="DateTime"/> of corresponding <see cref="AnalyticsTable"/>
        /// </summary>
        [XmlIgnore]
        public DateTime EndTime { get { return DateTime.FromFileTime(_endTimeStamp); } private set { _endTimeStamp = value.ToFileTime(); } }


        /// <summary>
        /// Implementing IXmlSerializable
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Both the root name and "TimeRange" are accepted as the enclosing element.
            if (reader.NodeType != XmlNodeType.Element || (reader.Name != XML_ROOT && reader.Name != "TimeRange"))
                throw (new XmlException());

            reader.ReadStartElement();
            reader.MoveToContent();
            // Loops until the matching end element; reaching end of file first raises
            // XmlException.
            while (true)
            {
                if (reader.EOF)
                    throw new XmlException();

                if (reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name == XML_ROOT || reader.Name == "TimeRange")
                    {
                        reader.ReadEndElement();
                        return;
                    }

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    switch (reader.Name)
                    {
                        case XML_STARTTIMESTAMP:

                            // ReadElementString consumes the whole element, so the reader already
                            // sits after it.
                            _startTimeStamp = XmlConvert.ToInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        case XML_ENDTIMESTAMP:
                            _endTimeStamp = XmlConvert.ToInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        case XML_ID:
                            _id = XmlConvert.ToUInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        // Unknown elements are skipped with their content so newer fields do not
                        // break reading.
                        default:
                            reader.Skip();
                            reader.MoveToContent();
                            continue;
                    }
                else
                {
                    // Text, comments and other non-element nodes are stepped over one at a time.
                    reader.Read();
                    reader.MoveToContent();
                }
            }

        }

        /// <summary>
        /// Implementing IXmlSerializable
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Child order here is free, since ReadXml matches children by name. The enclosing
            // element is written by the serializer.
            writer.WriteElementString(XML_STARTTIMESTAMP, XmlConvert.ToString(_startTimeStamp));
            writer.WriteElementString(XML_ENDTIMESTAMP, XmlConvert.ToString(_endTimeStamp));
            writer.WriteElementString(XML_ID, XmlConvert.ToString(_id));
        }

        /// <summary>
        /// Implementing IXmlSerializable
        /// </summary>
        /// <returns>Null</returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Returning null is the usual choice for IXmlSerializable implementations.
            return null;
        }
    }
}
