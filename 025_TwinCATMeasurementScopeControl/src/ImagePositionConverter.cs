/*
 * Computes a margin that places an image icon on a timeline from six bound values: a start
 * timestamp, a current timestamp, a display width in time units, the timeline width in pixels, the
 * icon height and a direction flag. Each value is parsed from its ToString text. If the count is
 * wrong or any parse fails, Thickness(2,0,2,0) is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ImagePositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            long timeStamp_Start, timestamp_now, displayWidth;
            int timeline_width;
            double icn_height;
            bool direction;
            if(values.Length == 6 &&    long.TryParse(values[0].ToString(), out timeStamp_Start) &&
                                        long.TryParse( values[1].ToString(), out timestamp_now ) &&
                                        long.TryParse(values[2].ToString(), out displayWidth) &&
                                        int.TryParse( values[3].ToString(), out timeline_width ) &&
                                        double.TryParse(values[4].ToString(), out icn_height) && 
                                        bool.TryParse(values[5].ToString(), out direction ))
            {
                double ret = 0;
                // ret is the time offset as a fraction of the display width, and equal timestamps
                // skip the division and give 0. Example: start 1100, now 1000 and displayWidth 400
                // give 0.25. A 400 px timeline then gets a left margin of 100, or 300 when
                // direction is true, because that case measures from the far end.
                if(timeStamp_Start != timestamp_now )
                {
                    ret = ( timeStamp_Start - timestamp_now ) / (double)displayWidth;
                }
                if(direction)
                {
                    // The negative top margin lifts the icon by half its height.
                    return new Thickness(( timeline_width) - (timeline_width) * ret, -(icn_height/2.0), 0, 0 );
                }
                else
                {
                    return new Thickness( (timeline_width) * ret, -( icn_height / 2.0 ), 0, 0 );
                }
            }
            return new Thickness(2, 0, 2, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
