// Stand-in for WPF's WindowsFormsIntegration at run time under Mono, which has no WPF (the projects compile
// against the real one): the WinForms control that hosts a WPF element, as a plain control that keeps its child.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public UIElement Child { get; set; }
    }
}
