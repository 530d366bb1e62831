/*
 * Closes the window when its CurveCreatorVM raises CloseWindow. On any other close, it asks for
 * confirmation if a Sequence in the project's data pool has unsaved changes. The _closeRequested
 * flag keeps the two paths apart: a close requested by the view model sets it before calling
 * Close, so Window_Closing skips the check. When the data context changes, the close handler moves
 * to the new view model.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    ///  CurveCreator - Window
    /// </summary>
    public partial class CurveCreatorWindow : Window
    {
        #region Constructor

        /// <summary>
        /// CurveCreatorWindow
        /// </summary>
        public CurveCreatorWindow()
        {
            this.InitializeComponent();
            return;
        }

        #endregion
    }

    public partial class CurveCreatorWindow
    {
        /// <summary>
        /// Never reset, so once the view model has asked to close, every later Closing pass skips
        /// the prompt.
        /// </summary>
        private bool _closeRequested = false;

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dataContextOld = e.OldValue as CurveCreatorVM;
            if (dataContextOld != null)
            {
                dataContextOld.CloseWindow -= VM_CloseWindow;
            }

            var dataContextNew = e.NewValue as CurveCreatorVM;
            if (dataContextNew != null)
            {
                dataContextNew.CloseWindow += VM_CloseWindow;
                // The view model may have finished before it was attached here, so its CloseWindow
                // event may already have fired; the window closes at once.
                if (dataContextNew._Closed)
                {
                    this._VM_CloseWindow();
                }
            }
            return;
        }

        private void VM_CloseWindow(object sender, System.EventArgs e)
        {
            this._VM_CloseWindow();
            return;
        }

        private void _VM_CloseWindow()
        {
            // This must be set before Close, because Close raises Window_Closing, which reads this
            // flag.
            this._closeRequested = true;
            this.Close();
            return;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this._closeRequested == false)
            {
                var isDirty = false;
                var dc = this.DataContext as CurveCreatorVM;
                if (dc != null)
                {
                    // A missing Project or DataPool means nothing is checked, and the window
                    // closes without a prompt.
                    var protect = dc.Project?.DataPool;
                    if (protect != null)
                    {
                        foreach (var sequence in protect.SubMember.OfType<API.Model.Sequence>())
                        {
                            // One Sequence with unsaved changes is enough to prompt; later ones
                            // leave the result unchanged.
                            if (sequence.UnsavedChanges)
                            {
                                isDirty = true;
                            }
                        }
                    }
                }

                if (isDirty)
                {
                    // Yes is the default button; any other answer cancels the close and keeps the
                    // window open.
                    if (System.Windows.MessageBox.Show("Dismiss changes and close the window?", "Unsaved changes", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                    {
                        e.Cancel = true;
                    }
                }
            }
            return;
        }
    }
}
