/*
 * Packs a node's access rights into one 32-bit mode word and checks requests against it. The low
 * 30 bits hold three 10-bit permission slots: other in bits 0–9, scope 2 (kept in the group id) in
 * bits 10–19 and scope 1 (kept in the owner id) in bits 20–29. Bit 30 requires signing and bit 31
 * requires encryption. The constructors fill the word from a raw value, from three permission
 * sets, or from a schema record whose semicolon-separated tokens PermissionTypeFromString turns
 * into flags. HasAccess matches the caller's scope ids against the two stored ids, tests the
 * matching slot, falls back to the other slot and then applies the security bits.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaBase
{
    #region NodeAccessUtils class
    /// <summary>
    /// The node access utils
    /// </summary>
    public static class NodeAccessInfoUtils
    {
        #region Public Methods
        /// <summary>
        /// Converts a string into permission type
        /// </summary>
        public static PermissionType PermissionTypeFromString(string s)
        {
            // Starting from None means an empty or wholly unrecognised string yields no
            // permissions; an empty string splits into one empty token that matches no case.
            PermissionType permission = PermissionType.None;
            // Tokens are compared exactly, so surrounding spaces or lower case make a token match
            // nothing and it is skipped; calling Split on a null string throws
            // NullReferenceException.
            String[] split = s.Split(';');
            foreach (String str in split)
            {
                // Flags are ORed, so repeated or overlapping tokens change nothing; for example
                // "R;W;R" gives Readable | Writable.
                switch (str)
                {
                    case "AR":
                        {
                            permission |= PermissionType.AttrReadable;
                            break;
                        }
                    case "R":
                        {
                            permission |= PermissionType.Readable;
                            break;
                        }
                    case "W":
                        {
                            permission |= PermissionType.Writable;
                            break;
                        }
                    case "B":
                        {
                            permission |= PermissionType.Browseable;
                            break;
                        }
                    case "HR":
                        {
                            permission |= PermissionType.HistoryReadable;
                            break;
                        }
                    case "HI":
                        {
                            permission |= PermissionType.HistoryInsert;
                            break;
                        }
                    case "HM":
                        {
                            permission |= PermissionType.HistoryModify;
                            break;
                        }
                    case "HD":
                        {
                            permission |= PermissionType.HistoryDelete;
                            break;
                        }
                    case "E":
                        {
                            permission |= PermissionType.EventReadable;
                            break;
                        }
                    // "X" sets the same Writable flag as "W".
                    case "X":
                        {
                            permission |= PermissionType.Writable;
                            break;
                        }
                    case "AW":
                        {
                            permission |= PermissionType.AttrWritable;
                            break;
                        }
                    case "OB":
                        {
                            permission |= PermissionType.Observation;
                            break;
                        }
                    case "OP":
                        {
                            permission |= PermissionType.Operation;
                            break;
                        }
                    // "A" adds AllPermissions on top of whatever the other tokens set.
                    case "A":
                        {
                            permission |= PermissionType.AllPermissions;
                            break;
                        }
                }
            }
            return permission;
        }
        #endregion
    }
    #endregion

    #region NodeAccessInfo Class
    /// <summary>
    /// Implements the INodeAccessInfo interface
    /// </summary>
    public class NodeAccessInfo: INodeAccessInfo
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an instance with the specified mode, owner and group
        /// </summary>
        public NodeAccessInfo(uint mode, uint ownerId, uint groupId)
        {
            // The mode word is stored as given, including any signing and encryption bits in bits
            // 30 and 31.
            m_mode = mode;
            m_ownerId = ownerId;
            m_groupId = groupId;
        }

        /// <summary>
        /// Initializes an instance with the specified parameters
        /// </summary>
        public NodeAccessInfo(PermissionType permissionsScope1, PermissionType permissionsScope2, PermissionType permissionsOther, uint scope1Id, uint scope2Id)
        {
            // Scope 1 goes into the owner id and scope 2 into the group id, which is where
            // Scope1Id, Scope2Id and HasAccess read them.
            this.m_ownerId = scope1Id;
            this.m_groupId = scope2Id;
            // Each value is shifted up one slot before the next is ORed in, ending with scope 1 in
            // bits 20–29, scope 2 in bits 10–19 and other in bits 0–9; scope 1 = 0x3, scope 2 =
            // 0x1 and other = 0x2 give 0x300402. Values are not masked, so each must fit in ten
            // bits to stay inside its slot and leave bits 30 and 31 clear.
            m_mode = (uint)((int)(permissionsScope1));
            m_mode <<= UA_NUM_PERMISSION_BITS;
            m_mode |= (uint)((int)(permissionsScope2));
            m_mode <<= UA_NUM_PERMISSION_BITS;
            m_mode |= (uint)((int)(permissionsOther));
        }

        /// <summary>
        /// Initialize a NodeAccessInfo using an NodeAccessInfo from the NodeManagement schema
        /// </summary>
        public NodeAccessInfo(
            NormeTra.UaSchema.NodeAccessInfo nodeAccessInfo,
            IScopeMapper scopeMapper)
        {
            // Ids not assigned below keep the uint default of 0.
            m_mode = 0;

            // One counter is shared by the Group and User loops, so only the first two entries
            // across both lists are stored: the first fills scope 2 (bits 10–19, group id) and the
            // second scope 1 (bits 20–29, owner id). Later entries are parsed but ignored.
            Int32 PermissionSlot = 1;                  // Slot #1 means group
            PermissionType Permission;
            if (nodeAccessInfo.Group != null)
            {
                // With two groups, the first becomes scope 2 and the second scope 1, and the User
                // loop then finds the counter at 3 and stores nothing.
                foreach (AssignedPermissions assignedPermission in nodeAccessInfo.Group)
                {
                    Permission = NodeAccessInfoUtils.PermissionTypeFromString(assignedPermission.Value);
                    if (PermissionSlot == 1)
                    {
                        m_mode |= (uint)(Permission) << (UA_NUM_PERMISSION_BITS * PermissionSlot);
                        // Group entries map their ids through scopeMapper.GroupId and user entries
                        // through scopeMapper.UserId, so both kinds of id end up in the same two
                        // uint fields.
                        m_groupId = scopeMapper.GroupId(assignedPermission.ID);
                        PermissionSlot++;
                    }
                    else if (PermissionSlot == 2)
                    {
                        m_mode |= (uint)(Permission) << (UA_NUM_PERMISSION_BITS * PermissionSlot);
                        // The second entry fills the owner field even though it came from the
                        // group list.
                        m_ownerId = scopeMapper.GroupId(assignedPermission.ID);
                        PermissionSlot++;
                    }
                }
            }

            if (nodeAccessInfo.User != null)
            {
                // Users fill whichever slots the groups left free; with one group and one user,
                // the group is scope 2 and the user is scope 1.
                foreach (AssignedPermissions assignedPermission in nodeAccessInfo.User)
                {
                    Permission = NodeAccessInfoUtils.PermissionTypeFromString(assignedPermission.Value);
                    if (PermissionSlot == 1)    // Slot #1 means group                
                    {
                        // Shifting by UA_NUM_PERMISSION_BITS alone equals the slot-1 shift of ten
                        // bits used in the group loop.
                        m_mode |= (uint)(Permission) << (UA_NUM_PERMISSION_BITS);
                        m_groupId = scopeMapper.UserId(assignedPermission.ID);
                        PermissionSlot++;
                    }
                    else if (PermissionSlot == 2)    // Slot #2 means owner                
                    {
                        m_mode |= (uint)(Permission) << (UA_NUM_PERMISSION_BITS * PermissionSlot);
                        m_ownerId = scopeMapper.UserId(assignedPermission.ID);
                        PermissionSlot++;
                    }
                }
            }

            if (nodeAccessInfo.Other != null)
            {
                // Other permissions go into bits 0–9 unshifted.
                m_mode |= (uint)(NodeAccessInfoUtils.PermissionTypeFromString(nodeAccessInfo.Other.Value));
            }

            if (nodeAccessInfo.SigningRequired)
            {
                // Bit 30, the same bit SigningRequired reads and writes.
                m_mode |= 0x40000000;
            }

            if (nodeAccessInfo.EncryptionRequired)
            {
                // Bit 31, read by EncrytionRequired and checked first by
                // HasAccess(MessageSecurityMode).
                m_mode |= 0x80000000;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the data signing restrictions    
        /// </summary>
        public bool SigningRequired
        {
            get
            {
                // 1073741824U is 0x40000000, bit 30; setting or clearing it leaves the permission
                // slots and bit 31 untouched.
                return (m_mode & 1073741824U) != 0;
            }
            set
            {
                if (value) m_mode |= 1073741824U;
                else m_mode &= ~1073741824U;
            }
        }

        /// <summary>
        /// Gets and sets the data encryption restrictions    
        /// </summary>
        public bool EncrytionRequired
        {
            get
            {
                // Bit 31; when set, it overrides the signing bit in
                // HasAccess(MessageSecurityMode).
                return (m_mode & 0x80000000U) != 0;
            }
            set
            {
                if (value) m_mode |= 0x80000000U;
                else m_mode &= ~0x80000000U;
            }
        }

        /// <summary>
        /// Gets the permissions of scope 1
        /// </summary>
        public PermissionType PermissionsScope1
        {
            get
            {
                // This shifts down two slots (20 bits) and masks ten bits, dropping the signing
                // and encryption bits; mode 0x300402 gives 0x3.
                uint temp = (m_mode >> UA_NUM_PERMISSION_BITS) >> UA_NUM_PERMISSION_BITS;
                temp &= (uint)0x3FF;
                return (PermissionType)temp;
            }
        }

        /// <summary>
        /// Gets the permissions of scope 2
        /// </summary>
        public PermissionType PermissionsScope2
        {
            get
            {
                // One slot down, then masked; mode 0x300402 gives 0x1.
                uint temp = m_mode >> UA_NUM_PERMISSION_BITS;
                temp &= (uint)0x3FF;
                return (PermissionType)temp;

            }
        }

        /// <summary>
        /// Gets the permissions for the other endpoints
        /// </summary>
        public PermissionType PermissionsOther
        {
            get
            {
                uint temp = m_mode;
                // The low ten bits only; mode 0x300402 gives 0x2.
                temp &= (uint)0x3FF;
                return (PermissionType)temp;
            }
        }

        /// <summary>
        /// Gets the first scope id
        /// </summary>
        public uint Scope1Id
        {
            get
            {
                // Scope 1 is kept in the owner field.
                return m_ownerId;
            }
        }

        /// <summary>
        /// Gets the second scope id
        /// </summary>
        public uint Scope2Id
        {
            get
            {
                // Scope 2 is kept in the group field.
                return m_groupId;
            }
        }
        #endregion

        #region Public Overridden Methods
        /// <summary>
        /// Returns the value as string
        /// </summary>
        public override string ToString()
        {
            // Only the mode word is rendered, in decimal, so the two scope ids are not part of the
            // string.
            return m_mode.ToString();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Indicates if the requested permission are sufficient for the specified scope ids
        /// </summary>
        public bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds)
        {
            // Passing MessageSecurityMode.None means any node with the signing or encryption bit
            // set is denied through this overload.
            return this.HasAccess(requiredPermissions, scopeIds, MessageSecurityMode.None);
        }

        /// <summary>
        /// Indicates if the requested permission are sufficient for the specified scope ids
        /// </summary>
        public bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds, MessageSecurityMode securityMode)
        {
            // Each matching scope id is tested against its own slot alone, so one slot must hold
            // every requested bit; bits from different slots are never combined.
            long access = 0;
            // A null or empty list goes straight to the other slot.
            if ((scopeIds != null) && (scopeIds.Count > 0))
            {
                for (int i = 0; i < scopeIds.Count; i++)
                {
                    if (scopeIds[i] == m_groupId)
                    {
                        // The request is moved into the scope 2 slot and tested against that slot
                        // only; << binds tighter than &, so the mask is 0x3FF << 10. For mode
                        // 0x300402, a request of 0x1 gives access 0x400, which is present, so it
                        // passes; 0x2 gives 0x800, which is absent, so the loop goes on.
                        access = (uint)(requiredPermissions) << 10; //scope 2 
                        if ((access & (m_mode & 0x3FF << 10)) == access)
                        {
                            // The first matching slot that grants the request hands the decision
                            // to the security-mode check.
                            return HasAccess(securityMode);
                        }
                    }

                    if (scopeIds[i] == m_ownerId)
                    {
                        // The same test runs against the scope 1 slot, twenty bits up; an id equal
                        // to both stored ids is tested against both slots.
                        access = (uint)((uint)(requiredPermissions) << UA_NUM_PERMISSION_BITS << UA_NUM_PERMISSION_BITS);  //scope 1  
                        if ((access & (m_mode & (0x3FF << UA_NUM_PERMISSION_BITS << UA_NUM_PERMISSION_BITS))) == access)
                        {
                            return HasAccess(securityMode);
                        }
                    }
                }
            }

            // for other
            access = (int)requiredPermissions;
            // This is reached when no matching slot grants the request, and the other slot is
            // tested last. With mode 0x300402, a request of 0x2 that failed in scope 2 passes here
            // because bit 1 is set in the low ten bits. A request of None always passes the
            // permission part, leaving only the security check.
            return ((access & (m_mode & 0x3FF)) == access) && HasAccess(securityMode);

        }

        /// <summary>
        /// Indicates if the requested permission are sufficient for the specified securityMode
        /// </summary>
        public bool HasAccess(MessageSecurityMode securityMode)
        {
            // Encryption is tested first, so when both bits are set only SignAndEncrypt is
            // accepted.
            if ((m_mode & 0x80000000u) != 0)
            {
                return securityMode == MessageSecurityMode.SignAndEncrypt;
            }
            else if ((m_mode & 1073741824u) != 0)
            {
                // Signing alone accepts Sign or SignAndEncrypt and rejects None.
                if ((securityMode == MessageSecurityMode.SignAndEncrypt) || securityMode == MessageSecurityMode.Sign)
                {
                    return true;
                }
                return false;
            }

            // With neither bit set, every security mode passes.
            return true;
        }
        #endregion

        #region Public Constants
        /// <summary>
        /// The bits required to store UA permissions
        /// </summary>
        public const ushort UA_NUM_PERMISSION_BITS = 10;
        #endregion

        #region Private Fields
        /// <summary>
        /// Bits 0–29 hold the three 10-bit slots (other, scope 2, scope 1 from low to high), bit 30
        /// is signing and bit 31 is encryption.
        /// </summary>
        private uint m_mode;
        /// <summary>
        /// Scope 1 id, paired with bits 20–29.
        /// </summary>
        private uint m_ownerId;
        /// <summary>
        /// Scope 2 id, paired with bits 10–19.
        /// </summary>
        private uint m_groupId;
        #endregion
    }
    #endregion
}
