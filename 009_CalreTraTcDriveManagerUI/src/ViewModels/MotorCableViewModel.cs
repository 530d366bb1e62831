/*
 * Backs the motor cable length editor, which is shown only when voltage compensation for the motor
 * cable is required for the first block's motor. Init keeps the inverter channel and builds the
 * editor once, and its two callbacks read and write the cable length. SetPowerSupplySettings has
 * to run before RefreshView or SetSIValue, because both pass mainSupply and umains unchanged to
 * the drive logic. Until that call they hold their default values. After every write attempt,
 * RefreshView runs again so that the visibility and the displayed length are re-evaluated.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorCableViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Set only when Init receives an inverter channel node; for any other node it stays null.
        /// </summary>
        private DMInverterChannelType DrvChannel;
        /// <summary>
        /// mainSupply and umains come from SetPowerSupplySettings and are used only as arguments to
        /// the requirement check and the write.
        /// </summary>
        private MainSupplyType mainSupply;
        private MDDouble umains;

        public MotorCableViewModel() : base()
        {
        }

        public MotorCableViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Motor_cable;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            // Only inverter channel nodes get an editor; for other nodes MotorCableLengthEditor
            // stays null, so later uses go through ?. checks.
            if (idrvTree is DMInverterChannelType)
            {
                DrvChannel = idrvTree as DMInverterChannelType;
                InitEditor();
            }
        }

        internal void SetPowerSupplySettings(MainSupplyType mainSupply, MDDouble umains)
        {
            this.mainSupply = mainSupply;
            this.umains = umains;
        }

        /// <summary>
        /// Returns false only when DrvLogic is null; otherwise it returns true, even when the view
        /// ends up collapsed.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (DrvLogic == null)
            {
                return false;
            }

            var refreshStatus = false;

            // If compensation is unavailable or the motor has no database type, refreshStatus
            // stays false and the view is collapsed further down.
            if (TcLogic.IsVoltageCompensationAvailible(DrvChannel))
            {
                // Only the first block's motor is considered, and any null link in the chain
                // yields null.
                var dmMotor = DrvChannel?.Block?.FirstOrDefault()?.Motor;
                if (dmMotor?.DatabaseType != null)
                {
                    DriveLogic.VCmpd4MotorCableReq vcmpdReq = DriveLogic.GetVoltageCompensationForMotorCableRequirement(DrvChannel.GetRootDMDrive(), dmMotor.DatabaseType, mainSupply, umains);
                    if (vcmpdReq == DriveLogic.VCmpd4MotorCableReq.ShouldDo)
                    {
                        Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Visibility = Visibility.Collapsed;
                    }
                    // The displayed length is reloaded only while the view is visible.
                    if (Visibility == Visibility.Visible)
                    {
                        MotorCableLengthEditor?.RefreshDisplayValue();
                    }
                    refreshStatus = true;
                }
            }

            if (!refreshStatus)
            {
                Visibility = Visibility.Collapsed;
            }

            return await Task.FromResult(true);
        }

        public DMComplexEditorViewModel MotorCableLengthEditor
        {
            get;
            private set;
        }

        private void InitEditor()
        {
            // The null check makes InitEditor idempotent: repeated Init calls keep the same editor
            // and callbacks.
            if (MotorCableLengthEditor == null)
            {
                MotorCableLengthEditor = new DMComplexEditorViewModel(Privalix.TcDriveCommon.Systems.UnitType.POSITION)
                {
                    Name = "MotorCableLength",
                    Description = Strings.Motor_cable_length,
                    CurrentDisplayUnit = "m",
                };
                MotorCableLengthEditor.GetSIValueCallBack = GetSIValue;
                MotorCableLengthEditor.SetSIValueCallBack = SetSIValue;
            }
        }
        /// <summary>
        /// Writes only when both logic objects exist and the view is visible, so a hidden editor
        /// never changes the motor.
        /// </summary>
        private async Task<bool> SetSIValue(DMComplexEditorViewModel model, double length)
        {
            if (model == MotorCableLengthEditor)
            {
                try
                {
                    if (DrvLogic != null && TcLogic != null && Visibility == Visibility.Visible)
                    {
                        // The range excludes zero and includes the maximum: 0 or a negative length
                        // gets the message, and a length equal to MaxMotorCableLength4Vcmpd_m is
                        // written.
                        if (length > 0 && length <= DriveLogic.MaxMotorCableLength4Vcmpd_m)
                        {
                            // block is null when the channel has no blocks, and it is passed on as
                            // is.
                            DMInverterChannelTypeBlock block = DrvChannel.Block?.FirstOrDefault();
                            TcLogic.SetVoltageCompensationForMotorCable(DrvChannel, block, mainSupply, umains, length);
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow,
                                string.Format(Strings.The_complete_length_from_motor, DriveLogic.MaxMotorCableLength4Vcmpd_m),
                                Name,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                        }
                    }
                    // Runs whether or not the length was written, so a rejected entry is replaced
                    // by the stored length.
                    await RefreshView();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                        ex.Message,
                        Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                // Returns false whether or not the length was written, and exceptions from the
                // write or refresh are shown in a message box.
                return false;
            }
            // Calls for any other editor model do nothing and report false.
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Reads the stored cable length of the first block's motor and returns 0 when the channel,
        /// block, motor or length is missing; any other editor model also gets 0.
        /// </summary>
        private async Task<double?> GetSIValue(DMComplexEditorViewModel model)
        {
            if (model == MotorCableLengthEditor)
            {
                var dmMotor = DrvChannel?.Block?.FirstOrDefault()?.Motor;
                var motorCableLength = dmMotor?.MotorCableLength;
                return motorCableLength.HasValue ? motorCableLength.Value : 0d;
            }
            return await Task.FromResult(0);
        }
    }
}
