/*
 * Lets a wizard page choose a decimal prefix for a unit configuration that is handed in, and shows
 * the resulting unit text. The constructor fills in missing symbols on the passed configuration.
 * It then fills a scroll list with every eUnitPrefix value in ascending order and preselects the
 * entry whose text matches the configuration's current unit prefix. Each selection change builds a
 * fresh ResultUnit from the passed configuration, rebuilds the Result string and updates
 * HasChanges and IsReady. The chosen prefix goes on the user unit when a named user unit exists,
 * and on the base unit otherwise. SaveCurrentState records the current prefix as the baseline that
 * later selections are compared against.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.TargetBrowser.Utilities.Units;

    internal class PrefixSelectorVM : UserControlViewModelBase
    {
        #region fields

        /// <summary>
        /// Configuration rebuilt on every prefix selection; it carries the chosen prefix and is
        /// what UpdateResult turns into text.
        /// </summary>
        private UnitConfiguration resultUnit;
        /// <summary>
        /// Configuration handed in by the caller; every ResultUnit is assembled from its parts, and
        /// the constructor may write missing symbols into it.
        /// </summary>
        private UnitConfiguration _selectedResult;
        private string header;
        /// <summary>
        /// Prefix recorded by the last SaveCurrentState; until that first runs it holds the enum's
        /// zero value, so the first selection is compared against zero.
        /// </summary>
        private eUnitPrefix oldSelectedPrefix;
        private string result;
        /// <summary>
        /// Scroll list of PrefixScrollData entries; its SelectedPoint is the only source of
        /// SelectedPrefix.
        /// </summary>
        private ListScrollControlVM prefixListVM;

        #endregion fields

        #region constructors

        public PrefixSelectorVM(UnitConfiguration selectedResult)
            : base(UnitWizardResources.PrefixSelector_Header)
        {
            _selectedResult = selectedResult;

            // A configuration can arrive without symbols. The symbol is then looked up from the
            // base unit's integer value written as upper-case hex, so a value of 26 would be
            // looked up as "1A". Later text building concatenates these symbols.
            if (_selectedResult.Unit.Symbol == null)
            {
                _selectedResult.Unit.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)_selectedResult.Unit.BaseUnit));
            }
            if (_selectedResult.Transformation.Symbol == null)
            {
                _selectedResult.Transformation.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)_selectedResult.Transformation.TargetUnit));
            }

            this.functionality = 5;
            this.Header = UnitWizardResources.PrefixSelector_Header;

            this.prefixListVM = new ListScrollControlVM();
            this.InitPrefixList();

            // The handler is attached before the preselection loop, so a SelectedPointChanged
            // raised while preselecting builds ResultUnit and Result for the initial prefix.
            this.PrefixListVM.SelectedPointChanged += this.PrefixListVM_SelectedPointChanged;
            // Entries are matched by display text against a temporary PrefixScrollData for the
            // current prefix. The loop does not stop at a match, so if several entries shared the
            // same text, the last one would stay selected.
            for (int i = 0; i < this.PrefixListVM.DataList.Count; i++)
            {
                PrefixScrollData temp = new PrefixScrollData(_selectedResult.Unit.Prefix);
                if (this.PrefixListVM.DataList[i].Text.Equals(temp.Text))
                {
                    this.PrefixListVM.SelectedPoint = i;
                }
            }

            // Next stays disabled on this page; UseCreate switches it to the create action.
            this.CanNext = false;
            this.UseCreate = true;
            this.InformationText = UnitWizardResources.PrefixSelector_InfoText;
        }
        #endregion constructors

        #region Properties

        public UnitConfiguration ResultUnit
        {
            get
            {
                return this.resultUnit;
            }
            set
            {
                if (this.resultUnit != value)
                {
                    this.resultUnit = value;
                    this.RaisePropertyChanged("ResultUnit");
                }
            }
        }
        public UnitConfiguration _SelectedResult
        {
            get
            {
                return this._selectedResult;
            }
            set
            {
                if (this._selectedResult != value)
                {
                    this._selectedResult = value;
                    this.RaisePropertyChanged("_SelectedResult");
                }
            }
        }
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

        public ListScrollControlVM PrefixListVM
        {
            get
            {
                return this.prefixListVM;
            }
            set
            {
                if (this.prefixListVM != value)
                {
                    this.prefixListVM = value;
                    this.RaisePropertyChanged("PrefixListVM");
                }
            }
        }
        public eUnitPrefix OldSelectedPrefix
        {
            get
            {
                return this.oldSelectedPrefix;
            }

            set
            {
                if (value != this.oldSelectedPrefix)
                {
                    this.oldSelectedPrefix = value;
                    this.RaisePropertyChanged("OldSelectedPrefix");
                }
            }
        }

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

        /// <summary>
        /// Reads the prefix from the list entry at SelectedPoint; any index outside the list, such
        /// as -1 when nothing is selected, yields the enum's zero value.
        /// </summary>
        public eUnitPrefix SelectedPrefix
        {
            get
            {
                if (this.PrefixListVM.SelectedPoint >= 0 && this.PrefixListVM.SelectedPoint < this.PrefixListVM.DataList.Count)
                {
                    return ((PrefixScrollData)this.PrefixListVM.DataList[this.PrefixListVM.SelectedPoint]).Data;
                }
                else
                {
                    return 0;
                }
            }
            set
            {

            }
        }
        #endregion


        #region methods

        /// <summary>
        /// Clears HasChanges and takes the current prefix as the new baseline. A caller that still
        /// needs the change flag must compute it before calling this, as the selection handler
        /// does.
        /// </summary>
        protected override void SaveCurrentState()
        {
            this.HasChanges = false;
            this.oldSelectedPrefix = this.SelectedPrefix;
        }

        /// <summary>
        /// Builds the display text from ResultUnit but picks the branch from _SelectedResult, so
        /// both must describe the same units. The single-factor case (no user unit, or one named
        /// "None") is decided by the user unit's symbol. "mV/V" keeps the user prefix and name, so
        /// prefix symbol P gives "PmV/V (name)". Another non-empty symbol takes the base unit's
        /// prefix, and an empty symbol falls back to the unit or transformation symbol. The
        /// two-factor case shows the user symbol followed by BaseName, or by Name when BaseName is
        /// null.
        /// </summary>
        private void UpdateResult()
        {
            if (_SelectedResult.UserUnit == null || _SelectedResult.UserUnit.Name.Equals("None")) //Single factor
            {
                if (_SelectedResult.UserUnit.Symbol.Equals("mV/V"))
                {
                    this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol +
                    " (" + this.ResultUnit.UserUnit.Name + ")";
                }
                else if (!_SelectedResult.UserUnit.Symbol.Equals(""))
                {
                    // When BaseUnit and BaseUnitValue print the same text, no name suffix is
                    // added, so the result is just the prefix symbol plus the user symbol.
                    if (this.ResultUnit.UserUnit.BaseUnit.ToString().Equals(this.ResultUnit.UserUnit.BaseUnitValue.ToString()))
                    {
                        this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol;
                    }
                    else
                    {
                        this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol +
                        " (" + this.ResultUnit.UserUnit.Name + ")";
                    }
                }
                else
                {
                    // With no transformation, the unit's own symbol is shown. Its prefix symbol
                    // comes from the user unit when the input's user unit carried a nonzero
                    // prefix, and from the unit otherwise.
                    if (_SelectedResult.Transformation == null || _SelectedResult.Transformation.Name.Equals("None")) /*Case UserUnit with Unit derived */
                    {
                        if (!_SelectedResult.UserUnit.Prefix.Equals((eUnitPrefix) 0))
                        {
                            // The suffix is left out when the unit has no name, or is named "None"
                            // while having a nonzero base unit; otherwise the base unit's enum
                            // text is appended.
                            if (_SelectedResult.Unit.Name == null || (_SelectedResult.Unit.Name.Equals("None") && !_SelectedResult.Unit.BaseUnit.Equals((eUnitBase) 0)))
                            {
                                this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.Unit.Symbol;
                            }
                            else
                            {
                                this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.Unit.Symbol +
                                     " (" + this.ResultUnit.Unit.BaseUnit.ToString() + ")";
                            }

                        }
                        else
                        {
                            if (_SelectedResult.Unit.Name == null || (_SelectedResult.Unit.Name.Equals("None") && !_SelectedResult.Unit.BaseUnit.Equals((eUnitBase) 0)))
                            {
                                this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.Unit.Symbol;
                            }
                            else
                            {
                                // A zero base unit is written as "(None)" instead of its enum
                                // text.
                                if (_SelectedResult.Unit.BaseUnit.Equals((eUnitBase) 0))
                                {
                                    this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.Unit.Symbol +
                                          "(None)";
                                }
                                else
                                {
                                    this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.Unit.Symbol +
                                          "(" + this.ResultUnit.Unit.BaseUnit.ToString() + ")";
                                }
                            }

                        }
                    }
                    else /*Case transformed UserUnit*/
                    {
                        // With a transformation, its symbol and target unit are shown instead of
                        // the unit's own symbol and base.
                        if (!_SelectedResult.UserUnit.Prefix.Equals((eUnitPrefix) 0))
                        {
                            this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.Transformation.Symbol + " (" + this.ResultUnit.Transformation.TargetUnit.ToString() + ")";
                        }
                        else
                        {
                            this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.Transformation.Symbol + " (" + this.ResultUnit.Transformation.TargetUnit.ToString() + ")";
                        }
                    }
                }
            }
            else
            {
                // Two-factor case: the handler put the selected prefix on UserUnit and zeroed the
                // unit prefix. A zero user prefix therefore takes the unit's prefix symbol, and a
                // nonzero one takes the user unit's.
                if (this.ResultUnit.UserUnit.Prefix.Equals((eUnitPrefix) 0))
                {
                    if (this.ResultUnit.UserUnit.BaseName == null)
                    {
                        this.Result = ResultUnit.Unit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol + " (" + this.ResultUnit.UserUnit.Name + ")";
                    }
                    else
                    {
                        this.Result = ResultUnit.Unit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol + " (" + this.ResultUnit.UserUnit.BaseName + ")";
                    }
                }
                else
                {
                    if (this.ResultUnit.UserUnit.BaseName == null)
                    {
                        this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol + " (" + this.ResultUnit.UserUnit.Name + ")";
                    }
                    else
                    {
                        this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol + " (" + this.ResultUnit.UserUnit.BaseName + ")";
                    }
                }
            }
        }


        /// <summary>
        /// Builds the text for the configuration as passed in, taking the prefix from
        /// _SelectedResult.Unit. In the single-factor branch, the text first comes from the unit or
        /// transformation and can then be replaced according to the user unit's symbol, which is
        /// read through ResultUnit.
        /// </summary>
        private void InitResult()
        {
            if (_SelectedResult.UserUnit == null || _SelectedResult.UserUnit.Name.Equals("None")) //Single factor
            {
                if (_SelectedResult.Transformation == null || _SelectedResult.Transformation.Name.Equals("None")) /*Case Unit only */
                {
                    if (_SelectedResult.Unit.Prefix.Equals((eUnitPrefix)0))
                    {
                        if (_SelectedResult.Unit.Name == null || (_SelectedResult.Unit.Name.Equals("None") && !_SelectedResult.Unit.BaseUnit.Equals((eUnitBase)0)))
                        {
                            _SelectedResult.Unit.SetNameNSymbol();
                            this.Result = _SelectedResult.Unit.Symbol;
                        }
                        else
                        {
                            this.Result = _SelectedResult.Unit.Symbol + " (" + _SelectedResult.Unit.Name + ")";
                        }
                    }
                    else
                    {
                        if (_SelectedResult.Unit.Name == null || (_SelectedResult.Unit.Name.Equals("None") && !_SelectedResult.Unit.BaseUnit.Equals((eUnitBase)0)))
                        {
                            this.Result = this._selectedResult.Unit.PrefixSymbol + _SelectedResult.Unit.Symbol;
                        }
                        else
                        {
                            this.Result = this._selectedResult.Unit.PrefixSymbol + _SelectedResult.Unit.Symbol + " (" +
                          _SelectedResult.Unit.Name + ")";
                        }
                    }

                }
                else /*Case transformed Unit*/
                {
                    if (_SelectedResult.Unit.Prefix.Equals((eUnitPrefix)0))
                    {
                        this.Result = _SelectedResult.Transformation.Symbol + " (" + _SelectedResult.Transformation.TargetUnit.ToString() + ")";
                    }
                    else
                    {
                        this.Result = _SelectedResult.Unit.PrefixSymbol + _SelectedResult.Transformation.Symbol + " (" + _SelectedResult.Transformation.TargetUnit.ToString() + ")";
                    }
                }
                if (_SelectedResult.UserUnit.Symbol.Equals("mV/V"))
                {
                    this.Result = this.ResultUnit.UserUnit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol +
                    " (" + this.ResultUnit.UserUnit.Name + ")";
                }
                else if (!_SelectedResult.UserUnit.Symbol.Equals(""))
                {
                    if (this.ResultUnit.UserUnit.BaseUnit.ToString().Equals(this.ResultUnit.UserUnit.BaseUnitValue.ToString()))
                    {
                        this.Result = this.ResultUnit.Unit.PrefixSymbol;
                    }
                    else
                    {
                        this.Result = this.ResultUnit.Unit.PrefixSymbol + this.ResultUnit.UserUnit.Symbol +
                        " (" + this.ResultUnit.UserUnit.Name + ")";
                    }
                }
            }
            else /*2 factors*/
            {
                if (_SelectedResult.Unit.Prefix.Equals((eUnitPrefix)0))
                {
                    if (_SelectedResult.UserUnit.BaseName == null)
                    {
                        this.Result = _SelectedResult.UserUnit.Symbol + " (" + _SelectedResult.UserUnit.Name + ")";
                    }
                    else
                    {
                        this.Result = _SelectedResult.UserUnit.Symbol + " (" + _SelectedResult.UserUnit.BaseName + ")";
                    }
                }
                else
                {
                    if (_SelectedResult.UserUnit.BaseName == null)
                    {
                        this.Result = _SelectedResult.Unit.PrefixSymbol + _SelectedResult.UserUnit.Symbol + " (" + _SelectedResult.Unit.Name + ")";
                    }
                    else
                    {
                        this.Result = _SelectedResult.Unit.PrefixSymbol + _SelectedResult.UserUnit.Symbol + " (" + _SelectedResult.UserUnit.BaseName + ")";
                    }
                }
            }
        }
        /// <summary>
        /// Enum.GetValues orders values by their unsigned binary value, so negative members come
        /// after all non-negative ones. Splitting and re-joining restores ascending signed order:
        /// for members valued -3, 0 and 3, GetValues yields 0, 3, -3 and this returns -3, 0, 3.
        /// </summary>
        private List<eUnitPrefix> GetSortedPrefixList()
        {
            List<eUnitPrefix> negativePrefixes = new List<eUnitPrefix>();
            List<eUnitPrefix> positivePrefixes = new List<eUnitPrefix>();

            foreach (eUnitPrefix item in System.Enum.GetValues(typeof(eUnitPrefix)))
            {
                if ((int)item < 0)
                {
                    negativePrefixes.Add(item);
                }
                else
                {
                    positivePrefixes.Add(item);
                }
            }

            negativePrefixes.AddRange(positivePrefixes);
            return negativePrefixes;
        }

        /// <summary>
        /// Appends one PrefixScrollData per enum value in ascending order to the existing DataList;
        /// no entry is selected here.
        /// </summary>
        private void InitPrefixList()
        {
            foreach (eUnitPrefix item in GetSortedPrefixList())
            {
                this.PrefixListVM.DataList.Add(new PrefixScrollData(item));
            }
        }

        /// <summary>
        /// Runs on each prefix selection. A named user unit (not "None") takes the selected prefix
        /// while the base unit gets prefix zero; otherwise the base unit takes it and the user unit
        /// gets zero. Scale factors, offsets, name, symbol and the transformation are carried over
        /// from _SelectedResult.
        /// </summary>
        private void PrefixListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            if (_SelectedResult.UserUnit != null && !_SelectedResult.UserUnit.Name.Equals("None"))
            {
                this.ResultUnit = new UnitConfiguration(new Unit(_SelectedResult.Unit.BaseUnit,
                    (eUnitPrefix) 0,
                    _SelectedResult.Unit.ScaleFactor,
                    _SelectedResult.Unit.Offset),
                    new DerivedUnit(_SelectedResult.UserUnit.BaseUnit,
                    SelectedPrefix,
                    _SelectedResult.UserUnit.ScaleFactor,
                    _SelectedResult.UserUnit.Offset,
                    _SelectedResult.UserUnit.Name,
                    _SelectedResult.UserUnit.Symbol),
                    _SelectedResult.Transformation);

                // The new Unit may have no symbol; it is filled from the base unit's hex value as
                // in the constructor, because UpdateResult concatenates it.
                if (ResultUnit.Unit.Symbol == null)
                {
                    ResultUnit.Unit.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)ResultUnit.Unit.BaseUnit));
                }
                if (ResultUnit.Transformation == null)
                {
                    ResultUnit.Transformation.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)ResultUnit.Transformation.TargetUnit));
                }
            }
            else
            {
                this.ResultUnit = new UnitConfiguration(new Unit(_SelectedResult.Unit.BaseUnit,
                    SelectedPrefix,
                    _SelectedResult.Unit.ScaleFactor,
                    _SelectedResult.Unit.Offset),
                    new DerivedUnit(_SelectedResult.UserUnit.BaseUnit,
                    (eUnitPrefix) 0,
                    _SelectedResult.UserUnit.ScaleFactor,
                    _SelectedResult.UserUnit.Offset,
                    _SelectedResult.UserUnit.Name,
                    _SelectedResult.UserUnit.Symbol),
                    _SelectedResult.Transformation);

                if (ResultUnit.Unit.Symbol == null)
                {
                    ResultUnit.Unit.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)ResultUnit.Unit.BaseUnit));
                }
                if (ResultUnit.Transformation == null)
                {
                    ResultUnit.Transformation.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)ResultUnit.Transformation.TargetUnit));
                }
            }
            // Result is rebuilt only after ResultUnit has been replaced, because UpdateResult
            // reads the new ResultUnit.
            this.UpdateResult();

            // This check also passes when SelectedPoint is -1; SelectedPrefix then reads the zero
            // value.
            if (this.PrefixListVM.DataList.Count > this.PrefixListVM.SelectedPoint)
            {
                // The flag is taken before SaveCurrentState overwrites the baseline and clears
                // HasChanges, and it is written back afterwards. HasChanges therefore still tells
                // whether this prefix differs from the previous baseline: moving from the zero
                // prefix to any other leaves it true.
                bool prefixChanged = (this.SelectedPrefix != this.oldSelectedPrefix);
                this.HasChanges = prefixChanged;

                if (this.ResultUnit != null)
                {
                    this.IsReady = true;
                    this.SaveCurrentState();
                    this.HasChanges = prefixChanged;
                }
                else
                {
                    this.IsReady = false;
                }
            }
        }

        #endregion methods
    }
}
