namespace TwinCAT.Measurement.Scope.API.Model.Reporting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using System.Linq;


    /// <summary>
    /// Add a config triplet for a report.
    /// </summary>
    public class ReportingConfigTriplet : ScopeMemberBase
    {
        /// <summary>
        /// Create an object with all three
        /// </summary>
        /// <param name="CDC"></param>
        public ReportingConfigTriplet(string[] CDC)
            : this(CDC[0], CDC[1], CDC[2])
        {

        }

        /// <summary>
        /// Create an object with all three
        /// </summary>
        /// <param name="configAlias"></param>
        /// <param name="dataKey"></param>
        /// <param name="chartTitle"></param>
        public ReportingConfigTriplet(string configAlias, string dataKey, string chartTitle)
            : this()
        {
            // These setters keep no undo history. Each one still runs validation, so a handler
            // attached by then could cancel it.
            this.ConfigAlias = configAlias;
            this.DataKey = dataKey;
            this.ChartTitle = chartTitle;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="triplet"></param>
        public ReportingConfigTriplet(ReportingConfigTriplet triplet)
            : base(triplet)
        {

        }

        /// <summary>
        /// FOR internal use
        /// </summary>
        public ReportingConfigTriplet()
        {
            this.Suffix = ".svrct";
        }

        string _ConfigAlias;
        /// <summary>
        /// ConfigAlias
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Report Name")]
        [Category("Report Definition")]
        [TypeConverter(typeof(ConfigAliasDataKeyConverter))]
        public string ConfigAlias
        {
            get { return this._ConfigAlias; }
            set
            {
                // Setting an equal string does nothing. A null value is compared like any other
                // string.
                if (this._ConfigAlias != value)
                {
                    if (this.OnConfigAliasValidating(value))
                    {
                        this.OnBeforeConfigAliasChanged();
                        this._ConfigAlias = value;
                        this.OnConfigAliasChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Validation of new value
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns><c>true</c> if the new value is valid</returns>
        protected internal virtual bool OnConfigAliasValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ConfigAliasValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Event to validate the  new value
        /// </summary>
        /// <remarks>One of the validation event handler has to set the Cancel to
        /// true if the new value is not valid.</remarks>
        public event EventHandler<ValidatingEventArgs> ConfigAliasValidating;

        /// <summary>
        /// Raises the ConfigAliasChanging event.
        /// </summary>
        protected internal virtual void OnBeforeConfigAliasChanged()
        {
            this.RaisePropertyChanging("ConfigAlias");
        }

        /// <summary>
        /// Notify that the value of the property has changed.
        /// </summary>
        /// <remarks>
        /// The event is not raised if the current value and the new value are the same.
        /// </remarks>
        public event EventHandler ConfigAliasChanged;

        /// <summary>
        /// Raises the <see cref="ConfigAliasChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Raises the changed event. Updates the property grid and notify the
        /// associated root container if a root container is specified.
        /// </remarks>
        protected internal virtual void OnConfigAliasChanged()
        {
            EventHandler handler = ConfigAliasChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("ConfigAlias", true);
        }

        string _DataKey;
        /// <summary>
        /// DataKey
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Data Key")]
        [Category("Report Definition")]
        [TypeConverter(typeof(ConfigAliasDataKeyConverter))]
        public string DataKey
        {
            get { return this._DataKey; }
            set
            {
                if (this._DataKey != value)
                {
                    if (this.OnDataKeyValidating(value))
                    {
                        this.OnBeforeDataKeyChanged();
                        this._DataKey = value;
                        this.OnDataKeyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Validation of new value
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns><c>true</c> if the new value is valid</returns>
        protected internal virtual bool OnDataKeyValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = DataKeyValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Event to validate the  new value
        /// </summary>
        /// <remarks>One of the validation event handler has to set the Cancel to
        /// true if the new value is not valid.</remarks>
        public event EventHandler<ValidatingEventArgs> DataKeyValidating;

        /// <summary>
        /// Raises the DataKeyChanging event.
        /// </summary>
        protected internal virtual void OnBeforeDataKeyChanged()
        {
            this.RaisePropertyChanging("DataKey");
        }

        /// <summary>
        /// Notify that the value of the property has changed.
        /// </summary>
        /// <remarks>
        /// The event is not raised if the current value and the new value are the same.
        /// </remarks>
        public event EventHandler DataKeyChanged;

        /// <summary>
        /// Raises the <see cref="DataKeyChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Raises the changed event. Updates the property grid and notify the
        /// associated root container if a root container is specified.
        /// </remarks>
        protected internal virtual void OnDataKeyChanged()
        {
            EventHandler handler = DataKeyChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("DataKey", true);
        }

        string _ChartTitle;

        /// <summary>
        /// Set only while a rename coming from the chart itself updates ChartTitle.
        /// OnChartTitleChanged then keeps the existing NameChanged subscription and clears the
        /// flag.
        /// </summary>
        bool lockChartEvent = false;
        /// <summary>
        /// Title of the chart
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Chart Title")]
        [Category("Report Definition")]
        [TypeConverter(typeof(ConfigAliasDataKeyConverter))]
        public string ChartTitle
        {
            get { return this._ChartTitle; }
            set
            {
                if (this._ChartTitle != value)
                {
                    if (this.OnChartTitleValidating(value))
                    {
                        this.OnBeforeChartTitleChanged();
                        this._ChartTitle = value;
                        this.OnChartTitleChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Validation of new value
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns><c>true</c> if the new value is valid</returns>
        protected internal virtual bool OnChartTitleValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ChartTitleValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Event to validate the  new value
        /// </summary>
        /// <remarks>One of the validation event handler has to set the Cancel to
        /// true if the new value is not valid.</remarks>
        public event EventHandler<ValidatingEventArgs> ChartTitleValidating;

        /// <summary>
        /// Raises the ChartTitleChanging event.
        /// </summary>
        protected internal virtual void OnBeforeChartTitleChanged()
        {
            this.RaisePropertyChanging("ChartTitle");
        }

        /// <summary>
        /// Notify that the value of the property has changed.
        /// </summary>
        /// <remarks>
        /// The event is not raised if the current value and the new value are the same.
        /// </remarks>
        public event EventHandler ChartTitleChanged;

        /// <summary>
        /// Raises the <see cref="ChartTitleChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Raises the changed event. Updates the property grid and notify the
        /// associated root container if a root container is specified.
        /// </remarks>
        protected internal virtual void OnChartTitleChanged()
        {
            EventHandler handler = ChartTitleChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("ChartTitle", true);


            // The chart is looked up by exact name among the charts supplied by ProjectCharts
            // handlers. If none matches, Chart becomes null.
            Chart newChart = this.InvokeRequestCharts().FirstOrDefault(c => c.Name == this.ChartTitle);
            // Unsubscribe from the old chart when a different one is found. This is skipped for a
            // chart-driven rename, so the renamed chart stays subscribed.
            if (this.Chart != null && !this.lockChartEvent && this.Chart != newChart)
            {
                this.Chart.NameChanged -= this.Chart_NameChanged;
            }
            this.Chart = newChart;
            this.lockChartEvent = false;
        }

        Chart _Chart;
        /// <summary>
        /// The chart that is used for this report.
        /// </summary>
        [XmlIgnore]
        [Visible(false)]
        [Browsable(false)]
        public Chart Chart
        {
            get { return this._Chart; }
            set
            {
                // Subscription happens only when the reference really changes. Assigning the same
                // chart again adds no second handler.
                if (this._Chart != value)
                {
                    this._Chart = value;
                    this.ChartChanged();
                }
            }
        }

        /// <summary>
        /// We need this event to update the properties after a name change in a chart.
        /// </summary>
        public void ChartChanged()
        {
            // Each call adds one more NameChanged subscription on the current chart. Repeated
            // calls for the same chart make the rename handler run more than once.
            this.RaisePropertyChanged("Chart", true);
            if (this.Chart != null)
            {
                this.Chart.NameChanged += this.Chart_NameChanged;
            }
        }

        /// <summary>
        /// Keeps ChartTitle equal to the chart's name after a rename, for example "Chart 1" renamed
        /// to "Overview" sets ChartTitle to "Overview".
        /// </summary>
        private void Chart_NameChanged(object sender, EventArgs e)
        {
            if ((sender is Chart))
            {
                this.lockChartEvent = true;
                this.ChartTitle = (sender as Chart).Name;
            }
        }

        /// <summary>
        /// Description of measurement member.
        /// </summary>
        [Visible(false)]
        [Browsable(false)]
        public override string Comment
        {
            get
            {
                return base.Comment;
            }
            set
            {
                base.Comment = value;
            }
        }

        /// <summary>
        /// The display color of the module
        /// </summary>
        [Visible(false)]
        [Browsable(false)]
        public override Color DisplayColor
        {
            get
            {
                return base.DisplayColor;
            }
            set
            {
                base.DisplayColor = value;
            }
        }

        /// <summary>
        /// A unique title (name) of a scope member
        /// </summary>
        /// <remarks>
        /// This is required for the tree view where the order has to be alphabetically.
        /// </remarks>
        [Visible(false)]
        [Browsable(false)]
        public override string Title
        {
            get
            {
                return base.Title;
            }
            set
            {
                base.Title = value;
            }
        }

        /// <summary>
        /// Eventhandler for getting the charts
        /// </summary>
        internal event EventHandler<ProjectChartsArgs> ProjectCharts;

        /// <summary>
        /// Invoking the eventhandler
        /// </summary>
        /// <returns></returns>
        internal Chart[] InvokeRequestCharts()
        {
            // Handlers fill e.Charts. The returned value is whatever the last handler left there.
            ProjectChartsArgs e = new ProjectChartsArgs();
            EventHandler<ProjectChartsArgs> handler = ProjectCharts;
            if (handler != null)
                handler(this, e);

            return e.Charts;
        }

        /// <summary>Copy the attributes from a source object.</summary>
        /// <param name="org">The source object containg the attributes to copy.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is ReportingConfigTriplet)
            {
                ReportingConfigTriplet source = org as ReportingConfigTriplet;
                this.ConfigAlias = source.ConfigAlias;
                this.DataKey = source.DataKey;
                // Chart is copied before ChartTitle. Setting the title then looks the chart up
                // again by name among this object's own charts.
                this.Chart = source.Chart;
                this.ChartTitle = source.ChartTitle;
            }
        }

        /// <summary>
        /// Overrides toString
        /// </summary>
        public override string ToString()
        {
            // Produces "(alias|key|title)", for example "(Daily|Temp1|Overview)". Null parts
            // appear as empty text.
            return "(" + this.ConfigAlias + "|" + this.DataKey + "|" + this.ChartTitle + ")";
        }
    }
}
