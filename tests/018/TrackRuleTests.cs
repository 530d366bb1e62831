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
    }
}
