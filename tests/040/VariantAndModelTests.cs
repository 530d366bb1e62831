using System;
using System.IO;
using Examples.UaBase;
using NormeTra.UaBase;
using Xunit;

namespace Tests.UaBase
{
    public class VariantAndModelTests
    {
        [Theory]
        [InlineData("i=85")]
        [InlineData("ns=2;s=Motor.Speed")]
        [InlineData("ns=1;g=09087e75-8e5e-499b-954f-f2a9603db28a")]
        [InlineData("ns=3;b=AQID")]
        public void NodeIdTextRoundTrips(string text)
        {
            // Every identifier form (numeric, string, GUID, opaque) must print back exactly as
            // parsed and compare equal when re-parsed.
            NodeId id = NodeId.Parse(text);
            Assert.Equal(text, id.ToString());
            Assert.Equal(id, NodeId.Parse(id.ToString()));
        }

        [Theory]
        [InlineData("ns=x;i=5")]
        [InlineData("i=abc")]
        [InlineData("q=1")]
        public void MalformedNodeIdIsBadNodeIdInvalid(string text)
        {
            var e = Assert.Throws<StatusException>(() => NodeId.Parse(text));
            Assert.Equal(StatusCodes.BadNodeIdInvalid, e.StatusCode.Code);
        }

        [Fact]
        public void VariantConvertsWithoutLossAndRefusesLoss()
        {
            Variant value = new Variant(new[] { 1, 200 });
            // Widening each element to Double never loses data. 200 also fits in a Byte, so that
            // conversion succeeds.
            Assert.Equal(new[] { 1.0, 200.0 }, value.ConvertTo(BuiltInType.Double).Value);
            Assert.Equal(new byte[] { 1, 200 }, value.ConvertTo(BuiltInType.Byte).Value);
            // 256 does not fit in a Byte, and 2.5 is not integral, so both conversions throw
            // instead of truncating.
            Assert.Throws<InvalidCastException>(() => new Variant(256).ToByte());
            Assert.Throws<InvalidCastException>(() => new Variant(2.5).ToInt32());
            // A byte array becomes a single ByteString, not an array of Byte.
            Assert.Equal(BuiltInType.ByteString, new Variant(new byte[] { 1 }).TypeInfo.BuiltInType);
        }

        [Fact]
        public void VariantHoldsAGuidMatrixAsUuids()
        {
            Guid id = Guid.NewGuid();
            // A 1x2 Guid matrix keeps its dimensions, and its elements are stored as Uuid.
            Matrix matrix = (Matrix)new Variant(new Guid[,] { { id, Guid.Empty } }, new TypeInfo(BuiltInType.Guid, 2)).Value;
            Assert.Equal(new[] { 1, 2 }, matrix.Dimensions);
            Assert.Equal(new[] { (Uuid)id, (Uuid)Guid.Empty }, matrix.Elements);
        }

        [Fact]
        public void ReferenceAddedAgainAfterAllReferencesToItsTargetWereRemovedIsFound()
        {
            ReferenceTable table = new ReferenceTable();
            ExpandedNodeId target = new ExpandedNodeId(new NodeId(100u));
            // Removing every reference to a target and then adding one again must leave that
            // reference findable.
            table.Add(ReferenceTypeIds.Organizes, false, target, false);
            table.Add(ReferenceTypeIds.HasComponent, false, target, false);
            table.Remove(ReferenceTypeIds.Organizes, false, target);
            table.Remove(ReferenceTypeIds.HasComponent, false, target);
            table.Add(ReferenceTypeIds.Organizes, false, target, false);

            Assert.Single(table.Find(ReferenceTypeIds.Organizes, false, false, null));
        }

        [Fact]
        public void ModelMapperReadsAndWritesThePropertiesByBrowsePath()
        {
            Motor motor = new Motor() { Speed = 1, Serial = "M-1", Temperature = new Sensor() { Reading = 21.5f } };
            ModelHandle handle = ModelVerb.Map(motor);
            ModelMapping speed = handle.Mappings.Find(m => m.ToString() == "/1:Speed");
            ModelMapping reading = handle.Mappings.Find(m => m.ToString() == "/1:Temperature");

            // The string "42.5" is converted to the property's type before it is written.
            Assert.True(ModelMapper.SetValue(null, speed, new DataValue(new Variant("42.5", null))));
            Assert.Equal(42.5, motor.Speed);
            Assert.Equal(21.5f, ModelMapper.GetValue(null, reading).Value);
        }

        [Fact]
        public void ModelMapperRefusesToWriteAReadOnlyMapping()
        {
            Motor motor = new Motor() { Serial = "M-1" };
            ModelMapping serial = ModelVerb.Map(motor).Mappings.Find(m => m.ToString() == "/1:SerialNumber");

            // Writing a read-only mapping returns false, leaves the property unchanged, and
            // records BadNotWritable.
            Assert.False(ModelMapper.SetValue(null, serial, new DataValue(new Variant("M-2"))));
            Assert.Equal("M-1", motor.Serial);
            Assert.Equal(StatusCodes.BadNotWritable, serial.StatusCode.Code);
        }

        [Fact]
        public void TraceFileHoldsOnlyTheEntriesUpToTheModuleLevel()
        {
            string file = Path.Combine(Path.GetTempPath(), "trace-" + Guid.NewGuid().ToString("N") + ".log.txt");
            // At level Warning, entries of level 1 and 2 are written and Info is left out.
            string text = TraceVerb.Write(file, TraceLevel.Warning);

            Assert.Contains("|1|Error entry", text);
            Assert.Contains("|2|Warning entry", text);
            Assert.DoesNotContain("Info entry", text);
        }

        [Fact]
        public void TraceFileOnARelativePathIsRotatedAndOnlyItsOwnOldBackupsAreDeleted()
        {
            // The relative path resolves against the working directory.
            string directory = "trace-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "notes.txt"), "keep");

            try
            {
                // Three opens with one backup allowed leave two trace files plus notes.txt. Files
                // the listener did not write are never deleted.
                for (int ii = 0; ii < 3; ii++)
                {
                    TraceFileListener listener = new TraceFileListener() { LogFilePath = directory + "/trace.log.txt", MaxLogFileBackups = 1 };
                    listener.Open();
                    listener.Close();
                }

                Assert.True(File.Exists(Path.Combine(directory, "notes.txt")));
                Assert.Equal(3, Directory.GetFiles(directory).Length);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void LiteralPatternDoesNotMatchALongerTarget()
        {
            // A pattern without wildcards must match the whole target, not just a prefix.
            Assert.False(Utils.Match("Motor1", "Motor", true));
        }

        [Fact]
        public void PathHelpersMakeValidNamesAndMatchPatterns()
        {
            // Each invalid file name character is replaced by '+'.
            Assert.Equal("a+b+c+.txt", FilePathUtils.MakeValidFileName("a:b*c?.txt"));
            // '?' matches one character and '*' matches any run.
            Assert.True(Utils.Match("Motor1.Speed", "Motor?.*", true));
            Assert.False(Utils.Match("Pump1.Speed", "Motor*", true));
        }

        [Fact]
        public void UadpMasksNameTheirFields()
        {
            // The flags enum's ToString lists each set field, separated by ", ".
            Assert.Equal("PublisherId, GroupHeader, Timestamp", ((UadpNetworkMessageContentMask)0x83).ToString());
            Assert.Equal(UadpDataSetMessageContentMask.Timestamp | UadpDataSetMessageContentMask.Status, (UadpDataSetMessageContentMask)5);
        }
    }
}
