using System;
using System.IO;
using TwinCAT.Scope2.Export.Diadem;
using Xunit;

namespace Tests.Diadem
{
    public class DatExportTests
    {
        [Fact]
        public void TwoChannelsGiveHeaderBlocksAndLittleEndianDoubles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dat-" + Guid.NewGuid().ToString("N"));
            // Each row is time, a, b, so channel b holds -2.5 and 4.0.
            var rows = new[] { new[] { 0.0, 1.0, -2.5 }, new[] { 0.5, 3.25, 4.0 } };
            string header = Examples.Scope.DatVerb.Export(dir, "rec", new[] { "a", "b" }, rows);

            string text = File.ReadAllText(header);
            Assert.StartsWith("DIAEXTENDED {@:ENGLISH", text);
            Assert.Contains("#BEGINGLOBALHEADER", text);
            Assert.Equal(2, text.Split(new[] { "#BEGINCHANNELHEADER" }, StringSplitOptions.None).Length - 1);
            // Newlines are normalised first, so the check holds whatever Environment.NewLine is.
            Assert.Contains("200,b\r\n", text.Replace(Environment.NewLine, "\r\n"));
            byte[] b = File.ReadAllBytes(Path.Combine(dir, "rec_b.R64"));
            // Each channel gets its own file of little-endian doubles: two rows × 8 bytes = 16.
            // The first 8 bytes are -2.5.
            Assert.Equal(16, b.Length);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 4, 0xC0 }, new ArraySegment<byte>(b, 0, 8));
            Assert.Equal(4.0, BitConverter.ToDouble(b, 8));
        }

        [Fact]
        public void TimestampRecordsAreInDiademSecondsBeforeTheValue()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var file = new DatFile(dir);
            file.CreateDIAdemDATChannelDataFile("x", "x", "R64");
            // 600000000 in 100 ns units is 60 s. It is stored as 50522659260 s, so the two time
            // bases differ by 50522659200 s. The timestamp is written ahead of the value in the
            // same file.
            file.getDIAdemChannelDataFile("x").WriteChannelData(new DIAdemChannelData(600000000L, 7.0));
            file.Close();
            byte[] b = File.ReadAllBytes(Path.Combine(dir, "x.R64"));
            Assert.Equal(50522659260.0, BitConverter.ToDouble(b, 0));
            Assert.Equal(7.0, BitConverter.ToDouble(b, 8));
            Assert.Equal(1u, file.getDIAdemChannelDataFile("x").nValueCount);
        }

        [Fact]
        public void ClosedDataFilesAreDeletedWithTheirHeader()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var dat = new DatContainer(dir);
            dat.DATDataFile.CreateDIAdemDATChannelDataFile("a", "rec_a", "R64");
            dat.DATDataFile.CreateDIAdemDATChannelDataFile("b", "rec_b", "R64");
            dat.DATDataFile.getDIAdemChannelDataFile("a").WriteChannelData(new DIAdemChannelData(0, 1.0), false);
            dat.DATHeaderFile.createDATHeaderFile("rec");
            dat.DATDataFile.Close();
            // Delete removes the header and every channel data file, including b, which was
            // created but never written.
            dat.Delete();
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void HeaderThatCannotBeWrittenThrows()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dat-" + Guid.NewGuid().ToString("N"), "missing");
            // The parent directory does not exist, so creating the header fails with an IO
            // exception. It does not fail silently.
            Assert.ThrowsAny<IOException>(() => new DatHeaderFile(dir).createDATHeaderFile("rec"));
        }
    }
}
