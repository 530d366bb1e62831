/*
 * Backs the format-choice page of an export wizard. Seven relay commands each set the private
 * Format property, and its setter updates the per-format Selected flags, HasChanges and IsReady.
 * TDMS, DAT and JPEG clicks only take effect while BtnEnabled is true. CSV, BIN and database
 * server clicks only take effect while BtnCSVEnabled is true, and SVD always does. Both flags are
 * computed once in the constructor from the project's feature check, its data pool and a
 * simple-export check. SaveCurrentState records the current format as a baseline, and HasChanges
 * afterwards tells whether the pick differs from it.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class FormatSelectorVM : TwinCAT.Measurement.WizardBase.UserControlViewModelBase
    {
        /// <summary>
        /// Baseline format stored by SaveCurrentState, which Format's setter compares against to
        /// set HasChanges. Until the first save it holds the enum's default value, the same as the
        /// initial format, so HasChanges stays false until a different format is picked.
        /// </summary>
        private TwinCAT.Scope2.Communications.ExportFormat oldFormat;

        /// <summary>
        /// The title passed to the base class is the same resource string that Format later raises
        /// as its property name in change notifications.
        /// </summary>
        public FormatSelectorVM(ScopeProject Project) : base(TwinCAT.Measurement.Scope.API.Properties.Resource.FormatSelectorVM_FormatSelectorVM_Format)
        {
            // CanNext and IsReady are set before any format is picked, so the wizard can
            // move on with the default Format value.
            CanNext = true;
            IsReady = true;
            functionality = 0;
            // The commands are built before BtnEnabled and BtnCSVEnabled are assigned below. This
            // order works because each lambda reads its flag when it runs, not when it is created.
            BtnCSV_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                // A click while the gate is off does nothing, so Format, IsReady and the Selected
                // flags stay as they were.
                if (BtnCSVEnabled)
                {
                    Format = ExportFormat.CSV;
                    IsReady = true;
                }

            });

            BtnTDMS_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
             action: o =>
             {
                 if (BtnEnabled)
                 {
                     Format = ExportFormat.TDMS;
                     IsReady = true;
                 }

             });

            BtnDAT_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                if (BtnEnabled)
                {
                    Format = ExportFormat.DAT;
                    IsReady = true;
                }

            });

            BtnBIN_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                // BIN shares the CSV gate, so both formats become available together.
                if (BtnCSVEnabled)
                {
                    Format = ExportFormat.BIN;
                    IsReady = true;
                }

            });

            BtnSVD_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                // SVD has no gate and can always be chosen.
                Format = ExportFormat.SVD;
                IsReady = true;

            });

            BtnDB_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                // The database server target uses the same gate as CSV and BIN.
                if (BtnCSVEnabled)
                {
                    Format = ExportFormat.DataBaseServer;
                    IsReady = true;
                }

            });

            BtnJPEG_Click = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(
            action: o =>
            {
                // JPEG shares its gate with TDMS and DAT.
                if (BtnEnabled)
                {
                    Format = ExportFormat.JPEG;
                    IsReady = true;
                }

            });

            // TDMS, DAT and JPEG depend on the project's ExportDiadem feature check.
            BtnEnabled = Project.TryValidateFeatureInter(Features.ExportDiadem);
            // CSV, BIN and database export open when any data pool member is an AdsAcquisition, or
            // else when the static simple-export check passes. Because || short-circuits, that
            // check is not called once an ADS member is found.
            BtnCSVEnabled = Project.DataPool.SubMember.Any(x => x is AdsAcquisition) || ScopeProjectBase.TryValidateSimpleExport(1);
            // The information text is chosen from the flag's value at construction only, and a
            // later change to BtnCSVEnabled does not update it.
            if (this.BtnCSVEnabled)
            {
                InformationText = TwinCAT.Measurement.Scope.API.Properties.Resource.Export_Wizard_FormatSelector_Information;
            }
            else
            {
                InformationText = "You need a Professional or Professional Trial licence to export data from non ADS source to CSV or BIN";
            }
            // Assigned last, and the setter raises VisibleFormats only if ALL differs from the
            // field's current value.
            VisibleFormats = VisibleExportFormats.ALL;
        }

        private ExportFormat format;
        public ExportFormat Format
        {
            get { return format; }
            // Private, so inside this class only the click commands change the format.
            private set
            {
                // Setting the same value again is a no-op, so clicking the already selected button
                // raises no notifications and leaves HasChanges alone.
                if (format != value)
                {
                    format = value;

                    // The Selected flags are refreshed before Format's own notification, so
                    // listeners to Format already see matching flags.
                    RefreshButtons();
                    // Example: after SaveCurrentState with CSV, picking TDMS gives HasChanges
                    // true, and going back to CSV gives false again.
                    HasChanges = !(oldFormat == format);
                    RaisePropertyChanged(TwinCAT.Measurement.Scope.API.Properties.Resource.FormatSelectorVM_FormatSelectorVM_Format);
                    IsReady = true;
                }
            }
        }
        /// <summary>
        /// One Selected flag per format follows. RefreshButtons keeps exactly one true when Format
        /// equals one of the seven handled values, and all false otherwise.
        /// </summary>
        private bool csvSelected;

        public bool CSVSelected
        {
            get { return csvSelected; }
            set
            {
                if (csvSelected != value)
                {
                    csvSelected = value;
                    RaisePropertyChanged("CSVSelected");
                }
            }
        }

        private bool tdmsSelected;

        public bool TDMSSelected
        {
            get { return tdmsSelected; }
            set
            {
                if (tdmsSelected != value)
                {
                    tdmsSelected = value;
                    RaisePropertyChanged("TDMSSelected");
                }
            }
        }

        private bool datSelected;

        public bool DATSelected
        {
            get { return datSelected; }
            set
            {
                if (datSelected != value)
                {
                    datSelected = value;
                    RaisePropertyChanged("DATSelected");
                }
            }
        }

        private bool binSelected;

        public bool BINSelected
        {
            get { return binSelected; }
            set
            {
                if (binSelected != value)
                {
                    binSelected = value;
                    RaisePropertyChanged("BINSelected");
                }
            }
        }

        private bool svdSelected;

        public bool SVDSelected
        {
            get { return svdSelected; }
            set
            {
                if (svdSelected != value)
                {
                    svdSelected = value;
                    RaisePropertyChanged("SVDSelected");
                }
            }
        }

        private bool dbSelected;

        public bool DBSelected
        {
            get { return dbSelected; }
            set
            {
                if (dbSelected != value)
                {
                    dbSelected = value;
                    RaisePropertyChanged("DBSelected");
                }
            }
        }

        private bool jpegSelected;

        public bool JPEGSelected
        {
            get { return jpegSelected; }
            set
            {
                if (jpegSelected != value)
                {
                    jpegSelected = value;
                    RaisePropertyChanged("JPEGSelected");
                }
            }
        }

        private System.Windows.Input.ICommand btnCSV_Click;
        /// <summary>
        /// The setter assigns without raising a change notification, so a replaced command is not
        /// announced to bound controls. The constructor assigns all seven commands.
        /// </summary>
        public System.Windows.Input.ICommand BtnCSV_Click
        {
            get
            {
                return btnCSV_Click;
            }
            set
            {
                if (btnCSV_Click != value)
                {
                    btnCSV_Click = value;
                }
            }
        }
        private System.Windows.Input.ICommand btnTDMS_Click;
        public System.Windows.Input.ICommand BtnTDMS_Click
        {
            get
            {
                return btnTDMS_Click;
            }
            set
            {
                if (btnTDMS_Click != value)
                {
                    btnTDMS_Click = value;
                }
            }
        }
        private System.Windows.Input.ICommand btnDAT_Click;
        public System.Windows.Input.ICommand BtnDAT_Click
        {
            get
            {
                return btnDAT_Click;
            }
            set
            {
                if (btnDAT_Click != value)
                {
                    btnDAT_Click = value;
                }
            }
        }

        private System.Windows.Input.ICommand btnBIN_Click;
        public System.Windows.Input.ICommand BtnBIN_Click
        {
            get
            {
                return btnBIN_Click;
            }
            set
            {
                if (btnBIN_Click != value)
                {
                    btnBIN_Click = value;
                }
            }
        }
        private System.Windows.Input.ICommand btnSVD_Click;
        public System.Windows.Input.ICommand BtnSVD_Click
        {
            get
            {
                return btnSVD_Click;
            }
            set
            {
                if (btnSVD_Click != value)
                {
                    btnSVD_Click = value;
                }
            }
        }
        private System.Windows.Input.ICommand btnDB_Click;
        public System.Windows.Input.ICommand BtnDB_Click
        {
            get
            {
                return btnDB_Click;
            }
            set
            {
                if (btnDB_Click != value)
                {
                    btnDB_Click = value;
                }
            }
        }

        private System.Windows.Input.ICommand btnJPEG_Click;
        public System.Windows.Input.ICommand BtnJPEG_Click
        {
            get
            {
                return btnJPEG_Click;
            }
            set
            {
                if (btnJPEG_Click != value)
                {
                    btnJPEG_Click = value;
                }
            }
        }


        private VisibleExportFormats _VisibleFormats;
        public VisibleExportFormats VisibleFormats
        {
            get { return _VisibleFormats; }
            set
            {
                if (_VisibleFormats != value)
                {
                    _VisibleFormats = value;
                    VisibleFormatsChanged();
                }
            }
        }
        /// <summary>
        /// Single place that raises the VisibleFormats notification, called by its setter only on a
        /// real change.
        /// </summary>
        private void VisibleFormatsChanged()
        {
            RaisePropertyChanged("VisibleFormats");
        }

        private bool btnEnabled;

        /// <summary>
        /// Gate for the TDMS, DAT and JPEG clicks. It is read when a command runs, so changing it
        /// later affects the next clicks.
        /// </summary>
        public bool BtnEnabled
        {
            get { return btnEnabled; }
            set
            {
                if (btnEnabled != value)
                {
                    btnEnabled = value;
                    RaisePropertyChanged("BtnEnabled");
                }
            }
        }

        private bool btnCSVEnabled;

        /// <summary>
        /// Gate for the CSV, BIN and database server clicks, and at construction the choice of
        /// InformationText.
        /// </summary>
        public bool BtnCSVEnabled
        {
            get { return btnCSVEnabled; }
            set
            {
                if (btnCSVEnabled != value)
                {
                    btnCSVEnabled = value;
                    RaisePropertyChanged("BtnCSVEnabled");
                }
            }
        }


        /// <summary>
        /// Each assignment goes through a setter that raises only when its flag actually flips. A
        /// switch from CSV to TDMS therefore raises only CSVSelected and TDMSSelected.
        /// </summary>
        private void RefreshButtons()
        {
            CSVSelected = Format == ExportFormat.CSV;
            TDMSSelected = Format == ExportFormat.TDMS;
            DATSelected = Format == ExportFormat.DAT;
            BINSelected = Format == ExportFormat.BIN;
            SVDSelected = Format == ExportFormat.SVD;
            DBSelected = Format == ExportFormat.DataBaseServer;
            JPEGSelected = Format == ExportFormat.JPEG;
        }

        /// <summary>
        /// Overrides the base hook by copying the backing field directly and clearing HasChanges.
        /// The current pick becomes the new baseline without a Format notification being raised.
        /// </summary>
        protected override void SaveCurrentState()
        {
            this.oldFormat = this.format;
            HasChanges = false;
        }
    }
}
