/*
 * Connects the autotuning screen's numeric editors to the bode plot adapter and the autotuning
 * wrapper, checks whether the drive and its configuration allow a run, and starts or stops the
 * identification. SetValue and GetValue route an editor by its Name to one backing setting, so a
 * name handled in one of them needs the matching branch in the other.
 * CheckAutotuningExecuteability and CheckAutotuningConfiguration fill private readiness flags and
 * IsStartEnabled; the configuration check also gives editors 0 to 13 their ranges and hooks their
 * ValueChanged events. ExecuteCommand runs the identification inside TcLogic.InvokeTcDriveClass,
 * wrapping the bode plot in backup and restore steps. It reports the outcome through
 * SetCommandStatus, which sets CanTakeOver, CommandStatusColor and the status text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using static CalreTra.TcDriveManagerLib.DMAutotuningWrapper;
using static CalreTra.TcDriveManagerUI.ViewModels.AutotuningBodeplotComparatorViewModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public partial class AutotuningViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Writes dSetVal into the setting that matches editor.Name and returns true, or returns
        /// false when no branch matches, leaving every setting untouched. Names are compared with
        /// ==, so a match must be exact and case-sensitive. All work happens before
        /// Task.FromResult, so the returned task is already complete. Integer settings go through
        /// Convert.ToUInt32, which rounds to the nearest integer with ties to even (12.5 gives 12,
        /// 13.5 gives 14) and throws OverflowException for negative values or values above
        /// UInt32.MaxValue; that exception reaches the caller.
        /// </summary>
        private async Task<Boolean> SetValue(DMComplexEditorViewModel editor, Double dSetVal)
        {
            // Starts as true and is cleared only by the final else, so any matched name reports
            // success even when the stored value was clamped.
            Boolean bRet = true;

            // Settings reached through the ITcDM2BodePlot cast are the adapter's interface
            // members; the AutoAdjustment limits further down are set on the adapter directly.
            if (editor.Name == sFrequencyStepsEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).FrequencySteps = Convert.ToUInt32(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMaxStepsPerResponseEditorName)
            {
                // Signal generator settings are kept per generator. The entry of the currently
                // selected SignalGenerator is read, changed and stored back at the same index, so
                // the collection holds the new value even if its indexer hands out a copy.
                // Changing SignalGenerator between a SetValue and a GetValue makes the two calls
                // address different entries.
                var settings= ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator];
                // Rounded to a whole number of steps, e.g. 7.6 is stored as 8.
                settings.MaxStepsPerResponse = Convert.ToUInt32(dSetVal, TcLogic.CurrentCulture);
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator] = settings;
            }
            else if (editor.Name == sMaxFrequencyEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MaxFrequency = Convert.ToUInt32(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMinFrequencyEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MinFrequency = Convert.ToUInt32(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sVelocityBaseAmplitudeEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).VelocityBaseAmplitude = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sVelocitySignalAmplitudeEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).VelocitySignalAmplitude = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sSmoothingDiameterEditorName)
            {
                // Same read, change and write-back on the selected generator's entry as for
                // MaxStepsPerResponse; the other generators' smoothing values stay as they were.
                var settings = ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator];
                settings.SmoothingDiameter = Convert.ToUInt32(dSetVal, TcLogic.CurrentCulture);
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator] = settings;
            }
            else if (editor.Name == sPositionMonitoringWindowEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).PositionMonitoringWindow = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sUserDeadTimeEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).UserDeadTime = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMeasureTimeEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MeasureTime = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sSettingTimeEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SettingTime = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sAutoAdjustmentVelocityBaseAmplitudeMaxValueEditorName)
            {
                // The auto adjustment amplitude limits are plain adapter properties, set without
                // the interface cast used for the bode plot settings above.
                AutotuningBodePlotAdapter.AutoAdjustmentVelocityBaseAmplitudeMaxValue = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sAutoAdjustmentVelocitySignalAmplitudeMaxValueEditorName)
            {
                AutotuningBodePlotAdapter.AutoAdjustmentVelocitySignalAmplitudeMaxValue = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMaxClosedLoopGainSuspensionEditorName)
            {
                // Stability thresholds are kept per stability condition. Only the entry at
                // SelectedStabilityCondition is changed, and it is written back at the same index
                // so the collection holds the updated condition; every other condition keeps its
                // values.
                var cond = AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition];
                cond.MaxClosedLoopGainSuspension = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
                AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition] = cond;
            }
            else if (editor.Name == sMaxClosedLoopGainResonanceEditorName)
            {
                // Same pattern: only the selected condition's resonance limit changes.
                var cond = AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition];
                cond.MaxClosedLoopGainResonance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
                AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition] = cond;
            }
            else if (editor.Name == sGainMarginThresholdEditorName)
            {
                // Same pattern for the gain margin threshold of the selected condition.
                var cond = AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition];
                cond.GainMarginThreshold = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
                AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition] = cond;
            }
            else if (editor.Name == sPhaseMarginThresholdEditorName)
            {
                // Same pattern for the phase margin threshold; switching
                // SelectedStabilityCondition afterwards makes the editor show the other
                // condition's value through GetValue.
                var cond = AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition];
                cond.PhaseMarginThreshold = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
                AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition] = cond;
            }
            else if (editor.Name == sAccuracyEditorName)
            {
                AutotuningWrapper.Accuracy = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMinOptimizationFrequencyEditorName)
            {
                AutotuningWrapper.MinOptimizationFrequency = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMaxOptimizationFrequencyEditorName)
            {
                AutotuningWrapper.MaxOptimizationFrequency = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sRelaxationMaximumClgEditorName)
            {
                AutotuningWrapper.RelaxationMaximumClg = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sRelaxationGainMarginEditorName)
            {
                AutotuningWrapper.RelaxationGainMargin = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sRelaxationPhaseMarginEditorName)
            {
                AutotuningWrapper.RelaxationPhaseMargin = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sKpLowerBoundEditorName)
            {
                // Each bound is written on its own; this method does not compare it with its
                // partner bound, so one call changes exactly one of the pair.
                AutotuningWrapper.KpLowerBound = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sKpUpperBoundEditorName)
            {
                AutotuningWrapper.KpUpperBound = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sTnLowerBoundEditorName)
            {
                // Tn bounds follow the same rule as the Kp bounds: one bound per call, stored as
                // given.
                AutotuningWrapper.TnLowerBound = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sTnUpperBoundEditorName)
            {
                AutotuningWrapper.TnUpperBound = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sChangeLimitEditorName)
            {
                AutotuningWrapper.ChangeLimit = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilterBandwidthToleranceEditorName)
            {
                AutotuningWrapper.FilterBandwidthTolerance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilterCtrlToleranceEditorName)
            {
                AutotuningWrapper.FilterCtrlTolerance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilter1MinFrequencyEditorName)
            {
                // Filter parameters are stored unchanged, like the other wrapper settings.
                AutotuningWrapper.Filter1MinFrequency = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilter1KpToleranceEditorName)
            {
                AutotuningWrapper.Filter1KpTolerance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilter1TnToleranceEditorName)
            {
                AutotuningWrapper.Filter1TnTolerance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilter2MaximumClgEditorName)
            {
                AutotuningWrapper.Filter2MaximumClg = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFilter2RelaxationMaximumClgEditorName)
            {
                AutotuningWrapper.Filter2RelaxationMaximumClg = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sPeakToleranceEditorName)
            {
                AutotuningWrapper.PeakTolerance = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sFrictionCompensationThresholdEditorName)
            {
                AutotuningWrapper.FrictionCompensationThreshold = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sClosedLoopGainDeviationAt1HzEditorName)
            {
                AutotuningWrapper.ClosedLoopGainDeviationAt1Hz = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sAutoAdjustmentMaxCurrentThresholdEditorName)
            {
                // Clamped into 5 to 70 before storing, the same limits
                // CheckAutotuningConfiguration gives this value's range in velocity mode: 3
                // becomes 5, 80 becomes 70, 42 stays 42. The clamp changes only the stored value;
                // the method still returns true, and GetValue afterwards returns the clamped
                // number, not the one typed.
                dSetVal = dSetVal < 5 ? 5 : dSetVal;
                dSetVal = dSetVal > 70 ? 70 : dSetVal;
                AutotuningBodePlotAdapter.AutoAdjustmentMaxCurrentThreshold = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else if (editor.Name == sMechanicResponseVeloTorqueGainCorrectionFactorEditorName)
            {
                ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MechanicResponseVeloTorqueGainCorrectionFactor = Convert.ToDouble(dSetVal, TcLogic.CurrentCulture);
            }
            else
            {
                // An unknown editor name changes nothing; the false result lets the caller tell
                // that this editor is not handled here.
                bRet = false;
            }

            // Task.FromResult wraps the already known result, so awaiting this method never
            // yields.
            return await Task.FromResult(bRet);
        }

        /// <summary>
        /// Reads the current value of the setting that matches editor.Name, branch for branch the
        /// same mapping as SetValue, and returns null for a name it does not know. UInt32 settings
        /// widen to Double without loss, so a FrequencySteps of 200 comes back as 200.0. Every
        /// matched branch returns directly, and the final await wraps a value that is already
        /// known, so the method completes synchronously.
        /// </summary>
        private async Task<double?> GetValue(DMComplexEditorViewModel editor)
        {
            if (editor.Name == sFrequencyStepsEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).FrequencySteps;
            }
            else if (editor.Name == sMaxStepsPerResponseEditorName)
            {
                // Reads from the entry of the currently selected SignalGenerator, the same entry
                // SetValue writes.
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator].MaxStepsPerResponse;
            }
            else if (editor.Name == sMaxFrequencyEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MaxFrequency;
            }
            else if (editor.Name == sMinFrequencyEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MinFrequency;
            }
            else if (editor.Name == sVelocityBaseAmplitudeEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).VelocityBaseAmplitude;
            }
            else if (editor.Name == sVelocitySignalAmplitudeEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).VelocitySignalAmplitude;
            }
            else if (editor.Name == sSmoothingDiameterEditorName)
            {
                // Like MaxStepsPerResponse, this depends on which signal generator is selected at
                // the time of the call.
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator].SmoothingDiameter;
            }
            else if (editor.Name == sPositionMonitoringWindowEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).PositionMonitoringWindow;
            }
            else if (editor.Name == sUserDeadTimeEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).UserDeadTime;
            }
            else if (editor.Name == sMeasureTimeEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MeasureTime;
            }
            else if (editor.Name == sSettingTimeEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SettingTime;
            }
            else if (editor.Name == sAutoAdjustmentVelocityBaseAmplitudeMaxValueEditorName)
            {
                return AutotuningBodePlotAdapter.AutoAdjustmentVelocityBaseAmplitudeMaxValue;
            }
            else if (editor.Name == sAutoAdjustmentVelocitySignalAmplitudeMaxValueEditorName)
            {
                return AutotuningBodePlotAdapter.AutoAdjustmentVelocitySignalAmplitudeMaxValue;
            }
            else if (editor.Name == sMaxClosedLoopGainSuspensionEditorName)
            {
                // Reads from the condition at SelectedStabilityCondition, so after the selection
                // changes the same editor shows that condition's value.
                return AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition].MaxClosedLoopGainSuspension;
            }
            else if (editor.Name == sMaxClosedLoopGainResonanceEditorName)
            {
                return AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition].MaxClosedLoopGainResonance;
            }
            else if (editor.Name == sGainMarginThresholdEditorName)
            {
                return AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition].GainMarginThreshold;
            }
            else if (editor.Name == sPhaseMarginThresholdEditorName)
            {
                return AutotuningWrapper.StabilityConditions[AutotuningWrapper.SelectedStabilityCondition].PhaseMarginThreshold;
            }
            else if (editor.Name == sAccuracyEditorName)
            {
                // Wrapper values come back exactly as SetValue stored them.
                return AutotuningWrapper.Accuracy;
            }
            else if (editor.Name == sMinOptimizationFrequencyEditorName)
            {
                return AutotuningWrapper.MinOptimizationFrequency;
            }
            else if (editor.Name == sMaxOptimizationFrequencyEditorName)
            {
                return AutotuningWrapper.MaxOptimizationFrequency;
            }
            else if (editor.Name == sRelaxationMaximumClgEditorName)
            {
                return AutotuningWrapper.RelaxationMaximumClg;
            }
            else if (editor.Name == sRelaxationGainMarginEditorName)
            {
                return AutotuningWrapper.RelaxationGainMargin;
            }
            else if (editor.Name == sRelaxationPhaseMarginEditorName)
            {
                return AutotuningWrapper.RelaxationPhaseMargin;
            }
            else if (editor.Name == sKpLowerBoundEditorName)
            {
                return AutotuningWrapper.KpLowerBound;
            }
            else if (editor.Name == sKpUpperBoundEditorName)
            {
                return AutotuningWrapper.KpUpperBound;
            }
            else if (editor.Name == sTnLowerBoundEditorName)
            {
                return AutotuningWrapper.TnLowerBound;
            }
            else if (editor.Name == sTnUpperBoundEditorName)
            {
                return AutotuningWrapper.TnUpperBound;
            }
            else if (editor.Name == sChangeLimitEditorName)
            {
                return AutotuningWrapper.ChangeLimit;
            }
            else if (editor.Name == sFilterBandwidthToleranceEditorName)
            {
                return AutotuningWrapper.FilterBandwidthTolerance;
            }
            else if (editor.Name == sFilterCtrlToleranceEditorName)
            {
                return AutotuningWrapper.FilterCtrlTolerance;
            }
            else if (editor.Name == sFilter1MinFrequencyEditorName)
            {
                return AutotuningWrapper.Filter1MinFrequency;
            }
            else if (editor.Name == sFilter1KpToleranceEditorName)
            {
                return AutotuningWrapper.Filter1KpTolerance;
            }
            else if (editor.Name == sFilter1TnToleranceEditorName)
            {
                return AutotuningWrapper.Filter1TnTolerance;
            }
            else if (editor.Name == sFilter2MaximumClgEditorName)
            {
                return AutotuningWrapper.Filter2MaximumClg;
            }
            else if (editor.Name == sFilter2RelaxationMaximumClgEditorName)
            {
                return AutotuningWrapper.Filter2RelaxationMaximumClg;
            }
            else if (editor.Name == sPeakToleranceEditorName)
            {
                return AutotuningWrapper.PeakTolerance;
            }
            else if (editor.Name == sFrictionCompensationThresholdEditorName)
            {
                return AutotuningWrapper.FrictionCompensationThreshold;
            }
            else if (editor.Name == sClosedLoopGainDeviationAt1HzEditorName)
            {
                return AutotuningWrapper.ClosedLoopGainDeviationAt1Hz;
            }
            else if (editor.Name == sAutoAdjustmentMaxCurrentThresholdEditorName)
            {
                // Returns the stored threshold: after SetValue it lies between 5 and 70, and in
                // velocity mode CheckAutotuningConfiguration first fills it with the drive's safe
                // current limit.
                return AutotuningBodePlotAdapter.AutoAdjustmentMaxCurrentThreshold;
            }
            else if (editor.Name == sMechanicResponseVeloTorqueGainCorrectionFactorEditorName)
            {
                return ((ITcDM2BodePlot)AutotuningBodePlotAdapter).MechanicResponseVeloTorqueGainCorrectionFactor;
            }

            // Reached only when no name matched; the null tells the caller there is no value for
            // this editor.
            return await Task.FromResult(default(double?));
        }

        /// <summary>
        /// Whether a run may be started. CheckAutotuningExecuteability sets it to true only when
        /// every readiness flag holds; the configuration check and the error paths set it back to
        /// false.
        /// </summary>
        public Boolean IsStartEnabled
        {
            get => isStartEnabled;
            set => SetProperty(ref isStartEnabled, value);
        }

        /// <summary>
        /// Expansion state of the screen's collapsible sections; nothing in this file reads these
        /// values, they only hold view state.
        /// </summary>
        public Boolean IsAutotuningConfigExpanded
        {
            get => isAutotuningConfigExpanded;
            set => SetProperty(ref isAutotuningConfigExpanded, value);
        }
        public Boolean IsAutotuningStabilityConfigExpanded
        {
            get => isAutotuningStabilityConfigExpanded;
            set => SetProperty(ref isAutotuningStabilityConfigExpanded, value);
        }
        public Boolean IsBodeConfigExpanded
        {
            get => isBodeConfigExpanded;
            set => SetProperty(ref isBodeConfigExpanded, value);
        }
        public Boolean IsBodeExpertConfigExpanded
        {
            get => isBodeExpertConfigExpanded;
            set => SetProperty(ref isBodeExpertConfigExpanded, value);
        }
        public Boolean IsEvaluatedValuesExpanded
        {
            get => isEvaluatedValuesExpanded;
            set => SetProperty(ref isEvaluatedValuesExpanded, value);
        }
        public Boolean IsTargetParameterExpanded
        {
            get => isTargetParameterExpanded;
            set => SetProperty(ref isTargetParameterExpanded, value);
        }

        /// <summary>
        /// After storing the new state the setter also announces EnableAutotuningsettings, because
        /// that property is computed from State and has no setter that could announce the change
        /// itself.
        /// </summary>
        public AutotuningState State
        {
            get => state;
            set
            {
                SetProperty(ref state, value);
                RaisePropertyChanged(nameof(EnableAutotuningsettings));
            }
        }
        /// <summary>
        /// True in every state except Execution, so settings bound to it can be edited only while
        /// no run is executing.
        /// </summary>
        public Boolean EnableAutotuningsettings
        {
            get
            {
                return (State != AutotuningState.Execution) ? true : false;
            }
        }

        /// <summary>
        /// Set through SetProperty like the other bound flags; this file only exposes it.
        /// </summary>
        public Boolean IsAutotuningReady
        {
            get => isAutotuningReady;
            set => SetProperty(ref isAutotuningReady, value);
        }

        /// <summary>
        /// Refreshes the drive readiness flags and enables start only when all seven hold:
        /// autotuning driver, drive online, EtherCAT OP, axis OP, NC/CNC/MC link, axis coupling and
        /// dynamic parameter container. Any exception along the way, including one while a flag is
        /// read, leaves IsStartEnabled false. All work is synchronous; the awaited Task.FromResult
        /// in the finally block only lets the method be awaited.
        /// </summary>
        private async Task CheckAutotuningExecuteability()
        {
            try
            {
                //get dispatch adapter
                String[] sTcSmFilterNames = null;
                // The dispatch adapter is invoked first, inside InvokeTcDriveClass for the drive
                // at VMDriveIdx, so the flag queries below run after it.
                TcLogic.InvokeTcDriveClass(() =>
                {
                    TcLogic.InvokeDispatchAdapter(ref sTcSmFilterNames);
                }, TcInit.Instance?.TcDriveAdapter, VMDriveIdx, false);

                // These queries pass TcInit.Instance.TcDriveAdapter by reference; if
                // TcInit.Instance is null the call throws and the catch below disables start.
                IsAutotuningDriverAvailable = TcLogic.IsAutotuningDriverAvailable(ref TcInit.Instance.TcDriveAdapter);

                // A null instance or adapter yields null, which does not equal Online, so the
                // drive then counts as offline.
                IsDriveOnline = (TcInit.Instance?.TcDriveAdapter?.DriveState == DriveStates.Online) ? true : false;
                IsEtherCATOp = TcLogic.IsEtherCATOp(ref TcInit.Instance.TcDriveAdapter);
                IsAxisOp = TcLogic.IsNcNcCncMcAxisOp(ref TcInit.Instance.TcDriveAdapter);
                IsNcCncMcLinked = TcLogic.IsNcNcCncMcLinked(ref TcInit.Instance.TcDriveAdapter);
                IsAxisCoupled = TcLogic.IsAxisCoupled(ref TcInit.Instance.TcDriveAdapter);
                IsDynContainerAvailable = TcLogic.IsDynParContainerAvailable(ref TcInit.Instance.TcDriveAdapter);

                // Start is enabled first and withdrawn if any flag is false. For example, a drive
                // that is online, in OP and linked but whose axis is not coupled ends with
                // IsStartEnabled false.
                IsStartEnabled = true;
                if ((IsAutotuningDriverAvailable == false) ||
                    (IsDriveOnline == false) ||
                    (IsEtherCATOp == false) ||
                    (IsAxisOp == false) ||
                    (IsNcCncMcLinked == false) ||
                    (IsAxisCoupled == false) ||
                    (IsDynContainerAvailable == false))
                {
                    IsStartEnabled = false;
                }
            }
            catch (Exception)
            {
                // Whatever failed, the screen falls back to start disabled rather than keeping the
                // previous value.
                IsStartEnabled = false;
            }
            finally
            {
                await Task.FromResult(0);
            }
        }

        /// <summary>
        /// Private readiness and capability flags filled by the two check methods; they feed
        /// IsStartEnabled, the status text and the editor setup, and the view does not bind to
        /// them.
        /// </summary>
        private Boolean IsAutotuningDriverAvailable { get; set; }

        private Boolean IsBodeplotModeSupported { get; set; }

        private Boolean IsFirmwareInterfaceAvailable { get; set; }

        private Boolean IsDriveOnline { get; set; }

        private Boolean IsEtherCATOp { get; set; }

        private Boolean IsAxisOp { get; set; }

        private Boolean IsNcCncMcLinked { get; set; }


        private Boolean IsAxisCoupled { get; set; }

        private Boolean IsDynContainerAvailable { get; set; }

        /// <summary>
        /// Set by the filter slot loop in CheckAutotuningConfiguration: false as soon as one slot's
        /// selected frequency is below the autotuning minimum.
        /// </summary>
        private Boolean IsFilterslotConsistent { get; set; }

        /// <summary>
        /// Mirrors whether the provider supports the velocity to torque correction factor; it sets
        /// the observer flag and editor 14's read-only state.
        /// </summary>
        private Boolean IsObserverModeSupported { get; set; }

        /// <summary>
        /// When true at the end of CheckAutotuningConfiguration, start is disabled and the status
        /// becomes Error with an empty text, overriding any status set earlier in that method.
        /// </summary>
        public Boolean IsAutotuningError
        {
            get => isAutotuningError;
            set => SetProperty(ref isAutotuningError, value);
        }

        /// <summary>
        /// Assigning a new collection goes through SetProperty; adding items to the current one
        /// changes it in place.
        /// </summary>
        public ObservableCollection<String> ErrorMessages
        {
            get => errorMessages;
            set => SetProperty(ref errorMessages, value);
        }

        /// <summary>
        /// Reads the drive's mode support, builds a range for each bode plot editor from the
        /// reference value provider, sets the optimisation and observer flags, checks the filter
        /// slots, then applies ranges and change handlers to editors 0 to 13. Problems found along
        /// the way disable start and set an Error status with a localised text from the application
        /// resources. Any exception is swallowed, so the steps after it are skipped while the
        /// finally block still runs. A second call would attach OnValueChanged to each editor
        /// again, and every change would then reach the handler twice.
        /// </summary>
        private async Task CheckAutotuningConfiguration()
        {
            try
            {
                //get mode support
                IsBodeplotModeSupported = false;
                // Both flags are cleared before the drive query, so a query that fails leaves them
                // false rather than holding an earlier result.
                IsFirmwareInterfaceAvailable = false;
                TcLogic.InvokeTcDriveClass(() =>
                {
                    IsBodeplotModeSupported = TcLogic.IsBodeplotModeSupported(ref TcInit.Instance.TcDriveAdapter);
                    IsFirmwareInterfaceAvailable = TcLogic.IsDriveFirmwareInterfaceAvailable(ref TcInit.Instance.TcDriveAdapter);
                }, TcInit.Instance.TcDriveAdapter, VMDriveIdx, false);

                // Each Range takes the provider's MIN, MAX and DEF entries for one parameter. When
                // DEF is missing, the default becomes NaN for floating point ranges and
                // UInt32.MaxValue for UInt32 ranges, so the range can still be built. MIN and MAX
                // are converted without such a check.
                var MechanicResponseVeloTorqueGainCorrectionFactorRange = new Range<Double>(
                    Convert.ToDouble(ReferenceValueProvider.GetValue("MechanicResponseVeloTorqueGainCorrectionFactor", "MIN")),
                    Convert.ToDouble(ReferenceValueProvider.GetValue("MechanicResponseVeloTorqueGainCorrectionFactor", "MAX")),
                    ((Double?)ReferenceValueProvider.GetValue("MechanicResponseVeloTorqueGainCorrectionFactor", "DEF") == null) ? Double.NaN : Convert.ToDouble(ReferenceValueProvider.GetValue("MechanicResponseVeloTorqueGainCorrectionFactor", "DEF")));
               
                // Support for this parameter decides below whether the observer identification
                // flag is set and whether editor 14 stays editable.
                IsObserverModeSupported = ReferenceValueProvider.IsParameterSupported("MechanicResponseVeloTorqueGainCorrectionFactor");

                // Ranges for the bode plot settings follow the same MIN, MAX, DEF pattern; they
                // are applied in order to editors 0 to 13 below.
                var FrequencyStepsRange = new Range<UInt32>(
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "MIN")),
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "MAX")),
                    ((UInt32?)ReferenceValueProvider.GetValue("FrequencySteps", "DEF") == null) ? UInt32.MaxValue : Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "DEF")));

                var MaxStepsPerResponseRange = new Range<UInt32>(
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "MIN")),
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "MAX")),
                    ((UInt32?)ReferenceValueProvider.GetValue("FrequencySteps", "DEF") == null) ? UInt32.MaxValue : Convert.ToUInt32(ReferenceValueProvider.GetValue("FrequencySteps", "DEF")));

                var MaxFrequencyRange = new Range<UInt32>(
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("MaxFrequency", "MIN")),
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("MaxFrequency", "MAX")),
                    ((UInt32?)ReferenceValueProvider.GetValue("MaxFrequency", "DEF") == null) ? UInt32.MaxValue : Convert.ToUInt32(ReferenceValueProvider.GetValue("MaxFrequency", "DEF")));

                var MinFrequencyRange = new Range<UInt32>(
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("MinFrequency", "MIN")),
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("MinFrequency", "MAX")),
                    ((UInt32?)ReferenceValueProvider.GetValue("MinFrequency", "DEF") == null) ? UInt32.MaxValue : Convert.ToUInt32(ReferenceValueProvider.GetValue("MinFrequency", "DEF")));

                // Amplitude and time ranges use Single, so provider values are narrowed to single
                // precision; 0.1, for example, is held as the nearest float, about 0.100000001.
                var VelocityBaseAmplitudeRange = new Range<Single>(
                    Convert.ToSingle(ReferenceValueProvider.GetValue("VelocityBaseAmplitude", "MIN")),
                    Convert.ToSingle(ReferenceValueProvider.GetValue("VelocityBaseAmplitude", "MAX")),
                    ((Single?)ReferenceValueProvider.GetValue("VelocityBaseAmplitude", "DEF") == null) ? Single.NaN : Convert.ToSingle(ReferenceValueProvider.GetValue("VelocityBaseAmplitude", "DEF")));

                var VelocitySignalAmplitudeRange = new Range<Single>(
                    Convert.ToSingle(ReferenceValueProvider.GetValue("VelocitySignalAmplitude", "MIN")),
                    Convert.ToSingle(ReferenceValueProvider.GetValue("VelocitySignalAmplitude", "MAX")),
                    ((Single?)ReferenceValueProvider.GetValue("VelocitySignalAmplitude", "DEF") == null) ? Single.NaN : Convert.ToSingle(ReferenceValueProvider.GetValue("VelocitySignalAmplitude", "DEF")));

                var SmoothingDiameterRange = new Range<UInt32>(
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("SmoothingDiameter", "MIN")),
                    Convert.ToUInt32(ReferenceValueProvider.GetValue("SmoothingDiameter", "MAX")),
                    ((UInt32?)ReferenceValueProvider.GetValue("SmoothingDiameter", "DEF") == null) ? UInt32.MaxValue : Convert.ToUInt32(ReferenceValueProvider.GetValue("SmoothingDiameter", "DEF")));

                var PositionMonitoringWindowRange = new Range<Single>(
                    Convert.ToSingle(ReferenceValueProvider.GetValue("PositionMonitoringWindow", "MIN")),
                    Convert.ToSingle(ReferenceValueProvider.GetValue("PositionMonitoringWindow", "MAX")),
                    ((Single?)ReferenceValueProvider.GetValue("PositionMonitoringWindow", "DEF") == null) ? Single.NaN : Convert.ToSingle(ReferenceValueProvider.GetValue("PositionMonitoringWindow", "DEF")));

                // The user dead time range is kept in Double, unlike the Single time ranges around
                // it.
                var UserDeadTimeRange = new Range<Double>(
                    Convert.ToDouble(ReferenceValueProvider.GetValue("UserDeadTime", "MIN")),
                    Convert.ToDouble(ReferenceValueProvider.GetValue("UserDeadTime", "MAX")),
                    ((Double?)ReferenceValueProvider.GetValue("UserDeadTime", "DEF") == null) ? Double.NaN : Convert.ToDouble(ReferenceValueProvider.GetValue("UserDeadTime", "DEF")));

                var MeasureTimeRange = new Range<Single>(
                    Convert.ToSingle(ReferenceValueProvider.GetValue("MeasureTime", "MIN")),
                    Convert.ToSingle(ReferenceValueProvider.GetValue("MeasureTime", "MAX")),
                    ((Single?)ReferenceValueProvider.GetValue("MeasureTime", "DEF") == null) ? Single.NaN : Convert.ToSingle(ReferenceValueProvider.GetValue("MeasureTime", "DEF")));

                var SettingTimeRange = new Range<Single>(
                    Convert.ToSingle(ReferenceValueProvider.GetValue("SettingTime", "MIN")),
                    Convert.ToSingle(ReferenceValueProvider.GetValue("SettingTime", "MAX")),
                    ((Single?)ReferenceValueProvider.GetValue("SettingTime", "DEF") == null) ? Single.NaN : Convert.ToSingle(ReferenceValueProvider.GetValue("SettingTime", "DEF")));

                var AutoAdjustmentVelocityBaseAmplitudeMaxValueRange = new Range<Double>(
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocityBaseAmplitudeMaxValue", "MIN")),
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocityBaseAmplitudeMaxValue", "MAX")),
                    ((Double?)ReferenceValueProvider.GetValue("AutoAdjustmentVelocityBaseAmplitudeMaxValue", "DEF") == null) ? Double.NaN : Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocityBaseAmplitudeMaxValue", "DEF")));

                var AutoAdjustmentVelocitySignalAmplitudeMaxValueRange = new Range<Double>(
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocitySignalAmplitudeMaxValue", "MIN")),
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocitySignalAmplitudeMaxValue", "MAX")),
                    ((Double?)ReferenceValueProvider.GetValue("AutoAdjustmentVelocitySignalAmplitudeMaxValue", "DEF") == null) ? Double.NaN : Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentVelocitySignalAmplitudeMaxValue", "DEF")));

                // This range comes from the provider; in velocity mode a fixed 5 to 70 range is
                // additionally registered with the actual value provider further down.
                var AutoAdjustmentMaxCurrentThresholdRange = new Range<Double>(
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentMaxCurrentThreshold", "MIN")),
                    Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentMaxCurrentThreshold", "MAX")),
                    ((Double?)ReferenceValueProvider.GetValue("AutoAdjustmentMaxCurrentThreshold", "DEF") == null) ? Double.NaN : Convert.ToDouble(ReferenceValueProvider.GetValue("AutoAdjustmentMaxCurrentThreshold", "DEF")));

                // In the two CNC axis client modes all four optimisation outputs are switched on;
                // in any other mode these flags keep whatever value they had.
                if (TcServiceHelper.Instance.ClientMode == FunctionScope.CncAxisExpert ||
                    TcServiceHelper.Instance.ClientMode == FunctionScope.CncAxisAdvanced)
                {
                    AutotuningBodePlotAdapter.OptimizeOutputs1 = true;
                    AutotuningBodePlotAdapter.OptimizeOutputs2 = true;
                    AutotuningBodePlotAdapter.OptimizeOutputs3 = true;
                    AutotuningBodePlotAdapter.OptimizeOutputs4 = true;
                }
                // This method only ever sets the observer identification flag to true; when
                // support is missing it leaves the flag as it was.
                if (IsObserverModeSupported == true)
                {
                    AutotuningBodePlotAdapter.IdentifyF8332Observer = true;
                }
                // Missing bode plot mode support disables start and shows the
                // FirmwareInterfaceNotAvailable resource as an Error. The method carries on, so
                // the filter check below can replace that status text with its own.
                if (IsBodeplotModeSupported == false)
                {
                    IsStartEnabled = false;
                    SetCommandStatus(CommandStatus.Error, Application.Current.FindResource("FirmwareInterfaceNotAvailable").ToString());
                }

                //check if the filter slot sets are same
                IsFilterslotConsistent = true;
                // Each filter slot of the target path is checked. A single slot whose selected
                // frequency lies below AutotuningIdentification.AUTOTUNING_MIN_FILTER_FREQUENCY
                // marks the set inconsistent, and the remaining slots do not change that outcome.
                // With zero slots the body never runs and the set counts as consistent. The slot
                // count is read again at every loop test.
                for (Int32 iFlt = 0; iFlt < TcLogic.GetFilterSlotCount(AutotuningBodePlotAdapter.TargetPath); iFlt++)
                {
                    // The selected frequency is read against the normalised input scale for slot
                    // iFlt.
                    Double dFilter = TcLogic.GetSelectedFilterFrequency(GetInputScaleNormalized(), AutotuningBodePlotAdapter.TargetPath, iFlt);
                    if (dFilter < AutotuningIdentification.AUTOTUNING_MIN_FILTER_FREQUENCY)
                    {
                        IsFilterslotConsistent = false;
                    }
                }

                // If both the mode check and the filter check fail, this status text replaces the
                // earlier one; start stays disabled either way.
                if (IsFilterslotConsistent == false)
                {
                    IsStartEnabled = false;
                    SetCommandStatus(CommandStatus.Error, Application.Current.FindResource("FilterSetNotCompatible").ToString());
                }

                //FrequencySteps
                EditorCollectionViewModel.Editors[0].SetRangeWCheck(FrequencyStepsRange);
                // Editor indices are positional: index 0 must be the FrequencySteps editor, and so
                // on down to 13 as the comments list them; a reordered editor collection would
                // give ranges and handlers to the wrong settings.
                EditorCollectionViewModel.Editors[0].ValueChanged += OnValueChanged;

                //MaxStepsPerResponse
                EditorCollectionViewModel.Editors[1].SetRangeWCheck(MaxStepsPerResponseRange);
                EditorCollectionViewModel.Editors[1].ValueChanged += OnValueChanged;

                //MaxFrequency
                EditorCollectionViewModel.Editors[2].SetRangeWCheck(MaxFrequencyRange);
                EditorCollectionViewModel.Editors[2].ValueChanged += OnValueChanged;

                //MinFrequency
                EditorCollectionViewModel.Editors[3].SetRangeWCheck(MinFrequencyRange);
                EditorCollectionViewModel.Editors[3].ValueChanged += OnValueChanged;

                //VelocityBaseAmplitude
                EditorCollectionViewModel.Editors[4].SetRangeWCheck(VelocityBaseAmplitudeRange);
                EditorCollectionViewModel.Editors[4].ValueChanged += OnValueChanged;

                //VelocitySignalAmplitude
                EditorCollectionViewModel.Editors[5].SetRangeWCheck(VelocitySignalAmplitudeRange);
                EditorCollectionViewModel.Editors[5].ValueChanged += OnValueChanged;

                //SmoothingDiameter
                EditorCollectionViewModel.Editors[6].SetRangeWCheck(SmoothingDiameterRange);
                EditorCollectionViewModel.Editors[6].ValueChanged += OnValueChanged;

                //PositionMonitoringWindow
                EditorCollectionViewModel.Editors[7].SetRangeWCheck(PositionMonitoringWindowRange);
                EditorCollectionViewModel.Editors[7].ValueChanged += OnValueChanged;

                //UserDeadTime
                EditorCollectionViewModel.Editors[8].SetRangeWCheck(UserDeadTimeRange);
                EditorCollectionViewModel.Editors[8].ValueChanged += OnValueChanged;

                //MeasureTime
                EditorCollectionViewModel.Editors[9].SetRangeWCheck(MeasureTimeRange);
                EditorCollectionViewModel.Editors[9].ValueChanged += OnValueChanged;

                //SettingTime
                EditorCollectionViewModel.Editors[10].SetRangeWCheck(SettingTimeRange);
                EditorCollectionViewModel.Editors[10].ValueChanged += OnValueChanged;

                //AutoAdjustmentVelocityBaseAmplitudeMaxValue
                EditorCollectionViewModel.Editors[11].SetRangeWCheck(AutoAdjustmentVelocityBaseAmplitudeMaxValueRange);
                EditorCollectionViewModel.Editors[11].ValueChanged += OnValueChanged;

                //AutoAdjustmentVelocitySignalAmplitudeMaxValue
                EditorCollectionViewModel.Editors[12].SetRangeWCheck(AutoAdjustmentVelocitySignalAmplitudeMaxValueRange);
                EditorCollectionViewModel.Editors[12].ValueChanged += OnValueChanged;

                //AutoAdjustmentMaxCurrentThreshold
                EditorCollectionViewModel.Editors[13].SetRangeWCheck(AutoAdjustmentMaxCurrentThresholdRange);
                // Editor 13 gets the provider range here, before the velocity mode check below
                // decides whether it stays editable.
                EditorCollectionViewModel.Editors[13].ValueChanged += OnValueChanged;

                // In velocity mode the max current threshold gets a fixed 0 to 100 range and the
                // auto adjustment threshold 5 to 70, the limits SetValue clamps to. The auto
                // adjustment threshold then starts at the drive's safe current limit, read as a
                // scaled UInt32 from the commissioning adapter at VMDriveIdx; this write goes
                // straight to the adapter and does not pass the clamp in SetValue.
                if (AutotuningBodePlotAdapter.Mode == BodeplotMode.Velocity)
                {
                    CurrentActualValueProvider.SetRange("MaxCurrentThreshold", new Range<Double>(0.0d, 100.0d));
                    CurrentActualValueProvider.SetRange("AutoAdjustmentMaxCurrentThreshold", new Range<Double>(5.0d, 70.0d));
                    AutotuningBodePlotAdapter.AutoAdjustmentMaxCurrentThreshold = TcInit.Instance.TcDriveAdapterCommissioning[VMDriveIdx].GetScaledValue<UInt32>("ParameterDynConfiguration.SafeCurrentLimit");
                }
                else
                {
                    // In every other mode editor 13 is read-only and keeps the value the adapter
                    // holds.
                    EditorCollectionViewModel.Editors[13].IsReadonly = true;
                }

                if (!IsObserverModeSupported)
                {
                    // Editor 14 gets no range in this method; it only turns read-only when the
                    // observer parameter is not supported.
                    EditorCollectionViewModel.Editors[14].IsReadonly = true;
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after success and after a swallowed exception alike; an autotuning error
                // flag overrides any status set above with Error and an empty text.
                if (IsAutotuningError == true)
                {
                    IsStartEnabled = false;

                    SetCommandStatus(CommandStatus.Error, "");
                }

                // Only completes the async method; no work is awaited.
                await Task.FromResult(0);
            }
        }

        /// <summary>
        /// Set through SetProperty like the error flag; this file does not set it.
        /// </summary>
        public Boolean IsAutotuningWarning
        {
            get => isAutotuningWarning;
            set => SetProperty(ref isAutotuningWarning, value);
        }

        public ObservableCollection<String> WarningMessages
        {
            get => warningMessages;
            set => SetProperty(ref warningMessages, value);
        }

        /// <summary>
        /// Maps a status to the take-over permission and the status colour, then stores text and
        /// status. Error forbids take-over and shows red; OK and Warning allow it, in green and
        /// orange; any other status shows gray and leaves CanTakeOver as it was. Text and status
        /// are stored for every status, so passing an empty message clears the previous text.
        /// </summary>
        private void SetCommandStatus(CommandStatus cmdStatus, String message)
        {
            if (cmdStatus == CommandStatus.Error)
            {
                CanTakeOver = false;
                CommandStatusColor = Brushes.Red;
            }
            else if (cmdStatus == CommandStatus.OK)
            {
                CanTakeOver = true;
                CommandStatusColor = Brushes.Green;
            }
            else if (cmdStatus == CommandStatus.Warning)
            {
                CanTakeOver = true;
                CommandStatusColor = Brushes.Orange;
            }
            else
            {
                CommandStatusColor = Brushes.Gray;
            }

            CurrentCommandStatusText = message;
            CurrentCommandStatus = cmdStatus;
        }

        /// <summary>
        /// Plain auto-property without SetProperty, unlike the text and colour. ExecuteCommand
        /// reads it after a run, and only an OK status at that point leads to a final status
        /// update.
        /// </summary>
        public CommandStatus CurrentCommandStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Written by SetCommandStatus together with the colour; an empty string shows no text
        /// beside the colour.
        /// </summary>
        public String CurrentCommandStatusText
        {
            get => curCommandStatusText;
            set => SetProperty(ref curCommandStatusText, value);
        }

        /// <summary>
        /// Red, green, orange or gray, chosen by SetCommandStatus from the status.
        /// </summary>
        public SolidColorBrush CommandStatusColor
        {
            get => commandStatusColor;
            set => SetProperty(ref commandStatusColor, value);
        }

        /// <summary>
        /// Exposed for binding; assigning a different instance goes through SetProperty.
        /// </summary>
        public AutotuningOutputComparatorViewModel AutotuningComparatorViewModel
        {
            get => autotuningComparatorViewModel;
            set => SetProperty(ref autotuningComparatorViewModel, value);
        }

        public AutotuningBodeplotComparatorViewModel BodeplotComparatorViewModel
        {
            get => bodeplotComparatorViewModel;
            set => SetProperty(ref bodeplotComparatorViewModel, value);
        }

        /// <summary>
        /// Only this class can assign the commands.
        /// </summary>
        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// Read-only access to the wrapper that holds the autotuning parameters, the stability
        /// conditions and the four results; SetValue, GetValue and ExecuteCommand all work on this
        /// one instance.
        /// </summary>
        public DMAutotuningWrapper AutotuningWrapper
        {
            get
            {
                return autotuningWrapper;
            }
        }

        /// <summary>
        /// Starts an identification run when bStart is true, otherwise stops autotuning and
        /// restores tracing. IsBusy stays true for the whole call and is cleared in the finally
        /// block even if a step throws. Because the method is async void, an exception that escapes
        /// reaches the synchronization context instead of a caller, and the MRU flag reset at the
        /// end is then skipped.
        /// </summary>
        private async void ExecuteCommand(Boolean bStart)
        {
            Boolean bRes;

            // Receives the message and severity that the screening callback reports.
            var sTcMsg = new TcMessageNotification();

            IsBusy = true;

            try
            {
            if (bStart == true)
            {
                // Both start at -1. dUserDeadtime goes to BackupSetCurrentLimits by reference and
                // may come back changed; dMaxCurrentThreshold goes by value, so that call receives
                // -1 for the threshold.
                Double dUserDeadtime = -1;
                Double dMaxCurrentThreshold = -1;

                //1.: make sure drive comms settings are up-to-date in order to know
                //    if backup/restore must be performed
                TcLogic.CacheDriveCommsSettings(TcInit.Instance.TcDriveAdapter, out TcLogic.DriveCommsSettings driveCommSettings);

                //2.: execute identification                
                TcLogic.InvokeTcDriveClass(() =>
                {
                    // The four results are replaced with fresh objects, so this run starts from
                    // empty results; the same objects are handed to ExecuteBodeplot below.
                    AutotuningWrapper.AutotuningResult1 = new AutotuningResult();
                    AutotuningWrapper.AutotuningResult2 = new AutotuningResult();
                    AutotuningWrapper.AutotuningResult3 = new AutotuningResult();
                    AutotuningWrapper.AutotuningResult4 = new AutotuningResult();

                    // The dispatch adapter is set up only when the drive adapter has none yet.
                    if (TcInit.Instance.TcDriveAdapter.DispatchAdapter is null)
                    {
                        TcLogic.InvokeDispatchAdapter();
                    }

                    // Screening runs before the activation check; its callback copies the reported
                    // message and severity into sTcMsg. The AutotuningIdentification flags tested
                    // next are read after screening has finished.
                    bRes = TcLogic.ScreeningExecution(
                        TcInit.Instance.TcDriveAdapter,
                        (INotification err) =>
                        {
                            sTcMsg.Message = err.Message;
                            sTcMsg.Severity = err.Severity;
                        },
                        ref sTcMsg.Message,
                        (UInt16)sTcMsg.Severity
                        );                        

                    // The bode plot with its backups runs only when autotuning is both activated
                    // and ready; otherwise only the previous filter slots are restored.
                    if (AutotuningIdentification.IsActivated && AutotuningIdentification.IsReady)
                    {
                        //2.1: do the initial preparations
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

                        //initialize AutotuningBodePlotAdapter with the last drive trace settings
                        ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGenerator = BodeplotSGs.MExciter;
                        // The thread running this block has just been switched to the en-US UI
                        // culture and the signal generator to MExciter; the trace settings of the
                        // last screening are then copied into the adapter, which is passed by
                        // reference and may be updated by the conversion.
                        TcDriveTraceSettings vDts = TcLogic.LastScreeningDriveTraceSettings;
                        TcLogic.ConvertDriveTraceSettingsInVMSettings(ref AutotuningBodePlotAdapter, ref vDts);

                        ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[0].TraceFilter =
                            new ListWithEvents<CTraceLink>(((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[0].TraceFilter, (CTraceLink link) =>
                            {
                                // The first three signal generator settings each get their
                                // TraceFilter rebuilt as a ListWithEvents from the existing list.
                                // Its callback gives any link without a Tag the adapter's current
                                // Selection cast to BodeplotTypes, so an untagged link is marked
                                // with the plot type selected at that moment; links that already
                                // carry a Tag keep it.
                                if (link.Tag == null)
                                {
                                    link.Tag = (BodeplotTypes)AutotuningBodePlotAdapter.Selection;
                                }
                            });

                        ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[1].TraceFilter =
                            new ListWithEvents<CTraceLink>(((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[1].TraceFilter, (CTraceLink link) =>
                            {
                                // Same tagging rule for the trace filter of the settings at index
                                // 1.
                                if (link.Tag == null)
                                {
                                    link.Tag = (BodeplotTypes)AutotuningBodePlotAdapter.Selection;
                                }
                            });

                        ((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[2].TraceFilter =
                            new ListWithEvents<CTraceLink>(((ITcDM2BodePlot)AutotuningBodePlotAdapter).SignalGeneratorSettings[2].TraceFilter, (CTraceLink link) =>
                            {
                                // Same tagging rule for the settings at index 2; settings beyond
                                // index 2 keep their trace filters as they are.
                                if (link.Tag == null)
                                {
                                    link.Tag = (BodeplotTypes)AutotuningBodePlotAdapter.Selection;
                                }
                            });

                        //3.: backup drive state and adapt current limits
                        TcLogic.BackupSetCurrentLimits(AutotuningBodePlotAdapter.Acceleration, ref dUserDeadtime, dMaxCurrentThreshold);

                        //4.: backup filters, and apply the commissioning filters
                        TcLogic.ActivateCommissioningFilterSlots();

                        //5.: execute bode plot
                        CalreTra.TcDriveManagerLib.BodeplotWrapper.BodeplotResult result = AutotuningIdentification.OptimizationResult.MechanicalSystemDynamicBehaviorOld;
                        // ExecuteBodeplot assigns result, bodestate and isUnitAuto through out
                        // parameters before it returns, so these starting values are never read
                        // after it.
                        BodeplotWrapper.BodeplotState bodestate = BodeplotWrapper.BodeplotState.IsSuccessful;
                        Boolean isUnitAuto = false;

                        // The mode flag is raised only for the duration of ExecuteBodeplot.
                        AutotuningIdentification.IsInAutotuningMode = true;

                        try
                        {
                            // Fills the four results created at the start of this block and
                            // reports the outcome through result and bodestate; bodestate drives
                            // the message mapping below.
                            TcLogic.ExecuteBodeplot(AutotuningBodePlotAdapter,
                                        AutotuningWrapper.AutotuningResult1,
                                        AutotuningWrapper.AutotuningResult2,
                                        AutotuningWrapper.AutotuningResult3,
                                        AutotuningWrapper.AutotuningResult4,
                                        out result, out bodestate, 0, out isUnitAuto, true);
                        }
                        finally
                        {
                            // If ExecuteBodeplot throws, the mode flag, the filters and the
                            // current limits are still restored.
                            AutotuningIdentification.IsInAutotuningMode = false;

                            //6.: restore filters
                            TcLogic.RestorePreviousFilterSlots();

                            // Current limits are restored after the filters, the reverse of the
                            // backup order, where limits were changed before the filters.
                            TcLogic.RestoreSetCurrentLimits();
                        }

                        // Marked as executed even when the run failed or was cancelled; the
                        // outcome is judged only by the mapping below.
                        AutotuningIdentification.IsBodeplotExecuted = true;

                        String sErrorMessage = "";
                        // Message and severity start empty and OK; an empty message at the end
                        // means nothing is reported.
                        CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity? sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.OK;

                        // A user cancel recorded in StepExecutionResult wins over every bode plot
                        // state and is reported as Information. Otherwise a result other than
                        // Finished is mapped through bodestate, and a Finished result reports
                        // nothing.
                        if (AutotuningWrapper.StepExecutionResult == CalreTra.TcDriveManagerLib.DMAutotuningWrapper.StepExecutionResultCodes.CancelledByUser)
                        {
                            sErrorMessage = Application.Current.FindResource("IdentificationAborted_CancelledByUser").ToString();
                            sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Information;
                        }
                        else
                        {
                            if (AutotuningWrapper.StepExecutionResult != CalreTra.TcDriveManagerLib.DMAutotuningWrapper.StepExecutionResultCodes.Finished)
                            {
                                // For example, StepExecutionResult MaximumIterationsExceeded with
                                // bodestate CancelledByUser gives the MaximumIterationsExceeded
                                // text as Error, while ResponseInvalid with LimitViolation gives
                                // IdentificationFailed as Error.
                                switch (bodestate)
                                {
                                    // A cancelled bode plot is told apart by StepExecutionResult:
                                    // the iteration limit and an invalid response are errors,
                                    // anything else counts as a user cancel with Information.
                                    case BodeplotWrapper.BodeplotState.CancelledByUser:
                                        if (AutotuningWrapper.StepExecutionResult == DMAutotuningWrapper.StepExecutionResultCodes.MaximumIterationsExceeded)
                                        {
                                            sErrorMessage = Application.Current.FindResource("IdentificationAborted_MaximumIterationsExceeded").ToString();
                                            sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Error;
                                        }
                                        else if (AutotuningWrapper.StepExecutionResult == DMAutotuningWrapper.StepExecutionResultCodes.ResponseInvalid)
                                        {
                                            sErrorMessage = Application.Current.FindResource("IdentificationAborted_ResponseInvalid").ToString();
                                            sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Error;
                                        }
                                        else
                                        {
                                            sErrorMessage = Application.Current.FindResource("IdentificationAborted_CancelledByUser").ToString();
                                            sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Information;
                                        }
                                        break;
                                    case BodeplotWrapper.BodeplotState.LimitViolation:
                                        sErrorMessage = Application.Current.FindResource("IdentificationFailed").ToString();
                                        sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Error;
                                        break;
                                    // A communication failure gets its own resource text, still
                                    // with Error severity.
                                    case BodeplotWrapper.BodeplotState.CommunicationFailure:
                                        sErrorMessage = Application.Current.FindResource("IdentificationFailed_CommunciationFailure").ToString();
                                        sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Error;
                                        break;
                                    // Every other state, IsSuccessful included, counts as a failed
                                    // identification here, because this switch is reached only
                                    // when the step did not finish.
                                    case BodeplotWrapper.BodeplotState.Internal:
                                    case BodeplotWrapper.BodeplotState.NotSpecified:
                                    case BodeplotWrapper.BodeplotState.IsSuccessful:
                                    default:
                                        sErrorMessage = Application.Current.FindResource("IdentificationFailed").ToString();
                                        sErrorSeverity = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.Severity.Error;
                                        break;
                                }
                            }
                        }

                        // Reset after it has been read, so the next run does not start with this
                        // run's outcome.
                        AutotuningWrapper.StepExecutionResult = CalreTra.TcDriveManagerLib.DMAutotuningWrapper.StepExecutionResultCodes.NotRun;

                        // A non-empty message is handed as an exception to the wrapper's handler
                        // together with the chosen severity.
                        if (sErrorMessage != "")
                        {
                            //inject into notification object
                            DMAutotuningWrapper.DMAutotuningExceptionHandler.Handle(new Exception(sErrorMessage), sErrorSeverity, null, null);
                        }
                    }
                    else
                    {
                        //If drive trace backup is failed, restore filters, sample times and measuring channels.
                        TcLogic.RestorePreviousFilterSlots();
                    }

                    //revert to backed-up drive comms settings
                    TcLogic.RevertCachedDriveScreenSettings(TcInit.Instance.TcDriveAdapter, driveCommSettings);

                    String sErrorMessages;
                    // Drive screen settings have just been reverted on both the executed and the
                    // skipped path; the drive's recent output messages are collected afterwards.
                    sErrorMessages = TcLogic.CollectAllRecentDriveOuputMessages(TcInit.Instance.TcDriveAdapter);
                    // The final status is set only if the status is still OK; an Error or Warning
                    // set earlier stays. Then a null or empty message string gives the
                    // IdentificationFinished text as OK, and any message turns the status into
                    // Error with an empty text.
                    if (CurrentCommandStatus == CommandStatus.OK)
                    {
                        if (sErrorMessages == "" || sErrorMessages == null)
                        {
                            SetCommandStatus(CommandStatus.OK, Application.Current.FindResource("IdentificationFinished").ToString());
                        }
                        else
                        {
                            SetCommandStatus(CommandStatus.Error, "");
                        }
                    }

                });
            }
            else
            {
                // Stopping clears both the autotuning mode and the activation flag, so a following
                // start skips the bode plot branch until IsActivated is set again.
                AutotuningIdentification.IsInAutotuningMode = false;
                AutotuningIdentification.IsActivated = false;

                //restore sample times and recording channels
                TcLogic.RestoreTracingOnTcException();
            }

            }
            finally
            {
                // Cleared on both paths and also when a step throws.
                IsBusy = false;
            }

            // The MRU change flags are reset after each start or stop that did not throw; an
            // exception leaving the try skips these two lines.
            AutotuningBodePlotAdapter.MRUTimeSettingChanged = false;
            AutotuningBodePlotAdapter.MRUSignalShapeSettingChanged = false;
        }

        /// <summary>
        /// Only this class can assign the command; CanTakeOver, which SetCommandStatus sets, is
        /// false after any Error status.
        /// </summary>
        public ICommand TakeOverCommand { get; private set; }
    }
}
