/*
 * Summary view for the scope data file export. It sets the dialog filter, extension and heading
 * after the base setup, and replaces the base property tree with at most one image entry.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;
    using System;

    public class SVDFinishVM : FinishVM
    {
        public SVDFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            SFDialogFilter = string.Format(Properties.Resource.SVDFinishVM_SVDFinishVM_Scope_data_file____0______0_, ScopeProject.ScopeExtendedDataFileExtention);
            Extension = ScopeProject.ScopeExtendedDataFileExtention;
            // Replaces the heading that the base constructor built from the format.
            Heading = "Selected SVDX-Configuration";
        }

        public override void RefreshCurrentView(ExportConfiguration exportKonfig)
        {
            try
            {
                base.RefreshCurrentView(exportKonfig);
                PropertyTreeVM.DataList.Clear();
                SVDProperties sVDProperties = exportKonfig.Format_Properties as SVDProperties;
                // The image entry needs SVD properties and either all images or some images
                // selected. Included images take precedence over excluded ones, and when neither
                // list is filled nothing is shown.
                if (sVDProperties != null && (exportKonfig.IncludeAllImages || exportKonfig.Images.Count > 0))
                {
                    if (sVDProperties.IncludedImages.Count > 0)
                    {
                        AddScrollData("Include Images");
                    }
                    else if (sVDProperties.ExcludedImages.Count > 0)
                    {
                        AddScrollData("Exclude Images");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Allowed only when no reusable configuration is being created; otherwise
        /// GetPossibleExtensions returns ".xml".
        /// </summary>
        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ".svdx" };
        }
    }
}
