using System;
using System.Linq;

namespace TwinCAT.Analytics.DataScout
{
    using System.ComponentModel;
    using System.Drawing;
    using TwinCAT.Measurement.ProjectBase;


    /// <summary>
    /// Class DisplayVariable.
    /// Implements the <see cref="Variable" />
    /// Implements the <see cref="IChartVisibility" />
    /// </summary>
    /// <seealso cref="Variable" />
    /// <seealso cref="IChartVisibility" />
    public class DisplayVariable : Variable, IChartVisibility
    {

        /// <summary>
        /// The display component
        /// </summary>
        ChartingComponent _displayComponent;

        /// <summary>
        /// The chart visibility
        /// </summary>
        private bool _chartVisible;

        /// <summary>
        /// The draw color
        /// </summary>
        private Color _drawColor;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayVariable" /> class.
        /// </summary>
        public DisplayVariable()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayVariable" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataType">The data type.</param>
        public DisplayVariable(string name, DataType dataType)
            : base(name, dataType)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayVariable" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataType">The data type.</param>
        /// <param name="stringLength">Length of the string.</param>
        public DisplayVariable(string name, DataType dataType, uint stringLength)
            : base(name, dataType, stringLength)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayVariable" /> class.
        /// </summary>
        /// <param name="org">The org.</param>
        public DisplayVariable(Variable org)
            : base(org)
        {
            Init();
        }
        #endregion Constructors

        /// <summary>
        /// Gets the display.
        /// </summary>
        /// <value>The display.</value>
        public ChartingComponent DisplayComponent
        {
            get
            {
                return _displayComponent;
            }
        }

        #region IChartVisibility Members

        /// <summary>
        /// Gets or sets a value indicating whether [chart visible].
        /// Implements the <see cref="TwinCAT.Analytics.DataScout.IChartVisibility.ChartVisible" />
        /// </summary>
        /// <value><c>true</c> if [chart visible]; otherwise, <c>false</c>.</value>
        [ReadOnly(false)]
        [Browsable(false)]
        public bool ChartVisible
        {
            get
            {
                return _chartVisible;
            }
            set
            {
                // Setting the value it already holds does nothing: no command, no events, and no
                // undo entry.
                if (_chartVisible != value)
                {
                    // The command is built before validation but only filled in and recorded if no
                    // listener vetoes the change.
                    var undoRedo = new MeasurementCommand(String.Format("{0}.ChartVisible <{1}->{2}>", Title, value, _chartVisible), Namespace);

					// A vetoed change leaves the field, the chart component and the undo history
					// untouched.
					if (OnChartVisibleValidating(value))
					{
						undoRedo.PreValue = _chartVisible;
						undoRedo.SetValue = value;
						// Undo and redo go through the same before and after notifications as a
						// direct set, so listeners and the chart component also follow an undo.
						undoRedo.UndoAction = delegate (object preVal)
						{
							OnBeforeChartVisibleChanged();
							_chartVisible = (bool)preVal;
							OnChartVisibleChanged();
						};
						undoRedo.RedoAction = delegate (object setVal)
						{
							OnBeforeChartVisibleChanged();
							_chartVisible = (bool)setVal;
							OnChartVisibleChanged();
						};

						// The new value is applied here, then the command is appended, so the
						// history only holds changes that have already taken effect.
						OnBeforeChartVisibleChanged();
						_chartVisible = value;
						OnChartVisibleChanged();

                        UndoRedoManager.Instance.Append(undoRedo);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [chart visible validating].
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <returns><c>true</c> if the change is not cancelled, <c>false</c> otherwise</returns>
        protected internal virtual bool OnChartVisibleValidating(bool value)
		{
            // All handlers share this one args instance, so the Cancel state left after the last
            // handler decides whether the change goes ahead.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ChartVisibleValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Occurs when [chart visible validating].
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ChartVisibleValidating;

        /// <summary>
        /// Called when [before chart visible changed].
        /// </summary>
        protected internal virtual void OnBeforeChartVisibleChanged()
		{
            // This is raised before the field changes, so PropertyChanging handlers still read the
            // old value.
            RaisePropertyChanging("ChartVisible");
        }
        /// <summary>
        /// Occurs when [chart visible changed].
        /// </summary>
        public event System.EventHandler ChartVisibleChanged;

        /// <summary>
        /// Called when [chart visible changed].
        /// </summary>
        protected internal virtual void OnChartVisibleChanged()
		{
            // Listeners are told first and the chart component is updated last.
            ChartVisibleChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ChartVisible", true);

            if (DisplayComponent != null)
            {
                DisplayComponent.Visible = this.ChartVisible;
            }
        }

        #endregion IChartVisibility Members

        #region IChartVisibility Members

        /// <summary>
        /// Gets or sets the color of the draw.
        /// Implements the <see cref="TwinCAT.Analytics.DataScout.IChartVisibility.DrawColor" />
        /// </summary>
        /// <value>The color of the draw.</value>
        [ReadOnly(true)]
        [Browsable(false)]
        public Color DrawColor
        {
            get
            {
                return _drawColor;
            }
            set
            {
                if (_drawColor != value)
                {
                    var undoRedo = new MeasurementCommand(string.Format("{0}.DrawColor <{1}->{2}>", Title, value, _drawColor), Namespace);

					// Same flow as ChartVisible: a vetoed colour leaves the field, the chart
					// component and the undo history untouched.
					if (OnDrawColorValidating(value))
					{
						undoRedo.PreValue = _drawColor;
						undoRedo.SetValue = value;
						// The colour is stored boxed in the command and cast back to Color here.
						undoRedo.UndoAction = delegate (object preVal)
						{
							OnBeforeDrawColorChanged();
							_drawColor = (Color)preVal;
							OnDrawColorChanged();
						};
						undoRedo.RedoAction = delegate (object setVal)
						{
							OnBeforeDrawColorChanged();
							_drawColor = (Color)setVal;
							OnDrawColorChanged();
						};

						OnBeforeDrawColorChanged();
						_drawColor = value;
						OnDrawColorChanged();

                        UndoRedoManager.Instance.Append(undoRedo);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [draw color validating].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the change is not cancelled, <c>false</c> otherwise</returns>
        protected internal virtual bool OnDrawColorValidating(Color value)
		{
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            DrawColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Occurs when [draw color validating].
        /// </summary>
        public event System.EventHandler<ValidatingEventArgs> DrawColorValidating;

        /// <summary>
        /// Called when [before draw color changed].
        /// </summary>
        protected internal virtual void OnBeforeDrawColorChanged()
		{
            RaisePropertyChanging("DrawColor");
        }
        /// <summary>
        /// Occurs when [draw color changed].
        /// </summary>
        public event System.EventHandler DrawColorChanged;

        /// <summary>
        /// Called when [draw color changed].
        /// </summary>
        protected internal virtual void OnDrawColorChanged()
		{
            DrawColorChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("DrawColor", true);


            if (DisplayComponent != null)
            {
                DisplayComponent.DrawColor = this.DrawColor;
            }
        }

        #endregion IChartVisibility Members
        private void Init()
        {
            // In the constructors this runs after the base constructor, so the component starts
            // from the name, data type, visibility and colour held at that point.
            _displayComponent = new ChartingComponent(this.DataType, this.ChartVisible, this.DrawColor, this.Name);
        }
        /// <summary>
        /// Updates the graphs.
        /// </summary>
        internal void UpdateGraphs()
        {
            // if _displayComponent is null OR is disposed 
            if (_displayComponent == null || _displayComponent.Disposed)
            {
                // A rebuilt component takes the current visibility and colour rather than those it
                // was first created with.
                Init();
            }
        }

        /// <summary>
        /// Sets the copy.
        /// </summary>
        /// <param name="org">The org.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            // If the source is not a DisplayVariable, only the base members are copied.
            var displayVariable = org as DisplayVariable;
            if (displayVariable != null)
            {
                // Copying goes through the setters, so each differing value is validated, raises
                // events and adds its own undo entry. A vetoed value is not copied.
                this.ChartVisible = displayVariable.ChartVisible;
                this.DrawColor = displayVariable.DrawColor;
            }
        }
    }
}
