/*
 * Packs a path, a directory name and a command line into a fixed 780-byte request buffer, after
 * three leading 32-bit integers, using the ADS binary writer.
 */
using TwinCAT.Ads;
using System.IO;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// request to execute a new process on a target device (plcs,...)
    /// </summary>
    public class ExecuteTargetProcessOrder
    {
        string pathString;
        public string PathString
        {
            get
            {
                return pathString;
            }
        }
        string dirName;
        public string DirName
        {
            get
            {
                return dirName;
            }
        }
        string commandLine;
        public string CommandLine
        {
            get
            {
                return commandLine;
            }
        }
        byte[] data;
        public const int Buffersize = 780;
        public ExecuteTargetProcessOrder(string pathString, string dirName, string commandLine)
        {
            this.data = new byte[ExecuteTargetProcessOrder.Buffersize];
            this.pathString = pathString;
            this.dirName = dirName;
            this.commandLine = commandLine;
        }
        /// <summary>
        /// Returns the underlying buffer of the stream from ToStream, which is built over the
        /// 780-byte data array created in the constructor.
        /// </summary>
        public byte[] ToBuffer()
        {
            return ((MemoryStream)ToStream()).GetBuffer();
        }
        public AdsStream ToStream()
        {
            // Every call rewrites the same data array from position 0, so the result reflects the
            // current strings. Each string is written with its length plus one, and a null string
            // throws when its Length is read.
            AdsStream stream = new AdsStream(this.data);
            AdsBinaryWriter writer = new AdsBinaryWriter (stream);
            stream.Position =0;
            writer.Write(48);
            writer.Write(25);
            writer.Write(0);
            writer.WritePlcAnsiString(pathString, pathString.Length +1);
            writer.WritePlcAnsiString(dirName, dirName.Length +1);
            writer.WritePlcAnsiString(commandLine, commandLine.Length +1);

            return stream;
        }
    }
}
