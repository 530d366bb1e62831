using System;
using System.Reflection;
using System.Windows.Forms;
using TwinCAT.Scope2.Tools;

namespace Examples.Scope
{
    /// <summary>
    /// The scope tools' numeric and time text boxes in a window: types the texts into them, key by
    /// key, and prints what each box kept and the values it reads from it.
    /// </summary>
    public class ToolsTextBoxesVerb : IVerb
    {
        public string Name => "textboxes";
        public string Usage => "<numeric keys> <time keys> [decimal|hex|integer] [positive]  (e.g. \"-12.5e3x\" \"1:02:03\" under xvfb-run -a)";

        public int Run(string[] args)
        {
            var form = new Form { Text = "Text boxes", Width = 300, Height = 120 };
            string mode = args.Length > 2 ? args[2] : "decimal";
            var numeric = new NumericTextBox { Top = 10, Left = 10, Width = 260, AllowHex = mode == "hex", AllowDecimal = mode == "decimal", AllowNegative = args.Length < 4 };
            var time = new TimeTextbox { Top = 40, Left = 10, Width = 260, };
            form.Controls.Add(numeric);
            form.Controls.Add(time);
            form.Show();
            Type(numeric, args[0]);
            Type(time, args[1]);
            // Leaving the time box validates it: its text is read as [days:]hours:minutes:seconds.
            numeric.Focus();
            Ui.Pump(200);
            Console.WriteLine("numeric box: \"" + numeric.Text + "\" int " + numeric.IntValue + ", double " + numeric.DoubleValue + ", byte " + numeric.ByteValue);
            Console.WriteLine("time box: \"" + time.Text + "\" = " + TimeSpan.FromTicks(time.TimeValue) + " (" + time.TimeValue + " ticks)");
            form.Close();
            return 0;
        }

        /// <summary>
        /// Types the keys into the box: each reaches its window procedure as the keyboard's WM_CHAR
        /// message (a window without a window manager gets no keys from SendKeys under Mono).
        /// </summary>
        public static void Type(TextBox box, string keys)
        {
            box.Focus();
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char key in keys)
                wndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) });
            Application.DoEvents();
        }
    }
}
