/*
 * Offers the dictionary entries that are presentation variants of one terminal type and reports
 * the chosen entry's unit text. An entry from UnitDictionary.Instance.SourceDict qualifies when
 * its NameExtension contains "[" and its name part, cut off before " - " or before the bracket,
 * equals the NameExtension of the terminal type given to the constructor. InitTerminalList fills
 * the list with every qualifying entry and records how many there are. UpdateTerminalList narrows
 * the list by the filter text and rebuilds it once the filter is cleared. Each selection change in
 * the list view model updates Result, IsReady and HasChanges, and dictionary edits rebuild the
 * list while the page is open.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Extensibility.Interop;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using RelayCommand = TwinCAT.Measurement.ControlBaseModels.RelayCommand;
using ITerminal = TwinCAT.TargetBrowser.Utilities.Units.IUnit;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// The viewmodel of the TerminalValuePresentationSelector
    /// </summary>
    internal class TerminalValuePresentationSelectorVM : UserControlViewModelBase
    {

        #region Fields
        /// <summary>
        /// An entry whose NameExtension contains this bracket counts as a presentation variant, and
        /// the bracket also marks where its name part ends.
        /// </summary>
        private const string presentationTerminalSearchKey = "[";
        /// <summary>
        /// Holds the number of entries added by the last full InitTerminalList, so
        /// UpdateTerminalList can tell that a filter has shortened the list.
        /// </summary>
        private int terminalPresentationCounter;

        private ICommand _DictionaryButtonMethod;

        /// <summary>
        /// TerminalProperties from the terminal used before opening the wizard.
        /// </summary>
        private Unit oldSelectedTerminal;

        /// <summary>
        /// Selected terminal in the wizardPage
        /// </summary>
        private ITerminal _selectedTerminalType;

        private string header;
        private string result;
        private string filterText;
        private ListScrollControlVM terminalListVM;

        #endregion Fields

        /// <summary>
        /// The list handler is attached before InitTerminalList, so selection changes raised while
        /// the list fills are already handled.
        /// </summary>
        public TerminalValuePresentationSelectorVM(ITerminal selectedTerminalType) : base("Configuration Selection")
        {
            this._selectedTerminalType = selectedTerminalType;
            this.functionality = 7;
            this.terminalListVM = new ListScrollControlVM();
            this.terminalListVM.SelectedPointChanged += this.TerminalListVM_SelectedPointChanged;
            UnitDictionary.Instance.SourceDict.ContentChanged += this.SourceDict_ContentChanged;

            this.InitTerminalList();
            this.Header = UnitWizardResources.TerminalValue_Header;
            this.CanNext = true;
            this.UseCreate = false;
            this.InformationText = UnitWizardResources.TerminalValue_PresentationSelection_InfoText;
            this.DictionaryButtonMethod = new RelayCommand(o => this.Dictionary_Click());
        }

        #region Properties

        public ICommand DictionaryButtonMethod
        {
            get { return _DictionaryButtonMethod; }
            set
            {
                if (value != _DictionaryButtonMethod)
                {
                    _DictionaryButtonMethod = value;
                }
            }
        }

        /// <summary>
        /// The terminal selected before opening the wizard
        /// </summary>
        public Unit OldSelectedTerminal
        {
            get
            {
                return this.oldSelectedTerminal;
            }
            set
            {
                if (value != this.oldSelectedTerminal)
                {
                    this.oldSelectedTerminal = value;
                    this.RaisePropertyChanged("OldSelectedTerminal");
                }
            }
        }

        /// <summary>
        /// The selected TerminalProperty
        /// </summary>
        public Unit SelectedTerminal
        {
            get
            {
                // SelectedPoint can be negative or past the end after the list is rebuilt or
                // filtered, so only an index inside the list yields an entry. The cast holds
                // because both list builders add only TerminalScrollData.
                if (this.TerminalListVM.SelectedPoint >= 0 && this.TerminalListVM.SelectedPoint < this.TerminalListVM.DataList.Count)
                {
                    return ((TerminalScrollData)this.TerminalListVM.DataList[this.TerminalListVM.SelectedPoint]).Data;
                }
                return null;
            }

            set
            {
            }
        }

        public ITerminal _SelectedTerminalType
        {
            get { return this._selectedTerminalType; }
            set
            {
                this._selectedTerminalType = value;
            }
        }

        /// <summary>
        /// Header of page
        /// </summary>
        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                if (this.header != value)
                {
                    this.header = value;
                    this.RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// ViewModell of the list, where all the terminal properties are shown
        /// </summary>
        public ListScrollControlVM TerminalListVM
        {
            get
            {
                return this.terminalListVM;
            }
            set
            {
                try
                {
                    if (this.terminalListVM != value)
                    {
                        this.terminalListVM = value;
                        this.RaisePropertyChanged("TerminalListVM");
                    }
                }
                catch (Exception ex)
                {
                    ScopeCoreDispatcherHandler.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Propertyname
        /// </summary>
        public string Result
        {
            get
            {
                return this.result;
            }
            set
            {
                if (this.result != value)
                {
                    this.result = value;
                    this.RaisePropertyChanged("Result");
                }
            }
        }

        public string FilterText
        {
            get
            {
                return this.filterText;
            }
            set
            {
                if (this.filterText != value)
                {
                    this.filterText = value;
                    this.OnFilterTextChanged();
                }
            }
        }
        #endregion Properties

        #region Methods

        private void OnFilterTextChanged()
        {
            this.UpdateTerminalList();
        }

        /// <summary>
        /// Refreshes the TerminalList if a dependent dictionary entry changed
        /// </summary>
        private void InitTerminalList()
        {
            // Clearing and resetting the counter first means a rebuild never keeps entries or
            // counts from an earlier call.
            this.TerminalListVM.DataList.Clear();
            this.terminalPresentationCounter = 0;
            foreach (var terminal in UnitDictionary.Instance.SourceDict)
            {
                // The null check must come first, because TerminalHasPresentations reads
                // NameExtension without checking it.
                if (terminal.NameExtension != null && this.TerminalHasPresentations(terminal))
                {
                    this.TerminalListVM.DataList.Add(new TerminalScrollData(terminal));
                    this.terminalPresentationCounter++;
                }
            }
        }

        private void UpdateTerminalList()
        {
            // A blank filter and the literal "Enter Filter..." both count as no filter.
            if (!string.IsNullOrWhiteSpace(this.FilterText) && !this.FilterText.Equals("Enter Filter..."))
            {
                this.TerminalListVM.DataList.Clear();
                foreach (var terminal in UnitDictionary.Instance.SourceDict)
                {
                    if (terminal.NameExtension != null)
                    {

                        IScrollData item = new TerminalScrollData(terminal);
                        // Matching ignores case: both the item text and the filter are
                        // lower-cased, so "ch1" finds an item shown as "CH1 [mV]".
                        if (this.TerminalHasPresentations(terminal) && item.Text.ToLower().Contains(this.FilterText.ToLower()))  //filter in item name
                        {
                            this.TerminalListVM.DataList.Add(item);
                        }
                    }

                }
            }
            else
            {
                // The full list is rebuilt only if an earlier filter left fewer entries than the
                // last full build. For example, with 5 matching entries and a filter that kept 2,
                // clearing the filter gives 2 < 5, so the list is rebuilt; if all 5 are still
                // shown, nothing changes.
                if (this.TerminalListVM.DataList.Count < this.terminalPresentationCounter)
                {
                    this.TerminalListVM.DataList.Clear();
                    this.InitTerminalList();
                }
            }
        }

        /// <summary>
        /// True, if the terminal needs a presentation extension
        /// </summary>
        internal bool TerminalHasPresentations(Unit terminal)
        {
            // If the selected type's NameExtension is null, string.Equals returns false, so no
            // entry matches. The bracket test is still needed because an entry without "[" returns
            // its whole name and could otherwise equal the type's name.
            return this.ExtractExtensionName(terminal).Equals(this._SelectedTerminalType.NameExtension) && terminal.NameExtension.Contains(presentationTerminalSearchKey);
        }

        private string ExtractExtensionName(Unit terminal)
        {
            // The name part is the text before " - " when that occurs; otherwise it is the text
            // before the bracket minus one more character. For "EL3102 [mV]" the bracket is at
            // index 7, so Substring(0, 6) gives "EL3102". For "EL3102 - Ch1 [mV]" the cut at " - "
            // also gives "EL3102".
            int bracketPosition = terminal.NameExtension.IndexOf(presentationTerminalSearchKey);

            if (bracketPosition == -1)
            {
                // no '[' found so return whole string
                return terminal.NameExtension;
            }
            else if (terminal.NameExtension.Contains(" - "))
            {
                // get position of '-' if found
                int hyphenPosition = terminal.NameExtension.IndexOf(" - ");
                // get substring until '-'
                return terminal.NameExtension.Substring(0, hyphenPosition);
            }

            // otherwise only get substring before '['
            return terminal.NameExtension.Substring(0, Math.Max(0, bracketPosition - 1));
        }

        /// <summary>
        /// Sets the result string containing the current terminal properties in base units
        /// </summary>
        private void UpdateResult()
        {
            // With no selection, Result keeps its earlier text.
            if (this.SelectedTerminal != null)
            {
                // present prefix and symbol seperately for locale specific prefixes
                if (this.SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
                {
                    if (!this.SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne))
                    {
                        // The base unit is shown in brackets only when its name differs from the
                        // text of BaseUnitValue; otherwise the symbol alone is enough.
                        if (this.SelectedTerminal.BaseUnit.ToString().Equals(this.SelectedTerminal.BaseUnitValue.ToString()))
                        {
                            this.Result = SelectedTerminal.Symbol;
                        }
                        else
                        {
                            this.Result = this.SelectedTerminal.Symbol + " (" + this.SelectedTerminal.BaseUnit.ToString() + ")";
                        }
                    }
                    else
                    {
                        // Dimensionless units get "(None)" appended with no space before it,
                        // unlike the base-unit cases.
                        this.Result = this.SelectedTerminal.Symbol + "(None)";
                    }
                }
                else
                {
                    if (!this.SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne))
                    {
                        // With a prefix, the base unit is always added, without comparing it to
                        // BaseUnitValue.
                        this.Result = this.SelectedTerminal.PrefixSymbol + this.SelectedTerminal.Symbol + " (" + this.SelectedTerminal.BaseUnit.ToString() + ")";
                    }
                    else
                    {
                        this.Result = this.SelectedTerminal.PrefixSymbol + this.SelectedTerminal.Symbol + "(None)";
                    }
                }
            }
        }

        /// <summary>
        /// Events about canceling the wizard
        /// </summary>
        protected override void SaveCurrentState()
        {
            this.HasChanges = false;
            // The current selection becomes the baseline for HasChanges. It is written to the
            // field directly, so no OldSelectedTerminal change notification is raised.
            this.oldSelectedTerminal = this.SelectedTerminal;
        }
        #endregion Methods

        #region EventHandler
        /// <summary>
        /// Opens the dictionary-editor-window
        /// </summary>
        private void Dictionary_Click()
        {
            UnitDicitonaryEditorWindow td = new UnitDicitonaryEditorWindow(DictionaryTabs.SourceUnits);
            // ShowDialog blocks until the editor closes. Any edits there reach this page through
            // SourceDict_ContentChanged, not through this method.
            td.ShowDialog();
        }

        /// <summary>
        /// Updates the terminalPropertyBrowser 
        /// </summary>
        private void TerminalListVM_SelectedPointChanged(object sender, IntEventArg args)
        {
            // A negative index is moved to the first entry, so a list that still has entries
            // always ends up with something selected.
            if (this.TerminalListVM.SelectedPoint < 0)
            {
                this.TerminalListVM.SelectedPoint = 0;
            }

            this.UpdateResult();

            // The readiness and change flags are updated only while the index is inside the list.
            // With an empty list, index 0 fails this test and the earlier flags stay as they were.
            if (this.TerminalListVM.DataList.Count > this.TerminalListVM.SelectedPoint)
            {
                if (this.SelectedTerminal != null)
                {
                    this.IsReady = true;
                }
                else
                {
                    this.IsReady = false;
                }
                // The comparison is by reference against the baseline saved in SaveCurrentState,
                // so picking the same dictionary entry again does not count as a change.
                this.HasChanges = this.SelectedTerminal != this.oldSelectedTerminal;
            }
        }

        private void SourceDict_ContentChanged(object sender, EventArgs e)
        {
            // just update the list if the wizard is opened
            // update presentations on dictionary changes
            if (this.IsCurrentOpen)
            {
                // The list is rebuilt in full first, which also refreshes the counter, and then
                // the current filter is applied again to the new entries.
                this.InitTerminalList();
                this.UpdateTerminalList();
            }
        }
        #endregion EventHandler
    }
}
