using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    ///     A track containing data elements which can be visualized at a chart.
    /// </summary>
    public class SingleTrack : BaseTrack
    {
        /// <summary>
        /// Set only for the duration of DataTypeFromParent and LengthFromParent, to let the
        /// validators accept changes on tracks that otherwise reject them.
        /// </summary>
        private bool _changeTypeFromParent;
        private Color _drawColor;
        private DataType _dataType;
        private uint _stringLength;
        private bool _possibleDataLoss;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTrack" /> class.
        /// </summary>
        public SingleTrack()
            : this("Var")
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTrack" /> class.
        /// </summary>
        /// <param name="name">
        ///     The name of the track.
        /// </param>
        public SingleTrack(string name)
            : base(name)
        {
            UpdateGraphs();
            // The default length is assigned after UpdateGraphs, so the graphs are created before
            // the length is known; the length is not passed to graphs.
            _stringLength = 256;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTrack" /> class.
        /// </summary>
        /// <param name="org">
        ///     Initialization track instance.
        /// </param>
        public SingleTrack(SingleTrack org)
            : base(org)
        {
            UpdateGraphs();
        }

        /// <summary>
        ///     Defines the <see cref="Color" /> which should be used to draw elements which belongs to this track.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("DrawColor")]
        [Description("")]
        [Category("Misc")]
        public Color DrawColor
        {
            get { return _drawColor; }
            set
            {
                if (_drawColor != value)
                {
                    // The command text shows the new value first and the old value second.
                    var cmd = new MeasurementCommand(
                        $"{Title}.DrawColor <{value}->{_drawColor}>",
                        Namespace);
                    // A cancelled validation leaves the value unchanged and records no undo step.
                    if (OnDrawColorValidating(value))
                    {
                        cmd.PreValue = _drawColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeDrawColorChanged();
                            _drawColor = (Color) preVal;
                            OnDrawColorChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeDrawColorChanged();
                            _drawColor = (Color) setVal;
                            OnDrawColorChanged();
                        };

                        // The value is applied directly here; the RedoAction is only used when the
                        // manager replays the command.
                        OnBeforeDrawColorChanged();
                        _drawColor = value;
                        OnDrawColorChanged();
                        // The command is appended after the change, so a handler that fails inside
                        // the change notifications leaves the value set but records no undo entry.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        ///     Occurs when [draw color validating].
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DrawColorValidating;

        /// <summary>
        ///     Validates the draw color.
        /// </summary>
        /// <param name="value">
        ///     New value of the <see cref="Color" />.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if validation was ok.
        /// </returns>
        protected internal virtual bool OnDrawColorValidating(Color value)
        {
            var e = new ValidatingEventArgs(value);
            DrawColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        ///     Occurs when [draw color changed].
        /// </summary>
        public event EventHandler DrawColorChanged;

        /// <summary>
        ///     Called before the <see cref="Color" /> will be changed.
        /// </summary>
        protected internal virtual void OnBeforeDrawColorChanged() { RaisePropertyChanging(nameof(DrawColor)); }

        /// <summary>
        ///     Called after the <see cref="Color" /> was changed.
        /// </summary>
        protected internal virtual void OnDrawColorChanged()
        {
            DrawColorChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(DrawColor));
            // Graphs receive the colour after the public notifications, so handlers of
            // DrawColorChanged may still see the old colour on the graphs.
            foreach (var gr in Graphs)
                gr.DrawColor = DrawColor;
        }

        /// <summary>
        ///     Gets or sets the <see cref="DataType" /> of this <see cref="SingleTrack" />.
        /// </summary>
        public DataType DataType
        {
            get { return _dataType; }
            set
            {
                // DataType instances are compared by reference, so an equal but distinct instance
                // still counts as a change.
                if (!ReferenceEquals(_dataType, value))
                {
                    var cmd = new MeasurementCommand(
                        $"{Title}.DataType <{value}->{_dataType}>",
                        Namespace);
                    if (OnDataTypeValidating(value))
                    {
                        cmd.PreValue = _dataType;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeDataTypeChanged();
                            _dataType = (DataType) preVal;
                            OnDataTypeChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeDataTypeChanged();
                            _dataType = (DataType) setVal;
                            OnDataTypeChanged();
                        };

                        // On the first assignment, when no type was set yet, no PropertyChanging
                        // is raised, so listeners see a change notification without a preceding
                        // changing notification.
                        if (_dataType != null)
                            OnBeforeDataTypeChanged();
                        _dataType = value;
                        OnDataTypeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        ///     Occurs when [data type validating].
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DataTypeValidating;

        /// <summary>
        ///     Validates the data type.
        /// </summary>
        /// <param name="value">
        ///     New value of the <see cref="DataType" />.
        /// </param>
        /// <returns>
        ///     True if validation was ok.
        /// </returns>
        protected internal virtual bool OnDataTypeValidating(DataType value)
        {
            var e = new ValidatingEventArgs(value);
            // A locked track or an array element refuses type changes, except when the parent
            // pushes the type or when no type has been set yet, so the first type can always be
            // assigned.
            e.Cancel = (!CanBeModified || IsArrayElement) && !_changeTypeFromParent && DataType != null;
            DataTypeValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        ///     Occurs when [data type changed].
        /// </summary>
        public event EventHandler DataTypeChanged;

        /// <summary>
        ///     Things to do before the <see cref="_dataType" /> will be changed.
        /// </summary>
        protected internal virtual void OnBeforeDataTypeChanged() { RaisePropertyChanging(nameof(DataType)); }

        /// <summary>
        ///     Things to to after the <see cref="_dataType" /> was changed.
        /// </summary>
        protected internal virtual void OnDataTypeChanged()
        {
            DataTypeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(DataType));
            // The loss check runs before the graphs and structure are updated; it may itself
            // append its own undo command for PossibleDataLoss.
            CheckDataLossPossible();
            foreach (var gr in Graphs)
                gr.DataType = DataType;
            RaiseStructureChanged();
        }

        /// <summary>
        ///     Defines the used string length of the given string data type for this track.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("StringLength")]
        [Description("")]
        [Category("Misc")]
        public uint StringLength
        {
            get { return _stringLength; }
            set
            {
                if (_stringLength != value)
                {
                    var cmd = new MeasurementCommand(
                        $"{Title}.StringLength <{value}->{_stringLength}>",
                        Namespace);
                    if (OnStringLengthValidating(value))
                    {
                        cmd.PreValue = _stringLength;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeStringLengthChanged();
                            _stringLength = (uint) preVal;
                            OnStringLengthChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeStringLengthChanged();
                            _stringLength = (uint) setVal;
                            OnStringLengthChanged();
                        };

                        OnBeforeStringLengthChanged();
                        _stringLength = value;
                        OnStringLengthChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        ///     Occurs when the <see cref="StringLength" /> was requested to be changed.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> StringLengthValidating;

        /// <summary>
        ///     Validates the String Length.
        /// </summary>
        /// <param name="value">
        ///     The new value.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if validation was ok.
        /// </returns>
        protected internal virtual bool OnStringLengthValidating(uint value)
        {
            var e = new ValidatingEventArgs(value);
            // The same lock as for the data type applies, with no exemption for an unset value;
            // any length below 2 is refused in all cases, even when pushed from the parent.
            e.Cancel = (!CanBeModified || IsArrayElement) && !_changeTypeFromParent || value < 2;
            StringLengthValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        ///     Occurs when <see cref="StringLength" /> property was changed.
        /// </summary>
        public event EventHandler StringLengthChanged;

        /// <summary>
        ///     Called before <see cref="StringLength" /> was changed.
        /// </summary>
        protected internal virtual void OnBeforeStringLengthChanged() { RaisePropertyChanging(nameof(StringLength)); }

        /// <summary>
        ///     Called after <see cref="StringLength" /> was changed.
        /// </summary>
        protected internal virtual void OnStringLengthChanged()
        {
            StringLengthChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(StringLength));
        }

        /// <summary>
        ///     Returns true if a change of the <see cref="DataType" /> could led to loss of date. Undefined <see cref="BaseTrack" />s
        ///     members
        ///     are counted as "lossfull" violation.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool PossibleDataLoss
        {
            get { return _possibleDataLoss; }
            // Because this setter records an undo command, a single type change can append two
            // commands: one for the type and one for the derived loss flag.
            protected set
            {
                if (_possibleDataLoss != value)
                {
                    var cmd = new MeasurementCommand(
                        $"{Title}.PossibleDataLoss <{value}->{_possibleDataLoss}>",
                        Namespace);
                    if (OnPossibleDataLossValidating(value))
                    {
                        cmd.PreValue = _possibleDataLoss;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforePossibleDataLossChanged();
                            _possibleDataLoss = (bool) preVal;
                            OnPossibleDataLossChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforePossibleDataLossChanged();
                            _possibleDataLoss = (bool) setVal;
                            OnPossibleDataLossChanged();
                        };

                        OnBeforePossibleDataLossChanged();
                        _possibleDataLoss = value;
                        OnPossibleDataLossChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        ///     Occurs when the <see cref="PossibleDataLoss" /> property was requested to be changed.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> PossibleDataLossValidating;

        /// <summary>
        ///     Validates the possible data loss.
        /// </summary>
        /// <param name="value">
        ///     The new value.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if operation was possible. <see langword="false" /> otherwise.
        /// </returns>
        protected internal virtual bool OnPossibleDataLossValidating(bool value)
        {
            var e = new ValidatingEventArgs(value);
            PossibleDataLossValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        ///     Called before the <see cref="PossibleDataLoss" /> was changed.
        /// </summary>
        protected internal virtual void OnBeforePossibleDataLossChanged() { RaisePropertyChanging(nameof(PossibleDataLoss)); }

        /// <summary>
        ///     Occurs when the <see cref="PossibleDataLoss" /> was changed.
        /// </summary>
        public event EventHandler PossibleDataLossChanged;

        /// <summary>
        ///     Called after the <see cref="PossibleDataLoss" /> was changed.
        /// </summary>
        protected internal virtual void OnPossibleDataLossChanged()
        {
            PossibleDataLossChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(PossibleDataLoss));
            // A changed loss flag re-evaluates the configuration state, which takes priority via
            // the override below.
            UpdateConfigState();
        }

        /// <summary>
        ///     Checks if data could be lost if the variables of the data elements would change to the given type.
        /// </summary>
        private void CheckDataLossPossible()
        {
            // With no elements or no type, nothing can conflict, so the flag is cleared.
            if (DataElements.Any() && DataType != null)
            {
                List<DataType> types = new List<DataType>();
                foreach (DataElement ele in DataElements)
                {
                    foreach (Variable var in ele.Variables)
                        types.Add(var.DataType);
                }

                // Every distinct source type must be compatible with the track type; for example
                // sources of two types where one is incompatible set the flag to true.
                if (types.Distinct().All(x => DataType.Compatible(x)))
                    PossibleDataLoss = false;
                else
                    PossibleDataLoss = true;
            }
            else
                PossibleDataLoss = false;
        }

        /// <summary>
        ///     Writes the property.
        /// </summary>
        /// <param name="name">
        ///     The name.
        /// </param>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="val">
        ///     The val.
        /// </param>
        /// <param name="writer">
        ///     The XMLWriter.
        /// </param>
        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            // DataType is not written by the generic property writer but by its own helper, and
            // read back the same way below.
            if (name == nameof(DataType))
                TrackEditorHelper.WriteDataTypeXml(name, DataType, writer);
            else
                base.WriteProperty(name, type, val, writer);
        }

        /// <summary>
        ///     Read the property of XML file and store this property to the track.
        /// </summary>
        /// <param name="reader">
        ///     The reader.
        /// </param>
        /// <param name="pInfo">
        ///     The p information.
        /// </param>
        /// <param name="name">
        ///     The name of this property.
        /// </param>
        protected override void ReadXmlProperty(XmlReader reader, System.Reflection.PropertyInfo pInfo, string name)
        {
            if (name == nameof(DataType))
                DataType = TrackEditorHelper.ReadDataTypeXml(name, reader);
            else
                base.ReadXmlProperty(reader, pInfo, name);
        }

        /// <summary>
        ///     Called to update the actual configuration state.
        /// </summary>
        protected override void UpdateConfigState()
        {
            // A type conflict overrides any state the base class would compute.
            if (PossibleDataLoss)
            {
                ConfigState = TrackConfigState.TypeConflict;
                return;
            }
            base.UpdateConfigState();
        }

        /// <summary>
        ///     Defines the <see cref="_dataType" /> which was given from this <see cref="BaseTrack" />s parent track.
        /// </summary>
        /// <param name="type">
        ///     The <see cref="_dataType" />.
        /// </param>
        protected internal override void DataTypeFromParent(DataType type)
        {
            // The flag is reset after the assignment; if the setter throws, it stays set and later
            // changes bypass the lock.
            _changeTypeFromParent = true;
            DataType = type;
            _changeTypeFromParent = false;
        }

        /// <summary>
        ///     Defines the <see cref="StringLength" /> which was given from this <see cref="BaseTrack" />s parent track.
        /// </summary>
        /// <param name="length">
        ///     The length.
        /// </param>
        protected internal override void LengthFromParent(uint length)
        {
            _changeTypeFromParent = true;
            StringLength = length;
            _changeTypeFromParent = false;
        }

        /// <inheritdoc />
        public override void InsertDataElement(SymbolInfoCollection symbols, bool merge, int index)
        {
            // Only a single symbol without sub types or sub symbols is accepted; anything else is
            // ignored silently, as is a symbol whose source is not found or that cannot be parsed.
            if (symbols.Count == 1)
            {
                if (symbols[0].TypeInfo.SubTypes.Count == 0 && symbols[0].SubSymbols.Count == 0)
                {
                    var sourceEventArgs = new FindSourceEventArgs(symbols[0].TargetDefinition);
                    RaiseFindSource(sourceEventArgs);

                    if (sourceEventArgs.SourceFound)
                    {
                        var variable = ParseVariable(symbols[0], true);
                        if (variable != null)
                        {
                            var element = new DataElement(variable, sourceEventArgs.Source,
                                sourceEventArgs.StartTime, sourceEventArgs.EndTime, symbols[0].CycleTime);
                            InsertDataElement(element, index);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Determines whether the specified list of variables is compatible to this track.
        /// </summary>
        /// <param name="variables">
        ///     The list of variables.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if this track is compatible; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Compatible(IEnumerable<Variable> variables)
        {
            // Exactly one non container variable fits a single track; an empty sequence is not
            // compatible.
            if (variables.Count() == 1 && !(variables.First() is ContainerVariable))
                return true;
            return false;
        }

        /// <summary>
        ///     Determines whether the specified track is compatible to this track.
        /// </summary>
        /// <param name="track">
        ///     The track.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if this track is compatible; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Compatible(BaseTrack track) { return false; }

        /// <summary>
        ///     Does the main job for <see cref="DataElement" /> adding. Making things to the final stuff required
        ///     for <see cref="DataElement" /> adding.
        /// </summary>
        /// <param name="element">
        ///     The <see cref="DataElement" /> to add.
        /// </param>
        protected override void _addDataElement(DataElement element)
        {
            base._addDataElement(element);
            // The first element added to an untyped track defines its length and type; the length
            // is set first so it is in place when the type change notifies listeners.
            if (DataType == null)
            {
                StringLength = element.Variables[0].StringLength;
                DataType = element.Variables[0].DataType;
            }
            CheckDataLossPossible();
        }

        /// <summary>
        ///     Does the main job for <see cref="DataElement" /> removing. Making things to the final stuff required
        ///     for <see cref="DataElement" /> removing.
        /// </summary>
        /// <param name="element">
        ///     The <see cref="DataElement" /> to be removed.
        /// </param>
        protected override void _removeDataElement(DataElement element)
        {
            base._removeDataElement(element);
            CheckDataLossPossible();
        }

        /// <summary>
        ///     See base class for documentation.
        /// </summary>
        /// <param name="org">
        ///     See base class for documentation.
        /// </param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is SingleTrack typedOrg)
            {
                // Length goes before type, matching the order used when the first element is
                // added.
                StringLength = typedOrg.StringLength;
                DataType = typedOrg.DataType;
                DrawColor = typedOrg.DrawColor;
            }
        }

        /// <inheritdoc />
        public override IEnumerable<Variable> ConvertToVariables()
        {
            var var = new Variable(Name, DataType, StringLength);
            return new List<Variable> { var };
        }

        /// <inheritdoc />
        public override bool CanBeInArrayOf(BaseTrack compare, bool isStructMember)
        {
            SingleTrack singleTrack = compare as SingleTrack;
            // Outside a struct any single track qualifies; inside a struct the name and the same
            // type instance must match too.
            return singleTrack != null && (!isStructMember || compare.Name == Name && ReferenceEquals(singleTrack.DataType, DataType));
        }

        /// <summary>
        ///     Sets the graph colors and assigns the next color of the color list to the <see cref="DrawColor" /> property.
        /// </summary>
        /// <param name="colors">
        ///     The color list.
        /// </param>
        public override void SetGraphColors(TwinCAT.Measurement.Scope.API.Model.ColorList colors)
        {
            base.SetGraphColors(colors);
            // An existing colour is kept, so each call only consumes a colour from the list for
            // tracks that have none yet.
            if (DrawColor.IsEmpty)
                DrawColor = colors.GetColor();
        }

        /// <summary>
        ///     Things to do when name will be changed.
        /// </summary>
        protected override void OnNameChanged()
        {
            base.OnNameChanged();
            foreach (var charting in Graphs)
                charting.Name = Name;
        }

        /// <inheritdoc />
        protected internal override bool CheckExportPossible(ref string errorMessage, string parentName)
        {
            // All checks run and append their messages, so every problem is reported at once
            // rather than only the first.
            var ret = base.CheckExportPossible(ref errorMessage, parentName);
            if (DataElements.Count == 0)
            {
                errorMessage += $"\r\nData track {parentName}.{Name} does not contain any data";
                ret = false;
            }
            if (DataType == null)
            {
                errorMessage += $"\r\nDatatype of {parentName}.{Name} is not set.";
                ret = false;
            }
            return ret;
        }

        /// <summary>
        ///     Updates the <see cref="ChartingComponent" />s of this track.
        /// </summary>
        protected internal override void UpdateGraphs()
        {
            base.UpdateGraphs();
            // A graph is created only when none exist, so repeated calls do not add duplicates.
            if (Graphs.Count == 0)
                AddGraph(new ChartingComponent(DataType, ChartVisible, DrawColor, Name));
        }
    }
}
