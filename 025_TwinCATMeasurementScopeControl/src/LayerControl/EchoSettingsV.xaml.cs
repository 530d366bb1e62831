namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for EchoSettingsV.xaml
    /// </summary>
    public partial class EchoSettingsV : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EchoSettingsV"/> class.
        /// </summary>
        public EchoSettingsV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Writes the text to its source as soon as Return is pressed, so a value is committed
        /// without the box losing focus first.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null && e.Key == Key.Return)
            {
                BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                // Throws if the text box has no binding on its Text property, because the
                // expression would then be null.
                bindingExpression.UpdateSource();
            }
        }
    }
}
