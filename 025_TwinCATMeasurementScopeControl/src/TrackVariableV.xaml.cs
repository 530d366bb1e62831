/*
 * A WPF control that lets the user drag its data track out by pressing the left mouse button on a
 * border and moving the mouse, and that passes drag events over its grid to the DataContext view
 * model. A left press sets a flag, and a mouse move while the flag is set fills a DataObject
 * through BeginDragDrop and starts a move drag. IsDragged is true only while that drag runs. A
 * left release or leaving the border clears the flag. Enter, over and drop events on the grid
 * reach the view model with the pointer position relative to that grid.
 */
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaktionslogik für TrackVariableV.xaml
    /// </summary>
    public partial class TrackVariableV : UserControl, INotifyPropertyChanged
    {
        public TrackVariableV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set by a left press on the drag border and cleared by a left release or by the mouse
        /// leaving the border; while it is set, each mouse move tries to start a drag.
        /// </summary>
        private bool _leftMouseButtonPressed = false;
        private bool _isDragged = false;
        public event PropertyChangedEventHandler PropertyChanged;
       
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so setting the same value
        /// twice notifies once.
        /// </summary>
        public bool IsDragged
        {
            get => _isDragged;
            set 
            {
                if(_isDragged != value)
                {
                    _isDragged = value;
                    OnIsDraggedChanged();
                }
            }
        }

        private void OnIsDraggedChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDragged)));
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // Clearing the selection as soon as it is made means tree items never stay selected.
            item.IsSelected = false;
        }

        private void DragDropBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both checks together mean the left button caused this event and is now down.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                _leftMouseButtonPressed = true;
            }
        }

        private void DragDropBorder_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_leftMouseButtonPressed)
            {
                // Without a DataTrackVM context no drag starts, and the flag stays set.
                if (DataContext is DataTrackVM vm)
                {
                    try
                    {
                        IsDragged = true;
                        DataObject dataObject = new DataObject();
                        vm.BeginDragDrop(dataObject);
                        // DoDragDrop blocks until the drag ends, so the finally block resets
                        // IsDragged only after the drop finishes; any exception is discarded and
                        // the reset still happens.
                        DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                    }
                    catch
                    {

                    }
                    finally
                    {
                        IsDragged = false;
                    }
                }
            }
        }

        private void DragDropBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                _leftMouseButtonPressed = false;
            }
        }

        private void DragDropBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A press that leaves the border cannot start a drag later without a new press.
            _leftMouseButtonPressed = false;
        }

        private void BaseGrid_DragEnter(object sender, DragEventArgs e)
        {
            if (DataContext is DataTrackVM vm)
            {
                var grid = sender as Grid;
                if(null != grid)
                {
                    // The position is measured from the grid's top-left corner at (0, 0), so the
                    // view model gets grid coordinates wherever the control sits.
                    var p = e.GetPosition(grid);
                    vm.DragEnterTree(p, e);
                }    
            }   
        }

        private void BaseGrid_DragOver(object sender, DragEventArgs e)
        {
            if (DataContext is DataTrackVM vm)
            {
                var grid = sender as Grid;
                if (null != grid)
                {
                    var p = e.GetPosition(grid);
                    vm.DragOverTree(p, e);
                }
            }
        }

        private void BaseGrid_Drop(object sender, DragEventArgs e)
        {
            if (DataContext is DataTrackVM vm)
            {
                var grid = sender as Grid;
                if (null != grid)
                {
                    var p = e.GetPosition(grid);
                    vm.DropTree(p, e);
                }
            }
        }

        private void BaseGrid_DragLeave(object sender, DragEventArgs e)
        {
            // No position is passed here, but the handler still requires a Grid sender like the
            // other drag handlers.
            if (DataContext is DataTrackVM vm && sender is Grid)
            {
                vm.DragLeaveTree();
            }
        }
    }
}
