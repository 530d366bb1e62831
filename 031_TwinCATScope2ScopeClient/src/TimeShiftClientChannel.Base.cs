namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Mirrors a ClientChannel: nearly every member forwards to ReferencedClientChannel, and only
    /// the time shift and the server handle belong to this channel.
    /// </summary>
    public abstract class TimeShiftClientChannel : ClientChannel, System.IDisposable
    {
        long timeShift;
        private int _ServerHandle;
        protected bool disposed;

        /*--------------------- Construction and Destruction -------------------*/

        /// <summary>
        /// Creates an instance of class TimeShiftClientChannel. Can only be called from within ClientChannel.
        /// </summary>
        /// <param name="ReferencedClientChannel">Principal ClientChannel for which time shifts are created. This paramater is set as ReferencedClientChannel.</param>
        /// <param name="TimeShift">Time offset of this TimeShiftClientChannel. This value is set as TimeShift.</param>
        internal TimeShiftClientChannel(ClientChannel ReferencedClientChannel, long TimeShift) : base(ReferencedClientChannel.Name, ReferencedClientChannel.Target, ReferencedClientChannel.ServerAddress, ReferencedClientChannel.Description, ReferencedClientChannel.TargetSampleTime)
        {
            // The base constructor receives copies of the referenced channel's values, but the
            // overrides below read the live referenced channel instead.
            this.ReferencedClientChannel = ReferencedClientChannel; timeShift = TimeShift;
        }

        /*--------------------- Public Functions -------------------------------*/

        /* inherits from ClientChannel */

        /*--------------------- Properties and Comparing Functions -------------*/

        internal ClientChannel ReferencedClientChannel
        {
            get; private set;
        }

        /// <summary>
        /// setting the ReferencedClientChannel of the timeshift client channel
        /// </summary>
        /// <param name="cc">client channel</param>
        protected void ReferencedClientChannelSet(ClientChannel cc)
        {
            // Replacing the reference redirects every forwarded member to the new channel.
            this.ReferencedClientChannel = cc;
        }

        /// <summary>
        /// Time offset of this time shift channel. Will be added to the time-stamps of Referenced ClientChannel.
        /// </summary>
        public long TimeShift
        {
            get
            {
                return this.timeShift;
            }
            set
            {
                // Stores the value only when it changes, and raises no notification.
                if (this.timeShift != value)
                {
                    this.timeShift = value;
                    // no OnChildChanged necessary as changing the time shift does not change the data path
                }
            }
        }

        public override string Name
        {
            get { return ReferencedClientChannel.Name; }
        }

        // overriden, otherwise all methods and members that refer to information stored in the description
        // would have to be overriden. Oly one method in ClientChannel has to be overriden.
        internal override Communications.ChannelDescription Description
        {
            get { return ReferencedClientChannel.Description; }
        }

        // overriden, otherwise information that is based on RecordTimes and TimingInformation would have to be overriden.
        internal override Communications.ChannelRecordTimes RecordTimes
        {
            get { return ReferencedClientChannel.RecordTimes; }
        }

        // overriden, otherwise GetSamples would have to be overriden.
        public override int FileHandle
        {
            get { return ReferencedClientChannel.FileHandle; }
        }

        public override int ServerHandle
        {
            // Kept per instance rather than forwarded, unlike FileHandle.
            get { return _ServerHandle; }
            set { _ServerHandle = value; }
        }

        public override object Tag
        {
            get { return ReferencedClientChannel.Tag; }
        }

        internal override long TargetSampleTime
        {
            get
            {
                return ReferencedClientChannel.TargetSampleTime;
            }
        }

        /// <summary>
        /// Write-through: setting this changes the referenced channel for all of its users.
        /// </summary>
        internal override long TargetNotificationDelay
        {
            set
            {
                ReferencedClientChannel.TargetNotificationDelay = value;
            }
        }

        /// <summary>
        /// Write-through to the referenced channel, like TargetNotificationDelay.
        /// </summary>
        internal override long TargetNotificationSamples
        {
            set
            {
                ReferencedClientChannel.TargetNotificationSamples = value;
            }
        }

        internal override int DataPointSize
        {
            get
            {
                return ReferencedClientChannel.DataPointSize;
            }
        }

        internal override int ArrayLength
        {
            get
            {
                return ReferencedClientChannel.ArrayLength;
            }
        }

        internal override TwinCAT.Ads.AmsNetId Target
        {
            get { return ReferencedClientChannel.Target; }
        }

        internal override TwinCAT.Ads.AmsNetId ServerAddress
        {
            get { return ReferencedClientChannel.ServerAddress; }
        }

        public bool Disposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// Disposing TimeShiftClientChannel.
        /// </summary>
        /// <param name="disposing">True if called from user Scope View application (forced disposing). False if called from ClientChannel/ScopeClient (garbage collection).</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Runs only on an explicit Dispose(). The referenced channel must implement
                // ITimeShiftCCOwner, or the cast throws InvalidCastException. Afterwards the
                // reference is null, so members that forward to it must not be used.
                if (disposing)
                {
                    // Call the disposal function for TimeShiftChannels associated with this ClientChannel.
                    ((ITimeShiftCCOwner)ReferencedClientChannel).DisposeTimeShiftCC(this);
                    // The referenced ClientChannel must not be fully disposed as it might be still in use in some other ClientChannel structure and __because of the files__.
                    // removing the reference is sufficient.
                    ReferencedClientChannel = null;
                }
            }
            // Set on both paths, so a second Dispose() or a later finalizer run does nothing. A
            // channel finalized without Dispose() is never released by its referenced channel.
            this.disposed = true;
        }

        ~TimeShiftClientChannel()
        {
            // Passes false so the finalizer never touches the referenced channel, which is another
            // managed object.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the TimeShiftClientChannel. Releases it from the referenced ClientChannel.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The channel is already released, so the finalizer must not run Dispose(false) again.
            System.GC.SuppressFinalize(this);
        }
    }
}
