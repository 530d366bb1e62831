/*
 * Shows one filter set's frequency response as a gain graph and a phase graph, and keeps both in
 * step with the set's values, colour, marks, line width, visibility and enabled state through its
 * change events. When the set is a FilterDesignerFilterSet, three dashed cursors are also created.
 * Two vertical ones are driven by CutOff and CutOff + Bandwidth, and a horizontal one by the
 * Chebyshev pass-band ripple. Dragging a cursor restarts a 200 ms one-shot timer. The timer's
 * handler is posted back to the creating thread, where it writes the rounded cursor value into the
 * set or snaps the cursor back if the value is out of range. Remove detaches all handlers and
 * takes the graphs off their chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase; 

namespace TwinCAT.Measurement.FilterDesigner
{
    class GraphSet:IDisposable
    {
        /// <summary>
        /// The set whose values and appearance drive both graphs; every handler below ignores
        /// events whose sender is not this instance.
        /// </summary>
        private FilterDesignerSetBase _fltrSet;
        private FilterDesignerFilterSet fSet;  //Wird für Cursor gebraucht, da nur dieser Sets entsprechende Eigenschaften hat.         
        /// <summary>
        /// The cursors stay null unless the set is a FilterDesignerFilterSet, so each cursor method
        /// relies on fSet being non-null first.
        /// </summary>
        private Cursor cCutoffFrq;
        private Cursor cCutoffFrq2;
        private Cursor cPBRipple;
        
        /// <summary>
        /// One-shot debounce timers, one per cursor; each is restarted on every cursor move, so the
        /// set is written only after 200 ms without movement.
        /// </summary>
        private System.Timers.Timer aTimerC1;
        private System.Timers.Timer aTimerC2;
        private System.Timers.Timer aTimerCPBR;
        /// <summary>
        /// Captured in the constructor so that the timer callbacks, which run on pool threads, can
        /// be posted back to this thread; it is null if the constructor ran on a thread without a
        /// synchronization context.
        /// </summary>
        private System.Threading.SynchronizationContext uiContext;

        /// <summary>
        /// Both graphs share the set's x values (frequency): gain goes in one and phase in the
        /// other.
        /// </summary>
        internal Graph<double, double> GainLoopGraph;
        internal Graph<double, double> PhaseLoopGraph;

        /// <summary>
        /// Must be constructed on the thread that owns the charts, because uiContext is taken from
        /// the current thread here.
        /// </summary>
        internal GraphSet(FilterDesignerSetBase set, Graph<double, double> gain, Graph<double, double> phase, string name)
        {
            _fltrSet = set;
            uiContext = System.Threading.SynchronizationContext.Current;
            GainLoopGraph = gain;
            PhaseLoopGraph = phase;
            
            // Marks grow with the line, e.g. a line width of 1.5 gives a mark size of 2 + 3 = 5.
            float markSize = 2 + (2 * set.LineWidth);
            float lineWidth = set.LineWidth;
            GainLoopGraph.Visible = true;
            GainLoopGraph.Antialias = true;
            GainLoopGraph.XGrowOnly = false;
            GainLoopGraph.LineWidth = lineWidth;
            GainLoopGraph.Color = _fltrSet.LineColor;
            GainLoopGraph.MarkColor = _fltrSet.LineColor;
            GainLoopGraph.Marks = _fltrSet.Marks;
            GainLoopGraph.MarkSize = markSize;

            PhaseLoopGraph.Visible = true;
            PhaseLoopGraph.Antialias = true;
            PhaseLoopGraph.XGrowOnly = false;
            PhaseLoopGraph.LineWidth = lineWidth;
            PhaseLoopGraph.Color = _fltrSet.LineColor;
            PhaseLoopGraph.MarkColor = _fltrSet.LineColor;
            PhaseLoopGraph.Marks = _fltrSet.Marks;
            PhaseLoopGraph.MarkSize = markSize;  
            
            // From here on, any change on the set is mirrored into the graphs; Remove unsubscribes
            // exactly these handlers.
            _fltrSet.ValuesChanged += new EventHandler(set_ValuesChanged);
            _fltrSet.LineColorChanged += new EventHandler(set_LineColorChanged);
            _fltrSet.MarksChanged += new EventHandler(set_MarksChanged);
            _fltrSet.LineWidthChanged += new EventHandler(set_LineWidthChanged);

            _fltrSet.VisibleChanged += new EventHandler(_fltrSet_VisibleChanged);
            // Enabled and Visible share one handler because a graph is shown only when both are
            // true.
            _fltrSet.EnabledChanged += new EventHandler(_fltrSet_VisibleChanged);
            // Loads the set's current values once, since ValuesChanged only covers later changes.
            set_ValuesChanged(_fltrSet, EventArgs.Empty);

            //Beginn Cursor
            fSet=set as FilterDesignerFilterSet;
            // Only a FilterDesignerFilterSet carries cutoff, bandwidth, ripple and cursor
            // visibility, so cursors and their wiring exist only for that case.
            if (fSet != null)
            {
                cCutoffFrq = new Cursor(CursorDirection.Vertical, _fltrSet.LineColor, 2,
                                    DashStyle.Dash, "");
                cCutoffFrq2 = new Cursor(CursorDirection.Vertical, _fltrSet.LineColor, 2, 
                                    DashStyle.Dash,"");
                
                GainLoopGraph.MouseClick += new EventHandler(Graph_MouseClick);
                PhaseLoopGraph.MouseClick += new EventHandler(Graph_MouseClick);

                fSet.CutOffChanged += new EventHandler(FSet_CutOffChanged);
                fSet.BandwidthChanged += new EventHandler(FSet_BandwidthChanged);

                cCutoffFrq.PositionChanged += new EventHandler(CCutoffFrq_PositionChanged);
                cCutoffFrq2.PositionChanged += new EventHandler(CCutoffFrq2_PositionChanged);

                fSet.FilterTypeChanged += new EventHandler(FSet_FilterTypeChanged);
                // Cursor positions are fractions of the displayed axis range, so zooming or
                // panning either axis has to recompute them.
                GainLoopGraph.XAxis.DisplayRangeChanged += new EventHandler(XAxis_DisplayRangeChanged);

                cCutoffFrq.MouseClick += new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);
                cCutoffFrq2.MouseClick += new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);

                fSet.CursorVisibilityChanged += new EventHandler(FSet_CursorVisibilityChanged);

                // AutoReset false makes each timer fire once per restart rather than periodically.
                aTimerC1 = new System.Timers.Timer(200);
                aTimerC1.Elapsed += new System.Timers.ElapsedEventHandler(ATimerC1_Elapsed); 
                aTimerC1.Enabled = false;
                aTimerC1.AutoReset = false;

                aTimerC2 = new System.Timers.Timer(200);
                aTimerC2.Elapsed += new System.Timers.ElapsedEventHandler(ATimerC2_Elapsed); 
                aTimerC2.Enabled = false;
                aTimerC2.AutoReset = false;

                fSet.FilterNameChanged += new EventHandler(FSet_FilterNameChanged);
                GainLoopGraph.YAxis.DisplayRangeChanged += new EventHandler(YAxis_DisplayRangeChanged);

                cPBRipple = new Cursor(CursorDirection.Horizontal, _fltrSet.LineColor, 2,
                                        DashStyle.Dash, "");

                fSet.PassBandRippleChanged += new EventHandler(FSet_PassBandRippleChanged);
                cPBRipple.PositionChanged += new EventHandler(CPBRipple_PositionChanged);
                cPBRipple.MouseClick += new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);


                aTimerCPBR = new System.Timers.Timer(200);
                aTimerCPBR.Elapsed += new System.Timers.ElapsedEventHandler(ATimerCPBR_Elapsed);
                aTimerCPBR.Enabled = false;
                aTimerCPBR.AutoReset = false;

                fSet.SampleRateChanged += new EventHandler(FSet_SampleRateChanged);

                // Sets the cursors' initial visibility, then places them from the set's current
                // values.
                cursorVisibility();
                SetAllCursorPositions();
            }
            //Ende Cursor

            GainLoopGraph.Visible = _fltrSet.Visible & _fltrSet.Enabled;
            PhaseLoopGraph.Visible = _fltrSet.Visible & _fltrSet.Enabled;
            
        }

        private void FSet_SampleRateChanged(object sender, EventArgs e)
        {
            // A sample-rate change only repositions the cursors when they are shown and the gain
            // graph is selectable.
            if ((fSet.CursorVisibility == ECursorVisibility.All) && (this.GainLoopGraph.Selectable))
            {
                SetAllCursorPositions();
            }
        }

        /// <summary>
        /// Places the horizontal ripple cursor as a fraction of the gain graph's displayed Y range,
        /// and only for visible Chebyshev filters.
        /// </summary>
        private void SetPassBandRippleCursorposition()
        {
            if ((fSet.CursorVisibility == ECursorVisibility.All) && (fSet.FilterName == FilterName.Chebyshev))
            {
                // Detached while moving the cursor in code, so the move does not start the timer
                // and write the value straight back into the set.
                cPBRipple.PositionChanged -= new EventHandler(CPBRipple_PositionChanged);

                // Converts ripple in dB to an amplitude, 10^(-R/20); for example R = 1 dB gives
                // 1/sqrt(1.2589) ≈ 0.8913.
                double normalized=1/Math.Sqrt(Math.Pow(10,0.1*fSet.PassBandRipple));

                if(fSet.MagnitudeMode==EMagnitudeMode.dB)
                {
                    // In dB mode, 1 dB ripple gives 20·log10(0.8913) = -1 dB; with a Y range from
                    // -60 spanning 70, the position is (-1 + 60)/70 ≈ 0.843.
                    cPBRipple.Position = (float)((20 * Math.Log10(normalized)
                                                        - GainLoopGraph.YAxis.DisplayRange.Min.ExplicitDouble)
                                                / GainLoopGraph.YAxis.DisplayRange.Difference.ExplicitDouble);
                }
                else if (fSet.MagnitudeMode == EMagnitudeMode.normalized)
                {
                    // In normalized mode the amplitude is used directly, e.g. 0.8913 against a 0
                    // to 1.2 range gives ≈ 0.743.
                    cPBRipple.Position = (float)((normalized 
                                                        - GainLoopGraph.YAxis.DisplayRange.Min.ExplicitDouble)
                                                / GainLoopGraph.YAxis.DisplayRange.Difference.ExplicitDouble);
                }
                cPBRipple.PositionChanged += new EventHandler(CPBRipple_PositionChanged);
            }
        }

        private void FSet_PassBandRippleChanged(object sender, EventArgs e)
        {
            if ((fSet.FilterName == FilterName.Chebyshev)&&(fSet.CursorVisibility == ECursorVisibility.All)&&(this.GainLoopGraph.Selectable))
            {
                SetPassBandRippleCursorposition();
            } 
        }
        
        /// <summary>
        /// Turns the dragged ripple cursor's value back into a dB ripple on the set; out-of-range
        /// values snap the cursor back to the set's current ripple instead.
        /// </summary>
        private void SetPassBandRippleProperty()
        {
            // Detached so that the set's PassBandRippleChanged does not move the cursor while its
            // own value is being written.
            fSet.PassBandRippleChanged -=new EventHandler(FSet_PassBandRippleChanged);
            
            if(fSet.MagnitudeMode==EMagnitudeMode.dB)
            { 
                // In dB mode the value must be negative and above the displayed Y minimum; -1.25
                // becomes a ripple of 1.25.
                if((cPBRipple.CursorValues[0]<0)&&(cPBRipple.CursorValues[0] > GainLoopGraph.YAxis.DisplayRange.Min.ExplicitDouble))
                {
                    fSet.PassBandRipple = Math.Round(-cPBRipple.CursorValues[0], 4);
                }
                else
                {
                    SetPassBandRippleCursorposition();
                }
            }
            else if (fSet.MagnitudeMode == EMagnitudeMode.normalized)
            {
                // In normalized mode only amplitudes strictly between 0 and 1 are accepted,
                // because log10 of those is negative; 0.8913 gives -20·log10(0.8913) ≈ 1.0 dB.
                if((cPBRipple.CursorValues[0] < 1) && (cPBRipple.CursorValues[0] >0))
                {
                    fSet.PassBandRipple =Math.Round( -20 * Math.Log10(cPBRipple.CursorValues[0]), 4);
                }
                else
                {
                    SetPassBandRippleCursorposition();
                }
            }
            fSet.PassBandRippleChanged += new EventHandler(FSet_PassBandRippleChanged);
        }

        /// <summary>
        /// Disabling and re-enabling restarts the 200 ms countdown, so a continuous drag produces a
        /// single update after the drag stops.
        /// </summary>
        private void CPBRipple_PositionChanged(object sender, EventArgs e)
        {
            aTimerCPBR.Enabled = false;
            aTimerCPBR.Enabled = true;
        }

        void ATimerCPBR_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // On the pool thread the call re-posts itself with a null sender, so the posted call
            // skips this branch and runs the update on the creating thread.
            if (sender is System.Timers.Timer && uiContext != null)
            {
                uiContext.Post(delegate { ATimerCPBR_Elapsed(null, e); }, null);
                return;
            }
            SetPassBandRippleProperty();
        }

        private void YAxis_DisplayRangeChanged(object sender, EventArgs e)
        {
            // Fired by the gain graph's Y axis, which is the reference for the ripple cursor.
            if ((fSet.CursorVisibility == ECursorVisibility.All) & (GainLoopGraph.YAxis != null))
            {
                SetAllCursorPositions();
            }
        }

        private void FSet_FilterNameChanged(object sender, EventArgs e)
        {
            // A change between filter designs can show or hide the ripple cursor, so visibility is
            // refreshed before the positions.
            cursorVisibility();
            SetAllCursorPositions();
        }
      
        /// <summary>
        /// Shared by all three cursors: clicking any cursor selects this filter set.
        /// </summary>
        private void CCutoffFrq_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            fSet.RaiseSelected();
        }

        private void XAxis_DisplayRangeChanged(object sender, EventArgs e)
        {
            if ((fSet.CursorVisibility == ECursorVisibility.All) & (GainLoopGraph.XAxis != null))
            {
                SetAllCursorPositions();
            }
        }

        private void FSet_FilterTypeChanged(object sender, EventArgs e)
        {
            // The filter type decides whether the second cutoff cursor applies.
            if ( fSet.CursorVisibility == ECursorVisibility.All)
            {
                cursorVisibility();

                SetAllCursorPositions();
            }
        }

        /// <summary>
        /// Clicking either graph selects the set, the same as clicking a cursor.
        /// </summary>
        private void Graph_MouseClick(object sender, EventArgs e)
        {
            fSet.RaiseSelected();
        }

        private void _fltrSet_VisibleChanged(object sender, EventArgs e)
        {
            // Graphs are shown only when the set is both visible and enabled.
            GainLoopGraph.Visible = _fltrSet.Visible & _fltrSet.Enabled;
            PhaseLoopGraph.Visible = _fltrSet.Visible & _fltrSet.Enabled;
            cursorVisibility();
        }

        /// <summary>
        /// Computes a single visible flag, true only when cursor visibility is All and the set is
        /// visible and enabled, then applies it to the cursors that fit the filter.
        /// </summary>
        private void cursorVisibility()
        {

            if (fSet == null)
            {
                return;
            }
            bool visible = false;


            if ((fSet.CursorVisibility == ECursorVisibility.All) & (fSet.Visible) & (fSet.Enabled))
            {
                visible = true;
            }
            else if (fSet.CursorVisibility == ECursorVisibility.None)
            {
                visible = false;
            }
            cCutoffFrq.Visible = visible;
            cCutoffFrq.Enabled = visible;
            cCutoffFrq.Selectable = visible;


            // The second cutoff cursor is meaningful only for band-pass and band-stop filters;
            // otherwise it is always hidden.
            if (fSet.FilterType == FilterType.BandPass || fSet.FilterType == FilterType.BandStop)
            {
                cCutoffFrq2.Visible = visible;
                cCutoffFrq2.Enabled = visible;
                cCutoffFrq2.Selectable = visible;
            }
            else
            {
                cCutoffFrq2.Visible = false;
                cCutoffFrq2.Enabled = false;
                cCutoffFrq2.Selectable = false;
            }

            // The ripple cursor applies only to Chebyshev filters.
            if (fSet.FilterName == FilterName.Chebyshev)
            {
                cPBRipple.Visible = visible;
                cPBRipple.Enabled = visible;
                cPBRipple.Selectable = visible;
            }
            else
            {
                cPBRipple.Visible = false;
                cPBRipple.Enabled = false;
                cPBRipple.Selectable = false;    
            }
        }
      
        /// <summary>
        /// Cursors are created, moved and shown or hidden here, and are exposed so other code can
        /// reach them.
        /// </summary>
        public Cursor CursorFc
        {
            get { return cCutoffFrq; }
        }

        public Cursor CursorFc2
        {
            get { return cCutoffFrq2; }
        }

        public Cursor CursorPassRipple
        {
            get { return cPBRipple; }
        }

        private void FSet_CursorVisibilityChanged(object sender, EventArgs e)
        {
            cursorVisibility();
            if (fSet.CursorVisibility == ECursorVisibility.All)
            {
                SetAllCursorPositions();
            }
        }

        private void ATimerC1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer fires on a pool thread; the cursor and fSet are handled on the creating thread.
            if (sender is System.Timers.Timer && uiContext != null)
            {
                uiContext.Post(delegate { ATimerC1_Elapsed(null, e); }, null);
                return;
            }
            // Accepts cutoffs above 0 and up to half the sample rate (500 at a rate of 1000),
            // rounded to 4 decimals; anything else moves the cursor back to the set's CutOff.
            if (cCutoffFrq.CursorValues[0] > 0 && cCutoffFrq.CursorValues[0] <= fSet.SampleRate / 2) 
            {
                fSet.Cursor1 = Math.Round(cCutoffFrq.CursorValues[0], 4);
            }
            else
            {
                SetCutoffCursor1Position();
            }
        }
      
        private void ATimerC2_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Same thread hand-off as the first cursor's timer.
            if (sender is System.Timers.Timer && uiContext != null)
            {
                uiContext.Post(delegate { ATimerC2_Elapsed(null, e); }, null);
                return;
            }
            try
            {
                // Same range check as the first cutoff cursor; any exception during the update is
                // swallowed by the empty catch.
                if (cCutoffFrq2.CursorValues[0] > 0 && cCutoffFrq2.CursorValues[0] <= fSet.SampleRate / 2)
                {
                    fSet.Cursor2 = Math.Round(cCutoffFrq2.CursorValues[0], 4);
                }
                else
                {
                    SetCutoffCursor2Position();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restarts the debounce for the first cutoff cursor.
        /// </summary>
        private void CCutoffFrq_PositionChanged(object sender, EventArgs e)
        {
            aTimerC1.Enabled = false;
            aTimerC1.Enabled = true;
        }

        private void CCutoffFrq2_PositionChanged(object sender, EventArgs e)
        {
            aTimerC2.Enabled = false;
            aTimerC2.Enabled = true;
        }

        /// <summary>
        /// CutOff moves both vertical cursors, because the second one sits at CutOff + Bandwidth.
        /// </summary>
        private void FSet_CutOffChanged(object sender, EventArgs e)
        {
            if ((fSet.CursorVisibility == ECursorVisibility.All) & this.GainLoopGraph.Selectable)
            {
                SetBothFcPositons();
            }
        }

        /// <summary>
        /// Bandwidth affects only the second cursor.
        /// </summary>
        private void FSet_BandwidthChanged(object sender, EventArgs e)
        {
            if ((fSet.CursorVisibility == ECursorVisibility.All) & this.GainLoopGraph.Selectable)
            {
                SetCutoffCursor2Position();
            }
        }

        /// <summary>
        /// Repositions every cursor from the set's current values; each helper checks the cursor
        /// visibility on its own.
        /// </summary>
        private void SetAllCursorPositions()
        {
            SetCutoffCursor2Position();
            SetCutoffCursor1Position();
            SetPassBandRippleCursorposition();
        }

        private void SetBothFcPositons()
        {
            SetCutoffCursor1Position();
            SetCutoffCursor2Position();
        }

        /// <summary>
        /// Places the second vertical cursor at CutOff + Bandwidth as a fraction of the displayed X
        /// range.
        /// </summary>
        private void SetCutoffCursor2Position()
        {
            if (fSet.CursorVisibility == ECursorVisibility.All)
            {
                //Change Position
                //X Position
                cCutoffFrq2.PositionChanged -= new EventHandler(CCutoffFrq2_PositionChanged);
                if (fSet.XAxisScale == EXAxisScale.Logarithmic)
                {
                    // On a log axis the display range is compared in log10 units; CutOff 80 plus
                    // Bandwidth 20 gives log10(100) = 2, so a range from 0 spanning 4 yields 0.5.
                    cCutoffFrq2.Position = (float)((Math.Log10(fSet.CutOff + fSet.Bandwidth) -
                                                    GainLoopGraph.XAxis.DisplayRange.Min.ExplicitDouble) /
                                                    GainLoopGraph.XAxis.DisplayRange.Difference.ExplicitDouble);
                }
                else if (fSet.XAxisScale == EXAxisScale.Linear)
                {
                    // On a linear axis, 100 in a range from 0 spanning 500 gives 0.2.
                    cCutoffFrq2.Position = (float)((fSet.CutOff + fSet.Bandwidth -
                                                    GainLoopGraph.XAxis.DisplayRange.Min.ExplicitDouble) /
                                                    GainLoopGraph.XAxis.DisplayRange.Difference.ExplicitDouble);
                }
                cCutoffFrq2.PositionChanged += new EventHandler(CCutoffFrq2_PositionChanged);
            }
        }

        /// <summary>
        /// Places the first vertical cursor at CutOff, using the same fraction rule as the second
        /// cursor.
        /// </summary>
        private void SetCutoffCursor1Position()
        {
            if (fSet.CursorVisibility == ECursorVisibility.All)
            {
                //Change Position
                //X Position
                cCutoffFrq.PositionChanged -= new EventHandler(CCutoffFrq_PositionChanged);
                if (fSet.XAxisScale == EXAxisScale.Logarithmic)
                {
                    // For example, CutOff 1000 on a log axis from 1 spanning 4 gives (3 - 1)/4 =
                    // 0.5.
                    cCutoffFrq.Position = (float)((Math.Log10(fSet.CutOff) -
                                                GainLoopGraph.XAxis.DisplayRange.Min.ExplicitDouble) /
                                                GainLoopGraph.XAxis.DisplayRange.Difference.ExplicitDouble);
                }
                else if (fSet.XAxisScale == EXAxisScale.Linear)
                {
                    cCutoffFrq.Position = (float)((fSet.CutOff -
                                                GainLoopGraph.XAxis.DisplayRange.Min.ExplicitDouble) /
                                                GainLoopGraph.XAxis.DisplayRange.Difference.ExplicitDouble);
                }
                cCutoffFrq.PositionChanged += new EventHandler(CCutoffFrq_PositionChanged);
            }
        }

        #region Methods for MarkTypes/ LineColor Propertychanged

        /// <summary>
        /// Copies the set's mark style to both graphs.
        /// </summary>
        private void set_MarksChanged(object sender, EventArgs e)
        {
            if (sender == _fltrSet)
            {
                this.GainLoopGraph.Marks = _fltrSet.Marks;
                this.PhaseLoopGraph.Marks = _fltrSet.Marks;
            }
        }

        /// <summary>
        /// Colour also applies to the cursors, which exist only for filter sets.
        /// </summary>
        private void set_LineColorChanged(object sender, EventArgs e)
        {
            if (sender == _fltrSet)
            {
                this.GainLoopGraph.Color = _fltrSet.LineColor;
                this.GainLoopGraph.MarkColor = _fltrSet.LineColor;
                this.PhaseLoopGraph.Color = _fltrSet.LineColor;
                this.PhaseLoopGraph.MarkColor = _fltrSet.LineColor;
                //Änderung für Cursor
                if (fSet != null)
                {
                    cCutoffFrq.Color = _fltrSet.LineColor;
                    cCutoffFrq2.Color = _fltrSet.LineColor;
                    cPBRipple.Color = _fltrSet.LineColor;
                }
                //Ende Änderung
            }
        }

        /// <summary>
        /// Rebuilds both graphs from the set's value list, clearing them first so the new points
        /// replace the old ones rather than being appended.
        /// </summary>
        private void set_ValuesChanged(object sender, EventArgs e)
        {
            if (sender == _fltrSet)
            {
                lock (this)
                {
                    this.Clear();
                    // Parallel arrays share an index: the i-th frequency goes with the i-th gain
                    // and phase; an empty list gives zero-length arrays.
                    double[] fX = new double[_fltrSet.Values.Count];
                    double[] dA = new double[fX.Length];
                    double[] dP = new double[fX.Length];

                    for (int i = 0; i < _fltrSet.Values.Count; i++)
                    {
                        fX[i] = _fltrSet.Values[i].Frequency;
                        dA[i] = _fltrSet.Values[i].Gain;
                        dP[i] = _fltrSet.Values[i].Phase;
                    }
                    this.GainLoopGraph.AddRange(fX, dA);
                    this.PhaseLoopGraph.AddRange(fX, dP);
                }
            }
        }

        /// <summary>
        /// Keeps mark size tied to line width with the same 2 + 2·width rule the constructor uses.
        /// </summary>
        private void set_LineWidthChanged(object sender, EventArgs e)
        {
            if (sender == _fltrSet)
            {
                this.GainLoopGraph.LineWidth = _fltrSet.LineWidth;
                this.PhaseLoopGraph.LineWidth = _fltrSet.LineWidth;
                float markSize = 2 + (2 * _fltrSet.LineWidth);
                this.GainLoopGraph.MarkSize = markSize;
                this.PhaseLoopGraph.MarkSize = markSize;
            }
        }
        #endregion

       
        /// <summary>
        /// Takes both graphs off their parent chart, disposes them, and detaches every handler the
        /// constructor attached.
        /// </summary>
        internal void Remove()
        {
            if (GainLoopGraph.YAxis != null)
            {
                GainLoopGraph.YAxis.ParentChart.RemoveGraph(GainLoopGraph);
            }

            if (GainLoopGraph.YAxis != null)
            {
                PhaseLoopGraph.YAxis.ParentChart.RemoveGraph(PhaseLoopGraph);
            }
            
            PhaseLoopGraph.Dispose();

            // Unsubscribing with new delegates works because delegates compare equal by target and
            // method.
            if (_fltrSet != null)
            {
                _fltrSet.ValuesChanged -= new EventHandler(set_ValuesChanged);
                _fltrSet.LineColorChanged -= new EventHandler(set_LineColorChanged);
                _fltrSet.MarksChanged -= new EventHandler(set_MarksChanged);
                _fltrSet.LineWidthChanged -= new EventHandler(set_LineWidthChanged);

                _fltrSet.VisibleChanged -= new EventHandler(_fltrSet_VisibleChanged);
                _fltrSet.EnabledChanged -= new EventHandler(_fltrSet_VisibleChanged);
            }

            if (fSet != null)
            {
                GainLoopGraph.MouseClick -= new EventHandler(Graph_MouseClick);
                PhaseLoopGraph.MouseClick -= new EventHandler(Graph_MouseClick);

                fSet.CutOffChanged -= new EventHandler(FSet_CutOffChanged);
                fSet.BandwidthChanged -= new EventHandler(FSet_BandwidthChanged);

                cCutoffFrq.PositionChanged -= new EventHandler(CCutoffFrq_PositionChanged);
                cCutoffFrq2.PositionChanged -= new EventHandler(CCutoffFrq2_PositionChanged);

                fSet.FilterTypeChanged -= new EventHandler(FSet_FilterTypeChanged);
                GainLoopGraph.XAxis.DisplayRangeChanged -= new EventHandler(XAxis_DisplayRangeChanged);

                cCutoffFrq.MouseClick -= new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);
                cCutoffFrq2.MouseClick -= new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);

                fSet.CursorVisibilityChanged -= new EventHandler(FSet_CursorVisibilityChanged);

                // Detaching Elapsed means later firings of a timer no longer call back into this
                // object.
                aTimerC1.Elapsed -= new System.Timers.ElapsedEventHandler(ATimerC1_Elapsed);
                aTimerC2.Elapsed -= new System.Timers.ElapsedEventHandler(ATimerC2_Elapsed);


                fSet.FilterNameChanged -= new EventHandler(FSet_FilterNameChanged);
                GainLoopGraph.YAxis.DisplayRangeChanged -= new EventHandler(YAxis_DisplayRangeChanged);

                fSet.PassBandRippleChanged -= new EventHandler(FSet_PassBandRippleChanged);
                cPBRipple.PositionChanged -= new EventHandler(CPBRipple_PositionChanged);
                cPBRipple.MouseClick -= new EventHandler<System.Windows.Forms.MouseEventArgs>(CCutoffFrq_MouseClick);

                aTimerCPBR.Elapsed -=new System.Timers.ElapsedEventHandler(ATimerCPBR_Elapsed);

                fSet.SampleRateChanged -= new EventHandler(FSet_SampleRateChanged);
            }
            GainLoopGraph.Dispose();			
        }

        /// <summary>
        /// Empties both graphs but keeps their settings and subscriptions.
        /// </summary>
        internal void Clear()
        {
            PhaseLoopGraph.ClearValues();
            GainLoopGraph.ClearValues();
        }

        #region IDisposable Members

        /// <summary>
        /// Becomes true after the first Dispose call, whether explicit or from the finalizer.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>
        /// The graphs are disposed only on an explicit Dispose; the finalizer path passes false and
        /// leaves them alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.GainLoopGraph.Dispose();
                    this.PhaseLoopGraph.Dispose();
                }
            }
            this.disposed = true;
        }
		protected bool disposed;

		/// <summary>
		/// Runs only if Dispose was never called, because Dispose suppresses finalization.
		/// </summary>
		~GraphSet()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// See IDisposable.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
            // Finalization is no longer needed once the graphs have been released.
            GC.SuppressFinalize(this);
		}
		#endregion
    }
}
