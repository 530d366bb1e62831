/*
 * Flags for what a target definition includes or ignores, as ushort bits with Default as 0.
 * IncludeMashineInfo combines position, description, customer and system alias into 0x00F0, and
 * All adds IncludeTargetId for 0x00F1; the three Ignore flags, 0x0002 to 0x0008, are not part of
 * All.
 */
using System;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    [Flags]
    public enum TargetDefinitionContentSettings : ushort
    {
        Default = 0x0000,
        /// <summary>
        /// All may name members declared below it, since C# enum initialisers resolve by value, not
        /// by order.
        /// </summary>
        All = IncludeMashineInfo |
                             IncludeCustomer | IncludeDescription |
                             IncludePosition | IncludeSystemAlias |
                             IncludeTargetId,
        IncludeTargetId = 0x0001,
        IgnoreRecords = 0x0002,
        IgnoreContexts = 0x0004,
        IgnoreFurtherMqqtHistoricals = 0x0008,
        IncludePosition = 0x0010,
        IncludeDescription = 0x0020,
        IncludeCustomer = 0x0040,
        IncludeSystemAlias = 0x0080,
        IncludeMashineInfo = IncludePosition | IncludeDescription | IncludeCustomer | IncludeSystemAlias
    }
}
