namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    public class ScopeViewControlMarker
    {
    }
}
