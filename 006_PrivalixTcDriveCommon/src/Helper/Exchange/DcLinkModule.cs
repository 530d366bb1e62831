/*
 * Describes one module on a DC link by its order codes, accessory list and brake resistance, and
 * serializes it as child elements. ReadXml walks those children and passes each node to the
 * virtual InReadXmlLoop, so DriveModule can handle its extra Channels list inside the same loop.
 * WriteXml is virtual so a subclass can append its elements after these.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Privalix.TcDriveCommon.Helper.Exchange
{
    [Serializable]
    public class DcLinkModule : IXmlSerializable
    {

        /// <summary>
        /// constructor
        /// </summary>
        public DcLinkModule()
        {
            // Accessories starts empty so reading can append to it. A null BrakeResistance writes
            // no element.
            Accessories = new List<string>();
            BrakeResistance = null;
        }

        /// <summary>
        /// constructor with orders params
        /// </summary>
        /// <param name="orderCode"></param>
        /// <param name="unconfiguredOrderCode"></param>
        public DcLinkModule(string orderCode, string unconfiguredOrderCode)
            : this()
        {
            OrderCode = orderCode;
            UnconfiguredOrderCode = unconfiguredOrderCode;
        }

        public string UnconfiguredOrderCode { get; set; }
        public string OrderCode { get; set; }
        public List<string> Accessories { get; set; }
        public string BrakeResistance { get; set; }

        public override string ToString()
        {
            return OrderCode;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called for each node the outer loop of ReadXml reads, after readNodeName has been
        /// updated. Text nodes are assigned by the current element name. On the Accessories start
        /// tag, readNodeName is "Accessories", so the inner loop collects every Accessory element
        /// up to that list's end tag, and an empty &lt;Accessory/&gt; adds "". readNodeName is
        /// passed by reference so an override may change it.
        /// </summary>
        protected virtual void InReadXmlLoop(XmlReader reader, ref string readNodeName)
        {
            if (reader.NodeType == XmlNodeType.Text && readNodeName == "UnconfiguredOrderCode")
                UnconfiguredOrderCode = reader.Value;
            if (reader.NodeType == XmlNodeType.Text && readNodeName == "OrderCode")
                OrderCode = reader.Value;
            if (reader.Name == "Accessories" && !reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    //check if the end element of base element was reached
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == readNodeName))
                        break;

                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Accessory")
                    {
                        Accessories.Add(reader.IsEmptyElement ? "" : reader.ReadString());
                    }
                }
            }
            if (reader.NodeType == XmlNodeType.Text && readNodeName == "BrakeResistance")
                BrakeResistance = reader.Value;
        }
        /// <summary>
        /// Expects the reader on the module's own element, such as DcLinkModule, InfeedModule or
        /// Drive, and stops on its end tag without consuming it. DcLink relies on this when it
        /// reads modules inside its lists.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string readNodeName = "";
            string baseNodeName = reader.Name;

            //read DcLinkModules
            while (reader.Read())
            {
                //check if the end element of base element was reached
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == baseNodeName))
                    break;

                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    readNodeName = reader.Name;


                InReadXmlLoop(reader, ref readNodeName);
                if ((reader.NodeType == XmlNodeType.EndElement) && (readNodeName == reader.Name))
                    readNodeName = "";
            }
        }

        /// <summary>
        /// The order codes are always written. The Accessories wrapper is written only when the
        /// list has entries, and a missing wrapper reads back as an empty list.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("UnconfiguredOrderCode", UnconfiguredOrderCode);
            writer.WriteElementString("OrderCode", OrderCode);
            if (Accessories.Count > 0)
            {
                writer.WriteStartElement("Accessories");
                foreach (var item in Accessories)
                {
                    writer.WriteElementString("Accessory", item);
                }
                writer.WriteEndElement();
            }

            // discontinued order codes have no BrakeResistance -> no node
            if ((!String.IsNullOrEmpty(BrakeResistance)))
                writer.WriteElementString("BrakeResistance", BrakeResistance);

        }
        #endregion
    }
}
