/*
 * Turns one FilterParameters record into a read-only view, used by
 * DMAutotuningInputWrapper.GetFilter and DMAutotuningOutputWrapper.Filters. The constructor maps
 * the FilterType enum onto ControllerFilterType case by case and copies the numeric values and the
 * user-defined flag. Every property has a private setter, so the object does not change after
 * construction. ToString renders part of the values as text.
 */
using System.Globalization;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Wrapper class for filter values
    /// </summary>
    public class DMAutotuningFilterWrapper
    {
        /// <summary>
        /// Create new filter object
        /// </summary>
        /// <param name="filter">original filter</param>
        public DMAutotuningFilterWrapper(FilterParameters filter)
        {
            // The filter argument must not be null, because reading eType would then throw
            // NullReferenceException. Each listed FilterType maps to the ControllerFilterType
            // member with the same name. A value that is not listed falls to default and leaves
            // Type at its default value.
            switch (filter.eType)
            {
                case FilterType.NoFilter:
                    this.Type = ControllerFilterType.NoFilter;
                    break;
                case FilterType.Notch:
                    this.Type = ControllerFilterType.Notch;
                    break;
                case FilterType.PhaseCorrection1stOrder:
                    this.Type = ControllerFilterType.PhaseCorrection1stOrder;
                    break;
                case FilterType.PhaseCorrection2ndOrder:
                    this.Type = ControllerFilterType.PhaseCorrection2ndOrder;
                    break;
                case FilterType.LowPass1stOrder:
                    this.Type = ControllerFilterType.LowPass1stOrder;
                    break;
                case FilterType.LowPass2ndOrder:
                    this.Type = ControllerFilterType.LowPass2ndOrder;
                    break;
                default:
                    break;
            }

            // The values are copied as doubles, so later changes to the source FilterParameters do
            // not reach this wrapper.
            this.LowpassDamping = filter.fLowpassDamping;
            this.LowpassFrequency = filter.fLowpassFrequency;
            this.HighpassDamping = filter.fHighpassDamping;
            this.HighpassFrequency = filter.fHighpassFrequency;
            this.Bandwidth = filter.fBandwidth;
            this.Frequency = filter.fFrequency;
            this.Depth = filter.fDepth;
            // This mirrors bIsUserDefined as stored. DMAutotuningInputWrapper.SetFilter sets that
            // flag to true for every type whose numeric value is non-zero, because
            // Convert.ToBoolean treats any non-zero uint as true.
            this.IsUsedDefined = filter.bIsUserDefined;
        }


        /// <summary>
        /// Filter type
        /// </summary>
        public ControllerFilterType Type { get; private set; }

        /// <summary>
        /// Lowpass damping
        /// </summary>
        public double LowpassDamping { get; private set; }

        /// <summary>
        /// Lowpass frequency
        /// </summary>
        public double LowpassFrequency { get; private set; }

        /// <summary>
        /// Highpass damping
        /// </summary>
        public double HighpassDamping { get; private set; }

        /// <summary>
        /// Highpass frequency
        /// </summary>
        public double HighpassFrequency { get; private set; }

        /// <summary>
        /// Filter bandwidth
        /// </summary>
        public double Bandwidth { get; private set; }


        /// <summary>
        /// Frequency
        /// </summary>
        public double Frequency { get; private set; }

        /// <summary>
        /// Depth filter depth
        /// </summary>
        public double Depth { get; private set; }

        /// <summary>
        /// Check if filter is used define
        /// </summary>
        public bool IsUsedDefined { get; private set; }

        /// <summary>
        /// Get String representation of result
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each value goes on its own line and is formatted with the invariant culture, so 0.5
            // prints as "0.5" on any locale. Only Type, the user-defined flag and the highpass and
            // lowpass pairs are written; Bandwidth, Frequency and Depth do not appear.
            StringBuilder sbTemp = new StringBuilder();

            // Enum ToString gives the member name, for example "Notch", not its number.
            sbTemp.AppendLine("Filter - Type ... "      + this.Type.ToString());
            sbTemp.AppendLine("Filter - sUsedDefined ... "    + this.IsUsedDefined.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Filter - HighpassDamping ... "   + this.HighpassDamping.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Filter - HighpassFrequency ... " + this.HighpassFrequency.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Filter - LowpassDamping ... "    + this.LowpassDamping.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Filter - LowpassFrequency ... "  + this.LowpassFrequency.ToString(CultureInfo.InvariantCulture));

            // AppendLine ends every line with Environment.NewLine, including the last one.
            return sbTemp.ToString();
        }
    }
}
