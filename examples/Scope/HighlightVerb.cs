using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TwinCAT.BaseUI;

namespace Examples.Scope
{
    /// <summary>
    /// Loads a text file into the keyword-highlighting text box and prints each word with its colour; then
    /// types a word and prints the dirty flag.
    /// </summary>
    public class HighlightVerb : IVerb
    {
        public string Name => "highlight";
        public string Usage => "<text file> <keyword,keyword,...> [snapshot.png]";

        public int Run(string[] args)
        {
            var form = new Form { Text = "Highlighting", Width = 400, Height = 200 };
            var box = new SyntaxHighlightingTextBox { Dock = DockStyle.Fill };
            form.Controls.Add(box);
            form.Show();
            box.Keywords = args[1].Split(',');
            box.SetText(File.ReadAllText(args[0]), false);
            Console.WriteLine("dirty after loading: " + box.IsDirty);
            foreach (Match word in Regex.Matches(box.Text, @"\w+"))
            {
                // Selecting each word makes SelectionColor report the colour the highlighting gave
                // that word.
                box.Select(word.Index, word.Length);
                Console.WriteLine("{0}: {1}{2}", word.Value, box.SelectionColor.Name, box.IsKeyword(word.Value) ? " (keyword)" : "");
            }
            // The caret moves to the end, so the typed text is appended instead of replacing the
            // last selected word.
            box.Select(box.TextLength, 0);
            Ui.Pump(300);
            // Without a third argument the path is null.
            Ui.Save(form, args.Length > 2 ? args[2] : null);
            box.SelectedText = " END";
            Console.WriteLine("dirty after typing: " + box.IsDirty);
            form.Close();
            return 0;
        }
    }
}
