using System;
using System.IO;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Loads a target drive file and source drive files and prints whether each source can be
    /// compared with the target and imported into it, with the message of a refusal or warning.
    /// </summary>
    public class CompareVerb : IVerb
    {
        public string Name => "compare";
        public string Usage => "<target.tcdmdrv> <source.tcdmdrv>...";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var host = new Dm2Host();
            var logic = new DriveLogic(host, Path.GetTempPath(), host);
            TcDMDrive target = logic.LoadTcDMDrive(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                TcDMDrive source = logic.LoadTcDMDrive(args[i]);
                VerifyResult compare = DriveLogic.VerifyIfComparableDrive(target, source);
                VerifyResult import = DriveLogic.VerifyIfImportableDrive(target, source, false);
                Console.WriteLine(source.Name + " (" + source.ProductRevision + ") into " + target.Name + " (" + target.ProductRevision + "): comparable "
                    + compare.IsValid + ", importable " + import.IsValid + Message(import));
            }
            return 0;
        }

        private static string Message(VerifyResult result) =>
            (string.IsNullOrEmpty(result.ErrMessage) ? "" : ", " + result.ErrMessage.Trim()) + (string.IsNullOrEmpty(result.WarningMessage) ? "" : ", warning: " + result.WarningMessage.Trim());
    }
}
