/*
 * Declares four drawing options for UI controls: the edge a line sits on, a shape kind, the
 * marquee scroll direction and how a line is routed.
 */
namespace CalreTra.TcDriveManagerUI.Resources
{
    public enum LinePosition { Left, Top, Right, Bottom, }

    public enum Shape { Empty, Rectangle, Ellipse, Arrow, }
    public enum MarqueeDirection { LeftToRight, RightToLeft, TopToBottom, BottomToTop }
    public enum AdvancedLine { Horizontal, Vertical, Direct };
}
