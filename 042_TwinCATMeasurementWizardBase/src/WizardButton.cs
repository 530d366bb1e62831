namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// The button of the wizard pages.
    /// </summary>
    public class WizardButton : System.Windows.Controls.Button
    {
    }
}
