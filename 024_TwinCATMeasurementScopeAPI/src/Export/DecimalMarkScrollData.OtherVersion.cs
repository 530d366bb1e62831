/*
 * Pairs a decimal mark string with a separate display label from the caller, which the item shows
 * as its text.
 */
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DecimalMarkScrollData : ScrollData<string>
    {
        private readonly string viewText;
        public DecimalMarkScrollData(string data, string text) :
            base(data)
        {
            viewText = text;
        }

        public override string Text
        {
            get { return viewText; }
        }
    }
}
