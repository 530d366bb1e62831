/*
 * Gives one shared view of the terminal description file and answers lookups against it with
 * XPath. The private constructor loads TcTerminals.xml from the install path, or
 * TcTerminals210.xml when that is missing, and every method then queries the same navigator.
 * Terminals can be looked up by numeric type and subType, with subTypeBC as the fallback element,
 * or by abbreviation. The full list is built once on demand and joined with group descriptions.
 * Results reuse TcTerminalType, whose naming rules GetTerminalName repeats from numeric values.
 */
using CalreTra.TcBaseData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

namespace Tc2AIWrapper.SystemManager
{
    public class TcTerminals
    {
        /// <summary>
        /// Created by the static initializer when the class is first used. If the file can't be
        /// loaded, the exception surfaces as a TypeInitializationException and the class can't be
        /// used afterwards.
        /// </summary>
        private static TcTerminals self = new TcTerminals();
        public static TcTerminals Instance
        {
            get
            {
                return self;
            }
        }
        private XPathNavigator nav;
        private XPathDocument xpathDoc;
        private TcTerminals()
        {
            String tc2Path = TcRegistry.Tc2InstallPath;

            String path = Path.Combine(tc2Path, @"Io\TcTerminals.xml");
            // If neither file exists, XPathDocument throws for the fallback path.
            if (!File.Exists(path))
            {
                path = Path.Combine(tc2Path, @"Io\TcTerminals210.xml");
            }
            xpathDoc = new XPathDocument(path);
            nav = xpathDoc.CreateNavigator();
        }

        /// <summary>
        /// Looks for terminals with this type and subType, then with subTypeBC. Only a single match
        /// yields a name; none or several give "". The name is built from the numeric arguments,
        /// and only the stored abbreviation's prefix is used. Example: type 1234, subType 5 and an
        /// abbreviation starting KL give "KL1234-5", and subType 0 gives "KL1234". An unrecognised
        /// prefix with subType 0 gives "1234-0".
        /// </summary>
        public String GetTerminalName(UInt32 type, UInt32 subType)
        {
            // XPath compares the type and subType child values as numbers here, so their text must
            // convert to the same number.
            String selectXpath = "/terminalDescriptions/terminals/terminal[type=" + type.ToString() + " and subType=" + subType.ToString() + "]/abbreviation";
            XPathNodeIterator itr = nav.Select(selectXpath);

            if (itr.Count == 0)
            {
                selectXpath = "/terminalDescriptions/terminals/terminal[type=" + type.ToString() + " and subTypeBC=" + subType.ToString() + "]/abbreviation";
                itr = nav.Select(selectXpath);
            }
            if (itr.Count == 1)
            {
                itr.MoveNext();
                String abbrev = itr.Current.Value;
                if (abbrev.ToUpper().StartsWith("KL"))
                {
                    String name = "KL" + type.ToString();
                    if (subType != 0)
                    {
                        name = name + "-" + subType.ToString();
                    }
                    return name;
                }
                else if (abbrev.ToUpper().StartsWith("IX"))
                {
                    String name = "Ix" + type.ToString();
                    if (subType != 0)
                    {
                        name = name + "-" + subType.ToString();
                    }
                    return name;
                }
                else if (abbrev.ToUpper().StartsWith("C"))
                {
                    if (abbrev.ToUpper().StartsWith("CP"))
                    {
                        String name = "CP" + type.ToString();
                        if (subType != 0)
                        {
                            name = name + "-" + subType.ToString();
                        }
                        return name;
                    }
                    else
                    {
                        String name = "C" + type.ToString();
                        if (subType != 0)
                        {
                            name = name + "-" + subType.ToString();
                        }
                        return name;
                    }
                }
                else if (abbrev.ToUpper().StartsWith("KM"))
                { //KMxxx-xxx
                    String name = "KM" + type.ToString();
                    if (subType != 0)
                    {
                        name = name + "-" + subType.ToString();
                    }
                    return name;
                }
                else if (abbrev.ToUpper().StartsWith("SCA"))
                { //SCAxxx-xxx
                    String name = "SCA" + type.ToString();
                    if (subType != 0)
                    {
                        name = name + "-" + subType.ToString();
                    }
                    return name;
                }
                else // Other terminal types
                {
                    return type.ToString() + "-" + subType.ToString();
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Upper-cases the input but writes a leading IX back as Ix, then does an exact,
        /// case-sensitive XPath match on abbreviation. Unless exactly one terminal matches, it
        /// returns the default struct, whose fields are null and whose IsEmpty is true.
        /// </summary>
        public TcTerminalType GetTerminalFromAbbreviation(String abbrev)
        {
            TcTerminalType result = new TcTerminalType();
            abbrev = abbrev.ToUpper();
            if (abbrev.StartsWith("IX"))
            {
                abbrev = "Ix" + abbrev.Remove(0, 2);
            }
            String selectXpath = "/terminalDescriptions/terminals/terminal[abbreviation=\"" + abbrev + "\"]";
            XPathNodeIterator itr = nav.Select(selectXpath);

            if (itr.Count == 1)
            {
                itr.MoveNext();
                result = new TcTerminalType(itr.Current, "");
            }
            return result;
        }
        /// <summary>
        /// Filled on first access. If the file has no terminal elements it stays null, so each
        /// access scans again and returns null.
        /// </summary>
        private List<TcTerminalType> allTcTerminalTypes = null;
        public List<TcTerminalType> AllTcTerminalTypes
        {
            get
            {
                if (null == allTcTerminalTypes)
                {
                    FillAllTcTerminalTypes();
                }
                return allTcTerminalTypes;
            }
        }
        /// <summary>
        /// Maps each group's name to its desc with LcId 1033. Groups without a name are skipped, a
        /// later desc replaces an earlier one, and a repeated group name makes Add throw.
        /// </summary>
        private Dictionary<String, String> GetGroupDescriptionDic()
        {
            Dictionary<string, string> resultdic = new Dictionary<string, string>();
            String selectXpath = "/terminalDescriptions/groups/group";
            XPathNodeIterator itr = nav.Select(selectXpath);

            while (itr.MoveNext())
            {
                XPathNodeIterator eleItr = itr.Current.SelectChildren(XPathNodeType.Element);
                String nameValue = "";
                String descValue = "";
                while (eleItr.MoveNext())
                {
                    if (eleItr.Current.LocalName == "name")
                    {
                        nameValue = eleItr.Current.Value;
                    }
                    if (eleItr.Current.LocalName == "desc" && eleItr.Current.GetAttribute("LcId", eleItr.Current.NamespaceURI) == "1033")
                    {
                        descValue = eleItr.Current.Value;
                    }
                }
                if (nameValue != "")
                {
                    resultdic.Add(nameValue, descValue);
                }
            }
            return resultdic;
        }
        /// <summary>
        /// groupName is set on the local copy before Add, because TcTerminalType is a struct and a
        /// later change to term would not reach the stored item. Terminals whose group has no
        /// description keep groupName as "".
        /// </summary>
        private void FillAllTcTerminalTypes()
        {
            Dictionary<String, String> groupDescDic = GetGroupDescriptionDic();
            String selectXpath = "/terminalDescriptions/terminals/terminal";
            XPathNodeIterator itr = nav.Select(selectXpath);

            while (itr.MoveNext())
            {
                TcTerminalType term = new TcTerminalType(itr.Current, "");
                if (term.group != null && term.group != "")
                {
                    String groupDesc = "";
                    if (groupDescDic.TryGetValue(term.group, out groupDesc))
                    {
                        term.groupName = groupDesc;
                    }
                }
                if (null == allTcTerminalTypes)
                {
                    allTcTerminalTypes = new List<TcTerminalType>();
                }
                allTcTerminalTypes.Add(term);
            }
        }
        /// <summary>
        /// type and subType are inserted into the XPath text as they stand. A single match on
        /// subType, or failing that on subTypeBC, is returned alone, with subType read from the
        /// element that matched. Otherwise, whether none or several matched, every terminal of that
        /// type is returned with subType taken from its subType element, and the list may be empty.
        /// The items are boxed TcTerminalType values.
        /// </summary>
        public System.Collections.ArrayList GetAllPossibleTerminals(string type, string subType)
        {
            string sourceSubTypeEleName = "subType";
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            // 1st: find typeName by type/subType
            String selectXpath = "/terminalDescriptions/terminals/terminal[type=" + type + " and subType=" + subType + "]";
            XPathNodeIterator itr = nav.Select(selectXpath);

            if (itr.Count == 0)
            {
                sourceSubTypeEleName = "subTypeBC";
                selectXpath = "/terminalDescriptions/terminals/terminal[type=" + type + " and subTypeBC=" + subType + "]";
                itr = nav.Select(selectXpath);
            }
            if (itr.Count == 1)
            {
                itr.MoveNext();
                TcTerminalType term = new TcTerminalType(itr.Current, sourceSubTypeEleName);
                result.Add(term);
                return result;
            }
            // 2nd: find typeName by type only
            selectXpath = "/terminalDescriptions/terminals/terminal[type=" + type + "]";
            itr = nav.Select(selectXpath);
            while (itr.MoveNext())
            {
                TcTerminalType term = new TcTerminalType(itr.Current, "");
                result.Add(term);
            }
            return result;
        }
    }
}
