using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using EtherCATMailboxGateway;
using Examples.DriveManager;
using Privalix.TcMbxGateway;
using Xunit;

namespace Tests.TcMbxGateway
{
    /// <summary>
    /// The gateway stand-in on a loopback address of its own (both ends use the gateway port), seeded
    /// from the example's object file, and the drive manager's gateway and access to slave 1004.
    /// </summary>
    internal sealed class GatewayRun : IDisposable
    {
        private static readonly Random random = new Random();
        public readonly MbxGatewaySettings Settings;
        public readonly GatewayDevice Device;
        public readonly MbxGateway Gateway;
        public readonly MbxGatewayAccess Access;

        public GatewayRun(bool withDevice = true)
        {
            string net;
            // Random is not thread-safe, so draws are locked. Each run gets its own 127.x.y.0
            // loopback net, with x and y in 1..254, so runs that reuse the gateway port on both
            // ends do not meet.
            lock (random) net = "127." + random.Next(1, 255) + "." + random.Next(1, 255) + ".";
            // The gateway end is .1 and the local end is .2 of that net.
            Settings = new MbxGatewaySettings { GatewayIP = IPAddress.Parse(net + "1"), LocalIP = IPAddress.Parse(net + "2") };
            if (withDevice)
                Device = MailboxFile.Start(MbxGatewayJobTests.Data("mailbox.txt"), Settings);
            Gateway = new MbxGateway(Settings.LocalIP, Settings.GatewayIP);
            Access = new MbxGatewayAccess(Gateway, 1004);
        }

        public void Dispose()
        {
            Gateway.Disconnect();
            Device?.Dispose();
        }
    }

    /// <summary>Tests of the mailbox gateway library, on the example's input files.</summary>
    [Collection("Drive base catalogue")]
    public class MbxGatewayJobTests
    {
        /// <summary>
        /// Data files are read from a "data" folder beside the test assembly.
        /// </summary>
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        [Fact]
        public void CoEReadsExpeditedAndNormalWritesReadBackAndAbortsAnUnknownIndex()
        {
            using (var run = new GatewayRun())
            {
                // A 4-byte object comes back in an expedited transfer. The 16-character name in
                // 0x1008 cannot fit in 4 bytes, so it takes the normal form.
                Assert.Equal(new byte[] { 0x92, 0x01, 0x02, 0x00 }, run.Access.CoE_ReadVal(0x1000, 0, false));
                Assert.Equal("AX5206-0000-0022", System.Text.Encoding.ASCII.GetString(run.Access.CoE_ReadVal(0x1008, 0, false)));
                // The last argument selects the expedited form: false here writes normally, true
                // below writes the 2-byte value expedited.
                Assert.True(run.Access.CoE_WriteVal(new byte[] { 0xC8, 0, 0, 0 }, 0x8011, 12, false, false));
                Assert.Equal(new byte[] { 0xC8, 0, 0, 0 }, run.Access.CoE_ReadVal(0x8011, 12, false));
                Assert.True(run.Access.CoE_WriteVal(new byte[] { 4, 0 }, 0x8011, 19, false, true));
                Assert.Equal(new byte[] { 4, 0 }, run.Access.CoE_ReadVal(0x8011, 19, false));
                // An unknown index is aborted by the device. The abort reaches the caller as an
                // exception that names the unexpected service byte.
                var ex = Assert.Throws<Exception>(() => run.Access.CoE_ReadVal(0x6060, 0, false));
                Assert.Contains("wrong service '0x02'", ex.Message);
            }
        }

        [Fact]
        public void SoEWritesAnIdnReadsItBackAndGivesTheErrorCodeOfAnUnknownIdn()
        {
            using (var run = new GatewayRun())
            {
                ushort err = 0;
                Assert.True(run.Access.SoE_WriteVal(new byte[] { 0x0B, 0 }, 32, 0, ref err));
                Assert.Equal(new byte[] { 0x0B, 0 }, run.Access.SoE_ReadVal(32, 0, ref err));
                Assert.Equal(0, err);
                // An unknown IDN does not throw. The read gives an empty array and the error lands
                // in err.
                Assert.Empty(run.Access.SoE_ReadVal(99, 0, ref err));
                Assert.Equal(GatewayDevice.SoeErrorNoIdn, err);
            }
        }

        [Fact]
        public void HeadersOfACoEUploadRequestDecodeAndEncodeToTheSameBytes()
        {
            // The frame is a 2-byte EAP header, a 6-byte mailbox header, a 2-byte CoE header, a
            // 4-byte SDO header and 4 data bytes, 18 in all. 0x5010 gives EAP length 16 (bytes
            // after it) and type 5. Mailbox length 10 is 18 - 8. EC 03 gives address 1004.
            byte[] frame = MailboxFile.Hex("10 50 0A 00 EC 03 00 03 00 20 40 11 80 0C 00 00 00 00");
            var eap = new EapMailboxHeader(frame.Take(2).ToArray());
            var mbx = new MailboxHeader(frame.Skip(2).Take(6).ToArray());
            var coe = new CoeHeader(frame.Skip(8).Take(2).ToArray());
            var sdo = new SdoHeader(frame.Skip(10).Take(4).ToArray());
            Assert.Equal(new[] { 16, 5, 10, 1004, 3 }, new int[] { eap.Length, eap.DataType, mbx.Length, mbx.Address, mbx.MailboxProtocolType });
            Assert.Equal((byte)CoeHeader.ServiceType.SDORequest, coe.Service);
            Assert.Equal(new[] { SdoHeader.CommandSpecifier_UploadRequest, 0, 0x8011, 12 }, new int[] { sdo.CommandSpecifier, sdo.CompleteAccess, sdo.Index, sdo.SubIndex });
            // Only length, address, TypeCnt and service are set. Every other field must encode to
            // the frame's bytes by default, e.g. EAP type 5.
            byte[] encoded = new EapMailboxHeader { Length = eap.Length }.RawData
                .Concat(new MailboxHeader { Length = mbx.Length, Address = mbx.Address, TypeCnt = mbx.TypeCnt }.RawData)
                .Concat(new CoeHeader { Service = coe.Service }.RawData).ToArray();
            // Only the first 10 bytes are compared, because the SDO header is not re-encoded.
            Assert.Equal(frame.Take(10), encoded);
        }

        [Fact]
        public void EniOpensIntoATopologyTreeGivesItsXmlTakesInitCommandsAndIsSavedBack()
        {
            var eni = new ENIManager();
            eni.OpenConfiguration(Data("mbx-eni.xml"));
            ENITreeItem master = eni.RootEniTreeItem.GetChilds().Single();
            Assert.Equal(new[] { "Term 1 (EK1100)", "Drive 1 (AX5206)" }, master.GetChilds().Select(c => c.Name));
            Assert.Equal(new[] { "Term 2 (EL1004)", "Term 3 (EL2004)" }, master.GetChilds()[0].GetChilds().Select(c => c.Name));
            ENITreeItem drive = eni.LookupTreeItem("TIID^ENI^Drive 1 (AX5206)");
            XElement slave = XElement.Parse(drive.ProduceXml()).Element("EtherCAT").Element("Slave");
            // A slave's produced XML holds exactly these elements, in this order.
            Assert.Equal(new[] { "Info", "Mailbox", "PreviousPort" }, slave.Elements().Select(e => e.Name.LocalName));
            drive.ConsumeXml(File.ReadAllText(Data("mbx-initcmds.xml")));
            // A unique temp name keeps parallel runs apart. The file is deleted once it has been
            // reopened.
            string saved = Path.Combine(Path.GetTempPath(), "eni-" + Guid.NewGuid().ToString("N") + ".xml");
            eni.SaveConfiguration(saved);
            var again = new ENIManager();
            again.OpenConfiguration(saved);
            File.Delete(saved);
            // The item is found again by its PathName in the reopened configuration, so the
            // consumed init commands must survive save and open.
            EthernCATSlaveMailboxCoEInitCmd[] cmds = again.LookupTreeItem(drive.PathName).GetTreeItem().EtherCAT.Slave.Mailbox.CoE.InitCmds;
            Assert.Equal(new[] { "12:C8-00", "19:04" }, cmds.Select(c => c.SubIndex + ":" + BitConverter.ToString(c.Data.Value)));
        }
    }
}
