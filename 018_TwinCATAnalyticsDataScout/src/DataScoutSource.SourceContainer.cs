/*
 * Holds the read state for one group of tracks that share a timeline. It records which output row
 * positions the group fills, the converter for each position, and the variables to request from
 * each data element. It also keeps the open inner source and its row enumerator, which
 * DataScoutSource.ReadRowValues swaps out as samples move past LastSample.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Analytics.DataScout
{
    partial class DataScoutSource
    {
        private class SourceContainer
        {
            public SourceContainer(IEnumerable<DataElement> elements, List<int> positions, Dictionary<int, Func<object, object>> converter, Dictionary<DataElement, IEnumerable<Variable>> variables)
            {
                this.ImagePositions = positions;
                this.Converter = converter;
                this.Variables = variables;
                this.DataElements = elements;
                // -1 is below sample 0, so ReadRowValues opens a source for this group at its
                // first sample.
                LastSample = -1;
                HasTimeLine = false;
            }

            public SourceContainer(IEnumerable<DataElement> elements, List<int> positions, Dictionary<int, Func<object, object>> converter, Dictionary<DataElement, IEnumerable<Variable>> variables, bool hasTimeLine, int timeLinePos) : this(elements, positions, converter, variables)
            {
                HasTimeLine = hasTimeLine;
                // timeLinePos is an output row index, compared against ImagePositions when rows
                // are copied. The inner source's InitRead may rewrite HasTimeLine later.
                TimeLineImagePosition = timeLinePos;
            }

            public TwinCAT.Measurement.Export.Utilities.ISource Source { get; set; }
            public long LastSample { get; set; }
            public List<int> ImagePositions { get; }
            public Dictionary<int, Func<object, object>> Converter { get; }
            public IEnumerable<DataElement> DataElements { get; }
            public Dictionary<DataElement, IEnumerable<Variable>> Variables { get; }
            public IEnumerator<object[]> ReadEnumerator { get; set; }
            public bool HasTimeLine { get; set; }
            public int TimeLineImagePosition { get; set; }
        }
    }
}
