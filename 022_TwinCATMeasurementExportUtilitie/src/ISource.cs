/*
 * Declares the contract for a recording that an export reads from: it exposes global properties
 * and a channel tree, and hands out values as rows or columns or pushes them into an ISink, with
 * both synchronous and asynchronous initialisation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace TwinCAT.Measurement.Export.Utilities
{
    public interface ISource : IDisposable
    {
        ReadOnlyCollection<IProperty> GlobalProperties { get; }
        ReadOnlyCollection<IHierarchyChannel> Channels { get; }
        ReadOnlyCollection<IChannel> SelectedChannels { get; }


        bool CanHandleSyncPull { get; }
        bool CanAsyncPush { get; }
        int CanHandleColumn { get; }
        int CanHandleRows { get; }
        string Name { get; }
        bool UseOversampling { get; set; }
        /// <summary>
        /// StartWithTime is passed by reference, so the implementation can change the caller's flag
        /// before rows are read.
        /// </summary>
        void InitRead(IChannel[] Channels, long StartTime, long EndTime, ref bool StartWithTime);
        IEnumerable<object[]> ReadRowValues(CancellationToken Token, InterpolationMode interpolation);
        IEnumerable<object[]> ReadRowValues(CancellationToken Token, IChannel[] channels, InterpolationMode interpolation);
        IEnumerable<object> ReadColumnValues(IChannel Channel, long StartTime, long EndTime, CancellationToken Token);
        void CompleteRead();
        void PushValues(ISink Sink, long StartTime, long EndTime);

        Task InitAsync();
        void Init();
    }
}
