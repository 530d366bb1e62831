/*
 * Builds a summary view of an ExportConfiguration, showing its target path, selected channels and
 * images, time range and format settings. The constructor sets the flags and creates the two
 * lists, then calls the virtual RefreshCurrentView. That call splits the configured path into
 * FileName and FilePath, fills the member list, formats the start and end times, adjusts the
 * extension through RefreshFileName and rebuilds the property tree through RefreshPropertyTree.
 * Subclasses supply the allowed extensions and add format-specific entries to the tree with the
 * AddScrollData overloads. CreateReusableConfiguration switches the extension, dialog filter and
 * allowed extensions to XML.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using Model;
    using Scope2.Communications;
    using Scope2.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using TwinCAT.Measurement.Extensibility.Interop;
    using TwinCAT.Measurement.WizardBase;

    public abstract class FinishVM : UserControlViewModelBase
    {
        /// <summary>
        /// Set by each RefreshCurrentView call. JPEGFinish rebuilds its file name from it, and
        /// WriteError reads its project.
        /// </summary>
        protected ExportConfiguration exportconfig;
        private bool _NeedFilePath;
        private bool _IsDirectoryFormat;
        private bool _CreateReusableConfiguration;
        private ExportFormat format;
        private string exportEndTime;
        private string exportStartTime;
        private bool ignoreWarning;
        private string filePath;
        private string fileName;
        private ICommand btnBrowse;
        private string sfDialogFilter;
        private string ReusableConfigurationFilter;
        private string extension;
        private string scaledValues;
        private string heading;

        protected abstract string[] _GetPossibleExtensions();

        public FinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath) :
            base(Properties.Resource.FinishVM_FinishVM_Finish)
        {
            // Both flags are set before RefreshCurrentView runs, because GetPossibleExtensions
            // reads CreateReusableConfiguration while the file name is adjusted.
            this.CreateReusableConfiguration = CreateReusableConfiguration;
            this.NeedFilePath = NeedFilePath;
            functionality = 9;
            format = exportKonfig.Format;
            // Both lists must exist before RefreshCurrentView, which clears and fills their
            // DataList collections.
            SelectedMemberVM = new ListScrollControlVM();
            PropertyTreeVM = new ListScrollControlVM();
            // RefreshCurrentView is virtual, so a subclass override runs here, before that
            // subclass's own constructor body has set values such as SFDialogFilter or Extension.
            RefreshCurrentView(exportKonfig);
            // Set after the refresh, so a subclass constructor that assigns Heading afterwards, as
            // SVDFinishVM does, replaces this text.
            Heading = string.Format(Properties.Resource.FinishVM_FinishVM_Selected__0__Configuration, exportKonfig.Format);
            InformationText = Properties.Resource.Export_Wizard_Finish_Information;
        }

        public bool NeedFilePath
        {
            get { return _NeedFilePath; }
            set
            {
                if (_NeedFilePath == value)
                    return;

                _NeedFilePath = value;
                NeedFilePathChanged();
            }
        }

        void NeedFilePathChanged()
        {
            RaisePropertyChanged(nameof(NeedFilePath));
        }

        public bool IsDirectoryFormat
        {
            get { return _IsDirectoryFormat; }
            set
            {
                if (_IsDirectoryFormat == value)
                    return;

                _IsDirectoryFormat = value;
                IsDirectoryFormatChanged();
            }
        }

        void IsDirectoryFormatChanged()
        {
            RaisePropertyChanged(nameof(IsDirectoryFormat));
        }

        /// <summary>
        /// Raises no change notification. While true, Extension returns ".xml", SFDialogFilter
        /// returns the reusable-configuration filter, and GetPossibleExtensions allows only ".xml".
        /// </summary>
        public bool CreateReusableConfiguration
        {
            get { return _CreateReusableConfiguration; }
            set
            {
                if (value == _CreateReusableConfiguration)
                    return;

                _CreateReusableConfiguration = value;
            }
        }

        public ExportFormat Format
        {
            get { return format; }
            set
            {
                if (format == value)
                    return;

                format = value;
                RaisePropertyChanged(nameof(Format));
            }
        }

        public string ExportEndTime
        {
            get { return exportEndTime; }
            set
            {
                if (exportEndTime == value)
                    return;

                exportEndTime = value;
                RaisePropertyChanged(nameof(ExportEndTime));
            }
        }

        public string ExportStartTime
        {
            get { return exportStartTime; }
            set
            {
                if (exportStartTime == value)
                    return;

                exportStartTime = value;
                RaisePropertyChanged(nameof(ExportStartTime));
            }
        }

        private ListScrollControlVM selectedMemberVM;
        private ListScrollControlVM propertyTreeVM;
        
        public ListScrollControlVM SelectedMemberVM
        {
            get { return selectedMemberVM; }
            set
            {
                if (selectedMemberVM == value)
                    return;

                selectedMemberVM = value;
                RaisePropertyChanged(nameof(SelectedMemberVM));
            }
        }

        public ListScrollControlVM PropertyTreeVM
        {
            get { return propertyTreeVM; }
            set
            {
                if (propertyTreeVM == value)
                    return;

                propertyTreeVM = value;
                RaisePropertyChanged(nameof(PropertyTreeVM));
            }
        }

        public bool IgnoreWarning
        {
            get { return ignoreWarning; }
            set
            {
                if (ignoreWarning == value)
                    return;

                ignoreWarning = value;
                RaisePropertyChanged(nameof(IgnoreWarning));
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath == value)
                    return;

                filePath = value;
                // Changing the folder or the name clears IgnoreWarning, so a warning accepted for
                // one target must be accepted again for the new one.
                IgnoreWarning = false;
                RaisePropertyChanged(nameof(FilePath));
            }
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                if (fileName == value)
                    return;

                fileName = value;
                IgnoreWarning = false;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        public string FullPath
        {
            // For example, FilePath "C:\exp" and FileName "run.tdms" give "C:\exp\run.tdms". Both
            // parts must be non-null, because Path.Combine throws on null.
            get { return System.IO.Path.Combine(FilePath, FileName); }
        }

        public ICommand BtnBrowse
        {
            get { return btnBrowse; }
            set
            {
                if (btnBrowse == value)
                    return;

                btnBrowse = value;
            }
        }

        public string SFDialogFilter
        {
            // The setter stores only the format filter and compares against it, while the getter
            // may return the other filter.
            get { return CreateReusableConfiguration ? ReusableConfigurationFilter : sfDialogFilter; }
            set
            {
                if (sfDialogFilter == value)
                    return;

                sfDialogFilter = value;
                RaisePropertyChanged(nameof(SFDialogFilter));
            }
        }

        public string Extension
        {
            // As with SFDialogFilter, the stored value is returned only when no reusable
            // configuration is being created.
            get { return CreateReusableConfiguration ? ".xml" : extension; }
            set
            {
                if (extension == value)
                    return;

                extension = value;
                RaisePropertyChanged(nameof(Extension));
            }
        }

        public string ScaledValues
        {
            get { return scaledValues; }
            set
            {
                if (scaledValues == value)
                    return;

                scaledValues = value;
                RaisePropertyChanged(nameof(ScaledValues));
            }
        }

        public string Heading
        {
            get { return heading; }
            set
            {
                if (heading == value)
                    return;

                heading = value;
                RaisePropertyChanged(nameof(Heading));
            }
        }

        protected string BoolToString(bool value)
        {
            if (value)
                return "True";
            return "False";
        }

        /// <summary>
        /// Builds one "Header" node with a localized child for each HeaderKonfig flag set in
        /// config. The flags are tested separately, in a fixed order, so Name | Unit yields two
        /// children: Name first, then Unit.
        /// </summary>
        protected void AddScrollData(HeaderKonfig config)
        {
            List<string> headerNames = new List<string>();
            if ((config & HeaderKonfig.Name) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Name);
            if ((config & HeaderKonfig.SymbolComment) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Comment);
            if ((config & HeaderKonfig.DataType) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Data_type);
            if ((config & HeaderKonfig.SampleTime) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Sampletime);
            if ((config & HeaderKonfig.VariableSize) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Variable_size);
            if ((config & HeaderKonfig.SymbolBased) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Symbolbased);
            if ((config & HeaderKonfig.IndexGroup) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Index_Group);
            if ((config & HeaderKonfig.IndexOffset) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Index_Offset);
            if ((config & HeaderKonfig.SymbolName) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Symbolname);
            if ((config & HeaderKonfig.NetID) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_AmsNetID);
            if ((config & HeaderKonfig.Port) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Port);
            if ((config & HeaderKonfig.Offset) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Offset);
            if ((config & HeaderKonfig.ScaleFactor) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Scalefactor);
            if ((config & HeaderKonfig.BitMask) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_BitMask);
            if ((config & HeaderKonfig.Unit) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Unit);
            if ((config & HeaderKonfig.UnitScaleFactor) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Unit_Scalefactor);
            if ((config & HeaderKonfig.UnitOffset) != 0)
                headerNames.Add(Properties.Resource.FinishVM_AddScrollData_Unit_Offset);

            // The node is added even when no flag is set, in which case it has no children.
            AddScrollData(Properties.Resource.FinishVM_AddScrollData_Header, headerNames.ToArray());
        }

        /// <summary>
        /// Adds a top-level leaf without children.
        /// </summary>
        protected void AddScrollData(string data)
        {
            PropertyTreeVM.DataList.Add(new ScrollData<string>(data));
        }

        /// <summary>
        /// Adds a parent node with one leaf per child string. With no child strings, the node has
        /// no children. A single string passed as the second argument binds here, not to the bool
        /// overload.
        /// </summary>
        protected void AddScrollData(string parentdata, params string[] childdata)
        {
            ScrollData<string> mainData = new ScrollData<string>(parentdata);
            foreach (string text in childdata)
            {
                mainData.Children.Add(new ScrollData<string>(text));
            }
            PropertyTreeVM.DataList.Add(mainData);
        }

        /// <summary>
        /// Shows a flag as one line, for example "Scale values: True".
        /// </summary>
        protected void AddScrollData(string categoryname, bool value)
        {
            AddScrollData(categoryname + ": " + BoolToString(value));
        }

        /// <summary>
        /// Builds a "Tables" node with one child per table definition. Each column maps to its
        /// channel when one matches by name; otherwise it is shown as plain text.
        /// </summary>
        protected void AddScrollData(List<DataBaseTableDefinition> TableDefintion, List<Channel> Channels)
        {
            ScrollData<string> Tables = new ScrollData<string>("Tables");
            foreach (DataBaseTableDefinition tableDefintion in TableDefintion)
            {
                MapTableScrollData tabledata = new MapTableScrollData(tableDefintion);
                foreach (DataBaseColumnDefintion column in tableDefintion.Columns)
                {
                    // The name match is exact and case-sensitive. When several channels share a
                    // name, the first one wins.
                    Channel channel = Channels.FirstOrDefault(x=>x.Name == column.ChannelName);
                    // A column named "TimeStamp" with no channel of that name is shown as a
                    // timestamp mapping. Any other unmatched column is shown by its channel name.
                    if (channel == null && column.ChannelName == "TimeStamp")
                    {
                        tabledata.Children.Add(new ScrollData<string>(column.Title + " => TimeStamp"));
                    }
                    else if (channel == null)
                    {
                        tabledata.Children.Add(new ScrollData<string>(column.Title + " => " + column.ChannelName));
                    }
                    else
                    {
                        int index = column.Index;
                        // Direction is parsed case-insensitively. A text that names no DataUsage
                        // member makes Enum.Parse throw, and the exception leaves this method.
                        DataUsage usage = (DataUsage)Enum.Parse(typeof(DataUsage), column.Direction, true);
                        Scope2DataType type = channel.GetDataType(usage);
                        MapColumnScrollData columndata = new MapColumnScrollData(column, type)
                        {
                            MapedChannel = channel,
                            Index = index, 
                            Direction = usage
                        };
                        tabledata.Children.Add(columndata);
                    }
                }
                Tables.Children.Add(tabledata);

            }
            // The Tables node is added even when there are no table definitions.
            PropertyTreeVM.DataList.Add(Tables);
        }


        /// <summary>
        /// Persists nothing; this only marks the page as having no pending changes.
        /// </summary>
        protected override void SaveCurrentState()
        {
            HasChanges = false;
        }

        public virtual void RefreshCurrentView(ExportConfiguration exportKonfig)
        {
            // An exception from any step below is caught and dropped, so the remaining steps are
            // skipped and the view keeps what was filled before the failure.
            try
            {
                exportconfig = exportKonfig;
                // For example, "C:\exp\run.csv" gives FileName "run.csv" and FilePath "C:\exp".
                FileName = System.IO.Path.GetFileName(exportKonfig.FilePath);
                FilePath = System.IO.Path.GetDirectoryName(exportKonfig.FilePath);

                // Only the member list is cleared here. The property tree is cleared by
                // RefreshPropertyTree or by subclass overrides. Channels are listed first, then
                // images.
                SelectedMemberVM.DataList.Clear();
                foreach (Channel current in exportKonfig.Channels)
                {
                    SelectedMemberVM.DataList.Add(new ChannelScrollData(current));
                }
                foreach (ImageMarker item in exportKonfig.Images)
                {
                    SelectedMemberVM.DataList.Add(new ImageScrollData(item));
                }
                // A time of 0 is shown as "-" instead of being converted to a date.
                if (exportKonfig.ExportStartTime == 0L)
                {
                    ExportStartTime = "-";
                }
                else
                {
                    ExportStartTime = TimeNDateConversions.DateToDMYHMSF(exportKonfig.ExportStartTime);
                }
                if (exportKonfig.ExportEndTime == 0L)
                {
                    ExportEndTime = "-";
                }
                else
                {
                    ExportEndTime = TimeNDateConversions.DateToDMYHMSF(exportKonfig.ExportEndTime);
                }

                // Must follow the FileName assignment above, because it checks and rewrites that
                // name.
                RefreshFileName(GetPossibleExtensions());

                RefreshPropertyTree(exportKonfig);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Leaves a name that already ends with an allowed extension unchanged; the check is
        /// case-sensitive. Otherwise it strips the first known export extension that matches and
        /// appends the first allowed one. With allowed {".tdms"}, "run.svdx" whose extension is in
        /// ExportExtensions becomes "run.tdms", while "run.abc" becomes "run.abc.tdms".
        /// </summary>
        protected virtual void RefreshFileName(string[] PossibleExtensions)
        {
            if (!PossibleExtensions.Any(x => FileName.EndsWith(x)))
            {
                foreach (string item in MainExportWizardVM.ExportExtensions)
                {
                    if (FileName.EndsWith(item))
                    {
                        FileName = FileName.Remove(FileName.Length - item.Length);
                        break;
                    }
                }
                // Uses the first entry, so PossibleExtensions must hold at least one.
                FileName += PossibleExtensions[0];
                IgnoreWarning = false;
            }
        }

        /// <summary>
        /// The base tree holds only the scale-values line. Subclasses either add to it or clear it
        /// after the base refresh.
        /// </summary>
        protected virtual void RefreshPropertyTree(ExportConfiguration Config)
        {
            PropertyTreeVM.DataList.Clear();
            AddScrollData(Properties.Resource.FinishVM_RefreshCurrentView_Scale_values, Config.Format_Properties.ScaleValues);
        }

        /// <summary>
        /// When creating a reusable configuration, only ".xml" is allowed, whatever the format.
        /// </summary>
        protected string[] GetPossibleExtensions()
        {
            if (CreateReusableConfiguration)
                return new string[] { ".xml" };
            return _GetPossibleExtensions();
        }

        /// <summary>
        /// Returns false only for a null, empty or whitespace name. Otherwise it appends the first
        /// allowed extension when the lowercased name ends with none of them, so "run" becomes
        /// "run.tdms" and "RUN.TDMS" stays as it is. The rewrite goes through the setter, which
        /// clears IgnoreWarning.
        /// </summary>
        public virtual bool ValidateFileName()
        {
            if (string.IsNullOrWhiteSpace(FileName))
                return false;

            if (!GetPossibleExtensions().Any(x => FileName.ToLower().EndsWith(x)))
            {
                FileName += GetPossibleExtensions()[0];
            }
            return true;
        }

        /// <summary>
        /// Passes an exception to the error handler of the project.
        /// </summary>
        /// <param name="ex">The exception to pass on.</param>
        public void WriteError(Exception ex)
        {
            // Does nothing when no configuration has been loaded or it has no project.
            if (exportconfig?.Project != null)
            {
                exportconfig.Project.Errorhandler(ex);
            }
        }
    }
}
