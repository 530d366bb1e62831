/*
 * Wraps one device node of the I/O tree and builds its whole subtree when constructed. Variable
 * groups are flattened into one variable list. Each box child becomes an IOBox, which is added to
 * the box collection and then initialised with this device as owner. ChannelNo is copied from the
 * tree item's ItemId. Dispose calls the base Dispose and then disposes the variables and boxes.
 */
using System;
using System.Collections.Generic;
using TCatSysManagerLib;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;

namespace Tc2AIWrapper.SystemManager
{
    public class IODevice : SmTreeItemTc2
    {
        /// <summary>
        /// Starts at 1 but is overwritten with TreeItem.ItemId by Init during construction.
        /// </summary>
        private int channelNo = 1;
        private IOVariableCollection variables = new IOVariableCollection();
        private IOBoxCollection boxes = new IOBoxCollection();

        public IODevice(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
            : base(smAccess, smTreeItem)
        {
            Init(smAccess, smTreeItem);
        }

        private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
        {
            channelNo = TreeItem.ItemId;

            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VARGRP)
                {
                    InitVariables(smAccess, childItem);
                }
                else
                    if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_BOX)
                {
                    // The box is added before its Init runs, so a box whose Init throws is already
                    // in boxes and is disposed with the collection.
                    IOBox newBox = new IOBox(smAccess, childItem, this);
                    boxes.Add(newBox);
                    newBox.Init(smAccess, childItem);
                }
            }
        }

        /// <summary>
        /// Appends the direct variable children of one group; children of other types are skipped.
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

        public int ChannelNo
        {
            get
            {
                return channelNo;
            }
        }

        /// <summary>
        /// Same pattern as the box version: an undefined subtype is traced and returns null, and a
        /// defined name loses as many leading characters as the TSM_DEV_TYPE_ prefix has.
        /// </summary>
        public string GetTypeShortName()
        {
            string typeName = Enum.GetName(typeof(TCSYSMANAGERDEVICETYPES), ItemSubType);
            if (typeName == null)
            {
                Tracing.GeneralErrorLine("Device: {0}({1}) is not found.",
                    ItemSubTypeName, ItemSubType);
                return null;
            }
            return typeName.Remove(0, "TSM_DEV_TYPE_".Length);
        }
        public IOVariableCollection Variables
        {
            get
            {
                return variables;
            }
        }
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

        public IOBoxCollection Boxes
        {
            get
            {
                return boxes;
            }
        }
        /// <summary>
        /// A box qualifies if its own variables or its terminals have links. The boxes returned are
        /// the same objects held in Boxes.
        /// </summary>
        public IOBoxCollection GetLinkedBoxes()
        {
            IOBoxCollection linkedBoxes = new IOBoxCollection();
            for (int index = 0; index < boxes.Count; index++)
            {
                if (boxes[index].GetLinkedVariables().Count > 0 ||
                    boxes[index].GetLinkedTerminals().Count > 0)
                {
                    linkedBoxes.Add(boxes[index]);
                }
            }
            return linkedBoxes;
        }
        public override void Dispose()
        {
            base.Dispose();

            variables.Dispose();

            boxes.Dispose();
        }
    }
}
