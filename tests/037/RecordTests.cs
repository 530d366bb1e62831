using System;
using System.IO;
using TwinCAT.TargetBrowser.Definition;
using Xunit;
using Record = TwinCAT.TargetBrowser.Definition.Record;

namespace Tests.TargetBrowserDefinition
{
    public class RecordTests
    {
        [Fact]
        public void RecordWrittenAndReadBackKeepsItsRangeAliasAndTagsInItsBufferSize()
        {
            var start = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Local);
            var record = new Record(42, new TimeRange(start, start.AddSeconds(90)), "Läuft", new TagCollection { new Tag("FilePath", "C:\\data\\a.svdx"), new Tag("State", "") });
            var stream = new MemoryStream();
            record.Write(new BinaryWriter(stream));
            // The buffer size must equal the bytes written, including the non-ASCII alias and the
            // empty tag.
            Assert.Equal(record.GetBufferSize(), stream.Length);

            stream.Position = 0;
            var read = new Record(new BinaryReader(stream));
            Assert.Equal(42, read.ID);
            Assert.Equal("Läuft", read.Alias);
            Assert.Equal(record.TimeRange, read.TimeRange);
            // 90 s is 900,000,000 ticks of 100 ns.
            Assert.Equal(900000000L, read.TimeRange.TickRange);
            Assert.Equal(2, read.Tags.Count);
            Assert.Equal("C:\\data\\a.svdx", read.Tags[0].Value);

            Record copy = record.Clone();
            // Clone copies the time range, so changing the copy leaves the original's end at start
            // + 90 s.
            copy.TimeRange.EndTime = start;
            Assert.Equal(start.AddSeconds(90), record.TimeRange.EndTime);
        }

        [Fact]
        public void TimeRangeIsEmptyOrInvalidByItsEnds()
        {
            var t = new DateTime(2024, 1, 1);
            // A default range is empty.
            Assert.True(new TimeRange().IsEmpty);
            Assert.True(new TimeRange(t, t.AddTicks(1)).IsValid);
            Assert.False(new TimeRange(t, t.AddTicks(1)).IsEmpty);
            // A start after the end is invalid.
            Assert.False(new TimeRange(t.AddTicks(1), t).IsValid);
        }
    }
}
