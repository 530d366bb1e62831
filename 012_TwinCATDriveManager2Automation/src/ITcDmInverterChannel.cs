using System;
using System.Runtime.InteropServices;

namespace TwinCAT.DriveManager2.Automation
{
    /// <summary>
    /// COM contract of an inverter channel: its motor and feedback and the NC parameters of its
    /// axis. The methods return DMErrorCode values as numbers.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A30")]
    public interface ITcDmInverterChannel
    {
        long ScanMotor(Double feedconstant, string ncunit, Double accelTimeIns, int parameterSet);
        long LoadMotor(string motorOrderCode, Double feedconstant, string ncunit, Double accelTimeIns, int parameterSet);
        long ResetMotor(int parameterSet, bool shouldResetSlot);
        long LoadMotorFeedback(string feedbackOrderCode);
        long ResetMotorFeedback(int parameterSet, bool shouldResetSlot);
        long SetNcParameters(Double feedconstant, string ncunit, Double accelTimeIns);
    }
}
