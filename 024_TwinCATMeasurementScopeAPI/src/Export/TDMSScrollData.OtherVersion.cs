/*
 * Wraps a TDMS grouping value as a scroll item whose display text is the value's ToString output.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class TDMSScrollData : ScrollData<TDMSGroupBY>
    {
        public TDMSScrollData(TDMSGroupBY data) :
            base(data)
        {

        }

        public override string Text
        {
            get { return data.ToString(); }
        }
    }
}
