/*
 * Drives the current-controller page of a controller block diagram: it registers a fixed set of
 * parameter editors in a collector, refreshes and downloads them through that collector, and
 * derives a set of wiring flags that tell the view which signal lines to draw. A refresh first
 * updates the parameter values through the base class and the collector. Unless the refresh is an
 * auto-upload, it then reloads the torque filter list from the parent, rebuilds the motor
 * characteristic curve and its inverted copy from a device parameter, and recomputes visibilities
 * and flags. Most flags read the parent through CtrlBlockVM, so they depend on which parent view
 * model this page is attached to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Culture;
using System.Windows;
using Vector = Privalix.TcDriveCommon.LinAlg.Vector;

namespace CalreTra.TcDriveManagerUI.ViewModels
{

    /// <summary>
    /// Page view model whose editors are created by InitEditors and whose boolean connector
    /// properties are recomputed and announced by UpdateVisibilityOfUIElements.
    /// </summary>
    public class CurrentCtrlViewModel : DMBaseViewModel
    {
        private TechnicalMotorDataItemViewModel motorCharacteristicCurve;
        private TechnicalMotorDataItemViewModel invMotorCharacteristicCurve;

        /// <summary>
        /// With no parent, CtrlBlockVM is null while the editors are built, so the DisplayName
        /// values taken from it are null, the channel id is null, and the TAct/TMax labels use the
        /// Strings.I... variants.
        /// </summary>
        public CurrentCtrlViewModel()
            : this(null)
        {
            InitEditors();
        }

        /// <summary>
        /// Shared by InitEditors, Init, RefreshView and Download; the collector only works on
        /// editors that were added to it before it is refreshed or downloaded.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();


        public CurrentCtrlViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Culture.Strings.Current_controller;
            // CanExecute only accepts a boxed int, which is what makes the (int) cast in the
            // execute delegate succeed.
            GoToFilterCommand = new RelayCommand(p => goToFilter((int)p), p => p is int);
        }

        /// <summary>
        /// InitEditors runs after base.Init so that DrvTree and ParentVM can supply the channel id
        /// and labels; without a drive logic, no editors are added and the collector is not
        /// initialised.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvLogic != null)
            {
                InitEditors();
                paraViewExColl.Init(this);
            }
        }

        /// <summary>
        /// Returns false without touching anything when the refresh can be ignored or no drive
        /// logic is set; otherwise returns true, even when no curve could be built.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }
            // Base and collector refresh first, so the editor ParaData values that
            // UpdateVisibilityOfUIElements checks are current.
            await base.RefreshView(eRequestMode);
            await paraViewExColl.RefreshView(eRequestMode, false);

            // Auto-upload refreshes stop after the parameter values; filters, curves and connector
            // flags are left as they are.
            if (eRequestMode != TcDMRefreshMode.AutoUpload)
            {
                Filter = await GetFilters();
                RaisePropertyChanged(nameof(Filter));

                // Both curves are cleared first, so a non-inverter node or a missing parameter
                // shows no curve instead of the previous one.
                MotorCharacteristicCurve = null;
                InvMotorCharacteristicCurve = null;

                if (DrvTree is DMInverterChannelType)
                {
                    // DrvChannel is only reassigned here; for other tree nodes it keeps its
                    // previous value.
                    DrvChannel = (DMInverterChannelType)DrvTree;

                    if (DrvChannel != null && DrvChannel.Block != null && DrvChannel.Block.Count > 0)
                    {
                        List<ParaData> offlineData = TcLogic.GetOfflineParameterlist();

                        // The tuple carries the characteristic parameter (Item1) and whether the
                        // curve should be fitted with a polynomial (Item2).
                        var output = await TcLogic.TryGetChannelMotorMFiFromDevice(DrvTree, DrvChannel.CurrentBlockId, offlineData, WhichValue.ActValue);
                        DSParameterType mfiPara = output.Item1;
                        bool isInterpolateIq = output.Item2;

                        if (mfiPara != null)
                        {
                            MotorCharacteristicCurve = new TechnicalMotorDataItemViewModel(mfiPara);

                            // Table 0 supplies the torque values and table 1 the speed values; the
                            // parameter must hold at least two tables.
                            ParameterTypeDataTable motorTorque = mfiPara.DataTable[0];
                            ParameterTypeDataTable motorSpeed = mfiPara.DataTable[1];

                            // Each array is one element longer and the data is copied from index
                            // 1, so a zero point is prepended: torque {5, 4, 3} becomes {0, 5, 4,
                            // 3}, and speed is shifted the same way so the pairs stay aligned.
                            double[] newmotorTorqueData = new double[motorTorque.item.Count() + 1];
                            Array.Copy(motorTorque.item, 0, newmotorTorqueData, 1, motorTorque.item.Count());

                            double[] newmotorSpeedData = new double[motorSpeed.item.Count() + 1];
                            Array.Copy(motorSpeed.item, 0, newmotorSpeedData, 1, motorSpeed.item.Count());

                            if (isInterpolateIq)
                            {
                                // The fitted diagram wraps the existing one and replaces it before
                                // sizing and data are set, so the size, data and plot refresh
                                // below apply to the fitted diagram.
                                var poly = new PolyFitCharacteristicDiagram(MotorCharacteristicCurve.CharacteristicDiagram) { PolynomFromOriginOfCoordinate = false };
                                MotorCharacteristicCurve.CharacteristicDiagram = poly;
                            }
                            // Size is set before the data, and RefreshPlot runs last so the plot
                            // is drawn with both.
                            MotorCharacteristicCurve.CharacteristicDiagram.setDiagramSize(200, 150);
                            MotorCharacteristicCurve.CharacteristicDiagram.setData(new Vector(newmotorTorqueData), new Vector(newmotorSpeedData));
                            MotorCharacteristicCurve.CharacteristicDiagram.RefreshPlot();

                            // Must follow the data setup, because the inverted curve is cloned
                            // from the curve that was just configured.
                            InvMotorCharacteristicCurve = invertTechicalData(motorCharacteristicCurve?.ParaData);
                        }
                    }
                }
                // Runs after the editors have been refreshed, since the visibilities depend on
                // their ParaData.
                UpdateVisibilityOfUIElements();
            }
            return true;
        }

        /// <summary>
        /// Returns true only if the collector download finishes; any exception is swallowed and
        /// reported as false.
        /// </summary>
        public override async Task<bool> Download()
        {
            var ret = false;
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                {
                    return false;
                }
                await paraViewExColl.Download(false);
                ret = true;
            }
            catch
            {
            }
            return ret;
        }

        public ICommand GoToFilterCommand { get; private set; }

        /// <summary>
        /// Switches the parent to its torque-filter page, then selects the page whose filter Id
        /// matches; First throws if no page matches, and a page that is not a FilterConfigViewModel
        /// causes a null dereference.
        /// </summary>
        private void goToFilter(int id)
        {
            if (ParentVM is CtrlBlockDiagramViewModel)
            {
                var ctrlBlockVM = ParentVM as CtrlBlockDiagramViewModel;
                var filterVM = ctrlBlockVM.TorqueCtrlFilterVM;

                if (ctrlBlockVM.ChangePageCommand != null && ctrlBlockVM.ChangePageCommand.CanExecute(filterVM))
                {
                    ctrlBlockVM.ChangePageCommand.Execute(filterVM);

                    if (filterVM.PageViewModels != null)
                    {
                        filterVM.CurrentPageViewModel = filterVM.PageViewModels.First(p => (p as FilterConfigViewModel).Filter.Id == id);
                    }
                }
            }
        }

        /// <summary>
        /// Null when the parent is not a CtrlBlockDiagramViewModel, it has no filter view model or
        /// no pages, or any page is not a FilterConfigViewModel.
        /// </summary>
        public List<FilterConfigViewModel> Filter { get; private set; }

        /// <summary>
        /// Refreshes the parent's filter pages with set values before reading them; the result is
        /// all-or-nothing, so a single non-filter page discards what was collected and returns
        /// null.
        /// </summary>
        private async Task<List<FilterConfigViewModel>> GetFilters()
        {
            List<FilterConfigViewModel> filterVMs = null;

            if (ParentVM is CtrlBlockDiagramViewModel)
            {
                var ctrlBlockVM = ParentVM as CtrlBlockDiagramViewModel;

                var cfvm = ctrlBlockVM.TorqueCtrlFilterVM;
                if (cfvm != null)
                {
                    await cfvm.RefreshFilterConfigViewModels(WhichValue.SetValue);

                    if (cfvm.PageViewModels != null && cfvm.PageViewModels.Count > 0)
                    {
                        for (int i = 0; i < cfvm.PageViewModels.Count; ++i)
                        {
                            if (cfvm.PageViewModels[i] is FilterConfigViewModel)
                            {
                                if (filterVMs == null)
                                {
                                    filterVMs = new List<FilterConfigViewModel>();
                                }
                                filterVMs.Add(cfvm.PageViewModels[i] as FilterConfigViewModel);
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
            }

            return filterVMs;
        }

        public TechnicalMotorDataItemViewModel MotorCharacteristicCurve
        {
            get { return motorCharacteristicCurve; }
            set { SetProperty(ref motorCharacteristicCurve, value); }
        }

        public TechnicalMotorDataItemViewModel InvMotorCharacteristicCurve
        {
            get { return invMotorCharacteristicCurve; }
            set { SetProperty(ref invMotorCharacteristicCurve, value); }
        }

        #region private methods

        /// <summary>
        /// Returns null when the curve, its diagram or the diagram's Units is missing; otherwise
        /// InvertDiagram is applied to the Clone result, not to the displayed curve.
        /// </summary>
        private TechnicalMotorDataItemViewModel invertTechicalData(DSParameterType data)
        {
            TechnicalMotorDataItemViewModel invertedTorqueSpeedCurve = null;

            if (motorCharacteristicCurve != null
                && motorCharacteristicCurve.CharacteristicDiagram != null
                && motorCharacteristicCurve.CharacteristicDiagram.Units != null)
            {
                invertedTorqueSpeedCurve = motorCharacteristicCurve.Clone();
                invertedTorqueSpeedCurve.CharacteristicDiagram.InvertDiagram();
            }
            return invertedTorqueSpeedCurve;
        }

        /// <summary>
        /// Builds each editor from a parameter name, the channel id (null unless DrvTree is an
        /// inverter channel), index 0 and three false flags, and registers it. Labels are evaluated
        /// once, so later changes on the parent do not relabel the editors.
        /// </summary>
        private void InitEditors()
        {
            int? chid = null;

            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                chid = (DrvTree as DMInverterChannelType).ChnId;
            }

            paraViewExColl.AddParaViewModelEx(TSetAdd = new ParaViewModelEx(DriveManagerParaNames.TorqueSetAdd, chid, 0, false, false, false) { DisplayName = CtrlBlockVM?.TorIsetAddText, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(TSet = new ParaViewModelEx(DriveManagerParaNames.TorqueSet, chid, 0, false, false, false) { DisplayName = CtrlBlockVM?.TorIsetText, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(TSetVCtrl = new ParaViewModelEx(DriveManagerParaNames.TorqueControl_TorqueDemmandValue, chid, 0, false, false, false) { DisplayName = CtrlBlockVM?.TorIcalText, DisplayNameVisibility = Visibility.Collapsed });
            paraViewExColl.AddParaViewModelEx(TSetIPOL = new ParaViewModelEx(DriveManagerParaNames.InterpolatedTorqueDemmandValue, chid, 0, false, false, false) { DisplayName = CtrlBlockVM?.TorIcalText, DisplayNameVisibility = Visibility.Collapsed });

            paraViewExColl.AddParaViewModelEx(TCtrlKp = new ParaViewModelEx("TorqueControl_Kp", chid, 0, false, false, false) { DisplayName = Strings.Kp });
            paraViewExColl.AddParaViewModelEx(TCtrlTn = new ParaViewModelEx("TorqueControl_Tn", chid, 0, false, false, false) { DisplayName = Strings.Tn });

            // False when there is no parent controller; it picks the T... labels when true and the
            // I... labels otherwise for the four editors below.
            var torWithIq = CtrlBlockVM != null ? CtrlBlockVM.IsTorqueCharacteristicSupported : false;
            paraViewExColl.AddParaViewModelEx(TAct = new ParaViewModelEx("TorqueControl_TAct", chid, 0, false, false, false) { DisplayName = torWithIq ? Strings.T_act : Strings.I_act, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(TMaxPlus = new ParaViewModelEx(DriveManagerParaNames.TorqueControl_TMaxPlus, chid, 0, false, false, false) { DisplayName = torWithIq ? Strings.Tmaxplus : Strings.Imaxplus });
            paraViewExColl.AddParaViewModelEx(TMaxMinus = new ParaViewModelEx(DriveManagerParaNames.TorqueControl_TMaxMinus, chid, 0, false, false, false) { DisplayName = torWithIq ? Strings.Tmaxminus : Strings.Imaxminus });
            paraViewExColl.AddParaViewModelEx(TMax = new ParaViewModelEx(DriveManagerParaNames.TorqueControl_TMax, chid, 0, false, false, false) { DisplayName = torWithIq ? Strings.Tmax : Strings.Imax });

            paraViewExColl.AddParaViewModelEx(ActualTorqueGeneratingCurrent = new ParaViewModelEx(DriveManagerParaNames.CurrentControl_ActualTorqueGeneratingCurrent, chid, 0, false, false, false) { DisplayName = Strings.Act_torque_generating_current, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(LimitedTorqueDemandValue = new ParaViewModelEx(DriveManagerParaNames.TorqueControl_LimitedTorqueDemandValue, chid, 0, false, false, false) { Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(FilteredTorqueDemandValue = new ParaViewModelEx(DriveManagerParaNames.TorqueControll_FilteredTorqueDemandValue, chid, 0, false, false, false) { Alignment = Orientation.Vertical });

            paraViewExColl.AddParaViewModelEx(TWeightCT = new ParaViewModelEx(DriveManagerParaNames.WeightCounterbalance, chid, 0, false, false, false) { DisplayName = Strings.Weight_conterbalance, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(TFrictionFF = new ParaViewModelEx(DriveManagerParaNames.FrictionFeedForward, chid, 0, false, false, false) { DisplayName = Strings.Friction_feed_forward, Alignment = Orientation.Vertical });
            paraViewExColl.AddParaViewModelEx(TCoggingCompensationFF = new ParaViewModelEx(DriveManagerParaNames.CoggingCompensationFeedForward, chid, 0, false, false, false) { DisplayName = Strings.Cogging_compensation_feed_forword, Alignment = Orientation.Vertical });

            // Its actual value decides whether the feed-forward path is wired before or after the
            // filter (see ShouldConnectTffBeforeFilter).
            paraViewExColl.AddParaViewModelEx(AccelFeedForwardP = new ParaViewModelEx("PositionControl_Accel_FeedForward_P", chid, 0, false, false, false) { DisplayName = Strings.Acceleration_feed_forward_path, Alignment = Orientation.Horizontal });
        }

        public ParaViewModelEx AccelFeedForwardP { get; private set; }

        public ParaViewModelEx TSetAdd { get; private set; }

        public ParaViewModelEx TSet { get; private set; }

        public ParaViewModelEx TSetVCtrl { get; private set; }

        public ParaViewModelEx TSetIPOL { get; private set; }

        /// <summary>
        /// Kp
        /// </summary>
        public ParaViewModelEx TCtrlKp { get; private set; }

        /// <summary>
        /// Tn
        /// </summary>
        public ParaViewModelEx TCtrlTn { get; private set; }

        /// <summary>
        /// TorqueControl_TAct
        /// </summary>
        public ParaViewModelEx TAct { get; private set; }

        /// <summary>
        /// TorqueControl_TMax+
        /// </summary>
        public ParaViewModelEx TMaxPlus { get; private set; }

        /// <summary>
        /// TorqueControl_TMax-
        /// </summary>
        public ParaViewModelEx TMaxMinus { get; private set; }

        /// <summary>
        /// TorqueControl_TMax
        /// </summary>
        public ParaViewModelEx TMax { get; private set; }

        /// <summary>
        /// Torque generating current
        /// </summary>
        public ParaViewModelEx ActualTorqueGeneratingCurrent { get; private set; }

        public ParaViewModelEx LimitedTorqueDemandValue { get; private set; }

        public ParaViewModelEx FilteredTorqueDemandValue { get; private set; }


        /// <summary>
        /// TorqueControll_Weight_Counterbalance
        /// </summary>
        public ParaViewModelEx TWeightCT { get; private set; }


        /// <summary>
        /// TorqueControll_Friction_Feed_Forward
        /// </summary>
        public ParaViewModelEx TFrictionFF { get; private set; }

        /// <summary>
        /// TorqueControll_Cogging_Compensation_Feed_Forward
        /// </summary>
        public ParaViewModelEx TCoggingCompensationFF { get; private set; }

        /// <summary>
        /// Upper controller block view model
        /// </summary>
        public IDrvControllerViewModel CtrlBlockVM
        {
            // Null when the parent does not implement IDrvControllerViewModel; the connector flags
            // below then come out false.
            get
            {
                if (ParentVM is IDrvControllerViewModel)
                {
                    return ParentVM as IDrvControllerViewModel;
                }
                return null;
            }
        }

        public DMInverterChannelType DrvChannel { get; private set; }

        public bool ShouldConnectTffBeforeFilter
        {
            get
            {
                // True only when the parent supports the feed-forward path and the actual value
                // sits at an index above 0 in the combo list. For example, items {"A", "B"} with
                // value "B" give 1, which means true; index 0 or a value not in the list (-1)
                // gives false.
                var ret = false;
                if (CtrlBlockVM?.IsTffSupported == true)
                {
                    if (!string.IsNullOrEmpty(AccelFeedForwardP?.ActValue))
                    {
                        if (AccelFeedForwardP?.ComboBoxItemsString?.Count > 0)
                        {
                            ret = AccelFeedForwardP.ComboBoxItemsString.IndexOf(AccelFeedForwardP.ActValue) > 0;
                        }
                    }
                }
                return ret;
            }
        }

        public bool ShouldConnectTffAfterFilter
        {
            get
            {
                // When the feed-forward path is supported, this is the complement of the
                // before-filter flag; when it is not supported, both are false.
                return CtrlBlockVM?.IsTffSupported == true && !ShouldConnectTffBeforeFilter;
            }
        }

        /// <summary>
        /// either Tset is active or feed forward path is enabled
        /// </summary>
        public bool ShouldConnectTffOrTset
        {
            get
            {
                // Feed-forward support alone is enough to connect; otherwise the torque set value
                // must be active.
                if (CtrlBlockVM?.IsTffSupported == true)
                {
                    return true;
                }
                else
                {
                    return CtrlBlockVM?.IsDrvTorIsetActive == true;
                }
            }
        }

        public bool IsVControlWithoutTff
        {
            get
            {
                // With no parent, null == false is false, so this returns false rather than
                // reporting speed control.
                if (CtrlBlockVM?.IsTffSupported == false)
                {
                    return CtrlBlockVM?.IsDriveVCtrlActive == true;
                }
                return false;
            }
        }

        public bool IsVControlWithTff
        {
            get
            {
                if (CtrlBlockVM?.IsTffSupported == true)
                {
                    return CtrlBlockVM?.IsDriveVCtrlActive == true;
                }
                return false;
            }
        }

        public bool ShouldConnectWightCTWithTFrictionFF
        {
            get
            {
                // Weight counterbalance and friction feed-forward are chained only when both are
                // Visible.
                if (CtrlBlockVM?.IsTffSupported == true)
                    if (TWeightCT?.Visibility == Visibility.Visible)
                        if (TFrictionFF?.Visibility == Visibility.Visible)
                            return true;
                return false;
            }
        }

        public bool ShouldConnectWightCTWithTSetAdd
        {
            get
            {
                // Requires friction to be exactly Collapsed; a Hidden friction editor makes this
                // flag and the one above false.
                if (CtrlBlockVM?.IsTffSupported == true)
                    if (TWeightCT?.Visibility == Visibility.Visible)
                        if (TFrictionFF?.Visibility == Visibility.Collapsed)
                            return true;
                return false;
            }
        }

        public bool ShouldConnectTFrictionFFWithTSetAdd
        {
            get
            {
                if (CtrlBlockVM?.IsTffSupported == true)
                    if (TFrictionFF?.Visibility == Visibility.Visible)
                        return true;
                return false;
            }
        }

        public bool ShouldConnectTSetAddWithTSet
        {
            get
            {
                // A null ParaData means the TSetAdd parameter is not available; TSetAdd itself
                // must already have been created by InitEditors.
                if (TSetAdd.ParaData != null)
                    if (CtrlBlockVM?.IsTffSupported == true)
                        return CtrlBlockVM?.IsDrvTorIsetActive == true;
                return false;
            }
        }

        public bool ShouldConnectTSetAddWithTff
        {
            get
            {
                // The after-filter and before-filter variants below are mutually exclusive,
                // because both require feed-forward support and they use complementary filter
                // flags.
                return TSetAdd.ParaData != null && ShouldConnectTffAfterFilter && IsVControlWithTff;
            }
        }

        public bool ShouldConnectTSetAddWithTFinal
        {
            get
            {
                return TSetAdd.ParaData != null && ShouldConnectTffBeforeFilter && IsVControlWithTff;
            }
        }

        /// <summary>
        /// After torque filter
        /// </summary>
        public bool ShouldConnectTSetWithTff
        {
            get
            {
                // The torque set value joins the feed-forward path when that path comes after the
                // filter, and otherwise (next property) goes straight to the final value.
                if (ShouldConnectTffAfterFilter)
                    return CtrlBlockVM?.IsDrvTorIsetActive == true;
                return false;
            }
        }

        public bool ShouldConnectTSetWithTFinal
        {
            get
            {
                if (ShouldConnectTffAfterFilter == false)
                    return CtrlBlockVM?.IsDrvTorIsetActive == true;
                return false;
            }
        }

        public bool ShouldConnectTFilteredValue
        {
            get
            {
                // Reads the visibility that UpdateVisibilityOfUIElements sets, so it is only
                // current after that method has run.
                return CtrlBlockVM?.IsDriveVCtrlActive == true && FilteredTorqueDemandValue.Visibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Visibilities are set before the notifications because ShouldConnectTFilteredValue reads
        /// one of them. The computed flags have no setters, so each must be announced here, and a
        /// new flag needs its own RaisePropertyChanged line.
        /// </summary>
        private void UpdateVisibilityOfUIElements()
        {
            TSet.Visibility = TSet.ParaData != null && CtrlBlockVM?.IsDrvTorIsetActive == true ? Visibility.Visible : Visibility.Collapsed;
            FilteredTorqueDemandValue.Visibility = FilteredTorqueDemandValue.ParaData != null && CtrlBlockVM?.IsDriveVCtrlActive == true ? Visibility.Visible : Visibility.Collapsed;

            RaisePropertyChanged(nameof(ShouldConnectTffBeforeFilter));
            RaisePropertyChanged(nameof(ShouldConnectTffAfterFilter));
            RaisePropertyChanged(nameof(ShouldConnectTffOrTset));
            RaisePropertyChanged(nameof(IsVControlWithoutTff));
            RaisePropertyChanged(nameof(IsVControlWithTff));
            RaisePropertyChanged(nameof(ShouldConnectWightCTWithTFrictionFF));
            RaisePropertyChanged(nameof(ShouldConnectWightCTWithTSetAdd));
            RaisePropertyChanged(nameof(ShouldConnectTFrictionFFWithTSetAdd));
            RaisePropertyChanged(nameof(ShouldConnectTSetAddWithTSet));
            RaisePropertyChanged(nameof(ShouldConnectTSetAddWithTff));
            RaisePropertyChanged(nameof(ShouldConnectTSetAddWithTFinal));
            RaisePropertyChanged(nameof(ShouldConnectTSetWithTff));
            RaisePropertyChanged(nameof(ShouldConnectTSetWithTFinal));
            RaisePropertyChanged(nameof(ShouldConnectTFilteredValue));
        }

        #endregion
    }
}
