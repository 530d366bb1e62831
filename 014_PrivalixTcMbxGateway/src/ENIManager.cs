/*
 * Loads an EtherCAT network configuration from an XML file, builds a tree of ENITreeItem nodes
 * over its master and slaves, and writes the configuration back out. OpenConfiguration must run
 * first: it fills the shared configuration object and RootEniTreeItem, which LookupTreeItem
 * searches by PathName and SaveConfiguration serializes. Each slave node keeps the slave object
 * from the loaded configuration as its Tag. ProduceXml exports that object as XML, and ConsumeXml
 * writes edited CoE init commands straight into it, so a later SaveConfiguration includes them.
 * MbxGatewaySettings holds addresses, a timeout and file paths alongside the gateway.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Privalix.TcMbxGateway
{
    public class ENIManager
    {
        /// <summary>
        /// Holds the configuration deserialized by OpenConfiguration; the slave Tags of the tree
        /// point into it, so SaveConfiguration writes it with any edits made through those Tags.
        /// </summary>
        private EtherCATConfig etherCATConfig;

        private MbxGateway mbxGateway;

        public ENIManager() { }

        public ENIManager(MbxGateway mbxGateway)
        {
            this.mbxGateway = mbxGateway;
        }

        internal string GetEtherCATCachePath()
        {
            return null;
        }

        /// <summary>
        /// Null until a configuration with a master has been opened, and LookupTreeItem returns
        /// null while it is.
        /// </summary>
        public ENITreeItem RootEniTreeItem { get; private set; }


        /// <summary>
        /// Any exception from reading the file or building the tree is swallowed. RootEniTreeItem
        /// is replaced only when a file parses and has a master; otherwise the previous tree, if
        /// any, stays.
        /// </summary>
        public void OpenConfiguration(string eniFileName)
        {
            try
            {
                etherCATConfig = (CalreTra.TcBaseData.EtherCATConfig)XmlUtil.DeserializeXmlFile(eniFileName, typeof(EtherCATConfig), true);
                if (etherCATConfig != null && etherCATConfig.Config.Master != null)
                {
                    RootEniTreeItem = new ENITreeItem(etherCATConfig.Config);
                    // Sorting runs once after the whole tree is built and orders every level by
                    // slave physical address.
                    RootEniTreeItem.Sort();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Does nothing when no configuration has been opened.
        /// </summary>
        public void SaveConfiguration(string enifile)
        {
            if (etherCATConfig != null)
            {
                XmlUtil.SerializeXmlFile(etherCATConfig, enifile, typeof(EtherCATConfig));
            }
        }

        /// <summary>
        /// True while the gateway's local socket is open and a gateway address is set.
        /// </summary>
        public bool IsMailBoxGateWayReady()
        {
            return mbxGateway != null && mbxGateway.IsOpen;
        }

        /// <summary>
        /// Searches depth first from the root and returns the first node whose PathName matches
        /// exactly, so a duplicated path yields the earliest node in sorted tree order.
        /// </summary>
        public ENITreeItem LookupTreeItem(string itemPath)
        {
            if (RootEniTreeItem != null)
            {
                // "TIIC" is answered with a fresh node outside the tree that has only its PathName
                // set, so it has no Tag, children or parent.
                if (itemPath == "TIIC")
                {
                    return new ENITreeItem() { PathName = "TIIC" };
                }
                return LookupTreeItem(RootEniTreeItem, itemPath);
            }
            return null;
        }

        /// <summary>
        /// Checks the node itself before its children, in list order, and stops at the first match.
        /// </summary>
        private ENITreeItem LookupTreeItem(ENITreeItem item, string itemPath)
        {
            if (item.PathName == itemPath)
            {
                return item;
            }
            List<ENITreeItem> childs = item.GetChilds();
            if (childs != null && childs.Count > 0)
            {
                foreach (var child in childs)
                {
                    ENITreeItem found = LookupTreeItem(child, itemPath);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One node of the configuration tree: the root, the master or a slave. The kinds differ by
    /// Tag, which is null for the root, the master object for the master, and a slave object for
    /// each slave.
    /// </summary>
    public class ENITreeItem
    {
        private TreeItem treeItem = new TreeItem();

        private List<ENITreeItem> childs = new List<ENITreeItem>();
        internal ENITreeItem()
        { }

        /// <summary>
        /// Builds the root and the master level. The root is named "ENI" with PathName "TIID", and
        /// the master node's PathName is "TIID^ENI", built from the root's name rather than the
        /// master's. When config is null nothing is set; when its master is null the root has no
        /// children.
        /// </summary>
        internal ENITreeItem(EtherCATConfigConfig config)
        {
            if (config != null)
            {
                this.Name = "ENI";
                PathName = @"TIID";

                EtherCATConfigMaster master = config.Master;

                if (master != null)
                {
                    ENITreeItem masterItem = new ENITreeItem()
                    {
                        Name = Comment = master.Info?.Name,
                        Tag = master,
                        ItemSubType = 111,
                        PathName = @"TIID^" + this.Name,
                        Parent = this,
                    };
                    this.childs.Add(masterItem);

                    if (config.Slave != null)
                    {
                        // Only slaves with Physics data and no selected previous port start a
                        // branch under the master; every other slave is placed by the slave
                        // constructor of the slave it follows.
                        foreach (EtherCATSlaveType slave in config.Slave.Where(s => !string.IsNullOrEmpty(s.Info.Physics) && s.SelectedPreviousPort == null))
                        {
                            ENITreeItem item = new ENITreeItem(config, masterItem, slave);
                            masterItem.childs.Add(item);
                        }
                    }
                }
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public object Tag { get; private set; }


        /// <summary>
        /// Builds a slave node and, recursively, the slaves wired after it. Its PathName extends
        /// the parent's with "^" and the slave name, so a slave "A" under the master gets
        /// "TIID^ENI^A".
        /// </summary>
        public ENITreeItem(EtherCATConfigConfig config, ENITreeItem parent, EtherCATSlaveType slave)
        {
            this.Parent = parent;
            this.Tag = slave;
            if (slave != null)
            {
                this.Name = Comment = slave.Info?.Name;
                this.ItemType = 5; // a box, as the drive manager looks slaves up
                this.ItemSubType = 9099;
                this.ItemSubTypeName = slave.Info?.ProductRevision;
                this.PathName = Parent.PathName + "^" + this.Name;

                if (!string.IsNullOrEmpty(slave.Info.Physics))
                {
                    // Collects the slaves whose selected previous port points at this slave's
                    // physical address, that is, the slaves attached to it.
                    var preSlaves = config.Slave.Where(s => s.SelectedPreviousPort != null && s.SelectedPreviousPort.PhysAddr == slave.Info.PhysAddr);

                    if (preSlaves != null)
                    {
                        string port0 = slave.Info.Physics[0].ToString();

                        foreach (var preSlave in preSlaves)
                        {
                            string preSlavePort0 = preSlave.Info.Physics != null ? preSlave.Info.Physics[0].ToString() : null;

                            // Picks which character of this slave's Physics string to test from
                            // the port the attached slave names: "C" gives 2, "D" gives 3,
                            // anything else 1, compared without case. For example, a port of "d"
                            // tests Physics[3].
                            int index = 1;
                            if (string.Compare(preSlave.SelectedPreviousPort.Port, "C", true) == 0)
                            {
                                index = 2;
                            }
                            else if (string.Compare(preSlave.SelectedPreviousPort.Port, "D", true) == 0)
                            {
                                index = 3;
                            }


                            // The attached slave becomes a sibling under this slave's parent when
                            // the tested Physics character is "Y", or when this slave's first
                            // Physics character is "K" and the attached slave's first character is
                            // also "K" or it has no Physics. Otherwise it becomes a child of this
                            // slave. Either way its PathName follows from the node it is added
                            // under.
                            if (string.Compare(slave.Info.Physics[index].ToString(), "Y", true) == 0 ||
                                (string.Compare(port0, "K", true) == 0 && string.Compare(preSlavePort0, "K", true) == 0) ||
                                (string.Compare(port0, "K", true) == 0 && string.IsNullOrEmpty(preSlavePort0)))
                            {
                                // Travel down
                                ENITreeItem item = new ENITreeItem(config, parent, preSlave);
                                parent.GetChilds().Add(item);
                            }
                            else
                            {
                                // Travel forward
                                ENITreeItem item = new ENITreeItem(config, this, preSlave);
                                this.childs.Add(item);
                            }
                        }
                    }
                }
            }

        }

        [ReadOnly(true)]
        public string Name { get; set; }

        [ReadOnly(true)]
        public string Comment { get; set; }

        public int ItemType { get; }

        [ReadOnly(true)]
        public int ItemSubType { get; set; }

        public string ItemSubTypeName { get; }

        public string PathName { get; internal set; }

        [Browsable(false)]
        public ENITreeItem Parent { get; internal set; }


        /// <summary>
        /// Refreshes and returns the same TreeItem instance on every call, so a caller holding an
        /// earlier result sees the update. Only slave nodes get an EtherCAT section.
        /// </summary>
        public TreeItem GetTreeItem()
        {
            treeItem.ItemName = this.Name;
            treeItem.ItemType = this.ItemType;
            treeItem.ItemSubType = this.ItemSubType;
            treeItem.ItemSubTypeName = this.ItemSubTypeName;
            treeItem.PathName = PathName;

            if (this.Tag is EtherCATSlaveType)
            {
                // Slave
                treeItem.EtherCAT = new EtherCATType()
                {
                    Slave = (this.Tag as EtherCATSlaveType)
                };
            }
            return treeItem;
        }


        /// <summary>
        /// Accepts XML shaped like ProduceXml output and takes back only the slave's CoE InitCmds,
        /// ignoring every other element. Does nothing for non-slave nodes, for XML lacking the
        /// TreeItem, EtherCAT, Slave, Mailbox and CoE chain, or when the slave itself has no
        /// mailbox CoE section. Malformed XML makes XDocument.Parse throw.
        /// </summary>
        public void ConsumeXml(string strXml)
        {
            if (this.Tag != null && this.Tag is EtherCATSlaveType)
            {
                EtherCATSlaveType slave = this.Tag as EtherCATSlaveType;

                XDocument xDoc = XDocument.Parse(strXml);
                XElement part = xDoc.Element(@"TreeItem")?.Element(@"EtherCAT")?.Element(@"Slave");

                if (part != null)
                {
                    XElement mailbox = part.Element(@"Mailbox");
                    if (mailbox != null)
                    {
                        XElement coe = mailbox.Element(@"CoE");

                        if (coe != null)
                        {
                            // If the XML has no InitCmd elements, this yields an empty sequence,
                            // so the existing commands are replaced by an empty array rather than
                            // kept.
                            var xInitcmds = coe.Elements(@"InitCmds").Elements(@"InitCmd");
                            if (slave.Mailbox != null && slave.Mailbox.CoE != null)
                            {
                                slave.Mailbox.CoE.InitCmds = GetCoEInitCmds(xInitcmds);
                            }

                        }


                    }
                }
            }
        }

        /// <summary>
        /// Each InitCmd element is deserialized on its own, and the results keep document order.
        /// </summary>
        private EthernCATSlaveMailboxCoEInitCmd[] GetCoEInitCmds(IEnumerable<XElement> xmlInitcmds)
        {
            List<EthernCATSlaveMailboxCoEInitCmd> initcmds = new List<EthernCATSlaveMailboxCoEInitCmd>();
            if (xmlInitcmds != null)
            {
                foreach (var xInitcmd in xmlInitcmds)
                {
                    // Renames the element to the type's name before it is turned into a string and
                    // deserialized; the rename changes only the document parsed in ConsumeXml.
                    xInitcmd.Name = nameof(EthernCATSlaveMailboxCoEInitCmd);
                    EthernCATSlaveMailboxCoEInitCmd initcmd = (EthernCATSlaveMailboxCoEInitCmd)XmlUtil.DeserializeXmlString(xInitcmd.ToString(), typeof(EthernCATSlaveMailboxCoEInitCmd), true);
                    initcmds.Add(initcmd);
                }
            }
            return initcmds.ToArray();
        }




        public List<ENITreeItem> GetChilds()
        {
            return childs;
        }

        /// <summary>
        /// Returns null for the root and master nodes. For a slave, wraps its serialized Slave
        /// fragment in an EtherCAT element next to the node's name, path and type fields, the shape
        /// ConsumeXml reads back.
        /// </summary>
        public string ProduceXml()
        {
            if (this.Tag is EtherCATSlaveType)
            {
                string slave = XmlUtil.SerializeFragmentXmlString(this.Tag as EtherCATSlaveType, @"Slave");

                XElement treeItem = new XElement(@"TreeItem");
                treeItem.Add(new XElement(@"ItemName", Name));
                treeItem.Add(new XElement(@"PathName", PathName));
                treeItem.Add(new XElement(@"ItemType", ItemType));
                treeItem.Add(new XElement(@"ItemSubType", ItemSubType));
                treeItem.Add(new XElement(@"ItemSubTypeName", ItemSubTypeName));

                treeItem.Add(new XElement(@"EtherCAT", XElement.Parse(slave)));
                return treeItem.ToString();
            }
            return null;
        }


        /// Sort tree item list based on pysical address of slave
        internal void Sort()
        {
            // Slaves with PhysAddr -1 go after all others and compare equal among themselves; the
            // rest sort ascending. For example, addresses 1002, -1, 1001 become 1001, 1002, -1.
            // Pairs that are not both slaves compare equal.
            childs.Sort(new Comparison<ENITreeItem>((x, y) =>
            {
                if (x.Tag != null && x.Tag is EtherCATSlaveType && y.Tag != null && y.Tag is EtherCATSlaveType)
                {
                    EtherCATSlaveType xSlave = x.Tag as EtherCATSlaveType;
                    EtherCATSlaveType ySlave = y.Tag as EtherCATSlaveType;

                    if (xSlave.Info.PhysAddr == -1)
                    {
                        return ySlave.Info.PhysAddr == -1 ? 0 : 1;
                    }
                    else
                    {
                        if (ySlave.Info.PhysAddr != -1)
                        {
                            return xSlave.Info.PhysAddr.CompareTo(ySlave.Info.PhysAddr);
                        }
                        else
                        {
                            return -1;
                        }

                    }
                }

                return 0;
            }));

            // Recurses so that each level, including slaves placed under other slaves, is ordered
            // the same way.
            foreach (var item in childs)
            {
                item.Sort();
            }
        }

    }



    public class MbxGatewaySettings
    {
        public System.Net.IPAddress LocalIP { get; set; }
        public System.Net.IPAddress GatewayIP { get; set; }

        /// <summary>
        /// Defaults to 500 when not set.
        /// </summary>
        private int timeOut = 500;
        public int TimeOut { get => timeOut; set => timeOut = value; }
        public string ENIFilePath { get; set; }
        public string ESIFilesFolder { get; set; }
    }
}
