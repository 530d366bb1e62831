/*
 * Writes the image samples of image acquisitions as JPEG files, one subfolder per image marker,
 * each file named by its sample timestamp. ExportInternal creates the folders and gathers the
 * distinct image acquisitions. Each acquisition runs in ExportSingleImageMarker, in parallel when
 * there are several, with its own MultiValuesArray display group and an AutoResetEvent registered
 * for its client channel. While OrderSamples requests the data, DisplayEvent writes the received
 * images and sets the signal of the matching channel. Entries of the shared signal map are added,
 * looked up and removed under a lock, and Export deletes the whole target folder when the run was
 * canceled.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    using Acquisition = TwinCAT.Measurement.Scope.API.Model.Acquisition;
    using ImageMarker = TwinCAT.Measurement.Scope.API.Model.ImageMarker;

    /// <summary>
    /// JPEG Export.
    /// </summary>
    internal class JPEGExporter : ParallelScopeExporter
    {
        /// <summary>
        /// Maps each bound image client channel to the signal its export is ordered with;
        /// DisplayEvent sets that signal when data for the channel arrives.
        /// </summary>
        private Dictionary<ClientChannel, AutoResetEvent> resetEventPair;

        /// <summary>
        /// Guards access to <see cref="resetEventPair"/> across worker and display event threads.
        /// </summary>
        private readonly object resetEventPairLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="JPEGExporter"/> class.
        /// </summary>
        /// <param name="ExportKonfig">
        /// The export configuration.
        /// </param>
        /// <param name="ActiveClient">
        /// The active client.
        /// </param>
        public JPEGExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            // Force SampleTimePerBlock to 1 due to JPGExport does not support
            // any block values greater than 0
            this.SamplesPerBlock = 1;
            // The fixed block size is also written back into the configuration so both hold the
            // same value.
            ExportKonfig.SamplesPerBlock = this.SamplesPerBlock;

            // The value is set again inside the try; any failure is reported and rethrown, and the
            // finally block removes the display group in every case.
            try
            {
                // Force SampleTimePerBlock to 1 due to JPGExport does not support
                // time values greater than 0
                this.SamplesPerBlock = 1;
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
                throw ex;
            }
            finally
            {
                this.RemoveGroup();
            }
        }

        protected override long GetRemainingSamples(long timestamp, uint sampleTime)
        {
            // Counts samples with both ends included, e.g. EndTime 10000, timestamp 6000 and
            // sample time 1000 give 4 + 1 = 5 samples, 6000 through 10000.
            return ((this.EndTime - timestamp) / sampleTime) + 1;
        }

        protected override bool OrderSamples(DisplayGroup displayGroup, AutoResetEvent ReadyEvent, uint SampleTime, float progressFactor = 1.0F)
        {
            // JPEG Export always works on full samples
            if (displayGroup.DisplayMode == scopeDisplayModes.MultiValuesArray)
            {
                // With one sample per block, a multi-value array group is set to position 0 before
                // the base ordering runs; other display modes pass through unchanged.
                if (this.SamplesPerBlock == 1)
                {
                    displayGroup.SinglePosition = 0;
                }
            }

            return base.OrderSamples(displayGroup, ReadyEvent, SampleTime, progressFactor);
        }

        /// <summary>
        /// Export data to database.
        /// </summary>
        /// <returns><c>True</c> on success, otherwise <c>false</c>.</returns>
        public override bool Export()
        {
            // The target folder is created when missing; a failure becomes an ApplicationException
            // naming the path.
            if (!Directory.Exists(this.FilePath))
            {
                try
                {
                    Directory.CreateDirectory(this.FilePath);
                }
                catch (Exception)
                {
                    throw new ApplicationException(string.Format(Properties.Resource.JPEGExporter_Export_Could_not_export_to_directory_Name, this.FilePath));
                }
            }

            var result = this.StartExport();

            // The nullable result counts as success only when it holds true.
            if (result != null && result.Value)
            {
                return true;
            }

            if (this.Canceled)
            {
                try
                {
                    // On cancel the folder is deleted recursively, including any files it held
                    // before the export, and a failed delete becomes an ApplicationException. A
                    // failure without cancel throws instead, so false is returned only after a
                    // successful cleanup.
                    Directory.Delete(this.FilePath, true);
                }
                catch (Exception)
                {
                    throw new ApplicationException(string.Format(Properties.Resource.JPEGExporter_Export_Could_not_clean_up_dir_Name, this.FilePath));
                }
            }
            else
            {
                throw new ApplicationException(Properties.Resource.JPEGExporter_Export_Error_during_export);
            }

            return false;
        }

        /// <summary>
        /// Event to trigger the processing of incoming sample times data.
        /// The event is only enabled during data export.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// Datavalues
        /// </param>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            // Calls without data are ignored entirely, so no signal is set for them.
            if (e != null && e.ChannelFrames != null)
            {
                foreach (var channelFrame in e.ChannelFrames)
                {
                    // Every image marker whose acquisition uses this frame's client channel gets
                    // each image, so two markers on one acquisition write the same images into
                    // their own folders.
                    foreach (var imageMarker in this.ImageMarkers.Where(x => x.ImageAcquisition != null && x.ImageAcquisition.ScopeClientChannel == channelFrame.Channel))
                    {
                        var values = (List<object>)channelFrame.Values;
                        for (int i = 0; i < values.Count; i++)
                        {
                            var blob = values[i] as ByteImage;
                            // The sample time is read as a Windows file time and formatted to
                            // milliseconds, so two images within the same millisecond get the same
                            // name and the later one overwrites the earlier; a marker without a
                            // name writes into the export folder itself.
                            var filename = Path.Combine(this.FilePath, imageMarker.Name ?? string.Empty, DateTime.FromFileTime(channelFrame.Times[i]).ToString("dd-MM-yyyy HH-mm-ss-fff") + ".jpg");

                            // A failure to write one image is reported, and the remaining images
                            // are still written.
                            try
                            {
                                File.WriteAllBytes(filename, blob.ImageData);
                            }
                            catch (Exception ex)
                            {
                                this.Errorhandler(ex);
                            }
                        }
                    }

                    lock (this.resetEventPairLock)
                    {
                        // A channel without a registered signal yields a default pair whose Value
                        // is null, so nothing is set; otherwise setting the signal releases the
                        // ordering of that channel's export.
                        var resetEvent = this.resetEventPair.FirstOrDefault(x => x.Key != null && x.Key == channelFrame.Channel).Value;

                        if (resetEvent != null)
                        {
                            resetEvent.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the internal.
        /// </summary>
        /// <param name="worker">
        /// The worker.
        /// </param>
        /// <param name="e">
        /// The <see cref="DoWorkEventArgs"/> instance containing the event data.
        /// </param>
        /// <returns>
        /// Success True on finish
        /// </returns>
        /// <exception cref="Exception"></exception>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // A new map is created for each run.
                this.resetEventPair = new Dictionary<ClientChannel, AutoResetEvent>();

                // create image channels sub folders
                foreach (var imageMarker in this.ImageMarkers)
                {
                    var directory = Path.Combine(this.FilePath, imageMarker.Name ?? string.Empty);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                // Markers are reduced to distinct acquisitions that have a client channel, so an
                // acquisition shared by several markers is read only once.
                var distinctImageAcquisitions = this.ImageMarkers.Where(x => x.ImageAcquisition != null && x.ImageAcquisition.ScopeClientChannel != null).Select(y => y.ImageAcquisition).Distinct().ToList();

                // A single acquisition runs directly on the worker thread with no loop state;
                // otherwise Parallel.ForEach runs one export per acquisition, and an empty list
                // runs nothing.
                if (distinctImageAcquisitions.Count == 1)
                {
                    this.ExportSingleImageMarker(distinctImageAcquisitions[0], null);
                }
                else
                {
                    Parallel.ForEach(distinctImageAcquisitions, this.ExportSingleImageMarker);
                }

                // Errors reported during the run set the worker result to false, while the method
                // itself still returns true.
                if (this.Error)
                {
                    e.Result = false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception from folder creation or any acquisition export marks the worker as
                // canceled and is reported wrapped with the export error message.
                e.Cancel = true;
                this.Errorhandler(new Exception(Properties.Resource.JPEGExporter_Export_Error_during_export, ex));
                return false;
            }
            finally
            {
                lock (this.resetEventPairLock)
                {
                    // The map is cleared on every exit, so no signal from this run remains.
                    this.resetEventPair.Clear();
                }
            }
        }

        protected override void ValidatePath()
        {
            // The path is checked through the base overload with a single empty entry.
            this.ValidatePath(new[] { string.Empty });
        }

        /// <summary>
        /// Exports one acquisition on its own display group, so parallel exports never share a
        /// group; the state argument is null when called for a single acquisition.
        /// </summary>
        private void ExportSingleImageMarker(Acquisition imageAcquisition, ParallelLoopState state)
        {
            if (imageAcquisition == null)
            {
                return;
            }

            DisplayGroup threadGroup = null;
            AutoResetEvent signal = new AutoResetEvent(false);

            try
            {
                this.SetDisplayGroup(out threadGroup, scopeDisplayModes.MultiValuesArray);
                this.BindChannel(threadGroup, imageAcquisition.ScopeClientChannel);
                lock (this.resetEventPairLock)
                {
                    // The signal is registered before OrderSamples requests data, so DisplayEvent
                    // can find it; Dictionary.Add throws if the same client channel is already
                    // registered.
                    this.resetEventPair.Add(imageAcquisition.ScopeClientChannel, signal);
                }
                // OrderSamples is given this signal, which DisplayEvent sets for each frame of the
                // channel.
                this.OrderSamples(threadGroup, signal, imageAcquisition.SampleTime);
                this.UnbindChannel(threadGroup, imageAcquisition.ScopeClientChannel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clean up things
                if (threadGroup != null)
                {
                    // Cleanup runs on every exit: the group is removed, the channel's entry is
                    // taken out of the map and the signal is disposed.
                    this.RemoveGroup(threadGroup);
                }

                lock (this.resetEventPairLock)
                {
                    if (this.resetEventPair.ContainsKey(imageAcquisition.ScopeClientChannel))
                    {
                        this.resetEventPair.Remove(imageAcquisition.ScopeClientChannel);
                    }
                }

                if (signal != null)
                {
                    signal.Dispose();
                }
            }
        }
    }
}
