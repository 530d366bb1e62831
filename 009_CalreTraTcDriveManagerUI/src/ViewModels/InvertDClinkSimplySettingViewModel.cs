using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The scan result row of an inverter module with a DC link: the DC-link voltage that its device is
    /// set to (the device's max allowed main voltage); its channels are listed in <see cref="ScanDeviceSimplySettingBaseViewModel.Items"/>.
    /// </summary>
    public class InvertDClinkSimplySettingViewModel : ScanDeviceSimplySettingBaseViewModel
    {
        private double inputDcLinkVoltage;

        public DMInverterTypeDevice InverterDevice { get; private set; }

        /// <summary>The DC-link voltage in V that the scan writes to the device.</summary>
        public double InputDcLinkVoltage
        {
            get { return inputDcLinkVoltage; }
            set { SetProperty(ref inputDcLinkVoltage, value); }
        }

        public Task Init(TwinCATLogic tcLogic, TcDMDrive drive)
        {
            InverterDevice = drive?.Inverter?.Device;
            Name = drive?.Name;
            InputDcLinkVoltage = InverterDevice != null ? InverterDevice.MaxAllowedMainVoltage : 0.0;
            return Task.CompletedTask;
        }
    }
}
