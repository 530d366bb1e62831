using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TwinCAT.Scope2.Export.Diadem;
using Xunit;

namespace Tests.Diadem
{
    public class TdmsExportTests
    {
        static string NewPath(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tdms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void TwoGroupsThreeChannelsReadBackWithPropertiesValuesAndTimes()
        {
            string path = NewPath("run.tdms");
            var rows = new[] { new[] { 1700000000.0, 1500, 2.5, 21.5 }, new[] { 1700000000.5, 1510.25, 2.75, 21.625 }, new[] { 1700000001.0, 1495, -0.5, 21.75 } };
            // Names are read as group/channel[unit]. A name without a group slash, such as
            // "temperature", takes the group given before it in the path. A time axis is written
            // per group, so 3 channels in 2 groups give 5 channels.
            var written = Examples.Scope.TdmsVerb.Export(path, new[] { "Motor/speed[rpm]", "Motor/torque[Nm]", "Ambient/temperature" }, rows);

            Assert.Equal(5, written.Count);
            var tdms = new TdmsReader(path);
            Assert.Equal("run", tdms.Properties["/"]["name"]);
            Assert.Equal("CSV export", tdms.Properties["/"]["title"]);
            Assert.Equal(3, tdms.Properties["/"]["rows"]);
            Assert.IsType<DateTime>(tdms.Properties["/"]["datetime"]);
            Assert.Equal("ChannelCount: 2", tdms.Properties["/'Motor'"]["description"]);
            Assert.Equal(1, tdms.Properties["/'Ambient'"]["channels"]);
            Assert.Equal(new object[] { 1500.0, 1510.25, 1495.0 }, tdms.Values["/'Motor'/'speed'"]);
            Assert.Equal(new object[] { 2.5, 2.75, -0.5 }, tdms.Values["/'Motor'/'torque'"]);
            Assert.Equal(new object[] { 21.5, 21.625, 21.75 }, tdms.Values["/'Ambient'/'temperature'"]);
            var torque = tdms.Properties["/'Motor'/'torque'"];
            Assert.Equal(new object[] { "CSV column 2", "Nm", 2, -0.5, 2.75 },
                new[] { torque["description"], torque["unit_string"], torque["column"], torque["minimum"], torque["maximum"] });
            var t0 = new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc);
            // The first column is Unix seconds: 1700000000 is 2023-11-14 22:13:20 UTC.
            Assert.Equal(new object[] { t0, t0.AddMilliseconds(500), t0.AddSeconds(1) }, tdms.Values["/'Ambient'/'Time axis'"]);
            Assert.Equal(tdms.Values["/'Ambient'/'Time axis'"], tdms.Values["/'Motor'/'Time axis'"]);
            // An index file with the suffix "_index" is written next to the data file.
            Assert.Equal("TDSh", Encoding.ASCII.GetString(File.ReadAllBytes(path + "_index"), 0, 4));
        }

        [Fact]
        public void ChannelTimeAxisFollowsOffsetAndValuesAreMaskedScaledFromStartIndex()
        {
            string path = NewPath("raw.tdms");
            var t = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc).AddTicks(1234567);
            // UTCTimeOffset is static, so it is reset in finally; otherwise it would leak into the
            // other tests.
            TdmsWrapper.UTCTimeOffset = 2;
            try
            {
                var tdms = new TdmsWrapper(path);
                tdms.AddTDMSGroup("g", "", false);
                tdms.AddTDMSChannel("g", "Time axis (raw)", CommonTdms.DDCDataType.DDC_Timestamp, "", "s");
                // The arguments are scale 2, offset 1, mask 0x0F, with min/max tracked. The stored
                // values are (raw & 0x0F) × 2 + 1.
                tdms.AddTDMSChannel("g", "raw", CommonTdms.DDCDataType.DDC_Int16, "", "V", 2.0, 1.0, 0x0F, true);
                foreach (var p in new object[] { (byte)3, (short)-4, 1.5f, 7L, true })
                    tdms.AddTDMSChannelProperty("g", "raw", p.GetType().Name, p);
                tdms.addTDMSChannelValue("g", "raw", new List<object> { (short)99, (short)0x13, (short)0x2A },
                    new List<long> { 0, t.ToFileTimeUtc(), t.AddSeconds(1).ToFileTimeUtc() }, 1);
                tdms.setChannelMinMax("g", "raw");
                tdms.TDMSFile_Save();
                tdms.TDMSFile_Close();
            }
            finally
            {
                TdmsWrapper.UTCTimeOffset = 0;
            }

            var read = new TdmsReader(path);
            Assert.Equal(new object[] { t.AddHours(2), t.AddHours(2).AddSeconds(1) }, read.Values["/'g'/'Time axis (raw)'"]);
            Assert.Equal(new object[] { (short)7, (short)21 }, read.Values["/'g'/'raw'"]);
            var props = read.Properties["/'g'/'raw'"];
            // An Int64 property reads back as Single 7 and a Boolean as the text "True". Minimum
            // and maximum are taken from the scaled values.
            Assert.Equal(new object[] { (byte)3, (short)-4, 1.5f, 7f, "True", 7.0, 21.0 },
                new[] { props["Byte"], props["Int16"], props["Single"], props["Int64"], props["Boolean"], props["minimum"], props["maximum"] });
        }

        [Fact]
        public void SignedByteValuesAreWrittenAsInt16WithTheirMinimumAndMaximum()
        {
            string path = NewPath("sint.tdms");
            var tdms = new TdmsWrapper(path);
            tdms.AddTDMSGroup("g", "", true);
            // A mask of all ones keeps every bit. With scale 1 and offset 0, the SINT values pass
            // through unchanged as Int16.
            tdms.AddTDMSChannel("g", "sint", CommonTdms.DDCDataType.DDC_Int16, "", "SINT", 1.0, 0.0, UInt64.MaxValue, true);
            tdms.AddTDMSChannel("g", "scaled", CommonTdms.DDCDataType.DDC_Int16, "", "SINT", 2.0, 1.0);
            var values = new List<object> { (sbyte)-5, (sbyte)0, (sbyte)100 };
            tdms.addTDMSChannelValue("g", "sint", values, new List<long> { 0, 1, 2 }, 0);
            tdms.addTDMSChannelValue("g", "scaled", values, new List<long> { 0, 1, 2 }, 0);
            tdms.setChannelMinMax("g", "sint");
            tdms.TDMSFile_Save();
            tdms.TDMSFile_Close();

            var read = new TdmsReader(path);
            Assert.Equal(new object[] { (short)-5, (short)0, (short)100 }, read.Values["/'g'/'sint'"]);
            Assert.Equal(new object[] { -5.0, 100.0 }, new[] { read.Properties["/'g'/'sint'"]["minimum"], read.Properties["/'g'/'sint'"]["maximum"] });
            // The scaled channel applies value × 2 + 1: -5 gives -9, 0 gives 1 and 100 gives 201.
            Assert.Equal(new object[] { (short)-9, (short)1, (short)201 }, read.Values["/'g'/'scaled'"]);
        }

        [Fact]
        public void ExistingFileIsReplacedNativeErrorsThrowAndDeleteRemovesBothFiles()
        {
            string path = NewPath("again.tdms");
            // A file already at the path is replaced, not appended to.
            File.WriteAllText(path, "old");
            var tdms = new TdmsWrapper(path);
            tdms.AddTDMSGroup("g", "", true);
            tdms.AddTDMSChannel("g", "c", CommonTdms.DDCDataType.DDC_Double, "", "");
            var duplicate = Assert.Throws<TDMSException>(() => tdms.AddTDMSChannel("g", "c", CommonTdms.DDCDataType.DDC_Double, "", ""));
            // A second channel with the same name in a group is refused, with the native error id
            // kept on the exception.
            Assert.Equal(CommonTdms.E_TDMSError.DDC_DuplicateChannelName, duplicate.ErrID);
            tdms.TDMSFile_Save();
            Assert.True(new TdmsReader(path).Properties.ContainsKey("/'g'/'c'"));
            tdms.Delete();
            Assert.False(File.Exists(path) || File.Exists(path + "_index"));

            // A path under a file cannot be opened; the constructor throws rather than returning
            // an unusable wrapper.
            var missing = Assert.Throws<TDMSException>(() => new TdmsWrapper(Path.Combine(path, "no", "x.tdms")));
            Assert.Equal(CommonTdms.E_TDMSError.DDC_StorageCouldNotBeOpened, missing.ErrID);
        }
    }
}
