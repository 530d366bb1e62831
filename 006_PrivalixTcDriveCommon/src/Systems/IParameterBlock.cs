using System;
using System.Globalization;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Interfaces;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Parameter block that can also be evaluated and read from or written to XML.
    /// </summary>
    public interface IParameterBlockEvaluatable : IParameterBlock, IXmlSerializable, IEvaluatable
    {

        /// <summary>
        /// Reads the block's state from an XML string.
        /// </summary>
        void ReadFromXml(String xml);
    }

    /// <summary>
    /// Set of parameters addressable both by index and by name, each with its own definition and
    /// unit. Every setter and getter comes in both forms.
    /// </summary>
    public interface IParameterBlock : IHasSettableProjectGuid
    {
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <param name="val">parameter value</param>
        void SetParameter(uint idx, double val);

        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <param name="val">parameter value</param>

        void SetParameter(string propName, double val);

        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <param name="val">parameter value</param>

        void SetIntParameter(uint idx, int val);

        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <param name="val">parameter value</param>

        void SetIntParameter(string propName, int val);
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <param name="val">parameter value</param>

        void SetTextParameter(uint idx, string val,CultureInfo culture=null);

        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <param name="val">parameter value</param>

        void SetTextParameter(string propName, string val,CultureInfo culture=null);
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <param name="val">parameter value</param>

        void SetVectorParameter(uint idx, Vector val);
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <param name="val">parameter value</param>

        void SetVectorParameter(string propName, Vector val);
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <param name="val">parameter value</param>
        void SetObjectParameter(uint idx, Object val);
        /// <summary>
        /// Adding a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <param name="val">parameter value</param>
        void SetObjectParameter(string propName, Object val);

        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <returns>Parameter with the provided index</returns>
        double GetParameter(uint idx);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <returns>Parameter with the provided name</returns>
        double GetParameter(string propName);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <returns>Parameter with the provided index</returns>
        int GetIntParameter(uint idx);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <returns>Parameter with the provided name</returns>
        int GetIntParameter(string propName);

        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <returns>Parameter with the provided index</returns>
        Vector GetVectorParameter(uint idx);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <returns>Parameter with the provided name</returns>
        Vector GetVectorParameter(string propName);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <returns>Parameter with the provided index</returns>
        string GetTextParameter(uint idx, CultureInfo culture=null);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <returns>Parameter with the provided name</returns>
        string GetTextParameter(string propName,CultureInfo culture=null);

        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="idx">Parameter index</param>
        /// <returns>Parameter with the provided index</returns>
        Object GetObjectParameter(uint idx);
        /// <summary>
        /// Getting a parameter value. 
        /// </summary>
        /// <param name="propName">Parameter name</param>
        /// <returns>Parameter with the provided name</returns>
        Object GetObjectParameter(string propName);


        /// <summary>
        /// Provides the number of parameters in the parameter block
        /// </summary>
        int NrOfParameters { get; }

        /// <summary>
        /// Display name of the block.
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Checks whether a value with the provided propertyName/parameterName exists in the current parameter block.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        bool HasParameter(String propertyName);

        /// <summary>
        /// Copies the settings of rhs into the current parameter block
        /// </summary>
        /// <param name="rhs">Parameter block whose values should be copied to the current one</param>
        void CopyConfiguration(IParameterBlock rhs);


        /// <summary>
        /// Gets the definition of the parameter. This contains properties like name, default value, scaling ....
        /// </summary>
        /// <param name="idx">Index of the parameter</param>
        /// <returns> Definition of the provided parameter index </returns>
        ParameterDefinition GetParameterDefinition(uint idx);

        /// <summary>
        /// Gets the definition of the parameter. This contains properties like name, default value, scaling ....
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <returns> Definition of the provided parameter index </returns>
        ParameterDefinition GetParameterDefinition(string propertyName);

        /// <summary>
        /// Assigns a scaling to a specific parameter.
        /// </summary>
        /// <param name="idx">Index of the parameter</param>
        /// <param name="unit">Scaling</param>
        void SetUnit(uint idx, string unit);

        /// <summary>
        /// Assigns a scaling to a specific parameter.
        /// </summary>
        /// <param name="propName">Name of the property</param>
        /// <param name="unit">Scaling</param>
        void SetUnit(string propName, string unit);

        /// <summary>
        /// Provides the scaling of a specific parameter.
        /// </summary>
        /// <param name="idx">Index of the parameter</param>
        /// <returns>Scaling of the provided parameter</returns>
        String GetUnit(uint idx);

        /// <summary>
        /// Provides the scaling of a specific parameter.
        /// </summary>
        /// <param name="propName">Property Name</param>
        /// <returns>Scaling of the provided parameter</returns>
        String GetUnit(string propName);

    }

}
