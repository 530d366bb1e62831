using System;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// Container variable that can be shown in a chart
    /// </summary>
    public class ContainerDisplayVariable : ContainerVariable, IChartVisibility
    {
        #region Fields

        /// <summary>
        /// Starts false, so a new container is hidden in the chart and hands false to any child
        /// added before it is shown.
        /// </summary>
        private bool _chartVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor.  Required for WinForms.
        /// </summary>
        public ContainerDisplayVariable() : base() { }

        /// <summary>
        /// Name/Type constructor for most Variables/Structures.
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="dataType">Type of Data that the variable contains</param>
        public ContainerDisplayVariable(string name, DataType dataType) : base(name, dataType) { }

        /// <summary>
        /// Name/Type constructor for most Variables/Structures.
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="dataType">Type of Data that the variable contains</param>
        /// <param name="structName">Name of the structure</param>
        public ContainerDisplayVariable(string name, DataType dataType, string structName) : base(name, dataType, structName) { }

        /// <summary>
        /// Name/Type constructor for most Variables/Structures.
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="dataType">Type of Data that the variable contains</param>
        /// <param name="structName">Name of the structure</param>
        /// <param name="stringLength">Length of the string</param>
        public ContainerDisplayVariable(string name, DataType dataType, string structName, uint stringLength) : base(name, dataType, structName, stringLength) { }

        /// <summary>
        /// Name/Type constructor for most Variables/Structures.
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="dataType">Type of Data that the variable contains</param>
        /// <param name="structName">Name of the structure</param>
        /// <param name="isArray">Is this an array of values or not</param>
        public ContainerDisplayVariable(string name, DataType dataType, string structName, bool isArray) : base(name, dataType, structName, isArray) { }

        /// <summary>
        /// Name/Type constructor for most Variables/Structures.
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="dataType">Type of Data that the variable contains</param>
        /// <param name="structName">Name of the structure</param>
        /// <param name="stringLength">Length of the string</param>
        /// <param name="isArray">Is this an array of values or not</param>
        public ContainerDisplayVariable(string name, DataType dataType, string structName, uint stringLength, bool isArray) : base(name, dataType, structName, stringLength, isArray) { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="org"></param>
        public ContainerDisplayVariable(ContainerVariable org) : base(org) { }

        #endregion

        /// <summary>
        /// Should the variable currently be visible in the Chart?
        /// </summary>
        [ReadOnly(false), Browsable(false)]
        public bool ChartVisible
        {
            get { return _chartVisible; }
            set
            {
                if (_chartVisible != value)
                {
                    // The description lists the new value first and the old one second, for
                    // example "Motor.ChartVisible <True->False>".
                    var cmd = new MeasurementCommand($"{this.Title}.ChartVisible <{value}->{_chartVisible}>", Namespace);
                    // A cancelling Validating handler leaves the container and its children
                    // unchanged, and nothing is recorded.
                    if (OnChartVisibleValidating(value))
                    {
                        cmd.PreValue = _chartVisible;
                        cmd.SetValue = value;
                        // Undo and redo write the field directly, but they still run
                        // OnChartVisibleChanged. Replaying this command therefore pushes the value
                        // to the children again.
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeChartVisibleChanged();
                            this._chartVisible = (bool)preVal;
                            this.OnChartVisibleChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeChartVisibleChanged();
                            this._chartVisible = (bool)setVal;
                            this.OnChartVisibleChanged();
                        };
                        this.OnBeforeChartVisibleChanged();
                        _chartVisible = value;
                        this.OnChartVisibleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnChartVisibleValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ChartVisibleValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the ChartVisible Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ChartVisibleValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeChartVisibleChanged()
        {
            RaisePropertyChanging("ChartVisible");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler ChartVisibleChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnChartVisibleChanged()
        {
            ChartVisibleChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ChartVisible", true);
            // Each direct child implementing IChartVisibility gets the value through its own
            // setter, so it can validate and record the change itself. Children of this class
            // repeat the push to their own sub-variables, so visibility reaches the whole tree.
            foreach (IChartVisibility iv in SubVariables.OfType<IChartVisibility>()) //Update for any contained charts that are available
            {
                iv.ChartVisible = ChartVisible;
            }
        }

        /// <summary>
        /// Add a variable into the structure
        /// </summary>
        /// <param name="variable">Variable to add</param>
        public override void AddVariable(Variable variable)
        {
            // A new child takes the container's current visibility before it is stored, replacing
            // whatever it had. Variables without IChartVisibility are added unchanged.
            IChartVisibility iv = variable as IChartVisibility;
            if (iv != null)
                iv.ChartVisible = ChartVisible;
            base.AddVariable(variable);
        }

        /// <summary>
        /// Internal Copy Remapping
        /// </summary>
        /// <param name="org">Item being copied</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base copy runs first, so the visibility taken from the original is pushed to
            // whatever sub-variables exist by then. A source that is not a
            // ContainerDisplayVariable leaves ChartVisible as it was.
            base._SetCopy(org);
            ContainerDisplayVariable cdv = org as ContainerDisplayVariable;
            if (cdv != null) {
                // Goes through the undoable setter, so copying a differing value records a command
                // and cascades to the children.
                ChartVisible = cdv.ChartVisible;
            }
        }

    }
}
