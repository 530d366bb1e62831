/*
 * Distinguishes adding a new item from adding an existing one to a hierarchy.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum HierarchyAddType
    {
        AddNewItem,
        AddExistingItem
    }
}
