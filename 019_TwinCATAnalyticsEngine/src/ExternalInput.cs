/*
 * Models an external source variable that pushes blocks of timestamped values into every attached
 * ExtInputLink while the project is in Process. Each configuration property follows the same
 * sequence: it validates against the project state and a cancellable validating event, raises
 * property-changing, assigns the value, then raises its own changed event and property-changed. A
 * ReaderWriterLock guards the Links list. AddLink and RemoveLink take the writer lock, while
 * WriteDataBlock and SetStopTime take the reader lock. Finished turns true once every link reports
 * its end reached. The display value and Finished are reset when the project goes back to Prepared
 * or Config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Analytics;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using System.Threading;

namespace TwinCAT.Analytics.Engine
{
    public class ExternalInput : VariableBase
    {
        /// <summary>
        /// Last display value passed to WriteDataBlock. ReadValue and ValuePreview return it, and
        /// it goes back to null in Prepared or Config.
        /// </summary>
        private object _currentValue;

        private string _variableInfo;

        private string _variableTitle;

        private long _byteSize;

        private string _typeName;

        private bool _finished;

        /// <summary>
        /// Each acquire call waits up to 2000 ms. ReaderWriterLock throws ApplicationException when
        /// that time runs out.
        /// </summary>
        private ReaderWriterLock _lnkLock = new ReaderWriterLock();

        /// <summary>
        /// Links that receive every written block. Finished is derived from their EndReached flags.
        /// </summary>
        internal List<ExtInputLink> Links = new List<ExtInputLink>();

        /// <summary>
        /// Assigns through the property setters, so each value runs validation and raises change
        /// notifications. ByteSize and TypeName throw if the project is past Config and the value
        /// differs from the current one.
        /// </summary>
        internal ExternalInput(string title, string variableInfo, string variableTitle, long size, string typeName)
            : base(LinkMode.Source)
        {
            this.Name = title;
            this.Title = title;
            this.VariableInfo = variableInfo;
            this.VariableTitle = variableTitle;
            this.ByteSize = size;
            this.TypeName = typeName;
        }       

        /// <summary>
        /// Leaves ByteSize at 0 and TypeName null, so these must be set later while the project is
        /// still in Config.
        /// </summary>
        internal ExternalInput(string title, string variableInfo)
            : base(LinkMode.Source)
        {
            this.Name = title;
            this.Title=title;
            this.VariableInfo = variableInfo;
            this._lnkLock = new ReaderWriterLock();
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
                // Unchanged values are skipped. The changing notification is raised only when a
                // previous value exists, so the first assignment raises only the changed
                // notifications.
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
            // Relies on the TcProjectState order, where later states compare greater. Past Config
            // the change is refused quietly by returning false, while ByteSize and TypeName throw
            // instead.
            if (this.ProjectState > TcProjectState.Config)
                return false;
            eventArgs.Cancel = false;
            // Any handler can set Cancel to veto the new value. The setter then keeps the old
            // value and raises nothing.
            if (this.VariableInfoValidating != null)
                this.VariableInfoValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> VariableInfoValidating;
        protected internal virtual void OnBeforeVariableInfoChanged()
        {
            // The notification name here is ExternalInputVariableInfo, not VariableInfo, so
            // listeners must match that string.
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
        /// There is no project-state check here, so the title can change in any state, including
        /// Process.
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
                    // Unlike the string properties, ByteSize raises changing on every accepted
                    // change, the first assignment included.
                    OnBeforeByteSizeChanged();
                    _byteSize = value;
                    OnByteSizeChanged();
                }
            }
        }
        protected internal virtual bool OnByteSizeValidating(long value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            // Past Config this throws AnalyticsEngineException, so a caller that changes the size
            // late gets an exception rather than a silent refusal.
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
            // Same rule as ByteSize: once the project is past Config, only an unchanged TypeName
            // gets through, because the setter skips validation for equal values.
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
        public bool Finished
        {
            get { return _finished; }
            set
            {
                // Set by Lnk_EndReachedChanged and reset in OnProjectStateChanged. Handlers can
                // still veto either change through FinishedValidating.
                if (_finished != value && OnFinishedValidating(value))
                {
                    OnBeforeFinishedChanged();
                    _finished = value;
                    OnFinishedChanged();
                }
            }
        }
        protected internal virtual bool OnFinishedValidating(bool value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            if (this.FinishedValidating != null)
                this.FinishedValidating(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> FinishedValidating;
        protected internal virtual void OnBeforeFinishedChanged()
        {
            RaisePropertyChanging("Finished");
        }
        public event EventHandler FinishedChanged;
        protected internal virtual void OnFinishedChanged()
        {
            if (this.FinishedChanged != null)
                this.FinishedChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Finished", true);
        }

       

        public override string Category { get { return "External Input"; } }

        /// <summary>
        /// Yields exactly one element, which is null until WriteDataBlock has stored a display
        /// value.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<object> ValuePreview
        {
            get { yield return _currentValue; }
        }

        public override object ReadValue()
        { return _currentValue; }

        public bool IsUsed
        {
            get
            {
                // True while at least one link is attached.
                return Links.Count > 0;
            }
        }
        internal void AddLink(ExtInputLink lnk)
        {
            // The acquire sits in try and the list update in finally. If the 2000 ms wait times
            // out, the link is still added and the exception then propagates. The lock is released
            // only if it was actually taken.
            try
            {
                //Lock while updating the link list
                _lnkLock.AcquireWriterLock(2000);
            }
            finally
            {
                // The Contains check stops the same link from being added twice and from
                // subscribing the handler twice.
                if (!Links.Contains(lnk))
                {
                    Links.Add(lnk);
                    // From now on, each EndReached change of this link recomputes Finished.
                    lnk.EndReachedChanged += new EventHandler(Lnk_EndReachedChanged);
                }

                if (_lnkLock.IsWriterLockHeld)
                    _lnkLock.ReleaseWriterLock();
            }
        }

        void Lnk_EndReachedChanged(object sender, EventArgs e)
        {
            // Recomputes Finished on every change. With two links, it stays false until both have
            // EndReached true. All returns true for an empty list.
            this.Finished = Links.All(l => l.EndReached);
        }
        internal void RemoveLink(ExtInputLink lnk)
        {
            // Same pattern as AddLink: after a lock timeout the link is still removed, and then
            // the exception propagates.
            try
            {
                //Lock while updating the link list
                _lnkLock.AcquireWriterLock(2000);

            }
            finally
            {
                if (Links.Contains(lnk))
                {
                    Links.Remove(lnk);
                    // A freshly created delegate removes the one added in AddLink, because
                    // delegate equality compares the target and the method.
                    lnk.EndReachedChanged -= new EventHandler(Lnk_EndReachedChanged);
                }
                if (_lnkLock.IsWriterLockHeld)
                    _lnkLock.ReleaseWriterLock();
            }
        }


        /// <summary>
        /// Writes the values to all Links and keeps the display value.
        /// If the project is not processing - nothing is written.
        /// </summary>
        public void WriteDataBlock(ulong[] timestamps_ns, object values, object dispValue)
        {
            // Outside Process the call returns before touching the lock, the links or the display
            // value.
            if (ProjectState != TcProjectState.Process)
                return;
            try
            {
                try
                {
                    _lnkLock.AcquireReaderLock(2000);
                    // Missing or empty timestamps, or a null display value, return early. No link
                    // is written and the display value is not updated, but the finally still
                    // releases the reader lock.
                    if (timestamps_ns == null || timestamps_ns.Length == 0 || dispValue == null)
                        return;
                    foreach (var lnk in Links)
                    {
                        // Links get the same timestamp array and values object in list order. If
                        // one throws, the remaining links miss this block.
                        lnk.WriteDataBlock(timestamps_ns, values);
                    }
                }
                catch (Exception ex)
                { //report via Errorhandler. Don't fail blocktransfer thread!
                    // Link failures and lock timeouts are wrapped and handed to Errorhandler so
                    // the calling transfer thread keeps running.
                    var exn = new ApplicationException("Error in WriteDataBlock: " + ex.Message);
                    Errorhandler(exn);
                }
                finally
                {
                    if (_lnkLock.IsReaderLockHeld)
                        _lnkLock.ReleaseReaderLock();
                }
                // Runs after the reader lock is released, even when a link failed, but not after
                // the early return above.
                _currentValue = dispValue;
            }
            catch (Exception ex)
            { //report via Errorhandler. Don't fail blocktransfer thread!
                Errorhandler(ex);
            }
        }
        /// <summary>
        /// Set NEW Stop-Time in ALL of the links. Only the TimeStamp in the links changes.
        /// </summary>
        public void SetStopTime(ulong stopTime)
        {
            try
            {
                // A timeout or a failing link is reported through Errorhandler, and any links
                // after the failing one do not get the new stop time.
                _lnkLock.AcquireReaderLock(2000);
                foreach (ExtInputLink lnk in Links)
                    lnk.SetStopTime(stopTime);
            }
            catch (Exception ex)
            { //report via Errorhandler. Don't fail blocktransfer thread!
                var exn = new ApplicationException("Error in SetStopTime: " + ex.Message);
                Errorhandler(exn);
            }            
            finally
            {
                if (_lnkLock.IsReaderLockHeld)
                    _lnkLock.ReleaseReaderLock();
            }            
        }

        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            // Prepared and Config clear the display value and Finished, so a new run starts with
            // no data. Setting Finished raises the usual validating and changed events.
            if (this.ProjectState == TcProjectState.Prepared ||
                this.ProjectState == TcProjectState.Config)
            {
                _currentValue = null;
                Finished = false;
            }
        }
    }
}
