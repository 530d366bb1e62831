/*
 * Plots one channel's values over time and draws two flat lines at the frame's minimum and maximum
 * scale. AddData runs under the graph lock and drops existing points that overlap the new frame or
 * lie outside the display window, extended by MaxContainedSampleTime. It can set scale bounds to
 * the window, adds the samples through AddYTDataToGraph, and reapplies a partial highlight. It
 * then redraws the min and max graphs. Tooltips show time relative to a start time that an event
 * handler supplies. Each channel layer is given a time-based graph presenter.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using TwinCAT.Scope2.Charting.ChartingBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Tools;

    class ChannelPresenter_YT : ChannelPresenter
    {
        public ChannelPresenter_YT(Channel Channel, long DisplayWidth, long Resolution) :base(Channel,DisplayWidth, Resolution)
        {
            // The limit lines span the display window: two points each, set on every frame.
            Min_Index = new long[2]; Max_Index = new long[2]; Min_Value = new double[2]; Max_Value = new double[2];

        }

        /// <summary>
        /// The start time comes from handlers of the GetStartTime event through the args object.
        /// The difference is read as TimeSpan ticks of 100 ns. Example: 150_000_000 - 50_000_000 =
        /// 100_000_000 ticks, which is 10 seconds.
        /// </summary>
        protected override string GetTimeForToolTip(long absoluteTime)
        {
            
            var arg=new GetStartTimeArgs();
            raiseGetStartTime(arg);
            var DisplayTime = absoluteTime - arg.StartTime;
            return TimeNDateConversions.TimeStampToDHMS_DynMSMYSString(new TimeSpan(DisplayTime));
        }

        internal override void AddLayerPresenter(ChannelLayer channelLayer)
        {
            // Each layer gets its own presenter, registered with the base through
            // AddGraphPresenter.
            var graphpresenter = new TimeLayerGraphPresenter(channelLayer);
            AddGraphPresenter(graphpresenter);
        }

        protected override void AddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            lock (graphPresenter.GraphLock)
            {
                if (graphPresenter.GraphInitialized == true && graphPresenter.Graph != null)
                {
                    // Set before the data check and reset after it, so the flag is restored even
                    // when the frame is skipped.
                    graphPresenter.Graph.RescaleOnClear = true;

                    // The frame must have times and values. The points drawn are taken from the Y
                    // source's single frame further down.
                    if (e is AddDataYTEventArgs y && (e.Frame.Times.Count > 0) && (((List<object>)e.Frame.Values).Count > 0))
                    {

                        // Y interpreter's own client channel first, else its acquisition's;
                        // First() throws if no Y interpreter exists.
                        var source = ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(x => x.Usage == DataUsage.Y)).First().ScopeClientChannel ?? ((Channel.SubMember.OfType<AcquisitionInterpreter>()).Where(x => x.Usage == DataUsage.Y)).First().Acquisition.ScopeClientChannel;
                        var sourceFrame = e.Frame.SingleFrames[source];
                        // Enable ScaleManaual if selected
                        graphPresenter.Graph.ScaleManual = sourceFrame.ValidMinMax;
                        // The min and max limit graphs follow the same manual-scale flag as the
                        // main graph.
                        if (graphPresenter.MinGraph != null)
                        {
                            graphPresenter.MinGraph.ScaleManual = sourceFrame.ValidMinMax;
                        }
                        if (graphPresenter.MaxGraph != null)
                        {
                            graphPresenter.MaxGraph.ScaleManual = sourceFrame.ValidMinMax;
                        }


                        if (y.ClearDisplayBeforeAdd)
                        {
                            graphPresenter.Graph.ClearValues();
                        }
                        else
                        {
                            if (e.Direction == Direction.Reverse)
                            {
                                // Reverse: if the new frame starts at or before the window start,
                                // nothing old is kept. Otherwise only points older than
                                // DisplayStartTime minus MaxContainedSampleTime are dropped. In
                                // both cases points at or after the frame's first time are removed
                                // so the new samples do not overlap.
                                if (e.Frame.Times[0] <= y.DisplayStartTime)
                                    graphPresenter.Graph.ClearValues();//remove all traces
                                else
                                {
                                    //remove old traces
                                    graphPresenter.Graph.RemoveBeginSmallerX(y.DisplayStartTime - Channel.MaxContainedSampleTime);
                                }
                                //Remove newest overlapping samples
                                graphPresenter.Graph.RemoveEndGreaterOrEqualX(e.Frame.Times[0]);
                            }
                            else
                            {
                                // Forward: points up to the frame's last time are removed, as well
                                // as points beyond the window end plus MaxContainedSampleTime.
                                graphPresenter.Graph.RemoveBeginSmallerOrEqualX(e.Frame.Times[e.Frame.Times.Count - 1]);
                                graphPresenter.Graph.RemoveEndGreaterX(y.DisplayEndTime + Channel.MaxContainedSampleTime);
                            }

                        }

                        //rescale x and y if enabled
                        if (graphPresenter.Graph.ScaleManual)
                        {
                            // X bounds are the display window in time; Y bounds come from the
                            // first scale entries of the source frame.
                            graphPresenter.Graph.SetScaleBounds(y.DisplayStartTime, y.DisplayEndTime, sourceFrame.MinScale[0], sourceFrame.MaxScale[0]);
                        }

                        // Line states are computed from the whole frame, not from the single
                        // source frame.
                        AddYTDataToGraph(e.Frame.Times, (List<object>)sourceFrame.Values, e.Direction, graphPresenter.Graph, ConverterValuesToLineStateIndexPair(e.Frame));



                        // Adding points can change the trace, so a stored partial highlight is
                        // applied again.
                        if (graphPresenter.Graph != null && graphPresenter.Graph.PartHighlightMin != null && graphPresenter.Graph.PartHighlightMax != null)
                        {
                            graphPresenter.Graph.Hightlight(graphPresenter.Graph.PartHighlightMin, graphPresenter.Graph.PartHighlightMax);
                        }



                        //Draw min graph
                        Min_Index[0] = y.DisplayStartTime;
                        Min_Index[1] = y.DisplayEndTime;
                        Max_Index[0] = y.DisplayStartTime;
                        Max_Index[1] = y.DisplayEndTime;
                        // Both points of each limit line share one value, making a flat line
                        // across the window. Example: window 0 to 10000 and MinScale[0] = -5 give
                        // (0,-5) to (10000,-5). The arrays are fields reused on every frame.
                        Min_Value[0] = sourceFrame.MinScale[0];
                        Min_Value[1] = sourceFrame.MinScale[0];
                        Max_Value[0] = sourceFrame.MaxScale[0];
                        Max_Value[1] = sourceFrame.MaxScale[0];
                        // Cleared before adding so each limit graph only ever holds the current
                        // two points.
                        if (graphPresenter.MinGraphInitialized && graphPresenter.MinGraph != null)
                        {
                            graphPresenter.MinGraph?.ClearValues();
                            (graphPresenter.MinGraph as Graph<long, double>)?.AddRange(Min_Index, Min_Value);
                        }
                        //Draw max graph

                        if (graphPresenter.MaxGraphInitialized && graphPresenter.MaxGraph != null)
                        {
                            graphPresenter.MaxGraph?.ClearValues();
                            (graphPresenter.MaxGraph as Graph<long, double>)?.AddRange(Max_Index, Max_Value);
                        }
                    }

                    // Restores the flag that was set at the start of the update.
                    graphPresenter.Graph.RescaleOnClear = false;

                }
            }
        }
    }
}
