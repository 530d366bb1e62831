namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    public enum ChannelHighlightingMode
    {
        Disabled = 0,
        Enabled = 1,
        DoubleClick = 2,
    }

    public enum Direction
    {
        Forward,
        Reverse
    }


    public enum ErrorType
    {
        Error,
        Warning,
        Information
    }
}
