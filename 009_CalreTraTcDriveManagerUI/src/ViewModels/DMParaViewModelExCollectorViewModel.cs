using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon;
using CalreTra.TcDriveManagerUI;

using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// DMParaViewModelEx Collector ViewModel
    /// </summary>
    public class DMParaViewModelExCollectorViewModel : ObservableObject
    {
        #region fields
        /// <summary>
        /// Created once in the constructor and never replaced, so bindings to the collector stay
        /// valid for the node's lifetime.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl;
        private string description;
        private string info;

        /// <summary>
        /// Nodes start visible and enabled until a caller says otherwise.
        /// </summary>
        private bool isVisible = true;
        private bool isEnabled = true;
        #endregion

        public DMParaViewModelExCollectorViewModel(string description)
        {
            ParaViewExColl = new DMParaViewModelExCollector();
            Description = description;
        }

        /// <summary>
        /// Lets list controls without a template show the description text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
        #region properties

        /// <summary>
        /// Gets or sets the <see cref="DMParaViewModelExCollector"/> value.
        /// </summary>
        public DMParaViewModelExCollector ParaViewExColl
        {
            get { return paraViewExColl; }
            private set { SetProperty(ref paraViewExColl, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="string"/> Description value.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="string"/> Notification info value.
        /// </summary>
        public string Info
        {
            get { return info; }
            set
            {
                // HasInfo is computed from Info, so it has to be raised by hand whenever Info
                // really changes.
                if (SetProperty(ref info, value))
                {
                    RaisePropertyChanged("HasInfo");
                }
            }
        }

        /// <summary>
        /// Gets <see cref="string"/> Notification info is available or not.
        /// </summary>
        public bool HasInfo
        {
            // True for any non-empty text, including whitespace only.
            get { return !string.IsNullOrEmpty(Info); }
        }

        /// <summary>
        /// Gets or sets the <see cref="bool"/> value the notification node is visable or not.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="bool"/> value the notification node is Enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }
        #endregion
    }
}
