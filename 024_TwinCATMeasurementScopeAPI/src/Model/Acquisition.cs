/*
 * Defines the abstract base of all scope data sources: the settings every acquisition shares
 * (target, data type, sample time, oversampling, array length, size, image save and compression
 * options, unit, area), plus naming, icon, copy and XML-reading behaviour. Nearly every setting
 * follows one pattern: ignore equal values, ask a validating hook (often only after TryDisconnect
 * succeeds), raise a before hook, store the field, raise a changed hook, and append an undo
 * command that repeats these steps. Changed hooks cascade: type, array length and
 * forced-oversampling changes recompute VariableSize and adjust Oversample and the image options.
 * A NameRelationInfo child regenerates the name until the user chooses a custom one.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using TwinCAT;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Utilities;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Reflection;
using TwinCAT.Scope2.Tools;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using System.Collections.Concurrent;
using TwinCAT.Scope2.ScopeClient;
using System.Drawing.Design;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using System.Reflection.Emit;
using System.CodeDom.Compiler;
using TwinCAT.TargetBrowser.Utilities.Units;
using ValidatingEventArgs = TwinCAT.Measurement.ProjectBase.ValidatingEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    ///	Base class for all scope data source object
    /// </summary>
    public abstract partial class Acquisition : ScopeMemberContainerBase   
    {
        /// <summary>
        /// Backing store for ReferenceCount; only code in this assembly changes it, through the
        /// internal setter.
        /// </summary>
        private int _ReferenceCount;

        public string TargetBrowserXML;

        /// <summary>
        /// Gets the channel description of this acquisition.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public abstract ChannelDescription Description { get; }

        /// <summary>
        /// Gets the reference count.
        /// A reference count of <c>0</c> means this acquisition is not included in any symbol collection.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public int ReferenceCount
        {
            get
            {
                return this._ReferenceCount;
            }
            internal set
            {
                if (value != this._ReferenceCount)
                {
                    this._ReferenceCount = value;
                }
            }
        }

        /// <summary>
        /// While true, UpdatePropertyAttributes marks the core acquisition settings and
        /// AcquisitionName read-only. A change refreshes the property grid immediately so the new
        /// flags show.
        /// </summary>
        private bool _LockedSettings = false;
        /// <summary>
        /// Locked settings indicates that all Acquisition relevant settings
        /// cannot be changed. 
        /// </summary>        
        protected bool LockedSettings
        {
            get
            {
                return this._LockedSettings;
            }
            set
            {
                if (this._LockedSettings != value)
                {
                    this._LockedSettings = value;
                    this.RaiseRefreshPropertyGrid();
                }
            }
        }

        #region Events
        /// <summary>
        /// Occurs when a new aquisition is required
        /// </summary>
        public event EventHandler<OrderDataEventArgs> OrderData;

        /// <summary>
        /// Raise the OrderData event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void RaiseOrderData(OrderDataEventArgs args)
        {
            if (null != OrderData)
            {
                OrderData(this, args);
            }
        }
        #endregion Events

        #region Name
        #region FullName
        internal event EventHandler FullNameChanged;
        /// <summary>
        /// Must run before the event is raised, so subscribers already see the regenerated name.
        /// </summary>
        protected void RaiseFullNameChanged()
        {
            // When the fullname has been changed the name must be updated if
            // the name is generated from the fullname
            UpdateName();

            if (FullNameChanged != null)
            {
                FullNameChanged(this, EventArgs.Empty);
            }
        }

        #endregion FullName
        #endregion Name
        #region Properties
        private bool _isHistorical = false;

        /// <summary>
        /// Historical data acquisition
        /// </summary>
        [XmlIgnore]
        [ResourceCategory("Category.SymbolMqttOrIotFile")]
        [ResourceDisplayName("Acquisition.IsHistorical")]
        [ResourceDescription("Acquisition.IsHistorical")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsHistorical
        {
            get
            {
                return this._isHistorical;
            }
            set
            {
                if (_isHistorical != value)
                {
                    // The undo text records the change as "<Title>.IsHistorical <new->old>", new
                    // value first. The command is built before validation but is appended only
                    // when validation passes.
                    var undoCmd = new MeasurementCommand(string.Format("{0}.IsHistorical <{1}->{2}>", this.Title, value, this._isHistorical), this.Namespace);
                    // A handler that sets Cancel rejects the value: the field stays as it was, no
                    // change events fire and nothing is added to the undo history.
                    if (this.OnIsHistoricalValidating(value))
                    {
                        undoCmd.PreValue = this._isHistorical;
                        undoCmd.SetValue = value;
                        // Undo and redo write the field directly and skip validation, but they
                        // raise the same before and changed hooks as a normal set, so listeners
                        // get the same notifications either way.
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeIsHistoricalChanged();
                            this._isHistorical = (bool)preVal;
                            this.OnIsHistoricalChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeIsHistoricalChanged();
                            this._isHistorical = (bool)setVal;
                            this.OnIsHistoricalChanged();
                        };

                        this.OnBeforeIsHistoricalChanged();
                        this._isHistorical = value;
                        this.OnIsHistoricalChanged();

                        // The command is appended only after the change has been applied, so the
                        // undo history holds only changes that actually took effect.
                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Unlike most settings, IsHistorical needs no TryDisconnect, so it can change while the
        /// acquisition is connected.
        /// </summary>
        protected internal virtual bool OnIsHistoricalValidating(bool value)
        {

            // The event arguments carry the proposed value, and any handler can veto it by setting
            // Cancel.
            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (IsHistoricalValidating != null)
            {
                IsHistoricalValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> IsHistoricalValidating;

        protected internal virtual void OnBeforeIsHistoricalChanged()
        {
            RaisePropertyChanging("IsHistorical");
        }

        [field: NonSerialized()]
        [Browsable(false)]
        public event EventHandler IsHistoricalChanged;

        protected internal virtual void OnIsHistoricalChanged()
        {
            if (IsHistoricalChanged != null)
            {
                IsHistoricalChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("IsHistorical", true);

            // should be called at last to update GUI
            OnPropertyAttributesChanged();

            // Update the time context value of the DataAccess according to IsHistorical
            if (DataAccess.Source == DataAccessMode.SourceType.DataBaseServer)
            {
                if (IsHistorical)
                {
                    DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                }
                else
                {
                    DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                }
            }
        }

        /// <summary>
        /// Channel used to reach the target. OrderValues passes it to data requests,
        /// OnProjectStateChanged reads its file handle, and the save-option and sub-member handlers
        /// refresh its channel description.
        /// </summary>
        private ClientChannel scopeClientChannel = null;

        /// <summary>
        /// Gets or sets the ScopeClientChannel that is used for connecting to the PLC.
        /// </summary>
        [XmlIgnore]
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public ClientChannel ScopeClientChannel
        {
            get
            {
                return this.scopeClientChannel;
            }
            // Unlike the other settings, this setter keeps no undo history and runs no validation;
            // a real change only raises ScopeClientChannelChanged.
            internal set
            {
                if (this.scopeClientChannel != value)
                {
                    this.scopeClientChannel = value;
                    if (this.ScopeClientChannelChanged != null)
                    {
                        this.ScopeClientChannelChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScopeClientChannel that is used for connecting to the PLC.
        /// </summary>
        [field: NonSerialized()]
        [Browsable(false)]
        internal event EventHandler ScopeClientChannelChanged = null;

        /// <summary>
        /// Data-file handle on the channel. OnProjectStateChanged copies it from the channel when
        /// an enabled acquisition starts recording, and CopyHandleInformation copies it between
        /// acquisitions.
        /// </summary>
        private int _fileHandle;
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public int FileHandle
        {
            get
            {
                return this._fileHandle;
            }
            set
            {
                if (_fileHandle != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.FileHandle <{1}->{2}>", this.Title, value, this._fileHandle), this.Namespace);
                    // Needs no disconnect, which lets the recording path update the handle while
                    // connected.
                    if (this.OnFileHandleValidating(value))
                    {
                        undoCmd.PreValue = this._fileHandle;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeFileHandleChanged();
                            this._fileHandle = (int)preVal;
                            this.OnFileHandleChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeFileHandleChanged();
                            this._fileHandle = (int)setVal;
                            this.OnFileHandleChanged();
                        };

                        this.OnBeforeFileHandleChanged();
                        this._fileHandle = value;
                        this.OnFileHandleChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        protected internal virtual bool OnFileHandleValidating(int value)
        {

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (FileHandleValidating != null)
            {
                FileHandleValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> FileHandleValidating;

        protected internal virtual void OnBeforeFileHandleChanged()
        {
            RaisePropertyChanging("FileHandle");
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler FileHandleChanged;

        protected internal virtual void OnFileHandleChanged()
        {
            if (FileHandleChanged != null)
            {
                FileHandleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Server-side handle. HasSameTarget compares it, and CopyHandleInformation copies it
        /// together with FileHandle.
        /// </summary>
        private int _serverHandle;
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        public int ServerHandle
        {
            get
            {
                return this._serverHandle;
            }
            set
            {
                if (_serverHandle != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.ServerHandle <{1}->{2}>", this.Title, value, this._serverHandle), this.Namespace);
                    // Like FileHandle, the server handle can change without disconnecting.
                    if (this.OnServerHandleValidating(value))
                    {
                        undoCmd.PreValue = this._serverHandle;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeServerHandleChanged();
                            this._serverHandle = (int)preVal;
                            this.OnServerHandleChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeServerHandleChanged();
                            this._serverHandle = (int)setVal;
                            this.OnServerHandleChanged();
                        };

                        this.OnBeforeServerHandleChanged();
                        this._serverHandle = value;
                        this.OnServerHandleChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        protected internal virtual bool OnServerHandleValidating(int value)
        {

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (ServerHandleValidating != null)
            {
                ServerHandleValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> ServerHandleValidating;

        protected internal virtual void OnBeforeServerHandleChanged()
        {
            RaisePropertyChanging("ServerHandle");
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler ServerHandleChanged;

        protected internal virtual void OnServerHandleChanged()
        {
            if (ServerHandleChanged != null)
            {
                ServerHandleChanged(this, EventArgs.Empty);
            }
            // Unlike FileHandle, a ServerHandle change also raises PropertyChanged for listeners
            // on this object.
            RaisePropertyChanged("ServerHandle", true);

        }

        [ResourceDisplayName("Acquisition.SymbolComment")]
        [Description("")]
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public override string Comment
        {
            // Re-declared only to attach grid attributes; reads and writes go straight to the base
            // comment.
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
        /// Raw attribute text from the symbol's TcScope property. Setting it also writes the
        /// name:value pairs it contains into this object's properties.
        /// </summary>
        private string _channelStyleInformation;
        /// <summary>
        /// This symbol style information will be placed into the comment of 
        /// measurement data source symbols.
        /// Notice: All Ads, OPC UA measurement elements are xml serailizable. This 
        /// property will be saved as a &lt; Comment> XML node.
        /// </summary>
        [Browsable(false)]
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        public string ChannelStyleInformation
        {
            get
            {
                return this._channelStyleInformation;
            }
            set
            {
                if (_channelStyleInformation != value)
                {
                    // The undo text embeds both complete style strings, new text first.
                    var undoCmd = new MeasurementCommand(string.Format("{0}.ChannelStyleInformation <{1}->{2}>", this.Title, value, this._channelStyleInformation), this.Namespace);
                    if (this.OnChannelStyleInformationValidating(value))
                    {
                        undoCmd.PreValue = this._channelStyleInformation;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeChannelStyleInformationChanged();
                            this._channelStyleInformation = (string)preVal;
                            this.OnChannelStyleInformationChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeChannelStyleInformationChanged();
                            this._channelStyleInformation = (string)setVal;
                            this.OnChannelStyleInformationChanged();
                        };

                        // The before hook is skipped only when there was no previous text, so the
                        // first assignment raises no PropertyChanging for this property.
                        if (this._channelStyleInformation != null)
                        {
                            this.OnBeforeChannelStyleInformationChanged();
                        }
                        this._channelStyleInformation = value;
                        this.OnChannelStyleInformationChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// No TryDisconnect here, so style text can be applied in any state; each property it
        /// changes still runs its own validation.
        /// </summary>
        protected internal virtual bool OnChannelStyleInformationValidating(string value)
        {

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            ea.Cancel = false;
            if (ChannelStyleInformationValidating != null)
            {
                ChannelStyleInformationValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> ChannelStyleInformationValidating;

        protected internal virtual void OnBeforeChannelStyleInformationChanged()
        {
            RaisePropertyChanging("ChannelStyleInformation");
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler ChannelStyleInformationChanged;

        protected internal virtual void OnChannelStyleInformationChanged()
        {
            if (ChannelStyleInformationChanged != null)
            {
                ChannelStyleInformationChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("ChannelStyleInformation", true);

            // Parsing runs after the change events. The properties it sets therefore raise their
            // own notifications and create their own undo entries after those of the style text. A
            // conversion error thrown here stops the outer setter before its undo entry is
            // appended.
            ParseChannelStyleInformation(this.ChannelStyleInformation);
        }

        /// <summary>
        /// Splits the text on '&lt;', '&gt;', ',', ';' and '&amp;' into name:value tokens, strips
        /// all spaces from both halves, and writes each value into the public instance property of
        /// that name, ignoring case. Example: "&lt;ScopeName: Motor Speed ; Enabled:false&gt;" sets
        /// Name to "MotorSpeed" and Enabled to false.
        /// </summary>
        private void ParseChannelStyleInformation(string attributeText)
        {
            if (!string.IsNullOrEmpty(attributeText))
            {
                string[] attributes = attributeText.Split(
                    new char[] { '<', '>', ',', ';', '&' },
                    StringSplitOptions.RemoveEmptyEntries);

                foreach (string attribute in attributes)
                {
                    string[] nameValue = attribute.Split(
                        ':');

                    // Tokens without a colon are skipped. For "a:b:c" only "b" is used, so a value
                    // containing a colon is cut at the second colon.
                    if (nameValue.Length >= 2)
                    {
                        string name = nameValue[0].Replace(" ", "");
                        string value = nameValue[1].Replace(" ", "");

                        // ScopeName is an alias that writes to the Name property.
                        if (name.Equals("ScopeName"))
                        {
                            name = "Name";
                        }

                        // The lookup uses the runtime type, so properties declared by the derived
                        // acquisition kind, such as SymbolName, can be set as well.
                        PropertyInfo pInfo =
                            GetType().GetProperty(name,
                                BindingFlags.Public |
                                BindingFlags.Instance |
                                BindingFlags.IgnoreCase);

                        // Unknown property names and properties without a setter are ignored
                        // silently.
                        if ((null != pInfo) &&
                            pInfo.CanWrite)
                        {
                            // Values are converted with the property type's TypeConverter using
                            // en-US rules, with a dot as decimal separator, so "0.5" parses
                            // regardless of the machine culture. Text the converter rejects
                            // throws, and nothing here catches it.
                            object o = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(null, CultureInfo.CreateSpecificCulture("en-US"), value);
                            // The value goes through the property's normal setter, with its own
                            // validation, events and undo entry.
                            pInfo.SetValue(this, o, null);
                        }
                    }
                }
            }
        }

        private bool _enabled = true;
        /// <summary>
        /// true if the acquisition is enabled otherwise false
        /// </summary>
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.Enabled <{1}->{2}>", this.Title, value, this._enabled), this.Namespace);
                    if (this.OnEnabledValidating(value))
                    {
                        undoCmd.PreValue = this._enabled;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeEnabledChanged();
                            this._enabled = (bool)preVal;
                            this.OnEnabledChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeEnabledChanged();
                            this._enabled = (bool)setVal;
                            this.OnEnabledChanged();
                        };

                        this.OnBeforeEnabledChanged();
                        this._enabled = value;
                        this.OnEnabledChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Enabled changes only after TryDisconnect succeeds. A refused disconnect rejects the
        /// value before any validating handler is asked.
        /// </summary>
        protected internal virtual bool OnEnabledValidating(bool value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (EnabledValidating != null)
            {
                EnabledValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> EnabledValidating;

        protected internal virtual void OnBeforeEnabledChanged()
        {
            RaisePropertyChanging("Enabled");
        }

        public event EventHandler EnabledChanged;

        protected internal virtual void OnEnabledChanged()
        {
            // The icon is rebuilt first, because CreateIcon passes the enabled state to the icon
            // creator.
            RefreshIcon();
            if (EnabledChanged != null)
            {
                EnabledChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("Enabled", true);

        }

        /// <summary>
        /// Defaults to the local AMS net id. Derived classes and this assembly can write the field
        /// directly, which bypasses validation and undo.
        /// </summary>
        protected internal AmsNetId _amsNetId = TwinCAT.Ads.AmsNetId.Local;

        [Browsable(false)]
        [XmlIgnore]
        public string AmsNetIdExchange
        {
            // String view of AmsNetId. The setter builds an AmsNetId from the text and then runs
            // the full undo-tracked AmsNetId setter.
            get
            {
                return this.AmsNetId.ToString();
            }
            set
            {
                this.AmsNetId = new AmsNetId(value);
            }
        }

        /// <summary>
        /// Gets or sets the AmsNetId of the target device that contains
        /// the symbol. This value is used to establish the ADS connection
        /// during the recording process.
        /// </summary>
        [ResourceCategory("Category.Target")]
        [ResourceDisplayName("Acquisition.TargetSystem")]
        [ResourceDescription("Acquisition.TargetSystem")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(Scope.API.Converter.TargetNetIdConverter))]
        public AmsNetId AmsNetId
        {
            get
            {
                return this._amsNetId;
            }
            set
            {
                if (_amsNetId != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.AmsNetId <{1}->{2}>", this.Title, value, this._amsNetId), this.Namespace);
                    if (this.OnAmsNetIdValidating(value))
                    {
                        undoCmd.PreValue = this._amsNetId;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeAmsNetIdChanged();
                            this._amsNetId = (AmsNetId)preVal;
                            this.OnAmsNetIdChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeAmsNetIdChanged();
                            this._amsNetId = (AmsNetId)setVal;
                            this.OnAmsNetIdChanged();
                        };

                        // The before hook is skipped only when the previous value was null, as
                        // with the other reference-typed settings.
                        if (this._amsNetId != null)
                        {
                            this.OnBeforeAmsNetIdChanged();
                        }
                        this._amsNetId = value;
                        this.OnAmsNetIdChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Changing the target system requires a successful TryDisconnect first, since a live
        /// connection uses the old id.
        /// </summary>
        protected internal virtual bool OnAmsNetIdValidating(AmsNetId value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (AmsNetIdValidating != null)
            {
                AmsNetIdValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AmsNetIdValidating;

        protected internal virtual void OnBeforeAmsNetIdChanged()
        {
            RaisePropertyChanging("AmsNetId");
        }

        public event EventHandler AmsNetIdChanged;

        protected internal virtual void OnAmsNetIdChanged()
        {
            if (AmsNetIdChanged != null)
            {
                AmsNetIdChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("AmsNetId", true);
        }

        private bool _useLocalServer = true;
        /// <summary>
        /// Gets or sets the TargetNetIdUseLocal of the target device that contains
        /// the symbol. This value is used to establish the ADS connection
        /// during the recording process.
        /// </summary>
        [ResourceCategory("Category.Target")]
        [ResourceDisplayName("Acquisition.UseLocalServer")]
        [ResourceDescription("Acquisition.UseLocalServer")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public bool UseLocalServer
        {
            get
            {
                return this._useLocalServer;
            }
            set
            {
                if (_useLocalServer != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.UseLocalServer <{1}->{2}>", this.Title, value, this._useLocalServer), this.Namespace);
                    if (this.OnUseLocalServerValidating(value))
                    {
                        undoCmd.PreValue = this._useLocalServer;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeUseLocalServerChanged();
                            this._useLocalServer = (bool)preVal;
                            this.OnUseLocalServerChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeUseLocalServerChanged();
                            this._useLocalServer = (bool)setVal;
                            this.OnUseLocalServerChanged();
                        };

                        this.OnBeforeUseLocalServerChanged();
                        this._useLocalServer = value;
                        this.OnUseLocalServerChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Like AmsNetId, the local-server choice changes only after a successful disconnect.
        /// </summary>
        protected internal virtual bool OnUseLocalServerValidating(bool value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (UseLocalServerValidating != null)
            {
                UseLocalServerValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> UseLocalServerValidating;

        protected internal virtual void OnBeforeUseLocalServerChanged()
        {
            RaisePropertyChanging("UseLocalServer");
        }

        public event EventHandler UseLocalServerChanged;

        protected internal virtual void OnUseLocalServerChanged()
        {
            if (UseLocalServerChanged != null)
            {
                UseLocalServerChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("UseLocalServer", true);
        }

        [XmlIgnore]
        internal virtual bool IsServerConnectable
        {
            get
            {
                // The base class always reports that a server connection is possible; derived
                // kinds can override this.
                return true;
            }
        }

        protected override bool ChangeAcquisitionContent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Starts as VOID, a type for which GetByteSize keeps the stored VariableSize instead of
        /// deriving it.
        /// </summary>
        private Scope2DataType _dataType = Scope2DataType.VOID;
        /// <summary>
        /// Gets the DataTypes from the given XML String
        /// </summary>
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.DataType")]
        [ResourceDescription("Acquisition.DataType")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public virtual Scope2DataType DataType
        {
            get
            {
                return this._dataType;
            }
            set
            {
                if (_dataType != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.DataType <{1}->{2}>", this.Title, value, this._dataType), this.Namespace);
                    if (this.OnDataTypeValidating(value))
                    {
                        undoCmd.PreValue = this._dataType;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeDataTypeChanged();
                            this._dataType = (Scope2DataType)preVal;
                            this.OnDataTypeChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeDataTypeChanged();
                            this._dataType = (Scope2DataType)setVal;
                            this.OnDataTypeChanged();
                        };

                        this.OnBeforeDataTypeChanged();
                        this._dataType = value;
                        this.OnDataTypeChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// A type change first tries to disconnect; a refusal rejects it before any handler is
        /// asked.
        /// </summary>
        protected internal virtual bool OnDataTypeValidating(Scope2DataType value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (DataTypeValidating != null)
            {
                DataTypeValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> DataTypeValidating;

        /// <summary>
        /// Runs while the old type is still stored, so the ImageSize child is removed only when
        /// leaving an image type. OnDataTypeChanged adds a fresh one if the new type is an image
        /// again.
        /// </summary>
        internal protected virtual void OnBeforeDataTypeChanged()
        {
            RaisePropertyChanging("DataType");

            if (DataTypeConverter.IsImage(this.DataType))
            {
                var imageSize = this.subMember.OfType<ImageSize>().FirstOrDefault();
                if (imageSize != null)
                {
                    RemoveMember(imageSize);
                }
            }
        }

        public event EventHandler DataTypeChanged;

        /// <summary>
        /// Image types turn off task sample time, get one ImageSize child and switch NoCompression
        /// to Png. Other types are reset to SaveOption IncludeDataInSVDX and NoCompression, because
        /// their validators refuse ExcludeData and any compression. VariableSize is recomputed
        /// afterwards.
        /// </summary>
        internal protected virtual void OnDataTypeChanged()
        {
            if (DataTypeConverter.IsImage(this.DataType))
            {
                this.UseTaskSampleTime = false;

                // Add the image size if no member exists of the type [ImageSize]
                if (!this.SubMember.Any(x => x is ImageSize))
                {
                    this.AddMember(new ImageSize());
                }

                // An image that already has a compression mode keeps it; only NoCompression is
                // switched to Png.
                if(this.CompressionMode == CompressionMode.NoCompression)
                {
                    this.CompressionMode = CompressionMode.Png;
                }
            }
            else
            {
                this.SaveOption = SaveOption.IncludeDataInSVDX;
                this.CompressionMode = CompressionMode.NoCompression;
            }

            // For image types GetByteSize returns the stored size, so a size read from the export
            // survives. For other types the size is derived from the type and the array settings.
            this.VariableSize = this.GetByteSize();

            if (DataTypeChanged != null)
            {
                DataTypeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("DataType", true);

            RefreshIcon();

            // should be called at last to update GUI
            OnPropertyAttributesChanged();
        }


        /// <summary>
        /// Raw sample period in 100 ns units, as stored in the project. SampleTime is derived from
        /// it, and ReadXmlProperty redirects stored SampleTime values here.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("Acquisition.BaseSampleTime")]
        [ResourceDescription("Acquisition.BaseSampleTime")]
        [ResourceCategory("Category.Common")]
        public uint BaseSampleTime
        {
            get
            {
                return this._BaseSampleTime;
            }
            set
            {
                if (_BaseSampleTime != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.BaseSampleTime <{1}->{2}>", this.Title, value, this._BaseSampleTime), this.Namespace);
                    if (this.OnBaseSampleTimeValidating(value))
                    {
                        undoCmd.PreValue = this._BaseSampleTime;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeBaseSampleTimeChanged();
                            this._BaseSampleTime = (uint)preVal;
                            this.OnBaseSampleTimeChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeBaseSampleTimeChanged();
                            this._BaseSampleTime = (uint)setVal;
                            this.OnBaseSampleTimeChanged();
                        };

                        this.OnBeforeBaseSampleTimeChanged();
                        this._BaseSampleTime = value;
                        this.OnBaseSampleTimeChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Rejects 0 and, for image types, any value that is not a multiple of 1000: 10000000
        /// passes, 10000500 fails. The disconnect attempt comes first, so even a refused value may
        /// disconnect.
        /// </summary>
        protected internal virtual bool OnBaseSampleTimeValidating(uint value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            if (value == 0)
            {
                return false;
            }

            if (DataTypeConverter.IsImage(this.DataType) &&
                value % 1000 != 0)
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (BaseSampleTimeValidating != null)
            {
                BaseSampleTimeValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> BaseSampleTimeValidating;

        protected internal virtual void OnBeforeBaseSampleTimeChanged()
        {
            RaisePropertyChanging("BaseSampleTime");
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler BaseSampleTimeChanged;

        protected internal virtual void OnBaseSampleTimeChanged()
        {
            if (BaseSampleTimeChanged != null)
            {
                BaseSampleTimeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("BaseSampleTime", true);
        }

        private uint _BaseSampleTime;
        private bool _useTaskSampletime = false;
        /// <summary>
        /// Effective sample period. With forced oversampling each base period carries Oversample
        /// samples, so SampleTime = BaseSampleTime / Oversample: base 10000 with Oversample 4 reads
        /// 2500, and writing 2500 stores 10000. Integer division truncates, so base 10000 with
        /// Oversample 3 reads 3333, and writing 3333 stores 9999.
        /// </summary>
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.SampleTime")]
        [ResourceDescription("Acquisition.SampleTime")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(Scope.API.Converter.TimeSpanConverter4))]
        [XmlIgnore]
        public virtual uint SampleTime
        {
            get
            {
                if (this.ForceOversampling && this.Oversample > 0)
                {
                    // SampleTime is specified within the container BaseSampleTime
                    return this.BaseSampleTime / this.Oversample;
                }
                else
                {  
                    // There is no oversampling
                    return this.BaseSampleTime;
                }
            }
            set
            {
                if (this.ForceOversampling && this.Oversample > 0)
                {
                    this.BaseSampleTime = value * this.Oversample;
                }
                else
                {
                    this.BaseSampleTime = value;
                }
            }
        }

        /// <summary>
        /// While true, UpdatePropertyAttributes makes SampleTime read-only. Image data types and
        /// the image factory branches set it to false.
        /// </summary>
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.UseTaskSampleTime")]
        [ResourceDescription("Acquisition.UseTaskSampleTime")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.SampleStateConverter))]
        public bool UseTaskSampleTime
        {
            get
            {
                return this._useTaskSampletime;
            }
            set
            {
                if (_useTaskSampletime != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.UseTaskSampleTime <{1}->{2}>", this.Title, value, this._useTaskSampletime), this.Namespace);
                    if (this.OnUseTaskSampleTimeValidating(value))
                    {
                        undoCmd.PreValue = this._useTaskSampletime;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeUseTaskSampleTimeChanged();
                            this._useTaskSampletime = (bool)preVal;
                            this.OnUseTaskSampleTimeChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeUseTaskSampleTimeChanged();
                            this._useTaskSampletime = (bool)setVal;
                            this.OnUseTaskSampleTimeChanged();
                        };

                        this.OnBeforeUseTaskSampleTimeChanged();
                        this._useTaskSampletime = value;
                        this.OnUseTaskSampleTimeChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Switching between the task period and the acquisition's own period needs a successful
        /// disconnect.
        /// </summary>
        protected internal virtual bool OnUseTaskSampleTimeValidating(bool value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (UseTaskSampleTimeValidating != null)
            {
                UseTaskSampleTimeValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> UseTaskSampleTimeValidating;

        protected internal virtual void OnBeforeUseTaskSampleTimeChanged()
        {
            RaisePropertyChanging("UseTaskSampleTime");
        }

        public event EventHandler UseTaskSampleTimeChanged;

        protected internal virtual void OnUseTaskSampleTimeChanged()
        {
            if (UseTaskSampleTimeChanged != null)
            {
                UseTaskSampleTimeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("UseTaskSampleTime", true);

            // should be called at last to update GUI
            OnPropertyAttributesChanged();
        }
        /// <summary>
        /// Filled from the ADS export's ContextMask element. Changes need no disconnect.
        /// </summary>
        private int _contextMask = 0;
        [ResourceCategory("Category.Symbol")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ContextMask
        {
            get
            {
                return this._contextMask;
            }
            set
            {
                if (_contextMask != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.ContextMask <{1}->{2}>", this.Title, value, this._contextMask), this.Namespace);
                    if (this.OnContextMaskValidating(value))
                    {
                        undoCmd.PreValue = this._contextMask;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeContextMaskChanged();
                            this._contextMask = (int)preVal;
                            this.OnContextMaskChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeContextMaskChanged();
                            this._contextMask = (int)setVal;
                            this.OnContextMaskChanged();
                        };

                        this.OnBeforeContextMaskChanged();
                        this._contextMask = value;
                        this.OnContextMaskChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Validation only consults handlers; no disconnect is attempted.
        /// </summary>
        protected internal virtual bool OnContextMaskValidating(int value)
        {
            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (ContextMaskValidating != null)
            {
                ContextMaskValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ContextMaskValidating;

        protected internal virtual void OnBeforeContextMaskChanged()
        {
            RaisePropertyChanging("ContextMask");
        }

        public event EventHandler ContextMaskChanged;

        protected internal virtual void OnContextMaskChanged()
        {
            if (ContextMaskChanged != null)
            {
                ContextMaskChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("ContextMask", true);
        }

        /// <summary>
        /// Samples per base period. SampleTime uses it only while ForceOversampling is on, and
        /// array length changes reset it to the array length.
        /// </summary>
        private uint _oversample;
        [ResourceDescription("Acquisition.Oversampling")]
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.Oversampling")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public uint Oversample
        {
            get
            {
                return this._oversample;
            }
            set
            {
                if (_oversample != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.Oversample <{1}->{2}>", this.Title, value, this._oversample), this.Namespace);
                    if (this.OnOversampleValidating(value))
                    {
                        undoCmd.PreValue = this._oversample;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeOversampleChanged();
                            this._oversample = (uint)preVal;
                            this.OnOversampleChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeOversampleChanged();
                            this._oversample = (uint)setVal;
                            this.OnOversampleChanged();
                        };

                        this.OnBeforeOversampleChanged();
                        this._oversample = value;
                        this.OnOversampleChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        protected internal virtual bool OnOversampleValidating(uint value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            // With forced oversampling on an array, the value must lie in 1..ArrayLength. An
            // out-of-range request such as 20 or 0 for ArrayLength 8 triggers a nested set to 8,
            // which creates its own undo entry, and the original request is rejected.
            if (this.ForceOversampling && this.ArrayLength > 1)
            {
                if (value > this.ArrayLength || value == 0)
                {
                    this.Oversample = (uint)this.ArrayLength;
                    return false;
                }
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (OversampleValidating != null)
            {
                OversampleValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> OversampleValidating;

        protected internal virtual void OnBeforeOversampleChanged()
        {
            RaisePropertyChanging("Oversample");
        }

        public event EventHandler OversampleChanged;

        protected internal virtual void OnOversampleChanged()
        {
            if (OversampleChanged != null)
            {
                OversampleChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("Oversample", true);
        }

        private bool _forceOversampling = false;
        [ResourceCategory("Symbol")]
        [ResourceDisplayName("Acquisition.ForceOversampling")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]

        public bool ForceOversampling
        {
            get
            {
                return this._forceOversampling;
            }
            set
            {
                if (_forceOversampling != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.ForceOversampling <{1}->{2}>", this.Title, value, this._forceOversampling), this.Namespace);
                    if (this.OnForceOversamplingValidating(value))
                    {
                        undoCmd.PreValue = this._forceOversampling;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeForceOversamplingChanged();
                            this._forceOversampling = (bool)preVal;
                            this.OnForceOversamplingChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeForceOversamplingChanged();
                            this._forceOversampling = (bool)setVal;
                            this.OnForceOversamplingChanged();
                        };

                        this.OnBeforeForceOversamplingChanged();
                        this._forceOversampling = value;
                        this.OnForceOversamplingChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a successful disconnect, like the other sampling settings.
        /// </summary>
        protected internal virtual bool OnForceOversamplingValidating(bool value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (ForceOversamplingValidating != null)
            {
                ForceOversamplingValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ForceOversamplingValidating;

        protected internal virtual void OnBeforeForceOversamplingChanged()
        {
            RaisePropertyChanging("ForceOversampling");
        }

        public event EventHandler ForceOversamplingChanged;

        protected internal virtual void OnForceOversamplingChanged()
        {
            // For arrays, toggling oversampling pulls Oversample back into 2..ArrayLength: 0, 1 or
            // any value above the length becomes the length, so ArrayLength 8 with Oversample 1
            // gives 8.
            if (this.ArrayLength > 1)
            {
                if (this.Oversample <= 1 || this.Oversample > this.ArrayLength)
                {
                    this.Oversample = (uint)this.ArrayLength;
                }
            }

            // GetByteSize multiplies by ArrayLength only when oversampling is off, so toggling
            // this flag changes VariableSize for arrays; the icon changes for the same reason.
            this.VariableSize = this.GetByteSize();
            RefreshIcon();

            if (ForceOversamplingChanged != null)
            {
                ForceOversamplingChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("ForceOversampling", true);

            // should be called at last to update GUI
            OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Gets whether the acquisition contains an array of 
        /// signal values within each memory cycle. 
        /// </summary>        
        [ResourceCategory("Symbol")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlIgnore]
        public bool IsArray
        {
            get
            {
                // An array of length 1 counts as a scalar here, although CreateIcon already shows
                // the array icon for it.
                return this.ArrayLength > 1;
            }
        }

        private int _arrayLength;
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.ArrayLength")]
        [ResourceDescription("Acquisition.ArrayLength")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public int ArrayLength
        {
            get
            {

                return this._arrayLength;
            }
            set
            {
                if (_arrayLength != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.ArrayLength <{1}->{2}>", this.Title, value, this._arrayLength), this.Namespace);
                    if (this.OnArrayLengthValidating(value))
                    {
                        undoCmd.PreValue = this._arrayLength;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeArrayLengthChanged();
                            this._arrayLength = (int)preVal;
                            this.OnArrayLengthChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeArrayLengthChanged();
                            this._arrayLength = (int)setVal;
                            this.OnArrayLengthChanged();
                        };

                        this.OnBeforeArrayLengthChanged();
                        this._arrayLength = value;
                        this.OnArrayLengthChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        protected internal virtual bool OnArrayLengthValidating(int value)
        {
            // A negative length triggers a nested set to 0, with its own undo entry, and the
            // negative request is rejected. This check runs before any disconnect attempt for the
            // original request.
            if (value < 0)
            {
                this.ArrayLength = 0;
                return false;
            }

            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (ArrayLengthValidating != null)
            {
                ArrayLengthValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ArrayLengthValidating;

        protected internal virtual void OnBeforeArrayLengthChanged()
        {
            RaisePropertyChanging("ArrayLength");
        }

        public event EventHandler ArrayLengthChanged;

        protected internal virtual void OnArrayLengthChanged()
        {

            // Any length above 1 resets Oversample to that length, so ArrayLength 16 gives
            // Oversample 16 and discards the earlier value. Lengths 0 and 1 leave Oversample
            // alone.
            if (this.ArrayLength > 1)
            {
                this.Oversample = (uint)this.ArrayLength;
            }

            // The byte size and the icon follow the new length. For example, a 4-byte type with
            // ArrayLength 16 and no forced oversampling becomes 64 bytes.
            this.VariableSize = this.GetByteSize();
            RefreshIcon();

            if (ArrayLengthChanged != null)
            {
                ArrayLengthChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("ArrayLength", true);

            // should be called at last to update GUI
            OnPropertyAttributesChanged();
        }
        /// <summary>
        /// UpdatePropertyAttributes picks one of three display formats from the magnitude of this
        /// value.
        /// </summary>
        private long _timeOffset = 0;
        [ResourceCategory("Category.Symbol")]
        [ResourceDisplayName("Acquisition.TimeOffset")]
        [ResourceDescription("Acquisition.TimeOffset")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(Scope.API.Converter.TimeSpanConverter3))]
        public long TimeOffset
        {
            get
            {
                return this._timeOffset;
            }
            set
            {
                if (_timeOffset != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.TimeOffset <{1}->{2}>", this.Title, value, this._timeOffset), this.Namespace);
                    if (this.OnTimeOffsetValidating(value))
                    {
                        undoCmd.PreValue = this._timeOffset;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeTimeOffsetChanged();
                            this._timeOffset = (long)preVal;
                            this.OnTimeOffsetChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeTimeOffsetChanged();
                            this._timeOffset = (long)setVal;
                            this.OnTimeOffsetChanged();
                        };

                        this.OnBeforeTimeOffsetChanged();
                        this._timeOffset = value;
                        this.OnTimeOffsetChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// A time offset change also needs a successful disconnect.
        /// </summary>
        protected internal virtual bool OnTimeOffsetValidating(long value)
        {
            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (TimeOffsetValidating != null)
            {
                TimeOffsetValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> TimeOffsetValidating;

        protected internal virtual void OnBeforeTimeOffsetChanged()
        {
            RaisePropertyChanging("TimeOffset");
        }

        public event EventHandler TimeOffsetChanged;

        protected internal virtual void OnTimeOffsetChanged()
        {
            if (TimeOffsetChanged != null)
            {
                TimeOffsetChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("TimeOffset", true);

            // should be called at last to update GUI
            OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Size in bytes of one sample; for arrays without forced oversampling it covers all
        /// elements. Type, array and oversampling changes recompute it through GetByteSize, and
        /// Check does so as well.
        /// </summary>
        protected uint _variableSize = 0;

        /// <summary>
        /// Gets the size of the data in Bytes
        /// </summary>
        /// <value>The size of the variable.</value>
        [ResourceCategory("Symbol")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("Acquisition.VariableSize")]
        public uint VariableSize
        {
            get
            {
                return this._variableSize;
            }
            set
            {
                if (_variableSize != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.VariableSize <{1}->{2}>", this.Title, value, this._variableSize), this.Namespace);
                    if (this.OnVariableSizeValidating(value))
                    {
                        undoCmd.PreValue = this._variableSize;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeVariableSizeChanged();
                            this._variableSize = (uint)preVal;
                            this.OnVariableSizeChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeVariableSizeChanged();
                            this._variableSize = (uint)setVal;
                            this.OnVariableSizeChanged();
                        };

                        this.OnBeforeVariableSizeChanged();
                        this._variableSize = value;
                        this.OnVariableSizeChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        protected internal virtual bool OnVariableSizeValidating(uint value)
        {
            // uint.MaxValue is refused. No disconnect is needed to change the size.
            if (value == uint.MaxValue)
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (VariableSizeValidating != null)
            {
                VariableSizeValidating(this, ea);
            }
            return !ea.Cancel;
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler<ValidatingEventArgs> VariableSizeValidating;

        protected internal virtual void OnBeforeVariableSizeChanged()
        {
            RaisePropertyChanging("VariableSize");
        }

        [field: NonSerialized()]
        [Browsable(false)]

        public event EventHandler VariableSizeChanged;

        protected internal virtual void OnVariableSizeChanged()
        {
            if (VariableSizeChanged != null)
            {
                VariableSizeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("VariableSize", true);
        }

        /// <summary>
        /// Describes where and for which time context and range data is read. The database,
        /// IoT-file and MQTT factories change its members in place, which does not pass through the
        /// setter below.
        /// </summary>
        private DataAccessMode _dataAccess = new DataAccessMode();
        [ResourceCategory("Symbol")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [ReadOnly(true)]
        public DataAccessMode DataAccess
        {
            get
            {
                return this._dataAccess;
            }
            set
            {
                if (this._dataAccess != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.DataAccess <{1}->{2}>", this.Title, value, this._dataAccess), this.Namespace);
                    if (this.OnDataAccessValidating(value))
                    {
                        undoCmd.PreValue = this._dataAccess;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeDataAccessChanged();
                            this._dataAccess = (DataAccessMode)preVal;
                            this.OnDataAccessChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeDataAccessChanged();
                            this._dataAccess = (DataAccessMode)setVal;
                            this.OnDataAccessChanged();
                        };

                        if (this._dataAccess != null)
                        {
                            this.OnBeforeDataAccessChanged();
                        }
                        this._dataAccess = value;
                        this.OnDataAccessChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }


        /// <summary>
        /// Replacing the data access description needs no disconnect.
        /// </summary>
        protected internal virtual bool OnDataAccessValidating(DataAccessMode value)
        {

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (DataAccessValidating != null)
            {
                DataAccessValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> DataAccessValidating;

        protected internal virtual void OnBeforeDataAccessChanged()
        {
            RaisePropertyChanging("DataAccess");
        }

        public event EventHandler DataAccessChanged;

        protected internal virtual void OnDataAccessChanged()
        {
            if (DataAccessChanged != null)
            {
                DataAccessChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("DataAccess", true);
        }

        private SaveOption _SaveOption;
        /// <summary>
        /// Gets or sets option to save the captured scope data. The option is for image data only
        /// for all other data types this option will be ignored
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("Acquisition.SaveOption")]
        [ResourceDescription("Acquisition.SaveOption")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(Scope.API.Converter.SaveOptionConverter))]
        public virtual SaveOption SaveOption
        {
            get
            {
                return this._SaveOption;
            }
            set
            {
                if (_SaveOption != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.SaveOption <{1}->{2}>", this.Title, value, this._SaveOption), this.Namespace);
                    if (this.OnSaveOptionValidating(value))
                    {
                        undoCmd.PreValue = this._SaveOption;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeSaveOptionChanged();
                            this._SaveOption = (SaveOption)preVal;
                            this.OnSaveOptionChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeSaveOptionChanged();
                            this._SaveOption = (SaveOption)setVal;
                            this.OnSaveOptionChanged();
                        };

                        this.OnBeforeSaveOptionChanged();
                        this._SaveOption = value;
                        this.OnSaveOptionChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// ExcludeData is allowed only for image types. This check does not disconnect.
        /// </summary>
        protected internal virtual bool OnSaveOptionValidating(SaveOption value)
        {
            if ((value == SaveOption.ExcludeData) && (!DataTypeConverter.IsImage(this.DataType)))
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (SaveOptionValidating != null)
            {
                SaveOptionValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> SaveOptionValidating;

        protected internal virtual void OnBeforeSaveOptionChanged()
        {
            RaisePropertyChanging("SaveOption");
        }

        public event EventHandler SaveOptionChanged;

        /// <summary>
        /// Passes raiseUnsavedChanges as true; the overload below lets derived kinds pass false.
        /// </summary>
        protected internal virtual void OnSaveOptionChanged()
        {
            this.OnSaveOptionChanged(true);
        }

        protected virtual void OnSaveOptionChanged(bool raiseUnsavedChanges)
        {
            this.RaisePropertyChanged("SaveOption", this.SaveOptionChanged, raiseUnsavedChanges);

            // Afterwards the channel description is corrected, so a live channel picks up the new
            // save option.
            var scc = this.scopeClientChannel;
            if (scc != null)
            {
                scc.CorrectDescription(this.Description);
            }
        }

        private CompressionMode _CompressionMode = CompressionMode.NoCompression;
        /// <summary>
        /// Gets or sets option to compress the captured image data.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("Acquisition.CompressionMode")]
        [ResourceDescription("Acquisition.CompressionMode")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [TypeConverter(typeof(CompressionOptionConverter))]
        public virtual CompressionMode CompressionMode
        {
            get
            {
                return this._CompressionMode;
            }
            set
            {
                if (_CompressionMode != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.CompressionMode <{1}->{2}>", this.Title, value, this._CompressionMode), this.Namespace);
                    if (this.OnCompressionModeValidating(value))
                    {
                        undoCmd.PreValue = this._CompressionMode;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeCompressionModeChanged();
                            this._CompressionMode = (CompressionMode)preVal;
                            this.OnCompressionModeChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeCompressionModeChanged();
                            this._CompressionMode = (CompressionMode)setVal;
                            this.OnCompressionModeChanged();
                        };

                        this.OnBeforeCompressionModeChanged();
                        this._CompressionMode = value;
                        this.OnCompressionModeChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Any compression other than NoCompression is refused for non-image types before
        /// TryDisconnect is tried, so such a request never disconnects.
        /// </summary>
        protected internal virtual bool OnCompressionModeValidating(CompressionMode value)
        {
            if ((value != CompressionMode.NoCompression) && (!DataTypeConverter.IsImage(this.DataType)))
            {
                return false;
            }

            if (!TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (CompressionModeValidating != null)
            {
                CompressionModeValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> CompressionModeValidating;

        protected internal virtual void OnBeforeCompressionModeChanged()
        {
            RaisePropertyChanging("CompressionMode");
        }

        public event EventHandler CompressionModeChanged;

        protected internal virtual void OnCompressionModeChanged()
        {
            this.OnCompressionModeChanged(true);
        }

        protected virtual void OnCompressionModeChanged(bool raiseUnsavedChanges)
        {
            this.RaisePropertyChanged("CompressionMode", this.CompressionModeChanged, raiseUnsavedChanges);
        }

        /// <summary>
        /// Unit of the raw values, taken from the export's unit properties or from the data type.
        /// </summary>
        private UnitConfiguration _rawUnit;
        [ResourceCategory("Unit")]
        [ResourceDisplayName("Acquisition.Unit")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public UnitConfiguration RawUnit
        {
            get
            {
                return this._rawUnit;
            }
            set
            {
                if (this._rawUnit != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.RawUnit <{1}->{2}>", this.Title, value, this._rawUnit), this.Namespace);
                    if (this.OnRawUnitValidating(value))
                    {
                        undoCmd.PreValue = this._rawUnit;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeRawUnitChanged();
                            this._rawUnit = (UnitConfiguration)preVal;
                            this.OnRawUnitChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeRawUnitChanged();
                            this._rawUnit = (UnitConfiguration)setVal;
                            this.OnRawUnitChanged();
                        };

                        // As with the other reference-typed settings, PropertyChanging is skipped
                        // when the old value was null, for example on the first assignment in the
                        // constructor.
                        if (this._rawUnit != null)
                        {
                            this.OnBeforeRawUnitChanged();
                        }
                        this._rawUnit = value;
                        this.OnRawUnitChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        protected internal virtual bool OnRawUnitValidating(UnitConfiguration value)
        {
            // A null assignment is replaced by a nested set to a new, empty UnitConfiguration, and
            // the null request is rejected, so validation never stores null.
            if (value == null)
            {
                this.RawUnit = new UnitConfiguration();
                return false;
            }

            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (RawUnitValidating != null)
            {
                RawUnitValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> RawUnitValidating;

        protected internal virtual void OnBeforeRawUnitChanged()
        {
            RaisePropertyChanging("RawUnit");
        }

        public event EventHandler RawUnitChanged;

        protected internal virtual void OnRawUnitChanged()
        {
            if (RawUnitChanged != null)
            {
                RawUnitChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("RawUnit", true);

        }

        /// <summary>
        /// Memory area of the symbol, parsed from the export's Area property and passed to the icon
        /// creator.
        /// </summary>
        private SymbolArea _area = SymbolArea.None;
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("Acquisition.Area")]
        [ResourceDescription("Acquisition.Area")]
        [ReadOnly(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Symbol")]
        public SymbolArea Area
        {
            get
            {
                return this._area;
            }
            set
            {
                if (this._area != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.Area <{1}->{2}>", this.Title, value, this._area), this.Namespace);
                    if (this.OnAreaValidating(value))
                    {
                        undoCmd.PreValue = this._area;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeAreaChanged();
                            this._area = (SymbolArea)preVal;
                            this.OnAreaChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeAreaChanged();
                            this._area = (SymbolArea)setVal;
                            this.OnAreaChanged();
                        };

                        this.OnBeforeAreaChanged();
                        this._area = value;
                        this.OnAreaChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Area changes need no disconnect.
        /// </summary>
        protected internal virtual bool OnAreaValidating(SymbolArea value)
        {
            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (AreaValidating != null)
            {
                AreaValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AreaValidating;

        protected internal virtual void OnBeforeAreaChanged()
        {
            RaisePropertyChanging("Area");
        }

        public event EventHandler AreaChanged;

        protected internal virtual void OnAreaChanged()
        {
            if (AreaChanged != null)
            {
                AreaChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("Area", true);
        }

        /// <summary>
        /// Set from the TcEncoding property; true only when the export says "UTF-8".
        /// </summary>
        private bool _UTF8Encoding = false;

        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [DisplayName("UTF8Encoding")]
        [Description("")]
        [Category("Category.Symbol")]
        public bool UTF8Encoding
        {
            get
            {
                return this._UTF8Encoding;
            }
            set
            {
                if (_UTF8Encoding != value)
                {
                    var undoCmd = new MeasurementCommand(string.Format("{0}.UTF8Encoding <{1}->{2}>", this.Title, value, this._UTF8Encoding), this.Namespace);
                    if (this.OnUTF8EncodingValidating(value))
                    {
                        undoCmd.PreValue = this._UTF8Encoding;
                        undoCmd.SetValue = value;
                        undoCmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeUTF8EncodingChanged();
                            this._UTF8Encoding = (bool)preVal;
                            this.OnUTF8EncodingChanged();
                        };
                        undoCmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeUTF8EncodingChanged();
                            this._UTF8Encoding = (bool)setVal;
                            this.OnUTF8EncodingChanged();
                        };

                        this.OnBeforeUTF8EncodingChanged();
                        this._UTF8Encoding = value;
                        this.OnUTF8EncodingChanged();

                        UndoRedoManager.Instance.Append(undoCmd);
                    }
                }
            }

        }

        /// <summary>
        /// Encoding changes need no disconnect.
        /// </summary>
        protected internal virtual bool OnUTF8EncodingValidating(bool value)
        {
            ValidatingEventArgs ea = new ValidatingEventArgs(value);
            if (UTF8EncodingValidating != null)
            {
                UTF8EncodingValidating(this, ea);
            }
            return !ea.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> UTF8EncodingValidating;

        protected internal virtual void OnBeforeUTF8EncodingChanged()
        {
            RaisePropertyChanging("UTF8Encoding");
        }

        public event EventHandler UTF8EncodingChanged;

        protected internal virtual void OnUTF8EncodingChanged()
        {
            if (UTF8EncodingChanged != null)
            {
                UTF8EncodingChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("UTF8Encoding", true);
        }
        #endregion Properties

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the <see cref="Acquisition" /> class.
        /// </summary>
        public Acquisition()
            : base()
        {
            // Comment, Name and RawUnit go through their setters. The target, enabled and
            // data-access defaults are written to the fields directly, so they skip validation,
            // TryDisconnect and change events.
            this.Comment = string.Empty;

            this._amsNetId = TwinCAT.Ads.AmsNetId.Local;
            this._useLocalServer = true;

            this._enabled = true;
            this._dataAccess = new DataAccessMode();

            this.Suffix = ".svacq";

            this.SortPriority = 10;
            // The default resource name is treated by CheckLoadedNameType as a generated name, not
            // a custom one.
            this.Name = Resource.Acquisition_Acquisition_Acquisition;
            // Starts with an empty unit. It goes through the setter because the field is still
            // null at this point.
            this.RawUnit = new UnitConfiguration();
        }

        /// <summary>
        /// Passes the source to the base container constructor; this body copies nothing itself.
        /// </summary>
        public Acquisition(Acquisition acquisition)
            : base((MeasurementMemberContainerBase)acquisition)
        {
        }

        #endregion Construction and Destruction

        #region Internal

        internal const int MIN_COMPRESSION_IMAGE_SIZE = 800;
        /// <summary>
        /// Key of the cached icon. CreateIcon updates it by reference and OnBeforeIconChanged
        /// releases it.
        /// </summary>
        internal string IconKey = "";
        /// <summary>
        /// True while an acquisition is being read or built (ReadXml, the SVDX factory). It starts
        /// true and is cleared when those finish.
        /// </summary>
        internal bool SuppressRefreshSymbol = true;
        #endregion Internal

        /// <summary>
        /// Validates the configuration, then recomputes VariableSize from type and array settings,
        /// so no stale size is used afterwards.
        /// </summary>
        internal virtual void Check()
        {
            _Check();
            VariableSize = GetByteSize();
        }

        protected virtual void _Check()
        {
            // SampleTime is in 100 ns units, so 2000000000 is 200 s. For example, SampleTime
            // 2500000000 (250 s) throws WrongConfigurationException.
            if (SampleTime > 2000000000u)
            {
                throw new WrongConfigurationException(String.Format("Invalid SampleTime at Acquistion '{0}'. SampleTime is larger then 200 second ({1}s).", Name, SampleTime / 10000000.0));
            }
        }
        #region Methods

        /// <summary>
        /// Copies both handles from another acquisition; a null source is ignored.
        /// </summary>
        internal virtual void CopyHandleInformation(Acquisition acquisition)
        {
            if (acquisition != null)
            {
                this.ServerHandle = acquisition.ServerHandle;
                this.FileHandle = acquisition.FileHandle;
            }
        }

        /// <summary>
        /// Asks the OrderData subscribers for the values between start and end, passing the current
        /// channel. A subscriber stores the result in args.Frame; with no subscriber the returned
        /// frame is whatever the arguments were created with.
        /// </summary>
        public virtual SingleChannelFrame OrderValues(long start, long end)
        {
            OrderDataEventArgs args = new OrderDataEventArgs(start, end, this.scopeClientChannel);

            // raise the event
            this.RaiseOrderData(args);
            return args.Frame;

        }

        /// <summary>
        /// Parses a target-browser export and creates one acquisition per usable symbol. A symbol
        /// is used only when it has a TargetId attribute and a BaseType element and both the target
        /// id and the type name are known. Struct types are expanded into member acquisitions only
        /// when the user answers Yes. Malformed XML throws from XDocument.Parse.
        /// </summary>
        public static List<Acquisition> AcquisitionsFromXml(string xml, bool preferSequence = false)
        {

            List<Acquisition> acquisitions = new List<Acquisition>();

            var xDoc = XDocument.Parse(xml);
            var root = xDoc.Root;

            TargetDefinitionCollection targetDefs;
            // Without a DataTypes element the collection stays empty, so no symbol matches and the
            // result is empty.
            var dataTypeInfos = TypeInfoCollection.Empty;

            if (root != null)
            {
                // Target definitions are read from the same root and looked up by their integer
                // ids.
                targetDefs = new TargetDefinitionCollection(root);

                // When several DataTypes elements exist, each one replaces the previous
                // collection, so only the last one is used.
                foreach (XElement dataTypes in root.Elements("DataTypes"))
                {
                    dataTypeInfos = ParseDataTypes(dataTypes);
                }

                foreach (XElement symbolCollection in root.Elements("Symbols"))
                {
                    foreach (XElement symbol in symbolCollection.Elements("Symbol"))
                    {
                        var targetIdAttr = symbol.Attribute("TargetId");
                        if (targetIdAttr != null)
                        {
                            int targetId;
                            // A non-numeric TargetId becomes 0 and then matches a target with id 0
                            // if one exists.
                            int.TryParse(targetIdAttr.Value, out targetId);

                            var baseTypeName = symbol.Element("BaseType");
                            if (baseTypeName != null)
                            {
                                string dataTypeName = baseTypeName.Value;
                                if (targetDefs.ContainsKey(targetId) &&
                                    dataTypeInfos.ContainsKey(dataTypeName))
                                {
                                    TypeInfo dType;
                                    // Image types keep their own type entry; every other type is
                                    // resolved to its base type with GetBaseType before use.
                                    if (!dataTypeInfos.TryGetValue(dataTypeName, out dType) ||
                                        !DataTypeConverter.IsImage(dType.ScopeType))
                                    {
                                        dType = dataTypeInfos.GetBaseType(dataTypeName, true);
                                    }

                                    // Types with sub types are structs. Whether to expand them is
                                    // asked through the project's question manager under the key
                                    // "StructUseSubSymbols", with No as the default answer.
                                    if (dType.SubTypes.Count > 0)
                                    {

                                        //Ask the user if he wants to import the subsymbols too
                                        var questionaire = QuestionerManager.Instance[typeof(ScopeProject)];
                                        var ans = questionaire.AskQuestion(new YesNoQuestion(
                                            Resource.Message_Acquisition_UseSubSymbolsOfAStruct_Title,
                                            Resource.Message_Acquisition_UseSubSymbolsOfAStruct_Text,
                                            "StructUseSubSymbols",
                                            StandardAnswers.No) ) as StandardAnswer;

                                        // A No, an answer that is not a StandardAnswer, or a
                                        // symbol without a Name element drops the struct symbol
                                        // entirely.
                                        if (ans != null &&
                                            ans.Result == StandardAnswers.Yes &&
                                            symbol.Element("Name") != null)
                                        {
                                            // CreateStruct starts with an empty name suffix and
                                            // offset 0.
                                            acquisitions.AddRange(CreateStruct(symbol, dType, targetDefs[targetId], dataTypeInfos));
                                        }
                                    }
                                    else
                                    {
                                        Acquisition acq;
                                        if (TryCreateAcquisition(
                                            targetDefs[targetId],
                                            symbol,
                                            dType,
                                            out acq,
                                            preferSequence))
                                        {
                                            acquisitions.Add(acq);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Style text is parsed again after all factories have finished, so values from each
            // symbol's TcScope attribute override anything assigned after SetAcquisitionProperties
            // first applied them.
            foreach (var aquisition in acquisitions)
            {
                aquisition.ParseChannelStyleInformation(aquisition.ChannelStyleInformation);
            }

            return acquisitions;
        }

        /// <summary>
        /// Picks the factory from the target's runtime type, checking ADS, OPC UA, MQTT, IoT file,
        /// database, SVDX file and ADS push in that order. An unsupported target yields null and
        /// false.
        /// </summary>
        private static bool TryCreateAcquisition(
            TargetDefinition_InputSource target,
            XElement symbol,
            TypeInfo dType,
            out Acquisition acq,
            bool preferSequence = false)
        {
            var targetADS = target as TargetDefinition_AdsInputSource;
            var targetOPC = target as TargetDefinition_OpcInputSource;
            var targetMQTT = target as TargetDefinition_MqttInputSource;
            var targetFILE = target as TargetDefinition_IotFileInputSource;
            var targetDB = target as TargetDefinition_DbInputSource;
            var targetSvdx = target as TargetDefinition_SVDFileInputSource;
            var targetAdsPush = target as TargetDefinition_AdsPushInputSource;

            if (targetADS != null)
            {
                acq = CreateAdsAcquisition(symbol, targetADS, dType);
            }
            else if (targetOPC != null)
            {
                acq = CreateOpcAcquisition(symbol, targetOPC, dType);
            }
            else if (targetMQTT != null)
            {
                acq = CreateMqttAcquisition(symbol, targetMQTT, dType);
            }
            else if (targetFILE != null)
            {
                acq = CreateIotFileAcquisition(symbol, targetFILE, dType);
            }
            else if (targetDB != null)
            {
                acq = CreateDbAcquisition(symbol, targetDB, dType);
            }
            else if (targetSvdx != null)
            {
                acq = CreateSvdxAcquisition(symbol, targetSvdx, dType);
            }
            else if (targetAdsPush != null)
            {
                acq = CreateAdsPushAcquisition(symbol, targetAdsPush, dType);
            }
            else
            {
                acq = null;
            }

            return acq != null;
        }

        /// <summary>
        /// Gets the full name of the acquisition.
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullName()
        {
            // Derived kinds override this. UpdateName and CreateName generate no name while it
            // returns an empty string.
            return this.Name;
        }


        /// <summary>
        /// Gets the DataSize
        /// </summary>
        /// <param name="recordTime"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        public virtual ulong GetDataSize(long recordTime, uint blockSize)
        {
            // Estimate of the recorded bytes: each block holds blockSize values of VariableSize +
            // 4 bytes plus 8 bytes, each timestamp entry takes VariableSize * 2 + 8 bytes, and
            // 2000 bytes are fixed. Example: VariableSize 4, blockSize 100, SampleTime 10000,
            // recordTime 10000000 give 808, 16 and 10 + 100 = 110 blocks, so 2000 + 808 * 110 + 16
            // * 110 * 2 = 94400.
            ulong dataFileBlockSize = ((ulong)VariableSize + 4) * (ulong)blockSize + 8;
            ulong timestampSize = (ulong)VariableSize * 2 + 8;
            // A blockSize or SampleTime of 0 makes the divisor zero, and the integer division
            // throws DivideByZeroException.
            ulong blockCount = (ulong)(recordTime / (long)(blockSize * SampleTime)) + blockSize;

            return 2000 + dataFileBlockSize * (blockCount) + (timestampSize * (blockCount) * 2);
        }

        /// <summary>
        /// Gets the size of one value of the given data type in bytes.
        /// </summary>
        protected virtual uint GetVariableSizeFromDataType(Scope2DataType DType)
        {
            // Delegates to DataTypeConverter.Size; derived kinds can override it for types whose
            // size is determined differently.
            return (uint)DataTypeConverter.Size(DType);
        }

        /// <summary>
        /// Gets the size of the acquired data in bytes.
        /// </summary>
        public virtual uint GetByteSize()
        {
            // VOID and image types have no fixed element size, so the stored VariableSize is
            // returned unchanged. This is how sizes read from an export survive recomputation.
            if (this.DataType == Scope2DataType.VOID || DataTypeConverter.IsImage(this.DataType))
            {
                return this.VariableSize;
            }

            uint size = GetVariableSizeFromDataType(this.DataType);
            // Only arrays without forced oversampling multiply: a type of size 4 with ArrayLength
            // 10 gives 40, but with ForceOversampling on it stays 4, because each element then
            // counts as a separate sample.
            if (this.ArrayLength > 1 && !this.ForceOversampling)
            {
                size *= (uint)this.ArrayLength;
            }
            return size;
        }
        #endregion Methods

        #region Name

        /// <summary>
        /// Grid-facing alias of Name with NameConverter. Name itself is hidden by
        /// UpdatePropertyAttributes, and this alias is read-only while LockedSettings is set.
        /// </summary>
        [Category("Common")]
        [DisplayName("Name")]
        [TypeConverter(typeof(NameConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [XmlIgnore]
        public string AcquisitionName
        {
            get { return Name; }
            set { Name = value; }
        }

        #endregion Name

        #region Icon
        protected override void CreateIcon()
        {
            // Arrays without forced oversampling get the array icon even at ArrayLength 1 (the
            // test is ArrayLength > 0); everything else gets the primitive icon. The creator
            // updates IconKey by reference.
            Icon = AcquisitionIconCreator.Instance.GetIcon(
                !ForceOversampling && ArrayLength > 0 ? TwinCAT.TargetBrowser.Definition.DataTypeCategory.Array : TwinCAT.TargetBrowser.Definition.DataTypeCategory.Primitive,
                DataType,
                Area,
                Enabled,
                ref IconKey,
                false);
        }

        protected override void OnBeforeIconChanged()
        {
            // Releases the reference to the old icon key before the base class replaces the icon.
            AcquisitionIconCreator.Instance.RemoveRef(IconKey);
            base.OnBeforeIconChanged();
        }
        #endregion Icon

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            // Only Acquisition sources copy these settings; other member types get just the base
            // copy.
            if (org is Acquisition)
            {
                Acquisition acq = org as Acquisition;

                // The copy order matters. DataType and ArrayLength trigger handlers that overwrite
                // VariableSize, Oversample, SaveOption and compression. Oversample is copied after
                // ArrayLength, and SaveOption and CompressionMode are copied last so their values
                // survive.
                this.UseLocalServer = acq.UseLocalServer;
                // VariableSize is copied before DataType; for non-image types the DataType handler
                // recomputes it right afterwards.
                this.VariableSize = acq.VariableSize;
                this.DataType = acq.DataType;
                this.ServerHandle = acq.ServerHandle;
                this.BaseSampleTime = acq.BaseSampleTime;
                this.ArrayLength = acq.ArrayLength;
                this.Oversample = acq.Oversample;
                this.Enabled = acq.Enabled;
                this.UseTaskSampleTime = acq.UseTaskSampleTime;
                this.ForceOversampling = acq.ForceOversampling;
                this.TimeOffset = acq.TimeOffset;
                // DataAccess is cloned so the copy does not share the original's mode object; a
                // null source yields null.
                this.DataAccess = acq.DataAccess?.Clone() as DataAccessMode;
                this.IsHistorical = acq.IsHistorical;
                this.Area = acq.Area;
                this.AmsNetId = acq.AmsNetId;
                this.FileHandle = acq.FileHandle;
                // Copying the style text re-parses it, which may set Name, Enabled or other
                // properties again after they were copied above.
                this.ChannelStyleInformation = acq.ChannelStyleInformation;
                this.UTF8Encoding = acq.UTF8Encoding;
                this.ContextMask = acq.ContextMask;
                // RawUnit is duplicated with Copy, or replaced by an empty unit when the source
                // has none, so the copy never stores null.
                if (acq.RawUnit != null)
                {
                    this.RawUnit = acq.RawUnit.Copy();
                }
                else
                {
                    this.RawUnit = new UnitConfiguration();
                }
                this.SaveOption = acq.SaveOption;
                this.CompressionMode = acq.CompressionMode;
            }
        }
        
        /// <summary>    
        /// Checks whether the values of two acquisitions are the same.
        /// </summary>
        public virtual bool HasSameTarget(Acquisition Acquisition)
        {
            try
            {
                // Compares the target, type, size, sampling, array, offset, data access, file
                // handle and unit settings; Name, Area, AmsNetId, SaveOption and CompressionMode
                // are not compared. A null argument, a null DataAccess or RawUnit on this side, or
                // any other exception gives false.
                return (this.UseLocalServer == Acquisition.UseLocalServer) &&
                        (this.VariableSize == Acquisition.VariableSize) &&
                        (this.DataType == Acquisition.DataType) &&
                        (this.ServerHandle == Acquisition.ServerHandle) &&
                        (this.SampleTime == Acquisition.SampleTime) &&
                        (this.Oversample == Acquisition.Oversample) && 
                        (this.Enabled == Acquisition.Enabled) &&
                        (this.UseTaskSampleTime == Acquisition.UseTaskSampleTime) &&
                        (this.ForceOversampling == Acquisition.ForceOversampling) &&
                        (this.IsArray == Acquisition.IsArray) &&
                        (this.ArrayLength == Acquisition.ArrayLength) &&
                        (this.TimeOffset == Acquisition.TimeOffset) &&
                        (this.DataAccess.Equals(Acquisition.DataAccess))&&
                        (this.FileHandle == Acquisition.FileHandle) &&
                        (this.RawUnit.Equals(Acquisition.RawUnit));
            }
            catch(Exception)
            {
                return false;
            }
        }
        
        public override int GetHashCode()
        {
            return 0;
        }

        #region ProjectStateChange and XML persistanz

        protected override void OnProjectStateChanged()
        {
            // When an enabled acquisition enters the Record state, it takes over the file handle
            // of its current channel, if one is set.
            if (this.Enabled)
            {
                if (this.ScopeState == ScopeViewState.Record)
                {
                    var scc = this.ScopeClientChannel;
                    if (scc != null)
                    {
                        this.FileHandle = scc.FileHandle;
                    }
                }
            }
            // Attributes are refreshed on every state change because several read-only flags
            // depend on whether the state allows disconnecting.
            OnPropertyAttributesChanged();
            base.OnProjectStateChanged();
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // Color, size and the raw Name are hidden; the name is edited through AcquisitionName
            // instead. VariableSize is made visible again further down.
            SetBrowsable(false,
                nameof(DisplayColor),
                nameof(VariableSize),
                nameof(Name));

            // SampleTime is editable only when it is not taken from the task and the acquisition
            // can be disconnected.
            SetReadOnly(
                UseTaskSampleTime ||
                !InteractionHelper.IsDisconnectableState(this),
                nameof(SampleTime));

            // UseTaskSampleTime locks whenever the current scope state cannot be disconnected.
            SetReadOnly(
                this.ScopeState.IsDisconnectable() == false,
                nameof(UseTaskSampleTime));

            SetBrowsable(true,
                nameof(Comment));

            // Images show SampleTime as frames per second with a matching converter; other types
            // show it as a time in milliseconds.
            if (DataTypeConverter.IsImage(DataType))
            {
                SetDisplayName("Acquisition.FPS", nameof(SampleTime));
                SetConverter(typeof(SampleTimeFPSConverter), nameof(SampleTime));
            }
            else
            {
                SetDisplayName("AcquisitionOptions.SampleTime[ms]", nameof(SampleTime));
                SetConverter(typeof(TimeSpanConverter4), nameof(SampleTime));
            }

            SetDisplayName("Acquisition.SymbolComment", nameof(Comment));

            // Oversample is visible only while forced oversampling is on.
            SetBrowsable(ForceOversampling, nameof(Oversample));
            // The core settings lock while LockedSettings is set or the acquisition cannot be
            // disconnected. DataType gets its read-only flag again twice below, so the order of
            // these calls matters when editing this method.
            SetReadOnly(LockedSettings || !InteractionHelper.IsDisconnectableState(this),
                nameof(DataType),
                nameof(ServerHandle),
                nameof(Oversample),
                nameof(Enabled),
                nameof(ForceOversampling),
                nameof(ArrayLength),
                nameof(TimeOffset),
                nameof(UseLocalServer)
            );

            // The TimeOffset display name switches format with the value: up to 3000000000 the
            // seconds format, below 864000000000 hh:mm:ss.fff, and above that a format with days.
            if (this.TimeOffset <= 3000000000)
                SetDisplayName("Acquisition.TimeOffset[$SUFFIX$][s]", nameof(TimeOffset));
            else if (this.TimeOffset < 864000000000)
                SetDisplayName("Acquisition.TimeOffset[$SUFFIX$][hh:mm:ss.fff]", nameof(TimeOffset));
            else
                SetDisplayName("Acquisition.TimeOffset[$SUFFIX$][dd.hh:mm:ss.fff]", nameof(TimeOffset));

            SetReadOnly(!DataTypeConverter.IsImage(DataType), nameof(DataType));
            // Image types hide the array, oversampling and unit settings; non-image types hide the
            // save and compression options below.
            SetBrowsable(!DataTypeConverter.IsImage(DataType),
                nameof(ForceOversampling),
                nameof(ArrayLength),
                nameof(IsArray),
                nameof(UseTaskSampleTime),
                nameof(RawUnit));

            // VariableSize, DataType and SampleTime are shown again after the earlier calls.
            SetBrowsable(true, nameof(VariableSize), nameof(DataType), nameof(SampleTime));
            SetReadOnly(DataTypeConverter.IsImage(DataType), nameof(DataType));
            SetBrowsable(DataTypeConverter.IsImage(DataType),
                nameof(SaveOption),
                nameof(CompressionMode));
            // The compression mode cannot be changed while recording.
            SetReadOnly(ScopeState.Equals(ScopeViewState.Record), nameof(CompressionMode));

            SetReadOnly(LockedSettings, nameof(AcquisitionName));
        }

        public override MenuCommand[] GetCommands()
        {
            // Adds this acquisition's context-menu commands to the base list. SwitchEnabeld
            // expects a bool argument and is enabled only when the scope state allows
            // disconnecting; AddTemplateComment receives its argument as template text, or null
            // when it is not a string.
            return new List<MenuCommand>(base.GetCommands())
            {
                new MenuCommand(
                    "SwitchEnabeld",
                    o => { this.Enabled = (bool) o; },
                    this.ScopeState.IsDisconnectable(),
                    isChecked: this.Enabled),
                new MenuCommand(
                    "ApplyFullSymbolName",
                    o =>  { },
                    enabled: true,
                    visible: true,
                    isChecked: false
                    ),
                new MenuCommand(
                    "AddComment",
                    o => { AddComment(); }),
                new MenuCommand(
                    "AddTemplateComment",
                    o => { AddTemplateComment(o as string); })
            }.ToArray();
        }

        protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
        {
            // SampleTime depends on Oversample, which may not have been read yet, so a stored
            // SampleTime is read into BaseSampleTime as the raw value.
            if (pInfo.Name.Equals("SampleTime"))
            {
                pInfo = GetType().GetProperty("BaseSampleTime");
            }

            base.ReadXmlProperty(reader, pInfo, name);
        }

        /// <summary>
        /// Keeps SuppressRefreshSymbol set for the duration of the read and clears it in finally,
        /// so it is cleared even when reading throws.
        /// </summary>
        public override void ReadXml(System.Xml.XmlReader reader)
        {
            try
            {
                SuppressRefreshSymbol = true;
                base.ReadXml(reader);
            }
            finally
            {
                SuppressRefreshSymbol = false;
            }
        }
        /// <summary>
        /// A newly attached SavedExternalInformation is watched for file-path changes, and the
        /// channel description is corrected right away if a channel is set.
        /// </summary>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);

            SavedExternalInformation sei = Added as SavedExternalInformation;
            if (null != sei)
            {
                sei.ExternalFilePathChanged += Sei_ExternalFilePathChanged;
                var scc = this.scopeClientChannel;
                if (scc != null)
                {
                    scc.CorrectDescription(this.Description);
                }
            }
        }
        /// <summary>
        /// Detaches the handler, so a removed member no longer triggers description updates, and
        /// corrects the description once more.
        /// </summary>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);

            SavedExternalInformation sei = Removed as SavedExternalInformation;
            if (null != sei)
            {
                sei.ExternalFilePathChanged -= Sei_ExternalFilePathChanged;
                var scc = this.scopeClientChannel;
                if (scc != null)
                {
                    scc.CorrectDescription(this.Description);
                }
            }
        }
        /// <summary>
        /// Keeps at most one ImageSize and one SavedExternalInformation child by removing the
        /// existing one before adding the new one. Only those two types, Comment, CommentGroup and
        /// NameRelationInfo are accepted; anything else throws WrongChildTypeException.
        /// </summary>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            if (add is ImageSize)
            {
                // The x != add filter keeps the member being added from removing itself if it is
                // already listed.
                ImageSize other = this.SubMember.OfType<ImageSize>().FirstOrDefault(x => x != add);
                if (other != null)
                {
                    this.RemoveMember(other);
                }
            }
            else if (add is SavedExternalInformation)
            {
                SavedExternalInformation other = this.SubMember.OfType<SavedExternalInformation>().FirstOrDefault(x => x != add);
                if (other != null)
                {
                    this.RemoveMember(other);
                }
            }
            else if (!(add is Comment) &&
                        !(add is CommentGroup) &&
                        !(add is NameRelationInfo))
            {
                throw new WrongChildTypeException(this, add);
            }

            base._AddMember(add);
        }
        #endregion

        /// <summary>
        /// Projects saved before _MinSetNameVersion have no name relation child, so one is created
        /// while they are loaded.
        /// </summary>
        protected override void UpdateVersion(Version currentVersion, Version actualVersion)
        {
            base.UpdateVersion(currentVersion, actualVersion);

            if (currentVersion < ScopeProject._MinSetNameVersion)
            {
                CreateNameRelationInfo();
            }
        }

        #region Name

        /// <summary>
        /// A manual rename to anything other than the generated name switches the relation to
        /// Custom, so later full-name or detail-level changes no longer overwrite it. Renames
        /// during clone or XML read are exempt.
        /// </summary>
        protected override void OnNameChanged()
        {
            base.OnNameChanged();

            if (!OnCloneOrReadXML &&
                NameRelationInfo != null &&
                NameRelationInfo.UsedNameType != NameType.Custom &&
                !NameRelationInfo.nameIsExpected(Name, CreateName()))
            {
                NameRelationInfo.UsedNameType = NameType.Custom;
            }
        }

        protected override void OnMemberAdded(MeasurementMemberBase Added)
        {
            base.OnMemberAdded(Added);

            var nri = Added as NameRelationInfo;
            if (nri != null)
            {
                NameRelationInfoAdded(nri);
            }
        }

        protected override void OnMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnMemberRemoved(Removed);

            var nri = Removed as NameRelationInfo;
            if (nri != null)
            {
                NameRelationInfoRemoved(nri);
            }
        }

        #region NameRelationInfo

        protected NameRelationInfo NameRelationInfo
        {
            get
            {
                // First NameRelationInfo child, or null when none is attached.
                return this.FirstOrDefault<NameRelationInfo>();
            }
        }

        /// <summary>
        /// Chooses the naming mode for a loaded acquisition: the default resource name or the
        /// generated detail-level name means DetailLevel, and any other name means Custom.
        /// </summary>
        protected virtual NameType CheckLoadedNameType(NameRelationInfo nameRelationInfo)
        {
            if (NameRelationInfo.nameIsExpected(this.Name, Resource.Acquisition_Acquisition_Acquisition))
            {
                return NameType.DetailLevel;
            }
            else if(!NameRelationInfo.nameIsExpected(this.Name, nameRelationInfo.GetGeneratedAcquisitionName(this, NameType.DetailLevel)))
            {
                return NameType.Custom;
            }
            return NameType.DetailLevel;
        }

        /// <summary>
        /// Regenerates Name only in DetailLevel mode, outside clone or XML read, and only when
        /// GetFullName is non-empty.
        /// </summary>
        protected void UpdateName()
        {
            if (!OnCloneOrReadXML &&
                NameRelationInfo != null &&
                NameRelationInfo.UsedNameType == NameType.DetailLevel &&
                !string.IsNullOrEmpty(this.GetFullName()))
            {
                this.Name = CreateName();
            }
        }

        /// <summary>
        /// Creates a new acquisition name with the name type of the assigned name relation info.
        /// </summary>
        /// <returns></returns>
        protected string CreateName()
        {
            return CreateName(NameRelationInfo);
        }

        /// <summary>
        /// Creates a new acquisition name with the given name relation info.
        /// </summary>
        /// <param name="nameRelationInfo"></param>
        /// <returns></returns>
        public virtual string CreateName(NameRelationInfo nameRelationInfo)
        {
            // Always asks for the DetailLevel form, even when the relation is set to another
            // non-custom type. Custom mode, a missing relation or an empty full name yields an
            // empty string.
            if (nameRelationInfo != null &&
                nameRelationInfo.UsedNameType != NameType.Custom &&
                !string.IsNullOrEmpty(this.GetFullName()))
            {
                return nameRelationInfo.GetGeneratedAcquisitionName(this, NameType.DetailLevel);
            }
            return string.Empty;
        }

        /// <summary>
        /// Subscribes to the relation's events, turns the Acquisition name type into DetailLevel,
        /// and applies the generated name immediately.
        /// </summary>
        private void NameRelationInfoAdded(NameRelationInfo nameRelationInfo)
        {
            if (nameRelationInfo != null)
            {
                nameRelationInfo.UsedNameTypeChanged += NameRelationInfo_UsedNameTypeChanged;
                nameRelationInfo.DetailLevelChanged += NameRelationInfo_DetailLevelChanged;
                nameRelationInfo.UsedNameTypeValidating += NameRelationInfo_UsedNameTypeValidating;

                // Acquisition is not an allowed name type here; it becomes DetailLevel when the
                // relation is attached.
                if (nameRelationInfo.UsedNameType == NameType.Acquisition)
                {
                    nameRelationInfo.UsedNameType = NameType.DetailLevel;
                }

                UpdateName();
            }
        }

        /// <summary>
        /// Unsubscribes the same three handlers, so a detached relation no longer renames this
        /// acquisition.
        /// </summary>
        private void NameRelationInfoRemoved(NameRelationInfo nameRelationInfo)
        {
            if (nameRelationInfo != null)
            {
                nameRelationInfo.UsedNameTypeChanged -= NameRelationInfo_UsedNameTypeChanged;
                nameRelationInfo.DetailLevelChanged -= NameRelationInfo_DetailLevelChanged;
                nameRelationInfo.UsedNameTypeValidating -= NameRelationInfo_UsedNameTypeValidating;
            }
        }

        /// <summary>
        /// Cancels any switch of the relation to the Acquisition name type. Together with the
        /// conversion on attach, that type is never used while the relation is attached.
        /// </summary>
        private void NameRelationInfo_UsedNameTypeValidating(object sender, ValidatingEventArgs e)
        {
            if (e.Value is NameType)
            {
                NameType nType = (NameType)e.Value;

                if (nType == NameType.Acquisition)
                {
                    e.Cancel = true;
                }
            }
        }

        private void NameRelationInfo_UsedNameTypeChanged(object sender, EventArgs e)
        {
            var nameRelationInfo = sender as NameRelationInfo;

            // Leaving Custom mode, or switching between generated modes, regenerates the name
            // unless XML is being read.
            if (nameRelationInfo != null && nameRelationInfo.UsedNameType != NameType.Custom && !onReadXML)
            {
                UpdateName();
            }
        }

        private void NameRelationInfo_DetailLevelChanged(object sender, EventArgs e)
        {
            var nameRelationInfo = sender as NameRelationInfo;

            // Detail-level changes matter only in DetailLevel mode; other modes keep their name.
            if (nameRelationInfo != null && nameRelationInfo.UsedNameType == NameType.DetailLevel)
            {
                UpdateName();
            }
        }

        /// <summary>
        /// The name type is decided from the current name before the relation is attached. The
        /// detail level comes from the user settings except during clone or XML read.
        /// </summary>
        internal void CreateNameRelationInfo()
        {
            NameRelationInfo nri = new NameRelationInfo();

            nri.UsedNameType = CheckLoadedNameType(nri);

            if (!this.OnCloneOrReadXML)
            {
                nri.SetDetailLevel(ScopeUserSettings.Instance.GeneralOptionsMember.NameDetailLevel);
            }

            // Once added, this child is the one the NameRelationInfo property returns to
            // UpdateName and CreateName.
            AddMember(nri);
        }
        #endregion
        #endregion
    }
}
