using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Here we inheritage all the safety functions from the ParameterBlock class,
    /// and add the the object's properties and name 
    /// </summary>

    public class SafetyFunctionErrorhandlingSS1wSTO : SafetyFunction
    {
        /// <summary>
        /// The parameterless constructor goes through the specialised one so SafetyFunctionType is
        /// always set to SS1wSTO.
        /// </summary>
        public SafetyFunctionErrorhandlingSS1wSTO() : this(parameterDefinition)
        {
            // standard constructor with parameterDefinition
        }

        /// <summary>
        /// One definition per stored parameter; its index is the idx passed to checkParameter and
        /// GetValueInSafetyUnit(uint).
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition =
            {
                new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SS1DelayTime, "SS1 time to STO",  UnitType.TIME, "t_SS1")
            };
        
        /// <summary>
        /// Limits are in the safety project unit (milliseconds), not in seconds as the SS1DelayTime
        /// property holds them.
        /// </summary>
        public ushort SS1DelayTimeMin = 100;
        public ushort SS1DelayTimeMax = 30000;
        /// <summary>
        /// Stays empty until a safety project ID is assigned; while empty, every lookup by ID
        /// throws.
        /// </summary>
        public string SS1DelayTimeID = String.Empty;
  
        /// <summary>
        /// The paradef argument is ignored; the static parameterDefinition is always passed to the
        /// base.
        /// </summary>
        public SafetyFunctionErrorhandlingSS1wSTO(ParameterDefinition[] paradef) : base(parameterDefinition)
        {
            // specialized constructor, specify Safety Function type
            this.SafetyFunctionType = SafetyFunctionType.SS1wSTO;
        }

        public Double SS1DelayTime
        {
            get { return Convert.ToDouble( GetObjectParameter(DriveManagerParaNames.SafetyFunction_SS1DelayTime), CultureInfo.InvariantCulture); }
            // Rounds toward zero to three decimals (whole milliseconds), so 1.2349 s is stored as
            // 1.234 s.
            set { SetObjectParameter(DriveManagerParaNames.SafetyFunction_SS1DelayTime, Convert.ToDouble((Convert.ToInt32(value * 1000d) / 1000d))); }
        }

        public override SafetyFunction Clone()
        {
            // Only the delay time is copied; Id, FunctionId and ApplicationId keep their defaults
            // in the clone.
            return new SafetyFunctionErrorhandlingSS1wSTO() { SS1DelayTime = this.SS1DelayTime };
        }

        public override bool Equals(object obj)
        {
            return base.Equals(this, parameterDefinition, obj);
        }

        protected override void checkParameter(uint idx)
        {

            // Converts to milliseconds through the ID, so this throws if SS1DelayTimeID was never
            // set.
            var val = this.GetValueInSafetyUnit(idx);


            // With the default limits the allowed range is 0.1 s to 30 s.
            if (val < SS1DelayTimeMin || val > SS1DelayTimeMax)
            {
                throw new ParametrizationRangeException(this, idx, SS1DelayTimeMin, true, SS1DelayTimeMax, true);
            }

            // A 10 ms step is required: 1230 ms passes, 1235 ms is rejected.
            if (val % 10 > 0)
            {
                throw new ParametrizationException(this, idx, "Value must be dividable by 10");
            }
        }

        public long GetValueInSafetyUnit(uint idx)
        {
            string sParaSafetyAppID = string.Empty;


            // Get safety project parameter id
            string sParaDefiNetName = parameterDefinition[idx].propertyName;

            // Any other definition leaves the ID empty, and the string overload then throws.
            if (!string.IsNullOrEmpty(sParaDefiNetName) && sParaDefiNetName.Equals(DriveManagerParaNames.SafetyFunction_SS1DelayTime))
            {
                sParaSafetyAppID = SS1DelayTimeID;
            }


            return GetValueInSafetyUnit(sParaSafetyAppID);
        }

        /// <summary>
        /// Get Safety function parameter value in the native SafetyProject Unit, based on input ParameterSafetyAppID in SafetyProject.
        /// </summary>
        /// <param name="sPropertySafetyID"> SafetyProject ParaID (ParameterSafetyAppID) </param>
        /// <returns></returns>
        public override long GetValueInSafetyUnit(string sPropertySafetyID)
        {
            if (!string.IsNullOrEmpty(sPropertySafetyID) && sPropertySafetyID.Equals(SS1DelayTimeID))
            {
                // Seconds to milliseconds: 1.5 s gives 1500.
                return Convert.ToInt64(SS1DelayTime * 1000d, CultureInfo.InvariantCulture);
            }

            throw new Exception("Unkown ID");
        }

        public virtual void SetValueFromSafetyUnit(string sPropertySafetyID, long nValue)
        {
            if (!string.IsNullOrEmpty(sPropertySafetyID) && sPropertySafetyID.Equals(SS1DelayTimeID))
            {
                // Goes through the property setter, so the value is again cut to whole
                // milliseconds.
                SS1DelayTime = Convert.ToDouble(nValue) / 1000d;
                return;
            }

            throw new Exception("Unkown ID");
        }

    }


    /// <summary>
    /// common basic class for safety functions
    /// Id is a consecutive number and used a referece within the description file
    /// Forexample Id=0 for Safe ... Function Limited Speed Monitoring
    /// FunctionId is the number which is presented in the Ethercat Safety EtherCAT Terminal via Software and is written to EtherCAT Eeprom
    /// </summary>
    public abstract class SafetyFunction : ParameterBlock
    {
        public abstract SafetyFunction Clone();

        public SafetyFunction()
            : this(null)
        {
        }
        
        public SafetyFunction(ParameterDefinition[] paraDefinition)
            : base(paraDefinition)
        {
        }
        
        public SafetyFunctionType SafetyFunctionType { get; set; }
        
        /// <summary>
        /// Used as the index into SafetySettings.SafetyFunctions when SafetyWrapper replaces a
        /// function.
        /// </summary>
        public int Id { get; set; }

        public Int32? FunctionId { get; set; }

        public string ApplicationId { get; set; }

        
        /// <summary>
        /// Element Name for each logic component (e.g. Sercos, EsC, ..) which will be taken as root Element for all Properties in DML.
        /// (e.g <Component Type = "SoE"></Component>)
        /// </summary>
        protected override string BaseTagName
        {
            get { return "Function"; }
        }

        public string Name
        {
            get
            {
                // The 4 in Insert requires more than three characters; with exactly four, the
                // FunctionId is appended at the end.
                string name = SafetyFunctionType.GetDescription();
                if (!string.IsNullOrEmpty(name) && name.Length > 3)
                {
                  if (FunctionId != null)
                    {
                        name = name.Insert(4, FunctionId.Value.ToString() + " ");
                   }
                }
                return name;
            }
        }

        /// <summary>
        /// Gets the value in safety unit expressed by sPropertySafetyID.
        /// This method is not implemented. You have to write code in the method using the parameter sPropertySafetyID.
        /// </summary>
        /// <param name="sPropertySafetyID">Property safety I.</param>
        /// <exception cref="Exception">Not implemented</exception>
        public virtual long GetValueInSafetyUnit(string sPropertySafetyID)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Sets the value from safety unit as expressed by sPropertySafetyID.
        /// This method is not implemented. You have to write code in the method using the parameter sPropertySafetyID.
        /// </summary>
        /// <param name="sPropertySafetyID">Property safety I.</param>
        /// <exception cref="Exception">Not implemented</exception>
        public virtual void SetValueFromSafetyUnit(string sPropertySafetyID)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Writes the safety function XML into the XML writer passed. The tag name is given using BaseTagName.
        /// The function id is written as attribut. 
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(BaseTagName);
            // Id goes out as an attribute and Type as a child element, the same places ReadXml
            // reads them from.
            writer.WriteAttributeString("Id", XmlConvert.ToString(Id));
            writer.WriteElementString("Type", SafetyFunctionType.ToString());
            base.WriteXml(writer);
            // The end element is required because ParameterBlock.ReadXml consumes this start
            // element together with its end tag.
            writer.WriteEndElement();
            // Warning!!!! the end tag is got by ParameterBlock.readXml with the start element (so we also ne an end element)
        }

        /// <summary>
        /// Reads the xml element xeleThis.
        /// </summary>
        /// <param name="xeleThis"></param>
        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                // Read Function Id if this is existing
                XAttribute xattFunId = xeleThis.Attribute("Id");
                if (xattFunId != null)
                {
                    // Throws FormatException on a non-numeric Id; a missing attribute keeps the
                    // current Id.
                    Id = Int32.Parse(xattFunId.Value, CultureInfo.InvariantCulture);
                }

                // Read the current Function Type if this element is existing
                XElement xeleType = xeleThis.Element("Type");
                if (xeleType != null)
                {
                    // Enum.Parse is case-sensitive and throws on an unknown type name.
                    SafetyFunctionType = (SafetyFunctionType)Enum.Parse(typeof(SafetyFunctionType), xeleType.Value);
                }

                // Read/initialize remaining safety function parameters
                base.ReadXml(XmlReader.Create(new StringReader(xeleThis.ToString())));
            }
        }

        protected override void checkParameter(uint idx)
        {
        }

        /// <summary>
        /// Parameters are read from the current instance; obj1 is only used for the null and type
        /// checks.
        /// </summary>
        protected bool Equals(object obj1, ParameterDefinition[] collectionObj1, object obj2)
        {
            // Check if objects are valid
            if (obj1 == null || obj2 == null || !(obj1 is SafetyFunction) || !(obj2 is SafetyFunction))
                return false;
            // Check if objects have the same type (because we use the base type only in this VL betas)
            if (obj1.GetType() != obj2.GetType())
                return false;
            // Compare Id and Function Id
            if ((obj1 as SafetyFunction).Id != (obj2 as SafetyFunction).Id)
                return false;
            // Both null counts as equal, because Nullable comparison is used here.
            if ((obj1 as SafetyFunction).FunctionId != (obj2 as SafetyFunction).FunctionId)
                return false;

            // Compare all parameters
            foreach (ParameterDefinition paraDef in collectionObj1)
            {
                if (paraDef.paramType == ParameterDefinition.ParameterType.INTERGER)
                {
                    if (GetIntParameter(paraDef.propertyName) != (obj2 as SafetyFunction).GetIntParameter(paraDef.propertyName))
                        return false;
                }
                else if (paraDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                {
                    if (!GetParameter(paraDef.propertyName).Equals((obj2 as SafetyFunction).GetParameter(paraDef.propertyName)))
                        return false;
                }
                // test text separately since not clear how to compare locali
                else if (paraDef.paramType == ParameterDefinition.ParameterType.TEXT)
                {
                    var valEx = GetTextParameter(paraDef.propertyName, null);
                    var valOther = (obj2 as SafetyFunction).GetTextParameter(paraDef.propertyName, null);
                    // Text parameters are compared ignoring case.
                    if (String.Compare(valEx, valOther, true) != 0)
                        return false;
                }
            }

            return true;
        }

        public static SafetyFunction NewSafetyFunction(SafetyFunctionType functionType)
        {
            switch (functionType)
            {
                case SafetyFunctionType.SS1wSTO:
                    return new SafetyFunctionErrorhandlingSS1wSTO();

                case SafetyFunctionType.SS2wSOS:
                    return new SafetyFunctionSS2wSOS();

                case SafetyFunctionType.SLS:
                    return new SafetyFunctionSLS();

                case SafetyFunctionType.SSM:
                    return new SafetyFunctionSSM();

                case SafetyFunctionType.SSR:
                    return new SafetyFunctionSSR();

                case SafetyFunctionType.SLP:
                    return new SafetyFunctionSLP();

                default:
                    // Any unlisted type gives null, so callers must check the result.
                    return null;
            }
        }

    }
}
