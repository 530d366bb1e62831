/*
 * Enumerations for drive reports, safety functions, SoE axis states, motor speed limits,
 * synchronous motor modes, TwinCAT versions and which parameter value to read. The types share no
 * state and only give names to numbers.
 */
using System.ComponentModel;

namespace CalreTra.TcDriveManagerLib
{
  public enum ReportType
  {
    /// <summary>
    /// Information is 0, so a ReportType field left at its default reads as Information.
    /// </summary>
    Information = 0,
    Error = 1,
    Warning = 2,
  }

  public enum SafetyFunctionType
  {
    [Description("SS1 (Safe stop 1) with STO (Safe torque off)")]
    SS1wSTO = 0,
    [Description("SS2 (Safe stop 2) with SOS (Safe operation stop)")]
    SS2wSOS = 1,
    [Description("SLS (Safely-limited speed)")]
    SLS = 2,
    [Description("SSM (Safe speed monitor)")]
    SSM = 3,
    [Description("SSR (Safe speed range)")]
    SSR = 4,
    [Description("SLP (Safely-limited position)")]
    SLP = 5,
  }

  public enum SoEAxisState
  {
    NotReady = 0,
    NotReadyWithError = 8192,
    ControlSectionReady = 16384,
    DriveReady = 32768,
    /// <summary>
    /// AxisOp (49160) is AxisHalt (49152) plus 8, and AxisOpWithError (57352) is AxisOp plus 8192,
    /// the value of NotReadyWithError.
    /// </summary>
    AxisOp = 49160,
    AxisOpWithError = 57352,
    AxisHalt = 49152,
    AxisError = 24576,
    AxisError2 = 40960,
  }

  public enum SyncMotorVmaxForNcFavoriteOptionEnum
  {
    VThermalMax = 0,
    VmaxComplex = 1,
  }

  public enum SynchronDaldaRelMode
  {
    DaldaRelWithFeedback = 0,
    Sensorless = 1,
    // Names of the drive manager's pages that no member above stands for.
    BLDC = 1001,
    MRAC = 1002,
  }

  public enum TwinCATVersion
  {
    Unknown = 0,
    V2x = 1,
    V3x = 2,
    ENI = 3,
  }

  public enum WhichValue
  {
    /// <summary>
    /// Unknown is 0, so a WhichValue left at its default means no value kind was chosen.
    /// </summary>
    Unknown = 0,
    SetValue = 1,
    ActValue = 2,
    DefaultValue = 3,
    MinValue = 4,
    MaxValue = 5,
    DatabaseValue = 6,
    Startuplist = 7,
  }
}
