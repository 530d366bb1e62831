using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// An acquisition which provides the ability to user defined scopes (scope without acquisition)
    /// </summary>
    public class CustomSequence : Sequence
    {
        double _defaultValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomSequence()
            : base()
        {
            // New sequences hold 64-bit floating point samples; the base may convert the default
            // value to this type when it fills new samples.
            DataType = Scope2DataType.REAL64;
            // Default sample time for a custom sequence; the recorded-file sequence uses the same
            // figure as its fallback cycle time.
            SampleTime = 10000;
        }

        /// <summary>
        /// Constructor for acqisition initialized (optionally) with a sample count
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <param name="initSamples">No intialization if less 0</param>
        public CustomSequence(double defaultValue, int initSamples)
            : this()
        {
            this.DefaultValue = defaultValue;
            // Runs after DefaultValue is set, so the initial samples are filled with that default
            // value rather than the old one.
            ExtendDataEnd(initSamples);
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="acquisition"></param>
        public CustomSequence(CustomSequence acquisition)
            : base(acquisition)
        {
            _defaultValue = acquisition._defaultValue;
        }

        #region Overridden Base Class Methods

        /// <summary>
        /// Get/set <see cref="SaveOption"/>. Overridden to set the <see cref="XmlIgnoreAttribute"/> attribute.
        /// </summary>
        [XmlIgnore]
        public override SaveOption SaveOption
        {
            get
            {
                return base.SaveOption;
            }
            set
            {
                base.SaveOption = value;
            }
        }
        /// <summary>
        /// Notify configuration change
        /// </summary>
        protected internal override void OnSaveOptionChanged()
        {
            this.OnSaveOptionChanged(false);
        }

        /// <summary>
        /// Get/set <see cref="CompressionMode"/>. Overridden to set the <see cref="XmlIgnoreAttribute"/> attribute.
        /// </summary>
        [XmlIgnore]
        public override CompressionMode CompressionMode
        {
            get
            {
                return base.CompressionMode;
            }
            set
            {
                base.CompressionMode = value;
            }
        }
        /// <summary>
        /// Notify configuration change
        /// </summary>
        protected internal override void OnCompressionModeChanged()
        {
            this.OnCompressionModeChanged(false);
        }
        #endregion

        #region Data Handling Methods
        /// <summary>
        /// Gets or sets the default value for new samples
        /// </summary>
        [Category("Misc")]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        internal double DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                // Setting the same value again does nothing, so no undo entry and no change events
                // are produced.
                if (_defaultValue != value)
                {
                    // The command text lists the new value first and the old value second, for
                    // example "Title.DefaultValue <5->0>".
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.DefaultValue <{1}->{2}>", this.Title, value, _defaultValue), this.Namespace);
                    // If a DefaultValueValidating handler cancels, the field stays unchanged and
                    // nothing is added to the undo stack.
                    if (OnDefaultValueValidating(value))
                    {
                        command.PreValue = _defaultValue;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeDefaultValueChanged();
                            _defaultValue = (double)preVal;
                            this.OnDefaultValueChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeDefaultValueChanged();
                            _defaultValue = (double)setVal;
                            this.OnDefaultValueChanged();
                        };

                        // The changing event fires before the field is written and the changed
                        // event fires after it; the undo and redo delegates keep the same order.
                        this.OnBeforeDefaultValueChanged();
                        _defaultValue = value;
                        this.OnDefaultValueChanged();
                        // The command is appended only after the change has been applied, so undo
                        // restores PreValue from the current state.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="DefaultValueValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnDefaultValueValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (DefaultValueValidating != null)
                DefaultValueValidating(this, e);
            // A handler that sets Cancel rejects the value; if no handler is attached, the value
            // is accepted.
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="DefaultValue"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DefaultValueValidating;

        /// <summary>
        /// Notify <see cref="DefaultValueChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeDefaultValueChanged()
        {
            this.RaisePropertyChanging("DefaultValue");
        }
        /// <summary>
        /// Notify <see cref="DefaultValueChanged"/>
        /// </summary>
        protected internal virtual void OnDefaultValueChanged()
        {
            if (DefaultValueChanged != null)
                DefaultValueChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("DefaultValue", true);
        }
        /// <summary>
        /// Event <see cref="DefaultValueChanged"/>
        /// </summary>
        public event EventHandler DefaultValueChanged;

        /// <summary>
        /// Gets or sets the samples <seealso cref="string"/>
        /// </summary>
        [ResourceCategory("Common", null)]
        [ResourceDisplayName("CustomSequence.DataPoints", null)]
        [ResourceDescription("CustomSequence.DataPoints", null)]
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        public string DataPoints
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Each sample is written with its default ToString, so the text depends on the
                // current culture's number format.
                foreach (object o in this.Data)
                {
                    sb.Append(o);
                    sb.Append(";");
                }
                // Removes the trailing separator; an empty sequence yields an empty string.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                return sb.ToString();
            }
            set
            {
                // A null or empty string leaves the data unchanged instead of clearing it.
                if (!string.IsNullOrEmpty(value))
                {
                    List<object> newdata = new List<object>();
                    foreach (string s in value.Split(';'))
                    {
                        double newval;
                        // A token that does not parse becomes 0, so "1;x;3" gives 1, 0, 3 and
                        // keeps the sample count equal to the token count.
                        double.TryParse(s, out newval);
                        newdata.Add(newval);
                    }
                    // All existing samples are removed before the parsed ones are added, so the
                    // text replaces the data and does not append to it.
                    this.TrimData(0, this.Data.Count());
                    this.AddData(newdata);
                }
            }
        }


        #endregion

        #region Data Handling Methods
        // To ensure that the generic handling of xml serialization works, the items must not be initialized in the constructor! 

        private List<object> GetNewValues(long numSamples)
        {
            List<object> newValues = new List<object>();
            // The default value is converted once and the same object is reused for every new
            // sample.
            object value = this.ConvertDefault(this.DefaultValue);
            // A count of zero or less adds no samples, which is how the constructor skips
            // initialization for negative counts.
            for (int i = 0; i < numSamples; i++)
                newValues.Add(value);

            return newValues;
        }

        /// <summary>
        /// Extend at the end
        /// </summary>
        /// <param name="numSamples"></param>
        public override void ExtendDataEnd(long numSamples)
        {
            AddData(GetNewValues(numSamples));
        }

        /// <summary>
        /// Extend at the start
        /// </summary>
        /// <param name="numSamples"></param>
        public override void ExtendDataStart(long numSamples)
        {
            InsertData(0, GetNewValues(numSamples));
        }

        /// <summary>
        /// Trim the end
        /// </summary>
        /// <param name="numSamples"></param>
        public override void TrimDataEnd(long numSamples)
        {
            // Removes the last numSamples items; with 10 samples and numSamples 3 it removes
            // indexes 7 to 9.
            TrimData(this.Data.Count - (int)numSamples, (int)numSamples);
        }

        /// <summary>
        /// Trim the start
        /// </summary>
        /// <param name="numSamples"></param>
        public override void TrimDataStart(long numSamples)
        {
            TrimData(0, (int)numSamples);
        }

        /// <summary>
        /// What is the time of the first viewable sample
        /// </summary>
        /// <returns></returns>
        public override double MinStartIndex()
        {
            // Becomes negative while SampleCount is below MaxSampleCount.
            return this.SampleCount - Sequence.MaxSampleCount;
        }

        /// <summary>
        /// What is the time of the last viewable sample
        /// </summary>
        /// <returns></returns>
        public override double MaxEndIndex()
        {
            // Fixed upper bound for the visible index range.
            return 99999;
        }
        #endregion
    }
}
