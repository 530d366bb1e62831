namespace CalreTra.TcDriveManagerLib
{
    /// <summary>Names and codes the drive manager shares between its parts.</summary>
    internal static class Const
    {
        // Elements of a System Manager tree item that stores drive manager drives: the drives
        // (one per variant set) are kept in the item's Xml element.
        internal const string XmlElementTreeContainerTag = "Xml";
        internal const string XmlTreeItemDMDriveTag = "TcDMDrive";
        internal const string XmlVariantTag = "Variant";
        internal const string XmlEtherCATTag = "EtherCAT";
        internal const string XmlSlaveTag = "Slave";
        internal const string XmlMailboxTag = "Mailbox";

        // Diagnosis codes of the messages that mark a cleared diagnosis history.
        internal const uint NoDiagMessage = 0x0000;
        internal const uint DiscDriveMessage = 0xFFFF;
    }

    /// <summary>Bits of the SoE position data scaling type (S-0-0076).</summary>
    internal static class DrivePositionDataScaling
    {
        internal const ushort PosScalingTypeMask = 0x0007;
        internal const ushort CountScaling = 0x0000;
        internal const ushort UnitScalingMask = 0x0010;
        internal const ushort UnitScaling = 0x0010;
    }

    /// <summary>Bits of the SoE velocity data scaling type (S-0-0044).</summary>
    internal static class DriveVelocityDataScaling
    {
        internal const ushort ScalingTypeMask = 0x0027;
        internal const ushort RPMScaling = 0x0002;
        internal const ushort UnitReferenceMask = 0x0008;
        internal const ushort ScaledWithPrimaryUnit = 0x0000;
        internal const ushort ReturnScaledMask = 0x0040;
        internal const ushort ReturnScaled = 0x0040;
    }

    /// <summary>Control mode of the AX5000 velocity controller (P-0-0451 eControlMode).</summary>
    internal enum ControllerMode
    {
        Cascade = 0,
        Parallel = 4,
    }

    /// <summary>Feedback connectors of a Motion Designer import (AX5000: both channels' ports).</summary>
    internal enum ImportConnectorType
    {
        DL_port_1 = 1,
        DL_port_2 = 2,
        Optional_encoder = 3,
        Double_SM_Opt_enc = 4,
    }

    /// <summary>Request of the AX5000 encoder file access (P-0-0159 stRequest.eRequest).</summary>
    internal enum FileAccessType
    {
        Read = 0,
        Write = 1,
    }

    /// <summary>Brake control of the AX8000 (0x3xx8:01) and the brake status read back.</summary>
    internal enum Brake
    {
        Disable = 0,
        Internal = 1,
        External = 2,
    }

    internal enum IDriveMotorBrakeStatus
    {
        Closed = 0,
        De_energized = 1,
    }
}

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Feedback connectors of an AX5000 channel as the drive numbers them (tens: port, ones:
    /// channel), like the double optional encoder 41 and 42.
    /// </summary>
    internal enum AX5000FeedbackConnector
    {
        DL_port_1a = 11,
        DL_port_1b = 12,
        DL_port_2a = 21,
        DL_port_2b = 22,
        Optional_encoder_1 = 31,
        Optional_encoder_2 = 32,
    }
}
