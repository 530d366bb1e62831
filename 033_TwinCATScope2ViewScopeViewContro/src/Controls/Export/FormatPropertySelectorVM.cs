/*
 * Abstract base for the per-format property pages. Each subclass reports its ExportFormat and
 * builds a FormatProperties object from its own fields, while this class enables the Next step and
 * holds the shared ScaledValues flag.
 */
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public abstract class FormatPropertySelectorVM : UserControlViewModelBase
    {
        public FormatPropertySelectorVM(string title)
            : base(title)
        {
            this.CanNext = true;
        }

        public abstract FormatProperties Properties
        {
            get;
        }

        public abstract ExportFormat Format { get; }

        private bool scaleValues;
        public bool ScaledValues
        {
            get
            {
                return this.scaleValues;
            }
            set
            {
                if (this.scaleValues != value)
                {
                    // Unlike the DAT page's setters, this one does not touch HaveChanges.
                    this.scaleValues = value;
                    this.RaisePropertyChanged("ScaledValues");
                }
            }
        }
    }
}
