/*
 * Backs the last page of the export wizard. It shows a summary of an ExportKonfiguration
 * (channels, time range and a tree of format settings) and lets the user choose the target file
 * name and folder. The constructor creates the dialog, the browse command and both lists, then
 * calls RefreshCurrentView(exportKonfig), which splits the configured path, fills the lists and
 * aligns the file extension with the format. Subclasses set up the dialog in SetSaveFileDialog and
 * change the property tree by overriding RefreshCurrentView(exportKonfig). IgnoreWarning drops
 * back to false whenever the name or folder changes, and only an accepted browse dialog sets it to
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Input;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class FinishVM : UserControlViewModelBase
    {
        /// <summary>
        /// Snapshot of name and folder, taken by SaveCurrentState and written back by
        /// ResetToOldState.
        /// </summary>
        private string oldfilePath;
        private string oldfileName;

        protected SaveFileDialog sfDialog;
        private ExportFormat format;
        /// <summary>
        /// Start and end times are held as display strings made by
        /// TimeNDateConversions.DateToDMYHMSF.
        /// </summary>
        private string exportEndTime;
        private string exportStartTime;
        private ListScrollControlVM selectedChannelsVM;
        private ListScrollControlVM propertyTreeVM;
        private bool ignoreWarning;
        private string filePath;
        private string fileName;
        private ICommand btnBrowse;
        private string scaledValues;
        private string heading;

        public FinishVM(ExportKonfiguration exportKonfig)
            : base("Finish")
        {
            functionality = 9;
            format = exportKonfig.Format;
            sfDialog = new SaveFileDialog();
            BtnBrowse = new RelayCommand(o => this.OnBtnBrowse());
            SelectedChannelsVM = new ListScrollControlVM();
            PropertyTreeVM = new ListScrollControlVM();

            // This needs both lists created above, since it clears and fills them.
            RefreshCurrentView(exportKonfig);

            // The heading uses the enum name of the format.
            Heading = "Selected " + exportKonfig.Format + "-Configuration";
            InformationText = "Check your entries and select filename and filepath for the export.";
        }

        #region Properties

        public ExportFormat Format
        {
            get { return format; }
            set
            {
                if (format != value)
                {
                    format = value;
                    RaisePropertyChanged("Format");
                }
            }
        }

        public string ExportEndTime
        {
            get { return exportEndTime; }
            set
            {
                if (exportEndTime != value)
                {
                    exportEndTime = value;
                    RaisePropertyChanged("ExportEndTime");
                }
            }
        }

        public string ExportStartTime
        {
            get { return exportStartTime; }
            set
            {
                if (exportStartTime != value)
                {
                    exportStartTime = value;
                    RaisePropertyChanged("ExportStartTime");
                }
            }
        }

        public ListScrollControlVM SelectedChannelsVM
        {
            get { return selectedChannelsVM; }
            set
            {
                if (this.selectedChannelsVM != value)
                {
                    this.selectedChannelsVM = value;
                    RaisePropertyChanged("SelectedChannelsVM");
                }
            }
        }

        public ListScrollControlVM PropertyTreeVM
        {
            get { return propertyTreeVM; }
            set
            {
                if (this.propertyTreeVM != value)
                {
                    this.propertyTreeVM = value;
                    RaisePropertyChanged("PropertyTreeVM");
                }
            }
        }

        public bool IgnoreWarning 
        {
            get { return ignoreWarning; }
            set
            {
                if (ignoreWarning!= value)
                {
                    ignoreWarning = value;
                    RaisePropertyChanged("IgnoreWarning");
                }
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                    // Any path edit clears IgnoreWarning; OnBtnBrowse sets it to true only after
                    // both setters have run.
                    IgnoreWarning = false;
                    RaisePropertyChanged("FilePath");
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                if (fileName != value)
                {
                    fileName = value;
                    IgnoreWarning = false;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        public string FullPath
        {
            // Trailing backslashes on the folder are trimmed before one is added, so folder
            // C:\data\ or C:\data with FileName run.csv both yield C:\data\run.csv.
            get { return FilePath.TrimEnd('\\') + @"\" + FileName; }
        }

        public ICommand BtnBrowse
        {
            get { return btnBrowse; }
            set
            {
                if (this.btnBrowse != value)
                {
                    this.btnBrowse = value;
                }
            }
        }

        public string ScaledValues
        {
            get { return scaledValues; }
            set
            {
                if (scaledValues != value)
                {
                    scaledValues = value;
                    RaisePropertyChanged("ScaledValues");
                }
            }
        }

        public string Heading
        {
            get { return heading; }
            set
            {
                if (heading != value)
                {
                    heading = value;
                    RaisePropertyChanged("Heading");
                }
            }
        }
	
	    #endregion

        #region Functions

        /// <summary>
        /// Only an accepted dialog changes anything; cancelling leaves name, path and IgnoreWarning
        /// as they were.
        /// </summary>
        private void OnBtnBrowse()
        {
            SetSaveFileDialog();
            bool? res = sfDialog.ShowDialog();
            if (res == true)
            {
                FileName = sfDialog.SafeFileName;
                // The folder is the full dialog path minus the bare file name, keeping its
                // trailing backslash: C:\data\run.csv minus run.csv gives C:\data\.
                FilePath = sfDialog.FileName.Remove(sfDialog.FileName.Length - sfDialog.SafeFileName.Length);
                // Set last, because the FileName and FilePath setters just reset it to false.
                IgnoreWarning = true;
            }
        }

        protected string BoolToString(bool value)
        {
            if (value == true)
                return "True";
            else
                return "False";
        }

        /// <summary>
        /// Each set flag adds one label under a single "Header" row, in this fixed order. A config
        /// with no flags set yields a Header row without children.
        /// </summary>
        protected void AddScrollData(HeaderKonfig config)
        {
            List<string> headerStrings = new List<string>();
            if ((config & HeaderKonfig.Name) != 0)
                headerStrings.Add("Name");
            if ((config & HeaderKonfig.SymbolComment) != 0)
                headerStrings.Add("Comment");
            if ((config & HeaderKonfig.DataType) != 0)
                headerStrings.Add("Data type");
            if ((config & HeaderKonfig.SampleTime) != 0)
                headerStrings.Add("Sampletime");
            if ((config & HeaderKonfig.VariableSize) != 0)
                headerStrings.Add("Variable size");
            if ((config & HeaderKonfig.SymbolBased) != 0)
                headerStrings.Add("Symbolbased");
            if ((config & HeaderKonfig.IndexGroup) != 0)
                headerStrings.Add("Index Group");
            if ((config & HeaderKonfig.IndexOffset) != 0)
                headerStrings.Add("Index Offset");
            if ((config & HeaderKonfig.SymbolName) != 0)
                headerStrings.Add("Symbolname");
            if ((config & HeaderKonfig.NetID) != 0)
                headerStrings.Add("AmsNetID");
            if ((config & HeaderKonfig.Port) != 0)
                headerStrings.Add("Port");
            if ((config & HeaderKonfig.Offset) != 0)
                headerStrings.Add("Offset");
            if ((config & HeaderKonfig.ScaleFactor) != 0)
                headerStrings.Add("Scalefactor");
            if ((config & HeaderKonfig.BitMask) != 0)
                headerStrings.Add("BitMask");
            if ((config & HeaderKonfig.Unit) != 0)
                headerStrings.Add("Unit");
            if ((config & HeaderKonfig.UnitScaleFactor) != 0)
                headerStrings.Add("Unit-Scalefactor");
            if ((config & HeaderKonfig.UnitOffset) != 0)
                headerStrings.Add("Unit-Offset");

            AddScrollData("Header", headerStrings.ToArray());
        }

        protected void AddScrollData(string data)
        {
            PropertyTreeVM.DataList.Add(new ScrollData<string>(data));
        }

        /// <summary>
        /// Builds one parent row with a child per string; with no strings the parent is added
        /// alone.
        /// </summary>
        protected void AddScrollData(string parentdata, params string[] childdata)
        {
            ScrollData<string> parent = new ScrollData<string>(parentdata);
            foreach (string data in childdata)
            {
                parent.Children.Add(new ScrollData<string>(data));
            }
            PropertyTreeVM.DataList.Add(parent);
        }

        /// <summary>
        /// Produces rows such as "Scale values: True".
        /// </summary>
        protected void AddScrollData(string categoryname, bool value)
        {
            AddScrollData(categoryname + ": " + BoolToString(value));
        }

        /// <summary>
        /// Does nothing here; subclasses fill in sfDialog before OnBtnBrowse shows it.
        /// </summary>
        protected virtual void SetSaveFileDialog() { }

        #endregion

        #region Implement Abstracts

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so no PropertyChanged is raised and
        /// IgnoreWarning is left as it is.
        /// </summary>
        public override void ResetToOldState()
        {
            fileName = oldfileName;
            filePath = oldfilePath;
        }

        protected override void SaveCurrentState()
        {
            this.oldfileName = this.FileName;
            this.oldfilePath = this.FilePath;
            HaveChanges = false;
        }

        public override void RefreshCurrentView()
        {}

        public virtual void RefreshCurrentView(ExportKonfiguration exportKonfig)
        {
            this.RefreshCurrentView();
            // The last backslash-separated segment is the name, and the rest (trailing backslash
            // included) is the folder. A path without a backslash gives the whole string as name
            // and an empty folder.
            FileName = exportKonfig.FilePath.Split("\\".ToCharArray()).Last();
            FilePath = exportKonfig.FilePath.Remove(exportKonfig.FilePath.Length - FileName.Length);
            SelectedChannelsVM.DataList.Clear();
            // Each channel becomes one entry, replacing the list from any earlier refresh.
            foreach(ScopeViewControlChannel channel in exportKonfig.Channels)
            {
                SelectedChannelsVM.DataList.Add(new ChannelScrollData(channel));
            }
            ExportStartTime = TimeNDateConversions.DateToDMYHMSF(exportKonfig.ExportStartTime);
            ExportEndTime = TimeNDateConversions.DateToDMYHMSF(exportKonfig.ExportEndTime);
            // Runs after the name is split off, so the extension check sees only the file name.
            RefreshFileName(exportKonfig.Format_Properties.Extension);
            // The tree is rebuilt from scratch on each refresh; overrides make their own changes
            // after this base call.
            PropertyTreeVM.DataList.Clear();
            AddScrollData("Scale values", exportKonfig.Format_Properties.ScaleValues);
        }

        protected void RefreshFileName(string FileExtension)
        {
            // Only when the extension differs: the first known export extension found at the end
            // is removed and the new one appended. For example, "run.csv" with ".tdms" gives
            // "run.tdms" if ".csv" is in ExportExtensions; a name with no known extension simply
            // gets the new one added.
            if (!FileName.EndsWith(FileExtension))
            {
                foreach (string extension in MainExportWizardVM.ExportExtensions)
                {
                    if (FileName.EndsWith(extension))
                    {
                        FileName = FileName.Remove(FileName.Length - extension.Length);
                        break;
                    }
                }
                FileName += FileExtension;
                IgnoreWarning = false;
            }
        }

	    #endregion
    }
}
