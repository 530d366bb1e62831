/*
 * Holds one EtherCAT device description and fills it from an XML device element. ReadXml first
 * sets Physics, whose setter turns each character into an EtherCATPort. Only then does it apply
 * the labels from Info/Port, which are matched to those ports by position. It goes on to read the
 * type, hide types, name and the RxPdo and TxPdo lists. The same fields carry XmlSerializer
 * attributes, so the object can also be written and read as XML, with Physics and IsPortInfoSet
 * left out.
 */
using CalreTra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Tc2AIWrapper.EtherCAT
{
    [Serializable]
    public class EtherCATBox
    {
        /// <remarks/>
        [XmlAttribute()]
        public int VendorId;

        /// <remarks/>
        public EtherCATType Type;

        /// <remarks/>
        public string Name;

        /// <remarks/>
        private List<HideTypeType> hideTypes = new List<HideTypeType>();

        /// <summary>
        /// Set only by _SetPortsInfo, and only when at least one Port info element fitted an
        /// existing port.
        /// </summary>
        [XmlIgnore()]
        public bool IsPortInfoSet = false;

        /// <remarks/>
        [XmlElement("HideType", IsNullable = false)]
        public List<HideTypeType> HideTypes
        {
            get
            {
                return this.hideTypes;
            }
            set
            {
                this.hideTypes = value;
            }
        }

        /// <remarks/>
        private List<EtherCATPort> ports = new List<EtherCATPort>();
        [XmlElement("Port", IsNullable = false)]
        public List<EtherCATPort> Ports
        {
            get
            {
                return this.ports;
            }
            set
            {
                this.ports = value;
            }
        }

        /// <summary>
        /// Compares trimmed, upper-cased labels and returns the first matching port, or null when
        /// none matches. Null or empty input throws. A label of only spaces passes that check,
        /// trims to "", and so matches the first port whose label is empty or blank, such as any
        /// port made by the EtherCATPort constructors.
        /// </summary>
        public EtherCATPort LookupPortPerLabel(String label)
        {
            if (label != null && label != "")
            {
                foreach (EtherCATPort port in this.Ports)
                {
                    if (port.Label.Trim().ToUpper() == label.Trim().ToUpper())
                    {
                        return port;
                    }
                }
            }
            else
            {
                throw new System.ArgumentException("Label can not to be empty in the Method of 'GetPortPerLabel'.");
            }
            return null;
        }

        /// <remarks/>
        private string physics;

        /// <summary>
        /// Not cached: the ports it makes are cached themselves, and setting it on reading the cache
        /// would add them a second time.
        /// </summary>
        [XmlIgnore()]
        public string Physics
        {
            get
            {
                return this.physics;
            }
            set
            {
                this.physics = value;
                this.SetPhysics(value);
            }
        }

        public EtherCATBox()
        {
            this.Type = new EtherCATType();
        }

        /// <summary>
        /// True when every port has physic type K. A box with no ports also yields true, since the
        /// loop has nothing to reject.
        /// </summary>
        [XmlIgnore()]
        public bool IsEtherCATTerminal
        {
            get
            {
                foreach (EtherCATPort port in this.ports)
                {
                    if (port.PhysicType != EtherCATPortPhysicTypeEnum.K)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Appends one port per character, numbered from 0, without clearing earlier ports, so each
        /// set of Physics adds to the list. More than four characters throw before any port is
        /// added. A blank character gives NONE, as does any character Enum.Parse can't match, since
        /// that exception is swallowed. Example: "K K" adds port 0 as K, port 1 as NONE and port 2
        /// as K.
        /// </summary>
        private void SetPhysics(String val)
        {
            if (val.Length > 4)
            {
                throw new NotSupportedException("More than 4 Physics of Port is not supported.");
            }
            for (int i = 0; i < val.Length; i++)
            {
                String physicCh = val[i].ToString();
                EtherCATPortPhysicTypeEnum phy = EtherCATPortPhysicTypeEnum.NONE;
                if (physicCh.Trim() != "")
                {
                    try
                    {
                        Object obj = Enum.Parse(typeof(EtherCATPortPhysicTypeEnum), physicCh, true);
                        phy = (EtherCATPortPhysicTypeEnum)obj;
                    }
                    catch
                    {
                    }
                }
                this.ports.Add(new EtherCATPort(i, phy));
            }
        }

        /// <remarks/>
        private List<PdoType> txPdos = new List<PdoType>();

        /// <remarks/>
        [XmlElement("TxPdo", IsNullable = false)]
        public List<PdoType> TxPdos
        {
            get
            {
                return this.txPdos;
            }
            set
            {
                this.txPdos = value;
            }
        }

        /// <remarks/>
        private List<PdoType> rxPdos = new List<PdoType>();

        /// <remarks/>
        [XmlElement("RxPdo", IsNullable = false)]
        public List<PdoType> RxPdos
        {
            get
            {
                return this.rxPdos;
            }
            set
            {
                this.rxPdos = value;
            }
        }

        /// <summary>
        /// Gives "Name...&lt;ProductRevision&gt;". The base text is used only if Type was set to
        /// null after construction.
        /// </summary>
        public override string ToString()
        {
            if (this.Type != null)
            {
                return String.Format("{0}...<{1}>", this.Name, this.Type.ProductRevision);
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Physics must be read before the Info block, because _SetPortsInfo only labels ports that
        /// already exist; with the order swapped no label would be set. Every list here is appended
        /// to, not replaced, so calling ReadXml twice on one box doubles its ports, hide types and
        /// PDOs.
        /// </summary>
        public void ReadXml(XDocument xdocDes, XElement deviceEle)
        {
            this.Physics = deviceEle.Attribute("Physics").Value;
            if (deviceEle.Element("Info") != null)
            {
                IEnumerable<XElement> portInfo = deviceEle.Element("Info").Elements("Port");
                if (portInfo != null)
                {
                    _SetPortsInfo(portInfo);
                }
            }
            XElement typeEle = deviceEle.Element("Type");
            if (typeEle != null)
            {
                // Type is read in place, into the instance the constructor created.
                this.Type.ReadXml(typeEle);
            }
            IEnumerable<XElement> hideTypeEles = deviceEle.Elements("HideType");
            if (hideTypeEles != null)
            {
                foreach (XElement hideTypeEle in hideTypeEles)
                {
                    HideTypeType hideType = new HideTypeType();
                    hideType.ReadXml(hideTypeEle);
                    this.HideTypes.Add(hideType);
                }
            }
            XElement nameEle = deviceEle.Element("Name");
            if (nameEle != null)
            {
                this.Name = nameEle.Value;
            }
            IEnumerable<XElement> rxPdoEles = deviceEle.Elements("RxPdo");
            if (rxPdoEles != null)
            {
                foreach (XElement rxPdoEle in rxPdoEles)
                {
                    PdoType rxPdo = new PdoType();
                    rxPdo.ReadXml(rxPdoEle);
                    this.rxPdos.Add(rxPdo);
                }
            }
            IEnumerable<XElement> txPdoEles = deviceEle.Elements("TxPdo");
            if (txPdoEles != null)
            {
                foreach (XElement txPdoEle in txPdoEles)
                {
                    PdoType txPdo = new PdoType();
                    txPdo.ReadXml(txPdoEle);
                    this.txPdos.Add(txPdo);
                }
            }
        }
        /// <summary>
        /// Labels ports by position: the n-th Port element labels Ports[n], and a Port with no
        /// Label leaves that port's label as it was. With more Port elements than ports it stops
        /// and returns false, keeping the labels already set but leaving IsPortInfoSet false.
        /// Example: three ports and two Port elements set two labels and return true.
        /// </summary>
        private bool _SetPortsInfo(IEnumerable<XElement> portEles)
        {
            int index = 0;
            foreach (XElement portEle in portEles)
            {
                if (index >= Ports.Count)
                {
                    return false;
                }
                String pType = portEle.Element("Type").Value;
                XElement labelEle = portEle.Element("Label");
                if (labelEle != null)
                {
                    this.Ports[index].Label = labelEle.Value;
                }
                index++;
            }
            if (index > 0)
            {
                IsPortInfoSet = true;
                return true;
            }
            return false;
        }
    }
}
