/*
 * Negative frame property IDs; the FIRST marker shares the lowest value, -5028.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum __VSFPROPID6
    {
        VSFPROPID_PendingInitialization = -5027,
        VSFPROPID_TabImageFlags = -5028,
        VSFPROPID6_FIRST = -5028
    }
}
