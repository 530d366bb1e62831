using System;
using System.Windows.Forms;
using TwinCAT.BaseUI;
using Xunit;

namespace Tests.BaseUI
{
    [Collection("BaseUI")]
    public class TreeTests
    {
        /// <summary>
        /// This subclass exposes the protected OnKeyDown so a key can be sent without focusing the
        /// window.
        /// </summary>
        private class KeyedTree : ScrollableTreeView
        {
            public void Press(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }

        [Fact]
        public void KeyDownAsksUser32ForTheScrollPosition()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var tree = new KeyedTree();
                    form.Controls.Add(tree);
                    // Thirty nodes give the tree a list to scroll.
                    for (int i = 0; i < 30; i++)
                        tree.Nodes.Add("n" + i);
                    form.Show();
                    TwinCAT.BaseUI.ScrollEventArgs seen = null;
                    tree.Scroll += (s, e) => seen = e;
                    // The presence of the Mono.Runtime type marks the Mono runtime.
                    if (Type.GetType("Mono.Runtime") != null)
                    {
                        // Mono has no user32 GetScrollInfo: the scroll path ends there.
                        Assert.Throws<EntryPointNotFoundException>(() => tree.Press(Keys.Down));
                    }
                    else
                    {
                        tree.Press(Keys.Down);
                        Assert.NotNull(seen);
                        // 28 is the byte size of the Win32 SCROLLINFO struct: seven 4-byte fields.
                        Assert.Equal(28, seen.ScrollInfo.cbSize);
                    }
                }
            });
        }
    }
}
