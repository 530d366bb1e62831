/*
 * Backs the source-unit editor over the shared UnitDictionary.Instance.SourceDict. From that
 * dictionary it builds three lists: device types, each with the configuration entries whose
 * extension contains "[" and starts with the type's extension; base units taken from entries
 * without an extension; and every eUnitPrefix. The add command builds a Unit from the bound
 * fields. The delete command removes the selected unit and its configurations while refusing
 * defaults. Both commands then rebuild the device-type list. Selecting a unit writes a display
 * label into that shared Unit object.
 */
using System;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using System.Collections.ObjectModel;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    internal class SourceUnitsEditorViewModel : ModelBase
    {
        #region Fields
        private ICommand _ButtonMethod;
        private ICommand _ButtonDelete;

        private ObservableCollection<ComboBoxItemBaseUnit> baseUnitListEnum;
        private ObservableCollection<TerminalPresentationList> terminalList;
        private ObservableCollection<ComboBoxItemPrefix> prefixListEnum;

        Unit sourceUnit;
        Unit sourceUnitView;
        eUnitBase baseUnit;
        string baseUnitString;
        eUnitPrefix prefix;
        /// <summary>
        /// Starts at 1 so a source added without touching the scale keeps values unscaled; offset
        /// likewise starts at 0.
        /// </summary>
        Double scaleFactor = 1;
        Double offset;
        string name;

        /// <summary>
        /// Separates the two kinds of entry: a NameExtension containing it marks a configuration,
        /// and a non-empty one without it marks a device type.
        /// </summary>
        private const String presentationTerminalSearchKey = "[";
        #endregion

        #region Constructor
        public SourceUnitsEditorViewModel()
        {
            // Same text GetSymbolNName gives for UnitOfOne, so the label reads "(None)" before any
            // base unit is picked.
            this.BaseUnitString = "(None)";
            InitComboListBaseUnit();
            InitComboListPrefix();
            InitTerminalList();
            ButtonMethod = new RelayCommand(o => {
                // An empty name aborts with a message and nothing is added. Every other field is
                // taken as currently bound, including its default.
                if (String.IsNullOrEmpty(name))
                {
                    System.Windows.MessageBox.Show("Please enter a name for your source!");
                }
                else
                {
                    Unit sourceDictValue = new Unit(baseUnit, prefix, scaleFactor, offset, name);
                    UnitDictionary.Instance.SourceDict.Add(sourceDictValue);
                    // Rebuilt from scratch so the tree reflects the dictionary after the add.
                    InitTerminalList();
                }
            });

            // Default entries are never removed, and each refused default shows its own message.
            // For a removed device type its variants are removed too; the lookup still finds them because
            // only SourceUnit itself has left SourceDict.
            ButtonDelete = new RelayCommand(o => {
                if (SourceUnit != null)
                {
                    if (!UnitDictionary.Instance.SourceDictDefaults.Contains(SourceUnit))
                    {
                        UnitDictionary.Instance.SourceDict.Remove(SourceUnit);

                    }
                    else
                    {
                        System.Windows.MessageBox.Show("It is not allowed to delete default dictionary values!");
                        // Returning here means the configurations of a default entry are not
                        // examined at all.
                        return;
                    }

                    // remove configurations aswell
                    ObservableCollection<Unit> terminalConfigurations = GetTerminalConfigurations(SourceUnit);
                    // terminalConfigurations is a separate collection built before the loop, so
                    // removing from SourceDict inside it does not disturb the enumeration.
                    foreach (Unit unitConfiguration in terminalConfigurations)
                    {
                        if (!UnitDictionary.Instance.SourceDictDefaults.Contains(unitConfiguration))
                        {
                            UnitDictionary.Instance.SourceDict.Remove(unitConfiguration);

                        }
                        else
                        {
                            System.Windows.MessageBox.Show("It is not allowed to delete default dictionary values!");
                        }
                    }

                    InitTerminalList();

                }

            });
        }
        #endregion

        #region Properties
        /// <summary>
        /// The command setters raise no change notification. Both commands are assigned in the
        /// constructor, before the view can bind.
        /// </summary>
        public ICommand ButtonMethod
        {
            get { return _ButtonMethod; }
            set
            {
                if (value != _ButtonMethod)
                {
                    _ButtonMethod = value;
                }
            }
        }
        public ICommand ButtonDelete
        {
            get { return _ButtonDelete; }
            set
            {
                if (value != _ButtonDelete)
                {
                    _ButtonDelete = value;
                }
            }
        }
        public ObservableCollection<ComboBoxItemBaseUnit> BaseUnitListEnum
        {
            get { return this.baseUnitListEnum; }
            set
            {
                if (this.baseUnitListEnum != value)
                {
                    this.baseUnitListEnum = value;
                    RaisePropertyChanged("BaseUnitListEnum");
                }
            }

        }

        public ObservableCollection<TerminalPresentationList> TerminalList
        {
            get { return this.terminalList; }
            set
            {
                if (this.terminalList != value)
                {
                    this.terminalList = value;
                    RaisePropertyChanged("TerminalList");
                }
            }
        }

        public ObservableCollection<ComboBoxItemPrefix> PrefixListEnum
        {
            get { return this.prefixListEnum; }
            set
            {
                if (this.prefixListEnum != value)
                {
                    this.prefixListEnum = value;
                    RaisePropertyChanged("PrefixListEnum");
                }
            }
        }

        /// <summary>
        /// Each selection overwrites the chosen Unit's BaseUnitString with "Symbol (BaseUnit)"; for
        /// example, symbol "mm" with base Length gives "mm (Length)". The Unit comes from
        /// SourceDict, so the label stays on the shared object. Null is accepted and clears the
        /// selection.
        /// </summary>
        public Unit SourceUnit
        {
            get { return this.sourceUnit; }
            set
            {
                if (this.sourceUnit != value)
                {
                    this.sourceUnit = value;
                    if (this.sourceUnit != null)
                    {
                        this.sourceUnit.BaseUnitString = this.sourceUnit.Symbol + " (" + this.sourceUnit.BaseUnit.ToString() + ")";
                    }
                    RaisePropertyChanged("SourceUnit");
                }

            }
        }

        /// <summary>
        /// Set the same way as SourceUnit, but may be null while SourceUnit is not, as for
        /// device-type nodes.
        /// </summary>
        public Unit SourceUnitView
        {
            get { return this.sourceUnitView; }
            set
            {
                if (this.sourceUnitView != value)
                {
                    this.sourceUnitView = value;
                    if (this.sourceUnitView != null)
                    {
                        this.sourceUnitView.BaseUnitString = this.sourceUnitView.Symbol + " (" + this.sourceUnitView.BaseUnit.ToString() + ")";
                    }
                    RaisePropertyChanged("SourceUnitView");
                }

            }
        }

        public eUnitBase BaseUnit
        {
            get { return this.baseUnit; }
            set
            {
                if (this.baseUnit != value)
                {
                    this.baseUnit = value;
                    //Method for reading value of the extendable enum
                    this.BaseUnitString = GetSymbolNName(this.baseUnit);
                    // An empty label means the value is none of GetSymbolNName's named cases. Its
                    // integer is then formatted as uppercase hex without prefix, e.g. 26 becomes
                    // "1A", and the symbol is looked up from that.
                    if (this.BaseUnitString.Equals(""))
                    {
                        String hexValue = String.Format("{0:X}", (int)this.baseUnit);
                        this.BaseUnitString = Unit.GetSymbolFromEnumValues(hexValue);
                    }
                    RaisePropertyChanged("BaseUnit");
                }
            }

        }

        public String BaseUnitString
        {
            get { return this.baseUnitString; }
            set
            {
                if (this.baseUnitString != value)
                {
                    this.baseUnitString = value;
                    RaisePropertyChanged("BaseUnitString");
                }
            }

        }

        public eUnitPrefix Prefix
        {
            get { return this.prefix; }
            set
            {
                if (this.prefix != value)
                {
                    this.prefix = value;
                    RaisePropertyChanged("Prefix");
                }
            }
        }

        public Double ScaleFactor
        {
            get { return this.scaleFactor; }
            set
            {
                if (this.scaleFactor != value)
                {
                    this.scaleFactor = value;
                    RaisePropertyChanged("ScaleFactor");
                }
            }
        }

        public Double Offset
        {
            get { return this.offset; }
            set
            {
                if (this.offset != value)
                {
                    this.offset = value;
                    RaisePropertyChanged("Offset");
                }
            }
        }

        public String Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// An entry qualifies as a device type when its Name is set and not "None" and its
        /// NameExtension is non-empty and has no "[". TerminalList is assigned twice, so
        /// PropertyChanged fires for the unsorted collection and again for the sorted one.
        /// </summary>
        private void InitTerminalList()
        {
            TerminalList = new ObservableCollection<TerminalPresentationList>();

            foreach (Unit key in UnitDictionary.Instance.SourceDict)
            {
                /* wichtig, eigene Sources hinzufügen*/
                if (key.Name != null && !key.Name.Equals("None") && key.NameExtension != null && !key.NameExtension.Equals("") && !key.NameExtension.Contains(presentationTerminalSearchKey))
                {
                    TerminalPresentationList tpl = new TerminalPresentationList();
                    tpl.TerminalType = key;

                    tpl.TerminalPresentations = GetTerminalConfigurations(key);

                    TerminalList.Add(tpl);
                }
            }
            // Sorted by NameExtension with the default string comparison. orderby is stable, so
            // equal extensions keep dictionary order.
            var sortedTerminalTypes = from tpres in TerminalList
                                      orderby tpres.TerminalType.NameExtension
                                      select tpres;
            TerminalList = new ObservableCollection<TerminalPresentationList>(sortedTerminalTypes);
        }

        /// <summary>
        /// Scans the whole SourceDict for each device type, so building the tree costs types ×
        /// entries comparisons.
        /// </summary>
        private ObservableCollection<Unit> GetTerminalConfigurations(Unit terminal)
        {
            ObservableCollection<Unit> tmpPrestentations = new ObservableCollection<Unit>();
            // loop over all units. if one unit name extension contains the corresponding name extension of this terminal use this unit as configuration
            foreach (Unit unitConfiguration in UnitDictionary.Instance.SourceDict)
            {
                // The device type itself passes the extension comparison, because an extension
                // without "[" is returned whole. Only the final "[" test excludes it.
                if (unitConfiguration.NameExtension != null && ExtractExtensionName(unitConfiguration).Equals(terminal.NameExtension) && unitConfiguration.NameExtension.Contains(presentationTerminalSearchKey))
                {
                    tmpPrestentations.Add(unitConfiguration);
                }
            }

            return tmpPrestentations;
        }

        /// <summary>
        /// This method extracts the extension name for a sourceunit.
        /// Cases:
        /// 1. sourceUnitNameExtension doesnt contain keyword: ([)
        ///     -> sourceUnitNameExtension = name extension
        ///                 
        /// 2. sourceUnitNameExtension contains keyword: ([)
        ///     a) return everything before keyword
        /// 
        /// </summary>
        /// <param name="terminal"></param>
        /// <returns></returns>
        private String ExtractExtensionName(Unit terminal)
        {
            int indexSearchKey = terminal.NameExtension.IndexOf(presentationTerminalSearchKey);
            // search string [ not found
            if (indexSearchKey == -1)
            {
                return terminal.NameExtension;
            }
            else
            {
                // When " - " is present, the cut is made at its first occurrence: "T1 - [a]" gives
                // "T1".
                if (terminal.NameExtension.Contains(" - "))
                {
                    int subIndex = terminal.NameExtension.IndexOf(" - ");
                    return terminal.NameExtension.Substring(0, subIndex);
                }
                // Drops the character just before "[": "T1 [a]" has "[" at index 3 and yields
                // Substring(0, 2) = "T1".
                return terminal.NameExtension.Substring(0, indexSearchKey - 1);
            }
        }

        /// <summary>
        /// Lists only plain units, meaning entries with a null or empty NameExtension; device types
        /// and configurations are left out.
        /// </summary>
        public void InitComboListBaseUnit()
        {
            BaseUnitListEnum = new ObservableCollection<ComboBoxItemBaseUnit>();

            foreach (Unit key in UnitDictionary.Instance.SourceDict)
            {
                ComboBoxItemBaseUnit cb = new ComboBoxItemBaseUnit();
                cb.ValueBaseUnitEnum = key.BaseUnit;
                if (key.NameExtension == null || key.NameExtension.Equals(""))
                {
                    if (key.Name != null)
                    {
                        // A real name gives "Symbol (Name)". A missing or "None" name gives Symbol
                        // followed by "(None)" (no space) for UnitOfOne, and the bare Symbol
                        // otherwise.
                        if (!key.Name.Equals("") && !key.Name.Equals("None"))
                        {
                            cb.ValueBaseUnitString = (key.Symbol + " (" + key.Name + ")");
                        }
                        else if (key.BaseUnit.Equals(eUnitBase.UnitOfOne))
                        {
                            cb.ValueBaseUnitString = key.Symbol + "(None)";

                        }
                        else
                        {
                            cb.ValueBaseUnitString = key.Symbol;
                        }
                    }
                    else
                    {
                        cb.ValueBaseUnitString = key.Symbol;
                    }


                    // Null only when a bare-Symbol branch meets a null Symbol. The concatenating
                    // branches never yield null.
                    if (cb.ValueBaseUnitString != null)
                    {
                        BaseUnitListEnum.Add(cb);
                    }
                }
            }
        }
        /// <summary>
        /// Fixed labels for the named eUnitBase values. The empty string for any other value is the
        /// signal BaseUnit uses to fall back to the hex lookup.
        /// </summary>
        public String GetSymbolNName(eUnitBase _baseUnit)
        {
            switch (_baseUnit)
            {
                case eUnitBase.UnitOfOne:
                    return "(None)";
                case eUnitBase.Length:
                    return "m (Length)";
                case eUnitBase.Mass:
                    return "g (Mass)";
                case eUnitBase.Time:
                    return "s (Time)";
                case eUnitBase.Current:
                    return "A (Current)";
                case eUnitBase.Temperature:
                    return "°C (Temperature)";
                case eUnitBase.AmountOfSubstance:
                    return "mol (Amount of Substance)";
                case eUnitBase.LuminousIntensity:
                    return "cd (Luminous Intesity)";
                case eUnitBase.Angle:
                    return "rad (Angle)";
                case eUnitBase.Area:
                    return "m² (Area)";
                case eUnitBase.Volume:
                    return "m³ (Volume)";
                case eUnitBase.Force:
                    return "N (Force)";
                case eUnitBase.Pressure:
                    return "Pa (Pressure)";
                case eUnitBase.Velocity:
                    return "m/s (Velocity)";
                case eUnitBase.Acceleration:
                    return "m/s² (Acceleration)";
                case eUnitBase.AngularVelocity:
                    return "rad/s (Angular Velocity)";
                case eUnitBase.AngularAcceleration:
                    return "rad/s² (Angular Acceleration)";
                case eUnitBase.Frequency:
                    return "Hz (Frequency)";
                case eUnitBase.Power:
                    return "W (Power)";
                case eUnitBase.Energy:
                    return "J (Energy)";
                case eUnitBase.Voltage:
                    return "V (Voltage)";
                case eUnitBase.Charge:
                    return "C (Charge)";
                case eUnitBase.Capacity:
                    return "F (Capacity)";
                case eUnitBase.Resistance:
                    return "Ohm (Resistance)";
                case eUnitBase.Inductance:
                    return "H (Inductance)";
                case eUnitBase.MagneticFlux:
                    return "Wb (MagneticFlux)";
                case eUnitBase.Conductance:
                    return "S (Conductance)";
                case eUnitBase.MagneticFluxDensity:
                    return "T (Magnetic Flux Density)";
                case eUnitBase.SolidAngle:
                    return "sr (Solid Angle)";
                case eUnitBase.LuminousFlux:
                    return "lm (Luminous Flux)";
                case eUnitBase.Illuminance:
                    return "Lux (Illuminance)";
                case eUnitBase.AbsorbedDose:
                    return "Gy (Absorbed Dose)";
                case eUnitBase.CatalyticActivity:
                    return "kat (Catalytic Activity)";
                default:
                    return "";
            }
        }

        public void InitComboListPrefix()
        {
            PrefixListEnum = new ObservableCollection<ComboBoxItemPrefix>();
            // Adds one item per eUnitPrefix value, in the order Enum.GetValues returns them,
            // labelled with the member name.
            foreach (var name in eUnitPrefix.GetValues(typeof(eUnitPrefix)))
            {
                ComboBoxItemPrefix cb = new ComboBoxItemPrefix();
                cb.ValuePrefixEnum = (eUnitPrefix)name;
                cb.ValuePrefixString = ((eUnitPrefix)name).ToString();
                PrefixListEnum.Add(cb);
            }

        }

        #endregion

    }
}
