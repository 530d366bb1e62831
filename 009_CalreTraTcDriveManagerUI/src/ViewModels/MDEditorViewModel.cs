using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Vector = Privalix.TcDriveCommon.LinAlg.Vector;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// One row of a manual data sheet: a value of a parameter block (or an own value) shown in a display
    /// unit of its unit type and written back in SI. A vector parameter has one row per element.
    /// </summary>
    public class MDEditorViewModel : ObservableObject
    {
        /// <summary>Which display units a row offers: the usual ones, or the small ones (mH, mm, ...).</summary>
        public enum DriveUnitGroup
        {
            Normal,
            Small,
        }

        protected IParameterBlock paraBlock;
        protected ParameterDefinition paraDef;
        private readonly int index = -1;
        private readonly Unit unit;
        private double ownValueInSI;
        private string displayValue;
        private string errorInfo;
        private string descriptionOverhead;
        private Visibility textBoxVisibility = Visibility.Visible;
        private double colDescriptionWidth = 200;
        private double colValueInUnitWidth = 120;
        private double colUnitWidth = 80;
        private double colCalculatorWidth = 35;

        /// <summary>A row without a value of its own (combo box, file name).</summary>
        public MDEditorViewModel(string name, string description, string symbol, string symbolIndex, Brush descriptionBrush, DriveUnitGroup unitGroup)
        {
            Name = name;
            Description = description;
            Symbol = symbol;
            SymbolIndex = symbolIndex;
            DescriptionBrush = descriptionBrush;
            UnitGroup = unitGroup;
        }

        /// <summary>A row of a scalar parameter of a block.</summary>
        public MDEditorViewModel(string name, string description, IParameterBlock paraBlock, int configLevel, string symbol, string symbolIndex, Brush descriptionBrush, DriveUnitGroup unitGroup)
            : this(name, description, symbol, symbolIndex, descriptionBrush, unitGroup)
        {
            this.paraBlock = paraBlock;
            paraDef = paraBlock?.GetParameterDefinition(name);
            ConfigLevel = configLevel;
            unit = CreateUnit(paraDef?.unit);
            ResetDisplayValue();
        }

        /// <summary>A row of one element of a vector parameter of a block.</summary>
        public MDEditorViewModel(string name, int index, string description, IParameterBlock paraBlock, int configLevel, string symbol = "", string symbolIndex = "", Brush descriptionBrush = null, DriveUnitGroup unitGroup = DriveUnitGroup.Normal)
            : this(name, description, symbol, symbolIndex, descriptionBrush, unitGroup)
        {
            this.index = index;
            this.paraBlock = paraBlock;
            paraDef = paraBlock?.GetParameterDefinition(name);
            ConfigLevel = configLevel;
            unit = CreateUnit(paraDef?.unit);
            ResetDisplayValue();
        }

        /// <summary>A row that keeps its own value, given in SI.</summary>
        public MDEditorViewModel(string name, string description, double valueInSI, UnitType unitType, int configLevel, DriveUnitGroup unitGroup = DriveUnitGroup.Normal)
            : this(name, description, "", "", null, unitGroup)
        {
            ownValueInSI = valueInSI;
            ConfigLevel = configLevel;
            unit = CreateUnit(unitType);
            ResetDisplayValue();
        }

        /// <summary>A row that keeps its own value (null: 0), in SI, of a unit type.</summary>
        public MDEditorViewModel(string name, string description, double? val, UnitType unit)
            : this(name, description, val ?? 0.0, unit, 0)
        {
        }

        /// <summary>The row for a parameter definition of a block, by its parameter type.</summary>
        public static MDEditorViewModel createEditor(ParameterDefinition paraDef, IParameterBlock paraBlock, int configMode, UnitType unitType, DriveUnitGroup unitGroup)
        {
            return new MDEditorViewModel(paraDef.propertyName, paraDef.name, paraBlock, configMode, paraDef.symbol, paraDef.symbolIndex, null, unitGroup);
        }

        private Unit CreateUnit(UnitType? unitType)
        {
            if (unitType == null)
                return null;
            Unit u = UnitHelper.GetUnitFromUnitType(unitType.Value)?.Clone();
            if (u != null && UnitGroup == DriveUnitGroup.Small)
            {
                // The small group shows the unit one step below the base unit where the list has one.
                List<string> units = u.GetUnitDisplayList();
                int i = units.IndexOf(u.Text);
                if (i > 0)
                    u.SetUnitEnumWithDisplayText(units[i - 1]);
            }
            return u;
        }

        public string Name { get; }
        public string Description { get; }
        public string Symbol { get; }
        public string SymbolIndex { get; }
        public Brush DescriptionBrush { get; }
        public DriveUnitGroup UnitGroup { get; }
        public int ConfigLevel { get; set; }
        public string Comment { get; set; }
        public Action<string> PostSetParaCallback { get; set; }
        public bool IsVectorElement => index >= 0;

        public string DescriptionOverhead
        {
            get { return descriptionOverhead; }
            set { SetProperty(ref descriptionOverhead, value); }
        }

        public string ErrorInfo
        {
            get { return errorInfo; }
            set { SetProperty(ref errorInfo, value); }
        }

        /// <summary>The value in SI: the block's parameter (or its element), else the row's own value.</summary>
        public double ValueInSI
        {
            get
            {
                if (paraBlock == null || paraDef == null)
                    return ownValueInSI;
                if (index < 0)
                    return paraBlock.GetParameter(Name);
                Vector v = paraBlock.GetVectorParameter(Name);
                return v != null && index < v.Size ? v[index] : 0.0;
            }
            set
            {
                if (paraBlock == null || paraDef == null)
                    ownValueInSI = value;
                else if (index < 0)
                    paraBlock.SetParameter(Name, value);
                else
                {
                    Vector v = paraBlock.GetVectorParameter(Name) ?? new Vector(index + 1);
                    if (v.Size <= index)
                    {
                        var grown = new Vector(index + 1);
                        for (int i = 0; i < v.Size; i++)
                            grown[i] = v[i];
                        v = grown;
                    }
                    v[index] = value;
                    paraBlock.SetVectorParameter(Name, v);
                }
                PostSetParaCallback?.Invoke(Name);
                RaisePropertyChanged(nameof(ValueInSI));
                RaisePropertyChanged(nameof(ValueInUnit));
            }
        }

        /// <summary>The value in the display unit; setting it writes the SI value.</summary>
        public double ValueInUnit
        {
            get { return unit != null ? unit.ConvertFromSI(ValueInSI) : ValueInSI; }
            set { ValueInSI = unit != null ? unit.ConvertToSI(value) : value; ResetDisplayValue(); }
        }

        /// <summary>The text of the value box. A text that is no number sets <see cref="ErrorInfo"/>.</summary>
        public string DisplayValue
        {
            get { return displayValue; }
            set
            {
                if (!SetProperty(ref displayValue, value))
                    return;
                if (IsText)
                    paraBlock.SetTextParameter(Name, value);
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double d) ||
                    double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    ErrorInfo = string.Empty;
                    ValueInUnit = d;
                }
                else
                {
                    ErrorInfo = string.Format("'{0}' is no number.", value);
                }
            }
        }

        /// <summary>A text parameter of the block: its row shows and sets the text.</summary>
        internal bool IsText => paraBlock != null && paraDef?.paramType == ParameterDefinition.ParameterType.TEXT;

        public void ResetDisplayValue()
        {
            displayValue = IsText ? paraBlock.GetTextParameter(Name) : ValueInUnit.ToString("G6", CultureInfo.CurrentCulture);
            RaisePropertyChanged(nameof(DisplayValue));
        }

        public void RefreshDisplayValue()
        {
            ResetDisplayValue();
            RaisePropertyChanged(nameof(ValueInUnit));
        }

        public List<string> DisplayUnits => unit?.GetUnitDisplayList() ?? new List<string>();

        /// <summary>The display unit; changing it shows the same SI value in the new unit.</summary>
        public string CurrentDisplayUnit
        {
            get { return unit?.Text ?? string.Empty; }
            set
            {
                if (unit == null || unit.Text == value)
                    return;
                unit.SetUnitEnumWithDisplayText(value);
                RaisePropertyChanged(nameof(CurrentDisplayUnit));
                ResetDisplayValue();
            }
        }

        public Visibility DescriptionSymbolVisibility { get; set; } = Visibility.Visible;

        /// <summary>The text typed into the value box (a number in the display unit).</summary>
        public string Formula
        {
            get { return DisplayValue; }
            set { DisplayValue = value; }
        }

        /// <summary>Drops what was typed into the value box and shows the value again.</summary>
        public void ResetFormula()
        {
            ResetDisplayValue();
            RaisePropertyChanged(nameof(Formula));
        }

        public TextAlignment DisplayValueAlignment { get; set; } = TextAlignment.Left;

        public Visibility TextBoxVisibility
        {
            get { return textBoxVisibility; }
            set { SetProperty(ref textBoxVisibility, value); }
        }

        public Visibility UnitVisibility => unit != null ? Visibility.Visible : Visibility.Collapsed;
        public virtual Visibility ComboBoxVisibility => Visibility.Collapsed;
        public virtual Visibility EditableComboBoxVisibility => Visibility.Collapsed;
        public virtual Visibility FileDialogVisibility => Visibility.Collapsed;
        public virtual Visibility CalculatorVisibility => IsCalculatorSupported ? Visibility.Visible : Visibility.Collapsed;
        public virtual bool IsCalculatorSupported => unit != null;
        public virtual bool ShouldShowCalculator => IsCalculatorSupported && colCalculatorWidth > 0;
        public virtual int DescriptionColumnSpan => 1;
        public virtual ObservableCollection<string> ComboboxItems { get { return null; } set { } }
        public virtual string SelectedComboBoxItem { get { return null; } set { } }
        public virtual string FileName { get { return null; } set { } }
        public ICommand FileDialogCommand { get; protected set; }

        public double ColDescriptionWidth { get { return colDescriptionWidth; } set { SetProperty(ref colDescriptionWidth, value); } }
        public double ColValueInUnitWidth { get { return colValueInUnitWidth; } set { SetProperty(ref colValueInUnitWidth, value); } }
        public double ColUnitWidth { get { return colUnitWidth; } set { SetProperty(ref colUnitWidth, value); } }
        public double ColCalculatorWidth { get { return colCalculatorWidth; } set { SetProperty(ref colCalculatorWidth, value); } }
        public virtual double ColDialogCalWidth => ColCalculatorWidth;
    }
}
