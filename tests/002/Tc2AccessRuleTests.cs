using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Examples.DriveManager;
using Tc2AIWrapper;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;
using Tc2AIWrapper.SystemManager;
using Xunit;

namespace Tests.Tc2Access
{
    /// <summary>The rules and error paths that the System Manager access, the catalogues and the trace rest on.</summary>
    [Collection("TcBaseData registry and device pool")]
    public class Tc2AccessRuleTests
    {
        [Fact]
        public void MissingItemsGiveNullOrAWarningAndOtherSystemManagerErrorsStopTheCompilation()
        {
            SystemManagerAccess sm = Tc2AccessJobTests.OpenExampleConfiguration();
            // The device holds Inputs and the two boxes, in that order.
            SmTreeItemTc2 device = sm.LookupSmTreeItemTc2("TIID^Device 1 (EtherCAT)");

            Assert.Null(sm.LookupSmTreeItemTc2("TIID^Device 9"));
            Assert.Null(device.LookupChild("Box 9"));
            // Child indices start at 1. Index 3 is box 2, the last child, and 4 is past the end.
            Assert.Null(device.GetChild(4));
            Assert.Equal("Box 2 (EL2008)", device.GetChild(3).Name);
            // Deleting a child that is not there throws nothing.
            device.DeleteChild("Box 9");
            SmTreeItemTc2 box = device.LookupChild("Box 2 (EL2008)");
            device.DeleteChild(box.Name);
            // An item deleted from the tree produces no XML.
            Assert.Null(box.ProduceXML());
            // A name already in use, malformed XML and a link to a missing PLC variable all raise
            // CompilationErrorException.
            Assert.Throws<CompilationErrorException>(() => device.CreateChild("Box 1 (EL1008)"));
            Assert.Throws<CompilationErrorException>(() => device.ConsumeXml("<TreeItem><Comment>"));
            Assert.Throws<CompilationErrorException>(() => sm.LinkVariables(device.PathName + "^Inputs^DevState", "TIPC^Machine^Missing", 0, 0, 16));
            sm.Close();
        }

        [Fact]
        public void TerminalsOfABusCouplerAreNamedFromTheirSubTypeAndAmbiguousTypesGetNoName()
        {
            Tc2AccessJobTests.Catalogues();
            string folder = Path.Combine(Path.GetTempPath(), "tc2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Each tree line is a path, a semicolon and a number.
            File.WriteAllLines(Path.Combine(folder, "tree.txt"), new[] { "TIID;0", "TIID^Device 2 (Profibus);2", "TIID^Device 2 (Profibus)^Box 1 (BK3120);5",
                "TIID^Device 2 (Profibus)^Box 1 (BK3120)^Term 2;6", "TIID^Device 2 (Profibus)^Box 1 (BK3120)^Term 2^Channel 1;8" });
            // The sub type goes in as decimal text, since the int is concatenated into the string.
            File.WriteAllText(Path.Combine(folder, "items.xml"), "<TreeItems><TreeItem><PathName>TIID^Device 2 (Profibus)^Box 1 (BK3120)^Term 2</PathName>"
                + "<ItemSubType>" + 0x0A0003EA + "</ItemSubType></TreeItem></TreeItems>");
            Tc2ConfigVerb.Build(Path.Combine(folder, "c.wsm"), Path.Combine(folder, "items.xml"), Path.Combine(folder, "tree.txt"));
            var sm = new SystemManagerAccess();
            sm.OpenConfiguration(Path.Combine(folder, "c.wsm"));

            IOTerminal terminal = sm.IOConfig.Devices[0].Boxes[0].Terminals[0];
            Assert.Equal(("KL1002-10", 1), (terminal.GetTypeShortName(), terminal.Channels.Count));
            // 3202 has two types, KL3202 and KM3202, so no single name is given.
            Assert.Equal("", TcTerminals.Instance.GetTerminalName(3202, 0));
            Assert.Equal(new[] { "KL3202", "KM3202" }, TcTerminals.Instance.GetAllPossibleTerminals("3202", "0").Cast<TcTerminalType>().Select(t => t.ecadtpye));
            Assert.Equal("3120-2", TcTerminals.Instance.GetTerminalName(3120, 2));
            sm.Close();
        }

        [Fact]
        public void CacheReadBackHoldsEachLatestDeviceWithItsHiddenRevisionsAndItsPortsOnce()
        {
            PrivalixProducts products = Tc2AccessJobTests.Catalogues();
            PrivalixProducts cached;
            using (XmlReader reader = XmlReader.Create(Path.Combine(products.GetTcEcadImportAppDataPath(), "PrivalixProducts.xml")))
                cached = (PrivalixProducts)new XmlSerializer(typeof(PrivalixProducts)).Deserialize(reader);

            // Each latest device lists its older revisions as hidden types, and each of its ports
            // appears once. EK1100 has no hidden revisions.
            Assert.Equal(new[] { "EK1100-0000-0017 : A:Y:X1 IN B:Y:X2 OUT C:K:E-Bus", "EL1008-0000-0017 EL1008-0000-0016: A:K: B:K:", "EL2008-0000-0016 EL2008-0000-0015: A:K: B:K:" },
                cached.LatestEtherCATList.Select(b => b.Type.ProductRevision + " " + string.Join(" ", b.HideTypes.Select(h => h.ProductRevision)) + ": "
                    + string.Join(" ", b.Ports.Select(p => p.PhysicPort + ":" + p.PhysicType + ":" + p.Label))));
        }

        [Fact]
        public void SlotFlagsOfAPdoReadAsTheDescriptionsWriteThem()
        {
            var pdo = new PdoType();
            // DependOnSlot given as "1" and as "True" both read true. DependOnSlotGroup "0" reads
            // false.
            pdo.ReadXml(XElement.Parse("<RxPdo><Index DependOnSlot=\"1\">#x1600</Index><Exclude DependOnSlotGroup=\"0\">#x1601</Exclude>"
                + "<Entry><Index DependOnSlot=\"True\">#x7000</Index><BitLen>1</BitLen><Name>Output</Name></Entry></RxPdo>"));

            Assert.True(pdo.Index.DependOnSlot);
            Assert.False(pdo.Exclude[0].DependOnSlotGroup);
            Assert.True(pdo.Entry[0].Index.DependOnSlot);
        }

        [Fact]
        public void EachTypeNameFormatAndTheProductTableConvertForTheVendorInTheLow24Bits()
        {
            // Each format converts with vendor 2 and back with 0x01000002, which has the same low
            // 24 bits.
            foreach (string name in new[] { "EL1008", "EL1008-0000-0016", "EL1008-A123", "EL1008-A123-0004", "EL1008-0020-B042", "EL1008-A123-B042", "ABC1234", "ABC1234-B042-0007" })
            {
                Assert.True(PrivalixProducts.ConvertStringToProductCode(2, name, out long code, out long revision), name);
                Assert.Equal(name, PrivalixProducts.ConvertProductCodeToString((int)code, (int)revision, 0, 0x01000002));
            }
            PrivalixProducts.ConvertStringToProductCode(2, "EL1008-A123", out long letterCode, out long letterRevision);
            // The letter form keeps 1 in the low bits and the number shifted left by 6: 1 + (123
            // << 6) = 7873.
            Assert.Equal((0x03F03053L, 1L + (123 << 6)), (letterCode, letterRevision));
            // A five-digit revision part is rejected.
            Assert.False(PrivalixProducts.ConvertStringToProductCode(2, "EL1008-00200", out _, out _));
            Assert.Equal("RM1xxx0x2000F / 0x0003", PrivalixProducts.ConvertProductCodeToString(0x0002000F, 3, 0, 2));
        }

        [Fact]
        public void RuleAndCommandErrorsShowUnderTheGeneralSwitchAloneAndTheirOtherLinesNeedTheirOwn()
        {
            UiThread.Run(() =>
            {
                using (var box = new TextBox { Multiline = true })
                {
                    var tracing = new Tracing(box);
                    // The switches are static and shared, so the general level is saved here and
                    // restored in the finally block.
                    TraceLevel general = Tracing.generalSwitch.Level;
                    try
                    {
                        // At Error, the general switch lets rule and command errors through and
                        // holds back every warning.
                        Tracing.generalSwitch.Level = TraceLevel.Error;
                        Tracing.RulesErrorLine("rule error");
                        Tracing.CommandsErrorLine("command {0}", "error");
                        Tracing.RulesWarningLine("rule warning");
                        Tracing.GeneralWarningLine("general warning");
                        // Command info lines need the commands switch raised on its own.
                        Tracing.commandsSwitch.Level = TraceLevel.Info;
                        Tracing.CommandsInfoLine("command info");
                        Assert.Contains(" Rule ERROR: rule error\r\n  Command ERROR: command error\r\n  Commands: command info\r\n", box.Text);
                        Assert.DoesNotContain("warning", box.Text);
                    }
                    finally
                    {
                        Tracing.generalSwitch.Level = general;
                        // The commands switch goes back to Off.
                        Tracing.commandsSwitch.Level = TraceLevel.Off;
                        Trace.Listeners.Remove(tracing);
                    }
                }
            });
        }
    }
}
