/*
 * Lists the records stored in an IoT data file on a background thread and hands them to
 * RecordsReceived subscribers. GetRecords and Close share the _ctsRec and _threadRec fields. Both
 * cancel the current token source, give the old worker a short wait and abort it if it is still
 * running. GetRecords then starts a fresh worker, which opens the file, turns each stored record
 * into a browser Record with its start and end time, and raises the event once with the list and
 * an error flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Ads;
using TwinCAT;
using TwinCAT.Scope2.Communications.Properties;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Utilities;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.Communication.File;
using TimeRange = TwinCAT.TargetBrowser.Definition.TimeRange;

namespace TwinCAT.Measurement.Scope.API
{
    public class IotFileRecordProvider : RecordProvider
    {
        #region ScopeProject Implementation

        private string _iotFilePath;
        private RecordsContainer _selectedRecords;
        private CancellationTokenSource _ctsRec;
        private Thread _threadRec;

        public IotFileRecordProvider(string filePath, RecordsContainer selectedRecords)
        {
            _iotFilePath = filePath;
            _selectedRecords = selectedRecords;
        }

        public override void GetRecords()
        {
            // Tearing down the previous run first means this instance tracks only one worker; a
            // second GetRecords call replaces the first worker.
            if (_ctsRec != null)
            {
                _ctsRec.Cancel();
                _ctsRec.Dispose();
                _ctsRec = null;
            }

            if (_threadRec != null)
            {
                if (_threadRec.IsAlive)
                {
                    // The old worker gets 250 ms to finish on its own before it is aborted.
                    if (!_threadRec.Join(250))
                    {
                        _threadRec.Abort();
                    }
                }

                _threadRec = null;
            }

            _ctsRec = new CancellationTokenSource();
            var token = _ctsRec.Token;

            _threadRec = new Thread(() =>
            {
                // The token is taken before the thread starts, so a later GetRecords or Close
                // replacing or nulling _ctsRec does not affect this worker.
                getRecords(token);
            });
            _threadRec.Start();
        }

        private void getRecords(CancellationToken cancel)
        {
            var recs = new List<TwinCAT.TargetBrowser.Definition.Record>();

            var error = false;

            // A null or empty path reports an empty list with error set, without touching the file
            // system.
            if (!string.IsNullOrEmpty(_iotFilePath))
            {
                try
                {
                    using (TcIoTFile iotFile = new TcIoTFile(_iotFilePath, false, true, false, false, -1))
                    {
                        // A file with no data files yields an empty list with error false.
                        if (iotFile.DataFileCount > 0)
                        {
                            foreach (TwinCAT.IoT.Communication.Record r in iotFile.Records)
                            {
                                recs.Add(new TwinCAT.TargetBrowser.Definition.Record(r.ID, new TimeRange(r.StartDateTime, r.EndDateTime), r.Name));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Records read before the failure stay in recs, so the event can carry a
                    // partial list together with error true.
                    error = true;
                }
            }
            else
            {
                error = true;
            }

            // Raised on the worker thread, not on the thread that called GetRecords.
            OnRecordsReceived(recs, _selectedRecords, error);
        }

        #endregion

        /// <summary>
        /// Same teardown as at the start of GetRecords; afterwards both fields are null and
        /// GetRecords can start again.
        /// </summary>
        public override void Close()
        {
            if (_ctsRec != null)
            {
                _ctsRec.Cancel();
                _ctsRec.Dispose();
                _ctsRec = null;
            }

            if (_threadRec != null)
            {
                if (_threadRec.IsAlive)
                {
                    if (!_threadRec.Join(250))
                    {
                        _threadRec.Abort();
                    }
                }

                _threadRec = null;
            }

        }
    }
}
