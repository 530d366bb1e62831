/*
 * Holds the run settings of one scope view and drives its recording lifecycle against the scope
 * server client owned by the parent ScopeViewControl. The settings are record time, run and stop
 * mode, file names, auto-save settings, graphic library, client name and the connection ids of a
 * detached record. Most setters raise a change event and mark the parent as having unsaved
 * changes. A record starts with StartRecord, which checks the configuration and calls Connect to
 * register targets, align historical channels, reach or start a server, connect channels, bind
 * triggers and set the record mode. StopRecord and DisConnect end it, and DetachClient with
 * AttachClientIntern let a running record outlive the client. Data is written by SaveData, by
 * AutoSaveData on a separate thread, and by SaveSubDataAsync on the thread pool; these coordinate
 * through a pending counter under syncObj, the client's IsSaving flag under a lock on the client,
 * and manualStop.
 */
using System.Xml.Serialization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export;
using System.Threading;
using System.Text.RegularExpressions;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Serializable settings object for a scope view, which also implements the scope-operating,
    /// layout-event, cloning and disposal interfaces. Per-run state such as manualStop,
    /// useRecordTime and the pending sub-save counter is kept in fields beside the settings.
    /// </summary>
    [Serializable]
    public class Operating : ICloneable, IScopeOperating, ILayoutEvents, IDisposable
    {
        //public configuration
        internal static Encoding BinaryEncoding = Encoding.UTF8;

        /// <summary>
        /// Decides, in the finally block of SaveDataBackground, whether the saving thread
        /// disconnects and disposes the client it saved from (only when false). StartRecord clears
        /// it, while StopRecord, and AutoSaveData without RestartRecord, set it.
        /// </summary>
        private bool manualStop;
        /// <summary>
        /// Owning control; most methods dereference it, so they expect it to be assigned first. The
        /// ParentScope setter keeps the BackColorChanged and UnsafedChangesChanged subscriptions in
        /// line with the current value.
        /// </summary>
        private ScopeViewControl parentScope;
        private ScopeStatusTimes statusTimes;
        /// <summary>
        /// Record time actually used for the running session, in 100 ns ticks: 600 * 10,000,000
        /// ticks = 600 s. Connect may set it to the span of historical data, and RecordTime returns
        /// it while in RECORD or REPLY.
        /// </summary>
        private long useRecordTime = 600L * 10000000; // 10min
        /// <summary>
        /// Configured record time in the same tick units; it is only written through RecordTime
        /// while in CONFIG or without a parent, or directly by Connect when the user agrees to
        /// enlarge it.
        /// </summary>
        private long recordTime = 600L * 10000000; // 10min
        private bool containsData;
        private string fileName;
        /// <summary>
        /// Default folder for data files: the application's startup folder followed by a Save
        /// subfolder with a trailing backslash.
        /// </summary>
        private string dataFileName = Application.StartupPath + @"\Save\";
        private RunMode runMode = RunMode.ClientStart;
        private bool serverUseFilestore = true;
        private StopMode stopMode;
        private Color color;
        private string comment;
        /// <summary>
        /// Static, so the value is shared by every Operating instance, but SupportWpfRefreshChanged
        /// is raised only on the instance whose setter changed it.
        /// </summary>
        private static bool supportWpfRefresh;
        /// <summary>
        /// Static like supportWpfRefresh and defaults to true; a change on one instance affects
        /// every instance, while only that instance raises its event.
        /// </summary>
        private static bool autoInvokeDisplayControl = true;
        private ScopeStopAutoSave scopeStopAutoSave;
        /// <summary>
        /// When true, AutoSaveData leaves manualStop unchanged, so a background save that finds it
        /// false disconnects and disposes its client once the file is written.
        /// </summary>
        private bool restartRecord;

        private Communications.GraphicLibrary useGraphic;
        private string clientName;
        /// <summary>
        /// Connection ids returned by the client when a record is detached; AttachClientIntern
        /// needs at least one of them. Connect, both StopRecord overloads and a finished attach
        /// clear the list.
        /// </summary>
        private List<TargetConnectionId> targetConnectionIds = new List<TargetConnectionId>();

        /// <summary>
        /// Lock object that guards pendingAsyncSubSaveCallbacks between the thread-pool workers of
        /// SaveSubDataAsync and the UI-side checks in DisConnect and DetachClient.
        /// </summary>
        object syncObj = new object();
        AutoResetEvent exportReadyEvent = new AutoResetEvent(false);
        /// <summary>
        /// Number of queued or running sub-saves. DetachClient refuses to detach while it is above
        /// zero, and DisConnect waits a bounded time for it to drop to zero.
        /// </summary>
        int pendingAsyncSubSaveCallbacks = 0;

        #region constructor and serialization

        /// <summary>
        /// Parameterless constructor needed for serialization; the object starts without a parent,
        /// so State reads INVALID and the RecordTime setter is accepted.
        /// </summary>
        public Operating() : base() { }

        /// <summary>
        /// Copy constructor that takes the settings from any IScopeOperating. Values go through the
        /// property setters, so change events fire where a value differs from the field defaults.
        /// No parent exists yet, so the RecordTime state check and the StopMode feature check do
        /// not apply. RestartRecord is written to the field directly, and FileName, Color and
        /// ClientName are not copied. The connection ids go into a new list, so later changes to
        /// one list do not show in the other.
        /// </summary>
        public Operating(IScopeOperating iops) : base()
        {
            this.DataFileName = iops.DataFileName;
            this.RecordTime = iops.RecordTime;
            this.RunMode = iops.RunMode;
            this.ServerUseFileStore = iops.ServerUseFileStore;
            this.StopMode = iops.StopMode;
            this.Comment = iops.Comment;
            // Assigning through the property also subscribes this instance to the new object's
            // UnsavedChangesChanged event in OnScopeStopAutoSaveChanged.
            this.ScopeStopAutoSave = iops.ScopeStopAutoSave;
            this.restartRecord = iops.RestartRecord;
            this.UseGraphic = iops.UseGraphic;
            this.targetConnectionIds = new List<TargetConnectionId>(iops.TargetConnectionIds);
        }

        /// <summary>
        /// Starts from the default values of a fresh ScopeOperatingSerializable, which serves as
        /// the serialization structure, and then attaches the parent control.
        /// </summary>
        internal Operating(ScopeViewControl parent) :
            this(new ScopeOperatingSerializable()) // structure for serializing (xml/binary)
        {
            // Assigning the parent copies its BackColor and subscribes to its change events in
            // OnParentScopeChanged.
            ParentScope = parent;
        }

        #endregion constructor and serialization

        // when loading from serialization 
        // we have to assign the new parent control
        [XmlIgnoreAttribute()]
        public ScopeViewControl ParentScope
        {
            get { return parentScope; }
            // The handlers on the old parent are removed before the new one is stored, so a
            // replaced parent no longer updates Color or the auto-save flag; subscriptions are
            // added only when the value really changes.
            internal set
            {
                if (parentScope != null)
                {
                    parentScope.BackColorChanged -= new EventHandler(parentScope_BackColorChanged);
                    parentScope.UnsafedChangesChanged -= new EventHandler(ParentScope_UnsafedChangesChanged);
                }
                if (this.parentScope != value)
                {
                    this.parentScope = value;
                    OnParentScopeChanged();
                }
            }
        }

        internal event EventHandler ParentScopeChanged;
        /// <summary>
        /// Copies the new parent's BackColor into the color field directly, so ColorChanged is not
        /// raised for this initial value. It then subscribes to the parent's events and finally
        /// raises ParentScopeChanged, even when the new parent is null.
        /// </summary>
        protected internal virtual void OnParentScopeChanged()
        {
            if (parentScope != null)
            {
                color = parentScope.BackColor;
                parentScope.BackColorChanged += new EventHandler(parentScope_BackColorChanged);
                parentScope.UnsafedChangesChanged += new EventHandler(ParentScope_UnsafedChangesChanged);
            }
            if (ParentScopeChanged != null)
                ParentScopeChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Forwards only the transition to saved: when the parent reports no unsaved changes, the
        /// auto-save settings clear their own flag too. A parent becoming dirty is not pushed down
        /// here; the opposite direction is handled by ScopeStopAutoSave_UnsavedChangesChanged.
        /// </summary>
        void ParentScope_UnsafedChangesChanged(object sender, System.EventArgs e)
        {
            if (!parentScope.UnsafedChanges)
            {
                scopeStopAutoSave.UnsavedChanges = parentScope.UnsafedChanges;
            }
        }

        /// <summary>
        /// Mirrors the parent's state, or INVALID while no parent is assigned; RecordTime,
        /// StartRecord, LoadData and the attach logic all branch on it.
        /// </summary>
        public ScopeViewControlStates State
        {
            get
            {
                if (parentScope != null)
                    return parentScope.State;
                return ScopeViewControlStates.INVALID;
            }
        }

        /// <summary>
        /// Hidden from the property grid, the designer and XML serialization; it is set internally
        /// and raises StatusTimesChanged only when the reference changes.
        /// </summary>
        [BrowsableAttribute(false), XmlIgnoreAttribute()]
        [System.ComponentModel.DesignerSerializationVisibility(
                  System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ScopeStatusTimes StatusTimes
        {
            get { return statusTimes; }
            internal set
            {
                if (this.statusTimes != value)
                {
                    this.statusTimes = value;
                    OnStatusTimesChanged();
                }
            }
        }

        public event EventHandler StatusTimesChanged;
        /// <summary>
        /// Raises StatusTimesChanged only; unlike most settings, a new status-times object does not
        /// mark the parent as unsaved.
        /// </summary>
        protected internal virtual void OnStatusTimesChanged()
        {
            if (StatusTimesChanged != null)
                StatusTimesChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Not serialized; AutoSaveData starts an automatic save only while this is false.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool ContainsData
        {
            get { return containsData; }
            internal set { containsData = value; }
        }

        public long RecordTime
        {
            // While recording or replaying, the effective time chosen by Connect is returned
            // instead of the configured one. For example, data spanning 650 s against a configured
            // 600 s with the user agreeing gives 650 s here during the record.
            get
            {
                if (State == ScopeViewControlStates.RECORD ||
                    State == ScopeViewControlStates.REPLY)
                    return useRecordTime;
                return recordTime;
            }
            set
            {
                // Changes are accepted only in CONFIG, or in INVALID when no parent exists; in any
                // other state a ScopeStateException names CONFIG as the required state.
                if (State != ScopeViewControlStates.CONFIG && State != ScopeViewControlStates.INVALID)
                    throw new ScopeStateException(State, ScopeViewControlStates.CONFIG);
                if (recordTime != value)
                {
                    recordTime = value;
                    OnRecordTimeChanged();
                }
            }
        }

        public event EventHandler RecordTimeChanged;
        /// <summary>
        /// Common pattern of the setting events: the parent is flagged as having unsaved changes
        /// first, then subscribers are told. The FileName, DataFileName, RunMode, StopMode,
        /// ServerUseFileStore, Comment, RestartRecord and UseGraphic handlers follow it.
        /// </summary>
        protected internal virtual void OnRecordTimeChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (RecordTimeChanged != null)
                RecordTimeChanged(this, System.EventArgs.Empty);
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                // Only the setter raises FileNameChanged; SaveData, DetachClient and DisConnect
                // write the fileName field directly, so those changes are silent.
                if (fileName != value)
                {
                    fileName = value;
                    OnFileNameChanged();
                }
            }
        }

        public event EventHandler FileNameChanged;
        protected internal virtual void OnFileNameChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (FileNameChanged != null)
                FileNameChanged(this, System.EventArgs.Empty);
        }

        public string DataFileName
        {
            get { return dataFileName; }
            set
            {
                if (dataFileName != value)
                {
                    dataFileName = value;
                    OnDataFileNameChanged();
                }
            }
        }

        public event EventHandler DataFileNameChanged;
        protected internal virtual void OnDataFileNameChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (DataFileNameChanged != null)
                DataFileNameChanged(this, System.EventArgs.Empty);
        }

        public RunMode RunMode
        {
            get { return runMode; }
            set
            {
                if (runMode != value)
                {
                    // Connect and StartRecord assign this property too, so a mode they change also
                    // raises RunModeChanged and marks the parent unsaved. LoadData writes the
                    // field directly and stays silent.
                    runMode = value;
                    OnRunModeChanged();
                }
            }
        }

        public event EventHandler RunModeChanged;
        protected internal virtual void OnRunModeChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (RunModeChanged != null)
                RunModeChanged(this, System.EventArgs.Empty);
        }

        public StopMode StopMode
        {
            get { return stopMode; }
            set
            {
                // The feature check runs before the equality test, so assigning the current value
                // is checked as well; it is skipped while no parent is attached, as in the copy
                // constructor.
                if (parentScope != null)
                    parentScope.ValidateFeature("Change StopMode", Scope2ProductLevel.BASE, Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.ULTIMATE);
                if (stopMode != value)
                {
                    stopMode = value;
                    OnStopModeChanged();
                }
            }
        }

        public event EventHandler StopModeChanged;
        protected internal virtual void OnStopModeChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (StopModeChanged != null)
                StopModeChanged(this, System.EventArgs.Empty);
        }

        public bool ServerUseFileStore
        {
            get { return serverUseFilestore; }
            set
            {
                if (serverUseFilestore != value)
                {
                    serverUseFilestore = value;
                    OnServerUseFileStoreChanged();
                }
            }
        }

        public event EventHandler ServerUseFileStoreChanged;
        protected internal virtual void OnServerUseFileStoreChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (ServerUseFileStoreChanged != null)
                ServerUseFileStoreChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Not serialized; it follows the parent's BackColor through parentScope_BackColorChanged
        /// and ApplyStyle, and a change does not mark the parent unsaved.
        /// </summary>
        [XmlIgnoreAttribute()]
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;
        protected internal virtual void OnColorChanged()
        {
            if (ColorChanged != null)
                ColorChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Goes through the Color property, so ColorChanged fires only when the parent's new
        /// BackColor differs from the stored one.
        /// </summary>
        void parentScope_BackColorChanged(object sender, EventArgs e)
        {
            this.Color = parentScope.BackColor;
        }

        /// <summary>
        /// Exposes the parent through the styling interface, for use in layout and style code.
        /// </summary>
        public IScopeStyled ParentScopeStyled
        {
            get { return parentScope; }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                if (comment != value)
                {
                    comment = value;
                    OnCommentChanged();
                }
            }
        }

        public event EventHandler CommentChanged;
        protected internal virtual void OnCommentChanged()
        {
            if (parentScope != null)
                parentScope.UnsafedChanges = true;
            if (CommentChanged != null)
                CommentChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// by setting this property to true it is indicated, that the
        /// the execution of the displaycontrols inside a chart, are invoked
        /// over the windows forms thread ( control.BeginInvoke(...) ).
        /// If the control is a wpf user control this forces the dispatcher
        /// of this wpf user control to refresh its window.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool SupportWpfRefresh
        {
            // Reads the static field, so all instances report the same value.
            get { return supportWpfRefresh; }
            set
            {
                if (supportWpfRefresh != value)
                {
                    supportWpfRefresh = value;
                    OnSupportWpfRefreshChanged();
                }
            }
        }

        public event EventHandler SupportWpfRefreshChanged;
        protected internal virtual void OnSupportWpfRefreshChanged()
        {
            if (SupportWpfRefreshChanged != null)
                SupportWpfRefreshChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// by setting this property to true it is indicated, that the
        /// the execution of the displaycontrols inside a chart, are invoked over
        /// Refresh or Invalidate methods, if the control needs to receive
        /// a paint event. This will not work, if the owner of the display control
        /// does not handle the windows windows forms paint messages.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool AutoInvokeDisplayControl
        {
            get { return autoInvokeDisplayControl; }
            set
            {
                if (autoInvokeDisplayControl != value)
                {
                    autoInvokeDisplayControl = value;
                    OnAutoInvokeDisplayControlChanged();
                }
            }
        }

        public event EventHandler AutoInvokeDisplayControlChanged;
        protected internal virtual void OnAutoInvokeDisplayControlChanged()
        {
            if (AutoInvokeDisplayControlChanged != null)
                AutoInvokeDisplayControlChanged(this, EventArgs.Empty);
        }

        public ScopeStopAutoSave ScopeStopAutoSave
        {
            get { return this.scopeStopAutoSave; }
            // The old auto-save object is unsubscribed before the new one is stored;
            // OnScopeStopAutoSaveChanged then subscribes to the new one, so only the current
            // object can mark the parent dirty.
            set
            {
                if (this.scopeStopAutoSave != value)
                {
                    if (this.scopeStopAutoSave != null)
                    {
                        this.scopeStopAutoSave.UnsavedChangesChanged -= ScopeStopAutoSave_UnsavedChangesChanged;
                    }
                    this.scopeStopAutoSave = value;
                    OnScopeStopAutoSaveChanged();
                }
            }
        }

        public event EventHandler ScopeStopAutoSaveChanged;
        protected internal virtual void OnScopeStopAutoSaveChanged()
        {
            // Subscribes to the object that has just been stored; this pairs with the unsubscribe
            // in the setter and keeps one handler per assigned object.
            this.scopeStopAutoSave.UnsavedChangesChanged += ScopeStopAutoSave_UnsavedChangesChanged;

            if (this.parentScope != null)
            {
                this.parentScope.UnsafedChanges = true;
            }
            if (ScopeStopAutoSaveChanged != null)
            {
                ScopeStopAutoSaveChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any change to the auto-save settings' unsaved state marks the parent as having unsaved
        /// changes; this is the upward direction of the link set up in
        /// ParentScope_UnsafedChangesChanged.
        /// </summary>
        void ScopeStopAutoSave_UnsavedChangesChanged(object sender, System.EventArgs e)
        {
            if (this.parentScope != null)
            {
                this.parentScope.UnsafedChanges = true;
            }
        }

        public bool RestartRecord
        {
            get { return this.restartRecord; }
            // Read by AutoSaveData when an automatic save starts, so a change applies to the next
            // save, not to one already running.
            set
            {
                if (this.restartRecord != value)
                {
                    this.restartRecord = value;
                    OnRestartRecordChanged();
                }
            }
        }

        public event EventHandler RestartRecordChanged;
        protected internal virtual void OnRestartRecordChanged()
        {
            if (this.parentScope != null)
            {
                this.parentScope.UnsafedChanges = true;
            }
            if (RestartRecordChanged != null)
            {
                RestartRecordChanged(this, System.EventArgs.Empty);
            }
        }

        public Communications.GraphicLibrary UseGraphic
        {
            get { return this.useGraphic; }
            set
            {
                // Holds the graphic library choice; a change marks the parent unsaved like the
                // other persisted settings.
                if (this.useGraphic != value)
                {
                    this.useGraphic = value;

                    OnUseGraphicChanged();
                }
            }
        }

        public event EventHandler UseGraphicChanged;
        protected internal virtual void OnUseGraphicChanged()
        {
            if (this.parentScope != null)
            {
                this.parentScope.UnsafedChanges = true;
            }
            if (this.UseGraphicChanged != null)
            {
                this.UseGraphicChanged(this, System.EventArgs.Empty);
            }
        }

        public string ClientName
        {
            get { return this.clientName; }
            // Connect overwrites it with the scope title, " @ " and the machine name, while
            // LoadData fills it with the file name only when it is still null; its event does not
            // mark the parent unsaved.
            set
            {
                if (this.clientName != value)
                {
                    this.clientName = value;
                    OnClientNameChanged();
                }
            }
        }

        public event EventHandler ClientNameChanged;
        protected internal virtual void OnClientNameChanged()
        {
            if (this.ClientNameChanged != null)
            {
                this.ClientNameChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Plain accessors without events or copying; DetachClient replaces the list with the one
        /// returned by the client.
        /// </summary>
        public List<TargetConnectionId> TargetConnectionIds
        {
            get { return this.targetConnectionIds; }
            set { this.targetConnectionIds = value; }
        }

        /// <summary>
        /// Connects the scope to its server for a new record. Apart from the initial state check,
        /// every failure is caught at the end, reported through Errorhandler and followed by
        /// DisConnect(true), so callers such as StartRecord must check the resulting state rather
        /// than rely on exceptions. Several recovery paths call DisConnect(true) and then Connect
        /// recursively, so each of them runs the whole sequence again from the top.
        /// </summary>
        private void Connect()
        {
            //validate state
            if (parentScope.State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(parentScope.State, ScopeViewControlStates.CONFIG);

            try
            {
                // Ids from an earlier detach belong to a different session, so a new connection
                // starts with an empty list.
                this.targetConnectionIds.Clear();

                // set recordmode according to enabled halting trigger groups
                if (this.runMode != RunMode.ViewOnly)
                {
                    // Any enabled trigger group whose action is STOP_RECORD selects TrigerStart,
                    // otherwise ClientStart. The whole mode value is replaced, and ViewOnly runs
                    // skip this choice.
                    bool hasTrigger = false;
                    foreach (ScopeViewControlTriggerGroup group in parentScope.TriggerModule.TriggerGroups)
                    {
                        if (group.Enabled && group.TriggerAction == TriggerEventAction.STOP_RECORD)
                            hasTrigger = true;
                    }
                    if (hasTrigger == false)
                        RunMode = RunMode.ClientStart;
                    else
                        RunMode = RunMode.TrigerStart;
                }

                // setup the scope client
                parentScope.SetScopeClient();
                // set the client name
                ClientName = parentScope.Title + " @ " + Environment.MachineName;

                // calculate maximum offset for other timedriven trace data, so all traces of this scope are aligned
                long starttime = long.MaxValue;
                // starttime will become the smallest aligned end stamp of the historical channels,
                // and endtime the latest start stamp among them. Without historical channels they
                // stay at long.MaxValue and 0.
                long endtime = 0;
                // Deferred query over the enabled channels whose data comes from a historical time
                // range; it is evaluated again by Count and by Max.
                var timeChannels = from c in parentScope.EnabledChannels
                                   where c.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical
                                   select c;

                if (timeChannels.Count() > 0)
                {
                    // Latest start among the historical channels, used as a common start. With
                    // channels starting at 100 and 250 ticks, endtime is 250.
                    endtime = timeChannels.Max(c => c.Acquisition.DataAccess.TimeRange.StartTimeStamp);
                }

                // add targets AMSNetIds and Ports to the Clients targetlist for subsequent connection
                // calculate starttimeoffset
                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    // Disabled channels add no target and take no part in the time alignment.
                    if (channel.Acquisition.Disabled)
                        continue;

                    // Each enabled channel adds its target to the client's list before
                    // ConnectServer connects to them.
                    parentScope.ScopeClient.AddTarget(channel.Acquisition.AmsNetId, channel.Acquisition.UseLocalServer);

                    //use starttimestamp and endtimestamp for offset calculation of timecontext traces
                    if (channel.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical)
                    {
                        // calculate channelspecific startoffset
                        channel.Acquisition.TimeOffset = endtime - channel.Acquisition.DataAccess.TimeRange.StartTimeStamp;
                        // calculate channelspecific startoffset of xaxis channel if present
                        ScopeViewControlXYChannel xychannel = channel as ScopeViewControlXYChannel;
                        // The X source of an XY channel gets its own offset, computed from its own
                        // start stamp against the same common endtime.
                        if (xychannel != null)
                            xychannel.XAcquisition.TimeOffset = endtime - xychannel.XAcquisition.DataAccess.TimeRange.StartTimeStamp;

                        // calculate recordtime offset for all timecontext traces
                        long lastTimecontextStamp = channel.Acquisition.DataAccess.TimeRange.EndTimeStamp +
                                                    channel.Acquisition.TimeOffset;

                        // Keeps the earliest aligned end. Example: A spans 100..1100 with offset
                        // 150, so it ends at 1250; B spans 250..900 with offset 0, so it ends at
                        // 900; starttime becomes 900.
                        if (lastTimecontextStamp < starttime)
                            starttime = lastTimecontextStamp;
                    }
                }

                // calculate recordtime difference 
                // between channel with shortest recordtime sample timestamp and timecontext channel with earliest starttimestamp
                long timecontextOffsetRecordTime;
                // Length of the window in which all aligned historical channels have data: with
                // the example above, 900 - 250 = 650 ticks. Without historical channels this is
                // long.MaxValue - 0, and the else branch keeps the configured time.
                timecontextOffsetRecordTime = starttime - endtime;
                // store offset in recordTime
                if (endtime > 0 && timecontextOffsetRecordTime > 0)
                {
                    // A data range longer than the configured record time asks the user. Yes
                    // enlarges both the configured and the effective time by writing the fields
                    // directly, so no RecordTimeChanged is raised; No keeps the configured time
                    // for this run.
                    if (timecontextOffsetRecordTime > recordTime)
                    {
                        // Both lengths are formatted from 100 ns ticks as TimeSpans for the
                        // question text.
                        string length1 = TimeNDateConversions.TimeToDHMSF(new TimeSpan(recordTime));
                        string length2 = TimeNDateConversions.TimeToDHMSF(new TimeSpan(timecontextOffsetRecordTime));
                        // The dialog caption is the file name part of the current scope file.
                        string caption = System.IO.Path.GetFileName(this.fileName);
                        if (DialogResult.Yes == MessageBox.Show(parentScope,
                            "Enlarge the record time '" + length1 + "' to the range of the given data '" + length2 + "'?",
                            caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            recordTime = timecontextOffsetRecordTime;
                            useRecordTime = timecontextOffsetRecordTime;
                        }
                        else
                        {
                            useRecordTime = recordTime;
                        }
                    }
                    else
                    {
                        // A data range shorter than the configured time is used for this run only;
                        // the configured recordTime stays unchanged.
                        useRecordTime = timecontextOffsetRecordTime;
                    }
                }
                else
                {
                    useRecordTime = recordTime;
                }

                // local variables
                bool bConnected = false;
                // Flag 1 marks a missing scope server that may be started locally. Flag 2 marks a
                // target without a local server, whose id is kept in remoteAMSnetID so that server
                // can be started remotely.
                bool bVersionDependentServerNotFound1 = false;
                bool bVersionDependentServerNotFound2 = false;
                AmsNetId remoteAMSnetID = null;
                Exception connectException = null;

                // connect
                try
                {
                    // First connect attempt with the session name "default"; its failure is
                    // classified below instead of aborting at once.
                    parentScope.ScopeClient.ConnectServer(runMode, stopMode, "default",
                                                          serverUseFilestore, clientName);
                    bConnected = true;
                }
                catch (Exception exc)
                {
                    connectException = exc;
                    bConnected = false;
                    // Only ConnectServerFailed wrapping ScopeServerNotFound or
                    // LocalScopeServerNotFound leads on to the server-start paths. SaveDataError
                    // is reported and ends the attempt with a disconnect. Every other case is
                    // rethrown to the outer catch of this method, which reports it and
                    // disconnects; an exception of any other type is disconnected before it is
                    // rethrown.
                    if (exc is ScopeClientException)
                    {
                        ScopeClientException scexc = (ScopeClientException)exc;
                        switch (scexc.ErrorCode)
                        {
                            case ScopeClientErrorCode.ConnectServerFailed:
                                ScopeClientException scInnerexc;
                                if (scexc.InnerException != null && scexc.InnerException is ScopeClientException)
                                {
                                    scInnerexc = (ScopeClientException)scexc.InnerException;
                                    if (scInnerexc.ErrorCode == ScopeClientErrorCode.ScopeServerNotFound)
                                    {
                                        bVersionDependentServerNotFound1 = true;
                                    }
                                    else if (scInnerexc.ErrorCode == ScopeClientErrorCode.LocalScopeServerNotFound)
                                    {
                                        // 64bits / .NET doesn't handle 32bits registryentrys
                                        bVersionDependentServerNotFound2 = true;
                                        // For LocalScopeServerNotFound the client puts the
                                        // affected target's AmsNetId into the inner exception's
                                        // Tag.
                                        remoteAMSnetID = (AmsNetId)scInnerexc.Tag;
                                        // Replaces the saved exception with one that adds the
                                        // local-server-not-found text, so a failed remote start
                                        // below reports that context.
                                        connectException = new ApplicationException(exc.Message + "\r" + Properties.Resources.Exception_Message_LocalServerNotFound, exc);
                                    }
                                    else
                                        throw;
                                }
                                else
                                    throw;
                                break;
                            case ScopeClientErrorCode.SaveDataError:
                                parentScope.Errorhandler(exc, ErrorType.Error);
                                DisConnect(true); 
                                return;
                            default:
                                throw;
                        }
                    }
                    else
                    {
                        DisConnect(true);
                        throw;
                    }
                }
                if (!bConnected)
                {
                    // Starting a local Server if not installed as system service
                    if (bVersionDependentServerNotFound1)
                    {
                        // When no local server could be started, the saved connection error is
                        // thrown and handled by the outer catch of this method.
                        if (!StartLocalServer())
                            throw connectException;
                        // Each round makes up to 10 attempts 500 ms apart, about 5 s, pumping
                        // window messages in between so the UI stays responsive; after an
                        // unsuccessful round the user may choose Retry for another round or
                        // Cancel.
                        do
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                try
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(500);
                                    parentScope.ScopeClient.ConnectServer(runMode, stopMode, "default", serverUseFilestore, clientName);
                                    bConnected = true;
                                    break;
                                }
                                catch (Exception exc)
                                {
                                    // An inner ScopeServerNotFound just moves on to the next
                                    // attempt, and any other inner ScopeClientException code
                                    // except LocalScopeServerNotFound is passed over too.
                                    // Exceptions without a ScopeClientException inside, and
                                    // non-client exceptions, are rethrown.
                                    if (exc is ScopeClientException)
                                    {
                                        if (((ScopeClientException)exc).InnerException is ScopeClientException)
                                        {
                                            if (((ScopeClientException)((ScopeClientException)exc).InnerException).ErrorCode != ScopeClientErrorCode.ScopeServerNotFound)
                                            {
                                                if (((ScopeClientException)((ScopeClientException)exc).InnerException).ErrorCode == ScopeClientErrorCode.LocalScopeServerNotFound)
                                                {
                                                    // The server now answers but reports a target
                                                    // without a local server, so the whole connect
                                                    // starts over, where the remote-start path can
                                                    // handle it.
                                                    DisConnect(true);
                                                    Connect();
                                                    return;
                                                }
                                            }
                                        }
                                        else
                                            throw;
                                    }
                                    else
                                        throw;
                                }
                            }
                        } while (!bConnected && MessageBox.Show(parentScope, Properties.Resources.Message_Text_LocalScopeServerNotFound,
                                                               Properties.Resources.Message_Caption_LocalScopeServerNotFound,
                                                               MessageBoxButtons.RetryCancel,
                                                               MessageBoxIcon.Question) == DialogResult.Retry);
                    }
                    // Starting the remote Server if it is not installed as system service
                    if (bVersionDependentServerNotFound2)
                    {
                        // StartRemoteServer asks the user first; on a No or on a failure the
                        // connection error saved above is thrown.
                        if (!StartRemoteServer(remoteAMSnetID))
                            throw connectException;

                        // Same retry rounds as for the local server. If the error still names the
                        // same target, the next attempt follows; if it names another target, the
                        // connect restarts so that target's server can be handled; any other error
                        // is rethrown.
                        do
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                try
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(500);
                                    parentScope.ScopeClient.ConnectServer(runMode, stopMode, "default", serverUseFilestore, clientName);
                                    bConnected = true;
                                    break;
                                }
                                catch (Exception exc)
                                {
                                    if (exc is ScopeClientException)
                                    {
                                        if (((ScopeClientException)exc).InnerException is ScopeClientException)
                                        {
                                            if (((ScopeClientException)((ScopeClientException)exc).InnerException).ErrorCode == ScopeClientErrorCode.LocalScopeServerNotFound)
                                            {
                                                if (((AmsNetId)((ScopeClientException)((ScopeClientException)exc).InnerException).Tag) != remoteAMSnetID)
                                                {
                                                    DisConnect(true);
                                                    Connect();
                                                    return;
                                                }
                                            }
                                            else
                                                throw;
                                        }
                                        else
                                            throw;
                                    }
                                    else
                                        throw;
                                }
                            }
                        } while (!bConnected && MessageBox.Show(parentScope,
                                                           Properties.Resources.Message_Text_RemoteScopeServerNotFound + remoteAMSnetID.ToString(),
                                                           Properties.Resources.Message_Caption_RemoteScopeServerNotFound,
                                                           MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Retry);
                    }
                }

                // Reached when the user cancelled the retries, or when no path above applied; the
                // scope is disconnected without an error report.
                if (!bConnected)
                {
                    DisConnect(true);
                    return;
                }
                try
                {
                    // Channels connect only after the server connection exists; disabled channels
                    // are left out, as in the target registration.
                    foreach (ScopeViewControlChannel channel in parentScope.Channels)
                    {
                        if (!channel.Acquisition.Disabled)
                            channel.Connect(false);
                    }
                }
                catch (ScopeClientException exception)
                {
                    // A receive timeout or a wrong server response leads to one reconnect per
                    // failure: a disconnect if the scope is connected, a warning, a recursive
                    // Connect, and a report of the outcome. The outcome check relies on the state
                    // ordering, where CONNECTED and every later state count as success.
                    if ((exception.ErrorCode == ScopeClientErrorCode.TimeoutOnReceive) ||
                            (exception.ErrorCode == ScopeClientErrorCode.ServerWrongResponse))
                    {
                        if (State == ScopeViewControlStates.CONNECTED)
                        {
                            DisConnect(true);
                        }
                        parentScope.Warninghandler(String.Format("{0} -> Trying to reconnect..",exception.ErrorCode));
                        Connect();
                        if (State >= ScopeViewControlStates.CONNECTED)
                            parentScope.Warninghandler(String.Format("{0} -> Reconnect successfull!", exception.ErrorCode));
                        else
                            parentScope.Warninghandler(String.Format("{0} -> ..failed!", exception.ErrorCode));
                        return;
                    }
                    // Other client errors during channel connection go to the outer catch, which
                    // reports them and disconnects.
                    throw exception;
                }

                // bind/setup triggers
                parentScope.TriggerModule.BindTrigger();
                // setup record mode
                try
                {
                    // The server receives the effective record time chosen above, not necessarily
                    // the configured one.
                    parentScope.ScopeClient.SetRecordMode(useRecordTime);
                }
                catch (ScopeClientException exception)
                {
                    // For an invalid sample time, every enabled channel that has a task context
                    // but does not use the task's sample time is reset to context 0 with a
                    // warning. If any was reset, the connect runs again; otherwise the error is
                    // reported and the scope disconnected.
                    if (exception.ErrorCode == ScopeClientErrorCode.ChannelInvalidSampleTime)
                    {
                        bool retry = false;
                        foreach (ScopeViewControlChannel channel in parentScope.EnabledChannels)
                        {
                            if (channel.Acquisition.ContextMask > 0 && !channel.Acquisition.UseTaskSampletime)
                            {
                                channel.Acquisition.ContextMask = 0;
                                parentScope.Warninghandler(String.Format("Task-Context for '{0}' changed to Base-Context '0' to retry record using free sampletime.", channel.Name));
                                retry = true;
                            }
                        }
                        if (retry)
                        {
                            DisConnect(true);
                            Connect();
                        }
                        else
                        {
                            parentScope.Errorhandler(exception, ErrorType.Error);
                            DisConnect(true);
                        }
                        return;
                    }
                    else if (exception.ErrorCode == ScopeClientErrorCode.OpcWrongRevisedSampleTime)
                    {
                        // The Tag carries the sample time the OPC UA server revised to, in
                        // milliseconds, and the description of the channel it refused.
                        double supportedSampleTime = ((OpcSampleTimeDetails)exception.Tag).RevisedSampleTime;
                        ChannelDescription channeldesc = ((OpcSampleTimeDetails)exception.Tag).ChannelDescription;
                        // SampleTime is held in 100 ns ticks, so dividing by 10000 gives
                        // milliseconds: 100000 ticks become 10 ms. The first channel with the
                        // refused symbol's name supplies the entered time and the server URL.
                        uint enteredSampleTime = parentScope.Channels.FirstOrDefault(c => c.Acquisition.Description.OpcUaSymbol.Name == channeldesc.OpcUaSymbol.Name).Acquisition.SampleTime / 10000;
                        string refUrl = parentScope.Channels.FirstOrDefault(c => c.Acquisition.Description.OpcUaSymbol.Name == channeldesc.OpcUaSymbol.Name).Acquisition.OpcUaAddress.ServerUrl;
                        string changedChannels = "";
                        // A revised time of 0 ms cannot be applied, so the error is reported and
                        // the scope disconnected.
                        if (supportedSampleTime == 0)
                        {
                            parentScope.Errorhandler(new ApplicationException(String.Format("The entered Sample Time '{1}ms' for '{0}' is not supported from the Opc Ua Server. But the reviced Sample Time of 0ms is not possible.", channeldesc.OpcUaSymbol.Name, enteredSampleTime)), ErrorType.Error);
                            DisConnect(true);
                            return;
                        }
                        else
                        {
                            foreach (ScopeViewControlChannel channel in parentScope.Channels)
                            {
                                // Adjusts every channel on the same server URL that still uses the
                                // entered time and differs from the revised one. Example: entered
                                // 10 ms, revised 20 ms, so each such channel goes from 100000 to
                                // 200000 ticks.
                                if (channel.Acquisition.SampleTime != (supportedSampleTime * 10000) && channel.Acquisition.SampleTime == (enteredSampleTime * 10000) && channel.Acquisition.OpcUaAddress.ServerUrl == refUrl)
                                {
                                    channel.Acquisition.SampleTime = (uint)(supportedSampleTime * 10000);
                                    if (changedChannels == "")
                                    {
                                        changedChannels = channel.ToString();
                                    }
                                    else
                                    {
                                        changedChannels = changedChannels + ", " + channel.ToString();
                                    }
                                }
                            }
                        }
                        // If any channel was changed, the scope reconnects with the new sample
                        // times and then warns, naming one channel or a comma-separated list; with
                        // no change the code falls through to the chart setup.
                        if (!changedChannels.Equals(""))
                        {
                            string unit = "channel";
                            if (changedChannels.Contains(','))
                            {
                                unit = "channels";
                            }
                            DisConnect(true);
                            Connect();

                            parentScope.Warninghandler(String.Format("The entered Sample Time for the {0} '{1}' is not supported from the Opc Ua Server. The Sample Time is changed from {2}ms to {3}ms.", unit, changedChannels, enteredSampleTime, supportedSampleTime));
                        }
                    }
                    else
                        throw exception;
                }

                // Each chart's send group is set up once the channels are connected and the record
                // mode is set.
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                    chart.SetSendGroup();

            }
            catch (Exception exception)
            {
                // Catch-all of the connect sequence, including exceptions rethrown from the retry
                // loops: the error is reported and the client disconnected and replaced.
                parentScope.Errorhandler(exception, ErrorType.Error);
                DisConnect(true);
            }
        }

        /// <summary>
        /// Returns true only if the local server service was not running, could be started, and
        /// reached Running within five seconds. It returns false when ApplicationIteration is below
        /// TC31 and when the service is already running; the caller then throws the original
        /// connection error.
        /// </summary>
        private bool StartLocalServer()
        {
            if (ScopeViewControl.ApplicationIteration >= Iteration.TC31)
            {
                // The service is looked up by its fixed name in the local service control manager.
                System.ServiceProcess.ServiceController serverservice = new System.ServiceProcess.ServiceController("TF3300 Scope Server");
                if (serverservice != null)
                {
                    if (serverservice.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        try
                        {
                            serverservice.Start();
                            // WaitForStatus throws a timeout exception when the service has not
                            // reached Running within 5 s; that, like a failing Start, is reported
                            // below and leads to false.
                            serverservice.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 0, 5));
                            return true;
                        }
                        catch (Exception exc)
                        {
                            parentScope.Errorhandler(exc, ErrorType.Error);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the user, connects over ADS to the given target and sends an order that makes it
        /// start a scope server executable. Returns true once an order has been written, false on
        /// refusal or handled errors.
        /// </summary>
        private bool StartRemoteServer(AmsNetId tarNetId)
        {
            if (MessageBox.Show(Properties.Resources.Message_Text_StartRemoteServer + tarNetId.ToString(),
                            Properties.Resources.Message_Caption_StartRemoteServer,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    using (TwinCAT.Ads.TcAdsClient ac = new TwinCAT.Ads.TcAdsClient())
                    {
                        // ADS port 10000 on the target; the device info read next tells which
                        // executable path applies.
                        ac.Connect(tarNetId, 10000);
                        TwinCAT.Ads.DeviceInfo deviceinfo = ac.ReadDeviceInfo();

                        ExecuteTargetProcessOrder order = null;
                        string keyvalue;

                        // AdsVersion = 2 for TC2 32 bits systems  
                        // AdsVersion = 3 for TC3 32/64 bits systems
                        // AdsVersion = 4 for WinCE systems
                        if (deviceinfo.Version.Version == 2)
                        {
                            // The installation path is read from the local machine's registry. A
                            // missing key in the chain makes OpenSubKey return null and the next
                            // call throw NullReferenceException, which the outer catch turns into
                            // the server-path-not-found message.
                            keyvalue = Microsoft.Win32.Registry.LocalMachine.
                            OpenSubKey("SOFTWARE").
                            OpenSubKey("Privalix").
                            OpenSubKey("TwinCAT").
                            GetValue("InstallationPath") as string;
                            if (keyvalue != null)
                            {
                                if (!keyvalue.ToString().EndsWith(@"\"))
                                    keyvalue += @"\";

                                // Example: an installation path of D:\Inst becomes D:\Inst\
                                // (trailing backslash added), the working folder D:\Inst\Scope
                                // 2\Server and the executable path that folder plus
                                // TwinCatScopeServer.exe.
                                string path = keyvalue + @"Scope 2\Server";
                                string workingdir = path;
                                if (!path.EndsWith(@"\"))
                                    path += @"\";

                                path += "TwinCatScopeServer.exe";

                                order = new ExecuteTargetProcessOrder(path, workingdir, "");
                                try
                                {
                                    using (AdsStream str = order.ToStream())
                                    {
                                        // The serialized order goes to index group 500, offset 0,
                                        // of the target's ADS port.
                                        ac.Write(500, 0, str);
                                    }
                                    return true;
                                }
                                catch (Exception exception)
                                {
                                    // Only an ADS ClientW32OR error is passed over here; it leads
                                    // on to the fixed CE server path below, and every other error
                                    // is rethrown to the outer catch.
                                    if (!(exception is AdsErrorException) || ((AdsErrorException)exception).ErrorCode != AdsErrorCode.ClientW32OR)
                                    {
                                        throw;
                                    }
                                }
                            }
                            else
                                return false;

                            //fall back to the CE scope server
                            string ceWorkingdir = @"\Hard Disk\TwinCAT\Scope 2\ServerCE";
                            string globalpath = ceWorkingdir + @"\TwinCatScopeServer.exe";

                            // Second start order for the fixed CE folder, written in the same way
                            // as the first one.
                            order = new ExecuteTargetProcessOrder(globalpath, ceWorkingdir, "");
                            using (AdsStream str = order.ToStream())
                            {
                                ac.Write(500, 0, str);
                            }
                            return true;
                        }
                        else
                        {
                            keyvalue = Microsoft.Win32.Registry.LocalMachine.
                            OpenSubKey("SOFTWARE").
                            OpenSubKey("Privalix").
                            OpenSubKey("TwinCAT").
                            GetValue("InstallationPath") as string;
                            if (keyvalue != null)
                            {
                                if (!keyvalue.ToString().EndsWith(@"\"))
                                    keyvalue += @"\";

                                // Same construction as above for the newer layout, with the
                                // Functions subfolder and TC3ScopeServer.exe.
                                string path = keyvalue + @"Functions\TF3300-Scope-Server";
                                string workingdir = path;
                                if (!path.EndsWith(@"\"))
                                    path += @"\";

                                path += "TC3ScopeServer.exe";

                                order = new ExecuteTargetProcessOrder(path, workingdir, "");
                            }
                            // If the registry value was missing, order is still null here; the
                            // NullReferenceException this raises is handled by the outer catch as
                            // a missing server path.
                            using (AdsStream str = order.ToStream())
                            {
                                ac.Write(500, 0, str);
                            }
                            return true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // ClientW32OR from the target shows a start-error message box and returns
                    // false.
                    if ((exception is AdsErrorException) && ((AdsErrorException)exception).ErrorCode == AdsErrorCode.ClientW32OR)
                    {
                        MessageBox.Show(parentScope.ParentForm,
                                    Properties.Resources.Message_Text_RemoteServerStartError,
                                    Properties.Resources.Message_Caption_RemoteServerStartError,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    if (exception is NullReferenceException)
                    {
                        MessageBox.Show(parentScope.ParentForm,
                                    Properties.Resources.Message_Text_ServerPathNotFound,
                                    Properties.Resources.Message_Caption_ServerPathNotFound,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    else
                    {
                        // Any other exception is reported through Errorhandler and the method
                        // falls through to return false.
                        parentScope.Errorhandler(exception, ErrorType.Error);
                    }
                }
            }
            return false;
        }

        // get serverpath from registry
        private string GetServerPathFromRegistry(Microsoft.Win32.RegistryKey regEntry)
        {
            // Returns the InstallDir value under the Common subkey of the given key, with a
            // trailing backslash added; returns null when the key is null or the value is missing
            // or not a string.
            if (regEntry != null)
            {
                object Value = regEntry.OpenSubKey("Common").GetValue("InstallDir");
                if (Value != null)
                {
                    if (Value is string)
                    {
                        string path = (string)Value;
                        if (!path.EndsWith(@"\"))
                            path += @"\";
                        return path;
                    }
                }
            }
            return null;
        }

        #region Record

        /// <summary>
        /// Checks the channel setup before a record, depending on which source types the channels
        /// use. Only a configuration made entirely of TwinCAT, Stream or File channels is checked;
        /// mixed setups and Analytics-only or OpcUaServer-only setups pass without checks. Disabled
        /// channels count towards the source mix too.
        /// </summary>
        public void CheckConfiguration()
        {
            bool containsSymbol = false;
            bool containsOpcUa = false;
            bool containsCommandOutput = false;
            bool containsIoT = false;
            bool containsMqtt = false;

            foreach (ScopeViewControlChannel channel in parentScope.Channels)
            {
                // Each source type only sets its flag; duplicates have no extra effect, so the
                // result depends on which types occur, not on how often.
                switch (channel.Acquisition.DataAccess.Source)
                {
                    case DataAccessMode.SourceType.TwinCAT:
                        containsSymbol = true;
                        break;
                    case DataAccessMode.SourceType.Stream:
                        containsMqtt = true;
                        break;
                    case DataAccessMode.SourceType.File:
                        containsIoT = true;
                        break;
                    case DataAccessMode.SourceType.Analytics:
                        containsCommandOutput = true;
                        break;
                    case DataAccessMode.SourceType.OpcUaServer:
                        containsOpcUa = true;
                        break;
                    default:
                        break;
                }
            }

            if (containsSymbol && !containsMqtt && !containsIoT && !containsCommandOutput && !containsOpcUa)
            {
                String chanName;
                try
                {
                    // The shared ADS communication pool is initialised; when it is not initialised
                    // or the local system is unreachable, it is disposed and initialised once
                    // more.
                    AdsCommunicationPool.Instance.Init();

                    if (!AdsCommunicationPool.Instance.IsInitialized || !AdsCommunicationPool.Instance[AmsNetId.LocalHost].IsReachable)
                    {
                        AdsCommunicationPool.Instance.Dispose();
                        AdsCommunicationPool.Instance.Init();
                        // If the second attempt fails too, only a warning is issued and the symbol
                        // refresh below is still tried.
                        if (!AdsCommunicationPool.Instance.IsInitialized || !AdsCommunicationPool.Instance[AmsNetId.LocalHost].IsReachable)
                            parentScope.Warninghandler("The local TwinCAT System is not in a reachable communication state. TwinCAT Scope could not refresh symbol-information before start.");                        
                    }
                }
                catch (Exception exception)
                {
                    // Failures while initialising the pool are reported but do not stop the check.
                    parentScope.Errorhandler(new ScopeViewException("Error in CheckConfiguration.", exception), ErrorType.Error);                    
                }

                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    // The name is taken before the try, so the exception below can name the
                    // failing channel.
                    chanName = channel.Name;
                    try
                    {
                        if (!channel.Acquisition.Disabled)
                        {
                            // Refreshes the symbol information of each enabled channel, and of the
                            // X source of XY channels, from the target.
                            channel.Acquisition.RefreshSymbolInfo();

                            if (channel is ScopeViewControlXYChannel)
                            {
                                (channel as ScopeViewControlXYChannel).XAcquisition.RefreshSymbolInfo();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // The first channel that fails ends the check with a ScopeViewException
                        // naming it; StartRecord calls this outside its try, so the exception
                        // reaches StartRecord's caller.
                        throw new ScopeViewException(
                            String.Format("Invalid configuration on channel {0}"
                                                        +" -> {1}",
                                            chanName,
                                            exception.Message));
                    }
                }
            }
            else if (containsMqtt && !containsSymbol && !containsIoT && !containsCommandOutput && !containsOpcUa)
            {
                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    // Only historical MQTT channels are checked; live ones pass.
                    if (channel.Acquisition.IsHistorical)
                    {
                        // Lists the records stored for the channel's connection and topic; the
                        // third argument is passed as given.
                        var mqttHistorySessionProvider = new MqttHistoricalSessionProvider(channel.Acquisition.MqttConnectionSettings,
                                                                                                      channel.Acquisition.MqttTopic,
                                                                                                      10);

                        bool found = false;
                        if (mqttHistorySessionProvider.Records != null)
                        { 
                            foreach (TwinCAT.TargetBrowser.Definition.Record record in mqttHistorySessionProvider.Records)
                            { 
                                // Only the first configured record is compared, and it must match
                                // an available record in ID, start time and end time.
                                if (record.ID.Equals(channel.Acquisition.MqttRecords[0].Record.ID) &&
                                    record.TimeRange.StartTime.Equals(channel.Acquisition.MqttRecords[0].Record.TimeRange.StartTime) &&
                                    record.TimeRange.EndTime.Equals(channel.Acquisition.MqttRecords[0].Record.TimeRange.EndTime))
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            { 
                                // No matching record, or no record list at all, makes the
                                // configuration invalid for that channel.
                                throw new ScopeViewException(
                                      String.Format("Invalid configuration on channel {0}",
                                      channel.ToString()));
                            }
                        }
                        else
                        {
                            throw new ScopeViewException(
                                  String.Format("Invalid configuration on channel {0}",
                                  channel.ToString()));
                        }


                    }
                }

            }
            else if (containsIoT && !containsSymbol && !containsMqtt && !containsCommandOutput && !containsOpcUa)
            {
                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    // Every File-source channel, disabled or not, must point to an existing
                    // directory; the first missing one throws.
                    if (!Directory.Exists(channel.Acquisition.IotFilePath))
                    {
                        throw new ScopeViewException(
                                String.Format("Invalid configuration on channel {0}. File not available",
                                                channel.ToString()));
                    }
                }
            }
        }

        #endregion Record

        #region Save data

        /// <summary>
        /// Starts an automatic save at the end of a record, but only while no data is loaded and
        /// auto-save is enabled; a missing target folder is reported. The file handles are gathered
        /// under a lock on the client, the file itself is written by SaveDataBackground on a new
        /// thread, and any exception here is reported wrapped as "Error on AutoSaveData".
        /// </summary>
        internal void AutoSaveData(TcAdsScopeClient scopeClient)
        {
            try
            {
                if (this.ContainsData == false &&
                    this.ScopeStopAutoSave.UseAutoSave == true)
                {
                    if (Directory.Exists(this.ScopeStopAutoSave.AutoSavePath) == true)
                    {
                        #region collect file handles under lock of the scope client
                        //the header is prepared here, so the saving thread gets a consistent set of handles
                        AutoSaveThreadData asThreadData;
                        // DisConnect and DetachClient take the same lock and check IsSaving, so
                        // once IsSaving is set the client is not disposed under the running save.
                        lock (scopeClient)
                        {
                            // Without RestartRecord the stop counts as manual, so the saving
                            // thread leaves the client connected; with RestartRecord manualStop
                            // keeps its value, false after StartRecord, and the thread disconnects
                            // and disposes the client after saving.
                            if (!restartRecord)
                            {
                                manualStop = true;
                            }
                            scopeClient.IsSaving = true;
                            // The header is sized by ChannelCount and filled in order: each
                            // enabled channel's handle, and for XY channels the X handle in the
                            // next slot. Example: Y1, XY2, Y3 fill slots 0 (Y1), 1 (XY2's Y), 2
                            // (XY2's X) and 3 (Y3).
                            int channelCount = this.parentScope.ChannelCount;
                            DataConfigFileHeader fh = new DataConfigFileHeader(channelCount);
                            int n = 0;
                            foreach (ScopeViewControlChannel channel in this.parentScope.Channels)
                            {
                                if (!channel.Acquisition.Disabled)
                                {
                                    // The acquisition keeps the same handle, so the saved
                                    // configuration refers to the data blocks it comes with.
                                    fh.ChannelInfos[n].Handle = channel.ScopeClientChannel.FileHandle;
                                    channel.Acquisition.FileHandle = channel.ScopeClientChannel.FileHandle;
                                    n++;

                                    if (channel is ScopeViewControlXYChannel)
                                    {
                                        ScopeViewControlXYChannel xychannel = (ScopeViewControlXYChannel)channel;
                                        fh.ChannelInfos[n].Handle = xychannel.XClientChannel.FileHandle;
                                        xychannel.XAcquisition.FileHandle = xychannel.XClientChannel.FileHandle;
                                        n++;
                                    }
                                }
                            }

                            // A snapshot of the client, mask, folder and header, so later changes
                            // to the settings do not affect this save.
                            asThreadData =
                                new AutoSaveThreadData()
                                {
                                    client = scopeClient,
                                    fileNameMask = this.ScopeStopAutoSave.FileNameMask,
                                    autoSavePath = scopeStopAutoSave.AutoSavePath,
                                    fileheader = fh
                                };
                        }
                        #endregion collect file handles

                        // The save runs on its own thread, which takes the snapshot as its
                        // parameter.
                        Thread thread = new Thread(new ParameterizedThreadStart(SaveDataBackground));
                        thread.Start(asThreadData);
                    }
                    else
                    {
                        ParentScope.Errorhandler(new DirectoryNotFoundException(
                            System.String.Format("Error on AutoSaveData: Folder \"{0}\" does not exist.",
                                                    this.ScopeStopAutoSave.AutoSavePath)),
                            ErrorType.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                Exception exc = new ApplicationException("Error on AutoSaveData", exception);
                this.parentScope.Errorhandler(exc, ErrorType.Error);
            }
        }

        internal void SaveDataBackground(object threadData)
        {
            // Counterpart of AutoSaveData on the saving thread. It builds the file name, writes
            // the header, waits for the client to stop automatically, lets the client stream its
            // data, appends the configuration and rewrites the header. It reports all errors
            // itself, and its finally block releases the saving flag and may dispose the client.
            AutoSaveThreadData asThreadData = (AutoSaveThreadData)threadData;

            ScopeControlModule.ScopeControlTrace.TraceVerbose("Starting Autosave in Background.");

            string path = "";
            try
            {
                // Set again so the flag holds on this thread even if the client object was
                // replaced in the meantime.
                asThreadData.client.IsSaving = true;
                DirectoryInfo di = new DirectoryInfo(asThreadData.autoSavePath);
                // substitute mask with scopename and timestamp
                path = asThreadData.fileNameMask.Replace("{SCOPE}", this.ParentScope.Title);
                // After {SCOPE} is replaced by the scope title, the first remaining {...} token is
                // used as a DateTime format string. A mask of {SCOPE}_{yyyyMMdd_HHmmss} with title
                // Press gives Press_ followed by the current time in that format; only when such a
                // token exists is the data file extension appended.
                Match m = Regex.Match(path, @"\{([^}]*)\}"); //"{TIMESTAMP}"
                string replacement = "";
                if (m.Success)
                {
                    replacement = System.DateTime.Now.ToString(m.Value.Replace("{", "").Replace("}", "")); // strip frame chars
                    path = path.Replace(m.Value, replacement) + ScopeViewControl.ScopeDataFileExtension;
                }
                // The name is made absolute within the configured auto-save folder.
                path = Path.Combine(di.FullName, path);

                // If a file of that name already exists, nothing is written, and the finally block
                // still releases the client.
                if (File.Exists(path) == false)
                {
                    // validate that user has installed the right controls to display all 
                    // charts correctly
                    this.parentScope.ValidateContolIntegration();

                    FileStream fs = File.Create(path);
                    BinaryWriter writer = new BinaryWriter(fs);

                    int channelCount = this.parentScope.ChannelCount;

                    // the header was prepared under lock of the scope client
                    DataConfigFileHeader fh;
                    fh = asThreadData.fileheader;

                    // The header with the handle list is written at the start and the stream
                    // rewound, so the client's SaveData reads the handles from position 0.
                    fs.Position = 0;
                    // tell the scope server about all handles to save their data
                    fh.ToStream(writer);
                    fs.Position = 0;

                    bool saveSuccessful = false;
                    try
                    {
                        // The client must have reached AUTOSTOP; if not, the thread waits 1000 ms
                        // once, then gives up with an exception that is reported and counts as a
                        // failed save.
                        if (asThreadData.client.State != ScopeClientStates.AUTOSTOP)
                        {
                            ScopeControlModule.ScopeControlTrace.TraceVerbose(
                                String.Format("Data-Client is in invalid state '{0}' and will be interuppted for a 1000 ms.",
                                               asThreadData.client.State)
                                );
                            Thread.Sleep(1000);
                        }
                        if (asThreadData.client.State != ScopeClientStates.AUTOSTOP)
                        {
                            throw new ApplicationException(String.Format("Data-Client in invalid state: {0}", asThreadData.client.State));
                        }

                        // save data
                        saveSuccessful = asThreadData.client.SaveData(fs, null, null);
                    }
                    catch (Exception exception)
                    {
                        this.parentScope.Errorhandler(exception, ErrorType.Error);
                        saveSuccessful = false;
                    }

                    // The resulting layout is header, data, then configuration. After the data the
                    // header is read back, the configuration is appended at the end, and its start
                    // and size go into the header. Example: data ending at 5000 bytes and 1200
                    // bytes of configuration give ConfigStart 5000, ConfigSize 1200 and a
                    // 6200-byte file.
                    if (saveSuccessful == true)
                    {
                        // read header
                        fs.Position = 0;
                        fh = new DataConfigFileHeader(fs);
                        // tell header about start of config 
                        // (behind binary blob holding targetphysics)
                        fh.ConfigStart = fs.Length;

                        // save config
                        fs.Position = fs.Length;
                        // The configuration is serialized as a local copy of the scope straight
                        // into the open file stream.
                        this.parentScope.SerializeScopeLocalCopy(fs);

                        // tell header about size of config
                        fh.ConfigSize = fs.Position - fh.ConfigStart;

                        // re-tell header about size of data 
                        // (prefix structure holding targetphysics)
                        fs.Position = 0;
                        // Rewriting the header at position 0 makes ConfigStart and ConfigSize part
                        // of the file.
                        fh.ToStream(fs);

                        fs.Close();

                        // A finished file is reported and handed to the auto-delete list, which
                        // removes it after its configured lifetime.
                        ParentScope.Informationhandler("Auto-Saved -> " + path);
                        // shedule file for automatic deletion after configured max-timelife
                        ScopeStopAutoSave.AutoDelete.AddSingleFiles(path);
                    }
                    else
                    {
                        // A failed save closes the stream, reports the failure and deletes the
                        // partial file; a failure of that delete is reported too.
                        fs.Close();
                        this.parentScope.Errorhandler(new Exception(Properties.Resources.Message_Text_SaveDataFailed),
                                                    ErrorType.Error);
                        // delete unfinished file
                        try
                        {
                            if (path != null)
                            {
                                FileInfo file = new FileInfo(path);
                                if (file.Exists)
                                    file.Delete();
                            }
                        }
                        catch (Exception exception)
                        {
                            ParentScope.Errorhandler(exception, ErrorType.Error);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any other failure is reported with the file path built so far.
                ParentScope.Errorhandler(new Exception(String.Format("Auto-Saving \"{0}\" failed. {1}", path, exception.Message)), ErrorType.Error);
            }
            finally
            {
                //release client lock
                if (asThreadData.client != null)
                {
                    // Always clears the saving flag; when manualStop is false the thread also
                    // disconnects and disposes the client it saved from, which may no longer be
                    // the parent's current client.
                    asThreadData.client.IsSaving = false;
                    if (!manualStop)
                    {
                        asThreadData.client.DisconnectServer();
                        asThreadData.client.Dispose();
                    }
                }
            }

            ScopeControlModule.ScopeControlTrace.TraceVerbose("Leaving Autosave in Background");
        }

        /// <summary>
        /// Leaves a running record on the server while this client lets go of it. This only happens
        /// in RECORD or REPLY. The ids returned by the client are kept for AttachClientIntern, and
        /// the current configuration is stored with the server. The local client is then disposed
        /// and replaced, and the state becomes DETACHED.
        /// </summary>
        public void DetachClient()
        {
            try
            {
                if (parentScope.ScopeClient != null)
                {
                    if (State == ScopeViewControlStates.RECORD ||
                        State == ScopeViewControlStates.REPLY)
                    {
                        foreach (ScopeViewControlChannel channel in parentScope.ConnectedChannels)
                        {
                            // While detached, the acquisitions hold the server handles, not the
                            // file handles, so the configuration written next refers to the
                            // server's data.
                            channel.Acquisition.FileHandle = channel.ScopeClientChannel.ServerHandle;
                            ScopeViewControlXYChannel xychannel = channel as ScopeViewControlXYChannel;
                            if (xychannel != null)
                                xychannel.XAcquisition.FileHandle = xychannel.XClientChannel.ServerHandle;
                        }
                        // These ids are what AttachClientIntern later needs to find the running
                        // record.
                        this.TargetConnectionIds = parentScope.ScopeClient.DetachClient();
                        parentScope.ScopeClient.WriteDetachedConfig(parentScope.SaveScopeConfigToString());

                        try
                        {
                            ScopeControlModule.ScopeControlTrace.TraceVerbose("Enter DisConnect with disposing from DisconnectClient.");

                            // as long as async sub saves are pending, detaching is refused
                            if (pendingAsyncSubSaveCallbacks > 0)
                                throw new ApplicationException("As long as subsaves are running disconnect ist not possible!");

                            // The lock matches the one in AutoSaveData and DisConnect; a save in
                            // progress stops the detach here with an exception, reported by the
                            // catch below.
                            lock (parentScope.ScopeClient)
                            {
                                if (parentScope.ScopeClient.IsSaving)
                                    throw new ApplicationException("As long as a save is in progress disconnect is not possible!");

                                parentScope.ScopeClient.Dispose();
                            }

                            foreach (ScopeViewControlChart chart in parentScope.Charts)
                            {
                                chart.ClearDisplay();
                                parentScope.ScopeClient.RemoveGroup(chart.DisplayGroup.ClientHandle);
                            }
                            // A file name ending in the data extension refers to loaded data, so
                            // it is cleared to keep later saves from overwriting that file.
                            if (fileName != null && fileName.EndsWith(ScopeViewControl.ScopeDataFileExtension))
                                fileName = null;
                            if (ParentScope.TriggerModule != null)
                            {
                                foreach (ScopeViewControlTriggerGroup group in parentScope.TriggerModule.TriggerGroups)
                                {
                                    group.ClearTriggerReleaseInfos();
                                }
                            }
                            // A fresh client replaces the disposed one, ready for AttachClient.
                            this.parentScope.SetScopeClient();
                        }
                        catch (Exception exception)
                        {
                            parentScope.Errorhandler(exception, ErrorType.Error);
                        }
                        finally
                        {
                            // Chart positions are reset and the control repainted whether or not
                            // the steps above succeeded.
                            foreach (ScopeViewControlChart chart in parentScope.Charts)
                            {
                                chart.ChartOperating.EndTime = 0;
                                chart.ChartOperating.StartTime = 0;
                                chart.ChartOperating.PositionAbsolute = 0;
                            }
                            parentScope.Invalidate();
                        }
                        ScopeControlModule.ScopeControlTrace.TraceVerbose("Leaving DisConnect with disposing from DisconnectClient.");

                        parentScope.Informationhandler("Detached from ScopeServer!");
                        // Set after the inner try, so the state becomes DETACHED even if an error
                        // was reported there.
                        parentScope.State = ScopeViewControlStates.DETACHED;
                    }
                }
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }

        /// <summary>
        /// Public entry point; any failure of the attach is reported through Errorhandler instead
        /// of being thrown.
        /// </summary>
        public void AttachClient()
        {
            try
            {
                AttachClientIntern();
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }

        private void AttachClientIntern()
        {
            // Acts only on a DETACHED scope with a client, and needs the connection ids stored by
            // DetachClient.
            if (parentScope.ScopeClient != null &&
                State == ScopeViewControlStates.DETACHED)
            {
                if (this.targetConnectionIds.Count <= 0)
                    throw new ScopeViewException("No connection information available to attach a running record!");

                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        AmsNetId target = channel.Acquisition.AmsNetId;
                        // A channel configured for LocalHost is looked up under Local, the id
                        // under which the stored connection ids are searched.
                        if (target.Equals(AmsNetId.LocalHost))
                            target = AmsNetId.Local;

                        TargetConnectionId connId = this.targetConnectionIds.FirstOrDefault(
                                                            tc => tc.Target.Equals(target));

                        // Each enabled channel's target is registered together with the stored
                        // connection id found for it, so the client can join the existing session.
                        parentScope.ScopeClient.AddTarget(channel.Acquisition.AmsNetId, channel.Acquisition.UseLocalServer, connId);
                    }
                }

                try
                {
                    // The attach reuses the run mode, stop mode, file-store flag, client name and
                    // effective record time from the detached session.
                    parentScope.ScopeClient.AttachClient(runMode, stopMode, "default",
                                                        this.serverUseFilestore,
                                                        this.clientName, this.useRecordTime, false);
                }
                catch (Exception exc)
                {
                    // A failed attach drops the ids and returns the scope to CONFIG before
                    // rethrowing, so the same record cannot be attached a second time.
                    this.targetConnectionIds.Clear();
                    parentScope.State = ScopeViewControlStates.CONFIG;
                    throw exc;
                }

                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    // Channels reconnect to their existing server-side counterparts instead of
                    // being created again.
                    if (!channel.Acquisition.Disabled)
                        channel.ReConnect(false);
                }

                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.SetSendGroup();
                    
                    //set displayposition to current endtime for running records
                    //or restarts charts that was in realtime mode and that should auto start for
                    //finished records when attaching a server with already collected data
                    if (parentScope.ScopeClient.State == ScopeClientStates.RECORD)
                    {
                        // A record still running on the server restarts the charts marked to start
                        // automatically; a finished record is shown from its end instead.
                        if (chart.Style.AutoStartOnRecord)
                            chart.ChartOperating.StartDisplay();
                    }
                    else
                    {
                        // Positions the view on the last full width of data. Example: EndTime 10 s
                        // and DisplayWidth 2 s in ticks give a start at 8 s.
                        chart.ChartOperating.Goto(chart.ChartOperating.EndTime - chart.ChartOperating.DisplayWidth);
                        chart.Rescale();
                    }
                }
                // The ids are used once; a later attach needs a new detach.
                this.targetConnectionIds.Clear();

                parentScope.Informationhandler("Reattached to ScopeServer!");
            }
        }

        /// <summary>
        /// Starts a new record, or re-attaches if the scope is DETACHED. CheckConfiguration errors
        /// reach the caller, Connect reports its own, and errors while starting are reported here.
        /// </summary>
        public void StartRecord(bool checkConfig = true)
        {
            // The feature check for starting a record runs before anything else, also on the
            // re-attach path.
            this.parentScope.ValidateRecordStartFeatures();

            if (checkConfig == true)
                CheckConfiguration();

            if (State == ScopeViewControlStates.DETACHED)
            {
                // On a detached scope a start means re-attaching to the running record;
                // AttachClient reports its own errors.
                AttachClient();
                return;
            }
            // validate state
            if (State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(State, ScopeViewControlStates.CONFIG);

            try
            {
                // A new record starts as not manually stopped, which the saving thread reads when
                // deciding whether to dispose its client.
                manualStop = false;

                // a new record is no replay, so remove the replay recordmode
                if ((this.runMode & RunMode.ViewOnly) == RunMode.ViewOnly)
                {
                    // XOR removes ViewOnly only because the test above ensures it is set. Example:
                    // ClientStart with ViewOnly becomes ClientStart. Going through the property
                    // raises RunModeChanged.
                    this.RunMode ^= RunMode.ViewOnly;
                }

                // Connect reports its own errors and disconnects, so recording starts only if the
                // client is connected afterwards (it runs once the record starts).
                Connect();
            }
            catch (Exception)
            {
                // Rethrows unchanged; errors from Connect have already been reported inside it.
                throw;
            }

            try
            {
                // Connect does not throw on failure, so the state tells whether starting makes
                // sense; anything other than CONNECTED skips the start.
                if (parentScope.State == ScopeViewControlStates.CONNECTED)
                {
                    foreach (ScopeViewControlChart chart in parentScope.Charts)
                        chart.Rescale();

                    if (parentScope != null && parentScope.TriggerModule != null)
                    {
                        foreach (ScopeViewControlTriggerGroup group in parentScope.TriggerModule.TriggerGroups)
                        {
                            // Release points from an earlier record are cleared before the new one
                            // begins.
                            group.ClearTriggerReleaseInfos();
                        }
                    }
                    parentScope.ScopeClient.StartRecord();
                }
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }

        /// <summary>
        /// Saves the current record to a file chosen by the caller, with a progress dialog, using
        /// the same header, data and configuration layout as the automatic save. File.Create
        /// replaces an existing file. Exceptions before the dialog reach the caller; a cancelled or
        /// failed save deletes the file.
        /// </summary>
        public void SaveData(string path)
        {
            // validate that user has installed the right controls to display all the charts correctly
            this.parentScope.ValidateContolIntegration();

            FileStream fs = File.Create(path);
            BinaryWriter writer = new BinaryWriter(fs);
            // Written to the field directly, so FileNameChanged is not raised and the parent is
            // not marked unsaved.
            fileName = path;

            int channelCount = parentScope.ChannelCount;
            DataConfigFileHeader fh = new DataConfigFileHeader(channelCount);
            int n = 0;
            foreach (ScopeViewControlChannel channel in parentScope.Channels)
            {
                if (!channel.Acquisition.Disabled)
                {
                    // Same slot order as AutoSaveData: each enabled channel's handle, and for XY
                    // channels its X handle in the next slot.
                    fh.ChannelInfos[n].Handle = channel.ScopeClientChannel.FileHandle;
                    channel.Acquisition.FileHandle = channel.ScopeClientChannel.FileHandle;
                    n++;

                    if (channel is ScopeViewControlXYChannel)
                    {
                        ScopeViewControlXYChannel xychannel =
                            (ScopeViewControlXYChannel)channel;
                        fh.ChannelInfos[n].Handle = xychannel.XClientChannel.FileHandle;
                        xychannel.XAcquisition.FileHandle = xychannel.XClientChannel.FileHandle;
                        n++;
                    }
                }
            }
            fs.Position = 0;
            // tell the scope server about all handles to save their data
            fh.ToStream(writer);
            // The stream is rewound so the client reads the header first; the client's SaveData
            // runs inside the progress dialog's worker and gets its progress and cancel arguments.
            fs.Position = 0;

            // show a nice progress box
            if (ProgressBox.Show(parentScope,
                                Properties.Resources.Message_Caption_ProgressDataSave,
                                100,
                                new ProgressBox.WorkDelegate(
                                (BackgroundWorker worker, DoWorkEventArgs e) =>
                                {
                                    try
                                    {
                                        return parentScope.ScopeClient.SaveData(fs, worker, e);
                                    }
                                    catch (Exception exception)
                                    {
                                        // A failure in the worker is reported and turned into a
                                        // cancel, so the dialog result is not OK and the file is
                                        // deleted below.
                                        parentScope.Errorhandler(exception, ErrorType.Error);
                                        e.Cancel = true;
                                        return false;
                                    }
                                }),
                 true) == DialogResult.OK)
            {
                // read header
                fs.Position = 0;
                // As in SaveDataBackground, the header is read back, the configuration appended,
                // and the header rewritten with the configuration's start and size.
                fh = new DataConfigFileHeader(fs);
                // tell header about start of config 
                // (behind binary blob holding targetphysics)
                fh.ConfigStart = fs.Length;

                // save config
                fs.Position = fs.Length;
                this.parentScope.SerializeScopeLocalCopy(fs);

                // tell header about size of config
                fh.ConfigSize = fs.Position - fh.ConfigStart;

                // re-tell header about size of data 
                // (prefix structure holding targetphysics)
                fs.Position = 0;
                fh.ToStream(fs);

                fs.Close();
            }
            else
            {
                fs.Close();
                parentScope.Errorhandler(new Exception(Properties.Resources.Message_Text_SaveDataFailed), ErrorType.Error);
                // delete unfinished file
                try
                {
                    // fileName holds the path set above, so this removes the incomplete file.
                    FileInfo file = new FileInfo(fileName);
                    if (file.Exists)
                        file.Delete();
                }
                catch (Exception exception)
                {
                    parentScope.Errorhandler(exception, ErrorType.Error);
                }
                return;
            }
        }

        /// <summary>
        /// Queues a triggered sub-save on the thread pool. The counter is raised under syncObj
        /// before queueing, so DisConnect and DetachClient see the pending work at once. The worker
        /// lowers it in finally under the same lock, and swallows SaveSubData's exceptions, since
        /// SaveSubData reports its own errors.
        /// </summary>
        internal void SaveSubDataAsync(string path, ScopeViewControlTriggerGroup trigGroup, long releaseTime)
        {
            lock (syncObj)
            {
                // counter for pending callbacks
                pendingAsyncSubSaveCallbacks++;

                // async start of SubSave
                System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                {
                    try
                    {
                        this.SaveSubData(path, trigGroup, releaseTime);
                        return;
                    }
                    catch (Exception)
                    { return; }
                    finally
                    {
                        lock (syncObj)
                        {
                            // decrement pending callback counter
                            pendingAsyncSubSaveCallbacks--;
                        }
                    }
                });
            }

        }

        internal void SaveSubData(string path, ScopeViewControlTriggerGroup trigGroup, long releaseTime)
        {
            // Writes a triggered sub-save of the running record. The file holds header, data and a
            // configuration trimmed to the sub-save. On any failure the server is released from
            // waiting and the file is deleted.
            var file = new FileInfo(path);
            bool deleteFile = false;
            FileStream fs = null;
            BinaryWriter writer;

            try
            {
                // Only a recording or replaying scope has data for a sub-save; otherwise a
                // ScopeStateException names RECORD as the required state.
                if (parentScope.State != ScopeViewControlStates.RECORD &&
                    parentScope.State != ScopeViewControlStates.REPLY)
                    throw new ScopeStateException(parentScope.State, ScopeViewControlStates.RECORD);

                // The extension must equal the data file extension, compared as plain strings,
                // before anything is created.
                if (file.Extension != ScopeViewControl.ScopeDataFileExtension)
                    throw new FileLoadException(Properties.Resources.Exception_Message_LoadDataFile_FileTypeInvalid);

                fs = File.Create(path);
                writer = new BinaryWriter(fs);

                int channelCount = parentScope.ChannelCount;
                DataConfigFileHeader fh = new DataConfigFileHeader(channelCount);
                int n = 0;
                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        // Unlike SaveData and AutoSaveData, an XY channel's X handle takes the
                        // slot before its Y handle here.
                        if (channel is ScopeViewControlXYChannel)
                        {
                            fh.ChannelInfos[n].Handle = (channel as ScopeViewControlXYChannel).XClientChannel.FileHandle;
                            (channel as ScopeViewControlXYChannel).XAcquisition.FileHandle = fh.ChannelInfos[n].Handle;
                            n++;
                        }
                        fh.ChannelInfos[n].Handle = channel.ScopeClientChannel.FileHandle;
                        channel.Acquisition.FileHandle = channel.ScopeClientChannel.FileHandle;
                        n++;
                    }
                }
                // tell the scope server about all handles to save their data
                long recTime = trigGroup.SubSaveLength;
                fs.Position = 0;
                fh.ToStream(writer);
                fs.Position = 0;
                // The client fills recTime with the length of data it actually saved; that length
                // trims the configuration below.
                if (parentScope.ScopeClient.SaveSubData(fs, out recTime) == true)
                {
                    // read header
                    fs.Position = 0;

                    fh = new DataConfigFileHeader(fs);
                    // tell header about start of config 
                    // (behind binary blob holding targetphysics)
                    fh.ConfigStart = fs.Length;

                    // save config
                    fs.Position = fs.Length;

                    // A separate serializable snapshot is built, so the record time and release
                    // points can be trimmed without touching the live scope.
                    ScopeViewSerializable scope = new ScopeViewSerializable(
                                    (IScopeView)parentScope);
                    // set the short sub save recordtime
                    scope.Operating.RecordTime = recTime;

                    // cut release points to remain consistent with data 
                    foreach (ScopeTriggerGroupSerializable triggerGroup in scope.TriggerModule.TriggerGroups)
                    {
                        // Keeps only release points inside the saved window. Example: releaseTime
                        // 50,000,000 and recTime 20,000,000 keep points from 30,000,000 to
                        // 50,000,000 inclusive.
                        triggerGroup.ReleaseInfos.RemoveAll(ri => ri.ReleaseTime < (releaseTime - recTime) || ri.ReleaseTime > (releaseTime));
                    }

                    // The trimmed snapshot is written as XML behind the data, in place of the full
                    // local copy used by SaveData.
                    ScopeXmlSerializer.WriteScope(scope, fs);

                    // tell header about size of config
                    fh.ConfigSize = fs.Position - fh.ConfigStart;

                    // re-tell header about size of data 
                    // (prefix structure holding targetphysics)
                    fs.Position = 0;
                    fh.ToStream(fs);

                    fs.Close();


                    string subSaveMessage = String.Format("A triggered Sub-Save was stored at '{0}'!", path);
                    ScopeControlModule.ScopeControlTrace.TraceInformation(subSaveMessage);
                    parentScope.Informationhandler(subSaveMessage);

                    // shedule file for automatic deletion after configured max-timelife
                    trigGroup.AutoDelete.AddSingleFiles(path);
                }
                else
                    deleteFile = true;
            }
            catch (Exception ex)
            {
                ScopeControlModule.ScopeControlTrace.TraceError("Error on storing Sub-Save!", ex);
                deleteFile = true;
                // dummy trigger the server to exit the waiting for subsave trigger mode
                long dummyLength = 0;
                // Releases the server from waiting for the sub-save, as the comment above says; if
                // this call throws too, the exception leaves the method after the finally block.
                parentScope.ScopeClient.SaveSubData(null, out dummyLength);

                string msg = Properties.Resources.Message_Text_SaveDataFailed + "\r" + ex.Message;
                parentScope.Errorhandler(new Exception(msg), ErrorType.Error);
            }
            finally
            {
                // The stream is closed on every path, and a failed file is deleted with delete
                // errors ignored.
                if (fs != null)
                    fs.Close();
                if (deleteFile == true)
                {
                    try
                    {
                        if (file.Exists)
                            file.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #endregion Save data

        #region Load data

        /// <summary>
        /// Opens a data file for replay through the scope server. Requires CONFIG. ViewOnly is
        /// added to the run mode field without raising an event, and only the local target is used.
        /// The file name is passed as the session name in place of "default", so the server opens
        /// that file. Errors are reported, not thrown, and the state is not reset.
        /// </summary>
        internal void LoadData(String fileName)
        {
            if (State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(State, ScopeViewControlStates.CONFIG);

            try
            {
                // add replay to the recordmode
                this.runMode |= RunMode.ViewOnly;

                parentScope.ScopeClient.AddTarget(AmsNetId.Local, true);
                try
                {
                    // An existing client name is kept; only an unset one is built from the file
                    // name and the machine name.
                    if (clientName == null)
                        clientName = fileName + " @ " + Environment.MachineName;
                    parentScope.ScopeClient.ConnectServer(this.runMode,
                                                            this.stopMode,
                                                            fileName,
                                                            this.serverUseFilestore,
                                                            this.clientName);
                }
                catch (Exception exc)
                {
                    if (exc is ScopeClientException)
                    {
                        ScopeClientException scexc = (ScopeClientException)exc;
                        if (scexc.ErrorCode == ScopeClientErrorCode.ConnectServerFailed)
                        {
                            if (scexc.InnerException != null &&
                                ((ScopeClientException)scexc.InnerException).ErrorCode == ScopeClientErrorCode.ScopeServerNotFound)
                            {
                                // A missing local server is started through the service; if that
                                // fails, the original error is rethrown to the catch at the end of
                                // this method.
                                if (!StartLocalServer())
                                    throw;

                                // Up to 10 attempts 500 ms apart without asking the user; if none
                                // succeeds and none rethrows, execution goes on to the channel
                                // setup.
                                for (int i = 0; i < 10; i++)
                                {
                                    try
                                    {
                                        Application.DoEvents();
                                        Thread.Sleep(500);
                                        parentScope.ScopeClient.ConnectServer(this.runMode, this.stopMode,
                                                                    fileName, this.serverUseFilestore,
                                                                    this.clientName);
                                        break;
                                    }
                                    catch (Exception exc2)
                                    {
                                        if (exc2 is ScopeClientException)
                                        {
                                            if (((ScopeClientException)exc2).InnerException is ScopeClientException)
                                            {
                                                if (((ScopeClientException)((ScopeClientException)exc2).InnerException).ErrorCode !=
                                                        ScopeClientErrorCode.ScopeServerNotFound)
                                                {
                                                    if (((ScopeClientException)((ScopeClientException)exc2).InnerException).ErrorCode == ScopeClientErrorCode.LocalScopeServerNotFound)
                                                    {
                                                        // As in Connect, a target without a local server
                                                        // leads to a full disconnect and a record-style
                                                        // Connect instead of finishing the load.
                                                        DisConnect(true);
                                                        Connect();
                                                        return;
                                                    }
                                                }
                                            }
                                            else
                                                throw;
                                        }
                                        else
                                            throw;
                                    }
                                }
                            }
                            else
                                throw;
                        }
                        else
                            throw;
                    }
                    else
                        throw;
                }

                foreach (ScopeViewControlChannel channel in parentScope.Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        // Channels connect with true here, unlike the false used by Connect for
                        // recording, and then take their client handles.
                        channel.Connect(true);
                        channel.SetClientHandle();
                    }
                }
                // The record mode uses the effective record time left from the last Connect or the
                // default.
                parentScope.ScopeClient.SetRecordMode(useRecordTime);
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.SetSendGroup();
                    // Assigning the width to itself makes ChartOperating raise its change
                    // notification again, as the comment says.
                    chart.ChartOperating.DisplayWidth = chart.ChartOperating.DisplayWidth; // retrigger/fire propertychangedevent
                }
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }

        #endregion Load data

        /// <summary>
        /// stop record and/or disconnect client from scopeserver
        /// </summary>
        public void DisConnect(bool dispose)
        {
            try
            {
                // Stops any record, waits briefly for sub-saves, then disconnects the client and
                // optionally disposes and replaces it. If a save is still running, the client is
                // left to the saving thread and only the local references to it are dropped.
                // Errors are reported, and the charts are reset in every case.
                ScopeControlModule.ScopeControlTrace.TraceVerbose("Enter DisConnect with disposing = '{0}'.", dispose);

                StopRecord();

                if (parentScope.ScopeClient != null)
                {
                    // Waits up to 20 times 100 ms, about 2 s, pumping window messages, for queued
                    // sub-saves to end; after that it continues even if some are still pending.
                    int i;
                    //try to wait on all subsaving have finished
                    for (i = 0; i < 20; i++)
                    {
                        lock (syncObj)
                        {
                            if (pendingAsyncSubSaveCallbacks == 0)
                            {
                                //all subsaves are done
                                break;
                            }

                            ScopeControlModule.ScopeControlTrace.TraceVerbose(
                                                    String.Format("Wait on {0} pending AsyncSubSaves!",
                                                                    pendingAsyncSubSaveCallbacks));
                        }
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }

                    //lock server to prevent a disconnect while saving using a connect from user
                    //request while waiting for async subsave to complete
                    lock (parentScope.ScopeClient)
                    {
                        //if saving is still in progress do not dispose the scope client,
                        // but it will be dispoed automatically in termination of saving thread
                        //(on the concurrency pattern see saveData(...) function)
                        if (parentScope.ScopeClient.IsSaving == false)
                        {
                            // Reached under the lock on the client that AutoSaveData also takes.
                            // Without a save in progress the server connection ends here, and the
                            // client is disposed only when dispose is true.
                            parentScope.ScopeClient.DisconnectServer();
                            if (dispose)
                                parentScope.ScopeClient.Dispose();
                        }
                        else
                        {
                            // The saving thread still uses this client, so it is left alive; only
                            // the parent's state event and every channel's client-channel
                            // reference are dropped, so the view stops receiving from it.
                            ScopeControlModule.ScopeControlTrace.TraceVerbose(
                                "DisConnect does not destroy the current Scope-Client, because its saving data!");

                            //remove the references to scope client events
                            parentScope.RemoveScopeStateChangedEvent();


                            //remove the references to the scopeclientchannel of all channels
                            foreach (ScopeViewControlChannel channel in parentScope.Channels)
                            {
                                channel.ScopeClientChannel = null;
                            }
                        }
                    }
                }

                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.ClearDisplay();
                }

                // Loaded data files are forgotten, so a later save cannot overwrite the file the
                // data came from.
                if (fileName != null && fileName.EndsWith(ScopeViewControl.ScopeDataFileExtension))
                    fileName = null;

                if (ParentScope.TriggerModule != null)
                {
                    foreach (ScopeViewControlTriggerGroup group in parentScope.TriggerModule.TriggerGroups)
                    {
                        group.ClearTriggerReleaseInfos();
                    }
                }

                // Only a disposing disconnect creates a new client; otherwise the parent keeps its
                // disconnected one.
                if (dispose == true)
                    this.parentScope.SetScopeClient();
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
            finally
            {
                // Whatever happened above, the charts lose their time positions and the control
                // repaints.
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.ChartOperating.EndTime = 0;
                    chart.ChartOperating.StartTime = 0;
                    chart.ChartOperating.PositionAbsolute = 0;
                }
                parentScope.Invalidate();
            }
            ScopeControlModule.ScopeControlTrace.TraceVerbose("Leaving DisConnect with disposing = '{0}'.", dispose);
        }

        /// <summary>
        /// stop record
        /// </summary>
        public void StopRecord()
        {
            try
            {
                // Marks the stop as manual before anything else, so a background save that starts
                // later keeps the client connected.
                manualStop = true;

                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.ChartOperating.StopDisplay();
                }
                // Only a running record is stopped at the client; the stored connection ids are
                // dropped because the session ends.
                if (parentScope.State == ScopeViewControlStates.RECORD)
                {
                    // stop has to be conducted from client side, because server-side stop was introduced with later AMSROUTER version
                    this.targetConnectionIds.Clear();
                    parentScope.ScopeClient.StopRecord();
                }
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }

        /// <summary>
        /// Stop recording on a certain time, useful for online
        /// downloading of the record fo sync between server and client
        /// </summary>
        /// <param name="endtime">the time to stop record</param>
        internal void StopRecord(long endtime)
        {
            try
            {
                // Like the parameterless StopRecord but with a stop time for the client, and it
                // leaves manualStop unchanged.
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    chart.ChartOperating.StopDisplay();
                }
                if (parentScope.State == ScopeViewControlStates.RECORD)
                {
                    // stop has to be conducted from client side, because server-side stop was introduced with later AMSROUTER version
                    this.targetConnectionIds.Clear();
                    parentScope.ScopeClient.StopRecord(endtime);
                }
            }
            catch (Exception exception)
            {
                parentScope.Errorhandler(exception, ErrorType.Error);
            }
        }
        
        /// <summary>
        /// start all displays in realtime mode
        /// </summary>
        public void StartAllDisplays()
        {
            // Starts realtime display on every chart of the parent.
            foreach (ScopeViewControlChart chart in parentScope.Charts)
            {
                chart.ChartOperating.StartDisplay();
            }
        }

        /// <summary>
        /// stop all displays
        /// </summary>
        public void StopAllDisplays()
        {
            // Stops display on every chart without touching the record.
            foreach (ScopeViewControlChart chart in parentScope.Charts)
            {
                chart.ChartOperating.StopDisplay();
            }
        }

        #region export logic

        public String Export()
        {
            // Shows the export wizard; only a confirmed dialog (true, not false or null) followed
            // by a successful export returns the chosen file path, anything else an empty string.
            ExportWizardWindow wizwin = new ExportWizardWindow(this.ParentScope);
            Nullable<bool> result = wizwin.ShowDialog();
            if (result == true)
            {
                if (Export(wizwin.Result) == true)
                {
                    return wizwin.Result.FilePath;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Exports the data described by the given export configuration.
        /// </summary>
        /// <param name="exportKonfig"></param>
        /// <returns>True if succesful, false if one ore more conditions are not full filled</returns>
        public Boolean Export(TwinCAT.Scope2.Communications.ExportKonfiguration exportKonfig)
        {
            // The configuration is completed with the scope's name and view before it goes to the
            // client.
            exportKonfig.ScopeName = parentScope.Name;
            exportKonfig.ScopeView = parentScope;

            // Runs before the channel-count check, so every enabled channel needs a connected
            // client channel even when nothing is exported.
            SetFileHandle();
            //nothing to do
            if (exportKonfig.Channels.Count == 0)
                return false;

            #region Feature-Validation
            String featureName = String.Empty;
            List<Scope2ProductLevel> productLevel = new List<Scope2ProductLevel>();
            // Each format names its feature and supplies its own list of product levels for
            // ValidateFeature. DataBaseServer is refused with false, and an unlisted format passes
            // an empty name and list.
            switch (exportKonfig.Format)
            {
                case ExportFormat.DataBaseServer:
                    return false;
                case ExportFormat.CSV:
                    featureName = "CSV-Export";
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    break;
                case ExportFormat.TDMS:
                    featureName = "TDMS-Export";
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    break;
                case ExportFormat.DAT:
                    featureName = "DAT-Export";
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    break;
                case ExportFormat.BIN:
                    featureName = "BIN-Export";
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    break;
                case ExportFormat.SVD:
                    featureName = "SVD-Export";
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    break;
                case ExportFormat.Event:
                    featureName = "Event-Export";
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    productLevel.Add(Scope2ProductLevel.PROFESSIONAL);
                    productLevel.Add(Scope2ProductLevel.ULTIMATE);
                    break;
                default:
                    break;
            }
            parentScope.ValidateFeature(featureName, productLevel.ToArray());
            #endregion Feature-Validation

            // The client performs the export with the completed configuration; its result is
            // returned unchanged.
            return ParentScope.ScopeClient.Export(exportKonfig, null);
        }

        private void SetFileHandle()
        {
            // Copies the current file handles into each enabled acquisition, including the X
            // source of XY channels, so the export reads the right data blocks.
            foreach (ScopeViewControlChannel channel in parentScope.EnabledChannels)
            {
                channel.Acquisition.FileHandle = channel.ScopeClientChannel.FileHandle;
                ScopeViewControlXYChannel xychannel = channel as ScopeViewControlXYChannel;
                if (xychannel != null)
                    xychannel.XAcquisition.FileHandle = xychannel.XClientChannel.FileHandle;
            }
        }

        private void ScopeClient_ScopeClientError(object sender, ClientErrorEventArgs e)
        {
            // Maps the client's error categories to the parent's handlers: internal errors to
            // Errorhandler, external ones to warnings and operational ones to information, each
            // marked handled. Other categories stay unhandled.
            switch (e.ErrorType)
            {
                case TwinCAT.Scope2.Communications.ErrorType.InternalErrors:
                    parentScope.Errorhandler(e.Exception, ErrorType.Error);
                    e.Handled = true;
                    break;
                case TwinCAT.Scope2.Communications.ErrorType.ExternalErrors:
                    parentScope.Warninghandler(e.Exception.Message);
                    e.Handled = true;
                    break;
                case TwinCAT.Scope2.Communications.ErrorType.OperationalErrors:
                    parentScope.Informationhandler(e.Exception.Message);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        public void ExportData(String path, Boolean showProgress = true)
        {
            // CSV export of all enabled channels over the client's full start-to-end range with
            // default CSV properties; the result of Export is not returned.
            ExportKonfiguration export = new ExportKonfiguration();
            export.Channels.AddRange(parentScope.EnabledChannels);
            export.FilePath = path;

            CSVProperties csvfp = new CSVProperties();
            export.Format_Properties = csvfp;

            export.ExportStartTime = parentScope.ScopeClient.StartTime;
            export.ExportEndTime = parentScope.ScopeClient.EndTime;
            export.Silent = !showProgress;

            this.Export(export);
        }

        public void ExportDataBinary(String path, Boolean showProgress = true)
        {
            // Binary export of all enabled channels; unlike the other helpers it sets no start or
            // end time, leaving the configuration's defaults.
            ExportKonfiguration export = new ExportKonfiguration();
            BINProperties binfp = new BINProperties();
            export.Format_Properties = binfp;
            export.FilePath = path;
            export.Channels.AddRange(parentScope.EnabledChannels);
            export.Silent = !showProgress;

            this.Export(export);
        }

        public void ExportDataToDat(String path, Boolean timeExplicit = true, Boolean showProgress = true)
        {
            ExportKonfiguration export = new ExportKonfiguration();
            export.Channels.AddRange(parentScope.EnabledChannels);
            export.FilePath = path;

            // timeExplicit is passed as the third DATProperties argument and its negation as the
            // second; the other arguments are fixed.
            DATProperties datfp = new DATProperties(null, !timeExplicit, timeExplicit, false, false);

            export.Format_Properties = datfp;
            export.ExportStartTime = parentScope.ScopeClient.StartTime;
            export.ExportEndTime = parentScope.ScopeClient.EndTime;
            export.Silent = !showProgress;

            this.Export(export);
        }

        public void ExportDataToTDMS(String path, Boolean showProgress = true)
        {
            ExportKonfiguration export = new ExportKonfiguration();
            export.Channels.AddRange(parentScope.EnabledChannels);
            export.ExportEndTime = parentScope.ScopeClient.EndTime;
            export.ExportStartTime = parentScope.ScopeClient.StartTime;
            export.FilePath = path;

            TDMSProperties tdmsfp = new TDMSProperties();
            // TDMS export of all enabled channels over the client's full range, with AllTimeLines
            // switched off.
            tdmsfp.AllTimeLines = false;
            export.Format_Properties = tdmsfp;
            export.Silent = !showProgress;

            this.Export(export);
        }

        public void ExportDataToSVD(String path, Boolean showProgress = true)
        {
            ExportKonfiguration export = new ExportKonfiguration();
            export.ExportEndTime = parentScope.ScopeClient.EndTime;
            export.ExportStartTime = parentScope.ScopeClient.StartTime;
            export.FilePath = path;

            // SVD export of all enabled channels over the client's full range with default
            // properties.
            SVDProperties svdfp = new SVDProperties();
            export.Format_Properties = svdfp;
            export.Silent = !showProgress;

            export.Channels.AddRange(parentScope.EnabledChannels);

            this.Export(export);
        }

        public Boolean InvokeExportToEvent(long blockWidth, ExportMode mode, Boolean showProgress = true)
        {
            // Without a subscriber to ExportDataEvent nothing is exported and false is returned.
            if (ExportDataEvent == null)
                return false;

            ExportKonfiguration export = new ExportKonfiguration();
            export.ExportEndTime = parentScope.ScopeClient.EndTime;
            export.ExportStartTime = parentScope.ScopeClient.StartTime;
            export.FilePath = @"C:\temp\export.event";

            // The mode is passed as its integer value together with the block width; the client
            // calls OnExportEvent for each exported block, which forwards it to ExportDataEvent.
            EventProperties eventfp = new EventProperties((Int32)mode, blockWidth, OnExportEvent);
            export.Format_Properties = eventfp;
            export.Silent = !showProgress;

            export.Channels.AddRange(parentScope.EnabledChannels);

            return this.Export(export);
        }

        public void OnExportEvent(TwinCAT.Scope2.Communications.CommunicationsExportEventArgs e)
        {
            // Wraps the communication layer's arguments in ExportDataEventArgs before raising the
            // event.
            if (ExportDataEvent != null)
                ExportDataEvent(this, new ExportDataEventArgs(e));
        }

        public event EventHandler<ExportDataEventArgs> ExportDataEvent;

        #endregion export logic

        #region Universal overrides

        /// <summary>
        /// Names the object after the parent's title, for example Press.Operating, or just
        /// Operating without a parent.
        /// </summary>
        public override string ToString()
        {
            if (parentScope != null)
                return parentScope.Title + ".Operating";
            return "Operating";
        }

        /// <summary>
        /// Deep cloning of the scope operating object
        /// </summary>
        /// <returns>a cloned instance</returns>
        public object Clone()
        {
            // use the copy constructor
            return new Operating(this);
        }

        /// <summary>
        /// Applies the style of the given operating object to this
        /// operating object.
        /// </summary>
        /// <param name="operating">operating object that holds the style</param>
        public void ApplyStyle(Operating operating)
        {
            // Only the color counts as style here; through the Color setter ColorChanged fires
            // when it differs.
            this.Color = operating.Color;
        }

        #endregion Universal overrides

        #region IDisposable Members

        /// <summary>
        /// Reports whether Dispose has run; disposal only sets this flag and releases nothing else.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Set once by Dispose(bool); a second call finds it set and does nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Use C# destructor syntax for finalization code.
        /// This destructor will run only if the Dispose method
        /// does not get called.
        /// It gives your base class the opportunity to finalize.
        /// Do not provide destructors in types derived from this class.
        /// </summary>
        ~Operating()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }

        /// <summary>
        /// This object will be cleaned up by the Dispose method.
        /// Therefore, you should call GC.SupressFinalize to
        /// take this object off the finalization queue
        /// and prevent finalization code for this object
        /// from executing a second time.
        /// </summary>
        public void Dispose()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(true) is optimal in terms of
            // readability and maintainability.
            Dispose(true);
            // Removes the object from the finalization queue, so the finalizer does not call
            // Dispose(false) after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
