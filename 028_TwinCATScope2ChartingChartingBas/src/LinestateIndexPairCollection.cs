using System;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Run-length store of line states over sample indices: each element marks the index where a
    /// run starts, and the run lasts until the next element's index or until PointCount.
    /// Neighbouring elements are meant to differ in LineState, so equal runs get merged after
    /// edits.
    /// </summary>
    public class LinestateIndexPairCollection : IEnumerable<LinestateIndexPair>
	{

		/// <summary>
		/// first and last are either both null or both set. Every relink goes through InsertRange
		/// or RemoveRange so the two ends stay in step.
		/// </summary>
		private Element first;

		private Element last;

		/// <summary>
		/// This is the number of samples covered, not the number of elements. One element can span
		/// many samples.
		/// </summary>
		private int _PointCount;
        
        public LinestateIndexPairCollection()
        {
            first = null;
            last = null;
            _PointCount = 0;
        }

        private class Element
        {
            public Element Next;
            public Element Before;
            public LinestateIndexPair Value;

            /// <summary>
            /// Copies the pair, so later index shifts on the element never touch the caller's
            /// instance.
            /// </summary>
            public Element(LinestateIndexPair pair)
            {
                Value = new LinestateIndexPair(pair.Index, pair.LineState);
            }
        }

        public int PointCount
        {
            get { return _PointCount;   }
        }

        public bool Empty
        {
            // Both checks are needed: PointCount and the linked elements are kept separately,
            // and Add can count points without ever linking an element.
            get { return PointCount == 0 || first == null; }
        }

        /// <summary>
        /// adds the passed values to the end of the collection
        /// PointCount: if the LinestateIndexPairCollection when values are add does not start at 0
        /// </summary>
        /// <param name="Values"></param>
        public void AddRange(LinestateIndexPair[] Values, int PointCount)
        {
            if (Values.Length == 0) return;

            // The values are shifted only when the batch's first index lies inside the already
            // counted range. That is how a batch numbered from 0 is moved behind existing data,
            // e.g. PointCount 100 and Values[0].Index 0 gives stored indices 100 and up.
            bool active = Values[0].Index < this.PointCount && this.PointCount > 0;
            Element tempFirst = null;
            Element tempEnd = null;
            // The batch is sorted by index so the chain it builds stays ascending whatever order
            // the caller passes.
            foreach (var item in Values.OrderBy(x => x.Index))
            {
                Element element = new Element(item);
                if (tempFirst == null) tempFirst = element;
                else
                {
                    tempEnd.Next = element;
                    element.Before = tempEnd;
                }

                if (active)
                    element.Value.Index += this.PointCount;

                tempEnd = element;
            }

            InsertRange(last, tempFirst, tempEnd, null);

            // PointCount is raised only after the shift, because the shift above must use the old
            // count as its offset.
            _PointCount += PointCount;

            // When the appended run continues the previous last run's state, its head is dropped
            // so the earlier run simply extends. If the collection was empty, Before is null and
            // the head is kept.
            if (CompareElement(tempFirst, tempFirst.Before))
                Remove(tempFirst);
        }


        /// <summary>
        /// adds the value to the end of the list
        /// </summary>
        /// <param name="Value"></param>
        public void Add(LinestateIndexPair Value, int PointCount = 1)
        {
            Element element = new Element(Value);
            // When the state equals the current last run, nothing is linked; only the sample count
            // grows below.
            if (!CompareElement(element, last))
            {
                Insert(last, element, null);
                // The index is moved behind existing data after linking, and it is tested against
                // the count from before this Add.
                if (Value.Index < this.PointCount)
                {
                    element.Value.Index += this.PointCount;
                }
            }

            _PointCount += PointCount;
        }

        public void Clear()
        {
            first = null;
            last = null;
            _PointCount = 0;
        }

        /// <summary>
        /// inserts the passed values at index 0
        /// PointCount: is the points being inserted in the collection
        /// </summary>
        /// <param name="Values"></param>
        public void InsertRange(LinestateIndexPair[] Values, int PointCount)
        {
            if (Values.Length == 0) return;

            // Every existing run moves right by the number of prepended samples, so the old data
            // keeps its position relative to the new end.
            Element element = first;
            while (element != null)
            {
                element.Value.Index += PointCount;
                element = element.Next;
            }

            Element tempFirst = null;
            Element tempEnd = null;
            foreach (var item in Values)
            {
                element = new Element(item);
                if (tempFirst == null) tempFirst = element;
                else
                {
                    tempEnd.Next = element;
                    element.Before = tempEnd;
                }

                tempEnd = element;
            }

            // Passing first as next splices the batch in front of the old head; when the
            // collection was empty, last becomes the batch end.
            InsertRange(null, tempFirst, tempEnd, first);

            _PointCount += PointCount;

            // If the old head has the same state as the batch's last run, it is removed so the two
            // merge into one run.
            if (CompareElement(tempEnd, tempEnd.Next))
                Remove(tempEnd.Next);
        }

        /// <summary>
        /// inserts the value at index 0
        /// </summary>
        /// <param name="Value"></param>
        public void Insert(LinestateIndexPair Value, int PointCount = 1)
        {
            Element element = first;
            while (element != null)
            {
                element.Value.Index += PointCount;
                element = element.Next;
            }

            element = new Element(Value);
            // When the new head state matches the old first run, that run is pulled back to start
            // at Value.Index rather than adding a duplicate run. This dereferences first, which is
            // only reached when first is non-null, since a null first makes the comparison fail
            // unless Value.LineState is null.
            if (CompareElement(element, first))
            {
                first.Value.Index = Value.Index;
            }
            else
            {
                Insert(null, element, first);
            }

            _PointCount += PointCount;
        }


        public void Change(LinestateIndexPair Value)
        {
            // Only existing samples can be changed. The walk below also assumes first is non-null.
            if (Value.Index >= PointCount)
                throw new ArgumentOutOfRangeException("Value");

            Element element = first;
            // Finds the run that contains Value.Index, which is the last element whose start is at
            // or below it.
            while (element.Next != null && element.Next.Value.Index <= Value.Index)
            {
                element = element.Next;
            }

            Element cur = new Element(Value);
            if (CompareLST(element.Value.LineState, Value.LineState))
                return;

            if (element.Value.Index == Value.Index)
            {
                // The run here is exactly one sample wide, either the final sample or one directly
                // followed by the next run, so its state can be replaced in place.
                if (element.Value.Index == PointCount - 1 || (element.Next != null && element.Next.Value.Index == element.Value.Index + 1))
                {
                    if (element.Next != null && CompareLST(element.Next.Value.LineState, Value.LineState))
                    {
                        // The one-sample run now matches its successor, so the successor is pulled
                        // back to start here and the one-sample run is removed.
                        element.Next.Value.Index = element.Value.Index;
                        Remove(element);
                        return;
                    }

                    element.Value.LineState = Value.LineState;
                }
                else
                {
                    // A longer run that starts here is split: the old state now starts one sample
                    // later, and the new single-sample run goes in front.
                    element.Value.Index++;
                    Insert(element.Before, cur, element);
                }
            }
            else
            {
                Insert(element, cur, element.Next);

                // Inside a run, the new single-sample element must be followed by a restart of the
                // old state, unless the run ended right here. For example, a run from 10 to 19
                // changed at 14 becomes 10, 14 (new), 15 (old).
                if ((cur.Next == null && PointCount > cur.Value.Index + 1) || (cur.Next != null && cur.Next.Value.Index > cur.Value.Index + 1))
                {
                    Element newElement = new Element(new LinestateIndexPair(cur.Value.Index + 1, element.Value.LineState));
                    Insert(cur, newElement, cur.Next);
                }
            }
        }

        public void InsertLineState(int startIndex, int count, Linestate lineState)
        {
            Element current = first;
            // Stops on the run that contains startIndex; the loop assumes the collection is not
            // empty.
            while (current.Value.Index < startIndex && current.Next != null && current.Next.Value.Index < startIndex)
            {
                current = current.Next;
            }

            // The state in effect before the insert is kept, so it can be restored right after the
            // affected range.
            List<Linestate> lastLinestateArray = current.Value.LineState.ToList();
            
            if (current.Value.Index == startIndex)
            {
                // lineState is prepended, so it ends up first in the state array.
                List<Linestate> l = new List<Linestate>() { lineState };
                l.AddRange(current.Value.LineState);
                current.Value.LineState = l.ToArray();
            }
            else if (current.Value.Index < startIndex)
            {
                LinestateIndexPair pair = new LinestateIndexPair(startIndex, new Linestate[] { lineState });
                List<Linestate> l = new List<Linestate>() { lineState };
                l.AddRange(current.Value.LineState);
                pair.LineState = l.ToArray();
                Insert(current, new Element(pair), current.Next);
                current = current.Next;
            }

			// Every run starting inside startIndex..startIndex+count gets lineState added too, and
			// the last state seen there is remembered for the restore.
			while (current.Next != null && current.Next.Value.Index <= startIndex + count)
			{
				current = current.Next;

				lastLinestateArray = current.Value.LineState.ToList();
				List<Linestate> l = new List<Linestate>() { lineState };
				l.AddRange(current.Value.LineState);
				current.Value.LineState = l.ToArray();
			}

			// The remembered state resumes at startIndex + count + 1, one past the last affected
			// index. FirstOrDefault only seeds the constructor, and the full array replaces it on
			// the next line.
			LinestateIndexPair newpair = new LinestateIndexPair(startIndex + count + 1, new Linestate[] { lastLinestateArray.FirstOrDefault() });
			newpair.LineState = lastLinestateArray.ToArray();
			Insert(current, new Element(newpair), current.Next);
        }

        public void RemoveLineState(Linestate lineState)
        {
            if (first == null || last == null || first.Value == null || last.Value == null) return;

            // Covers the span from the first run start to the last run start; the last run starts
            // inside that span, so it is included.
            RemoveLineState(first.Value.Index, last.Value.Index - first.Value.Index, lineState);
        }

        public void RemoveLineState(int startIndex, int count, Linestate lineState)
        {
            Element current = first;
            while (current != null && current.Value.Index < startIndex)
            {
                current = current.Next;
            }

            while (current != null && current.Value.Index <= startIndex + count)
            {

                if (current.Value.LineState.Contains(lineState))
                    current.Value.LineState = current.Value.LineState.Where(x => x != lineState).ToArray();

                // Once lineState is stripped, a run can equal its predecessor. It is then
                // unlinked, with the successor read first, so the walk goes on and the earlier run
                // absorbs it. For the first element, Before is null, so it is kept unless its
                // state became null.
                if (CompareElement(current.Before, current))
                {
                    Element remove = current;
                    current = current.Next;
                    Remove(remove);
                }
                else
                    current = current.Next;
            }
        }

        public void Trim(int StartIndex, int EndIndex)
        {
            // The end is trimmed first, while indices are still absolute; TrimStart then rebases
            // them.
            TrimEnd(EndIndex);

            TrimStart(StartIndex);
        }

        public void TrimEnd(int EndIndex)
        {
            // Drops runs that start at or past EndIndex, the head included when it is reached.
            while (last != null && last.Value.Index >= EndIndex)
            {
                Remove(last);
            }

            // The count becomes EndIndex, so it is only correct when counting from 0, which is why
            // Trim calls this before TrimStart.
            _PointCount = EndIndex;
        }

        public void TrimStart(int StartIndex)
        {
            // Walks backwards, shifting every run left by StartIndex. The first run that reaches 0
            // or less is clamped to 0 and becomes the new head, so the run covering the old
            // StartIndex survives and earlier runs are cut off.
            Element element = last;
            while (element != null)
            {
                element.Value.Index -= StartIndex;
                if (element.Value.Index <= 0)
                {
                    element.Value.Index = 0;
                    if (element.Before != null)
                    {
                        element.Before.Next = null;
                        element.Before = null;
                    }
                    first = element;
                    break;
                }
                element = element.Before;
            }

            _PointCount -= StartIndex;
        }

        /// <summary>
        /// return a subrange of LinestateIndexPairs starting at startindex and taking a maximum of count elements
        /// if there is no pair where the Index is equal startindex, then the most right element which is left of startIndex is returned at index 0
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IEnumerable<LinestateIndexPair> GetSubRange(int startIndex, int count)
        {
            // endIndex is inclusive, e.g. start 10 and count 5 gives the window 10..14.
            int endIndex = startIndex + count - 1;

            var e = first;
            bool isfirst = true;

            while(e != null)
            {
                if (e.Value.Index >= startIndex)
                {
                    if (e.Value.Index > endIndex)
                    {
                        if (isfirst && e.Before != null)
                            yield return new LinestateIndexPair(0, e.Before.Value.LineState);
                        yield break;
                    }

                    if (isfirst)
                    {
                        // The window starts in the middle of a run, so that run's state is emitted
                        // at relative index 0 before the first run that starts inside the window.
                        // If no run starts inside the window, only the covering run is returned.
                        if (e.Value.Index > startIndex && e.Before != null)
                        {
                            yield return new LinestateIndexPair(0, e.Before.Value.LineState);
                        }

                        isfirst = false;
                    }

                    // Indices come back relative to startIndex, as new pairs that share the stored
                    // LineState arrays.
                    yield return new LinestateIndexPair(e.Value.Index - startIndex, e.Value.LineState);
                }

                e = e.Next;
            }

            if (isfirst && last != null)
                yield return new LinestateIndexPair(0, last.Value.LineState);
        }

        /// <summary>
        /// inserts a single element between before and next
        /// Insert(null, current, first) = inserts current at when the collection at index 0
        /// Insert(last, current, null) = appends current at the end 
        /// </summary>
        private void Insert(Element before, Element current, Element next)
        {
            InsertRange(before, current, current, next);
        }

        /// <summary>
        /// inserts a element with a new (first index) start and a  end (last index) between before and next
        /// InsertRange(null, start, end, first) = inserts start into the list while first remains the same index you have the the changed next
        /// InsertRange(last, start, end, null) = appends start at the end and setting the new last to the end index
        /// </summary>
        private void InsertRange(Element before, Element start, Element end, Element next)
        {
            // A null before means start becomes the new head, and a null next means end becomes
            // the new tail. Any old neighbours between before and next are overwritten, not
            // unlinked.
            if (before != null)
                before.Next = start;
            else
                first = start;

            start.Before = before;

            if (next != null)
                next.Before = end;
            else
                last = end;

            end.Next = next;
        }

        /// <summary>
        /// start..end must already be a linked chain in the list. Its outer ends are detached but
        /// its inner links are kept.
        /// </summary>
        private void RemoveRange(Element start, Element end)
        {
            if (start.Before != null)
                start.Before.Next = end.Next;
            else
                first = end.Next;

            if (end.Next != null)
                end.Next.Before = start.Before;
            else
                last = start.Before;

            start.Before = null;
            end.Next = null;
        }

        private void Remove(Element current)
        {
            if (current != null)
                RemoveRange(current, current);
        }


        /// <summary>
        /// Arrays are equal by order and element, and two nulls count as equal.
        /// </summary>
        private bool CompareLST(Linestate[] First, Linestate[] Second)
        {
            if (First == null)
                return Second == null;

            if (Second == null) return false;

            if (First.Length != Second.Length) return false;

            for (int i = 0; i < First.Length; i++)
            {
                if (First[i] != Second[i])
                    return false;
            }

            return true;
        }

        private bool CompareElement(Element First, Element Second)
        {
            // A missing element counts as a null state, so it equals another missing element or an
            // element whose LineState is null.
            return CompareLST(First?.Value?.LineState, Second?.Value?.LineState);
        }


        #region IEnumerable Members

        public IEnumerator<LinestateIndexPair> GetEnumerator()
        {
            Element current = first;
            while (current != null)
            {
                yield return current.Value;
                current = current.Next;
            }
        }

        System.Collections.IEnumerator System.Collections.
            IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
