using System.Windows;
using System.Windows.Threading;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Shows messages of the scope's view models on the UI thread of the application.
    /// </summary>
    public static class ScopeCoreDispatcherHandler
    {
        public static void ShowMessage(string message)
        {
            Dispatcher dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            dispatcher.Invoke(() => MessageBox.Show(message));
        }
    }
}
