/*
 * Options and results for a Bode plot measurement: error codes, measurement modes, excitation
 * signal generators, trace levels and velocity amplitude scaling. Several carry Description text
 * for display.
 */
using System.ComponentModel;

namespace CalreTra.TcDriveManagerLib
{
  /// <summary>
  /// Each value after None is its own power of two (1, 2, 4, 8), so None at 0 is the only one with
  /// no bit set.
  /// </summary>
  public enum TcDM2BodeplotError
  {
    None = 0,
    Unkown = 1,
    NotStarted = 2,
    Aborted = 4,
    Timeout = 8,
  }

  public enum TcDM2BodeplotMode
  {
    Default = 0,
    Velocity_1_DynContainer = 18,
    Velocity1_Velocity1_d_dt = 25,
    /// <summary>
    /// Fallback at 999 lies well apart from the other mode numbers.
    /// </summary>
    Fallback = 999,
  }

  public enum TcDM2BodeplotSignalGenerator
  {
    Sinus = 1,
    MultiSinus = 2,
    Chirp = 3,
    PRBS = 4,
  }

  public enum TcDM2BodeplotTraceLevel
  {
    [Description("Always")]
    Always = 0,
    [Description("Error")]
    Error = 1,
    [Description("Warning")]
    Warning = 2,
    [Description("Info")]
    Info = 3,
    [Description("Verbose")]
    Verbose = 4,
  }

  public enum TcDM2BodeplotVelocityAmplitudeScalingMode
  {
    /// <summary>
    /// Member names cannot hold "/" or spaces, so the Description gives the readable form, such as
    /// "1/f".
    /// </summary>
    [Description("1/f")]
    reciprocal_f = 0,
    [Description("constant")]
    constant = 1,
    [Description("1/5 at 1000Hz")]
    reciprocal_5_at_1000Hz = 2,
    [Description("1/10 at 1000Hz")]
    reciprocal_10_at_1000Hz = 3,
    [Description("1/20 at 1000Hz")]
    reciprocal_20_at_1000Hz = 4,
    [Description("1/50 at 1000Hz")]
    reciprocal_50_at_1000Hz = 5,
    [Description("1/100 at 1000Hz")]
    reciprocal_100_at_1000Hz = 6,
    [Description("1/250 at 1000Hz")]
    reciprocal_250_at_1000Hz = 7,
    [Description("Autoscale Low")]
    Autoscale_Low = 8,
    [Description("Autoscale")]
    Autoscale = 9,
    [Description("Autoscale High")]
    Autoscale_High = 10,
  }
}
