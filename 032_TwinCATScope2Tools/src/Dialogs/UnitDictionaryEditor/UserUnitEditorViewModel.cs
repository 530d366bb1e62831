/*
 * Backs a dialog that edits user-defined units held in the shared UnitDictionary instance. The
 * constructor fills three observable combo-box lists for user units, base units and prefixes, then
 * wires two commands. The add command checks the name and symbol, builds a DerivedUnit from the
 * bound field values and adds it to UserDict. The delete command removes the selected UserUnit
 * unless it is one of the defaults. Both commands rebuild the user-unit list afterwards, and
 * GetSymbolNName supplies the display labels shared by the base-unit list and the UserUnit setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using System.Windows;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
	class UserUnitEditorViewModel : ModelBase
	{
		private ObservableCollection<ComboBoxItemPrefix>  prefixListEnum;
		private ObservableCollection<ComboBoxItemBaseUnit>    baseUnitListEnum;
		private ObservableCollection<ComboBoxItemUserUnit>    userUnitListEnum;

		private DerivedUnit userUnit;

		/// <summary>
		/// Starts at 1.0 while offset starts at 0, so a unit added without touching these fields
		/// keeps the base unit's values unchanged.
		/// </summary>
		private double scaleFactor		= 1.0;
		private eUnitBase baseUnit;
		private string name;
		private string symbol;
		private double offset;
		private eUnitPrefix prefix;

		public UserUnitEditorViewModel()
		{
			this.InitComboListUserUnit();
			this.InitComboListBaseUnit();
			this.InitComboListPrefix();
			// Each check stops with a message box when the value is null or empty; a name made
			// only of spaces still passes.
			ButtonMethod = new RelayCommand(
                o =>
				{
					// Eingabefelder prüfen
					if (String.IsNullOrEmpty(this.name))
					{
						MessageBox.Show("Please enter a name for your user unit!");
						return;
					}

					if (String.IsNullOrEmpty(this.symbol))
					{
						MessageBox.Show("Please enter a symbol for your user unit!");
						return;
					}

					// Built from the backing fields as they stand when the command runs, so
					// whatever the bound inputs last wrote defines the new unit.
					DerivedUnit u = new DerivedUnit(this.baseUnit, this.prefix, this.scaleFactor, this.offset, this.name, this.symbol);
					UnitDictionary.Instance.UserDict.Add(u);

					// Rebuilding replaces the whole collection, so the new unit appears in the
					// sorted list through the property-change notification.
					this.InitComboListUserUnit();
				});
				
			// Does nothing when no unit is selected. Units found in UserDictDefaults are refused
			// with a message, and the list is rebuilt in both cases.
			ButtonDelete = new RelayCommand(
                o =>
				{
					if (this.UserUnit != null)
					{
						if (UnitDictionary.Instance.UserDictDefaults.Contains(this.UserUnit) == false)
						{
							UnitDictionary.Instance.UserDict.Remove(this.UserUnit);
						}
						else
						{
							MessageBox.Show("It is not allowed to delete default dictionary values!");
						}

						this.InitComboListUserUnit();
					}
				});

		}

		#region Properties
		public ObservableCollection<ComboBoxItemPrefix> PrefixListEnum
		{
			get
			{
				return prefixListEnum;
			}
			set
			{
				if (this.prefixListEnum != value)
				{
					this.prefixListEnum = value;
					this.RaisePropertyChanged("PrefixlistEnum");
				}
			}
		}


		public ObservableCollection<ComboBoxItemBaseUnit> BaseUnitListEnum
		{
			get
			{
				return baseUnitListEnum;
			}
			set
			{
				if (baseUnitListEnum != value)
				{
					baseUnitListEnum = value;
					this.RaisePropertyChanged("BaseUnitListEnum");
				}
			}
		}

		public ObservableCollection<ComboBoxItemUserUnit> UserUnitListEnum
		{
			get
			{
				return userUnitListEnum;
			}
			set
			{
				if (userUnitListEnum != value)
				{
					userUnitListEnum = value;
					this.RaisePropertyChanged("UserUnitListEnum");
				}
			}
		}

		public DerivedUnit UserUnit
		{
			get
			{
				return this.userUnit;
			}
			// A new non-null selection gets its BaseUnitString written onto the DerivedUnit object
			// itself. If GetSymbolNName has no label, the base unit's integer value is formatted
			// as uppercase hex for the lookup, so a value of 26 would be looked up as "1A".
			set
			{
				if (this.userUnit != value)
				{
					this.userUnit = value;
					if (UserUnit != null)
					{
						userUnit.BaseUnitString = GetSymbolNName(userUnit.BaseUnit);
						if (userUnit.BaseUnitString.Equals(""))
						{
							userUnit.BaseUnitString = Unit.GetSymbolFromEnumValues(String.Format("{0:X}", (int)userUnit.BaseUnit));
						}
					}
					this.RaisePropertyChanged("UserUnit");
				}
			}
		}

		public eUnitBase BaseUnit
		{
			get
			{
				return baseUnit;
			}
			set
			{
				if (baseUnit != value)
				{
					baseUnit = value;
					this.RaisePropertyChanged("BaseUnit");
				}
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name != value)
				{
					name = value;
					this.RaisePropertyChanged("Name");
				}
			}
		}
		public string Symbol
		{
			get
			{
				return symbol;
			}
			set
			{
				if (symbol != value)
				{
					symbol = value;
					this.RaisePropertyChanged("Symbol");
				}
			}
		}
		public double ScaleFactor
		{
			get
			{
				return scaleFactor;
			}
			set
			{
				if (scaleFactor != value)
				{
					scaleFactor = value;
					this.RaisePropertyChanged("ScaleFactor");
				}
			}
		}
		public double Offset
		{
			get
			{
				return offset;
			}
			set
			{
				if (offset != value)
				{
					offset = value;
					this.RaisePropertyChanged("Offset");
				}
			}
		}
		public eUnitPrefix Prefix
		{
			get
			{
				return prefix;
			}
			set
			{
				if (prefix != value)
				{
					prefix = value;
					this.RaisePropertyChanged("Prefix");
				}
			}
		}


		/// <summary>
		/// Add Button Command
		/// </summary>
		private ICommand _ButtonMethod;
		/// <summary>
		/// The setter raises no change notification, so a view bound before a new command is
		/// assigned keeps the old one; the constructor assigns it once.
		/// </summary>
		public ICommand ButtonMethod
		{
			get
			{
				return this._ButtonMethod;
			}
			set
			{
				if (value != this._ButtonMethod)
				{
					this._ButtonMethod = value;
				}
			}
		}


		/// <summary>
		/// Delete Button Command
		/// </summary>
		private ICommand _ButtonDelete;
		public ICommand ButtonDelete
		{
			get
			{
				return _ButtonDelete;
			}
			set
			{
				if (value != _ButtonDelete)
				{
					this._ButtonDelete = value;
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Initialisierung der enum-Liste
		/// </summary>
		public void InitComboListBaseUnit()
		{
			// The new empty collection is assigned first, which raises the notification, and items
			// are then added to it. Only SourceDict entries whose NameExtension is null become
			// items.
			this.BaseUnitListEnum = new ObservableCollection<ComboBoxItemBaseUnit>();
			foreach (Unit u in UnitDictionary.Instance.SourceDict)
			{
				if (u.NameExtension == null)
				{
					ComboBoxItemBaseUnit i = new ComboBoxItemBaseUnit();
					i.ValueBaseUnitEnum = u.BaseUnit;
					i.ValueBaseUnitString = GetSymbolNName(u.BaseUnit);

					// if not defined in Single-Unit dictionary, search via typecode
					if (i.ValueBaseUnitString.Equals(""))
					{
						i.ValueBaseUnitString = Unit.GetSymbolFromEnumValues(String.Format("{0:X}", (int)u.BaseUnit));
					}
					BaseUnitListEnum.Add(i);
				}
			}
		}

		/// <summary>
		/// Returns a "symbol (quantity)" label for the listed base units. For any other value it
		/// returns an empty string, which both callers test to switch to the hex lookup.
		/// </summary>
		public string GetSymbolNName(eUnitBase _baseUnit)
		{
			switch (_baseUnit)
			{
				// No units
				case eUnitBase.UnitOfOne: return "(None)";

				// Base SI-Units
				case eUnitBase.Length: return "m (Length)";
				case eUnitBase.Mass: return "g (Mass)";
				case eUnitBase.Time: return "s (Time)";
				case eUnitBase.Current: return "A (Current)";
				case eUnitBase.Temperature: return "°C (Temperature)";
				case eUnitBase.AmountOfSubstance: return "mol (Amount of Substance)";
				case eUnitBase.LuminousIntensity: return "cd (Luminous Intesity)";
				case eUnitBase.Angle: return "rad (Angle)";

				// Special mechanical units in SI-Units
				case eUnitBase.Area: return "m² (Area)";
				case eUnitBase.Volume: return "m³ (Volume)";
				case eUnitBase.Force: return "N (Force)";
				case eUnitBase.Pressure: return "Pa (Pressure)";
				case eUnitBase.Velocity: return "m/s (Velocity)";
				case eUnitBase.Acceleration: return "m/s² (Acceleration)";
				case eUnitBase.AngularVelocity: return "rad/s (Angular Velocity)";
				case eUnitBase.AngularAcceleration: return "rad/s² (AngularAcceleration)";

				// Special electrical units
				case eUnitBase.Frequency: return "Hz (Frequency)";
				case eUnitBase.Power: return "W (Power)";
				case eUnitBase.Energy: return "J (Energy)";
				case eUnitBase.Voltage: return "V (Voltage)";
				case eUnitBase.Charge: return "C (Charge)";
				case eUnitBase.Capacity: return "F (Capacity)";
				case eUnitBase.Resistance: return "Ohm (Resistance)";
				case eUnitBase.Inductance: return "H (Inductance)";
				case eUnitBase.MagneticFlux: return "Wb (MagneticFlux)";
				case eUnitBase.Conductance: return "S (Conductance)";
				case eUnitBase.MagneticFluxDensity: return "T (Magnetic Flux Density)";

				// Special optical units
				case eUnitBase.SolidAngle: return "sr (Solid Angle)";
				case eUnitBase.LuminousFlux: return "lm (Luminous Flux)";
				case eUnitBase.Illuminance: return "Lux (Illuminance)";

				case eUnitBase.AbsorbedDose: return "Gy (Absorbed Dose)";

				// Special chemical units
				case eUnitBase.CatalyticActivity: return "kat (Catalytic Activity)";

				default: return "";
			}
		}




		/// <summary>
		/// Initialisierung der Enum-List
		/// </summary>
		public void InitComboListPrefix()
		{
			// Creates one item for each value Enum.GetValues returns, labelled with the enum
			// member's name.
			this.PrefixListEnum = new ObservableCollection<ComboBoxItemPrefix>();
			foreach (eUnitPrefix i in Enum.GetValues(typeof(eUnitPrefix)))
			{
				ComboBoxItemPrefix co = new ComboBoxItemPrefix();
				co.ValuePrefixEnum = i;
				co.ValuePrefixString = i.ToString();
				this.PrefixListEnum.Add(co);
			}
		}

		/// <summary>
		/// Lists only the derived units whose base unit matches a SourceDict entry with a null
		/// NameExtension and has a list in UserDict. Each item is labelled "Name (Symbol)".
		/// </summary>
		public void InitComboListUserUnit()
		{
			this.UserUnitListEnum = new ObservableCollection<ComboBoxItemUserUnit>();
			foreach (Unit u in UnitDictionary.Instance.SourceDict)
			{
				if (u.NameExtension == null && UnitDictionary.Instance.UserDict.ContainsKey(u.BaseUnit))
				{
					foreach (DerivedUnit du in UnitDictionary.Instance.UserDict[u.BaseUnit])
					{
						// Clean code
						if (du.Name.Equals("None") && du.Symbol.Equals("mV/V") != true)
						{
							continue;
						}
						ComboBoxItemUserUnit i = new ComboBoxItemUserUnit();
						i.ValueUserUnitEnum = du;
						i.ValueUserUnitString = du.Name + " (" + du.Symbol + ")";
						UserUnitListEnum.Add(i);
					}
				}
			}

			// Sort list in alphabetical order
			this.UserUnitListEnum = new ObservableCollection<ComboBoxItemUserUnit>(UserUnitListEnum.OrderBy(x => x.ValueUserUnitString));
		}
		#endregion
	}
}
