using System;
using System.Globalization;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Text label of an axis tick: shows its value as the LabelFormat of the axis writes it.
    /// </summary>
    public class ValueLabel : TextLabel
    {
        private double value;
        private LabelFormat labelFormat;

        public ValueLabel()
            : base()
        {
        }

        public double Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    RenewText();
                }
            }
        }

        public LabelFormat LabelFormat
        {
            get { return labelFormat; }
            set
            {
                if (labelFormat != value)
                {
                    labelFormat = value;
                    RenewText();
                }
            }
        }

        /// <summary>
        /// Writes the value again with the current format, e.g. after the culture or the format
        /// string of the shared LabelFormat changed.
        /// </summary>
        public void RenewText()
        {
            string newText = (labelFormat != null) ? labelFormat.ValueToText(value) : null;
            Text = newText ?? value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
