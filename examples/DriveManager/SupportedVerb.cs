using System;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>Tells whether the drive manager supports the drive of an EtherCAT identity.</summary>
    public class SupportedVerb : IVerb
    {
        public string Name => "dm2supported";
        public string Usage => "<vendor id> <product code> <revision no> [serial no]";

        public int Run(string[] args)
        {
            // Every argument goes through MailboxFile.Number. Fewer than three arguments makes the
            // indexing below throw.
            int[] n = Array.ConvertAll(args, a => MailboxFile.Number<int>(a));
            // The serial number is optional and is passed as 0 when it is not given.
            bool supported = DriveLogic.IsDM2SupportedDriveType(n[0], n[1], n[2], n.Length > 3 ? n[3] : 0);
            Console.WriteLine("{0}: {1}", Tc2AIWrapper.PrivalixProducts.ConvertProductCodeToString(n[1], n[2], n.Length > 3 ? n[3] : 0, n[0]),
                supported ? "supported" : "not supported");
            // Exit code 2 tells an unsupported drive apart from success and from a thrown error.
            return supported ? 0 : 2;
        }
    }
}
