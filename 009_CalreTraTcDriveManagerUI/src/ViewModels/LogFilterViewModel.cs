/*
 * Holds one diagnostic-class filter entry for a log view, with its label, class, icon, on/off
 * state and message count; changes to the count and the on/off state raise property notifications.
 */
using System.Windows.Media;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class LogFilterViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        public LogFilterViewModel()
        {
        }

        public LogFilterViewModel(string name, DiagnosticsTypeDiagMessageFlagsDiagClass diagnosticsTypeDiagMessageFlagsDiagClass, ImageSource imageSource)
        {
            Name = name;
            LogFilterType = diagnosticsTypeDiagMessageFlagsDiagClass;
            LogFilterImage = imageSource;
        }

        public string Name { get; set; }

        /// <summary>
        /// The class is set only by the three-argument constructor, so an instance made with the
        /// parameterless one keeps the enum default.
        /// </summary>
        public DiagnosticsTypeDiagMessageFlagsDiagClass LogFilterType { get; private set; }

        private int nLogCount;
        public int LogCount { get { return nLogCount; } set { SetProperty(ref nLogCount, value); } }

        /// <summary>
        /// Every filter starts switched on until the view clears it.
        /// </summary>
        private bool isLogFilterOn = true;
        public bool IsLogFilterOn { get { return isLogFilterOn; } set { SetProperty(ref isLogFilterOn, value); } }

        public ImageSource LogFilterImage { get; private set; }
    }
}
