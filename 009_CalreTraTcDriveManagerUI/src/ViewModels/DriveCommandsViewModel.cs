/*
 * Presents the drive commands available for the selected drive node and lets the user start or
 * abort one, then shows its status, progress and results. Init subscribes to slot content changes
 * and sets visibility, and InitResetParaListAndDMCommands loads the offline parameter list and
 * command models, keeping the previous selection where it can. RefreshView runs UpdateParaList,
 * which rebuilds the config items and feeds an embedded parameter list view model, and then
 * RefreshCommandStatus, which sets whether Start is enabled. ExcuteCommand asks for confirmation
 * and a password, runs the command through TcLogic and shows the verify result, while a 250 ms
 * DispatcherTimer polls the cached status to drive the progress bar. A second class wraps one
 * command config item and checks edits through an optional callback.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerLib.Exceptions;
using static CalreTra.TcDriveManagerLib.TwinCATLogic;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Its displayed name is the localized Drive_commands string passed to the base constructor,
    /// and much of its state lives in the inherited TcLogic, DrvLogic and DrvTree members.
    /// </summary>
    public class DriveCommandsViewModel : ConnectivityBaseViewModel
    {
        /// <summary>
        /// The selected command model; assigning a different one through the property also clears
        /// the previous status text and results.
        /// </summary>
        private DMCommandModel selectedDMCommand;
        public bool isCommandSelectionPossible = true;
        private bool isStartEnabled = false;
        private bool isStopEnabled = true;
        /// <summary>
        /// Offline parameter list from the last initialization; UpdateParaList reloads it while it
        /// is empty, and ExcuteCommand hands it to the password check.
        /// </summary>
        private List<ParaData> _parameters = new List<ParaData>();
        private ObservableCollection<DMCommandConfigItemViewModel> configItems;
        private bool hasActivateParalist = false;
        private string curCommandStatusText;
        private System.Windows.Media.SolidColorBrush commandStatusColor = Brushes.Gray;
        /// <summary>
        /// Status cached by the last RefreshCommandStatus call; ExcuteCommand runs nothing while it
        /// is null, and the timer tick reads it for progress.
        /// </summary>
        private DriveCommandStatus drvCmdStatus;
        private bool isProgressBarVisible = false;
        private int currentProgress = 0;
        private DispatcherTimer processTimer;
        private DateTime startDataTime;
        /// <summary>
        /// Set on each start so that the first timer tick after a start skips its status poll.
        /// </summary>
        private bool bFirstTick;

        public DriveCommandsViewModel() : this(null) { }
        public DriveCommandsViewModel(DMBaseViewModel parentVM) : base(parentVM, Strings.Drive_commands)
        {
            // Start and Stop share one execution path and differ only in the flag passed, true to
            // start and false to abort.
            StartCommand = new RelayCommand(async p => { await ExcuteCommand(true); });
            StopCommand = new RelayCommand(async p => { await ExcuteCommand(false); });
            // A selection change triggers a full Normal refresh, so the config items, parameter
            // view and command status follow the newly selected command.
            SetSelectedDMCommandCommand = new RelayCommand(async p =>
            {
                await RefreshView();
            });
        }

        public ParameterlistViewModel ActivateParaListVM { get; private set; } = null;

        /// <summary>
        /// Initialize parameter list tree under the selected node.
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="driveTree"></param>
        /// <returns></returns>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            // Runs before the checks below, which read TcLogic and DrvTree.
            base.Init(driveLogic, driveTree);
            if (TcLogic != null && TcLogic.SlotsManager != null)
            {
                // Each change of slot content reloads the command list and refreshes the view, as
                // handled in SlotsManager_ContentChanged.
                TcLogic.SlotsManager.ContentChanged += SlotsManager_ContentChanged;
            }

            // Only drives that support the general command set get this view, and even then it
            // stays collapsed when no command models were found.
            if (DriveLogic.IsDM2GeneralSupportCommand(DrvTree))
            {
                InitResetParaListAndDMCommands();
                //Only for DM2 drives
                if(DMCommandModelLists != null && DMCommandModelLists.Count > 0)
                {
                    Visibility= Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                //Invisible for others
                Visibility = Visibility.Collapsed;
            }
        }

        private void SlotsManager_ContentChanged(object sender, EventArgs e)
        {
            // The reload replaces bound lists and properties, so it is marshalled to the UI thread
            // when the event arrives on another thread.
            DispatchIfNecessary(async () =>
            {
                InitResetParaListAndDMCommands();
                await RefreshView(TcDMRefreshMode.Normal);
            });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Stops the progress timer and detaches its handler so no tick runs after disposal.
            ResetProcessTimer();
        }

        /// <summary>
        /// Upload whole parameter list and refresh the value of logic and view.
        /// </summary>
        /// <param name="eRequestMode">The upload mode for refreshing.</param>
        /// <returns></returns>
        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Any exception below is swallowed and also yields false, so callers only learn
                // that the refresh did not complete.
                if (CanIgnoreRefreshView() || DrvLogic == null) return false;

                //The 'AutoUpload' doesn't need update the para model
                if (eRequestMode != TcDMRefreshMode.AutoUpload)
                {
                    // AutoUpload skips all of this and still returns true. The parameter list is
                    // built first so that ActivateParaListVM exists before it is refreshed, and
                    // the status is then read live (bUpdate true).
                    await UpdateParaList(false);
                    if (ActivateParaListVM != null && HasActivateParaList)
                    {
                        await ActivateParaListVM.RefreshView(eRequestMode);
                    }
                    await RefreshCommandStatus(true);
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Download whole parameter list from UI
        /// </summary>
        /// <returns></returns>
        public async override Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null) return false;
                // Only the embedded parameter list is downloaded; with no such list the method
                // still returns true.
                if (ActivateParaListVM != null && HasActivateParaList)
                {
                    await ActivateParaListVM.Download();
                }
                return true;
            }
            catch { }
            return false;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Of all drive status changes, only the online state triggers a refresh, in Upload
            // mode.
            if (statusProp == "IsDriveOnline")
            {
                await RefreshView(TcDMRefreshMode.Upload);
            }
        }


        #region ---------- DM Drive Commands ----------

        /// <summary>
        /// Get DM drive command model lists
        /// </summary>
        [Browsable(false)]
        public List<DMCommandModel> DMCommandModelLists { get; private set; }

        /// <summary>
        /// Selected DM drive command model in view.
        /// </summary>
        public DMCommandModel SelectedDMCommand
        {
            get { return selectedDMCommand; }
            set
            {
                // The status UI is cleared only when SetProperty reports that the selection
                // actually changed.
                if (SetProperty(ref selectedDMCommand, value))
                {
                    ResetStatusAndResultsUI();
                }
            }
        }

        public ICommand SetSelectedDMCommandCommand { get; private set; }
        
        /// <summary>
        /// Determines if DM command selection is possible.
        /// </summary>
        public bool IsCommandSelectionPossible
        {
            get 
            { 
                return isCommandSelectionPossible;
            }
            set { SetProperty(ref isCommandSelectionPossible, value); }
        }

        /// <summary>
        /// Determines whether execution of the selected DM command is possible.
        /// </summary>
        public bool IsStartEnabled
        {
            get
            {
                return isStartEnabled;
            }
            set { SetProperty(ref isStartEnabled, value); }
        }

        /// <summary>
        /// Determines whether to abort execution of the selected DM command is possible.
        /// </summary>
        public bool IsStopEnabled
        {
            get
            {
                return isStopEnabled;
            }
            set { SetProperty(ref isStopEnabled, value); }
        }

        /// <summary>
        /// Start command command.
        /// </summary>
        public ICommand StartCommand { get; private set; }

        /// <summary>
        /// Stop command command.
        /// </summary>
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// Gets the flag for stopping the command.
        /// </summary>
        public bool IsStopCommandPossible { get; private set; }

        /// <summary>
        /// Start or stop execution of DriveCommand
        /// </summary>
        /// <param name="bStart">True = Starting Command, False = Aborting Command</param>
        /// <returns></returns>
        private async Task ExcuteCommand(bool bStart)
        {
            // Selection is locked for the whole run and unlocked again in the finally block, even
            // when the user cancels or the call throws.
            IsCommandSelectionPossible = false;
            try
            {
                // Clear Status and Result text
                ResetStatusAndResultsUI();

                // Only inverter channel nodes pass a channel ID; for every other node the channel
                // stays null.
                int? channelNr = null;
                if(DrvTree is DMInverterChannelType)
                {
                    channelNr = (DrvTree as DMInverterChannelType).ChnId;
                }
                VerifyResult verifyRet = null;
                // Without a logic object, a cached status from an earlier refresh and a selected
                // command, nothing runs and verifyRet stays null, so only the finally block has an
                // effect.
                if (TcLogic != null && drvCmdStatus != null && selectedDMCommand != null)
                {
                    bool bValid = true;
                    if (!string.IsNullOrEmpty(selectedDMCommand.WarningBeforeExecution))
                    {
                        // The dialog defaults to No, and any answer other than Yes cancels the
                        // command before the password check.
                        bValid = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, selectedDMCommand.WarningBeforeExecution,
                            Name, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                    }

                    if (bValid)
                    {
                        // The password check runs only after confirmation; a false result cancels
                        // without any message from this method.
                        bValid = await PasswordHelper.CheckAndGivePasswordIfRequierd(TcLogic, _parameters, selectedDMCommand.CommandPara, channelNr,
                            selectedDMCommand.ActionName, Strings.This_command_is_currently_pass, Name);
                    }

                    if (bValid)
                    {
                        //To avoid difference with generic command behavior and avoid possible programming error 
                        //this is now handled by setting the IsStartEnabled property, which will set the command state to disabled, and therefor 
                        //not even call the start command (which must validated in the command command).
                        //Furthermore the start command is still callable if the fixed timer period between GetCommandStatus-calls didn't elapse since after the start command.
                        IsStartEnabled = !bStart;
                        CurrentCommandStatusText = Strings.The_command_is_executing_Pleas;
                        CommandStatusColor = System.Windows.Media.Brushes.Gray;
                        // The progress timer starts before the awaited execution, so its ticks
                        // poll the status while the command runs.
                        UpdateProgressbar(true);
                        WriteReport($"Start command '{selectedDMCommand.CommandPara.Name}'...", ReportType.Information);
                        verifyRet = await TcLogic.ExecuteDriveCommand(selectedDMCommand, channelNr, bStart);
                        WriteReport($"...End of command '{selectedDMCommand.CommandPara.Name}'", ReportType.Information);
                    }
                }

                //Show the verify results
                if (verifyRet != null)
                {
                    StringBuilder sbStatusMessag = new StringBuilder();
                    // On success the text is the success message, with InfoForTarget on a new line
                    // when present, shown in green; on failure it is the failure line followed by
                    // ErrMessage, shown in red.
                    if (verifyRet.IsValid)
                    {
                        sbStatusMessag.Append(string.Format(Strings.The_command_0_is_successfully_, selectedDMCommand.ActionName));
                        if (!string.IsNullOrEmpty(selectedDMCommand.InfoForTarget))
                        {
                            sbStatusMessag.AppendLine();
                            sbStatusMessag.Append(selectedDMCommand.InfoForTarget);
                        }
                        CommandStatusColor = Brushes.Green;
                    }
                    else
                    {
                        sbStatusMessag.AppendLine(string.Format(Strings.Failed_to_execute_command_0, selectedDMCommand.ActionName));
                        sbStatusMessag.Append(verifyRet.ErrMessage);
                        CommandStatusColor = Brushes.Red;
                    }
                    CurrentCommandStatusText = sbStatusMessag.ToString();

                    //Display the return data if there are any...
                    ResultsItems = selectedDMCommand.Results;
                    RaisePropertyChanged("ResultsItems");
                    RaisePropertyChanged("HasResultView");
                }
            }
            finally
            {
                // Cleanup sets the progress to 100 and stops the timer, re-enables selection,
                // reads the live status and uploads the parameter view. Any error here is
                // swallowed so it does not escape the async command handler.
                try
                {
                    UpdateProgressbar(false);
                    IsCommandSelectionPossible = true;
                    //Get current command status after execute a new command.
                    await RefreshCommandStatus();
                    //Refresh view of parameters
                    if (ActivateParaListVM != null)
                    {
                        await ActivateParaListVM.RefreshView(TcDMRefreshMode.Upload);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reset status color, text and results when start a new command
        /// </summary>
        private void ResetStatusAndResultsUI()
        {
            // Also called from the SelectedDMCommand setter, so switching commands clears the
            // text, colour, progress bar and results of the previous one.
            CurrentCommandStatusText = null;
            CommandStatusColor = Brushes.Gray;
            IsProgressBarVisible = false;
            ResultsItems = null;
            RaisePropertyChanged("ResultsItems");
            RaisePropertyChanged("HasResultView");
        }

        /// <summary>
        /// Gets the found DM drive command results
        /// </summary>
        [Browsable(false)]
        public List<DMCommandResultItem> ResultsItems { get; private set; }

        /// <summary>
        /// Determines whether result view should be added.
        /// </summary>
        public bool HasResultView
        {
            // Has no backing field, so every change to ResultsItems must be followed by a manual
            // change notification for this property.
            get { return ResultsItems != null && ResultsItems.Count > 0; }
        }

        /// <summary>
        /// Get config items view
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<DMCommandConfigItemViewModel> ConfigItems
        {
            get
            {
                // Created once on first access; UpdateParaList clears and refills this same
                // instance, so bound views keep their reference.
                return configItems ?? (configItems = new ObservableCollection<DMCommandConfigItemViewModel>());
            }
        }

        /// <summary>
        /// Gets the config item count to append config items view.
        /// </summary>
        public bool HasConfigItems
        {
            get { return ConfigItems != null && ConfigItems.Count > 0; }
        }

        /// <summary>
        /// Initialize parameter list and drive commands
        /// </summary>
        private bool InitResetParaListAndDMCommands()
        {
            // Returns false only when the offline list loads null or empty; with no logic object
            // or a parameter manager that is not ready it returns true without loading anything.
            bool bRet = true;
            if(TcLogic != null)
            {
                // Read before the readiness check, so it is updated even when the parameter
                // manager is not ready.
                IsStopCommandPossible = TcLogic.IsStopCommandPossible();
                if (TcLogic.ParaManager != null && TcLogic.ParaManager.IsReady)
                {
                    _parameters = TcLogic.GetOfflineParameterlist();
                    bRet = _parameters != null && _parameters.Count > 0 ? true : false;
                    // The previous selection is remembered by its parameter index; 0 counts as no
                    // previous selection and picks the first command. If the remembered index is
                    // no longer in the new list, FirstOrDefault returns null and the selection is
                    // cleared.
                    int nSelParaIndex = 0;
                    if (selectedDMCommand !=null && selectedDMCommand.CommandPara !=null)
                    {
                        nSelParaIndex = selectedDMCommand.CommandPara.Index;
                    }
                    DMCommandModelLists = TcLogic.GetCommandModelList(DrvTree, _parameters);
                    if (DMCommandModelLists != null && DMCommandModelLists.Count > 0)
                    {
                        if (nSelParaIndex == 0)
                        {
                            SelectedDMCommand = DMCommandModelLists.FirstOrDefault();
                        }
                        else
                        {
                            SelectedDMCommand = DMCommandModelLists.FirstOrDefault(c => c.CommandPara != null && c.CommandPara.Index == nSelParaIndex);
                        }
                    }
                    // Raised even when the new list is null or empty, so the view always rebinds
                    // after a successful load.
                    RaisePropertyChanged("DMCommandModelLists");
                }
            }
            return bRet;
        }

        /// <summary>
        /// Update parameter model and view
        /// </summary>
        /// <param name="refreshModel">True: Force to refresh the parameter model arrays.</param>
        /// <returns></returns>
        private async Task UpdateParaList(bool refreshModel)
        {
            if (CanIgnoreRefreshView()) return;
            try 
            {
                if (null != TcLogic)
                {
                    bool bReady = true;
                    // The list is reloaded only when forced or still empty; if that reload finds
                    // no parameters, the config items and parameter view are left unchanged.
                    if (refreshModel || _parameters.Count == 0)
                    {
                        bReady = InitResetParaListAndDMCommands();
                    }

                    if (bReady)
                    {
                        // The channel ID, or null, is attached to every parameter sent to the
                        // embedded list.
                        int? nIndexGrp = null;
                        if (DrvTree is DMInverterChannelType)
                        {
                            nIndexGrp = (DrvTree as DMInverterChannelType).ChnId;
                        }

                        // Config items are rebuilt from the selected command every time, and they
                        // stay empty when there is no selection.
                        ConfigItems.Clear();
                        if(SelectedDMCommand != null && SelectedDMCommand.ConfigItems != null)
                        {
                            foreach(DMCommandConfigItem configItem in SelectedDMCommand.ConfigItems)
                            {
                                ConfigItems.Add(new DMCommandConfigItemViewModel(configItem));
                            }
                        }
                        RaisePropertyChanged("HasConfigItems");

                        // The target list is the command's ConfigParaList followed by the
                        // TargetParaData of its target items. For example, 2 config parameters and
                        // 1 target item give 3 entries, while 0 config parameters and 1 target
                        // item give 1 entry.
                        List<ParaData> targetParas = null;
                        if (SelectedDMCommand != null && SelectedDMCommand.ConfigParaList != null)
                        {
                            targetParas = new List<ParaData>();
                            targetParas.AddRange(SelectedDMCommand.ConfigParaList);
                        }
                        // Set from the config parameters only, so a command with target items
                        // alone sets this to false.
                        HasActivateParaList = targetParas != null && targetParas.Count > 0;
                        if (SelectedDMCommand != null && SelectedDMCommand.DMCommandTargetItemList != null && SelectedDMCommand.DMCommandTargetItemList.Count > 0)
                        {
                            // Reads the field that was just set through the property: when true,
                            // targetParas already holds the config parameters, and the target
                            // values are appended.
                            if (hasActivateParalist)
                            {
                                targetParas.AddRange(SelectedDMCommand.DMCommandTargetItemList.Select(v => v.TargetParaData));
                            }
                            else
                            {
                                targetParas = new List<ParaData>();
                                targetParas.AddRange(SelectedDMCommand.DMCommandTargetItemList.Select(v => v.TargetParaData));
                            }
                        }

                        // Created only once, when the first command with config parameters is
                        // refreshed, and then reused and re-fed on every later update.
                        if (ActivateParaListVM == null && HasActivateParaList)
                        {
                            ActivateParaListVM = new ParameterlistViewModel(this, ParameterlistViewModel.ParameterSourceMode.ExternalSupply) { IsActive = true };
                            ActivateParaListVM.Init(DrvLogic, DrvTree);
                        }
                        if (ActivateParaListVM != null)
                        {
                            List<Tuple<ParaData, int?>> list = new List<Tuple<ParaData, int?>>();
                            if (targetParas != null)
                            {
                                foreach(ParaData para in targetParas)
                                {
                                    list.Add(new Tuple<ParaData, int?>(para, nIndexGrp));
                                }
                            }
                            // With no target parameters an empty list is passed, which replaces
                            // whatever the previous command had shown.
                            await ActivateParaListVM.SetParameterlist(list);
                            RaisePropertyChanged("ActivateParaListVM");
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Failures are logged through WriteReport instead of being thrown to the refresh
                // caller.
                WriteReport(e);
            }
        }

        /// <summary>
        /// Determines if it has view to activated parameter list.
        /// </summary>
        public bool HasActivateParaList
        {
            get
            {
                return hasActivateParalist;
            }
            set { SetProperty(ref hasActivateParalist, value); }
        }

        /// <summary>
        /// Gets or sets the status text of the current command.
        /// </summary>
        public string CurrentCommandStatusText
        {
            get
            {
                return curCommandStatusText;
            }
            set { SetProperty(ref curCommandStatusText, value); }
        }

        public SolidColorBrush CommandStatusColor
        {
            get { return commandStatusColor; }
            set { 
                SetProperty(ref commandStatusColor, value); }
        }

        /// <summary>
        /// Refreshes the status of the selected command and whether it can be started.
        /// </summary>
        /// <param name="bUpdate">Updates current status from actual state / false: cache value from hte last call</param>
        /// <returns></returns>
        private async Task RefreshCommandStatus(bool bUpdate = true)
        {
            if (TcLogic != null)
            {
                int? channelNr = null;
                if (DrvTree is DMInverterChannelType)
                {
                    channelNr = (DrvTree as DMInverterChannelType).ChnId;
                }
                if (selectedDMCommand != null)
                {
                    // bUpdate true asks for the live state; the timer passes false to read the
                    // value cached by the last call.
                    drvCmdStatus = await TcLogic.GetCommandStatus(selectedDMCommand, channelNr, bUpdate);
                }
                else
                {
                    drvCmdStatus = null;
                }
                
            }
            // Null or Unknown disables Start, IsExecuting disables it and Idle enables it; any
            // other status value leaves IsStartEnabled as it was.
            if (drvCmdStatus == null || drvCmdStatus.StatusEnum == DriveCommandStatusEnum.Unknown)
            {
                IsStartEnabled = false;
            }
            else if (drvCmdStatus != null)
            {
                if (drvCmdStatus.StatusEnum == DriveCommandStatusEnum.IsExecuting)
                {
                    IsStartEnabled = false;
                }
                else if(drvCmdStatus.StatusEnum == DriveCommandStatusEnum.Idle)
                {
                    IsStartEnabled = true;
                }
            }
        }

        #endregion ---------- DM Drive Commands ----------

        #region ------- Progress Bar --------

        /// <summary>
        /// Determines if process bar is shown
        /// </summary>
        public bool IsProgressBarVisible
        {
            get { return isProgressBarVisible; }
            set
            {
                SetProperty(ref isProgressBarVisible, value);
            }
        }

        public int CurrentProgress
        {
            get
            {
                return currentProgress;
            }
            set { SetProperty(ref currentProgress, value); }
        }

        /// <summary>
        /// Starting resets progress to 0, marks the first tick to be skipped and starts the timer,
        /// creating it on first use only; stopping sets 100 and stops the timer but keeps it for
        /// reuse.
        /// </summary>
        private void UpdateProgressbar(bool bStartCount)
        {
            if (bStartCount)
            {
                CurrentProgress = 0;

                startDataTime = System.DateTime.Now;

                //Skip the first time for incomplete command status update.
                bFirstTick = true;

                if (processTimer == null)
                {
                    processTimer = new DispatcherTimer();
                    // 250 ms gives four status polls per second while a command runs.
                    processTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
                    processTimer.Tick += processTimer_Tick;
                }
                processTimer.Start();
            }
            else
            {
                CurrentProgress = 100;
                if (processTimer != null)
                {
                    processTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Unlike the stop path in UpdateProgressbar, this detaches and drops the timer, and it is
        /// only called from Dispose.
        /// </summary>
        private void ResetProcessTimer()
        {
            if (processTimer != null)
            {
                processTimer.Stop();
                processTimer.Tick -= processTimer_Tick;
                processTimer = null;
            }
        }

        /// <summary>
        /// As an async void handler it catches every error itself. The tick right after a start
        /// only clears bFirstTick. Later ticks show the cached percentage while the command is
        /// executing with a value above -1, for example 37 puts the bar at 37, and hide the bar
        /// otherwise. A null status leaves the visibility unchanged.
        /// </summary>
        private async void processTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!bFirstTick)
                {
                    await RefreshCommandStatus(false);
                    if (this.drvCmdStatus != null)
                    {
                        if (this.drvCmdStatus.StatusEnum == DriveCommandStatusEnum.IsExecuting && this.drvCmdStatus.ProcessInPercentage > -1)
                        {
                            CurrentProgress = this.drvCmdStatus.ProcessInPercentage;
                            IsProgressBarVisible = true;
                        }
                        else
                        {
                            IsProgressBarVisible = false;
                        }
                    }
                }
                bFirstTick = false;
            }
            catch
            { }
        }

        #endregion ------- Progress Bar --------

        /// <summary>
        /// Declares nothing but an empty constructor.
        /// </summary>
        public class DMDriveCommandStatusViewModel
        {
            public DMDriveCommandStatusViewModel()
            {
            }
        }
    }

    /// <summary>
    /// Represents the config item view for DM drive command
    /// </summary>
    public class DMCommandConfigItemViewModel : ObservableObject
    {
        /// <summary>
        /// The wrapped model item; when it is null, Name, ValueEnums and Unit return null, HasEnums
        /// is false and edits are ignored.
        /// </summary>
        private DMCommandConfigItem dmCmdConfigItem = null;
        private string displayValue = null;

        public DMCommandConfigItemViewModel(DMCommandConfigItem dmCmdConfigItem) 
        {
            this.dmCmdConfigItem = dmCmdConfigItem;
        }

        /// <summary>
        /// Gets the name of the config item
        /// </summary>
        public string Name { get { return dmCmdConfigItem?.Name; } }

        /// <summary>
        /// Determines if it has drop down box
        /// </summary>
        public bool HasEnums { get { return ValueEnums != null && ValueEnums.Count > 0; } }

        /// <summary>
        /// Gets the enum value and string map  list (key = int value, Value = display string)
        /// </summary>
        public Dictionary<int, string> ValueEnums { get { return dmCmdConfigItem?.ValueEnums; } }

        /// <summary>
        /// Gets or sets the value of the config item
        /// </summary>
        public string DisplayValue
        {
            get {
                // Each read copies the model value into displayValue, and the setter compares new
                // input against that copy.
                displayValue = dmCmdConfigItem != null ? dmCmdConfigItem.Value : null;
                return displayValue;
            }
            set {
                // When a check callback exists, the value is stored only if the callback returns a
                // valid result. Otherwise a message box shows its ErrMessage, or the input
                // followed by "is invalid" when it returns null, and the model keeps its old
                // value.
                if (dmCmdConfigItem != null && displayValue != value)
                {
                    if(dmCmdConfigItem.CheckValueCallback != null)
                    {
                        VerifyResult ret = dmCmdConfigItem.CheckValueCallback(value);
                        if(ret != null && ret.IsValid)
                        {
                            dmCmdConfigItem.Value = value;
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, ret != null ? ret.ErrMessage : value + " is invalid");
                        }
                    }
                    else
                    {
                        dmCmdConfigItem.Value = value;
                    }
                }
                // Raised even when the edit was rejected or unchanged, so bindings read the getter
                // again and show the value the model actually holds.
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// Get the unit of the config item
        /// </summary>
        public string Unit { get { return dmCmdConfigItem?.Unit; } }

        private ICommand setEnterKeyCommand;
        /// <summary>
        /// Gets the command for the enter key
        /// </summary>
        public ICommand SetEnterKeyCommand
        {
            get
            {
                if (setEnterKeyCommand == null)
                {
                    setEnterKeyCommand = new RelayCommand(p =>
                    {
                    });
                }
                return setEnterKeyCommand;
            }
        }
    }
}
