/*
 * Keeps the TimeLineWidth dependency property equal to the control's rendered width, and resizes
 * EndText to fit its text each time a binding updates it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TwinCAT.Measurement.Scope.Control
{
   /// <summary>
   /// Interaction logic for TrackTimeLineV.xaml
   /// </summary>
   public partial class TrackTimeLineV : UserControl
   {
      #region Internal fields

      public double TimeLineWidth
      {
         get { return (double)GetValue(TimeLineWidthProperty); }
         set { SetValue(TimeLineWidthProperty, value); }
      }

      public static readonly DependencyProperty TimeLineWidthProperty =
         DependencyProperty.Register("TimeLineWidth", typeof(double), typeof(TrackTimeLineV), new PropertyMetadata((double)0));

      #endregion

      public TrackTimeLineV()
      {
         InitializeComponent();
         // ActualWidth is still 0 before the first layout pass, so this starts at 0 and
         // UserControl_SizeChanged sets the real width once the control is laid out.
         TimeLineWidth = ActualWidth;
      }

      private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         // Changes to height alone leave TimeLineWidth unchanged.
         if(e.WidthChanged)
         {
            TimeLineWidth = e.NewSize.Width;
         }
      }

      private void EndText_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
      {
         var text = new FormattedText(EndText.Text, System.Globalization.CultureInfo.CurrentCulture, EndText.FlowDirection,
            new Typeface(EndText.FontFamily, EndText.FontStyle, EndText.FontWeight, EndText.FontStretch), EndText.FontSize, EndText.Foreground, 1);

         // Measured text width plus horizontal padding; for example, text 40 wide with left
         // padding 2 and right padding 3 gives a width of 45.
         EndText.Width = text.WidthIncludingTrailingWhitespace + EndText.Padding.Left + EndText.Padding.Right;
      }
   }
}
