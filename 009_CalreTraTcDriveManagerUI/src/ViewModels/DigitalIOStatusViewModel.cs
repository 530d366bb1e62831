/*
 * Holds two bindable values about an I/O's live state: whether voltage is present and an online
 * function text. Each setter notifies bindings through SetProperty.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using Privalix.TcDriveUICommon.ViewModels;

    public class DigitalIOStatusViewModel : ObservableObject
    {
        private bool isVoltageOn;
        private string onlineFuncInfo;

        public bool IsVoltageOn
        {
            get { return isVoltageOn; }
            set { SetProperty(ref isVoltageOn, value); }
        }

        public string OnlineFuncInfo
        {
            get { return onlineFuncInfo; }
            set { SetProperty(ref onlineFuncInfo, value); }
        }
    }
}
