/*
 * A WPF timeline control that sizes its picture strip and label row from its own measured widths
 * and writes the results into a TimeLineVM data context. When the data context is set to a
 * TimeLineVM, it subscribes to that view model's RefreshPictureAmount and RefreshLabelAmount
 * events. Those events, visibility changes and size changes of the item strip or the grid
 * recompute the picture count, image width and label count. ImageWidth and ShowLargeImageControl
 * raise PropertyChanged so bindings follow them. ClearDataContext removes the two subscriptions
 * before dropping the context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for TimeLineControl.xaml
    /// </summary>
    public partial class TimeLineControl : UserControl, INotifyPropertyChanged
    {
        internal const int MARGINWIDTH = 2;
        internal const int TIMELINEMARGIN = 32;
        internal const int MAGNIFIER_ARROW_TO_BORDER_SHIFT = 25;

        /// <summary>
        /// Starts at the same fixed width that background mode sets later.
        /// </summary>
        private double _ImageWidth = 46;

        public TimeLineControl()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(TimeLineControl_DataContextChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(TimeLineControl_IsVisibleChanged);
            ItemsControlC.SizeChanged += new SizeChangedEventHandler(ItemsControlC_SizeChanged);
        }

        public double ImageWidth
        {
            get
            {
                return _ImageWidth;
            }
            set
            {
                if (_ImageWidth != value)
                {
                    _ImageWidth = value;
                    ImageWidthChanged();
                }
            }
        }

        public void ImageWidthChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("ImageWidth"));
            }
        }


        private bool _ShowLargeImageControl = true;
        public bool ShowLargeImageControl
        {
            get
            {
                return _ShowLargeImageControl;
            }
            set
            {
                if (_ShowLargeImageControl != value)
                {
                    _ShowLargeImageControl = value;
                    ShowLargeImageControlChanged();
                }
                // Runs on every set, even when the value is unchanged, so the view model's
                // ShowAllInBackground is re-synced each time the picture layout is recalculated.
                RefreshState();
            }
        }

        public void ShowLargeImageControlChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("ShowLargeImageControl"));
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        private void RefreshBackgroundDesign()
        {
            // Dispatcher.Invoke runs the layout on the control's UI thread and blocks the caller
            // until it finishes, so ActualWidth is read there.
            Dispatcher.Invoke(new System.Action(() =>
            {
                TimeLineVM vm = this.DataContext as TimeLineVM;
                if (vm != null && vm != null && vm.ScopeMember != null && vm.ImageMarker != null && vm.ImageMarker.ImageAcquisition != null)
                {
                    // calc max count of pictures 
                    {
                        // Assumes about 50 pixels per picture; for example, ActualWidth 520 gives
                        // 10.4, truncated to 10, plus 2 makes 12.
                        int pictureAmountShowAll = (int)((ItemsControlC.ActualWidth) / 50.0) + 2; // two helper pictures for better scrolling effect
                        long tmp = vm.DisplayWidth;
                        // Number of samples that fit in the displayed span; for example,
                        // DisplayWidth 1000 with SampleTime 100 gives 10.
                        int pictureAmountInDisplayMode = (int)(tmp / (long)((ulong)vm.ImageMarker.ImageAcquisition.SampleTime));

                        // If the visible range holds at least as many samples as the strip has
                        // slots, the pictures are stretched to fill the strip; otherwise a fixed
                        // width is used and the count follows the samples.
                        if (pictureAmountShowAll <= pictureAmountInDisplayMode)
                        {
                            // set show all
                            ShowLargeImageControl = true;
                            vm.PictureAmount = pictureAmountShowAll;
                            // Subtracts 4 per picture for spacing; 520 / 12 − 4 is about 39.3.
                            ImageWidth = ItemsControlC.ActualWidth / ((double)pictureAmountShowAll) - 4;
                        }
                        else
                        {
                            // set show all in background
                            ShowLargeImageControl = false;
                            // With the figures above, 10 + 2 gives 12 pictures, each 46 wide.
                            vm.PictureAmount = pictureAmountInDisplayMode + 2;
                            ImageWidth = 46;

                        }
                    }
                }
            }));
        }

        private void CalcLabelAmount()
        {
            TimeLineVM vm = this.DataContext as TimeLineVM;
            if (vm != null)
            {
                int margin = 60;
                int labelwidth = 80;
                // Reserves 60 pixels and gives each label 80; a width of 700 yields (700 − 60) /
                // 80 = 8, and widths under 60 truncate toward zero.
                vm.LabelAmount = (int)((TimeLineGrid.ActualWidth - margin) / labelwidth);
            }
        }

        internal void ClearDataContext()
        {
            TimeLineVM villm = this.DataContext as TimeLineVM;
            if (villm != null)
            {
                // Unsubscribes first so the detached view model stops calling back into this
                // control.
                villm.RefreshPictureAmount -= new EventHandler(TimeLineControl_RefreshPictureAmount);
                villm.RefreshLabelAmount -= new EventHandler(TimeLineVM_RefreshLabelAmount);
            }
            this.DataContext = null;
        }

        private void RefreshState()
        {
            TimeLineVM vm = this.DataContext as TimeLineVM;
            if (vm != null)
            {
                // Only in non-live mode does the background flag follow the inverse of
                // ShowLargeImageControl.
                if (vm.ImageMarker.Live == false)
                {
                    vm.ShowAllInBackground = !(ShowLargeImageControl);
                }
            }
        }

        private void TimeLineControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Update
            TimeLineVM v = this.DataContext as TimeLineVM;

            if (v != null)
            {         
                v.RefreshPictureAmount += new EventHandler(TimeLineControl_RefreshPictureAmount);
                v.RefreshLabelAmount += new EventHandler(TimeLineVM_RefreshLabelAmount);
                // Picture layout and label count are both recalculated right away so the new view
                // model starts with values matching the current size.
                RefreshBackgroundDesign();
                CalcLabelAmount();
            }
           
        }

        void TimeLineControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshBackgroundDesign();
            CalcLabelAmount();
        }

        private void TimeLineVM_RefreshLabelAmount(object sender, EventArgs e)
        {
            CalcLabelAmount();
        }


        void TimeLineControl_RefreshPictureAmount(object sender, EventArgs e)
        {
            RefreshBackgroundDesign();
        }

        void ItemsControlC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshBackgroundDesign();
        }


        private void TimeLineGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalcLabelAmount();
        }

    }



}
