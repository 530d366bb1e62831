/*
 * Summary view for an export written to a directory rather than to one file. The file name is the
 * configured path's name without its extension, and the property tree is left empty.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    public class JPEGFinish : FinishVM
    {
        public JPEGFinish(ExportConfiguration exportConfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(exportConfig, CreateReusableConfiguration, NeedFilePath)
        {
            IsDirectoryFormat = true;
        }

        public override void RefreshCurrentView(ExportConfiguration exportKonfig)
        {
            base.RefreshCurrentView(exportKonfig);
            PropertyTreeVM.DataList.Clear();
        }

        protected override string[] _GetPossibleExtensions()
        {
            // Every name ends with the empty string, so ValidateFileName never appends anything.
            return new string[] { "" };
        }

        protected override void RefreshFileName(string[] PossibleExtensions)
        {
            FileName = System.IO.Path.GetFileNameWithoutExtension(exportconfig.FilePath);
            IgnoreWarning = false;
        }
    }
}
