/*
 * Models a scope data channel that reads one value from a TwinCAT target over ADS, addressed
 * either by symbol name or by raw index group and index offset. The address properties share one
 * pattern: validate (which first requires TryDisconnect to succeed), raise changing and changed
 * notifications around the field write, then record an undo/redo command. Changes to the symbol
 * name, target port, net id and oversampling settings call RefreshSymbolInfo, which queries the
 * target through AdsCommunicationPool and copies data type, addresses, context mask, array length
 * and sample time back onto the object. SuppressRefreshSymbol is raised during construction and
 * copying so those setters do not reach the target mid-initialisation. Description turns the
 * resulting settings into a ChannelDescription.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Scope2.Communications;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;
    using static TwinCAT.Measurement.Scope.API.AdsCommunicationPoolTarget;
 
 
    /// <summary> 
    /// Represents a symbol ADS acquisition. 
    /// </summary> 
    public class AdsAcquisition : Acquisition
    {
        /// <summary>
        /// Backing fields for the undoable properties below; the undo and redo delegates and
        /// Description read or write these directly, bypassing validation and TryDisconnect.
        /// </summary>
        private uint _indexGroup;
        private uint _indexOffset;
        private string _symbolName;
        private bool _SymbolBased;
        private int _targetPort;
 
        /// <summary> 
        /// Initializes a new instance of the <see cref="AdsAcquisition" /> class. 
        /// </summary> 
        public AdsAcquisition() : base()
        {

            // Raised first so that property assignments below whose changed handlers end in
            // RefreshSymbolInfo (SymbolName, TargetPort) do not query the target while the object
            // is half built; it is cleared again at the end of the constructor.
            SuppressRefreshSymbol = true;
            DataAccess.Source = DataAccessMode.SourceType.TwinCAT;  // Only symbol without values 
            DataAccess.Protocoll = DataAccessMode.ProtocollType.ADS;
            // Scope 2 opens specified ADS port and runs scope as TIME_MOD 
            DataAccess.Format = DataAccessMode.FormatType.TcBinary;
 
            // Initial values  
            ContextMask = -1;        // Use task context no for sample time calculation 
            // The ContextMask of -1 set above keeps Description from enabling task context, which
            // it does only for values above zero. BaseSampleTime uses the unit that
            // RefreshSymbolInfo divides by 10000 to print milliseconds, so 100000 / 10000 = 10 ms.
            BaseSampleTime = 100000;        // Set initialy to 10 ms 
            UseTaskSampleTime = true;
            SymbolBased = true;
            TargetPort = 851;
            // The backing field starts as null, so this first assignment skips the changing
            // notification (the setter raises it only for a non-null old value) but still raises
            // the changed events.
            SymbolName = string.Empty;
 
            Suffix = ".svacq"; // Suffix for project base serialization 
 
            // if user settings should be used this overrides symbolname, indexgroup and indexoffset
            if ( ScopeProjectBase.UseUserSettings) 
            { 
                // Copies the ADS address fields from the user settings instance through the normal
                // setters; _SetCopy itself raises and then clears SuppressRefreshSymbol, so the
                // flag is already false when it returns.
                this._SetCopy(ScopeUserSettings.Instance.AdsAcquisition); 
            } 
 
            IsFileBased = false;
            FilePath = string.Empty;
            // From here on, edits to SymbolName, TargetPort and the oversampling settings query
            // the target again.
            SuppressRefreshSymbol = false;
        }
 
        /// <summary> 
        /// Initializes a new instance of the <see cref="AdsAcquisition" /> class. 
        /// </summary> 
        /// <param name="adsAcq">The adsAcq.</param> 
        public AdsAcquisition(AdsAcquisition adsAcq) : base(adsAcq)
        {
        }
        /// <summary> 
        /// Initializes a new instance of the <see cref="AdsAcquisition" /> class. 
        /// </summary> 
        /// <param name="symbolInfo">The symbol info.</param> 
        public AdsAcquisition(SymbolAcquisitionInfo symbolInfo) : this()
        {
            // this() has already applied defaults and user settings, so everything assigned here
            // overrides them. Because refresh is re-enabled, the TargetPort and SymbolName
            // assignments each run RefreshSymbolInfo, which, when the target is reachable, can
            // overwrite DataType, IndexGroup, IndexOffset, ContextMask and ArrayLength; the
            // ArrayLength and ContextMask assignments that follow the SymbolName line therefore
            // win.
            this.SymbolBased = symbolInfo.IsSymbolBased;
            this.AmsNetId = new AmsNetId(symbolInfo.NetId);
            this.TargetPort = symbolInfo.Port;
            this.IndexGroup = (uint)symbolInfo.IndexGroup;
            this.IndexOffset = (uint)symbolInfo.IndexOffset;
            DataType = symbolInfo.Scope2Datatype;
            UseTaskSampleTime = true;
            this.SymbolName = symbolInfo.Name;
            this.ArrayLength = symbolInfo.ArrayLength;
            this.ContextMask = symbolInfo.ContextMask;
            // ConnectType takes precedence over IsSymbolBased for the ST and Offsets cases; any
            // other value keeps the flag assigned above.
            switch (symbolInfo.ConnectType)
            {
                case ConnectionType.ST:
                    this.SymbolBased = true;
                    break;
                case ConnectionType.Offsets:
                    this.SymbolBased = false;
                    break;
                default:
                    break;
            }
            // Arrays switch to an explicit base sample time. Turning UseTaskSampleTime off does
            // not refresh (OnUseTaskSampleTimeChanged refreshes only when it becomes true), so
            // this value stays until a later refresh aligns it to a multiple of the task sample
            // time.
            if (ArrayLength > 0)
            {
                UseTaskSampleTime = false;
                BaseSampleTime = 1000000;       // we should set sampletime to best soft time, for example 10ms, 
            }
        }
 
        /// <summary> 
        /// Gets the ams address object. 
        /// </summary> 
        /// <value>The ams address.</value> 
        internal AmsAddress AmsAddress
        {
            // Built anew on each read from the base net id field and the current port, so a
            // changed TargetPort is reflected immediately.
            get { return new AmsAddress(_amsNetId, _targetPort); }
        }
 
        /// <summary> 
        /// Gets the description that describes the data acquisition. 
        /// </summary> 
        /// <value>The description.</value> 
        public override ChannelDescription Description
        {
            get
            {
                // A packed bit array needs one byte per 8 oversampled bits, rounded up: Oversample
                // 10 gives 10 / 8 = 1 plus 1 for the remainder 2, so 2 bytes.
                if (this.DataType == Scope2DataType.BIT_ARRAY_8)
                {
                    _variableSize = Oversample / 8;
                    if (Oversample % 8 > 0)
                    {
                        _variableSize += 1;
                    }
                }
                ChannelDescription description = null;
                // Only the TwinCAT data source is supported; any other source throws before a
                // description exists, with the DataAccess value in the message.
                if (DataAccess.Source == DataAccessMode.SourceType.TwinCAT)
                {
                    // Three shapes: symbol name with forced oversampling, symbol name without it,
                    // and raw index group/offset, where the symbol-based argument is passed as
                    // false.
                    if (SymbolBased)
                    {
                        if (ForceOversampling)
                        {
                            description = new ChannelDescription(_targetPort, DataType, _variableSize, FileHandle, UseTaskSampleTime,
                                _symbolName, ForceOversampling, Oversample, ForceOversampling && IsArray, _SymbolBased, IsArray, DataAccess, TimeOffset,
                                ArrayLength, UTF8Encoding);
                        }
                        else
                        {
                            description = new ChannelDescription(_targetPort, DataType, _variableSize, FileHandle, UseTaskSampleTime, _symbolName, IsArray, DataAccess, TimeOffset, ArrayLength, UTF8Encoding);
                        }
                    }
                    else
                    {
                        description = new ChannelDescription(
                            _targetPort, DataType, _indexGroup, _indexOffset, _variableSize, FileHandle, UseTaskSampleTime,
                            ForceOversampling, Oversample, ForceOversampling && IsArray, false, IsArray, DataAccess, TimeOffset, ArrayLength, UTF8Encoding);
                    }
                    // Zero and negative masks, such as the constructor default -1, leave the
                    // description without task context.
                    if (ContextMask > 0)
                    {
                        description.UseTaskContext = true;
                        description.ContextMask = ContextMask;
                    }
                }
                else
                {
                    throw new Exception(string.Format(Resource.AdsAcquisition_Description_DataAccessmode___0___not_supported_, DataAccess));
                }
 
                // Applied to every shape chosen above.
                description.SaveOption = SaveOption;
                description.CompressionMode = this.CompressionMode;
 
                // Only the first SavedExternalInformation sub member is used; without one the
                // external path stays unset.
                var externalInformation = SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                if (externalInformation != null)
                {
                    description.ExternalFilePath = externalInformation.ExternalFilePath;
                }
 
                return description;
            }
        }
 
        /// <summary>
        /// Gets a value indicating whether change adquisition content.
        /// </summary>
        /// <value>
        /// <c>true</c> if [change adquisition relevant content]; otherwise, <c>false</c>.
        /// </value>
        protected override bool ChangeAcquisitionContent
        {
            get
            {
                // Every change to this acquisition counts as content-relevant.
                return true;
            }
        }
 
        #region IndexGroup (IndexGroup)
        /// <summary>Gets or sets the index group.</summary> 
        /// <value>The index group.</value> 
 
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategoryAttribute("Category.SymbolADS")]
        [ResourceDisplayNameAttribute("AdsAcquisition.IndexGroup")]
        [ResourceDescriptionAttribute("AdsAcquisition.IndexGroup")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [Visible(true)]
        [TypeConverter(typeof(HexConverter))]
        public uint IndexGroup
        {
            get { return this._indexGroup; }
            set
            {
                // Assigning the current value returns at once, with no validation, notification or
                // undo entry.
                if (_indexGroup != value)
                {
                    // The command is built before validation and simply dropped if validation
                    // fails. Its text lists the new value first, then the previous one.
                    var cmd = new MeasurementCommand(string.Format("{0}.IndexGroup <{1}->{2}>", Title, value, this._indexGroup), Namespace);
 
                    // A rejected value leaves the field unchanged without any error or message.
                    if (this.OnIndexGroupValidating(value))
                    {
                        cmd.PreValue = this._indexGroup;
                        cmd.SetValue = value;
 
                        // Undo and redo replay the same changing/changed sequence as a direct set,
                        // so the generated name and listeners stay consistent, but they skip
                        // validation and TryDisconnect.
                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeIndexGroupChanged();
                            this._indexGroup = (uint)preVal;
                            this.OnIndexGroupChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeIndexGroupChanged();
                            this._indexGroup = (uint)setVal;
                            this.OnIndexGroupChanged();
                        };
 
                        // The command is appended only after the field is written and all changed
                        // handlers have run, so a handler that throws leaves no undo entry.
                        this.OnBeforeIndexGroupChanged();
                        this._indexGroup = value;
                        this.OnIndexGroupChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

/// <summary>Is triggered at validating new IndexGroup value.</summary> 
/// <param name="value">The value.</param> 
[System.Diagnostics.Contracts.Pure()]
protected internal virtual bool OnIndexGroupValidating(uint value)
{
    // Edits require TryDisconnect to succeed; if it fails, the value is rejected before any other
    // check.
    if (!this.TryDisconnect())
    {
        return false;
    }
    else
    {
        // uint.MaxValue is refused outright, before subscribers see it.
        if (value == uint.MaxValue)
        {
            return false;
        }
        // Subscribers to IndexGroupValidating can veto the value by setting Cancel.
        var validValue = new ValidatingEventArgs(value);
        this.IndexGroupValidating?.Invoke(this, validValue);
        return !validValue.Cancel;
    }
}

/// <summary>Event IndexGroupValidating occurs on validating IndexGroup value.</summary> 
public event EventHandler<ValidatingEventArgs> IndexGroupValidating;

/// <summary>Is triggered before changing IndexGroup value.</summary> 
protected internal virtual void OnBeforeIndexGroupChanged()
{
    RaisePropertyChanging(nameof(IndexGroup));
}

/// <summary>Occurs on changed IndexGroup value.</summary> 
public event EventHandler IndexGroupChanged;

/// <summary>Is triggered at changed IndexGroup value.</summary> 
protected internal virtual void OnIndexGroupChanged()
{
    // UpdateName runs first so the generated "IdxGrp ... IdxOff" name already reflects the new
    // group when listeners are told.
    this.UpdateName();
    this.IndexGroupChanged?.Invoke(this, EventArgs.Empty);
    this.RaisePropertyChanged(nameof(IndexGroup), true);
}
        #endregion IndexGroup

        #region IndexOffset (IndexOffset)
        /// <summary>Gets or sets the index offset.</summary> 
        /// <value>The index offset.</value> 
 
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategoryAttribute("Category.SymbolADS")]
        [ResourceDisplayNameAttribute("AdsAcquisition.IndexOffset")]
        [ResourceDescriptionAttribute("AdsAcquisition.IndexOffset")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [Visible(true)]
        [TypeConverter(typeof(HexConverter))]
        public uint IndexOffset
        {
            get { return this._indexOffset; }
            set
            {
                if (_indexOffset != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.IndexOffset <{1}->{2}>", Title, value, this._indexOffset), Namespace);

                    // Follows the IndexGroup pattern: a rejected value is a silent no-op, and the
                    // undo entry is appended after the change handlers run.
                    if (this.OnIndexOffsetValidating(value))
                    {
                        cmd.PreValue = this._indexOffset;
                        cmd.SetValue = value;

                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeIndexOffsetChanged();
                            this._indexOffset = (uint)preVal;
                            this.OnIndexOffsetChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeIndexOffsetChanged();
                            this._indexOffset = (uint)setVal;
                            this.OnIndexOffsetChanged();
                        };

                        this.OnBeforeIndexOffsetChanged();
                        this._indexOffset = value;
                        this.OnIndexOffsetChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

/// <summary>Is triggered at validating new IndexOffset value.</summary> 
/// <param name="value">The value.</param> 
[System.Diagnostics.Contracts.Pure()]
protected internal virtual bool OnIndexOffsetValidating(uint value)
{
    if (!this.TryDisconnect())
    {
        return false;
    }
    else
    {
        // As for IndexGroup, uint.MaxValue is refused before subscribers are asked.
        if (value == uint.MaxValue)
        {
            return false;
        }
        var validValue = new ValidatingEventArgs(value);
        this.IndexOffsetValidating?.Invoke(this, validValue);
        return !validValue.Cancel;
    }
}

/// <summary>Event IndexOffsetValidating occurs on validating IndexOffset value.</summary> 
public event EventHandler<ValidatingEventArgs> IndexOffsetValidating;

/// <summary>Is triggered before changing IndexOffset value.</summary> 
protected internal virtual void OnBeforeIndexOffsetChanged()
{
    RaisePropertyChanging(nameof(IndexOffset));
}

/// <summary>Occurs on changed IndexOffset value.</summary> 
public event EventHandler IndexOffsetChanged;

/// <summary>Is triggered at changed IndexOffset value.</summary> 
protected internal virtual void OnIndexOffsetChanged()
{
    // Keeps the generated hex name in step with the new offset.
    this.UpdateName();
    this.IndexOffsetChanged?.Invoke(this, EventArgs.Empty);
    this.RaisePropertyChanged(nameof(IndexOffset), true);
}
        #endregion IndexOffset

        #region SymbolName (Displayname)
        /// <summary>Gets or sets the display name.</summary> 
        /// <value>The display name.</value> 
 
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategoryAttribute("Category.SymbolADS")]
        [ResourceDisplayNameAttribute("AdsAcquisition.DisplayName")]
        [ResourceDescriptionAttribute("AdsAcquisition.DisplayName")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        public string SymbolName
        {
            get { return this._symbolName; }
            set
            {
                // string.Equals is ordinal and null-safe, so a change of case counts as a change.
                if (!string.Equals(_symbolName, value))
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.SymbolName <{1}->{2}>", Title, value, this._symbolName), Namespace);

                    if (this.OnSymbolNameValidating(value))
                    {
                        cmd.PreValue = this._symbolName;
                        cmd.SetValue = value;

                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)preVal;
                            this.OnSymbolNameChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)setVal;
                            this.OnSymbolNameChanged();
                        };

                        // The changing notification is skipped when the old name is null, which
                        // happens on the very first assignment.
                        if (_symbolName != null) this.OnBeforeSymbolNameChanged();
                        this._symbolName = value;
                        this.OnSymbolNameChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

/// <summary>Is triggered at validating new SymbolName value.</summary> 
/// <param name="value">The value.</param> 
[System.Diagnostics.Contracts.Pure()]
protected internal virtual bool OnSymbolNameValidating(string value)
{
    // No value check here: any string, empty included, passes once TryDisconnect succeeds and no
    // subscriber cancels.
    if (!this.TryDisconnect())
    {
        return false;
    }
    else
    {
        var validValue = new ValidatingEventArgs(value);
        this.SymbolNameValidating?.Invoke(this, validValue);
        return !validValue.Cancel;
    }
}

/// <summary>Event SymbolNameValidating occurs on validating SymbolName value.</summary> 
public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

/// <summary>Is triggered before changing SymbolName value.</summary> 
protected internal virtual void OnBeforeSymbolNameChanged()
{
    RaisePropertyChanging(nameof(SymbolName));
}

/// <summary>Occurs on changed SymbolName value.</summary> 
public event EventHandler SymbolNameChanged;

/// <summary>Is triggered at changed SymbolName value.</summary> 
protected internal virtual void OnSymbolNameChanged()
{
    // Listeners are told first, then RefreshSymbolInfo pulls the target's data for the new name
    // (possibly changing DataType, IndexGroup and IndexOffset), and only then is the full-name
    // change raised, since GetFullName returns this field.
    this.SymbolNameChanged?.Invoke(this, EventArgs.Empty);
    this.RaisePropertyChanged(nameof(SymbolName), true);
    this.RefreshSymbolInfo();
    RaiseFullNameChanged();
}
        #endregion SymbolName

        #region SymbolBased (SymbolBased)
        /// <summary>Gets or sets a value indicating whether [symbol based].</summary> 
        /// <value><c>true</c> if [symbol based]; otherwise, <c>false</c>.</value> 
 
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategoryAttribute("Category.SymbolADS")]
        [ResourceDisplayNameAttribute("AdsAcquisition.SymbolBased")]
        [ResourceDescriptionAttribute("AdsAcquisition.SymbolBased")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        public bool SymbolBased
        {
            get { return this._SymbolBased; }
            set
            {
                if (_SymbolBased != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.SymbolBased <{1}->{2}>", Title, value, this._SymbolBased), Namespace);

                    // Switching between symbol and index addressing needs TryDisconnect to
                    // succeed, like the other address properties.
                    if (this.OnSymbolBasedValidating(value))
                    {
                        cmd.PreValue = this._SymbolBased;
                        cmd.SetValue = value;

                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSymbolBasedChanged();
                            this._SymbolBased = (bool)preVal;
                            this.OnSymbolBasedChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSymbolBasedChanged();
                            this._SymbolBased = (bool)setVal;
                            this.OnSymbolBasedChanged();
                        };

                        this.OnBeforeSymbolBasedChanged();
                        this._SymbolBased = value;
                        this.OnSymbolBasedChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

/// <summary>Is triggered at validating new SymbolBased value.</summary> 
/// <param name="value">The value.</param> 
[System.Diagnostics.Contracts.Pure()]
protected internal virtual bool OnSymbolBasedValidating(bool value)
{
    if (!this.TryDisconnect())
    {
        return false;
    }
    else
    {
        var validValue = new ValidatingEventArgs(value);
        this.SymbolBasedValidating?.Invoke(this, validValue);
        return !validValue.Cancel;
    }
}

/// <summary>Event SymbolBasedValidating occurs on validating SymbolBased value.</summary> 
public event EventHandler<ValidatingEventArgs> SymbolBasedValidating;

/// <summary>Is triggered before changing SymbolBased value.</summary> 
protected internal virtual void OnBeforeSymbolBasedChanged()
{
    RaisePropertyChanging(nameof(SymbolBased));
}

/// <summary>Occurs on changed SymbolBased value.</summary> 
public event EventHandler SymbolBasedChanged;

/// <summary>Is triggered at changed SymbolBased value.</summary> 
protected internal virtual void OnSymbolBasedChanged()
{
    // UpdateName because the name source switches between symbol and hex address;
    // OnPropertyAttributesChanged because UpdatePropertyAttributes decides which of SymbolName or
    // IndexGroup/IndexOffset is editable from this flag.
    this.UpdateName();
    this.SymbolBasedChanged?.Invoke(this, EventArgs.Empty);
    this.RaisePropertyChanged(nameof(SymbolBased), true);
    OnPropertyAttributesChanged();
}
        #endregion SymbolBased

        #region Port (TargetPort)
        /// <summary>
        /// Gets or sets the target port.
        /// </summary>
        /// <value>The target port.</value>

        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategoryAttribute("Category.Target")]
        [ResourceDisplayNameAttribute("AdsAcquisition.TargetPort")]
        [ResourceDescriptionAttribute("AdsAcquisition.TargetPort")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [TypeConverter(typeof(PortIdConverter))]
        public int TargetPort
        {
            get { return this._targetPort; }
            set
            {
                if (_targetPort != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.TargetPort <{1}->{2}>", Title, value, this._targetPort), Namespace);

                    if (this.OnTargetPortValidating(value))
                    {
                        cmd.PreValue = this._targetPort;
                        cmd.SetValue = value;

                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeTargetPortChanged();
                            this._targetPort = (int)preVal;
                            this.OnTargetPortChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeTargetPortChanged();
                            this._targetPort = (int)setVal;
                            this.OnTargetPortChanged();
                        };

                        this.OnBeforeTargetPortChanged();
                        this._targetPort = value;
                        this.OnTargetPortChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

/// <summary>Is triggered at validating new TargetPort value.</summary> 
/// <param name="value">The value.</param> 
[System.Diagnostics.Contracts.Pure()]
protected internal virtual bool OnTargetPortValidating(int value)
{
    // No range check on the port; any int passes once TryDisconnect succeeds and no subscriber
    // cancels.
    if (!this.TryDisconnect())
    {
        return false;
    }
    else
    {
        var validValue = new ValidatingEventArgs(value);
        this.TargetPortValidating?.Invoke(this, validValue);
        return !validValue.Cancel;
    }
}

/// <summary>Event TargetPortValidating occurs on validating TargetPort value.</summary> 
public event EventHandler<ValidatingEventArgs> TargetPortValidating;

/// <summary>Is triggered before changing TargetPort value.</summary> 
protected internal virtual void OnBeforeTargetPortChanged()
{
    RaisePropertyChanging(nameof(TargetPort));
}

/// <summary>Occurs on changed TargetPort value.</summary> 
public event EventHandler TargetPortChanged;

/// <summary>Is triggered at changed TargetPort value.</summary> 
protected internal virtual void OnTargetPortChanged()
{
    // The port is part of every target lookup, so symbol info is re-read; unlike the index setters
    // this does not call UpdateName.
    this.TargetPortChanged?.Invoke(this, EventArgs.Empty);
    this.RaisePropertyChanged(nameof(TargetPort), true);
    this.RefreshSymbolInfo();
}
        #endregion TargetPort

        /// <summary>
        /// Gets a value indicating whether use symbol name.
        /// </summary>
        /// <value>
        ///  <c>true</c> if [use symbol name]; otherwise, <c>false</c>.
        /// </value>
        private protected bool UseSymbolName
        {
            get
            {
                // True only when symbol-based addressing is on and a non-empty name is set; an
                // empty name routes RefreshSymbolInfo into the index-based lookup.
                return SymbolBased && !string.IsNullOrEmpty(SymbolName);
            }
        }

        #region Private methods

        private string GetNotSymbolBasedName()
        {
            // Upper-case hex, left-padded to at least 4 digits: group 0x4020 and offset 0x10 give
            // "IdxGrp: 0x4020 - IdxOff: 0x0010". Longer values such as 0x12345 are kept whole, not
            // cut.
            var indexGroup = this.IndexGroup.ToString("X");
            while (indexGroup.Length < 4)
            {
                indexGroup = "0" + indexGroup;
            }
            var indexOffset = this.IndexOffset.ToString("X");
            while (indexOffset.Length < 4)
            {
                indexOffset = "0" + indexOffset;
            }
            return "IdxGrp: 0x" + indexGroup + " - IdxOff: 0x" + indexOffset;
        }

        private void UpdateVisionImageSize()
        {
            // Only image data types with a non-blank symbol name are queried; other acquisitions
            // keep their size.
            if (DataTypeConverter.IsImage(DataType) && !string.IsNullOrWhiteSpace(SymbolName))
            {
                // A null result from the target leaves VariableSize and the ImageSize sub member
                // untouched.
                var imageInfo = AdsCommunicationPool.RefreshImageSize(AmsNetId, TargetPort, SymbolName);
                if (imageInfo != null)
                {
                    VariableSize = (uint)imageInfo.ImageSize;
                    // The ImageSize sub member is optional; without it only VariableSize is
                    // updated.
                    var imgSize = SubMember.OfType<ImageSize>().FirstOrDefault();
                    if (imgSize != null)
                    {
                        imgSize.ImageWidth = imageInfo.Width;
                        imgSize.ImageHeight = imageInfo.Height;
                    }
                }
            }
        }

        private void CheckUsermodeSettings()
        {
            // check if reference timestamp is set to simulation mode, then set timecontext explicit to none 
            if (AdsCommunicationPool.IsUserMode(AmsNetId))
            {
                // Only the external-tick and the two simulation tick modes force a Present time
                // context; other modes, or a target not in user mode, leave TimeContext as it was.
                var usermode = AdsCommunicationPool.GetTickMode(AmsNetId);
                if (usermode == TcOsRtUM_Mode.TCOSRTUM_MODE_EXTERNALTICK ||
                    usermode == TcOsRtUM_Mode.TCOSRTUM_MODE_SIMULATION ||
                    usermode == TcOsRtUM_Mode.TCOSRTUM_MODE_SIMULATION_EXTERNALTICK)
                {
                    DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                }
            }
        }

        #endregion

        /// <summary> 
        ///  Gets the variable size from data type. 
        /// </summary> 
        /// <param name="DType">Type of the D.</param> 
        /// <returns>Variable size</returns> 
        protected override uint GetVariableSizeFromDataType(Scope2DataType DType)
        {
            // Refreshes the image size from the target first, which may set VariableSize as a side
            // effect, before the base computes the size.
            this.UpdateVisionImageSize();
            return base.GetVariableSizeFromDataType(DType);
        }

        internal bool CheckCanChangeAdsSymbolName()
        {
            if (this.SymbolBased)
            {
                return true;
            }
            else
            {
                // Index-based acquisitions are skipped with a warning instead of an error, so bulk
                // renames can continue past them.
                RaiseMessage(string.Format(Resource.AcquisitionInterpreter_ChangeAdsSymbolName_Ads_Symbol_for_Acquisition___0___will_not_be_changed_because_acquisition_is_not_symbol_based_, this.Name), MessageEventArgs.MessageType.Warning);
                return false;
            }
        }

        internal void ChangeAdsSymbolName(string Replace, string Substitute)
        {
            if (this.CheckCanChangeAdsSymbolName())
            {
                // Both strings must be non-empty; every occurrence is replaced and the result goes
                // through the SymbolName setter, so it is validated, undoable and triggers a
                // refresh.
                if (!string.IsNullOrEmpty(Replace) && !string.IsNullOrEmpty(Substitute))
                {
                    this.SymbolName = this.SymbolName.Replace(Replace, Substitute);
                }
            }
        }
 
        internal void ChangeIndexGroupNOffset(long IndexGroupOffset, long IndexOffsetOffset)
        {
            // The cast from long wraps in C#'s default unchecked context, so a negative shift
            // works as subtraction: -4 becomes 0xFFFFFFFC, and adding it to 0x10 yields 0x0C.
            this.ChangeIndexGroupNOffset((uint)IndexGroupOffset, (uint)IndexOffsetOffset);
        }
 
        internal void ChangeIndexGroupNOffset(uint IndexGroupOffset, uint IndexOffsetOffset)
        {
            // Two separate setter calls: each is validated and recorded as its own undo command,
            // and either may be rejected on its own, for example when the sum is uint.MaxValue.
            this.IndexGroup += IndexGroupOffset;
            this.IndexOffset += IndexOffsetOffset;
        }
 
        private uint RefreshSampleTime()
        {
            // Starts from the current base sample time, which is returned unchanged if neither
            // lookup below succeeds.
            uint sampletime = BaseSampleTime;

            // The symbol's own context is tried only with a usable symbol name; if that fails or
            // is not applicable, the target's fallback context is tried. A successful lookup also
            // overwrites ContextMask, while a double failure leaves it as it was.
            if (UseSymbolName && AdsCommunicationPool.TryGetSymbolContextTime(AmsNetId, TargetPort, SymbolName, out int context, out uint samplet))
            {
                ContextMask = context;
                sampletime = samplet;
            }
            else if (AdsCommunicationPool.TryGetFallbackContextTime(AmsNetId, TargetPort, out int context2, out uint samplet2)) // check if fallback context is available
            {
                ContextMask = context2;
                sampletime = samplet2;
            }
            return sampletime;
        }
        
        /// <summary>
        /// Refresh SymbolInfo from target
        /// </summary>
       public void RefreshSymbolInfo()
        {
            // Skipped while SuppressRefreshSymbol is set or for the symbol name "TimeLine"; any
            // exception inside is logged and handed to Errorhandler instead of being thrown to the
            // caller.
            try
            {
                // Refresh is suppressed while due to settings because methodcall while serialization of object would generate errors 
                if (!SuppressRefreshSymbol && this.SymbolName != "TimeLine")
                {
                    // An unreachable target ends the refresh early, so image size and user-mode
                    // checks are skipped as well.
                    if (!AdsCommunicationPool.IsReachable(AmsNetId))
                    {
                        Logging.LoggingManager.LogLine(new ScopeLog($"Skip Refresh SymbolInfo, because Target ('{AmsNetId}') is not reachable.", Logging.Severity.Warning, null, "Scope View", null, this, Namespace));
                        return;
                    }
                    else if (UseSymbolName)
                    {
                        // A null symbol keeps the local settings, but sample-time alignment below
                        // still runs.
                        SymbolAcquisitionInfo symbol = AdsCommunicationPool.GetSymbolInfo(this.AmsNetId, TargetPort, SymbolName);
                        if (symbol != null)
                        {
                            this.RefreshSymbol(symbol);
                        }
                        if (!this.UseTaskSampleTime)
                        {
                            // A fixed base sample time is aligned to a multiple of the task time:
                            // 250000 with task time 100000 leaves remainder 50000 and becomes
                            // 200000 (reported as 20 ms); 50000 is below the task time and becomes
                            // 100000. A task time of 0 throws DivideByZeroException here, which
                            // the catch below logs.
                            uint sampleTime = RefreshSampleTime();
                            if (BaseSampleTime % sampleTime != 0)
                            {
                                if(BaseSampleTime < sampleTime)
                                {
                                    BaseSampleTime = sampleTime;
                                }
                                else
                                {
                                    BaseSampleTime -= BaseSampleTime % sampleTime;
                                }
                                RaiseMessage(string.Format(Resource.AdsAcquisition_RefreshSymbolInfo_Sampletime_of__0__set_to__1_ms__because_Sampletime_should_be_a_multiple_of_the_Task_SampleTime, this.Name, this.BaseSampleTime / 10000d), MessageEventArgs.MessageType.Warning);
                            }
                        }
                    }
                    else
                    {
                        // Setting SymbolName here starts a nested RefreshSymbolInfo; since the
                        // acquisition is not symbol-based, that nested call takes this same
                        // branch, finds the same name, and the setter's equality check ends the
                        // recursion.
                        if(AdsCommunicationPool.TryGetSymbolName(AmsNetId, TargetPort, IndexGroup, IndexOffset, VariableSize / 8, out string name))
                        {
                            SymbolName = name;
                        }
                    }
                    // Uses the same ContextMask threshold of 100 as RefreshSymbol; at or above it
                    // the base sample time is not replaced.
                    if (UseTaskSampleTime && ContextMask < 100)
                    {
                        BaseSampleTime = RefreshSampleTime();
                    }
                    // Runs on every refresh that reached the target, whichever branch was taken
                    // above.
                    UpdateVisionImageSize();
                    CheckUsermodeSettings();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged before Errorhandler sees it.
                Logging.LoggingManager.LogLine(new ScopeLog("Error in RefreshSymbol Info -> " + ex.Message, Logging.Severity.Error, null, "Scope View", null, this, Namespace));
                Errorhandler(ex);
            }
        }

        private void RefreshSymbol(SymbolAcquisitionInfo symbol)
        {

            // A UINT8 whose type name is "BOOLEAN" is mapped to BIT rather than to an 8-bit
            // integer.
            if (symbol.Datatype == AdsDatatypeId.ADST_UINT8 && symbol.Type == "BOOLEAN")
            {
                DataType = Scope2DataType.BIT;
            }
            else
            {
                // A type that converts to VOID is ignored, keeping the current DataType.
                var tmpDataType = DataTypeConverter.AdsToScope2Datatype(symbol.Datatype);
                if (tmpDataType != Scope2DataType.VOID)
                {
                    DataType = tmpDataType;
                }
            }

            // ContextMask is replaced unless the acquisition oversamples (Oversample above 1) and
            // already holds a mask of 100 or more.
            if(Oversample <= 1 || ContextMask < 100) // if symbol has oversample characteristic contextmask doesn't need to be refreshed
            {
                ContextMask = symbol.ContextMask;
            }
            
            // UTF8Encoding becomes true only for a TcEncoding value exactly equal to "UTF-8"
            // (case-sensitive) and false for any other value; with no such attribute it is left
            // unchanged.
            if (symbol.Attributes != null && symbol.Attributes.FirstOrDefault(x => x.Name.Equals("TcEncoding")) != null)
            {
                UTF8Encoding = symbol.Attributes.FirstOrDefault(x => x.Name.Equals("TcEncoding")).Value.Equals("UTF-8");
            }

            this.Comment = symbol.Comment;

            // These go through the full setters: each needs TryDisconnect, calls UpdateName and
            // adds an undo entry when the value differs.
            IndexGroup = (uint)symbol.IndexGroup;
            IndexOffset = (uint)symbol.IndexOffset;
            // The target length is taken when oversampling is forced, when no positive local
            // length is set, or when the local one is not smaller; otherwise a smaller local
            // length is kept: local 10 vs target 100 keeps 10, local 200 vs target 100 becomes
            // 100.
            if (ForceOversampling || ArrayLength <= 0 || ArrayLength >= symbol.ArrayLength)
            {
                this.ArrayLength = symbol.ArrayLength;
            }
        }

        /// <summary> 
        /// Creates the name of the acquisition by the name relation info. 
        ///            Is used to create the name before serialization. 
        /// </summary> 
        /// <param name="nameRelationInfo">The name relation info.</param> 
        /// <returns>Name of the acquisition</returns>
        public override string CreateName(NameRelationInfo nameRelationInfo)
        {
            // While cloning or reading XML the base naming is used unchanged, so stored names are
            // not regenerated.
            if (base.OnCloneOrReadXML)
            {
                return base.CreateName(nameRelationInfo);
            }
 
            // Checks this instance's NameRelationInfo, not the argument; custom names and
            // symbol-based acquisitions fall through to the base naming.
            if (this.NameRelationInfo != null && this.NameRelationInfo.UsedNameType != NameType.Custom &&
                !this.SymbolBased)
            {
                return GetNotSymbolBasedName();
            }
            else
            {
                return base.CreateName(nameRelationInfo);
            }
        }

        /// <summary>
        /// Checks the type of the loaded name.
        /// </summary>
        /// <param name="nameRelationInfo">The name relation information.</param>
        /// <returns></returns>

        protected override NameType CheckLoadedNameType(NameRelationInfo nameRelationInfo)
        {
            // For index-based acquisitions, a stored name equal to the generated hex name counts
            // as generated (DetailLevel) and anything else as user-defined (Custom), so edited
            // names survive later renaming.
            if (!this.SymbolBased)
            {
                if (NameRelationInfo.nameIsExpected(this.Name, this.GetNotSymbolBasedName()))
                {
                    return NameType.DetailLevel;
                }
                else
                {
                    return NameType.Custom;
                }
            }
            else
            {
                return base.CheckLoadedNameType(nameRelationInfo);
            }
        }

        /// <summary> 
        /// Determines whether this instance has same target the specified acquisition. 
        /// </summary> 
        /// <param name="Acquisition">The specified acquisition.</param> 
        /// <returns>
        ///   <c>true</c> if the instance has same target the specified acquisition; otherwise, <c>false</c>.
        /// </returns> 
        public override bool HasSameTarget(Acquisition Acquisition)
        {
            try
            {
                // The other object must be an AdsAcquisition, pass the base check, and match on
                // net id, addressing mode, both index values, symbol name, context mask and port.
                return (Acquisition is AdsAcquisition adsAcq) && base.HasSameTarget(Acquisition)
                    && (AmsNetId == Acquisition.AmsNetId)
                    && (SymbolBased == adsAcq.SymbolBased)
                    && (IndexGroup == adsAcq.IndexGroup)
                    && (IndexOffset == adsAcq.IndexOffset)
                    && (SymbolName == adsAcq.SymbolName)
                    && (ContextMask == adsAcq.ContextMask)
                    && (TargetPort == adsAcq.TargetPort);
            }
            catch (Exception)
            {
                // Any exception during the comparison is treated as a different target.
                return false;
            }
        }
 
        /// <summary> 
        /// Implementation to exclude unique instances while group instance usage. 
        /// </summary> 
        /// <returns>Unique hash value for every instance</returns>
        public override int GetHashCode()
        {
            // Every instance gets the same hash code, so hash-based collections place them in a
            // single bucket and must fall back on equality checks.
            return 0;
        }
 
        /// <summary> 
        /// Replace the current class with the passed one, Gives the possibility  
        /// to exchange Datachannel.. 
        /// </summary> 
        /// <param name="org">Orginal object</param> 
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Suppressing refresh keeps the SymbolName and TargetPort setters below from querying
            // the target while values are still being copied.
            this.SuppressRefreshSymbol = true;
            base._SetCopy(org);
            // A source that is not an AdsAcquisition gets only the base copy; the ADS address
            // fields stay as they were.
            if (org is AdsAcquisition)
            {
                AdsAcquisition adsAcq = org as AdsAcquisition;
                SymbolBased = adsAcq.SymbolBased;
                IndexGroup = adsAcq.IndexGroup;
                IndexOffset = adsAcq.IndexOffset;
                SymbolName = adsAcq.SymbolName;
                TargetPort = adsAcq.TargetPort;
                BaseSampleTime = adsAcq.BaseSampleTime;
            }
            // The flag is cleared rather than restored, so a caller that had it set finds it
            // cleared afterwards.
            this.SuppressRefreshSymbol = false;
        }

        #region Check

        /// <summary>
        /// Checks the object if it is possible to proceed with it.
        /// </summary>
        /// <exception cref="ApplicationException">Thrown if the object is inconsistent or misconfigured</exception>
        protected override void _Check()
        {
            // The base checks run first; RefreshSymbolInfo then re-reads the target, and any
            // exception that escapes it becomes an ApplicationException carrying the acquisition
            // name and message.
            base._Check();
            try
            {
                this.RefreshSymbolInfo();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format(Resource.AdsAcquisition__Check_Invalid_configuration_on_acquisition__0______1_, this.Name, ex.Message));
            }
        }

        #endregion
        
        /// <summary>
        /// Is triggered at changed UseTaskSampleTime value.
        /// </summary>
        protected internal override void OnUseTaskSampleTimeChanged()
        {
            base.OnUseTaskSampleTimeChanged();
            // Only switching task sample time on triggers a refresh, which then takes the sample
            // time from the task context.
            if (this.UseTaskSampleTime)
            {
                this.RefreshSymbolInfo();
            }
        }

        /// <summary>
        /// Is triggered at changed Oversample value.
        /// </summary>
        protected internal override void OnOversampleChanged()
        {
            base.OnOversampleChanged();
            // Oversample changes re-read the target only with forced oversampling, since that
            // decides which array length RefreshSymbol keeps.
            if (ForceOversampling)
            {
                this.RefreshSymbolInfo();
            }
        }

        /// <summary>
        /// Is triggered at changed ForceOversampling value.
        /// </summary>
        protected internal override void OnForceOversamplingChanged()
        {
            base.OnForceOversamplingChanged();
            // Both turning forced oversampling on and turning it off re-read the target.
            this.RefreshSymbolInfo();
        }

        /// <summary>
        /// Updates the property attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // SymbolName is editable only in symbol-based mode and IndexGroup/IndexOffset only in
            // index mode; in both cases settings must be unlocked and the acquisition
            // disconnectable.
            base.UpdatePropertyAttributes();

            //Callings SymbolName are only SymbolBased
            this.SetReadOnly(LockedSettings
                || !SymbolBased
                || !InteractionHelper.IsDisconnectableState(this), "SymbolName");

            //Callings IndexGroup or IndexOffset are only NotSymbolBased
            this.SetReadOnly(LockedSettings
                || SymbolBased
                || !InteractionHelper.IsDisconnectableState(this), "IndexGroup", "IndexOffset");

            //Show comment from Symbol
            this.SetReadOnly(false, "Comment");
            // The comment copied from the symbol is always shown, editable, under the Common
            // category.
            this.SetBrowsable(true, "Comment");
            this.SetCategory("Common", "Comment");
 
            //Following elements can only be set while state is disconnectable
            this.SetReadOnly(LockedSettings || !InteractionHelper.IsDisconnectableState(this),
               "AmsNetId", "SymbolBased", "TargetPort");
        }
 
        /// <summary> 
        /// Called on AmsNetId changed. 
        /// </summary> 
        protected internal override void OnAmsNetIdChanged()
        {
            // The net id is part of every target lookup, so symbol info is re-read after the base
            // handling.
            base.OnAmsNetIdChanged();
            this.RefreshSymbolInfo();
        }

        /// <summary>
        /// Gets the full name of the object.
        /// </summary>
        /// <value>
        /// The name of the full.
        /// </value>
        public override string GetFullName()
        {
            // Returns the raw symbol name, which is empty for an index-based acquisition until a
            // name has been found on the target.
            return _symbolName;
        }
    }
}
