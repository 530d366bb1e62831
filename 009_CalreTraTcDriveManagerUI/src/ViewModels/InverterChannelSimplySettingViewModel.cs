using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The scan result row of an inverter channel: whether its motor may be scanned and its NC axis
    /// configured, the load used as template for the NC settings, the motor cable length and the
    /// order code of the scanned motor.
    /// </summary>
    public class InverterChannelSimplySettingViewModel : ScanDeviceSimplySettingBaseViewModel
    {
        private bool shouldScanMotor = true;
        private bool wantConfigNc;
        private string scanMotorRet;
        private bool needToConfigMotorCableLength;
        private MDEditorViewModel motorCableLengthEditor;

        public DMInverterChannelType InverterChannel { get; private set; }

        /// <summary>A motor can be scanned on the channels of an axis module.</summary>
        public bool CanScanMotor { get; private set; }

        public bool ShouldScanMotor { get { return shouldScanMotor; } set { SetProperty(ref shouldScanMotor, value); } }

        /// <summary>An NC axis can be configured where the channel is linked to an I/O item.</summary>
        public bool CanConfigNC { get; private set; }

        public bool WantConfigNc { get { return wantConfigNc; } set { SetProperty(ref wantConfigNc, value); } }

        /// <summary>The load whose settings the first block takes over when the NC axis is configured.</summary>
        public InverterChannelTypeBlockLoad TemplateLoad { get; private set; }

        public string ScanMotorRet { get { return scanMotorRet; } set { SetProperty(ref scanMotorRet, value); } }

        public bool IsVoltageCompensationAvailible { get; set; }

        public bool NeedToConfigMotorCableLength
        {
            get { return needToConfigMotorCableLength; }
            set { SetProperty(ref needToConfigMotorCableLength, value); }
        }

        public MDEditorViewModel MotorCableLengthEditor
        {
            get
            {
                if (motorCableLengthEditor == null)
                {
                    var motor = InverterChannel?.Block?.FirstOrDefault()?.Motor;
                    double len = motor != null && motor.MotorCableLength.HasValue ? motor.MotorCableLength.Value : 0.0;
                    motorCableLengthEditor = new MDEditorViewModel("MotorCableLength", Strings.Motor_cable_length, len, UnitType.POSITION, 0, MDEditorViewModel.DriveUnitGroup.Normal);
                    motorCableLengthEditor.CurrentDisplayUnit = "m";
                    motorCableLengthEditor.DescriptionSymbolVisibility = Visibility.Collapsed;
                    motorCableLengthEditor.ColCalculatorWidth = 0;
                }
                return motorCableLengthEditor;
            }
        }

        public Task Init(DMInverterChannelType channel, MoveStyle defaultLoadMoveStyle)
        {
            InverterChannel = channel;
            TcDMDrive drive = channel?.GetRootDMDrive();
            Name = channel != null ? DriveLogic.GetReportSrc(channel) : string.Empty;
            CanScanMotor = drive != null && drive.IsAxisModule;
            CanConfigNC = !string.IsNullOrEmpty(channel?.TcLink?.IoItemPathName);
            WantConfigNc = CanConfigNC;
            var load = channel?.Block?.FirstOrDefault()?.Load;
            TemplateLoad = new InverterChannelTypeBlockLoad(load?.IsMotorRotary ?? true, load?.IsOnlyLinearMoveAllowed ?? false);
            if (load != null)
                load.CopyTo(TemplateLoad);
            else
                TemplateLoad.MoveStyle = defaultLoadMoveStyle;
            return Task.CompletedTask;
        }

        /// <summary>Takes the settings of the channel's load (after a scan) into the template.</summary>
        public void RefreshLoad(InverterChannelTypeBlockLoad load)
        {
            if (load == null)
                return;
            TemplateLoad = new InverterChannelTypeBlockLoad(load.IsMotorRotary, load.IsOnlyLinearMoveAllowed);
            load.CopyTo(TemplateLoad);
            RaisePropertyChanged(nameof(TemplateLoad));
        }
    }
}
