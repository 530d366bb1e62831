using System;
using System.IO;

namespace TwinCAT.Scope2.Export.Diadem
{
    /// <summary>
    /// Class realizing a TDMS-file objects structure
    /// </summary>
    public class TDMSFile : TDMS_Node
    {
        #region private members

        /// variable containing the full path name of the tdms index file
        private string _fullPathIdx = null;
        /// variable containing the full path namen of the tdms data file
        private string _fullPathData = null;
        /// 
        /// Collection of TDMS_Channel_Groups within the tdms objects structure
        /// 
        private TDMS_ChannelGroupCollection _TDMSGroupList = new TDMS_ChannelGroupCollection();
        #endregion

        #region public members
        #region constructors
        private TDMSFile(string Name, IntPtr Handle, string FullPathData, string FullPathIdx)
            : base(Name, Handle)
        {
            _fullPathData = FullPathData;
            _fullPathIdx = FullPathIdx;
            nodeType = TDMS_NodeType.TDMS_FileNode;
        }

        /// <summary>
        /// directory containing the nilibddc.dll
        /// </summary>
        private static String InstallationPath = @"C:\TwinCAT\Functions\TE130X-Scope-View\NI Export";

        /// <summary>
        /// Only switches the native DLL search path when nilibddc.dll really exists under the "NI
        /// Export" subfolder of FolderPath; otherwise InstallationPath keeps its previous value and
        /// false is returned.
        /// </summary>
        internal static Boolean SetDllDirectory(String FolderPath) {
            var path = Path.Combine(FolderPath, "NI Export");
            if (File.Exists(Path.Combine(path, "nilibddc.dll"))) {
                CommonTdms.SetDllDirectory(path);
                // InstallationPath is used only to build the DllNotFoundException message, so it
                // must follow the directory that was actually set.
                InstallationPath = path;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        /// <param name="Path">Name of TDMS-file</param>
        /// 
        /// <returns>TDMS_File-object - new instance</returns>
        /// 
        /// This constructor creates a new TDMS-file in the specified path
        /// 
        /// <example>
        /// usage:
        /// <code>
        /// TDMSFile myTDMSFile = TDMSFile.CreateTDMS_File(Path,Name,Description,Title,Author);
        /// </code> 
        /// </example>
        /// 
        public static TDMSFile CreateTDMS_File(string Path, string Name, string Description, string Title, string Author)
        {
            CommonTdms.E_TDMSError ret = CommonTdms.E_TDMSError.DDC_NoError;
            IntPtr hFile = IntPtr.Zero;
            try
            {
                // This is the first call into the native library, which is why the DLL load
                // failures below are caught here and rewrapped with context.
                ret = (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFile(Path, "TDMS", Name, Description, Title, Author, ref hFile);
                // Library calls report errors as negative codes, so any negative value is treated
                // as a failure.
                if (ret < 0)
                {
                    throw new TDMSException(ret, "DDC_CreateFile", "Error on creating file");
                }
            }
            catch (BadImageFormatException e)
            {
                // A BadImageFormatException means the process bitness does not match the native
                // DLL.
                throw new BadImageFormatException("TDMS export is incompatible with 64-Bit Applications.", e);
            }
            catch (DllNotFoundException e)
            {
                throw new DllNotFoundException("Could not find 'nilibddc.dll' or one of its dependencies at '" + InstallationPath + "'", e);
            }
            catch (Exception e)
            {
                throw e;
            }
            // The index file path is the data path with "_index" appended, for example "run.tdms"
            // gives "run.tdms_index"; Delete relies on this naming.
            return new TDMSFile(Name, hFile, Path, Path + "_index");
        }

        /// <summary>
        /// Real TDMS-File initialization 
        /// </summary>
        /// 
        /// <param name="sPath">Name of TDMS-file</param>
        private void createFile(string sPath, string sName, string sDescription, string sTitle, string sAuthor)
        {
            // Group objects from an earlier file are dropped before a new native handle replaces
            // Handle.
            _TDMSGroupList.Clear();
            try
            {
                // open file handle
                int ret = CommonTdms.DDC_CreateFile(sPath, "TDMS", sName, sDescription, sTitle, sAuthor, ref Handle);
                if (ret < 0)
                {
                    throw new TDMSException(ret, "DDC_CreateFile", "Error on creating TDMS-File");
                }
            }
            catch (Exception e)
            {
                if (e is System.BadImageFormatException)
                {
                    throw new System.BadImageFormatException("TDMS export is incompatible with 64-Bit Applications.", e);
                }
                throw e;
            }
            _fullPathIdx = sPath + "_index";
            _fullPathData = sPath;
        }
        #endregion
        #region methods
        /// <summary>
        /// Sets the actual date and time of TDMS-file
        /// </summary>
        ///
        /// This method is used to define the TDMS-File writing date and time if required.
        public void SetDateTime()
        {
            // get current date and time
            DateTime dateTime = DateTime.Now;
            // The seconds are whole numbers only; the fractional seconds argument is always 0.0.
            int ret = CommonTdms.DDC_SetFilePropertyTimestampComponents(this.Handle, "datetime", (UInt16)dateTime.Year, (UInt16)dateTime.Month, (UInt16)dateTime.Day,
                                                    (UInt16)dateTime.Hour, (UInt16)dateTime.Minute, (UInt16)dateTime.Second, 0.0);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_SetFilePropertyTimeStampeComponents", "Error on setting Time and Date");
            }
        }
        /// <summary>
        /// Sets the author  of TDMS-file
        /// </summary>
        /// 
        /// <param name="author">string containing the name of the user creating this TDMS-file</param>
        public void SetAuthor(string author)
        {
            int ret = CommonTdms.DDC_SetFileProperty(this.Handle, "author", author);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_SetFileProperty", "Error on setting author");
            }
        }
        /// <summary>
        /// Sets the title of TDMS-file
        /// </summary>
        /// 
        /// <param name="title">string containing title of recording project</param>
        public void SetTitle(string title)
        {
            int ret = CommonTdms.DDC_SetFileProperty(this.Handle, "title", title);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_SetFileProperty", "Error on setting title");
            }
        }
        /// <summary>
        /// adds a channel group into the NI.tdms objects structure
        /// </summary>
        /// 
        /// <param name="sName">defines the name of the channel group</param>
        /// <param name="sDescription">defines the free text description of the channel group</param>
        /// <param name="OneTimeStamp">defines, whether the channel group will have a shared timestamp axis with some more channels </param>
        /// <returns>TDMS_ChanmnelGroup-object - new instance</returns>
        public TDMS_ChannelGroup addChannelGroup(string sName, string sDescription, bool OneTimeStamp)
        {
            IntPtr hGroup = new IntPtr();
            int ret = CommonTdms.DDC_AddChannelGroup(this.Handle, sName, sDescription, ref hGroup);
            // generate new channel group object
            TDMS_ChannelGroup group = new TDMS_ChannelGroup(sName, hGroup, OneTimeStamp);
            // The group name is the dictionary key, so adding a second group with the same name
            // throws before the native result is examined.
            _TDMSGroupList.Add(sName, group);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_AddChannelGroup", "Erro on creating new Group");
            }
            return group;
        }

        public TDMS_ChannelGroup addChannelGroup(string sName, string sDescription, int ArrayLength)
        {
            IntPtr hGroup = new IntPtr();
            int ret = CommonTdms.DDC_AddChannelGroup(this.Handle, sName, sDescription, ref hGroup);
            // generate new channel group object
            TDMS_ChannelGroup group = new TDMS_ArrayChannelGroup(sName, hGroup, ArrayLength);
            _TDMSGroupList.Add(sName, group);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_AddChannelGroup", "Erro on creating new Group");
            }
            return group;
        }
        /// <summary>
        /// writes the data of TDMS-file object structure 
        /// </summary>
        ///
        /// writes the data including the data values of TDMS-file object structure 
        /// and all its subordinated TDMS-File objects:
        /// - TDMS_Channel_Group
        /// - TDMS_Channel
        /// - TDMS_Properties
        public void Save()
        {
            int ret = CommonTdms.DDC_SaveFile(this.Handle);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_SaveFile", "Error on saving file.");
            }
        }
        /// <summary>
        /// close TDMS-file object structure 
        /// </summary>
        ///
        /// closes the TDMS-file object structure
        /// after calling this method any object of this program
        /// will be eligible to be deleted from dynamic memory
        public override void Close()
        {
            int ret = CommonTdms.DDC_CloseFile(this.Handle);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_CloseFile", "Error on closing file.");
            }
        }
        #endregion
        #endregion

        #region accessors
        /// <summary>
        /// get accessor to the list of TDMS_Channel_Groups
        /// </summary>
        /// 
        /// <returns>
        /// Collection of TDMS_Channel_Group objects held by this TDMS_File
        /// </returns>
        /// 
        /// The returned TDMS_ChannelGroup object reflects a channel group. 
        /// This TDMS_ChannelGroup object holds a collection 
        /// of TDMS_Channel object type members.
        ///  
        /// <example>
        /// To retrieve the TDMS_ChannelGroup object with gived Name use
        /// <code>
        /// TDMS_Channel_Group myTDMSGroup = myTDMSFile.TDMSGroups["myTDMS_ChannelGroup name"];
        /// </code>
        /// </example>
        /// 
        /// <seealso cref="TDMS_ChannelGroup"/>
        public TDMS_ChannelGroupCollection TDMSGroups
        {
            get
            {
                return this._TDMSGroupList;
            }
        }
        #endregion

        internal void Delete()
        {
            // Close TDMS file
            Close();

            // Delete file on disk
            if (!String.IsNullOrEmpty(_fullPathIdx))
            {
                FileInfo fi = new FileInfo(_fullPathIdx);
                if (fi.Exists)
                {
                    fi.Delete();
                }
            }
            if (!String.IsNullOrEmpty(_fullPathData))
            {
                FileInfo fi = new FileInfo(_fullPathData);
                if (fi.Exists)
                {
                    fi.Delete();
                }
            }
        }
    }
}
