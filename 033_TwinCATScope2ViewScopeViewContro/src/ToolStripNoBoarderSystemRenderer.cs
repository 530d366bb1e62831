/*
 * Draws tool strips in the standard Windows system style, but leaves out the border by overriding
 * the border-drawing step with an empty method.
 */
using System.Windows.Forms;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    class ToolStripNoBoarderSystemRenderer : ToolStripSystemRenderer
    {
        internal ToolStripNoBoarderSystemRenderer()
            : base()
        {
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // do nothing;
        }
    }
}
