namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// The library that draws the charts.
    /// </summary>
    public enum GraphicLibrary
    {
        GDI = 0,
        DirectX = 1,
        HMI = 2
    }
}
