/*
 * Receives historical-stream descriptors over MQTT and turns the record timestamps of the stream
 * matching a given layout and alias into browser Records. The constructor builds the MQTT
 * communication and a client instance whose stream filter is MatchHistoricalStream. Each matching
 * descriptor replaces the cached _records under SyncRoot and raises RecordsReceived. GetRecords
 * queries nothing and only replays the cached list once one has arrived. Close disposes the client
 * and then the communication.
 */
using System;
using System.Collections.Generic;
using TwinCAT.IoT;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.MQTT;
using TwinCAT.IoT.Communication.PayLoad;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Measurement.Scope.API
{
    public partial class MqttHistoricalRecordProvider : RecordProvider
    {
        #region ScopeProject Implementation

        private string _streamAlias;
        private Guid _layout;
        private RecordsContainer _selectedRecords;

        private TcIoTCommunication_MQTT _comm;
        private TcIoTAlySPInstanceClient _iotSpInstance;

        public MqttHistoricalRecordProvider(ConnectionSettings connectionSettings, string topic, string streamAlias, Guid layout, RecordsContainer selectedRecords)
        {
            _selectedRecords = selectedRecords;
            _streamAlias = streamAlias;
            _layout = layout;
            // If the topic cannot be parsed into a provider GUID and main topic, no communication
            // is created and no descriptor ever arrives, so _records stays unset and GetRecords
            // raises nothing.
            if (TcIoTAlySPProvider.TryParseProviderGuidAndMainTopic(topic, out Guid providerGuid, out string MainTopic))
            {
                _comm = new TcIoTCommunication_MQTT(connectionSettings);
                _iotSpInstance = new TcIoTAlySPInstanceClient()
                {
                    MainTopic = MainTopic,
                    ProviderGuid = providerGuid,
                    StreamFilter = MatchHistoricalStream
                };
                _iotSpInstance.Init(_comm);
            }
        }

        public static MqttHistoricalRecordProvider CreateInstance(Model.MqttAcquisition acquisition, string topic, string streamAlias, Guid layout, RecordsContainer selectedRecords)
        {
            return new MqttHistoricalRecordProvider(acquisition.ConnectionSettings, topic, streamAlias, layout, selectedRecords);
        }

        /// <summary>
        /// Returns false in every case, including a match; a match is used only to refresh the
        /// record list from Desc.Records.
        /// </summary>
        private bool MatchHistoricalStream(TcIoTAlySPHistoricalStream_Desc Desc)
        {
            if (null == Desc)
            {
                return false;
            }

            if (Desc.Layout != _layout)
            {
                return false;
            }

            if (Desc.StreamAlias != _streamAlias)
            {
                return false;
            }

            UpdateRecords(Desc.Records);

            return false;
        }

        private void UpdateRecords(List<RecordTimestamps> records)
        {
            // Only the assignment is locked; the event is raised after the lock is released, on
            // whichever thread called the filter.
            lock (SyncRoot)
            {
                _records = ConvertRecords(records);
            }
            OnRecordsReceived(_records, _selectedRecords, false);
        }

        /// <summary>
        /// Timestamps are Windows file times read as local time. Entries with a start or end of
        /// zero or less, or with an end before the start, are dropped, and a null list gives an
        /// empty one.
        /// </summary>
        private static List<TwinCAT.TargetBrowser.Definition.Record> ConvertRecords(List<RecordTimestamps> records)
        {
            var recs = new List<TwinCAT.TargetBrowser.Definition.Record>();

            if (null == records)
            {
                return recs;
            }

            foreach (var item in records)
            {
                if (item.StartTimestamp <= 0)
                {
                    continue;
                }
                if (item.EndTimestamp <= 0)
                {
                    continue;
                }
                if (item.EndTimestamp < item.StartTimestamp)
                {
                    continue;
                }
                // For us the Stamps represent Local Time
                var sMin = DateTime.FromFileTime(item.StartTimestamp);
                var sMax = sMin;
                if (item.EndTimestamp >= item.StartTimestamp)
                {
                    sMax = DateTime.FromFileTime(item.EndTimestamp);
                }
                // For example, start 133000000000000000 and end 133000000010000000 give a range of
                // exactly one second, since a file-time tick is 100 ns.
                var rTime = new TimeRange(sMin, sMax);
                recs.Add(new TwinCAT.TargetBrowser.Definition.Record(item.RecordID, rTime, item.RecordAlias));
            }
            return recs;
        }

        #endregion

        #region SyncRoot
        private object SyncRoot = new object();
        #endregion SyncRoot

        public override void GetRecords()
        {
            lock (SyncRoot)
            {
                // Before the first matching descriptor nothing is raised; after that, each call
                // resends the latest list with error false, and SyncRoot stays held while handlers
                // run.
                if (null != _records)
                {
                    OnRecordsReceived(_records, _selectedRecords, false);
                }
            }


        }

        public override void Close()
        {
            // The null checks cover the case where the topic failed to parse and neither object
            // was created.
            _iotSpInstance?.Dispose();
            _comm?.Dispose();
        }
    }
}
