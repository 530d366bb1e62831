/*
 * View model base for a motor selection dialog. It keeps the selection state: own-vendor or
 * third-party catalogue, third-party vendor, manual input, shaft type, suitability filter and
 * search text. Most of these setters call the virtual UpdateMotorSelections(false, true) hook and
 * then clear SearchMotorType. Manual motor data can be imported from, and exported to, either the
 * pool motor file format or a .xeds data sheet. MotorGroups filters the tree with a wildcard
 * prefix search. On OK, manual input is validated and can be saved to the manual input pool before
 * the base dialog completes.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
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
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Derived dialogs fill motorGroups and override the empty hooks, such as
    /// UpdateMotorSelections, UpateManualInputUI, ImportManualMotorData() and
    /// CheckIfAMotorSelected. This class raises change notifications through SetProperty and
    /// RaisePropertyChanged.
    /// </summary>
    public class SelectMotorViewModelBase : DMDialogVMBase
    {
        /// <summary>
        /// Set by TrySelectMotor to the motor of the selected tree node just before the dialog
        /// result is set to true.
        /// </summary>
        protected DSMotorType selDSMotorType;
        protected MDDouble maxDcLinkVoltage;
        protected DMInverterChannelType DrvChannel;
        protected DriveModuleModel DrvModel;
        protected DriveModule DrvModule;

        private bool isThirdPartyMotorSupported;        
        public bool IsThirdPartySupported
        {
            get { return isThirdPartyMotorSupported; }
            set { SetProperty(ref isThirdPartyMotorSupported, value); }
        }

        private bool isThirdPartyEnabled = false;
        public bool IsThirdPartyEnabled
        {
            get { return isThirdPartyEnabled; }
            set { SetProperty(ref isThirdPartyEnabled, value); }
        }

        /// <summary>
        /// Evaluated on each read. It is false when the vendor list is null, which is its initial
        /// state, or when the list is empty.
        /// </summary>
        public bool HasThirdPartyMotors
        {
            get { return thirdPartyVendorlist != null && thirdPartyVendorlist.Count > 0; }
        }

        protected bool isDatabaseThirdPartySelected = false;
        public bool IsDatabaseThirdPartySelected
        {
            get { return isDatabaseThirdPartySelected; }
            set { SetProperty(ref isDatabaseThirdPartySelected, value); }
        }

        /// <summary>
        /// Starts as null. The internal setter assigns the field without raising a change
        /// notification.
        /// </summary>
        private ObservableCollection<DSVendorType> thirdPartyVendorlist = null;
        public ObservableCollection<DSVendorType> ThirdPartyVendorList
        {
            get { return thirdPartyVendorlist; }
            internal set { thirdPartyVendorlist = value; }
        }
        
        protected DSVendorType selectedThirdPartyVendor = null;
        public DSVendorType SelectedThirdPartyVendor
        {
            get { return selectedThirdPartyVendor; }
            set
            {
                if (SetProperty(ref selectedThirdPartyVendor, value))
                {
                    // Selecting no vendor switches back to this vendor's own catalogue; the field
                    // is set directly so the IsPrivalixProduct setter and its manual input logic
                    // do not run.
                    isPrivalix = (value == null);

                    // The selections are rebuilt before the search is cleared. Clearing the search
                    // raises MotorGroups, so the filter is then applied to the rebuilt groups.
                    UpdateMotorSelections(false, true);
                    SearchMotorType = string.Empty;
                }
            }
        }

        /// <summary>
        /// The inverse view of IsPrivalixProduct. Its setter goes through that property so the
        /// manual input flag and the selection refresh are handled in one place.
        /// </summary>
        public bool IsThirdPartyProduct
        {
            get { return !IsPrivalixProduct; }
            set
            {
                IsPrivalixProduct = !value;

                // After switching to the third-party catalogue, the vendor selection is announced
                // again so a bound vendor selector shows the current value.
                if (!isPrivalix)
                    RaisePropertyChanged("SelectedThirdPartyVendor");
            }
        }
        protected readonly string Vendor_Privalix = "Privalix";
        protected bool isPrivalix = true;
        public virtual bool IsPrivalixProduct
        {
            get { return isPrivalix; }
            set
            {
                if (SetProperty(ref isPrivalix, value))
                {
                    // Manual input is forced only when the third-party catalogue is chosen and no
                    // third-party vendors exist. For example, with a null vendor list it becomes
                    // true; with two vendors it becomes false. The field is written directly so
                    // the IsManualInput setter, which would trigger its own refresh, is skipped.
                    // The change is announced by hand, and the single refresh follows below.
                    isManualInput = !isPrivalix && (thirdPartyVendorlist == null || thirdPartyVendorlist.Count == 0);
                    RaisePropertyChanged("IsManualInput");

                    UpdateMotorSelections(false, true);
                    SearchMotorType = string.Empty;
                }
            }
        }

        protected bool isManualInput = false;
        public bool IsManualInput
        {
            get { return isManualInput; }
            set
            {
                // The selections are refreshed only when the value actually changes.
                if (SetProperty(ref isManualInput, value))
                    UpdateMotorSelections(false, true);
            }
        }

        /// <summary>
        /// Plain flag with no side effects in this class. Imported motors carry their own
        /// IsManualMFiInput value, which is derived during .xeds import.
        /// </summary>
        protected bool isManualMFiInput = false;
        public bool IsManualMFiInput
        {
            get { return isManualMFiInput; }
            set { SetProperty(ref isManualMFiInput, value); }
        }

        private MotorManualDataSheetBaseViewModel manualMotorDataInput = null;
        public MotorManualDataSheetBaseViewModel ManualMotorDataInput
        {
            get { return manualMotorDataInput; }
            set { SetProperty(ref manualMotorDataInput, value); }
        }

        /// <summary>
        /// Created once and exposed without a setter, so bindings always see the same collection
        /// instance. Derived classes fill it through UpdateManualInputMotorUIWrapperList.
        /// </summary>
        private ObservableCollection<ManualInputMotorUIWrapper> mannualInputMotorUIWrapperList = new ObservableCollection<ManualInputMotorUIWrapper>();
        public ObservableCollection<ManualInputMotorUIWrapper> MannualInputMotorUIWrapperList
        {
            get { return mannualInputMotorUIWrapperList; }
        }

        public bool HasManualInputMotorList
        {
            get { return mannualInputMotorUIWrapperList != null && mannualInputMotorUIWrapperList.Count > 0;  }
        }

        protected ManualInputMotorUIWrapper selManualInputMotorUIWrapper = null;
        public ManualInputMotorUIWrapper SelectedManualInputMotorUIWrapper
        {
            get { return selManualInputMotorUIWrapper; }
            set
            {
                // Equals is used instead of SetProperty, so an equal but different wrapper
                // instance is treated as no change and raises nothing.
                if ((selManualInputMotorUIWrapper == null && value == null) ||
                    (selManualInputMotorUIWrapper != null && selManualInputMotorUIWrapper.Equals(value)))
                    return;

                selManualInputMotorUIWrapper = value;
                OnPropertyChanged("SelectedManualInputMotorUIWrapper");

                // A wrapper selection drives the motor only while manual input is on. Its DMMotor
                // becomes selDMMotorType, and the derived UI is asked to refresh as a motor change
                // rather than a brake change.
                if (isManualInput && selManualInputMotorUIWrapper != null)
                {
                    selDMMotorType = selManualInputMotorUIWrapper.DMMotor;
                    UpateManualInputUI(false, true);
                }
            }
        }

        /// <summary>
        /// Empty hooks that derived classes override to rebuild the manual input list and the
        /// manual input editor.
        /// </summary>
        protected virtual void UpdateManualInputMotorUIWrapperList() { }
        protected virtual void UpateManualInputUI(bool raisedFromBrake, bool raisedFromMotorChanged) { }

        private ICommand importManualInputCmd = null;
        public ICommand ImportManualInputCommand
        {
            get
            {
                if (importManualInputCmd == null)
                {
                    // Created lazily on first read and cached, so every binding gets the same
                    // command instance. The other commands in this class follow the same pattern.
                    importManualInputCmd = new RelayCommand(p => { ImportManualMotorData(); });
                }

                return importManualInputCmd;
            }
        }

        protected virtual void ImportManualMotorData() { }
        /// <summary>
        /// Loads a manual motor from a file, choosing the reader by extension. A pool motor file
        /// must have a root element named Motor, which DMMotorType reads itself. A .xeds file is
        /// converted from a data sheet. Any other extension, a wrong root, or any exception gives
        /// null without a message. The extension comparison is case-sensitive, so "a.XEDS" also
        /// gives null.
        /// </summary>
        protected DMMotorType ImportManualMotorData(string dmmotorfilename)
        {
            try
            {
                string ext = Path.GetExtension(dmmotorfilename);
                if (ext == ManualInputPoolPath.MotorFileExtension)
                {
                    XDocument xDoc = XDocument.Load(dmmotorfilename);
                    if (xDoc.Root.Name == "Motor")
                    {
                        DMMotorType dmmotor = new DMMotorType();
                        dmmotor.ReadXml(xDoc.Root);
                        return dmmotor;
                    }
                }
                else if (ext == ".xeds")
                    return ImportXedsFileToManualMotorData(dmmotorfilename);
            }
            catch (Exception) { }
            return null;
        }
        
        /// <summary>
        /// Turns one motor of a .xeds data sheet into a manual input DMMotorType, with its
        /// parameters gathered from the matching parametersets. It returns null when the sheet has
        /// no motors or parametersets, when it belongs to the own vendor, or when the user cancels
        /// the motor choice.
        /// </summary>
        private DMMotorType ImportXedsFileToManualMotorData(string xedsFile)
        {
            MotorDataSheet xeds = ObjSerializer.XmlDeserializeFromFile<MotorDataSheet>(xedsFile);
            if (xeds != null && xeds.Motors != null && xeds.Parametersets != null)
            {
                // The vendor comparison ignores case, so any casing of the own-vendor name is
                // rejected with an information message.
                if (string.Compare(xeds.Vendor.Name, Vendor_Privalix, true) == 0)
                {
                    MessageBox.Show(Vendor_Privalix + " motor xeds files are not allowed to be imported. Please select the desired motor from the " +  Vendor_Privalix + " motor list.", "Import", MessageBoxButton.OK, MessageBoxImage.Information);
                    return null;
                }

                DSMotorType selMotor = null;
                // A sheet with exactly one motor is taken directly. Otherwise the user picks from
                // a dialog that lists motors by OrderCode, with the first one preselected.
                if (xeds.Motors.Length == 1)
                    selMotor = xeds.Motors.FirstOrDefault();
                else
                {
                    DMSimpleSelectionWindow wnd = new DMSimpleSelectionWindow();
                    wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    wnd.Title = "Import motor data";
                    wnd.lblDescription.Text = "Please select a motor.";
                    wnd.lblDescription.FontSize = 16.0;
                    wnd.cmbSeletions.Visibility = System.Windows.Visibility.Visible;
                    wnd.cmbSeletions.ItemsSource = xeds.Motors;
                    wnd.cmbSeletions.DisplayMemberPath = "OrderCode";
                    wnd.cmbSeletions.SelectedValue = xeds.Motors.FirstOrDefault();
                    wnd.Owner = Application.Current.MainWindow;
                    wnd.ShowDialog();
                    // DialogResult is nullable. Only an explicit true takes the selection; closing
                    // or cancelling leaves selMotor null, so the method returns null.
                    if (wnd.DialogResult != null && wnd.DialogResult == true)
                        selMotor = (DSMotorType)wnd.cmbSeletions.SelectedValue;
                }

                if (selMotor != null)
                {
                    // The vendor is copied onto the motor because the pool and export file names
                    // are built from VendorName, OrderCode and ConstructType.
                    selMotor.VendorName = xeds.Vendor?.Name;
                        
                    List<DSParameterType> dspList = new List<DSParameterType>();

                    // get the parameters of motor electric type
                    DSParametersetType dsParametersetType = xeds.Parametersets.ElectricMotorParameterset.FirstOrDefault(ep => ep.ElectricMotorType == selMotor.ElectricMotorType);
                    if (dsParametersetType != null)
                    {
                        foreach (DSParameterType dspt in dsParametersetType.Parameter)
                        {
                            // Electric parameters are added first and assembly parameters after
                            // them. The FirstOrDefault lookups below therefore prefer the electric
                            // entry when a name occurs in both sets.
                            dspList.Add(BaseTypeSerializer.Clone(dspt));
                        }
                    }
                    // get the parameters of mechanical type
                    if (xeds.Parametersets.AssemblyParameterset != null)
                    {
                        // The assembly parameterset is optional. Only the entry whose AssemblyType
                        // equals the motor's AssemblyType contributes parameters.
                        MotorDataSheetParametersetsAssemblyParameterset dsMechanicalType = xeds.Parametersets.AssemblyParameterset.FirstOrDefault(ap => ap.AssemblyType == selMotor.AssemblyType);
                        if (dsMechanicalType != null)
                        {
                            foreach (DSParameterType dspt in dsMechanicalType.Parameter)
                            {
                                dspList.Add(BaseTypeSerializer.Clone(dspt));
                            }
                        }
                    }

                    DSParameterType dspConstructType = dspList.FirstOrDefault(p => p.Name == DataNameType.AC_Motor_Construction_Phases);
                    if (dspConstructType != null && dspConstructType.Data != null)
                    {
                        // The numeric value is cast to int and then to the enum. For example, 3.0
                        // becomes (ConstrTypeType)3.
                        double? dvalue = dspConstructType.Data.GetDoubleValue();
                        if (dvalue != null)
                            selMotor.ConstructType = (ConstrTypeType)(int)dvalue.Value;
                    }

                    DSParameterType dspBrakeType = dspList.FirstOrDefault(p => p.Name == DataNameType.MBrake);
                    if (dspBrakeType != null)
                    {
                        double? dvalue = dspBrakeType.Data.GetDoubleValue();
                        // Any nonzero brake value marks the motor as braked by appending "-brake"
                        // to its electric motor type. For example, a type rendered as E1 becomes
                        // "E1-brake". A zero or missing value leaves the brake type untouched.
                        if (dvalue != null && (int)dvalue != 0)
                            selMotor.MotorbrakeType = selMotor.ElectricMotorType + "-brake";
                    }

                    DSParameterType dspMotorName = dspList.FirstOrDefault(p => p.Name == DataNameType.AC_Motor_Name);
                    // Ensures every imported motor has a name parameter. When the sheet has none,
                    // one is added as a visible string holding the OrderCode.
                    if (dspMotorName == null)
                    {
                        dspMotorName = new DSParameterType() { Name = DataNameType.AC_Motor_Name,
                                                               Data = new CalreTra.TcDriveBase.ParameterTypeData() { Value = selMotor.OrderCode, type = DataTypeType.visibleString } };
                        dspList.Add(dspMotorName);
                    }

                    // The MFi flag is set when either the maximum feedback repetition frequency or
                    // the sensor count MFi option parameter is present.
                    return new DMMotorType()
                    {
                        DatabaseType = selMotor,
                        IsManualInput = true,
                        IsManualMFiInput = dspList.FirstOrDefault(p => p.Name == DataNameType.Max_Feedbk_Repetition_Freq || p.Name == DataNameType.St_Count_Sensor_MFiOption) != null,
                        DatabaseParameters = dspList
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Defaults to true. OnOkButton checks it before saving, and TrySaveManualInputMotor checks
        /// it again.
        /// </summary>
        private bool shouldBeSavedInMaualInputPool = true;
        public bool ShouldBeSavedInMaualInputPool
        {
            get { return shouldBeSavedInMaualInputPool; }
            set { SetProperty(ref shouldBeSavedInMaualInputPool, value); }
        }

        /// <summary>
        /// Gives an empty string when the manual input pool directory is unknown or does not exist.
        /// </summary>
        public string ManualInputPoolFullPath
        {
            get
            {
                var mmiMotors = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Motor);
                if (mmiMotors != null && mmiMotors.Exists)
                    return mmiMotors.FullName;
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores a manual motor in the pool directory under a name built from vendor, order code
        /// and construct type. Nothing happens when saving is off, when the motor or its
        /// DatabaseType is null, or when the pool directory is missing. Any exception is reported
        /// in an error box and not rethrown, so the caller continues.
        /// </summary>
        private void TrySaveManualInputMotor(DMMotorType manualInputDMMotorType)
        {
            try
            {
                if (shouldBeSavedInMaualInputPool && manualInputDMMotorType != null && manualInputDMMotorType.DatabaseType != null)
                {
                    var mmiMotors = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Motor);
                    if (mmiMotors != null && mmiMotors.Exists)
                    {
                        // Builds a character class of all invalid file name characters and strips
                        // them. For example, vendor V1, order code "M/12" and construct C give "V1
                        // M12 C" plus the pool extension.
                        string invalidCharReplacement = string.Format("[{0}]", Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())));
                        var invalidCharRegex = new Regex(invalidCharReplacement, RegexOptions.Compiled);
                        var vendor = $"{manualInputDMMotorType.DatabaseType.VendorName} {manualInputDMMotorType.DatabaseType.OrderCode} {manualInputDMMotorType.DatabaseType.ConstructType}";
                        vendor = invalidCharRegex.Replace(vendor, "") + ManualInputPoolPath.MotorFileExtension;

                        string vendorPath = Path.Combine(mmiMotors.FullName, vendor);
                        bool shouldBeSaved = !File.Exists(vendorPath);
                        if (!shouldBeSaved)
                        {
                            // An existing file is reloaded with the same importer and compared.
                            // Identical data skips the write. Different data asks the user whether
                            // to overwrite or pick another path.
                            DMMotorType existedMotor = ImportManualMotorData(vendorPath);
                            if (DMUtil.IsSameDMMotorType(manualInputDMMotorType, existedMotor))
                                shouldBeSaved = false;
                            else
                            {
                                shouldBeSaved = true;

                                var warningText = new StringBuilder();
                                warningText.AppendLine("The file for the motor is existed but has different data.");
                                warningText.AppendLine("Choose 'Yes' to overwrite the file.");
                                warningText.AppendLine("Choose 'No' to save the file as...");
                                // "Yes" overwrites the pool file; "No" opens a save dialog, and
                                // cancelling it skips saving entirely.
                                if (MessageBox.Show(Application.Current.MainWindow, warningText.ToString(), "Manual input", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    var fileDlg = new SaveFileDialog();
                                    fileDlg.Title = "Save file as";
                                    fileDlg.Filter = $"DriveManager2 exported motor data file (*{ManualInputPoolPath.MotorFileExtension})|*{ManualInputPoolPath.MotorFileExtension}";
                                    fileDlg.RestoreDirectory = true;
                                    fileDlg.InitialDirectory = mmiMotors.FullName;

                                    if (fileDlg.ShowDialog() == true)
                                        vendorPath = fileDlg.FileName;
                                    else
                                        shouldBeSaved = false;
                                }
                            }
                        }

                        if (shouldBeSaved)
                        {
                            XmlWriterSettings xsetting = new XmlWriterSettings();
                            xsetting.Indent = true;
                            xsetting.IndentChars = "\t";
                            // The writer is created on the final path. This overwrites an existing
                            // pool file when the user chose Yes, or writes to the path picked in
                            // the save dialog.
                            using (XmlWriter xWriter = XmlWriter.Create(vendorPath, xsetting))
                            {
                                manualInputDMMotorType.WriteXml(xWriter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to save the file.\r\n{ex.Message}", "Save maual input motor file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private ICommand exportManualInputCmd = null;
        public ICommand ExportManualInputCommand
        {
            get
            {
                if (exportManualInputCmd == null)
                {
                    exportManualInputCmd = new RelayCommand(p => { ExportManualMotorData(); });
                }

                return exportManualInputCmd;
            }
        }

        /// <summary>
        /// Exports the motor currently entered in the manual editor. It validates the input and
        /// converts it to a DMMotorType, then lets the user choose a path. The format follows the
        /// extension the user picks. Any failure outside the .xeds building step shows a generic
        /// failure message.
        /// </summary>
        private void ExportManualMotorData()
        {
            try
            {
                if (ManualMotorDataInput == null)
                    return;
    
                if (!manualMotorDataInput.Validate(false, true, false))
                    return;

                if (manualMotorDataInput.TryGetInputDMMotorType(out DMMotorType DMMotor, false, true))
                {
                    if (DMMotor.DatabaseType == null)
                        return;

                    SaveFileDialog fileDlg = new SaveFileDialog();
                    fileDlg.Title = "Export motor data file";
                    fileDlg.RestoreDirectory = true;
                    string strFilter = $"DriveManager2 exported motor data file (*{ManualInputPoolPath.MotorFileExtension})|*{ManualInputPoolPath.MotorFileExtension}";
                    // The .xeds option is offered only for the UltraNC and three construct types.
                    // Other motors can be exported only in the pool motor format.
                    if (DMMotor.DatabaseType.ConstructType == ConstrTypeType.UltraNC || DMMotor.DatabaseType.ConstructType == ConstrTypeType.three)
                        strFilter += "|Motor xeds file (*.xeds)|*.xeds";
                    fileDlg.Filter = strFilter;

                    string invalidCharReplacement = string.Format("[{0}]", Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())));
                    var invalidCharRegex = new Regex(invalidCharReplacement, RegexOptions.Compiled);
                    var vendor = $"{DMMotor.DatabaseType.VendorName} {DMMotor.DatabaseType.OrderCode} {DMMotor.DatabaseType.ConstructType}";
                    vendor = invalidCharRegex.Replace(vendor, "");
                    // The suggested name uses the same cleaned vendor, order code and construct
                    // type scheme as the pool files.
                    string strFileName = $"{vendor}{ManualInputPoolPath.MotorFileExtension}";
                    fileDlg.FileName = strFileName;

                    if (fileDlg.ShowDialog() == true)
                    {
                        string fileExt = System.IO.Path.GetExtension(fileDlg.FileName);
                        if (fileExt == ManualInputPoolPath.MotorFileExtension)
                        {
                            XmlWriterSettings xsetting = new XmlWriterSettings();
                            xsetting.Indent = true;
                            xsetting.IndentChars = "\t";
                            using (XmlWriter xWriter = XmlWriter.Create(fileDlg.FileName, xsetting))
                            {
                                DMMotor.WriteXml(xWriter);
                            }
                        }
                        else if (fileExt == ".xeds")
                        {
                            if (DMMotor?.DatabaseType != null && DMMotor != null && DMMotor.DatabaseParameters?.Count > 0)
                            {
                                //other vendors/Manual pool or Search By windows export
                                DSMotorType dsMotor = DMMotor.DatabaseType;
                                List<DSParameterType> dsParameters = DMMotor.DatabaseParameters;
                                try
                                {
                                    MotorDataSheet xedsFile = new MotorDataSheet();
                                    // Empty values get defaults: data version 1.0.0, and vendor
                                    // "ThirdParty" with display name "Third Party". Spaces are
                                    // removed only from the vendor name, so "My Vendor" becomes
                                    // Name "MyVendor" and DisplayName "My Vendor".
                                    xedsFile.DataVersion = string.IsNullOrEmpty(dsMotor.DataVersion) ? "1.0.0" : dsMotor.DataVersion;

                                    string vendorName = string.IsNullOrEmpty(dsMotor.VendorName) ? "ThirdParty" : dsMotor.VendorName.Replace(" ", "");
                                    string vendorDisplayName = string.IsNullOrEmpty(dsMotor.VendorName) ? "Third Party" : dsMotor.VendorName;
                                    xedsFile.Vendor = new DSVendorType() { Name = vendorName, DisplayName = new NameType[1] { new NameType(vendorDisplayName) } };

                                    // The group follows the same rule. Spaces are removed from the
                                    // type value but kept in the display name and comment, and
                                    // "Customized" is used when no group is set.
                                    string groupTypeValue = string.IsNullOrEmpty(dsMotor.GroupType) ? "Customized" : dsMotor.GroupType.Replace(" ", "");
                                    string groupDisplayName = string.IsNullOrEmpty(dsMotor.GroupType) ? "Customized" : dsMotor.GroupType;
                                    xedsFile.MotorGroups = new DSMotorGroupType[]
                                    {
                                        new DSMotorGroupType()
                                        {
                                            Type = new MotorGroupTypeType() { Value = groupTypeValue },
                                            DisplayName = new NameType[] { new NameType(groupDisplayName) },
                                            Comment = new NameType[] { new NameType(groupDisplayName) }
                                        }
                                    };

                                    // The sheet holds just this motor. All its parameters go into
                                    // one electric parameterset keyed by its electric type, with
                                    // no assembly set. On re-import they are therefore all
                                    // collected from the electric set.
                                    xedsFile.Motors = new DSMotorType[1] { dsMotor };

                                    xedsFile.Parametersets = new MotorDataSheetParametersets()
                                    {
                                        ElectricMotorParameterset = new DSParametersetType[]
                                        {
                                            new DSParametersetType()
                                            {
                                                ElectricMotorType = dsMotor.ElectricMotorType,
                                                Parameter = dsParameters.ToArray()
                                            }
                                        }
                                    };

                                    // The sheet is serialized and parsed back so that the XML can
                                    // be patched before it is written. The declared encoding is
                                    // set to UTF-8.
                                    XDocument xDoc = XDocument.Parse(ObjSerializer.XmlSerializeToString(xedsFile));
                                    xDoc.Declaration.Encoding = "UTF-8";

                                    // The motor's group type is appended as a child element of the
                                    // single Motor element. If that element is missing, the
                                    // resulting exception is caught below and no file is written.
                                    System.Xml.XPath.Extensions.XPathSelectElement(xDoc.Root, $"Motors/Motor").Add(new XElement("GroupType", groupTypeValue));

                                    // Each Parameter element has its Data replaced with one
                                    // produced from the matching parameter object. Single throws
                                    // when a name matches zero parameters or more than one, which
                                    // ends the .xeds export through the inner catch.
                                    foreach (XElement eleParams in System.Xml.XPath.Extensions.XPathSelectElements(xDoc.Root, $"Parametersets/ElectricMotorParameterset/Parameter"))
                                    {
                                        XElement eleParamName = eleParams.Element(XName.Get("Name"));
                                        XElement eleDataEntry = eleParams.Element(XName.Get("Data"));
                                        if (eleDataEntry != null && eleParamName != null)
                                        {
                                            string sName = eleParamName.Value;
                                            DSParameterType dspFound = dsParameters.Single(p => sName.Equals(p.Name.ToString()));
                                            if (dspFound?.Data != null)
                                            {
                                                // The old Data is removed and the new one is
                                                // appended at the end of the Parameter element, so
                                                // Data ends up after the element's other children.
                                                eleDataEntry.Remove();
                                                XElement eleNewData = BaseTypeSerializer.GetXElement(dspFound.Data, "Data");

                                                // set the unit type from enum to string
                                                DataSheetDataUnitType dsUnitSiNumerator = dspFound.Data.unitSiNumerator;
                                                XAttribute xawNewUnitSiNumerator = eleNewData.Attribute(XName.Get("unitSiNumerator"));
                                                // A unit attribute is rewritten to its XML enum text
                                                // only when it is present and its unit is not none.
                                                // Otherwise it keeps the serializer's value.
                                                if (xawNewUnitSiNumerator != null && dsUnitSiNumerator != DataSheetDataUnitType.none)
                                                {
                                                    string xmlUnitSiNumerator = EnumHelper.GetXmlEnumAttributeValueFromEnum(dsUnitSiNumerator);
                                                    xawNewUnitSiNumerator.Value = xmlUnitSiNumerator;
                                                }
                                                DataSheetDataUnitType dsUnitSiDenominator = dspFound.Data.unitSiDenominator;
                                                XAttribute xawNewUnitSiDenominator = eleNewData.Attribute(XName.Get("unitSiDenominator"));
                                                if (xawNewUnitSiDenominator != null && dsUnitSiDenominator != DataSheetDataUnitType.none)
                                                {
                                                    string xmlUnitSiDenominator = EnumHelper.GetXmlEnumAttributeValueFromEnum(dsUnitSiDenominator);
                                                    xawNewUnitSiDenominator.Value = xmlUnitSiDenominator;
                                                }

                                                eleParams.Add(eleNewData);
                                            }
                                        }
                                    }

                                    // The file is created only after every patch has succeeded, so
                                    // an exception earlier in the .xeds branch writes nothing.
                                    XmlWriterSettings xsetting = new XmlWriterSettings();
                                    xsetting.Indent = true;
                                    xsetting.IndentChars = "\t";
                                    using (XmlWriter xWriter = XmlWriter.Create(fileDlg.FileName, xsetting))
                                    {
                                        xDoc.WriteTo(xWriter);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors from building the .xeds file are only traced, with
                                    // the inner exception message when there is one. They are not
                                    // shown in a message box.
                                    System.Diagnostics.Trace.TraceError(ex.Message + "\r" + ex.InnerException?.Message);
                                }
                            }
                        }
                        MessageBox.Show(Application.Current.MainWindow, $"{fileDlg.FileName} is successfully saved.", "Export");
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Application.Current.MainWindow, "Failed to export motor data.", "Export");
            }
        }
        
        /// <summary>
        /// Unfiltered group tree filled by derived classes. Bindings read the filtered MotorGroups
        /// view instead.
        /// </summary>
        protected ObservableCollection<MotorGroupTreeViewModel> motorGroups = new ObservableCollection<MotorGroupTreeViewModel>();

        /// <summary>
        /// Walks the filtered groups in order and returns the first selected motor node any group
        /// reports through the ref argument. Returns null when nothing is selected.
        /// </summary>
        protected MotorTreeViewModel GetSelectedMotorTree()
        {
            MotorTreeViewModel mTreeVM = null;
            foreach (var vm in MotorGroups)
            {
                vm.GetSelectedTargetType(ref mTreeVM);
                if (mTreeVM != null)
                    return mTreeVM;
            }
            return null;
        }

        private ICommand trySelectedMotorCommand = null;
        public ICommand TrySelectMotorCommand
        {
            get
            {
                if (trySelectedMotorCommand == null)
                {
                    trySelectedMotorCommand = new RelayCommand(p => { TrySelectMotor(); });
                }

                return trySelectedMotorCommand;
            }
        }

        /// <summary>
        /// Closes the dialog with a true result only when a node with a non-null Motor is selected,
        /// after storing that motor in selDSMotorType.
        /// </summary>
        protected virtual void TrySelectMotor()
        {
            var mtVM = GetSelectedMotorTree();
            if (mtVM != null && mtVM.Motor != null)
            {
                selDSMotorType = mtVM.Motor;
                if (SelfAsDialog != null)
                    SelfAsDialog.DialogResult = true;
            }
        }

        private ICommand checkIfAMotorSelectedCommand = null;
        public ICommand CheckIfAMotorSelectedCommand
        {
            get
            {
                if (checkIfAMotorSelectedCommand == null)
                {
                    checkIfAMotorSelectedCommand = new RelayCommand(p => { CheckIfAMotorSelected(); });
                }

                return checkIfAMotorSelectedCommand;
            }
        }

        protected virtual void CheckIfAMotorSelected() { }

        /// <summary>
        /// Virtual auto-property. Derived classes decide how the chosen motor is exposed.
        /// </summary>
        public virtual DMMotorType SelectedDMMotor
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by a manual wrapper selection or by OnOkButton from the manual editor.
        /// </summary>
        protected DMMotorType selDMMotorType;
        private string searchMotorType = string.Empty;

        public string SearchMotorType
        {
            get { return searchMotorType; }
            set
            {
                // A new search text raises IsSearchEnabled and MotorGroups so bindings re-run the
                // filter.
                if (SetProperty(ref searchMotorType, value))
                {
                    RaisePropertyChanged("IsSearchEnabled");
                    RaisePropertyChanged("MotorGroups");
                }
            }
        }

        private ICommand clearSearchCommand = null;
        public ICommand ClearSearchCommand
        {
            get
            {
                if (clearSearchCommand == null)
                {
                    clearSearchCommand = new RelayCommand(p => { ClearSearch(); });
                }

                return clearSearchCommand;
            }
        }

        private void ClearSearch()
        {
            SearchMotorType = string.Empty;
        }

        public bool IsSearchEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(searchMotorType);
            }
        }

        /// <summary>
        /// Starts as Unknown. A change refreshes the selections and clears the search, like the
        /// catalogue switches.
        /// </summary>
        protected PrivalixMotorShaft shaft = PrivalixMotorShaft.Unknown;
        public PrivalixMotorShaft ShaftType
        {
            get
            {
                return shaft;
            }
            set
            {
                if (SetProperty(ref shaft, value))
                {
                    UpdateMotorSelections(false, true);
                    SearchMotorType = string.Empty;
                }
            }
        }

        private bool isDriveSettingsVisible = false;
        public bool IsDriveSettingsVisible
        {
            get { return isDriveSettingsVisible; }
            set { SetProperty(ref isDriveSettingsVisible, value); }
        }

        public IEnumerable<MotorGroupTreeViewModel> MotorGroups
        {
            get
            {
                // The query is lazy, so this runs only when a binding enumerates it. Every group
                // enumerated gets the search text as its child filter, even one that is then
                // rejected, and an empty search resets the child filters.
                return motorGroups.Where(vm =>
                {
                    vm.ChildrenFilter = this.SearchMotorType;

                    // An empty search, or a group without text, always passes.
                    if (string.IsNullOrEmpty(SearchMotorType) || string.IsNullOrEmpty(vm.Text))
                        return true;

                    // Case-insensitive prefix match where an X on either side matches any
                    // character. The search is cut to the group text length. For example, group
                    // "AM8X" with search "am81" matches, because position 3 is X; "AM7" fails at
                    // index 2; "AM8123" is compared as "AM81".
                    string vmText = vm.Text.ToUpper();
                    string searchText = SearchMotorType.ToUpper();
                    if (searchText.Length > vmText.Length)
                        searchText = searchText.Substring(0, vmText.Length);

                    for (int i = 0; i < searchText.Length; i++)
                    {
                        if (vmText[i].Equals('X'))
                            continue;

                        if (searchText[i].Equals('X'))
                            continue;

                        if (!vmText[i].Equals(searchText[i]))
                            return false;
                    }
                    return true;
                });
            }
        }

        /// <summary>
        /// Defaults to true. Changing it refreshes the selections but keeps the search text.
        /// </summary>
        private bool showOnlyMostSuitableMotors = true;
        public bool ShowOnlyMostSuitableMotors
        {
            get
            {
                return showOnlyMostSuitableMotors;
            }
            set
            {
                if (SetProperty(ref showOnlyMostSuitableMotors, value))
                {
                    UpdateMotorSelections(false, true);
                }
            }
        }

        /// <summary>
        /// Empty refresh hook. The catalogue, shaft, manual input and suitability setters call it
        /// with (false, true).
        /// </summary>
        protected virtual void UpdateMotorSelections(bool raisedFromBrake = false, bool raisedFromMotorChanged = true) { }

        /// <summary>
        /// In manual input mode the dialog completes only when the editor exists, validates, and
        /// yields a motor into selDMMotorType. If any step fails, the base handler is not called
        /// and the dialog stays open. A failed pool save is only reported and does not stop
        /// completion. Outside manual mode the base handler runs directly.
        /// </summary>
        internal override async Task OnOkButton()
        {
            if (isManualInput)
            {
                if (ManualMotorDataInput != null &&
                    ManualMotorDataInput.Validate(false, true, false) && 
                    ManualMotorDataInput.TryGetInputDMMotorType(out selDMMotorType, false, true))
                {
                    if (shouldBeSavedInMaualInputPool)
                        TrySaveManualInputMotor(selDMMotorType);

                    await base.OnOkButton();
                }
            }
            else
                await base.OnOkButton();
        }
    }
}
