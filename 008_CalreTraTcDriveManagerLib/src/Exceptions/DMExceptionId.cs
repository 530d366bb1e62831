/*
 * Codes for kinds of drive manager exceptions, with Unknown as zero.
 */
namespace CalreTra.TcDriveManagerLib.Exceptions
{
  public enum DMExceptionId
  {
    Unknown = 0,
    NotImplementedException = 1,
    NotSupportedException = 2,
    OutofRangeException = 3,
  }
}
