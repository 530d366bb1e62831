using System.Linq;

namespace TwinCAT.TargetBrowser.Utilities.Units
{
    /// <summary>
    /// Class containing a Derived Unit which cannot be edited.
    /// </summary>
    [System.Serializable]
    public class DerivedUnit : IUnit, IHasBaseUnit, System.IEquatable<DerivedUnit>, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging
    {
        /// <summary>
        /// create an invalid DerivedUnit (unit of one)
        /// </summary>
        public DerivedUnit()
        {
            // _sourceUnit and BaseName stay null here.
            _baseUnit = eUnitBase.UnitOfOne;
            _prefix = eUnitPrefix.none;
            _scaleFactor = 1.0;
            _offset = 0.0;
            _name = "None";
            _symbol = "";
        }

        /// <summary>
        /// create Derived Units from Unit objects
        /// </summary>
        /// <param name="sourceUnit">the source Unit</param>
        /// <param name="prefix">eUnitPrefix to add</param>
        /// <param name="scaleFactor">scale factor (multiplier) for the source unit</param>
        /// <param name="offset">offset value to add to the source unit value</param>
        /// <param name="name">possibly new name for the unit</param>
        /// <param name="symbol">possibly new symbol for the unit</param>

        public DerivedUnit(Unit sourceUnit, eUnitPrefix prefix, double scaleFactor, double offset, string name, string symbol)
        {
            _sourceUnit = sourceUnit;
            _prefix = prefix;
            _scaleFactor = scaleFactor;
            _offset = offset;
            // An empty or null name or symbol falls back to the source unit's value, which
            // requires sourceUnit to be non-null. _baseUnit stays UnitOfOne and BaseName is not
            // set by this constructor.
            if (string.IsNullOrEmpty(name))
            {
                _name = _sourceUnit.Name;
            }
            else
            {
                _name = name;
            }
            if (string.IsNullOrEmpty(symbol))
            {
                _symbol = _sourceUnit.Symbol;
            }
            else
            {
                _symbol = symbol;
            }
        }

        /// <summary>
        /// create Derived Units from BaseUnit types of Units
        /// </summary>
        /// <param name="baseUnit">eUnitBase to work from</param>
        /// <param name="prefix">eUnitPrefix to add</param>
        /// <param name="scaleFactor">scale factor (multiplier) for the source unit</param>
        /// <param name="offset">offset value to add to the source unit value</param>
        /// <param name="name">custom name for the unit</param>
        /// <param name="symbol">custom symbol for the unit</param>
        public DerivedUnit(eUnitBase baseUnit, eUnitPrefix prefix, double scaleFactor, double offset, string name, string symbol)
        {
            _baseUnit = baseUnit;
            _prefix = prefix;
            _scaleFactor = scaleFactor;
            _offset = offset;
            _name = name;
            // Must run after _baseUnit is assigned because SetName switches on it.
            SetName(); // sets the descriptive base name
            _symbol = symbol;
        }


        #region Notification of Change

        /// <summary>
        /// Validating event broadcast handler
        /// enables the receiver to cancel validation
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler<ValidatingEventArgs> BaseUnitValidating;

        /// <summary>
        /// Changed event broadcast handler
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler BaseUnitChanged;

        /// <summary>
        /// This event alerts the bound user controls that the 
        /// value of a property has been changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This event alerts the bound user controls that the 
        /// value of a property is about to be changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;


        #region BaseUnit



        /// <summary>
        /// called when the BaseUnit property is modified
        /// </summary>
        /// <param name="value"></param>
        /// <returns>true = change is validated</returns>
        protected internal virtual bool OnBaseUnitValidating(eUnitBase value)
        {
            // All handlers share one args object, so a later handler can overwrite Cancel set by
            // an earlier one.
            var e = new TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs(value);
            e.Cancel = false;
            if (BaseUnitValidating != null)
            {
                BaseUnitValidating(this, e);
            }

            return !e.Cancel;
        }
        /// <summary>
        /// called when the BaseUnit property is going to be modified
        /// </summary>
        protected internal virtual void OnBeforeBaseUnitChanged()
        {
            RaisePropertyChanging("BaseUnit");
        }
        /// <summary>
        /// OnBaseUnitChanged event broadcast.
        /// Base class handles the global broadcast, then it broadcasts locally.
        /// </summary>
        protected internal virtual void OnBaseUnitChanged()
        {
            if (BaseUnitChanged != null)
            {
                BaseUnitChanged(this, System.EventArgs.Empty);
            }

            // The specific changed event fires first, then the general PropertyChanged.
            RaisePropertyChanged("BaseUnit");
        }
        #endregion

        #region Prefix

        /// <summary>
        /// called when the Prefix property is going to be modified
        /// </summary>
        /// <param name="value"></param>
        /// <returns>true = change is validated</returns>
        protected internal virtual bool OnPrefixValidating(eUnitPrefix value)
        {
            var e = new TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs(value);
            e.Cancel = false;
            if (PrefixValidating != null)
            {
                PrefixValidating(this, e);
            }

            return !e.Cancel;
        }
        /// <summary>
        /// called when the Prefix property is modified
        /// </summary>
        protected internal virtual void OnBeforePrefixChanged()
        {
            RaisePropertyChanging("Prefix");
        }
        /// <summary>
        /// OnPrefixChanged event broadcast.
        /// </summary>
        /// <remarks>Class handles the global broadcast, then it broadcasts locally.</remarks>
        protected internal virtual void OnPrefixChanged()
        {
            if (PrefixChanged != null)
            {
                PrefixChanged(this, System.EventArgs.Empty);
            }
            RaisePropertyChanged("Prefix");
        }
        #endregion
        #region ScaleFactor

        /// <summary>
        /// called when the ScaleFactor property is going to be modified
        /// </summary>
        /// <param name="value"></param>
        /// <returns>true = change is validated</returns>
        protected internal virtual bool OnScaleFactorValidating(double value)
        {
            var e = new TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs(value);
            e.Cancel = false;
            if (ScaleFactorValidating != null)
            {
                ScaleFactorValidating(this, e);
            }

            return !e.Cancel;
        }
        /// <summary>
        /// called when the ScaleFactor property is modified
        /// </summary>
        protected internal virtual void OnBeforeScaleFactorChanged()
        {
            RaisePropertyChanging("ScaleFactor");
        }
        /// <summary>
        /// OnScaleFactorChanged event broadcast.
        /// Class handles the global broadcast, then it broadcasts locally.
        /// </summary>
        protected internal virtual void OnScaleFactorChanged()
        {
            if (ScaleFactorChanged != null)
            {
                ScaleFactorChanged(this, System.EventArgs.Empty);
            }
            RaisePropertyChanged("ScaleFactor");
        }
        #endregion
        #region Offset

        /// <summary>
        /// called when the Offset property is going to be modified
        /// </summary>
        /// <param name="value"></param>
        /// <returns>true = change is validated</returns>
        protected internal virtual bool OnOffsetValidating(double value)
        {
            var e = new TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs(value);
            e.Cancel = false;
            if (OffsetValidating != null)
            {
                OffsetValidating(this, e);
            }

            return !e.Cancel;
        }
        /// <summary>
        /// called when the Offset property is modified
        /// </summary>
        protected internal virtual void OnBeforeOffsetChanged()
        {
            RaisePropertyChanging("Offset");
        }
        /// <summary>
        /// OnOffsetChanged event broadcast.
        /// </summary>
        /// <remarks>Class handles the global broadcast, then it broadcasts locally.</remarks>
        protected internal virtual void OnOffsetChanged()
        {
            if (OffsetChanged != null)
            {
                OffsetChanged(this, System.EventArgs.Empty);
            }
            RaisePropertyChanged("Offset");
        }
        #endregion
        #endregion
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        private void RaisePropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised whenever Prefix is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler<TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs> PrefixValidating;

        /// <summary>
        /// Raised whenever Prefix is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler PrefixChanged;

        /// <summary>
        /// Raised whenever ScaleFactor is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler<TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs> ScaleFactorValidating;

        /// <summary>
        /// Raised whenever ScaleFactor is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler ScaleFactorChanged;

        /// <summary>
        /// Raised whenever Offset is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler<TwinCAT.TargetBrowser.Utilities.Units.ValidatingEventArgs> OffsetValidating;

        /// <summary>
        /// Raised whenever Offset is changed.
        /// </summary>
        [field: System.NonSerialized]
        [System.ComponentModel.Browsable(false)]
        [field: System.Xml.Serialization.XmlIgnore]
        public event System.EventHandler OffsetChanged;



        #region fields

        private eUnitBase _baseUnit;
        private eUnitPrefix _prefix;
        private double _scaleFactor;
        private double _offset;
        protected string _name;
        private string _baseName;
        private string _nameExtension;
        protected string _symbol;
        string baseUnitString;

        private Unit _sourceUnit;
        #endregion

        #region properties

        /// <summary>
        /// Excluded from XML serialization; BaseUnitValue carries the base unit as an int instead.
        /// </summary>
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Unit")]
        [System.ComponentModel.ReadOnly(true)]
        [System.Xml.Serialization.XmlIgnore]
        public eUnitBase BaseUnit
        {
            get { return _baseUnit; }
            set
            {
                // Equal values are ignored. A cancelled validation leaves the field unchanged.
                // PropertyChanging is raised before the write and PropertyChanged after it.
                if (_baseUnit != value)
                {
                    if (OnBaseUnitValidating(value))
                    {
                        OnBeforeBaseUnitChanged();
                        _baseUnit = value;
                        OnBaseUnitChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Provides the base unit as an int
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int BaseUnitValue
        {
            get { return (int)BaseUnit; }
            set
            {
                if ((int)BaseUnit != value)
                {
                    // Writes the field directly, so no validating or change events are raised and
                    // BaseName is not refreshed. Any int is accepted, including values that are
                    // not enum members.
                    _baseUnit = (eUnitBase)value;
                }
            }
        }

        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Unit")]
        [System.ComponentModel.ReadOnly(false)]
        public eUnitPrefix Prefix
        {
            get { return _prefix; }
            set
            {
                if (_prefix != value)
                {
                    if (OnPrefixValidating(value))
                    {
                        OnBeforePrefixChanged();
                        _prefix = value;
                        OnPrefixChanged();
                    }
                }
            }
        }

        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Unit")]
        [System.ComponentModel.ReadOnly(true)]
        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                if (_scaleFactor != value)
                {
                    if (OnScaleFactorValidating(value))
                    {
                        OnBeforeScaleFactorChanged();
                        _scaleFactor = value;
                        OnScaleFactorChanged();
                    }
                }
            }
        }

        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Unit")]
        [System.ComponentModel.ReadOnly(true)]
        public double Offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    if (OnOffsetValidating(value))
                    {
                        OnBeforeOffsetChanged();
                        _offset = value;
                        OnOffsetChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Provides Derived Unit name (definition)
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Name
        {  get { return _name; } 
           set { _name = value;} }

        /// <summary>
        /// Provides the descriptive name of the underlying base unit
        /// </summary>
        public string BaseName
        { get { return _baseName; } 
          set { _baseName = value;} }

        /// <summary>
        /// Extension to the Unit Name provided by the Derived Unit definition
        /// </summary>
        public string NameExtension
        { get { return _nameExtension; } 
          set { _nameExtension = value; } }

        /// <summary>
        /// Provides the symbol of the type of measurement, such as 'C'
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Symbol
        { get { return _symbol; }
          set { _symbol = value; } }

        
        /// <summary>
        /// Provides the string eUnitBase enum
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string BaseUnitString
        { 
          get { return baseUnitString; }
          set { baseUnitString = value; }
        }
        #endregion

        

         /// <summary>
        /// Provides the user-modifiable UnitPrefix
        /// </summary>
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Unit")]
        [System.ComponentModel.DisplayName("UserPrefix")]
        [System.ComponentModel.Browsable(false)]
        public eUnitPrefix UserPrefix
        {
            get { return _prefix; }
            set
            {
                // Keeps the unit's meaning when only the prefix changes by moving the difference
                // into the scale factor. Example: none (0) to kilo (3) gives 10^-3, so a factor of
                // 3600 becomes 3.6. This setter writes the fields directly and raises no
                // validating or change events.
                double factor = System.Math.Pow(10, (int)_prefix - (int)value);
                _scaleFactor *= factor;               
                _prefix = value;
            }
        }

        /// <summary>
        /// Provides the source unit
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IUnit SourceUnit
        {
            get { return _sourceUnit; }
        }

        #region Methods

        /// <summary>
        /// Provides a descriptive name of the Unit Base  
        /// </summary>
        public virtual void SetName()
        {
            // Not called by the BaseUnit setter, so BaseName keeps its old text after a base unit
            // change. Values outside the switch leave _baseName unchanged.
            switch (_baseUnit)
            {
                case eUnitBase.UnitOfOne:
                    _baseName = "UnitOfOne";
                    break;
                case eUnitBase.Length:
                    _baseName = "Length";
                    break;
                case eUnitBase.Mass:
                    _baseName = "Mass";
                    break;
                case eUnitBase.Time:
                    _baseName = "Time";
                    break;
                case eUnitBase.Current:
                    _baseName = "Current";
                    break;
                case eUnitBase.Temperature:
                    _baseName = "Temperature";
                    break;
                case eUnitBase.AmountOfSubstance:
                    _baseName = "Amount of Substance";
                    break;
                case eUnitBase.LuminousIntensity:
                    _baseName = "Luminous Intensitsy";
                    break;
                case eUnitBase.Angle:
                    _baseName = "Angle";
                    break;
                case eUnitBase.Area:
                    _baseName = "Area";
                    break;
                case eUnitBase.Volume:
                    _baseName = "Volume";
                    break;
                case eUnitBase.Force:
                    _baseName = "Force";
                    break;
                case eUnitBase.Pressure:
                    _baseName = "Pressure";
                    break;
                case eUnitBase.Velocity:
                    _baseName = "Velocity";
                    break;
                case eUnitBase.Acceleration:
                    _baseName = "Acceleration";
                    break;
                case eUnitBase.AngularVelocity:
                    _baseName = "Angular Velocity";
                    break;
                case eUnitBase.AngularAcceleration:
                    _baseName = "Angular Acceleration";
                    break;
                case eUnitBase.Frequency:
                    _baseName = "Frequency";
                    break;
                case eUnitBase.Power:
                    _baseName = "Power";
                    break;
                case eUnitBase.Energy:
                    _baseName = "Energy";
                    break;
                case eUnitBase.Voltage:
                    _baseName = "Voltage";
                    break;
                case eUnitBase.Charge:
                    _baseName = "Charge";
                    break;
                case eUnitBase.Capacity:
                    _baseName = "Capacity";
                    break;
                case eUnitBase.Resistance:
                    _baseName = "Resistance";
                    break;
                case eUnitBase.Inductance:
                    _baseName = "Inductance";
                    break;
                case eUnitBase.Conductance:
                    _baseName = "Conductance";
                    break;
                case eUnitBase.MagneticFlux:
                    _baseName = "Magnetic Flux";
                    break;
                case eUnitBase.MagneticFluxDensity:
                    _baseName = "Magnetic Flux Density";
                    break;
                case eUnitBase.SolidAngle:
                    _baseName = "Solid Angle";
                    break;
                case eUnitBase.LuminousFlux:
                    _baseName = "Luminous Flux";
                    break;
                case eUnitBase.Illuminance:
                    _baseName = "Illuminance";
                    break;
                case eUnitBase.AbsorbedDose:
                    _baseName = "Absorbed Dose";
                    break;
                case eUnitBase.CatalyticActivity:
                    _baseName = "Catalytic Activity";
                    break;
            }

        }

        /// <summary>
        /// Creates and populates a List of default DerivedUnits  
        /// </summary>
        /// <returns>Returns a List of default DerivedUnits</returns>
        public static System.Collections.Generic.IEnumerable<DerivedUnit> DefaultCollection()
        {
            System.Collections.Generic.List<DerivedUnit> source = new System.Collections.Generic.List<DerivedUnit>();
            DerivedUnit temp;

            // add very simple derived units for all base units
            foreach (eUnitBase item in System.Enum.GetValues(typeof(eUnitBase)))
            {
                // One entry per eUnitBase member, each named "None", so ToString shows just "None"
                // for them.
                temp = new DerivedUnit(item, eUnitPrefix.none, 1, 0, "None", "");
                source.Add(temp);
            }

            // Multiplies by this factor, so 1 m/s² becomes about 0.102 g.
            temp = new DerivedUnit(eUnitBase.Acceleration, eUnitPrefix.none, 0.1019367991845056, 0, "Gravity", "g");
            source.Add(temp);

            // 1 m/s times 3600 is 3600 m/h. The kilo prefix then divides by 1000, giving 3.6,
            // which ToString shows as "km/h (Speed)".
            temp = new DerivedUnit(eUnitBase.Velocity, eUnitPrefix.kilo, 3600, 0, "Speed", "m/h");
            source.Add(temp);

            // A value v becomes v * 1.8 + 32, so 100 becomes 212.
            temp = new DerivedUnit(eUnitBase.Temperature, eUnitPrefix.none, 1.8, 32, "Fahrenheit", "°F");
            source.Add(temp);

            
            // This is an iterator, so every enumeration rebuilds the list and yields new
            // instances.
            foreach (DerivedUnit item in source)
                yield return item;
        }

        /// <summary>
        /// Converts the base Unit to a string
        /// </summary>
        /// <returns>The Name of the unit</returns>
        public override string ToString()
        {
            // "None" and empty names are returned bare, without symbol or prefix.
            if (_name.Equals("None") || _name.Equals(""))
            {
                return _name;
            }
            else
            {
                if (!_prefix.Equals(eUnitPrefix.none))
                {
                    // The prefix symbol is prepended to the unit symbol, e.g. kilo with "m/h" and
                    // name Speed gives "km/h (Speed)".
                    return PrefixSymbol + this._symbol + " (" + this._name + ")";
                }
                else
                {
                    return this._symbol + " (" + this._name + ")";
                }
            }
        }

        /// <summary>
        /// Converts the prefix type to its modern SI symbol
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string PrefixSymbol
        {
            get
            {
                switch (this._prefix)
                {
                    case eUnitPrefix.yocto: return "y";
                    case eUnitPrefix.zepto: return "z";
                    case eUnitPrefix.atto: return "a";
                    case eUnitPrefix.femto: return "f";
                    case eUnitPrefix.pico: return "p";
                    case eUnitPrefix.nano: return "n";
                    case eUnitPrefix.micro: return "µ";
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

                }
                // Reached for int values that are not defined prefixes.
                return "";
            }

        }

        /// <summary>
        /// Converts the raw value from the scale unit to the user unit
        /// </summary>
        /// <param name="raw"></param>
        /// <returns>raw value converted to the user unit</returns>
        public double Scale(double raw)
        {
        
            // Applies the source unit's own scaling, then this unit's factor, the source prefix
            // exponent and the offset, and finally removes this unit's prefix. Example: source
            // Scale(raw) = 2, factor 1.8, source prefix none, offset 32 and prefix kilo gives (2 *
            // 1.8 + 32) * 10^-3 = 0.0356. The offset is added before the prefix is removed, so it
            // is in unprefixed units. Only units built from a Unit can scale; the other
            // constructors leave _sourceUnit null.
            return (((_sourceUnit.Scale(raw) * _scaleFactor * System.Math.Pow(10, (int)_sourceUnit.Prefix)) + _offset) * System.Math.Pow(10, -(int)_prefix));
        }

        /// <summary>
        /// Converts the raw value from the scale unit to the user unit
        /// </summary>
        /// <param name="raw">raw value</param>
        /// <param name="prefix">UnitPrefix multiplier for the new value</param>
        /// <returns>raw value adjusted for a eUnitPrefix prefix</returns>
        public double Scale(double raw, int prefix)
        {
            // As Scale(raw), but the given prefix takes the place of this unit's prefix
            return (((_sourceUnit.Scale(raw) * _scaleFactor * System.Math.Pow(10, (int)_sourceUnit.Prefix)) + _offset) * System.Math.Pow(10, -prefix));
        }

        /// <summary>
        /// Overriden Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true if objc operator == is equal to this unit</returns>
        public override bool Equals(object obj)
        {
            if (obj is DerivedUnit)
            {
                if (this._baseUnit.Equals(((DerivedUnit)obj).BaseUnit) &&
                    this._prefix.Equals(((DerivedUnit)obj).Prefix) &&
                    this._scaleFactor.Equals(((DerivedUnit)obj).ScaleFactor) &&
                    this._offset.Equals(((DerivedUnit)obj).Offset) &&
                    this._name.Equals(((DerivedUnit)obj).Name) &&
                    this._symbol.Equals(((DerivedUnit)obj).Symbol))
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

        /// <summary>
        /// Converts a user Unit Attribute from an XML file to a derived unit
        /// </summary>
        /// <param name="userUnitValues"></param>
        /// <returns></returns>
        public static DerivedUnit ReadUserUnitAttribute(string userUnitValues)
        {
            // A fixed culture makes '.' the decimal separator whatever the machine locale is. A
            // decimal comma could not survive anyway, since ',' is a field separator.
            System.Globalization.CultureInfo temp = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            // initialize defaults
            eUnitBase UnitBase = eUnitBase.UnitOfOne;
            string UnitName = "None";
            string UnitSymbol = "";
            double UnitScaleFactor = 1;
            eUnitPrefix UnitPrefix = eUnitPrefix.none;
            double UnitOffset = 0;

            // create default derived unit
            DerivedUnit entry = new DerivedUnit(UnitBase, UnitPrefix, UnitScaleFactor, UnitOffset, UnitName, UnitSymbol);

            // Field order after cleanup: 0 base unit, 1 name, 2 symbol, 3 scale factor, 4 offset,
            // 5 prefix. Example: "Temperature,Fahrenheit,F,1.8,32,0" gives Temperature,
            // Fahrenheit, F, 1.8, 32 and prefix none.
            string derivedString = userUnitValues;

            // create entries of the derived strings per <UserUnit> attribute tag
            if (!string.IsNullOrEmpty(derivedString))
            {
                // RemoveEmptyEntries drops empty fields, so an empty field shifts every later
                // field one position to the left.
                string[] derivedEntries = derivedString.Split(new char[] { ';', ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                // remove junk
                for (int n = 0; n < derivedEntries.Length; n++)
                {
                    // Replacements run in this order so that ":=" is removed whole before "=" is
                    // removed. Entity text appears here without ';' because the split has already
                    // consumed it. Spaces are stripped everywhere, so a name like "Degrees F"
                    // becomes "DegreesF".
                    derivedEntries[n] = derivedEntries[n]
                        .Replace("UserUnit", "")
                        .Replace("\'", "")
                        .Replace(":=", "")
                        .Replace("=", "")
                        .Replace(" ", "")
                        .Replace("<", "")
                        .Replace(">", "")
                        .Replace("&gt", "")
                        .Replace("&lt", "");

                }

                // remove the "Value" values because they will be empty
                if (derivedEntries.Contains<string>("Value"))
                {
                    // Entries are removed by value, not by position: every entry equal to the
                    // first is dropped, then every entry equal to the new last one. A field whose
                    // text matches either of them is removed as well.
                    derivedEntries = derivedEntries.Where(w => w != derivedEntries[0]).ToArray<string>();
                    derivedEntries = derivedEntries.Where(w => w != derivedEntries[derivedEntries.Length - 1]).ToArray<string>();
                }


                // load derivedEntries values into more easily accesible values
                // index out of bound problem may not be solvable, improperly formed strings won't crash the method.

                // these checks check first if there is something in the array index and second if its a valid value for the enum type
                if (derivedEntries.Length != 0)
                {
                    int temp1 = (int)UnitBase;
                    // A numeric field is cast to the enum without checking that it is a defined
                    // member. Name parsing is case-sensitive. If neither parse succeeds, the
                    // default unit is returned at once and all later fields are ignored.
                    if (int.TryParse(derivedEntries[0], out temp1))
                    {
                        UnitBase = (eUnitBase)temp1;
                    }
                    else if (!System.Enum.TryParse<eUnitBase>(derivedEntries[0], out UnitBase))
                    {
                        // TryParse leaves its out value at its default on failure, so the fallback
                        // is set explicitly.
                        UnitBase = eUnitBase.UnitOfOne;
                        // return default, non valid unit
                        entry = new DerivedUnit(UnitBase, UnitPrefix, UnitScaleFactor, UnitOffset, UnitName, UnitSymbol);
                        return entry;
                    }
                }
                if (derivedEntries.Length > 1)
                {
                    UnitName = derivedEntries[1];
                }
                if (derivedEntries.Length > 2)
                {
                    UnitSymbol = derivedEntries[2];
                }

                if (derivedEntries.Length > 3)
                {
                    // TryParse writes 0 on failure, so the factor is reset to 1. Otherwise an
                    // unreadable factor would scale every value to zero.
                    if (!(System.Double.TryParse(derivedEntries[3], System.Globalization.NumberStyles.Float, temp, out UnitScaleFactor)))
                    {
                        UnitScaleFactor = 1;
                    }
                }

                if (derivedEntries.Length > 4)
                {
                    if (!(System.Double.TryParse(derivedEntries[4], System.Globalization.NumberStyles.Float, temp, out UnitOffset)))
                    {
                        UnitOffset = 0;
                    }
                }

                if (derivedEntries.Length > 5)
                {
                    int temp1 = (int)UnitPrefix;
                    if (int.TryParse(derivedEntries[5], out temp1))
                    {
                        // A numeric prefix is read as the decimal exponent, so "3" becomes kilo.
                        // Undefined values such as 4 are kept and display with no prefix symbol.
                        UnitPrefix = (eUnitPrefix)temp1;
                    }
                    else if (!System.Enum.TryParse<eUnitPrefix>(derivedEntries[5], out UnitPrefix))
                    {
                        UnitPrefix = eUnitPrefix.none;
                    }
                }

                // using static overloaded constructor for a valid derived unit
                entry = new DerivedUnit(UnitBase, UnitPrefix, UnitScaleFactor, UnitOffset, UnitName, UnitSymbol);

            } // end reading derivedEntries strings

            // Null or empty input yields the unit-of-one entry named "None".
            return entry;
        }

        #endregion

        #region IEquatable<DerivedUnit> Members

        /// <summary>
        /// Equals fuction used by the IEquatable interface
        /// </summary>
        /// <param name="other"></param>
        /// <returns>true if underlying values are equal</returns>
        public bool Equals(DerivedUnit other)
        {
            if (this._name != other._name)
                return false;
            if (this._baseUnit != other._baseUnit)
                return false;
            if (this._symbol != other._symbol)
                return false;
            if (this._scaleFactor != other._scaleFactor)
                return false;
            if (this._offset != other._offset)
                return false;

            // Return true if all matched.
            return true;
        }

        #endregion
    }
}
