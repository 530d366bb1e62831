// Stand-in for WPF's application object and message box at run time under Mono, which has no WPF (the
// projects compile against the real one): what the drive manager's project controller (007) touches. No
// one is asked: a message box answers with the default result it is given, else OK (Yes where there is no
// OK), and keeps each text it showed in Shown, which the example prints.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public enum MessageBoxImage { None = 0, Hand = 16, Stop = 16, Error = 16, Question = 32, Exclamation = 48, Warning = 48, Asterisk = 64, Information = 64 }

    public static class MessageBox
    {
        /// <summary>The texts shown, each as "caption: text -> answer".</summary>
        public static List<string> Shown { get; } = new List<string>();

        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(Window owner, string messageBoxText) => Show(messageBoxText);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption) => Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button) => Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption) => Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) => Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => Show(messageBoxText, caption, button, icon, MessageBoxResult.None);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) => Show(messageBoxText, caption, button, icon, defaultResult);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => Show(messageBoxText, caption, button, icon, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            MessageBoxResult answer = defaultResult != MessageBoxResult.None ? defaultResult : button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
            lock (Shown) Shown.Add(caption + ": " + messageBoxText + " -> " + answer);
            return answer;
        }
    }

    /// <summary>The application of the process: the first one made is the current one; its dispatcher is the thread's.</summary>
    public class Application : DispatcherObject
    {
        public Application()
        {
            if (Current == null) Current = this;
        }

        public static Application Current { get; private set; }

        /// <summary>The main window, as the host sets it.</summary>
        public Window MainWindow { get; set; }

        /// <summary>No markup is read here: the named parts of a view stay unset, the view itself is made.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }
}
