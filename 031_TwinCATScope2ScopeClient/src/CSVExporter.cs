/*
 * Exports the data of scope channels into one CSV file. The constructor first binds the channel
 * with the smallest sample time and requests one block, so DisplayEvent_SetTime can move StartTime
 * back to the first delivered sample; it then creates one temp file per channel. ExportInternal
 * requests every enabled channel in parallel in its own display group, and DisplayEvent_Data
 * writes each returned frame into that channel's temp file. Once all channel files are written,
 * CopyTempFiles merges them row by row under an optional header. Files, ChannelsReady and
 * lastTempFile are shared between the FinishedChanged handler and the merge loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Logging;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient.Exporter;

namespace TwinCAT.Scope2.ScopeClient
{
	public partial class CSVExporter : ScopeExporter
	{
		/// <summary>
		/// Goes between channel columns in each row; a blank separator switches the common header
		/// to a quoted layout.
		/// </summary>
		char Seperator;
		/// <summary>
		/// Counts FinishedChanged raises; CopyTempFiles keeps writing rows until this reaches
		/// Channels.Count.
		/// </summary>
		int ChannelsReady = 0;
		char ArraySeperator;
		NumberFormatInfo nfi;
		HeaderKonfig header;
		/// <summary>
		/// Inverse of ExcludeDoubleTimestamp; when true, InitExtended marks every temp file as
		/// extended.
		/// </summary>
		bool IncludeAllTimeStamps;
		/// <summary>
		/// DisplayEvent_Data looks up the target file here from display callbacks while the
		/// parallel export runs.
		/// </summary>
		ConcurrentDictionary<IScopeChannel, CSVTempFile> Files;
		/// <summary>
		/// DisplayEvent forwards to DisplayEvent_SetTime during the constructor's probe block and
		/// to DisplayEvent_Data afterwards.
		/// </summary>
		DisplayEventDelegate displayEventDelegate;
		/// <summary>
		/// The last channel's file, in Channels order, that has not finished; each merged row ends
		/// after its value, with no trailing separator.
		/// </summary>
		CSVTempFile lastTempFile;

		bool ContainEOF;
		bool AdditionalEmptyLine;

		/// <summary>
		/// Set by the parallel export when a temp file's write buffer stopped changing; Export then
		/// throws a TimeoutException instead of the generic failure.
		/// </summary>
		bool _TimeOut;
		internal bool TimeOut
		{
			get { return _TimeOut; }
			set
			{
				if (_TimeOut != value)
				{
					_TimeOut = value;
				}
			}
		}
		protected override string DirectoryName
		{
			get
			{
				return base.DirectoryName;
			}
			set
			{
				// Picks an output folder: FileName under value, or "FileName(1)" up to
				// "FileName(99)" while the candidate exists and holds files. An existing empty
				// folder is reused. After 99 tries "FileName(99)" is taken even if it holds files.
				string DirectoryName = Path.Combine(value, FileName);
				for (int i = 1; i < 100 && Directory.Exists(DirectoryName); i++)
				{
					if (Directory.GetFiles(DirectoryName).Length == 0)
						break;
					DirectoryName = Path.Combine(value,
						String.Format("{0}({1})", FileName, i));
				}
				base.DirectoryName = DirectoryName;
			}
		}

		public CSVExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
			: base(ExportKonfig, ActiveClient)
		{
			if (!(ExportKonfig.Format_Properties is CSVProperties konfig))
				throw new ArgumentException("Invalid ExportKonfiguration", nameof(ExportKonfig));

			Seperator = konfig.SeperatorChar;
			ArraySeperator = konfig.ArraySeperatorChar;
			IncludeAllTimeStamps = !konfig.ExcludeDoubleTimestamp;

			ContainEOF = konfig.ContainEOF;
			AdditionalEmptyLine = konfig.AdditionalEmptyLine;

			// Ascending sort by sample time leaves the fastest channel at Channels[0].
			if (konfig.SortChannels)
				SortChannels();
			nfi = new NumberFormatInfo() { NumberDecimalSeparator = konfig.DecimalMark };
			header = konfig.HeaderKonfiguration;
			try
			{
				displayEventDelegate = DisplayEvent_SetTime;

				// Without sorting, a scan finds the smallest sample time. For 10, 1 and 5 it picks
				// the second channel; ties keep the earlier one.
				IScopeChannel earliestChannel = Channels[0];
				if (!konfig.SortChannels)
				{
					foreach (IScopeChannel channel in Channels)
					{
						if (GetSampleTimeFromChannel(earliestChannel) > GetSampleTimeFromChannel(channel))
							earliestChannel = channel;
					}
				}

				// Probe step: an XT group on that channel, 100 samples wide, with block 0
				// requested so DisplayEvent_SetTime can adjust StartTime.
				SetDisplayGroup(scopeDisplayModes.XT);
				BindChannel(earliestChannel.Acquisition.FileHandle);

				SamplesPerBlock = 100;
				dg.SetDisplayWidth(SamplesPerBlock * GetSampleTimeFromChannel(earliestChannel), (uint)SamplesPerBlock);

				OrderBlock(0, GetSampleTimeFromChannel(earliestChannel));
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
				throw ex;
			}
			finally
			{
				// Runs whether or not the probe worked: it restores the configured block size,
				// removes the probe group and switches the handler to data writing.
				SamplesPerBlock = ExportKonfig.SamplesPerBlock;
				RemoveGroup();
				displayEventDelegate = DisplayEvent_Data;
			}
			try
			{
				// Temp files must exist before InitExtended, which indexes Files for every
				// channel.
				InitFileStream();
				InitExtended();
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
				throw ex;
			}
		}

		private void InitExtended()
		{
			// Starting at 0 marks the first channel as extended unless its sample time is 0. With
			// exclusion on, sample times 1, 1 and 10 give true, false and true.
			uint prevSampleTime = 0;

			foreach (IScopeChannel channel in Channels)
			{
				CSVTempFile tempfile = Files[channel];
				uint sampleTime = GetSampleTimeFromChannel(channel);

				tempfile.IsExtended = IncludeAllTimeStamps || sampleTime != prevSampleTime;

				prevSampleTime = sampleTime;
			}
		}

		private void InitFileStream()
		{
			// Disposes and drops any earlier temp files, then restarts the ready count and the
			// last-file marker.
			ChannelsReady = 0;
			lastTempFile = null;
			if (Files != null)
			{
				foreach (KeyValuePair<IScopeChannel, CSVTempFile> kv in Files)
					kv.Value.Dispose();
				Files.Clear();
			}
			Files = new ConcurrentDictionary<IScopeChannel, CSVTempFile>();

			foreach (IScopeChannel channel in Channels)
			{
				CSVTempFile tempFile;
				// XY, array and plain channels get different temp file types. Files.Count before
				// each add numbers them 0, 1, 2 and so on.
				if (channel is IScopeXYChannel xy)
					tempFile = new CSVXYTempFile(xy, DirectoryName, Files.Count, Seperator, nfi, ScaleValues, header.HasFlag(HeaderKonfig.XYScaling), StartTime);
				else if (IsArrayChannel(channel))
					tempFile = new CSVArrayTempFile(channel, DirectoryName, Files.Count, Seperator, ArraySeperator, nfi, ScaleValues, header.HasFlag(HeaderKonfig.XYScaling), StartTime);
				else
					tempFile = new CSVTempFile(channel, DirectoryName, Files.Count, Seperator, nfi, ScaleValues, header.HasFlag(HeaderKonfig.XYScaling), StartTime);
				tempFile.FinishedChanged += File_FinishedChanged;

				if (!Files.TryAdd(channel, tempFile))
					throw new Exception("Error on creating temp Files");
				// After the loop this holds the last channel's file.
				lastTempFile = tempFile;
			}
		}

		private void SortChannels()
		{
			Channels.Sort((IScopeChannel x, IScopeChannel y) => GetSampleTimeFromChannel(x).CompareTo(GetSampleTimeFromChannel(y)));
		}

		private void File_FinishedChanged(object sender, EventArgs e)
		{
			// Each raise counts one channel. The scan then moves lastTempFile to the last
			// unfinished file, so rows that follow end earlier.
			ChannelsReady++;
			foreach (IScopeChannel channel in Channels)
				if (!Files[channel].Finished)
					lastTempFile = Files[channel];
		}

		protected override void ValidatePath(string Extension)
		{
			// Accepts the given extension or ".txt", compared with exact string equality.
			FileInfo path = new FileInfo(FilePath);
			if (path.Extension != Extension && path.Extension != ".txt")
				throw new FileLoadException("Invalid file type.");
		}
		public override bool Export()
		{
			try
			{
				// OK means success. A cancel deletes the files and returns false. A timeout or
				// other failure is thrown into the catch below, which deletes the files and
				// reports the error.
				if (StartExport() == DialogResult.OK)
					return true;
				if (Canceled)
					DeleteFiles();
				else if (TimeOut)
					throw new TimeoutException("A Timeout has occured during the Export to '" + FilePath + "'");
				else
					throw new ApplicationException(String.Format("CSV-Export to '{0}' failed: Enable tracing for more informations!", FilePath));

				return false;
			}
			catch (Exception exc)
			{
				DeleteFiles();
				Errorhandler(exc);
				return false;
			}
			finally
			{
				// Always disposes the temp files, and removes the output folder only when it is
				// completely empty.
				if (Files != null)
					foreach (KeyValuePair<IScopeChannel, CSVTempFile> kv in Files)
						kv.Value.Dispose();
				if (Directory.Exists(DirectoryName) &&
					Directory.GetFiles(DirectoryName).Length == 0 &&
					Directory.GetDirectories(DirectoryName).Length == 0)
					Directory.Delete(DirectoryName);
			}
		}
		private void CopyTempFiles(BackgroundWorker worker, DoWorkEventArgs e)
		{
			// File.Create overwrites an existing target; the stream is also kept in ExportStream.
			using (StreamWriter writer = new StreamWriter(ExportStream = File.Create(FilePath)))
			{
				if (header != HeaderKonfig.None)
				{
					WriteCommonHeader(writer);
					WriteChannelHeader(writer);
				}
				// One progress unit for the header.
				AddProgress(1);
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					Canceled = true;
					return;
				}

				// Every temp file is prepared for reading before the merge.
				foreach (KeyValuePair<IScopeChannel, CSVTempFile> kv in Files)
					kv.Value.InitReading();

				// Each pass writes one row: one ReadLine per channel in Channels order, separated
				// by Seperator, stopping after lastTempFile. The loop ends once every file has
				// reported finished.
				while (ChannelsReady < Channels.Count)
				{
					foreach (IScopeChannel channel in Channels)
					{
						CSVTempFile tempFile = Files[channel];
						if (tempFile == lastTempFile)
						{
							writer.Write(tempFile.ReadLine());
							break;
						}
						else
						{
							writer.Write(tempFile.ReadLine());
							writer.Write(Seperator);
						}
					}
					writer.WriteLine();

					if (worker.CancellationPending)
					{
						e.Cancel = true;
						Canceled = true;
						return;
					}
				}
				// Optional end marker after the last data row.
				if (ContainEOF)
					writer.WriteLine("EOF");
				Informationhandler(string.Format("CSV-Export to '{0}' succeeded.", FilePath));
			}
		}

		protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
		{
			// Shared by all parallel bodies; any failing channel sets it.
			bool breaked;
			try
			{
				breaked = false;
				List<ParallelForeachParam> exportChannels = InitParams();

				try
				{
					// For each channel, ExportChannel requests its data first, and then
					// WaitForFile waits until its writes drain. A failed request, a stalled write
					// or an exception marks the run as failed and breaks the loop.
					Parallel.ForEach(exportChannels, (ParallelForeachParam param, ParallelLoopState state) =>
					{
						try
						{
							if (!ExportChannel(param))
							{
								breaked = true;
								e.Result = false;
								state.Break();
								return;
							}
							else if (!WaitForFile(param.File))
							{
								Logging.LoggingManager.LogLine(new ClientLog("Timeout occured during the File write of '" + param.channel.Name + "'", Severity.Warning, null, "Scope Client", null, this));
								breaked = true;
								TimeOut = true;
								e.Result = false;
								state.Break();
								return;
							}
						}
						catch (Exception exc)
						{
							Errorhandler(exc);
							breaked = true;
							e.Result = false;
							state.Break();
						}
					});
				}
				finally
				{
					// Display groups are removed even when the parallel loop throws.
					foreach (DisplayGroup dg in exportChannels.Select(x => x.dg))
						RemoveGroup(dg);
				}
				if (breaked)
					return false;
				// The merge runs only when every channel succeeded.
				CopyTempFiles(worker, e);

				return true;
			}
			catch (Exception exc)
			{
				e.Cancel = true;
				Errorhandler(exc);
				return false;
			}
		}

		private bool WaitForFile(CSVTempFile tempFile)
		{
			// Polls every 250 ms, at most BlockTimeOut/250 times. The counter restarts whenever
			// the write-buffer count changes, so only time without progress counts. For example,
			// BlockTimeOut 5000 allows 5 s without change. The result is true on completion,
			// cancel or a failed count query, and false when the counter runs out or when
			// BlockTimeOut is below 250.
			int prevResult = -1;
			int i = 0;
			int cnt = BlockTimeOut / 250;
			for (; i < cnt; i++)
			{
				if (tempFile.Completed)
					break;
				Thread.Sleep(250);
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					Canceled = true;
					return true;
				}
				if (!tempFile.GetWriteBufferCount(out int result))
					break;
				if (result != prevResult)
					i = 0;
				prevResult = result;

				// if the write buffer is empty, stop writing
				if (prevResult == 0)
					tempFile.Stop();
			}
			// Stop is called on every exit path.
			tempFile.Stop();
			return i < cnt;
		}
		private List<ParallelForeachParam> InitParams()
		{
			List<ParallelForeachParam> exportChannels = new List<ParallelForeachParam>();
			// Holds the group being built, so the catch can remove it when binding fails before it
			// is added.
			DisplayGroup dg = null;
			try
			{
				foreach (IScopeChannel channel in Channels)
				{
					// Disabled channels get neither a display group nor requests.
					if (channel.Acquisition.Disabled)
						continue;
					if (channel is IScopeXYChannel scopeXYChannel)
					{
						// XY channels bind their X and Y acquisitions together; array channels use
						// ARRAY mode and others use XT.
						SetDisplayGroup(out dg, scopeDisplayModes.XY);
						BindChannel(dg, scopeXYChannel.XAcquisition.FileHandle, scopeXYChannel.Acquisition.FileHandle);
					}
					else
					{
						SetDisplayGroup(out dg, IsArrayChannel(channel) ? scopeDisplayModes.ARRAY : scopeDisplayModes.XT);
						BindChannel(dg, channel.Acquisition.FileHandle);
					}

					exportChannels.Add(new ParallelForeachParam() { channel = channel, dg = dg, File = Files[channel] });
					dg = null;
				}
			}
			catch (Exception exc)
			{
				// On failure, removes every group created so far and rethrows.
				if (ActiveClient != null)
				{
					if (dg != null)
						ActiveClient.RemoveGroup(dg.ClientHandle);
					foreach (ParallelForeachParam item in exportChannels)
						if (item.dg != null)
							ActiveClient.RemoveGroup(item.dg.ClientHandle);
				}
				throw exc;
			}
			return exportChannels;
		}

		private bool ExportChannel(ParallelForeachParam param)
		{
			uint sampleTime = GetSampleTimeFromChannel(param.channel);

			// Array channels are requested one sample per frame, others one block per frame; .95
			// scales each channel's progress share.
			if (IsArrayChannel(param.channel))
				return OrderArraySamples(param.dg, param.File.ReadyEvent, sampleTime, .95f);
			else
				return OrderSamples(param.dg, param.File.ReadyEvent, sampleTime, .95f);
		}

		private void WriteCommonHeader(StreamWriter writer)
		{
			// A blank separator uses the quoted layout instead.
			if (Seperator == ' ')
			{
				WriteCommonHeaderBlankSep(writer);
				return;
			}
			writer.WriteLine("Name{0}{1}{2}", Seperator, ScopeName, Seperator);
			writer.WriteLine("File{0}{1}{2}", Seperator, FilePath, Seperator);
			// StartTime and EndTime are read as Windows file times in local time. Each line holds
			// the raw value, the long date and the time with milliseconds.
			DateTime time = DateTime.FromFileTime(StartTime);
			string date = time.ToLongDateString();
			string hour = time.ToString($"HH:mm:ss.fff");
			writer.WriteLine("Starttime of export{0}{1}{2}{3}{4}{5}", Seperator, StartTime, Seperator, date, Seperator, hour, Seperator);

			time = DateTime.FromFileTime(EndTime);
			date = time.ToLongDateString();
			hour = time.ToString($"HH:mm:ss.fff");
			writer.WriteLine("Endtime of export{0}{1}{2}{3}{4}{5}", Seperator, EndTime, Seperator, date, Seperator, hour, Seperator);
			writer.WriteLine();

			writer.Flush();
		}
		/// <summary>
		/// One line per header entry chosen in the configuration (in the order of HeaderKonfig),
		/// each channel's column as its temp file gives it, then a blank line.
		/// </summary>
		private void WriteChannelHeader(StreamWriter writer)
		{
			foreach (HeaderKonfig line in Enum.GetValues(typeof(HeaderKonfig)))
			{
				// Single entries only; XYScaling is an option, not a line.
				if (line == HeaderKonfig.None || line == HeaderKonfig.XYScaling || (line & (line - 1)) != 0 || !header.HasFlag(line))
					continue;
				// The columns follow Channels order, each taken from that channel's temp file.
				writer.WriteLine(string.Join(Seperator.ToString(), Channels.Select(channel => Files[channel].GetProperty(line))));
			}
			writer.WriteLine();
			writer.Flush();
		}
		private void WriteCommonHeaderBlankSep(StreamWriter writer)
		{
			writer.WriteLine("Name \"{0}\" ", ScopeName);
			writer.WriteLine("File \"{0}\" ", FilePath);
			DateTime m_StartTime = DateTime.FromFileTime(StartTime);
			string date = m_StartTime.ToLongDateString();
			string hour = m_StartTime.ToString($"HH:mm:ss.fff");
			writer.WriteLine("\"Starttime of export\" {0} \"{1}\" {2} ", StartTime, date, hour);
			DateTime m_FinishTime = DateTime.FromFileTime(EndTime);
			date = m_FinishTime.ToLongDateString();
			hour = m_FinishTime.ToString($"HH:mm:ss.fff");
			writer.WriteLine("\"Endtime of export\" {0} \"{1}\" {2} ", EndTime, date, hour);
			writer.WriteLine();

			writer.Flush();
		}

		protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
		{
			if (displayEventDelegate != null)
				displayEventDelegate(sender, e);
		}
		private void DisplayEvent_SetTime(object sender, DisplayFrameEventArgs e)
		{
			// Returns before the try, so a time-only refresh does not set ReadyEvent.
			if (e.RefreshTimeOnly)
				return;

			try
			{
				// valCnt ends as the largest Values count. Only if some frame has values is the
				// first frame's first time used, and it can only lower StartTime.
				int valCnt = 0;
				foreach (DisplayFrameEventArgs.ChannelFrame frame in e.ChannelFrames)
				{
					if (frame.Values.Count < valCnt)
						continue;
					valCnt = frame.Values.Count;
				}
				if (valCnt > 0)
				{
					long time = e.ChannelFrames[0].Times[0];
					if (time < StartTime)
						StartTime = time;
				}
			}
			finally
			{
				// Releases the wait in OrderBlock even if reading the frame throws.
				ReadyEvent.Set();
			}
		}
		private void DisplayEvent_Data(object sender, DisplayFrameEventArgs e)
		{
			try
			{
				if (e.RefreshTimeOnly)
					return;

				foreach (DisplayFrameEventArgs.ChannelFrame frame in e.ChannelFrames)
				{
					// Frames whose tag is not a channel of this export are skipped.
					if (!(frame.Channel.Tag is IScopeChannel chan) || !Files.ContainsKey(chan))
						continue;

					// WriteValuesAsync is called with the frame's times, x values and values.
					Files[chan].WriteValuesAsync(frame.Times, frame.xValues, frame.Values);
				}
			}
			catch (Exception excep)
			{
				// Error makes OrderSamples and OrderArraySamples stop after the current request.
				Error = true;
				Errorhandler(excep);
			}
		}

		protected void OrderBlock(DisplayGroup diplayGroup, AutoResetEvent ReadyEvent, int block, uint sampleTime)
		{
			if (diplayGroup == null)
				throw new InvalidOperationException("Display group not initialized.");

			// The block starts at StartTime + block × sampleTime × SamplesPerBlock, and the frame
			// is cut to the samples left. With StartTime 0, sampleTime 10, 100 samples and EndTime
			// 2500, block 2 starts at 2000 with diff 50, so its frame holds 50 samples. Block 3
			// has diff below 1 and requests nothing.
			long m_StartTime = StartTime + block * sampleTime * SamplesPerBlock;

			long diff = (EndTime - m_StartTime) / sampleTime;
			if (diff < 1)
				return;
			long samples = (diff > SamplesPerBlock ? SamplesPerBlock : diff);
			diplayGroup.SetFrameWidth(samples * sampleTime, (uint)samples);

			diplayGroup.Goto(m_StartTime, false);
			ReadyEvent.Reset();
			diplayGroup.GetDisplay();
			// Waits at most exportTimeout; an expired wait is not reported here.
			ReadyEvent.WaitOne(exportTimeout, false);
		}
		protected bool OrderSamples(DisplayGroup displayGroup, AutoResetEvent ReadyEvent, uint SampleTime, float progressFactor = 1f)
		{
			// count = 1 + span / (SampleTime × SamplesPerBlock). With the numbers above that is 1
			// + 2500/1000 = 3 blocks, and each adds ProgressPerChannel/count × progressFactor.
			long count = 1 + (EndTime - StartTime) / (SampleTime * SamplesPerBlock);

			float inc = ProgressPerChannel / count * progressFactor;

			for (int i = 0; i < count; i++)
			{
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					Canceled = true;
					return false;
				}
				OrderBlock(displayGroup, ReadyEvent, i, SampleTime);
				if (Error)
					return false;
				AddProgress(inc);
			}
			return true;
		}

		protected void OrderArraySample(DisplayGroup displayGroup, AutoResetEvent ReadyEvent, int SampleIndex, uint sampleTime, long StartTimeOffset = 0)
		{
			// One sample per frame, placed at StartTime − offset + index × sampleTime.
			displayGroup.SetFrameWidth((long)sampleTime, 1);
			displayGroup.Goto(StartTime - StartTimeOffset + SampleIndex * sampleTime, false);
			ReadyEvent.Reset();
			displayGroup.GetDisplay();
			ReadyEvent.WaitOne(exportTimeout, false);
		}
		protected bool OrderArraySamples(DisplayGroup displayGroup, AutoResetEvent ReadyEvent, uint sampleTime, float progressfactor = 1f)
		{
			long count = 1 + (EndTime - StartTime) / (sampleTime);
			// Aligns requests to the client's sample grid: client start 1000, StartTime 1025 and
			// sampleTime 10 give offset 5, so the first request is at 1020. count is 1 + span /
			// sampleTime.
			long StartTimeOffset = (StartTime - ActiveClient.StartTime) % (long)sampleTime;

			float inc = ProgressPerChannel / count * progressfactor;

			for (int i = 0; i < (count); i++)
			{
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					Canceled = true;
					return false;
				}
				OrderArraySample(displayGroup, ReadyEvent, i, sampleTime, StartTimeOffset);
				if (Error)
					return false;
				AddProgress(inc);
			}
			return true;
		}



		protected override void Dispose(bool disposing)
		{
			// Temp files are disposed only while not yet disposed, before the base cleanup.
			if (!Disposed && Files != null)
			{
				foreach (KeyValuePair<IScopeChannel, CSVTempFile> kv in Files)
					kv.Value.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Same signature as DisplayEvent, so either handler can be stored in displayEventDelegate.
		/// </summary>
		private delegate void DisplayEventDelegate(object sender, DisplayFrameEventArgs e);
	}
}
