using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// Represents a collection of the 3D float
    /// </summary>
    public class Point3DFCollection : List<Point3DF>
    {
        /// <summary>
        /// the first element of this collection
        /// </summary>
        public Point3DF First()
        {
            // Throws ArgumentOutOfRangeException on an empty list, like the indexer.
            return this[0];
        }

        /// <summary>
        /// the first which is different from the first element 
        /// </summary>
        /// <param name="maxSearch">the max count of elements to search</param>
        public Point3DF FirstDiff(int maxSearch = int.MaxValue)
        {
            // Looks at indexes 1 to maxSearch - 1 for a point unequal to the first.
            var f = this[0];
            var c = this.Count;

            if (maxSearch < this.Count)
            {
                c = maxSearch;
            }

            for (int i = 1; i < c; i++)
            {
                var tmp = this[i];
                if (tmp != f)
                    return tmp;
            }

            // When all searched points equal the first, a point shifted by 1 on Z is made up so
            // the result still differs from the first.
            return new Point3DF { X = f.X, Y = f.Y, Z = f.Z + 1 };
        }

        /// <summary>
        /// the last element of this collection
        /// </summary>
        public Point3DF Last()
        {
            return this[this.Count - 1];
        }

        /// <summary>
        /// the last which is differte from the last element
        /// </summary>
        /// <param name="maxSearch">the max count of elements to search</param>
        public Point3DF LastDiff(int maxSearch = int.MaxValue)
        {
            // Searches backwards from the second last point, down to index Count - maxSearch.
            var f = this[this.Count - 1];
            var c = 0;

            if (maxSearch < this.Count)
            {
                c = this.Count - maxSearch;
            }

            for (int i = this.Count - 2; i >= c; i--)
            {
                var tmp = this[i];
                if (tmp != f)
                    return tmp;
            }

            // Same fallback as FirstDiff: the last point moved by 1 on Z.
            return new Point3DF { X = f.X, Y = f.Y, Z = f.Z + 1 };
        }
    }
}
