namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A Y axis of array channels, with the axis that gives the X values of the array elements.
    /// </summary>
    public interface IScopeArrayAxis : IScopeYAxis
    {
        IScopeYAxis DependentXAxis { get; set; }
    }
}
