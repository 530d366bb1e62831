using System;
using System.Diagnostics;
using System.Windows.Forms;
using Tc2AIWrapper.Diagnostics;

namespace Examples.DriveManager
{
    /// <summary>
    /// Shows a window with a text box that the diagnostic trace writes into (run under an X server),
    /// sets the trace switches, writes the lines ("+" indents, "-" unindents) and prints what the
    /// text box holds.
    /// </summary>
    public class Tc2TraceVerb : IVerb
    {
        public string Name => "tc2trace";
        public string Usage => "[rules|commands|general=<Off|Error|Warning|Info|Verbose>]... <Rules|Commands|General>:<Info|Warning|Error>:<text> | + | -...";

        public int Run(string[] args)
        {
            using (var form = new Form { Text = "Trace" })
            {
                var box = new TextBox { Multiline = true, Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                var tracing = new Tracing(box);
                foreach (string arg in args)
                {
                    string[] parts = arg.Split(new[] { '=', ':' }, 3);
                    if (arg == "+")
                        Tracing.Indent();
                    else if (arg == "-")
                        Tracing.Unindent();
                    else if (parts.Length == 2)
                        ((TraceSwitch)typeof(Tracing).GetField(parts[0] + "Switch").GetValue(null)).Level = (TraceLevel)Enum.Parse(typeof(TraceLevel), parts[1]);
                    else
                        typeof(Tracing).GetMethod(parts[0] + parts[1] + "Line", new[] { typeof(string) }).Invoke(null, new object[] { parts[2] });
                }
                Application.DoEvents();
                Console.Write(box.Text);
                Trace.Listeners.Remove(tracing);
            }
            return 0;
        }
    }
}
