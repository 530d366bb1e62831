using System;
using System.Windows.Forms;
using TwinCAT.BaseUI;

namespace Examples.Scope
{
    /// <summary>
    /// Fills the scrollable tree view with the given number of nodes, scrolls it to the last node and asks
    /// for the scroll position that its Scroll event reports (read with user32 GetScrollInfo).
    /// </summary>
    public class TreeVerb : IVerb
    {
        public string Name => "tree";
        public string Usage => "<node count> [snapshot.png]";

        public int Run(string[] args)
        {
            var form = new Form { Text = "Tree", Width = 250, Height = 200 };
            var tree = new ScrollableTreeView { Dock = DockStyle.Fill };
            form.Controls.Add(tree);
            for (int i = 0; i < int.Parse(args[0]); i++)
                tree.Nodes.Add("Channel " + i);
            tree.Scroll += (s, e) => Console.WriteLine("scroll: pos {0} of {1}..{2}, page {3}", e.ScrollInfo.nPos, e.ScrollInfo.nMin, e.ScrollInfo.nMax, e.ScrollInfo.nPage);
            form.Show();
            tree.Nodes[tree.Nodes.Count - 1].EnsureVisible();
            Ui.Pump(300);
            Console.WriteLine("nodes: {0}, top node: {1}", tree.Nodes.Count, tree.TopNode.Text);
            Ui.Save(form, args.Length > 1 ? args[1] : null);
            try
            {
                tree.ScrollToPosition(new ScrollInfoStruct { nPos = 0 });
                Console.WriteLine("top node after ScrollToPosition(0): " + tree.TopNode.Text);
            }
            catch (EntryPointNotFoundException ex)
            {
                Console.WriteLine("user32 scroll info not available here: " + ex.Message);
            }
            form.Close();
            return 0;
        }
    }
}
