/*
 * Drives the wizard page where a user unit is picked, given the terminal and the transformation
 * chosen before it, which may be null. The constructor fills missing symbols, resets the shared
 * user unit dictionary, and lists the units whose base unit matches the transformation's target
 * unit or, without a usable transformation, the terminal's base unit. It then shows the
 * transformation or terminal text in Result. A selection change rebuilds Result through
 * UpdateResult or InitResult, sets IsReady, and compares the selection with the unit stored by
 * SaveCurrentState to set HasChanges. Dictionary edits rebuild the list only while this page is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;
using TwinCAT.Scope2.Tools.Dialogs;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using RelayCommand = TwinCAT.Measurement.ControlBaseModels.RelayCommand;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    class TerminalValueUserUnitSelectorVM : UserControlViewModelBase
    {
        /// <summary>
        /// Bound to the dictionary button; replacing the command raises no change notification.
        /// </summary>
        public ICommand DictionaryButtonMethod { get => _DictionaryButtonMethod; set { if (value != _DictionaryButtonMethod) { _DictionaryButtonMethod = value; } } }

        ICommand _DictionaryButtonMethod;

        private DerivedUnit oldSelectedUserUnit;
        /// <summary>
        /// SaveCurrentState writes the backing field, bypassing this setter's notification.
        /// </summary>
        public DerivedUnit OldSelectedUserUnit { get => oldSelectedUserUnit; set { if (value != oldSelectedUserUnit) { oldSelectedUserUnit = value; RaisePropertyChanged("OldSelectedUserUnit"); } } }

        private string result;

        public string Result { get => result; set { if (result != value) { result = value; RaisePropertyChanged("Result"); } } }

        private Visibility visibilityEnabled;

        public Visibility VisibilityEnabled { get => visibilityEnabled; set { if (visibilityEnabled != value) { visibilityEnabled = value; RaisePropertyChanged("VisibilityEnabled"); } } }

        private IUnit _selectedTerminal;
        public IUnit _SelectedTerminal { get => _selectedTerminal; set => _selectedTerminal = value; }
        private UnitTransformation _selectedTransformation;
        /// <summary>
        /// Held as given to the constructor; it decides both the list filter and the text
        /// InitResult shows, and setting it later refreshes neither.
        /// </summary>
        public UnitTransformation _SelectedTransformation { get => _selectedTransformation; set => _selectedTransformation = value; }
        
        private string header;
        public string Header { get => header; set { if (header != value) { header = value; RaisePropertyChanged("Header"); } } }

        private ListScrollControlVM userUnitListVM;
        public ListScrollControlVM UserUnitListVM { get => userUnitListVM; set { if (userUnitListVM != value) { userUnitListVM = value; RaisePropertyChanged("UserUnitListVM"); } } }

        /// <summary>
        /// Null when SelectedPoint lies outside the list, e.g. -1 or equal to Count; assignments
        /// are ignored.
        /// </summary>
        public DerivedUnit SelectedUserUnit {get => UserUnitListVM.SelectedPoint >= 0 && UserUnitListVM.SelectedPoint < UserUnitListVM.DataList.Count ? ((UserUnitScrollData)UserUnitListVM.DataList[UserUnitListVM.SelectedPoint]).Data : null; set { } }


        public TerminalValueUserUnitSelectorVM(UnitTransformation selectedTransformation, IUnit selectedTerminal, bool hasRequiredProductLevel) : base(UnitWizardResources.TerminalValue_thirdPage)
        {
            _selectedTransformation = selectedTransformation;

            // A null transformation is accepted. A missing symbol is taken from the target unit's
            // integer value as uppercase hexadecimal, e.g. 10 becomes "A".
            if(_selectedTransformation != null && _selectedTransformation.Symbol == null)
            {
                _selectedTransformation.Symbol = Unit.GetSymbolFromEnumValues(((int)_selectedTransformation.TargetUnit).ToString("X"));
            }

            _selectedTerminal = selectedTerminal;

            // The same fill is applied to the terminal, from its base unit; other IUnit types keep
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
            functionality = 4;

            Header = UnitWizardResources.TerminalValue_Header;

            userUnitListVM = new ListScrollControlVM();
            userUnitListVM.SelectedPointChanged += UserUnitListVM_SelectedPointChanged;

            // The shared user unit dictionary is reset to its defaults when the page is created.
            UnitDictionary.Instance.UserDict.Init(DerivedUnit.DefaultCollection());

            InitUserUnitList();
            // Subscribed after the first fill, so a ContentChanged raised by the Init call above
            // does not trigger a second rebuild.
            UnitDictionary.Instance.UserDict.ContentChanged += UserDict_ContentChanged;


            // Before any unit is chosen, Result shows the transformation or terminal text.
            InitResult();

            CanNext = true;
            UseCreate = false;

            InformationText = UnitWizardResources.TerminalValue_UserUnitSelection_InfoText;

            // Hidden, unlike Collapsed, keeps the layout space of the bound elements.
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
     
        private void InitUserUnitList()
        {
            // The list holds the units that pass the filter of GetUserUnitValues, sorted by text
            // length, so each unit appears once.
            UserUnitListVM.DataList.Clear();
            // OrderBy is a stable sort, so units of equal text length keep dictionary order, e.g.
            // lengths 3, 1, 3 become 1, 3, 3 with the two 3s in their original order.
            foreach (UserUnitScrollData s in GetUserUnitValues(_SelectedTransformation, _SelectedTerminal).OrderBy(x => x.Text.Length))
            {
                UserUnitListVM.DataList.Add(s);
            }
        }

        /// <summary>
        /// A transformation other than "None" selects the units of its target unit; "None" and a
        /// null transformation select those of the terminal's base unit. The dictionary is read
        /// lazily, as the caller enumerates.
        /// </summary>
        static IEnumerable<UserUnitScrollData> GetUserUnitValues(UnitTransformation transformation, IUnit terminalUnit)
        {
            foreach (DerivedUnit t in UnitDictionary.Instance.UserDict)
            {
                if (transformation != null) {
                    // The transformation's Name must be non-null here, or the Equals call throws.
                    if (!transformation.Name.Equals("None"))
                    {
                        if (t.BaseUnit.Equals(transformation.TargetUnit))
                        {
                            yield return new UserUnitScrollData(t);
                        }
                    }
                    else
                    {
                        if (t.BaseUnit.Equals(terminalUnit.BaseUnit))
                        {
                            yield return new UserUnitScrollData(t);
                        }
                    }
                }
                else
                {
                    if (t.BaseUnit.Equals(terminalUnit.BaseUnit))
                    {
                        yield return new UserUnitScrollData(t);
                    }
                }

            }
        }

        /// <summary>
        /// Public and based only on the two stored units, not on the list selection. With no
        /// transformation, the terminal is formatted exactly as on the transformation page.
        /// Otherwise a target unit named UnitOfOne shows "(None)". A target unit whose text matches
        /// TargetUnitValue's text shows the symbol alone, and any other shows the symbol with the
        /// target unit name in parentheses.
        /// </summary>
        public void InitResult()
        {
            if (_SelectedTransformation == null)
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

                return;
            }

            if (_SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
            {
                if (_selectedTransformation.TargetUnit.ToString().Equals("UnitOfOne"))
                {
                    Result = "(None)";
                }
                else
                {
                    if (_SelectedTransformation.TargetUnit.ToString().Equals(_SelectedTransformation.TargetUnitValue.ToString()))
                    {
                        Result = _SelectedTransformation.Symbol;
                    }
                    else
                    {

                        Result = _SelectedTransformation.Symbol + " (" + _SelectedTransformation.TargetUnit.ToString() + ")";
                    }
                }
            }
            else
            {
                // The prefixed branch tests the transformation's Name instead of TargetUnitValue:
                // a null name, or "None" on a non-UnitOfOne base unit, drops the parenthesised
                // target. The terminal must be a Unit for the PrefixSymbol cast.
                if (_selectedTransformation.TargetUnit.ToString().Equals("UnitOfOne"))
                {
                    Result = ((Unit)_SelectedTerminal).PrefixSymbol + "(None)";
                }
                else
                {
                     

                    if (_SelectedTransformation.Name == null || (_SelectedTransformation.Name.Equals("None") && !_SelectedTransformation.BaseUnit.Equals(eUnitBase.UnitOfOne)))
                    {
                        Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTransformation.Symbol;
                    }
                    else
                    {
                        Result = ((Unit)_SelectedTerminal).PrefixSymbol + _SelectedTransformation.Symbol + " (" + _SelectedTransformation.TargetUnit.ToString() + ")";
                    }
                }
                
            }
        }
        /// <summary>
        /// The caller must ensure SelectedUserUnit is non-null. A unit not named "None" shows its
        /// symbol and BaseName, after the terminal's prefix symbol if any, e.g. prefix "m" and
        /// symbol "X" give "mX (" + BaseName + ")".
        /// </summary>
        private void UpdateResult()
        {
            if (!SelectedUserUnit.Name.Equals("None")) {
                if (_SelectedTerminal.Prefix.Equals(eUnitPrefix.none))
                {
                    Result = SelectedUserUnit.Symbol + " (" + SelectedUserUnit.BaseName + ")";
                }
                else
                {
                    Result = ((Unit)_SelectedTerminal).PrefixSymbol + SelectedUserUnit.Symbol + " (" + SelectedUserUnit.BaseName + ")";
                }

            }
            else
            {
                // For a unit named "None" no prefix is added, and an empty symbol falls back to
                // InitResult, bringing back the transformation or terminal text.
                if (!SelectedUserUnit.Symbol.Equals(""))
                {
                    // When BaseUnit and BaseUnitValue print alike, only the symbol is shown;
                    // otherwise the name, here "None", is appended in parentheses.
                    if (SelectedUserUnit.BaseUnit.ToString().Equals(SelectedUserUnit.BaseUnitValue.ToString()))
                    {
                        Result = SelectedUserUnit.Symbol;
                    }
                    else
                    {

                        Result = SelectedUserUnit.Symbol + " (" + SelectedUserUnit.Name + ")";
                    }
                }
                else 
                {
                    InitResult();
                }
            }
        }

        /// <summary>
        /// Stores the current unit as the baseline that the selection handler compares against, and
        /// clears HasChanges.
        /// </summary>
        protected override void SaveCurrentState()
        {
            HasChanges = false;
            oldSelectedUserUnit = SelectedUserUnit;
        }

        private void Dictionary_Click()
        {
            // ShowDialog blocks until the editor closes; the list follows edits through
            // UserDict_ContentChanged.
            UnitDicitonaryEditorWindow dictWindow = new UnitDicitonaryEditorWindow(DictionaryTabs.UserUnits);
            dictWindow.ShowDialog();
        }

        private void UserUnitListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            // A negative index is moved to 0, so the first entry becomes the selection.
            if (UserUnitListVM.SelectedPoint < 0)
            {
                UserUnitListVM.SelectedPoint = 0;
            }

            // A null selection, e.g. from an empty list, restores InitResult's text instead of
            // calling UpdateResult, which needs a unit.
            if (SelectedUserUnit != null) { UpdateResult(); } else { InitResult(); }

            // With the index out of range, IsReady and HasChanges keep their previous values.
            if (UserUnitListVM.DataList.Count > UserUnitListVM.SelectedPoint)
            {
                if (SelectedUserUnit != null)
                {
                    IsReady = true;
                }
                else { IsReady = false; }
                
               // Reference comparison: reselecting the unit object stored by SaveCurrentState
               // counts as unchanged.
               HasChanges = (SelectedUserUnit != oldSelectedUserUnit);
            }
        }

         private void UserDict_ContentChanged(object sender, EventArgs e)
        {
            // A page that is not the open one keeps its old list.
            if (IsCurrentOpen == true){ InitUserUnitList(); }
            
        }
    }
}
