using System;
using System.IO;
using System.Reflection;
using System.Text;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.Utilities;
using System.Diagnostics;
using System.Threading;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// writes messages into a ring buffer log file
    /// </summary>
    internal class MessageLogger
    {
        /// <summary>
        /// SINGLETON pattern
        /// </summary>
        private static MessageLogger _instance = null;

        /// <summary>
        /// header size bytes
        /// </summary>
        const int _hdrSize = 500;

        /// <summary>
        /// message size bytes
        /// </summary>
        const int _msgSize = 500;

        /// <summary>
        /// file max. size bytes
        /// </summary>
        const int _fileSize = 5000000; // 5 MB

        /// <summary>
        /// message file name
        /// </summary>
        private string _fileName = null;

        /// <summary>
        /// synchronization of processes
        /// </summary>
        private EventWaitHandle _waitHandle;

        /// <summary>
        /// C'tor
        /// </summary>
        private MessageLogger()
        {
            try
            {
                // get message file path
                String strBootDir = "";
                // The path is built by plain concatenation, so the directory must already end with
                // a separator.
                if (TcReg.TryGetBootDir(out strBootDir))
                {
                    _fileName = strBootDir + "..\\..\\Functions\\Target-Browser\\TargetBrowser.log";
                }
                else
                {
                    String twinCATEnv = Environment.GetEnvironmentVariable("TWINCAT3DIR");
                    _fileName = twinCATEnv + "..\\Functions\\Target-Browser\\TargetBrowser.log";
                }
                // The named event is shared by every process that writes this file. It is created
                // signalled so the first WaitOne does not block.
                if (!EventWaitHandle.TryOpenExisting("90050F23-B8FB-4998-B762-10F55E813C5A", out _waitHandle))
                {
                    _waitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, "90050F23-B8FB-4998-B762-10F55E813C5A");
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// singleton instance
        /// </summary>
        public static MessageLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MessageLogger();
                }
                return _instance;
            }
        }

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// write header information
        /// </summary>
        static void WriteHeader(FileStream stream, ulong msgCount)
        {
            // allocate a buffer
            byte[] header = new byte[_hdrSize];
            // get assembly version number
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

            // end of line characters    
            header[header.Length - 2] = Convert.ToByte('\r');     // end of line 1
            header[header.Length - 1] = Convert.ToByte('\n');     // end of line 2

            // copy message count
            BitConverter.GetBytes(msgCount).CopyTo(header, 0);
            // copy dll version
            BitConverter.GetBytes(assemblyName.Version.Major).CopyTo(header, 8);
            BitConverter.GetBytes(assemblyName.Version.Minor).CopyTo(header, 12);
            BitConverter.GetBytes(assemblyName.Version.Build).CopyTo(header, 16);
            BitConverter.GetBytes(assemblyName.Version.Revision).CopyTo(header, 20);

            // write header at the beginning of the file
            stream.Position = 0;
            stream.Write(header, 0, _hdrSize);
        }

        /// <summary>
        /// reads the message count
        /// </summary>
        /// <param name="stream"></param>
        static UInt64 ReadMsgCount(FileStream stream)
        {
            // read header (message count;dll version)
            stream.Position = 0;
            byte[] header = new byte[8];
            // Only the 8-byte count is read back; the version bytes are never read.
            stream.Read(header, 0, 8);
            return BitConverter.ToUInt64(header, 0);
        }

        #endregion PRIVATE FUNCTIONS

        /// <summary>
        /// write a *message* into the log file
        /// </summary>
        /// <param name="msg"></param>
        public void WriteMessage(Message msg)
        {
            FileStream stream = null;
            // guard against parallel processing
            _waitHandle.WaitOne();
            try
            {
                stream = new FileStream(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                // Same value as _fileSize. The file is always kept at full length, so every slot
                // offset exists; a new file reads as zeros and starts with count 0.
                stream.SetLength(5000000);
                // read next message count
                ulong msgCount = ReadMsgCount(stream);

                // skip to next message slot
                stream.Position = _hdrSize + (long)(msgCount * _msgSize % (_fileSize - _hdrSize));
                // end of file reached?
                if (stream.Position + _msgSize > _fileSize)
                {
                    // Guard: a slot that would run past the end restarts at the first slot after
                    // the header.
                    stream.Position = _hdrSize; // skip to the top
                }

                // prepare message with eol characters
                String msgStr = msg.ToString(true, true);
                // Newlines are replaced so that each record stays one fixed line ending in CR LF.
                msgStr = msgStr.Replace(Environment.NewLine, "_");
                msgStr += String.Format(" (ProcId: {0})", Process.GetCurrentProcess().Id);
                // ASCII uses one byte per character, and non-ASCII characters become '?'.
                byte[] msgBuffer = Encoding.ASCII.GetBytes(msgStr);

                // write buffer
                byte[] buffer = new Byte[_msgSize];
                // end of line characters    
                buffer[buffer.Length - 2] = Convert.ToByte('\r');     // end of line 1
                buffer[buffer.Length - 1] = Convert.ToByte('\n');     // end of line 2
                // Longer text is cut to the slot size; shorter text leaves zero bytes before the
                // CR LF.
                Buffer.BlockCopy(msgBuffer, 0, buffer, 0, (msgBuffer.Length < _msgSize ? msgBuffer.Length : _msgSize));
                stream.Write(buffer, 0, _msgSize);

                // write new header information
                WriteHeader(stream, msgCount + 1);
            }
            catch(Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                // Set in finally so the other processes are released even when writing throws.
                _waitHandle.Set();
            }
        }
    }
}
