namespace Privalix.TcDriveCommon.FcnParse
{
  /// <summary>
  /// This class is used to represent an integer number like 1 or -1000. If the user want's to 
  /// divide e. g. 5/2 then there will be in fact a <see cref="FloatingNumberNode"/> used.
  /// </summary>
  public class IntegerNumberNode : NumberNode
  {
    private IntegerNumberNode()
    { }
  }
}
