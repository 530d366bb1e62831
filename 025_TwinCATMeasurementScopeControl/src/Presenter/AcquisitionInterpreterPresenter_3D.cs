namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Presents one acquisition interpreter of a 3-D channel: it tells the channel the usage and data
    /// type of its acquisition and asks for a new graph when the acquisition or its data type changes.
    /// </summary>
    internal class AcquisitionInterpreterPresenter_3D : BasePresenter
    {
        private AcquisitionInterpreter _AcquisitionInterpreter;
        private Acquisition _Acquisition;
        private readonly List<I3DGraph> graphs = new List<I3DGraph>();

        /// <summary>Raised when the graphs of the channel must be made again.</summary>
        internal event EventHandler ResetGraph;

        protected override MeasurementMemberBase Model => AcquisitionInterpreter;

        internal AcquisitionInterpreter AcquisitionInterpreter
        {
            get { return _AcquisitionInterpreter; }
            set
            {
                // The same interpreter again changes nothing and raises no ResetGraph.
                if (_AcquisitionInterpreter == value)
                    return;
                if (_AcquisitionInterpreter != null)
                {
                    _AcquisitionInterpreter.AcquisitionChanged -= Interpreter_AcquisitionChanged;
                    _AcquisitionInterpreter.UsageChanged -= Interpreter_AcquisitionChanged;
                }
                _AcquisitionInterpreter = value;
                if (_AcquisitionInterpreter != null)
                {
                    _AcquisitionInterpreter.AcquisitionChanged += Interpreter_AcquisitionChanged;
                    // A usage change shares the handler, so it also re-reads the acquisition and
                    // resets the graphs.
                    _AcquisitionInterpreter.UsageChanged += Interpreter_AcquisitionChanged;
                }
                // Assigning an interpreter only follows its acquisition; it raises no ResetGraph.
                SetAcquisition(_AcquisitionInterpreter?.Acquisition);
            }
        }

        /// <summary>
        /// Valid only while an interpreter is set.
        /// </summary>
        internal DataUsage Usage => AcquisitionInterpreter.Usage;

        /// <summary>
        /// Without an acquisition the default data type is reported.
        /// </summary>
        internal Scope2DataType DataType => _Acquisition != null ? _Acquisition.DataType : default(Scope2DataType);

        /// <summary>The graphs of the channel that show this interpreter's values.</summary>
        internal IReadOnlyList<I3DGraph> Graphs => graphs;

        internal void AddGraph(I3DGraph graph)
        {
            // Null and graphs already listed are ignored, so each graph appears once.
            if (graph != null && !graphs.Contains(graph))
                graphs.Add(graph);
        }

        internal void RemoveGraph(I3DGraph graph)
        {
            graphs.Remove(graph);
        }

        private void SetAcquisition(Acquisition acquisition)
        {
            // The old acquisition is unsubscribed first, so a replaced acquisition no longer
            // resets the graphs.
            if (_Acquisition != null)
                _Acquisition.DataTypeChanged -= Acquisition_DataTypeChanged;
            _Acquisition = acquisition;
            if (_Acquisition != null)
                _Acquisition.DataTypeChanged += Acquisition_DataTypeChanged;
        }

        private void Interpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            // The acquisition is switched before ResetGraph is raised, so handlers already read
            // the new DataType.
            SetAcquisition(AcquisitionInterpreter?.Acquisition);
            ResetGraph?.Invoke(this, EventArgs.Empty);
        }

        private void Acquisition_DataTypeChanged(object sender, EventArgs e)
        {
            ResetGraph?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Through the setter, both the interpreter's and the acquisition's handlers are
                // removed.
                AcquisitionInterpreter = null;
                graphs.Clear();
                ResetGraph = null;
            }
            disposed = true;
        }
    }
}
