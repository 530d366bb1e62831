/*
 * Shows a dot-separated path as a row of BreadCrumItem segments, each with a name button and an
 * arrow button, plus a text box for typing a path directly. SetPath rebuilds the segments.
 * Clicking a name raises PartSelected with the path up to and including that segment. Clicking an
 * arrow raises ArrowClicked so a handler can supply child names, which are shown in that arrow's
 * context menu; choosing a child raises PartSelected with prefix plus child. Clicking the canvas
 * switches to the text box, hiding the segments while it has focus, and Return raises PartSelected
 * with the typed text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Carries the full dotted path the user chose to PartSelected handlers.
    /// </summary>
    public class BreadCrumClickEventArgs : EventArgs
    {
        public string SelectedPart;
    }

    /// <summary>
    /// ArrowClicked handlers read SelectedPart, the path up to the clicked arrow without a trailing
    /// separator, and add child names to Children, which BtnArrow_Click reads back after the event
    /// returns.
    /// </summary>
    public class BreadCrumFillListEventArgs : EventArgs
    {
        public string SelectedPart;
        /// <summary>
        /// Created up front so handlers can call Add directly; if nothing is added, no menu opens.
        /// </summary>
        public List<string> Children = new List<string>();
    }

    /// <summary>
    /// Interaction logic for BreadCrumBar.xaml
    /// </summary>
    public partial class BreadCrumBar : UserControl
    {
        public const char SEPERATOR = '.';

        /// <summary>
        /// Declared as a plain EventHandler but raised with BreadCrumFillListEventArgs, so handlers
        /// must cast the args to fill Children.
        /// </summary>
        public event EventHandler ArrowClicked;
        public event EventHandler PartSelected;

        public BreadCrumBar()
        {
            CustomComponentInitializer.internatInitializeComponent(
                this,
                ref this._contentLoaded,
                "TwinCAT.TargetBrowser.Control",
                "Controls/BreadCrumBar");
        }

        /// <summary>
        /// Example: "A.B.C" yields three items whose arrow Tags are "A.", "A.B." and "A.B.C."; the
        /// trailing separator lets L_Click append a child name directly. An empty path still yields
        /// one item with empty content, because Split returns one element.
        /// </summary>
        public void SetPath(string path)
        {
            string[] parts = path.Split(SEPERATOR);
            this.dockPanelContent.Children.Clear();
            string total = "";
            foreach (string part in parts)
            {
                BreadCrumItem item = new BreadCrumItem();
                item.btnItem.Content = part;
                item.btnItem.Click += PartClicked;
                item.btnArrow.Click += BtnArrow_Click;
                total = total + part + SEPERATOR;
                item.btnArrow.Tag = total;
                this.dockPanelContent.Children.Add(item);
            }
            // The text box mirrors the full path, so edit mode starts from the current path.
            this.textBox1.Text = path;
        }

        void BtnArrow_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            if (this.ArrowClicked != null)
            {
                BreadCrumFillListEventArgs arg = new BreadCrumFillListEventArgs();
                string path = btn.Tag.ToString();
                if (path.EndsWith(SEPERATOR.ToString()))
                {
                    // Turns the tag "A.B." into "A.B" for the handler.
                    path = path.Remove(path.Length - 1, 1);
                }
                arg.SelectedPart = path;

                // The call is synchronous, so Children must be filled before the handler returns.
                this.ArrowClicked(this, arg);
                // Clearing first keeps repeated clicks from stacking old children.
                btn.ContextMenu.Items.Clear();
                foreach (string child in arg.Children)
                {
                    MenuItem l = new MenuItem();
                    l.Header = child;
                    // The tag keeps its trailing separator, so child "X" under tag "A.B." is
                    // reported as "A.B.X".
                    l.Tag = btn.Tag;
                    l.Click += this.L_Click;
                    btn.ContextMenu.Items.Add(l);
                }
                if (arg.Children.Count > 0)
                {
                    btn.ContextMenu.IsOpen = true;
                }
            }
        }

        private void L_Click(object sender, RoutedEventArgs e)
        {
            MenuItem btn = (MenuItem)sender;
            if (this.PartSelected != null)
            {
                BreadCrumClickEventArgs arg = new BreadCrumClickEventArgs();
                arg.SelectedPart = btn.Tag.ToString() + btn.Header;
                this.PartSelected(this, arg);
            }
        }

        void L_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label l = (Label)sender;
            if (this.PartSelected != null)
            {
                BreadCrumClickEventArgs arg = new BreadCrumClickEventArgs();
                arg.SelectedPart = l.Tag.ToString() + l.Content;
                this.PartSelected(this, arg);
            }
        }

        /// <summary>
        /// Rebuilds the path by walking the segments left to right until the clicked button;
        /// clicking "B" in A.B.C gives "A.B".
        /// </summary>
        private void PartClicked(object sender, RoutedEventArgs e)
        {
            string path = "";
            foreach (BreadCrumItem item in this.dockPanelContent.Children)
            {
                path = path + item.btnItem.Content.ToString() + SEPERATOR;
                if (item.btnItem == (Button)sender)
                {
                    break;
                }
            }
            if (path.EndsWith(SEPERATOR.ToString()))
            {
                path = path.Remove(path.Length - 1, 1);
            }

            if (this.PartSelected != null)
            {
                BreadCrumClickEventArgs arg = new BreadCrumClickEventArgs();
                arg.SelectedPart = path;
                this.PartSelected(this, arg);
            }

        }

        private void canvas1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.textBox1.Visibility = System.Windows.Visibility.Visible;
            Keyboard.Focus(this.textBox1);
        }

        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (this.PartSelected != null)
                {
                    BreadCrumClickEventArgs arg = new BreadCrumClickEventArgs();
                    arg.SelectedPart = this.textBox1.Text;
                    this.PartSelected(this, arg);
                }
                // Moving focus away fires TextBox1_LostFocus, which restores the segments and
                // hides the text box.
                Keyboard.Focus(canvas1);

            }
        }

        private void TextBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the segments keep their layout space behind the
            // text box.
            foreach (var item in this.dockPanelContent.Children)
            {
                ((BreadCrumItem)item).Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void TextBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.dockPanelContent.Children)
            {
                ((BreadCrumItem)item).Visibility = System.Windows.Visibility.Visible;
            }
            this.textBox1.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
