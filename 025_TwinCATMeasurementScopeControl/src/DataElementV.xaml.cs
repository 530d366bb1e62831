namespace TwinCAT.Measurement.Scope.Control
{
    #region usings

    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using TwinCAT.Analytics.DataScout;
    #endregion

    /****************************************************************************/
    /// <summary>
    /// User Control for the data element 
    /// </summary>
    public partial class DataElementV : UserControl, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Indicates whether the left mouse button is pressed 
        /// </summary>
        private bool _leftMouseButtonPressed;

        /// <summary>
        /// Indicates whether the data element is dragged 
        /// </summary>
        private bool _isDragged;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates an instance of DataElementV 
        /// </summary>
        public DataElementV()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties

       
        /// <summary>
        /// Gets or sets a value indicating whether the user control is dragged  
        /// </summary>
        public bool IsDragged
        {
            get => _isDragged;
            set
            {
                // Raise PropertyChanged only on a real change, so setting the same value twice
                // notifies nobody.
                if (_isDragged != value)
                {
                    _isDragged = value;
                    OnIsDraggedChanged();
                }

            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Is raised when a property value has been changed 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Is raised when the IsDragged property has been changed 
        /// </summary>
        private void OnIsDraggedChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDragged)));

        }
        #endregion

        #region Methods

        /// <summary>
        /// PreviewMouseDown handler 
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e"> Defines the MouseButtonEventArgs</param>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press of the left button arms a drag. Other buttons leave the flag unchanged.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
            {
                _leftMouseButtonPressed = true;
            }
        }

        /// <summary>
        /// PreviewMouseMove handler 
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e"> Defines the MouseEventArgs</param>
        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {

            // A drag starts on the first move after a left press inside this control. Leaving the
            // control clears the press, so it cannot start from outside.
            if (_leftMouseButtonPressed)
            {
                if (this.DataContext is DataElementVM elementVm && elementVm.Element is DataElement element)
                {
                    // Elements without variables cannot be dragged onto tracks.
                    if (element.Variables.Count > 0)
                    {
                        try
                        {
                            // Set before DoDragDrop, which blocks until the drop ends, so bindings
                            // show the dragged state for the whole operation.
                            IsDragged = true;
                            DataObject data = new DataObject();
                            // The view model fills the data object before the drag starts.
                            elementVm.BeginDragDrop(data);
                            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy | DragDropEffects.Move);
                            return;
                        }
                        catch
                        {
                            // Any exception from filling or dragging ends the move handler without
                            // a drop. The finally block still runs.
                            return;
                        }
                        finally
                        {
                            // Runs after the return and after the catch, so IsDragged is always
                            // false again once the handler leaves.
                            IsDragged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PreviewMouseUp handler 
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e"> Defines the MouseButtonEventArgs</param>
        private void UserControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only the release of the left button ends the pressed state.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Released)
            {
                _leftMouseButtonPressed = false;
            }
        }

        /// <summary>
        /// MouseLeave event handler 
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e"> Defines the MouseEventArgs</param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clear the press so that re-entering with the button held does not start a drag.
            _leftMouseButtonPressed = false;
        }
    }
    #endregion
}
