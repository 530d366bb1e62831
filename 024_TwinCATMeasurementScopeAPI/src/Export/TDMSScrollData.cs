/*
 * Wraps a TDMS grouping option as a selectable entry displayed by the option's ToString.
 */
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class TDMSScrollData : ScrollData<TDMSGroupBY>
    {
        public TDMSScrollData(TDMSGroupBY data): base(data)
        {
        }
        /// <summary>
        /// Computed from Data on every read, so no text is stored.
        /// </summary>
        public override string Text
        {
            get
            {
                return Data.ToString();
            }
        }
    }
}
