using System;
using System.Globalization;
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Unit;

namespace Examples.DriveManager
{
    /// <summary>
    /// The options page of the drive manager (Tools, Options) as Visual Studio uses it: its values are set as in the
    /// page's property grid and saved to its storage (the current user's registry); a new page, as Visual Studio
    /// makes one in a later session, loads them, and the verb prints what it loaded. With a project file, the project
    /// is opened through the package, which takes the options page's values into the drive logic's and the project
    /// node's defaults when the project's drive logic is made.
    /// </summary>
    public class Dm2OptionsVerb : IVerb
    {
        public string Name => "dm2options";
        public string Usage => "<Linear|Rotary> <linear feed constant> <unit> <rotary feed constant> <unit> <silent search true|false> <project id> <master id> [project.tcdmproj]";

        public int Run(string[] args)
        {
            // The package sited on the shell makes the shell the package framework's global provider, which the page asks for its task context.
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var page = new DriveManagerOptionsPage();
            page.DefaultLoadMoveStyle = (MoveStyle)Enum.Parse(typeof(MoveStyle), args[0]);
            page.DefaultTranslatoryFeedConstantValueUnit.FeedConstant = double.Parse(args[1], CultureInfo.InvariantCulture);
            page.DefaultTranslatoryFeedConstantValueUnit.FeedConstantUnit = args[2];
            page.DefaultRotatoryFeedConstantValueUnit.FeedConstant = double.Parse(args[3], CultureInfo.InvariantCulture);
            page.DefaultRotatoryFeedConstantValueUnit.FeedConstantUnit = args[4];
            page.SilentSearchDrives = bool.Parse(args[5]);
            page.DefaultTwinCATProjetId = int.Parse(args[6]);
            page.DefaultEtherCATMasterId = int.Parse(args[7]);
            page.SaveSettingsToStorage();

            var loaded = new DriveManagerOptionsPage();
            loaded.LoadSettingsFromStorage();
            Console.WriteLine("options loaded: move style {0}, linear {1} {2}, rotary {3} {4}, silent search {5}, project id {6}, master id {7}",
                loaded.DefaultLoadMoveStyle, loaded.DefaultTranslatoryFeedConstantValueUnit.FeedConstant.ToString(CultureInfo.InvariantCulture),
                loaded.DefaultTranslatoryFeedConstantValueUnit.FeedConstantUnit, loaded.DefaultRotatoryFeedConstantValueUnit.FeedConstant.ToString(CultureInfo.InvariantCulture),
                loaded.DefaultRotatoryFeedConstantValueUnit.FeedConstantUnit, loaded.SilentSearchDrives, loaded.DefaultTwinCATProjetId, loaded.DefaultEtherCATMasterId);
            if (args.Length > 8)
            {
                var project = Dm2PackageVerb.Open(shell, args[8]);
                Console.WriteLine("project {0}: drive logic {1}, defaults: move style {2}, linear {3}, rotary {4}, silent search {5}, project id {6}, master id {7}",
                    project.Caption, project.DriveLogic != null, DriveLogic.DefaultLoadMoveStyle, DriveLogic.DefaultTranslatoryFeedConstantValueUnit,
                    DriveLogic.DefaultRotatoryFeedConstantValueUnit, TcDriveManagerProjectNode.SilentSearchDrives, TcDriveManagerProjectNode.DefaultTwinCATProjetId,
                    TcDriveManagerProjectNode.DefaultEtherCATMasterId);
            }
            return 0;
        }
    }
}
