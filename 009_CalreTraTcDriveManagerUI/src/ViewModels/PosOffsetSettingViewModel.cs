/*
 * Edits the position offset of one drive feedback channel. It reads the currently enabled offset
 * and accepts a new offset, a delta against the active offset, or a target NC axis position. Each
 * input is checked through the parent's TcLogic before the result is stored to, deleted from,
 * enabled in or disabled in a selected memory source. Three numeric pairs are shared state:
 * Active, PosOff and Delta, each kept in both drive and NC units. Every input path writes one pair
 * and derives the others, and RefreshView rebuilds PosOff from Active and Delta. Init must run
 * first so the source list and the configured source are in place. All displayed text follows the
 * current unitType.
 */
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// One instance exists per feedback channel. The parent PositionOffsetViewModel supplies
    /// TcLogic, the drive/NC unit conversions, NC availability and the NC axis state checker.
    /// </summary>
    public class PosOffsetSettingViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Holds InvariantCulture despite its name, so every parse and format in this class uses
        /// '.' as the decimal separator whatever the OS locale is; "1.5" parses, "1,5" throws
        /// FormatException.
        /// </summary>
        CultureInfo currentCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// The parent and channel id are stored before the commands are built, because every
        /// command body reads posOffsetVM and feedbackId.
        /// </summary>
        public PosOffsetSettingViewModel(PositionOffsetViewModel parent, int feedbackId)
            : base(parent)
        {
            posOffsetVM = parent;
            this.feedbackId = feedbackId;
            // A feedbackId of 0 picks the first feedback label; any other value, including a
            // negative one, picks the second.
            this.Name = feedbackId == 0 ? Culture.Strings.Feedback_1_U : Culture.Strings.Feedback_2_U;

            // Store and delete share StoreDrivePosOffset, and the flag selects the path.
            StorePosOffsetCommand = new RelayCommand(async (p) =>
            {
                await StoreDrivePosOffset(true);
            });
            DeletedStoredPosOffsetCommand = new RelayCommand(async (p) =>
            {
                await StoreDrivePosOffset(false);
            });

            // Picking another source stores nothing; the refresh only reloads the stored value and
            // the warning text for the newly selected source.
            SetSelectedPosOffsetScourceCommand = new RelayCommand(async (p) =>
            {
                await RefreshView();
            });

            // This command and the two below run the parse-and-verify path for text already
            // written into the bound field; the result is shown through the matching error
            // property.
            SetPosOffDisplayTextCommand = new RelayCommand(async (p) =>
            {
                await SetPosOffDisplayText();
            });
            SetDeltaPosOffDisplayTextCommand = new RelayCommand(async (p) =>
            {
                await SetDeltaPosOffDisplayText();
            });

            // CanExecute is true only for a string parameter, since ActivatePosOffset casts it to
            // string and parses it as an enum name.
            ActivatePosOffsetCommand = new RelayCommand(async (p) =>
            {
                await ActivatePosOffset((string)p);
            }, (p) => p is string);
            DisablePosOffsetCommand = new RelayCommand(async (p) =>
            {
                await DisablePosOffset();
            });

            SetNcAxisNewPosDisplayTextCommand = new RelayCommand(async (p) =>
            {
                await SetNcAxisNewPosDisplayText();
            });
            // Absolute is listed first and is also the field's initial value.
            NcAxisSetActPosModes = new ObservableCollection<NcAxisSetActPosMode>();
            NcAxisSetActPosModes.Add(NcAxisSetActPosMode.Absolute);
            NcAxisSetActPosModes.Add(NcAxisSetActPosMode.Relative);
            SetSelectedNcAxisSetActPosModeCommand = new RelayCommand(async (p) =>
            {
                await ChangeSelectedNcAxisSetActPosMode();
            });
        }

        /// <summary>
        /// Fills PosOffsetScources only when TcLogic exists and returns a non-empty list; otherwise
        /// the collection stays null. The selected source keeps its initializer unless TcLogic
        /// reports a configured source for this channel. That value is written to the field
        /// directly, so no change notification is raised here.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (posOffsetVM.TcLogic != null)
            {
                var validScources = posOffsetVM.TcLogic.GetPositonOffsetStorageSourceList(idrvTree);
                if (validScources != null && validScources.Count > 0)
                {
                    PosOffsetScources = new ObservableCollection<PositionOffsetMemorySource>();
                    foreach (PositionOffsetMemorySource pm in validScources)
                    {
                        PosOffsetScources.Add(pm);
                    }
                    // None is only a placeholder for the out parameter; it is used only if
                    // GetConfiguredPositionOffset returns true.
                    PositionOffsetMemorySource cfgedPosOffMemSrc = PositionOffsetMemorySource.None;
                    if (posOffsetVM.TcLogic.GetConfiguredPositionOffset(idrvTree, feedbackId, out cfgedPosOffMemSrc))
                    {
                        selectedPosOffsetScource = cfgedPosOffMemSrc;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the enabled offset and recomputes the pending offset, the display texts, the
        /// stored value and the warning. Returns true only when TcLogic exists and no exception
        /// occurs. Any exception is passed to WriteReport and the method returns false.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (posOffsetVM.TcLogic != null)
                {
                    // ShowEditorsForNC reads the parent on every get, so it is announced again on
                    // each refresh.
                    RaisePropertyChanged("ShowEditorsForNC");
                    var enabledPos = await posOffsetVM.TcLogic.GetEnabledPositionOffset(DrvTree, feedbackId);
                    PositionOffsetMemorySource enabledMemorySource = enabledPos.Item1;
                    long enabledPosOff = enabledPos.Item2;
                    ActivePosOffMemorySource = enabledMemorySource;
                    RaisePropertyChanged("ActivePosOffMemorySourceText");
                    // When no source is enabled, the returned value is ignored and the active
                    // offset counts as 0.
                    ActivePosOffInDrvUnit = enabledMemorySource == PositionOffsetMemorySource.None ? 0 : enabledPosOff;
                    ActivePosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(ActivePosOffInDrvUnit);
                    RaisePropertyChanged("ActivePosOffDisplayText");
                    RaisePropertyChanged("ActPosOffInfo");

                    // While the active offset comes from the Drive source, editing is turned off
                    // and a fixed warning is shown further down.
                    CanSetPositionOffset = enabledMemorySource != PositionOffsetMemorySource.Drive;
                    CanExcuteStorePosOffsetCommand = posOffsetVM.TcLogic.CanExcuteStorePositionOffset(enabledMemorySource, enabledPosOff);
                    CanExcuteDeletePosOffsetCommand = posOffsetVM.TcLogic.CanExcuteDeletePositionOffset(enabledMemorySource, enabledPosOff);

                    // Rebuilds the pending offset from the active offset and the kept delta, the
                    // inverse of the delta formula in the setters. Example: Active 1000, Delta 50
                    // and sign 1 give 1050 when the NC encoder is not inverse and 950 when it is;
                    // sign -1 flips both results.
                    var nSign = DriveLogic.GetDrivePositionOffsetSign(DrvData);
                    if (await posOffsetVM.IsNcEncInverse())
                        PosOffInDrvUnit = ActivePosOffInDrvUnit - nSign * DeltaPosOffInDrvUnit;
                    else
                        PosOffInDrvUnit = ActivePosOffInDrvUnit + nSign * DeltaPosOffInDrvUnit;
                    PosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(PosOffInDrvUnit);

                    // The texts are rebuilt after the numbers so that a unit switch or a new
                    // active offset shows at once. Their setters raise notifications; the Stored
                    // and Active texts are computed on read and are raised by hand.
                    PosOffDisplayText = GetPosOffDisplayText();
                    DeltaPosOffDisplayText = GetDeltaPosOffDisplayText();
                    NcAxisNewPosDisplayText = GetNcAxisNewPosDisplayText();
                    // Reads the stored value of the selected source, which may differ from the
                    // enabled one.
                    StoredPosOffInDrvUnit = await posOffsetVM.TcLogic.GetStoredPositionOffset(DrvTree, feedbackId, selectedPosOffsetScource);
                    StoredPosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(StoredPosOffInDrvUnit);
                    RaisePropertyChanged("StoredPosOffDisplayText");

                    // The Drive case takes precedence. Otherwise a warning appears only when a
                    // source is enabled and it differs from the selected one; for example, enabled
                    // A and selected B format a message naming A then B.
                    if (enabledMemorySource == PositionOffsetMemorySource.Drive)
                    {
                        ActivePosOffWarnInfo = Culture.Strings.Position_offset_can_not_be_exc;
                    }
                    else
                    {
                        ActivePosOffWarnInfo = enabledMemorySource != selectedPosOffsetScource && enabledMemorySource != PositionOffsetMemorySource.None
                            ? string.Format(Culture.Strings.The_active_position_offset_mem, enabledMemorySource.ToString(), selectedPosOffsetScource.ToString())
                            : string.Empty;
                    }
                    RaisePropertyChanged("ActivePosOffWarnInfo");
                    RaisePropertyChanged("HasActivePosOffWarnInfo");

                    return true;
                }

            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }

            return false;
        }

        internal int FeedbackId => feedbackId;

        public bool CanSetPositionOffset
        {
            get { return canSetPostionOffset; }
            set { SetProperty(ref canSetPostionOffset, value); }
        }

        /// <summary>
        /// Does nothing if the unit is unchanged. Otherwise the refresh reformats every number in
        /// the new unit, which overwrites any text that was typed but not committed.
        /// </summary>
        internal async Task SetUnitType(PosOffsetDisplayUnitType value)
        {
            if (unitType == value)
                return;
            unitType = value;
            await RefreshView();
        }


        public bool ShowEditorsForNC => posOffsetVM.IsNcAvailable;

        public ObservableCollection<NcAxisSetActPosMode> NcAxisSetActPosModes { get; private set; }
        public NcAxisSetActPosMode SelectedNcAxisSetActPosMode {
            get => selNcAxisSetActPosMode;
            set => SetProperty(ref selNcAxisSetActPosMode, value);
        }

        public ICommand SetSelectedNcAxisSetActPosModeCommand { get; private set; }

        /// <summary>
        /// Checks the current target text again under the newly chosen mode. If that check fails in
        /// Relative mode, the text is reset to "0", meaning no move. In Absolute mode a failure
        /// leaves the text and its error in place.
        /// </summary>
        private async Task ChangeSelectedNcAxisSetActPosMode()
        {
            try
            {
                var ret = await TrySetNcAxisNewPosDisplayValue(ncAxisNewPosDisplayText);
                if (!ret && this.selNcAxisSetActPosMode == NcAxisSetActPosMode.Relative)
                    this.NcAxisNewPosDisplayText = "0";
            }
            catch
            {

            }
        }

        /// <summary>
        /// This property and the next change only on a successful TrySetNcAxisNewPosDisplayValue.
        /// </summary>
        public long NcAxisNewPosInDrvUnit { get; set; }

        public double NcAxisNewPosInNcUnit { get; set; }

        public string NcAxisNewPosDisplayText
        {
            get => ncAxisNewPosDisplayText;
            set
            {
                SetProperty(ref ncAxisNewPosDisplayText, value);
            }
        }

        public ICommand SetNcAxisNewPosDisplayTextCommand { get; private set; }

        /// <summary>
        /// The boolean result is discarded; a failure reaches the UI only through
        /// SetNcActPosErrInfo.
        /// </summary>
        private async Task SetNcAxisNewPosDisplayText()
        {
            try
            {
                var ret = await TrySetNcAxisNewPosDisplayValue(ncAxisNewPosDisplayText);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Returns null for any unit type other than NC or Drive; the Delta and PosOff text
        /// builders below follow the same pattern.
        /// </summary>
        string GetNcAxisNewPosDisplayText()
        {
            string strDisplay = null;
            switch (this.unitType)
            {
                case PosOffsetDisplayUnitType.NC:
                    strDisplay = NcAxisNewPosInNcUnit.ToString(currentCulture);
                    break;
                case PosOffsetDisplayUnitType.Drive:
                    strDisplay = NcAxisNewPosInDrvUnit.ToString(currentCulture);
                    break;
            }
            return strDisplay;
        }
        public string SetNcActPosInfo
        {
            get => setNcActPosInfo;
            set => SetProperty(ref setNcActPosInfo, value);
        }
        /// <summary>
        /// HasSetNcActPosErrInfo is raised only when SetProperty reports a real change.
        /// </summary>
        public string SetNcActPosErrInfo
        {
            get => setNcActPosErrInfo;
            set
            {
                if (SetProperty(ref setNcActPosErrInfo, value))
                {
                    RaisePropertyChanged("HasSetNcActPosErrInfo");
                }
            }
        }
        public bool HasSetNcActPosErrInfo => !string.IsNullOrEmpty(SetNcActPosErrInfo);
        /// <summary>
        /// Write-only. When the previous value was true, any set clears the error, so opening and
        /// then closing the tooltip removes the message shown in it.
        /// </summary>
        public bool IsSetNcActPosErrToolTipOpen
        {
            set
            {
                if (isSetNcActPosErrToolTipOpen)
                    this.SetNcActPosErrInfo = string.Empty;
                isSetNcActPosErrToolTipOpen = value;
            }
        }
        /// <summary>
        /// Turns a target NC axis position into a new offset. The parent's axis state checker is
        /// paused for the whole call and restarted in finally on every path. An empty actual NC
        /// position fails with its own message. On success the NC target, PosOff and Delta are all
        /// updated and true is returned.
        /// </summary>
        async Task<bool> TrySetNcAxisNewPosDisplayValue(string valueStr)
        {
            bool setValRet = false;
            string message = null;
            try
            {
                if (posOffsetVM != null)
                {
                    posOffsetVM.StopNcAxisStateChecker();
                }
                if (posOffsetVM.TcLogic != null)
                {
                    if (!string.IsNullOrEmpty(posOffsetVM.ActualNcPositon))
                    {
                        var valueInNc = 0d;
                        switch (unitType)
                        {
                            case PosOffsetDisplayUnitType.NC:
                                // Float style accepts surrounding spaces, a sign, a decimal point
                                // and an exponent, but no thousands separators; "12.5" gives 12.5.
                                valueInNc = double.Parse(valueStr, NumberStyles.Float, currentCulture);
                                break;
                            case PosOffsetDisplayUnitType.Drive:
                                // Integer style allows only spaces and a sign: "12.5" throws
                                // FormatException, and a value outside the long range throws
                                // OverflowException.
                                var valueInDrv = long.Parse(valueStr, NumberStyles.Integer, currentCulture);
                                valueInNc = await posOffsetVM.ConvertDrivePosToNcPos(valueInDrv);
                                break;
                        }
                        // True means Absolute. The active drive offset is passed so that TcLogic
                        // can work out the new offset from the current one.
                        var retSet = await posOffsetVM.TcLogic.GetNcPosForPositionOffset(DrvTree, selNcAxisSetActPosMode == NcAxisSetActPosMode.Absolute
                            , valueInNc, ActivePosOffInDrvUnit);
                        var ret = retSet.Item1;
                        var drvNewOffsetdrv = retSet.Item2;
                        if (ret != null)
                        {
                            if (ret.IsValid)
                            {
                                // The NC target is stored as typed and then converted, so both
                                // units describe the accepted value before the text is rebuilt.
                                NcAxisNewPosInNcUnit = valueInNc;
                                NcAxisNewPosInDrvUnit = await posOffsetVM.ConvertNcPosToDrivePos(valueInNc);
                                NcAxisNewPosDisplayText = GetNcAxisNewPosDisplayText();

                                // The double-to-long cast truncates toward zero; 1050.9 becomes
                                // 1050.
                                PosOffInDrvUnit = (long)drvNewOffsetdrv;
                                PosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(PosOffInDrvUnit);

                                // Derives the delta back from the new offset. Example: Active
                                // 1000, PosOff 1050 and sign 1 give Delta 50 when the encoder is
                                // not inverse and -50 when it is. RefreshView then rebuilds 1050
                                // from these values.
                                var nSign = DriveLogic.GetDrivePositionOffsetSign(DrvData);
                                if (await posOffsetVM.IsNcEncInverse())
                                    DeltaPosOffInDrvUnit = nSign * (ActivePosOffInDrvUnit - PosOffInDrvUnit);
                                else
                                    DeltaPosOffInDrvUnit = nSign * (PosOffInDrvUnit - ActivePosOffInDrvUnit);

                                DeltaPosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(DeltaPosOffInDrvUnit);

                                setValRet = true;
                            }
                            else
                            {
                                message = ret.ErrMessage;
                            }
                        }
                    }
                    else
                    {
                        message = Culture.Strings.No_actual_NC_position;
                    }
                }

            }
            catch (ArgumentNullException ex)
            {
                WriteReport(ex);
                message = Culture.Strings.NC_position_input_should_not_b;
            }
            catch (FormatException fex)
            {
                message = fex.Message;
            }
            catch (ArgumentException aex)
            {
                message = aex.Message;
            }
            catch (OverflowException oex)
            {
                message = oex.Message;
            }
            catch (Exception ex)
            {
                // Any unexpected exception shows its full ToString text, stack trace included.
                message = ex.ToString();
            }
            finally
            {
                if (posOffsetVM != null)
                {
                    posOffsetVM.StartNcAxisStateChecker();
                }
            }
            // On success the message is null, which clears an earlier error; a null result from
            // TcLogic also ends here with false and no message.
            SetNcActPosErrInfo = message;
            return setValRet;
        }

        /// <summary>
        /// Computed on read, so it changes on screen only when RefreshView raises it.
        /// </summary>
        public string StoredPosOffDisplayText
        {
            get
            {
                switch (this.unitType)
                {
                    case PosOffsetDisplayUnitType.NC:
                        return StoredPosOffInNcUnit.ToString(currentCulture);
                    case PosOffsetDisplayUnitType.Drive:
                        return StoredPosOffInDrvUnit.ToString(currentCulture);
                }
                return null;
            }
        }

        public long StoredPosOffInDrvUnit { get; set; }

        public double StoredPosOffInNcUnit { get; set; }

        public string StoredPosOffInfo => Culture.Strings.Current_stored_position_offset;

        #region Active position offset

        public string ActivePosOffDisplayText
        {
            get
            {
                switch (this.unitType)
                {
                    case PosOffsetDisplayUnitType.NC:
                        return ActivePosOffInNcUnit.ToString(currentCulture);
                    case PosOffsetDisplayUnitType.Drive:
                        return ActivePosOffInDrvUnit.ToString(currentCulture);
                }
                return null;
            }
        }

        /// <summary>
        /// Empty for None, and ActPosOffInfo uses that emptiness to pick the "no activated offset"
        /// text.
        /// </summary>
        public string ActivePosOffMemorySourceText => ActivePosOffMemorySource != PositionOffsetMemorySource.None ? ActivePosOffMemorySource.ToString() : string.Empty;
        public PositionOffsetMemorySource ActivePosOffMemorySource { get; set; }

        public long ActivePosOffInDrvUnit { get; set; }
        public double ActivePosOffInNcUnit { get; set; }

        /// <summary>
        /// With a source enabled, the result has the form "&lt;label&gt;: 1000 @ &lt;source&gt;",
        /// where the number follows the current unit.
        /// </summary>
        public string ActPosOffInfo => string.IsNullOrEmpty(ActivePosOffMemorySourceText) ? Culture.Strings.No_activated_position_offset
            : $"{Culture.Strings.Current_activated_position_off}: {ActivePosOffDisplayText} @ {ActivePosOffMemorySourceText}";

        /// <summary>
        /// A plain auto-property; RefreshView raises both it and HasActivePosOffWarnInfo after each
        /// update.
        /// </summary>
        public string ActivePosOffWarnInfo { get; set; }
        public bool HasActivePosOffWarnInfo => !string.IsNullOrEmpty(this.ActivePosOffWarnInfo);
        #endregion Active position offset

        #region Delta position Offset
        public string DeltaPosOffDisplayText
        {
            get { return deltaPosOffDisplayText; }
            set { SetProperty(ref deltaPosOffDisplayText, value); }
        }
        public ICommand SetDeltaPosOffDisplayTextCommand { get; private set; }

        /// <summary>
        /// After the attempt, both texts are rebuilt from the stored numbers whether or not the
        /// attempt succeeded. An invalid entry therefore reverts to the last accepted delta while
        /// its error stays in DeltaPosOffErrInfo.
        /// </summary>
        async Task SetDeltaPosOffDisplayText()
        {
            try
            {
                var ret = await TrySetDeltaPosOffValue(deltaPosOffDisplayText);
                PosOffDisplayText = GetPosOffDisplayText();
                DeltaPosOffDisplayText = GetDeltaPosOffDisplayText();
            }
            catch
            {

            }
        }
        string GetDeltaPosOffDisplayText()
        {
            string strDisplay = null;
            switch (this.unitType)
            {
                case PosOffsetDisplayUnitType.NC:
                    strDisplay = DeltaPosOffInNcUnit.ToString(currentCulture);
                    break;
                case PosOffsetDisplayUnitType.Drive:
                    strDisplay = DeltaPosOffInDrvUnit.ToString(currentCulture);
                    break;
            }
            return strDisplay;
        }
        /// <summary>
        /// Accepts a delta against the active offset. With NC, the delta is read in the current
        /// unit, added to the active NC offset and checked as a non-absolute target. Without NC,
        /// the input must be a drive integer whatever the unit is, and TcLogic may adjust the
        /// resulting offset. On success Delta and PosOff are written and true is returned;
        /// otherwise the error text is set.
        /// </summary>
        async Task<bool> TrySetDeltaPosOffValue(string valueStr)
        {
            string message = null;
            try
            {
                if (posOffsetVM.TcLogic != null)
                {
                    long valueDaltaInDrv = 0;
                    double drvNewOffsetdrv = 0;
                    VerifyResult ret = null;
                    if (posOffsetVM.IsNcAvailable)
                    {
                        double valueDeltaInNc = 0;
                        switch (unitType)
                        {
                            case PosOffsetDisplayUnitType.NC:
                                valueDeltaInNc = double.Parse(valueStr, NumberStyles.Float, currentCulture);
                                break;
                            case PosOffsetDisplayUnitType.Drive:
                                valueDaltaInDrv = long.Parse(valueStr, NumberStyles.Integer, currentCulture);
                                valueDeltaInNc = await posOffsetVM.ConvertDrivePosToNcPos(valueDaltaInDrv);
                                break;
                        }
                        // Example: active 10.0 plus delta 0.5 checks the target 10.5.
                        var valueInNc = ActivePosOffInNcUnit + valueDeltaInNc;
                        var retSet = await posOffsetVM.TcLogic.GetNcPosForPositionOffset(DrvTree, false, valueInNc, ActivePosOffInDrvUnit);
                        ret = retSet.Item1;
                        drvNewOffsetdrv = retSet.Item2;
                        if (ret != null && ret.IsValid)
                        {
                            // On success the drive delta is recomputed from the NC delta, so drive
                            // input passes through NC units and back.
                            valueDaltaInDrv = await posOffsetVM.ConvertNcPosToDrivePos(valueDeltaInNc);
                        }
                    }
                    else
                    {
                        valueDaltaInDrv = long.Parse(valueStr, NumberStyles.Integer, currentCulture);
                        // Example: Active 1000 and input 37 request 1037. If the adjustment
                        // returns 1040, the stored delta becomes 40, so it matches the adjusted
                        // offset rather than the typed value.
                        drvNewOffsetdrv = ActivePosOffInDrvUnit + valueDaltaInDrv;
                        var retSet = await posOffsetVM.TcLogic.AdjustPositionOffset(DrvTree, drvNewOffsetdrv);
                        ret = retSet.Item1;
                        drvNewOffsetdrv = retSet.Item2;
                        if (ret != null && ret.IsValid)
                        {
                            valueDaltaInDrv = (long)drvNewOffsetdrv - ActivePosOffInDrvUnit;
                        }
                    }

                    // A null result from TcLogic skips this block and returns false with the error
                    // text cleared.
                    if (ret != null)
                    {
                        if (ret.IsValid)
                        {
                            DeltaPosOffInDrvUnit = valueDaltaInDrv;
                            DeltaPosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(DeltaPosOffInDrvUnit);

                            PosOffInDrvUnit = (long)drvNewOffsetdrv;
                            PosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(PosOffInDrvUnit);

                            return true;
                        }
                        else
                        {
                            message = ret.ErrMessage;
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                WriteReport(ex);
                message = Culture.Strings.Delta_position_input_should_no;
            }
            catch (FormatException fex)
            {
                message = fex.Message;
            }
            catch (ArgumentException aex)
            {
                message = aex.Message;
            }
            catch (OverflowException oex)
            {
                message = oex.Message;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
            }
            DeltaPosOffErrInfo = message;
            return false;
        }

        public long DeltaPosOffInDrvUnit { get; set; }

        public double DeltaPosOffInNcUnit { get; set; }

        public string DeltaPosOffInfo => Culture.Strings.The_deviation_relative_to_the_;

        public string DeltaPosOffErrInfo
        {
            get => deltaPosOffErrInfo;
            set
            {
                if (SetProperty(ref deltaPosOffErrInfo, value))
                {
                    RaisePropertyChanged("HasDeltaPosOffErrInfo");
                }
            }
        }

        public bool HasDeltaPosOffErrInfo => !string.IsNullOrEmpty(DeltaPosOffErrInfo);

        public bool IsDeltaPosOffErrToolTipOpen
        {
            set
            {
                if (isDeltaPosOffErrToolTipOpen)
                    this.DeltaPosOffErrInfo = string.Empty;
                isDeltaPosOffErrToolTipOpen = value;
            }
        }
        #endregion Delta position Offset

        #region Position offset
        public string PosOffDisplayText
        {
            get { return posOffDisplayText; }
            set { SetProperty(ref posOffDisplayText, value); }
        }
        public ICommand SetPosOffDisplayTextCommand { get; private set; }

        /// <summary>
        /// Same flow as SetDeltaPosOffDisplayText: after the attempt, both texts are rebuilt from
        /// the kept numbers, whatever the result.
        /// </summary>
        async Task SetPosOffDisplayText()
        {
            try
            {
                var ret = await TrySetPosOffValue(posOffDisplayText);
                PosOffDisplayText = GetPosOffDisplayText();
                DeltaPosOffDisplayText = GetDeltaPosOffDisplayText();
            }
            catch
            {
            }
        }
        string GetPosOffDisplayText()
        {
            string strDisplay = null;
            switch (this.unitType)
            {
                case PosOffsetDisplayUnitType.NC:
                    strDisplay = PosOffInNcUnit.ToString(currentCulture);
                    break;
                case PosOffsetDisplayUnitType.Drive:
                    strDisplay = PosOffInDrvUnit.ToString(currentCulture);
                    break;
            }
            return strDisplay;
        }
        /// <summary>
        /// Accepts an absolute new offset. With NC, it is read in the current unit, converted to NC
        /// and checked by TcLogic, which returns the drive offset. Without NC, a drive integer goes
        /// through AdjustPositionOffset, which may change it. On success Delta is derived from
        /// Active and the new offset, using the sign and inverse rule of the NC target path.
        /// </summary>
        async Task<bool> TrySetPosOffValue(string valueStr)
        {
            string message = null;
            try
            {
                if (posOffsetVM.TcLogic != null)
                {
                    double drvNewOffsetdrv = 0;
                    VerifyResult ret = null;
                    if (posOffsetVM.IsNcAvailable)
                    {
                        double valueInNc = 0;
                        switch (unitType)
                        {
                            case PosOffsetDisplayUnitType.NC:
                                valueInNc = double.Parse(valueStr, NumberStyles.Float, currentCulture);
                                break;
                            case PosOffsetDisplayUnitType.Drive:
                                var valueInDrv = long.Parse(valueStr, NumberStyles.Integer, currentCulture);
                                valueInNc = await posOffsetVM.ConvertDrivePosToNcPos(valueInDrv);
                                break;
                        }
                        var retSet = await posOffsetVM.TcLogic.GetNcPosForPositionOffset(DrvTree, false, valueInNc, ActivePosOffInDrvUnit);
                        ret = retSet.Item1;
                        drvNewOffsetdrv = retSet.Item2;
                    }
                    else
                    {
                        // The parsed long is held as a double because both TcLogic calls exchange
                        // the offset as a double.
                        drvNewOffsetdrv = long.Parse(valueStr, NumberStyles.Integer, currentCulture);

                        var retSet = await posOffsetVM.TcLogic.AdjustPositionOffset(DrvTree, drvNewOffsetdrv);
                        ret = retSet.Item1;
                        drvNewOffsetdrv = retSet.Item2;
                    }

                    if (ret != null)
                    {
                        if (ret.IsValid)
                        {
                            // The offset returned by TcLogic is used, not the typed one, so any
                            // adjustment reaches the display.
                            PosOffInDrvUnit = (long)drvNewOffsetdrv;
                            PosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(PosOffInDrvUnit);

                            var nSign = DriveLogic.GetDrivePositionOffsetSign(DrvData);
                            if (await posOffsetVM.IsNcEncInverse())
                                DeltaPosOffInDrvUnit = nSign * (ActivePosOffInDrvUnit - PosOffInDrvUnit);
                            else
                                DeltaPosOffInDrvUnit = nSign * (PosOffInDrvUnit - ActivePosOffInDrvUnit);
                            DeltaPosOffInNcUnit = await posOffsetVM.ConvertDrivePosToNcPos(DeltaPosOffInDrvUnit);

                            return true;
                        }
                        else
                        {
                            message = ret.ErrMessage;
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                WriteReport(ex);
                message = Culture.Strings.Delta_position_input_should_no;
            }
            catch (FormatException fex)
            {
                message = fex.Message;
            }
            catch (ArgumentException aex)
            {
                message = aex.Message;
            }
            catch (OverflowException oex)
            {
                message = oex.Message;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
            }
            PosOffErrInfo = message;
            return false;
        }

        public long PosOffInDrvUnit { get; set; }

        public double PosOffInNcUnit { get; set; }

        public string PosOffInfo => Culture.Strings.The_new_position_offset_should;

        /// <summary>
        /// HasPosOffErrInfo is raised only when the text really changes.
        /// </summary>
        public string PosOffErrInfo
        {
            get => posOffErrInfo;
            set
            {
                if (SetProperty(ref posOffErrInfo, value))
                {
                    RaisePropertyChanged("HasPosOffErrInfo");
                }
            }
        }

        public bool HasPosOffErrInfo => !string.IsNullOrEmpty(PosOffErrInfo);

        /// <summary>
        /// Clears the error on any set made while the previous value was true, as with the other
        /// two tooltips.
        /// </summary>
        public bool IsPosOffErrToolTipOpen
        {
            set
            {
                if (isPosOffErrToolTipOpen)
                    this.PosOffErrInfo = string.Empty;
                isPosOffErrToolTipOpen = value;
            }
        }
        #endregion Position offset

        #region Store
        /// <summary>
        /// Stays null until Init receives a non-empty source list.
        /// </summary>
        public ObservableCollection<PositionOffsetMemorySource> PosOffsetScources { get; private set; }
        /// <summary>
        /// Only stores the value and notifies; reloading the stored value happens through
        /// SetSelectedPosOffsetScourceCommand.
        /// </summary>
        public PositionOffsetMemorySource SelectedPosOffsetScource
        {
            get => selectedPosOffsetScource;
            set
            {
                SetProperty(ref selectedPosOffsetScource, value);
            }
        }
        public ICommand SetSelectedPosOffsetScourceCommand { get; private set; }

        /// <summary>
        /// Set to false while store, delete or disable runs and set back to true in finally, so
        /// bound controls can block a second request.
        /// </summary>
        public bool CanExcuteCommand
        {
            get => canExcuteCmd;
            set => SetProperty(ref canExcuteCmd, value);
        }
        /// <summary>
        /// Set in RefreshView from TcLogic according to the enabled source and offset; it starts as
        /// true.
        /// </summary>
        public bool CanExcuteStorePosOffsetCommand
        {
            get => canExcuteStorePosOffsetCmd;
            set => SetProperty(ref canExcuteStorePosOffsetCmd, value);
        }
        public bool CanExcuteDeletePosOffsetCommand
        {
            get => canExcuteDeletePosOffsetCmd;
            set => SetProperty(ref canExcuteDeletePosOffsetCmd, value);
        }
        public ICommand StorePosOffsetCommand { get; private set; }
        public ICommand DeletedStoredPosOffsetCommand { get; private set; }

        #endregion Store

        #region activate/disable position offset
        public ICommand ActivatePosOffsetCommand { get; private set; }

        public string ActivatePosOffsetCommandInfo { get; set; }
        public bool HasActivatePosOffsetCommandInfo => !string.IsNullOrEmpty(this.ActivatePosOffsetCommandInfo);

        public ICommand DisablePosOffsetCommand { get; private set; }

        public string DisablePosOffsetCommandInfo { get; set; }
        public bool HasDisablePosOffsetCommandInfo => !string.IsNullOrEmpty(this.DisablePosOffsetCommandInfo);


        /// <summary>
        /// The source name is parsed ignoring case. An unknown name throws and is reported, and the
        /// view is then not refreshed. A successful enable is followed by a refresh so that the
        /// active offset and the warning reflect the change.
        /// </summary>
        async Task ActivatePosOffset(string source)
        {
            try
            {
                if (posOffsetVM.TcLogic != null)
                {
                    PositionOffsetMemorySource posmsource = (PositionOffsetMemorySource)Enum.Parse(typeof(PositionOffsetMemorySource), source, true);
                    await posOffsetVM.TcLogic.EnableStoredPositionOffset(DrvTree, feedbackId, posmsource);
                    await RefreshView();
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }
        /// <summary>
        /// Disables the channel's stored offset, then refreshes; commands stay blocked until
        /// finally runs, even when it fails.
        /// </summary>
        async Task DisablePosOffset()
        {
            CanExcuteCommand = false;
            try
            {
                if (posOffsetVM.TcLogic != null)
                {
                    await posOffsetVM.TcLogic.DisableStoredPositionOffset(DrvTree, feedbackId);
                    await RefreshView();
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
            finally
            {
                CanExcuteCommand = true;
            }
        }

        /// <summary>
        /// Both options start as true through their field initializers.
        /// </summary>
        public bool ActivatePosOffsetAfterStore
        {
            get => this.activPosOffsetAfterStore;
            set => SetProperty(ref activPosOffsetAfterStore, value);
        }

        public bool DisabelPosOffsetBeforeStore
        {
            get => this.disablePosOffsetBeforeStore;
            set => SetProperty(ref disablePosOffsetBeforeStore, value);
        }
        #endregion activate/disable position offset

        /// <summary>
        /// Stores the pending offset or deletes the stored one in the selected source. Nothing
        /// happens without TcLogic or when the selected source is None, apart from the command lock
        /// being toggled. After either path the matching failure text is set, the other one is
        /// cleared, and the NC online values are updated.
        /// </summary>
        async Task StoreDrivePosOffset(bool bStore)
        {
            CanExcuteCommand = false;
            try
            {
                if (posOffsetVM.TcLogic != null && selectedPosOffsetScource != PositionOffsetMemorySource.None)
                {
                    string strInfo = string.Empty;
                    bool bSucceed = false;
                    if (bStore)
                    {
                        bool bValid = true;
                        // When NC editors are shown, the target text is checked first so that
                        // PosOffInDrvUnit matches it; if the check fails, nothing is stored.
                        if (this.ShowEditorsForNC)
                        {
                           bValid = await this.TrySetNcAxisNewPosDisplayValue(ncAxisNewPosDisplayText);
                        }
                        if (bValid)
                        {
                            // A null result means TcLogic does not support storing here, and a
                            // separate message is used for it.
                            var ret = await posOffsetVM.TcLogic.StorePositionOffset(DrvTree, feedbackId, selectedPosOffsetScource, PosOffInDrvUnit, bStore);
                            if (ret != null)
                            {
                                bSucceed = ret.IsValid;
                                if (ret.IsValid)
                                {
                                    if (this.ActivatePosOffsetAfterStore)
                                        await posOffsetVM.TcLogic.EnableStoredPositionOffset(DrvTree, feedbackId, selectedPosOffsetScource);

                                    // Delta is zeroed before the refresh so the rebuilt PosOff
                                    // equals the new active offset instead of adding the old delta
                                    // again.
                                    await posOffsetVM.ReInitNCEncPos();

                                    DeltaPosOffInDrvUnit = 0;
                                    DeltaPosOffInNcUnit = 0;
                                    await RefreshView();
                                }
                                else
                                {
                                    strInfo = ret.ErrMessage;
                                }
                            }
                            else
                            {
                                strInfo = Culture.Strings.StoreDrivePosOffset_is_not_sup;
                            }
                        }
                        else
                        {
                            strInfo = Culture.Strings.Value_for_NC_position_is_not_v;
                        }
                    }
                    else
                    { // delete
                        // Disabling first is optional; deleting then writes 0 to the selected
                        // source with the store flag false.
                        if (this.DisabelPosOffsetBeforeStore)
                            await posOffsetVM.TcLogic.DisableStoredPositionOffset(DrvTree, feedbackId);

                        var ret = await posOffsetVM.TcLogic.StorePositionOffset(DrvTree, feedbackId, selectedPosOffsetScource, 0, bStore);
                        if (ret != null)
                        {
                            bSucceed = ret.IsValid;
                            if (ret.IsValid)
                            {
                                await posOffsetVM.ReInitNCEncPos();

                                DeltaPosOffInDrvUnit = 0;
                                DeltaPosOffInNcUnit = 0;
                                await RefreshView();
                            }
                            else
                            {
                                strInfo = ret.ErrMessage;
                            }
                        }
                        else
                        {
                            strInfo = Culture.Strings.StoreDrivePosOffset_is_not_sup;
                        }
                    }
                    // Example: a failed store sets the activate text to the failure label, a line
                    // break and the reason, and clears the disable text; a successful store clears
                    // both.
                    this.ActivatePosOffsetCommandInfo = (bStore && !bSucceed) ? Culture.Strings.Failed_to_store_and_enable_pos + $"\r\n{strInfo}" : string.Empty;
                    RaisePropertyChanged(nameof(ActivatePosOffsetCommandInfo));
                    RaisePropertyChanged(nameof(HasActivatePosOffsetCommandInfo));
                    this.DisablePosOffsetCommandInfo = (!bStore && !bSucceed) ? Culture.Strings.Failed_to_delete_and_disable_p + $"\r\n{strInfo}" : string.Empty;
                    RaisePropertyChanged(nameof(DisablePosOffsetCommandInfo));
                    RaisePropertyChanged(nameof(HasDisablePosOffsetCommandInfo));

                    // Runs after both store and delete, successful or not, whenever the guard
                    // above passed.
                    await posOffsetVM.UpdateNcOnlineValues();
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
            finally
            {
                CanExcuteCommand = true;
            }
        }
        #region Member Variable
        /// <summary>
        /// 0 selects the first feedback channel; the value is also passed to every TcLogic call for
        /// this channel.
        /// </summary>
        int feedbackId;
        PositionOffsetViewModel posOffsetVM;

        private bool canSetPostionOffset;
        /// <summary>
        /// Decides which unit every display text and every parse uses; it changes only through
        /// SetUnitType.
        /// </summary>
        private PosOffsetDisplayUnitType unitType;
        private NcAxisSetActPosMode selNcAxisSetActPosMode = NcAxisSetActPosMode.Absolute;
        private string ncAxisNewPosDisplayText;
        private string setNcActPosInfo;
        private string setNcActPosErrInfo;
        private bool isSetNcActPosErrToolTipOpen;
        private string deltaPosOffDisplayText;
        private string deltaPosOffErrInfo;
        private bool isDeltaPosOffErrToolTipOpen;
        private string posOffDisplayText;
        private string posOffErrInfo;
        private bool isPosOffErrToolTipOpen;
        /// <summary>
        /// The initial selection; Init replaces it only when TcLogic reports a configured source.
        /// </summary>
        private PositionOffsetMemorySource selectedPosOffsetScource = PositionOffsetMemorySource.CoE_0x20F0_S1;

        /// <summary>
        /// The command flags start as true, so every command is available before the first refresh.
        /// </summary>
        private bool canExcuteCmd = true;
        private bool canExcuteStorePosOffsetCmd = true;
        private bool canExcuteDeletePosOffsetCmd = true;

        private bool activPosOffsetAfterStore = true;
        private bool disablePosOffsetBeforeStore = true;
        #endregion Member Variable
    }
}
