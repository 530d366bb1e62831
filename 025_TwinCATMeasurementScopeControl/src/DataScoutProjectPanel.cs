/*
 * Hosts one docked, non-closable tab per TrackEditor member of a DataScoutProject and keeps those
 * tabs in step with the project. OnBeforeProjectChanged removes the tabs of the outgoing project,
 * OnProjectChanged builds tabs for the incoming one, and member-content events add or remove
 * single tabs after that. The created TrackEditorControl instances are kept in _trackPanels, and
 * every colour override forwards the panel's new colour to all of them. Each tab carries its
 * track's Guid, which is how it is found again for reopening and removal.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using TD.SandDock;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Communications;

    public class DataScoutProjectPanel : ScopeProjectBasePanel
    {
        private List<TrackEditorControl> _trackPanels = new List<TrackEditorControl>();
        public DataScoutProjectPanel()
            : base()
        { }

        public DataScoutProjectPanel(DataScoutProject project, GraphicLibrary graphicLibrary = Scope2.Communications.GraphicLibrary.GDI, Action<Exception> DXMemoryError = null)
            : base(project, graphicLibrary, DXMemoryError)
        { }
        
        #region Data Scout
        /// <summary>
        /// The getter returns null when the base holds a project that is not a DataScoutProject;
        /// the setter writes straight to the base.
        /// </summary>
        public new DataScoutProject ScopeProject
        {
            get => base.ScopeProject as DataScoutProject;
            set => base.ScopeProject = value;
        }
        protected List<TrackEditorControl> TrackPanels => this._trackPanels;
        
        /// <summary>
        /// Builds the editor control for a track, records it in TrackPanels and docks it as a tab
        /// whose Guid is the track's Guid, which is how RemoveTrackControl and _Show find it.
        /// AllowClose is false, so the user cannot close the tab. Each call needs a matching
        /// RemoveTrackControl, which drops the NameChanged subscription again.
        /// </summary>
        private void AddTrackControl(TrackEditor track)
        {
            if (SUPPORT_DPIAWARENESSCONTEXT)
                ScopeProjectBasePanel.SetThreadDpiAwarenessContext(new System.IntPtr(-2));


            // Colours are copied at creation because the colour overrides only reach controls
            // already in TrackPanels. ChartBackColor feeds BackgroundColor and the panel's
            // BackColor feeds EditorColor, the same mapping the overrides use.
            var trackControll = new TrackEditorControl(track, this.GraphicLibrary, this.DXMemoryError)
            {
                TextColor = this.TextColor,
                InactiveTextColor = this.InactiveTextColor,
                SelectedColor = this.SelectedColor,
                GridSplitColor = this.GridSplitColor,
                HotColor = this.HotColor,
                BackgroundColor = this.ChartBackColor,
                NormalColor = this.NormalColor,
                EditorColor = this.BackColor
            };


            this.TrackPanels.Add(trackControll);
            TabbedDocument tabbedDocument = new TabbedDocument(sandDockManager,
                trackControll,
                track.Name
                );
            tabbedDocument.Guid = track.Guid;
            tabbedDocument.PersistState = true;
            tabbedDocument.AllowClose = false;
            tabbedDocument.Open();
            track.NameChanged += this.Member_NameChanged;
        }
        /// <summary>
        /// Undoes AddTrackControl. The tab and the control are looked up separately, so one can
        /// still be cleaned up when the other is missing. Setting Project to null before Dispose
        /// lets the control clear its WPF views and dispose its view model through its own
        /// project-change path.
        /// </summary>
        private void RemoveTrackControl(TrackEditor track)
        {
            var dockControl = this.SandDockManager.FindControl(track.Guid);
            var control = TrackPanels.FirstOrDefault((x) => x.Project == track);
            if(control != null)
            {
                TrackPanels.Remove(control);
                control.Project = null;
                control.Dispose();
            }
            if (dockControl != null)
            {
                dockControl.Close();
                dockControl.Dispose();
            }
            track.NameChanged -= this.Member_NameChanged;
        }

        /// <summary>
        /// Puts the View to the foreground.
        /// </summary>
        /// <param name="project"></param>
        public void Show(TrackEditor project)
        {
            // An exception from _Show is reported as an error message on the project instead of
            // propagating. With no project assigned, it is dropped.
            try
            {
                this._Show(project);
            }
            catch (Exception ex)
            {
                this.ScopeProject?.RaiseProjectMessage(ex.Message, TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error);
            }
        }
        /// <summary>
        /// Opens the tab for the member's Guid only if such a tab exists and is closed. A member
        /// without a tab is ignored.
        /// </summary>
        protected override void _Show(MeasurementMemberBase measurementMember)
        {
            base.SuspendLayout();
            var dockControl = this.SandDockManager.FindControl(measurementMember.Guid);
            if(dockControl != null && !dockControl.IsOpen)
            {
                dockControl.Open();
            }
            base.ResumeLayout();
        }

        /// <summary>
        /// Each colour override lets the base react first, then pushes the new value to every track
        /// control. The overrides below follow the same pattern.
        /// </summary>
        protected internal override void OnChartBackColorChanged()
        {
            base.OnChartBackColorChanged();
            foreach(TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.BackgroundColor = this.ChartBackColor;
        }
        protected internal override void OnTextColorChanged()
        {
            base.OnTextColorChanged();
            foreach(TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.TextColor = this.TextColor;
        }

        protected internal override void OnInactiveTextColorChanged()
        {
            base.OnInactiveTextColorChanged();
            foreach(TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.InactiveTextColor = this.InactiveTextColor;
        }

        protected internal override void OnNormalColorChanged()
        {
            base.OnNormalColorChanged();
            foreach (TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.NormalColor = this.NormalColor;
        }
        protected internal override void OnGridSplitColorChanged()
        {
            base.OnGridSplitColorChanged();
            foreach (TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.GridSplitColor = this.GridSplitColor;
        }
        protected internal override void OnHotColorChanged()
        {
            base.OnHotColorChanged();
            foreach (TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.HotColor = this.HotColor;
        }
        /// <summary>
        /// The panel's BackColor goes to EditorColor; BackgroundColor follows ChartBackColor
        /// instead.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.EditorColor = this.BackColor;
        }
        protected internal override void OnSelectedColorChanged()
        {
            base.OnSelectedColorChanged();
            foreach (TrackEditorControl trackEditorControl in this._trackPanels)
                trackEditorControl.SelectedColor = this.SelectedColor;
        }

        /// <summary>
        /// Tracks the stored layout already contains get their tabs before SetLayout runs; the
        /// others are collected and added only after it. Within each group, order follows
        /// GetOrderedSubMember. Example: tracks A, B, C with only B in the layout give B, then
        /// SetLayout, then A and C.
        /// </summary>
        protected override void OnProjectChanged()
        {
            base.OnProjectChanged();
            if (this.ScopeProject != null)
            {                
                List<TrackEditor> trackEditors = new List<TrackEditor>();

                foreach (var trackEditor in ContentStringComparer.GetOrderedSubMember<TrackEditor>(this.ScopeProject))
                {
                    if (this.ScopeProject.LayoutContainsMember(trackEditor))
                        AddTrackControl(trackEditor);
                    else
                        trackEditors.Add(trackEditor);
                }

                if (!string.IsNullOrEmpty(this.ScopeProject.Layout))
                    this.SetLayout();

                foreach (TrackEditor trackEditor in trackEditors)
                {
                    this.AddTrackControl(trackEditor);
                }
            }
        }
        /// <summary>
        /// Runs while the outgoing project is still assigned, so its TrackEditor members can still
        /// be enumerated and their tabs and handlers removed.
        /// </summary>
        protected override void OnBeforeProjectChanged()
        {
            base.OnBeforeProjectChanged();
            if (this.ScopeProject != null)
            {
                foreach (TrackEditor trackEditor in this.ScopeProject.SubMember.OfType<TrackEditor>())
                {
                   this.RemoveTrackControl(trackEditor);
                }
            }
        }
        /// <summary>
        /// Added TrackEditor members get a tab and removed ones lose theirs. A null Added or
        /// Removed collection is skipped.
        /// </summary>
        protected override void ScopeProject_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            base.ScopeProject_MemberContentChanged(sender, e);
            if (e.Added != null)
            {
                foreach (TrackEditor trackEditor in e.Added.OfType<TrackEditor>())
                    AddTrackControl(trackEditor);
            }
            if (e.Removed != null)
            {
                foreach (TrackEditor trackEditor in e.Removed.OfType<TrackEditor>())
                    RemoveTrackControl(trackEditor);
            }
        }
        #endregion
    }
}
