using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// A result of an advanced tuning command with the drive parameter it may be taken over to (and the
    /// parameter whose value is subtracted from it).
    /// </summary>
    public class EvaluatedItemViewModel : ObservableObject
    {
        private bool shouldTakeOver;

        public DMCommandResultItemViewModel ResultItemVM { get; set; }
        public ParaViewModelEx TagetParaViewModel { get; set; }
        public ParaViewModelEx SubstractParaViewModel { get; set; }
        public string TargetKeyNote { get; set; }
        public string TakeOverInfo { get; set; }
        public bool HasTargetPara => TagetParaViewModel != null;

        /// <summary>
        /// The value to take over to the target parameter: the result value, less the current value of
        /// the subtracted parameter where there is one; empty when the result is no number.
        /// </summary>
        public string GetTakeOverValue(System.Globalization.CultureInfo culture)
        {
            string value = ResultItemVM?.Value;
            if (SubstractParaViewModel == null || string.IsNullOrEmpty(value))
                return value;
            double? subtract = SubstractParaViewModel.DoubleValue;
            return double.TryParse(value, System.Globalization.NumberStyles.Float, culture, out double result) && subtract.HasValue
                ? (result - subtract.Value).ToString(culture) : string.Empty;
        }

        public bool ShouldTakeOver
        {
            get { return shouldTakeOver; }
            set { SetProperty(ref shouldTakeOver, value); }
        }
    }
}
