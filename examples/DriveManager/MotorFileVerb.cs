using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Motor file export and import of 009's motor selection dialog (SelectMotorExViewModel, as the motor page opens
    /// it): the catalogue motor is set on channel A of the project's first drive, taken as the channel's manual input
    /// motor and exported from the dialog's form to a file (the file dialog answers with it); a dialog over channel A
    /// of the second drive imports the file into its manual input, OK, and the motor page's step selects the dialog's
    /// motor on that channel (DriveLogic.SelectMotor); prints the motor before and after.
    /// </summary>
    public class MotorFileVerb : IVerb
    {
        public string Name => "motor-file";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <motor order code>";

        public int Run(string[] args)
        {
            DriveLogic logic = OpenProject(args[0], args[1], args[2]);
            DriveRefType sourceRef = logic.DMProj.DriveRefs[0];
            DMInverterChannelType source = sourceRef.Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            Console.WriteLine("{0}: motor {1} -> {2}", sourceRef.Data.Name, args[3],
                new TcDM2ItemAutomationInterfaceHelper(logic, sourceRef, source).LoadMotor(logic.GetTwinCATLogic(source), args[3], 0, null, 0, 0));
            string file = Path.Combine(Path.GetFullPath(args[2]), args[3] + ".dmmotor");
            DMMotorType before = source.Block[0].Motor, after = Export(logic, source, file) != null ? Import(logic, target, file) : null;
            Console.WriteLine("source: " + Describe(before));
            Console.WriteLine("target: " + Describe(target.Block[0].Motor));
            foreach (var shown in WpfShells.TakeShown().GroupBy(s => s))
                Console.WriteLine("shown {0}x: {1}", shown.Count(), shown.Key);
            var differing = Differing(before, after).ToList();
            Console.WriteLine("values that both hold and differ: " + (differing.Count == 0 ? "none" : string.Join(", ", differing)));
            // The drive's ADS threads keep running: end here as the axis verb does.
            Environment.Exit(after != null && target.Block[0].Motor == after && differing.Count == 0 ? 0 : 1);
            return 0;
        }

        /// <summary>The project opened offline with the drives' descriptions of the ESI folder, as the host opens it, with the catalogue and the WPF application in place.</summary>
        public static DriveLogic OpenProject(string tsproj, string esi, string outDir)
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            WpfShells.EnsureApplication();
            var host = new Dm2Host();
            host.UseDescriptions(esi, outDir);
            return host.OpenProject(Path.GetFullPath(tsproj), Path.GetFullPath(outDir));
        }

        /// <summary>The channel's motor as manual input, exported from the dialog's form; the file written or null.</summary>
        public static string Export(DriveLogic logic, DMInverterChannelType channel, string file)
        {
            DMMotorType manual = channel.Block[0].Motor.Clone();
            manual.IsManualInput = true;
            var vm = Open(logic, channel, manual);
            WpfShells.AnswerFileDialogs(file);
            // The form asks for the vendor, which the catalogue's motor data do not carry: typed as the motor names it.
            vm.ManualMotorDataInput.GroupedManualInputs.SelectMany(g => g.MDEditors).First(e => e.Name == "Vendor").DisplayValue = manual.DatabaseType.VendorName;
            vm.ExportManualInputCommand.Execute(null);
            foreach (var editor in vm.ManualMotorDataInput?.GroupedManualInputs.SelectMany(g => g.MDEditors).Where(e => !string.IsNullOrEmpty(e.ErrorInfo)) ?? Enumerable.Empty<MDEditorViewModel>())
                Console.WriteLine("{0} ({1}): {2}", editor.Name, editor.DisplayValue, editor.ErrorInfo);
            return File.Exists(file) ? file : null;
        }

        /// <summary>
        /// The file imported into the dialog's manual input over the channel, OK, and the dialog's motor selected on
        /// the channel as the motor page does: the motor selected, or null.
        /// </summary>
        public static DMMotorType Import(DriveLogic logic, DMInverterChannelType channel, string file)
        {
            var vm = Open(logic, channel, channel.Block[0].Motor);
            vm.IsPrivalixProduct = false;
            vm.IsManualInput = true;
            WpfShells.AnswerFileDialogs(file);
            vm.ImportManualInputCommand.Execute(null);
            vm.OkButtonCommand.Execute(null);
            DMMotorType motor = vm.SelectedDMMotor;
            TwinCATLogic tcLogic = logic.GetTwinCATLogic(channel);
            return motor != null && logic.SelectMotor(tcLogic, channel, motor.CurrentConfigParasetId, motor, null, null, false, true) == 0 ? motor : null;
        }

        private static SelectMotorExViewModel Open(DriveLogic logic, DMInverterChannelType channel, DMMotorType motor)
        {
            var vm = new SelectMotorExViewModel(logic, logic.GetTwinCATLogic(channel), channel, motor, 0);
            vm.Init();
            return vm;
        }

        /// <summary>Order code, construction type, vendor, manual input and the data sheet's parameters (name=value).</summary>
        public static string Describe(DMMotorType motor) => motor?.DatabaseType == null ? "none" :
            string.Format("{0} {1} vendor {2}, manual input {3}, {4} parameters: {5}", motor.DatabaseType.OrderCode, motor.DatabaseType.ConstructType,
                motor.DatabaseType.VendorName, motor.IsManualInput, motor.DatabaseParameters?.Count ?? 0, Values(motor));

        private static string Values(DMMotorType motor) => string.Join(", ", (motor.DatabaseParameters ?? new List<DSParameterType>()).Select(p => p.Name + "=" + p.Data?.Value));

        /// <summary>The parameters that both motors hold as numbers and whose values differ (name before/after).</summary>
        public static IEnumerable<string> Differing(DMMotorType before, DMMotorType after)
        {
            foreach (DSParameterType p in before?.DatabaseParameters ?? new List<DSParameterType>())
            {
                DSParameterType q = after?.DatabaseParameters?.FirstOrDefault(a => a.Name == p.Name);
                if (q != null && double.TryParse(p.Data?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                    && double.TryParse(q.Data?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double y) && Math.Abs(x - y) > 1e-6 * Math.Max(Math.Abs(x), Math.Abs(y)))
                    yield return p.Name + " " + p.Data.Value + "/" + q.Data.Value;
            }
        }
    }
}
