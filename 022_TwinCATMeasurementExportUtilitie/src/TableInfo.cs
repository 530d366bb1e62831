using System.Collections.Generic;
using static TF6420DBSrv.ADSCommunication.Tc3_Lib_FBs.FB_PLCDBCmd;
using TF6420DBSrv.Data;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Beschreibung der neuen Tabelle
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// Only the name is set here; DataInfo stays null and StructSize stays zero until something
        /// assigns them.
        /// </summary>
        public TableInfo(string tableName)
        {
            this.TableName = tableName;
            // The parameter and channel lists start empty rather than null, so callers can add to
            // them without a null check.
            this.ParaList = new List<ST_ExpParameter>();
            // A new table starts with a block length of 200 until BlockLength is set.
            this.BlockLength = 200; //Default Einstellung
            this.Channels = new List<IChannel>();
        }

        /// <summary>
        /// Der Name der neuen Tabelle
        /// </summary>
        private string _TableName;

        internal string TableName
        {
            get { return _TableName; }
            set
            {
                // Assigning the same reference again leaves the field unchanged; no other action
                // hangs on the change.
                if (_TableName != value)
                {
                    _TableName = value;
                }
            }
        }

        /// <summary>
        /// Beschreibung der neuen Tabelle (intern)
        /// </summary>
        private DBDataInfo _DataInfo;

        /// <summary>
        /// Internal state for the table, not set by the constructor, so it is null until assigned.
        /// </summary>
        internal DBDataInfo DataInfo
        {
            get { return _DataInfo; }
            set
            {
                if (_DataInfo != value)
                {
                    _DataInfo = value;
                }
            }
        }

        /// <summary>
        /// Parameter der neuen Tabelle
        /// </summary>
        private List<ST_ExpParameter> _ParaList;
        internal List<ST_ExpParameter> ParaList
        {
            get { return _ParaList; }
            set
            {
                if (_ParaList != value)
                {
                    _ParaList = value;
                }
            }
        }

        /// <summary>
        /// Enthält die Struktur-Größe der aktuellen Tabelle. Diese wird bei der Erstellung der Tabelle 
        /// ermittelt. Der Wert wird für die verschiedenen Funktionen im API benötigt.
        /// </summary>
        private int _StructSize;
        /// <summary>
        /// Zero until assigned; the summary above says the value is determined when the table is
        /// created.
        /// </summary>
        internal int StructSize
        {
            get
            {
                return _StructSize;
            }
            set
            {
                if (_StructSize != value)
                {
                    _StructSize = value;
                }
            }
        }

        /// <summary>
        /// Default Block-Länge 200
        /// </summary>
        private int _BlockLength;
        internal int BlockLength
        {
            get
            {
                return _BlockLength;
            }
            set
            {
                if (_BlockLength != value)
                {
                    _BlockLength = value;
                }
            }
        }

        /// <summary>
        /// Liste aller IChannel.
        /// </summary>
        private List<IChannel> _Channels;

        /// <summary>
        /// The setter replaces the whole list; callers holding the old list no longer affect this
        /// table.
        /// </summary>
        internal List<IChannel> Channels
        {
            get
            {
                return _Channels;
            }
            set
            {
                if (_Channels != value)
                {
                    _Channels = value;
                }
            }
        }
    }
}
