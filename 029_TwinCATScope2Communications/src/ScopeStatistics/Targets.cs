using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Represents the targets with their additional settings of the ADS Scope 2.
    /// </summary>
    public partial class Targets : UserControl
    {
        #region Fields

        private IScopeStatisticsTargets targetValue;

        #endregion //Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="Targets"/> class.
        /// </summary>
        public Targets()
        {
            InitializeComponent();
            this.Init();

            this.dGV_Target.ClearSelection();
        }

        #region Properties        
        
        /// <summary>
        /// Gets or sets the target value of the ADS Scope 2 log data.
        /// </summary>
        /// <value>
        /// The target value of the ADS Scope 2 log data.
        /// </value>
        public IScopeStatisticsTargets TargetValue
        {
            get { return this.targetValue; }
            set
            {
                // The comparison is by reference, so reassigning the same object does not refresh
                // the rows.
                if (this.targetValue != value)
                {
                    this.targetValue = value;
                    this.OnTargetValueChanged();
                }
            }
        }

        #endregion //Properties

        #region Events

        /// <summary>
        /// Occurs when <see cref="TargetValue"/> property changes.
        /// </summary>
        public event EventHandler TargetValueChanged;

        #endregion //Events

        #region EventHandling

        /// <summary>
        /// Handles the <see cref="TargetValue"/> property.
        /// </summary>
        protected internal virtual void OnTargetValueChanged()
        {
            this.UpdateData();

            this.TargetValueChanged?.Invoke(this, System.EventArgs.Empty);
        }
        #endregion //EventHandling

        #region Methods

        private void Init()
        {
            this.dGV_Target.TopLeftHeaderCell.Value = $"Targets:";
        }
        
        /// <summary>
        /// Rows are rebuilt on every update because the number of targets varies, and an empty
        /// TargetInformation or a null TargetValue leaves an empty grid.
        /// </summary>
        private void UpdateData()
        {
            int targetCount = this.TargetValue?.TargetInformation.Count ?? 0;

            this.dGV_Target.Rows.Clear();
            for (int counter = 0; counter < targetCount; counter++)
            {
                // The records column shows the total followed by the local-server count, so 100
                // and 40 give "100 (40)".
                this.dGV_Target.Rows.Add(new object[]
                {
                    this.TargetValue.TargetInformation[counter].Device,
                    $"{this.TargetValue.TargetInformation[counter].Records} ({this.TargetValue.TargetInformation[counter].RecordsOnLocalServer})",
                    this.TargetValue.TargetInformation[counter].TaskSampleTime
                });
                // The rows were cleared and then appended in order, so counter is also the row
                // index.
                this.dGV_Target.Rows[counter].HeaderCell.Value = this.TargetValue.TargetInformation[counter].Key;
            }

            this.dGV_Target.ClearSelection();
        }
        #endregion

        #region EventHandler

        private void dGV_Target_SelectionChanged(object sender, EventArgs e)
        {
            this.dGV_Target.ClearSelection();
        }

        #endregion       
    }
}
