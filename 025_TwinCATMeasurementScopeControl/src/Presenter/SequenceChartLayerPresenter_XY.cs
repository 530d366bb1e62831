/*
 * Draws one acquisition against another as an XY graph and updates it step by step. UpdateData and
 * CollectData pick the X and Y sequences from RefDataCollector by usage. CalcXYIndices then turns
 * them into a start index, a sample count and a step multiple per axis. CalcMissingDataInformation
 * narrows that window to the part not yet plotted. The last start indices and running sample
 * counts are shared state: CollectData advances them after each fetch, and UpdateData compares
 * against them to decide whether to skip, append, or clear and refetch.
 */
using System;
using System.Linq;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class SequenceChartLayerPresenter_XY : SequenceChartLayerPresenter
    {
        /// <summary>
        /// Start index of the window last plotted. xLastSampleCount holds the number of samples
        /// appended from that window so far. Both start at -1, so the first UpdateData sees a moved
        /// start and clears; the y fields play the same role for the other axis.
        /// </summary>
        protected int xLastStartIndex = -1;
        protected int xLastSampleCount = -1;

        /// <summary>
        /// Calc XY-Index
        /// </summary>
        private void CalcXYIndices(API.Model.Sequence xSequence, API.Model.Sequence ySequence, out int xMultiple, out int xStartIndex, out int xSampleCount, out int yMultiple, out int yStartIndex, out int ySampleCount)
        {
            // Equal, nonzero sample times mean the samples line up one to one. Both axes then
            // share one window, taken from the shorter sequence (ySequence on a tie), with step 1.
            if (xSequence.SampleTime != 0 && ySequence.SampleTime == xSequence.SampleTime)
            {
                int startIndex, sampleCount;

                // calculate new indices !ONLY! to fit shorter acquisition, if acquisitions have same sample-time
                CalcIndices(xSequence.SampleCount < ySequence.SampleCount ? xSequence : ySequence, out startIndex, out sampleCount, 1);

                xMultiple = 1;
                yMultiple = 1;

                xStartIndex = startIndex;
                yStartIndex = startIndex;

                xSampleCount = sampleCount;
                ySampleCount = sampleCount;
            }
            else
            {
                // ReCalculate Factors
                CalculateFactors(xSequence, ySequence, out xMultiple, out yMultiple);

                // With different sample times, each axis gets its own window stepped by its
                // factor, so that paired samples fall on the same time. The counts are then cut to
                // the smaller one, so every X value has a Y partner.
                CalcIndices(xSequence, out xStartIndex, out xSampleCount, xMultiple);
                CalcIndices(ySequence, out yStartIndex, out ySampleCount, yMultiple);

                // get ony common values
                if (ySampleCount < xSampleCount)
                {
                    xSampleCount = ySampleCount;
                }
                else if (xSampleCount < ySampleCount)
                {
                    ySampleCount = xSampleCount;
                }
            }
        }

        /// <summary>
        /// Calc missing Data in Graph ( after graph was moved to the right)
        /// </summary>
        private void CalcMissingDataInformation(int xStartIndex, int yStartIndex, int xSampleCount, int ySampleCount, int xAcquisitionSampleCount, int yAcquisitionSampleCount, int xMultiple, int yMultiple, out int usedXStartIndex, out int usedYStartIndex, out int usedXSampleCount, out int usedYSampleCount)
        {
            // The start point is worked out first, because the length clamp depends on where the
            // missing range begins.
            CalcMissingDataStartPoint(xStartIndex, yStartIndex, xMultiple, yMultiple, out usedXStartIndex, out usedYStartIndex);
            CalcMissingDataLength(xAcquisitionSampleCount, yAcquisitionSampleCount, xSampleCount, ySampleCount, xMultiple, yMultiple, usedXStartIndex, usedYStartIndex, out usedXSampleCount, out usedYSampleCount);
        }

        /// <summary>
        /// Calc missing Data in Graph ( after graph was moved to the right) => Start_Point
        /// </summary>
        private void CalcMissingDataStartPoint(int xStartIndex, int yStartIndex, int xMultiple, int yMultiple, out int usedXStartIndex, out int usedYStartIndex)
        {
            // If the window still starts where it did last time, the samples already plotted from
            // it are skipped. For example, start 100 with 50 samples plotted and multiple 2 gives
            // 100 + 50 * 2 = 200. If the start moved, the full window is fetched from its start.
            usedXStartIndex = xStartIndex;
            usedYStartIndex = yStartIndex;

            if (xLastStartIndex == usedXStartIndex)
                usedXStartIndex = xStartIndex + (xLastSampleCount * xMultiple);
            if (yLastStartIndex == usedYStartIndex)
                usedYStartIndex = yStartIndex + (yLastSampleCount * yMultiple);
        }

        /// <summary>
        /// Calc missing Data in Graph ( after graph was moved to the right) => Length
        /// </summary>
        private void CalcMissingDataLength(int xAcquisitionSampleCount, int yAcquisitionSampleCount, int xSampleCount, int ySampleCount, int xMultiple, int yMultiple, int usedXStartIndex, int usedYStartIndex, out int usedXSampleCount, out int usedYSampleCount)
        {
            // The missing count is the gap between the current window count and what has been
            // plotted so far. For example, a window of 120 with 100 plotted leaves 20.
            usedXSampleCount = Math.Abs(xSampleCount - xLastSampleCount);
            usedYSampleCount = Math.Abs(ySampleCount - yLastSampleCount);

            // Counts are scaled to raw sample positions so they can be tested against the
            // acquisition length. If the range reaches the end, the count is cut to the whole
            // steps that remain. For example, length 1000, start 900, multiple 3 and 50 samples
            // gives 900 + 150 >= 1000, so the count becomes floor(100 / 3) = 33.
            int usedXCount = usedXSampleCount * xMultiple;
            int usedYCount = usedYSampleCount * yMultiple;

            // if overflow is possible ver X-Axis -> set maximum !ONLY! for X-Axis 
            if (xAcquisitionSampleCount <= (usedXStartIndex + usedXCount))
                usedXSampleCount = (int)Math.Floor((decimal)(xAcquisitionSampleCount - usedXStartIndex) / xMultiple);

            // if overflow is possible ver Y-Axis -> set maximum !ONLY! for Y-Axis 
            if (yAcquisitionSampleCount <= (usedYStartIndex + usedYCount))
                usedYSampleCount = (int)Math.Floor((decimal)(yAcquisitionSampleCount - usedYStartIndex) / yMultiple);

            // get ony common values 
            if (usedYSampleCount < usedXSampleCount)
            {
                usedXSampleCount = usedYSampleCount;
            }
            else if (usedXSampleCount < usedYSampleCount)
            {
                usedYSampleCount = usedXSampleCount;
            }
        }

        /// <summary>
        /// Calc Factors
        /// </summary>
        private void CalculateFactors(API.Model.Sequence xAcquisition, API.Model.Sequence yAcquisition, out int xFactor, out int yFactor)
        {
            // Passes the sequence with the smaller sample time first, as the fast one. On equal
            // times Y is treated as fast, and for equal nonzero times the search then gives 1 and
            // 1 at i = 1.
            if (xAcquisition.SampleTime < yAcquisition.SampleTime)
                _CalculateFactors(xAcquisition, yAcquisition, out xFactor, out yFactor);
            else
                _CalculateFactors(yAcquisition, xAcquisition, out yFactor, out xFactor);
        }

        /// <summary>
        /// Calc Factors
        /// </summary>
        private void _CalculateFactors(API.Model.Sequence fastAcquisition, API.Model.Sequence slowAcquisition, out int fastFactor, out int slowFactor)
        {
            // Searches for the smallest step counts at which both sequences reach the same time,
            // which is the least common multiple of the two sample times. The bound is fast
            // SampleCount times slow SampleTime. For example, with fast time 2 and slow time 3, i
            // = 1 gives 3, which 2 does not divide; i = 2 gives 6, so slowFactor is 2 and
            // fastFactor is 3. If no i qualifies, both stay 1.
            long sampleCountTime = (fastAcquisition.SampleCount) * slowAcquisition.SampleTime;
            fastFactor = 1;
            slowFactor = 1;

            for (int i = 1; i < sampleCountTime; i++)
            {
                long tmp = slowAcquisition.SampleTime * i;
                if ((tmp % fastAcquisition.SampleTime) == 0)
                {
                    slowFactor = i;
                    fastFactor = (int)(tmp / fastAcquisition.SampleTime);
                    break;
                }
            }
        }

        private API.Model.Sequence _GetAcquisition(API.DataUsage dataUsage)
        {
            // Returns null when no collector is set, when no interpreter has this usage, or when
            // its acquisition is not a Sequence. Callers treat null as no data.
            return RefDataCollector?.FirstOrDefault<API.Model.AcquisitionInterpreter>((x) => x.Usage == dataUsage)?.Acquisition as API.Model.Sequence;
        }


        #region SequenceChartLayerPresenter Members

        /// <summary>
        /// Resolves both sequences by usage and delegates. Null out values mean there is nothing to
        /// draw.
        /// </summary>
        protected override void CollectData(out object xValues, out object yValues)
        {
            var xAcquisition = _GetAcquisition(API.DataUsage.X);
            var yAcquisition = _GetAcquisition(API.DataUsage.Y);

            CollectData(xAcquisition, yAcquisition, out xValues, out yValues);
        }

        protected virtual void CollectData(API.Model.Sequence xAcquisition, API.Model.Sequence yAcquisition, out object xValues, out object yValues)
        {
            if (xAcquisition != null && yAcquisition != null)
            {
                int xStartIndex, xMultiple, xSampleCount;
                int yStartIndex, yMultiple, ySampleCount;

                CalcXYIndices(xAcquisition, yAcquisition, out xMultiple, out xStartIndex, out xSampleCount, out yMultiple, out yStartIndex, out ySampleCount);

                CollectData(xAcquisition, yAcquisition, xMultiple, xStartIndex, xSampleCount, yMultiple, yStartIndex, ySampleCount, out xValues, out yValues);
            }
            else
            {
                xValues = null;
                yValues = null;
            }
        }

        /// <summary>
        /// Fetches only the part not yet plotted, through getValues. It then records the window
        /// start, not the used start, and adds the fetched counts to the running totals, so the
        /// next call carries on after them. An empty window on either axis leaves the state
        /// unchanged and returns nulls.
        /// </summary>
        protected virtual void CollectData(API.Model.Sequence xSequence, API.Model.Sequence ySequence, int xMultiple, int xStartIndex, int xSampleCount, int yMultiple, int yStartIndex, int ySampleCount, out object xValues, out object yValues)
        {
            if ( xSequence != null && ySequence != null && xSampleCount > 0 && ySampleCount > 0)
            {
                int usedXStartIndex, usedYStartIndex, usedXSampleCount, usedYSampleCount;

                CalcMissingDataInformation(xStartIndex, yStartIndex, xSampleCount, ySampleCount, xSequence.SampleCount, ySequence.SampleCount, xMultiple, yMultiple, out usedXStartIndex, out usedYStartIndex, out usedXSampleCount, out usedYSampleCount);

                xValues = getValues(xSequence, usedXStartIndex, usedXSampleCount, xMultiple);
                yValues = getValues(ySequence, usedYStartIndex, usedYSampleCount, yMultiple);

                xLastStartIndex = xStartIndex;
                yLastStartIndex = yStartIndex;

                xLastSampleCount += usedXSampleCount;
                yLastSampleCount += usedYSampleCount;
            }
            else
            {
                xValues = null;
                yValues = null;
            }
        }

        internal override void UpdateData(bool clearGraph = false)
        {
            if (Graph != null)
            {
                var xAcquisition = _GetAcquisition(API.DataUsage.X);
                var yAcquisition = _GetAcquisition(API.DataUsage.Y);

                bool isNewData = true;

                if (xAcquisition != null && yAcquisition != null)
                {
                    int xStartIndex, xMultiple, xSampleCount;
                    int yStartIndex, yMultiple, ySampleCount;

                    CalcXYIndices(xAcquisition, yAcquisition, out xMultiple, out xStartIndex, out xSampleCount, out yMultiple, out yStartIndex, out ySampleCount);

                    // Compares the new window with the last state. An identical start and count
                    // means nothing is new. A moved start, or a window that now ends before what
                    // was plotted, forces a clear. For example, last start 0 with 100 plotted and
                    // a new start 0 with count 120 gives no clear, and 20 samples are appended.
                    if (clearGraph == false)
                    {
                        int xMaxSample = (xStartIndex + xSampleCount);
                        int yMaxSample = (yStartIndex + ySampleCount);
                        int xPlotedSamples = (xLastStartIndex + xLastSampleCount);
                        int yPlotedSamples = (yLastStartIndex + yLastSampleCount);

                        // test, if new value is completety equals last one -> otherwise last value gets updated twice !
                        if (yStartIndex == yLastStartIndex && ySampleCount == yLastSampleCount && xStartIndex == xLastStartIndex && xSampleCount == xLastSampleCount)
                        {
                            isNewData = false;
                        }

                        clearGraph = (xStartIndex != xLastStartIndex || yStartIndex != yLastStartIndex || xPlotedSamples > xMaxSample || yPlotedSamples > yMaxSample);
                    }

                    if (isNewData)
                    {
                        if (clearGraph)
                        {
                            Graph.ClearValues();

                            // With the counts at zero, CollectData's missing length equals the
                            // full window count, so the whole window is redrawn.
                            xLastStartIndex = 0;
                            yLastStartIndex = 0;

                            xLastSampleCount = 0;
                            yLastSampleCount = 0;
                        }

                        // No values are fetched without a chart layer, a data collector and a
                        // positive display width. After a clear, the state then stays at zero
                        // until a later update succeeds.
                        if (ChartLayer != null && RefDataCollector != null && ShownDisplayWidth > 0)
                        {
                            object xValues, yValues;
                            CollectData(xAcquisition, yAcquisition, xMultiple, xStartIndex, xSampleCount, yMultiple, yStartIndex, ySampleCount, out xValues, out yValues);

                            if (xValues != null && yValues != null)
                                Graph.AddRange(xValues, yValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state to 0 rather than the starting -1. The next UpdateData clears again only
        /// if the window starts somewhere other than 0. Otherwise it appends the whole window from
        /// 0.
        /// </summary>
        internal override void ClearDisplay(bool RescaleOnClear = true)
        {
            base.ClearDisplay(RescaleOnClear);

            // Both the X and the Y state are reset here, so the next update fetches the full window
            // for both axes.
            xLastSampleCount = 0;
            xLastStartIndex = 0;
            yLastSampleCount = 0;
            yLastStartIndex = 0;
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        protected override void OnGraphChanged()
        {
            base.OnGraphChanged();
        }

        #endregion

    }
}
