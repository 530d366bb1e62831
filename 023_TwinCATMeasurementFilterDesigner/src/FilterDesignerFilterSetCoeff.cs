/*
 * Holds a filter set given directly as a flat array of biquad coefficients and turns it into bode
 * plot points. Each editable setting uses the same setter pattern. The setter skips equal values
 * and lets subscribers veto the new value through a validating event. It then raises the changing
 * notification, stores the field, and raises the changed event and notification. Magnitude mode,
 * axis scale, support points, lower limit, coefficients, scale mode and sample rate also call
 * updateBodePlot, which evaluates the cascade's response at SupportPoints frequencies and stores
 * the points in the inherited _values. Sample rate changes also rescale the lower frequency limit
 * through ScaleXAxis and are recorded with UndoRedoManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Numerics;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// This class represents a filter set defined by its biquad coefficients and calculates its bode plot.
    /// </summary>
    public class FilterDesignerFilterSetCoeff : FilterDesignerSetBase
    {

        /// <summary>
        /// Stored, notified and copied, but changing it does not recompute the plot, because
        /// OnImpulseResponseChanged never calls updateBodePlot.
        /// </summary>
        private ImpulseResponse _impulseResponse = TwinCAT.Measurement.FilterDesigner.ImpulseResponse.IIR;

        [RefreshProperties(RefreshProperties.All), Category("Filter")]
        public ImpulseResponse ImpulseResponse
        {

            get { return _impulseResponse; }

            set
            {
                // An equal value returns at once, so no event fires and nothing is recomputed; the
                // same guard opens every setter in this class.
                if (_impulseResponse != value)
                {
                    if (OnImpulseResponseValidating(value))
                    {
                        ImpulseResponse old = _impulseResponse;
                        OnBeforeImpulseResponseChanged();
                        _impulseResponse = value;
                        OnImpulseResponseChanged();
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property ImpulseResponse
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnImpulseResponseValidating(ImpulseResponse value)
        {
            // Cancel starts false and all subscribers share one event object, so the value of
            // Cancel left after the last handler decides whether the change goes ahead.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (ImpulseResponseValidating != null)
               ImpulseResponseValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property ImpulseResponse
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> ImpulseResponseValidating;

        protected internal virtual void OnBeforeImpulseResponseChanged()
        {
            RaisePropertyChanging("ImpulseResponse");
        }

        /// <summary>
        /// Changed-Event for property ImpulseResponse
        /// </summary>
        public event System.EventHandler ImpulseResponseChanged;

        protected internal virtual void OnImpulseResponseChanged()
        {
            if (ImpulseResponseChanged != null)
                ImpulseResponseChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("ImpulseResponse", true);
        }

        /// <summary>
        /// Any mode other than dB leaves the linear magnitude ratio; dB mode converts it with
        /// 20·log10 at the end of GetFrequencyResponse.
        /// </summary>
        private EMagnitudeMode _magnitudeMode = EMagnitudeMode.normalized;

        [RefreshProperties(RefreshProperties.All), Category("Appearance")]
        public EMagnitudeMode MagnitudeMode
        {

            get { return _magnitudeMode; }

            set
            {
                if (_magnitudeMode != value)
                {
                    if (OnMagnitudeModeValidating(value))
                    {
                        EMagnitudeMode old = _magnitudeMode;
                        OnBeforeMagnitudeModeChanged();
                        _magnitudeMode = value;
                        OnMagnitudeModeChanged();
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property MagnitudeMode
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnMagnitudeModeValidating(EMagnitudeMode value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (MagnitudeModeValidating != null)
               MagnitudeModeValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property MagnitudeMode
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> MagnitudeModeValidating;

        protected internal virtual void OnBeforeMagnitudeModeChanged()
        {
            RaisePropertyChanging("MagnitudeMode");
        }

        /// <summary>
        /// Changed-Event for property MagnitudeMode
        /// </summary>
        public event System.EventHandler MagnitudeModeChanged;

        protected internal virtual void OnMagnitudeModeChanged()
        {
            if (MagnitudeModeChanged != null)
                MagnitudeModeChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("MagnitudeMode", true);
            // The plot is recomputed after the notifications here, so MagnitudeModeChanged
            // handlers still see the old points.
            updateBodePlot();
        }

        /// <summary>
        /// Logarithmic spacing starts at LowerFrequencyLimit; linear spacing ignores that limit.
        /// </summary>
        private EXAxisScale _xAxisScale = EXAxisScale.Logarithmic;

        [RefreshProperties(RefreshProperties.All), Category("Appearance")]
        public EXAxisScale XAxisScale
        {

            get { return _xAxisScale; }

            set
            {
                if (_xAxisScale != value)
                {
                    if (OnXAxisScaleValidating(value))
                    {
                        EXAxisScale old = _xAxisScale;
                        OnBeforeXAxisScaleChanged();
                        _xAxisScale = value;
                        OnXAxisScaleChanged();
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property XAxisScale
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnXAxisScaleValidating(EXAxisScale value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (XAxisScaleValidating != null)
               XAxisScaleValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property XAxisScale
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> XAxisScaleValidating;

        protected internal virtual void OnBeforeXAxisScaleChanged()
        {
            RaisePropertyChanging("XAxisScale");
        }

        /// <summary>
        /// Changed-Event for property XAxisScale
        /// </summary>
        public event System.EventHandler XAxisScaleChanged;

        protected internal virtual void OnXAxisScaleChanged()
        {
            // The points are rebuilt before the event, so XAxisScaleChanged handlers read the new
            // spacing.
            updateBodePlot();
            if (XAxisScaleChanged != null)
                XAxisScaleChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("XAxisScale", true);
        }

        /// <summary>
        /// Number of frequencies evaluated per plot; it sizes both arrays in GetFrequencyResponse.
        /// </summary>
        private int _supportPoints = 512;

        [RefreshProperties(RefreshProperties.All), Category("Appearance")]
        [Description("> 9")]
        public int SupportPoints
        {

            get { return _supportPoints; }

            set
            {
                if (_supportPoints != value)
                {
                    // Values of 9 or less are dropped silently, leaving the old count and raising
                    // no event.
                    if (value > 9)
                    {
                        if (OnSupportPointsValidating(value))
                        {
                            int old = _supportPoints;
                            OnBeforeSupportPointsChanged();
                            _supportPoints = value;
                            OnSupportPointsChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property SupportPoints
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnSupportPointsValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (SupportPointsValidating != null)
               SupportPointsValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property SupportPoints
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> SupportPointsValidating;

        protected internal virtual void OnBeforeSupportPointsChanged()
        {
            RaisePropertyChanging("SupportPoints");
        }

        /// <summary>
        /// Changed-Event for property SupportPoints
        /// </summary>
        public event System.EventHandler SupportPointsChanged;

        protected internal virtual void OnSupportPointsChanged()
        {
            if (SupportPointsChanged != null)
                SupportPointsChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("SupportPoints", true);
            updateBodePlot();
        }

        /// <summary>
        /// Start of the logarithmic frequency axis in Hz; ScaleXAxis writes this field directly,
        /// bypassing the setter and its events.
        /// </summary>
        private double _thisLowerFrequencyLimit = 1;

        [RefreshProperties(RefreshProperties.All), Category("Appearance"), XmlIgnore]
        public double LowerFrequencyLimit
        {

            get { return _thisLowerFrequencyLimit; }

            set
            {
                if (_thisLowerFrequencyLimit != value)
                {
                    // Outside Manual mode the limit is derived by ScaleXAxis, so assignments are
                    // silently ignored.
                    if (ScaleMode == EScaleMode.Manual)
                    {
                        if (value > 0)
                        {
                            // The limit must stay below half the current sample rate; at 10000 Hz
                            // any value of 5000 or more is rejected.
                            if (value < (_thisSampleRate / 2))
                            {
                                if (OnLowerFrequencyLimitValidating(value))
                                {
                                    double old = _thisLowerFrequencyLimit;
                                    OnBeforeLowerFrequencyLimitChanged();
                                    _thisLowerFrequencyLimit = value;
                                    OnLowerFrequencyLimitChanged();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property LowerFrequencyLimit
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnLowerFrequencyLimitValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (LowerFrequencyLimitValidating != null)
               LowerFrequencyLimitValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property LowerFrequencyLimit
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> LowerFrequencyLimitValidating;

        protected internal virtual void OnBeforeLowerFrequencyLimitChanged()
        {
            RaisePropertyChanging("LowerFrequencyLimit");
        }

        /// <summary>
        /// Changed-Event for property LowerFrequencyLimit
        /// </summary>
        public event System.EventHandler LowerFrequencyLimitChanged;

        /// <summary>
        /// The points are recomputed before the event, so handlers such as the one in
        /// FilterDesignerFilterSetResult read the updated plot.
        /// </summary>
        protected internal virtual void OnLowerFrequencyLimitChanged()
        {
            updateBodePlot();
            if (LowerFrequencyLimitChanged != null)
                LowerFrequencyLimitChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("LowerFrequencyLimit", true);
        }

        /// <summary>
        /// Flat coefficient array for every biquad of the set, turned into stages by
        /// FixedPoint.DoulbeArrToBiquadListIIR; the empty default gives a flat unity response.
        /// </summary>
        protected double[] _totalBiquad_Float = new double[0];

        [RefreshProperties(RefreshProperties.All), Browsable(false), XmlIgnore]
        public double[] TotalBiquad_Float
        {

            get { return _totalBiquad_Float; }

            set
            {
                // Contents are compared, not references, so assigning an equal copy neither raises
                // events nor recomputes.
                if (!((IEnumerable<Double>)_totalBiquad_Float).SequenceEqual(value))
                {
                    if (OnTotalBiquad_FloatValidating(value))
                    {
                        // The changing notification is raised only while a current array exists.
                        if (_totalBiquad_Float != null)
                        {
                            OnBeforeTotalBiquad_FloatChanged();
                        }
                        this._totalBiquad_Float = value;
                        OnTotalBiquad_FloatChanged();
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property TotalBiquad_Float
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnTotalBiquad_FloatValidating(double[] value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (TotalBiquad_FloatValidating != null)
               TotalBiquad_FloatValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property TotalBiquad_Float
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> TotalBiquad_FloatValidating;

        protected internal virtual void OnBeforeTotalBiquad_FloatChanged()
        {
            RaisePropertyChanging("TotalBiquad_Float");
        }

        /// <summary>
        /// Changed-Event for property TotalBiquad_Float
        /// </summary>
        public event System.EventHandler TotalBiquad_Changed;

        protected internal virtual void OnTotalBiquad_FloatChanged()
        {
            // The points are rebuilt before TotalBiquad_Changed fires, so listeners combining
            // several sets read fresh values.
            updateBodePlot();
            if (TotalBiquad_Changed != null)
                TotalBiquad_Changed(this, System.EventArgs.Empty);
            RaisePropertyChanged("TotalBiquad_Float", true);
        }

        protected double _thisSampleRate = 10000;

        [RefreshProperties(RefreshProperties.All), Description("Sampling rate in Hz, > 0"), Category("Filter"), DisplayName("SamplingRate [Hz]")]
        public
        virtual
 double SampleRate
        {

            get { return _thisSampleRate; }

            set
            {
                if (_thisSampleRate != value)
                {
                    if (value > 0)
                    {
                        // The undo description holds the title, then the new rate, then the old
                        // one.
                        var cmd = new MeasurementCommand(String.Format("{0}.SampleRate <{1}->{2}>", Title, value, this._thisSampleRate), this.Namespace);
                        if (OnSampleRateValidating(value))
                        {
                            cmd.PreValue = this._thisSampleRate;
                            cmd.SetValue = value;
                            // Undo and redo reapply the stored rate through the before and after
                            // hooks, which rescale the axis and recompute. They skip validation
                            // and append no new command.
                            cmd.UndoAction = (preVal) =>
                            {
                                this.OnBeforeSampleRateChanged();
                                this._thisSampleRate = (double)preVal;
                                this.OnSampleRateChanged();
                            };
                            cmd.RedoAction = (setVal) =>
                            {
                                this.OnBeforeSampleRateChanged();
                                this._thisSampleRate = (double)setVal;
                                this.OnSampleRateChanged();
                            };
                            double old = _thisSampleRate;
                            OnBeforeSampleRateChanged();
                            _thisSampleRate = value;
                            OnSampleRateChanged();
                            // The command is appended only after the rate is applied; equal,
                            // non-positive or vetoed values leave the undo history untouched.
                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property SampleRate
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnSampleRateValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (SampleRateValidating != null)
               SampleRateValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property SampleRate
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> SampleRateValidating;

        /// <summary>
        /// Sets all required aspects before the change operation
        /// </summary>
        protected internal virtual void OnBeforeSampleRateChanged()
        {
            RaisePropertyChanging("SampleRate");
        }

        /// <summary>
        /// Changed-Event for property SampleRate
        /// </summary>
        public event System.EventHandler SampleRateChanged;

        /// <summary>
        /// Called when the change operation succeeded and is final
        /// </summary>
        protected internal virtual void OnSampleRateChanged()
        {
            // ScaleXAxis must run before Calculate so the response is sampled from the lower limit
            // that fits the new rate.
            ScaleXAxis();
            Calculate();
            if (SampleRateChanged != null)
                SampleRateChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("SampleRate", true);
        }

        private EScaleMode _thisScaleMode = EScaleMode.AutoX;

        [RefreshProperties(RefreshProperties.All), Category("Appearance"), XmlIgnore]
        public EScaleMode ScaleMode
        {

            get { return _thisScaleMode; }

            set
            {
                if (_thisScaleMode != value)
                {
                    if (OnScaleModeValidating(value))
                    {
                        EScaleMode old = _thisScaleMode;
                        OnBeforeScaleModeChanged();
                        _thisScaleMode = value;
                        // The limit for the new mode is derived before the changed handler
                        // recomputes the plot; since the field is written directly, no
                        // LowerFrequencyLimit events fire.
                        ScaleXAxis();
                        OnScaleModeChanged();
                    }
                }
            }
        }

        /// <summary>
        ///  Handle the validating-event of property ScaleMode
        /// </summary>
        /// <param name="value">value for validating</param>
        /// <returns>true if the value is accepted</returns>
        protected internal virtual bool OnScaleModeValidating(EScaleMode value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (ScaleModeValidating != null)
               ScaleModeValidating(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Validating-Event for property ScaleMode
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> ScaleModeValidating;

        protected internal virtual void OnBeforeScaleModeChanged()
        {
            RaisePropertyChanging("ScaleMode");
        }

        /// <summary>
        /// Changed-Event for property ScaleMode
        /// </summary>
        public event System.EventHandler ScaleModeChanged;

        protected internal virtual void OnScaleModeChanged()
        {
            updateBodePlot();
            if (ScaleModeChanged != null)
                ScaleModeChanged(this, System.EventArgs.Empty);
            RaisePropertyChanged("ScaleMode", true);
        }

        /// <summary>
        /// Keeps _thisLowerFrequencyLimit consistent with the sample rate. AutoX sets it to the
        /// power of ten at or below SampleRate/10000. For example, 10000 Hz gives 1 Hz, 48000 Hz
        /// also gives 1 Hz (log10 4.8 floors to 0), 1000 Hz gives 0.1 Hz and 200000 Hz gives 10 Hz.
        /// Any mode other than AutoX and Manual leaves the limit as it is.
        /// </summary>
        private void ScaleXAxis()
        {
            if (_thisScaleMode == EScaleMode.AutoX)
            {
                _thisLowerFrequencyLimit = Math.Pow(10, Math.Floor(Math.Log10(SampleRate / 10000)));
            }
            else
            {
                // In Manual mode the user's limit is kept unless it is at or above half the new
                // sample rate. Only then is it reset to the automatic value.
                if (_thisScaleMode == EScaleMode.Manual && (_thisSampleRate / 2) <= _thisLowerFrequencyLimit)
                {
                    _thisLowerFrequencyLimit = Math.Pow(10, Math.Floor(Math.Log10(SampleRate / 10000)));
                }
            }
        }

        public FilterDesignerFilterSetCoeff()
            : base()
        {
        }

        public FilterDesignerFilterSetCoeff(FilterDesignerSetBase iFltrSet)
            : base(iFltrSet)
        {
        }

        /// <summary>
        /// Here Calculate rebuilds the points from the coefficients; redrawPoints is the path that
        /// reuses the existing points.
        /// </summary>
        protected internal override void Calculate()
        {
            updateBodePlot();
        }

        #region BodePlotCalculations

        /// <summary>
        /// Clears the points, rebuilds them from the current coefficient array, then lets
        /// base.Calculate process _values; the base call must come last so it sees the new list.
        /// </summary>
        private void updateBodePlot()
        {
            _values.Clear();
            List<Biquad> MyBiquadlist = FixedPoint.DoulbeArrToBiquadListIIR(TotalBiquad_Float);
            this._values = CalcBodePlotData(MyBiquadlist);
            base.Calculate();
        }

        /// <summary>
        /// Reruns only the base processing on the existing _values, without evaluating the
        /// coefficients again.
        /// </summary>
        internal void redrawPoints()
        {
            base.Calculate();
        }

        /// <summary>
        /// Maps each normalized angle back to Hz with f = angle/π · SampleRate/2 and turns radians
        /// into degrees; angle π/2 at 10000 Hz gives 2500 Hz. Gain stays in whatever unit
        /// GetFrequencyResponse chose, linear or dB.
        /// </summary>
        private List<FilterDesignerResultValue> CalcBodePlotData(List<Biquad> biquadList)
        {
            List<FilterDesignerResultValue> points = new List<FilterDesignerResultValue>();

            Polar[] polar = GetFrequencyResponse(biquadList);

            for (int fIndex = 0; fIndex < polar.Length; fIndex++)
            {
                FilterDesignerResultValue point = new FilterDesignerResultValue();
                point.Frequency = polar[fIndex].angle / Math.PI * SampleRate / 2;
                point.Gain = polar[fIndex].Magnitude;
                point.Phase = polar[fIndex].Phase * 180 / Math.PI;
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Evaluates the cascade's transfer function on the unit circle at SupportPoints normalized
        /// angles in (0, π). Linear mode spaces them as π(i+1)/(N+1), excluding 0 and π; with N=512
        /// at 10000 Hz the first point is about 9.75 Hz. Log mode starts at ω0 =
        /// 2π·LowerFrequencyLimit/SampleRate and rises geometrically toward π without reaching it,
        /// since i stops at N−1. With a 1 Hz limit at 10000 Hz, ω0 is about 6.28e-4, which maps
        /// back to exactly 1 Hz.
        /// </summary>
        public Polar[] GetFrequencyResponse(List<Biquad> biquadList)
        {
            double thisAngle;
            double tmpLowerFrequency = 0.1;
            tmpLowerFrequency = LowerFrequencyLimit;
            Complex[] complexArr = new Complex[SupportPoints];
            Polar[] polarArr = new Polar[SupportPoints];    // calc result array  

            for (int fIndex = 0; fIndex < SupportPoints; fIndex++)
            {
                if (XAxisScale == EXAxisScale.Linear)
                {
                    thisAngle = Math.PI * (double)(fIndex + 1) / (double)(SupportPoints + 1);
                }
                else
                {
                    // Each step multiplies the angle by (π/ω0)^(1/N), so the points are evenly
                    // spaced on a log frequency axis.
                    thisAngle = Math.Pow(10.0, Math.Log10(2 * tmpLowerFrequency * Math.PI / SampleRate) + (double)fIndex * (Math.Log10(Math.PI) - Math.Log10(2 * tmpLowerFrequency * Math.PI / SampleRate)) / (double)(SupportPoints));
                }

                // 1 + a1 z^-1 + a2 z^-2
                // HS = e^(-i 2 * pi * f * Tsample) = cos(2 * pi * f * Tsample) - i sin(2 * pi * f * Tsample);
                Complex HS_TerminologyView = new Complex(Math.Cos(thisAngle), -Math.Sin(thisAngle));
                // This is z^-2 = e^(-2iω), paired with the z^-1 term above for the second-order
                // coefficients.
                Complex HS_tS_TerminologyView = new Complex(Math.Cos(2.0 * thisAngle), -Math.Sin(2.0 * thisAngle));
                // Both products start at 1, so an empty cascade gives magnitude 1 and phase 0 at
                // every point.
                Complex HS_CoeffView = new Complex(1.0, 0.0);
                Complex HS_pR_CoeffView = new Complex(1.0, 0.0);

                // d(n)= b(0)*x(n)+b(1)*x(n-1)+b(2)*x(n-2)-a(1)*d(n-1)-a(2)*d(n-2) --> Multiplying by Z-transform yields:
                // (a(0) + a(1) z^(-1) + a(2) z^(-2)) * D(z) = (b(0) + b(1) z^(-1) + b(2) z^(-2)) * X(z)
                // D(z)/X(z) is the transfer function

                //  --- Multiply with G ---
                for (int biquadIndex = 0; biquadIndex < biquadList.Count; biquadIndex++)
                {
                    // Each stage multiplies the numerator by G·(b0 + b1 z^-1 + b2 z^-2) and the
                    // denominator by (a0 + a1 z^-1 + a2 z^-2); the cascade's response is the ratio
                    // of the two products.
                    HS_CoeffView = HS_CoeffView * biquadList[biquadIndex].G * (biquadList[biquadIndex].b0 + biquadList[biquadIndex].b1 * HS_TerminologyView + biquadList[biquadIndex].b2 * HS_tS_TerminologyView);
                    HS_pR_CoeffView *= (biquadList[biquadIndex].a0 + biquadList[biquadIndex].a1 * HS_TerminologyView + biquadList[biquadIndex].a2 * HS_tS_TerminologyView);
                }

                // An exactly zero denominator is replaced by 1e-5 so the division yields a large
                // quotient instead of dividing by zero.
                if (HS_pR_CoeffView.Equals(new Complex(0.0, 0.0)))
                {
                    HS_pR_CoeffView = new Complex(1e-05, 0.0);
                }

                complexArr[fIndex] = Complex.Divide(HS_CoeffView, HS_pR_CoeffView);
                polarArr[fIndex].Magnitude = complexArr[fIndex].Magnitude;
                polarArr[fIndex].Phase = complexArr[fIndex].Phase;
                // The angle is kept so CalcBodePlotData can convert it back to Hz.
                polarArr[fIndex].angle = thisAngle;
            }

            // The dB conversion runs once all points exist; a magnitude of exactly 0 becomes
            // negative infinity through Math.Log10.
            if (MagnitudeMode == EMagnitudeMode.dB)
            {
                for (int polarIndex = 0; polarIndex < SupportPoints; polarIndex++)
                {
                    polarArr[polarIndex].Magnitude = 20 * Math.Log10(polarArr[polarIndex].Magnitude);
                }
            }

            return polarArr;
        }

        #endregion

        /// <summary>
        /// Copies fields straight from another coefficient set, with no validation, events or
        /// recalculation. The array reference is shared, so both sets hold the same coefficient
        /// array until one is assigned a new one. A template of any other type gets only the base
        /// copy.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            FilterDesignerFilterSetCoeff csTemplate = org as FilterDesignerFilterSetCoeff;
            if (csTemplate != null)
            {
                _impulseResponse = csTemplate.ImpulseResponse;
                _thisSampleRate = csTemplate.SampleRate;
                _magnitudeMode = csTemplate.MagnitudeMode;
                _supportPoints = csTemplate.SupportPoints;
                _thisLowerFrequencyLimit = csTemplate.LowerFrequencyLimit;
                _thisScaleMode = csTemplate.ScaleMode;
                _totalBiquad_Float = csTemplate.TotalBiquad_Float;
            }
        }


    }
}
