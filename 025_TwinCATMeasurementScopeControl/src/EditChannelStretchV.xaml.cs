using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for EditChannelStretchV.xaml
    /// </summary>
    public partial class EditChannelStretchV : Window
    {
        public EditChannelStretchV(EditChannelStretchVM editChannelStretchVM)
        {
            InitializeComponent();
            // Setting DataContext after InitializeComponent raises DataContextChanged, which hooks
            // the Exit event.
            DataContext = editChannelStretchVM;
        }
        private void EditChannelStretchW_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is EditChannelStretchVM editChannelStretchVM)
            {
                // Subscribing here rather than in the constructor means the handler is attached
                // whenever a view model is assigned. A DataContext replaced later is never
                // unsubscribed from its old view model.
                editChannelStretchVM.Exit += EditChannelStretchVM_Exit;
            }
        }

        private void EditChannelStretchVM_Exit(object sender, EventArgs e)
        {
            Close();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DataContext is EditChannelStretchVM editChannelStretchVM)
            {
                // Detach the handler on closing so the view model does not keep this window alive
                // through its Exit event.
                editChannelStretchVM.Exit -= EditChannelStretchVM_Exit;
            }
        }

        private void EditChannelStretchW_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same command as confirming the sample time; nothing happens if the
            // view model or the command is null, or if the view model cannot finish.
            if (e.Key == Key.Return && DataContext is EditChannelStretchVM editChannelStretchVM && editChannelStretchVM.CanFinish)
            {
                editChannelStretchVM.UseSampleTimeAndClose?.Execute(null);
            }
        }
    }
}
