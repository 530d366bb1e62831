/*
 * Supplies 16×16 System.Drawing icons and converts between icons, WPF image sources and byte
 * arrays. A static table loads named .ico resources from the assembly once. Other icons come from
 * WPF pictures, which are rendered into a 256-pixel bitmap and shrunk to 16 pixels. Every method
 * that gets a native icon handle from a bitmap passes it through takeIcon, so the returned Icon is
 * a managed copy and the handle is freed at once. The composing helpers draw onto a fresh 16-pixel
 * canvas, so their icons are always that size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CalreTra.TcDriveManager
{
    public class IconHelper
    {
        /// <summary>
        /// Edge length in pixels of the square surface a WPF image is rendered to before it is
        /// shrunk to BITMAPSIZE.
        /// </summary>
        private const int IMAGESIZE = 256;
        /// <summary>
        /// Edge length of every icon built by the drawing helpers; sizes and margins given in
        /// percent are fractions of it.
        /// </summary>
        private const int BITMAPSIZE = 16;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Icon.FromHandle does not take ownership, so disposing the wrapper leaves the handle
        /// alive. The clone is an independent icon, and DestroyIcon in finally frees the native
        /// handle even when cloning throws. The caller hands over a handle it owns and must not use
        /// that handle afterwards.
        /// </summary>
        private static Icon takeIcon(IntPtr hIcon)
        {
            try
            {
                using (Icon wrapper = Icon.FromHandle(hIcon))
                    return (Icon)wrapper.Clone();
            }
            finally
            {
                DestroyIcon(hIcon);
            }
        }

        /// <summary>
        /// Holds one icon read from an embedded resource stream; a missing resource gives a null
        /// stream and therefore a null icon rather than an exception.
        /// </summary>
        public struct IconStruct
        {
            private readonly Icon icon;

            internal IconStruct(Stream stream)
            {
                icon = stream != null ? new Icon(stream) : null;
            }

            internal Icon getIcon()
            {
                return icon;
            }
        }

        /// <summary>
        /// Built once during static initialization. Keys are compared case-sensitively, and each
        /// lookup returns the same shared Icon instance, so a caller that disposes it breaks every
        /// later lookup.
        /// </summary>
        public static readonly Dictionary<string, IconStruct> icons = new Dictionary<string, IconStruct>
        {
            { "AxisChn", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.AxisChn.ico")) },
            { "AxisModule1Chn", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.AxisModule1Chn.ico")) },
            { "AxisModule2Chns", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.AxisModule2Chns.ico")) },
            { "Disable", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.disable.ico")) },
            { "ChnDisabled", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.ChnDisabled.ico")) },
            { "PowerSupplyModule", new IconStruct(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"CalreTra.TcDriveManager.Resources.PowerSupplyModule.ico")) }
        };

        /// <summary>
        /// Returns null for an unknown name, for a resource that was missing at load time, and on
        /// any exception.
        /// </summary>
        public static Icon getIcon(string name)
        {
            try
            {
                string strKey = name;

                if (!icons.ContainsKey(strKey))
                {
                    return null;
                }
                else
                {
                    return icons[strKey].getIcon();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks the name up in the WPF picture database and renders the picture to a 16-pixel
        /// icon; returns null when no picture exists or rendering fails.
        /// </summary>
        public static Icon getIconFromXAMLSymbol(string name)
        {
            Icon icon = null;

            var imgSrc = CalreTra.TcDriveManagerUI.Resources.PictureDb.GetXamlPic(name);
            if (imgSrc != null)
                icon = imageSourceToIcon(imgSrc);

            return icon;
        }

        /// <summary>
        /// Both bitmaps are drawn at the top-left corner of a 16×16 canvas, the overlay second so
        /// that its opaque pixels cover the original. Anything beyond the canvas is clipped.
        /// Neither input icon is disposed.
        /// </summary>
        public static Icon mergeIcons(Icon originalIcon, Icon overlayIcon)
        {
            using (Image originalImg = originalIcon.ToBitmap())
            using (Image overlayImg = overlayIcon.ToBitmap())
            using (Bitmap overallBMP = new Bitmap(BITMAPSIZE, BITMAPSIZE))
            using (Graphics graph = Graphics.FromImage(overallBMP))
            {
                graph.DrawImage(originalImg, new Point(0, 0));
                graph.DrawImage(overlayImg, new Point(0, 0));
                graph.Save();

                // The handle from GetHicon is copied into an owned icon and then destroyed.
                return takeIcon(overallBMP.GetHicon());
            }
        }

        /// <summary>
        /// Scales the icon into a square of the given size inside a fresh transparent 16×16 canvas
        /// and offsets it by the margins; pixels pushed past the canvas edge are clipped.
        /// </summary>
        public static Icon setIconPosition(Icon originalIcon, double sizeInPercentage = 100, double xMarginPercentage = 0, double yMarginPercentage = 0)
        {
            // Percentages are taken of BITMAPSIZE and truncated toward zero. Example: size 50, x
            // margin 25 and y margin 0 give an 8×8 image drawn at (4, 0). A size of 33 gives 5.28,
            // which is drawn as 5.
            int size = (int)((double)BITMAPSIZE * sizeInPercentage / 100);
            int margin_x = (int)((double)BITMAPSIZE * xMarginPercentage / 100);
            int margin_y = (int)((double)BITMAPSIZE * yMarginPercentage / 100);

            using (Image originalImg = originalIcon.ToBitmap())
            using (Bitmap overallBMP = new Bitmap(BITMAPSIZE, BITMAPSIZE))
            using (Graphics graph = Graphics.FromImage(overallBMP))
            {
                graph.DrawImage(originalImg, margin_x, margin_y, size, size);
                graph.Save();

                return takeIcon(overallBMP.GetHicon());
            }
        }

        /// <summary>
        /// Goes through PNG so that transparency survives; a null icon gives null.
        /// </summary>
        public static System.Windows.Media.ImageSource iconToImageSource(Icon icon)
        {
            System.Windows.Media.ImageSource ret = null;

            if (icon != null)
            {
                using (MemoryStream strm = new System.IO.MemoryStream())
                {
                    using (Bitmap bmp = icon.ToBitmap())
                        bmp.Save(strm, System.Drawing.Imaging.ImageFormat.Png);
                    // Saving leaves the stream at its end, so it is rewound before the decoder
                    // reads it.
                    strm.Position = 0;

                    System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
                    img.BeginInit();
                    // OnLoad decodes the whole stream during EndInit, which lets the using block
                    // dispose the stream afterwards. Freeze makes the image read-only and usable
                    // from other threads.
                    img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    img.StreamSource = strm;
                    img.EndInit();
                    img.Freeze();

                    ret = img;
                }
            }

            return ret;
        }

        /// <summary>
        /// Renders the source at 256×256 and 96 DPI into a premultiplied BGRA bitmap, encodes it as
        /// PNG, reloads it through GDI+ and shrinks it to a 16×16 thumbnail whose handle becomes
        /// the icon. Any exception is swallowed and gives null.
        /// </summary>
        public static Icon imageSourceToIcon(System.Windows.Media.ImageSource imgSrc)
        {
            Icon icon = null;

            if (imgSrc != null)
            {
                try {
                    System.Windows.Controls.Image satImage = new System.Windows.Controls.Image() { Source = imgSrc };
                    // Arranging gives the detached Image control a 256-pixel layout box, so
                    // rendering has an area to draw into.
                    satImage.Arrange(new System.Windows.Rect(0, 0, IMAGESIZE, IMAGESIZE));

                    System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(IMAGESIZE, IMAGESIZE, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                    rtb.Render(satImage);

                    System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                    using (var memoryStream = new System.IO.MemoryStream())
                    {
                        encoder.Save(memoryStream);
                        using (Image streamImg = Image.FromStream(memoryStream))
                        using (Bitmap bmp = new Bitmap(streamImg))
                        using (Bitmap thumb = (Bitmap)bmp.GetThumbnailImage(BITMAPSIZE, BITMAPSIZE, null, new IntPtr()))
                        {
                            icon = takeIcon(thumb.GetHicon());
                        }
                    }
                } catch (Exception)
                {
                }
            }

            return icon;
        }

        /// <summary>
        /// Writes the icon in ICO format; a null icon throws.
        /// </summary>
        public static byte[] iconToBytes(Icon icon)
        {
            using (MemoryStream strm = new System.IO.MemoryStream())
            {
                icon.Save(strm);
                return strm.ToArray();
            }
        }

        /// <summary>
        /// The stream stays open inside the bitmap's using block because a GDI+ bitmap built from a
        /// stream needs that stream for its whole lifetime. The icon has the bitmap's own size, and
        /// data GDI+ cannot decode makes the Bitmap constructor throw.
        /// </summary>
        public static Icon bytesToIcon(byte[] bytes)
        {
            using (MemoryStream strm = new System.IO.MemoryStream(bytes))
            {
                using (Bitmap bmp = new Bitmap(strm))
                {
                    // convert magenta color to be transparent
                    Color tranColor = Color.FromArgb(255, 0, 255);  // magenta
                    bmp.MakeTransparent(tranColor);

                    return takeIcon(bmp.GetHicon());
                }
            }
        }
    }
}
