// Stand-in for the SandDock docking library (TD.SandDock): a dockable window is a panel shown on a tab of
// its manager while it is open.
using System;
using System.Windows.Forms;

namespace TD.SandDock
{
    public class DockControl : Panel
    {
        private string _tabText;

        public DockControl(SandDockManager manager, Control control, string text)
        {
            Manager = manager;
            _tabText = text;
            Guid = Guid.NewGuid();
            AllowClose = true;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
            }
            Dock = DockStyle.Fill;
            manager.Register(this);
        }

        public SandDockManager Manager { get; }

        /// <summary>The control shown in the window.</summary>
        public Control ActiveControl => Controls.Count > 0 ? Controls[0] : null;

        public Guid Guid { get; set; }

        public bool AllowClose { get; set; }

        public bool PersistState { get; set; }

        /// <summary>The tab that shows this window while it is open.</summary>
        internal TabPage Page { get; private set; }

        public bool IsOpen => Page != null;

        public string TabText
        {
            get { return _tabText; }
            set
            {
                _tabText = value;
                if (Page != null) Page.Text = value;
            }
        }

        public void Open()
        {
            if (Page == null)
            {
                Page = new TabPage(_tabText);
                Page.Controls.Add(this);
                Manager.Tabs.TabPages.Add(Page);
            }
            Manager.Tabs.SelectedTab = Page;
        }

        public void Close()
        {
            if (Page == null) return;
            TabPage page = Page;
            Page = null;
            page.Controls.Remove(this);
            Manager.Tabs.TabPages.Remove(page);
            page.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                Manager.Unregister(this);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A document window, shown among the tabbed documents.</summary>
    public class TabbedDocument : DockControl
    {
        public TabbedDocument(SandDockManager manager, Control control, string text)
            : base(manager, control, text)
        {
        }
    }
}
