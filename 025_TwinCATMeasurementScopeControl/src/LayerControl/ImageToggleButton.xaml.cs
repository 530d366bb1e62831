using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Interaction logic for ImageToggleButton.xaml
    /// </summary>
    public partial class ImageToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public ImageToggleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Image shown while the button is checked; the XAML supplies the binding. Defaults to an
        /// empty string.
        /// </summary>
        public string ActiveImage
        {
            get { return (string)GetValue(ActiveImageProperty); }
            set { SetValue(ActiveImageProperty, value); }
        }

        /// <summary>
        /// Image shown while unchecked. Like ActiveImage, it is a plain string so styles and
        /// templates can bind it.
        /// </summary>
        public string InActiveImage
        {
            get { return (string)GetValue(InActiveImageProperty); }
            set { SetValue(InActiveImageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ActiveImage.   This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActiveImageProperty =
            DependencyProperty.Register("ActiveImage", typeof(string), typeof(ImageToggleButton), new PropertyMetadata(string.Empty));

        // Using a DependencyProperty as the backing store for InActiveImage.   This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InActiveImageProperty =
            DependencyProperty.Register("InActiveImage", typeof(string), typeof(ImageToggleButton), new PropertyMetadata(string.Empty));

    }
}
