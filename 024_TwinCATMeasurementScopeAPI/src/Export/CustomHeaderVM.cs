/*
 * A wizard page model that turns a HeaderKonfig flag value into a 17-element bool array the UI can
 * bind to, and reads it back as a flag value through Header. The constructor unpacks the incoming
 * flags and then sets the enabled options and heading for the export format. For BIN it forces two
 * entries on and disables the data type and variable size options. Header rebuilds the value from
 * the array each time it is read, so edits to single elements count. SaveCurrentState only clears
 * HasChanges.
 */
using System.Linq;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class CustomHeaderVM : UserControlViewModelBase
    {
        #region Members

        /// <summary>
        /// Element i holds bit i of the HeaderKonfig value; the constructor always makes it 17
        /// long.
        /// </summary>
        private bool[] headerProperties;
        private bool dataTypeIsEnabled;
        private bool variableSizeIsEnabled;
        private string heading;

        #endregion //Members
        #region Constructor

        public CustomHeaderVM(HeaderKonfig Header, ExportFormat Format)
            :base("Curstom Header")
        {
            this.CanNext = true;
            this.IsReady = true;
            HeaderProperties = ConvertToBoolArray(Header);
            functionality = 8;
            RaisePropertyChanged("HeaderProperties");
            // Formats other than CSV and BIN leave both enabled flags false and Heading null,
            // their field defaults.
            if (Format == ExportFormat.CSV)
            {
                this.DataTypeIsEnabled = true;
                this.VariableSizeIsEnabled = true;
                this.Heading = Properties.Resource.Export_Wizard_CustomHeader_CSVHeading;
            }
            if (Format == ExportFormat.BIN)
            {
                this.DataTypeIsEnabled = false;
                this.VariableSizeIsEnabled = false;

                // Entries 2 and 4 are bits with values 4 and 16, so a BIN header always reports
                // those two flags.
                HeaderProperties[2] = true;
                HeaderProperties[4] = true;

                // Writing elements does not go through the setter, so this raise is what lets
                // bindings see the forced entries.
                RaisePropertyChanged("HeaderProperties");
                this.Heading = Properties.Resource.Export_Wizard_CustomHeader_BINHeading;
            }
        }

        #endregion //Construcotr

        #region Properties

        /// <summary>
        /// Provides the int value from the selection
        /// </summary>
        public HeaderKonfig Header
        {
            get
            {
                // Computed on every read from the current array, with nothing cached.
                return (HeaderKonfig)ConvertToInt();
            }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Save the current configuration
        /// </summary>
        protected override void SaveCurrentState()
        {
            //Not neccessary because we always generate a new header anyway
            this.HasChanges = false;
        }

        #endregion //Methods

        #region Properties

        /// <summary>
        /// Properties that should be in the header
        /// </summary>
        public bool[] HeaderProperties
        {
            get
            {
                return headerProperties;
            }
            set
            {
                // This compares references, so changing an element of the same array raises no
                // notification.
                if (headerProperties != value)
                {
                    headerProperties = value;
                    RaisePropertyChanged(nameof(HeaderProperties));
                }
            }
        }
        public bool DataTypeIsEnabled
        {
            get { return dataTypeIsEnabled; }
            set
            {
                if (dataTypeIsEnabled != value)
                {
                    dataTypeIsEnabled = value;
                    RaisePropertyChanged(nameof(DataTypeIsEnabled));
                }
            }
        }
        public bool VariableSizeIsEnabled
        {
            get { return variableSizeIsEnabled; }
            set
            {
                if (variableSizeIsEnabled != value)
                {
                    variableSizeIsEnabled = value;
                    RaisePropertyChanged(nameof(VariableSizeIsEnabled));
                }
            }
        }
        public string Heading
        {
            get
            {
                return heading;
            }
            set
            {
                if (heading != value)
                {
                    heading = value;
                    RaisePropertyChanged(nameof(Heading));
                }
            }
        }
        #endregion //Properties

        #region Helpers

        /// <summary>
        /// Walks from the highest index down, shifting left before adding, so element i ends up as
        /// bit i; e.g. [true,false,true] gives 1, then 2, then 5.
        /// </summary>
        private int ConvertToInt()
        {
            int b = 0;
            for (int i = headerProperties.Length - 1; i >= 0; i--)
            {
                b <<= 1;
                if (HeaderProperties[i])
                    b++;
            }
            return b;
        }

        /// <summary>
        /// Copies the low 17 bits, bit i into B[i], and drops any higher bits; e.g. 5 gives B[0]
        /// and B[2] true, and ConvertToInt turns that back into 5.
        /// </summary>
        private bool[] ConvertToBoolArray(HeaderKonfig header)
        {
            bool[] B = new bool[17];
            int j = (int)header;
            for (int i = 0; i < B.Length; i++)
            {
                B[i] = ((j & 1) == 1);
                j >>= 1;
            }
            return B;
        }

        #endregion //Helpers
    }
}
