using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Examples.DriveManager;
using Microsoft.VisualStudio.Project;
using Privalix.TwinCAT.XAE.Vsx;
using Privalix.TwinCAT.XAE.Vsx.ProjectBase;
using TCatSysManagerLib;
using TwinCAT.XAE.Automation;
using Xunit;

namespace Tests.XaeAutomation
{
    /// <summary>The rules and error paths that the tree-item jobs rest on.</summary>
    public class XaeAutomationRuleTests
    {
        private static HierarchyNode Node(string path) =>
            ((TcTreeItemAdapter)XaeAutomationJobTests.Root().LookupChild(path)).GetHierarchyNode() as HierarchyNode;

        [Fact]
        public void ConsumeXmlGathersTheErrorsOfAllPropertiesInOneException()
        {
            var item = XaeAutomationJobTests.Root().LookupChild("Device 1 (EtherCAT)^Drive 1 (AX5203)");

            // Every failing property is collected into one exception: two for this file, with no
            // stop at the first.
            var all = Assert.Throws<XmlAutomationCollectionException>(() => item.ConsumeXml(File.ReadAllText(XaeAutomationJobTests.Data("xae-readonly.xml"))));
            // A single unknown property throws a plain ArgumentException that names the property.
            var one = Assert.Throws<ArgumentException>(() => item.ConsumeXml(
                "<TreeItem><VSProperties><VSProperty category='General'><Name>Colour</Name><Value>red</Value></VSProperty></VSProperties></TreeItem>"));

            Assert.Equal(XaeAutomationJobTests.XmlAutomation, all.HResult);
            Assert.Equal(2, all.Errors.Count);
            Assert.Contains("'Colour'", one.Message);
            // Input with a DTD is rejected.
            Assert.Throws<XmlException>(() => item.ConsumeXml("<!DOCTYPE TreeItem [<!ENTITY x 'y'>]><TreeItem>&x;</TreeItem>"));
        }

        [Fact]
        public void ChildIndexIsOneBasedAndExportNeedsAZipInAnExistingFolder()
        {
            var device = XaeAutomationJobTests.Root().LookupChild("Device 1 (EtherCAT)");

            Assert.Equal("Drive 1 (AX5203)", device.get_Child(1).Name);
            // Child indices run from 1 to the child count, which is 3 here, so 0 and 4 are both
            // out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => device.get_Child(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => device.get_Child(4));
            // A blank path, a name without .zip, and a zip in a folder that does not exist are all
            // refused.
            Assert.Equal(unchecked((int)0x80070057), Assert.Throws<AutomationException>(() => device.ExportChild("Drive 1 (AX5203)", " ")).HResult);
            Assert.Contains("'drive.xml'", Assert.Throws<AutomationException>(() => device.ExportChild("Drive 1 (AX5203)", "drive.xml")).Message);
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "drive.zip");
            Assert.Equal(unchecked((int)0x80070057), Assert.Throws<AutomationException>(() => device.ExportChild("Drive 1 (AX5203)", folder)).HResult);
        }

        [Fact]
        public void PathResolverFollowsCaptionsLevelByLevel()
        {
            var root = Node("Device 1 (EtherCAT)").Parent;

            // Each segment matches a caption one level down, ignoring case. A path that skips a
            // level finds nothing.
            Assert.Equal("Inputs", PathResolver.FindChild(root, "DEVICE 1 (EtherCAT)^drive 1 (AX5203)^inputs").Caption);
            Assert.Null(PathResolver.FindChild(root, "Device 1 (EtherCAT)^Inputs"));
            // The separator can be given in place of '^'.
            Assert.Equal("Outputs", PathResolver.FindChild(root, "Device 1 (EtherCAT)/Drive 1 (AX5203)/Outputs", new[] { '/' }).Caption);
        }

        [Fact]
        public void SelectedNodesFilterDropsNodesWhoseAncestorIsSelected()
        {
            var device = Node("Device 1 (EtherCAT)");
            var drive = device.FirstChild;
            var inputs = drive.FirstChild;
            var term = device.LastChild;

            // Inputs is dropped because its parent drive is selected. The result is sorted because
            // its order is not part of the rule.
            var kept = new SelectedNodesFilter().GetNodesWithoutChilds(new List<HierarchyNode> { inputs, drive, term });
            // Once the device is selected, everything under it is dropped, wherever it sits in the
            // list.
            var underDevice = new SelectedNodesFilter().GetNodesWithoutChilds(new List<HierarchyNode> { inputs, term, device });

            Assert.Equal(new[] { drive, term }, kept.OrderBy(n => n.Caption).ToArray());
            Assert.Equal(new[] { device }, underDevice.ToArray());
        }

        [Fact]
        public void NodeCacheFindsNodesByIdUntilRemovedAndRefusesDisposedNodes()
        {
            var drive = Node("Device 1 (EtherCAT)^Drive 1 (AX5203)");
            // The cache is built on the project's item-id map.
            var cache = new HierarchyNodeCache(drive.ProjectMgr.ItemIdMap);
            uint id = drive.ID;

            Assert.True(cache.TryGetFromID(id, out var found) && found == drive);
            // The lookup works by document moniker as well as by ID.
            Assert.True(cache.TryGetNode(drive.FirstChild.GetMkDocument(), out found) && found == drive.FirstChild);
            Assert.True(cache.Remove(drive));
            Assert.False(cache.Contains(drive));
            drive.Dispose();
            // A disposed node cannot be added back.
            Assert.Throws<ObjectDisposedException>(() => cache.Add(drive));
        }

        [Fact]
        public void AutomationExceptionsNameInterfaceMethodAndXmlPath()
        {
            var doc = new XPathDocument(new StringReader("<TreeItem><Devices><Device/></Devices></TreeItem>"));
            var device = doc.CreateNavigator().SelectSingleNode("TreeItem/Devices/Device");

            // The exception records the navigator node's XPath and keeps the inner message.
            var xml = new XmlAutomationException(device, new FormatException("bad id"));
            var unsupported = new UnsupportedAutomationException(typeof(ITcSmTreeItem), "ImportChild");
            var custom = new UnsupportedAutomationException("no archive", typeof(ITcSmTreeItem), "ImportArchive");

            Assert.Equal("TreeItem/Devices/Device", xml.XPath);
            Assert.Contains("bad id", xml.Message);
            Assert.EndsWith("(ITcSmTreeItem:ImportChild)", unsupported.Message);
            // The two constructors give different HRESULTs; the one with a custom message gives
            // the second.
            Assert.Equal(unchecked((int)0x8000FFFF), unsupported.HResult);
            Assert.Equal(unchecked((int)0x80004001), custom.HResult);
            Assert.Equal(ArchiveImportMode.AddOverwrite, ArchiveModeParser.TryParseImportMode("AddOverwrite", out var mode) ? mode : 0);
            // A non-integral number is out of range and throws; the method does not return false.
            Assert.Throws<ArgumentOutOfRangeException>(() => ArchiveModeParser.TryParseSelectionMode(1.5, out _));
        }
    }
}
