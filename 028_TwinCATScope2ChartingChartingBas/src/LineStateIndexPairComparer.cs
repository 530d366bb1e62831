/*
 * Pairs a sample index with Linestate flags and orders pairs by index alone, ascending. The
 * comparer hands off to CompareTo, so sorting never looks at the states.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class LinestateIndexPair : IComparable<LinestateIndexPair>
    {
        public Linestate[] LineState;
        public int Index;

        public LinestateIndexPair(int index, params Linestate[] lst)
        {
            this.LineState = lst;
            this.Index = index;
        }

        public int CompareTo(LinestateIndexPair other)
        {
            return this.Index.CompareTo(other.Index);
        }
    }

    public class LineStateIndexPairComparer : Comparer<LinestateIndexPair>
    {
        public override int Compare(LinestateIndexPair x, LinestateIndexPair y)
        {
            // A null x throws NullReferenceException; a null y throws inside CompareTo.
            return x.CompareTo(y);
        }

    }
}
