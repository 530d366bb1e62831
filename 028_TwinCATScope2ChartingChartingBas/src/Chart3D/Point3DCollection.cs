using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// Doubly linked list of points with First, Last and Count kept in step by hand; no method here
    /// takes SyncRoot, so callers must lock it themselves.
    /// </summary>
    public class Point3DCollection<T1, T2, T3>
        where T1 : IConvertible, IComparable
        where T2 : IConvertible, IComparable
        where T3 : IConvertible, IComparable
    {
        public Point3DCollection()
        {
            SyncRoot = new object();
        }

        /// <summary>
        /// The SyncRoot property allows general object synchronization through the lock object's TryEnter method.
        /// </summary>
        public object SyncRoot { get; }

        public int Count { get; private set; } = 0;
        public Point3DItem<T1, T2, T3> First { get; private set; }
        public Point3DItem<T1, T2, T3> Last { get; private set; }

        /// <summary>
        /// Adds a Point to the Graph
        /// </summary>
        /// <param name="X">the X value</param>
        /// <param name="Y">the Y value</param>
        /// <param name="Z">the Z value</param>
        public void Add(T1 X, T2 Y, T3 Z)
        {
            Add(new Point3DItem<T1, T2, T3>(X, Y, Z));
        }

        /// <summary>
        /// Adds a Point to the Graph
        /// </summary>
        /// <param name="X">the X value</param>
        /// <param name="Y">the Y value</param>
        /// <param name="Z">the Z value</param>
        /// <param name="Time">the timestamp of the Point (the amount of ticks)</param>
        public void Add(T1 X, T2 Y, T3 Z, long Time)
        {
            Add(new Point3DItem<T1, T2, T3>(X, Y, Z, Time));
        }

        /// <summary>
        /// Avoid Exceptions by not allowing null as a parameter. Inserts a new value into the graph
        /// </summary>
        /// <param name="Point">the Point to add</param>
        private void Add(Point3DItem<T1, T2, T3> Point)
        {
            // Linking onto the old Last before replacing it keeps the Before chain unbroken; on an
            // empty list Before stays null and the point becomes both First and Last.
            Point.Before = Last;

            if (Last != null)
            {
                Last.Next = Point;
            }

            if (First == null)
            {
                First = Point;
            }

            Last = Point;
            Count++;
        }

        /// <summary>
        /// Inserts a Point at the beginning of the Collection without the time parameter
        /// </summary>
        /// <param name="X">the X value</param>
        /// <param name="Y">the Y value</param>
        /// <param name="Z">the Z value</param>
        public void Insert(T1 X, T2 Y, T3 Z)
        {
            Insert(new Point3DItem<T1, T2, T3>(X, Y, Z));
        }

        /// <summary>
        /// Inserts a Point at the beginning of the Collection
        /// </summary>
        /// <param name="X">the X value</param>
        /// <param name="Y">the Y value</param>
        /// <param name="Z">the Z value</param>
        /// <param name="Time">the timestamp belonging to the Point</param>
        public void Insert(T1 X, T2 Y, T3 Z, long Time)
        {
            Insert(new Point3DItem<T1, T2, T3>(X, Y, Z, Time));
        }

        /// <summary>
        /// Avoid Exceptions by not allowing null as a parameter. Inserts a new value into the graph
        /// </summary>
        /// <param name="Point">the Point to insert</param>
        private void Insert(Point3DItem<T1, T2, T3> Point)
        {
            // Mirror of Add at the front: the new point takes over First and, on an empty list,
            // Last as well.
            Point.Next = First;

            if (First != null)
            {
                First.Before = Point;
            }

            if (Last == null)
            {
                Last = Point;
            }

            First = Point;
            Count++;
        }

        /// <summary>
        /// Adds multiple Points to the Graph without the Timeparameter
        /// </summary>
        /// <param name="xRange">a range of x values</param>
        /// <param name="yRange">a range of y values</param>
        /// <param name="zRange">a range of z values</param>
        /// <returns>the first of the added Points</returns>
        public Point3DItem<T1, T2, T3> AddRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange)
        {
            // The timeline never ends, so the shortest of the three value ranges decides how many
            // points are added, all with time 0.
            return AddRange(xRange, yRange, zRange, CreateTimeLine());
        }

        /// <summary>
        /// Adds multiple Points to the Graph
        /// </summary>
        /// <param name="xRange">a range of x values</param>
        /// <param name="yRange">a range of y values</param>
        /// <param name="zRange">a range of z values</param>
        /// <param name="timeRange">a range of timestamps</param>
        /// <returns>the first of the added Points</returns>
        public Point3DItem<T1, T2, T3> AddRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange, IEnumerable<long> timeRange)
        {
            // The enumerators are never disposed; enumeration stops at the shortest of the four
            // ranges, so extra values in longer ranges are dropped.
            var e1 = xRange.GetEnumerator();
            var e2 = yRange.GetEnumerator();
            var e3 = zRange.GetEnumerator();
            var e4 = timeRange.GetEnumerator();

            // These locals shadow the First and Last properties; the new points are chained on
            // their own first and spliced into the list only after the loop.
            Point3DItem<T1, T2, T3> First = null;
            Point3DItem<T1, T2, T3> Last = null;

            // Short-circuit order matters: when x runs out, y, z and time are not advanced; when z
            // runs out, x and y have already moved one element past the last point used.
            while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext() && e4.MoveNext())
            {
                var newValue = new Point3DItem<T1, T2, T3>(e1.Current, e2.Current, e3.Current, e4.Current);
                var next = Last;
                Last = newValue;

                if (First == null)
                {
                    First = newValue;
                }
                else
                {
                    next.Next = newValue;
                    newValue.Before = next;
                }

                // Count rises per point during the loop even though the points are joined to the
                // list only after it.
                Count++;
            }

            // Empty ranges leave the list untouched and return null.
            if (First != null)
            {
                if (this.Last != null)
                {
                    this.Last.Next = First;
                }

                if (this.First == null)
                {
                    this.First = First;
                }

                // The new chain's head links back to the old tail, which is null on an empty list.
                First.Before = this.Last;
                this.Last = Last;
            }

            return First;
        }

        /// <summary>
        /// Inserts multiple Points at the beginning of the Collection without a Timeparameter
        /// </summary>
        /// <param name="xRange">a range of x values</param>
        /// <param name="yRange">a range of y values</param>
        /// <param name="zRange">a range of z values</param>
        /// <returns>the last of the inserted Points</returns>
        public Point3DItem<T1, T2, T3> InsertRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange)
        {
            return InsertRange(xRange, yRange, zRange, CreateTimeLine());
        }

        /// <summary>
        /// Inserts multiple Points at the beginning of the Collection
        /// </summary>
        /// <param name="xRange">a range of x values</param>
        /// <param name="yRange">a range of y values</param>
        /// <param name="zRange">a range of z values</param>
        /// <param name="timeRange">a range of timestamps</param>
        /// <returns>the last of the inserted Points</returns>
        public Point3DItem<T1, T2, T3> InsertRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange, IEnumerable<long> timeRange)
        {
            var e1 = xRange.GetEnumerator();
            var e2 = yRange.GetEnumerator();
            var e3 = zRange.GetEnumerator();
            var e4 = timeRange.GetEnumerator();

            Point3DItem<T1, T2, T3> First = null;
            Point3DItem<T1, T2, T3> Last = null;

            // Builds the new run in input order, so after the splice the first value of the ranges
            // becomes the new First.
            while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext() && e4.MoveNext())
            {
                var newValue = new Point3DItem<T1, T2, T3>(e1.Current, e2.Current, e3.Current, e4.Current);
                var next = Last;
                Last = newValue;

                if (First == null)
                {
                    First = newValue;
                }
                else
                {
                    next.Next = newValue;
                    newValue.Before = next;
                }

                Count++;
            }

            if (First != null)
            {
                // The new run goes in front: its tail is linked to the old head, and on an empty
                // list it also becomes Last.
                if (this.First != null)
                {
                    this.First.Before = Last;
                }

                if (this.Last == null)
                {
                    this.Last = Last;
                }

                Last.Next = this.First;
                this.First = First;
            }

            // Returns the tail of the inserted run, the point just before the old First; null when
            // nothing was inserted.
            return Last;
        }
        
        /// <summary>
        /// converts this class to a standard collection with only the X values
        /// </summary>
        /// <returns>a normal collection</returns>
        public IEnumerable<T1> GetXValues()
        {
            if (First == null)
            {
                yield break;
            }
            else
            {
                // Same walk as XValues, written with look-ahead: it yields the next point's value
                // before stepping onto it.
                var current = First;

                yield return First.X;

                while (current.Next != null)
                {
                    yield return current.Next.X;
                    current = current.Next;
                }
            }
        }

        /// <summary>
        /// converts this class to a standard collection with only the Y values
        /// </summary>
        /// <returns>a normal collection</returns>
        public IEnumerable<T2> GetYValues()
        {
            if (First == null)
            {
                yield break;
            }
            else
            {
                var current = First;

                yield return First.Y;

                while (current.Next != null)
                {
                    yield return current.Next.Y;
                    current = current.Next;
                }
            }
        }

        /// <summary>
        /// converts this class to a standard collection with only the Z values
        /// </summary>
        /// <returns>a normal collection</returns>
        public IEnumerable<T3> GetZValues()
        {
            if (First == null)
            {
                yield break;
            }
            else
            {
                var current = First;

                yield return First.Z;

                while (current.Next != null)
                {
                    yield return current.Next.Z;
                    current = current.Next;
                }
            }
        }

        /// <summary>
        /// Drops Count points from the front; Count at or above the size clears the list, so
        /// removing 5 from 3 points leaves none.
        /// </summary>
        public void RemoveBeginRange(int Count)
        {
            if (Count >= this.Count)
            {
                ClearValues();
                return;
            }

            var New = First;

            // A Count below zero is not guarded: the loop does not run and this.Count grows by the
            // negated amount.
            for (var i = 0; i < Count; i++)
            {
                New = New.Next;
            }

            // Cutting the forward link from the last removed point lets the dropped run be
            // collected apart from the remaining list.
            if (New.Before != null)
            {
                New.Before.Next = null;
            }

            New.Before = null;
            First = New;
            this.Count -= Count;
        }

        /// <summary>
        /// Mirror of RemoveBeginRange working from Last backwards along Before.
        /// </summary>
        public void RemoveEndRange(int Count)
        {
            if (Count >= this.Count)
            {
                ClearValues();
                return;
            }

            var New = Last;

            for (var i = 0; i < Count; i++)
            {
                New = New.Before;
            }

            if (New.Next != null)
            {
                New.Next.Before = null;
            }

            New.Next = null;
            Last = New;
            this.Count -= Count;
        }
        
        /// <summary>
        /// Computes the amount of values in the Graph
        /// </summary>
        /// <param name="Timestamp">the timestamp</param>
        /// <returns>the amount of values</returns>
        public int GetSmallerAmmount(long Timestamp)
        {
            // Counts leading points whose time is below Timestamp, stopping early at the first
            // time of 0, so points added without a time count as none.
            if (First == null)
            {
                return 0;
            }

            var Count = 0;

            var Current = First;

            // With times 10, 20, 30 and Timestamp 25 the result is 2.
            while (Current != null && Current.Time < Timestamp && Current.Time != 0)
            {
                Current = Current.Next;
                Count++;
            }

            return Count;
        }

        /// <summary>
        /// Computes the amount of values in the Graph
        /// </summary>
        /// <param name="Timestamp">the timestamp</param>
        /// <returns>the amount of values</returns>
        public int GetGreaterAmmount(long Timestamp)
        {
            // Counts trailing points newer than Timestamp, walking back from Last; unlike
            // GetSmallerAmmount it does not stop on time 0.
            var Count = 0;

            var Current = Last;

            while (Current != null && Current.Time > Timestamp)
            {
                Current = Current.Before;
                Count++;
            }

            return Count;
        }

        /// <summary>
        /// Cleares all Points in the Graph
        /// </summary>
        public void ClearValues()
        {
            // Dropping both ends is enough to release the chain; points are not unlinked one by
            // one.
            First = null;
            Last = null;
            Count = 0;
        }

        /// <summary>
        /// Creates a series of infine Timestamps when they are needed but not existing
        /// </summary>
        private IEnumerable<long> CreateTimeLine()
        {
            // Infinite lazy sequence of zero timestamps; it must only be consumed alongside finite
            // ranges.
            while(true)
                yield return 0;
        }
        
        /// <summary>
        /// Converts the linked list into a classic IEnumerable
        /// </summary>
        public IEnumerable<T1> XValues()
        {
            var i = First;
            while (i != null)
            {
                yield return i.X;
                i = i.Next;
            }
        }

        /// <summary>
        /// Converts the linked list into a classic IEnumerable
        /// </summary>
        public IEnumerable<T2> YValues()
        {
            var i = First;
            while (i != null)
            {
                yield return i.Y;
                i = i.Next;
            }
        }

        /// <summary>
        /// Converts the linked list into a classic IEnumerable
        /// </summary>
        public IEnumerable<T3> ZValues()
        {
            var i = First;
            while (i != null)
            {
                yield return i.Z;
                i = i.Next;
            }
        }

        /// <summary>
        /// Converts a linked list into a classic IEnumerable
        /// </summary>
        public IEnumerable<long> Times()
        {
            var i = First;
            while (i != null)
            {
                yield return i.Time;
                i = i.Next;
            }
        }

        /// <summary>
        /// Index 0 returns First, which is null on an empty list; an index past the end throws
        /// IndexOutOfRangeException and a negative index returns First.
        /// </summary>
        public Point3DItem<T1, T2, T3> GetValue(int index)
        {
            var current = First;

            var c = 0;

            while (c < index)
            {
                if (current.Next == null)
                {
                    throw new IndexOutOfRangeException();
                }
                c++;
                current = current.Next;
            }

            return current;
        }
    }
}
