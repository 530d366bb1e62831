/*
 * Holds one editable parameter row whose value is kept in SI units and shown as DisplayValue after
 * unit conversion and DisplayFormat formatting. The owner wires in the device side through
 * callbacks: one reads the SI value, one accepts or rejects a new value, one compares actual and
 * set values, and one handles Ctrl+Enter. A commit parses the typed text, converts it to SI and
 * offers it to the set callback. It then re-reads and re-formats the value, so the box shows what
 * the read path reports. Errors go to ErrorInfo instead of being thrown. The remaining members
 * drive visibility, column widths and focus state of the bound editor.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public partial class DMComplexEditorViewModel : ObservableObject
    {
        public string Name { get; set;}

        public string Description { get; set;}

        public string Symbol { get; set; }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.SetProperty(ref this.isVisible, value, nameof(this.IsVisible));
            }
        }

        public bool IsLocked { get; set; }

        public bool IsEditorable
        {
            get
            {
                return this.isEditorable;
            }

            set
            {
                this.SetProperty(ref this.isEditorable, value, nameof(this.IsEditorable));
            }
        }

        public bool IsEditorVisible 
        {
            get
            {
                return this.isEditorVisible;
            }

            set
            {
                this.SetProperty(ref this.isEditorVisible, value, nameof(this.IsEditorVisible));
            }
        }

        public string DisplayValue
        { 
            get
            {
               return this.displayValue;
            }
            
            set
            {
                this.SetProperty(ref this.displayValue, value, nameof(this.DisplayValue));
            }
        }

        /// <summary>
        /// Re-runs the read path, so the get callback is queried again and its result is
        /// re-formatted in the current unit. A null from the callback blanks the box.
        /// </summary>
        public async Task RefreshDisplayValue()
        {
            this.DisplayValue = await this.GetDisplayValue();
            OnPropertyChanged(nameof(this.DisplayValue));
        }

        public ICommand SetDisplayValueCommand
        {
            get
            {
                if (this.setDisplayValueCommand == null)
                {
                    // The command is created on first access and then cached, so every binding
                    // receives the same instance. The other command properties use the same
                    // pattern.
                    this.setDisplayValueCommand = new RelayCommand(async p => await this.SetDisplayValue());
                }
                return this.setDisplayValueCommand;
            }
        }

        /// <summary>
        /// Reads the device value in SI units. Returning null marks the read as failed, and
        /// GetDisplayValue then yields null instead of a number.
        /// </summary>
        public Func<DMComplexEditorViewModel, Task<double?>> GetSIValueCallBack;
        
        /// <summary>
        /// Offers a new SI value to the device side. True means accepted, and the value is kept
        /// locally. False leaves the previous SI value in place.
        /// </summary>
        public Func<DMComplexEditorViewModel, double, Task<bool>> SetSIValueCallBack;

        /// <summary>
        /// Produces the text for DisplayValue. With no get callback, the last cached SI value is
        /// formatted. With a callback, its result replaces the cache first.
        /// </summary>
        private async Task<string> GetDisplayValue()
        {
            string displayValue = null;
            bool success = true;
            if (GetSIValueCallBack != null)
            {
                var newDisplayValue = await GetSIValueCallBack(this);
                // The assignment inside the condition makes success carry whether the callback
                // delivered a value. A null result therefore skips both the cache update and the
                // formatting below.
                if (success = newDisplayValue.HasValue)
                {
                    this.dValueInSI = newDisplayValue.Value;
                }
            }

            if (success)
            {
                // Example: with no unit, dValueInSI 2.5 and a DisplayFormat of {0:F3}, the text is
                // 2.500. Invariant culture keeps the dot as the decimal separator, matching the
                // parse in SetDisplayValue.
                if (this.unit != null)
                {
                    double dValueInDisplayUnit = this.unit.ConvertFromSI(this.dValueInSI);
                    displayValue = string.Format(CultureInfo.InvariantCulture, this.DisplayFormat, dValueInDisplayUnit);
                }
                else
                {
                    displayValue = string.Format(CultureInfo.InvariantCulture, this.DisplayFormat, this.dValueInSI);
                }
            }
            else
            {
                displayValue = null;
            }
            return displayValue;
        }

        /// <summary>
        /// Commits the typed text. Parsing uses invariant culture, so 1.5 is accepted while 1,5
        /// throws. In that case the message lands in ErrorInfo and the typed text stays as it is.
        /// </summary>
        private async Task SetDisplayValue()
        {
            try
            {
                // Clearing first means a successful commit removes any earlier message and
                // collapses the error indicator.
                this.ErrorInfo = String.Empty;
                double dNewDisplayValue = double.Parse(this.DisplayValue, CultureInfo.InvariantCulture);
                double dTempValueInSI = this.unit != null ?
                    this.unit.ConvertToSI(dNewDisplayValue)
                    : dNewDisplayValue;

                // Without a set callback the value is always accepted locally. With one, only a
                // true result updates the cached SI value.
                if (this.SetSIValueCallBack == null ||
                    (this.SetSIValueCallBack != null && await this.SetSIValueCallBack(this, dTempValueInSI)))
                {
                    this.dValueInSI = dTempValueInSI;
                }

                // Re-reading after the write replaces the typed text with what the read path
                // reports. A rejected value therefore snaps back to the previous one.
                this.DisplayValue = await this.GetDisplayValue();
                await this.RefreshIsActSetValueNotSame();
                // Raised explicitly so bound views re-read the tag description and the focus state
                // after every commit.
                RaisePropertyChanged(nameof(EditorInfo));
                RaisePropertyChanged(nameof(IsValueGotFocus));
            }
            catch(Exception ex)
            {
                this.ErrorInfo = ex.Message;
            } 
        }

        /// <summary>
        /// 文本框是否可以显示
        /// </summary>
        public bool IsTextboxVisible
        {
            get
            {
                // Both flags must be true. Hiding the whole editor hides the text box even when
                // its own flag is set.
                return this.IsEditorVisible && this.isTextboxVisible;
            }
            set
            {
                this.SetProperty(ref this.isTextboxVisible, value, nameof(IsTextboxVisible));
            }
        }

        /// <summary>
        /// 下拉列表是否可以显示
        /// </summary>
        public bool IsComboBoxVisible
        {
            get
            {
                return this.IsEditorVisible && this.isComboBoxVisible;
            }

            set
            {
                this.SetProperty(ref this.isComboBoxVisible, value, nameof(this.IsComboBoxVisible));
                // Text box and combo box are mutually exclusive: showing the combo box hides the
                // text box, and hiding it shows the text box again.
                this.IsTextboxVisible = !this.isComboBoxVisible;
            }
        }

        public bool HasItems
        {
            get;
            set;
        }
        /// <summary>
        /// Display items in the ComboBox
        /// </summary>
        public List<string> Items
        {
            get 
            { 
                return this.items; 
            }
            
            set 
            {
                // Keeps the selection across a list swap when the old index fits both the old and
                // the new list, and falls back to 0 otherwise. Example: an old list of 5 with
                // index 3 and a new list of 2 gives 0, while a new list of 4 keeps 3.
                if (this.items != value)
                {
                    int siTemp = 0;
                    if (this.items?.Count > this.SelectedIndex)
                    {
                        siTemp = this.SelectedIndex;
                    }
                    this.items = value;
                    // Assigning any list marks the row as having items and switches the editor to
                    // the combo box.
                    this.HasItems = true;
                    OnPropertyChanged(nameof(this.Items));

                    if (this.items?.Count > siTemp)
                    {
                        this.SelectedIndex = siTemp;
                    }
                    else
                    {
                        this.SelectedIndex = 0;
                    }
                    this.IsComboBoxVisible = true;
                }
            }
        }

        public int SelectedIndex
        {
            get 
            {
                return this.selectedIndex; 
            }
            set 
            {
                // Only a real change reaches the callback. Reassigning the same index after a list
                // swap sends nothing to the device.
                if (this.selectedIndex != value)
                {
                    this.selectedIndex = value;

                    if (this.Items?.Count > this.selectedIndex &&
                        this.SetSIValueCallBack != null)
                    {
                        // The selected item text is parsed as an integer and handed to the set
                        // callback as the SI value. A non-numeric item makes int.Parse throw here.
                        this.SetSIValueCallBack(this, int.Parse(this.Items[this.selectedIndex]));
                    }

                    OnPropertyChanged(nameof(this.SelectedIndex));
                }
            }
        }

        public List<string> DisplayUnits
        {
            get 
            {
                // With a unit, the list is rebuilt from it on every read. Lists stored through
                // SetDisplayUnits are used only when no unit is present.
                if (this.unit != null)
                {
                    this.displayUnits = this.unit.GetUnitDisplayList();
                }
                return this.displayUnits; 
            }
        }
        
        /// <summary>
        /// The particular property of one module, which has a special
        /// unit type, can not set display list manually. 
        /// If try to set display units, it will cause the exception.
        /// </summary>
        /// <param name="units"></param>
        public void SetDisplayUnits(List<string> units)
        {
            if (this.unit == null)
            {
                this.displayUnits = units;
            }
            else
            {
                throw new InvalidOperationException("Units can not be set, since there is a unit type.");
            }
        }

        public string CurrentDisplayUnit
        {
            get 
            {
                // With a unit, the current unit text lives in the unit itself and the local
                // displayUnit field is ignored.
                if (this.unit != null)
                {
                    return this.unit.Text;
                }
                else
                {
                    return this.displayUnit;
                }
            }

            set 
            {
                if (this.unit != null)
                {
                    if (this.unit.Text != value)
                    {
                        this.unit.Text = value;
                        OnPropertyChanged(nameof(this.CurrentDisplayUnit));
                    }
                }
                else if (this.displayUnit != value)
                {
                    this.displayUnit = value;
                    OnPropertyChanged(nameof(this.CurrentDisplayUnit));
                }
            }
        }

        public ICommand ChangeCurrentDisplayUnitCommand
        {
            get
            {
                if (this.changeCurrentDisplayUnitCommand == null)
                {
                    // Changing the displayed unit leaves the SI value untouched; the command only
                    // re-reads and re-formats it.
                    this.changeCurrentDisplayUnitCommand = new RelayCommand(
                            async p => await this.RefreshDisplayValue()
                        );
                }
                return this.changeCurrentDisplayUnitCommand;
            }
        }

        public bool HasUnits
        {
            // Reads the field, not DisplayUnits. With a unit, it becomes true only after
            // DisplayUnits has been read at least once.
            get { return this.displayUnits != null && this.displayUnits.Count > 0; }
        }

        public bool ChangeUnitAllowed
        {
            get
            {
                return this.changeUnitAllowed;
            }
            set
            {
                this.SetProperty(ref this.changeUnitAllowed, value, nameof(this.ChangeUnitAllowed));
            }
        }

        public string ErrorInfo
        {
            get 
            { 
                return this.errInfo; 
            }
            set 
            {
                // ErrorInfoVisibility is derived from this text, so its notification follows
                // whenever SetProperty reports a change.
                if (this.SetProperty(ref this.errInfo, value, nameof(this.ErrorInfo)))
                {
                    this.RaisePropertyChanged(nameof(this.ErrorInfoVisibility));
                }
            }
        }

        public bool IsErrorToolTipOpen
        {
            set
            {
                // Checks the previous state. The message is therefore cleared when the tooltip
                // goes from open to closed, or is set again while open, but not when it first
                // opens.
                if (this.isErrToolTipOpen)
                {
                    this.ErrorInfo = string.Empty;
                }
                this.isErrToolTipOpen = value;
            }
        }

        public Visibility ErrorInfoVisibility
        {
            get
            {
                // Any non-empty message shows the indicator. Null and empty both collapse it.
                if (!string.IsNullOrEmpty(this.ErrorInfo))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This tag is used to record the caller. 
        /// When the value in this complex editor model will be updated,
        /// TcDriveMananger will read out the information of the caller and 
        /// push it to the TcDriveScope, so that the caller can be recorded
        /// by TcDriveScope.
        /// 
        /// The tag is supposed to be the ADS address and the symbol path of
        /// the TwinCAT tag of the device controller module. 
        /// </summary>
        public object SelectedTag { get; set; }

        public List<object> Tags { get; set; }

        /// <summary>
        /// If the configurable TwinCAT tag connected with the current property
        /// has different actual value and set value, it will return true, otherwise return false.
        /// The information is used to decide whether the "Upload" and "Download" buttons
        /// should be enabled.
        /// Default value is false.
        /// </summary>
        public bool IsActSetValueNotSame { get; private set; }

        /// <summary>
        /// Refreshes the IsActSetValueNotSame property with the result of
        /// the CompareActSetValueCallBack; without a callback it is false.
        /// </summary>
        public async Task RefreshIsActSetValueNotSame()
        {
            this.IsActSetValueNotSame = this.CompareActSetValueCallBack != null ?
                await this.CompareActSetValueCallBack(this)
                : false;
            
            // The property has a plain setter without notification, so the change is announced
            // here.
            this.RaisePropertyChanged(nameof(this.IsActSetValueNotSame));
        }

        public string EditorInfo
        {
            get
            {
                // Because the prefix is always added, HasEditorInfo is true exactly when
                // SelectedTag is non-null.
                if (this.SelectedTag != null)
                {
                    return "The affected device parameter:\r\n" + this.SelectedTag.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        public bool HasEditorInfo { get { return !string.IsNullOrEmpty(this.EditorInfo); } }

        /// <summary>
        /// Called by RefreshIsActSetValueNotSame with this row. It returns whether actual and set
        /// values differ.
        /// </summary>
        public Func<DMComplexEditorViewModel, Task<bool>> CompareActSetValueCallBack;


        /// <summary>
        /// Column width if description is visible
        /// </summary>

        public double ColDescriptionWidth
        {
            get
            {
                // An explicitly set width wins. Otherwise an empty Description yields NaN, which
                // WPF treats as automatic sizing. Any other Description, null included, yields
                // 180.
                if (this.colDescriptionWidth.HasValue)
                {
                    return this.colDescriptionWidth.Value;
                }
                else if (this.Description == string.Empty)
                {
                    return double.NaN;
                }
                else
                {
                    return 180;
                }
                
            }

            set
            {
                this.SetProperty(ref this.colDescriptionWidth, value, nameof(this.ColDescriptionWidth));
            }
        }

        private double? colDescriptionWidth;

        /// <summary>
        /// Column withd if symbol is visible
        /// </summary>
        public double ColSymbolWidth
        {
            get
            {
                // An explicitly set width wins. Otherwise a null or empty Symbol collapses the
                // column to 0, and any symbol gets 80.
                if (this.colSymbolWidth.HasValue)
                {
                    return this.colSymbolWidth.Value;
                }
                else if (string.IsNullOrEmpty(this.Symbol))
                {
                    return 0;
                }
                else
                {
                    return 80;
                }
            }

            set
            {
                this.SetProperty(ref this.colSymbolWidth, value, nameof(this.ColSymbolWidth));
            }
        }

        private double? colSymbolWidth;

        public double ColValueInUnitWidth
        {
            get
            {
                return this.colValueInUnitWidth;
            }

            set
            {
                this.SetProperty(ref this.colValueInUnitWidth, value, nameof(this.ColValueInUnitWidth));
            }
        }

        private double colValueInUnitWidth = 80.0;

        public double ColUnitWidth
        {
            get
            {
                return this.colUnitWidth;
            }

            set
            {
                this.SetProperty(ref this.colUnitWidth, value, nameof(this.ColUnitWidth));
            }
        }

        private double colUnitWidth = 81;

        public TextAlignment DisplayValueAlignment
        {
            get
            {
                return this.displayValueAlignment;
            }

            set
            {
                this.SetProperty(ref this.displayValueAlignment, value, nameof(this.DisplayValueAlignment));
            }
        }

        public bool IsValueGotFocus
        {
            get
            {
                return this.isValueGotFocus;
            }

            set
            {
                this.SetProperty(ref this.isValueGotFocus, value, nameof(this.IsValueGotFocus));
            }
        }

        public ICommand ValueGotFocusCmd
        {
            get
            {
                if (this.valueGotFocusCmd == null)
                {
                    // IsValueGotFocus is set to true and false only through these two focus
                    // commands in the shown code.
                    this.valueGotFocusCmd = new RelayCommand(
                        p => IsValueGotFocus = true);
                }
                return this.valueGotFocusCmd;
            }
        }

        public ICommand ValueLostFocusCmd
        {
            get
            {
                if (this.valueLostFocusCmd == null)
                {
                    this.valueLostFocusCmd = new RelayCommand(
                        p => IsValueGotFocus = false);
                }
                return this.valueLostFocusCmd;
            }
        }

        public ICommand EnterPressedCmd
        {
            get
            {
                if (this.enterPressdCmd == null)
                {
                    // Enter commits through the same path as SetDisplayValueCommand.
                    this.enterPressdCmd = new RelayCommand(
                        async p => await this.SetDisplayValue());
                }
                return this.enterPressdCmd;
            }
        }

        /// <summary>
        /// Invoked on Ctrl+Enter with this row. Without it, the key does nothing.
        /// </summary>
        public Func<DMComplexEditorViewModel, Task> CtrlEnterKeyPressedCallBack;

        public ICommand CtrlEnterKeyPressedCommand
        {
            get
            {
                if (this.ctrlEnterKeyPressedCmd == null)
                {
                    this.ctrlEnterKeyPressedCmd = new RelayCommand(
                        async p => await this.SetDisplayValueWithCtrlEnter());
                }
                return this.ctrlEnterKeyPressedCmd;
            }
        }

        /// <summary>
        /// Unlike SetDisplayValue, errors here are reported with ex.ToString(). ErrorInfo therefore
        /// carries the exception type and stack trace, not only the message.
        /// </summary>
        private async Task SetDisplayValueWithCtrlEnter()
        {
            try
            {
                if(this.CtrlEnterKeyPressedCallBack != null)
                {
                    await CtrlEnterKeyPressedCallBack(this);
                }
            }
            catch (Exception ex)
            {
                this.ErrorInfo = ex.ToString();
            }
        }

        // A set value.
        // It will be filled in when the display value should be set.
        // When setting the DisplayValue to TcDrive device controller,
        // the unit convertion will be done in this model
        private double dValueInSI;

        private bool isVisible = true;

        private bool isEditorable = true;

        private bool isEditorVisible = true;

        private string displayValue = string.Empty;

        private bool isTextboxVisible = true;

        private bool isComboBoxVisible;

        private int selectedIndex;

        private TextAlignment displayValueAlignment;

        private string errInfo = String.Empty;

        private bool changeUnitAllowed = true;

        private bool isErrToolTipOpen;

        private bool isValueGotFocus;

        private List<string> items;

        private List<string> displayUnits;

        private string displayUnit;

        private System.Windows.Input.ICommand setDisplayValueCommand;

        /// <summary>
        /// Converts between SI and display units. When null, values are shown and stored
        /// unconverted, and the unit list comes from SetDisplayUnits.
        /// </summary>
        private Unit unit;

        private ICommand valueGotFocusCmd;

        private ICommand valueLostFocusCmd;

        private ICommand enterPressdCmd;

        private ICommand ctrlEnterKeyPressedCmd;

        private System.Windows.Input.ICommand changeCurrentDisplayUnitCommand;
    }
}
