using System;
using System.Linq;
using System.Threading;
using TwinCAT.Scope2.ScopeClient;

using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>Manages the main parallel export of scope data</summary>
    /// <remarks><para>The parallel exporter manages the export within the block constraints. It needs to queue the blocks towards the scope in the appopriate order.</para>
    ///     <para>The blocks are exported in parallel and their orders will come back in arbitrary order.</para>
    ///     <para>This exporter will make sure that all blocks are ordered without storing too much data in memory.</para></remarks>
    /// <threadsafety>No</threadsafety>
    internal abstract class ParallelScopeExporter : ScopeExporter
    {
        /// <summary>Holds the timeout parameter</summary>
        bool _TimeOut;

        /// <summary>Constructs the exporter</summary>
        public ParallelScopeExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient activeClient) : base(ExportKonfig, activeClient)
        {
        }

        /// <summary>Gets or sets the timeout parameter</summary>
        /// <threadsafety>No</threadsafety>
        /// <remarks>This flag tells the exporter that must read mor than the initally allocated blocks. This
        ///     is a recover function from failed exports</remarks>
        /// <value><strong>true</strong> if there are any exports missing in the data collection</value>
        /// <status>TESTED</status>
        internal bool TimeOut
        {
            get { return _TimeOut; }
            set
            {
                // check of value changed
                if (_TimeOut != value)
                {
                    _TimeOut = value;
                }
            }
        }

        /// <summary>Returns the available samples in the selected range</summary>
        /// <param name="timestamp">Timestamp to read from within the available range</param>
        /// <returns>Remaining number of samples</returns>
        /// <remarks>This calculates how many samples are available for the current export</remarks>
        protected virtual long GetRemainingSamples(long timestamp, uint sampleTime)
        {
            // Integer division drops a trailing partial sample, and the result is zero or negative
            // once timestamp reaches EndTime. For example, EndTime 1000, timestamp 955 and
            // sampleTime 10 give 4.
            return (EndTime - timestamp) / sampleTime;
        }

        /// <summary>Orders a single data block from the server</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="Events">Memory mapped events to wait for</param>
        /// <param name="block">Block index to order</param>
        /// <param name="sampleTime">Sample Time to use for ordering (cycle time)</param>
        /// <remarks><para>This ordering looks into the current selection and prepares the scopeclient that it is able to
        ///     accept the end time, the number of samples and the desired sample time.</para>
        ///     <para>After calculating and adjusting these values towards the scopeclient it triggers an order of
        ///     <see cref="DisplayGroup.GetDisplay"/>. The wait period is defined by the <see cref="exportTimeout"/> timeout..</para></remarks>
        /// <status>Tested</status>
        protected void OrderBlock(DisplayGroup displayGroup, System.Threading.WaitHandle[] Events, int block, uint sampleTime)
        {
            // check if display group exists
            if (displayGroup == null)
            {
                throw new System.InvalidOperationException(Resource.ParallelScopeExporter_OrderBlock_Display_group_not_initialized_);
            }

            // get the requested start time
            long start = StartTime + block * sampleTime * SamplesPerBlock;

            // check where over we are
            long available = GetRemainingSamples(start, sampleTime);
            // The block count is one more than the number of full blocks. When the range is an
            // exact multiple of a block, the last index starts at EndTime and returns here without
            // ordering. For example, with EndTime - StartTime 2000, sampleTime 10 and
            // SamplesPerBlock 100, block 2 has available 0.
            if (available < 1)
            {
                // we are at the end just return
                return;
            }

            // check if we are at the end of the buffer
            if (available < SamplesPerBlock)
            {
                // adjust the display width to match the end of the buffer
                displayGroup.SetDisplayWidth(available * sampleTime, (uint)available);
            }

            // set the new timestamp
            displayGroup.Goto(start, false);

            // reset the event and trigger the read
            ReadyEvent.Reset();
            // The event is reset before the request, so a signal left over from the previous block
            // cannot end the wait below early.
            displayGroup.GetDisplay();

            // wait until the event is available in the memory
            System.Threading.WaitHandle.WaitAny(Events, exportTimeout);
        }

        /// <summary>Orders the block independently without waiting for more then one additional task</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="ReadyEvent">Ready event to wait for</param>
        /// <param name="SampleTime">Sample time to export (cycle time)</param>
        /// <param name="progressFactor">Factor by which the progress schould be weighted</param>
        /// <returns><strong>true</strong> if all blocks are read</returns>
        /// <remarks>This method is used before the export tasks have been called to syncrhonize the buffer.</remarks>
        protected virtual bool OrderSamples(DisplayGroup displayGroup, System.Threading.AutoResetEvent ReadyEvent, uint SampleTime, float progressFactor = 1f)
        {
            // One extra block covers the remainder. For example, EndTime - StartTime 2500,
            // SampleTime 10 and SamplesPerBlock 100 give 1 + 2 = 3 blocks, and the last one holds
            // 50 samples. The full width is set once here. OrderBlock narrows it only for the
            // final partial block, so no later block needs it restored.
            long blocks = 1L + (EndTime - StartTime) / (SampleTime * SamplesPerBlock);

            // set the number of samples
            displayGroup.SetDisplayWidth(SamplesPerBlock * SampleTime, (uint)SamplesPerBlock);

            // calculate how many progress a block contributes
            float pf = ProgressPerChannel / blocks * progressFactor;

            for (int block = 0; block < blocks; block++)
            {
                // Cancel is checked only between blocks. A block already ordered is waited for, up
                // to exportTimeout, before cancelling takes effect.
                if (Cancel())
                {
                    return false;
                }
                // FailedEvent is listed first, so if both events are set, WaitAny returns the
                // failure index.
                OrderBlock(displayGroup, new System.Threading.WaitHandle[] { FailedEvent, ReadyEvent }, block, SampleTime);
                // The loop stops at the first failed block, and that block adds no progress.
                if (Error)
                {
                    return false;
                }
                // Progress is also added for an empty trailing block, so a complete run adds up to
                // ProgressPerChannel * progressFactor. For example, 100 over 4 blocks with factor
                // 0.5 adds 12.5 per block.
                AddProgress(pf);
            }
            return true;
        }

        /// <summary>Orders the block independently without waiting for more then one additional task</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="ReadyEvent">Ready event to wait for</param>
        /// <param name="SampleTime">Sample time to export (cycle time)</param>
        /// <param name="Await">Function to wait for</param>
        /// <param name="TimeOut">Timout to wait for until the lambda function shall check again</param>
        /// <param name="progressFactor">Factor by which the progress schould be weighted</param>
        /// <returns><strong>true</strong> if all blocks are read</returns>
        /// <remarks>This method is used before the export tasks have been called to syncrhonize the buffer.</remarks>
        protected bool OrderSamples(DisplayGroup displayGroup, System.Threading.AutoResetEvent ReadyEvent, uint SampleTime, System.Func<bool> Await, int TimeOut = 250, float progressFactor = 1f)
        {
            long blocks = 1L + (EndTime - StartTime) / (SampleTime * SamplesPerBlock);

            // set the number of samples
            displayGroup.SetDisplayWidth(SamplesPerBlock * SampleTime, (uint)SamplesPerBlock);

            // calculate how many progress a block contributes
            float pf = ProgressPerChannel / blocks * progressFactor;

            for (int block = 0; block < blocks; block++)
            {
                bool doFirst = true;
                // While Await returns true, the next order is held back, for example while earlier
                // blocks are still being processed. The first pass checks without sleeping, and
                // each further pass sleeps TimeOut ms. Cancel is checked on every pass, so
                // cancelling during the hold returns false without ordering.
                do
                {
                    if (Cancel())
                    {
                        return false;
                    }
                    else
                    {
                        if (doFirst)
                        {
                            doFirst = false;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(TimeOut);
                        }
                    }
                } while (Await());
                // Await has returned false at this point, so the block is ordered and waited for
                // before the next one is considered.
                OrderBlock(displayGroup, new System.Threading.WaitHandle[] { FailedEvent, ReadyEvent }, block, SampleTime);
                if (Error)
                {
                    return false;
                }
                AddProgress(pf);
            }
            return true;
        }

        /// <summary>Orders a single data block from the server</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="Events">Memory mapped events to wait for</param>
        /// <param name="BlockIdx">Block index to order</param>
        /// <param name="sampleTime">Sample Time to use for ordering (cycle time)</param>
        /// <param name="StartTimeOffset">Offset to add to the start time</param>
        /// <remarks> This ordering looks into the current selection and prepares the scopeclient that it is able to
        /// accept the end time, the number of samples and the desired sample time.
        /// After calculating and adjusting these values towards the scopeclient it triggers an order of GetDisplay. The
        /// wait period is defined by the exportTimeout.</remarks>
        /// <status>TESTED</status>
        protected void OrderArraySample(DisplayGroup displayGroup, System.Threading.WaitHandle[] Events, int BlockIdx, uint sampleTime, long StartTimeOffset = 0)
        {
            // check if display group exists
            if (displayGroup == null)
            {
                throw new System.InvalidOperationException(Resource.ParallelScopeExporter_OrderBlock_Display_group_not_initialized_);
            }

            // get the requested start time
            long start = StartTime + BlockIdx * sampleTime * ArraySamplesPerBlock;
            // This is computed directly rather than through GetRemainingSamples, so an override of
            // that method does not affect array blocks.
            long available = (EndTime - start) / sampleTime;

            // check where over we are
            if (available < 1)
            {
                // we are at the end just return
                return;
            }

            // check if we are at the end of the buffer
            if (available < ArraySamplesPerBlock)
            {
                // adjust the display width to match the end of the buffer
                displayGroup.SetDisplayWidth(available * sampleTime, (uint)available);
            }

            // set the new timestamp
            displayGroup.Goto(start, false);

            // reset the event and trigger the read
            ReadyEvent.Reset();
            displayGroup.GetDisplay();

            // wait until the event is available in the memory
            WaitHandle.WaitAny(Events, exportTimeout);
        }

        /// <summary>Orders an array of samples independently without waiting for more then one additional task</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="ReadyEvent">Ready event to wait for</param>
        /// <param name="SampleTime">Sample time to export (cycle time)</param>
        /// <param name="progressfactor">Factor by which the progress schould be weighted</param>
        /// <returns><strong>true</strong> if all blocks are read</returns>
        /// <remarks>This method is used before the export tasks have been called to syncrhonize the buffer.</remarks>
        /// <status>TESTED</status>
        protected bool OrderArraySamples(DisplayGroup displayGroup, System.Threading.AutoResetEvent ReadyEvent, uint SampleTime, float progressfactor = 1f)
        {
            // This is the same count as in OrderSamples, but in units of ArraySamplesPerBlock. The
            // extra block covers the remainder and may be empty.
            long blocks = 1L + (EndTime - StartTime) / (SampleTime * ArraySamplesPerBlock);

            // set the number of samples
            displayGroup.SetDisplayWidth(ArraySamplesPerBlock * SampleTime, (uint)ArraySamplesPerBlock);

            // calculate how many progress a block contributes
            float pf = ProgressPerChannel / blocks * progressfactor;

            for (int block = 0; block < blocks; block++)
            {
                if (Cancel())
                {
                    return false;
                }
                OrderArraySample(displayGroup, new System.Threading.WaitHandle[] { FailedEvent, ReadyEvent }, block, SampleTime);
                if (Error)
                {
                    return false;
                }
                AddProgress(pf);
            }
            return true;
        }

        /// <summary>Orders all blocks independently without waiting for more then one additional task</summary>
        /// <param name="displayGroup">Display group to use</param>
        /// <param name="ReadyEvent">Ready event to wait for</param>
        /// <param name="SampleTime">Sample time to export (cycle time)</param>
        /// <param name="Await">Function to wait for</param>
        /// <param name="TimeOut">Timout to wait for until the lambda function shall check again</param>
        /// <param name="progressfactor">Factor by which the progress schould be weighted</param>
        /// <returns><strong>true</strong> if all blocks are read</returns>
        /// <remarks>This method is used before the export tasks have been called to syncrhonize the buffer.</remarks>
        /// <status>TESTED</status>
        protected bool OrderArraySamples(DisplayGroup displayGroup, System.Threading.AutoResetEvent ReadyEvent, uint SampleTime, System.Func<bool> Await, int TimeOut, float progressfactor = 1f)
        {
            long blocks = 1L + (EndTime - StartTime) / (SampleTime * ArraySamplesPerBlock);

            // set the number of samples
            displayGroup.SetDisplayWidth(ArraySamplesPerBlock * SampleTime, (uint)ArraySamplesPerBlock);

            // calculate how many progress a block contributes
            float pf = ProgressPerChannel / blocks * progressfactor;

            for (int block = 0; block < blocks; block++)
            {
                bool doFirst = true;
                // This holds back the next order the same way as OrderSamples does. Await is
                // polled every TimeOut ms after the first pass, and Cancel is checked each time.
                do
                {
                    if (Cancel())
                    {
                        return false;
                    }
                    else
                    {
                        if (doFirst)
                        {
                            doFirst = false;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(TimeOut);
                        }
                    }
                } while (Await());
                // Await has returned false at this point, so this array block is ordered and
                // waited for before the next one.
                OrderArraySample(displayGroup, new System.Threading.WaitHandle[] { FailedEvent, ReadyEvent }, block, SampleTime);
                if (Error)
                {
                    return false;
                }
                AddProgress(pf);
            }
            return true;
        }
    }
}
