/*
 * Shows the first Sequence of a fusion channel as one chart graph, clipped to a window that starts
 * at PositionAbsolute and spans DisplayWidth index units, and lets the user edit that data.
 * UpdateGraph slices the visible part of the sequence into the graph and records in
 * _valueStartIndex where the slice starts. A valid selection on the graph places the start and end
 * handle shapes and enables transforms. A transform runs StartTransform, then MoveTransform (once
 * or many times), then StopTransform and ApplyTransform; PerformTransform always recomputes from
 * the snapshot taken at the start, and ApplyTransform writes the result back at _valueStartIndex.
 * Edge drags get their limits from SetModifyBounds, and Up or Down first trim data outside the
 * view. Channel, graph and style handlers are attached in the On...Changed overrides and detached
 * in their OnBefore... or Remove counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API;
using System.Drawing;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Charting.ChartControlLib_GDI;
using SeriesTypes = TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes;
using Linestate = TwinCAT.Scope2.Charting.ChartingBase.Linestate;
using LinestateIndexPair = TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Presenter for a channel whose data is a Sequence, plotted against evenly spaced channel
    /// indices. Graph point i sits at Max(PositionAbsolute, FirstIndex) + i * IndexSpacing, and the
    /// same mapping is used for the hit point, the Cut and Extend start indices and the write-back
    /// offset.
    /// </summary>
    internal class ChannelPresenter_Sequence : ChannelPresenter
    {
        /// <summary>
        /// One presenter per shown shape. AddShape skips a shape whose ModelShape is already
        /// listed, and RemoveShape disposes the presenter before dropping it.
        /// </summary>
        internal List<ShapePresenter> ShapePresenters;

        /// <summary>
        /// Sequence index of the first value currently plotted, or -1 when nothing is plotted.
        /// ApplyTransform replaces sequence data starting here, so it must match the slice that was
        /// last drawn.
        /// </summary>
        private int _valueStartIndex;

        /// <summary>
        /// Snapshot of the graph's Y values. It is taken by StartTransform (except for Curve) and
        /// refreshed by StopTransform, and cleared by ApplyTransform. PerformTransform adds the
        /// move to these values, not to the live ones, so repeated mouse moves do not pile up.
        /// </summary>
        private ChartValue[] _transformYValues;
        /// <summary>
        /// Taken and cleared together with _transformYValues. ApplyTransform only checks it for
        /// null before writing back.
        /// </summary>
        private double[] _transformXValues;
        /// <summary>
        /// Faint copy of the curve drawn behind the live graph while a transform is active. It
        /// stays null until AddTransformOrigin builds it.
        /// </summary>
        private IGraph _transformOrigin;




        /// <summary>
        /// Handle for the edge being dragged; its position depends on Interaction. Created lazily
        /// by UpdateModifyShapes.
        /// </summary>
        private InteractionShape _modifyShape;
        /// <summary>
        /// Marker on the point grabbed during a transform. It is shown while lastArgs is non-null.
        /// </summary>
        private InteractionShape _selectionHitPoint;
        /// <summary>
        /// Selection handles at SelectedRange.Min (Cut) and SelectedRange.Max (Extend).
        /// UpdateSelectionShapes creates both together.
        /// </summary>
        private InteractionShape _selectionStart;
        private InteractionShape _selectionEnd;

        /// <summary>
        /// Arguments of the transform in progress. Besides showing the hit point, its null state
        /// decides CanLiveUpdate for Cut and Extend in SetModifyBounds.
        /// </summary>
        private TransformMouseEventArgs _lastArgs;
        private Interactions _interaction;

        private bool _canTransform;
        private Transformations _transformation;

        /// <summary>
        /// Channel index at the left edge of the view, in the same units as FirstIndex, LastIndex
        /// and DisplayWidth.
        /// </summary>
        private long _positionAbsolute;
        /// <summary>
        /// Follows the graph's Modifying flag through Graph_ModifyingChanged. _isModifying is set
        /// from outside, and both feed UpdateGrayOut together with CanTransform.
        /// </summary>
        private bool _modifying;
        private bool _isModifying;
        private Color _modifyColor;
        private Color _selectionColor;


        /// <summary>
        /// The colours are set before any shape exists, so their change handlers skip the null
        /// shapes, and shapes created later read the colour at creation. When positionAbsolute is 0
        /// the setter sees no change, so this call triggers no initial UpdateGraph.
        /// </summary>
        public ChannelPresenter_Sequence(Channel channel, long displayWidth, long resolution, long positionAbsolute) : base(channel, displayWidth, resolution)
        {
            SelectionColor = Color.Blue;
            ModifyColor = Color.Red;
            ShapePresenters = new List<ShapePresenter>();
            PositionAbsolute = positionAbsolute;
        }

        /// <summary>
        /// The presenter works with only the first graph from GetGraphs; it is null when none
        /// exists.
        /// </summary>
        internal IGraph Graph
        {
            get
            {
                return GetGraphs().FirstOrDefault();
            }
        }
        /// <summary>
        /// Compares by reference, so handing over a new args object for every mouse move re-runs
        /// OnLastArgsChanged each time, which moves the hit point.
        /// </summary>
        private TransformMouseEventArgs lastArgs
        {
            get
            {
                return _lastArgs;
            }
            set
            {
                if (_lastArgs != value)
                {
                    _lastArgs = value;
                    OnLastArgsChanged();
                }
            }
        }
        /// <summary>
        /// Creates the marker on first use, then shows it at the grabbed point or hides it. Only X
        /// is set here; StartTransform and PerformTransform set Y.
        /// </summary>
        private void OnLastArgsChanged()
        {
            if (_selectionHitPoint == null)
            {
                _selectionHitPoint = new InteractionShape();
                _selectionHitPoint.Interaction = InteractionTypes.Enhanced;
                _selectionHitPoint.AddMember(new ShapeStyle { LineWidth = 2 });
                _selectionHitPoint.DisplayColor = Color.Blue;
            }
            if (_lastArgs != null)
            {
                var f = Channel as FusionChannel;
                if (f != null)
                {
                    // Converts the graph point index to a channel index. Example: FirstIndex 100,
                    // PositionAbsolute 150, IndexSpacing 10, SelectedIdx 3 gives 150 + 30 = 180.
                    _selectionHitPoint.Center.X = Math.Max(f.FirstIndex, PositionAbsolute) + _lastArgs.SelectedIdx * f.IndexSpacing;
                }
                AddShape(_selectionHitPoint);
            }
            else
            {
                RemoveShape(_selectionHitPoint);
            }
        }

        /// <summary>
        /// Raised by SetModifyBounds before it fills the bounds. For the six handled interactions,
        /// the fields assigned afterwards replace whatever a handler set for them.
        /// </summary>
        public event EventHandler<ModifyBoundsEventArgs> FindLockPositions;

        /// <summary>
        /// Raised only when AddShape actually adds a new presenter.
        /// </summary>
        internal event EventHandler ShapeAdded;

        /// <summary>
        /// Raised with Up or Down just before TrimStartIfZoomed or TrimEndIfZoomed changes the
        /// sequence data.
        /// </summary>
        internal event EventHandler<Interactions> StartModifyUndoCommand;

        public Interactions Interaction
        {
            get
            {
                return _interaction;
            }
            set
            {
                if (_interaction != value)
                {
                    _interaction = value;
                    OnInteractionChanged();
                }
            }
        }
        /// <summary>
        /// Moves and reconfigures the modify handle for the new interaction.
        /// </summary>
        protected internal virtual void OnInteractionChanged()
        {
            UpdateModifyShapes();
        }
        public bool CanTransform
        {
            get
            {
                return _canTransform;
            }
            set
            {
                if (_canTransform != value)
                {
                    _canTransform = value;
                    OnCanTransformChanged();
                }
            }
        }
        public event EventHandler CanTransformChanged;
        protected internal virtual void OnCanTransformChanged()
        {
            CanTransformChanged?.Invoke(this, EventArgs.Empty);
        }
        public Transformations Transformation
        {
            get
            {
                return _transformation;
            }
            set
            {
                if(_transformation != value)
                {
                    _transformation = value;
                    OnTransformationChanged();
                }
            }
        }
        /// <summary>
        /// No work is done when the transformation kind changes; PerformTransform reads
        /// Transformation on each move.
        /// </summary>
        protected internal virtual void OnTransformationChanged()
        {
            
        }

        public long PositionAbsolute
        {
            get
            {
                return _positionAbsolute;
            }
            set
            {
                if(_positionAbsolute != value)
                {
                    _positionAbsolute = value;
                    OnPositionAbsoluteChanged();
                }
            }
        }
        /// <summary>
        /// Rebuilds the plotted slice for the new window start.
        /// </summary>
        protected internal virtual void OnPositionAbsoluteChanged()
        {
            UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Init));
        }
        public bool Modifying
        {
            get
            {
                return _modifying;
            }
            protected set
            {
                if(_modifying != value)
                {
                    _modifying = value;
                    OnModifyingChanged();
                }
            }
        }
        public event EventHandler ModifyingChanged;
        /// <summary>
        /// Shows or hides the modify handle, repositioning it first, then notifies, updates
        /// gray-out and copies the flag to the fusion channel. The change check in the Modifying
        /// setter ends the loop through Channel_ModifyingChanged and Graph_ModifyingChanged once
        /// channel, graph and presenter agree.
        /// </summary>
        protected internal virtual void OnModifyingChanged()
        {
            if (Modifying)
            {
                UpdateModifyShapes();
                AddShape(_modifyShape);
            }
            else
            {
                RemoveShape(_modifyShape);
            }

            ModifyingChanged?.Invoke(this, EventArgs.Empty);
            UpdateGrayOut();

            var f = Channel as FusionChannel;
            if (f != null)
            {
                f.Modifying = Modifying;
            }
        }
        public bool IsModifying
        {
            get
            {
                return _isModifying;
            }
            set
            {
                if(_isModifying != value)
                {
                    _isModifying = value;
                    OnIsModifyingChanged();
                }
            }
        }
        public event EventHandler IsModifyingChanged;
        /// <summary>
        /// Another party's modify state changed, so gray-out is recomputed.
        /// </summary>
        protected internal virtual void OnIsModifyingChanged()
        {
            IsModifyingChanged?.Invoke(this, EventArgs.Empty);
            UpdateGrayOut();
        }
        public Color ModifyColor
        {
            get
            {
                return _modifyColor;
            }
            set
            {
                if(_modifyColor != value)
                {
                    _modifyColor = value;
                    OnModifyColorChanged();
                }
            }
        }
        /// <summary>
        /// Recolours only a modify handle that already exists; a later one takes ModifyColor when
        /// UpdateModifyShapes creates it.
        /// </summary>
        protected internal virtual void OnModifyColorChanged()
        {
            if(_modifyShape != null)
            {
                _modifyShape.DisplayColor = ModifyColor;
            }
        }
        public Color SelectionColor
        {
            get
            {
                return _selectionColor;
            }
            set
            {
                if(_selectionColor != value)
                {
                    _selectionColor = value;
                    OnSelectionColorChanged();
                }
            }
        }
        /// <summary>
        /// Recolours all three selection-related shapes that exist.
        /// </summary>
        protected internal virtual void OnSelectionColorChanged()
        {
            if(_selectionStart != null)
            {
                _selectionStart.DisplayColor = SelectionColor;
            }
            if(_selectionEnd != null)
            {
                _selectionEnd.DisplayColor = SelectionColor;
            }
            if(_selectionHitPoint != null)
            {
                _selectionHitPoint.DisplayColor = SelectionColor;
            }
        }
        /// <summary>
        /// Grays out only when something is being modified (IsModifying) while this presenter
        /// neither modifies nor can transform. The else-if condition is the exact negation of the
        /// first test, so every call sets GrayOut on all graph presenters one way or the other.
        /// </summary>
        private void UpdateGrayOut()
        {
            if (IsModifying && !Modifying && !CanTransform)
            {
                foreach (GraphPresenter g in GraphPresenters)
                {
                    g.GrayOut = true;
                }
            }
            else if((IsModifying && (Modifying || CanTransform)) || !IsModifying)
            {
                foreach (GraphPresenter g in GraphPresenters)
                {
                    g.GrayOut = false;
                }
            }
        }
        /// <summary>
        /// Recomputes which sequence values fall inside the view and replaces the graph's points
        /// with them. Nothing happens without a fusion channel, a graph or a Sequence. The
        /// ModifyOption read below does not change the outcome.
        /// </summary>
        protected virtual void UpdateGraph(UpdateDataSequenceEventArgs e)
        {
            Invoke(new MethodInvoker(() =>
            {
            var f = Channel as FusionChannel;
            if (f != null && Graph != null)
            {
                var s = f.ContainedAcquisitions.OfType<Sequence>().FirstOrDefault();
                if (s != null)
                {
                    var option = e.ModifyOption;

                    // Offset of the view start into the data, in samples. Example: FirstIndex 100,
                    // IndexSpacing 10, PositionAbsolute 150 gives 5. A view that starts before the
                    // data is clamped to 0.
                    double valueStart = (PositionAbsolute - f.FirstIndex) / f.IndexSpacing;
                    if (valueStart < 0)
                    {
                        valueStart = 0;
                    }
                    // Samples that fit the window, with both ends included. Example: DisplayWidth
                    // 200 and IndexSpacing 10 give 21.
                    double valueNum = (DisplayWidth / f.IndexSpacing) + 1;

                    // decrease number of values, if the displayed part starts before the data.
                    if (PositionAbsolute < f.FirstIndex)
                    {
                        // Example: PositionAbsolute 50 and FirstIndex 100 with spacing 10 give a
                        // change of 5, so 21 becomes 16 samples drawn from index 100 on.
                        var change = (Math.Abs(f.FirstIndex - PositionAbsolute)) / f.IndexSpacing;
                        valueNum -= change;
                    }

                    // Clamps the count to the samples left after valueStart. It drops to 0 when
                    // the view begins past the end of the data, which sends control to the empty
                    // branch.
                    if (valueNum > s.Data.Count - valueStart)
                    {
                        valueNum = s.Data.Count - valueStart;
                        if (valueNum < 0)
                        {
                            valueNum = 0;
                        }
                    }

                    if (valueNum > 0)
                    {
                        _valueStartIndex = (int)Math.Floor(valueStart);
                        // Floor of the start and ceiling of the count take in any partly visible
                        // sample at either end.
                        List<object> vals = s.Data.GetRange(_valueStartIndex, (int)Math.Ceiling(valueNum));

                        var values = vals.ConvertAll(ValueConverter);
                        List<double> indices = new List<double>();
                        // X starts at the later of view start and data start, matching the sample
                        // offset chosen above.
                        var x = Math.Max(PositionAbsolute, f.FirstIndex);
                        while (indices.Count < values.Count)
                        {
                            indices.Add(x);
                            x += f.IndexSpacing;
                        }
                        LinestateIndexPair[] linestates = ConverterValuesToLineStateIndexPair(vals);

                        Graph.ClearValues();
                        Graph.AddRange(indices, values, linestates);
                        
                    }
                    else
                    {
                        // Marks that no slice is plotted and gives the empty graph a fixed X range
                        // of 0 to 1.
                        _valueStartIndex = -1;
                        Graph.ClearValues();
                        Graph.XExtreme = new ValueRange(0, 1);
                    }
                }

            }
            }));
        }

        /// <summary>
        /// Creates the modify handle on first use and syncs its interaction type. It then places
        /// the handle at the edge the interaction acts on, in scaled Y units, only when a Sequence
        /// with data is found through an AcquisitionInterpreter. Otherwise the handle keeps its old
        /// position.
        /// </summary>
        private void UpdateModifyShapes()
        {
            if(_modifyShape == null)
            {
                _modifyShape = new InteractionShape();
                _modifyShape.AddMember(new ShapeStyle { LineWidth = 2 });
                _modifyShape.DisplayColor = ModifyColor;
            }
            _modifyShape.Interaction = InteractionShapePresenter.InteractionConvert(Interaction);
            var fc = Channel as FusionChannel;
            if(fc != null)
            {
                var acquInt = fc.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Acquisition is Sequence);
                if(acquInt != null)
                {
                    var s = acquInt.Acquisition as Sequence;
                    if (s != null && s.Data.Count > 0)
                    {
                        switch (Interaction)
                        {
                            case Interactions.Up:
                                // Up uses the view start clamped into the data. Example:
                                // FirstIndex 100, LastIndex 400: PositionAbsolute 50 gives 100 and
                                // 500 gives 400. GetValue falling back to null uses the first
                                // sample.
                                _modifyShape.Center.X = Math.Min(fc.LastIndex, Math.Max(PositionAbsolute, fc.FirstIndex));
                                {
                                    var val = fc.GetValue(_modifyShape.Center.X) ?? s.Data.First();
                                    _modifyShape.Center.Y = ValueConverter(val).ToDouble(null) * acquInt.ScaleResult + acquInt.OffsetResult;
                                }
                                break;
                            case Interactions.Down:
                                // Down uses the view end, clamped the same way, and falls back to
                                // the last sample.
                                _modifyShape.Center.X = Math.Max(fc.FirstIndex, Math.Min(PositionAbsolute + DisplayWidth, fc.LastIndex));
                                {
                                    var val = fc.GetValue(_modifyShape.Center.X) ?? s.Data.Last();
                                    _modifyShape.Center.Y = ValueConverter(val).ToDouble(null) * acquInt.ScaleResult + acquInt.OffsetResult;
                                }
                                break;
                            case Interactions.Left:
                                // Left and Right sit on the last and first data point regardless
                                // of the view.
                                _modifyShape.Center.X = fc.LastIndex;
                                _modifyShape.Center.Y = ValueConverter(s.Data.Last()).ToDouble(null) * acquInt.ScaleResult + acquInt.OffsetResult;
                                break;
                            case Interactions.Right:
                                _modifyShape.Center.X = fc.FirstIndex;
                                _modifyShape.Center.Y = ValueConverter(s.Data.First()).ToDouble(null) * acquInt.ScaleResult + acquInt.OffsetResult;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts the handles on the graph points at the selection's Min and Max. Callers must make
        /// sure both indices are valid; Graph_SelectedRangeChanged checks that they are not
        /// negative. Only graphs with double X and ChartValue Y are handled.
        /// </summary>
        private void UpdateSelectionShapes()
        {
            if(_selectionStart == null)
            {
                _selectionStart = new InteractionShape();
                _selectionStart.Interaction = InteractionTypes.Cut;
                _selectionStart.AddMember(new ShapeStyle { LineWidth = 2 });
                _selectionStart.DisplayColor = SelectionColor;

                _selectionEnd = new InteractionShape();
                _selectionEnd.Interaction = InteractionTypes.Extend;
                _selectionEnd.AddMember(new ShapeStyle { LineWidth = 2 });
                _selectionEnd.DisplayColor = SelectionColor;
            }

            var f = Channel as FusionChannel;
            if (f != null)
            {
                var g = Graph as Graph<double, ChartValue>;
                if (g != null)
                {
                    _selectionStart.Center.X = g.XValues[g.SelectedRange.Min];
                    _selectionStart.Center.Y = g.YValues[g.SelectedRange.Min].ToDouble(null);

                    _selectionEnd.Center.X = g.XValues[g.SelectedRange.Max];
                    _selectionEnd.Center.Y = g.YValues[g.SelectedRange.Max].ToDouble(null);
                }
            }
        }

        /// <summary>
        /// Wraps the model shape in a presenter, giving interaction shapes the start-index
        /// callback, and attaches it to its own graph on the main chart before listing it. Adding
        /// the same shape twice has no effect.
        /// </summary>
        protected virtual void AddShape(ScopeShape shape)
        {
            if (!ShapePresenters.Any(x => x.ModelShape == shape))
            {
                ShapePresenter shapePres;
                if (shape is InteractionShape)
                {
                    shapePres = new InteractionShapePresenter(null, shape);
                    var p = (InteractionShapePresenter)shapePres;
                    p.FindModifyStartIndex += ShapePresenter_FindModifyStartIndex;
                }
                else
                {
                    shapePres = new ShapePresenter(null, shape);
                }
                UpdateShapeGraph(shapePres);
                ShapePresenters.Add(shapePres);

                ShapeAdded?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raises every shape's graph above the data curve; presenters without a graph are skipped.
        /// </summary>
        internal void BringShapesToFront()
        {
            foreach (var shapePres in ShapePresenters)
            {
                shapePres?.Graph?.BringToFront();
            }
        }
        /// <summary>
        /// Detaches and disposes the presenter of a listed shape. A shape that was never added,
        /// including a still-null field, finds no match, so the callers can remove all shapes
        /// without checks.
        /// </summary>
        protected virtual void RemoveShape(ScopeShape shape)
        {
            if (ShapePresenters != null)
            {
                if (ShapePresenters.Any(x => x.ModelShape == shape))
                {
                    var sp = ShapePresenters.First(x => x.ModelShape == shape);

                    var ip = sp as InteractionShapePresenter;
                    if (ip != null)
                    {
                        // Unsubscribes before Dispose so the disposed presenter no longer calls
                        // back into this channel.
                        ip.FindModifyStartIndex -= ShapePresenter_FindModifyStartIndex;
                    }

                    sp.Dispose();
                    ShapePresenters.Remove(sp);
                }
            }
        }
        /// <summary>
        /// Gives the shape presenter a fresh graph on the same chart and axes as the data graph,
        /// disposing any previous one. When the data graph is not on a chart, the presenter ends up
        /// with no graph.
        /// </summary>
        protected virtual void UpdateShapeGraph(ShapePresenter presenter)
        {
            Graph<double, double> graph = null;
            if (Graph?.XAxis?.ParentChart != null)
            {
                graph = Graph<double, double>.GetUnconnectedInstance();
                Graph.XAxis.ParentChart.InsertGraph(graph, Graph.XAxis, Graph.YAxis);
            }
            if (presenter.Graph != null)
            {
                presenter.Graph.Dispose();
            }
            presenter.Graph = graph;
        }


        /// <summary>
        /// Fills in where a drag on an edge or handle starts and how far it may go, in channel
        /// index units. Up and Down first cut off data hidden outside the view, and only then read
        /// the channel indices.
        /// </summary>
        private void SetModifyBounds(ModifyBoundsEventArgs e)
        {
            var f = Channel as FusionChannel;
            if (f != null)
            {
                FindLockPositions?.Invoke(this, e);
                switch (e.Interaction)
                {
                    case Interactions.Up:

                        TrimStartIfZoomed();

                        e.StartIndex = f.FirstIndex;
                        e.CanLiveUpdate = true;
                        // Up moves the data start, so its range runs from MinStartIndex to the
                        // current data end and lets the axis move.
                        e.LeftBound = f.MinStartIndex();
                        e.RightBound = f.LastIndex;
                        e.CanMoveAxis = true;
                        break;
                    case Interactions.Down:

                        TrimEndIfZoomed();

                        e.StartIndex = f.LastIndex;
                        e.CanLiveUpdate = true;
                        e.LeftBound = f.FirstIndex;
                        e.RightBound = f.MaxEndIndex();
                        e.CanMoveAxis = true;
                        break;
                    case Interactions.Left:
                        
                        e.StartIndex = f.LastIndex;
                        e.CanLiveUpdate = true;
                        e.LeftBound = f.FirstIndex;
                        // Left has no right limit, and Right is free in both directions.
                        e.RightBound = double.MaxValue;
                        e.CanMoveAxis = true;
                        break;
                    case Interactions.Right:

                        e.StartIndex = f.FirstIndex;
                        e.CanLiveUpdate = true;
                        e.LeftBound = double.MinValue;
                        e.RightBound = double.MaxValue;
                        e.CanMoveAxis = true;
                        break;
                    case Interactions.Cut:
                        // Converts the selection start point index to a channel index. Example:
                        // FirstIndex 0, PositionAbsolute 100, IndexSpacing 2, Min 5 gives 110.
                        e.StartIndex = Graph.SelectedRange.Min * f.IndexSpacing + Math.Max(PositionAbsolute, f.FirstIndex);
                        // Live updates are allowed only when no transform is in progress. The
                        // handle cannot leave the visible data: it stays between the later of data
                        // start and view start and the earlier of data end and view end.
                        e.CanLiveUpdate = lastArgs == null;
                        e.LeftBound = Math.Max(f.FirstIndex, PositionAbsolute);
                        e.RightBound = Math.Min(f.LastIndex, PositionAbsolute + DisplayWidth);
                        e.CanMoveAxis = false;
                        break;
                    case Interactions.Extend:
                        e.StartIndex = Graph.SelectedRange.Max * f.IndexSpacing + Math.Max(PositionAbsolute, f.FirstIndex);
                        e.CanLiveUpdate = lastArgs == null;
                        e.LeftBound = Math.Max(f.FirstIndex, PositionAbsolute);
                        e.RightBound = Math.Min(f.LastIndex, PositionAbsolute + DisplayWidth);
                        e.CanMoveAxis = false;
                        break;
                }
            }
        }

        /// <summary>
        /// When the view starts inside the data, removes the part before it before an Up drag.
        /// Example: FirstIndex 100, PositionAbsolute 160 trims 60 and adds 60 to StartOffset.
        /// StartOffset is increased once for each Sequence found.
        /// </summary>
        private void TrimStartIfZoomed()
        {
            var f = Channel as FusionChannel;
            if (f != null && PositionAbsolute > f.FirstIndex)
            {
                StartModifyUndoCommand?.Invoke(this, Interactions.Up);
                if (f.ContainedAcquisitions.Any())
                {
                    
                    foreach (var sub in f.ContainedAcquisitions)
                    {
                        var s = sub as Sequence;
                        if (s != null)
                        {
                            // The trim is computed inside the loop from the channel's current
                            // FirstIndex.
                            long offset = PositionAbsolute - (long)f.FirstIndex;
                            s.TrimDataStart(offset);
                            f.StartOffset += offset;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors TrimStartIfZoomed for the end: data past PositionAbsolute + DisplayWidth is
        /// trimmed. Example: LastIndex 500 with a view of 100 to 300 trims 200. StartOffset is left
        /// alone because the start does not move.
        /// </summary>
        private void TrimEndIfZoomed()
        {
            var f = Channel as FusionChannel;
            if (f != null && (PositionAbsolute + DisplayWidth) < f.LastIndex)
            {
                StartModifyUndoCommand?.Invoke(this, Interactions.Down);
                if (f.ContainedAcquisitions.Any())
                {
                    foreach (var sub in f.ContainedAcquisitions)
                    {
                        var s = sub as Sequence;
                        if (s != null)
                        {
                            long offset = (long)f.LastIndex - (PositionAbsolute + DisplayWidth);
                            s.TrimDataEnd(offset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores every point outside the current selection from the snapshot, leaving the
        /// selected range as transformed. It does nothing when no snapshot exists.
        /// </summary>
        protected virtual void ResetTransformGraphYValues(TransformMouseEventArgs e)
        {
            if (_transformYValues != null)
            {
                int start = e.Graph.SelectedRange.Min;
                int end = e.Graph.SelectedRange.Max;
                for (int i = 0; i < _transformYValues.Length; i++)
                {
                    if (i < start || i > end)
                    {
                        ((Graph<double, ChartValue>)e.Graph).YValues[i] = _transformYValues[i];
                    }
                }
            }
        }
        private void AddTransformOrigin()
        {
            // Builds a faint line copy of the curve behind the live graph, as a reference
            // for the untouched shape during a transform. It is built at most once, until
            // RemoveTransformOrigin runs.
            if (Graph?.XAxis?.ParentChart != null && _transformOrigin == null)
            {
                var xType = TypeCode.Empty;
                var yType = TypeCode.Empty;

                // The layout follows the data graph. With one acquisition, its interpreter's Usage
                // picks which generic form holds the ChartValue. With two, each axis type comes
                // from its own interpreter. Any other count builds nothing, so the rest is
                // skipped.
                var containCount = Channel.ContainedAcquisitions.Count();
                switch (containCount)
                {
                    default:
                        break;
                    case 1:
                        xType = Type.GetTypeCode(typeof(double));
                        yType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(Channel.ContainedAcquisitions.First().DataType));
                        var inter = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                        if (inter.Usage == DataUsage.Y)
                        {
                            _transformOrigin = Graph<ChartValue, double>.GetUnconnectedInstance(yType, xType);
                        }
                        else if (inter.Usage == DataUsage.X)
                        {
                            _transformOrigin = Graph<double, ChartValue>.GetUnconnectedInstance(xType, yType);
                        }
                        break;
                    case 2:
                        var xAcqu = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y && x.Acquisition != null)?.Acquisition;
                        var yAcqu = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.X && x.Acquisition != null)?.Acquisition;
                        if (xAcqu != null && yAcqu != null && xAcqu.DataType != default(Scope2DataType) && yAcqu.DataType != default(Scope2DataType))
                        {
                            xType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(xAcqu.DataType));
                            yType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(yAcqu.DataType));

                            _transformOrigin = Graph<ChartValue, ChartValue>.GetUnconnectedInstance(xType, yType);
                        }
                        break;
                }
                if (_transformOrigin != null)
                {
                    _transformOrigin.SeriesType = SeriesTypes.Line;
                    // Alpha is the graph's alpha minus 200, at least 20. Example: opaque 255 gives
                    // 55, and 150 gives 20. Width, scale and offset are copied so the copy lies
                    // exactly under the live curve.
                    _transformOrigin.Color = Color.FromArgb(Math.Max(20, Graph.Color.A - 200), Graph.Color);
                    _transformOrigin.LineWidth = Graph.LineWidth;
                    _transformOrigin.Marks = false;
                    _transformOrigin.Selectable = false;
                    _transformOrigin.YScaleFactor = Graph.YScaleFactor;
                    _transformOrigin.YOffset = Graph.YOffset;
                    Graph.XAxis.ParentChart.InsertGraph(_transformOrigin, Graph.XAxis, Graph.YAxis);
                    _transformOrigin.SendToBack();
                    SetDataTransformOrigin();
                }
            }
        }
        /// <summary>
        /// Copies every current point of the data graph into the origin graph with a plain line
        /// state. This happens only when a selection exists and the graph has double X and
        /// ChartValue Y. AddTransformOrigin calls it before any move, so it holds the untouched
        /// curve.
        /// </summary>
        private void SetDataTransformOrigin()
        {
            if(_transformOrigin != null)
            {
                if (Graph?.SelectedRange != null)
                {
                    var g = Graph as Graph<double, ChartValue>;
                    if (g != null && Graph.SelectedRange.Min > -1 && Graph.SelectedRange.Max > -1)
                    {
                        List<double> xVals = new List<double>();
                        foreach(var x in g.XValues)
                        {
                            xVals.Add(x);
                        }
                        List<ChartValue> yVals = new List<ChartValue>();
                        foreach(var y in g.YValues)
                        {
                            yVals.Add(y);
                        }
                        var linestates = new LinestateIndexPair[xVals.Count];
                        for (int i = 0; i < linestates.Length; i++)
                        {
                            linestates[i] = new LinestateIndexPair(i, new Linestate[] { Linestate.NormalLineNMark });
                        }

                        _transformOrigin.ClearValues();
                        _transformOrigin.AddRange(xVals, yVals, linestates);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the origin graph off the chart if it is there, disposes it and clears the field,
        /// so the next AddTransformOrigin builds a new one.
        /// </summary>
        private void RemoveTransformOrigin()
        {
            if(_transformOrigin != null)
            {
                if (Graph?.XAxis?.ParentChart != null && Graph.XAxis.ParentChart.Graphs.Contains(_transformOrigin))
                {
                    Graph.XAxis.ParentChart.RemoveGraph(_transformOrigin);
                }
                _transformOrigin.Dispose();
                _transformOrigin = null;
            }
        }






        /// <summary>
        /// Collapses the selection to one point. Returns the graph of the shape presenter whose
        /// shape has the Extend interaction (the selection end handle), or null when no such
        /// presenter is listed.
        /// </summary>
        public IGraph StartSelectionModify(int startIndex)
        {
            Graph.SelectRange(startIndex, startIndex);
            InteractionTypes interactionType = InteractionShapePresenter.InteractionConvert(Interactions.Extend);
            return ShapePresenters.FirstOrDefault(x => 
            {
                var shap = x.ModelShape as InteractionShape;
                return shap != null && shap.Interaction == interactionType;
            })?.Graph;
        }
        /// <summary>
        /// Forwards to the graph; this presenter's own Modifying follows through
        /// Graph_ModifyingChanged.
        /// </summary>
        public void SetModifying(bool value)
        {
            if (Graph != null)
            {
                Graph.Modifying = value;
            }
        }
        /// <summary>
        /// Begins a transform when the Transform feature validates, and cancels the event
        /// otherwise.
        /// </summary>
        public void StartTransform(TransformMouseEventArgs e)
        { 
            if(ScopeProjectBase.TryValidateFeature(Features.Transform))
            {
                // Must come first: OnLastArgsChanged creates _selectionHitPoint, which the next
                // line dereferences.
                lastArgs = e;
                // Y uses the graph's scale and offset so the marker sits on the drawn point, not
                // on the raw value.
                _selectionHitPoint.Center.Y = ((Graph<double, ChartValue>)e.Graph).YValues[e.SelectedIdx].ToDouble(null) * e.Graph.YScaleFactor + e.Graph.YOffset;

                // For Curve, no new snapshot is taken, and the values from the last StopTransform,
                // or null, stay in place.
                if (Transformation != Transformations.Curve)
                {
                    _transformYValues = ((Graph<double, ChartValue>)e.Graph).YValues.ToArray();
                    _transformXValues = ((Graph<double, ChartValue>)e.Graph).XValues.ToArray();
                }

                AddTransformOrigin();
            }
            else
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Checks the feature on every move, like StartTransform, and cancels the move when it
        /// fails.
        /// </summary>
        public void MoveTransform(TransformMouseEventArgs e)
        {
            if (ScopeProjectBase.TryValidateFeature(Features.Transform))
            {
                lastArgs = e;
                PerformTransform(e);
            }
            else
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Recomputes the selected range's Y values from the snapshot plus the vertical move, in
        /// the snapshot's own numeric type. The first snapshot value's BaseType picks the
        /// arithmetic. A move that would push the selection's extreme value out of the type's range
        /// is ignored as a whole. Any exception leaves the graph as it was.
        /// </summary>
        private void PerformTransform(TransformMouseEventArgs e)
        {
            try
            {
                if(_transformYValues != null && _transformYValues.Length > 0)
                {
                    Func<int, double, ChartValue> add;
                    Func<double, ChartValue, bool> maxVal, minVal;
                    switch (_transformYValues.First().BaseType)
                    {
                        case TypeCode.Boolean:
                            // Booleans treat the move as a threshold: false + 0.6 gives true, and
                            // true - 0.6 = 0.4 gives false.
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToDouble(null) + y > 0.5, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return true; };
                            minVal = (x, min) => { return true; };
                            break;
                        case TypeCode.Byte:
                            add = (x, y) => { return new ChartValue((byte)(_transformYValues[x].ToByte(null) + (byte)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToByte(null) + x <= byte.MaxValue; };
                            minVal = (x, min) => { return min.ToByte(null) + x >= byte.MinValue; };
                            break;
                        case TypeCode.Char:
                            add = (x, y) => { return new ChartValue((char)(_transformYValues[x].ToChar(null) + (char)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToChar(null) + x <= char.MaxValue; };
                            minVal = (x, min) => { return min.ToChar(null) + x >= char.MinValue; };
                            break;
                        case TypeCode.DateTime:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToDateTime(null).AddTicks((long)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToDateTime(null) <= DateTime.MaxValue.AddTicks((long)-x); };
                            minVal = (x, min) => { return min.ToDateTime(null) >= DateTime.MinValue.AddTicks((long)-x); };
                            break;
                        case TypeCode.Decimal:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToDecimal(null) + (decimal)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToDecimal(null) <= decimal.MaxValue - (decimal)x; };
                            minVal = (x, min) => { return min.ToDecimal(null) >= decimal.MinValue - (decimal)x; };
                            break;
                        case TypeCode.Empty:
                            add = (x, y) => { return new ChartValue(null, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return true; };
                            minVal = (x, min) => { return true; };
                            break;
                        case TypeCode.Int16:
                            add = (x, y) => { return new ChartValue((short)(_transformYValues[x].ToInt16(null) + (short)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToInt16(null) + x <= short.MaxValue; };
                            minVal = (x, min) => { return min.ToInt16(null) + x >= short.MinValue; };
                            break;
                        case TypeCode.Int32:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToInt32(null) + (int)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToInt32(null) + x <= int.MaxValue; };
                            minVal = (x, min) => { return min.ToInt32(null) + x >= int.MinValue; };
                            break;
                        case TypeCode.Int64:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToInt64(null) + (long)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToInt64(null) + x <= long.MaxValue; };
                            minVal = (x, min) => { return min.ToInt64(null) + x >= long.MinValue; };
                            break;
                        case TypeCode.SByte:
                            add = (x, y) => { return new ChartValue((sbyte)(_transformYValues[x].ToSByte(null) + (sbyte)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToSByte(null) + x <= sbyte.MaxValue; };
                            minVal = (x, min) => { return min.ToSByte(null) + x >= sbyte.MinValue; };
                            break;
                        case TypeCode.Single:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToSingle(null) + (float)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToDouble(null) + x <= float.MaxValue; };
                            minVal = (x, min) => { return min.ToSingle(null) + x >= float.MinValue; };
                            break;
                        case TypeCode.UInt16:
                            add = (x, y) => { return new ChartValue((ushort)(_transformYValues[x].ToUInt16(null) + (ushort)y), _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToUInt16(null) + x <= ushort.MaxValue; };
                            minVal = (x, min) => { return min.ToUInt16(null) + x >= ushort.MinValue; };
                            break;
                        case TypeCode.UInt32:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToUInt32(null) + (uint)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToUInt32(null) + x <= uint.MaxValue; };
                            minVal = (x, min) => { return min.ToUInt32(null) + x >= uint.MinValue; };
                            break;
                        case TypeCode.UInt64:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToUInt64(null) + (ulong)y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToUInt64(null) + x <= ulong.MaxValue; };
                            minVal = (x, min) => { return min.ToUInt64(null) + x >= ulong.MinValue; };
                            break;
                        default:
                            add = (x, y) => { return new ChartValue(_transformYValues[x].ToDouble(null) + y, _transformYValues[x].BaseType); };
                            maxVal = (x, max) => { return max.ToDouble(null) <= double.MaxValue - (double)x; };
                            minVal = (x, min) => { return min.ToDouble(null) >= double.MinValue - (double)x; };
                            break;
                    }

                    // The selection is inclusive, so end - start + 1 values are checked.
                    int start = e.Graph.SelectedRange.Min;
                    int end = e.Graph.SelectedRange.Max;

                    bool doChange;
                    // Only the extreme in the move's direction can overflow: the minimum for
                    // downward moves and the maximum for upward ones.
                    if (e.MoveY <= 0)
                    {
                        doChange = minVal(e.MoveY, _transformYValues.ToList().GetRange(start, end - start + 1).Min());
                    }
                    else
                    {
                        doChange = maxVal(e.MoveY, _transformYValues.ToList().GetRange(start, end - start + 1).Max());
                    }

                    if (doChange)
                    {
                        switch (Transformation)
                        {
                            // Raised-cosine weighting: the weight rises from 0 at start to 1 at
                            // SelectedIdx and falls back to 0 at end. Example: start 0,
                            // SelectedIdx 4, end 8, MoveY 10 gives offsets 0, 5, 10, 5, 0 at i =
                            // 0, 2, 4, 6, 8. When SelectedIdx equals start, diff is 0 and the
                            // weight is 1.
                            case Transformations.Height:

                                for (int i = start; i <= end; i++)
                                {
                                    double fct;
                                    if (i <= e.SelectedIdx)
                                    {
                                        double diff = e.SelectedIdx - start;
                                        double currDiff = i - start;
                                        fct = diff > 0 ? (1 - Math.Cos((Math.PI * currDiff) / diff)) / 2 : 1;
                                    }
                                    else
                                    {
                                        double diff = end - e.SelectedIdx;
                                        double currDiff = end - i;
                                        fct = (1 - Math.Cos((Math.PI * currDiff) / diff)) / 2;
                                    }

                                    double currValue = fct * e.MoveY;
                                    ((Graph<double, ChartValue>)e.Graph).YValues[i] = add(i, currValue);
                                }

                                break;
                            // Shifts every selected point by the full move. Other Transformation
                            // values, including Curve, leave Y unchanged but still redraw.
                            case Transformations.Offset:

                                for (int i = start; i <= end; i++)
                                {
                                    ((Graph<double, ChartValue>)e.Graph).YValues[i] = add(i, e.MoveY);
                                }

                                break;
                        }

                        // Redraws, then moves the hit point and the selection handles onto the new
                        // values.
                        e.Graph.ForceReset();
                        _selectionHitPoint.Center.Y = ((Graph<double, ChartValue>)e.Graph).YValues[e.SelectedIdx].ToDouble(null) * e.Graph.YScaleFactor + e.Graph.YOffset;
                        UpdateSelectionShapes();
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Replaces the snapshot with the edited curve, so ApplyTransform writes the result and a
        /// following transform builds on it. Clearing lastArgs hides the hit point.
        /// </summary>
        public void StopTransform(TransformMouseEventArgs e)
        {
            _transformYValues = ((Graph<double, ChartValue>)e.Graph).YValues.ToArray();
            _transformXValues = ((Graph<double, ChartValue>)e.Graph).XValues.ToArray();
            lastArgs = null;
        }
        /// <summary>
        /// Cancelled: redraws from the unchanged sequence, which discards the edits in the graph.
        /// Otherwise the snapshot's raw values go back into the sequence from _valueStartIndex on.
        /// In both cases all transform state and the origin copy are cleared.
        /// </summary>
        public void ApplyTransform(TransformMouseEventArgs e)
        {
            if(e.Cancel)
            {
                UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace));
            }
            else
            {
                var f = Channel as FusionChannel;
                if (f != null && _transformXValues != null)
                {
                    var s = f.ContainedAcquisitions.OfType<Sequence>().FirstOrDefault();
                    if (s != null)
                    {
                        var list = new List<object>();
                        foreach (var v in _transformYValues)
                        {
                            list.Add(v.Value);
                        }
                        s.ReplaceData(_valueStartIndex, list);
                    }
                }
            }
            _transformYValues = null;
            _transformXValues = null;
            RemoveTransformOrigin();
            lastArgs = null;
        }
        public void MoveSelection(int start, int end)
        {
            // Runs the selection change through the presenter's Invoke; Graph_SelectedRangeChanged
            // then shows or hides the handles.
            Invoke(new MethodInvoker(() =>
            {
                Graph.SelectRange(start, end);
            }));
        }

        /// <summary>
        /// X is always double, holding channel indices.
        /// </summary>
        internal override TypeCode GetXAxisType()
        {
            return Type.GetTypeCode(typeof(double));
        }
        /// <summary>
        /// With switchXY the generic arguments and type codes are swapped, so the double index goes
        /// on the other axis.
        /// </summary>
        protected override IGraph createGraph(TypeCode xType, TypeCode yType, bool switchXY)
        {
            if (switchXY)
            {
                return Graph<ChartValue, double>.GetUnconnectedInstance(yType, xType);
            }
            return Graph<double, ChartValue>.GetUnconnectedInstance(xType, yType);
        }
        /// <summary>
        /// Any data refresh rebuilds the whole visible slice.
        /// </summary>
        protected override void RefreshGraphData(object sender, EventArgs e)
        {
            UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace));
        }
        protected override void GraphPresenter_GetAdditionalGraphInfo(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = Channel.Name;
            SetXYValue(e);
            e.XInfo.Allow = true;
        }
        /// <summary>
        /// A wider or narrower view changes valueNum in UpdateGraph, so the slice is rebuilt.
        /// </summary>
        protected override void OnDisplayWidthChanged()
        {
            base.OnDisplayWidthChanged();
            UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Init));
        }


        /// <summary>
        /// Detaches from the outgoing fusion channel and removes all four shapes, so none stays
        /// tied to the old channel's indices.
        /// </summary>
        protected override void OnBeforeChannelChanged()
        {
            base.OnBeforeChannelChanged();
            var f = Channel as FusionChannel;
            if (f != null)
            {
                f.IndexSpacingChanged -= Channel_IndexSpacingChanged;
                f.StartOffsetChanged -= Channel_StartOffsetChanged;
                f.LastIndexChanged -= Channel_LastIndexChanged;
                f.FirstIndexChanged -= Channel_FirstIndexChanged;
                f.ModifyingChanged -= Channel_ModifyingChanged;
            }

            RemoveShape(_modifyShape);
            RemoveShape(_selectionStart);
            RemoveShape(_selectionEnd);
            RemoveShape(_selectionHitPoint);
        }
        /// <summary>
        /// Reads the channel's Modifying state before subscribing to its change event, and plots
        /// only when some Sequence already holds data.
        /// </summary>
        protected override void OnChannelChanged()
        {
            base.OnChannelChanged();
            var f = Channel as FusionChannel;
            if (f != null)
            {
                f.IndexSpacingChanged += Channel_IndexSpacingChanged;
                f.StartOffsetChanged += Channel_StartOffsetChanged;
                f.LastIndexChanged += Channel_LastIndexChanged;
                f.FirstIndexChanged += Channel_FirstIndexChanged;
                SetModifying(f.Modifying);
                f.ModifyingChanged += Channel_ModifyingChanged;

                if (f.ContainedAcquisitions.OfType<Sequence>().Where(x => x.Data.Count > 0).Any())
                {
                    UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace));
                }
            }
        }
        /// <summary>
        /// Passes the channel's flag to the graph, from which Modifying follows.
        /// </summary>
        private void Channel_ModifyingChanged(object sender, EventArgs e)
        {
            var f = sender as FusionChannel;
            if (f != null)
            {
                SetModifying(f.Modifying);
            }
        }
        /// <summary>
        /// Pairs with OnBeforeStyleChanged so only the current style's VisibleChanged is handled.
        /// </summary>
        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            if (Style != null)
            {
                Style.VisibleChanged += ChannelStyle_VisibleChanged;
            }
        }
        protected override void OnBeforeStyleChanged()
        {
            base.OnBeforeStyleChanged();
            if (Style != null)
            {
                Style.VisibleChanged -= ChannelStyle_VisibleChanged;
            }
        }
        /// <summary>
        /// Applies only to Auto marks: they are shown when fewer samples are visible than the
        /// resolution allows per mark. Example: Resolution 1000, MarkSize 10 allow 100;
        /// DisplayWidth 500 with spacing 10 shows 50, so marks are on, while spacing 2 shows 250,
        /// so they are off.
        /// </summary>
        protected override void UpdateAutoMarks(GraphPresenter graphPresenter)
        {
            if (graphPresenter.SStyle?.MarkState == Scope.API.MarkConfiguration.Auto)
            {
                if (Graph != null)
                {
                    var f = Channel as FusionChannel;
                    if (f != null)
                    {
                        double indicesPerShapeMarks = (double)Resolution / (double)(graphPresenter.SStyle.MarkSize);
                        double dataVisible = DisplayWidth / f.IndexSpacing;

                        Graph.Marks = dataVisible < indicesPerShapeMarks;
                    }
                }
            }
        }

        /// <summary>
        /// Index changes move the data edges, so the modify handle is placed again.
        /// </summary>
        private void Channel_FirstIndexChanged(object sender, EventArgs e)
        {
            UpdateModifyShapes();
        }
        private void Channel_LastIndexChanged(object sender, EventArgs e)
        {
            UpdateModifyShapes();
        }

        /// <summary>
        /// Subscribes to the presenter's graph swaps. A graph already present is hooked now,
        /// because no GraphChanged will arrive for it.
        /// </summary>
        internal override void AddGraphPresenter(GraphPresenter graphPresenter)
        {
            base.AddGraphPresenter(graphPresenter);
            if (graphPresenter != null)
            {
                graphPresenter.GraphChanged += GraphPresenter_GraphChanged;
                graphPresenter.BeforeGraphChanged += GraphPresenter_BeforeGraphChanged;
                if (graphPresenter.Graph != null)
                {
                    GraphChanged(graphPresenter);
                }
            }
        }
        /// <summary>
        /// Unhooks the current graph before the base removes the presenter.
        /// </summary>
        internal override void RemoveGraphPresenter(GraphPresenter graphPresenter)
        {
            if (graphPresenter != null)
            {
                graphPresenter.GraphChanged -= GraphPresenter_GraphChanged;
                graphPresenter.BeforeGraphChanged -= GraphPresenter_BeforeGraphChanged;

                if (graphPresenter.Graph != null)
                {
                    OnGraphChanging(graphPresenter);
                }
            }
            base.RemoveGraphPresenter(graphPresenter);
        }
        private void GraphPresenter_BeforeGraphChanged(object sender, EventArgs e)
        {
            GraphPresenter graphPres = sender as GraphPresenter;
            if(graphPres != null)
            {
                OnGraphChanging(graphPres);
            }
        }
        private void GraphPresenter_GraphChanged(object sender, EventArgs e)
        {
            GraphPresenter graphPres = sender as GraphPresenter;
            if(graphPres != null)
            {
                GraphChanged(graphPres);
            }
        }
        /// <summary>
        /// Moves every shape onto a graph of the new chart, then hooks the new graph's events and
        /// adopts its Modifying state.
        /// </summary>
        private void GraphChanged(GraphPresenter graphPres)
        {
            if (ShapePresenters != null)
            {
                foreach (var p in ShapePresenters)
                {
                    UpdateShapeGraph(p);
                }
            }
            if (graphPres != null && graphPres.Graph != null)
            {
                graphPres.Graph.ModifyingChanged += Graph_ModifyingChanged;
                Modifying = graphPres.Graph.Modifying;
                graphPres.Graph.FindModifyBounds += Graph_FindModifyBounds;
                graphPres.Graph.SelectedRangeChanged += Graph_SelectedRangeChanged;
            }
        }
        /// <summary>
        /// Detaches the three graph handlers from the outgoing graph; pairs with GraphChanged.
        /// </summary>
        private void OnGraphChanging(GraphPresenter graphPres)
        {
            if(graphPres != null && graphPres.Graph != null)
            {
                graphPres.Graph.ModifyingChanged -= Graph_ModifyingChanged;
                graphPres.Graph.FindModifyBounds -= Graph_FindModifyBounds;
                graphPres.Graph.SelectedRangeChanged -= Graph_SelectedRangeChanged;
            }
        }
        /// <summary>
        /// Only sequence update arguments are handled; any other kind of argument is ignored.
        /// </summary>
        protected override void AddData(GraphPresenter graphPresenter, AddDataEventArgs args)
        {
            if (args is UpdateDataSequenceEventArgs e)
            {
                UpdateGraph(e);
            }
        }
        /// <summary>
        /// A changed start offset shifts the data in index space, so the slice is rebuilt.
        /// </summary>
        private void Channel_StartOffsetChanged(object sender, EventArgs e)
        {
            UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace));
        }
        private void Channel_IndexSpacingChanged(object sender, EventArgs e)
        {
            UpdateGraph(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace));
        }
        private void Graph_ModifyingChanged(object sender, EventArgs e)
        {
            Modifying = Graph.Modifying;
        }
        private void Graph_FindModifyBounds(object sender, ModifyBoundsEventArgs e)
        {
            SetModifyBounds(e);
        }
        /// <summary>
        /// A selection with both ends at 0 or above shows the handles and allows transforms.
        /// Anything else, such as SelectRange(-1, -1), hides them, drops the origin copy and the
        /// hit point, and disables transforms.
        /// </summary>
        private void Graph_SelectedRangeChanged(object sender, EventArgs e)
        {
            if (Graph?.SelectedRange != null && Graph.SelectedRange.Max >= 0 && Graph.SelectedRange.Min >= 0)
            {
                UpdateSelectionShapes();
                AddShape(_selectionStart);
                AddShape(_selectionEnd);
                CanTransform = true;
            }
            else
            {

                RemoveShape(_selectionStart);
                RemoveShape(_selectionEnd);
                RemoveTransformOrigin();
                lastArgs = null;
                CanTransform = false;
            }
        }

        /// <summary>
        /// Gives a handle's drag its start index, in channel index units, using the same values as
        /// SetModifyBounds but without trimming any data.
        /// </summary>
        private void ShapePresenter_FindModifyStartIndex(object sender, ModifyStartIndexEventArgs e)
        {
            var fc = Channel as FusionChannel;
            if(fc != null)
            {
                var graph = sender as IGraph;
                if(graph != null)
                {
                    switch (graph.Interaction)
                    {
                        case Interactions.Up:
                            e.StartIndex = fc.FirstIndex;
                            break;
                        case Interactions.Down:
                            e.StartIndex = fc.LastIndex;
                            break;
                        case Interactions.Left:
                            e.StartIndex = fc.LastIndex;
                            break;
                        case Interactions.Right:
                            e.StartIndex = fc.FirstIndex;
                            break;
                        case Interactions.Cut:
                            e.StartIndex = Graph.SelectedRange.Min * fc.IndexSpacing + Math.Max(PositionAbsolute, fc.FirstIndex);
                            break;
                        case Interactions.Extend:
                            e.StartIndex = Graph.SelectedRange.Max * fc.IndexSpacing + Math.Max(PositionAbsolute, fc.FirstIndex);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Hiding the channel cancels any transform, clears the selection and ends modifying.
        /// </summary>
        private void ChannelStyle_VisibleChanged(object sender, EventArgs e)
        {
            if (Style != null && !Style.Visible)
            {
                ApplyTransform(new TransformMouseEventArgs(true));
                if(Graph != null)
                {
                    Graph.SelectRange(-1, -1);
                }
                Modifying = false;
            }
        }
    }
}
