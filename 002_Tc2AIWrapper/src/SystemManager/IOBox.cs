/*
 * Wraps one box node of the System Manager I/O tree and models its children: variable groups are
 * flattened into one variable list, and box, terminal and ItemType 11 children become IOBox,
 * IOTerminal and IOModule objects. The constructor only stores the owning device. ID, product
 * name, bus sort and children are filled by Init, which IODevice calls right after adding the box
 * to its collection. The EtherCAT getters read the live tree item and return "", -1 or null when
 * the box is not EtherCAT or lacks slave info. The GetLinked methods return new collections
 * holding the same child objects that pass a link test.
 */
using System;
using System.Collections.Generic;
using TCatSysManagerLib;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;

namespace Tc2AIWrapper.SystemManager
{
    public class IOBox : SmTreeItemTc2
    {
        /// <summary>
        /// Owning device given to the constructor; sub-boxes created in Init receive this same
        /// reference.
        /// </summary>
        IODevice device = null;
        /// <summary>
        /// Set by Init to EtherCAT when the tree item has EtherCAT data, or to Profibus when a
        /// Profibus model name exists. Otherwise it keeps the enum's default value. EtherCATSlave
        /// and every GetEtherCAT method branch on it.
        /// </summary>
        BoxSortEnum boxSort;

        /// <summary>
        /// Stays empty until Init finds a Profibus model name; the setter can overwrite it.
        /// </summary>
        string productName = "";
        IOVariableCollection variables = new IOVariableCollection();
        IOTerminalCollection terminals = new IOTerminalCollection();
        IOModuleCollection modules = new IOModuleCollection();
        IOBoxCollection subboxes = new IOBoxCollection();

        public IOBox(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem, IODevice device)
            : base(smAccess, smTreeItem)
        {
            this.device = device;
        }

        /// <summary>
        /// Must run once after construction. The smTreeItem argument is the node whose children are
        /// scanned, while ID and bus data come from the stored TreeItem. A second call appends
        /// every child again, because the collections are never cleared.
        /// </summary>
        public void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem){
            ID = TreeItem.ItemId;
            // Each level of the Profibus chain is null-checked, so a box without Profibus data
            // leaves productName empty and boxSort unchanged.
            if (TreeItem.BoxDef != null)
            {
                if (TreeItem.BoxDef.ProfibusSlave != null)
                {
                    if (TreeItem.BoxDef.ProfibusSlave.ModelName != null)
                    {
                        productName = TreeItem.BoxDef.ProfibusSlave.ModelName;
                        boxSort = BoxSortEnum.Profibus;
                    }
                }
            }
            // Checked after the Profibus test, so a box with both kinds of data ends up as
            // EtherCAT while keeping the Profibus model name.
            if (TreeItem.EtherCAT != null)
            {
                boxSort = BoxSortEnum.EtherCAT;
            }

            // Only direct children are classified; a child type that matches no branch is ignored.
            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VARGRP)
                {
                    InitVariables(smAccess, childItem);
                }
                else
                    if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_BOX)
                {
                    subboxes.Add(new IOBox(smAccess, childItem, device));
                }
                else
                    if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_TERM)
                {
                    terminals.Add(new IOTerminal(smAccess, childItem));
                }
                else
                    if (childItem.ItemType == 11)
                {
                    modules.Add(new IOModule(smAccess, childItem));
                }
            }
        }

        /// <summary>
        /// Takes the variables of one variable group. Every group's variables are appended to the
        /// same flat list, in tree order.
        /// </summary>
        private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
        {
            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VAR)
                {
                    IOVariable ioVariable = new IOVariable(smAccess, childItem);
                    variables.Add(ioVariable);
                }
            }
        }

        public int ID
        {
            get;
            set;
        }
        public string ProductName
        {
            get
            {
                return productName;
            }
            set
            {
                productName = value;
            }
        }
        public BoxSortEnum BoxSort
        {
            get
            {
                return boxSort;
            }
            set
            {
                boxSort = value;
            }
        }
        /// <summary>
        /// Null unless boxSort is EtherCAT; TreeItem.EtherCAT is read again on each access.
        /// </summary>
        public EtherCATSlaveType EtherCATSlave
        {
            get
            {
                if (boxSort == BoxSortEnum.EtherCAT)
                {
                    return TreeItem.EtherCAT.Slave;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// With exactType, returns the slave's ProductRevision or, when that is null, a code built
        /// from the slave identity. Without exactType, a non-null ProductRevision is first looked
        /// up in the product catalogue singleton, and the matching box's type text is preferred.
        /// Non-EtherCAT boxes and slaves without Info give "". Example: VendorId 2, ProductCode
        /// 0x1A, RevisionNo 0 and SerialNo 5 give V00000002_P0000001A_S00000005.
        /// </summary>
        public string GetEtherCATType(bool exactType)
        {
            if (boxSort == BoxSortEnum.EtherCAT && TreeItem.EtherCAT.Slave != null && TreeItem.EtherCAT.Slave.Info != null)
            {
                EtherCATSlaveInfoType info = TreeItem.EtherCAT.Slave.Info;
                if (exactType)
                {
                    if (TreeItem.EtherCAT.Slave.Info.ProductRevision != null)
                    {
                        return TreeItem.EtherCAT.Slave.Info.ProductRevision;
                    }
                    else
                    {
                        // X8 pads each field to eight upper-case hex digits; the revision and
                        // serial parts are appended only when non-zero.
                        string categ = "V" + info.VendorId.ToString("X8") + "_P" + info.ProductCode.ToString("X8");
                        if (info.RevisionNo != 0)
                        {
                            categ = categ + "_R" + info.RevisionNo.ToString("X8");
                        }
                        if (info.SerialNo != 0)
                        {
                            categ = categ + "_S" + info.SerialNo.ToString("X8");
                        }
                        return categ;
                    }
                }
                else
                {
                    if (TreeItem.EtherCAT.Slave.Info.ProductRevision != null)
                    {
                        string productRevision = TreeItem.EtherCAT.Slave.Info.ProductRevision;
                        EtherCATBox ecBox = PrivalixProducts.Instance.LookupLatestEtherCATBox(productRevision);
                        // A null result means the catalogue has no entry for this revision, so the
                        // raw ProductRevision is returned instead.
                        if (ecBox != null)
                        {
                            return ecBox.Type.Text;
                        }
                        else
                        {
                            return productRevision;
                        }
                    }
                    else
                    {
                        // Same identity code as in the exact branch, used when no ProductRevision
                        // exists.
                        string categ = "V" + info.VendorId.ToString("X8") + "_P" + info.ProductCode.ToString("X8");
                        if (info.RevisionNo != 0)
                        {
                            categ = categ + "_R" + info.RevisionNo.ToString("X8");
                        }
                        if (info.SerialNo != 0)
                        {
                            categ = categ + "_S" + info.SerialNo.ToString("X8");
                        }
                        return categ;
                    }
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the slave's PhysAddr, or -1 when the box is not EtherCAT or has no slave Info.
        /// </summary>
        public int GetEtherCATPhysAddr()
        {
            if (boxSort == BoxSortEnum.EtherCAT && TreeItem.EtherCAT.Slave != null && TreeItem.EtherCAT.Slave.Info != null)
            {
                return TreeItem.EtherCAT.Slave.Info.PhysAddr;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the slave's selected previous port, or null when the box is not EtherCAT, has no
        /// slave, or has no port selected.
        /// </summary>
        internal EtherCATSlavePreviousPort GetEtherCATPreviousPort()
        {
            if (boxSort == BoxSortEnum.EtherCAT && TreeItem.EtherCAT.Slave != null && TreeItem.EtherCAT.Slave.SelectedPreviousPort != null)
            {
                return TreeItem.EtherCAT.Slave.SelectedPreviousPort;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps ItemSubType to its TCSYSMANAGERBOXTYPES name and removes as many leading characters
        /// as the TSM_BOX_TYPE_ prefix has, so TSM_BOX_TYPE_ABC becomes ABC. An undefined subtype
        /// makes Enum.GetName return null; that case is traced as an error and null is returned, so
        /// callers must handle null.
        /// </summary>
        public string GetTypeShortName()
        {
            string typeName = Enum.GetName(typeof(TCSYSMANAGERBOXTYPES), ItemSubType);
            if (typeName == null)
            {
                Tracing.GeneralErrorLine("BOX: {0}({1}) is not found.",
                    ItemSubTypeName, ItemSubType);
                return null;
            }
            return typeName.Remove(0, "TSM_BOX_TYPE_".Length);
        }
        public IOVariableCollection Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// A variable counts as linked when it has its own links or a direct element with links;
        /// deeper elements are not inspected. The result holds the same IOVariable objects, so
        /// disposing the result disposes them.
        /// </summary>
        public IOVariableCollection GetLinkedVariables()
        {
            IOVariableCollection linkedVariables = new IOVariableCollection();
            for (int index = 0; index < variables.Count; index++)
            {
                if (variables[index].LinkedItem.Count > 0 ||
                    variables[index].GetLinkedElements().Count > 0)
                {
                    linkedVariables.Add(variables[index]);
                }
            }
            return linkedVariables;
        }

        public IOTerminalCollection Terminals
        {
            get
            {
                return terminals;
            }
        }
        /// <summary>
        /// Keeps terminals that have at least one channel with linked variables.
        /// </summary>
        public IOTerminalCollection GetLinkedTerminals()
        {
            IOTerminalCollection linkedTerminals = new IOTerminalCollection();
            for (int index = 0; index < terminals.Count; index++)
            {
                IOTerminal terminal = terminals[index];
                if (terminal.GetLinkedChannels().Count > 0)
                {
                    linkedTerminals.Add(terminal);
                }
            }
            return linkedTerminals;
        }

        public IOModuleCollection Modules
        {
            get
            {
                return modules;
            }
        }
        /// <summary>
        /// Keeps modules with at least one variable that passes the module's link test; an empty
        /// module never qualifies.
        /// </summary>
        public IOModuleCollection GetLinkedModuels()
        {
            IOModuleCollection linkedModules = new IOModuleCollection();
            for (int index = 0; index < modules.Count; index++)
            {
                IOModule module = modules[index];
                if (module.GetLinkedVariables().Count > 0)
                {
                    linkedModules.Add(module);
                }
            }
            return linkedModules;
        }

        public IOBoxCollection SubBoxes
        {
            get
            {
                return subboxes;
            }
        }

        /// <summary>
        /// Calls the base Dispose first, then disposes the variable, terminal and module
        /// collections, in that order.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            variables.Dispose();

            terminals.Dispose();

            modules.Dispose();
        }
    }
}
