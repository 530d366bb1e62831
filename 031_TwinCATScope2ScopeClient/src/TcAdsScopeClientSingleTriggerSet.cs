/*
 * Single trigger sets that belong to a SingleTriggerGroup. The base class gives each set a handle,
 * keeps a released flag and a release time, and raises two events only when the flag actually
 * changes. The channel subclass stores a target channel, options and either a threshold or an
 * interval. The directory subclass stores an observed path, and internal code makes it raise
 * ImageReleased. Each subclass builds its bind settings once in its constructor from the handle
 * and those values. ReleaseTime must be set before Released flips, because the events read it, and
 * ManualSetReleased follows that order.
 */
namespace TwinCAT.Scope2.ScopeClient
{
    using TwinCAT.Scope2.Communications;
    using System;

    public abstract class TcAdsScopeClientSingleTriggerSet
    {
        /// <summary>
        /// One counter is shared by every instance of every subclass. It is pre-incremented, so the
        /// first generated handle is 1.
        /// </summary>
        protected static uint SingleTriggerHandleCounter = 0;

        private SingleTriggerGroup parentTriggerGroup;
        private uint handle;
        private bool released;
        private long releaseTime;

        /// <summary>
        /// Fired if the release of a bound trigger has changed
        /// </summary>
        public event EventHandler<SingleTriggerReleasedEventArgs> SingleTriggerReleasedEvent;

        /// <summary>
        /// A clientHandle of uint.MaxValue means that a handle should be generated. For example,
        /// the first two such sets get 1 and 2, while any other value is used as given.
        /// </summary>
        internal TcAdsScopeClientSingleTriggerSet(SingleTriggerGroup parent, uint clientHandle)
        {
            parentTriggerGroup = parent;
            releaseTime = 0;
            //the default value of clientHandle is uint.MaxValue not zero.
            handle = clientHandle == uint.MaxValue ? ++SingleTriggerHandleCounter : clientHandle;
        }

        internal SingleTriggerGroup ParentTriggerGroup
        {
            get
            {
                return parentTriggerGroup;
            }
        }

        /// <summary>
        /// Gets the current handle of the single trigger set
        /// </summary>
        public UInt32 Handle
        {
            get { return handle; }
        }

        /// <summary>
        /// With no parent group this yields uint.MaxValue, the same value the constructor treats as
        /// an absent client handle.
        /// </summary>
        public UInt32 GroupHandle => ParentTriggerGroup?.SingleGroupHandle ?? UInt32.MaxValue;

        /// <summary>
        /// Gets the bool value indicating if the trigger criterion is released.
        /// </summary>
        /// <value><c>true</c> if released; otherwise, <c>false</c>.</value>
        public bool Released
        {
            get
            {
                return released;
            }
            internal set
            {
                // Assigning the current value does nothing, so listeners are notified only on a
                // real change.
                if (released!=value)
                {
                    released = value;
                    OnReleasedChanged();
                }
            }
        }

        /// <summary>
        /// Fires if the single trigger on this channel is set/reset.
        /// </summary>
        public event EventHandler ReleasedChanged;

        /// <summary>
        /// Override this method to execute additional activities upon the release
        /// </summary>
        protected internal virtual void OnReleasedChanged()
        {
            // ReleasedChanged fires before SingleTriggerReleasedEvent, and the second event
            // carries the releaseTime current at that moment. An override that skips the base call
            // suppresses both events.
            if (ReleasedChanged != null)
                ReleasedChanged(this, new EventArgs());

            SingleTriggerReleasedEvent?.Invoke(this, new SingleTriggerReleasedEventArgs(this,releaseTime));

        }

        internal long ReleaseTime
        {
            get
            {
                return releaseTime;
            }
            set
            {
                releaseTime = value;
            }
        }

        public void ManualSetReleased(bool released)
        {
            // When the requested state equals the current one, neither the time nor the flag
            // changes and no event fires.
            if (Released!=released)
            {
                // The client's EndTime is copied into ReleaseTime only when the whole parent chain
                // exists. Otherwise the previous time is kept, which is 0 for a set that was never
                // released.
                if (ParentTriggerGroup!=null && ParentTriggerGroup.ParentTriggerGroup!=null && ParentTriggerGroup.ParentTriggerGroup.ParentClient!=null)
                {
                    ReleaseTime = ParentTriggerGroup.ParentTriggerGroup.ParentClient.EndTime;
                }
                Released = released;
            }
        }
    }


    /// <summary>
    /// Represents a ADS scope client single trigger set of a scoprecontrol
    /// </summary>
    public class TcAdsScopeClientSingleTriggerSet_Channel : TcAdsScopeClientSingleTriggerSet
    {
        private ClientChannel targetChannel;
        private TriggerCombineOptions combineOption;
        private TriggerReleaseOptions releaseOption;
        private double threshold;
        private Int64 interval;
        private BindSingleTriggerSettings bindTriggerSettings;


        /// <summary>
        /// Interval form: chains to the private constructor with TimeInterval as the release
        /// option. targetChannel must not be null, because its ServerHandle is read here.
        /// </summary>
        internal TcAdsScopeClientSingleTriggerSet_Channel(SingleTriggerGroup parent, ClientChannel targetChannel, TriggerCombineOptions combineOption, Int64 interval,uint clientHandle)
            : this(parent, targetChannel, combineOption, TriggerReleaseOptions.TimeInterval, clientHandle)
        {
            this.interval = interval;
            // The bind settings are a snapshot of the values at construction; later changes
            // through the internal setters of this class do not update them.
            this.bindTriggerSettings = new BindSingleTriggerSettings(this.Handle, targetChannel.ServerHandle, this.interval);
        }

        /// <summary>
        /// Threshold form: the release option comes from the caller, and the interval stays 0.
        /// </summary>
        internal TcAdsScopeClientSingleTriggerSet_Channel(SingleTriggerGroup parent, ClientChannel targetChannel, TriggerCombineOptions combineOption, TriggerReleaseOptions releaseOption, double threshold, uint clientHandle)
            : this(parent, targetChannel, combineOption, releaseOption, clientHandle)
        {
            this.threshold = threshold;
            this.bindTriggerSettings = new BindSingleTriggerSettings(this.Handle, targetChannel.ServerHandle, this.releaseOption, this.threshold);
        }

        /// <summary>
        /// The base constructor runs first and assigns the handle, so this.Handle is already final
        /// when the public constructors build the bind settings.
        /// </summary>
        private TcAdsScopeClientSingleTriggerSet_Channel(SingleTriggerGroup parent, ClientChannel targetChannel, TriggerCombineOptions combineOption, TriggerReleaseOptions releaseOption, uint clientHandle)
            : base(parent, clientHandle)
        {
            this.targetChannel = targetChannel;
            this.combineOption = combineOption;
            this.releaseOption = releaseOption;
        }

        public ClientChannel TargetChannel
        {
            get
            {
                return this.targetChannel;
            }
            internal set
            {
                this.targetChannel = value;
            }
        }

        public TriggerCombineOptions CombineOption
        {
            get
            {
                return this.combineOption;
            }
            internal set
            {
                this.combineOption = value;
            }
        }

        public TriggerReleaseOptions ReleaseOption
        {
            get
            {
                return this.releaseOption;
            }
            internal set
            {
                this.releaseOption = value;
            }
        }

        /// <summary>
        /// This stays 0 for sets built with the interval constructor.
        /// </summary>
        public double Threshold
        {
            get
            {
                return this.threshold;
            }
            internal set
            {
                this.threshold = value;
            }
        }

        internal BindSingleTriggerSettings BindTriggerSettings
        {
            get
            {
                return this.bindTriggerSettings;
            }
        }

        /// <summary>
        /// Only the interval constructor assigns this, so it reads 0 for threshold-based sets.
        /// </summary>
        public long Interval
        {
            get
            {
                return this.interval;
            }
        }

    }



    /// <summary>
    /// Represents a ADS scope client single trigger set of a scoprecontrol
    /// </summary>
    public class TcAdsScopeClientSingleTriggerSet_Directory : TcAdsScopeClientSingleTriggerSet
    {
        private string _ObservePath;
        private bool _IncludeSubDirectories;
        private BindSingleDirTriggerSettings bindTriggerSettings;

        /// <summary>
        /// The properties are assigned first, and the settings are then built from them as a
        /// snapshot. Later changes to ObservePath or IncludeSubDirectories do not reach
        /// bindTriggerSettings.
        /// </summary>
        internal TcAdsScopeClientSingleTriggerSet_Directory(SingleTriggerGroup parent, string observePath, bool includeSubDirectories, uint clientHandle)
            : base(parent,clientHandle)
        {

            ObservePath = observePath;
            IncludeSubDirectories = includeSubDirectories;

            this.bindTriggerSettings = new BindSingleDirTriggerSettings(this.Handle, ObservePath, this.IncludeSubDirectories);
        }

        /// <summary>
        /// Gets the target observe path of this trigger set
        /// </summary>
        public string ObservePath
        {
            get { return _ObservePath; }
            internal set
            {
                // The comparison only skips a redundant assignment; no event is raised either way.
                if (_ObservePath != value)
                {
                    _ObservePath = value;
                }
            }
        }

        /// <summary>
        /// Determines, whether the observed directory includes its sub directories
        /// </summary>
        public bool IncludeSubDirectories
        {
            get { return _IncludeSubDirectories; }
            internal set
            {
                if (_IncludeSubDirectories != value)
                {
                    _IncludeSubDirectories = value;
                }
            }
        }

        internal BindSingleDirTriggerSettings BindTriggerSettings
        {
            get
            {
                return this.bindTriggerSettings;
            }
        }

        public event EventHandler<ReleasedImageArgs> ImageReleased;

        /// <summary>
        /// Raises ImageReleased and does nothing when there are no subscribers. It is independent
        /// of the Released flag and ReleaseTime.
        /// </summary>
        internal void ReleasedImage(Int64 timeStamp, String imagePath)
        {
            ImageReleased?.Invoke(this, new ReleasedImageArgs(timeStamp, imagePath));
        }
    }

   
}
