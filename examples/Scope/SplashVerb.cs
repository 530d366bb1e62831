using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.BaseUI;

namespace Examples.Scope
{
    /// <summary>Shows the startup/progress splash with a status text and a percentage, then closes it softly.</summary>
    public class SplashVerb : IVerb
    {
        public string Name => "splash";
        public string Usage => "<status text> <percent> [snapshot.png]";

        public int Run(string[] args)
        {
            SplashScreen.SplashColor = Color.LightSteelBlue;
            SplashScreen.ShowProgress = true;
            SplashScreen.ShowImmediatly();
            SplashScreen.SetStatus(args[0]);
            SplashScreen.Progress = double.Parse(args[1], CultureInfo.InvariantCulture);
            // The splash runs on its own thread, so wait up to 2 s for the form to open. Single()
            // below throws if it never appears.
            Ui.Pump(2000, () => Application.OpenForms.OfType<SplashScreen>().Any());
            Form splash = Application.OpenForms.OfType<SplashScreen>().Single();
            Label status = (Label)splash.Controls.Find("lblStatus", true)[0];
            // The label belongs to the splash thread, so read it through Invoke. Wait until the
            // text set above has actually been applied.
            Ui.Pump(2000, () => (string)splash.Invoke(new Func<string>(() => status.Text)) == args[0]);
            Ui.Pump(300);
            Console.WriteLine("open: {0}, status: '{1}', progress: {2} %", SplashScreen.IsUsed, splash.Invoke(new Func<string>(() => status.Text)), SplashScreen.Progress);
            // Save runs on the form's thread. It gets a null path when no snapshot file is given.
            splash.Invoke(new Action(() => Ui.Save(splash, args.Length > 2 ? args[2] : null)));
            SplashScreen.CloseSoftly();
            Console.WriteLine("closing softly: {0}", SplashScreen.IsBlendingOut);
            Ui.Pump(5000, () => !SplashScreen.IsUsed);
            Console.WriteLine("open: {0}", SplashScreen.IsUsed);
            // Exit code 1 means the splash was still open after 5 s of blending out.
            return SplashScreen.IsUsed ? 1 : 0;
        }
    }
}
