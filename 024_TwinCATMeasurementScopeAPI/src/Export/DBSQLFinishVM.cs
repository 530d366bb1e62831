/*
 * Builds the final summary step for exporting to a database. It reads the database output settings
 * from an export configuration and copies the create and overwrite flags into bindable properties.
 * It then fills a scrollable summary with the write mode, the AMS Net ID, the matching database
 * entry and the tables mapped to the configured channels.
 */
using System;
using System.Runtime.Remoting.Messaging;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Utilities;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Export.Diadem;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.DatabaseTypes;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DBSQLFinishVM : FinishVM
    {
        public DBSQLFinishVM(ExportConfiguration ExportConfig, bool CreateReusableConfiguration, bool NeedFilePath)
            : base(ExportConfig, CreateReusableConfiguration, NeedFilePath)
        {
            // The flag decides which of two functionality values is set: 18 when a reusable
            // configuration is created, otherwise 15.
            if (CreateReusableConfiguration)
            {
                functionality = 18;
            }
            else
            {
                functionality = 15;
            }
        }

        bool _OverwriteTables;
        public bool OverwriteTables
        {
            get { return _OverwriteTables; }
            set
            {
                // This check means notifications and the change hook fire only on a real change,
                // so assigning an unchanged value during a refresh raises nothing.
                if (value != _OverwriteTables)
                {
                    RaisePropertyChanging("OverwriteTables");
                    _OverwriteTables = value;
                    RaisePropertyChanged("OverwriteTables");

                    OnOverwriteTablesChanged();
                }
            }
        }


        void OnOverwriteTablesChanged()
        {
            
        }

        bool _CreateTables;
        public bool CreateTables
        {
            get { return _CreateTables; }
            set
            {
                if (value != _CreateTables)
                {
                    RaisePropertyChanging("CreateTables");
                    _CreateTables = value;
                    RaisePropertyChanged("CreateTables");                    
                }
            }
        }


        protected override void RefreshPropertyTree(ExportConfiguration Config)
        {
            // Clearing first makes each refresh replace the summary instead of adding to it.
            PropertyTreeVM.DataList.Clear();

            TwinCAT.Scope2.Communications.DataBaseProperties OutputProperties = Config.Format_Properties as TwinCAT.Scope2.Communications.DataBaseProperties;
            // If the format properties are not database properties, the cast gives null and the
            // summary stays empty.
            if (null != OutputProperties)
            {
                CreateTables = OutputProperties.CreateTables;
                OverwriteTables = OutputProperties.OverwriteTables;

                // CreateTables takes precedence, so both flags true gives "Create", only
                // OverwriteTables gives "Overwrite", and neither gives "Append".
                string mode = OutputProperties.CreateTables ? "Create" : (OutputProperties.OverwriteTables ? "Overwrite" : "Append");
                AddScrollData(string.Format("Mode: {0}", mode));                
                AddScrollData(string.Format("AmsNetID: {0}", OutputProperties.AmsNetId));

                // Any failure while reading the database list is caught, so only the database line
                // is left out and the table summary is still added.
                try
                {
                    TF6420_Config sc = new TF6420_Config(OutputProperties.AmsNetId);
                    var dbs = sc.ReadDBXmlInfo();
                    foreach (TF6420_Config.ST_DatabaseInfo db in dbs)
                    {
                        // Only the first entry with a matching DBID is shown, and none is shown if
                        // no ID matches.
                        if (db.DBID == OutputProperties.DataBaseID)
                        {
                            AddScrollData(string.Format("DataBase: {0}", new DataBaseInfo(db)));
                            break;
                        }
                    }
                }
                catch (System.Exception) { }
                AddScrollData(OutputProperties.Tables, Config.Channels);

            }
        }

        protected override void SaveCurrentState()
        {
        }



        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ".db" };
        }
    }
}
