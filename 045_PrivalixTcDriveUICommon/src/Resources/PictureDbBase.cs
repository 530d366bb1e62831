using System.Windows;
using System.Windows.Media;

namespace Privalix.TcDriveUICommon.Resources
{
    /// <summary>
    /// Base of the picture databases of the drive-manager assemblies: the pictures that all of
    /// them share.
    /// </summary>
    public class PictureDbBase
    {
        private static ImageSource picNotAvailable;

        /// <summary>
        /// The picture shown where an article has no picture: a blank grey square, built once and
        /// frozen so that any thread may use it.
        /// </summary>
        public static ImageSource GetPicNotAvailable()
        {
            if (picNotAvailable == null)
            {
                var square = new GeometryDrawing(Brushes.LightGray, null, new RectangleGeometry(new Rect(0, 0, 64, 64)));
                var image = new DrawingImage(square);
                image.Freeze();
                picNotAvailable = image;
            }
            return picNotAvailable;
        }
    }
}
