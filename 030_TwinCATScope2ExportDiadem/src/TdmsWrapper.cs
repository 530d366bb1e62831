/*
 * Thin facade over one TDMSFile that lets export code build a TDMS file through group and channel
 * names instead of object references. The constructor removes any existing file at the path and
 * creates a new one. Groups must then be added before their channels, and channels before their
 * values or properties, because every name-based call looks up the group and then the channel.
 * When a group does not share one time axis, each value call also writes timestamps to a
 * per-channel time channel, which must already exist. Closing drops the file reference; the
 * null-guarded members then do nothing or return null, while the rest need an open file.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Export.Diadem
{
    public class TdmsWrapper
    {
        #region member methods

        /// <summary>
        /// Set by the constructor and cleared only by TDMSFile_Close; isTDMSFileOpen reports
        /// whether it is still set.
        /// </summary>
        private TDMSFile file;

        // UTC Offset
        private static Int32 utcTimeOffset;

        /// <summary>
        /// Static, so one offset is shared by every wrapper instance in the process; nothing in
        /// this class reads it.
        /// </summary>
        public static Int32 UTCTimeOffset {
            get {
                return utcTimeOffset;
            } 
            set {
                if (value != utcTimeOffset || value <= 12 || value >= -12)
                    utcTimeOffset = value;
            }
        }

        /// <summary>
        /// class constructor
        /// </summary>
        public TdmsWrapper(string sPath, string sName = "TwinCAT 3 Scope Data Export", string sAuthor = "", string sTitle = "", bool includeTimeStamp = false)
        {
            // An existing file at the path is removed first, so the export starts from a new file;
            // exceptions from File.Delete, such as for a locked file, reach the caller.
            if (File.Exists(sPath))
                File.Delete(sPath);
            // The description text is fixed, while name, title and author come from the
            // parameters. A failure code, a missing native library or a bitness mismatch surfaces
            // as an exception, so no wrapper is created.
            file = TDMSFile.CreateTDMS_File(sPath, sName, "Data file created by TwinCAT 3 export wizard.", sTitle, sAuthor);
            if (includeTimeStamp)
                file.SetDateTime();
        }

        /// <summary>
        /// sets the path to the directory with the NI binaries
        /// </summary>
        public static Boolean SetDllDirectory(String FolderPath)
        {
            // Returns true only when nilibddc.dll exists in the "NI Export" subfolder of
            // FolderPath. Call it before constructing a wrapper so that file creation can find the
            // native library.
            return TDMSFile.SetDllDirectory(FolderPath); 
        }

        /// <summary>
        /// function for adding additional tdms-channel groups to the current TDMS-file
        /// </summary>
        public TDMS_ChannelGroup AddTDMSGroup(string sGroupName, string sDescription, bool OneTimeStamp)
        {
            // The group name becomes the key that every later name-based call uses to find this
            // group.
            return file.addChannelGroup(sGroupName, sDescription, OneTimeStamp);
        }

        /// <summary>
        /// function for adding additional tdms-channel groups to the current TDMS-file
        /// </summary>
        public TDMS_ChannelGroup AddTDMSGroup(string sGroupName, string sDescription, int ArrayLength)
        {
            // Creates an array channel group of the given length instead of a group with a
            // shared-timestamp flag.
            return file.addChannelGroup(sGroupName, sDescription, ArrayLength);
        }

        /// <summary>
        /// function for adding additional tdms-channels to the current TDMS-file
        /// </summary>
        public TDMS_Channel AddTDMSChannel(string sGroupName, string sChannelName, CommonTdms.DDCDataType eDataType,
                                        string sDescription, string sUnit, Double ScaleFactor = 1.0, double Offset = 0.0, 
                                        UInt64 BitMask = UInt64.MaxValue, Boolean IncludeMinMax = false)
        {
            // With the defaults, values stay unscaled (factor 1, offset 0), every mask bit is set,
            // and no min/max is tracked.
            return file.TDMSGroups[sGroupName].addChannel(sChannelName, eDataType, sDescription, sUnit, ScaleFactor, Offset, BitMask, IncludeMinMax);                                          
        }

        public void AddTDMSFileProperty(string name, object value)
        {
            file.AddProperty(name, value);
        }

        public void AddTDMSGroupProperty(string sGroupName, string name, object value)
        {
            file.TDMSGroups[sGroupName].AddProperty(name, value);
        }

        public void AddTDMSChannelProperty(string sGroupName, string sChannelName, string name, object value)
        {
            // Resolves the group by name, then hands it to the overload that resolves the channel
            // and delegates again; all three overloads end in the channel's AddProperty.
            this.AddTDMSChannelProperty(file.TDMSGroups[sGroupName], sChannelName, name, value);
        }

        public void AddTDMSChannelProperty(TDMS_ChannelGroup group, string sChannelName, string name, object value) {
            AddTDMSChannelProperty(group.TDMSChannels[sChannelName], name, value);
        }

        public void AddTDMSChannelProperty(TDMS_Channel channel, string name, object value) {
            channel.AddProperty(name, value);
        }

        /// <summary>
        /// helper function for adding an additional time axis 
        /// </summary>
        public void addTDMSTimeChannelValue(string sGroupName, string sChannelName, List<long> nTimestamps, int startIdx)
        {
            file.TDMSGroups[sGroupName].TDMSChannels[sChannelName].AddChannelTimeValue(nTimestamps, startIdx);                                                                              
        }

        /// <summary>
        /// sets minium and maximum of given tdms-channel
        /// </summary>
        public void setChannelMinMax(string sGroupName, string sChannelName)
        {
            file.TDMSGroups[sGroupName].TDMSChannels[sChannelName].SetMinMax();
        }

        public void addTDMSChannelValue(string sGroupName, string sChannelName, List<object> objValues, List<long> nTimestamps, int startIdx)
        {            
            // OneTimeStamp false means each channel carries its own time axis, so the timestamps
            // are written first to a companion channel. For example, channel "Speed" writes to
            // "Time axis (Speed)", which must exist in the same group.
            if (!file.TDMSGroups[sGroupName].OneTimeStamp)
            {                    
                this.addTDMSTimeChannelValue(sGroupName, String.Format("Time axis ({0})", sChannelName), 
                                             nTimestamps, startIdx);
                                          
            }

            // The list is copied to an object array, and the same startIdx is used as for the time
            // axis, so values and timestamps stay aligned.
            file.TDMSGroups[sGroupName].TDMSChannels[sChannelName].addChannelValues(objValues.ToArray(), startIdx);
        }

        public void addTDMSChannelValue(string sGroupName, string sChannelName, List<object> yValues, List<object> xValues, List<long> nTimestamps, int startIdx) 
        {            
            if (!file.TDMSGroups[sGroupName].OneTimeStamp)
            {
                this.addTDMSTimeChannelValue(sGroupName, String.Format("Time axis ({0})", sChannelName), nTimestamps, startIdx);                                            
            }
            
            // With x values present, the data is split across two channels, name + "_X" and name +
            // "_Y" (for example "Pos_X" and "Pos_Y"), which must both have been added. Without x
            // values, the y values go to the plain channel name.
            if (xValues != null)
            {
                file.TDMSGroups[sGroupName].TDMSChannels[sChannelName + "_X"].addChannelValues(xValues.ToArray(), startIdx);
                file.TDMSGroups[sGroupName].TDMSChannels[sChannelName + "_Y"].addChannelValues(yValues.ToArray(), startIdx);
            }
            else
            {
                file.TDMSGroups[sGroupName].TDMSChannels[sChannelName].addChannelValues(yValues.ToArray(), startIdx);
            }
        }

        public TDMS_ChannelGroup GetGroup(string GroupName)
        {
            return file.TDMSGroups[GroupName];
        }

        /// <summary>
        /// function for closing an existing TDMS-file
        /// </summary>
        public void TDMSFile_Close()
        {
            // Guarded so a second call does nothing; afterwards isTDMSFileOpen returns false.
            if (file != null)
            {
                file.Close();
                file = null;
            }
        }

        /// <summary>
        /// function for saving an existing TDMS-file
        /// </summary>
        public void TDMSFile_Save()
        {
            if (file != null)
            {
                file.Save();
            }
        }

        #endregion

        #region member variables

        public Boolean isTDMSFileOpen
        {
            get
            {
                return file != null;
            }
        }

        public TDMS_ChannelCollection TDMSChannelCollection(String sGroupName)
        {
            // Returns null once the file is closed; an unknown group name still fails in the
            // lookup.
            if (file != null)
            {
                return file.TDMSGroups[sGroupName].TDMSChannels;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Closes the native file and removes the data and index files from disk, but keeps the
        /// reference, so isTDMSFileOpen stays true. After TDMSFile_Close this does nothing.
        /// </summary>
        public void Delete() {
            if (file != null) {
                file.Delete();
            }
        }
    }

	/// <summary>
	/// Channels of one group, keyed by channel name. As a Dictionary, adding a duplicate name
	/// throws, and reading a missing name throws KeyNotFoundException.
	/// </summary>
	public class TDMS_ChannelCollection : Dictionary<String,TDMS_Channel>
	{
	}
}
