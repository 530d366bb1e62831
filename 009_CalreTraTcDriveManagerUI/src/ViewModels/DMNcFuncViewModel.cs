/*
 * Models editable numeric parameters of an NC function and groups them into a named function. Each
 * parameter keeps a double value and shows it as invariant-culture text. Text typed into
 * DisplayValue is parsed and checked against the optional MinValue and MaxValue. It is stored only
 * if it passes; otherwise the reason goes into ErrorInfo. The reversing-sequence subclass builds
 * its four parameters in its constructor and adds them to the shared parameter collection in a
 * fixed order.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMNcFuncParaViewModel : ObservableObject
    {
        #region fields
        /// <summary>
        /// Backing store for Value; the DisplayValue getter always formats its text from this
        /// field, not from displayVal.
        /// </summary>
        private double fvalue = 0.0;

        /// <summary>
        /// Cached text: the getter overwrites it with the formatted value, and the setter stores
        /// accepted input; SetDisplayValue re-validates whatever it holds at that moment.
        /// </summary>
        private string displayVal;
        private string valueInfo;
        private string displayUnit;

        /// <summary>
        /// Optional bounds; null means no limit on that side, and both limits are inclusive.
        /// </summary>
        private double? minVal;
        private double? maxVal;

        /// <summary>
        /// The invariant culture makes parsing and formatting independent of the machine locale, so
        /// the decimal separator is always '.'.
        /// </summary>
        System.Globalization.CultureInfo culturInfo = System.Globalization.CultureInfo.InvariantCulture;

        private string errInfo = string.Empty;
        #endregion
        public DMNcFuncParaViewModel(string name)
        {
            Name = name;
            // Re-validates the cached text and commits it if it passes; see SetDisplayValue.
            SetDisplayValueCommand = new RelayCommand(p => { SetDisplayValue(); });
            ClearErrorInfoCommand = new RelayCommand(p => { ErrorInfo = string.Empty; });
        }
                
        #region properties
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public double Value
        {
            get { return fvalue; }
            set
            {
                // double.Epsilon is the smallest positive double, so only an exact or near-exact
                // match skips the update; any real change goes through.
                if (Math.Abs(fvalue - value) <= double.Epsilon)
                    return;

                fvalue = value;
                // Announces DisplayValue rather than Value, because bound views read the text
                // form, which the getter regenerates from fvalue.
                RaisePropertyChanged("DisplayValue");
            }
        }

        public string DisplayValue
        {
            get
            {
                // Regenerated on every read, so after a rejected entry the view shows the last
                // stored number again; for example, fvalue 2.5 gives "2.5".
                displayVal = fvalue.ToString(culturInfo);
                return displayVal;
            }
            set
            {
                // Validation runs only when the text differs from the cached text.
                if (displayVal != value)
                {
                    if (TrySetDisplayValue(value))
                    {
                        displayVal = value;
                        // Parsed a second time after TrySetDisplayValue succeeded, which already
                        // showed that the text parses.
                        fvalue = double.Parse(value, culturInfo);
                    }
                    // Raised whether or not the text was accepted, so the binding re-reads the
                    // getter and a rejected entry is replaced by the stored value.
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        public string ValueInfo
        {
            get { return valueInfo; }
            set { SetProperty(ref valueInfo, value); }
        }

        public bool IsValueInfoAvailible
        {
            get { return !string.IsNullOrEmpty(valueInfo); }
        }

        /// <summary>
        /// Returns true only if the text parses with the invariant culture and lies within the
        /// bounds; it never changes the value itself. Example: with MaxValue 10, "12.5" fills
        /// ErrorInfo from the too-large message with 12.5 and 10 and returns false.
        /// </summary>
        private bool TrySetDisplayValue(string value)
        {
            try
            {
                // Cleared first so that an earlier message does not linger after a successful
                // check.
                ErrorInfo = string.Empty;
                double tmp = double.Parse(value, culturInfo);
                if (maxVal != null && tmp > maxVal.Value)
                {
                    ErrorInfo = string.Format(Strings._0_should_not_be_larger_than_th, tmp, maxVal.Value);
                    return false;
                }
                if (minVal != null && tmp < minVal.Value)
                {
                    ErrorInfo = string.Format(Strings._0_should_not_be_less_than_the_, tmp, minVal.Value);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Null or unparsable text lands here, and the full exception text becomes the
                // error message.
                ErrorInfo = e.ToString();
                return false;
            }
        }


        public string ErrorInfo
        {
            get { return errInfo; }
            private set
            {
                // ErrorInfoVisible is derived from ErrorInfo, so it is announced only when
                // ErrorInfo actually changed.
                if (SetProperty(ref errInfo, value))
                {
                    RaisePropertyChanged("ErrorInfoVisible");
                }
            }
        }

        public bool ErrorInfoVisible
        {
            get { return !string.IsNullOrEmpty(ErrorInfo); }
        }

        public ICommand ClearErrorInfoCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ICommand"/>. Rises Property Changed event.
        /// </summary>
        public ICommand SetDisplayValueCommand { get; private set; }

        /// <summary>
        /// Checks the cached text again and, if it passes, stores it as the value; DisplayValue is
        /// announced either way so the view shows the stored number.
        /// </summary>
        private void SetDisplayValue()
        {
            if (TrySetDisplayValue(displayVal))
            {
                fvalue = double.Parse(displayVal, culturInfo);
            }
            RaisePropertyChanged("DisplayValue");
        }

        public string DisplayUnit
        {
            get { return displayUnit; }
            set { SetProperty(ref displayUnit, value); }
        }

        public double? MinValue
        {
            get { return minVal; }
            set { SetProperty(ref minVal, value); }
        }

        public double? MaxValue
        {
            get { return maxVal; }
            set { SetProperty(ref maxVal, value); }
        }
        #endregion
    }

    public class DMNcFuncViewModel : ObservableObject
    {
        /// <summary>
        /// The parameter collection starts empty; the subclass fills it in its constructor.
        /// </summary>
        public DMNcFuncViewModel(string funcName)
        {
            FuncName = funcName;
            NcFunctionParameterVMs = new ObservableCollection<DMNcFuncParaViewModel>();
        }

        #region properties
        public string FuncName { get; private set; }
        public ObservableCollection<DMNcFuncParaViewModel> NcFunctionParameterVMs { get; private set; }
        #endregion
        /// <summary>
        /// Function name that the reversing-sequence view model passes to the base constructor.
        /// </summary>
        public static readonly string NcFunc_ReversingSequence = "Reversing sequence";
    }

    public class DMNcFuncReversingSequenceViewModel : DMNcFuncViewModel
    {
        public DMNcFuncReversingSequenceViewModel() : base(NcFunc_ReversingSequence)
        {
            // Each assignment inside Add both keeps a typed property reference and appends that
            // same instance, so the list order is position 1, velocity, position 2, idle time.
            NcFunctionParameterVMs.Add(DMFuncParaVMTagetPos1 = new DMNcFuncParaViewModel(NcFuncPara_TargetPositon1) { DisplayName="Target position 1"});
            NcFunctionParameterVMs.Add(DMFuncParaVMTagetVelo = new DMNcFuncParaViewModel(NcFuncPara_TargetVelocity) { DisplayName="Target velocity"});
            NcFunctionParameterVMs.Add(DMFuncParaVMTagetPos2 = new DMNcFuncParaViewModel(NcFuncPara_TargetPositon2) { DisplayName="Target position 2"});
            // Only the idle time parameter is given a unit.
            NcFunctionParameterVMs.Add(DMFuncParaVMIdleTime = new DMNcFuncParaViewModel(NcFuncPara_IdleTime) { DisplayName="Idle time", DisplayUnit="s"});
        }

        #region properties
        public DMNcFuncParaViewModel DMFuncParaVMTagetPos1 { get; private set; }
        public DMNcFuncParaViewModel DMFuncParaVMTagetVelo { get; private set; }
        public DMNcFuncParaViewModel DMFuncParaVMTagetPos2 { get; private set; }
        public DMNcFuncParaViewModel DMFuncParaVMIdleTime { get; private set; }
        #endregion

        #region NC Function Paramerter Name

        /// <summary>
        /// target position 1
        /// </summary>
        public static readonly string NcFuncPara_TargetPositon1 = "TargetPositon1";

        /// <summary>
        /// target position 2
        /// </summary>
        public static readonly string NcFuncPara_TargetPositon2 = "TargetPositon2";

        /// <summary>
        /// target Velocity
        /// </summary>
        public static readonly string NcFuncPara_TargetVelocity = "TargetVelocity";

        /// <summary>
        /// Idle time
        /// </summary>
        public static readonly string NcFuncPara_IdleTime = "IdleTime";
        #endregion
    }
}
