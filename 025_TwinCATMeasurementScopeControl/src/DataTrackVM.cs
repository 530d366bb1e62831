/*
 * Wraps one BaseTrack for the scope view. It mirrors the track's data elements as DataElementVM
 * children and derives row height and indentation width from the view mode and the track level. It
 * also exposes commands to delete the track or add sub-tracks to a container. The Track setter
 * owns all wiring: it unsubscribes from and detaches the old track before replacing it, then
 * subscribes to the new one and rebuilds the children. Two drag-drop paths share the
 * UpdateDropPreview event: the container path drops variables or data elements into the track, and
 * the tree path drops whole tracks onto it. Timeline updates are suspended by a paired pair of
 * events around each tree drop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control {
    /// <summary>
    /// Derives from ColorViewModelBase so that this view model's colors can be handed on to
    /// children and the properties view model through CopyColors(this).
    /// </summary>
    public class DataTrackVM : ColorViewModelBase {

        #region Private fields

        /// <summary>
        /// Holds one child view model per DataElement of Track. It is kept in step with
        /// Track.DataElements by DataElements_CollectionChanged and by the Track change hooks.
        /// </summary>
        private ObservableCollection<DataElementVM> _dataElements;
        private Double _height;
        private Double _variablesWidth;
        private Double _timeLineWidth;

        /// <summary>
        /// Indentation per nesting level. LevelWidth is this value multiplied by Track.Level.
        /// </summary>
        private Double _singleLevelWidth;
        private Double _levelWidth;
        /// <summary>
        /// Pushed unchanged to every child, both on change and when a child is created.
        /// </summary>
        private Double _valuesPerPixel;
        private BaseTrack _track;
        private RelayCommand _deleteCommand;

        /// <summary>
        /// Type-specific properties view model, picked in OnTrackChanged and disposed whenever it
        /// is replaced.
        /// </summary>
        private ColorViewModelBase _propertiesVm;

        private TrackViewMode _trackDetailLevel;

        private Boolean _canBeDragged;

        /// <summary>
        /// Flags saying which kinds of sub-track the manual add commands may create, computed by
        /// UpdateCanManualAdd.
        /// </summary>
        private AddableTracks _manualAddAvailable;

        private RelayCommand _manualAddContainerCommand;
        private RelayCommand _manualAddSingleCommand;
        private RelayCommand _manualAddArrayCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// TrackDetailLevel is set before Track so that SetHeight and AddDataElement, which run
        /// from the Track setter, already use the requested view mode. InitCommands runs first so
        /// the commands exist before any binding reads them.
        /// </summary>
        public DataTrackVM(BaseTrack track, TrackViewMode viewMode) {
            _dataElements = new ObservableCollection<DataElementVM>();
            InitCommands();
            TrackDetailLevel = viewMode;
            Track = track;
        }

        #endregion

        #region Public events

        /// <summary>
        /// Raised with clear set to remove the preview, otherwise with an insert position or with
        /// the insert/move flags.
        /// </summary>
        public event EventHandler<DropPreviewEventArgs> UpdateDropPreview;

        #endregion

        #region Internal and private events

        /// <summary>
        /// Raised only when a track is dragged over a non-container track; handlers set Possible to
        /// allow the drop.
        /// </summary>
        internal event EventHandler<AddTrackPossibleEventArgs> AddTrackPossible;

        /// <summary>
        /// Raised on a tree drop onto a non-container track; the handler carries out the move.
        /// </summary>
        internal event EventHandler<MoveTrackEventArgs> MoveTrack;

        /// <summary>
        /// Raised in a pair with EnableTimeLineUpdates around DropTree; the enable call sits in a
        /// finally block so it always follows.
        /// </summary>
        internal event EventHandler DisableTimeLineUpdates;

        internal event EventHandler EnableTimeLineUpdates;

        #endregion

        #region Public properties

        public ObservableCollection<DataElementVM> DataElements {
            get {
                return _dataElements;
            }
        }

        /// <summary>
        /// Set by SetHeight to 1 plus the per-element height of the current view mode.
        /// </summary>
        public Double Height {
            get { return _height; }
            set {
                if (_height != value) {
                    _height = value;
                    OnHeightChanged();
                }
            }
        }

        protected internal virtual void OnHeightChanged() {
            RaisePropertyChanged("Height");
        }
        
        public Double VariablesWidth {
            get { return _variablesWidth; }
            set {
                if (_variablesWidth != value) {
                    _variablesWidth = value;
                    OnVariablesWidthChanged();
                }
            }
        }

        private void OnVariablesWidthChanged() {
            RaisePropertyChanged("VariablesWidth");
        }


        public Double TimeLineWidth {
            get { return _timeLineWidth; }
            set {
                if (_timeLineWidth != value) {
                    _timeLineWidth = value;
                    OnTimeLineWidthChanged();
                }
            }
        }

        private void OnTimeLineWidthChanged() {
            RaisePropertyChanged("TimeLineWidth");
        }

        public Double SingleLevelWidth {
            get { return _singleLevelWidth; }
            set {
                if (_singleLevelWidth != value) {
                    _singleLevelWidth = value;
                    OnSingleLevelWidthChanged();
                }
            }
        }

        /// <summary>
        /// A new per-level width also recomputes LevelWidth.
        /// </summary>
        protected internal virtual void OnSingleLevelWidthChanged() {
            RaisePropertyChanged("SingleLevelWidth");
            SetLevelWidth();
        }

        public Double LevelWidth {
            get { return _levelWidth; }
            set {
                if (_levelWidth != value) {
                    _levelWidth = value;
                    OnLevelWidthChanged();
                }
            }
        }

        protected internal virtual void OnLevelWidthChanged() {
            RaisePropertyChanged("LevelWidth");
        }

        public Double ValuesPerPixel {
            get { return _valuesPerPixel; }
            set {
                if (_valuesPerPixel != value) {
                    _valuesPerPixel = value;
                    OnValuesPerPixelChanged();
                }
            }
        }

        /// <summary>
        /// Forwards the new value to every existing child.
        /// </summary>
        protected internal virtual void OnValuesPerPixelChanged() {
            RaisePropertyChanged("ValuesPerPixel");
            foreach (var c in DataElements) {
                c.ValuesPerPixel = ValuesPerPixel;
            }
        }

        /// <summary>
        /// OnBeforeTrackChanged runs while the old track is still stored, so it can unsubscribe
        /// from it. Setting null detaches everything and leaves the view model empty.
        /// </summary>
        public BaseTrack Track {
            get { return _track; }
            set {
                if (_track != value) {
                    OnBeforeTrackChanged();
                    _track = value;
                    OnTrackChanged();
                }
            }
        }

        /// <summary>
        /// Each loop pass removes only the matching child view model, not the element itself from
        /// the track. PropertiesVm = null disposes the old properties view model.
        /// </summary>
        protected internal virtual void OnBeforeTrackChanged() {
            RaisePropertyChanging("Track");
            if (Track != null) {
                PropertiesVm = null;
                Track.LevelChanged -= Track_LevelChanged;
                Track.CanBeModifiedChanged -= Track_CanBeModifiedChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)Track.DataElements).CollectionChanged -= DataElements_CollectionChanged;
                foreach (var i in Track.DataElements) {
                    RemoveDataElement(i);
                }

                if (Track is ContainerTrack) {
                    ((ContainerTrack)Track).ArrayClassificationChanged -= Track_ArrayClassificationChanged;
                }
            }
        }

        /// <summary>
        /// Height and level width are set first. The handlers are then attached before existing
        /// elements are mirrored. Each AddDataElement call runs SetHeight again, so every child
        /// ends up with the right height.
        /// </summary>
        protected internal virtual void OnTrackChanged() {
            RaisePropertyChanged("Track");
            if (Track != null) {
                SetHeight();
                SetLevelWidth();
                UpdateCanBeDragged();

                UpdateCanManualAdd();

                Track.LevelChanged += Track_LevelChanged;
                Track.CanBeModifiedChanged += Track_CanBeModifiedChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)Track.DataElements).CollectionChanged += DataElements_CollectionChanged;
                foreach (var i in Track.DataElements) {
                    AddDataElement(i);
                }

                // Track types matching no case keep PropertiesVm null, since OnBeforeTrackChanged
                // already cleared it. Only the container case subscribes
                // ArrayClassificationChanged, matching the single unsubscribe in
                // OnBeforeTrackChanged.
                switch (Track) {
                    case SingleTrack s:
                        PropertiesVm = new SingleTrackProperties(s);
                        break;
                    case ArrayTrack a:
                        PropertiesVm = new ArrayTrackProperties(a);
                        break;
                    case MultiTrack m:
                        PropertiesVm = new MultiTrackProperties(m);
                        break;
                    case ContainerTrack c:
                        PropertiesVm = new ContainerTrackProperties(c);

                        c.ArrayClassificationChanged += Track_ArrayClassificationChanged;
                        break;
                }
            }
        }

        public RelayCommand DeleteCommand {
            get { return _deleteCommand; }
            set {
                if (_deleteCommand != value) {
                    _deleteCommand = value;
                    OnDeleteCommandChanged();
                }
            }
        }

        protected internal virtual void OnDeleteCommandChanged() {
            RaisePropertyChanged("DeleteCommand");
        }


        public ColorViewModelBase PropertiesVm {
            get { return _propertiesVm; }
            set {
                if (_propertiesVm != value) {
                    OnBeforePropertiesVmChanged();
                    _propertiesVm = value;
                    OnPropertiesVmChanged();
                }
            }
        }

        /// <summary>
        /// Disposes the outgoing properties view model before the field is overwritten.
        /// </summary>
        protected internal virtual void OnBeforePropertiesVmChanged() {
            if (_propertiesVm != null) {
                _propertiesVm.Dispose();
            }
        }

        /// <summary>
        /// A new properties view model takes on this view model's current colors.
        /// </summary>
        protected internal virtual void OnPropertiesVmChanged() {
            RaisePropertyChanged("PropertiesVm");
            if (PropertiesVm != null) {
                PropertiesVm.CopyColors(this);
            }
        }


        public TrackViewMode TrackDetailLevel {
            get { return _trackDetailLevel; }
            set {
                if (_trackDetailLevel != value) {
                    _trackDetailLevel = value;
                    OnTrackDetailLevelChanged();
                }
            }
        }

        /// <summary>
        /// Recomputes the row height and then pushes the mode to each child. Children are created
        /// with the mode that is current when they are added.
        /// </summary>
        private void OnTrackDetailLevelChanged() {
            RaisePropertyChanged("TrackDetailLevel");
            SetHeight();
            foreach (var i in DataElements) {
                i.TrackDetailLevel = TrackDetailLevel;
            }
        }


        /// <summary>
        /// Follows Track.CanBeModified through UpdateCanBeDragged.
        /// </summary>
        public Boolean CanBeDragged {
            get { return _canBeDragged; }
            set {
                if (_canBeDragged != value) {
                    _canBeDragged = value;
                    OnCanBeDraggedChanged();
                }
            }
        }

        private void OnCanBeDraggedChanged() {
            RaisePropertyChanged("CanBeDragged");
        }

        public AddableTracks ManualAddAvailable {
            get { return _manualAddAvailable; }
            set {
                if (_manualAddAvailable != value) {
                    _manualAddAvailable = value;
                    OnManualAddAvailableChanged();
                }
            }
        }

        private void OnManualAddAvailableChanged() {
            RaisePropertyChanged("ManualAddAvailable");
        }
        
        public RelayCommand ManualAddContainerCommand {
            get { return _manualAddContainerCommand; }
            set {
                if (_manualAddContainerCommand != value) {
                    _manualAddContainerCommand = value;
                    OnManualAddContainerCommandChanged();
                }
            }
        }

        private void OnManualAddContainerCommandChanged() {
            RaisePropertyChanged("ManualAddContainerCommand");
        }

        
        public RelayCommand ManualAddSingleCommand {
            get { return _manualAddSingleCommand; }
            set {
                if (_manualAddSingleCommand != value) {
                    _manualAddSingleCommand = value;
                    OnManualAddSingleCommandChanged();
                }
            }
        }

        private void OnManualAddSingleCommandChanged() {
            RaisePropertyChanged("ManualAddSingleCommand");
        }


        public RelayCommand ManualAddArrayCommand {
            get { return _manualAddArrayCommand; }
            set {
                if (_manualAddArrayCommand != value) {
                    _manualAddArrayCommand = value;
                    OnManualAddArrayCommandChanged();
                }
            }
        }

        private void OnManualAddArrayCommandChanged() {
            RaisePropertyChanged("ManualAddArrayCommand");
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Worked values: Small gives 1+5=6, Medium gives 21 for a container track and 26 for
        /// others, and Large or any other mode falls through to 1+40=41. Each child gets the
        /// per-element part alone, for example 20 or 25 for Medium. With no track, nothing changes.
        /// </summary>
        private void SetHeight() {
            Double height = 1;
            if (Track != null) {
                Double singleHeight = 0;
                switch (TrackDetailLevel) {
                    case TrackViewMode.Small:
                        singleHeight = 5;
                        break;
                    case TrackViewMode.Medium:
                        if (Track is ContainerTrack) {
                            singleHeight = 20;
                        } else {
                            singleHeight = 25;
                        }
                        break;
                    default:
                    case TrackViewMode.Large:
                        singleHeight = 40;
                        break;
                }
                height += singleHeight;
                foreach (DataElementVM e in DataElements) {
                    e.Height = singleHeight;
                }

                Height = height;
            }
        }

        /// <summary>
        /// Example: Level 3 with SingleLevelWidth 12 gives LevelWidth 36. Without a track the
        /// previous value is kept.
        /// </summary>
        private void SetLevelWidth() {
            if (Track != null) {
                LevelWidth = Track.Level * SingleLevelWidth;
            }
        }


        /// <summary>
        /// Only runs with a track, so after Track becomes null CanBeDragged keeps its last value.
        /// </summary>
        private void UpdateCanBeDragged() {
            if (Track != null) {
                CanBeDragged = Track.CanBeModified;
            }
        }

        #region MeasurementTree-Manager methods

        /// <summary>
        /// The new child inherits the current detail level, values per pixel and colors. Its
        /// StartingDragDrop subscription stamps ParentTrack for later moves. SetHeight afterwards
        /// gives it its Height.
        /// </summary>
        private void AddDataElement(DataElement element) {
            DataElementVM viewElement = new DataElementVM(element, TrackDetailLevel);
            viewElement.ValuesPerPixel = ValuesPerPixel;
            viewElement.CopyColors(this);
            viewElement.StartingDragDrop += ElementVM_StartingDragDrop;
            DataElements.Add(viewElement);
            SetHeight();
        }

        /// <summary>
        /// Finds the child by reference to its element. If none matches, nothing is removed but the
        /// height is still recomputed. The child is unsubscribed and removed before it is disposed.
        /// </summary>
        private void RemoveDataElement(DataElement element) {
            DataElementVM vm = DataElements.FirstOrDefault(x => x.Element == element);
            if (vm != null) {
                vm.StartingDragDrop -= ElementVM_StartingDragDrop;
                DataElements.Remove(vm);
                vm.Dispose();
            }
            SetHeight();
        }

        /// <summary>
        /// The lambdas read Track when they execute, not when they are created, so they follow
        /// later Track changes.
        /// </summary>
        private void InitCommands() {
            DeleteCommand = new RelayCommand(x => {
                if (Track != null) {
                    Track.Delete();
                }
            });

            // A no-op unless the current track is a ContainerTrack.
            ManualAddSingleCommand = new RelayCommand(x => {
                if (Track != null && Track is ContainerTrack) {
                    ((ContainerTrack)Track).AddSingleSub();
                }
            });

            ManualAddContainerCommand = new RelayCommand(x => {
                if (Track != null && Track is ContainerTrack) {
                    ((ContainerTrack)Track).AddContainerSub();
                }
            });

            ManualAddArrayCommand = new RelayCommand(x => {
            });
        }

        #region Container Drag Drop

        /// <summary>
        /// Accepts three payload kinds in order: a Variable list, a DataElement, then Text. The
        /// Text path parses once and writes both the SymbolInfoCollection and the Variable list
        /// back into the data object, so later DragOver calls take the first branch and skip
        /// parsing. The final answer comes from Track.Compatible.
        /// </summary>
        private Boolean CheckContainerDropPossible(DragEventArgs e) {
            List<Variable> variables = null;
            if (e.Data.GetDataPresent(typeof(Variable))) {
                variables = e.Data.GetData(typeof(Variable)) as List<Variable>;
            } else if (e.Data.GetDataPresent(typeof(DataElement))) {
                DataElement element = e.Data.GetData(typeof(DataElement)) as DataElement;
                if (element != null) {
                    // A container track refuses a data element with more than one variable, and a
                    // track named "TimeLines" refuses data elements altogether.
                    if (Track is ContainerTrack) {
                        if (element.Variables.Count > 1) {
                            return false;
                        }
                        if (Track.Name == "TimeLines") {
                            return false;
                        }
                    }
                    variables = element.Variables.ToList();
                }
            } else if (e.Data.GetDataPresent("Text")) {
                SymbolInfoCollection symbols = null;
                if (e.Data.GetDataPresent(typeof(SymbolInfoCollection))) {
                    symbols = e.Data.GetData(typeof(SymbolInfoCollection)) as SymbolInfoCollection;
                }

                if (symbols == null) {
                    TrackEditorHelper.ParseTBXml(e.Data.GetData("Text") as String, out symbols);
                    e.Data.SetData(typeof(SymbolInfoCollection), symbols);
                }

                variables = TrackEditorHelper.ParseVariables(symbols, true);
                e.Data.SetData(typeof(Variable), variables);
            }
            return variables != null && Track.Compatible(variables);
        }

        /// <summary>
        /// Walks the children from the highest Position down and returns the first one whose
        /// midpoint is at or left of the cursor. Example: children at 0 and 100, both 100 wide:
        /// X=160 gives the second (150&lt;=160), X=120 gives the first (50&lt;=120), X=30 gives
        /// null.
        /// </summary>
        private DataElementVM FindContainerDropPosition(Point position) {
            if (DataElements.Count > 0) {
                foreach (var x in DataElements.OrderByDescending(x => x.Position)) {
                    if (x.Position + x.Width / 2 <= position.X) {
                        return x;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copy effect with a position preview when the payload fits, otherwise no effect and a
        /// cleared preview. The event is marked handled either way.
        /// </summary>
        internal void DragEnterContainer(Point position, DragEventArgs e) {
            if (CheckContainerDropPossible(e)) {
                e.Effects = DragDropEffects.Copy;
                RaiseUpdateDropPreview(position);
            } else {
                e.Effects = DragDropEffects.None;
                RaiseUpdateDropPreview(true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same decision as DragEnterContainer, repeated on every move of the cursor.
        /// </summary>
        internal void DragOverContainer(Point position, DragEventArgs e) {
            if (CheckContainerDropPossible(e)) {
                e.Effects = DragDropEffects.Copy;
                RaiseUpdateDropPreview(position);
            } else {
                e.Effects = DragDropEffects.None;
                RaiseUpdateDropPreview(true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The preview is cleared before acting. A DataElement payload is a move; anything else is
        /// built from the Text payload. The element found at the drop point becomes the previous
        /// element, or null when the cursor is left of every midpoint.
        /// </summary>
        internal void DropContainer(Point position, DragEventArgs e) {
            RaiseUpdateDropPreview(true);
            DataElementVM at = FindContainerDropPosition(position);
            if (e.Data.GetDataPresent(typeof(DataElement))) {
                MoveDataElement(e, at?.Element as DataElement);
            } else {
                CreateDataElement(e, at?.Element as DataElement);
            }
            e.Handled = true;
        }

        internal void DragLeaveContainer() {
            RaiseUpdateDropPreview(true);
        }

        #endregion

        #region DropPreview

        /// <summary>
        /// Clears or resets the preview without a position; the first flag reports whether the
        /// track is a container.
        /// </summary>
        private void RaiseUpdateDropPreview(Boolean clear) {
            DropPreviewEventArgs args = new DropPreviewEventArgs(this, Track is ContainerTrack, false, null, clear);
            UpdateDropPreview?.Invoke(this, args);
        }

        /// <summary>
        /// Passes the child the drop would follow so the view can draw the insert marker.
        /// </summary>
        private void RaiseUpdateDropPreview(Point position) {
            var at = FindContainerDropPosition(position);
            DropPreviewEventArgs args = new DropPreviewEventArgs(this, Track is ContainerTrack, false, at, false);
            UpdateDropPreview?.Invoke(this, args);
        }

        /// <summary>
        /// Preview for inserting a whole track into this container.
        /// </summary>
        private void RaiseUpdateDropPreviewInsert() {
            DropPreviewEventArgs args = new DropPreviewEventArgs(this, true, false, null, false);
            UpdateDropPreview?.Invoke(this, args);
        }

        /// <summary>
        /// Preview for moving a track next to this one.
        /// </summary>
        private void RaiseUpdateDropPreviewMove() {
            DropPreviewEventArgs args = new DropPreviewEventArgs(this, false, true, null, false);
            UpdateDropPreview?.Invoke(this, args);
        }

        #endregion

        /// <summary>
        /// Holding Control during the drop sets merge.
        /// </summary>
        protected virtual void CreateDataElement(DragEventArgs e, DataElement previous) {
            Boolean merge = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
            CreateDataElement(e.Data.GetData("Text") as String, merge, previous);
        }

        /// <summary>
        /// Parses the dropped XML text into symbols and inserts them.
        /// </summary>
        protected virtual void CreateDataElement(String xml, Boolean merge, DataElement previous) {
            SymbolInfoCollection symbols;
            TrackEditorHelper.ParseTBXml(xml, out symbols);

            CreateDataElement(symbols, merge, previous);
        }

        /// <summary>
        /// Silently skipped when there is no track.
        /// </summary>
        protected void CreateDataElement(SymbolInfoCollection symbols, Boolean merge, DataElement previous) {
            if (Track != null) {
                Track.InsertDataElement(symbols, merge, previous);
            }

        }

        /// <summary>
        /// Needs the ParentTrack entry stamped by ElementVM_StartingDragDrop. Within the same track
        /// the element is reordered after previous. Into another non-container track it must pass
        /// Compatible. Into a container it is wrapped in a new sub-track, and previous is not used.
        /// In every branch UpdateTarget runs before the element leaves its source.
        /// </summary>
        protected void MoveDataElement(DragEventArgs e, DataElement previous) {
            DataElement element = e.Data.GetData(typeof(DataElement)) as DataElement;
            if (element != null && e.Data.GetDataPresent("ParentTrack")) {
                BaseTrack source = e.Data.GetData("ParentTrack") as BaseTrack;
                if (source != null && Track != null) {
                    if (source != Track) {
                        if (Track is ContainerTrack container) {
                            // A single non-container variable becomes a SingleTrack named by the
                            // variable's ShortName.
                            if (element.Variables.Count == 1 && !(element.Variables[0] is ContainerVariable)) {
                                Track.UpdateTarget(element);
                                SingleTrack s = new SingleTrack(element.Variables[0].ShortName);
                                source.RemoveDataElement(element);
                                s.AddDataElement(element);
                                ((ContainerTrack)Track).AddTrack(s);
                                return;
                            } else if (element.Variables.Count >= 1 && container.ContainerType == ContainerTypes.Struct) {
                                // For a struct container, the element's variables are cloned into
                                // a MultiTrack named by FindParentName. Drops that match neither
                                // container case do nothing.
                                Track.UpdateTarget(element);
                                MultiTrack m = new MultiTrack(element.Variables.Select(x => x.Clone() as Variable), TrackEditorHelper.FindParentName(element));
                                source.RemoveDataElement(element);
                                m.AddDataElement(element);
                                ((ContainerTrack)Track).AddTrack(m);
                                return;
                            }

                        } else {
                            // Incompatible elements are left where they were.
                            if (Track.Compatible(element)) {
                                Track.UpdateTarget(element);
                                source.RemoveDataElement(element);
                                Track.InsertDataElement(element, previous);
                                return;
                            }
                        }
                    } else {
                        Track.UpdateTarget(element);
                        Track.MoveDataElement(element, previous);
                    }
                }
            }
        }

        #endregion

        #region Timeline Drag Drop

        private void RaiseMoveTrack(MoveTrackEventArgs args) {
            MoveTrack?.Invoke(this, args);
        }

        private void RaiseAddTrackPossible(AddTrackPossibleEventArgs args) {
            AddTrackPossible?.Invoke(this, args);
        }

        private void RaiseDisableTimeLineUpdates() {
            DisableTimeLineUpdates?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseEnableTimeLineUpdates() {
            EnableTimeLineUpdates?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns 0 when no drop is possible, 1 to insert into this container, and 2 to move
        /// beside this track, as approved by an AddTrackPossible handler. Tracks that cannot be
        /// modified, or that report containing this track, are refused.
        /// </summary>
        private Int32 CheckTreeDropPossible(DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(BaseTrack))) {
                BaseTrack newTrack = e.Data.GetData(typeof(BaseTrack)) as BaseTrack;
                if (newTrack != null && newTrack.CanBeModified && !newTrack.Contains(Track, true)) {
                    if (Track is ContainerTrack container) {
                        if (container.Compatible(newTrack)) {
                            return 1;
                        }
                    } else {
                        var args = new AddTrackPossibleEventArgs(newTrack, Track);
                        RaiseAddTrackPossible(args);
                        if (args.Possible) {
                            return 2;
                        } else {
                            return 0;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Any nonzero result gives a Move effect, with an insert preview for 1 and a move preview
        /// for 2.
        /// </summary>
        internal void DragEnterTree(Point position, DragEventArgs e) {
            Int32 result = CheckTreeDropPossible(e);
            if (result != 0) {
                e.Effects = DragDropEffects.Move;
                if (result == 1) {
                    RaiseUpdateDropPreviewInsert();
                } else {
                    RaiseUpdateDropPreviewMove();
                }
            } else {
                e.Effects = DragDropEffects.None;
                RaiseUpdateDropPreview(true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Repeats the DragEnterTree decision on every drag-over event.
        /// </summary>
        internal void DragOverTree(Point position, DragEventArgs e) {
            Int32 result = CheckTreeDropPossible(e);
            if (result != 0) {
                e.Effects = DragDropEffects.Move;
                if (result == 1) {
                    RaiseUpdateDropPreviewInsert();
                } else {
                    RaiseUpdateDropPreviewMove();
                }
            } else {
                e.Effects = DragDropEffects.None;
                RaiseUpdateDropPreview(true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Repeats the checks and also refuses dropping the track onto itself. A container moves an
        /// existing direct sub-track to index 0. Otherwise the dragged track is deleted from its
        /// old place, inserted at index 0, and its targets are updated.
        /// </summary>
        internal void DropTree(Point position, DragEventArgs e) {
            RaiseDisableTimeLineUpdates();
            try {
                if (e.Data.GetDataPresent(typeof(BaseTrack))) {
                    BaseTrack newTrack = e.Data.GetData(typeof(BaseTrack)) as BaseTrack;
                    if (newTrack != null && newTrack.CanBeModified && newTrack != Track && !newTrack.Contains(Track, true)) {
                        if (Track is ContainerTrack container) {
                            if (container.Compatible(newTrack)) {
                                if (container.SubTracks.Contains(newTrack)) {
                                    container.MoveTrack(newTrack, 0);
                                } else {
                                    newTrack.Delete();
                                    container.InsertTrack(newTrack, 0);
                                    newTrack.UpdateTargets();
                                }
                            }
                        } else {
                            var args = new MoveTrackEventArgs(newTrack, Track);
                            RaiseMoveTrack(args);
                        }
                    }
                }
            } finally {
                RaiseEnableTimeLineUpdates();
                RaiseUpdateDropPreview(true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears any preview left from DragEnterTree or DragOverTree.
        /// </summary>
        internal void DragLeaveTree() {
            RaiseUpdateDropPreview(true);
        }

        #endregion

        #region Manual add helpers

        /// <summary>
        /// Table: an array container allows Single for SinglePrimitive, Container for
        /// MultiPrimitive, SingleStruct or MultiStruct, and nothing otherwise. Other containers
        /// allow both. Non-container, unmodifiable or array-element tracks allow None.
        /// </summary>
        private void UpdateCanManualAdd() {
            if (Track != null) {
                var newTracks = AddableTracks.None;
                if (Track is ContainerTrack container && Track.CanBeModified && !Track.IsArrayElement) {
                    if (container.ContainerType == ContainerTypes.Array) {
                        if (container.ArrayClassification == ArrayClass.SinglePrimitive) {
                            newTracks = AddableTracks.Single;
                        } else if (container.ArrayClassification == ArrayClass.MultiPrimitive || container.ArrayClassification == ArrayClass.SingleStruct || container.ArrayClassification == ArrayClass.MultiStruct) {
                            newTracks = AddableTracks.Container;
                        }
                    } else {
                        newTracks = AddableTracks.Container | AddableTracks.Single;
                    }
                }
                ManualAddAvailable = newTracks;
            }
        }

        #endregion

        /// <summary>
        /// Stamps this track as the drag payload only if it can be modified and no track has been
        /// set yet, so an earlier stamp is kept.
        /// </summary>
        public void BeginDragDrop(DataObject data) {
            if (Track != null && Track.CanBeModified && !data.GetDataPresent(typeof(BaseTrack))) {
                data.SetData(typeof(BaseTrack), Track);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Pushes the current colors to every child and to the properties view model.
        /// </summary>
        protected override void UpdateColors() {
            if (DataElements != null) {
                foreach (var x in DataElements) {
                    x.CopyColors(this);
                }
            }

            if (PropertiesVm != null) {
                PropertiesVm.CopyColors(this);
            }
        }

        /// <summary>
        /// IsDisposed makes repeated calls no-ops. Setting Track to null runs OnBeforeTrackChanged,
        /// which unsubscribes from the track, disposes the children and disposes the properties
        /// view model.
        /// </summary>
        protected override void Dispose(Boolean disposing) {
            if (!IsDisposed) {
                base.Dispose(disposing);
                if (disposing) {
                    Track = null;
                    DeleteCommand = null;
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Mirrors Add and Remove by element reference. OfType skips entries that are not
        /// DataElement. Reset empties the child list.
        /// </summary>
        private void DataElements_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                foreach (DataElement element in e.NewItems.OfType<DataElement>()) {
                    AddDataElement(element);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove) {
                foreach (DataElement element in e.OldItems.OfType<DataElement>()) {
                    RemoveDataElement(element);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset) {
                foreach (var e2 in DataElements.ToArray()) {
                    DataElements.Remove(e2);
                }
            }
        }

        /// <summary>
        /// A level change on the track recomputes the indentation width.
        /// </summary>
        private void Track_LevelChanged(Object sender, EventArgs e) {
            SetLevelWidth();
        }

        /// <summary>
        /// A new array classification can change which sub-track kinds may be added.
        /// </summary>
        private void Track_ArrayClassificationChanged(Object sender, EventArgs e) {
            UpdateCanManualAdd();
        }

        /// <summary>
        /// Modifiability affects both dragging and manual adding, so both are recomputed.
        /// </summary>
        private void Track_CanBeModifiedChanged(Object sender, EventArgs e) {
            UpdateCanBeDragged();
            UpdateCanManualAdd();
        }

        /// <summary>
        /// Records the owning track when a child starts a drag, keeping any value already set.
        /// MoveDataElement uses it to find the source track.
        /// </summary>
        private void ElementVM_StartingDragDrop(Object sender, DataObject e) {
            if (!e.GetDataPresent("ParentTrack") && Track != null) {
                e.SetData("ParentTrack", Track);
            }
        }

        #endregion

    }
}
