/*
 * Wraps a MotorPlot and exposes its curve switches, current limits and field-weakening settings as
 * bindable properties. Only the constructor that takes an argument creates the plot, and most
 * members return false or null, or do nothing, while there is no plot. SetUmains only stores the
 * supply type, voltage and negative tolerance factor; UpdateChart copies them into the plot
 * together with the motor and drive data and then redraws. The toggle setters change the plot only
 * when the value differs, then redraw and raise a change notification. Dispose releases the plot.
 */
#nullable disable

using System;
using System.Collections.ObjectModel;
using System.Windows;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorCharacteristicsCurveViewModel : ObservableObject, IDisposable
    {
        public MotorCharacteristicsCurveViewModel()
        {
        }

        public MotorCharacteristicsCurveViewModel(int dpiAwareness)
        {
            initChartMotorCtrl(dpiAwareness);
        }

        ObservableCollection<LegendViewModel> legends = new ObservableCollection<LegendViewModel>();
        Visibility visibility;
        string powSupplyText;
        MotorPlot motorPlot;
        MainSupplyType mainSupply;
        MDDouble umain;
        /// <summary>
        /// Stays 0 until SetUmains is called; from then on it defaults to 0.1 when no factor is
        /// given.
        /// </summary>
        double UmainNegToleranceFactor;

        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                SetProperty(ref visibility, value);
            }
        }

        public ScatterViewModel Scatter
        {
            get { return motorPlot?.Scatter; }
        }

        public string PowerSupplyText
        {
            get { return powSupplyText; }
            set
            {
                SetProperty(ref powSupplyText, value);
            }
        }

        public bool OnlyShowConfigedDriveCurrent
        {
            get
            {
                // Reports true when there is no plot, and setting it then has no effect.
                return motorPlot == null || motorPlot.OnlyShowConfigedDriveCurrent;
            }
            set
            {
                if (motorPlot != null)
                    motorPlot.OnlyShowConfigedDriveCurrent = value;
            }
        }

        internal void SetIsFanApplied(bool isFannApplied)
        {
            if (motorPlot != null)
                motorPlot.IsFanApplied = isFannApplied;
        }

        /// <summary>
        /// If creating the plot throws, the exception is swallowed, motorPlot stays null and both
        /// visibility flags stay false. Otherwise both flags take the plot's initial
        /// ShowStartuplistMotorCurve value.
        /// </summary>
        private void initChartMotorCtrl(int dpiAwareness)
        {
            try
            {
                motorPlot = new MotorPlot(false);
                IsShowConfiguedMotorCurveVisible = IsShowStartuplistMotorCurveVisible = motorPlot.ShowStartuplistMotorCurve;
            }
            catch (Exception)
            {
            }
        }

        public bool ShowStartuplistMotorCurve
        {
            get
            {
                if (motorPlot == null)
                    return false;
                return motorPlot.ShowStartuplistMotorCurve;
            }
            set
            {
                // Comparing with the current value first avoids a redraw and a notification when
                // nothing changes.
                if (motorPlot != null && motorPlot.ShowStartuplistMotorCurve != value)
                {
                    motorPlot.ShowStartuplistMotorCurve = value;
                    motorPlot.UpdatePlot(true);
                    OnPropertyChanged("ShowStartuplistMotorCurve");
                }
            }
        }

        /// <summary>
        /// These flags are plain properties without change notification, so bindings pick up only
        /// the values set during construction.
        /// </summary>
        public bool IsShowStartuplistMotorCurveVisible { get; set; }

        public bool ShowConfiguedMotorCurve
        {
            get
            {
                if (motorPlot == null)
                    return false;
                return motorPlot.ShowConfiguedMotorCurve;
            }
            set
            {
                if (motorPlot != null && motorPlot.ShowConfiguedMotorCurve != value)
                {
                    motorPlot.ShowConfiguedMotorCurve = value;
                    motorPlot.UpdatePlot(true);
                    OnPropertyChanged("ShowConfiguedMotorCurve");
                }
            }
        }
        public bool IsShowConfiguedMotorCurveVisible { get; set; }

        /// <summary>
        /// When both motor arguments are null the chart is reset. Otherwise every input is copied
        /// into the plot, the stored supply voltage and tolerance factor are added, four-quadrant
        /// display is switched off, and the plot is redrawn before Visibility follows
        /// IsPlotVisible. Any exception is swallowed and leaves Visibility as it was.
        /// </summary>
        public void UpdateChart(
            DMMotorType dmMotor,
            DMMotorType startuplistMotorType,
            TcDMDrive dmDrive,
            ControllerType controller,
            MDDouble configedChannelRmsCurrent,
            MDDouble configedChannelPeakCurrent,
            MDDouble deviceMaxDCLinkVoltage)
        {
            try
            {
                if (dmMotor != null || startuplistMotorType != null)
                {
                    try
                    {
                        motorPlot.ConfigedDMMotor = dmMotor;
                        motorPlot.StartuplistDMMotor = startuplistMotorType;
                        motorPlot.DMDrive = dmDrive;
                        motorPlot.Controller = controller;
                        motorPlot.UMain = umain;
                        motorPlot.UMainNegVoltageToleranceFactor = UmainNegToleranceFactor;
                        motorPlot.ConfigedChannelRmsCurrent = configedChannelRmsCurrent;
                        motorPlot.ConfigedChannelPeakCurrent = configedChannelPeakCurrent;
                        motorPlot.DeviceMaxDCLinkVoltage = deviceMaxDCLinkVoltage;
                        motorPlot.FourQuadrant = false;
                        motorPlot.UpdatePlot(true);
                        Visibility = motorPlot.IsPlotVisible ? Visibility.Visible : Visibility.Collapsed;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    Reset();
                }
            }
            catch (Exception)
            {
            }
        }

        public ObservableCollection<LegendViewModel> Legends
        {
            get { return legends; }
        }

        /// <summary>
        /// Clears the configured model and the startup-list motor, redraws, resets all charts,
        /// empties the legends and collapses the view. It does nothing when there is no plot.
        /// </summary>
        internal void Reset()
        {
            if (motorPlot != null)
            {
                motorPlot.ConfigedMotorModel = null;
                motorPlot.StartuplistDMMotor = null;
                motorPlot.UpdatePlot(true);
                motorPlot.ResetAllCharts();
                Legends.Clear();
                Visibility = Visibility.Collapsed;
            }
        }

        public MainSupplyType MainSupply
        {
            get
            {
                return mainSupply;
            }
            set
            {
                SetProperty(ref mainSupply, value);
            }
        }

        public MDDouble Umain
        {
            get
            {
                return umain;
            }
            // Unlike MainSupply, assigning Umain raises no change notification. The value reaches
            // the plot only at the next UpdateChart.
            set
            {
                umain = value;
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so no change notification is raised for MainSupply
        /// or Umain.
        /// </summary>
        internal void SetUmains(
            MainSupplyType mainSupply,
            MDDouble umain,
            double UmainNegToleranceFactor = 0.1)
        {
            this.mainSupply = mainSupply;
            this.umain = umain;
            this.UmainNegToleranceFactor = UmainNegToleranceFactor;
        }


        public bool CombinedCurves
        {
            get
            {
                if (motorPlot == null)
                    return false;
                return motorPlot.combinedCurves;
            }
            set
            {
                if (motorPlot != null && motorPlot.combinedCurves != value)
                {
                    motorPlot.combinedCurves = value;
                    motorPlot.UpdatePlot(false);
                    OnPropertyChanged("CombinedCurves");
                }
            }
        }

        public bool PlotNegativeVoltageTolerance
        {
            get
            {
                if (motorPlot == null)
                    return false;
                return motorPlot.plotNegativeVoltageTolerance;
            }
            set
            {
                if (motorPlot != null && motorPlot.plotNegativeVoltageTolerance != value)
                {
                    motorPlot.plotNegativeVoltageTolerance = value;
                    motorPlot.UpdatePlot(false);
                    OnPropertyChanged("PlotNegativeVoltageTolerance");
                }
            }
        }

        public FieldWeakeningSetting FWSettings
        {
            get
            {
                if (motorPlot != null)
                    return motorPlot.FWSettings;
                return null;
            }
            set
            {
                if (motorPlot != null)
                {
                    motorPlot.FWSettings = value;
                }
            }
        }

        /// <summary>
        /// Replaces the contents of the supported-mode list. If the selected mode is no longer in
        /// the new list, the selection falls back to Disabled; for example, a selected mode missing
        /// from SupportedModes becomes Disabled. Nothing happens when there are no settings.
        /// </summary>
        public void UpdateFWSupportedModes(System.Collections.Generic.List<FieldWeakeningSetting.Mode> SupportedModes)
        {
            if (FWSettings != null)
            {
                FWSettings.SupportedModes.Clear();
                FWSettings.SupportedModes.AddRange(SupportedModes);
                if (!SupportedModes.Contains(FWSettings.SelectedMode))
                {
                    FWSettings.SelectedMode = FieldWeakeningSetting.Mode.Disabled;
                }
            }
        }

        public void Dispose()
        {
            if (motorPlot != null)
                motorPlot.Dispose();
        }
    }
}
