/*
 * Base view model for a probe unit detail panel identified by ID, which can be shown inside the
 * digital I/O view. When the parent is a DigitalIOsViewModel, ShowBackTo is true and HideMeCommand
 * closes the panel. Closing deactivates the panel, clears the parent's visibility flag for probe
 * unit 1 when ID is 0 or for unit 2 when ID is 1, then refreshes the parent's enable state and
 * view.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ProbeUnitDetailBaseViewModel : DMBaseViewModel
    {
        protected int ID;
        private bool showBackTo = false;
        private ICommand hideMeCommand;

        /// <summary>
        /// Default construction gives no parent and ID 0, so ShowBackTo is false and HideMe does
        /// nothing.
        /// </summary>
        public ProbeUnitDetailBaseViewModel() : this(null, 0)
        {
        }

        public ProbeUnitDetailBaseViewModel(DMBaseViewModel parent, int id) : base(parent)
        {
            Name = CalreTra.TcDriveManagerUI.Culture.Strings.Probe_unit_configuration;
            ID = id;
            ShowBackTo = parent is DigitalIOsViewModel ? true : false;
        }

        public bool ShowBackTo
        {
            get { return showBackTo; }
            set { SetProperty(ref showBackTo, value); }
        }

        public ICommand HideMeCommand
        {
            get
            {
                if (hideMeCommand == null)
                {
                    hideMeCommand = new RelayCommand(async p => await HideMe());
                }
                return hideMeCommand;
            }
        }

        /// <summary>
        /// Errors from hiding or from the awaited refresh are caught here and go no further. An ID
        /// other than 0 or 1 still deactivates the panel and refreshes the parent but changes no
        /// visibility flag.
        /// </summary>
        private async Task HideMe()
        {
            try
            {
                if (ParentVM is DigitalIOsViewModel)
                {
                    IsActive = false;
                    var diVM = ParentVM as DigitalIOsViewModel;
                    if (ID == 0)
                    {
                        diVM.IsProbeUnit1DetailsVisible = false;
                    }
                    else if (ID == 1)
                    {
                        diVM.IsProbeUnit2DetailsVisible = false;
                    }
                    diVM.RefreshEnable();
                    await diVM.RefreshView(TcDMRefreshMode.Normal);
                }
            }
            catch
            {
            }
        }
    }
}
