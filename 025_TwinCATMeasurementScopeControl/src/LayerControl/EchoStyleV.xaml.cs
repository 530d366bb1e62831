/*
 * Tells a single left click on the expander header from a double click. A click starts a 200 ms
 * delay that then toggles the expander, and a double click within that time cancels the toggle and
 * highlights the chart layer instead.
 */
namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for EchoStyleV.xaml
    /// </summary>
    public partial class EchoStyleV : UserControl
    {
        /// <summary>
        /// Pending delayed toggle; null until the first left click.
        /// </summary>
        private Task expanderTask;
        private CancellationTokenSource ctSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="EchoStyleV"/> class.
        /// </summary>
        public EchoStyleV()
        {
            this.InitializeComponent();
        }

        private void Expander_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Cancelling here stops the pending toggle, so a double click only highlights and does
            // not also flip the expander.
            if (this.expanderTask != null && this.ctSource != null)
            {
                this.ctSource.Cancel();
            }

            var model = this.DataContext as EchoStyleVM;
            model?.ChartLayer?.Highlight();
        }

        private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.ctSource = new CancellationTokenSource();

                // A new delay starts only after the previous task has reached a final state
                // (completed, cancelled or faulted), so rapid clicks queue no second toggle.
                if (this.expanderTask == null || this.expanderTask.Status >= TaskStatus.RanToCompletion)
                {
                    this.expanderTask = Task
                            .Delay(200, this.ctSource.Token)
                            .ContinueWith(t => { 
                                // Reads the field when the delay ends, so this is the source from
                                // the most recent mouse down.
                                if (!this.ctSource.IsCancellationRequested)  
                                { 
                                    this.ExpandExpander(); 
                                } 
                            }, 
                            this.ctSource.Token);
                }
            }
        }

        private void ExpandExpander()
        {
            // The continuation runs off the UI thread, so the toggle is passed to the dispatcher.
            this.Dispatcher.Invoke(new Action(() => 
                { 
                    this.Expan.IsExpanded = !this.Expan.IsExpanded;
                }));
        }
    }
}
