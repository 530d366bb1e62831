using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DMInverterType : IDriveTree
    {
        private DMInverterTypeDevice deviceField;

        private IDriveTree parent;

        private List<DMInverterChannelType> channelField = new List<DMInverterChannelType>();

        public DMInverterType(IDriveTree parent)
        {
            this.parent = parent;
            deviceField = new DMInverterTypeDevice(this);
        }

        public DMInverterTypeDevice Device
        {
            get
            {
                return deviceField;
            }

            set
            {
                deviceField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Channel")]
        public List<DMInverterChannelType> Channels
        {
            get
            {
                return channelField;
            }

            set
            {
                channelField = value;
            }
        }

        internal void WriteXml(XmlWriter writer, bool isSaveInSM)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Inverter");
                if (Device != null)
                {
                    Device.WriteXml(writer);
                }

                foreach (var channel in Channels)
                {
                    channel.WriteXml(writer, isSaveInSM);
                }

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(XElement xeleThis)
        {
            XElement xelemDevice = xeleThis.Element("Device");
            if (xelemDevice != null)
            {
                this.Device = new DMInverterTypeDevice(this);
                this.Device.ReadXml(xelemDevice);
            }

            foreach(XElement xelemChannel in xeleThis.Elements("Channel"))
            {
                DMInverterChannelType channel = new DMInverterChannelType(this);
                channel.ReadXml(xelemChannel);
                this.Channels.Add(channel);
            }
        }

        public IDriveTree Parent
        {
            get
            {
                return parent;
            }

            set
            {
                parent = value;
            }
        }

        internal void CopyTo(DMInverterType target)
        {
            if (target != null)
            {
                if (Device != null)
                {
                    if (target.Device == null)
                    {
                        target.Device = new DMInverterTypeDevice(target);
                    }
                    Device.CopyTo(target.Device);
                }

                if (Channels != null && Channels.Count > 0)
                {
                    if (target.Channels == null)
                    {
                        target.Channels = new List<DMInverterChannelType>();
                    }

                    foreach(DMInverterChannelType channel in Channels)
                    {
                        DMInverterChannelType targetChannel = target.Channels.Find(c => c.ChnId == channel.ChnId);
                        if (targetChannel == null)
                        {
                            targetChannel = new DMInverterChannelType(target);
                            target.Channels.Add(targetChannel);
                        }

                        channel.CopyTo(targetChannel);
                    }
                }

            }
        }
    }
}
