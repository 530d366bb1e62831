using System.Windows.Controls;
using System.Windows.Media;

namespace TwinCAT.Measurement.ControlBase
{
    /// <summary>
    /// A colour field: shows the colour bound to Color; a click on it is handled by its owner.
    /// </summary>
    public class ColorEditor : Border
    {
        public static readonly System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(ColorEditor),
            new System.Windows.PropertyMetadata(Colors.Transparent, (d, e) => ((ColorEditor)d).Background = new SolidColorBrush((Color)e.NewValue)));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
