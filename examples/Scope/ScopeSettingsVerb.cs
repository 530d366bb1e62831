using System;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// The scope options and user settings kept in a settings folder: sets the general options'
    /// speed factor and a new project's record time, saves the user settings, reads them again and
    /// shows that a new project takes the saved record time.
    /// </summary>
    public class ScopeSettingsVerb : IVerb
    {
        public string Name => "scopesettings";
        public string Usage => "<settings folder> <speed factor> <record time s>  (options and user settings saved and loaded)";

        public int Run(string[] args)
        {
            ScopeProjectBase.ScopeUserSettingsFolder = args[0];
            var settings = ScopeUserSettings.Instance;
            settings.GeneralOptions.SpeedFactor = int.Parse(args[1]);
            settings.ScopeOptions.RecordTime = long.Parse(args[2]) * 10000000;
            settings.Save();
            settings.Invalidate();
            Console.WriteLine("files: " + string.Join(", ", System.IO.Directory.GetFiles(args[0])));
            Console.WriteLine("speed factor " + settings.GeneralOptions.SpeedFactor);
            ScopeProjectBase.UseUserSettings = true;
            Console.WriteLine("new project's record time " + new ScopeProject().RecordTime / 10000000.0 + " s");
            return 0;
        }
    }
}
