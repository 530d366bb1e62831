/*
 * Describes a marker on a display group: its position, whether that position counts as absolute,
 * whether it stays relative to the display width it was set on, a time position in nanoseconds,
 * and the client channels it is bound to. Property setters ignore unchanged values.
 * IsAbsolutePosition runs a cancelable validate, changing, changed sequence, while the other
 * setters raise one notification at most. Bound channels are kept in a reference-counted
 * ChannelGroupCollection, each wrapped in its own ChannelGroup, and each completed add or remove
 * raises ConnectedClientChannelsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.ScopeClient
{

    /// <summary>
    /// marker on a DisplayGroup
    /// </summary>
    public class DisplayGroupMarker
    {
        private bool _IsAbsolutePosition;
        /// <summary>
        /// Backs Position whatever IsAbsolutePosition holds.
        /// </summary>
        private double _AbsolutePosition;
        private bool _RelativeOnExistingDW;
        private long _timePosition;
        private bool _ShowDisplayedValue;
        /// <summary>
        /// Reference-counted: adding a channel whose group already matches only raises that group's
        /// count, so it must be removed as often as it was added before it disappears.
        /// </summary>
        private ChannelGroupCollection ConnectedClientChannels;

        public DisplayGroupMarker()
        {
            this.ConnectedClientChannels = new ChannelGroupCollection();
        }

        /// <summary>
        /// is the marker position absolute or relative?
        /// </summary>
        public bool IsAbsolutePosition
        {
            get { return this._IsAbsolutePosition; }
            set
            {
                // An unchanged value returns before any event. A canceled validation leaves the
                // field as it is and raises no changing event. Only after both checks pass do
                // Changing, the assignment and Changed follow.
                if (this._IsAbsolutePosition == value) { return; }
                if (this.OnIsAbsolutePositionValidating(value) == false) { return; }

                this.OnBeforeIsAbsolutePositionChanged();
                this._IsAbsolutePosition = value;
                this.OnIsAbsolutePositionChanged();
            }
        }

        /// <summary>
        /// Validation method to be overridden.
        /// </summary>
        protected internal virtual bool OnIsAbsolutePositionValidating(bool value)
        {
            // Any handler setting Cancel vetoes the change; all handlers share one args object, so
            // a later handler can also clear a flag set by an earlier one.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.IsAbsolutePositionValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        /// <summary>
        /// Validation method.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> IsAbsolutePositionValidating;

        /// <summary>
        /// Changing method before event is fired.
        /// </summary>
        public event EventHandler IsAbsolutePositionChanging;

        /// <summary>
        /// Changing method before event is fired.
        /// </summary>
        protected internal virtual void OnBeforeIsAbsolutePositionChanged()
        {
            this.IsAbsolutePositionChanging?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changed method.
        /// </summary>
        public event EventHandler IsAbsolutePositionChanged;

        /// <summary>
        /// Changed method.
        /// </summary>
        protected internal virtual void OnIsAbsolutePositionChanged()
        {
            this.IsAbsolutePositionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// marker position
        /// </summary>
        public double Position
        {
            get { return this._AbsolutePosition; }
            set
            {
                // Exact floating-point comparison: any different value, however small the
                // difference, counts as a change.
                if (this._AbsolutePosition != value)
                {
                    this._AbsolutePosition = value;
                    // OnAbsolutePositionChanged has an empty body, so setting Position raises no
                    // event unless a derived class adds one.
                    this.OnAbsolutePositionChanged();
                }
            }
        }

        /// <summary>
        /// fires when the marker position changes
        /// </summary>
        public event EventHandler AbsolutePositionChanged;

        /// <summary>
        /// called when the marker position changes
        /// </summary>
        protected internal virtual void OnAbsolutePositionChanged()
        {
        }

        /// <summary>
        /// true, if the marker will stay at the same display width as it was set onto
        /// </summary>
        public bool RelativeOnExistingDW
        {
            get { return this._RelativeOnExistingDW; }
            set
            {
                if (this._RelativeOnExistingDW != value)
                {
                    this._RelativeOnExistingDW = value;
                    this.OnRelativeOnExistingDWChanged();
                }
            }
        }

        /// <summary>
        /// fires when RelativeOnExistingDW changes
        /// </summary>
        public event EventHandler RelativeOnExistingDWChanged;

        /// <summary>
        /// fires when RelativeOnExistingDW changes
        /// </summary>
        protected internal virtual void OnRelativeOnExistingDWChanged()
        {
            this.RelativeOnExistingDWChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// markers position in nanoseconds
        /// </summary>
        public long TimePosition
        {
            get
            {
                return _timePosition;
            }
            set
            {
                if (value != this._timePosition)
                {
                    this._timePosition = value;
                    this.TimePositionChanged();
                }
            }
        }

        /// <summary>
        /// AbsolutePositionChanged is raised from here, that is only when TimePosition changes.
        /// </summary>
        private void TimePositionChanged()
        {
            AbsolutePositionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// should the displayed value be shown right after this marker
        /// </summary>
        public bool ShowDisplayedValue
        {
            get { return this._ShowDisplayedValue; }
            set
            {
                // Unlike the other setters, this one raises no event.
                if (this._ShowDisplayedValue != value)
                {
                    this._ShowDisplayedValue = value;
                }
            }
        }

        internal event EventHandler ConnectedClientChannelsChanged;

        public void AddClientChannel(ClientChannel addMember)
        {
            // The -1 is passed as ChannelGroup's second argument. The change event fires even when
            // Add only increased the count of an existing group.
            this.ConnectedClientChannels.Add(new ChannelGroup(addMember, -1));
            this.ConnectedClientChannelsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveClientChannel(ClientChannel removeMember)
        {
            // A new ChannelGroup is built to look up the stored one; if none matches, Remove
            // throws and no event is raised. The event also fires when the group only lost one
            // reference and stays bound.
            this.ConnectedClientChannels.Remove(new ChannelGroup(removeMember, -1));
            this.ConnectedClientChannelsChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsBind(ClientChannel channel)
        {
            // True if any stored group contains the channel, regardless of its reference count.
            return this.ConnectedClientChannels.Any(x => x.ContainsChannel(channel));
        }

        public ReadOnlyCollection<ClientChannel> GetClientChannels()
        {
            // Builds a fresh list on each call, so the returned read-only view is a snapshot that
            // later adds or removes don't change; null channel entries in a group are skipped.
            List<ClientChannel> chnnel = new List<ClientChannel>();
            foreach (ChannelGroup group in this.ConnectedClientChannels)
            {
                foreach (var chnl in group.Channels)
                {
                    if (chnl == null) { continue; }
                    chnnel.Add(chnl);
                }
            }
            return new ReadOnlyCollection<ClientChannel>(chnnel);
        }
    }
}
