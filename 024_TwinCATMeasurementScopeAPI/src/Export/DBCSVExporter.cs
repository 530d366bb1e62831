/*
 * Exports scope channel data to CSV in a database-server layout. InitFileStream disposes any
 * earlier temp files and creates one per channel: an XY, array or plain variant. WriteHeader then
 * writes two header rows that both list each channel's Name property, read from those temp files.
 * WriteHeader looks up Files by channel, so InitFileStream must run first for the same Channels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class DBCSVExporter
        : CSVExporter
    {
        public DBCSVExporter(ExportConfiguration ExportKonfig, TwinCAT.Scope2.ScopeClient.TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
        }

        /// <summary>
        /// Writes the CSV file header.
        /// </summary>
        /// <param name="writer">The csv file.</param>
        protected override void WriteHeader(StreamWriter writer)
        {
            writer.Write("#Header[#BigInt#]");
            writer.Write(Seperator);
            // Each channel cell is followed by the separator, so both header rows end with a
            // trailing separator.
            foreach (Channel c in Channels)
            {
                CSVTempFile file = this.Files[c];
                writer.Write(file.GetProperty(TwinCAT.Scope2.Communications.HeaderKonfig.Name));
                writer.Write(Seperator);
            }
            writer.WriteLine();
            writer.Write("Time");
            writer.Write(Seperator);
            foreach (Channel c in Channels)
            {
                CSVTempFile file = this.Files[c];
                writer.Write(file.GetProperty(TwinCAT.Scope2.Communications.HeaderKonfig.Name));
                writer.Write(Seperator);
            }
            writer.WriteLine();
        }
        /// <summary>
        /// Inits the file stream.
        /// </summary>
        protected override void InitFileStream()
        {
            // Resetting the ready count and disposing the old temp files lets a repeated init
            // start from a clean state.
            ChannelsReady = 0;
            lastTempFile = null;
            if (this.Files != null)
            {
                foreach (KeyValuePair<Channel, CSVTempFile> kv in this.Files)
                {
                    kv.Value.Dispose();
                }
                this.Files.Clear();
            }
            this.Files = new System.Collections.Concurrent.ConcurrentDictionary<Channel, CSVTempFile>();
            foreach (Channel c in Channels)
            {
                CSVTempFile tmpfile;
                // Channels with exactly two acquisitions are checked before the array test, so
                // such a channel always gets the XY temp file.
                if (c.ContainedAcquisitions.Count() == 2)
                {
                    // Files.Count grows after each add, so the temp files get indices 0, 1, 2 in
                    // channel order.
                    tmpfile = new DBServerXYCSVTempFile(c, this.DirectoryName, this.Files.Count, this.Seperator, this.nfi, this.ScaleValues, false, 0, this.TraceSource);
                }
                else if (IsArrayChannel(c))
                {
                    tmpfile = new DbServerArrayCSVTempFile(c, this.DirectoryName, this.Files.Count, this.Seperator, this.nfi, this.ScaleValues, false, 0, this.TraceSource);
                }
                else
                {
                    tmpfile = new DBServerCSVTempFile(c, this.DirectoryName, this.Files.Count, this.Seperator, this.nfi, this.ScaleValues, false, 0, this.TraceSource);
                }
                tmpfile.FinishedChanged += new EventHandler(File_FinishedChanged);
                // TryAdd fails only for a channel already present, and the throw leaves earlier
                // temp files in Files.
                if (!this.Files.TryAdd(c, tmpfile))
                {
                    throw new Exception("Error on creating temp Files");
                }
                // After the loop this holds the last channel's temp file, or null if there are no
                // channels.
                this.lastTempFile = tmpfile;
            }
        }
    }
}
