/*
 * Declares what a device scan found changed, the matching decision taken for each change, and the
 * progress of a change to a compatible type.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum ScanDeviceChangeState
    { NoChnage, Renamed, New, Deleted, TypeChanged, ParentChanged, Relink, SortIdChanged, PhysAddrChanged, PreviousPortChanged, VariantChanged }

    public enum ScanDeviceChangeDecision
    { Unknown, Rename, Insert, Ignore, Delete, ChangeToCompatibleType, ChangeParent, Relink, ChangeSortId, RefreshPhysAddr, ChangeVariant }

    public enum ChangeToCompatibleTypeState { Bigining, Completed }

}
