/*
 * Places a position viewer over a display area that is centred in a total width, given the
 * position as a percentage of that display. Near either edge the viewer is pinned and the marker
 * moves inside it. In between, the viewer follows the position and the marker stays at its centre.
 * Each successful conversion also writes InnerPosition on the PositionViewerVM passed as the
 * second value. Otherwise it returns Thickness(5,0,0,0).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TwinCAT.Measurement.Scope.Control
{
    public class PositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double positionX_Start;
            if (values.Length == 6 && values[0] != null && double.TryParse(values[0].ToString(), out positionX_Start) && values[1] != null)
            {
                var posViewerVM = values[1] as PositionViewerVM;
                double width, posViewerWidth;
                bool direction;
                double displayWidth;

                if( posViewerVM != null && 
                    values[2] != null && double.TryParse(values[2].ToString(), out width) && 
                    values[3] != null && double.TryParse(values[3].ToString(), out posViewerWidth) && 
                    bool.TryParse(values[4].ToString(), out direction) &&
                    values[5] != null && double.TryParse(values[5].ToString(), out displayWidth))
                {
                    double posInPxl = displayWidth / 100.0 * positionX_Start;
                    // endPosition is the gap on each side of the centred display. rangePx is how
                    // far the position may go from an edge before the viewer stops being pinned.
                    double endPosition = ( width - displayWidth ) / 2.0;
                    double rangePx = (posViewerWidth / 2) - 25.0; // 50px for posViewer
                    double newPosX = 0;

                    if (posInPxl <= rangePx)
                    {   // sticks to left
                        newPosX = endPosition - ( 25);  // 25 is half width of posViewer
                        // The nested divisions reduce to posInPxl × 100 / (2 × rangePx). Example:
                        // displayWidth 1000 and posViewerWidth 250 give rangePx 100. Position 5
                        // gives posInPxl 50 and InnerPosition 25, and position 10 gives 50, which
                        // matches the centred case at the boundary.
                        posViewerVM.InnerPosition = (int)((positionX_Start / (100.0 / (displayWidth * 100.0 / (rangePx * 2.0) ) )));
                    }
                    else if (displayWidth - posInPxl <= rangePx)
                    {// sticks to right
                        newPosX = width - endPosition + ( 25) - posViewerWidth - 2;
                        posViewerVM.InnerPosition = 100 - (int)(( 100.0 - positionX_Start) / (100.0 /(displayWidth * 100.0 / (rangePx * 2.0) )));
                    }
                    else
                    {
                        posViewerVM.InnerPosition = 50;
                        // Example: width 1200, displayWidth 1000, posViewerWidth 250 and position
                        // 50 give 500 − 100 − 25 + 100 − 2 = 473.
                        newPosX = posInPxl;
                        newPosX -= rangePx;
                        newPosX -= 25;     // 25 is half width of posViewer
                        newPosX += endPosition;
                        newPosX -= 2;
                    }

                    if (direction)
                    {
                        return new Thickness( 0, 0, newPosX, 0 );
                    }
                    else
                    {
                        return new Thickness( newPosX, 0, 0, 0 );
                    }
                }
            }
            return new Thickness( 5, 0, 0, 0 );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
