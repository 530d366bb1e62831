/*
 * Declares the contract for an export target that receives channel data from an ISource, either
 * writing a whole time range through WriteData, which takes a CancellationToken, or accepting
 * single rows and columns, and reports its Progress through the ProgressChanged event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace TwinCAT.Measurement.Export.Utilities
{
    public interface ISink : IDisposable
    {
        bool CanPull { get; }
        bool CanPush { get; }
        int CanHandleColumn { get; }
        int CanHandleRow { get; }
        int RowCount { get; }
        void Init(ReadOnlyCollection<IProperty> GlobalProperties, string SourceName);
        void InitChannels(ISource Source);
        bool WriteData(ISource Source, long StartTime, long EndTime, CancellationToken Token);
        void WriteDataRow(IChannel[] Channels, object[] Values);
        void WriteDataColumn(IChannel Channel, object[] Values);
        IEnumerable<IChannel[]> GetRowConfigurations(ISource Source);
        double Progress { get; }
        event System.EventHandler ProgressChanged;
    }
}
