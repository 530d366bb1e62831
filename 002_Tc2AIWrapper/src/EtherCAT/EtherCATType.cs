/*
 * Holds the product code, revision number, serial number and text of a device type, read from a
 * Type element, and builds a display string from them.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Tc2AIWrapper.EtherCAT
{
    /// <remarks/>
    [System.SerializableAttribute()]
    public class EtherCATType
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ProductCode;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RevisionNo;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SerialNo;

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text;
        private string productRev = "";
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ProductRevision
        {
            // Computed on first read and kept in productRev. A nonzero ProductCode is converted
            // together with RevisionNo; otherwise the element text is used. The cache is never
            // reset, so a read made before ReadXml keeps the earlier result. A result of "" is not
            // kept and is worked out again on the next read. A null Text leaves productRev null,
            // which never equals "", so null is returned from then on.
            get
            {
                if (productRev == "")
                {
                    if (this.ProductCode != 0)
                    {
                        productRev = PrivalixProducts.ConvertProductCodeToString(ProductCode, RevisionNo, 0, 2);
                    }
                    else
                    {
                        productRev = this.Text;
                    }
                }
                return productRev;
            }
        }

        /// <summary>
        /// Text is the element's whole text value. Each number is set only when its attribute is
        /// present, so a missing attribute leaves the field as it was, which is 0 on a new
        /// instance.
        /// </summary>
        public void ReadXml(XElement typeEle)
        {
            this.Text = typeEle.Value;
            if (typeEle.Attribute("ProductCode") != null)
            {
                this.ProductCode = MyExtensions.ParseHexDecStringToInt(typeEle.Attribute("ProductCode").Value);
            }
            if (typeEle.Attribute("RevisionNo") != null)
            {
                this.RevisionNo = MyExtensions.ParseHexDecStringToInt(typeEle.Attribute("RevisionNo").Value);
            }
            if (typeEle.Attribute("SerialNo") != null)
            {
                this.SerialNo = MyExtensions.ParseHexDecStringToInt(typeEle.Attribute("SerialNo").Value);
            }
        }
    }
}
