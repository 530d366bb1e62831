using System;

namespace Examples.DriveManager
{
    /// <summary>
    /// SoE IDN access through the mailbox gateway: reads (`r:drive:idn`) and writes
    /// (`w:drive:idn:hex`) of the value of a drive's IDN on the gateway stand-in, with the error code.
    /// </summary>
    public class SoeVerb : IVerb
    {
        public string Name => "soe";
        public string Usage => "<mailbox.txt> <slave address> r:<drive>:<idn> | w:<drive>:<idn>:<hex>...";

        public int Run(string[] args) => MailboxFile.Run(args, (access, op) =>
        {
            byte drive = MailboxFile.Number<byte>(op[1]);
            ushort idn = MailboxFile.Number<ushort>(op[2]);
            ushort err = 0;
            string result = op[0] == "r" ? MailboxFile.Hex(access.SoE_ReadVal(idn, drive, ref err))
                : access.SoE_WriteVal(MailboxFile.Hex(op[3]), idn, drive, ref err).ToString();
            Console.WriteLine("{0}, error 0x{1:X4}", result, err);
            return err == 0;
        });
    }
}
