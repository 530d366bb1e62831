/*
 * Declares the contracts the scope client works through: channel frames, client channels, trigger
 * groups, time-shifted channels and display buffers. It also defines a progress callback delegate
 * and a struct that bundles a channel, its display group and its temp CSV file. Only signatures
 * appear here; the behaviour belongs to the implementing classes.
 */
using System;
using System.Drawing;
using System.IO;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient.Exporter;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.ScopeClient
{
    public delegate void IncrementProgess(float progressIncrement);

    public interface IChannelFrame
    {
        ClientChannel Channel { get; }
        long[] Times { get; }
        object[] Values { get; }

        /// <summary>
        /// Scale bounds for the frame, to be read together with ValidMinMax.
        /// </summary>
        double[] ScaleMin { get; }
        double[] ScaleMax { get; }

        bool ValidMinMax { get; }

        object GetValue(int idx);
        int Length { get; }
    }

    public interface IClientChannel
    {
        string Name { get; set; }

        object Tag { get; set; }

        /// <summary>
        /// Reads one frame from an ADS binary reader, given the sample count for the channel.
        /// </summary>
        IChannelFrame ReadFrame(AdsBinaryReader reader, long channelSamples);

        void CorrectDescription(ChannelDescription descr);
    }

    public interface ITcAdsScopeClient : IDisposable
    {
        IClientTriggerGroup AddTriggerGroup(TriggerEventAction triggerAction);
    }

    public interface IClientTriggerGroup
    {
        bool ChopPostTrigger { get; set; }

        bool ChopPreTrigger { get; set; }

        bool ClearChartWithTrigger { get; set; }

        long PosttriggerTime { get; set; }

        int PreTriggerPercent { get; set; }

        long PretriggerTime { get; set; }

        long SubSaveLength { get; set; }

        TriggerEventAction TriggerAction { get; }

        bool UseLocalCopyIfPossible { get; set; }

        event EventHandler<TriggerReleasedEventArgs> TriggerReleasedEvent;
        event EventHandler<UsedDisplayGroupsEventArgs> CollectConnectedDisplayGroups;

        /// <summary>
        /// SetHandle and GroupHandle default to uint.MaxValue when omitted. The second overload
        /// takes a system id and a path to observe instead of a channel and threshold.
        /// </summary>
        TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, TriggerReleaseOptions releaseOption, double threshold, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue);
        TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(AmsNetId relatedSystem, string observePath, bool includeSubDirectories, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue);

        /// <summary>
        /// Two overloads return a name paired with an Image. The third takes a destination
        /// directory and returns a string.
        /// </summary>
        Tuple<string, Image> GetImageFromServer(string path, params string[] existingFiles);
        Tuple<string, Image> GetImageFromServer(string path, uint singleGroupHandle, params string[] existingFiles);
        string GetImageFromServer(string path, string imageDestinationDir, uint singleGroupHandle = uint.MaxValue);

        TcAdsScopeClientSingleTriggerSet AddTimeTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, long interval, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue);
    }

    public interface ITimeShiftCCOwner
    {
        /// <summary>
        /// Creates a channel for a given time shift; DisposeTimeShiftCC is its counterpart.
        /// </summary>
        TimeShiftClientChannel RegisterTimeShiftClientChannel(long timeShift);
        void DisposeTimeShiftCC(TimeShiftClientChannel timeShiftClientChannel);
    }

    interface IDisplayBuffer
    {
        // Which Display buffer should be get....?
        long BufferStartTime { get; }
        long BufferEndTime { get; }

        // for whoch channel is the buffer...
        ClientChannel Channel { get; }

        // create new value Frame
        void AddDisplayFrame(IChannelFrame frame);
        /// <summary>
        /// Both variants build a frame from a start and an end time but return different frame
        /// types.
        /// </summary>
        DisplayFrameEventArgs.ChannelFrame NewDisplayFrame(long FST, long FET);
        SingleChannelFrame NewDisplayFrame2(long FST, long FET);
        void TrimDisplayBuffer(long begin, long end);
        void ClearDisplayBuffer();

        double[] MinScale { get; }
        double[] MaxScale { get; }
        bool ValidMinMax { get; }

        object PickData(long pickPosition, bool isLive = false);
        long PickTime(int idx, long offset);
    }

    /// <summary>
    /// Groups a channel, a display group and a CSVTempFile so the three can be passed as one value.
    /// </summary>
    struct ParallelForeachParam
    {
        internal IScopeChannel channel;
        internal DisplayGroup dg;
        internal CSVTempFile File;
    }
}
