/*
 * Adds image-marker video players to ScopeProjectPanel. Each ImageMarker inside any
 * MarkerContainer of the project gets a docked, non-closable tab hosting a VideoPlayer_WFH, keyed
 * by the marker's Guid. The panel subscribes at two levels: each MarkerContainer's content changes
 * add or remove players, and the project's content changes attach or detach those container
 * handlers. Colour overrides turn the panel's System.Drawing colours into WPF brushes for every
 * player's view model. A player's copy-to-clipboard request is re-raised as Start_CopyToClipboard
 * carrying the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TD.SandDock;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class ScopeProjectPanel
    {
        
        #region fields  
        /// <summary>
        /// Holds the players created by AddVideoPlayer. RemoveVideoPlayer finds one by comparing
        /// GetMarker() with the marker, and the colour overrides walk this list.
        /// </summary>
        List<VideoPlayer_WFH> VideoPlayerPannels = new List<VideoPlayer_WFH>();
        #endregion
        /// <summary>
        /// Creates the player, binds it to the marker, copies the current colours into its view
        /// model and docks it as a tab whose Guid is the marker's Guid, which is how
        /// RemoveVideoPlayer and _Show locate it. It must be paired with RemoveVideoPlayer, which
        /// releases the clipboard and name handlers.
        /// </summary>
        private void AddVideoPlayer(ImageMarker imageMarker) {

            if(SUPPORT_DPIAWARENESSCONTEXT)
                ScopeProjectPanel.SetThreadDpiAwarenessContext(new IntPtr(-2));

            VideoPlayer_WFH videoPlayer_WFH = new VideoPlayer_WFH();

            VideoPlayerPannels.Add(videoPlayer_WFH);
            videoPlayer_WFH.UpdateMarker(ScopeProject, imageMarker);

            // When the view model is null, the player gets no colours and no clipboard handler
            // here, and the colour overrides skip it later as well.
            var GraphSimulationAndReplay_UCVM = videoPlayer_WFH.GetDataContext();

            if (GraphSimulationAndReplay_UCVM != null) {
                GraphSimulationAndReplay_UCVM.StartCopyClipboard += this.Vpvm_StartCopyClipboard;
                // TextColor, InactiveTextColor, HotColor, GridSplitColor and SelectedColor keep
                // their names. ChartBackColor becomes BackColor, NormalColor becomes
                // SplitterColor, and the panel's BackColor becomes TextBoxBackColor; the overrides
                // below use the same mapping. Channels are copied unchanged, so ARGB 255, 30, 30,
                // 30 becomes an opaque dark grey brush.
                GraphSimulationAndReplay_UCVM.TextColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.TextColor.A, this.TextColor.R, this.TextColor.G, this.TextColor.B)
                    );
                GraphSimulationAndReplay_UCVM.InactiveTextColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.InactiveTextColor.A, this.InactiveTextColor.R, this.InactiveTextColor.G, this.InactiveTextColor.B)
                    );
                GraphSimulationAndReplay_UCVM.BackColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(ChartBackColor.A, ChartBackColor.R, ChartBackColor.G, ChartBackColor.B)
                    );
                GraphSimulationAndReplay_UCVM.SplitterColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.NormalColor.A, this.NormalColor.R, this.NormalColor.G, this.NormalColor.B)
                    );
                GraphSimulationAndReplay_UCVM.HotColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.HotColor.A, this.HotColor.R, this.HotColor.G, this.HotColor.B)
                    );
                GraphSimulationAndReplay_UCVM.GridSplitColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.GridSplitColor.A, this.GridSplitColor.R, this.GridSplitColor.G, this.GridSplitColor.B)
                    );
                GraphSimulationAndReplay_UCVM.SelectedColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.SelectedColor.A, this.SelectedColor.R, this.SelectedColor.G, this.SelectedColor.B)
                    );
                GraphSimulationAndReplay_UCVM.TextBoxBackColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(this.BackColor.A, this.BackColor.R, this.BackColor.G, this.BackColor.B)
                    );
            }

            TabbedDocument tabbedDocument = new TabbedDocument(this.sandDockManager, videoPlayer_WFH, imageMarker.Name);
            tabbedDocument.Guid = imageMarker.Guid;
            tabbedDocument.PersistState = true;
            tabbedDocument.AllowClose = false;
            tabbedDocument.Open();
            imageMarker.NameChanged += this.Member_NameChanged;


        }
        /// <summary>
        /// Undoes AddVideoPlayer. The player and the tab are looked up independently, so a partial
        /// setup is still torn down. UpdateMarker(null, null) clears the player's project and
        /// marker before the player leaves the list.
        /// </summary>
        private void RemoveVideoPlayer(ImageMarker imageMarker)
        {
            var dockControl = this.SandDockManager.FindControl(imageMarker.Guid);
            var videoPlayer = VideoPlayerPannels.FirstOrDefault(x => x.GetMarker() == imageMarker);
            var te = videoPlayer?.GetDataContext();

            if (te != null)
            {
                te.StartCopyClipboard -= this.Vpvm_StartCopyClipboard;
            }

            if (videoPlayer != null)
            {                
                videoPlayer.UpdateMarker(null, null);
                VideoPlayerPannels.Remove(videoPlayer);
            }
            if (dockControl != null)
            {
                dockControl.Close();
                dockControl.Dispose();
            }

            imageMarker.NameChanged -= this.Member_NameChanged;
        }


        /// <summary>
        /// Container subscriptions are dropped here, and open player tabs are closed when the
        /// project changes, after the base has written the layout with them still open.
        /// </summary>
        protected override void OnBeforeProjectChanged()
        {
            base.OnBeforeProjectChanged();
            if (this.ScopeProject != null)
            {
                // Only markers directly inside a MarkerContainer are visited, the same scope
                // OnProjectChanged covers.
                foreach (var item in this.ScopeProject.SubMember.OfType<MarkerContainer>())
                {
                    item.MemberContentChanged -= this.MarkerContainer_MemberContentChanged;
                    foreach (var marker in item.SubMember.OfType<ImageMarker>().ToList())
                    {
                        RemoveVideoPlayer(marker);
                    }
                }
            }
        }
        /// <summary>
        /// This override runs before the base call, so all player tabs exist when
        /// base.OnProjectChanged runs. Markers the stored layout contains are added first, and the
        /// rest are collected and added afterwards. Example: a container holding M1 (in the layout)
        /// and M2 (not in it) opens M1, then M2.
        /// </summary>
        protected override void OnProjectChanged() {

            if (this.ScopeProject != null) {
                var stack = new List<ImageMarker>();
                foreach (var item in this.ScopeProject.SubMember.OfType<MarkerContainer>()) {
                    var container = item;
                    // Subscribing before the markers are walked lets later additions and removals
                    // in this container reach MarkerContainer_MemberContentChanged.
                    // OnBeforeProjectChanged removes this subscription again.
                    container.MemberContentChanged += new EventHandler<Measurement.ProjectBase.ContentChangedArgs<Measurement.ProjectBase.MeasurementMemberBase>>(MarkerContainer_MemberContentChanged);
                    foreach (var marker in container.SubMember.OfType<ImageMarker>()) {
                        if (this.ScopeProject.LayoutContainsMember(marker))
                            AddVideoPlayer(marker);
                        else
                            stack.Add(marker);
                    }
                }
                foreach (var videoPlayer in stack) {
                    AddVideoPlayer(videoPlayer);
                }
            }
            base.OnProjectChanged();
        }
        /// <summary>
        /// Each colour override lets the base react first, then builds a fresh brush for every
        /// player whose view model is not null, using the mapping from AddVideoPlayer.
        /// </summary>
        protected internal override void OnTextColorChanged()
        {
            base.OnTextColorChanged();

            // The query is lazy and is run once by the foreach, so it covers the players present
            // at that moment.
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach(var dr in drs)
            {
                dr.TextColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(TextColor.A, TextColor.R, TextColor.G, TextColor.B)
                   );
            }

        }
        protected internal override void OnInactiveTextColorChanged()
        {
            base.OnInactiveTextColorChanged();
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var dr in drs)
            {
                dr.InactiveTextColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(InactiveTextColor.A, InactiveTextColor.R, InactiveTextColor.G, InactiveTextColor.B)
                   );
            }
        }
        /// <summary>
        /// The panel's BackColor feeds TextBoxBackColor; the view model's BackColor follows
        /// ChartBackColor instead.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e) {
            base.OnBackColorChanged(e);
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var dr in drs)
            {
                dr.TextBoxBackColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(this.BackColor.A, this.BackColor.R, this.BackColor.G, this.BackColor.B)
                   );
            }
        }
        protected internal override void OnSelectedColorChanged()
        {
            base.OnSelectedColorChanged();
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var dr in drs)
            {
                dr.SelectedColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(SelectedColor.A, SelectedColor.R, SelectedColor.G, SelectedColor.B)
                   );
            }
        }
        protected internal override void OnGridSplitColorChanged()
        {
            base.OnGridSplitColorChanged();
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var dr in drs)
            {
                dr.GridSplitColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(GridSplitColor.A, GridSplitColor.R, GridSplitColor.G, GridSplitColor.B)
                   );
            }
        }
        protected internal override void OnHotColorChanged()
        {
            base.OnHotColorChanged();
            var chartControls = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var drs in chartControls)
            {
                drs.HotColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(HotColor.A, HotColor.R, HotColor.G, HotColor.B)
                   );
            }
        }
        /// <summary>
        /// NormalColor is delivered as the view model's SplitterColor.
        /// </summary>
        protected internal override void OnNormalColorChanged()
        {
            base.OnNormalColorChanged();
            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach (var dr in drs)
            {
                dr.SplitterColor = new System.Windows.Media.SolidColorBrush(
                   System.Windows.Media.Color.FromArgb(NormalColor.A, NormalColor.R, NormalColor.G, NormalColor.B)
                   );
            }
        }
        protected internal override void OnChartBackColorChanged()
        {
            base.OnChartBackColorChanged();



            var drs = this.VideoPlayerPannels
                .Select((x) => x.GetDataContext())
                .Where(x => x != null);

            foreach(var dr in drs)
            {
                dr.BackColor = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(ChartBackColor.A, ChartBackColor.R, ChartBackColor.G, ChartBackColor.B)
                );
            }

        }

        /// <summary>
        /// New MarkerContainers are subscribed and removed ones unsubscribed. This method creates
        /// no players for markers already inside an added container; only later additions that the
        /// container reports get players.
        /// </summary>
        protected override void ScopeProject_MemberContentChanged(object sender, Measurement.ProjectBase.ContentChangedArgs<Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            base.ScopeProject_MemberContentChanged(sender, e);
            foreach (MarkerContainer item in e.Added.OfType<MarkerContainer>())
            {
                item.MemberContentChanged += this.MarkerContainer_MemberContentChanged;
            }
            foreach (MarkerContainer item in e.Removed.OfType<MarkerContainer>())
            {
                item.MemberContentChanged -= this.MarkerContainer_MemberContentChanged;
            }
        }

        /// <summary>
        /// Adds a player for each ImageMarker the container reports as added and removes the player
        /// of each one reported as removed. Other member types are ignored.
        /// </summary>
        private void MarkerContainer_MemberContentChanged(object sender, Measurement.ProjectBase.ContentChangedArgs<Measurement.ProjectBase.MeasurementMemberBase> e)
        {

            foreach (var add in e.Added.OfType<ImageMarker>()) {
                AddVideoPlayer(add);
            }
            foreach (var remove in e.Removed.OfType<ImageMarker>()) {
                RemoveVideoPlayer(remove);
            }
        }
        /// <summary>
        /// Only VideoPlayerVM senders are forwarded. The event is raised with this panel as sender
        /// and the view model's ImageMarker as argument, and does nothing when there is no
        /// subscriber.
        /// </summary>
        private void Vpvm_StartCopyClipboard(object sender, EventArgs e)
        {
            if (sender is VideoPlayerVM vpvm)
            {
                this.Start_CopyToClipboard?.Invoke(this, vpvm.ImageMarker);
            }
        }

        /// <summary>
        /// occures when a measurement member shoud copied to the clip board.
        /// </summary>
        public event EventHandler<Measurement.ProjectBase.MeasurementMemberBase> Start_CopyToClipboard;

        /// <summary>
        /// Gets/Sets the scopeproject.
        /// </summary>
        public new API.Model.ScopeProject ScopeProject {
            // Returns null when the base holds a project of another type.
            get => base.ScopeProject as API.Model.ScopeProject;
            set => base.ScopeProject = value;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public ScopeProjectPanel() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project"></param>
        public ScopeProjectPanel(TwinCAT.Measurement.Scope.API.Model.ScopeProject project, Scope2.Communications.GraphicLibrary graphicLibrary = Scope2.Communications.GraphicLibrary.GDI, Action<Exception> DXMemoryError = null)
            :base (project, graphicLibrary,DXMemoryError)
        { }

        /// <summary>
        /// Open/Shows the marker.
        /// </summary>
        /// <param name="imageMarker"></param>
        public void Show(ImageMarker imageMarker)
        {
            // Errors from _Show go to the marker's own Errorhandler instead of being thrown; if
            // the marker is null, they are dropped.
            try
            {
               _Show(imageMarker);
            }
            catch (Exception ex)
            {
                imageMarker?.Errorhandler(ex);
            }
        }
    }
}
