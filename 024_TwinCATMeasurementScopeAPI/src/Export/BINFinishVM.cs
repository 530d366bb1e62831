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
            SFDialogFilter = string.Format("Binary data file (*{0})|*{0}", ScopeProject.ScopeExportBinaryExtention);
            Extension = ScopeProject.ScopeExportBinaryExtention;
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ScopeProject.ScopeExportBinaryExtention };
        }
    }
}
