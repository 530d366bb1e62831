/*
 * Declares names for extra motor and brake resistor data fields, and the choices used to select
 * and filter motors. These cover the selection mode, application design, brake kind, motor series
 * and feedback type. The feedback values work as bit flags, so group members can be combined or
 * tested with bitwise operations.
 */
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum MotorDataNameTypeExtra
    {
        /// <summary>
        /// The System.ComponentModel Description attribute carries the label text. It differs from
        /// the member name, for example "f 0" for F0.
        /// </summary>
        [Description("Unknown")]
        Unknown,
        [Description("M 0")]
        M0,
        [Description("Un")]
        Un,
        [Description("Nn")]
        Nn,
        [Description("Mn")]
        Mn,
        [Description("f 0")]
        F0,
        [Description("U 0")]
        V0,
        [Description("Un")]
        Vn,
        [Description("Fn")]
        Fn,
        [Description("T (RT_T curve)")]
        TemperatureSensorRT_T,
        [Description("R (RT_R curve)")]
        TemperatureSensorRT_R,
        [Description("I peak / I n")]
        IpeakVsIn,
        [Description("element I (MiFi curve)")]
        MiFi_I,
        [Description("element M or F (MiFi curve)")]
        MiFi_MorF,
        [Description("element I (Lqi curve)")]
        Lqi_I,
        [Description("element Lq (Lqi curve)")]
        Lqi_Lq,
    }

    internal enum BrakeResistanceDataNameTypeExtra
    {
        OverloadFactor_DutyCycleInPercent,
        OverloadFactor_Factor,
        OverloadFactorAtDutyCycleOnePercent,
    }

    public enum MotorSelectionMode { PrivalixInDatabase, ThirdPartyInDatabase, ManualInput }

    public enum MotorApplicationDesignEnum { Unknown, Stardard, HygienicDesign, IncreasedRotorMomentOfInertia }

    public enum MotorBrakeFilterEnum { All, NoBrake, HoldingBrake }

    public enum PrivalixMotorSeriesEnum
    {
        /// <summary>
        /// The series have the numbers 0 to 8, and All uses 50, outside that range, so it can't
        /// collide with a series.
        /// </summary>
        AM8xxx = 0,
        AL8xxx = 1,
        AM3xxx = 2,
        AL2xxx = 3,
        AAxxxx = 4,
        AMP8xxx = 5,
        AMI8xxx = 6,
        AS20xx = 7,
        ASI8xxx = 8,
        All = 50,
    }

    public enum PrivalixMotorFeedbackEnum
    {
        /// <summary>
        /// Each single feedback kind takes its own bit. The All and ALL members are the bitwise OR
        /// of their singleturn and multiturn members. For example, AllOct18Bit 6 is 2 | 4, and
        /// ALLBissB 384 is 128 | 256.
        /// </summary>
        None = 0,
        Resolver = 1,
        Oct18BitST = 2,
        Oct18BitMT = 4,
        AllOct18Bit = 6,
        HiperfaceSksST = 8,
        HiperfaceSkmMT = 16,
        AllHiperfaceSkX = 24,
        Oct23BitST = 1024,
        Oct23BitMT = 2048,
        AllOct23Bit = 3072,
        Oct24BitST_Safe = 65536,
        Oct24BitMT_Safe = 131072,
        AllOct24Bit = 196608,
        EnDat21ST = 32,
        EnDat21MT = 64,
        ALLEnDat21 = 96,
        BissBST = 128,
        BissBMT = 256,
        ALLBissB = 384,
        EnData30ST = 512,
        EnData30MT = 1024,
        ALLEnData30 = 1536,
        Incremental24V1024Lines = 1537,
        Incremental24V200Lines = 1538,
        Incremental5V1024Lines = 1539,
        ALLDefined = 200191,
        /// <summary>
        /// Equals the bitwise complement of ALLDefined: ~200191 gives -200192.
        /// </summary>
        Others = -200192,
        ALLAvailable = -200191,
    }
}
