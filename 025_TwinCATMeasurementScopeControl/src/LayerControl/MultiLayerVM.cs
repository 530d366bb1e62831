/*
 * Keeps a list of per-layer view models in step with the layers of one selected chart, for a layer
 * tool window. Selecting a chart fills Layers with the chart's settings model first, then one
 * settings view model per ChartLayer or EchoChartLayerCollection. It then subscribes to the
 * chart's content events, so layers added to or removed from the chart later are added to or
 * removed from the list. Layer view models raise Remove and EchoSettingChanged; the handlers
 * change only the chart, and the chart's events then update the list. CanAddLayer is recomputed
 * from the license state and the chart's layers. Drag-and-drop commands take arrays of channel
 * GUIDs and create a reference layer on the selected chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API.Model;
namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class MultiLayerVM : VSToolWindowModelBase
    {
        #region Fields
        /// <summary>
        /// Used to build new settings view models and, on drag and drop, to search every chart of
        /// the project for channels; set to null on dispose.
        /// </summary>
        protected ScopeProjectBase scopeProject;
        private Chart _SelectedChart;
        /// <summary>
        /// After a chart is selected, the chart's own settings view model sits at index 0, followed
        /// by one entry per layer.
        /// </summary>
        private ObservableCollection<SingleLayerVM> _Layers;
        private bool _CanAddLayer;
        private ICommand _AddLayer;
        private ICommand _ReorderLayer;
        private ICommand _ObjectDragDropCommand;
        private ICommand _ObjectDragOverCommand;
        private ICommand _ObjectDragEnterCommand;
        #endregion


        #region Constructors

        /// <summary>
        /// Layers is created here so it is never null, even before a chart is selected; the other
        /// constructor chains to this one for that reason.
        /// </summary>
        public MultiLayerVM(ScopeProjectBase scopeProject)
        {
            this.scopeProject = scopeProject;
            Layers = new ObservableCollection<SingleLayerVM>();
        }

        public MultiLayerVM(ScopeProjectBase scopeProject, Chart chart) : this(scopeProject)
        {
            SelectedChart = chart;
        }
        #endregion


        #region Chart
        /// <summary>
        /// The old chart is torn down before the field is overwritten, because the teardown reads
        /// SelectedChart to unsubscribe from it. Assigning the chart already selected does nothing,
        /// so handlers are never attached twice.
        /// </summary>
        public Chart SelectedChart
        {
            get { return _SelectedChart; }
            set
            {
                if (_SelectedChart != value)
                {
                    if (_SelectedChart != null)
                    {
                        OnBeforeSelectedChartChange();
                    }
                    _SelectedChart = value;
                    OnSelectedChartChanged();
                }
            }
        }

        /// <summary>
        /// Only detaches handlers and clears the list; the layer view models are not disposed. They
        /// stay stored on each layer's LayerWindowModel, and AddChartLayer or AddEchoChartLayer
        /// reuse them if the chart is selected again. That is why the handlers must be removed
        /// here, or a reused view model would call them twice.
        /// </summary>
        private void OnBeforeSelectedChartChange()
        {
            foreach (SingleLayerVM singleLayerVM in Layers)
            {
                if (singleLayerVM is ChartLayerSettingsVM chartLayerSettingsVM)
                {
                    chartLayerSettingsVM.Remove -= ChartLayerSettingsVM_Remove;
                    chartLayerSettingsVM.EchoSettingChanged -= ChartLayerSettingsVM_EchoSettingChanged;
                }
                else if (singleLayerVM is EchoLayerSettingsVM echoLayerSettingsVM)
                {
                    echoLayerSettingsVM.Remove -= ChartLayerSettingsVM_Remove;
                    echoLayerSettingsVM.EchoSettingChanged -= ChartLayerSettingsVM_EchoSettingChanged;
                }
            }
            Layers.Clear();
            SelectedChart.MemberContentChanged -= SelectedChart_MemberContentChanged;
            SelectedChart.SubMemberContentChanged -= SelectedChart_SubMemberContentChanged;
        }

        private void OnSelectedChartChanged()
        {
            // Raised for every new value, including null, before the list is rebuilt.
            RaisePropertyChanged(nameof(SelectedChart));
            if (SelectedChart != null)
            {
                // The settings model is created lazily and stored on the chart, so selecting the
                // chart again reuses the same instance.
                if (SelectedChart.ChartSettingsModel == null)
                {
                    SelectedChart.ChartSettingsModel = new ChartSettingsVM(SelectedChart, scopeProject);
                }
                // The chart settings entry gets no Remove or EchoSettingChanged handler, so it
                // cannot be removed or converted through this list.
                AddSingleLayer(SelectedChart.ChartSettingsModel as SingleLayerVM);
                foreach (ChartLayerBase chartLayerBase in SelectedChart.GetSubMember<ChartLayerBase>())
                {
                    if (chartLayerBase is ChartLayer chartLayer)
                    {
                        AddChartLayer(chartLayer);
                    }
                    else if (chartLayerBase is EchoChartLayerCollection echoChartLayerCollection)
                    {
                        AddEchoChartLayer(echoChartLayerCollection);
                    }
                }
                // Subscribed only after the initial fill, so the existing layers are not added a
                // second time by events.
                SelectedChart.MemberContentChanged += SelectedChart_MemberContentChanged;
                SelectedChart.SubMemberContentChanged += SelectedChart_SubMemberContentChanged;
                RefreshCanAddChartLayer();
                // Layers added above received the license state held before this line; the new
                // chart's state is read only here.
                LayerControlLicenseState = SelectedChart.GetLayerLicenseState();
            }
        }
        #endregion


        #region LayerItems
        public ObservableCollection<SingleLayerVM> Layers
        {
            get { return _Layers; }
            set
            {
                if (_Layers != value)
                {
                    _Layers = value;
                    OnLayersChanged();
                }
            }
        }

        private void OnLayersChanged()
        {
            RaisePropertyChanged(nameof(Layers));
        }

        public bool CanAddLayer
        {
            get { return _CanAddLayer; }
            set
            {
                if (_CanAddLayer != value)
                {
                    _CanAddLayer = value;
                    OnCanAddLayerChanged();
                }
            }
        }

        private void OnCanAddLayerChanged()
        {
            RaisePropertyChanged(nameof(CanAddLayer));
        }
        #endregion


        #region Overrides
        /// <summary>
        /// Yields the layer view models as children, or nothing when Layers is null.
        /// </summary>
        protected override IEnumerable<VSToolWindowModelBase> GetSubMember()
        {
            if (Layers != null)
            {
                foreach (SingleLayerVM singleLayerVM in Layers)
                {
                    yield return singleLayerVM;
                }
            }
        }

        /// <summary>
        /// Setting SelectedChart to null runs the teardown (unsubscribe, clear the list) while
        /// scopeProject is still set; only then is the project reference dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    SelectedChart = null;
                    scopeProject = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CanAddLayer depends on the license state, so it is recomputed after the new state is
        /// pushed to each layer.
        /// </summary>
        protected override void OnLayerControlLicenseStateChanged()
        {
            base.OnLayerControlLicenseStateChanged();
            if (Layers != null)
            {
                foreach (SingleLayerVM singleLayerVM in Layers)
                {
                    singleLayerVM.LayerControlLicenseState = LayerControlLicenseState;
                }
            }
            RefreshCanAddChartLayer();
        }
        #endregion


        #region Layer
        /// <summary>
        /// The layer takes the current license state before it appears in the list.
        /// </summary>
        void AddSingleLayer(SingleLayerVM newSingleLayer)
        {
            newSingleLayer.LayerControlLicenseState = LayerControlLicenseState;
            Layers.Add(newSingleLayer);
        }

        /// <summary>
        /// A view model already stored on the layer is reused. A new one is created only when
        /// LayerWindowModel is null or of another type, and it is stored back on the layer.
        /// </summary>
        void AddChartLayer(ChartLayer chartLayer)
        {
            if (!(chartLayer.LayerWindowModel is ChartLayerSettingsVM))
            {
                chartLayer.LayerWindowModel = new ChartLayerSettingsVM(chartLayer, scopeProject, SelectedChart);
            }
            if (chartLayer.LayerWindowModel is ChartLayerSettingsVM chartLayerSettingsVM)
            {
                chartLayerSettingsVM.Remove += ChartLayerSettingsVM_Remove;
                chartLayerSettingsVM.EchoSettingChanged += ChartLayerSettingsVM_EchoSettingChanged;
                AddSingleLayer(chartLayerSettingsVM);
            }
            RefreshCanAddChartLayer();
        }

        void AddEchoChartLayer(EchoChartLayerCollection echoChartLayer)
        {
            if (!(echoChartLayer.LayerWindowModel is EchoLayerSettingsVM))
            {
                echoChartLayer.LayerWindowModel = new EchoLayerSettingsVM(echoChartLayer, scopeProject, SelectedChart);
            }
            if (echoChartLayer.LayerWindowModel is EchoLayerSettingsVM echoLayerSettingsVM)
            {
                echoLayerSettingsVM.Remove += ChartLayerSettingsVM_Remove;
                echoLayerSettingsVM.EchoSettingChanged += ChartLayerSettingsVM_EchoSettingChanged;
                AddSingleLayer(echoLayerSettingsVM);
            }
            RefreshCanAddChartLayer();
        }

        /// <summary>
        /// Converts a layer between a normal and an echo layer when its Echo_Value no longer
        /// matches its kind. The old layer is removed from the chart and a new one of the other
        /// kind is added with the same SortPriority, so its position is kept. Both steps raise
        /// MemberContentChanged, which drops the old view model and adds the new one. Example: a
        /// ChartLayer with SortPriority 3 whose Echo_Value becomes true is replaced by an
        /// EchoChartLayerCollection with SortPriority 3.
        /// </summary>
        private void ChartLayerSettingsVM_EchoSettingChanged(object sender, EventArgs e)
        {
            if (sender is SingleLayerVM singleLayerVM)
            {
                if (singleLayerVM.RelatedMember is ChartLayerBase chartLayerBase && SelectedChart != null)
                {
                    // Read before RemoveMember, while the old layer is still at hand.
                    int currentSortPriority = chartLayerBase.SortPriority;
                    if (singleLayerVM.Echo_Value)
                    {
                        if (chartLayerBase is ChartLayer)
                        {
                            SelectedChart.RemoveMember(chartLayerBase);
                            CreateNewEchoChartLayer(currentSortPriority);
                        }
                    }
                    else
                    {
                        if (chartLayerBase is EchoChartLayerCollection)
                        {
                            SelectedChart.RemoveMember(chartLayerBase);
                            CreateNewChartLayer(currentSortPriority);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are detached before Dispose, so a disposed view model no longer reaches this
        /// class; then it leaves the list.
        /// </summary>
        private void RemoveChartLayer(ChartLayerSettingsVM chartLayerSettingsVM)
        {
            if (chartLayerSettingsVM != null)
            {
                chartLayerSettingsVM.Remove -= ChartLayerSettingsVM_Remove;
                chartLayerSettingsVM.EchoSettingChanged -= ChartLayerSettingsVM_EchoSettingChanged;
                chartLayerSettingsVM.Dispose();
                Layers.Remove(chartLayerSettingsVM);
                RefreshCanAddChartLayer();
            }
        }

        private void RemoveEchoChartLayer(EchoLayerSettingsVM echoChartLayerSettingsVM)
        {
            if (echoChartLayerSettingsVM != null)
            {
                echoChartLayerSettingsVM.Remove -= ChartLayerSettingsVM_Remove;
                echoChartLayerSettingsVM.EchoSettingChanged -= ChartLayerSettingsVM_EchoSettingChanged;
                echoChartLayerSettingsVM.Dispose();
                Layers.Remove(echoChartLayerSettingsVM);
                RefreshCanAddChartLayer();
            }
        }

        /// <summary>
        /// With license None, a layer can be added only while GetChartLayers returns nothing, so
        /// one ChartLayer already present gives false. With Full, adding is always allowed. Any
        /// other state, or no selected chart, gives false.
        /// </summary>
        private void RefreshCanAddChartLayer()
        {
            if (SelectedChart != null)
            {
                switch (LayerControlLicenseState)
                {
                    case LayerLicenseState.None:
                        if (!SelectedChart.GetChartLayers().Any())
                        {
                            CanAddLayer = true;
                            return;
                        }
                        break;
                    case LayerLicenseState.Full:
                        CanAddLayer = true;
                        return;
                    default:
                        break;
                }
            }
            CanAddLayer = false;
        }

        /// <summary>
        /// Leaves Layers alone: removing the member from the chart raises MemberContentChanged,
        /// whose handler removes and disposes the view model.
        /// </summary>
        private void ChartLayerSettingsVM_Remove(object sender, EventArgs e)
        {
            if (sender is SingleLayerVM singleLayerVM)
            {
                if (singleLayerVM.RelatedMember is ChartLayerBase chartLayerBase && SelectedChart != null)
                {
                    SelectedChart.RemoveMember(chartLayerBase);
                }
            }
        }

        /// <summary>
        /// Nested changes matter only when a ChartLayer is among the added or removed items, since
        /// only then can the layer count used by RefreshCanAddChartLayer change.
        /// </summary>
        private void SelectedChart_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            if (e.Added != null && e.Added.OfType<ChartLayer>().Any() || e.Removed != null && e.Removed.OfType<ChartLayer>().Any())
            {
                RefreshCanAddChartLayer();
            }
        }

        /// <summary>
        /// Layers added to the chart get their view models here, whether they come from this class
        /// or from elsewhere. For removed layers, the view model is found through LayerWindowModel;
        /// layers without one are skipped.
        /// </summary>
        private void SelectedChart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (ChartLayerBase chartLayerBase in e.Added.OfType<ChartLayerBase>())
                {
                    if (chartLayerBase is ChartLayer chartLayer)
                    {
                        AddChartLayer(chartLayer);
                    }
                    else if (chartLayerBase is EchoChartLayerCollection echoChartLayerCollection)
                    {
                        AddEchoChartLayer(echoChartLayerCollection);
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (ChartLayerBase chartLayerBase2 in e.Removed.OfType<ChartLayerBase>())
                {
                    if (chartLayerBase2.LayerWindowModel != null)
                    {
                        VSToolWindowModelBase layerWindowModel = chartLayerBase2.LayerWindowModel;
                        if (layerWindowModel is ChartLayerSettingsVM settingsVM)
                        {
                            RemoveChartLayer(settingsVM);
                        }
                        else if (layerWindowModel is EchoLayerSettingsVM echoLayerSettingsVM)
                        {
                            RemoveEchoChartLayer(echoLayerSettingsVM);
                        }
                    }
                }
            }
        }
        #endregion


        #region AddLayer
        /// <summary>
        /// Created on first access and cached; the same pattern is used by the other commands.
        /// </summary>
        public ICommand AddLayer
        {
            get { return _AddLayer ?? (_AddLayer = new RelayCommand(OnAddLayer)); }
        }

        private void OnAddLayer(object args)
        {
            CreateNewChartLayer();
        }

        /// <summary>
        /// int.MaxValue means that no priority was given; the new layer's default SortPriority is
        /// then kept. The data collector is attached before the layer is added to the chart, so the
        /// layer is complete when the chart's content event reaches
        /// SelectedChart_MemberContentChanged.
        /// </summary>
        private void CreateNewChartLayer(int reusedSortPriority = int.MaxValue)
        {
            if (SelectedChart != null)
            {
                ChartLayer chartLayer = new ChartLayer();
                // The collector is anchored at the chart's current PositionAbsolute and uses
                // TimeRefreshMode.NoTime.
                RepeatDataCollector dataCollector = new RepeatDataCollector()
                {
                    AnchorTimestamp = SelectedChart.PositionAbsolute,
                    TimeRefreshMode = TimeRefreshMode.NoTime
                };
                if (reusedSortPriority < int.MaxValue)
                {
                    chartLayer.SortPriority = reusedSortPriority;
                }
                chartLayer.AddMember(dataCollector);
                SelectedChart.AddMember(chartLayer);
            }
        }

        /// <summary>
        /// Reached only from the echo toggle. It uses the same int.MaxValue rule for keeping the
        /// default SortPriority.
        /// </summary>
        private void CreateNewEchoChartLayer(int reusedSortPriority = int.MaxValue)
        {
            if (SelectedChart != null)
            {
                var echoChartLayerCollection = new EchoChartLayerCollection()
                {
                    DurationLength = 10000000
                };
                if (reusedSortPriority < int.MaxValue)
                {
                    echoChartLayerCollection.SortPriority = reusedSortPriority;
                }
                SelectedChart.AddMember(echoChartLayerCollection);
            }
        }
        #endregion


        #region ReorderLayer
        public ICommand ReorderLayer
        {
            get { return _ReorderLayer ?? (_ReorderLayer = new RelayCommand(OnReorderLayer)); }
        }

        private void OnReorderLayer(object args)
        {
            if (SelectedChart != null)
            {
                SelectedChart.ReorderLayers();
            }
        }
        #endregion


        #region CreateChartRefLayer
        public ICommand ObjectDragDropCommand
        {
            get { return _ObjectDragDropCommand ?? (_ObjectDragDropCommand = new RelayCommand(OnObjectDragDropCommand)); }
        }

        /// <summary>
        /// Acts only with a Full license and a payload stored under "GUIDS" as a Guid[]. For each
        /// chart in the project, it collects the channels under the chart's axis groups whose Guid
        /// is in the dragged array; charts with no match are left out. The reference layer is
        /// created only when at least one chart matched. Any exception ends the drop without a
        /// message.
        /// </summary>
        private void OnObjectDragDropCommand(object args)
        {
            if (LayerControlLicenseState == LayerLicenseState.Full)
            {
                try
                {
                    if (SelectedChart != null)
                    {
                        if (args is System.Windows.DragEventArgs dragEvent && dragEvent != null)
                        {
                            if (dragEvent.Data.GetDataPresent("GUIDS"))
                            {
                                object currentObject = dragEvent.Data.GetData("GUIDS");
                                if (currentObject is Guid[] draggedChannelGUIDs)
                                {
                                    var channelsPerChart = new Dictionary<Chart, List<Channel>>();
                                    foreach (Chart currentChart in scopeProject.GetSubMember<Chart>())
                                    {
                                        List<Channel> tmpChannelList = currentChart.GetSubMember<AxisGroup>()
                                            .GetSubMember<Channel>(x => draggedChannelGUIDs.Contains(x.Guid)).ToList();
                                        if (tmpChannelList.Count > 0)
                                        {
                                            channelsPerChart.Add(currentChart, tmpChannelList);
                                        }
                                    }
                                    if (channelsPerChart.Count > 0)
                                    {
                                        SelectedChart.CreateChartRefLayer(channelsPerChart);
                                    }
                                    // Set whenever the payload is a Guid[], even when no channel
                                    // matched and nothing was created.
                                    dragEvent.Handled = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion


        #region DragDrop Override
        public ICommand ObjectDragOverCommand
        {
            get { return _ObjectDragOverCommand ?? (_ObjectDragOverCommand = new RelayCommand(OnObjectDragOverCommand)); }
        }

        private void OnObjectDragOverCommand(object args)
        {
            if (args is System.Windows.DragEventArgs refArgs)
            {
                HandleAcquisitionDragEnter_DragOver(refArgs);
            }
        }

        public ICommand ObjectDragEnterCommand
        {
            get { return _ObjectDragEnterCommand ?? (_ObjectDragEnterCommand = new RelayCommand(OnObjectDragEnterCommand)); }
        }

        private void OnObjectDragEnterCommand(object args)
        {
            if (args is System.Windows.DragEventArgs refArgs)
            {
                HandleAcquisitionDragEnter_DragOver(refArgs);
            }
        }

        /// <summary>
        /// Shared by DragEnter and DragOver, so both show the same cursor. With a Full license, a
        /// selected chart and a matching project channel, only Link is offered, masked by what the
        /// source allows. If the source does not allow Link, Effects becomes None but the event is
        /// still marked handled. In every other case Effects is None and Handled is left unchanged.
        /// </summary>
        void HandleAcquisitionDragEnter_DragOver(System.Windows.DragEventArgs e)
        {
            try
            {
                if (LayerControlLicenseState == LayerLicenseState.Full && SelectedChart != null && ContainsProjectChannel(e))
                {
                    e.Effects = e.AllowedEffects & System.Windows.DragDropEffects.Link;
                    e.Handled = true;
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Returns true only when the payload under "GUIDS" is a Guid[] and at least one channel in
        /// any axis group of any project chart has one of those GUIDs. A null event, a missing
        /// format or another payload type returns false.
        /// </summary>
        bool ContainsProjectChannel(System.Windows.DragEventArgs e)
        {
            if (e != null && e.Data.GetDataPresent("GUIDS"))
            {
                object currentObject = e.Data.GetData("GUIDS");
                if (currentObject is Guid[] draggedChannelGUIDs)
                {
                    return scopeProject.GetSubMember<Chart, AxisGroup>().Any(x => x.Channels.Any(y => draggedChannelGUIDs.Contains(y.Guid)));
                }
            }
            return false;
        }
        #endregion
    }
}
