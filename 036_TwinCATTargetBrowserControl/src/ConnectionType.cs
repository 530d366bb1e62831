namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// How a filter row joins the result of the rows before it.
    /// </summary>
    enum ConnectionType
    {
        AND = 0,
        OR = 1
    }
}
