/*
 * Turns a data-scout input source into chart graphs. DataScoutInputSourceVM subscribes to the
 * source's input collection and display-range events, keeps one DataScoutInputVM per input, copies
 * the display start and end into its axis's manual range, and passes graph additions and removals
 * on as events. When its last input VM is removed it raises RequestRemove. Each DataScoutInputVM
 * follows one input: it creates a graph typed by the input's data type, copies visibility, colour
 * and marks onto it, appends data on Flush and empties it on Clear. Zoom requests are clamped to
 * the source's time span and sent back to the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    public class DataScoutInputSourceVM : ColorViewModelBase
    {
        /// <summary>
        /// Mutable backing list. Inputs exposes it read-only, so only AddInput and RemoveInput
        /// change it.
        /// </summary>
        private ObservableCollection<DataScoutInputVM> _inputs;
        private ReadOnlyObservableCollection<DataScoutInputVM> _readOnlyInputs;
        private DataScoutInputSource _inputSource;
        private Axis _axis;

        public event EventHandler<GraphChangedEventArgs> GraphAdded;
        public event EventHandler<GraphChangedEventArgs> GraphRemoved;
        /// <summary>
        /// Raised before the input's VM exists. Any change a listener makes to the input's draw
        /// colour is therefore already in place when the new graph copies DrawColor.
        /// </summary>
        internal event EventHandler<IDataScoutInput> UpdateColor;
        public event EventHandler RequestRemove;

        public IEnumerable<IGraph> Graphs
        {
            // Inputs whose data type gives no graph (CreateGraph returned null) are skipped.
            get { return _inputs.Where(x => x.Graph != null).Select(x => x.Graph); }
        }
        public ReadOnlyObservableCollection<DataScoutInputVM> Inputs
        {
            get { return _readOnlyInputs; }
        }

        public DataScoutInputSourceVM(DataScoutInputSource inputSource, Axis axis)
        {
            _inputs = new ObservableCollection<DataScoutInputVM>();
            _readOnlyInputs = new ReadOnlyObservableCollection<DataScoutInputVM>(_inputs);
            // Axis is set first, so OnInputSourceChanged finds it and applies the display range.
            // Each setter also applies the range when the other value is already set.
            Axis = axis;
            InputSource = inputSource;
        }

        public DataScoutInputSource InputSource
        {
            get { return _inputSource; }
            // Replacing the source detaches the old source's handlers and removes its VMs before
            // the new source is subscribed and its inputs are added.
            internal set
            {
                if (_inputSource != value)
                {
                    OnBeforeInputSourceChanged();
                    _inputSource = value;
                    OnInputSourceChanged();
                }
            }
        }

        private void OnBeforeInputSourceChanged()
        {
            RaisePropertyChanging("InputSource");
            if (_inputSource != null)
            {
                _inputSource.Inputs.CollectionChanged -= InputSource_InputsChanged;
                _inputSource.DisplayStartChanged -= InputSource_DisplayStartChanged;
                _inputSource.DisplayEndChanged -= InputSource_DisplayEndChanged;

                // Each removal raises GraphRemoved for a graph that exists, and RequestRemove once
                // the list is empty.
                foreach (var input in _inputSource.Inputs)
                    RemoveInput(input);
            }
        }

        private void OnInputSourceChanged()
        {
            RaisePropertyChanged("InputSource");
            if (_inputSource != null)
            {
                _inputSource.Inputs.CollectionChanged += InputSource_InputsChanged;
                _inputSource.DisplayStartChanged += InputSource_DisplayStartChanged;
                _inputSource.DisplayEndChanged += InputSource_DisplayEndChanged;

                // Example: DisplayStart 100 and DisplayEnd 500 give the axis a fixed range of 100
                // to 500.
                if (Axis != null)
                    Axis.ManualRange = new ValueRange(_inputSource.DisplayStart, _inputSource.DisplayEnd);

                foreach (var input in _inputSource.Inputs)
                    AddInput(input);
            }
        }

        public Axis Axis
        {
            get { return _axis; }
            internal set
            {
                if (_axis != value)
                {
                    // BeforeAxisChanged fires only when an old axis exists. OnAxisChanged runs on
                    // every real change, including a change to null.
                    if (_axis != null)
                        OnBeforeAxisChanged();
                    _axis = value;
                    OnAxisChanged();
                }
            }
        }
        public event EventHandler BeforeAxisChanged;

        protected internal virtual void OnBeforeAxisChanged()
        {
            var handler = BeforeAxisChanged;
            if (handler != null) handler(this, EventArgs.Empty);
            RaisePropertyChanging("Axis");
        }
        public event EventHandler AxisChanged;

        protected internal virtual void OnAxisChanged()
        {
            if (_axis != null)
            {
                _axis.Color = ConvertColor(TextColor);
                _axis.LabelFormatType = LabelFormatType.NumericLarge;
                // Autoscale is turned off so that the manual range copied from the source's
                // display window decides what the axis shows.
                _axis.Autoscale = false;
                if (_axis.SubGrid != null)
                    _axis.SubGrid.Visible = false;

                if (InputSource != null)
                    _axis.ManualRange = new ValueRange(InputSource.DisplayStart, InputSource.DisplayEnd);
            }
            var handler = AxisChanged;
            if (handler != null) handler(this, EventArgs.Empty);
            RaisePropertyChanged("Axis");
        }

        /// <summary>
        /// Inputs are matched by reference, and an unknown input is ignored. GraphRemoved is raised
        /// while the VM still holds its graph. The VM's handlers are detached before Input is set
        /// to null, so the Graph = null inside that setter raises no second GraphRemoved.
        /// </summary>
        private void RemoveInput(IDataScoutInput input)
        {
            var inputItem = _inputs.FirstOrDefault(x => x.Input == input);
            if (inputItem != null)
            {
                _inputs.Remove(inputItem);
                if (inputItem.Graph != null)
                {
                    var handler = GraphRemoved;
                    if (handler != null) handler(this, new GraphChangedEventArgs(inputItem.Graph));
                }
                if (_inputs.Count == 0)
                {
                    var handler = RequestRemove;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
                inputItem.GraphChanged -= Input_GraphChanged;
                inputItem.BeforeGraphChanged -= Input_BeforeGraphChanged;
                inputItem.Input = null;
            }
        }
        /// <summary>
        /// The VM constructor has already created the graph before the handlers below are attached,
        /// so GraphAdded is raised here explicitly for that first graph.
        /// </summary>
        private void AddInput(IDataScoutInput input)
        {
            var handler = UpdateColor;
            if (handler != null) handler(this, input);

            var inputItem = new DataScoutInputVM(input);
            inputItem.GraphChanged += Input_GraphChanged;
            inputItem.BeforeGraphChanged += Input_BeforeGraphChanged;
            _inputs.Add(inputItem);
            if (inputItem.Graph != null)
            {
                var handler1 = GraphAdded;
                if (handler1 != null) handler1(this, new GraphChangedEventArgs(inputItem.Graph));
            }
        }

        /// <summary>
        /// Returns referenceValue when the axis value lies outside the source's StartTime..EndTime;
        /// otherwise returns the value unchanged. Needs a non-null InputSource.
        /// </summary>
        private long ValidateTime(long AxisValue, long referenceValue)
        {
            if (AxisValue < InputSource.StartTime || AxisValue > InputSource.EndTime)
                return referenceValue;

            return AxisValue;
        }



        #region Functions

        public virtual void ZoomOutMax()
        {
            if (InputSource != null)
                InputSource.ZoomOutMax();
        }

        public virtual void Zoom(ZoomEventArgs e)
        {
            if (InputSource != null)
            {
                var ax = e.AxisRanges[Axis];
                // Example: StartTime 0, EndTime 1000 and an axis range of -50..800 zoom the source
                // to 0..800; -50 falls back to StartTime.
                InputSource.Zoom(ValidateTime(ax.Min.ExplicitLong, InputSource.StartTime), ValidateTime(ax.Max.ExplicitLong, InputSource.EndTime));
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Keeps the axis colour in step with the text colour, as OnAxisChanged does when an axis
        /// is assigned.
        /// </summary>
        protected internal override void OnTextColorChanged()
        {
            base.OnTextColorChanged();
            if (Axis != null)
                Axis.Color = ConvertColor(TextColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // Base disposal runs first. Nulling InputSource then removes every VM, which
                // raises GraphRemoved and RequestRemove. Nulling Axis raises BeforeAxisChanged and
                // AxisChanged.
                base.Dispose(disposing);

                if (disposing)
                {
                    InputSource = null;
                    Axis = null;
                }
            }
        }

        private void InputSource_InputsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset change the VM list; other collection actions leave it as
            // it is.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var input in e.NewItems.OfType<IDataScoutInput>())
                {
                    AddInput(input);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var input in e.OldItems.OfType<IDataScoutInput>())
                {
                    RemoveInput(input);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset removes every input VM, raising GraphRemoved and RequestRemove and
                // detaching the VMs' handlers.
                foreach (var input in _inputs.Select(x => x.Input).ToList())
                    RemoveInput(input);
            }
        }

        /// <summary>
        /// Runs while the VM still holds its old graph, so listeners get the graph that is leaving.
        /// A null graph raises nothing.
        /// </summary>
        private void Input_BeforeGraphChanged(object sender, EventArgs e)
        {
            var input = sender as DataScoutInputVM;
            if (input != null && input.Graph != null)
            {
                var handler = GraphRemoved;
                if (handler != null) handler(this, new GraphChangedEventArgs(input.Graph));
            }
        }

        /// <summary>
        /// Runs after the new graph is stored. A change to null raises nothing, so a graph change
        /// shows up as a remove followed by an add.
        /// </summary>
        private void Input_GraphChanged(object sender, EventArgs e)
        {
            var input = sender as DataScoutInputVM;
            if (input != null && input.Graph != null)
            {
                var handler = GraphAdded;
                if (handler != null) handler(this, new GraphChangedEventArgs(input.Graph));
            }
        }

        private void InputSource_DisplayEndChanged(object sender, EventArgs e)
        {
            // Each bound change rebuilds the whole range from the source's current start and end.
            if (Axis != null && InputSource != null)
                Axis.ManualRange = new ValueRange(InputSource.DisplayStart, InputSource.DisplayEnd);
        }

        private void InputSource_DisplayStartChanged(object sender, EventArgs e)
        {
            if (Axis != null && InputSource != null)
                Axis.ManualRange = new ValueRange(InputSource.DisplayStart, InputSource.DisplayEnd);
        }
        #endregion
    }
    public class DataScoutInputVM : ModelBase
    {
        private IGraph _graph;
        private IDataScoutInput _input;
        /// <summary>
        /// Setting Input subscribes to the input and creates the first graph.
        /// </summary>
        public DataScoutInputVM(IDataScoutInput input)
        {
            Input = input;
        }

        public IGraph Graph
        {
            get { return _graph; }
            set
            {
                if (_graph != value)
                {
                    // The handler runs while _graph still refers to the old graph, so it can be
                    // unhooked and reported as the outgoing graph.
                    OnBeforeGraphChanged();
                    _graph = value;
                    OnGraphChanged();
                }
            }
        }
        public event EventHandler BeforeGraphChanged;

        private void OnBeforeGraphChanged()
        {
            if (_graph != null)
            {
                _graph.GetAdditionalInformation -= Graph_GetAdditionalInformation;
            }

            var handler = BeforeGraphChanged;
            if (handler != null) handler(this, EventArgs.Empty);
            RaisePropertyChanging("Graph");
        }
        public event EventHandler GraphChanged;

        private void OnGraphChanged()
        {
            if (_graph != null)
            {
                _graph.GetAdditionalInformation += Graph_GetAdditionalInformation;
                if (Input != null)
                {
                    _graph.Visible = Input.Visible;
                    _graph.Color = Input.DrawColor;
                    _graph.MarkColor = Input.DrawColor;
                    _graph.Marks = Input.ShowMarks;
                    // The mark size is fixed at 2 for every new graph. Once the graph is
                    // configured, the input is flagged with RefreshRequested.
                    _graph.MarkSize = 2;

                    Input.RefreshRequested = true;
                }
            }
            var handler = GraphChanged;
            if (handler != null) handler(this, EventArgs.Empty);
            RaisePropertyChanged("Graph");
        }

        public IDataScoutInput Input
        {
            get { return _input; }
            set
            {
                if (_input != value)
                {
                    OnBeforeInputChanged();
                    _input = value;
                    OnInputChanged();
                }
            }
        }

        private void OnBeforeInputChanged()
        {
            if (_input != null)
            {
                _input.DrawColorChanged -= Input_DrawColorChanged;
                _input.VisibleChanged -= Input_VisibleChanged;
                _input.DataTypeChanged -= Input_DataTypeChanged;
                _input.ShowMarksChanged -= Input_ShowMarksChanged;
                _input.Clear -= Input_Clear;
                _input.Flush -= Input_Flush;

                // Clearing the graph raises BeforeGraphChanged, so the parent reports the old
                // graph as removed if it is still subscribed.
                Graph = null;
            }

            RaisePropertyChanging("Input");
        }

        private void OnInputChanged()
        {
            if (_input != null)
            {
                _input.DrawColorChanged += Input_DrawColorChanged;
                _input.VisibleChanged += Input_VisibleChanged;
                _input.DataTypeChanged += Input_DataTypeChanged;
                _input.ShowMarksChanged += Input_ShowMarksChanged;
                _input.Clear += Input_Clear;
                _input.Flush += Input_Flush;

                if (Graph != null)
                {
                    Graph.Visible = _input.Visible;
                    Graph.Color = _input.DrawColor;
                    Graph.MarkColor = _input.DrawColor;
                    Graph.Marks = _input.ShowMarks;
                }
                
                // A new graph is built for the new input, and OnGraphChanged copies visibility,
                // colour and marks onto it. If the data type has no matching graph, Graph becomes
                // null.
                Graph = CreateGraph();
            }

            RaisePropertyChanged("Input");
        }

        /// <summary>
        /// Every graph uses long X values. The Y type follows the data type; for example, REAL32
        /// gives Graph&lt;long, float&gt;. A null input or an unlisted data type gives null.
        /// </summary>
        public IGraph CreateGraph()
        {
            if (Input != null)
            {
                switch (Input.DataType)
                {
                    case Scope2DataType.BIT:
                        return Graph<long, bool>.GetUnconnectedInstance();
                    case Scope2DataType.INT16:
                        return Graph<long, short>.GetUnconnectedInstance();
                    case Scope2DataType.INT32:
                        return Graph<long, int>.GetUnconnectedInstance();
                    case Scope2DataType.INT64:
                        return Graph<long, long>.GetUnconnectedInstance();
                    case Scope2DataType.INT8:
                        return Graph<long, sbyte>.GetUnconnectedInstance();
                    case Scope2DataType.REAL32:
                        return Graph<long, float>.GetUnconnectedInstance();
                    case Scope2DataType.REAL64:
                        return Graph<long, double>.GetUnconnectedInstance();
                    case Scope2DataType.UINT16:
                        return Graph<long, ushort>.GetUnconnectedInstance();
                    case Scope2DataType.UINT32:
                        return Graph<long, uint>.GetUnconnectedInstance();
                    case Scope2DataType.UINT64:
                        return Graph<long, ulong>.GetUnconnectedInstance();
                    case Scope2DataType.UINT8:
                        return Graph<long, byte>.GetUnconnectedInstance();
                }
            }
            return null;
        }

        /// <summary>
        /// Supplies the input's name as the header. Y values are allowed and rounded to 3 digits; X
        /// values are not allowed.
        /// </summary>
        private void Graph_GetAdditionalInformation(object sender, GetAdditionalInformationArgs e)
        {
            e.Header = Input?.Name;
            e.YInfo.Allow = true;
            e.XInfo.Allow = false;
            e.YInfo.Round = true;
            e.YInfo.RoundDigits = 3;
        }

        private void Input_DataTypeChanged(object sender, EventArgs e)
        {
            // Replacing the graph raises BeforeGraphChanged and then GraphChanged, which the
            // parent turns into GraphRemoved followed by GraphAdded.
            Graph = CreateGraph();
        }

        private void Input_VisibleChanged(object sender, EventArgs e)
        {
            if (Graph != null && Input != null)
                Graph.Visible = Input.Visible;
        }

        private void Input_DrawColorChanged(object sender, EventArgs e)
        {
            if (Graph != null && Input != null)
            {
                Graph.Color = Input.DrawColor;
                Graph.MarkColor = Input.DrawColor;
            }
        }

        private void Input_ShowMarksChanged(object sender, EventArgs e)
        {
            if (Graph != null && Input != null)
            {
                Graph.Marks = Input.ShowMarks;
            }
        }

        private void Input_Clear(object sender, EventArgs e)
        {
            if (Graph != null)
            {
                Graph.ClearValues();
            }
        }

        private void Input_Flush(object sender, FlushEventArgs e)
        {
            if (Graph != null)
            {
                // Appends the flushed times and values to the current graph and passes no
                // line-state pairs. Data that arrives while Graph is null is dropped.
                Graph.AddRange(e.Times, (IEnumerable<object>)e.Values, (LinestateIndexPair[])null);
            }
        }
    }

    #region EventArgs

    public class GraphChangedEventArgs
    {
        private IGraph _graph;
        public GraphChangedEventArgs(IGraph graph)
        {
            _graph = graph;
        }

        public IGraph Graph
        {
            get { return _graph; }
        }
    }
    #endregion
}
