using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace CalreTra.TcBaseData
{ 
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EthernCATSlaveProcessDataSyncManagerSettings
    {
        private string typeField;

        private int minSizeField;

        private bool minSizeFieldSpecified;

        private int maxSizeField;

        private bool maxSizeFieldSpecified;

        private int defaultSizeField;

        private bool defaultSizeFieldSpecified;

        private int startAddressField;

        private int controlByteField;

        private bool enableField;

        private bool virtualField;

        private bool virtualFieldSpecified;

        private int watchdogField;

        private bool watchdogFieldSpecified;

        private int[] pdoField;

        /// <remarks/>
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public int MinSize
        {
            get
            {
                return this.minSizeField;
            }
            set
            {
                this.minSizeField = value;
                this.minSizeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinSizeSpecified
        {
            get
            {
                return this.minSizeFieldSpecified;
            }
            set
            {
                this.minSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MaxSize
        {
            get
            {
                return this.maxSizeField;
            }
            set
            {
                this.maxSizeField = value;
                this.maxSizeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxSizeSpecified
        {
            get
            {
                return this.maxSizeFieldSpecified;
            }
            set
            {
                this.maxSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int DefaultSize
        {
            get
            {
                return this.defaultSizeField;
            }
            set
            {
                this.defaultSizeField = value;
                this.defaultSizeFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultSizeSpecified
        {
            get
            {
                return this.defaultSizeFieldSpecified;
            }
            set
            {
                this.defaultSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int StartAddress
        {
            get
            {
                return this.startAddressField;
            }
            set
            {
                this.startAddressField = value;
            }
        }

        /// <remarks/>
        public int ControlByte
        {
            get
            {
                return this.controlByteField;
            }
            set
            {
                this.controlByteField = value;
            }
        }

        /// <remarks/>
        public bool Enable
        {
            get
            {
                return this.enableField;
            }
            set
            {
                this.enableField = value;
            }
        }

        /// <remarks/>
        public bool Virtual
        {
            get
            {
                return this.virtualField;
            }
            set
            {
                this.virtualField = value;
                this.virtualFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VirtualSpecified
        {
            get
            {
                return this.virtualFieldSpecified;
            }
            set
            {
                this.virtualFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int Watchdog
        {
            get
            {
                return this.watchdogField;
            }
            set
            {
                this.watchdogField = value;
                this.watchdogFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WatchdogSpecified
        {
            get
            {
                return this.watchdogFieldSpecified;
            }
            set
            {
                this.watchdogFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Pdo")]
        public int[] Pdos
        {
            get
            {
                return this.pdoField;
            }
            set
            {
                this.pdoField = value;
            }
        }

        public XElement WriteXml(XElement xele_parent,string eleName )
        {
            XElement xe_sm = new XElement(eleName);
            xele_parent.Add(xe_sm);
            xe_sm.Add(new XElement("Type", this.Type));
            if (minSizeFieldSpecified)
            {
                xe_sm.Add(new XElement("MinSize", this.MinSize));
            }
            if (maxSizeFieldSpecified)
            {
                xe_sm.Add(new XElement("MaxSize", this.MaxSize));
            }
            if (defaultSizeFieldSpecified)
            {
                xe_sm.Add(new XElement("DefaultSize", this.DefaultSize));
            }
            xe_sm.Add(new XElement("StartAddress", this.StartAddress));
            xe_sm.Add(new XElement("ControlByte", this.ControlByte));
            xe_sm.Add(new XElement("Enable", this.Enable));
            if (virtualFieldSpecified)
            {
                xe_sm.Add(new XElement("Virtual", this.Virtual));
            }
            if (watchdogFieldSpecified)
            {
                xe_sm.Add(new XElement("Watchdog", this.Watchdog));
            }
            if(Pdos != null)
            {
                foreach(var pdos in Pdos)
                {
                    xe_sm.Add(new XElement("Pdo", pdos));
                }
            }
           
            return xe_sm;
        }
    }
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveProcessData
    {
        

        [System.Xml.Serialization.XmlElementAttribute("Send")]
        public EtherCATSlaveProcessDataSendRecv[] Send { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Recv")]
        public EtherCATSlaveProcessDataSendRecv[] Recv { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TxPdo", IsNullable = false)]
        public List<EtherCATSlavePdoType> TxPdos;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RxPdo", IsNullable = false)]
        public List<EtherCATSlavePdoType> RxPdos;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm0")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm0 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm1")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm1 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm2")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm2 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm3")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm3 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm4")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm4 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm5")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm5 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm6")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm6 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm7")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm7 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm8")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm8 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm9")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm9 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm10")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm10 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm11")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm11 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm12")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm12 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm13")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm13 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm14")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm14 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm15")]
        public EthernCATSlaveProcessDataSyncManagerSettings Sm15 { get; set; }
        /// <summary>
        /// find the pdo type according to the name
        /// </summary>
        /// <param name="pdoTypeEnum"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public EtherCATSlavePdoType LookupPdoType(PdoTypeEnum pdoTypeEnum, string name)
        {
            List<EtherCATSlavePdoType> pdoTypes = null;
            if (pdoTypeEnum == PdoTypeEnum.UnSpecific)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (i == 0)
                    {
                        pdoTypes = this.TxPdos;
                    }
                    else if (1 == i)
                    {
                        pdoTypes = this.RxPdos;
                    }
                    if (pdoTypes != null)
                    {
                        foreach (var item in pdoTypes)
                        {
                            if (NameType.HasName(item.Name, name))
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            else
            {
                if (pdoTypeEnum == PdoTypeEnum.Tx)
                {
                    pdoTypes = this.TxPdos;
                }
                else if (pdoTypeEnum == PdoTypeEnum.Rx)
                {
                    pdoTypes = this.RxPdos;
                }
                if (pdoTypes != null)
                {
                    foreach (var item in pdoTypes)
                    {
                        if (NameType.HasName(item.Name, name))
                        {
                            return item;
                        }
                    }
                }

            }

            return null;
        }
        /// <summary>
        /// find the pdo type according to the index
        /// </summary>
        /// <param name="pdoTypeEnum"></param>
        /// <param name="pdoIndex"> hex string value for example 1601h </param>
        /// <returns></returns>
        public EtherCATSlavePdoType LookupPdoTypeWithIndex(PdoTypeEnum pdoTypeEnum, string pdoIndex)
        {
            List<EtherCATSlavePdoType> pdoTypes = null;
            if (pdoTypeEnum == PdoTypeEnum.UnSpecific)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (i == 0)
                    {
                        pdoTypes = this.TxPdos;
                    }
                    else if (1 == i)
                    {
                        pdoTypes = this.RxPdos;
                    }
                    if (pdoTypes != null)
                    {
                        foreach (var item in pdoTypes)
                        {
                            if (item.Index != null&&item.Index.Value == pdoIndex)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            else
            {
                if (pdoTypeEnum == PdoTypeEnum.Tx)
                {
                    pdoTypes = this.TxPdos;
                }
                else if (pdoTypeEnum == PdoTypeEnum.Rx)
                {
                    pdoTypes = this.RxPdos;
                }
                if (pdoTypes != null)
                {
                    foreach (var item in pdoTypes)
                    {
                        if (item.Index != null && item.Index.Value == pdoIndex)
                        {
                            return item;
                        }
                    }
                }

            }

            return null;
        }
        public XElement GetXElement(string eleName = "ProcessData")
        {
            XElement xele_ProcessData = new XElement(eleName);
            if(Send != null)
            {
               
                foreach (EtherCATSlaveProcessDataSendRecv item in Send)
                {
                    xele_ProcessData.Add(item.GetXElement("Send"));
                   
                   
                }
            }

            if (Recv !=null)
            {
               
                foreach(EtherCATSlaveProcessDataSendRecv item in Recv)
                {
                    xele_ProcessData.Add(item.GetXElement("Recv"));
                   
                    
                }
            }
            #region SM element ordered by Sm0 ,Sm1,Sm2....


            if (Sm0 != null)
            {   
                Sm0.WriteXml(xele_ProcessData, "Sm0");

            }
            if (Sm1 != null)
            {
                Sm1.WriteXml(xele_ProcessData, "Sm1");
               
            }
            if (Sm2 != null)
            {
                Sm2.WriteXml(xele_ProcessData, "Sm2");
                
            }
            if (Sm3 != null)
            {
                Sm3.WriteXml(xele_ProcessData, "Sm3");
                
            }
            
            if (Sm4 != null)
            {
                Sm4.WriteXml(xele_ProcessData, "Sm4");
                
            }
            if (Sm5 != null)
            {
                Sm5.WriteXml(xele_ProcessData, "Sm5");

            }
            if (Sm6 != null)
            {
                Sm6.WriteXml(xele_ProcessData, "Sm6");

            }
            if (Sm7 != null)
            {
                Sm7.WriteXml(xele_ProcessData, "Sm7");

            }
            
            if (Sm8 != null)
            {
                Sm8.WriteXml(xele_ProcessData, "Sm8");

            }
            if (Sm9 != null)
            {
                Sm9.WriteXml(xele_ProcessData, "Sm9");

            }
            if (Sm10 != null)
            {
                Sm10.WriteXml(xele_ProcessData, "Sm10");

            }
            if (Sm11 != null)
            {
                Sm11.WriteXml(xele_ProcessData, "Sm11");

            }
            
            if (Sm12 != null)
            {
                Sm12.WriteXml(xele_ProcessData, "Sm12");

            }
            if (Sm13 != null)
            {
                Sm13.WriteXml(xele_ProcessData, "Sm13");

            }
            if (Sm14 != null)
            {
                Sm14.WriteXml(xele_ProcessData, "Sm14");

            }
            if (Sm15 != null)
            {
                Sm15.WriteXml(xele_ProcessData, "Sm15");

            }


            #endregion
            #region TxPdo
            if (TxPdos != null && TxPdos.Count > 0)
            {
                foreach (var item in TxPdos) 
                {
                        xele_ProcessData.Add(item.GetXElement("TxPdo"));
                   
                }
            }
            #endregion
            #region RxPdo
            if (RxPdos != null && RxPdos.Count > 0)
            {
                foreach(var item in RxPdos)
                {
                        xele_ProcessData.Add(item.GetXElement("RxPdo"));
                  
                }
            }
            #endregion

            return xele_ProcessData;
        }
    }
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class MailboxSendInfoType
    {

        private int startField;

        private int lengthField;

        private bool shortSendField;

        private bool shortSendFieldSpecified;

        /// <remarks/>
        public int Start
        {
            get
            {
                return this.startField;
            }
            set
            {
                this.startField = value;
            }
        }

        /// <remarks/>
        public int Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        /// <remarks/>
        public bool ShortSend
        {
            get
            {
                return this.shortSendField;
            }
            set
            {
                this.shortSendField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShortSendSpecified
        {
            get
            {
                return this.shortSendFieldSpecified;
            }
            set
            {
                this.shortSendFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class MailboxRecvInfoType
    {

        private int startField;

        private int lengthField;

        private int pollTimeField;

        private bool pollTimeFieldSpecified;

        private int statusBitAddrField;

        private bool statusBitAddrFieldSpecified;

        /// <remarks/>
        public int Start
        {
            get
            {
                return this.startField;
            }
            set
            {
                this.startField = value;
            }
        }

        /// <remarks/>
        public int Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        /// <remarks/>
        public int PollTime
        {
            get
            {
                return this.pollTimeField;
            }
            set
            {
                this.pollTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PollTimeSpecified
        {
            get
            {
                return this.pollTimeFieldSpecified;
            }
            set
            {
                this.pollTimeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int StatusBitAddr
        {
            get
            {
                return this.statusBitAddrField;
            }
            set
            {
                this.statusBitAddrField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusBitAddrSpecified
        {
            get
            {
                return this.statusBitAddrFieldSpecified;
            }
            set
            {
                this.statusBitAddrFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class EtherCATSlaveMailboxBootStrap
    {

        private MailboxSendInfoType sendField;

        private MailboxRecvInfoType recvField;

        /// <remarks/>
        public MailboxSendInfoType Send
        {
            get
            {
                return this.sendField;
            }
            set
            {
                this.sendField = value;
            }
        }

        /// <remarks/>
        public MailboxRecvInfoType Recv
        {
            get
            {
                return this.recvField;
            }
            set
            {
                this.recvField = value;
            }
        }
    }
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveMailboxSoE
    {

        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable = false)]
        public EthernCATSlaveMailboxSoEInitCmd[] InitCmds { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EthernCATSlaveMailboxSoEInitCmd : DeviceTypeMailboxSoEInitCmd
    {
        public EthernCATSlaveMailboxSoEInitCmd()
        {
            this.OpCode = 3;
            this.Elements = 64;
            this.Disabled = false;
        }
        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed { get; set; }
        [System.Xml.Serialization.XmlAttribute()]
        public bool Disabled { get; set; }
        /// <remarks/>
        public int Timeout { get; set; }

        /// <remarks/>
        public int OpCode { get; set; }

        /// <remarks/>
        public int DriveNo { get; set; }

        /// <remarks/>
        public int Elements { get; set; }

        /// <remarks/>
        public int Attribute { get; set; }

        public XElement GetXElement( string eleName = "InitCmd")
        {
            XElement xEleInitCmd = new XElement(eleName);
            if (this.Fixed == true)
            {
                xEleInitCmd.Add(new XAttribute("Fixed", this.Fixed));
            }
            if (this.Disabled == true)
            {
                xEleInitCmd.Add(new XAttribute("Disabled", this.Disabled));
            }
            #region transition
            if (this.Transition != null)
            {
                foreach (var item in this.Transition)
                {
                    xEleInitCmd.Add(new XElement("Transition", item.ToString()));
                }
            }
            #endregion
            if (!String.IsNullOrEmpty(this.Comment))
            {
                xEleInitCmd.Add(new XElement("Comment", this.Comment));
            }
            xEleInitCmd.Add(new XElement("Timeout", this.Timeout));
            xEleInitCmd.Add(new XElement("OpCode", this.OpCode));
            xEleInitCmd.Add(new XElement("DriveNo", this.DriveNo));
            xEleInitCmd.Add(new XElement("IDN", this.IDN));
            xEleInitCmd.Add(new XElement("Elements", this.Elements));
            xEleInitCmd.Add(new XElement("Attribute", this.Attribute));
            if(this.Data !=null &&this.Data.Length>0)
            {
                string strData = BitConverter.ToString(this.Data);
                strData = strData.Replace("-", string.Empty);
                xEleInitCmd.Add(new XElement("Data", strData));
            }
            
            return xEleInitCmd;
        }
        public EthernCATSlaveMailboxSoEInitCmd Clone()
        {
            EthernCATSlaveMailboxSoEInitCmd newObj = new EthernCATSlaveMailboxSoEInitCmd();
            this.CopyTo(newObj);
            return newObj;
        }
        public void CopyTo(EthernCATSlaveMailboxSoEInitCmd target)
        {
            if (target != null)
            {
                target.Fixed = this.Fixed;
                target.Disabled = this.Disabled;
                #region tranistion
                if (this.Transition != null)
                {
                    target.Transition = new DeviceTypeMailboxSoEInitCmdTransition[this.Transition.Length];
                    for (int i = 0; i < this.Transition.Length; i++)
                    {
                        target.Transition[i] = this.Transition[i];
                    }
                }
                #endregion
                target.Comment  =this.Comment;
                target.Timeout = this.Timeout;
                target.OpCode = this.OpCode;
                target.DriveNo = this.DriveNo;
                target.IDN = this.IDN;
                target.Elements = this.Elements;
                target.Attribute = this.Attribute;
                if (this.Data != null)
                {
                    target.Data = new byte[this.Data.Length];
                    Array.Copy(this.Data, target.Data, this.Data.Length);
                }
            }
           
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveMailboxCoE
    {

        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable = false)]
        public EthernCATSlaveMailboxCoEInitCmd[] InitCmds { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxCoEProfile Profile { get; set; }
    }
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EthernCATSlaveMailboxCoEInitCmd : DeviceTypeMailboxCoEInitCmd
    {
        public EthernCATSlaveMailboxCoEInitCmd()
        {
            this.Ccs = 1;
            if(this.Transition == null)
            {
                this.Transition = new DeviceTypeMailboxCoEInitCmdTransition[1];
                this.Transition[0] = DeviceTypeMailboxCoEInitCmdTransition.PS;
            }
            this.Disabled = false;
        }
        /// <remarks/>
        public int Timeout { get; set; }

        /// <remarks/>
        public int Ccs { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public bool Disabled { get; set; }

        public override XElement GetXElement(string eleName = "InitCmd")
        {
            XElement xEleInitCmd = new XElement(eleName);
            if (this.Fixed == true)
            {
                xEleInitCmd.Add(new XAttribute("Fixed", this.Fixed));
            }
            if(this.Disabled == true)
            {
                xEleInitCmd.Add(new XAttribute("Disabled", this.Disabled));
            }
            if(this.CompleteAccess)
            {
                xEleInitCmd.Add(new XAttribute("CompleteAccess", this.CompleteAccess));
            }
            #region transition
            if (this.Transition != null)
            {
                foreach (var item in this.Transition)
                {
                    xEleInitCmd.Add(new XElement("Transition", item.ToString()));
                }
            }
            #endregion
            if(!String.IsNullOrEmpty(this.Comment))
            {
                xEleInitCmd.Add(new XElement("Comment", this.Comment));
            }
            xEleInitCmd.Add(new XElement("Timeout", this.Timeout));
            xEleInitCmd.Add(new XElement("Ccs", this.Ccs));
            if(!String.IsNullOrEmpty(this.Index))
            {
                xEleInitCmd.Add(new XElement("Index", this.Index));
            }
            if (!String.IsNullOrEmpty(this.SubIndex))
            {
                xEleInitCmd.Add(new XElement("SubIndex", this.SubIndex));
            }
            #region data emlent
            if (this.Data != null)
            {
                xEleInitCmd.Add(this.Data.GetXElement("Data"));
            }
            #endregion
            return xEleInitCmd;
        }
        public EthernCATSlaveMailboxCoEInitCmd Clone()
        {
            EthernCATSlaveMailboxCoEInitCmd newObj = new EthernCATSlaveMailboxCoEInitCmd();
            this.CopyTo(newObj);
            return newObj;
        }
        public void CopyTo(EthernCATSlaveMailboxCoEInitCmd target)
        {
            if (target != null)
            {
                target.Fixed = this.Fixed;
                target.FixedSpecified = this.FixedSpecified;

                target.Disabled = this.Disabled;
                target.CompleteAccess = this.CompleteAccess;
                target.CompleteAccessSpecified = this.CompleteAccessSpecified;
                #region tranistion
                if (this.Transition != null)
                {
                    target.Transition = new DeviceTypeMailboxCoEInitCmdTransition[this.Transition.Length];
                    for (int i = 0; i < this.Transition.Length; i++)
                    {
                        target.Transition[i] = this.Transition[i];
                    }
                }
                #endregion
                target.Comment  = this.Comment;
                target.Timeout = this.Timeout;
                target.Ccs = this.Ccs;
                target.Index = this.Index;
                target.SubIndex = this.SubIndex;
                if (this.Data != null)
                {
                    target.Data = this.Data.Clone();
                   
                }
            }
        }
    }
    /// <remarks/>
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveMailboxCoEProfile
    {

        private ProfileTypeChannelInfo[] channelInfoField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ChannelInfo")]
        public ProfileTypeChannelInfo[] ChannelInfo
        {
            get
            {
                return this.channelInfoField;
            }
            set
            {
                this.channelInfoField = value;
            }
        }

        /// <remarks/>
        public VendorSpecificType VendorSpecific { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class MailboxCmdType
    {

        private TransitionType[] transitionField;

        private string commentField;

        private int timeoutField;

        private byte[] dataField;

        private bool disabledField;

        private bool disabledFieldSpecified;

        private bool fixedField;

        public MailboxCmdType()
        {
            this.fixedField = false;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public TransitionType[] Transition
        {
            get
            {
                return this.transitionField;
            }
            set
            {
                this.transitionField = value;
            }
        }

        /// <remarks/>
        public string Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        /// <remarks/>
        public int Timeout
        {
            get
            {
                return this.timeoutField;
            }
            set
            {
                this.timeoutField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        /// <remarks/>
        public bool Disabled
        {
            get
            {
                return this.disabledField;
            }
            set
            {
                this.disabledField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisabledSpecified
        {
            get
            {
                return this.disabledFieldSpecified;
            }
            set
            {
                this.disabledFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Fixed
        {
            get
            {
                return this.fixedField;
            }
            set
            {
                this.fixedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class EtherCATSlaveMailboxAoE
    {

        private MailboxCmdType[] initCmdsField;

        private string netIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable = false)]
        public MailboxCmdType[] InitCmds
        {
            get
            {
                return this.initCmdsField;
            }
            set
            {
                this.initCmdsField = value;
            }
        }

        /// <remarks/>
        public string NetId
        {
            get
            {
                return this.netIdField;
            }
            set
            {
                this.netIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class EtherCATSlaveMailboxXoE
    {

        private MailboxCmdType[] initCmdsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable = false)]
        public MailboxCmdType[] InitCmds
        {
            get
            {
                return this.initCmdsField;
            }
            set
            {
                this.initCmdsField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveMailbox
    {

        private bool dataLinkLayerField;

        /// <remarks/>
        [XmlAttribute()]
        public bool DataLinkLayer
        {
            get
            {
                return this.dataLinkLayerField;
            }
            set
            {
                this.dataLinkLayerField = value;
                this.DataLinkLayerSpecified = true;
            }
        }
        [XmlIgnore()]
        public bool DataLinkLayerSpecified { get; set; }

        /// <remarks/>
        public MailboxSendInfoType Send { get; set; }
        
        /// <remarks/>
        public MailboxRecvInfoType Recv { get; set; }
        /// <remarks/>
        public EtherCATSlaveMailboxBootStrap BootStrap { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Protocol", IsNullable = false)]
        public string[] Protocols { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxCoE CoE { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxSoE SoE { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxAoE AoE { get; set; }
        /// <remarks/>
        public EtherCATSlaveMailboxXoE EoE { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxXoE FoE { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailboxXoE VoE { get; set; }
    }
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlavePdoEntryType : PdoTypeEntry
    {
        public VarDefTypeAdsInfo AdsInfo { get; set; }

        internal XElement GetXElement(string elename)
        {
            XElement retVal = base.GetXElement(elename);
           
            return retVal;
        }
        public new EtherCATSlavePdoEntryType Clone()
        {
            PdoTypeEntry baseobj = base.Clone();
            EtherCATSlavePdoEntryType newObj = new EtherCATSlavePdoEntryType();
            baseobj.CopyTo(newObj);
            if(this.AdsInfo != null)
            {
                newObj.AdsInfo = this.AdsInfo.Clone();
                
            }
           
            return newObj;
        }
    }
}
