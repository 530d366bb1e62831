/*
 * Code-behind for a parameter editor whose text box and combo box commit values by key and can ask
 * the view model for a download. A click or focus stores the text in tmpValue and selects it.
 * Escape restores the stored text, Return pushes the binding to its source, and Ctrl+Return also
 * sets ParaViewModelEx.RequestDownloadFired and raises its change notification. Keyboard focus and
 * tooltip visibility are mirrored into ParaViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DMParaEditorView.xaml
    /// </summary>
    public partial class DMParaEditorView : UserControl
    {
        /// <summary>
        /// Text saved when a text box was last clicked or focused; Escape writes it back, so it
        /// stays null until a SelectTextbox handler has run.
        /// </summary>
        private string tmpValue;

        public double ValueContentMaxWidth
        {
            get { return (double)this.GetValue(ValueContentMaxWidthProperty); }
            set { this.SetValue(ValueContentMaxWidthProperty, value); }
        }
        public static readonly DependencyProperty ValueContentMaxWidthProperty =
            DependencyProperty.Register("ValueContentMaxWidth", typeof(double), typeof(DMParaEditorView));


        public DMParaEditorView()
        {
            InitializeComponent();
            // The registration gives no metadata default, so the property would otherwise start at
            // 0; MaxValue leaves the width unlimited unless a parent sets one.
            this.ValueContentMaxWidth = Double.MaxValue;
        }


        /// <summary>
        /// Both overloads save the text for Escape and select all of it, so typing replaces the
        /// whole value; one serves mouse events, the other keyboard focus events.
        /// </summary>
        private void SelectTextbox(object sender, MouseButtonEventArgs e)
        {
            this.tmpValue = (sender as TextBox).Text;
            (sender as TextBox).SelectAll();
        }
        private void SelectTextbox(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.tmpValue = (sender as TextBox).Text;
            (sender as TextBox).SelectAll();
        }
        private void KeyDownTextbox(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (e.Key == Key.Escape)
                {
                    (sender as TextBox).Text = this.tmpValue;
                    // Marking Escape handled stops it from bubbling on to parent elements.
                    e.Handled = true;
                }

                if (e.Key == Key.Return)
                {
                    // Pushing the binding here commits the edit on Return; the null-conditional
                    // call skips the push when Text has no binding.
                    var be = (sender as TextBox).GetBindingExpression(TextBox.TextProperty);
                    be?.UpdateSource();

                    if (this.DataContext != null)
                    {
                        // Ctrl is read from the live keyboard state because the event reports only
                        // Return; the value is committed first, then the download is requested.
                        if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && 
                            (this.DataContext is ParaViewModelEx))
                        {
                            ParaViewModelEx pvm = (ParaViewModelEx)this.DataContext;

                            pvm.RequestDownloadFired = true;
                            // Raising the notification here means observers hear of each request,
                            // even when the flag is already true.
                            pvm.RaisePropertyChanged("RequestDownloadFired");
                        }
                    }
                }
            }
        }
        private void KeyDownComboBox(object sender, KeyEventArgs e)
        {
            if (this.DataContext != null)
            {
                // Escape and Tab return early and are not marked handled, so the combo box handles
                // them as usual.
                if (e.Key == Key.Escape || e.Key == Key.Tab)
                {
                    return;
                }

                if (e.Key == Key.Return)
                {
                    if (this.DataContext is ParaViewModelEx)
                    {
                        if (sender is ComboBox && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                        {
                            ParaViewModelEx pvm = (ParaViewModelEx)this.DataContext;

                            pvm.RequestDownloadFired = true;
                            pvm.RaisePropertyChanged("RequestDownloadFired");
                        }
                    }
                }

                // This branch catches the other key order: with Return held, pressing LeftCtrl
                // fires the request here, while holding Ctrl and then pressing Return fires it in
                // the branch above.
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    if (Keyboard.IsKeyDown(Key.Return))
                    {
                        if (this.DataContext is ParaViewModelEx)
                        {
                            ParaViewModelEx pvm = (ParaViewModelEx)this.DataContext;

                            pvm.RequestDownloadFired = true;
                            pvm.RaisePropertyChanged("RequestDownloadFired");
                        }
                    }
                }

            }
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // A press on an unfocused box is swallowed so that the click only gives it focus and
            // does not move the caret.
            if (!(sender as TextBox).IsKeyboardFocusWithin)
            {
                e.Handled = true;
                (sender as TextBox).Focus();
            }
        }

        private void KeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UIElement ue && 
                DataContext != null)
            {
                // Only a ParaViewModel data context receives the focus state; any other context is
                // ignored.
                if (DataContext is ParaViewModel vm)
                {
                    vm.IsKeyboardFocused = ue.IsKeyboardFocused;
                }
            }
        }

        private void ToolTip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UIElement ue &&
                DataContext != null)
            {
                if (DataContext is ParaViewModel vm)
                {
                    // IsVisible on the tooltip element tells the view model whether the tooltip is
                    // currently open.
                    vm.IsToolTipOpen = ue.IsVisible;
                }
            }
        }

    }
}
