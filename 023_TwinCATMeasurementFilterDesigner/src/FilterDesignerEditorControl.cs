/*
 * Shows each FilterDesignerPlot of a FilterDesignerProject as a tabbed SandDock document and keeps
 * the dock in step with the project. The constructor opens a document for every existing plot, and
 * MemberContentChanged then adds and removes documents as plots come and go. Each document is
 * found again through its plot's Guid. Title changes update the tab text, and clicks on a plot
 * control are re-raised as Member_Clicked. On saving, the dock layout is written to the project's
 * LayoutString, and it is restored from there on the next construction.
 */
using System;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.FilterDesigner
{
    public partial class FilterDesignerEditorControl : UserControl
    {
        /// <summary>
        /// Held for the lifetime of the control. Its events are unhooked in the Disposed handler so
        /// that the project stops calling into a disposed control.
        /// </summary>
        private FilterDesignerProject _project;

        private const string sandDockLicense = "<SANDDOCK_LICENSE_KEY>";

        public FilterDesignerEditorControl(FilterDesignerProject project)
        {
            // Activation happens before InitializeComponent creates the SandDockManager.
            TD.SandDock.SandDockManager.ActivateProduct(sandDockLicense);

            // A null project is rejected before any handler is attached.
            if (project == null)
                throw new NullReferenceException("Parameter 'project' is not set to an instance!");

            _project = project;

            // Subscribed before the existing plots are added. AddPlot's Guid check stops a plot
            // that is reported again from getting a second document.
            _project.MemberContentChanged += new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(_project_MemberContentChanged);

            InitializeComponent();

            foreach (MeasurementMemberBase member in _project.SubMember)
            {
                FilterDesignerPlot plot = member as FilterDesignerPlot;
                if (plot != null)
                    AddPlot(plot);
            }

            // The saved layout is applied only after the documents for all current plots exist.
            if (!String.IsNullOrEmpty(project.LayoutString))
                sandDockManager.SetLayout(project.LayoutString);

            _project.OnSaving += new EventHandler(_project_OnSaving);

            this.Disposed += new EventHandler(FilterDesignerEditorControl_Disposed);
        }

        private void FilterDesignerEditorControl_Disposed(object sender, EventArgs e)
        {
            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            _project.MemberContentChanged -= new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(_project_MemberContentChanged);
            _project.OnSaving -= new EventHandler(_project_OnSaving);
            foreach (MeasurementMemberBase member in _project.SubMember)
            {
                FilterDesignerPlot plot = member as FilterDesignerPlot;
                if (plot != null)
                    plot.TitleChanged -= new EventHandler(plot_TitleChanged);
            }
        }

        public event MouseEventHandler Member_Clicked;

        void _project_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Remove all plots from the dock that were removed from the project.
            if (e.Removed != null)
            {
                foreach (MeasurementMemberBase member in e.Removed)
                {
                    FilterDesignerPlot plot = member as FilterDesignerPlot;
                    if (plot != null)
                        RemovePlot(plot);
                }
            }

            // Add new plots
            if (e.Added != null)
            {
                foreach (MeasurementMemberBase member in e.Added)
                {
                    FilterDesignerPlot plot = member as FilterDesignerPlot;
                    if (plot != null)
                        AddPlot(plot);
                }
            }
        }

        void _project_OnSaving(object sender, EventArgs e)
        {
            // The sender check ensures that only saves of this control's own project overwrite its
            // layout string.
            if (sender == _project)
                _project.LayoutString = sandDockManager.GetLayout();
        }

        private void AddPlot(FilterDesignerPlot add)
        {
            // Check whether the Plot has been added.
            if (sandDockManager.FindControl(add.Guid) == null)
            {
                FilterDesignerPlotControl fd = new FilterDesignerPlotControl(add);
                TD.SandDock.TabbedDocument doc = new TD.SandDock.TabbedDocument(sandDockManager, fd, add.Title);
                // The document takes the plot's Guid so that RemovePlot, plot_TitleChanged and
                // Show can find it with FindControl.
                doc.Guid = add.Guid;
                doc.PersistState = true;
                // The tab offers no close action to the user.
                doc.AllowClose = false;

                doc.Open();

                add.TitleChanged += new EventHandler(plot_TitleChanged);
                fd.Member_Clicked += new MouseEventHandler(Plo_Member_Clicked);
            }
        }

        void Plo_Member_Clicked(object sender, MouseEventArgs e)
        {
            // Re-raised with this control as the sender, so listeners see the editor rather than
            // the individual plot control.
            if (Member_Clicked != null)
                Member_Clicked(this, e);
        }

        private void RemovePlot(FilterDesignerPlot rem)
        {
            TD.SandDock.DockControl doc = sandDockManager.FindControl(rem.Guid);
            // The title handler is detached even when no document is found.
            rem.TitleChanged -= new EventHandler(plot_TitleChanged);

            if (doc != null)
            {
                doc.Close();
                doc.Dispose();
            }
        }

        private void plot_TitleChanged(object sender, EventArgs e)
        {
            if (sender is FilterDesignerPlot)
            {
                FilterDesignerPlot plot = (FilterDesignerPlot)sender;
                TD.SandDock.DockControl doc = sandDockManager.FindControl(plot.Guid);
                if (doc != null)
                    doc.TabText = plot.Title;
            }
        }

        public void Show(FilterDesignerPlot plot)
        {
            try
            {
                // Reopens a document that exists but is closed. A plot with no document is
                // ignored.
                TD.SandDock.DockControl doc = sandDockManager.FindControl(plot.Guid);
                if (doc != null && !doc.IsOpen)
                    doc.Open();
            }
            catch (Exception ex)
            {
                // Errors go to the plot's own error handling. For a null plot, the exception is
                // dropped.
                if (plot != null)
                    plot.HandleExternalError(ex);
            }
        }
    }
}
