/*
 * Event data for a modification over a start and end index range of a graph, with a flag for
 * whether the change is a live update. The graph and flag are fixed after construction, while the
 * range bounds can still be changed by handlers.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class ModifyEventArgs : EventArgs
    {
        public ModifyEventArgs(double startIndex, double endIndex, IGraph modifyPoint, bool isLiveUpdate)
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
            this.ModifyPoint = modifyPoint;
            this.IsLiveUpdate = isLiveUpdate;
        }

		/// <summary>
		/// Both bounds are doubles and are stored exactly as passed, with no ordering check between
		/// start and end.
		/// </summary>
		private double _startIndex;
		public double StartIndex
		{
			get { return _startIndex; }
			set { _startIndex = value; }
		}

		private double _endIndex;
		public double EndIndex
		{
			get { return _endIndex; }
			set { _endIndex = value; }
		}

        private IGraph _modifyPoint;
        public IGraph ModifyPoint
        {
            get { return _modifyPoint; }
            private set { _modifyPoint = value; }
        }

        private bool _isLiveUpdate;
        public bool IsLiveUpdate
        {
            get { return _isLiveUpdate; }
            private set { _isLiveUpdate = value; }
        }
    }
}
