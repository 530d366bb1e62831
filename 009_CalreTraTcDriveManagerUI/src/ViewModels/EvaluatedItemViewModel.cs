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

        public bool ShouldTakeOver
        {
            get { return shouldTakeOver; }
            set { SetProperty(ref shouldTakeOver, value); }
        }
    }
}
