using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Loads the electronic motor nameplate of a .bin file for the first drive of a project, or
    /// builds a new one from a catalogue motor (motor:order code; each item the motor's data sheet
    /// holds in the item's unit is filled with its value), prints its items, sets the values given (item=value, as displayed), saves it as another .bin file and
    /// prints the nameplate read back from that file.
    /// </summary>
    public class NameplateVerb : IVerb
    {
        public string Name => "nameplate";
        public string Usage => "<project.tsproj> <in.bin>|motor:<order code> <out.bin> [item=value]...";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string tsproj = Path.GetFullPath(args[0]);
            var host = new Dm2Host();
            var logic = host.OpenProject(tsproj, Path.GetDirectoryName(Path.GetFullPath(args[2])));
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, logic.DMProj.DriveRefs[0].Data);
            NAMEPLATE nameplate = args[1].StartsWith("motor:") ? FromMotor(tcLogic, logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0], args[1].Substring(6))
                : tcLogic.LoadNamePlateFromBinFile(args[1]);
            Print(args[1], nameplate);
            foreach (string assignment in args.Skip(3))
            {
                string[] parts = assignment.Split(new[] { '=' }, 2);
                var item = nameplate.Items.First(i => i.GetName() == parts[0]);
                if (!item.TrySetDataWithDisplayValue(parts[1], 0, 0, CultureInfo.InvariantCulture))
                    Console.WriteLine(assignment + " refused");
            }
            if (!tcLogic.SaveNamePlateAsBinFile(nameplate, args[2]))
                return 2;
            Print(args[2], tcLogic.LoadNamePlateFromBinFile(args[2]));
            return 0;
        }

        public static NAMEPLATE FromMotor(TwinCATLogic tcLogic, IDriveTree channel, string orderCode)
        {
            MotorDataSheet sheet = MotorPool.Instance.LookupMotorDataSheet(orderCode);
            DSMotorType motor = sheet.Motors.First(m => m.OrderCode == orderCode);
            var parameters = sheet.Parametersets.ElectricMotorParameterset.First(p => p.ElectricMotorType == motor.ElectricMotorType).Parameter;
            NAMEPLATE nameplate = tcLogic.NewNamePlate(channel, motor.ConstructType);
            foreach (var item in nameplate.Items)
            {
                var data = parameters.FirstOrDefault(p => p.Name.ToString() == item.GetName())?.Data;
                string value = item.GetName() == "OrderCode" ? motor.OrderCode : item.GetName() == "Vendor" ? motor.VendorName
                    : data != null && (data.unitSiNumerator == DataSheetDataUnitType.none ? "" : data.unitSiNumerator.ToString()) == item.GetDisplayUnitNumerator() ? data.Value : null;
                if (value != null && !item.TrySetDataWithDisplayValue(value, 0, 0, CultureInfo.InvariantCulture))
                    Console.WriteLine(item.GetName() + " = " + value + " refused");
            }
            return nameplate;
        }

        private static void Print(string file, NAMEPLATE nameplate)
        {
            Console.WriteLine(file + ": " + (File.Exists(file) ? new FileInfo(file).Length + " bytes" : "new") + ", owner " + nameplate.Header.GetOwnerInString() + ", " + nameplate.Items.Count + " items");
            foreach (var item in nameplate.Items)
                Console.WriteLine("  " + item.GetName() + " = " + item.GetDisplayValue() + " " + item.GetDisplayUnitNumerator() + (item.GetDisplayUnitDenominator() == "" ? "" : "/" + item.GetDisplayUnitDenominator()));
        }
    }
}
