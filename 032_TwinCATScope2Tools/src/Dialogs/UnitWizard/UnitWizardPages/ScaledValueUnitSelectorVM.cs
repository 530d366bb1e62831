/*
 * Lets a wizard page choose a physical quantity, a unit suited to it and a decimal prefix, and
 * shows the resulting unit text. The quantity list is filled from the dictionary's source units.
 * Each quantity selection rebuilds the suitable-unit list from that quantity plus the
 * user-dictionary derived units that share its base unit. A prefix selection creates a
 * PrefixResultUnit that only supplies the prefix symbol, and UpdateResult combines it with the
 * selected suitable unit. The handlers set HasChanges by comparing against the snapshot from
 * SaveCurrentState, which the prefix handler refreshes on each prefix change.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.TargetBrowser.Utilities.Units;

    internal class ScaledValueUnitSelectorVM : UserControlViewModelBase
    {
        #region fields
        /// <summary>
        /// Snapshots taken by SaveCurrentState; the selection handlers compare against them by
        /// reference.
        /// </summary>
        private IUnit oldSelectedSuitableUnit;
        private Unit oldSelectedQuantity;
        private string header;
        private string result;
        private bool prefixScaling;
        /// <summary>
        /// Carrier for the selected prefix only, replaced on each prefix selection; UpdateResult
        /// reads its PrefixSymbol when the prefix is nonzero.
        /// </summary>
        private DerivedUnit prefixResultUnit;
        private eUnitPrefix oldSelectedPrefix;
        private ListScrollControlVM quantityListVM;
        private ListScrollControlVM suitableUnitListVM;
        private ListScrollControlVM prefixListVM;
        #endregion fields

        #region constructors

        public ScaledValueUnitSelectorVM()
            : base(UnitWizardResources.ScaledValue_firstPage)
        {
            this.functionality = 1;

            this.quantityListVM = new ListScrollControlVM();
            this.suitableUnitListVM = new ListScrollControlVM();
            this.prefixListVM = new ListScrollControlVM();

            // Handlers are attached before the lists are filled, so selection changes made while
            // filling reach them.
            this.quantityListVM.SelectedPointChanged += this.QuantityListVM_SelectedPointChanged;
            this.suitableUnitListVM.SelectedPointChanged += this.SuitableUnitListVM_SelectedPointChanged;
            this.PrefixListVM.SelectedPointChanged += this.PrefixListVM_SelectedPointChanged;

            // The quantity list is filled first because InitSuitableUnitList reads
            // SelectedQuantity.
            this.InitQuantityList();
            this.InitSuitableUnitList();
            this.InitPrefixList();

            this.UpdateResult();

            this.Header = UnitWizardResources.ScaledValue_Header;

            this.CanNext = false;
            this.UseCreate = true;
            this.InformationText = UnitWizardResources.ScaledValue_InfoText;
        }
        #endregion constructors


        #region Properties

        public IUnit OldSelectedSuitableUnit
        {
            get
            {
                return this.oldSelectedSuitableUnit;
            }

            set
            {
                if (value != this.oldSelectedSuitableUnit)
                {
                    this.oldSelectedSuitableUnit = value;
                    RaisePropertyChanged("OldSelectedSuitableUnit");
                }
            }
        }
        public Unit OldSelectedQuantity
        {
            get
            {
                return this.oldSelectedQuantity;
            }

            set
            {
                if (value != this.oldSelectedQuantity)
                {
                    this.oldSelectedQuantity = value;
                    RaisePropertyChanged("OldSelectedQuantity");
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

        public bool PrefixScaling
        {
            get
            {
                return this.prefixScaling;
            }
            // HasChanges is set on every assignment, even one that leaves the value unchanged.
            set
            {
                if (this.prefixScaling != value)
                {
                    this.prefixScaling = value;
                    this.RaisePropertyChanged("PrefixScaling");
                }
                this.HasChanges = true;
            }
        }

        /// <summary>
        /// Reads the entry at SelectedPoint; an index outside the list yields the enum's zero
        /// value.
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
        }

        /// <summary>
        /// Returns null for an index outside the list; the quantity handler then clears IsReady.
        /// </summary>
        public Unit SelectedQuantity
        {
            get
            {
                if (this.QuantityListVM.SelectedPoint >= 0 && this.QuantityListVM.SelectedPoint < this.QuantityListVM.DataList.Count)
                {
                    return ((QuantityScrollData)this.QuantityListVM.DataList[this.QuantityListVM.SelectedPoint]).Data;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null for an index outside the list, for example the -1 set while the list is
        /// rebuilt.
        /// </summary>
        public IUnit SelectedSuitableUnit
        {
            get
            {
                if (this.SuitableUnitListVM.SelectedPoint >= 0 && this.SuitableUnitListVM.SelectedPoint < this.SuitableUnitListVM.DataList.Count)
                {
                    return ((SuitableUnitScrollData)this.SuitableUnitListVM.DataList[this.SuitableUnitListVM.SelectedPoint]).Data;
                }
                else
                {
                    return null;
                }
            }
            set
            {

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

        public ListScrollControlVM QuantityListVM
        {
            get
            {
                return this.quantityListVM;
            }
            set
            {
                if (this.quantityListVM != value)
                {
                    this.quantityListVM = value;
                    this.RaisePropertyChanged("QuantityListVM");
                }
            }
        }

        public DerivedUnit PrefixResultUnit
        {
            get
            {
                return this.prefixResultUnit;
            }
            set
            {
                if (value != this.prefixResultUnit)
                {
                    this.prefixResultUnit = value;
                    this.RaisePropertyChanged("PrefixResultUnit");
                }
            }
        }

        public ListScrollControlVM SuitableUnitListVM
        {
            get
            {
                return this.suitableUnitListVM;
            }
            set
            {
                if (this.suitableUnitListVM != value)
                {
                    this.suitableUnitListVM = value;
                    this.RaisePropertyChanged("SuitableUnitListVM");
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Records all three current selections and clears HasChanges. The prefix handler calls it,
        /// so later quantity and unit comparisons also use the state at the last prefix change.
        /// </summary>
        protected override void SaveCurrentState()
        {
            this.HasChanges = false;
            this.oldSelectedPrefix = this.SelectedPrefix;
            this.oldSelectedSuitableUnit = this.SelectedSuitableUnit;
            this.oldSelectedQuantity = this.SelectedQuantity;
        }

        /// <summary>
        /// Leaves Result untouched until a suitable unit is selected. Entries are either the
        /// quantity Unit or a DerivedUnit, so anything that is not a Unit is cast to DerivedUnit. A
        /// nameless Unit with a nonzero base unit shows only its symbol; otherwise its name is
        /// added in brackets. A DerivedUnit shows BaseName in brackets, or Name when BaseName is
        /// null or "UnitOfOne". A nonzero prefix puts PrefixResultUnit.PrefixSymbol first, so
        /// symbol S with prefix symbol P gives "PS (name)".
        /// </summary>
        private void UpdateResult()
        {
            if (this.SelectedSuitableUnit != null)
            {
                if (SelectedPrefix.Equals((eUnitPrefix)0))
                {
                    if ((this.SelectedSuitableUnit) is Unit)
                    {
                        if ((((Unit)this.SelectedSuitableUnit).Name == null) && !(((Unit)this.SelectedSuitableUnit).BaseUnit.Equals((eUnitBase)0)))
                        {
                            this.Result = (this.SelectedSuitableUnit.Symbol);
                        }
                        else
                        {
                            this.Result = (this.SelectedSuitableUnit.Symbol + " (" + this.SelectedSuitableUnit.Name + ")");
                        }
                    }
                    else
                    {
                        if ((((DerivedUnit)this.SelectedSuitableUnit).BaseName == null) || (((DerivedUnit)this.SelectedSuitableUnit).BaseName.Equals("UnitOfOne")))
                        {
                            this.Result = (this.SelectedSuitableUnit.Symbol + " (" + ((DerivedUnit)this.SelectedSuitableUnit).Name + ")");
                        }
                        else
                        {
                            this.Result = (this.SelectedSuitableUnit.Symbol + " (" + ((DerivedUnit)this.SelectedSuitableUnit).BaseName + ")");
                        }

                    }
                }
                else
                {
                    if ((this.SelectedSuitableUnit) is Unit)
                    {
                        if ((((Unit)this.SelectedSuitableUnit).Name == null) && !(((Unit)this.SelectedSuitableUnit).BaseUnit.Equals((eUnitBase)0)))
                        {
                            this.Result = (this.PrefixResultUnit.PrefixSymbol+(this.SelectedSuitableUnit.Symbol));
                        }
                        else
                        {
                            this.Result = (this.PrefixResultUnit.PrefixSymbol + this.SelectedSuitableUnit.Symbol + " (" + this.SelectedSuitableUnit.Name + ")");
                        }
                    }
                    else
                    {
                        if ((((DerivedUnit)this.SelectedSuitableUnit).BaseName == null) || (((DerivedUnit)this.SelectedSuitableUnit).BaseName.Equals("UnitOfOne")))
                        {
                            this.Result = ( this.PrefixResultUnit.PrefixSymbol + this.SelectedSuitableUnit.Symbol + " (" + ((DerivedUnit)this.SelectedSuitableUnit).Name + ")");
                        }
                        else
                        {
                            this.Result = ( this.PrefixResultUnit.PrefixSymbol + this.SelectedSuitableUnit.Symbol + " (" + ((DerivedUnit)this.SelectedSuitableUnit).BaseName + ")");
                        }

                    }

                }
            }
        }

        /// <summary>
        /// The first entry is always the selected quantity itself, followed by each user-dictionary
        /// derived unit with the same base unit, skipping those named "None". Because that first
        /// entry is always added, the count check passes and index 0 is selected.
        /// </summary>
        private void InitSuitableUnitList()
        {
            this.SuitableUnitListVM.DataList.Clear();
            // Resetting to -1 makes the later assignment of 0 a change from the current value,
            // even when index 0 was already selected before the rebuild.
            this.SuitableUnitListVM.SelectedPoint = -1;
            this.SuitableUnitListVM.DataList.Add(new SuitableUnitScrollData(this.SelectedQuantity));

            foreach (DerivedUnit derUit in UnitDictionary.Instance.UserDict)
            {
                if (derUit.BaseUnit == this.SelectedQuantity.BaseUnit && !(derUit.Name.Equals("None")))
                {
                    this.SuitableUnitListVM.DataList.Add(new SuitableUnitScrollData(derUit));
                }
            }

            if (this.SuitableUnitListVM.DataList.Count > 0)
            {
                this.SuitableUnitListVM.SelectedPoint = 0;
            }
        }

        /// <summary>
        /// Keeps only source units without a NameExtension, in dictionary order, and selects the
        /// first one when any were found.
        /// </summary>
        private void InitQuantityList()
        {
            this.QuantityListVM.DataList.Clear();

            foreach (Unit quantity in UnitDictionary.Instance.SourceDict)
            {
                if (quantity.NameExtension == null)
                {
                    this.QuantityListVM.DataList.Add(new QuantityScrollData(quantity));
                }

            }
            if (this.QuantityListVM.DataList.Count > 0)
            {
                this.QuantityListVM.SelectedPoint = 0;
            }
        }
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
        /// Fills the list in ascending prefix order and preselects index 10. If the list held 10
        /// entries or fewer, that index would fall outside it and SelectedPrefix would read zero.
        /// </summary>
        private void InitPrefixList()
        {

            foreach (eUnitPrefix item in GetSortedPrefixList())
            {
                this.PrefixListVM.DataList.Add(new PrefixScrollData(item));
            }
            if (this.PrefixListVM.DataList.Count > 0)
            {
                this.PrefixListVM.SelectedPoint = 10;
            }
        }

        /// <summary>
        /// Rebuilds Result first, then sets HasChanges when the selected unit is a different object
        /// from the snapshot. IsReady follows whether a unit is selected; the count check also
        /// passes for -1, which gives a null unit and IsReady false.
        /// </summary>
        private void SuitableUnitListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            this.UpdateResult();
            if (this.SuitableUnitListVM.DataList.Count > this.SuitableUnitListVM.SelectedPoint)
            {
                this.HasChanges = (this.SelectedSuitableUnit != this.oldSelectedSuitableUnit);
                if (this.SelectedSuitableUnit != null)
                {
                    this.IsReady = true;
                }
                else
                {
                    this.IsReady = false;
                }
            }
        }

        /// <summary>
        /// A new quantity changes which units are suitable, so the unit list is rebuilt and its
        /// selection reset before the quantity is compared with the snapshot.
        /// </summary>
        private void QuantityListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            this.SuitableUnitListVM.DataList.Clear();
            this.InitSuitableUnitList();
            if (this.QuantityListVM.DataList.Count > this.QuantityListVM.SelectedPoint)
            {
                this.HasChanges = (this.SelectedQuantity != this.oldSelectedQuantity);
                if (this.SelectedQuantity != null)
                {
                    this.IsReady = true;
                }
                else
                {
                    this.IsReady = false;
                }
            }
        }

        private void PrefixListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            // A fresh DerivedUnit that carries only the prefix, so UpdateResult can read its
            // PrefixSymbol.
            this.PrefixResultUnit = new DerivedUnit();
            this.PrefixResultUnit.Prefix = this.SelectedPrefix;
            this.UpdateResult();
            if (this.PrefixListVM.DataList.Count > this.PrefixListVM.SelectedPoint)
            {
                // The flag is captured before SaveCurrentState replaces the snapshot and clears
                // HasChanges, and it is written back afterwards.
                bool prefixChanged = (this.SelectedPrefix != this.oldSelectedPrefix);
                this.IsReady = true;
                this.SaveCurrentState();
                this.HasChanges = prefixChanged;
            }
        }
        #endregion methods
    }
}
