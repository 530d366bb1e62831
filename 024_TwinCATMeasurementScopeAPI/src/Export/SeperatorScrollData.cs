/*
 * Wraps a CSV separator value as a selectable entry whose text is the value's ToString.
 */
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class SeperatorScrollData : ScrollData<CSVSeperator>
    {
        public SeperatorScrollData(CSVSeperator data) : base(data)
        {
        }

        /// <summary>
        /// Read-only override. The text follows Data and cannot be set separately.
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
