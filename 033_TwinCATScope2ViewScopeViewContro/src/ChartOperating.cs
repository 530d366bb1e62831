/*
 * Keeps the time window of one scope chart, meaning its start position and display width, in step
 * with a display group that supplies recorder data, and turns mouse panning, drag-zoom, wheel and
 * right-click gestures into new windows. Width changes run through the DisplayWidth setter into
 * PerformDisplayWidth, which rounds and clamps the width, hands it to the display group and then
 * either restarts live display or calls Goto. Goto, Scroll and the gesture handlers record each
 * resulting width/position pair, together with the Y-axis ranges, on an undo stack whose bottom
 * entry is never popped. The flag ignorePTChanges is raised while a gesture, undo or redo drives
 * several nested calls, so that only one entry is recorded for the whole action. SetChartTimes and
 * SetChartsScreen take start, end and position values from the caller and apply them to the
 * properties and to the X axes of the charts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TwinCAT.Ads;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;


namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Controls display width, position, live display, zooming, panning and undo/redo of a scope chart.
    /// </summary>
    [Serializable]
    public class ChartOperating : IScopeChartOperating, IDisposable
    {
        /// <summary>
        /// Granularity and floor for the display width. PerformDisplayWidth raises any smaller
        /// width to this value and rounds other widths up to a multiple of it. The wheel handler
        /// never goes below it either.
        /// </summary>
        public const long DisplayWidthMinimum = 100;
        /// <summary>
        /// Undo history of width/position changesets. The constructor pushes a base entry, and
        /// UndoTimePositionChange never pops the last one, so Peek always finds an entry.
        /// </summary>
        private Stack<PositionTimeChangeset> UnDoStack;
        /// <summary>
        /// Entries popped by undo. AddTimePosChange clears this stack whenever it records a new
        /// change, and ResetUndoStack clears it too.
        /// </summary>
        private Stack<PositionTimeChangeset> ReDoStack;


        /// <summary>
        /// wenn gesetzt, werden PTChanges ignoriert 
        /// </summary>
        private bool ignorePTChanges;

        /// <summary>
        /// kennzeichnet Panningzustand
        /// </summary>
        private bool panningActive;
        /// <summary>
        /// kennzeichnet Zoomzustand
        /// </summary>
        private bool zoomActive;

        /// <summary>
        /// für abgefangenen Timer
        /// </summary>
        private long newWheelDWidth;

        /// <summary>
        /// Timer für abgefangenes MouseWheel -> Verzögerung
        /// </summary>
        private Timer wheelEndTimer;

        private ScopeViewControlChart parentChart;
        private long startTime;
        private long endTime;
        /// <summary>
        /// Distance of positionAbsolute from startTime. It is recomputed whenever either of them
        /// changes, and Scroll uses it to detect shifts that would go before the start of the
        /// recording.
        /// </summary>
        private long positionOffset;
        /// <summary>
        /// Previous value of PositionAbsolute. It is kept only so that PositionAbsoluteChanged can
        /// report both the old and the new position.
        /// </summary>
        private long oldPositionAbsolute;
        /// <summary>
        /// Live display flag. PerformDisplayWidth writes this field directly after StopDisplay, so
        /// the flag is restored without raising LiveChanged.
        /// </summary>
        private bool live;
        private MouseModes activeMouseMode;
        /// <summary>
        /// These mirror the stack counts. Undo needs more than one entry on UnDoStack because the
        /// base entry cannot be undone. Redo needs at least one entry on ReDoStack.
        /// </summary>
        private bool undoPossible;
        private bool redoPossible;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartOperating"/> class.
        /// </summary>
        internal ChartOperating() 
        {
         
            UnDoStack = new Stack<PositionTimeChangeset>();
            ReDoStack = new Stack<PositionTimeChangeset>();

            // Base entry with the default width (100 × 1,000,000 = 100,000,000) at position 0. It
            // keeps UnDoStack non-empty, so AddTimePosChange can compare new changes against Peek
            // and undo always has a state to return to.
            UnDoStack.Push(new PositionTimeChangeset(DisplayWidthMinimum * 1000000, 0));

            activeMouseMode = MouseModes.NONE;

            // The timer delays committing a wheel zoom. Each wheel step disables it and may start
            // it again, and only when 400 ms pass without another step does wheelEndTimer_Tick
            // apply the pending width through DisplayWidth.
            wheelEndTimer = new Timer();
            wheelEndTimer.Interval = 400;
            wheelEndTimer.Tick += new System.EventHandler(wheelEndTimer_Tick);
        }

        #region Copy Constructor
        internal ChartOperating(IScopeChartOperating iops) : this()
        {
            // Only the display width is copied. parentChart is still null at this point, so
            // OnDisplayWidthChanged skips PerformDisplayWidth and the display-group work.
            DisplayWidth = iops.DisplayWidth;
        }
        #endregion


        /// <summary>
        /// occures if chart times change
        /// usually a sampleValueChanged-Event starting from SampleTimes or a goto, 
        /// where RequestedTimes are given.
        /// </summary>
        internal event System.EventHandler StatusTimesChanged;

        /// <summary>
        /// occures if chart's display change from wheel event
        /// requests every relevant chart to change it's display and 
        /// </summary>
        internal event System.EventHandler<ChartTimePosEventArgs> ChartPositionChanged;
        
        
        
        #region eventHandling
        /// <summary>
        /// gets called when ClientSize changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartControl_ClientSizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (parentChart.DisplayGroup != null)
                {
                   
                    // The width is recomputed only when there are no charts yet, or when the first
                    // canvas width no longer matches the display group's resolution. A resize that
                    // keeps that width leaves the window as it is.
                    if (parentChart.ChartControl.Charts.Count == 0
                        || (parentChart.ChartControl.Charts[0].Canvas.Width != parentChart.DisplayGroup.Resolution))
                    {
                       PerformDisplayWidth();
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// in the case when the chart was removed the event handlers
        /// are detached from the removed chart
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartControl_ChartRemoved(object sender, ChartElementEventArgs e)
        {
            // Removes exactly the five subscriptions that InitChart makes. The same handler
            // methods are used so that -= finds the matching delegates.
            Chart c = e.ChartElement as Chart;

            c.ZoomEnds -= new EventHandler<ZoomEventArgs>(Chart_ZoomEnds);
            c.Canvas.PanningEnds -= new EventHandler<MouseCancelEventArgs>(Canvas_PanningEnds);
            c.Canvas.MouseClick -= new MouseEventHandler(Canvas_MouseClick);
            c.Canvas.MouseWheel -= new MouseEventHandler(Canvas_MouseWheel);
            c.YAxisAdded -= new EventHandler<ChartElementEventArgs>(Chart_YAxisAdded);
        }

        private void ChartControl_ChartAdded(object sender, ChartElementEventArgs e)
        {
            try
            {
                Chart c = e.ChartElement as Chart;

                // A newly added chart gets the same settings, handlers and mouse mode as the
                // charts that were present when ParentChart was set.
                InitChart(c);
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Handles the PanningEnds event of the ChartControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseCancelEventArgs"/> instance containing the event data.</param>
        private void Canvas_PanningEnds(object sender, MouseCancelEventArgs e)
        {
            /* Works on:
             * -Alye X/Y Panning X
             * -Array X/Y Panning X
             * -XY X/Y Panning X Panning Y
             * -Alye X/Y Panning X, Y
             * 
             */
            long goalPosition = 0;

            try
            {
                e.Redraw = false; //don't update old chart values after use of mouse

                if (e.MoveX != 0)
                    if ((this.ParentChart.ChartType == scopeDisplayModes.XT || this.ParentChart.ChartType == scopeDisplayModes.XT)
                        && this.ParentChart.IsMaster)
                    {
                        // For the master time chart, the drag becomes a new absolute start time.
                        // ignorePTChanges stops Goto from recording an entry of its own, and the
                        // finally block records exactly one entry for the whole gesture, using the
                        // final goalPosition.
                        this.ignorePTChanges = true;
                        if (parentChart.XAxis.Invert)
                        {
                            // RelativeMoveX is the drag as a fraction of the canvas width. With
                            // displayWidth 100,000,000 and RelativeMoveX 0.25, a normal axis gives
                            // goalPosition = positionAbsolute − 25,000,000, so dragging right
                            // shows earlier data. An inverted axis adds the amount instead.
                            goalPosition = this.positionAbsolute + (long)(e.RelativeMoveX * displayWidth);
                        }
                        else
                        {
                            goalPosition = this.positionAbsolute - (long)(e.RelativeMoveX * displayWidth);
                        }
                        this.Goto(goalPosition);
                    }
                    else if (e.MoveX != 0 && this.ParentChart.ChartType == scopeDisplayModes.XT)
                    {
                        // Other time charts are panned only on their own axes. Each X axis's
                        // manual range is shifted by the same fraction of its visible span,
                        // rounded to a whole value, and autoscale is switched off so that the
                        // shift is kept.
                        foreach (Axis xAxis in (sender as ChartCanvasBase).ParentChart.XAxes)
                        {
                            double moveValue = xAxis.DisplayRange.Difference * (double)e.RelativeMoveX * -1.0;
                            moveValue = Math.Round(moveValue);
                            double tempMin = xAxis.DisplayRange.Min.ExplicitDouble + moveValue;
                            double tempMax = xAxis.DisplayRange.Max.ExplicitDouble + moveValue;
                            ValueRange newRange = new ValueRange(tempMin, tempMax);
                            xAxis.ManualRange = newRange;
                            xAxis.Autoscale = false;
                        }
                    }
                    else if (e.MoveX != 0 && ParentChart.ChartType == scopeDisplayModes.XY)
                    {
                        foreach (ScopeViewControlYAxis s in ParentChart.Axes)
                        {
                            // In XY charts each Y axis entry carries a dependent X axis. That X
                            // axis is shifted by the drag fraction of its span, without rounding,
                            // and its autoscale is switched off.
                            Axis xAxis = ((ScopeViewControlXYAxis)s).DependentXAxis.ChartAxis;
                            double moveValue = xAxis.DisplayRange.Difference * (double)e.RelativeMoveX * -1.0;
                            double tempMin = xAxis.DisplayRange.Min.ExplicitDouble + moveValue;
                            double tempMax = xAxis.DisplayRange.Max.ExplicitDouble + moveValue;
                            ValueRange newRange = new ValueRange(tempMin, tempMax);
                            xAxis.ManualRange = newRange;
                            xAxis.Autoscale = false;
                        }

                    }

                if (this.activeMouseMode == MouseModes.PANNING_XY ||
                    this.activeMouseMode == MouseModes.PANNING_Y)
                {
                    // The vertical part runs only in the modes that allow Y panning. panningActive
                    // makes the next PerformDisplayWidth or StartDisplayIntern call
                    // ResetPanningZoom, which undoes this manual scaling.
                    this.panningActive = true;

                    if (!this.parentChart.Style.ScaleOnZoom)
                    {
                        foreach (Axis yAxis in (sender as ChartCanvasBase).ParentChart.YAxes)
                        {
                            if (!yAxis.Logarithmic)
                            {
                                // Without ScaleOnZoom, a linear axis moves by RelativeMoveY times
                                // its visible span. For example, a range of 0..10 with
                                // RelativeMoveY 0.1 moves by 1 and becomes 1..11.
                                double moveValue = yAxis.DisplayRange.Difference * (double)e.RelativeMoveY;
                                double tempMin = yAxis.DisplayRange.Min.ExplicitDouble + moveValue;
                                double tempMax = yAxis.DisplayRange.Max.ExplicitDouble + moveValue;
                                ValueRange newRange = new ValueRange(tempMin, tempMax);
                                yAxis.ManualRange = newRange;
                                yAxis.Autoscale = false;
                            }
                            else
                            {
                                //rounding problem ocurrs from the exponential values
                                //because some values were rounded before the exponential calc
                                double moveValue = yAxis.DisplayRange.Difference * (double)e.RelativeMoveY;
                                moveValue = Math.Round(moveValue);
                                // For logarithmic axes, the code treats DisplayRange as decade
                                // exponents and passes the new limits as powers of ten. For
                                // example, exponents 0..3 moved by 1 become 1..4, so the manual
                                // range is set to 10..10,000.
                                double tempMin = yAxis.DisplayRange.Min.ExplicitDouble + moveValue;
                                double tempMax = yAxis.DisplayRange.Max.ExplicitDouble + moveValue;
                                ValueRange newRange 
                                    = new ValueRange(Math.Pow(10, tempMin), Math.Pow(10, (tempMax)));
                                yAxis.ManualRange = newRange;
                                yAxis.Autoscale = false;
                            }
                        }
                    }
                    else
                    {
                        // With ScaleOnZoom, linear axes ignore the drag distance and are rescaled
                        // through ReScale with autoscale off. Logarithmic axes are still shifted
                        // by whole decades, as in the branch above.
                        foreach (Axis yAxis in (sender as ChartCanvasBase).ParentChart.YAxes)
                        {
                            if (!yAxis.Logarithmic)
                            {
                                yAxis.Autoscale = false;
                                yAxis.ReScale();
                            }
                            else
                            {
                                //rounding problem ocurrs from the exponential values
                                //because some values were rounded before the exponential calc
                                double moveValue = yAxis.DisplayRange.Difference * (double)e.RelativeMoveY;
                                moveValue = Math.Round(moveValue);
                                double tempMin = yAxis.DisplayRange.Min.ExplicitDouble + moveValue;
                                double tempMax = yAxis.DisplayRange.Max.ExplicitDouble + moveValue;
                                ValueRange newRange 
                                    = new ValueRange(Math.Pow(10, tempMin), Math.Pow(10, (tempMax)));
                                yAxis.ManualRange = newRange;
                                yAxis.Autoscale = false;
                            }
                        }
                    }
                }



                // Called once after all axis changes, whichever branch ran.
                this.parentChart.ChartControl.ForceDetermin(false);
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }
            finally
            {
                // This runs only if the master time-chart branch set the flag, even when an
                // exception interrupted it. The flag is cleared before AddTimePosChange is called,
                // because that method returns at once while the flag is set.
                if (ignorePTChanges)
                {
                    this.ignorePTChanges = false;
                    this.AddTimePosChange(new PositionTimeChangeset(
                        displayWidth, goalPosition));
                }

            }
            
        }

        /// <summary>
        /// Handles the ZoomEnds event of the ChartControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseCancelEventArgs"/> instance containing the event data.</param>
        private void Canvas_ZoomEnds(object sender, MouseCancelEventArgs e)
        {
            long goalPosition = 0;

            try
            {
                // Drags shorter than 20 units in X or in Y are cancelled. So a click, or a stroke
                // that stays nearly flat in one direction, does not zoom.
                if (System.Math.Abs(e.MoveX) < 20 || System.Math.Abs(e.MoveY) < 20)
                {
                    e.Cancel = true;
                }
                else if (e.MoveX != 0)
                {
                    // As in panning, the nested DisplayWidth and Goto calls record nothing. The
                    // finally block records one changeset with the final goalPosition.
                    this.ignorePTChanges = true;


                    long tempPositionAbsolute = this.positionAbsolute;
                    float factor = System.Math.Abs(e.RelativeMoveX);
                    long oldWidth = this.displayWidth;
                    // The new width is the old width times the relative X extent of the drag. For
                    // example, a width of 1,000,000,000 and a drag over a quarter of the canvas
                    // give 250,000,000. Assigning DisplayWidth runs PerformDisplayWidth, which may
                    // round or clamp the value further.
                    long newWidth = (long)(this.displayWidth * factor);
                    this.DisplayWidth = newWidth;

                    //(new width - old width) / 2 to zoom mid
                    long zoomShift = (this.displayWidth - newWidth) / 2;
                    long zoomPoint = 0;
                    // The zoom anchor is the left end of the drag, whichever direction it was
                    // drawn in. It is scaled into a time offset within the old window, and
                    // goalPosition moves the start to that point.
                    if (e.EndLocation.X < e.StartLocation.X)
                    {
                        zoomPoint = (long)(((e.EndLocation.X / e.BaseRectangle.Width) * oldWidth));
                    }
                    else
                    {
                        zoomPoint = (long)(((e.StartLocation.X / e.BaseRectangle.Width) * oldWidth));
                    }
                    goalPosition = tempPositionAbsolute + zoomPoint - zoomShift;

                    this.Goto(goalPosition);

                    if (this.activeMouseMode == MouseModes.ZOOM_XY && e.MoveY != 0)
                    {
                        this.zoomActive = true;

                        double value1, value2;
                        foreach (Axis yAxis in (sender as ChartCanvasBase).ParentChart.YAxes)
                        {

                            // The start and end pixel rows are mapped to axis values. Pixel Y
                            // grows downward, so Height − Y gives the distance from the bottom
                            // edge as a fraction of the axis span above its minimum.
                            value2 = yAxis.DisplayRange.Min.ExplicitDouble + (
                                (e.BaseRectangle.Height - e.StartLocation.Y) / e.BaseRectangle.Height * yAxis.DisplayRange.Difference.ExplicitDouble);
                            value1 = yAxis.DisplayRange.Min.ExplicitDouble + (
                                (e.BaseRectangle.Height - e.EndLocation.Y) / e.BaseRectangle.Height * yAxis.DisplayRange.Difference.ExplicitDouble);

                            if (!yAxis.Logarithmic)
                            {
                                // The sign of MoveY decides the argument order, so the lower of
                                // the two values is passed first in both directions. Logarithmic
                                // axes receive the same values as powers of ten.
                                if (e.MoveY > 0)
                                {
                                    yAxis.ManualRange = new ValueRange(value1, value2);
                                }
                                else
                                {
                                    yAxis.ManualRange = new ValueRange(value2, value1);
                                }
                            }
                            else
                            {
                                if (e.MoveY > 0)
                                {
                                    yAxis.ManualRange = new ValueRange(Math.Pow(10, value1), Math.Pow(10, value2));
                                }
                                else
                                {
                                    yAxis.ManualRange = new ValueRange(Math.Pow(10, value2), Math.Pow(10, value1));
                                }
                            }
                            yAxis.Autoscale = false;
                        }
                    }
                }

            }
            catch (Exception error)
            {
                this.Errorhandler(error);
            }
            finally
            {
                if (ignorePTChanges)
                {
                    this.ignorePTChanges = false;
                    this.AddTimePosChange(new PositionTimeChangeset(
                        displayWidth, goalPosition));
                }

            }
        }


        /// <summary>
        /// Handles the ZoomEnds event of the ChartControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ZoomEventArgs"/> instance containing the event data.</param>
        private void Chart_ZoomEnds(object sender, ZoomEventArgs e)
        {
            long goalPosition = 0;

            try
            {
                // Nested DisplayWidth and Goto calls record nothing. The finally block records one
                // entry with the start of the horizontal range.
                ignorePTChanges = true;
                foreach (Axis axis in e.AxisRanges.Keys)
                {
                    if (axis.Direction == System.Windows.Forms.Orientation.Horizontal)
                    {
                        ValueRange range = e.AxisRanges[axis];
                        // Each zoomed axis arrives with its new range. For a horizontal axis,
                        // range.Min becomes goalPosition, which is the start time later recorded
                        // in the finally block.
                        goalPosition = range.Min.ExplicitLong;
                        if (ParentChart.ChartType != scopeDisplayModes.XY
                            && ParentChart.ChartType != scopeDisplayModes.XT)
                            this.positionAbsolute = goalPosition;
                        if ((this.ParentChart.ChartType == scopeDisplayModes.XT ||
                            this.ParentChart.ChartType == scopeDisplayModes.XT)
                            && this.ParentChart.IsMaster)
                        {
                            // The master time chart zooms by adopting the selected span as its
                            // display width. PerformDisplayWidth then rounds the span and applies
                            // it.
                            this.DisplayWidth = range.Difference.ExplicitLong;
                        }
                        else
                        {
                            // Other charts keep the selected range on the axis itself. Only XY
                            // charts also switch autoscale off.
                            if (ParentChart.ChartType == scopeDisplayModes.XT)
                            {
                                axis.ManualRange = range;
                            }
                            else if (ParentChart.ChartType == scopeDisplayModes.XY)
                            {
                                axis.ManualRange = range;
                                axis.Autoscale = false;
                            }
                        }
                    }
                    else if (parentChart.Style.YZoom)
                    {
                        // Vertical ranges are applied only when Style.YZoom is set. zoomActive
                        // makes the next width change or live start reset them through
                        // ResetPanningZoom.
                        zoomActive = true;
                        axis.ManualRange = e.AxisRanges[axis];
                        axis.Autoscale = false;
                    }
                }

            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }
            finally
            {
                if (ignorePTChanges)
                {
                    this.ignorePTChanges = false;
                    this.AddTimePosChange(new PositionTimeChangeset(
                        displayWidth, goalPosition));
                }

            }
        }

        /// <summary>
        /// Bei Zoom von Arrays muss die Axis Neu gesetzt werden auf offenbar nicht behandelte Ways
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_YAxisAdded(object sender, ChartElementEventArgs e)
        {
            try
            {
                // Older changesets hold ranges only for the axes that existed when they were
                // recorded. The history is therefore restarted from the current width and
                // startTime, and any manual Y scaling is reset.
                this.ResetUndoStack();
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }

        }


        void Canvas_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Right-click is the undo gesture, and it acts only on the master chart.
                if (e.Button == MouseButtons.Right)
                {
                    if (parentChart.IsMaster)
                        UndoTimePositionChange();
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        private void Canvas_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                // Wheel zoom acts only while the chart is live, and only on the master time chart.
                // In every other case the wheel does nothing here.
                if (this.live)
                {
                    if (this.parentChart.ChartType == scopeDisplayModes.XT ||
                        this.parentChart.ChartType == scopeDisplayModes.XT)
                    {
                        if (this.parentChart.IsMaster)
                        {
                            
                            // Disabling the timer means that a rapid series of wheel steps keeps
                            // postponing the commit.
                            this.wheelEndTimer.Enabled = false;
                            // Each step builds on the pending width rather than the committed one,
                            // so several notches add up before the timer fires. A newWheelDWidth
                            // of 0 means that no wheel change is pending.
                            long currentDWidth = newWheelDWidth == 0 ? displayWidth : newWheelDWidth;
                            // The step size is two units of the next lower power of ten. For a
                            // width of 100,000,000, log is 8, so one notch moves the width by
                            // 20,000,000, to 80,000,000 (wheel forward) or 120,000,000 (backward).
                            // At a width of 100 the step is 20, so zooming in reaches 80 and is
                            // then raised to DisplayWidthMinimum.
                            int log = (int)Math.Log10(currentDWidth);

                            if (e.Delta > 0)
                            {
                                newWheelDWidth = currentDWidth - (long)Math.Pow(10, log - 1) * 2;
                            }
                            else
                            {
                                newWheelDWidth = currentDWidth + (long)Math.Pow(10, log - 1) * 2;
                            }

                            if (newWheelDWidth < DisplayWidthMinimum)
                            {
                                newWheelDWidth = DisplayWidthMinimum;
                            }

                            // In overwrite mode the step is only previewed, by setting each
                            // chart's first X axis to start at the current position. The timer
                            // commits the width later.
                            if (this.parentChart.Style.DisplayOverwriteMode)
                            {
                                foreach (Chart c in parentChart.ChartControl.Charts)
                                {
                                    c.XAxes[0].ManualRange
                                         = new ValueRange(
                                             this.positionAbsolute, this.positionAbsolute + newWheelDWidth);
                                }

                                wheelEndTimer.Start();
                            }
                            else
                            {
                                // Ratio of the committed width to the pending width. A change by a
                                // factor of two or more in either direction is committed at once.
                                // Smaller changes are previewed and left to the timer; for
                                // example, 100,000,000 to 80,000,000 gives 1.25.
                                float multDWidth = (float)displayWidth / (float)newWheelDWidth;

                                if (multDWidth >= 2 || multDWidth <= 0.5)
                                {
                                    DisplayWidth = newWheelDWidth;
                                    newWheelDWidth = 0;
                                }
                                else
                                {
                                    // When the recorded span is shorter than the window, the
                                    // preview starts at the current position. Otherwise it shows
                                    // the newest newWheelDWidth ending at endTime, and
                                    // ForceDetermin is called.
                                    if (!this.live | endTime < this.startTime + displayWidth)
                                    {
                                        foreach (Chart c in parentChart.ChartControl.Charts)
                                        {
                                            c.XAxes[0].ManualRange
                                                 = new ValueRange(
                                                     this.positionAbsolute, this.positionAbsolute + newWheelDWidth);
                                        }
                                    }
                                    else
                                    {
                                        foreach (Chart c in parentChart.ChartControl.Charts)
                                        {
                                            c.XAxes[0].ManualRange
                                                 = new ValueRange(
                                                     endTime - newWheelDWidth, endTime);
                                        }

                                        parentChart.ChartControl.ForceDetermin(false);
                                    }

                                    wheelEndTimer.Start();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        void wheelEndTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                    // Commits the pending width through the setter, so PerformDisplayWidth runs.
                    // Clearing newWheelDWidth makes SetChartsScreen stop using the preview width.
                    DisplayWidth = newWheelDWidth;
                    newWheelDWidth = 0;
                    wheelEndTimer.Stop();
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        #endregion

        #region TwinCAT.Scope2.Communications.IScopeChartOperating Members

        /// <summary>
        /// Gets or sets the ParentChart.
        /// </summary>
        /// <value>the parent chart.</value>
        [System.Xml.Serialization.XmlIgnore()]
        public ScopeViewControlChart ParentChart
        {
            get { return parentChart; }
            internal set
            {
                // Size and chart-added handlers are detached from the old chart control before
                // switching. OnParentChartChanged then attaches the handlers to the new control.
                if (this.parentChart != value)
                {
                    if (parentChart != null)
                    {
                        parentChart.ChartControl.ClientSizeChanged -= new EventHandler(ChartControl_ClientSizeChanged);
                        parentChart.ChartControl.ChartAdded -= new EventHandler<ChartElementEventArgs>(ChartControl_ChartAdded);
                    }
                    this.parentChart = value;
                    this.OnParentChartChanged();
                }
            }
        }
        /// <summary>
        /// occures if ParentChart has changed
        /// </summary>
        internal event System.EventHandler ParentChartChanged;
        /// <summary>
        /// invokes ParentChartChanged
        /// </summary>
        protected internal virtual void OnParentChartChanged()
        {
            // Subscribes to the size, add and remove events of the new control, and runs InitChart
            // on every chart already present. Charts added before and after the switch therefore
            // end up configured alike.
            if (parentChart != null)
            {
                parentChart.ChartControl.ClientSizeChanged += new EventHandler(ChartControl_ClientSizeChanged);
                parentChart.ChartControl.ChartAdded += new EventHandler<ChartElementEventArgs>(ChartControl_ChartAdded);
                parentChart.ChartControl.ChartRemoved += new EventHandler<ChartElementEventArgs>(ChartControl_ChartRemoved);

                foreach (Chart c in parentChart.ChartControl.Charts)
                {
                    InitChart(c);
                }
            }

            if (ParentChartChanged != null)
            {
                ParentChartChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The starttime of the last baseTime. The value is calulated from 
        /// _ScopeOperating.RecordStartTime.
        /// </summary>
        /// <value>The start time.</value>
        internal long StartTime
        {
            get { return startTime; }
            set
            {
                if (this.startTime != value)
                {
                    this.startTime = value;
                    this.OnStartTimeChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich StartTime geändert hat
        /// </summary>
        internal event System.EventHandler StartTimeChanged;
        /// <summary>
        /// Triggert StartTimeChanged.
        /// </summary>
        protected internal virtual void OnStartTimeChanged()
        {
            // Offset = position − start. For example, a start of 1,000,000 and a position of
            // 1,250,000 give 250,000. Both setters recompute the offset, so it follows whichever
            // value changes.
            this.PositionOffset = this.positionAbsolute - this.StartTime;

            if (this.StartTimeChanged != null)
            {
                this.StartTimeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The endtime of the last baseTime. The value is set from 
        /// th SSDB event directly.
        /// </summary>
        /// <value>The end time.</value>
        internal long EndTime
        {
            get { return endTime; }
            set
            {
                if (this.endTime != value)
                {
                    this.endTime = value;
                    this.OnEndTimeChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich EndTime geändert hat
        /// </summary>
        internal event System.EventHandler EndTimeChanged;
        /// <summary>
        /// Triggert EndTimeChanged.
        /// </summary>
        protected internal virtual void OnEndTimeChanged()
        {
            if (this.EndTimeChanged != null)
            {
                this.EndTimeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The time span between ScopeTime and the StartTime of the last baseTime.
        /// </summary>
        /// <value>The position offset.</value>
        internal long PositionOffset
        {
            get { return positionOffset; }
            set
            {
                if (this.positionOffset != value)
                {
                    this.positionOffset = value;
                    this.OnPositionOffsetChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich PositionOffset geändert hat
        /// </summary>
        internal event System.EventHandler PositionOffsetChanged;
        /// <summary>
        /// Triggert PositionOffsetChanged
        /// </summary>
        protected internal virtual void OnPositionOffsetChanged()
        {
            if (this.PositionOffsetChanged != null)
            {
                this.PositionOffsetChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The absolute timestamp of the diagram's left paint edge that is
        /// drawn from recorder source.
        /// </summary>
        /// <value>The absolute position.</value>
        long positionAbsolute { get; set; }
        /// <summary>
        /// The absolute timestamp of the diagram's left paint edge that is
        /// drawn from recorder source. To set this property
        /// Operating.Goto(long position) on ScopeViewControlChart should be used.
        /// </summary>
        /// <value>The absolute position.</value>
        public long PositionAbsolute
        {
            get { return positionAbsolute; }
            internal set
            {
                if (this.positionAbsolute != value)
                {
                    // The old value is stored before it is overwritten, so the event can report
                    // both the old and the new position.
                    this.oldPositionAbsolute = positionAbsolute;
                    this.positionAbsolute = value;

                    this.OnPositionAbsoluteChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich PositionAbsolute geändert hat
        /// </summary>
        public event System.EventHandler PositionAbsoluteChanged;
        /// <summary>
        /// Produziert PositionAbsoluteChanged-Event
        /// </summary>
        protected internal virtual void OnPositionAbsoluteChanged()
        {
            // The offset is updated before PositionAbsoluteChanged is raised, so handlers see
            // matching values.
            this.PositionOffset = this.positionAbsolute - this.StartTime;

            if (this.PositionAbsoluteChanged != null)
            {
                this.PositionAbsoluteChanged(this, new PositionEventArgs(oldPositionAbsolute, positionAbsolute));
            }
        }

        /// <summary>
        /// The number of samples that is corrently shown on a modifying chart.
        /// </summary>
        /// <value>The display width.</value>
        public long DisplayWidth
        {
            get { return displayWidth; }
            set
            {
                // Equal values return early, so assigning the same width does not run
                // PerformDisplayWidth again. This is what ends the recursion when
                // PerformDisplayWidth assigns DisplayWidth from inside itself.
                if (this.displayWidth != value)
                {
                    this.displayWidth = value;
                    this.OnDisplayWidthChanged();
                }
            }
        }
        /// <summary>
        /// Default width of 100,000,000. The field initializer runs before the constructor body, so
        /// the base undo entry matches it.
        /// </summary>
        private long displayWidth = 1000000 * DisplayWidthMinimum;
        /// <summary>
        /// occures if DisplayWidth has changed
        /// </summary>
        public event System.EventHandler DisplayWidthChanged;
        /// <summary>
        /// invokes DisplayWidthChanged
        /// </summary>
        protected virtual void OnDisplayWidthChanged()
        {
            if (this.parentChart != null
                && parentChart.Style != null
                && this.parentChart.DisplayGroup != null)
            {
                // In overwrite mode, the display of a live chart is cleared before the new width
                // is applied.
                if (this.parentChart.Style.DisplayOverwriteMode)
                {
                    if (live)
                        this.parentChart.DisplayGroup.ClearDisplay();
                }
            }

            if (this.parentChart != null) //Fehlerausschluss bei PLugins
            {
                // PerformDisplayWidth may assign DisplayWidth again, which re-enters this method.
                // Each nested pass raises DisplayWidthChanged again, so subscribers may see
                // several events for one assignment.
                this.PerformDisplayWidth();
                this.parentChart.UnsavedChanges = true;
            }

            if (this.DisplayWidthChanged != null)
            {
                this.DisplayWidthChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// defines wether a scope chart shows live display data or not
        /// </summary>
        /// <value><c>true</c> if the chart is live; otherwise, <c>false</c>.</value>
		[System.Xml.Serialization.XmlIgnore]
        public bool Live
        {
            get { return live; }
            set
            {
                if (this.live != value)
                {
                    this.live = value;
                    this.OnLiveChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich Live geändert hat
        /// </summary>
        public event System.EventHandler LiveChanged;
        /// <summary>
        /// Triggert LiveChanged
        /// </summary>
        protected virtual void OnLiveChanged()
        {
            if (this.parentChart != null)
            {
                // A live time chart gets MouseModes.NONE. Otherwise the mode follows Style.YZoom:
                // masters pan both axes, non-master time charts pan Y only, and other charts pan
                // both axes. Without YZoom, only X panning is allowed.
                if (this.live
                    && (this.parentChart.ChartType == scopeDisplayModes.XT ||
                    this.parentChart.ChartType == scopeDisplayModes.XT))
                {
                    this.ActiveMouseMode = MouseModes.NONE;
                }
                else
                {
                    if (this.parentChart.Style.YZoom)
                    {
                        if (this.parentChart.IsMaster)
                            this.ActiveMouseMode = MouseModes.PANNING_XY;
                        else
                        {
                            if (this.parentChart.ChartType == scopeDisplayModes.XT ||
                                this.parentChart.ChartType == scopeDisplayModes.XT)
                                this.ActiveMouseMode = MouseModes.PANNING_Y;
                            else this.ActiveMouseMode = MouseModes.PANNING_XY;
                        }
                    }
                    else
                    {
                        this.ActiveMouseMode = MouseModes.PANNING_X;
                    }
                }
            }

            if (this.LiveChanged != null)
            {
                this.LiveChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// defines the chart's panning and zooming behaviour
        /// </summary>
        /// <value>The active mouse mode.</value>
		[System.Xml.Serialization.XmlIgnore]
        public MouseModes ActiveMouseMode
        {
            get { return activeMouseMode; }
            set
            {
                if (this.activeMouseMode != value)
                {
                    this.activeMouseMode = value;
                    this.OnActiveMouseModeChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich ActiveMouseMode geändert hat
        /// </summary>
        public event System.EventHandler ActiveMouseModeChanged;
        /// <summary>
        /// Triggert ActiveMouseModeChanged
        /// </summary>
        protected internal virtual void OnActiveMouseModeChanged()
        {
            // Without a parent chart no canvas exists, so the method returns without raising
            // ActiveMouseModeChanged.
            if (this.parentChart == null)
                return;

            // Maps each listed mode onto the DefaultMouseMode of every canvas in the chart
            // control. A value that is not listed leaves the canvases as they are, but the event
            // is still raised.
            switch (this.activeMouseMode)
            {
                case MouseModes.NONE :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.None;
                    }
                    break;
                case MouseModes.CURSOR :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.Cursor;
                    }
                    break;
                case MouseModes.ZOOM_X :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.ZoomHorizontalOnly;
                    }
                    break;
                case MouseModes.ZOOM_XY:
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.Zoom;
                    }
                    break;
                case MouseModes.PANNING_X :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.PanningHorizontalOnly;
                    }
                    break;
                case MouseModes.PANNING_XY :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.Panning;
                    }
                    break;
                case MouseModes.PANNING_Y :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
						c.Canvas.DefaultMouseMode = MouseMode.PanningVerticalOnly;
                    }
                    break;
                case MouseModes.ZOOM_Y :
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.Canvas.DefaultMouseMode = MouseMode.ZoomVerticalOnly;
                    }
                    break;
            }
            if (this.ActiveMouseModeChanged != null)
            {
                this.ActiveMouseModeChanged(this, EventArgs.Empty);
            }
        }
       
        /// <summary>
        /// indicates if an undo is possible.
        /// </summary>
        /// <value><c>true</c> if [undo possible]; otherwise, <c>false</c>.</value>
        [System.Xml.Serialization.XmlIgnore]
        public bool UndoPossible
        {
            get { return undoPossible; }
            set
            {
                if (this.undoPossible != value)
                {
                    this.undoPossible = value;
                    this.OnUndoPossibleChanged();
                }
            }
        }

        /// <summary>
        /// Tritt auf, wenn sich UndoPossible geändert hat
        /// </summary>
        public event System.EventHandler UndoPossibleChanged;
        /// <summary>
        /// Triggert UndoPossibleChanged
        /// </summary>
        protected internal virtual void OnUndoPossibleChanged()
        {
            if (UndoPossibleChanged != null)
            {
                UndoPossibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// indicates if a redo is possible.
        /// </summary>
        /// <value><c>true</c> if [redo possible]; otherwise, <c>false</c>.</value>
        [System.Xml.Serialization.XmlIgnore]
        public bool RedoPossible
        {
            get { return redoPossible; }
            set
            {
                if (this.redoPossible != value)
                {
                    this.redoPossible = value;
                    this.OnRedoPossibleChanged();
                }
            }
        }


        /// <summary>
        /// Tritt auf, wenn sich RedoPossible geändert hat
        /// </summary>
        public event System.EventHandler RedoPossibleChanged;
        /// <summary>
        /// Triggert RedoPossibleChanged
        /// </summary>
        protected internal virtual void OnRedoPossibleChanged()
        {
            if (RedoPossibleChanged != null)
            {
                RedoPossibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// returns the objects current state (disposed or not).
        /// </summary>
        /// <value><c>true</c> if disposed; otherwise, <c>false</c>.</value>
        public bool Disposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// disposes the object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only the undo stack is cleared, and only on the explicit Dispose path. The
                // finalizer path just marks the object as disposed.
                if (disposing)
                {
                    if (UnDoStack != null)
                    {
                        UnDoStack.Clear();
                        UnDoStack = null;
                    }
                }
            }
            this.disposed = true;
        }
        /// <summary>
        /// destructor
        /// </summary>
        ~ChartOperating()
        {
            Dispose(false);
        }
        /// <summary>
        /// disposes this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal has already run Dispose(true), so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods
        #region Chart

        /// <summary>
        /// Normalises displayWidth step by step. Each step that changes the width assigns
        /// DisplayWidth and returns. The setter re-enters this method through
        /// OnDisplayWidthChanged, so the remaining steps run in that nested call on the adjusted
        /// value, and the finally block runs on every pass.
        /// </summary>
        internal void PerformDisplayWidth()
        {
            try
            {
                if (displayWidth < DisplayWidthMinimum)
                {
                    DisplayWidth = DisplayWidthMinimum;
                    return;
                }

                if (displayWidth % DisplayWidthMinimum != 0)
                {
                    // Rounds the width up to a multiple of DisplayWidthMinimum. For example,
                    // 12,345 has a remainder of 45, so 55 is added and the width becomes 12,400.
                    DisplayWidth += DisplayWidthMinimum - (displayWidth % DisplayWidthMinimum);
                    return;
                }

                // In AutoStop mode outside REPLY, the width keeps a margin below the record time.
                // Above 600,000,000 the limit is the record time minus 100,000,000; above
                // 200,000,000 it is minus 20,000,000; otherwise minus 10,000,000. For example,
                // 1,000,000,000 limits the width to 900,000,000. A record time of 10,000,000 or
                // less gives no positive limit, so no clamp is applied.
                if (parentChart.ParentScope.Operating.StopMode == StopMode.AutoStop &&
                    parentChart.ParentScope.Operating.State != ScopeViewControlStates.REPLY)
                {
                    long recordTime = parentChart.ParentScope.Operating.RecordTime;

                    //when stopModeTime is bigger than DPTime ... handle now this condition
                    if (recordTime > 600000000)
                    {
                        recordTime = recordTime - 100000000;
                    }
                    else if (recordTime > 200000000)
                    {
                        recordTime = recordTime - 20000000;
                    }
                    else
                    {
                        recordTime = recordTime - 10000000;
                    }


                    if (displayWidth > recordTime && recordTime > 0)
                    {
                        DisplayWidth = recordTime;
                        return;
                    }
                }
                else if (displayWidth > parentChart.ParentScope.Operating.RecordTime)
                {
                    // Outside that case, a width larger than the record time is cut to the record
                    // time rounded down to a multiple of DisplayWidthMinimum. For example, 12,345
                    // becomes 12,300.
                    if (parentChart.ParentScope.Operating.RecordTime % DisplayWidthMinimum != 0)
                    {
                        DisplayWidth = parentChart.ParentScope.Operating.RecordTime -
                            (parentChart.ParentScope.Operating.RecordTime % DisplayWidthMinimum);
                    }
                    else
                    {
                        DisplayWidth = parentChart.ParentScope.Operating.RecordTime;
                    }
                    return;
                }


                foreach (Chart c in parentChart.ChartControl.Charts)
                {
                    if (c.XAxes.Count > 0)
                    {
                        // For time charts, the label range of the first X axis runs from 0 to the
                        // width, regardless of the absolute position.
                        if ((this.ParentChart.ChartType == scopeDisplayModes.XT ||
                            this.ParentChart.ChartType == scopeDisplayModes.XT))
                            c.XAxes[0].LabelRange = new ValueRange(
                                    (long)0, displayWidth);
                    }
                }

                // Before the scope runs, only the width and the labels are updated, and nothing is
                // sent to the display group.
                if (parentChart.ParentScope.State < ScopeViewControlStates.RUNNING)
                {
                    return;
                }

                // A width change discards any manual Y panning or zoom.
                if (panningActive | zoomActive)
                {
                    this.ResetPanningZoom();
                }

                if (this.parentChart != null)
                {
                    // isLive keeps the state from before StopDisplay, because StopDisplay sets
                    // Live to false.
                    bool isLive = live;

                    parentChart.ChartPanel.SuspendLayout();


                    if (live)
                    {
                        this.StopDisplay();
                    }

                    // Live display has its own minimum width. The live field is set back directly,
                    // without LiveChanged, so the nested pass started by the DisplayWidth
                    // assignment still sees a live chart and restarts the display there.
                    if (isLive && displayWidth < parentChart.DisplayGroup.LiveMinimum)
                    {
                        live = isLive;
                        this.DisplayWidth = this.ParentChart.DisplayGroup.LiveMinimum;
                        return;
                    }

                    uint chartResolution = parentChart.GetChartResolution();

                    // Historical channels take precedence over the chart type. The display group
                    // returns the width it actually accepts, and assigning that value re-enters
                    // this method with it. The overview group is always sized to the whole record
                    // time.
                    if (parentChart.EnabledChannels.Any(c => c.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical))
                    {
                        DisplayWidth = parentChart.DisplayGroup.SetFrameWidthHistorical(displayWidth, chartResolution);
                        parentChart.DisplayGroupOverview.SetDisplayWidthHistorical(parentChart.ParentScope.Operating.RecordTime, chartResolution);
                    }
                    else if (this.parentChart.ChartType == scopeDisplayModes.XT 
                        || this.parentChart.ChartType == scopeDisplayModes.XT)
                    {
                        DisplayWidth = parentChart.DisplayGroup.SetDisplayWidth(displayWidth, chartResolution);

                        parentChart.DisplayGroupOverview.SetDisplayWidth(parentChart.ParentScope.Operating.RecordTime, chartResolution);
                    }
                    else if (this.parentChart.ChartType == scopeDisplayModes.XY)
                    {
                        // For XY charts, a warning is given when the width exceeds MaxResolution
                        // times the smallest record sample time. Otherwise the limit checked is
                        // MaxResolution × 10,000. The message formats the limit as a TimeSpan, so
                        // widths count in 100 ns ticks there. SetXYDisplayWidth then decides the
                        // width actually used.
                        if (parentChart.DisplayGroup.minRecordSampleTime != 0
                            && this.DisplayWidth > parentChart.MaxResolution * parentChart.DisplayGroup.minRecordSampleTime)
                        {
                            parentChart.ParentScope.Warninghandler(String.Format("New Display Width is bigger than the maximal resolution of {0} and is changed to: {1}.", parentChart.Name, TimeNDateConversions.TimeToDHMSF(new TimeSpan(parentChart.MaxResolution * parentChart.DisplayGroup.minRecordSampleTime))));
                        }
                        else if (this.DisplayWidth > (long)(parentChart.MaxResolution * (ulong)10000))
                        {
                            parentChart.ParentScope.Warninghandler(String.Format("New Display Width is bigger than the maximal resolution of {0} and is changed to: {1}.", parentChart.Name, TimeNDateConversions.TimeToDHMSF(new TimeSpan((long)parentChart.MaxResolution * 10000))));
                        }
                        DisplayWidth = parentChart.DisplayGroup.SetXYDisplayWidth(displayWidth, parentChart.MaxResolution);

                        parentChart.DisplayGroupOverview.SetDisplayWidth(parentChart.ParentScope.Operating.RecordTime, chartResolution);
                    }
                    else if (this.parentChart.ChartType == scopeDisplayModes.XT)
                    {
                        DisplayWidth = parentChart.DisplayGroup.SetArrayDisplayWidth(displayWidth, chartResolution);
                    }

                    // When the chart is not live and the window would end after the group's
                    // EndTime, the start is moved back so the window ends there. For example,
                    // EndTime 10,000,000, width 3,000,000 and position 8,000,000 give
                    // Goto(7,000,000). A live chart restarts instead, and otherwise Goto
                    // re-requests data at the current position.
                    if (!isLive && displayWidth + this.positionAbsolute > parentChart.DisplayGroup.EndTime)
                    {
                        //minStartTime weil bei ChartChange mit Array vom Recorder noch nix da ist
                        this.Goto(parentChart.DisplayGroup.EndTime - displayWidth);
                    }
                    else if (isLive)
                    {
                        this.StartDisplayIntern();
                    }
                    else
                    {
                        this.Goto(positionAbsolute);

                        if (parentChart.Style.VisibleOverview)
                        {
                            parentChart.DisplayGroupOverview.GetDisplay();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }
            finally
            {
                // This also runs after early returns and exceptions. The duplicate filter in
                // AddTimePosChange keeps equal entries from piling up. Each enabled channel then
                // gets its auto marks checked against the width and the pixel width of the first
                // canvas.
                AddTimePosChange(new PositionTimeChangeset(displayWidth, positionAbsolute));
                foreach (ScopeViewControlChannel c in parentChart.Channels)
                {
                    if (c.ParentAxis.Style.Enabled)
                    {
                        c.Style.CheckAutoMarks(displayWidth, parentChart.ChartControl.Charts[0].Canvas.CanvasRect.Width);
                    }
                }

                parentChart.ChartPanel.ResumeLayout();
            }

        }


        private void AddTimePosChange(PositionTimeChangeset ptChange)
        {
            // Gestures, undo and redo set this flag, so their nested calls add no entries.
            if (ignorePTChanges)
                return;

            if (UnDoStack.Count > 0)
            {
                // A changeset is recorded when its width differs from the top entry, or when its
                // position differs from both the top entry and startTime. A move back to the start
                // of the recording at an unchanged width is therefore not recorded.
                if ((ptChange.position != UnDoStack.Peek().position
                    && ptChange.position != this.startTime)
                    || (ptChange.timeBase != UnDoStack.Peek().timeBase))
                {
                    // Consecutive scroll entries merge. When both the new entry and the top entry
                    // are marked as scroll, the top is replaced, so one undo returns to the
                    // position from before the scrolling began.
                    if (ptChange.scroll && UnDoStack.Peek().scroll)
                    {
                        UnDoStack.Pop();
                    }

                    // The Y ranges and autoscale flags of every axis of every chart are stored
                    // with the entry, so undo restores the vertical view as well.
                    if (parentChart != null)
                    {
                        foreach (Chart c in parentChart.ChartControl.Charts)
                        {
                            foreach (Axis axis in c.YAxes)
                            {
                                ptChange.YScales.Add(new AxisRangeSet(
                                    axis, axis.ManualRange, axis.Autoscale));
                            }
                        }
                    }
                    
                    UnDoStack.Push(ptChange);

                    // Undo is possible only above the base entry. Any new change makes the redo
                    // history invalid.
                    this.UndoPossible = UnDoStack.Count > 1;

                    ReDoStack.Clear();

                    this.RedoPossible = false;
                }
            }
        }

        private void Errorhandler(Exception err)
        {
            // ChannelInvalidOperation errors are replaced by a new exception with the same code,
            // whose message is the chart name in quotes. Every error then goes to the parent scope
            // as ErrorType.Error, which requires parentChart to be set.
            if (err is TwinCAT.Scope2.ScopeClient.ScopeClientException
                && (err as TwinCAT.Scope2.ScopeClient.ScopeClientException).ErrorCode == TwinCAT.Scope2.ScopeClient.ScopeClientErrorCode.ChannelInvalidOperation)
            {
                err = new TwinCAT.Scope2.ScopeClient.ScopeClientException(
                    TwinCAT.Scope2.ScopeClient.ScopeClientErrorCode.ChannelInvalidOperation,
                    "\"" + this.parentChart.Name + "\"");
            }

            this.parentChart.ParentScope.Errorhandler(err, ErrorType.Error);
        }

        private void InitChart(Chart c)
        {
            if (this.ParentChart.ChartType == scopeDisplayModes.XT
                || this.ParentChart.ChartType == scopeDisplayModes.XT)
            {
                // Time charts get AutoPanning and AutoZoom off and ScaleAfterZoom on. The chart's
                // own settings then decide how the PanningEnds and ZoomEnds events handled here
                // arrive.
                c.AutoPanning = false;
                c.AutoZoom = false;
                c.ScaleAfterZoom = true;
            }
            else if (this.ParentChart.ChartType == scopeDisplayModes.XT)
            {
                c.AutoPanning = true;
                c.AutoZoom = true;
                c.ScaleAfterZoom = false;
            }
            if (this.ParentChart.ChartType == scopeDisplayModes.XT)
            {
                c.AutoPanning = false;
                c.AutoZoom = false;
                c.ScaleAfterZoom = true;
            }

            // These five subscriptions are removed again in ChartControl_ChartRemoved.
            c.ZoomEnds += new EventHandler<ZoomEventArgs>(Chart_ZoomEnds);
            c.Canvas.PanningEnds += new EventHandler<MouseCancelEventArgs>(Canvas_PanningEnds);
            c.Canvas.MouseClick += new MouseEventHandler(Canvas_MouseClick);
            c.Canvas.MouseWheel += new MouseEventHandler(Canvas_MouseWheel);
            c.YAxisAdded += new EventHandler<ChartElementEventArgs>(Chart_YAxisAdded);

            if (this.live)
                this.ActiveMouseMode = MouseModes.NONE;
            // The mouse mode follows the same YZoom, master and chart-type rules as OnLiveChanged.
            if (!this.parentChart.Style.YZoom)
                this.ActiveMouseMode = MouseModes.PANNING_X;
            else if (parentChart.IsMaster)
                this.ActiveMouseMode = MouseModes.PANNING_XY;
            else
            {
                if (parentChart.ChartType == scopeDisplayModes.XT ||
                   parentChart.ChartType == scopeDisplayModes.XT)
                    this.ActiveMouseMode = MouseModes.PANNING_Y;
                else
                    this.ActiveMouseMode = MouseModes.PANNING_XY;
            }
        }

        private void ResetPanningZoom()
        {
            this.panningActive = false;
            this.zoomActive = false;


            // Calls ResetScale on the style of every Y axis of the parent chart, after clearing
            // both flags.
            foreach (ScopeViewControlYAxis axe in parentChart.Axes)
            {
                axe.Style.ResetScale();
            }
        }

        private void ResetUndoStack()
        {
            this.ResetPanningZoom();

            UnDoStack.Clear();
            this.UndoPossible = false;

            ReDoStack.Clear();
            this.redoPossible = false;

            // The new base entry uses startTime as its position, matching the rule in
            // AddTimePosChange that a position equal to startTime is not a change.
            UnDoStack.Push(new PositionTimeChangeset(this.displayWidth, this.startTime));
        }

        /// <summary>
        /// Starts the display. Turns Chart into live mode. Live modes shows recorder data 
        /// until HandleTimes arrives.
        /// </summary>
        public void StartDisplay()
        {
            try
            {
                this.StartDisplayIntern();
            }
            catch(Exception err)
            {
                // ServerResponseError goes straight to the scope's error handler. Other errors
                // pass through Errorhandler, which also rewraps ChannelInvalidOperation.
                if (err is TwinCAT.Scope2.ScopeClient.ScopeClientException
                    && (err as TwinCAT.Scope2.ScopeClient.ScopeClientException).ErrorCode == TwinCAT.Scope2.ScopeClient.ScopeClientErrorCode.ServerResponseError)
                {
                    this.ParentChart.ParentScope.Errorhandler(err, ErrorType.Error);
                }
                else
                    this.Errorhandler(err);
            }
        }

        private void StartDisplayIntern()
        {
            // The display starts only in RECORD with a non-empty display group. In other states
            // only the panning/zoom reset further down runs.
            if (parentChart.ParentScope.State == ScopeViewControlStates.RECORD)
            {
                if (parentChart.DisplayGroup == null ||
                    parentChart.DisplayGroup.Empty)
                    return;

                #region display mode

                // Minimum widths are enforced in order: first LiveMinimum, then one SampleWidth
                // for time charts or two for other charts. For example, SampleWidth 10,000 and
                // width 15,000 on a non-time chart give 20,000. These assignments use the setter,
                // so PerformDisplayWidth runs.
                if (displayWidth < parentChart.DisplayGroup.LiveMinimum)
                    DisplayWidth = parentChart.DisplayGroup.LiveMinimum;

                if (parentChart.ChartType == scopeDisplayModes.XT)
                {
                    if (displayWidth < parentChart.DisplayGroup.SampleWidth)
                        DisplayWidth = parentChart.DisplayGroup.SampleWidth;
                }
                else
                    if (displayWidth < (parentChart.DisplayGroup.SampleWidth * 2))
                        DisplayWidth = parentChart.DisplayGroup.SampleWidth * 2;

                uint chartResolution = parentChart.GetChartResolution();

                // The width accepted by the display group is stored in the field directly. This
                // triggers no DisplayWidthChanged event and no further PerformDisplayWidth pass,
                // which itself calls this method.
                if (parentChart.EnabledChannels.Any(c => c.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical))
                {
                    parentChart.DisplayGroupOverview.SetDisplayWidthHistorical(parentChart.ParentScope.Operating.RecordTime, chartResolution);
                    displayWidth = parentChart.DisplayGroup.SetFrameWidthHistorical(displayWidth, chartResolution);
                }
                else if (this.parentChart.ChartType == scopeDisplayModes.XT
                    || this.parentChart.ChartType == scopeDisplayModes.XT)
                {
                    parentChart.DisplayGroupOverview.SetDisplayWidth(parentChart.ParentScope.Operating.RecordTime, chartResolution);
                    displayWidth = parentChart.DisplayGroup.SetDisplayWidth(displayWidth, chartResolution);
                }
                else if (this.parentChart.ChartType == scopeDisplayModes.XY)
                    displayWidth = parentChart.DisplayGroup.SetXYDisplayWidth(displayWidth, parentChart.MaxResolution);
                else if (this.parentChart.ChartType == scopeDisplayModes.XT)
                    displayWidth = parentChart.DisplayGroup.SetArrayDisplayWidth(displayWidth, chartResolution);

                #endregion

                // A non-master time chart starts as a slave. StartDisplaySlave is called for every
                // chart in the scope that is itself, a master, or its MasterChart, passing that
                // chart's PositionAbsolute. The display group is cast to OverwriteDisplayGroup for
                // this.
                if (parentChart.IsMaster == false &&
                    this.parentChart.ChartType == scopeDisplayModes.XT)
                {
                    foreach (ScopeViewControlChart c in this.parentChart.ParentScope.Charts)
                    {
                        if (c == this.parentChart || c.IsMaster ||
                                c.GUID == this.parentChart.MasterChart)
                        {
                            ((TwinCAT.Scope2.ScopeClient.OverwriteDisplayGroup)(this.parentChart.DisplayGroup))
                                    .StartDisplaySlave(c.ChartOperating.PositionAbsolute);
                        }
                    }
                }
                else
                    parentChart.DisplayGroup.StartDisplay();

                if (parentChart.Style.VisibleOverview)
                {
                    // The overview is started only when it is visible, not already live, and the
                    // chart type is time or XY.
                    if ((parentChart.DisplayGroupOverview.Live == false)
                        && (parentChart.ChartType == scopeDisplayModes.XT
                             || this.parentChart.ChartType == scopeDisplayModes.XT
                             || parentChart.ChartType == scopeDisplayModes.XY))
                    {
                        parentChart.DisplayGroupOverview.StartDisplay();
                    }
                }

                // Live is set after the display group has started. OnLiveChanged then switches
                // time charts to MouseModes.NONE, and the current window is recorded.
                this.Live = true;
                this.AddTimePosChange(new PositionTimeChangeset(displayWidth, positionAbsolute));
            }

            if (panningActive | zoomActive)
            {
                this.ResetPanningZoom();
            }

            this.parentChart.Style.IsSmooth = parentChart.Style.IsSmooth;
        }

        /// <summary>
        /// starts the display and reports whether starting failed
        /// </summary>
        internal void TryStartDisplay(out bool failed)
        {
            // Same as StartDisplay, but the out parameter tells the caller whether starting threw
            // an exception.
            failed = false;
            try
            {
                this.StartDisplayIntern();
            }
            catch (Exception err)
            {
                failed = true;
                if (err is TwinCAT.Scope2.ScopeClient.ScopeClientException
                    && (err as TwinCAT.Scope2.ScopeClient.ScopeClientException).ErrorCode == TwinCAT.Scope2.ScopeClient.ScopeClientErrorCode.ServerResponseError)
                {
                    this.ParentChart.ParentScope.Errorhandler(err, ErrorType.Error);
                }
                else
                    this.Errorhandler(err);
            }
        }

        /// <summary>
        /// stops the display. Updating cursor and bookmarks are stopped.
        /// </summary>
        public void StopDisplay()
        {
            try
            {
                // Live is cleared first, so the mouse mode switches to panning even outside
                // RECORD. The display group is stopped, and the position recorded, only in RECORD.
                this.Live = false;

                if (parentChart.ParentScope.State == ScopeViewControlStates.RECORD)
                {
                    parentChart.DisplayGroup.StopDisplay();
                    this.AddTimePosChange(new PositionTimeChangeset(displayWidth, positionAbsolute));
                }
                this.parentChart.Style.IsSmooth = parentChart.Style.IsSmooth;
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }    
        }

        /// <summary>
        /// requests, that recorder sends a new sampleValueChanged-Event and handles
        /// it afterwards.
        /// </summary>
        public void RenewDisplay()
        {
            try
            {
                // New display data is requested only once the scope is running, and only from the
                // groups that exist.
                if (this.parentChart.ParentScope.State >= ScopeViewControlStates.RUNNING)
                {
                    if (parentChart.DisplayGroup != null)
                    {
                        parentChart.DisplayGroup.GetDisplay();
                    }
                    if (parentChart.DisplayGroupOverview != null)
                    {
                        parentChart.DisplayGroupOverview.GetDisplay();
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Loads scope data from the recorder source, where data start time is
        /// given by position.
        /// </summary>
        /// <param name="position">represents the new display start time.</param>
        public void Goto(long position)
        {
            try
            {
                #region precondition
                // Runs when the scope is running and the chart is not live, or for a non-master
                // chart in overwrite mode regardless of those conditions. Otherwise the call does
                // nothing.
                if ((this.parentChart.ParentScope.State >= ScopeViewControlStates.RUNNING 
                    && this.live == false)
                    || (this.parentChart.IsMaster == false && this.parentChart.Style.DisplayOverwriteMode))
                #endregion
                {
                    // A live slave in overwrite mode is stopped before the move and restarted
                    // afterwards.
                    bool isLive = this.live;
                    //stop display before goto when chart is live but not master and display overwrite mode is set
                    if (this.live && this.parentChart.IsMaster == false && this.parentChart.Style.DisplayOverwriteMode)
                        this.StopDisplay();


                    TwinCAT.Scope2.ScopeClient.DisplayGroup disp = parentChart.DisplayGroup;

                    //position <  record start -> addiere record start
                    if (position != -1 && position < disp.RecordStartTime/2)
                    {
                        // Positions below half of RecordStartTime are taken as offsets from the
                        // record start. With RecordStartTime 1,000,000, position 200 becomes
                        // 1,000,200. The value -1 is excluded because it requests the end.
                        position += disp.RecordStartTime;
                    }

                    // position = -1 -> position = enddisplaywidth
                    if (position == -1)
                    {
                        // A position of -1 places the window so that it ends at EndTime.
                        position = disp.EndTime - this.displayWidth;
                    }
                    //position +  displaywidth >=EndTime
                    if ((position + this.displayWidth >= disp.EndTime)
                        && (this.parentChart.IsMaster))
                    {
                        //if current displayPOs is the same, set cursor and return
                        if (disp.Position == disp.EndTime - this.displayWidth)
                        {
                            // A master window that would pass EndTime is clamped to end there.
                            // When it is already at that place, only the display is refreshed, and
                            // no undo entry is added.
                            parentChart.DisplayGroup.GetDisplay();
                            return;
                        }
                        //position auf endtime setzen
                        else
                            position = disp.EndTime - this.displayWidth;
                    }
                    //position < recordStart
                    if (position <= disp.RecordStartTime)
                    {
                        // Positions at or before the record start are clamped to it. In REPLY,
                        // when the group already sits at the start, only the main and overview
                        // displays are refreshed.
                        if (!(parentChart.ParentScope.State == ScopeViewControlStates.REPLY))
                        {
                            position = disp.RecordStartTime;
                        }
                        else
                        {
                            if (parentChart.DisplayGroup.Position == disp.RecordStartTime)
                            {
                                parentChart.DisplayGroup.GetDisplay();
                                if (this.ParentChart.Style.VisibleOverview)
                                {
                                    parentChart.DisplayGroupOverview.GetDisplay();
                                }
                                return;
                            }
                            else
                                position = disp.RecordStartTime;
                        }
                    }
                    // Moves the group, requests the display, and records the changeset, which
                    // AddTimePosChange filters for duplicates.
                    parentChart.DisplayGroup.Goto(position);
                    parentChart.DisplayGroup.GetDisplay();
                    if (this.ParentChart.Style.VisibleOverview)
                    {
                        parentChart.DisplayGroupOverview.GetDisplay();
                    }

                    this.AddTimePosChange(new PositionTimeChangeset(displayWidth, position));

                    if (isLive && this.parentChart.IsMaster == false && this.parentChart.Style.DisplayOverwriteMode)
                        StartDisplay();
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Shifts the chart to left or right for a default time. 
        /// </summary>
        /// <param name="direction">the direction that the chart is shifted.</param>
        public void Scroll(Direction direction)
        {
            // One tenth of the window. For example, a width of 100,000,000 scrolls by 10,000,000.
            long shifttime = displayWidth / 10;
            this.Scroll(direction, shifttime);
        }

        /// <summary>
        /// Shifts the chart to left or right for the displaywidth time. 
        /// </summary>
        /// <param name="direction">the direction that the chart is shifted.</param>
        public void ScrollBig(Direction direction)
        {
            long shifttime = displayWidth;
            this.Scroll(direction, shifttime);
        }

        /// <summary>
        /// Shifts the chart to left or right for the specified time. 
        /// </summary>
        /// <param name="direction">the direction that the chart is shifted.</param>
        /// <param name="shifttime">The time the display is shifted.</param>
        public void Scroll(Direction direction, long shifttime)
        {
            try
            {
                // Scrolling is ignored before the scope runs and while the chart is live.
                if (this.parentChart.ParentScope.State < ScopeViewControlStates.RUNNING ||
                    this.live)
                    return;

                TwinCAT.Scope2.ScopeClient.DisplayGroup theDisp = parentChart.DisplayGroup;

                // A shift is always at least one sample width.
                if (shifttime < theDisp.SampleWidth)
                    shifttime = theDisp.SampleWidth;

                // When the shift plus the current offset from the start lies below
                // MinSendFrameTime (outside REPLY), the chart jumps to startTime instead.
                if (shifttime + positionOffset < TwinCAT.Scope2.ScopeClient.DisplayGroup.MinSendFrameTime
                    && this.parentChart.ParentScope.State != ScopeViewControlStates.REPLY)
                {
                    //if shifting into nirvana goto first RecordTime
                    this.Goto(startTime);
                    return;
                }

                // The master forwards the same shift to its overwrite-mode slaves, except for
                // full-width shifts. Each slave then applies its own limits.
                if (this.parentChart.IsMaster && shifttime != this.displayWidth)
                {
                    foreach (ScopeViewControlChart chart in parentChart.ParentScope.Charts)
                    {
                        if (chart.MasterChart == parentChart.GUID
                            && chart.Style.DisplayOverwriteMode)
                        {
                            chart.ChartOperating.Scroll(direction, shifttime);
                        }
                    }
                }

                if (direction == Direction.Forward)
                {
                    if (!this.parentChart.Style.DisplayOverwriteMode)
                    {
                        // In normal mode a forward shift is cut so the window ends at EndTime. For
                        // example, EndTime 10,000, position 8,000, width 1,500 and shift 1,000
                        // give a shift of 500, and nothing happens if that is no more than
                        // SampleWidth.
                        if (PositionAbsolute + displayWidth + shifttime > theDisp.EndTime)
                        {
                            shifttime = theDisp.EndTime - PositionAbsolute - displayWidth;
                            if (shifttime <= theDisp.SampleWidth)
                                return;
                        }
                    }
                    else
                    {
                        // In overwrite mode only the start has to stay before EndTime. Channel
                        // values are cleared before the next frame is fetched.
                        if (PositionAbsolute + shifttime > theDisp.EndTime)
                        {
                            return;
                        }
                    }

                    if (!this.parentChart.Style.DisplayOverwriteMode)
                    {
                        theDisp.GetFrame(true, shifttime);
                        // The third argument marks the entry as a scroll, so AddTimePosChange
                        // merges consecutive scrolls into one undo step.
                        this.AddTimePosChange(new PositionTimeChangeset(displayWidth, this.positionAbsolute, true));
                    }
                    else
                    {
                        foreach (ScopeViewControlChannel channel in this.ParentChart.Channels)
                        {
                            channel.ChartChannel.ClearValues();
                        }
                        theDisp.GetFrame(true, shifttime);
                    }
                }
                else
                {
                    // Backward shifts in normal mode, or by a full width, jump to startTime when
                    // the shift exceeds the offset. Otherwise they are cut at RecordStartTime, and
                    // nothing happens if no more than one sample width remains.
                    if (!this.parentChart.Style.DisplayOverwriteMode || displayWidth == shifttime)
                    {
                        if (positionOffset - shifttime < 0)
                        {
                            this.Goto(startTime);
                            return;
                        }

                        if (positionAbsolute - shifttime < theDisp.RecordStartTime)
                        {
                            shifttime = positionAbsolute - theDisp.RecordStartTime;
                            if (shifttime <= theDisp.SampleWidth)
                                return;
                        }

                        theDisp.GetFrame(false, shifttime);
                        this.AddTimePosChange(new PositionTimeChangeset(displayWidth, this.positionAbsolute, true));
                    }
                    else
                    {
                        // Backward overwrite-mode shifts smaller than the width clear the channel
                        // values and fetch the frame without any limit check or undo entry.
                        foreach (ScopeViewControlChannel channel in this.ParentChart.Channels)
                        {
                            channel.ChartChannel.ClearValues();
                        }
                        theDisp.GetFrame(false, shifttime);
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }


        /// <summary>
        /// Switches the chart back to the last known displayWidth and
        /// chart timestamp position (if existing). 
        /// </summary>
        public void UndoTimePositionChange()
        {
            try
            {
                // The flag is set first, so the DisplayWidth and Goto calls inside
                // ResolvePosTimeChangeset add nothing. The finally block clears it again.
                this.ignorePTChanges = true;

                // The top entry moves to redo only if another entry remains below it, and the new
                // top is then applied. With only the base entry left, undo reapplies that entry.
                if (this.UnDoStack.Count > 1)
                {
                    this.ReDoStack.Push(this.UnDoStack.Pop());
                    this.RedoPossible = true;
                }

                PositionTimeChangeset ptchange = this.UnDoStack.Peek();

                this.ResolvePosTimeChangeset(ptchange);

                this.UndoPossible = (this.UnDoStack.Count > 1);
            }
             catch (Exception err)
            {
                Errorhandler(err);
            }
             finally
             {
                 this.ignorePTChanges = false;
             }
        }

        private void ResolvePosTimeChangeset(PositionTimeChangeset ptchange)
        {
            // The width is applied first, running PerformDisplayWidth, and then Goto, so Goto's
            // clamping at the end of the data uses the restored width. Restoring a manual Y axis
            // sets panningActive, so the next width change resets it.
            DisplayWidth = ptchange.timeBase;
            this.Goto(ptchange.position);
            
            if (ptchange.YScales.Count > 0)
            {
                foreach (AxisRangeSet set in ptchange.YScales)
                {
                    set.Axis.ManualRange = set.ValueRange;
                    set.Axis.Autoscale = set.Autoscale;
                    if (set.Autoscale == false)
                    {
                        this.panningActive = true;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the chart back from UndoTimePositionChange to the state
        /// at which UndoTimePositionChange has been performed if there is a 
        /// state at all.
        /// </summary>
        public void RedoTimePositionChange()
        {
            try
            {
                this.ignorePTChanges = true;

                // Does nothing when the redo stack is empty, apart from setting and clearing the
                // flag.
                if (this.ReDoStack.Count > 0)
                {
                    PositionTimeChangeset ptchange = this.ReDoStack.Pop();

                    this.ResolvePosTimeChangeset(ptchange);

                    this.RedoPossible = (this.ReDoStack.Count > 0);

                    // The applied entry goes back onto the undo stack, so undo, redo and undo
                    // again return to the same state.
                    this.UnDoStack.Push(ptchange);
                    this.UndoPossible = (this.UnDoStack.Count > 1);
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
            finally
            {
                this.ignorePTChanges = false;
            }
        }
        #endregion
#endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Requires parentChart to be set.
            return this.parentChart.Name + ".Operating";
        }

        /// <summary>
        /// sets Charts chartTimes
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tend"></param>
        /// <param name="tposAbs"></param>
        internal void SetChartsScreen(long tStart, long tend, long tposAbs)
        {
            // The window always starts at tposAbs. tStart and tend are used only for the live
            // preview decision in normal mode.
            long newStart = tposAbs;
            long newEnd = newStart + displayWidth;

            if (ParentChart.Style.DisplayOverwriteMode)
            {
                // In overwrite mode a pending wheel width overrides the committed width, so the
                // preview stays visible until the timer fires.
                if (newWheelDWidth > 0)
                {
                    newEnd = newStart + newWheelDWidth;
                }
                foreach (Chart c in this.parentChart.ChartControl.Charts)
                {
                    c.XAxes[0].ManualRange
                            = new ValueRange(newStart, newEnd);
                }
                if (ChartPositionChanged != null)
                {
                    ChartPositionChanged(this, new ChartTimePosEventArgs(newStart, newEnd)); 
                }
                parentChart.ChartControl.ForceDetermin(false);
            }
            else
            {
                // With no wheel change pending, every chart gets the window, ChartPositionChanged
                // is raised, and ForceDetermin is called.
                if (newWheelDWidth == 0)
                {
                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.XAxes[0].ManualRange
                                = new ValueRange(newStart, newEnd);
                    }

                    if (ChartPositionChanged != null)
                    {
                        ChartPositionChanged(this, new ChartTimePosEventArgs(newStart, newEnd));
                    }
                    parentChart.ChartControl.ForceDetermin(false);

                }
                else if (live == true && tend - tStart >= displayWidth)
                {
                    // During a pending wheel zoom on a live chart whose data spans at least one
                    // display width, the preview is the last newWheelDWidth before tend. For
                    // example, tend 50,000,000 and a pending width of 20,000,000 show 30,000,000
                    // to 50,000,000. No event is raised.
                    newStart = tend - newWheelDWidth;
                    newEnd = tend;

                    foreach (Chart chart in parentChart.ChartControl.Charts)
                    {

                        chart.XAxes[0].ManualRange
                                = new ValueRange(
                                    newStart, newEnd);
                    }
                }
                else
                {
                    // Otherwise the preview starts at tposAbs and spans the pending width.
                    newEnd = tposAbs + newWheelDWidth;

                    foreach (Chart c in parentChart.ChartControl.Charts)
                    {
                        c.XAxes[0].ManualRange
                                = new ValueRange(newStart, newEnd);
                    }
                }
            }
        }

        internal void SetChartTimes(long start, long end, long pos)
        {
            // The setters run in order, each raising its own event, and the StartTime and
            // PositionAbsolute setters already recompute the offset. The explicit PositionOffset
            // assignment therefore changes nothing when the values agree. StatusTimesChanged is
            // raised last, after all values are set.
            this.StartTime = start;
            this.EndTime = end;
            this.PositionAbsolute = pos;
            this.PositionOffset = pos - start;

            if (this.StatusTimesChanged != null)
            {
                this.StatusTimesChanged(this, EventArgs.Empty);
            }
        }
    }
}
