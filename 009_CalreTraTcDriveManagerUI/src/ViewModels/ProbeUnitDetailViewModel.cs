/*
 * View model for one probe unit on an inverter channel. Init builds parameter view models (two mux
 * sources, the probe logic, edge enables, probe values, enable/start and modes) into one
 * collector, and twelve force-input parameters into a second collector. RefreshView reloads both
 * collectors. It then derives flags from each parameter's set value, and colors a brush red when
 * the drive is online and the actual value gives a different result. Edits raised by either
 * collector re-run that derivation. Download pushes both collectors, while ConfirmConfig and Reset
 * rework digital IO functions, show an info dialog and refresh the parent. Init must run with a
 * channel node before any of this does work.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ProbeUnitDetailViewModel : ProbeUnitDetailBaseViewModel
    {

        #region Properties

        /// <summary>
        /// Assigned only by Init when the tree node is an inverter channel; while it is null,
        /// InitParaViewExColls and the channel part of RefreshView do nothing.
        /// </summary>
        private DMInverterChannelType DrvChannel;

        /// <summary>
        /// Mirrors the drive's online status; written both by RefreshView and by the online-status
        /// change handler.
        /// </summary>
        private bool isOnline;
        /// <summary>
        /// True when at least one force-input parameter is visible after a refresh.
        /// </summary>
        private bool isForceMuxInputAvailable;
        private ParaViewModelEx forceMux1Input;
        private ParaViewModelEx forceMux2Input;

        /// <summary>
        /// Each of these flags is the state computed from the parameter's set value; the matching
        /// brush shows whether the actual value would give the same answer.
        /// </summary>
        private bool isPosEdgeSetOn;
        private bool isNegEdgeSetOn;
        private bool isMux1UsedSet;
        private bool isMux1WithHighActiveUsedSet;
        private bool isMux1WithLowActiveUsedSet;
        private bool isMux2UsedSet;
        private bool isMux2WithHighActiveUsedSet;
        private bool isMux2WithLowActiveUsedSet;
        private bool isProbeUnitEnabledSetOn;

        /// <summary>
        /// Holds every probe-unit configuration parameter; its refresh and download cover all of
        /// them in one call.
        /// </summary>
        private DMParaViewModelExCollector config_ParaViewExColl = new DMParaViewModelExCollector();
        /// <summary>
        /// Holds the twelve force-input parameters created with indices 0 to 11.
        /// </summary>
        private DMParaViewModelExCollector forceMuxInput_ParaViewExColl = new DMParaViewModelExCollector();
        /// <summary>
        /// Keyed by the same index 0 to 11 and pointing at the same objects that were added to the
        /// force-input collector.
        /// </summary>
        private Dictionary<int, ParaViewModelEx> AllPossibleForceMuxInputs = new Dictionary<int, ParaViewModelEx>();

        /// <summary>
        /// Brushes start black and only turn red after a refresh finds the drive online with set
        /// and actual results that differ.
        /// </summary>
        private Brush isPosEdgeOnBrush = Brushes.Black;
        private Brush isNegEdgeOnBrush = Brushes.Black;
        private Brush isMux1UsedBrush = Brushes.Black;

        private Brush isMux1WithHighActiveUsedBrush = Brushes.Black;

        private Brush isMux2UsedBrush = Brushes.Black;

        private Brush isMux2WithHighActiveUsedBrush = Brushes.Black;

        /// <summary>
        /// Starts true, matching the fallback the refresh uses when the logic negation parameter is
        /// missing.
        /// </summary>
        private bool isProbeUnitLogicHighActiveSet = true;
        private Brush isProbeUnitLogicHighActiveBrush = Brushes.Black;

        /// <summary>
        /// Created on first read of ConfirmConfigCommand and then reused.
        /// </summary>
        private System.Windows.Input.ICommand confirmConfigCommand;

        private Brush isProbeUnitEnabledOnBrush = Brushes.Black;

        #endregion


        #region Contruct and Init
        /// <summary>
        /// Chains to the main constructor with no parent and ID 0.
        /// </summary>
        public ProbeUnitDetailViewModel() : this(null, 0)
        { }

        /// <summary>
        /// The ID is later appended to most parameter names, so it selects which probe unit's
        /// parameters this view model reads and writes.
        /// </summary>
        public ProbeUnitDetailViewModel(DMBaseViewModel parent, int id) : base(parent, id)
        {

        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // Base initialization runs first, since the parameter names below use ID and the
            // collectors are later initialized with this instance.
            base.Init(driveLogic, idrvTree);
            if (idrvTree is DMInverterChannelType)
            {
                DrvChannel = idrvTree as DMInverterChannelType;
                // Must come before the toggle is built, because StartProbeUnit is only assigned
                // inside InitParaViewExColls and would otherwise be null.
                InitParaViewExColls();

                StartProbeUnitVM = new DMToggleEditorViewModel(this, StartProbeUnit);
                StartProbeUnitVM.Init(driveLogic, idrvTree);
                StartProbeUnitVM.Text = @"Excute";
                // The toggle shows "Stop" for its true state and "Start" for its false state; the
                // numeric arguments are passed through as given.
                StartProbeUnitVM.SetTureStateText(3, @"Stop");
                StartProbeUnitVM.SetFalseStateText(0, @"Start");
            }
        }
        #endregion


        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // The base refresh always runs, but the probe-unit part below runs only once Init has
            // found a channel.
            await base.RefreshView(eRequestMode);

            if (DrvChannel != null)
            {

                // Read before the state derivation, which checks the same online status to decide
                // between red and black brushes.
                IsOnline = DrvData.Status.IsDriveOnline;

                await RefreshConfigAndOnlineStateView(eRequestMode);

                await StartProbeUnitVM.RefreshView(eRequestMode);

                await forceMuxInput_ParaViewExColl.RefreshView();
                // If the list is null, the null-conditional yields null and availability becomes
                // false; for example, when all twelve inputs are collapsed it is also false.
                this.IsForceMuxInputAvailable = forceMuxInput_ParaViewExColl.ParaVMExList?.FirstOrDefault(p => p.Visibility == Visibility.Visible) != null;
            }



            // Always returns true once the awaited refreshes complete without throwing.
            return true;
        }


        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            // Null-conditional because the toggle exists only after Init ran on a channel node.
            StartProbeUnitVM?.ChangeToCompatibleType(state);
        }

        #region Drive server online property

        public Boolean IsOnline
        {
            get { return isOnline; }
            set { SetProperty(ref isOnline, value); }
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Only the online flag matters here; any other status property change falls straight
            // through to the completed task.
            if (statusProp == nameof(TcDMDriveStatus.IsDriveOnline))
            {
                if (DrvData?.Status != null)
                {
                    // Takes the value from the event argument, and then does a full refresh so the
                    // brushes follow the new online state.
                    IsOnline = tcDMDriveStatus.IsDriveOnline;
                    await RefreshView();
                }
            }

            await DMUtil.CompletedTask;
        }

        #endregion

        #region User interactive methods

        /// <summary>
        /// Download changed Parameters to Drive
        /// </summary>
        /// <returns></returns>
        public async override Task<bool> Download()
        {
            // Both collectors are always downloaded, even when the first one reports an error, so
            // every message is gathered.
            try
            {
                // Error texts from both downloads are joined into one message box instead of two.
                var sb = new StringBuilder();

                var result = await config_ParaViewExColl.Download();
                if (!string.IsNullOrEmpty(result))
                    sb.Append(result);

                var result1 = await forceMuxInput_ParaViewExColl.Download();
                if (!string.IsNullOrEmpty(result1))
                    sb.Append(result1);

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Strings.Error);
                }

                // Reloads after the download so flags and brushes reflect what the drive now
                // holds.
                await RefreshView();
                return true;
            }
            catch
            { }
            // Reached only when an exception was thrown; nothing is shown and the caller gets
            // false.
            return false;

        }

        /// <summary>
        /// Refreshes the configuration collector and then recomputes each flag twice, once from set
        /// values and once from actual values. A brush turns red only when the drive is online and
        /// the two results differ. For example, with the positive edge set on but actually off, the
        /// brush is red when online and black when offline. The outer TcLogic check makes the inner
        /// ones always true, so the fallbacks there depend only on the parameter being present.
        /// </summary>
        private async Task RefreshConfigAndOnlineStateView(TcDMRefreshMode eRequestMode)
        {
            if (TcLogic != null)
            {
                await config_ParaViewExColl.RefreshView(eRequestMode);

                // A missing parameter yields false for both set and actual, so its brush stays
                // black.
                IsPosEdgeSetOn = TcLogic != null && PosEdgeProbeEnabled != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, PosEdgeProbeEnabled.ParaData, WhichValue.SetValue) : false;
                var isPosEdgeOnlie = TcLogic != null && PosEdgeProbeEnabled != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, PosEdgeProbeEnabled.ParaData, WhichValue.ActValue) : false;
                this.IsPosEdgeOnBrush = DrvData.Status.IsDriveOnline == true && IsPosEdgeSetOn != isPosEdgeOnlie ? Brushes.Red : Brushes.Black;

                IsNegEdgeSetOn = TcLogic != null && NegEdgeProbeEnabled != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, NegEdgeProbeEnabled.ParaData, WhichValue.SetValue) : false;
                var isNegEdgeOnlie = TcLogic != null && NegEdgeProbeEnabled != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, NegEdgeProbeEnabled.ParaData, WhichValue.ActValue) : false;
                this.IsNegEdgeOnBrush = DrvData.Status.IsDriveOnline == true && IsNegEdgeSetOn != isNegEdgeOnlie ? Brushes.Red : Brushes.Black;

                // The enable parameter is read through the same edge-check helper as the two edge
                // parameters.
                IsProbeUnitEnabledSetOn = TcLogic != null && EnableProbeUnit != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, EnableProbeUnit.ParaData, WhichValue.SetValue) : false;
                var isProbeUnitEnabledOnline = TcLogic != null && EnableProbeUnit != null ? TcLogic.CheckIfProbeUnitEdgeEnabled(DrvTree, EnableProbeUnit.ParaData, WhichValue.ActValue) : false;
                this.IsProbeUnitEnabledOnBrush = DrvData.Status.IsDriveOnline == true && IsProbeUnitEnabledSetOn != isProbeUnitEnabledOnline ? Brushes.Red : Brushes.Black;

                // Both muxes are read from the single ProbeUnitLogic parameter; the index 0 or 1
                // picks which mux the helper checks.
                IsMux1UsedSet = TcLogic != null && ProbeUnitLogic != null ? TcLogic.CheckIfProbeUnitMuxUsed(DrvTree, 0, ProbeUnitLogic.ParaData, WhichValue.SetValue) : false;
                var isMux1UsedOnlineSet = TcLogic != null && ProbeUnitLogic != null ? TcLogic.CheckIfProbeUnitMuxUsed(DrvTree, 0, ProbeUnitLogic.ParaData, WhichValue.ActValue) : false;
                this.IsMux1UsedBrush = DrvData.Status.IsDriveOnline == true && IsMux1UsedSet != isMux1UsedOnlineSet ? Brushes.Red : Brushes.Black;

                // Both the set and actual high-active results are gated by the set-value used
                // flag, so an unused mux gives false and false and a black brush.
                IsMux1WithHighActiveUsedSet = IsMux1UsedSet && Mux1SignalNeg != null ? TcLogic.CheckIfProbeUnitMuxHightActive(DrvTree, Mux1SignalNeg.ParaData, WhichValue.SetValue) : false;
                var isMux1WithHighActiveUsedOnlineSet = IsMux1UsedSet && Mux1SignalNeg != null ? TcLogic.CheckIfProbeUnitMuxHightActive(DrvTree, Mux1SignalNeg.ParaData, WhichValue.ActValue) : false;
                this.IsMux1WithHighActiveUsedBrush = DrvData.Status.IsDriveOnline == true && IsMux1WithHighActiveUsedSet != isMux1WithHighActiveUsedOnlineSet ? Brushes.Red : Brushes.Black;
                // Mux 1 ends in one of three states: unused (both false), high-active, or
                // low-active as the complement of high-active.
                IsMux1WithLowActiveUsedSet = IsMux1UsedSet == true ? (!IsMux1WithHighActiveUsedSet) : false;

                // Same derivation as mux 1 with index 1 and the second mux's negation parameter.
                IsMux2UsedSet = TcLogic != null && ProbeUnitLogic != null ? TcLogic.CheckIfProbeUnitMuxUsed(DrvTree, 1, ProbeUnitLogic.ParaData, WhichValue.SetValue) : false;
                var isMux2UsedOnlineSet = TcLogic != null && ProbeUnitLogic != null ? TcLogic.CheckIfProbeUnitMuxUsed(DrvTree, 1, ProbeUnitLogic.ParaData, WhichValue.ActValue) : false;
                this.IsMux2UsedBrush = DrvData.Status.IsDriveOnline == true && IsMux2UsedSet != isMux2UsedOnlineSet ? Brushes.Red : Brushes.Black;

                IsMux2WithHighActiveUsedSet = IsMux2UsedSet && Mux2SignalNeg != null ? TcLogic.CheckIfProbeUnitMuxHightActive(DrvTree, Mux2SignalNeg.ParaData, WhichValue.SetValue) : false;
                var isMux2WithHighActiveUsedOnlineSet = IsMux2UsedSet && Mux2SignalNeg != null ? TcLogic.CheckIfProbeUnitMuxHightActive(DrvTree, Mux2SignalNeg.ParaData, WhichValue.ActValue) : false;
                this.IsMux2WithHighActiveUsedBrush = DrvData.Status.IsDriveOnline == true && IsMux2WithHighActiveUsedSet != isMux2WithHighActiveUsedOnlineSet ? Brushes.Red : Brushes.Black;
                // As for mux 1, an unused mux 2 leaves both high- and low-active false.
                IsMux2WithLowActiveUsedSet = IsMux2UsedSet == true ? (!IsMux2WithHighActiveUsedSet) : false;

                // Falls back to true (high-active) when the negation parameter is missing,
                // matching the field's initial value.
                IsProbeUnitLogicHighActiveSet = TcLogic != null && ProbeUnitLogicNeg != null ? TcLogic.CheckIfProbeUnitLogicHighActive(DrvTree, ProbeUnitLogicNeg.ParaData, WhichValue.SetValue) : true;
                var isProbeUnitLogicHighActiveOnlineSet = TcLogic != null && ProbeUnitLogicNeg != null ? TcLogic.CheckIfProbeUnitLogicHighActive(DrvTree, ProbeUnitLogicNeg.ParaData, WhichValue.ActValue) : true;
                this.IsProbeUnitLogicHighActiveBrush = DrvData.Status.IsDriveOnline == true && IsProbeUnitLogicHighActiveSet != isProbeUnitLogicHighActiveOnlineSet ? Brushes.Red : Brushes.Black;
            }
        }

        #endregion


        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            // Only forwards to the base class.
            base.Dispose(disposing);
        }
        #endregion

        #region New Mux Design
        /// <summary>
        /// Exposes the force-input collector for binding.
        /// </summary>
        public DMParaViewModelExCollector ForceMuxInputParaViewExColl => this.forceMuxInput_ParaViewExColl;

        public Boolean IsForceMuxInputAvailable
        {
            get => isForceMuxInputAvailable;
            set => SetProperty(ref isForceMuxInputAvailable, value);
        }


        /// <summary>
        /// This and the other parameter properties below are assigned once in InitParaViewExColls
        /// and stay null until then.
        /// </summary>
        public ParaViewModelEx Mux1Signal { get; private set; }

        public ParaViewModelEx Mux1SignalOuputNegative { get; private set; }

        public ParaViewModelEx Mux1SignalNeg { get; private set; }

        public ParaViewModelEx Mux1Output { get; private set; }

        public ParaViewModelEx Mux2Signal { get; private set; }

        public ParaViewModelEx Mux2SignalOuputNegative { get; private set; }

        public ParaViewModelEx Mux2SignalNeg { get; private set; }

        public ParaViewModelEx Mux2Output { get; private set; }

        public ParaViewModelEx ProbeUnitLogic { get; private set; }

        public ParaViewModelEx ProbeUnitLogicNeg { get; private set; }

        public ParaViewModelEx ProbeLogicOutputAct { get; private set; }

        public ParaViewModelEx PosEdgeProbeEnabled { get; private set; }

        public ParaViewModelEx NegEdgeProbeEnabled { get; private set; }

        public ParaViewModelEx ProbeValueSource { get; private set; }

        public ParaViewModelEx PosEdgeProbeValue { get; private set; }

        public ParaViewModelEx NegEdgeProbeValue { get; private set; }

        public ParaViewModelEx EnableProbeUnit { get; private set; }

        public ParaViewModelEx StartProbeUnit { get; private set; }

        public ParaViewModelEx ProbeValueMode { get; private set; }

        public ParaViewModelEx ProbeActivationMode { get; private set; }

        /// <summary>
        /// Unlike the read-only parameter properties, these raise change notification when set.
        /// </summary>
        public ParaViewModelEx ForceMux1Input { get => this.forceMux1Input; set => SetProperty(ref forceMux1Input, value); }

        public ParaViewModelEx ForceMux2Input { get => this.forceMux2Input; set => SetProperty(ref forceMux2Input, value); }

        /// <summary>
        /// Mux parameters get the suffix "0" or "1" for the mux index, while edge, value, enable,
        /// start and mode parameters get this unit's ID; the logic parameters get no suffix. For
        /// example, with ID 2 the positive-edge enable is ProbeUnit_EnablePositiveEdge_n followed
        /// by "2", but mux 1's signal always ends in "0". All parameters are bound to the channel's
        /// ChnId.
        /// </summary>
        void InitParaViewExColls()
        {
            if (DrvChannel != null)
            {
                var showUseLinkButton = false;
                // Each assignment both sets the public property and adds the same object to the
                // collector, so the refresh code sees exactly the collected instance.
                config_ParaViewExColl.AddParaViewModelEx(Mux1Signal = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_n + "0", DrvChannel.ChnId) { DisplayName = "Signal" });
                config_ParaViewExColl.AddParaViewModelEx(Mux1Output = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_Online_Output_n + "0", DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(Mux1SignalNeg = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_OutputNeg_n + "0", DrvChannel.ChnId) { DisplayName = "Output negation" });

                config_ParaViewExColl.AddParaViewModelEx(Mux2Signal = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_n + "1", DrvChannel.ChnId) { DisplayName = "Signal" });
                config_ParaViewExColl.AddParaViewModelEx(Mux2SignalNeg = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_OutputNeg_n + "1", DrvChannel.ChnId) { DisplayName = "Output negation" });
                config_ParaViewExColl.AddParaViewModelEx(Mux2Output = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Source_Online_Output_n + "1", DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });

                config_ParaViewExColl.AddParaViewModelEx(PosEdgeProbeEnabled = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_EnablePositiveEdge_n + ID.ToString(), DrvChannel.ChnId) { DisplayName = "Pos. Edge", Alignment = System.Windows.Controls.Orientation.Vertical } );
                config_ParaViewExColl.AddParaViewModelEx(NegEdgeProbeEnabled = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_EnableNegativeEdge_n + ID.ToString(), DrvChannel.ChnId) { DisplayName = "Neg. Edge", Alignment = System.Windows.Controls.Orientation.Vertical } );

                config_ParaViewExColl.AddParaViewModelEx(ProbeUnitLogic = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Logic, DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(ProbeUnitLogicNeg = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Logic_OutputNeg, DrvChannel.ChnId) { DisplayName = "Output negation" });
                config_ParaViewExColl.AddParaViewModelEx(ProbeLogicOutputAct = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Logic_Online_Output, DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });


                config_ParaViewExColl.AddParaViewModelEx(ProbeValueSource = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_ValueSource_n + ID.ToString(), DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(PosEdgeProbeValue = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n + ID.ToString(), DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(NegEdgeProbeValue = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n + ID.ToString(), DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(EnableProbeUnit = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Enable_n + ID.ToString(), DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(StartProbeUnit = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_Start_Command_n + ID.ToString(), DrvChannel.ChnId) { DisplayNameVisibility = Visibility.Collapsed });
                config_ParaViewExColl.AddParaViewModelEx(ProbeValueMode = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_ProbeMode_n + ID.ToString(), DrvChannel.ChnId) { DisplayName = "Probe mode" });
                config_ParaViewExColl.AddParaViewModelEx(ProbeActivationMode = new ParaViewModelEx(DriveManagerParaNames.ProbeUnit_ActivationMode_n + ID.ToString(), DrvChannel.ChnId) { DisplayName = "Activation mode" });

                // Edits in the configuration collector re-run the state derivation through the
                // shared handler.
                this.config_ParaViewExColl.ParaExViewModelPropertyChanged += paraCol_ParaViewExColl_ParaExViewModelPropertyChanged;

                // Creates force inputs 0 to 11; the extra constructor arguments are passed through
                // as given.
                for(int i = 0; i < 12; i++)
                {
					var paraViewEx_Input = new ParaViewModelEx(DriveManagerParaNames.Force_DigitalIO_n + i.ToString(), DrvChannel.ChnId, 0, false, false, false);
                    forceMuxInput_ParaViewExColl.AddParaViewModelEx(paraViewEx_Input);
                    // Dictionary.Add throws on a duplicate key, so this loop must run only once
                    // per instance, as Init's single call does.
                    AllPossibleForceMuxInputs.Add(i, paraViewEx_Input);
				}
                this.forceMuxInput_ParaViewExColl.ParaExViewModelPropertyChanged += paraCol_ParaViewExColl_ParaExViewModelPropertyChanged;

                // Both collectors are initialized last, after all parameters are added and both
                // handlers are subscribed.
                this.config_ParaViewExColl.Init(this);
                this.forceMuxInput_ParaViewExColl.Init(this);
            }
        }


        /// <summary>
        /// Shared by both collectors; as an async void handler, its exceptions are not returned to
        /// the caller that raised the event.
        /// </summary>
        private async void paraCol_ParaViewExColl_ParaExViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Returns early when the base class says refreshes can be skipped.
            if (CanIgnoreRefreshView())
                return;

            if (sender is ParaViewModelEx)
            {
                var paraEx_ViewModel = (ParaViewModelEx)sender;
                // After a requested download, any Info text on the parameter is shown as an error,
                // and then the flags are recomputed.
                if (e.PropertyName == nameof(ParaViewModelEx.RequestDownloadFired))
                {
                    if (!string.IsNullOrEmpty(paraEx_ViewModel.Info))
                    {
                        MessageBox.Show(Application.Current.MainWindow, paraEx_ViewModel.Info, Strings.Error);
                    }
                    await RefreshConfigAndOnlineStateView(TcDMRefreshMode.Normal);
                }
                else if(e.PropertyName == nameof(ParaViewModelEx.SetValue))
                {
                    await RefreshConfigAndOnlineStateView(TcDMRefreshMode.Normal);
                }
            }
        }

        /// <summary>
        /// These flag and brush properties raise change notification through SetProperty; they are
        /// written only by the derivation method.
        /// </summary>
        public bool IsPosEdgeSetOn
        {
            get => isPosEdgeSetOn;
            set => SetProperty(ref isPosEdgeSetOn, value);
        }

        public Brush IsPosEdgeOnBrush
        {
            get => isPosEdgeOnBrush;
            set => SetProperty(ref isPosEdgeOnBrush, value);
        }

        public bool IsNegEdgeSetOn
        {
            get => isNegEdgeSetOn;
            set => SetProperty(ref isNegEdgeSetOn, value);
        }

        public Brush IsNegEdgeOnBrush
        {
            get => isNegEdgeOnBrush;
            set => SetProperty(ref isNegEdgeOnBrush, value);
        }

        public bool IsMux1UsedSet
        {
            get => isMux1UsedSet;
            set => SetProperty(ref isMux1UsedSet, value);
        }

        public Brush IsMux1UsedBrush
        {
            get => isMux1UsedBrush;
            set => SetProperty(ref isMux1UsedBrush, value);
        }

        public bool IsMux1WithHighActiveUsedSet
        {
            get => isMux1WithHighActiveUsedSet;
            set => SetProperty(ref isMux1WithHighActiveUsedSet, value);
        }

        public Brush IsMux1WithHighActiveUsedBrush
        {
            get => isMux1WithHighActiveUsedBrush;
            set => SetProperty(ref isMux1WithHighActiveUsedBrush, value);
        }

        public bool IsMux1WithLowActiveUsedSet
        {
            get => isMux1WithLowActiveUsedSet;
            set => SetProperty(ref isMux1WithLowActiveUsedSet, value);
        }

        public bool IsMux2UsedSet
        {
            get => isMux2UsedSet;
            set => SetProperty(ref isMux2UsedSet, value);
        }

        public Brush IsMux2UsedBrush
        {
            get => isMux2UsedBrush;
            set => SetProperty(ref isMux2UsedBrush, value);
        }

        public bool IsMux2WithHighActiveUsedSet
        {
            get => isMux2WithHighActiveUsedSet;
            set => SetProperty(ref isMux2WithHighActiveUsedSet, value);
        }

        public Brush IsMux2WithHighActiveUsedBrush
        {
            get => isMux2WithHighActiveUsedBrush;
            set => SetProperty(ref isMux2WithHighActiveUsedBrush, value);
        }

        public bool IsMux2WithLowActiveUsedSet
        {
            get => isMux2WithLowActiveUsedSet;
            set => SetProperty(ref isMux2WithLowActiveUsedSet, value);
        }

        public bool IsProbeUnitLogicHighActiveSet
        {
            get => isProbeUnitLogicHighActiveSet;
            set => SetProperty(ref isProbeUnitLogicHighActiveSet, value);
        }

        public Brush IsProbeUnitLogicHighActiveBrush
        {
            get => isProbeUnitLogicHighActiveBrush;
            set => SetProperty(ref isProbeUnitLogicHighActiveBrush, value);
        }

        public bool IsProbeUnitEnabledSetOn
        {
            get => isProbeUnitEnabledSetOn;
            set => SetProperty(ref isProbeUnitEnabledSetOn, value);
        }

        public Brush IsProbeUnitEnabledOnBrush
        {
            get => isProbeUnitEnabledOnBrush;
            set => SetProperty(ref isProbeUnitEnabledOnBrush, value);
        }


        /// <summary>
        /// Created in Init around the StartProbeUnit parameter; RefreshView calls it only when a
        /// channel is present, which is also when it exists.
        /// </summary>
        public DMToggleEditorViewModel StartProbeUnitVM { get; private set; }



        public System.Windows.Input.ICommand ConfirmConfigCommand
        {
            get
            {
                // The command parameter is ignored; each execution calls ConfirmConfig.
                if (confirmConfigCommand == null)
                    confirmConfigCommand = new RelayCommand((_) =>
                    {
                        ConfirmConfig();
                    });


                return confirmConfigCommand;
            }

        }

        /// <summary>
        /// Does nothing when the channel has no probe units. Otherwise it rebuilds digital IO
        /// functions from parameters before looking up the unit with this ID. A missing or
        /// unconfigured unit only shows a message. A configured one opens a modal confirmation
        /// window owned by the main window. Exceptions are caught and produce no message.
        /// </summary>
        private async void ConfirmConfig()
        {
            try
            {
                if (DrvChannel.ProbeUnit?.Count > 0)
                {
                    await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvTree, DigitalIOUsageType.ProbeUnit);


                    var probeUnit = DrvChannel.ProbeUnit.FirstOrDefault(p => p.ID == ID);

                    if (probeUnit != null && probeUnit.IsConfigured == true)
                    {
                        // The view model gets the window through SelfAsDialog so it can set the
                        // dialog result itself.
                        var vm = new ProbeUnitDetailConfirmViewModel(this.TcLogic, DrvChannel, probeUnit);

                        Window window = new Window();
                        var confirmView = new ProbeUnitDetailConfirmView() { DataContext = vm };
                        window.Content = confirmView;
                        window.Title = Strings.Confirm_probe_unit_settings;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Owner = Application.Current.MainWindow;
                        window.SizeToContent = SizeToContent.WidthAndHeight;

                        vm.SelfAsDialog = window;

                        window.ShowDialog();

                        // DialogResult is a nullable bool, so == true already excludes null and
                        // false; presettings are applied only on true, and the info dialog appears
                        // only if applying them returns true.
                        if (window.DialogResult == true && window.DialogResult.Value && TcLogic.SetProbeUnitPresettings(DrvChannel, vm.Presettings))
                        {
                            await ShowInfoDialog();
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, Strings.At_least_one_of_the_edge_probe);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Reuses the simple selection window with its combo box hidden. The checkbox appears only
        /// when the target check on TcLogic returns true. On OK with the box ticked,
        /// ActiveConfiguration(true) is called; on OK without it, an exclamation message is shown.
        /// A cancelled dialog does neither.
        /// </summary>
        private async Task ShowInfoDialog()
        {
            var dlg = new DMSimpleSelectionWindow();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            dlg.Title = Strings.Probe_unit_settings;
            dlg.lblDescription.Text = Strings.The_modifications_has_not_yet__1;
            dlg.lblDescription.FontSize = 16;
            dlg.cmbSeletions.Visibility = Visibility.Collapsed;
            // A hidden checkbox keeps IsChecked unset in the shown code, so an OK press then leads
            // to the message branch below.
            dlg.chkOption.Visibility = (TcLogic.IsTargetTwinCATStarted() == true ? Visibility.Visible : Visibility.Collapsed);
            dlg.chkOptionText.Text = Strings.Activate_the_CurrentConfig_fil;
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.DialogResult == true)
                {
                    if (dlg.chkOption.IsChecked == true)
                    {
                        TcLogic.ActiveConfiguration(true);
                    }

                    if (dlg.chkOption.IsChecked != true)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine(Strings.Please_activate_the_TwinCAT_Sy);
                        MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Strings.Probe_unit_settings, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }

            // Runs whatever the dialog result, so digital IO functions and the parent view are
            // updated after every info dialog.
            await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvTree, DigitalIOUsageType.ProbeUnit);

            // Refreshes the parent rather than this view model, so every sibling view built from
            // the same data is reloaded.
            await ParentVM.RefreshView();
        }

        /// <summary>
        /// Rebuilds digital IO functions, looks up this unit by ID and resets its digital IO
        /// function. The info dialog appears only when a result is returned and marked valid. A
        /// missing unit leaves it silent, and any exception is caught without a message.
        /// </summary>
        internal async Task Reset()
        {
            try
            {
                await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvTree, DigitalIOUsageType.ProbeUnit);

                var probeUnit = DrvChannel.ProbeUnit.FirstOrDefault(p => p.ID == ID);
                if (probeUnit != null)
                {
                    var result = TcLogic.ResetDigitalIOFunction(DrvTree, probeUnit);
                    if (result != null && result.IsValid == true)
                    {
                        await ShowInfoDialog();
                    }
                }
            }
            catch
            { }
        }
        #endregion

    }
}
