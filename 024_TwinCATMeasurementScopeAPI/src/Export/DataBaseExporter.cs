/*
 * Exports scope channel data into database tables, one export table per configured table
 * definition. ExportInternal gets each table, its display groups and its sample time from the
 * subclass's CreateTable, then exports the tables one after another and finally disposes them and
 * removes their groups. ExportTable stores the table in currentTable, which DisplayEvent uses to
 * route incoming frames, so it must be set before sampling starts. The groups' samples are then
 * ordered in parallel, with Await slowing them while the table's write buffer is full, and
 * WaitForTable polls until the buffer drains or the block timeout runs out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Threading.Tasks;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    ///  Export multiple signals to a database
    /// </summary>
    internal abstract class DataBaseExporter : ParallelScopeExporter
    {
        /// <summary>
        /// Table definitions for export
        /// </summary>
        protected List<DataBaseTableDefinition> Tables;

        /// <summary>
        /// Subclasses build the export table for one definition and return it with its display
        /// groups (each with its reset event and bound channel count) and the common sample time;
        /// CreateLists supplies these parts.
        /// </summary>
        protected abstract Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint> CreateTable(DataBaseTableDefinition table);

        /// <summary>
        /// Used only in the timeout and failure messages built by Export.
        /// </summary>
        protected string DataBaseName = "TwinCAT DataBase Server";

        public DataBaseExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient activeClient)
            : base(ExportKonfig, activeClient)
        {
        }

        /// <summary>
        /// Called when the property FilePath has been changed
        /// </summary>
        protected internal override void OnFilePathChanged()
        {            
        }

        /// <summary>
        /// Initialize data parameters
        /// </summary>
        /// <param name="ExportKonfig">Export Configuration Object</param>
        protected override void InitParams(ExportConfiguration ExportKonfig)
        {
            // The base parameters are set first; the format properties must then be
            // DataBaseProperties, or an ArgumentException is thrown.
            base.InitParams(ExportKonfig);
            var DBProperties = ExportKonfig.Format_Properties as DataBaseProperties;
            if (DBProperties != null)
            {
                this.InitParams(DBProperties);
            }
            else
            {
                throw new ArgumentException(Resource.DataBaseExporter_InitParams_Invalid_FormatProperties_for_DB_Export);
            }
        }

        /// <summary>
        /// Perform the export to a SQL Server
        /// </summary>
        public override bool Export()
        {            
            // The exceptions thrown for a timeout or failure below are caught by this method's own
            // catch, so they end up in Errorhandler and the method returns false; only a canceled
            // export reaches the plain return false.
            try
            {
                InitExport();
                var res = StartExport();                
                if (res == true)
                {
                    return true;
                }
                else
                {
                    if (Canceled)
                    {
                        // A canceled export deletes its files and returns false without reporting
                        // an error.
                        DeleteFiles();                        
                    }
                    else if (base.TimeOut)
                    {
                        throw new TimeoutException(String.Format(Resource.DataBaseExporter_Export_A_Timeout_has_occured_during_the_Export_to___0__, DataBaseName));
                    }
                    else
                    {
                        throw new ApplicationException(String.Format(Resource.DataBaseExporter_Export_Export_to_DataBase___0___failed__Enable_tracing_for_more_informations_, DataBaseName));
                    }
                    return false;
                }

            }
            catch (Exception ex)
            {                
                DeleteFiles();                
                this.Errorhandler(ex);
                return false;
            }            
        }


        protected override void ValidatePath()
        {            
        }

        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                // Frames that only refresh the time carry no samples and are skipped, as are
                // senders that are not display groups.
                if (e.RefreshTimeOnly) return;
                var group = sender as DisplayGroup;
                if (group == null)
                    return;
                // currentTable is the table set by ExportTable, so frames go to whichever table is
                // being exported at the moment.
                currentTable.AddData(group, e);
            }
            catch (Exception ex)
            {
                // Exceptions are passed to Failed instead of propagating back to the code raising
                // the event.
                Failed(ex);
            }
        }

        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            List<Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint>> created = null;
            try
            {                
                // Tables are exported strictly in sequence; the first table that fails stops the
                // remaining ones.
                created= CreateTables();
                foreach(var item in created)
                {
                    if (!ExportTable(item.Item1, item.Item2, e, item.Item3)) return false;                    
                }
                return true;
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
                return false;
            }
            finally
            {
                //no need to remove not bound group, they will be removed automatically
                if(created != null)
                {
                    // Runs on success and on failure, so every created table is disposed and its
                    // groups removed.
                    foreach (var item in created)
                    {
                        item.Item1.Dispose();
                        foreach (var group in item.Item2.Select(x => x.Item1))
                        {
                            RemoveGroup(group);
                        }
                    }
                }
            }
        }

        protected virtual void InitParams(DataBaseProperties DBProperties)
        {
            // These definitions are what CreateTables iterates over, one export table per
            // definition.
            Tables = DBProperties.Tables;
        }



        protected virtual bool ExportTable(DataBaseExportTable table, List<Tuple<DisplayGroup, AutoResetEvent, int>> Parames, DoWorkEventArgs e, uint SampleTime)
        {
            currentTable = table;
            table.StartExport();

            // Only ever set to true, from any parallel iteration, so one failing group marks the
            // whole table as failed.
            bool breaked = false;
            // Plain and array groups of one table are ordered concurrently. A failing group sets
            // the result to false and stops further iterations; an exception is reported and
            // marks the table as broken as well.
            Parallel.ForEach(Parames, (param, state) =>
            {
                try
                {
                    if (!this.ExportGroup(param, SampleTime))
                    {
                        breaked = true;
                        e.Result = false;
                        state.Break();
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                    breaked = true;
                    e.Result = false;
                    state.Break();
                }
            });

            // A timeout is recorded in TimeOut, but the return value below depends only on whether
            // a group failed.
            if (!WaitForTable(table))
            {
                TimeOut = true;                
            }
                        

            if (breaked) return false;
            return true;
        }

        private bool WaitForTable(DataBaseExportTable table)
        {
            //Wait for SQlQueue to be empty
            int last = -1;                      
            // Polling interval in milliseconds; the loop limit is BlockTimeOut divided by it, e.g.
            // 10000 / 250 gives 40 polls, about 10 seconds. A BlockTimeOut below 250 gives a limit
            // of 0, so both loops are skipped and the method reports a timeout.
            const int loopCount = 250;
            int i=0;
            //first check for end of exporting
            for (i = 0; i < BlockTimeOut / loopCount; i++)
            {
                if (table.Completed) break;
                Thread.Sleep(loopCount);

                // Cancellation returns at once as success, without calling Stop on the table.
                if (Cancel())
                {                    
                    return true;
                }
                int Count;
                // If the buffer count cannot be read, the wait ends here; i is below the limit, so
                // no timeout is reported.
                if (!table.GetWriteBufferCount(out Count)) break;
                if (Count != last)
                {
                    // The counter restarts whenever the buffer count changes, so the timeout
                    // measures time without progress, not total time.
                    i = 0;
                }
                last = Count;
                if (last == 0) break;
            }
            // Stop is called once the buffer is empty, the table is completed, or the first phase
            // runs out.
            table.Stop();

            // The second phase only runs when the buffer was seen empty; it waits the same limit
            // for the table to report completion.
            if (last == 0)
            {
                //Second: wait for empty table queue 
                for (i = 0; i < BlockTimeOut / loopCount; i++)
                {
                    if (table.Completed) break;
                    Thread.Sleep(loopCount);
                }
            }
            // True when the last loop ended before reaching the limit, i.e. by a break, not by
            // running out of polls.
            return i < BlockTimeOut / loopCount;
        }

        protected bool ExportGroup(Tuple<DisplayGroup, AutoResetEvent, int> param, uint SampleTime)
        {
            // Array groups are ordered with OrderArraySamples and all others with OrderSamples.
            // Both get the group's reset event, the table's sample time, Await as a throttle
            // callback, 250 and the group's channel count.
            if (param.Item1.DisplayMode == scopeDisplayModes.ARRAY)
            {
                return this.OrderArraySamples(param.Item1, param.Item2, SampleTime, Await, 250, param.Item3);
            }
            else
            {
                return this.OrderSamples(param.Item1, param.Item2, SampleTime, Await, 250, param.Item3);
            }
        }

        DataBaseExportTable currentTable;
        int count;
        /// <summary>
        /// The first ten calls return false without checking; the eleventh reads the write buffer.
        /// Above 100 entries it returns true and leaves count at 10, so each later call checks
        /// again until the buffer drops to 100 or below and count is reset. If the count cannot be
        /// read, count is not reset and every call checks.
        /// </summary>
        private bool Await()
        {
            //dont check every time because ... performence
            if (count < 10)
            {
                count++;
                return false;
            }
            if (currentTable != null)
            {                
                if (currentTable.GetWriteBufferCount(out int cnt))
                {
                    if (cnt > 100)
                    {
                        return true;
                    }
                    else
                        count = 0;
                }       
                return false;                                
            }
            return false;
        }

        protected virtual List<Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint>> CreateTables()
        {            
            var ret = new List<Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint>>();
            // One entry per table definition, in the order of Tables.
            foreach (var table in Tables) ret.Add(CreateTable(table));
            return ret;
        }

        /// <summary>
        /// Preparation work for export
        /// </summary>
        /// <param name="table"></param>        
        /// <param name="Channels"></param>
        protected void CreateLists(DataBaseTableDefinition table, out List<Tuple<DisplayGroup, AutoResetEvent, int>> Tuples, out List<ClientChannel> Channels, out List<int> Indicees, out uint SampleTime, out List<Scope2DataType> DataTypes)
        {            
            // The output lists Channels, Indicees and DataTypes get one entry per column of the
            // table. Tuples gets one entry per display group that was created, with the plain
            // group first.
            DisplayGroup dp = null;
            System.Threading.AutoResetEvent ResetEvent = null;

            DisplayGroup arraySampleDisplay = null;            
            System.Threading.AutoResetEvent arraySampleResetEvent = null;

            int ChannelCount = 0;
            int ArrayDisplayCount = 0;
            Channels = new List<ClientChannel>();
            Indicees = new List<int>();
            SampleTime = 0;
            DataTypes = new List<Scope2DataType>();
            long ArraySize = 0;
            try
            {                                
                foreach (DataBaseColumnDefintion col in table.Columns)
                {
                    var Channel = FindChannel(col.ChannelName);
                    Acquisition acq = null;
                    if (Channel != null)
                    {
                        DataUsage du;
                        // If Direction parses as a DataUsage, the acquisition of the first
                        // interpreter with that usage is used, otherwise the channel's first
                        // contained acquisition; a parsed usage with no matching interpreter
                        // leaves acq null and the column is treated as unresolved.
                        acq = Enum.TryParse<DataUsage>(col.Direction, out du) ? (Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == du)?.Acquisition) : Channel.ContainedAcquisitions.FirstOrDefault();
                    }
                    if (acq != null)
                    {
                        //initialize SampleTime
                        if (SampleTime == 0) SampleTime = acq.SampleTime;
                        // Every resolved column of a table must share the sample time of the first
                        // resolved one; if no column resolves, SampleTime stays 0.
                        if (acq.SampleTime != SampleTime) //if not throw an exception
                        {
                            throw new InvalidOperationException(Resource.DataBaseExporter_CreateLists_Could_not_export_Channels_with_different_SampleTime_to_one_DataBaseTable);
                        }
                        var ch = FindClientChannel(acq);

                        DisplayGroup dpl;
                        // Array acquisitions not forced to oversampling share one ARRAY group; all
                        // others share one XT group. Each group and its reset event are created on
                        // first use.
                        if (acq.IsArray && !acq.ForceOversampling)
                        {
                            if (arraySampleDisplay == null)
                            {
                                //Set Arrayssample display                                
                                SetDisplayGroup(out arraySampleDisplay, scopeDisplayModes.ARRAY);
                                arraySampleResetEvent = new AutoResetEvent(false);
                            }
                            dpl = arraySampleDisplay;
                            // Counts and ArraySize grow only for channels not yet bound, so a
                            // channel used by two columns is counted once but still gets an entry
                            // in the lists for each column.
                            if (!dpl.IsBind(ch))
                            {
                                ArraySize += (long)acq.VariableSize;
                                ArrayDisplayCount++;
                            }

                        }
                        else
                        {
                            //normal display
                            if (dp == null)
                            {
                                SetDisplayGroup(out dp, scopeDisplayModes.XT);
                                ResetEvent = new AutoResetEvent(false);
                            }

                            dpl = dp;                            
                            if (!dpl.IsBind(ch))
                            {
                                ChannelCount++;
                            }
                        }
                        dpl.BindChannel(new[] { ch });
                        Channels.Add(ch);
                        Indicees.Add(col.Index);
                        DataTypes.Add(acq.DataType);
                    }
                    else
                    {
                        // Unresolved columns still get placeholder entries so that Channels,
                        // Indicees and DataTypes stay aligned with table.Columns by position; such
                        // a column takes the row's time (a FILETIME, UINT64 as the wizard types it).
                        Channels.Add(null);
                        Indicees.Add(0);
                        DataTypes.Add(Scope2DataType.UINT64);
                    }
                }
            }
            catch
            {                
                // On any failure the groups created so far are removed before the exception is
                // rethrown.
                if (dp != null) RemoveGroup(dp);                
                if (arraySampleDisplay != null) RemoveGroup(arraySampleDisplay);                
                throw;
            }

            Tuples = new List<Tuple<DisplayGroup, AutoResetEvent, int>>();
            if (dp != null) Tuples.Add(new Tuple<DisplayGroup, AutoResetEvent, int>(dp, ResetEvent, ChannelCount));
            if (arraySampleDisplay != null) {
                // Samples per block follow from the frame width and the summed array sizes, e.g. a
                // MaxFrameWidth of 1000 with arrays of 100 and 150 gives 1000 / 250 = 4.
                ArraySamplesPerBlock = (int)(MaxFrameWidth / ArraySize);
                Tuples.Add(new Tuple<DisplayGroup, AutoResetEvent, int>(arraySampleDisplay, arraySampleResetEvent, ArrayDisplayCount));
            }
        }

    }
}
