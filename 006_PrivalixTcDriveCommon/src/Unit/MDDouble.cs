using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Systems;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// A double with a physical unit. The value is kept in SI; the unit gives the value in the
    /// unit that is shown. Changing the unit keeps the SI value.
    /// </summary>
    [Serializable]
    public class MDDouble : IXmlSerializable, IComparable<MDDouble>
    {
        private Unit unit;

        /// <summary>A value of 0 without dimension.</summary>
        public MDDouble() : this(0.0, new ScalarUnit()) { }

        /// <summary>Creates the value from a value given in 'unit'.</summary>
        public MDDouble(double valueInUnit, Unit unit)
        {
            this.unit = unit ?? new ScalarUnit();
            ValueInSI = this.unit.ConvertToSI(valueInUnit);
        }

        public MDDouble(MDDouble x) : this(x.ValueInUnit, x.unit.Clone()) { }

        /// <summary>The value in the SI unit.</summary>
        public double ValueInSI { get; set; }

        /// <summary>The value in the selected unit.</summary>
        public double ValueInUnit
        {
            get { return unit.ConvertFromSI(ValueInSI); }
            set { ValueInSI = unit.ConvertToSI(value); }
        }

        /// <summary>The unit in which the value is shown; setting it keeps the SI value.</summary>
        public Unit Unit
        {
            get { return unit; }
            set { unit = value ?? new ScalarUnit(); }
        }

        /// <summary>Selects the unit by its enum number; the SI value stays.</summary>
        public void SetUnitWithInt(uint unitEnum)
        {
            unit.UnitEnumByUint = unitEnum;
        }

        /// <summary>Selects the unit by its display text, e.g. "kgcm²"; the SI value stays.</summary>
        public void SetUnitWithDisplayText(string text)
        {
            unit.SetUnitEnumWithDisplayText(text);
        }

        public MDDouble Clone() { return new MDDouble(this); }

        /// <summary>
        /// The values of an array, in SI or in their units. Empty (null) entries are dropped from
        /// the array.
        /// </summary>
        public static double[] GetValueArr(ref MDDouble[] values, bool inSI)
        {
            values = values.Where(v => v != null).ToArray();
            return values.Select(v => inSI ? v.ValueInSI : v.ValueInUnit).ToArray();
        }

        public override string ToString() { return ToString(CultureInfo.CurrentCulture); }

        /// <summary>The value in its unit followed by the unit text, e.g. "3000 rpm".</summary>
        public string ToString(IFormatProvider format)
        {
            return (ValueInUnit.ToString(format) + " " + unit.Text).TrimEnd();
        }

        public int CompareTo(MDDouble other)
        {
            return other == null ? 1 : ValueInSI.CompareTo(other.ValueInSI);
        }

        #region Operators
        // The result of + and - keeps the unit of the left value; * and / with a plain number keep
        // the unit, between two values the unit of the resulting dimension is taken.
        public static MDDouble operator +(MDDouble x, MDDouble y) { return WithSI(x.ValueInSI + y.ValueInSI, x.unit); }
        public static MDDouble operator -(MDDouble x, MDDouble y) { return WithSI(x.ValueInSI - y.ValueInSI, x.unit); }
        public static MDDouble operator *(MDDouble x, double y) { return WithSI(x.ValueInSI * y, x.unit); }
        public static MDDouble operator *(double x, MDDouble y) { return WithSI(x * y.ValueInSI, y.unit); }
        public static MDDouble operator /(MDDouble x, double y) { return WithSI(x.ValueInSI / y, x.unit); }
        public static MDDouble operator *(MDDouble x, MDDouble y) { return WithSI(x.ValueInSI * y.ValueInSI, UnitOf(x.unit.SIDefinition * y.unit.SIDefinition)); }
        public static MDDouble operator /(MDDouble x, MDDouble y) { return WithSI(x.ValueInSI / y.ValueInSI, UnitOf(x.unit.SIDefinition / y.unit.SIDefinition)); }

        private static MDDouble WithSI(double valueInSI, Unit unit)
        {
            return new MDDouble(0, unit.Clone()) { ValueInSI = valueInSI };
        }

        /// <summary>
        /// A unit of the given dimension in its base unit: the first unit type of the parameter
        /// system with that dimension (the general motion units have none); else the scalar unit.
        /// </summary>
        private static Unit UnitOf(UnitSIDefinition si)
        {
            foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
            {
                if (type == UnitType.INHERIT || UnitHelper.IsGeneralMotionUnitType(type))
                    continue;
                var unit = UnitHelper.GetUnitFromUnitType(type);
                if (unit.SIDefinition == si)
                    return unit;
            }
            return new ScalarUnit();
        }
        #endregion

        #region IXmlSerializable
        public XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Reads the elements Value (in SI), UnitSystem (type name of the unit) and Unit (its text)
        /// of the current element; the reader stops on the end of the current element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return;
            string baseNodeName = reader.Name, readNodeName = null, unitSystem = null, unitText = null;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == baseNodeName)
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                    readNodeName = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text && readNodeName == "Value")
                    ValueInSI = XmlConvert.ToDouble(reader.Value);
                else if (reader.NodeType == XmlNodeType.Text && readNodeName == "UnitSystem")
                    unitSystem = reader.Value;
                else if (reader.NodeType == XmlNodeType.Text && readNodeName == "Unit")
                    unitText = reader.Value;
            }
            var newUnit = unitSystem == null ? null : Unit.CreateUnitFromTypename(unitSystem);
            if (newUnit != null)
            {
                if (unitText != null)
                    newUnit.SetUnitEnumWithDisplayText(unitText);
                unit = newUnit;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Value", XmlConvert.ToString(ValueInSI));
            writer.WriteElementString("UnitSystem", unit.GetType().Name);
            writer.WriteElementString("Unit", unit.Text);
        }
        #endregion
    }
}
