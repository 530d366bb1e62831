namespace CalreTra.TcDriveManagerLib {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TcDMDrive : TcDMDriveBase {
        
        public System.Action IsDirtyCallback;
        
        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public InfeedType Infeed { get; set; }
        
        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public DMInverterType Inverter { get; set; }

        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public BrakeResistorType InternalBrakeResistor { get; set; }

        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public ExternalBrakeResistorType ExternalBrakeResistor { get; set; }

        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public RegenType Regenerator { get; set; }

        [System.ComponentModel.ReadOnlyAttribute(true)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public CouplingType Coupler { get; set; }

        [System.ComponentModel.BrowsableAttribute(false)]
        [System.Xml.Serialization.XmlIgnore()]
        internal DataMigrationError DM1MigrationError { get; set; }

        /// <summary>
        /// Writes the data of the current TcDMDrive instance to an configuration xml file.
        /// </summary>
        /// <param name="writer">The XmlWriter of the file to be written to</param>
        /// <param name="isSaveInSM">Indicates if the xml should be written for S&M Configuration</param>
        public void WriteXml(System.Xml.XmlWriter writer, bool isSaveInSM) {
            if(!(writer == null)) {
                writer.WriteStartElement("TcDMDrive");
                base.WriteXml(writer, isSaveInSM);
                if(((this.IsPowerSupply && true) && !(this.Infeed == null))) {
                    this.Infeed.WriteXml(writer);
                }
                if((this.IsAxisModule && !(this.Inverter == null))) {
                    this.Inverter.WriteXml(writer, isSaveInSM);
                }
                if((this.IsChopper && !(this.ExternalBrakeResistor == null))) {
                    this.ExternalBrakeResistor.GetXElement("ExternalBrakeResistor").WriteTo(writer);
                }
                if((this.IsRegenerator && !(this.Regenerator == null))) {
                    this.Regenerator.WriteXml(writer);
                }
                if((this.IsCouplingModule && !(this.Coupler == null))) {
                    this.Coupler.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
        }
        
        /// <summary>
        /// Loads the data of the supplied Xml Linq instance into the current TcDMDrive instance.
        /// </summary>
        /// <param name="xeleThis">This parameter specifies the Xml Linq element to be read</param>
        public void ReadXml(System.Xml.Linq.XElement xeleThis) {
            if(!(xeleThis == null)) {
                base.ReadXml(xeleThis);
                System.Xml.Linq.XElement xeleInfeed = xeleThis.Element("Infeed");
                System.Xml.Linq.XElement xeleExternalBrakeResistor = xeleThis.Element("ExternalBrakeResistor");
                if(!(xeleInfeed == null)) {
                    this.Infeed = new InfeedType(this);
                    this.Infeed.ReadXml(xeleInfeed);
                    System.Xml.Linq.XElement xeleExternalBrakeResistorI = xeleInfeed.Element("ExternalBrakeResistor");
                    if(!(xeleExternalBrakeResistorI == null)) {
                        xeleExternalBrakeResistor = xeleExternalBrakeResistorI;
                    }

                }
                System.Xml.Linq.XElement xeleInverter = xeleThis.Element("Inverter");
                if(!(xeleInverter == null)) {
                    this.Inverter = new DMInverterType(this);
                    this.Inverter.ReadXml(xeleInverter);
                }
                if(!(xeleExternalBrakeResistor == null)) {
                    this.ExternalBrakeResistor = new ExternalBrakeResistorType();
                    this.ExternalBrakeResistor.ReadXml(xeleExternalBrakeResistor);
                }
                System.Xml.Linq.XElement xeleRegenerator = xeleThis.Element("Regenerator");
                if(!(xeleRegenerator == null)) {
                    this.Regenerator = new RegenType(this);
                    this.Regenerator.ReadXml(xeleRegenerator);
                }
                System.Xml.Linq.XElement xeleCoupler = xeleThis.Element("Coupler");
                if(!(xeleCoupler == null)) {
                    this.Coupler = new CouplingType(this);
                    this.Coupler.ReadXml(xeleCoupler);
                }
            }
        }
        
        /// <summary>
        /// Public copy method: Copies all data of this TcDMDrive instance to the target instance
        /// </summary>
        /// <param name="target">Target instance to which the data of this TcDMDrive instance will be copied.</param>
        public void CopyTo(TcDMDrive target) {
            if(!(target == null)) {
                base.CopyTo(target);
                if(((this.IsPowerSupply && true) && !(this.Infeed == null))) {
                    if((target.Infeed == null)) {
                        target.Infeed = new InfeedType(target);
                    }
                    this.Infeed.CopyTo(target.Infeed);
                }
                if((this.IsAxisModule && !(this.Inverter == null))) {
                    if((target.Inverter == null)) {
                        target.Inverter = new DMInverterType(target);
                    }
                    this.Inverter.CopyTo(target.Inverter);
                }
                if((this.IsChopper && !(this.ExternalBrakeResistor == null))) {
                    if((target.ExternalBrakeResistor == null)) {
                        target.ExternalBrakeResistor = new ExternalBrakeResistorType();
                    }
                    this.ExternalBrakeResistor.CopyTo(target.ExternalBrakeResistor);
                }
                if((this.IsRegenerator && !(this.Regenerator == null))) {
                    if((target.Regenerator == null)) {
                        target.Regenerator = new RegenType(target);
                    }
                    this.Regenerator.CopyTo(target.Regenerator);
                }
                if((this.IsCouplingModule && !(this.Coupler == null))) {
                    if((target.Coupler == null)) {
                        target.Coupler = new CouplingType(target);
                    }
                    this.Coupler.CopyTo(target.Coupler);
                }
            }
        }
        public void SetDirty() {
            // If the dirty callback is not set, nothing needs to happen
            if (this.IsDirtyCallback != null)
                this.IsDirtyCallback();
        }
    }
}
