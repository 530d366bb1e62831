/*
 * Draws a channel whose samples are whole arrays as a bar or line series over the array index.
 * Each AddData clears the graphs and redraws only the newest frame, with optional min and max
 * arrays in separate MinGraph and MaxGraph series. The channel's first AcquisitionInterpreter
 * decides the orientation: Usage Y puts the index on the Y axis and the values on X, while X, the
 * default, does the reverse. Series types are derived from each GraphPresenter's SeriesStyle. When
 * that style object is swapped, the PropertyChanged subscription moves from the old object to the
 * new one, so a change of SeriesType re-applies the chart types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Utils;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.TypeSystem;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class ChannelPresenter_ArrayBar : ChannelPresenter
    {
        public ChannelPresenter_ArrayBar(Channel Channel, long DisplayWidth, long Resolution) : base(Channel, DisplayWidth, Resolution)
        {
        }

        /// <summary>
        /// Same clear as the base, but afterwards the index axis is pinned to the IndexScaling
        /// range of the first interpreter. With Usage Y this is the Y extreme; otherwise it is the
        /// X extreme.
        /// </summary>
        internal override void ClearDisplay(bool RescaleOnClear = true)
        {
            foreach (IGraph graph in GetGraphs())
            {
                graph.RescaleOnClear = RescaleOnClear;
                graph.ClearValues();

                graph.RescaleOnClear = false;
                AcquisitionInterpreter intp = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                if (intp != null)
                {
                    IndexScaling si = intp.SubMember.OfType<IndexScaling>().FirstOrDefault();
                    if (si != null)
                    {
                        if (intp.Usage == DataUsage.Y)
                            graph.YExtreme = new ValueRange(si.MinIndex, si.MaxIndex);
                        else
                            graph.XExtreme = new ValueRange(si.MinIndex, si.MaxIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Every frame replaces the graph contents instead of appending to them. This runs under
        /// GraphLock, so clearing and refilling cannot interleave with other users of that lock.
        /// </summary>
        protected override void AddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            lock (graphPresenter.GraphLock)
            {
                if (graphPresenter.GraphInitialized && graphPresenter.Graph != null)
                {
                    {
                        // Automatic scaling is switched on for this redraw, so clearing and
                        // refilling rescales to the new array. RescaleOnClear is turned off again
                        // after the values are added.
                        graphPresenter.Graph.RescaleOnClear = true;
                        graphPresenter.Graph.ScaleManual = false;
                        graphPresenter.Graph.ClearValues();
                        if (graphPresenter.MinGraph != null)
                            graphPresenter.MinGraph.ClearValues();
                        if (graphPresenter.MaxGraph != null)
                            graphPresenter.MaxGraph.ClearValues();

                        if (e.Frame.Times.Count > 0)
                        {
                            // Only the first channel frame of the update is drawn.
                            SingleChannelFrame Frame = e.Frame.FirstFrame();
                            if (Frame.ValidMinMax)
                                AddValuesMinMax(graphPresenter, Frame.MinScale, Frame.MaxScale);

                            if (Frame.Values[0] == null)
                                return;

                            // The first value of the frame is itself an array. Each element is
                            // boxed and converted, so an array of length n yields n ChartValues
                            // that are paired with the acquisition's array indices.
                            List<ChartValue> Values = ((Array)Frame.Values[0]).Cast<object>().ToList().ConvertAll(ValueConverter);

                            AcquisitionInterpreter intp = Channel.FirstOrDefault<AcquisitionInterpreter>();

                            if (intp != null)
                            {
                                // With Usage Y the values are the X coordinates and the indices
                                // the Y coordinates, which gives horizontal bars. Otherwise the
                                // indices run along X.
                                if (intp.Usage == DataUsage.Y)
                                {
                                    graphPresenter.Graph.AddRange(Values, AcquisitionPresenter.First().GetArrayIndicees());
                                }
                                else{
                                    graphPresenter.Graph.AddRange(AcquisitionPresenter.First().GetArrayIndicees(), Values);
                                }
                            }
                        }

                        graphPresenter.Graph.RescaleOnClear = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the index array for the min/max series and caches it on the Channel, so frames of
        /// the same length reuse it. A null cache gets indices 0..n-1. For Stair series the cache
        /// is rebuilt to 0..n, one point longer, when its length is not n+1. For other series types
        /// it is rebuilt to 0..n-1 when its length is not n.
        /// </summary>
        private void AddValuesMinMax(GraphPresenter graphPresenter, double[] valuesMin, double[] valuesMax)
        {
            if (Channel.arrayIndicesMinMax == null || (graphPresenter.SStyle.SeriesType != TwinCAT.Scope2.Communications.SeriesTypes.Stair && Channel.arrayIndicesMinMax.Length != valuesMin.Length))
            {
                Channel.arrayIndicesMinMax = new long[valuesMin.Length];
                for (int arrayInd = 0; arrayInd < Channel.arrayIndicesMinMax.Length; arrayInd++)
                {
                    Channel.arrayIndicesMinMax[arrayInd] = arrayInd;
                }
            }

            else if (Channel.arrayIndicesMinMax == null || (graphPresenter.SStyle.SeriesType == TwinCAT.Scope2.Communications.SeriesTypes.Stair && Channel.arrayIndicesMinMax.Length != valuesMin.Length+1))
            {
                Channel.arrayIndicesMinMax = new long[valuesMin.Length+1];
                for (int arrayInd = 0; arrayInd < Channel.arrayIndicesMinMax.Length; arrayInd++)
                {
                    Channel.arrayIndicesMinMax[arrayInd] = arrayInd;
                }
            }

            // The value arrays are sized to the index array, and the final slot repeats the last
            // sample. With Stair and n=3, for example, min [a,b,c] becomes [a,b,c,c] over indices
            // 0..3, so the last step gets a width. When the lengths match, that step just rewrites
            // the same value.
            double[] maxVals = new double[Channel.arrayIndicesMinMax.Length];
            double[] minVals = new double[Channel.arrayIndicesMinMax.Length];

            valuesMax.CopyTo(maxVals, 0);
            maxVals[maxVals.Length - 1] = valuesMax[valuesMax.Length - 1];
            valuesMin.CopyTo(minVals, 0);
            minVals[minVals.Length - 1] = valuesMin[valuesMin.Length - 1];

            // Stores the arrays in the inherited Min_Value, Max_Value, Min_Index and Max_Index
            // members, with both index members sharing the one cached array.
            Min_Value = minVals;
            Max_Value = maxVals;

            Min_Index = Channel.arrayIndicesMinMax;
            Max_Index = Channel.arrayIndicesMinMax;

            TwinCAT.Measurement.Scope.API.Model.Channel channel =
                (TwinCAT.Measurement.Scope.API.Model.Channel)base.Model;
            // Min and max graphs are filled only when the channel has exactly one acquisition, the
            // channel is enabled, and the min/max style asks for each series.
            if (channel.ContainedAcquisitions.Count() == 1)
            {
                if (graphPresenter.MinGraphInitialized && graphPresenter.MinGraph != null && graphPresenter.MMStyle != null && graphPresenter.MMStyle.ShowMin)
                    if (channel.Enabled)
                    {
                        AcquisitionInterpreter intp = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                        // The graph's generic shape must match the orientation: Graph<double,
                        // long> for Usage Y and Graph<long, double> for X. If the cast fails,
                        // nothing is added.
                        if (intp.Usage == DataUsage.Y) 
                            (graphPresenter.MinGraph as Graph<double, long>)?.AddRange(Min_Value, Channel.arrayIndicesMinMax);
                        else if (intp.Usage == DataUsage.X)
                            (graphPresenter.MinGraph as Graph<long, double>)?.AddRange(Channel.arrayIndicesMinMax, Min_Value);
                    }
                if (graphPresenter.MaxGraphInitialized && graphPresenter.MaxGraph != null && graphPresenter.MMStyle != null && graphPresenter.MMStyle.ShowMax)
                    if (channel.Enabled)
                    {
                        AcquisitionInterpreter intp = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                        if (intp.Usage == DataUsage.Y)
                            (graphPresenter.MaxGraph as Graph<double, long>)?.AddRange(Max_Value, Channel.arrayIndicesMinMax);
                        else if (intp.Usage == DataUsage.X)
                            (graphPresenter.MaxGraph as Graph<long, double>)?.AddRange(Channel.arrayIndicesMinMax, Max_Value);
                    }
            }
        }

        /// <summary>
        /// Once the base has attached the new graph, the series types are set on it, because the
        /// graph may not have existed when the style was last applied.
        /// </summary>
        protected override void GraphPresenter_AddGraph(object sender, IGraph e)
        {
            base.GraphPresenter_AddGraph(sender, e);
            GraphPresenter graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                _RefreshSeriesStyle(graphPresenter);
            }
        }

        /// <summary>
        /// The X tooltip shows the position index mapped through the interpreter's IndexScaling.
        /// For example, PosIdx 10, ScaleFactor 0.5 and Offset 2 give "7". Without scaling, the raw
        /// index is shown.
        /// </summary>
        protected override void SetXYValue(GetAdditionalInformationArgs e)
        {
            base.SetXYValue(e);
            e.XInfo.Allow = true;
            IndexScaling indexScaling = Channel.GetSubMember<AcquisitionInterpreter, IndexScaling>().FirstOrDefault();
            if (indexScaling != null)
                e.XInfo.Value = (e.PosIdx * indexScaling.ScaleFactor + indexScaling.Offset).ToString();
            else
                e.XInfo.Value = e.PosIdx.ToString();
        }

        /// <summary>
        /// Subscribes to style swaps before and after the change so that PropertyChanged always
        /// follows the presenter's current SeriesStyle. The chart types are then applied straight
        /// away.
        /// </summary>
        internal override void AddGraphPresenter(GraphPresenter graphPresenter)
        {
            base.AddGraphPresenter(graphPresenter);
            graphPresenter.BeforeSStyleChanged += GraphPresenter_BeforeSStyleChanged;
            graphPresenter.SStyleChanged += GraphPresenter_SStyleChanged;
            if (graphPresenter != null && graphPresenter.SStyle != null)
            {
                graphPresenter.SStyle.PropertyChanged += SStyle_PropertyChanged;
            }
            _RefreshSeriesStyle(graphPresenter);
        }

        internal override void RemoveGraphPresenter(GraphPresenter graphPresenter)
        {
            base.RemoveGraphPresenter(graphPresenter);
            if (graphPresenter != null)
            {
                graphPresenter.BeforeSStyleChanged -= GraphPresenter_BeforeSStyleChanged;
                graphPresenter.SStyleChanged -= GraphPresenter_SStyleChanged;
                if (graphPresenter.SStyle != null)
                {
                    graphPresenter.SStyle.PropertyChanged -= SStyle_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Detaches from the style that is about to be replaced, so it no longer triggers refreshes
        /// for this presenter.
        /// </summary>
        private void GraphPresenter_BeforeSStyleChanged(object sender, EventArgs e)
        {
            GraphPresenter graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                graphPresenter.SStyle.PropertyChanged -= SStyle_PropertyChanged;
            }
        }

        /// <summary>
        /// Applies the types of the new style and then listens to it for later SeriesType edits.
        /// </summary>
        private void GraphPresenter_SStyleChanged(object sender, EventArgs e)
        {
            GraphPresenter graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null && graphPresenter.SStyle != null)
            {
                _RefreshSeriesStyle(graphPresenter);

                graphPresenter.SStyle.PropertyChanged += SStyle_PropertyChanged;
            }
        }

        private void SStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SeriesStyle sseriesStyle = sender as SeriesStyle;
            if (sseriesStyle != null)
            {
                // The sending style is mapped back to its presenter by reference. Only a change to
                // SeriesType causes a refresh.
                GraphPresenter graphPresenter = _GraphPresenter.FirstOrDefault(x => x.SStyle == sseriesStyle);

                if (graphPresenter != null && e.PropertyName == "SeriesType")
                {
                    _RefreshSeriesStyle(graphPresenter);
                }
            }
        }

        protected override void GraphPresenter_RefreshStyle(object sender, EventArgs e)
        {
            GraphPresenter graphPresenter = sender as GraphPresenter;
            if (graphPresenter != null)
            {
                _RefreshSeriesStyle(graphPresenter);
            }
        }

        /// <summary>
        /// Gives horizontal bars when the first interpreter uses Y, and vertical bars otherwise,
        /// including when there is no interpreter.
        /// </summary>
        private TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes getBarMinMaxSeriesType()
        {
            AcquisitionInterpreter intp = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
            if (intp != null && intp.Usage == DataUsage.Y)
            {
                return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Bar_Horizontal;
            }
            return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Bar;
        }

        /// <summary>
        /// Stair is mapped by orientation: Stair_YBased for X usage and Line for Y. Every other
        /// value is converted by its numeric value from the Communications enum to the charting
        /// enum.
        /// </summary>
        private TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes GetMainSeriesType(TwinCAT.Scope2.Communications.SeriesTypes seriesType, DataUsage direction)
        {
            if (seriesType == TwinCAT.Scope2.Communications.SeriesTypes.Stair)
            {
                if (direction == DataUsage.X)
                {
                    return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Stair_YBased;
                }
                return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Line;
            }
            return (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)seriesType;
        }

        /// <summary>
        /// With Stair, the min/max series become bars, vertical for X usage and horizontal for Y.
        /// Other types pass through by numeric value.
        /// </summary>
        private TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes GetMinMaxSeriesType(TwinCAT.Scope2.Communications.SeriesTypes seriesTypes, DataUsage direction)
        {
            if (seriesTypes == TwinCAT.Scope2.Communications.SeriesTypes.Stair)
            {
                if (direction == DataUsage.X)
                {
                    return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Bar;
                }
                return TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Bar_Horizontal;
            }
            return (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)seriesTypes;
        }

        /// <summary>
        /// Falls back to X when the channel has no AcquisitionInterpreter.
        /// </summary>
        private DataUsage GetDirection()
        {
            AcquisitionInterpreter intp = Channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
            if (intp != null)
            {
                return intp.Usage;
            }
            return DataUsage.X;
        }

        /// <summary>
        /// Applies the main type to Graph and the min/max type to MinGraph and MaxGraph, skipping
        /// graphs that are absent. A data refresh is requested even when SStyle is null.
        /// </summary>
        private void _RefreshSeriesStyle(GraphPresenter graphPresenter)
        {
            if (graphPresenter.SStyle != null)
            {
                DataUsage direction = GetDirection();
                if (graphPresenter.Graph != null)
                {
                    graphPresenter.Graph.SeriesType = GetMainSeriesType(graphPresenter.SStyle.SeriesType, direction);
                }
                if (graphPresenter.MinGraph != null)
                {
                    graphPresenter.MinGraph.SeriesType = GetMinMaxSeriesType(graphPresenter.SStyle.SeriesType, direction); ;
                }
                if (graphPresenter.MaxGraph != null)
                {
                    graphPresenter.MaxGraph.SeriesType = GetMinMaxSeriesType(graphPresenter.SStyle.SeriesType, direction);
                }
            }
            RefreshGraphData(this, EventArgs.Empty);
        }
    }
}
