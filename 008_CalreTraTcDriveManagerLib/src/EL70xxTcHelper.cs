using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper of the single-channel EL70xx stepper terminals. They carry the EL7 stepper objects
    /// of channel 0 of the EL7062 helper, plus predefined PDO assignments, a plain holding brake
    /// and the current controller shown as Tn (EL70xxDrvUIConverter).
    /// </summary>
    public class EL70xxTcHelper : ELNewStepperDriveHelper
    {
        public EL70xxTcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {
        }

        /// <summary>
        /// The terminal of a product revision ("EL7041" of "EL7041-0000-0019") that the stepper motor
        /// curves name in their terminal column.
        /// </summary>
        public static string GetTerminalCodeForMotorCurve(string productRevision)
        {
            return (productRevision ?? string.Empty).Split('-')[0];
        }

        /// <summary>The stepper motor mapping (MDP742, channel 0); every revision has the same motor objects.</summary>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(string productRevision)
        {
            return GetMotorDataSheetMapping(EcProtocolType.CoE_MDP742, ConstrTypeType.StepperRot, 0);
        }

        /// <summary>Converts the current controller gain of the device to the Tn the UI shows.</summary>
        public async Task<IDMDrvUIConverter> GetDrvUIConverter(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, bool showDynamicsInNcUnit)
        {
            CoEDataItem iCtrlKp = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.CurrentControl_Kp) as CoEDataItem;
            if (iCtrlKp != null)
                await TcLogic.UpdateActValues(new List<ParaData> { iCtrlKp });
            return new EL70xxDrvUIConverter(TcLogic.CurrentCulture, iCtrlKp);
        }

        /// <summary>The names of the PDO assignments the device description predefines.</summary>
        public List<string> GetPredifinedPDOAssignmentNames(IDriveTree drvTree)
        {
            return TcLogic.ProcessData?.GetPredefinedPDOAssignmentList()?.Select(p => p.Name).ToList();
        }

        /// <summary>The current block's motor has a plain holding brake.</summary>
        public bool HasSimplyHoldingBrake(IDriveTree drvTree)
        {
            DMInverterChannelType chn = drvTree as DMInverterChannelType;
            return chn?.Block != null && chn.Block.Count > chn.CurrentBlockId && chn.Block[chn.CurrentBlockId].Brake?.DatabaseType?.BrakeType == BrakeTypeType.HoldingBrake;
        }

        /// <summary>Gives the current block's motor a plain holding brake, or takes it away.</summary>
        public bool SetSimplyHoldingBrake(IDriveTree drvTree, bool bSetOn)
        {
            DMInverterChannelType chn = drvTree as DMInverterChannelType;
            if (chn?.Block == null || chn.Block.Count <= chn.CurrentBlockId)
                return false;
            DMInverterChannelTypeBlock block = chn.Block[chn.CurrentBlockId];
            block.Brake = bSetOn ? new DMBrakeType() { DatabaseType = new DSBrakeType() { BrakeType = BrakeTypeType.HoldingBrake } } : null;
            return true;
        }

        public async Task<StepperControlType> GetConfiguredStepperControlMode(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            return await GetConfiguredStepperControlMode(drvTree, whichValue);
        }

        /// <summary>The controller of the first block with the stepper control mode configured in the terminal.</summary>
        public async Task<ControllerType> UpdateController(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            await GetConfiguredStepperControlMode(drvTree, whichValue);
            return (drvTree as DMInverterChannelType)?.Block?.FirstOrDefault()?.Controller;
        }
    }
}
