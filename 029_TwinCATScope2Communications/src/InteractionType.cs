/*
 * Declares InteractionTypes, the kinds of edit such as setting start or end, stretching,
 * offsetting, moving a selection, cutting or extending, and InterpolationMode with None, Shift and
 * Stair.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum InteractionTypes
    {
        None = 0, // Not set
        SetStart,
        SetEnd,
        Stretch,
        Offset,
        MoveSelectionStart,
        MoveSelectionEnd,
        ContinueTransform,
        Cut,
        Extend,
        Enhanced
    }

    public enum InterpolationMode
    {
        None,
        Shift,
        Stair
    }
}
