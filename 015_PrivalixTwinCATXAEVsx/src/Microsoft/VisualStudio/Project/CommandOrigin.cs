/*
 * Tells whether a command came from the UI hierarchy or from an OLE command target.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum CommandOrigin
    {
        UiHierarchy,
        OleCommandTarget
    }
}
