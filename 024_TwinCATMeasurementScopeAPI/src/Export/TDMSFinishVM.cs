/*
 * Summary view for the TDMS export. It keeps the base scale-values line and appends the TDMS
 * settings below it when the configuration carries TDMSProperties; otherwise only the base entries
 * are shown.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;
    using System;

    public class TDMSFinishVM : FinishVM
    {
        public TDMSFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) : base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            SFDialogFilter = string.Format(Properties.Resource.TDMSFinishVM_TDMSFinishVM_TDMS_data_file____0______0_, ScopeProject.ScopeExportTdmsExtension);
            Extension = ScopeProject.ScopeExportTdmsExtension;
        }

        public override void RefreshCurrentView(ExportConfiguration exportKonfig)
        {
            // An exception in the base refresh or in the steps here is dropped, leaving the
            // entries added so far.
            try
            {
                base.RefreshCurrentView(exportKonfig);
                TDMSProperties tDMSProperties = exportKonfig.Format_Properties as TDMSProperties;
                if (tDMSProperties != null)
                {
                    // Author and Title appear only when non-empty. Each becomes a parent node with
                    // its value as the single child, because a string second argument selects the
                    // params overload.
                    if (!string.IsNullOrEmpty(tDMSProperties.Author))
                    {
                        AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_Author, tDMSProperties.Author);
                    }
                    if (!string.IsNullOrEmpty(tDMSProperties.Title))
                    {
                        AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_Title, tDMSProperties.Title);
                    }
                    // Group by and File per are shown the same way, as parent nodes holding the
                    // name of the enum value.
                    AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_Group_by, new string[]
                    {
                            tDMSProperties.GroupBy.ToString()
                    });
                    AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_File_per, new string[]
                    {
                            tDMSProperties.FilePer.ToString()
                    });
                    // Each flag becomes one line of the form "label: True" or "label: False".
                    AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_All_timelines, tDMSProperties.AllTimeLines);
                    AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_Include_Min_Max, tDMSProperties.IncludeMinMax);
                    AddScrollData(Properties.Resource.TDMSFinishVM_RefreshCurrentView_Export_time, tDMSProperties.IncludeActualTime);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new string[] { ".tdms" };
        }
    }
}
