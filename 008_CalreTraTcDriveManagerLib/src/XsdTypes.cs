using System.Collections.Generic;
using System.Xml.Serialization;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    // Classes of the drive manager's configuration schema that the schema classes of this
    // folder name as element types.

    /// <summary>A table of a synchronous motor's base data (current-dependent values).</summary>
    [XmlType(AnonymousType = true)]
    public class SynchronousMotorTypeBaseDataTable : ParameterTypeDataTable { }

    /// <summary>A table of a linear synchronous motor's base data (force over current).</summary>
    [XmlType(AnonymousType = true)]
    public class SynchronousMotorTypeBaseLinearDataTable : ParameterTypeDataTable { }

    /// <summary>A table of a rotary synchronous motor's base data (torque over current).</summary>
    [XmlType(AnonymousType = true)]
    public class SynchronousMotorTypeBaseRotaryDataTable : ParameterTypeDataTable { }

    /// <summary>A table of a motor assembly (temperature sensor resistance over temperature).</summary>
    [XmlType(AnonymousType = true)]
    public class SynchronousMotorTypeAssemblyDataTable : ParameterTypeDataTable { }

    /// <summary>The ready-to-operate output of a channel.</summary>
    [XmlType(AnonymousType = true)]
    public class RTOTypeReadyToOperateOutput
    {
        public RTOTypeReadyToOperateOutputConfiguration Configuration { get; set; }
    }

    /// <summary>The ready-to-operate input of a channel.</summary>
    [XmlType(AnonymousType = true)]
    public class RTOTypeReadyToOperateInput
    {
        public RTOTypeReadyToOperateInputConfiguration Configuration { get; set; }
    }

    /// <summary>Manufacturer-specific part of a BiSS-B feedback.</summary>
    [XmlType(AnonymousType = true)]
    public class BissBModeFbDataTypeOEM { }

    /// <summary>Manufacturer-specific part of a BiSS-C feedback.</summary>
    [XmlType(AnonymousType = true)]
    public class BissCModeFbDataTypeOEM { }

    /// <summary>The bleeder connected to an infeed.</summary>
    [XmlType(AnonymousType = true)]
    public class InfeedTypeConnectedBleeder { }

    /// <summary>The acceleration control loop of the U/f control.</summary>
    [XmlType(AnonymousType = true)]
    public partial class UFControlTypeAccelerationControlLoop : PIType { }

    /// <summary>Controller settings of a synchronous motor.</summary>
    [XmlType(AnonymousType = true)]
    public class ControllerTypeSynchron
    {
        public SynchronDaldaRelMode DaldaRelMode { get; set; }
    }

    /// <summary>Scaling settings of the controller.</summary>
    [XmlType(AnonymousType = true)]
    public class ControllerTypeScaling { }

    /// <summary>A drive of a group in the drive manager project.</summary>
    [XmlType(AnonymousType = true)]
    public class DriveManagerPrjGroupDriveRef
    {
        [XmlAttribute]
        public int Id { get; set; }
    }

    /// <summary>Logic that combines the multiplexers of a probe unit.</summary>
    [XmlType(AnonymousType = true)]
    public class ProbeUnitTypeLogic
    {
        public ProbeUnitTypeLogicLogicOperation LogicOperation { get; set; }

        /// <summary>The probe input is high active (negation flag 0).</summary>
        public bool HighActive { get; set; }

        [XmlIgnore]
        public List<ProbeUnitTypeLogicLogicOperation> SupportedLogicOperations { get; set; }
    }

    /// <summary>The edges a probe unit latches on.</summary>
    [XmlType(AnonymousType = true)]
    public class ProbeUnitTypeProbeControl
    {
        public bool ActivePositiveEdge { get; set; }

        public bool ActiveNegativeEdge { get; set; }

        /// <summary>False where the terminal latches on one edge only.</summary>
        [XmlIgnore]
        public bool CanActivateBothPosAndNegEdge { get; set; } = true;
    }

    /// <summary>A probe unit signal taken from a drive parameter (software trigger).</summary>
    [XmlType(AnonymousType = true)]
    public class ProbeUnitTypeSignalSelectionSoftware : ProbeUnitSignalType
    {
        /// <summary>Path of the parameter (e.g. "P-0-0200.2") whose value triggers.</summary>
        public string ParameterIndexPath { get; set; }

        public override string ToString()
        {
            return ParameterIndexPath ?? base.ToString();
        }
    }

    /// <summary>Marker type of an NC parameter whose value is a text.</summary>
    public struct TextStruct { }
}
