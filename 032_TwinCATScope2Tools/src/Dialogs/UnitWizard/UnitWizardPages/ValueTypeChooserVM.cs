namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    using TwinCAT.Measurement.WizardBase;

    /// <summary>
    /// View model of the wizard's first page: whether the value is already scaled, unscaled, or a
    /// terminal's value. The choice decides the pages that follow.
    /// </summary>
    internal class ValueTypeChooserVM : UserControlViewModelBase
    {
        private ValueTypes selectedValueType;
        private ValueTypes oldSelectedValueType;

        /// <summary>
        /// The product level restricts the dictionary buttons of the later pages; the wizard hands
        /// it to them.
        /// </summary>
        public ValueTypeChooserVM(bool hasRequiredProductLevel)
            : base("Value Type")
        {
            this.functionality = 0;
            this.CanNext = true;
            this.UseCreate = false;
            this.InformationText = "Choose whether the value is scaled, unscaled or a terminal value.";
        }

        /// <summary>
        /// A page is ready once a value type is chosen; a choice other than the one saved when the
        /// wizard last went on from this page is a change.
        /// </summary>
        public ValueTypes SelectedValueType
        {
            get
            {
                return this.selectedValueType;
            }
            set
            {
                if (this.selectedValueType != value)
                {
                    this.selectedValueType = value;
                    this.RaisePropertyChanged("SelectedValueType");
                }
                this.IsReady = value != ValueTypes.None;
                this.HasChanges = value != this.oldSelectedValueType;
            }
        }

        public ValueTypes OldSelectedValueType
        {
            get
            {
                return this.oldSelectedValueType;
            }
            set
            {
                if (this.oldSelectedValueType != value)
                {
                    this.oldSelectedValueType = value;
                    this.RaisePropertyChanged("OldSelectedValueType");
                }
            }
        }

        protected override void SaveCurrentState()
        {
            this.HasChanges = false;
            this.oldSelectedValueType = this.SelectedValueType;
        }
    }
}
