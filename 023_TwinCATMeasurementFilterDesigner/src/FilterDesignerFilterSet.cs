/*
 * Holds the design parameters of one IIR filter and keeps its computed coefficients in step with
 * them. The parameters are family, response type, order, sampling rate, cut-off, bandwidth, ripple
 * and precision. Each filter setter runs a cancellable validating event and raises
 * property-changing. It then clamps the value, moves dependent fields such as bandwidth and the
 * two cursors, raises the changed events and calls Calculate. Calculate asks ClrFilterCoeff for
 * polynomial, SOS and biquad coefficients and packs the biquads into TotalBiquad_Float. The
 * FilterName, FilterType, Order, SampleRate, CutOff, Bandwidth and PassBandRipple setters also
 * append an undo command. The results are then turned into PLC declaration text or written to
 * Filterbench targets.
 */
namespace TwinCAT.Measurement.FilterDesigner
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using System.Xml.Serialization;
    using System.Globalization;
    
    /// <summary>
    /// Relies on members not declared here, among them _thisSampleRate, TotalBiquad_Float,
    /// ImpulseResponse, Title, Namespace, RaisePropertyChanging/Changed, RaiseMessage and
    /// Errorhandler.
    /// </summary>
    public class FilterDesignerFilterSet : FilterDesignerFilterSetCoeff
    {
        #region members

        /// <summary>
        /// Display-only setting: changing it neither recomputes coefficients nor records an undo
        /// step.
        /// </summary>
        private ECursorVisibility           _thisCursorVisibility;

        /// <summary>
        /// Calculate overwrites these three arrays only when FilterType is not None; for None they
        /// keep the values of the last non-None calculation.
        /// </summary>
        private double[]                    _thisNumCoeffB;
        private double[]                    _thisDenCoeffA;
        private double[]                    _thisCoeffSos;
        /// <summary>
        /// The PLC and terminal fields below are stored, copied and printed, but they never feed
        /// into Calculate.
        /// </summary>
        private bool                        _thisEnablePLCOptions; 
        private bool                        _thisEnableTerminalOptions;
        private int                         _terminalChannel;
        private int                         _terminalFilter;
        
        /// <summary>
        /// Rebuilt on every Calculate: it is cleared first, then filled either with one entry per
        /// seven-value group from ClrFilterCoeff or with a single pass-through section.
        /// </summary>
        List<Biquad>                        _stBiquads = new List<Biquad>();
        /// <summary>
        /// Selects how TotalCoeffs packs the biquad list into TotalBiquad_Float.
        /// </summary>
        private EPrecision                  _ePrecision = EPrecision.FixedPoint32Bit;

        /// <summary>
        /// Defaults for a new set. The cursor defaults follow the band rule used throughout:
        /// Cursor1 = cut-off (250) and Cursor2 = cut-off + bandwidth (250 + 100 = 350).
        /// </summary>
        FilterName _thisFilter = FilterName.Butterworth;
        FilterType _thisType = FilterType.LowPass;
        int _thisOrder = 2;
        double _thisCutOff = 250.0; // Hz 
        double _thisBandwidth = 100.0; // Hz
        double _thisPassBandRipple = 0.1;
        double _thisCursor1 = 250.0; // Hz
        double _thisCursor2 = 350.0; // Hz

        /// <summary>
        /// Used only when building PLC initializer text, and only if EnablePLCOptions is set.
        /// </summary>
        int _thisOversamples = 1; // number of proceeded oversamples 
        int _thisChannels = 1; // number of used filters

        #endregion //members

        /// <summary>
        /// Computes coefficients right away from the field defaults, so the coefficient arrays and
        /// TotalBiquad_Float are filled before any property is touched.
        /// </summary>
        public FilterDesignerFilterSet()
        { 
            Calculate();        
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDesignerFilterSet" /> class.
        /// </summary>
        public FilterDesignerFilterSet(FilterDesignerSetBase iFltrSet)
            : base(iFltrSet)
        {
            // Recomputes once the base constructor has run, so the coefficients match whatever
            // sample rate the base now holds.
            Calculate();
        }

        #region properties

        /// <summary>
        /// Follows the same validating, changing, assign, changed sequence as the other setters,
        /// but without Calculate or an undo command.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        public ECursorVisibility CursorVisibility
        {
            get { return _thisCursorVisibility; }
            set
            {
                if (_thisCursorVisibility != value)
                {
                    // The assignment happens only if no CursorVisibilityValidating handler set
                    // Cancel; a vetoed value is dropped silently.
                    if (OnCursorVisibilityValidating(value))
                    {
                        ECursorVisibility oldValue = _thisCursorVisibility;
                        OnBeforeCursorVisibilityChanged();
                        _thisCursorVisibility = value;
                        OnCursorVisibilityChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnCursorVisibilityValidating(ECursorVisibility value)
        {
            // Every *Validating helper in this class works the same way: handlers may set Cancel,
            // and the change is allowed when none did. With no subscriber the answer is always
            // true.
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (CursorVisibilityValidating != null) CursorVisibilityValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> CursorVisibilityValidating;

        protected internal virtual void OnBeforeCursorVisibilityChanged()
        {
            RaisePropertyChanging("CursorVisibility");
        }
        public event EventHandler CursorVisibilityChanged;
        protected internal virtual void OnCursorVisibilityChanged()
        {
            // The public event fires before the generic property-changed notification.
            if (CursorVisibilityChanged != null) CursorVisibilityChanged(this, EventArgs.Empty);
            RaisePropertyChanged("CursorVisibility", true);
        }

        /// <summary>
        /// Changing precision triggers a full recompute, because TotalCoeffs packs the biquads
        /// differently for fixed-point and 64-bit floating-point output. No undo command is
        /// recorded.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        public EPrecision Precision
        { 
            get 
            {
                return this._ePrecision;
            }
            set 
            {
                if ( this._ePrecision != value )
                {
                    if ( OnPrecisionValidating(value) )
                    {
                        EPrecision oldValue = this._ePrecision;
                        OnBeforePrecisionChanged();
                        this._ePrecision = value;
                        OnPrecisionChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnPrecisionValidating(EPrecision value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if ( PrecisionValidating != null ) PrecisionValidating(this, args);
            
            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> PrecisionValidating;
        
        protected internal virtual void OnBeforePrecisionChanged() { RaisePropertyChanging("Precision"); }
        public event EventHandler PrecisionChanged;
        protected internal virtual void OnPrecisionChanged()
        {
            // Only the event call depends on the null check; despite its indentation,
            // RaisePropertyChanged runs in every case. PrecisionChanged handlers run before
            // Calculate, so they still see TotalBiquad_Float packed for the old precision.
            if(PrecisionChanged != null) PrecisionChanged(this, EventArgs.Empty);
                RaisePropertyChanged("Precision", true);
            Calculate();
        }
        
        /// <summary>
        /// A computed view, hidden from the grid and excluded from XML: each read converts
        /// TotalBiquad_Float to fixed point, and each write converts back and stores the result in
        /// TotalBiquad_Float.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public int[] TotalBiquad_fixedpt
        {
            get { return FixedPoint.FloatToFixed( this.TotalBiquad_Float ); }
            set { this.TotalBiquad_Float = FixedPoint.FixedToFloat( value ); }
        } 

        /// <summary>
        /// Changes the filter family, records an undo command and toggles whether PassBandRipple
        /// can be edited in the property grid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Filter")]
        public FilterName FilterName
        {
            get
            {
                return this._thisFilter;
            }
            set
            {
                if (this._thisFilter != value)
                {
                    // The command is built before validation but appended only if the change goes
                    // through. Its text lists the new value before the old one.
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.FilterName <{1}->{2}>", this.Title, value, this._thisFilter), this.Namespace);
                    if (OnFilterNameValidating(value))
                    {
                        cmd.PreValue = this._thisFilter;
                        cmd.SetValue = value;
                        // Undo and redo assign the field directly between the changing and changed
                        // notifications. They therefore skip the validating event and the
                        // read-only update below, but still recompute through OnFilterNameChanged.
                        cmd.UndoAction = delegate (object preVal) { OnBeforeFilterNameChanged(); _thisFilter = (FilterName)preVal; OnFilterNameChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeFilterNameChanged(); _thisFilter = (FilterName)setVal; OnFilterNameChanged(); };

                        FilterName oldValue = this._thisFilter;
                        OnBeforeFilterNameChanged();
                        this._thisFilter = value;
                            // Uses reflection to flip the private read-only flag of
                            // PassBandRipple's ReadOnly attribute, so the ripple is editable only
                            // for Chebyshev. It tries two private field names and uses whichever
                            // one exists. The descriptor comes from the type, so the flag is
                            // shared by every instance shown in a grid.
                            ReadOnlyAttribute attr = (ReadOnlyAttribute)System.ComponentModel.TypeDescriptor.GetProperties(this.GetType())["PassBandRipple"].Attributes[typeof(ReadOnlyAttribute)];
                            (attr.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attr.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(attr, this._thisFilter != FilterName.Chebyshev);
                        OnFilterNameChanged();

                        // Appended only after the new value is stored and the coefficients are
                        // recomputed.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnFilterNameValidating(FilterName value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (FilterNameValidating != null) FilterNameValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> FilterNameValidating;

        protected internal virtual void OnBeforeFilterNameChanged()
        {
            RaisePropertyChanging("FilterName");
        }
        public event EventHandler FilterNameChanged;
        protected internal virtual void OnFilterNameChanged()
        {
            if (FilterNameChanged != null) FilterNameChanged(this, EventArgs.Empty);
            RaisePropertyChanged("FilterName", true);
            Calculate();
        }

        /// <summary>
        /// Changes the response type. For band types it pulls order, cut-off and bandwidth back
        /// into range, resyncs the cursors and toggles whether Bandwidth is editable.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Filter")]
        public FilterType FilterType
        {
            get
            {
                return this._thisType;
            }
            set
            {
                if (this._thisType != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.FilterType <{1}->{2}>", this.Title, value, this._thisType), this.Namespace);
                    if (OnFilterTypeValidating(value))
                    {
                        // The command stores only the type. The order, cut-off and bandwidth
                        // adjustments made below go straight to the fields, so undoing the type
                        // does not restore them.
                        cmd.PreValue = this._thisType;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal) { OnBeforeFilterTypeChanged(); this._thisType = (FilterType)preVal; OnFilterTypeChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeFilterTypeChanged(); this._thisType = (FilterType)setVal; OnFilterTypeChanged(); };

                        FilterType oldValue = this._thisType;
                        OnBeforeFilterTypeChanged();
                        this._thisType = value;
                        // Example with fs = 1000: cut-off 450 and bandwidth 100 give an upper edge
                        // of 550, above 500, so bandwidth becomes 500 − 450 = 50. An order of 14
                        // would first be cut to 10.
                        if (this._thisType == FilterType.BandPass | this._thisType == FilterType.BandStop)
                        {
                            // by band pass/ band stop more than 10 order will lead to instability
                            if (this._thisOrder > 10) { this._thisOrder = 10; }

                            // the upper cut-off frequency could not exceed half of sampling rate
                            if (this.CutOff == this.SampleRate / 2.0)
                            {
                                // A cut-off sitting exactly at Nyquist leaves no room for a band,
                                // so it moves 1 Hz below and the bandwidth shrinks to 1 Hz (fs =
                                // 1000 → cut-off 499, bandwidth 1).
                                this._thisCutOff = this.SampleRate / 2.0 - 1.0;
                                this._thisBandwidth = 1;
                            }
                            else if ( this.CutOff < this.SampleRate / 2.0 & (this.Bandwidth + this.CutOff) > this.SampleRate / 2.0 )
                            {
                                // Shrinks the band so that its upper edge lands exactly on fs/2.
                                this._thisBandwidth = this.SampleRate / 2.0 - this.CutOff;
                            }
                            // For band types the two cursors mark the lower and upper band edges.
                            this._thisCursor1 = this.CutOff;
                            this._thisCursor2 = this.CutOff + this.Bandwidth;
                        }
                        else
                        {
                            // Low-pass, high-pass and None use only Cursor1; Cursor2 keeps its
                            // previous position.
                            this._thisCursor1 = this.CutOff;
                        }
                        // Same reflection trick as in FilterName: Bandwidth becomes read-only for
                        // LowPass, HighPass and None, and editable for BandPass and BandStop.
                        ReadOnlyAttribute attr = (ReadOnlyAttribute)System.ComponentModel.TypeDescriptor.GetProperties(this.GetType())["Bandwidth"].Attributes[typeof(ReadOnlyAttribute)];
                            (attr.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attr.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(attr, (this._thisType == FilterType.LowPass | this._thisType == FilterType.HighPass | this._thisType == FilterType.None));
                        // Recomputes once, after the type and all adjusted fields are in place.
                        OnFilterTypeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnFilterTypeValidating(FilterType value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (FilterTypeValidating != null) FilterTypeValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> FilterTypeValidating;

        protected internal virtual void OnBeforeFilterTypeChanged()
        {
            RaisePropertyChanging("FilterType");
        }
        public event EventHandler FilterTypeChanged;
        protected internal virtual void OnFilterTypeChanged()
        {
            if (FilterTypeChanged != null) FilterTypeChanged(this, EventArgs.Empty);
            RaisePropertyChanged("FilterType", true);
            Calculate();
        }

        /// <summary>
        /// Order feeds ClrFilterCoeff directly. The limit depends on the current type, so switching
        /// to a band type later also caps it at 10.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Filter"), Description(" > 0 &&&& <= 10 (band pass / band stop) or <= 20 (low pass / high pass)")]
        public int Order
        {
            get
            {
                return this._thisOrder;
            }
            set
            {
                if (this._thisOrder != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.Order <{1}->{2}>", this.Title, value, this._thisOrder), this.Namespace);
                    // Validating handlers see the raw requested value, before any clamping.
                    if (OnOrderValidating(value))
                    {
                        // Undo restores the previous order exactly; redo replays the clamped value
                        // stored further down.
                        cmd.PreValue = this._thisOrder;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal) { OnBeforeOrderChanged(); this._thisOrder = (int)preVal; OnOrderChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeOrderChanged(); this._thisOrder = (int)setVal; OnOrderChanged(); };

                        int oldValue = this._thisOrder;
                        OnBeforeOrderChanged();

                        // Out-of-range orders are clamped instead of rejected: 1..10 for band
                        // filters, 1..20 otherwise. The undo command records the clamped value.
                        if (this._thisType == FilterType.BandPass | this._thisType == FilterType.BandStop)
                        {
                            // Examples: a BandPass request of 15 is stored as 10, a LowPass
                            // request of 25 as 20, and a request of 0 as 1 for any type.
                            if(value < 1)
                            {
                                this._thisOrder = 1;
                            }
                            else if (value > 10)
                            {
                                this._thisOrder = 10;

                            }
                            else
                            {
                                this._thisOrder = value;
                            }
                        }
                        else
                        {
                            if (value < 1)
                            {
                                this._thisOrder = 1;
                            }
                            else if (value > 20)
                            {
                                this._thisOrder = 20;
                            }
                            else
                            {
                                this._thisOrder = value;
                            }
                        }
                        // Runs the OrderChanged event, the notification and Calculate with the
                        // clamped order.
                        OnOrderChanged();

                        cmd.SetValue = this._thisOrder;
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnOrderValidating(int value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (OrderValidating != null) OrderValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> OrderValidating;

        protected internal virtual void OnBeforeOrderChanged()
        {
            RaisePropertyChanging("Order");
        }
        public event EventHandler OrderChanged;
        protected internal virtual void OnOrderChanged()
        {
            if (OrderChanged != null) OrderChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Order", true);
            Calculate();
        }

        /// <summary>
        /// Overrides the base sample rate. Cut-off, bandwidth and cursors are rescaled when the new
        /// rate would push them to or past Nyquist.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Sampling rate in Hz, > 0")]
        [Category("Filter")]
        [DisplayName("SamplingRate [Hz]")]
        /// <summary>Sampling rate (fs) in Hz * Value > 0</summary>
        public override double SampleRate
        {
            get
            {
                return this._thisSampleRate;
            }
            set
            {
                if (this._thisSampleRate != value)
                {
                    // As with the other setters, the command text lists the new value before the
                    // old one.
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.SampleRate <{1}->{2}>", this.Title, value, this._thisSampleRate), this.Namespace);
                    if (OnSampleRateValidating(value))
                    {
                        cmd.PreValue = this._thisSampleRate;
                        cmd.SetValue = value;
                        // Undo and redo restore only the rate; cut-off and bandwidth changed below
                        // stay as they are.
                        cmd.UndoAction = delegate (object preVal) { OnBeforeSampleRateChanged(); this._thisSampleRate = (double)preVal; OnSampleRateChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeSampleRateChanged(); this._thisSampleRate = (double)setVal; OnSampleRateChanged(); };

                        double oldValue = this._thisSampleRate;
                        OnBeforeSampleRateChanged();

                        // Sampling rate must exceed 0
                        if (value <= 0.0)
                        {
                            // A non-positive rate is replaced by 0.1 Hz, and cut-off and bandwidth
                            // are scaled to keep the same fraction of the rate. Example: fs 1000,
                            // cut-off 250, bandwidth 100 become 0.025 and 0.01 at fs 0.1.
                            this._thisCutOff = this._thisCutOff * 0.1 / this._thisSampleRate;
                            this._thisBandwidth = this._thisBandwidth * 0.1 / this._thisSampleRate;

                            this._thisCursor1 = this._thisCutOff;
                            this._thisCursor2 = this._thisCutOff + this._thisBandwidth;

                            this._thisSampleRate = 0.1;
                        }
                        // sampling rate must at least 2 times of the cut off frequency
                        else if (this._thisCutOff >= value / 2.0 || (this._thisBandwidth + this._thisCutOff) >= value / 2.0)
                        {
                            // Each scaling step here raises the changed notifications and runs
                            // Calculate while _thisSampleRate still holds the old rate; the call
                            // after the branch recomputes with the new one. Example: fs 1000 → 400
                            // scales cut-off 250 to 250 × 0.4 = 100.
                            if (this._thisCutOff >= value / 2.0) { this._thisCutOff = this._thisCutOff * value / this._thisSampleRate; OnSampleRateChanged(); }
                            // This test uses the cut-off as just rescaled. Continuing the example:
                            // 100 + 100 = 200 ≥ 200, so bandwidth becomes 100 × 0.4 = 40.
                            if ((this._thisBandwidth + this._thisCutOff) >= value / 2.0) { this._thisBandwidth = this._thisBandwidth * value / this._thisSampleRate; OnSampleRateChanged(); }

                            // The cursors follow the rescaled values, here 100 and 140.
                            this._thisCursor1 = this._thisCutOff;
                            this._thisCursor2 = this._thisCutOff + this._thisBandwidth;
                            this._thisSampleRate = value;
                        }
                        else
                        {
                            this._thisSampleRate = value;
                        }
                        OnSampleRateChanged();

                        // Redo replays the rate actually stored, which is 0.1 when a non-positive
                        // value was requested.
                        cmd.SetValue = this._thisSampleRate;
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the cut-off inside (0, fs/2) and, if needed, shrinks bandwidth so that cut-off +
        /// bandwidth stays below fs/2. The bandwidth may be changed even for low-pass and high-pass
        /// types.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Cutoff frequency in Hz, > 0 &&&& < Samplerate/2")]
        [Category("Filter")]
        [DisplayName("CutoffFrequency [Hz]")]
        public double CutOff
        {
            get
            {
                return this._thisCutOff;
            }
            set
            {
                if (this._thisCutOff != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.CutOff <{1}->{2}>", this.Title, value, this._thisCutOff), this.Namespace);
                    if (OnCutOffValidating(value))
                    {
                        cmd.PreValue = this._thisCutOff;
                        cmd.SetValue = value;
                        // Undo and redo set only the cut-off; a bandwidth shrunk below is not
                        // restored.
                        cmd.UndoAction = delegate (object preVal) { OnBeforeCutOffChanged(); this._thisCutOff = (double)preVal; OnCutOffChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeCutOffChanged(); this._thisCutOff = (double)setVal; OnCutOffChanged(); };

                        double oldValue = this._thisCutOff;
                        OnBeforeCutOffChanged();
                        // cut-off frequency could not exceed samplerate/2
                        if (value >= this.SampleRate / 2.0)
                        {
                            // Example with fs = 1000 and a request of 600: band types get cut-off
                            // 499.8 and bandwidth 0.1 (upper edge 499.9), while other types get
                            // 499.9.
                            if (this._thisType == FilterType.BandPass | this._thisType == FilterType.BandStop)
                            {
                                this._thisCutOff = this.SampleRate / 2.0 - 0.2;
                                this._thisBandwidth = 0.1;
                            }
                            else
                            {
                                this._thisCutOff = this.SampleRate / 2.0 - 0.1;
                            }
                        }
                        // lower cut-off frequency + Bandwidth could not exceed half of samplerate
                        else if (this.CutOff > 0 && this.CutOff < this.SampleRate / 2.0 && (this.Bandwidth + value) >= this.SampleRate / 2.0)
                        {
                            // This branch needs the current cut-off to be positive and below
                            // Nyquist. Example with fs = 1000 and bandwidth 100: a request of 450
                            // sets bandwidth to 500 − 450 − 0.1 = 49.9, giving an upper edge of
                            // 499.9.
                            if (value < this.SampleRate / 2.0 - 0.1)
                            {
                                this._thisBandwidth = this.SampleRate / 2.0 - value - 0.1;
                            }
                            else
                            {
                                // When the request is within 0.1 of Nyquist, a tenth of the
                                // remaining gap is used instead: a request of 499.95 gives
                                // bandwidth (500 − 499.95) / 10 = 0.005.
                                this._thisBandwidth = (this.SampleRate / 2.0 - value) / 10.0;
                            }
                            this._thisCutOff = value;
                        }
                        // cut-off must exceed 0 
                        else if (value <= 0)
                        {
                            // Zero or negative requests become 0.1 Hz.
                            this._thisCutOff = 0.1;
                        }
                        else
                        {
                            this._thisCutOff = value;
                        }

                        // Both cursors follow for every type, with Cursor2 at cut-off + bandwidth,
                        // even though non-band types use only Cursor1.
                        this._thisCursor1 = this.CutOff;
                        this._thisCursor2 = this.CutOff + this.Bandwidth;

                        OnCutOffChanged();

                        // Redo replays the value actually stored, which can differ from the
                        // request after clamping.
                        cmd.SetValue = this._thisCutOff;
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnCutOffValidating(double value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (CutOffValidating != null) CutOffValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> CutOffValidating;

        protected internal virtual void OnBeforeCutOffChanged()
        {
            RaisePropertyChanging("CutOff");
        }
        public event EventHandler CutOffChanged;
        protected internal virtual void OnCutOffChanged()
        {
            if (CutOffChanged != null) CutOffChanged(this, EventArgs.Empty);
            RaisePropertyChanged("CutOff", true);
            Calculate();
        }

        /// <summary>
        /// Starts read-only through the attribute. The FilterType setter flips that flag at
        /// runtime, so the value becomes editable only for band-pass and band-stop.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Bandwidth in Hz, > 0 &&&& < Sampling rate/2 - Cuttoff frequency")]
        [Category("Filter")]
        [DisplayName("Bandwidth [Hz]")]
        [ReadOnly(true)]
        public double Bandwidth
        {
            get
            {
                return this._thisBandwidth;
            }
            set
            {
                if (this._thisBandwidth != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.Bandwidth <{1}->{2}>", this.Title, value, this._thisBandwidth), this.Namespace);
                    // A value outside the range is dropped without error. The changing
                    // notification has already been raised, but no changed event, recompute or
                    // undo entry follows.
                    if (OnBandwidthValidating(value))
                    {
                        cmd.PreValue = this._thisBandwidth;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal) { OnBeforeBandwidthChanged(); this._thisBandwidth = (double)preVal; OnBandwidthChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforeBandwidthChanged(); this._thisBandwidth = (double)setVal; OnBandwidthChanged(); };

                        double oldValue = this._thisBandwidth;
                        OnBeforeBandwidthChanged();
                        // bandwidth must exceed 0 and tow times of the cut-off + bandwidth must be lower samling rate/2
                        if (value > 0 && value < this.SampleRate / 2.0 && (value + this.CutOff) < this.SampleRate / 2.0)
                        {
                            // Accepted only if 0 < value and cut-off + value < fs/2. Example with
                            // fs = 1000 and cut-off 250: 249 is taken, 250 is ignored.
                            this._thisBandwidth = value;
                            this._thisCursor1 = this.CutOff;
                            this._thisCursor2 = this.CutOff + this.Bandwidth;
                            OnBandwidthChanged();

                            // Unlike the other undoable setters, the command is appended only on
                            // the accepted path.
                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }
        protected internal virtual bool OnBandwidthValidating(double value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (BandwidthValidating != null) BandwidthValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> BandwidthValidating;

        protected internal virtual void OnBeforeBandwidthChanged()
        {
            RaisePropertyChanging("Bandwidth");
        }
        public event EventHandler BandwidthChanged;
        protected internal virtual void OnBandwidthChanged()
        {
            if (BandwidthChanged != null) BandwidthChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Bandwidth", true);
            Calculate();
        }

        /// <summary>
        /// Starts read-only through the attribute; the FilterName setter makes it editable only for
        /// Chebyshev.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Passband ripple in dB, > 0")]
        [Category("Filter")]
        [DisplayName("PassbandRipple [dB]")]
        [ReadOnly(true)]
        public double PassBandRipple
        {
            get
            {
                return this._thisPassBandRipple;
            }
            set
            {
                if (this._thisPassBandRipple != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.PassBandRipple <{1}->{2}>", this.Title, value, this._thisPassBandRipple), this.Namespace);
                    if (OnPassBandRippleValidating(value))
                    {
                        cmd.PreValue = this._thisPassBandRipple;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal) { OnBeforePassBandRippleChanged(); this._thisPassBandRipple = (double)preVal; OnPassBandRippleChanged(); };
                        cmd.RedoAction = delegate (object setVal) { OnBeforePassBandRippleChanged(); this._thisPassBandRipple = (double)setVal; OnPassBandRippleChanged(); };

                        double oldValue = this._thisPassBandRipple;
                        OnBeforePassBandRippleChanged();
                        // passband ripple level must exceed 0
                        if (value <= 0)
                        {
                            // Zero or negative ripple is replaced by 0.1 dB, for example −3 → 0.1;
                            // redo then replays 0.1.
                            this._thisPassBandRipple = 0.1;
                        }
                        else
                        {
                            this._thisPassBandRipple = value;
                        }
                        OnPassBandRippleChanged();

                        cmd.SetValue = this._thisPassBandRipple;
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnPassBandRippleValidating(double value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (PassBandRippleValidating != null) PassBandRippleValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> PassBandRippleValidating;

        protected internal virtual void OnBeforePassBandRippleChanged()
        {
            RaisePropertyChanging("PassBandRipple");
        }
        public event EventHandler PassBandRippleChanged;
        protected internal virtual void OnPassBandRippleChanged()
        {
            if (PassBandRippleChanged != null) PassBandRippleChanged(this, EventArgs.Empty);
            RaisePropertyChanged("PassBandRipple", true);
            Calculate();
        }

        /// <summary>
        /// Hidden from the grid and not serialized. Moving this cursor rewrites cut-off (and
        /// bandwidth for band types) directly, without their validating events, change events or
        /// undo commands.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Filter")]
        [Browsable(false)]
        [XmlIgnore]
        public double Cursor1
        {
            get
            {
                return this._thisCursor1;
            }
            set
            {
                if (this._thisCursor1 != value)
                {
                    if (OnCursor1Validating(value))
                    {
                        double oldValue = this._thisCursor1;
                        OnBeforeCursor1Changed();
                        if (value <= 0)
                        {
                            // A non-positive position becomes 0.1 Hz. If Cursor2 sits at or below
                            // that, Cursor1 goes to half of Cursor2 so the two stay apart.
                            this._thisCursor1 = 0.1;
                            if(this._thisCursor2 <= this._thisCursor1)
                            {
                                this._thisCursor1 = this._thisCursor2 / 2.0;
                            }
                        }
                        else if (value >= this.SampleRate / 2.0)
                        {
                            // Just below Nyquist, unless Cursor2 is already there. In that case
                            // Cursor1 moves halfway between Cursor2 and fs/2 (fs 1000, Cursor2
                            // 499.95 → 499.975).
                            this._thisCursor1 = this.SampleRate / 2.0 - 0.1;
                            if(this._thisCursor2 >= this._thisCursor1)
                            {
                                this._thisCursor1 = this._thisCursor2 + (this.SampleRate / 2.0 - this._thisCursor2) / 2.0;
                            }
                        }
                        else if(value == this._thisCursor2)
                        {
                            // Landing exactly on Cursor2 is avoided: the cursor steps 0.1 Hz below
                            // it, or to half its value when it is 0.1 or less.
                            if(value > 0.1)
                            {
                                this._thisCursor1 = value - 0.1; 
                            }
                            else
                            {
                                this._thisCursor1 = value / 2.0;
                            }
                        }
                        else
                        {
                            this._thisCursor1 = value;
                        }

                        // Band edges come back from the cursors in either order. Example: Cursor1
                        // 420 and Cursor2 350 give cut-off 350 and bandwidth 70, rounded to 4
                        // decimals. The 0.001 tolerance keeps rounding noise from rewriting
                        // unchanged values.
                        if (this._thisType == FilterType.BandPass || this._thisType == FilterType.BandStop)
                        {
                            if (Math.Abs(Math.Min(this.Cursor1, this.Cursor2) - this._thisCutOff) > 0.001)
                            {
                                this._thisCutOff = Math.Round(Math.Min(this.Cursor1, this.Cursor2), 4);
                            }
                            if (Math.Abs(Math.Abs(this.Cursor1 - this.Cursor2) - this._thisBandwidth) > 0.001)
                            {
                                this._thisBandwidth = Math.Round(Math.Abs(this.Cursor1 - this.Cursor2), 4);
                            }
                        }
                        else
                        {
                            // Non-band types take the cut-off from Cursor1 alone, rounded to 4
                            // decimals.
                            if (Math.Abs(this.Cursor1 - this._thisCutOff) > 0.001)
                            {
                                this._thisCutOff = Math.Round(this.Cursor1, 4);
                            }
                        }

                        OnCursor1Changed();
                    }
                }
            }
        }
        protected internal virtual bool OnCursor1Validating(double value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (Cursor1Validating != null) Cursor1Validating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> Cursor1Validating;

        protected internal virtual void OnBeforeCursor1Changed()
        {
            RaisePropertyChanging("Cursor1");
        }
        public event EventHandler Cursor1Changed;
        protected internal virtual void OnCursor1Changed()
        {
            // Calculate runs before the events here, unlike the other properties, so
            // Cursor1Changed handlers already see the new coefficients.
            Calculate();
            if (Cursor1Changed != null) Cursor1Changed(this, EventArgs.Empty);
            RaisePropertyChanged("Cursor1", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Filter")]
        [Browsable(false)]
        [XmlIgnore]
        public double Cursor2
        {
            get
            {
                return this._thisCursor2;
            }
            set
            {
                if (this._thisCursor2 != value)
                {
                    if (OnCursor2Validating(value))
                    {
                        double oldValue = this._thisCursor2;
                        OnBeforeCursor2Changed();
                        if (value <= 0)
                        {
                            this._thisCursor2 = 0.1;
                            if (this._thisCursor1 <= this._thisCursor2)
                            {
                                // Mirror of Cursor1: a non-positive position becomes 0.1 Hz, or
                                // half of Cursor1 when Cursor1 is at or below 0.1.
                                this._thisCursor2 = this._thisCursor1 / 2.0;
                            }
                        }
                        else if (value >= this.SampleRate / 2.0)
                        {
                            this._thisCursor2 = this.SampleRate / 2.0 - 0.1;
                            if(this._thisCursor1 >= this._thisCursor2)
                            {
                                // Places Cursor2 halfway between Cursor1 and fs/2 when Cursor1
                                // already occupies the spot just below Nyquist.
                                this._thisCursor2 = this._thisCursor1 + (this.SampleRate / 2.0 - this._thisCursor1) / 2.0;
                            }
                        }
                        else if (this._thisCursor1 == value)
                        {
                            // To step away from Cursor1 near Nyquist, this adds half of the
                            // distance from the current cut-off (not Cursor1) to fs/2. Otherwise
                            // the cursor moves 0.1 Hz above.
                            if (this._thisCursor1 >= this._thisSampleRate / 2.0 - 0.2)
                            {
                                this._thisCursor2 = this._thisCursor1 + (this._thisSampleRate / 2.0 - this._thisCutOff) / 2.0;
                            }
                            else
                            {
                                this._thisCursor2 = value + 0.1;
                            }
                        }
                        else
                        {
                            this._thisCursor2 = value;
                        }

                        // Unlike Cursor1, this sync runs for every filter type, so moving Cursor2
                        // sets cut-off to the lower cursor and bandwidth to their distance even
                        // for low-pass and high-pass.
                        if (Math.Abs(Math.Min(this.Cursor1, this.Cursor2) - this._thisCutOff) > 0.001)
                        {
                            this._thisCutOff = Math.Round(Math.Min(this.Cursor1, this.Cursor2), 4);
                        }
                        if (Math.Abs(Math.Abs(this.Cursor1 - this.Cursor2) - this._thisBandwidth) > 0.001)
                        {
                            this._thisBandwidth = Math.Round(Math.Abs(this.Cursor1 - this.Cursor2), 4);
                        }
                        OnCursor2Changed();
                    }
                }
            }
        }
        protected internal virtual bool OnCursor2Validating(double value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (Cursor2Validating != null) Cursor2Validating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> Cursor2Validating;

        protected internal virtual void OnBeforeCursor2Changed()
        {
            RaisePropertyChanging("Cursor2");
        }
        public event EventHandler Cursor2Changed;
        protected internal virtual void OnCursor2Changed()
        {
            // Recomputes before raising Cursor2Changed, as Cursor1 does.
            Calculate();
            if (Cursor2Changed != null) Cursor2Changed(this, EventArgs.Empty);
            RaisePropertyChanged("Cursor2", true);
        }
        /// <summary>
        /// berechneter Zählerpolynom (Z-Transformation) des IIR-Filters
        /// readonly!
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public double[] NumCoeffB
        {
            // Calculate writes the backing field directly, so a recompute never raises
            // NumCoeffBChanged; only an explicit assignment through this setter does.
            get
            {
                return this._thisNumCoeffB;
            }
            set
            {
                // Compares references, so assigning a different array with the same contents still
                // counts as a change. The changing notification is skipped while the field is
                // still null.
                if (this._thisNumCoeffB != value)
                {
                    if (OnNumCoeffBValidating(value))
                    {
                        if (this._thisNumCoeffB != null) OnBeforeNumCoeffBChanged();
                        this._thisNumCoeffB = value;
                        OnNumCoeffBChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Same veto pattern as the other properties; the handler receives the whole array.
        /// </summary>
        protected internal virtual bool OnNumCoeffBValidating(double[] value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (NumCoeffBValidating != null) NumCoeffBValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> NumCoeffBValidating;

        protected internal virtual void OnBeforeNumCoeffBChanged()
        {
            RaisePropertyChanging("NumCoeffB");
        }
        public event EventHandler NumCoeffBChanged;
        protected internal virtual void OnNumCoeffBChanged()
        {
            if (NumCoeffBChanged != null) NumCoeffBChanged(this, EventArgs.Empty);
            RaisePropertyChanged("NumCoeffB", true);
        }
        /// <summary>berechneter Nennerpolynom (Z-Transformation) des IIR-Filters 
        /// readonly!
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public double[] DenCoeffA
        {
            // Calculate writes the backing field directly, so a recompute never raises
            // DenCoeffAChanged; only an explicit assignment through this setter does.
            get
            {
                return this._thisDenCoeffA;
            }
            set
            {
                // Same reference comparison and null-skip rule as NumCoeffB.
                if (this._thisDenCoeffA != value)
                {
                    if (OnDenCoeffAValidating(value))
                    {
                        if (this._thisDenCoeffA != null) OnBeforeDenCoeffAChanged();
                        this._thisDenCoeffA = value;
                        OnDenCoeffAChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnDenCoeffAValidating(double[] value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (DenCoeffAValidating != null) DenCoeffAValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> DenCoeffAValidating;

        protected internal virtual void OnBeforeDenCoeffAChanged()
        {
            RaisePropertyChanging("DenCoeffA");
        }
        public event EventHandler DenCoeffAChanged;
        protected internal virtual void OnDenCoeffAChanged()
        {
            if (DenCoeffAChanged != null) DenCoeffAChanged(this, EventArgs.Empty);
            RaisePropertyChanged("DenCoeffA", true);
        }
        /// <summary>berechnete Koeffizienten in SOS-Form des IIR-Filters
        /// readonly!
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public double[] CoeffSos
        {
            // Calculate writes the backing field directly, so a recompute never raises
            // CoeffSosChanged; only an explicit assignment through this setter does.
            get
            {
                return this._thisCoeffSos;
            }
            set
            {
                // Same reference comparison and null-skip rule as NumCoeffB.
                if (this._thisCoeffSos != value)
                {
                    if (OnCoeffSosValidating(value))
                    {
                        if (this._thisCoeffSos != null) OnBeforeCoeffSosChanged();
                        this._thisCoeffSos = value;
                        OnCoeffSosChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnCoeffSosValidating(double[] value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (CoeffSosValidating != null) CoeffSosValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> CoeffSosValidating;

        protected internal virtual void OnBeforeCoeffSosChanged()
        {
            RaisePropertyChanging("CoeffSos");
        }
        public event EventHandler CoeffSosChanged;
        protected internal virtual void OnCoeffSosChanged()
        {
            if (CoeffSosChanged != null) CoeffSosChanged(this, EventArgs.Empty);
            RaisePropertyChanged("CoeffSos", true);
        }

        /// <summary>
        /// Decides whether the PLC text methods fill in the oversample and channel counts; it has
        /// no effect on the coefficients.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("PLC")]
        [Browsable(false)]
        public bool EnablePLCOptions
        {
            get { return _thisEnablePLCOptions; }
            set
            {
                if (_thisEnablePLCOptions != value)
                {
                    if (OnEnablePLCOptionsValidating(value))
                    {
                        bool oldValue = _thisEnablePLCOptions;
                        OnBeforeEnablePLCOptionsChanged();
                        _thisEnablePLCOptions = value;
                        OnEnablePLCOptionsChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnEnablePLCOptionsValidating(bool value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (EnablePLCOptionsValidating != null) EnablePLCOptionsValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> EnablePLCOptionsValidating;

        protected internal virtual void OnBeforeEnablePLCOptionsChanged()
        {
            RaisePropertyChanging("EnablePLCOptions");
        }
        public event EventHandler EnablePLCOptionsChanged;
        protected internal virtual void OnEnablePLCOptionsChanged()
        {
            if (EnablePLCOptionsChanged != null) EnablePLCOptionsChanged(this, EventArgs.Empty);
            RaisePropertyChanged("EnablePLCOptions", true);
        }

        /// <summary>
        /// Any integer is accepted unchanged; the value is only printed into PLC initializer text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("PLC")]
        [Browsable(false)]
        public int Oversamples
        {
            get
            {
                return this._thisOversamples;
            }
            set
            {
                if (this._thisOversamples != value)
                {
                    if (OnOversamplesValidating(value))
                    {
                        int oldValue = this._thisOversamples;
                        OnBeforeOversamplesChanged();
                        this._thisOversamples = value;
                        OnOversamplesChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnOversamplesValidating(int value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (OversamplesValidating != null) OversamplesValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> OversamplesValidating;

        protected internal virtual void OnBeforeOversamplesChanged()
        {
            RaisePropertyChanging("Oversamples");
        }
        public event EventHandler OversamplesChanged;
        protected internal virtual void OnOversamplesChanged()
        {
            if (OversamplesChanged != null) OversamplesChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Oversamples", true);
        }

        /// <summary>
        /// Any integer is accepted unchanged; the value is only printed into PLC initializer text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("PLC")]
        [Browsable(false)]
        public int Channels
        {
            get
            {
                return this._thisChannels;
            }
            set
            {
                if (this._thisChannels != value)
                {
                    if (OnChannelsValidating(value))
                    {
                        int oldValue = this._thisChannels;
                        OnBeforeChannelsChanged();
                        this._thisChannels = value;
                        OnChannelsChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnChannelsValidating(int value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (ChannelsValidating != null) ChannelsValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> ChannelsValidating;

        protected internal virtual void OnBeforeChannelsChanged()
        {
            RaisePropertyChanging("Channels");
        }
        public event EventHandler ChannelsChanged;
        protected internal virtual void OnChannelsChanged()
        {
            if (ChannelsChanged != null) ChannelsChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Channels", true);
        }

        /// <summary>
        /// Stored and copied without any effect on coefficient calculation or PLC text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Terminal")]
        [Browsable(false)]
        public bool EnableTerminalOptions
        {
            get { return _thisEnableTerminalOptions; }
            set
            {
                if (_thisEnableTerminalOptions != value)
                {
                    if (OnEnableTerminalOptionsValidating(value))
                    {
                        bool oldValue = _thisEnableTerminalOptions;
                        OnBeforeEnableTerminalOptionsChanged();
                        _thisEnableTerminalOptions = value;
                        OnEnableTerminalOptionsChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnEnableTerminalOptionsValidating(bool value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (EnableTerminalOptionsValidating != null) EnableTerminalOptionsValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> EnableTerminalOptionsValidating;

        protected internal virtual void OnBeforeEnableTerminalOptionsChanged()
        {
            RaisePropertyChanging("EnableTerminalOptions");
        }
        public event EventHandler EnableTerminalOptionsChanged;
        protected internal virtual void OnEnableTerminalOptionsChanged()
        {
            if (EnableTerminalOptionsChanged != null) EnableTerminalOptionsChanged(this, EventArgs.Empty);
            RaisePropertyChanged("EnableTerminalOptions", true);
        }

        /// <summary>
        /// Visible in the grid under Terminal. Within this class it is only stored and copied by
        /// _SetCopy.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Terminal")]
        public int TerminalChannel
        {
            get { return _terminalChannel; }
            set
            {
                if (_terminalChannel != value)
                {
                    if (OnTerminalChannelValidating(value))
                    {
                        int oldValue = _terminalChannel;
                        OnBeforeTerminalChannelChanged();
                        _terminalChannel = value;
                        OnTerminalChannelChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnTerminalChannelValidating(int value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (TerminalChannelValidating != null) TerminalChannelValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> TerminalChannelValidating;

        protected internal virtual void OnBeforeTerminalChannelChanged()
        {
            RaisePropertyChanging("TerminalChannel");
        }
        public event EventHandler TerminalChannelChanged;
        protected internal virtual void OnTerminalChannelChanged()
        {
            if (TerminalChannelChanged != null) TerminalChannelChanged(this, EventArgs.Empty);
            RaisePropertyChanged("TerminalChannel", true);
        }

        /// <summary>
        /// Visible in the grid under Terminal. Within this class it is only stored and copied by
        /// _SetCopy.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Terminal")]
        public int TerminalFilter
        {
            get { return _terminalFilter; }
            set
            {
                if (_terminalFilter != value)
                {
                    if (OnTerminalFilterValidating(value))
                    {
                        int oldValue = _terminalFilter;
                        OnBeforeTerminalFilterChanged();
                        _terminalFilter = value;
                        OnTerminalFilterChanged();
                    }
                }
            }
        }

        protected internal virtual bool OnTerminalFilterValidating(int value)
        {
            var args = new ValidatingEventArgs(value) { Cancel = false };
            if (TerminalFilterValidating != null) TerminalFilterValidating(this, args);

            return args.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> TerminalFilterValidating;

        protected internal virtual void OnBeforeTerminalFilterChanged()
        {
            RaisePropertyChanging("TerminalFilter");
        }
        public event EventHandler TerminalFilterChanged;
        protected internal virtual void OnTerminalFilterChanged()
        {
            if (TerminalFilterChanged != null) TerminalFilterChanged(this, EventArgs.Empty);
            RaisePropertyChanged("TerminalFilter", true);
        }

        #endregion

        /// <summary>
        /// Central recompute, called by almost every filter setter and by the constructors. It
        /// rebuilds _stBiquads, the A, B and SOS arrays (except for None) and TotalBiquad_Float
        /// from the current fields.
        /// </summary>
        protected internal override void Calculate()
        {
            // clear all biquad and tell check via getInfos method
            this.ClearAndGetInfos();

            // Calculation only when filter type is not None
            if (FilterType != Measurement.FilterDesigner.FilterType.None)
            {
                ClrFilterCoeff gs = new ClrFilterCoeff();
                // Enum values are passed as unsigned numbers, so their numeric values must match
                // the order ClrFilterCoeff expects. Cut-off, rate, bandwidth and ripple go in as
                // Hz and dB.
                gs.calcCoeff((uint)this._thisFilter, (uint)this._thisOrder, this._thisCutOff, this._thisSampleRate, (uint)this._thisType, this._thisBandwidth, this._thisPassBandRipple);

                double[] rTotalBiquad;
                // A flat array of sections, seven values each: gain G, then b0, b1, b2, a0, a1,
                // a2.
                rTotalBiquad = gs.getTotolBiquad();
                this._thisDenCoeffA = gs.GetVecA();
                this._thisNumCoeffB = gs.GetVecB();
                this._thisCoeffSos = gs.GetSOS();

                // Integer division drops any trailing values that do not fill a complete section.
                // Example: 14 values give two biquads, the second read from indices 7 to 13.
                for (int i = 0; i < rTotalBiquad.Length / 7; i++)
                {
                    Biquad tmpBiquad;
                    tmpBiquad.G = rTotalBiquad[0 + i * 7];
                    tmpBiquad.b0 = rTotalBiquad[1 + i * 7];
                    tmpBiquad.b1 = rTotalBiquad[2 + i * 7];
                    tmpBiquad.b2 = rTotalBiquad[3 + i * 7];
                    tmpBiquad.a0 = rTotalBiquad[4 + i * 7];
                    tmpBiquad.a1 = rTotalBiquad[5 + i * 7];
                    tmpBiquad.a2 = rTotalBiquad[6 + i * 7];
                    _stBiquads.Add(tmpBiquad);
                }
            }
            else // Type == None
            {
                // maximumn transmission magnitude for pass-through filter
                Biquad pBiquad;
                // Unity gain with b0 = a0 = 1 and everything else 0 passes the input straight
                // through (y = x). The A, B and SOS arrays are left untouched in this branch.
                pBiquad.G = 1.0;
                pBiquad.b0 = 1.0;
                pBiquad.b1 = 0;
                pBiquad.b2 = 0;
                pBiquad.a0 = 1.0;
                pBiquad.a1 = 0;
                pBiquad.a2 = 0; 
                _stBiquads.Add(pBiquad);
            }
            // Set TotalBiquad_Float
            this.TotalBiquad_Float = TotalCoeffs(_stBiquads);
        }
        
        /// <summary>
        /// For FixedPoint32Bit the biquads are converted to fixed point and back, so the stored
        /// doubles already carry the fixed-point rounding the target will use. FloatingPoint64Bit
        /// copies plain doubles. Any other Precision leaves the result null.
        /// </summary>
        private double[] TotalCoeffs(List<Biquad> lBiquad)
        {
            double[] retData = null;

            // convert to biquad format when precision is fixed point
            if (this.Precision == EPrecision.FixedPoint32Bit)
            {
                retData = FixedPoint.FixedToFloat(FixedPoint.BiquadListToFixedPtArray(lBiquad));
            }
            else if (this.Precision == EPrecision.FloatingPoint64Bit)
            {
                retData = FixedPoint.BiquadListToDoubleArray(lBiquad);
            }
            return retData;
        }

        /// <summary>
        /// Must run before sections are added, or sections from earlier recomputes would accumulate
        /// in the list.
        /// </summary>
        private void ClearAndGetInfos()
        {
            //clear mirror biquad array
            this._stBiquads.Clear();
        }

        /// <summary>
        /// Public entry point to the recompute, since Calculate itself is not public.
        /// </summary>
        public void updateTotalCoeff()
        {
            this.Calculate();
        }

        /// <summary>
        /// Copies the filter fields straight into the backing fields, without validating events,
        /// undo commands or Calculate. Cursor positions and the coefficient arrays are not copied
        /// and stay as they were until the next recompute.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            // When the source is some other MeasurementMemberBase, only the base part is copied.
            FilterDesignerFilterSet toSetCopy = org as FilterDesignerFilterSet;
            if (toSetCopy != null)
            {
                this._thisFilter = toSetCopy._thisFilter;
                this._thisType = toSetCopy.FilterType;
                this._thisOrder = toSetCopy.Order;
                this._thisSampleRate = toSetCopy.SampleRate;
                this._thisCutOff = toSetCopy.CutOff; 
                this._thisBandwidth = toSetCopy.Bandwidth;
                this._thisPassBandRipple = toSetCopy.PassBandRipple;
                this._ePrecision = toSetCopy.Precision;
                this._thisEnablePLCOptions = toSetCopy.EnablePLCOptions;
                this._thisChannels = toSetCopy.Channels;
                this._thisOversamples = toSetCopy.Oversamples;
                this._thisEnableTerminalOptions = toSetCopy.EnableTerminalOptions;
                this._terminalChannel = toSetCopy.TerminalChannel;
                this._terminalFilter = toSetCopy.TerminalFilter;
                this._thisCursorVisibility = toSetCopy.CursorVisibility;
            }
        }

        #region Getting of PLC code

        public string GetCoeffAForPLC()
        {
            // Builds the type and initializer part of a PLC array declaration, with the variable
            // name left for the caller to prepend. Numbers use en-US formatting so the decimal
            // separator is always a dot. Example: {1, -0.5} gives "\t: ARRAY [1..2] OF LREAL :=
            // [1, -0.5]".
            return "\t: ARRAY [1.." + this.DenCoeffA.Length + "] OF LREAL := [" + String.Join(", ", this.DenCoeffA.Select(x => x.ToString(new CultureInfo("en-US")))) + "]";
        }

        public string GetCoeffBForPLC()
        {
            // Same layout as GetCoeffAForPLC, filled from the numerator array.
            return "\t: ARRAY [1.." + this.NumCoeffB.Length + "] OF LREAL := [" + String.Join(", ", this.NumCoeffB.Select(x => x.ToString(new CultureInfo("en-US")))) + "]";
        }

        /// <summary>
        /// Emits a two-dimensional PLC array with six values per SOS section, a layout separate
        /// from the seven-value biquad list. An empty array or one whose length is not a multiple
        /// of six yields an empty string.
        /// </summary>
        public string GetCoeffSosForPLC()
        {
            string ret = "";
            List<List<double>> biquad = new List<List<double>>();

            if (this.CoeffSos.Length % 6 == 0 && this.CoeffSos.Length != 0)
            {

                // Example: 12 SOS values give count = 2 and the text "ARRAY [1..2] OF ARRAY [1..6]
                // OF LREAL := [" followed by two bracketed rows.
                int count = this.CoeffSos.Length / 6;
                for (int i = 0; i < count; i++)
                {
                    double[] biquadDouble = new double[6];
                    biquadDouble[0] = this.CoeffSos[i * 6 + 0];
                    biquadDouble[1] = this.CoeffSos[i * 6 + 1];
                    biquadDouble[2] = this.CoeffSos[i * 6 + 2];
                    biquadDouble[3] = this.CoeffSos[i * 6 + 3];
                    biquadDouble[4] = this.CoeffSos[i * 6 + 4];
                    biquadDouble[5] = this.CoeffSos[i * 6 + 5];
                    biquad.Add(biquadDouble.ToList());
                }

                List<string> lBiquad = new List<string>();
                string seg = "";
                for (int i = 0; i < biquad.Count; i++ )
                {
                    seg += "\t\t\t[" + String.Join(", ", biquad[i].Select(x => x.ToString(new CultureInfo("en-US")))) + "]";
                    // Rows are separated by a comma and newline, with none after the last row, so
                    // the closing bracket follows it directly.
                    if (i < biquad.Count - 1)
                    {
                        seg += ",\n";
                    }
                }
                ret = "\t: ARRAY [1.." + count + "] OF ARRAY [1..6] OF LREAL := [\n" + seg + "]";
            }
            return ret;
        }

        /// <summary>
        /// Returns the initializer text for a function block instance: oversample and channel
        /// counts plus ADR and SIZEOF of the PLC variable named by arraySos.
        /// </summary>
        public string CopyIIRSosForPLC(string arraySos)
        {
            string ret = "";

            if (this.EnablePLCOptions)
            {
                ret =
                    " := \n\t\t\t\t\t\t(\n\t\t\t\t\t\t\t nOversamples := " + this.Oversamples.ToString() +
                    ",\n\t\t\t\t\t\t\t nChannels := " + this.Channels.ToString() +
                    ",\n\t\t\t\t\t\t\t pCoefficientArrayAdr_Sos := ADR(" + arraySos +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_Sos := SIZEOF(" + arraySos +
                    ")\n\t\t\t\t\t\t)";
            }
            else
            {
                // Without PLC options, the nOversamples and nChannels assignments are written with
                // nothing after ":=".
                ret =
                    " := \n\t\t\t\t\t\t(\n\t\t\t\t\t\t\t nOversamples := " +
                    ",\n\t\t\t\t\t\t\t nChannels := " +
                    ",\n\t\t\t\t\t\t\t pCoefficientArrayAdr_Sos := ADR(" + arraySos +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_Sos := SIZEOF(" + arraySos +
                    ")\n\t\t\t\t\t\t)";
            }
            return ret;
        }

        /// <summary>
        /// Same structure as CopyIIRSosForPLC, but it references separate A and B coefficient
        /// arrays by their PLC variable names.
        /// </summary>
        public string CopyIIRCoeffForPLC(string arrayA, string arrayB)
        {
            string ret = "";

            if (this.EnablePLCOptions)
            {
                ret =
                    " := \n\t\t\t\t\t\t(\n\t\t\t\t\t\t\t nOversamples := " + this.Oversamples.ToString() +
                    ",\n\t\t\t\t\t\t\t nChannels := " + this.Channels.ToString() +
                    ",\n\t\t\t\t\t\t\t pCoefficientArrayAdr_A := ADR(" + arrayA +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_A := SIZEOF(" + arrayA +
                    "),\n\t\t\t\t\t\t\t pCoefficientArrayAdr_B := ADR(" + arrayB +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_B := SIZEOF(" + arrayB +
                    ")\n\t\t\t\t\t\t)";
            }
            else
            {
                // Without PLC options, the nOversamples and nChannels assignments are written with
                // nothing after ":=".
                ret =
                    " := \n\t\t\t\t\t\t(\n\t\t\t\t\t\t\t nOversamples := " +
                    ",\n\t\t\t\t\t\t\t nChannels := " +
                    ",\n\t\t\t\t\t\t\t pCoefficientArrayAdr_A := ADR(" + arrayA +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_A := SIZEOF(" + arrayA +
                    "),\n\t\t\t\t\t\t\t pCoefficientArrayAdr_B := ADR(" + arrayB +
                    "),\n\t\t\t\t\t\t\t nCoefficientArraySize_B := SIZEOF(" + arrayB +
                    ")\n\t\t\t\t\t\t)";
            }
            return ret;
        }

        /// <summary>
        /// Builds an initializer that describes the filter by its specification instead of its
        /// coefficients. Enum members are written as E_FTR_Name.e&lt;name&gt; and
        /// E_FTR_Type.e&lt;type&gt;, for example eButterworth and eLowPass, so these names must
        /// match the PLC enums.
        /// </summary>
        public string CopyIIRSpecForPLC()
        {
            string ret = "";
            CultureInfo ci = new CultureInfo("en-US");
            string tmp = " := \n\t\t\t\t\t\t(\n\t\t\t\t\t\t\t eFilterName := E_FTR_Name.e" + this.FilterName.ToString() +
                ",\n\t\t\t\t\t\t\t eFilterType := E_FTR_Type.e" + this.FilterType.ToString() +
                ",\n\t\t\t\t\t\t\t nFilterOrder := " + Order.ToString() +
                ",\n\t\t\t\t\t\t\t fCutoff := " + CutOff.ToString(ci) +
                ",\n\t\t\t\t\t\t\t fSamplingRate := " + SampleRate.ToString(ci);
            // ret first holds only the oversample and channel tail; the branches below insert it
            // after the optional bandwidth and ripple fields.
            if (this.EnablePLCOptions)
            {
                ret = ",\n\t\t\t\t\t\t\t nOversamples := " + this.Oversamples.ToString() +
                    ",\n\t\t\t\t\t\t\t nChannels := " + this.Channels.ToString();
            }
            else
            {
                ret = ",\n\t\t\t\t\t\t\t nOversamples := " +
                    ",\n\t\t\t\t\t\t\t nChannels := ";
            }

            // Band types add fBandwidth and Chebyshev adds fPassBandRipple, which mirrors which
            // properties the grid makes editable.
            if (this.FilterType == Measurement.FilterDesigner.FilterType.BandPass || this.FilterType == Measurement.FilterDesigner.FilterType.BandStop)
            {
                if (this.FilterName == Measurement.FilterDesigner.FilterName.Chebyshev)
                {
                    ret = tmp + ",\n\t\t\t\t\t\t\t fBandwidth := " + Bandwidth.ToString(ci) +
                        ",\n\t\t\t\t\t\t\t fPassBandRipple := " + PassBandRipple.ToString(ci) + ret +
                        "\n\t\t\t\t\t\t )";
                }
                else
                {
                    ret = tmp + ",\n\t\t\t\t\t\t\t fBandwidth := " + Bandwidth.ToString(ci) + ret +
                        "\n\t\t\t\t\t\t )";
                }
            }
            else
            {
                if (this.FilterName == Measurement.FilterDesigner.FilterName.Chebyshev)
                {
                    ret = tmp + ",\n\t\t\t\t\t\t\t fPassBandRipple := " + PassBandRipple.ToString(ci) + ret +
                        "\n\t\t\t\t\t\t )";
                }
                else
                {
                    ret = tmp + ret + "\n\t\t\t\t\t\t )";
                }
            }
            return ret;
        }
        #endregion

        #region TC3 functionality

        /// <summary>
        /// Writes to each target in turn. Unlike the single-target overload, the result is true
        /// when at least one write returned false. An exception from a target is sent to
        /// Errorhandler and does not set the result.
        /// </summary>
        public bool WriteDownFilerCoefficients(List<Filterbench> target, bool saveEEPROM)
        {
            bool retval = false;
            foreach (Filterbench ft in target)
            {
                try
                {
                    if (!(this.WriteDownFilerCoefficients(ft, saveEEPROM)))
                    {
                        retval = true;
                    }
                }
                catch (Exception ex)
                {
                    this.Errorhandler(ex);
                }
            }
            return retval;
        }

        /// <summary>
        /// Each target gets its own CoEClass built from its AmsNetId and AmsPort. The list returned
        /// holds one exception message per failed target, so an empty list means every removal
        /// succeeded.
        /// </summary>
        public List<string> RemoveFilter(List<Filterbench> target, bool saveEEPROM)
        {
            List<string> retval = new List<string>();
            foreach (Filterbench ft in target)
            {
                try
                {
                    CoEClass coe = new CoEClass(ft.AmsNetId, ft.AmsPort);
                    coe.removeFilterFromFilterbench(ft, saveEEPROM);
                    this.RaiseMessage("Filter has been successful removed for " + ft.BenchPath, Measurement.ProjectBase.MessageEventArgs.MessageType.Success);
                }
                catch (Exception ex)
                {
                    retval.Add(ex.Message);
                    this.Errorhandler(ex);
                }
            }
            return retval;
        }

        /// <summary>
        /// Write down filter coefficients to target
        /// </summary>
        /// <param name="target">targetStructure</param>
        /// <returns>true = all is okay</returns>
        public bool WriteDownFilerCoefficients(Filterbench target, bool saveEEPROM)
        {
            // Always takes the fixed-point view of TotalBiquad_Float, whatever the Precision
            // setting.
            int[] precisionMask = this.TotalBiquad_fixedpt;
            string userDefined;

            //create userDefined information for the cycletime measurement
            userDefined = this.ImpulseResponse.ToString() + ";" + this.FilterName.ToString() + ";" + this.FilterType.ToString() + ";" + this.Order.ToString() + ";" + this.SampleRate.ToString() + ";" + this.CutOff.ToString() + ";" + this.Bandwidth.ToString() + ";" + this.PassBandRipple.ToString() + ";" + System.DateTime.Now.ToString();

            try
            {
                //construct Class
                CoEClass coe = new CoEClass(target.AmsNetId, target.AmsPort);

                // A zero-filled buffer of FIRmaxCoeff entries; the coefficients fill its start and
                // the rest stay 0.
                int[] targetPrecisionMask = new int[target.FIRmaxCoeff];

                //check samplingrate
                if (target.FilterNo == 1 && target.SamplingRate != this.SampleRate)
                {
                    throw new Exception("Sampling rate must be " + target.SamplingRate + " Hz for " + target.BenchPath);
                }

                //check precision
                if (target.CharacteristicFlags != (int)this.Precision)
                {
                    throw new Exception("Precision must be " + ((EPrecision)target.CharacteristicFlags).ToString() + " for " + target.BenchPath);
                }

                //Write filter
                if (precisionMask.Length <= target.IIRmaxCoeff)
                {
                    //copy existing values to target vector
                    Array.Copy(precisionMask, targetPrecisionMask, precisionMask.Length);
                    // The size check above uses IIRmaxCoeff. Any failure inside the write is
                    // caught below and turned into false.
                    coe.writeCoefFromFilterbench(target, targetPrecisionMask, userDefined, saveEEPROM);
                }
                else
                {
                    //filter too big for target
                    throw new Exception("Filter order is too high for the terminal " + target.BenchPath);
                }
                this.RaiseMessage("Successful transfer for " + target.BenchPath, Measurement.ProjectBase.MessageEventArgs.MessageType.Success);

                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including the rate, precision and size checks thrown above, is
                // reported through Errorhandler and returns false.
                this.Errorhandler(ex);
                return false;
            }
        }

        /// <summary>
        /// Lets other code report an exception through this set's error handler.
        /// </summary>
        internal virtual void HandleExternalError(Exception err)
        {
            this.Errorhandler(err);
        }

        /// <summary>
        /// Lets other code raise a message through this set's messaging.
        /// </summary>
        internal virtual void HandleExternalMessage(String message, MessageEventArgs.MessageType type)
        {
            this.RaiseMessage(message, type);
        }

        #endregion
    }
}
