// Stand-in for the reporting library (TwinCAT.Reporting.*) that the scope hands its comments,
// report settings and report triggers to: the table payload of a report, the manual report
// configuration kept in a project, and the client of the reporting service with the reports it
// offers (a dictionary of report names to their data keys, empty until reports are added to it).
using System.Collections.Generic;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Reporting.Communications.Payloads
{
    /// <summary>
    /// The columns of a table: header texts, data type names and one value list per column.
    /// </summary>
    public class TableValue
    {
        public List<string> Header { get; set; } = new List<string>();

        public List<string> DataTypes { get; set; } = new List<string>();

        public List<List<object>> Values { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// A named table of a report.
    /// </summary>
    public class Table
    {
        public Table(string name)
        {
            Name = name;
            Title = name;
        }

        public string Name { get; set; }

        public string Title { get; set; }

        public TableValue Value { get; set; } = new TableValue();

        /// <summary>
        /// Whether the rows are in ascending order of the first column.
        /// </summary>
        public bool IsAsc { get; set; }
    }
}

namespace TwinCAT.Reporting.Wizards.Base.Model
{
    /// <summary>
    /// The settings of a report that is made by hand, kept as a member of a project and saved in
    /// a file with the configuration's suffix.
    /// </summary>
    public class ManualReportConfiguration : MeasurementMemberBase
    {
        private string suffix = ".rptconfig";

        public ManualReportConfiguration()
        {
        }

        public ManualReportConfiguration(ManualReportConfiguration config)
            : base(config)
        {
            Suffix = config.Suffix;
        }

        public string Suffix
        {
            get { return suffix; }
            set
            {
                if (suffix != value)
                {
                    suffix = value;
                    RaisePropertyChanged(nameof(Suffix), true);
                }
            }
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is ManualReportConfiguration source)
            {
                Suffix = source.Suffix;
            }
        }
    }
}

namespace TwinCAT.Reporting.Client
{
    /// <summary>
    /// The client of the reporting service, one for the process.
    /// </summary>
    public class ReportingMultiClient
    {
        private static readonly ReportingMultiClient instance = new ReportingMultiClient();

        private readonly Dictionary<string, List<string>> reports = new Dictionary<string, List<string>>();

        public static ReportingMultiClient GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The reports that the service offers, each with the data keys it takes.
        /// </summary>
        public Dictionary<string, List<string>> RequestAvailableReportsDict()
        {
            return reports;
        }
    }
}
