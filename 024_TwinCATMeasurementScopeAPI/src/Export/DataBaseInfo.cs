/*
 * Holds one database's name, ID and type, taken from a TF6420 configuration entry or from a bare
 * name and ID. ToString produces the text shown in a combo box.
 */
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Utilities;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Errors;
using TF6420DBSrv.DatabaseTypes;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataBaseInfo
    {
        #region Constructor

        internal DataBaseInfo(TF6420_Config.ST_DatabaseInfo dbInfo)
        {
            this.dbInfo = dbInfo;
            // The connection name is used when DBName is null or empty.
            this.Name = !string.IsNullOrEmpty(dbInfo.DBName) ? dbInfo.DBName : dbInfo.DBConnName;
            this.ID = dbInfo.DBID;
            this.Type = dbInfo.eDBType;
        }

        /// <summary>
        /// This path leaves dbInfo and Type at their default values.
        /// </summary>
        internal DataBaseInfo(string Name, uint ID)
        {
            this.Name = Name;
            this.ID = ID;
        }

        internal TF6420_Config.ST_DatabaseInfo dbInfo;

        #endregion //Constructor

        #region Properties

        public string Name { get; }

        /// <summary>
        /// Database ID
        /// </summary>
        public uint ID { get; }

        public E_DatabaseType Type { get; }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Can be used to get a nice representation of this DataBase
        /// </summary>
        /// <returns>String which can be used for displaying in a ComboBox</returns>
        public override string ToString()
        {
            // E.g. name Logs and ID 3 give "Logs (ID: 3, X)", where X is the Type's enum name.
            return string.Format("{0} (ID: {1}, {2})", Name, ID, Type);
        }

        #endregion //Methods
    }
}
