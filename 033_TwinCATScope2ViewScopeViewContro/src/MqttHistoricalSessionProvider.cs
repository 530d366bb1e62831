/*
 * Connects to an MQTT broker and keeps the list of recordings published for one topic over a
 * historical binary stream. The constructor wires the connection events and connects. When the
 * connection is established, a stream provider is created, and its receive events add or remove
 * stream clients. Descriptions from clients whose topic matches are turned into Record objects by
 * UpdateRecords, which stores them and signals the event that the Records getter waits on. Closing
 * the connection disposes the clients.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TwinCAT.IoT.Communication.Client;
using TwinCAT.IoT.Communication.Provider;
using TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc;
using TCM_def = TwinCAT.TargetBrowser.Definition;
using TwinCAT.IoT;
using TwinCAT.IoT.MQTT;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Offers a historical data stream based on binary encoding (=ALySP).
    /// </summary>
    public class MqttHistoricalSessionProvider
    {
        private int _lvl = 10; 
        private TcIoTCommunication_MQTT _comm;
        private TcIoTAlySPHistoricalStreamProvider _histPrvd;
        private List<TcIoTAlySPHistoricalBinaryStreamClient> _clients = new List<TcIoTAlySPHistoricalBinaryStreamClient>();
        private string _topic = "";

        public MqttHistoricalSessionProvider(ConnectionSettings connectionSettings, string topic, int lvl = 10)
        {
            // The handlers are attached before Connect, so an establishment raised during Connect
            // is not missed.
            _comm = new TcIoTCommunication_MQTT(connectionSettings);
            _lvl = lvl;
            _topic = topic;
            if (_comm != null)
            {
                _comm.ConnectionClosed += Communication_ConnectionClosed;
                _comm.ConnectionEstablished += Communication_ConnectionEstablished;
                _comm.Connect();
            }
        }

        void Communication_ConnectionEstablished(object sender, EventArgs e)
        {
            // The provider is built only on the first established connection; later reconnections
            // keep the same provider and its subscription.
            if (_histPrvd == null)
            {
                _histPrvd = new TcIoTAlySPHistoricalStreamProvider(_comm, _lvl, true);
                _histPrvd.HistoricalBinaryStream_Receive += new EventHandler<TwinCAT.IoT.Communication.TcIoTAlySPHistoricalBinStreamEventArgs>(_histPrvd_HistoricalBinaryStream_Receive);
            }
        }

        private void _histPrvd_HistoricalBinaryStream_Receive(object sender, TwinCAT.IoT.Communication.TcIoTAlySPHistoricalBinStreamEventArgs e)
        {
            // Notifications whose name starts with an underscore are ignored entirely.
            if (e.Notification.IndexOf('_') == 0) return;
            // An empty-data notification drops the client; any other notification registers it and
            // subscribes to its later description updates.
            if (e.EmptyData)
            {
                _clients.Remove(e.Client);
            }
            else
            {
                _clients.Add(e.Client);
                // Records are taken immediately only if the client already has a description and
                // serves the configured topic.
                if (e.Client.Description != null && e.Client.Topic.Equals(_topic))
                    UpdateRecords(e.Client.Description.Records);

                e.Client.Desc_Receive += new EventHandler<TwinCAT.IoT.Communication.TcIoTAlySPHistoricalStreamDescEventArgs>(Client_Desc_Receive);
            }
        }

        private void Client_Desc_Receive(object sender, TwinCAT.IoT.Communication.TcIoTAlySPHistoricalStreamDescEventArgs e)
        {
            TcIoTAlySPHistoricalBinaryStreamClient client = (TcIoTAlySPHistoricalBinaryStreamClient)sender;

            // A null description sends null into UpdateRecords, which clears the stored records.
            if (client.Topic.Equals(_topic))
                UpdateRecords(e.Description?.Records);
        }

        private void Communication_ConnectionClosed(object sender, EventArgs e)
        {
            Clear();
        }

        #region Clients
       
        /// <summary>
        /// Disposes from the front until the list is empty; the loop itself removes nothing, so it
        /// ends only as the list shrinks while clients are disposed.
        /// </summary>
        private void Clear()
        {
            while (_clients.Count > 0)
            {
                _clients[0].Dispose();
            }
        }

        #endregion

        protected TCM_def.Record _record;
        protected List<TCM_def.Record> _records;

        private object objRecLock = new object();

        /// <summary>
        /// A null input clears _records without signalling, so Records readers keep waiting.
        /// </summary>
        private void UpdateRecords(List<RecordTimestamps> records)
        {
            if (records == null)
            {
                _records = null;
                return;
            }
            List<TCM_def.Record> list = new List<TCM_def.Record>();
            foreach (RecordTimestamps item in records)
            {
                // Entries with a zero or negative timestamp, or that end before they start, are
                // skipped. For example, start 100 and end 50 is dropped.
                if (item.StartTimestamp > 0L && item.EndTimestamp > 0L && item.EndTimestamp >= item.StartTimestamp)
                {
                    // Timestamps are Windows file times, converted to local DateTime values.
                    DateTime t0 = DateTime.FromFileTime(item.StartTimestamp);
                    DateTime t1 = t0;
                    if (item.EndTimestamp >= item.StartTimestamp)
                    {
                        t1 = DateTime.FromFileTime(item.EndTimestamp);
                    }
                    TCM_def.TimeRange duration = new TCM_def.TimeRange(t0, t1);
                    list.Add(new TCM_def.Record(item.RecordID, duration, item.RecordAlias));                    
                }
            }
            _records = list;
            // Wakes one thread blocked in Records; if nobody is waiting, the signal stays set
            // until the next wait consumes it.
            waitEvtRec.Set();
        }

        AutoResetEvent waitEvtRec = new AutoResetEvent(false);
        public List<TcIoTAlySPHistoricalBinaryStreamClient> Clients
        {
            get { return this._clients; }
        }

        /// <summary>
        /// Gets the current Records.
        /// May block the thread.
        /// </summary>
        public List<TCM_def.Record> Records
        {
            get
            {
                // Blocks for at most 50 seconds while no records are stored; it still returns null
                // if that time runs out.
                if (_records == null) waitEvtRec.WaitOne(50000);
                {
                    return _records;
                }
            }
        }     

        #region Events

        protected internal virtual void OnRecordsChanged()
        {
            if (this.RecordsChanged != null)
                this.RecordsChanged((object)this, new TCM_def.ValueEventArgs<List<TCM_def.Record>>(this._records));
        }

        public event EventHandler<TCM_def.ValueEventArgs<TCM_def.Record>> RecordChanged;
        public event EventHandler<TwinCAT.TargetBrowser.Definition.ValueEventArgs<List<TwinCAT.TargetBrowser.Definition.Record>>> RecordsChanged;

        #endregion
    }
}
