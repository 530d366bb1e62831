/*
 * Keeps a marker's fractional Position and Bandwidth on its parent axis in step with a related
 * value and bandwidth, and converts user-driven moves back into that value. Changes to
 * RelatedValue, AttachToAxis, RelatedBandwidth or UseLargeValue, a new parent, or the parent
 * axis's display range changing each run UpdatePosition. When attached, values map through the
 * axis display range; otherwise they are read as percent, with Position being value / 100. After a
 * mouse or keyboard move, the new Position is turned back into RelatedValue 250 ms later, and that
 * setter runs UpdatePosition again.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase {
    using System;
    using System.Threading.Tasks;

    public class AttachableMarker : Marker {
        /// <summary>
        /// Holds the pending delayed refresh; a new one starts only when none exists or the last
        /// has finished (completed, cancelled or faulted), so moves within one 250 ms window share
        /// a single refresh.
        /// </summary>
        private Task markerRefreshTask;

        private ValueRangeItem _RelatedValue = default(ValueRangeItem);

        private bool _AttachToAxis = false;

        private double _RelatedBandwidth = 0;

        private bool _UseLargeValue = false;

        /// <summary>
        /// Goes through the property so UpdatePosition runs, which does nothing unless the parent
        /// is an Axis.
        /// </summary>
        public AttachableMarker(bool useLargeRelatedValue) {
            this.UseLargeValue = useLargeRelatedValue;
        }

        public ValueRangeItem RelatedValue {
            get {
                return this._RelatedValue;
            }
            set {
                if (this._RelatedValue != value) {
                    this._RelatedValue = value;
                    this.OnRelatedValueChanged();
                }
            }
        }

        public event EventHandler RelatedValueChanged;

        private void OnRelatedValueChanged() {
            this.UpdatePosition();
            // UpdatePosition runs before the event, so handlers already see the recomputed
            // Position.
            this.RelatedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool AttachToAxis {
            get {
                return this._AttachToAxis;
            }
            set {
                if (this._AttachToAxis != value) {
                    this._AttachToAxis = value;
                    this.OnAttachToAxisChanged();
                }
            }
        }

        private void OnAttachToAxisChanged() {
            this.UpdatePosition();
        }

        public double RelatedBandwidth {
            get {
                return this._RelatedBandwidth;
            }
            set {
                if (this._RelatedBandwidth != value) {
                    this._RelatedBandwidth = value;
                    this.OnRelatedBandwidthChanged();
                }
            }
        }

        private void OnRelatedBandwidthChanged() {
            this.UpdatePosition();
        }

        public bool UseLargeValue {
            get {
                return this._UseLargeValue;
            }
            set {
                if (this._UseLargeValue != value) {
                    this._UseLargeValue = value;
                    this.OnUseLargeValueChanged();
                }
            }
        }

        private void OnUseLargeValueChanged() {
            this.UpdatePosition();
        }

        /// <summary>
        /// Unsubscribes from the outgoing axis so range changes there no longer move this marker.
        /// </summary>
        protected override void OnBeforeParentChanged() {
            base.OnBeforeParentChanged();
            Axis pconvertedParent = this.Parent as Axis;
            if (pconvertedParent != null) {
                pconvertedParent.DisplayRangeChanged -= this.PAxis_DisplayRangeChanged;
            }
        }

        protected override void OnParentChanged() {
            base.OnParentChanged();
            Axis pconvertedParent = this.Parent as Axis;
            if (pconvertedParent != null) {
                // Subscribes to the new axis, then recomputes at once for its current range.
                pconvertedParent.DisplayRangeChanged += this.PAxis_DisplayRangeChanged;
            }
            this.UpdatePosition();
        }

        protected internal override void OnPositionChanged() {
            base.OnPositionChanged();
            if (this.IsMouseClicked || this.IsKeyboardClicked) {
                // Out-of-range moves are clamped to 0..1 and return without scheduling a refresh.
                if (this.Position > 1) {
                    this.Position = 1;
                    return;
                } else if (this.Position < 0) {
                    this.Position = 0;
                    return;
                }
                // The refresh reads Position when it runs, so it picks up the latest move in the
                // window.
                if (this.markerRefreshTask == null || this.markerRefreshTask.Status >= TaskStatus.RanToCompletion) {
                    this.markerRefreshTask = Task.Delay(250).ContinueWith((t)=> {
                        this.RefershMarkerPosition();
                    });
                }
            }
        }

        private void PAxis_DisplayRangeChanged(object sender, EventArgs e) {
            this.UpdatePosition();
        }

        private void UpdatePosition() {
            Axis pconvertedParent = this.Parent as Axis;
            if (pconvertedParent != null) {
                _UpdatePosition_SetBandwidth(pconvertedParent);
                _UpdatePosition_SetPosition(pconvertedParent);
            }
        }

        private void _UpdatePosition_SetBandwidth(Axis pAxis) {
            // A bandwidth of zero or below collapses the band to 0.
            if (this.RelatedBandwidth <= 0) {
                this.Bandwidth = 0;
                return;
            }
            // Attached linear small values scale by the visible span, e.g. 5 over a span of 50
            // gives 0.1; all other cases treat the value as percent, so 5 gives 0.05.
            if (this.AttachToAxis && !pAxis.Logarithmic && !this.UseLargeValue) {
                this.Bandwidth = (float)(this.RelatedBandwidth / pAxis.DisplayRange.Difference.ExplicitDouble);
            } else {
                this.Bandwidth = (this.RelatedBandwidth / 100);
            }
        }

        private void _UpdatePosition_SetPosition(Axis pAxis) {
            // An empty display range falls back to the percent mapping.
            if (this.AttachToAxis && !pAxis.DisplayRange.Empty) {
                _UpdatePosition_SetAttachedPosition(pAxis);
            } else {
                this.Position = (this.RelatedValue.ExplicitDouble / 100);
            }
        }

        private void _UpdatePosition_SetAttachedPosition(Axis pAxis) {
            // A zero-width range pins the marker to 0 instead of dividing by zero.
            if (pAxis.DisplayRange.Difference.ExplicitDouble == 0) {
                this.Position = 0;
            } else {
                if (this.UseLargeValue) {
                    // Large values subtract as longs, e.g. value 1500, min 1000, span 2000 gives
                    // 0.25.
                    this.Position = ((this.RelatedValue.ExplicitLong - pAxis.DisplayRange.Min.ExplicitLong) / (double)pAxis.DisplayRange.Difference.ExplicitDouble);
                } else {
                    double _axisValue = this.RelatedValue.ExplicitDouble;
                    // On a logarithmic axis the range is compared in log10 units; zero becomes the
                    // fixed exponent -324 and negatives use their magnitude, e.g. 1000 becomes 3,
                    // which over min 0 and span 6 gives 0.5.
                    if (pAxis.Logarithmic) {
                        if (_axisValue == 0) {
                            _axisValue = -324;
                        } else {
                            if (_axisValue < 0) {
                                _axisValue *= -1;
                            }
                            _axisValue = Math.Log10(_axisValue);
                        }
                    }
                    this.Position = ((_axisValue - pAxis.DisplayRange.Min.ExplicitDouble) / (double)pAxis.DisplayRange.Difference.ExplicitDouble);
                }
            }
        }

        /// <summary>
        /// Inverse of _UpdatePosition_SetPosition; assigning RelatedValue here sends the value
        /// round through UpdatePosition.
        /// </summary>
        private void RefershMarkerPosition() {
            if (this.AttachToAxis) {
                Axis lpAxis = this.Parent as Axis;
                if (lpAxis != null) {
                    ValueRange lpAxisDisplayRange = lpAxis.DisplayRange;
                    // Only a positive span is converted; otherwise RelatedValue stays as it was.
                    if (lpAxisDisplayRange.Difference > 0L) {
                        if (this.UseLargeValue) {
                            // E.g. min 1000, span 2000, Position 0.25 gives 1500.
                            this.RelatedValue = new ValueRangeItem(lpAxisDisplayRange.Min.ExplicitDouble + (long)(lpAxisDisplayRange.Difference.ExplicitLong * this.Position));
                        } else {
                            double value = (lpAxisDisplayRange.Difference * this.Position) + lpAxisDisplayRange.Min.ExplicitDouble;
                            // Rounding happens before exponentiation, so on a log axis the
                            // exponent is rounded, e.g. 3.00004 becomes 3 and then 1000.
                            value = Math.Round(value, 4);
                            if (lpAxis.Logarithmic) {
                                value = Math.Pow(10, value);
                            }
                            this.RelatedValue = new ValueRangeItem(value);
                        }
                    }
                }
            } else {
                // Unattached markers store percent, e.g. Position 0.42 gives 42.
                this.RelatedValue = new ValueRangeItem(Position * 100);
            }
        }
    }
}
