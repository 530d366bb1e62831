/*
 * Models one variable node and, recursively, its element variables. Construction reads the
 * variable definition for direction, links and type. It then builds an IOVariable for every direct
 * variable child, and each child builds its own elements the same way. LinkedItem holds the
 * resolved link targets that the GetLinked methods throughout this model test.
 */
using TCatSysManagerLib;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;

namespace Tc2AIWrapper.SystemManager
{
    public class IOVariable : SmTreeItemTc2
    {
        /// <summary>
        /// Copied from VarDef.VarInOut; stays 0 when the tree item has no VarDef.
        /// </summary>
        private int isInput;
        private SmTreeItemTc2Collection linkedItem = new SmTreeItemTc2Collection();
        /// <summary>
        /// Stays "" when there is no VarDef.
        /// </summary>
        private string varType = "";
        private IOVariableCollection variables = new IOVariableCollection();

        public IOVariable(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
            : base(smAccess, smTreeItem)
        {
            Init(smAccess, smTreeItem);
        }

        private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
        {
            VarDefType varDef = TreeItem.VarDef;
            if (varDef != null)
            {
                isInput = varDef.VarInOut;
                // Each LinkedWith value is resolved through the base class's GetLinkedItem, and
                // the result is added to LinkedItem.
                if (varDef.LinkedWith != null)
                {
                    foreach (VarDefTypeLinkedWith linkedWith in varDef.LinkedWith)
                    {
                        linkedItem.Add(GetLinkedItem(linkedWith.Value));
                    }
                }

                varType = varDef.VarType;
                // The IEC type name replaces VarType when it is non-null and non-empty.
                if (varDef.VarTypeIEC != null && varDef.VarTypeIEC != "")
                {
                    varType = varDef.VarTypeIEC;
                }
            }

            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VAR)
                {
                    variables.Add(new IOVariable(smAccess, childItem));
                }
            }
        }

        public int IsInput
        {
            get
            {
                return isInput;
            }
            set
            {
                isInput = value;
            }
        }
        public SmTreeItemTc2Collection LinkedItem
        {
            get
            {
                return linkedItem;
            }
            set
            {
                linkedItem = value;
            }
        }
        public string VarType
        {
            get
            {
                return varType;
            }
            set
            {
                varType = value;
            }
        }
        public IOVariableCollection Elements
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// Checks only direct elements, and only their own links, not their nested elements.
        /// </summary>
        public IOVariableCollection GetLinkedElements()
        {
            IOVariableCollection linkedVariables = new IOVariableCollection();
            for (int index = 0; index < variables.Count; index++)
            {
                if (variables[index].LinkedItem.Count > 0)
                {
                    linkedVariables.Add(variables[index]);
                }
            }
            return linkedVariables;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Guarded because the LinkedItem setter accepts null.
            if (linkedItem != null)
            {
                linkedItem.Dispose();
            }
            variables.Dispose();
        }
    }
}
