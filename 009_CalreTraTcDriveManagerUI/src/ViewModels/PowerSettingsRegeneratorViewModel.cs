/*
 * Provides the regenerator's mains power-supply settings page by binding the inherited
 * power-settings logic to the RegenTypePowerSupplyMains block of the drive's regenerator. Init
 * first runs the base setup, then looks up the regenerator on the drive tree. When it finds one,
 * it stores that block and builds the editors. Every overridden supply property below reads or
 * writes straight through the stored block, so they depend on Init having found a regenerator. The
 * two threshold editors route their value writes through SetSIValue, which passes only a fixed set
 * of regenerator property names on to the base implementation.
 */
using System.Threading.Tasks;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PowerSettingsRegeneratorViewModel : PowerSettingsBaseViewModel<RegenTypePowerSupplyMains>
    {
        /// <summary>
        /// Delegates to the main constructor with a null parent view model.
        /// </summary>
        public PowerSettingsRegeneratorViewModel()
            : this(null)
        { }

        public PowerSettingsRegeneratorViewModel(DMBaseViewModel parentVM)
            :
            base(parentVM)
        {
            HasDetails = true;
            IsActive = true;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            // Only a TcDMDrive node carries a regenerator; for any other tree node, or a drive
            // without a regenerator, the block is not assigned here and InitEditors is not run
            // again.
            if ((DrvTree as TcDMDrive) != null)
            {
                RegenType regenerator = (DrvTree as TcDMDrive).Regenerator;

                if (regenerator != null)
                {
                    // The block must be set before InitEditors, which adds no threshold editors
                    // while the block is null.
                    parameterBlockDrvPowerSupplyMain = regenerator.RegenTypePowerSupplyMains;
                    InitEditors();
                }
            }
        }

        protected override void InitEditors()
        {
            base.InitEditors();
            if (DrvLogic != null && parameterBlockDrvPowerSupplyMain != null)
            {
                // An editor is created only when the block knows the parameter definition; the
                // definition supplies the unit, its propertyName becomes the editor Name and its
                // name the Description.
                var para = parameterBlockDrvPowerSupplyMain.GetParameterDefinition("PowerSupplyRegeneratorSwitchOnVoltageThreshold");

                if (para != null)
                {
                    USwitchOnThreshold = new DMComplexEditorViewModel(para.unit)
                    {
                        Name = para.propertyName,
                        Description = para.name
                    };

                    // Both callbacks point at this class, so writes from the editor go through the
                    // SetSIValue override below and its name filter.
                    USwitchOnThreshold.GetSIValueCallBack = GetSIValue;
                    USwitchOnThreshold.SetSIValueCallBack = SetSIValue;
                    mdEditors.Add(USwitchOnThreshold);
                }

                // The editor for the switch-off threshold is held in the property named
                // UMaxPowerThreshold.
                para = parameterBlockDrvPowerSupplyMain.GetParameterDefinition("PowerSupplyRegeneratorSwitchOffVoltageThreshold");

                if (para != null)
                {
                    UMaxPowerThreshold = new DMComplexEditorViewModel(para.unit)
                    {
                        Name = para.propertyName,
                        Description = para.name
                    };

                    UMaxPowerThreshold.GetSIValueCallBack = GetSIValue;
                    UMaxPowerThreshold.SetSIValueCallBack = SetSIValue;
                    mdEditors.Add(UMaxPowerThreshold);
                }
            }
        }

        /// <summary>
        /// Forwards a write to the base only for the six regenerator property names listed; any
        /// other name is ignored and the result stays null, so callers must accept a null
        /// VerifyResult. Example: "PowerSupplyRegeneratorMainVoltage" with 400 reaches
        /// base.SetSIValue, while "MainVoltage" with 400 returns null and writes nothing.
        /// </summary>
        protected override async Task<VerifyResult> SetSIValue(string dmPropName, double dVal)
        {
            VerifyResult result = null;

            if (dmPropName == "PowerSupplyRegeneratorPowerSupplyType"
                || dmPropName == "PowerSupplyRegeneratorMainVoltage"
                || dmPropName == "PowerSupplyRegeneratorUTolerancePositive"
                || dmPropName == "PowerSupplyRegeneratorUToleranceNegative"
                || dmPropName == "PowerSupplyRegeneratorSwitchOffVoltageThreshold"
                || dmPropName == "PowerSupplyRegeneratorSwitchOnVoltageThreshold")
            {
                result = await base.SetSIValue(dmPropName, dVal);
            }
            return result;
        }

        public DMComplexEditorViewModel USwitchOnThreshold
        {
            get; private set;
        }

        public DMComplexEditorViewModel UMaxPowerThreshold
        {
            get; private set;
        }

        /// <summary>
        /// These overrides read and write the regenerator block directly, with no null check, so
        /// they rely on Init having assigned it.
        /// </summary>
        protected override MainSupplyType MainSupplyType
        {
            get { return parameterBlockDrvPowerSupplyMain.PowerSupplyType; }
            set { parameterBlockDrvPowerSupplyMain.PowerSupplyType = value; }
        }

        protected override double MainVoltage
        {
            get { return parameterBlockDrvPowerSupplyMain.MainVoltage; }
            set { parameterBlockDrvPowerSupplyMain.MainVoltage = value; }
        }

        protected override double UTolerancePositive
        {
            get { return parameterBlockDrvPowerSupplyMain.UTolerancePositive; }
            set { parameterBlockDrvPowerSupplyMain.UTolerancePositive = value; }
        }

        protected override double UToleranceNegative
        {
            get { return parameterBlockDrvPowerSupplyMain.UToleranceNegative; }
            set { parameterBlockDrvPowerSupplyMain.UToleranceNegative = value; }
        }

        protected override int UmainsPhaseErrDetection
        {
            get { return parameterBlockDrvPowerSupplyMain.UmainsPhaseErrDetection; }
            set { parameterBlockDrvPowerSupplyMain.UmainsPhaseErrDetection = value; }
        }

        /// <summary>
        /// Allowed limits come from the block's DatabaseModel; the voltage limits are looked up for
        /// the inherited PowerSupplyType value.
        /// </summary>
        protected override MainSupplyType AllowedMainsSupply
        {
            get { return parameterBlockDrvPowerSupplyMain.DatabaseModel.GetAllowedMainsSupply(); }
        }

        protected override MDDouble AllowedMinSupplyVoltage
        {
            get { return parameterBlockDrvPowerSupplyMain.DatabaseModel.GetAllowedMinSupplyVoltage(PowerSupplyType); }
        }

        protected override MDDouble AllowedMaxSupplyVoltage
        {
            get { return parameterBlockDrvPowerSupplyMain.DatabaseModel.GetAllowedMaxSupplyVoltage(PowerSupplyType); }
        }

        public override bool IsRegenerator
        {
            get
            {
                return true;
            }
        }
    }
}
