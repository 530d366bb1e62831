using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TwinCAT.Measurement.ControlBase
{
    /// <summary>
    /// The images the views show by name (e.g. the IconName of a list entry).
    /// </summary>
    public sealed class PictureCreatorSingleton
    {
        private readonly ConcurrentDictionary<string, ImageSource> images = new ConcurrentDictionary<string, ImageSource>();

        private PictureCreatorSingleton()
        {
        }

        public static PictureCreatorSingleton Instance { get; } = new PictureCreatorSingleton();

        /// <summary>
        /// Adds the image under the name or replaces the one there.
        /// </summary>
        public void AddImage(string name, ImageSource image)
        {
            if (image != null && image.CanFreeze && !image.IsFrozen)
                image.Freeze();
            images[name] = image;
        }

        /// <summary>Adds a WinForms image (converted).</summary>
        public void AddImage(string name, System.Drawing.Image image)
        {
            AddImage(name, ToBitmapSource(image));
        }

        public bool RemoveImage(string name)
        {
            return images.TryRemove(name, out _);
        }

        public bool Contains(string name)
        {
            return name != null && images.ContainsKey(name);
        }

        /// <summary>
        /// The image of the name, or null.
        /// </summary>
        public ImageSource GetImage(string name)
        {
            return name != null && images.TryGetValue(name, out var image) ? image : null;
        }

        /// <summary>
        /// A WPF image of a GDI image (through PNG, so transparency is kept).
        /// </summary>
        public static BitmapSource ToBitmapSource(System.Drawing.Image image)
        {
            if (image == null)
                return null;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                if (bitmap.CanFreeze)
                    bitmap.Freeze();
                return bitmap;
            }
        }

        public static BitmapSource ToBitmapSource(System.Drawing.Icon icon)
        {
            return icon == null ? null : ToBitmapSource(icon.ToBitmap());
        }
    }
}
