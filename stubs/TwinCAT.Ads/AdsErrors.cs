// Stand-in for the ADS library's errors (TwinCAT.Ads: AdsErrorCode, AdsException,
// AdsErrorException). The codes are the ADS return codes of the protocol.
using System;

namespace TwinCAT.Ads
{
    public enum AdsErrorCode
    {
        NoError = 0,
        MailBoxError = 0x4,
        TargetPortNotFound = 0x6,
        TargetMachineNotFound = 0x7,
        DeviceServiceNotSupported = 0x701,
        DeviceInvalidGroup = 0x702,
        DeviceInvalidOffset = 0x703,
        DeviceInvalidSize = 0x705,
        DeviceNotFound = 0x70C,
        DeviceSyntax = 0x70D,
        DeviceSymbolNotFound = 0x710,
        DeviceNotifyHandleInvalid = 0x714,
        ClientSyncTimeOut = 0x745,
        ClientW32OR = 0x746,
        ClientPortNotOpen = 0x748,
    }

    public class AdsException : Exception
    {
        public AdsException(string message) : base(message) { }
    }

    /// <summary>An ADS call that the target answered with an error code.</summary>
    public class AdsErrorException : AdsException
    {
        public AdsErrorException(string message, AdsErrorCode errorCode)
            : base(string.Format("{0} ({1}: 0x{2:X})", message, errorCode, (int)errorCode))
        {
            ErrorCode = errorCode;
        }

        public AdsErrorCode ErrorCode { get; }
    }
}
