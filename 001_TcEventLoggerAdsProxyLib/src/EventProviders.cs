using System.Linq;

namespace TcEventLoggerAdsProxyLib
{
    internal sealed partial class _ITcEventLoggerEvents_EventProvider
    {
        event _ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler _ITcEventLoggerEvents_Event.ActiveAlarmListChanged { add { this.add_ActiveAlarmListChanged(value); } remove { this.remove_ActiveAlarmListChanged(value); } }

        event _ITcEventLoggerEvents_MessageSentEventHandler _ITcEventLoggerEvents_Event.MessageSent { add { this.add_MessageSent(value); } remove { this.remove_MessageSent(value); } }

        event _ITcEventLoggerEvents_AlarmRaisedEventHandler _ITcEventLoggerEvents_Event.AlarmRaised { add { this.add_AlarmRaised(value); } remove { this.remove_AlarmRaised(value); } }

        event _ITcEventLoggerEvents_AlarmClearedEventHandler _ITcEventLoggerEvents_Event.AlarmCleared { add { this.add_AlarmCleared(value); } remove { this.remove_AlarmCleared(value); } }

        event _ITcEventLoggerEvents_AlarmConfirmedEventHandler _ITcEventLoggerEvents_Event.AlarmConfirmed { add { this.add_AlarmConfirmed(value); } remove { this.remove_AlarmConfirmed(value); } }

        /// <summary>
        /// Cleanup behind Dispose: unadvises every sink still advised and lets the connection point
        /// go, so the next add starts again from Init.
        /// </summary>
        private new void Finalize()
        {
            // Serializes the cleanup with any other code that locks this provider.
            lock (this)
            {
                if ((this.m_ConnectionPoint != null))
                {
                    // Each sink helper holds the cookie its Advise returned; Unadvise needs
                    // exactly that cookie.
                    EventProviders.Release(this.m_ConnectionPoint, this.m_aEventSinkHelpers.Cast<_ITcEventLoggerEvents_SinkHelper>().Select(h => h.m_dwCookie));
                }
                // Cleared outside the check, so a provider that was never advised ends in the same
                // state as one that was.
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _ITcAlarmEvents_EventProvider
    {
        /// <summary>
        /// Cleanup behind Dispose, as for the logger events.
        /// </summary>
        private new void Finalize()
        {
            lock (this)
            {
                if ((this.m_ConnectionPoint != null))
                {
                    EventProviders.Release(this.m_ConnectionPoint, this.m_aEventSinkHelpers.Cast<_ITcAlarmEvents_SinkHelper>().Select(h => h.m_dwCookie));
                }
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }

    internal static class EventProviders
    {
        /// <summary>
        /// Unadvises the sinks by their cookies and releases the connection point where it is a COM
        /// object.
        /// </summary>
        internal static void Release(System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint, System.Collections.Generic.IEnumerable<int> cookies)
        {
            // Every cookie is unadvised before the release below, because a released runtime
            // callable wrapper can no longer be called.
            foreach (int cookie in cookies)
            {
                connectionPoint.Unadvise(cookie);
            }
            // ReleaseComObject throws on a managed object, so a managed connection point is left
            // as it is.
            if (System.Runtime.InteropServices.Marshal.IsComObject(connectionPoint))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(connectionPoint);
            }
        }
    }
}
