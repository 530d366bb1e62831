/*
 * Reports the shortest and longest sample time and the record time as strings, with counts of free
 * sample times and oversamples.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsTimes
    {
        int FreeSampleTimes { get; }
        string MaxSampleTime { get; }
        string MinSampleTime { get; }
        int Oversamples { get; }
        string RecordTime { get; }
    }
}
