using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Privalix.TcDriveCommon.Helper;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TcDMDrive))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]

    public class TcDMDriveBase : IDriveTree
    {
        #region private fields
        bool isParameterizable = true;
        private int sortIdField;
        private bool sortIdFieldSpecified;
        int driveModuleTypeField;
        TcLinkType tcLinkField;
        string orderCodeField;
        string nameField;
        string firmwareVersionField;
        string hardwareVersionField;
        string serialNrField;
        string bicField;
        bool disabled = false;
        TcDMDriveWatchLog watchlog;
        IDriveTree parent = null;
        TcDMDriveStatus status = new TcDMDriveStatus(); 
        #endregion
        #region notations
        /// <summary>
        /// Drive type as specified in the TcDriveBase data base
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DriveType DataBaseType { get; internal set; }
        /// <summary>
        /// Drive Type as specified in the TcDriveBase data base (may not be physically present)
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DriveModuleModel DataBaseModel { get; internal set; }

        /// <summary>
        /// List of allowed variants 
        /// </summary>
        [ReadOnly(true)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [System.Xml.Serialization.XmlElementAttribute("Variant")]
        public string[] Variants { get;set;}

        /// <summary>
        /// Returns true if the module has drive function
        /// </summary>
        [Browsable(false)]
        public bool IsParameterizable
        {
            get { return isParameterizable; }
            set { isParameterizable = value; }
        }
        /// <summary>
        /// Identifies a power supply model
        /// </summary>
        public bool IsPowerSupply
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.POWER_SUPPLY_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Identifies a capacity model
        /// </summary>
        public bool IsCapacitance
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.CAPACITANCE_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Identifies a AxisModule model
        /// </summary>
        public bool IsAxisModule
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.AXIS_FUNCTION.Value) > 0) || ((driveModuleTypeField & (int)DriveFunctionType.INTEGRATED_AXIS_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Identifies a Chopper model
        /// </summary>
        public bool IsChopper
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.CHOPPER_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Identifies a BrakingModule model
        /// </summary>
        public bool IsBrakingModule
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.BRAKING_FUNCTION.Value) > 0)); } 
        }
        /// <summary>
        /// Identifies a Regenerator model
        /// </summary>
        public bool IsRegenerator
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.REGENERATOR_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Identifies a CouplingModule model
        /// </summary>
        public bool IsCouplingModule
        {
            get { return (((driveModuleTypeField & (int)DriveFunctionType.COUPLING_FUNCTION.Value) > 0)); }
        }
        /// <summary>
        /// Returns whether the module needs to be configured with DC link limit.
        /// </summary>
        public bool NeedDCLinkSettings
        {
            get { return DataBaseModel != null && DataBaseModel.AxisModule != null && this.DataBaseModel.AxisModule.NeedsParameterizedDcLinkInformation; }
        }
        #endregion
        #region public accessor
        /// <summary>
        /// Order within TIID.... table
        /// </summary>
        [Browsable(false)]
        public int SortId
        {
            get
            {
                return this.sortIdField;
            }
            set
            {
                this.sortIdField = value;
            }
        }
        /// <summary>
        /// Indicates that the module is deactivated (sq7)
        /// When disabled, there is no SubDeviceIF object for this module on TwinCAT (decentralized)
        /// When disabled, the drive is not counted as a member of Drive Set and is not part of the optimization (centralized)
        /// </summary>
        [ReadOnly(true)]
        [DefaultValue(false)]
        public bool Disabled
        {
            get
            {
                return this.disabled;
            }
            set
            {
                if (this.disabled == value)
                    return;
                this.disabled = value;
                OnPropertyChanged("Disabled");
            }
        }
        /// <summary>
        /// Order within TIID.... table
        /// </summary>
        [XmlIgnoreAttribute()]
        [Browsable(false)]
        public bool SortIdSpecified
        {
            get
            {
                return this.sortIdFieldSpecified;
            }
            set
            {
                this.sortIdFieldSpecified = value;
            }
        }
        /// <summary>
        /// Image for desceription
        /// </summary>
        [Browsable(false)]
        public byte[] ImageData
        {
            get;
            set;
        }
        /// <summary>
        /// Drive functionality identification (sq!)
        /// </summary>
        [ReadOnly(true)]
        public int DriveModuleType
        {
            get
            {
                return this.driveModuleTypeField;
            }
            set
            {
                this.driveModuleTypeField = value;
            }
        }

        ///EtherCAT addressing,TCP addressing
        [ReadOnly(true)]
        public TcLinkType TcLink
        {
            get
            {
                return this.tcLinkField;
            }
            set
            {
                this.tcLinkField = value;
            }
        }
        /// <summary>
        /// Orderer code in string representation = exported
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public string OrderCode
        {
            get
            {
                return this.orderCodeField;
            }
            set
            {
                this.orderCodeField = value;
            }
        }
        /// <summary>
        /// Description of the module (human readable)
        /// </summary>
        [ReadOnly(true)]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
        /// <summary>
        /// Firmware version as reported by TwinCAT (element size=12)
        /// </summary>
        [ReadOnly(true)]
        public string FirmwareVersion
        {
            get
            {
                return this.firmwareVersionField;
            }
            set
            {
                this.firmwareVersionField = value;
            }
        }
        /// <summary>
        /// CatalogNo
        /// </summary>
        [ReadOnly(true)]
        public string CatalogNo
        {
            get;set;
        }
        /// <summary>
        /// Harware version as reported by TwinCAT (element size=12)
        /// </summary>
        [ReadOnly(true)]
        public string HardwareVersion
        {
            get
            {
                return this.hardwareVersionField;
            }
            set
            {
                this.hardwareVersionField = value;
            }
        }
        /// <summary>
        /// Serial number of the module
        /// </summary>
        [ReadOnly(true)]
        public string SerialNr
        {
            get
            {
                return this.serialNrField;
            }
            set
            {
                this.serialNrField = value;
            }
        }
        /// <summary>
        /// BIC code of the module (may contain the BTN)
        /// </summary>
        [ReadOnly(true)]
        public string BIC
        {
            get
            {
                return this.bicField;
            }
            set
            {
                this.bicField = value;
            }
        }

        [XmlIgnore()]
        public string BTN
        {
            get
            {
                string btnString=BIC;

                // If the BIC code includes a valid BTN, extract the BTN
                if (!String.IsNullOrEmpty(btnString))
                {
                    const string BTN_PATTERN = "SBTN([A-Za-z0-9]{8})";
                    Match btnMatch = Regex.Match(btnString, BTN_PATTERN, RegexOptions.IgnoreCase);
                    if (btnMatch.Success && btnMatch.Value.Length == 12)
                    {
                        btnString = btnMatch.Value.Substring(4);
                    }
                }
                return btnString;
            }
        }

       

        /// <summary>
        /// Product revision as reported via drive engineering interface
        /// </summary>
        [ReadOnly(true)]
        public string ProductRevision
        {
            get;
            set;
        }
        [ReadOnly(true)]
        public string SafetyDeviceName
        {
            get;
            set;
        }
        [ReadOnly(true)]
        public string SafetySoftwareVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Whether the module is marked by the Dual-use flag.
        /// </summary>
        /// <remarks>
        /// This property does not return the legal decision on whether the module falls under the Dual-use regulation.
        /// The manufacturer's decision keeps as closely as possible to the legal decision.
        /// </remarks>
        [ReadOnly(true)]
        public bool HasDualUseInfo
        {
            get;
            set;
        }

        [ReadOnly(true)]
        public bool OperatingFrequencyLimitation
        {
            get;
            set;
        }

        [ReadOnly(true)]
        [System.Xml.Serialization.XmlIgnore()]
        public TcDMDriveStatus Status
        {
            get { return this.status; }
        }

        [Browsable(false)]
        public TcDMDriveWatchLog WatchLog
        {
            get { return this.watchlog; }
            set { this.watchlog = value; }
        }

        internal void WriteXml(XmlWriter writer, bool isSaveInSM)
        {
            if (writer != null)
            {
                if (Disabled)
                    writer.WriteAttributeString("Disabled", XmlConvert.ToString((bool)Disabled));

                if(!IsParameterizable)
                    writer.WriteAttributeString("IsParameterizable", XmlConvert.ToString((bool)IsParameterizable));

                if (this.Variants != null)
                {
                    foreach (string s in this.Variants)
                    {
                        if (string.IsNullOrEmpty(s))
                            continue;
                        writer.WriteElementString("Variant", s);
                    }
                }
               

                writer.WriteElementString("SortId", XmlConvert.ToString((int)this.SortId));


                if (this.ImageData != null && !isSaveInSM)
                {
                    writer.WriteElementString("ImageData", BitConverter.ToString(this.ImageData).Replace("-", string.Empty));
                }

                writer.WriteElementString("DriveModuleType", XmlConvert.ToString((int)this.DriveModuleType));

                if (this.TcLink != null)
                    this.TcLink.WriteXml(writer, isSaveInSM);

                if (!string.IsNullOrEmpty(this.OrderCode))
                    writer.WriteElementString("OrderCode", (string)this.OrderCode);
                if (!string.IsNullOrEmpty(this.Name))
                    writer.WriteElementString("Name", (string)this.Name);

                if (!string.IsNullOrEmpty(this.FirmwareVersion))
                    writer.WriteElementString("FirmwareVersion", (string)this.FirmwareVersion);

                if (!string.IsNullOrEmpty(this.CatalogNo))
                    writer.WriteElementString("CatalogNo", (string)this.CatalogNo);

                if (!string.IsNullOrEmpty(this.HardwareVersion))
                    writer.WriteElementString("HardwareVersion", (string)this.HardwareVersion);

                if (!string.IsNullOrEmpty(this.SerialNr))
                    writer.WriteElementString("SerialNr", (string)this.SerialNr);

                if (!string.IsNullOrEmpty(this.BIC))
                    writer.WriteElementString("BIC", (string)this.BIC);

                if (!string.IsNullOrEmpty(this.ProductRevision))
                    writer.WriteElementString("ProductRevision", (string)this.ProductRevision);

                if (!string.IsNullOrEmpty(this.SafetyDeviceName))
                    writer.WriteElementString("SafetyDeviceName", (string)this.SafetyDeviceName);

                if (!string.IsNullOrEmpty(this.SafetySoftwareVersion))
                    writer.WriteElementString("SafetySoftwareVersion", (string)this.SafetySoftwareVersion);

                if (this.HasDualUseInfo)
                    writer.WriteElementString("HasDualUseInfo", XmlConvert.ToString(this.HasDualUseInfo));

                if (this.OperatingFrequencyLimitation)
                    writer.WriteElementString("OperatingFrequencyLimitation", XmlConvert.ToString(this.OperatingFrequencyLimitation));

                if(watchlog!=null && watchlog.WathLogItems!=null && watchlog.WathLogItems.Count > 0)
                {
                    watchlog.WriteXml(writer);
                }


            }
        }
        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute xattr = xeleThis.Attribute("Disabled");
                if (xattr != null)
                {
                    this.Disabled = XmlConvert.ToBoolean(xattr.Value);
                }
                xattr = xeleThis.Attribute("IsParameterizable");
                if (xattr != null)
                {
                    this.IsParameterizable = XmlConvert.ToBoolean(xattr.Value);
                }


                var varientElements = xeleThis.Elements("Variant");
                var varInfo = varientElements?.Where(v => !String.IsNullOrEmpty(v.Value))?.Select(e => e.Value);
                if (varInfo != null && varInfo.Count() > 0)
                {
                    this.Variants = varInfo.ToArray();
                }

                XElement xele = xeleThis.Element("SortId");
                if (xele != null)
                {
                    this.SortId = System.Xml.XmlConvert.ToInt32(xele.Value);
                }
                xele = xeleThis.Element("ImageData");
                if (xele != null)
                {
                    this.ImageData = Extra.ConvertHexBinaryStringToByteArr(xele.Value);
                }
                xele = xeleThis.Element("DriveModuleType");
                if (xele != null)
                {
                    this.DriveModuleType = XmlConvert.ToInt32(xele.Value);
                }

                xele = xeleThis.Element("TcLink");
                if (xele != null)
                {
                    this.TcLink = new TcLinkType();
                    this.TcLink.ReadXml(xele);
                }

                xele = xeleThis.Element("OrderCode");
                if (xele != null)
                {
                    this.OrderCode = xele.Value;
                }
                xele = xeleThis.Element("Name");
                if (xele != null)
                {
                    this.Name = xele.Value;
                }
                xele = xeleThis.Element("FirmwareVersion");
                if (xele != null)
                {
                    this.FirmwareVersion = xele.Value;
                }
                xele = xeleThis.Element("CatalogNo");
                if (xele != null)
                {
                    this.CatalogNo = xele.Value;
                }
                xele = xeleThis.Element("HardwareVersion");
                if (xele != null)
                {
                    this.HardwareVersion = xele.Value;
                }
                xele = xeleThis.Element("SerialNr");
                if (xele != null)
                {
                    this.SerialNr = xele.Value;
                }

                xele = xeleThis.Element("BIC");
                if (xele != null)
                {
                    this.BIC = xele.Value;
                }
                xele = xeleThis.Element("ProductRevision");
                if (xele != null)
                {
                    this.ProductRevision = xele.Value;
                }
                xele = xeleThis.Element("SafetyDeviceName");
                if (xele != null)
                {
                    this.SafetyDeviceName = xele.Value;
                }
                xele = xeleThis.Element("SafetySoftwareVersion");
                if (xele != null)
                {
                    this.SafetySoftwareVersion = xele.Value;
                }
                xele = xeleThis.Element("HasDualUseInfo");
                if (xele != null)
                {
                    this.HasDualUseInfo = bool.Parse(xele.Value);
                }
                xele = xeleThis.Element("OperatingFrequencyLimitation");
                if (xele != null)
                {
                    this.OperatingFrequencyLimitation = XmlConvert.ToBoolean(xele.Value);
                }

                xele = xeleThis.Element("WatchLog");
                if (xele != null)
                {
                    this.watchlog = new TcDMDriveWatchLog();
                    this.watchlog.ReadXml(xele);
                }


            }
        }

        [Browsable(false)]
        public IDriveTree Parent
        {
            set
            {
                parent = value;
            }
            get
            {
                return parent;
            }
        }

        public void CopyTo(TcDMDriveBase target)
        {
            if(target!=null)
            {
                target.Disabled = this.Disabled;
                target.IsParameterizable = this.IsParameterizable;
                target.SortId = this.SortId;
                target.DriveModuleType = this.DriveModuleType;
                target.OrderCode = this.OrderCode;
                target.Name = this.Name;
                if (this.Variants!=null && this.Variants.Length>0)
                {
                    string[] sourceVariants = new string[this.Variants.Length];
                    this.Variants.CopyTo(sourceVariants, 0);
                    target.Variants = sourceVariants;
                }
                if (this.ImageData != null)
                {
                    target.ImageData = this.ImageData;
                }
                if (!string.IsNullOrEmpty(this.FirmwareVersion))
                    target.FirmwareVersion = this.FirmwareVersion;
                if (!string.IsNullOrEmpty(this.CatalogNo))
                    target.CatalogNo = this.CatalogNo;
                if (!string.IsNullOrEmpty(this.HardwareVersion))
                    target.HardwareVersion = this.HardwareVersion;
                if (!string.IsNullOrEmpty(this.SerialNr))
                    target.SerialNr = this.SerialNr;
                if (!string.IsNullOrEmpty(this.BIC))
                    target.BIC = this.BIC;
                if (!string.IsNullOrEmpty(this.ProductRevision))
                    target.ProductRevision = this.ProductRevision;
                if (!string.IsNullOrEmpty(this.SafetyDeviceName))
                    target.SafetyDeviceName = this.SafetyDeviceName;
                if (!string.IsNullOrEmpty(this.SafetySoftwareVersion))
                    target.SafetySoftwareVersion = this.SafetySoftwareVersion;
                target.HasDualUseInfo = this.HasDualUseInfo;
                target.OperatingFrequencyLimitation = this.OperatingFrequencyLimitation;
                if (this.watchlog != null)
                    target.WatchLog = this.watchlog.Clone();

                if (this.TcLink != null)
                {
                    target.TcLink = this.TcLink.Clone();
                }

            }
                
                
        }

        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
