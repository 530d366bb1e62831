/*
 * Backs the BIN export settings page. The constructor copies an existing BINProperties into
 * bindable flags. The Properties getter builds a fresh BINProperties from the current flags on
 * each read. The header is either a fixed standard set of fields or, when StandardHeader is false,
 * the header captured from the properties passed in at construction. Changes to StandardHeader
 * also reach listeners through StandardHeaderChanged, which carries the new value in
 * BoolEventArgs.
 */
using System;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.WizardBase;



namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class BINPropertySelectorVM : FormatPropertySelectorVM
    {
        #region Fields

        /// <summary>
        /// Backup of original header configuration.
        /// </summary>
        private HeaderKonfig _header;

        private bool standardHeader;

        private bool excludeHeader;

        private bool noTimeLine;

        private BINProperties oldProperties;

        #endregion // Fields

        public BINPropertySelectorVM()
            : this(new BINProperties(), false)
        { }

        /// <summary>
        /// customHeader is the inverse of StandardHeader. The header flags in properties go into
        /// _header whichever is chosen, so switching to a custom header later brings them back.
        /// </summary>
        public BINPropertySelectorVM(BINProperties properties, bool customHeader)
            : base("BIN - Properties")
        {
            _header = properties.Header;
            this.functionality = 4;
            ExcludeHeader = properties.ExcludeHeader;
            ScaledValues = properties.ScaleValues;
            StandardHeader = !customHeader;
            NoTimeLine = properties.ExcludeTimeLines;
        }



        public override FormatProperties Properties
        {
            get 
            {
                // Standard header: these fourteen flags. Unit, UnitScaleFactor and UnitOffset are
                // not among them.
                HeaderKonfig header = HeaderKonfig.Name | HeaderKonfig.SymbolComment | HeaderKonfig.DataType | HeaderKonfig.SampleTime
                    | HeaderKonfig.VariableSize | HeaderKonfig.SymbolBased | HeaderKonfig.IndexGroup | HeaderKonfig.IndexOffset
                    | HeaderKonfig.SymbolName | HeaderKonfig.NetID | HeaderKonfig.Port | HeaderKonfig.Offset
                    | HeaderKonfig.ScaleFactor | HeaderKonfig.BitMask;

                if (StandardHeader == false)
                    header = _header;
                // A new object is built on each read from the current values, so later edits on
                // this page do not alter a BINProperties already handed out.
                return new BINProperties(ExcludeHeader, header, ScaledValues, NoTimeLine);
            }
        }

        public override ExportFormat Format
        {
            get { return ExportFormat.BIN; }
        }

        public bool StandardHeader
        {
            get { return standardHeader; }
            set
            {
                if(standardHeader != value)
                {
                    standardHeader = value;
                    // StandardHeaderChanged fires before PropertyChanged, and only when the value
                    // actually changes.
                    OnStandardHeaderChanged();
                    RaisePropertyChanged("StandardHeader");
                }
            }
        }

        public event EventHandler<BoolEventArgs> StandardHeaderChanged;

        private void OnStandardHeaderChanged()
        {
            if (StandardHeaderChanged != null)
                StandardHeaderChanged(this, new BoolEventArgs(StandardHeader));
        }

        public bool ExcludeHeader
        {
            get { return excludeHeader; }
            set
            {
                if (excludeHeader != value)
                {
                    excludeHeader = value;
                    RaisePropertyChanged("ExcludeHeader");
                }
            }
        }

        public bool NoTimeLine
        {
            get { return noTimeLine; }
            set
            {
                if (noTimeLine != value)
                {
                    noTimeLine = value;
                    RaisePropertyChanged("NoTimeLine");
                }
            }
        }
	
        #region Implement Abstracts

        /// <summary>
        /// Not necessary for the user control itself.
        /// </summary>
        public override void RefreshCurrentView()
        {
            // Do nothing
        }

        public override void ResetToOldState()
        {
            HaveChanges = false;
        }

        protected override void SaveCurrentState()
        {
            HaveChanges = false;
            // The snapshot is taken through the Properties getter, so it reflects the header
            // choice in effect at this moment.
            oldProperties = (BINProperties)this.Properties;
        }

	    #endregion
    }

    public class BoolEventArgs : EventArgs
    {
        public BoolEventArgs(bool value)
        {
            this.Value = value;
        }

        public bool Value { get; private set; }
    }
}
