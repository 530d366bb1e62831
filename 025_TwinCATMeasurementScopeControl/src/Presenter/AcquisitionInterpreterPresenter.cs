/*
 * Keeps the chart graphs tied to one acquisition interpreter in step with its scaling. The owner
 * supplies GetRelGraphs and GetRelMainGraph. SetScale walks the graphs from GetRelGraphs and
 * writes scale factor, offset and bit mask on the X or Y side chosen by the interpreter's Usage.
 * If the interpreter holds an IndexScaling sub-member, SetScale then overwrites the side chosen by
 * its Orientation. Handlers on the interpreter, its IndexScaling and its acquisition re-run this
 * work, or patch single values, when those objects change. Subscriptions are swapped whenever the
 * interpreter, its acquisition, the IndexScaling or an orientation changes, so each handler
 * follows the current object.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// Adds IndexScaling support and per-axis event wiring on top of the base interpreter
    /// presenter.
    /// </summary>
    internal class AcquisitionInterpreterPresenter : BaseAcquisitionInterpreterPresenter
    {
        /// <summary>
        /// Supplied by the owner and returns the graphs to update; while it is null, SetScale and
        /// the property handlers leave every graph untouched.
        /// </summary>
        internal delegate System.Collections.Generic.IEnumerable<IGraph> DelGetRelGraphs();
        internal DelGetRelGraphs GetRelGraphs;

        /// <summary>
        /// Supplied by the owner and maps a graph to its main graph; CalcUsedOffset treats a null
        /// delegate or a null result as having no main graph.
        /// </summary>
        internal delegate IGraph DelGetRelMainGraph(IGraph graph);
        internal DelGetRelMainGraph GetRelMainGraph;

        private IndexScaling _IndexScaling;

        internal AcquisitionInterpreterPresenter(AcquisitionInterpreter AcquisitionInterpreter)
            : base(AcquisitionInterpreter)
        {
        }
        /// <summary>
        /// Detaches from the interpreter about to be replaced. Both the X and Y PropertyChanged
        /// handlers are removed because only one was attached, and removing a handler that is not
        /// attached has no effect. Setting IndexScaling to null detaches from the old scaling
        /// through the property setter.
        /// </summary>
        protected override void OnBeforeInterpreterChanged()
        {
            base.OnBeforeInterpreterChanged();

            Interpreter.UsageChanged -= Interpreter_OrientationChanged;
            Interpreter.PropertyChanged -= YAcquisitionInterpreter_PropertyChanged;
            Interpreter.PropertyChanged -= XAcquisitionInterpreter_PropertyChanged;

            RemovedAcquisitionFromInterpreter(Interpreter);

            IndexScaling = null;
        }

        protected override void OnInterpreterChanged()
        {
            base.OnInterpreterChanged();

            // Only the property handler for the current Usage is subscribed; for any other Usage
            // no property handler is attached, and SetScale writes nothing from the interpreter.
            if (Interpreter != null)
            {
                Interpreter.UsageChanged += Interpreter_OrientationChanged;

                switch (Interpreter.Usage)
                {
                    case DataUsage.X:
                        Interpreter.PropertyChanged += XAcquisitionInterpreter_PropertyChanged;
                        break;
                    case DataUsage.Y:
                        Interpreter.PropertyChanged += YAcquisitionInterpreter_PropertyChanged;
                        break;
                }

                // Picks the first IndexScaling among the sub-members, or null; the setter attaches
                // its handlers and rescales.
                IndexScaling = Interpreter.SubMember.OfType<IndexScaling>().FirstOrDefault();

                AddedAcquisitionToInterpreter(Interpreter);

                // Rescales here as well, because the IndexScaling setter does nothing when the
                // scaling instance is unchanged.
                SetScale();
            }
        }

        /// <summary>
        /// The setter does nothing for the same instance. The old instance is detached while the
        /// field still points to it, so OnBeforeIndexScalingChanged must run before the assignment.
        /// </summary>
        private IndexScaling IndexScaling
        {
            get { return _IndexScaling; }
            set
            {
                if (_IndexScaling != value)
                {
                    if (_IndexScaling != null)
                    {
                        OnBeforeIndexScalingChanged();
                    }
                    _IndexScaling = value;
                    OnIndexScalingChanged();
                }
            }
        }

        private void OnBeforeIndexScalingChanged()
        {
            IndexScaling.OrientationChanged -= IScaling_OrientationChanged;
            IndexScaling.PropertyChanged -= YIndexScaling_PropertyChanged;
            IndexScaling.PropertyChanged -= XIndexScaling_PropertyChanged;
        }

        private void OnIndexScalingChanged()
        {
            if (IndexScaling != null)
            {
                IndexScaling.OrientationChanged += IScaling_OrientationChanged;

                switch (IndexScaling.Orientation)
                {
                    case AxisOrientation.X:
                        IndexScaling.PropertyChanged += XIndexScaling_PropertyChanged;
                        break;
                    case AxisOrientation.Y:
                        IndexScaling.PropertyChanged += YIndexScaling_PropertyChanged;
                        break;
                }

                SetScale();
            }
        }

        /// <summary>
        /// Rescales every related graph; does nothing until GetRelGraphs has been supplied.
        /// </summary>
        internal void SetScale()
        {
            if (GetRelGraphs != null)
            {
                foreach (var graph in GetRelGraphs())
                {
                    SetScale(graph);
                }
            }
        }

        /// <summary>
        /// Interpreter values are written first and index-scaling values second, so when both
        /// target the same axis the IndexScaling scale factor, offset and bit mask win.
        /// </summary>
        protected internal override void SetScale(IGraph graph)
        {
            switch (Interpreter.Usage)
            {
                case DataUsage.X:
                    SetXScaleAcquisitionInterpreter(graph);
                    break;
                case DataUsage.Y:
                    SetYScaleAcquisitionInterpreter(graph);
                    break;
            }

            if (IndexScaling != null)
            {
                switch (IndexScaling.Orientation)
                {
                    case AxisOrientation.X:
                        SetXScaleIndexScaling(graph);
                        break;
                    case AxisOrientation.Y:
                        SetYScaleIndexScaling(graph);
                        break;
                }
            }
        }

        private void SetXScaleAcquisitionInterpreter(IGraph graph)
        {
            graph.XScaleFactor = Interpreter.ScaleResult;
            graph.XOffset = Interpreter.OffsetResult;
            graph.XBitMask = Interpreter.BitMask;
        }

        private void SetYScaleAcquisitionInterpreter(IGraph graph)
        {
            graph.YScaleFactor = Interpreter.ScaleResult;
            graph.YOffset = Interpreter.OffsetResult;
            graph.YBitMask = Interpreter.BitMask;
        }

        /// <summary>
        /// Sets the X axis from the index scaling: a bit mask of all ones, the offset from
        /// CalcUsedOffset, and an extreme range from the first to the last index position. With
        /// Offset 10, ScaleFactor 0.5 and ArrayLength 5, the range is 10 to 0.5 * 4 + 10 = 12.
        /// </summary>
        private void SetXScaleIndexScaling(IGraph graph)
        {
            graph.XScaleFactor = IndexScaling.ScaleFactor;
            graph.XBitMask = ulong.MaxValue;
            graph.XOffset = CalcUsedOffset(graph);
            // Because min and max start at the opposite double limits, the comparisons below take
            // Offset and the last-index position as the ends of the range.
            double min = double.MaxValue;
            double max = double.MinValue;
            if (min > IndexScaling.Offset)
            {
                min = IndexScaling.Offset;
            }
            if (max < (IndexScaling.ScaleFactor * (Interpreter.Acquisition.ArrayLength - 1)) + IndexScaling.Offset)
            {
                max = (IndexScaling.ScaleFactor * (Interpreter.Acquisition.ArrayLength - 1)) + IndexScaling.Offset;
            }

            graph.XExtreme = new ValueRange(min, max);

        }

        /// <summary>
        /// Y counterpart of SetXScaleIndexScaling; it writes the same values to the Y side and
        /// YExtreme.
        /// </summary>
        private void SetYScaleIndexScaling(IGraph graph)
        {
            graph.YScaleFactor = IndexScaling.ScaleFactor;
            graph.YBitMask = ulong.MaxValue;
            graph.YOffset = CalcUsedOffset(graph);
            double min = double.MaxValue;
            double max = double.MinValue;
            if (min > IndexScaling.Offset)
            {
                min = IndexScaling.Offset;
            }
            if (max < (IndexScaling.ScaleFactor * (Interpreter.Acquisition.ArrayLength - 1)) + IndexScaling.Offset)
            {
                max = (IndexScaling.ScaleFactor * (Interpreter.Acquisition.ArrayLength - 1)) + IndexScaling.Offset;
            }

            graph.YExtreme = new ValueRange(min, max);
        }

        /// <summary>
        /// Shifts the offset back by half a scale step when the graph has a different main graph
        /// drawn as bars. For example, Offset 10 and ScaleFactor 2 give 9; in every other case
        /// Offset is used unchanged.
        /// </summary>
        private double CalcUsedOffset(IGraph graph)
        {
            var mainGraph = GetRelMainGraph?.Invoke(graph);

            if ((mainGraph != null) && (mainGraph != graph))
            {
                if (mainGraph.SeriesType == SeriesTypes.Bar ||
                    mainGraph.SeriesType == SeriesTypes.Bar_Horizontal)
                {
                    return IndexScaling.Offset - IndexScaling.ScaleFactor / 2;
                }
            }
            return IndexScaling.Offset;
        }

        /// <summary>
        /// Returns the IndexScaling's own index array when one is present. Otherwise it builds 0 to
        /// ArrayLength - 1, so ArrayLength 4 gives {0, 1, 2, 3}.
        /// </summary>
        internal long[] GetArrayIndicees()
        {
            if (IndexScaling != null)
            {
                return IndexScaling.ArrayIndiecees;
            }

            var indicee = new long[Interpreter.Acquisition.ArrayLength];
            for (int i = 0; i < indicee.Length; i++)
            {
                indicee[i] = i;
            }

            return indicee;
        }

        /// <summary>
        /// A new array length moves the last-index end of the index-scaling range, so all graphs
        /// are rescaled.
        /// </summary>
        private void AdsAcquisition_ArrayLengthChanged(object sender, System.EventArgs e)
        {
            SetScale();
        }

        /// <summary>
        /// Patches only the changed X value across all graphs instead of running a full SetScale;
        /// other property names are ignored.
        /// </summary>
        private void XAcquisitionInterpreter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetRelGraphs != null)
            {
                switch (e.PropertyName)
                {
                    case nameof(AcquisitionInterpreter.ScaleResult):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.XScaleFactor = Interpreter.ScaleResult;
                        }
                        break;
                    case nameof(AcquisitionInterpreter.OffsetResult):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.XOffset = Interpreter.OffsetResult;
                        }
                        break;
                    case nameof(AcquisitionInterpreter.BitMask):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.XBitMask = Interpreter.BitMask;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Y counterpart of XAcquisitionInterpreter_PropertyChanged, patching only the changed Y
        /// value.
        /// </summary>
        private void YAcquisitionInterpreter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetRelGraphs != null)
            {
                switch (e.PropertyName)
                {
                    case nameof(AcquisitionInterpreter.ScaleResult):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.YScaleFactor = Interpreter.ScaleResult;
                        }
                        break;
                    case nameof(AcquisitionInterpreter.OffsetResult):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.YOffset = Interpreter.OffsetResult;
                        }
                        break;
                    case nameof(AcquisitionInterpreter.BitMask):
                        foreach (var graph in GetRelGraphs())
                        {
                            graph.YBitMask = Interpreter.BitMask;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The scale factor is written directly, and SetScale then recomputes every value,
        /// including the offset and extreme range that depend on other properties.
        /// </summary>
        private void XIndexScaling_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetRelGraphs != null)
            {
                if (e.PropertyName == nameof(IndexScaling.ScaleFactor))
                {
                    foreach (var graph in GetRelGraphs())
                    {
                        graph.XScaleFactor = IndexScaling.ScaleFactor;
                    }
                }
                SetScale();
            }
        }

        /// <summary>
        /// SetScale sits outside the null check here, but SetScale itself does nothing while
        /// GetRelGraphs is null.
        /// </summary>
        private void YIndexScaling_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetRelGraphs != null)
            {
                if (e.PropertyName == nameof(IndexScaling.ScaleFactor))
                {
                    foreach (var graph in GetRelGraphs())
                    {
                        graph.YScaleFactor = IndexScaling.ScaleFactor;
                    }
                }
            }
            SetScale();
        }

        /// <summary>
        /// Additions are handled before removals, so an event that adds one IndexScaling and
        /// removes another leaves none attached.
        /// </summary>
        protected override void Interpreter_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (var member in e.Added)
            {
                if (member is IndexScaling scaling)
                {
                    IndexScaling = scaling;
                }
            }
            foreach (var member in e.Removed)
            {
                if (member is IndexScaling)
                {
                    IndexScaling = null;
                }
            }
        }

        /// <summary>
        /// Subscribes to ArrayLengthChanged on the new acquisition; the matching unsubscription
        /// happens in Interpreter_BeforeAcquisitionChanged. A sender that is not an
        /// AcquisitionInterpreter is ignored.
        /// </summary>
        protected override void Interpreter_AcquisitionChanged(object sender, System.EventArgs e)
        {
            base.Interpreter_AcquisitionChanged(sender, e);

            AddedAcquisitionToInterpreter(sender as AcquisitionInterpreter);
        }

        private void AddedAcquisitionToInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            if (acquisitionInterpreter?.Acquisition != null)
            {
                acquisitionInterpreter.Acquisition.ArrayLengthChanged += AdsAcquisition_ArrayLengthChanged;
            }
        }

        protected override void Interpreter_BeforeAcquisitionChanged(object sender, System.EventArgs e)
        {
            RemovedAcquisitionFromInterpreter(sender as AcquisitionInterpreter);
        }

        private void RemovedAcquisitionFromInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            if (acquisitionInterpreter?.Acquisition != null)
            {
                acquisitionInterpreter.Acquisition.ArrayLengthChanged -= AdsAcquisition_ArrayLengthChanged;
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription to the handler that matches the new Usage, then
        /// rescales all graphs.
        /// </summary>
        private void Interpreter_OrientationChanged(object sender, System.EventArgs e)
        {
            switch (Interpreter.Usage)
            {
                case DataUsage.X:
                    Interpreter.PropertyChanged += XAcquisitionInterpreter_PropertyChanged;
                    Interpreter.PropertyChanged -= YAcquisitionInterpreter_PropertyChanged;
                    break;
                case DataUsage.Y:
                    Interpreter.PropertyChanged -= XAcquisitionInterpreter_PropertyChanged;
                    Interpreter.PropertyChanged += YAcquisitionInterpreter_PropertyChanged;
                    break;
            }
            SetScale();
        }

        /// <summary>
        /// Swaps the IndexScaling PropertyChanged handler to match the new Orientation; no rescale
        /// happens here.
        /// </summary>
        private void IScaling_OrientationChanged(object sender, System.EventArgs e)
        {
            switch (IndexScaling.Orientation)
            {
                case AxisOrientation.X:
                    IndexScaling.PropertyChanged += XIndexScaling_PropertyChanged;
                    IndexScaling.PropertyChanged -= YIndexScaling_PropertyChanged;
                    break;
                case AxisOrientation.Y:
                    IndexScaling.PropertyChanged -= XIndexScaling_PropertyChanged;
                    IndexScaling.PropertyChanged += YIndexScaling_PropertyChanged;
                    break;
            }
        }
    }
}
