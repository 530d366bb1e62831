namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;

    /// <summary>
    /// Finish page of a BIN export: the file the export writes and the chosen settings.
    /// </summary>
    public class BINFinishVM : FinishVM
    {
        public BINFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            SFDialogFilter = string.Format(Properties.Resource.BINFinishVM_BINFinishVM_Binary_data_file____0______0_, ScopeProject.ScopeExportBinaryExtention);
            Extension = ScopeProject.ScopeExportBinaryExtention;
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ScopeProject.ScopeExportBinaryExtention };
        }
    }
}
