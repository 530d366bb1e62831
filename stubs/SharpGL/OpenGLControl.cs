// Stand-in for SharpGL's WinForms control (SharpGL.WinForms.dll): a control with an OpenGL
// context. Painting it raises OpenGLDraw with the context; nothing is drawn onto the window.
using System;
using System.Windows.Forms;

namespace SharpGL
{
    public class RenderEventArgs : EventArgs
    {
        public RenderEventArgs(System.Drawing.Graphics graphics)
        {
            Graphics = graphics;
        }

        public System.Drawing.Graphics Graphics { get; private set; }
    }

    public delegate void RenderEventHandler(object sender, RenderEventArgs args);

    public class OpenGLControl : UserControl
    {
        public OpenGLControl()
        {
            OpenGL = new OpenGL();
        }

        public OpenGL OpenGL { get; private set; }

        public event RenderEventHandler OpenGLDraw;

        /// <summary>Renders a frame now.</summary>
        public void DoRender()
        {
            OpenGLDraw?.Invoke(this, new RenderEventArgs(null));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            OpenGLDraw?.Invoke(this, new RenderEventArgs(e.Graphics));
        }
    }
}
