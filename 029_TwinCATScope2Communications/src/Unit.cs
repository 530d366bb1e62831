/*
 * Describes a physical unit by a base-unit code, a prefix, a scale factor and an offset, and turns
 * the attribute text that declares such a unit into a Unit. ReadBaseUnitAttribute splits and
 * cleans that text, then parses the base code as hex or as an enum name, plus an optional scale
 * factor, offset and prefix. If the unit it builds has no symbol, it falls back to
 * GetSymbolFromEnumValues. That method reads an eight-digit hex code as one signed exponent per
 * base unit and writes the result as numerator/denominator text, with GetExponent turning each
 * digit into a superscript. SetNameNSymbol fills in name and symbol for the named base units and
 * uses the same decoder for any other code.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    public partial class Unit : IUnit, IHasBaseUnit, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable
    {
        #region Methods
        #region Scaling

        /// <summary>
        /// Calculate the return value with prefix
        /// </summary>
        /// <param name="raw">Value</param>
        /// <param name="prefix">PrefixType</param>
        /// <returns>Scaled value</returns>
        public virtual double Scale(double raw, int prefix)
        {
            // Multiplies by the scale factor, then divides by ten to the power of the prefix, so a
            // negative prefix enlarges the result; for example raw 5, factor 2 and prefix 3 give
            // 10 / 1000 = 0.01.
            return (raw * _scaleFactor) / System.Math.Pow(10, prefix);
        }

        /// <summary>
        /// Calculate the return value
        /// </summary>
        /// <param name="raw">Value</param>
        /// <returns>Scaled value</returns>
        public virtual double Scale(double raw)
        {
            // Same result as the two-argument overload with prefix 0; raw 4 with factor 2.5 gives
            // 10.
            return (raw * _scaleFactor);
        }
        #endregion Scaling

        /// <summary>
        /// Each named base unit gets a fixed name and symbol pair; any other value keeps the
        /// current name and gets a symbol decoded from its numeric code.
        /// </summary>
        public virtual void SetNameNSymbol()
        {
            switch (_baseUnit)
            {
                // A dimensionless unit gets an empty symbol, so GetShortString then shows only the
                // prefix symbol.
                case eUnitBase.UnitOfOne:
                    _name   = "None";
					_symbol = "";
                    break;

                case eUnitBase.Length:
                    _name   = "Length";
					_symbol = "m";
                    break;

                case eUnitBase.Mass:
                    _name   = "Mass";
					_symbol = "g";
                    break;

                case eUnitBase.Time:
                    _name   = "Time";
					_symbol = "s";
                    break;
					
                case eUnitBase.Current:
                    _name   = "Current";
					_symbol = "A";
                    break;
					
                case eUnitBase.Temperature:
                    _name   = "Temperature";
					_symbol = "°C";
                    break;
					
                case eUnitBase.AmountOfSubstance:
                    _name   = "Amount of Substance";
					_symbol = "mol";
                    break;
					
                case eUnitBase.LuminousIntensity:
                    _name   = "Luminous Intensitsy";
					_symbol = "cd";
                    break;
					
                case eUnitBase.Angle:
                    _name   = "Angle";
					_symbol = "rad";
                    break;
					
                case eUnitBase.Area:
                    _name   = "Area";
					_symbol = "m²";
                    break;
					
                case eUnitBase.Volume:
                    _name   = "Volume";
					_symbol = "m³";
                    break;
					
                case eUnitBase.Force:
                    _name   = "Force";
					_symbol = "N";
                    break;
					
                case eUnitBase.Pressure:
                    _name   = "Pressure";
					_symbol = "Pa";
                    break;
					
                case eUnitBase.Velocity:
                    _name   = "Velocity";
					_symbol = "m/s";
                    break;
					
                case eUnitBase.Acceleration:
                    _name   = "Acceleration";
					_symbol = "m/s²";
                    break;
					
                case eUnitBase.AngularVelocity:
                    _name   = "Angular Velocity";
					_symbol = "rad/s";
                    break;
					
                case eUnitBase.AngularAcceleration:
                    _name   = "Angular Acceleration";
					_symbol = "rad/s²";
                    break;
					
                case eUnitBase.Frequency:
                    _name   = "Frequency";
					_symbol = "Hz";
                    break;
					
                case eUnitBase.Power:
                    _name   = "Power";
					_symbol = "W";
                    break;
					
                case eUnitBase.Energy:
                    _name   = "Energy";
					_symbol = "J";
                    break;
					
                case eUnitBase.Voltage:
                    _name   = "Voltage";
					_symbol = "V";
                    break;
					
                case eUnitBase.Charge:
                    _name   = "Charge";
					_symbol = "C";
                    break;
					
                case eUnitBase.Capacity:
                    _name   = "Capacity";
					_symbol = "F";
                    break;
					
                case eUnitBase.Resistance:
                    _name   = "Resistance";
					_symbol = "Ohm";
                    break;
					
                case eUnitBase.Inductance:
                    _name   = "Inductance";
					_symbol = "H";
                    break;
					
                case eUnitBase.Conductance:
                    _name   = "Conductance";
					_symbol = "S";
                    break;
					
                case eUnitBase.MagneticFlux:
                    _name   = "Magnetic Flux";
					_symbol = "Wb";
                    break;

                case eUnitBase.MagneticFluxDensity:
                    _name   = "Magnetic Flux Density";
					_symbol = "T";
                    break;
					
                case eUnitBase.SolidAngle:
                    _name   = "Solid Angle";
					_symbol = "sr";
                    break;
					
                case eUnitBase.LuminousFlux:
                    _name   = "Luminous Flux";
					_symbol = "lm";
                    break;
					
                case eUnitBase.Illuminance:
                    _name   = "Illuminance";
					_symbol = "Lux";
                    break;
					
                case eUnitBase.AbsorbedDose: 
                    _name   = "Absorbed Dose";
					_symbol = "Gy";
                    break;
					
                case eUnitBase.CatalyticActivity:
                    _name   = "Catalytic Activity";
					_symbol = "kat";
                    break;
					
				default:
                    // {0:X} writes the code in upper-case hex without leading zeros, and
                    // GetSymbolFromEnumValues pads it back to eight digits; a code whose hex form
                    // is F01 decodes to "m/s".
                    _symbol = GetSymbolFromEnumValues(string.Format("{0:X}", (int)_baseUnit));
					break;
            }
        }
        #endregion Methods
        #region Overrides

        public override string ToString()
        {
            // Returns the stored text as it is; this method does not build it from the name or the
            // symbol.
            return (_returnText);
        }
        public string GetShortString()
        {
            // Joins the prefix symbol and the unit symbol with no separator between them.
            return (PrefixSymbol + Symbol);
        }
        public override bool Equals(object obj)
        {
             // The as cast yields null both for null and for any object that is not a Unit, and
             // both cases end in false below.
             Unit unit = obj as Unit;
            if (unit != null)
            {
                // The name extension joins the comparison only when this unit has one; otherwise
                // the other unit must have none either.
                if (!(string.IsNullOrEmpty(NameExtension)))
                {
                    // Base unit, prefix, scale factor, offset and extension must all match; if the
                    // other unit's extension is null, String.Equals returns false.
                    if (_baseUnit.Equals(((Unit)obj).BaseUnit) &&
                        _prefix.Equals(((Unit)obj).Prefix) &&
                        _scaleFactor.Equals(((Unit)obj).ScaleFactor) &&
                        _offset.Equals(((Unit)obj).Offset) &&
                        _nameExtension.Equals(((Unit)obj).NameExtension))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // With no extension on this unit, a non-empty extension on the other unit
                    // makes the two unequal, while a null extension and an empty one count as the
                    // same.
                    if (string.IsNullOrEmpty(unit.NameExtension))
                    {
                        // Scale factor and offset are compared as exact doubles, so a factor
                        // computed as 0.1 + 0.2 does not equal 0.3.
                        if (_baseUnit.Equals(((Unit)obj).BaseUnit) &&
                            _prefix.Equals(((Unit)obj).Prefix) &&
                            _scaleFactor.Equals(((Unit)obj).ScaleFactor) &&
                            _offset.Equals(((Unit)obj).Offset))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        public override int GetHashCode()
        {
            // A constant hash code stays consistent with Equals whichever fields it compares, but
            // every Unit lands in the same bucket of a hashed collection.
            return (0);
        }
        #endregion Overrides
        #region Cloning        
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: value fields are copied, and reference fields
            // point at the same objects as in the source.
            return (MemberwiseClone());
        }
        #endregion
        #region Static methods
        /// <summary>
        /// Create Unit class from Base Unit Attribute of variable
        /// </summary>
        /// <param name="baseUnitValues">Base Unit attribute string</param>
        public static  Unit ReadBaseUnitAttribute(string baseUnitValues)
        {
            eUnitBase    eBaseUnit        = eUnitBase.UnitOfOne;
            eUnitPrefix  ePrefix          = eUnitPrefix.none;
            double       scaleFactor      = 1.0;
            double       offset           = 0.0;
            // Numbers are parsed with en-US rules, so a point is the decimal separator whatever
            // the machine culture is.
            CultureInfo UsCulture         = CultureInfo.CreateSpecificCulture("en-US");
            Unit         myUnit           = new TwinCAT.Scope2.Communications.Unit();
            string baseUnitAttributes  =  baseUnitValues;
            // Null or empty input returns the unit from the parameterless constructor untouched.
            if (!string.IsNullOrEmpty(baseUnitAttributes))
            {
                char[] delimiterChars = { ';', ';', ',' };
                // Semicolons and commas both separate fields, so a comma cannot act as a decimal
                // separator; empty pieces are dropped, which moves later fields forward.
                string[] baseUnitEntries = baseUnitAttributes.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < baseUnitEntries.Length; i++)
                {
                    // Strips the key name, assignment signs, quotes, spaces and angle brackets
                    // from each piece. ":=" is removed before "=" so no lone colon is left. "&gt"
                    // and "&lt" catch escaped brackets whose trailing ';' was already used as a
                    // separator.
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("BaseUnit", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace(":=", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("=", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("'", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace(" ", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("<", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace(">", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("&gt", "");
                    baseUnitEntries[i] = baseUnitEntries[i].Replace("&lt", "");
                }
                // Contains compares whole entries, so only a piece that is exactly "Value" after
                // cleaning triggers this. Every entry equal to the first is then removed, and
                // after that every entry equal to the new last one, duplicates included.
                if (baseUnitEntries.Contains("Value"))
                {
                    baseUnitEntries = baseUnitEntries.Where(w => w != baseUnitEntries[0]).ToArray();
                    baseUnitEntries = baseUnitEntries.Where(w => w != baseUnitEntries[baseUnitEntries.Length - 1]).ToArray();
                }
                if (baseUnitEntries.Length > 0)
                {
                    int IntTest = (int)eBaseUnit;
                    // The code is tried first as hex without a 0x prefix, so "10" means 16; only
                    // if that fails is it read as an enum member name.
                    if (int.TryParse(baseUnitEntries[0], NumberStyles.HexNumber, UsCulture, out IntTest))
                    { eBaseUnit = (eUnitBase)IntTest; }
                    else if (!Enum.TryParse(baseUnitEntries[0], out eBaseUnit))
                    {
                        // Enum.TryParse writes the default value on failure, so UnitOfOne is set
                        // explicitly; this early return ignores any scale factor, offset or prefix
                        // in the text.
                        eBaseUnit = TwinCAT.Scope2.Communications.eUnitBase.UnitOfOne;
                        myUnit = new TwinCAT.Scope2.Communications.Unit(eBaseUnit, ePrefix, scaleFactor, offset);
                        return myUnit;
                    }
                }
                if (baseUnitEntries.Length > 1)
                {
                    // The second field is the scale factor; TryParse leaves 0 on failure, so 1.0
                    // is restored rather than scaling every value to zero.
                    if (!double.TryParse(baseUnitEntries[1], NumberStyles.Float, UsCulture, out scaleFactor))
                    {
                        scaleFactor = 1.0;
                    }
                }
                if (baseUnitEntries.Length > 2)
                {
                    // The third field is the offset, which stays 0.0 when it is missing or
                    // unreadable.
                    if (!double.TryParse(baseUnitEntries[2], NumberStyles.Float, UsCulture, out offset))
                    {
                        offset = 0.0;
                    }
                }
                if (baseUnitEntries.Length > 3)
                {
                    int IntTest = (int)ePrefix;
                    // Unlike the hex base code, the prefix is read as a decimal integer under the
                    // current culture, then as an enum member name, and otherwise falls back to
                    // none.
                    if (int.TryParse(baseUnitEntries[3], out IntTest))
                    { ePrefix = (eUnitPrefix)IntTest; }
                    else if (!Enum.TryParse(baseUnitEntries[3], out ePrefix))
                    {
                        ePrefix = TwinCAT.Scope2.Communications.eUnitPrefix.none;
                    }
                }
                myUnit = new TwinCAT.Scope2.Communications.Unit(eBaseUnit, ePrefix, scaleFactor, offset);
                // When the constructor leaves Symbol null, it is decoded from the raw first field;
                // for example "F01" gives "m/s".
                if (myUnit.Symbol == null)
                {
                    myUnit.Symbol = GetSymbolFromEnumValues(baseUnitEntries[0]);
                }
            }
            return myUnit;
        }

        /// <summary>
        /// Add leading zeros to enum value string
        /// </summary>
        /// <param name="value">Hexadecimal value</param>
        /// <returns>Enum value string</returns>
        public static string GetEnumHexValue(string value)
        {
            string hexValueString = "";
            // Pads to eight hex digits and adds "0x", so "1A" becomes "0x0000001A"; longer strings
            // only get the prefix, and a null value throws when Length is read.
            switch (value.Length)
            {
                case 0: return "0x" + "00000000" + value;
                case 1: return "0x" + "0000000" + value;
                case 2: return "0x" + "000000" + value;
                // This case stores the result and returns it after the switch, which gives the
                // same string as the other cases.
                case 3: hexValueString = "0x" + "00000" + value;
                    break;
                case 4: return "0x" + "0000" + value;
                case 5: return "0x" + "000" + value;
                case 6: return "0x" + "00" + value;
                case 7: return "0x" + "0" + value;
                default: return "0x" + value;
            }
            return hexValueString;
        }

        /// <summary>
        /// Read enum value and create unit symbol
        /// </summary>
        /// <param name="enumValue">Hexadecimal enum value</param>
        /// <returns>Returns created unit symbol</returns>
        public static string GetSymbolFromEnumValues(string enumValue)
        {
            string unitString         = "";
            string subUnitString      = "";
            string hexValueString     = enumValue;
            string hexEnumValueString = "";
            string numerator          = "";
            string denominator        = "";
            int    len                = hexValueString.Length;
            // Left-pads to eight digits so that each position stands for one base unit; longer
            // input is used unpadded.
            switch (len)
            {
                case 0:
                    hexEnumValueString = "00000000" + hexValueString; break;
                case 1:
                    hexEnumValueString = "0000000" + hexValueString; break;
                case 2:
                    hexEnumValueString = "000000" + hexValueString; break;
                case 3:
                    hexEnumValueString = "00000" + hexValueString; break;
                case 4:
                    hexEnumValueString = "0000" + hexValueString; break;
                case 5:
                    hexEnumValueString = "000" + hexValueString; break;
                case 6:
                    hexEnumValueString = "00" + hexValueString; break;
                case 7:
                    hexEnumValueString = "0" + hexValueString; break;
                default:
                    hexEnumValueString = hexValueString; break;
            }
            // From left to right the positions stand for rad, cd, mol, K, A, s, kg and m; a '0'
            // digit means that unit is absent.
            for (int i = 0; i < hexEnumValueString.Length; i++)
            {
                if (hexEnumValueString[i].Equals('0'))
                {
                    continue;
                }
                else
                {
                    switch (i)
                    {
                        case 0: subUnitString = "rad";
                            break;
                        case 1: subUnitString = "cd";
                            break;
                        case 2: subUnitString = "mol";
                            break;
                        case 3: subUnitString = "K";
                            break;
                        case 4: subUnitString = "A";
                            break;
                        case 5: subUnitString = "s";
                            break;
                        case 6: subUnitString = "kg";
                            break;
                        case 7: subUnitString = "m";
                            break;
                    }
                    // GetExponent marks a negative exponent with a leading '*'. That sends the
                    // unit to the denominator with the marker removed, so the superscript shows
                    // only the magnitude. For example, "00000F01" puts s with exponent F in the
                    // denominator and m with 1 in the numerator, giving "m/s".
                    unitString = string.Format("{0}{1}", subUnitString, GetExponent(hexEnumValueString, i));
                    if (unitString.Contains("*"))
                    {
                        denominator += unitString.Replace("*", "");
                    }
                    else
                    {
                        numerator += unitString;
                    }
                }
                
                
            }
            // When every exponent is negative the numerator becomes "1"; for example "00000F00"
            // gives "1/s".
            if (numerator.Equals(""))
            {
                numerator = "1";
            }
            // The slash is always written, so a code with no negative exponent ends with it; for
            // example "1" gives "m/".
            return string.Format("{0}/{1}", numerator, denominator);
        }

        /// <summary>
        /// Turns one hex digit into a superscript exponent. Digits 2 to 7 are positive powers.
        /// Digits 9 to F are four-bit two's complement, from F = -1 down to 9 = -7, and come back
        /// with a '*' prefix. A '1', an '8', lower-case letters and any other character give an
        /// empty string, so that unit is written without an exponent and goes in the numerator.
        /// exponentIndex must lie inside the string.
        /// </summary>
        private static string GetExponent(string enumValueString, int exponentIndex)
        {
            string retVal = "";
            switch (enumValueString[exponentIndex])
            {
                case '2': retVal = "²";
                    break;
                case '3': retVal = "³";
                    break;
                case '4': retVal = "⁴";
                    break;
                case '5': retVal = "⁵";
                    break;
                case '6': retVal = "⁶";
                    break;
                case '7': retVal = "⁷";
                    break;
                case '9': retVal = "*⁷";
                    break;
                case 'A': retVal = "*⁶";
                    break;
                case 'B': retVal = "*⁵";
                    break;
                case 'C': retVal = "*⁴";
                    break;
                case 'D': retVal = "*³";
                    break;
                case 'E': retVal = "*²";
                    break;
                case 'F': retVal = "*";
                    break;
            }
            return retVal;
		}
        #endregion Static methods
    }
}
