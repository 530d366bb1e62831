/*
 * Describes terminal entries read from a terminal description XML through an XPathNavigator. The
 * TcTerminalType constructor takes one terminal element, copies its child values into string
 * fields, and then derives ecadtpye from the abbreviation, type and subType. groupName is left
 * empty for the caller to fill. sNameType and TcChannelVariable read a channel variable's
 * localized names, its inOut value and its type from that variable's element.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Tc2AIWrapper.SystemManager
{
    /// <summary>
    /// Being a struct, a default instance has null strings, which IsEmpty treats the same as empty
    /// ones.
    /// </summary>
    public struct TcTerminalType
    {
        /// <summary>
        /// A fresh instance with all seven strings set to "", so its IsEmpty is true.
        /// </summary>
        public static TcTerminalType Empty
        {
            get
            {
                TcTerminalType rtn = new TcTerminalType();
                rtn.type = "";
                rtn.subType = "";
                rtn.name = "";
                rtn.abbreviation = "";
                rtn.group = "";
                rtn.groupName = "";
                rtn.ecadtpye = "";
                return rtn;
            }
        }
        /// <summary>
        /// True only when all seven strings are null or "". A field holding just spaces counts as
        /// filled.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if ((type == null || type == "")
                    && (subType == null || subType == "")
                    && (name == null || name == "")
                    && (abbreviation == null || abbreviation == "")
                    && (ecadtpye == null || ecadtpye == "")
                    && (group == null || group == "")
                    && (groupName == null || groupName == ""))
                {
                    return true;
                }
                return false;
            }
        }
        public String type;
        public String subType;
        public String name;
        public String abbreviation;
        public String group;
        public String groupName;
        public String ecadtpye;
        /// <summary>
        /// Gives "name...&lt;ecadtpye&gt;" when both are set, and the default struct text
        /// otherwise.
        /// </summary>
        public override string ToString()
        {
            if (name != null && name != "" && ecadtpye != null && ecadtpye != "")
            {
                return string.Format("{0}...<{1}>", name, ecadtpye);
            }
            else
            {
                return base.ToString();
            }
        }
        /// <summary>
        /// Reads only the direct element children, and when an element repeats, the last one wins.
        /// name comes only from a name element whose LcId attribute, looked up in that element's
        /// own namespace, is 1033. subTypeSrcEleName picks the element that supplies subType, with
        /// "" meaning subType. With null no element matches, so subType stays "".
        /// </summary>
        public TcTerminalType(XPathNavigator nav, String subTypeSrcEleName)
        {
            type = "";
            subType = "";
            name = "";
            abbreviation = "";
            group = "";
            groupName = "";

            XPathNodeIterator termItr = nav.SelectChildren(XPathNodeType.Element);
            while (termItr.MoveNext())
            {
                if (termItr.Current.LocalName == "name" && termItr.Current.GetAttribute("LcId", termItr.Current.NamespaceURI) == "1033")
                {
                    name = termItr.Current.Value;
                }
                if (termItr.Current.LocalName == "type")
                {
                    type = termItr.Current.Value;
                }
                if (subTypeSrcEleName != "")
                {
                    if (termItr.Current.LocalName == subTypeSrcEleName)
                    {
                        subType = termItr.Current.Value;
                    }
                }
                else
                {
                    if (termItr.Current.LocalName == "subType")
                    {
                        subType = termItr.Current.Value;
                    }
                }
                if (termItr.Current.LocalName == "abbreviation")
                {
                    abbreviation = termItr.Current.Value;
                }
                if (termItr.Current.LocalName == "group")
                {
                    group = termItr.Current.Value;
                }
            }
            // A struct constructor must assign every field before it can call an instance method,
            // so ecadtpye gets this value first. Each branch of _SetEcadType then overwrites it.
            ecadtpye = abbreviation;
            _SetEcadType();
        }

        /// <summary>
        /// Picks a prefix from the upper-cased abbreviation, appends type, and adds "-subType"
        /// unless subType is the string "0". Branch order matters: CP is handled inside the C
        /// branch. The Ix prefix is written in mixed case, and the last branch always adds the
        /// subType. Example: abbreviation "KLx", type "1234" and subType "5" give "KL1234-5", or
        /// "KL1234" when subType is "0". Abbreviation "X1", type "7" and subType "0" give "7-0".
        /// </summary>
        private void _SetEcadType()
        {
            if (abbreviation.ToUpper().StartsWith("KL"))
            {
                ecadtpye = "KL" + type;
                if (subType != "0")
                {
                    ecadtpye = ecadtpye + "-" + subType.ToString();
                }
            }
            else if (abbreviation.ToUpper().StartsWith("IX"))
            {
                ecadtpye = "Ix" + type;
                if (subType != "0")
                {
                    ecadtpye = ecadtpye + "-" + subType;
                }
            }
            else if (abbreviation.ToUpper().StartsWith("C"))
            {
                if (abbreviation.ToUpper().StartsWith("CP"))
                {
                    ecadtpye = "CP" + type;
                    if (subType != "0")
                    {
                        ecadtpye = ecadtpye + "-" + subType;
                    }
                }
                else
                {
                    ecadtpye = "C" + type;
                    if (subType != "0")
                    {
                        ecadtpye = ecadtpye + "-" + subType;
                    }
                }
            }
            else if (abbreviation.ToUpper().StartsWith("KM"))
            { //KMxxx-xxx
                ecadtpye = "KM" + type;
                if (subType != "0")
                {
                    ecadtpye = ecadtpye + "-" + subType;
                }
            }
            else if (abbreviation.ToUpper().StartsWith("SCA"))
            { //SCAxxx-xxx
                ecadtpye = "SCA" + type;
                if (subType != "0")
                {
                    ecadtpye = ecadtpye + "-" + subType;
                }
            }
            else // Other terminal types
            {
                ecadtpye = type + "-" + subType;
            }
        }
    }
    /// <summary>
    /// Pairs a locale id with the text given for it.
    /// </summary>
    struct sNameType
    {
        public Int32 LcId;
        public String Text;
        public sNameType(Int32 lcId, String text)
        {
            this.LcId = lcId;
            this.Text = text;
        }
    }
    /// <summary>
    /// names stays null until a name child with an integer LcId is found, and names without one are
    /// skipped. The inOut and type child elements must be present, since their values are read
    /// directly.
    /// </summary>
    class TcChannelVariable
    {
        public String Array;
        public List<sNameType> names = null;
        public Int32 inOut;
        Int32 size;
        Int32 offs;
        public String type;
        public TcChannelVariable(XPathNavigator nav)
        {
            // GetAttribute gives "" when the attribute is missing.
            this.Array = nav.GetAttribute("Array", "");
            {
                XPathNodeIterator itr = nav.Select("name");
                // Count fixes the number of steps, and MoveNext advances the iterator once on
                // each.
                for (int i = 0; i < itr.Count; i++)
                {
                    itr.MoveNext();
                    int lcId = 0;
                    if (Int32.TryParse(itr.Current.GetAttribute("LcId", ""), out lcId))
                    {
                        sNameType name = new sNameType(lcId, itr.Current.Value);
                        if (null == this.names)
                        {
                            this.names = new List<sNameType>();
                        }
                        this.names.Add(name);
                    }
                }
            }
            inOut = nav.SelectSingleNode("inOut").ValueAsInt;
            type = nav.SelectSingleNode("type").Value;
        }
    }
}
