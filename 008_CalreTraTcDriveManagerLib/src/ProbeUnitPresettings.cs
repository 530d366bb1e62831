/*
 * Builds a list of process-data presetting actions that say how a drive's MDT and AT PDO entries
 * should change. Each internal helper is a thin wrapper that fixes the PDO group and forwards to
 * one of three private builders: delete, delete-link or add. A builder finds the parameter and the
 * PDO entry with the requested index. It checks whether the entry is included and, where relevant,
 * which NC variable it is linked with, then appends at most one action to
 * ProcessDataItemPresettingList. The builders return null, so callers read the results from the
 * shared list after a series of calls.
 */
using CalreTra.TcBaseData;
using System;
using System.Linq;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Class defines all required data to preset a drive.
    /// </summary>
    public class ProbeUnitPresettings
    {
        /// <summary>
        /// Both lists start empty, so the builders can append without null checks and no presetting
        /// exists until a builder adds one.
        /// </summary>
        public ProbeUnitPresettings()
        {
            StartuplistItemPresettingList = new List<StartuplistItemPresetting>();
            ProcessDataItemPresettingList = new List<ProcessDataItemPresetting>();
        }

        /// <summary>
        /// Holds the drive's startup-list presettings; none of the methods shown add to it.
        /// </summary>
        public List<StartuplistItemPresetting> StartuplistItemPresettingList { get; private set; }

        /// <summary>
        /// Filled in call order by the builders below. Nothing checks for duplicates, so an index
        /// can appear more than once if a builder is called again for it.
        /// </summary>
        public List<ProcessDataItemPresetting> ProcessDataItemPresettingList { get; private set; }

        #region helper functions

        /// <summary>
        /// The MDT and AT wrappers differ only in the PdoGroup they pass, which becomes the Group
        /// of the added item.
        /// </summary>
        internal ProcessDataItemPresetting New_Delete_MDT_ProcessDataItemPresetting(List<ParaData> _parameters, DMPdoType dmPdo, int nIndex)
        {
            return New_Delete_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.MDT, _parameters, dmPdo, nIndex);
        }

        internal ProcessDataItemPresetting New_Delete_AT_ProcessDataItemPresetting(List<ParaData> _parameters, DMPdoType dmPdo, int nIndex)
        {
            return New_Delete_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.AT, _parameters, dmPdo, nIndex);
        }

        /// <summary>
        /// Queues a Delete only when a parameter with that index exists and its entry is currently
        /// included in the PDO; otherwise the list is left unchanged.
        /// </summary>
        private ProcessDataItemPresetting New_Delete_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup group, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex)
        {
            // Takes the first parameter whose Index equals nIndex; with no match the method adds
            // nothing.
            ParaData para = _parameters.FirstOrDefault(p => p.Index == nIndex);

            if (para != null)
            {
                // Entry indices are strings, so each is parsed with ParseHexDecStringToInt before
                // it is compared with the numeric nIndex. The first match wins, and no match gives
                // null, which is passed straight to IsEntryIncluded.
                EtherCATSlavePdoEntryType pdoEntry = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex);

                // Only add it if entry is actually included
                if (dmPdo.IsEntryIncluded(pdoEntry))
                {
                    ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                    {
                        Action = PrecesstingActionOption.Delete,
                        Group = group,
                        Parameter = para
                    });
                }
            }
            // The outcome is visible only in ProcessDataItemPresettingList; the return value is
            // always null.
            return null;
        }

        internal ProcessDataItemPresetting New_DeleteLink_MDT_ProcessDataItemPresetting(TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem linkwith)
        {
            return New_DeleteLink_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.MDT, tcLogic, drvTree, _parameters, dmPdo, nIndex, linkwith);
        }

        internal ProcessDataItemPresetting New_DeleteLink_AT_ProcessDataItemPresetting(TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem linkwith)
        {
            return New_DeleteLink_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.AT, tcLogic, drvTree, _parameters, dmPdo, nIndex, linkwith);
        }

        /// <summary>
        /// Queues a DeleteLink only if the parameter exists, the entry is included and the TwinCAT
        /// logic reports the entry linked to the linkwith NC variable, so an unlinked entry is left
        /// alone.
        /// </summary>
        private ProcessDataItemPresetting New_DeleteLink_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup group, TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem linkwith)
        {
            ParaData para = _parameters.FirstOrDefault(p => p.Index == nIndex);

            if (para != null)
            {
                EtherCATSlavePdoEntryType pdoEntry = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex);

                // Only add it if entry is actually included
                if (dmPdo.IsEntryIncluded(pdoEntry) && tcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, nIndex, 0, linkwith))
                {
                    // LinkWithToRemove records which NC link to drop; LinkWith stays unset.
                    ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                    {
                        Action = PrecesstingActionOption.DeleteLink,
                        Group = group,
                        Parameter = para,
                        LinkWithToRemove = linkwith
                    });
                }
            }

            return null;
        }

        internal ProcessDataItemPresetting New_Add_MDT_ProcessDataItemPresetting(TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem addLinkwith, eNcAxisComponentVarSubItem deleteLinkWith)
        {
            return New_Add_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.MDT, tcLogic, drvTree, _parameters, dmPdo, nIndex, addLinkwith, deleteLinkWith);
        }

        internal ProcessDataItemPresetting New_Add_AT_ProcessDataItemPresetting(TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem addLinkwith, eNcAxisComponentVarSubItem deleteLinkWith)
        {
            return New_Add_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup.AT, tcLogic, drvTree, _parameters, dmPdo, nIndex, addLinkwith, deleteLinkWith);
        }

        /// <summary>
        /// Chooses one action per parameter from the entry's inclusion state and its current links.
        /// An entry that is not included gives Add; an included one gives AddLink, ChangeLink,
        /// DeleteLink or NoChange depending on addLinkwith and deleteLinkWith. Passing Unknown for
        /// either link argument means that link is not considered.
        /// </summary>
        private ProcessDataItemPresetting New_Add_ProcessDataItemPresetting(ProcessDataItemPresetting.PdoGroup group, TwinCATLogic tcLogic, IDriveTree drvTree, List<ParaData> _parameters, DMPdoType dmPdo, int nIndex, eNcAxisComponentVarSubItem addLinkwith, eNcAxisComponentVarSubItem deleteLinkWith)
        {
            // Without a parameter of this index nothing is added, not even NoChange.
            ParaData para = _parameters.FirstOrDefault(p => p.Index == nIndex);

            if (para != null)
            {
                EtherCATSlavePdoEntryType pdoEntry = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex);

                // Only add it if entry is not yet included
                if (!dmPdo.IsEntryIncluded(pdoEntry))
                {
                    // A missing entry is added together with its desired link, and no link check
                    // is made.
                    ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                    {
                        Action = PrecesstingActionOption.Add,
                        Group = group,
                        Parameter = para,
                        LinkWith = addLinkwith
                    });
                }
                else if (addLinkwith != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown)
                {
                    // Reached only when the entry is included and a target link is requested; the
                    // target link is checked before the one to remove.
                    if (!tcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, nIndex, 0, addLinkwith))
                    {
                        // Example: target A is not linked and B is linked, so B is swapped for A
                        // in one ChangeLink item.
                        if (deleteLinkWith != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown && tcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, nIndex, 0, deleteLinkWith))
                        {
                            ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                            {
                                Action = PrecesstingActionOption.ChangeLink,// delete link and add new link
                                LinkWith = addLinkwith,
                                LinkWithToRemove = deleteLinkWith,
                                Group = group,
                                Parameter = para
                            });
                        }
                        else
                        {
                            // The target link is missing and there is no B to remove, because B is
                            // Unknown or not linked, so only the new link is added.
                            ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                            {
                                Action = PrecesstingActionOption.AddLink,
                                Group = group,
                                LinkWith = addLinkwith,
                                Parameter = para
                            });
                        }
                    }
                    else if (deleteLinkWith != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown && tcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, nIndex, 0, deleteLinkWith))
                    {
                        // A is already linked but B is linked too, so only B is removed; LinkWith
                        // still carries A.
                        ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                        {
                            Action = PrecesstingActionOption.DeleteLink,
                            Group = group,
                            LinkWithToRemove = deleteLinkWith,
                            LinkWith = addLinkwith,
                            Parameter = para
                        });
                    }
                    else
                    {
                        // A is linked and B is Unknown or not linked, so the entry already matches
                        // and NoChange is recorded.
                        ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                        {
                            Action = PrecesstingActionOption.NoChange,
                            Group = group,
                            LinkWith = addLinkwith,
                            Parameter = para
                        });
                    }
                }
                else if (deleteLinkWith != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown && tcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, nIndex, 0, deleteLinkWith))
                {
                    // The entry is included and no target link is requested, but B is linked, so B
                    // is removed; LinkWith is left unset here.
                    ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                    {
                        Action = PrecesstingActionOption.DeleteLink,
                        Group = group,
                        LinkWithToRemove = deleteLinkWith,
                        Parameter = para
                    });
                }
                else
                {
                    // An included entry with no requested link and nothing to remove still gets a
                    // NoChange item, so every found parameter yields exactly one item in this
                    // builder.
                    ProcessDataItemPresettingList.Add(new ProcessDataItemPresetting
                    {
                        Action = PrecesstingActionOption.NoChange,
                        Group = group,
                        Parameter = para
                    });
                }
            }

            // As in the other builders, the queued item can be reached only through the list.
            return null;
        }

        #endregion helper functions
    }
}
