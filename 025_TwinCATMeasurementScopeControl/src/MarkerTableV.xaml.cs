/*
 * Hosts a marker table as a user control and supplies the WPF helpers its XAML uses. When the
 * DataContext becomes a MarkerTableVM, the control subscribes to its PropertyChanged and copies
 * the view model's colors into keyed brush resources, refreshing them whenever a property ending
 * in "Color" changes. Clicks select the table or Ctrl-toggle its IsSelected, and a copy command
 * puts the view model's clipboard string on the clipboard. ConfigToDynamicGridViewConverter turns
 * the column configuration collection into a GridView whose columns, headers and widths bind back
 * to those configs, and ElementSelectionSelector picks the cell control of the leading selector
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using System.Collections.ObjectModel;
using System.Windows.Markup;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for MarkerTableV.xaml
    /// </summary>
    public partial class MarkerTableV : System.Windows.Controls.UserControl
    {
        public MarkerTableV()
        {
            TwinCAT.Measurement.WizardBase.CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.Measurement.Scope.Control", "Marker/MarkerTableV");
            DataContextChanged += MarkerTableV_DataContextChanged;
        }

        /// <summary>
        /// Only a MarkerTableVM context is subscribed and gets its colors pushed at once; any other
        /// context, null included, leaves the current brushes in place.
        /// </summary>
        void MarkerTableV_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is MarkerTableVM)
            {
                (DataContext as MarkerTableVM).PropertyChanged += Mtvm_PropertyChanged;
                UpdateColors();
            }
        }

        void Mtvm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A name such as "ForegroundColor" or "BorderColor" refreshes all seven brushes; a
            // null or empty name, which signals that every property changed, does not.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName.EndsWith("Color"))
            {
                UpdateColors();
            }
        }

        /// <summary>
        /// Rebuilds the brushes that the XAML looks up by key, copying all four ARGB components;
        /// the keys don't all match the property names, e.g. DarkControlColor feeds "ControlColor"
        /// and LightControlColor feeds "LightBackground".
        /// </summary>
        private void UpdateColors()
        {
            var dataContext = DataContext as MarkerTableVM;
            if (dataContext != null)
            {
                Resources["ForegroundColor"] = new SolidColorBrush(Color.FromArgb(dataContext.ForegroundColor.A, dataContext.ForegroundColor.R,
                    dataContext.ForegroundColor.G, dataContext.ForegroundColor.B));
                Resources["SelectionColor"] = new SolidColorBrush(Color.FromArgb(dataContext.SelectedColor.A, dataContext.SelectedColor.R,
                    dataContext.SelectedColor.G, dataContext.SelectedColor.B));
                Resources["BackgroundColor"] = new SolidColorBrush(Color.FromArgb(dataContext.BackgroundColor.A, dataContext.BackgroundColor.R,
                    dataContext.BackgroundColor.G, dataContext.BackgroundColor.B));
                Resources["ControlColor"] = new SolidColorBrush(Color.FromArgb(dataContext.DarkControlColor.A, dataContext.DarkControlColor.R,
                    dataContext.DarkControlColor.G, dataContext.DarkControlColor.B));
                Resources["LightBackground"] = new SolidColorBrush(Color.FromArgb(dataContext.LightControlColor.A, dataContext.LightControlColor.R,
                    dataContext.LightControlColor.G, dataContext.LightControlColor.B));
                Resources["SplitterColor"] = new SolidColorBrush(Color.FromArgb(dataContext.SplitterColor.A, dataContext.SplitterColor.R,
                    dataContext.SplitterColor.G, dataContext.SplitterColor.B));
                Resources["BorderColor"] = new SolidColorBrush(Color.FromArgb(dataContext.BorderColor.A, dataContext.BorderColor.R,
                    dataContext.BorderColor.G, dataContext.BorderColor.B));
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before child controls can handle the click;
        /// Ctrl+click toggles the table's selection, a plain click always sets it.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                (DataContext as MarkerTableVM).IsSelected = !(DataContext as MarkerTableVM).IsSelected;
            }
            else
            {
                (DataContext as MarkerTableVM).IsSelected = true;
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataContext != null)
            {
                var mtvm = DataContext as MarkerTableVM;
                if (mtvm != null)
                {
                    // A command parameter equal to the string "True" passes true to
                    // GetClipboardString; any other parameter passes false.
                    Clipboard.SetText(mtvm.GetClipboardString(e.Parameter.Equals("True")));
                }
            }
        }
    }

    /// <summary>
    /// Builds the marker table's GridView from the column configs: first a marker selector column,
    /// then one column per CC_ElementChooser in SortPriority order, each with a header control, a
    /// Remove menu and a width bound two-way to its config.
    /// </summary>
    public class ConfigToDynamicGridViewConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var gridView = new GridView { AllowsColumnReorder = false };

            if (value is ObservableCollection<API.Model.ColumnConfig> columnConfigs)
            {
                GridViewColumn column = new GridViewColumn()
                {
                    Header = "Select Marker",
                    CellTemplateSelector = new ElementSelectionSelector()
                };
                gridView.Columns.Add(column);

                // Resizing the selector column writes its width back to the first
                // CC_MarkerSelector in the configs; with no such config the binding source is
                // null.
                Binding binding = new Binding("Width")
                {
                    Mode = BindingMode.TwoWay,
                    Source = columnConfigs.OfType<CC_MarkerSelector>().FirstOrDefault()
                };
                BindingOperations.SetBinding(gridView.Columns.Last(), GridViewColumn.WidthProperty, binding);

                // order list of columns by sort priority
                var sortedColumns = new ObservableCollection<API.Model.ColumnConfig>(columnConfigs.OfType<API.Model.CC_ElementChooser>().OrderBy(x => x.ElementSelector.ReferencedMember.SortPriority));

                // Index i drives both the chooser picked for the header and the cell path
                // Values[i].Value, so each row's Values at index i belongs to the i-th chooser in
                // sort order; e.g. choosers with priorities 2, 0, 1 become columns 1, 2, 3 showing
                // Values[1], Values[2], Values[0] of the priority-0, 1, 2 choosers respectively,
                // in that sorted order.
                for (int i = 0; i < sortedColumns.OfType<API.Model.CC_ElementChooser>().Count(); i++)
                {
                    ElementSelectionVM selection = sortedColumns.OfType<API.Model.CC_ElementChooser>().ElementAt(i).ElementSelector;

                    // Only OneElementSelection_VM and TwoElementSelection_VM get a header control
                    // here, each with the selection view model as its DataContext.
                    UserControl userControl = null;
                    if (selection is API.Model.OneElementSelection_VM)
                    {
                        var es = selection as API.Model.OneElementSelection_VM;
                        userControl = new OneElementSelection();
                        userControl.DataContext = es;
                    }
                    else if (selection is API.Model.TwoElementSelection_VM)
                    {
                        var es = selection as API.Model.TwoElementSelection_VM;
                        userControl = new TwoElementSelection();
                        userControl.DataContext = es;
                    }

                    // The Remove item compares the menu item's DataContext by reference with each
                    // chooser's ElementSelector and removes the first matching config from the
                    // original collection.
                    userControl.ContextMenu = new ContextMenu();
                    MenuItem removeItem = new MenuItem()
                    {
                        Header = "Remove"
                    };
                    removeItem.Click += (object o, RoutedEventArgs a) =>
                    {
                        var menuItem = o as MenuItem;
                        if (menuItem != null)
                        {
                            var selectionConfig = columnConfigs.OfType<API.Model.CC_ElementChooser>().FirstOrDefault(x => x.ElementSelector == menuItem.DataContext);
                            if(selectionConfig!=null)
                            {
                                columnConfigs.Remove(selectionConfig);
                            }
                        }
                    };
                    userControl.ContextMenu.Items.Add(removeItem);

                    // The header is the selection control itself, and each row's cell shows
                    // Values[i].Value for this column's index.
                    GridViewColumn gvc = new GridViewColumn()
                    {
                        Header = userControl,
                        DisplayMemberBinding = new Binding(string.Format("Values[{0}].Value", i))
                        {
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        }
                    };

                    gridView.Columns.Add(gvc);

                    // Width is bound two-way to this column's chooser config, so a user resize is
                    // stored there.
                    Binding columnBinding = new Binding("Width")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = sortedColumns.OfType<API.Model.CC_ElementChooser>().ElementAt(i)
                    };
                    BindingOperations.SetBinding(gridView.Columns.Last(), GridViewColumn.WidthProperty, columnBinding);
                }

                return gridView;
            }

            
            // Anything other than an ObservableCollection of ColumnConfig yields
            // Binding.DoNothing, so the binding leaves the target's current view unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Any non-null value shows the element; null collapses it, so it takes no layout space.
    /// </summary>
    public class StyleToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value == null ? Visibility.Collapsed : Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Picks the selector cell for a marker table row: a OneElementSelection when the row's
    /// ElementSelector is a OneElementSelection_VM, otherwise a TwoElementSelection.
    /// </summary>
    public class ElementSelectionSelector : DataTemplateSelector
    {
        public ElementSelectionSelector()
        {
            // One binding describes both templates; each generated control gets its DataContext
            // bound two-way to the row's ElementSelector.
            var dataContextBinding = new Binding("ElementSelector")
            {
                Mode = BindingMode.TwoWay
            };

            var selectOneBlock = new FrameworkElementFactory(typeof(OneElementSelection));
            selectOneBlock.SetBinding(FrameworkElement.DataContextProperty, dataContextBinding);
            SelectOne = new DataTemplate
            {
                VisualTree = selectOneBlock
            };

            var selectTwoBlock = new FrameworkElementFactory(typeof(TwoElementSelection));
            selectTwoBlock.SetBinding(FrameworkElement.DataContextProperty, dataContextBinding);
            SelectTwo = new DataTemplate
            {
                VisualTree = selectTwoBlock
            };
        }

        public DataTemplate SelectOne { get; set; }
        public DataTemplate SelectTwo { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var markerTableRow = item as MarkerTable_RowVM;
            if(markerTableRow != null)
            {
                if(markerTableRow.ElementSelector is API.Model.OneElementSelection_VM)
                {
                    return SelectOne;
                }
                else
                {
                    // Any other selector type, null included, gets the two-element template.
                    return SelectTwo;
                }
            }

            // Items that are not MarkerTable_RowVM fall back to the single-element template.
            return SelectOne;
        }
    }

    /// <summary>
    /// Inverts bools in both directions, so converting and converting back round-trip; non-bool
    /// values such as null pass through unchanged.
    /// </summary>
    public class NegateBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
                return !b;

            return value; // avoid exception in designer
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
                return !b;

            return value; // avoid exception in designer
        }
    }
}
