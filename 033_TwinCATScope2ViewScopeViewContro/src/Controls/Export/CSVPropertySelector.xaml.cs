/*
 * Backs the CSV export settings page with three pick lists (field separator, header layout and
 * decimal mark), a typed custom separator and several flags. The constructor first builds the
 * lists, then maps an incoming CSVProperties onto list indexes and flags. The Properties getter
 * reverses this on every read, turning the current selections into a new CSVProperties. A typed
 * separator and a list separator exclude each other: typing one clears the list selection, and
 * picking a list entry clears the typed one. Selecting a header entry raises HeaderChanged with
 * that entry's flags.
 */
using System;
using System.Linq;

using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.WizardBase;



namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class CSVPropertySelectorVM : FormatPropertySelectorVM
    {
        #region Fields

        /// <summary>
        /// Backup for the original header configuration.
        /// </summary>
        private HeaderKonfig _header;

        private CSVProperties oldProperties;

        private ListScrollControlVM csvSeperatorVM;
	
        private string customSeperator;
	
        private ListScrollControlVM decimalMarkVM;
	
        private ListScrollControlVM csvHeaderVM;
	
        private bool allTimeLines;
	
        private bool sortChannels;
	
        private bool containEOF;

        public event EventHandler<HeaderChangedEventArgs> HeaderChanged;
        
        #endregion // Fields


        /// <summary>
        /// Initializes a new instance of the <see cref="CSVPropertySelectorVM"/>class.
        /// </summary>
        public CSVPropertySelectorVM()
            : this(new CSVProperties(), false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVPropertySelectorVM"/>class.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="CustomHeader">if set to <c>true</c> [custom header].</param>
        public CSVPropertySelectorVM(CSVProperties properties, bool CustomHeader)
            : base("CSV-Properties")
        {
            functionality = 3;
            // Kept for the Custom header entry, whose list value is only a marker; Properties puts
            // this value in its place.
            _header = properties.HeaderKonfiguration;
            // The lists must exist before anything below touches CSVSeperatorVM, CSVHeaderVM or
            // DecimalMarkVM.
            InitLists();
            CustomSeperator = properties.SeperatorChar.ToString();
            // This is assigned after CustomSeperator because a non-empty CustomSeperator sets the
            // list index to -1. The separator's enum value is used directly as the list index, and
            // the list holds the CSVSeperator values in Enum.GetValues order.
            CSVSeperatorVM.SelectedPoint = (int)properties.Seperator;
            if (CustomHeader == true)
            {
                CSVHeaderVM.SelectedPoint = (int)CSVHeader.Custom;
            }
            else
            {
                // Known flag combinations map to their list entries; any other combination leaves
                // the header list at its default selection.
                switch (properties.HeaderKonfiguration)
                {
                    case HeaderKonfig.None:
                        CSVHeaderVM.SelectedPoint = (int)CSVHeader.NoHeader;
                        break;
                    case HeaderKonfig.All:
                        CSVHeaderVM.SelectedPoint = (int)CSVHeader.FullHeader;
                        break;
                    // This must match the Short header entry built in InitCSVHeaderList, or the
                    // round trip will not select it.
                    case (HeaderKonfig.Name | HeaderKonfig.SampleTime | HeaderKonfig.SymbolBased | HeaderKonfig.SymbolName | HeaderKonfig.NetID | HeaderKonfig.Port):
                        CSVHeaderVM.SelectedPoint = (int)CSVHeader.ShortHeader;
                        break;
                    case HeaderKonfig.Name:
                        CSVHeaderVM.SelectedPoint = (int)CSVHeader.NameOnlyHeader;
                        break;
                    default:
                        break;
                }
            }
	
            // Only a comma selects the comma entry; any other mark keeps Point, which
            // InitDecimalMarkList selected.
            if (properties.DecimalMark == ",")
            {
                DecimalMarkVM.SelectedPoint = (int)Decimal.Comma;
            }

            // The page shows the inverse of ExcludeDoubleTimestamp, so true here means timelines
            // are not excluded.
            AllTimeLines = !properties.ExcludeDoubleTimestamp;
            SortChannels = properties.SortChannels;
            ContainEOF = properties.ContainEOF;
            ScaledValues = properties.ScaleValues;
            InformationText = "If \"Timelines for each channel\" is not selected, consecutive channels with the same sampletime share their timeline.";
        }

        private void InitLists()
        {
            InitCSVHeaderList();
            InitCSVSeperatorList();
            InitDecimalMarkList();
        }

        private void InitCSVSeperatorList()
        {
            CSVSeperatorVM = new ListScrollControlVM();
            foreach (CSVSeperator seperator in Enum.GetValues(typeof(CSVSeperator)))
            {
                CSVSeperatorVM.DataList.Add(new SeperatorScrollData(seperator));
            }
            CSVSeperatorVM.SelectedPointChanged += new EventHandler<IntEventArg>(CSVSeperatorVM_SelectedPointChanged);
        }

        /// <summary>
        /// Any index below the list's item count clears the typed separator, so Properties falls
        /// back to the list entry.
        /// </summary>
        void CSVSeperatorVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            if (e.value < ((ListScrollControlVM)sender).ListContent.Count)
            {
                CustomSeperator = string.Empty;
            }
        }

        private void InitDecimalMarkList()
        {
            DecimalMarkVM = new ListScrollControlVM();
            DecimalMarkVM.DataList.Add(new DecimalMarkScrollData(".", "Point"));
            DecimalMarkVM.DataList.Add(new DecimalMarkScrollData(",", "Comma"));
            // Point is the starting selection; the constructor switches to Comma only when the
            // incoming mark is ",".
            decimalMarkVM.SelectedPoint = (int)Decimal.Point;
        }

        private void InitCSVHeaderList()
        {
            CSVHeaderVM = new ListScrollControlVM();
            CSVHeaderVM.DataList.Add(new CSVHeaderScrollData(HeaderKonfig.None, "No header"));
            CSVHeaderVM.DataList.Add(new CSVHeaderScrollData(HeaderKonfig.All, "Full header"));
            CSVHeaderVM.DataList.Add(new CSVHeaderScrollData((HeaderKonfig.Name | HeaderKonfig.SampleTime | HeaderKonfig.SymbolBased | HeaderKonfig.SymbolName | HeaderKonfig.NetID | HeaderKonfig.Port), "Short header"));
            CSVHeaderVM.DataList.Add(new CSVHeaderScrollData(HeaderKonfig.Name, "Name only header"));
            // int.MaxValue is a marker for the custom header, not a real flag set; Properties
            // recognises it and uses _header instead.
            CSVHeaderVM.DataList.Add(new CSVHeaderScrollData((HeaderKonfig)int.MaxValue, "Custom header"));
            CSVHeaderVM.SelectedItemChanged += new EventHandler<ScrollDataEventArgs>(CSVHeaderVM_SelectedItemChanged);
        }

        /// <summary>
        /// Forwards the flags of the newly selected header entry. For the custom entry that is the
        /// int.MaxValue marker, not the stored _header.
        /// </summary>
        void CSVHeaderVM_SelectedItemChanged(object sender, ScrollDataEventArgs e)
        {
            CSVHeaderScrollData data = e.value as CSVHeaderScrollData;
            if (data != null)
            {
                if (HeaderChanged != null)
                    HeaderChanged(this, new HeaderChangedEventArgs(data.Data));
            }
        }

        #region Implement Virtuals

        /// <summary>
        /// Not necessary for the user control itself.
        /// </summary>
        public override void RefreshCurrentView()
        {
        }

        public override void ResetToOldState()
        {
        }

      
        /// <summary>
        /// Saves the state of the current.
        /// </summary>
        protected override void SaveCurrentState()
        {
            // The snapshot goes through the Properties getter, so it holds the separator, header
            // and decimal mark as currently resolved.
            oldProperties = (CSVProperties)this.Properties;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets the CSV format properties (Seperator, timelines, HeaderKonfig, decimal mark,
        /// ScaledValues, SortChannels, ContainEOF).
        /// </summary>
        public override FormatProperties Properties
        {
            get
            {
                // Fallbacks when no list entry is selected: separator 0, the full header and a
                // comma as decimal mark.
                CSVSeperator seperator = 0;
                HeaderKonfig header = HeaderKonfig.All;
                string decimalmark = ",";
                bool noTimeLine = !AllTimeLines;

                if (!string.IsNullOrEmpty(this.CustomSeperator))
                {
                    // A typed separator wins over the list. Its last character code is shifted
                    // left 8 bits and cast to CSVSeperator, e.g. '|' (124) becomes 31744.
                    seperator = (CSVSeperator)(CustomSeperator[CustomSeperator.Length - 1] << 8);
                }
                else if(CSVSeperatorVM.SelectedItem is SeperatorScrollData)
                {
                    seperator = ((SeperatorScrollData)CSVSeperatorVM.SelectedItem).Data;
                }
                
                if (CSVHeaderVM.SelectedItem is CSVHeaderScrollData)
                {
                    // The custom header marker is replaced by the header captured from the
                    // incoming properties.
                    if (((CSVHeaderScrollData)CSVHeaderVM.SelectedItem).Data != (HeaderKonfig)int.MaxValue)
                    {
                        header = ((CSVHeaderScrollData)CSVHeaderVM.SelectedItem).Data;
                    }
                    else
                    {
                        header = _header;
                    }
                }
                if (DecimalMarkVM.SelectedItem is DecimalMarkScrollData)
                {
                    decimalmark = ((DecimalMarkScrollData)DecimalMarkVM.SelectedItem).Data;
                }
                return new CSVProperties(seperator, noTimeLine, header, decimalmark, 
                    ScaledValues, SortChannels, ContainEOF,false, false);
            }
        }

        /// <summary>
        /// Gets the CSV format.
        /// </summary>
        public override ExportFormat Format
        {
            get { return ExportFormat.CSV; }
        }

        public ListScrollControlVM CSVSeperatorVM
        {
            get { return csvSeperatorVM; }
            set
            {
                if (this.csvSeperatorVM != value)
                {
                    this.csvSeperatorVM = value;
                    RaisePropertyChanged("CSVSeperatorVM");
                }
            }
        }

        public string CustomSeperator
        {
            get { return customSeperator; }
            set
            {
                if (customSeperator != value)
                {
                    // Non-empty input clears the list selection and is reduced to a single
                    // character; empty or null input stores an empty string.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // With -1 no separator entry stays selected, so the typed character is the
                        // only separator choice left on the page.
                        CSVSeperatorVM.SelectedPoint = -1;
                        if (string.IsNullOrEmpty(customSeperator))
                        {
                            // With no previous character, the last typed character is kept, e.g.
                            // "ab" becomes "b".
                            customSeperator = value[value.Length - 1].ToString();
                        }
                        else
                        {
                            char[] newArray = value.ToCharArray();
                            char oldchar = customSeperator[customSeperator.Length - 1];
                            // Scans from the end for the first character that differs from the
                            // stored one, so the newly typed character wins wherever it was
                            // inserted. Stored ";" with input ";," or ",;" gives ","; input ";;"
                            // finds nothing different and keeps ";".
                            for (int i = newArray.Length; i > 0; i--)
                            {
                                if (oldchar != newArray[i - 1])
                                {
                                    oldchar = newArray[i - 1];
                                    break;
                                }
                            }
                            customSeperator = oldchar.ToString();
                        }
                    }
                    else
                    {
                        customSeperator = string.Empty;
                    }
                    // Raised whenever the raw input differed from the stored value, even if the
                    // reduced character turns out the same.
                    RaisePropertyChanged("CustomSeperator");
                }
            }
        }

        public ListScrollControlVM DecimalMarkVM
        {
            get { return decimalMarkVM; }
            set
            {
                if (this.decimalMarkVM != value)
                {
                    this.decimalMarkVM = value;
                    RaisePropertyChanged("DecimalMarkVM");
                }
            }
        }

        public ListScrollControlVM CSVHeaderVM
        {
            get { return csvHeaderVM; }
            set
            {
                if (this.csvHeaderVM != value)
                {
                    this.csvHeaderVM = value;
                    RaisePropertyChanged("CSVHeaderVM");
                }
            }
        }
	
	    public bool AllTimeLines
        {
            get { return allTimeLines; }
            set
            {
                if (allTimeLines != value)
                {
                    allTimeLines = value;
                    RaisePropertyChanged("AllTimeLines");
                }
            }
        }

        public bool SortChannels
	    {
            get { return sortChannels; }
            set
            {
                if (sortChannels != value)
                {
                    sortChannels = value;
                    RaisePropertyChanged("SortChannels");
                }
            }
	    }

        public bool ContainEOF
        {
            get { return containEOF; }
            set
            {
                if (containEOF != value)
                {
                    containEOF = value;
                    RaisePropertyChanged("ContainEOF");
                }
            }
        }
	
        #endregion // Properties

    }
    /// <summary>
    /// Shows the separator's enum name as list text.
    /// </summary>
    public class SeperatorScrollData : ScrollData<CSVSeperator>
    {
        public SeperatorScrollData(CSVSeperator data)
            : base(data)
        { }

        public override string Text
        {
            get { return data.ToString(); }
        }
    }

    /// <summary>
    /// Pairs the decimal mark string used in the export with its display label.
    /// </summary>
    public class DecimalMarkScrollData : ScrollData<string>
    {
        string viewText;
        public DecimalMarkScrollData(string data, string text)
            : base(data)
        {
            this.viewText = text;
        }

        public override string Text
        {
            get { return viewText; }
        }

    }

    /// <summary>
    /// Pairs a header flag set with its display label; the custom entry carries the int.MaxValue
    /// marker.
    /// </summary>
    public class CSVHeaderScrollData : ScrollData<HeaderKonfig>
    {
        string viewText;
        public CSVHeaderScrollData(HeaderKonfig data, string text)
            : base(data)
        {
            this.viewText = text;
        }

        public override string Text
        {
            get { return viewText; }
        }

    }

    /// <summary>
    /// Carries the header flags of the selected header entry to HeaderChanged subscribers.
    /// </summary>
    public class HeaderChangedEventArgs : EventArgs
    {
        public HeaderChangedEventArgs(Communications.HeaderKonfig Header)
        {
            this.Header = Header;
        }

        public HeaderKonfig Header { get; private set; }
    }
}
