namespace TwinCAT.Measurement.Scope.API.Export
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// SVDX page of the export wizard, shown when images take part: for each selected image
    /// marker, whether its images are saved with every sample (included) or only once (excluded).
    /// </summary>
    public class SVDXPropertySelectorVM : FormatPropertySelectorVM
    {
        private readonly ScopeProject project;
        private readonly ExportConfiguration config;
        private readonly SVDProperties properties;

        public SVDXPropertySelectorVM(ScopeProject Project, ExportConfiguration Config, SVDProperties Properties) : base("SVDX Properties")
        {
            this.functionality = 7;
            this.project = Project;
            this.config = Config;
            this.properties = Properties ?? new SVDProperties();
            this.RefreshPage();
        }

        public override FormatProperties Properties => this.properties;

        public override ExportFormat Format => ExportFormat.SVD;

        /// <summary>The names of the images taking part in the export.</summary>
        public ObservableCollection<string> Images { get; } = new ObservableCollection<string>();

        /// <summary>Saves the image's pictures with every sample (true) or only once.</summary>
        public void SetIncluded(string image, bool included)
        {
            this.properties.IncludedImages.Remove(image);
            this.properties.ExcludedImages.Remove(image);
            (included ? this.properties.IncludedImages : this.properties.ExcludedImages).Add(image);
            this.HasChanges = true;
        }

        public void OnSelectedImagesChanged(object sender, EventList<ImageMarker>.TCollection_Changed_EventArgs<ImageMarker> e)
        {
            this.RefreshPage();
        }

        /// <summary>
        /// Lists the images of the export again; images no longer taking part leave the lists.
        /// </summary>
        public void RefreshPage()
        {
            var images = (this.config.IncludeAllImages ? this.project.GetMarkerContainer(false)?.SubMember.OfType<ImageMarker>().ToList() ?? new System.Collections.Generic.List<ImageMarker>() : this.config.Images).Select(x => x.Name).ToList();
            this.properties.IncludedImages.RemoveAll(x => !images.Contains(x));
            this.properties.ExcludedImages.RemoveAll(x => !images.Contains(x));
            this.Images.Clear();
            foreach (string name in images)
                this.Images.Add(name);
        }
    }
}
