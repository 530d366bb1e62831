/*
 * Scrolls one bold line of text across a clipping canvas by animating the text block's Canvas
 * offset. Each registered property shares one change callback, which reapplies text and brush and,
 * while running, replaces the animation. GetMarqueeAnimation picks the offset property and range
 * from the direction. The control reads its own and the text block's rendered sizes when the
 * animation is built, so those numbers are fixed until another property change rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace CalreTra.TcDriveManagerUI.Resources
{
    /// <summary>
    /// A Canvas lets the text block be placed by its attached Left, Right, Top or Bottom offset,
    /// which the animation drives.
    /// </summary>
    public class MarqueeTextControl : Canvas
    {
        /// <summary>
        /// Every property here uses dependencyPropertyChanged, so changing any of them restarts or
        /// stops the scrolling.
        /// </summary>
        public static readonly DependencyProperty MarqueeDirectionProperty = DependencyProperty.Register(
           "MarqueeDirection", typeof(MarqueeDirection), typeof(MarqueeTextControl), new FrameworkPropertyMetadata(
               MarqueeDirection.LeftToRight, dependencyPropertyChanged));

        /// <summary>
        /// Scrolling runs only while this is true. Setting it false removes the running animation.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(
            "IsRunning", typeof(bool), typeof(MarqueeTextControl),
            new FrameworkPropertyMetadata(false, dependencyPropertyChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(MarqueeTextControl),
            new FrameworkPropertyMetadata(null, dependencyPropertyChanged));

        /// <summary>
        /// Seconds for one full pass. With the default of 5, text crossing a 200-wide canvas moves
        /// about 50 units per second.
        /// </summary>
        public static readonly DependencyProperty MarqueeTimeInSecondsProperty = DependencyProperty.Register(
            "MarqueeTimeInSeconds", typeof(double), typeof(MarqueeTextControl),
            new FrameworkPropertyMetadata(5d, dependencyPropertyChanged));

        /// <summary>
        /// Copied onto the inner text block on every update.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(System.Windows.Media.Brush), typeof(MarqueeTextControl),
            new FrameworkPropertyMetadata(null, dependencyPropertyChanged));


        /// <summary>
        /// Null until OnInitialized runs. updateProperty does nothing while it is null, so earlier
        /// property changes wait for initialization.
        /// </summary>
        private TextBlock tbmarquee = null;
        /// <summary>
        /// The offset property currently animated, kept so the animation can be removed before a
        /// new one starts or when scrolling stops.
        /// </summary>
        private DependencyProperty curAnimationTargeetProp = null;

        protected override void OnInitialized(EventArgs e)
        {
           base.OnInitialized(e);
           // Text positioned partly outside the canvas is hidden instead of drawn over
           // neighbouring elements.
           this.ClipToBounds = true;
           tbmarquee = new TextBlock();
           tbmarquee.FontWeight = FontWeights.Bold;
           this.Children.Add(tbmarquee);
           // Applies any property values set before the text block existed.
           updateProperty();
        }
        public MarqueeDirection MarqueeDirection
        {
            get { return (MarqueeDirection)GetValue(MarqueeDirectionProperty); }
            set { SetValue(MarqueeDirectionProperty, value); }
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double MarqueeTimeInSeconds
        {
            get { return (double)GetValue(MarqueeTimeInSecondsProperty); }
            set { SetValue(MarqueeTimeInSecondsProperty, value); }
        }

        public System.Windows.Media.Brush Foreground
        {
            get { return (System.Windows.Media.Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }


        private static void dependencyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var me = sender as MarqueeTextControl;
            if (me != null)
            {
                me.updateProperty();
            }
        }

        /// <summary>
        /// Reached from OnInitialized and from every property change.
        /// </summary>
        private void updateProperty()
        {
            if (tbmarquee != null)
            {
                tbmarquee.Text = this.Text;
                tbmarquee.Foreground = this.Foreground;
                if (this.IsRunning)
                {
                   // remove current
                   if (curAnimationTargeetProp != null)
                   {
                      // Removing the old animation first matters when the direction changes, for
                      // example from Left to Top, so that the old offset does not keep moving.
                      tbmarquee.BeginAnimation(curAnimationTargeetProp, null);
                   }

                   // add new
                   var pair = GetMarqueeAnimation();
                   // Both parts are null for a direction without a case, and then no animation is
                   // started.
                   if (pair.Key != null && pair.Value != null)
                   {
                      tbmarquee.BeginAnimation(pair.Key, pair.Value);
                      curAnimationTargeetProp = pair.Key;
                   }

                }
                else
                {
                    // Passing null to BeginAnimation removes the animation, so the offset returns
                    // to its base value.
                    if (curAnimationTargeetProp != null)
                    {
						tbmarquee.BeginAnimation(curAnimationTargeetProp, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the attached offset property to animate, paired with an endless animation whose
        /// range depends on the direction.
        /// </summary>
        private KeyValuePair<DependencyProperty, DoubleAnimation> GetMarqueeAnimation()
        {
            if (this.MarqueeDirection == MarqueeDirection.LeftToRight)
            {
                // Centres the text vertically. With a 30-high canvas and 16-high text, the top
                // margin is (30 - 16) / 2 = 7.
                var centerHeight = this.ActualHeight - tbmarquee.ActualHeight;
                tbmarquee.Margin = new Thickness(0, centerHeight / 2, 0, 0);
                DoubleAnimation doubleAnime = new DoubleAnimation();
                // The text starts its full width beyond the left edge. With text 50 wide and a
                // canvas 200 wide, Left goes from -50 to 200, so the text enters from the left and
                // leaves at the right before repeating.
                doubleAnime.From = -tbmarquee.ActualWidth;
                doubleAnime.To = this.ActualWidth;
                doubleAnime.RepeatBehavior = RepeatBehavior.Forever;
                doubleAnime.Duration = new Duration(TimeSpan.FromSeconds(this.MarqueeTimeInSeconds));
                return new KeyValuePair<DependencyProperty, DoubleAnimation>(Canvas.LeftProperty, doubleAnime);
            }
            else if (this.MarqueeDirection == MarqueeDirection.RightToLeft)
            {
                var centerHeight = this.ActualHeight - tbmarquee.ActualHeight;
                tbmarquee.Margin = new Thickness(0, centerHeight / 2, 0, 0);
                DoubleAnimation doubleAnime = new DoubleAnimation();
                // Canvas.Right is animated here, so a rising value pushes the text further left.
                doubleAnime.From = -this.ActualWidth;
                doubleAnime.To = this.ActualWidth;
                doubleAnime.RepeatBehavior = RepeatBehavior.Forever;
                doubleAnime.Duration = new Duration(TimeSpan.FromSeconds(this.MarqueeTimeInSeconds));
                return new KeyValuePair<DependencyProperty, DoubleAnimation>(Canvas.RightProperty, doubleAnime);
            }
            else if (this.MarqueeDirection == MarqueeDirection.TopToBottom)
            {
                // Centres the text horizontally in the same way as the horizontal cases centre it
                // vertically.
                var centerWidth = this.ActualWidth - tbmarquee.ActualWidth;
                tbmarquee.Margin = new Thickness(centerWidth / 2, 0, 0, 0);
                DoubleAnimation doubleAnime = new DoubleAnimation();
                // The text starts just above the top edge and Top increases until the text passes
                // the bottom.
                doubleAnime.From = -tbmarquee.ActualHeight;
                doubleAnime.To = this.ActualHeight;
                doubleAnime.RepeatBehavior = RepeatBehavior.Forever;
                doubleAnime.Duration = new Duration(TimeSpan.FromSeconds(this.MarqueeTimeInSeconds));
                return new KeyValuePair<DependencyProperty, DoubleAnimation>(Canvas.TopProperty, doubleAnime);
            }
            else if (this.MarqueeDirection == MarqueeDirection.BottomToTop)
            {
                var centerWidth = this.ActualWidth - tbmarquee.ActualWidth;
                tbmarquee.Margin = new Thickness(centerWidth / 2, 0, 0, 0);
                DoubleAnimation doubleAnime = new DoubleAnimation();
                doubleAnime.From = -tbmarquee.ActualHeight;
                doubleAnime.To = this.ActualHeight;
                doubleAnime.RepeatBehavior = RepeatBehavior.Forever;
                doubleAnime.Duration = new Duration(TimeSpan.FromSeconds(this.MarqueeTimeInSeconds));
                // Canvas.Bottom is animated, so a rising value moves the text upward.
                return new KeyValuePair<DependencyProperty, DoubleAnimation>(Canvas.BottomProperty, doubleAnime);
            }
            else
            {
                // Any other enum value yields a pair of nulls.
                return new KeyValuePair<DependencyProperty, DoubleAnimation>(null, null);
            }
        }
     }
}
