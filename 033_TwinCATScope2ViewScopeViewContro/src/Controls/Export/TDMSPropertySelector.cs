/*
 * Presents TDMSProperties as bindable fields plus a scrollable list of TDMSGroupBY choices, and
 * builds a new TDMSProperties from them on every read of Properties. The constructor copies each
 * incoming property through its setter, fills the group-by list with one entry per enum value and
 * selects the entry for the incoming grouping. TDMSScrollData wraps one enum value for that list
 * and shows its name.
 */
using System;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class TDMSPropertySelectorVM:FormatPropertySelectorVM
    {
        
        /// <summary>
        /// Starts from a default TDMSProperties.
        /// </summary>
        public TDMSPropertySelectorVM() : this(new TDMSProperties()) { }

        public TDMSPropertySelectorVM(TDMSProperties properties)
            : base("TDMS-Properties")
        {
            functionality = 6;

            this.Author = properties.Author;
            this.Title = properties.Title;
            this.AllTimeLines = properties.AllTimeLines;
            // The model's IncludeActualTime is shown here as IncludeExportTime and is passed back
            // in that position when Properties is built.
            this.IncludeExportTime = properties.IncludeActualTime;
            this.IncludeUnit = properties.IncludeUnit;
            this.IncludeMinMax = properties.IncludeMinMax;
            // ScaledValues lives in the base class but is filled from the TDMS properties here.
            this.ScaledValues = properties.ScaleValues;

            this.GroupByVM = new ListScrollControlVM();

            // Enum.GetValues returns the values ordered by their numeric value, so list positions
            // follow that order.
            foreach (TDMSGroupBY tdmsGroupby in Enum.GetValues(typeof(TDMSGroupBY)))
            {
                this.GroupByVM.DataList.Add(new TDMSScrollData(tdmsGroupby));
            }

            // Uses the enum's integer value as the list position. The selection therefore lands on
            // the matching entry when the enum values are numbered 0, 1, 2 and so on.
            this.GroupByVM.SelectedPoint = (int)properties.GroupBy;
        }

        public override FormatProperties Properties
        {
            get 
            {
                // Channel is the fallback when no list entry is selected or the selected item is
                // not a TDMSScrollData.
                TDMSGroupBY groupBy = TDMSGroupBY.Channel;

                if (this.GroupByVM != null && this.GroupByVM.SelectedItem != null
                    && this.GroupByVM.SelectedItem is TDMSScrollData)
                    groupBy = ((TDMSScrollData)this.GroupByVM.SelectedItem).Data;

                // Arguments go in the order all time lines, grouping, author, title, export time,
                // scaled values, unit, min/max, and a final false that this page does not expose.
                return new TDMSProperties(
                    this.AllTimeLines, groupBy, this.Author, this.Title, 
                    this.IncludeExportTime, this.ScaledValues, this.IncludeUnit, this.IncludeMinMax, false);
            }
        }

        public override ExportFormat Format
        {
            get { return ExportFormat.TDMS; }
        }

        public override void RefreshCurrentView()
        {
            
        }

        public override void ResetToOldState()
        {
            
        }

        protected override void SaveCurrentState()
        {
            
        }

        private string author;
        /// <summary>
        /// None of this class's setters touches HaveChanges; they only raise change notifications.
        /// </summary>
        public string Author
        {
            get
            {
                return this.author;
            }
            set
            {
                if (this.author != value)
                {
                    this.author = value;
                    this.RaisePropertyChanged("Author");
                }
            }
        }

        private string title;
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        private bool allTimeLines;
        public bool AllTimeLines
        {
            get
            {
                return this.allTimeLines;
            }
            set
            {
                if (this.allTimeLines != value)
                {
                    this.allTimeLines = value;
                    this.RaisePropertyChanged("AllTimeLines");
                }
            }
        }

        /// <summary>
        /// Created once by the constructor; replacing it through the setter notifies the view.
        /// </summary>
        private ListScrollControlVM groupByVM;

        public ListScrollControlVM GroupByVM
        {
            get { return groupByVM; }
            set 
            {
                if (this.groupByVM != value)
                {
                    this.groupByVM = value;
                    this.RaisePropertyChanged("GroupByVM");
                }
            }
        }

        private bool includeUnit;
        public bool IncludeUnit
        {
            get
            {
                return this.includeUnit;
            }
            set
            {
                if (this.includeUnit != value)
                {
                    this.includeUnit = value;
                    this.RaisePropertyChanged("IncludeUnit");
                }
            }
        }

        private bool includeMinMax;
        public bool IncludeMinMax
        {
            get
            {
                return this.includeMinMax;
            }
            set
            {
                if (this.includeMinMax != value)
                {
                    this.includeMinMax = value;
                    this.RaisePropertyChanged("IncludeMinMax");
                }
            }
        }

        private bool includeExportTime;
        public bool IncludeExportTime
        {
            get
            {
                return this.includeExportTime;
            }
            set
            {
                if (this.includeExportTime != value)
                {
                    this.includeExportTime = value;
                    this.RaisePropertyChanged("IncludeExportTime");
                }
            }
        }
    }

    public class TDMSScrollData : ScrollData<TDMSGroupBY>
    {
        public TDMSScrollData(TDMSGroupBY data) : base(data) { }

        /// <summary>
        /// The list text is the enum member's name as given by ToString.
        /// </summary>
        public override string Text
        {
            get { return this.data.ToString(); }
        }
    }
}
