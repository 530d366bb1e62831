/*
 * Sets up the shared feedback settings view model for the commutation feedback use and gives it
 * the localized first feedback name. The parameterless constructor passes a null parent.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System.Windows;

    using Culture;
    using TcDriveManagerLib;
    using Privalix.TcDriveUICommon.ViewModels;

    public class Feedback1SettingViewModel : FeedbackSettingBaseViewModel
    {
        #region Construction
        public Feedback1SettingViewModel() : this(null) { }
        public Feedback1SettingViewModel(DMBaseViewModel parentVM) : base(parentVM, FeedbackTypeFeedbackUse.Commutation)
        {
            Name = Strings.Feedback_1_U;
        }
        #endregion
    }
}
