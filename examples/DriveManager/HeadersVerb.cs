using System;
using System.Linq;
using Privalix.TcMbxGateway;

namespace Examples.DriveManager
{
    /// <summary>
    /// Decodes the headers of a mailbox gateway frame (frame, mailbox, then CoE and SDO or SoE),
    /// encodes each again from the decoded fields and compares it with the frame's bytes.
    /// </summary>
    public class HeadersVerb : IVerb
    {
        public string Name => "headers";
        public string Usage => "<frame as hex bytes>";

        public int Run(string[] args)
        {
            // All arguments are joined, so the hex bytes may be split over several arguments.
            byte[] frame = MailboxFile.Hex(string.Concat(args));
            // Frame layout: bytes 0–1 are the gateway header, bytes 2–7 the mailbox header, and
            // the protocol header starts at byte 8.
            var eap = new EapMailboxHeader(frame.Take(2).ToArray());
            // Only Length is set before re-encoding, so "same" shows whether the other fields
            // round-trip through defaults.
            Show(frame, 0, $"frame: length {eap.Length}, type {eap.DataType}", new EapMailboxHeader { Length = eap.Length }.RawData);
            var mbx = new MailboxHeader(frame.Skip(2).Take(6).ToArray());
            Show(frame, 2, $"mailbox: length {mbx.Length}, address {mbx.Address}, type/count 0x{mbx.TypeCnt:X2}, protocol {mbx.MailboxProtocolType}",
                new MailboxHeader { Length = mbx.Length, Address = mbx.Address, TypeCnt = mbx.TypeCnt }.RawData);
            // Protocol 3 is decoded as CoE, 5 as SoE. Any other protocol stops after the mailbox
            // header.
            if (mbx.MailboxProtocolType == 3)
            {
                var coe = new CoeHeader(frame.Skip(8).Take(2).ToArray());
                Show(frame, 8, $"CoE: service {(CoeHeader.ServiceType)coe.Service}", new CoeHeader { Service = coe.Service }.RawData);
                // The SDO header at bytes 10–13 is only decoded, not re-encoded or compared.
                var sdo = new SdoHeader(frame.Skip(10).Take(4).ToArray());
                Console.WriteLine("SDO: command {0}, size indicator {1}, transfer type {2}, data set size {3}, complete access {4}, index 0x{5:X4}, subindex {6}",
                    sdo.CommandSpecifier, sdo.SizeIndicator, sdo.TransferType, sdo.DataSetSize, sdo.CompleteAccess, sdo.Index, sdo.SubIndex);
            }
            else if (mbx.MailboxProtocolType == 5)
            {
                var soe = new SoeHeader(frame.Skip(8).Take(4).ToArray());
                Show(frame, 8, $"SoE: opcode {(SoeHeader.ServiceType)soe.Opcode}, incomplete {soe.InComplete}, error {soe.HasError}, drive {soe.DriveNo}, elements 0x{soe.ElementFlags:X2}, IDN {soe.IDN}",
                    new SoeHeader { Opcode = soe.Opcode, InComplete = soe.InComplete, HasError = soe.HasError, DriveNo = soe.DriveNo, ElementFlags = soe.ElementFlags, IDN = soe.IDN }.RawData);
            }
            return 0;
        }

        private static void Show(byte[] frame, int at, string decoded, byte[] encoded)
        {
            // Compares the encoded bytes with as many frame bytes from offset at. A frame too
            // short for that prints "differs".
            Console.WriteLine("{0}\n  encoded {1} ({2})", decoded, MailboxFile.Hex(encoded),
                encoded.SequenceEqual(frame.Skip(at).Take(encoded.Length)) ? "same" : "differs");
        }
    }
}
