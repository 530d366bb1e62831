/*
 * Keeps one configuration in memory: server settings plus uint-keyed dictionaries of databases,
 * ADS devices, auto log groups, tables and symbol lists, which the properties hand out as the live
 * instances. Clean empties every dictionary, first clearing the lists held inside databases,
 * tables and symbol lists. Convert rewrites the database entries between two file layouts. Toward
 * FileType1_0 it gives each extra auto log group on a database its own copied entry, then turns
 * generic ODBC entries with name=value parameters into typed entries. The other direction rebuilds
 * typed entries as generic ODBC parameter lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using System.Security.Cryptography;



using TF6420DBSrv.Configuration.BaseObjects;

namespace TF6420DBSrv.Configuration
{
    /// <summary>
    /// The constructor does nothing, so DBSrvSettings stays null until assigned, and each
    /// dictionary is the instance made by its field initializer. The getters return the same
    /// instances Clean and Convert work on, so a caller adding to DatabaseList or TableList changes
    /// what those methods see. Only derived classes can swap a whole dictionary.
    /// </summary>
    public class TF6420ConfigData
    {
        // Class variables
        #region Class Variables


        // Server Database
        private IServerSettings SrvSettings;

        // Database
        private SaveDictionary<IDatabase> DBList = new SaveDictionary<IDatabase>(3);

        // AdsDevices
        private SaveDictionary<IADSDevice> AdsDevList = new SaveDictionary<IADSDevice>(4);

        // Auto Log Groups
        private SaveDictionary<IAutoLogGroup> AutoLogGrpList = new SaveDictionary<IAutoLogGroup>(18);

        // Tables
        private SaveDictionary<ITable> _TableList = new SaveDictionary<ITable>(19);

        // Symbol lists
        private SaveDictionary<ISymbolList> _SymbolListList = new SaveDictionary<ISymbolList>(20);


        #endregion

        // Properties
        #region Properties

        /// <summary>
        /// DBSrvSettings object containing all settings of this class
        /// </summary>
        public IServerSettings DBSrvSettings
        {
            get
            {
                // Returns the stored reference as it is; neither a field initializer nor the
                // constructor sets it, so this is null until a caller assigns DBSrvSettings.
                return SrvSettings;
            }
            set
            {
                // Any value is accepted, null included; the reference is stored without a check.
                SrvSettings = value;
            }
        }

        /// <summary>
        /// Database dictionary containing all Database objects
        /// </summary>
        public SaveDictionary<IDatabase> DatabaseList
        {
            get
            {
                // Hands out the live dictionary, the same one Clean reaches through the DBList
                // field, so edits made by callers and by Convert land in one place.
                return DBList;
            }
            protected set
            {
                // Only derived classes can replace the dictionary; Clean and Convert then act on
                // the replacement, because they read it through this property or its backing
                // field.
                DBList = value;
            }
        }

        /// <summary>
        /// ADS Device dictionary containing all AdsDevice objects
        /// </summary>
        public SaveDictionary<IADSDevice> AdsDeviceList
        {
            get
            {
                // Clean empties this dictionary without touching the device objects in it; Convert
                // never reads it.
                return AdsDevList;
            }
            protected set
            {
                AdsDevList = value;
            }
        }

        /// <summary>
        /// Auto Log Group dictionary containing all IAutoLogGroup objects
        /// </summary>
        public SaveDictionary<IAutoLogGroup> AutoLogGroupList
        {
            get
            {
                // Convert writes new DBID values into entries of this dictionary when it splits
                // databases toward FileType1_0.
                return AutoLogGrpList;
            }
            protected set
            {
                AutoLogGrpList = value;
            }
        }

        /// <summary>
        /// Tables dictionary containing all Table objects
        /// </summary>
        public SaveDictionary<ITable> TableList
        {
            // Convert looks up TableName here by each auto log group's DBTableID, so every table a
            // linked group points at must be present before converting toward FileType1_0.
            get { return this._TableList; }
            protected set { this._TableList = value; }
        }

        /// <summary>
        /// Symbols dictionary containing list of Symbols
        /// </summary>
        public SaveDictionary<ISymbolList> SymbolsList
        {
            // Clean calls Clear on every symbol list here before emptying the dictionary itself.
            get { return this._SymbolListList; }
            protected set { this._SymbolListList = value; }
        }

        #endregion

        // Methods
        #region Methods

        /// <summary>
        /// Forced clean of all settings and data
        /// </summary>
        public void Clean()
        {
            // Database
            foreach (IDatabase db in DBList.Values)
            {
                // Each database's parameter list is emptied before the dictionary drops its
                // entries; this loop has to come before DBList.Clear, or there is nothing left to
                // walk.
                db.ParameterList.Clear();
            }
            // After this, DatabaseList is empty under the same instance, so references obtained
            // earlier through the property see the empty dictionary.
            DBList.Clear();

            // ADS Device
            AdsDeviceList.Clear();

            // Auto Log Group
            AutoLogGrpList.Clear();

            // Tables
            foreach (ITable tab in this._TableList.Values)
            {
                // Same pattern for tables: each table's Columns collection is cleared first, then
                // the table dictionary.
                tab.Columns.Clear();
            }
            this._TableList.Clear();

            // Symbol lists
            foreach (ISymbolList tab in this._SymbolListList.Values)
            {
                // Each symbol list has its own Clear, called on every entry before the outer
                // dictionary is cleared.
                tab.Clear();
            }
            this._SymbolListList.Clear();

        }
      
  
        /// <summary>
        /// Convert the configuration file between old and new format
        /// </summary>
        /// <param name="OldConfigType">Old configuration type</param>
        /// <param name="NewConfigType">New configuration type</param>
        public void Convert(ConfigurationFile.ConfigurationFileType OldConfigType, ConfigurationFile.ConfigurationFileType NewConfigType)
        {

            // Nothing happens when the source is Unspecified or when source and target types are
            // equal. Only FileType1_0 is treated specially below; any other target runs the
            // conversion back from FileType1_0.
            if ((OldConfigType != ConfigurationFile.ConfigurationFileType.Unspecified) && (OldConfigType != NewConfigType))
            {
                
                // Two passes run in this order: first databases shared by several auto log groups
                // are split, then ODBC parameter lists are translated. The second pass takes a
                // fresh key snapshot, so copies added by the first pass are translated too, and it
                // carries TableName into rebuilt ODBC entries, so the names set in the first pass
                // survive.
                if(NewConfigType == ConfigurationFile.ConfigurationFileType.FileType1_0)
                    // To FileType1_0
                {
                    // The keys are copied to an array first because the body adds entries to
                    // DatabaseList; entries added here are not visited again by this loop.
                    foreach (uint currID in DatabaseList.Keys.ToArray<uint>())
                    {
                        // The entry is taken by its key; the group filter below compares against
                        // db.ID, the ID stored inside the entry.
                        IDatabase db = DatabaseList[currID];

                        //   Create new Databases with TableName (Create a new Databse if more than Auto Log Group is linked with it
                        //     Group one takes the original DB 
                        //     Groups two create a copy
                        IEnumerable<IAutoLogGroup> alGrpList = this.AutoLogGrpList.Values.Where(g => g.DBID == db.ID);
                        // The filter is lazy: Count runs it once and the foreach below runs it
                        // again over the current group values. A database that no group points at
                        // keeps its entry and TableName unchanged.
                        if (alGrpList.Count() > 0)
                        {
                            bool foundFirst = false;
                            foreach (IAutoLogGroup alGrp in alGrpList)
                            {
                                // The first matching group, in the order the dictionary yields its
                                // values, keeps the original entry; each later group gets a new
                                // entry of its own.
                                if (!foundFirst)
                                {
                                    foundFirst = true;
                                    // Takes the name of the group's table; this lookup needs the
                                    // group's DBTableID to be a key of TableList.
                                    db.TableName = this.TableList[alGrp.DBTableID].TableName;
                                    DatabaseList[currID] = db;
                                }
                                else
                                {
                                    // A fresh Database is passed to db.Copy; its ID and TableName
                                    // are then set below, so those two always differ from the
                                    // original entry's.
                                    IDatabase DBTmp = new Database();
                                    db.Copy(DBTmp);

                                    // We can't use the Dictonary.Count() cause it should be different from
                                    // TableName.Count() if there more than one auto log group linked with table.

                                    uint idx = 1;
                                    // Searches upward from 1 for the lowest unused key, so key 0
                                    // is never chosen. With keys {1, 2, 4}, the first extra group
                                    // gets 3 and the next one gets 5. The chosen key was not in
                                    // the dictionary, so it matches no key in the snapshot, and
                                    // this loop never visits the new entry.
                                    while (DatabaseList.ContainsKey(idx))
                                    {
                                        idx++;
                                    }

                                    // The entry's own ID is set to its dictionary key, so the two
                                    // agree for the new entry.
                                    DBTmp.ID = idx;
                                    DBTmp.TableName = this.TableList[alGrp.DBTableID].TableName;
                                    // Add with index as ID
                                    DatabaseList.Add(idx, DBTmp);

                                    // Points the group at the new entry, so each group ends up
                                    // linked to a database that carries its own table name.
                                    // Example with keys {1, 2}: database 1, shared by groups on
                                    // tables T1 and T2, keeps T1, and a new database 3 with T2
                                    // takes over the second group.
                                    AutoLogGroupList[alGrp.ID].DBID = idx;
                                }
                            }

                        }
                    }


                    // Split up ODBC type to specialized dbms
                    foreach (uint currID in this.DatabaseList.Keys.ToArray<uint>())
                    {
                        // This pass works on the snapshot taken after the split above, so copies
                        // with new keys are included.
                        IDatabase db = DatabaseList[currID];
                        IDatabase newDB = null;

                        // An ODBC entry is rebuilt as a fresh object that keeps ID, Name and the
                        // table name set above. Its parameter list is not carried over; it is
                        // translated into typed fields. All other types are changed in place.
                        if (db.DBType == E_DatabaseType.Database_Odbc)
                        {
                            newDB = new Database();
                            newDB.ID = currID;
                            newDB.Name = db.Name;
                            newDB.TableName = db.TableName;
                        }
                        else
                        {
                            // A non-ODBC entry is the same object as db, so the type change below
                            // alters the stored entry directly.
                            newDB = db;
                        }

                        // Only ODP_Oracle and Database_Odbc are changed here; an entry of any
                        // other type is written back as it is.
                        switch (db.DBType)
                        {
                            // ODP_Oracle becomes OCI_Oracle; the branch for the other direction
                            // maps OCI_Oracle back to ODP_Oracle.
                            case E_DatabaseType.ODP_Oracle:
                                // OCI_Oracle  
                                newDB.DBType = E_DatabaseType.OCI_Oracle;
                                break;

                            case E_DatabaseType.Database_Odbc:
                                {
                                    // The typed database kind is chosen from OdbcSubType. A
                                    // subtype with no case here leaves newDB as the fresh object
                                    // with only ID, Name and TableName set.
                                    switch (db.OdbcSubType)
                                    {
                                        case E_OdbcSubType.MySQL:
                                            newDB.DBType = E_DatabaseType.ODBC_MySQL;
                                            // Convert parameters
                                            foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                // Names are compared upper-cased, so Server, server
                                                // and SERVER all match. Names without a case are
                                                // dropped, and when a name repeats, the last value
                                                // wins.
                                                switch (p.ParameterName.ToUpper())
                                                {
                                                    // {MySQL ODBC 3.51 Driver}
                                                    case "DRIVER":
                                                        {
                                                            // Strips the braces around the driver name in the
                                                            // connection string: {X Driver} becomes X Driver.
                                                            // TrimStart and TrimEnd remove every leading or
                                                            // trailing brace, so {{X}} also becomes X. The other
                                                            // direction wraps the name in one pair again.
                                                            string val = p.ParameterValue.TrimStart(new char[]{'{'});
                                                            val = val.TrimEnd(new char[]{'}'});
                                                            newDB.Driver = val;
                                                            break;
                                                        }
                                                    case "SERVER":
                                                         newDB.ServerName = p.ParameterValue;
                                                        break;
                                                    case "DATABASE":
                                                        newDB.DatabaseName =p.ParameterValue;
                                                        break;
                                                        //"3306";
                                                    case "PORT":
                                                        // UInt32.Parse throws on an empty, negative,
                                                        // non-numeric or too-large value such as 4294967296.
                                                        // Convert then stops with earlier keys already
                                                        // rewritten and this entry still in its old form.
                                                        newDB.Port = UInt32.Parse(p.ParameterValue);
                                                        break;
                                                    // root
                                                    case "UID":
                                                        newDB.UserID = p.ParameterValue;
                                                        break;
                                                    case "PWD":
                                                        newDB.Password = p.ParameterValue;
                                                        // Any PWD parameter turns Authentication on, even
                                                        // when its value is empty.
                                                        newDB.Authentication = true;
                                                        break;
                                                    default:
                                                        // do nothing
                                                        break;
                                                } // switch
                                            }

                                            break;

                                        case E_OdbcSubType.Postgre:
                                            // Same name-to-field mapping as the MySQL case,
                                            // including brace stripping, a numeric Port and PWD
                                            // turning on Authentication.
                                            newDB.DBType = E_DatabaseType.ODBC_PostgreSQL;
                                             // Convert parameters
                                             foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                switch (p.ParameterName.ToUpper())
                                                {
                                                    // {PostgreSQL 30}
                                                    case "DRIVER":
                                                        {
                                                            string val = p.ParameterValue.TrimStart(new char[]{'{'});
                                                            val = val.TrimEnd(new char[]{'}'});
                                                            newDB.Driver = val;
                                                            break;
                                                        }
                                                    // "127.0.0.1";
                                                    case "SERVER":
                                                        newDB.ServerName = p.ParameterValue;
                                                        break;
                                                    case "DATABASE":
                                                        newDB.DatabaseName = p.ParameterValue;
                                                        break;
                                                    // "5432";
                                                   case "PORT":
                                                        newDB.Port = UInt32.Parse(p.ParameterValue);
                                                        break;
                                                    // postgres";
                                                    case "UID":
                                                        newDB.UserID = p.ParameterValue;
                                                        break;
                                                    case "PWD":
                                                        newDB.Password = p.ParameterValue;
                                                        newDB.Authentication = true;
                                                        break;
                                                    default:
                                                        // do nothing
                                                        break;
                                                } // switch
                                            }
                                            break;

                                        case E_OdbcSubType.Oracle:
                                            // This subtype maps no Port and no DATABASE name; its
                                            // connect target comes from SERVER below.
                                            newDB.DBType = E_DatabaseType.ODBC_Oracle;
                                            // Convert parameters
                                            // Driver={Microsoft ODBC for Oracle};Server=ORACLE8i7;Uid=Scott;Pwd=Tiger
                                           foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                switch (p.ParameterName.ToUpper())
                                                {
                                                    // {Microsoft ODBC for Oracle}
                                                    case "DRIVER":
                                                        {
                                                            string val = p.ParameterValue.TrimStart(new char[]{'{'});
                                                            val = val.TrimEnd(new char[]{'}'});
                                                            newDB.Driver = val;
                                                            break;
                                                        }
                                                    // "ORACLE8i7";
                                                    case "SERVER":
                                                        // SERVER is stored in DatabaseName, not ServerName;
                                                        // the other direction writes DatabaseName back out
                                                        // as Server, so the value round-trips.
                                                        newDB.DatabaseName = p.ParameterValue;
                                                        break;
                                                    // Scott
                                                    case "UID":
                                                        newDB.UserID = p.ParameterValue;
                                                        break;
                                                    // Tiger";
                                                    case "PWD":
                                                        newDB.Password = p.ParameterValue;
                                                        newDB.Authentication = true;
                                                        break;
                                                    default:
                                                        // do nothing
                                                        break;
                                                } // switch
                                            }
                                            break;

                                        case E_OdbcSubType.Firebird:
                                            // The DATABASE value of this subtype may carry a
                                            // server prefix separated by a colon; the case below
                                            // decides whether a colon splits off the server or
                                            // belongs to a drive letter.
                                            newDB.DBType = E_DatabaseType.ODBC_Firebird;
                                            // Convert parameters
                                            // Driver={Firebird/InterBase(r) driver};Dbname=server:path;Client=path_to_client_library;Uid=username;Pwd=password
                                             foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                switch (p.ParameterName.ToUpper())
                                                {
                                                    // {Firebird/InterBase(r) driver}
                                                    case "DRIVER":
                                                        {
                                                            string val = p.ParameterValue.TrimStart(new char[]{'{'});
                                                            val = val.TrimEnd(new char[]{'}'});
                                                            newDB.Driver = val;
                                                            break;
                                                        }
                                                    // server:path
                                                    case "DATABASE":
                                                        // A colon splits off the server unless the value
                                                        // starts with a drive letter followed by a backslash
                                                        // or slash. Example: C:\data\x.fdb has its colon at
                                                        // index 1 followed by a backslash, so the whole
                                                        // value goes into DatabaseName, while
                                                        // srv:C:\data\x.fdb is split.
                                                        if (p.ParameterValue.Contains(":") && !(p.ParameterValue.IndexOf(':') == 1 && char.IsLetter(p.ParameterValue[0]) && p.ParameterValue.Length > 2 && (p.ParameterValue[2] == '\\' || p.ParameterValue[2] == '/')))
                                                        { 
                                                            // Splits on every colon: temp[0] is the server part
                                                            // and temp[1] starts the path. A value that begins
                                                            // with a colon gives an empty ServerName, matching
                                                            // the :path text the other direction builds from an
                                                            // empty ServerName.
                                                            string[] temp = p.ParameterValue.Split(new char[]{':'});
                                                            newDB.ServerName = temp[0];
                                                            newDB.DatabaseName = temp[1];
                                                            // Pieces after the second are joined back with
                                                            // colons, which restores a drive-letter colon inside
                                                            // the path: srv:C:\data\x.fdb gives ServerName srv
                                                            // and DatabaseName C:\data\x.fdb.
                                                            if (temp.Length > 2)
                                                            {
                                                                // path to database
                                                                for(int j=2; j<temp.Length; j++)
                                                                {
                                                                    newDB.DatabaseName += ":" + temp[j];
                                                                }
                                                            }
                                                        }
                                                        else
                                                            newDB.DatabaseName = p.ParameterValue;
                                                        break;
                                                    case "CLIENT":
                                                        // Stored as given; the other direction writes it
                                                        // back as the Client parameter.
                                                        newDB.FireBird_ClientDLLPath = p.ParameterValue;
                                                        break;

                                                    case "UID":
                                                        newDB.UserID = p.ParameterValue;
                                                        break;

                                                    case "PWD":
                                                        newDB.Password = p.ParameterValue;
                                                        newDB.Authentication = true;
                                                        break;
                                                    default:
                                                        // do nothing
                                                        break;
                                                } // switch
                                            }
                                            break;


                                        case E_OdbcSubType.DB2:
                                            // This subtype names its server parameter HOSTNAME and
                                            // also carries PROTOCOL, which no other subtype maps.
                                            newDB.DBType = E_DatabaseType.ODBC_DB2;
                                            // Convert parameters
                                            //   Driver={IBM DB2 ODBC DRIVER};Database=SAMPLE;Hostname=localhost;Port=50000;Protocol=TCPIP;Uid=admin;Pwd=;
                                            foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                switch (p.ParameterName.ToUpper())
                                                {
                                                    // {IBM DB2 ODBC DRIVER};
                                                    case "DRIVER":
                                                        {
                                                            string val = p.ParameterValue.TrimStart(new char[]{'{'});
                                                            val = val.TrimEnd(new char[]{'}'});
                                                            newDB.Driver = val;
                                                            break;
                                                        }
                                                    // localhost";
                                                    case "HOSTNAME":
                                                        newDB.ServerName = p.ParameterValue;
                                                        break;
                                                    // SAMPLE
                                                    case "DATABASE":
                                                        newDB.DatabaseName = p.ParameterValue;
                                                        break;
                                                    // 50000;
                                                    case "PORT":
                                                        newDB.Port = UInt32.Parse(p.ParameterValue);
                                                        break;
                                                    //TCPIP
                                                    case "PROTOCOL":
                                                        // The protocol is kept as plain text and written
                                                        // back unchanged by the other direction.
                                                        newDB.Protocol = p.ParameterValue;
                                                        break;
                                                    // admin
                                                    case "UID":
                                                        newDB.UserID = p.ParameterValue;
                                                        break;
                                                    // "";
                                                    case "PWD":
                                                        newDB.Password = p.ParameterValue;
                                                        newDB.Authentication = true;
                                                        break;
                                                    default:
                                                        // do nothing
                                                        break;
                                                } // switch
                                            }
                                            break;


                                        // Parameters of an unrecognized driver cannot be mapped to
                                        // typed fields, so each one is appended to Provider as
                                        // Name=Value;. Example: Driver={X} and Dsn=abc give
                                        // Driver={X};Dsn=abc;, which the other direction splits
                                        // again at ';' and '='.
                                        case E_OdbcSubType.Unknown:
                                            newDB.DBType = E_DatabaseType.Database_Odbc;
                                            // Provider starts empty here, so the loop only appends
                                            // to it.
                                            newDB.Provider = string.Empty;
                                            // Convert parameters
                                            foreach (ConnStringParameter p in db.ParameterList)
                                            {
                                                newDB.Provider += string.Format("{0}={1};", p.ParameterName, p.ParameterValue);
                                            }
                                            break;


                                    }


                                    // Ends the outer Database_Odbc case after the subtype has been
                                    // handled.
                                    break;
                                } // Database_Odbc

                        } // switch

                        // Copy back
                        DatabaseList[currID] = newDB;

                    }




                }
                else
                    // From FileType1_0
                {
                    // Each entry keeps its key, and entries split off when converting toward
                    // FileType1_0 are not merged back. The keys are snapshotted because entries
                    // are replaced while looping; types without a case below stay unchanged.
                    foreach (uint currID in this.DatabaseList.Keys.ToArray<uint>())
                    {
                        IDatabase db = DatabaseList[currID];
                        IDatabase newDB = null;
                        switch (db.DBType)
                        {
                            case E_DatabaseType.OCI_Oracle:
                                // OCI_Oracle is changed on the existing object to ODP_Oracle;
                                // every other handled type gets a new Database instead.
                                newDB = db;
                                // ODP_Oracle  
                                newDB.DBType = E_DatabaseType.ODP_Oracle;
                                DatabaseList[currID] = newDB;
                                break;

                            case E_DatabaseType.ODBC_MySQL:
                                {
                                    // Rebuilt entries carry only ID, Name, DBType, OdbcSubType and
                                    // the parameter list; TableName and the typed fields of db are
                                    // not set on the new object.
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;
                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.MySQL;

                                    // Convert parameters
                                    // {MySQL ODBC 3.51 Driver}                                                   
                                    string drivername = db.Driver.TrimStart(new char[] { '{' });
                                    drivername = drivername.TrimEnd(new char[] { '}' });

                                    // Parameter numbers come from Count + 1, so they run 1, 2, 3
                                    // in the order added. The driver name is wrapped in one pair
                                    // of braces: X Driver becomes {X Driver}.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Driver", string.Format("{{{0}}}", db.Driver), ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Server", db.ServerName, ConnStringParameter.ConnStringParameterType.standard));
                                    // The following Port entry is the number as text, so 3306
                                    // becomes "3306", which the forward direction parses back.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Database", db.DatabaseName, ConnStringParameter.ConnStringParameterType.standard));
                                    // "3306";                                                                        
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Port", db.Port.ToString(), ConnStringParameter.ConnStringParameterType.standard));
                                    // Not possible to put in config                                         
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Option", "3", ConnStringParameter.ConnStringParameterType.standard));
                                    // root
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Uid", db.UserID, ConnStringParameter.ConnStringParameterType.standard));
                                    // Only Pwd gets the password parameter type; every other
                                    // parameter is standard.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Pwd", db.Password, ConnStringParameter.ConnStringParameterType.password));

                                    DatabaseList[currID] = newDB;
                                    break;
                                } // ODBC_MySQL
                            case E_DatabaseType.ODBC_PostgreSQL:
                                {
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;

                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.Postgre;
                                    // Convert parameters

                                    //   Driver={PostgreSQL 30};Server=postgres;Port=5432;Database=dbname;Uid=postgres;Pwd=postgres;
                                    string drivername = db.Driver.TrimStart(new char[] { '{' });
                                    drivername = drivername.TrimEnd(new char[] { '}' });

                                    // Same layout as the MySQL case without Option: Driver,
                                    // Server, Database, Port, Uid and Pwd, numbered 1 to 6.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Driver", string.Format("{{{0}}}", db.Driver), ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Server", db.ServerName, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Database", db.DatabaseName, ConnStringParameter.ConnStringParameterType.standard));
                                    // "5432";                                                                        
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Port", db.Port.ToString(), ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Uid", db.UserID, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Pwd", db.Password, ConnStringParameter.ConnStringParameterType.password));

                                    DatabaseList[currID] = newDB;
                                    break;
                                } // ODBC_PostgreSQL

                            case E_DatabaseType.ODBC_Oracle:
                                {
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;

                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.Oracle;
                                    // Convert parameters

                                    // Driver={Microsoft ODBC for Oracle};Server=ORACLE8i7;Uid=Scott;Pwd=Tiger
                                    string drivername = db.Driver.TrimStart(new char[] { '{' });
                                    drivername = drivername.TrimEnd(new char[] { '}' });

                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Driver", string.Format("{{{0}}}", db.Driver), ConnStringParameter.ConnStringParameterType.standard));
                                    // Server takes DatabaseName, mirroring the forward mapping of
                                    // SERVER into DatabaseName for this subtype.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Server", db.DatabaseName, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Uid", db.UserID, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Pwd", db.Password, ConnStringParameter.ConnStringParameterType.password));

                                    DatabaseList[currID] = newDB;
                                    break;
                                } // ODBC_Oracle

                            // ODBC_InterBase and ODBC_Firebird share this case, and both become
                            // subtype Firebird; the forward direction turns that subtype into
                            // ODBC_Firebird.
                            case E_DatabaseType.ODBC_InterBase:
                            case E_DatabaseType.ODBC_Firebird:
                                {
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;

                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.Firebird;
                                    // Convert parameters

                                    // Driver={Firebird/InterBase(r) driver};Dbname=server:path;Client=path_to_client_library;Uid=sysdba;Pwd=masterkey
                                    string drivername = db.Driver.TrimStart(new char[] { '{' });
                                    drivername = drivername.TrimEnd(new char[] { '}' });
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Driver", string.Format("{{{0}}}", db.Driver), ConnStringParameter.ConnStringParameterType.standard));
                                    // Server and path are joined as server:path. Example: srv and
                                    // /db/x.fdb give srv:/db/x.fdb, which the forward split takes
                                    // apart again; an empty ServerName gives :/db/x.fdb.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Database", string.Format("{0}:{1}", db.ServerName, db.DatabaseName), ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Client", db.FireBird_ClientDLLPath, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Uid", db.UserID, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Pwd", db.Password, ConnStringParameter.ConnStringParameterType.password));

                                    DatabaseList[currID] = newDB;
                                    break;
                                } // ODBC_Firebird


                            case E_DatabaseType.ODBC_DB2:
                                {
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;

                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.DB2;
                                    // Convert parameters
                                    // Driver={IBM DB2 ODBC DRIVER};Database=SAMPLE;Hostname=localhost;Port=50000;Protocol=TCPIP;Uid=admin;Pwd=;
                                    string drivername = db.Driver.TrimStart(new char[] { '{' });
                                    drivername = drivername.TrimEnd(new char[] { '}' });

                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Driver", string.Format("{{{0}}}", db.Driver), ConnStringParameter.ConnStringParameterType.standard));
                                    // Hostname is the name the forward DB2 case reads back into
                                    // ServerName.
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Hostname", db.ServerName, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Database", db.DatabaseName, ConnStringParameter.ConnStringParameterType.standard));
                                    // "50000";                                                                        
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Port", db.Port.ToString(), ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Protocol", db.Protocol, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Uid", db.UserID, ConnStringParameter.ConnStringParameterType.standard));
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "Pwd", db.Password, ConnStringParameter.ConnStringParameterType.password));
                                    // '1' makes db2 return long struct. data like text correctly                                                          
                                    newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "LONGDATACOMPAT", "1", ConnStringParameter.ConnStringParameterType.standard));

                                    DatabaseList[currID] = newDB;
                                    break;
                                } // ODBC_db2

                            // A generic ODBC entry has its Provider string split back into
                            // numbered parameters, which reverses how the forward Unknown case
                            // folds parameters into Provider.
                            case E_DatabaseType.Database_Odbc:
                                {
                                    newDB = new Database();
                                    newDB.ID = currID;
                                    newDB.Name = db.Name;

                                    newDB.DBType = E_DatabaseType.Database_Odbc;
                                    newDB.OdbcSubType = E_OdbcSubType.Unknown;
                                    // With a null Provider, no parameters are added, and the entry
                                    // holds only ID, Name, type and subtype.
                                    if (db.Provider != null)
                                    {
                                        string[] provider = db.Provider.Split(new char[] { ';' });                                        
                                        foreach (string param in provider)
                                        {
                                            // Empty segments, such as the one after a trailing
                                            // ';', are skipped.
                                            if (!string.IsNullOrEmpty(param))
                                            {                                               
                                                // Splits at every '='. Example: the segment Pwd=a=b
                                                // gives the pieces Pwd, a and b.
                                                string[] temp = param.Split(new char[] { '=' });
                                                // If more than one '=' is used the value part will be split to, we have to put all parts together!
                                                if (temp.Length >= 1 && !string.IsNullOrEmpty(temp[0]))
                                                {
                                                    // A segment whose name part is empty, such as =x,
                                                    // has already been dropped by the check above.
                                                    if (temp.Length > 1)
                                                    {
                                                        string paramValue = temp[1];
                                                        // Pieces after the first '=' are joined back with
                                                        // '=', so Pwd=a=b yields name Pwd and value a=b.
                                                        if (temp.Length > 2)
                                                        {                                                           
                                                            for (int i = 2; i < temp.Length; i++)
                                                            {
                                                                if (!string.IsNullOrEmpty(temp[i]))
                                                                    paramValue += "=" + temp[i];
                                                            }
                                                        }

                                                        // TrimStart and TrimEnd with an empty char array
                                                        // strip white space, so ' pwd ' also matches. The
                                                        // comparison is upper-cased, so Pwd, PWD, Password
                                                        // and PASSWORD all get the password type.
                                                        if (((temp[0].TrimStart(new char[] { }).TrimEnd(new char[] { })).ToUpper() == "PWD") ||
                                                           ((temp[0].TrimStart(new char[] { }).TrimEnd(new char[] { })).ToUpper() == "PASSWORD"))
                                                        {
                                                            // The stored name loses only its leading spaces;
                                                            // trailing spaces stay in it.
                                                            newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, temp[0].TrimStart(new char[] { ' ' }), paramValue, ConnStringParameter.ConnStringParameterType.password));
                                                        }
                                                        else
                                                        {
                                                            newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, temp[0].TrimStart(new char[] { ' ' }), paramValue, ConnStringParameter.ConnStringParameterType.standard));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A segment without '=' becomes a parameter with an
                                                        // empty name, and the segment text, leading spaces
                                                        // removed, becomes its value.
                                                        newDB.ParameterList.Add(new ConnStringParameter(newDB.ParameterList.Count + 1, "", temp[0].TrimStart(new char[] { ' ' }), ConnStringParameter.ConnStringParameterType.standard));
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // finshed
                                    DatabaseList[currID] = newDB;
                                    // The rebuilt entry has already replaced the old one under the
                                    // same key; types without a case leave the stored entry
                                    // unchanged.
                                    break;
                                }// ODBC_unknown

                        } // switch
                    }
                } 
            }


        }

       

        #endregion


        #region Constructors
 
        /// <summary>
        /// Standard class constructor
        /// </summary>
        public TF6420ConfigData()
        {
        }

        #endregion

    } // TF6420ConfigData
}
