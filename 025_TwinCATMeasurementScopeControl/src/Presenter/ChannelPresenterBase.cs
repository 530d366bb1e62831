/*
 * Keeps one measurement Channel tied to its chart graphs and leaves graph creation and data
 * drawing to subclasses. Assigning Channel unhooks the old channel, subscribes to the new one's
 * enable, content and highlight events, takes its first ChannelStyle as Style, and reports each
 * AcquisitionInterpreter through the abstract added/removed hooks. ResetGraphs runs in the
 * constructor and on every EnabledChanged: it removes graphs, rebuilds them and raises
 * RefreshChannelData. Subclasses use ValueConverter and AddYTDataToGraph to turn boxed samples
 * into ChartValue points. Dispose sets Channel to null, which runs the same unhook path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using LinestateIndexPair = TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal abstract class ChannelPresenterBase : BasePresenter
    {
        private Converter<object, ChartValue> _ValueConverter;
        private Channel _Channel;
        private ChannelStyle _Style;

        internal abstract void RemoveGraphs();
        internal abstract void AddGraphs();
        internal abstract IEnumerable<IGraph> GetGraphs();
        protected abstract void Channel_Highlight(object sender, HighlightEventArgs e);
        protected abstract void AcquisitionInterpreterAdded(AcquisitionInterpreter Interpreter);
        protected abstract void AcquisitionInterpreterRemoved(AcquisitionInterpreter Interpreter);
        protected abstract void AddData(GraphPresenter graphPresenter, AddDataEventArgs e);

        /// <summary>
        /// Channel goes through its setter, so subscriptions and interpreter callbacks run before
        /// ResetGraphs. The abstract overrides called here run before any derived constructor body,
        /// so they cannot rely on fields that constructor sets.
        /// </summary>
        internal ChannelPresenterBase(Channel Channel)
        {
            this.Channel = Channel;

            ResetGraphs();
        }

        /// <summary>
        /// The converter is built once, on first use. It unboxes each sample to ValueType and
        /// records its TypeCode; a boxed int 5, for example, becomes a ChartValue tagged
        /// TypeCode.Int32.
        /// </summary>
        protected Converter<object, ChartValue> ValueConverter
        {
            get
            {
                if (_ValueConverter == null)
                {
                    _ValueConverter = (v) =>
                    {
                        return new ChartValue((ValueType)v, Type.GetTypeCode(v.GetType()));
                    };
                }
                return _ValueConverter;
            }
        }

        protected override TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Model
        {
            get { return Channel; }
        }

        internal event EventHandler<IGraph> AddGraph;
        internal event EventHandler<IGraph> RemoveGraph;
        internal event EventHandler RefreshChannelData;

        /// <summary>
        /// Only a real change does anything. Teardown runs only if an old channel exists.
        /// OnChannelChanged runs even for null, in which case it does nothing.
        /// </summary>
        internal Channel Channel
        {
            get { return _Channel; }
            private set
            {
                if (_Channel != value)
                {
                    if (_Channel != null)
                        OnBeforeChannelChanged();
                    _Channel = value;
                    OnChannelChanged();
                }
            }
        }

        /// <summary>
        /// Mirrors OnChannelChanged. Style is cleared first, which fires OnBeforeStyleChanged, and
        /// then every interpreter of the outgoing channel is reported as removed.
        /// </summary>
        protected virtual void OnBeforeChannelChanged()
        {
            Channel.EnabledChanged -= ResetGraphs;
            Channel.MemberContentChanged -= Channel_MemberContentChanged;
            Channel.HighlightEvent -= Channel_Highlight;

            Style = null;
            foreach (AcquisitionInterpreter interpreter in Channel.SubMember.OfType<AcquisitionInterpreter>())
            {
                AcquisitionInterpreterRemoved(interpreter);
            }
        }

        protected virtual void OnChannelChanged()
        {
            if (Channel != null)
            {
                Channel.EnabledChanged += ResetGraphs;
                Channel.MemberContentChanged += Channel_MemberContentChanged;
                Channel.HighlightEvent += Channel_Highlight;

                // Only the first ChannelStyle sub-member becomes Style; if there is none, Style
                // stays null.
                Style = Channel.SubMember.OfType<ChannelStyle>().FirstOrDefault();
                foreach (AcquisitionInterpreter interpreter in Channel.SubMember.OfType<AcquisitionInterpreter>())
                {
                    AcquisitionInterpreterAdded(interpreter);
                }
            }
        }

        /// <summary>
        /// Same change-detection pattern as Channel: OnBeforeStyleChanged runs only when an old
        /// style exists, and OnStyleChanged runs on every real change, including to null.
        /// </summary>
        protected ChannelStyle Style
        {
            get { return _Style; }
            private set
            {
                if (_Style != value)
                {
                    if (_Style != null)
                        OnBeforeStyleChanged();
                    _Style = value;
                    OnStyleChanged();
                }
            }
        }

        protected virtual void OnBeforeStyleChanged()
        {
        }

        protected virtual void OnStyleChanged()
        {
        }

        protected virtual void RefreshGraphData(object sender, EventArgs e)
        {
            RefreshChannelData?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// When AutoInvokeDisplayControl is set, AddData is marshalled onto the control's thread
        /// through Invoke. Otherwise it runs on the caller's thread.
        /// </summary>
        protected void InvokeAddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            if (AutoInvokeDisplayControl)
                Invoke((MethodInvoker)delegate ()
                {
                    AddData(graphPresenter, e);
                });
            else
                AddData(graphPresenter, e);
        }

        protected void RaiseRemoveGraph(IGraph graph)
        {
            RemoveGraph?.Invoke(this, graph);
        }

        protected void RaiseAddGraph(IGraph graph)
        {
            AddGraph?.Invoke(this, graph);
        }

        /// <summary>
        /// Forward appends the points and Reverse inserts them ahead of the existing data. Any
        /// other Direction adds nothing, and so does a graph that is not a Graph&lt;long,
        /// ChartValue&gt; or has been disposed.
        /// </summary>
        protected void AddYTDataToGraph(List<long> Times, List<object> Values, Direction Direction, IGraph graph, LinestateIndexPair[] linestateIndexPairs = null)
        {
            Graph<long, ChartValue> _graph = graph as Graph<long, ChartValue>;
            if (_graph != null && !_graph.Disposed)
                switch (Direction)
                {
                    case Direction.Forward:
                        _graph.AddRange(Times, Values.ConvertAll(ValueConverter), linestateIndexPairs);
                        break;
                    case Direction.Reverse:
                        _graph.InsertRange(Times, Values.ConvertAll(ValueConverter), linestateIndexPairs);
                        break;
                }
        }

        /// <summary>
        /// The order matters: the old graphs go first, then the rebuilt ones are added, and only
        /// then are listeners asked to refetch data for them.
        /// </summary>
        protected internal virtual void ResetGraphs()
        {
            RemoveGraphs();
            AddGraphs();
            RefreshGraphData(this, EventArgs.Empty);
        }

        /// <summary>
        /// The requested RescaleOnClear applies only to this clear. It is reset to false
        /// afterwards, so later clears from other paths do not rescale.
        /// </summary>
        internal virtual void ClearDisplay(bool RescaleOnClear = true)
        {
            foreach (IGraph graph in GetGraphs())
            {
                graph.RescaleOnClear = RescaleOnClear;
                graph.ClearValues();

                graph.RescaleOnClear = false;
            }
        }

        /// <summary>
        /// Added members are handled before removed ones. A ChannelStyle among the added members
        /// replaces Style, and one among the removed members sets it to null.
        /// </summary>
        protected virtual void Channel_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            foreach (var member in e.Added)
            {
                if (member is ChannelStyle)
                    Style = (ChannelStyle)member;
                if (member is AcquisitionInterpreter)
                    AcquisitionInterpreterAdded((AcquisitionInterpreter)member);
            }
            foreach (var member in e.Removed)
            {
                if (member is ChannelStyle)
                    Style = null;
                if (member is AcquisitionInterpreter)
                    AcquisitionInterpreterRemoved((AcquisitionInterpreter)member);
            }
        }

        /// <summary>
        /// Copies the style's visibility onto every graph of this channel.
        /// </summary>
        protected virtual void Style_VisibleChanged(object sender, EventArgs e)
        {
            foreach (IGraph graph in GetGraphs())
                graph.Visible = Style.Visible;
        }

        /// <summary>
        /// Lets the parameterless ResetGraphs be used as the EventHandler for
        /// Channel.EnabledChanged.
        /// </summary>
        protected virtual void ResetGraphs(object sender, EventArgs e)
        {
            ResetGraphs();
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // Setting Channel to null unsubscribes from the channel and reports its
                    // interpreters as removed.
                    Channel = null;
                }

                // Note disposing has been done.
                disposed = true;
            }
        }

        #endregion
    }
}
