namespace Privalix.TwinCAT.XAE.Vsx {
  /// <summary>
  /// This class encapsulates a COM-Pointer on the interface type ITcTypeInstance.
  /// </summary>
  // COM Wrapper around TwinCAT interface
  public class ITcTypeInstanceDCO : CDisposableComObj<TCatSysManagerLib.ITcTypeInstance> {
    /// <summary>
    /// Adds no null check, unlike the project and type system wrappers.
    /// </summary>
    public ITcTypeInstanceDCO(TCatSysManagerLib.ITcTypeInstance ip)
      : base(global::TwinCAT.XAE.VsxLibModule.TraceCCW, ip) {
    }
  }
}
