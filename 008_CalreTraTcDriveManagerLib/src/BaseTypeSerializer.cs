/*
 * Converts drive data-sheet records (motors, brakes, feedback devices, brake resistors and their
 * parameters) to and from LINQ to XML elements, and copies them, all as extension methods on the
 * record types. Each writer, GetXElement, emits a fixed set of child elements or attributes. Each
 * reader, ReadXml, fills an existing instance and skips anything absent, so those fields keep
 * their prior values. Composite records hand their parts to the matching methods: a parameter
 * writes its comment through the NameType methods and its values through the data or table
 * methods. Enum text is read through ParseEnumFromXmlText or TryParseEnumFromXmlText, which accept
 * member names, numeric text and the names DMUtil.GetXmlEnumName returns. Clone and CopyTo build
 * or overwrite copies, and the CoE and SoE init-command types are only read, never written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Static host for the extension methods; it has no fields, so each call depends only on the
    /// objects passed to it.
    /// </summary>
    public static class BaseTypeSerializer
    {
        /// <summary>
        /// Writes the text as element content and adds an LcId attribute only when LcId is
        /// non-empty, so a null and an empty LcId both produce a bare element.
        /// </summary>
        public static XElement GetXElement(this NameType nt, string eleName)
        {
            var xele = new XElement(eleName, nt.Value);
            if (!String.IsNullOrEmpty(nt.LcId))
            {
                xele.Add(new XAttribute("LcId", nt.LcId));
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing NameType, and a null element changes nothing. Value takes the
        /// element's whole text, which for an element with children is their concatenated text.
        /// </summary>
        public static void ReadXml(this NameType nt, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                nt.Value = xeleThis.Value;
                // LcId is overwritten only when the attribute exists, so a reused instance keeps
                // an earlier LcId if the new element has none.
                var xaLcId = xeleThis.Attribute("LcId");
                if (xaLcId != null)
                {
                    nt.LcId = xaLcId.Value;
                }
            }
        }

        /// <summary>
        /// Writes only the header fields as child elements, in a fixed order; Comment, Parameter
        /// and IsOwnParametersFilled are not written, so a round trip through this element and
        /// ReadXml does not carry them. A null string field yields an empty element, which ReadXml
        /// reads back as an empty string, not null.
        /// </summary>
        public static XElement GetXElement(this DSMotorType dsmotor, string eleName)
        {
            var xele = new XElement(eleName);

            xele.Add(new XElement("SchemaVersion", dsmotor.SchemaVersion));
            xele.Add(new XElement("DataVersion", dsmotor.DataVersion));
            xele.Add(new XElement("OrderCode", dsmotor.OrderCode));
            xele.Add(new XElement("GroupType", dsmotor.GroupType));
            xele.Add(new XElement("ElectricMotorType", dsmotor.ElectricMotorType));
            xele.Add(new XElement("MotorfeedbackType", dsmotor.MotorfeedbackType));
            xele.Add(new XElement("MotorbrakeType", dsmotor.MotorbrakeType));
            xele.Add(new XElement("AssemblyType", dsmotor.AssemblyType));
            xele.Add(new XElement("VendorName", dsmotor.VendorName));
            // XElement writes booleans as "true" or "false", both of which XmlConvert.ToBoolean
            // accepts on the read side.
            xele.Add(new XElement("IsAc", dsmotor.IsAc));
            // ConstructType is written as its integer value, not its name; ParseEnumFromXmlText
            // accepts that because Enum.TryParse parses numeric text, so "2" reads back as the
            // member whose value is 2.
            xele.Add(new XElement("ConstructType", (int)dsmotor.ConstructType));
            xele.Add(new XElement("IsPrivalixMotorShaftSpeicified", dsmotor.IsPrivalixMotorShaftSpeicified));

            // ShaftType is optional: when it is null no element is written, and ReadXml then
            // leaves the target's ShaftType as it was.
            if (dsmotor.ShaftType != null)
            {
                // The shaft is stored as the integer Value of the helper enumeration object;
                // ReadXml rebuilds it with EnumerationFlag.FromValue from the same number parsed
                // as UInt32.
                xele.Add(new XElement("ShaftType", (int)((Privalix.TcDriveCommon.Helper.Enumeration)dsmotor.ShaftType).Value));
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing motor record field by field; a missing element leaves its field
        /// unchanged and a null element changes nothing. Malformed boolean or numeric text makes
        /// XmlConvert throw, and fields assigned before that point stay assigned.
        /// </summary>
        public static void ReadXml(this DSMotorType dsmotor, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                // Each string element is copied as raw text, without trimming or validation, so an
                // empty element sets the field to an empty string.
                XElement xele = xeleThis.Element("SchemaVersion");
                if (xele != null)
                {
                    dsmotor.SchemaVersion = xele.Value;
                }

                xele = xeleThis.Element("DataVersion");
                if (xele != null)
                {
                    dsmotor.DataVersion = xele.Value;
                }

                xele = xeleThis.Element("OrderCode");
                if (xele != null)
                {
                    dsmotor.OrderCode = xele.Value;
                }

                xele = xeleThis.Element("GroupType");
                if (xele != null)
                {
                    dsmotor.GroupType = xele.Value;
                }

                xele = xeleThis.Element("ElectricMotorType");
                if (xele != null)
                {
                    dsmotor.ElectricMotorType = xele.Value;
                }

                xele = xeleThis.Element("MotorfeedbackType");
                if (xele != null)
                {
                    dsmotor.MotorfeedbackType = xele.Value;
                }

                xele = xeleThis.Element("MotorbrakeType");
                if (xele != null)
                {
                    dsmotor.MotorbrakeType = xele.Value;
                }

                xele = xeleThis.Element("AssemblyType");
                if (xele != null)
                {
                    dsmotor.AssemblyType = xele.Value;
                }

                xele = xeleThis.Element("VendorName");
                if (xele != null)
                {
                    dsmotor.VendorName = xele.Value;
                }

                // IsAc must be read before the ConstructType fallback below, because that fallback
                // branches on it; reading it later would make legacy data use whatever IsAc the
                // instance held before.
                xele = xeleThis.Element("IsAc");
                if (xele != null)
                {
                    dsmotor.IsAc = XmlConvert.ToBoolean(xele.Value);
                }

                // Data that has a ConstructType element is read directly; data without it goes
                // through the fallback, which derives the type from the separate IsSynchronous and
                // IsRotary flags.
                XElement xele0 = xeleThis.Element("ConstructType");
                if (xele0 != null)
                {
                    dsmotor.ConstructType = ParseEnumFromXmlText<ConstrTypeType>(xele0.Value);
                }
                else
                {
                    // previous rotary drive data, fill ConstructType
                    var isSynchronous = true;
                    // Both flags default to true when their elements are missing, so a legacy
                    // record with neither flag maps to SyncRot.
                    var isRotary = true;
                    xele = xeleThis.Element("IsSynchronous");
                    if (xele != null)
                    {
                        isSynchronous = XmlConvert.ToBoolean(xele.Value);
                    }
                    xele = xeleThis.Element("IsRotary");
                    if (xele != null)
                    {
                        isRotary = XmlConvert.ToBoolean(xele.Value);
                    }
                    if (dsmotor.IsAc)
                    {
                        // For AC motors all four flag combinations map one to one. For example,
                        // IsSynchronous false with IsRotary missing (so true) gives AsyncRot, and
                        // IsSynchronous true with IsRotary false gives SyncLin.
                        dsmotor.ConstructType = isSynchronous ? (isRotary ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin) : (isRotary ? ConstrTypeType.AsyncRot : ConstrTypeType.AsyncLin);
                    }
                    else
                    {
                        // Non-AC motors have only two outcomes: both flags true gives SyncRot, and
                        // any other combination, such as IsSynchronous true with IsRotary false,
                        // gives BLDCRot.
                        dsmotor.ConstructType = isSynchronous & isRotary ? ConstrTypeType.SyncRot : ConstrTypeType.BLDCRot;
                    }

                }

                xele = xeleThis.Element("IsPrivalixMotorShaftSpeicified");
                if (xele != null)
                {
                    dsmotor.IsPrivalixMotorShaftSpeicified = XmlConvert.ToBoolean(xele.Value);
                }

                xele = xeleThis.Element("ShaftType");
                if (xele != null)
                {
                    // XmlConvert.ToUInt32 throws on negative or fractional text such as "-1" or
                    // "1.5", so the shaft value must be a non-negative integer.
                    dsmotor.ShaftType = Privalix.TcDriveCommon.Helper.EnumerationFlag<PrivalixMotorShaft>.FromValue(XmlConvert.ToUInt32(xele.Value));
                }

            }
        }

        /// <summary>
        /// Builds a new motor record with every field copied. Comment entries go through
        /// NameType.Clone and parameters through the DSParameterType Clone in this class, so the
        /// clone gets its own arrays; null arrays stay null. Unlike GetXElement, this also carries
        /// Comment, Parameter and IsOwnParametersFilled.
        /// </summary>
        public static DSMotorType Clone(this DSMotorType dsmotor)
        {
            var clone = new DSMotorType();
            clone.AssemblyType = dsmotor.AssemblyType;
            if (dsmotor.Comment != null)
            {
                clone.Comment = new NameType[dsmotor.Comment.Length];
                for (var i = 0; i < dsmotor.Comment.Length; i++)
                {
                    clone.Comment[i] = dsmotor.Comment[i].Clone();
                }
            }
            clone.ElectricMotorType = dsmotor.ElectricMotorType;
            clone.GroupType = dsmotor.GroupType;
            clone.IsAc = dsmotor.IsAc;
            clone.IsPrivalixMotorShaftSpeicified = dsmotor.IsPrivalixMotorShaftSpeicified;
            clone.IsOwnParametersFilled = dsmotor.IsOwnParametersFilled;
            clone.ConstructType = dsmotor.ConstructType;
            clone.MotorbrakeType = dsmotor.MotorbrakeType;
            clone.MotorfeedbackType = dsmotor.MotorfeedbackType;
            clone.OrderCode = dsmotor.OrderCode;
            if (dsmotor.Parameter != null)
            {
                clone.Parameter = new DSParameterType[dsmotor.Parameter.Length];
                for (var i = 0; i < dsmotor.Parameter.Length; i++)
                {
                    // Each parameter is copied through the DSParameterType overload, which in turn
                    // copies its data and tables into fresh objects.
                    clone.Parameter[i] = Clone(dsmotor.Parameter[i]);
                }
            }
            clone.ShaftType = dsmotor.ShaftType;
            clone.VendorName = dsmotor.VendorName;
            clone.DataVersion = dsmotor.DataVersion;
            clone.SchemaVersion = dsmotor.SchemaVersion;

            return clone;
        }

        /// <summary>
        /// Writes the three brake fields as child elements. BrakeType is an enum, so XElement
        /// writes its member name, which ReadXml parses back through ParseEnumFromXmlText.
        /// </summary>
        public static XElement GetXElement(this DSBrakeType dsbrake, string eleName)
        {
            var xele = new XElement(eleName);

            xele.Add(new XElement("OrderCode", dsbrake.OrderCode));
            xele.Add(new XElement("MountedMotorOrderCode", dsbrake.MountedMotorOrderCode));
            xele.Add(new XElement("BrakeType", dsbrake.BrakeType));

            return xele;
        }

        /// <summary>
        /// Fills an existing brake record and leaves fields whose elements are missing unchanged.
        /// An unrecognised BrakeType text yields the enum's zero value, because
        /// ParseEnumFromXmlText falls back to what Enum.TryParse leaves on failure.
        /// </summary>
        public static void ReadXml(this DSBrakeType dsbrake, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xele = xeleThis.Element("OrderCode");
                if (xele != null)
                {
                    dsbrake.OrderCode = xele.Value;
                }

                xele = xeleThis.Element("MountedMotorOrderCode");
                if (xele != null)
                {
                    dsbrake.MountedMotorOrderCode = xele.Value;
                }

                xele = xeleThis.Element("BrakeType");
                if (xele != null)
                {
                    dsbrake.BrakeType = ParseEnumFromXmlText<BrakeTypeType>(xele.Value);
                }
            }
        }


        /// <summary>
        /// Writes the value as element text with a type attribute that is always present.
        /// unitPrefix appears only when non-zero, and each SI unit only when it is not none,
        /// written as an integer; reading back into a fresh instance therefore relies on that
        /// instance's defaults for the omitted attributes.
        /// </summary>
        public static XElement GetXElement(this ParameterTypeData paraData, string eleName = "Data")
        {
            var xele = new XElement(eleName, paraData.Value);
            xele.Add(new XAttribute("type", paraData.type));

            if (paraData.unitPrefix != 0)
            {
                xele.Add(new XAttribute("unitPrefix", paraData.unitPrefix));
            }
            if (paraData.unitSiNumerator != DataSheetDataUnitType.none)
            {
                // The unit is cast to int before it becomes attribute text; the reader accepts the
                // number because Enum.TryParse parses numeric strings.
                xele.Add(new XAttribute("unitSiNumerator", (int)paraData.unitSiNumerator));
            }
            if (paraData.unitSiDenominator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiDenominator", (int)paraData.unitSiDenominator));
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing data record from its text and attributes. Unlike the DataType reader
        /// below, it does not set the *Specified flags when an attribute is present, so those flags
        /// keep their previous values.
        /// </summary>
        public static void ReadXml(this ParameterTypeData paraData, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                paraData.Value = xeleThis.Value;
                var xa = xeleThis.Attribute("type");
                if (xa != null)
                {
                    paraData.type = ParseEnumFromXmlText<DataTypeType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitPrefix");
                if (xa != null)
                {
                    // XmlConvert.ToInt32 throws on text such as "1.0". The exception propagates to
                    // the caller; inside DSParameterType.ReadXml it is caught and becomes a false
                    // result.
                    paraData.unitPrefix = XmlConvert.ToInt32(xa.Value);
                }
                xa = xeleThis.Attribute("unitSiNumerator");
                if (xa != null)
                {
                    paraData.unitSiNumerator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitSiDenominator");
                if (xa != null)
                {
                    paraData.unitSiDenominator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                }
            }
        }

        /// <summary>
        /// Writes the table attributes the same way as the single-value writer, then one item
        /// element per array entry in array order. A null item array writes no items, and XElement
        /// formats each double in XML form, e.g. 0.5 as "0.5".
        /// </summary>
        public static XElement GetXElement(this ParameterTypeDataTable paraDT, string eleName = "DataTable")
        {
            var xele = new XElement(eleName);
            xele.Add(new XAttribute("type", paraDT.type));
            if (paraDT.unitPrefix != 0)
            {
                xele.Add(new XAttribute("unitPrefix", paraDT.unitPrefix));
            }
            if (paraDT.unitSiNumerator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiNumerator", (int)paraDT.unitSiNumerator));
            }
            if (paraDT.unitSiDenominator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiDenominator", (int)paraDT.unitSiDenominator));
            }
            if (paraDT.item != null)
            {
                foreach (var item in paraDT.item)
                {
                    xele.Add(new XElement("item", item));
                }
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing table; its attributes are handled as in the single-value reader,
        /// without touching the *Specified flags.
        /// </summary>
        public static void ReadXml(this ParameterTypeDataTable paraDT, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xa = xeleThis.Attribute("type");
                if (xa != null)
                {
                    paraDT.type = ParseEnumFromXmlText<DataTypeType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitPrefix");
                if (xa != null)
                {
                    paraDT.unitPrefix = XmlConvert.ToInt32(xa.Value);
                }
                xa = xeleThis.Attribute("unitSiNumerator");
                if (xa != null)
                {
                    paraDT.unitSiNumerator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitSiDenominator");
                if (xa != null)
                {
                    paraDT.unitSiDenominator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                }

                var xel = xeleThis.Elements("item");
                if (xel != null)
                {
                    var lst = new List<Double>();
                    foreach (var xele in xel)
                    {
                        lst.Add(XmlConvert.ToDouble(xele.Value));
                    }
                    if (lst.Count > 0) paraDT.item = lst.ToArray();
                }
            }
        }

        /// <summary>
        /// Makes a new parameter with its own copies. Data and each DataTable entry are built
        /// through CopyTo into fresh objects, so table item arrays are copied, not shared. Comment
        /// is copied through NameType.Clone, and null members stay null.
        /// </summary>
        public static DSParameterType Clone(this DSParameterType dspara)
        {
            var ret = new DSParameterType();
            if (dspara.Comment != null)
            {
                ret.Comment = dspara.Comment.Clone();
            }
            if (dspara.Data != null)
            {
                ret.Data = Clone(dspara.Data);
            }
            if (dspara.DataTable != null)
            {
                ret.DataTable = new ParameterTypeDataTable[dspara.DataTable.Length];
                for (var i = 0; i < dspara.DataTable.Length; ++i)
                {
                    ret.DataTable[i] = Clone(dspara.DataTable[i]);
                }
            }
            ret.Name = dspara.Name;
            return ret;
        }

        /// <summary>
        /// Overwrites the target with the source and reuses the target's existing sub-objects where
        /// it can, so other holders of those objects see the new values. Nothing happens when
        /// either side is null.
        /// </summary>
        public static void CopyTo(this DSParameterType srcParaData, DSParameterType tgtParaData)
        {
            if (srcParaData != null && tgtParaData != null)
            {
                tgtParaData.Name = srcParaData.Name;
                // A null source Comment leaves the target's Comment as it was, whereas a null
                // source Data or DataTable below clears the target's.
                if (srcParaData.Comment != null)
                {
                    tgtParaData.Comment = srcParaData.Comment.Clone();
                }

                if (srcParaData.Data != null)
                {
                    // If the target already has a Data object it is updated in place; otherwise a
                    // fresh clone is attached.
                    if (tgtParaData.Data == null)
                    {
                        tgtParaData.Data = Clone(srcParaData.Data);
                    }
                    else
                    {
                        CopyTo(srcParaData.Data, tgtParaData.Data);
                    }
                }
                else
                {
                    tgtParaData.Data = null;
                }
                if (srcParaData.DataTable != null)
                {
                    // Tables are updated element by element only when both arrays have the same
                    // length. For example, a source of 2 tables copies into a target's 2 existing
                    // objects, but a target holding 3 tables gets a new 2-element array of clones.
                    if (tgtParaData.DataTable != null && tgtParaData.DataTable.Length == srcParaData.DataTable.Length)
                    {
                        for (int i = 0; i < srcParaData.DataTable.Length; i++)
                        {
                            CopyTo(srcParaData.DataTable[i], tgtParaData.DataTable[i]);
                        }
                    }
                    else
                    {
                        //direct clone,
                        tgtParaData.DataTable = new ParameterTypeDataTable[srcParaData.DataTable.Length];
                        for (var i = 0; i < srcParaData.DataTable.Length; ++i)
                        {
                            tgtParaData.DataTable[i] = Clone(srcParaData.DataTable[i]);
                        }
                    }
                }
                else
                {
                    tgtParaData.DataTable = null;
                }

            }
        }

        /// <summary>
        /// Clones by copying into a new instance through CopyTo, so any field CopyTo handles is
        /// handled here too.
        /// </summary>
        public static ParameterTypeData Clone(this ParameterTypeData paraData)
        {
            var ret = new ParameterTypeData();
            CopyTo(paraData, ret);
            return ret;
        }

        /// <summary>
        /// Copies the type, the unit fields, their *Specified flags and the text value; a null on
        /// either side makes this a no-op.
        /// </summary>
        public static void CopyTo(this ParameterTypeData srcParaData, ParameterTypeData tgtParaData)
        {
            if (srcParaData != null && tgtParaData != null)
            {
                tgtParaData.type = srcParaData.type;
                tgtParaData.unitPrefix = srcParaData.unitPrefix;
                tgtParaData.unitPrefixSpecified = srcParaData.unitPrefixSpecified;
                tgtParaData.unitSiDenominator = srcParaData.unitSiDenominator;
                tgtParaData.unitSiDenominatorSpecified = srcParaData.unitSiDenominatorSpecified;
                tgtParaData.unitSiNumerator = srcParaData.unitSiNumerator;
                tgtParaData.unitSiNumeratorSpecified = srcParaData.unitSiNumeratorSpecified;
                tgtParaData.Value = srcParaData.Value;
            }

        }

        /// <summary>
        /// Clones through CopyTo. The new target has no item array, so CopyTo gives it a copy of
        /// the source array rather than the source array itself.
        /// </summary>
        public static ParameterTypeDataTable Clone(this ParameterTypeDataTable paraDataTable)
        {
            var ret = new ParameterTypeDataTable();
            CopyTo(paraDataTable, ret);
            return ret;
        }

        /// <summary>
        /// Copies the attributes and the item values, with the same null rules as the single-value
        /// CopyTo.
        /// </summary>
        public static void CopyTo(this ParameterTypeDataTable srcParaDataTable, ParameterTypeDataTable tgtParaDataTable)
        {
            if (srcParaDataTable != null && tgtParaDataTable != null)
            {
                tgtParaDataTable.type = srcParaDataTable.type;
                tgtParaDataTable.unitPrefix = srcParaDataTable.unitPrefix;
                tgtParaDataTable.unitPrefixSpecified = srcParaDataTable.unitPrefixSpecified;
                tgtParaDataTable.unitSiDenominator = srcParaDataTable.unitSiDenominator;
                tgtParaDataTable.unitSiDenominatorSpecified = srcParaDataTable.unitSiDenominatorSpecified;
                tgtParaDataTable.unitSiNumerator = srcParaDataTable.unitSiNumerator;
                tgtParaDataTable.unitSiNumeratorSpecified = srcParaDataTable.unitSiNumeratorSpecified;
                // When either array is null or the lengths differ, the target gets a fresh copy of
                // the source array, or null. When both hold 4 entries, the four doubles are
                // instead copied into the target's existing array, so every other reference to
                // that array sees the new values.
                if (tgtParaDataTable.item == null || srcParaDataTable.item == null || tgtParaDataTable.item.Length != srcParaDataTable.item.Length)
                {
                    tgtParaDataTable.item = (srcParaDataTable.item != null) ? (Double[])srcParaDataTable.item.Clone() : null;
                }
                else
                {
                    srcParaDataTable.item.CopyTo(tgtParaDataTable.item, 0);
                }
            }
        }

        #region DSParameterType
        /// <summary>
        /// Writes the optional Comment, the Name enum as member-name text, then either Data or the
        /// DataTable entries. When Data is set, tables are not written even if present, so a
        /// parameter holding both is written with Data only.
        /// </summary>
        public static XElement GetXElement(this DSParameterType dspara, string xname = "Parameter")
        {
            var xele = new XElement(xname);
            if (dspara.Comment != null)
            {
                xele.Add(dspara.Comment.GetXElement("Comment"));
            }
            xele.Add(new XElement("Name", dspara.Name));
            if (dspara.Data != null)
            {
                xele.Add(dspara.Data.GetXElement("Data"));
            }
            else if (dspara.DataTable != null)
            {
                foreach (var xdata in dspara.DataTable)
                {
                    xele.Add(xdata.GetXElement("DataTable"));
                }
            }
            return xele;
        }

        /// <summary>
        /// Returns true when the element was read. Returns false when the element is null, when its
        /// Name text matches no DataNameType member, or when any nested read throws. The catch
        /// swallows the exception, so fields assigned before the failure remain on dspara.
        /// </summary>
        public static bool ReadXml(this DSParameterType dspara, XElement xeleThis)
        {
            try
            {
                if (xeleThis != null)
                {
                    // Name is checked first, so an unknown name returns false before any other
                    // field is touched; a missing Name element is not an error and leaves Name
                    // unchanged.
                    XElement xele = xeleThis.Element("Name");
                    if (xele != null)
                    {
                        if (TryParseEnumFromXmlText<DataNameType>(xele.Value, out DataNameType dnt))
                        {
                            dspara.Name = dnt;
                        }
                        else
                            return false;
                    }

                    xele = xeleThis.Element("Comment");
                    if (xele != null)
                    {
                        // A fresh NameType replaces any existing comment, so no LcId from an
                        // earlier comment survives.
                        dspara.Comment = new NameType();
                        dspara.Comment.ReadXml(xele);
                    }

                    xele = xeleThis.Element("Data");
                    if (xele != null)
                    {
                        dspara.Data = new ParameterTypeData();
                        dspara.Data.ReadXml(xele);
                    }
                    // Each DataTable child becomes a new table object, in document order; when
                    // there are none, DataTable keeps its previous value.
                    var xels = xeleThis.Elements("DataTable");
                    if (xels != null)
                    {
                        var lst = new List<ParameterTypeDataTable>();

                        foreach (var xel in xels)
                        {
                            var pd = new ParameterTypeDataTable();
                            pd.ReadXml(xel);
                            lst.Add(pd);
                        }
                        if (lst.Count > 0)
                            dspara.DataTable = lst.ToArray();
                    }
                    // no error
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Tries Enum.TryParse first, which accepts member names and numeric strings, including
        /// numbers with no matching member such as "99". Otherwise it compares the text with
        /// DMUtil.GetXmlEnumName for each defined member and takes the first match. If neither
        /// matches, the result is the default value Enum.TryParse left, so bad text never throws
        /// here.
        /// </summary>
        private static T ParseEnumFromXmlText<T>(string valueText) where T : struct
        {
            T ret;
            if (!Enum.TryParse<T>(valueText, out ret))
            {
                foreach (var en in Enum.GetValues(typeof(T)))
                {
                    if (DMUtil.GetXmlEnumName<T>((T)en) == valueText)
                    {
                        ret = (T)en;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Uses the same lookup as ParseEnumFromXmlText but reports failure: it returns true with
        /// the parsed value, or false with the default value when neither Enum.TryParse nor the
        /// GetXmlEnumName comparison matches.
        /// </summary>
        private static bool TryParseEnumFromXmlText<T>(string valueText, out T ret) where T : struct
        {
            ret = default(T);
            if (!Enum.TryParse<T>(valueText, out ret))
            {
                foreach (var en in Enum.GetValues(typeof(T)))
                {
                    if (DMUtil.GetXmlEnumName<T>((T)en) == valueText)
                    {
                        ret = (T)en;
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        #region DataType
        /// <summary>
        /// Writes type only when it is not boolean, each unit field only when it is not the
        /// default, and the text last. The enums are added as objects, so XElement writes member
        /// names, whereas the ParameterTypeData writer writes integers; ParseEnumFromXmlText reads
        /// both forms.
        /// </summary>
        public static XElement GetXElement(this DataType data, string xname = "Data")
        {
            var xele = new XElement(xname);
            if (data.type != DataTypeType.boolean)
            {
                xele.Add(new XAttribute("type", data.type));
            }
            if (data.unitPrefix != 0)
            {
                xele.Add(new XAttribute("unitPrefix", data.unitPrefix));
            }
            if (data.unitSiNumerator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiNumerator", data.unitSiNumerator));
            }
            if (data.unitSiDenominator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiDenominator", data.unitSiDenominator));
            }
            // Setting Value after the attributes replaces only the child content and keeps the
            // attributes; XElement.Value rejects null, so data.Value must not be null here.
            xele.Value = data.Value;
            return xele;
        }

        /// <summary>
        /// Fills an existing DataType. Each unit attribute that is present also sets its *Specified
        /// flag to true, while an absent one leaves both the value and the flag unchanged. The
        /// writer omits type for boolean, so reading such an element keeps whatever type the
        /// instance already holds.
        /// </summary>
        public static void ReadXml(this DataType data, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                data.Value = xeleThis.Value;
                var xa = xeleThis.Attribute("type");
                if (xa != null)
                {
                    data.type = ParseEnumFromXmlText<DataTypeType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitPrefix");
                if (xa != null)
                {
                    data.unitPrefix = XmlConvert.ToInt32(xa.Value);
                    data.unitPrefixSpecified = true;
                }
                xa = xeleThis.Attribute("unitSiNumerator");
                if (xa != null)
                {
                    data.unitSiNumerator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                    data.unitSiNumeratorSpecified = true;
                }
                xa = xeleThis.Attribute("unitSiDenominator");
                if (xa != null)
                {
                    data.unitSiDenominator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                    data.unitSiDenominatorSpecified = true;
                }
            }
        }
        #endregion

        #region DataTableType
        /// <summary>
        /// Writes the table like the DataType writer but always includes type, then one item
        /// element per string in item, in order.
        /// </summary>
        public static XElement GetXElement(this DataTableType table, string xname = "DataTable")
        {
            var xele = new XElement(xname);
            xele.Add(new XAttribute("type", table.type));
            if (table.unitPrefix != 0)
            {
                xele.Add(new XAttribute("unitPrefix", table.unitPrefix));
            }
            if (table.unitSiNumerator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiNumerator", table.unitSiNumerator));
            }
            if (table.unitSiDenominator != DataSheetDataUnitType.none)
            {
                xele.Add(new XAttribute("unitSiDenominator", table.unitSiDenominator));
            }
            if (table.item != null)
            {
                foreach (var item in table.item)
                {
                    xele.Add(new XElement("item", item));
                }
            }
            return xele;
        }

        /// <summary>
        /// Reads the attributes like the DataType reader, setting the *Specified flags, then
        /// collects item text as strings without parsing; no item children leave item unchanged.
        /// </summary>
        public static void ReadXml(this DataTableType table, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xa = xeleThis.Attribute("type");
                if (xa != null)
                {
                    table.type = ParseEnumFromXmlText<DataTypeType>(xa.Value);
                }
                xa = xeleThis.Attribute("unitPrefix");
                if (xa != null)
                {
                    table.unitPrefix = XmlConvert.ToInt32(xa.Value);
                    table.unitPrefixSpecified = true;
                }
                xa = xeleThis.Attribute("unitSiNumerator");
                if (xa != null)
                {
                    table.unitSiNumerator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                    table.unitSiNumeratorSpecified = true;
                }
                xa = xeleThis.Attribute("unitSiDenominator");
                if (xa != null)
                {
                    table.unitSiDenominator = ParseEnumFromXmlText<DataSheetDataUnitType>(xa.Value);
                    table.unitSiDenominatorSpecified = true;
                }

                var xel = xeleThis.Elements("item");
                if (xel != null)
                {
                    var lst = new List<String>();
                    foreach (var xele in xel)
                    {
                        lst.Add(xele.Value);
                    }
                    if (lst.Count > 0) table.item = lst.ToArray();
                }
            }
        }

        /// <summary>
        /// Copies every field into a new DataType; Value is an immutable string, so copying the
        /// reference is enough.
        /// </summary>
        public static DataType Clone(this DataType paraData)
        {
            var ret = new DataType()
            {
                type = paraData.type,
                unitPrefix = paraData.unitPrefix,
                unitPrefixSpecified = paraData.unitPrefixSpecified,
                unitSiDenominator = paraData.unitSiDenominator,
                unitSiDenominatorSpecified = paraData.unitSiDenominatorSpecified,
                unitSiNumerator = paraData.unitSiNumerator,
                unitSiNumeratorSpecified = paraData.unitSiNumeratorSpecified,
                Value = paraData.Value,
            };
            return ret;
        }

        public static DataTableType Clone(this DataTableType paraDataTable)
        {
            var ret = new DataTableType()
            {
                type = paraDataTable.type,
                unitPrefix = paraDataTable.unitPrefix,
                unitPrefixSpecified = paraDataTable.unitPrefixSpecified,
                unitSiDenominator = paraDataTable.unitSiDenominator,
                unitSiDenominatorSpecified = paraDataTable.unitSiDenominatorSpecified,
                unitSiNumerator = paraDataTable.unitSiNumerator,
                unitSiNumeratorSpecified = paraDataTable.unitSiNumeratorSpecified,
                item = paraDataTable.item,
            };
            return ret;
        }
        #endregion

        #region FeedbackType
        /// <summary>
        /// Writes the order code, vendor, rotary flag, group and electric type as child elements.
        /// Each position interface is written as its integer value and only when non-zero, so a
        /// zero interface is omitted and ReadXml leaves that field as it was.
        /// </summary>
        public static XElement GetXElement(this FeedbackType dsFeedback, string eleName)
        {
            var xele = new XElement(eleName);

            xele.Add(new XElement("OrderCode", dsFeedback.OrderCode));
            xele.Add(new XElement("VendorName", dsFeedback.VendorName));
            xele.Add(new XElement("IsRotary", dsFeedback.IsRotary));
            if (dsFeedback.AbsolutePosInterface != 0)
            {
                xele.Add(new XElement("AbsolutePosInterface", XmlConvert.ToString((int)dsFeedback.AbsolutePosInterface)));
            }
            if (dsFeedback.RelativePosInterface != 0)
            {
                xele.Add(new XElement("RelativePosInterface", XmlConvert.ToString((int)dsFeedback.RelativePosInterface)));
            }
            xele.Add(new XElement("GroupType", dsFeedback.GroupType));
            xele.Add(new XElement("ElectricFeedbackType", dsFeedback.ElectricFeedbackType));
            return xele;
        }

        public static void ReadXml(this FeedbackType dsFeedback, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xele = xeleThis.Element("OrderCode");
                if (xele != null)
                {
                    dsFeedback.OrderCode = xele.Value;
                }

                xele = xeleThis.Element("VendorName");
                if (xele != null)
                {
                    dsFeedback.VendorName = xele.Value;
                }

                xele = xeleThis.Element("IsRotary");
                if (xele != null)
                {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws on
                    // anything else, such as "True ".
                    dsFeedback.IsRotary = System.Xml.XmlConvert.ToBoolean(xele.Value);
                }
                xele = xeleThis.Element("AbsolutePosInterface");
                if (xele != null)
                {
                    // The interface values are parsed as invariant-culture doubles and truncated
                    // to int before the enum cast, so "3" and "3.9" both give 3; text that does
                    // not parse is ignored rather than throwing.
                    var ret = 0.0;
                    if (double.TryParse(xele.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ret))
                    {
                        dsFeedback.AbsolutePosInterface = (AbsolutePositionInterfaceType)(int)ret;
                    }

                }
                xele = xeleThis.Element("RelativePosInterface");
                if (xele != null)
                {
                    var ret = 0.0;
                    if (double.TryParse(xele.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ret))
                    {
                        dsFeedback.RelativePosInterface = (RelativePositionInterfaceType)(int)ret;
                    }

                }
                xele = xeleThis.Element("GroupType");
                if (xele != null)
                {
                    dsFeedback.GroupType = xele.Value;
                }

                xele = xeleThis.Element("ElectricFeedbackType");
                if (xele != null)
                {
                    dsFeedback.ElectricFeedbackType = xele.Value;
                }

            }
        }

        /// <summary>
        /// Writes a feedback parameter in the same shape as the motor parameter writer, with Data
        /// taking priority over DataTable, through the DataType and DataTableType writers.
        /// </summary>
        public static XElement GetXElement(this FeedbackParameterType dspara, string xname = "Parameter")
        {
            var xele = new XElement(xname);
            if (dspara.Comment != null)
            {
                xele.Add(dspara.Comment.GetXElement("Comment"));
            }
            xele.Add(new XElement("Name", dspara.Name));
            if (dspara.Data != null)
            {
                xele.Add(dspara.Data.GetXElement("Data"));
            }
            else if (dspara.DataTable != null)
            {
                foreach (var xdata in dspara.DataTable)
                {
                    xele.Add(xdata.GetXElement("DataTable"));
                }
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing feedback parameter. Unlike the motor parameter reader it returns
        /// nothing and catches no exceptions, and an unknown Name text becomes the enum's default
        /// value instead of being rejected.
        /// </summary>
        public static void ReadXml(this FeedbackParameterType dspara, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xele = xeleThis.Element("Comment");
                if (xele != null)
                {
                    dspara.Comment = new NameType();
                    dspara.Comment.ReadXml(xele);
                }

                xele = xeleThis.Element("Name");
                if (xele != null)
                {
                    dspara.Name = ParseEnumFromXmlText<FeedbackDataNameType>(xele.Value);
                }

                xele = xeleThis.Element("Data");
                if (xele != null)
                {
                    dspara.Data = new DataType();
                    dspara.Data.ReadXml(xele);
                }
                var xels = xeleThis.Elements("DataTable");
                if (xels != null)
                {
                    var lst = new List<DataTableType>();

                    foreach (var xel in xels)
                    {
                        var pd = new DataTableType();
                        pd.ReadXml(xel);
                        lst.Add(pd);
                    }
                    if (lst.Count > 0)
                        dspara.DataTable = lst.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds a new feedback record. The Comment, Name and Parameter arrays are rebuilt only
        /// when non-empty, so an empty source array leaves the clone's array null, not empty; names
        /// go through NameType.Clone and parameters through the FeedbackParameterType Clone below.
        /// </summary>
        public static FeedbackType Clone(this FeedbackType feedbackType)
        {
            var ret = new FeedbackType();
            ret.AbsolutePosInterface = feedbackType.AbsolutePosInterface;
            if (feedbackType.Comment != null && feedbackType.Comment.Length > 0)
            {
                var tmp = new List<NameType>();
                foreach (var nameType in feedbackType.Comment)
                {
                    tmp.Add(nameType.Clone());
                }
                ret.Comment = tmp.ToArray();
            }
            ret.ElectricFeedbackType = feedbackType.ElectricFeedbackType;
            ret.GroupType = feedbackType.GroupType;
            ret.IsRotary = feedbackType.IsRotary;
            if (feedbackType.Name != null && feedbackType.Name.Length > 0)
            {
                var tmp = new List<NameType>();
                foreach (var nameType in feedbackType.Name)
                {
                    tmp.Add(nameType.Clone());
                }
                ret.Name = tmp.ToArray();
            }
            ret.OrderCode = feedbackType.OrderCode;
            if (feedbackType.Parameter != null && feedbackType.Parameter.Length > 0)
            {
                var tmp = new List<FeedbackParameterType>();
                foreach (var para in feedbackType.Parameter)
                {
                    tmp.Add(para.Clone());
                }
                ret.Parameter = tmp.ToArray();
            }
            ret.RelativePosInterface = feedbackType.RelativePosInterface;
            ret.VendorName = feedbackType.VendorName;
            return ret;
        }

        /// <summary>
        /// Copies the parameter: Comment through NameType.Clone when it is present, Data through
        /// the DataType Clone, and each table through the DataTableType Clone. An empty DataTable
        /// array is left null in the copy.
        /// </summary>
        public static FeedbackParameterType Clone(this FeedbackParameterType feedbackParameter)
        {
            var ret = new FeedbackParameterType();
            ret.Comment = feedbackParameter.Comment?.Clone();
            ret.Data = feedbackParameter.Data != null ? feedbackParameter.Data.Clone() : null;
            //direct clone,
            if (feedbackParameter.DataTable != null && feedbackParameter.DataTable.Length > 0)
            {
                var tmp = new List<DataTableType>();
                foreach (var dataTableType in feedbackParameter.DataTable)
                {
                    tmp.Add(dataTableType.Clone());
                }
                ret.DataTable = tmp.ToArray();
            }
            ret.Name = feedbackParameter.Name;
            return ret;
        }
        #endregion

        #region BrakeResistance
        /// <summary>
        /// Writes the order code and group, then one Name element per NameType entry, each with its
        /// own LcId attribute from the NameType writer, so several names with different LcId values
        /// can sit side by side.
        /// </summary>
        public static XElement GetXElement(this BrakeResistanceType brakeResistance, string eleName)
        {
            var xele = new XElement(eleName);

            xele.Add(new XElement("OrderCode", brakeResistance.OrderCode));
            xele.Add(new XElement("GroupType", brakeResistance.GroupType));

            if (brakeResistance.Name != null)
            {
                foreach (var nt in brakeResistance.Name)
                {
                    xele.Add(nt.GetXElement("Name"));
                }
            }
            return xele;
        }

        public static void ReadXml(this BrakeResistanceType brakeResistance, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xele = xeleThis.Element("OrderCode");
                if (xele != null)
                {
                    brakeResistance.OrderCode = xele.Value;
                }

                xele = xeleThis.Element("GroupType");
                if (xele != null)
                {
                    brakeResistance.GroupType = xele.Value;
                }

                // Each Name child becomes a new NameType, in order. There is no count check,
                // unlike the table readers, so an element without Name children sets Name to an
                // empty array instead of leaving it unchanged.
                var xels = xeleThis.Elements("Name");
                if (xels != null)
                {
                    var lst = new List<NameType>();

                    foreach (var xel in xels)
                    {
                        var cm = new NameType();
                        cm.ReadXml(xel);
                        lst.Add(cm);
                    }
                    brakeResistance.Name = lst.ToArray();
                }

            }
        }

        /// <summary>
        /// Copies the order code and group and gives the clone its own Name array with each entry
        /// cloned; a null Name stays null.
        /// </summary>
        public static BrakeResistanceType Clone(this BrakeResistanceType brType)
        {
            var ret = new BrakeResistanceType();
            ret.OrderCode = brType.OrderCode;
            ret.GroupType = brType.GroupType;
            if (brType.Name != null)
            {
                var lst = new List<NameType>();
                foreach (var nt in brType.Name)
                {
                    lst.Add(nt.Clone());
                }
                ret.Name = lst.ToArray();
            }
            return ret;
        }
        #endregion

        #region BrakeResistanceParameterType
        /// <summary>
        /// Writes a brake-resistor parameter in the same shape as the other parameter writers: the
        /// optional Comment, Name as the enum member name, then Data or, only when Data is null,
        /// each DataTable.
        /// </summary>
        public static XElement GetXElement(this BrakeResistanceParameterType dspara,
            string xname = "Parameter")
        {
            var xele = new XElement(xname);
            if (dspara.Comment != null)
            {
                xele.Add(dspara.Comment.GetXElement("Comment"));
            }
            xele.Add(new XElement("Name", dspara.Name));
            if (dspara.Data != null)
            {
                xele.Add(dspara.Data.GetXElement("Data"));
            }
            else if (dspara.DataTable != null)
            {
                foreach (var xdata in dspara.DataTable)
                {
                    xele.Add(xdata.GetXElement("DataTable"));
                }
            }
            return xele;
        }

        /// <summary>
        /// Fills an existing brake-resistor parameter. An unknown Name text becomes the default
        /// BrakeResistanceDataNameType value, and format errors from nested reads propagate to the
        /// caller.
        /// </summary>
        public static void ReadXml(this BrakeResistanceParameterType dspara, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xele = xeleThis.Element("Comment");
                if (xele != null)
                {
                    dspara.Comment = new NameType();
                    dspara.Comment.ReadXml(xele);
                }

                xele = xeleThis.Element("Name");
                if (xele != null)
                {
                    dspara.Name = ParseEnumFromXmlText<BrakeResistanceDataNameType>(xele.Value);
                }

                xele = xeleThis.Element("Data");
                if (xele != null)
                {
                    dspara.Data = new DataType();
                    dspara.Data.ReadXml(xele);
                }
                var xels = xeleThis.Elements("DataTable");
                if (xels != null)
                {
                    var lst = new List<DataTableType>();

                    foreach (var xel in xels)
                    {
                        var pd = new DataTableType();
                        pd.ReadXml(xel);
                        lst.Add(pd);
                    }
                    if (lst.Count > 0)
                        dspara.DataTable = lst.ToArray();
                }
            }

        }

        /// <summary>
        /// Copies Comment, Data and each table through their Clone methods into a new parameter,
        /// keeping null members null and the table array the same length.
        /// </summary>
        public static BrakeResistanceParameterType Clone(this BrakeResistanceParameterType dspara)
        {
            var ret = new BrakeResistanceParameterType();
            if (dspara.Comment != null)
            {
                ret.Comment = dspara.Comment.Clone();
            }
            if (dspara.Data != null)
            {
                ret.Data = dspara.Data.Clone();
            }
            if (dspara.DataTable != null)
            {
                ret.DataTable = new DataTableType[dspara.DataTable.Length];
                for (var i = 0; i < dspara.DataTable.Length; i++)
                {
                    ret.DataTable[i] = dspara.DataTable[i].Clone();
                }
            }
            ret.Name = dspara.Name;
            return ret;
        }
        #endregion

        /// <summary>
        /// Reads a CoE init command: Fixed and CompleteAccess come from attributes, then
        /// Transition, Comment, Index, SubIndex and Data from child elements. Index and SubIndex
        /// are kept as raw text, not parsed.
        /// </summary>
        public static void ReadXml(this TcBaseData.EthernCATSlaveMailboxCoEInitCmd initCmd, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xa = xeleThis.Attribute("Fixed");
                if (xa != null)
                {
                    initCmd.Fixed = XmlConvert.ToBoolean(xa.Value);
                }
                xa = xeleThis.Attribute("CompleteAccess");
                if (xa != null)
                {
                    initCmd.CompleteAccess = XmlConvert.ToBoolean(xa.Value);
                }
                // Transition is always replaced, becoming an empty array when there are no
                // Transition children; unknown transition text becomes the enum's default value.
                var xels = xeleThis.Elements("Transition");
                if (xels != null)
                {
                    var lst = new List<TcBaseData.DeviceTypeMailboxCoEInitCmdTransition>();
                    foreach (var xel in xels)
                    {
                        var t = ParseEnumFromXmlText<TcBaseData.DeviceTypeMailboxCoEInitCmdTransition>(xel.Value);
                        lst.Add(t);
                    }
                    initCmd.Transition = lst.ToArray();
                }
                XElement xele = xeleThis.Element("Comment");
                if (xele != null)
                {
                    initCmd.Comment = xele.Value;
                }
                xele = xeleThis.Element("Index");
                if (xele != null)
                {
                    initCmd.Index = xele.Value;
                }
                xele = xeleThis.Element("SubIndex");
                if (xele != null)
                {
                    initCmd.SubIndex = xele.Value;
                }
                xele = xeleThis.Element("Data");
                if (xele != null)
                {
                    // Data is a nested element with its own attribute, so it is read through the
                    // init-command data reader at the end of this class.
                    initCmd.Data = new TcBaseData.DeviceTypeMailboxCoEInitCmdData();
                    initCmd.Data.ReadXml(xele);
                }
            }
        }

        /// <summary>
        /// Reads an SoE init command; only Fixed comes from an attribute. The numeric fields are
        /// read with XmlConvert, which throws on out-of-range text: a Timeout of "40000", for
        /// example, exceeds Int16.
        /// </summary>
        public static void ReadXml(this TcBaseData.EthernCATSlaveMailboxSoEInitCmd initCmd, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xa = xeleThis.Attribute("Fixed");
                if (xa != null)
                {
                    initCmd.Fixed = XmlConvert.ToBoolean(xa.Value);
                }

                var xels = xeleThis.Elements("Transition");
                if (xels != null)
                {
                    var lst = new List<TcBaseData.DeviceTypeMailboxSoEInitCmdTransition>();
                    foreach (var xel in xels)
                    {
                        var t = ParseEnumFromXmlText<TcBaseData.DeviceTypeMailboxSoEInitCmdTransition>(xel.Value);
                        lst.Add(t);
                    }
                    initCmd.Transition = lst.ToArray();
                }
                XElement xele = xeleThis.Element("Comment");
                if (xele != null)
                {
                    initCmd.Comment = xele.Value;
                }
                xele = xeleThis.Element("Timeout");
                if (xele != null)
                {
                    initCmd.Timeout = XmlConvert.ToInt16(xele.Value);
                }
                xele = xeleThis.Element("OpCode");
                if (xele != null)
                {
                    initCmd.OpCode = XmlConvert.ToInt16(xele.Value);
                }

                xele = xeleThis.Element("DriveNo");
                if (xele != null)
                {
                    initCmd.DriveNo = XmlConvert.ToInt16(xele.Value);
                }
                xele = xeleThis.Element("IDN");
                if (xele != null)
                {
                    // IDN is the only numeric field read as Int32; Timeout, OpCode, DriveNo,
                    // Elements and Attribute are Int16.
                    initCmd.IDN = XmlConvert.ToInt32(xele.Value);
                }
                xele = xeleThis.Element("Elements");
                if (xele != null)
                {
                    initCmd.Elements = XmlConvert.ToInt16(xele.Value);
                }
                xele = xeleThis.Element("Attribute");
                if (xele != null)
                {
                    initCmd.Attribute = XmlConvert.ToInt16(xele.Value);
                }
                xele = xeleThis.Element("Data");
                if (xele != null)
                {
                    // The Data text is converted to bytes by
                    // TcBaseData.Extra.ConvertHexBinaryStringToByteArr, the same converter the CoE
                    // data reader uses.
                    initCmd.Data = TcBaseData.Extra.ConvertHexBinaryStringToByteArr(xele.Value);
                }

            }
        }

        /// <summary>
        /// Reads init-command data: the element text becomes the byte value, and the optional
        /// AdaptAutomatically attribute sets its flag; a missing attribute leaves the flag
        /// unchanged.
        /// </summary>
        public static void ReadXml(this TcBaseData.DeviceTypeMailboxCoEInitCmdData initCmdData, XElement xeleThis)
        {
            if (xeleThis != null)
            {
                initCmdData.Value = TcBaseData.Extra.ConvertHexBinaryStringToByteArr(xeleThis.Value);
                var xa = xeleThis.Attribute("AdaptAutomatically");
                if (xa != null)
                {
                    initCmdData.AdaptAutomatically = XmlConvert.ToBoolean(xa.Value);
                }
            }
        }
    }
}
