/*
 * Draws torque-or-force versus speed charts into a ScatterViewModel for a drive's configured motor
 * and, optionally, its startup-list motor. UpdatePlot first derives both motor models from the
 * drive's ProductRevision and the two DMMotorType objects. It then passes each model to the
 * routine for its type (synchronous, asynchronous, BLDC or rotary stepper), which adds axes and
 * series, and finally rescales the coordinate system it drew on. Synchronous curves are calculated
 * into a per-model cache entry and drawn from it. Most setters store a value and, while AutoUpdate
 * is on, trigger a full redraw. DMDrive, the DM motor, FWSettings and the Show flags do not, so
 * callers set those before calling UpdatePlot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcMotionDesignerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Helper

{
  public class MotorPlot : IDisposable
  {
    /// <summary>
    /// Selects which style set a cache entry gets: UpdatePlot draws the startup-list model as
    /// Startuplist and the configured model as ScannedOrSelected.
    /// </summary>
    private enum MotorModelSource {ScannedOrSelected, Startuplist};

    /// <summary>
    /// Cache entry for one synchronous model. calculatePlotForSynchronMotorModel fills the curve
    /// fields and printPlotForSynchronMotorModel reads them. The line styles are fixed once, at
    /// construction, from the source. Curve fields stay null until a calculation assigns them, and
    /// the print step checks each one before drawing it.
    /// </summary>
    private class SynchronMotorModelPlotBouds
    {
      #region MotorBoundaryCurves
      internal BoundaryCurves motorBound = null;
      #endregion

      #region MotorBoundaryCurvesFW
      internal BoundaryCurves motorBoundFW = null;
      #endregion

      #region VoltageTolerance
      internal BoundaryCurves negativeVoltageToleranceMotorBound = null;
      internal BoundaryCurves negativeVoltageToleranceMotorBoundFW = null;
      #endregion

      #region RmsOperationPoints
      /// <summary>
      /// Holds at most one point. Each calculation replaces the list and adds only the operating
      /// point at the highest RMS voltage not above UMain, and only if that point passes the speed
      /// check.
      /// </summary>
      internal List<RmsOperationPoint> motorRmsPoints = null;
      #endregion

      #region DriveBoundaryCurves
      /// <summary>
      /// Drive limit curves derived from the configured channel RMS and peak currents. They exist
      /// only when a DriveModule was available during calculation.
      /// </summary>
      internal BoundaryCurves driveCurve = null;
      internal BoundaryCurves driveCurveFW = null;
      internal BoundaryCurves negativeVoltageToleranceDriveCurveFW = null;
      #endregion

      #region MotorModelPlotStyles
      internal TcDM2ScopeGraphLineStyle DriveNomianlCurveStyle;
      internal TcDM2ScopeGraphLineStyle DriveMaximalCurveStyle;
      internal TcDM2ScopeGraphLineStyle NegVoltageMaxCurveWithFWStyle;
      internal TcDM2ScopeGraphLineStyle NegVoltageMaxCurveStyle;
      internal TcDM2ScopeGraphLineStyle S5CurveStyle;
      internal TcDM2ScopeGraphLineStyle S1CurveStyle;
      internal TcDM2ScopeGraphLineStyle S5withFWCurveStyle;
      internal TcDM2ScopeGraphLineStyle S1withFWCurveStyle;
      #endregion

      /// <summary>
      /// The Startuplist set uses lighter colours and thinner lines (widths 2 and 1) than
      /// ScannedOrSelected (widths 3 and 2), which keeps both motors distinguishable when drawn on
      /// one chart. In both sets the drive limit curves are dashed and all others are solid.
      /// </summary>
      internal SynchronMotorModelPlotBouds(MotorModelSource motorModelSource)
      {
        // Initialize Model plot styles
        if (motorModelSource == MotorModelSource.ScannedOrSelected)
        {
          DriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.Black.ToArgb();
          DriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          DriveNomianlCurveStyle.linewidth = 3;

          DriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Magenta.ToArgb();
          DriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          DriveMaximalCurveStyle.linewidth = 3;


          NegVoltageMaxCurveWithFWStyle = new TcDM2ScopeGraphLineStyle();
          NegVoltageMaxCurveWithFWStyle.LineColorValue = System.Drawing.Color.DarkCyan.ToArgb();
          NegVoltageMaxCurveWithFWStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          NegVoltageMaxCurveWithFWStyle.linewidth = 2;

          NegVoltageMaxCurveStyle = new TcDM2ScopeGraphLineStyle();
          NegVoltageMaxCurveStyle.LineColorValue = System.Drawing.Color.MediumOrchid.ToArgb();
          NegVoltageMaxCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          NegVoltageMaxCurveStyle.linewidth = 2;

          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.Red.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 3;

          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.Green.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 3;

          S5withFWCurveStyle = new TcDM2ScopeGraphLineStyle();
          S5withFWCurveStyle.LineColorValue = System.Drawing.Color.Gold.ToArgb();
          S5withFWCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5withFWCurveStyle.linewidth = 3;

          S1withFWCurveStyle = new TcDM2ScopeGraphLineStyle();
          S1withFWCurveStyle.LineColorValue = System.Drawing.Color.Cyan.ToArgb();
          S1withFWCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1withFWCurveStyle.linewidth = 3;
        }
        else if (motorModelSource == MotorModelSource.Startuplist)
        {
          DriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.DarkGray.ToArgb();
          DriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          DriveNomianlCurveStyle.linewidth = 2;

          DriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Pink.ToArgb();
          DriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          DriveMaximalCurveStyle.linewidth = 2;

          NegVoltageMaxCurveWithFWStyle = new TcDM2ScopeGraphLineStyle();
          NegVoltageMaxCurveWithFWStyle.LineColorValue = System.Drawing.Color.LightCyan.ToArgb();
          NegVoltageMaxCurveWithFWStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          NegVoltageMaxCurveWithFWStyle.linewidth = 1;

          NegVoltageMaxCurveStyle = new TcDM2ScopeGraphLineStyle();
          NegVoltageMaxCurveStyle.LineColorValue = System.Drawing.Color.LightSalmon.ToArgb();
          NegVoltageMaxCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          NegVoltageMaxCurveStyle.linewidth = 1;

          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.LightPink.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 2;

          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.LightGreen.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 2;

          S5withFWCurveStyle = new TcDM2ScopeGraphLineStyle();
          S5withFWCurveStyle.LineColorValue = System.Drawing.Color.LightGoldenrodYellow.ToArgb();
          S5withFWCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5withFWCurveStyle.linewidth = 2;

          S1withFWCurveStyle = new TcDM2ScopeGraphLineStyle();
          S1withFWCurveStyle.LineColorValue = System.Drawing.Color.LightCyan.ToArgb();
          S1withFWCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1withFWCurveStyle.linewidth = 2;

        }
      }
    }

    /// <summary>
    /// Holds styles only; the asynchronous curves are built directly in
    /// updatePlotForAsynchronMotorModel on every call. Limits taken from the drive module are
    /// solid, while configured channel limits are dashed in the same colours.
    /// </summary>
    private class AsychronMotorModelPlotBouds
    {
      internal TcDM2ScopeGraphLineStyle S1CurveStyle;
      internal TcDM2ScopeGraphLineStyle DriveNomianlCurveStyle;
      internal TcDM2ScopeGraphLineStyle DriveMaximalCurveStyle;
      internal TcDM2ScopeGraphLineStyle ConfigDriveNomianlCurveStyle;
      internal TcDM2ScopeGraphLineStyle ConfigDriveMaximalCurveStyle;

      internal AsychronMotorModelPlotBouds(MotorModelSource motorModelSource)
      {
        // Initialize Model plot styles
        if (motorModelSource == MotorModelSource.ScannedOrSelected)
        {
          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.Green.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 3;

          DriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.Black.ToArgb();
          DriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          DriveNomianlCurveStyle.linewidth = 3;

          DriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Magenta.ToArgb();
          DriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          DriveMaximalCurveStyle.linewidth = 3;

          ConfigDriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          ConfigDriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.Black.ToArgb();
          ConfigDriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          ConfigDriveNomianlCurveStyle.linewidth = 3;

          ConfigDriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          ConfigDriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Magenta.ToArgb();
          ConfigDriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          ConfigDriveMaximalCurveStyle.linewidth = 3;
        }
        else if (motorModelSource == MotorModelSource.Startuplist)
        {
          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.LightGreen.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 2;

          DriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.DarkGray.ToArgb();
          DriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          DriveNomianlCurveStyle.linewidth = 2;

          DriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          DriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Pink.ToArgb();
          DriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          DriveMaximalCurveStyle.linewidth = 2;

          ConfigDriveNomianlCurveStyle = new TcDM2ScopeGraphLineStyle();
          ConfigDriveNomianlCurveStyle.LineColorValue = System.Drawing.Color.DarkGray.ToArgb();
          ConfigDriveNomianlCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          ConfigDriveNomianlCurveStyle.linewidth = 2;

          ConfigDriveMaximalCurveStyle = new TcDM2ScopeGraphLineStyle();
          ConfigDriveMaximalCurveStyle.LineColorValue = System.Drawing.Color.Pink.ToArgb();
          ConfigDriveMaximalCurveStyle.dashsytle = TcDM2ScopeDashStyle.Dash;
          ConfigDriveMaximalCurveStyle.linewidth = 2;
        }
      }
    }

    /// <summary>
    /// Both source sets keep a red S5 line and a green S1 line; they differ only in width, 3 versus
    /// 2.
    /// </summary>
    private class BLDCMotorModelPlotBouds
    {
      #region MotorBoundaryCurves
      internal BoundaryCurves motorBound = null;
      #endregion

      #region MotorModelPlotStyles
      internal TcDM2ScopeGraphLineStyle S5CurveStyle;
      internal TcDM2ScopeGraphLineStyle S1CurveStyle;
      #endregion

      internal BLDCMotorModelPlotBouds(MotorModelSource motorModelSource)
      {
        // Initialize Model plot styles
        if (motorModelSource == MotorModelSource.ScannedOrSelected)
        {
          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.Red.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 3;

          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.Green.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 3;
        }
        else if (motorModelSource == MotorModelSource.Startuplist)
        {
          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.Red.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 2;

          S1CurveStyle = new TcDM2ScopeGraphLineStyle();
          S1CurveStyle.LineColorValue = System.Drawing.Color.Green.ToArgb();
          S1CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S1CurveStyle.linewidth = 2;
        }
      }
    }

    /// <summary>
    /// Only a voltage boundary style is needed because stepper curves come ready-made from the
    /// model's MotorCurves table. The width is 3 for ScannedOrSelected and 2 for Startuplist.
    /// </summary>
    private class RotStepperMotorModelPlotBouds
    {
      #region MotorModelPlotStyles
      internal TcDM2ScopeGraphLineStyle S5CurveStyle;
      #endregion

      internal RotStepperMotorModelPlotBouds(MotorModelSource motorModelSource)
      {
        // Initialize Model plot styles
        if (motorModelSource == MotorModelSource.ScannedOrSelected)
        {
          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.Red.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 3;
        }
        else if (motorModelSource == MotorModelSource.Startuplist)
        {
          S5CurveStyle = new TcDM2ScopeGraphLineStyle();
          S5CurveStyle.LineColorValue = System.Drawing.Color.Red.ToArgb();
          S5CurveStyle.dashsytle = TcDM2ScopeDashStyle.Solid;
          S5CurveStyle.linewidth = 2;
        }
      }
    }

    /// <summary>
    /// autoUpdate defaults to false, so setters only store values until AutoUpdate is switched on
    /// or UpdatePlot is called. Initially only the configured motor is drawn; the startup-list
    /// motor must be enabled through ShowStartuplistMotorCurve.
    /// </summary>
    public MotorPlot(Boolean autoUpdate = false)
    {
      this.autoUpdate = autoUpdate;
      IsPlotVisible = true;
      ShowConfiguedMotorCurve = true;
      ShowStartuplistMotorCurve = false;
    }

    /// <summary>
    /// Returns the single chart model created with this object. Updates reset and refill this same
    /// instance instead of replacing it, so a view can bind to it once.
    /// </summary>
    public ScatterViewModel Scatter
    {
      get
      {
        return this.scatterViewModel;
      }
    }

    /// <summary>
    /// Select type which will apply the current restriction 
    /// </summary>
    public Boolean OnlyShowConfigedDriveCurrent
    {
      // The flag is read only by the asynchronous plot. When it is false, the drive module's own
      // continuous and peak current limits are drawn next to the configured channel limits. It
      // starts true, so by default only the configured limits appear.
      get
      {
        return this.bOnlyShowConfigedDriveCurrent;
      }
      set
      {
        // An unchanged value returns early, so reassigning the current value never triggers a
        // redraw.
        if (this.bOnlyShowConfigedDriveCurrent == value)
          return;

        this.bOnlyShowConfigedDriveCurrent = value;

        if (this.autoUpdate)
          this.UpdatePlot(true);
      }
    }

    /// <summary>
    /// Get set the controller settings
    /// used to select the matching stepper motor curves
    /// </summary>
    public ControllerType Controller { get; set; }

    /// <summary>
    /// method to update plot
    /// </summary>
    /// <param name="calculate">true: calcuate the bound curves again from motor model.</param>
    public void UpdatePlot(Boolean calculate = true)
    {
      // scatterViewModel is created by the field initializer, so in practice this check only
      // guards against code that clears it.
      if (this.scatterViewModel != null)
      {
        // The models are re-derived from DMDrive and the DM motors on every call, so values
        // assigned directly to ConfigedMotorModel or StartuplistMotorModel are overwritten here.
        // With AutoUpdate on, a model that changes here triggers a nested UpdatePlot from its
        // setter before this call continues.
        UpdateMotorModel();

        // Visibility is cleared first, so the early return below, taken when neither model exists,
        // leaves the plot reported as hidden.
        IsPlotVisible = false;

        if (this.ConfigedMotorModel == null && this.StartuplistMotorModel == null)
          return;

        // The chart is reset before any series is added, so every call redraws from scratch and
        // both sources add to the same cleared chart.
        this.scatterViewModel.Reset();

        Boolean MotorCurvesAreUpdated = false;
        Int32 coordinateId = 0;

        // The startup-list motor is drawn first, always on coordinate 0 and with hold false. Its
        // result decides both the configured motor's coordinate and its hold argument.
        if (this.StartuplistMotorModel != null && this.ShowStartuplistMotorCurve == true)
        {
          MotorCurvesAreUpdated = this.UpdatePlot(this.StartuplistMotorModel, calculate, MotorModelSource.Startuplist, false, coordinateId);
        }

        Boolean ConfigedMotorCurvesAreUpdated = false;

        if (this.ConfigedMotorModel != null && this.ShowConfiguedMotorCurve == true)
        {
          // The configured motor moves to coordinate 1 only when startup-list curves were drawn
          // and exactly one of the two models is rotary. The two then get differently labelled
          // axes (rpm/Nm versus m/s/N). Example: a rotary startup-list motor drawn plus a linear
          // configured motor gives coordinateId 1; two rotary motors share coordinate 0.
          if (MotorCurvesAreUpdated == true && this.ConfigedMotorModel.IsRotary != this.StartuplistMotorModel?.IsRotary)
            coordinateId = 1;
          else
            coordinateId = 0;

          ConfigedMotorCurvesAreUpdated = this.UpdatePlot(this.ConfigedMotorModel, calculate, MotorModelSource.ScannedOrSelected, MotorCurvesAreUpdated, coordinateId);
        }

        // With the startup-list curves switched off, only the configured motor's result counts.
        // Otherwise the plot is visible if either source drew something.
        if (this.ShowStartuplistMotorCurve == false)
        {
          this.IsPlotVisible = ConfigedMotorCurvesAreUpdated;
        }
        else
        {
          this.IsPlotVisible = MotorCurvesAreUpdated | ConfigedMotorCurvesAreUpdated;
        }
      }
    }

    #region Private structures

    private Boolean UpdatePlot(DSMotorType dsMotorType, Boolean calculate, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      Boolean saved = false;
      // A null model draws nothing and also skips the rescale. Type tests run in this order, and
      // the routine for the first match draws the model. A model of none of these four types draws
      // nothing but the coordinate is still rescaled. The routine's success flag becomes the
      // result.
      if (dsMotorType != null)
      {
        if (dsMotorType is SynchronAcMotorModel)
        {
          saved = this.updatePlotForSynchronMotorModel((SynchronAcMotorModel)dsMotorType, calculate, motorModelSource, hold, nAxisId);
        }
        else if (dsMotorType is AsynchronousMotorType)
        {
          saved = this.updatePlotForAsynchronMotorModel((AsynchronousMotorType)dsMotorType, motorModelSource, hold, nAxisId);
        }
        else if (dsMotorType is BLDCMotorModel)
        {
          saved = this.updatePlotForBLDCMotorModel((BLDCMotorModel)dsMotorType, motorModelSource, hold, nAxisId);
        }
        else if (dsMotorType is RotaryStepperMotorModel)
        {
          saved = this.updatePlotForRotStepperMotorModel((RotaryStepperMotorModel)dsMotorType, motorModelSource, hold, nAxisId);
        }
        // Rescaling covers only the series on nAxisId, so a second coordinate system gets its own
        // ranges.
        this.RescaleAndRefresh(nAxisId);
      }
      return saved;
    }

    /// <summary>
    /// Axis ranges come from the largest finite X and Y over the coordinate's series; NaN and
    /// infinite extremes are ignored. Both maxima start at 0, so a chart whose values are all
    /// negative or empty still gets a range starting at 0. The minima are collected, but the limits
    /// below use only the maxima.
    /// </summary>
    private void RescaleAndRefresh(Int32 nAxisId = 0)
    {
      if (this.scatterViewModel != null)
      {
        var series = this.scatterViewModel.SeriesList.Where(serie => serie.CoordinateId == nAxisId);
        Double xmin = 0;
        Double xmax = 0;
        Double ymin = 0;
        Double ymax = 0;
        foreach (SeriesViewModel serie in series)
        {
          Double minX = serie.Xs.Min();
          if (!Double.IsNaN(minX) && !Double.IsInfinity(minX))
          {
            xmin = Math.Min(xmin, minX);
          }
          Double maxX = serie.Xs.Max();
          if (!Double.IsNaN(maxX) && !Double.IsInfinity(maxX))
          {
            xmax = Math.Max(xmax, maxX);
          }
          Double minY = serie.Ys.Min();
          if (!Double.IsNaN(minY) && !Double.IsInfinity(minY))
          {
            ymin = Math.Min(ymin, minY);
          }
          Double maxY = serie.Ys.Max();
          if (!Double.IsNaN(maxY) && !Double.IsInfinity(maxY))
          {
            ymax = Math.Max(ymax, maxY);
          }
        }
        // In one-quadrant mode each range runs from 0 to the maximum. In four-quadrant mode it is
        // mirrored around zero. Example: xmax 7.3 gives (0, 8, 8) in one-quadrant mode and (-8, 8,
        // 8) in four-quadrant mode.
        Tuple<Double, Double, Int32> xLimits = calcAxisLimits(0, xmax);
        Tuple<Double, Double, Int32> yLimits = calcAxisLimits(0, ymax);
        if (this.fourQuadrant == true)
        {
          xLimits = calcAxisLimits(-xmax, xmax);
          yLimits = calcAxisLimits(-ymax, ymax);
        }
        scatterViewModel.SetCartesianXYRange(nAxisId, xLimits.Item1, xLimits.Item2, yLimits.Item1, yLimits.Item2, false, false);

        //rescale ticks on x and y
        var axis = scatterViewModel.AxesList.FirstOrDefault(a => a.CoordinateId == nAxisId);
        // Tick spacing is the span divided by the interval count; for example, limits (0, 15, 3)
        // give a spacing of 5.
        axis.XAxis.Interval = Math.Abs(xLimits.Item2 - xLimits.Item1) / xLimits.Item3;
        axis.YAxis.Interval = Math.Abs(yLimits.Item2 - yLimits.Item1) / yLimits.Item3;

        scatterViewModel.RefreshView();
      }
    }

    /// <summary>
    /// Returns (lower limit, upper limit, interval count) with rounded limits. A range that crosses
    /// zero is split into a negative and a positive half, each computed with has2ndSide. The half
    /// with the smaller step is then re-expressed in the larger step of the other half, so zero
    /// always falls on a tick.
    /// </summary>
    internal static Tuple <Double, Double, Int32> calcAxisLimits (Double min, Double max)
    {
      // trivial cases in which both limits are on the same side of zero
      if ((min >= 0 && max >= 0) || (min <= 0 && max <= 0))
      return calcAxisLimitsWOZero(min, max, false);

      // handle cases where axis touches zero and change number of (bigger) intervals if necessary
      Tuple<Double, Double, Int32> limits1 = calcAxisLimitsWOZero(min, 0, true);
      Tuple<Double, Double, Int32> limits2 = calcAxisLimitsWOZero(0, max, true);

      Double intervall1 = (limits1.Item2 - limits1.Item1) / limits1.Item3;
      Double intervall2 = (limits2.Item2 - limits2.Item1) / limits2.Item3;

      // The negative side is widened to the positive side's step. Example (-3, 12): the negative
      // half gives (-3, 0, 3) with step 1 and the positive half gives (0, 15, 3) with step 5.
      // n1old = floor(-3/5) = -1, so the result is (-5, 15, 4).
      if (intervall2 > intervall1)
      {
      Int32 n1old = (Int32)Math.Floor(limits1.Item1 / intervall2);
      return new Tuple<Double, Double, Int32>(n1old * intervall2, limits2.Item2, limits2.Item3 - n1old);
      }
      else
      {
      // When the steps are equal or the negative side's step is larger, the positive side is
      // extended in that step. Example (-7.3, 7.3): the halves (-8, 0, 4) and (0, 8, 4) both have
      // step 2. n2old = ceil(8/2) = 4, which gives (-8, 8, 8).
      Int32 n2old = (Int32)Math.Ceiling(limits2.Item2 / intervall1);
      Double n2oldLimit = n2old * intervall1;
      return new Tuple<Double, Double, Int32>(limits1.Item1, n2oldLimit, limits1.Item3 + n2old);
      }
    }

    /// <summary>
    /// Rounds a range whose limits do not straddle zero out to multiples of a step. The span is
    /// written as v times 10^n with v from 1 up to 10, and the interval count starts as ceil(v).
    /// Counts that are too coarse or too fine are then adjusted by halving or doubling the step.
    /// Finally min is floored and max is ceiled to that step. has2ndSide selects the rules used for
    /// each half of a range that crosses zero.
    /// </summary>
    private static Tuple <Double, Double, Int32> calcAxisLimitsWOZero(Double min, Double max, Boolean has2ndSide = false)
    {
      // initialize empty default output
      if (Math.Abs(min) <= Double.Epsilon && Math.Abs(max) <= Double.Epsilon)
      {
        // When both limits are zero the result is the fixed range -1 to 1 with two intervals. An
        // empty or all-zero chart gets this range from RescaleAndRefresh.
        return new Tuple<Double, Double, Int32>(-1.0, 1.0, 2);
      }

      // decompose absolute difference into 10^n*(1-10). This might change n by 1, see following comment
      Double deltaCoord = Math.Abs(max - min);
      if (deltaCoord == 0)
      {
        // A single non-zero value is padded on each side by the power of ten below its magnitude.
        // For example, 5 gives (4, 6, 2) and 250 gives (150, 350, 2).
        Double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(max))));
        return new Tuple<Double, Double, Int32>(max - scale, max + scale, 2);
      }

      // Example span 12: n = 1, base10 = 10, v = 1.2, so the initial count is ceil(1.2) = 2.
      Int32 n = (Int32)Math.Floor(Math.Log10(deltaCoord));
      Double base10 = Math.Pow(10, n);
      Double v = deltaCoord / base10;

      if (Math.Abs(v) > Math.Abs(Math.Floor(v))
        && Math.Abs(v - Math.Floor(v)) < Double.Epsilon && has2ndSide == false)
      {
        // Cover the exception, that v is 10.0000
        // this can happen here, but never in the following switch statement
        v += 1;
      }

      // calculate intervall size
      Int32 Interval = (Int32)Math.Ceiling(v);

      // One-sided mode avoids small counts. Count 1 becomes 10 with step base10/10. Count 2
      // becomes 3 (v below 1.5) or 4, and count 3 becomes 5 (v below 2.5) or 6, in each case with
      // step base10/2. Example span 12: count 2 with v 1.2 becomes 3 with step 5, giving (0, 15,
      // 3). Span 100: count 1 becomes 10 with step 10, giving (0, 100, 10).
      if (has2ndSide == false)
      {
        if (Interval == 1)
        {
          Interval = 10;
          n--;
          base10 = base10 / 10;
          v = v * 10;
        }
        else if (Interval == 2 && v < 1.5)
        {
          Interval = 3;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 2)
        {
          Interval =4;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 3 && v < 2.5)
        {
          Interval = 5;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 3)
        {
          Interval = 6;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
      }
      else
      {
        // For one half of a zero-crossing range, counts 1 and 2 are raised to 2, 3 or 4 with a
        // halved step. Counts 6 to 10 are halved with a doubled step, and odd counts round up
        // through integer division, e.g. (9 + 1) / 2 = 5. Every half therefore ends with 2 to 5
        // intervals. Example span 7.3: count 8 becomes 4 with step 2, giving (0, 8, 4).
        if (Interval == 1)
        {
          Interval = 2;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 2 && v < 1.5)
        {
          Interval = 3;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 2)
        {
          Interval = 4;
          n--;
          base10 = base10 / 2;
          v = v * 2;
        }
        else if (Interval == 7 || Interval == 9) //  interval count becomes 4 or 5
        {
          Interval = (Interval + 1) / 2;
          base10 = base10 * 2;
          v = v * 2;
        }
        else if (Interval == 6 || Interval == 8 || Interval == 10)    // interval count becomes 3, 4 or 5
        {
          Interval = Interval / 2;
          base10 = base10 * 2;
          v = v * 2;
        }
      }

      // The limits snap outward to the step, so the data always lies inside them. For example,
      // one-sided 0 to 7.3 with step 1 becomes 0 to 8.
      min = Math.Floor(min / base10) * base10;
      max = Math.Ceiling(max / base10) * base10;

      return new Tuple<Double, Double, Int32>(min, max, Interval);
    }

    /// <summary>
    /// Chooses which database model of each DMMotorType is plotted by matching the drive's
    /// ProductRevision against DriveLogic patterns. The first family uses the BLDC database, and
    /// the second looks up a rotary stepper model by order code through MotorPoolExtra. The next
    /// two use the rotary stepper database directly. All other drives use the synchronous model,
    /// falling back to the asynchronous one. Results are assigned through the public properties, so
    /// with AutoUpdate on a change can start a redraw.
    /// </summary>
    private void UpdateMotorModel()
    {
      if (this.dmDrive != null)
      {
        if (Regex.IsMatch(this.dmDrive.ProductRevision, DriveLogic.ELJP74xx))
        {
          this.ConfigedMotorModel = this.configedDMMotor?.BLDCMotorDatabase;
          this.StartuplistMotorModel = this.startuplistDMMotor?.BLDCMotorDatabase;
        }
        else if (Regex.IsMatch(this.dmDrive.ProductRevision, DriveLogic.ELJP70xx))
        {
          // A missing DM motor, a null DatabaseType or an empty order code gives a null model
          // instead of a lookup.
          this.ConfigedMotorModel = this.configedDMMotor != null ?
            (this.configedDMMotor.DatabaseType != null && !String.IsNullOrEmpty(this.configedDMMotor.DatabaseType.OrderCode)
              ? MotorPoolExtra.Instance.LookupRotaryStepperMotorOrderCode(this.configedDMMotor.DatabaseType.OrderCode)
              : null)
            : null;
          this.StartuplistMotorModel = this.startuplistDMMotor != null ?
            (this.startuplistDMMotor.DatabaseType != null && !String.IsNullOrEmpty(this.startuplistDMMotor.DatabaseType.OrderCode)
              ? MotorPoolExtra.Instance.LookupRotaryStepperMotorOrderCode(this.startuplistDMMotor.DatabaseType.OrderCode)
              : null)
            : null;
        }
        else if (Regex.IsMatch(this.dmDrive.ProductRevision, DriveLogic.EL7062) ||
                 Regex.IsMatch(this.dmDrive.ProductRevision, DriveLogic.ASI8xxx))
        {
          this.ConfigedMotorModel = this.configedDMMotor?.RotaryStepperMotorDatabase;
          this.StartuplistMotorModel = this.startuplistDMMotor?.RotaryStepperMotorDatabase;
        }
        else
        {
          if (this.configedDMMotor != null)
          {
            // The synchronous database takes precedence. The asynchronous model is used only when
            // the synchronous one is null, and it may itself be null.
            SynchronAcMotorModel sMModel = this.configedDMMotor.SynchronAcMotorDatabase;
            if (sMModel != null)
              this.ConfigedMotorModel = sMModel;
            else
            {
              AsynchronousMotorType asMModel = this.configedDMMotor.AsynchronAcMotorDatabase;
              this.ConfigedMotorModel = asMModel;
            }
          }
          else
            this.ConfigedMotorModel = null;
          if (this.startuplistDMMotor != null)
          {
            SynchronAcMotorModel sMModel = this.startuplistDMMotor.SynchronAcMotorDatabase;
            if (sMModel != null)
              this.StartuplistMotorModel = sMModel;
            else
            {
              AsynchronousMotorType asMModel = this.startuplistDMMotor.AsynchronAcMotorDatabase;
              this.StartuplistMotorModel = asMModel;
            }
          }
          else
            this.StartuplistMotorModel = null;
        }
      }
      else
      {
        // Without a drive no model can be chosen, so both are cleared, and UpdatePlot returns
        // before drawing.
        this.ConfigedMotorModel = null;
        this.StartuplistMotorModel = null;
      }
    }

    #endregion ////Private structures

    #region Private methods

    internal void ResetAllCharts()
    {
      // Clears the chart model through Reset without recalculating anything and without changing
      // IsPlotVisible.
      this.scatterViewModel?.Reset();
    }

    /// <summary>
    /// Calculate support plot for synchronous motors
    /// </summary>
    /// <param name="smModel">Motor model</param>
    /// <param name="motorModelSource">Source of the selected motor model object</param>
    private void calculatePlotForSynchronMotorModel(SynchronAcMotorModel smModel, MotorModelSource motorModelSource)
    {
      // Fills or refreshes the cached curves for one synchronous model; nothing is calculated
      // without UMain. The steps run in this order for a reason. The RMS point check reads
      // motorBound, and the drive curves and their field-weakening variants need motorBound and
      // motorBoundFW to be assigned first.
      if (smModel == null || this.umain == null)
        return;

      // see if Settings for motor model plot exist and make one if not
      SynchronMotorModelPlotBouds plotBounds = null;
      // The cache is keyed by the model object, and the style set is chosen only when the entry is
      // created. A model first seen as the startup-list motor therefore keeps the Startuplist
      // styles when it is later drawn as the configured motor.
      this.dicSMModelAndBounds.TryGetValue(smModel, out plotBounds);
      if (plotBounds == null)
      {
        plotBounds = new SynchronMotorModelPlotBouds(motorModelSource);
        this.dicSMModelAndBounds.Add(smModel, plotBounds);
      }

      #region MotorBoundaryCurvesFW
      // FWSettings is shared state. Before each field-weakening calculation this block overwrites
      // its Umain, ILim, IRms and IdLim with values derived from UMain and the model, and later
      // blocks swap Umain temporarily. Without field-weakening support or a device maximum DC-link
      // voltage the block is skipped, and whatever motorBoundFW the entry already held is left in
      // place.
      if (this.FWSettings != null && this.FWSettings.IsSupported && this.deviceMaxDCLinkVoltage != null)
      {
        this.FWSettings.Umain = this.umain.Clone();
        this.FWSettings.ILim = smModel.PeakCurrent.Clone();
        this.FWSettings.IRms = smModel.RmsCurrent.Clone();
        // IdLim starts as the negated limit current, e.g. ILim 10 A gives IdLim -10 A. Each mode
        // below then recomputes it from its own values.
        this.FWSettings.IdLim = new MDDouble(-this.FWSettings.ILim.ValueInSI, this.FWSettings.ILim.Unit);
        if (this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Compatibility)
        {
          //This is the case for ETG for FW calculation
          this.FWSettings.ILim = smModel.RmsCurrent.Clone();
          this.FWSettings.IdLim = new MDDouble(-this.FWSettings.ILim.ValueInSI, this.FWSettings.ILim.Unit);
          plotBounds.motorBoundFW = CharacteristicCurveCalc.fieldWeakeningMotorBoundaryCurves(smModel, this.deviceMaxDCLinkVoltage, this.FWSettings, this.fourQuadrant,
            200);
        }
        else if (this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
        {
          //This is the case for motor Curve for FW calculation
          this.FWSettings.Umain = new MDDouble(this.umain.ValueInSI * this.FWSettings.UMainFactor, this.umain.Unit);
          Double smallerRmsVal = this.ConfigedChannelRmsCurrent != null ? Math.Min(this.ConfigedChannelRmsCurrent.ValueInUnit, this.FWSettings.IRms.ValueInSI) : this.FWSettings.IRms.ValueInSI;
          this.FWSettings.IdLim = new MDDouble(-smallerRmsVal * this.FWSettings.CurrentFactor, this.FWSettings.IRms.Unit);
          plotBounds.motorBoundFW = CharacteristicCurveCalc.fieldWeakeningMotorBoundaryCurves(smModel, this.deviceMaxDCLinkVoltage, this.FWSettings, this.fourQuadrant,
            200);
        }
      }
      #endregion

      #region MotorBoundaryCurves
      // The motor boundary curves at the full UMain are recalculated on every run; the RMS point
      // check and the drive curve calculations below read them.
      plotBounds.motorBound = CharacteristicCurveCalc.motorBoundaryCurves(smModel, this.umain, this.fourQuadrant, 200);
      #endregion

      #region RmsOperationPoints
      plotBounds.motorRmsPoints = new List<RmsOperationPoint>();

      if (smModel.RmsOperationPoints != null && smModel.RmsOperationPoints.Count > 0)
      {
        // Picks the highest operating-point voltage not above UMain, counting points above it as
        // 0. Example: points at 230 and 400 with UMain 300 select 230. If every point lies above
        // UMain, 0 is selected and no point is stored.
        Double highestUMain = smModel.RmsOperationPoints.Max(tmp => tmp.RmsUmain.ValueInSI <= this.UMain.ValueInSI ?
          tmp.RmsUmain.ValueInSI : 0);

        RmsOperationPoint rmsOperationPoint = smModel.GetRmsOperationPointAtUmain(new MDDouble(highestUMain, new VoltageUnit()));
        // The point is kept only when it exists and its RMS speed is not above the highest speed
        // of the nominal motor curve, which keeps the marker inside the plotted curve range.
        if (highestUMain > 0 && rmsOperationPoint != null &&
            rmsOperationPoint.RmsSpeed.ValueInUnit <=
            plotBounds.motorBound.NominalCurve.Item1.Max())
          plotBounds.motorRmsPoints.Add(rmsOperationPoint);
      }
      #endregion

      #region Voltage Tolerance
      // The reduced voltage is UMain times (1 minus the tolerance factor); for example, 400 with
      // 0.1 gives 360. The print step puts the same value into its series labels.
      MDDouble voltageTolerance = new MDDouble(this.umain.ValueInSI * (1.0 - this.UMainNegVoltageToleranceFactor), this.umain.Unit);
      plotBounds.negativeVoltageToleranceMotorBound = CharacteristicCurveCalc.motorBoundaryCurves(smModel, voltageTolerance, this.fourQuadrant, 200);
      if (this.FWSettings != null && this.FWSettings.IsSupported && this.deviceMaxDCLinkVoltage != null && this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
      {
        // Umain is saved and restored around the call so that later field-weakening calculations
        // see the Basic-mode value set above rather than the reduced one.
        MDDouble Umain = this.FWSettings.Umain.Clone();
        this.FWSettings.Umain = new MDDouble(this.umain.ValueInSI * this.FWSettings.UMainFactor * (1.0 - this.UMainNegVoltageToleranceFactor), this.umain.Unit);
        plotBounds.negativeVoltageToleranceMotorBoundFW = CharacteristicCurveCalc.fieldWeakeningMotorBoundaryCurves(smModel, this.deviceMaxDCLinkVoltage, this.FWSettings, this.fourQuadrant,
          200);
        this.FWSettings.Umain = Umain.Clone();
      }
      #endregion

      #region DriveBoundaryCurves
      // Drive limit curves are calculated only when DMDrive supplied a database model. Otherwise
      // the driveCurve fields keep whatever an earlier run stored in this entry.
      if (this.driveModule != null)
      {
        #region DriveBoundaryCurves
        Tuple<Vector, Vector> driveCurveV = null;
        Tuple<Vector, Vector> driveCurveT = null;

        // Each drive limit is calculated only for a configured current above zero and an existing
        // motor maximal curve. A skipped limit stays null inside the BoundaryCurves built below.
        if (this.ConfigedChannelRmsCurrent != null && this.ConfigedChannelRmsCurrent.ValueInSI > double.Epsilon && plotBounds.motorBound != null && plotBounds.motorBound.MaximalCurve != null)
        {
          driveCurveV = CharacteristicCurveCalc.driveConfigChannelRmsCurrentCurve(smModel, this.ConfigedChannelRmsCurrent, plotBounds.motorBound, this.deviceMaxDCLinkVoltage,
            null, this.fourQuadrant);
        }
        if (this.ConfigedChannelPeakCurrent != null && this.ConfigedChannelPeakCurrent.ValueInSI > double.Epsilon && plotBounds.motorBound != null && plotBounds.motorBound.MaximalCurve != null)
        {
          driveCurveT = CharacteristicCurveCalc.driveConfigChannelPeakCurrentCurve(smModel, this.ConfigedChannelPeakCurrent, plotBounds.motorBound, this.deviceMaxDCLinkVoltage,
            null, this.fourQuadrant);
        }

        plotBounds.driveCurve = new BoundaryCurves(driveCurveV, driveCurveT, false, true, false);
        #endregion

        #region DriveBoundaryCurves With FW
        Tuple<Vector, Vector> driveCurveFWV = null;
        Tuple<Vector, Vector> driveCurveFWT = null;

        if (this.ConfigedChannelRmsCurrent != null && this.ConfigedChannelRmsCurrent.ValueInSI > double.Epsilon && plotBounds.motorBoundFW != null && plotBounds.motorBoundFW.MaximalCurve != null && this.FWSettings != null && this.FWSettings.IsSupported)
        {
          driveCurveFWV = CharacteristicCurveCalc.driveConfigChannelRmsCurrentCurve(smModel, this.ConfigedChannelRmsCurrent, plotBounds.motorBoundFW, this.deviceMaxDCLinkVoltage,
            this.FWSettings, this.fourQuadrant);
          // The fallback is the non-field-weakening curve calculated above, which may itself be
          // null.
          if (driveCurveFWV == null) //if rms current is not small enought, use the driveCurve
          {
            driveCurveFWV = driveCurveV;
          }
        }
        if (this.ConfigedChannelPeakCurrent != null && this.ConfigedChannelPeakCurrent.ValueInSI > double.Epsilon && plotBounds.motorBoundFW != null && plotBounds.motorBoundFW.MaximalCurve != null && this.FWSettings != null && this.FWSettings.IsSupported)
        {
          driveCurveFWT = CharacteristicCurveCalc.driveConfigChannelPeakCurrentCurve(smModel, this.ConfigedChannelPeakCurrent, plotBounds.motorBoundFW, this.deviceMaxDCLinkVoltage,
           this.FWSettings, this.fourQuadrant);
          if (driveCurveFWT == null) //if peak current is not small enought, use the driveCurve
          {
            driveCurveFWT = driveCurveT;
          }
        }

        plotBounds.driveCurveFW = new BoundaryCurves(driveCurveFWV, driveCurveFWT, false, true, false);
        #endregion

        #region DriveBoundaryCurvesVoltageTolerance with FW
        Tuple<Vector, Vector> negativeVoltageToleranceDriveCurveFWV = null;
        Tuple<Vector, Vector> negativeVoltageToleranceDriveCurveFWT = null;

        // The tolerance variants reuse motorBoundFW but run with FWSettings.Umain reduced by the
        // tolerance factor, restoring it right after the call. A null result falls back to the
        // matching field-weakening drive curve.
        if (this.ConfigedChannelRmsCurrent != null && this.ConfigedChannelRmsCurrent.ValueInSI > double.Epsilon && plotBounds.motorBoundFW != null && plotBounds.motorBoundFW.MaximalCurve != null && this.FWSettings != null && this.FWSettings.IsSupported)
        {
          MDDouble Umain = this.FWSettings.Umain.Clone();
          this.FWSettings.Umain = new MDDouble(this.umain.ValueInSI * this.FWSettings.UMainFactor * (1.0 - this.UMainNegVoltageToleranceFactor), this.umain.Unit);
          negativeVoltageToleranceDriveCurveFWV = CharacteristicCurveCalc.driveConfigChannelRmsCurrentCurve(smModel, this.ConfigedChannelRmsCurrent, plotBounds.motorBoundFW, this.deviceMaxDCLinkVoltage,
            this.FWSettings, this.fourQuadrant);
          this.FWSettings.Umain = Umain.Clone();
          if (negativeVoltageToleranceDriveCurveFWV == null) //if rms current is not small enought, use the driveCurve
          {
            negativeVoltageToleranceDriveCurveFWV = driveCurveFWV;
          }
        }
        if (this.ConfigedChannelPeakCurrent != null && this.ConfigedChannelPeakCurrent.ValueInSI > double.Epsilon && plotBounds.motorBoundFW != null && plotBounds.motorBoundFW.MaximalCurve != null && this.FWSettings != null && this.FWSettings.IsSupported)
        {
          MDDouble Umain = this.FWSettings.Umain.Clone();
          this.FWSettings.Umain = new MDDouble(this.umain.ValueInSI * this.FWSettings.UMainFactor * (1.0 - this.UMainNegVoltageToleranceFactor), this.umain.Unit);
          negativeVoltageToleranceDriveCurveFWT = CharacteristicCurveCalc.driveConfigChannelPeakCurrentCurve(smModel, this.ConfigedChannelPeakCurrent, plotBounds.motorBoundFW, this.deviceMaxDCLinkVoltage,
           this.FWSettings, this.fourQuadrant);
          this.FWSettings.Umain = Umain.Clone();
          if (negativeVoltageToleranceDriveCurveFWT == null) //if peak current is not small enought, use the driveCurve
          {
            negativeVoltageToleranceDriveCurveFWT = driveCurveFWT;
          }
        }

        plotBounds.negativeVoltageToleranceDriveCurveFW = new BoundaryCurves(negativeVoltageToleranceDriveCurveFWV, negativeVoltageToleranceDriveCurveFWT, false, true, false);
        #endregion
      }
      #endregion
    }

    /// <summary>
    /// Print plot for synchronous motors
    /// </summary>
    /// <param name="smModel">Motor model</param>
    /// <param name="motorModelSource">Source of the selected motor model object</param>
    private Boolean printPlotForSynchronMotorModel(SynchronAcMotorModel smModel, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      // see if Settings for motor model plot exist
      SynchronMotorModelPlotBouds plotBounds = null;
      // Draws only from the cache. A model with no entry, because it was never calculated, draws
      // nothing and returns false.
      this.dicSMModelAndBounds.TryGetValue(smModel, out plotBounds);
      if (plotBounds == null)
        return false;

      Double rotaryDivider = 1.0;
      // Linear models get velocity/force axes and rotary models get rpm/torque axes; coordinate 1
      // is drawn in dark gray. rotaryDivider stays 1 for linear models and becomes the
      // radians-per-second unit's ConvertFromSI(1.0) for rotary ones, and it scales the RMS point
      // speeds.
      if (smModel != null && smModel.IsRotary == false)
      {
        this.scatterViewModel.AddAxes(nAxisId, "Velocity v [m/s]", "Force F [N]", (nAxisId == 0) ? null : Brushes.DarkGray, null);
      }
      else
      {
        this.scatterViewModel.AddAxes(nAxisId, "Velocity ω [rpm]", "Torque T [Nm]", (nAxisId == 0) ? null : Brushes.DarkGray, null);
        rotaryDivider = (new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond)).ConvertFromSI(1.0);
      }

      #region MotorBoundaryCurvesFW
      // In separate mode the drive limits are drawn as their own series, using the field-weakening
      // drive curve in Basic mode and falling back to the plain one. In combined mode they are
      // instead merged into the motor curves below.
      if (this.CombinedCurves == false)
      {
        BoundaryCurves driveCurve = null;
        if (this.FWSettings != null && this.FWSettings.IsSupported && this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
        {
          driveCurve = plotBounds.driveCurveFW;
        }

        if (driveCurve == null) //if driveCurveFW is null, use driveCurve
        {
          driveCurve = plotBounds.driveCurve;
        }

        if (driveCurve?.NominalCurve != null)
        {
          String titleText = smModel.IsRotary ? "Config. drive rated torque" : "Config. drive rated force";
          titleText += string.Format(" ({0})", motorModelSource);
          this.scatterViewModel.AddSeries(titleText, driveCurve.NominalCurve.Item1.ToArray(), driveCurve.NominalCurve.Item2.ToArray(),
            nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveNomianlCurveStyle.LineColorValue),
            plotBounds.DriveNomianlCurveStyle.dashsytle, (Int32)plotBounds.DriveNomianlCurveStyle.linewidth);
          // Four-quadrant mode adds a copy with negated torque so the limit also appears below the
          // speed axis; the speeds are not mirrored here.
          if (this.fourQuadrant)
          {
            this.scatterViewModel.AddSeries(titleText, driveCurve.NominalCurve.Item1.ToArray(), driveCurve.NominalCurve.Item2.neg().ToArray(),
              nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveNomianlCurveStyle.LineColorValue),
              plotBounds.DriveNomianlCurveStyle.dashsytle, (Int32)plotBounds.DriveNomianlCurveStyle.linewidth);
          }
        }

        if (driveCurve?.MaximalCurve != null)
        {
          String titleText = smModel.IsRotary ? "Config. drive peak torque" : "Config. drive peak force";
          titleText += string.Format(" ({0})", motorModelSource);
          this.scatterViewModel.AddSeries(titleText, driveCurve.MaximalCurve.Item1.ToArray(), driveCurve.MaximalCurve.Item2.ToArray(),
            nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveMaximalCurveStyle.LineColorValue),
            plotBounds.DriveMaximalCurveStyle.dashsytle, (Int32)plotBounds.DriveMaximalCurveStyle.linewidth);
          if (this.fourQuadrant)
          {
            this.scatterViewModel.AddSeries(titleText, driveCurve.MaximalCurve.Item1.ToArray(), driveCurve.MaximalCurve.Item2.neg().ToArray(),
              nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveMaximalCurveStyle.LineColorValue),
              plotBounds.DriveMaximalCurveStyle.dashsytle, (Int32)plotBounds.DriveMaximalCurveStyle.linewidth);
          }
        }
      }
      #endregion

      #region MotorBoundaryCurves
      // Motor curves need UMain. Without it the method returns false even if drive limits were
      // already drawn above.
      if (smModel != null && this.umain != null)
      {
        #region Voltage Tolerance
        // The negative-tolerance curves are drawn before the nominal-voltage curves, and the
        // field-weakening variant is drawn only in Basic mode. In combined mode each one is merged
        // with the matching drive maximal curve when that curve exists.
        if (this.PlotNegativeVoltageTolerance == true)
        {
          if (this.FWSettings != null && this.FWSettings.IsSupported && this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic && plotBounds.negativeVoltageToleranceMotorBoundFW != null && plotBounds.negativeVoltageToleranceMotorBoundFW.MaximalCurve != null)
          {
            if (this.CombinedCurves == true)
            {
              Tuple<Vector, Vector> maxCrv;
              if (plotBounds.negativeVoltageToleranceDriveCurveFW != null && plotBounds.negativeVoltageToleranceDriveCurveFW.MaximalCurve != null)
              {
                maxCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.negativeVoltageToleranceMotorBoundFW.MaximalCurve, plotBounds.negativeVoltageToleranceDriveCurveFW.MaximalCurve);
              }
              else
              {
                maxCrv = plotBounds.negativeVoltageToleranceMotorBoundFW.MaximalCurve;
              }
              this.scatterViewModel.AddSeries(string.Format("Voltage boundary curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI * (1.0 - this.UMainNegVoltageToleranceFactor)),
            maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
           nAxisId, GetSolidColorBrushFromArgb(plotBounds.NegVoltageMaxCurveWithFWStyle.LineColorValue),
              plotBounds.NegVoltageMaxCurveWithFWStyle.dashsytle, (Int32)plotBounds.NegVoltageMaxCurveWithFWStyle.linewidth);
            }
            else
            {
              this.scatterViewModel.AddSeries(string.Format("Motor voltage boundary curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI * (1.0 - this.UMainNegVoltageToleranceFactor)),
            plotBounds.negativeVoltageToleranceMotorBoundFW.MaximalCurve.Item1.ToArray(), plotBounds.negativeVoltageToleranceMotorBoundFW.MaximalCurve.Item2.ToArray(),
           nAxisId, GetSolidColorBrushFromArgb(plotBounds.NegVoltageMaxCurveWithFWStyle.LineColorValue),
              plotBounds.NegVoltageMaxCurveWithFWStyle.dashsytle, (Int32)plotBounds.NegVoltageMaxCurveWithFWStyle.linewidth);
            }
            hold = true;
          }

          if (plotBounds.negativeVoltageToleranceMotorBound != null && plotBounds.negativeVoltageToleranceMotorBound.MaximalCurve != null)
          {
            if (this.CombinedCurves == true)
            {
              Tuple<Vector, Vector> maxCrv;
              if (plotBounds.driveCurve != null && plotBounds.driveCurve.MaximalCurve != null)
              {
                maxCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.negativeVoltageToleranceMotorBound.MaximalCurve, plotBounds.driveCurve.MaximalCurve);
              }
              else
              {
                maxCrv = plotBounds.negativeVoltageToleranceMotorBound.MaximalCurve;
              }
              this.scatterViewModel.AddSeries(string.Format("Voltage boundary curve ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI * (1.0 - this.UMainNegVoltageToleranceFactor)),
            maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
           nAxisId, GetSolidColorBrushFromArgb(plotBounds.NegVoltageMaxCurveStyle.LineColorValue),
              plotBounds.NegVoltageMaxCurveStyle.dashsytle, (Int32)plotBounds.NegVoltageMaxCurveStyle.linewidth);
            }
            else
            {
              this.scatterViewModel.AddSeries(string.Format("Motor voltage boundary curve ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI * (1.0 - this.UMainNegVoltageToleranceFactor)),
            plotBounds.negativeVoltageToleranceMotorBound.MaximalCurve.Item1.ToArray(), plotBounds.negativeVoltageToleranceMotorBound.MaximalCurve.Item2.ToArray(),
           nAxisId, GetSolidColorBrushFromArgb(plotBounds.NegVoltageMaxCurveStyle.LineColorValue),
              plotBounds.NegVoltageMaxCurveStyle.dashsytle, (Int32)plotBounds.NegVoltageMaxCurveStyle.linewidth);
            }
            hold = true;
          }
        }
        #endregion

        // The main motor curves need both the maximal and the nominal curve. The maximal curve
        // uses the S5 style and the nominal curve the S1 style, and in combined mode each is
        // merged with the drive curve of the same kind.
        if (plotBounds.motorBound != null && plotBounds.motorBound.MaximalCurve != null && plotBounds.motorBound.NominalCurve != null)
        {
          if (this.CombinedCurves == true)
          {
            Tuple<Vector, Vector> maxCrv;
            Tuple<Vector, Vector> nomCrv;
            if (plotBounds.driveCurve != null && plotBounds.driveCurve.MaximalCurve != null)
            {
              maxCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.motorBound.MaximalCurve, plotBounds.driveCurve.MaximalCurve);
            }
            else
            {
              maxCrv = plotBounds.motorBound.MaximalCurve;
            }
            if (plotBounds.driveCurve != null && plotBounds.driveCurve.NominalCurve != null)
            {
              nomCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.motorBound.NominalCurve, plotBounds.driveCurve.NominalCurve);
            }
            else
            {
              nomCrv = plotBounds.motorBound.NominalCurve;
            }
            this.scatterViewModel.AddSeries(string.Format("Voltage boundary curve ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
              maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
              nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5CurveStyle.LineColorValue),
              plotBounds.S5CurveStyle.dashsytle, (Int32)plotBounds.S5CurveStyle.linewidth);
            hold = true;

            this.scatterViewModel.AddSeries(string.Format("S1 characteristic curve ({0})", motorModelSource),
            nomCrv.Item1.ToArray(), nomCrv.Item2.ToArray(),
           nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1CurveStyle.LineColorValue),
              plotBounds.S1CurveStyle.dashsytle, (Int32)plotBounds.S1CurveStyle.linewidth);
            hold = true;
          }
          else
          {
            this.scatterViewModel.AddSeries(string.Format("Motor voltage boundary curve ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
              plotBounds.motorBound.MaximalCurve.Item1.ToArray(), plotBounds.motorBound.MaximalCurve.Item2.ToArray(),
              nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5CurveStyle.LineColorValue),
              plotBounds.S5CurveStyle.dashsytle, (Int32)plotBounds.S5CurveStyle.linewidth);
            hold = true;

            this.scatterViewModel.AddSeries(string.Format("Motor S1 characteristic curve ({0})", motorModelSource),
              plotBounds.motorBound.NominalCurve.Item1.ToArray(), plotBounds.motorBound.NominalCurve.Item2.ToArray(),
              nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1CurveStyle.LineColorValue),
              plotBounds.S1CurveStyle.dashsytle, (Int32)plotBounds.S1CurveStyle.linewidth);
            hold = true;
          }
        }

        // Operating point markers are drawn only for rotary models, with the speed scaled by
        // rotaryDivider. The list holds at most the one point chosen during calculation.
        if (smModel.IsRotary)
        {
          //point watcher for nominal point
          int at = 0;
          foreach (var operationPoint in plotBounds.motorRmsPoints)
          {
            plotNominalPoints(operationPoint.RmsSpeed.ValueInUnit * rotaryDivider, operationPoint.RmsTorqueForce.ValueInSI, operationPoint.RmsUmain.ValueInSI,
              System.Drawing.Color.Green, hold, nAxisId);
            at = (at + 1) % 4;
          }
        }

        #region MotorBoundaryCurvesFW
        // Field-weakening motor curves appear only when a calculation stored motorBoundFW. Basic
        // mode draws the maximal and nominal curves. Compatibility mode draws only the nominal
        // curve, and only when a nominal drive curve exists as well.
        if (this.FWSettings != null && this.FWSettings.IsSupported && plotBounds.motorBoundFW != null)
        {
          if (this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
          {
            if (plotBounds.motorBoundFW != null && plotBounds.motorBoundFW.NominalCurve != null && plotBounds.motorBoundFW.MaximalCurve != null)
            {
              if (this.CombinedCurves == true)
              {
                Tuple<Vector, Vector> maxCrv;
                Tuple<Vector, Vector> nomCrv;
                if (plotBounds.driveCurveFW != null && plotBounds.driveCurveFW.MaximalCurve != null)
                {
                  maxCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.motorBoundFW.MaximalCurve, plotBounds.driveCurveFW.MaximalCurve);
                }
                else
                {
                  maxCrv = plotBounds.motorBoundFW.MaximalCurve;
                }
                if (plotBounds.driveCurveFW != null && plotBounds.driveCurveFW.NominalCurve != null)
                {
                  nomCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.motorBoundFW.NominalCurve, plotBounds.driveCurveFW.NominalCurve);
                }
                else
                {
                  nomCrv = plotBounds.motorBoundFW.NominalCurve;
                }

                this.scatterViewModel.AddSeries(string.Format("Voltage boundary curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
                  maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
                  nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5withFWCurveStyle.LineColorValue),
                  plotBounds.S5withFWCurveStyle.dashsytle, (Int32)plotBounds.S5withFWCurveStyle.linewidth);
                hold = true;

                this.scatterViewModel.AddSeries(string.Format("S1 characteristic curve with field weakening ({0})", motorModelSource),
               nomCrv.Item1.ToArray(), nomCrv.Item2.ToArray(),
                 nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1withFWCurveStyle.LineColorValue),
                 plotBounds.S1withFWCurveStyle.dashsytle, (Int32)plotBounds.S1withFWCurveStyle.linewidth);
                hold = true;
              }
              else
              {
                this.scatterViewModel.AddSeries(string.Format("Motor voltage boundary curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
                  plotBounds.motorBoundFW.MaximalCurve.Item1.ToArray(), plotBounds.motorBoundFW.MaximalCurve.Item2.ToArray(),
                  nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5withFWCurveStyle.LineColorValue),
                  plotBounds.S5withFWCurveStyle.dashsytle, (Int32)plotBounds.S5withFWCurveStyle.linewidth);
                hold = true;

                this.scatterViewModel.AddSeries(string.Format("Motor S1 characteristic curve with field weakening ({0})", motorModelSource),
                 plotBounds.motorBoundFW.NominalCurve.Item1.ToArray(), plotBounds.motorBoundFW.NominalCurve.Item2.ToArray(),
                 nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1withFWCurveStyle.LineColorValue),
                 plotBounds.S1withFWCurveStyle.dashsytle, (Int32)plotBounds.S1withFWCurveStyle.linewidth);
                hold = true;
              }
            }
          }
          else if (this.FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Compatibility)
          {
            if (plotBounds.motorBoundFW.NominalCurve != null && plotBounds.driveCurve?.NominalCurve != null)
            {
              //this case, no motor curve with field weakening, only drive Curve, and same as no field weakening
              if (this.CombinedCurves == true)
              {
                Tuple<Vector, Vector> maxCrv;
                if (plotBounds.driveCurve != null && plotBounds.driveCurve.NominalCurve != null)
                {
                  maxCrv = CharacteristicCurveCalc.mergeCurvesOnCrossingPoints(plotBounds.motorBoundFW.NominalCurve, plotBounds.driveCurve.NominalCurve);
                }
                else
                {
                  maxCrv = plotBounds.motorBoundFW.NominalCurve;
                }

                // The combined Compatibility curve uses a fixed cyan brush, a solid line and width
                // 3 instead of the cached style.
                this.scatterViewModel.AddSeries(string.Format("S1 characteristic curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
                  maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
                    nAxisId, Brushes.Cyan, LineStyle.Solid, 3); hold = true;
              }
              else
              {
                this.scatterViewModel.AddSeries(string.Format("Motor S1 characteristic curve with field weakening ({0})", motorModelSource) + getVoltString(this.umain.ValueInSI),
                    plotBounds.motorBoundFW.NominalCurve.Item1.ToArray(), plotBounds.motorBoundFW.NominalCurve.Item2.ToArray(),
                    nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1withFWCurveStyle.LineColorValue),
                    plotBounds.S1withFWCurveStyle.dashsytle, (Int32)plotBounds.S1withFWCurveStyle.linewidth); hold = true;
              }
            }
          }
        }
        #endregion
        // True means the cache entry, the model and UMain were present, even if no individual
        // curve passed its checks.
        return true;
      }
      #endregion
      return false;
    }

    private Boolean updatePlotForSynchronMotorModel(SynchronAcMotorModel synchronMotorModel, Boolean recalculate, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      try
      {

        // With recalculate false, the cached curves from an earlier run are redrawn, and a model
        // that was never calculated yields false. Any exception during calculation or drawing is
        // caught and reported as false, possibly after some series were already added.
        if (synchronMotorModel != null)
        {
          if (recalculate == true)
          {
            calculatePlotForSynchronMotorModel(synchronMotorModel, motorModelSource);
          }
          return printPlotForSynchronMotorModel(synchronMotorModel, motorModelSource, hold, nAxisId);
        }

      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Update Plot for asynchronous motor model
    /// </summary>
    /// <param name="asynchronMotorModel">Asynchronous Motor model</param>
    /// <param name="motorModelSource">Source of the currently used motor model</param>
    /// <param name="hold">if true, the plot is no-refreshed! Not used currently.</param>
    /// <returns>True: if succefull.</returns>
    private Boolean updatePlotForAsynchronMotorModel(AsynchronousMotorType asynchronMotorModel, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      try
      {
        // The asynchronous curves are built from nominal data on every call; the cache stores only
        // styles. The axes are always rpm/torque, and four-quadrant mode is not applied here.
        if (asynchronMotorModel != null)
        {
          // see if Settings for motor model plot exist and make one if not
          AsychronMotorModelPlotBouds plotBounds = null;
          this.dicASMModelAndBounds.TryGetValue(asynchronMotorModel, out plotBounds);
          if (plotBounds == null)
          {
            plotBounds = new AsychronMotorModelPlotBouds(motorModelSource);
            this.dicASMModelAndBounds.Add(asynchronMotorModel, plotBounds);
          }

          scatterViewModel.AddAxes(nAxisId, "Velocity ω [rpm]", "Torque T [Nm]", null, null);

          {
            //rated operation point
            var Ns = asynchronMotorModel.NominalSpeed.ValueInUnit;
            var Tn = asynchronMotorModel.NominalTorque.ValueInSI;
            var maxSpeed = asynchronMotorModel.MaxMechanicalSpeed.ValueInUnit;

            // A nominal speed that is not positive draws nothing and returns false.
            if (Ns > 0)
            {
              // The S1 curve stays flat at Tn up to Ns. Beyond Ns it falls as Tn times Ns divided
              // by speed, which keeps torque times speed constant, stopping one step short of
              // MaxMechanicalSpeed. Example: Ns 1500, maximum 3000 and Tn 10 give step 30 and
              // points 1500 to 2970, with about 5.05 at 2970. If Ns exceeds the maximum speed,
              // only the flat segment is drawn.
              var speedList = new List<Double> { 0, Ns };
              var torqueList = new List<Double> { Tn, Tn };
              if (Ns <= maxSpeed)
              {
                Int32 segments = 50;
                Double deltaSpeed = (maxSpeed - Ns) / segments;
                for (Int32 i = 0; i < segments; i++)
                {
                  Double speed = Ns + deltaSpeed * i;
                  Double torque = Tn * (Ns / speed);
                  speedList.Add(speed);
                  torqueList.Add(torque);
                }
              }
              this.scatterViewModel.AddSeries(
                string.Format("S1CharacteristicCurve ({0})", motorModelSource),
                speedList.ToArray(), torqueList.ToArray(),
                nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1CurveStyle.LineColorValue), plotBounds.S1CurveStyle.dashsytle, (Int32)plotBounds.S1CurveStyle.linewidth);
              hold = true;

              if (this.driveModule != null)
              {
                // Drive limits are horizontal lines across the whole S1 speed range, from 0 to its
                // last speed.
                Double[] drvSpeedList = new Double[] { 0, speedList.Last() };

                //Drive current limits
                if (this.bOnlyShowConfigedDriveCurrent == false)
                {
                  // Currents are converted to torque with the ratio Tn / In. Example: In 10 A, Tn
                  // 20 Nm and a drive continuous current of 8 A give 16 Nm. A limit is drawn only
                  // when it is below the motor's own rating, which is the nominal torque for
                  // continuous current and the nominal torque times IpeakToIn for peak current.
                  Double contTorque = this.driveModule.GetAxisContCurrent(null, -1, null).ValueInSI * asynchronMotorModel.NominalTorque.ValueInSI / asynchronMotorModel.NominalCurrent.ValueInSI;
                  if (contTorque < asynchronMotorModel.NominalTorque.ValueInSI)
                  {
                    this.scatterViewModel.AddSeries(
                     string.Format("Drive nominal current ({0})", motorModelSource),
                     drvSpeedList.ToArray(), new Double[] { contTorque, contTorque },
                     nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveNomianlCurveStyle.LineColorValue), plotBounds.DriveNomianlCurveStyle.dashsytle, (Int32)plotBounds.DriveNomianlCurveStyle.linewidth);
                  }

                  Double peakTorque = this.driveModule.GetAxisPeakCurrent(null, -1, null).ValueInSI * asynchronMotorModel.NominalTorque.ValueInSI / asynchronMotorModel.NominalCurrent.ValueInSI;
                  if (peakTorque < asynchronMotorModel.NominalTorque.ValueInSI * asynchronMotorModel.IpeakToIn)
                  {
                    this.scatterViewModel.AddSeries(string.Format("Drive peak current ({0})", motorModelSource),
                      drvSpeedList.ToArray(), new Double[] { peakTorque, peakTorque },
                      nAxisId, GetSolidColorBrushFromArgb(plotBounds.DriveMaximalCurveStyle.LineColorValue), plotBounds.DriveMaximalCurveStyle.dashsytle, (Int32)plotBounds.DriveMaximalCurveStyle.linewidth);
                  }
                }

                //configed drive nominal current
                if (this.ConfigedChannelRmsCurrent != null && this.ConfigedChannelRmsCurrent.ValueInSI > double.Epsilon)
                {
                  // The configured channel limits use the same conversion and comparisons. They
                  // are drawn whenever the configured current is positive, independent of
                  // OnlyShowConfigedDriveCurrent.
                  Double contTorque = this.ConfigedChannelRmsCurrent.ValueInSI * asynchronMotorModel.NominalTorque.ValueInSI / asynchronMotorModel.NominalCurrent.ValueInSI;
                  String titleText = string.Format("(Config. drive rated current)*Kt ({0})", motorModelSource);
                  if (contTorque < asynchronMotorModel.NominalTorque.ValueInSI)
                  {
                    this.scatterViewModel.AddSeries(
                    titleText,
                    drvSpeedList.ToArray(), new Double[] { contTorque, contTorque },
                    nAxisId, GetSolidColorBrushFromArgb(plotBounds.ConfigDriveNomianlCurveStyle.LineColorValue), plotBounds.ConfigDriveNomianlCurveStyle.dashsytle, (Int32)plotBounds.ConfigDriveNomianlCurveStyle.linewidth);
                  }

                }

                //configed drive peak current
                if (this.ConfigedChannelPeakCurrent != null && this.ConfigedChannelPeakCurrent.ValueInSI > double.Epsilon)
                {
                  Double peakTorque = this.ConfigedChannelPeakCurrent.ValueInSI * asynchronMotorModel.NominalTorque.ValueInSI / asynchronMotorModel.NominalCurrent.ValueInSI;
                  String titleText = string.Format("(Config. drive peak current)*Kt ({0})", motorModelSource);
                  if (peakTorque < asynchronMotorModel.NominalTorque.ValueInSI * asynchronMotorModel.IpeakToIn)
                  {
                    this.scatterViewModel.AddSeries(
                    titleText,
                    drvSpeedList.ToArray(), new Double[] { peakTorque, peakTorque },
                    nAxisId, GetSolidColorBrushFromArgb(plotBounds.ConfigDriveMaximalCurveStyle.LineColorValue), plotBounds.ConfigDriveMaximalCurveStyle.dashsytle, (Int32)plotBounds.ConfigDriveMaximalCurveStyle.linewidth);
                  }

                }

              }

              // The nominal point is a series shown only as a green marker of thickness 10, with
              // no line.
              SeriesViewModel series = this.scatterViewModel.AddSeries(
                string.Format("Nominal point ({0})", motorModelSource), new[] { Ns }, new[] { Tn },
                nAxisId, null, LineStyle.Solid, 1);
              series.IsLineVisible = false;
              series.IsMarkerVisible = true;
              series.MarkerBrush = Brushes.Green;
              series.MarkerThickness = 10;

              return true;
            }
          }
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Update Plot for BLDC motor model
    /// </summary>
    /// <param name="bldcMotorModel">BLDC Motor model</param>
    /// <param name="motorModelSource">Source of the currently used motor model</param>
    /// <param name="hold">if true, the plot is no-refreshed! Not used currently.</param>
    /// <returns>True: if succefull.</returns>
    private Boolean updatePlotForBLDCMotorModel(BLDCMotorModel bldcMotorModel, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      try
      {
        // BLDC curves need UMain and are recalculated by BLDCMotorCalHelper on every call. The
        // label shows UMain directly with V DC instead of going through getVoltString.
        if (bldcMotorModel != null && this.umain != null)
        {
          // see if Settings for motor model plot exist and make one if not
          BLDCMotorModelPlotBouds plotBounds = null;
          this.dicBLDCModelAndBounds.TryGetValue(bldcMotorModel, out plotBounds);
          if (plotBounds == null)
          {
            plotBounds = new BLDCMotorModelPlotBouds(motorModelSource);
            this.dicBLDCModelAndBounds.Add(bldcMotorModel, plotBounds);
          }

          scatterViewModel.AddAxes(nAxisId, "Velocity ω [rpm]", "Torque T [Nm]", null, null);

          BoundaryCurves mBound = BLDCMotorCalHelper.CalculateMotorBoundaryCurves(bldcMotorModel, this.umain);
          Tuple<Vector, Vector> maxCrv = mBound.MaximalCurve;
          scatterViewModel.AddSeries(string.Format("Voltage boundary curve ({0})", motorModelSource) + " @ " + (umain.ValueInSI).ToString() + " V DC",
            maxCrv.Item1.ToArray(), maxCrv.Item2.ToArray(),
            nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5CurveStyle.LineColorValue), plotBounds.S5CurveStyle.dashsytle, (Int32)plotBounds.S5CurveStyle.linewidth);
          hold = true;

          Tuple<Vector, Vector> nomCrv = mBound.NominalCurve;
          scatterViewModel.AddSeries(string.Format("S1CharacteristicCurve ({0})", motorModelSource),
            nomCrv.Item1.ToArray(), nomCrv.Item2.ToArray(),
            nAxisId, GetSolidColorBrushFromArgb(plotBounds.S1CurveStyle.LineColorValue), plotBounds.S1CurveStyle.dashsytle, (Int32)plotBounds.S1CurveStyle.linewidth);
          // Only the first RMS operation point is considered. It is marked only when its voltage
          // equals UMain and RestrictHorizontalLineByCurve, for its torque on the maximal curve,
          // returns at least its speed.
          RmsOperationPoint nominalPoint = bldcMotorModel.RmsOperationPoints.FirstOrDefault();
          if (nominalPoint != null)
          {
            var Ns = nominalPoint.RmsSpeed.ValueInUnit;
            var Tn = nominalPoint.RmsTorqueForce.ValueInSI;
            double sUmain = nominalPoint.RmsUmain.ValueInSI;
            if (Math.Abs(sUmain - umain.ValueInSI) < double.Epsilon)
            {
              if (BoundaryCurves.RestrictHorizontalLineByCurve(Tn, maxCrv) >= Ns)
              {
                SeriesViewModel series = scatterViewModel.AddSeries(
                  string.Format("Nominal point ({0})", motorModelSource) + " @ " + sUmain.ToString() + " V DC", new[] { Ns }, new[] { Tn },
                  nAxisId, null, LineStyle.Solid, 1);
                series.IsLineVisible = false;
                series.IsMarkerVisible = true;
                series.MarkerBrush = Brushes.Green;
                series.MarkerThickness = 10;
              }
            }
          }
          return true;
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Selects stepper curves measured with or without a fan; only curves whose WithFan equals this
    /// value are drawn.
    /// </summary>
    internal Boolean IsFanApplied { get; set; }

    /// <summary>
    /// Update Plot for rotary stepper motor model
    /// </summary>
    /// <param name="stepperMotorModel">rotary stepper motor model</param>
    /// <param name="motorModelSource">Source of the currently used motor model</param>
    /// <param name="hold">if true, the plot is no-refreshed! Not used currently.</param>
    /// <returns>True: if succefull.</returns>
    private Boolean updatePlotForRotStepperMotorModel(RotaryStepperMotorModel stepperMotorModel, MotorModelSource motorModelSource, Boolean hold, Int32 nAxisId)
    {
      // A curve from the model's table is drawn when four checks pass: its TerminalCode pattern
      // matches the drive, its fan flag equals IsFanApplied, its encoder flag matches the
      // controller, and its voltage equals UMain. Several matching curves each add a series.
      // Without Controller.Stepper no curve passes.
      Boolean motorCureFound = false;
      try
      {
        if (stepperMotorModel != null)
        {
          // see if Settings for motor model plot exist and make one if not
          RotStepperMotorModelPlotBouds plotBounds = null;
          this.dicRotStepperModelAndBounds.TryGetValue(stepperMotorModel, out plotBounds);
          if (plotBounds == null)
          {
            plotBounds = new RotStepperMotorModelPlotBouds(motorModelSource);
            this.dicRotStepperModelAndBounds.Add(stepperMotorModel, plotBounds);
          }

          this.scatterViewModel.AddAxes(nAxisId, "Velocity ω [rpm]", "Torque T [Nm]", null, null);

          // The terminal code is derived from dmDrive's ProductRevision, which UpdateMotorModel
          // already needed to choose a stepper model.
          String terminalCode = EL70xxTcHelper.GetTerminalCodeForMotorCurve(this.dmDrive.ProductRevision);

          foreach (RotaryStepperMotorCurve motorCurve in stepperMotorModel.MotorCurves)
          {
            // The curve's TerminalCode serves as the regex pattern and the drive's terminal code
            // as the input.
            if (Regex.IsMatch(terminalCode, motorCurve.TerminalCode))
            {
              if (motorCurve.WithFan != this.IsFanApplied)
              {
                continue;
              }
            }
            else
            {
              continue;
            }

            Boolean drvCtrl = false;
            Boolean drvWithEncoder = false;
            if (this.Controller?.Stepper != null)
            {
              drvWithEncoder = (this.Controller.Stepper.ControlMode == StepperControlType.FOCwithEnc);
              // A curve with an encoder matches only in FOCwithEnc control mode, and a curve
              // without an encoder only in the other modes.
              drvCtrl = motorCurve.WithEncoder == drvWithEncoder;
            }
            if (drvCtrl == false)
            {
              continue;
            }

            // The voltages are compared exactly, so a UMain that differs from the table value in
            // any digit draws nothing from this curve.
            if (this.umain.ValueInSI == motorCurve.Voltage.ValueInSI)
            // with voltage this is the most important condition to proof
            // with drive modul type only the fan is important in addition
            {
              String titleText = "";
              titleText = string.Format("Voltage boundary curve ({0})", motorModelSource);
              Tuple<Vector, Vector> tuple = new Tuple<Vector, Vector>(motorCurve.SpeedVectorRPM, motorCurve.TorqueVectorNm);
              this.scatterViewModel.AddSeries(titleText + " @ " + (this.umain.ValueInSI).ToString() + " V DC",
                tuple.Item1.ToArray(), tuple.Item2.ToArray(),
                  nAxisId, GetSolidColorBrushFromArgb(plotBounds.S5CurveStyle.LineColorValue), plotBounds.S5CurveStyle.dashsytle, (Int32)plotBounds.S5CurveStyle.linewidth);
              motorCureFound = true;
            }
          }

          // When no table curve matched, this fallback converts the configured DM motor's stepper
          // database into a synchronous model and plots it through the synchronous path with
          // recalculation. It runs only for the two DriveLogic families tested here and only in
          // FOCwithEnc mode. It uses the configured motor even when this call is drawing the
          // startup-list model.
          if (motorCureFound == false) //for some EL7062 type, check
          {
            if (Regex.IsMatch(terminalCode, DriveLogic.EL7062) || Regex.IsMatch(terminalCode, DriveLogic.ASI8xxx))
            {
              if (this.configedDMMotor != null) //get the synchronous model to check
              {
                if (this.Controller?.Stepper != null && this.Controller.Stepper.ControlMode == StepperControlType.FOCwithEnc)
                {
                  SynchronAcMotorModel synchMotorModel = DMUtil.ConvertToSychronAcMotorModel(this.configedDMMotor.RotaryStepperMotorDatabase);
                  Double Umain = this.umain.ValueInSI;
                  motorCureFound = this.updatePlotForSynchronMotorModel(synchMotorModel, true, motorModelSource, hold, nAxisId);
                }
              }
            }

          }

        }
      }
      catch
      {
      }

      return motorCureFound;
    }
    #endregion Private methods

    private void plotNominalPoints(Double x, Double y, Double voltage, System.Drawing.Color color, Boolean hold, Int32 nAxisId)
    {
      // Each call adds one marker-only series. In four-quadrant mode the point is repeated in all
      // four quadrants as (x, y), (x, -y), (-x, -y) and (-x, y).
      if (this.fourQuadrant)
      {
        SeriesViewModel series = this.scatterViewModel.AddSeries("Nominal point"
          + getVoltString(voltage), new[] { x, x, -x, -x }, new[] { y, -y, -y, y },
          nAxisId, null, LineStyle.Solid, 1);
        series.IsLineVisible = false;
        series.IsMarkerVisible = true;
        series.MarkerBrush = GetSolidColorBrushFromArgb(color.ToArgb());
        series.MarkerThickness = 10;
      }
      else
      {
        SeriesViewModel series = this.scatterViewModel.AddSeries("Nominal point"
          + getVoltString(voltage), new[] { x }, new[] { y },
          nAxisId, null, LineStyle.Solid, 1);
        series.IsLineVisible = false;
        series.IsMarkerVisible = true;
        series.MarkerBrush = GetSolidColorBrushFromArgb(color.ToArgb());
        series.MarkerThickness = 10;
      }
    }

    internal static SolidColorBrush GetSolidColorBrushFromArgb(Int32 colorValue)
    {
      // Converts a System.Drawing ARGB integer into a WPF brush. The value 0, which would be fully
      // transparent, is drawn as opaque black instead.
      System.Drawing.Color color = colorValue == 0 ? System.Drawing.Color.Black : System.Drawing.Color.FromArgb(colorValue);
      return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    private static String getVoltString(Double voltage)
    {
      // Values below 100 are multiplied by the square root of 2, rounded and labelled DC; larger
      // values are shown unchanged as AC. Example: 48 gives @ 68 V DC and 400 gives @ 400 V AC.
      if (voltage < 100.0)
      {
        return " @ " + Math.Round(voltage * Math.Sqrt(2)) + " V DC";
      }
      else
      {
        return " @ " + voltage + " V AC";
      }
    }

    public void Dispose()
    {
    }

    public Boolean AutoUpdate
    {
      get
      {
        return this.autoUpdate;
      }
      // Switching AutoUpdate on redraws immediately with recalculation. Most setters below follow
      // the same pattern and redraw on every assignment while it is on, even when the value is
      // unchanged.
      set
      {
        this.autoUpdate = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    /// <summary>
    /// Set only by UpdatePlot: true when at least one enabled source drew curves, false when
    /// nothing was drawn or no model exists.
    /// </summary>
    public Boolean IsPlotVisible { get; private set; }

    public DSMotorType ConfigedMotorModel
    {
      get
      {
        return this.configuedMotorModel;
      }
      // Unlike most setters here, assigning the same reference returns early without a redraw.
      // UpdatePlot overwrites this value from the DM motor on every run.
      set
      {
        if (this.configuedMotorModel == value)
          return;

        this.configuedMotorModel = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public DSMotorType StartuplistMotorModel
    {
      get
      {
        return this.startuplistMotorModel;
      }
      set
      {
        if (this.startuplistMotorModel == value)
          return;

        this.startuplistMotorModel = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    /// <summary>
    /// These switches do not redraw on their own; UpdatePlot reads them on its next run.
    /// </summary>
    public Boolean ShowStartuplistMotorCurve { get; set; }
    public Boolean ShowConfiguedMotorCurve { get; set; }

    public TcDMDrive DMDrive
    {
      get
      {
        return this.dmDrive;
      }
      // The drive's database model is wrapped in a new DriveModule, which enables the drive limit
      // curves. A drive without a database model leaves the previous DriveModule in place. No
      // redraw happens here; UpdateMotorModel reads the ProductRevision on the next update.
      set
      {
        this.dmDrive = value;
        DriveModuleModel driveModuleModel = this.dmDrive?.DataBaseModel;
        if (driveModuleModel != null)
          this.driveModule = new DriveModule(driveModuleModel);
      }
    }

    public DMMotorType ConfigedDMMotor
    {
      get
      {
        return this.configedDMMotor;
      }
      // This is the source of the configured motor's database models and of the stepper fallback.
      // Assigning it does not redraw; the next UpdatePlot picks it up.
      set
      {
        this.configedDMMotor = value;
      }
    }

    public DMMotorType StartuplistDMMotor
    {
      get
      {
        return this.startuplistDMMotor;
      }
      set
      {
        this.startuplistDMMotor = value;
      }
    }

    public Boolean FourQuadrant
    {
      get
      {
        return this.fourQuadrant;
      }
      // The value is passed to the synchronous curve calculations and to the axis limits. The
      // redraw recalculates, so cached synchronous curves match the new mode.
      set
      {
        this.fourQuadrant = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public MDDouble UMain
    {
      get
      {
        return this.umain;
      }
      // This is the reference voltage for every voltage-dependent curve. Synchronous calculation
      // and the BLDC and stepper plots draw nothing while it is null.
      set
      {
        this.umain = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public Double UMainNegVoltageToleranceFactor
    {
      get
      {
        return this.uMainNegVoltageToleranceFactor;
      }
      // This is the fraction by which UMain is reduced for the tolerance curves; for example, 0.1
      // with UMain 400 gives 360.
      set
      {
        this.uMainNegVoltageToleranceFactor = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public MDDouble ConfigedChannelPeakCurrent
    {
      get
      {
        return this.configedChannelPeakCurrent;
      }
      // A null or zero configured current skips the corresponding drive limit curve in every motor
      // type that uses it.
      set
      {
        this.configedChannelPeakCurrent = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public MDDouble ConfigedChannelRmsCurrent
    {
      get
      {
        return this.configedChannelRmsCurrentField;
      }
      set
      {
        this.configedChannelRmsCurrentField = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public MDDouble DeviceMaxDCLinkVoltage
    {
      get
      {
        return this.deviceMaxDCLinkVoltage;
      }
      // Synchronous field-weakening curves are calculated only while this is set. It is also
      // passed to the drive limit calculations.
      set
      {
        this.deviceMaxDCLinkVoltage = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }
    /// <summary>
    /// Set the torque vector.
    /// </summary>
    public Vector Torque
    {
      set
      {
        this.torque = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
      get
      {
        return this.torque;
      }
    }

    /// <summary>
    /// Set the speed vector.
    /// </summary>
    public Vector Speed
    {
      get
      {
        return this.speed;
      }
      set
      {
        this.speed = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    /// <summary>
    /// Set rms value of torque
    /// </summary>
    public Double TorqueEff
    {
      set
      {
        this.torqueEff = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
      get
      {
        return this.torqueEff;
      }
    }

    /// <summary>
    /// Set average value of speed
    /// </summary>
    public Double SpeedAvg
    {
      get
      {
        return this.speedAvg;
      }
      set
      {
        this.speedAvg = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }


    /// <summary>
    /// Set bool to true to plot motor range for all voltage
    /// </summary>
    public Boolean PlotForAllVoltage
    {
      get
      {
        return this.plotForAllVoltage;
      }
      set
      {
        this.plotForAllVoltage = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    /// <summary>
    /// Set bool to true to plot drive boundary and motor boundary curves in one
    /// single curves.
    /// </summary>
    public Boolean CombinedCurves
    {
      get
      {
        return this.combinedCurves;
      }
      set
      {
        this.combinedCurves = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }
    /// <summary>
    /// Set bool to true to plot negative voltage tolerance
    /// </summary>
    public Boolean PlotNegativeVoltageTolerance
    {
      get
      {
        return this.plotNegativeVoltageTolerance;
      }
      set
      {
        this.plotNegativeVoltageTolerance = value;
        if (this.autoUpdate)
          this.UpdatePlot();
      }
    }

    public FieldWeakeningSetting FWSettings
    {
      get
      {
        return this.fwSettings;
      }
      // The object is shared with the synchronous calculation, which overwrites its Umain, ILim,
      // IRms and IdLim. Assigning it does not redraw, and by default it holds a new instance.
      set
      {
        this.fwSettings = value;
      }
    }

    #region Private fields

    /// <summary>
    /// Created once and never replaced; Scatter returns this instance.
    /// </summary>
    private ScatterViewModel scatterViewModel = new ScatterViewModel();

    private Boolean autoUpdate;
    private DSMotorType configuedMotorModel;
    private DSMotorType startuplistMotorModel;
    private TcDMDrive dmDrive;
    private DriveModule driveModule;
    private DMMotorType configedDMMotor;
    private DMMotorType startuplistDMMotor;
    private Boolean fourQuadrant;
    private MDDouble umain;
    private Double uMainNegVoltageToleranceFactor;
    private MDDouble configedChannelPeakCurrent;
    private MDDouble configedChannelRmsCurrentField;
    private MDDouble deviceMaxDCLinkVoltage;
    private Vector torque;
    private Vector speed;
    private Double torqueEff;
    private Double speedAvg;
    private Boolean bOnlyShowConfigedDriveCurrent = true;
    private Boolean plotForAllVoltage;
    public Boolean combinedCurves;
    public Boolean plotNegativeVoltageTolerance;

    /// <summary>
    /// Per-model caches keyed by the model object. Entries are added but never removed here, so
    /// every model object drawn keeps its entry and styles for the lifetime of this plot.
    /// </summary>
    private Dictionary<SynchronAcMotorModel, SynchronMotorModelPlotBouds> dicSMModelAndBounds = new Dictionary<SynchronAcMotorModel, SynchronMotorModelPlotBouds>();
    private Dictionary<AsynchronousMotorType, AsychronMotorModelPlotBouds> dicASMModelAndBounds = new Dictionary<AsynchronousMotorType, AsychronMotorModelPlotBouds>();
    private Dictionary<BLDCMotorModel, BLDCMotorModelPlotBouds> dicBLDCModelAndBounds = new Dictionary<BLDCMotorModel, BLDCMotorModelPlotBouds>();
    private Dictionary<RotaryStepperMotorModel, RotStepperMotorModelPlotBouds> dicRotStepperModelAndBounds = new Dictionary<RotaryStepperMotorModel, RotStepperMotorModelPlotBouds>();
    private FieldWeakeningSetting fwSettings = new FieldWeakeningSetting();

    #endregion ////Private fields
  }

}
