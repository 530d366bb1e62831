namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using TwinCAT.Measurement.Scope.API;


    /// <summary>
    /// Interaction logic for VideoPlayer.xaml
    /// </summary>
    public partial class VideoPlayer : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VideoPlayer"/> class.
        /// </summary>
        public VideoPlayer()
        {
            InitializeComponent();

            // The timeline layout follows the view model, so every new DataContext must subscribe
            // to its ShowTimelineChanged event and apply the heights.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(VideoPlayer_DataContextChanged);
        }

        /// <summary>
        /// Clears the DataContext.
        /// </summary>
        public void ClearDataContext()
        {
            // Call this before discarding the control. Otherwise the view model's event keeps a
            // reference to this control.
            if (this.DataContext != null)
            {
                VideoPlayerVM vm = this.DataContext as VideoPlayerVM;
                if (vm != null)
                {
                    vm.ShowTimelineChanged -= VideoPlayerVM_ShowTimelineChanged;
                }
            }
        }

        /// <summary>
        /// Handles the DataContextChanged event of the VideoPlayer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void VideoPlayer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler on the previous DataContext is not removed here; unsubscribing is done
            // only in ClearDataContext.
            VideoPlayerVM vm = this.DataContext as VideoPlayerVM;
            if(vm != null)
            {
                vm.ShowTimelineChanged += VideoPlayerVM_ShowTimelineChanged;
                RefreshGridHeights();
            }
        }

        /// <summary>
        /// Handles the ShowTimelineChanged event of the view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void VideoPlayerVM_ShowTimelineChanged(object sender, EventArgs e)
        {
            RefreshGridHeights();
        }

        /// <summary>
        /// Refreshes the grid heights.
        /// </summary>
        private void RefreshGridHeights()
        {
            VideoPlayerVM vm = this.DataContext as VideoPlayerVM;
            if (vm != null)
            {
                if (vm.ShowTimeline)
                {
                    // The height is set before MinHeight, so restoring the timeline gets back its
                    // default 100-pixel row and 2-pixel splitter.
                    TimeLineHeightDef.Height = new GridLength(100);
                    TimeLineHeightDef.MinHeight = 100;
                    SplitterHeightDef.Height = new GridLength(2);
                }
                else
                {
                    // MinHeight must drop to 0 before the height does; otherwise the 100-pixel
                    // minimum would keep the row visible even with a height of 0.
                    TimeLineHeightDef.MinHeight = 0;
                    TimeLineHeightDef.Height = new GridLength(0);
                    // The splitter row is collapsed too, so the user cannot drag the hidden
                    // timeline back open.
                    SplitterHeightDef.Height = new GridLength(0);
                }
            }           
        }

        /// <summary>
        /// Handles the KeyDown event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TextBox textBox = sender as TextBox;

                if (textBox != null)
                {
                    // The binding uses UpdateSourceTrigger=Explicit, so the typed position reaches
                    // the view model only when Return is pressed, not on each keystroke.
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }

            }
        }

        /// <summary>
        /// Handles the MouseMove event of the Rectangle control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs" /> instance containing the event data.</param>
        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts on any move with the left button held. DoDragDrop blocks until the
            // drop ends, so each press starts at most one drag.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                VideoPlayerVM player = this.DataContext as VideoPlayerVM;

                if (player != null)
                {
                    DataObject dataObject = player.GetDragData();
                    DragDrop.DoDragDrop(sender as Rectangle, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
        }
    }
}
