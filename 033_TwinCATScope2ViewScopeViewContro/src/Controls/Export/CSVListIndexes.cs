namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>Positions of the header presets in the CSV header list.</summary>
    internal enum CSVHeader
    {
        NoHeader,
        FullHeader,
        ShortHeader,
        NameOnlyHeader,
        Custom
    }

    /// <summary>Positions of the decimal marks in the CSV decimal mark list.</summary>
    internal enum Decimal
    {
        Point,
        Comma
    }
}
