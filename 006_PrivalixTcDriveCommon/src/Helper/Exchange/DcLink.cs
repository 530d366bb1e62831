/*
 * Describes one DC link: its name, main voltage, supply and brake resistor settings, chopper
 * threshold, infeed module, further DC link modules and the drives attached to it. ReadXml walks
 * the child elements using a current-element name. It hands each module to DcLinkModule.ReadXml
 * and each drive to DriveModule.ReadXml, which in turn reads that drive's axes. WriteXml writes
 * the same element names in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Privalix.TcDriveCommon.Unit;


namespace Privalix.TcDriveCommon.Helper.Exchange
{
    [Serializable]
    public class DcLink : IXmlSerializable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DcLink()
        {
            // Both lists start empty so WriteXml can test Count, and ReadXml appends to whatever
            // they already contain.
            AdditionalModules = new List<DcLinkModule>();
            Drives = new List<DriveModule>();
        }

        public string Name { get; set; }
        /// <summary>
        /// Written and read under the element name "Umain".
        /// </summary>
        public MDDouble UMain { get; set; }
        /// <summary>
        /// Stored as plain integers. ReadXml parses the element text with int.Parse, which throws
        /// FormatException on non-numeric text.
        /// </summary>
        public int SupplyType { get; set; }
        public int BrakeResistanceConnection { get; set; }
        public MDDouble ChopperThreshold { get; set; }
        public Guid GUID { get; set; }
        public DcLinkModule InfeedModule { get; set; }
        public List<DcLinkModule> AdditionalModules { get; set; }
        public List<DriveModule> Drives { get; set; }
        public override string ToString()
        {
            return Name;
        }

        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects the reader on the start element of this link; reads past that element's end tag,
        /// so the serializer goes on with the next element of the list.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string readNodeName = "";
            // Name of this link's own element. The loop breaks on its end tag, which
            // ReadEndElement below then consumes.
            string lastNodeName = reader.Name;

            //read DcLinkModules
            while (reader.Read())
            {
                //check if the end element of base element was reached
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == lastNodeName))
                    break;

                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    readNodeName = reader.Name;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "Name")
                    Name = reader.Value;

                // Only a non-empty Umain element has become readNodeName, so an empty one leaves
                // UMain as it was.
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "Umain" && !reader.IsEmptyElement)
                {
                    UMain = new MDDouble();
                    UMain.ReadXml(reader);
                }

                if (reader.NodeType == XmlNodeType.Text && readNodeName == "SupplyType")
                    SupplyType = int.Parse(reader.Value);

                if (reader.NodeType == XmlNodeType.Text && readNodeName == "BrakeResistanceConnection")
                    BrakeResistanceConnection = int.Parse(reader.Value);

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "ChopperThreshold" && !reader.IsEmptyElement)
                {
                    ChopperThreshold = new MDDouble();
                    ChopperThreshold.ReadXml(reader);
                }

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "InfeedModule" && !reader.IsEmptyElement)
                {
                    InfeedModule = new DcLinkModule();
                    InfeedModule.ReadXml(reader);
                }

                // Matches the AdditionalModules start tag, by which point readNodeName is
                // "AdditionalModules", so the inner loop runs to that list's end tag. Each
                // DcLinkModule child is read by DcLinkModule.ReadXml, which stops on the child's
                // end tag, and other children are skipped.
                if (reader.Name == "AdditionalModules" && !reader.IsEmptyElement)
                {
                    while (reader.Read())
                    {
                        //check if the end element of base element was reached
                        if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == readNodeName))
                            break;

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "DcLinkModule")
                        {
                            DcLinkModule newElement = new DcLinkModule();
                            newElement.ReadXml(reader);
                            AdditionalModules.Add(newElement);
                        }
                    }
                }

                // Same pattern for the Drives list, whose items are Drive elements read as
                // DriveModule.
                if (reader.Name == "Drives" && !reader.IsEmptyElement)
                {
                    while (reader.Read())
                    {
                        //check if the end element of base element was reached
                        if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == readNodeName))
                            break;

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Drive")
                        {
                            DriveModule newElement = new DriveModule();
                            newElement.ReadXml(reader);
                            Drives.Add(newElement);
                        }
                    }
                }

                // After a nested read, the reader sits on the value's or list's end tag, which
                // clears readNodeName here.
                if ((reader.NodeType == XmlNodeType.EndElement) && (readNodeName == reader.Name))
                    readNodeName = "";
            }
            // Axis and DcLinkModule stop on their own end tag, but this method moves the reader
            // past it.
            reader.ReadEndElement();
        }

        /// <summary>
        /// UMain and ChopperThreshold are written unconditionally, so both must be set before
        /// writing. InfeedModule and the two lists are left out when null or empty.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);

            writer.WriteStartElement("Umain");
            UMain.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteElementString("SupplyType", SupplyType.ToString());
            writer.WriteElementString("BrakeResistanceConnection", BrakeResistanceConnection.ToString());

            writer.WriteStartElement("ChopperThreshold");
            ChopperThreshold.WriteXml(writer);
            writer.WriteEndElement();

            if (InfeedModule != null)
            {
                writer.WriteStartElement("InfeedModule");
                InfeedModule.WriteXml(writer);
                writer.WriteEndElement();
            }

            // The item element names DcLinkModule and Drive must match what ReadXml looks for.
            if (AdditionalModules.Count > 0)
            {
                writer.WriteStartElement("AdditionalModules");
                foreach (var item in AdditionalModules)
                {
                    writer.WriteStartElement("DcLinkModule");
                    item.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            if (Drives.Count > 0)
            {
                writer.WriteStartElement("Drives");
                foreach (var item in Drives)
                {
                    writer.WriteStartElement("Drive");
                    item.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
