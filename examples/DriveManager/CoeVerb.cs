using System;

namespace Examples.DriveManager
{
    /// <summary>
    /// CoE SDO access through the mailbox gateway, as the drive manager reaches a slave of an ENI
    /// project: reads (`r:index:sub`, complete access `ca:index:sub`) and writes (`w:index:sub:hex`
    /// normal, `x:index:sub:hex` expedited) of the slave's objects on the gateway stand-in.
    /// </summary>
    public class CoeVerb : IVerb
    {
        public string Name => "coe";
        public string Usage => "<mailbox.txt> <slave address> r:<index>:<sub> | ca:<index>:<sub> | w|x:<index>:<sub>:<hex>...";

        public int Run(string[] args) => MailboxFile.Run(args, (access, op) =>
        {
            ushort index = MailboxFile.Number<ushort>(op[1]);
            byte sub = MailboxFile.Number<byte>(op[2]);
            if (op[0] == "r" || op[0] == "ca")
                Console.WriteLine(MailboxFile.Hex(access.CoE_ReadVal(index, sub, op[0] == "ca")));
            else
                Console.WriteLine(access.CoE_WriteVal(MailboxFile.Hex(op[3]), index, sub, false, op[0] == "x"));
            return true;
        });
    }
}
