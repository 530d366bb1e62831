using System;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic
    {
        /// <summary>
        /// Makes the block's load fit its motor: a block without load gets one of the motor's kind
        /// (rotary or linear). A load of the other kind is made anew when bRecreate is set, and
        /// reported as invalid otherwise. A block without a catalogue motor is left as it is.
        /// </summary>
        public VerifyResult AdjustLoad(TcDMDrive root, DMInverterChannelTypeBlock block, bool bRecreate)
        {
            DSMotorType motor = block?.Motor?.DatabaseType;
            if (motor == null)
                return new VerifyResult() { IsValid = true };
            if (block.Load == null || (bRecreate && block.Load.IsMotorRotary != motor.IsRotary))
                block.CreateLoad(motor.IsRotary, block.Load?.IsOnlyLinearMoveAllowed ?? false);
            else if (block.Load.IsMotorRotary != motor.IsRotary)
                return new VerifyResult() { IsValid = false, ErrMessage = string.Format("The load of {0} does not fit the motor {1}.", root?.Name, motor.OrderCode) };
            return new VerifyResult() { IsValid = true };
        }

        /// <summary>
        /// Sets the feed constant and its unit on the block's load and writes the NC axis
        /// parameters that follow from it (velocity, acceleration for the given time). Returns 0,
        /// or 1287 when the channel has no load, TwinCAT logic or NC axis.
        /// </summary>
        public long TrySetNcParameters(DMInverterChannelType drvChannel, int nBlock, double feedConstant, string ncUnit, double accelTimeInS)
        {
            const long failed = 1287;
            TwinCATLogic tcLogic = GetTwinCATLogic(drvChannel);
            InverterChannelTypeBlockLoad load = drvChannel?.Block != null && drvChannel.Block.Count > nBlock ? drvChannel.Block[nBlock].Load : null;
            if (tcLogic == null || load == null)
                return failed;
            load.FeedConstantUnit = ncUnit;
            load.FeedConstant = feedConstant;
            NcAxisDefWrapper ncAxis = tcLogic.UpdateNcAxisDefWrapperConfig(drvChannel, nBlock, GetEffectiveUmainForMotorControl(drvChannel), true, accelTimeInS).Item1;
            if (ncAxis == null || !tcLogic.SaveNcParameter(drvChannel, ncAxis, null))
                return failed;
            return 0;
        }
    }
}
