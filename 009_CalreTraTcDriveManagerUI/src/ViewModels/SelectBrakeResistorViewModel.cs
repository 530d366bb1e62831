/*
 * Lets the user choose an external brake resistor for a drive, either from the brake resistor data
 * sheets in a shared pool or from manually entered data kept as XML files in a manual input
 * folder. The constructor stores the drive and the allowed resistance and power ranges, builds the
 * vendor filter list, restores any resistor already on the drive and then runs
 * UpdateBrakeResistorSelections. Later changes to the vendor filters, the most-suitable flag, the
 * manual mode flag or an import all go through that same method. In database mode it rebuilds the
 * grouped tree; in manual mode it fills the input form. OnOkButton checks manual input and may
 * write it to the folder, and callers read the result from SelectedExternalBrakeResistor.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// View model for SelectBrakeResistorDialog
    /// </summary>
    public class SelectBrakeResistorViewModel : DMDialogVMBase
    {
        #region Class methods and variables

        /// <summary>
        /// Emtpy ctor required for force control binding
        /// </summary>
        public SelectBrakeResistorViewModel() { }

        /// <summary>
        /// Instantiates a new instance of this class 
        /// </summary>
        public SelectBrakeResistorViewModel(TcDMDrive dmDrive, Tuple<double, double> allowedResistanceRange, Tuple<double, double> allowedPowerRange)
        {
            // set necessary parameters for brake resistor selection
            this.dmDrive = dmDrive;
            // Both ranges are stored unchanged and passed to the database suitability check and to
            // the manual input view model, so both ways of choosing use the same limits.
            this.allowedResistanceRange = allowedResistanceRange;
            this.allowedPowerRange = allowedPowerRange;

            //init commands
            // try to select brake resistor 
            this.TrySelectBrakeResistorCommand = new RelayCommand(p => TrySelectBrakeResistor());
            // The commands are created only by this constructor; the parameterless one leaves both
            // command properties null.
            this.ClearSearchCommand = new RelayCommand(p => this.ClearSearch());

            // set defaults
            IsManualInput = false;
            // Must run before UpdateBrakeResistorSelections, because the database filtering reads
            // which entries of VendorFilters are selected.
            InitVendorFilters();

            // init the control
            if (this.dmDrive != null && this.dmDrive.IsChopper)
            {
                // Restores the resistor the drive already has, so reopening the dialog shows the
                // previous choice in the matching mode.
                if (dmDrive.ExternalBrakeResistor != null)
                {
                    // Sets the field rather than the property so the setter's refresh does not run
                    // before the previous resistor is stored; the single refresh at the end then
                    // sees both.
                    this.isManualInput = dmDrive.ExternalBrakeResistor.IsManualInput;
                    if (this.isManualInput)
                    {
                        this.manualBrakeResistor = dmDrive.ExternalBrakeResistor;
                    }
                    else
                    {
                        // Only remembered here; SetSelectionOnTree later uses its database type to
                        // select the matching tree node by order code once the tree has been
                        // built.
                        selExternalBrakeResistor = dmDrive.ExternalBrakeResistor;
                    }
                }
                // Runs only for chopper drives; for any other drive no groups are built and the
                // manual input form is not created.
                UpdateBrakeResistorSelections();
            }

        }


        #region Essential for binding

        /// <summary>
        /// ShowOnlyMostSuitableBrakeResistors
        /// </summary>
        public bool ShowOnlyMostSuitableBrakeResistors
        {
            get { return showOnlyMostSuitableBrakeResistors; }
            set
            {
                // SetProperty reports whether the value changed, so the list is rebuilt only on a
                // real toggle and not when the same value is set again.
                if (SetProperty(ref showOnlyMostSuitableBrakeResistors, value, nameof(ShowOnlyMostSuitableBrakeResistors)))
                {
                    UpdateBrakeResistorSelections();
                }
            }
        }

        /// <summary>
        /// Updates the available brake resistors
        /// </summary>
        private void UpdateBrakeResistorSelections()
        {

            // The folder list is rebuilt on every refresh, whatever the mode; outside manual mode
            // this only clears it.
            UpdateManualInputBrakeResistorUIWrapperList();

            if (isManualInput)
            {
                // Manual mode fills the input form from manualBrakeResistor and leaves the
                // database tree as it was.
                UpateManualInputUI();
            }
            else
            {
                UpdateFilteredBrakeResistors();
            }
        }


        /// <summary>
        /// Update the brake resistors based on drive and filter selections
        /// </summary>
        private void UpdateFilteredBrakeResistors()
        {
            // The query is deferred, so it is evaluated again for each data sheet in the vendor
            // match below and always reflects the current filter check boxes.
            IEnumerable<string> selVendors = this.VendorFilters.Where(v => v.IsSelected).Select(v => v.Name);
            if (this.dmDrive.DataBaseModel != null)
            {
                DriveModule driveModel = new DriveModule(this.dmDrive.DataBaseModel);
                if (driveModel != null)
                {
                    // Both the chopper minimum resistance and the infeed continuous current must
                    // be present; if either is missing, the method returns without touching the
                    // tree, so earlier groups and the OK state stay as they were.
                    double? minResistance = driveModel.ChopperMinResistance?.ValueInSI;
                    double? contCurr = driveModel.InfeedContCurrent?.ValueInSI;

                    if (minResistance.HasValue && contCurr.HasValue)
                    {
                        Dictionary<string, List<BrakeResistanceType>> filteredResistors =
                                    new Dictionary<string, List<BrakeResistanceType>>();

                        // Takes resistors for the selected vendors
                        if (Pool<BrakeResistancesDataSheet, BrakeResistancePool>.Instance.DataSheetList != null)
                        {
                            // Vendor names are compared without regard to case, and data sheets
                            // with no vendor are skipped.
                            IEnumerable<BrakeResistancesDataSheet> selResistors =
                                Pool<BrakeResistancesDataSheet, BrakeResistancePool>.Instance.DataSheetList.Where(ds => ds.Vendor != null && selVendors.FirstOrDefault(v => string.Compare(v, ds.Vendor.Name, true) == 0) != null);

                            if (selResistors != null)
                            {
                                foreach (BrakeResistancesDataSheet ds in selResistors)
                                {
                                    List<BrakeResistanceType> resistorListForVendor;
                                    // The key is upper-cased so data sheets whose vendor names
                                    // differ only in case share one group, and that upper-case
                                    // name becomes the group title: sheets from "Acme" and "ACME"
                                    // both end up under "ACME".
                                    if (!filteredResistors.TryGetValue(ds.Vendor.Name.ToUpper(), out resistorListForVendor))
                                    {
                                        resistorListForVendor = new List<BrakeResistanceType>();
                                        // A vendor's list is created before any resistor is
                                        // checked, so a selected vendor with no suitable resistor
                                        // still shows as an empty group.
                                        filteredResistors.Add(ds.Vendor.Name.ToUpper(), resistorListForVendor);
                                    }

                                    foreach (BrakeResistanceType resistor in ds.BrakeResistances)
                                    {
                                        // Each resistor is kept only if DriveLogic accepts it for
                                        // this drive model, within both allowed ranges, also
                                        // taking the most-suitable flag into account.
                                        if (DriveLogic.IsExternalBrakeResistorPossibleForDrive(
                                            resistor,
                                            driveModel,
                                            allowedResistanceRange,
                                            allowedPowerRange,
                                            showOnlyMostSuitableBrakeResistors))
                                        {
                                            resistorListForVendor.Add(resistor);
                                        }
                                    }
                                }
                            }
                        }

                        // The same collection is cleared and refilled. BrakeResistorGroups exposes
                        // a filtered query over it, which is why the property change is raised
                        // right after.
                        brakeResistorGroups.Clear();
                        foreach (KeyValuePair<string, List<BrakeResistanceType>> kvp in filteredResistors)
                        {
                            BrakeResistorGroupViewModel vm = new BrakeResistorGroupViewModel(null, kvp.Key, kvp.Value);
                            brakeResistorGroups.Add(vm);
                        }

                        RaisePropertyChanged(nameof(BrakeResistorGroups));
                        // Reselects the remembered database resistor, if it is still in the new
                        // tree; OK is then enabled only while some tree node is selected.
                        SetSelectionOnTree(selExternalBrakeResistor?.DatabaseType);
                        IsOkButtonEnabled = (GetSelectedBrakeResistorTree() != null);
                    }

                }


            }
        }


        /// <summary>
        /// Scans the groups in order and stops at the first tree item whose resistor order code
        /// equals the one given; a null resistor or no match leaves the tree unselected and
        /// unexpanded.
        /// </summary>
        private void SetSelectionOnTree(BrakeResistanceType brakeResistor)
        {
            if (brakeResistor != null)
            {
                List<BrakeResistorTreeViewModel> tar = new List<BrakeResistorTreeViewModel>();
                foreach (BrakeResistorGroupViewModel vm in brakeResistorGroups)
                {
                    // The list is passed by reference and is not cleared between groups, so each
                    // pass checks everything gathered so far.
                    vm.LookupTargetChildren(ref tar);
                    if (tar.Count > 0)
                    {
                        foreach (BrakeResistorTreeViewModel item in tar)
                        {
                            if (item.BrakeResistor != null && item.BrakeResistor.OrderCode == brakeResistor.OrderCode)
                            {
                                item.IsExpanded = true; // expand the node
                                item.IsSelected = true; //set as selected
                                return;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Collection for filters
        /// </summary>
        ObservableCollection<FilterTreeViewModel> vendorFilters = new ObservableCollection<FilterTreeViewModel>();
        /// <summary>
        /// VendorFilters
        /// </summary>
        public ObservableCollection<FilterTreeViewModel> VendorFilters
        {
            get { return this.vendorFilters; }
        }

        /// <summary>
        /// Init the vendor filters
        /// </summary>
        void InitVendorFilters()
        {
            // Collects distinct vendors from the data sheets, comparing names without regard to
            // case and keeping the first vendor object seen for each name; vendors with an empty
            // or missing name are left out.
            List<VendorType> allV = new List<VendorType>();
            // takes all vendors from both data base and manual input
            if (Pool<BrakeResistancesDataSheet, BrakeResistancePool>.Instance.DataSheetList != null)
            {
                foreach (BrakeResistancesDataSheet ds in Pool<BrakeResistancesDataSheet, BrakeResistancePool>.Instance.DataSheetList)
                {
                    if (ds.Vendor != null && !string.IsNullOrEmpty(ds.Vendor.Name))
                    {
                        if (allV.FirstOrDefault(v => string.Compare(v.Name, ds.Vendor.Name, true) == 0) == null)
                        {
                            allV.Add(ds.Vendor);
                        }
                    }
                }
            }
            // take the first privalix vendor
            VendorType beckVendor = allV.FirstOrDefault(v => v.Name.IndexOf("privalix", StringComparison.OrdinalIgnoreCase) != -1);
            // The first vendor whose name contains the fixed substring (ignoring case) is listed
            // first and preselected; every other vendor starts unselected. If no name matches, no
            // vendor is selected and the database tree stays empty until the user ticks one.
            if (beckVendor != null)
            {
                // add the first Privalix vendor as selected
                VendorFilters.Add(new FilterTreeViewModel() { Name = beckVendor.Name, Tag = beckVendor, IsSelected = true, IsSelectedAction = UpdateBrakeResistorSelections });
            }

            // add all remaining vendors to the list
            foreach (VendorType v in allV)
            {
                // Reference comparison is enough here because the preferred vendor was taken from
                // this same list, which holds each name once.
                if (v != beckVendor)
                {
                    // IsSelectedAction is set to the refresh method, so ticking or unticking any
                    // vendor rebuilds the resistor list at once.
                    VendorFilters.Add(new FilterTreeViewModel() { Name = v.Name, Tag = v, IsSelected = false, IsSelectedAction = UpdateBrakeResistorSelections });
                }
            }
        }



        /// <summary>
        /// IsManualInput
        /// </summary>
        public bool IsManualInput
        {
            get { return this.isManualInput; }
            set
            {
                // Switching between database and manual mode rebuilds the folder list and then
                // either the tree or the input form.
                if (SetProperty(ref this.isManualInput, value, nameof(this.IsManualInput)))
                {
                    UpdateBrakeResistorSelections();
                }
            }
        }


        /// <summary>
        /// ManualBrakeResistorDataInput
        /// </summary>
        public BrakeResistorManualInputViewModel ManualBrakeResistorDataInput
        {
            get { return manualBrakeResistorDataInput; }
            set
            {
                SetProperty(ref this.manualBrakeResistorDataInput, value, nameof(ManualBrakeResistorDataInput));
            }
        }



        /// <summary>
        /// User Ok button behavior
        /// </summary>
        /// <returns></returns>
        internal override async Task OnOkButton()
        {
            // In manual mode the dialog closes only when the inputs validate and convert to a
            // resistor; otherwise the method returns and the dialog stays open. The database path
            // closes without further checks.
            if (isManualInput)
            {
                if (manualBrakeResistorDataInput != null)
                {
                    if (manualBrakeResistorDataInput.Validate())
                    {
                        // The out argument overwrites manualBrakeResistor, so the converted input
                        // becomes what SelectedExternalBrakeResistor returns in manual mode.
                        if (manualBrakeResistorDataInput.TryGetInputDMBrakeResistorType(out manualBrakeResistor))
                        {
                            if (shouldBeSavedInMaualInputPool)
                            {
                                // Save errors are caught inside TrySaveManualInputBrakeResistor
                                // and only reported, so the dialog still closes after a failed
                                // save.
                                TrySaveManualInputBrakeResistor();
                            }

                            await base.OnOkButton();
                        }
                    }

                }

            }
            else
            {
                await base.OnOkButton();
            }
        }



        /// <summary>
        /// Returns the manual input folder path, or an empty string when the folder cannot be
        /// resolved or does not exist.
        /// </summary>
        public string ManualInputPoolFullPath
        {
            get
            {
                DirectoryInfo dirInfo = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.BrakeResistance);
                if (dirInfo != null && dirInfo.Exists)
                {
                    return dirInfo.FullName;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Writes manualBrakeResistor to the manual input folder. The file name is built from
        /// vendor name and order code. A new name is written directly, and an identical existing
        /// file is left alone. A differing one prompts the user: Yes overwrites, No opens a save-as
        /// dialog. Cancelling that dialog skips the write.
        /// </summary>
        void TrySaveManualInputBrakeResistor()
        {
            try
            {
                if (shouldBeSavedInMaualInputPool && manualBrakeResistor != null && manualBrakeResistor.DatabaseType != null)
                {
                    DirectoryInfo dirInfo = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.BrakeResistance);
                    if (dirInfo != null && dirInfo.Exists)
                    {
                        // Builds a regex character class from every character not allowed in file
                        // names; Regex.Escape keeps characters such as "\" or "]" from breaking
                        // the class.
                        string invalidCharacterRegStr = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
                        Regex regexObj = new Regex(invalidCharacterRegStr, RegexOptions.Compiled);

                        string fileName = string.Format("{0} {1}", manualBrakeResistor.VendorName, manualBrakeResistor.DatabaseType.OrderCode);
                        // Invalid characters are removed, not replaced: vendor "Ab/Cd" with order
                        // code "12:3" gives "AbCd 123" followed by the brake resistor file
                        // extension.
                        fileName = regexObj.Replace(fileName, "") + ManualInputPoolPath.BRFileExtension;

                        string fullPath = Path.Combine(dirInfo.FullName, fileName);
                        bool shouldSave = !File.Exists(fullPath);
                        if (!shouldSave)
                        {
                            // Already exist so check if there is any difference.
                            ExternalBrakeResistorType extBR = ImportManualBrakeResistorData(fullPath);
                            // ImportManualBrakeResistorData returns null for a file it cannot read
                            // or whose root is not BrakeResistance; how such a null compares is
                            // left to DMUtil.
                            if (!DMUtil.IsSameInfeedTypeExternalBrakeResistor(manualBrakeResistor, extBR))
                            {
                                shouldSave = true;
                                // Ask the user for overwrite or save as. 
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(Strings.The_file_for_the_brake_resisto);
                                sb.AppendLine(Strings.Choose_Yes_to_overwrite_the_file);
                                sb.AppendLine(Strings.Choose_No_to_save_the_file_as);
                                // A Yes answer keeps fullPath unchanged, so the existing file is
                                // overwritten.
                                if (MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Strings.Manual_input,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    // ask the user again where to save
                                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                                    saveFileDialog.Title = Strings.Save_file_as;
                                    saveFileDialog.Filter = Strings.DriveManager2_exported_brake_r + " (*" + ManualInputPoolPath.BRFileExtension + ")|*" + ManualInputPoolPath.BRFileExtension;
                                    saveFileDialog.RestoreDirectory = true;
                                    saveFileDialog.InitialDirectory = dirInfo.FullName;

                                    // ShowDialog returns a nullable bool, so comparing with true
                                    // treats both false and null as a cancel.
                                    if (saveFileDialog.ShowDialog() == true)
                                    {
                                        fullPath = saveFileDialog.FileName;
                                    }
                                    else
                                    {
                                        shouldSave = false;
                                    }
                                }
                            }
                            else
                                shouldSave = false;
                        }

                        if (shouldSave)
                        {
                            ExportManualBrakeResistorData(manualBrakeResistor, fullPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the path, reading or writing is shown to the user
                // here and not passed on to OnOkButton.
                MessageBox.Show(Application.Current.MainWindow,
                    Strings.Failed_to_save_the_file + "\r\n" + ex.Message,
                    Strings.Save_maual_input_brake_resisto,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// ShouldBeSavedInMaualInputPool
        /// </summary>
        public bool ShouldBeSavedInMaualInputPool
        {
            get { return shouldBeSavedInMaualInputPool; }
            set { SetProperty(ref shouldBeSavedInMaualInputPool, value, nameof(ShouldBeSavedInMaualInputPool)); }
        }

        /// <summary>
        /// Collection for manual input brake resistor mannual input for UI
        /// </summary>
        ObservableCollection<ManualInputBrakeResistorUIWrapper> mannualInputBrakeResistorUIWrapperList = new ObservableCollection<ManualInputBrakeResistorUIWrapper>();
        /// <summary>
        /// Holds one wrapper, with its file path, for each readable manual input file in the
        /// folder; it is filled only in manual mode.
        /// </summary>
        public ObservableCollection<ManualInputBrakeResistorUIWrapper> MannualInputBrakeResistorUIWrapperList
        {
            get { return mannualInputBrakeResistorUIWrapperList; }
        }
        public bool HasManualInputBrakeResistorList
        {
            // Evaluated when read; UpdateManualInputBrakeResistorUIWrapperList raises its change
            // after each rebuild so bindings see the new count.
            get { return (mannualInputBrakeResistorUIWrapperList != null && mannualInputBrakeResistorUIWrapperList.Count > 0); }
        }

        /// <summary>
        /// SelectedManualInputBrakeResistorUIWrapper
        /// </summary>
        public ManualInputBrakeResistorUIWrapper SelectedManualInputBrakeResistorUIWrapper
        {
            get { return selManualInputBrakeResistorUIWrapper; }
            set
            {
                // Selecting the same item again, or null while nothing is selected, returns early
                // so the input form is not reset again.
                if (selManualInputBrakeResistorUIWrapper != null && selManualInputBrakeResistorUIWrapper.Equals(value))
                {
                    return;
                }

                if (selManualInputBrakeResistorUIWrapper == null && value == null)
                {
                    return;
                }

                selManualInputBrakeResistorUIWrapper = value;
                OnPropertyChanged(nameof(this.SelectedManualInputBrakeResistorUIWrapper));

                // In database mode the selection is only stored; in manual mode a non-null choice
                // replaces manualBrakeResistor and reloads the form, while clearing the choice
                // leaves the form as it was.
                if (isManualInput)      // Only for manual input case
                {
                    if (selManualInputBrakeResistorUIWrapper != null)
                    {
                        this.manualBrakeResistor = selManualInputBrakeResistorUIWrapper.DMExtBrakeResistor;
                        UpateManualInputUI();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the manual input view model once with the allowed ranges and reuses it, loading
        /// the fields from manualBrakeResistor on each call. OK is enabled without validation,
        /// because OnOkButton validates the input.
        /// </summary>
        void UpateManualInputUI()
        {
            if (ManualBrakeResistorDataInput == null)
            {
                ManualBrakeResistorDataInput = new BrakeResistorManualInputViewModel(allowedResistanceRange, allowedPowerRange, MDEditorViewModel.DriveUnitGroup.Normal);
            }

            ManualBrakeResistorDataInput.InitResetManualInputs(manualBrakeResistor);  // Init all the inputs
            IsOkButtonEnabled = true;
        }

        void UpdateManualInputBrakeResistorUIWrapperList()
        {
            try
            {
                // Cleared first, so leaving manual mode always empties the list.
                mannualInputBrakeResistorUIWrapperList.Clear();

                if (this.isManualInput) 
                {
                    DirectoryInfo dirInfo = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.BrakeResistance);
                    if (dirInfo != null && dirInfo.Exists)
                    {
                        // Reads only files with the brake resistor extension directly in the
                        // folder, not in subfolders; files that do not load or are not marked as
                        // manual input are skipped.
                        FileInfo[] files = dirInfo.GetFiles("*" + ManualInputPoolPath.BRFileExtension);
                        if (files != null)
                        {
                            foreach (var fileInfo in files)
                            {
                                try
                                {
                                    ExternalBrakeResistorType extBrakeResistor = ImportManualBrakeResistorData(fileInfo.FullName);
                                    if (extBrakeResistor != null && extBrakeResistor.IsManualInput)
                                    {
                                        mannualInputBrakeResistorUIWrapperList.Add(new ManualInputBrakeResistorUIWrapper(extBrakeResistor, fileInfo.FullName));

                                    }
                                }
                                catch (Exception)
                                {
                                    // Ignore the exception as this is a temporary solutions.
                                }
                            }
                        }
                    }
                }

                // Raised even when the list stayed empty, so bindings always reflect a mode
                // change.
                this.RaisePropertyChanged(nameof(this.MannualInputBrakeResistorUIWrapperList));
                this.RaisePropertyChanged(nameof(this.HasManualInputBrakeResistorList));
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Import manual input brake resistor data
        /// </summary>
        public ICommand ImportManualInputCommand
        {
            get
            {
                if (this.importManualInputCmd == null)
                {
                    // Created on first use and cached, so every read of the property returns the
                    // same command.
                    this.importManualInputCmd = new RelayCommand(p => ImportManualBrakeResistorData());
                }
                return this.importManualInputCmd;
            }
        }
        ICommand importManualInputCmd;


        /// <summary>
        /// Loads a resistor from an XML file whose root element must be named BrakeResistance, the
        /// name ExportManualBrakeResistorData writes; any other root, or any load or parse error,
        /// gives null.
        /// </summary>
        private ExternalBrakeResistorType ImportManualBrakeResistorData(string fullName)
        {
            try
            {

                ExternalBrakeResistorType dmBrRes = null;
                XDocument brakeResDoc = XDocument.Load(fullName);
                if (brakeResDoc.Root.Name == "BrakeResistance")
                {
                    dmBrRes = new ExternalBrakeResistorType();
                    dmBrRes.ReadXml(brakeResDoc.Root);
                }
                return dmBrRes;
            }
            catch (Exception)
            {
            }
            return null;
        }



        /// <summary>
        /// Asks the user for a file and accepts it only if it has a database type and at least one
        /// parameter. It then becomes manualBrakeResistor and the refresh shows it in the form if
        /// manual mode is on. Cancel, a rejected file or an error changes nothing.
        /// </summary>
        void ImportManualBrakeResistorData()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = Strings.Load_exported_brake_resistor_f;   
                openFileDialog.Filter = Strings.DriveManager2_exported_brake_r + " (*" + ManualInputPoolPath.BRFileExtension + ")|*" + ManualInputPoolPath.BRFileExtension;
                if (openFileDialog.ShowDialog() == true)
                {
                    ExternalBrakeResistorType dmBrRes = ImportManualBrakeResistorData(openFileDialog.FileName);
                    if (dmBrRes != null && dmBrRes.DatabaseType != null)
                    {
                        if (dmBrRes.DatabaseParameters != null && dmBrRes.DatabaseParameters.Count > 0)
                        {
                            manualBrakeResistor = dmBrRes;
                            UpdateBrakeResistorSelections();
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Export manual input brake resistor data
        /// </summary>
        public ICommand ExportManualInputCommand
        {
            get
            {
                if (this.exportManualInputCmd == null)
                {
                    this.exportManualInputCmd = new RelayCommand(p => ExportManualBrakeResistorData());
                }
                return exportManualInputCmd;
            }
        }
        ICommand exportManualInputCmd;


        /// <summary>
        /// Validates the form, converts it and suggests a file name built the same way as when
        /// saving to the manual input folder. A confirmed path is written and the success is
        /// reported. A failed check or a cancel writes nothing, and any exception shows the export
        /// failure message.
        /// </summary>
        void ExportManualBrakeResistorData()
        {
            try
            {
                if (manualBrakeResistorDataInput != null)
                {
                    if (manualBrakeResistorDataInput.Validate())
                    {
                        ExternalBrakeResistorType dmBrRes = null;
                        if (manualBrakeResistorDataInput.TryGetInputDMBrakeResistorType(out dmBrRes) && dmBrRes.DatabaseType != null)
                        {

                            SaveFileDialog saveFileDialog = new SaveFileDialog();
                            saveFileDialog.Title = Strings.Export_brake_resistor_file;
                            saveFileDialog.Filter = Strings.DriveManager2_exported_brake_r + " (*" + ManualInputPoolPath.BRFileExtension + ")|*" + ManualInputPoolPath.BRFileExtension;
                            saveFileDialog.RestoreDirectory = true;
                            string invalidCharacterRegStr = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
                            Regex regexObj = new Regex(invalidCharacterRegStr, RegexOptions.Compiled);

                            string fileName = string.Format("{0} {1}", dmBrRes.VendorName, dmBrRes.DatabaseType.OrderCode);
                            fileName = regexObj.Replace(fileName, "");
                            string f = fileName + ManualInputPoolPath.BRFileExtension;
                            saveFileDialog.FileName = f;

                            if (saveFileDialog.ShowDialog() == true)
                            {
                                ExportManualBrakeResistorData(dmBrRes, saveFileDialog.FileName);
                                MessageBox.Show(Application.Current.MainWindow, string.Format("{0} is successfully saved.", saveFileDialog.FileName), Strings.Export);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, Strings.Failed_to_export_brake_resisto, Strings.Export);
            }
        }

        /// <summary>
        /// Writes a document with one BrakeResistance root element built by the resistor itself;
        /// the rethrow passes errors to the caller, which shows its own message.
        /// </summary>
        void ExportManualBrakeResistorData(ExternalBrakeResistorType dmBrakeResistor, string fullpath)
        {
            try
            {
                XDocument xDoc = new XDocument();
                xDoc.Add(dmBrakeResistor.GetXElement("BrakeResistance"));
                xDoc.Save(fullpath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Search criteria
        /// </summary>
        public string SearchBrakeResistorType
        {
            get { return searchBrakeResistorType; }
            set
            {
                // Only raises change events; the actual filtering runs lazily each time
                // BrakeResistorGroups is read.
                if (SetProperty(ref searchBrakeResistorType, value, nameof(SearchBrakeResistorType)))
                {
                    RaisePropertyChanged(nameof(BrakeResistorGroups));
                    RaisePropertyChanged(nameof(IsSearchEnabled));
                }
            }
        }
        /// <summary>
        /// Starts empty, so IsSearchEnabled is false and no group is hidden at first.
        /// </summary>
        string searchBrakeResistorType = string.Empty;

        /// <summary>
        /// ClearSearchCommand
        /// </summary>
        public ICommand ClearSearchCommand { get; private set; }

        private void ClearSearch()
        {
            SearchBrakeResistorType = string.Empty;
        }

        /// <summary>
        /// IsSearchEnabled
        /// </summary>
        public bool IsSearchEnabled { get { return !string.IsNullOrEmpty(searchBrakeResistorType); } }

        /// <summary>
        /// Try to select brake resistor
        /// </summary>
        public ICommand TrySelectBrakeResistorCommand { get; private set; }

        /// <summary>
        /// Closes the dialog straight from a tree node, by setting DialogResult to true. This skips
        /// OnOkButton, and SelectedExternalBrakeResistor builds the full result, with parameters,
        /// when read afterwards.
        /// </summary>
        private void TrySelectBrakeResistor()
        {
            // This is the flow if the user select the brake resistor from the database

            BrakeResistorTreeViewModel brTreeViewModel = GetSelectedBrakeResistorTree();
            if (brTreeViewModel != null && brTreeViewModel.BrakeResistor != null)
            {
                selExternalBrakeResistor = new ExternalBrakeResistorType();
                selExternalBrakeResistor.DatabaseType = brTreeViewModel.BrakeResistor;
                // SelfAsDialog may be unset, and then the selection is stored without closing
                // anything.
                if (SelfAsDialog != null)
                {
                    this.SelfAsDialog.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// CheckIfABrakeResistorSelectedCommand
        /// </summary>
        public ICommand CheckIfABrakeResistorSelectedCommand
        {
            get
            {
                if (this.checkIfABrakeResistorSelectedCommand == null)
                {
                    // The view invokes this when the tree selection changes, so OK tracks whether
                    // any resistor node is selected.
                    this.checkIfABrakeResistorSelectedCommand = new RelayCommand(p => this.IsOkButtonEnabled = (GetSelectedBrakeResistorTree() != null));
                }
                return this.checkIfABrakeResistorSelectedCommand;
            }
        }
        ICommand checkIfABrakeResistorSelectedCommand;

        /// <summary>
        /// Returns the first selected node found across the visible groups in order. It goes
        /// through the search-filtered BrakeResistorGroups, so a node in a group hidden by the
        /// search is not found.
        /// </summary>
        BrakeResistorTreeViewModel GetSelectedBrakeResistorTree()
        {
            BrakeResistorTreeViewModel target = null;
            foreach (BrakeResistorGroupViewModel vm in this.BrakeResistorGroups)
            {
                vm.GetSelectedTargetType<BrakeResistorTreeViewModel>(ref target);
                if (target != null)
                {
                    return target;
                }
            }

            return null;
        }

        public IEnumerable<BrakeResistorGroupViewModel> BrakeResistorGroups
        {
            get
            {
                // Re-evaluated on every enumeration. Each group examined gets the current search
                // text as its ChildrenFilter. A group is kept when there is no search text, or any
                // child passes the filter, or its title matches.
                return this.brakeResistorGroups.Where(vm =>
                {
                    vm.ChildrenFilter = searchBrakeResistorType;

                    if (string.IsNullOrEmpty(searchBrakeResistorType) ||
                                  (vm.FilteredChildren != null && vm.FilteredChildren.Count() > 0))
                    {
                        return true;
                    }
                    else
                    {
                        // The search text is used as a regular expression against the group title;
                        // text that is not a valid pattern matches nothing.
                        try
                        {
                            // Example: search "acme" with no matching child still keeps a group
                            // titled "ACME", because the match ignores case.
                            return Regex.IsMatch(vm.Text, this.searchBrakeResistorType, RegexOptions.IgnoreCase);
                        }
                        catch (ArgumentException)
                        {
                            return false;
                        }
                    }
                });
            }
        }
        ObservableCollection<BrakeResistorGroupViewModel> brakeResistorGroups = new ObservableCollection<BrakeResistorGroupViewModel>();

        /// <summary>
        /// In manual mode returns manualBrakeResistor as it stands. Otherwise each read builds a
        /// new object from the selected tree node, copies its parameters into a new list if there
        /// are any, and also stores it as the remembered selection. It returns null when nothing is
        /// selected.
        /// </summary>
        public ExternalBrakeResistorType SelectedExternalBrakeResistor
        {
            get
            {
                if (this.IsManualInput)
                {
                    return manualBrakeResistor;
                }

                BrakeResistorTreeViewModel brTreeViewModel = GetSelectedBrakeResistorTree();
                if (brTreeViewModel != null && brTreeViewModel.BrakeResistor != null)
                {
                    selExternalBrakeResistor = new ExternalBrakeResistorType();
                    selExternalBrakeResistor.DatabaseType = brTreeViewModel.BrakeResistor;
                    if (brTreeViewModel.BrakeResistor.Parameter != null && brTreeViewModel.BrakeResistor.Parameter.Length > 0)
                    {
                        selExternalBrakeResistor.DatabaseParameters = new List<BrakeResistanceParameterType>();
                        selExternalBrakeResistor.DatabaseParameters.AddRange(brTreeViewModel.BrakeResistor.Parameter);
                    }
                    return selExternalBrakeResistor;
                }

                return null;
            }
        }

        /// <summary>
        /// True, if the selected brake resistor has an external bleeder mode, e.g. BLMZK
        /// </summary>
        public bool HasExtBrMode { get; set; }
       

        /// <summary>
        /// List of external bleeder modes that are suppored by selected brake resistor. The list 
        /// is empty if the brake resistor doesn't have such mode.
        /// </summary>
        public List<ExternalBleederUsageMode> SupporetdExtBrModes { get; set; }

        /// <summary>
        /// Selected external bleeder mode of brake resistor, e.g. BLMZK
        /// </summary>
        public ExternalBleederUsageMode SelectedExtBrMode { get; set; }
       
        public bool IsInUse { get; set; }
        #endregion

        /// <summary>
        /// Created lazily by UpateManualInputUI on the first manual refresh and kept for the life
        /// of the dialog.
        /// </summary>
        BrakeResistorManualInputViewModel manualBrakeResistorDataInput;

        Tuple<double, double> allowedResistanceRange;
        Tuple<double, double> allowedPowerRange;
        TcDMDrive dmDrive;
        bool isManualInput;
        /// <summary>
        /// The manual result, set from the drive's stored resistor, the folder list selection, an
        /// import, or the converted input on OK.
        /// </summary>
        ExternalBrakeResistorType manualBrakeResistor;
        ManualInputBrakeResistorUIWrapper selManualInputBrakeResistorUIWrapper;

        /// <summary>
        /// True at start, so the database tree first shows only resistors that pass the stricter
        /// suitability check.
        /// </summary>
        bool showOnlyMostSuitableBrakeResistors = true;
        /// <summary>
        /// The remembered database choice that SetSelectionOnTree reselects after each rebuild of
        /// the tree.
        /// </summary>
        ExternalBrakeResistorType selExternalBrakeResistor;
        /// <summary>
        /// True at start, so confirmed manual input is written to the manual input folder unless
        /// the user turns this off.
        /// </summary>
        bool shouldBeSavedInMaualInputPool = true;

        #endregion
    }
}
