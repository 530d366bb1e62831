/*
 * Times named commands across repeated calls. Start and Stop, keyed by a string, drive one
 * Stopwatch per key held in a static dictionary, and each start–stop pair becomes one numbered
 * record with its start time and duration. Start opens a record only while that key's stopwatch is
 * idle, and Stop closes the record for the current call number and then advances it, so calls must
 * alternate Start then Stop for each key. WriteReportFile writes every key as a summary row
 * followed by one row per record to a semicolon-separated file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Monitors command duration.
    /// </summary>
    public class DMStopWatch
    {
        /// <summary>
        /// Monitor command duration
        /// </summary>
        /// <param name="key">command to monitor</param>
        public static void Start(string key)
        {
            // Any exception here is caught and discarded, so timing never interrupts the caller; a
            // null key simply returns.
            try
            {
                if (key == null) return;

                DMStopWatchContainer container;
                if (dicNameDMStopwatchContainer.TryGetValue(key, out container))
                {
                    // A Start while the key's stopwatch is already running is ignored, so repeated
                    // Starts do not open extra records.
                    if (!container.Stopwatch!.IsRunning)
                    {
                        var callObject = container.Repeats.FirstOrDefault(r => r.Index == container.CurrentCallId);
                        if (callObject == null)
                        {
                            // Example: after Start("A") then Stop("A"), CurrentCallId is 1 and no
                            // record has index 1, so a second Start creates record 1, and Restart
                            // zeroes the elapsed time so this call's duration counts from here.
                            callObject = new CalledRepeat()
                            {
                                Index = container.CurrentCallId,
                                StartDateTime = DateTime.Now
                            };

                            container.Stopwatch.Restart();

                            container.Repeats.Add(callObject);
                        }
                    }
                }
                else
                {
                    // On the first Start for a key the container begins at call number 0, so the
                    // first record gets index 0.
                    container = new DMStopWatchContainer();

                    var callObject = new CalledRepeat()
                    {
                        Index = container.CurrentCallId,
                        StartDateTime = DateTime.Now,
                    };
                    container.Repeats.Add(callObject);

                    container.Stopwatch!.Start();

                    dicNameDMStopwatchContainer.Add(key, container);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Monitor command duration
        /// </summary>
        /// <param name="key">command to monitor</param>
        public static void Stop(string key)
        {
            try
            {
                if (key == null) return;

                DMStopWatchContainer? container;
                // A Stop for an unknown key or an idle stopwatch does nothing, so a Stop without a
                // matching Start leaves the records unchanged.
                if (dicNameDMStopwatchContainer.TryGetValue(key, out container) && container.Stopwatch!.IsRunning)
                {
                    container.Stopwatch.Stop();
                    var callObject = container.Repeats.FirstOrDefault(r => r.Index == container.CurrentCallId);
                    if (callObject != null)
                    {
                        callObject.Duration = container.Stopwatch.Elapsed;
                        // Advancing the call number lets the next Start add a fresh record instead
                        // of finding this finished one.
                        container.CurrentCallId++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the monitored command durations to a report file.
        /// </summary>
        /// <param name="csvFileName">report file name</param>
        public static void WriteReportFile(string csvFileName)
        {
            try
            {
                // When nothing has been timed, no file is created or overwritten.
                if (dicNameDMStopwatchContainer.Count > 0)
                {
                    string delimiter = ";";
                    using (TextWriter writer = new StreamWriter(csvFileName, false, Encoding.Unicode))
                    {
                        writer.WriteLine(DateTime.Now.ToString());
                        writer.WriteLine("What" + delimiter + "Since" + delimiter + "Until" + delimiter + "Duration" + delimiter + "CalledCount" + delimiter);
                        foreach (KeyValuePair<string, DMStopWatchContainer> kvp in dicNameDMStopwatchContainer)
                        {
                            // Each key gets a summary row: its name, three empty columns, and the
                            // number of recorded calls.
                            writer.WriteLine(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}",
                                                           kvp.Key, delimiter, string.Empty, delimiter,
                                                           string.Empty, delimiter, string.Empty, delimiter,
                                                           kvp.Value.Repeats.Count, delimiter));
                            foreach (var item in kvp.Value.Repeats)
                            {
                                string what = $"-{kvp.Key}[{item.Index}]";
                                string from = item.StartDateTime.ToString() ?? "";
                                // The stop time is derived as start plus duration; a record that
                                // is still running has zero duration, so its Until equals its
                                // Since.
                                string until = item.StopDateTime.ToString() ?? "";
                                string elapsed = item.Duration.ToString() ?? "";
                                writer.WriteLine(what + delimiter + from + delimiter + until + delimiter + elapsed + delimiter + string.Empty + delimiter);
                            }
                        }
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared by all callers for the life of the process; entries are added per key and never
        /// removed.
        /// </summary>
        static Dictionary<string, DMStopWatchContainer> dicNameDMStopwatchContainer = new Dictionary<string, DMStopWatchContainer>();

        #region inner classes

        class CalledRepeat
        {
            internal int Index;
            internal DateTime StartDateTime;
            internal TimeSpan Duration;
            internal DateTime StopDateTime { get { return StartDateTime.Add(Duration); } }
        }

        class DMStopWatchContainer
        {
            internal Stopwatch? Stopwatch;
            internal List<CalledRepeat> Repeats;
            internal int CurrentCallId;

            public DMStopWatchContainer()
            {
                Stopwatch = new Stopwatch();
                Repeats = new List<CalledRepeat>();
                CurrentCallId = 0;
            }
        }

        #endregion inner classes
    }

}
