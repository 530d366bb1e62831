using System;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The messages a scope client sends the scope server for a configuration, each encoded,
    /// decoded and encoded again: connect, one channel description per enabled channel, the
    /// trigger groups, the run mode and a data block of samples.
    /// </summary>
    public class ScopeMessagesVerb : IVerb
    {
        public string Name => "scopemsg";
        public string Usage => "<file.tcscope>  (server messages of a configuration, encoded and decoded)";

        public int Run(string[] args)
        {
            // The cast throws InvalidCastException if ReadScope returns another IScopeView
            // implementation.
            var scope = (ScopeViewSerializable)ScopeXmlSerializer.ReadScope(args[0]);
            bool all = true;
            var connect = new ConnectScopeWriteData(scope.Operating.RunMode, scope.Operating.StopMode, scope.Operating.DataFileName,
                scope.Operating.ServerUseFileStore, true, "127.0.0.1.1.1", scope.Title, 7);
            // Each message is decoded from its own buffer and encoded again; Report then compares
            // the two byte arrays.
            var connectBack = new ConnectScopeWriteData(connect.ToAdsBuffer());
            // &= on bool does not short-circuit, so every message is reported even after one
            // differs.
            all &= Report("connect (" + connectBack.ClientName + ", " + connectBack.StartMode + ", " + connectBack.ServerWorkFolder + ")", connect.ToAdsBuffer(), connectBack.ToAdsBuffer());
            all &= Report("connect answer", new ConnectScopeReadData(3).ToAdsBuffer(), new ConnectScopeReadData(new ConnectScopeReadData(3).ToAdsBuffer()).ToAdsBuffer());

            // Each XY channel yields two acquisitions, ".X" and ".Y". Disabled ones are dropped
            // after that split, so an XY channel can contribute only one.
            var acquisitions = scope.Charts.SelectMany(c => c.YAxes).SelectMany(a => a.Channels).Select(c => Tuple.Create(c.Name, c.Acquisition))
                .Concat(scope.Charts.SelectMany(c => c.XYAxes).SelectMany(a => a.XYChannels)
                    .SelectMany(c => new[] { Tuple.Create(c.Name + ".X", c.XAcquisition), Tuple.Create(c.Name + ".Y", c.Acquisition) }))
                .Where(t => !t.Item2.Disabled).ToList();
            foreach (var channel in acquisitions)
            {
                byte[] bytes = new ChannelDescription(channel.Item2).ToAdsBuffer();
                var back = new ChannelDescription(bytes);
                all &= Report("channel " + channel.Item1 + " (" + back.AdsSymbolName + ", " + back.DataType + ")", bytes, back.ToAdsBuffer());
            }

            uint group = 0;
            foreach (ScopeTriggerGroupSerializable trigger in scope.TriggerModule.TriggerGroups)
            {
                // A trigger set's number is its position within its group. Group numbers count
                // from 0 across all groups, and no direction triggers are bound.
                var singles = trigger.TriggerSets.Select((s, i) => new BindSingleTriggerSettings((uint)i, s.ConnectedChannelHandle, s.ReleaseOption, s.Threshold)).ToArray();
                var bind = new BindTriggerGroupSettings(group++, singles, new BindSingleDirTriggerSettings[0]);
                all &= Report("trigger group " + trigger.Title, bind.ToAdsBuffer(), new BindTriggerGroupSettings(bind.ToAdsBuffer()).ToAdsBuffer());
            }

            // Index i is the channel's position in acquisitions, the same order as the channel
            // descriptions above. Its sample time fills all three time slots.
            var times = acquisitions.Select((a, i) => new ChannelRecordTimes(i, a.Item2.SampleTime, a.Item2.SampleTime, a.Item2.SampleTime, a.Item2.UseTaskSampletime)).ToArray();
            var run = new RunModeDescription(scope.Operating.RecordTime, times);
            all &= Report("run mode", run.ToAdsBuffer(), new RunModeDescription(run.ToAdsBuffer()).ToAdsBuffer());

            var ops = new doubleSampleOperations();
            // There are 100 points spaced 10000 ticks apart (1 ms), with sine values. The largest
            // is at index 16 (sin 1.6 ≈ 0.9996).
            var points = Enumerable.Range(0, 100).Select(i => new DataPoint<double>(i * 10000L, Math.Sin(i / 10.0)));
            // 1000000 equals the 100 points times the 10000-tick spacing.
            var block = new DataBlock<double>(0, points, 0, 1000000, 10000, ops);
            var blockBack = new DataBlock<double>(block.ToAdsBuffer(), ops);
            all &= Report("data block (" + blockBack.Samples.Count + " samples, max at " + blockBack.IndexOfMaxValue + ")", block.ToAdsBuffer(), blockBack.ToAdsBuffer());
            return all ? 0 : 2;
        }

        private static bool Report(string name, byte[] encoded, byte[] again)
        {
            // Arrays of different lengths are never equal.
            bool equal = encoded.SequenceEqual(again);
            Console.WriteLine(name + ": " + encoded.Length + " bytes, " + (equal ? "decodes to the same message" : "DIFFERS after decoding"));
            return equal;
        }
    }
}
