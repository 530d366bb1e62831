/*
 * Lists the parameter sets of a drive channel whose motor is an asynchronous motor from the motor
 * database running in U/f control. It keeps one VfControlBlockViewModel for the selected set,
 * rebuilds the list on every refresh, and switches the block view model when the selection
 * changes. Commands can turn the parameters of the current page's parameter set on or off, and can
 * open a modal parameter-set configuration dialog. If that dialog is confirmed with OK, the whole
 * view is refreshed. ParametersetConfigViewModel is the dialog's view model: it edits the
 * ParameterSetConfiguration parameter and adds it to the startup list when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Privalix.TcDriveUICommon.ViewModels;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class VfControlColViewModel : DMBaseWithPagesViewModel
    {
        /// <summary>
        /// Set by Init only when DrvTree is an inverter channel. While it is null, RefreshView
        /// leaves the list and the block view model untouched.
        /// </summary>
        DMInverterChannelType DrvChannel;

        public VfControlColViewModel()
            : this(null)
        {
        }

        public VfControlColViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Vf_control;
            AvailibleParametersets = new ObservableCollection<int>();

        }

        public TuneDriveViewModel TuneDriveVM { get { return ParentVM is TuneDriveViewModel ? (TuneDriveViewModel)ParentVM : null; } }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                //for later accessibility
                DrvChannel = DrvTree as DMInverterChannelType;

                // Parameter sets count as supported when the drive's product revision matches the
                // DriveLogic.AX5xxx pattern. This flag is passed to every block view model this
                // class creates.
                IsParasetSupported = Regex.IsMatch((DrvData as TcDMDriveBase).ProductRevision, DriveLogic.AX5xxx);
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await base.RefreshView(eRequestMode);

                if (DrvLogic != null && DrvChannel != null && DrvChannel.Block != null)
                {
                    // The list is rebuilt from scratch on each refresh. A block is kept only when
                    // its motor exists, has database data, and runs in UFControl mode.
                    AvailibleParametersets.Clear();

                    //now determine the visible parameter-sets
                    foreach (DMInverterChannelTypeBlock block in DrvChannel.Block)
                    {
                        //only async-motors allowed and only DB-motors are shown
                        if (block.Motor != null && block.Motor.AsynchronAcMotorDatabase != null && block.Motor.AsynchronICtrlMode == AsynchronDaldaRelMode.UFControl)
                            AvailibleParametersets.Add(block.Id);
                    }

                    // When no block qualifies, the selection and the existing block view model
                    // stay as they were and are not refreshed.
                    if (AvailibleParametersets.Count > 0)
                    {
                        // If the selection is no longer listed, the first entry wins. For example,
                        // qualifying ids {1, 2} with a selection of 0 switch the selection to 1
                        // and build a block view model for set 1.
                        if (!AvailibleParametersets.Contains(SelectedParameterset))
                        {
                            SelectedParameterset = AvailibleParametersets.First();
                            await SetSelectedParameterset();
                        }
                        else
                        {
                            // The value is unchanged, but raising the notification makes bindings
                            // read it again after the list was cleared and refilled.
                            RaisePropertyChanged("SelectedParameterset");
                        }

                        // This is only reached when the selection was already valid and no block
                        // view model has been built yet, for example on the first refresh.
                        if (CurrentVfControlBlockVM == null)
                        {
                            RaisePropertyChanged("SelectedParameterset");

                            CurrentVfControlBlockVM = new VfControlBlockViewModel(this, SelectedParameterset, IsParasetSupported);
                            CurrentVfControlBlockVM.Init(DrvLogic, DrvTree);

                        }


                        // Runs on every refresh, including right after SetSelectedParameterset has
                        // already refreshed a newly built block view model.
                        await CurrentVfControlBlockVM.RefreshView(eRequestMode);
                        RaisePropertyChanged("HasParaset");
                        RaisePropertyChanged("SetAllParametersWorkOrNotText");
                    }
                }
                return true;
            }
            catch
            {
                //do nothing
            }
            return false;
        }

        public bool IsParasetSupported { get; private set; }

        /// <summary>
        /// Holds block ids only. It is filled only by RefreshView.
        /// </summary>
        public ObservableCollection<int> AvailibleParametersets { get; private set; }
        int selParaSet;
        public int SelectedParameterset
        {
            get { return selParaSet; }
            set { SetProperty(ref selParaSet, value); }
        }

        ICommand setSelectedParametersetCommand;
        public ICommand SetSelectedParametersetCommand
        {
            get
            {
                if (setSelectedParametersetCommand == null)
                {
                    setSelectedParametersetCommand = new RelayCommand(async (p) =>
                    {
                        await SetSelectedParameterset();
                    });
                }
                return setSelectedParametersetCommand;
            }
        }
        async Task SetSelectedParameterset()
        {
            try
            {
                // Writes the backing field directly and raises CurrentVfControlBlockVM only after
                // the refresh. Bindings therefore switch to the new block view model once its
                // values are loaded. A failure leaves the new instance in the field without that
                // notification.
                currentVfControlBlockVM = new VfControlBlockViewModel(this, selParaSet, IsParasetSupported);
                currentVfControlBlockVM.Init(DrvLogic, DrvTree);

                await currentVfControlBlockVM.RefreshView(TcDMRefreshMode.Normal);

                RaisePropertyChanged("CurrentVfControlBlockVM");
                RaisePropertyChanged("HasParaset");
                RaisePropertyChanged("SetAllParametersWorkOrNotText");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Parameter set 0 counts as having no parameter set: selected 0 gives false, and 1 or
        /// higher gives true.
        /// </summary>
        public bool HasParaset
        {
            get { return selParaSet > 0; }
        }

        public string SetAllParametersWorkOrNotText
        {
            get
            {
                return string.Format(Strings.Set_all_visible_parameters0_work, SelectedParameterset);
            }
        }

        ICommand setSelectedAllParametersOptionCommand;
        public ICommand SetSelectedAllParametersOptionCommand
        {
            get
            {
                if (setSelectedAllParametersOptionCommand == null)
                {
                    // Runs only when the command parameter is a string. bool.Parse accepts "true"
                    // or "false" in any letter case and throws FormatException for any other text.
                    setSelectedAllParametersOptionCommand = new RelayCommand(p =>
                      {
                          SetSelectedAllParametersOption(bool.Parse((string)p));
                      }, p =>
                      {
                          return p is string;
                      });
                }
                return setSelectedAllParametersOptionCommand;
            }
        }

        /// <summary>
        /// Does nothing unless the current block's page carries a parameter set whose id is above
        /// 0, so set 0 is never switched.
        /// </summary>
        void SetSelectedAllParametersOption(bool bActiv)
        {
            if (CurrentVfControlBlockVM?.CurrentPageViewModel != null)
            {
                if (CurrentVfControlBlockVM?.CurrentPageViewModel is DMBaseViewModelWithParaset)
                {
                    var setParaSetPage = (DMBaseViewModelWithParaset)CurrentVfControlBlockVM.CurrentPageViewModel;

                    if (setParaSetPage.ParasetId > 0)
                        setParaSetPage.SetAllParaVMatParasetNActive(bActiv);
                }
            }
        }

        ICommand showParametersetConfigCommand;

        public ICommand ShowParametersetConfigCommand
        {
            get
            {
                if (showParametersetConfigCommand == null)
                    showParametersetConfigCommand = new RelayCommand(async (p) =>
                    {
                        await ShowParametersetConfigDiag();
                    });
                return showParametersetConfigCommand;
            }
        }

        /// <summary>
        /// ShowDialog blocks until the window closes. Only a DialogResult of true triggers a
        /// refresh; false, or a window closed without a result, leaves the view as it is.
        /// </summary>
        private async Task ShowParametersetConfigDiag()
        {
            try
            {
                var vm = new ParametersetConfigViewModel(DrvLogic, TcLogic, DrvTree);
                var window = new Window();
                var view = new ParametersetConfigView();
                view.DataContext = vm;
                window.Content = view;
                window.Title = Strings.Parameter_set_config;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = Application.Current.MainWindow;
                window.SizeToContent = SizeToContent.WidthAndHeight;

                // The dialog view model gets a reference to the window that shows it.
                vm.SelfAsDialog = window;

                window.ShowDialog();

                if (window.DialogResult.HasValue && window.DialogResult.Value)
                {
                    await RefreshView();
                }
            }
            catch
            {
            }
        }


        VfControlBlockViewModel currentVfControlBlockVM;
        public VfControlBlockViewModel CurrentVfControlBlockVM
        {
            get { return currentVfControlBlockVM; }
            set { SetProperty(ref currentVfControlBlockVM, value); }
        }

        /// <summary>
        /// While a block view model exists, its navigator entries replace the base ones.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            if (CurrentVfControlBlockVM != null)
                return CurrentVfControlBlockVM.GetNavigatorTreeViewModels();
            return base.GetNavigatorTreeViewModels();
        }
    }

    /// <summary>
    /// Uses the drive logic, TwinCAT logic and drive tree passed in. The parameterless constructor
    /// leaves them and ParametersetParaVM unset.
    /// </summary>
    public class ParametersetConfigViewModel : DMDialogVMBase
    {
        DriveLogic DrvLogic;
        TwinCATLogic TcLogic;
        IDriveTree DrvTree;

        public ParametersetConfigViewModel()
        {
        }

        public ParaViewModel ParametersetParaVM { get; private set; }

        public ParametersetConfigViewModel(DriveLogic driveLogic, TwinCATLogic tcLogic, IDriveTree drvTree)
        {
            DrvLogic = driveLogic;
            TcLogic = tcLogic;
            DrvTree = drvTree;

            IsOkButtonEnabled = true;

            // The editor is built from the offline parameter list and always looks up
            // ParameterSetConfiguration with index 0. Its popup is opened as soon as the dialog
            // view model exists.
            var plist = tcLogic.GetOfflineParameterlist();
            ParametersetParaVM = new ParaViewModel(tcLogic.GetParamterPerDMPropName(drvTree, plist, DriveManagerParaNames.ParameterSetConfiguration, 0), 0, true);
            ParametersetParaVM.ShowPopup();

        }

        internal override async Task OnOkButton()
        {
            try
            {
                // The edited value is added to the startup list for the editor's channel before
                // the base OK handling runs. If adding fails, the base handler is skipped and the
                // exception is only reported through TcLogic.
                DrvLogic.AddToStartuplist(ParametersetParaVM.ChannelId, TcLogic, ParametersetParaVM.ParaData);
                await base.OnOkButton();
            }
            catch (System.Exception ex)
            {
                TcLogic?.WriteReport(ex);
            }
        }
    }

}
