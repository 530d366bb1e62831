/*
 * Holds scope-specific report settings on top of a manual report configuration: three flags that
 * choose whether the trigger, marker and comment windows go into a report, and a chart background
 * value. Each setter stores a new value only when it differs from the current one and then raises
 * a property-changed notification under the property's name, so assigning an equal value produces
 * no notification. The copy constructor and _SetCopy both transfer the same four values, _SetCopy
 * only after the base class has copied its own attributes.
 */
namespace TwinCAT.Measurement.Scope.API.Model.Reporting
{
    using System.Xml.Serialization;
    using TwinCAT.Reporting.Wizards.Base.Model;
    using TwinCAT.Measurement.ProjectBase;

    public class ScopeReportingConfiguration : ManualReportConfiguration
    {
        public ScopeReportingConfiguration()
            : base()
        {
            // Runs after the base constructor, so this suffix replaces any suffix the base
            // constructor may have set.
            this.Suffix = ".svsrc";          
        }

        /// <summary>
        /// The base copy constructor copies the inherited attributes first; the four values then go
        /// through their setters, so only values that differ from the fresh defaults raise change
        /// notifications.
        /// </summary>
        public ScopeReportingConfiguration(ScopeReportingConfiguration config)
            : base(config)
        {
            this.bIncludeTriggerWindow = config.bIncludeTriggerWindow;
            this.bIncludeMarkerWindow = config.bIncludeMarkerWindow;
            this.bIncludeCommentWindow = config.bIncludeCommentWindow;
            this.ReportChartBackground = config.ReportChartBackground;           
        }

        /// <summary>
        /// Starts at false, so copying or assigning false onto a fresh instance raises nothing.
        /// </summary>
        bool _bIncludeTriggerWindow = false;
        public bool bIncludeTriggerWindow
        {
            get { return this._bIncludeTriggerWindow; }
            set
            {
                if (this._bIncludeTriggerWindow != value)
                {
                    this._bIncludeTriggerWindow = value;
                    this.bIncludeTriggerWindowChanged();
                }
            }
        }

        public void bIncludeTriggerWindowChanged()
        {
            this.RaisePropertyChanged("bIncludeTriggerWindow"
                           , true);
        }

        bool _bIncludeMarkerWindow = false;
        public bool bIncludeMarkerWindow
        {
            get { return this._bIncludeMarkerWindow; }
            set
            {
                if (this._bIncludeMarkerWindow != value)
                {
                    this._bIncludeMarkerWindow = value;
                    this.bIncludeMarkerWindowChanged();
                }
            }
        }

        public void bIncludeMarkerWindowChanged()
        {
            this.RaisePropertyChanged("bIncludeMarkerWindow"
                           , true);
        }

        bool _bIncludeCommentWindow = false;
        public bool bIncludeCommentWindow
        {
            get { return this._bIncludeCommentWindow; }
            set
            {
                if (this._bIncludeCommentWindow != value)
                {
                    this._bIncludeCommentWindow = value;
                    this.OnbIncludeCommentWindowChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the notifiers for the other two flags, this one is private, so only the setter
        /// above can raise it.
        /// </summary>
        private void OnbIncludeCommentWindowChanged()
        {
            this.RaisePropertyChanged("bIncludeCommentWindow"
                           , true);
        }

        ReportChartBackground _ReportChartBackground;
        public ReportChartBackground ReportChartBackground
        {
            get { return this._ReportChartBackground; }
            set
            {
                if (this._ReportChartBackground != value)
                {
                    this._ReportChartBackground = value;
                    this.ReportChartBackgroundChanged();
                }
            }
        }    

        public void ReportChartBackgroundChanged()
        {
            this.RaisePropertyChanged("ReportChartBackground"
                           , true);
        }
        
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            // A source of any other MeasurementMemberBase type gets only the base copy; these four
            // values stay as they are.
            if (org is ScopeReportingConfiguration)
            {
                ScopeReportingConfiguration source = org as ScopeReportingConfiguration;
                this.bIncludeTriggerWindow = source.bIncludeTriggerWindow;
                this.bIncludeMarkerWindow = source.bIncludeMarkerWindow;
                this.bIncludeCommentWindow = source.bIncludeCommentWindow;
                this.ReportChartBackground = source.ReportChartBackground;
            }
        }
    }
}
