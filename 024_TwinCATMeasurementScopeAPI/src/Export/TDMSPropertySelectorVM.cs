namespace TwinCAT.Measurement.Scope.API.Export
{
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// TDMS page of the export wizard: author, title, grouping and the optional columns of the
    /// file, edited on the given properties.
    /// </summary>
    public class TDMSPropertySelectorVM : FormatPropertySelectorVM
    {
        private readonly TDMSProperties properties;

        public TDMSPropertySelectorVM(TDMSProperties properties) : base("TDMS Properties")
        {
            this.functionality = 6;
            // Without properties, a new TDMSProperties is edited, so the page never works on null.
            this.properties = properties ?? new TDMSProperties();
            // ScaledValues is copied only here, and it is written back only when Properties is
            // read.
            this.ScaledValues = this.properties.ScaleValues;
        }

        public override FormatProperties Properties
        {
            get
            {
                // Reading Properties is what stores the edited ScaledValues, so read it before
                // saving the properties.
                this.properties.ScaleValues = this.ScaledValues;
                return this.properties;
            }
        }

        public override ExportFormat Format => ExportFormat.TDMS;

        /// <summary>
        /// Each setter writes straight into the shared properties and marks changes even when the
        /// value is the same.
        /// </summary>
        public string Author { get { return properties.Author; } set { properties.Author = value; Changed(nameof(Author)); } }
        public string Title { get { return properties.Title; } set { properties.Title = value; Changed(nameof(Title)); } }
        public TDMSGroupBY GroupBy { get { return properties.GroupBy; } set { properties.GroupBy = value; Changed(nameof(GroupBy)); } }
        public TDMSGroupBY FilePer { get { return properties.FilePer; } set { properties.FilePer = value; Changed(nameof(FilePer)); } }
        public bool AllTimeLines { get { return properties.AllTimeLines; } set { properties.AllTimeLines = value; Changed(nameof(AllTimeLines)); } }
        public bool IncludeMinMax { get { return properties.IncludeMinMax; } set { properties.IncludeMinMax = value; Changed(nameof(IncludeMinMax)); } }
        public bool IncludeActualTime { get { return properties.IncludeActualTime; } set { properties.IncludeActualTime = value; Changed(nameof(IncludeActualTime)); } }

        private void Changed(string name)
        {
            // HasChanges is set before the event, so handlers already see it true.
            this.HasChanges = true;
            this.RaisePropertyChanged(name);
        }
    }
}
