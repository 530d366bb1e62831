namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.TargetBrowser.Utilities.Units;

    /// <summary>
    /// View model of the page for an unscaled value: picks a quantity and a suitable unit for it,
    /// and the scale factor and offset that turn the raw value into that unit.
    /// </summary>
    internal class UnscaledValueUnitSelectorVM : UserControlViewModelBase
    {
        private IUnit oldSelectedSuitableUnit;
        private Unit oldSelectedQuantity;
        private double scaleFactor = 1;
        private double offset;
        private string result;

        public UnscaledValueUnitSelectorVM()
            : base("Unit Selection")
        {
            this.functionality = 6;
            this.QuantityListVM = new ListScrollControlVM();
            this.SuitableUnitListVM = new ListScrollControlVM();
            this.QuantityListVM.SelectedPointChanged += this.QuantityListVM_SelectedPointChanged;
            this.SuitableUnitListVM.SelectedPointChanged += this.SuitableUnitListVM_SelectedPointChanged;

            // The quantities come first: the suitable units are those of the selected quantity.
            foreach (Unit quantity in UnitDictionary.Instance.SourceDict)
            {
                // Only quantities without a name extension are offered.
                if (quantity.NameExtension == null)
                {
                    this.QuantityListVM.DataList.Add(new QuantityScrollData(quantity));
                }
            }
            if (this.QuantityListVM.DataList.Count > 0)
            {
                this.QuantityListVM.SelectedPoint = 0;
            }

            this.CanNext = true;
            this.UseCreate = false;
            this.InformationText = "The raw value is multiplied by the scale factor and the offset is added.";
        }

        public ListScrollControlVM QuantityListVM { get; }

        public ListScrollControlVM SuitableUnitListVM { get; }

        /// <summary>
        /// Any index outside the list, such as before anything is selected, gives null.
        /// </summary>
        public Unit SelectedQuantity => this.QuantityListVM.SelectedPoint >= 0 && this.QuantityListVM.SelectedPoint < this.QuantityListVM.DataList.Count
            ? ((QuantityScrollData)this.QuantityListVM.DataList[this.QuantityListVM.SelectedPoint]).Data : null;

        public IUnit SelectedSuitableUnit => this.SuitableUnitListVM.SelectedPoint >= 0 && this.SuitableUnitListVM.SelectedPoint < this.SuitableUnitListVM.DataList.Count
            ? ((SuitableUnitScrollData)this.SuitableUnitListVM.DataList[this.SuitableUnitListVM.SelectedPoint]).Data : null;

        public Unit OldSelectedQuantity => this.oldSelectedQuantity;

        public IUnit OldSelectedSuitableUnit => this.oldSelectedSuitableUnit;

        /// <summary>
        /// Setting the factor or the offset changes the unit the following pages are built from.
        /// </summary>
        public double ScaleFactor
        {
            get { return this.scaleFactor; }
            set
            {
                this.scaleFactor = value;
                this.RaisePropertyChanged("ScaleFactor");
                this.HasChanges = true;
            }
        }

        public double Offset
        {
            get { return this.offset; }
            set
            {
                this.offset = value;
                this.RaisePropertyChanged("Offset");
                // HasChanges is set even when the same value is written again.
                this.HasChanges = true;
            }
        }

        public string Result
        {
            get { return this.result; }
            private set
            {
                // PropertyChanged is raised only when the text actually differs.
                if (this.result != value)
                {
                    this.result = value;
                    this.RaisePropertyChanged("Result");
                }
            }
        }

        protected override void SaveCurrentState()
        {
            // These become the baseline that the selection handlers compare against to set
            // HasChanges.
            this.HasChanges = false;
            this.oldSelectedSuitableUnit = this.SelectedSuitableUnit;
            this.oldSelectedQuantity = this.SelectedQuantity;
        }

        /// <summary>
        /// A new quantity lists the quantity itself and its user units, and selects the quantity.
        /// </summary>
        private void QuantityListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            // Cleared even when no quantity is selected, so units of an earlier quantity do not
            // remain.
            this.SuitableUnitListVM.DataList.Clear();
            if (this.SelectedQuantity != null)
            {
                // The quantity itself is always the first entry, so selecting index 0 picks the
                // quantity.
                this.SuitableUnitListVM.DataList.Add(new SuitableUnitScrollData(this.SelectedQuantity));
                foreach (DerivedUnit userUnit in UnitDictionary.Instance.UserDict)
                {
                    // Offers user units with the same base unit, except one named "None".
                    if (userUnit.BaseUnit == this.SelectedQuantity.BaseUnit && !userUnit.Name.Equals("None"))
                    {
                        this.SuitableUnitListVM.DataList.Add(new SuitableUnitScrollData(userUnit));
                    }
                }
                this.SuitableUnitListVM.SelectedPoint = 0;
            }
            this.HasChanges = this.SelectedQuantity != this.oldSelectedQuantity;
        }

        private void SuitableUnitListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            IUnit unit = this.SelectedSuitableUnit;
            // The trimmed unit text, or null with IsReady false when nothing is selected.
            this.Result = unit?.ToString().Trim();
            this.IsReady = unit != null;
            this.HasChanges = unit != this.oldSelectedSuitableUnit;
        }
    }
}
