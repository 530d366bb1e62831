/*
 * Models a TwinCAT acquisition channel read through ADS push. It holds a symbol name and a source
 * id, and when Description is read it combines them with the inherited sampling settings into a
 * ChannelDescription. Each property setter runs a validating hook, then writes the field between a
 * changing and a changed notification, then appends a MeasurementCommand. That command's undo and
 * redo delegates replay the same notification sequence. Construction sets defaults and may then
 * overlay user settings through _SetCopy, which sends every copied value back through these
 * setters.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    #region Namespaces
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using modelRes = Properties.Resource;
    #endregion

    #region Class AdsPushAcquisition
    /// <summary>
    ///   Description for AdsPushAcquisition.
    /// </summary>
    public class AdsPushAcquisition : Acquisition
    {
        #region Fields
        /// <summary>Symbol name temporal</summary>
        private string _symbolName;

        /// <summary>Target name ID</summary>
        private uint _sourceId = 0;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="AdsPushAcquisition" /> class.
        /// </summary>
        public AdsPushAcquisition()
            : base()
        {
            // init default values
            this.DataAccess.Source = DataAccessMode.SourceType.TwinCAT;
            // These defaults are set before the user-settings copy below, so any value stored in
            // the user settings replaces them.
            this.DataAccess.Protocoll = DataAccessMode.ProtocollType.ADS_Push;
            this.DataAccess.Format = DataAccessMode.FormatType.TcBinary;
            this.BaseSampleTime = 100000u;
            this.UseTaskSampleTime = true;
            this.SymbolName = string.Empty;
            this.Suffix = ".svacq";

            // read user settings
            if (ScopeProjectBase.UseUserSettings)
            {
                // This overlays the stored AdsPushAcquisition settings on the defaults above.
                // Because _SetCopy assigns SymbolName and SourceId through their setters, each
                // differing value is validated and recorded as an undoable command.
                this._SetCopy(ScopeUserSettings.Instance.AdsPushAcquisition);
            }
            // These are assigned after the user-settings copy, so stored settings never make this
            // acquisition file based or give it a file path.
            this.IsFileBased = false;
            this.FilePath = string.Empty;

            // _SetCopy already clears this flag when it runs. Setting it here covers the path
            // where user settings are off and _SetCopy is never called.
            this.SuppressRefreshSymbol = false;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="AdsPushAcquisition" /> class.
        /// </summary>
        /// <param name="adsAcq">The ads acq.</param>
        public AdsPushAcquisition(AdsPushAcquisition adsAcq)
            : base(adsAcq)
        {
        }
        #endregion

        #region Properties

        #region Description

        /// <summary>
        ///   Gets the description.
        /// </summary>
        /// <value>
        ///   The description.
        /// </value>
        public override ChannelDescription Description
        {
            get
            {
                // setup dynamic variable size
                if (this.DataType == Scope2DataType.BIT)
                {
                    // BIT channels use one bit per oversample packed into bytes, so the size is
                    // Oversample divided by 8, rounded up. For example, Oversample 10 gives 10 / 8
                    // = 1, and the remainder 2 adds one more, so 2 bytes. Other data types keep
                    // whatever _variableSize already holds.
                    this._variableSize = this.Oversample / 8;
                    if ((this.Oversample % 8) > 0)
                    {
                        this._variableSize++;
                    }
                }
                
                ChannelDescription desc = null;
                // Only a TwinCAT source is accepted, and any other source throws below, so desc is
                // never null past this branch.
                if (this.DataAccess.Source == DataAccessMode.SourceType.TwinCAT)
                {
                    // The array flag passed on is true only when oversampling is forced and the
                    // channel is an array. The source id and symbol name come from this class's
                    // own fields.
                    desc = new ChannelDescription(
                                  this.DataAccess,
                                  this._sourceId,
                                  this.DataType,
                                  this._variableSize,
                                  this.FileHandle,
                                  this.UseTaskSampleTime,
                                  this._symbolName,
                                  this.ForceOversampling && this.IsArray,
                                  this.Oversample,
                                  this.SampleTime,
                                  this.TimeOffset,
                                  this.ArrayLength,
                                  this.UTF8Encoding);
                }
                else
                {
                    throw new Exception(string.Format(modelRes.AdsAcquisition_Description_DataAccessmode___0___not_supported_, this.DataAccess));
                }
                // Save and compression options are set after construction, since the constructor
                // arguments above do not include them.
                desc.SaveOption = this.SaveOption;
                desc.CompressionMode = this.CompressionMode;
                // External file setting
                var savedExternalInformation = this.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                // Only the first SavedExternalInformation sub member is used. Without one,
                // ExternalFilePath keeps the value the constructor gave it.
                if (savedExternalInformation != null)
                {
                    desc.ExternalFilePath = savedExternalInformation.ExternalFilePath;
                }
                return desc;
            }
        }
        #endregion

        #region fixproperty - SymbolName

        /// <summary>
        ///   Gets or sets the (ADS) symbol name.
        /// </summary>
        /// <value>
        ///   The symbol name.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.SymbolADS")]
        [ResourceDisplayName("AdsAcquisition.DisplayName")]
        [ResourceDescription("AdsAcquisition.DisplayName")]
        [Browsable(true), ReadOnly(false)]
        public string SymbolName
        {
            get { return this._symbolName; }

            set
            {
                if (this._symbolName != value)
                {
                    // The command is built before validation, with the new value shown before the
                    // old one in its title. If validation fails, the command is dropped unused.
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.SymbolName <{value}->{this._symbolName}>",
                        this.Namespace);
                    // Validation first tries to disconnect. A failed disconnect or a cancelling
                    // handler leaves the name unchanged and records nothing.
                    if (this.OnSymbolNameValidating(value))
                    {
                        measureCommand.PreValue = this._symbolName;
                        measureCommand.SetValue = value;
                        // Undo and redo raise the same changing and changed notifications as a
                        // direct set, so listeners see the same event order either way.
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)preVal;
                            this.OnSymbolNameChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)setVal;
                            this.OnSymbolNameChanged();
                        };

                        // The changing notification is skipped only while the field is still null.
                        // That is the case for the constructor's first assignment of an empty
                        // string.
                        if (this._symbolName != null)
                        {
                            this.OnBeforeSymbolNameChanged();
                        }

                        this._symbolName = value;

                        this.OnSymbolNameChanged();

                        // The command is appended after the field is already updated, so it
                        // records a change that has taken effect rather than performing it.
                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///  Called when [symbol name validating].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected internal virtual bool OnSymbolNameValidating(string value)
        {
            // A name change is refused unless the acquisition can be disconnected first; in that
            // case no SymbolNameValidating handler is raised.
            if (this.TryDisconnect() == false)
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.SymbolNameValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

        /// <summary>
        ///   Called before [symbol name changed].
        /// </summary>
        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            this.RaisePropertyChanging("SymbolName");
        }

        /// <summary>
        ///  Occurs when [symbol name changed].
        /// </summary>
        public event EventHandler SymbolNameChanged;
        /// <summary>
        ///   Called when [symbol name changed].
        /// </summary>
        protected internal virtual void OnSymbolNameChanged()
        {
            this.SymbolNameChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SymbolName", true);
            // GetFullName returns the symbol name, so a full-name change is raised along with the
            // property change.
            this.RaiseFullNameChanged();
        }

        #endregion

        #region fixproperty - SourceId

        /// <summary>
        ///   Gets or sets the source id (ADS AMS Net Id).
        /// </summary>
        /// <value>
        ///   The source id.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Target")]
        [ResourceDisplayName("AdsPushAcquisition.SourceId")]
        [ResourceDescription("AdsPushAcquisition.SourceId")]
        [Browsable(true), ReadOnly(false)]
        public uint SourceId
        {
            get { return this._sourceId; }

            set
            {
                if (this._sourceId != value)
                {
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.SourceId <{value}->{this._sourceId}>",
                        this.Namespace);
                    if (this.OnSourceIdValidating(value) == true)
                    {
                        measureCommand.PreValue = this._sourceId;
                        measureCommand.SetValue = value;
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSourceIdChanged();
                            this._sourceId = (uint)preVal;
                            this.OnSourceIdChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSourceIdChanged();
                            this._sourceId = (uint)setVal;
                            this.OnSourceIdChanged();
                        };

                        // Unlike SymbolName, the changing notification is always raised here,
                        // because a uint field has no null first state.
                        this.OnBeforeSourceIdChanged();

                        this._sourceId = value;

                        this.OnSourceIdChanged();

                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the source id validating event.
        /// </summary>
        protected internal virtual bool OnSourceIdValidating(uint value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Cancel starts false, and any handler can set it to veto the new id. No disconnect is
            // attempted here, unlike symbol name validation.
            e.Cancel = false;
            this.SourceIdValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SourceIdValidating;

        /// <summary>
        ///   Raises the before source id changed event.
        /// </summary>
        protected internal virtual void OnBeforeSourceIdChanged()
        {
            this.RaisePropertyChanging("SourceId");
        }

        /// <summary>
        ///  Occurs when [source id changed].
        /// </summary>
        public event EventHandler SourceIdChanged;
        /// <summary>
        ///   Raises the source id changed event.
        /// </summary>
        protected internal virtual void OnSourceIdChanged()
        {
            this.SourceIdChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SourceId", true);
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        ///  Determines whether the specified acquisition has same target.
        /// </summary>
        /// <param name="Acquisition">The acquisition.</param>
        /// <returns>
        ///  <c>true</c> if the specified acquisition has same target; otherwise, <c>false</c>.
        /// </returns>
        public override bool HasSameTarget(Acquisition Acquisition)
        {
            try
            {
                AdsPushAcquisition adsAcq = Acquisition as AdsPushAcquisition;
                // Order matters here. A non-push acquisition fails before the base check runs, and
                // symbol names are compared last with the content comparer rather than plain
                // string equality.
                return (adsAcq != null)
                    && base.HasSameTarget(Acquisition)
                    && (this.SourceId == adsAcq.SourceId)
                    && Helper.ContentStringComparer.CompareStrings(this.SymbolName, adsAcq.SymbolName) == 0;
            }
            catch (Exception)
            {
                // Any exception from the base check or the comparer is treated as a different
                // target.
                return false;
            }
        }

        /// <summary>
        ///   Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        ///   A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Sets the copy.
        /// </summary>
        /// <param name="org">The org.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The flag stays set while base and own values are copied, and is cleared only after
            // the last assignment.
            this.SuppressRefreshSymbol = true;
            base._SetCopy(org);
            AdsPushAcquisition item = org as AdsPushAcquisition;
            if (item != null)
            {
                // These are copied through the public setters, so each differing value is
                // validated and appended to the undo history. A vetoed value keeps the current
                // one.
                this.SymbolName = item.SymbolName;
                this.SourceId = item.SourceId;
                this.BaseSampleTime = item.BaseSampleTime;
            }
            this.SuppressRefreshSymbol = false;
        }

        /// <summary>
        ///   Updates the property attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            this.SetReadOnly(false, "Comment");
            this.SetBrowsable(true, "Comment");
            this.SetCategory("Common", "Comment");
            // AmsNetId and SourceId become read-only when settings are locked or when
            // InteractionHelper reports the item cannot be disconnected now. This matches the
            // disconnect that symbol name validation needs.
            bool bPropsReadOnly = LockedSettings || !InteractionHelper.IsDisconnectableState(this);
            this.SetReadOnly(bPropsReadOnly, "AmsNetId", "SourceId");
        }

        /// <summary>
        ///  Gets the full name.
        /// </summary>
        /// <returns>
        /// </returns>
        public override string GetFullName()
        {
            // This may return an empty string, or null if the field was never set.
            return this._symbolName;
        }
        #endregion

        #region Events
        #endregion
    }
    #endregion
}
