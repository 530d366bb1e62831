/*
 * Extends a DC link module with the axes it drives. They are read from and written to a Channels
 * list of Channel elements through the base class's read hook and virtual write.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Privalix.TcDriveCommon.Helper.Exchange
{
    public class DriveModule : DcLinkModule
    {

        /// <summary>
        /// constructor
        /// </summary>
        public DriveModule()
        {
            // The implicit base constructor runs first, so Accessories exists too. Channels starts
            // empty so reading can append to it.
            Channels = new List<Axis>();
        }

        /// <summary>
        /// constructor with orders params
        /// </summary>
        /// <param name="orderCode"></param>
        /// <param name="unconfiguredOrderCode"></param>
        public DriveModule(string orderCode, string unconfiguredOrderCode)
            : this()
        {
            OrderCode = orderCode;
            UnconfiguredOrderCode = unconfiguredOrderCode;
        }

        public List<Axis> Channels { get; set; }

        /// <summary>
        /// Base fields are handled first for the same node. On the Channels start tag, readNodeName
        /// is already "Channels", so the loop runs to that end tag. It reads each Channel element
        /// with Axis.ReadXml, which stops on the channel's end tag.
        /// </summary>
        protected override void InReadXmlLoop(XmlReader reader, ref string readNodeName)
        {
            base.InReadXmlLoop(reader, ref readNodeName);

            if (reader.Name == "Channels" && !reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    //check if the end element of base element was reached
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == readNodeName))
                        break;

                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Channel")
                    {
                        Axis newAxis = new Axis();
                        newAxis.ReadXml(reader);
                        Channels.Add(newAxis);
                    }
                }
            }
        }
        /// <summary>
        /// Channels follow the base elements. Reading matches elements by name, so this order is
        /// not needed there.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);

            if (Channels.Count > 0)
            {
                writer.WriteStartElement("Channels");
                foreach (var item in Channels)
                {
                    writer.WriteStartElement("Channel");
                    item.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

    }
}
