using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): a configuration in memory and as .tcscope. Loading
    /// and saving through the control check its licence, which the stand-in refuses; the verb
    /// then does what the control does behind the check: builds the control from the read
    /// configuration, edits it (new chart and axis, a channel moved, an empty chart deleted) and
    /// writes it as the control writes itself.
    /// </summary>
    public class ViewConfigVerb : IVerb
    {
        public string Name => "viewconfig";
        public string Usage => "<in.tcscope> <out.tcscope> [view.png]";

        public int Run(string[] args)
        {
            using (var form = new Form { Text = "Scope view", Width = 900, Height = 600 })
            {
                var refused = new ScopeViewControl();
                try
                {
                    refused.LoadScopeConfig(args[0]);
                }
                catch (ScopeInvalidProductLevel e)
                {
                    Console.WriteLine("LoadScopeConfig refused: " + e.Message);
                }
                refused.Dispose();

                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[0])));
                Documents(control, form);
                Print("read", control);

                ScopeViewControlChart chart = control.NewChart(scopeDisplayModes.XT);
                chart.Name = "Counts";
                ScopeViewControlYAxis axis = chart.NewAxis();
                try
                {
                    axis.NewChannel();
                }
                catch (ScopeInvalidProductLevel e)
                {
                    Console.WriteLine("NewChannel refused: " + e.Message);
                }
                control.MoveChannel(control.Charts.SelectMany(c => c.Axes).SelectMany(a => a.Channels).First(c => c.Name == "Count"), axis);
                control.DeleteChart(control.NewChart(scopeDisplayModes.XY));
                Print("edited", control);

                int handle = 1;
                foreach (ScopeViewControlChannel channel in control.Charts.SelectMany(c => c.Axes).SelectMany(a => a.Channels))
                    channel.IdentHandle = handle++;
                ScopeXmlSerializer.WriteScope(new ScopeViewSerializable(control), args[1]);
                string text = ScopeXmlSerializer.WriteScopeToString(control);
                Print("saved and read back", new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[1])));
                Console.WriteLine("string form equals file: " + (ScopeXmlSerializer.WriteScopeToString(ScopeXmlSerializer.ReadScopeFromString(text)) == ScopeXmlSerializer.WriteScopeToString(ScopeXmlSerializer.ReadScope(args[1]))));

                Ui.Pump(1500);
                Ui.Save(form, args.Length > 2 ? args[2] : null);
                control.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Shows the chart documents of the control in the form. The control's own window is not
        /// created: its handle creation checks the licence.
        /// </summary>
        public static void Documents(ScopeViewControl control, Form form)
        {
            Control documents = control.Controls[0];
            documents.Dock = DockStyle.Fill;
            form.Controls.Add(documents);
            form.Show();
        }

        private static void Print(string what, IScopeView scope)
        {
            Console.WriteLine(what + ": " + scope.Title);
            foreach (IScopeChart chart in scope.Charts)
            {
                Console.WriteLine("  chart " + chart.Name + " (" + chart.ChartType + ")");
                foreach (IScopeYAxis axis in chart.YAxes)
                    Console.WriteLine("    axis " + axis.Name + ": " + string.Join(", ", axis.Channels.Select(c => c.Name + " " + c.Acquisition.DataType + " " + c.Acquisition.SymbolName)));
            }
        }
    }
}
