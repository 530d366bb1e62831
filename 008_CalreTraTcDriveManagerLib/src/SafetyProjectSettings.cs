/*
 * Holds, converts and range-checks the parameters of five safety functions. Each is a
 * SafetyFunction subclass whose values live in the base class's object-parameter store, reached by
 * name through GetObjectParameter and SetObjectParameter. Each class pairs a static
 * parameterDefinition array, whose index order is the idx that checkParameter receives, with one
 * typed property and one ID string per parameter. checkParameter goes from idx to property name,
 * then to ID field, then to the string overload of GetValueInSafetyUnit, so the ID for a checked
 * index must be non-empty or the lookup throws "Unkown ID". SetValueFromSafetyUnit runs the same
 * ID match the other way to write a value back.
 */
using System;
using System.Globalization;

using TwinCAT.Ads;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib
{
    #region SafetyFunctionSLP
    /// <summary>
    /// Four position limits: the two singleturn limits are stored and exposed as strings, the two
    /// multiturn limits as ints. Each kind has its own pair of inclusive bounds.
    /// </summary>
    public class SafetyFunctionSLP : SafetyFunction
    {
        /// <summary>
        /// Entry order fixes the idx cases in checkParameter: 0 and 1 use the singleturn bounds, 2
        /// and 3 the multiturn bounds. Reordering entries changes which range applies to which
        /// parameter.
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosUL  , "SLP singleturn upper limit", UnitType.GENERAL_POSITION, "s_SLP_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosLL  , "SLP singleturn lower limit", UnitType.GENERAL_POSITION, "s_SLP_LL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosUL  , "SLP multiturn upper limit", UnitType.GENERAL_POSITION, "s_SLP_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosLL  , "SSR multiturn lower limit", UnitType.GENERAL_POSITION, "s_SLP_LL", "", null)
        };

        /// <summary>
        /// Chains to the array constructor, which passes the static definitions to the base rather
        /// than its argument, so every instance is built on the same array.
        /// </summary>
        public SafetyFunctionSLP()
             : this(SafetyFunctionSLP.parameterDefinition)
        {
        }

        /// <summary>
        /// Inclusive bounds for indexes 0 and 1. checkParameter compares them against an Int64, so
        /// the whole 0..4294967295 span is tested without wrap-around.
        /// </summary>
        public uint SLPSingleturnPosMin = 0;
        public uint SLPSingleturnPosMax = 4294967295;
        /// <summary>
        /// Inclusive bounds for indexes 2 and 3, spanning the whole int range.
        /// </summary>
        public int SLPMultiturnPosMin = -2147483648;
        public int SLPMultiturnPosMax = 2147483647;

        /// <summary>
        /// Keys matched by both GetValueInSafetyUnit and SetValueFromSafetyUnit. They start empty,
        /// and an empty key makes both methods throw, so they have to be assigned before any check
        /// or conversion.
        /// </summary>
        public string SLPSingleturnPosULID = string.Empty;
        public string SLPSingleturnPosLLID = string.Empty;
        public string SLPMultiturnPosULID = string.Empty;
        public string SLPMultiturnPosLLID = string.Empty;

        /// <summary>
        /// The paradef argument is not used: the base always receives the static
        /// parameterDefinition. The type tag is set after the base constructor has returned.
        /// </summary>
        public SafetyFunctionSLP(ParameterDefinition[] paradef)
            :
            base(SafetyFunctionSLP.parameterDefinition)
        {
            SafetyFunctionType = SafetyFunctionType.SLP;
        }

        /// <summary>
        /// The setter stores the string as given. The getter formats whatever object is stored with
        /// the invariant culture, so the text does not depend on the thread culture.
        /// </summary>
        public string SLPSingleturnPosUL
        {
            get
            {
                return Convert.ToString(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosUL), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosUL, value);
            }
        }

        public string SLPSingleturnPosLL
        {
            get
            {
                return Convert.ToString(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosLL), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosLL, value);
            }
        }

        /// <summary>
        /// Convert.ToInt32 on the stored object throws if it is non-numeric text or outside the int
        /// range. A stored double is rounded to the nearest integer, with ties going to even.
        /// </summary>
        public int SLPMultiturnPosUL
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosUL), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosUL, value);
            }
        }

        public int SLPMultiturnPosLL
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosLL), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosLL, value);
            }
        }

        /// <summary>
        /// Builds a fresh instance and copies only the four values through their setters. The
        /// copy's bounds and ID strings keep their defaults, so its IDs are empty and any lookup on
        /// it throws until they are set again.
        /// </summary>
        public override SafetyFunction Clone()
        {
            SafetyFunctionSLP sfp = new SafetyFunctionSLP();
            sfp.SLPSingleturnPosUL = this.SLPSingleturnPosUL;
            sfp.SLPSingleturnPosLL = this.SLPSingleturnPosLL;
            sfp.SLPMultiturnPosUL = this.SLPMultiturnPosUL;
            sfp.SLPMultiturnPosLL = this.SLPMultiturnPosLL;
            return sfp;
        }

        public override bool Equals(object obj)
        {
            // Delegates comparison to the base overload, handing it this class's definition array
            // so that the base knows which parameters belong to SLP.
            return base.Equals(this, parameterDefinition, obj);
        }

        protected override void checkParameter(uint idx)
        {
            // The value is fetched before the switch, so an idx past the array or an unset ID
            // throws from the lookup rather than reaching the default branch.
            Int64 value = GetValueInSafetyUnit(idx);
            switch (idx)
            {
                case 0:  //SLPSingleturnPosUL
                case 1:  //SLPSingleturnPosLL
                    // Both bounds are inclusive: a value equal to the Min or Max field passes. For
                    // example, a singleturn value of -1 fails because SLPSingleturnPosMin is 0.
                    if (value < this.SLPSingleturnPosMin || value > this.SLPSingleturnPosMax)
                    {
                        throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + this.SLPSingleturnPosMin.ToString() + " and lower " + this.SLPSingleturnPosMax.ToString());
                    }
                    break;
                case 2:  //SLPMultiturnPosUL
                case 3:  //SLPMultiturnPosLL
                    // The same inclusive test with the multiturn bounds. Because the property is
                    // already an int, any value that reaches this line lies inside the range.
                    if (value < this.SLPMultiturnPosMin || value > this.SLPMultiturnPosMax)
                    {
                        throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + this.SLPMultiturnPosMin.ToString() + " and lower " + this.SLPMultiturnPosMax.ToString());
                    }
                    break;
                default:
                    break;
            }
        }

        public Int64 GetValueInSafetyUnit(uint idx)
        {
            string sPropertySafetyID = string.Empty;
            // An idx at or beyond the four entries throws IndexOutOfRangeException here, before
            // any ID is consulted.
            String sProptertyName = parameterDefinition[idx].propertyName;
            if (!String.IsNullOrEmpty(sProptertyName))
            {
                if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosUL))
                {
                    sPropertySafetyID = SLPSingleturnPosULID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLPSingleturnPosLL))
                {
                    sPropertySafetyID = SLPSingleturnPosLLID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosUL))
                {
                    sPropertySafetyID = SLPMultiturnPosULID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLPMultiturnPosLL))
                {
                    sPropertySafetyID = SLPMultiturnPosLLID;
                }
            }

            // If the name matched none of the four constants, the ID is still empty and the string
            // overload throws "Unkown ID".
            return GetValueInSafetyUnit(sPropertySafetyID);
        }
        /// <summary>
        /// Maps an ID back to its property by comparing it against the four ID fields in order. The
        /// comparison is ordinal, and the first equal field wins, so two fields holding the same
        /// text both resolve to the earlier parameter.
        /// </summary>
        override public Int64 GetValueInSafetyUnit(String sPropertySafetyID)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SLPSingleturnPosULID))
                {
                    // Parses the stored string with Convert.ToInt64, so text with a fraction such
                    // as "1.5" throws FormatException instead of being rounded.
                    return Convert.ToInt64(this.SLPSingleturnPosUL);
                }
                else if (sPropertySafetyID.Equals(this.SLPSingleturnPosLLID))
                {
                    return Convert.ToInt64(this.SLPSingleturnPosLL);
                }
                else if (sPropertySafetyID.Equals(this.SLPMultiturnPosULID))
                {
                    // The int property simply widens to Int64, so the safety-unit value equals the
                    // property value.
                    return Convert.ToInt64(this.SLPMultiturnPosUL);
                }
                else if (sPropertySafetyID.Equals(this.SLPMultiturnPosLLID))
                {
                    return Convert.ToInt64(this.SLPMultiturnPosLL);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
        /// <summary>
        /// The reverse of the string overload: it finds the target by the same ordered ID match and
        /// throws on an empty or unmatched ID.
        /// </summary>
        virtual public void SetValueFromSafetyUnit(String sPropertySafetyID, Int64 nValue)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SLPSingleturnPosULID))
                {
                    // Singleturn values are written back as decimal text, which keeps these two
                    // properties string-backed.
                    this.SLPSingleturnPosUL = nValue.ToString();
                }
                else if (sPropertySafetyID.Equals(this.SLPSingleturnPosLLID))
                {
                    this.SLPSingleturnPosLL = nValue.ToString();
                }
                else if (sPropertySafetyID.Equals(this.SLPMultiturnPosULID))
                {
                    // Convert.ToInt32 throws OverflowException if nValue lies outside the int
                    // range, and the property is then left unchanged.
                    this.SLPMultiturnPosUL = Convert.ToInt32(nValue);
                }
                else if (sPropertySafetyID.Equals(this.SLPMultiturnPosLLID))
                {
                    this.SLPMultiturnPosLL = Convert.ToInt32(nValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
    }
    #endregion

    #region SafetyFunctionSSR
    /// <summary>
    /// Two rotational-velocity limits held as ints. Both are checked against one shared pair of
    /// bounds, each limit on its own.
    /// </summary>
    public class SafetyFunctionSSR : SafetyFunction
    {
        /// <summary>
        /// Index 0 is the maximum and index 1 the minimum; checkParameter and the idx lookup rely
        /// on this order.
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SSRMaximumValue  , "SSR velocity upper limit", UnitType.ROT_VELOCITY, "n_SSR_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SSRMinimumValue  , "SSR velocity lower limit", UnitType.ROT_VELOCITY, "n_SSR_LL", "", null)
        };

        /// <summary>
        /// Routes through the array constructor, which always hands the base the static
        /// definitions.
        /// </summary>
        public SafetyFunctionSSR()
            : this(SafetyFunctionSSR.parameterDefinition)
        {
        }

        /// <summary>
        /// Inclusive bounds shared by both SSR limits, -32768..32767. A value equal to either end
        /// passes.
        /// </summary>
        public int SSRValueMin = -32768;
        public int SSRValueMax = 32767;

        /// <summary>
        /// Lookup keys for the two limits. They default to empty, and an empty key makes every
        /// safety-unit lookup throw.
        /// </summary>
        public string SSRMaximumValueID = string.Empty;
        public string SSRMinimumValueID = string.Empty;

        /// <summary>
        /// The argument is not used; the base receives the static parameterDefinition, and the type
        /// is set to SSR afterwards.
        /// </summary>
        public SafetyFunctionSSR(ParameterDefinition[] paradef)
            :
            base(parameterDefinition)
        {
            SafetyFunctionType = SafetyFunctionType.SSR;
        }

        public int SSRMaximumValue
        {
            get
            {
                // Reads the stored object as an int using the invariant culture. A stored double
                // such as 2.5 rounds to 2, with ties going to even.
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SSRMaximumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SSRMaximumValue, value);
            }
        }
        public int SSRMinimumValue
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SSRMinimumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SSRMinimumValue, value);
            }
        }

        /// <summary>
        /// Copies only the two limits. IDs and bounds start from their defaults on the new
        /// instance.
        /// </summary>
        public override SafetyFunction Clone()
        {
            SafetyFunctionSSR sfp = new SafetyFunctionSSR();
            sfp.SSRMaximumValue = this.SSRMaximumValue;
            sfp.SSRMinimumValue = this.SSRMinimumValue;
            return sfp;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(this, parameterDefinition, obj);
        }

        protected override void checkParameter(uint idx)
        {
            // The lookup can throw before the switch, for an idx past the two entries or an empty
            // ID.
            Int64 value = GetValueInSafetyUnit(idx);
            switch (idx)
            {
                case 0:  //SSRMaximumValue
                case 1:  //SSRMinimumValue
                    // Example: a limit of 40000 widens to 40000 and fails against SSRValueMax
                    // 32767. A limit of -32768 passes because the bound is inclusive.
                    if (value < SSRValueMin || value > SSRValueMax)
                    {
                        throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + SSRValueMin.ToString() + " and lower " + SSRValueMax.ToString());
                    }
                    break;
                default:
                    break;
            }
        }

        public Int64 GetValueInSafetyUnit(uint idx)
        {
            string sPropertySafetyID = string.Empty;
            // The index selects a definition, whose property name then picks the matching ID
            // field. An unmatched name leaves the ID empty, so the next call throws.
            String sProptertyName = parameterDefinition[idx].propertyName;
            if (!String.IsNullOrEmpty(sProptertyName))
            {
                if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SSRMaximumValue))
                {
                    sPropertySafetyID = SSRMaximumValueID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SSRMinimumValue))
                {
                    sPropertySafetyID = SSRMinimumValueID;
                }
            }

            return GetValueInSafetyUnit(sPropertySafetyID);
        }
        override public Int64 GetValueInSafetyUnit(String sPropertySafetyID)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                // The ordered, ordinal ID match decides which limit is returned; if both ID fields
                // are equal, the maximum is always chosen.
                if (sPropertySafetyID.Equals(this.SSRMaximumValueID))
                {
                    return Convert.ToInt64(this.SSRMaximumValue);
                }
                else if (sPropertySafetyID.Equals(this.SSRMinimumValueID))
                {
                    return Convert.ToInt64(this.SSRMinimumValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
        virtual public void SetValueFromSafetyUnit(String sPropertySafetyID, Int64 nValue)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SSRMaximumValueID))
                {
                    // Narrowing to int throws OverflowException for values outside the int range.
                    // Values inside it are stored even if they lie outside the SSR bounds, which
                    // only checkParameter enforces.
                    this.SSRMaximumValue = Convert.ToInt32(nValue);
                }
                else if (sPropertySafetyID.Equals(this.SSRMinimumValueID))
                {
                    this.SSRMinimumValue = Convert.ToInt32(nValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
    }
    #endregion

    #region SafetyFunctionSSM
    /// <summary>
    /// Two rotational-velocity limits for SSM, built the same way as the SSR class: int properties,
    /// one shared bound pair, and ID-based conversion.
    /// </summary>
    public class SafetyFunctionSSM : SafetyFunction
    {
        /// <summary>
        /// Index 0 is the maximum and index 1 the minimum, matching the cases in checkParameter.
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SSMMaximumValue  , "SSM velocity upper limit", UnitType.ROT_VELOCITY, "n_SSM_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SSMMinimumValue  , "SSM velocity lower limit", UnitType.ROT_VELOCITY, "n_SSM_LL", "", null)
        };

        public SafetyFunctionSSM()
            : this(SafetyFunctionSSM.parameterDefinition)
        {
        }

        /// <summary>
        /// Inclusive bounds applied to each SSM limit independently; nothing here compares the
        /// maximum with the minimum.
        /// </summary>
        public int SSMValueMin = -32768;
        public int SSMValueMax = 32767;

        /// <summary>
        /// Keys for the SSM safety-unit lookup. They must be set to non-empty text before
        /// checkParameter or either conversion method can succeed.
        /// </summary>
        public string SSMMaximumValueID = string.Empty;
        public string SSMMinimumValueID = string.Empty;

        /// <summary>
        /// Ignores paradef and gives the base the static array, then tags the instance as SSM.
        /// </summary>
        public SafetyFunctionSSM(ParameterDefinition[] paradef)
            :
            base(parameterDefinition)
        {
            SafetyFunctionType = SafetyFunctionType.SSM;
        }

        public int SSMMaximumValue
        {
            get
            {
                // Convert.ToInt32 with the invariant culture turns the stored object into an int,
                // rounding doubles to the nearest integer with ties to even.
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SSMMaximumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SSMMaximumValue, value);
            }
        }
        public int SSMMinimumValue
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SSMMinimumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SSMMinimumValue, value);
            }
        }

        /// <summary>
        /// The clone starts with empty IDs because only the two limit values are copied.
        /// </summary>
        public override SafetyFunction Clone()
        {
            SafetyFunctionSSM sfp = new SafetyFunctionSSM();
            sfp.SSMMaximumValue = this.SSMMaximumValue;
            sfp.SSMMinimumValue = this.SSMMinimumValue;
            return sfp;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(this, parameterDefinition, obj);
        }
        protected override void checkParameter(uint idx)
        {
            // Any failure in the idx or ID lookup surfaces here as an exception before the range
            // test.
            Int64 value = GetValueInSafetyUnit(idx);
            switch (idx)
            {
                case 0:  //SSMMaximumValue
                case 1:  //SSMMinimumValue
                    // Both ends are inclusive. For example, -32769 fails the lower bound and 32767
                    // passes.
                    if (value < SSMValueMin || value > SSMValueMax)
                    {
                        throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + SSMValueMin.ToString() + " and lower " + SSMValueMax.ToString());
                    }
                    break;
                default:
                    break;
            }
        }
        public Int64 GetValueInSafetyUnit(uint idx)
        {
            string sPropertySafetyID = string.Empty;
            // Index to property name to ID field. An index of 2 or more throws
            // IndexOutOfRangeException at this line.
            String sProptertyName = parameterDefinition[idx].propertyName;
            if (!String.IsNullOrEmpty(sProptertyName))
            {
                if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SSMMaximumValue))
                {
                    sPropertySafetyID = SSMMaximumValueID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SSMMinimumValue))
                {
                    sPropertySafetyID = SSMMinimumValueID;
                }
            }

            return GetValueInSafetyUnit(sPropertySafetyID);
        }
        override public Int64 GetValueInSafetyUnit(String sPropertySafetyID)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                // Compares against the maximum's ID first, so equal ID texts always resolve to the
                // maximum.
                if (sPropertySafetyID.Equals(this.SSMMaximumValueID))
                {
                    return Convert.ToInt64(this.SSMMaximumValue);
                }
                else if (sPropertySafetyID.Equals(this.SSMMinimumValueID))
                {
                    return Convert.ToInt64(this.SSMMinimumValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
        virtual public void SetValueFromSafetyUnit(String sPropertySafetyID, Int64 nValue)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SSMMaximumValueID))
                {
                    // Throws OverflowException for values outside the int range. Values inside it
                    // are stored without applying the SSM bounds.
                    this.SSMMaximumValue = Convert.ToInt32(nValue);
                }
                else if (sPropertySafetyID.Equals(this.SSMMinimumValueID))
                {
                    this.SSMMinimumValue = Convert.ToInt32(nValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
    }
    #endregion

    #region SafetyFunctionSLS
    /// <summary>
    /// Two rotational-velocity limits for SLS, following the same property, bound and ID pattern as
    /// the SSR and SSM classes.
    /// </summary>
    public class SafetyFunctionSLS : SafetyFunction
    {
        /// <summary>
        /// Index 0 is the maximum and index 1 the minimum; both share the single range tested in
        /// checkParameter.
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLSMaximumValue  , "SLS velocity upper limit", UnitType.ROT_VELOCITY, "n_SLS_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SLSMinimumValue  , "SLS velocity lower limit", UnitType.ROT_VELOCITY, "n_SLS_LL", "", null)
        };

        public SafetyFunctionSLS()
             : this(SafetyFunctionSLS.parameterDefinition)
        {
        }

        /// <summary>
        /// Inclusive bounds for both SLS limits, checked only by checkParameter and not by the
        /// setters.
        /// </summary>
        public int SLSValueMin = -32768;
        public int SLSValueMax = 32767;

        /// <summary>
        /// Lookup keys, empty by default, and an empty key makes the safety-unit methods throw.
        /// </summary>
        public string SLSMaximumValueID = string.Empty;
        public string SLSMinimumValueID = string.Empty;

        /// <summary>
        /// The argument is discarded in favour of the static definitions, and the SLS type is
        /// assigned after the base has been built.
        /// </summary>
        public SafetyFunctionSLS(ParameterDefinition[] paradef)
            :
            base(parameterDefinition)
        {
            SafetyFunctionType = SafetyFunctionType.SLS;
        }

        public int SLSMaximumValue
        {
            get
            {
                // The getter converts the stored object with the invariant culture, and a
                // non-numeric stored value throws here.
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLSMaximumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLSMaximumValue, value);
            }
        }
        public int SLSMinimumValue
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SLSMinimumValue), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SLSMinimumValue, value);
            }
        }

        /// <summary>
        /// Only the values are copied, so the clone needs its IDs assigned before it can be
        /// checked.
        /// </summary>
        public override SafetyFunction Clone()
        {
            SafetyFunctionSLS sfp = new SafetyFunctionSLS();
            sfp.SLSMaximumValue = this.SLSMaximumValue;
            sfp.SLSMinimumValue = this.SLSMinimumValue;
            return sfp;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(this, parameterDefinition, obj);
        }

        protected override void checkParameter(uint idx)
        {
            // For SLS the safety-unit value is the int limit widened to Int64, with no scaling.
            Int64 value = GetValueInSafetyUnit(idx);
            switch (idx)
            {
                case 0:  //SLSMaximumValue
                case 1:  //SLSMinimumValue
                    // Example: a maximum of 30000 passes, while 33000 fails the inclusive upper
                    // bound of 32767.
                    if (value < SLSValueMin || value > SLSValueMax)
                    {
                        throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + SLSValueMin.ToString() + " and lower " + SLSValueMax.ToString());
                    }
                    break;
                default:
                    break;
            }
        }
        public Int64 GetValueInSafetyUnit(uint idx)
        {
            string sPropertySafetyID = string.Empty;
            // Resolves the definition's property name to an ID field. The ID stays empty if no
            // name matches, which makes the following call throw.
            String sProptertyName = parameterDefinition[idx].propertyName;
            if (!String.IsNullOrEmpty(sProptertyName))
            {
                if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLSMaximumValue))
                {
                    sPropertySafetyID = SLSMaximumValueID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SLSMinimumValue))
                {
                    sPropertySafetyID = SLSMinimumValueID;
                }
            }

            return GetValueInSafetyUnit(sPropertySafetyID);
        }
        override public Int64 GetValueInSafetyUnit(String sPropertySafetyID)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                // The order of tests matters only when both ID fields hold the same text, in which
                // case the maximum is returned.
                if (sPropertySafetyID.Equals(this.SLSMaximumValueID))
                {
                    return Convert.ToInt64(this.SLSMaximumValue);
                }
                else if (sPropertySafetyID.Equals(this.SLSMinimumValueID))
                {
                    return Convert.ToInt64(this.SLSMinimumValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
        virtual public void SetValueFromSafetyUnit(String sPropertySafetyID, Int64 nValue)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SLSMaximumValueID))
                {
                    // Convert.ToInt32 rejects values outside the int range with OverflowException.
                    // The SLS bounds are not applied here.
                    this.SLSMaximumValue = Convert.ToInt32(nValue);
                }
                else if (sPropertySafetyID.Equals(this.SLSMinimumValueID))
                {
                    this.SLSMinimumValue = Convert.ToInt32(nValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
    }
    #endregion

    #region SafetyFunctionSS2
    /// <summary>
    /// One delay time and two position windows. The delay is a double exchanged in the safety unit
    /// as thousandths of the property value; the windows are exchanged as whole numbers.
    /// </summary>
    public class SafetyFunctionSS2wSOS : SafetyFunction
    {
        /// <summary>
        /// Index 0 is the delay, 1 the positive window and 2 the negative window; checkParameter
        /// applies the delay rules only to index 0.
        /// </summary>
        internal static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SS2DelayTime  , "SS2 time to SOS", UnitType.TIME, "t_SS2", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SOSPositivePositionZeroWindow  , "SOS position upper limit", UnitType.GENERAL_POSITION, "s_Zero_SOS_UL", "", null),
            new DoubleParameterDefinition(DriveManagerParaNames.SafetyFunction_SOSNegativePositionZeroWindow  , "SOS position lower limit", UnitType.GENERAL_POSITION, "s_Zero_SOS_LL", "", null)
        };

        public SafetyFunctionSS2wSOS()
            : this(SafetyFunctionSS2wSOS.parameterDefinition)
        {
        }

        /// <summary>
        /// Inclusive bounds on the delay in thousandths, so 100..30000 corresponds to property
        /// values 0.1..30.0.
        /// </summary>
        public ushort SS2DelayTimeMin = 100;
        public ushort SS2DelayTimeMax = 30000;
        /// <summary>
        /// Inclusive bounds for both windows, spanning the whole int range, which the window
        /// getters already impose.
        /// </summary>
        public int SOSPositionZeroWindowMin = -2147483648;
        public int SOSPositionZeroWindowMax = 2147483647;

        /// <summary>
        /// Keys for the three safety-unit lookups. All three start empty and have to be set before
        /// the matching parameter can be checked.
        /// </summary>
        public string SS2DelayTimeID = string.Empty;
        public string SOSPositivePositionZeroWindowID = string.Empty;
        public string SOSNegativePositionZeroWindowID = string.Empty;

        /// <summary>
        /// The static definitions are always used, whatever array is passed, and the type is set to
        /// SS2wSOS.
        /// </summary>
        public SafetyFunctionSS2wSOS(ParameterDefinition[] paradef)
            :
            base(parameterDefinition)
        {
            SafetyFunctionType = SafetyFunctionType.SS2wSOS;
        }

        public double SS2DelayTime
        {
            get
            {
                return Convert.ToDouble(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SS2DelayTime), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                // Rounds to three decimals before storing. For example, 0.1234 becomes 123.4,
                // Convert.ToInt32 rounds it to 123, and 0.123 is stored. The midpoint 0.0625 gives
                // 62.5, which rounds to even, so 0.062 is stored. Values above about 2147483.647
                // overflow int and throw.
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SS2DelayTime, Convert.ToDouble(Convert.ToInt32(value * 1000) / 1000.0));
            }
        }

        public double SOSPositivePositionZeroWindow
        {
            get
            {
                // Although the property is a double, the getter reads it through Convert.ToInt32,
                // so any fraction is lost on read: a stored 2.5 comes back as 2 and 3.5 as 4, with
                // ties to even.
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SOSPositivePositionZeroWindow), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                // Stores the double unchanged. Only the getter rounds it, and a value outside the
                // int range makes later reads throw.
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SOSPositivePositionZeroWindow, value);
            }
        }
        public double SOSNegativePositionZeroWindow
        {
            get
            {
                return Convert.ToInt32(GetObjectParameter(DriveManagerParaNames.SafetyFunction_SOSNegativePositionZeroWindow), System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetObjectParameter(DriveManagerParaNames.SafetyFunction_SOSNegativePositionZeroWindow, value);
            }
        }

        /// <summary>
        /// Copying the delay through its setter rounds it again, which leaves an already rounded
        /// value unchanged. IDs and bounds are not copied.
        /// </summary>
        public override SafetyFunction Clone()
        {
            SafetyFunctionSS2wSOS sfp = new SafetyFunctionSS2wSOS();
            sfp.SS2DelayTime = this.SS2DelayTime;
            sfp.SOSPositivePositionZeroWindow = this.SOSPositivePositionZeroWindow;
            sfp.SOSNegativePositionZeroWindow = this.SOSNegativePositionZeroWindow;
            return sfp;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(this, parameterDefinition, obj);
        }

        protected override void checkParameter(uint idx)
        {
            // For index 0 this is the delay times 1000; for the windows it is the rounded int
            // value.
            Int64 value = GetValueInSafetyUnit(idx);
            switch (idx)
            {
                case 0:  //SS2DelayTime
                    {
                        // Example: 0.25 gives 250, which is in range, and 0.05 gives 50, which
                        // fails the lower bound.
                        if (value < SS2DelayTimeMin || value > SS2DelayTimeMax)
                        {
                            throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + SS2DelayTimeMin.ToString() + " and lower " + SS2DelayTimeMax.ToString());
                        }
                        // Reached only for values of at least 100, so the remainder is never
                        // negative. For example, 0.255 gives 255, which is in range but leaves a
                        // remainder of 5 and throws, while 250 passes.
                        if (value % 10 > 0)
                        {
                            throw new ParametrizationException(this, idx, "Value must be dividable by 10");
                        }
                    }
                    break;

                case 1:  //SOSPositivePositionZeroWindow
                case 2:  //SOSNegativePositionZeroWindow
                    {
                        // The window getters already return ints, so this test cannot fail for a
                        // value that was read successfully.
                        if (value < SOSPositionZeroWindowMin || value > SOSPositionZeroWindowMax)
                        {
                            throw new ParametrizationException(this, idx, "Value is outside of range. Value must be greater " + SOSPositionZeroWindowMin.ToString() + " and lower " + SOSPositionZeroWindowMax.ToString());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        public Int64 GetValueInSafetyUnit(uint idx)
        {
            string sPropertySafetyID = string.Empty;
            // An idx of 3 or more throws IndexOutOfRangeException here. An unmatched name leaves
            // the ID empty, and the next call then throws "Unkown ID".
            String sProptertyName = parameterDefinition[idx].propertyName;
            if (!String.IsNullOrEmpty(sProptertyName))
            {
                if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SS2DelayTime))
                {
                    sPropertySafetyID = SS2DelayTimeID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SOSPositivePositionZeroWindow))
                {
                    sPropertySafetyID = SOSPositivePositionZeroWindowID;
                }
                else if (sProptertyName.Equals(DriveManagerParaNames.SafetyFunction_SOSNegativePositionZeroWindow))
                {
                    sPropertySafetyID = SOSNegativePositionZeroWindowID;
                }
            }

            return GetValueInSafetyUnit(sPropertySafetyID);
        }
        override public Int64 GetValueInSafetyUnit(String sPropertySafetyID)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SS2DelayTimeID))
                {
                    // Scales the delay to thousandths. Convert.ToInt64 rounds to nearest, so a
                    // tiny floating error such as 123.00000000000001 from 0.123 × 1000 still
                    // yields 123.
                    return Convert.ToInt64(this.SS2DelayTime * 1000, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (sPropertySafetyID.Equals(this.SOSPositivePositionZeroWindowID))
                {
                    // The getter has already rounded the window to an int, so this conversion only
                    // widens it.
                    return Convert.ToInt64(this.SOSPositivePositionZeroWindow, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (sPropertySafetyID.Equals(this.SOSNegativePositionZeroWindowID))
                {
                    return Convert.ToInt64(this.SOSNegativePositionZeroWindow, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
        virtual public void SetValueFromSafetyUnit(String sPropertySafetyID, Int64 nValue)
        {
            if (!String.IsNullOrEmpty(sPropertySafetyID))
            {
                if (sPropertySafetyID.Equals(this.SS2DelayTimeID))
                {
                    // Divides by 1000 and then passes through the rounding setter. For example,
                    // 250 becomes 0.25 and reads back as 250, and 1234 becomes 1.234.
                    this.SS2DelayTime = Convert.ToDouble(nValue) / 1000;
                }
                else if (sPropertySafetyID.Equals(this.SOSPositivePositionZeroWindowID))
                {
                    // Accepts any Int64 as a double, but a value outside the int range then makes
                    // the getter throw when it is read back.
                    this.SOSPositivePositionZeroWindow = Convert.ToDouble(nValue);
                }
                else if (sPropertySafetyID.Equals(this.SOSNegativePositionZeroWindowID))
                {
                    this.SOSNegativePositionZeroWindow = Convert.ToDouble(nValue);
                }
                else
                    throw new Exception("Unkown ID");
            }
            else
                throw new Exception("Unkown ID");
        }
    }
    #endregion
}
