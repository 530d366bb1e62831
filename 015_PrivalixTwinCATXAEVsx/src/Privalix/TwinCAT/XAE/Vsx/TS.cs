/*
 * Declares an empty public class with no members or behavior.
 */
namespace Privalix.TwinCAT.XAE.Vsx {
  using Privalix.TwinCAT.XAE.Vsx.Interfaces;
    
  public class TS {
  }
}
