namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// An event recorded during a measurement: what happened, who caused it and when.
    /// </summary>
    public interface IMeasurementEventInfo
    {
        string EventName { get; }
        string Provoker { get; }
        long TimeStamp { get; }
        string Value { get; }
        string Comment { get; }
        string Eventtype { get; }
    }
}
