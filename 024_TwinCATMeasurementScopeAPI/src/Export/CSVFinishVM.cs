namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;

    /// <summary>
    /// Finish page of a CSV export: the file the export writes and the chosen settings.
    /// </summary>
    public class CSVFinishVM : FinishVM
    {
        public CSVFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            SFDialogFilter = string.Format(Properties.Resource.CSVFinishVM_CSVFinishVM_Scope_data_file____0______0_, ScopeProject.ScopeExportCSVExtention);
            Extension = ScopeProject.ScopeExportCSVExtention;
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ScopeProject.ScopeExportCSVExtention, ScopeProject.ScopeExportTXTExtention };
        }
    }
}
