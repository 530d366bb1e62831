/*
 * Checks a synchronous AC motor's voltage limits against the drive and application, and reads a
 * channel's motor, brake or feedback type from the device through TwinCATLogic. It finds a drive's
 * power supply by following previous-port links in the drive tree, with a fallback to the parent
 * chain of drive references. It decides whether a parameter or PDO is shown in the UI, with
 * separate rules for AX8000, EL7 and AX5000 helpers and for drive, device or channel nodes. It
 * also adds parameters, optionally after copying a chosen value into SetValue, to
 * tcLogic.Startuplist. Duplicate entries are dropped first, and the list is saved only when a
 * command was created or updated.
 */
using Privalix.TcDriveCommon.Unit;

using CalreTra.TcBaseData;

using NameType = CalreTra.TcBaseData.NameType;

using CalreTra.TcDriveBase;

using CalreTra.TcDriveBase.Models;

using CalreTra.TcDriveManagerLib.Culture;

using System;


using System.Collections.Generic;


using System.Globalization;


using System.Linq;

using System.Runtime.CompilerServices;

using System.Text;

using System.Text.RegularExpressions;

using System.Threading.Tasks;



namespace CalreTra.TcDriveManagerLib

{
    public partial class DriveLogic

    {

        /// <summary>
        /// Collects error and warning lines in two builders and derives the result from them. Only
        /// error lines make the result invalid; a warning alone leaves IsValid true. A null
        /// driveModel or a null voltage value skips only its own check. A null motor model returns
        /// an invalid result carrying ERR_DRIVELOGIC_NoSynchronAcMotorModel.
        /// </summary>
        public static VerifyResult CheckIfMotorMaxDcLinkgVoltageSuitable(SynchronAcMotorModel synAcMotorModel, DriveModuleModel driveModel, MDDouble appMaxDcLinkVoltage, CultureInfo culture)

        {

            

            if (synAcMotorModel != null)

            {

                VerifyResult res = new VerifyResult();



                StringBuilder errorSb = new StringBuilder();

                StringBuilder warningSb = new StringBuilder();



                // check max Dclink

                if (synAcMotorModel.MaxDcLinkVoltage != null && appMaxDcLinkVoltage != null && (Math.Round(synAcMotorModel.MaxDcLinkVoltage.ValueInSI) < Math.Round(appMaxDcLinkVoltage.ValueInSI)))

                {

                    // The comparison rounds both values to whole volts, so a motor at 599.6 V
                    // against an application at 600.4 V compares 600 with 600 and passes. The
                    // message prints the unrounded values with two decimals in the caller's
                    // culture.
                    errorSb.AppendLine(string.Format(Strings.The_motor_0_has_a_max_Dclink_v, synAcMotorModel.OrderCode, synAcMotorModel.MaxDcLinkVoltage.ValueInSI.ToString("F2",culture), appMaxDcLinkVoltage.ValueInSI.ToString("F2", culture)));

                    errorSb.AppendLine(Strings.Therefore_the_motor_can_be_dam);

                }



                // check max Umains compatibility

                if (synAcMotorModel.MaxRmsUmain != null && driveModel != null && driveModel.AllowedMaxNomDcLink != null && driveModel.AllowedMinNomDcLink != null)

                {

                    // Converts the drive's allowed nominal DC-link voltages to RMS mains voltages
                    // by dividing by √2 and rounding. For example, 848 V / 1.41421 = 599.6, which
                    // rounds to 600.
                    double driveMaxRmsVolgage = Math.Round(driveModel.AllowedMaxNomDcLink.ValueInSI / Math.Sqrt(2));

                    double driveMinRmsVolgage = Math.Round(driveModel.AllowedMinNomDcLink.ValueInSI / Math.Sqrt(2));



                    // Rounded to whole volts like the drive limits, so all three values compare on
                    // the same integer grid.
                    double motorMaxRmsUmain = Math.Round(synAcMotorModel.MaxRmsUmain.ValueInSI);



                    // A motor mains limit below the drive's minimum is an error. Above the drive's
                    // maximum it is only a warning. A limit between the two bounds, inclusive,
                    // adds nothing.
                    if (motorMaxRmsUmain < driveMinRmsVolgage)

                    {

                        // These values are already rounded, so "F2" prints them with zero
                        // decimals, for example 600.00 under a culture that uses a dot.
                        errorSb.AppendLine(string.Format(Strings.The_motor_0_has_a_max_Umains_v, synAcMotorModel.OrderCode, motorMaxRmsUmain.ToString("F2", culture), driveMinRmsVolgage.ToString("F2", culture)));

                        errorSb.AppendLine(Strings.Therefore_the_motor_can_be_dam_1);

                    }



                    if (motorMaxRmsUmain > driveMaxRmsVolgage)

                    {

                        // Goes to the warning builder, so this case never affects IsValid.
                        warningSb.AppendLine(string.Format(Strings.The_motor_0_has_a_max_Dclink_v_1, synAcMotorModel.OrderCode, motorMaxRmsUmain.ToString("F2", culture), driveMaxRmsVolgage.ToString("F2", culture)));

                        warningSb.AppendLine(Strings.Therefore_the_full_motor_capac);

                    }

                }



                // IsValid is true exactly when no error line was appended, because an untouched
                // StringBuilder yields an empty string.
                res.ErrMessage = errorSb.ToString();

                res.IsValid = string.IsNullOrEmpty(res.ErrMessage);



                // May hold text even when IsValid is true. Callers must read it separately.
                res.WarningMessage = warningSb.ToString();



                return res;

            }



            // Reached only when synAcMotorModel is null. WarningMessage stays at the VerifyResult
            // default.
            return new VerifyResult() { IsValid = false, ErrId = ERR_DRIVELOGIC_NoSynchronAcMotorModel, ErrMessage = Strings.No_synchron_AC_motor_model };

        }



         /// <summary>
         /// Returns null when the channel is null, the requested block slot is null, or tcLogic is
         /// null. Otherwise it returns whatever the device read yields, which may itself be null.
         /// </summary>
         public async Task<DMMotorType> TryGetMotorTypeFromDrive(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, WhichValue whichValue)

        {

            if (drvChannel != null)

            {

                TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvChannel);

                // Runs before Block[nBlock] is read below, so the lookup sees the blocks as
                // initialised for this channel and its root drive.
                EnsureInitBlocks(drvChannel, rootDrv);

                

                if (drvChannel.Block[nBlock] != null && tcLogic != null)

                {

                    // A fresh offline parameter list is fetched on each call and passed to the
                    // device read along with whichValue.
                    var paralist = tcLogic.GetOfflineParameterlist();



                    return await tcLogic.TryGetChannelMotorFromDevice(drvChannel, nBlock, paralist, whichValue);

                }

            }



            return null;

        }



        /// <summary>
        /// Same guard and call order as TryGetMotorTypeFromDrive, but reads the motor brake of the
        /// channel's block.
        /// </summary>
        public async Task<DMBrakeType> TryGetMotorBrakeFromDrive(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, WhichValue whichValue)

        {

            if (drvChannel != null)

            {

                TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvChannel);

                // Block initialisation must come before the Block[nBlock] check, as in the motor
                // lookup.
                EnsureInitBlocks(drvChannel, rootDrv);

                

                if (drvChannel.Block[nBlock] != null && tcLogic != null)

                {

                    var paralist = tcLogic.GetOfflineParameterlist();



                    return await tcLogic.TryGetChannelMotorBrakeFromDrive(drvChannel, nBlock, paralist, whichValue);

                }

            }



            return null;

        }



        /// <summary>
        /// Same pattern as the motor and brake lookups. feedbackUse is passed through to choose
        /// which feedback of the block is read.
        /// </summary>
        public async Task<DMFeedbackType> TryGetFeedTypeFromDrive(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, FeedbackTypeFeedbackUse feedbackUse, WhichValue whichValue)

        {

            if (drvChannel != null)

            {

                TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvChannel);

                EnsureInitBlocks(drvChannel, rootDrv);



                if (drvChannel.Block[nBlock] != null && tcLogic != null)

                {

                    var paralist = tcLogic.GetOfflineParameterlist();



                    return await tcLogic.TryGetChannelFeedbackFromDevice(drvChannel, nBlock, paralist, feedbackUse, whichValue);

                }

            }



            return null;

        }



        /// <summary>
        /// Tries the previous-port chain first. Only if that yields null does it look up the drive
        /// reference for drvTree and walk up its parents to the first node whose data is a
        /// parameterizable power supply.
        /// </summary>
        public TcDMDrive GetPowerSupplyDrive(IDriveTree drvTree)

        {

            var pSupplyDrv = GetPowerSupplyDriveBaseOnPreviousPort(drvTree);



            if (pSupplyDrv == null)

            {

               var drvRef = LookupDriveRef(drvTree);



                // Moves to Parent while the current node has data that is not a parameterizable
                // power supply. A node with null Data also stops the walk.
                while (drvRef != null && (drvRef.Data != null && (!drvRef.Data.IsPowerSupply || !drvRef.Data.IsParameterizable)))

                    drvRef = drvRef.Parent;



                // Re-checked because the loop also ends on a null reference or null Data. In those
                // cases the result stays null.
                if (drvRef != null && drvRef.Data != null && drvRef.Data.IsPowerSupply && drvRef.Data.IsParameterizable)

                    pSupplyDrv = drvRef.Data;

            }

                

            return pSupplyDrv;

        }



        // return null, otherwise return a power supply driver

        TcDMDrive GetPowerSupplyDriveBaseOnPreviousPort(IDriveTree drvTree)

        {

            // Recursive. The root drive of drvTree qualifies by itself, or else the drive
            // reference at its selected previous port is looked up and the search repeats from
            // that drive's data. Returns null for a null tree or root, a missing link or previous
            // port, a drive linked to itself, or a previous port with no matching drive reference.
            if (drvTree != null)

            {

                var rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);



                if (rootDrv != null)

                {

                    // Two ways to qualify: a parameterizable power supply, or an axis module that
                    // needs DC-link settings.
                    if ((rootDrv.IsPowerSupply && rootDrv.IsParameterizable) ||

                        // there are some Axis Module of AX5000 series can be treated as Power Supply

                        (rootDrv.IsAxisModule && rootDrv.NeedDCLinkSettings))

                    {

                        // itself can be seemed as Power Supply

                        return rootDrv;

                    }

                    else if (rootDrv.TcLink != null && rootDrv.TcLink.SelectedPreviousPort != null)

                    {

                        // check to see if drive self connect to itself

                        if (rootDrv.TcLink.Info != null && rootDrv.TcLink.Info.PhysAddr == rootDrv.TcLink.SelectedPreviousPort.PhysAddr)

                            return null;



                        // check to see if it is AX8000

                        DriveRefType drvRef = null;

                        // MD6xxx and MD8xxx are patterns matched against ProductRevision. For a
                        // match, the reference is found through the nearest MD6xxx box at the
                        // previous port's address, using that box's slave address and Disabled
                        // flag. Otherwise the previous port's address and the root drive's own
                        // Disabled flag are used directly.
                        if (Regex.IsMatch(rootDrv.ProductRevision, MD6xxx) || Regex.IsMatch(rootDrv.ProductRevision, MD8xxx)) //  AX8000 supports MD6 and MD8, there is no need to compare ProductionClassifier here

                        {

                            // A null Key means no box was found, and drvRef stays null.
                            var res = LookupNearestMD6xxx(rootDrv.TcLink.SelectedPreviousPort.PhysAddr);



                            if (res.Key != null)

                            {

                                var box = res.Value;

                                if (box?.EtherCAT?.Slave?.Info != null)

                                {

                                    // DMProj.DriveRefs is the project-wide reference list that
                                    // both branches search.
                                    drvRef = LookupDriveRef(DMProj.DriveRefs, box.EtherCAT.Slave.Info.PhysAddr, box.Disabled);

                                }

                            }

                        }

                        else  // others, then compare the PhysAddr

                        {

                            drvRef = LookupDriveRef(DMProj.DriveRefs, rootDrv.TcLink.SelectedPreviousPort.PhysAddr, rootDrv.Disabled);

                        }





                        if (drvRef?.Data != null)

                        {

                            // The found upstream drive is tested the same way: it is returned if
                            // it qualifies, or the search follows its own previous port.
                            return (GetPowerSupplyDriveBaseOnPreviousPort(drvRef.Data));

                        }

                    }

                }

            }

            // Reached when drvTree or its root is null, or when the root neither qualifies nor has
            // a previous port.
            return null;

        }



        /// <summary>
        /// Starts visible and only narrows inside the matching branches. The result stays true when
        /// ProductRevision is empty, the helper is null, the parameter is neither CoE nor SoE, or
        /// the helper family does not match the parameter type. drvData must not be null, because
        /// its ProductRevision is read first.
        /// </summary>
        public static bool CheckParaUIVisible(ParaData para, IDriveTree driveTree, TcDMDrive drvData, TwinCATLogic tcLogic, bool isShowOnlyCurrent,

                ParaUIVisibleFilterOption paraUIVisibleFilter, uint? selectedModuleIdent, string selectedSlotName, int? selParaSet = null, int? selGroupId = null

                )

        {

            var isVisible = true;



            // Stays 0 for drive and device nodes. It is used for AX8000 slot-group matching and
            // for the channel-specific read-only checks of SoE parameters.
            var chn = 0;

            if (driveTree is DMInverterChannelType)

                chn = ((DMInverterChannelType)driveTree).ChnId;



            if (!string.IsNullOrEmpty(drvData.ProductRevision))

            {

                if (tcLogic?.TcDriveHelper != null)

                {

                    if (para is CoEData)

                    {

                        // for axis modules

                        var coeData = (CoEData)para;



                        // ax8000

                        if (tcLogic.TcDriveHelper is AX8000TcHelper)

                        {

                            // With show-only-current, a SlotGroupId maps to tree levels: channel n
                            // matches group n+1, and device or drive matches group 0. For example,
                            // a channel with ChnId 1 shows only SlotGroupId 2. Other node types
                            // stay visible.
                            if (isShowOnlyCurrent)

                            {

                                if (coeData.SlotGroupId != null)

                                {

                                    if (driveTree is DMInverterChannelType)

                                        isVisible = chn + 1 == coeData.SlotGroupId && coeData.SlotGroupId != null;

                                    else if (driveTree is DMInverterTypeDevice)

                                        isVisible = 0 == coeData.SlotGroupId && coeData.SlotGroupId != null;

                                    else if (driveTree is TcDMDrive)

                                        isVisible = coeData.SlotGroupId.Value == 0;

                                }

                                else

                                {

                                    // A parameter without a slot group is shown on drive and
                                    // device nodes and hidden on channel nodes.
                                    isVisible = driveTree as DMInverterChannelType == null;

                                }

                            }

                            else

                            {

                                isVisible = true;

                            }



                            // OnlyReadOnly keeps read-only parameters; OnlyWritable keeps writable
                            // ones. The item scans then refine this. Under OnlyReadOnly a
                            // parameter stays only if all its items are read-only. Under
                            // OnlyWritable a read-only parameter comes back if any item is
                            // writable. Each item must be a CoEDataItem, or the cast throws.
                            if (isVisible && paraUIVisibleFilter != ParaUIVisibleFilterOption.WritableAndReadOnly)

                            {

                                isVisible = (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly && coeData.IsReadOnly) ||

                                    (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable && !coeData.IsReadOnly);



                                if (isVisible && paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly)  // visiable if items if is readonly

                                {

                                    foreach (var item in coeData.Items)

                                    {

                                        var coeDataItem = (CoEDataItem)item;

                                        if (!coeDataItem.IsReadOnly)

                                        {

                                            isVisible = false;

                                            break;

                                        }

                                    }

                                }

                                else if (!isVisible && paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable)    // visiable if items if is writable

                                {

                                    foreach (var item in coeData.Items)

                                    {

                                        var coeDataItem = (CoEDataItem)item;

                                        if (!coeDataItem.IsReadOnly)

                                        {

                                            isVisible = true;

                                            break;

                                        }

                                    }

                                }

                            }



                            // Applied only to still-visible parameters. A set module ident
                            // requires an equal ModuleIndent, and a non-empty slot name must match
                            // SlotName through NameType.HasName.
                            if (isVisible)

                            {

                                // further filtering, select module, select slot

                                if (selectedModuleIdent != null)

                                    isVisible = coeData.ModuleIndent != null && coeData.ModuleIndent.Value == selectedModuleIdent.Value;



                                if (isVisible && !string.IsNullOrEmpty(selectedSlotName))

                                    isVisible = NameType.HasName(coeData.SlotName, selectedSlotName);

                            }

                        }

                        // el7 series

                        else if (tcLogic.TcDriveHelper is EL7TcDriveHelperBase)

                        {

                            // EL7 derives the group from the parameter Index through the helper.
                            // The drive node shows every group, the device shows group 0, and
                            // channel n shows group n+1. isShowOnlyCurrent and the module and slot
                            // filters are not consulted here.
                            int group = EL7TcDriveHelperBase.GetParameterGroupId(tcLogic, coeData.Index);



                            if (driveTree is TcDMDrive)

                            {

                                isVisible = true;

                            }

                            else if (driveTree is DMInverterTypeDevice)

                            {

                                isVisible = group == 0;

                            }

                            else if (driveTree is DMInverterChannelType)

                            {

                                isVisible = group == ((DMInverterChannelType)driveTree).ChnId + 1;

                            }



                            // Same read-only/writable filtering and item scans as in the AX8000
                            // branch.
                            if (isVisible && paraUIVisibleFilter != ParaUIVisibleFilterOption.WritableAndReadOnly)

                            {

                                isVisible = (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly && coeData.IsReadOnly) ||

                                    (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable && !coeData.IsReadOnly);



                                if (isVisible && paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly)  // visiable if items if is readonly

                                {

                                    foreach (var item in coeData.Items)

                                    {

                                        var coeDataItem = (CoEDataItem)item;

                                        if (!coeDataItem.IsReadOnly)

                                        {

                                            isVisible = false;

                                            break;

                                        }

                                    }

                                }

                                else if (!isVisible && paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable)    // visiable if items if is writable

                                {

                                    foreach (var item in coeData.Items)

                                    {

                                        var coeDataItem = (CoEDataItem)item;

                                        if (!coeDataItem.IsReadOnly)

                                        {

                                            isVisible = true;

                                            break;

                                        }

                                    }

                                }

                            }

                        }

                    }

                    // for other drvs

                    else if (para is SoEData)

                    {

                        // Only AX5000 helpers narrow SoE parameters. Other helper types leave them
                        // visible.
                        var soeData = para as SoEData;



                        if (tcLogic.TcDriveHelper is AX5000TcHelper)

                        {

                            // Revisions starting with AX5021 show every parameter at every level.
                            // Other revisions show device parameters on drive and device nodes and
                            // channel parameters on channel nodes.
                            if (Regex.IsMatch(drvData.ProductRevision, "^AX5021"))

                            {

                                isVisible = true;

                            }

                            else

                            {

                                if (driveTree is TcDMDrive || driveTree is DMInverterTypeDevice)

                                    isVisible = soeData.IsDeviceParameter;

                                else if (driveTree is DMInverterChannelType)

                                    isVisible = !soeData.IsDeviceParameter;

                            }



                            if (isVisible && paraUIVisibleFilter != ParaUIVisibleFilterOption.WritableAndReadOnly)

                            {

                                // Read-only state is asked per channel using chn. Unlike CoE,
                                // there is no scan of sub-items.
                                isVisible = (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly && soeData.IsReadOnly(chn)) ||

                                    (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable && !soeData.IsReadOnly(chn));

                            }



                            if (isVisible && selParaSet != null)

                            {

                                var ps = selParaSet.Value;

                                // The parameter set is taken from bits 12–14 of Index, giving 0–7.
                                // For example, Index 0x1023 gives (0x1023 & 0x7000) >> 12 = 1, so
                                // it shows only when selParaSet is 1.
                                isVisible = ((soeData.Index & 0x7000) >> 12) == ps;

                            }



                            if (isVisible && selGroupId != null && soeData.Groups != null)

                            {

                                var gId = selGroupId.Value;



                                // Visible when any group's Enum equals the selected id. With
                                // Groups null, this filter is skipped and the parameter stays
                                // visible.
                                isVisible = soeData.Groups.FirstOrDefault(g => g.Enum == gId) != null;

                            }

                        }

                    }

                }

            }



            return isVisible;

        }



        /// <summary>
        /// Starts visible and narrows per helper family. drvData must not be null. AX8000 mirrors
        /// the parameter slot-group rules, except that drive and device nodes both need group 0.
        /// </summary>
        public static bool CheckPdoUIVisible(DMPdoType dmpdo, IDriveTree driveTree, TcDMDrive drvData, TwinCATLogic tcLogic, bool isShowOnlyCurrent,

                ParaUIVisibleFilterOption paraUIVisibleFilter, uint? selectedModuleIdent, string selectedSlotName)

        {

            var isVisible = true;



            if (!string.IsNullOrEmpty(drvData.ProductRevision))

            {

                if (tcLogic?.TcDriveHelper != null)

                {

                    if (tcLogic.TcDriveHelper is AX8000TcHelper)

                    {

                        var chn = 0;



                        if (driveTree is DMInverterChannelType)

                            chn = ((DMInverterChannelType)driveTree).ChnId;



                        // Without show-only-current, the AX8000 slot-group level test is skipped,
                        // and only the access and module filters below apply.
                        if (isShowOnlyCurrent)

                        {

                            if (dmpdo.SlotGroupId != null)

                            {

                                if (driveTree is DMInverterChannelType)

                                    isVisible = chn + 1 == dmpdo.SlotGroupId && dmpdo.SlotGroupId != null;

                                else if (driveTree is DMInverterTypeDevice || driveTree is TcDMDrive)

                                    isVisible = 0 == dmpdo.SlotGroupId && dmpdo.SlotGroupId != null;

                            }

                            else

                            {

                                isVisible = driveTree as DMInverterChannelType == null;

                            }

                        }



                        if (isVisible)

                        {

                            if (paraUIVisibleFilter != ParaUIVisibleFilterOption.WritableAndReadOnly)

                            {

                                // A fixed PDO counts as read-only and a non-fixed one as writable
                                // for the filter.
                                isVisible = (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyReadOnly && dmpdo.IsFixed) ||

                                    (paraUIVisibleFilter == ParaUIVisibleFilterOption.OnlyWritable && !dmpdo.IsFixed);

                            }



                            // With a module ident selected, the PDO's slot module ident, parsed as
                            // hex or decimal, must equal it, and the slot name must also match
                            // through NameType.HasName. A missing or empty module ident hides the
                            // PDO. dmpdo.Slot is dereferenced here.
                            if (isVisible && selectedModuleIdent != null)

                                isVisible = dmpdo.Slot.Module != null && !string.IsNullOrEmpty(dmpdo.Slot.Module.ModuleIdent) ? 

                                    Extra.ParseHexDecStringToInt(dmpdo.Slot.Module.ModuleIdent) == selectedModuleIdent.Value &&

                                        NameType.HasName(dmpdo.Slot.Name, selectedSlotName) : false;

                        }

                    }

                    else if (tcLogic.TcDriveHelper is EL7TcDriveHelperBase)

                    {

                        if (driveTree is DMInverterChannelType)

                        {

                            var chn = ((DMInverterChannelType)driveTree).ChnId;



                            if (isShowOnlyCurrent)

                            {

                                // Only channel nodes with show-only-current are narrowed. The PDO
                                // index is parsed and mapped to a group, and the group must equal
                                // ChnId + 1.
                                var index = Extra.ParseHexDecStringToInt(dmpdo.Pdo.Index.Value);



                                return EL7TcDriveHelperBase.GetParameterGroupId(tcLogic, index) == chn + 1;

                            }

                        }

                    }

                    else if (tcLogic.TcDriveHelper is AX5000TcHelper)

                    {

                        // Only channel nodes with ChnId 0 or 1 are narrowed. Channel 0 gets PDOs
                        // below PdoIndexOffsetForSoEChannel, and channel 1 gets those above it. An
                        // index equal to the offset is shown on neither, and other channel ids
                        // stay visible.
                        int? chn = null;

                        if (driveTree is DMInverterChannelType)

                        {

                            chn = ((DMInverterChannelType)driveTree).ChnId;

                        }



                        if (chn != null)

                        {

                            if (chn == 0)

                            { 

                                // device pdo index < 0x6000 is device pdos

                                // channel pdo index > 0x6000 is channel pdos

                                return Extra.ParseHexDecStringToInt(dmpdo.Pdo.Index.Value) < AX5000TcHelper.PdoIndexOffsetForSoEChannel  // is a device paras

                                        ;

                            }

                            else if (chn == 1)

                            {

                                return Extra.ParseHexDecStringToInt(dmpdo.Pdo.Index.Value) > AX5000TcHelper.PdoIndexOffsetForSoEChannel;

                            }

                        }

                    }

                }

            }



            return isVisible;

        }



        /// <summary>
        /// Returns the IsChnDisabled flag of the root drive's channel with the given ChnId. The
        /// result is false when the root is not an axis module, has no inverter channels, or no
        /// channel matches. tcLogic must not be null.
        /// </summary>
        bool IsChnDisabled(int nChn, TwinCATLogic tcLogic)

        {

            bool isChnDisabled = false;



            if (tcLogic.RootTcDMDrive != null && tcLogic.RootTcDMDrive.IsAxisModule && tcLogic.RootTcDMDrive.Inverter != null && tcLogic.RootTcDMDrive.Inverter.Channels != null)

            {

                var chn = tcLogic.RootTcDMDrive.Inverter.Channels.FirstOrDefault(c => c.ChnId == nChn);



                isChnDisabled = chn != null ? chn.IsChnDisabled : false;

            }



            return isChnDisabled;

        }



        /// <summary>
        /// Creates or updates a single startup command and saves the list only when that call
        /// reports CreateNew or UpdateExisted. SoE items are registered through their top-level
        /// parameter, with a null channel treated as 0 and the channel's disabled flag passed
        /// along.
        /// </summary>
        public void AddToStartuplist(int? channelId, TwinCATLogic tcLogic, ParaData paraData)

        {

            if (paraData != null && tcLogic != null)

            {

                if (tcLogic.Startuplist != null)

                {

                    if (paraData is CoEDataItem)

                    {

                        // add to startup list

                        var res = tcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)paraData, false);



                        // Any other outcome leaves the saved startup list untouched.
                        if (res.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || res.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                        {

                            tcLogic.SaveStartuplist();

                        }

                    }

                    else if (paraData is SoEDataItem)

                    {

                        var nChn = channelId != null ? channelId.Value : 0; 

                        var isChnDisabled = IsChnDisabled(nChn, tcLogic);



                        // add to startup list

                        var res = tcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)((SoEDataItem)paraData).GetTopPara(), isChnDisabled);



                        if (res.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || res.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                        {

                            tcLogic.SaveStartuplist();

                        }

                    }

                }

            }

        }



        /// <summary>
        /// Works in two passes. First it filters and de-duplicates the selection, then it ensures a
        /// command for each kept entry and saves once at the end if at least one command was
        /// created or updated. Null or empty input does nothing.
        /// </summary>
        public void AddSelectedParasToStartuplist(TwinCATLogic tcLogic, List<Tuple<ParaData, int?>> paraChnlist)

        {

            if (paraChnlist != null && paraChnlist.Count > 0)

            {

                // checking non-redundant paras

                var nonRedundantParas = new List<Tuple<ParaData, int?>>();



                foreach (var p in paraChnlist)

                {

                    var q = p.Item1;



                    if (q is CoEDataItem)

                    {

                        if (q is CoEData)

                        {

                            var coeData = (CoEData)q;

                            // Whole CoE objects are skipped when they are lists, read-only, or not
                            // allowed in the startup list. Duplicates are matched on Index alone.
                            if (!coeData.IsList && !coeData.IsReadOnly && coeData.CanBeAddToStartuplist)

                            {

                                if (nonRedundantParas.FirstOrDefault(pc0 => pc0.Item1.Index == coeData.Index) == null)

                                    nonRedundantParas.Add(p);      

                            }

                        }

                        else if (q is CoEDataItem)

                        {

                            var coeDataItem = q as CoEDataItem;



                            // Single CoE items are de-duplicated on Index plus SubIndex. Two
                            // selections of 0x8010:01 keep one entry, while 0x8010:01 and
                            // 0x8010:02 keep both.
                            if (!coeDataItem.IsReadOnly && coeDataItem.CanBeAddToStartuplist)

                            {

                                // check the duplication

                                if (nonRedundantParas.FirstOrDefault(pc0 => (pc0.Item1.Index == coeDataItem.Index && ((CoEDataItem)pc0.Item1).SubIndex == ((CoEDataItem)coeDataItem).SubIndex)) == null)

                                    nonRedundantParas.Add(p);

                            }

                        }

                    }

                    else if (q is SoEDataItem)

                    {

                        // A null channel is treated as 0. Read-only and startup eligibility are
                        // both asked for that channel.
                        var nChn = p.Item2 != null ? p.Item2.Value : 0;

                        var soeData = (SoEData)((SoEDataItem)q).GetTopPara();



                        if (!soeData.IsReadOnly(nChn) && soeData.CanBeAddToStartuplist(nChn))

                        {

                            // Stores the top-level parameter with the resolved channel, so several
                            // items of one SoE parameter on the same channel collapse into one
                            // entry. The same parameter on channels 0 and 1 keeps two entries.
                            if (nonRedundantParas.FirstOrDefault(pc0 => (pc0.Item1.Index == soeData.Index && pc0.Item2 == nChn)) == null)

                                nonRedundantParas.Add(new Tuple<ParaData, int?>(soeData, nChn));

                        }

                    }

                }

                

                if (nonRedundantParas.Count > 0)

                {

                    // Counts only commands reported as new or updated. This lets the single save
                    // below be skipped when nothing changed, and it requires tcLogic to be
                    // non-null.
                    int startupCmdCounter = 0;

                    foreach (var p in nonRedundantParas)

                    {

                        if (tcLogic != null && tcLogic.Startuplist != null)

                        {

                            var q = p.Item1;



                            if (q is CoEDataItem)

                            {

                                // add to startup list

                                var res = tcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)q, false);



                                if (res.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || res.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                                {

                                    startupCmdCounter++;

                                }

                            }

                            else if (q is SoEDataItem)

                            {

                                var nChn = p.Item2 != null ? p.Item2.Value : 0;

                                // Each SoE command gets its channel's disabled state from the root
                                // drive's inverter channels.
                                var isChnDisabled = IsChnDisabled(nChn, tcLogic);



                                // add to startup list

                                var res = tcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)((SoEDataItem)q).GetTopPara(), isChnDisabled);



                                if (res.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || res.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                                {

                                    startupCmdCounter++;

                                }

                            }

                        }

                    }



                    if (startupCmdCounter > 0)

                    {

                        tcLogic.SaveStartuplist();

                    }

                }

                

            }

        }



        /// <summary>
        /// Dispatches only when every entry belongs to the same family: all CoE items go to the CoE
        /// path and all SoE items to the SoE path. A mixed list, a null tcLogic, or an empty list
        /// does nothing.
        /// </summary>
        public void SetSetValueWith(TwinCATLogic tcLogic, List<Tuple<ParaData, int?>> paraChnlist, WhichValue wv)

        {

            if (tcLogic != null && paraChnlist != null && paraChnlist.Count > 0)

            {

                var isCoE = paraChnlist.All(p => p.Item1 is CoEDataItem);



                if (isCoE)

                {

                    CoESetSetValueWith(tcLogic, paraChnlist, wv);

                    return;

                }



                var isSoE = paraChnlist.All(p => p.Item1 is SoEDataItem);



                if (isSoE)

                {

                    SoESetSetValueWith(tcLogic, paraChnlist, wv);

                }

            }

        }



        /// <summary>
        /// De-duplicates like the startup-list method but without the startup eligibility checks.
        /// It then copies each kept item's chosen value into its SetValue, ensures a startup
        /// command for it, and saves once if any command was created or updated.
        /// </summary>
        void CoESetSetValueWith(TwinCATLogic tcLogic, List<Tuple<ParaData, int?>> paraChnlist, WhichValue wv)

        {

            // checking non-redundant paras

            var nonRedundantParas = new List<Tuple<ParaData, int?>>();



            foreach (var pc in paraChnlist)

            {

                var p = pc.Item1;



                if (p is CoEData)

                {

                    var coeData = (CoEData)p;



                    // Whole CoE objects are kept unless they are lists or read-only, matching on
                    // Index alone.
                    if (!coeData.IsList && !coeData.IsReadOnly && nonRedundantParas.FirstOrDefault(pc0 => pc0.Item1.Index == coeData.Index) == null)

                        nonRedundantParas.Add(pc);

                }

                else if (p is CoEDataItem)

                {

                    var coeDataItem = p as CoEDataItem;



                    // Single items are kept unless read-only, matching on Index plus SubIndex.
                    if (!coeDataItem.IsReadOnly && nonRedundantParas.FirstOrDefault(pc0 => (pc0.Item1.Index == coeDataItem.Index && ((CoEDataItem)pc0.Item1).SubIndex == coeDataItem.SubIndex)) == null)

                        nonRedundantParas.Add(pc);

                }

            }



            if (nonRedundantParas.Count > 0)

            {

                int startupCmdCounter = 0;



                foreach (var np in nonRedundantParas)

                {

                    var p = np.Item1;



                    if (p is CoEDataItem)

                    {

                        var coeDataItem = p as CoEDataItem;



                        try

                        {

                            // The value picked by wv is read as raw bytes and written into
                            // SetValue starting at offset 0, so SetValue takes exactly the bytes
                            // of the source value.
                            var binArr = coeDataItem.GetBinaryArrFromValue(wv);



                            coeDataItem.SetValueFromBinaryArr(WhichValue.SetValue, binArr, 0);



                            // The startup command is ensured only after SetValue has been written,
                            // so the command is built after the copy.
                            if (tcLogic.Startuplist != null)

                            {

                                // add to startup list

                                var res = tcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)p, false);



                                if (res.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || res.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                                {

                                    startupCmdCounter++;

                                }

                            }

                        }

                        catch (Exception)

                        {

                            // if err occur, just leave it be .....

                        }

                    }

                }



                // One save covers every item updated in this call. When no command changed,
                // nothing is written.
                if (startupCmdCounter > 0)

                {

                    tcLogic.SaveStartuplist();

                }

            }

        }

    }

}
