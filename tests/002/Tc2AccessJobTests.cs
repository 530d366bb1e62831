using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Examples.DriveManager;
using Tc2AIWrapper;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;
using Tc2AIWrapper.SystemManager;
using Xunit;

namespace Tests.Tc2Access
{
    /// <summary>
    /// The System Manager access and the base data share the registry, the device pool and the process-wide trace
    /// listeners; they run on their own, so that no other test's trace lines reach a listener of theirs.
    /// </summary>
    [CollectionDefinition("TcBaseData registry and device pool", DisableParallelization = true)]
    public class TcBaseDataCollection
    {
    }

    /// <summary>Tests of the TwinCAT 2 System Manager access, on the example's input files.</summary>
    [Collection("TcBaseData registry and device pool")]
    public class Tc2AccessJobTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>
        /// The catalogues are copied once a process into a new temp folder, keeping the relative
        /// paths.
        /// </summary>
        private static readonly Lazy<PrivalixProducts> catalogues = new Lazy<PrivalixProducts>(() =>
        {
            string folder = Path.Combine(Path.GetTempPath(), "tc2-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Data("tc2"), "*", SearchOption.AllDirectories))
            {
                // The +1 drops the leading separator. A remainder that starts with one is rooted,
                // and Path.Combine would then return it unchanged.
                string copy = Path.Combine(folder, file.Substring(Data("tc2").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            using (new Tc2Installation(folder))
            {
                // Both catalogues are touched inside the using, so their first load reads the
                // copy. The "" look-up is made only to trigger that load.
                PrivalixProducts.Instance.GetProfibusBoxGsdFullpath("");
                _ = TcTerminals.Instance;
                return PrivalixProducts.Instance;
            }
        });

        /// <summary>
        /// The catalogues are read once a process, from the installation that the registry names when
        /// they are first used: so they are loaded here, with a copy of the example's TwinCAT 2 folder
        /// registered (a new folder, so that the EtherCAT catalogue is scanned and its cache written).
        /// </summary>
        internal static PrivalixProducts Catalogues() => catalogues.Value;

        /// <summary>The example's configuration: its I/O, NC and PLC trees with the items' XML.</summary>
        internal static SystemManagerAccess OpenExampleConfiguration()
        {
            // A new file name on each call, so configurations opened by different tests never
            // share a file.
            string wsm = Path.Combine(Path.GetTempPath(), "tc2-" + Guid.NewGuid().ToString("N") + ".wsm");
            Tc2ConfigVerb.Build(wsm, Data("tc2-items.xml"), Data("tc2-io.txt"), Data("tc2-nc.txt"), Data("tc2-plc.txt"));
            var sm = new SystemManagerAccess();
            sm.OpenConfiguration(wsm);
            return sm;
        }

        [Fact]
        public void ConfigurationShowsTheEtherCATBoxesWithTheirIdentitiesAndIsEditedAndStarted()
        {
            // Loaded before the configuration opens, so the first load comes from the copied
            // installation.
            Catalogues();
            SystemManagerAccess sm = OpenExampleConfiguration();

            IODevice device = sm.IOConfig.Devices.Cast<IODevice>().Single();
            Assert.Equal(new[] { "Box 1 (EL1008)", "Box 2 (EL2008)" }, device.Boxes.Cast<IOBox>().Select(b => b.Name));
            IOBox box1 = device.Boxes[0], box2 = device.Boxes[1];
            Assert.Equal(BoxSortEnum.EtherCAT, box1.BoxSort);
            Assert.Equal("V00000002_P03F03052_R00100000", box1.GetEtherCATType(true));
            // Box 1 has no previous port. Box 2 hangs on port B of the box at 1001, which is box
            // 1.
            Assert.Equal((1001, null), (box1.GetEtherCATPhysAddr(), box1.GetEtherCATPreviousPort()));
            Assert.Equal(("EL2008-0000-0015", "EL2008"), (box2.GetEtherCATType(true), box2.GetEtherCATType(false)));
            Assert.Equal(("B", 1001), (box2.GetEtherCATPreviousPort().Port, box2.GetEtherCATPreviousPort().PhysAddr));
            Assert.Equal("TIPC^Machine^Machine-Image^Inputs^MAIN.bStart", box1.Variables[0].LinkedItem[0].PathName);
            Assert.Same(device, sm.IOConfig.MappedDevices.Cast<IODevice>().Single());
            Task ncTask = sm.NCConfig.Tasks[0];
            Assert.Equal(("NC SAF", 2000, 1), (ncTask.Type, ncTask.CycleTime, sm.NCConfig.Axiss[0].Drives.Count));
            Plc plc = sm.PLCConfig.PLCs[0];
            Assert.Equal(("801", "Machine.pro", 10000), (plc.Address, plc.ProjectPath, plc.Tasks[0].CycleTime));

            SmTreeItemTc2 item = sm.LookupSmTreeItemTc2(device.PathName);
            // The third argument names the sibling that the new child goes before, so Box 3 lands
            // ahead of box 2.
            item.CreateChild("Box 3", 0, box2.Name);
            Assert.Equal(new[] { "Inputs", box1.Name, "Box 3", box2.Name }, item.GetChilds().Cast<SmTreeItemTc2>().Select(c => c.Name));
            item.DeleteChild("Box 3");
            // Back to Inputs and the two boxes.
            Assert.Equal(3, item.ChildCount);
            sm.ActiveConfiguration();
            sm.Start();
            Assert.True(sm.IsTwinCATStarted());
            // After Close, TwinCAT is no longer reported as started.
            sm.Close();
            Assert.False(sm.IsTwinCATStarted());
        }

        [Fact]
        public void CatalogueOfTheInstalledEsiFilesKeepsTheLatestRevisionOfEachProduct()
        {
            PrivalixProducts products = Catalogues();

            // One entry per product, at its highest revision.
            Assert.Equal(new[] { "EK1100-0000-0017", "EL1008-0000-0017", "EL2008-0000-0016" }, products.LatestEtherCATList.Select(b => b.Type.ProductRevision));
            // Older revisions still count as contained, but a revision that was never installed
            // does not.
            Assert.True(products.ContainsEtherCATBox("EL1008-0000-0016"));
            Assert.False(products.ContainsEtherCATBox("EK1100-0000-0016"));
            Assert.Equal("EL1008-0000-0017", products.LookupLatestEtherCATBox("EL1008-0000-0016").Type.ProductRevision);
            // Look-ups by type and by port label ignore case.
            Assert.Equal(EtherCATPhysicPortEnum.B, products.LookupLatestEtherCATBox("ek1100").LookupPortPerLabel("x2 out").PhysicPort);
            Assert.Null(products.LookupLatestEtherCATBox("EL3102-0000-0016"));
            Assert.True(File.Exists(Path.Combine(products.GetTcEcadImportAppDataPath(), "PrivalixProducts.xml")));
            Assert.Equal("BK3120.gsd", Path.GetFileName(products.GetProfibusBoxGsdFullpath("BK3120")));
            // BK3150 has no file of its own and resolves to the BK3xx0 file.
            Assert.Equal("BK3xx0.gsd", Path.GetFileName(products.GetProfibusBoxGsdFullpath("BK3150")));
        }

        [Fact]
        public void TypeNameAndProductCodeConvertBothWaysForTheVendorOnly()
        {
            Assert.True(PrivalixProducts.ConvertStringToProductCode(2, "EL1008-0020", out long code, out long revision));
            Assert.Equal((0x03F03051L, 20L), (code, revision));
            Assert.Equal("EL1008-0020", PrivalixProducts.ConvertProductCodeToString((int)code, (int)revision, 0, 2));

            // An unknown vendor fails, sets both outputs to 0 and converts back to an empty
            // string.
            Assert.False(PrivalixProducts.ConvertStringToProductCode(5, "EL1008-0020", out code, out revision));
            Assert.Equal((0L, 0L), (code, revision));
            Assert.Equal("", PrivalixProducts.ConvertProductCodeToString(0x03F03051, 20, 0, 5));
        }

        [Fact]
        public void TerminalCatalogueNamesTerminalsByTypeAndAbbreviation()
        {
            Catalogues();
            TcTerminals terminals = TcTerminals.Instance;

            // Sub type 0 leaves out the suffix.
            Assert.Equal(("KL1002-10", "KL1002", "Ix1000"), (terminals.GetTerminalName(1002, 10), terminals.GetTerminalName(1002, 0), terminals.GetTerminalName(1000, 0)));
            TcTerminalType kl1002 = terminals.GetTerminalFromAbbreviation("kl1002");
            Assert.Equal(("KL1002 2Ch. Dig. Input 24V, 3ms", "KL1002", "Digital input terminals"), (kl1002.name, kl1002.ecadtpye, terminals.AllTcTerminalTypes[0].groupName));
            // An unknown abbreviation gives an empty entry rather than null.
            Assert.True(terminals.GetTerminalFromAbbreviation("KL9999").IsEmpty);
            Assert.Equal(new[] { "KL1002-10" }, terminals.GetAllPossibleTerminals("1002", "10").Cast<TcTerminalType>().Select(t => t.ecadtpye));
        }

        [Fact]
        public void TraceLinesGoIntoTheTextBoxWithTheirCategoryAndIndent()
        {
            // The TextBox is created and written on the UI thread that UiThread.Run supplies.
            UiThread.Run(() =>
            {
                using (var box = new TextBox { Multiline = true })
                {
                    // The listener stays in the process-wide Trace.Listeners until the finally
                    // block removes it. Left there, it would pass later tests' lines to a disposed
                    // box.
                    var tracing = new Tracing(box);
                    try
                    {
                        Tracing.GeneralInfoLine("Opening {0}", "Machine.wsm");
                        Tracing.Indent();
                        Tracing.GeneralWarningLine("Box {0} has no identity", 3);
                        Tracing.Unindent();
                        // Rule info lines stay out at the switch levels these tests start with.
                        Tracing.RulesInfoLine("not shown");
                        Assert.Contains("Opening Machine.wsm\r\nWARNING:  Box 3 has no identity\r\n", box.Text);
                        Assert.DoesNotContain("not shown", box.Text);
                    }
                    finally
                    {
                        Trace.Listeners.Remove(tracing);
                    }
                }
            });
        }
    }
}
