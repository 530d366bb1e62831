/*
 * Manages the controller filters of one inverter channel block and plots their frequency response.
 * A refresh reads filter definitions from the offline parameter list, uploads them when live
 * values are wanted, and reconciles them into the block's filter list. That list is then mirrored
 * into one FilterConfigViewModel page per filter, and the previously selected page is kept by
 * name. Each filter with coefficients is evaluated as a second-order IIR transfer function over a
 * frequency grid that is denser around the filters' characteristic frequencies, feeding the gain
 * and phase charts plus a summed curve. Connectivity, slot content, online status and the
 * add/remove commands all end in RefreshView, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Pages in PageViewModels are FilterConfigViewModel instances bound by reference to the
    /// ControllerFilter objects of the working block, so reconciling filters and pages depends on
    /// keeping those instances alive across refreshes.
    /// </summary>
    public class ControllerFilterViewModel : DMBaseWithPagesViewModel, DaldaRellerFilter
    {
        /// <summary>
        /// Index into DrvChannel.Block. It is only read in this class, so its default of 0 selects
        /// the first block.
        /// </summary>
        private int                                                        nWorkBlock;
        /// <summary>
        /// Replaced on each UpdateFiltersDefData call, cleared at the start of a compatible-type
        /// change, and exposed read-only through Parameterlist.
        /// </summary>
        private List<ParaData>                                             _parameters = new List<ParaData>();
        /// <summary>
        /// Cycle time used both to generate the filter coefficients and to evaluate their transfer
        /// functions, so both sides work with the same normalized frequency.
        /// </summary>
        private readonly double                                            Ta = 0.000001;
        /// <summary>
        /// Start of the plotted band, also passed as the lower bound of the frequency grid and of
        /// every dense window.
        /// </summary>
        private readonly double                                            lowerFrequencyLimit = 1.0;
        DMInverterChannelType                                              DrvChannel;
        private bool                                                       isOnline;
        /// <summary>
        /// Prefix handed to each new FilterConfigViewModel for naming its page.
        /// </summary>
        private string                                                     filterNameBase = "Filter ";
        /// <summary>
        /// Label of the summed series; the visibility-only plot path finds the sum series by this
        /// label, so it must stay equal to sumFilterSetLegend.Label.
        /// </summary>
        private string                                                     sumFilterName = "Sum of filters";
        private Visibility                                                 addFilterVisibility;
        private bool                                                       addFilterEnabled;
        /// <summary>
        /// Created lazily on the first valid recalculation and reused afterwards, so the user's
        /// visibility choice for the sum curve survives redraws.
        /// </summary>
        private LegendViewModel                                            sumFilterSetLegend;
        private ObservableCollection<LegendViewModel>                      legends = new ObservableCollection<LegendViewModel>();
        private ScatterViewModel                                           gainVM = new ScatterViewModel();
        private ScatterViewModel                                           phaseVM = new ScatterViewModel();
        /// <summary>
        /// Sum curve starts visible; changed through IsSumGraphVisible or the sum legend's
        /// IsGraphVisible.
        /// </summary>
        private bool                                                       isSumGraphVisible = true;

        /// <summary>
        /// Chains to the parent constructor with no parent view model.
        /// </summary>
        public ControllerFilterViewModel() : this(null)
        {
            this.Name = Strings.Torque_command_value_filter;
        }

        public ControllerFilterViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Torque_command_value_filter;

            // The commands wrap the async methods in lambdas, so RelayCommand fires them without
            // awaiting completion.
            AddFilterCommand = new RelayCommand(async p => await AddFilter());

            RemoveFilterCommand = new RelayCommand(async p =>
            {
                // Any command parameter that is not a FilterConfigViewModel is ignored; otherwise
                // the filter is removed by its Id.
                if (p is FilterConfigViewModel)
                    await RemoveFilter(((FilterConfigViewModel)p).Filter.Id);
            });
        }

        /// <summary>
        /// Sets up the channel reference and event subscriptions; nothing is subscribed when
        /// DrvLogic is null after base.Init.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvLogic != null)
            {
                // DrvChannel is only set when the tree node is an inverter channel; otherwise
                // UpdateFiltersDefData leaves the filter model untouched.
                if (idrvTree is DMInverterChannelType)
                    DrvChannel = idrvTree as DMInverterChannelType;

                DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;

                if (TcLogic != null && TcLogic.SlotsManager != null)
                    TcLogic.SlotsManager.ContentChanged += SlotsManager_ContentChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            // At the beginning of a type change the cached parameters are dropped, so the next
            // UpdateFiltersDefData call reads a fresh list.
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                if (_parameters != null)
                    _parameters.Clear();
            }
        }

        /// <summary>
        /// Only the IsDriveOnline status property is handled; the flag is stored before pages are
        /// rebuilt so the rebuilt pages see the new state.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (statusProp == "IsDriveOnline")
            {
                IsOnline = tcDMDriveStatus.IsDriveOnline;
                await RefreshFilterConfigViewModels();
            }
        }

        /// <summary>
        /// Downloads only the currently selected filter page. Returns false when the refresh is
        /// skipped, when there is no page, or when any exception occurs, which is swallowed here.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                if (CurrentPageViewModel == null)
                    return false;

                // The cast assumes the current page is a FilterConfigViewModel; any other page
                // type throws and ends in the false return.
                await ((FilterConfigViewModel)CurrentPageViewModel).Download();

                return true;
            }
            catch
            { 
            }

            return false;
        }

        /// <summary>
        /// Refreshes only for connectivity changes raised by this view's own drive reference, tree
        /// node or data object; the refresh goes through DispatchIfNecessary.
        /// </summary>
        private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                if (sender == DrvRef || sender == DrvTree || sender == DrvData)
                    await RefreshView();
            });
        }

        /// <summary>
        /// Slot content changes trigger a refresh no matter which sender raised them.
        /// </summary>
        private void SlotsManager_ContentChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                await RefreshView();
            });
        }

        /// <summary>
        /// Makes the block's filter list match the filter parameters by Id. Example: the block
        /// holds Ids 1, 3 and 4 and the parameters hold 1, 2 and 4; filter 3 is removed, filter 2
        /// is created, all three are updated from the parameters, and sorting yields 1, 2, 4.
        /// </summary>
        private async Task UpdateFiltersDefData(WhichValue wv = WhichValue.ActValue)
        {
            if (DrvChannel != null)
            {
                DMInverterChannelTypeBlock inverterChnBlock = DrvChannel.Block[nWorkBlock];

                if (inverterChnBlock != null && inverterChnBlock.Controller != null && inverterChnBlock.Controller != null && TcLogic != null)
                {
                    // According to previous logic, upload parameter from CoE only when controller tab activated. 
                    _parameters = TcLogic.GetOfflineParameterlist();

                    // Returns a dictionary keyed by filter Id; its values are the parameters
                    // uploaded for the live case.
                    var dicFiltersPara = TcLogic.GetFilterParameters(DrvTree, _parameters);

                    if (dicFiltersPara?.Count > 0)
                    {
                        // Parameters are uploaded from the drive only for actual values; for any
                        // other WhichValue the offline list is used as it stands.
                        if (wv == WhichValue.ActValue)
                        {
                            // Upload parameter for current working block
                            await TcLogic.UploadParameters(dicFiltersPara.Values.ToList(), DrvChannel.ChnId);
                        }

                        // The index advances only when nothing is removed, because Remove shifts
                        // the following filters down one slot.
                        for (int i = 0; i < inverterChnBlock.Controller.Filters.Count;)
                        {
                            ControllerFilter filter = inverterChnBlock.Controller.Filters[i];

                            if (!dicFiltersPara.Keys.Contains(filter.Id))
                            {
                                inverterChnBlock.Controller.Filters.Remove(filter);
                            }
                            else
                            {
                                i++;
                            }
                        }

                        // Existing ControllerFilter objects are updated in place rather than
                        // replaced, so pages bound to them by reference keep working.
                        foreach (var pair in dicFiltersPara)
                        {
                            ControllerFilter filter = inverterChnBlock.Controller.Filters.FirstOrDefault(f => f.Id == pair.Key);

                            if (filter == null)
                            {
                                filter = new ControllerFilter();
                                filter.Id = pair.Key;
                                inverterChnBlock.Controller.Filters.Add(filter);
                            }

                            // Every filter, whether new or existing, is updated with
                            // WhichValue.ActValue.
                            await TcLogic.UpdateModelWithPara(DrvChannel, _parameters, filter, WhichValue.ActValue);
                        }

                        // Sorting by Id fixes the order in which new pages are created later.
                        inverterChnBlock.Controller.Filters.Sort((filterA, filterB) => filterA.Id.CompareTo(filterB.Id));
                    }
                    else
                    {
                        // With no filter parameters every filter is cleared, and the page
                        // reconciliation then removes every page.
                        inverterChnBlock.Controller.Filters.Clear();
                    }
                }
            }
        }

        internal List<ParaData> Parameterlist { get { return _parameters; } }

        /// <summary>
        /// Rebuilds the pages from the filter model and then recalculates the plot. Any exception,
        /// including one from a missing channel, is reported through WriteReport and not rethrown.
        /// </summary>
        internal async Task RefreshFilterConfigViewModels(WhichValue wv = WhichValue.ActValue)
        {
            try
            {
                // The selected page is remembered by name before the model update, since the page
                // object itself may be removed.
                string selectedFilterName = string.Empty;
                if (CurrentPageViewModel != null)
                    selectedFilterName = CurrentPageViewModel.Name;

                await UpdateFiltersDefData(wv);

                var inverterChnBlock = DrvChannel.Block[nWorkBlock];

                // Removes pages whose Filter instance is no longer in the block's list, comparing
                // by reference; the index advances only when nothing is removed.
                for (int i = 0; i < this.PageViewModels.Count;)
                {
                    var fitlerConfigVM = this.PageViewModels[i] as FilterConfigViewModel;

                    if (inverterChnBlock.Controller.Filters.FirstOrDefault(f => f == fitlerConfigVM.Filter) == null)
                    {
                        this.PageViewModels.Remove(fitlerConfigVM);
                    }
                    else
                    {
                        i++;
                    }
                }

                // Pages are created only for filters without a page and appended at the end, so
                // existing pages keep their positions; each page is initialized before it is
                // added.
                foreach (var filter in inverterChnBlock.Controller.Filters)
                {
                    if (this.PageViewModels.FirstOrDefault(p => p is FilterConfigViewModel && ((FilterConfigViewModel)p).Filter == filter) == null)
                    {
                        FilterConfigViewModel filterConfigVM = new FilterConfigViewModel(this, filter, filterNameBase);
                        filterConfigVM.Init(DrvLogic, DrvTree);
                        this.PageViewModels.Add(filterConfigVM);
                    }
                }

                if (this.PageViewModels.Count == 0)
                {
                    this.CurrentPageViewModel = null;
                }
                else
                {
                    // Restores the selection by name and falls back to the first page. Example: if
                    // "Filter 3" was selected and that filter was removed, the first page becomes
                    // current.
                    var currentPage = PageViewModels.FirstOrDefault(p => p.Name.Equals(selectedFilterName));
                    this.CurrentPageViewModel = currentPage != null ? currentPage : PageViewModels.First();

                    if (this.CurrentPageViewModel is FilterConfigViewModel)
                        await ((FilterConfigViewModel)CurrentPageViewModel).RefreshView();
                }

                // The plot is fully recalculated with legends rebuilt, because filters or pages
                // may have changed.
                RefreshFilerPlot(true);
            }
            catch (Exception exc)
            {
                WriteReport(exc);
            }
        }

        /// <summary>
        /// Order matters: the base refresh runs first, then pages are rebuilt, then the add button
        /// state is computed from the new page count.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await base.RefreshView(eRequestMode);

            await RefreshFilterConfigViewModels();

            AddFilterVisibility = DrvLogic.IsAddRemoveFilterSupported(DrvData) ? Visibility.Visible : Visibility.Collapsed;
            // Adding is allowed only while pages are fewer than the supported count. Example: with
            // 4 supported filters and 4 pages the button is disabled.
            IsAddFilterEnabled = DrvLogic.IsAddRemoveFilterSupported(DrvData) && PageViewModels != null && PageViewModels.Count < DrvLogic.SupportedFilterCount(DrvData);
            IsOnline = DrvData.Status.IsDriveOnline;

            return true;
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set { SetProperty(ref isOnline, value); }
        }

        /// <summary>
        /// Derived from the page count, so it has no setter and AddFilter and RemoveFilter raise
        /// its change notification by hand.
        /// </summary>
        public bool IsFirstStep
        {
            get { return (PageViewModels == null || PageViewModels.Count == 0); }
        }

        public Visibility AddFilterVisibility
        {
            get { return addFilterVisibility; }
            set { SetProperty(ref addFilterVisibility, value); }
        }

        public bool IsAddFilterEnabled
        {
            get { return addFilterEnabled; }
            set { SetProperty(ref addFilterEnabled, value); }
        }

        public ICommand AddFilterCommand { get; private set; }

        /// <summary>
        /// Refreshes only when AddFilterSlot reports success; IsFirstStep is notified after the
        /// refresh because it depends on the rebuilt pages.
        /// </summary>
        private async Task AddFilter()
        {
            if (TcLogic != null && TcLogic.SlotsManager != null && TcLogic.AddFilterSlot(DrvTree))
            {
                await RefreshView();
                RaisePropertyChanged("IsFirstStep");
            }
        }

        public ICommand RemoveFilterCommand { get; private set; }

        /// <summary>
        /// Removes the slot for the given filter Id through the channel and, on success, refreshes
        /// like AddFilter.
        /// </summary>
        private async Task RemoveFilter(int nFilterId)
        {
            if (TcLogic != null && TcLogic.SlotsManager != null && TcLogic.RemoveFilterSlot(DrvChannel, nFilterId))
            {
                await RefreshView();
                RaisePropertyChanged("IsFirstStep");
            }
        }

        /// <summary>
        /// Builds the pages on demand when none exist yet. Returns null rather than an empty list
        /// when there are still no pages, and pages of other types appear as null entries because
        /// of the as cast.
        /// </summary>
        public async Task<List<FilterConfigViewModel>> GetFilterConfigVMs(WhichValue wv = WhichValue.ActValue)
        {
            List<FilterConfigViewModel> FilterVMs = null;
            if ((PageViewModels == null || PageViewModels.Count == 0))
            {
                await this.RefreshFilterConfigViewModels(wv);
            }
            if (PageViewModels?.Count > 0)
            {
                FilterVMs = new List<FilterConfigViewModel>();
                for (int i = 0; i < PageViewModels.Count; i++)
                {
                    FilterVMs.Add(PageViewModels[i] as FilterConfigViewModel);
                }
            }
            return FilterVMs;
        }

        public FilterConfigViewModel GetSelectedFilterConfigVM()
        {
            return CurrentPageViewModel as FilterConfigViewModel;
        }

        /// <summary>
        /// Mirrors the sum legend's IsGraphVisible into IsSumGraphVisible, whose setter then
        /// redraws without recalculating; other senders and properties are ignored.
        /// </summary>
        private void sumFilterSetLegend_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == sumFilterSetLegend)
            {
                if (e.PropertyName == "IsGraphVisible")
                    IsSumGraphVisible = sumFilterSetLegend.IsGraphVisible;
            }
        }

        /// <summary>
        /// A frequency window in Hz. It is a mutable class because range merging widens the
        /// instances in place.
        /// </summary>
        private class FrequencyRange
        {
            public double fStart;
            public double fEnd;
        }

        public ObservableCollection<LegendViewModel> Legends { get { return legends; } }

        public ScatterViewModel GainVM { get { return gainVM; } }

        public ScatterViewModel PhaseVM { get { return phaseVM; } }

        /// <summary>
        /// Always recalculates with legends rebuilt when reCal is true.
        /// </summary>
        internal void RefreshFilerPlot(bool reCal)
        {
            RefreshFilterPlotWpf(reCal, true);
        }

        public bool ShowWpfBodeplotOnly { get { return true; } }

        /// <summary>
        /// With reCal the curves, axes and legends are rebuilt from the coefficients; without it
        /// only the visibility of existing series is updated by name. With no pages nothing is
        /// touched, so the previous plot stays as it was.
        /// </summary>
        internal void RefreshFilterPlotWpf(bool reCal, bool refreshLegends)
        {
            try
            {
                if (PageViewModels != null && PageViewModels.Count > 0)
                {
                    #region Recale
                    if (reCal)
                    {
                        this.gainVM.Reset();
                        this.phaseVM.Reset();
                        // Axes index 0 is the one later passed to AddSeries and
                        // SetCartesianXYRange.
                        AxesViewModel gainAxesVM = this.gainVM.AddAxes(0, "Frequency [Hz]", "Magnitude [dB]", null, null);
                        gainAxesVM.XAxis.ValueFormat = "F0";
                        AxesViewModel phaseAxesVM = this.phaseVM.AddAxes(0, "Frequency [Hz]", "Phase [°]", null, null);
                        phaseAxesVM.XAxis.ValueFormat = "F0";

                        // Legends are cleared only when they will be rebuilt below, so a caller
                        // passing false keeps the current legend objects.
                        if (refreshLegends)
                            this.legends.Clear();

                        double fStart = lowerFrequencyLimit;    // 由于频率从0~102400Hz，设下限为1Hz。
                        double fEnd = 10000;        // 10000Hz, 
                        // MinMax must be calculated based on original filter gain (not shifted) and therefore not with the shifted phase.
                        double? minOriginalGain = null;
                        double? maxOriginalGain = null;

                        // The grid depends on the current pages' filter frequencies, so it must be
                        // built after the pages are reconciled.
                        List<double> frequencyList = GetFrequencyList(fStart, fEnd, 10000);
                        List<double> sumGainList = new List<double>();
                        List<double> sumPhaseList = new List<double>();

                        foreach (var pvm in this.PageViewModels)
                        {
                            if (pvm is FilterConfigViewModel)
                            {
                                FilterConfigViewModel filterVM = pvm as FilterConfigViewModel;
                                // Filters set to NoFilter get neither a legend nor a curve.
                                if (filterVM.Filter != null && filterVM.Filter.FilterType != ControllerFilterType.NoFilter)
                                {
                                    try
                                    {
                                        // A null coefficient set skips the filter silently, with
                                        // no legend entry.
                                        var coefficients = filterVM.Filter.GetIRRFilter2OrderCoefficientsSet(Ta, 1073741824);

                                        if (coefficients != null)
                                        {
                                            if (refreshLegends)
                                                this.legends.Add(filterVM.Legend);

                                            List<double> gainList = new List<double>();
                                            List<double> phaseList = new List<double>();

                                            for (int i = 0; i < frequencyList.Count; i++)
                                            {
                                                double f = frequencyList[i];

                                                var gain = GetFinalGainIndb(f, Ta, coefficients);
                                                if (minOriginalGain == null)
                                                    minOriginalGain = gain;
                                                else
                                                    minOriginalGain = Math.Min((double)minOriginalGain, gain);
                                                if (maxOriginalGain == null)
                                                    maxOriginalGain = gain;
                                                else
                                                    maxOriginalGain = Math.Max((double)maxOriginalGain, gain);

                                                gainList.Add(gain);

                                                var phase = GetFinalPhaseInDegree(f, Ta, coefficients);
                                                phaseList.Add(phase);

                                                // The sum lists grow with the first contributing
                                                // filter and accumulate afterwards. Gains in dB add
                                                // because cascaded magnitudes multiply: -3 dB plus
                                                // -6 dB gives -9 dB.
                                                if (sumGainList.Count < i + 1)
                                                    sumGainList.Add(gain);
                                                else
                                                    sumGainList[i] += gain;

                                                if (sumPhaseList.Count < i + 1)
                                                    sumPhaseList.Add(phase);
                                                else
                                                {
                                                    // The summed phase is wrapped by one turn. Example:
                                                    // -120° plus -100° gives -220°, stored as 140°.
                                                    double phaseSum = sumPhaseList[i] + phase;

                                                    if (phaseSum < -180)
                                                        phaseSum += 360;
                                                    else if (phaseSum > 180)
                                                        phaseSum -= 360;

                                                    sumPhaseList[i] = phaseSum;
                                                }
                                            }

                                            // After each filter the running sum is included as
                                            // well, so the gain axis covers both the single curves
                                            // and the sum curve.
                                            minOriginalGain = new double?(minOriginalGain.HasValue ? Math.Min(minOriginalGain.Value, sumGainList.Min()) : sumGainList.Min());   //取总min
                                            maxOriginalGain = new double?(maxOriginalGain.HasValue ? Math.Max(maxOriginalGain.Value, sumGainList.Max()) : sumGainList.Max());   //取总max

                                            // save single filter curve
                                            SeriesViewModel singleFilterGain = this.gainVM.AddSeries(filterVM.Name, frequencyList.ToArray(), gainList.ToArray(), 0, filterVM.LineColorBrush);
                                            // Series are named after the page, and the
                                            // visibility-only path finds them by that name, so
                                            // page names must be unique.
                                            singleFilterGain.IsLegendVisible = false;
                                            singleFilterGain.IsLineVisible = filterVM.IsGraphVisible;
                                            SeriesViewModel singleFilterPhase = this.phaseVM.AddSeries(filterVM.Name, frequencyList.ToArray(), phaseList.ToArray(), 0, filterVM.LineColorBrush);
                                            singleFilterPhase.IsLegendVisible = false;
                                            singleFilterPhase.IsLineVisible = filterVM.IsGraphVisible;
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // A failure in one filter is reported, and the remaining
                                        // filters are still plotted.
                                        WriteReport(exc);
                                    }
                                }
                            }
                        }

                        // True once at least one filter has contributed points.
                        bool hasFilterCurveValid = sumGainList.Count > 0 && sumPhaseList.Count > 0;

                        if (hasFilterCurveValid)
                        {
                            var sumGraphVisible = hasFilterCurveValid ? isSumGraphVisible : false;

                            if (this.sumFilterSetLegend == null)
                            {
                                this.sumFilterSetLegend = new LegendViewModel // 不要在foreach filter 中赋值，造成递归死循环
                                {
                                    Label = sumFilterName,
                                    LabelColor = Brushes.Black,
                                    LineThickness = 2,
                                    LineColor = Brushes.Black,
                                    IsGraphVisible = sumGraphVisible,
                                };
                                this.sumFilterSetLegend.PropertyChanged += sumFilterSetLegend_PropertyChanged;  // 不要在foreach filter 中赋值，造成递归死循环
                            }

                            if (hasFilterCurveValid && refreshLegends)
                                this.legends.Add(this.sumFilterSetLegend);

                            //draw sum curve
                            SeriesViewModel sumFilterGain = this.gainVM.AddSeries(this.sumFilterSetLegend.Label, frequencyList.ToArray(), sumGainList.ToArray(), 0, this.sumFilterSetLegend.LineColor);
                            sumFilterGain.IsLegendVisible = false;
                            sumFilterGain.IsLineVisible = sumGraphVisible;
                            sumFilterGain.LineThickness = (int)this.sumFilterSetLegend.LineThickness;

                            SeriesViewModel sumFilterPhase = this.phaseVM.AddSeries(this.sumFilterSetLegend.Label, frequencyList.ToArray(), sumPhaseList.ToArray(), 0, this.sumFilterSetLegend.LineColor);
                            sumFilterPhase.IsLegendVisible = false;
                            sumFilterPhase.IsLineVisible = sumGraphVisible;
                            sumFilterPhase.LineThickness = (int)this.sumFilterSetLegend.LineThickness;

                            // Dashed -3 dB reference line across the whole band. It shares the sum
                            // label, but it is added after the sum gain series, so the lookup by
                            // sumFilterName finds the sum curve first and this line's visibility
                            // is never toggled.
                            var limitCurve = this.gainVM.AddSeries(this.sumFilterSetLegend.Label, new double[] { fStart, fEnd }, new double[] { -3, -3 }, 0, Brushes.Gray, LineStyle.Dash, 1);
                            limitCurve.IsLegendVisible = false;
                        }

                        // 调整参考范围
                        if (minOriginalGain == null)
                            minOriginalGain = -3;
                        if (maxOriginalGain == null)
                            maxOriginalGain = 0;
                        // The third tuple item divides the span into the tick interval. Example:
                        // limits of -40 and 10 with a third item of 5 give a 10 dB interval.
                        var tupleY = MotorPlot.calcAxisLimits((double)minOriginalGain, (double)maxOriginalGain);
                        gainAxesVM.YAxis.Interval = (Math.Abs(tupleY.Item2 - tupleY.Item1)) / tupleY.Item3;
                        this.gainVM.SetCartesianXYRange(0, fStart, fEnd, tupleY.Item1, tupleY.Item2, true, false);
                        this.gainVM.RefreshView();

                        // The phase axis is fixed to ±180° with 60° ticks, giving six intervals.
                        phaseAxesVM.YAxis.Interval = 60;
                        this.phaseVM.SetCartesianXYRange(0, fStart, fEnd, -180.0, 180.0, true, false);
                        this.phaseVM.RefreshView();
                    }
                    #endregion
                    else
                    {
                        // Only visibility flags change here; curves are matched by Legend equal to
                        // the page name.
                        foreach (var pvm in this.PageViewModels)
                        {
                            if (pvm is FilterConfigViewModel)
                            {
                                FilterConfigViewModel filterConfigVM = pvm as FilterConfigViewModel;
                                var curve = this.gainVM.SeriesList.FirstOrDefault(s => s.Legend == filterConfigVM.Name);
                                if (curve != null)
                                    curve.IsLineVisible = filterConfigVM.IsGraphVisible;
                                curve = this.phaseVM.SeriesList.FirstOrDefault(s => s.Legend == filterConfigVM.Name);
                                if (curve != null)
                                    curve.IsLineVisible = filterConfigVM.IsGraphVisible;
                            }
                        }

                        SeriesViewModel sumSeriesGain = this.gainVM.SeriesList.FirstOrDefault(s => s.Legend == sumFilterName);
                        if (sumSeriesGain != null)
                            sumSeriesGain.IsLineVisible = isSumGraphVisible;

                        SeriesViewModel sumSeriesPhase = this.phaseVM.SeriesList.FirstOrDefault(s => s.Legend == sumFilterName);
                        if (sumSeriesPhase != null)
                            sumSeriesPhase.IsLineVisible = isSumGraphVisible;

                        this.phaseVM.RefreshView();
                    }
                }
            }
            catch(Exception exc)
            {
                // Plot errors are reported as errors and never propagate to the caller.
                WriteReport(exc.ToString(), ReportType.Error);
            }
        }

        /// <summary>
        /// Builds the x values from minf to maxf. Steps of fBW_Intensiv (0.01 Hz) are used inside
        /// windows around the filters' characteristic frequencies, and coarser steps elsewhere, so
        /// that about nSamples points are produced in all.
        /// </summary>
        private List<double> GetFrequencyList(double minf, double maxf, int nSamples)
        {
            List<double> frequencyList = new List<double>();

            double fBW_Intensiv = 0.01;   // 相应带宽为原先的 1/10
            double fIntensivRatio = 500;
            // Each window is 0.01 × 500 = 5 Hz wide. Example: a 1000 Hz low-pass gives the window
            // from 997.5 to 1002.5 Hz, sampled by about 500 dense points.
            double fTotalIntensive = fBW_Intensiv * fIntensivRatio;

            List<FrequencyRange> fRangeList = new List<FrequencyRange>();
            foreach (var pvm in this.PageViewModels)
            {
                if (pvm is FilterConfigViewModel)
                {
                    ControllerFilter filter = (pvm as FilterConfigViewModel).Filter;

                    if (filter != null)
                    {
                        if (filter.FilterType == ControllerFilterType.LowPass1stOrder || filter.FilterType == ControllerFilterType.LowPass2ndOrder || filter.FilterType == ControllerFilterType.Notch)
                        {
                            // Low-pass and notch filters use one focus frequency; phase-correction
                            // filters get a window around both edges.
                            FillIntensiveFrequencyList(fRangeList, filter.LowPassFrequency, minf, maxf, fTotalIntensive);
                        }
                        else if (filter.FilterType == ControllerFilterType.PhaseCorrection1stOrder || filter.FilterType == ControllerFilterType.PhaseCorrection2ndOrder)
                        {
                            FillIntensiveFrequencyList(fRangeList, filter.LowPassFrequency, minf, maxf, fTotalIntensive);
                            FillIntensiveFrequencyList(fRangeList, filter.HighPassFrequency, minf, maxf, fTotalIntensive);
                        }
                    }
                }
            }

            List<FrequencyRange> integratedRangList = new List<FrequencyRange>();

            // A single window needs no merging.
            if (fRangeList.Count == 1)
            {
                integratedRangList = fRangeList;
            }
            else if (fRangeList.Count > 1)
            {
                // Windows are sorted by start before the pass, and tmp holds the range currently
                // being carried.
                fRangeList.Sort((x, y) => x.fStart.CompareTo(y.fStart));

                FrequencyRange tmp = fRangeList.First();

                for (int i = 1; i < fRangeList.Count; i++)
                {
                    // When this condition holds, both tmp and the current window are recorded and
                    // the current window becomes tmp; otherwise tmp is widened in place, which
                    // also changes the list entry it refers to.
                    if (fRangeList[i].fEnd > tmp.fStart)// 重叠区域仅右侧才出现大于
                    {
                        // Exact duplicate bounds are not recorded twice.
                        if(integratedRangList.FirstOrDefault(r => r.fStart == tmp.fStart && r.fEnd == tmp.fEnd) == null)
                            integratedRangList.Add(new FrequencyRange { fStart = tmp.fStart, fEnd = tmp.fEnd });

                        integratedRangList.Add(new FrequencyRange { fStart = fRangeList[i].fStart, fEnd = fRangeList[i].fEnd });

                        tmp = fRangeList[i];
                    }
                    else
                    {
                        tmp.fStart = Math.Min(tmp.fStart, fRangeList[i].fStart);
                        tmp.fEnd = Math.Max(tmp.fEnd, fRangeList[i].fEnd);
                    }
                }

                // The last carried range is added unless an equal one is already recorded.
                if (integratedRangList.FirstOrDefault(r => r.fStart == tmp.fStart && r.fEnd == tmp.fEnd) == null)
                    integratedRangList.Add(new FrequencyRange { fStart = tmp.fStart, fEnd = tmp.fEnd });
            }

            double fTotalIntensiveL = 0;

            foreach (var frange in integratedRangList)
            {
                fTotalIntensiveL += (frange.fEnd - frange.fStart);
            }

            // Dense sample count. Example: two separate 5 Hz windows give 10 / 0.01 = 1000
            // samples.
            int nIntensiveSamples = (int)(fTotalIntensiveL / fBW_Intensiv);

            // A uniform grid is used when there are no windows or when dense sampling would take
            // at least 90% of the budget (9000 of 10000). Example: from 1 to 10000 Hz with 10000
            // samples the step is 0.9999 Hz.
            if ((nIntensiveSamples >= nSamples * 0.9) || nIntensiveSamples == 0)
            {
                double ff = minf;
                double deltaDot = (maxf - minf) / nSamples;
                while (ff <= maxf)
                {
                    frequencyList.Add(ff);
                    ff += deltaDot;
                }
            }
            else
            {
                // The remaining samples are spread over the remaining bandwidth. Example: one 5 Hz
                // window uses 500 samples, so the coarse step is (9999 - 5) / 9500 ≈ 1.052 Hz.
                double deltaDot = (maxf - minf - fTotalIntensiveL) / (nSamples - nIntensiveSamples);

                double f = minf;
                frequencyList.Add(f);

                // Each point is added after stepping, so the last point can exceed maxf by up to
                // one step. The window test is strict, so a coarse step may land anywhere inside a
                // window before the dense stepping begins.
                while (f <= maxf)
                {
                    if (integratedRangList.FirstOrDefault(fR => f > fR.fStart && f < fR.fEnd) != null)
                        f += fBW_Intensiv;
                    else
                        f += deltaDot;

                    frequencyList.Add(f);
                }
            }
            return frequencyList;
        }

        /// <summary>
        /// Adds a window of width fBW_Intensiv centered on the focus frequency and clipped to the
        /// minf to maxf band; a window that is empty after clipping is dropped. Example: a focus of
        /// 10000 Hz gives 9997.5 to 10000 Hz.
        /// </summary>
        private void FillIntensiveFrequencyList(List<FrequencyRange> fRangeList, double focusFrequency, double minf, double maxf, double fBW_Intensiv)
        {
            var fMin = Math.Max(focusFrequency - fBW_Intensiv / 2, minf);
            var fMax = Math.Min(focusFrequency + fBW_Intensiv / 2, maxf);

            if (fMin >= fMax)
                return;

            if (fRangeList.Count == 0)
            {
                fRangeList.Add(new FrequencyRange { fStart = fMin, fEnd = fMax });
                return;
            }

           int nMatchedRange = 0;
            foreach (var frange in fRangeList)
            {
                // An existing range is widened when either of its endpoints lies in the new
                // window. Example: the range from 997.5 to 1002.5 Hz and a focus of 1001 Hz (998.5
                // to 1003.5) merge into 997.5 to 1003.5, and because every range matched, nothing
                // is appended.
                if ((frange.fStart >= fMin && frange.fStart <= fMax) ||
                     (frange.fEnd >= fMin && frange.fEnd <= fMax))
                {
                    frange.fStart = Math.Min(frange.fStart, fMin);
                    frange.fEnd = Math.Max(frange.fEnd, fMax);
                    nMatchedRange++;
                }
            }

            if (nMatchedRange < fRangeList.Count)
            {
                fRangeList.Add(new FrequencyRange { fStart = fMin, fEnd = fMax });
            }
        }

        /// <summary>
        /// Gets the final gain in dB.
        /// </summary>
        /// <param name="f">The frequency in Hz.</param>
        /// <param name="Ta">The current cycle time.</param>
        /// <param name="coefficientsSet">The coefficients of the filter.</param>
        public double GetFinalGainIndb(double f, double Ta, IIRFilter2OrderCoefficientsSet coefficientsSet)
        {
            // the gain of such a 2 order IIR system (combination of all filters) equals: GAIN = abs(z-transformation of num / z-transformation of den)
            var coefficient = coefficientsSet.DoubleCoefficients;
            // Returns 20 × (log10|N| − log10|D|), the gain in dB. Example: |N| = 0.5 and |D| = 1
            // give about −6.02 dB.
            return 20 * (Math.Log10(this.GetGain(f, Ta, coefficient.b0, coefficient.b1, coefficient.b2)) - Math.Log10(this.GetGain(f, Ta, coefficient.a0, coefficient.a1, coefficient.a2)));
        }

        /// <summary>
        /// Gets the final phase in degrees.
        /// </summary>
        /// <param name="f">The frequency in Hz.</param>
        /// <param name="Ta">The current cycle time.</param>
        /// <param name="coefficientsSet">The coefficients of the filter.</param>
        public double GetFinalPhaseInDegree(double f, double Ta, IIRFilter2OrderCoefficientsSet coefficientsSet)
        {
            // the phase of such a 2 order IIR system (combination of all filters) equals: PHASE = phase of z-transformation of num - phase of z-transformation of den
            var coefficient = coefficientsSet.DoubleCoefficients;
            // The phase difference is not wrapped here; wrapping to ±180° happens only when phases
            // are summed in RefreshFilterPlotWpf.
            return GetPhase(f, Ta, coefficient.b0, coefficient.b1, coefficient.b2) - GetPhase(f, Ta, coefficient.a0, coefficient.a1, coefficient.a2);
        }

        /// <summary>
        /// calculate absolute transfer function of 2nd order IIR filter
        /// </summary>
        /// <param name="f">frequency in Hz</param>
        /// <param name="Ta">cycle time</param>
        private double GetGain(double f, double Ta, double c0, double c1, double c2)
        {
            // Evaluates c0 + c1·z⁻¹ + c2·z⁻² at z = e^(j·wA). Example: f = 1000 Hz and Ta = 1 µs
            // give wA ≈ 0.00628 rad; at f = 0 the magnitude is |c0 + c1 + c2|.
            double wA = 2 * Math.PI * f * Ta;
            double real = c0 + c1 * Math.Cos(wA) + c2 * Math.Cos(2 * wA);
            double imag = -(c1 * Math.Sin(wA) + c2 * Math.Sin(2 * wA));
            return Math.Sqrt(Math.Pow(real, 2) + Math.Pow(imag, 2));
        }

        /// <summary>
        /// Calculates the phase transferfunction of the 2 order IIR filter
        /// </summary>
        /// <param name="f">frequency in Hz.</param>
        /// <param name="Ta">The current cycle time.</param>
        private double GetPhase(double f, double Ta, double c0, double c1, double c2)
        {
            double wA = 2 * Math.PI * f * Ta;
            double real = c0 + c1 * Math.Cos(wA) + c2 * Math.Cos(2 * wA);
            double imag = -(c1 * Math.Sin(wA) + c2 * Math.Sin(2 * wA));
            // Atan only covers −90° to 90°, so adding 180° for a negative real part moves the
            // result into the left half plane; the results then range from −90° to 270°. Example:
            // real −1 and imag 0 give 180°.
            double degree = Math.Atan(imag / real) * 180 / Math.PI;

            if (real < 0)
                degree += 180;

            return degree;
        }

        public bool IsSumGraphVisible
        {
            set
            {
                // Redraws, via the visibility-only path, only when SetProperty reports that the
                // value actually changed.
                if (SetProperty(ref isSumGraphVisible, value))
                {
                    RefreshFilerPlot(false);
                }
            }

            get
            {
                return isSumGraphVisible;
            }
        }
    }
}
