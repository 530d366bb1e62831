namespace TwinCAT.Measurement.WizardBase
{
    using TwinCAT.Measurement.ControlBaseModels;

    /// <summary>
    /// An entry of a combo box on a wizard page, shown by its text.
    /// </summary>
    public class CustomComboBoxItem : ModelBase
    {
        private string text;
        private bool enabled = true;

        /// <summary>Whether the entry can be chosen.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    RaisePropertyChanged(nameof(Text));
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
