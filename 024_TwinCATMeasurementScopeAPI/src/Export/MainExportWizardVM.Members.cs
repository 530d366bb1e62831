namespace TwinCAT.Measurement.Scope.API.Export
{
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// The state of the export wizard that MainExportWizardVM.cs reads: the remembered settings,
    /// each format's properties, and the positions of the pages (shifted down by one when a
    /// reusable configuration drops the time page).
    /// </summary>
    public partial class MainExportWizardVM
    {
        /// <summary>Finish pages of a database export (values of the pages' Functionality).</summary>
        private const int DBCSVFinish = 14;
        private const int DBSQLFinish = 15;
        private const int DBCSVConfigFinish = 17;
        private const int DBSQLConfigFinish = 18;

        /// <summary>File extensions the export can produce.</summary>
        public static readonly string[] ExportExtensions;

        private ExporterSettings _settings;
        private readonly ScopeProject _Project;
        private bool customCSVHeader;
        private bool customBINHeader;
        private bool _CreateReusableConfiguration;
        private bool useDefaultSelectedChannels;
        private bool useDefaultSelectedImages;
        private CSVProperties csvProperties;
        private TDMSProperties tdmsProperties;
        private DATProperties datProperties;
        private BINProperties binProperties;
        private SVDProperties svdProperties;
        private DataBaseProperties dbProperties;
        private ExportConfiguration exportKonfig;

        /// <summary>Whether the finish page must name a file (false only for a reusable configuration that allows none).</summary>
        private bool NeedFilePath { get; set; }

        private int CustomCSVHeaderIndex { get; set; }
        private int CustomBINHeaderIndex { get; set; }
        private int FixedPageCount { get; set; }
        private int TDMSDATFinishIndex { get; set; }
        private int CSVOptionIndex { get; set; }
        private int CSVPropertyIndex { get; set; }
        private int BINPropertyIndex { get; set; }
        private int DBSQLTableIndex { get; set; }
        private int DBSQLFinishIndex { get; set; }
        private int DBPropertyIndex { get; set; }
    }
}
