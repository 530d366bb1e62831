namespace TwinCAT.Measurement.Scope.API.Export
{
    using TwinCAT.Ads;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// SQL database page of the export wizard: the database server (AMS NetId), the database
    /// configured on it and whether new tables are created or existing ones are written.
    /// Ready once a server is named.
    /// </summary>
    public class DBPropertySelectorVM : UserControlViewModelBase
    {
        public DBPropertySelectorVM(DataBaseProperties Properties) : base("Database Properties")
        {
            this.functionality = 10;
            this.DBProperties = Properties ?? new DataBaseProperties();
            this.CanNext = true;
            this.IsReady = this.DBProperties.AmsNetId != null;
        }

        public DataBaseProperties DBProperties { get; private set; }

        public AmsNetId AmsNetId
        {
            get { return this.DBProperties.AmsNetId; }
            set { this.DBProperties.AmsNetId = value; this.IsReady = value != null; this.Changed(nameof(this.AmsNetId)); }
        }

        public uint DataBaseID
        {
            get { return this.DBProperties.DataBaseID; }
            set { this.DBProperties.DataBaseID = value; this.Changed(nameof(this.DataBaseID)); }
        }

        /// <summary>New tables (true) or mapping onto existing tables.</summary>
        public bool NewTableConfiguration
        {
            get { return this.DBProperties.CreateTables; }
            set { this.DBProperties.CreateTables = value; this.Changed(nameof(this.NewTableConfiguration)); }
        }

        private void Changed(string name)
        {
            this.HasChanges = true;
            this.RaisePropertyChanged(name);
            // The wizard drops the pages built on the old settings.
            this.RaisePropertyChanged(nameof(this.HasChanges));
        }
    }
}
