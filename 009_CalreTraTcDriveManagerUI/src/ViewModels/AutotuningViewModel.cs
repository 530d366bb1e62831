/*
 * Builds or rebuilds the editor view models that the autotuning view shows, in four collections:
 * general autotuning settings, stability settings, Bode plot settings (which also hold the expert
 * Bode plot options) and autotuning expert settings. Each section first detaches
 * editor_PropertyChanged from the editors already in its collection and clears it. It then creates
 * new editors, stores each one in its own property, raises a change notification for most of them
 * and appends them in display order. Choice editors list enum descriptions, stability condition
 * keys or the two Boolean strings, and preselect the entry that matches the current value in
 * AutotuningWrapper or the Bode plot adapter. Read-only and visibility flags are computed once
 * from the state at the time of the call. SetEditorDisplayUnit runs only after all four
 * collections are filled, and any exception stops the rebuild without being passed on.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using Privalix.TcDriveCommon.Systems;
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Helper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public partial class AutotuningViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Can be called more than once, because every section tears down its previous editors
        /// before creating new ones. Each editor property is replaced with a new instance, so a
        /// binding or caller holding an old editor keeps a detached object that no longer belongs
        /// to any collection.
        /// </summary>
        public void InitConfigEditors()
        {
            // A throw in any section skips every section after it, including the final
            // SetEditorDisplayUnit call, because everything shares this single try block.
            try
            {
                #region AutotuningSettings Editors

                // The handler is removed before the collection is cleared. Otherwise a discarded
                // editor that is changed later would still call editor_PropertyChanged, and a
                // repeated call would leave stale subscribers behind.
                foreach (DMComplexEditorViewModel editor in DMAutotuningSettingsComplexEditors)
                {
                    editor.PropertyChanged -= editor_PropertyChanged;
                }

                // The collection is cleared only after the handlers are detached; the editors are
                // then added again below in the order the view lists them.
                DMAutotuningSettingsComplexEditors.Clear();


                // Reused for every choice editor. Each assignment below builds a fresh list with
                // new List or ToList, so reassigning the variable never changes the Items of an
                // editor built earlier.
                List<string> pItems;

                // Enum.GetValues returns the members sorted by their underlying value, so the
                // combo order follows the numeric order of the enum and not its declaration order.
                // This list includes every member, unlike the filtered lists further down.
                pItems = Enum.GetValues(typeof(DMAutotuningWrapper.AutotuningTuningMode)).Cast<DMAutotuningWrapper.AutotuningTuningMode>().Select(v => v.GetDescription()).ToList();
                // SelectedIndex comes from IndexOf on the description strings. If the current
                // mode's description is missing from the list, the index is -1. If two members
                // share a description, the first match wins.
                OptimizationModeEditor = new DMComplexEditorViewModel()
                {
                    Name = sOptimizationModeEditorName,
                    Description = Culture.Strings.AutoTuningMode,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningWrapper.Mode.GetDescription()),
                };
                // The handler is attached only after the object initializer has set Items and
                // SelectedIndex, so editor_PropertyChanged does not see those initial assignments.
                OptimizationModeEditor.PropertyChanged += editor_PropertyChanged;
                DMAutotuningSettingsComplexEditors.Add(OptimizationModeEditor);

                // This list is ordered False, True, so index 0 means false here. For example,
                // EnableFilterCalculation true gives ToString "True" and IndexOf returns 1. The
                // other Boolean editors in this method use their own order, so index meaning
                // differs between them.
                pItems = new List<string> { false.ToString(), true.ToString() };
                EnableFilterCalculationEditor = new DMComplexEditorViewModel()
                {
                    Name = sEnableFilterCalculationEditorName,
                    Description = Culture.Strings.EnableFilterCalculation,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningWrapper.EnableFilterCalculation.ToString()),
                };
                EnableFilterCalculationEditor.PropertyChanged += editor_PropertyChanged;
                DMAutotuningSettingsComplexEditors.Add(EnableFilterCalculationEditor);

                // This list is ordered True, False, which is the reverse of the list above. For
                // example, IsAutoAdjustmentVelocityAmplitude true gives index 0 and false gives 1.
                pItems = new List<string> { true.ToString(), false.ToString() };
                IsAutoAdjustmentVelocityAmplitudeEditor = new DMComplexEditorViewModel()
                {
                    Name = sIsAutoAdjustmentVelocityAmplitudeEditorName,
                    Description = Culture.Strings.AutoAdjustCurrent,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.IsAutoAdjustmentVelocityAmplitude.ToString()),
                };
                IsAutoAdjustmentVelocityAmplitudeEditor.PropertyChanged += editor_PropertyChanged;
                // Tells bindings that the property now refers to a new editor instance, since the
                // old one was dropped from the collection above.
                RaisePropertyChanged(nameof(IsAutoAdjustmentVelocityAmplitudeEditor));
                DMAutotuningSettingsComplexEditors.Add(IsAutoAdjustmentVelocityAmplitudeEditor);

                // Ordered True, False like the auto-adjustment list, so a true
                // EnableLoadInertiaMassCalculation selects index 0.
                pItems = new List<string> { true.ToString(), false.ToString() };
                EnableLoadInertiaMassCalculationEditor = new DMComplexEditorViewModel()
                {
                    Name = sEnableLoadInertiaMassCalculationEditorName,
                    Description = Culture.Strings.Autotuning_EnableMassInertiaCalculation,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningWrapper.EnableLoadInertiaMassCalculation.ToString()),
                };
                EnableLoadInertiaMassCalculationEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(EnableLoadInertiaMassCalculationEditor));
                DMAutotuningSettingsComplexEditors.Add(EnableLoadInertiaMassCalculationEditor);



                #endregion AutotuningSettings Editors

                #region AutotuningStabilitySettings Editors

                // Same detach-then-clear sequence as the general settings section, applied to the
                // stability collection.
                foreach (DMComplexEditorViewModel editor in DMAutotuningStabilitySettingsComplexEditors)
                {
                    editor.PropertyChanged -= editor_PropertyChanged;
                }

                DMAutotuningStabilitySettingsComplexEditors.Clear();
                // The items follow the enumeration order of the StabilityConditions keys, shown
                // through their descriptions. The selected condition is found by description, so a
                // condition that is not among the keys yields -1.
                pItems = new List<string>(AutotuningWrapper.StabilityConditions.Keys.Select(p => p.GetDescription()));
                LoadCategoryEditor = new DMComplexEditorViewModel()
                {
                    Name = sLoadCategoryEditorName,
                    Description = Culture.Strings.LoadCategory,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningWrapper.SelectedStabilityCondition.GetDescription()),
                };
                LoadCategoryEditor.PropertyChanged += editor_PropertyChanged;
                DMAutotuningStabilitySettingsComplexEditors.Add(LoadCategoryEditor);

                // Value editors are created by NewEditor from a name and an optional unit type.
                // Here no unit type is passed, and a fixed display unit string is assigned
                // instead.
                MaxClosedLoopGainSuspensionEditor = NewEditor(sMaxClosedLoopGainSuspensionEditorName, null);

                // This method attaches no editor_PropertyChanged handler to editors created by
                // NewEditor; only the choice editors built here are subscribed directly.
                MaxClosedLoopGainSuspensionEditor.Description = Culture.Strings.MaxClosedLoopGainSuspension;
                MaxClosedLoopGainSuspensionEditor.CurrentDisplayUnit = Culture.Strings.Dezibel;
                RaisePropertyChanged(nameof(MaxClosedLoopGainSuspensionEditor));
                DMAutotuningStabilitySettingsComplexEditors.Add(MaxClosedLoopGainSuspensionEditor);

                // Same pattern as the suspension gain editor: no unit type, with decibels set as a
                // display string.
                MaxClosedLoopGainResonanceEditor = NewEditor(sMaxClosedLoopGainResonanceEditorName, null);
                MaxClosedLoopGainResonanceEditor.Description = Culture.Strings.MaxClosedLoopGainResonance;
                MaxClosedLoopGainResonanceEditor.CurrentDisplayUnit = Culture.Strings.Dezibel;
                RaisePropertyChanged(nameof(MaxClosedLoopGainResonanceEditor));
                DMAutotuningStabilitySettingsComplexEditors.Add(MaxClosedLoopGainResonanceEditor);

                // Decibel threshold, built the same way as the two closed-loop gain editors before
                // it.
                GainMarginThresholdEditor = NewEditor(sGainMarginThresholdEditorName, null);
                GainMarginThresholdEditor.Description = Culture.Strings.GainMarginThreshold;
                GainMarginThresholdEditor.CurrentDisplayUnit = Culture.Strings.Dezibel;
                RaisePropertyChanged(nameof(GainMarginThresholdEditor));
                DMAutotuningStabilitySettingsComplexEditors.Add(GainMarginThresholdEditor);

                // Unlike the three decibel editors in this section, this one is given a degree
                // display unit.
                PhaseMarginThresholdEditor = NewEditor(sPhaseMarginThresholdEditorName, null);
                PhaseMarginThresholdEditor.Description = Culture.Strings.PhaseMarginThreshold;
                PhaseMarginThresholdEditor.CurrentDisplayUnit = Culture.Strings.Degree;
                RaisePropertyChanged(nameof(PhaseMarginThresholdEditor));
                DMAutotuningStabilitySettingsComplexEditors.Add(PhaseMarginThresholdEditor);

                #endregion AutotuningStabilitySettings Editors

                #region AutotuningBodePlotSettings Editors

                // The Bode plot collection also receives every editor in the expert settings
                // region below, so clearing it here removes both groups.
                foreach (DMComplexEditorViewModel editor in DMBodeSettingsComplexEditors)
                {
                    editor.PropertyChanged -= editor_PropertyChanged;
                }

                DMBodeSettingsComplexEditors.Clear();

                // Frequency editors pass UnitType.FREQUENCY and set no display unit string here,
                // unlike the editors created with a null unit type.
                MaxFrequencyEditor = NewEditor(sMaxFrequencyEditorName, UnitType.FREQUENCY);
                MaxFrequencyEditor.Description = Culture.Strings.MaxFrequency;
                RaisePropertyChanged(nameof(MaxFrequencyEditor));
                DMBodeSettingsComplexEditors.Add(MaxFrequencyEditor);

                MinFrequencyEditor = NewEditor(sMinFrequencyEditorName, UnitType.FREQUENCY);
                MinFrequencyEditor.Description = Culture.Strings.MinFrequency;
                RaisePropertyChanged(nameof(MinFrequencyEditor));
                DMBodeSettingsComplexEditors.Add(MinFrequencyEditor);

                // The step count is treated as a unitless scalar.
                FrequencyStepsEditor = NewEditor(sFrequencyStepsEditorName, UnitType.SCALAR);
                FrequencyStepsEditor.Description = Culture.Strings.FrequencySteps;
                RaisePropertyChanged(nameof(FrequencyStepsEditor));
                DMBodeSettingsComplexEditors.Add(FrequencyStepsEditor);

                // No unit type is passed; degrees are assigned directly as the display string.
                PositionMonitoringWindowEditor = NewEditor(sPositionMonitoringWindowEditorName, null);
                PositionMonitoringWindowEditor.CurrentDisplayUnit = Culture.Strings.Degree;
                PositionMonitoringWindowEditor.Description = Culture.Strings.PositionMonitoringWindow;
                RaisePropertyChanged(nameof(PositionMonitoringWindowEditor));
                DMBodeSettingsComplexEditors.Add(PositionMonitoringWindowEditor);

                // The choices are the scaling mode enum's descriptions in numeric order. The
                // current value is read through the AutotuningBodePlotAdapter property, while most
                // neighbouring editors read the autotuningBodePlotAdapter field.
                pItems = Enum.GetValues(typeof(TcDM2BodeplotVelocityAmplitudeScalingMode)).Cast<TcDM2BodeplotVelocityAmplitudeScalingMode>().Select(v => v.GetDescription()).ToList();
                VelocityAmplitudeScalingModeEditor = new DMComplexEditorViewModel()
                {
                    Name = sVelocityAmplitudeScalingModeEditorName,
                    Description = Culture.Strings.VelocityAmplitudeScalingMode,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningBodePlotAdapter.VelocityAmplitudeScalingMode.GetDescription()),
                };
                VelocityAmplitudeScalingModeEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(VelocityAmplitudeScalingModeEditor));
                DMBodeSettingsComplexEditors.Add(VelocityAmplitudeScalingModeEditor);

                // Shown in degrees per second and made read-only just below, so this editor
                // displays the base amplitude without accepting input.
                VelocityBaseAmplitudeEditor = NewEditor(sVelocityBaseAmplitudeEditorName, null);
                VelocityBaseAmplitudeEditor.CurrentDisplayUnit = Culture.Strings.DegreePerSecond;
                VelocityBaseAmplitudeEditor.Description = Culture.Strings.VelocityBaseAmplitude;
                VelocityBaseAmplitudeEditor.IsEditorable = false;
                RaisePropertyChanged(nameof(VelocityBaseAmplitudeEditor));
                DMBodeSettingsComplexEditors.Add(VelocityBaseAmplitudeEditor);

                // Read-only like the base amplitude editor, with the same degrees-per-second
                // display unit.
                VelocitySignalAmplitudeEditor = NewEditor(sVelocitySignalAmplitudeEditorName, null);
                VelocitySignalAmplitudeEditor.CurrentDisplayUnit = Culture.Strings.DegreePerSecond;
                VelocitySignalAmplitudeEditor.Description = Culture.Strings.VelocitySignalAmplitude;
                VelocitySignalAmplitudeEditor.IsEditorable = false;
                RaisePropertyChanged(nameof(VelocitySignalAmplitudeEditor));
                DMBodeSettingsComplexEditors.Add(VelocitySignalAmplitudeEditor);

                #region AutotuningExpertSettings

                // Visible only when auto-adjustment is on and expert settings are visible. For
                // example, auto-adjustment true with expert settings hidden gives false. The flag
                // is computed once here and not updated by this method afterwards.
                AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor = NewEditor(sAutoAdjustmentVelocityBaseAmplitudeMaxValueEditorName, null);
                AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor.CurrentDisplayUnit = Culture.Strings.DegreePerSecond;
                AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor.Description = Culture.Strings.VelocityBaseAmplitudeMaxValue;
                AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor.IsVisible = autotuningBodePlotAdapter.IsAutoAdjustmentVelocityAmplitude && IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor));
                DMBodeSettingsComplexEditors.Add(AutoAdjustmentVelocityBaseAmplitudeMaxValueEditor);

                // Uses the same two-condition visibility rule as the base amplitude maximum editor
                // above.
                AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor = NewEditor(sAutoAdjustmentVelocitySignalAmplitudeMaxValueEditorName, null);
                AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor.CurrentDisplayUnit = Culture.Strings.DegreePerSecond;
                AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor.Description = Culture.Strings.VelocitySignalAmplitudeMaxValue;
                AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor.IsVisible = autotuningBodePlotAdapter.IsAutoAdjustmentVelocityAmplitude && IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor));
                DMBodeSettingsComplexEditors.Add(AutoAdjustmentVelocitySignalAmplitudeMaxValueEditor);

                // The percent sign is a literal and not a localized string, and no visibility rule
                // is applied here.
                AutoAdjustmentMaxCurrentThresholdEditor = NewEditor(sAutoAdjustmentMaxCurrentThresholdEditorName, null);
                AutoAdjustmentMaxCurrentThresholdEditor.CurrentDisplayUnit = "%";
                AutoAdjustmentMaxCurrentThresholdEditor.Description = Culture.Strings.AutotuningAutoadjustmentMaxCurrentThreshold;
                RaisePropertyChanged(nameof(AutoAdjustmentMaxCurrentThresholdEditor));
                DMBodeSettingsComplexEditors.Add(AutoAdjustmentMaxCurrentThresholdEditor);

                // Unlike the other choice editors, this initializer sets neither Items nor
                // SelectedIndex.
                DynamicContainerIdEditor = new DMComplexEditorViewModel()
                {
                    Name = sDynamicContainerIdEditorName,
                    Description = Culture.Strings.DynamicContainerId,
                };
                // Called by editor name after the new instance is already stored in
                // DynamicContainerIdEditor and before editor_PropertyChanged is attached to it.
                RefreshComboboxEditor(sDynamicContainerIdEditorName);
                DynamicContainerIdEditor.PropertyChanged += editor_PropertyChanged;
                DMBodeSettingsComplexEditors.Add(DynamicContainerIdEditor);

                // Ordered True, False, so a true CheckDriveLimitations selects index 0.
                pItems = new List<string> { true.ToString(), false.ToString() };
                CheckDriveLimitationsEditor = new DMComplexEditorViewModel()
                {
                    Name = sCheckDriveLimitationsEditorName,
                    Description = Culture.Strings.CheckDriveLimitations,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.CheckDriveLimitations.ToString())
                };
                CheckDriveLimitationsEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(CheckDriveLimitationsEditor));
                DMBodeSettingsComplexEditors.Add(CheckDriveLimitationsEditor);

                // Editable only while the adapter's signal generator is Stepwise. With any other
                // generator the step limit stays visible but read-only, as of the time of this
                // call.
                MaxStepsPerResponseEditor = NewEditor(sMaxStepsPerResponseEditorName, UnitType.SCALAR);
                MaxStepsPerResponseEditor.Description = Culture.Strings.MaxStepsPerResponse;
                MaxStepsPerResponseEditor.IsEditorable = autotuningBodePlotAdapter.SignalGenerator == TcDM2BodeplotSignalGenerator.Stepwise;
                RaisePropertyChanged(nameof(MaxStepsPerResponseEditor));
                DMBodeSettingsComplexEditors.Add(MaxStepsPerResponseEditor);

                // Lists every signal generator in numeric enum order, with the adapter's current
                // generator preselected by description.
                pItems = Enum.GetValues(typeof(TcDM2BodeplotSignalGenerator)).Cast<TcDM2BodeplotSignalGenerator>().Select(v => v.GetDescription()).ToList();
                SignalGeneratorEditor = new DMComplexEditorViewModel()
                {
                    Name = sSignalGeneratorEditorName,
                    Description = Culture.Strings.SignalGenerator,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.SignalGenerator.GetDescription()),
                };
                SignalGeneratorEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(SignalGeneratorEditor));
                DMBodeSettingsComplexEditors.Add(SignalGeneratorEditor);

                // Ordered False, True, so a true smoothing flag selects index 1.
                pItems = new List<string> { false.ToString(), true.ToString()};
                SmoothingEditor = new DMComplexEditorViewModel()
                {
                    Name = sSmoothingEditorName,
                    Description = Culture.Strings.Smoothing,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.SignalGeneratorSettings[AutotuningBodePlotAdapter.SignalGenerator].Smoothing.ToString()),
                };
                // Smoothing is read-only for the Chirp generator and editable for the others, and
                // it is shown only while expert settings are visible.
                SmoothingEditor.IsEditorable = autotuningBodePlotAdapter.SignalGenerator != TcDM2BodeplotSignalGenerator.Chirp;
                SmoothingEditor.IsVisible = IsAutotuningExpertSettingsVisible;
                SmoothingEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(SmoothingEditor));
                DMBodeSettingsComplexEditors.Add(SmoothingEditor);

                // Follows the same Chirp and expert-visibility rules as the smoothing choice just
                // above, so the flag and its diameter are enabled together.
                SmoothingDiameterEditor = NewEditor(sSmoothingDiameterEditorName, UnitType.SCALAR);
                SmoothingDiameterEditor.Description = Culture.Strings.SmootingDiameter;
                SmoothingDiameterEditor.IsEditorable = autotuningBodePlotAdapter.SignalGenerator != TcDM2BodeplotSignalGenerator.Chirp;
                SmoothingDiameterEditor.IsVisible = IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(SmoothingDiameterEditor));
                DMBodeSettingsComplexEditors.Add(SmoothingDiameterEditor);

                // The three time editors that follow take seconds as their display unit and are
                // shown only while expert settings are visible.
                UserDeadTimeEditor = NewEditor(sUserDeadTimeEditorName, null);
                UserDeadTimeEditor.CurrentDisplayUnit = Culture.Strings.Second;
                UserDeadTimeEditor.Description = Culture.Strings.UserDeadTime;
                UserDeadTimeEditor.IsVisible = IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(UserDeadTimeEditor));
                DMBodeSettingsComplexEditors.Add(UserDeadTimeEditor);

                // Measurement time: seconds, hidden unless expert settings are visible.
                MeasureTimeEditor = NewEditor(sMeasureTimeEditorName, null);
                MeasureTimeEditor.CurrentDisplayUnit = Culture.Strings.Second;
                MeasureTimeEditor.Description = Culture.Strings.MeasureTime;
                MeasureTimeEditor.IsVisible = IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(MeasureTimeEditor));
                DMBodeSettingsComplexEditors.Add(MeasureTimeEditor);

                // Setting time: same unit and visibility rule as the measurement time editor.
                SettingTimeEditor = NewEditor(sSettingTimeEditorName, null);
                SettingTimeEditor.CurrentDisplayUnit = Culture.Strings.Second;
                SettingTimeEditor.Description = Culture.Strings.SettingTime;
                SettingTimeEditor.IsVisible = IsAutotuningExpertSettingsVisible;
                RaisePropertyChanged(nameof(SettingTimeEditor));
                DMBodeSettingsComplexEditors.Add(SettingTimeEditor);

                // Ordered False, True, so a true AutoScale selects index 1.
                pItems = new List<string> { false.ToString(), true.ToString() };
                AutoScaleEditor = new DMComplexEditorViewModel()
                {
                    Name = sAutoScaleEditorName,
                    Description = Culture.Strings.AutoscaleGain,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.AutoScale.ToString()),
                };
                AutoScaleEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(AutoScaleEditor));
                DMBodeSettingsComplexEditors.Add(AutoScaleEditor);

                // The trace level list covers every member of the enum in numeric order.
                pItems = Enum.GetValues(typeof(TcDM2BodeplotTraceLevel)).Cast<TcDM2BodeplotTraceLevel>().Select(v => v.GetDescription()).ToList();
                TraceLevelEditor = new DMComplexEditorViewModel()
                {
                    Name = sTraceLevelEditorName,
                    Description = Culture.Strings.BodeplotTraceLevel,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.TraceLevel.GetDescription()),
                };
                TraceLevelEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(TraceLevelEditor));
                DMBodeSettingsComplexEditors.Add(TraceLevelEditor);

                #endregion AutotuningExpertSettings

                #endregion AutotuningBodePlotSettings Editors

                #region AutotuningExpert Editors

                // Same detach-then-clear sequence, applied to the expert collection; the expert
                // Bode plot editors above are not part of it.
                foreach (DMComplexEditorViewModel editor in DMAutotuningExpertSettingsComplexEditors)
                {
                    editor.PropertyChanged -= editor_PropertyChanged;
                }

                DMAutotuningExpertSettingsComplexEditors.Clear();

                // Only members whose value is greater than zero are listed. If the adapter's
                // current BodeplotMode is a zero-valued member, its description is missing from
                // the list and SelectedIndex becomes -1.
                pItems = Enum.GetValues(typeof(TcDM2BodeplotMode)).Cast<TcDM2BodeplotMode>().Where(p => p > 0).Select(v => v.GetDescription()).ToList();
                BodeplotModeEditor = new DMComplexEditorViewModel()
                {
                    Name = sBodeplotModeEditorName,
                    Description = Culture.Strings.BodeplotMode,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.BodeplotMode.GetDescription()),
                };
                BodeplotModeEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(BodeplotModeEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(BodeplotModeEditor);


                // Uses the same positive-value filter as the Bode plot mode list, so a zero-valued
                // ValidationMode also selects nothing.
                pItems = Enum.GetValues(typeof(DMAutotuningWrapper.AutotuningValidationMode)).Cast<DMAutotuningWrapper.AutotuningValidationMode>().Where(p => p > 0).Select(v => v.GetDescription()).ToList();
                ValidationModeEditor = new DMComplexEditorViewModel()
                {
                    Name = sValidationModeEditorName,
                    Description = Culture.Strings.AutotuningValidationModeInterface,
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(AutotuningWrapper.ValidationMode.GetDescription()),
                };
                ValidationModeEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(ValidationModeEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(ValidationModeEditor);

                // initialize value editors

                AccuracyEditor = NewEditor(sAccuracyEditorName, UnitType.SCALAR);
                // A unitless scalar with a localized description, unlike most editors in this
                // section.
                AccuracyEditor.Description = Culture.Strings.Accuracy;
                RaisePropertyChanged(nameof(AccuracyEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(AccuracyEditor);

                MinOptimizationFrequencyEditor = NewEditor(sMinOptimizationFrequencyEditorName, UnitType.SCALAR);
                // This and most of the following expert editors use fixed English descriptions
                // instead of Culture.Strings, so they show the same text in every culture.
                MinOptimizationFrequencyEditor.Description = "Min. optimization frequency";
                RaisePropertyChanged(nameof(MinOptimizationFrequencyEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(MinOptimizationFrequencyEditor);

                MaxOptimizationFrequencyEditor = NewEditor(sMaxOptimizationFrequencyEditorName, UnitType.SCALAR);
                MaxOptimizationFrequencyEditor.Description = "Max. optimization frequency";
                RaisePropertyChanged(nameof(MaxOptimizationFrequencyEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(MaxOptimizationFrequencyEditor);

                // The three relaxation editors are unitless scalars and differ only in name and
                // description.
                RelaxationMaximumClgEditor = NewEditor(sRelaxationMaximumClgEditorName, UnitType.SCALAR);
                RelaxationMaximumClgEditor.Description = "Relaxation max. cl-gain";
                RaisePropertyChanged(nameof(RelaxationMaximumClgEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(RelaxationMaximumClgEditor);

                RelaxationGainMarginEditor = NewEditor(sRelaxationGainMarginEditorName, UnitType.SCALAR);
                RelaxationGainMarginEditor.Description = "Relaxation gain margin";
                RaisePropertyChanged(nameof(RelaxationGainMarginEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(RelaxationGainMarginEditor);

                RelaxationPhaseMarginEditor = NewEditor(sRelaxationPhaseMarginEditorName, UnitType.SCALAR);
                RelaxationPhaseMarginEditor.Description = "Relaxation phase margin";
                RaisePropertyChanged(nameof(RelaxationPhaseMarginEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(RelaxationPhaseMarginEditor);

                // The Kp bounds use no unit type and the newton-metre per voltage display unit.
                KpLowerBoundEditor = NewEditor(sKpLowerBoundEditorName, null);
                KpLowerBoundEditor.Description = "Kp lower bound";
                KpLowerBoundEditor.CurrentDisplayUnit = Culture.Strings.NewtonmetrePerVoltage;
                RaisePropertyChanged(nameof(KpLowerBoundEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(KpLowerBoundEditor);

                KpUpperBoundEditor = NewEditor(sKpUpperBoundEditorName, null);
                KpUpperBoundEditor.Description = "Kp upper bound";
                KpUpperBoundEditor.CurrentDisplayUnit = Culture.Strings.NewtonmetrePerVoltage;
                RaisePropertyChanged(nameof(KpUpperBoundEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(KpUpperBoundEditor);

                // The Tn bounds use no unit type and seconds as their display unit.
                TnLowerBoundEditor = NewEditor(sTnLowerBoundEditorName, null);
                TnLowerBoundEditor.Description = "Tn lower bound";
                TnLowerBoundEditor.CurrentDisplayUnit = Culture.Strings.Second;
                RaisePropertyChanged(nameof(TnLowerBoundEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(TnLowerBoundEditor);

                TnUpperBoundEditor = NewEditor(sTnUpperBoundEditorName, null);
                TnUpperBoundEditor.Description = "Tn upper bound";
                TnUpperBoundEditor.CurrentDisplayUnit = Culture.Strings.Second;
                RaisePropertyChanged(nameof(TnUpperBoundEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(TnUpperBoundEditor);

                // The change limit and the filter tolerances that follow are unitless scalars.
                ChangeLimitEditor = NewEditor(sChangeLimitEditorName, UnitType.SCALAR);
                ChangeLimitEditor.Description = "Change limit";
                RaisePropertyChanged(nameof(ChangeLimitEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(ChangeLimitEditor);

                FilterBandwidthToleranceEditor = NewEditor(sFilterBandwidthToleranceEditorName, UnitType.SCALAR);
                FilterBandwidthToleranceEditor.Description = "Filter bandwidth tolerance";
                RaisePropertyChanged(nameof(FilterBandwidthToleranceEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(FilterBandwidthToleranceEditor);

                FilterCtrlToleranceEditor = NewEditor(sFilterCtrlToleranceEditorName, UnitType.SCALAR);
                FilterCtrlToleranceEditor.Description = "Filter ctrl tolerance";
                RaisePropertyChanged(nameof(FilterCtrlToleranceEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(FilterCtrlToleranceEditor);

                // The filter 1 editors are all unitless scalars, including the minimum frequency,
                // which is not created with UnitType.FREQUENCY.
                Filter1MinFrequencyEditor = NewEditor(sFilter1MinFrequencyEditorName, UnitType.SCALAR);
                Filter1MinFrequencyEditor.Description = "Filter 1 min. frequency";
                RaisePropertyChanged(nameof(Filter1MinFrequencyEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(Filter1MinFrequencyEditor);

                Filter1KpToleranceEditor = NewEditor(sFilter1KpToleranceEditorName, UnitType.SCALAR);
                Filter1KpToleranceEditor.Description = "Filter 1 Kp tolerance";
                RaisePropertyChanged(nameof(Filter1KpToleranceEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(Filter1KpToleranceEditor);

                Filter1TnToleranceEditor = NewEditor(sFilter1TnToleranceEditorName, UnitType.SCALAR);
                Filter1TnToleranceEditor.Description = "Filter 1 Tn tolerance";
                RaisePropertyChanged(nameof(Filter1TnToleranceEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(Filter1TnToleranceEditor);

                // The only filter 2 editor with a decibel display unit; its relaxation counterpart
                // below is scalar.
                Filter2MaximumClgEditor = NewEditor(sFilter2MaximumClgEditorName, null);
                Filter2MaximumClgEditor.Description = "Filter 2 max. cl-gain";
                Filter2MaximumClgEditor.CurrentDisplayUnit = Culture.Strings.Dezibel;
                RaisePropertyChanged(nameof(Filter2MaximumClgEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(Filter2MaximumClgEditor);

                Filter2RelaxationMaximumClgEditor = NewEditor(sFilter2RelaxationMaximumClgEditorName, UnitType.SCALAR);
                Filter2RelaxationMaximumClgEditor.Description = "Filter 2 relaxation max. cl-gain";
                RaisePropertyChanged(nameof(Filter2RelaxationMaximumClgEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(Filter2RelaxationMaximumClgEditor);

                // Created with a null unit type and given no display unit string in this method.
                PeakToleranceEditor = NewEditor(sPeakToleranceEditorName, null);
                PeakToleranceEditor.Description = "Peak tolerance";
                RaisePropertyChanged(nameof(PeakToleranceEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(PeakToleranceEditor);

                // Like the peak tolerance, this gets neither a unit type nor a display unit here.
                FrictionCompensationThresholdEditor = NewEditor(sFrictionCompensationThresholdEditorName, null);
                FrictionCompensationThresholdEditor.Description = "Friction compensation threshold";
                RaisePropertyChanged(nameof(FrictionCompensationThresholdEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(FrictionCompensationThresholdEditor);

                // Closed-loop gain deviation, shown in decibels with a localized description.
                ClosedLoopGainDeviationAt1HzEditor = NewEditor(sClosedLoopGainDeviationAt1HzEditorName, null);
                ClosedLoopGainDeviationAt1HzEditor.Description = Culture.Strings.ClosedLoopGainDeviationAt1Hz;
                ClosedLoopGainDeviationAt1HzEditor.CurrentDisplayUnit = Culture.Strings.Dezibel;
                RaisePropertyChanged(nameof(ClosedLoopGainDeviationAt1HzEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(ClosedLoopGainDeviationAt1HzEditor);

                // Ordered True, False, so a true automatic-calculation flag selects index 0.
                pItems = new List<string> { true.ToString(), false.ToString() };
                MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomaticallyEditor = new DMComplexEditorViewModel
                {
                    Name = sMechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomaticallyEditorName,
                    Description = "Auto. velo/torque correction",
                    Items = pItems,
                    SelectedIndex = pItems.IndexOf(autotuningBodePlotAdapter.MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomatically.ToString()),
                };
                MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomaticallyEditor.PropertyChanged += editor_PropertyChanged;
                RaisePropertyChanged(nameof(MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomaticallyEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomaticallyEditor);

                // Read-only, with a literal "dB" unit. It is the last editor added before
                // SetEditorDisplayUnit runs over the filled collections.
                MechanicResponseVeloTorqueGainCorrectionFactorEditor = NewEditor(sMechanicResponseVeloTorqueGainCorrectionFactorEditorName, null);
                MechanicResponseVeloTorqueGainCorrectionFactorEditor.CurrentDisplayUnit = "dB";
                MechanicResponseVeloTorqueGainCorrectionFactorEditor.Description = "Velo/Torque correction factor";
                MechanicResponseVeloTorqueGainCorrectionFactorEditor.IsEditorable = false;
                RaisePropertyChanged(nameof(MechanicResponseVeloTorqueGainCorrectionFactorEditor));
                DMAutotuningExpertSettingsComplexEditors.Add(MechanicResponseVeloTorqueGainCorrectionFactorEditor);

                // commit default unit
                SetEditorDisplayUnit();

                #endregion AutotuningExpert Editors
            }
            catch (Exception ex)
            {
                // The exception text is built and discarded, so no error reaches the caller. Any
                // collection keeps only the editors added before the failure, and
                // SetEditorDisplayUnit does not run.
                ex.ToString();
            }
        }

    
    }
}
