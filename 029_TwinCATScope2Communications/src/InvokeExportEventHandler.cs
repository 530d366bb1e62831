/*
 * Declares the delegate type for export callbacks, which take a CommunicationsExportEventArgs and
 * return nothing.
 */
namespace TwinCAT.Scope2.Communications
{
    public delegate void InvokeExportEvent(CommunicationsExportEventArgs args);
}
