namespace TwinCAT.Measurement.Scope.API.Helper
{
    using System.Collections.Generic;
    using System.Xml;
    using System;
    using TwinCAT.Ads;
    using TwinCAT.Scope2.Communications.TargetDefinitions;

    using Utilities = TwinCAT.TargetBrowser.Utilities;
    using Definition = TwinCAT.TargetBrowser.Definition;

    /// <summary>
    /// Reads and writes the two property types CanSerialize accepts as hand-built XML; the element
    /// names and their order must match between Serialize and Deserialize.
    /// </summary>
    public static class SerializationHelper
    {

        /// <summary>
        /// checks if type is serializable by this SerializationHelper
        /// </summary>
        /// <param name="t">a type</param>
        /// <returns>true if the type is serializable</returns>
        internal static bool CanSerialize(Type t)
        {
            // Only exact type matches count, so a subclass or another list type is not
            // serializable here.
            return t == typeof(AmsNetId) || t == typeof(List<RecordTimeRange>);
        }

        /// <summary>
        /// deserialize a reader to the given type
        /// </summary>
        /// <param name="type">type of value</param>
        /// <param name="reader">reader to read from</param>
        /// <param name="PropertyName">name of the value to read</param>
        /// <returns>the read value</returns>
        internal static object Deserialize(Type type, XmlReader reader, string PropertyName)
        {
            if (type == typeof(AmsNetId))
            {
                return DeserializeNetID(reader, PropertyName);
            }
            if(type == typeof(List<RecordTimeRange>))
            {
                return DeserializeRecords(reader, PropertyName);
            }
            // Any type CanSerialize would reject fails here rather than returning null.
            throw new InvalidValueException(String.Format(Properties.Resource.SerializationHelper_Deserialize_Could_not_Deserialize_to__0_, type.Name));

        }

        /// <summary>
        /// deserialize an amsnetid
        /// </summary>
        /// <param name="reader">reader to read the netid from</param>
        /// <param name="PropertyName">the name of the property</param>
        /// <returns>the deserialized AmsNetId object</returns>
        private static AmsNetId DeserializeNetID(XmlReader reader, string PropertyName)
        {
            // Consumes the whole element, so the reader ends up after the net id's end tag.
            string val = reader.ReadElementString();
            AmsNetId net;
            if (AmsNetId.TryParse(val, out net))
            {
                return net;
            }
            // The message carries both the property name and the raw text that failed to parse.
            throw new InvalidValueException(string.Format(Properties.Resource.SerializationHelper_DeserializeNetID_, PropertyName, val));
        }

        /// <summary>
        /// deserializes a list of records
        /// </summary>
        /// <param name="reader">to read from</param>
        /// <param name="PropertyName">the name of the property</param>
        /// <returns>a list of records</returns>
        private static List<RecordTimeRange> DeserializeRecords(XmlReader reader, string PropertyName)
        {
            List<RecordTimeRange> records = new List<RecordTimeRange>();
            // Rebuilt for every record; this initial instance is never added.
            RecordTimeRange iter = new RecordTimeRange();

            Definition.Record currentRecord = new Definition.Record();
            List<Definition.TimeRange> currentSelections = new List<Definition.TimeRange>();
            Definition.TimeRange item = new Definition.TimeRange();
            long currentId = 0;
            string currentAlias = "";
            Definition.TimeRange currentTime = new Definition.TimeRange();
            // A new tag collection is created for every record below, so each record holds only
            // its own tags.
            Definition.ITagCollection tags = Utilities.CollectionInitializer.CreateTagCollection();

            Definition.Tag currentTag = new Definition.Tag();
            // while there is content inside the records element
            while (reader.Read())
            {
                // break at End of records
                if (reader.Name.Equals("Records") && reader.NodeType == XmlNodeType.EndElement)
                {
                    // Stops at the closing Records element; if no such element is reached, the
                    // loop runs until the reader is exhausted.
                    break;
                }
                // skip things that arent record
                if (!(reader.Name.Equals("Record") && reader.NodeType == XmlNodeType.Element))
                {
                    continue;
                }
                // get the initial record
                reader.ReadStartElement("Record");
                // get id and alias
                currentId = long.Parse(reader.ReadElementString("Id"));
                // Id and Alias must come in this order directly after the Record start tag;
                // long.Parse throws on a missing or non-numeric Id.
                currentAlias = reader.ReadElementString("Alias");
                // read the time range
                reader.ReadStartElement("TimeRange");
                // Times are read back as local time to match how SerializeRecords writes them.
                var start = XmlConvert.ToDateTime(reader.ReadElementString("StartTime"), XmlDateTimeSerializationMode.Local);
                var end = XmlConvert.ToDateTime(reader.ReadElementString("EndTime"), XmlDateTimeSerializationMode.Local);
                currentTime = new Definition.TimeRange(start, end);
                // read the tags
                tags = Utilities.CollectionInitializer.CreateTagCollection();
                while (reader.Read())
                {
                    // break at the end of tags
                    if (reader.Name.Equals("Tags") && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                    {
                        // An empty <Tags/> has no end element, so IsEmptyElement is checked to
                        // stop on it as well.
                        break;
                    }
                    // skip things that arent tags
                    if (!(reader.Name.Equals("Tag") && reader.NodeType == XmlNodeType.Element))
                    {
                        continue;
                    }
                    reader.ReadStartElement("Tag");
                    var name = reader.ReadElementString("Name");
                    var value = reader.ReadElementString("Value");
                    // Name must come before Value, the same order SerializeRecords writes them.
                    currentTag = new Definition.Tag(name, value);
                    tags.Add(currentTag);
                }

                // create the record
                currentRecord = new Definition.Record(currentId, currentTime, currentAlias, tags);

                // read the selections
                currentSelections = new List<Definition.TimeRange>();
                while (reader.Read())
                {
                    // break at the end of selections
                    if (reader.Name.Equals("Selections") && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                    {
                        // As with Tags, an empty <Selections/> has to end the loop by itself.
                        break;
                    }

                    // skip things that arent selection
                    if (!(reader.Name.Equals("Selection") && reader.NodeType == XmlNodeType.Element))
                    {
                        continue;
                    }
                    // read the selection
                    reader.ReadStartElement("Selection");
                    var startTime = XmlConvert.ToDateTime(reader.ReadElementString("StartTime"), XmlDateTimeSerializationMode.Local);
                    var endTime = XmlConvert.ToDateTime(reader.ReadElementString("EndTime"), XmlDateTimeSerializationMode.Local);
                    item = new Definition.TimeRange(startTime, endTime);
                    // currentSelections is created anew for every record, so it holds only this
                    // record's selections.
                    currentSelections.Add(item);
                }

                // create and add record

                iter = new RecordTimeRange(currentRecord, currentSelections);
                // The reader now sits on the Selections end tag; the outer loop skips past the
                // Record end tag until it finds the next Record.
                records.Add(iter);

            }


            return records;
        }

        /// <summary>
        /// serializes the given value
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <param name="type">type of the value</param>
        /// <param name="val">the value to serialize</param>
        /// <param name="writer">writer to write to</param>
        internal static void Serialize(string name, Type type, object val, XmlWriter writer)
        {
            // Types that match neither branch write nothing at all, not even an empty element.
            if (type == typeof(AmsNetId))
            {
                SerializeAmsNetID(name, val, writer);
            }
            if (type == typeof(List<RecordTimeRange>))
            {
                SerializeRecords(name, val, writer);
            }

        }

        /// <summary>
        /// Collects the text of every String element until the end tag named PropertyName; other
        /// elements are ignored.
        /// </summary>
        public static List<string> DeserializeStringList(XmlReader reader, string PropertyName)
        {
            List<string> list = new List<string>();
            while (reader.Read())
            {
                if (reader.Name == PropertyName && reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                else if (reader.Name == @"String")
                {
                    // This moves the reader past the String end tag, so the following Read sees
                    // the next sibling.
                    list.Add(reader.ReadElementContentAsString());
                }
            }
            return list;
        }

        /// <summary>
        /// A value that is not a List&lt;string&gt;, including null, still writes an empty element,
        /// so reading it back yields an empty list.
        /// </summary>
        public static void SerializeStringList(string name, object value, XmlWriter writer)
        {
            writer.WriteStartElement(name);
            if (value is List<string> list)
            {
                foreach (var str in list)
                {
                    writer.WriteElementString(@"String", str);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// serializes an AmsNetID object
        /// </summary>
        /// <param name="name">the property name</param>
        /// <param name="val">the net id object</param>
        /// <param name="writer">the writer to write to</param>
        internal static void SerializeAmsNetID	(string name, object val, XmlWriter writer)
        {
            writer.WriteStartElement(name);
            // Writes the net id's text form, which DeserializeNetID parses back with
            // AmsNetId.TryParse.
            writer.WriteValue(val.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// serializes a list of records
        /// </summary>
        /// <param name="Name">the property name</param>
        /// <param name="val">the list to serialize</param>
        /// <param name="writer">to write to</param>
        internal static void SerializeRecords(string Name, object val, XmlWriter writer)
        {
            // write the property name
            writer.WriteStartElement(Name);

            // write the records
            if (val != null)
            {
                // "cast" to list
                List<RecordTimeRange> rec = (List<RecordTimeRange>)val;

                // write the records
                foreach (var item in rec)
                {
                    // start element record
                    writer.WriteStartElement("Record");
                    
                    // write the id and alias
                    writer.WriteElementString("Id", item.Record.ID.ToString());
                    // Element order here (Id, Alias, TimeRange, Tags, Selections) is the order
                    // DeserializeRecords reads in, so the two must change together.
                    writer.WriteElementString("Alias", item.Record.Alias);

                    // write the timerange element
                    writer.WriteStartElement("TimeRange");
                    // Written as local time; DeserializeRecords reads it back in the same mode.
                    writer.WriteElementString("StartTime", XmlConvert.ToString(item.Record.TimeRange.StartTime,XmlDateTimeSerializationMode.Local));
                    writer.WriteElementString("EndTime", XmlConvert.ToString(item.Record.TimeRange.EndTime, XmlDateTimeSerializationMode.Local));
                    writer.WriteEndElement();
                    writer.WriteStartElement("Tags");
                    // write the tags
                    foreach (var tag in item.Record.Tags)
                    {
                        // write a tag
                        writer.WriteStartElement("Tag");
                        writer.WriteElementString("Name", tag.Name);
                        writer.WriteElementString("Value", tag.Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    // write the selections element

                    writer.WriteStartElement("Selections");

                    // write selections
                    foreach (var selction in item.Selections)
                    {
                        writer.WriteStartElement("Selection");
                        writer.WriteElementString("StartTime", XmlConvert.ToString(selction.StartTime, XmlDateTimeSerializationMode.Local));
                        writer.WriteElementString("EndTime", XmlConvert.ToString(selction.EndTime, XmlDateTimeSerializationMode.Local));
                        writer.WriteEndElement();
                    }
                    // close the selections
                    writer.WriteEndElement();

                    // end record
                    writer.WriteEndElement();

                }
            }
            // close the property
            writer.WriteEndElement();
            
        }
    }
}
