/*
 * Holds a set of ClientChannel objects, with duplicates removed and sorted by FileHandle, plus a
 * sample-time priority index. Groups compare equal under == when index and channels match position
 * by position. Validate checks that the channels share one Target and sample time and exist in a
 * given client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    class ChannelGroup
    {
		[Obsolete]
		public ClientChannel channelX { get { return _channelX; } }
		[Obsolete]
		public ClientChannel channelY { get { return _channelY; } }
        private ClientChannel _channelX = null;
        private ClientChannel _channelY = null;

        public int RefCount = 0;

        protected List<ClientChannel> _Channels;

        public int SampleTimePrioIndex  = -1;

		public ChannelGroup(int sampleTimeIndex = -1)
		{
			SampleTimePrioIndex = sampleTimeIndex;
			// Every constructor chains here, so a new group starts with RefCount 1.
			RefCount++;
		}


		public ChannelGroup(ClientChannel channel, int sampleTimeIndex = -1) : this(sampleTimeIndex)
		{
			_Channels = new List<ClientChannel>() { channel };
		}
		public ChannelGroup(IEnumerable<ClientChannel> Channels, int sampleTimeIndex = -1) : this(sampleTimeIndex)
		{
			var L = new List<ClientChannel>(Channels);
			// Uses the input order, before sorting: with two or more channels the first fills X
			// and the second Y; a single channel goes only to Y.
			if (L.Count > 1)
			{
				_channelX = L[0];
				_channelY = L[1];
			}
			else if (L.Count>0)
			{
				_channelY = L[0];
			}
			// For input handles 5, 2, 5 the list becomes 2, 5.
			_Channels = new List<ClientChannel>(Channels.Distinct().OrderBy(x => x.FileHandle).ToList());
		}
        public System.Collections.ObjectModel.ReadOnlyCollection<ClientChannel> Channels
        {
            get
            {
                return _Channels.AsReadOnly();
            }
        }
		public static bool operator ==(ChannelGroup g1, ChannelGroup g2)
		{
			if (g1 is null || g2 is null)
			{
				// Two nulls compare equal; one null against a group does not.
				return (g1 is null) && (g2 is null);
			}
			if(g1.SampleTimePrioIndex != g2.SampleTimePrioIndex)
			{
				return false;
			}
			if(g1.Channels.Count() != g2.Channels.Count())
			{
				return false;
			}
			// Because both lists were sorted by FileHandle, matching positions hold corresponding
			// channels.
			for (int i = 0; i < g1.Channels.Count;i++)
			{
				if (g1._Channels[i] != g2._Channels[i])
				{
					return false;
				}
			}
			return true;
		}
		public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return 0;
        }
        public static bool operator !=(ChannelGroup g1, ChannelGroup g2)
        {
            return !(g1 == g2);
        }
        public bool ContainsChannel(ClientChannel channel)
        {
            return _Channels.Contains(channel);
        }
        public void Validate(scopeDisplayModes Mode, TcAdsScopeClient client = null)
        {
            // An empty group is rejected before First() is used.
            if (Channels.Count() == 0)
            {
                throw new NullReferenceException();
            }
            var SampleTime = Channels.First().TargetSampleTime;
            var Target = Channels.First().Target;

            foreach (var c in Channels)
            {
				// check non-timeshift channels exist in client
                if (!(c is TimeShiftClientChannel) && client != null && !client.Channels.Contains(c)) { 
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, c.Name);
                }
                // Any index other than -1 lets channels with differing sample times pass.
                if (SampleTime != c.TargetSampleTime && SampleTimePrioIndex == -1)
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidSampleTime, c.Name);
                }
                if (Target != c.Target)
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidParameter, channelX.Name);
                }
            }
        }
    }
}
