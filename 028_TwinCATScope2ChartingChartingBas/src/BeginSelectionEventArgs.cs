/*
 * Event data for starting a selection on a graph at a hit point index. SelectedGraph is fixed
 * after construction and HitPoint can be changed only within this assembly, while ModifyPoint
 * stays writable.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class BeginSelectionEventArgs : EventArgs
    {
        public BeginSelectionEventArgs(IGraph selectedGraph, int hitPoint)
        {
            this.SelectedGraph = selectedGraph;
            this.HitPoint = hitPoint;
        }

        private IGraph _selectedGraph;
        public IGraph SelectedGraph
        {
            get { return _selectedGraph; }
            private set { _selectedGraph = value; }
        }

        private int _hitPoint;
        public int HitPoint
        {
            get { return _hitPoint; }
            internal set { _hitPoint = value; }
        }

        /// <summary>
        /// The constructor never sets this, so it is null until assigned.
        /// </summary>
        private IGraph _modifyPoint;
        public IGraph ModifyPoint
        {
            get { return _modifyPoint; }
            set { _modifyPoint = value; }
        }
    }
}
