/*
 * Code-behind for the marker window. It creates a MarkerControlVM as its DataContext and connects
 * the view model's width callbacks and messages to the DataGrid and to message boxes. The
 * BindableColumns attached property lets a bound ObservableCollection<DataGridColumn> supply grid
 * columns, adding the existing ones and following later adds, removes and resets. Column widths
 * are read and written by position, and the mouse wheel over the grid scrolls the surrounding
 * ScrollViewer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    /// <summary>
    /// Interaktionslogik für MarkerControlV.xaml
    /// </summary>
    public partial class MarkerControlV : UserControl
    {
        /// <summary>
        /// The default is null; all the work happens in BindableColumnsPropertyChanged when a
        /// collection is assigned.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<DataGridColumn>), typeof(MarkerControlV), new UIPropertyMetadata(null, BindableColumnsPropertyChanged));

        public MarkerControlV()
        {
            InitializeComponent();
            // The view model is created here, so the width and message hooks below are attached to
            // this instance.
            this.DataContext = new MarkerControlVM();
            ((MarkerControlVM)this.DataContext).GetGridWidth += new MarkerControlVM.GetWidths(GetGridWidth);
            ((MarkerControlVM)this.DataContext).SetGridWidths += new MarkerControlVM.SetWidths(SetGridWidths);
            ((MarkerControlVM)this.DataContext).MessageEvent += new EventHandler<ModelMessageEventArgs>(MarkerWindow_MessageEvent);
        }

        private static void BindableColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataGrid girdElement = source as DataGrid;
            var columns = e.NewValue as ObservableCollection<DataGridColumn>;
            // A null or non-matching value leaves the grid unchanged.
            if (columns == null)
                return;

            // Columns already in the collection are added first, and the handler below follows
            // later changes.
            foreach (var column in columns)
                girdElement.Columns.Add(column);

            columns.CollectionChanged += (sender, e2) =>
            {
                switch (e2.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e2.NewItems != null)
                            foreach (DataGridColumn col in e2.NewItems)
                                girdElement.Columns.Add(col);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e2.OldItems != null)
                            foreach (DataGridColumn col in e2.OldItems)
                                girdElement.Columns.Remove(col);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset keeps the first three grid columns and removes all after them.
                        // Example: with 7 columns, index 3 is removed four times, leaving 3.
                        while (girdElement.Columns.Count > 3)
                        {
                            girdElement.Columns.RemoveAt(3);
                        }
                        break;
                    default:
                        break;
                }
            };
        }

        public static void SetBindableColumns(DependencyObject element, ObservableCollection<DataGridColumn> value)
        {
            element.SetValue(BindableColumnsProperty, value);
        }

        public static ObservableCollection<DataGridColumn> GetBindableColumns(DependencyObject element)
        {
            return (ObservableCollection<DataGridColumn>)element.GetValue(BindableColumnsProperty);
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            int rows = ((MarkerControlVM)this.DataContext).MarkerRows.Count;
            int i = (int)e.Row.Margin.Top;
            int j = (int)e.Row.Height;
        }

        // Delegate
        private List<double> GetGridWidth()
        {
            List<double> valueList = new List<double>();
            // Each column is cast to DataGridTemplateColumn, so any other column type throws.
            // DisplayValue is the rendered width.
            foreach (DataGridTemplateColumn col in this.dGrid.Columns)
            {
                valueList.Add(col.Width.DisplayValue);
            }
            return valueList;
        }
        private void SetGridWidths(List<double> values)
        {
            // Stops at the shorter of the two lists, so extra values are ignored and columns
            // without a value keep their width. Each value becomes a pixel width.
            for (int i = 0; i < values.Count && i < dGrid.Columns.Count; i++)
            {
                this.dGrid.Columns[i].Width = new DataGridLength(values[i]);
            }

        }

        private void dGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Integer division: one standard wheel notch of 120 moves 12 pixels, and a positive
            // delta (wheel turned away from the user) scrolls up.
            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - e.Delta / 10);
        }
        
        private void MarkerWindow_MessageEvent(object sender, ModelMessageEventArgs e)
        {
            switch (e.Type)
            {
                case MessageType.Info:
                    MessageBox.Show(e.Message, "Marker Window", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case MessageType.Warning:
                    MessageBox.Show(e.Message, "Marker Window", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                // Error and any unknown type both show the error icon.
                case MessageType.Error:
                default:
                    MessageBox.Show(e.Message, "Marker Window", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
            }
        }
    }
}
