using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveUICommon.Resources;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#if TC_BUILD_DLL
namespace Privalix.TcDriveApi.Util
#else
namespace CalreTra.TcDriveBase.Util
#endif
{
    public static class AddFileUtil
    {
        /// <summary>
        /// erzeugt ein ImageSource-Objekt von AddFileSet-Bild -> ACHTUNG lange Laufzeit!
        /// </summary>
        /// <param name="set">Das AddFileSet-Bild, welches in das ImageSource-Objekt konvertiert wird.</param>
        public static ImageSource GetPicture(AddFilePool.AddFileSet set, Models.PictureFileType filetype)
        {
            if (set == null || set.FileType != FileTypeType.PNG || !set.DataAvailable)
            {
                return PictureDbBase.GetPicNotAvailable();
            }

            if (filetype == Models.PictureFileType.Jpg)
            {
                return GetJpgPicture(set);
            }

            return GetPngPicture(set);
        }

        /// <summary>
        /// Erzeugt das Bild aus einem PNG-File.
        /// </summary>
        private static ImageSource GetPngPicture(AddFilePool.AddFileSet set)
        {
            BitmapImage image1 = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(set.Data))
            {
                ms.Position = 0;
                image1.BeginInit();
                image1.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                image1.CacheOption = BitmapCacheOption.OnLoad;
                image1.UriSource = null;
                image1.StreamSource = ms;
                image1.EndInit();
            }
            image1.Freeze();
            return image1;
        }

        /// <summary>
        /// Erzeugt das Bild aus einem JPG-File.
        /// </summary>
        private static ImageSource GetJpgPicture(AddFilePool.AddFileSet set)
        {
            string tempFile = Path.GetTempFileName();
            string filename = tempFile + ".jpg";
            using (MemoryStream ms = new MemoryStream(set.Data))
            {
                ms.Position = 0;
                using (var img = System.Drawing.Image.FromStream(ms, true, true))
                using (var bitmap = new System.Drawing.Bitmap(img.Width, img.Height))
                {
                    bitmap.SetResolution(img.HorizontalResolution, img.VerticalResolution);
                    // Because of BlendMode and SrcOver shadow will be visible when picture will be drawn without white background. 
                    using (var g = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        g.Clear(System.Drawing.Color.White);
                        g.DrawImageUnscaled(img, 0, 0);
                    }
                    bitmap.Save(filename, ImageFormat.Jpeg);
                }
            }
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.UriSource = new Uri(filename);
            result.EndInit();
            File.Delete(filename);
            File.Delete(tempFile);
            return result;
        }

        /// <summary>
        /// erzeugt ein ImageSource-Objekt von AddFileSet-Bild -> ACHTUNG lange Laufzeit!
        /// </summary>
        /// <param name="set">Das AddFileSet-Bild, welches in das ImageSource-Objekt konvertiert wird.</param>
        public static ImageSource GetXamlPicture(AddFilePool.AddFileSet set)
        {
            DrawingGroup dg = getXamlDrawingGroup(set);
            return dg != null ? new DrawingImage(dg) : null;
        }

        /// <summary>
        /// erzeugt ein ImageSource-Objekt von AddFileSet-Bild -> ACHTUNG lange Laufzeit!
        /// </summary>
        /// <param name="set1">Das obere AddFileSet-Bild.</param>
        /// <param name="set2">Das untere AddFileSet-Bild.</param>
        public static ImageSource GetStackedXamlPicture(AddFilePool.AddFileSet set1, AddFilePool.AddFileSet set2)
        {
            DrawingGroup dg1 = getXamlDrawingGroup(set1);
            DrawingGroup dg2 = getXamlDrawingGroup(set2);
            if (dg1 != null && dg2 != null)
            {
                Rect bounds1 = dg1.Bounds;
                Rect bounds2 = dg2.Bounds;

                dg2.Transform = new TranslateTransform(bounds1.Width / 2.0, bounds1.Height + bounds2.Height / 2.0);
                DrawingGroup dgGroup = new DrawingGroup()
                {
                    Children = { dg1, dg2 }
                };
                return new DrawingImage(dgGroup);
            }
            else if (dg1 != null)
            {
                return new DrawingImage(dg1);
            }
            else if (dg2 != null)
            {
                return new DrawingImage(dg2);
            }
            return PictureDbBase.GetPicNotAvailable();
        }

        private static DrawingGroup getXamlDrawingGroup(AddFilePool.AddFileSet set)
        {
            if (set == null || set.FileType != FileTypeType.XAML || !set.DataAvailable)
            {
                return null;
            }
            object drawingGroup = System.Windows.Markup.XamlReader.Parse(System.Text.Encoding.UTF8.GetString(set.Data));
            if (drawingGroup is DrawingGroup)
            {
                return drawingGroup as DrawingGroup;
            }
            return null;
        }
    }
}
