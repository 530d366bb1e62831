using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using System.ComponentModel;
using System.Threading;
#region Loggingmanager

using Logging;

#endregion
namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Entity to export a ScopeName.
    /// </summary>
    public abstract class ScopeExporter : IDisposable
    {
        #region members

        protected System.IO.FileStream ExportStream;
        protected AutoResetEvent ReadyEvent = new AutoResetEvent(false);
        protected object progressLock = new object();
        bool canceled;
        protected float ProgressPerChannel;
        /// <summary>
        /// True if exporter should scale raw values to physical values if supported by format.
        /// </summary>
        protected bool ScaleValues;
        /// <summary>
        /// Timeout when asking a sample from the TcAdsScopeClient.
        /// </summary>
        protected int exportTimeout = 5000;
        protected TcAdsScopeClient ActiveClient;
		protected List<IScopeChannel> Channels;

        long startTime;
        long endTime;
        protected DisplayGroup dg;
        protected bool Error;
        protected string ScopeName;
        float progress;
        #endregion
        #region Client
        /// <summary>
        /// Initializes the exporter with the given configuration and the client holding the data.
        /// </summary>
        /// <param name="ExportKonfig">Configuration for the export.</param>
        /// <param name="activeClient">AdsScopeClient to be used for data export.</param>
        public ScopeExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient activeClient)
        {
            // Must be assigned before InitParams runs, because the StartTime and EndTime setters
            // ignore every value while ActiveClient is null.
            ActiveClient = activeClient;
            try
            {
                // Order matters. InitChannelList guarantees a non-zero channel count for the
                // division in InitParams, and ValidatePath reads the FilePath set there.
                InitChannelList(ExportKonfig);
                InitParams(ExportKonfig);
                ValidatePath(ExportKonfig.Format_Properties.Extension);
            }
            catch (System.Exception ex)
            {
                // The failure is reported to the client log first, then rethrown so the caller
                // sees that construction failed.
                Errorhandler(ex);
                throw ex;
            }

        }

        /// <summary>
        /// creates an instanze af the Scopexporter.
        /// Looks up the "exportKonfig.Format" - Member to decide the rigth export library.
        /// </summary>
        /// <param name="exportKonfig">Konfiguration object for the expor</param>
        /// <param name="client">Scopeclient containing all channels</param>
        /// <returns></returns>
        public static ScopeExporter CreateInstanze(ExportKonfiguration exportKonfig, TcAdsScopeClient client)
        {
            // An unlisted format returns null, so callers must check the result.
            switch (exportKonfig.Format)
            {
                case ExportFormat.CSV:
                    return new CSVExporter(exportKonfig, client);
                case ExportFormat.TDMS:
                    return new TDMSExporter(exportKonfig, client);
                case ExportFormat.DAT:
                    return new DATExporter(exportKonfig, client);
                case ExportFormat.BIN:
                    return new BINExporter(exportKonfig, client);
				case ExportFormat.SVD:
					return new SVDExporter(exportKonfig, client);
				case ExportFormat.Event:
					return new EventExporter(exportKonfig, client);
			}
			return null;
        }

		/// <summary>
		/// Creates a working copy of the selected channels. 
		/// </summary>
		/// <param name="ExportKonfig">Configuration for current export</param>
		void InitChannelList(ExportKonfiguration ExportKonfig)
		{
			Channels = new List<IScopeChannel>(ExportKonfig.Channels);

			if (Channels.Count == 0)
			{
				throw new ArgumentException("Invalid ExportKonfiguration, no channels selected.",nameof(ExportKonfig));
			}
		}
		/// <summary>
		/// Initializes common parameters for all format.
		/// 
		/// </summary>
		/// <param name="ExportKonfig">Current exportkonfiguration</param>
		void InitParams(ExportKonfiguration ExportKonfig)
        {
            // Setting FilePath raises OnFilePathChanged, which derives FileName and DirectoryName
            // and creates the directory if it is missing, before the extension is validated.
            FilePath = ExportKonfig.FilePath;
            Format = ExportKonfig.Format;
            Silent = ExportKonfig.Silent;
            ScaleValues = ExportKonfig.Format_Properties.ScaleValues;
            // Values outside the client's StartTime to EndTime range are silently ignored, and the
            // field keeps its previous value, initially 0.
            StartTime = ExportKonfig.ExportStartTime;
            EndTime = ExportKonfig.ExportEndTime;
            // Example: 3 channels give 33.33 per channel, so the channel shares add up to the 100
            // used as the progress box maximum.
            ProgressPerChannel =  (float)100 / Channels.Count;
            ScopeView = ExportKonfig.ScopeView;
            ScopeName = ExportKonfig.ScopeName;
            SamplesPerBlock = ExportKonfig.SamplesPerBlock;
            BlockTimeOut = ExportKonfig.BlockTimeOut;
        }

        /// <summary>
        /// Validate format if extension of filepath is conform with given Extension
        /// </summary>
        /// <param name="Extension">Extension of the format to validate, usually Format_Properties.Extension</param>
        protected virtual void ValidatePath(string Extension)
        {
            FileInfo finfo = new FileInfo(FilePath);
            // FileInfo.Extension includes the leading dot and the comparison is case-sensitive, so
            // ".CSV" does not match ".csv".
            if (finfo.Extension != Extension)
            {
                throw new FileLoadException("Invalid file type.");
            }
        }

        /// <summary>
        /// True if the export was canceled.
        /// </summary>
        protected bool Canceled
        {
            set
            {
                // Only a real change is stored, so cancelling twice logs one warning.
                if (value != canceled)
                {
                    canceled = value;
                    if (canceled)
                        Warninghandler($"Exporting data to '{FilePath}' canceled.");
                }
            }
            get
            {

                return this.canceled;
            }

        }
        /// <summary>
        /// First timestamp where data will be exported
        /// </summary>
        protected long StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                // Accepts only values inside the client's recorded range. Anything else leaves
                // startTime unchanged.
                if (value != startTime && ActiveClient != null && value >= ActiveClient.StartTime && value <= ActiveClient.EndTime)
                {
                    startTime = value;
                }
            }
        }
        /// <summary>
        /// Last timestamp where data will be exported
        /// </summary>
        protected long EndTime
        {
            get
            {
                return this.endTime;
            }
			set
			{
                if (value != endTime && ActiveClient != null && value >= ActiveClient.StartTime && value <= ActiveClient.EndTime)
                {
                    this.endTime = value;
                }
            }
        }
        /// <summary>
        /// Current Progress of the Export
        /// </summary>
        protected float Progress
        {
            get
            {
                return this.progress;
            }
            set
            {
                // ReportProgress gets the value truncated to int, so 99.9 shows as 99.
                if (this.progress != value)
                {
                    progress = value;
                    if (this.worker != null)
                        this.worker?.ReportProgress((int)this.progress);
                }
            }
        }
        /// <summary>
        /// Name of the directory where the export file was stored
        /// </summary>
        string _DirectoryName;

        /// <summary>
        /// Name of the directory where the export file should be stored.
        /// </summary>
        protected virtual string DirectoryName
        {
            get { return _DirectoryName; }
            set
            {
                if (value != _DirectoryName)
                {
                    _DirectoryName = value;
                    // Runs whenever the directory changes and creates any missing parent folders.
                    if (!Directory.Exists(DirectoryName))
                        Directory.CreateDirectory(DirectoryName);
                }

            }
        }

        /// <summary>
        /// Format the data is exported to.
        /// </summary>
        TwinCAT.Scope2.Communications.ExportFormat Format;
        /// <summary>
        /// <para>Name of the file the data is exported to.</para>
        /// <remarks>Excluding extension.</remarks>
        /// </summary>
        protected string FileName;
        /// <summary>
        /// Set the file path of the exporter.
        /// </summary>
   
        public string FilePath {
            get
            {
                return filePath;
            }
            set
            {
                if (this.filePath!=value)
                {
                    this.filePath = value;
                    OnFilePathChanged();
                }
            }
        }
        public event EventHandler FilePathChanged;
        protected internal virtual void OnFilePathChanged()
        {
            FileInfo finfo = new FileInfo(FilePath);
            // Strips the extension, so "data.csv" gives "data". A name without an extension is
            // kept whole.
            FileName = finfo.Name.Remove(finfo.Name.Length - finfo.Extension.Length);
            DirectoryName = finfo.DirectoryName;
            FilePathChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// ScopeView which will be exported
        /// </summary>
        protected IScopeView ScopeView;
        /// <summary>
        /// Samples of a channel will be exported in blocks to handle a large amount of samples per channel.
        /// </summary>
        protected int SamplesPerBlock;
        /// <summary>
        /// Blocks will wait this much milliseconds for samples before trying again.
        /// </summary>
        protected int BlockTimeOut;
        /// <summary>
        /// Current file path.
        /// </summary>
        protected string filePath;
        bool silent;
        /// <summary>
        /// Turn off notification boxes.
        /// <remarks>Class will always return a DialogResult enum value.</remarks>
        /// </summary>
        public bool Silent
        {
            get
            {
                return silent;
            }
            protected set
            {
                if (silent != value)
                {
                    silent = value;
                    OnSilentChanged();
                }
            }
        }
        public event EventHandler SilentChanged;
        protected internal virtual void OnSilentChanged()
        {
            SilentChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region AdsScopeClientEvents
        void ScopeClientError(object sender, ClientErrorEventArgs e)
        {
            // Unlisted error types keep this Critical default.
            ClientLog message = new ClientLog(e.Exception.Message, Severity.Critical, null, "Scope Client", null, this);
            switch (e.ErrorType)
            {
            case ErrorType.InternalErrors:
                message = new ClientLog(e.Exception.Message, Severity.Critical, null, "Scope Client", null, this);
                break;

            case ErrorType.ExternalErrors:
                message = new ClientLog(e.Exception.Message, Severity.Error, null, "Scope Client", null, this);
                break;

            case ErrorType.OperationalErrors:
                message = new ClientLog(e.Exception.Message, Severity.Warning, null, "Scope Client", null, this);
                break;
            }
            LoggingManager.LogLine(message);
        }
        #endregion


        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        protected bool disposed;
        /// <summary>
        /// Conventional Disposepattern for disposing custom memebers.
        /// Derived classes should override and fall-back to base class method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
			// Repeated calls do nothing once disposed.
			if (!disposed)
			{
				if (dg != null)
				{
					dg.Dispose();
					dg = null;
				}
			}

            disposed = true;
        }
		~ScopeExporter()
		{
			// free native resources if there are any.
			Dispose(false);
		}

		/// <summary>
		/// Disposes the exporter and suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			// free native resources if there are any.
			Dispose(true);
			GC.SuppressFinalize(this);
			
		}

		#region ClientConnection

		public abstract bool Export();

        protected void Errorhandler(Exception ex)
        {
            ActiveClient.Errorhandler(ex, ErrorType.InternalErrors);
        }

        protected void Informationhandler(string Message)
        {
            ActiveClient.Informationhandler(Message);
        }

        protected void Warninghandler(string Message)
        {
            ActiveClient.Warninghandler(Message);
        }

        protected virtual void SetDisplayGroup(scopeDisplayModes displayMode)
        {
            // The previous group is removed from the client before a new one is created, so dg
            // always refers to a single group.
            if (dg != null)
                RemoveGroup();
			SetDisplayGroup(out dg, displayMode);
        }

		protected virtual void SetDisplayGroup(out DisplayGroup displayGroup, scopeDisplayModes displayMode) {
			displayGroup = ActiveClient.CreateGroup(displayMode);
			displayGroup.DisplayEvent += new EventHandler<DisplayFrameEventArgs>(this.DisplayEvent);
		}

		protected virtual void BindChannel(int xFileHandle, int yFileHandle)
        {
            BindChannel(dg, xFileHandle,yFileHandle);
        }
        protected abstract void DisplayEvent(object sender, DisplayFrameEventArgs e);

		protected virtual void BindChannel(DisplayGroup displayGroup ,int xFileHandle, int yFileHandle) {
			if (displayGroup == null)
				throw new InvalidOperationException("Display group not initialized.");
			// Pair binding needs an xy group.
			if (displayGroup.DisplayMode != scopeDisplayModes.XY)
				throw new InvalidOperationException("Display group wrong initialized.");

			// Channels are matched by FileHandle, and the first match wins if handles repeat.
			var xChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == xFileHandle);
			var yChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == yFileHandle);

			if (xChannel == null || yChannel == null)
			{
				throw new ArgumentException("Channel not connected.", "channel");
			}

			displayGroup.BindChannel(new ClientChannel[] { xChannel, yChannel });
		}
        protected virtual void BindChannel(int yFileHandle)
        {
            BindChannel(dg, yFileHandle);
        }
		protected virtual void BindChannel(DisplayGroup displayGroup, int yFileHandle) {
			if (displayGroup == null)
				throw new InvalidOperationException("Display group not initialized.");
			// Single-channel binding rejects both xy and oscillogram groups.
			if (displayGroup.DisplayMode == scopeDisplayModes.XY || displayGroup.DisplayMode == scopeDisplayModes.XYZ)
				throw new InvalidOperationException("Display group wrong initialized.");

			var yChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == yFileHandle);

			if (yChannel == null)
			{
				throw new ArgumentException("Channel not connected.", "channel");
			}

			displayGroup.BindChannel(new ClientChannel[] { yChannel });
		}
		protected virtual void UnbindChannel(int yFileHandle) {
			UnbindChannel(dg, yFileHandle);
		}
		protected virtual void UnbindChannel(DisplayGroup displayGroup, int yFileHandle)
		{
			if (displayGroup == null)
				throw new InvalidOperationException("Display group not initialized.");
			if (displayGroup.DisplayMode == scopeDisplayModes.XY || displayGroup.DisplayMode == scopeDisplayModes.XYZ)
				throw new InvalidOperationException("Display group wrong initialized.");

			var yChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == yFileHandle);

			if (yChannel == null)
			{
				throw new ArgumentException("Channel not connected.", "channel");
			}
			displayGroup.UnbindChannel(yChannel);
		}

		protected virtual void UnbindChannel(int xFileHandle, int yFileHandle) {
			UnbindChannel(dg, xFileHandle, yFileHandle);
		}
		protected virtual void UnbindChannel(DisplayGroup displayGroup, int xFileHandle, int yFileHandle)
		{
			if (displayGroup == null)
				throw new InvalidOperationException("Display group not initialized.");
			if (displayGroup.DisplayMode != scopeDisplayModes.XY)
				throw new InvalidOperationException("Display group wrong initialized.");

			var xChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == xFileHandle);
			var yChannel = ActiveClient.Channels.FirstOrDefault(cc => cc.FileHandle == yFileHandle);

			if (xChannel == null || yChannel == null)
			{
				throw new ArgumentException("Channel not connected.", "channel");
			}
			displayGroup.UnbindChannel(xChannel,yChannel);
		}

		protected virtual void RemoveGroup()
        {
            if (dg != null)
            {
                ActiveClient.RemoveGroup(dg.ClientHandle);
                dg.Dispose();
                dg = null;
            }
        }

        protected virtual void RemoveGroup(DisplayGroup displayGroup)
        {
            if (displayGroup != null)
            {
                ActiveClient.RemoveGroup(displayGroup.ClientHandle);
                displayGroup.Dispose();
                displayGroup = null;
            }
        }
        #endregion
        #region Export

        /// <summary>
        /// Start exporting Data.
        /// <remarks>Will show a modal progressbox if silent mode is off. Use a derived class instead of calling this method.</remarks>
        /// </summary>
        /// <returns>DialogReult.OK, DialogResult.Abort, DialogResult.Cancel, DialogResult.None</returns>
        protected DialogResult StartExport()
        {
            // 0x64 is the progress maximum of 100. ExportEntry runs on the box's worker, and the
            // dialog is shown only when Silent is off.
            return ProgressBox.Show((IWin32Window)null, "Saving Data!", 0x64, this.ExportEntry, !Silent);
        }
        /// <summary>
        /// <para>Order a single sample. Actual export of ordered sample comes asynchronous.</para>
        /// <see cref="OrderArraySamples"/>
        /// </summary>
        /// <param name="SampleIndex">Index of the sample (not time in ms) required from the ScopeClient.</param>
        /// <param name="sampleTime">Sample time to export.</param>
        protected void OrderArraySample(int SampleIndex, uint sampleTime, long StartTimeOffset = 0)
        {
            dg.SetFrameWidth(sampleTime, 1);
            // int times uint is computed as long, so large indexes do not wrap. Example: StartTime
            // 1250, offset 50, index 3, sampleTime 100 goes to 1500.
            dg.Goto(StartTime - StartTimeOffset + (SampleIndex * sampleTime), false);
            // Reset before requesting, so a signal left from an earlier request cannot release
            // this wait early.
            ReadyEvent.Reset();
            dg.GetDisplay();
            // Returns after exportTimeout milliseconds even without a signal. The result is
            // ignored, so the caller goes on to the next sample.
            ReadyEvent.WaitOne(exportTimeout);
        }
        /// <summary>
        /// <para>Order all samples from Startime till Endtime with a give sample time.
        /// Actual export of ordered samples comes asynchronous.
        /// </para>
        /// <remarks>Suitable for export with ArrayExporters.</remarks>
        /// </summary>
        /// <param name="sampleTime">SampleTime to export.</param>
        protected bool OrderArraySamples(uint sampleTime, float progressfactor = 1.0f)
        {
            // Inclusive count of both ends. Example: StartTime 0, EndTime 1000, sampleTime 100
            // gives 11 samples. A sampleTime of zero throws DivideByZeroException here.
            long samplecount = ((EndTime - StartTime) / sampleTime) + 1;
            // Offset of StartTime from the client's sample grid, so each ordered sample lands on a
            // recorded sample. Example: client start 1000, StartTime 1250, sampleTime 100 gives
            // offset 50, and the samples are ordered at 1200, 1300, 1400 and so on.
            long Offset = (StartTime-ActiveClient.StartTime) % sampleTime;
            // Example: 4 channels give 25 per channel, and 11 samples give about 2.27 per sample.
            // progressfactor scales this when a channel is ordered in more than one pass.
            float ProgressPerSample = (ProgressPerChannel/samplecount)* progressfactor;

            for (int i = 0; i < samplecount; i++)
            {
                // Setting e.Cancel makes the BackgroundWorker report the run as cancelled. The
                // Canceled setter logs the warning only on the first change.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    Canceled = true;
                    return false;
                }
                OrderArraySample(i, sampleTime, Offset);
                // Error is not set in this class. Once set, ordering stops and no more progress is
                // added.
                if (Error)
                    return false;

                AddProgress(ProgressPerSample);
            }
            return true;
        }
        /// <summary>
        /// Orders the given block of samples.
        /// </summary>
        protected void OrderBlock(int block, uint sampleTime)
        {
			if (dg == null) {
				throw new InvalidOperationException("Display group not initialized.");
			}
            // The cast to long keeps block * sampleTime * SamplesPerBlock from overflowing int.
            // Example: StartTime 0, sampleTime 10, SamplesPerBlock 1000, block 2 starts at 20000.
            long offset = StartTime + block * (long)(ulong)sampleTime * SamplesPerBlock;
            // Number of whole samples left after this block's start. Example: EndTime 25000 with
            // offset 20000 and sampleTime 10 gives 500.
            long count = (EndTime - offset) / sampleTime;
            // An empty last block sends no request and does not wait.
            if (count < 1)
                return;
            // A partial last block narrows the display to the remaining samples, for example 5000
            // wide for 500 samples. The narrowed width is not restored afterwards.
            if (count < SamplesPerBlock)
            dg.SetDisplayWidth(count * sampleTime, (uint)count);
            dg.Goto(offset, false);
            ReadyEvent.Reset();

            dg.GetDisplay();
            ReadyEvent.WaitOne(exportTimeout);
        }
        /// <summary>
        /// <para>Order blocks of samples from Startime till Endtime with a give sample time and progressfactor.
        /// Actual export of ordered samples comes asynchronous.
        /// </para>
        /// <remarks>Suitable for export with BlockExporters</remarks>
        /// </summary>
        /// <param name="sampleTime"></param>
        /// <param name="progressfactor"></param>
        /// <returns></returns>
        protected bool OrderSamples(uint SampleTime, float progressFactor = 1.0f)
        {
            // Example: span 25000, sampleTime 10, SamplesPerBlock 1000 gives 2 + 1 = 3 blocks. If
            // the span is an exact multiple, such as 20000, the extra block is empty and
            // OrderBlock returns at once.
            long blockCountPerChannel = ((EndTime - StartTime) / ((long)SampleTime * SamplesPerBlock)) +1;
            // Full block width is set once before the loop. Only the last block may shrink it.
            dg.SetDisplayWidth(SamplesPerBlock * SampleTime, (uint)SamplesPerBlock);
            float ProgressPerBlock = (ProgressPerChannel / blockCountPerChannel) * progressFactor;
            for (int i = 0; i < blockCountPerChannel; i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    Canceled = true;
                    return false;
                }
                OrderBlock(i, SampleTime);
                if (Error)
                    return false;
                AddProgress(ProgressPerBlock);
            }
            return true;
        }
        protected void AddProgress(float progressstep)
        {
            Progress += progressstep;
        }
        protected BackgroundWorker worker;
        protected DoWorkEventArgs e;

        bool ExportEntry(BackgroundWorker worker, DoWorkEventArgs e)
        {
            this.worker = worker;
            this.e = e;
            lock (progressLock)
            {
                // Each run starts again from zero, so a repeated export does not carry over old
                // progress.
                Progress = 0.0f;
            }
            return ExportInternal(worker, e);
		}

		protected abstract bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e);
		#endregion




		#region Common Methods
        /// <summary>
        /// Simple informationgather methods to return member of IScope Objects
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        protected uint GetSampleTimeFromChannel(IScopeChannel channel)
        {
            return channel.Acquisition.SampleTime;
        }
        /// <summary>
        /// Search fot the first ClientChannel in the ActiveClient.Channels Collection, where the filehandle is the one given by para.
        /// </summary>
        /// <param name="FileHandle">File Handle of the channel</param>
        /// <returns>Name of the channel</returns>
        protected string GetClientChannelName(int FileHandle)
        {
            // First throws InvalidOperationException when no channel has this FileHandle.
            return ActiveClient.Channels.First(x => x.FileHandle == FileHandle).Name;
        }

        /// <summary>
        /// Search fot the first ClientChannel in the ActiveClient.Channels Collection, where the filehandle is the one given by para.
        /// </summary>
        /// <param name="FileHandle">File Handle of the channel</param>
        /// <returns>The matching channel</returns>
        protected ClientChannel GetClientChannel(int FileHandle)
        {
            return ActiveClient.Channels.First(x => x.FileHandle == FileHandle);
        }
        /// <summary>
        /// Check if channel is an array channel.
        /// </summary>
        /// <param name="channel">Channel to check for array channel.</param>
        /// <returns></returns>
        protected bool IsArrayChannel(IScopeChannel channel)
        {
            // An array channel with forced oversampling is treated as a plain channel.
            return channel.Acquisition.IsArray && !channel.Acquisition.ForceOversampling;
        }
        /// <summary>
        /// Deletes ALL file used by the exporter.
        /// </summary>
        protected virtual void DeleteFiles()
        {
            try
            {
                // The stream is closed first, because an open handle would keep Windows from
                // deleting the file.
                if (ExportStream != null)
                    ExportStream.Close();
                if (!string.IsNullOrEmpty(FilePath))
                {
                    FileInfo file = new FileInfo(FilePath);
                    if (file.Exists)
                        file.Delete();
                }

            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, so cleanup never raises an exception.
                Errorhandler(ex);
            }

        }

        /// <summary>
        /// Returns the time offset in Hours of the actual time to UTC.
        /// </summary>
        /// <returns></returns>
        protected int GetTimeOffset()
        {
            // FromFileTime gives local time and FromFileTimeUtc gives UTC for the same instant, so
            // their tick difference is the zone offset. One hour is 36,000,000,000 ticks
            // (10,000,000 per second times 3600). Integer division truncates, so +5:30 gives 5 and
            // -3:30 gives -3.
            return (int)((DateTime.FromFileTime(StartTime).Ticks - DateTime.FromFileTimeUtc(StartTime).Ticks) / 36000000000);
        }

        #endregion
    }
}
