using System;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The settings page of a scanned regenerator: its mains supply parameters, taken from the stored
    /// configuration of the drive when one is stored and chosen, else from its offline set values.
    /// </summary>
    public class RegeneratorSimplySettingViewModel : ScanDeviceSimplySettingBaseViewModel
    {
        private TwinCATLogic tcLogic;

        public TcDMDrive DMDrive { get; private set; }

        public RegenTypePowerSupplyMains DrvRegenMains { get; private set; }

        internal async Task Init(TwinCATLogic tcLogic, TcDMDrive dmDrive, bool? preferConfigWithExisted = null)
        {
            this.tcLogic = tcLogic;
            if (dmDrive == null)
                return;
            Name = dmDrive.Name;
            DMDrive = dmDrive;
            DrvRegenMains = dmDrive.Regenerator?.RegenTypePowerSupplyMains;
            IsExistedConfigAvailible = DrvRegenMains != null && DrvRegenMains.PowerSupplyType != MainSupplyType.NONE && DrvRegenMains.MainVoltage > double.Epsilon;
            configureWithExistedConfig = preferConfigWithExisted ?? IsExistedConfigAvailible;
            await OnConfigureWithExistedConfigChanged();
        }

        protected override async Task<bool> OnConfigureWithExistedConfigChanged()
        {
            if (tcLogic == null || DrvRegenMains == null)
                return false;
            try
            {
                await tcLogic.UpdateModelWithPara(DMDrive, DrvRegenMains, IsExistedConfigAvailible && ConfigureWithExistedConfig ? WhichValue.ActValue : WhichValue.SetValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
