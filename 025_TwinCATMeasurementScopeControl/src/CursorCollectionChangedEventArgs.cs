/*
 * Event data for a cursor collection change, holding the cursor element that was added and the one
 * that was removed; the constructor stores either as given, null included.
 */
using System;

namespace TwinCAT.Measurement.Scope.Control
{
    public class CursorCollectionChangedEventArgs : EventArgs
    {
        public CursorCollectionChangedEventArgs(TwinCAT.Scope2.Charting.ChartingBase.CursorElement add, TwinCAT.Scope2.Charting.ChartingBase.CursorElement rem)
        {
            this.add = add;
            this.rem = rem;
        }

        public TwinCAT.Scope2.Charting.ChartingBase.CursorElement add { get; private set; }
        public TwinCAT.Scope2.Charting.ChartingBase.CursorElement rem { get; private set; }
    }
}
