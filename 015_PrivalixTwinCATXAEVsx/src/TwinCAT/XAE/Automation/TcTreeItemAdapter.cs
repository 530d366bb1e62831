/*
 * Wraps a Visual Studio project hierarchy node as a COM-visible automation tree item, so clients
 * can read and change it through the system manager tree interfaces. Most public members enter an
 * AutomationScope on the owning project's site and then call a protected virtual On... hook, so
 * derived adapters change behaviour by overriding hooks. Parent, name and path come from walking
 * hierarchy nodes or, for nested projects, the parent hierarchy, and children are reached through
 * FirstChild and NextSibling links. ProduceXml writes a TreeItem element and ConsumeXml applies
 * one, collecting per-element errors before it throws. Archive export checks the file name and
 * .zip extension, builds a node selection and passes it to an overridable OnExportZip.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;

using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Collections;
using System.Xml;
using System.Xml.XPath;

using TCatSysManagerLib;
using Privalix.TwinCAT.XAE.Vsx;
using Resources = Privalix.TwinCAT.XAE.Vsx.Properties.Resources;

namespace TwinCAT.XAE.Automation
{
    /// <summary>
    /// COM clients see _ITcSmTreeItem as the default interface because no class interface is
    /// generated. The adapter holds one hierarchy node until Disconnect clears it. Members that
    /// reach hierarchyNode.ProjectMgr dereference the field without a check, so they must not be
    /// called after Disconnect.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(_ITcSmTreeItem))]
    public class TcTreeItemAdapter : ITcSmTreeItem8, ITcArchiveImportExport, ITcDocExport
    {

        /// <summary>
        /// Set by the constructor and cleared only by Disconnect. IsConnected reports whether it is
        /// still set.
        /// </summary>
        protected HierarchyNode hierarchyNode;
        /// <summary>
        /// Returned by ItemSubType. The base setter hook throws, so this value changes only if a
        /// derived class assigns it.
        /// </summary>
        protected int tcItemSubType = 0;
        /// <summary>
        /// Returned by GetLastXmlError. No member of this class assigns it after initialization, so
        /// the base class returns an empty string.
        /// </summary>
        protected string tcXmlError = String.Empty;
        /// <summary>
        /// Fixed at construction and exposed as an int through ItemType. Unknown is accepted but
        /// traced as a warning.
        /// </summary>
        protected TREEITEMTYPES tcItemType = TREEITEMTYPES.TREEITEMTYPE_UNKNOWN;
        /// <summary>
        /// Never null, because the constructor maps a null name to an empty string. OnProduceXml
        /// can therefore test it with IsNullOrEmpty.
        /// </summary>
        protected string tcSubTypeName = String.Empty;

        /// <summary>
        /// Element and attribute names of the VSProperty blocks. ProduceVSProperty writes them and
        /// ConsumeVSProperty reads them back, so both sides must agree for a round trip.
        /// </summary>
        private const string XML_VSPROPERTY = "VSProperty";
        private const string XML_VSPROPERTY_CATEGORY = "category";
        private const string XML_VSPROPERTY_READONLY = "readonly";
        private const string XML_VSPROPERTY_NAME = "Name";
        private const string XML_VSPROPERTY_VALUE = "Value";

        /// <summary>
        /// Element names written by OnProduceXml. OnTcConsumeXml and GetXPathDefNode use literal
        /// strings such as TreeItem and TreeItem/ItemName instead, so renaming a field here changes
        /// only the produced XML.
        /// </summary>
        static public string XML_ELEMENT_TREEITEM = "TreeItem";
        static public string XML_ELEMENT_ITEMNAME = "ItemName";
        static public string XML_ELEMENT_PATHNAME = "PathName";
        static public string XML_ELEMENT_ITEMTYPE = "ItemType";
        static public string XML_ELEMENT_ITEMID = "ItemId";
        static public string XML_ELEMENT_ITEMSUBTYPE = "ItemSubType";
        static public string XML_ELEMENT_ITEMSUBTYPENAME = "ItemSubTypeName";
        static public string XML_ELEMENT_CHILDCOUNT = "ChildCount";
        static public string XML_ELEMENT_DISABLED = "Disabled";
        static public string XML_ELEMENT_TREEIMAGEID = "TreeImageId";

        /// <summary>
        /// Requires a non-null node. An Unknown item type only logs a warning, and a null
        /// subTypeName becomes an empty string.
        /// </summary>
        public TcTreeItemAdapter(HierarchyNode hierNode, TREEITEMTYPES itemType, int subType, string subTypeName)
        {
            if (hierNode == null)
            {
                // Rejecting null here means the adapter starts connected, since IsConnected only
                // checks the field.
                throw new ArgumentNullException("hierarchyNode");
            }
            if (itemType == TREEITEMTYPES.TREEITEMTYPE_UNKNOWN)
            {
                VsxLibModule.TraceAutomation.TraceWarning("Item Type is Unknown!");
            }
            hierarchyNode = hierNode;
            tcItemType = itemType;
            tcItemSubType = subType;
            if (subTypeName != null)
            {
                tcSubTypeName = subTypeName;
            }
            else
            {
                tcSubTypeName = String.Empty;
            }
        }


        /// <summary>
        /// True from construction until Disconnect runs.
        /// </summary>
        public bool IsConnected
        {
            get { return hierarchyNode != null; }
        }

        /// <summary>
        /// Drops the node reference. A second call changes nothing and returns false.
        /// </summary>
        public bool Disconnect()
        {
            if (IsConnected)
            {
                hierarchyNode = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        #region ITcSmTreeItem Members

        /// <summary>
        /// Both accessors run inside an AutomationScope for the owning project's site and delegate
        /// to the overridable OnTcGetName and OnTcSetName hooks.
        /// </summary>
        public string Name
        {
            get
            {
                // The site is reached through hierarchyNode, so the node must still be set. The
                // scope is disposed when the getter returns.
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return OnTcGetName();
                }
            }
            set
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    OnTcSetName(value);
                }
            }
        }

        /// <summary>
        /// A nested project's displayed name is read from its parent hierarchy, at the item id
        /// under which it is nested. Any other node returns its own Caption.
        /// </summary>
        protected virtual string OnTcGetName()
        {
            string name = String.Empty;
            if (hierarchyNode is ITcNestedProjectAO)
            {
                // The parent hierarchy pointer plus the nesting item id locate this project's
                // entry in the hierarchy above it. The VSHPROPID_Name property of that entry is
                // the name.
                IVsHierarchy parentHierachy = (IVsHierarchy)hierarchyNode.GetProperty((int)__VSHPROPID.VSHPROPID_ParentHierarchy);
                int parentItemId = (int)hierarchyNode.GetProperty((int)__VSHPROPID.VSHPROPID_ParentHierarchyItemid);
                object propValue;
                parentHierachy.GetProperty((uint)parentItemId, (int)__VSHPROPID.VSHPROPID_Name, out propValue);
                name = (string)propValue;
            }
            else
            {
                name = hierarchyNode.Caption;
            }
            return name;
        }

        /// <summary>
        /// Renaming a nested project throws NotImplementedException. Other nodes are renamed
        /// through SetEditLabel, and ErrorHandler.ThrowOnFailure turns a failing HRESULT into an
        /// exception.
        /// </summary>
        protected virtual void OnTcSetName(string name)
        {
            if (hierarchyNode is ITcNestedProjectAO)
            {
                throw new NotImplementedException();
            }
            else
            {
                ErrorHandler.ThrowOnFailure(hierarchyNode.SetEditLabel(name));
            }
        }

        /// <summary>
        /// Reads the parent hierarchy of this project's root item, which is the hierarchy the
        /// project is nested in. OnGetParent casts the result to ITcSysManager4, and SystemManager
        /// casts it to ITcSysManager12.
        /// </summary>
        protected IVsHierarchy RootHierarchy
        {
            get
            {
                object root;
                this.Project.GetProperty(
                    (uint)VSConstants.VSITEMID.Root,
                    (int)__VSHPROPID.VSHPROPID_ParentHierarchy,
                    out root);

                return (IVsHierarchy)root;
            }
        }

        /// <summary>
        /// Runs OnGetParent in an AutomationScope. The result can be null for a root or after a
        /// failed lookup, and OnGetPathName treats null as reaching the root.
        /// </summary>
        public ITcSmTreeItem Parent
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return OnGetParent();
                }
            }
        }

        /// <summary>
        /// For a nested project, finds the item that holds this project in the root hierarchy, asks
        /// the root hierarchy for that item's parent id, and looks the id up in the system manager.
        /// For any other node, returns the SysManTreeItem of the parent hierarchy node.
        /// </summary>
        protected virtual ITcSmTreeItem OnGetParent()
        {
            ITcSmTreeItem parent = null;
            if (hierarchyNode is ITcNestedProjectAO)
            {
                object propParent;
                this.Project.GetProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ParentHierarchyItemid, out propParent);
                // Convert.ToUInt32 accepts the boxed id whatever integer type the property
                // returns.
                uint parentProjectNodeId = Convert.ToUInt32(propParent);
                object propProjectName;
                IVsHierarchy rootHierarchy = RootHierarchy;
                rootHierarchy.GetProperty(parentProjectNodeId, (int)__VSHPROPID.VSHPROPID_Parent, out propProjectName);
                uint parentProjectId = Convert.ToUInt32(propProjectName);

                // A parent id of 0 is treated as not set. The item then has no parent and a
                // warning is traced.
                if (parentProjectId != 0)
                {
                    ITcSysManager4 sysMan = (ITcSysManager4)rootHierarchy;
                    // this is a nested project: lookup the parent, if this fails, the nested project is a top level project
                    try
                    {
                        // Only COMException is caught and traced, leaving parent null. Other
                        // exception types from the lookup propagate to the caller of Parent.
                        parent = sysMan.LookupTreeItemById(58, (int)parentProjectId);
                    }
                    catch (COMException ex)
                    {
                        VsxLibModule.TraceAutomation.TraceError(ex);
                    }
                }
                else
                {
                    VsxLibModule.TraceAutomation.TraceWarning("ParentHierarchy seems not to be set properly.");
                }
            }
            else
            {
                // The as-cast means a missing parent and a parent that is not an ITcHierarchyNode
                // both yield null plus a warning.
                ITcHierarchyNode sysMan = hierarchyNode.Parent as ITcHierarchyNode;
                if (sysMan != null)
                {
                    parent = sysMan.SysManTreeItem;
                }
                else
                {
                    VsxLibModule.TraceAutomation.TraceWarning("Parent Node is NULL");
                }
            }
            return parent;
        }

        /// <summary>
        /// Caret-separated path from the root down to this item, computed on every read.
        /// </summary>
        public string PathName
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return OnGetPathName();
                }
            }
        }

        /// <summary>
        /// Built recursively through Parent.PathName, so each read walks the whole parent chain.
        /// For example, item C under B under root A yields A^B^C, and a root yields just its own
        /// Name.
        /// </summary>
        protected virtual string OnGetPathName()
        {
            string res = null;
            ITcSmTreeItem parent = this.Parent;
            if (parent != null)
            {
                res = String.Format("{0}^{1}", parent.PathName, this.Name);
            }
            else
            {
                // This is the root node
                res = this.Name;
            }
            return res;
        }


        /// <summary>
        /// Serializes this item to a TreeItem XML string inside an AutomationScope. The recursive
        /// flag is only passed on to OnProduceCustomXml, and the base class ignores it.
        /// </summary>
        public string ProduceXml(bool recursive)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                return OnProduceXml(recursive);
            }
        }

        /// <summary>
        /// Writes elements in a fixed order: ItemName, PathName, ItemType, ItemId, ItemSubType, an
        /// optional ItemSubTypeName, ChildCount, then the XmlDefRoot block when XmlDefRoot is not
        /// null, then VSProperties. Any exception is traced and rethrown unchanged.
        /// </summary>
        protected virtual string OnProduceXml(bool recursive)
        {
            try
            {
                using (StringWriter strWriter = new StringWriter())
                {
                    // WriteStartDocument is never called, so no XML declaration is written and the
                    // result is a bare TreeItem element.
                    using (XmlTextWriter writer = new XmlTextWriter(strWriter))
                    {
                        writer.WriteStartElement(XML_ELEMENT_TREEITEM);
                        writer.WriteElementString(XML_ELEMENT_ITEMNAME, this.Name);
                        writer.WriteElementString(XML_ELEMENT_PATHNAME, this.PathName);
                        writer.WriteElementString(XML_ELEMENT_ITEMTYPE, this.ItemType.ToString());
                        // The uint id is cast to int before formatting, so an id above
                        // int.MaxValue is written as a negative number. For example, 4294967294 is
                        // written as -2.
                        writer.WriteElementString(XML_ELEMENT_ITEMID, ((int)this.TreeItemId).ToString());
                        writer.WriteElementString(XML_ELEMENT_ITEMSUBTYPE, this.ItemSubType.ToString());
                        if (!string.IsNullOrEmpty(this.ItemSubTypeName))
                        {
                            writer.WriteElementString(XML_ELEMENT_ITEMSUBTYPENAME, this.ItemSubTypeName);
                        }

                        writer.WriteElementString(XML_ELEMENT_CHILDCOUNT, this.ChildCount.ToString());

                        // The base XmlDefRoot returns null, so only derived classes that override
                        // it get this block. Its value is used directly as an element name.
                        if (this.XmlDefRoot != null)
                        {
                            // OnProduceCustomXml writes the content of this element. It must leave
                            // the writer at the same nesting depth, or the following end tags
                            // close the wrong elements.
                            writer.WriteStartElement(this.XmlDefRoot);
                            OnProduceCustomXml(recursive, writer);
                            writer.WriteEndElement();
                        }

                        // produce the VSProperties
                        writer.WriteStartElement("VSProperties");
                        // Derived classes add VSProperty elements here, for example through
                        // ProduceVSProperty. The base adds none, leaving an empty VSProperties
                        // element.
                        OnProduceVsProperties(writer);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                    // Disposing the XmlTextWriter flushes it and closes the StringWriter, whose
                    // ToString still returns the accumulated text.
                    return strWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                VsxLibModule.TraceAutomation.TraceError(ex);
                throw;
            }
        }


        /// <summary>
        /// Hook that adds VSProperty elements inside VSProperties. The base writes nothing.
        /// </summary>
        public virtual void OnProduceVsProperties(
            XmlTextWriter writer)
        {
        }

        /// <summary>
        /// Hook that writes the content of the XmlDefRoot element. It is called only when
        /// XmlDefRoot is not null.
        /// </summary>
        public virtual void OnProduceCustomXml(
            bool recursive, XmlTextWriter writer)
        {
        }

        #endregion

        #region ITcSmTreeItem4
        /// <summary>
        /// The ProjectNode that owns the wrapped node. It supplies the AutomationScope site and,
        /// through ITcHierarchyNode, the nested project object.
        /// </summary>
        public ProjectNode Project
        {
            get { return hierarchyNode.ProjectMgr; }
        }

        /// <summary>
        /// The COM-facing Project returns the project automation object from the project node's
        /// tree item parent, not the ProjectNode returned by the public property.
        /// </summary>
        object ITcSmTreeItem4.Project
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return NestedProjectAO;
                }
            }
        }

        /// <summary>
        /// Casts the project node to ITcHierarchyNode, takes its tree item's Parent and casts that
        /// to ITcProjectNodeAO. Each cast throws InvalidCastException on another type, and a null
        /// Parent yields null.
        /// </summary>
        private ITcProjectNodeAO NestedProjectAO
        {
            get
            {
                return (ITcProjectNodeAO)((ITcHierarchyNode)this.Project).SysManTreeItem.Parent;
            }
        }

        public int ResourcesCount
        {
            get { return 0; }
        }

        public uint ToolWindowId
        {
            get { return 0; }
        }

        /// <summary>
        /// The hierarchy item id of the wrapped node, which OnProduceXml writes as ItemId.
        /// </summary>
        public uint TreeItemId
        {
            get { return hierarchyNode.ID; }
        }

        /// <summary>
        /// Returns a child by index
        /// </summary>
        /// <param name="index">Must be at least 1</param>
        public ITcSmTreeItem get_Child(int index)
        {
            // Indexing is one-based to match ChildCount, and the lookup runs in an
            // AutomationScope.
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                return OnGetChildByIndex(index);
            }
        }

        /// <summary>
        /// Walks index minus 1 steps along the sibling chain from FirstChild. For index 3, it
        /// starts at the first child, moves to the second at i = 2 and to the third at i = 3. An
        /// index below 1 or past the last child throws ArgumentOutOfRangeException, as does any
        /// index when there are no children.
        /// </summary>
        private ITcSmTreeItem OnGetChildByIndex(int index)
        {
            if (index < 1)
            {
                throw new ArgumentOutOfRangeException("index", index, "Index out of range (1...ChildCount)");
            }

            HierarchyNode child = hierarchyNode.FirstChild;
            ITcSmTreeItem childAdapter = null;
            // The loop starts at 2 because FirstChild is already child number 1.
            for (int i = 2; child != null && i <= index; i++)
            {
                child = child.NextSibling;
                if (child == null)
                    break;
            }
            if (child != null)
            {
                // The cast throws InvalidCastException if the child node is not an
                // ITcHierarchyNode.
                childAdapter = ((ITcHierarchyNode)child).SysManTreeItem;
            }
            else
            {
                throw new ArgumentOutOfRangeException("index",
                    index,
                    "Index out of range (1...ChildCount)!");
            }

            return childAdapter;
        }

        /// <summary>
        /// Always throws, because this adapter exposes no variables; get_VarCount correspondingly
        /// returns 0.
        /// </summary>
        public ITcSmTreeItem get_Var(int nInOut, int n)
        {
            throw new NotSupportedException("Plc Project doesn't own the variables!");
        }

        public int get_VarCount(int nInOut)
        {
            return 0;
        }
        #endregion

        #region ITcSmTreeItem2 Members

        public ITcSmTreeItem2 ChangeChildSubType(string childName, int newSubType, bool bAggressive, object vInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Counts every node on the FirstChild and NextSibling chain on each read, including nodes
        /// that are not ITcHierarchyNode. GetEnumerator skips those nodes, so its count can be
        /// smaller.
        /// </summary>
        public int ChildCount
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    int count = 0;
                    for (HierarchyNode node = hierarchyNode.FirstChild; node != null; node = node.NextSibling)
                    {
                        count++;
                    }
                    return count;
                }
            }
        }

        public void ClaimResources(int resourceIdx)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Always reads as empty, and setting it throws NotImplementedException inside the scope.
        /// </summary>
        public string Comment
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return string.Empty;
                }
            }
            set
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    throw new NotImplementedException();
                }
            }
        }

        public int CompareItem(ITcSmTreeItem pItem, bool bRecursive)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Applies a TreeItem XML string to this item inside an AutomationScope. OnConsumeXml
        /// decides how failures are reported.
        /// </summary>
        public void ConsumeXml(string xml)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                OnConsumeXml(xml);
            }
        }

        /// <summary>
        /// Parses the string and lets OnTcConsumeXml apply it while collecting errors. Several
        /// errors become one XmlAutomationCollectionException, a single error is rethrown as
        /// itself, and no errors with nothing changed gives an XmlAutomationException carrying the
        /// XML. Every failure is traced before it leaves.
        /// </summary>
        private void OnConsumeXml(string xml)
        {
            try
            {
                // Hooks add per-element errors here instead of throwing, so one bad element does
                // not stop the others from being applied.
                List<Exception> errors = new List<Exception>();
                bool bChanged = false;
                using (StringReader strReader = new StringReader(xml))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are rejected and no resolver is set, so the input cannot pull in
                    // external entities or documents.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(strReader, settings))
                    {
                        // Parse errors from malformed XML are thrown here, outside the inner try.
                        // They reach the outer handler directly instead of the errors list.
                        XPathDocument doc = new XPathDocument(xmlReader);
                        try
                        {
                            bChanged = OnTcConsumeXml(doc, errors);
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown by the hook itself joins the errors it already
                            // added.
                            errors.Add(ex);
                        }
                    }
                }

                if (errors.Count > 1)
                {
                    throw new XmlAutomationCollectionException(errors, typeof(ITcSmTreeItem), "ConsumeXml");
                }
                else if (errors.Count == 1)
                {
                    // A single error keeps its own type for the caller instead of being wrapped in
                    // a collection.
                    throw errors[0];
                }
                else if (!bChanged)
                {
                    // Reached only when there are no errors and nothing changed. An example is XML
                    // whose ItemName equals the current name and that has no block the hooks act
                    // on. Input that changes nothing counts as a failure.
                    XmlAutomationException xmlEx = new XmlAutomationException(
                        string.Format(
                            Resources.ERROR_AUTOMATION_CannotConsumeTheSpecifiedXml_PathName,
                            this.PathName,
                            xml));
                    xmlEx.SetXml(xml);
                    throw xmlEx;
                }
            }
            catch (Exception ex)
            {
                VsxLibModule.TraceAutomation.TraceError(ex);
                throw;
            }
        }

        /// <param name="doc"></param>
        /// <param name="errors">empty List the function can pass errors.</param>
        /// <returns>true if some elements have been processed.</returns>
        protected virtual bool OnTcConsumeXml(XPathDocument doc, IList<Exception> errors)
        {
            // A constant true used only to set bPartiallySuccessful when the name changes. The
            // return value is the OR of the rename and the two hook results.
            var bChanged = true;
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            if (errors == null)
            {
                throw new ArgumentNullException("errors");
            }
            // Tracks whether any part was applied. For example, an unchanged name, a custom hook
            // returning false and a VSProperties hook returning true gives true.
            var bPartiallySuccessful = false;
            XPathNavigator topCursor = doc.CreateNavigator();
            // Paths are taken from the document root, so the XML must have TreeItem as its top
            // element, as OnProduceXml writes it.
            XPathNavigator cursor = topCursor.SelectSingleNode("TreeItem/ItemName");
            if (cursor != null)
            {
                string newName = cursor.Value;
                try
                {
                    // Renames only when string.Compare, which is culture-sensitive and
                    // case-sensitive, finds a difference, so reapplying produced XML does not
                    // rename. A failed rename is collected and the remaining parts are still
                    // applied.
                    if (string.Compare(this.Name, newName) != 0)
                    {
                        this.Name = newName;
                        bPartiallySuccessful |= bChanged;
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }

            // The custom block lives at TreeItem/XmlDefRoot. It is skipped when XmlDefRoot is null
            // or empty.
            string nodePath = GetXPathDefNode();
            if (!string.IsNullOrEmpty(nodePath))
            {
                cursor = topCursor.SelectSingleNode(nodePath);
                if (cursor != null)
                {
                    // The base hook for a navigator throws NotImplementedException. If XmlDefRoot
                    // is set and the element exists, a derived class must override the hook, or
                    // the exception reaches OnConsumeXml and becomes the reported error.
                    bPartiallySuccessful |= OnConsumeCustomXml(doc, cursor, errors);
                }
            }

            cursor = topCursor.SelectSingleNode("TreeItem/VSProperties");
            if (cursor != null)
            {
                // Called only when a VSProperties element exists. The base hook returns false, so
                // it contributes nothing unless overridden.
                bPartiallySuccessful |= OnConsumeVsProperties(doc, cursor, errors);
            }
            return bPartiallySuccessful;
        }

        /// <summary>
        /// Override to apply VSProperty entries; ConsumeVSProperties turns them into VsPropertyInfo
        /// records. Return true if anything was applied, so ConsumeXml does not report the call as
        /// a no-op.
        /// </summary>
        protected virtual bool OnConsumeVsProperties(
            XPathDocument doc, XPathNavigator cursor, IList<Exception> errors)
        {
            return false;
        }

        /// <summary>
        /// Joins TreeItem and XmlDefRoot into an XPath, so an XmlDefRoot of Def gives TreeItem/Def.
        /// Returns null when XmlDefRoot is null or empty.
        /// </summary>
        private string GetXPathDefNode()
        {
            if (!string.IsNullOrEmpty(this.XmlDefRoot))
            {
                return string.Join(
                    "/", new string[] { "TreeItem", this.XmlDefRoot });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This property should be overridden by derived classes.
        /// This property serves two purposes:
        /// - if not null the navigator will setting
        ///   to the first element with this qualified name whilst ProduceXml.
        /// - if not null SelectXmlDefNode will return
        ///   XPathNavigator to XmlDefRoot with this qualified name
        ///   that is to be used by the default implementations of OnProduceCustomXml
        ///   and ConsumeCustomXml
        /// </summary>
        protected virtual string XmlDefRoot
        {
            get
            {
                AutomationException exception = new AutomationException(
                    string.Format("TreeItem Type '{0}' not supported!", ItemType),
                    unchecked((int)0x98510002));
                // A null return here turns off the custom XML block for both producing and
                // consuming.
                return null;
            }
        }

        /// <summary>
        /// Returns a navigator on the custom block, taken from the document root. Returns null when
        /// XmlDefRoot is null or empty or the element is absent. XmlDefRoot is read twice, once per
        /// GetXPathDefNode call.
        /// </summary>
        protected XPathNavigator SelectXmlDefNode(XPathDocument doc)
        {
            XPathNavigator cursor = doc.CreateNavigator();
            if (!string.IsNullOrEmpty(this.GetXPathDefNode()))
            {
                return cursor.SelectSingleNode(this.GetXPathDefNode());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// With a null or empty root, uses the XmlDefRoot block; otherwise uses the given XPath
        /// from the document root. Returns false without calling the hook when nothing is selected.
        /// </summary>
        public bool OnConsumeCustomXml(XPathDocument doc, string root, IList<Exception> errors)
        {
            bool bChanged = false;
            XPathNavigator element = null;
            if (string.IsNullOrEmpty(root))
            {
                element = SelectXmlDefNode(doc);
            }
            else
            {
                XPathNavigator cursor = doc.CreateNavigator();
                element = cursor.SelectSingleNode(root);
            }
            if (element != null)
            {
                bChanged = OnConsumeCustomXml(doc, element, errors);
            }
            return bChanged;
        }

        /// <summary>
        /// Must be overridden by any class whose XmlDefRoot is not null, because the base always
        /// throws.
        /// </summary>
        public virtual bool OnConsumeCustomXml(XPathDocument doc, XPathNavigator def, IList<Exception> errors)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a child named childName after an optional previous sibling. A null or empty
        /// sibling name passes null, and so does an unknown name if FindChild returns null for it.
        /// Every failure is wrapped in an AutomationException for CreateChild, traced and thrown.
        /// </summary>
        public ITcSmTreeItem CreateChild(string childName, int subType, string previousSiblingChildName, object vInfo)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation("ChildName: {0}, SubType: {1}, Previous: {2}", childName, subType, previousSiblingChildName))
            {
                try
                {
                    HierarchyNode previousSibling = null;
                    if ((previousSiblingChildName != null) && (previousSiblingChildName != String.Empty))
                    {
                        previousSibling = PathResolver.FindChild(this.hierarchyNode, previousSiblingChildName);
                    }
                    return OnTcCreateChild(childName, subType, previousSibling, vInfo);
                }
                catch (Exception ex)
                {
                    // The original exception becomes the inner exception, and the new one's stack
                    // trace starts in this method.
                    AutomationException aex = new AutomationException(typeof(ITcSmTreeItem), "CreateChild", ex);
                    VsxLibModule.TraceAutomation.TraceError(aex);
                    throw aex;
                }
            }
        }

        /// <summary>
        /// The int subType is cast straight to TREEITEMTYPES for the node's OnCreateChild. Nodes
        /// that are not ITcHierarchyNode throw NotSupportedException.
        /// </summary>
        protected virtual ITcSmTreeItem OnTcCreateChild(string childName, int subType, HierarchyNode previousSibling, object vInfo)
        {
            if (this.hierarchyNode is ITcHierarchyNode)
            {
                return ((ITcHierarchyNode)this.hierarchyNode).OnCreateChild(childName, (TREEITEMTYPES)subType, previousSibling, vInfo);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes a child by name. Any failure, including a missing child, comes back wrapped in
        /// an AutomationException for DeleteChild.
        /// </summary>
        public void DeleteChild(string childName)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    OnTcRemoveChild(childName);
                }
                catch (Exception ex)
                {
                    AutomationException aex = new AutomationException(typeof(ITcSmTreeItem), "DeleteChild", ex);
                    VsxLibModule.TraceAutomation.TraceError(aex);
                    throw aex;
                }
            }
        }

        /// <summary>
        /// FindChild resolves the name below this node. A found node is removed with Remove(true),
        /// and a missing one throws ArgumentException naming the child and this item's path.
        /// </summary>
        protected virtual void OnTcRemoveChild(string childName)
        {
            HierarchyNode childNode = PathResolver.FindChild(this.hierarchyNode, childName);
            if (childNode != null)
            {
                childNode.Remove(true);
            }
            else
            {
                throw new ArgumentException(
                    string.Format("Child '{0}' is not found on node '{1}'. Cannot delete!",
                    childName, this.PathName), "childName");
            }
        }

        /// <summary>
        /// Both accessors go through hooks inside an AutomationScope. The base reports not disabled
        /// and rejects writes with NotSupportedException.
        /// </summary>
        public DISABLED_STATE Disabled
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return OnGetDisabledState();
                }
            }
            set
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    OnSetDisabledState(value);
                }
            }
        }

        protected virtual void OnSetDisabledState(DISABLED_STATE state)
        {
            throw new NotSupportedException();
        }

        protected virtual DISABLED_STATE OnGetDisabledState()
        {
            return DISABLED_STATE.SMDS_NOT_DISABLED;
        }

        /// <summary>
        /// The file name is checked before the scope opens, so an empty or whitespace name throws
        /// without tracing. Only a .zip extension, compared case-insensitively, is accepted.
        /// OnExportZip splits childName on semicolons to build the selection.
        /// </summary>
        public void ExportChild(string childName, string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new AutomationException(
                    Resources.ERROR_AUTOMATION_FileNameNotSpecified,
                    unchecked((int)0x80070057),
                    typeof(ITcSmTreeItem), "ExportChild");
            }
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    string fileExt = System.IO.Path.GetExtension(fileName);
                    // Path.GetExtension includes the dot, so a.ZIP matches, while a.zip.bak and a
                    // name without an extension do not.
                    if ((StringComparer.OrdinalIgnoreCase.Compare(".zip", fileExt) == 0))
                    {
                        // This entry point passes ArchiveSelectionMode.None, whereas
                        // OnExportArchive derives the mode from vInfo.
                        OnExportZip(childName, fileName, ArchiveSelectionMode.None);
                    }
                    else
                    {
                        throw new AutomationException(
                            string.Format(
                                Resources.ERROR_AUTOMATION_CannotExportChild_FilenameNotAZip_Filename,
                                fileName),
                            unchecked((int)0x80070057),
                            typeof(ITcSmTreeItem), "ExportChild");
                    }
                }
                catch (Exception ex)
                {
                    VsxLibModule.TraceAutomation.TraceError(ex);
                    throw;
                }
            }
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Enumerates child tree items lazily. The AutomationScope in getEnumerator opens on the
        /// first MoveNext and stays open across yields until enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return getEnumerator();

        }

        /// <summary>
        /// Yields the tree item of each child that is an ITcHierarchyNode with an ITcSmTreeItem4
        /// tree item. Other children are traced and skipped.
        /// </summary>
        private IEnumerator getEnumerator()
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                // NextSibling is read only after the consumer resumes, so children added or
                // removed during enumeration change what comes next.
                for (HierarchyNode child = hierarchyNode.FirstChild;
                         child != null;
                         child = child.NextSibling)
                {
                    ITcHierarchyNode tcChild = child as ITcHierarchyNode;
                    if (tcChild != null)
                    {
                        ITcSmTreeItem4 next = tcChild.SysManTreeItem as ITcSmTreeItem4;

                        if (next != null)
                        {
                            yield return next;

                        }
                        else
                        {
                            VsxLibModule.TraceAutomation.TraceWarning("Couldn't determine SysManTreeItem of node. Skipping child");
                        }
                    }
                    else
                    {
                        VsxLibModule.TraceAutomation.TraceWarning("Node '{0}' is not a SysManTreeItem", child.Caption);

                    }
                }
            }
        }



        #endregion

        #region ITcSmTreeItem5 Members

        /// <summary>
        /// Returns tcXmlError, which starts as an empty string.
        /// </summary>
        public string GetLastXmlError()
        {
            return tcXmlError;
        }

        /// <summary>
        /// Imports a child from a file, after an optional previous sibling resolved as in
        /// CreateChild. The base OnTcImportChild throws, and every failure is wrapped in an
        /// AutomationException for ImportChild.
        /// </summary>
        public ITcSmTreeItem ImportChild(string fileName, string previousSiblingChildName, bool bReconnect, string childName)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    HierarchyNode previousSibling = null;
                    if ((previousSiblingChildName != null) && (previousSiblingChildName != String.Empty))
                    {
                        previousSibling = PathResolver.FindChild(this.hierarchyNode, previousSiblingChildName);
                    }
                    return OnTcImportChild(fileName, previousSibling, bReconnect, childName);
                }
                catch (Exception ex)
                {
                    AutomationException aex
                        = new AutomationException(typeof(ITcSmTreeItem), "ImportChild", ex);
                    VsxLibModule.TraceAutomation.TraceError(aex);
                    throw aex;
                }
            }
        }

        /// <summary>
        /// Hook that writes the selected nodes to a zip archive. The base throws
        /// NotImplementedException, so ExportChild, ExportArchive and ExportArchive2 fail unless a
        /// derived class overrides it.
        /// </summary>
        protected virtual void OnExportZip(IEnumerable<HierarchyNode> selection, string fileName, ArchiveSelectionMode selectionMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns a semicolon-separated list of child names into nodes below this one; for example,
        /// A;B selects children A and B. Each missing name adds an ArgumentException, and all of
        /// them are thrown together once every name has been tried. A null or empty specifier
        /// selects this node itself.
        /// </summary>
        private void OnExportZip(string selectionSpecifier, string fileName, ArchiveSelectionMode selectionMode)
        {
            string fileDir = System.IO.Path.GetDirectoryName(fileName);
            // Checked before any selection work, so a bad target folder is reported first. A bare
            // file name gives an empty directory, which Directory.Exists reports as missing, so
            // the path needs a folder part.
            if (!System.IO.Directory.Exists(fileDir))
            {
                throw new AutomationException(
                    string.Format(
                    Resources.ERROR_AUTOMATION_DirectoryDoesNotExist_CannotExport_Folder,
                    fileDir),
                        unchecked((int)0x80070057),
                    typeof(ITcSmTreeItem),
                    "ExportChild");
            }
            List<HierarchyNode> selection = new List<HierarchyNode>();
            List<Exception> childErrors = new List<Exception>();
            if (!string.IsNullOrEmpty(selectionSpecifier))
            {
                // A trailing or doubled semicolon produces empty names, which are passed to
                // FindChild like any other.
                string[] childCol = selectionSpecifier.Split(';');
                foreach (string child in childCol)
                {
                    HierarchyNode childNode = PathResolver.FindChild(this.hierarchyNode, child);
                    if (childNode != null)
                    {
                        selection.Add(childNode);
                    }
                    else
                    {
                        childErrors.Add(
                            new ArgumentException(
                                string.Format(
                                    Resources.ERROR_AUTOMATION_CannotExportZipArchive_SelectionNotFound_Path,
                                    child)));
                    }
                }
            }
            else if (selectionSpecifier == null || selectionSpecifier == string.Empty)
            {
                // Reached only for a null or empty specifier, since the first branch takes every
                // other string.
                selection.Add(this.hierarchyNode);
            }
            if (childErrors.Count > 0)
            {
                throw new XmlAutomationCollectionException(
                    childErrors, typeof(ITcSmTreeItem), "ExportChild");
            }
            if (selection.Count > 0)
            {
                OnExportZip(selection.AsReadOnly(), fileName, selectionMode);
            }
            else
            {
                throw new ArgumentException(Resources.ERROR_AUTOMATION_CannotExportChild_NoSelectedOrNoChild, selectionSpecifier);
            }
        }

        /// <summary>
        /// Imports an archive into the current tree item.
        /// </summary>
        /// <param name="bstrFile">The name of the archive</param>
        /// <param name="mode"> Defines the import mode of the archive</param>
        /// <param name="bstrBefore">name specifying a child node.</param>
        /// <param name="vInfo">Additional import information.</param>
        /// <exception cref="NotImplementedException">negative HResult to tell COM client something went wrong</exception>
        protected virtual ITcTreeItemCollection OnImportArchive(string bstrFile, ArchiveImportMode mode, string bstrBefore, object vInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Exports a selection of child nodes to a archive.
        /// </summary>
        /// <param name="file">The name of the archive</param>
        /// <param name="childSelection">List of child nodes to be exported.</param>
        /// <param name="vInfo">Specifies the selection mode of the archive.</param>
        /// <exception cref="ArgumentOutOfRangeException">childSelection contains a node
        /// that is not a child of this node.</exception>
        protected virtual void OnExportArchive(string file, ITcTreeItemCollection childSelection, object vInfo)
        {
            // A null selection exports this node. Every item must be this node or a direct child of
            // it, by reference comparison with this; otherwise nothing is exported.
            List<HierarchyNode> selection = new List<HierarchyNode>();
            if (childSelection == null)
            {
                childSelection = new TreeItemCollection() { this };
            }

            // The foreach casts each item to TcTreeItemAdapter, so a collection holding another
            // ITcSmTreeItem implementation throws InvalidCastException.
            foreach (TcTreeItemAdapter child in childSelection)
            {
                if (child == this || child.Parent == this)
                {
                    selection.Add(child.hierarchyNode);
                }
                else
                {
                    // One item outside the allowed set aborts the whole export before OnExportZip
                    // is called.
                    throw new ArgumentOutOfRangeException(
                        "items",
                        string.Format(
                            "Node '{0}' is not a child node of '{1}'. Cannot import into archive!",
                            child.PathName,
                            this.PathName));
                }
            }
            ArchiveSelectionMode mode;
            // vInfo is read by ArchiveModeParser as the selection mode passed to OnExportZip.
            ArchiveModeParser.TryParseSelectionMode(vInfo, out mode);
            OnExportZip(selection.AsReadOnly(), file, mode);
        }

        protected virtual ITcSmTreeItem3 OnTcImportChild(
            string fileName, HierarchyNode previousSibling, bool bReconnect, string childName)
        {
            throw new System.NotImplementedException();
        }

        #endregion



        #region ITcSmTreeItem7 Members

        /// <summary>
        /// The getter returns the value fixed at construction. The setter calls OnTcSetItemSubType,
        /// which the base rejects with NotSupportedException, traced before rethrow.
        /// </summary>
        public int ItemSubType
        {
            get
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    return this.tcItemSubType;
                }
            }
            set
            {
                using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
                {
                    try
                    {
                        OnTcSetItemSubType(value);
                    }
                    catch (Exception ex)
                    {
                        VsxLibModule.TraceAutomation.TraceError(ex);
                        throw;
                    }
                }
            }
        }

        protected virtual void OnTcSetItemSubType(int subType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Never null; the constructor maps null to an empty string.
        /// </summary>
        public string ItemSubTypeName
        {
            get { return this.tcSubTypeName; }

        }

        /// <summary>
        /// The enum is exposed as its integer value, and GetParentOfType compares against it the
        /// same way.
        /// </summary>
        public int ItemType
        {
            get { return (int)tcItemType; }
        }

        /// <summary>
        /// Resolves a child name with FindChild and returns its tree item. A missing child and a
        /// node that is not an ITcHierarchyNode both throw AutomationException with the same code,
        /// traced before leaving.
        /// </summary>
        public ITcSmTreeItem LookupChild(string childName)
        {
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            {
                try
                {
                    HierarchyNode child = PathResolver.FindChild(this.hierarchyNode, childName);

                    if (child != null)
                    {
                        if (child is ITcHierarchyNode)
                        {
                            return ((ITcHierarchyNode)child).SysManTreeItem;
                        }
                        else
                        {
                            throw new AutomationException(
                                string.Format(Resources.ERROR_AUTOMATION_FoundNodeIsNo_Name_TypeName,
                                    childName, "ITcHierarchyNode"),
                                    unchecked((int)0x98510001), typeof(ITcSmTreeItem), "LookupChild");
                        }
                    }
                    else
                    {
                        throw new AutomationException(
                            string.Format(
                                Resources.ERROR_AUTOMATION_ChildNotFound_Name,
                                childName),
                            unchecked((int)0x98510001),
                            typeof(ITcSmTreeItem),
                            "LookupChild");
                    }
                }
                catch (Exception ex)
                {
                    VsxLibModule.TraceAutomation.TraceError(ex);
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the wrapped node is not an ITcHierarchyNode or after Disconnect.
        /// </summary>
        public ITcHierarchyNode GetHierarchyNode()
        {
            return this.hierarchyNode as ITcHierarchyNode;
        }


        #region Static Methods

        /// <summary>
        /// Traverses the parent chain up to get the parent of the specified
        /// node if its type.
        /// </summary>
        /// <param name="child"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ITcSmTreeItem GetParentOfType(ITcSmTreeItem child, TREEITEMTYPES type)
        {
            // Starts at the direct parent, so the child itself is never returned even if it has
            // the requested type. For an item under B of type T under A of type T, asking for T
            // gives B. Returns null when no ancestor matches, and child must not be null.
            ITcSmTreeItem parent = child.Parent;
            while (parent != null && parent.ItemType != (int)type)
            {
                parent = parent.Parent;
            }
            return parent;
        }
        /// <summary>
        /// Walks up from this node, itself included, to the nearest FileNode. Returns null when
        /// there is none, because the loop ends with docNode null.
        /// </summary>
        protected HierarchyNode getDocumentHierarchyNode()
        {
            HierarchyNode docNode = this.hierarchyNode;
            while (docNode != null)
            {
                if (docNode is FileNode)
                {
                    return docNode;
                }
                else
                {
                    docNode = docNode.Parent;
                }
            }
            return docNode;
        }
        #endregion

        /// <summary>
        /// Forwards to the ITcSmTreeItem4 implementation, so it returns the nested project object,
        /// unlike ITcSmTreeItem6 and ITcSmTreeItem7, which return the ProjectNode.
        /// </summary>
        object ITcSmTreeItem5.Project
        {
            get
            {
                return ((ITcSmTreeItem4)this).Project;
            }
        }
        #region ITcSmTreeItem6
        /// <summary>
        /// Unlike Name, this is read without an AutomationScope. The base returns the same name as
        /// OnTcGetName.
        /// </summary>
        public string LanguageIndependentName
        {
            get
            {
                return OnGetLanguageIndependentName();
            }
        }

        protected virtual string OnGetLanguageIndependentName()
        {
            return this.OnTcGetName();
        }

        /// <summary>
        /// EncryptFile, ObjectProtectionLevel, SaveInOwnFile and SignFile each report a fixed
        /// default and throw NotImplementedException when set.
        /// </summary>
        public bool EncryptFile
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string ObjectProtectionLevel
        {
            get
            {
                return String.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool SaveInOwnFile
        {
            get
            {
                return false;

            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool SignFile
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the ProjectNode itself, not the nested project object from ITcSmTreeItem4.
        /// </summary>
        object ITcSmTreeItem6.Project
        {
            get { return this.Project; }
        }
        #endregion

        #region ITcSmTreeItem7
        /// <summary>
        /// Builds a new collection on each read, wrapping an iterator chain over the node's direct
        /// children.
        /// </summary>
        public ITcTreeItemCollection ChildItems
        {
            get
            {
                return new TreeItemCollection(new TreeItemIterator(new HierarchyNodeChildIterator(hierarchyNode)));
            }
        }

        /// <summary>
        /// Uses an as-cast, so this is null when the parent hierarchy of the project root does not
        /// implement ITcSysManager12.
        /// </summary>
        public ITcSysManager12 SystemManager
        {
            get
            {
                return this.RootHierarchy as ITcSysManager12;
            }
        }
        object ITcSmTreeItem7.Project
        {
            get { return this.Project; }
        }
        #endregion

        #region protected Helper Members

        /// <summary>
        /// XmlConvert writes the boolean as true or false.
        /// </summary>
        protected static void ProduceVSProjectProperty(XmlTextWriter writer, string cat, string name, bool value, bool bReadOnly)
        {
            ProduceVSProperty(writer, cat, name,
                XmlConvert.ToString(value), bReadOnly);
        }

        /// <summary>
        /// Captures the value in a delegate so all overloads share one writer of the VSProperty
        /// layout. WriteValue escapes the text.
        /// </summary>
        protected static void ProduceVSProperty(XmlTextWriter writer, string cat, string name, string value, bool bReadOnly)
        {
            Action<XmlTextWriter> valueWriter;
            valueWriter = new Action<XmlTextWriter>(
                delegate(XmlTextWriter wr)
                {
                    wr.WriteValue(value);

                });

            ProduceVSProperty(writer, cat, name,
                valueWriter, bReadOnly);
        }

        /// <summary>
        /// Writes the fragment's nodes as markup inside Value instead of as text. The fragment must
        /// not be null when the delegate runs.
        /// </summary>
        protected static void ProduceVSProperty(
            XmlTextWriter writer, string cat, string name,
            XmlDocumentFragment value, bool bReadOnly)
        {
            Action<XmlTextWriter> valueWriter;
            valueWriter = new Action<XmlTextWriter>(
                delegate(XmlTextWriter wr)
                {
                    value.WriteTo(wr);

                });
            ProduceVSProperty(writer, cat, name,
                valueWriter, bReadOnly);
        }

        /// <summary>
        /// For category General, name Path, value x and readonly false, writes &lt;VSProperty
        /// category="General"&gt;&lt;Name&gt;Path&lt;/Name&gt;&lt;Value&gt;x&lt;/Value&gt;&lt;/VSProperty&gt;.
        /// The readonly attribute appears only when true, and ConsumeVSProperty reads a missing
        /// attribute as false.
        /// </summary>
        protected static void ProduceVSProperty(
            XmlTextWriter writer, string cat, string name,
            Action<XmlTextWriter> valueWriter, bool bReadOnly)
        {
            writer.WriteStartElement(XML_VSPROPERTY);

            writer.WriteAttributeString(XML_VSPROPERTY_CATEGORY, cat);
            if (bReadOnly)
            {
                writer.WriteAttributeString(XML_VSPROPERTY_READONLY,
                    XmlConvert.ToString(bReadOnly));
            }

            writer.WriteElementString(XML_VSPROPERTY_NAME, name);

            writer.WriteStartElement(XML_VSPROPERTY_VALUE);

            valueWriter(writer);

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Plain record of one VSProperty as read by ConsumeVSProperty. The value field holds the
        /// text of Value, so content written from a fragment comes back flattened to its text.
        /// </summary>
        protected class VsPropertyInfo
        {
            public string name;
            public string value;
            public string category;
            public bool bReadOnly;
        }

        /// <summary>
        /// The cursor must sit on a VSProperty element, or a bare XmlException is thrown. The Name
        /// and Value children are required, because reading Value from a missing one throws
        /// NullReferenceException.
        /// </summary>
        protected static VsPropertyInfo ConsumeVSProperty(XPathNavigator vsPropertyCursor)
        {
            if ((vsPropertyCursor.NodeType != XPathNodeType.Element)
                || (vsPropertyCursor.Name != XML_VSPROPERTY))
            {
                throw new XmlException();
            }
            VsPropertyInfo vsProp = new VsPropertyInfo();
            // GetAttribute returns an empty string when the attribute is absent, so a missing
            // category becomes empty.
            vsProp.category = vsPropertyCursor.GetAttribute(
                XML_VSPROPERTY_CATEGORY, string.Empty);
            string strReadOnly = vsPropertyCursor.GetAttribute(
                        XML_VSPROPERTY_READONLY, string.Empty);

            if (!string.IsNullOrEmpty(strReadOnly))
            {
                // XmlConvert.ToBoolean accepts true, false, 1 and 0, and throws FormatException
                // for other text.
                vsProp.bReadOnly = XmlConvert.ToBoolean(strReadOnly);
            }
            else
            {
                vsProp.bReadOnly = false;
            }

            vsProp.name = vsPropertyCursor.SelectSingleNode(
                XML_VSPROPERTY_NAME).Value;
            vsProp.value = vsPropertyCursor.SelectSingleNode(
                XML_VSPROPERTY_VALUE).Value;

            return vsProp;
        }

        /// <summary>
        /// Reads every VSProperty child of the given VSProperties element in document order, and
        /// ignores other children. Duplicate names stay as separate entries, and one malformed
        /// entry throws for the whole list.
        /// </summary>
        protected static List<VsPropertyInfo> ConsumeVSProperties(XPathNavigator vsPropertiesCursor)
        {
            if (vsPropertiesCursor == null)
            {
                throw new ArgumentNullException("vsPropertiesCursor");
            }
            List<VsPropertyInfo> vsPropDic = new List<VsPropertyInfo>();
            foreach (XPathNavigator referenceCursor in vsPropertiesCursor.Select(XML_VSPROPERTY))
            {
                VsPropertyInfo vsProp = ConsumeVSProperty(referenceCursor);
                vsPropDic.Add(vsProp);
            }
            return vsPropDic;
        }
        #endregion

        #region ITcSmTreeItem8

        /// <summary>
        /// Checks the file name outside the scope, then casts the interop mode straight to
        /// ArchiveImportMode for OnImportArchive, whose base throws NotImplementedException. No
        /// extension check is made here, unlike the export methods.
        /// </summary>
        public ITcTreeItemCollection ImportArchive(string fileName, TCARCHIVE_IMPORTMODE mode, string childName = "", object vInfo = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new AutomationException(
                    Resources.ERROR_AUTOMATION_FileNameNotSpecified,
                    unchecked((int)0x80070057),
                    typeof(ITcSmTreeItem), "ImportArchive");
            }
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    return OnImportArchive(fileName, (ArchiveImportMode)mode, childName, vInfo);
                }
                catch (Exception ex)
                {
                    VsxLibModule.TraceAutomation.TraceError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Exports the given children to a .zip file through OnExportArchive, or this node alone
        /// when childItems is null. Other extensions are rejected with an AutomationException.
        /// </summary>
        public void ExportArchive2(string fileName, ITcTreeItemCollection childItems, object vInfo = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new AutomationException(
                    Resources.ERROR_AUTOMATION_FileNameNotSpecified,
                    unchecked((int)0x80070057),
                    typeof(ITcSmTreeItem), "ExportArchive");
            }
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    string fileExt = System.IO.Path.GetExtension(fileName);
                    if ((StringComparer.OrdinalIgnoreCase.Compare(".zip", fileExt) == 0))
                    {
                        OnExportArchive(fileName, childItems, vInfo);
                    }
                    else
                    {
                        throw new AutomationException("Cannot import archive", unchecked((int)0x80070057),
                            typeof(ITcSmTreeItem), "ImportArchive");
                    }
                }
                catch (Exception ex)
                {
                    VsxLibModule.TraceAutomation.TraceError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Exports this node alone, as a one-item selection holding this node.
        /// </summary>
        public void ExportArchive(string fileName, object vInfo = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new AutomationException(
                    Resources.ERROR_AUTOMATION_FileNameNotSpecified,
                    unchecked((int)0x80070057),
                    typeof(ITcSmTreeItem), "ExportArchive");
            }
            using (new AutomationScope(hierarchyNode.ProjectMgr.Site))
            using (new MethodTraceAutomation())
            {
                try
                {
                    string fileExt = System.IO.Path.GetExtension(fileName);
                    if ((StringComparer.OrdinalIgnoreCase.Compare(".zip", fileExt) == 0))
                    {
                        // A one-item collection holding this adapter passes the child == this
                        // check in OnExportArchive.
                        TreeItemCollection collection = new TreeItemCollection();
                        collection.Add(this);
                        OnExportArchive(fileName, collection, vInfo);
                    }
                    else
                    {
                        throw new AutomationException("Cannot import archive", unchecked((int)0x80070057),
                            typeof(ITcSmTreeItem), "ImportArchive");
                    }
                }
                catch (Exception ex)
                {
                    VsxLibModule.TraceAutomation.TraceError(ex);
                    throw;
                }
            }
        }
        #endregion
        #region ITcDocExport
        /// <summary>
        /// Read without an AutomationScope. The base returns a new DocTopicCollection on each read.
        /// </summary>
        public ITcDocTopicCollection DocumentationTopics
        {
            get 
            {
                return OnGetDocumentationTopics();
            }
        }

        protected virtual ITcDocTopicCollection OnGetDocumentationTopics()
        {
            return new DocTopicCollection();
        }
        #endregion

        /// <summary>
        /// Returns the same object as ITcSmTreeItem4.Project.
        /// </summary>
        object ITcSmTreeItem8.Project
        {
            get
            {
                return ((ITcSmTreeItem4)this).Project;
            }
        }

        /// <summary>
        /// Returns the wrapped node's automation object, read without an AutomationScope.
        /// </summary>
        public object VSProjectItem
        {
            get
            {
                return this.hierarchyNode.GetAutomationObject();
            }
        }
    }


}
