/*
 * Shows a short success or error flash: a fade-in followed by a fade-out of the rectOk or
 * rectError element, which is then hidden. SetOk and SetError marshal their work onto the
 * element's dispatcher with Invoke, so the calling thread blocks until the dispatcher has run the
 * delegate. Each fade-in takes 500 ms. Its Completed handler (Da_CompletedOk or Da_CompletedError)
 * starts a 500 ms fade-out, so a flash lasts about one second. When the fade-out ends, the
 * element's Visibility is set to Hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;



namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for StatusFlashUC.xaml
    /// </summary>
    public partial class StatusFlashUC : UserControl
    {
        public StatusFlashUC()
        {
            // Loads the control's markup through a helper instead of InitializeComponent. The
            // helper gets the assembly name and the component path, and _contentLoaded is passed
            // by reference.
            TwinCAT.TargetBrowser.Utilities.CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.TargetBrowser.Control", "Controls/RecordWindow/StatusFlashUC");
        }

        /// <summary>
        /// Called if the operation succeeded.
        /// </summary>
        public void SetOk()
        {
            // Invoke at Normal priority lets callers on any thread use this method. Unlike
            // SetError, an exception thrown here reaches the caller.
            this.rectOk.Dispatcher.Invoke( DispatcherPriority.Normal, new Action(
                                () => 
                                {
                                    System.Windows.Media.Animation.DoubleAnimation da = new System.Windows.Media.Animation.DoubleAnimation();
                                    da.From = 0.0;
                                    da.To = 1.0;
                                    // Fades from 0.0 to 1.0 over 500 ms. Chaining Da_CompletedOk
                                    // onto Completed makes the fade-out start only after the sign
                                    // is fully opaque.
                                    da.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 500));
                                    da.Completed += this.Da_CompletedOk;

                                    this.rectOk.Visibility = System.Windows.Visibility.Visible;
                                    // The element is made visible before the animation begins, so
                                    // the fade-in can be seen even if a previous flash left it
                                    // Hidden.
                                    this.rectOk.BeginAnimation(OpacityProperty, da); 
                                }));
        }
        /// <summary>
        /// Called if an error occured.
        /// </summary>
        public void SetError()        
        {
            try
            {
                // Runs at Background priority, and any exception from Invoke or the animation
                // setup is caught and dropped. Reporting an error therefore never throws to the
                // caller.
                this.rectError.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                               () =>
                               {
                                   System.Windows.Media.Animation.DoubleAnimation da = new System.Windows.Media.Animation.DoubleAnimation();
                                   da.From = 0.0;
                                   da.To = 1.0;
                                   da.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 500));
                                   da.Completed += this.Da_CompletedError;

                                   this.rectError.Visibility = System.Windows.Visibility.Visible;
                                   this.rectError.BeginAnimation(OpacityProperty, da);
                               }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called, if the animation to show the ok or error sign ends.
        /// Hides the ok sign.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void Da_CompletedOk(object sender, EventArgs e)
        {
            // Runs on the dispatcher after the fade-in ends. It builds the mirror animation, from
            // 1.0 down to 0.0 over 500 ms, so the sign disappears smoothly.
            this.rectOk.Dispatcher.Invoke( DispatcherPriority.Background, new Action(
                                () =>
                                {
                                    System.Windows.Media.Animation.DoubleAnimation da = new System.Windows.Media.Animation.DoubleAnimation();
                                    da.From = 1.0;
                                    da.To = 0.0;
                                    da.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 500));
                                    // Once the fade-out completes, rectOk is set to Hidden rather
                                    // than Collapsed, so it keeps its layout space.
                                    da.Completed += (s, ev) =>
                                    {
                                        this.rectOk.Dispatcher.Invoke( DispatcherPriority.Background, new Action(() =>
                                        {
                                            this.rectOk.Visibility = System.Windows.Visibility.Hidden;
                                        }));
                                    };
                                    this.rectOk.BeginAnimation(OpacityProperty, da);
                                }));
        }
        /// <summary>
        /// Called, if the animation to show the ok or error sign ends.
        /// Hides the error sign.
        /// </summary>
        void Da_CompletedError(object sender, EventArgs e)
        {
            // Same fade-out and hide sequence as Da_CompletedOk, applied to rectError.
            this.rectError.Dispatcher.Invoke( DispatcherPriority.Background, new Action(
                                () =>
                                {
                                    System.Windows.Media.Animation.DoubleAnimation da = new System.Windows.Media.Animation.DoubleAnimation();
                                    da.From = 1.0;
                                    da.To = 0.0;
                                    da.Duration = new Duration(new System.TimeSpan( 0, 0, 0, 0, 500));
                                    da.Completed += (s, ev) =>
                                    {
                                        this.rectError.Dispatcher.Invoke( DispatcherPriority.Background, new Action(() =>
                                        {
                                            this.rectError.Visibility = System.Windows.Visibility.Hidden;
                                        }));
                                    };
                                    this.rectError.BeginAnimation(OpacityProperty, da);
                                }));
        }
    }
}
