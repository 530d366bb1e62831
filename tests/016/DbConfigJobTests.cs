using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Examples.Scope;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.Errors;
using TwinCAT.Ads;
using Xunit;

namespace Tests.DBSrvConfiguration
{
    /// <summary>Tests of the database-server configuration, on the example's files.</summary>
    public class DbConfigJobTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>
        /// Every call makes a new folder, so file names never clash between tests.
        /// </summary>
        internal static string Temp(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "dbcfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        internal static ConfigurationFile Read(string path)
        {
            var file = new ConfigurationFile();
            Assert.True(file.ReadConfigXML(path));
            return file;
        }

        [Fact]
        public void ReadsBothFormatsWithDecryptedPasswords()
        {
            // A 2.0 file reads with every password already decrypted.
            ConfigurationFile v2 = Read(Data("dbsrv-2.xml"));
            Assert.Equal(ConfigurationFile.ConfigurationFileType.FileType2_0, v2.ConfigFileType);
            Assert.Equal("cfg-secret", v2.ConfigPwd);
            TF6420ConfigData c = v2.Config;
            Assert.Equal("sa-secret", c.DatabaseList[1].Password);
            Assert.True(c.DatabaseList[1].Authentication);
            // An ODBC database keeps its password as the "Pwd" parameter.
            Assert.Equal("odbc-secret", c.DatabaseList[2].ParameterList.Single(p => p.ParameterName == "Pwd").ParameterValue);
            Assert.Equal("logger", c.DatabaseList[2].UserID);
            Assert.Equal("cert-secret", c.DatabaseList[3].SslCertPassword);
            Assert.Equal(E_AuthenticationMechanism.x509Cert, c.DatabaseList[3].AuthenticationMechanism);
            Assert.Equal(new[] { "PLC1", "PLC2" }, c.AdsDeviceList.Values.Select(d => d.Name));
            Assert.Equal(3000, c.AdsDeviceList[1].Timeout);
            Assert.Equal(E_WriteMode.RINGBUFFER_COUNT, c.AutoLogGroupList[1].WriteMode);
            Assert.Equal(new[] { "Speed", "Stamp" }, c.TableList[2].Columns.Select(col => col.Name));
            Assert.Equal(2, c.SymbolsList[1].Count);

            // The 1.0 format reads into the same model, with a log group pointing at its table
            // through DBTableID.
            ConfigurationFile v1 = Read(Data("dbsrv-1.xml"));
            Assert.Equal(ConfigurationFile.ConfigurationFileType.FileType1_0, v1.ConfigFileType);
            Assert.Equal("sa-old", v1.Config.DatabaseList[1].Password);
            Assert.Equal("Temps", v1.Config.TableList[v1.Config.AutoLogGroupList[1].DBTableID].TableName);
            Assert.Equal(E_WriteDirection.DeviceAsTarget, v1.Config.AutoLogGroupList[2].WriteDirection);
            Assert.Equal(E_LogMode.onChange, v1.Config.AutoLogGroupList[2].LogMode);
        }

        [Theory]
        [InlineData("dbsrv-2.xml")]
        [InlineData("dbsrv-1.xml")]
        public void WritesEncryptedPasswordsAndReadsBackTheSameModel(string name)
        {
            ConfigurationFile file = Read(Data(name));
            string path = Temp(name);
            // The second argument is the target system's AMS Net ID. A 2.0 file gives it back as
            // TargetSystem.
            Assert.True(file.WriteConfigXML(path, "5.1.2.3.1.1"));
            string text = File.ReadAllText(path);
            // No plain password may reach the file: both the "-secret" and the "-old" values must
            // be stored encrypted.
            Assert.DoesNotContain("secret", text);
            Assert.DoesNotContain("-old", text);
            ConfigurationFile again = Read(path);
            // The reread must describe the same model, config password included.
            Assert.Equal(DbReadVerb.Describe(file.Config, file.ConfigPwd), DbReadVerb.Describe(again.Config, again.ConfigPwd));
            if (name == "dbsrv-2.xml")
            {
                // In the file, the ODBC password parameter holds the #PWD# placeholder instead of
                // the value.
                Assert.Contains("<Parameter Name=\"Pwd\" Value=\"#PWD#\" />", text);
                Assert.Equal("5.1.2.3.1.1", again.TargetSystem);
            }
        }

        [Fact]
        public void EditsAddDatabaseAndDeviceStorePasswordAndDeleteDatabase()
        {
            string path = Temp("edit.xml");
            // The edits below write to the file in place, so they work on a copy.
            File.Copy(Data("dbsrv-2.xml"), path);
            ConfigurationFile file = Read(path);
            file.AddDatabaseConfig(new Database { ID = 4, Name = "Archive", DBType = E_DatabaseType.MS_Server, ServerName = "localhost", DatabaseName = "Archive", UserID = "archiver", Password = "arch-secret" });
            file.AddADSDeviceConfig(new ADSDevice { ID = 3, Name = "PLC3", DeviceNetID = AmsNetId.Local, DevicePort = 853 });
            var doc = new XmlDocument();
            doc.Load(path);
            // The password is set for database 3 through the document loaded from the same path.
            file.AddPassword(3, "mongo-secret", ref doc, path, true);
            file.DeleteDatabase(1);

            ConfigurationFile again = Read(path);
            TF6420ConfigData c = again.Config;
            // Keys are sorted because the dictionary's order is not asserted.
            Assert.Equal(new uint[] { 2, 3, 4 }, c.DatabaseList.Keys.OrderBy(k => k));
            Assert.Equal("arch-secret", c.DatabaseList[4].Password);
            Assert.Equal("mongo-secret", c.DatabaseList[3].Password);
            Assert.Contains("<AdsDevice DeviceName=\"PLC3\">", File.ReadAllText(path));
            // A deleted ID throws TcDBSrvException, not a key lookup error.
            var e = Assert.Throws<TcDBSrvException>(() => c.DatabaseList[1]);
            Assert.Equal("Unknown database id.", e.Message);
        }

        [Fact]
        public void ConvertsBetweenFileVersions()
        {
            ConfigurationFile file = Read(Data("dbsrv-1.xml"));
            // Converting from 1.0 to 2.0 turns ODBC_MySQL into Database_Odbc with a MySQL subtype.
            // Its settings become parameters, with Uid and Pwd empty.
            file.Config.Convert(file.ConfigFileType, ConfigurationFile.ConfigurationFileType.FileType2_0);
            IDatabase odbc = file.Config.DatabaseList[2];
            Assert.Equal(E_DatabaseType.Database_Odbc, odbc.DBType);
            Assert.Equal(E_OdbcSubType.MySQL, odbc.OdbcSubType);
            Assert.Equal("Driver={MySQL ODBC 8.0 Driver};Server=localhost;Database=plant;Port=3306;Option=3;Uid=;Pwd=",
                string.Join(";", odbc.ParameterList.Select(p => p.ParameterName + "=" + p.ParameterValue)));

            // With version 2.1 set, the written file reads back as 2.0 and can be converted down
            // again.
            file.FileVersion = "2.1";
            string path = Temp("v2.xml");
            Assert.True(file.WriteConfigXML(path, "127.0.0.1.1.1"));
            ConfigurationFile v2 = Read(path);
            // Converting down restores the driver without its braces, port 3306 from the Port
            // parameter, and each database's table name.
            v2.Config.Convert(v2.ConfigFileType, ConfigurationFile.ConfigurationFileType.FileType1_0);
            IDatabase back = v2.Config.DatabaseList[2];
            Assert.Equal(E_DatabaseType.ODBC_MySQL, back.DBType);
            Assert.Equal("MySQL ODBC 8.0 Driver", back.Driver);
            Assert.Equal(3306u, back.Port);
            Assert.Equal("Recipes", back.TableName);
            Assert.Equal("Temps", v2.Config.DatabaseList[1].TableName);
        }

        [Fact]
        public void SerializesAndDeserializesEachBaseObject()
        {
            TF6420ConfigData c = Read(Data("dbsrv-2.xml")).Config;
            string dir = Path.GetDirectoryName(Temp("x"));
            // The verb returns 0 and writes one file per object, named type_ID.xml.
            Assert.Equal(0, new DbObjectsVerb().Run(new[] { Data("dbsrv-2.xml"), dir }));
            var db = (IDatabase)TF6420BaseObjectXMLSerializer.Deserialize(Path.Combine(dir, "Database_3.xml"), E_DBSrvObjType.Database);
            // Deserializing from a file gives the password decrypted, while the file itself holds
            // no plain secret.
            Assert.Equal("cert-secret", db.SslCertPassword);
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(dir, "Database_1.xml")));
            var sym = (ISymbol)TF6420BaseObjectXMLSerializer.Deserialize(TF6420BaseObjectXMLSerializer.Serialize(c.SymbolsList[2][0]), E_DBSrvObjType.Symbol, false);
            Assert.Equal("MAIN.nSpeed", sym.Name);
            Assert.Equal(100u, sym.IndexOffset);
            var table = (ITable)TF6420BaseObjectXMLSerializer.Deserialize(Path.Combine(dir, "Table_2.xml"), E_DBSrvObjType.Table);
            Assert.Equal(E_ColumnMode.TIMESTAMP, table.Columns[1].Mode);
        }

        [Fact]
        public void UploadsInChunksAndDownloadsWithLengthPrefix()
        {
            byte[] data = File.ReadAllBytes(Data("dbsrv-2.xml"));
            var server = new ConfigurationFile { ConfigPath = Temp("server.xml") };
            // Mode 0 appends chunks of up to 1000 bytes, and each call returns 4 zero bytes. A
            // 3000-byte file would take three calls.
            for (int i = 0; i < data.Length; i += 1000)
                Assert.Equal(new byte[4], server.UploadConfigXML(0, data.Skip(i).Take(1000).ToArray()));
            // After modes 1 and 2, the server's Config holds the uploaded file.
            Assert.Equal(new byte[4], server.UploadConfigXML(1, new byte[0]));
            Assert.Equal(new byte[4], server.UploadConfigXML(2, new byte[0]));
            Assert.Equal("sa-secret", server.Config.DatabaseList[1].Password);

            // The 8-byte head has the file length at offset 4. Asking for length + 4 returns a
            // 4-byte prefix followed by the file.
            byte[] head = server.DownloadConfigXML(0, 8);
            uint length = BitConverter.ToUInt32(head, 4);
            Assert.Equal((uint)data.Length, length);
            byte[] content = server.DownloadConfigXML(1, length + 4);
            Assert.Equal(data, content.Skip(4).ToArray());
            Assert.Equal(new byte[8], server.DownloadConfigXML(2, 8));
        }

        [Fact]
        public void OpensAnAdsClientToTheConfiguredDeviceAndWritesEachSymbolByItsType()
        {
            var output = new StringWriter();
            // Console output is captured and put back in finally, so a failing run cannot leave
            // later output in the StringWriter.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Device 2 gets 1500, true and 7.5, one value per symbol. 1500 is 0x5DC,
                // little-endian DC-05-00-00. 7.5 as REAL is 0x40F00000, or 00-00-F0-40.
                Assert.Equal(0, new DbAdsVerb().Run(new[] { Data("dbsrv-2.xml"), "2", "1500", "true", "7.5" }));
            }
            finally
            {
                Console.SetOut(console);
            }
            string text = output.ToString();
            Assert.Contains("device 'PLC2' at 127.0.0.1.1.1:852: client timeout 5000, state Run", text);
            Assert.Contains("MAIN.nSpeed (16448:100 DINT): device holds DC-05-00-00, read back 1500", text);
            Assert.Contains("MAIN.bEnabled (16448:104 BOOL): device holds 01, read back True", text);
            Assert.Contains("MAIN.fRatio (16448:108 REAL): device holds 00-00-F0-40, read back 7.5", text);
        }
    }
}
