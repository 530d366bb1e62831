using System.ComponentModel;
using System.Windows.Controls;

namespace TwinCAT.Measurement.ControlBase
{
    /// <summary>
    /// Asked before a dialog accepts its input; a handler that sets Cancel keeps it open.
    /// </summary>
    public delegate void BeforeDiagOKHandler(object sender, CancelEventArgs e);

    /// <summary>
    /// Base of the WPF panels and dialog contents; its DataContext is its view model.
    /// </summary>
    public abstract class BasePanel : UserControl
    {
        /// <summary>
        /// The view model of the panel (its DataContext).
        /// </summary>
        public object ViewModel
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
