/*
 * Shows a channel's overview data as one plain line graph per acquisition interpreter. Each graph
 * is held in a connector next to its interpreter. Adding or removing an interpreter creates or
 * disposes its connector and graph and wires or unwires the connector's events. AddGraphs and
 * RemoveGraphs rebuild or release only the graphs, leaving the connectors in place. Overview
 * frames arrive through the channel's NewOverviewData event and reach AddData through
 * InvokeAddData. There each frame is routed to the graph whose interpreter uses the frame's client
 * channel, trimmed by time and filled. Line style and color come from the channel and are applied
 * again when the channel or its color changes.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using Measurement.Scope.API.Model;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Scope2.Communications;
    using SeriesTypes = TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes;
    using GraphFillMode = TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode;

    class OverviewChannelPresenter : ChannelPresenterBase
    {
        /// <summary>
        /// A connector's Graph is null when its interpreter has no acquisition, has a VOID data
        /// type, or after RemoveGraphs.
        /// </summary>
        private List<OverviewAcquisitionInterpreterPresenter> AcquisitionConnectors = new List<OverviewAcquisitionInterpreterPresenter>();
        public OverviewChannelPresenter(Channel Channel) :base(Channel)
        {
        }

        /// <summary>
        /// Frames are accepted when their SourceID is -1 or equal to this value; any other source
        /// is ignored.
        /// </summary>
        internal int SourceID { get; set; }

        /// <summary>
        /// Returns null when there is nothing to plot. Otherwise the graph is indexed by long time
        /// and typed by the Scope2 data type, handed to the host through RaiseAddGraph and then
        /// styled.
        /// </summary>
        private IGraph CreateGraph( AcquisitionInterpreter ai)
        {
            if (ai.Acquisition != null && ai.Acquisition.DataType != Scope2DataType.VOID)
            {
                TypeCode IndexType = Type.GetTypeCode(typeof(long));
                TypeCode ValueType = Type.GetTypeCode(DataTypeConverter.Scope2ToType(ai.Acquisition.DataType));
                var graph = Graph<long, ChartValue>.GetUnconnectedInstance(IndexType, ValueType);
                RaiseAddGraph(graph);
                UpdateStyle(graph);
                return graph;
            }
            return null;
        }

        private void UpdateStyle(IGraph Graph)
        {
            
            // Without a Style the graph stays hidden; the color is only set when a channel is
            // attached.
            Graph.Visible= Style?.Visible ?? false;
            Graph.Antialias = false;

            Graph.FillMode = GraphFillMode.None;
            Graph.SeriesType = SeriesTypes.Line;
            if (Channel != null)
            {
                Graph.Color = Channel.DisplayColor;
            }
            Graph.LineWidth = 1;
            Graph.Marks = false;
            Graph.EndCap = false;
            Graph.StartCap = false;
        }



        protected override void AddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            // -1 acts as a wildcard accepted by every presenter.
            if(e.SourceID==-1 || e.SourceID == SourceID)
            {
                 
                if (e is AddDataYTEventArgs y && e.Frame.Times.Count > 0)
                {

                    // Only the frame's first single frame is plotted. The target graph is the one
                    // whose interpreter uses the frame's channel. Frames with no matching graph
                    // are dropped.
                    var Sample = e.Frame.FirstFrame();
                    IGraph curEvent = AcquisitionConnectors.FirstOrDefault(x => x.Interpreter?.GetUsedClientChannel() == e.Frame.Channel)?.Graph;

                    if (Sample != null && curEvent != null)
                    {

                        // Enable ScaleManaual if selected
                        curEvent.ScaleManual = Sample.ValidMinMax;

                        if (y.ClearDisplayBeforeAdd)
                        {
                            curEvent.ClearValues();
                        }
                        else
                        {
                            // Same trimming as the YT presenter, but bounded by the display window
                            // itself with no extra sample-time margin.
                            if (e.Direction == Direction.Reverse)
                            {
                                curEvent.RemoveBeginSmallerX(y.DisplayStartTime);
                                //Remove last Meas samples
                                curEvent.RemoveEndGreaterOrEqualX(e.Frame.Times[0]);
                            }
                            else if (e.Direction == Direction.Forward)
                            {
                                curEvent.RemoveBeginSmallerOrEqualX(e.Frame.Times[e.Frame.Times.Count - 1]);
                                curEvent.RemoveEndGreaterX(y.DisplayEndTime);
                            }
                        }

                        // Overview lines are drawn without line-state information.
                        AddYTDataToGraph(e.Frame.Times, (List<object>)Sample.Values, e.Direction, curEvent, null);

                        //rescale x and y if enabled
                        curEvent.SetScaleBounds(y.DisplayStartTime, y.DisplayEndTime, Sample.MinScale[0], Sample.MaxScale[0]);
                    }
                        
                }
            }
        }

        /// <summary>
        /// Only sets Highlighted to true on graphs whose interpreter is listed in the event; no
        /// graph is un-highlighted here.
        /// </summary>
        protected override void Channel_Highlight(object sender, HighlightEventArgs e)
        {
            foreach(var g in AcquisitionConnectors.Where(x=>x.Graph!=null && e.Interpreter.Contains(x.Interpreter)))
            {
                g.Graph.Highlighted = true;
            }
        }

        /// <summary>
        /// Connectors and their event wiring stay in place; graphs are released and nulled so that
        /// AddGraphs can recreate them.
        /// </summary>
        internal override void RemoveGraphs()
        {
            foreach(var connector in AcquisitionConnectors)
            {
                if (connector.Graph!=null)
                {
                    RaiseRemoveGraph(connector.Graph);
                    connector.Graph.Dispose();
                    connector.Graph = null;
                }
            }
        }
        /// <summary>
        /// Only missing graphs are created, and one can stay null for a VOID or missing
        /// acquisition.
        /// </summary>
        internal override void AddGraphs()
        {
            foreach( var connector in AcquisitionConnectors)
            {
                if (connector.Graph==null)
                {
                    connector.Graph = CreateGraph(connector.Interpreter);
                }
            }
        }

        internal override IEnumerable<IGraph> GetGraphs()
        {
            // Lazily evaluated, so each enumeration reflects the connectors and graphs current at
            // that moment.
            return AcquisitionConnectors.Select(x => x.Graph).Where(x => x != null);
        }


        /// <summary>
        /// Handlers are unhooked from the outgoing channel before it changes, and OnChannelChanged
        /// hooks the new one.
        /// </summary>
        protected override void OnBeforeChannelChanged()
        {
            base.OnBeforeChannelChanged();
            Channel.NewOverviewData-=Channel_NewOverviewData;
            Channel.DisplayColorChanged -= ChannelColorChanged;
        }

        protected override void OnChannelChanged()
        {
            base.OnChannelChanged();
            if (Channel!=null)
            {
                Channel.NewOverviewData +=Channel_NewOverviewData;
                Channel.DisplayColorChanged += ChannelColorChanged;
            }
            // Visibility and color depend on the channel, so every existing graph is styled again.
            foreach (var Graph in GetGraphs())
            {
                UpdateStyle(Graph);
            }
        }

        /// <summary>
        /// The graph is created at once and the connector's events are wired before it is stored;
        /// ResetGraphs runs after each addition.
        /// </summary>
        protected override void AcquisitionInterpreterAdded(AcquisitionInterpreter Interpreter)
        {
            var connector = new OverviewAcquisitionInterpreterPresenter( Interpreter);
            connector.Graph =CreateGraph(Interpreter);
            connector.InvokeEvent += SubConnector_InvokeEvent;
            connector.ResetGraphsEvent += ResetGraphs;
            connector.RefreshGraphData += RefreshGraphData;
            AcquisitionConnectors.Add(connector);
            ResetGraphs();
        }

        protected override void AcquisitionInterpreterRemoved(AcquisitionInterpreter Interpreter)
        {
            // Interpreters are matched by reference, and an unknown interpreter is ignored. The
            // graph is removed from the host and disposed before the connector is unwired and
            // disposed.
            var connector = AcquisitionConnectors.FirstOrDefault(x => x.Interpreter == Interpreter);
            if (connector!=null)
            {
                if (connector.Graph!=null)
                {
                    RaiseRemoveGraph(connector.Graph);
                    connector.Graph.Dispose();
                    connector.Graph = null;
                }
                connector.InvokeEvent -= SubConnector_InvokeEvent;
                connector.ResetGraphsEvent -= ResetGraphs;
                connector.RefreshGraphData -= RefreshGraphData;
                connector.Dispose();
                AcquisitionConnectors.Remove(connector);
            }
        }

        private void Channel_NewOverviewData(object sender, AddDataYTEventArgs e)
        {
            // No graph presenter is passed, because this presenter's AddData finds its graph
            // through the connectors instead.
            InvokeAddData(null, e);
        }

        protected void ChannelColorChanged(object sender, EventArgs e)
        {
            // The color is read from the sender rather than from Channel, and it is applied to
            // every current graph.
            if (sender is TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mmb)
            {
                var color = mmb.DisplayColor;
                foreach(var Graph in GetGraphs())
                {
                    Graph.Color = color;
                }
            }
        }
    }
}
