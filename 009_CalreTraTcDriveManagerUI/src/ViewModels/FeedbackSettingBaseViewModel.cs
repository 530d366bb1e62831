using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The settings page of one feedback of a channel (feedback 1 is the commutation feedback): the
    /// feedback configured in the channel's first block, shown with its technical data.
    /// </summary>
    public class FeedbackSettingBaseViewModel : BasicSettingBaseViewModel
    {
        private FeedbackViewModel feedback;

        public FeedbackSettingBaseViewModel(DMBaseViewModel parentVM, FeedbackTypeFeedbackUse feedbackUse)
            : base(parentVM)
        {
            FeedbackUse = feedbackUse;
            SelectVisibility = Visibility.Visible;
            IsSelectEnabled = true;
        }

        public FeedbackTypeFeedbackUse FeedbackUse { get; }

        /// <summary>The configured feedback of this use, or null when the channel has none.</summary>
        public DMFeedbackType DMFeedback =>
            DrvChannel?.Block?.FirstOrDefault()?.Feedback?.FirstOrDefault(f => f != null && f.FeedbackUse == FeedbackUse);

        public FeedbackViewModel Feedback
        {
            get { return feedback; }
            private set { SetProperty(ref feedback, value); }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);
            DMFeedbackType dmFeedback = DMFeedback;
            Feedback = dmFeedback != null ? new FeedbackViewModel(dmFeedback) : null;
            Summary = Feedback?.Info ?? string.Empty;
            HasDetails = Feedback != null;
            return true;
        }

        /// <summary>
        /// Opens the feedback selection dialog over the interfaces the channel supports for this use, with the
        /// configured feedback as its starting selection, and selects the chosen feedback on the channel's first block.
        /// </summary>
        protected override async Task Select()
        {
            try
            {
                TcLogic.GetSupportedFeedbackInterfaces(DrvChannel, FeedbackUse, out var absolute, out var relative);
                var vm = new SelectFeedbackViewModel(DrvLogic, DrvChannel, DMFeedback, absolute, relative, FeedbackUse, false);
                var selectWindow = new Window { Content = new SelectFeedbackView { DataContext = vm }, Title = "Select a feedback",
                    WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                vm.SelfAsDialog = selectWindow;
                if (selectWindow.ShowDialog() == true && vm.SelectedDMFeedback != null)
                    DrvLogic.SelectFeedback(TcLogic, DrvChannel, 0, FeedbackUse, vm.SelectedDMFeedback);
                await RefreshView();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
        }
    }
}
