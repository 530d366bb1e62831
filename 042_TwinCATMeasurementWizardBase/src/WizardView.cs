namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// The view of a wizard: shows the pages grid of its view model (DataContext).
    /// </summary>
    public class WizardView : System.Windows.Controls.UserControl
    {
        public WizardView()
        {
            DataContextChanged += (s, e) => Content = (e.NewValue as MainWizardViewVM)?.MainGrid;
        }
    }

    /// <summary>
    /// The button of the wizard pages.
    /// </summary>
    public class WizardButton : System.Windows.Controls.Button
    {
    }
}
