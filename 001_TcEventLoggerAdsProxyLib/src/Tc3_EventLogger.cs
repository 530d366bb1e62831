/*
 * Bridges COM connection-point events from the event logger and its alarms to .NET delegates, and
 * declares the enums and COM interfaces that go with them. Each provider class keeps a weak
 * reference to the COM object that exposes connection points and looks up its one connection point
 * lazily on the first handler added. Every added handler gets its own sink object, advised
 * separately, whose single non-null delegate receives the COM callback. Removing the last sink
 * unadvises it, releases the connection point and drops the list, so the next add starts again
 * from lookup. Add and remove calls lock on the provider instance, so they run one at a time.
 */
namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// COM calls this sink for every event on the connection point it is advised to, but each
    /// instance forwards only the event whose delegate field is set. The provider sets exactly one
    /// of the five fields, so the other four callbacks return without doing anything.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ITcEventLoggerEvents_SinkHelper : _ITcEventLoggerEvents
    {
        /// <summary>
        /// Public so the provider can fill it in after Advise; a null field makes the matching
        /// callback a no-op.
        /// </summary>
        public _ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler m_ActiveAlarmListChangedDelegate;

        public _ITcEventLoggerEvents_MessageSentEventHandler m_MessageSentDelegate;

        public _ITcEventLoggerEvents_AlarmRaisedEventHandler m_AlarmRaisedDelegate;

        public _ITcEventLoggerEvents_AlarmClearedEventHandler m_AlarmClearedDelegate;

        public _ITcEventLoggerEvents_AlarmConfirmedEventHandler m_AlarmConfirmedDelegate;

        /// <summary>
        /// Holds the cookie that Advise returned; the provider passes it back to Unadvise to detach
        /// this exact sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Each callback copies nothing and checks the field once before invoking it, so a handler
        /// that throws lets the exception reach the COM caller.
        /// </summary>
        public void ActiveAlarmListChanged()
        {
            if ((m_ActiveAlarmListChangedDelegate != null))
            {
                m_ActiveAlarmListChangedDelegate();
            }
        }

        public void MessageSent(TcMessage message)
        {
            if ((m_MessageSentDelegate != null))
            {
                m_MessageSentDelegate(message);
            }
        }

        public void AlarmRaised(TcAlarm alarm)
        {
            if ((m_AlarmRaisedDelegate != null))
            {
                m_AlarmRaisedDelegate(alarm);
            }
        }

        /// <summary>
        /// The alarm and the flag reach the handler exactly as COM supplied them.
        /// </summary>
        public void AlarmCleared(TcAlarm alarm, bool flag)
        {
            if ((m_AlarmClearedDelegate != null))
            {
                m_AlarmClearedDelegate(alarm, flag);
            }
        }

        public void AlarmConfirmed(TcAlarm alarm, bool flag)
        {
            if ((m_AlarmConfirmedDelegate != null))
            {
                m_AlarmConfirmedDelegate(alarm, flag);
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly creates sinks; it starts with cookie zero and no
        /// delegates until the provider fills them in.
        /// </summary>
        internal _ITcEventLoggerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ActiveAlarmListChangedDelegate = null;
            this.m_MessageSentDelegate = null;
            this.m_AlarmRaisedDelegate = null;
            this.m_AlarmClearedDelegate = null;
            this.m_AlarmConfirmedDelegate = null;
        }
    }

    internal sealed partial class _ITcEventLoggerEvents_EventProvider : _ITcEventLoggerEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Weak, with no resurrection tracking, so this provider does not keep the COM container
        /// alive; Init reads Target, so the container must still be alive when the first handler is
        /// added.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;

        /// <summary>
        /// One entry per added handler, each a sink with its own cookie. It is null before the
        /// first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Set by Init and cleared together with the list when the last sink is removed. Add
        /// methods test this field, remove methods test the list, and both change at the same
        /// moments.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Asks the container for the connection point whose interface id is given below, then
        /// starts an empty sink list. It is called only under the provider lock and only while no
        /// connection point is held.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // The sixteen bytes form the interface id handed to FindConnectionPoint; they must
            // stay exactly as written for the lookup to find the same event interface.
            System.Guid tmpGUID = new System.Guid(new byte[] {
                        121,
                        180,
                        58,
                        158,
                        250,
                        138,
                        73,
                        76,
                        132,
                        224,
                        252,
                        230,
                        137,
                        139,
                        97,
                        251});
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpGUID, out tempConnectionPoint);
            // The list is created only after the lookup returns, so if FindConnectionPoint throws,
            // both fields stay null and the next add tries again.
            this.m_ConnectionPoint = tempConnectionPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Adding the same delegate twice creates two sinks with two cookies, so it is then called
        /// twice per event and needs two removes.
        /// </summary>
        public void add_ActiveAlarmListChanged(_ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler eventHandler)
        {
            // Locks on the provider itself so that lazy Init, Advise and the list update happen as
            // one step relative to other add or remove calls.
            System.Threading.Monitor.Enter(this);
            try
            {
                // The first subscription, or the first after the last one was removed, has no
                // connection point and triggers the lookup.
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                // A new sink per handler, rather than one shared sink, gives each handler its own
                // cookie and lets it be detached alone.
                _ITcEventLoggerEvents_SinkHelper tempSinkHelper = new _ITcEventLoggerEvents_SinkHelper();
                int tempInt = 0;
                // Advise runs before the delegate is stored. If it throws, the sink never enters
                // the list and the lock is still released in finally.
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_ActiveAlarmListChangedDelegate = eventHandler;
                // Only sinks that were advised successfully enter the list, which the remove
                // methods scan in insertion order.
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes at most one sink: the first in the list whose delegate for this event equals the
        /// handler by delegate equality. An unknown handler, or a call made before any add, changes
        /// nothing.
        /// </summary>
        public void remove_ActiveAlarmListChanged(_ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null list means no subscription is active on any event, so there is nothing to
                // unadvise.
                if ((this.m_aEventSinkHelpers != null))
                {
                    // The count is taken before any removal, so it tells whether other sinks will
                    // remain after this one is removed. Each branch that removes an item also
                    // breaks at once, so the now-stale loop bound is never used again.
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcEventLoggerEvents_SinkHelper tempSinkHelper = ((_ITcEventLoggerEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        // Sinks for other events have a null field here and are skipped, so one
                        // list can safely hold sinks for all five events.
                        if (((tempSinkHelper.m_ActiveAlarmListChangedDelegate != null) 
                                    && tempSinkHelper.m_ActiveAlarmListChangedDelegate.Equals(eventHandler)))
                        {
                            // The sink leaves the list before Unadvise. If Unadvise throws, the
                            // sink is still gone from the list and the lock is released in
                            // finally.
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            // Example: with two sinks and a match at index 0, the count is 2, so
                            // the loop breaks and keeps the connection point for the remaining
                            // sink. With one sink, the count is 1, so the code below runs.
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            // The last sink is gone, so the connection point is released and both
                            // fields are cleared. The next add then sees a null connection point
                            // and runs Init again, creating a new list.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same pattern as the alarm-list add: lazy Init, a new sink, Advise, then the message
        /// delegate is stored and the sink is listed.
        /// </summary>
        public void add_MessageSent(_ITcEventLoggerEvents_MessageSentEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcEventLoggerEvents_SinkHelper tempSinkHelper = new _ITcEventLoggerEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_MessageSentDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches only on the message delegate field, so the same delegate added under another
        /// event is not affected.
        /// </summary>
        public void remove_MessageSent(_ITcEventLoggerEvents_MessageSentEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcEventLoggerEvents_SinkHelper tempSinkHelper = ((_ITcEventLoggerEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_MessageSentDelegate != null) 
                                    && tempSinkHelper.m_MessageSentDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each raised-alarm handler gets its own sink and cookie, so adding the same handler twice
        /// means two callbacks per event.
        /// </summary>
        public void add_AlarmRaised(_ITcEventLoggerEvents_AlarmRaisedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcEventLoggerEvents_SinkHelper tempSinkHelper = new _ITcEventLoggerEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_AlarmRaisedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Releases the connection point only when this sink was the last one in the list, whatever
        /// events the other sinks served.
        /// </summary>
        public void remove_AlarmRaised(_ITcEventLoggerEvents_AlarmRaisedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcEventLoggerEvents_SinkHelper tempSinkHelper = ((_ITcEventLoggerEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_AlarmRaisedDelegate != null) 
                                    && tempSinkHelper.m_AlarmRaisedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The sink forwards both the alarm and the boolean argument to this delegate.
        /// </summary>
        public void add_AlarmCleared(_ITcEventLoggerEvents_AlarmClearedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcEventLoggerEvents_SinkHelper tempSinkHelper = new _ITcEventLoggerEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_AlarmClearedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stops at the first matching sink; duplicates added earlier stay advised.
        /// </summary>
        public void remove_AlarmCleared(_ITcEventLoggerEvents_AlarmClearedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcEventLoggerEvents_SinkHelper tempSinkHelper = ((_ITcEventLoggerEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_AlarmClearedDelegate != null) 
                                    && tempSinkHelper.m_AlarmClearedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same lock, lazy lookup and Advise order as the other add methods, here storing the
        /// confirmation delegate.
        /// </summary>
        public void add_AlarmConfirmed(_ITcEventLoggerEvents_AlarmConfirmedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcEventLoggerEvents_SinkHelper tempSinkHelper = new _ITcEventLoggerEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_AlarmConfirmedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The last removal across all five events, not just this one, releases the connection
        /// point.
        /// </summary>
        public void remove_AlarmConfirmed(_ITcEventLoggerEvents_AlarmConfirmedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcEventLoggerEvents_SinkHelper tempSinkHelper = ((_ITcEventLoggerEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_AlarmConfirmedDelegate != null) 
                                    && tempSinkHelper.m_AlarmConfirmedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores only a weak reference; no lookup happens here, so building a provider costs
        /// nothing until a handler is added.
        /// </summary>
        public _ITcEventLoggerEvents_EventProvider(object container)
        {
            // The cast throws here if the object is not a connection-point container, before any
            // weak reference is stored.
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container)), false);
        }

        /// <summary>
        /// Runs the finalization cleanup directly and then tells the GC not to finalize, so the GC
        /// does not repeat that cleanup.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Counterpart of the logger sink for a single alarm's three events. Each instance forwards
    /// only the callback whose delegate the provider set.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ITcAlarmEvents_SinkHelper : _ITcAlarmEvents
    {
        /// <summary>
        /// These callbacks carry no arguments, so a handler cannot tell from the call alone which
        /// alarm fired.
        /// </summary>
        public _ITcAlarmEvents_RaisedEventHandler m_RaisedDelegate;

        public _ITcAlarmEvents_ClearedEventHandler m_ClearedDelegate;

        public _ITcAlarmEvents_ConfirmedEventHandler m_ConfirmedDelegate;

        /// <summary>
        /// Cookie from Advise, passed back to Unadvise when this handler is removed.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The null check makes a callback on a sink set up for another event do nothing.
        /// </summary>
        public void Raised()
        {
            if ((m_RaisedDelegate != null))
            {
                m_RaisedDelegate();
            }
        }

        public void Cleared()
        {
            if ((m_ClearedDelegate != null))
            {
                m_ClearedDelegate();
            }
        }

        public void Confirmed()
        {
            if ((m_ConfirmedDelegate != null))
            {
                m_ConfirmedDelegate();
            }
        }

        /// <summary>
        /// Starts with cookie zero and no delegates. The provider sets one delegate after Advise
        /// succeeds.
        /// </summary>
        internal _ITcAlarmEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_RaisedDelegate = null;
            this.m_ClearedDelegate = null;
            this.m_ConfirmedDelegate = null;
        }
    }

    internal sealed partial class _ITcAlarmEvents_EventProvider : _ITcAlarmEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Weak, so alarm subscriptions do not keep the alarm's COM object alive. It must still be
        /// reachable when the first handler is added.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same lookup as the logger provider, but it asks for the alarm event interface.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // These bytes are the interface id of the alarm event connection point and must match
            // it exactly.
            System.Guid tmpGUID = new System.Guid(new byte[] {
                        56,
                        148,
                        240,
                        106,
                        16,
                        71,
                        105,
                        65,
                        133,
                        181,
                        64,
                        104,
                        11,
                        243,
                        34,
                        4});
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpGUID, out tempConnectionPoint);
            this.m_ConnectionPoint = tempConnectionPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Lazy Init on the first add, then one advised sink per handler, added to the list only if
        /// Advise succeeds.
        /// </summary>
        public void add_Raised(_ITcAlarmEvents_RaisedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcAlarmEvents_SinkHelper tempSinkHelper = new _ITcAlarmEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_RaisedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first sink whose raised delegate equals the handler. When it was the only
        /// sink, the connection point is released and the list dropped.
        /// </summary>
        public void remove_Raised(_ITcAlarmEvents_RaisedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcAlarmEvents_SinkHelper tempSinkHelper = ((_ITcAlarmEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_RaisedDelegate != null) 
                                    && tempSinkHelper.m_RaisedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            // The count is from before removal: 1 means the list is now empty, so
                            // the connection point is released and cleared below.
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a sink that forwards only the cleared callback.
        /// </summary>
        public void add_Cleared(_ITcAlarmEvents_ClearedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcAlarmEvents_SinkHelper tempSinkHelper = new _ITcAlarmEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_ClearedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A call with no list, or with no matching delegate, leaves everything unchanged.
        /// </summary>
        public void remove_Cleared(_ITcAlarmEvents_ClearedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcAlarmEvents_SinkHelper tempSinkHelper = ((_ITcAlarmEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_ClearedDelegate != null) 
                                    && tempSinkHelper.m_ClearedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a sink that forwards only the confirmed callback; the lock is held across lookup,
        /// Advise and list update.
        /// </summary>
        public void add_Confirmed(_ITcAlarmEvents_ConfirmedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _ITcAlarmEvents_SinkHelper tempSinkHelper = new _ITcAlarmEvents_SinkHelper();
                int tempInt = 0;
                this.m_ConnectionPoint.Advise(tempSinkHelper, out tempInt);
                tempSinkHelper.m_dwCookie = tempInt;
                tempSinkHelper.m_ConfirmedDelegate = eventHandler;
                this.m_aEventSinkHelpers.Add(tempSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// After the last sink is removed, the next add repeats the connection-point lookup.
        /// </summary>
        public void remove_Confirmed(_ITcAlarmEvents_ConfirmedEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int intIndex = this.m_aEventSinkHelpers.Count;
                    int intCounter = 0;
                    for (
                    ; (intCounter < intIndex); 
                    intCounter = (intCounter + 1))
                    {
                        _ITcAlarmEvents_SinkHelper tempSinkHelper = ((_ITcAlarmEvents_SinkHelper)(this.m_aEventSinkHelpers[intCounter]));
                        if (((tempSinkHelper.m_ConfirmedDelegate != null) 
                                    && tempSinkHelper.m_ConfirmedDelegate.Equals(eventHandler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(intCounter);
                            this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if ((intIndex > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Casts eagerly, so a container of the wrong type fails when the provider is built.
        /// </summary>
        public _ITcAlarmEvents_EventProvider(object container)
        {
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container)), false);
        }

        /// <summary>
        /// Calls the finalization cleanup itself and suppresses the GC finalizer so it does not run
        /// again.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Explicit values are what callers exchange for each operator; changing a value changes its
    /// meaning for anyone holding the old number.
    /// </summary>
    public enum ComparisonOperatorEnum
    {
        CO_EqualTo = 0,
        CO_NotEqualTo = 1,
        CO_LessThan = 2,
        CO_GreaterThan = 3,
        CO_LessThanOrEqualTo = 4,
        CO_GreaterThanOrEqualTo = 5,
    }

    /// <summary>
    /// Numbered states from zero; the member named for waiting is spelled as written and code
    /// elsewhere refers to it by that name.
    /// </summary>
    public enum ConfirmationStateEnum
    {
        NotSupported = 0,
        NotRequired = 1,
        WaitForConformation = 2,
        Confirmed = 3,
        Reset = 4,
    }

    /// <summary>
    /// Two kinds: value 0 for messages and 1 for alarms.
    /// </summary>
    public enum EventTypeEnum
    {
        Message = 0,
        Alarm = 1,
    }

    /// <summary>
    /// An imported COM interface. Inside this namespace the name refers to this type and not to the
    /// framework interface with the same simple name.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("C11B4E87-7C2A-4C36-8218-33DBE7F0E23B")]
    public interface ISerializable
    {
        /// <summary>
        /// The returned BSTR is turned into a managed string by the marshaller; DispId 1 is the id
        /// used for late-bound calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Serialize();
    }

    /// <summary>
    /// Imported dual interface: early-bound calls use the member declaration order as vtable slots,
    /// and late-bound calls use the DispIds. Keep both the order and the ids unchanged.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("BA763680-A098-44BB-837F-E726FBC62B3D")]
    public interface ITcAlarm : TcEventLoggerAdsProxyLib.ITcEvent
    {
        /// <summary>
        /// Asks whether the given source-info type applies to this alarm before that information is
        /// read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        bool IsSourceInfoTypeSupported(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")]
                    TcSourceInfoTypeEnum infoType);

        /// <summary>
        /// Takes a language id as a plain int and returns the text as a BSTR converted to a string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetText(
                    [System.Runtime.InteropServices.InAttribute()]
                    int langId);

        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetEventClassName(
                    [System.Runtime.InteropServices.InAttribute()]
                    int langId);

        /// <summary>
        /// The struct goes in by reference and comes back with whatever the callee wrote into it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(90)]
        void GetArgumentInfo(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.OutAttribute()]
                    ref TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// Passes a pointer by reference together with an unsigned 32-bit size; the caller owns the
        /// memory that the pointer refers to.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(91)]
        void GetArgumentData(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.OutAttribute()]
                    ref System.IntPtr ppArgData, 
                    [System.Runtime.InteropServices.InAttribute()]
                    uint size);

        /// <summary>
        /// Takes no arguments and returns nothing, so a failing call shows up only as an exception
        /// from the interop layer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(204)]
        void Confirm();
    }
}
