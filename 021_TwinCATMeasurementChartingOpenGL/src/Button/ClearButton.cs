/*
 * Draws a filled horizontal bar inset 3 units from the left and right edges and 8 from the top and
 * bottom, in dark red when enabled. For a 20×20 button at (0,0), the bar spans X 3..17 and Y
 * -8..-12, which is 14 wide and 4 tall.
 */
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Assets;
using System.Drawing;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public class ClearButton : Button
    {
        public ClearButton()
            : this(0, 0)
        {
        }

        public ClearButton(int X, int Y)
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

        private void Render(OpenGL openGL, Color color)
        {
            // A single quad uses four vertices in order around the rectangle, so Begin/End wraps
            // exactly four Vertex calls.
            openGL.Begin(BeginMode.Quads);

            openGL.Color(color);

            openGL.Vertex(XPosition + 3, YPosition - 8);
            openGL.Vertex(XPosition + 3, YPosition - Height+8);
            openGL.Vertex(XPosition + Width-3, YPosition - Height+8);
            openGL.Vertex(XPosition + Width-3, YPosition - 8);

            openGL.End();
        }
    }
}
