/*
 * Models a unit of measurement as a base quantity plus a prefix, a scale factor and an offset, and
 * keeps a name, symbol and display text derived from them. Every editable property follows the
 * same sequence: a cancellable validating event, PropertyChanging, the assignment, a refresh of
 * name, symbol and text through SetNameNSymbol, a property-specific changed event, then
 * PropertyChanged. Static members build a default list of units and parse a comma- or
 * semicolon-separated base-unit attribute into a Unit. When the base unit has no fixed symbol,
 * they compose one from a string of exponent digits. Equality compares the numeric settings and
 * the name extension, not the derived texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;


namespace TwinCAT.TargetBrowser.Utilities.Units
{
    /// <summary>
    /// Marked Serializable while every event backing field is NonSerialized, so binary
    /// serialization stores settings and texts but no subscribers.
    /// </summary>
    [Serializable()]
    public class Unit : IUnit, IHasBaseUnit, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable
    {

        #region Fields
        /// <summary>
        /// Written directly by the constructors and by BaseUnitValue; only the BaseUnit setter runs
        /// validation and refreshes _name and _symbol.
        /// </summary>
        private eUnitBase _baseUnit;
        protected eUnitPrefix _prefix;
        protected double _scaleFactor;
        private double _offset;
        protected String _name;
        protected String _symbol;
        /// <summary>
        /// The text ToString returns. Every On...Changed method rebuilds it as prefix+symbol+"
        /// (name) ", which drops any bracketed name extension a constructor added.
        /// </summary>
        private String _returnText;
        /// <summary>
        /// Read and written only through BaseUnitString; nothing else in this class uses it.
        /// </summary>
        private string baseUnitString;
        /// <summary>
        /// Kept exactly as passed to the constructor, including null and "Manual"; Equals compares
        /// it.
        /// </summary>
        private String _nameExtension;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// SetNameNSymbol is not called here, so Name and Symbol stay null and the text built below
        /// is " () ", because null concatenates as empty and the none prefix is "".
        /// </summary>
        public Unit()
        {
            _baseUnit = eUnitBase.UnitOfOne;
            _prefix = eUnitPrefix.none;
            _scaleFactor = 1.0D;
            _offset = 0.0D;
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
        }
        /// <summary>
        /// Name, symbol and text follow from baseUnit and prefix; scaleFactor and offset never
        /// enter the text. Example: Voltage with milli gives "mV (Voltage) ".
        /// </summary>
        public Unit(eUnitBase baseUnit, eUnitPrefix prefix, double scaleFactor, double offset)
        {
            _baseUnit = baseUnit;
            _prefix = prefix;
            _scaleFactor = scaleFactor;
            _offset = offset;
            SetNameNSymbol();
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
        }
        /// <summary>
        /// Same as the four-argument constructor, except that nameExtension shapes the display
        /// text.
        /// </summary>
        public Unit(eUnitBase baseUnit, eUnitPrefix prefix, double scaleFactor, double offset, String nameExtension)
        {
            _baseUnit = baseUnit;
            _prefix = prefix;
            _scaleFactor = scaleFactor;
            _offset = offset;
            SetNameNSymbol();
            // Only the exact, case-sensitive value "Manual" replaces the whole display text with
            // that word and no symbol.
            if (!"Manual".Equals(nameExtension))
            {
                // Example: Voltage, none, extension "X" gives "V (Voltage) [X]"; a null or empty
                // extension gives the plain text with its trailing space.
                if (nameExtension != null && !nameExtension.Equals(""))
                {
                    _returnText = PrefixSymbol + _symbol + " (" + _name + ") [" + nameExtension + "]";
                }
                else
                {
                    _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
                }
            }
            else
            {
                _returnText = nameExtension;
            }
            _nameExtension = nameExtension;
        }
        #endregion

        #region Properties associated with Events
        [RefreshProperties(RefreshProperties.All), Category("Unit"), DisplayName("Base Unit"), Browsable(true), XmlIgnore]
        public eUnitBase BaseUnit
        {
            get { return _baseUnit; }
            set
            {
                // Does nothing when the value is unchanged or a BaseUnitValidating handler
                // cancels; otherwise PropertyChanging fires before the field changes and both
                // changed events fire after it.
                if ((_baseUnit != value) && (this.OnBaseUnitValidating(value)))
                {
                    this.OnBeforeBaseUnitChanged();
                    _baseUnit = value;
                    this.OnBaseUnitChanged();
                }
            }
        }
        /// <summary>
        /// Returns true when no handler is attached. Handlers share one args object, so any of them
        /// can veto, and the last one to set Cancel decides.
        /// </summary>
        protected internal virtual bool OnBaseUnitValidating(eUnitBase value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;
            if (this.BaseUnitValidating != null)
                BaseUnitValidating(this, args);
            return !args.Cancel;
        }
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> BaseUnitValidating;
        protected internal virtual void OnBeforeBaseUnitChanged()
        {
            RaisePropertyChanging("BaseUnit");
        }
        [field: NonSerialized]
        public event EventHandler BaseUnitChanged;
        protected internal virtual void OnBaseUnitChanged()
        {
            // Name, symbol and text are refreshed before the events are raised, so handlers
            // already read the new Name, Symbol and ToString.
            SetNameNSymbol();
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
            if (this.BaseUnitChanged != null)
                BaseUnitChanged(this, EventArgs.Empty);
            RaisePropertyChanged("BaseUnit");
        }
        /// <summary>
        /// BaseUnit carries XmlIgnore, so the XML serializer reads and writes the base unit through
        /// this integer instead.
        /// </summary>
        [Browsable(false)]
        public Int32 BaseUnitValue
        {
            get { return (Int32)this.BaseUnit; }
            set
            {
                if ((Int32)this.BaseUnit != value)
                {
                    // Writes the field directly, with no validation and no events. _name, _symbol
                    // and _returnText keep the values of the previous base unit. Any integer is
                    // accepted, including values with no eUnitBase name.
                    _baseUnit = (eUnitBase)value;
                }
            }
        }
        [RefreshProperties(RefreshProperties.All), Category("Unit"), DisplayName("Prefix")]
        public eUnitPrefix Prefix
        {
            get { return _prefix; }
            set
            {
                // Same guard-and-notify sequence as BaseUnit, with PrefixValidating as the veto.
                if ((_prefix != value) && (this.OnPrefixValidating(value)))
                {
                    this.OnBeforePrefixChanged();
                    _prefix = value;
                    this.OnPrefixChanged();
                    
                }
            }
        }
        protected internal virtual bool OnPrefixValidating(eUnitPrefix value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;
            if (this.PrefixValidating != null)
                PrefixValidating(this, args);
            return !args.Cancel;
        }
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> PrefixValidating;        
        protected internal virtual void OnBeforePrefixChanged()
        {
            RaisePropertyChanging("Prefix");
        }
        [field: NonSerialized]
        public event EventHandler PrefixChanged;
        protected internal virtual void OnPrefixChanged()
        {
            // The base unit has not changed, so name and symbol come out the same; the text is
            // rebuilt because PrefixSymbol now differs.
            SetNameNSymbol();
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
            if (this.PrefixChanged != null)
                PrefixChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Prefix");
        }
        [RefreshProperties(RefreshProperties.All), Category("Unit"), DisplayName("Scale Factor")]
        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                // Same sequence as BaseUnit, with ScaleFactorValidating able to veto the new
                // factor.
                if ((_scaleFactor != value) && (this.OnScaleFactorValidating(value)))
                {
                    this.OnBeforeScaleFactorChanged();
                    _scaleFactor = value;
                    this.OnScaleFactorChanged();
                }
            }
        }

        protected internal virtual bool OnScaleFactorValidating(double value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;
            if (this.ScaleFactorValidating != null)
                ScaleFactorValidating(this, args);
            return !args.Cancel;
        }
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> ScaleFactorValidating;
        protected internal virtual void OnBeforeScaleFactorChanged()
        {
            RaisePropertyChanging("ScaleFactor");
        }
        [field: NonSerialized]
        public event EventHandler ScaleFactorChanged;
        protected internal virtual void OnScaleFactorChanged()
        {
            // The factor is not part of the display text, so this only resets the text to its
            // plain form and notifies listeners.
            SetNameNSymbol();
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
            if (this.ScaleFactorChanged != null)
                ScaleFactorChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ScaleFactor");
        }
        [RefreshProperties(RefreshProperties.All), Category("Unit"), DisplayName("Offset")]
        public double Offset
        {
            get { return _offset; }
            set
            {
                // Same sequence as the other properties, vetoed through OffsetValidating.
                if ((_offset != value) && (this.OnOffsetValidating(value)))
                {
                    this.OnBeforeOffsetChanged();
                    _offset = value;
                    this.OnOffsetChanged();
                }
            }
        }
        protected internal virtual bool OnOffsetValidating(double value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;
            if (this.OffsetValidating != null)
                OffsetValidating(this, args);
            return !args.Cancel;
        }
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> OffsetValidating;
        protected internal virtual void OnBeforeOffsetChanged()
        {
            RaisePropertyChanging("Offset");
        }
        [field: NonSerialized]
        public event EventHandler OffsetChanged;
        protected internal virtual void OnOffsetChanged()
        {
            // As with the scale factor, the offset does not appear in the text; the rebuild
            // removes any name extension.
            SetNameNSymbol();
            _returnText = PrefixSymbol + _symbol + " (" + _name + ") ";
            if (this.OffsetChanged != null)
                OffsetChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Offset");
        }
        #endregion

        #region INotifyPropertyChanged Members
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region INotifyPropChanging Members
        [field: NonSerialized]
        public event PropertyChangingEventHandler PropertyChanging;
        #endregion

        #region ObservableProperty raise events Members

        /// <summary>
        /// Shared by all four properties and raised before the field changes, so listeners can
        /// still read the old value.
        /// </summary>
        private void RaisePropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }
        /// <summary>
        /// Raised last, after the property-specific changed event.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Other Properties
        //Name and Symbol should only depend on BaseUnitNumber
        [Browsable(false)]
        public String Name
        {
            // Read-only here; only SetNameNSymbol assigns it.
            get { return _name; }
        }
        [Browsable(false)]
        public String Symbol
        {
            get { return _symbol; }
            // ReadBaseUnitAttribute sets this directly when SetNameNSymbol leaves the symbol null.
            // A later property change replaces it only for base units that SetNameNSymbol knows.
            set { _symbol = value; }
        }
        [Browsable(false)]
        public String ReturnText
        {
            get { return _returnText; }
            // Any On...Changed method overwrites a value set here.
            set { _returnText = value; }
        }
        [Browsable(false)]
        public String PrefixSymbol
        {
            get
            {
                // Maps each prefix to its one-letter SI symbol. Deka uses "D", and any value
                // without a listed case yields "", like none.
                switch (_prefix)
                {
                    case eUnitPrefix.yocto: return "y";
                    case eUnitPrefix.zepto: return "z";
                    case eUnitPrefix.atto: return "a";
                    case eUnitPrefix.femto: return "f";
                    case eUnitPrefix.pico: return "p";
                    case eUnitPrefix.nano: return "n";
                    case eUnitPrefix.micro: return "\u00b5";
                    case eUnitPrefix.milli: return "m";
                    case eUnitPrefix.centi: return "c";
                    case eUnitPrefix.deci: return "d";
                    case eUnitPrefix.none: return "";
                    case eUnitPrefix.deka: return "D";
                    case eUnitPrefix.hecto: return "h";
                    case eUnitPrefix.kilo: return "k";
                    case eUnitPrefix.mega: return "M";
                    case eUnitPrefix.giga: return "G";
                    case eUnitPrefix.tera: return "T";
                    case eUnitPrefix.peta: return "P";
                    case eUnitPrefix.exa: return "E";
                    case eUnitPrefix.zetta: return "Z";
                    case eUnitPrefix.yotta: return "Y";
                    default: return "";
                }
            }
        }
        [Browsable(false)]
        public String BaseUnitString
        {
            get { return baseUnitString; }
            set { baseUnitString = value; }
        }
        [Browsable(false)]
        public String NameExtension
        {
            get { return _nameExtension; }
            set { _nameExtension = value; }
        }
        #endregion

        #region Collections
        /// <summary>
        /// The whole list is built when enumeration starts, not when this method is called, and
        /// each enumeration creates new instances.
        /// </summary>
        public static IEnumerable<Unit> DefaultCollection()
        {
            List<Unit> collection = new List<Unit>();
            Unit u;
            // Adds one plain unit for each eUnitBase value, with prefix none, factor 1 and offset
            // 0, and text as from the four-argument constructor.
            foreach (eUnitBase i in Enum.GetValues(typeof(eUnitBase)))
            {
                u = new Unit((eUnitBase)i, eUnitPrefix.none, 1.0f, 0.0D);
                collection.Add(u);
            }
            // The four extra units carry fixed factors and a bracketed name extension, so Equals
            // and the display text tell them apart from the plain units.
            u = new Unit(eUnitBase.Resistance, eUnitPrefix.kilo, 0.596046518808188d, 0.0D, "EL3751-0020 [R 5kOhm, Legacy]");
            collection.Add(u);
            u = new Unit(eUnitBase.Temperature, eUnitPrefix.none, 0.01D, 0.0D, "EL3751-0020 [RTD]");
            collection.Add(u);
            u = new Unit(eUnitBase.UnitOfOne, eUnitPrefix.none, 1.28E-05d, 0.0D, "EL3751-0020 [Potentiometer, Extended]");
            collection.Add(u);
            u = new Unit(eUnitBase.UnitOfOne, eUnitPrefix.none, 1.19209303761638E-05d, 0.0D, "EL3751-0020 [Potentiometer, Legacy]");
            collection.Add(u);
            foreach (Unit ele in collection)
            {
                yield return ele;
            }
        }
        #endregion

        #region Public virtual Methods
        /// <summary>
        /// Applies the factor, then divides by ten to the given power. Example: raw 2000, factor
        /// 0.5, prefix 3 gives 2000 × 0.5 / 1000 = 1. The offset enters neither overload.
        /// </summary>
        public virtual double Scale(double raw, Int32 prefix)
        {
            return (double)(raw * _scaleFactor / Math.Pow(10.0D, (double)prefix));
        }
        /// <summary>
        /// Applies only the factor; the stored prefix and the offset are not used.
        /// </summary>
        public virtual double Scale(double raw)
        {
            return (double)(raw * _scaleFactor);
        }
        /// <summary>
        /// A base unit without a case here leaves _name and _symbol as they were, which is null on
        /// a fresh instance; ReadBaseUnitAttribute tests for that null.
        /// </summary>
        public virtual void SetNameNSymbol()
        {
            switch (_baseUnit)
            {
                case eUnitBase.UnitOfOne:
                    _name = "Unit of One";
                    _symbol = "1";
                    break;
                case eUnitBase.Length:
                    _name = "Length";
                    _symbol = "m";
                    break;
                case eUnitBase.Mass:
                    _name = "Mass";
                    _symbol = "g";
                    break;
                case eUnitBase.Time:
                    _name = "Time";
                    _symbol = "s";
                    break;
                case eUnitBase.Current:
                    _name = "Current";
                    _symbol = "A";
                    break;
                case eUnitBase.Temperature:
                    _name = "Temperature";
                    _symbol = "\u00b0C";
                    break;
                case eUnitBase.AmountOfSubstance:
                    _name = "Amount of Substance";
                    _symbol = "mol";
                    break;
                case eUnitBase.LuminousIntensity:
                    _name = "Luminous Intensitsy";
                    _symbol = "cd";
                    break;
                case eUnitBase.Angle:
                    _name = "Angle";
                    _symbol = "rad";
                    break;
                case eUnitBase.Area:
                    _name = "Area";
                    _symbol = "m\u00b2";
                    break;
                case eUnitBase.Volume:
                    _name = "Volume";
                    _symbol = "m\u00b3";
                    break;
                case eUnitBase.Force:
                    _name = "Force";
                    _symbol = "N";
                    break;
                case eUnitBase.Pressure:
                    _name = "Pressure";
                    _symbol = "Pa";
                    break;
                case eUnitBase.Velocity:
                    _name = "Velocity";
                    _symbol = "m/s";
                    break;
                case eUnitBase.Acceleration:
                    _name = "Acceleration";
                    _symbol = "m/s\u00b2";
                    break;
                case eUnitBase.AngularVelocity:
                    _name = "Angular Velocity";
                    _symbol = "rad/s";
                    break;
                case eUnitBase.AngularAcceleration:
                    _name = "Angular Acceleration";
                    _symbol = "rad/s\u00b2";
                    break;
                case eUnitBase.Frequency:
                    _name = "Frequency";
                    _symbol = "Hz";
                    break;
                case eUnitBase.Power:
                    _name = "Power";
                    _symbol = "W";
                    break;
                case eUnitBase.Energy:
                    _name = "Energy";
                    _symbol = "J";
                    break;
                case eUnitBase.Voltage:
                    _name = "Voltage";
                    _symbol = "V";
                    break;
                case eUnitBase.Charge:
                    _name = "Charge";
                    _symbol = "C";
                    break;
                case eUnitBase.Capacity:
                    _name = "Capacity";
                    _symbol = "F";
                    break;
                case eUnitBase.Resistance:
                    _name = "Resistance";
                    _symbol = "Ohm";
                    break;
                case eUnitBase.Inductance:
                    _name = "Inductance";
                    _symbol = "H";
                    break;
                case eUnitBase.Conductance:
                    _name = "Conductance";
                    _symbol = "S";
                    break;
                case eUnitBase.MagneticFlux:
                    _name = "Magnetic Flux";
                    _symbol = "Wb";
                    break;
                case eUnitBase.MagneticFluxDensity:
                    _name = "Magnetic Flux Density";
                    _symbol = "T";
                    break;
                case eUnitBase.SolidAngle:
                    _name = "Solid Angle";
                    _symbol = "sr";
                    break;
                case eUnitBase.LuminousFlux:
                    _name = "Luminous Flux";
                    _symbol = "lm";
                    break;
                case eUnitBase.Illuminance:
                    _name = "Illuminance";
                    _symbol = "Lux";
                    break;
                case eUnitBase.AbsorbedDose:
                    _name = "Absorbed Dose";
                    _symbol = "Gy";
                    break;
                case eUnitBase.CatalyticActivity:
                    _name = "Catalytic Activity";
                    _symbol = "kat";
                    break;       
            }
        }
        /// <summary>
        /// Returns the cached text rather than building it. It reflects the last constructor call,
        /// property change or ReturnText assignment.
        /// </summary>
        public override string ToString()
        {
            return _returnText;
        }

        /// <summary>
        /// Any Unit, subclasses included, can compare equal; Name, Symbol and ReturnText are
        /// ignored. Doubles are compared with Equals, so two NaN factors count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Unit)
            {
                // When this side has an extension, the other's extension must match by ordinal,
                // case-sensitive comparison; a null on the other side gives false.
                if (this._nameExtension != null)
                {
                    if (this._baseUnit.Equals(((Unit)obj).BaseUnit)
                    && this._prefix.Equals(((Unit)obj).Prefix)
                    && this._scaleFactor.Equals(((Unit)obj).ScaleFactor)
                    && this._offset.Equals(((Unit)obj).Offset)
                    && this._nameExtension.Equals(((Unit)obj).NameExtension))
                        return true;
                    else
                        return false;
                }
                else if (((Unit)obj).NameExtension == null)
                {
                    // Reached only when both extensions are null; the four settings then decide.
                    if (this._baseUnit.Equals(((Unit)obj).BaseUnit)
                    && this._prefix.Equals(((Unit)obj).Prefix)
                    && this._scaleFactor.Equals(((Unit)obj).ScaleFactor)
                    && this._offset.Equals(((Unit)obj).Offset))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else { return false; }
        }

        #endregion

        #region ICloneable Methods

        /// <summary>
        /// MemberwiseClone copies every field, including the event backing fields, so the copy
        /// starts with the original's subscribers.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Cast a base unit attribute value formatted: (Value := 0x00000012, BaseUnit = Angle), and sets _baseUnit = Angle
        /// </summary>
        /// <param name="baseUnitValues">values from attribute</param>
        /// <returns>a Unit</returns>
        public static Unit ReadBaseUnitAttribute(string baseUnitValues)
        {
            // Declare attributes
            eUnitBase baseUnit = eUnitBase.UnitOfOne;
            // These defaults apply to any part that the attribute omits or that fails to parse.
            eUnitPrefix prefix = eUnitPrefix.none;
            double scale = 1;
            double offset = 0;

            // Set CultureInfo:
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

            // Declare containers
            Unit unit = new Unit();


            string baseUnitValue = baseUnitValues;
            if (!String.IsNullOrEmpty(baseUnitValue))
            {
                // Splits on semicolons and commas and drops empty pieces. Example: "Voltage, 0.5"
                // gives "Voltage" and " 0.5", which parse to Voltage with factor 0.5, offset 0 and
                // prefix none.
                string[] baseUnitEntries = baseUnitValue.Split(new char[] { ';', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < baseUnitEntries.Length; i++)
                {
                    // Strips key names, assignment signs, quotes, spaces and angle brackets, both
                    // plain and as entities. "BaseUnit" goes before "=", and ":=" before "=", so
                    // "BaseUnit = Angle" becomes "Angle" with no stray ':' left.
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
                // Matches only an entry that is exactly "Value" after stripping.
                if (baseUnitEntries.Contains("Value"))
                {
                    // The first line removes every entry equal to the first entry. The second
                    // removes every entry equal to the last entry of the shortened array, so
                    // repeats of either value go too.
                    baseUnitEntries = baseUnitEntries.Where(w => w != baseUnitEntries[0]).ToArray();
                    baseUnitEntries = baseUnitEntries.Where(w => w != baseUnitEntries[baseUnitEntries.Length-1]).ToArray();
                }
                // Case: No value assigned, do not change settings.
                if (baseUnitEntries.Length > 0)
                {
                    // int.TryParse takes a decimal integer, not a "0x" form; a match is cast
                    // straight to eUnitBase whether or not it has a name. Otherwise the entry is
                    // tried as an enum name.
                    int enumValue = (int)baseUnit;
                    // Try to retrieve correct base unit from text values:
                    if (int.TryParse(baseUnitEntries[0], out enumValue))
                    {
                        baseUnit = (eUnitBase)enumValue;
                    }
                    else if (!Enum.TryParse<eUnitBase>(baseUnitEntries[0], out baseUnit))
                    {
                        // An unreadable base unit ends parsing with a plain unit of one; any
                        // scale, offset or prefix entries are ignored because the defaults are
                        // still in place.
                        baseUnit = eUnitBase.UnitOfOne;
                        unit = new Unit(baseUnit, prefix, scale, offset);
                        return unit;
                    }                    
                }
                // Try to parse scale factor
                if (baseUnitEntries.Length > 1 && !double.TryParse(baseUnitEntries[1], NumberStyles.Float, culture, out scale))
                    scale = 1;
                // Try to parse offset factor
                if (baseUnitEntries.Length > 2 && !double.TryParse(baseUnitEntries[2], NumberStyles.Float, culture, out offset))
                    offset = 0;
                // Try to parse Prefix:
                if (baseUnitEntries.Length > 3)
                {
                    // Same order as for the base unit: a decimal number is cast, then a name is
                    // tried, and anything else gives none.
                    int enumValue = (int)prefix;
                    // Try to retrieve correct prefix from text values:
                    if (int.TryParse(baseUnitEntries[3], out enumValue))
                    {
                        prefix = (eUnitPrefix)enumValue;
                    }
                    else if (!Enum.TryParse<eUnitPrefix>(baseUnitEntries[3], out prefix))
                    {
                        prefix = eUnitPrefix.none;
                    }
                }

                // Generate Quantity
                unit = new Unit(baseUnit,prefix,scale,offset);
                // Null only when the parsed base unit has no case in SetNameNSymbol, such as an
                // integer with no eUnitBase name. The symbol is then composed from the text of the
                // first entry.
                if (unit.Symbol == null)
                {
                    unit.Symbol = GetSymbolFromEnumValues(baseUnitEntries[0]);
                }
            }
            // For a null or empty input this is still the default-constructed unit, whose Name and
            // Symbol are null.
            return unit;
        }

        /// <summary>
        /// Pads the value with leading zeros to eight characters and prefixes "0x". Example: "12"
        /// gives "0x00000012"; eight or more characters get only the "0x". value must not be null,
        /// because its Length is read.
        /// </summary>
        public static string GetEnumHexValue(string value)
        {
            string enumValue = "";
            switch (value.Length)
            {
                case 0:
                    return "0x00000000" + value;
                case 1:
                    return "0x0000000" + value;
                case 2:
                    return "0x000000" + value;
                case 3:
                    enumValue = "0x00000" + value;
                    break;
                case 4:
                    return "0x0000" + value;
                case 5:
                    return "0x000" + value;
                case 6:
                    return "0x00" + value;
                case 7:
                    return "0x0" + value;
                default:
                    return "0x" + value;
            }
            return enumValue;
        }


        /// <summary>
        /// Treats the input as eight exponent digits, one per position from left to right: rad, cd,
        /// mol, K, A, s, kg, m. Each nonzero digit adds its symbol with a superscript from
        /// GetExponent, and negatively marked ones go after the slash. Example: "F012" pads to
        /// "0000F012" and gives "kgm²/A".
        /// </summary>
        public static string GetSymbolFromEnumValues(string enumValue)
        {
            string sumSymbol = "";
            string tmpSymbol;

            string unit = enumValue;
            string unitValues = "";
            string positiveSymbol = "";
            string negativeSymbol = "";

            // Shorter inputs get leading zeros up to eight characters; longer ones are used
            // unchanged.
            switch (unit.Length)
            {
                case 0:
                    unitValues = "00000000" + unit;
                    break;
                case 1:
                    unitValues = "0000000" + unit;
                    break;
                case 2:
                    unitValues = "000000" + unit;
                    break;
                case 3:
                    unitValues = "00000" + unit;
                    break;
                case 4:
                    unitValues = "0000" + unit;
                    break;
                case 5:
                    unitValues = "000" + unit;
                    break;
                case 6:
                    unitValues = "00" + unit;
                    break;
                case 7:
                    unitValues = "0" + unit;
                    break;
                default:
                    unitValues = unit;
                    break;
            }
            for (int i = 0; i < unitValues.Length; i++)
            {
                // Only '0' is skipped, so any other character, including '1', adds the symbol for
                // its position.
                if (!unitValues[i].Equals('0'))
                {
                    // Positions past the eighth match no case, so sumSymbol keeps the symbol of
                    // the previous position.
                    switch (i)
                    {
                        case 0:
                            sumSymbol = "rad";
                            break;
                        case 1:
                            sumSymbol = "cd";
                            break;
                        case 2:
                            sumSymbol = "mol";
                            break;
                        case 3:
                            sumSymbol = "K";
                            break;
                        case 4:
                            sumSymbol = "A";
                            break;
                        case 5:
                            sumSymbol = "s";
                            break;
                        case 6:
                            sumSymbol = "kg";
                            break;
                        case 7:
                            sumSymbol = "m";
                            break;
                    }
                    // GetExponent marks negative exponents with a leading '*', which decides which
                    // side of the slash the symbol goes to.
                    tmpSymbol = String.Format("{0}{1}", sumSymbol, GetExponent(unitValues, i));
                    if (tmpSymbol.Contains("*"))
                    {
                        negativeSymbol += tmpSymbol.Replace("*", "");
                    }
                    else
                    {
                        positiveSymbol += tmpSymbol;
                    }
                }
            }
            // The slash is always present. Without negative parts the text ends in "/", and with
            // no nonzero digits it is just "/".
            return string.Format("{0}/{1}", positiveSymbol, negativeSymbol);
        }
    /// <summary>
    /// '2' to '7' return superscripts two to seven. '9' to 'E' return '*' followed by superscripts
    /// seven down to two, and 'F' returns '*' alone. '0', '1', '8', lowercase letters and any other
    /// character give "".
    /// </summary>
    private static string GetExponent(string enumValueString, int exponentIndex)
        {
            switch (enumValueString[exponentIndex])
            {
                case '2':
                    return "\u00b2";
                case '3':
                    return "\u00b3";
                case '4':
                    return "\u2074";
                case '5':
                    return "\u2075";
                case '6':
                    return "\u2076";
                case '7':
                    return "\u2077";
                case '9':
                    return "*" + "\u2077"; //neg 7
                case 'A':
                    return "*" + "\u2076"; //neg 6
                case 'B':
                    return "*" + "\u2075"; //neg 5
                case 'C':
                    return "*" + "\u2074"; //neg 4
                case 'D':
                    return "*" + "\u00b3"; //neg 3
                case 'E':
                    return "*" + "\u00b2"; //neg 2
                // An exponent of minus one carries no superscript, so the symbol stands bare after
                // the slash.
                case 'F':
                    return "*"; //neg 1
                default:
                    return "";
            }
        }

        #endregion

    }
}
