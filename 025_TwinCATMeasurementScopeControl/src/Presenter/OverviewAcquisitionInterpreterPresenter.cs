/*
 * Presenter for an acquisition interpreter in an overview chart that tracks one graph. Assigning a
 * different non-null graph applies the scale to it through SetScale and raises RefreshGraphData,
 * while clearing the graph does neither.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class OverviewAcquisitionInterpreterPresenter : BaseAcquisitionInterpreterPresenter
    {
        private IGraph _Graph;

        internal IGraph Graph
        {
            get
            {
                return _Graph;
            }
            set
            {
                if (_Graph != value)
                {
                    _Graph = value;
                    OnGraphChanged();
                }
            }
        }

        internal OverviewAcquisitionInterpreterPresenter(AcquisitionInterpreter AcquisitionInterpreter)
            : base(AcquisitionInterpreter)
        {
        }

        private void OnGraphChanged()
        {
            if (Graph != null)
            {
                SetScale(Graph);
                RefreshGraphData?.Invoke(this, EventArgs.Empty);
            }
        }

        internal event EventHandler RefreshGraphData;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the graph here raises no RefreshGraphData because OnGraphChanged
                // ignores null.
                Graph = null;
            }
            base.Dispose(disposing);
        }
    }
}
