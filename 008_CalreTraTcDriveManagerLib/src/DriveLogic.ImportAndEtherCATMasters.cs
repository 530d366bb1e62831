/*
 * Checks whether a drive module from an imported drive configuration fits a target axis channel,
 * then copies its motor, feedback, brake and load into that channel. It also finds the EtherCAT
 * masters in a TwinCAT system manager tree and collects the drive references below a chosen
 * master. The validation is meant to run before TryImportMD2Axis, which overwrites the channel's
 * block and pushes motor and NC settings through the channel's TwinCAT logic object. Several
 * fields are shared across these methods: the cached path and master pair, the current system
 * manager, the per-drive logic dictionary and the tree-item dictionary. Reset disposes and clears
 * all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Helper.Exchange;
using Privalix.TcDriveCommon.IO;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Helper;
using CalreTra.TcDriveManagerLib.Culture;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {
        #region Validation

        /// <summary>
        /// Returns null when no DC link of md2DM lists selMDDrive, or when sourceInvBlock is null.
        /// Otherwise each failed check returns at once with IsValid false and a localized message,
        /// so only the first mismatch is reported. A motor whose current does not suit the device
        /// does not fail validation; it only adds text to WarningMessage. If all checks pass, the
        /// result is valid and carries the collected warnings.
        /// </summary>
        public VerifyResult ValidateImportMDDrive(DMInverterChannelType drvChn, TcMD2TcDM md2DM, DriveModule selMDDrive, DMInverterChannelTypeBlock sourceInvBlock)
        {
            VerifyResult retVal = null;

            // Collects warning text from the motor current check so it can be attached to the
            // final valid result.
            var warningMsg = string.Empty;

            try
            {
                // Picks the first DC link whose Drives list contains the selected drive; the later
                // checks use its supply type and mains voltage.
                var dclink = md2DM.DcLinks.FirstOrDefault((d) => !(d.Drives.IndexOf(selMDDrive) == -1));
                if (dclink != null)
                {
                    // All device checks run against the root drive of the channel's tree, not
                    // against the channel itself.
                    var rootDrive = IDriveTreeHelper.GetRootDMDrive(drvChn);

                    var tcLogic = GetTwinCATLogic(drvChn);

                    if (rootDrive.IsAxisModule)
                    {
                        // A root drive that needs its own DC link settings only accepts a DC link
                        // whose supply type is 1; any other value rejects the import.
                        if (rootDrive.NeedDCLinkSettings)
                        {
                            if (dclink.SupplyType != 1)
                            {
                                retVal = new VerifyResult();
                                retVal.IsValid = false;
                                retVal.ErrMessage = Strings.A_DC_powersupply_is_needed;
                                return retVal;
                            }
                        }
                        else
                        {
                            // Without its own DC link settings, the axis is fed by a separate
                            // power supply drive. Its mains voltage and supply type must equal the
                            // imported DC link's values. The check is skipped when that drive, its
                            // infeed or its mains data is missing.
                            var powerSupplyDrive = GetPowerSupplyDrive(rootDrive);
                            if (powerSupplyDrive != null && powerSupplyDrive.Infeed != null &&
                                powerSupplyDrive.Infeed.PowerSupplyMains != null)
                            {
                                var pwMains = powerSupplyDrive.Infeed.PowerSupplyMains;

                                if (pwMains.MainVoltage != dclink.UMain.ValueInSI ||
                                    pwMains.PowerSupplyType != (MainSupplyType) dclink.SupplyType)
                                {
                                    retVal = new VerifyResult();
                                    retVal.IsValid = false;
                                    // The message shows both pairs, first the power supply's
                                    // voltage and type, then the DC link's, with the numbers
                                    // formatted in the TwinCAT logic's culture.
                                    retVal.ErrMessage = string.Format(Strings.The_power_supply_voltage_0V_or, pwMains.MainVoltage.ToString(tcLogic.CurrentCulture), pwMains.PowerSupplyType.ToString(), dclink.UMain.ToString(tcLogic.CurrentCulture), ((MainSupplyType) dclink.SupplyType).ToString());
                                    return retVal;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only axis modules can receive an import; any other root drive is
                        // rejected before the motor and feedback are looked at.
                        retVal = new VerifyResult();
                        retVal.IsValid = false;
                        retVal.ErrMessage = Strings.Nonaxis_drive_can_not_be_impor;
                        return retVal;
                    }
                    if (sourceInvBlock != null)
                    {
                        if (sourceInvBlock.Motor != null)
                        {
                            var mtrType = sourceInvBlock.Motor.DatabaseType;

                            if (mtrType != null)
                            {
                                // A motor is linear when it is not rotary, and it passes only when
                                // the TwinCAT logic reports linear synchronous support for this
                                // channel.
                                if (!mtrType.IsRotary && !tcLogic.IsLinearSynMotorSupported(drvChn))
                                {
                                    retVal = new VerifyResult();
                                    retVal.IsValid = false;
                                    retVal.ErrMessage = string.Format(Strings._0_does_not_support_linear_motor, rootDrive.ProductRevision);
                                    return retVal;
                                }

                                if (mtrType.ConstructType == ConstrTypeType.SyncRot || mtrType.ConstructType == ConstrTypeType.SyncRot || mtrType.ConstructType == ConstrTypeType.SyncRot)
                                {
                                    // An empty or missing product revision skips this check. A
                                    // revision that matches either device pattern field rejects
                                    // the synchronous motor.
                                    if (!string.IsNullOrEmpty(rootDrive.ProductRevision) && (Regex.IsMatch(rootDrive.ProductRevision, ELJP70xx) || Regex.IsMatch(rootDrive.ProductRevision, ELJP74xx)))
                                    {
                                        retVal = new VerifyResult();
                                        retVal.IsValid = false;
                                        retVal.ErrMessage = string.Format(Strings._0_does_not_support_synchronous, rootDrive.ProductRevision);
                                        return retVal;
                                    }
                                }
                                else if (mtrType.ConstructType == ConstrTypeType.AsyncRot ||
                                         mtrType.ConstructType == ConstrTypeType.AsyncRot)
                                {
                                    // Asynchronous motors depend only on the TwinCAT logic's
                                    // support check for this channel, not on the revision
                                    // patterns.
                                    if (!tcLogic.IsAsynchronMotorSupported(drvChn))
                                    {
                                        retVal = new VerifyResult();
                                        retVal.IsValid = false;
                                        retVal.ErrMessage = string.Format(Strings._0_does_not_support_asynchronou, rootDrive.ProductRevision);
                                        return retVal;
                                    }
                                }
                                else if (mtrType.ConstructType == ConstrTypeType.SyncRot ||
                                         mtrType.ConstructType == ConstrTypeType.SyncRot)
                                {
                                    if (!string.IsNullOrEmpty(rootDrive.ProductRevision) && !Regex.IsMatch(rootDrive.ProductRevision, ELJP74xx))
                                    {
                                        retVal = new VerifyResult();
                                        retVal.IsValid = false;
                                        retVal.ErrMessage = string.Format(Strings._0_does_not_support_brushless_D, rootDrive.ProductRevision);
                                        return retVal;
                                    }
                                }
                                else if (mtrType.ConstructType == ConstrTypeType.StepperRot ||
                                         mtrType.ConstructType == ConstrTypeType.StepperRot)
                                {
                                    // Stepper motors are accepted only when the revision matches
                                    // the ELJP70xx pattern; an empty revision lets them through.
                                    if (!string.IsNullOrEmpty(rootDrive.ProductRevision) && !Regex.IsMatch(rootDrive.ProductRevision, ELJP70xx))
                                    {
                                        retVal = new VerifyResult();
                                        retVal.IsValid = false;
                                        retVal.ErrMessage = string.Format(Strings._0_does_not_support_stepper_motor, rootDrive.ProductRevision);
                                        return retVal;
                                    }
                                }

                                string currentWarning = string.Empty;
                                // The check is given the DC link's supply type and voltage, not
                                // the power supply drive's, so the current rating is judged
                                // against the imported configuration.
                                if (
                                    !tcLogic.CheckIfMotorCurrentSuitableForDevice(drvChn, sourceInvBlock.Motor,
                                        (MainSupplyType) dclink.SupplyType, dclink.UMain, tcLogic.CurrentCulture,
                                        ref currentWarning))
                                {
                                    warningMsg += currentWarning;
                                }
                            }

                            if (sourceInvBlock.Feedback != null)
                            {
                                // Only the feedback used for commutation is checked; other
                                // feedback entries of the source block are ignored.
                                var fbk =
                                    sourceInvBlock.Feedback.FirstOrDefault(
                                        (f) =>
                                            f.FeedbackUse ==
                                            FeedbackTypeFeedbackUse.Commutation);
                                if (fbk != null)
                                {
                                    var fbkType = fbk.DatabaseType;
                                    if (fbkType != null)
                                    {
                                        if (!fbkType.IsRotary && !tcLogic.IsLinearFeedbackSupported(drvChn, FeedbackTypeFeedbackUse.Commutation))
                                        {
                                            retVal = new VerifyResult();
                                            retVal.IsValid = false;
                                            retVal.ErrMessage = string.Format(Strings._0_does_not_support_linear_feed, rootDrive.ProductRevision);
                                            return retVal;
                                        }

                                        Dictionary<KindType, List<AbsolutePositionInterfaceType>> dicAbsPosInterface;
                                        Dictionary<KindType, List<RelativePositionInterfaceType>> dicRelPosInterface;

                                        // Gets, for this channel, the absolute and relative
                                        // position interfaces that commutation feedback may use,
                                        // each grouped by rotary or linear kind.
                                        tcLogic.GetSupportedFeedbackInterfaces(drvChn, FeedbackTypeFeedbackUse.Commutation, out dicAbsPosInterface, out dicRelPosInterface);

                                        // The feedback's rotary flag picks the dictionary key. For
                                        // example, a linear encoder is looked up under
                                        // Item1Linear.
                                        var kind = fbkType.IsRotary ? KindType.Item0Rotatory : KindType.Item1Linear;

                                        // A feedback without an absolute interface, or a null
                                        // dictionary, skips this check. Otherwise the interface
                                        // must be listed for the feedback's kind, and a missing
                                        // kind key also rejects it.
                                        if (dicAbsPosInterface != null && fbkType.AbsolutePosInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                                        {
                                            if (!dicAbsPosInterface.ContainsKey(kind) ||
                                                (dicAbsPosInterface.ContainsKey(kind) &&
                                                 !dicAbsPosInterface[kind].Contains(fbkType.AbsolutePosInterface)))
                                            {
                                                retVal = new VerifyResult();
                                                retVal.IsValid = false;
                                                retVal.ErrMessage = string.Format(Strings._0_does_not_support_feedback_wi, rootDrive.ProductRevision, fbkType.AbsolutePosInterface);
                                                return retVal;
                                            }
                                        }

                                        // Same rule for the relative interface: Item0Nointerface
                                        // or a null dictionary passes, anything else must appear
                                        // in the list for the kind.
                                        if (dicRelPosInterface != null && fbkType.RelativePosInterface != RelativePositionInterfaceType.Item0Nointerface)
                                        {
                                            if (!dicRelPosInterface.ContainsKey(kind) ||
                                                (dicRelPosInterface.ContainsKey(kind) &&
                                                 !dicRelPosInterface[kind].Contains(fbkType.RelativePosInterface)))
                                            {
                                                retVal = new VerifyResult();
                                                retVal.IsValid = false;
                                                retVal.ErrMessage = string.Format(Strings._0_does_not_support_feedback_wi_1, rootDrive.ProductRevision, fbkType.RelativePosInterface);
                                                return retVal;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (retVal == null)
                        {
                            retVal = new VerifyResult()
                            {
                                IsValid = true,
                                WarningMessage = warningMsg
                            };
                        }
                        else
                        {
                            retVal.WarningMessage += warningMsg;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        #endregion

        #region Import

        /// <summary>
        /// Builds the target block from the source block in four stages: motor, commutation
        /// feedback, brake, then load. Each stage replaces what the block held before. nSucceededTo
        /// counts two events: a motor accepted by SetChannelMotor, and a load import on block 0.
        /// The result is valid only if at least one of them happened. For example, a motor rejected
        /// by SetChannelMotor together with a load on block 1 gives 0, so the result is invalid. An
        /// accepted motor on block 0 with a load gives 2.
        /// </summary>
        VerifyResult TryImportMD2Axis(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, DMInverterChannelTypeBlock sourceInvBlock)
        {
            var retVal = new VerifyResult()
            {
                IsValid = false
            };

            try
            {
                if (drvChannel != null && sourceInvBlock != null)
                {
                    var nSucceededTo = 0;
                    var blknum = sourceInvBlock.Id;
                    var root = IDriveTreeHelper.GetRootDMDrive(drvChannel);
                    // The channel's block list must be set up before the source block's Id is used
                    // as an index into drvChannel.Block.
                    EnsureInitBlocks(drvChannel, root);

                    var invBlock = drvChannel.Block[blknum];

                    if (invBlock != null)
                    {
                        var motorConfig = sourceInvBlock.Motor;
                        var dmFbk = sourceInvBlock.Feedback != null ? sourceInvBlock.Feedback.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation) : null;

                        //Motor importing
                        if (motorConfig != null && motorConfig.DatabaseType != null)
                        {
                            var mtrType = motorConfig.DatabaseType;

                            // Clears the old motor so nothing of it stays next to the imported
                            // one.
                            ResetMotor(tcLogic, drvChannel, blknum, false, false);

                            // A source motor without parameters gets the database defaults for its
                            // type, and the brake parameters are later taken from these.
                            if (motorConfig.DatabaseParameters.Count == 0)
                            {
                                motorConfig.DatabaseParameters = GetDatabaseParameters(mtrType);
                            }

                            // The old commutation feedback is cleared only when a new one can come
                            // in: either the motor type names its own feedback, or the source has
                            // a commutation feedback.
                            if (!string.IsNullOrEmpty(mtrType.MotorfeedbackType) || dmFbk != null)
                            {
                                ResetFeedbeck(tcLogic, drvChannel, blknum, FeedbackTypeFeedbackUse.Commutation, false, false);
                            }

                            // From here on, the target block holds the source block's motor object
                            // itself, not a new one built from it.
                            invBlock.Motor = motorConfig;

                            if (invBlock.Controller != null)
                            {
                                // Asynchronous control data exists only for asynchronous motors.
                                // It is created with the block number when missing and takes the
                                // motor's current control mode. For any other motor it is removed.
                                if (motorConfig.AsynchronAcMotorDatabase != null)
                                {
                                    if (invBlock.Controller.Asynchron == null)
                                    {
                                        invBlock.Controller.Asynchron = new ControllerTypeAsynchron(blknum);
                                    }
                                    invBlock.Controller.Asynchron.ICtrlMode = motorConfig.AsynchronICtrlMode;
                                }
                                else
                                {
                                    invBlock.Controller.Asynchron = null;
                                }
                            }



                            if (mtrType != null)
                            {
                                // In U/f control for asynchronous motors, or sensorless control
                                // for synchronous motors, commutation comes from a simulated
                                // feedback. A real commutation feedback is removed and replaced by
                                // a simulated one with the motor's rotary flag. A simulated one
                                // already in place is kept.
                                if ((motorConfig.AsynchronAcMotorDatabase != null &&
                                     motorConfig.AsynchronICtrlMode == AsynchronDaldaRelMode.UFControl) || (motorConfig.SynchronAcMotorDatabase != null && (motorConfig.SynchronICtrlMode == SynchronDaldaRelMode.Sensorless)))
                                {
                                    var cFbk = invBlock.Feedback.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                                    if(cFbk!= null && !cFbk.IsSimulation)
                                    {
                                        invBlock.Feedback.Remove(cFbk);
                                        cFbk = null;
                                    }
                                    if (cFbk == null)
                                    {
                                        cFbk = new DMFeedbackType() {IsSimulation = true, FeedbackUse = FeedbackTypeFeedbackUse.Commutation, DatabaseType = new FeedbackType() {IsRotary = mtrType.IsRotary}};
                                        invBlock.Feedback.Add(cFbk);
                                    }
                                }
                            }

                            //Feedback importing
                            if (!string.IsNullOrEmpty(mtrType.MotorfeedbackType))
                            {
                                if (mtrType.ConstructType == ConstrTypeType.SyncRot || mtrType.ConstructType == ConstrTypeType.SyncRot)
                                {
                                    // If the block already has a commutation feedback at this
                                    // point, for example the simulated one added above, nothing
                                    // else is imported.
                                    var fbk = invBlock.Feedback.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);

                                    if (fbk == null)
                                    {
                                        // The source block's commutation feedback is used first.
                                        // Otherwise the feedback pool is searched for the first
                                        // data sheet holding a feedback with the motor's feedback
                                        // order code, and a database feedback is built from it.
                                        if (dmFbk != null)
                                        {
                                            dmFbk.FeedbackUse = FeedbackTypeFeedbackUse.Commutation;
                                            invBlock.Feedback.Add(dmFbk);
                                        }
                                        else
                                        {
                                            var fdb =
                                                Pool<FeedbacksDataSheet, FeedbacksPool>.Instance.DataSheetList.FirstOrDefault(
                                                    (d) => d.Feedbacks.FirstOrDefault((f) => f.OrderCode == mtrType.MotorfeedbackType) != null);
                                            if (fdb != null)
                                            {
                                                fbk = new DMFeedbackType(){DataSource = DMDataSource.Database};
                                                fbk.FeedbackUse = FeedbackTypeFeedbackUse.Commutation;
                                                fbk.DatabaseType = fdb.Feedbacks.FirstOrDefault((f) => f.OrderCode == mtrType.MotorfeedbackType);
                                                fbk.DatabaseParameters = GetFeedbackDatabaseParameters(mtrType.MotorfeedbackType);
                                                invBlock.Feedback.Add(fbk);
                                            }
                                        }
                                    }
                                }
                            }

                                //Brake importing
                            if (mtrType.HasBrake)
                            {
                                // The brake is described from the motor type, and its parameters
                                // are taken from the motor's database parameters.
                                DSBrakeType fromDB = new DSBrakeType(mtrType);
                                DMBrakeType tempConfig = new DMBrakeType();
                                tempConfig.DatabaseType = fromDB;
                                tempConfig.DatabaseParameters = GetBrakeDatabaseParameters(motorConfig.DatabaseParameters);

                                var param = tempConfig.DatabaseParameters.FirstOrDefault((p) => p.Name == DataNameType.BrakeType);
                                // HoldingBrake is the default. A BrakeType parameter that reads as
                                // a number replaces it, cast straight to the enum; a missing or
                                // unreadable parameter keeps the default.
                                var tp = BrakeTypeType.HoldingBrake;

                                if (param != null && param.Data != null)
                                {
                                    var dbl = DMUtil.GetDoubleValue(param.Data);

                                    if (dbl.HasValue)
                                    {
                                        tp = (BrakeTypeType) dbl.Value;
                                    }
                                }
                                
                                fromDB.BrakeType = tp;
                                invBlock.Brake = tempConfig;
                            }
                            else
                            {
                                // A motor without a brake also removes any brake the block had
                                // before.
                                invBlock.Brake = null;
                            }
                           

                            if (tcLogic != null)
                            {
                                MainSupplyType supplyType = MainSupplyType.NONE;
                                double uMain = 0;
                                // Reads the channel's supply voltage and type. The voltage is
                                // passed on in volts, next to the separate effective voltage used
                                // for motor control.
                                GetPowerSupplySettings(drvChannel, ref uMain, ref supplyType, true);

                                MDDouble uCtrlMode = GetEffectiveUmainForMotorControl(drvChannel);

                                var nMtrUpdResult = tcLogic.SetChannelMotor(drvChannel, blknum, supplyType, new MDDouble(uMain, new VoltageUnit(VoltageUnit.VoltageUnitEnum.volt)), uCtrlMode);

                                // A return value of 0 from SetChannelMotor means success. Only
                                // then is the root drive saved and the import counted; any other
                                // value is reported as an error.
                                if (nMtrUpdResult == 0)
                                {
                                    SaveAndStore(root, null, true, false);
                                    WriteReport(string.Format(Strings.Succeeded_to_import_motor_0, mtrType.OrderCode), ReportType.Information, GetReportSrc(drvChannel), false);
                                    nSucceededTo++;
                                }
                                else
                                {
                                    WriteReport(string.Format(Strings.Failed_to_import_motor_0, mtrType.OrderCode), ReportType.Error, GetReportSrc(drvChannel), false);
                                }
                            }
                        }

                        //Load importing
                        if (sourceInvBlock.Load != null)
                        {
                            // The target load is recreated when it is missing or when its motor is
                            // rotary on one side and linear on the other, so that CopyTo always
                            // gets a load of the matching kind.
                            if (invBlock.Load == null || invBlock.Load.IsMotorRotary != sourceInvBlock.Load.IsMotorRotary)
                            {
                                invBlock.CreateLoad(sourceInvBlock.Load.IsMotorRotary, sourceInvBlock.Load.IsOnlyLinearMoveAllowed);
                            }
                            sourceInvBlock.Load.CopyTo(invBlock.Load);

                            // The result of AdjustLoad becomes the returned object. Its IsValid is
                            // later overwritten from the success count, but its other fields stay.
                            retVal = AdjustLoad(root, invBlock, false);

                            tcLogic.SetDriveParaWithDMPara(drvChannel, invBlock.Load);

                            // Only block 0 updates and saves the NC axis configuration. It counts
                            // as a success even when no configuration comes back.
                            if (blknum == 0)
                            {
                                var ncAxisConfig = tcLogic.UpdateNcAxisDefWrapperConfig(drvChannel, blknum, GetEffectiveUmainForMotorControl(drvChannel), true, 1.0).Item1;
                                if (ncAxisConfig != null)
                                {
                                    tcLogic.SaveNcParameter(drvChannel, ncAxisConfig, null);
                                }
                                nSucceededTo++;
                            }
                        }
                    }

                    retVal.IsValid = nSucceededTo > 0;

                    return retVal;
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }

        /// <summary>
        /// Returns null when the option check fails. Otherwise the temperature switch is always
        /// offered, and KTY83110 is offered unless the order code matches AL38, two word
        /// characters, a dash, four more and -0000. For example, "AL3812-0001-0000" gives only the
        /// switch, while "AL2412-0001-0000" gives both. Each value comes with its XML enum name.
        /// </summary>
        public static Dictionary<TempSensorTypeEnum, string> GetALTemperatureSensorTypes(DSMotorType dsmotor)
        {
            if (IsALTempSensorOptionAvailable(dsmotor))
            {
                var retVal = new Dictionary<TempSensorTypeEnum, string>();

                retVal.Add(TempSensorTypeEnum.Item2Temperatureswitch, DMUtil.GetXmlEnumName(TempSensorTypeEnum.Item2Temperatureswitch));
                if(!Regex.IsMatch(dsmotor.OrderCode, "^AL38\\w{2}-\\w{4}-0000"))
                {
                    retVal.Add(TempSensorTypeEnum.Item3KTY83110, DMUtil.GetXmlEnumName(TempSensorTypeEnum.Item3KTY83110));
                }
                
                return retVal;
            }

            return null;
        }


        /// <summary>
        /// True only for linear motors whose vendor is "Privalix", compared without regard to case,
        /// and whose order code matches ^AL, four word characters, a dash, four more, then -0000.
        /// For example, "AL2412-0001-0000" qualifies. Codes starting with "AL8" never qualify, even
        /// if they match.
        /// </summary>
        public static bool IsALTempSensorOptionAvailable(DSMotorType dsmotor)
        {
            if (dsmotor != null && !dsmotor.IsRotary)
            {
                if (!string.IsNullOrEmpty(dsmotor.OrderCode) && string.Compare(dsmotor.VendorName, "Privalix", true) == 0)
                {
                    if (dsmotor.OrderCode.StartsWith("AL8"))
                    {
                        return false;
                    }
                    else if (Regex.IsMatch(dsmotor.OrderCode, "^AL\\w{4}-\\w{4}-0000"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Connection

        /// <summary>
        /// Each system manager configuration is disposed together with its entry in dicSysManNcCnc.
        /// The two collections are cleared only after the loop, so every entry can still be looked
        /// up while it is disposed. Then the current system manager, the cached EtherCAT master and
        /// every per-drive TwinCAT logic object are disposed, and the cached pair goes back to an
        /// empty path with no master.
        /// </summary>
        public void Reset()
        {
            foreach (var ncCncMcConfig in sysmanList)
            {
                var brdLv1 = dicSysManNcCnc.ContainsKey(ncCncMcConfig) ? dicSysManNcCnc[ncCncMcConfig] : null;
                if (brdLv1 != null)
                {
                    brdLv1.Dispose();
                }
                ncCncMcConfig.Dispose();
            }
            sysmanList.Clear();
            dicSysManNcCnc.Clear();

            if (currentSysman != null)
            {
                currentSysman.Dispose();
                currentSysman = null;
            }

            if (tcFullPathEtherCATMasterPair.Value != null)
            {
                tcFullPathEtherCATMasterPair.Value.Dispose();
            }

            tcFullPathEtherCATMasterPair = new KeyValuePair<string, TcSmTreeItem>(string.Empty, null);

            if (dicDMDriveTcLogic != null)
            {
                foreach (var tl in dicDMDriveTcLogic.Values)
                {
                    tl.Dispose();
                }
            }
            dicDMDriveTcLogic.Clear();

            ResetDicTcSmTreeItemTreeItem();
        }
        /// <summary>
        /// A repeated call with the same path returns the cached master without looking at the tree
        /// again. Otherwise the project's first drive reference decides: the master returned is the
        /// first one whose '^'-separated path is a strict prefix of that drive's IoItemPathName.
        /// Only a match is cached. An empty path, no drive references, no match or any exception
        /// gives null.
        /// </summary>
        public TcSmTreeItem GetSelectedEtherCATMaster(string tcfullpath)
        {
            try
            {
                if (!string.IsNullOrEmpty(tcfullpath))
                {
                    if (tcFullPathEtherCATMasterPair.Key == tcfullpath)
                    {
                        return tcFullPathEtherCATMasterPair.Value;
                    }
                    else
                    {
                        List<TcSmTreeItem> etherCATMasters = GetEtherCATMasters(tcfullpath);
                        if (etherCATMasters != null && DMProj != null && DMProj.DriveRefs != null && DMProj.DriveRefs.Count > 0)
                        {
                            var drivename = DMProj.DriveRefs.First().Data?.TcLink?.IoItemPathName;

                            if (!string.IsNullOrEmpty(drivename))
                            {
                                var drvPathSections = drivename.Split('^');

                                if (drvPathSections != null)
                                {
                                    var emitem =
                                        etherCATMasters.FirstOrDefault(
                                            (e) =>
                                            {
                                                var pthSections = e.PathName.Split('^');
                                                // The drive path must have more sections than the
                                                // master path, so a master is never matched by its
                                                // own path. For example, master "A^B" matches drive
                                                // "A^B^C^D", but not "A^B" or "A^X^C".
                                                if (pthSections != null && drvPathSections.Length > pthSections.Length)
                                                {
                                                    int i = 0;
                                                    foreach (var pthSec in pthSections)
                                                    {
                                                        if (pthSec != drvPathSections[i])
                                                        {
                                                            return false;
                                                        }
                                                        i++;
                                                    }
                                                    return true;
                                                }
                                                return false;
                                            });

                                    if (emitem != null)
                                    {
                                        tcFullPathEtherCATMasterPair = new KeyValuePair<string, TcSmTreeItem>(tcfullpath,
                                            emitem);
                                        return emitem;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// The path and master are stored as the cached pair even when the master is null. The
        /// system manager is fetched only if none is held yet. The tree-item dictionary is rebuilt
        /// from this master before the search so lookups refer to the current tree. A null master
        /// gives an empty list.
        /// </summary>
        public List<DriveRefType> GetDriveRefsFromTwinCATEtherCATMaster(string tcfullpath, TcSmTreeItem etherCATMaster, bool resumeDMDriveData)
        {
            tcFullPathEtherCATMasterPair = new KeyValuePair<string, TcSmTreeItem>(tcfullpath, etherCATMaster);

            var drvDefs = new List<DriveRefType>();
            int nSortId = 0;
            if (etherCATMaster != null)
            {
                if (currentSysman == null)
                {
                    currentSysman = GetTcSysManager(tcfullpath);
                }

                ResetDicTcSmTreeItemTreeItem();
                FillDictTcSmTreeItemTreeItem(etherCATMaster);

                // nSortId starts at 0 and goes up by one for each drive reference found, so the
                // references are numbered in the search's depth-first order.
                SearchInTcSmTreeItem(tcfullpath, drvDefs, ref nSortId, etherCATMaster, resumeDMDriveData);

                drvDefs = CheckAndArrangeDrvRefsForMDxxxx(drvDefs);
            }
            return drvDefs;
        }

        /// <summary>
        /// If no reference matches the MD6xxx or MD8xxx patterns, the list is returned unchanged.
        /// Otherwise MD6xxx references stay at the top level. Other references are placed as
        /// children under the MD6xxx found nearest through the physical address of their previous
        /// port, and references with no such MD6xxx stay at the top level. Children are added to
        /// the same objects that appear in the result, so the top-level order follows the input
        /// order.
        /// </summary>
        List<DriveRefType> CheckAndArrangeDrvRefsForMDxxxx(List<DriveRefType> drvDefs)
        {
            if (drvDefs?.FirstOrDefault((p)=>Regex.IsMatch(p.Data.ProductRevision, MD6xxx) || Regex.IsMatch(p.Data.ProductRevision, MD8xxx))!=null)
            {
                var retVal = new List<DriveRefType>();
                foreach (var drvRef in drvDefs)
                {
                    if (Regex.IsMatch(drvRef.Data.ProductRevision, MD6xxx))
                    {
                        retVal.Add(drvRef);
                    }
                    else
                    {
                        var md6000Item = LookupNearestMD6xxx(drvRef.Data.TcLink.SelectedPreviousPort.PhysAddr);
                        if (md6000Item.Key != null)
                        {
                            var md6000 = drvDefs.FirstOrDefault((p) => p.Data.TcLink.IoItemPathName == md6000Item.Value.PathName);
                            if (md6000 != null)
                            {
                                md6000.Items.Add(drvRef);
                                drvRef.Parent = md6000;
                            }
                        }
                        else
                        {
                            retVal.Add(drvRef);
                        }
                    }
                }
                return retVal;
            }

            return drvDefs;
        }

        /// <summary>
        /// Returns an empty list when the first fixed tree lookup finds nothing. Otherwise it
        /// collects masters found under the device root.
        /// </summary>
        public List<TcSmTreeItem> GetEtherCATMasters(string tcfullpath)
        {
            var ehterCATMasterIds = new List<TcSmTreeItem>();

            var sysman = GetTcSysManager(tcfullpath);

            if (sysman.LookupTreeItem("TIIC") == null)
            {
                return ehterCATMasterIds;
            }

            var deviceRoot = sysman.LookupTreeItem("TIID");

            if (deviceRoot != null)
            {
                SearchForEtherCAT(ehterCATMasterIds,  deviceRoot);
            }

            return ehterCATMasterIds;
        }

        /// <summary>
        /// Walks the tree depth first. A child with ItemSubType 111 is collected, and the walk does
        /// not go below it. A child with type 0 and subtype -1 is searched further. Any other
        /// child, and everything below it, is skipped.
        /// </summary>
        void SearchForEtherCAT(List<TcSmTreeItem> ehterCATMasters, TcSmTreeItem deviceRoot)
        {
            var childs = deviceRoot.GetChilds();
            foreach (var child in childs)
            {
                if (child.ItemSubType == 111)
                {
                    ehterCATMasters.Add(child);
                }
                else if (child.ItemType == 0 && child.ItemSubType == -1) //device level
                {
                    SearchForEtherCAT(ehterCATMasters, child);
                }
            }
        }

        /// <summary>
        /// Walks the terminal tree depth first. A supported drive that yields a reference is added,
        /// and its children are not searched. A supported item that yields no reference, and any
        /// unsupported item, is searched further. nSortId is passed by reference so numbering
        /// continues across every level of the walk.
        /// </summary>
        void SearchInTcSmTreeItem(string tcfullpath, List<DriveRefType> drvDefs, ref int nSortId, TcSmTreeItem term, bool resumeDMDriveData)
        {
            var childs = term.GetChilds();

            foreach (var child in childs)
            {
                if (IsDM2SupportedDriveType(child))
                {
                    var driveRef = GetDriveRef(tcfullpath, nSortId, child, resumeDMDriveData);
                    if (driveRef != null)
                    {
                        drvDefs.Add(driveRef);
                        nSortId++;
                    }
                    else
                    {
                        SearchInTcSmTreeItem(tcfullpath, drvDefs, ref nSortId, child, resumeDMDriveData);
                    }
                }
                else
                {
                    SearchInTcSmTreeItem(tcfullpath, drvDefs, ref nSortId, child, resumeDMDriveData);
                }
            }
        }
        #endregion
    }


}
