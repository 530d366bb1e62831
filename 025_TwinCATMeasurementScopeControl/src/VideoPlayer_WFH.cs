/*
 * Wraps the WPF VideoPlayer in a Windows Forms user control through the ElementHost set up in the
 * designer part, and gives Forms code access to its view model. UpdateMarker creates a
 * VideoPlayerVM on first use. Until that happens, or until something else sets a VideoPlayerVM as
 * the DataContext, both getters return null.
 */
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class VideoPlayer_WFH : UserControl
    {
        public VideoPlayer_WFH()
        {
            InitializeComponent();
        }

        internal void UpdateMarker(ScopeProject scopeProject, ImageMarker imageMarker)
        {
            if
            (
                this.videoPlayer.DataContext == null
            )
            {
                // The first call installs the view model, and later calls reuse the same instance.
                this.videoPlayer.DataContext = new VideoPlayerVM();
            }           
            
            // The as-cast yields null if the DataContext holds some other type, and then both
            // values are dropped without error.
            VideoPlayerVM vm = this.videoPlayer.DataContext as VideoPlayerVM;
            if (vm != null)
            {
                vm.ImageMarker = imageMarker;
                vm.ScopeProject = scopeProject;
            }    
        }

        public VideoPlayerVM GetDataContext()
        {
            if (
                this.videoPlayer != null
            )
            {
                // Returns null rather than throwing when the DataContext is missing or is not a
                // VideoPlayerVM.
                var vm = this.videoPlayer.DataContext as VideoPlayerVM;
                if (
                    vm != null
                 )
                {
                    return vm;
                }
            }
            return null;
        }

        internal ImageMarker GetMarker()
        {
            if (
                this.videoPlayer != null
                && this.videoPlayer.DataContext != null
            )
            {
                var vm = this.videoPlayer.DataContext as VideoPlayerVM;
                if (
                    vm != null
                 )
                {
                    // Null here can also mean that a view model exists but no marker has been set
                    // on it yet.
                    return vm.ImageMarker;
                }
            }
            return null;
        }

    }
}
