namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;

    /// <summary>
    /// A condition that holds while the value lies in an area: above a lower limit and below an
    /// upper limit, each compared with its own operator. The limits are given in the scaled unit
    /// of the reference interpreter and compared with the raw values.
    /// </summary>
    public class AreaCondition : Condition
    {
        /// <summary>
        /// Until the limits are set, the defaults give the area 0 ≤ value ≤ 1.
        /// </summary>
        private double _LowerLimit;
        private double _UpperLimit = 1;
        private CompareOperators _LowerOperator = CompareOperators.BiggerOrEqual;
        private CompareOperators _UpperOperator = CompareOperators.SmallerOrEqual;
        /// <summary>
        /// These hold the limits and operators in raw units. CalculateInternalLimits fills them,
        /// CompareInternal reads them, and _SetCopy does not copy them.
        /// </summary>
        private double internalLower, internalUpper;
        private CompareOperators internalLowerOperator, internalUpperOperator;

        public AreaCondition()
        {
        }

        public AreaCondition(AreaCondition org)
            : base(org)
        {
        }

        [ResourceDisplayName("AreaCondition.LowerLimit", null)]
        [ResourceDescription("AreaCondition.LowerLimit", null)]
        [ResourceCategory("DynamicStyle", null)]
        public double LowerLimit
        {
            get { return _LowerLimit; }
            // An equal value skips Change entirely. The field is only written through the callback
            // handed to Change.
            set { if (_LowerLimit != value) Change(nameof(LowerLimit), _LowerLimit, value, v => Apply(nameof(LowerLimit), () => _LowerLimit = v)); }
        }

        [ResourceDisplayName("AreaCondition.LowerOperator", null)]
        [ResourceDescription("AreaCondition.LowerOperator", null)]
        [ResourceCategory("DynamicStyle", null)]
        [TypeConverter(typeof(AreaLowerLimitCompareOperatorConverter))]
        public CompareOperators LowerOperator
        {
            get { return _LowerOperator; }
            set { if (_LowerOperator != value) Change(nameof(LowerOperator), _LowerOperator, value, v => Apply(nameof(LowerOperator), () => _LowerOperator = v)); }
        }

        [ResourceDisplayName("AreaCondition.UpperLimit", null)]
        [ResourceDescription("AreaCondition.UpperLimit", null)]
        [ResourceCategory("DynamicStyle", null)]
        public double UpperLimit
        {
            get { return _UpperLimit; }
            set { if (_UpperLimit != value) Change(nameof(UpperLimit), _UpperLimit, value, v => Apply(nameof(UpperLimit), () => _UpperLimit = v)); }
        }

        [ResourceDisplayName("AreaCondition.UpperOperator", null)]
        [ResourceDescription("AreaCondition.UpperOperator", null)]
        [ResourceCategory("DynamicStyle", null)]
        [TypeConverter(typeof(AreaUpperLimitCompareOperatorConverter))]
        public CompareOperators UpperOperator
        {
            get { return _UpperOperator; }
            set { if (_UpperOperator != value) Change(nameof(UpperOperator), _UpperOperator, value, v => Apply(nameof(UpperOperator), () => _UpperOperator = v)); }
        }

        /// <summary>
        /// Order matters here. The changing event fires before the field is written, and the
        /// changed event fires after the display refresh.
        /// </summary>
        private void Apply(string property, Action assign)
        {
            RaisePropertyChanging(property);
            assign();
            RaiseRefreshDisplay();
            RaisePropertyChanged(property, true);
        }

        /// <summary>
        /// This maps the scaled limits back to raw values. With offset 10 and scale 2, a lower
        /// limit of 14 becomes (14 - 10) / 2 = 2.
        /// </summary>
        protected override void CalculateInternalLimits()
        {
            var interpreter = ReferenceAcquisitionInterpreter;
            if (interpreter != null)
            {
                internalLower = (LowerLimit - interpreter.OffsetResult) / interpreter.ScaleResult;
                internalUpper = (UpperLimit - interpreter.OffsetResult) / interpreter.ScaleResult;
                // A negative scale turns the area around: the limits swap and so do their operators.
                if (interpreter.ScaleResult < 0)
                {
                    // With offset 0, scale -2 and limits 2 and 6, the raw limits are -1 and -3, so
                    // -3 becomes the lower limit and -1 the upper.
                    var lower = internalLower;
                    internalLower = internalUpper;
                    internalUpper = lower;
                    internalLowerOperator = SwitchDirection(UpperOperator);
                    internalUpperOperator = SwitchDirection(LowerOperator);
                    // Returning here keeps the switched operators from being overwritten by the
                    // plain assignment below.
                    return;
                }
            }
            else
            {
                // Without an interpreter, the limits are compared with the values as they stand.
                internalLower = LowerLimit;
                internalUpper = UpperLimit;
            }
            internalLowerOperator = LowerOperator;
            internalUpperOperator = UpperOperator;
        }

        protected override bool CompareInternal(double value)
        {
            // Both bounds must hold. If the lower test fails, the upper test is not evaluated.
            return Compare(value, internalLower, internalLowerOperator) && Compare(value, internalUpper, internalUpperOperator);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is AreaCondition source)
            {
                // The fields are written directly, so a copy records no Change and raises no
                // property events.
                _LowerLimit = source._LowerLimit;
                _UpperLimit = source._UpperLimit;
                _LowerOperator = source._LowerOperator;
                _UpperOperator = source._UpperOperator;
            }
        }
    }
}
