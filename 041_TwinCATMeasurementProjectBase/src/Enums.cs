using System;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Answer of a member to elements dragged onto it. None, Copy, Move and Link carry the values of
    /// the Windows drag-and-drop effects, so hosts compare them with the drop effect directly; the
    /// other answers are given per element and resolved by PrepaireInteraction.
    /// </summary>
    public enum InteractionType
    {
        /// <summary>No interaction.</summary>
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        /// <summary>The element is accepted; the key state decides between move, copy and link.</summary>
        Interact = 0x100,
        /// <summary>The element is valid but causes nothing by itself.</summary>
        ValidNoInteract,
        /// <summary>Refusals: the whole drop is refused.</summary>
        Invalid,
        Denied,
        Nothing,
        NoInteraction,
        NotDefined,
        /// <summary>Member-specific answers, handled by the member that gives them.</summary>
        Add,
        Drop,
        Drag,
        Drag_And_Move,
        DragCopy_And_Move,
        ReOrder,
        Cut,
        Delete,
        Select,
        AddToSelected,
        Connect,
        UniDirectional,
        CanMoveTo,
        CanSetNewParentTo,
        NewPointer,
        MeasurementJump,
        Marker,
        MarkerCopy
    }

    /// <summary>
    /// Where a member shows in the host's hierarchies (solution tree, tool views, property sets)
    /// and whether it is saved; named combinations of the flags are given for the common cases.
    /// </summary>
    [Flags]
    public enum HierarchyVisibility
    {
        Hidden = 0,
        Never = Hidden,
        HiddenAndDocumentInvisible = Hidden,
        SolutionExplorer = 0x1,
        ShowInHierarchy = SolutionExplorer,
        ToolView = 0x2,
        ShowInToolbox = ToolView,
        Propertysets = 0x4,
        Serialize = 0x8,
        File = 0x10,
        Reference = 0x20,
        UnCutable = 0x40,
        HideChildrenFromUI = 0x80,
        ShowChildsOnly = 0x100,
        AsChild = 0x200,
        RootOnly = 0x400,
        NotSelectable = 0x800,
        Visible = SolutionExplorer | ToolView | Propertysets | Serialize,
        Show = Visible,
        Always = Visible,
        Default = Visible,
        Original = Visible,
        VisibleWithChildren = Visible,
        VisibleBrowsablePerformComplex = Visible,
        ShowCaptionChildActiveInactiveMoveable = Visible,
        Invisible = Serialize,
        HiddenInAll = Serialize,
        Member_Only = Propertysets | Serialize,
        ShowOnlySettingsTree = ToolView | Propertysets | Serialize,
        ShowOnlyHierarchyTree = SolutionExplorer | Serialize,
        All = Visible | File | Reference,
        All_InternalNotSelectable = All | NotSelectable,
        /// <summary>Keeps the current setting when assigned through a bulk update.</summary>
        UNCHANGED = -1
    }

    /// <summary>
    /// Kinds of project states under which changes are recorded: the editor, view and runtime
    /// states of a project, and the two states whose changes are kept out of the history.
    /// </summary>
    public enum UndoRedoStackEntryType
    {
        None = 0,
        Editor = 1,
        View = 2,
        Runtime = 4,
        Runtime_NoHistory = 60,
        View_NoHistory = 61
    }
}
