using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Brake resistor file export and import of 009's SelectBrakeResistorViewModel (the dialog of the external brake
    /// resistor page): the catalogue resistor is set on the project's first drive (as 008's automation does), taken as
    /// the drive's manual input data and exported to a file (the file dialog answers with it); a second dialog over the
    /// drive, in manual input, imports the file into its form and takes the form with OK; prints the resistor's values each time.
    /// </summary>
    public class BrakeResistorFileVerb : IVerb
    {
        public string Name => "br-file";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <brake resistor order code>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            WpfShells.EnsureApplication();
            var host = new Dm2Host();
            host.UseDescriptions(args[1], args[2]);
            string tsproj = Path.GetFullPath(args[0]), file = Path.Combine(Path.GetFullPath(args[2]), args[3] + ".dmBR");
            var logic = host.OpenProject(tsproj, Path.GetFullPath(args[2]));
            DriveRefType drvRef = logic.DMProj.DriveRefs[0];
            TcDMDrive drive = drvRef.Data;
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drive);
            Console.WriteLine("{0}: resistor {1} -> {2}", drive.Name, args[3], new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drive).LoadAndEnableExternalBrakeResistor(args[3], 1));
            ExternalBrakeResistorType catalogue = drive.ExternalBrakeResistor, imported = Export(tcLogic, drive, file) != null ? Import(tcLogic, drive, file) : null;
            Console.WriteLine("catalogue: " + Describe(catalogue));
            Console.WriteLine("imported:  " + Describe(imported));
            foreach (string shown in WpfShells.TakeShown())
                Console.WriteLine("shown: " + shown);
            // The drive's ADS threads (host.Offline) keep running: end here as the axis verb does.
            Environment.Exit(imported != null && Describe(imported) == Describe(catalogue) ? 0 : 1);
            return 0;
        }

        /// <summary>The drive's resistor as its manual input data, exported from the dialog; the file written or null.</summary>
        public static string Export(TwinCATLogic tcLogic, TcDMDrive drive, string file)
        {
            ExternalBrakeResistorType catalogue = drive.ExternalBrakeResistor, manual = catalogue.Clone();
            manual.IsManualInput = true;
            drive.ExternalBrakeResistor = manual;
            var vm = Open(tcLogic, drive);
            drive.ExternalBrakeResistor = catalogue;
            // The form asks for the vendor, which the catalogue's resistor does not carry: typed as the dialog's vendor filter names it.
            vm.ManualBrakeResistorDataInput.MDEditors.First(e => e.Name == "Vendor").DisplayValue = vm.VendorFilters.First(f => f.IsSelected).Name;
            WpfShells.AnswerFileDialogs(file);
            vm.ExportManualInputCommand.Execute(null);
            foreach (var editor in vm.ManualBrakeResistorDataInput.MDEditors.Where(e => !string.IsNullOrEmpty(e.ErrorInfo)))
                Console.WriteLine("{0} ({1}): {2}", editor.Name, editor.DisplayValue, editor.ErrorInfo);
            return File.Exists(file) ? file : null;
        }

        /// <summary>The file imported into the dialog's manual input and taken with OK: the dialog's resistor.</summary>
        public static ExternalBrakeResistorType Import(TwinCATLogic tcLogic, TcDMDrive drive, string file)
        {
            var vm = Open(tcLogic, drive);
            vm.IsManualInput = true;
            WpfShells.AnswerFileDialogs(file);
            vm.ImportManualInputCommand.Execute(null);
            ExternalBrakeResistorType loaded = vm.SelectedExternalBrakeResistor;
            vm.OkButtonCommand.Execute(null);
            // OK makes a new resistor from the form's values when they are valid; else the dialog keeps the file's one.
            return loaded != null && vm.SelectedExternalBrakeResistor != loaded ? vm.SelectedExternalBrakeResistor : null;
        }

        private static SelectBrakeResistorViewModel Open(TwinCATLogic tcLogic, TcDMDrive drive)
        {
            tcLogic.GetAllowedExternalBrakeResistorRange(drive, out var resistance, out var power);
            return new SelectBrakeResistorViewModel(drive, resistance, power);
        }

        /// <summary>Order code, resistance, power, DC link voltage, base time and the overload table (duty cycle:factor).</summary>
        public static string Describe(ExternalBrakeResistorType resistor)
        {
            var model = resistor?.BrakeResistanceModel;
            if (model == null)
                return "none";
            var table = resistor.DatabaseParameters.FirstOrDefault(p => p.Name == BrakeResistanceDataNameType.OverloadFactor)?.DataTable;
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} ohm, {2} W, {3} V, {4} s, overload {5}", resistor.DatabaseType.OrderCode,
                model.Resistance.ValueInSI, model.NominalPower.ValueInSI, model.MaxDCLinkVoltage?.ValueInSI, model.OverloadBaseTime?.ValueInSI,
                table == null ? "none" : string.Join(" ", table[0].itemAsDouble.Zip(table[1].itemAsDouble, (d, k) => d + ":" + k)));
        }
    }
}
