/*
 * Carries the settings for one export run: the time window, target file, scope and channels, block
 * size and timeout, and the format-specific options whose runtime type decides the export format.
 * Each setter only stores the value, skipping the store when it is unchanged.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Konfiguration Data to export scope view data.
    /// This contains all data relevant for the ExportController,
    /// specific for each export format.
    /// </summary>
    public class ExportKonfiguration : IExportKonfiguration
    {
        #region Attribute
        /// <summary>
        /// Start and end of the export window, kept as raw long values; nothing here checks that
        /// the end follows the start.
        /// </summary>
        private long exportStartTime;
        private long exportEndTime;
        private FormatProperties formatProperties;
        private List<IScopeChannel> channels;
        private string scopeName = string.Empty;
        private string filePath;
        private bool silent;
        /// <summary>
        /// Defaults of 1000 samples per block and a block timeout of 10000, kept until changed
        /// through the properties.
        /// </summary>
        private int samplesPerBlock = 1000;
        private int _BlockTimeOut = 10000;
        private IScopeView scopeView;

        #endregion Attribute
        #region Constructor

        /// <summary>
        /// Starts with an empty channel list and default CSVProperties, so Format reads CSV until
        /// other format properties are assigned.
        /// </summary>
        public ExportKonfiguration() 
        {
            Channels = new List<IScopeChannel>();
            Format_Properties = new CSVProperties();
        }
        #endregion Constructor

        #region Properties
        public long ExportStartTime
        {
            get { return exportStartTime; }
            set
            {
                if (exportStartTime != value)
                {
                    exportStartTime = value;
                }
            }
        }
        public bool Silent
        {
            get { return silent; }
            set
            {
                if (value != silent)
                {
                    silent = value;
                }
            }
        }

        public long ExportEndTime
        {
            get { return exportEndTime; }
            set
            {
                if (exportEndTime != value)
                {
                    exportEndTime = value;
                }
            }
        }
        /// <summary>
        /// Derived from the format-properties object rather than stored, so it follows whichever
        /// FormatProperties subclass is assigned. If Format_Properties is set to null, reading
        /// Format throws.
        /// </summary>
        public ExportFormat Format => Format_Properties.Format;

        public FormatProperties Format_Properties
        {
            get
            {
                return formatProperties;
            }

            set
            {
                if (formatProperties != value)
                {
                    formatProperties = value;
                }
            }
        }

        public List<IScopeChannel> Channels
        {
            get { return channels; }
            set
            {
                if (channels != value)
                {
                    channels = value;
                }
            }
        }
        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                }
            }
        }
        public string ScopeName
        {
            get { return scopeName; }
            set
            {
                if (scopeName != value)
                {
                    scopeName = value;
                }
            }
        }
        public IScopeView ScopeView
        {
            get { return scopeView; }
            set
            {
                if (scopeView != value)
                {
                    scopeView = value;
                }
            }
        }

        public int SamplesPerBlock
        {
            get { return samplesPerBlock; }
            set
            {
                if (samplesPerBlock != value)
                {
                    samplesPerBlock = value;
                }
            }
        }

        public int BlockTimeOut
        {
            get { return _BlockTimeOut; }
            set
            {
                if (value != _BlockTimeOut)
                {
                    _BlockTimeOut = value;
                }
            }
        }

        #endregion Properties
    }
}
