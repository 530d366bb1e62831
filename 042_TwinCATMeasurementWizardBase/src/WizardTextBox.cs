namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// The text box of the wizard pages.
    /// </summary>
    public class WizardTextBox : System.Windows.Controls.TextBox
    {
    }
}
