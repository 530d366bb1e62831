using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Examples.DriveManager;
using Microsoft.VisualStudio.Project;
using TCatSysManagerLib;
using TwinCAT.XAE.Automation;
using Xunit;

namespace Tests.XaeAutomation
{
    /// <summary>Tests of the tree-item adapter, over the example's XAE project.</summary>
    public class XaeAutomationJobTests
    {
        /// <summary>
        /// These are the HRESULTs the adapter's exceptions are expected to carry.
        /// </summary>
        internal const int ItemNotFound = unchecked((int)0x98510001);
        internal const int XmlAutomation = unchecked((int)0x98510008);

        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>
        /// Each call opens a fresh project from the file, so one test's changes do not reach
        /// another.
        /// </summary>
        internal static ITcSmTreeItem6 Root() => XaeProject.Open(Data("xae-tree.txt")).SysManTreeItem;

        internal static string[] Children(ITcSmTreeItem item) => item.Cast<ITcSmTreeItem>().Select(c => c.Name).ToArray();

        [Fact]
        public void LookupFindsTheItemByItsPathIgnoringCase()
        {
            // Path segments are separated by '^' and matched ignoring case. PathName comes back in
            // stored casing with the TIID prefix.
            var item = Root().LookupChild("device 1 (ETHERCAT)^Drive 1 (AX5203)");

            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 1 (AX5203)", item.PathName);
            Assert.Equal((int)TREEITEMTYPES.TREEITEMTYPE_BOX, item.ItemType);
            Assert.Equal("Device 1 (EtherCAT)", item.Parent.Name);
            Assert.Equal(new[] { "Inputs", "Outputs" }, Children(item));
            // get_Child is 1-based, so 2 is the second child.
            Assert.Equal("Outputs", item.get_Child(2).Name);
            // A missing item throws with ItemNotFound; it never yields null.
            var missing = Assert.Throws<AutomationException>(() => Root().LookupChild("Device 1 (EtherCAT)^Drive 9"));
            Assert.Equal(ItemNotFound, missing.HResult);
        }

        [Fact]
        public void CreateChildPlacesTheItemAfterTheNamedSibling()
        {
            var device = Root().LookupChild("Device 1 (EtherCAT)");

            // The third argument names the sibling that the new item is placed after.
            var created = device.CreateChild("Drive 4 (AX5112)", (int)TREEITEMTYPES.TREEITEMTYPE_BOX, "Drive 1 (AX5203)", null);

            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 4 (AX5112)", created.PathName);
            Assert.Equal(new[] { "Drive 1 (AX5203)", "Drive 4 (AX5112)", "Drive 2 (AX5206)", "Term 3 (EK1110)" }, Children(device));
            // Lookup returns the very object that creation returned.
            Assert.Same(created, device.LookupChild("Drive 4 (AX5112)"));
            Assert.NotEqual(((ITcSmTreeItem5)device.LookupChild("Drive 1 (AX5203)")).TreeItemId, ((ITcSmTreeItem5)created).TreeItemId);
        }

        [Fact]
        public void DeleteChildRemovesTheItemAndItsChildren()
        {
            var device = Root().LookupChild("Device 1 (EtherCAT)");
            var inputs = device.LookupChild("Drive 1 (AX5203)^Inputs");

            // The name given in lower case still deletes the item.
            device.DeleteChild("drive 1 (ax5203)");

            Assert.Equal(new[] { "Drive 2 (AX5206)", "Term 3 (EK1110)" }, Children(device));
            // An adapter taken before the delete now wraps a disposed node, so children are
            // disposed with their parent.
            Assert.True(((TcTreeItemAdapter)inputs).GetHierarchyNode() is XaeNode node && node.IsDisposed);
            Assert.Equal(ItemNotFound, Assert.Throws<AutomationException>(() => device.LookupChild("Drive 1 (AX5203)")).HResult);
        }

        [Fact]
        public void ProduceXmlWritesTheItemAndConsumeXmlRenamesAndSetsItsProperties()
        {
            var item = Root().LookupChild("Device 1 (EtherCAT)^Drive 1 (AX5203)");

            item.ConsumeXml(File.ReadAllText(Data("xae-item.xml")));
            var xml = XElement.Parse(item.ProduceXml(false));

            Assert.Equal("Drive 1 (AX5203) left", (string)xml.Element("ItemName"));
            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 1 (AX5203) left", (string)xml.Element("PathName"));
            Assert.Equal("2", (string)xml.Element("ChildCount"));
            var properties = xml.Element("VSProperties").Elements("VSProperty").ToDictionary(p => (string)p.Element("Name"));
            Assert.Equal("X axis, 400 V", (string)properties["Comment"].Element("Value"));
            // ItemType is listed but marked read-only. Only these two properties are produced, in
            // this order.
            Assert.Equal("true", (string)properties["ItemType"].Attribute("readonly"));
            Assert.Equal(new[] { "Comment", "ItemType" }, properties.Keys.ToArray());
        }

        [Fact]
        public void AutomationErrorsCarryTheirHresults()
        {
            var device = Root().LookupChild("Device 1 (EtherCAT)");

            // The outer exception carries its own HRESULT and the method name. The specific cause
            // is the inner exception.
            var name = Assert.Throws<AutomationException>(() => device.CreateChild("Drive 2 (AX5206)", 5, null, null));
            var type = Assert.Throws<AutomationException>(() => device.CreateChild("Drive 5", 0, null, null));
            // The rejected XML is kept on the exception.
            var xml = Assert.Throws<XmlAutomationException>(() => device.ConsumeXml("<TreeItem><ItemName>Device 1 (EtherCAT)</ItemName></TreeItem>"));

            Assert.Equal(unchecked((int)0x80004005), name.HResult);
            Assert.Equal("CreateChild", name.Method);
            Assert.Equal((int)TCSYSMANAGERHRESULTS.CTRLE_INVALIDARG, Assert.IsType<InvalidItemNameException>(name.InnerException).HResult);
            Assert.Equal((int)TCSYSMANAGERHRESULTS.CTRLE_UNSUPPORTED, Assert.IsType<UnsupportedChildTypeException>(type.InnerException).HResult);
            Assert.Equal(XmlAutomation, xml.HResult);
            Assert.Contains("<ItemName>Device 1 (EtherCAT)</ItemName>", xml.Xml);
        }
    
        [Fact]
        public void PropertiesOfAnItemAndItsChildrenAreCopiedOntoAnother()
        {
            var project = XaeProject.Open(Data("xae-tree.txt"));
            XaeNode Node(string path) => (XaeNode)((TcTreeItemAdapter)project.SysManTreeItem.LookupChild(path)).GetHierarchyNode();
            var source = Node("Device 1 (EtherCAT)^Drive 1 (AX5203)");
            source.Comment = "X axis";
            ((XaeNode)source.LastChild).Comment = "X outputs";
            var target = Node("Device 1 (EtherCAT)^Drive 2 (AX5206)");

            var copier = new PropertiesCopier();
            // Properties are read from the project by the source's ID and then written to the
            // target. With true, the last child's comment is copied as well.
            copier.ReadProperties(project, source.ID);
            copier.WriteProperties(target, true);

            Assert.Equal("X axis", target.Comment);
            Assert.Equal("X outputs", ((XaeNode)target.LastChild).Comment);
            // The target's item type stays as it was.
            Assert.Equal(TREEITEMTYPES.TREEITEMTYPE_BOX, target.TcItemType);
        }
    }
}
