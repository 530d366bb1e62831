/*
 * Models an external sink variable fed by one ExtOutputLink. Each update from the link is unpacked
 * into a fixed array of BufferSize time/value pairs and raised again as ValueUpdate with
 * TimeValueBufferEventArgs. The configuration properties follow the same sequence of validate,
 * changing, assign and changed, and ByteSize and TypeName are locked after Config. _index marks
 * the last filled slot, or -1 when nothing is buffered, and both ReadValue and ValuePreview read
 * up to it. Assigning Link moves the update subscription from the old link to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.Engine
{
    public class ExternalOutput: VariableBase
    {
        /// <summary>
        /// A reused array of BufferSize pairs. Link_ValueUpdate overwrites every slot in place and
        /// hands this same array to ValueUpdate, so a handler that keeps the array sees later
        /// overwrites.
        /// </summary>
        private TimeValuePair[] _currentValuePairs;

        private string _variableInfo;

        private string _variableTitle;

        private long _byteSize;

        private string _typeName;

        private ExtOutputLink _link;

        /// <summary>
        /// Always at least 1, because OnBufferSizeValidating throws for smaller values.
        /// </summary>
        private int _bufferSize = 1;

        /// <summary>
        /// -1 means nothing is buffered. Any other value is the index of the last filled slot in
        /// _currentValuePairs.
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// Assigns through the setters, so validation and notifications run. The buffer is
        /// allocated last, at the default size of 1, without going through OnBufferSizeChanged.
        /// </summary>
        internal ExternalOutput(string title, string variableInfo, string variableTitle, long size, string typeName)
            : base(LinkMode.Sink)
        {
            this.Name = title;
            this.Title = title;
            this.VariableInfo = variableInfo;
            this.VariableTitle = variableTitle;
            this.ByteSize = size;
            this.TypeName = typeName;
            _currentValuePairs = new TimeValuePair[_bufferSize];
        }

        /// <summary>
        /// Leaves ByteSize at 0. Until it is set, Link_ValueUpdate stores empty byte arrays and
        /// reads nothing from the incoming values.
        /// </summary>
        internal ExternalOutput(string title, string variableInfo)
            : base(LinkMode.Sink)
        {
            this.Name = title;
            this.Title = title;
            this.VariableInfo = variableInfo;
            _currentValuePairs = new TimeValuePair[_bufferSize];
        }
        public override string ToString()
        {
            return this.Title;
        }
        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        public string VariableInfo
        {
            get { return _variableInfo; }
            internal set
            {
                if (_variableInfo != value && OnVariableInfoValidating(value))
                {
                    if (_variableInfo != null)
                        OnBeforeVariableInfoChanged();
                    _variableInfo = value;
                    OnVariableInfoChanged();
                }
            }
        }
        protected internal virtual bool OnVariableInfoValidating(string value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            // Past Config the change is refused quietly by returning false, and as in the input
            // class the notifications use the name ExternalInputVariableInfo.
            if (this.ProjectState > TcProjectState.Config)
                return false;
            eventArgs.Cancel = false;
            if (this.VariableInfoValidating != null)
                this.VariableInfoValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> VariableInfoValidating;
        protected internal virtual void OnBeforeVariableInfoChanged()
        {
            RaisePropertyChanging("ExternalInputVariableInfo");
        }
        public event EventHandler VariableInfoChanged;
        protected internal virtual void OnVariableInfoChanged()
        {
            if (this.VariableInfoChanged != null)
                this.VariableInfoChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ExternalInputVariableInfo", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        public string VariableTitle
        {
            get { return _variableTitle; }
            set
            {
                if (_variableTitle != value && OnVariableTitleValidating(value))
                {
                    if (_variableTitle != null)
                        OnBeforeVariableTitleChanged();
                    _variableTitle = value;
                    OnVariableTitleChanged();
                }
            }
        }
        /// <summary>
        /// There is no project-state check, so the title may change in any state.
        /// </summary>
        protected internal virtual bool OnVariableTitleValidating(string value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            if (this.VariableTitleValidating != null)
                this.VariableTitleValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> VariableTitleValidating;
        protected internal virtual void OnBeforeVariableTitleChanged()
        {
            RaisePropertyChanging("VariableTitle");
        }
        public event EventHandler VariableTitleChanged;
        protected internal virtual void OnVariableTitleChanged()
        {
            if (this.VariableTitleChanged != null)
                this.VariableTitleChanged(this, EventArgs.Empty);
            RaisePropertyChanged("VariableTitle", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        public override long ByteSize
        {
            get { return _byteSize; }
            set
            {
                if (_byteSize != value && OnByteSizeValidating(value))
                {
                    OnBeforeByteSizeChanged();
                    _byteSize = value;
                    OnByteSizeChanged();
                }
            }
        }
        protected internal virtual bool OnByteSizeValidating(long value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            // Throws AnalyticsEngineException past Config, because Link_ValueUpdate slices the
            // incoming bytes by this size.
            if (this.ProjectState > TcProjectState.Config)
                throw new AnalyticsEngineException("Changing the ByteSize of an ExternalInput is allowed during config only.");
            eventArgs.Cancel = false;
            if (this.ByteSizeValidating != null)
                this.ByteSizeValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ByteSizeValidating;
        protected internal virtual void OnBeforeByteSizeChanged()
        {
            RaisePropertyChanging("ByteSize");
        }
        public event EventHandler ByteSizeChanged;
        protected internal virtual void OnByteSizeChanged()
        {
            if (this.ByteSizeChanged != null)
                this.ByteSizeChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ByteSize", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        public override string TypeName
        {
            get { return _typeName; }
            set
            {
                if (_typeName != value && OnTypeNameValidating(value))
                {
                    if (_typeName != null)
                        OnBeforeTypeNameChanged();
                    _typeName = value;
                    OnTypeNameChanged();
                }
            }
        }
        protected internal virtual bool OnTypeNameValidating(string value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            // Past Config a different TypeName throws. An equal value never reaches this method
            // because the setter skips it.
            if (this.ProjectState > TcProjectState.Config)
                throw new AnalyticsEngineException("Changing the TypeName of an ExternalInput is allowed during config only.");
            eventArgs.Cancel = false;
            if (this.TypeNameValidating != null)
                this.TypeNameValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> TypeNameValidating;
        protected internal virtual void OnBeforeTypeNameChanged()
        {
            RaisePropertyChanging("TypeName");
        }
        public event EventHandler TypeNameChanged;
        protected internal virtual void OnTypeNameChanged()
        {
            if (this.TypeNameChanged != null)
                this.TypeNameChanged(this, EventArgs.Empty);
            RaisePropertyChanged("TypeName", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        public int BufferSize
        {
            get { return _bufferSize; }
            set
            {
                // An accepted size flushes or discards the current contents and allocates a new
                // buffer in OnBufferSizeChanged.
                if (_bufferSize != value && OnBufferSizeValidating(value))
                {
                    OnBeforeBufferSizeChanged();
                    _bufferSize = value;
                    OnBufferSizeChanged();
                }
            }
        }
        protected internal virtual bool OnBufferSizeValidating(int value)
        {
            // Values below 1 throw ArgumentException before any handler runs, so a zero-length
            // buffer is never set.
            if (value < 1)
                throw new ArgumentException("BufferSize must have a size greater zero.");
            var eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            if (this.BufferSizeValidating != null)
                this.BufferSizeValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> BufferSizeValidating;
        protected internal virtual void OnBeforeBufferSizeChanged()
        {
            RaisePropertyChanging("BufferSize");
        }
        public event EventHandler BufferSizeChanged;
        protected internal virtual void OnBufferSizeChanged()
        {
            // Flushes the filled part in Process only. The copy holds _index+1 pairs, for example
            // slots 0 to 2 give 3 pairs. Link_ValueUpdate sets _index to the last slot it filled.
            if (_index > 0 && this.ProjectState == TcProjectState.Process)
            {       //Send the values filled so far before the buffer is replaced.
                if (ValueUpdate != null)
                {
                    TimeValuePair[] send = new TimeValuePair[_index + 1];
                    Array.Copy(_currentValuePairs, send, send.Length);
                    this.ValueUpdate(this, new TimeValueBufferEventArgs(send));
                }
            }
            // The new array starts empty. With _index at -1, ReadValue returns null and
            // ValuePreview yields nothing until the next link update.
            _currentValuePairs = new TimeValuePair[_bufferSize];
            _index = -1;
            if (this.BufferSizeChanged != null)
                this.BufferSizeChanged(this, EventArgs.Empty);
            RaisePropertyChanged("BufferSize", true);
        }
        
        public override string Category { get { return "External Output"; } }

        public override IEnumerable<object> ValuePreview
        {
            get
            {
                // After a link update this yields the whole buffer; for example, BufferSize 3
                // gives 3 pairs.
                for (int p = 0; p <= _index; p++)
                    yield return _currentValuePairs[p];
            }
        }
        public override object ReadValue()
        {
            // Returns the newest pair, which is the last slot, or null when nothing is buffered.
            if (_index < 0)
                return null;
            return _currentValuePairs[_index];
        }


        /// <summary>
        /// OnBeforeLinkChanged unsubscribes from the old link while the field still holds it, and
        /// OnLinkChanged subscribes to the new one, so only the current link feeds this output.
        /// Assigning null detaches it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Variable")]
        internal ExtOutputLink Link
        {
            get { return _link; }
            set
            {
                if (_link != value && OnLinkValidating(value))
                {
                    if (_link != null)
                        OnBeforeLinkChanged();
                    _link = value;
                    OnLinkChanged();
                }
            }
        }
        protected internal virtual bool OnLinkValidating(ExtOutputLink value)
        {
            // A handler that sets Cancel keeps the old link subscribed and unchanged.
            var eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            if (this.LinkValidating != null)
                this.LinkValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> LinkValidating;
        protected internal virtual void OnBeforeLinkChanged()
        {
            // Runs before the assignment, which is why _link still refers to the old link here.
            if (_link != null)
                _link.ValueUpdate -= Link_ValueUpdate;
            RaisePropertyChanging("Link");
        }
        public event EventHandler LinkChanged;
        protected internal virtual void OnLinkChanged()
        {
            // With a null link nothing is subscribed, so no updates arrive.
            if (_link != null)
                _link.ValueUpdate += Link_ValueUpdate;
            if (this.LinkChanged != null)
                this.LinkChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Link", true);
        }

        /// <summary>
        /// Raised with the internal buffer on each link update, and with a partial copy when a
        /// BufferSize change flushes pending pairs.
        /// </summary>
        public event EventHandler<TimeValueBufferEventArgs> ValueUpdate;

        void Link_ValueUpdate(object sender, TimeValueListEventArgs e)
        {
            try
            {
                // Pair n takes Times[n] and the bytes from n*_byteSize up to
                // n*_byteSize+_byteSize-1. For example, with ByteSize 4 and BufferSize 2, pair 1
                // reads Times[1] and Values[4] to Values[7]. The event must carry at least
                // BufferSize times and BufferSize*ByteSize bytes. Otherwise the index error goes
                // to Errorhandler and ValueUpdate is not raised.
                for (int n = 0; n < _currentValuePairs.Length; n++)
                {
                    _currentValuePairs[n].Time = e.Times[n];
                    // Each pair gets a fresh array, so stored values do not share bytes with the
                    // event or with each other.
                    var val = new byte[_byteSize];
                    for (int ind = 0; ind < _byteSize; ind++)
                    {
                        val[ind] = e.Values[n * _byteSize + ind];
                    }
                    _currentValuePairs[n].Value = val;
                }
                // Every update fills all slots, so the buffer is marked as full.
                _index = _currentValuePairs.Length - 1;
                if (ValueUpdate != null)
                    ValueUpdate(this, new TimeValueBufferEventArgs(_currentValuePairs));
            }
            catch (Exception ex)
            { //report via Errorhandler. Don't fail blocktransfer thread!
                Errorhandler(ex);
            }
        }
    }
}
