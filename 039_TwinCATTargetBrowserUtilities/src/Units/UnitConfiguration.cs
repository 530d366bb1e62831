using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Utilities.Units
{
    /// <summary>
    /// Groups the base unit, user unit and transformation read for one symbol; the parameterless
    /// constructor gives each its defaults. The XML serializer leaves the parts out.
    /// </summary>
    public class UnitConfiguration : System.ComponentModel.INotifyPropertyChanged
    {
        private double scaleResult = double.NaN;
        private double offsetResult = double.NaN;
        private Unit _unit;
        private DerivedUnit _userUnit;
        private UnitTransformation _transformation;
        #region Constructors
        public UnitConfiguration()
        {
            _unit = new Unit();
            _userUnit = new DerivedUnit();
            _transformation = new UnitTransformation();
        }

        public UnitConfiguration(Unit unit, DerivedUnit userUnit, UnitTransformation transformation)
        {
            _unit = unit;
            _userUnit = userUnit;
            _transformation = transformation;
        }
        #endregion

        /// <summary>
        /// Two configurations are equal when their base unit, user unit and transformation are
        /// (acquisitions with equal units have the same target).
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is UnitConfiguration other && Equals(_unit, other._unit) && Equals(_userUnit, other._userUnit)
                && Equals(_transformation, other._transformation);
        }

        public override int GetHashCode()
        {
            // The parts compare by value, so the hash names no instance.
            return 0;
        }

        #region Properties
        [XmlIgnore]
        public Unit Unit
        {
            get { return _unit; }
            set { _unit = value; CalculateScalingAndOffset(); }
        }

        [XmlIgnore]
        public DerivedUnit UserUnit
        {
            get { return _userUnit; }
            set { _userUnit = value; CalculateScalingAndOffset(); }
        }

        [XmlIgnore]
        public UnitTransformation Transformation
        {
            get { return _transformation; }
            set { _transformation = value; CalculateScalingAndOffset(); }
        }

        /// <summary>
        /// The factor from a raw value to the value in the unit that ToString names: through the user
        /// unit when one is set, else the base unit (with the transformation's factor), each with its prefix.
        /// </summary>
        public double UnitScaleResult
        {
            get
            {
                if (UserUnit != null && !UserUnit.Name.Equals("None"))
                    return Unit.ScaleFactor * UserUnit.ScaleFactor * Math.Pow(10, (int)Unit.Prefix - (int)UserUnit.Prefix);
                double transformation = Transformation != null && !Transformation.Name.Equals("None") ? Transformation.ScaleFactor : 1;
                return Unit.ScaleFactor * transformation * Math.Pow(10, -(int)Unit.Prefix);
            }
        }

        /// <summary>
        /// The offset added after UnitScaleResult, in the same unit.
        /// </summary>
        public double UnitOffsetResult
        {
            get
            {
                if (UserUnit != null && !UserUnit.Name.Equals("None"))
                    return UserUnit.Offset * Math.Pow(10, -(int)UserUnit.Prefix);
                return Unit.Offset * Math.Pow(10, -(int)Unit.Prefix);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public event EventHandler UnitScaleResultChanged;

        public event EventHandler UnitOffsetResultChanged;

        /// <summary>
        /// Raises the events of the results that changed since the last call (each result once
        /// at the first call).
        /// </summary>
        public void CalculateScalingAndOffset()
        {
            double scale = UnitScaleResult, offset = UnitOffsetResult;
            if (!scale.Equals(scaleResult))
            {
                scaleResult = scale;
                UnitScaleResultChanged?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(UnitScaleResult)));
            }
            if (!offset.Equals(offsetResult))
            {
                offsetResult = offset;
                UnitOffsetResultChanged?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(UnitOffsetResult)));
            }
        }

        /// <summary>
        /// A configuration with copies of this one's unit, user unit and transformation.
        /// </summary>
        public UnitConfiguration Copy()
        {
            DerivedUnit userUnit = _userUnit == null ? null
                : new DerivedUnit(_userUnit.BaseUnit, _userUnit.Prefix, _userUnit.ScaleFactor, _userUnit.Offset, _userUnit.Name, _userUnit.Symbol);
            return new UnitConfiguration((Unit)_unit?.Clone(), userUnit, (UnitTransformation)_transformation?.Clone());
        }
        #endregion

        /// <summary>
        /// The text of the configuration; the format "OnlySymbol" gives only the symbol of the
        /// resulting unit (with its prefix), without the quantity in brackets.
        /// </summary>
        public string ToString(string format)
        {
            string text = ToString();
            if (format == "OnlySymbol")
            {
                int bracket = text.IndexOf(" (", StringComparison.Ordinal);
                return bracket < 0 ? text : text.Substring(0, bracket);
            }
            return text;
        }

        #region Overridden methods
        /// <summary>
        /// Return a text string from the current configuration
        /// </summary>
        /// <returns>returns: <b>Name Symbol (SI Unit)</b></returns>
        public override string ToString()
        {
            // The user unit is shown first, then the transformation, then the base unit; a
            // dimensionless base unit with neither yields an empty string.
            if (UserUnit != null && !UserUnit.Name.Equals("None"))
            {
                // A user unit without its own prefix borrows the base unit's prefix symbol.
                if(!UserUnit.Prefix.Equals(eUnitPrefix.none))
                    return UserUnit.PrefixSymbol + UserUnit.Symbol + " (" + UserUnit.BaseName + ")";
                else
                    return this.Unit.PrefixSymbol + UserUnit.Symbol + " (" + UserUnit.BaseName + ")";
            }
            else if (Transformation != null && !Transformation.Name.Equals("None"))
            {
                if (UserUnit != null && !UserUnit.Prefix.Equals(eUnitPrefix.none))
                    return UserUnit.PrefixSymbol + Transformation.Symbol + " (" + Transformation.TargetUnit + ")";
                else
                    return this.Unit.PrefixSymbol + Transformation.Symbol + " (" + Transformation.TargetUnit + ")";
            }
            else if (this.Unit.BaseUnit.Equals(eUnitBase.UnitOfOne))
            {
                return "";
            }
            else
            {
                if (UserUnit != null && !UserUnit.Prefix.Equals(eUnitPrefix.none))
                {
                    // A null Name, as left by a base unit that SetNameNSymbol has no case for,
                    // drops the parenthesised part.
                    if (this.Unit.Name != null)
                    {
                        return UserUnit.PrefixSymbol + this.Unit.Symbol + " (" + this.Unit.Name + ")";
                    }
                    else
                    {
                        return UserUnit.PrefixSymbol + this.Unit.Symbol;
                    }
                }
                else
                {
                    if (this.Unit.Name != null)
                    {
                        return this.Unit.PrefixSymbol + this.Unit.Symbol + " (" + this.Unit.Name + ")";
                    }
                    else
                    {
                        return this.Unit.PrefixSymbol + this.Unit.Symbol;
                    }
                    
                }
            }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Attributes on the variable itself win over those on its data type, each kind on its own.
        /// A variable with only UserUnit, whose type carries BaseUnit and UserUnit, gets the type's
        /// BaseUnit and its own UserUnit. Kinds found on neither keep the defaults.
        /// </summary>
        public static UnitConfiguration FromSymbol(ISymbol symbol)
        {
            if (symbol == null) { throw new ArgumentNullException("symbol"); }

            // These flags record what the instance supplied, so the data type pass cannot
            // overwrite it.
            bool hasBaseUnit = false;
            bool hasUserUnit = false;
            bool hasUnitTransformation = false;

            // Set default attributes
            Unit uUnit = new Unit();
            DerivedUnit duUnit = new DerivedUnit();
            UnitTransformation uTransUnit = new UnitTransformation();

            // Set CultureInfo:
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

            // Parse symbol properties in preferential order: Variable instance -> DataType instance
            foreach (IProperty property in symbol.Properties)
            {
                // If one attribute occurs twice, the later property replaces the earlier one.
                if (property.Name == "BaseUnit")
                {
                    hasBaseUnit = true;
                    uUnit = Unit.ReadBaseUnitAttribute(property.Value);
                }
                else if (property.Name == "UnitTransformation")
                {
                    hasUnitTransformation = true;
                    uTransUnit = UnitTransformation.ReadUnitTransformationAttribute(property.Value);
                }
                else if (property.Name == "UserUnit")
                {
                    hasUserUnit = true;
                    duUnit = DerivedUnit.ReadUserUnitAttribute(property.Value);
                }
            }
            // Without a data type, only the instance attributes count.
            if (symbol.DataType != null)
            {
                foreach (IProperty property in symbol.DataType.Properties)
                {
                    if (property.Name == "BaseUnit" && !hasBaseUnit)
                    {
                        uUnit = Unit.ReadBaseUnitAttribute(property.Value);
                    }
                    else if (property.Name == "UnitTransformation" && !hasUnitTransformation)
                    {
                        uTransUnit = UnitTransformation.ReadUnitTransformationAttribute(property.Value);
                    }
                    else if (property.Name == "UserUnit" && !hasUserUnit)
                    {
                        duUnit = DerivedUnit.ReadUserUnitAttribute(property.Value);
                    }
                }
            }

            // Create UnitConfiguration from attributes
            UnitConfiguration newConfig = new UnitConfiguration(uUnit, duUnit, uTransUnit);

            // Return configuration
            return newConfig;
        }
        #endregion
    }
}
