using TwinCAT.Ads;

namespace TwinCAT.Measurement.Export.Utilities
{
    public class SqlSinkConfiguration : SinkConfiguration
    {
        /// <summary>The target of the database server.</summary>
        public AmsNetId NetID { get; set; }
        /// <summary>The id of the database in the server's configuration.</summary>
        public uint DBID { get; set; }
        /// <summary>The table; empty means the source's name.</summary>
        public string TableName { get; set; }
        public TableMode Mode { get; set; } = TableMode.Create;
        /// <summary>Adds a first column "Time" with the time stamp.</summary>
        public bool IncludeTime { get; set; }

        public override ISink CreateSink()
        {
            return new SqlSink(this);
        }
    }
}
