/*
 * Writes measurement data in two ways: a DAT export built from a text header file plus one binary
 * data file per channel, and a set of native TDMS library calls declared for P/Invoke.
 * DatContainer ties a DatHeaderFile and a DatFile to one shared directory. Callers add numbered
 * header entries through DatHeader, create one DIAdemChannelDataFile per channel name and stream
 * 8-byte doubles into it, close those files, and write the header text with createDATHeaderFile.
 * Sample timestamps come from DIAdemData, whose static offset is shared by every sample object and
 * applied each time DblTimeStamp is read. Clear resets the in-memory state, and Delete removes
 * files already written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TwinCAT.Scope2.Export.Diadem
{
    /// <summary>
    /// Holds P/Invoke declarations for the native TDMS library, plus the names and enums used with
    /// them. Every DDC_ function returns an int status that maps onto E_TDMSError, where 0 means
    /// success. New objects come back through a ref IntPtr handle that later calls take as their
    /// first argument: the file handle feeds DDC_AddChannelGroup, and the group handle feeds
    /// DDC_AddChannel.
    /// </summary>
    public class CommonTdms
    {
        /// <summary>
        /// These string constants are property names that can be passed as the name argument of the
        /// Create/Set property calls below.
        /// </summary>
        public const string DDC_NAME = "name";

        public const string DDC_DESCRIPTION = "description";

        /// <summary>
        /// Names for file-level properties.
        /// </summary>
        public const string DDC_FILE_TITLE = "title";
        public const string DDC_FILE_AUTHOR = "author";
        public const string DDC_FILE_DATETIME = "datetime";

        /// <summary>
        /// Names for channel-level properties.
        /// </summary>
        public const string DDC_CHANNEL_UNIT_STRING = "unit_string";
        public const string DDC_CHANNEL_MINIMUM = "minimum";
        public const string DDC_CHANNEL_MAXIMUM = "maximum";

        /// <summary>
        /// Creates a file and writes its handle into DDCFileHandle. With CharSet.Ansi, every string
        /// is marshalled in the current ANSI code page, so characters outside that code page do not
        /// survive the call.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFile(
            string filePath,
            string fileType,
            string name,
            string description,
            string title,
            string author,
            ref System.IntPtr DDCFileHandle);

        /// <summary>
        /// Adds a group under an open file handle, and the new group handle comes back through the
        /// ref argument.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AddChannelGroup(
            System.IntPtr hfile,
            string name,
            string description,
            ref System.IntPtr DDCChannelGroupHandle);

        /// <summary>
        /// The dataType value is passed to the native side as its integer, so the numbers in
        /// DDCDataType must match what the library expects.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AddChannel(
            System.IntPtr hChannelGroup,
            CommonTdms.DDCDataType dataType,
            string name,
            string description,
            string unitString,
            ref System.IntPtr DDCChannelHandle);

        /// <summary>
        /// These overloads all share one C# name, and EntryPoint binds each one to a native
        /// function for a single value type. The C# argument type picks the native function:
        /// passing 5 calls the Int32 variant and passing 5.0 calls the Double variant, so a literal
        /// must have the intended type.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateFilePropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateFileProperty(
            System.IntPtr hFile,
            string name,
            string value);

        /// <summary>
        /// Same overload scheme as the file properties, applied to a channel group handle.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelGroupPropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            string value);

        /// <summary>
        /// Same overload scheme, applied to a channel handle.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_CreateChannelPropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_CreateChannelProperty(
            System.IntPtr hChannel,
            string name,
            string value);

        /// <summary>
        /// Set variants with the same type-to-entry-point mapping as the Create variants above.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetFilePropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFileProperty(
            System.IntPtr hFile,
            string name,
            string value);

        /// <summary>
        /// Takes a timestamp split into ushort date and time parts, with milliseconds as a double
        /// so fractions can be carried.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetFilePropertyTimestampComponents(
            System.IntPtr hFile,
            string name,
            ushort year,
            ushort month,
            ushort day,
            ushort hour,
            ushort minute,
            ushort second,
            double milliscond);

        /// <summary>
        /// Set variants for channel group properties, selected by argument type.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelGroupPropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelGroupProperty(
            System.IntPtr hChannelGroup,
            string name,
            string value);

        /// <summary>
        /// Set variants for channel properties, selected by argument type.
        /// </summary>
        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyUInt8", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            byte value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyInt16", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            short value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyInt32", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            int value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyFloat", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            float value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyDouble", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            double value);

        [DllImport("nilibddc.dll", EntryPoint = "DDC_SetChannelPropertyString", CharSet = CharSet.Ansi)]
        public static extern int DDC_SetChannelProperty(
            System.IntPtr hChannel,
            string name,
            string value);

        /// <summary>
        /// numberOfValues tells the native side how many elements to read from values, so it must
        /// not exceed the array length.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesString(
            System.IntPtr hChannel,
            string[] values,
            int numberOfValues);

        /// <summary>
        /// Each Append function matches one DDCDataType, and the channel must have been added with
        /// that type.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesUInt8(
            System.IntPtr hChannel,
            byte[] values,
            int numberOfValues);

        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesFloat(
            System.IntPtr hChannel,
            float[] values,
            int numberOfValues);

        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesDouble(
            System.IntPtr hChannel,
            double[] values,
            int numberOfValues);

        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesInt16(
            System.IntPtr hChannel,
            short[] values,
            int numberOfValues);

        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesInt32(
            System.IntPtr hChannel,
            int[] values,
            int numberOfValues);

        /// <summary>
        /// The seven arrays are parallel: element i of each array together forms timestamp i, and
        /// numValues elements are read from every array.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_AppendDataValuesTimestampComponents(
            System.IntPtr hChannel,
            uint[] year,
            uint[] month,
            uint[] day,
            uint[] hour,
            uint[] minute,
            uint[] second,
            double[] milliSecond,
            int numValues);

        /// <summary>
        /// Saves the file behind the handle; DDC_CloseFile is a separate call.
        /// </summary>
        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_SaveFile(System.IntPtr hfile);

        [DllImport("nilibddc.dll", CharSet = CharSet.Ansi)]
        public static extern int DDC_CloseFile(System.IntPtr hfile);

        /// <summary>
        /// This Win32 call adds a directory to the DLL search path. The native DLL loads on the
        /// first DDC_ call, so this must run before that call for the directory to count. On false,
        /// Marshal.GetLastWin32Error gives the reason because SetLastError is true.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// The values are not in sequence, because each one is the numeric code passed across to
        /// the native library.
        /// </summary>
        public enum DDCDataType
        {
            DDC_UInt8 = 5,
            DDC_Int16 = 2,
            DDC_Int32 = 3,
            DDC_Float = 9,
            DDC_Double = 10,
            DDC_String = 23,
            DDC_Timestamp = 30, // 0x0000001E
        }

        /// <summary>
        /// The negative status codes returned by the DDC_ calls. DDC_ErrorBegin and DDC_ErrorEnd
        /// share their values with the first and last real codes, so they mark the range -6229 to
        /// -6201.
        /// </summary>
        public enum E_TDMSError
        {
            DDC_NoError = 0,
            DDC_ErrorBegin = -6201, // 0xFFFFE707
            DDC_OutOfMemory = -6201, // 0xFFFFE707
            DDC_InvalidArgument = -6202, // 0xFFFFE706
            DDC_InvalidDataType = -6203, // 0xFFFFE705
            DDC_UnexpectedError = -6204, // 0xFFFFE704
            DDC_UsiCouldNotBeLoaded = -6205, // 0xFFFFE703
            DDC_InvalidFileHandle = -6206, // 0xFFFFE702
            DDC_InvalidChannelGroupHandle = -6207, // 0xFFFFE701
            DDC_InvalidChannelHandle = -6208, // 0xFFFFE700
            DDC_FileDoesNotExist = -6209, // 0xFFFFE6FF
            DDC_CannotWriteToReadOnlyFile = -6210, // 0xFFFFE6FE
            DDC_StorageCouldNotBeOpened = -6211, // 0xFFFFE6FD
            DDC_FileAlreadyExists = -6212, // 0xFFFFE6FC
            DDC_PropertyDoesNotExist = -6213, // 0xFFFFE6FB
            DDC_PropertyDoesNotContainData = -6214, // 0xFFFFE6FA
            DDC_PropertyIsNotAScalar = -6215, // 0xFFFFE6F9
            DDC_DataObjectTypeNotFound = -6216, // 0xFFFFE6F8
            DDC_NotImplemented = -6217, // 0xFFFFE6F7
            DDC_CouldNotSaveFile = -6218, // 0xFFFFE6F6
            DDC_MaximumNumberOfDataValuesExceeded = -6219, // 0xFFFFE6F5
            DDC_InvalidChannelName = -6220, // 0xFFFFE6F4
            DDC_DuplicateChannelName = -6221, // 0xFFFFE6F3
            DDC_DataTypeNotSupported = -6222, // 0xFFFFE6F2
            DDC_FileAccessDenied = -6224, // 0xFFFFE6F0
            DDC_InvalidTimeValue = -6225, // 0xFFFFE6EF
            DDC_ReplaceNotSupportedForSavedTDMSData = -6226, // 0xFFFFE6EE
            DDC_PropertyDataTypeMismatch = -6227, // 0xFFFFE6ED
            DDC_ChannelDataTypeMismatch = -6228, // 0xFFFFE6EC
            Invalid_NodeType = -6229, // 0xFFFFE6EB
            DDC_ErrorEnd = -6229, // 0xFFFFE6EB
        }
    }

    /// <summary>
    /// Groups the header writer and the data file set under one directory path, which is passed
    /// unchanged to both.
    /// </summary>
    public class DatContainer
    {
        private DatHeaderFile _DATHeaderFile;
        private DatFile _DATDataFile;
        private string _sPath = string.Empty;

        public DatContainer(string sPath)
        {
            this._DATHeaderFile = new DatHeaderFile(sPath);
            this._DATDataFile = new DatFile(sPath);
            this._sPath = sPath;
        }

        public DatHeaderFile DATHeaderFile
        {
            get
            {
                return this._DATHeaderFile;
            }
        }

        public DatFile DATDataFile
        {
            get
            {
                return this._DATDataFile;
            }
        }

        public string sPath
        {
            get
            {
                return this._sPath;
            }
        }

        /// <summary>
        /// Empties the general header, the entries of each channel header, and then the channel
        /// header dictionary itself. Channel entries are cleared before the dictionary so that any
        /// header objects still held elsewhere are left empty too. The data file list is only
        /// emptied, and no file is closed here.
        /// </summary>
        public void Clear()
        {
            this._DATHeaderFile.DATGeneralHeader.clearHeaderEntries();
            foreach (KeyValuePair<string, DatChannelHeader> datChannelHeader in this._DATHeaderFile.DATChannelHeader)
                datChannelHeader.Value.clearHeaderEntries();
            this._DATHeaderFile.DATChannelHeader.Clear();
            this._DATDataFile.Clear();
        }

        /// <summary>
        /// Deletes the channel data files first and then the header file. The header file is
        /// removed only if createDATHeaderFile has already set its path.
        /// </summary>
        public void Delete()
        {
            this._DATDataFile.Delete();
            this._DATHeaderFile.Delete();
        }
    }

    /// <summary>
    /// Builds the text header: one global block of general entries, followed by one block per
    /// channel header.
    /// </summary>
    public class DatHeaderFile
    {
        /// <summary>
        /// Set only by createDATHeaderFile; Delete does nothing while this is still null.
        /// </summary>
        private string _fullPath;
        private string _sPath = string.Empty;
        private DatGeneralHeader GeneralHeader = new DatGeneralHeader();
        /// <summary>
        /// Keyed by a caller-chosen string, and filled by callers through the DATChannelHeader
        /// property.
        /// </summary>
        private Dictionary<string, DatChannelHeader> ChannelHeaderList = new Dictionary<string, DatChannelHeader>();

        public DatHeaderFile(string sPath)
        {
            this._sPath = sPath;
        }

        /// <summary>
        /// Writes the header file into the container directory, replacing any file of the same
        /// name.
        /// </summary>
        public void createDATHeaderFile(string sFileName)
        {
            FileStream fileStream = (FileStream)null;
            StreamWriter streamWriter = (StreamWriter)null;
            try
            {
                string path = string.Empty;
                // The extension check ignores case: "run.DAT" and "run.dat" are kept as they are,
                // and "run" becomes "run.dat".
                path = sFileName.ToUpper().EndsWith(".DAT") ? Path.Combine(this._sPath, sFileName) : Path.Combine(this._sPath, sFileName + ".dat");
                this._fullPath = path;
                fileStream = File.Open(path, FileMode.Create);
                streamWriter = new StreamWriter((Stream)fileStream);
                // A fixed first line, followed by a blank line, comes before the header blocks.
                streamWriter.WriteLine("DIAEXTENDED {@:ENGLISH");
                streamWriter.WriteLine("");
                // The channel blocks are written inside this check as well, after the global
                // block.
                if (this.GeneralHeader != null)
                {
                    streamWriter.WriteLine("#BEGINGLOBALHEADER");
                    // Each entry becomes one line "code,value", where format "D" writes the enum
                    // as its number: e200_ChannelName with "Temp" gives "200,Temp". Entries keep
                    // the order in which they were added.
                    foreach (DatHeader.ST_HeaderEntry headerEntry in this.GeneralHeader.HeaderEntries)
                        streamWriter.WriteLine(string.Format("{0},{1}", (object)Enum.Format(typeof(DatHeader.E_HeaderEntryType), (object)headerEntry.eType, "D"), (object)headerEntry.sValue));
                    streamWriter.WriteLine("#ENDGLOBALHEADER");
                    // Each channel header gets its own BEGIN/END block, with a blank line in front
                    // of it.
                    foreach (KeyValuePair<string, DatChannelHeader> channelHeader in this.ChannelHeaderList)
                    {
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("#BEGINCHANNELHEADER");
                        foreach (DatHeader.ST_HeaderEntry headerEntry in channelHeader.Value.HeaderEntries)
                            streamWriter.WriteLine(string.Format("{0},{1}", (object)Enum.Format(typeof(DatHeader.E_HeaderEntryType), (object)headerEntry.eType, "D"), (object)headerEntry.sValue));
                        streamWriter.WriteLine("#ENDCHANNELHEADER");
                    }
                }
            }
            finally
            {
                // Closing the writer also flushes buffered text to the file. The separate stream
                // close is harmless if the writer has already closed the stream.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                    streamWriter.Dispose();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        public DatGeneralHeader DATGeneralHeader
        {
            get
            {
                return this.GeneralHeader;
            }
        }

        public Dictionary<string, DatChannelHeader> DATChannelHeader
        {
            get
            {
                return this.ChannelHeaderList;
            }
        }

        /// <summary>
        /// Removes the written header file if one exists, and is silent when nothing was written or
        /// the file is already gone.
        /// </summary>
        internal void Delete()
        {
            if (string.IsNullOrEmpty(this._fullPath))
                return;
            FileInfo fileInfo = new FileInfo(this._fullPath);
            if (!fileInfo.Exists)
                return;
            fileInfo.Delete();
        }
    }

    /// <summary>
    /// An ordered list of (type code, text) entries. Numbers are turned into text here, so every
    /// entry is stored as a string.
    /// </summary>
    public class DatHeader
    {
        /// <summary>
        /// Starts with capacity 0; addHeaderEntry and clearHeaderEntries adjust the capacity
        /// directly.
        /// </summary>
        private List<DatHeader.ST_HeaderEntry> EntryList = new List<DatHeader.ST_HeaderEntry>(0);

        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, float fEntry)
        {
            // ToString follows the current culture, so a comma decimal mark is changed to a dot:
            // 1.5 written as "1,5" is stored as "1.5". The double overload works the same way.
            this.addHeaderEntry(eEntryType, fEntry.ToString().Replace(",", "."));
        }

        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, double fEntry)
        {
            this.addHeaderEntry(eEntryType, fEntry.ToString().Replace(",", "."));
        }

        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, int nEntry)
        {
            this.addHeaderEntry(eEntryType, nEntry.ToString());
        }

        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, long nEntry)
        {
            this.addHeaderEntry(eEntryType, nEntry.ToString());
        }

        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, uint nEntry)
        {
            this.addHeaderEntry(eEntryType, nEntry.ToString());
        }

        /// <summary>
        /// Duplicates are allowed, since adding the same type twice stores two entries and both get
        /// written.
        /// </summary>
        public void addHeaderEntry(DatHeader.E_HeaderEntryType eEntryType, string sEntry)
        {
            // Raises the capacity by one before each Add.
            ++this.EntryList.Capacity;
            this.EntryList.Add(new DatHeader.ST_HeaderEntry(eEntryType, sEntry));
        }

        /// <summary>
        /// Reports whether at least one entry has the given type, which is useful to avoid adding
        /// an entry twice.
        /// </summary>
        public bool containsHeaderEntry(DatHeader.E_HeaderEntryType eEntryType)
        {
            return this.EntryList.Any<DatHeader.ST_HeaderEntry>((Func<DatHeader.ST_HeaderEntry, bool>)(elem => elem.eType == eEntryType));
        }

        /// <summary>
        /// Clears the entries and sets the capacity back to 0.
        /// </summary>
        public void clearHeaderEntries()
        {
            this.EntryList.Clear();
            this.EntryList.Capacity = 0;
        }

        /// <summary>
        /// Returns a copy of the entries, so changes to the returned array do not reach the list.
        /// </summary>
        public DatHeader.ST_HeaderEntry[] HeaderEntries
        {
            get
            {
                return this.EntryList.ToArray();
            }
        }

        /// <summary>
        /// Orders entries by their numeric type code. Any exception leads to 0, which means the two
        /// entries count as equal.
        /// </summary>
        private int compareHeaderEntryByType(DatHeader.ST_HeaderEntry x, DatHeader.ST_HeaderEntry y)
        {
            int result;
            try
            {
                result = (int)x.eType;
                result = result.CompareTo((int)y.eType);
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Each value is the numeric code that createDATHeaderFile writes in front of the comma.
        /// </summary>
        public enum E_HeaderEntryType
        {
            e1_DataSetKeyword = 1,
            e2_DataSetRevisionNr = 2,
            e101_DataSetDescription = 101, // 0x00000065
            e102_DataSetComment = 102, // 0x00000066
            e103_DataSetPerson = 103, // 0x00000067
            e104_DataSetDate = 104, // 0x00000068
            e105_DataSetTime = 105, // 0x00000069
            e106_Description = 106, // 0x0000006A
            e110_TimeFormat = 110, // 0x0000006E
            e111_NoValuesValue = 111, // 0x0000006F
            e112_HighLowByteChange = 112, // 0x00000070
            e130_Reserve1 = 130, // 0x00000082
            e131_Reserve2 = 131, // 0x00000083
            e132_Reserve3 = 132, // 0x00000084
            e133_Reserve4 = 133, // 0x00000085
            e200_ChannelName = 200, // 0x000000C8
            e201_ChannelComment = 201, // 0x000000C9
            e202_ChannelUnit = 202, // 0x000000CA
            e210_ChannelType = 210, // 0x000000D2
            e211_FileBinding = 211, // 0x000000D3
            e213_StoringMode = 213, // 0x000000D5
            e214_DataType = 214, // 0x000000D6
            e215_BitMasking = 215, // 0x000000D7
            e220_ValueCount = 220, // 0x000000DC
            e221_FirstValuePointer = 221, // 0x000000DD
            e222_Offset = 222, // 0x000000DE
            e223_ASCIILocalPointer = 223, // 0x000000DF
            e230_ASCIISeparatorChr = 230, // 0x000000E6
            e231_ASCIIDecimalChr = 231, // 0x000000E7
            e232_ASCIIExponentialChr = 232, // 0x000000E8
            e240_StartValue = 240, // 0x000000F0
            e241_StepValue = 241, // 0x000000F1
            e250_MinimumValue = 250, // 0x000000FA
            e251_MaximumValue = 251, // 0x000000FB
            e252_NoValueKeyword = 252, // 0x000000FC
            e253_MonotonyKeyword = 253, // 0x000000FD
            e254_NoValueValue = 254, // 0x000000FE
            e260_DataInterfaceDisplay = 260, // 0x00000104
        }

        /// <summary>
        /// One header line, holding the entry type and its already formatted text value.
        /// </summary>
        public struct ST_HeaderEntry
        {
            public DatHeader.E_HeaderEntryType eType;
            public string sValue;

            public ST_HeaderEntry(DatHeader.E_HeaderEntryType _eType, string _sValue)
            {
                this.eType = _eType;
                this.sValue = _sValue;
            }
        }
    }

    public class DatGeneralHeader : DatHeader
    {
    }

    /// <summary>
    /// Carries extra per-channel data next to the inherited entries. These properties are only
    /// stored here and are not written by createDATHeaderFile.
    /// </summary>
    public class DatChannelHeader : DatHeader
    {
        private string _sChannelName = string.Empty;
        private bool _isTimeHeader = false;

        public string FileName { get; set; } = string.Empty;

        public string sChannelName
        {
            get
            {
                return this._sChannelName;
            }
            set
            {
                this._sChannelName = value;
            }
        }

        public bool isTimeHeader
        {
            get
            {
                return this._isTimeHeader;
            }
            set
            {
                this._isTimeHeader = value;
            }
        }
    }

    /// <summary>
    /// Maps channel names to their open binary data files, all placed in one directory.
    /// </summary>
    public class DatFile
    {
        private string _sPath = string.Empty;
        private Dictionary<string, DIAdemChannelDataFile> ChannelDataFileList = new Dictionary<string, DIAdemChannelDataFile>();

        public DatFile(string sPath)
        {
            this._sPath = sPath;
        }

        public bool DIAdemChannelDataFileExist(string sChannelName)
        {
            return this.ChannelDataFileList.ContainsKey(sChannelName);
        }

        /// <summary>
        /// The file is created on disk right away. Dictionary.Add throws ArgumentException if the
        /// channel name is already present, so check DIAdemChannelDataFileExist first.
        /// </summary>
        public void CreateDIAdemDATChannelDataFile(string sChannelName, string sFileName, string sExtension)
        {
            this.ChannelDataFileList.Add(sChannelName, new DIAdemChannelDataFile(this._sPath, sChannelName, sFileName, sExtension));
        }

        /// <summary>
        /// Returns null rather than throwing when the channel is unknown.
        /// </summary>
        public DIAdemChannelDataFile getDIAdemChannelDataFile(string sChannelName)
        {
            return this.ChannelDataFileList.ContainsKey(sChannelName) ? this.ChannelDataFileList[sChannelName] : (DIAdemChannelDataFile)null;
        }

        /// <summary>
        /// Only forgets the entries; the files stay open and on disk unless Close or Delete was
        /// called first.
        /// </summary>
        public void Clear()
        {
            this.ChannelDataFileList.Clear();
        }

        /// <summary>
        /// Closes each channel file, and calling it again is allowed because each file's Close
        /// checks whether it is already closed.
        /// </summary>
        public void Close()
        {
            foreach (KeyValuePair<string, DIAdemChannelDataFile> channelDataFile in this.ChannelDataFileList)
                channelDataFile.Value.Close();
        }

        /// <summary>
        /// Closes and removes each channel file that is still in the list.
        /// </summary>
        internal void Delete()
        {
            foreach (DIAdemChannelDataFile channelDataFile in this.ChannelDataFileList.Values)
                channelDataFile.Delete();
        }
    }

    /// <summary>
    /// One binary file per channel, holding 8-byte doubles written back to back in BinaryWriter's
    /// little-endian layout.
    /// </summary>
    public class DIAdemChannelDataFile
    {
        private string _fullPath;
        /// <summary>
        /// Counts write calls, not doubles written. An array write adds 1 no matter how many values
        /// it writes.
        /// </summary>
        private uint _nValueCount;
        private Stream writeStream;
        private BinaryWriter DataFileWriter;
        private bool _closed;
        private string _sChannelName = string.Empty;

        public DIAdemChannelDataFile(string sPath, string sChannelName, string sFileName, string sExtension)
        {
            // The name is the file name, a dot, and the extension: "ch1" and "r64" give "ch1.r64".
            this._fullPath = Path.Combine(sPath, string.Format("{0}.{1}", (object)sFileName, (object)sExtension));
            // FileMode.Create replaces an existing file of the same name, and the handle stays
            // open until Close.
            this.writeStream = (Stream)new FileStream(this._fullPath, FileMode.Create);
            // The ASCII encoding only matters for string writes, and only doubles are written
            // here.
            this.DataFileWriter = new BinaryWriter(this.writeStream, Encoding.ASCII);
            this._sChannelName = sChannelName;
        }

        /// <summary>
        /// Each call writes one record: 16 bytes (timestamp, then value) when addTimestamp is true,
        /// or 8 bytes for the value alone. Mixing both modes in one file gives records of different
        /// sizes. Writing after Close throws ObjectDisposedException.
        /// </summary>
        public void WriteChannelData(DIAdemChannelData channelData, bool addTimestamp = true)
        {
            ++this._nValueCount;
            if (addTimestamp)
            {
                this.DataFileWriter.Write(channelData.DblTimeStamp);
            }
            this.DataFileWriter.Write(channelData.dblValue);
        }

        /// <summary>
        /// Writes the optional timestamp and then every element of DblValues, so one record is 8 ×
        /// (count + 1) bytes with a timestamp.
        /// </summary>
        public void WriteArrayChannelData(DIAdemArrayChannelValue channelData, bool addTimestamp)
        {
            ++this._nValueCount;
            if (addTimestamp)
                this.DataFileWriter.Write(channelData.DblTimeStamp);
            foreach (double value in channelData.DblValues)
                this.DataFileWriter.Write(value);
        }

        /// <summary>
        /// The _closed flag makes repeated calls do nothing. The writer is flushed before closing
        /// so buffered doubles reach the file.
        /// </summary>
        public void Close()
        {
            if (this._closed)
                return;
            this.DataFileWriter.Flush();
            this.DataFileWriter.Close();
            this.writeStream.Close();
            this.writeStream.Dispose();
            this._closed = true;
        }

        public uint nValueCount
        {
            get
            {
                return this._nValueCount;
            }
        }

        public string sChannelName
        {
            get
            {
                return this._sChannelName;
            }
        }

        /// <summary>
        /// Does nothing if no path was set.
        /// </summary>
        public void Delete()
        {
            if (this._fullPath == null)
                return;
            // Close runs before deleting so the open handle does not block the delete. Close does
            // nothing if the file is already closed, so Delete after Close is allowed.
            this.Close();
            FileInfo fileInfo = new FileInfo(this._fullPath);
            if (!fileInfo.Exists)
                return;
            fileInfo.Delete();
        }
    }

    /// <summary>
    /// Base class for samples that store a raw long timestamp. The timestamp is turned into seconds
    /// when read, using one offset shared by every instance.
    /// </summary>
    public abstract class DIAdemData
    {
        /// <summary>
        /// Static, so a change here affects every sample, including samples created earlier.
        /// </summary>
        private static int utcTimeOffset = 0;
        protected long _TimeStamp;

        public static int UTCTimeOffset
        {
            get
            {
                return DIAdemData.utcTimeOffset;
            }
            set
            {
                // Setting the same value again skips recomputing TimeOffSet.
                if (value == DIAdemData.utcTimeOffset)
                    return;
                DIAdemData.utcTimeOffset = value;
                DIAdemData.OnUTCTimeOffsetChanged();
            }
        }

        /// <summary>
        /// Offsets from -12 to 12 add that many hours to the base value: 2 adds 7200 seconds.
        /// Anything outside that range falls back to the base value, the same as an offset of 0.
        /// </summary>
        private static void OnUTCTimeOffsetChanged()
        {
            if (DIAdemData.UTCTimeOffset > 12 || DIAdemData.UTCTimeOffset < -12)
                DIAdemData.TimeOffSet = 50522659200.0;
            else
                DIAdemData.TimeOffSet = 50522659200.0 + (double)DIAdemData.UTCTimeOffset * 3600.0;
        }

        /// <summary>
        /// Starts at the base value, which matches UTCTimeOffset = 0, and changes only through
        /// OnUTCTimeOffsetChanged.
        /// </summary>
        protected static double TimeOffSet { get; private set; } = 50522659200.0;

        public double DblTimeStamp
        {
            get
            {
                // The raw value is divided by 10,000,000 and TimeOffSet is added: a raw 25,000,000
                // gives 2.5 + TimeOffSet. The result is computed at read time, so a later change
                // to UTCTimeOffset also changes what earlier samples return.
                return (double)this._TimeStamp / 10000000.0 + DIAdemData.TimeOffSet;
            }
        }
    }

    /// <summary>
    /// A single timestamped double sample, written by WriteChannelData.
    /// </summary>
    public class DIAdemChannelData : DIAdemData
    {
        private double _Value;

        public DIAdemChannelData(long Timestamp, double Value)
        {
            this._TimeStamp = Timestamp;
            this._Value = Value;
        }

        public double dblValue
        {
            get
            {
                return this._Value;
            }
        }

        /// <summary>
        /// Reports the runtime type of the stored value, which is declared as double.
        /// </summary>
        public Type ValueType
        {
            get
            {
                return this._Value.GetType();
            }
        }
    }
}
