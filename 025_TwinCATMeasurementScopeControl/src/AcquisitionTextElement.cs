namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// The line of a legend element for one acquisition of its channel: the acquisition's name, and
    /// whether it is selected for modifying.
    /// </summary>
    public class AcquisitionTextElement : ColorViewModelBase
    {
        private bool isSelected;

        /// <summary>
        /// The selection is stored as given, even when the element is not selectable; only later
        /// changes through IsSelected are checked.
        /// </summary>
        public AcquisitionTextElement(Acquisition acquisition, bool canBeModified, bool isSelected, bool isSelectable)
        {
            Acquisition = acquisition;
            CanBeModified = canBeModified;
            IsSelectable = isSelectable;
            this.isSelected = isSelected;
            // The handler is removed in Dispose; until then the acquisition keeps this element
            // alive and every rename raises a Text change.
            Acquisition.NameChanged += Acquisition_NameChanged;
        }

        public Acquisition Acquisition { get; }

        public string Text => Acquisition.Name;

        public bool CanBeModified { get; }

        public bool IsSelectable { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Deselecting is always allowed and selecting only while selectable; setting the
                // current value raises nothing.
                if (isSelected != value && (IsSelectable || !value))
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsSelectedChanged;

        private void Acquisition_NameChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(Text));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Acquisition.NameChanged -= Acquisition_NameChanged;
            base.Dispose(disposing);
        }
    }
}
