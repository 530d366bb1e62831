// Stand-in for the enums of the XAE automation interface (TCatSysManagerLib). The values of
// TREEITEMTYPES and DISABLED_STATE are those that the callers compare with.
namespace TCatSysManagerLib
{
    public enum TREEITEMTYPES
    {
        TREEITEMTYPE_UNKNOWN = 0,
        TREEITEMTYPE_BOX = 5,
        TREEITEMTYPE_TERM = 6,
        TREEITEMTYPE_VAR = 7,
        TREEITEMTYPE_VARGRP = 8,
        TREEITEMTYPE_CNCPARAMSETLIST = 640,
        TREEITEMTYPE_CNCPARAMSET = 641,
        TREEITEMTYPE_IXXRCONTAINER = 700,
    }

    public enum DISABLED_STATE
    {
        SMDS_NOT_DISABLED = 0,
        SMDS_DISABLED = 1,
        SMDS_PARENT_DISABLED = 2,
        SMDS_DISABLED_STATE_UNKNOWN = 100,
    }

    /// <summary>Error results of the automation calls (the numbers are this stand-in's).</summary>
    public enum TCSYSMANAGERHRESULTS
    {
        TCF_NOOBJECTCREATED = unchecked((int)0x98510010),
        CTRLE_INVALIDARG = unchecked((int)0x98510011),
        CTRLE_UNSUPPORTED = unchecked((int)0x98510012),
    }

    /// <summary>Device sub types (none known to this stand-in).</summary>
    public enum TCSYSMANAGERDEVICETYPES
    {
    }

    /// <summary>Box sub types (none known to this stand-in).</summary>
    public enum TCSYSMANAGERBOXTYPES
    {
    }

    public enum TCARCHIVE_IMPORTMODE
    {
    }
}
