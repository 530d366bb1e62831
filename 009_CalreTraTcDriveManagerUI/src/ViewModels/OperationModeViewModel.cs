/*
 * Shows one drive channel's operation-mode parameters and lets the user edit, reset and download
 * them. The parameters are one primary parameter view model plus a list of further ones, all built
 * from TcLogic's offline parameter list. RefreshView and drive-status changes call
 * UpdateOperationMode, which rebuilds the parameter view models, reads their actual values, finds
 * the active mode and its control flags, and reloads the predefined PDO assignment names. A single
 * handler on every parameter view model writes changed set values through TcLogic and runs
 * download requests, then refreshes the parent view or this one. Init must run before the rest,
 * because it sets DrvChannel, IsNcAvailable and the process-data mode choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// OperationModeViewModel
    /// </summary>
    public class OperationModeViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Set only in Init, and only when the tree node is a DMInverterChannelType; otherwise it
        /// stays null and is passed to TcLogic as null.
        /// </summary>
        private DMInverterChannelType DrvChannel;
        private bool isNcAvailable = false;

        /// <summary>
        /// Backing fields for the two string lists start null and are created on first read by
        /// their properties.
        /// </summary>
        private ObservableCollection<string> modifyProcessDataModes = null;
        private string selModifyProcessDataMode = null;

        private ObservableCollection<string> predifinedPDOAssignmentNames = null;
        private string selPredifinedPDOAssignmentName = null;

        /// <summary>
        /// Cached so the binding gets the same command instance on every read.
        /// </summary>
        private ICommand setSelectdPredifinedPDOAssignmentNameCommand = null;

        public OperationModeViewModel()
            : this(null)
        { }

        /// <summary>
        /// Starts with mode id 0, an empty primary view model and an empty list, so bindings have
        /// objects to bind to before the first refresh fills them.
        /// </summary>
        public OperationModeViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Operation_mode;
            CurrentOperationModeId = 0;
            PrimaryOperationMode = new ParaViewModelEx();
            OtherOperationModes = new ObservableCollection<ParaViewModelEx>();
            IsActive = true;
        }

        /// <summary>
        /// PrimaryOperationMode
        /// </summary>
        public ParaViewModelEx PrimaryOperationMode { get; private set; }
        /// <summary>
        /// OtherOperationModes
        /// </summary>
        public ObservableCollection<ParaViewModelEx> OtherOperationModes { get; private set; }
        /// <summary>
        /// CurrentOperationModeId
        /// </summary>
        public int CurrentOperationModeId { get; set; }
        /// <summary>
        /// IsDrivePCtrlActive
        /// </summary>
        public bool IsDrivePCtrlActive { get; set; }
        /// <summary>
        /// IsDriveVCtrlActive
        /// </summary>
        public bool IsDriveVCtrlActive { get; set; }

        /// <summary>
        /// Set in UpdateOperationMode; when true, IsDrivePCtrlActive and IsDriveVCtrlActive are
        /// forced true as well.
        /// </summary>
        public bool IsDrivePCtrlWithFb2Active { get; set; }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (idrvTree is DMInverterChannelType)
            {
                DrvChannel = idrvTree as DMInverterChannelType;
                // NC counts as available only when the link has an NC item path with a non-empty
                // value and an NC axis type; OnDMDriveStatusChanged repeats the same test when
                // this channel's link changes.
                IsNcAvailable = (DrvChannel.TcLink.NcItemPathName != null && !string.IsNullOrEmpty(DrvChannel.TcLink.NcItemPathName.Value) && DrvChannel.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.NC);
                // The No/Yes process-data mode choices are added only when the product revision
                // does not match the DriveLogic.ELJP70xx pattern; on a match the list stays empty
                // and HasModifyProcessDataModes is false.
                if (!Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP70xx))
                {
                    ModifyProcessDataModes.Add(ModifyProcessDataModedOnOperationmodeChanged.No.ToString());
                    ModifyProcessDataModes.Add(ModifyProcessDataModedOnOperationmodeChanged.Yes.ToString());
                }
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Returns false when refresh can be skipped or there is no drive logic, so callers
                // can tell that nothing was reloaded.
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false; ;

                // AutoUpload requests, or a missing tree or TcLogic, skip the rebuild but still
                // return true.
                if (eRequestMode != TcDMRefreshMode.AutoUpload && DrvTree != null && TcLogic != null)
                {
                    var dlist = TcLogic.GetOfflineParameterlist();
                    await UpdateOperationMode(dlist);
                }

                return true;
            }
            catch
            { }

            // Reached only when an exception was swallowed while loading, so a failed refresh
            // reports false.
            return false;
        }

        public async override Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (DrvChannel != null && tcDMDriveStatus != null)
            {
                // Going online or entering run mode reloads everything; any other status property
                // is ignored unless it is this channel's NC link.
                if (statusProp == "IsDriveOnline" || statusProp == "IsTcInRunMode")
                {
                    await RefreshView(TcDMRefreshMode.Normal);
                }
                else if (statusProp == "LinkedTcNcItemPathChnA" && DrvChannel.ChnId == 0
                    || statusProp == "LinkedTcNcItemPathChnB" && DrvChannel.ChnId == 1)
                {
                    // Channel 0 reacts only to the channel A link and channel 1 only to channel B;
                    // this branch re-evaluates NC availability without reloading parameters.
                    IsNcAvailable = (DrvChannel.TcLink.NcItemPathName != null && !string.IsNullOrEmpty(DrvChannel.TcLink.NcItemPathName.Value) && DrvChannel.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.NC);
                }
            }
        }

        public bool IsNcAvailable
        {
            get { return isNcAvailable; }
            set
            {
                SetProperty(ref isNcAvailable, value);
            }
        }

        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                // Downloads each entry of OtherOperationModes with the protection level checked;
                // the primary view model is not part of this loop. A failing parameter records its
                // error in its own Info and does not stop the loop.
                foreach (var paraInfo in OtherOperationModes)
                {
                    await downloadSelectedParaVM(paraInfo, true);
                }

                // Only a TuneDriveViewModel parent is refreshed after the download; other parents
                // are left alone.
                if (ParentVM is TuneDriveViewModel)
                {
                    await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                }
                return true;
            }
            catch
            { }
            return false;
        }

        internal async Task UpdateOperationMode(List<ParaData> _parameters)
        {
            if (TcLogic == null)
                return;

            if (PrimaryOperationMode != null)
            {
                // Detaching first keeps the += below from adding a second subscription to the same
                // primary view model on every refresh.
                PrimaryOperationMode.PropertyChanged -= paravm_PropertyChanged;
            }

            if (_parameters != null)
            {
                int? channelId = null;
                if (DrvChannel != null)
                    channelId = DrvChannel.ChnId;

                // Each tuple holds the parameter data and whether that parameter really exists on
                // the drive; tuple 0 feeds the primary view model and the rest feed
                // OtherOperationModes.
                List<Tuple<ParaData, bool>> opearationModeParaDataTuplelist = TcLogic.GetOperationModeParameters(DrvChannel, _parameters);

                if ((opearationModeParaDataTuplelist != null) && opearationModeParaDataTuplelist.Count > 0)
                {
                    // On the first refresh the primary gets its data before actual values are
                    // read; it is bound again after the read either way.
                    if (PrimaryOperationMode.ParaData == null)
                        PrimaryOperationMode.SetParaData(opearationModeParaDataTuplelist[0].Item1, channelId, null, isParaReallyExisted: opearationModeParaDataTuplelist[0].Item2);

                    // Only parameters flagged as existing are sent for an actual-value update;
                    // flags true, false, true give a list of two.
                    List<ParaData> paralist = new List<ParaData>();
                    foreach (var paratuple in opearationModeParaDataTuplelist)
                    {
                        if (paratuple.Item2)
                        {
                            paralist.Add(paratuple.Item1);
                        }
                    }
                    if (paralist != null && paralist.Count > 0)
                    {
                        await TcLogic.UpdateActValues(paralist, DrvChannel.ChnId);
                    }

                    PrimaryOperationMode.SetParaData(opearationModeParaDataTuplelist[0].Item1, channelId, null, isParaReallyExisted: opearationModeParaDataTuplelist[0].Item2);
                    // The whole view collapses when the primary view model ends up without
                    // parameter data.
                    Visibility = (PrimaryOperationMode != null && PrimaryOperationMode.ParaData != null)? Visibility.Visible: Visibility.Collapsed;

                    PrimaryOperationMode.PropertyChanged += paravm_PropertyChanged;

                    // With a single tuple, OtherOperationModes is cleared and stays empty.
                    if (opearationModeParaDataTuplelist.Count > 0)
                    {
                        if (OtherOperationModes == null)
                            OtherOperationModes = new ObservableCollection<ParaViewModelEx>();

                        // Old view models are detached before Clear so discarded entries can no
                        // longer trigger writes or downloads.
                        foreach (var paravm in OtherOperationModes)
                        {
                            paravm.PropertyChanged -= paravm_PropertyChanged;
                        }

                        OtherOperationModes.Clear();
                        // Starts at 1 because index 0 is the primary; 4 tuples give 3 entries in
                        // OtherOperationModes.
                        for (int i = 1; i < opearationModeParaDataTuplelist.Count; i++)
                        {
                            var para = opearationModeParaDataTuplelist[i];
                            var paravm = new ParaViewModelEx();
                            paravm.SetParaData(para.Item1, channelId, null, isParaReallyExisted: para.Item2);
                            paravm.PropertyChanged += paravm_PropertyChanged;
                            OtherOperationModes.Add(paravm);
                        }
                    }
                    // The active mode id indexes the tuple list, with 0 meaning the primary; an id
                    // equal to or above the tuple count leaves the three control flags at their
                    // previous values.
                    CurrentOperationModeId = await TcLogic.GetActiveOperationModeId(DrvChannel);
                    if (CurrentOperationModeId < opearationModeParaDataTuplelist.Count)
                    {
                        var ctrlMode = opearationModeParaDataTuplelist[CurrentOperationModeId].Item1;
                        IsDrivePCtrlActive = TcLogic.CheckIfDrivePCtrlActive(DrvChannel, ctrlMode);
                        IsDriveVCtrlActive = TcLogic.CheckIfDriveVCtrlActive(DrvChannel, ctrlMode);
                        IsDrivePCtrlWithFb2Active = TcLogic.CheckIfDrivePCtrlWithFb2Active(DrvChannel, ctrlMode);
                        if (IsDrivePCtrlWithFb2Active)
                        {
                            // Position control with feedback 2 counts as both position and
                            // velocity control being active.
                            IsDrivePCtrlActive = IsDriveVCtrlActive = true;
                        }
                    }
                }

                // Runs whenever a parameter list was passed in, even if no operation-mode tuples
                // were found.
                RefreshPredifinedPDOAssignments();
            }
        }

        internal async Task ResetOperationModes()
        {
            try
            {
                // Resets the primary and then every other mode through TcLogic; nothing runs
                // unless the primary has parameter data.
                bool hasDataBlockError = false;
                if (PrimaryOperationMode?.ParaData != null)
                {
                    var count = 0;
                    var countCmpErrBits = 0;
                    // The out flag is overwritten by each call, so it is counted right after each
                    // call; count tallies resets that returned true and countCmpErrBits tallies
                    // data-block errors.
                    if (TcLogic.ResetOperationModeParameter(DrvChannel, PrimaryOperationMode.ParaData, PrimaryOperationMode.ParaIsReallyExisted, out hasDataBlockError))
                    {
                        count++;
                    }
                    if (hasDataBlockError) countCmpErrBits++;
                    // These notifications make bindings re-read the set/actual difference and the
                    // info text after the reset.
                    PrimaryOperationMode.RaisePropertyChanged("IsActSetValueNotSame");
                    PrimaryOperationMode.RaisePropertyChanged("ParaInfo");
                    if (OtherOperationModes != null)
                    {
                        foreach (var paravm in OtherOperationModes)
                        {
                            if (TcLogic.ResetOperationModeParameter(DrvChannel, paravm.ParaData, paravm.ParaIsReallyExisted, out hasDataBlockError))
                            {
                                count++;
                            }
                            if (hasDataBlockError) countCmpErrBits++;
                            paravm.RaisePropertyChanged("IsActSetValueNotSame");
                            paravm.RaisePropertyChanged("ParaInfo");
                        }
                    }

                    // With one reset, or one data-block error, the user is told to activate the
                    // configuration, and the process-data parent (or this view) is refreshed.
                    if (count > 0|| countCmpErrBits>0)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine(Strings.The_modifications_has_not_yet_);
                        sb.AppendLine(Strings.Please_activate_the_TwinCAT_Sy);
                        MessageBox.Show(Application.Current.MainWindow, sb.ToString());

                        if (ParentVM is ProcessDataViewModel)
                        {
                            await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                        }
                        else
                        {
                            await RefreshView(TcDMRefreshMode.Normal);
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Shared handler for the primary view model and every entry of OtherOperationModes; only
        /// SetValue and RequestDownloadFired changes are acted on.
        /// </summary>
        private async void paravm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx && TcLogic != null)
            {
                ParaViewModelEx paravm = sender as ParaViewModelEx;
                if (e.PropertyName == "SetValue")
                {
                    // The write is not awaited because OnOperationModeParameterSetValueChanged is
                    // async void; its exceptions are swallowed inside it.
                    OnOperationModeParameterSetValueChanged(paravm);
                }
                else if (e.PropertyName == "RequestDownloadFired")
                {
                    // A user-triggered download skips the protection-level check, unlike Download,
                    // which checks it.
                    await downloadSelectedParaVM(paravm, false);
                    if (ParentVM is TuneDriveViewModel)
                    {
                        await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                    else
                    {
                        await RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Also called from the SelectedModifyProcessDataMode setter to rerun the primary
        /// parameter's write after the Yes mode is chosen.
        /// </summary>
        private async void OnOperationModeParameterSetValueChanged(ParaViewModelEx paravm)
        {
            try
            {
                bool dataBlockErr;
                // A true return or a data-block error both show the activation message and trigger
                // a refresh; with neither, only the parameter's own notifications are raised.
                var ret = TcLogic.SetOperationModeParameter(DrvChannel, paravm.ParaData, paravm.ParaIsReallyExisted, out dataBlockErr);
                paravm.RaisePropertyChanged("IsActSetValueNotSame");
                paravm.RaisePropertyChanged("ParaInfo");
                if (ret || dataBlockErr)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(Strings.The_modifications_has_not_yet_);
                    sb.AppendLine(Strings.Please_activate_the_TwinCAT_Sy);
                    MessageBox.Show(Application.Current.MainWindow, sb.ToString());

                    // A ProcessDataViewModel parent is refreshed in place of this view so the
                    // surrounding process-data display is rebuilt too.
                    if (ParentVM is ProcessDataViewModel)
                    {
                        await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                    else
                    {
                        await RefreshView(TcDMRefreshMode.Normal);
                    }
                }

            } catch { }
        }

        private async Task<bool> downloadSelectedParaVM(ParaViewModelEx paravm, bool checkProtectionLevel)
        {
            bool ret = false;
            try
            {
                if (TcLogic != null && paravm != null)
                {
                    // Parameters that do not really exist on the drive are skipped and the method
                    // returns false.
                    if (paravm.ParaIsReallyExisted)
                    {
                        int? nChn = null;
                        if (DrvChannel != null)
                        {
                            nChn = DrvChannel.ChnId;
                        }

                        // The last argument passed to DownloadParameter and UploadParameter is
                        // false in every call here.
                        var valRet = await TcLogic.DownloadParameter(paravm.ParaData, nChn, checkProtectionLevel, false);
                        ret = valRet.IsValid;
                        // On success Info is cleared; on failure it reads like "Download <index>
                        // (<name>): <error>".
                        paravm.Info = ret ? string.Empty : $"{Strings.Download} {paravm.Index} ({paravm.Name}): {valRet.ErrMessage}";

                        // The parameter is read back after the download whether or not it
                        // succeeded, so the actual value shown matches the drive.
                        await TcLogic.UploadParameter(paravm.ParaData, nChn, false);
                        refreshActValue(paravm);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return ret;
        }

        private void refreshActValue(ParaViewModel paravm)
        {
            if (paravm != null && paravm.ParaIsReallyExisted)
            {
                // Notifies bindings to re-read the uploaded actual value, the online unit and the
                // derived difference and info properties.
                paravm.RaisePropertyChanged("ActValue");
                paravm.RaisePropertyChanged("UnitOnline");
                paravm.RaisePropertyChanged("IsActSetValueNotSame");
                paravm.RaisePropertyChanged("ParaInfo");
            }
        }

        #region -- ModifyProcessDataMode  --

        /// <summary>
        /// ModifyProcessDataModes
        /// </summary>
        public ObservableCollection<string> ModifyProcessDataModes
        {
            get
            {
                if (modifyProcessDataModes == null)
                {
                    modifyProcessDataModes = new ObservableCollection<string>();
                }
                return modifyProcessDataModes;
            }
        }

        /// <summary>
        /// 得到/设置 SelectedModifyProcessDataMode
        /// </summary>
        public string SelectedModifyProcessDataMode
        {
            get
            {
                // The getter always re-reads the channel, so the backing field mirrors DrvChannel;
                // with no channel it returns null.
                selModifyProcessDataMode = DrvChannel?.SelectedModifyOptPDOsMode.ToString();
                return selModifyProcessDataMode;
            }
            set
            {
                // Compared against the value cached by the last get, so setting the value already
                // shown does nothing.
                if (selModifyProcessDataMode != value)
                {
                    try
                    {
                        if (DrvChannel != null)
                        {
                            // A value that is not a member name makes Enum.Parse throw; the
                            // finally block still raises the notification before the exception
                            // leaves the setter.
                            var selModifyOptPDOsMode = (ModifyProcessDataModedOnOperationmodeChanged)Enum.Parse(typeof(ModifyProcessDataModedOnOperationmodeChanged), value);
                            if (selModifyOptPDOsMode == ModifyProcessDataModedOnOperationmodeChanged.Yes)
                            {
                                if (PrimaryOperationMode != null)
                                {
                                    // Choosing Yes needs confirmation and a primary view model; if
                                    // the user answers No, nothing changes and the notification
                                    // below makes the control fall back to the channel's current
                                    // mode.
                                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, Strings.This_mode_will_remove_unnecess, Name, MessageBoxButton.YesNo))
                                    {
                                        DrvChannel.SelectedModifyOptPDOsMode = selModifyOptPDOsMode;
                                        selModifyProcessDataMode = DrvChannel.SelectedModifyOptPDOsMode.ToString();
                                        OnOperationModeParameterSetValueChanged(this.PrimaryOperationMode);
                                    }
                                }
                            }
                            else
                            {
                                // Switching to any mode other than Yes is applied without asking.
                                DrvChannel.SelectedModifyOptPDOsMode = selModifyOptPDOsMode;
                                selModifyProcessDataMode = DrvChannel.SelectedModifyOptPDOsMode.ToString();
                            }
                        }
                    }
                    finally
                    {
                        // Raised on every path, including a refused or failed change, so the bound
                        // control re-reads the getter and shows the mode the channel actually has.
                        OnPropertyChanged(nameof(SelectedModifyProcessDataMode));
                    }
                }
            }
        }
        /// <summary>
        /// 得到 HasModifyProcessDataModes
        /// </summary>
        public bool HasModifyProcessDataModes => (ModifyProcessDataModes != null && ModifyProcessDataModes.Count > 0);

        #endregion

        #region -- PDO/PredifinedPDOAssignment  --

        /// <summary>
        /// 预定义PDOAssignment
        /// </summary>
        public bool HasPredifinedPDOAssignments => (PredifinedPDOAssignmentNames != null && PredifinedPDOAssignmentNames.Count>0);

        /// <summary>
        /// PredifinedPDOAssignmentNames
        /// </summary>
        public ObservableCollection<string> PredifinedPDOAssignmentNames
        {
            get
            {
                if (predifinedPDOAssignmentNames == null)
                {
                    predifinedPDOAssignmentNames = new ObservableCollection<string>();
                }

                return predifinedPDOAssignmentNames;
            }
        }

        /// <summary>
        /// 得到/设置 SelectdPredifinedPDOAssignmentName
        /// </summary>
        public string SelectdPredifinedPDOAssignmentName
        {
            get
            {
                return selPredifinedPDOAssignmentName;
            }
            set
            {
                if (selPredifinedPDOAssignmentName != value)
                {
                    // A null or empty name, or a missing TcLogic, is not applied and the old
                    // selection is kept; the notification still fires so the control reverts to
                    // it.
                    if (TcLogic != null && !string.IsNullOrEmpty(value))
                    {
                        // The assignment is applied to the drive tree before the name is stored,
                        // so an exception here leaves the previous selection in place.
                        TcLogic.SetPredefinedPDOassignmentPerName(this.DrvTree, value);
                        selPredifinedPDOAssignmentName = value;
                    }
                    OnPropertyChanged(nameof(SelectdPredifinedPDOAssignmentName));
                }
            }
        }

        /// <summary>
        /// SetSelectdPredifinedPDOAssignmentNameCommand
        /// </summary>
        public ICommand SetSelectdPredifinedPDOAssignmentNameCommand
        {
            get
            {
                if (setSelectdPredifinedPDOAssignmentNameCommand == null)
                {
                    // The command ignores its parameter; it only refreshes the parent view, since
                    // the selection has already been applied by the property setter.
                    setSelectdPredifinedPDOAssignmentNameCommand = new RelayCommand(async (p) => await SetSelectdPredifinedPDOAssignmentName());
                }
                return setSelectdPredifinedPDOAssignmentNameCommand;
            }
        }
        /// <summary>
        /// SetSelectdPredifinedPDOAssignmentName
        /// </summary>
        /// <returns></returns>
        private async Task SetSelectdPredifinedPDOAssignmentName()
        {
            try
            {
                // Does nothing when the parent is not a ProcessDataViewModel.
                if (ParentVM is ProcessDataViewModel)
                {
                    await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// RefreshPredifinedPDOAssignments
        /// </summary>
        private void RefreshPredifinedPDOAssignments()
        {
            // Cleared first so names do not pile up across refreshes; with no TcLogic, or no
            // names, the list stays empty.
            PredifinedPDOAssignmentNames.Clear();
            List<string> names = TcLogic?.GetPredifinedPDOAssignmentNames(DrvTree);
            if (names != null && names.Count > 0)
            {
                foreach (var name in names)
                {
                    PredifinedPDOAssignmentNames.Add(name);
                }
            }
            // HasPredifinedPDOAssignments is computed and raises no notification of its own, so it
            // is announced here after the list changes.
            RaisePropertyChanged(nameof(HasPredifinedPDOAssignments));
        }

        #endregion
    }
}
