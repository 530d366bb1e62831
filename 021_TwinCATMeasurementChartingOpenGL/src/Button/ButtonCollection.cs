/*
 * Keeps an ordered list of buttons and applies drawing, hit tests and clicks to them in insertion
 * order. Later buttons are drawn over earlier ones. A click goes to the first button that accepts
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using SharpGL;
using System.Collections.ObjectModel;

namespace TwinCAT.Measurement.Charting.Open_GL.Button
{
    public class ButtonCollection
    {
        private List<Button> _Buttons;

        public ButtonCollection()
        {
            _Buttons = new List<Button>();
        }

        public ReadOnlyCollection<Button> Buttons
        {
            // The read-only wrapper is over the live list, so later Add and Remove calls show
            // through it.
            get { return _Buttons.AsReadOnly(); }
        }

        /// <summary>
        /// 向按钮集中添加一个按钮
        /// </summary>
        public void Add(Button Button)
        {
            _Buttons.Add(Button);
        }

        /// <summary>
        /// 移除集中的一个按钮
        /// </summary>
        public void Remove(Button Button)
        {
            _Buttons.Remove(Button);
        }

        /// <summary>
        /// 绘制集合中的每个按钮
        /// </summary>
        public void Render(OpenGL openGL)
        {
            foreach (var button in _Buttons)
            {
                button.Render(openGL);
            }
        }

        /// <summary>
        /// 判断集合中是否存在一个按钮被击中
        /// </summary>
        public bool Hit(int X, int Y)
        {
            // This returns true as soon as any button's Hit succeeds, so disabled buttons never
            // count.
            return _Buttons.Any(x => x.Hit(X, Y));
        }

        /// <summary>
        /// 按钮集合中被击中的按钮
        /// </summary>
        public List<Button> HittedButtons(int X, int Y)
        {
            return _Buttons.Where(x => x.Hit(X, Y)).ToList();
        }
        /// <summary>
        /// 鼠标点击
        /// </summary>
        public bool MouseClick(int X, int Y)
        {
            // The loop stops at the first button that reports a hit. Where buttons overlap, only
            // the earliest added one raises Clicked.
            foreach (var button in _Buttons)
            {
                if(button.MouseClicked(X, Y))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
