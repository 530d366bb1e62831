using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// The part of a scope client that joins its connections to several targets (one
    /// TcAdsSingleScopeClient each): the channels of all targets, the common state and the record
    /// times that all targets have.
    /// </summary>
    public class TcAdsMultiScopeClient
    {
        internal readonly List<TcAdsSingleScopeClient> SingleClients = new List<TcAdsSingleScopeClient>();
        private ScopeClientStates state = ScopeClientStates.CONFIG;

        /// <summary>The channels of all targets.</summary>
        public List<ClientChannel> Channels { get; } = new List<ClientChannel>();

        public ScopeClientStates State
        {
            get { return state; }
            protected set
            {
                ScopeClientStates old = state;
                state = value;
                if (old != value)
                    OnStateChanged(old, value);
            }
        }

        protected virtual void OnStateChanged(ScopeClientStates oldState, ScopeClientStates newState)
        {
        }

        /// <summary>Length of a record (100 ns); 0 records without limit.</summary>
        public long RecordLength { get; protected set; }

        public long RunStartTime => Connected.Select(c => c.RunStartTime).DefaultIfEmpty().Max();

        /// <summary>The latest record start of the targets: all have data from there on.</summary>
        public long RecordStartTime => Connected.Select(c => c.RecordStartTime).DefaultIfEmpty().Max();

        /// <summary>The earliest record end of the targets: all have data up to there.</summary>
        public long EndTime => Connected.Select(c => c.EndTime).DefaultIfEmpty().Min();

        /// <summary>
        /// The first time of the record still held: the record start, or the end less the record
        /// length when the record is longer.
        /// </summary>
        public long StartTime => RecordLength > 0 ? Math.Max(RecordStartTime, EndTime - RecordLength) : RecordStartTime;

        private IEnumerable<TcAdsSingleScopeClient> Connected
        {
            get { lock (SingleClients) return SingleClients.Where(c => c.Connected).ToList(); }
        }

        internal TcAdsSingleScopeClient FindSingleClient(Func<TcAdsSingleScopeClient, bool> match)
        {
            lock (SingleClients) return SingleClients.FirstOrDefault(match);
        }

        /// <summary>The connection to the target's scope server, null when the target was not added.</summary>
        internal TcAdsSingleScopeClient GetSingleClient(AmsNetId target) => FindSingleClient(c => c.TargetNetId == target);

        internal TcAdsSingleScopeClient GetSingleClient(ClientChannel channel) =>
            FindSingleClient(c => c.TargetNetId == channel.Target && c.ServerAddress == channel.ServerAddress);

        /// <summary>The common state of the connected targets: the lowest of their states.</summary>
        internal ScopeClientStates CombinedState() =>
            Connected.Select(c => c.State).DefaultIfEmpty(ScopeClientStates.CONFIG).Min();
    }
}
