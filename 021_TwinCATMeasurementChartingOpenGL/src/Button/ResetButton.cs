/*
 * Draws a divider just past the right edge, then an X made of two diagonal quads, in dark red when
 * enabled.
 */
using SharpGL;
using SharpGL.Enumerations;
using System.Drawing;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public class ResetButton : Button
    {
        public ResetButton()
            : this(0, 0)
        {
        }

        public ResetButton(int X, int Y)
            : base(X, Y)
        {
            this.EnabledColor = Color.DarkRed;
        }
        /// <summary>
        /// 绘制按钮没有使用的样子
        /// </summary>
        protected override void RenderDisabled(OpenGL openGL)
        {
            Render(openGL, DisabledColor);
        }
        /// <summary>
        /// 绘制按钮可以使用的样子
        /// </summary>
        protected override void RenderEnabled(OpenGL openGL)
        {
            Render(openGL, EnabledColor);
        }

        /// <summary>
        /// The inner and outer offsets cut each stroke's ends on the diagonal. Their difference of
        /// 2 gives strokes about 2.8 units thick.
        /// </summary>
        private const int inner = 5, outer = 3;
        private void Render(OpenGL openGL, Color color)
        {
            // The divider sits 3 units right of the box, at X 23 for a 20×20 button at (0,0),
            // outside the area Hit accepts.
            RenderSeperator(openGL, XPosition + Width + 3);
            openGL.Begin(BeginMode.Quads);

            openGL.Color(color);

            // This stroke runs top-left to bottom-right. For 20×20 at (0,0), its corners are
            // (5,-3), (3,-5), (15,-17) and (17,-15).
            openGL.Vertex(XPosition + inner, YPosition - outer);
            openGL.Vertex(XPosition + outer, YPosition - inner);
            openGL.Vertex(XPosition + Width - inner, YPosition - Height + outer);
            openGL.Vertex(XPosition + Width - outer, YPosition - Height + inner);

            // This stroke mirrors the first, running bottom-left to top-right through (5,-17),
            // (3,-15), (15,-3) and (17,-5).
            openGL.Vertex(XPosition + inner, YPosition - Height + outer);
            openGL.Vertex(XPosition + outer, YPosition - Height + inner);
            openGL.Vertex(XPosition + Width - inner, YPosition - outer);
            openGL.Vertex(XPosition + Width - outer, YPosition - inner);

            openGL.End();
        }
    }
}
