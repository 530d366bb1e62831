namespace TwinCAT.Measurement.Scope.API.Export
{
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.WizardBase;

    /// <summary>
    /// Database page of the export wizard: CSV tables written by the database server, or tables
    /// of a database the server is configured for (SQL). One of the two is always chosen.
    /// </summary>
    public class DBSelectTypeVM : UserControlViewModelBase
    {
        private bool csvSelected = true;

        public DBSelectTypeVM(ScopeProject Project) : base("Database")
        {
            this.functionality = 13;
            this.Project = Project;
            this.CanNext = true;
            this.IsReady = true;
        }

        public ScopeProject Project { get; private set; }

        public bool CSVSelected
        {
            get { return this.csvSelected; }
            set
            {
                if (this.csvSelected != value)
                {
                    this.csvSelected = value;
                    this.HasChanges = true;
                    this.RaisePropertyChanged(nameof(this.CSVSelected));
                    this.RaisePropertyChanged(nameof(this.SQLSelected));
                }
            }
        }

        public bool SQLSelected
        {
            get { return !this.csvSelected; }
            set { this.CSVSelected = !value; }
        }
    }
}
