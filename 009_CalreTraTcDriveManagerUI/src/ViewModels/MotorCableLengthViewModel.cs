/*
 * Represents one inverter channel's motor in the cable-length dialog. The constructor resolves the
 * first block, its motor, the root drive and the TwinCAT logic from the channel. It then asks
 * DriveLogic whether voltage compensation should be set or reset, and keeps either request only
 * when the channel supports compensation. A cable length must be entered only when compensation is
 * to be set and the motor has no stored length above double.Epsilon. The lazily built editor is
 * read by both Validate and SetVoltageCompensationForMotorCable, which is why the dialog validates
 * before it applies.
 */
#nullable disable

using System;
using System.Linq;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorCableLengthViewModel : ObservableObject
    {
        DMInverterChannelType DrvChannel;
        DMInverterChannelTypeBlock WorkBlock;
        DriveLogic DrvLogic;
        TwinCATLogic TcLogic;
        TcDMDrive DrvData;
        DMMotorType DMMotor;
        MainSupplyType MainsType;
        MDDouble Umains;
        private MDEditorViewModel motorCableLengthEditor = null;
        double initMotorCableLen_m;

        public MotorCableLengthViewModel(DriveLogic drvLogic, DMInverterChannelType drvChannel, MainSupplyType mainsType, MDDouble umains)
        {
            DrvLogic = drvLogic;
            TcLogic = drvLogic?.GetTwinCATLogic(drvChannel);
            DrvChannel = drvChannel;
            WorkBlock = drvChannel?.Block?.FirstOrDefault();
            DrvData = drvChannel != null ? drvChannel.GetRootDMDrive() : null;
            DMMotor = WorkBlock?.Motor;
            MainsType = mainsType;
            Umains = umains;
            // A missing stored length becomes 0, which later counts as not configured.
            initMotorCableLen_m = DMMotor?.MotorCableLength.HasValue == true ? DMMotor.MotorCableLength.Value : 0;

            var vcmpdMotorCable = DriveLogic.GetVoltageCompensationForMotorCableRequirement(DrvData, DMMotor?.DatabaseType, MainsType, Umains);
            IsVoltageCompensationAvailible = TcLogic?.IsVoltageCompensationAvailible(DrvChannel) == true;
            // The requirement is a single enum value, so setting and resetting are never both
            // requested, and neither is requested when the channel lacks compensation support.
            NeedToSetVoltageCompensation = vcmpdMotorCable == DriveLogic.VCmpd4MotorCableReq.ShouldDo && IsVoltageCompensationAvailible;
            NeedToResetVoltageCompensation = vcmpdMotorCable == DriveLogic.VCmpd4MotorCableReq.ShouldReset && IsVoltageCompensationAvailible;
            // For example, a ShouldDo requirement on a supporting channel with a stored length of
            // 0 needs an entry. With a stored length of 25 m no entry is needed, and the editor
            // starts at 25.
            NeedToConfigMotorCableLength = NeedToSetVoltageCompensation && initMotorCableLen_m <= double.Epsilon;
        }

        public bool NeedToSetVoltageCompensation { get; private set; }
        public bool NeedToResetVoltageCompensation { get; private set; }
        public bool NeedToConfigMotorCableLength { get; private set; }
        public bool IsVoltageCompensationAvailible { get; private set; }

        public string Location
        {
            // Produces the order code, the drive name and the channel text, ending in ": ". It is
            // empty when there is no channel or the motor has no order code.
            get
            {
                var motor = WorkBlock?.Motor;
                if (DrvChannel != null)
                {
                    if (!string.IsNullOrEmpty(motor?.DatabaseType?.OrderCode))
                        return $"{motor.DatabaseType.OrderCode} @{DrvData.Name} {DriveLogic.GetInvChnText(DrvChannel.ChnId)}: ";
                }
                return string.Empty;
            }
        }

        public MDEditorViewModel MotorCableLengthEditor
        {
            get
            {
                if (motorCableLengthEditor == null)
                {
                    // The editor starts at the stored length, is typed as a position and is
                    // displayed in metres. ValueInSI therefore gives metres directly for the range
                    // checks.
                    motorCableLengthEditor = new MDEditorViewModel("MotorCableLength", Strings.Motor_cable_length, initMotorCableLen_m, UnitType.POSITION, 0, MDEditorViewModel.DriveUnitGroup.Normal);
                    motorCableLengthEditor.CurrentDisplayUnit = "m";
                    motorCableLengthEditor.DescriptionSymbolVisibility = Visibility.Collapsed;
                    motorCableLengthEditor.ColDescriptionWidth = 100;
                    motorCableLengthEditor.ColCalculatorWidth = 0;
                }
                return motorCableLengthEditor;
            }
        }

        /// <summary>
        /// Checks only when a length is required, and otherwise passes. The accepted range is above
        /// double.Epsilon up to and including MaxMotorCableLength4Vcmpd_m. A value out of range, or
        /// an exception while reading the value, puts a message into the editor's ErrorInfo and
        /// returns false.
        /// </summary>
        internal bool Validate()
        {
            if (NeedToConfigMotorCableLength)
            {
                if (MotorCableLengthEditor != null)
                {
                    try
                    {
                        var motorCableLen_m = MotorCableLengthEditor.ValueInSI;
                        if (motorCableLen_m <= double.Epsilon || motorCableLen_m > DriveLogic.MaxMotorCableLength4Vcmpd_m)
                        {
                            MotorCableLengthEditor.ErrorInfo = string.Format(Strings.The_complete_length_from_motor, DriveLogic.MaxMotorCableLength4Vcmpd_m);
                            return false;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MotorCableLengthEditor.ErrorInfo = ex.Message;
                    }
                }
                return false;
            }
            return true;
        }

        internal void SetVoltageCompensationForMotorCable()
        {
            // The editor value is read even when no entry was required, so the stored length shown
            // in it is what gets passed on.
            double? motorCableLen_m = null;
            if (MotorCableLengthEditor != null)
                motorCableLen_m = MotorCableLengthEditor.ValueInSI;
            if (NeedToSetVoltageCompensation)
            {
                TcLogic.SetVoltageCompensationForMotorCable(DrvChannel, WorkBlock, MainsType, Umains, motorCableLen_m);
            }
        }

        internal void ResetVoltageCompensationForMotorCable()
        {
            // Acts only when the constructor found a reset requirement on a supporting channel.
            if (NeedToResetVoltageCompensation)
            {
                TcLogic?.ResetVoltageCompensationForMotorCable(DrvChannel, WorkBlock);
            }
        }
    }
}
