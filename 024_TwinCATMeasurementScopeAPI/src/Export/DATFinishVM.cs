namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;

    /// <summary>
    /// Finish page of a DAT export: the file the export writes and the chosen settings.
    /// </summary>
    public class DATFinishVM : FinishVM
    {
        public DATFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            SFDialogFilter = string.Format(Properties.Resource.DATFinishVM_DATFinishVM_DAT_data_file____0______0_, ScopeProject.ScopeExportDatExtention);
            Extension = ScopeProject.ScopeExportDatExtention;
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ScopeProject.ScopeExportDatExtention };
        }
    }
}
