/*
 * Common base for AMI and AMP drive-included order codes. Its factory methods choose the concrete
 * class by the "AMI81" prefix of the general code, and it provides the brake queries both classes
 * share.
 */
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// Subclasses own the placeholder layout; this class reads the brake parameter only by name, so
    /// the same code serves both layouts.
    /// </summary>
    public abstract class RotaryPmsmDriveIncludedOrderCode : OrderCode
    {
        #region Convenience Methods

        /// <summary>
        /// Return the standard orderCode based on the selected options, with or without a brake.
        /// Other settings are set to default values.
        /// </summary>
        /// <param name="withBrake">Defines if the generated orderCode should contain a brake or not.</param>
        /// <returns>The resulting orderCode.</returns>
        public abstract string StandardOrderCode(bool withBrake);

        #endregion

        protected RotaryPmsmDriveIncludedOrderCode(ParameterDefinition[] paramDefs, string abstractOrderCode,
            RotaryPmsmDriveIncludedAddDataModel mod = null)
            : base(paramDefs, abstractOrderCode, mod)
        { }

        /// <summary>
        /// Null when the article model is absent or of another type, since the cast uses as.
        /// </summary>
        internal RotaryPmsmDriveIncludedAddDataModel MotorArticleModel
        {
            get { return ArticleModel as RotaryPmsmDriveIncludedAddDataModel; }
        }

        /// <summary>
        /// Any code not starting with "AMI81" becomes an AMP code; possFdbk is passed only to the
        /// AMP class, so the AMI class never sees it.
        /// </summary>
        internal static RotaryPmsmDriveIncludedOrderCode CreateOrderCode(string orderCode, PrivalixMotorShaft possShaft,
            FeedbackDict.FeedbackEnum possFdbk, BrakeDefEnum brakeOption, RotaryPmsmDriveIncludedAddDataModel mod = null)
        {
            if (orderCode.StartsWith("AMI81"))
                return new RotaryPmsmDriveIncludedAMIOrderCode(orderCode, possShaft, brakeOption, mod);
            return
                new RotaryPmsmDriveIncludedAMPOrderCode(orderCode, possShaft, possFdbk, brakeOption, mod);
        }

        internal static RotaryPmsmDriveIncludedOrderCode CreateOrderCode(RotaryPmsmDriveIncludedAddDataModel art)
        {
            if (art.GeneralOrderCode.StartsWith("AMI81"))
                return new RotaryPmsmDriveIncludedAMIOrderCode(art);
            return new RotaryPmsmDriveIncludedAMPOrderCode(art);
        }

        #region Common for AMI and AMP

        /// <summary>
        /// True only when the subclass created a selectable brake parameter, which a flagged brake
        /// option prevents.
        /// </summary>
        public bool HasBrakeProperty { get { return HasParameter(BrakeOptionName); } }

        /// <summary>
        /// Reads brake index 0 as not chosen (null), 1 as false and 2 as true, matching what
        /// StandardOrderCode writes; any other index, or a code without a brake parameter, gives
        /// false.
        /// </summary>
        public bool? BrakeIsSelected
        {
            get
            {
                if (HasBrakeProperty)
                {
                    switch (GetIntParameter(BrakeOptionName))
                    {
                        case 0: return null;
                        case 1: return false;
                        case 2: return true;
                    }
                }
                return false;
            }
        }

        #endregion

    }

}
