/*
 * Hosts a record tree whose DataContext is a new RecordListVM, reached through ViewModel. It
 * tracks the width of the tree's inner ScrollViewer and publishes TreeViewWidth, with HeaderWidth
 * and RecordWidth derived from it, through PropertyChanged. It mirrors tree selection into the
 * view model's SelectedRecords and SelectedRecord. RefreshColors swaps brush resources and hands
 * the colors to the view model. The ScrollViewer is looked up lazily once the tree has items; from
 * then on its scroll events drive the width updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for RecordListUC.xaml
    /// </summary>
    partial class RecordListUC : UserControl, INotifyPropertyChanged
    {
        #region Member fields
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Cached inner ScrollViewer. While it is null, the tree's Loaded and SizeChanged retry the
        /// lookup; once it is found, those handlers do nothing.
        /// </summary>
        ScrollViewer _scrollViewer = null;

        double _treeViewWidth;

        double _headerWidth;

        double _recordWidth;

        /// <summary>
        /// Adjustment carried across scroll events: either 0, or the last viewport shrink between
        /// 14 and 22 pixels stored as a negative value.
        /// </summary>
        double _widthOffset;

        private RecordVM lastSelection = null;
        #endregion

        #region ctors
        public RecordListUC()
        {
            CustomComponentInitializer.internatInitializeComponent(
            this,
            ref this._contentLoaded,
            "TwinCAT.TargetBrowser.Control",
            "Controls/RecordWindow/RecordListUC");
            // Each control gets its own view model. If DataContext is replaced with something
            // other than a RecordListVM, ViewModel returns null.
            this.DataContext = new RecordListVM();
            this.tvRecordList.Loaded += new RoutedEventHandler(TvRecordList_Loaded);
            this.tvRecordList.SizeChanged += new SizeChangedEventHandler(TvRecordList_SizeChanged);
        }
        #endregion

        internal RecordListVM ViewModel { get { return this.DataContext as RecordListVM; } }

        public double TreeViewWidth
        {
            get
            {
                return _treeViewWidth;
            }
            // No equality check, so every assignment notifies and re-derives HeaderWidth and
            // RecordWidth.
            private set
            {
                _treeViewWidth = value;
                this.OnTreeViewWidthChanged();
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TreeViewWidth"));

            }
        }
        private void OnTreeViewWidthChanged()
        {
            // Example: a tree width of 300 gives header 298 and record 290.
            this.HeaderWidth = this._treeViewWidth - 2;
            this.RecordWidth = this._treeViewWidth - 10;
        }

        public double HeaderWidth
        {
            get
            {
                return _headerWidth;
            }
            private set
            {
                _headerWidth = value;                
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HeaderWidth"));

            }
        }

        public double RecordWidth
        {
            get
            {
                return _recordWidth;
            }
            private set
            {
                _recordWidth = value;               
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RecordWidth"));
            }
        }

        public void RefreshColors(TargetBrowserColors colors)
        {
            // Replaces the three brush resources by key.
            this.Resources["BackgroundColor"] = new System.Windows.Media.SolidColorBrush(colors.ControlLightBackground);
            this.Resources["ForegroundColor"] = new System.Windows.Media.SolidColorBrush(colors.TextColor);
            this.Resources["SplitterColor"] = new System.Windows.Media.SolidColorBrush(colors.LightSeparatorColor);

            Setter stl = new Setter();
            stl.TargetName = "Border";
            stl.Property = TreeViewItem.BackgroundProperty;
            stl.Value = new System.Windows.Media.SolidColorBrush(colors.SelectionColor);

            FrameworkElementFactory fef = new FrameworkElementFactory(typeof(Border));
            fef.Name = "Border";
            fef.SetValue(Border.NameProperty, "Border");
            fef.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            fef.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            fef.SetValue(Border.MarginProperty, new Thickness(1));
            fef.AppendChild(new FrameworkElementFactory(typeof(GridViewRowPresenter)));

            ControlTemplate ct = new ControlTemplate();
            ct.TargetType = typeof(TreeViewItem);
            ct.VisualTree = fef;

            Setter teplate = new Setter();
            teplate.Property = TreeViewItem.TemplateProperty;
            teplate.Value = ct;

            // The view model receives the colors only when DataContext is a RecordListVM.
            if (this.ViewModel != null) this.ViewModel.SetColors(colors);
        }

        /// <summary>
        /// Goes two levels down the visual tree, taking the tree's first child and then that
        /// child's first child as the ScrollViewer. It returns early while the tree has no items,
        /// leaving the width unchanged. With a ScrollViewer it uses the larger of ExtentWidth and
        /// ActualWidth so the width covers scrolled content. Exceptions are caught and ignored.
        /// </summary>
        private void SetTreeViewWidth()
        {
            try
            {
                if (_scrollViewer == null)
                {
                    if (this.tvRecordList.Items.Count == 0) return;
                    var obj = System.Windows.Media.VisualTreeHelper.GetChild(this.tvRecordList, 0);
                    if (obj != null)
                    {
                        _scrollViewer = System.Windows.Media.VisualTreeHelper.GetChild(obj, 0) as ScrollViewer;
                        if (_scrollViewer != null)
                        {
                            _scrollViewer.SizeChanged += new SizeChangedEventHandler(TvRecordList_SizeChanged);
                            // From here on, ScrollChanged is what recalculates the width.
                            _scrollViewer.ScrollChanged += new ScrollChangedEventHandler(_scrollViewer_ScrollChanged);
                        }
                    }
                }

                if (_scrollViewer != null)
                {
                    TreeViewWidth = Math.Max(this._scrollViewer.ExtentWidth, this._scrollViewer.ActualWidth);
                    
                }
                else
                {
                    TreeViewWidth = this.tvRecordList.ActualWidth;
                }
            }
            catch { }
        }

        /// <summary>
        /// The OriginalSource check ignores SelectionChanged events bubbling up from nested
        /// controls. The result starts from the current SelectedRecords, appends added records not
        /// yet present, then drops removed ones; for example {A} with B added and A removed becomes
        /// {B}.
        /// </summary>
        private void TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is TreeView)) return;
            if (e.OriginalSource != this.tvRecordList) return;

            List<RecordVM> unSelectedRecords = new List<RecordVM>();
            unSelectedRecords.AddRange(this.ViewModel.SelectedRecords);
            foreach (var added in e.AddedItems)
            {
                var rec = added as RecordVM;
                if (rec != null && !unSelectedRecords.Contains(rec))
                {
                    unSelectedRecords.Add(rec);
                }
            }

            foreach (var removed in e.RemovedItems)
            {
                var rec = removed as RecordVM;
                if (rec != null && unSelectedRecords.Contains(rec))
                {
                    unSelectedRecords.Remove(rec);
                }
            }

            this.ViewModel.SelectedRecords = unSelectedRecords;
        }

        private void TvRecordList_Loaded(object sender, RoutedEventArgs e)
        {
            if (_scrollViewer == null) SetTreeViewWidth();            
        }

        private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.SetTreeViewWidth();

            // A viewport shrink strictly between 14 and 22 pixels is stored as the offset, and a
            // growth in that band resets it to 0; any other change keeps the previous offset.
            if (e.ViewportWidthChange < -14 && e.ViewportWidthChange > -22)
            {
                _widthOffset = e.ViewportWidthChange;
            }
            else if (e.ViewportWidthChange > 14 && e.ViewportWidthChange < 22)
            {
                _widthOffset = 0;
            }

            // Applies the offset to the width just computed; for example 400 with offset -17
            // becomes 383. TreeViewWidth therefore notifies twice per scroll event.
            this.TreeViewWidth = this.TreeViewWidth + _widthOffset;
        }

        private void TvRecordList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_scrollViewer == null) SetTreeViewWidth();          
        }

        /// <summary>
        /// Selecting one item replaces the whole selection list with just that record and also sets
        /// SelectedRecord.
        /// </summary>
        private void _Selected(object sender, RoutedEventArgs e)
        {
            var newTI = this.tvRecordList.SelectedItem;
            if (newTI == null) return;
            if (this.ViewModel != null && newTI is RecordVM)
            {
            var sr = new List<RecordVM>();
            sr.Add((RecordVM)newTI);
            this.ViewModel.SelectedRecord = (RecordVM)newTI;
            this.ViewModel.SelectedRecords = sr;
            }
        }

        private void _Unselected(object sender, RoutedEventArgs e)
        {
            // Records the item still selected at the moment of unselection.
            this.lastSelection = this.tvRecordList.SelectedItem as RecordVM;
            object x = e.OriginalSource;
            object y = e.Source;

            x.GetType();
            y.GetType();
        }

        private void lvRecordList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
