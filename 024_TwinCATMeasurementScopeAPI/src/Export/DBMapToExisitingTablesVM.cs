namespace TwinCAT.Measurement.Scope.API.Export
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Page of the export wizard that maps the exported channels onto the columns of existing
    /// tables of the database. Ready when there is a table and each column names an exported
    /// channel.
    /// </summary>
    public class DBMapToExisitingTablesVM : UserControlViewModelBase
    {
        private readonly ScopeProject project;
        private List<Channel> channels;

        public DBMapToExisitingTablesVM(ScopeProject Project, List<Channel> Channels, AmsNetId AmsNetId, uint DataBaseID, List<DataBaseTableDefinition> Tables) : base("Map Tables")
        {
            this.functionality = 12;
            this.project = Project;
            this.CanNext = true;
            this.RefreshCurrentView(AmsNetId, DataBaseID, Channels, Tables);
        }

        public AmsNetId AmsNetId { get; private set; }

        public uint DataBaseID { get; private set; }

        public List<DataBaseTableDefinition> Tables { get; private set; }

        /// <summary>Maps a column onto a channel (its name).</summary>
        public void Map(DataBaseColumnDefintion Column, Channel Channel)
        {
            Column.ChannelName = Channel?.Name;
            this.HasChanges = true;
            this.UpdateReady();
        }

        public void RefreshCurrentView(AmsNetId AmsNetId, uint DataBaseID, List<Channel> Channels, List<DataBaseTableDefinition> Tables)
        {
            this.AmsNetId = AmsNetId;
            this.DataBaseID = DataBaseID;
            this.channels = Channels ?? new List<Channel>();
            this.Tables = Tables ?? new List<DataBaseTableDefinition>();
            this.UpdateReady();
            this.RaisePropertyChanged(string.Empty);
        }

        private void UpdateReady()
        {
            this.IsReady = this.Tables.Count > 0 && this.Tables.All(t => t.Columns.Count > 0
                && t.Columns.All(c => this.channels.Any(x => x.Name == c.ChannelName)));
        }
    }
}
