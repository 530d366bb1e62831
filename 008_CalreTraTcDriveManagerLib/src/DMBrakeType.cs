using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using CalreTra.TcDriveBase.Models;
using System.Diagnostics;

namespace CalreTra.TcDriveManagerLib
{
    [DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BrakeResistorType
    {
        private Privalix.TcDriveCommon.Unit.MDDouble resistanceField;

        private Privalix.TcDriveCommon.Unit.MDDouble maxContinousPowerField;

        private Privalix.TcDriveCommon.Unit.MDDouble peekPowerField;

        private Privalix.TcDriveCommon.Unit.MDDouble pxtField;

        
        public Privalix.TcDriveCommon.Unit.MDDouble Resistance
        {
            get
            {
                return resistanceField;
            }
            set
            {
                this.resistanceField = value;
            }
        }

        public Privalix.TcDriveCommon.Unit.MDDouble MaxContinousPower
        {
            get
            {
                return this.maxContinousPowerField;
            }
            set
            {
                this.maxContinousPowerField = value;
            }
        }

        public Privalix.TcDriveCommon.Unit.MDDouble PeekPower
        {
            get
            {
                return this.peekPowerField;
            }
            set
            {
                this.peekPowerField = value;
            }
        }

        public Privalix.TcDriveCommon.Unit.MDDouble Pxt
        {
            get
            {
                return this.pxtField;
            }
            set
            {
                this.pxtField = value;
            }
        }
    }

    /// <summary>
    /// Gets hold of the available Regen 
    /// </summary>
    /// 
    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegenType : IDriveTree
    {
        public RegenType(IDriveTree parent)
        {
            this.parent = parent;
            TcDMDrive TwinCATDrive = IDriveTreeHelper.GetRootDMDrive(this);

            // Copy data from db to regenType
            if (TwinCATDrive.DataBaseType != null)
            {
                DriveModuleModel dbDriveModuleModel = TwinCATDrive.DataBaseModel;

                if (dbDriveModuleModel != null)
                {
                    if (dbDriveModuleModel.InfeedModule != null)
                    {
                        this.regenTypePowerSupplyMains = new RegenTypePowerSupplyMains();
                        this.regenTypePowerSupplyMains.DatabaseModel = dbDriveModuleModel.RegeneratorModule;
                    }
                }
            }            
            
            RegenEnergyManagement = new RegenEnergyManagementType();
            
        }
        #region Fields
        private IDriveTree parent;
        private RegenTypePowerSupplyMains regenTypePowerSupplyMains;
        #endregion

        #region Properties        
        public IDriveTree Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public RegenTypePowerSupplyMains RegenTypePowerSupplyMains
        {
            get { return regenTypePowerSupplyMains;}
            set { regenTypePowerSupplyMains = value; }
        }

        public ConnectedRegenType ConnectedRegen { get; set; }
        #endregion

        #region Public functions   

        [System.Xml.Serialization.XmlIgnore]
        public RegenEnergyManagementType RegenEnergyManagement { get; set; }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Regenerator");
            if (regenTypePowerSupplyMains != null)
            {
                writer.WriteStartElement("RegenTypePowerSupplyMains");
                regenTypePowerSupplyMains.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (ConnectedRegen != null)
            {
                writer.WriteStartElement("ConnectedRegen");
                this.ConnectedRegen.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        internal void ReadXml(XElement regenEle)
        {
            XElement regenPowerSupplyXEle = regenEle.Element("RegenTypePowerSupplyMains");

            if (regenPowerSupplyXEle != null)
            {
                this.RegenTypePowerSupplyMains = new RegenTypePowerSupplyMains();
                string regenPowerSupplyEleString = "<Element>" + regenPowerSupplyXEle.ToString() +"</Element>";
                this.RegenTypePowerSupplyMains.ReadXml(System.Xml.XmlReader.Create(new System.IO.StringReader(regenPowerSupplyEleString)));
            }

            XElement connectedRegenXEle = regenEle.Element("ConnectedRegen");

            if (connectedRegenXEle != null)
            {
                this.ConnectedRegen = new ConnectedRegenType();
                this.ConnectedRegen.ReadXml(connectedRegenXEle);
            }
        }

        internal void CopyTo(RegenType regenType)
        {
            if (regenType != null)
            {
                if (this.regenTypePowerSupplyMains != null)
                {
                    regenType.regenTypePowerSupplyMains = new RegenTypePowerSupplyMains();
                    this.regenTypePowerSupplyMains.CopyTo(regenType.regenTypePowerSupplyMains);
                    regenType.regenTypePowerSupplyMains.DatabaseModel = this.regenTypePowerSupplyMains.DatabaseModel;
                }

                if (this.ConnectedRegen != null)
                {
                    regenType.ConnectedRegen = this.ConnectedRegen.Clone();
                }
            }
        }
        #endregion
    }

    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CapacitorType
    {
        private Privalix.TcDriveCommon.Unit.MDDouble capacitanceField; 
       
        public Privalix.TcDriveCommon.Unit.MDDouble Capacitance
        {
            get
            {
                return this.capacitanceField;
            }
            set
            {
                this.capacitanceField = value;
            }
        }
    }
}
