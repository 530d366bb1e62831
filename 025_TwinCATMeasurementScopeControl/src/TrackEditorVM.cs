namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Communications;
    using ChartControl = TwinCAT.Scope2.Charting.ChartingBase.ChartControl;

    /// <summary>
    /// View model of one track editor: owns the chart shown above the track list, drawn with the
    /// chosen graphic library, with a graph for each chart input of the editor's tracks (over the
    /// editor's input source) and a marker for each track marker; holds a row view model for each
    /// track in tree order, and tells the views when the editor's tracks are reordered.
    /// </summary>
    public class TrackEditorVM : ColorViewModelBase
    {
        private readonly GraphicLibrary _GraphicLibrary;
        private readonly Action<Exception> _DXError;
        private ChartControl _chartControl;
        private Chart _chart;
        private Axis _yAxis;
        private DataScoutInputSourceVM _inputSourceVM;
        private readonly ObservableCollection<DataTrackVM> _tracks = new ObservableCollection<DataTrackVM>();
        private readonly ObservableCollection<TrackMarkerVM> _markers = new ObservableCollection<TrackMarkerVM>();
        private double _timeLineWidth = 800;

        public TrackEditorVM(TrackEditor project, GraphicLibrary graphicLibrary, Action<Exception> dxError)
        {
            Project = project;
            _GraphicLibrary = graphicLibrary;
            _DXError = dxError;
            Project.ReOrdered += Project_ReOrdered;
            Project.MemberContentChanged += Project_TracksChanged;
            Project.SubMemberContentChanged += Project_TracksChanged;
            Project.DataChanged += Project_TracksChanged;
            Project.SelectionStartChanged += Project_SelectionChanged;
            Project.SelectionEndChanged += Project_SelectionChanged;
            ((INotifyCollectionChanged)Project.Markers).CollectionChanged += Markers_CollectionChanged;
            Tracks = new ReadOnlyObservableCollection<DataTrackVM>(_tracks);
            Markers = new ReadOnlyObservableCollection<TrackMarkerVM>(_markers);
            ChartControl = new ChartControl();
            RefreshTrackList();
            UpdateValuesPerPixel();
        }

        public TrackEditor Project { get; }

        /// <summary>A row for each track of the editor, in tree order (the rows indent by level).</summary>
        public ReadOnlyObservableCollection<DataTrackVM> Tracks { get; }

        /// <summary>A view model for each marker of the editor, joining it with its chart marker.</summary>
        public ReadOnlyObservableCollection<TrackMarkerVM> Markers { get; }

        /// <summary>The source that feeds the chart's graphs from the tracks' chart inputs.</summary>
        public DataScoutInputSourceVM InputSource => _inputSourceVM;

        /// <summary>Width of the time line in pixels, reported by the view; sets the samples per pixel.</summary>
        public double TimeLineWidth
        {
            get { return _timeLineWidth; }
            set
            {
                if (_timeLineWidth != value && value > 0)
                {
                    _timeLineWidth = value;
                    RaisePropertyChanged(nameof(TimeLineWidth));
                    UpdateValuesPerPixel();
                }
            }
        }

        /// <summary>Samples of the shown selection per pixel of the time line.</summary>
        public double ValuesPerPixel { get; private set; }

        /// <summary>Vertical offset of the track list, reported by the view.</summary>
        public double VerticalScrollOffset { get; set; }

        public event EventHandler BeforeChartControlChanged;
        public event EventHandler ChartControlChanged;
        public event EventHandler RefreshTracksStarted;
        public event EventHandler RefreshTracksEnded;

        public ChartControl ChartControl
        {
            get { return _chartControl; }
            private set
            {
                if (_chartControl != value)
                {
                    BeforeChartControlChanged?.Invoke(this, EventArgs.Empty);
                    RemoveChart();
                    _chartControl = value;
                    if (_chartControl != null)
                    {
                        _chartControl.BackColor = ConvertColor(BackgroundColor);
                        AddChart(_chartControl.AddChart(_GraphicLibrary, null, _DXError));
                    }
                    RaisePropertyChanged(nameof(ChartControl));
                    ChartControlChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected internal override void OnBackgroundColorChanged()
        {
            base.OnBackgroundColorChanged();
            if (_chartControl != null)
                _chartControl.BackColor = ConvertColor(BackgroundColor);
        }

        private void Project_ReOrdered(object sender, EventArgs e)
        {
            RefreshTracksStarted?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(Project));
            RefreshTrackList();
            RefreshTracksEnded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The chart's vertical axis is shared by all graphs; the horizontal axis follows the
        /// editor's input source (its display window is the editor's selection).
        /// </summary>
        private void AddChart(Chart chart)
        {
            _chart = chart;
            _chart.TitelLabel.Enabled = false;
            _yAxis = _chart.AddAxis(System.Windows.Forms.Orientation.Vertical);
            _yAxis.Autoscale = true;
            _inputSourceVM = new DataScoutInputSourceVM(Project.InputSource, _chart.AddAxis(System.Windows.Forms.Orientation.Horizontal));
            _inputSourceVM.GraphAdded += InputSource_GraphAdded;
            _inputSourceVM.GraphRemoved += InputSource_GraphRemoved;
            foreach (IGraph graph in _inputSourceVM.Graphs)
                _chart.InsertGraph(graph, _inputSourceVM.Axis, _yAxis);
            foreach (TrackMarker marker in Project.Markers)
                AddMarker(marker);
        }

        private void RemoveChart()
        {
            foreach (TrackMarkerVM marker in _markers.ToArray())
                RemoveMarker(marker.ModelMarker);
            if (_inputSourceVM != null)
            {
                foreach (IGraph graph in _inputSourceVM.Graphs)
                    _chart.RemoveGraph(graph);
                _inputSourceVM.GraphAdded -= InputSource_GraphAdded;
                _inputSourceVM.GraphRemoved -= InputSource_GraphRemoved;
                _inputSourceVM.Dispose();
                _inputSourceVM = null;
            }
            _chart = null;
        }

        private void InputSource_GraphAdded(object sender, GraphChangedEventArgs e)
        {
            if (e.Graph != null)
                _chart?.InsertGraph(e.Graph, _inputSourceVM.Axis, _yAxis);
        }

        private void InputSource_GraphRemoved(object sender, GraphChangedEventArgs e)
        {
            _chart?.RemoveGraph(e.Graph);
        }

        /// <summary>
        /// Rebuilds the rows in tree order, keeping the row of a track that stays and disposing the
        /// rows of removed tracks.
        /// </summary>
        private void RefreshTrackList()
        {
            var tracks = new List<BaseTrack>();
            CollectTracks(Project, tracks);
            foreach (DataTrackVM row in _tracks.Where(x => !tracks.Contains(x.Track)).ToArray())
            {
                _tracks.Remove(row);
                row.MoveTrack -= Track_MoveTrack;
                row.AddTrackPossible -= Track_AddTrackPossible;
                row.Dispose();
            }
            for (int i = 0; i < tracks.Count; i++)
            {
                DataTrackVM row = _tracks.FirstOrDefault(x => x.Track == tracks[i]);
                if (row == null)
                {
                    row = new DataTrackVM(tracks[i], Project.TrackViewDetail) { ValuesPerPixel = ValuesPerPixel };
                    row.CopyColors(this);
                    row.MoveTrack += Track_MoveTrack;
                    row.AddTrackPossible += Track_AddTrackPossible;
                    _tracks.Insert(i, row);
                }
                else if (_tracks.IndexOf(row) != i)
                    _tracks.Move(_tracks.IndexOf(row), i);
            }
        }

        private static void CollectTracks(TrackContainer container, List<BaseTrack> tracks)
        {
            foreach (BaseTrack track in container.SubTracks.OrderBy(x => x.TrackOrder))
            {
                tracks.Add(track);
                CollectTracks(track, tracks);
            }
        }

        private static TrackContainer FindContainer(TrackContainer container, BaseTrack track)
        {
            if (container.SubTracks.Contains(track))
                return container;
            return container.SubTracks.Select(x => FindContainer(x, track)).FirstOrDefault(x => x != null);
        }

        private void Project_TracksChanged(object sender, EventArgs e)
        {
            RefreshTrackList();
        }

        /// <summary>A track dropped on another goes behind it, into the container that holds the target.</summary>
        private void Track_AddTrackPossible(object sender, AddTrackPossibleEventArgs e)
        {
            e.Possible = FindContainer(Project, e.TargetTrack)?.Compatible(e.CheckTrack) == true;
        }

        private void Track_MoveTrack(object sender, MoveTrackEventArgs e)
        {
            TrackContainer container = FindContainer(Project, e.TargetTrack);
            if (container != null && container.Compatible(e.Track))
            {
                e.Track.Delete();
                container.InsertTrack(e.Track, e.TargetTrack);
                e.Track.UpdateTargets();
            }
        }

        private void Project_SelectionChanged(object sender, EventArgs e)
        {
            UpdateValuesPerPixel();
            foreach (TrackMarkerVM marker in _markers)
                SetChartingPosition(marker);
        }

        /// <summary>
        /// The input source loads about one value per pixel of the time line; a new resolution
        /// loads the tracks' values again.
        /// </summary>
        private void UpdateValuesPerPixel()
        {
            if (Project.InputSource != null && Project.InputSource.Resolution != (int)TimeLineWidth)
            {
                Project.InputSource.Resolution = (int)TimeLineWidth;
                // Off the UI thread: a marker's values wait for a running load, which must not need the UI thread.
                var source = Project.InputSource;
                System.Threading.Tasks.Task.Run(() => source.UpdateData(CancellationToken.None));
            }
            ValuesPerPixel = (Project.SelectionEnd - Project.SelectionStart) / TimeLineWidth;
            foreach (DataTrackVM row in _tracks)
                row.ValuesPerPixel = ValuesPerPixel;
            foreach (TrackMarkerVM marker in _markers)
                marker.ValuesPerPixel = ValuesPerPixel;
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (TrackMarker marker in e.OldItems?.OfType<TrackMarker>() ?? Enumerable.Empty<TrackMarker>())
                RemoveMarker(marker);
            foreach (TrackMarker marker in e.NewItems?.OfType<TrackMarker>() ?? Enumerable.Empty<TrackMarker>())
                AddMarker(marker);
        }

        /// <summary>A cut marker gets the scissors style; the chart marker shows the tracks' values at it.</summary>
        private void AddMarker(TrackMarker marker)
        {
            if (_inputSourceVM == null)
                return;
            var view = new Marker();
            TrackMarkerVM vm = marker is CutTrackMarker cut ? new CutTrackMarkerVM(cut, view, _inputSourceVM.Axis) : new TrackMarkerVM(marker, view, _inputSourceVM.Axis);
            vm.ValuesPerPixel = ValuesPerPixel;
            vm.UpdateChartingPosition += Marker_UpdateChartingPosition;
            vm.UpdateModelPosition += Marker_UpdateModelPosition;
            vm.UpdateMarkerValues += Marker_UpdateMarkerValues;
            SetChartingPosition(vm);
            _markers.Add(vm);
        }

        private void RemoveMarker(TrackMarker marker)
        {
            TrackMarkerVM vm = _markers.FirstOrDefault(x => x.ModelMarker == marker);
            if (vm != null)
            {
                _markers.Remove(vm);
                vm.UpdateChartingPosition -= Marker_UpdateChartingPosition;
                vm.UpdateModelPosition -= Marker_UpdateModelPosition;
                vm.UpdateMarkerValues -= Marker_UpdateMarkerValues;
                vm.Dispose();
            }
        }

        /// <summary>The chart marker's position is its share of the shown selection (0..1).</summary>
        private void SetChartingPosition(TrackMarkerVM vm)
        {
            long length = Project.SelectionEnd - Project.SelectionStart;
            if (vm.ViewMarker != null && length > 0)
                vm.ViewMarker.Position = (double)(vm.ModelMarker.Position - Project.SelectionStart) / length;
        }

        private void Marker_UpdateChartingPosition(object sender, EventArgs e)
        {
            SetChartingPosition((TrackMarkerVM)sender);
        }

        private void Marker_UpdateModelPosition(object sender, EventArgs e)
        {
            var vm = (TrackMarkerVM)sender;
            vm.ModelMarker.Position = Project.SelectionStart + (long)Math.Round(vm.ViewMarker.Position * (Project.SelectionEnd - Project.SelectionStart));
        }

        private void Marker_UpdateMarkerValues(object sender, GetMarkerValuesEventArgs e)
        {
            e.Values = new List<SingleValueSample>();
            Project.InputSource?.UpdateMarkerData(((TrackMarkerVM)sender).ModelMarker, e.Values, CancellationToken.None);
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            foreach (DataTrackVM row in _tracks)
                row.CopyColors(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                Project.ReOrdered -= Project_ReOrdered;
                Project.MemberContentChanged -= Project_TracksChanged;
                Project.SubMemberContentChanged -= Project_TracksChanged;
                Project.DataChanged -= Project_TracksChanged;
                Project.SelectionStartChanged -= Project_SelectionChanged;
                Project.SelectionEndChanged -= Project_SelectionChanged;
                ((INotifyCollectionChanged)Project.Markers).CollectionChanged -= Markers_CollectionChanged;
                foreach (DataTrackVM row in _tracks.ToArray())
                    row.Dispose();
                _tracks.Clear();
                var chartControl = _chartControl;
                ChartControl = null;
                chartControl?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
