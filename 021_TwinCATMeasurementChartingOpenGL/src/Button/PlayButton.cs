/*
 * Draws a right-pointing shape in the base colours, green when enabled. The shape is a quad whose
 * last two vertices lie one unit apart at mid-height, so it looks like a triangle.
 */
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Assets;
using System.Drawing;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public class PlayButton : Button
    {
        public PlayButton()
            : this(0, 0)
        {
        }

        public PlayButton(int X, int Y)
            : base(X, Y)
        {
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

            // For a 20×20 button at (0,0), the left edge runs from (6,-2) to (6,-18).
            openGL.Vertex(XPosition + 6, YPosition - 2);
            openGL.Vertex(XPosition + 6, YPosition - Height + 2);

            // Height / 2 is integer division. With Height 20, the tip sits at X 14 between Y -10
            // and Y -9, which keeps the quad nondegenerate.
            openGL.Vertex(XPosition + Width - 6, YPosition - Height / 2);
            openGL.Vertex(XPosition + Width - 6, YPosition - Height / 2 + 1);

            openGL.End();
        }
    }
}
