/*
 * Decodes a byte array of encoded image data into a BitmapImage at a requested pixel width for a
 * WPF multi-binding. A wrong value count, wrong value types, a width of zero or less, or a
 * conversion back all give null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ImageArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if( values.Length == 2)
            {
                if( values[0] is byte[] imageArray )
                {
                    
                    if(values[1] is double desiredWidth)
                    {
                        if( desiredWidth > 0 )
                        {
                            // CacheOption OnLoad makes EndInit read the whole image into memory,
                            // which is why the bitmap can still be used after the using block
                            // disposes the MemoryStream.
                            using (var stream = new MemoryStream(imageArray))
                            {
                                var bitmap = new BitmapImage();
                                bitmap.BeginInit();
                                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                                // The width is truncated to whole pixels, so 150.7 decodes at 150.
                                // No DecodePixelHeight is set, so the height follows the image's
                                // aspect ratio.
                                bitmap.DecodePixelWidth = (int)desiredWidth;
                                bitmap.StreamSource = stream;
                                bitmap.EndInit();
                                return bitmap;
                            }
                        }
                    }
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
