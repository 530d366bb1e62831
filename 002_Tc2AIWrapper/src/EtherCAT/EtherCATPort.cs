/*
 * A port of an EtherCAT box, made up of its position, its physic type and a label that starts
 * empty.
 */
using System;
using System.Xml.Serialization;

namespace Tc2AIWrapper.EtherCAT
{
    [Serializable]
    public class EtherCATPort
    {
        /// <remarks/>
        [XmlAttribute()]
        public EtherCATPhysicPortEnum PhysicPort;

        /// <remarks/>
        [XmlAttribute()]
        public EtherCATPortPhysicTypeEnum PhysicType;

        /// <remarks/>
        [XmlAttribute()]
        public string Label;
        public EtherCATPort()
        {
            this.Label = "";
        }
        /// <summary>
        /// The int position is cast to EtherCATPhysicPortEnum, so index 0 from SetPhysics becomes
        /// the enum value 0.
        /// </summary>
        public EtherCATPort(int physicPort, EtherCATPortPhysicTypeEnum physicType)
        {
            this.PhysicPort = (EtherCATPhysicPortEnum)physicPort;
            this.PhysicType = physicType;
            this.Label = "";
        }
    }
}
