/*
 * Lists the terminal types a user can pick from the unit dictionary and reports the chosen type's
 * unit text. A SourceDict entry is listed when its NameExtension is non-null, non-empty, not
 * "Manual" and has no "[", and the list is sorted by display text. Each selection change in the
 * list view model updates Result, IsReady and HasChanges. OldSelectedTerminal is the baseline: it
 * is captured when IsCurrentOpen turns false, and SaveCurrentState moves the list back to it.
 * Dictionary edits rebuild the list at once, select the earlier entry again by reference, and
 * raise InvalidSelection when that entry no longer exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using RelayCommand = TwinCAT.Measurement.ControlBaseModels.RelayCommand;
using ITerminal = TwinCAT.TargetBrowser.Utilities.Units.IUnit;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// The viemodell of the TerminalValueTerminalSelector
    /// </summary>
    internal class TerminalValueTerminalSelectorVM : UserControlViewModelBase
    {
        #region Fields
        /// <summary>
        /// Entries whose NameExtension contains this bracket are presentation variants and are left
        /// out of this list.
        /// </summary>
        private const string presentationTerminalSearchKey = "[";

        private ICommand _DictionaryButtonMethod;

        /// <summary>
        /// TerminalProperties from the terminal used before opening the wizard.
        /// </summary>
        private Unit oldSelectedTerminal;

        /// <summary>
        /// Visibility to hide the GroupBox.
        /// </summary>
        private Visibility visibilityEnabled;

        private string header;
        private string result;
        private ListScrollControlVM terminalListVM;
        #endregion Fields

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
        /// The Visibility-value.
        /// </summary>
        public Visibility VisibilityEnabled
        {
            get
            {
                return this.visibilityEnabled;
            }
            set
            {
                if (this.visibilityEnabled != value)
                {
                    this.visibilityEnabled = value;
                    this.RaisePropertyChanged("VisibilityEnabled");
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
                if (this.TerminalListVM.SelectedPoint >= 0 && this.TerminalListVM.SelectedPoint < this.TerminalListVM.DataList.Count)
                {
                    // The index is checked against the list bounds because SelectedPoint may be -1
                    // after SaveCurrentState or stale after a rebuild. The cast holds because
                    // InitTerminalList adds only TerminalTypeScrollData.
                    return ((TerminalTypeScrollData)this.TerminalListVM.DataList[this.TerminalListVM.SelectedPoint]).Data;
                }
                return null;
            }

            set
            {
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
        #endregion Properties

        /// <summary>
        /// initialization of the ViewModell
        /// </summary>
        /// <param name="hasRequiredProductLevel">true, if the ProductLevel for creating terminals is sufficient.</param>
        public TerminalValueTerminalSelectorVM(bool hasRequiredProductLevel) :
            base(UnitWizardResources.TerminalValue_firstPage)
        {
            this.functionality = 2;
            this.terminalListVM = new ListScrollControlVM();
            // The list is filled before the dictionary handler is attached, so the first build
            // does not depend on ContentChanged.
            this.terminalListVM.SelectedPointChanged += this.TerminalListVM_SelectedPointChanged;

            //Init the List with all elements
            this.InitTerminalList();
            UnitDictionary.Instance.SourceDict.ContentChanged += this.SourceDict_ContentChanged;
            // The handler below reacts only to IsCurrentOpen, so the Header assignment that
            // follows causes no side effect there.
            this.PropertyChanged += this.TerminalValueTerminalSelectorVM_PropertyChanged;

            this.Header = UnitWizardResources.TerminalValue_Header;

            this.CanNext = true;
            this.UseCreate = false;
            this.InformationText = UnitWizardResources.TerminalValue_PresentationSelection_InfoText;

            // lower product level disables access to buttons
            if (!hasRequiredProductLevel)
            {
                // Visibility.Hidden hides the elements but keeps their layout space, so the page
                // layout is the same at either product level.
                this.VisibilityEnabled = Visibility.Hidden;
            }
            else
            {
                this.VisibilityEnabled = Visibility.Visible;
            }
            this.DictionaryButtonMethod = new RelayCommand(o => this.Dictionary_Click());
        }

        /// <summary>
        /// if the wizardpage is reopened the selection in the list must be updated because of dictionary changes
        /// </summary>
        private void TerminalValueTerminalSelectorVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Closing the page saves the current selection as the baseline for HasChanges and for
            // SaveCurrentState.
            if (e.PropertyName.Equals("IsCurrentOpen") && !this.IsCurrentOpen)
            {
                this.OldSelectedTerminal = this.SelectedTerminal;
            }
        }

        /// <summary>
        /// Refreshes the TerminalList if a dependent dictionary entry changed
        /// </summary>
        private void InitTerminalList()
        {
            this.TerminalListVM.DataList.Clear();

            //Init the List with all elements
            foreach (TerminalTypeScrollData item in GetInitValues().OrderBy(x => x.Text))
            {
                this.TerminalListVM.DataList.Add(item as TerminalTypeScrollData);
            }
        }

        private static List<TerminalTypeScrollData> GetInitValues()
        {
            List<TerminalTypeScrollData> returnList = new List<TerminalTypeScrollData>();

            foreach (var option in UnitDictionary.Instance.SourceDict)
            {
                //check if the terminal should be shown
                if (option.NameExtension != null)
                {
                    // An entry is kept only if its extension is non-empty, is not "Manual" and has
                    // no "[". The presentation selector page lists exactly the "[" entries
                    // instead.
                    if (!option.NameExtension.Equals("")
                        && !option.NameExtension.Equals("Manual")
                        && !option.NameExtension.Contains(presentationTerminalSearchKey))
                    {
                        returnList.Add(new TerminalTypeScrollData(option));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Sets the result string containing the current terminal properties in base units
        /// </summary>
        private void UpdateResult()
        {
            if (this.SelectedTerminal == null)
            {
                return;
            }

            // The base unit is always added in brackets with no space, even for dimensionless
            // units, unlike on the presentation page.
            if (this.SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
            {
                this.Result = this.SelectedTerminal.Symbol + "(" + this.SelectedTerminal.BaseUnit + ")";
            }
            else
            {
                this.Result = this.SelectedTerminal.PrefixSymbol + this.SelectedTerminal.Symbol + "(" + this.SelectedTerminal.BaseUnit + ")";
            }
        }

        /// <summary>
        /// Events about canceling the wizard
        /// </summary>
        protected override void SaveCurrentState()
        {
            this.HasChanges = false;

            // The baseline is searched for by reference, so an equal-looking entry created by a
            // dictionary rebuild does not match.
            for (int i = 0; i < this.TerminalListVM.DataList.Count; i++)
            {
                if (((TerminalTypeScrollData)this.TerminalListVM.DataList[i]).Data == this.OldSelectedTerminal)
                {
                    this.TerminalListVM.SelectedPoint = i;
                    return;
                }
            }

            // If the baseline is not in the list, no item is selected.
            this.TerminalListVM.SelectedPoint = -1;
        }

        #region EventHandler
        /// <summary>
        /// Opens the dictionary-editor-window
        /// </summary>
        private void Dictionary_Click()
        {
            UnitDicitonaryEditorWindow td = new UnitDicitonaryEditorWindow(DictionaryTabs.SourceUnits);
            td.ShowDialog();
        }

        /// <summary>
        /// Updates the terminalPropertyBrowser
        /// </summary>
        private void TerminalListVM_SelectedPointChanged(object sender, IntEventArg args)
        {
            if (this.TerminalListVM.SelectedPoint < 0)
            {
                this.TerminalListVM.SelectedPoint = 0;
            }

            this.UpdateResult();

            // When the index is past the end of the list, IsReady and HasChanges keep their
            // earlier values.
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
                this.HasChanges = this.SelectedTerminal != this.oldSelectedTerminal;
            }
        }

        /// <summary>
        /// Raised when a dictionary change removes the entry that was selected, so the wizard can
        /// react to a choice that no longer exists.
        /// </summary>
        public event EventHandler InvalidSelection;

        //Changes on Dictionary should be directly reflected here
        private void SourceDict_ContentChanged(object sender, EventArgs e)
        {
            // The selected entry must be read before the rebuild, because afterwards SelectedPoint
            // points into the new list and may refer to a different entry.
            ITerminal oldSelection = this.SelectedTerminal;
            this.InitTerminalList();

            bool selectionFound = false;

            // The loop does not stop at the first match, so if the same entry appears more than
            // once, its last position is selected.
            for (int i = 0; i < this.TerminalListVM.DataList.Count; i++)
            {
                if (((TerminalTypeScrollData)this.TerminalListVM.DataList[i]).Data == oldSelection)
                {
                    this.TerminalListVM.SelectedPoint = i;
                    selectionFound = true;
                }
            }

            // This runs whether or not the page is open, and the event is raised only when it has
            // subscribers.
            if (!selectionFound && this.InvalidSelection != null)
            {
                this.InvalidSelection(this, new EventArgs());
            }
        }
        #endregion EventHandler
    }
}
