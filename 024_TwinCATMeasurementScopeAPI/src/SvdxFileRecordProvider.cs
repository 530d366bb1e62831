/*
 * Builds a record list from a reference .svdx file and every other .svdx in its folder that shares
 * the reference project's data pool, working on a background thread. GetRecords first calls Close
 * to cancel and wait for any earlier run, then starts DoRunWork with a fresh token. DoRunWork sets
 * the alive flag that Close polls, and it reports its result through RecordsReceived on the worker
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Measurement.Scope.API
{
    public class SvdxFileRecordProvider : RecordProvider
    {
        CancellationTokenSource cancellationTokenSource;
        RecordsContainer selectedRecords;
        string RefFile;
        /// <summary>
        /// True while DoRunWork is running; Close waits on it.
        /// </summary>
        bool alive;

        #region ScopeProject Implementation

        public SvdxFileRecordProvider(string RefFile, RecordsContainer selectedRecords)
        {
            this.RefFile = RefFile;
            this.selectedRecords = selectedRecords;
        }

        private void DoRunWork(object Token)
        {
            alive = true;

            try
            {
                var token = (CancellationToken)Token;

                if (!File.Exists(RefFile))
                {
                    // A missing reference file is not an error: the records already held in
                    // selectedRecords are sent back unchanged with error false.
                    OnRecordsReceived(selectedRecords.Select(x => x.Record).ToList(), selectedRecords, false);
                    return;
                }

                // IDs follow load order: the reference project gets 1 and each matching sibling
                // the next number, so two matches give IDs 1, 2 and 3.
                int ID = 1;
                var recs = new List<Record>();

                using (var refProject = new ScopeProject())
                {
                    refProject.AutoConnectCharts = false;
                    refProject.HandleExceptions = false;
                    refProject.SetFromFile(RefFile);
                    recs.Add(refProject.CreateRecord(ID++));

                    foreach (var item in GetProjects(RefFile))
                    {
                        // Cancellation is checked for each sibling after GetProjects has already
                        // loaded it, so a cancel stops the scan but not a load already in
                        // progress.
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        if (item.DataPool.Equals(refProject.DataPool))
                        {
                            recs.Add(item.CreateRecord(ID++));
                        }
                    }
                }

                OnRecordsReceived(recs, selectedRecords, false);
                return;
            }
            catch (Exception)
            {
                // Any failure, in the reference file or in a sibling, discards the records
                // gathered so far and reports an empty list with error true.
                OnRecordsReceived(new List<Record>(), selectedRecords, true);
                return;
            }
            finally
            {
                alive = false;
            }
        }
        /// <summary>
        /// Lazily yields one loaded project for each other .svdx file, and disposes each one when
        /// the caller asks for the next, so it must be used before moving on. The name and
        /// extension tests are exact string comparisons.
        /// </summary>
        IEnumerable<ScopeProject> GetProjects(string RefFile)
        {
            DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(RefFile));
            foreach (var finfo in directory.GetFiles())
            {
                if (finfo.FullName == RefFile)
                {
                    continue;
                }
                if (finfo.Extension != ".svdx")
                {
                    continue;
                }
                using (var Project = new ScopeProject())
                {
                    Project.AutoConnectCharts = false;
                    Project.SetFromFile(finfo.FullName);
                    yield return Project;
                }
            }
        }
        #endregion ScopeProject Implementation
        public override void Close()
        {
            if (null != cancellationTokenSource)
            {
                cancellationTokenSource.Cancel();
                if (alive)
                {
                    // Polls every 500 ms and gives up after 30 polls, about 15 s. It throws if the
                    // worker is still running, and in that case the token source is not disposed
                    // or cleared.
                    int millisecondsTimeout = 500;
                    int waitTime = 0;
                    // wait 15 Seconds
                    while (alive)
                    {
                        Thread.Sleep(millisecondsTimeout);
                        waitTime++;
                        if (waitTime == 30)
                        {
                            break;
                        }
                    }
                    if (alive)
                    {
                        throw new Exception(Resource.SvdxFileRecordProvider_Close_GetRecords_could_not_be_canceled_);
                    }
                }
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }

        public override void GetRecords()
        {
            // Close runs first, so an earlier worker is cancelled and waited for; if it cannot be
            // stopped, the exception propagates from here before a new worker starts.
            Close();
            cancellationTokenSource = new CancellationTokenSource();
            var thread = new Thread(DoRunWork);
            thread.Start(cancellationTokenSource.Token);
        }

    }
}
