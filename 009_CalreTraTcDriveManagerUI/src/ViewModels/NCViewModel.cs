/*
 * Declares the position offset source and display unit, and the NC set-position mode, numbered 1
 * and 2.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum PosOffsetSourceEnum { Encoder, Drive }
    public enum PosOffsetDisplayUnitType { NC, Drive }
    public enum NcAxisSetActPosMode { Absolute = 0x1, Relative = 0x2 }
}
