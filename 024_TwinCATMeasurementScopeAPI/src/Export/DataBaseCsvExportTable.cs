using System.Collections.Generic;
using System.IO;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using System;
using System.Globalization;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Writes a CSV data table to a file.
    /// </summary>
    internal class DataBaseCsvExportTable : DataBaseExportTable
    {
        #region Private Fields

        /// <summary>
        /// The file path.
        /// </summary>
        readonly string FilePath;

        /// <summary>
        /// The <see cref="FileStream"/> used to create the file.
        /// </summary>
        FileStream stream;

        /// <summary>
        /// The <see cref="StreamWriter"/> used to write into the file.
        /// </summary>
        StreamWriter writer;

        /// <summary>
        /// Gets the column angmes.
        /// </summary>
        readonly List<string> ColumnNames;

        /// <summary>
        /// Gets the column data types.
        /// </summary>
        readonly List<Scope2DataType> DataTypes;

        /// <summary>
        /// Marker that opens the first header line, ahead of the column type tags.
        /// </summary>
        const string Header = "#Header";

        /// <summary>
        /// Field separator for both header lines and every data row.
        /// </summary>
        const char Seperator = ';';

        /// <summary>
        /// Forces "." as decimal separator so floats do not use the current culture's comma, which
        /// would clash with the ';' separator only in locales where the comma is not used, but
        /// would still change the file format between machines.
        /// </summary>
        private readonly NumberFormatInfo nfi;
        #endregion

        #region Contructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseCsvExportTable"/> class.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <param name="DisplayGroups">The display group.</param>
        /// <param name="Channels">The channels.</param>
        /// <param name="Indicees">The indicees.</param>
        /// <param name="FilePath">The file path.</param>
        /// <param name="ColumnNames">The column names.</param>
        /// <param name="DataTypes">The data types.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Depth Export table need DisplayGroup.
        /// or
        /// Indicees.
        /// </exception>
        public DataBaseCsvExportTable(long StartTime, long EndTime, List<Tuple<DisplayGroup, System.Threading.AutoResetEvent, int>> DisplayGroups, List<ClientChannel> Channels, List<int> Indicees,
            string FilePath, List<string> ColumnNames, List<Scope2DataType> DataTypes)
            : base(StartTime, EndTime, DisplayGroups, Channels, Indicees)
        {
            this.ColumnNames = ColumnNames;
            this.DataTypes = DataTypes;
            this.FilePath = FilePath;
            // Only the decimal separator is set; other number formatting comes from the invariant
            // defaults of a fresh NumberFormatInfo.
            this.nfi = new NumberFormatInfo {NumberDecimalSeparator = @"."};
        }
        #endregion

        protected internal override void StartExport()
        {
            // Sets the block length used by the base class before export starts.
            this.BlockTime = 5000000;
            // File.Create overwrites an existing file at this path.
            stream = File.Create(FilePath);
            writer = new StreamWriter(stream);
            // The header must be written before base.StartExport, because the base starts
            // producing blocks that call Write.
            WriteHeader();
            base.StartExport();
        }

        /// <summary>
        /// Writes the specified block.
        /// </summary>
        /// <param name="Block">The block.</param>
        protected override void Write(DataBaseExportBlock Block)
        {
            foreach (object[] objRow in Block.Rows)
            {
                // Each row begins with a line break, so the second header line is ended here and
                // the file never ends with a trailing newline.
                writer.WriteLine();
                bool firstCol = true;
                foreach (object objCell in objRow)
                {
                    if (!firstCol)
                    {
                        writer.Write(Seperator);
                    } else
                    {
                        firstCol = false;
                    }
                    // Cells are written as they are; a value containing ';' or a line break is not
                    // quoted or escaped.
                    WriteValue(objCell);
                }
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="T:System.Object" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Indicating whether managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Guards against disposing twice, since the finalizer also calls Dispose.
            if (disposed) return;
            base.Dispose(disposing);

            if (writer != null)
            {
                // The writer is disposed before the stream so buffered text is flushed into the
                // file first.
                writer.Dispose();
                writer = null;
            }

            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// Maps a scope data type to the column type tag used in the first header line; unknown
        /// types give an empty tag, which still keeps the column position.
        /// </summary>
        private string GetDataTypeTag(Scope2DataType DataType)
        {
            switch (DataType)
            {                 
                case Scope2DataType.BIT: return "[#Bit#]";
                case Scope2DataType.INT16:
                // Signed 8 and 16 bit values share one tag.
                case Scope2DataType.INT8: return "[#SmallInt#]";
                case Scope2DataType.INT32:
                // UINT16 needs a wider signed type, so it shares the 32 bit tag.
                case Scope2DataType.UINT16: return "[#Integer#]";
                case Scope2DataType.INT64:   
                case Scope2DataType.UINT32: 
                // UINT32 needs a 64 bit signed type; UINT64 also maps here even though its values
                // above the signed 64 bit range do not fit.
                case Scope2DataType.UINT64: return "[#BigInt#]";
                case Scope2DataType.UINT8:
                // BIT_ARRAY_8 is written as one unsigned byte column.
                case Scope2DataType.BIT_ARRAY_8: return "[#TinyInt#]";
                case Scope2DataType.REAL32: return "[#Real#]";
                case Scope2DataType.REAL64: return "[#Float#]";
                case Scope2DataType.STRING_255: return "[#NVarChar_255#]";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Writes the header.
        /// </summary>
        private void WriteHeader()
        {
            //########## first line header for column types #################
            bool firstCol = true;
            // The type line starts with the marker directly followed by the first tag, with no
            // separator between them.
            writer.Write(Header);
            foreach (Scope2DataType type in DataTypes)
            {
                if (!firstCol)
                {
                    writer.Write(Seperator);
                }
                else
                {
                    firstCol = false;
                }
                writer.Write(GetDataTypeTag(type));
            }
            writer.WriteLine();

            //########## second header line for column name #################
            firstCol = true;
            // The name line has no marker, so its columns are offset by one compared with the type
            // line.
            foreach (string columnName in ColumnNames)
            {
                if (!firstCol)
                {
                    writer.Write(Seperator);
                }
                else
                {
                    firstCol = false;
                }
                writer.Write(columnName);
            }
        }
        /// <summary>
        /// Writes the value.
        /// </summary>
        /// <param name="value">The value.</param>
        private void WriteValue(object value)
        {
            // Booleans are written as 1 and 0 rather than True and False.
            if (value is System.Boolean)
            {
                if ((bool)value)
                {
                    writer.Write(@"1");
                }
                else
                {
                    writer.Write(@"0");
                }
            }
            else if (value is System.Single)
            {
                // "R" round-trip format keeps every significant digit, e.g. 0.1f is written as 0.1
                // and reads back to the same float.
                writer.Write(((float)value).ToString(@"R", nfi));
            }
            else if (value is System.Double)
            {
                writer.Write(((double)value).ToString(@"R", nfi));
            }
            else
            {
                // Other types use the current culture; a null value throws here.
                writer.Write(value.ToString());
            }
        }

        /// <summary>
        /// The finalizer releases the file handles only if Dispose was not called.
        /// </summary>
        ~DataBaseCsvExportTable()
        {
            Dispose(false);
        }
    }
}
