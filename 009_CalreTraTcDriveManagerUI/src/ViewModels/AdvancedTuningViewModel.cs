/*
 * Runs the advanced tuning command of an inverter channel, shows its result, and lets the user
 * copy the calculated values into drive parameters. InitResetCommandAndRelated builds the command
 * model and the config, target and subtract parameter view models. RefreshView and Download then
 * read and write those view models through TcLogic. ExcuteCommand writes pending config values,
 * runs the drive command, fetches the Bode plot and input model, optionally calculates results,
 * and finally re-reads the command status that sets Start and Stop. IsProgressBarVisible drives a
 * DispatcherTimer for a time-based progress bar, and TakeOver and UndoTakeOver share the Backups
 * stack of earlier set values.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using static CalreTra.TcDriveManagerLib.TwinCATLogic;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// View model for one drive tree node; it is only made visible for DMInverterChannelType nodes
    /// whose drive offers the advanced tuning command.
    /// </summary>
    internal class AdvancedTuningViewModel : DMBaseViewModel
    {
        #region
        /// <summary>
        /// Offline parameter list from TcLogic, replaced by each InitResetCommandAndRelated and
        /// passed to every TcLogic query about the command, Bode plot, input model and password.
        /// </summary>
        private List<ParaData> _parameters = new List<ParaData>();
        /// <summary>
        /// Config parameter view models of the command; InitResetParaViewExList clears and refills
        /// this same list, so ConfigParaViewColl keeps returning the current contents.
        /// </summary>
        private List<ParaViewModelEx> configParaViewColl = new List<ParaViewModelEx>();
        private bool isStartEnabled = false;
        private bool isStopEnabled = false;
        private bool isConfigExpanded = false;
        /// <summary>
        /// True only after a run that produced a Bode plot and a valid input model; ExcuteCommand
        /// resets it at the start of every run, and EvluatedItemVM_PropertyChanged recalculates
        /// CanTakeOver only while it is true.
        /// </summary>
        private bool isExcutedCommandSucceeded = false;
        /// <summary>
        /// Null when TcLogic finds no advanced tuning command for this node; the view then
        /// collapses and Start, Stop and TakeOver do nothing.
        /// </summary>
        private DMCommandModel advancedTuningDMCommand = null;
        /// <summary>
        /// Converter handed to SetParaData whenever a parameter view model is refreshed.
        /// </summary>
        private IDMDrvUIConverter dmDrvUIConverter = null;
        private ObservableCollection<EvaluatedItemViewModel> evaluatedItemColl = new ObservableCollection<EvaluatedItemViewModel>();
        private bool canTakeOver = false;
        private bool shouldBackup = true;
        /// <summary>
        /// Each entry holds the earlier set values from one TakeOver call; the constructor argument
        /// is the stack's initial capacity.
        /// </summary>
        private Stack<List<TakeOverBackupItem>> Backups = new Stack<List<TakeOverBackupItem>>(TakeOverBackupMaxCount);
        private DMAdvancedTuningBodePlotModel bodePlotModel = null;
        private bool isBodePlotDataAvailable = false;
        private bool isBodePlotVisible = false;
        /// <summary>
        /// Nullable because it mirrors the dialog checkbox IsChecked value; only true makes
        /// TakeOver and Undo download each changed parameter.
        /// </summary>
        private bool? shouldDownLoad = false;
        private BodePlotViewModel bodePlotVM = new BodePlotViewModel();
        /// <summary>
        /// Last status from GetCommandStatus; ExcuteCommand does nothing while it is null, so
        /// RefreshCommandStatus must have run once before Start or Stop work.
        /// </summary>
        private DriveCommandStatus drvCmdStatus = null;
        private string curCommandStatusText = null;
        private SolidColorBrush commandStatusColor = Brushes.Gray;
        private bool hasBackups = false;
        private int currentProgress = 0;
        private bool isProgressBarVisible = false;
        /// <summary>
        /// Tick interval of the progress timer in milliseconds.
        /// </summary>
        double processInterval = 500;
        /// <summary>
        /// Expected command duration in milliseconds (160 s); the progress bar reaches 100 % at
        /// this time and then restarts.
        /// </summary>
        int nTimeOut_ms = 160000;
        DispatcherTimer processTimer = null;
        /// <summary>
        /// Time the progress count last started; set on start and again whenever the timeout is
        /// passed.
        /// </summary>
        DateTime startDataTime;
        #endregion
        /// <summary>
        /// Chains to the main constructor without a parent view model.
        /// </summary>
        public AdvancedTuningViewModel() : this(null) { }

        public AdvancedTuningViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Strings.Advanced_tuning;

            // Start and Stop share ExcuteCommand; the flag picks which action the drive runs.
            StartCommand = new RelayCommand(async (p) => { await ExcuteCommand(true); });
            StopCommand = new RelayCommand(async (p) => { await ExcuteCommand(false); });
            TakeOverCommand = new RelayCommand(async (p) => { await TakeOver(); });
            ExportBodePlotDataCommand = new RelayCommand((p) => { ExportBodePlotData(); });
            UndoCommand = new RelayCommand(async (p) => { await UndoTakeOver(); });
        }

        /// <summary>
        /// Being async void, callers cannot wait for this; the view is only shown when the command
        /// model exists and TcLogic confirms support for this tree node and parameter list, and
        /// only then is the fieldbus event hooked.
        /// </summary>
        public override async void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (this.DrvLogic != null && this.DrvTree is DMInverterChannelType)
            {
                await InitResetCommandAndRelated();

                if (this.advancedTuningDMCommand != null && this.TcLogic.IsAdvancedTuningSupported(this.DrvTree, _parameters))
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }

                this.DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The event may come from any drive, so the work runs only when the sender is this view's
        /// drive reference, tree node or drive data; it rebuilds the command model and lists before
        /// a normal refresh.
        /// </summary>
        private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                if (sender == this.DrvRef || sender == this.DrvTree || sender == this.DrvData)
                {
                    await InitResetCommandAndRelated();
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            });
        }

        /// <summary>
        /// Only a change of IsDriveOnline triggers a refresh, in Upload mode so the values are read
        /// again from the drive.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                if (statusProp == nameof(tcDMDriveStatus.IsDriveOnline))
                {
                    await RefreshView(TcDMRefreshMode.Upload);
                }
            }
        }

        /// <summary>
        /// Returns false when the refresh is to be ignored, DrvLogic is null, or any step throws;
        /// otherwise it refreshes config parameters, then target and subtract parameters, and
        /// finally the command status that sets Start and Stop.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            bool bRtn = false;
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                {
                    return false;
                }

                // Here visibility depends only on the command model, not on the support check done
                // in Init.
                if (this.advancedTuningDMCommand != null)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }

                // Clears the result text of an earlier run so it does not stay on screen after a
                // refresh.
                CurrentCommandStatusText = null;
                CommandStatusColor = Brushes.Gray;

                await RefreshParaVMList(configParaViewColl, eRequestMode);
                await RefreshEvaluateditemCol(eRequestMode);

                await RefreshCommandStatus();

                bRtn = true;
            }
            catch (Exception ex)
            { }

            return bRtn;
        }

        /// <summary>
        /// Writes only while Start is enabled, that is while the last read status was idle, and
        /// only parameters whose set and actual values differ: config parameters first, then the
        /// target parameters.
        /// </summary>
        public override async Task<bool> Download()
        {
            bool bRtn = false;
            try
            {
                if (CanIgnoreRefreshView() || this.DrvLogic == null)
                    return false;
                if (IsStartEnabled)
                {
                    await DownloadParaVMList(configParaViewColl);
                    await DownloadTargetParaVMList();
                }

                bRtn = true;
            }
            catch (Exception ex)
            { }

            return bRtn;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Stops and unhooks the progress timer after the base dispose.
            ResetProcessTimer();
        }

        /// <summary>
        /// Returns false only when the parameter list is loaded but empty or null; if ParaManager
        /// is missing or not ready, it returns true and every field keeps its earlier value.
        /// </summary>
        async Task<bool> InitResetCommandAndRelated()
        {
            bool canContinue = true;
            if (this.TcLogic != null)
            {
                int? nChn = null;
                if (this.DrvTree is DMInverterChannelType)
                {
                    // The channel number is passed to every view model built below; it stays null
                    // for other tree nodes.
                    nChn = (this.DrvTree as DMInverterChannelType).ChnId;
                }
                this.IsStopCommandPossible = this.TcLogic.IsStopCommandPossible();

                if (this.TcLogic.ParaManager != null && this.TcLogic.ParaManager.IsReady)
                {
                    _parameters = this.TcLogic.GetOfflineParameterlist();
                    canContinue = _parameters?.Count > 0;
                    // When this returns null, the converter, config list and evaluated items are
                    // not rebuilt and keep their earlier contents.
                    advancedTuningDMCommand = this.TcLogic.GetAdvancedTuningCommandModel(this.DrvTree, _parameters);

                    if (advancedTuningDMCommand != null)
                    {
                        dmDrvUIConverter = await this.TcLogic.GetDrvUIConverter(this.DrvTree, _parameters, false);
                        this.InitResetParaViewExList(ref this.configParaViewColl, advancedTuningDMCommand.ConfigParaList, nChn, false);
                        
                        InitEvaluatedItemCol(nChn);
                    }
                }
            }

            return canContinue;
        }

        #region Evaluated Item 
        /// <summary>
        /// Handlers are removed from the old items before the collection is cleared, so dropped
        /// view models stop calling back. One item is built per entry of Results; key notes count
        /// only items with a target, so for results A (no target), B and C, B gets "1", C gets "2"
        /// and A none.
        /// </summary>
        private void InitEvaluatedItemCol(int? nChn)
        {
            if (this.advancedTuningDMCommand != null && this.advancedTuningDMCommand.DMCommandTargetItemList != null)
            {
                foreach (EvaluatedItemViewModel model in evaluatedItemColl)
                {
                    if (model.TagetParaViewModel != null)
                    {
                        model.TagetParaViewModel.PropertyChanged -= paraVMEx_PropertyChanged;
                    }

                    model.PropertyChanged -= EvluatedItemVM_PropertyChanged;
                }
                evaluatedItemColl.Clear();

                int iIndex = 1;
                for (int i = 0; i < this.advancedTuningDMCommand.Results.Count; i++)
                {
                    EvaluatedItemViewModel newModel = new EvaluatedItemViewModel();
                    newModel.PropertyChanged += EvluatedItemVM_PropertyChanged;
                    var resultItem = this.advancedTuningDMCommand.Results[i];
                    newModel.ResultItemVM = new DMCommandResultItemViewModel(resultItem);

                    // Takes the first target entry whose ResultItem equals this result by ==;
                    // results without one keep an item with no target parameter.
                    var targetItem = this.advancedTuningDMCommand.DMCommandTargetItemList.FirstOrDefault(p => p.ResultItem == resultItem);
                    if (targetItem != null && targetItem.TargetParaData != null)
                    {

                        ParaViewModelEx targetParaVM = new ParaViewModelEx(targetItem.TargetParaData, nChn, false);
                        targetParaVM.PropertyChanged += new PropertyChangedEventHandler(paraVMEx_PropertyChanged);
                        newModel.TagetParaViewModel = targetParaVM;
                        newModel.TargetKeyNote = iIndex.ToString();
                        if (targetItem.SubtractParaData != null)
                        {
                            // Subtract parameters are created with showOnlyOnlineValue true,
                            // unlike the target parameter.
                            ParaViewModelEx subtractParaVM = new ParaViewModelEx(targetItem.SubtractParaData, nChn, true);
                            subtractParaVM.PropertyChanged += new PropertyChangedEventHandler(paraVMEx_PropertyChanged);
                            newModel.SubstractParaViewModel = subtractParaVM;
                        }
                        // The take-over checkbox starts from the command's default for this
                        // target.
                        newModel.ShouldTakeOver = targetItem.ShouldTakeOverAsDefault;
                        newModel.TakeOverInfo = targetItem.TakeOverInfo;
                        iIndex++;
                    }
                    evaluatedItemColl.Add(newModel);
                }
            }
        }

        /// <summary>
        /// When a take-over checkbox changes after a successful run, CanTakeOver becomes true if at
        /// least one item that has a target is still selected.
        /// </summary>
        private void EvluatedItemVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is EvaluatedItemViewModel)
            {
                EvaluatedItemViewModel evlVM = (EvaluatedItemViewModel)sender;
                if (e.PropertyName == nameof(EvaluatedItemViewModel.ShouldTakeOver) && this.isExcutedCommandSucceeded)
                {
                    CanTakeOver = this.isExcutedCommandSucceeded && this.EvaluatedItemColl != null && this.EvaluatedItemColl.FirstOrDefault(p => p.HasTargetPara && p.ShouldTakeOver) != null;
                }
            }
        }
        #endregion

        #region Config ParaVM Related
        /// <summary>
        /// Unhooks and clears the given list, then adds one hooked view model per ParaData; a null
        /// paralist leaves the list empty, and ref lets the method create the list if it was null.
        /// </summary>
        private void InitResetParaViewExList(ref List<ParaViewModelEx> paraVMExlist, List<ParaData> paralist, int? nChn, bool showOnlyOnlineValue)
        {
            if (paraVMExlist == null)
            {
                paraVMExlist = new List<ParaViewModelEx>();
            }
            foreach (ParaViewModelEx p in paraVMExlist)
            {
                p.PropertyChanged -= paraVMEx_PropertyChanged;
            }
            paraVMExlist.Clear();

            if (paralist != null)
            {
                foreach (ParaData p in paralist)
                {
                    ParaViewModelEx pEx = new ParaViewModelEx(p, nChn, showOnlyOnlineValue);
                    paraVMExlist.Add(pEx);
                    pEx.PropertyChanged += paraVMEx_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Async void event handler. A SetValue edit adds the parameter to the startup list,
        /// refreshes the CRC when allowed and raises the derived properties so the mismatch mark
        /// and info text update; a download request writes only this parameter.
        /// </summary>
        private async void paraVMEx_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx && this.TcLogic != null)
            {
                ParaViewModelEx paraVMEx = sender as ParaViewModelEx;
                if (e.PropertyName == nameof(ParaViewModelEx.SetValue))
                {
                    // CanRefreshCRC is queried before the startup list changes, and its answer
                    // decides the RefreshCRC call afterwards.
                    bool bRefreshCrc = TcLogic.CanRefreshCRC();
                    // The sender is cast to its ParaViewModel base to reach ParaData for the
                    // startup list.
                    DrvLogic.AddToStartuplist(paraVMEx.ChannelId, this.TcLogic, ((ParaViewModel)sender).ParaData);

                    if (bRefreshCrc)
                    {
                        TcLogic.RefreshCRC();
                    }
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.IsActSetValueNotSame));
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.ParaInfo));
                }
                else if (e.PropertyName == nameof(ParaViewModelEx.RequestDownloadFired))
                {
                    await downloadSelectedParaVM(paraVMEx);
                }
            }
        }

        /// <summary>
        /// Uploads one parameter at a time in list order, each awaited before the next.
        /// </summary>
        private async Task RefreshParaVMList(List<ParaViewModelEx> paraVMExlist, TcDMRefreshMode eRequestMode)
        {
            if (this.TcLogic != null && paraVMExlist != null)
            {
                foreach (ParaViewModelEx p in paraVMExlist)
                {
                    await RefreshParaVM(p, eRequestMode);
                }
            }
        }

        /// <summary>
        /// Always reads the parameter from the drive first; in AutoUpload mode a view model with
        /// keyboard focus is not updated, so a value being typed is not overwritten, while other
        /// modes always update it.
        /// </summary>
        private async Task RefreshParaVM(ParaViewModelEx paraVMEx, TcDMRefreshMode eRequestMode)
        {
            await TcLogic.UploadParameter(paraVMEx.ParaData, paraVMEx.ChannelId);
            if (eRequestMode == TcDMRefreshMode.AutoUpload)
            {
                if (!paraVMEx.IsKeyboardFocused)
                {
                    paraVMEx.SetParaData(paraVMEx.ParaData, paraVMEx.ChannelId, this.dmDrvUIConverter, true);
                }
            }
            else
            {
                paraVMEx.SetParaData(paraVMEx.ParaData, paraVMEx.ChannelId, this.dmDrvUIConverter, true);
            }
        }

        /// <summary>
        /// Refreshes the target, then the subtract parameter of each item; an exception ends the
        /// loop and is not passed on.
        /// </summary>
        private async Task RefreshEvaluateditemCol(TcDMRefreshMode eRequestMode)
        {
            try
            {
                if (this.TcLogic != null && evaluatedItemColl != null)
                {
                    foreach (EvaluatedItemViewModel vm in evaluatedItemColl)
                    {
                        if (vm.TagetParaViewModel != null)
                        {
                            await RefreshParaVM(vm.TagetParaViewModel, eRequestMode);
                        }
                        if (vm.SubstractParaViewModel != null)
                        {
                            await RefreshParaVM(vm.SubstractParaViewModel, eRequestMode);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes one parameter, sets Info to empty on success or to a message with index, name and
        /// error text, then reads the value back and raises the dependent properties so the shown
        /// actual value matches the drive.
        /// </summary>
        private async Task<bool> downloadSelectedParaVM(ParaViewModelEx paraVMEx)
        {
            bool bRtn = false;
            try
            {
                if (paraVMEx != null && this.TcLogic != null)
                {
                    VerifyResult verifyResult = await TcLogic.DownloadParameter(paraVMEx.ParaData, paraVMEx.ChannelId);
                    bRtn = verifyResult.IsValid;
                    paraVMEx.Info = bRtn ? string.Empty : string.Format(Strings.Download  + "{0} ({1}): {2}", paraVMEx.Index, paraVMEx.Name, verifyResult.ErrMessage);

                    await TcLogic.UploadParameter(paraVMEx.ParaData, paraVMEx.ChannelId); // in case if it could not be written on PLC, read it back
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.ActValue));
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.UnitOnline));
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.IsActSetValueNotSame));
                    paraVMEx.RaisePropertyChanged(nameof(ParaViewModelEx.ParaInfo));
                }
            }
            catch (Exception ex)
            { }

            return true;
        }

        /// <summary>
        /// Only parameters whose set value differs from the actual value are written, one after the
        /// other.
        /// </summary>
        private async Task DownloadParaVMList(List<ParaViewModelEx> paraVMExlist)
        {
            foreach (ParaViewModelEx p in paraVMExlist)
            {
                if (p.IsActSetValueNotSame)
                {
                    await downloadSelectedParaVM(p);
                }
            }
        }

        /// <summary>
        /// Writes changed target parameters only; subtract parameters are never written here.
        /// </summary>
        private async Task DownloadTargetParaVMList()
        {
            if (this.EvaluatedItemColl != null)
            {
                foreach (EvaluatedItemViewModel vm in this.EvaluatedItemColl)
                {
                    if (vm.TagetParaViewModel != null && vm.TagetParaViewModel.IsActSetValueNotSame)
                    {
                        await downloadSelectedParaVM(vm.TagetParaViewModel);
                    }
                }
            }
        }
        #endregion

        #region Start & Stop
        public bool IsStartEnabled
        {
            get => this.isStartEnabled;
            set => SetProperty(ref this.isStartEnabled, value);
        }

        public bool IsStopEnabled
        {
            get => this.isStopEnabled;
            set => SetProperty(ref this.isStopEnabled, value);
        }

        /// <summary>
        /// Set in InitResetCommandAndRelated; as an auto property it raises no change notification.
        /// </summary>
        public bool IsStopCommandPossible { get; private set; } = false;

        public bool IsConfigExpanded
        {
            get => this.isConfigExpanded;
            set => SetProperty(ref this.isConfigExpanded, value);
        }

        public List<ParaViewModelEx> ConfigParaViewColl => this.configParaViewColl;

        /// <summary>
        /// False for both a null and an empty list.
        /// </summary>
        public bool HasConfigParaColl => this.ConfigParaViewColl != null && this.ConfigParaViewColl.Count > 0;
        #endregion

        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        /// <summary>
        /// Does nothing unless TcLogic, the command status and the command model exist, and the
        /// user can still cancel through the warning box, whose default is No, or the password
        /// check. Changed config values are written and read back first; Start and Stop are set
        /// from bStart before the drive call, and the finally block later replaces them with the
        /// status read from the drive.
        /// </summary>
        async Task ExcuteCommand(bool bStart)
        {
            try
            {
                int? channelNr = null;
                if (this.DrvTree is DMInverterChannelType)
                {
                    channelNr = (this.DrvTree as DMInverterChannelType).ChnId;
                }

                VerifyResult verifyExecution = null;
                // Clearing both here means an aborted or failed run never leaves take-over enabled
                // from the run before.
                this.isExcutedCommandSucceeded = false;
                CanTakeOver = false;

                if (this.TcLogic != null && this.drvCmdStatus != null && this.advancedTuningDMCommand != null)
                {
                    bool bShouldExcuted = true;
                    if (!string.IsNullOrEmpty(advancedTuningDMCommand.WarningBeforeExecution))
                    {
                        bShouldExcuted = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, advancedTuningDMCommand.WarningBeforeExecution, Name, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                    }

                    if (bShouldExcuted)
                    {
                        bShouldExcuted = await PasswordHelper.CheckAndGivePasswordIfRequierd(this.TcLogic, _parameters, advancedTuningDMCommand.CommandPara, channelNr, advancedTuningDMCommand.ActionName, Strings.This_command_is_currently_pass, Name);
                    }

                    if (bShouldExcuted)
                    {
                        // A single changed config parameter makes the whole config list be written
                        // in one call.
                        if (configParaViewColl.FirstOrDefault(p => p.IsActSetValueNotSame) != null)
                        {
                            await this.TcLogic.DownloadParameters(this.advancedTuningDMCommand.ConfigParaList);
                            await this.RefreshParaVMList(configParaViewColl, TcDMRefreshMode.Normal);
                        }
                        this.IsStartEnabled = !bStart;
                        this.IsStopEnabled = bStart;
                        CurrentCommandStatusText = Strings.The_command_is_executing_Pleas;
                        CommandStatusColor = Brushes.Gray;
                        // Setting this starts the progress timer through the property setter.
                        IsProgressBarVisible = true;
                        WriteReport("Start command '" + advancedTuningDMCommand.CommandPara.Name + "'...", ReportType.Information);
                        verifyExecution = await this.TcLogic.ExecuteDriveCommand(this.advancedTuningDMCommand, channelNr, bStart);
                        WriteReport("...End of command '" + advancedTuningDMCommand.CommandPara.Name + "'", ReportType.Information);
                    }
                }

                // Stays null when the preconditions failed or the user declined, so no status text
                // or result update happens.
                if (verifyExecution != null)
                {
                    StringBuilder sb = new StringBuilder();
                    if (verifyExecution.IsValid)
                    {
                        // A valid drive result, whether from Start or Stop, leads to reading the
                        // Bode plot.
                        try
                        {
                            bodePlotModel = await this.TcLogic.GetAdvancedTuningBodePlot(this.DrvTree, _parameters);
                        }
                        catch (TcDriveManagerLib.Exceptions.DMException dmE)
                        {
                            // A DMException while reading the plot turns the run into a failure,
                            // with the exception's Source used as the message.
                            verifyExecution.IsValid = false;
                            verifyExecution.ErrMessage = dmE.Source;
                        }


                        if (verifyExecution.IsValid)
                        {
                            if (bodePlotModel != null)
                            {
                                // Results are calculated unless the config list exists and the
                                // command mode contains "measurement" in any letter case; for
                                // example "Measurement only" gives false, while an empty mode
                                // keeps true, and with false only the plot is shown.
                                bool bIsCalculationActive = true;
                                if (this.advancedTuningDMCommand.ConfigParaList != null)
                                {
                                    string sCommandMode = this.TcLogic.GetAdvancedTuningCommandMode(this.DrvTree, this.advancedTuningDMCommand);
                                    if (!string.IsNullOrEmpty(sCommandMode))
                                    {
                                        bIsCalculationActive = !sCommandMode.ToLower().Contains("measurement");
                                    }
                                }
                                (VerifyResult verify, DMAdvancedTuningInputModel input) = await this.TcLogic.GetAdvancedTuningInputModel(this.DrvTree, _parameters, channelNr.Value);
                                // From here the input model's verify result decides success or
                                // failure of the whole run.
                                verifyExecution = verify;
                                if (verifyExecution != null && verifyExecution.IsValid && input != null)
                                {
                                    if (bIsCalculationActive)
                                    {
                                        WriteReport("...Start advanced tuning parameter calculation", ReportType.Information);
                                        // Writes the calculated values into the command's Results,
                                        // which the loop below shows in the result items.
                                        this.TcLogic.UpdateAdvancedTuningResult(this.DrvTree, _parameters, this.advancedTuningDMCommand, this.bodePlotModel, input, channelNr.Value);
                                        WriteReport("...End of advanced tuning parameter calculation", ReportType.Information);
                                    }

                                    this.RefreshPlot(this.bodePlotModel);
                                    this.IsBodePlotDataAvailable = true;
                                    sb.Append(string.Format(Strings.The_command_0_is_successfully_, this.advancedTuningDMCommand.ActionName));
                                    if (!string.IsNullOrEmpty(this.advancedTuningDMCommand.InfoForTarget))
                                    {
                                        sb.AppendLine();
                                        sb.Append(this.advancedTuningDMCommand.InfoForTarget);
                                    }
                                    this.CommandStatusColor = Brushes.Green;
                                    isExcutedCommandSucceeded = true;
                                    if (bIsCalculationActive)
                                    {
                                        // Take-over is only offered when results were calculated
                                        // and at least one selected item has a target.
                                        CanTakeOver = this.isExcutedCommandSucceeded && this.EvaluatedItemColl != null && this.EvaluatedItemColl.FirstOrDefault(p => p.HasTargetPara && p.ShouldTakeOver) != null;
                                    }
                                }
                            }
                            else
                            {
                                // A valid run that returns no Bode plot is reported as a failure
                                // with a fixed message.
                                verifyExecution.IsValid = false;
                                verifyExecution.ErrMessage = Strings.Received_data_from_drive_are_n;
                            }
                        }
                    }
                    if (!verifyExecution.IsValid)
                    {
                        // Dropping the plot on failure hides plot data and makes export a no-op.
                        this.bodePlotModel = null;
                        this.IsBodePlotDataAvailable = false;
                        this.CommandStatusColor = Brushes.Red;
                        sb.AppendLine(string.Format(Strings.Failed_to_execute_command_0, this.advancedTuningDMCommand.ActionName));
                        sb.Append(verifyExecution.ErrMessage);
                    }
                    this.CurrentCommandStatusText = sb.ToString();
                    // For each item with a target, the raw result is assigned to the target's
                    // SetValue, the value read back from SetValue is stored in the result item,
                    // and the user's earlier set value is put back.
                    foreach (EvaluatedItemViewModel vm in this.EvaluatedItemColl)
                    {
                        if (vm.HasTargetPara && this.advancedTuningDMCommand.Results != null)
                        {
                            string setValue = vm.TagetParaViewModel.SetValue;
                            // Takes the first result whose key equals the item's result key.
                            string resultValue = this.advancedTuningDMCommand.Results.First(p => p.Key.Equals(vm.ResultItemVM.Key)).Value;
                            vm.TagetParaViewModel.SetValue = resultValue;
                            vm.ResultItemVM.Value = vm.TagetParaViewModel.SetValue;
                            vm.TagetParaViewModel.SetValue = setValue;
                        }
                        vm.ResultItemVM.RaisePropertyChanged(nameof(DMCommandResultItemViewModel.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception shows a fixed failure text in red instead of the collected
                // message.
                this.CurrentCommandStatusText = Strings.Advanced_tuning_parameter_calc;
                this.CommandStatusColor = Brushes.Red;
            }
            finally
            {
                // Runs on every path: hiding the progress bar sets it to 100 and stops the timer,
                // then the command status and the evaluated parameters are read again from the
                // drive.
                IsProgressBarVisible = false;
                await RefreshCommandStatus();
                await RefreshEvaluateditemCol(TcDMRefreshMode.Upload);
            }
        }

        public ICommand ExportBodePlotDataCommand { get; private set; }

        /// <summary>
        /// Does nothing without plot data. The file name proposal is the drive name, plus the
        /// channel text for inverter channels, with every invalid file name character replaced by
        /// '_', so "Axis 1/2" gives "Axis 1_2 advanced tuning bodeplot". The chosen extension picks
        /// the exporter; an unknown extension or a false result from export shows the failure box,
        /// and exceptions go to WriteReport.
        /// </summary>
        void ExportBodePlotData()
        {
            try
            {
                if (this.bodePlotModel != null)
                {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.DefaultExt = "csv";
                    dlg.Filter = Strings.Text_file + " (*.csv)|*.csv|TwinCAT Scope Bode Project (*.tcbodeproj)|*.tcbodeproj";
                    dlg.RestoreDirectory = true;

                    string sDrivename = string.Format("{0} advanced tuning bodeplot", ((TcDMDriveBase)this.DrvData).Name);
                    if (this.DrvTree is DMInverterChannelType)
                    {
                        var iChannelId = (this.DrvTree as DMInverterChannelType).ChnId;
                        sDrivename += DriveLogic.GetInvChnText(iChannelId);
                    }

                    char[] invalidchars = Path.GetInvalidFileNameChars();
                    foreach (char cChar in invalidchars)
                    {
                        sDrivename = sDrivename.Replace(cChar, '_');
                    }

                    dlg.FileName = sDrivename;
                    if (dlg.ShowDialog() == true)
                    {
                        AdvancedTuningBodeExport exportService = null;
                        // ToLower makes the extension match case-insensitive, so ".CSV" also
                        // selects the CSV exporter.
                        switch (Path.GetExtension(dlg.FileName).ToLower())
                        {
                            case ".csv":
                                exportService = new AdvancedTuningBodeCSVExport(this.TcLogic, this.bodePlotModel);
                                break;
                            case ".tcbodeproj":
                                if (this.DrvTree is DMInverterChannelType)
                                {
                                    // Kp and Tn start at 0 and are filled through ref by
                                    // SuggestVCtrlKpTn for the channel's current block before the
                                    // project export is built; other tree nodes get no exporter.
                                    float kp = 0; float Tn = 0;
                                    this.TcLogic.SuggestVCtrlKpTn(this.DrvTree, (this.DrvTree as DMInverterChannelType).CurrentBlockId, ref kp, ref Tn);

                                    exportService = new AdvancedTuningBodeProjectExport(this.TcLogic, this.bodePlotModel, kp, Tn);
                                }
                                break;
                        }
                        if (exportService != null && exportService.export(dlg.FileName))
                        {
                            MessageBox.Show(Application.Current.MainWindow, Strings.Succeeded_to_export);
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, Strings.Failed_to_export_failed_becaus);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        public bool IsBodePlotDataAvailable
        {
            get => this.isBodePlotDataAvailable;
            set => SetProperty(ref this.isBodePlotDataAvailable, value);
        }

        public ICommand ShowBodePlotCommand
        {
            // A new RelayCommand is created on every read of this property.
            get => new RelayCommand(p => { ShowBodePlot(); });
        }

        /// <summary>
        /// Toggles the plot; hiding needs no input, while showing requires the dialog input to
        /// equal a fixed string, and any other input, including empty input, keeps the plot hidden.
        /// </summary>
        void ShowBodePlot()
        {
            if (isBodePlotVisible)
            {
                IsBodePlotVisible = false;
            }
            else
            {
                string sInput = PasswordHelper.ShowPasswordDialog(Strings.Show_bode_plot, Strings.The_bode_plot_view_is_password);
                if (!string.IsNullOrEmpty(sInput) && sInput.Equals("<BODE_PLOT_PASSWORD>"))
                {
                    IsBodePlotVisible = true;
                }
                else
                {
                    IsBodePlotVisible = false;
                }
            }
        }

        public bool IsBodePlotVisible
        {
            get => this.isBodePlotVisible;
            set => SetProperty(ref this.isBodePlotVisible, value);
        }

        public ObservableCollection<EvaluatedItemViewModel> EvaluatedItemColl => this.evaluatedItemColl;

        public bool HasEvaluatedItemColl => this.evaluatedItemColl != null && this.evaluatedItemColl.Count > 0;

        public bool CanTakeOver
        {
            get => this.canTakeOver;
            set => SetProperty(ref this.canTakeOver, value);
        }

        public bool HasBackups
        {
            get => this.hasBackups;
            set => SetProperty(ref this.hasBackups, value);
        }

        public bool ShouldBackup
        {
            get => this.shouldBackup;
            set => SetProperty(ref this.shouldBackup, value);
        }

        /// <summary>
        /// True when at least one evaluated item has a target parameter.
        /// </summary>
        public bool HasTargetParaColl => this.EvaluatedItemColl != null && this.EvaluatedItemColl.FirstOrDefault(p => p.HasTargetPara) != null;

        public ICommand TakeOverCommand { get; private set; }
        public ICommand UndoCommand { get; private set; }

        /// <summary>
        /// After the confirm dialog, and if backups are on, the current set values of all selected
        /// targets are pushed as one batch with a shared time, but only when the batch is not
        /// empty. Each selected target then gets its take-over value formatted in TcLogic's
        /// culture; empty values are skipped, and each target is downloaded only if the dialog's
        /// download box was checked. Exceptions are caught and dropped.
        /// </summary>
        async Task TakeOver()
        {
            try
            {
                if (advancedTuningDMCommand != null && this.EvaluatedItemColl != null)
                {
                    if (ShowTakeOverOrUndoDialog(Strings.Set_the_target_parameter_with_))
                    {
                        // save backup
                        if (shouldBackup)
                        {
                            DateTime backupTime = DateTime.Now;
                            List<TakeOverBackupItem> backups = new List<TakeOverBackupItem>();
                            foreach (EvaluatedItemViewModel vm in this.EvaluatedItemColl)
                            {
                                if (vm.TagetParaViewModel != null && vm.ShouldTakeOver)
                                {
                                    backups.Add(new TakeOverBackupItem() { BackupTime = backupTime, Key = vm.TagetParaViewModel.Index, BackupValue = vm.TagetParaViewModel.SetValue });
                                }
                            }
                            if (backups.Count > 0)
                            {
                                Backups.Push(backups);
                            }

                            // Updated only when backups are on; with backups off, HasBackups keeps
                            // its earlier value.
                            HasBackups = Backups.Count > 0;
                        }

                        // take track
                        foreach (EvaluatedItemViewModel vm in this.EvaluatedItemColl)
                        {
                            if (vm.TagetParaViewModel != null && vm.ShouldTakeOver)
                            {
                                ParaViewModelEx paraVMEx = vm.TagetParaViewModel;
                                string setValue = vm.GetTakeOverValue(this.TcLogic.CurrentCulture);
                                if (!string.IsNullOrEmpty(setValue))
                                {
                                    paraVMEx.SetValue = setValue;
                                    if (shouldDownLoad != null && shouldDownLoad.Value)
                                    {
                                        await downloadSelectedParaVM(paraVMEx);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Passed to the Backups constructor as its initial capacity.
        /// </summary>
        private const int TakeOverBackupMaxCount = 10;
        /// <summary>
        /// Key holds the target parameter's Index, which UndoTakeOver uses to find the parameter
        /// again.
        /// </summary>
        class TakeOverBackupItem
        {
            internal DateTime BackupTime { get; set; }
            internal string Key { get; set; }
            internal string BackupValue { get; set; }
        }

        /// <summary>
        /// Reuses the selection window with the combo box hidden and the download checkbox shown,
        /// preset from shouldDownLoad. Returns true only for a true DialogResult, but the checkbox
        /// state is saved back even on cancel, so it carries over to the next TakeOver or Undo.
        /// </summary>
        bool ShowTakeOverOrUndoDialog(string description)
        {
            DMSimpleSelectionWindow simpleWindow = new DMSimpleSelectionWindow();
            simpleWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            simpleWindow.Title = this.Name;
            simpleWindow.lblDescription.FontSize = 16;
            simpleWindow.cmbSeletions.Visibility = Visibility.Collapsed;
            simpleWindow.chkOption.Visibility = Visibility.Visible;
            simpleWindow.chkOptionText.Text = Strings.Download_as_well;
            simpleWindow.Owner = Application.Current.MainWindow;
            simpleWindow.lblDescription.Text = description;
            simpleWindow.chkOption.IsChecked = shouldDownLoad;

            simpleWindow.ShowDialog();
            bool bRtn = simpleWindow.DialogResult.HasValue && simpleWindow.DialogResult.Value;
            shouldDownLoad = simpleWindow.chkOption.IsChecked;
            return bRtn;
        }

        /// <summary>
        /// Needs at least one batch; after confirmation it pops the newest batch and writes each
        /// saved value back to the target with the same Index, skipping targets that are no longer
        /// present and empty saved values. A cancelled dialog leaves the stack unchanged.
        /// </summary>
        async Task UndoTakeOver()
        {
            if (Backups.Count > 0 && this.EvaluatedItemColl != null)
            {
                if (ShowTakeOverOrUndoDialog(Strings.Set_the_target_parameter_with__1))
                {
                    List<TakeOverBackupItem> backups = Backups.Pop();
                    if (backups != null && backups.Count > 0)
                    {
                        foreach (TakeOverBackupItem b in backups)
                        {
                            var targetVM = this.EvaluatedItemColl.FirstOrDefault(p => p.TagetParaViewModel != null && p.TagetParaViewModel.Index == b.Key);
                            ParaViewModelEx paraVMEx = targetVM != null ? targetVM.TagetParaViewModel : null;
                            if (paraVMEx != null && !string.IsNullOrEmpty(b.BackupValue))
                            {
                                paraVMEx.SetValue = b.BackupValue;
                                if (shouldDownLoad != null && shouldDownLoad.Value)
                                {
                                    await downloadSelectedParaVM(paraVMEx);
                                }
                            }
                        }
                    }
                }

                // Recomputed even after a cancel, so HasBackups always matches the stack count
                // here.
                HasBackups = Backups.Count > 0;
            }
        }

        #region BodePlot
        public BodePlotViewModel BodePlotVM => bodePlotVM;

        /// <summary>
        /// Errors from the plot view model are reported and not thrown, so ExcuteCommand goes on
        /// after a plot failure.
        /// </summary>
        private void RefreshPlot(DMAdvancedTuningBodePlotModel bodeBlotModel)
        {
            try
            {
                bodePlotVM?.RefreshPlot(bodeBlotModel);
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }
        #endregion

        #region Command Status
        /// <summary>
        /// Reads the command status for this channel; without a command model the status is null.
        /// Null or NotSupported disables Start and Stop, IsExecuting enables only Stop and Idle
        /// only Start, while any other state leaves both flags as they were, as does an exception.
        /// </summary>
        private async Task RefreshCommandStatus()
        {
            try
            {
                if (this.TcLogic != null)
                {
                    int? nChn = null;
                    if (this.DrvTree is DMInverterChannelType)
                    {
                        nChn = (this.DrvTree as DMInverterChannelType).ChnId;
                    }
                    if (this.advancedTuningDMCommand != null)
                    {
                        this.drvCmdStatus = await this.TcLogic.GetCommandStatus(this.advancedTuningDMCommand, nChn, true);
                    }
                    else
                    {
                        this.drvCmdStatus = null;
                    }
                }

                if (this.drvCmdStatus == null || this.drvCmdStatus.StatusEnum == DriveCommandStatusEnum.NotSupported)
                {
                    IsStartEnabled = false;
                    IsStopEnabled = false;
                }
                else if (this.drvCmdStatus != null)
                {
                    if (this.drvCmdStatus.StatusEnum == DriveCommandStatusEnum.IsExecuting)
                    {
                        IsStartEnabled = false;
                        IsStopEnabled = true;
                    }
                    else if (this.drvCmdStatus.StatusEnum == DriveCommandStatusEnum.Idle)
                    {
                        IsStartEnabled = true;
                        IsStopEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        public string CurrentCommandStatusText
        {
            get => this.curCommandStatusText;
            set => SetProperty(ref this.curCommandStatusText, value);
        }

        public SolidColorBrush CommandStatusColor
        {
            get => this.commandStatusColor;
            set => SetProperty(ref this.commandStatusColor, value);
        }
        #endregion

        #region Process
        public int CurrentProgress
        {
            get => currentProgress;
            set => SetProperty(ref currentProgress, value);
        }

        /// <summary>
        /// RefreshProcess runs only when SetProperty reports a change, so setting true twice does
        /// not restart the count.
        /// </summary>
        public bool IsProgressBarVisible
        {
            get => isProgressBarVisible;
            set
            {
                if (SetProperty(ref isProgressBarVisible, value))
                {
                    RefreshProcess(isProgressBarVisible);
                }
            }
        }

        /// <summary>
        /// Starting resets progress to 0, takes the start time, creates the timer on first use and
        /// starts it; stopping sets progress to 100 and stops the timer.
        /// </summary>
        void RefreshProcess(bool bStartCount)
        {
            if (bStartCount)
            {
                CurrentProgress = 0;
                startDataTime = DateTime.Now;
                if (processTimer == null)
                {
                    InitProcessTimer();
                }

                if (processTimer != null)
                {
                    processTimer.Start();
                }
            }
            else
            {
                CurrentProgress = 100;
                if (processTimer != null) processTimer.Stop();
            }
        }

        void InitProcessTimer()
        {
            processTimer = new DispatcherTimer();
            // Interval built from the 500 ms field, cast to whole milliseconds.
            processTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)processInterval);
            processTimer.Tick += new EventHandler(processTimer_Tick);
        }

        /// <summary>
        /// Unhooks and drops the timer; a later start creates a new one through InitProcessTimer.
        /// </summary>
        void ResetProcessTimer()
        {
            if (processTimer != null)
            {
                processTimer.Stop();
                processTimer.Tick -= new EventHandler(processTimer_Tick);
                processTimer = null;
            }
        }
        /// <summary>
        /// Progress is elapsed time as a share of the timeout, for example 40000 ms / 160000 ms *
        /// 100 = 25; once the timeout is passed, the start time resets and the bar begins again at
        /// 0.
        /// </summary>
        void processTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan diff = DateTime.Now.Subtract(startDataTime);
            if (diff.TotalMilliseconds > nTimeOut_ms)
            {
                startDataTime = DateTime.Now;
                CurrentProgress = 0;
            }
            else
            {
                CurrentProgress = (int)(diff.TotalMilliseconds / nTimeOut_ms * 100);
            }
        }
        #endregion
    }
}
