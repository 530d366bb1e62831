using System;
using System.Collections;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Import of a drive configuration (009's ImportDriveViewModel, as the connectivity page opens it): the motor
    /// of the project's first drive (channel A) is set, that drive exported to a .dm2exp file (DriveLogic.Export,
    /// the page's export step), then the second drive's channel A compares and imports it, from the file (the file
    /// dialog answers with it) or from the drive in the project; prints the groups' differences, the message
    /// boxes shown and the target's motor and start-up list after the import ("compare" only compares).
    /// </summary>
    public class DriveImportVerb : IVerb
    {
        public string Name => "drive-import";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <motor order code> file|drive [compare]";

        public int Run(string[] args)
        {
            DriveLogic logic = MotorFileVerb.OpenProject(args[0], args[1], args[2]);
            DriveRefType sourceRef = logic.DMProj.DriveRefs[0];
            DMInverterChannelType source = sourceRef.Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            long code = new TcDM2ItemAutomationInterfaceHelper(logic, sourceRef, source).LoadMotor(logic.GetTwinCATLogic(source), args[3], 0, null, 0, 0);
            string file = Path.Combine(Path.GetFullPath(args[2]), "source.dm2exp");
            Console.WriteLine("{0}: motor {1} -> {2}; exported to {3}: {4}", sourceRef.Data.Name, args[3], code, file, logic.Export(sourceRef.Data, file));

            var vm = OpenImport(logic, target, args[4] == "file" ? file : null, args.Length < 6 || args[5] != "compare");
            Console.WriteLine("source {0} channel {1}, target {2} channel {3}", vm.SourceDriveSelector.SelectedDMDriveName, vm.SourceDriveSelector.SelectedChannel,
                vm.TargetDriveSelector.SelectedDMDriveName, vm.TargetDriveSelector.SelectedChannel);
            foreach (ImportGroupViewModel group in vm.ImportGroups)
            {
                Console.WriteLine(group.Description + ":");
                Print(group.ImportEntryPairs, "  ");
            }
            if (vm.IsImportMode)
                vm.ImportCommand.Execute(null);
            foreach (string shown in WpfShells.TakeShown())
                Console.WriteLine("shown: " + shown);
            TwinCATLogic targetLogic = logic.GetTwinCATLogic(target);
            Console.WriteLine("{0} channel A: motor {1}, feedback {2}; start-up list: {3} commands", target.GetRootDMDrive().Name,
                target.Block[0].Motor?.DatabaseType?.OrderCode ?? "none", target.Block[0].Feedback?.FirstOrDefault()?.DatabaseType?.OrderCode ?? "none",
                targetLogic.Startuplist.CoEInitCmdList.Count);
            foreach (var cmd in targetLogic.Startuplist.CoEInitCmdList)
                Console.WriteLine("  {0}:{1} {2} = {3}", cmd.Index, cmd.SubIndex, cmd.Comment, BitConverter.ToString(cmd.Data.Value));
            Dm2Host.CloseProject(logic);
            return 0;
        }

        /// <summary>
        /// The import dialog as the connectivity page opens it for a channel, its source the export file (the file
        /// dialog answers with it) or, without one, the first importable drive of the project.
        /// </summary>
        public static ImportDriveViewModel OpenImport(DriveLogic logic, DMInverterChannelType target, string exportFile, bool importMode)
        {
            var vm = (ImportDriveViewModel)new ImportDriveExViewModel(logic, target, logic.GetTwinCATLogic(target), importMode).SelectedImportVM;
            if (exportFile != null)
            {
                WpfShells.AnswerFileDialogs(exportFile);
                vm.SourceDriveSelector.OpenExportFileCommand.Execute(null);
                vm.SourceDriveSelector.IsExportDrive = true;
            }
            else
            {
                vm.SourceDriveSelector.IsAnotherDriveInThisProj = true;
                vm.SourceDriveSelector.SelectedDriveInThisProj = vm.SourceDriveSelector.DrivesInThisProj.FirstOrDefault();
            }
            return vm;
        }

        private static void Print(IEnumerable items, string indent)
        {
            foreach (ImportItemBaseViewModel item in items ?? new object[0])
            {
                var pair = item as ImportEntryPairBase;
                Console.WriteLine("{0}{1} {2}: {3} -> {4}{5}", indent, item.Index, item.Name, item.TargetValue, item.SourceValue,
                    pair == null ? "" : " [" + pair.ImportPrompt + (pair.IsPromptActive ? ", checked" : "") + "]");
                Print((item as CalreTra.TcDriveManagerUI.Helper.ITree)?.GetItems(), indent + "  ");
            }
        }
    }
}
