/*
 * Drives the wizard page where a value transformation is picked for a terminal's unit. The
 * constructor fills a missing terminal symbol, resets the shared transformation dictionary, lists
 * the transformations whose base unit matches the terminal's, and sets Result to the terminal's
 * own unit text. Each selection change in the list view model rebuilds Result, sets IsReady, and
 * compares the selection with the one stored by SaveCurrentState to set HasChanges. Dictionary
 * edits rebuild the list only while the page is the open one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using System.Runtime.CompilerServices;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using RelayCommand = TwinCAT.Measurement.ControlBaseModels.RelayCommand;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    class TerminalValueTransformationSelectorVM : UserControlViewModelBase
    {
        /// <summary>
        /// Bound to the dictionary button; replacing the command raises no change notification.
        /// </summary>
        public ICommand DictionaryButtonMethod { get => _DictionaryButtonMethod; set { if (value != _DictionaryButtonMethod) { _DictionaryButtonMethod = value; } } }

        ICommand _DictionaryButtonMethod;
        private UnitTransformation oldSelectedTransformation;
        /// <summary>
        /// SaveCurrentState writes the backing field directly, so storing the baseline raises no
        /// notification.
        /// </summary>
        public UnitTransformation OldSelectedTransformation { get => oldSelectedTransformation; set { if (value != oldSelectedTransformation) { oldSelectedTransformation = value; RaisePropertyChanged("OldSelectedTransformation"); } } }

        private string result;

        public string Result { get => result; set { if (result != value) { result = value; RaisePropertyChanged("Result"); } } }

        private Visibility visibilityEnabled;
        
        public Visibility VisibilityEnabled { get => visibilityEnabled; set { if (visibilityEnabled != value) { visibilityEnabled = value; RaisePropertyChanged("VisibilityEnabled"); } } }

        private IUnit _selectedTerminal;
        /// <summary>
        /// Setting it raises no notification and rebuilds neither the list nor Result.
        /// </summary>
        public IUnit _SelectedTerminal { get => _selectedTerminal; set => _selectedTerminal = value; }
        
        private string header;
        public string Header { get => header; set { if (header != value) { header = value; RaisePropertyChanged("Header"); } } }

        /// <summary>
        /// Reads the selection from the list view model; an index outside 0..Count-1 yields null,
        /// e.g. SelectedPoint 3 with three entries, and the setter ignores assigned values.
        /// </summary>
        public UnitTransformation SelectedTransformation { get => TransformationListVM.SelectedPoint >= 0 && TransformationListVM.SelectedPoint < TransformationListVM.DataList.Count ? ((TransformationScrollData)TransformationListVM.DataList[TransformationListVM.SelectedPoint]).Data : null; set { } }

        private ListScrollControlVM transformationListVM;
        public ListScrollControlVM TransformationListVM { get => transformationListVM; set { if (transformationListVM != value) { transformationListVM = value; RaisePropertyChanged("TransformationListVM"); } } }

        public TerminalValueTransformationSelectorVM(IUnit selectedTerminal, bool hasRequiredProductLevel) : base(UnitWizardResources.TerminalValue_additionalPage)
        {
            _selectedTerminal = selectedTerminal;

            // A missing symbol is filled from the base unit's integer value written as uppercase
            // hexadecimal, e.g. 26 becomes "1A"; IUnit types other than Unit and DerivedUnit keep
            // a null symbol.
            if (_selectedTerminal.Symbol == null)
            {
                if (_selectedTerminal is Unit)
                {
                    ((Unit)_selectedTerminal).Symbol = Unit.GetSymbolFromEnumValues(((int)_selectedTerminal.BaseUnit).ToString("X"));
                }
                else if (_selectedTerminal is DerivedUnit)
                {
                    ((DerivedUnit)_selectedTerminal).Symbol = Unit.GetSymbolFromEnumValues(((int)_selectedTerminal.BaseUnit).ToString("X"));
                }
            }
            functionality = 3;

            transformationListVM = new ListScrollControlVM();
            transformationListVM.SelectedPointChanged += TransformationListVM_SelectedPointChanged;

            // The shared transformation dictionary is reset to its defaults once, when the page is
            // created.
            UnitDictionary.Instance.TransDict.Init(UnitTransformation.DefaultCollection());
            InitTransformationList();
            // Subscribed only after the first fill, so a ContentChanged raised by the Init call
            // above does not reach this handler.
            UnitDictionary.Instance.TransDict.ContentChanged += TransDict_ContentChanged;


            // Result starts as the terminal's own unit text, independent of any list selection.
            InitResult();
            Header = UnitWizardResources.TerminalValue_Header;

            CanNext = true;
            UseCreate = false;
            InformationText = UnitWizardResources.TerminalValue_TransformationSelection_InfoText;

            // Hidden, unlike Collapsed, keeps the layout space of the elements bound to this
            // value.
            if (hasRequiredProductLevel == false)
            {
                VisibilityEnabled = Visibility.Hidden;
            }
            else
            {
                VisibilityEnabled = Visibility.Visible;
            }


            DictionaryButtonMethod = new RelayCommand(o => Dictionary_Click());

        }

        /// <summary>
        /// Formats the terminal as optional prefix symbol, symbol and parenthesised name, e.g.
        /// Symbol "V" with Name "Volt" gives "V (Volt)". The name is left out when null, or when it
        /// is "None" on a base unit other than UnitOfOne. A prefixed terminal must be a Unit,
        /// because only that cast supplies PrefixSymbol.
        /// </summary>
        private void InitResult()
        {
            if (_SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
            {
                if (_SelectedTerminal.Name == null || (_SelectedTerminal.Name.Equals("None") && !_SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne)))
                {
                    Result = _SelectedTerminal.Symbol;
                }
                else
                {
                    Result = _SelectedTerminal.Symbol + " (" + _selectedTerminal.Name + ")";
                }

            }
            else
            {
                if (_SelectedTerminal.Name == null || (_SelectedTerminal.Name.Equals("None") && !_SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne)))
                {
                    Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTerminal.Symbol;
                }
                else
                {
                    Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTerminal.Symbol + " (" + _selectedTerminal.Name + ")";
                }
            }

        }

        /// <summary>
        /// A null selection or one named "None" repeats InitResult's terminal text. Any other
        /// selection shows the transformation symbol and target unit name, led by the terminal's
        /// prefix symbol when it has one.
        /// </summary>
        private void UpdateResult()
        {
            // With nothing selected, the terminal's own unit is shown.
            if(SelectedTransformation == null || SelectedTransformation.Name.Equals("None"))
            {
                if (_SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
                {
                    if (_SelectedTerminal.Name == null || (_SelectedTerminal.Name.Equals("None") && !_SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne)))
                    {
                        Result = _SelectedTerminal.Symbol;
                    }
                    else
                    {
                        Result = _SelectedTerminal.Symbol + " (" + _SelectedTerminal.Name + ")";
                    }

                }
                else
                {
                    if (_SelectedTerminal.Name == null || (_SelectedTerminal.Name.Equals("None") && !_SelectedTerminal.BaseUnit.Equals(eUnitBase.UnitOfOne)))
                    {
                        Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTerminal.Symbol;
                    }
                    else
                    {
                        Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTerminal.Symbol + " (" + _SelectedTerminal.Name + ")";
                    }
                }

            }
            else
            {
                // e.g. PrefixSymbol "k" and transformation symbol "g" give "kg (" followed by the
                // target unit's enum name and ")".
                if (_SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
                {
                    Result = SelectedTransformation.Symbol + " (" + SelectedTransformation.TargetUnit.ToString() + ")";
                }
                else
                {
                    Result = ((Unit)_SelectedTerminal).PrefixSymbol + SelectedTransformation.Symbol + " (" + SelectedTransformation.TargetUnit.ToString() + ")";
                }

            }
            
        }

        /// <summary>
        /// Stores the current selection as the baseline that the selection handler compares against
        /// for HasChanges, and clears HasChanges.
        /// </summary>
        protected override void SaveCurrentState()
        {
            HasChanges = false;
            oldSelectedTransformation = SelectedTransformation;
        }

        /// <summary>
        /// Clearing first keeps a rebuild after a dictionary change from adding entries twice. Only
        /// transformations whose BaseUnit equals the terminal's are listed, in dictionary order.
        /// </summary>
        private void InitTransformationList()
        {
            TransformationListVM.DataList.Clear();
            foreach (UnitTransformation t in UnitDictionary.Instance.TransDict)
            {
                if (t.BaseUnit.Equals(_selectedTerminal.BaseUnit))
                {
                    TransformationListVM.DataList.Add(new TransformationScrollData(t));
                }   
            }
        }

        private void Dictionary_Click()
        {
            // ShowDialog blocks until the editor closes; the list follows edits through
            // TransDict_ContentChanged, not through this method.
            UnitDicitonaryEditorWindow dictWindow = new UnitDicitonaryEditorWindow(DictionaryTabs.Transformations);
            dictWindow.ShowDialog();
        }

        private void TransformationListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            // A negative index is moved to 0, so the first entry becomes the selection.
            if (TransformationListVM.SelectedPoint < 0) { TransformationListVM.SelectedPoint = 0; } 

            UpdateResult();

            // With an empty list the index stays out of range, so IsReady and HasChanges keep
            // their previous values.
            if (TransformationListVM.DataList.Count > TransformationListVM.SelectedPoint)
            {
                if (SelectedTransformation != null)
                {
                    IsReady = true;
                }
                else { IsReady = false; }
               
                // Reference comparison: picking the same transformation object stored by
                // SaveCurrentState counts as unchanged.
                HasChanges = (SelectedTransformation != oldSelectedTransformation);
            }
        }

        private void TransDict_ContentChanged(object sender, EventArgs e)
        {
            // A page that is not the open one keeps its old list.
            if(IsCurrentOpen == true) { InitTransformationList(); }
        }
    }
}
