/*
 * Shows one image file in its own window, sized to the bitmap's pixel dimensions plus frame and
 * caption allowances. Once loaded, the window maximizes itself if either dimension exceeds 90% of
 * the working area of its screen. UpdatePicture can be called again to show another image; a
 * missing file or any exception while loading keeps the previous picture and size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for MarkerImageViewer.xaml
    /// </summary>
    public partial class MarkerImageViewer : Window
    {
        public MarkerImageViewer(string imagePath)
        {
            TwinCAT.Measurement.WizardBase.CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.Measurement.Scope.Control", "Marker/MarkerImageViewer");

            UpdatePicture(imagePath);

            Loaded += MarkerImageViewer_Loaded;

            var timeOut = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(5) };
            timeOut.Tick += TimerTick;

    
        }

        /// <summary>
        /// Stops the timer and removes this handler before closing, so one timer closes the window
        /// at most once.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= TimerTick;
            this.Close();
        }

        public void UpdatePicture(string imagePath)
        {
            try
            {
                if (System.IO.File.Exists(imagePath))
                {
                    var bitmap = new BitmapImage(new Uri(imagePath));
                    imageViewer.Source = bitmap;

                    // Example: an 800x600 bitmap with a 4-pixel resize frame gets width 808; the
                    // height adds one frame height plus the caption button width.
                    Width = bitmap.PixelWidth + SystemParameters.ResizeFrameVerticalBorderWidth * 2;
                    Height = bitmap.PixelHeight + SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.WindowCaptionButtonWidth;
                }
            }
            catch (Exception)
            {
            }
        }

        private void MarkerImageViewer_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper hand = new WindowInteropHelper(this);
            var screen = System.Windows.Forms.Screen.FromHandle(hand.Handle);

            // Checks the size set in the constructor; e.g. on a 1920x1080 working area the limits
            // are 1728 and 972, so a 1000-pixel-tall window is maximized.
            if(this.Height>(screen.WorkingArea.Size.Height*0.9) || this.Width>(screen.WorkingArea.Size.Width*0.9))
            {
                WindowState = WindowState.Maximized;
            }
        }

        
    }
}
