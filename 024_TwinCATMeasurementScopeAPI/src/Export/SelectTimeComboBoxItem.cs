/*
 * A combo box entry that pairs a caption with a long timestamp and an optional display color.
 * Callers can create it disabled so it shows but is not selectable as enabled.
 */
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using System.Drawing;
using TwinCAT.Utilities;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Errors;
using TF6420DBSrv.DatabaseTypes;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class SelectTimeComboBoxItem : CustomComboBoxItem
    {
        #region Constructor

        /// <summary>
        /// DisplayColor defaults to default(Color), the empty color, and Enabled defaults to true,
        /// so callers can pass only a title and a timestamp.
        /// </summary>
        public SelectTimeComboBoxItem(string Title, long TimeStamp, Color DisplayColor = default(Color), bool Enabled = true)
        {
            this.Enabled = Enabled;
            this.Text = Title;
            this.TimeStamp = TimeStamp;
            this.DisplayColor = DisplayColor;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Timestam that this item is representing
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// The color that should be displayed together with the text
        /// </summary>
        public Color DisplayColor { get; set; }

        #endregion //Properties
    }
}
