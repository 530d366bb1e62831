/*
 * Helpers that turn loosely typed automation arguments into archive mode enums, plus a generic
 * base for factories that build tree-item adapters for hierarchy nodes. Both parse methods accept
 * a missing argument, an enum name or an integer. They report bad input by throwing and never
 * return false.
 */
using System;
using Microsoft.VisualStudio.Project;
using TCatSysManagerLib;

namespace TwinCAT.XAE.Automation
{
    public static class ArchiveModeParser
    {
        public static bool TryParseImportMode(object vInfo, out ArchiveImportMode result)
        {
            // Null or Type.Missing, which stands for an omitted optional COM argument, means no
            // mode was given and yields None.
            if (vInfo == null || vInfo == Type.Missing)
            {
                result = ArchiveImportMode.None;
            }
            else if (vInfo.GetType() == typeof(string))
            {
                // Enum.Parse accepts member names and numeric strings and throws ArgumentException
                // for unknown text.
                result = (ArchiveImportMode)Enum.Parse(typeof(ArchiveImportMode), (string)vInfo);
            }
            else if (vInfo.GetType() == typeof(Int32))
            {
                // Integers are cast without a range check, so a value with no named member still
                // passes through.
                result = (ArchiveImportMode)(Int32)vInfo;
            }
            else
            {
                // Any other argument type, such as a long or a double, is rejected.
                throw new ArgumentOutOfRangeException("vInfo");
            }
            return true;
        }
        public static bool TryParseSelectionMode(object vInfo, out ArchiveSelectionMode result)
        {
            if (vInfo == null || vInfo == Type.Missing)
            {
                result = ArchiveSelectionMode.None;
            }
            else if (vInfo.GetType() == typeof(string))
            {
                result = (ArchiveSelectionMode)Enum.Parse(typeof(ArchiveSelectionMode), (string)vInfo);
            }
            else if (vInfo.GetType() == typeof(Int32))
            {
                result = (ArchiveSelectionMode)(Int32)vInfo;
            }
            else
            {
                throw new ArgumentOutOfRangeException("vInfo");
            }
            return true;
        }

    }

    public abstract class TcTreeItemAdapterFactory<A, H> : ITcTreeItemAdapterFactory<A, H>
        where A : TcTreeItemAdapter
        where H : HierarchyNode
    {
        /// <summary>
        /// Derived factories implement creation here; Create is the public entry point and only
        /// forwards to it.
        /// </summary>
        protected abstract A OnCreate(H vsNode, TREEITEMTYPES type, int subType);
        public A Create(H vsNode, TREEITEMTYPES type, int subType)
        {
            return OnCreate(vsNode, type, subType);
        }
    }

}
