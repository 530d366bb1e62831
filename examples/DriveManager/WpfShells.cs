using System;
using System.Collections.Generic;
using System.Linq;

namespace Examples.DriveManager
{
    /// <summary>
    /// The host's part towards the WPF stand-ins beside the program (stubs/PresentationFramework; the example
    /// compiles against no WPF): the application that the dialogs' owner comes from, the file names the file
    /// dialogs answer with, and what the dialogs and message boxes showed.
    /// </summary>
    public static class WpfShells
    {
        private static Type Wpf(string name) => Type.GetType(name + ", PresentationFramework", true);

        /// <summary>Makes the application of the process, as the host has one, if there is none yet.</summary>
        public static void EnsureApplication()
        {
            if (Wpf("System.Windows.Application").GetProperty("Current").GetValue(null) == null)
                Activator.CreateInstance(Wpf("System.Windows.Application"));
        }

        /// <summary>The next file dialogs answer with these files.</summary>
        public static void AnswerFileDialogs(params string[] files)
        {
            var answers = (Queue<string>)Wpf("Microsoft.Win32.FileDialog").GetProperty("Answers").GetValue(null);
            foreach (string file in files)
                answers.Enqueue(file);
        }

        /// <summary>The file dialogs and message boxes shown so far, and forgets them.</summary>
        public static List<string> TakeShown()
        {
            var lists = new[] { Wpf("Microsoft.Win32.FileDialog"), Wpf("System.Windows.MessageBox") }.Select(t => (List<string>)t.GetProperty("Shown").GetValue(null)).ToList();
            var shown = lists.SelectMany(l => l).ToList();
            lists.ForEach(l => l.Clear());
            return shown;
        }
    }
}
