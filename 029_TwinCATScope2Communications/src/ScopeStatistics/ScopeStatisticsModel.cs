/*
 * Builds the full set of statistics for one scope configuration. A public constructor either reads
 * the scope from the named file through ScopeXmlSerializer or starts from an empty
 * ScopeViewSerializable. It copies that scope into a new ScopeViewSerializable and bundles it with
 * the file name in a ScopeStatisticsInfo. Init then creates one object per statistics category
 * from that single scope, and the properties hand those objects out. Everything is computed during
 * construction, and nothing is refreshed afterwards.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Model class representing the structure of the statistics; 
    /// the various categories themselfes are saparate classes
    /// </summary>
    public class ScopeStatisticsModel : IScopeStatisticsModel
    {
        #region Structures
        /// <summary>
        /// Carries the scope and the file name together, so the internal constructor can accept a
        /// scope that is already loaded.
        /// </summary>
        internal struct ScopeStatisticsInfo
        {
            public ScopeViewSerializable SerializedScope { get; set; }

            public string FileName { get; set; }
        }
        #endregion Structures

        #region Constructors
        /// <summary>
        /// Constructor for ScopeStatisticsModel
        /// </summary>
        /// <param name="fileName"></param>
        public ScopeStatisticsModel(string fileName)
        {
            // if a file is opened, open it for reading
            IScopeView scopeAsIScope = null; 
            // A null or empty name stands for a new, unsaved view, so no file is read.
            if(!string.IsNullOrEmpty(fileName))
            {
                scopeAsIScope = ScopeXmlSerializer.ReadScope(fileName);
            }
            // if no file is opened (=new), create virtual one for stats to read, instead
            else
            {
                scopeAsIScope = new ScopeViewSerializable();
            }
            ScopeStatisticsInfo info = new ScopeStatisticsInfo
            {
                FileName = fileName,
                SerializedScope = new ScopeViewSerializable(scopeAsIScope)
            };
            Init(info);
            // Replaces the graphic settings object that Init already built with a new one from the
            // same scope, so the values are the same.
            this.graphicSettings = new ScopeStatisticsGraphicSettings(info.SerializedScope);
        }
          
        /// <summary>
        /// Constructor for ScopeStatisticsModel
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="graphicLib"></param>
        public ScopeStatisticsModel(string fileName, string graphicLib)
        {
            // Unlike the one-argument constructor, there is no empty-name branch: fileName goes
            // straight to ReadScope.
            IScopeView scopeAsIScope = ScopeXmlSerializer.ReadScope(fileName);
            ScopeStatisticsInfo info = new ScopeStatisticsInfo
            {
                FileName = fileName,
                SerializedScope = new ScopeViewSerializable(scopeAsIScope)
            };
            Init(info);
            this.graphicSettings = new ScopeStatisticsGraphicSettings(info.SerializedScope);
        }

        internal ScopeStatisticsModel(ScopeStatisticsInfo info)
        {
            // On this path the graphic settings come only from Init.
            Init(info);
        }
        #endregion Constructors

        #region IScopeStatistics Implementation
        /// <summary>
        /// Assign the file name
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            // Setting a new name later recomputes nothing; DataSize keeps the name it was built
            // with.
            set { this.fileName = value; }
        }

        public IScopeStatisticsGeneral General
        {
            get { return this.general; }
        }

        public IScopeStatisticsTimes Times
        {
            get { return this.times; }
        }

        public IScopeStatisticsDataSize DataSize
        {
            get { return this.dataSize; }
        }

        public IScopeStatisticsDataTypes DataTypes
        {
            get { return this.dataTypes; }
        }
        /// <summary>
        /// Assign the graphical settings
        /// </summary>
        public IScopeStatisticsGraphicSettings GraphicSettings
        {
            get { return this.graphicSettings; }
        }

        public IScopeStatisticsTargets Targets
        {
            get { return this.targets; }
        }

        public IScopeStatisticsTrigger Trigger
        {
            get { return this.trigger; }
        }

        public IScopeStatisticsDetails Details
        {
            get { return this.details;  }
        }
        #endregion //IScopeStatistics Implementation

        #region Private Methods
        /// <summary>
        /// sets the values for the ScopeStatisticsModel
        /// </summary>
        /// <param name="info"></param>
        private void Init(ScopeStatisticsInfo info)
        {
            // FileName must be assigned before DataSize is built, because its constructor receives
            // this.FileName rather than info.FileName.
            this.FileName = info.FileName;
            ScopeViewSerializable scope = info.SerializedScope;
            // Every category reads the same scope instance, and none of them receives another
            // category's result.
            this.general = new ScopeStatisticsGeneral(scope);
            this.times = new ScopeStatisticsTimes(scope);
            this.dataSize = new ScopeStatisticsDataSize(scope, this.FileName);
            this.graphicSettings = new ScopeStatisticsGraphicSettings(scope);
            this.trigger = new ScopeStatisticsTrigger(scope);
            this.targets = new ScopeStatisticsTargets(scope);
            this.dataTypes = new ScopeStatisticsDataTypes(scope);
            this.details = new ScopeStatisticsDetails(scope);
        }
        #endregion //Private Methods

        #region Fields
        string fileName;
        IScopeStatisticsGeneral general;
        IScopeStatisticsTimes times;
        IScopeStatisticsDataSize dataSize;
        IScopeStatisticsDataTypes dataTypes;
        IScopeStatisticsGraphicSettings graphicSettings;
        IScopeStatisticsTargets targets;
        IScopeStatisticsTrigger trigger;
        IScopeStatisticsDetails details;
        #endregion //Fields
    }
}
