namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// The kinds of the export wizard's pages (a page's Functionality), each shown by its view.
    /// </summary>
    public enum WizardFunction
    {
        FormatSelector = 0,
        MemberSelector = 1,
        TimeSelector = 2,
        CSVPropertySelector = 3,
        BINPropertySelector = 4,
        DATPropertySelector = 5,
        TDMSPropertySelector = 6,
        SVDXPropertySelector = 7,
        CustomHeader = 8,
        Finish = 9,
        DBSelector = 10,
        DBCreateNewTables = 11,
        DBMapToExistingTables = 12,
        DBTypeSelection = 13,
        DBCSVFinish = 14,
        DBSQLFinish = 15,
        CSVOptions = 16,
        DBCSVConfigFinish = 17,
        DBSQLConfigFinish = 18
    }
}
