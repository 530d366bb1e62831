/*
 * Wraps a header configuration value as a scroll item whose displayed text is a caller-supplied
 * string, fixed at construction and not derived from the value.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class CSVHeaderScrollData : ScrollData<HeaderKonfig>
    {
        private readonly string viewText;

        public CSVHeaderScrollData(HeaderKonfig data, string text) :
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
