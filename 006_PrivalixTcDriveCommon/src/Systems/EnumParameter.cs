namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.Unit;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Parameter class for enumeration parameters. Processes all values as indexed int values. <br />
    /// Use enumerations writing and parsing using <see cref="EnumParameterDefinition"/> to implement 
    /// writing and parsing enumerations as string. The preferred enumeration definition format is
    /// defined in parameter definition as string array. All values have to include index and string 
    /// enumeration definition. External files have to use this format. The internal indefinition 
    /// convention is defined in TC3 and is to be switched from internal to external indefinition
    /// (XmlDict) <see cref="SetXmlValue"/> here in case of indefinition is used.
    /// </summary>
    public class EnumParameter : Parameter
    {
        /// <summary>
        /// Zero-based index into Def.EnumTexts, so 0 always selects the first text.
        /// </summary>
        private int enumVal;

        internal EnumParameter(ParameterDefinition def)
            : base(def)
        {
            enumVal = 0;
        }

        protected override bool ParameterUsesUnits
        {
            get { return false; }
        }

        private EnumParameterDefinition Def
        {
            get { return (EnumParameterDefinition)Definition; }
        }

        public override double Value
        {
            get
            {
                return enumVal;
            }
            set
            {
                // Checked before truncation, so 2.5 with three texts passes and is stored as 2,
                // while -0.5 is rejected.
                if (Def.EnumTexts.Count <= value || value < 0)
                {
                    throw new IndexOutOfRangeException("Cannot set the enumeration to the value " + ((int)value) + ". Value is out of range.");
                }
                enumVal = (int)value;
            }
        }

        public override int IntValue
        {
            get
            {
                return enumVal;
            }
            set
            {
                if (Def.EnumTexts.Count <= value || value < 0)
                {
                    throw new IndexOutOfRangeException("Cannot set the enumeration to the value " + (value) + ". Value is out of range.");
                }
                enumVal = value;
            }
        }

        /// <summary>
        /// Get the enumeration text of the enumeration value.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            // enumVal is kept in range by the setters, so null is returned only if EnumTexts is
            // shorter than the stored index.
            if (Def.EnumTexts.Count > enumVal)
            {
                return Def.EnumTexts[enumVal];
            }
            return null;
        }

        /// <summary>
        /// Sets the enumeration set from text. Case insensitive search.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Is thrown if enumeration text cannot be found. Only defined enumeration texts are allowed!</exception>
        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            // Null or empty text leaves the current value unchanged and throws nothing.
            if (!string.IsNullOrEmpty(text))
            {
                string search = text.ToLower();
                // Matching ignores case, and the first match wins if texts differ only in case.
                int newEnum = Def.EnumTexts.FindIndex(y => y.ToLower().Equals(search));
                if (newEnum >= 0)
                {
                    enumVal = newEnum;
                }
                else
                {
                    // check with substitute enum text
                    string subst = null;
                    // A case-insensitive key is searched for, and its value is lowered.
                    if (Def.SubstituteEnumTexts != null)
                    {
                        var sub2 = Def.SubstituteEnumTexts.Where(z => z.Key.ToLower().Equals(search)).FirstOrDefault();
                        if (!sub2.Equals(default(KeyValuePair<string, string>)))
                        {
                            // Lowered, because the lookup below compares against lowered enum
                            // texts.
                            subst = sub2.Value.ToLower();
                        }
                    }
                    // if we found subst, check if subst exists in the list
                    if (subst != null)
                    {
                        // subst was lowered above, so it compares against the lowered enum texts.
                        newEnum = Def.EnumTexts.FindIndex(y => y.ToLower().Equals(subst));
                        if (newEnum >= 0)
                        {
                            enumVal = newEnum;
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("Cannot set the enumeration to the value " + text + ". Is unknown.");
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("Cannot set the enumeration to the value " + text + ". Is unknown.");
                    }

                }
            }
        }

        public override object ObjectValue
        {
            get
            {
                return enumVal;
            }
            set
            {
                base.ObjectValue = value;
            }
        }
        
        public override void SetXmlValue(string xml)
        {
            // replace the xml value into the original enum value
            string newXml = null; 
            // XmlDict maps the external XML code to the internal enum text; values with no entry
            // are used as they are.
            if (Def.XmlDict != null && Def.XmlDict.TryGetValue(xml, out newXml))
            {
                xml = newXml;
            }
            // Parsed with the case-insensitive text search, so an unknown code throws
            // ArgumentOutOfRangeException.
            SetTextValue(xml);
        }

        protected override string GetXmlValue()
        {
            // get the xmlCode (external convention of the enumeration value)
            if (Def.XmlDict != null && Def.EnumTexts.Count > enumVal)
            {
                string tmp = Def.EnumTexts[enumVal];
                // Reverse lookup from enum text to XML code; if several codes map to the same
                // text, the first one wins.
                var pair1 = Def.XmlDict.Where(x => x.Value == tmp).FirstOrDefault();
                // FirstOrDefault on a KeyValuePair gives a null key when nothing matches, and that
                // is treated as not found.
                if (pair1.Key != null)
                {
                    return pair1.Key;
                }
            }
            // if not exists use default
            return base.GetXmlValue();
        }
    }
}
