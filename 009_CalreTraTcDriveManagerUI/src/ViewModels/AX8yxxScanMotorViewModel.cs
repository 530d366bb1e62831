/*
 * Runs a dialog that steps an AX8000 drive channel through FPGA scan-encoder combinations, looking
 * for a connected commutation feedback. Init stores the current FPGA configuration and the
 * candidate combinations, then calls CheckNextCombination. That method either prompts the user to
 * switch to a different combination or finishes with Completed. Each Continue press runs
 * StateMachine, whose shared state field decides the next step: configure the chosen slot and ask
 * for a power cycle, or scan. A scan that finds nothing re-reads the configuration and tries the
 * next combination, and Completed reports the result and passes connectedFbs to motorSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AX8yxxScanMotorViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Steps of the scan dialog; StateMachine reads the current step on each Continue press and
        /// may pass through several in one call.
        /// </summary>
        enum ScanProcessState
        {
            CheckNextCombination,
            UpdateFPGAScanEncConfig,
            ShowNextCombination,
            ConfigSlotAndAskForPowerCycling,
            WaitForReboot,
            Rebooted,
            ReadyForScan,
            NeedToQuit,
            Completed,
        }

        #region private fields
        MotorSettingViewModel motorSetting;
        TwinCATLogic TcLogic;
        DMInverterChannelType DrvChannel;
        AX8000TcHelper aX8000TcHelper;
        /// <summary>
        /// Init resets this, so the starting value only matters if StateMachine runs before Init.
        /// </summary>
        ScanProcessState state = ScanProcessState.CheckNextCombination;
        /// <summary>
        /// Chosen by CheckNextCombination and written to the drive by ConfigureNextScanCombination
        /// in the ConfigSlotAndAskForPowerCycling step.
        /// </summary>
        AX8000TcHelper.FPGAScanEncCombination nextCombi;
        AX8000TcHelper.FPGAScanEncConfig actFpgaConfig;
        List<AX8000TcHelper.FPGAScanEncCombination> availabeCombination;
        string info;
        List<ConnectedFeedback> connectedFbs;
        ICommand cancelButtonCommand;

        #endregion private fields
        #region ctor
        /// <summary>
        /// Leaves motorSetting, TcLogic and the helper null; Completed skips the motorSetting calls
        /// in that case.
        /// </summary>
        public AX8yxxScanMotorViewModel() : base()
        {
        }

        public AX8yxxScanMotorViewModel(MotorSettingViewModel motorSetting)
        {
            this.motorSetting = motorSetting;
            this.TcLogic = motorSetting.TcLogic;
            this.DrvChannel = motorSetting.DrvChannel;
            // The helper is only set for an AX8000 drive helper; for any other helper type it
            // stays null.
            if (TcLogic?.TcDriveHelper is AX8000TcHelper)
            {
                aX8000TcHelper = TcLogic.TcDriveHelper as AX8000TcHelper;
            }
        }

        /// <summary>
        /// Evaluates straight away, so the dialog opens either on the power-cycle prompt or on the
        /// final Found/Not found result.
        /// </summary>
        public async Task Init(AX8000TcHelper.FPGAScanEncConfig actFpgaConfig, List<AX8000TcHelper.FPGAScanEncCombination> availabeCombination)
        {
            this.actFpgaConfig = actFpgaConfig;
            this.availabeCombination = availabeCombination;
            state = ScanProcessState.CheckNextCombination;
            await CheckNextCombination();
        }

        #endregion ctor

        #region public properties

        public string Info
        {
            get { return info; }
            set { SetProperty(ref info, value); }
        }
        /// <summary>
        /// Stays null until a scan has run in this dialog.
        /// </summary>
        public List<ConnectedFeedback> ConnectedFbs
        {
            get { return connectedFbs; }
        }
        #endregion public properties

        #region methods for MessageDialog
        internal async override Task OnContinueButton()
        {
            await StateMachine();
        }

        #endregion methods for MessageDialog

        #region Command
        public ICommand CancelButtonCommand
        {
            get
            {
                if (cancelButtonCommand == null)
                {
                    cancelButtonCommand = new RelayCommand(param => OnCancelButton());
                }
                return cancelButtonCommand;
            }
        }

        /// <summary>
        /// Only clears the running flag and, from WaitForReboot, marks the state Completed; it does
        /// not call Completed, so no feedbacks are confirmed.
        /// </summary>
        void OnCancelButton()
        {
            if (state == ScanProcessState.WaitForReboot)
                state = ScanProcessState.Completed;

            motorSetting.AX8yxxScanMotorIsRunning = false;
        }
        #endregion Command

        #region private methods

        async Task StateMachine()
        {
            // Reached after a scan found no feedback: the configuration and candidate list are
            // read again so the next choice is based on what the drive now holds.
            if(state == ScanProcessState.UpdateFPGAScanEncConfig)
            {
                List<ParaData> parasNode = TcLogic.GetOfflineParameterlist();
                actFpgaConfig = await aX8000TcHelper.GetCurrentFPGAScanEncConfig(parasNode);
                availabeCombination = aX8000TcHelper.GetNextFPGAScanEncCombinations(DrvChannel, FeedbackTypeFeedbackUse.Commutation);
                state = ScanProcessState.CheckNextCombination;
                // CheckNextCombination moves state to ConfigSlotAndAskForPowerCycling or
                // Completed; the configure step waits for the next Continue press.
                await CheckNextCombination();
                return;
            }
            // There is no return after this call, so a result of ConfigSlotAndAskForPowerCycling
            // falls through to the configure block below in the same press.
            if (state == ScanProcessState.CheckNextCombination)
            {
                await CheckNextCombination();
            }
            // Setting ReadyForScan here lets the else-if below start the scan in this same call,
            // so Info moves on to the scanning text at once.
            if (state == ScanProcessState.Rebooted)
            {
                Info = Strings.Click_continue_to_start_scan;
                IsContinueButtonVisible = true;
                state = ScanProcessState.ReadyForScan;
            }

            if (state == ScanProcessState.ConfigSlotAndAskForPowerCycling)
            {
                // True means the new combination was written and needs a power off; the dialog
                // then offers only OK. False ends the process with whatever connectedFbs already
                // holds.
                if (await aX8000TcHelper.ConfigureNextScanCombination(DrvChannel, actFpgaConfig, nextCombi))
                {
                    Info = Strings.Please_switch_the_device_off_a;
                    state = ScanProcessState.NeedToQuit;
                    IsContinueButtonVisible = false;
                    IsCancelButtonVisible = false;
                    IsOkButtonVisible = true;
                    IsOkButtonEnabled = true;
                }
                else
                {
                    state = ScanProcessState.Completed;
                    await Completed();
                }
            }
            else if (state == ScanProcessState.ReadyForScan)
            {
                Info = Strings.Scanning_Please_wait;
                IsCancelButtonVisible = false;
                var feedbacks = await aX8000TcHelper?.DetectConnectedFeedbackAtChn(DrvChannel, FeedbackTypeFeedbackUse.Commutation, null);
                connectedFbs = feedbacks;
                IsCancelButtonVisible = true;
                // A null result makes the comparison false, so both null and empty lists lead to
                // another combination.
                if (connectedFbs?.Count() > 0)
                {
                    state = ScanProcessState.Completed;
                    await Completed();
                }
                else
                {
                    // The recursive call takes the UpdateFPGAScanEncConfig branch and returns. The
                    // loop ends when no candidate differs from the current combination, or when
                    // configuring fails.
                    state = ScanProcessState.UpdateFPGAScanEncConfig;
                    await StateMachine();
                }

            }
        }

        async Task CheckNextCombination()
        {
            // A missing current configuration or an empty or null candidate list ends the process
            // at once as Completed.
            if (actFpgaConfig != null)
            {
                if (availabeCombination?.Count() > 0)
                {
                    // Takes the first candidate whose code differs from the current one. For
                    // example, with current code A and candidates [A, B, C] it picks B; it is null
                    // when every candidate has the current code.
                    nextCombi = availabeCombination.FirstOrDefault(a => a.CombinationCode != actFpgaConfig.FPGACombination.CombinationCode);
                    if (nextCombi != null)
                    {
                        StringBuilder infoB = new StringBuilder();
                        // Only features the next combination adds are listed. If the next
                        // combination has EnDat3 and HpfDsl and the current one has EnDat3, the
                        // text is "HpfDsl"; if none are added, an empty string is formatted in.
                        if (nextCombi.HasEnDat22 && nextCombi.HasEnDat22 != actFpgaConfig.FPGACombination.HasEnDat22)
                            infoB.Append("EnDat2.2");
                        if (nextCombi.HasEnDat3 && nextCombi.HasEnDat3 != actFpgaConfig.FPGACombination.HasEnDat3)
                        {
                            if (infoB.Length > 0) infoB.Append("; ");
                            infoB.Append("EnDat3.0");
                        }
                        if (nextCombi.HasHpfDsl && nextCombi.HasHpfDsl != actFpgaConfig.FPGACombination.HasHpfDsl)
                        {
                            if (infoB.Length > 0) infoB.Append("; ");
                            infoB.Append("HpfDsl");
                        }
                        Info = string.Format(Strings.The_device_needs_power_cycling, infoB.ToString());
                        IsContinueButtonVisible = true;
                        IsCancelButtonEnabled = true;
                        IsOkButtonVisible = false;
                        state = ScanProcessState.ConfigSlotAndAskForPowerCycling;
                    }
                    else
                    {
                        state = ScanProcessState.Completed;
                        await Completed();
                    }
                }
                else
                {
                    state = ScanProcessState.Completed;
                    await Completed();
                }
            }
            else
            {
                state = ScanProcessState.Completed;
                await Completed();
            }
        }

        async Task Completed()
        {
            // The result text depends only on whether the last scan returned any feedback.
            Info = connectedFbs?.Count() > 0 ? Strings.Found : Strings.Not_Found;
            IsContinueButtonVisible = false;
            IsOkButtonVisible = true;
            IsOkButtonEnabled = true;
            IsCancelButtonVisible = false;
            // motorSetting is null only after the parameterless constructor.
            if (motorSetting != null)
            {
                motorSetting.AX8yxxScanMotorIsRunning = false;
                await motorSetting.ConfirmConnenctedFeedbacks(connectedFbs);
            }
        }
        #endregion private methods

        #region methods for MessageDialog
        /// <summary>
        /// In NeedToQuit the drive is waiting for a power cycle, so no feedbacks are confirmed; in
        /// any other state the current connectedFbs, which may be null, is passed on.
        /// </summary>
        internal async override Task OnOkButton()
        {
            motorSetting.AX8yxxScanMotorIsRunning = false;
            if (state == ScanProcessState.NeedToQuit)
            {
                await DMUtil.CompletedTask;
            }
            else
            {
                await (motorSetting?.ConfirmConnenctedFeedbacks(connectedFbs));
            }
        }

        #endregion methods for MessageDialog
    }
}
