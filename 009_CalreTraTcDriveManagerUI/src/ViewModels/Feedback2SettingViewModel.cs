/*
 * Sets up the shared feedback settings view model for the Feedback2 use, gives it the localized
 * second feedback name and makes the select, scan and reset controls visible. The parameterless
 * constructor passes a null parent.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System.Windows;

    using Culture;
    using TcDriveManagerLib;
    using Privalix.TcDriveUICommon.ViewModels;

    public class Feedback2SettingViewModel : FeedbackSettingBaseViewModel
    {
        #region Construction
        public Feedback2SettingViewModel() : this(null) { }
        public Feedback2SettingViewModel(DMBaseViewModel parentVM) : base(parentVM, FeedbackTypeFeedbackUse.Feedback2)
        {
            Name = Strings.Feedback_2_U;
            SelectVisibility = Visibility.Visible;
            ScanVisibility = Visibility.Visible;
            ResetVisibility = Visibility.Visible;
        }
        #endregion    
    }
}
