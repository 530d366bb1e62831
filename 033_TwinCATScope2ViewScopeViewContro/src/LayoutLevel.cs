namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// The level of an element in the layout tree (IScopeStyled.Level): the scope is 1, its
    /// charts 2, their axes 3 and the channels below them.
    /// </summary>
    internal enum LayoutLevel
    {
        YLayout = 4
    }
}
