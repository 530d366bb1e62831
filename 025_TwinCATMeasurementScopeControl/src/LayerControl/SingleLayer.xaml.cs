/*
 * Tells a single click on the layer expander apart from a double click. Both preview handlers mark
 * the mouse event handled so the expander does not toggle by itself. A left press schedules an
 * expand/collapse toggle 200 ms later, and a double click inside that window cancels it through
 * the shared CancellationTokenSource and highlights the layer instead. Enter in a text box commits
 * its binding at once.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Interaction logic for SingleLayer.xaml
    /// </summary>
    public partial class SingleLayer : UserControl
    {
        /// <summary>
        /// Pending delayed toggle; a press queues no second toggle while this one is still waiting.
        /// </summary>
        private Task expanderTask;
        private CancellationTokenSource ctSource;

        public SingleLayer()
        {
            InitializeComponent();
        }

        private void Expander_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (expanderTask != null && ctSource != null)
            {
                ctSource.Cancel();
            }

            if (this.DataContext is ChartLayerSettingsVM chartLayer)
            {
                chartLayer.HighlightLayer();
            }
            else if (this.DataContext is EchoLayerSettingsVM echoLayer)
            {
                echoLayer.HighlightLayer();
            }
        }

        private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ctSource = new CancellationTokenSource();

                if (expanderTask == null || (expanderTask.Status >= TaskStatus.WaitingForChildrenToComplete))
                {
                    // The lambda reads the ctSource field when it runs, not the source it was
                    // started with, so cancelling a newer source from a later press also stops
                    // this toggle. Example: press at 0 ms, double click at 150 ms, and the check
                    // at 200 ms sees the cancel, so nothing toggles.
                    expanderTask = Task.Delay(200, ctSource.Token).ContinueWith(t =>
                    {
                        if (!ctSource.IsCancellationRequested)
                        {
                            ExpandExpander();
                        }

                    }, ctSource.Token);
                }
            }
        }

        private void ExpandExpander()
        {
            // The continuation runs on a thread-pool thread, so the view model is changed on the
            // UI thread through the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                if (this.DataContext is SingleLayerVM vm)
                {
                    vm.IsExpanded = !vm.IsExpanded;
                }
            });
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb && e.Key == Key.Enter)
                tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
