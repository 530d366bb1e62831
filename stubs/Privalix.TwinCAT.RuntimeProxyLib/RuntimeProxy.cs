// Stand-in for the proxy of the user-mode TwinCAT runtime (Privalix.TwinCAT.RuntimeProxyLib): the states
// of the runtime and of its objects, log message types, and the proxy that switches the runtime between
// config, run and stop. The runtime itself (objects, tasks) is the adapter's (RuntimeAdapterLib).
using System;
using System.Runtime.InteropServices;

namespace Privalix.TwinCAT.RuntimeProxyLib
{
    public enum TC_ADS_STATE
    {
        TC_ADS_STATE_INVALID,
        TC_ADS_STATE_IDLE,
        TC_ADS_STATE_RESET,
        TC_ADS_STATE_INIT,
        TC_ADS_STATE_START,
        TC_ADS_STATE_RUN,
        TC_ADS_STATE_STOP,
        TC_ADS_STATE_SAVECFG,
        TC_ADS_STATE_LOADCFG,
        TC_ADS_STATE_POWERFAILURE,
        TC_ADS_STATE_POWERGOOD,
        TC_ADS_STATE_ERROR,
        TC_ADS_STATE_SHUTDOWN,
        TC_ADS_STATE_RESUME,
        TC_ADS_STATE_CONFIG,
        TC_ADS_STATE_RECONFIG,
        TC_ADS_STATE_STOPPING,
        TC_ADS_STATE_STARTING,
        TC_ADS_STATE_BOOTSTRAP,
        TC_ADS_STATE_DEVICE_ERROR,
        TC_ADS_STATE_SYSERROR,
        TC_ADS_STATE_MAXSTATES
    }

    /// <summary>States of a runtime object, in the order it passes them.</summary>
    public enum TC_TCOM_STATE
    {
        TC_TCOM_STATE_INIT = 1,
        TC_TCOM_STATE_PREOP = 2,
        TC_TCOM_STATE_SAFEOP = 3,
        TC_TCOM_STATE_OP = 4
    }

    public enum TC_LOGMSG_TYPE
    {
        TC_LOGMSG_TYPE_EVENT,
        TC_LOGMSG_TYPE_ERROR,
        TC_LOGMSG_TYPE_WARN,
        TC_LOGMSG_TYPE_INFO,
        TC_LOGMSG_TYPE_ROUTER,
        TC_LOGMSG_TYPE_DEBUG,
        TC_LOGMSG_TYPE_TRACE,
        TC_LOGMSG_TYPE_BREAKPOINT
    }

    public delegate void TcRuntimeStateChangedEventHandler(TC_ADS_STATE newState);

    /// <summary>What the proxy switches: the tasks of the runtime.</summary>
    public interface ITcRuntimeCore
    {
        void StartTasks();
        /// <summary>Asks the tasks to end; they end after their current cycle.</summary>
        void SignalStop();
        void JoinTasks();
    }

    /// <summary>An object instance in the runtime.</summary>
    public interface ITcComObjectProxy
    {
        uint ObjectId { get; }
        string Name { get; set; }
        Guid ClassId { get; }
    }

    public class TcComObjectProxy : ITcComObjectProxy
    {
        public TcComObjectProxy(uint objectId, string name, Guid classId) { ObjectId = objectId; Name = name; ClassId = classId; }
        public uint ObjectId { get; private set; }
        public string Name { get; set; }
        public Guid ClassId { get; private set; }
    }

    public class TcRuntimeProxy
    {
        private readonly ITcRuntimeCore core;
        private readonly object sync = new object();

        public TcRuntimeProxy(ITcRuntimeCore core)
        {
            this.core = core;
            State = TC_ADS_STATE.TC_ADS_STATE_CONFIG;
        }

        public event TcRuntimeStateChangedEventHandler StateChanged;

        public TC_ADS_STATE State { get; private set; }

        /// <summary>Starts the tasks: START, then RUN. From config or stop only.</summary>
        public void Start()
        {
            lock (sync)
            {
                if (State != TC_ADS_STATE.TC_ADS_STATE_CONFIG && State != TC_ADS_STATE.TC_ADS_STATE_STOP)
                    throw new COMException("The runtime can be started in config or stop state only.", unchecked((int)0x98110012));
                SetState(TC_ADS_STATE.TC_ADS_STATE_START);
                core.StartTasks();
                SetState(TC_ADS_STATE.TC_ADS_STATE_RUN);
            }
        }

        /// <summary>Stops the tasks: STOP is announced before they are waited for, so that whatever
        /// they wait on can let them go.</summary>
        public void Stop()
        {
            lock (sync)
            {
                core.SignalStop();
                SetState(TC_ADS_STATE.TC_ADS_STATE_STOP);
                core.JoinTasks();
            }
        }

        /// <summary>Back to config; a running runtime is stopped first.</summary>
        public void StartConfig()
        {
            lock (sync)
            {
                if (State == TC_ADS_STATE.TC_ADS_STATE_RUN || State == TC_ADS_STATE.TC_ADS_STATE_START)
                    Stop();
                SetState(TC_ADS_STATE.TC_ADS_STATE_CONFIG);
            }
        }

        /// <summary>Sets the state as the runtime reports it (a fault of the runtime sets ERROR).</summary>
        public void SetState(TC_ADS_STATE state)
        {
            if (State == state)
                return;
            State = state;
            StateChanged?.Invoke(state);
        }
    }
}
