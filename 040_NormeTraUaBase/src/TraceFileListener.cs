#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
#endregion

namespace NormeTra.UaBase
{
	/// <summary>
	/// A trace listener that writes trace information to a file.
	/// </summary>
	public class TraceFileListener : ITraceListener, IDisposable
	{
		#region Public Properties
		/// <summary>
		/// Gets or sets the default path for the file where the trace output is written to.
		/// </summary>
		/// <value>The default path for the file where the trace output is written to.</value>
		public string LogFilePath { get; set; }

		/// <summary>
		/// The maximum number of backup log files to create.
		/// </summary>
		public Byte MaxLogFileBackups { get; set; }

		/// <summary>
		/// The maximum number of entries per log file
		/// </summary>
		public UInt32 MaxEntriesPerLog { get; set; }

		/// <summary>
		/// Whether to write the logs faster (true) or allow to cancel an incomplete write (false).
		/// </summary>
		public bool FastTrace { get; set; }

		/// <summary>
		/// Writes the timestamp of log entries in local time.
		/// Otherwise, in Universal Coordinated Time.
		/// </summary>
		public Boolean LocalTime { get; set; }

		/// <summary>
		/// An IFormatProvider-compatible format string for the timestamp written at the beginning of each log entry.
		/// Preceding/trailing characters can be used to separate the single TraceEntry properties.
		/// </summary>
		public String TimestampFormat { get; set; }
		#endregion

		#region Private Fields
		private object m_lock = new object();
		private FileInfo m_logFile;
		private Stream m_ostrm;
		private TextWriter m_writer;
		private int m_count;
		#endregion

		#region Public Methods
		/// <summary>
		/// Opens the TraceListener for writing.
		/// </summary>
		public void Open()
		{
			lock (m_lock)
			{
				Initialize();
			}
		}

		private void Initialize()
		{
			lock (m_lock)
			{
				// close the file
				Close();

				// rename the existing log file.
				if (File.Exists(LogFilePath))
				{
					// The trailing ".log.txt" is stripped so backups and the file search share one
					// prefix, e.g. "trace.log.txt" becomes "trace" and a backup "trace.2024-01-01
					// 10.00.00.000.log.txt".
					var logFilePrefix = LogFilePath;

					if (logFilePrefix.EndsWith(".log.txt"))
					{
						logFilePrefix = logFilePrefix.Substring(0, logFilePrefix.Length - ".log.txt".Length);
					}

					// find any uniquely named file.
					var backupLogPath = logFilePrefix + "." + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + ".log.txt";

					// The timestamp has millisecond resolution, so a clash is resolved by sleeping
					// and taking a fresh timestamp until the name is unused.
					while (File.Exists(backupLogPath))
					{
						// wait for a while before making another attempt.
						System.Threading.Thread.Sleep(100);
						backupLogPath = logFilePrefix + "." + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + ".log.txt";
					}

					File.Copy(LogFilePath, backupLogPath);

					// If the current file cannot be deleted, a numbered name such as "trace
					// (1).log.txt" is chosen instead, and LogFilePath itself is changed so later
					// rotations use that name.
					try
					{
						File.Delete(LogFilePath);
					}
					catch (Exception)
					{
						logFilePrefix = LogFilePath;

						if (logFilePrefix.EndsWith(".log.txt"))
						{
							logFilePrefix = logFilePrefix.Substring(0, logFilePrefix.Length - ".log.txt".Length);
						}

						int index = 1;

						while (File.Exists(LogFilePath))
						{
							// wait for a while before making another attempt.
							System.Threading.Thread.Sleep(100);
							LogFilePath = logFilePrefix + " (" + index++ + ").log.txt";
						}
					}

					FileInfo logFile = new FileInfo(LogFilePath);
					// The pattern is the file-name part of the prefix plus "*.*", so it matches
					// the active file, the numbered files and all backups alike.
					string logFilePattern = Path.GetFileName(logFilePrefix) + "*.*";
					List<string> logFiles = new List<string>();

					foreach (FileInfo logFileInfo in logFile.Directory.GetFiles(logFilePattern))
					{
						logFiles.Add(logFileInfo.FullName);
					}

					// Timestamped names sort chronologically as strings, so the oldest backups
					// come first and are deleted first.
					logFiles.Sort();

					// A failed delete is ignored but the entry is still removed from the list, so
					// the loop always ends.
					while (logFiles.Count > MaxLogFileBackups)
					{
						try
						{
							File.Delete(logFiles[0]);
						}
						catch (Exception)
						{
						}

						logFiles.RemoveAt(0);
					}
				}

				m_logFile = new FileInfo(LogFilePath);

				if (!m_logFile.Directory.Exists)
				{
					Directory.CreateDirectory(m_logFile.DirectoryName);
				}

				// FileMode.Create truncates any file still at this path; FileShare.Read lets other
				// readers view the log while it is open.
				m_ostrm = m_logFile.Open(FileMode.Create, FileAccess.Write, FileShare.Read);
				m_writer = new StreamWriter(m_ostrm);

				var headerText = new StringBuilder();

				headerText.Append("Timestamp");
				headerText.Append("|");
				headerText.Append("ThreadId");
				headerText.Append("|");
				headerText.Append("ModuleId");
				headerText.Append("|");
				headerText.Append("TraceLevel");
				headerText.Append("|");
				headerText.Append("Message");
				headerText.Append("|");
				headerText.Append("Exception");

				m_writer.WriteLine(headerText.ToString());
				m_writer.WriteLine(String.Empty);
				m_writer.Flush();
				// Without FastTrace the file is closed after every write and reopened in append
				// mode by Output, so no handle stays open between entries.
				if (!FastTrace) { Close(); }

				// reset the count
				m_count = 0;

				// output some basic trace info
				var entry = new TraceEntry
				{
					Timestamp = DateTime.UtcNow,
					ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
					ModuleId = 0,
					Level = TraceLevel.None,
					Message = "Log created at " + DateTime.UtcNow + " with TraceLevel " + TraceBase.DefaultLevel
				};

				Output(entry);

				var assembly = System.Reflection.Assembly.GetEntryAssembly();

				if (assembly == null)
				{
					assembly = System.Reflection.Assembly.GetExecutingAssembly();
				}

				var name = (assembly != null) ? assembly.FullName : "null";

				entry = new TraceEntry
				{
					Timestamp = DateTime.UtcNow,
					ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
					ModuleId = 0,
					Level = TraceLevel.None,
					Message = "Entry Assembly: " + name
				};

				Output(entry);

				// find the assembly of this listener.
				assembly = System.Reflection.Assembly.GetAssembly(GetType());

				name = (assembly != null) ? assembly.FullName : "null";

				entry = new TraceEntry
				{
					Timestamp = DateTime.UtcNow,
					ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
					ModuleId = 0,
					Level = TraceLevel.None,
					Message = "Stack Assembly: " + name
				};

				Output(entry);
			}

			// write module names to trace file.
			foreach (TraceEntry knownModule in TraceBase.GetKnownModules())
			{
				Output(knownModule);
			}
		}

		/// <summary>
		/// Tells the trace listener to write a single line.
		/// </summary>
		public void Output(TraceEntry entry)
		{
			// The lock is reentrant, so the call to Initialize from inside this lock on the same
			// thread does not deadlock.
			lock (m_lock)
			{
				// build entry using text delimited by vertical bars.
				var entryOutput = new StringBuilder();

				if (LocalTime)
				{
					// Timestamp is converted to local time only here; otherwise it is formatted as
					// stored.
					entryOutput.Append(entry.Timestamp.ToLocalTime().ToString(TimestampFormat));
				}
				else
				{
					entryOutput.Append(entry.Timestamp.ToString(TimestampFormat));
				}

				entryOutput.Append("|");
				entryOutput.Append(entry.ThreadId.ToString("0000"));
				entryOutput.Append("|");
				entryOutput.Append(entry.ModuleId.ToString("00"));
				entryOutput.Append("|");
				entryOutput.Append((int)entry.Level);
				entryOutput.Append("|");

				// A status code is shown in brackets only when it differs from Good.
				if (entry.StatusCode != (uint)StatusCodes.Good)
				{
					entryOutput.Append("[");
					entryOutput.Append(entry.StatusCode);
					entryOutput.Append("] ");
				}

				// format text.
				if (entry.Args == null || entry.Args.Length == 0)
				{
					entryOutput.Append(entry.Message);
				}
				else
				{
					// The message is used as a composite format string only when arguments are
					// given, so braces in plain messages are written literally.
					entryOutput.AppendFormat(CultureInfo.InvariantCulture, entry.Message, entry.Args);
				}

				// write exception.
				if (entry.Exception != null)
				{
					entryOutput.Append("|");
					entryOutput.Append(entry.Exception.GetType().Name);
					entryOutput.Append("|");
					entryOutput.Append(entry.Exception.Message);
				}

				// write entry to file.
				try
				{
					if (!FastTrace)
					{
						// Each write reopens the file in append mode, and the finally block closes
						// it even if the write throws.
						m_ostrm = m_logFile.Open(FileMode.Append, FileAccess.Write, FileShare.Read);
						m_writer = new StreamWriter(m_ostrm);
					}
					m_writer.WriteLine(entryOutput.ToString());
					m_writer.Flush();
				}
				finally
				{
					if (!FastTrace)
					{
						Close();
					}
				}

				m_count++;

				// check if the number of logs needs to be cleaned up,
				if (m_count >= 100 && MaxEntriesPerLog > 0 && m_count >= MaxEntriesPerLog)
				{
					Initialize();
				}
			}
		}

		public void Close()
		{
			lock (m_lock)
			{
				// close the file.
				if (m_writer != null)
				{
					m_writer.Close();
					m_writer = null;
				}

				// close the file.
				if (m_ostrm != null)
				{
					m_ostrm.Close();
					m_ostrm = null;
				}
			}
		}


		/// <summary>
		/// Cleans up any resources used by the trace listener.
		/// </summary>
		public void Dispose()
		{
			// Only the writer is disposed here; m_ostrm is left as it is.
			if (m_writer != null)
			{
				m_writer.Dispose();
				m_writer = null;
			}
		}
		#endregion
	}
}
