namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Whether the server holds the data of a sub data set; an Int32 on the wire.
    /// </summary>
    public enum DataStatus : int
    {
        NotAvailable = 0,
        Available = 1
    }
}
