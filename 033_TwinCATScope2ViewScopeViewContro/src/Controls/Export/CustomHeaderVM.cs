/*
 * Edits an export header configuration as a 17-entry boolean array, with one entry per bit of a
 * HeaderKonfig value, so that each bit can be bound to its own checkbox. The constructor unpacks
 * the given configuration into HeaderProperties and adjusts the page to the export format. The
 * Header property packs the array back into a HeaderKonfig on every read. SaveCurrentState stores
 * that packed value and ResetToOldState unpacks it again, so the saved state is a plain number
 * rather than a copy of the array.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class CustomHeaderVM:UserControlViewModelBase
    {
        public CustomHeaderVM(HeaderKonfig Header, ExportFormat Format)
            : base("")
        {
            this.CanNext = true;

            this.HeaderProperties = ConvertToBoolArray(Header);

            functionality = 8;
            base.RaisePropertyChanged("HeaderProperties");

            // Formats other than CSV and BIN leave both enabled flags false and Heading unset.
            if (Format == ExportFormat.CSV)
            {
                this.DataTypeIsEnabled = true;
                this.VariableSizeIsEnabled = true;
                this.Heading = "Configure the CSV-Header";
            }
            if (Format == ExportFormat.BIN)
            {
                this.DataTypeIsEnabled = false;
                this.VariableSizeIsEnabled = false;
                // Writing array elements bypasses the HeaderProperties setter. For BIN, the
                // entries at indexes 2 and 4 are forced on here and the change is announced
                // explicitly below.
                this.HeaderProperties[2] = true;
                this.HeaderProperties[4] = true;
                base.RaisePropertyChanged("HeaderProperties");
                this.Heading = "Configure the BIN-Header";
            }
        }

        /// <summary>
        /// Snapshot taken by SaveCurrentState; until then it holds the enum's default value.
        /// </summary>
        private HeaderKonfig oldKonfig;
        public HeaderKonfig Header
        {
            get
            {
                return (HeaderKonfig)ConvertToInt();
            }
        }

        public override void RefreshCurrentView()
        {

        }

        public override void ResetToOldState()
        {
            // Unpacking always yields a new array, so the setter sees a different reference and
            // raises its change notification.
            this.HeaderProperties = ConvertToBoolArray(this.oldKonfig);
            this.HaveChanges = false;
        }

        protected override void SaveCurrentState()
        {
            this.oldKonfig = Header;
            this.HaveChanges = false;
        }

        private bool[] headerProperties;
        public bool[] HeaderProperties
        {
            get
            {
                return this.headerProperties;
            }
            set
            {
                if (this.headerProperties != value)
                {
                    this.headerProperties = value;
                    this.RaisePropertyChanged("HeaderProperties");
                }
            }
        }

        
        private bool dataTypeIsEnabled;
        public bool DataTypeIsEnabled
        {
            get
            {
                return this.dataTypeIsEnabled;
            }
            set
            {
                if (this.dataTypeIsEnabled != value)
                {
                    this.dataTypeIsEnabled = value;
                    this.RaisePropertyChanged("DataTypeIsEnabled");
                }
            }
        }

        private bool variableSizeIsEnabled;
        public bool VariableSizeIsEnabled
        {
            get
            {
                return this.variableSizeIsEnabled;
            }
            set
            {
                if (this.variableSizeIsEnabled != value)
                {
                    this.variableSizeIsEnabled = value;
                    this.RaisePropertyChanged("VariableSizeIsEnabled");
                }
            }
        }

        private string heading;
        public string Heading
        {
            get
            {
                return this.heading;
            }
            set
            {
                if (this.heading != value)
                {
                    this.heading = value;
                    this.RaisePropertyChanged("Heading");
                }
            }
        }

        #region Helpfunctions

        /// <summary>
        /// Converts the header properties array to an int value.
        /// </summary>
        protected virtual int ConvertToInt()
        {
            // Walks from the highest index down, shifting left before adding each bit, so index 0
            // ends up as bit 0. Example: with entries 0 and 2 true and the rest false, the value
            // stays 0 through index 3, index 2 gives 1, index 1 shifts it to 2, and index 0 shifts
            // it to 4 and adds 1, giving 5.
            int erg = 0;

            for (int i = headerProperties.Length - 1; i >= 0; i--)
            {
                erg <<= 1;
                if (this.HeaderProperties[i] == true)
                {
                    erg++;
                }
            }
            return erg;
        }

        /// <summary>
        /// Converts the header konfiguration to boolean array, such that it can 
        /// be selected for each column (see CustomHeaderV.xaml).
        /// </summary>
        protected virtual bool[] ConvertToBoolArray(HeaderKonfig header)
        {
            // Seventeen entries cover bits 0 to 16 only; any higher bits of the value are dropped.
            // Example: 5 (binary 101) gives entries 0 and 2 true and all others false.
            bool[] erg = new bool[17];
            int tempVar = (int)header;

            for (int i = 0; i < erg.Length; i++)
            {
                erg[i] = ((tempVar & 0x1) == 0x1);
                tempVar >>= 1;
            }
            return erg;
        }
        #endregion

    }
}
