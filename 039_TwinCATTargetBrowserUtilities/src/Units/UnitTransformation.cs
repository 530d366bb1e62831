/*
 * Describes a conversion from a source physical unit to a target unit: a scale factor, a display
 * name, a unit symbol and an optional source prefix. Setting BaseUnit, TargetUnit, ScaleFactor or
 * Name runs the same sequence: a validating event that can veto, then PropertyChanging, then the
 * field write, then a property-specific event and PropertyChanged. The symbol is derived from the
 * target unit by SetSymbol, which the constructor, the TargetUnit change path and ToString all
 * call. ReadUnitTransformationAttribute turns an attribute text into an instance.
 * DefaultCollection supplies a starting list of identity and fixed-scale transformations.
 */
namespace TwinCAT.TargetBrowser.Utilities.Units
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Instances can be copied with Clone and compared by value through both Equals overloads.
    /// Property grids and XML serialization read it through the attributes on its members.
    /// </summary>
    [Serializable]
    public class UnitTransformation : IHasBaseUnit, IEquatable<UnitTransformation>, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable
    {
        #region Members
        /// <summary>
        /// Source unit of the conversion. XmlSerializer skips BaseUnit, so this is stored and
        /// restored through BaseUnitValue as an int.
        /// </summary>
        private eUnitBase _baseUnit;

        private eUnitBase _targetUnit;

        private double _scaleFactor;

        private string _name;

        /// <summary>
        /// Free text held only for callers. Nothing in this class reads it or sets it apart from
        /// its property.
        /// </summary>
        private string sourceUnitString;

        private string targetUnitString;

        /// <summary>
        /// Prefix shown in front of the symbol by ToString. It does not take part in either Equals.
        /// </summary>
        private eUnitPrefix _sourceUnitPrefix;

        /// <summary>
        /// Derived from _targetUnit by SetSymbol, and stays null until SetSymbol has run. It is
        /// protected so subclasses that override SetSymbol can write it.
        /// </summary>
        protected string _symbol;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Identity transformation with scale 1 and name "None". SetSymbol is not called here, so
        /// Symbol stays null until ToString runs or TargetUnit changes.
        /// </summary>
        public UnitTransformation()
        {
            _baseUnit = eUnitBase.UnitOfOne;
            _targetUnit = eUnitBase.UnitOfOne;
            _scaleFactor = 1;
            _name = "None";
        }

        /// <param name="sourceUnit"></param>
        /// <param name="targetUnit"></param>
        /// <param name="scale"></param>
        /// <param name="name"></param>
        public UnitTransformation(eUnitBase sourceUnit, eUnitBase targetUnit, double scale, string name)
        {
            _baseUnit = sourceUnit;
            _targetUnit = targetUnit;
            // SetSymbol reads _targetUnit, so it must run after that field is assigned. Target
            // units without a case in SetSymbol leave the symbol null.
            this.SetSymbol();
            _scaleFactor = scale;
            _name = name;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the base unit.
        /// </summary>
        [Category("Unit")]
        [DisplayName("Source Unit")]
        [ReadOnly(true)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlIgnore]
        public eUnitBase BaseUnit
        {
            get 
            { 
                return _baseUnit; 
            }
            set
            {
                // Order: validation may veto, then PropertyChanging fires while the old value
                // still holds, then the field changes, then the change events fire.
                if ((_baseUnit != value) && this.OnSourceUnitValidating(value))
                {
                    this.OnBeforeSourceUnitChanged();
                    _baseUnit = value;
                    this.OnSourceUnitChanged();
                }
            }
        }

        /// <summary>
        /// Every handler receives the same args object, so with several subscribers the Cancel
        /// value left by the last one decides. It returns true when no handler is attached.
        /// </summary>
        protected internal virtual bool OnSourceUnitValidating(eUnitBase value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;

            if (SourceUnitValidating != null)
            {
                SourceUnitValidating(this, e);
            }

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> SourceUnitValidating;

        protected internal virtual void OnBeforeSourceUnitChanged()
        {
            this.RaisePropertyChanging("BaseUnit");
        }

        public event EventHandler SourceUnitChanged;

        protected internal virtual void OnSourceUnitChanged()
        {
            if (SourceUnitChanged != null)
            {
                SourceUnitChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("BaseUnit");
        }

        /// <summary>
        /// Integer view of the source unit that XmlSerializer round-trips instead of BaseUnit. Its
        /// setter writes the field directly, so no validation or change events run. Any int is
        /// accepted, even one that matches no enum member.
        /// </summary>
        [Browsable(false)]
        public int BaseUnitValue
        {
            get
            {
                return (int)this.BaseUnit;
            }
            set
            {
                if ((int)this.BaseUnit != value)
                {
                    // Unlike the BaseUnit setter, this bypasses OnSourceUnitValidating and both
                    // change notifications.
                    _baseUnit = (eUnitBase)value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the target unit.
        /// </summary>
        [Category("Unit")]
        [DisplayName("Target Unit")]
        [ReadOnly(true)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlIgnore]
        public eUnitBase TargetUnit
        {
            get { return _targetUnit; }
            set
            {
                // Follows the same veto-then-notify order as BaseUnit. The extra step is that the
                // symbol is rebuilt in OnTargetUnitChanged.
                if ((_targetUnit != value) && this.OnTargetUnitValidating(value))
                {
                    this.OnBeforeTargetUnitChanged();
                    _targetUnit = value;
                    this.OnTargetUnitChanged();
                }
            }
        }

        protected internal virtual bool OnTargetUnitValidating(eUnitBase value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;

            if (TargetUnitValidating != null)
            {
                TargetUnitValidating(this, e);
            }

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> TargetUnitValidating;

        protected internal virtual void OnBeforeTargetUnitChanged()
        {
            this.RaisePropertyChanging("TargetUnit");
        }

        public event EventHandler TargetUnitChanged;

        protected internal virtual void OnTargetUnitChanged()
        {
            // The symbol is refreshed before any handler runs, so TargetUnitChanged and
            // PropertyChanged subscribers already see the symbol of the new unit.
            this.SetSymbol();
            if (TargetUnitChanged != null)
            {
                TargetUnitChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("TargetUnit");
        }


        /// <summary>
        /// Integer form of TargetUnit used for XML serialization. Setting it does not call
        /// SetSymbol, so after deserialization Symbol keeps its previous value until ToString or a
        /// TargetUnit change rebuilds it.
        /// </summary>
        [Browsable(false)]
        public int TargetUnitValue
        {
            get
            {
                return (int)this.TargetUnit;
            }
            set
            {
                if ((int)this.TargetUnit != value)
                {
                    _targetUnit = (eUnitBase)value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        [Category("Unit")]
        [DisplayName("Scale Factor")]
        [ReadOnly(true)]
        [RefreshProperties(RefreshProperties.All)]
        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                // Uses exact double comparison, so 0.1 + 0.2 counts as a change from 0.3 and
                // raises the events.
                if ((_scaleFactor != value) && this.OnScaleFactorValidating(value))
                {
                    this.OnBeforeScaleFactorChanged();
                    _scaleFactor = value;
                    this.OnScaleFactorChanged();
                }
            }
        }

        protected internal virtual bool OnScaleFactorValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;

            if (ScaleFactorValidating != null)
            {
                ScaleFactorValidating(this, e);
            }

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ScaleFactorValidating;

        protected internal virtual void OnBeforeScaleFactorChanged()
        {
            this.RaisePropertyChanging("ScaleFactor");
        }

        public event EventHandler ScaleFactorChanged;

        protected internal virtual void OnScaleFactorChanged()
        {
            if (ScaleFactorChanged != null)
            {
                ScaleFactorChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ScaleFactor");
        }

        [Category("Unit")]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public string Name
        {
            get 
            {
                return _name;
            }
            set
            {
                // A transition from null to a value raises PropertyChanged and NameChanged without
                // a preceding PropertyChanging. Assigning null still runs validation and both
                // events.
                if ((_name != value) && this.OnNameValidating(value))
                {
                    if(_name != null) this.OnBeforeNameChanged();
                    _name = value;
                    this.OnNameChanged();
                }
            }
        }

        protected internal virtual bool OnNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;

            if (NameValidating != null)
            {
                NameValidating(this, e);
            }

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> NameValidating;

        protected internal virtual void OnBeforeNameChanged()
        {
            this.RaisePropertyChanging("Name");
        }

        public event EventHandler NameChanged;

        protected internal virtual void OnNameChanged()
        {
            if (NameChanged != null)
            {
                NameChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Name");
        }

        [Browsable(false)]
        public string SourceUnitString
        {
            // Plain storage with no events and no effect on BaseUnit.
            get { return sourceUnitString; }
            set { sourceUnitString = value; }
        }

        [Browsable(false)]
        public string TargetUnitString
        {
            get { return targetUnitString; }
            set { targetUnitString = value; }
        }

        /// <summary>
        /// Property changed notification support
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changing notification support
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        [Browsable(false)]
        public eUnitPrefix SourceUnitPrefix
        {
            get { return _sourceUnitPrefix; }
            set 
            { 
                _sourceUnitPrefix = value; 
            }
        }

        [Browsable(false)]
        public string Symbol
        {
            get 
            { 
                return _symbol; 
            }
            set
            { 
                // Writes without raising PropertyChanged. The next SetSymbol call overwrites this
                // value unless the target unit has no case there.
                if(_symbol != value) _symbol = value;
            }
        }

        #region Supporting functions
        /// <summary>
        /// Raised just before a field changes, so listeners can still read the old value from the
        /// instance.
        /// </summary>
        private void RaisePropertyChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Iterator method, so nothing is built until the result is enumerated. Each enumeration
        /// builds new instances. The list holds one identity transformation per eUnitBase value
        /// (same source and target, scale 1, name "None"), followed by three
        /// Voltage-to-Acceleration entries with fixed scales.
        /// </summary>
        public static IEnumerable<UnitTransformation> DefaultCollection() 
        {
            List<UnitTransformation> defaultTransforms = new List<UnitTransformation>();

            foreach (eUnitBase bUnit in Enum.GetValues(typeof(eUnitBase))) 
            {
                // Because Enum.GetValues is used, adding a member to eUnitBase adds an identity
                // entry here automatically.
                UnitTransformation trns = new UnitTransformation(bUnit, bUnit, 1, "None");
                defaultTransforms.Add(trns);
            }
            UnitTransformation pcbTrns = new UnitTransformation(eUnitBase.Voltage, eUnitBase.Acceleration, 27978576.40435324, "PCB 608A11 (Accelerometer)");
            defaultTransforms.Add(pcbTrns);

            UnitTransformation pcbTrns2 = new UnitTransformation(eUnitBase.Voltage, eUnitBase.Acceleration, 52284028.58833123, "PCB 603C05 (Accelerometer)");
            defaultTransforms.Add(pcbTrns2);

            UnitTransformation pcbTrns3 = new UnitTransformation(eUnitBase.Voltage, eUnitBase.Acceleration, 490196078.4313726, "PCB 603C00 (Accelerometer)");
            defaultTransforms.Add(pcbTrns3);

            foreach (UnitTransformation trns in defaultTransforms)
            {
                yield return trns;
            }
        }

        public override string ToString()
        {
            // Rebuilding the symbol here keeps the text correct even after TargetUnitValue or
            // Symbol were set directly.
            this.SetSymbol();
            // With eUnitPrefix.none, PrefixSymbol returns an empty string, so both branches
            // produce the same text in that case. For example, prefix milli, target Acceleration
            // and name "S" give "mm/s² (Acceleration) [S]".
            if (!_sourceUnitPrefix.Equals(eUnitPrefix.none))
            {
                return this.PrefixSymbol +
                    this._symbol + " (" +
                    this._targetUnit + ") [" +
                   this._name + "]";
            }
            else
            {
                return this._symbol + " (" +
                   this._targetUnit + ") [" +
                   this._name + "]";
            }
        }

        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Compares the same four values as Equals(UnitTransformation). Prefix, symbol and the
            // two unit strings are ignored, so transformations differing only in prefix are equal.
            if (obj is UnitTransformation)
            {
                bool retVal = false;
                retVal = (_baseUnit.Equals(((UnitTransformation)obj).BaseUnit) &&
                    _targetUnit.Equals(((UnitTransformation)obj).TargetUnit) &&
                    _scaleFactor.Equals(((UnitTransformation)obj).ScaleFactor) &&
                    _name.Equals(((UnitTransformation)obj).Name));
                return retVal;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the source prefix to its one-character symbol, with "µ" for micro and "D" for deka.
        /// Both none and any unlisted value give an empty string.
        /// </summary>
        [Browsable(false)]
        public string PrefixSymbol
        {
            get            
            {
                switch (this._sourceUnitPrefix)
                {
                    case eUnitPrefix.yocto:
                        return "y";
                    case eUnitPrefix.zepto:
                        return "z";
                    case eUnitPrefix.atto:
                        return "a";
                    case eUnitPrefix.femto:
                        return "f";
                    case eUnitPrefix.pico:
                        return "p";
                    case eUnitPrefix.nano:
                        return "n";
                    case eUnitPrefix.micro:
                        return "µ";
                    case eUnitPrefix.milli:
                        return "m";
                    case eUnitPrefix.centi:
                        return "c";
                    case eUnitPrefix.deci:
                        return "d";
                    case eUnitPrefix.none:
                        return "";
                    case eUnitPrefix.deka:
                        return "D";
                    case eUnitPrefix.hecto:
                        return "h";
                    case eUnitPrefix.kilo:
                        return "k";
                    case eUnitPrefix.mega:
                        return "M";
                    case eUnitPrefix.giga:
                        return "G";
                    case eUnitPrefix.tera:
                        return "T";
                    case eUnitPrefix.peta:
                        return "P";
                    case eUnitPrefix.exa:
                        return "E";
                    case eUnitPrefix.zetta:
                        return "Z";
                    case eUnitPrefix.yotta:
                        return "Y";
                    default:
                        return "";
                }
                
               
            }
        }

        /// <summary>
        /// Induce symbol creation
        /// </summary>
        public virtual void SetSymbol()
        {
            // Picks the symbol from the target unit only; the source unit never affects it. A
            // target with no case leaves _symbol as it was, which is null for a newly constructed
            // instance.
            switch (this._targetUnit)
            {
                case eUnitBase.UnitOfOne:
                    _symbol = "1";                    
                    break;
                case eUnitBase.Length:
                    _symbol = "m";
                    break;
                case eUnitBase.Mass:
                    _symbol = "g";
                    break;
                case eUnitBase.Time:
                    _symbol = "s";
                    break;
                case eUnitBase.Current:
                    _symbol = "A";
                    break;
                case eUnitBase.Temperature:
                    _symbol = "°C";
                    break;
                case eUnitBase.AmountOfSubstance:
                    _symbol = "mol";
                    break;
                case eUnitBase.LuminousIntensity:
                    _symbol = "cd";
                    break;
                case eUnitBase.Angle:
                    _symbol = "rad";
                    break;
                case eUnitBase.Area:
                    _symbol = "m²";
                    break;
                case eUnitBase.Volume:
                    _symbol = "m³";
                    break;
                case eUnitBase.Force:
                    _symbol = "N";
                    break;
                case eUnitBase.Pressure:
                    _symbol = "Pa";
                    break;
                case eUnitBase.Velocity:
                    _symbol = "m/s";
                    break;
                case eUnitBase.Acceleration:
                    _symbol = "m/s²";
                    break;
                case eUnitBase.AngularVelocity:
                    _symbol = "rad/s";
                    break;
                case eUnitBase.AngularAcceleration:
                    _symbol = "rad/s²";
                    break;
                case eUnitBase.Frequency:
                    _symbol = "Hz";
                    break;
                case eUnitBase.Power:
                    _symbol = "W";
                    break;
                case eUnitBase.Energy:
                    _symbol = "J";
                    break;
                case eUnitBase.Voltage:
                    _symbol = "V";
                    break;
                case eUnitBase.Charge:
                    _symbol = "C";
                    break;
                case eUnitBase.Capacity:
                    _symbol = "F";
                    break;
                case eUnitBase.Resistance:
                    _symbol = "Ohm";
                    break;
                case eUnitBase.Inductance:
                    _symbol = "H";
                    break;
                case eUnitBase.MagneticFlux:
                    _symbol = "Wb";
                    break;
                case eUnitBase.Conductance:
                    _symbol = "S";
                    break;
                case eUnitBase.MagneticFluxDensity:
                    _symbol = "T";
                    break;
                case eUnitBase.SolidAngle:
                    _symbol = "sr";
                    break;
                case eUnitBase.LuminousFlux:
                    _symbol = "lm";
                    break;
                case eUnitBase.Illuminance:
                    _symbol = "Lux";
                    break;
                case eUnitBase.AbsorbedDose:
                    _symbol = "Gy";
                    break;
                case eUnitBase.CatalyticActivity:
                    _symbol = "kat";
                    break;               
                default:
                    break;
            }
        }

        /// <param name="transformationValues"></param>
        /// <returns></returns>
        public static UnitTransformation ReadUnitTransformationAttribute(string transformationValues)
        {
            eUnitBase sourceUnit = eUnitBase.UnitOfOne;
            eUnitBase targetUnit = eUnitBase.UnitOfOne;
            double scaleFactor = 1;
            string name = "";

            string attribute = transformationValues;

            // The fixed en-US culture makes the decimal separator "." regardless of the machine's
            // settings.
            var culture = CultureInfo.CreateSpecificCulture("en-US");

            UnitTransformation result = new UnitTransformation(sourceUnit, targetUnit, scaleFactor, name);

            if (!string.IsNullOrEmpty(attribute))
            {
                // Commas act as separators too, so a scale written as "2,5" is split into two
                // entries. Empty pieces are dropped before cleanup, so later positions shift.
                string[] transformEntries = attribute.Split(new[] { ';', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                //Cleanup of some strings like '=' and ' '
                for (int i = 0; i < transformEntries.Length; i++)
                {
                    // Removes wrapper text and every space, so a name such as "My Sensor" comes
                    // out as "MySensor". For example, "UnitTransformation :=
                    // 'Voltage;Acceleration;2.5;Sensor'" becomes
                    // ["Voltage","Acceleration","2.5","Sensor"].
                    transformEntries[i] = transformEntries[i].Replace("UnitTransformation", "");
                    transformEntries[i] = transformEntries[i].Replace("'", "");
                    transformEntries[i] = transformEntries[i].Replace(":=", "");
                    transformEntries[i] = transformEntries[i].Replace("=", "");
                    transformEntries[i] = transformEntries[i].Replace(" ", "");
                    transformEntries[i] = transformEntries[i].Replace("<", "");
                    transformEntries[i] = transformEntries[i].Replace(">", "");
                    transformEntries[i] = transformEntries[i].Replace("&gt", "");
                    transformEntries[i] = transformEntries[i].Replace("&lt", "");
                }
                // When any entry is exactly "Value", every entry equal to the first one is
                // removed, and then every entry equal to the last remaining one. For example,
                // ["Value","Voltage","Acceleration","2","S","X"] becomes
                // ["Voltage","Acceleration","2","S"].
                if (transformEntries.Contains("Value"))
                {
                    transformEntries = transformEntries.Where(w => w != transformEntries[0]).ToArray();
                    transformEntries = transformEntries.Where(w => w != transformEntries[transformEntries.Length - 1]).ToArray();
                }

                if (transformEntries.Length > 0)
                {
                    int valueSourceUnit = (int)sourceUnit;
                    // A numeric entry is cast straight to the enum without a range check. A text
                    // entry must match a member name with the same case, because Enum.TryParse is
                    // called here without ignoreCase.
                    if (int.TryParse(transformEntries[0],out valueSourceUnit))
                    {
                        sourceUnit = (eUnitBase)valueSourceUnit;
                    }
                    else if(!Enum.TryParse(transformEntries[0], out sourceUnit))
                    {
                        sourceUnit = eUnitBase.UnitOfOne;
                        result = new UnitTransformation(sourceUnit, targetUnit, scaleFactor, name);
                        return result;
                    }
                }
                if (transformEntries.Length > 1)
                {                 
                    int valueTargetUnit = (int)targetUnit;
                    if (int.TryParse(transformEntries[1], out valueTargetUnit))
                    {
                        targetUnit = (eUnitBase)valueTargetUnit;
                    }
                    else if (!Enum.TryParse(transformEntries[1], out targetUnit))
                    {
                        targetUnit = eUnitBase.UnitOfOne;
                        result = new UnitTransformation(sourceUnit, targetUnit, scaleFactor, name);
                        return result;
                    }
                }
                if (transformEntries.Length > 2)
                {
                    // NumberStyles.Float allows a sign, a decimal point and an exponent such as
                    // "1e-3" but no thousands separators. A failed parse falls back to 1 rather
                    // than the 0 that TryParse leaves.
                    if (!double.TryParse(transformEntries[2], NumberStyles.Float, culture, out scaleFactor))
                    {
                        scaleFactor = 1;
                    }
                }
                if (transformEntries.Length > 3)
                {
                    // A name emptied by the cleanup, for example "''", is replaced by
                    // "Source->Target", as in "Voltage->Acceleration". With fewer than four
                    // entries the name stays empty.
                    name = transformEntries[3];

                    if (string.IsNullOrEmpty(name))
                    {
                        name = string.Format("{0}->{1}", sourceUnit, targetUnit);
                    }
                }
               
                result = new UnitTransformation(sourceUnit, targetUnit, scaleFactor, name);

                // The symbol is null only when the target unit has no case in SetSymbol. That
                // needs a second entry, so transformEntries[1] exists when this fallback runs.
                if (result.Symbol == null)
                {
                    // Passes the raw second entry, not the parsed enum, so the lookup sees the
                    // text exactly as it stood after cleanup.
                    result.Symbol = Unit.GetSymbolFromEnumValues(transformEntries[1]);
                }        
            }

            return result;
        }

        /// <summary>
        /// Compares name, units and scale factor with another transformation.
        /// </summary>
        /// <param name="other">The other UnitTransformation</param>
        /// <returns></returns>
        public bool Equals(UnitTransformation other)
        {
            // Same fields as Equals(object), checked one by one and returning at the first
            // difference. The string comparison is ordinal and handles two null names as equal.
            if (_name != other._name)
            {
                return false;
            }
            if (_baseUnit != other._baseUnit)
            {
                return false;
            }
            if (_targetUnit != other._targetUnit)
            {
                return false;
            }
            if (_scaleFactor != other._scaleFactor)
            {
                return false;
            }
            return true;
        }

        public object Clone()
        {
            // Shallow copy: field-like event delegates are copied too, so the clone starts with
            // the same subscribers as the original.
            return this.MemberwiseClone();
        }
    }


}
