/*
 * Lets the user pick one export format through five button commands, and exposes one "selected"
 * flag per format for the button visuals. Each command writes the private Format setter, which
 * updates the flags, compares the choice with the saved format to set HaveChanges, and marks the
 * page ready. TDMS and DAT are accepted only when BtnEnabled is true, which the constructor
 * derives from the current product level. SaveCurrentState and ResetToOldState store and restore
 * the chosen format through oldFormat.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib.Properties;
using System;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// ViewModel class for format selecion via buttons in UserControl FormatSelector.xaml
    /// </summary>
    public class FormatSelectorVM : UserControlViewModelBase
    {        
        public FormatSelectorVM()
            : base("Format")
        {
            functionality = 0;

            // Next stays unavailable until a format is chosen.
            this.CanNext = false;
            //initializing the commands and buttons to notif user of the needed input
            this.BtnCSV_Click = new RelayCommand(new Action<object>((o) =>
            {
                // IsReady is set here as well because the Format setter does nothing when the same
                // format is clicked again.
                this.Format = ExportFormat.CSV;
                this.IsReady = true;

                return;
            }));

            this.BtnTDMS_Click = new RelayCommand(new Action<object>((o) =>
            {
                // Ignored unless the product level enabled these buttons; the CSV, BIN and SVD
                // commands have no such check.
                if (this.BtnEnabled)
                {
                    this.Format = ExportFormat.TDMS;
                    this.IsReady = true;
                }

                return;
            }));

            this.BtnDAT_Click = new RelayCommand(new Action<object>((o) =>
            {
                if (this.BtnEnabled)
                {
                    this.Format = ExportFormat.DAT;
                    this.IsReady = true;
                }

                return;
            }));

            this.BtnBIN_Click = new RelayCommand(new Action<object>((o) =>
            {
                this.Format = ExportFormat.BIN;
                this.IsReady = true;

                return;
            }));

            this.BtnSVD_Click = new RelayCommand(new Action<object>((o) =>
            {
                this.Format = ExportFormat.SVD;
                this.IsReady = true;

                return;
            }));

            Scope2ProductLevel Type = ScopeViewControl.GetCurrentProductLevel();
            // ULTIMATE is the only product level that enables the TDMS and DAT commands. The
            // commands read BtnEnabled only when they run, so setting it after creating them is
            // enough.
            this.BtnEnabled = Type == Scope2ProductLevel.ULTIMATE;
            this.InformationText = Resources.Export_Wizard_FormatSelector_Info;
        }



        private ExportFormat format;
        /// <summary>
        /// Auswahl des Formats
        /// </summary>
        public ExportFormat Format
        {
            get
            {
                return this.format;
            }
            // Private, so only the commands and ResetToOldState change the format. A value equal
            // to the current one returns without any notification or flag update.
            private set
            {
                if(this.format != value)
                {
                    this.format = value;
                    RefreshButtons();
                    // Example: with CSV saved, clicking BIN sets HaveChanges to true, and clicking
                    // CSV again sets it back to false.
                    this.HaveChanges = (this.oldFormat == this.format) ? false : true;
                    this.RaisePropertyChanged("Format");
                    this.IsReady = true;
                }
            }
        }

        #region Konfigurations für Buttons

        /// <summary>
        /// In this class each selected flag is written only by RefreshButtons.
        /// </summary>
        private bool csvSelected;
        public bool CSVSelected
        {
            get
            {
                return this.csvSelected;
            }
            set
            {
                if (this.csvSelected != value)
                {
                    this.csvSelected = value;
                    this.RaisePropertyChanged("CSVSelected");
                }
            }
        }

        private bool tdmsSelected;
        public bool TDMSSelected
        {
            get
            {
                return this.tdmsSelected;
            }
            set
            {
                if (this.tdmsSelected != value)
                {
                    this.tdmsSelected = value;
                    this.RaisePropertyChanged("TDMSSelected");
                }
            }
        }

        private bool datSelected;
        public bool DATSelected
        {
            get
            {
                return this.datSelected;
            }
            set
            {
                if (this.datSelected != value)
                {
                    this.datSelected = value;
                    this.RaisePropertyChanged("DATSelected");
                }
            }
        }

        private bool binSelected;
        public bool BINSelected
        {
            get
            {
                return this.binSelected ;
            }
            set
            {
                if (this.binSelected  != value)
                {
                    this.binSelected  = value;
                    this.RaisePropertyChanged("BINSelected");
                }
            }
        }

        private bool svdSelected;
        public bool SVDSelected
        {
            get
            {
                return this.svdSelected;
            }
            set
            {
                if (this.svdSelected != value)
                {
                    this.svdSelected = value;
                    this.RaisePropertyChanged("SVDSelected");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The command properties raise no change notification; the constructor assigns each of
        /// them once.
        /// </summary>
        private ICommand btnCSV_Click;
        public ICommand BtnCSV_Click
        {
            get
            {
                return this.btnCSV_Click;
            }
            set
            {
                if (this.btnCSV_Click != value)
                {
                    this.btnCSV_Click= value;
                }
            }
        }

        private ICommand btnTDMS_Click;
        public ICommand BtnTDMS_Click
        {
            get
            {
                return this.btnTDMS_Click;
            }
            set
            {
                if (this.btnTDMS_Click != value)
                {
                    this.btnTDMS_Click = value;
                }
            }
        }

        private ICommand btnDAT_Click;
        public ICommand BtnDAT_Click
        {
            get
            {
                return this.btnDAT_Click;
            }
            set
            {
                if (this.btnDAT_Click != value)
                {
                    this.btnDAT_Click = value;
                }
            }
        }

        private ICommand btnBIN_Click;
        public ICommand BtnBIN_Click
        {
            get
            {
                return this.btnBIN_Click;
            }
            set
            {
                if (this.btnBIN_Click != value)
                {
                    this.btnBIN_Click = value;
                }
            }
        }

        private ICommand btnSVD_Click;
        public ICommand BtnSVD_Click
        {
            get
            {
                return this.btnSVD_Click;
            }
            set
            {
                if (this.btnSVD_Click != value)
                {
                    this.btnSVD_Click = value;
                }
            }
        }
        #endregion


        /// <summary>
        /// enables the TDMS and DAT buttons, depending on the product level
        /// </summary>
        private bool btnEnabled;
        /// <summary>
        /// Set once in the constructor from the product level. The view can bind to it, and the
        /// TDMS and DAT commands also check it before acting.
        /// </summary>
        public bool BtnEnabled
        {
            get { return btnEnabled; }
            set 
            {
                if (btnEnabled != value)
                {
                    this.btnEnabled = value;
                    this.RaisePropertyChanged("BtnEnabled");
                }
            }
        }


        /// <summary>
        /// updates the buttons for the user to notif which one is selected
        /// </summary>
        private void RefreshButtons()
        {
            // Sets all five flags every time, so exactly one is true when Format is one of these
            // five formats, and all are false otherwise.
            this.CSVSelected = (this.Format == ExportFormat.CSV) ? true : false;
            this.TDMSSelected = (this.Format == ExportFormat.TDMS) ? true : false;
            this.DATSelected = (this.Format == ExportFormat.DAT) ? true : false;
            this.BINSelected = (this.Format == ExportFormat.BIN) ? true : false;
            this.SVDSelected = (this.Format == ExportFormat.SVD) ? true : false;
        }


        public override void RefreshCurrentView()
        {
            //Nothing to do here
        }

        public override void ResetToOldState()
        {
            // Order matters here. HaveChanges is cleared first, and the Format setter then
            // recomputes it as false because the restored format equals oldFormat. IsReady is
            // cleared last to override the true that the setter assigns.
            this.HaveChanges = false;
            this.Format = this.oldFormat;
            this.IsReady = false;
        }

        /// <summary>
        /// Until SaveCurrentState runs, this holds the enum's default value.
        /// </summary>
        private ExportFormat oldFormat;
        protected override void SaveCurrentState()
        {
            // Reads the backing field directly, which gives the same value as Format.
            this.oldFormat = this.format;
            this.HaveChanges = false;
        }

 
    }
}
