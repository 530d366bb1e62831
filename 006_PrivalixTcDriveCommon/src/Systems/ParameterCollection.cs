using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.FcnParse;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Interfaces;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Basic class for management of several configuration parameters.
    /// </summary>
    public class ParameterCollection : IParameterBlock, IHasSettableProjectGuid, IXmlSerializable
    {
        /// <summary>
        /// Callback delegate for parameter value check.
        /// </summary>
        /// <param name="idx">Index of changed configuration parameter.</param>
        public delegate void ParameterCheck(uint idx);

        /// <summary>
        /// Class for reading data out of xml file.
        /// </summary>
        public class ReadParamData
        {
            /// <summary>
            /// Name.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Unit.
            /// </summary>
            public string Unit { get; set; }
            /// <summary>
            /// Corresponding parameter value.
            /// </summary>
            public string ParameterXml { get; set; }
        }

        private List<Parameter> parameter;
        /// <summary>
        /// Callback delegate for checking parameters.
        /// </summary>
        protected ParameterCheck checkParamCbk;

        /// <summary>
        /// Map names to indices.
        /// </summary>
        private Dictionary<string, uint> parameterPropertyDict;

        private Guid projectGUID = Guid.Empty;        

        /// <summary>
        /// Constructor without ParameterDefinitions. Should only used for serialization.
        /// </summary>
        public ParameterCollection()
        {
            parameterPropertyDict = new Dictionary<string, uint>();
            parameter = new List<Parameter>();
        }

        /// <summary>
        /// Constructor with ParameterDefinitions and their text values.
        /// </summary>
        /// <param name="paramDef">Parameter definitions array.</param>
        /// <param name="parameterValues">Values for the parameters.</param>
        public ParameterCollection(ParameterDefinition[] paramDef, string[] parameterValues)
        {
            InitParamDef(paramDef);
            for (uint i = 0; i < parameter.Count; i++)
            {
                // Each value is applied through SetTextParameter, so the check callback runs, but
                // it is still null at this point and so never fires. parameterValues must hold at
                // least one entry per definition, in the same order; a shorter array throws
                // IndexOutOfRangeException.
                SetTextParameter(i, parameterValues[i]);
            }
        }

        /// <summary>
        /// Constructor with ParameterDefinitions and their values in SI.
        /// </summary>
        /// <param name="paramDef">Parameter definitions array.</param>
        /// <param name="parameterValues">SI converted values for the configuration parameters.</param>
        public ParameterCollection(ParameterDefinition[] paramDef, double[] parameterValues = null)
        {
            InitParamDef(paramDef);
            if (parameterValues != null)
            {
                for (uint i = 0; i < parameter.Count; i++)
                {
                    // Values are matched to definitions by position, so parameterValues[i] belongs
                    // to the i-th definition. A shorter array throws IndexOutOfRangeException.
                    SetParameter(i, parameterValues[i]);
                }
            }
        }

        /// <summary>
        /// Replaces the list and the name map together, so an index in the map always points at the
        /// matching entry of the list. A null array leaves the collection empty.
        /// </summary>
        private void InitParamDef(ParameterDefinition[] paramDef)
        {
            parameterPropertyDict = new Dictionary<string, uint>();
            parameter = new List<Parameter>();
            if (paramDef != null)
            {
                // Definitions are appended in array order, so the internal index of each parameter
                // equals its position in paramDef.
                foreach (var item in paramDef) AddParameter(item);
            }
        }

        /// <summary>
        /// Change unit by using internal index of configuration parameters.
        /// </summary>
        /// <param name="idx">Internal index of configuration parameter.</param>
        /// <param name="unit">New SI unit.</param>
        public void SetUnit(UInt32 idx, string unit)
        {
            parameter[(Int32)idx].UsedUnit = unit;
        }

        /// <summary>
        /// Change unit by using property name of configuration parameters.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="unit">New SI unit.</param>
        public void SetUnit(string propName, string unit)
        {
            SetUnit(parameterPropertyDict[propName], unit);
        }

        /// <summary>
        /// Retrieve unit by using internal index of configuration parameter.
        /// </summary>
        /// <param name="idx">Internal index.</param>
        /// <returns>SI unit.</returns>
        public string GetUnit(UInt32 idx)
        {
            return parameter[(Int32)idx].UsedUnit;
        }

        /// <summary>
        /// Retrieve unit by using property name of configuration parameter.
        /// </summary>
        /// <param name="propName">Property name.</param>
        /// <returns>SI unit.</returns>
        public string GetUnit(string propName)
        {
            return GetUnit(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Retrieve unit object by using internal index of configuration parameter.
        /// </summary>
        /// <param name="idx">Internal index.</param>
        /// <returns>Unit object.</returns>
        public Unit.Unit GetUnitObj(UInt32 idx)
        {
            return parameter[(Int32)idx].Unit;
        }

        /// <summary>
        /// Retrieve unit by using property name of configuration parameter.
        /// </summary>
        /// <param name="propName">Property name.</param>
        /// <returns>Unit object.</returns>
        public Unit.Unit GetUnitObj(string propName)
        {
            return GetUnitObj(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Adds a string parameter based on ParameterDefinition to the collection.
        /// </summary>
        /// <param name="paramDef">Parameter definition.</param>
        /// <param name="value">String (value) of the parameter in SI.</param>
        public virtual void AddParameter(ParameterDefinition paramDef, string value)
        {
            AddParameter(paramDef);
            SetTextParameter(paramDef.propertyName, value);
        }

        /// <summary>
        /// Adds a double parameter based on ParameterDefinition to the collection.
        /// </summary>
        /// <param name="paramDef">Parameter definition.</param>
        /// <param name="value">Initial value of parameter in SI.</param>
        public virtual void AddParameter(ParameterDefinition paramDef, double value)
        {
            AddParameter(paramDef);
            SetParameter(paramDef.propertyName, value);
        }

        /// <summary>
        /// Adds a vector parameter based on ParameterDefinition to the collection.
        /// </summary>
        /// <param name="paramDef">Parameter definition.</param>
        /// <param name="vector">Initial value of parameter in SI.</param>
        public virtual void AddParameter(ParameterDefinition paramDef, Vector vector)
        {
            AddParameter(paramDef);
            SetVectorParameter(paramDef.propertyName, vector);
        }

        /// <summary>
        /// Adds a parameter based on a ParameterDefinition to the collection. Initializes it with standard value for the defined datatype.
        /// </summary>
        /// <param name="paramDef">Parameter definition.</param>
        internal void AddParameter(ParameterDefinition paramDef)
        {
            // The index recorded in the map is the position just appended, so the list and map
            // stay in step. A duplicate property name makes Dictionary.Add throw after the
            // parameter has already been appended to the list, leaving one list entry with no name
            // mapped to it.
            parameter.Add(Parameter.CreateParameter(paramDef));
            // Example: with three parameters already added, the new one gets index 3.
            parameterPropertyDict.Add(paramDef.propertyName, (UInt32)(parameter.Count - 1));
        }

        /// <summary>
        /// Retrieve the internal index by using the property name of the parameter.
        /// </summary>
        /// <param name="name">Property name.</param>
        /// <returns>Internal index.</returns>
        public UInt32 GetIdOfParamName(string name)
        {
            return parameterPropertyDict[name];
        }

        /// <summary>
        /// Changes the callback method called whenever a parameter is set.
        /// </summary>
        public virtual ParameterCheck ParameterCheckCallback
        {
            set { checkParamCbk = value; }
        }

        /// <summary>
        /// Set parameter value and check it if asked for. In case of a failure the value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">New value in SI.</param>
        /// <param name="checkParam">True if parameter should be checked.</param>
        protected void SetParameter(UInt32 idx, double val, bool checkParam)
        {
            // The old value is captured before the write so it can be put back if either the
            // assignment or the callback throws.
            int iIdx = (int)idx;
            double prev = this.parameter[iIdx].Value;
            try
            {
                // The value is written first and only then checked, so the callback reads the new
                // value through the collection by index.
                this.parameter[iIdx].Value = val;
                if (checkParam && this.checkParamCbk != null) this.checkParamCbk(idx);
            }
            catch (IndexOutOfRangeException)
            {
                // reset to old value in case of a parameterization error!
                this.parameter[iIdx].Value = prev;
                // An IndexOutOfRangeException is treated as an out-of-range enumeration choice.
                // The reported range runs from 0 to the last valid index; for example, 4 enum
                // texts give the range 0 to 3. The cast to EnumParameterDefinition yields null for
                // other parameter types.
                throw new ParametrizationRangeException(this, idx, 0, true, (this.GetParameterDefinition(idx) as EnumParameterDefinition).EnumTexts.Count - 1, true);
            }
            catch(ParametrizationException e)
            {
                // reset to old value
                this.parameter[iIdx].Value = prev;
                // Rethrowing with "throw e" resets the stack trace to this method.
                throw e;
            }
        }

        /// <summary>
        /// Set parameter value and check it if asked for. In case of a failure the value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">New value in SI.</param>
        public void SetParameter(UInt32 idx, double val)
        {
            SetParameter(idx, val, true);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if asked for. In case of a failure the value will be reset to the value before.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        protected void SetParameter(string propName, double val, bool checkParam)
        {
            // An unknown property name throws KeyNotFoundException before any value is touched.
            SetParameter(parameterPropertyDict[propName], val, checkParam);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// 
        /// The parameter will not be checked in subclasses that override and implement additional checks.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        virtual public void SetParameter(string propName, double val)
        {
            SetParameter(parameterPropertyDict[propName], val, true);
        }

        /// <summary>
        /// Retrieve parameter value by using internal index of configuration parameter.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <returns>Value of parameter.</returns>
        public double GetParameter(UInt32 idx)
        {
            return parameter[(Int32)idx].Value;
        }

        /// <summary>
        /// Retrieves parameter by using the property name of the parameter.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <returns>Value of parameter.</returns>
        public double GetParameter(string propName)
        {
            return GetParameter(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">New value of parameter.</param>
        /// <param name="checkParam">True, if value of parameter should be checked.</param>
        protected void SetIntParameter(UInt32 idx, Int32 val, bool checkParam)
        {
            int iIdx = (int)idx;
            // Captures the old integer value so a failed check can restore it.
            int prev = this.parameter[iIdx].IntValue;
            try
            {
                this.parameter[iIdx].IntValue = val;
                if (checkParam && this.checkParamCbk != null) this.checkParamCbk(idx);
            }
            catch (IndexOutOfRangeException)
            {
                // reset to old value
                this.parameter[iIdx].IntValue = prev;
                // Same range report as for double values: from 0 to the number of enum texts minus
                // one.
                throw new ParametrizationRangeException(this, idx, 0, true, (this.GetParameterDefinition(idx) as EnumParameterDefinition).EnumTexts.Count - 1, true);
            }
            catch (ParametrizationException e)
            {
                // reset to old value
                this.parameter[iIdx].Value = prev;
                throw e;
            }
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">New SI value.</param>
        public void SetIntParameter(UInt32 idx, Int32 val)
        {
            SetIntParameter(idx, val, true);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">New value, SI.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        protected void SetIntParameter(string propName, Int32 val, bool checkParam)
        {
            SetIntParameter(parameterPropertyDict[propName], val, checkParam);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// 
        /// The parameter will not be checked in subclasses that override and implement additional checks.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">New SI value.</param>
        virtual public void SetIntParameter(string propName, Int32 val)
        {
            SetIntParameter(parameterPropertyDict[propName], val, true);
        }

        /// <summary>
        /// Retrieve integer parameter value by using internal index of configuration parameter.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <returns>Integer value of parameter.</returns>
        public Int32 GetIntParameter(UInt32 idx)
        {
            return parameter[(Int32)idx].IntValue;
        }

        /// <summary>
        /// Retrieves integer parameter value by using the property name of the parameter.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <returns>Integer value of parameter.</returns>
        public Int32 GetIntParameter(string propName)
        {
            return GetIntParameter(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        protected void SetTextParameter(UInt32 idx, string val, bool checkParam, CultureInfo culture = null)
        {
            int iIdx = (int)idx;
            // A null culture falls back to the current thread culture, so the same text can be
            // parsed differently depending on the machine locale.
            culture = culture == null ? CultureInfo.CurrentCulture : culture;
            // The previous state is kept as text in the same culture, so restoring it parses it
            // back with that culture.
            string prev = this.parameter[iIdx].GetTextValue(culture);
            try
            {
                this.parameter[iIdx].SetTextValue(val, culture);
                if (checkParam && this.checkParamCbk != null) this.checkParamCbk(idx);
            }
            catch (ArgumentOutOfRangeException)
            {
                // reset to old value
                this.parameter[iIdx].SetTextValue(prev, culture);
                throw new ParametrizationException(this, idx, string.Format("Cannot find value '{0}' in eunmeration parameter.", val));
            }
            catch (ParametrizationException e)
            {
                // reset to old value
                this.parameter[iIdx].SetTextValue(prev, culture);
                throw e;
            }
            catch (ParseException e)
            {
                // reset to old value
                this.parameter[iIdx].SetTextValue(prev, culture);
                // A parse failure is wrapped so callers only need to handle
                // ParametrizationException types.
                throw new ParametrizationParseException(this, idx, e);
            }
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        public void SetTextParameter(UInt32 idx, string val, CultureInfo culture = null)
        {
            SetTextParameter(idx, val, true, culture);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        protected void SetTextParameter(string propName, string val, bool checkParam, CultureInfo culture = null)
        {
            SetTextParameter(parameterPropertyDict[propName], val, checkParam, culture);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// 
        /// The parameter will not be checked in subclasses that override and implement additional checks.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        public virtual void SetTextParameter(string propName, string val, CultureInfo culture = null)
        {
            SetTextParameter(parameterPropertyDict[propName], val, true, culture);
        }

        /// <summary>
        /// Retrieve text parameter value by using internal index of configuration parameter.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        public string GetTextParameter(UInt32 idx, CultureInfo culture = null)
        {
            return parameter[(Int32)idx].GetTextValue(culture);
        }

        /// <summary>
        /// Retrieves parameter value by using the property name of the parameter.
        /// </summary>
        /// <param name="propName">Propert name of parameter.</param>
        /// <param name="culture">Specifies culture information for the number format.</param>
        public string GetTextParameter(string propName, CultureInfo culture = null)
        {
            return GetTextParameter(parameterPropertyDict[propName], culture);
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        protected void SetVectorParameter(UInt32 idx, Vector val, bool checkParam)
        {
            int iIdx = (int)idx;
            // Only the reference is kept; if the stored vector is changed in place rather than
            // replaced, the restore cannot bring back the old contents.
            Vector prev = this.parameter[iIdx].VectorValue;
            // Unlike the other setters, the assignment is outside the try, so an exception thrown
            // while assigning does not trigger a restore.
            this.parameter[iIdx].VectorValue = val;
            try
            {
                if (checkParam && this.checkParamCbk != null) this.checkParamCbk(idx);
            }
            catch (ParametrizationException e)
            {
                // reset to old value
                this.parameter[iIdx].VectorValue = prev;
                throw e;
            }
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        public void SetVectorParameter(UInt32 idx, Vector val)
        {
            SetVectorParameter(idx, val, true);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        protected void SetVectorParameter(string propName, Vector val, bool checkParam)
        {
            SetVectorParameter(parameterPropertyDict[propName], val, checkParam);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// 
        /// The parameter will not be checked in subclasses that override and implement additional checks.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        public void SetVectorParameter(string propName, Vector val)
        {
            SetVectorParameter(parameterPropertyDict[propName], val, true);
        }

        /// <summary>
        /// Retrieve vector parameter value by using its index.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <returns>Vectorial value.</returns>
        public Vector GetVectorParameter(UInt32 idx)
        {
            return parameter[(Int32)idx].VectorValue;
        }

        /// <summary>
        /// Retrieves vector parameter value by using the property name of the parameter.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <returns>Vectorial value.</returns>
        public Vector GetVectorParameter(string propName)
        {
            return GetVectorParameter(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        /// <param name="checkParam">If true, the parameter will be checked if validation was activated.</param>
        protected void SetObjectParameter(UInt32 idx, object val, bool checkParam)
        {
            int iIdx = (int)idx;
            // Object values carry the state of the composite parameter types; the same restore
            // pattern applies as for the other setters.
            object prev = this.parameter[iIdx].ObjectValue;
            try
            {
                this.parameter[iIdx].ObjectValue = val;
                if (checkParam && this.checkParamCbk != null) this.checkParamCbk(idx);
            }
            catch (IndexOutOfRangeException)
            {
                // reset to old value
                this.parameter[iIdx].ObjectValue = prev;
                throw new ParametrizationRangeException(this, idx, 0, true, (this.GetParameterDefinition(idx) as EnumParameterDefinition).EnumTexts.Count - 1, true);
            }
            catch (ParametrizationException e)
            {
                // reset to old value
                this.parameter[iIdx].ObjectValue = prev;
                throw e;
            }
        }

        /// <summary>
        /// Sets the parameter identified by its index and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <param name="val">The new value.</param>
        public void SetObjectParameter(UInt32 idx, object val)
        {
            SetObjectParameter(idx, val, true);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if asked for. In case of a failure its value will be reset to the value before.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">The new value, SI.</param>
        /// <param name="checkParameter">If true, the parameter will be checked if validation was activated.</param>
        protected void SetObjectParameter(string propName, object val, bool checkParameter)
        {
            SetObjectParameter(parameterPropertyDict[propName], val, checkParameter);
        }

        /// <summary>
        /// Sets the parameter identified by its property name and checks its value if validation was activated. In case of a failure its value will be reset to the value before.
        /// 
        /// The parameter will not be checked in subclasses that override and implement additional checks.
        /// </summary> 
        /// <param name="propName">Property name of parameter.</param>
        /// <param name="val">New value.</param>
        public void SetObjectParameter(string propName, object val)
        {
            SetObjectParameter(parameterPropertyDict[propName], val, true);
        }

        /// <summary>
        /// Retrieve object parameter value by using its index.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <returns>Object value.</returns>
        public object GetObjectParameter(UInt32 idx)
        {
            return parameter[(Int32)idx].ObjectValue;
        }

        /// <summary>
        /// Retrieves object parameter value by using the property name of the parameter.
        /// </summary>
        /// <param name="propName">Property name of parameter.</param>
        /// <returns>Object value.</returns>
        public object GetObjectParameter(string propName)
        {
            return GetObjectParameter(parameterPropertyDict[propName]);
        }

        /// <summary>
        /// Retrieves the number of configuration parameters.
        /// </summary>
        public int NrOfParameters
        {
            get { return parameter.Count; }
        }

        /// <summary>
        /// Retrieve the parameter definition by using its index.
        /// </summary>
        /// <param name="idx">Index of parameter.</param>
        /// <returns>Parameter definition.</returns>
        public ParameterDefinition GetParameterDefinition(UInt32 idx)
        {
            return parameter[(Int32)idx].Definition;
        }

        /// <summary>
        /// Retrieve the parameter definition by using the propertyName of the parameter.
        /// </summary>
        /// <param name="propertyName">Property name of parameter.</param> 
        /// <returns>Parameter definition.</returns>
        public ParameterDefinition GetParameterDefinition(string propertyName)
        {
            return GetParameterDefinition(parameterPropertyDict[propertyName]);
        }

        /// <summary>
        /// Returns true only for names registered through AddParameter.
        /// </summary>
        public bool HasParameter(string propertyName)
        {
            // Unlike the indexer lookups, this never throws for an unknown name.
            return parameterPropertyDict.Keys.Contains(propertyName);
        }

        public string Name { get; set; }        

        /// <summary>
        /// Setting the GUID pushes it down to every parameter so nested parameters share the owning
        /// project.
        /// </summary>
        public Guid ProjectGUID
        {
            get { return projectGUID; }
            set { 
                projectGUID = value;
                // Only parameters present at the time of setting receive the GUID; parameters
                // added later keep their own value.
                foreach (Parameter param in parameter)
                    param.ProjectGUID = value;
            }
        }

        public void SetProjectGUID(Guid projectGUID)
        {
            ProjectGUID = projectGUID;
        }

        /// <summary>
        /// Copy configuration values from a configuration parameter block by setting them as Text parameters.
        /// Parameters, that are not available in both parameter sets will be dumped.
        /// </summary>
        /// <param name="rhs">Parameter to copy from.</param> 
        public void CopyConfiguration(IParameterBlock rhs)
        {
            // Values are transferred as text in the current culture on both sides, so formatting
            // and parsing use the same number style.
            foreach (KeyValuePair<string, uint> key in parameterPropertyDict)
            {
                // A parameter is copied only when the other block has the same name with the same
                // parameter type. Any failure while setting a value skips just that parameter, so
                // the copy is best effort and never throws.
                if (rhs.HasParameter(key.Key) && rhs.GetParameterDefinition(key.Key).paramType == this.GetParameterDefinition(key.Value).paramType)
                    try { this.SetTextParameter(key.Key, rhs.GetTextParameter(key.Key)); }
                    catch (Exception) { continue; }
            }
        }

        /// <summary>
        /// Overwrite in case of previous storage formats to update incoming data to new one.
        /// </summary>
        protected virtual IList<ParameterCollection> OldParameterSets
        {
            get
            {
                // By default no old formats are known, so a file containing unknown parameter
                // names fails to load.
                return new List<ParameterCollection>();
            }
        }

        /// <summary>
        /// Overwrite in case of previous storage formats to update incoming data to new one.
        /// </summary>
        protected virtual void loadOldParameterSet(ParameterCollection parameter)
        {

        }

        /// <summary>
        /// Set parameter values in natural style (like parameter value stored in XML file).
        /// </summary> 
        /// <param name="propName">Property name</param>
        /// <param name="value">Parameter value.</param>
        private void SetXmlParameter(string propName, string value)
        {
            // Throws KeyNotFoundException for an unknown name; ReadXml relies on this to detect an
            // older stored format.
            UInt32 idx = parameterPropertyDict[propName];
            // The XML value is applied without running the check callback and without the restore
            // logic.
            parameter[(Int32)idx].SetXmlValue(value);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // not required, because no WSDL will be created
            return null;
        }

        /// <summary>
        /// Read data from xml file.
        /// </summary>
        /// <param name="reader">Object used for reading xml file.</param>
        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            // store name of xml node
            string nodeName = reader.Name;
            // Tracks the last non-empty element that was opened, so the following text node can be
            // assigned to Name or ProjectGUID.
            string elementName = "";
            List<ReadParamData> readParamData = new List<ReadParamData>();

            // Reads until the closing tag that matches the element the reader started on.
            // Parameter nodes are consumed completely by readParameterNodeAsTuple.
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == nodeName))
            {
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    elementName = reader.Name;
                }

                if (reader.NodeType == XmlNodeType.Text && elementName == "Name")
                {
                    Name = reader.Value;
                    elementName = "";
                }
                if (reader.NodeType == XmlNodeType.Text && elementName == "ProjectGUID")
                {
                    // new Guid throws FormatException on malformed text, which aborts the whole
                    // read.
                    ProjectGUID = new Guid(reader.Value);
                    elementName = "";
                }

                // Parameter elements that are empty, or that lack a name or a value, are silently
                // dropped.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name == "Parameter")
                {
                    ReadParamData paramData = readParameterNodeAsTuple(reader);
                    if (paramData != null) readParamData.Add(paramData);
                }
            }

            // All values are collected first and applied afterwards, so an unknown name can
            // trigger the old-format conversion. Entries applied before the failing one stay set.
            try
            {
                foreach (var paramDataItem in readParamData)
                {
                    SetXmlParameter(paramDataItem.Name, paramDataItem.ParameterXml);
                    SetUnit(paramDataItem.Name, paramDataItem.Unit);
                    
                }
            }
            catch (KeyNotFoundException e1)
            {
                // Each old format is tried in turn. The first one that knows every stored name
                // takes all the values and converts them into this collection. If none matches,
                // the original KeyNotFoundException is rethrown.
                bool converted = false;
                // try to convert an old format
                foreach (var oldAxisSet in OldParameterSets)
                {
                    // Values are written into an old set before it is known whether all names
                    // match, so a rejected set can be left partly filled.
                    bool allParamFound = true;
                    foreach (var paramDataItem in readParamData)
                    {
                        if (oldAxisSet.HasParameter(paramDataItem.Name))
                        {
                            oldAxisSet.SetXmlParameter(paramDataItem.Name, paramDataItem.ParameterXml);
                            oldAxisSet.SetUnit(paramDataItem.Name, paramDataItem.Unit);
                        }
                        else
                        {
                            allParamFound = false;
                            break;
                        }
                    }
                    if (allParamFound)
                    {
                        loadOldParameterSet(oldAxisSet);
                        converted = true;
                        break;
                    }
                }
                if (!converted) throw e1;
            }

            // Every value is assigned again with the check enabled, so dependent state and the
            // callback are updated after the raw XML values were applied. A failing check here
            // propagates out of ReadXml.
            for (uint i = 0; i < NrOfParameters; i++)
            {
                try
                {
                    // set all parameter again to create dependencies
                    SetObjectParameter(i, GetObjectParameter(i));
                }
                catch (Exceptions.NotImplementedException)
                {
                    // set as text parameter in plenty range
                    SetTextParameter(i, GetTextParameter(i, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// parses a xml node containing a paramter and stores name and value internally
        /// </summary>
        /// <param name="reader">reader whos position is in the parameter node</param>
        protected void readParameterNode(System.Xml.XmlReader reader)
        {
            // Applies a single parameter node directly; incomplete nodes are ignored. An unknown
            // name throws KeyNotFoundException.
            ReadParamData paramData = readParameterNodeAsTuple(reader);
            if (paramData != null)
            {
                SetXmlParameter(paramData.Name, paramData.ParameterXml);
                SetUnit(paramData.Name, paramData.Unit);
            }
        }

        /// <summary>
        /// Consumes the reader up to the matching end tag of the Parameter node. Returns null
        /// unless both a property name and a value were found. Unit may stay null.
        /// </summary>
        protected ReadParamData readParameterNodeAsTuple(System.Xml.XmlReader reader)
        {
            string elementName = "";

            // store name of xml node
            string parameterNodeName = reader.Name;
            ReadParamData paramData = new ReadParamData();

            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == parameterNodeName))
            {
                // A new element is taken as the current field only when no field is open, so
                // nested elements inside an open field are not mistaken for fields.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && string.IsNullOrEmpty(elementName))
                {
                    elementName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text && elementName == "PropertyName")
                {
                    paramData.Name = reader.Value;
                    elementName = "";
                }
                else if (elementName == "Value" && reader.NodeType == XmlNodeType.Text)
                {
                    paramData.ParameterXml = reader.Value;
                    elementName = "";
                }
                else if (elementName == "Value" && reader.NodeType == XmlNodeType.Element)
                {
                    // this is a little bit hacky, but readOuterXml reads the element and moves the internal pointer to the closing xml node.
                    paramData.ParameterXml = reader.ReadOuterXml();
                    elementName = "";
                }
                else if (reader.NodeType == XmlNodeType.Text && elementName == "Unit")
                {
                    paramData.Unit = reader.Value;
                    elementName = "";
                }
                else if (reader.NodeType == XmlNodeType.EndElement && elementName == reader.Name)
                {
                    elementName = "";
                } 
            }

            return !string.IsNullOrEmpty(paramData.Name) && !string.IsNullOrEmpty(paramData.ParameterXml) ? paramData : null;
        }


        /// <summary>
        /// Write data to xml file.
        /// </summary>
        /// <param name="writer">object used for writing xml file</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            // Writing order is Name, ProjectGUID, then Parameters; ReadXml accepts the fields in
            // any order.
            writer.WriteElementString("Name", Name);
            XmlWriterCompanion companion = XmlWriterCompanion.LastCreatedCompanion;
            if (companion != null && companion.CompatibleVersion > new Version(1, 8, 3, 0) || companion == null)
                writer.WriteElementString("ProjectGUID", projectGUID.ToString());
            
            foreach (Parameter param in parameter)
            {
                // Each parameter is wrapped in a Parameter element, which is the element name
                // ReadXml looks for.
                writer.WriteStartElement("Parameter");
                param.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
    }
}
