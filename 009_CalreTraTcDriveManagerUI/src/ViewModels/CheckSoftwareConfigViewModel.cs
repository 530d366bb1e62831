/*
 * Runs a set of software configuration checks for the selected drive tree node and lists them for
 * selection. Init prepares parameter set filters for inverter channels. RefreshView then rebuilds
 * the check items for the chosen parameter set, awaiting each item's Init before adding it, and
 * afterwards awaits each item's RefreshOnlineType in turn. A change of parameter set takes effect
 * only through SetSelectedParaSetFilterCommand, which reruns RefreshView, and the previous
 * selection is restored by position after each rebuild.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class CheckSoftwareConfigViewModel : DiagnosticBaseViewModel
    {
        private ObservableCollection<TextValueFilter> parameterSetFilters = new ObservableCollection<TextValueFilter>();
        private Visibility paraSetFiltersVisibility = Visibility.Collapsed;
        private TextValueFilter selectedParaSetFilter = null;
        private ICommand setSelectedParaSetFilterCommand;

        private ObservableCollection<CheckSoftwareItem> checkItems = new ObservableCollection<CheckSoftwareItem>();
        private CheckSoftwareItem selectedItem = null;

        /// <summary>
        /// Passes a null parent and sets neither Name nor IsRefreshEnabled.
        /// </summary>
        public CheckSoftwareConfigViewModel() : base(null)
        {
        }

        public CheckSoftwareConfigViewModel(DMBaseViewModel parentVM)
                : base(parentVM)
        {
            this.Name = Strings.Check_software_configuration;
            this.IsRefreshEnabled = true;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            InitResetParasetFilters();
        }

        /// <summary>
        /// Returns false when the refresh is skipped, when there is no DrvLogic, or when any step
        /// throws, since the catch swallows every exception. Items are refreshed one after another,
        /// not in parallel.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView())
                return false;
            if (DrvLogic == null)
                return false;
            try
            {
                await InitResetCheckItems();
                // Set before the online types are read, so it reflects only whether any check
                // applies to this node.
                HasDetails = (CheckItems != null && CheckItems.Count > 0);
                foreach (CheckSoftwareItem ci in CheckItems)
                {
                    await ci.RefreshOnlineType();
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        public ObservableCollection<TextValueFilter> ParameterSetFilters
        {
            get { return parameterSetFilters; }
        }

        /// <summary>
        /// Only inverter channels get filters; for other nodes the collection and its visibility
        /// are left as they were.
        /// </summary>
        private void InitResetParasetFilters()
        {
            if (TcLogic == null)
                return;

            if (DrvTree is DMInverterChannelType)
            {
                List<int> pslist = TcLogic.GetParameterSets();
                ParaSetFiltersVisibility = (pslist != null && pslist.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                parameterSetFilters.Clear();
                if (pslist != null && pslist.Count > 0)
                {
                    foreach (int nParaset in pslist)
                    {
                        // Duplicate set numbers are skipped, so a list of 0, 1, 1 gives two
                        // filters.
                        var item = parameterSetFilters.FirstOrDefault(s => s.Enum.HasValue && s.Enum.Value == nParaset);
                        if (item == null)
                            parameterSetFilters.Add(new TextValueFilter { Text = String.Format("Parameter set {0}", nParaset), Enum = nParaset });
                    }
                    // The first filter is selected by default, so the first refresh checks the
                    // first listed parameter set.
                    SelectedParaSetFilter = parameterSetFilters[0];
                }
            }
        }

        public Visibility ParaSetFiltersVisibility
        {
            get { return paraSetFiltersVisibility; }
            set { this.SetProperty(ref paraSetFiltersVisibility, value); }
        }

        public TextValueFilter SelectedParaSetFilter
        {
            get { return selectedParaSetFilter; }
            set { SetProperty(ref selectedParaSetFilter, value); }
        }

        public ICommand SetSelectedParaSetFilterCommand
        {
            get
            {
                // Created once on first access. The command parameter is ignored and the refresh
                // reads SelectedParaSetFilter, so the selection must be updated before the command
                // runs.
                if (setSelectedParaSetFilterCommand == null)
                    setSelectedParaSetFilterCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => { await RefreshView(TcDMRefreshMode.Normal); return; });
                return setSelectedParaSetFilterCommand;
            }
        }

        public ObservableCollection<CheckSoftwareItem> CheckItems
        {
            get { return checkItems; }
        }

        public CheckSoftwareItem SelectedItem
        {
            get { return selectedItem; }
            set { this.SetProperty(ref selectedItem, value); }
        }

        private async Task InitResetCheckItems()
        {
            // The position of the current selection is saved before the list is cleared; IndexOf
            // gives -1 when the item is no longer in the list.
            int selectedIdx = 0;
            if (CheckItems != null)
            {
                if (selectedItem != null)
                    selectedIdx = CheckItems.IndexOf(selectedItem);
            }
            CheckItems.Clear();

            this.Visibility = (TcLogic != null) ? Visibility.Visible : Visibility.Collapsed;
            if (TcLogic != null)
            {
                if (DrvTree is DMInverterChannelType)
                {
                    // With no filter selected, or a filter without a value, parameter set 0 is
                    // checked.
                    int nBlock = (selectedParaSetFilter != null && selectedParaSetFilter.Enum.HasValue) ? selectedParaSetFilter.Enum.Value : 0;

                    // Checks are added in a fixed order (motor, commutation feedback, external
                    // feedback, motor brake), each only after its Init has finished.
                    CheckMotorConfig chkMotor = new CheckMotorConfig(this, nBlock);
                    await chkMotor.Init();
                    CheckItems.Add(chkMotor);

                    CheckFeedbackConfig chkFb1 = new CheckFeedbackConfig(this, nBlock, FeedbackTypeFeedbackUse.Commutation);
                    await chkFb1.Init();
                    CheckItems.Add(chkFb1);

                    CheckFeedbackConfig chkFb2 = new CheckFeedbackConfig(this, nBlock, FeedbackTypeFeedbackUse.External);
                    await chkFb2.Init();
                    CheckItems.Add(chkFb2);

                    CheckMotorBrakeConfig chkMotorBrake = new CheckMotorBrakeConfig(this, nBlock);
                    await chkMotorBrake.Init();
                    CheckItems.Add(chkMotorBrake);

                }
                else if (DrvTree is TcDMDrive || DrvTree is DMInverterTypeDevice)
                {
                    // Drives and inverter devices get only the brake resistor check, and only when
                    // DrvData reports a chopper; otherwise the list stays empty.
                    if (DrvData.IsChopper)
                    {
                        CheckBrakeResistorConfig chkBR = new CheckBrakeResistorConfig(this);
                        await chkBR.Init();
                        CheckItems.Add(chkBR);
                    }
                }
            }
            // Example: with index 3 saved and only one item rebuilt, 3 is out of range, so item 0
            // is selected; a saved -1 also falls back to item 0.
            if (CheckItems != null && CheckItems.Count > 0)
                SelectedItem = (selectedIdx >= 0 && CheckItems.Count - 1 >= selectedIdx) ? CheckItems[selectedIdx] : CheckItems[0];
        }
    }
}
