namespace Privalix.TcDriveCommon.FcnParse
{
  /// <summary>
  /// This class is used to represent a floating number like 0.5; or the old matlab syntax 10^-3
  /// </summary>
  public class FloatingNumberNode : NumberNode
  {
    internal FloatingNumberNode()
    { }

    internal FloatingNumberNode(double x)
      : base(x)
    { }

    internal FloatingNumberNode(long x, long y = 1)
      : base(x, y)
    { }
  }
}
