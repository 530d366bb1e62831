/*
 * Draws the samples of a Sequence acquisition into a graph for the time window that starts at
 * DataOffset and spans ShownDisplayWidth. The chart layer's first RefDataCollector supplies the
 * first acquisition interpreter with Y usage. CalcIndices turns the window into a sample range.
 * UpdateData then either rebuilds the graph or, when the new range overlaps the last one, trims
 * and extends it, and it stores the range in yLastStartIndex and yLastSampleCount. Assigning
 * ChartLayer hooks events down the chain of layer, collectors, interpreters and acquisitions, and
 * those events, the window properties and graph changes all lead back to UpdateData.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;

   internal class SequenceChartLayerPresenter : GraphPresenter
    {
        #region Fields
        /// <summary>
        /// Sample range drawn by the last UpdateData. With both at -1 the remembered end index is
        /// -3, which is below any start index CalcIndices returns, so the first update always takes
        /// the full rebuild path.
        /// </summary>
        protected int yLastStartIndex = -1;
        protected int yLastSampleCount = -1;
        private ChartLayer _ChartLayer = null;
        private long _DataOffset;
        private long _ShownDisplayWidth;
        private Converter<object, ChartValue> _ValueConverter;
        #endregion Fields


        #region Constructors
        public SequenceChartLayerPresenter()
        {
        }

        #endregion Constructors

        #region Properties
        public ChartLayer ChartLayer
        {
            get
            {
                return this._ChartLayer;
            }

            set
            {
                // Assigning the same layer is ignored. The old layer is unhooked while it is still
                // in the field, and the new one is hooked after it is stored.
                if (this._ChartLayer != value)
                {
                    if (this._ChartLayer != null)
                    {
                        this.OnBeforeChartLayerChanged();
                    }

                    this._ChartLayer = value;
                    this.OnChartLayerChanged();
                }
            }
        }

        internal RefDataCollector RefDataCollector
        {
            get
            {
                // Only this first collector feeds the graph, although events are hooked on every
                // collector of the layer.
                return this.ChartLayer?.FirstOrDefault<RefDataCollector>();
            }
        }

        /// <summary>
        /// Unhooks the layer, then each collector and its interpreters. For each interpreter
        /// removedAcquisitionInterpreter runs a full UpdateData, and removedAcquisition sets Graph
        /// to null.
        /// </summary>
        private void OnBeforeChartLayerChanged()
        {
            this.ChartLayer.DisplayColorChanged -= ChartLayer_DisplayColorChanged;
            this.ChartLayer.HighlightLayer -= ChartLayer_Highlight;
            this.ChartLayer.MemberContentChanged -= ChartLayer_MemberContentChanged;

            this.Style = null;
            foreach (RefDataCollector refDataCollector in this.ChartLayer.GetSubMember<RefDataCollector>())
            {
                this.removedDataCollector(refDataCollector);
            }
        }

        private void OnChartLayerChanged()
        {
            // These two calls also run when the new layer is null. UpdateData then finds no
            // collector and leaves the graph untouched.
            this.UpdateStyle(this.Graph);

            this.UpdateData(true);

            if (this.ChartLayer != null)
            {
                this.ChartLayer.HighlightLayer += ChartLayer_Highlight;
                this.ChartLayer.DisplayColorChanged += ChartLayer_DisplayColorChanged;

                this.Style = this.ChartLayer.Style;
                // Replaces the Style from the line above, so Style ends up as the first
                // ChannelStyle sub-member, or null when the layer has none.
                this.Style = this.ChartLayer.FirstOrDefault<ChannelStyle>();


                this.ChartLayer.MemberContentChanged += ChartLayer_MemberContentChanged;
                // Hooking each collector goes on to its interpreters and acquisitions, and every
                // acquisition hooked this way triggers a full redraw.
                foreach (RefDataCollector refDataCollector in this.ChartLayer.GetSubMember<RefDataCollector>())
                {
                    this.addedDataCollector(refDataCollector);
                }

            }
        }

        protected override void OnGraphChanged()
        {
            base.OnGraphChanged();
            // The remembered range refers to the previous graph, so a new graph is always refilled
            // completely.
            this.UpdateData(true);
        }

        #endregion Properties

        protected override MeasurementMemberBase Model => this.ChartLayer;

        #region Properties
        public long DataOffset
        {
            get
            {
                return this._DataOffset;
            }

            set
            {
                if (this._DataOffset != value)
                {
                    this._DataOffset = value;
                    // A new offset uses the incremental path of UpdateData, so scrolling trims and
                    // extends the graph instead of rebuilding it.
                    this.OnDataOffsetChanged();
                }
            }
        }

        private void OnDataOffsetChanged()
        {
            this.UpdateData();
        }

        public long ShownDisplayWidth
        {
            get
            {
                return this._ShownDisplayWidth;
            }

            set
            {
                if (this._ShownDisplayWidth != value)
                {
                    this._ShownDisplayWidth = value;
                    this.OnShownDisplayWidthChanged();
                }
            }
        }

        private void OnShownDisplayWidthChanged()
        {
            // A new width forces a full rebuild instead of an incremental update.
            this.UpdateData(true);
        }

        /// <summary>
        /// Raised by addedAcquisition before its full redraw, so subscribers act before the data is
        /// drawn again.
        /// </summary>
        internal event EventHandler UpdateGraphs;
        protected Converter<System.Object, ChartValue> ValueConverter
        {
            get
            {
                // Created once and reused. Each element must be a non-null boxed value, since
                // v.GetType() and the ValueType cast need one. The TypeCode comes from the runtime
                // type, so a boxed double gives TypeCode.Double.
                if (this._ValueConverter == null)
                {
                    this._ValueConverter = new System.Converter<object, ChartValue>(
                        v => new TwinCAT.Scope2.Charting.ChartingBase.ChartValue((System.ValueType)v, System.Type.GetTypeCode(v.GetType())));
                }

                return this._ValueConverter;
            }
        }
        #endregion Properties

        private void UpdateVisibility()
        {
            // Graph visibility follows Style.Visible and is left as it is when either Graph or
            // Style is null.
            if( this.Graph!= null && this.Style!=null)
            {
                this.Graph.Visible = this.Style.Visible;
            }
        }

        /// <summary>
        /// Works only with a graph and a Y interpreter whose acquisition is a Sequence. Otherwise
        /// nothing changes, including the remembered range.
        /// </summary>
        internal virtual void UpdateData(bool clearGraph = false)
        {
            if (this.Graph != null)
            {
                var yInterpreter = this.RefDataCollector?.FirstOrDefault<AcquisitionInterpreter>(x => x.Usage == DataUsage.Y); // search first acquisition interpreter

                if (yInterpreter != null)
                {
                    var yAcquisition = yInterpreter.Acquisition as Sequence;
                    if (yAcquisition != null)
                    {

                        int yStartIndex;
                        int ySampleCount;
                        this.CalcIndices(yAcquisition, out yStartIndex, out ySampleCount);

                        // End indices are inclusive. With a last range of start 10 and count 20
                        // the old end is 29, so a new start of 29 or later, or a new end of 10 or
                        // earlier, rebuilds the whole graph.
                        int oldEndIndex = yLastStartIndex + yLastSampleCount - 1;
                        int endIndex = yStartIndex + ySampleCount - 1;

                        if (clearGraph || oldEndIndex <= yStartIndex || endIndex <= yLastStartIndex)
                        {
                            // clear if a full graph is wanted or if the valid x-value-range has to be reset (first sample is also the last that is valid)
                            this.UpdateData_ClearFull();

                        }
                        else if (!this.UpdateData_AppendData(yStartIndex, ySampleCount, yAcquisition, oldEndIndex, endIndex)) { return; }// if append anything new: break

                        // save current indices for next update
                        yLastStartIndex = yStartIndex;
                        yLastSampleCount = ySampleCount;
                    }
                }
            }
        }
        /// <summary>
        /// Empties the graph first and refills it only with a layer, a collector and a positive
        /// ShownDisplayWidth; otherwise the graph stays empty. CollectData works out the range
        /// again on its own.
        /// </summary>
        private void UpdateData_ClearFull()
        {
            this.Graph.ClearValues();
            if (this.ChartLayer != null && this.RefDataCollector != null && this.ShownDisplayWidth > 0L)
            {
                object xValues;
                object yValues;

                this.CollectData(out xValues, out yValues);

                if (xValues != null && yValues != null)
                {
                    this.Graph.AddRange(xValues, yValues);
                }
            }
        }

        /// <summary>
        /// Returns false when start and count are unchanged, so UpdateData returns before storing
        /// the same range again. Example: last range start 10 and count 20 (old end 29), new start
        /// 15 and count 20 (end 34). Samples before index 15 are removed, the range is not shorter
        /// at the end, nothing is missing at the front, and indices 30 to 34 (count 5) are
        /// appended.
        /// </summary>
        private bool UpdateData_AppendData(int yStartIndex, int ySampleCount, Sequence yAcquisition, int oldEndIndex, int endIndex)
        {
            if (yStartIndex != yLastStartIndex || ySampleCount != yLastSampleCount)
            {
                if (yLastStartIndex < yStartIndex)
                {
                    // X values are index × BaseSampleTime (see GetIndices), so this threshold
                    // removes the samples that lie before the new start index.
                    this.Graph.RemoveBeginSmallerX(yStartIndex * yAcquisition.BaseSampleTime);
                }

                if (yLastStartIndex + yLastSampleCount > yStartIndex + ySampleCount)
                {
                    // Removes every sample from the first index after the new range onward, when
                    // the old range reached further.
                    this.Graph.RemoveEndGreaterOrEqualX((yStartIndex + ySampleCount) * yAcquisition.BaseSampleTime);
                }

                if (yStartIndex < yLastStartIndex)
                {
                    object x, y;
                    // Fills the gap at the front, from the new start up to the sample just before
                    // the old start.
                    this.CollectData(yAcquisition, yStartIndex, yLastStartIndex - yStartIndex, out x, out y);
                    if (x != null && y != null)
                    {
                        this.Graph.InsertRange(x, y);
                    }

                }

                if (endIndex > oldEndIndex)
                {
                    object x, y;
                    // Appends the samples after the old end, up to and including the new end
                    // index.
                    this.CollectData(yAcquisition, oldEndIndex + 1, endIndex - oldEndIndex, out x, out y);
                    if (x != null && y != null)
                    {
                        this.Graph.AddRange(x, y);
                    }

                }

                return true;
            }
            else { return false; }
        }

        protected virtual void CollectData(Sequence sequence, int startIndex, int sampleCount, out object xValues, out object yValues)
        {
            xValues = this.GetIndices(startIndex, sampleCount, sequence.BaseSampleTime);
            yValues = this.GetSingleData(sequence, startIndex, sampleCount);
        }
        /// <summary>
        /// Reads RefDataCollector without a null check, so callers must make sure it exists;
        /// UpdateData_ClearFull checks this first. Both outputs are null when no Y sequence is
        /// found.
        /// </summary>
        protected virtual void CollectData(out object xValues, out object yValues)
        {
            var yInterpreter = this.RefDataCollector.FirstOrDefault<AcquisitionInterpreter>(x => x.Usage == DataUsage.Y); // search first acquisition interpreter
            if (yInterpreter != null)
            {
                var sequence = yInterpreter.Acquisition as Sequence;
                if (sequence != null)
                {
                    int yStartIndex;
                    int ySampleCount;

                    this.CalcIndices(sequence, out yStartIndex, out ySampleCount);
                    xValues = this.GetIndices(yStartIndex, ySampleCount, sequence.BaseSampleTime);
                    yValues = this.GetSingleData(sequence, yStartIndex, ySampleCount);
                    return;
                }
            }

            xValues = null;
            yValues = null;
            return;
        }

        protected virtual object GetIndices(int startIndex, int sampleCount, uint baseSampleTime)
        {
            // Example: start 3, count 4 and base sample time 10 give x values 30, 40, 50 and 60. A
            // count of zero or less gives an empty list.
            long timeStamp = startIndex * baseSampleTime;
            List<long> xValues = new List<long>();

            for (int i = 0; i < sampleCount; i++)
            {
                xValues.Add(timeStamp);
                timeStamp += baseSampleTime;
            }

            return xValues;
        }

        private object GetSingleData(Sequence sequence, int startIndex, int sampleCount)
        {
            // A null result for an empty range makes callers skip AddRange and InsertRange.
            if (sampleCount <= 0)
            {
                return null;
            }

            return this.getValues(sequence, startIndex, sampleCount);
        }

        /// <summary>
        /// Example with SampleTime 10, DataOffset 25 and width 50: start is floor(2.5) = 2 and the
        /// count is ceil(5) = 5. It becomes 6 because 20 &lt; 25, then 7 because the loop stops
        /// once (2 + 7 − 1) × 10 = 80 reaches 75. With only 6 samples of data the count is cut to 6
        /// − 2 = 4.
        /// </summary>
        protected internal void CalcIndices(Sequence sequence, out int startIndex, out int sampleCount, int blockSize = 1)
        {
            long tempStartIndex = 0L;
            long tempSampleCount = 0L;
            long tempDisplayWidth = this.ShownDisplayWidth;

            // A negative offset puts the window start before sample 0. The width shrinks by that
            // amount and the start index stays 0; offset −20 with width 50 covers samples 0 to 3.
            if (this.DataOffset < 0)
            {
                tempDisplayWidth += this.DataOffset;
            }
            else if (this.DataOffset > 0)
            {
                tempStartIndex = (long)Math.Floor(this.DataOffset / (double)sequence.SampleTime);
            }

            tempSampleCount = (long)Math.Ceiling(tempDisplayWidth / (double)sequence.SampleTime);

            // When the offset falls inside a sample interval, one more sample is added to cover
            // the partial interval.
            if (tempStartIndex * sequence.SampleTime < this.DataOffset)
            {
                tempSampleCount++;
            }

            // Grows the range until its last sample time reaches the window end, using the full
            // width even when the offset is negative.
            while ((tempStartIndex + tempSampleCount - 1) * sequence.SampleTime < this.DataOffset + this.ShownDisplayWidth)
            {
                tempSampleCount++;
            }

            // The collector's count for this sequence is used first; without a collector the
            // sequence's own SampleCount is used.
            int dataCount = this.RefDataCollector?.SampleCount(sequence) ?? sequence.SampleCount;

            // A window wholly outside the data gives an empty range. A window that runs past the
            // end is cut at the last sample, so a start equal to dataCount also ends with count 0.
            if (tempStartIndex > dataCount || tempStartIndex + tempSampleCount < 0)
            {
                tempStartIndex = 0;
                tempSampleCount = 0;
            }
            else if (dataCount < tempSampleCount + tempStartIndex)
            {
                tempSampleCount = dataCount - tempStartIndex;
            }

            startIndex = (int)tempStartIndex;
            // The count is divided by blockSize and rounded down, so 7 samples with blockSize 2
            // give 3.
            sampleCount = (int)Math.Floor(tempSampleCount / (double)blockSize);
        }

        /// <summary>
        /// Converts a contiguous slice of the sequence data to chart values.
        /// </summary>
        protected internal List<ChartValue> getValues(Sequence acquisition, int startIndex, int sampleCount)
        {
            return acquisition.Data.GetRange(startIndex, sampleCount).ConvertAll(this.ValueConverter);
        }

        /// <summary>
        /// Takes every blockSize-th element starting at startIndex; start 4, count 3 and blockSize
        /// 2 read indices 4, 6 and 8.
        /// </summary>
        protected internal List<ChartValue> getValues(Sequence acquisition, int startIndex, int sampleCount, int blockSize)
        {
            List<System.Object> values = new List<System.Object>();
            for (int i = startIndex; i < startIndex + sampleCount * blockSize; i += blockSize)
            {
                values.Add(acquisition.Data.ElementAt(i));
            }

            return values.ConvertAll(this.ValueConverter);
        }

        /// <summary>
        /// Mirror of addedDataCollector; both must handle the same events so that removing a
        /// collector leaves no handler behind.
        /// </summary>
        private void removedDataCollector(RefDataCollector refDataCollector)
        {
            refDataCollector.MemberContentChanged -= this.RefDataCollector_MemberContentChanged;
            refDataCollector.RefreshData -= this.RefDataCollector_RefreshData;
            foreach (AcquisitionInterpreter acqInt in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.removedAcquisitionInterpreter(acqInt);
            }
        }

        private void addedDataCollector(RefDataCollector refDataCollector)
        {
            refDataCollector.MemberContentChanged += this.RefDataCollector_MemberContentChanged;
            refDataCollector.RefreshData += this.RefDataCollector_RefreshData;
            foreach (AcquisitionInterpreter acqInt in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.addedAcquisitionInterpreter(acqInt);
            }
        }

        private void addedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            if (acquisitionInterpreter != null)
            {
                // The acquisition is hooked, and the graph redrawn, before the interpreter's own
                // change events are subscribed.
                this.addedAcquisition(acquisitionInterpreter.Acquisition);
                acquisitionInterpreter.AcquisitionChanged += this.AcquisitionInterpreter_AcquisitionChanged;
                acquisitionInterpreter.BeforeAcquisitionChanged += this.AcquisitionInterpreter_BeforeAcquisitionChanged;
            }
        }

        private void removedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            if (acquisitionInterpreter != null)
            {
                this.removedAcquisition(acquisitionInterpreter.Acquisition);
                acquisitionInterpreter.AcquisitionChanged -= this.AcquisitionInterpreter_AcquisitionChanged;
                acquisitionInterpreter.BeforeAcquisitionChanged -= this.AcquisitionInterpreter_BeforeAcquisitionChanged;
                // After an interpreter is removed the graph is rebuilt, or left as it is when the
                // removal cleared Graph.
                this.UpdateData(true);
            }
        }

        private void addedAcquisition(Acquisition acquisition)
        {
            if (acquisition != null)
            {
                acquisition.BaseSampleTimeChanged += this.Acquisition_BaseSampleTimeChanged;
                Sequence sequence = acquisition as Sequence;
                if (sequence != null)
                {
                    sequence.DataUpdated += Sequence_DataUpdated;
                }

                #region Update the graphs
                if (UpdateGraphs != null)
                {
                    this.UpdateGraphs(this, EventArgs.Empty);
                }
                #endregion
            }
            // Runs even when the acquisition is null, so an interpreter without an acquisition
            // still triggers a full redraw attempt.
            this.UpdateData(true);
        }

        private void removedAcquisition(Acquisition acquisition)
        {
            if (acquisition != null)
            {
                acquisition.BaseSampleTimeChanged -= this.Acquisition_BaseSampleTimeChanged;
                Sequence sequence = acquisition as Sequence;
                if (sequence != null)
                {
                    sequence.DataUpdated -= Sequence_DataUpdated;
                }
                // Removing an acquisition detaches the graph, so UpdateData does nothing until a
                // Graph is assigned again.
                this.Graph = null;
            }
        }

        /// <summary>
        /// Writes both fields directly instead of going through the setters, so a combined change
        /// causes a single incremental UpdateData; the width setter would otherwise force a full
        /// rebuild.
        /// </summary>
        internal void updateTimes(long startOffset, long displayWidth)
        {
            if (this._DataOffset != startOffset || this.ShownDisplayWidth != displayWidth)
            {
                this._DataOffset = startOffset;
                this._ShownDisplayWidth = displayWidth;
                this.UpdateData();
            }
        }

        /// <summary>
        /// RescaleOnClear is on only during the clear and then set back to false. The remembered
        /// range of 0 and 0 gives an old end of −1, so the next UpdateData rebuilds fully.
        /// </summary>
        internal virtual void ClearDisplay(bool RescaleOnClear = true)
        {
            foreach (TwinCAT.Scope2.Charting.ChartingBase.IGraph graph in this.GetGraphs())
            {
                graph.RescaleOnClear = RescaleOnClear;
                graph.ClearValues();
                graph.RescaleOnClear = false;
            }

            this.yLastSampleCount = 0;
            this.yLastStartIndex = 0;
        }

        private void ChartLayer_DisplayColorChanged(object sender, System.EventArgs e)
        {
            this.UpdateColor();
        }

        private void ChartLayer_Highlight(object sender, System.EventArgs e)
        {
            if( this.Graph!=null)
            {
                this.Graph.Highlighted = true;
            }

        }

        /// <summary>
        /// Interpreters that were added are hooked before removed ones are unhooked; each removal
        /// then triggers a full UpdateData.
        /// </summary>
        private void RefDataCollector_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (AcquisitionInterpreter acqInt in e.Added.OfType<AcquisitionInterpreter>())
                {
                    this.addedAcquisitionInterpreter(acqInt);
                }
            }
            if (e.Removed != null)
            {
                foreach (AcquisitionInterpreter acqInt in e.Removed.OfType<AcquisitionInterpreter>())
                {
                    this.removedAcquisitionInterpreter(acqInt);
                }
            }

        }

        private void RefDataCollector_RefreshData(object sender, EventArgs e)
        {
            // A refresh uses the incremental path, so only the change in the sample range is
            // redrawn.
            this.UpdateData();
        }

        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (RefDataCollector refDataCollector in e.Added.OfType<RefDataCollector>())
                {
                    this.addedDataCollector(refDataCollector);
                }
            }
            if (e.Removed != null)
            {
                foreach (RefDataCollector refDataCollector in e.Removed.OfType<RefDataCollector>())
                {
                    this.removedDataCollector(refDataCollector);
                }
            }
        }

        /// <summary>
        /// Unhooks the acquisition that is about to be replaced;
        /// AcquisitionInterpreter_AcquisitionChanged then hooks the new one.
        /// </summary>
        private void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, System.EventArgs e)
        {
            AcquisitionInterpreter acqInt = sender as AcquisitionInterpreter;
            if (acqInt != null)
            {
                this.removedAcquisition(acqInt.Acquisition);
            }
        }

        private void AcquisitionInterpreter_AcquisitionChanged(object sender, System.EventArgs e)
        {
            AcquisitionInterpreter acqInt = sender as AcquisitionInterpreter;
            if (acqInt != null)
            {
                this.addedAcquisition(acqInt.Acquisition);
            }
        }

        private void Acquisition_BaseSampleTimeChanged(object sender, System.EventArgs e)
        {
            // All x values are multiples of BaseSampleTime, so a change to it makes every point
            // stale and forces a full rebuild.
            this.UpdateData(true);
        }

        private void Sequence_DataUpdated(object sender, UpdateDataSequenceEventArgs e)
        {
            // Any data update on a hooked sequence forces a full rebuild, not an incremental
            // append.
            this.UpdateData(true);
        }
        #region GraphBasePresenter members

        protected override void OnBeforeStyleChanged()
        {
            base.OnBeforeStyleChanged();
        }

        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
        }
        #endregion

        #region DisposableBase members
        protected override void Dispose(bool disposing)
        {
            if (!this.Disposed & disposing)
            {
                // Going through the property unhooks the layer, its collectors, interpreters and
                // acquisitions. This is skipped when already disposed or when disposing is false.
                this.ChartLayer = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region LayerBasePresenter Members

        protected override void UpdateStyle(IGraph graph)
        {
            // Order: base style first, then the layer's color over it, then visibility from
            // Style.Visible.
            base.UpdateStyle(graph);
            this.UpdateColor();
            this.UpdateVisibility();
        }


        protected override void UpdateColor()
        {
            // Line, fill and mark colors all take the layer's DisplayColor; without a layer the
            // graph keeps its current colors.
            if (this.ChartLayer != null)
            {
                this.SetColor(this.ChartLayer.DisplayColor);
                this.SetFillColor(this.ChartLayer.DisplayColor);
                this.SetMarkColor(this.ChartLayer.DisplayColor);
            }
        }
        #endregion LayerBasePresenter Members
    }
}
