namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// The item names and the names in the development environment of the scope's members.
    /// </summary>
    internal static class EntryString
    {
        internal static class ItemName
        {
            public const string ChartLayer = "Chart Layer";
        }

        internal static class NameDevenv
        {
            public const string ChartLayer = "ChartLayer";
        }
    }
}
