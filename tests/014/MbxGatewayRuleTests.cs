using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using EtherCATMailboxGateway;
using Privalix.TcMbxGateway;
using Xunit;

namespace Tests.TcMbxGateway
{
    /// <summary>The rules the gateway jobs rest on: header fields, SDO transfer forms, aborts, SoE routing, the ENI tree.</summary>
    [Collection("Drive base catalogue")]
    public class MbxGatewayRuleTests
    {
        [Fact]
        public void FrameHeaderLengthHasElevenBitsAndKeepsTheMailboxType()
        {
            // 1100 is 0x44C, which fits in the 11 length bits (at most 2047). The raw word 0x544C
            // keeps type 5 in its top four bits.
            var eap = new EapMailboxHeader { Length = 1100 };
            Assert.Equal(new byte[] { 0x4C, 0x54 }, eap.RawData);
            Assert.Equal(1100, new EapMailboxHeader(eap.RawData).Length);
            Assert.Equal(5, new EapMailboxHeader(eap.RawData).DataType);
            // 2048 needs a twelfth bit, so the setter throws instead of cutting it short.
            Assert.Throws<Exception>(() => eap.Length = 2048);
        }

        [Fact]
        public void SoeHeaderFlagsAndDriveNumberRoundTrip()
        {
            // 0xBC is 101 1 1 100 in binary: drive 5, error, incomplete, opcode 4. The element
            // flags give 0x40, and the IDN 0x8021 is stored little-endian as 21 80.
            var soe = new SoeHeader { Opcode = 4, InComplete = true, HasError = true, DriveNo = 5, ElementFlags = SoeHeader.ElementFlags_Value, IDN = 0x8021 };
            Assert.Equal(new byte[] { 0xBC, 0x40, 0x21, 0x80 }, soe.RawData);
            var back = new SoeHeader(soe.RawData);
            Assert.Equal(new object[] { (byte)4, true, true, (byte)5, (ushort)0x8021 }, new object[] { back.Opcode, back.InComplete, back.HasError, back.DriveNo, back.IDN });
        }

        [Fact]
        public void SdoHeaderSplitsTheCommandByteIntoItsFields()
        {
            // 0x5F is 010 1 11 1 1 in binary: command 2, complete access 1, data set size 3,
            // transfer type 1, size indicator 1.
            var sdo = new SdoHeader(new byte[] { 0x5F, 0x11, 0x80, 0x00 });
            Assert.Equal(new[] { 1, 1, 3, 1, 2 }, new int[] { sdo.SizeIndicator, sdo.TransferType, sdo.DataSetSize, sdo.CompleteAccess, sdo.CommandSpecifier });
            // A header shorter than 4 bytes does not throw; its index reads as 0.
            Assert.Equal(0, new SdoHeader(new byte[2]).Index);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ExpeditedWriteCodesTheUnusedBytesSoTheValueKeepsItsLength(int length)
        {
            using (var run = new GatewayRun())
            {
                byte[] value = Enumerable.Range(1, length).Select(i => (byte)i).ToArray();
                // An expedited write of fewer than 4 bytes must code its unused bytes. Otherwise
                // the read would give 4 bytes instead of length.
                Assert.True(run.Access.CoE_WriteVal(value, 0x8011, 12, false, true));
                Assert.Equal(value, run.Access.CoE_ReadVal(0x8011, 12, false));
            }
        }

        [Fact]
        public void ExpeditedWriteOfMoreThanFourBytesGoesNormal()
        {
            using (var run = new GatewayRun())
            {
                byte[] name = System.Text.Encoding.ASCII.GetBytes("AX5206-0001");
                // The 11-byte name does not fit an expedited frame. The write still succeeds, as a
                // normal transfer.
                Assert.True(run.Access.CoE_WriteVal(name, 0x1008, 0, false, true));
                Assert.Equal(name, run.Access.CoE_ReadVal(0x1008, 0, false));
            }
        }

        [Fact]
        public void CompleteAccessReadsAndWritesTheWholeObject()
        {
            using (var run = new GatewayRun())
            {
                // Complete access on subindex 0 returns the whole object image.
                Assert.Equal(new byte[] { 0x13, 0, 0x64, 0, 0, 0, 3, 0 }, run.Access.CoE_ReadVal(0x8011, 0, true));
                // Bytes 2..5 of the written image become subindex 12: 2C 01 00 00, which is 300.
                Assert.True(run.Access.CoE_WriteVal(new byte[] { 0x13, 0, 0x2C, 1, 0, 0, 4, 0 }, 0x8011, 0, true, false));
                Assert.Equal(new byte[] { 0x2C, 1, 0, 0 }, run.Access.CoE_ReadVal(0x8011, 12, false));
            }
        }

        [Fact]
        public void UnknownSubIndexAndWritesToUnknownObjectsAreAborted()
        {
            using (var run = new GatewayRun())
            {
                Assert.Throws<Exception>(() => run.Access.CoE_ReadVal(0x8011, 7, false));
                Assert.Throws<Exception>(() => run.Access.CoE_WriteVal(new byte[] { 8 }, 0x6060, 0, false, true));
                Assert.Throws<Exception>(() => new MbxGatewayAccess(run.Gateway, 1005).CoE_ReadVal(0x1000, 0, false));
            }
        }

        [Fact]
        public void SoEReachesTheDriveByItsNumberAndReportsWritesToUnknownIdns()
        {
            using (var run = new GatewayRun())
            {
                ushort err = 0;
                // Drive 1 is written separately: drive 0 keeps its seeded 02 00, and drive 1 reads
                // 0B 00.
                Assert.True(run.Access.SoE_WriteVal(new byte[] { 0x0B, 0 }, 32, 1, ref err));
                Assert.Equal(new byte[] { 2, 0 }, run.Access.SoE_ReadVal(32, 0, ref err));
                Assert.Equal(new byte[] { 0x0B, 0 }, run.Access.SoE_ReadVal(32, 1, ref err));
                Assert.Equal(0, err);
                // Only err is checked here; the write's return value is not.
                run.Access.SoE_WriteVal(new byte[] { 1 }, 99, 0, ref err);
                Assert.Equal(GatewayDevice.SoeErrorNoIdn, err);
            }
        }

        [Fact]
        public void WithoutADeviceTheReadTimesOutAndTheGatewayIsReadyOnlyWhileOpen()
        {
            using (var run = new GatewayRun(withDevice: false))
            {
                // With nothing listening at the gateway address, the read ends in a socket
                // timeout.
                Assert.Throws<SocketException>(() => run.Access.CoE_ReadVal(0x1000, 0, false));
                var eni = new ENIManager(run.Gateway);
                // The manager reports ready only while its gateway is connected, and never when it
                // has no gateway.
                Assert.True(eni.IsMailBoxGateWayReady());
                run.Gateway.Disconnect();
                Assert.False(eni.IsMailBoxGateWayReady());
            }
            Assert.False(new ENIManager().IsMailBoxGateWayReady());
        }

        [Fact]
        public void EniLookupAnswersTiicDetachedAndUnknownPathsAndBadFilesWithNothing()
        {
            var eni = new ENIManager();
            // A file that is not an ENI leaves the root null. Lookups then return null instead of
            // throwing.
            eni.OpenConfiguration(MbxGatewayJobTests.Data("mailbox.txt"));
            Assert.Null(eni.RootEniTreeItem);
            Assert.Null(eni.LookupTreeItem("TIIC"));
            eni.OpenConfiguration(MbxGatewayJobTests.Data("mbx-eni.xml"));
            // "TIIC" resolves once a configuration is loaded. It has no parent and produces no
            // XML, and neither does the ENI item.
            ENITreeItem tiic = eni.LookupTreeItem("TIIC");
            Assert.Null(tiic.Parent);
            Assert.Null(tiic.ProduceXml());
            Assert.Null(eni.LookupTreeItem("TIID^ENI^Term 9"));
            Assert.Null(eni.LookupTreeItem("TIID^ENI").ProduceXml());
        }

        [Fact]
        public void ConsumedXmlWithoutInitCommandsEmptiesThemAndOtherItemsIgnoreIt()
        {
            var eni = new ENIManager();
            eni.OpenConfiguration(MbxGatewayJobTests.Data("mbx-eni.xml"));
            ENITreeItem drive = eni.LookupTreeItem("TIID^ENI^Drive 1 (AX5206)");
            ENITreeItem coupler = eni.LookupTreeItem("TIID^ENI^Term 1 (EK1100)");
            string xml = File.ReadAllText(MbxGatewayJobTests.Data("mbx-initcmds.xml"));
            // The coupler has no mailbox, so consumed init commands are ignored and it still has
            // none.
            coupler.ConsumeXml(xml);
            Assert.Null(coupler.GetTreeItem().EtherCAT.Slave.Mailbox);
            // The drive's own XML fed back keeps its single init command.
            drive.ConsumeXml(drive.ProduceXml());
            Assert.Single(drive.GetTreeItem().EtherCAT.Slave.Mailbox.CoE.InitCmds);
            // A CoE element with no init commands clears the list; it does not leave the old
            // commands in place.
            drive.ConsumeXml("<TreeItem><EtherCAT><Slave><Mailbox><CoE/></Mailbox></Slave></EtherCAT></TreeItem>");
            Assert.Empty(drive.GetTreeItem().EtherCAT.Slave.Mailbox.CoE.InitCmds);
        }
    }
}
