// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the bitmaps that the scope control (025, through 044's picture store) makes from its WinForms
// images for the layer control's tree icons. A bitmap decodes its stream with GDI+ and keeps its pixel size;
// nothing is drawn.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { Default, OnDemand, OnLoad, None = OnDemand }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapCacheOption CacheOption { get; set; }
        public Stream StreamSource { get; set; }

        public void BeginInit() { }

        public void EndInit()
        {
            using (var image = System.Drawing.Image.FromStream(StreamSource))
            {
                PixelWidth = image.Width;
                PixelHeight = image.Height;
            }
        }

        protected override Freezable CreateInstanceCore() => new BitmapImage();
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
        }

        private WriteableBitmap() { }

        protected override Freezable CreateInstanceCore() => new WriteableBitmap();
    }
}
