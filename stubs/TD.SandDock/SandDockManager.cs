// Stand-in for the SandDock docking library (TD.SandDock, a commercial WinForms component that cannot be had
// here): the manager shows its open documents as the tabs of a plain TabControl filling the container, and
// its layout is the list of documents, in tab order, with the open and selected ones marked.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TD.SandDock
{
    public class SandDockManager : Component
    {
        private readonly List<DockControl> _controls = new List<DockControl>();
        private TabControl _tabs;
        private Control _container;
        private string _layout;

        /// <summary>Product activation of the library: this stand-in holds no licence and refuses every key.</summary>
        public static bool ActivateProduct(string licenseKey) => false;

        public Control DockSystemContainer
        {
            get { return _container; }
            set
            {
                _container = value;
                if (_tabs != null) _tabs.Parent = value;
            }
        }

        public bool EnableEmptyEnvironment { get; set; }

        public Form OwnerForm { get; set; }

        public bool SerializeTabbedDocuments { get; set; }

        public TD.SandDock.Rendering.BorderStyle BorderStyle { get; set; }

        /// <summary>Raised when the user has moved a window; tabs here are not moved, so never raised by the stand-in itself.</summary>
        public event EventHandler DockingFinished;

        public TD.SandDock.Rendering.RendererBase Renderer { get; set; } = new TD.SandDock.Rendering.WhidbeyRenderer();

        /// <summary>The document on the selected tab.</summary>
        public DockControl ActiveTabbedDocument => _controls.FirstOrDefault(c => c.IsOpen && c is TabbedDocument && Tabs.SelectedTab == c.Page);

        public event EventHandler ActiveTabbedDocumentChanged;

        /// <summary>The tabs that show the open documents, made when the first one opens.</summary>
        internal TabControl Tabs
        {
            get
            {
                if (_tabs == null)
                {
                    _tabs = new TabControl { Dock = DockStyle.Fill, Parent = _container };
                    _tabs.SelectedIndexChanged += (s, e) => ActiveTabbedDocumentChanged?.Invoke(this, EventArgs.Empty);
                }
                return _tabs;
            }
        }

        internal void Register(DockControl control) => _controls.Add(control);

        internal void Unregister(DockControl control) => _controls.Remove(control);

        public DockControl FindControl(Guid guid) => _controls.FirstOrDefault(c => c.Guid == guid);

        /// <summary>The documents that persist their state, open ones in tab order first.</summary>
        public string GetLayout()
        {
            var persisted = _controls.Where(c => c.PersistState && (SerializeTabbedDocuments || !(c is TabbedDocument)));
            var ordered = persisted.Where(c => c.IsOpen).OrderBy(c => Tabs.TabPages.IndexOf(c.Page)).Concat(persisted.Where(c => !c.IsOpen));
            return new XElement("Layout", ordered.Select(c => new XElement("Document",
                new XAttribute("Guid", c.Guid), new XAttribute("Open", c.IsOpen),
                new XAttribute("Selected", c.IsOpen && Tabs.SelectedTab == c.Page)))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Opens, closes, orders and selects the known documents as the layout lists them.</summary>
        /// <summary>Applies the layout last set again (e.g. to documents created since).</summary>
        public void LoadLayout()
        {
            if (_layout != null)
                SetLayout(_layout);
        }

        public void SetLayout(string layout)
        {
            _layout = layout;
            DockControl selected = null;
            foreach (XElement item in XElement.Parse(layout).Elements("Document"))
            {
                DockControl control = FindControl(new Guid((string)item.Attribute("Guid")));
                if (control == null) continue;
                control.Close();
                if ((bool)item.Attribute("Open")) control.Open();
                if ((bool)item.Attribute("Selected")) selected = control;
            }
            if (selected != null) Tabs.SelectedTab = selected.Page;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _tabs != null) _tabs.Dispose();
            base.Dispose(disposing);
        }
    }
}
