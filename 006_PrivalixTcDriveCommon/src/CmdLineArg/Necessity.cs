/*
 * Splits options into two groups; optional ones are tried first at each position.
 */
namespace Privalix.TcDriveCommon.CmdLineArg
{
    internal enum Necessity
    {
        Necessary = 1,
        Optional = 2,
    }
}
