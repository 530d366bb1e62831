/*
 * Backs the transformation editor. It builds two combo box lists from the shared
 * UnitDictionary.Instance: one of base units and one of transformations. Two commands change
 * UnitDictionary.Instance.TransDict directly: one adds a transformation built from the Name,
 * ScaleFactor, SourceUnit and TargetUnit properties, and the other deletes the selected
 * Transformation. After an add, the new item is appended to the current list without sorting;
 * after a delete, the whole list is rebuilt and sorted by name. Selecting a Transformation also
 * writes display strings for its units into that object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    public class TransformationEditorViewModel : ModelBase
    {
        #region private memembers

        private ObservableCollection<ComboBoxItemBaseUnit> baseUnitListEnum;

        private ObservableCollection<ComboBoxItemTransformation> transformationListEnum;

        private UnitTransformation transformation;

        private string name;

        /// <summary>
        /// Starts at 1.0 rather than 0, so the Add command passes a factor of 1.0 when the user
        /// never edits it.
        /// </summary>
        private double scaleFactor = 1.0;

        /// <summary>
        /// Both unit fields hold default(eUnitBase) until the view sets them, and the Add command
        /// uses them as they are.
        /// </summary>
        private eUnitBase sourceUnit;

        private eUnitBase targetUnit;

        private ICommand _ButtonMethod;

        private ICommand _ButtonDelete;

        #endregion


        #region public members

        public TransformationEditorViewModel()
        {
            // Both lists are filled before the commands exist, so the combo boxes have items as
            // soon as the view binds.
            this.InitComboListBaseUnit();
            this.InitComboListTransformation();

            // Add command. It rejects a null or empty name, constructs the transformation from the
            // current field values, stores it in the shared TransDict, and then shows it in the
            // list.
            this.ButtonMethod = new RelayCommand(o =>
            {

                // Only null and "" are rejected, so a name of spaces passes through.
                if (String.IsNullOrEmpty(this.name))
                {
                    MessageBox.Show("Please enter a name four your transformation!");
                    return;
                }

                UnitTransformation newTransformation = new UnitTransformation
                    (this.sourceUnit, this.targetUnit, this.scaleFactor, this.name);
                UnitDictionary.Instance.TransDict.Add(newTransformation);

                // The new entry is appended instead of triggering a rebuild, so it sits at the end
                // of the list, out of name order, until InitComboListTransformation runs again. It
                // is also shown when source and target are equal, a case the rebuild would filter
                // out.
                ComboBoxItemTransformation tempTransformation = new ComboBoxItemTransformation();
                tempTransformation.ValueTransformationEnum = newTransformation;
                tempTransformation.ValueTransformationString = newTransformation.Name;
                this.TransformationListEnum.Add(tempTransformation);
            
            });

            // Delete command. It does nothing when no transformation is selected.
            this.ButtonDelete = new RelayCommand(o =>
            {
                if (this.Transformation != null)
                {
                    // Entries found in TransDictDefaults are kept, and only the message is shown.
                    if (!UnitDictionary.Instance.TransDictDefaults.Contains(this.Transformation))
                     {   
                         UnitDictionary.Instance.TransDict.Remove(this.Transformation);
                    }
                    else 
                    {
                        MessageBox.Show("It is not allowed to delete default dictionary values!");
                    }

                    // The rebuild runs in both branches, so the list is reloaded and re-sorted
                    // even when the delete was refused.
                    this.InitComboListTransformation();
                }

            });
        }


        #endregion


        #region public properities

        /// <summary>
        /// The list properties raise PropertyChanged only when a different collection instance is
        /// assigned. The Init methods always assign a new collection, so bound combo boxes refresh.
        /// </summary>
        public ObservableCollection<ComboBoxItemBaseUnit> BaseUnitListEnum
        {
            get
            {
                return this.baseUnitListEnum;
            }

            set
            {
                if (this.baseUnitListEnum != value)
                {
                    this.baseUnitListEnum = value;
                    RaisePropertyChanged("BaseUnitListEnum");
                }
            }
        }

        public ObservableCollection<ComboBoxItemTransformation> TransformationListEnum
        {
            get
            {
                return this.transformationListEnum;
            }

            set
            {
                if (this.transformationListEnum != value)
                {
                    this.transformationListEnum = value;
                    RaisePropertyChanged("TransformationListEnum");
                }
            }
        }

        /// <summary>
        /// Selected transformation. The setter writes TargetUnitString and SourceUnitString onto
        /// the selected object itself, taking the source label from BaseUnit. For a base unit with
        /// no case in GetSymbolNName, those strings become "".
        /// </summary>
        public UnitTransformation Transformation
        {
            get
            {
                return this.transformation;
            }

            set
            {
                if (this.transformation != value)
                {
                    this.transformation = value;

                    if (this.transformation != null)
                    {
                        this.transformation.TargetUnitString = GetSymbolNName(this.transformation.TargetUnit);
                        this.transformation.SourceUnitString = GetSymbolNName(this.transformation.BaseUnit);
                    }
                    RaisePropertyChanged("Transformation");
                }
            }
        }


        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public double ScaleFactor
        {
            get
            {
                return this.scaleFactor;
            }

            set
            {
                if (this.scaleFactor != value)
                {
                    this.scaleFactor = value;
                    RaisePropertyChanged("ScaleFactor");
                }
            }
        }


        public eUnitBase SourceUnit
        {
            get
            {
                return this.sourceUnit;
            }

            set
            {
                if (this.sourceUnit != value)
                {
                    this.sourceUnit = value;
                    RaisePropertyChanged("SourceUnit");
                }
            }
        }


        public eUnitBase TargetUnit
        {
            get
            {
                return this.targetUnit;
            }

            set
            {
                if (this.targetUnit != value)
                {
                    this.targetUnit = value;
                    RaisePropertyChanged("TargetUnit");
                }
            }
        }

        /// <summary>
        /// Assigned in the constructor. The setter raises no change notification, so a later
        /// replacement would not reach an existing binding.
        /// </summary>
        public ICommand ButtonMethod
        {
            get => _ButtonMethod;
            set
            {
                if (value != _ButtonMethod)
                    _ButtonMethod = value;
            }
        }

        public ICommand ButtonDelete
        {
            get => _ButtonDelete;
            set
            {
                if (value != _ButtonDelete)
                    _ButtonDelete = value;
            }
        }


        #endregion


        #region public methods


        /// <summary>
        /// Rebuilds the base unit list from SourceDict, keeping only units whose NameExtension is
        /// null. Each entry gets a label from GetSymbolNName. When that returns "", the label is
        /// looked up from the enum's integer in hexadecimal instead; for example, the value 26 is
        /// passed as "1A".
        /// </summary>
        public void InitComboListBaseUnit()
        {
            this.BaseUnitListEnum = new ObservableCollection<ComboBoxItemBaseUnit>();

            foreach (Unit tempUnit in UnitDictionary.Instance.SourceDict)
            {
                if (tempUnit.NameExtension == null)
                {
                    ComboBoxItemBaseUnit tempItem = new ComboBoxItemBaseUnit();
                    tempItem.ValueBaseUnitEnum = tempUnit.BaseUnit;
                    tempItem.ValueBaseUnitString = this.GetSymbolNName(tempUnit.BaseUnit);
                    if (tempItem.ValueBaseUnitString.Equals(""))
                    {
                        tempItem.ValueBaseUnitString = Unit.GetSymbolFromEnumValues(String.Format("{0:X}", (Int32)tempUnit.BaseUnit));
                    }
                    this.BaseUnitListEnum.Add(tempItem);
                }
            }
        }

        /// <summary>
        /// Maps a base quantity to a "symbol (quantity)" label, with UnitOfOne shown as "(None)".
        /// Any value without a case returns "", and InitComboListBaseUnit treats that as the signal
        /// to fall back to another lookup.
        /// </summary>
        public string GetSymbolNName(eUnitBase _baseUnit)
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
                    return "rad/s² (AngularAcceleration)";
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
        /// <summary>
        /// Rebuilds the transformation list. It walks every eUnitBase value, so TransDict[tempBase]
        /// must yield a sequence for each of them. Identity entries, where BaseUnit equals
        /// TargetUnit, are skipped. Names are then sorted with the default string comparer.
        /// </summary>
        public void InitComboListTransformation()
        {
            // Assigning this collection raises PropertyChanged once, and the sorted reassignment
            // at the end raises it a second time.
            this.TransformationListEnum = new ObservableCollection<ComboBoxItemTransformation>();   
                 
            foreach (eUnitBase tempBase in Enum.GetValues(typeof(eUnitBase)))
            {
                foreach (UnitTransformation tempUnit in UnitDictionary.Instance.TransDict[tempBase])
                {
                    if (tempUnit.BaseUnit != tempUnit.TargetUnit)
                    {
                        ComboBoxItemTransformation tempItem = new ComboBoxItemTransformation();
                        tempItem.ValueTransformationEnum = tempUnit;
                        tempItem.ValueTransformationString = tempUnit.Name;
                        this.TransformationListEnum.Add(tempItem);
                    }
                }
            }

            // OrderBy is a stable sort, so transformations with equal names keep the order in
            // which the enum walk found them.
            this.TransformationListEnum = new ObservableCollection<ComboBoxItemTransformation>(this.TransformationListEnum.OrderBy(x => x.ValueTransformationString));
        }

        #endregion

    }
}
