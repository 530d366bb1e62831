// Stand-in for WPF's file dialogs (Microsoft.Win32 in PresentationFramework) at run time under Mono, which has
// no WPF (the projects compile against the real one). No one is asked: a dialog takes the next file name that
// the host put in Answers and answers true, or is cancelled (false) when none waits; each dialog shown is kept
// in Shown as "title (filter) -> file", which the example prints.
using System.Collections.Generic;

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public bool? ShowDialog() => RunDialog();

        public bool? ShowDialog(System.Windows.Window owner) => RunDialog();

        protected abstract bool? RunDialog();
    }

    public abstract class FileDialog : CommonDialog
    {
        /// <summary>The file names the next dialogs answer with, in turn.</summary>
        public static Queue<string> Answers { get; } = new Queue<string>();

        /// <summary>The dialogs shown.</summary>
        public static List<string> Shown { get; } = new List<string>();

        public string FileName { get; set; } = string.Empty;

        public string Filter { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultExt { get; set; }

        public bool RestoreDirectory { get; set; }

        protected override bool? RunDialog()
        {
            lock (Answers)
            {
                string answer = Answers.Count > 0 ? Answers.Dequeue() : null;
                Shown.Add((Title ?? GetType().Name) + " (" + Filter + ") -> " + (answer ?? "cancelled"));
                if (answer == null)
                    return false;
                FileName = answer;
                return true;
            }
        }
    }

    public sealed class OpenFileDialog : FileDialog { }

    public sealed class SaveFileDialog : FileDialog { }
}
