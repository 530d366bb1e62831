/*
 * Shows a single-element selection and colors its text from the view model. When the DataContext
 * becomes a OneElementSelection_VM, the control subscribes to its PropertyChanged and sets the
 * "ForegroundColor" brush resource, refreshing it on any property whose name ends in "Color".
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for OneElementSelection.xaml
    /// </summary>
    public partial class OneElementSelection : System.Windows.Controls.UserControl
    {
        public OneElementSelection()
        {
            TwinCAT.Measurement.WizardBase.CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.Measurement.Scope.Control", "Marker/OneElementSelection");
            DataContextChanged += OneElementSelection_V_DataContextChanged;
        }

        /// <summary>
        /// Any other DataContext, null included, leaves the last brush in place.
        /// </summary>
        void OneElementSelection_V_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is Scope.API.Model.OneElementSelection_VM)
            {
                (DataContext as Scope.API.Model.OneElementSelection_VM).PropertyChanged += elementSelection_PropertyChanged;
                UpdateColors();
            }
        }

        void elementSelection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A null or empty property name, meaning that all properties changed, does not trigger
            // a refresh.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName.EndsWith("Color"))
            {
                UpdateColors();
            }
        }

        private void UpdateColors()
        {
            var dataContext = DataContext as Scope.API.Model.OneElementSelection_VM;
            if (dataContext != null)
            {
                // Color.FromRgb yields an opaque color, so the view model color's alpha is not
                // carried into the brush.
                Resources["ForegroundColor"] = new SolidColorBrush(Color.FromRgb(dataContext.ForegroundColor.R,
                    dataContext.ForegroundColor.G, dataContext.ForegroundColor.B));
            }
        }
    }
}
