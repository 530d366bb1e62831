/*
 * Plots one channel's XY frames as a single line, pairing each Y sample with the X sample at the
 * same index in the frame. AddData holds the graph presenter's lock for the whole update. It finds
 * the X and Y source channels through the channel's acquisition interpreters and converts both
 * value lists to chart values. It then trims existing points so the display keeps about
 * SamplesPerDisplay points, and adds the new points at the end or the start depending on
 * direction.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using TwinCAT.Scope2.Charting.ChartingBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.ScopeClient;

    class ChannelPresenter_XY : ChannelPresenter
    {
        /// <summary>
        /// Keeps no state of its own; everything needed by AddData is held by the base presenter.
        /// </summary>
        public ChannelPresenter_XY(Channel Channel, long DisplayWidth, long Resolution) :base(Channel, DisplayWidth, Resolution)
        {

        }

        protected override void AddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            // Other code taking GraphLock cannot see the graph half trimmed or half filled while
            // this update runs.
            lock (graphPresenter.GraphLock)
            {
                if (graphPresenter.GraphInitialized == true && graphPresenter.Graph != null)
                {
                    // Any other event args type is ignored, because only XY args carry
                    // SamplesPerDisplay and ClearDisplayBeforeAdd.
                    if (e is AddDataXYEventArgs args)
                    {
                        graphPresenter.Graph.RescaleOnClear = true;

                        if (e.Frame.Times.Count > 0)
                        {
                            // The first X interpreter's own client channel is preferred, falling
                            // back to its acquisition's channel; First() throws if the channel has
                            // no X interpreter, and the same holds for Y on the next line.
                            var sourceX = ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(y => y.Usage == DataUsage.X)).First().ScopeClientChannel ?? ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(y => y.Usage == DataUsage.X)).First().Acquisition.ScopeClientChannel;
                            var sourceY = ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(y => y.Usage == DataUsage.Y)).First().ScopeClientChannel ?? ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(y => y.Usage == DataUsage.Y)).First().Acquisition.ScopeClientChannel;

                            // The indexer assumes the frame contains both source channels.
                            SingleChannelFrame sourceFrameX = e.Frame.SingleFrames[sourceX];
                            SingleChannelFrame sourceFrameY = e.Frame.SingleFrames[sourceY];

                            // X and Y are paired by index later, so both frames are expected to
                            // hold the same number of values.
                            List<ChartValue> valuesY = ((List<object>)sourceFrameY.Values).ConvertAll(ValueConverter);
                            List<ChartValue> valuesX = ((List<object>)sourceFrameX.Values).ConvertAll(ValueConverter);

                            // Enable ScaleManaual if selected
                            graphPresenter.Graph.ScaleManual = sourceFrameY.ValidMinMax;

                            //Calculate Graph lines state properties
                            var linestateZip = ConverterValuesToLineStateIndexPair(e.Frame);

                            if (args.ClearDisplayBeforeAdd)
                            {
                                graphPresenter.Graph.ClearValues();
                            }
                            else
                            {
                                if (e.Direction == Direction.Reverse)
                                {
                                    // Reverse adds at the end, so space is freed at the end up to
                                    // the first new point and then at the beginning. Example:
                                    // after the first removal Count 1000, SamplesPerDisplay 1000
                                    // and 100 new times remove 1000 - 1000 + 100 = 100 points,
                                    // leaving 1000 after the add.
                                    graphPresenter.Graph.RemoveEndToPoint(valuesX[0], valuesY[0], valuesX.Count * 2);
                                    graphPresenter.Graph.RemoveBeginRange((int)(graphPresenter.Graph.Count - args.SamplesPerDisplay + e.Frame.Times.Count));
                                }
                                else if (e.Direction == Direction.Forward && (graphPresenter.Graph.Count + e.Frame.Times.Count) > args.SamplesPerDisplay)
                                {
                                    // Forward inserts at the beginning, so trimming works from the
                                    // other side and only happens when the total would pass
                                    // SamplesPerDisplay. Example: 950 + 100 > 1000, so after the
                                    // first removal Count - 1000 + 100 points are dropped from the
                                    // end.
                                    graphPresenter.Graph.RemoveBeginToPoint(valuesX[valuesX.Count - 1], valuesY[valuesY.Count - 1], 10);
                                    graphPresenter.Graph.RemoveEndRange((int)(graphPresenter.Graph.Count - args.SamplesPerDisplay + e.Frame.Times.Count));
                                }
                            }

                            //rescale x and y if enabled
                            if (graphPresenter.Graph.ScaleManual)
                            {
                                // X and Y bounds are each taken from the first entry of their own
                                // frame's MinScale and MaxScale.
                                graphPresenter.Graph.SetScaleBounds(sourceFrameX.MinScale[0], sourceFrameX.MaxScale[0], sourceFrameY.MinScale[0], sourceFrameY.MaxScale[0]);
                            }

                            // AddRange and InsertRange match the trims above, which freed space at
                            // the end for Reverse and at the start for Forward.
                            if (e.Direction == Direction.Reverse)
                            {
                                (graphPresenter.Graph as Graph<ChartValue, ChartValue>).AddRange(valuesX, valuesY, linestateZip);
                            }
                            else if (e.Direction == Direction.Forward)
                            {
                                (graphPresenter.Graph as Graph<ChartValue, ChartValue>).InsertRange(valuesX, valuesY, linestateZip);
                            }
                        }

                        // RescaleOnClear is only meant to be on while this update runs.
                        graphPresenter.Graph.RescaleOnClear = false;
                    }
                }
            }
        }
    }
}
