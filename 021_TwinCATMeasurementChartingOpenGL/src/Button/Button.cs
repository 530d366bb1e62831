/*
 * Defines the abstract base for small buttons drawn with OpenGL. A button's box is anchored at its
 * top-left corner (XPosition, YPosition) and extends Width to the right and Height downward, with
 * Y decreasing. Render draws the subclass's enabled or disabled look only when the button is
 * Visible. MouseClicked tests a point with Hit and raises Clicked on a hit. Subclasses may call
 * RenderSeperator to draw a vertical divider beside their glyph.
 */
using System;
using System.Drawing;
using SharpGL;
using SharpGL.Enumerations;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public abstract class Button
    {
        /// <summary>
        /// OpenGL 线宽
        /// </summary>
        protected const float SeperatorWidth = 2.0F;
        /// <summary>
        /// 绘制分割线
        /// </summary>
        protected void RenderSeperator(OpenGL openGL, int XPos)
        {
            // Draws one vertical line at XPos spanning the button's full height, from YPosition
            // down to YPosition - Height.
            openGL.Begin(BeginMode.Lines);
            openGL.Color(SeperatorColor);
            openGL.LineWidth(SeperatorWidth);
            openGL.Vertex(XPos, YPosition);
            openGL.Vertex(XPos, YPosition - Height);
            openGL.End();
        }

        /// <summary>
        /// This field is static, so every button shares one divider colour, and changing it affects
        /// all instances.
        /// </summary>
        protected static Color SeperatorColor = Color.DarkGray;

        /// <summary>
        /// The defaults give a 20×20 box at the origin that is enabled and visible, green when
        /// enabled and light gray when disabled.
        /// </summary>
        public Button()
        {
            this.Width = 20;
            this.Height = 20;
            this.XPosition = 0;
            this.YPosition = 0;
            this.EnabledColor = Color.Green;
            this.DisabledColor = Color.LightGray;
            this.Enabled = true;
            this.Visible = true;
        }

        public Button(int X, int Y)
            : this()
        {
            this.XPosition = X;
            this.YPosition = Y;
        }

        /// <summary>
        /// 按钮的X坐标
        /// </summary>
        public int XPosition { get; set; }

        /// <summary>
        /// 按钮的Y坐标
        /// </summary>
        public int YPosition { get; set; }

        /// <summary>
        /// 按钮的宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 按钮的高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 按钮是否可以使用
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// 按钮是否可以见到
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// 按钮使用状态下的颜色
        /// </summary>
        public Color EnabledColor { get; set; }

        /// <summary>
        /// 按钮不可使用状态下的颜色
        /// </summary>
        public Color DisabledColor { get; set; }

        /// <summary>
        /// 按钮的点击事件
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// The null check skips raising the event when no handler is attached.
        /// </summary>
        protected virtual void RaiseClicked()
        {
            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// 绘制按钮可以使用的样子
        /// </summary>
        protected abstract void RenderEnabled(OpenGL openGL);

        /// <summary>
        /// 绘制按钮不可以使用的样子
        /// </summary>
        protected abstract void RenderDisabled(OpenGL openGL);

        /// <summary>
        /// 判断当前点是否在按钮上
        /// </summary>
        /// <param name="X">X轴上的值</param>
        /// <param name="Y">Y轴上的值</param>
        public virtual bool Hit(int X, int Y)
        {
            // The left and top edges count as inside, and the right and bottom edges do not. For a
            // 20×20 button at (0,0), X 0..19 and Y -19..0 hit. A disabled button never reports a
            // hit.
            return this.Enabled && X >= this.XPosition && X < this.XPosition + this.Width && Y <= this.YPosition && Y > this.YPosition - this.Height;
        }

        /// <summary>
        /// 鼠标单击事件
        /// </summary>
        public bool MouseClicked(int X, int Y)
        {
            // A hit raises Clicked before returning true, so handlers run before the caller learns
            // the click was consumed.
            if (Hit(X, Y))
            {
                RaiseClicked();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 绘制当前按钮
        /// </summary>
        public void Render(OpenGL openGL)
        {
            if(this.Visible)
            {
                if (this.Enabled) RenderEnabled(openGL);
                else RenderDisabled(openGL);
            }
        }
    }
}
