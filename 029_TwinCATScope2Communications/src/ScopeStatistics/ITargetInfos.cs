/*
 * Describes one target for the statistics: AMS Net ID, port, device, TwinCAT version and OS image,
 * task sample time, context mask, a data type table, record counts overall and on the local
 * server, a total and a key.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface ITargetInfos
	{
        string AMSNetId { get; }
        int ContextMask { get; }
        object[,] DataTypes { get; }
        string Device { get; }
        IOsImage OSInformation { get; }
        int Records { get; }
        int RecordsOnLocalServer { get; }
        int TargetPort { get; }
        string TaskSampleTime { get; }
        string TcVersion { get; }
        int Total { get; }
        string Key { get; }
    }
}
