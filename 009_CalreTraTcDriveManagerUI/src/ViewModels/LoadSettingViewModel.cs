/*
 * Drives the load page of one drive channel: it tracks the channel's load block, passes it to two
 * child view models (load mechanics and NC feed constant), builds a combined summary, and reports
 * whether linked NC axis parameters have unsaved changes. RefreshView is the main path: it resets
 * the children's editors when the load block object has been replaced, refreshes both children,
 * recomputes NC availability, then calls RefreshNCRlatedView to set NCInfo. Fieldbus connectivity,
 * drive status, drive data and type-change notifications all lead into RefreshView or
 * RefreshNCRlatedView. The NC axis wrapper is fetched again from TcLogic on each access instead of
 * being held. SaveNcSettings asks for confirmation, saves the NC parameters, and can also activate
 * the configuration.
 */
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// TwinCAT Drive Manager 2 - NC Setting for Load with necessary values
    /// </summary>
    public class LoadSettingViewModel : BasicSettingBaseViewModel, IShouldRefreshNCView
    {
        /// <summary>
        /// Nothing in this class assigns it, so it keeps its default of 0. It selects the
        /// DrvChannel.Block entry that supplies the load and is passed to
        /// UpdateNcAxisDefWrapperConfig.
        /// </summary>
        private int workBlockId;

        /// <summary>
        /// Last load block seen by RefreshView. It is compared by reference so the child editors
        /// are reset only when the block object itself is replaced, not on every refresh.
        /// </summary>
        private TcDriveManagerLib.InverterChannelTypeBlockLoad curLoad;
        /// <summary>
        /// Cached symbol image, filled the first time ScalingSymbol is read.
        /// </summary>
        private System.Windows.Media.ImageSource scalingSymbol;
        /// <summary>
        /// Backing field for IsNcAvailable, written once per RefreshView.
        /// </summary>
        private bool isNcAvailable;
        /// <summary>
        /// Constructor of LoadSettingViewModel
        /// </summary>
        public LoadSettingViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor of LoadSettingViewModel with Parent
        /// </summary>
        /// <param name="parentVM">parent</param>
        public LoadSettingViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Culture.Strings.Load;
            // The command parameter is ignored. The async lambda lets the command return while
            // navigation to the scaling page continues.
            GoToScalingPageCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) =>
            {
                await this.GoToScalingPage();
            });

            SaveNcSettingsCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) =>
            {
                await this.SaveNcSettings();
            });

            // Both children are created here with this page as parent, so they are non-null from
            // construction onward; Init, RefreshView and RefreshDataUI rely on that.
            LoadMechanicsVM = new LoadMechanicsViewModel(this);
            NcFeedconstantVM = new NCFeedconstantViewModel(this);

        }

        /// <summary>
        /// Inherit DMBaseViewModel.Init
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="driveTree"></param>
        public override void Init(TcDriveManagerLib.DriveLogic driveLogic, TcDriveManagerLib.IDriveTree driveTree)
        {
            // The base initialisation runs first, before the children are initialised and before
            // DrvLogic is checked for the event subscription.
            base.Init(driveLogic, driveTree);
            LoadMechanicsVM.Init(driveLogic, driveTree);
            // The parameter view collection of the mechanics child is initialised with this page
            // view model, not with the child.
            LoadMechanicsVM.ParaViewExColl.Init(this);
            if (DrvLogic != null)
            {
                DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;
            }
        }

        private void DrvLogic_FieldbusConnectivityChanged(object sender, System.EventArgs e)
        {
            // The handler's work is wrapped in DispatchIfNecessary. The sender filter runs inside
            // that wrapped work.
            this.DispatchIfNecessary(async () =>
            {
                if (CanIgnoreRefreshView()) { return; }
                // Only events whose sender is this page's drive reference, drive tree or drive
                // data are handled; events from any other sender are ignored.
                if (ReferenceEquals(sender, DrvRef) || sender == DrvTree || sender == DrvData)
                {
                    if (DrvLogic != null && DrvChannel != null)
                    {
                        // The visibility depends on whether an NC wrapper exists, which can change
                        // along with connectivity, so it is raised before the NC info is
                        // recomputed.
                        this.RaisePropertyChanged(nameof(SaveNcSettingsVisibility));
                        await this.RefreshNCRlatedView();
                    }
                }
            });
        }

        /// <summary>
        /// NcFeedconstantVM
        /// </summary>
        public NCFeedconstantViewModel NcFeedconstantVM { get; private set; }

        /// <summary>
        /// LoadMechanicsVM
        /// </summary>
        public LoadMechanicsViewModel LoadMechanicsVM { get; private set; }

        /// <summary>
        /// Refresh Model according DMRefreshMode
        /// </summary>
        /// <returns></returns>
        public override async System.Threading.Tasks.Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false, and does no work, when refreshing may be skipped or no drive logic is
            // set.
            if (CanIgnoreRefreshView() || this.DrvLogic == null) { return false; }

            await base.RefreshView(eRequestMode);
            if (DrvLogic != null && DrvChannel != null && TcLogic != null)
            {
                // A changed block reference means the channel data was reloaded, so both children
                // get new editors bound to the new load block before they refresh.
                if (!ReferenceEquals(curLoad, DrvChannel.Block[workBlockId].Load))
                {
                    this.curLoad = DrvChannel.Block[workBlockId].Load;
                    LoadMechanicsVM.InitResetEditors(TcLogic, curLoad);
                    NcFeedconstantVM.InitResetEditors(TcLogic, DrvChannel, this.curLoad);
                }

                if (this.curLoad != null)
                {
                    // The modulo parameter's set value is copied into the model before the
                    // children refresh, so they read current modulo data.
                    if (DrvChannel.Modulo != null)
                    {
                        await TcLogic.UpdateModelWithPara(DrvChannel, DrvChannel.Modulo, CalreTra.TcDriveManagerLib.WhichValue.SetValue);
                    }
                    await LoadMechanicsVM.RefreshView();
                    await NcFeedconstantVM.RefreshView();
                }
                this.RefreshDataUI();
                // The chained assignment gives the child and this page the same availability
                // result.
                NcFeedconstantVM.IsNcAvailable = IsNcAvailable = GetIsNcAvailable();
                await RefreshNCRlatedView();
            }

            return true;
        }

        /// <summary>
        /// ChangeToCompatibleType
        /// </summary>
        /// <param name="state"></param>
        public override async void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            // Only the Completed state triggers work here. Children reset their editors with the
            // current load, then a full refresh runs, which resets them again if the block object
            // was replaced.
            base.ChangeToCompatibleType(state);
            if (state == ChangeToCompatibleTypeState.Completed)
            {
                if (LoadMechanicsVM != null)
                {
                    LoadMechanicsVM.InitResetEditors(TcLogic, curLoad);
                }
                if (NcFeedconstantVM != null)
                {
                    NcFeedconstantVM.InitResetEditors(TcLogic, DrvChannel, curLoad);
                }
                await RefreshView();
            }
        }

        /// <summary>
        /// OnDMDriveStatusChanged
        /// </summary>
        /// <param name="tcDMDriveStatus"></param>
        /// <param name="statusProp"></param>
        public override async System.Threading.Tasks.Task OnDMDriveStatusChanged(
            TcDriveManagerLib.TcDMDriveStatus tcDMDriveStatus,
            string statusProp)
        {
            if (DrvChannel != null && tcDMDriveStatus != null)
            {
                // Channel id 0 maps to link path A and id 1 to link path B. For example, a change
                // of LinkedTcNcItemPathChnA on channel 1 matches neither branch and is ignored.
                if ((statusProp == "LinkedTcNcItemPathChnA" && DrvChannel.ChnId == 0)
                    || (statusProp == "LinkedTcNcItemPathChnB" && DrvChannel.ChnId == 1))
                {
                    await RefreshView();
                }
                else if (statusProp == "IsDriveOnline")
                {
                    // A change of the online state refreshes only the mechanics child.
                    await LoadMechanicsVM.RefreshView();
                }
            }
        }

        /// <summary>
        /// RefreshNCRlatedView
        /// </summary>
        public async System.Threading.Tasks.Task RefreshNCRlatedView()
        {
            // Any exception thrown in this body is swallowed, so NCInfo keeps its previous value
            // and the following notifications are skipped.
            try
            {
                if (NCWrapper != null && DrvChannel != null && TcLogic != null)
                {
                    // The wrapper configuration is rebuilt from the channel, block and effective
                    // main voltage before its change flags are read, so the flags reflect current
                    // drive data.
                    TcLogic.UpdateNcAxisDefWrapperConfig(DrvChannel, workBlockId, DrvLogic.GetEffectiveUmainForMotorControl(DrvChannel), false);
                    bool bChanged = NCWrapper.IsAnyItemChanged;
                    if (bChanged)
                    {
                        // The feed constant message is chosen if the unit changed, the scale
                        // factor changed, or either the numerator or the denominator changed. Any
                        // other change gets the generic unsaved message.
                        bChanged = NCWrapper.CurrentUnit != NCWrapper.NewUnit;
                        if (!bChanged)
                        {
                            var scalingPara = NCWrapper.Items.FirstOrDefault(p => p.Path == TcDriveManagerLib.NcAxisDefWrapper.Encoder_EncParam_ScaleFactor);
                            if (scalingPara != null && scalingPara.ValueChanged) { bChanged = true; }
                            if (!bChanged)
                            {
                                var scalingNumeratorPara = NCWrapper.Items.FirstOrDefault(p => p.Path == TcDriveManagerLib.NcAxisDefWrapper.Encoder_EncParam_ScaleFactorNumerator);
                                var scalingDenominatorPara = NCWrapper.Items.FirstOrDefault(p => p.Path == TcDriveManagerLib.NcAxisDefWrapper.Encoder_EncParam_ScaleFactorDenominator);
                                // Both the numerator and the denominator items must be present for
                                // this test to count as a change.
                                bChanged = scalingNumeratorPara != null && scalingDenominatorPara != null
                                           && (scalingNumeratorPara.ValueChanged || scalingDenominatorPara.ValueChanged);
                            }
                        }

                        if (bChanged)
                        {
                            this.NCInfo = CalreTra.TcDriveManagerUI.Culture.Strings.The_feed_constant_setting_has_;
                        }
                        else if (NCWrapper.IsAnyItemChanged)
                        {
                            // Reached when only parameters other than unit and scaling differ,
                            // e.g. a changed limit value with the same unit and scale factor.
                            this.NCInfo = CalreTra.TcDriveManagerUI.Culture.Strings.Some_NC_parameters_have_not_ye;
                        }
                    }
                    else
                    {
                        this.NCInfo = string.Empty;
                    }
                }
                else
                {
                    this.NCInfo = string.Empty;
                }
                this.RaisePropertyChanged(nameof(SaveNcSettingsVisibility));
                this.RefreshDataUI();
                // The method contains no real asynchronous step; awaiting a completed task only
                // keeps the Task signature.
                await TcDriveManagerLib.DMUtil.CompletedTask;
            }
            catch { }
        }

        private string ncInfo = string.Empty;
        /// <summary>
        /// ncInfo
        /// </summary>
        public string NCInfo
        {
            get { return ncInfo; }
            private set
            {
                // SetProperty returns true only when the value actually changed, so HasNCInfo is
                // raised only then.
                if (this.SetProperty(ref ncInfo, value))
                {
                    this.RaisePropertyChanged(nameof(HasNCInfo));
                }
            }
        }

        /// <summary>
        /// HasNCInfo
        /// </summary>
        public bool HasNCInfo
        {
            get { return !string.IsNullOrEmpty(NCInfo); }
        }

        /// <summary>
        /// CurrentLoad
        /// </summary>
        internal TcDriveManagerLib.InverterChannelTypeBlockLoad CurrentLoad { get { return curLoad; } }

        /// <summary>
        /// DriveDataContentChanged
        /// </summary>
        /// <param name="sender"></param>
        public override async void DriveDataContentChanged(object sender)
        {
            // Only data changes coming from this page's drive tree cause a refresh.
            if (sender == DrvTree)
            {
                await this.RefreshView();
            }
        }

        /// <summary>
        /// RefreshDataUI
        /// </summary>
        private void RefreshDataUI()
        {
            if (this.curLoad != null)
            {
                // Because both children are assigned in the constructor, HasDetails is true here
                // whenever a load exists. The summary then joins both child summaries, e.g. "A"
                // and "B" become "A; B".
                HasDetails = !(LoadMechanicsVM == null || NcFeedconstantVM == null);
                Summary = HasDetails ? $"{LoadMechanicsVM.Summary}; {NcFeedconstantVM.Summary}" : string.Empty;
            }
            else
            {
                HasDetails = false;
                // The details panel is collapsed only when there is no load block.
                DetailsVisibility = System.Windows.Visibility.Collapsed;
                Summary = string.Empty;
            }
        }

        /// <summary>
        /// GoToScalingPageCommand
        /// </summary>
        public System.Windows.Input.ICommand GoToScalingPageCommand { get; private set; }
        private async System.Threading.Tasks.Task GoToScalingPage()
        {

            DMBaseViewModel parentVM = this;
            // Walks up the ParentVM chain to the topmost view model.
            while (parentVM != null && parentVM.ParentVM != null) { parentVM = parentVM.ParentVM; }
            // Navigation happens only when the root is a channel page. Otherwise the command does
            // nothing.
            if (parentVM != null && parentVM is InverterChnPageViewModel)
            {
                var parentInvVm = (InverterChnPageViewModel)parentVM;
                // Picks the first page that is a ScalingViewModel. If none exists, nothing
                // changes.
                IPageViewModel pageVM = parentInvVm.PageViewModels.FirstOrDefault(p => p is ScalingViewModel);
                if (pageVM != null)
                {
                    parentInvVm.CurrentPageViewModel = pageVM;
                    await parentInvVm.RefreshView();
                }
            }
        }

        /// <summary>
        /// ScalingSymbol
        /// </summary>
        public System.Windows.Media.ImageSource ScalingSymbol
        {
            get
            {
                // Loaded once and reused. If GetXamlPic returns null, the lookup is repeated on
                // the next read.
                if (scalingSymbol == null)
                {
                    scalingSymbol = CalreTra.TcDriveManagerUI.Resources.PictureDb.GetXamlPic("Scaling");
                }
                return scalingSymbol;
            }
        }

        /// <summary>
        /// SaveNcSettingsVisibility
        /// </summary>
        public System.Windows.Visibility SaveNcSettingsVisibility
        {
            get
            {
                // The save button is shown exactly when an NC axis wrapper can be obtained for
                // this channel.
                if (NCWrapper == null) { return System.Windows.Visibility.Collapsed; }
                return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// SaveNcSettingsCommand
        /// </summary>
        public System.Windows.Input.ICommand SaveNcSettingsCommand { get; private set; }
        /// <summary>
        /// NCWrapper
        /// </summary>
        private TcDriveManagerLib.NcAxisDefWrapper NCWrapper
        {
            get
            {
                if (TcLogic != null)
                {
                    // The wrapper is looked up on every access with the second argument fixed at
                    // 0. Each use in this class may therefore receive a different object.
                    return TcLogic.GetNcAxisDefWrapper(DrvChannel, 0);
                }
                return null;
            }
        }

        /// <summary>
        /// GetIsNcAvailable
        /// </summary>
        /// <returns></returns>
        private bool GetIsNcAvailable()
        {
            // NC is available only when the channel's link path (A for id 0, B for id 1) is
            // non-empty, starts with the NC root name, and a wrapper exists. Any other channel id
            // yields false.
            bool isNcAxisAvailable = false;
            if (DrvChannel != null)
            {
                if (DrvChannel.ChnId == 0)
                {
                    // DrvData is cast to TcDMDriveBase to read the link path status.
                    isNcAxisAvailable = !string.IsNullOrEmpty(((TcDriveManagerLib.TcDMDriveBase)DrvData).Status.LinkedTcNcItemPathChnA) && ((TcDriveManagerLib.TcDMDriveBase)DrvData).Status.LinkedTcNcItemPathChnA.StartsWith(TcDriveManagerLib.NcCncMcConfig.NcCncRootName_NC);
                }
                else if (DrvChannel.ChnId == 1)
                {
                    isNcAxisAvailable = !string.IsNullOrEmpty(((TcDriveManagerLib.TcDMDriveBase)DrvData).Status.LinkedTcNcItemPathChnB) && ((TcDriveManagerLib.TcDMDriveBase)DrvData).Status.LinkedTcNcItemPathChnB.StartsWith(TcDriveManagerLib.NcCncMcConfig.NcCncRootName_NC);
                }
                if (isNcAxisAvailable) { return this.NCWrapper != null; }
            }
            return isNcAxisAvailable;
        }

        /// <summary>
        /// IsNcAvailable
        /// </summary>
        public bool IsNcAvailable
        {
            get { return isNcAvailable; }
            set
            {
                // SetProperty raises change notification for the new value when it differs.
                this.SetProperty(ref isNcAvailable, value);
            }
        }

        /// <summary>
        /// SaveNcSettings
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task SaveNcSettings()
        {
            if (TcLogic != null && NCWrapper != null && TcLogic != null)
            {
                // The configuration is rebuilt from current drive data before the dialog opens, so
                // the values that get saved match what the user sees.
                TcLogic.UpdateNcAxisDefWrapperConfig(DrvChannel, workBlockId, DrvLogic.GetEffectiveUmainForMotorControl(DrvChannel), false);
                var win = new Views.DMSimpleSelectionWindow();
                win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                win.Title = Culture.Strings.NC_settings;
                win.lblDescription.Text = Culture.Strings.Save_the_modified_NCConfigurat;
                win.lblDescription.FontSize = 16.0;
                win.cmbSeletions.Visibility = System.Windows.Visibility.Collapsed;
                // The activation option is offered only while the target TwinCAT system is
                // started.
                win.chkOption.Visibility = TcLogic.IsTargetTwinCATStarted() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                win.chkOptionText.Text = Culture.Strings.Activate_the_CurrentConfig_fil;
                win.Owner = System.Windows.Application.Current.MainWindow;
                win.ShowDialog();
                // A null or false dialog result skips saving; the NC info is still recomputed
                // below.
                if (win.DialogResult.HasValue)
                {
                    if (win.DialogResult.Value)
                    {
                        // Activation and the warning depend on SaveNcParameter returning true. On
                        // false, neither happens.
                        if (TcLogic.SaveNcParameter(DrvTree, NCWrapper))
                        {
                            // When the option is checked, the configuration is activated after a
                            // successful save.
                            if (win.chkOption.IsChecked.HasValue && win.chkOption.IsChecked.Value)
                            {
                                TcLogic.ActiveConfiguration(false);
                            }
                            // When the option is not checked, a warning says the changes are saved
                            // but not yet active and asks the user to download them.
                            if (!win.chkOption.IsChecked.HasValue || !win.chkOption.IsChecked.Value)
                            {
                                var msgTxt = new System.Text.StringBuilder();
                                msgTxt.AppendLine(Culture.Strings.The_modifications_has_not_yet_);
                                msgTxt.AppendLine(Culture.Strings.Please_download_the_modificati);
                                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, msgTxt.ToString(),
                                    "NC settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            }
                        }
                    }
                }
                // Runs whatever the dialog result was, so NCInfo and the save button visibility
                // follow the saved or unchanged state.
                await this.RefreshNCRlatedView();
            }
        }


    }

}
