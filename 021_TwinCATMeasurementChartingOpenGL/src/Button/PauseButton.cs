/*
 * Draws two vertical bars, in red when enabled, each inset 3 units from the top and bottom of the
 * box. The first bar runs from X+4 to X+8, and the second mirrors it from X+Width-8 to X+Width-4.
 * For a 20×20 button, the bars cover X 4..8 and 12..16 and Y -3..-17.
 */
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Assets;
using System.Drawing;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public class PauseButton : Button
    {
        public PauseButton()
            : this(0, 0)
        {
        }

        public PauseButton(int X, int Y)
            : base(X, Y)
        {
            this.EnabledColor = Color.Red;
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

        private void Render(OpenGL openGL, Color color)
        {
            openGL.Begin(BeginMode.Quads);

            openGL.Color(color);

            // Each group of four vertices forms one Quads primitive. The first two vertices here
            // and the next two close the left bar.
            openGL.Vertex(XPosition + 4, YPosition - 3);
            openGL.Vertex(XPosition + 4, YPosition - Height + 3);

            openGL.Vertex(XPosition + 8, YPosition - Height + 3);
            openGL.Vertex(XPosition + 8, YPosition - 3);

            // These four vertices form the right bar, positioned from the right edge so it tracks
            // Width.
            openGL.Vertex(XPosition + Width - 4, YPosition - 3);
            openGL.Vertex(XPosition + Width - 4, YPosition - Height + 3);

            openGL.Vertex(XPosition + Width - 8, YPosition - Height + 3);
            openGL.Vertex(XPosition + Width - 8, YPosition - 3);

            openGL.End();
        }
    }
}
