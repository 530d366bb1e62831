namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for BasisStyleV.xaml
    /// </summary>
    public partial class BasisStyleV : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasisStyleV"/> class.
        /// </summary>
        public BasisStyleV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Marks the mouse-down inside the popup's colour editor as handled so it stops there and
        /// does not bubble up to the controls that hold the popup.
        /// </summary>
        private void ColorEditor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
