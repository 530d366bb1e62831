/*
 * Converts between a semicolon-separated string and a UnitConfiguration, for use as a
 * component-model type converter. ConvertFrom splits the text, keeps the segments that mention
 * BaseUnit, UnitTransformation or UserUnit, and hands each one to the matching parser. ConvertTo
 * produces text through the configuration's own ToString.
 */
namespace TwinCAT.Measurement.Scope.API.Converter {
    
    
    public class UnitConverter : System.ComponentModel.TypeConverter {
        
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) {
            if ((sourceType == typeof(string))) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) {
            if ((destinationType == typeof(string))) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        
        /// <summary>
        /// A non-string value, or a string with no matching segment, yields a default
        /// UnitConfiguration rather than falling back to the base converter.
        /// </summary>
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            TwinCAT.TargetBrowser.Utilities.Units.UnitConfiguration unit = new TwinCAT.TargetBrowser.Utilities.Units.UnitConfiguration();
            if (value is string) {
                string[] array = ((string)value).Split(';');
                string unitString = "";
                string trformationString = "";
                string userUnitString = "";
                // Contains is a case-sensitive substring test, and a later matching segment
                // overwrites an earlier one. The continue statements set precedence: a segment
                // containing both "BaseUnit" and "UserUnit" counts only as the base unit.
                for (int index = 0; (index < array.Length); index = (index + 1)) {
                    if (array[index].Contains("BaseUnit")) {
                        unitString = array[index];
                        continue;
                    }
                    if (array[index].Contains("UnitTransformation")) {
                        trformationString = array[index];
                        continue;
                    }
                    if (array[index].Contains("UserUnit")) {
                        userUnitString = array[index];
                    }
                }
                // An empty string means no segment matched, so that property keeps the value from
                // the constructor. For "x;UnitTransformation...;y", only Transformation is set.
                if (!unitString.Equals("")) {
                    unit.Unit = TwinCAT.TargetBrowser.Utilities.Units.Unit.ReadBaseUnitAttribute(unitString);
                }
                if (!trformationString.Equals("")) {
                    unit.Transformation = TwinCAT.TargetBrowser.Utilities.Units.UnitTransformation.ReadUnitTransformationAttribute(trformationString);
                }
                if (!userUnitString.Equals("")) {
                    unit.UserUnit = TwinCAT.TargetBrowser.Utilities.Units.DerivedUnit.ReadUserUnitAttribute(userUnitString);
                }
            }
            return unit;
        }
        
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
            if ((destinationType == typeof(string))) {
                // A null value is written as the text of a newly constructed default configuration
                // rather than as an empty string.
                if ((value != null)) {
                    return ((TwinCAT.TargetBrowser.Utilities.Units.UnitConfiguration)(value)).ToString();
                }
                return new TwinCAT.TargetBrowser.Utilities.Units.UnitConfiguration().ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
