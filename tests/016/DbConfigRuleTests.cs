using System;
using System.IO;
using System.Linq;
using System.Xml;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.Encryption;
using TF6420DBSrv.Errors;
using Xunit;
using static Tests.DBSrvConfiguration.DbConfigJobTests;

namespace Tests.DBSrvConfiguration
{
    /// <summary>Rules and error paths that the configuration jobs rest on.</summary>
    public class DbConfigRuleTests
    {
        [Fact]
        public void PasswordsAreEncryptedReversiblyAndEmptyStaysEmpty()
        {
            // Each encryption of the same text gives a different string, yet both decrypt to the
            // input. Stored passwords can therefore only be compared after decrypting.
            string a = EncryptionClass.EncryptString("Pässwort <1>"), b = EncryptionClass.EncryptString("Pässwort <1>");
            Assert.NotEqual(a, b);
            Assert.DoesNotContain("Pässwort", a);
            Assert.Equal("Pässwort <1>", EncryptionClass.DecryptString(a));
            Assert.Equal("Pässwort <1>", EncryptionClass.DecryptString(b));
            // Null encrypts to an empty string and an empty string decrypts to an empty string, so
            // an absent password round-trips without an exception.
            Assert.Equal("", EncryptionClass.EncryptString(null));
            Assert.Equal("", EncryptionClass.DecryptString(""));
        }

        [Fact]
        public void UnreadablePasswordBlockOrUnknownVersionFailsTheRead()
        {
            string path = Temp("bad.xml");
            // Extra characters in the password block make it undecodable. ReadConfigXML then
            // returns false instead of throwing.
            File.WriteAllText(path, File.ReadAllText(Data("dbsrv-2.xml")).Replace("<GCfg Name=\"PwdInfos\">", "<GCfg Name=\"PwdInfos\">AAAA"));
            Assert.False(new ConfigurationFile().ReadConfigXML(path));
            // A file version the reader does not know also returns false, and ConfigFileType stays
            // Unspecified.
            File.WriteAllText(path, File.ReadAllText(Data("dbsrv-2.xml")).Replace("<FileVersion>2.1<", "<FileVersion>3.0<"));
            var file = new ConfigurationFile();
            Assert.False(file.ReadConfigXML(path));
            Assert.Equal(ConfigurationFile.ConfigurationFileType.Unspecified, file.ConfigFileType);
        }

        [Fact]
        public void WriterStoresPasswordsOnlyForAuthenticatingDatabases()
        {
            ConfigurationFile file = Read(Data("dbsrv-2.xml"));
            // With Authentication off, the writer stores no password for that database. The
            // password-type ODBC parameter of database 2 is still written.
            file.Config.DatabaseList[1].Authentication = false;
            string path = Temp("noauth.xml");
            Assert.True(file.WriteConfigXML(path, "127.0.0.1.1.1"));
            TF6420ConfigData c = Read(path).Config;
            Assert.Null(c.DatabaseList[1].Password);
            Assert.False(c.DatabaseList[1].Authentication);
            Assert.Equal("odbc-secret", c.DatabaseList[2].ParameterList.Last().ParameterValue);
        }

        [Fact]
        public void DeletedDatabaseTakesItsPasswordAlongAndStoringAgainReplacesIt()
        {
            string path = Temp("pwd.xml");
            File.Copy(Data("dbsrv-2.xml"), path);
            ConfigurationFile file = Read(path);
            // DeleteDatabase also removes the stored password of ID 1, so a new database reusing
            // that ID reads back with a null password.
            file.DeleteDatabase(1);
            file.AddDatabaseConfig(new Database { ID = 1, Name = "Again", DBType = E_DatabaseType.MS_Server, ServerName = "localhost" });
            Assert.Null(Read(path).Config.DatabaseList[1].Password);

            var doc = new XmlDocument();
            doc.Load(path);
            // Storing for the same ID first with false and then with true leaves only the second
            // value readable. Other databases' secrets stay untouched.
            file.AddPassword(3, "first", ref doc, path, false);
            file.AddPassword(3, "second", ref doc, path, true);
            TF6420ConfigData c = Read(path).Config;
            Assert.Equal("second", c.DatabaseList[3].Password);
            Assert.Equal("odbc-secret", c.DatabaseList[2].ParameterList.Last().ParameterValue);
        }

        [Fact]
        public void ConvertSplitsUnknownOdbcProvidersAndFirebirdDatabasesAndSkipsUnspecified()
        {
            var c = new TF6420ConfigData();
            c.DatabaseList.Add(1, new Database { ID = 1, DBType = E_DatabaseType.Database_Odbc, Provider = "DSN=plant; Pwd=a=b;" });
            c.DatabaseList.Add(2, new Database { ID = 2, DBType = E_DatabaseType.ODBC_Firebird, ServerName = "host", DatabaseName = @"D:\data\x.fdb", Driver = "FB" });
            // Converting from Unspecified changes nothing, so the Firebird entry keeps its type.
            c.Convert(ConfigurationFile.ConfigurationFileType.Unspecified, ConfigurationFile.ConfigurationFileType.FileType2_0);
            Assert.Equal(E_DatabaseType.ODBC_Firebird, c.DatabaseList[2].DBType);

            // 1.0 to 2.0 splits the provider at ';' and each part at its first '=' only, so
            // "Pwd=a=b" keeps "a=b" and becomes a password parameter. Firebird server and path are
            // joined as "host:path".
            c.Convert(ConfigurationFile.ConfigurationFileType.FileType1_0, ConfigurationFile.ConfigurationFileType.FileType2_0);
            var odbc = c.DatabaseList[1].ParameterList;
            Assert.Equal(new[] { "DSN=plant (standard)", "Pwd=a=b (password)" }, odbc.Select(p => p.ParameterName + "=" + p.ParameterValue + " (" + p.ParameterType + ")"));
            Assert.Equal(@"host:D:\data\x.fdb", c.DatabaseList[2].ParameterList.Single(p => p.ParameterName == "Database").ParameterValue);

            // 2.0 to 1.0 rejoins the parameters as "name=value;" with no spaces.
            // "host:D:\data\x.fdb" splits at the first colon, so the drive colon stays in the
            // path.
            c.Convert(ConfigurationFile.ConfigurationFileType.FileType2_0, ConfigurationFile.ConfigurationFileType.FileType1_0);
            Assert.Equal("DSN=plant;Pwd=a=b;", c.DatabaseList[1].Provider);
            Assert.Equal("host", c.DatabaseList[2].ServerName);
            Assert.Equal(@"D:\data\x.fdb", c.DatabaseList[2].DatabaseName);
        }

        [Fact]
        public void FirebirdDatabaseOnALocalDriveKeepsItsPath()
        {
            var c = new TF6420ConfigData();
            var db = new Database { ID = 1, DBType = E_DatabaseType.Database_Odbc, OdbcSubType = E_OdbcSubType.Firebird };
            db.ParameterList.Add(new ConnStringParameter(1, "Database", @"D:\data\x.fdb", ConnStringParameter.ConnStringParameterType.standard));
            c.DatabaseList.Add(1, db);
            // A value whose only colon follows a drive letter is a local path: the whole value
            // becomes DatabaseName and no server name is split off.
            c.Convert(ConfigurationFile.ConfigurationFileType.FileType2_0, ConfigurationFile.ConfigurationFileType.FileType1_0);
            Assert.Equal(@"D:\data\x.fdb", c.DatabaseList[1].DatabaseName);
            Assert.True(string.IsNullOrEmpty(c.DatabaseList[1].ServerName));
        }

        [Fact]
        public void OracleDatabasesKeepTheirTypeAndIdInTheOldFormat()
        {
            ConfigurationFile file = Read(Data("dbsrv-1.xml"));
            // An ODP Oracle database added to a file read in the old format keeps its type and
            // fields after writing and reading back.
            file.Config.DatabaseList.Add(7, new Database { ID = 7, Name = "Odp", DBType = E_DatabaseType.ODP_Oracle, ServerName = "ora", DatabaseName = "plant" });
            string path = Temp("oracle.xml");
            Assert.True(file.WriteConfigXML(path, "127.0.0.1.1.1"));
            IDatabase odp = Read(path).Config.DatabaseList[7];
            Assert.Equal(E_DatabaseType.ODP_Oracle, odp.DBType);
            Assert.Equal("plant", odp.DatabaseName);

            // AddDatabaseConfig on a freshly read file writes to that file's path; the OCI type
            // survives the next read.
            Read(path).AddDatabaseConfig(new Database { ID = 8, Name = "Oci", DBType = E_DatabaseType.OCI_Oracle, ServerName = "ora" });
            Assert.Equal(E_DatabaseType.OCI_Oracle, Read(path).Config.DatabaseList[8].DBType);
        }

        [Fact]
        public void ListsReportUnknownIdsWithTheirCodeAndIgnoreSettingThem()
        {
            var c = new TF6420ConfigData();
            // Setting an unknown ID through the indexer is ignored and adds no entry.
            c.AdsDeviceList[7] = new ADSDevice();
            Assert.Empty(c.AdsDeviceList);
            // Getting an unknown ID throws TcDBSrvException with a message specific to the list;
            // the symbols list carries error code 20.
            Assert.Equal("Unknown ADS device id.", Assert.Throws<TcDBSrvException>(() => c.AdsDeviceList[7]).Message);
            Assert.Equal("Unknown autolog group id.", Assert.Throws<TcDBSrvException>(() => c.AutoLogGroupList[1]).Message);
            Assert.Equal("Unknown table id.", Assert.Throws<TcDBSrvException>(() => c.TableList[1]).Message);
            Assert.Equal(20, Assert.Throws<TcDBSrvException>(() => c.SymbolsList[1]).ErrorCode.Code);
        }

        [Fact]
        public void TransferRefusesBadStepsAndSizes()
        {
            var server = new ConfigurationFile { ConfigPath = Temp("server.xml") };
            // Step 3 is not a transfer step and answers status 1 in the first four bytes.
            Assert.Equal(1u, BitConverter.ToUInt32(server.UploadConfigXML(3, new byte[0]), 0));
            // An upload is started with the unfinished text "<x" and continued with no bytes;
            // finishing it with step 2 answers 1.
            server.UploadConfigXML(0, new byte[] { (byte)'<', (byte)'x' });
            server.UploadConfigXML(1, new byte[0]);
            Assert.Equal(1u, BitConverter.ToUInt32(server.UploadConfigXML(2, new byte[0]), 0));

            // Download step 0 answers 1 for size 4 and 0 for size 8. Step 2 is refused, and step 1
            // asking for 100 bytes answers 1 both before and after a started download.
            Assert.Equal(1u, BitConverter.ToUInt32(server.DownloadConfigXML(0, 4), 0));
            Assert.Equal(1u, BitConverter.ToUInt32(server.DownloadConfigXML(2, 8), 0));
            Assert.Equal(1u, BitConverter.ToUInt32(server.DownloadConfigXML(1, 100), 0));
            Assert.Equal(0u, BitConverter.ToUInt32(server.DownloadConfigXML(0, 8), 0));
            Assert.Equal(1u, BitConverter.ToUInt32(server.DownloadConfigXML(1, 100), 0));
        }
    }
}
