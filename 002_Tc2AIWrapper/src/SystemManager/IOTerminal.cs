/*
 * Models a terminal node; each of its variable-group children becomes an IOChannel during
 * construction. GetTypeShortName derives a display type in one of two ways. For EtherCAT terminals
 * it uses slave data. For others it uses the packed ItemSubType through the terminal catalogue
 * singleton, falling back to parsing ItemSubTypeName. GetLinkedChannels keeps the channels that
 * have linked variables.
 */
using System;
using TCatSysManagerLib;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using Tc2AIWrapper.EtherCAT;

namespace Tc2AIWrapper.SystemManager
{
    public class IOTerminal : SmTreeItemTc2
    {
        IOChannelCollection channels = new IOChannelCollection();

        public IOTerminal(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
            : base(smAccess, smTreeItem)
        {
            Init(smAccess, smTreeItem);
        }

        private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
        {
            foreach (ITcSmTreeItem2 childItem in smTreeItem)
            {
                if (childItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_VARGRP)
                {
                    channels.Add(new IOChannel(smAccess, childItem));
                }
            }
        }

        /// <summary>
        /// Returns the ProductRevision, an identity code, or "unknown" for EtherCAT terminals, and
        /// a catalogue or parsed name otherwise. The result can be "" when nothing matches.
        /// </summary>
        public string GetTypeShortName()
        {
            // Box for EtherCAT.
            if (TreeItem.EtherCAT != null)
            {
                if (TreeItem.EtherCAT.Slave != null && TreeItem.EtherCAT.Slave.Info != null)
                {
                    if (TreeItem.EtherCAT.Slave.Info.ProductRevision != null)
                    {
                        return TreeItem.EtherCAT.Slave.Info.ProductRevision;
                    }
                    EtherCATSlaveInfoType info = TreeItem.EtherCAT.Slave.Info;
                    // Built as in IOBox.GetEtherCATType: eight hex digits per field, with revision
                    // and serial appended only when non-zero.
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
                else
                {
                    return "unknown";
                }
            }
            else
            // Terminal Box
            {
                // The low 16 bits of ItemSubType give the terminal type and the top 8 bits give
                // the revision; bits 16 to 23 are dropped. Example: 0x02001234 gives type 0x1234
                // and revision 2.
                int fillter = 0x0000FFFF;
                uint TerminalType = (uint)((ItemSubType & fillter));
                // unchecked is needed because 0xFF000000 is outside the positive int range.
                fillter = unchecked((int)0xFF000000);
                uint TerminalRevision = ((uint)(ItemSubType & fillter)) >> 24;
                string termName = TcTerminals.Instance.GetTerminalName(TerminalType, TerminalRevision);
                // An empty catalogue name triggers parsing of ItemSubTypeName, split on spaces and
                // commas.
                if (termName == "")
                {
                    string[] splittedItemSubTypeName = ItemSubTypeName.Split(new char[] { ' ', ',' });
                    if (splittedItemSubTypeName.Length>0)
                    {
                        // A first token containing any numeric character is returned as it stands;
                        // a name starting "AB12 ..." yields "AB12".
                        foreach (char c in splittedItemSubTypeName[0].ToCharArray())
                        {
                            if (Char.IsNumber(c))
                            {
                                return splittedItemSubTypeName[0];
                            }
                        }
                        // Otherwise the first two tokens are joined with no separator, so "AB 12,
                        // x" yields "AB12". A single token without digits falls through to the
                        // empty termName.
                        if (splittedItemSubTypeName.Length > 1)
                        {
                            return splittedItemSubTypeName[0] + splittedItemSubTypeName[1];
                        }
                    }
                }
                return termName;
            }
        }

        public IOChannelCollection Channels {
            get
            {
                return channels;
            }
            set
            {
                channels = value;
            }
        }
        /// <summary>
        /// Returns the same IOChannel objects that have at least one linked variable; IOBox keeps
        /// the terminal only when this result is non-empty.
        /// </summary>
        public IOChannelCollection GetLinkedChannels()
        {
            IOChannelCollection linkedChannels = new IOChannelCollection();
            for (int index = 0; index < channels.Count; index++)
            {
                IOChannel channel = channels[index];
                if (channel.GetLinkedVariables().Count > 0)
                {
                    linkedChannels.Add(channel);
                }
            }
            return linkedChannels;
        }

        public override void Dispose()
        {
            base.Dispose();

            channels.Dispose();
        }
    }
}
