/*
 * Base class for record providers. Subclasses implement GetRecords and Close and report results
 * through OnRecordsReceived, which packs the list, the selected records passed in and an error
 * flag into RecordsEventArgs.
 */
using System;
using System.Collections.Generic;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Measurement.Scope.API
{
    public abstract class RecordProvider
    {
        public abstract void GetRecords();

        public abstract void Close();

        public event EventHandler<RecordsEventArgs> RecordsReceived;

        protected void OnRecordsReceived(List<Record> recs, RecordsContainer selectedRecords, bool error)
        {
            // With no subscriber the results are dropped; nothing is queued for later handlers.
            if (null != RecordsReceived)
            {
                RecordsReceived(this, new RecordsEventArgs(recs, selectedRecords, error));
            }
        }

    }

    public partial class RecordsEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only this assembly creates these arguments; the list reference is stored as
        /// given.
        /// </summary>
        internal RecordsEventArgs(List<Record> recs, RecordsContainer selectedRecords, bool error)
        {
            this.Records = recs;
            this.SelectedRecords = selectedRecords;
            this.Error = error;
        }

        public List<Record> Records { get; }
        public RecordsContainer SelectedRecords { get; }
        public bool Error { get; }
    }
}
