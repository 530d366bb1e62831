using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Analytics.DataScout
{
    internal static class ChannelExtensions
    {
        /// <summary>The channels of the tree with the full names, in the order of the names; names not found are left out.</summary>
        public static IEnumerable<IChannel> Find(this IEnumerable<IHierarchyChannel> channels, IEnumerable<string> fullNames)
        {
            var all = new Dictionary<string, IChannel>();
            var open = new Stack<IHierarchyChannel>(channels);
            while (open.Count > 0)
            {
                var channel = open.Pop();
                if (!all.ContainsKey(channel.FullName))
                    all.Add(channel.FullName, channel);
                foreach (var sub in channel.SubChannels)
                    open.Push(sub);
            }
            return fullNames.Where(all.ContainsKey).Select(x => all[x]);
        }
    }
}
