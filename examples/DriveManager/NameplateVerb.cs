using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Builds the electronic nameplate of a catalogue motor for the first drive of a project (each
    /// item of the plate that the motor's data sheet holds, plus order code and vendor), saves it as
    /// a .bin file, loads the file back and prints the items read.
    /// </summary>
    public class NameplateVerb : IVerb
    {
        public string Name => "nameplate";
        public string Usage => "<project.tsproj> <motor order code> <out.bin>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string tsproj = Path.GetFullPath(args[0]);
            var host = new Dm2Host();
            var logic = host.OpenProject(tsproj, Path.GetDirectoryName(Path.GetFullPath(args[2])));
            TcDMDrive drive = logic.DMProj.DriveRefs[0].Data;
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drive);
            var sheet = MotorPool.Instance.LookupMotorDataSheet(args[1]);
            var motor = sheet.Motors.First(m => m.OrderCode == args[1]);
            var parameters = sheet.Parametersets.ElectricMotorParameterset.First(p => p.ElectricMotorType == motor.ElectricMotorType);
            NAMEPLATE nameplate = tcLogic.NewNamePlate(drive.Inverter.Channels[0], ConstrTypeType.SyncRot);
            foreach (var item in nameplate.Items)
            {
                string name = item.GetName();
                string value = name == "OrderCode" ? motor.OrderCode : name == "Vendor" ? sheet.Vendor.Name
                    : Enum.TryParse(name, out DataNameType dataName) ? parameters.Find(dataName)?.Data?.Value : null;
                if (value != null && !item.TrySetDataWithDisplayValue(value, 0, 0, CultureInfo.InvariantCulture))
                    Console.WriteLine(name + ": " + value + " refused");
            }
            if (!tcLogic.SaveNamePlateAsBinFile(nameplate, args[2]))
                return 2;
            NAMEPLATE loaded = tcLogic.LoadNamePlateFromBinFile(args[2]);
            Console.WriteLine(args[2] + ": " + new FileInfo(args[2]).Length + " bytes, owner " + loaded.Header.GetOwnerInString() + ", " + loaded.Items.Count + " items");
            foreach (var item in loaded.Items.Where(i => i.GetDisplayValue() != string.Empty))
                Console.WriteLine("  " + item.GetName() + " = " + item.GetDisplayValue() + " " + item.GetDisplayUnitNumerator() + (item.GetDisplayUnitDenominator() == "" ? "" : "/" + item.GetDisplayUnitDenominator()));
            return 0;
        }
    }
}
