using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// A digital chart of the symbols beside the YT chart of a project
    /// (<see cref="ApiHost"/>), recorded through the Scope Server stand-in while shown in a
    /// <see cref="ScopeProjectPanel"/>; prints for each channel tile the characters that its digits show.
    /// </summary>
    public class DigitalVerb : IVerb
    {
        public string Name => "digital";
        public string Usage => "<net id> <symbol:TYPE=v1,v2,...>... [snapshot.png]  (digital value display: the digits of each channel after the record)";

        public int Run(string[] args)
        {
            var channels = args.Skip(1).Where(a => a.Contains(":")).ToList();
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            using (var form = new Form { Width = 800, Height = 400, Text = "digital" })
            {
                var project = host.Project;
                var panel = ScopePanelVerb.ShowAndRecord(host, form, new DigitalChart(), channels.Count, channels);
                Ui.Pump(500);
                project.StopRecord();
                Ui.Pump(500);
                foreach (var line in Digits(panel))
                    Console.WriteLine(line);
                Ui.Save(panel, args.Skip(1).FirstOrDefault(a => a.EndsWith(".png")));
                form.Controls.Remove(panel);
                panel.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Each tile of the digital view: the channel name and what its digits show (a digit lights
        /// 0 to 9 and '-'; any other character is dark; a lit separator shows as '.').
        /// </summary>
        public static string[] Digits(Control panel) =>
            ScopePanelVerb.All(panel).Where(c => c.GetType().Name == "Tile").Select(tile =>
                tile.Controls.OfType<Label>().First().Text + ": " + string.Concat(ScopePanelVerb.All(tile).Where(c => c.GetType().Name == "Digit").OrderBy(d => d.Left)
                    .Select(d => Shown((char)d.GetType().GetProperty("Number").GetValue(d), (bool)d.GetType().GetProperty("HasSeparator").GetValue(d)))).Trim()).ToArray();

        private static string Shown(char number, bool separator) =>
            (char.IsDigit(number) || number == '-' ? number.ToString() : " ") + (separator ? "." : "");
    }
}
