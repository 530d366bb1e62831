/*
 * Describes a notch filter as a parameter block of three floating-point values, frequency,
 * bandwidth and depth, that the base class stores and serializes.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib {
    public class NotchFilter : ParameterBlock {

        public NotchFilter()
            : base(parameterDefinition) {
        }

        /// <summary>
        /// The properties reach parameters by position, so indexes 0, 1 and 2 must follow the order
        /// of the definition table; reordering the table swaps what they read.
        /// </summary>
        public double Frequency {
            get { return base.GetParameter(0u); }
            set { base.SetParameter(0, value); }
        }

        public double BandWidth {
            get { return base.GetParameter(1u); }
            set { base.SetParameter(1, value); }
        }

        public double Depth {
            get { return base.GetParameter(2u); }
            set { base.SetParameter(2, value); }
        }

        protected override string BaseTagName {
            get { return "NotchFilter"; }
        }

        protected override void checkParameter(uint idx) {
            /* nop */
        }

        /// <summary>
        /// Depth is a scalar whose label gives it in dB; both other entries use frequency units.
        /// </summary>
        static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new DoubleParameterDefinition("Frequency", "Frequency", UnitType.FREQUENCY, "", ""),
            new DoubleParameterDefinition("Bandwidth", "Bandwidth", UnitType.FREQUENCY, "", ""),
            new DoubleParameterDefinition("Depth", "Depth [dB]", UnitType.SCALAR, "", "")
        };

    }

}
