/*
 * Choices for a window frame: leave it as it is, show it, show it without activating, or hide it.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum WindowFrameShowAction
    {
        DoNotShow,
        Show,
        ShowNoActivate,
        Hide
    }
}
