/*
 * View-model types for a table GUI: CellValue holds one cell's text together with the two
 * selectors it belongs to, ColumnConfig and its subclasses describe a column with a validated
 * width, and MarkerTable_RowVM holds one row with its selector, selection flag and cells. Every
 * property setter stores a value only when != reports a difference, then raises the ModelBase
 * property-changed notification, so bindings see each real change once. ColumnConfig also raises
 * OnWidthChanged after that notification, for listeners that are not bound through properties.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.Collections.ObjectModel;
    using TwinCAT.IoT.MQTT;
    using TwinCAT.Measurement.WizardBase;

    /// <summary>
    /// One table cell; both selectors stay null when only the string constructor is used.
    /// </summary>
    public class CellValue : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        public CellValue(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Chains to the string constructor first, so Value is set (empty by default) before the
        /// selectors.
        /// </summary>
        public CellValue(ElementSelectionVM markerSelector, ElementSelectionVM channelSelector, string value = "")
            : this(value)
        {
            this.MarkerSelector = markerSelector;
            this.ChannelSelector = channelSelector;
        }

        private ElementSelectionVM _RowSelector;
        public ElementSelectionVM MarkerSelector
        {
            get { return this._RowSelector; }
            set
            {
                if (this._RowSelector != value)
                {
                    this._RowSelector = value;
                    this.RowSelectorChanged();
                }
            }
        }
        public void RowSelectorChanged()
        {
            this.RaisePropertyChanged(nameof(this.MarkerSelector));
        }
        
        
        private ElementSelectionVM _ColumnSelector;
        public ElementSelectionVM ChannelSelector
        {
            get { return this._ColumnSelector; }
            set
            {
                if (this._ColumnSelector != value)
                {
                    this._ColumnSelector = value;
                    this.ColumnSelectorChanged();
                }
            }
        }
        public void ColumnSelectorChanged()
        {
            this.RaisePropertyChanged(nameof(this.ChannelSelector));
        }
        
        
        private string _Value;
        public string Value
        {
            get { return this._Value; }
            set
            {
                // String != compares content, so assigning equal text raises no notification.
                if (this._Value != value)
                {
                    this._Value = value;
                    this.ValueChanged();
                }
            }
        }
        public void ValueChanged()
        {
            this.RaisePropertyChanged(nameof(this.Value));
        }
    }

    public abstract class ColumnConfig : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        /// <summary>
        /// Default width before any validation; a subclass may replace it in its constructor, as
        /// CC_MarkerSelector does.
        /// </summary>
        private double _Width = 100;
        public double Width
        {
            get { return this._Width; }
            set
            {
                // NaN is unequal to everything, including itself, so a NaN assignment always
                // reaches WidthValidating.
                if (this._Width != value)
                {
                    if (this.WidthValidating(value))
                    {
                        this._Width = value;
                        this.WidthChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Returns true to accept neoValue unchanged; otherwise it assigns a replacement through
        /// the Width setter itself and returns false, so the caller skips its own store. Example:
        /// setting 3 calls Width = 5, which passes validation, stores 5 and notifies; the outer set
        /// then gets false and leaves 5 in place. NaN resets to 100 the same way, and if the width
        /// is already 100 the inner set does nothing.
        /// </summary>
        protected virtual bool WidthValidating(double neoValue)
        {
            if (double.IsNaN(neoValue))
            {
                Width = 100;
                return false;
            }
            else if (neoValue < 5)
            {
                Width = 5;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Raised after the Width property-changed notification, and only when a width was actually
        /// stored.
        /// </summary>
        public event System.EventHandler OnWidthChanged;
        internal void WidthChanged()
        {
            this.RaisePropertyChanged(nameof(this.Width));
            this.OnWidthChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }

    public class CC_MarkerSelector : ColumnConfig
    {
        public CC_MarkerSelector()
            : base()
        {
            // Goes through the setter, so a width notification fires during construction as 250
            // replaces the default 100.
            Width = 250;
        }
        /// <summary>
        /// Same rules as the base, except that NaN falls back to this column's 250 instead of 100.
        /// </summary>
        protected override bool WidthValidating(double neoValue)
        {
            if (double.IsNaN(neoValue))
            {
                Width = 250;
                return false;
            }
            else if (neoValue < 5)
            {
                Width = 5;
                return false;
            }
            return true;
        }
    }

    public class CC_ElementChooser : ColumnConfig
    {
        private ElementSelectionVM _ElementSelector;
        public ElementSelectionVM ElementSelector
        {
            get { return this._ElementSelector; }
            set
            {
                if (this._ElementSelector != value)
                {
                    this._ElementSelector = value;
                    this.ElementSelectorChanged();
                }
            }
        }
        internal void ElementSelectorChanged()
        {
            this.RaisePropertyChanged(nameof(this.ElementSelector));
        }
    }

    /// <summary>
    /// One table row: the selector chosen for the row, whether the row is selected, and its cells.
    /// </summary>
    public class MarkerTable_RowVM : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        public MarkerTable_RowVM()
        {
            this.Values = new ObservableCollection<CellValue>();
        }




        private ElementSelectionVM _ElementSelector;
        public ElementSelectionVM ElementSelector
        {
            get { return this._ElementSelector; }
            set
            {
                if (this._ElementSelector != value)
                {
                    // Empty hook that runs while the old selector is still stored, before the
                    // swap.
                    this.BeforeElementSelectorChanged();
                    this._ElementSelector = value;
                    this.ElementSelectorChanged();
                }
            }
        }
        internal void BeforeElementSelectorChanged()
        {
        }
        internal void ElementSelectorChanged()
        {
            this.RaisePropertyChanged(nameof(this.ElementSelector));
        }



        private bool _IsSelected;
        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.IsSelectedChanged();
                }
            }
        }
        internal void IsSelectedChanged()
        {
            this.RaisePropertyChanged(nameof(this.IsSelected));
        }



        private ObservableCollection<CellValue> _Values;
        public ObservableCollection<CellValue> Values
        {
            get { return this._Values; }
            set
            {
                if (this._Values != value)
                {
                    // Replacing the whole collection raises Values; adds and removes inside it are
                    // reported by the ObservableCollection itself.
                    this._Values = value;
                    this.ValuesChanged();
                }
            }
        }
        internal void ValuesChanged()
        {
            this.RaisePropertyChanged(nameof(this.Values));
        }
    }
}
