using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;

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
    }
}
