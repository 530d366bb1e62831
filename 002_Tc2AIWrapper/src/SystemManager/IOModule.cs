/*
 * Models a module node. On construction it scans the module's direct variable-group children and
 * appends their variables to one flat list. GetLinkedVariables returns the subset whose variables
 * or direct elements have links, sharing the same objects. Dispose calls the base Dispose before
 * disposing the variables.
 */
using TCatSysManagerLib;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;

namespace Tc2AIWrapper.SystemManager
{
    public class IOModule : SmTreeItemTc2
    {
        IOVariableCollection variables = new IOVariableCollection();

        public IOModule(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
            : base(smAccess, smTreeItem)
        {
            Init(smAccess, smTreeItem);
        }

        /// <summary>
        /// Only variable-group children are read, so a variable lying directly under the module,
        /// outside a group, is not collected.
        /// </summary>
        private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem){
            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VARGRP)
                {
                    InitVariables(smAccess, childItem);
                }
            }
        }

        /// <summary>
        /// Every group adds to the same list, so variables from several groups appear in tree order
        /// with no grouping kept.
        /// </summary>
        private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
        {
            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VAR)
                {
                    variables.Add(new IOVariable(smAccess, childItem));
                }
            }
        }

        public IOVariableCollection Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// A variable qualifies through its own links or those of a direct element. IOBox keeps a
        /// module only when this result is non-empty.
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

        public override void Dispose()
        {
            base.Dispose();

            variables.Dispose();
        }
    }
}
