/*
 * Keeps a reference-counted set of channel groups. Adding a group that is already present, matched
 * with ==, only raises its RefCount. Removing lowers the count and drops the group once it reaches
 * zero. ST_XYChannelPair simply bundles two client channels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.ScopeClient
{
    internal struct ST_XYChannelPair
    {
        public ClientChannel channelX;
        public ClientChannel channelY;

        public ST_XYChannelPair(ClientChannel chnlX, ClientChannel chnlY)
        {
            this.channelX = chnlX;
            this.channelY = chnlY;
        }
    }

    internal class ChannelGroupCollection : IEnumerable<ChannelGroup>
    {
        List<ChannelGroup> innerList;

        public ChannelGroupCollection()
        {
            innerList = new List<ChannelGroup>();
        }

        public int Count
        {
            get { return this.innerList?.Count ?? 0; }
        }

        /// <summary>
        /// Returns true only when the group is newly stored; on a match the existing instance is
        /// kept and the passed one is not stored.
        /// </summary>
        internal bool Add(ChannelGroup add)
        {
            ChannelGroup find = this.innerList.FirstOrDefault(x => x == add);
            if (find != null)
            {
                find.RefCount++;
                return false;
            }
            else
            {
                this.innerList.Add(add);
                return true;
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no stored group matches. Returns true only
        /// when the count falls to zero or below and the entry is removed; e.g. a group added twice
        /// needs two Remove calls before it leaves the list.
        /// </summary>
        internal bool Remove(ChannelGroup rem)
        {
            ChannelGroup find = this.innerList.First(x => x == rem);
            find.RefCount--;
            if (find.RefCount <= 0)
            {
                this.innerList.Remove(find);
                return true;
            }
            else
            {
                return false;
            }
        }

        public IEnumerator<ChannelGroup> GetEnumerator()
        {
            return this.innerList.GetEnumerator() as IEnumerator<ChannelGroup>;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
