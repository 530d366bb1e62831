using System;
using System.Collections.Generic;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API.Model;
using Xunit;

namespace Tests.DataScout
{
    public class TrackRuleTests
    {
        // An array track growing from 2 to 3 elements gets one graph more, one per element; a
        // copy keeps its oversampling.
        [Fact]
        public void ArrayTrackKeepsOneGraphPerElementAndCopiesOversampling()
        {
            var track = new ArrayTrack { BaseType = TypeManager.Instance.GetSingleType(TypeCode.Double), ArrayLength = 2 };
            track.IsImage = true;
            track.IsImage = false;
            Assert.Equal(2, track.Graphs.Count);
            track.ArrayLength = 3;
            track.IsImage = true;
            track.IsImage = false;
            Assert.Equal(3, track.Graphs.Count);

            track.IsOversampling = true;
            Assert.True(((ArrayTrack)track.Clone()).IsOversampling);
        }

        // A fusion chart reads a sequence by index, the first sample included.
        [Fact]
        public void FusionChartReturnsTheFirstSample()
        {
            var sequence = new CustomSequence();
            sequence.AddData(new List<object> { 1.5, 2.5 });
            Assert.Equal(1.5, new YIFusionChart().GetAcquisitionData(0, sequence).Item2);
        }

        // A fusion channel of a 3 and a 5 sample sequence reaches the end of the longer one.
        [Fact]
        public void FusionChannelEndsWithItsLongestSequence()
        {
            var channel = new FusionChannel();
            foreach (int count in new[] { 3, 5 })
            {
                var sequence = new AcquisitionSequence();
                sequence.AddData(new List<object>(new object[count]));
                var interpreter = new AcquisitionInterpreter();
                channel.AddMember(interpreter);
                interpreter.Acquisition = sequence;
            }
            Assert.Equal(5.0, channel.MaxEndIndex());
        }
    }
}
