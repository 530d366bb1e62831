using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Globalization;

using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

using System.Xml.Schema;

namespace CalreTra.TcDriveManagerLib
{
    ///<summary>
    /// <para>The class motor description includes the configured parameters to be placed on the drive.</para> 
    /// </summary>
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DMMotorType : DMCalContainer
    {
        #region internal fields

        private SynchronAcMotorModel synAcMotorModel = null;
        private AsynchronousMotorType asynchronAcMotorModel = null;
        private BLDCMotorModel bldcMotorModel = null;
        private RotaryStepperMotorModel rotStepperMotorModel = null;
        private List<DSParameterType> databaseParameters = new List<DSParameterType>();
        #endregion

        /// <summary>
        /// Default constructor to create an instance of class DMMotorType.
        /// </summary>
        public DMMotorType() { }
        public DMDataSource DataSource { get; set; }

        public DSMotorType DatabaseType { get; set; }


        /// <summary>
        ///<para> The motor parameters from the TcMotorDatabase.</para>
        /// </summary>
        [XmlElement("Parameter")]
        public List<DSParameterType> DatabaseParameters
        {
            get
            {
                return databaseParameters;
            }
            set
            {
                if (databaseParameters != value)
                {
                    databaseParameters = value; 
                    synAcMotorModel = null; 
                    bldcMotorModel = null; 
                    asynchronAcMotorModel = null;
                    rotStepperMotorModel = null;
                } 
            }
        }

        [XmlIgnore()]
        public SynchronAcMotorModel SynchronAcMotorDatabase
        {
            get
            {
                if (synAcMotorModel == null && databaseParameters != null && databaseParameters.Count > 0)
                {
                    try
                    {
                        synAcMotorModel = SynchronAcMotorModel.CreateSynchronAcMotorModelFromParameters( databaseParameters.ToArray(), false);
                    }
                    catch (Exception)
                    {
                    }
                }
                return synAcMotorModel;
            }
        }

        /// <summary>
        /// <para>This is part of the DriveManager setting and is used by some drives to adapt the motor phase resistance and inductance based on the cable length.
        /// This property is optional but if it is provided then all related properties also should be specified. Refer to TwinCAT HW infosys for more info.</para>
        /// </summary>
        public Double? MotorCableLength { get; set; }

        /// <summary>
        /// <para>
        /// In some cases this is provided by Motion database when we select a motor. It could also be read from the drive managaer file to see the current configured parameter set id.
        /// For DriveManager file we only use this at runtime and it is not stored in the driver manager file.
        /// </para>
        /// </summary>
        [XmlIgnore]
        public int CurrentConfigParasetId { get; set; }

        [XmlIgnore]
        public SynchronDaldaRelMode SynchronICtrlMode { get; set; }

        [XmlIgnore]
        public AsynchronDaldaRelMode AsynchronICtrlMode { get; set; }

        [XmlIgnore()]
        public AsynchronousMotorType AsynchronAcMotorDatabase
        {
            get
            {
                if (asynchronAcMotorModel == null && databaseParameters != null && databaseParameters.Count > 0)
                {
                    try
                    {
                        asynchronAcMotorModel = AsynchronousMotorType.CreateAsynchronousAcMotorModelFromParameters(databaseParameters.ToArray());
                    }
                    catch (Exception)
                    {
                    }
                }
                return asynchronAcMotorModel;
            }
        }


        [XmlIgnore()]
        public BLDCMotorModel BLDCMotorDatabase
        {
            get
            {
                if (bldcMotorModel == null && databaseParameters != null && databaseParameters.Count > 0)
                {
                    try
                    {
                        bldcMotorModel = BLDCMotorModel.CreateBLDCMotorModelFromParameters(databaseParameters.ToArray());
                    }
                    catch (Exception)
                    {
                    }
                }
                return bldcMotorModel;
            }
        }

        [XmlIgnore()]
        public StepperControlType StepperControlMode { get; set; }

        [XmlIgnore()]
        public RotaryStepperMotorModel RotaryStepperMotorDatabase
        {
            get
            {
                if (rotStepperMotorModel == null && databaseParameters != null && databaseParameters.Count > 0)
                {
                    try
                    {
                        rotStepperMotorModel = RotaryStepperMotorModel.CreateRotaryStepperMotorModelFromParameters(databaseParameters.ToArray());

                    }
                    catch (Exception)
                    {

                    }
                }
                return rotStepperMotorModel;
            }
        }

        /// <summary>
        /// <para>/// The property is only used to control whenever the selected motor type can be edited, or is manual input.</para> 
        /// </summary>
        public bool IsManualMFiInput { get; set; }

        /// <summary>
        /// <para>/// The property is only used to control whenever the selected motor type can be edited, or is manual input.</para> 
        /// </summary>
        public bool IsManualInput { get; set; }

        /// <summary>
        /// When this is true the manual input motors will always have simulation feedback as default. This also applies for Privalix known customer motors if matched by predicate. (Normal logic for Privalix motors is to 
        /// apply simulation before going online. If they dont match any of the known customer motors this is also set to true so tath they also will have simulation feedback as default).
        /// </summary>
        public bool HasSimulationFeedbackAsDefault { get; set; }
        
        /// <summary>
        /// <para>There might be several motors of the same type, this attribute is used to identfy a specific unit.</para> 
        /// </summary>
        public String SerialNo { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Motor");

            writer.WriteAttributeString("IsManualInput", XmlConvert.ToString(IsManualInput));
            writer.WriteAttributeString("IsManualMFiInput", XmlConvert.ToString(IsManualMFiInput));
            if (HasSimulationFeedbackAsDefault)
                writer.WriteAttributeString("HasSimulationFeedbackAsDefault", XmlConvert.ToString(HasSimulationFeedbackAsDefault));
            if (DataSource != DMDataSource.Unknown) //Only add the DataSource attribute if it is diffetrent from UI as default
                writer.WriteAttributeString("DataSource", ((int)this.DataSource).ToString());

            if (!String.IsNullOrEmpty(SerialNo))
                writer.WriteAttributeString("SerialNo", SerialNo);

            if (this.MotorCableLength.HasValue)
                writer.WriteElementString("MotorCableLength", this.MotorCableLength.Value.ToString(CultureInfo.InvariantCulture));

            if (this.DatabaseType != null)
            {
                DatabaseType.IsAc = (DatabaseType.ConstructType == ConstrTypeType.AsyncRot || DatabaseType.ConstructType == ConstrTypeType.SyncRot
                        || DatabaseType.ConstructType == ConstrTypeType.StepperRot || DatabaseType.ConstructType == ConstrTypeType.StepperRot);
                BaseTypeSerializer.GetXElement(this.DatabaseType, "DatabaseType").WriteTo(writer);
            }
            if (this.DatabaseParameters != null && this.DatabaseParameters.Count > 0)
            {
                writer.WriteStartElement("DatabaseParameters");
                foreach (var item in this.DatabaseParameters)
                    BaseTypeSerializer.GetXElement(item, "Parameter").WriteTo(writer);
                writer.WriteEndElement();
            }
            if (Calc != null)
            {
                Calc.GetXElement("Calc").WriteTo(writer);
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute attrIsManualInput = xeleThis.Attribute("IsManualInput");
                if (attrIsManualInput != null)
                    this.IsManualInput = XmlConvert.ToBoolean(attrIsManualInput.Value);

                XAttribute attrIsManualMFiInput = xeleThis.Attribute("IsManualMFiInput");
                if (attrIsManualMFiInput != null)
                    this.IsManualMFiInput = XmlConvert.ToBoolean(attrIsManualMFiInput.Value);

               XAttribute attrHasSimulationFeedbackAsDefault = xeleThis.Attribute("HasSimulationFeedbackAsDefault");
               if (attrHasSimulationFeedbackAsDefault != null)
                   this.HasSimulationFeedbackAsDefault = XmlConvert.ToBoolean(attrHasSimulationFeedbackAsDefault.Value);

                XAttribute attrSerialNo = xeleThis.Attribute("SerialNo");
                if (attrSerialNo != null)
                    this.SerialNo = attrSerialNo.Value;

                XAttribute attrDataSource = xeleThis.Attribute("DataSource");
                if (attrDataSource != null)
                    this.DataSource = (DMDataSource)Enum.Parse(typeof(DMDataSource), attrDataSource.Value);

                XElement xeleMotorCableLength = xeleThis.Element("MotorCableLength");
                if (xeleMotorCableLength != null)
                    this.MotorCableLength = Double.Parse(xeleMotorCableLength.Value, CultureInfo.InvariantCulture);

                XElement xeleMotorType = xeleThis.Element("DatabaseType");
                if (xeleMotorType != null)
                {
                    this.DatabaseType = new DSMotorType();
                    BaseTypeSerializer.ReadXml(this.DatabaseType, xeleMotorType);
                }

                this.DatabaseParameters = new List<DSParameterType>();
                XElement xeleDatabaseParameters = xeleThis.Element("DatabaseParameters");
                if (xeleDatabaseParameters != null)
                {
                    var items = xeleDatabaseParameters.Elements("Parameter");
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            DSParameterType param = new DSParameterType();
                            if (BaseTypeSerializer.ReadXml(param, item))
                            {
                                this.DatabaseParameters.Add(param);
                            }
                        }
                    }

                    if (this.DatabaseType != null && this.DatabaseType.ConstructType == ConstrTypeType.StepperRot)
                    {
                        DSParameterType dSParameterType = this.DatabaseParameters.FirstOrDefault(d => d.Name == DataNameType.Ctrlmode);
                        if (dSParameterType != null && dSParameterType.Data != null)
                        {
                            dSParameterType.Data.Value = ((int)StepperControlType.Standard).ToString();
                        }
                        else
                        {
                            var parameter = new DSParameterType() { Name = DataNameType.Ctrlmode, Data = new ParameterTypeData { type = DataTypeType.int32, Value = ((int)StepperControlType.Standard).ToString() } };
                            this.DatabaseParameters.Add(parameter);
                        }
                    }
                    
                }


                var xeleCalc = xeleThis.Element("Calc");
                if (xeleCalc != null)
                {
                    this.Calc = new DMCalc();
                    this.Calc.ReadXml(xeleCalc);
                }
            }
        }


        /// <summary>
        /// Copies this instance to the target instance
        /// </summary>
        /// <param name="target"></param>
        public void CopyTo(DMMotorType target)
        {
            if (target == null)
                return;


            target.IsManualInput = this.IsManualInput;
            target.IsManualMFiInput = this.IsManualMFiInput;

            target.HasSimulationFeedbackAsDefault = this.HasSimulationFeedbackAsDefault;
            target.MotorCableLength = this.MotorCableLength;
            target.SerialNo = this.SerialNo;
            target.DataSource = this.DataSource;

            //NOTE: The data models should be copied to avoid the copied motor object is affected by the changes of the data model
            target.Calc = (this.Calc != null) ? this.Calc.Clone() : null;

            target.CurrentConfigParasetId = this.CurrentConfigParasetId;

            target.DatabaseParameters = new List<DSParameterType>();
            if (this.DatabaseParameters != null)
            {
                foreach (var parameter in this.DatabaseParameters)
                    target.DatabaseParameters.Add(BaseTypeSerializer.Clone(parameter));
            }

            target.DatabaseType = (this.DatabaseType != null) ? BaseTypeSerializer.Clone(this.DatabaseType) : null;
        }


        /// <summary>
        /// Clones this instance
        /// </summary>
        /// <returns></returns>
        public DMMotorType Clone()
        {
            var target = new DMMotorType();
            this.CopyTo(target);
            return target;
        }


        /// <summary>
        /// Compares if to object is identically
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>True, if object is equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var motorType = obj as DMMotorType;
            if (motorType == null)
            {
                return false;
            }


            if (this.IsManualInput != motorType.IsManualInput)
                return false;


            if (this.HasSimulationFeedbackAsDefault != motorType.HasSimulationFeedbackAsDefault)
                return false;

            if (this.SerialNo != motorType.SerialNo)
                return false;


            if (this.DataSource != motorType.DataSource)
                return false;



            if (this.CurrentConfigParasetId != motorType.CurrentConfigParasetId)
                return false;


            if ((this.DatabaseParameters == null) && (motorType.DatabaseParameters != null) ||
                (this.DatabaseParameters != null) && (motorType.DatabaseParameters == null))
            {
                return false;
            }
            else if (this.DatabaseParameters != null)
            {
                if (this.DatabaseParameters.Count != motorType.DatabaseParameters.Count)
                    return false;
            }


            if ((this.Calc == null) && (motorType.Calc != null) ||
                (this.Calc != null) && (motorType.Calc == null))
            {
                return false;
            }


            if ((this.DatabaseType == null) && (motorType.DatabaseType != null) ||
                (this.DatabaseType != null) && (motorType.DatabaseType == null))
            {
                return false;
            }
            else if (this.DatabaseType != null)
            {
                if (this.DatabaseType.OrderCode != motorType.DatabaseType.OrderCode)
                    return false;

                if (this.DatabaseType.ElectricMotorType != motorType.DatabaseType.ElectricMotorType)
                    return false;

                if (this.DatabaseType.ConstructType != motorType.DatabaseType.ConstructType)
                    return false;
            }


            return true;
        }


        /// <summary>
        /// Provides the hash code for this instance of the type
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return new
            {
                this.IsManualInput,
                this.HasSimulationFeedbackAsDefault,
                this.SerialNo,
                DataSource = this.DataSource,
            }.GetHashCode();
        }
    
    }




    public class DMBrakeType
    {
        /// <summary>
        /// Default constructor to create an instance of class DMBrakeType.
        /// </summary>
        public DMBrakeType() { this.DatabaseParameters = new List<DSParameterType>(); }

        public DSBrakeType DatabaseType { get; set; }

        public List<DSParameterType> DatabaseParameters { get; set; }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Brake");
            if (this.DatabaseType != null)
            {
                BaseTypeSerializer.GetXElement(this.DatabaseType, "DatabaseType").WriteTo(writer);
            }

            writer.WriteStartElement("DatabaseParameters");
            foreach (var item in this.DatabaseParameters)
                BaseTypeSerializer.GetXElement(item, "Parameter").WriteTo(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xeleMotorType = xeleThis.Element("DatabaseType");
                if (xeleMotorType != null)
                {
                    this.DatabaseType = new DSBrakeType();
                    BaseTypeSerializer.ReadXml(this.DatabaseType, xeleMotorType);
                }

                this.DatabaseParameters.Clear();
                XElement xeleDatabaseParameters = xeleThis.Element("DatabaseParameters");
                if (xeleDatabaseParameters != null)
                {
                    var items = xeleDatabaseParameters.Elements("Parameter");
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            DSParameterType param = new DSParameterType();
                            BaseTypeSerializer.ReadXml(param, item);
                            this.DatabaseParameters.Add(param);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Clones this instance
        /// </summary>
        /// <returns></returns>
        public DMBrakeType Clone()
        {
            var target = new DMBrakeType
            {
                DatabaseType = this.DatabaseType,
                DatabaseParameters = (this.DatabaseParameters != null) ? this.DatabaseParameters.Select(p => BaseTypeSerializer.Clone(p)).ToList() : null,
            };
            return target;
        }


        /// <summary>
        /// Compares if to object is identically
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>True, if object is equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var brakeType = obj as DMBrakeType;
            if (brakeType == null)
            {
                return false;
            }


            if ((this.DatabaseType == null) && (brakeType.DatabaseType != null) ||
                (this.DatabaseType != null) && (brakeType.DatabaseType == null))
            {
                return false;
            }


            if ((this.DatabaseParameters == null) && (brakeType.DatabaseParameters != null) ||
                (this.DatabaseParameters != null) && (brakeType.DatabaseParameters == null))
            {
                return false;
            }
            else if (this.DatabaseParameters != null)
            {
                if (this.DatabaseParameters.Count != brakeType.DatabaseParameters.Count)
                    return false;
            }


            if (this.DatabaseType != null &&
                ((this.DatabaseType.BrakeType != brakeType.DatabaseType.BrakeType) ||
                (this.DatabaseType.MountedMotorOrderCode != brakeType.DatabaseType.MountedMotorOrderCode) ||
                (this.DatabaseType.OrderCode != brakeType.DatabaseType.OrderCode)))
            {
                return false;
            }

            
            return true;
        }


        /// <summary>
        /// Provides the hash code for this instance of the type
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return new
            {
                this.DatabaseType,
                this.DatabaseParameters,
            }.GetHashCode();
        }
    }
}
