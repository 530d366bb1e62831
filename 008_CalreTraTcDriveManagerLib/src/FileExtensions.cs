using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Xml.Linq;
    [Serializable]
    public class ControllerTypeStepper
    {
        public StepperControlType ControlMode { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Stepper");
            writer.WriteElementString("ControlMode", XmlConvert.ToString((int)ControlMode));
            writer.WriteEndElement();
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xeleControlMode = xeleThis.Element("ControlMode");
                if (xeleControlMode != null)
                {
                    this.ControlMode = (StepperControlType)XmlConvert.ToInt32(xeleControlMode.Value);
                }
            }
        }

        public ControllerTypeStepper Clone() => (ControllerTypeStepper)MemberwiseClone();
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DMInverterChannelType : IDriveTree
    {
        private TcLinkType tcLinkField;
        private InverterChannelTypeBlockConfig blockConfigField;
        private HardwareEnableType hardwareEnableField;
        private RTOType rTOField;
        private System.Collections.Generic.List<PositionLimitSwitchType> positionLimitSwitchField;
        private System.Collections.Generic.List<ProbeUnitType> probeUnitField;
        private object safetyField;
        private SafetySettings safetySettings;
        private ConnectorType[] connectorField;
        private DigitalIoType[] digitalIOField;
        private object displayField;
        private int chnIdField;
        private bool chnIdFieldSpecified;
        private TcDMDriveWatchLog watchLog;
        private IDriveTree parent;
        private System.Collections.Generic.List<DMInverterChannelTypeBlock> blockField = new System.Collections.Generic.List<DMInverterChannelTypeBlock>();

        public DMInverterChannelType(IDriveTree parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this drive instance is only managed in the SM and not connected to a drive.
        /// </summary>
        /// <value><c>true</c> if this drive is not connectable; otherwise, <c>false</c>.</value>
        public bool IsChnDisabled { get; set; }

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
        /// Gets the operation modes.
        /// </summary>
        /// <value>
        /// The operation modes.
        /// </value>
        private Dictionary<int, int> operationModes { get; set; }

        /// <summary>
        /// Sets the opeartion mode.
        /// </summary>
        /// <param name="nId">The n identifier.</param>
        /// <param name="nOptMode">The n opt mode.</param>
        public void SetOpeartionMode(int nId, int nOptMode)
        {
            if (this.operationModes == null)
            {
                this.operationModes = new Dictionary<int, int>();
            }

            if (this.operationModes.ContainsKey(nId))
            {
                this.operationModes[nId] = nOptMode;
            }
            else
            {
                this.operationModes.Add(nId, nOptMode);
            }
        }

        /// <summary>
        /// Gets the operation mode.
        /// </summary>
        /// <param name="nId">The n identifier.</param>
        public int? GetOperationMode(int nId)
        {
            if (this.operationModes != null)
            {
                int mode = 0;
                if (this.operationModes.TryGetValue(nId, out mode))
                {
                    return mode;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets or sets modified the process data mode based on drive operation mode.
        /// </summary>
        /// <value>
        /// The modified the process data mode based on drive operation mode.
        /// </value>
        public ModifyProcessDataModedOnOperationmodeChanged SelectedModifyOptPDOsMode { get; set; }

        /// <summary>
        /// Inits the blocks.
        /// </summary>
        /// <param name="numOfBlocks">The number of blocks.</param>
        internal void InitBlocks(int numOfBlocks)
        {
            for (int i = 0; i < numOfBlocks; i++)
            {
                this.blockField.Add(new DMInverterChannelTypeBlock(i));
            }
            this.blockConfigField = new InverterChannelTypeBlockConfig { DefaultBlockId = 0 };
        }
        public InverterChannelTypeBlockConfig BlockConfig
        {
            get
            {
                return this.blockConfigField;
            }
            set
            {
                this.blockConfigField = value;
            }
        }

        /// <summary>
        /// Gets or sets the current block identifier.
        /// </summary>
        /// <value>
        /// The current block identifier.
        /// </value>
        [System.Xml.Serialization.XmlIgnore()]
        public int CurrentBlockId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Block")]
        public System.Collections.Generic.List<DMInverterChannelTypeBlock> Block
        {
            get
            {
                return this.blockField;
            }
            set
            {
                this.blockField = value;
            }
        }
        public HardwareEnableType HardwareEnable
        {
            get
            {
                return this.hardwareEnableField;
            }
            set
            {
                this.hardwareEnableField = value;
            }
        }

        public DiagnosticOutputType DiagnosticOutput { get; set; }

        public RTOType RTO
        {
            get
            {
                return this.rTOField;
            }
            set
            {
                this.rTOField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PositionLimitSwitch")]
        public System.Collections.Generic.List<PositionLimitSwitchType> PositionLimitSwitch
        {
            get
            {
                return this.positionLimitSwitchField;
            }
            set
            {
                this.positionLimitSwitchField = value;
            }
        }

        public List<ELJP70xx_HardwareEnableType> ELJP70xxHardwareEnable { get; set; }


        [System.Xml.Serialization.XmlElementAttribute("ProbeUnit")]
        public System.Collections.Generic.List<ProbeUnitType> ProbeUnit
        {
            get
            {
                return this.probeUnitField;
            }
            set
            {
                this.probeUnitField = value;
            }
        }

        public DriveModuloType Modulo { get; set; }

        /// <summary>
        /// Gets or sets the position offsets.
        /// </summary>
        /// <value>
        /// The position offsets.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute("PositionOffset")]
        public List<PositionOffsetType> PositionOffsets { get; set; }

        public object Safety
        {
            get
            {
                return this.safetyField;
            }
            set
            {
                this.safetyField = value;
            }
        }

        public SafetySettings SafetySettings
        {
            get
            {
                return this.safetySettings;
            }
            set
            {
                this.safetySettings = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Connector")]
        public ConnectorType[] Connector
        {
            get
            {
                return this.connectorField;
            }
            set
            {
                this.connectorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DigitalIO")]
        public DigitalIoType[] DigitalIO
        {
            get
            {
                return this.digitalIOField;
            }
            set
            {
                this.digitalIOField = value;
            }
        }

        public object Display
        {
            get
            {
                return this.displayField;
            }
            set
            {
                this.displayField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ChnId
        {
            get
            {
                return this.chnIdField;
            }
            set
            {
                this.chnIdField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool ChnIdSpecified
        {
            get
            {
                return this.chnIdFieldSpecified;
            }
            set
            {
                this.chnIdFieldSpecified = value;
            }
        }

        public TcDMDriveWatchLog WatchLog
        {
            get
            {
                return this.watchLog;
            }
            set
            {
                this.watchLog = value;
            }
        }

        /// <summary>
        /// Get all availability digital In/out functions
        /// </summary>
        /// <returns>All availability digital In/out functions.</returns>
        public List<IDigtalIOFunction> GetAllDigitalIOFunctions()
        {
            List<IDigtalIOFunction> allFuntions = new List<IDigtalIOFunction>();
            if (this.PositionLimitSwitch != null)
            {
                allFuntions.AddRange(this.PositionLimitSwitch);
            }

            if (this.ProbeUnit != null)
            {
                allFuntions.AddRange(this.ProbeUnit);
            }

            if (this.HardwareEnable != null)
            {
                allFuntions.Add(this.HardwareEnable);
            }

            if (this.RTO != null)
            {
                allFuntions.Add(this.RTO);
            }

            if (this.DiagnosticOutput != null)
            {
                allFuntions.Add(this.DiagnosticOutput);
            }

            return allFuntions;
        }

        /// <summary>
        /// Writers the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="isSaveInSM">if set to <c>true</c> [is save in sm].</param>
        internal void WriteXml(XmlWriter writer, bool isSaveInSM)
        {
            writer.WriteStartElement("Channel");
            writer.WriteAttributeString("ChnId", XmlConvert.ToString(ChnId));
            if (this.IsChnDisabled)
            {
                writer.WriteAttributeString("IsChnDisabled", XmlConvert.ToString(this.IsChnDisabled));
            }

            if (this.TcLink != null)
            {
                this.TcLink.WriteXml(writer, isSaveInSM);
            }

            if (this.operationModes != null && this.operationModes.Count > 0)
            {
                writer.WriteStartElement("OperationModes");
                foreach (var mo in this.operationModes)
                {
                    writer.WriteStartElement("MO");
                    writer.WriteAttributeString("ID", XmlConvert.ToString(mo.Key));
                    writer.WriteValue(mo.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteElementString("SelectedModifyOptPDOsMode", ((int)this.SelectedModifyOptPDOsMode).ToString());
            if ((object)this.Modulo != null)
            {
                ((Privalix.TcDriveCommon.Systems.ParameterCollection)this.Modulo).WriteXml(writer);
            }

            if (this.PositionOffsets != null && this.PositionOffsets.Count() > 0)
            {
                foreach (var po in this.PositionOffsets)
                {
                    ((Privalix.TcDriveCommon.Systems.ParameterCollection)po).WriteXml(writer);
                }
            }
            if (this.Block != null && this.Block.Count > 0)
            {
                foreach (DMInverterChannelTypeBlock blockItem in this.Block)
                {
                    blockItem.WriteXml(writer);
                }
            }

            if (this.watchLog != null && this.watchLog.WathLogItems != null && this.watchLog.WathLogItems.Count > 0)
            {
                this.watchLog.WriteXml(writer);
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="xeleThis">The xele this.</param>
        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute attChnId = xeleThis.Attribute("ChnId");
                if (attChnId != null)
                {
                    this.ChnId = XmlConvert.ToInt32(attChnId.Value);
                }
                XAttribute attIsChnDisabled = xeleThis.Attribute("IsChnDisabled");
                if (attIsChnDisabled != null)
                {
                    this.IsChnDisabled = XmlConvert.ToBoolean(attIsChnDisabled.Value);
                }

                XElement xeleTcLink = xeleThis.Element("TcLink");
                if (xeleTcLink != null)
                {
                    this.TcLink = new TcLinkType();
                    this.TcLink.ReadXml(xeleTcLink);
                }

                var xeleOpeartionModes = xeleThis.Element("OperationModes");
                if (xeleOpeartionModes != null)
                {
                    var xeleMo = xeleOpeartionModes.Elements("MO");
                    if (xeleMo != null && xeleMo.Count() > 0)
                    {
                        foreach (var xeleItem in xeleMo)
                        {
                            int mode = XmlConvert.ToInt32(xeleItem.Value);
                            int? id = null;
                            XAttribute attID = xeleItem.Attribute("ID");
                            if (attID != null)
                            {
                                id = XmlConvert.ToInt32(attID.Value);
                            }
                            if (id.HasValue)
                            {
                                this.SetOpeartionMode(id.Value, mode);
                            }
                        }
                    }

                }

                var xeleSelectedModifyOptPDOsMode = xeleThis.Element("SelectedModifyOptPDOsMode");
                if (xeleSelectedModifyOptPDOsMode != null)
                {
                    this.SelectedModifyOptPDOsMode = (ModifyProcessDataModedOnOperationmodeChanged)Enum.Parse(typeof(ModifyProcessDataModedOnOperationmodeChanged), xeleSelectedModifyOptPDOsMode.Value, true);
                }
                var xeleModulo = xeleThis.Element("Modulo");
                if (xeleModulo != null)
                {
                    this.Modulo = new DriveModuloType();
                    this.Modulo.ReadXml(xeleModulo);
                }

                var xelePositionOffsetes = xeleThis.Elements("PositionOffset");
                if (xelePositionOffsetes != null)
                {
                    this.PositionOffsets = new List<PositionOffsetType>();

                    foreach (var plOffset in xelePositionOffsetes)
                    {
                        PositionOffsetType positonOffsets = new PositionOffsetType();
                        positonOffsets.ReadXml(plOffset);
                        this.PositionOffsets.Add(positonOffsets);
                    }
                }
                var xeleBlocks = xeleThis.Elements("Block");
                if (xeleBlocks != null)
                {
                    var cId = 0;
                    foreach (var xeleBlock in xeleBlocks)
                    {
                        DMInverterChannelTypeBlock blk = new DMInverterChannelTypeBlock(cId);
                        blk.Parent = this;
                        blk.ReadXml(xeleBlock);
                        this.Block.Add(blk);
                        cId++;
                    }
                }

                var xeleWatchLog = xeleThis.Element("WatchLog");
                if (xeleWatchLog != null)
                {
                    this.watchLog = new TcDMDriveWatchLog(null);
                    this.watchLog.ReadXml(xeleWatchLog);
                }

            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public IDriveTree Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// copy to another inverter channel instance.
        /// </summary>
        /// <param name="target">The target.</param>
        internal void CopyTo(DMInverterChannelType target)
        {
            if (target != null)
            {
                target.ChnId = this.ChnId;
                target.IsChnDisabled = this.IsChnDisabled;
                if ((object)this.Modulo != null)
                {
                    target.Modulo = this.Modulo.Clone();
                }
                if (this.operationModes != null && this.operationModes.Count > 0)
                {
                    foreach (var item in this.operationModes)
                    {
                        target.SetOpeartionMode(item.Key, item.Value);
                    }
                }

                if (this.Block != null)
                {
                    if (target.Block == null)
                    {
                        target.Block = new List<DMInverterChannelTypeBlock>();
                    }
                    foreach (var block in this.Block)
                    {
                        var targetSource = target.Block.Find(b => b.Id == block.Id);
                        if (targetSource == null)
                            target.Block.Add(targetSource = new DMInverterChannelTypeBlock(block.Id));
                        block.CopyTo(targetSource);
                    }
                }
                else
                {
                    target.Block = null;
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class InverterChannelTypeBlockConfig
    {
        private int defaultBlockIdField;
        public int DefaultBlockId
        {
            get
            {
                return this.defaultBlockIdField;
            }
            set
            {
                this.defaultBlockIdField = value;
            }
        }
    }

    public class DMParmeterDef
    {
        public DMParmeterDef()
        {
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        private CalreTra.TcDriveBase.ParameterTypeData Data { get; set; }

        /// <summary>
        /// Gets the data table.
        /// </summary>
        /// <value>
        /// The data table.
        /// </value>
        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public List<CalreTra.TcDriveBase.ParameterTypeDataTable> DataTable { get; private set; }
    }
}
