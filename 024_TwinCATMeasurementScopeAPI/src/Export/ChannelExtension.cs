/*
 * Extension methods that classify a channel for export by reading its acquisition interpreters:
 * how many it has, whether it is an array, and its usages, data types and sample time. Most checks
 * read only the first interpreter's acquisition, so a channel with none counts as non-array, with
 * sample time uint.MaxValue. A formatter turns a sample time into a short unit string, and a
 * header flag test tells whether units are included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal static class ChannelExtension
    {
        internal static bool IsMultiDimensionalChannel(this Channel channel)
        {
            // True only for two or more interpreters; a single one gives false.
            return channel.SubMember.OfType<AcquisitionInterpreter>().Count() > 1;
        }

        internal static bool IsArrayChannel(this Channel channel)
        {
            var acq = channel.FirstOrDefault<AcquisitionInterpreter>()?.Acquisition;

            // An array acquisition with ForceOversampling set is not treated as an array channel.
            return acq != null && acq.IsArray && acq.ForceOversampling == false;
        }

        internal static bool ContainsArrayChannel(this IEnumerable<Channel> channels)
        {
            return channels.Any(x => IsArrayChannel(x));
        }

        internal static bool ContainsDifferentSampletimes(this IEnumerable<Channel> channels)
        {
            uint actSamleTime = 0;

            foreach (var chan in channels)
            {
                // The first nonzero sample time becomes the reference. A channel reporting 0
                // leaves it unset, so the next channel takes its place. Empty or single-channel
                // input returns false.
                if (actSamleTime == 0)
                {
                    actSamleTime = GetSampleTime(chan);
                    continue;
                }

                // A channel with no interpreters reports uint.MaxValue, so mixing it with normal
                // channels counts as different sample times.
                if (actSamleTime != GetSampleTime(chan))
                {
                    return true;
                }
            }

            return false;
        }

        internal static bool ContainsDirection(this Channel channel, DataUsage Direction)
        {
            return channel.SubMember.OfType<AcquisitionInterpreter>().Any(x => x.Usage == Direction);
        }

        internal static DataUsage[] GetDataUsages(this Channel channel)
        {
            // The usages come back sorted by their enum order, the same order
            // GetAcquisitionInterpreter uses.
            return channel.GetSubMember<AcquisitionInterpreter>()
                .Select(x => x.Usage)
				.OrderBy(x => x)
                .Select(x => x).ToArray();
        }

        internal static AcquisitionInterpreter[] GetAcquisitionInterpreter(this Channel channel)
        {
            return channel.GetSubMember<AcquisitionInterpreter>()
                .OrderBy(x => x.Usage)
                .ToArray();
        }

        internal static bool ContainsIndex(this Channel channel, int Index)
        {
            // Negative indices are rejected before the lookup. The valid range is 0 to ArrayLength
            // - 1, matching GetMaxIndex.
            if (Index < 0)
            {
                return false;
            }

            var acq = (channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault())?.Acquisition;

            return acq != null && acq.IsArray && acq.ForceOversampling == false && Index < acq.ArrayLength;
        }

        internal static int GetMaxIndex(this Channel channel)
        {
            var acq = (channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault())?.Acquisition;

            if (acq != null && acq.IsArray && acq.ForceOversampling == false)
            {
                return acq.ArrayLength - 1;
            }

            // Non-array channels report 0, the same as a one-element array.
            return 0;
        }

        internal static uint GetSampleTime(this Channel channel)
        {
            var acq = (channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault())?.Acquisition;

            if (acq != null)
            {
                return acq.SampleTime;
            }

            // uint.MaxValue marks a missing acquisition; ToSampleTimeString prints it as "*ms".
            return uint.MaxValue;
        }

        internal static bool ContainsDataType(this Channel channel, Scope2DataType DataType)
        {
            return channel.SubMember.OfType<AcquisitionInterpreter>().Select(x => x.Acquisition.DataType).Any(x => x == DataType);
        }

        internal static Scope2DataType GetDataType(this Channel channel, DataUsage Direction = DataUsage.Y)
        {
            var interFace = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == Direction);
            // Returns the enum's default value when no interpreter has the requested usage.
            return interFace?.Acquisition.DataType ?? default(Scope2DataType);
        }

        internal static string ToSampleTimeString(this uint SampleTime)
        {
            // The value is read in 100 ns units, since dividing by 10 gives microseconds.
            if (SampleTime == uint.MaxValue || SampleTime == 0)
            {
                return "*ms";
            }
            else if (SampleTime < 10000)
            {

                return $"{SampleTime / 10}us";
            }
            else if (SampleTime < 10000000)
            {
                // Integer division truncates: 25000 is 2.5 ms but yields "2ms".
                return $"{SampleTime / 10000}ms";
            }
            else
            {
                return $"{SampleTime / 10000000}s";
            }
        }
    }
}

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal static class HeaderKonfigExtension
    {
        /// <summary>Whether the header names the units, so that the values are given in them.</summary>
        public static bool IncludeUnit(this TwinCAT.Scope2.Communications.HeaderKonfig header)
        {
            // All bits of Unit must be set in the header flags.
            return (header & TwinCAT.Scope2.Communications.HeaderKonfig.Unit) == TwinCAT.Scope2.Communications.HeaderKonfig.Unit;
        }
    }
}
