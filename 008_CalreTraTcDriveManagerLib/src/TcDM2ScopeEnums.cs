/*
 * Line styles for scope traces and the states a scope view can be in. Both start at zero.
 */
namespace CalreTra.TcDriveManagerLib
{
  public enum TcDM2ScopeDashStyle
  {
    Solid = 0,
    Dash = 1,
    Dot = 2,
    DashDot = 3,
    DashDotDot = 4,
    Custom = 5,
  }

  public enum TcDM2ScopeViewState
  {
    Unknown = 0,
    Config = 1,
    Connected = 2,
    Running = 3,
    Record = 4,
    Reply = 5,
  }
}
