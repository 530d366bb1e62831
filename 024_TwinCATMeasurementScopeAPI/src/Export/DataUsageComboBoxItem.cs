/*
 * A combo box entry that carries a DataUsage value and shows that value's enum name as its text.
 */
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Utilities;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Errors;
using TF6420DBSrv.DatabaseTypes;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataUsageComboBoxItem : CustomComboBoxItem
    {
        public DataUsageComboBoxItem(DataUsage Usage)
        {
            this.Direction = Usage;
            this.Text = Usage.ToString();
        }

        /// <summary>
        /// Internal, so only this assembly reads the chosen value back from the selected item.
        /// </summary>
        internal DataUsage Direction { get; }
    }
}
