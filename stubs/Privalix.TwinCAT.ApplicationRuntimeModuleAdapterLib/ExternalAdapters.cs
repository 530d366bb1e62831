// Stand-in for the application runtime module adapters of the user-mode TwinCAT runtime
// (Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib): the extensions of the external source and sink
// adapter objects. A source takes time-stamped samples from outside and writes them into the process image
// of its target object in the cycles of the target's task; a sink takes a sample of its target's process
// image after each cycle and hands the samples out in blocks. The link (target object, index offset, size,
// context) is kept in the adapter object's parameters, so it is saved and loaded with the configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Privalix.TwinCAT.RuntimeAdapterLib;
using Privalix.TwinCAT.RuntimeProxyLib;

namespace Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib
{
    public delegate void ReadFromSourceEventHandler(uint oid, ulong timestamp_ns, uint nAvailableBufferSamples, uint nMaxBufferSamples);

    public delegate void UpdateRequestEventHandler(uint oid, ulong timestamp_ns, uint nBufferedSamples);

    public abstract class TcLinkAdapter : ITcAdapterExtension
    {
        internal const int DEVICE_INVALID_STATE = unchecked((int)0x98110012);
        internal const int BUFFER_FULL = unchecked((int)0x98110005);
        internal const int INVALID_SIZE = unchecked((int)0x98110705);

        protected readonly Queue<Tuple<ulong, byte[]>> samples = new Queue<Tuple<ulong, byte[]>>();

        protected TcComObjectAdapter Owner { get; private set; }

        public void Attach(TcComObjectAdapter owner) { Owner = owner; }

        /// <summary>Links the adapter to size bytes at this index group (an object's process image) and offset.</summary>
        public void SetLinkInfo(uint indexGroup, uint indexOffset, uint byteSize, uint contextId)
        {
            var target = Owner.RuntimeAdapter.GetObjectByIndexGroup(indexGroup);
            if (target == null)
                throw new COMException(string.Format("No object with index group #x{0:X8}.", indexGroup), unchecked((int)0x98110702));
            Owner.SetParameterValue("Target.ADI", target.ObjectId);
            Owner.SetParameterValue("Target.PID", indexOffset);
            Owner.SetParameterValue("ByteSize", byteSize);
            Owner.SetParameterValue("Target.Context", contextId);
        }

        public uint TargetObjectId => Owner.GetParameterValue("Target.ADI");
        protected uint ByteSize => Owner.GetParameterValue("ByteSize");
        protected uint MaxSamples => Owner.GetParameterValue("MaxBufferSamples");
        protected uint TargetIndexGroup => Owner.RuntimeAdapter.GetObjectByOid(TargetObjectId).IndexGroup;
        protected uint TargetOffset => Owner.GetParameterValue("Target.PID");
    }

    public class TcExternalSourceAdapter : TcLinkAdapter, ITcTaskSource
    {
        /// <summary>The task needs the samples up to timestamp_ns.</summary>
        public event ReadFromSourceEventHandler ReadFromSource;

        /// <summary>Takes one sample of ByteSize bytes per time stamp: values are bytes or an array of numbers.</summary>
        public void WriteTimeTable(ulong[] timestamps_ns, object values, uint flags)
        {
            if (Owner.State != TC_TCOM_STATE.TC_TCOM_STATE_OP || !Owner.RuntimeAdapter.IsRunning)
                throw new COMException("The source adapter " + Owner.Name + " is not running.", DEVICE_INVALID_STATE);
            byte[] bytes = values as byte[];
            if (bytes == null)
            {
                var array = values as Array ?? new[] { values };
                if (array is object[])
                {
                    var typed = Array.CreateInstance(array.GetValue(0).GetType(), array.Length);
                    Array.Copy(array, typed, array.Length);
                    array = typed;
                }
                bytes = new byte[Buffer.ByteLength(array)];
                Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
            }
            int size = (int)ByteSize;
            if (size == 0 || bytes.Length < timestamps_ns.Length * size)
                throw new COMException(string.Format("{0} bytes are no {1} samples of {2} bytes.", bytes.Length, timestamps_ns.Length, size), INVALID_SIZE);
            lock (samples)
            {
                if (samples.Count + timestamps_ns.Length > MaxSamples)
                    throw new COMException("The buffer of " + Owner.Name + " is full.", BUFFER_FULL);
                for (int i = 0; i < timestamps_ns.Length; i++)
                    samples.Enqueue(Tuple.Create(timestamps_ns[i], bytes.Skip(i * size).Take(size).ToArray()));
            }
        }

        public ulong? NextSampleTime
        {
            get { lock (samples) return samples.Count > 0 ? samples.Peek().Item1 : (ulong?)null; }
        }

        public void Request(ulong time)
        {
            uint available;
            lock (samples)
                available = (uint)samples.Count;
            ReadFromSource?.Invoke(Owner.ObjectId, time, available, MaxSamples);
        }

        public bool Deliver(ulong time)
        {
            Tuple<ulong, byte[]> last = null;
            lock (samples)
            {
                while (samples.Count > 0 && samples.Peek().Item1 <= time)
                    last = samples.Dequeue();
            }
            if (last != null)
                Owner.RuntimeAdapter.WriteImage(TargetIndexGroup, TargetOffset, last.Item2);
            return last != null;
        }
    }

    public class TcExternalSinkAdapter : TcLinkAdapter, ITcTaskSink
    {
        /// <summary>BufferSize samples (or more) wait to be read.</summary>
        public event UpdateRequestEventHandler UpdateRequest;

        /// <summary>The bytes of the newest sample.</summary>
        public object ActValue { get; private set; }

        public void Collect(ulong time)
        {
            var data = Owner.RuntimeAdapter.ReadImage(TargetIndexGroup, TargetOffset, ByteSize);
            uint count;
            lock (samples)
            {
                ActValue = data;
                samples.Enqueue(Tuple.Create(time, data));
                while (samples.Count > MaxSamples)
                    samples.Dequeue();
                count = (uint)samples.Count;
            }
            if (count >= Owner.GetParameterValue("BufferSize"))
                UpdateRequest?.Invoke(Owner.ObjectId, time, count);
        }

        /// <summary>Takes up to count of the oldest samples: their times and their bytes one after the other.</summary>
        public void ReadTimeTable(out ulong[] times, out byte[] values, uint count, uint flags)
        {
            lock (samples)
            {
                var taken = Enumerable.Range(0, (int)Math.Min(count, samples.Count)).Select(i => samples.Dequeue()).ToList();
                times = taken.Select(s => s.Item1).ToArray();
                values = taken.SelectMany(s => s.Item2).ToArray();
            }
        }
    }
}
