/*
 * Models a chart marker whose position is copied onto an attached client display marker, and which
 * collects the values sampled at that position for each bound member. Setting Position,
 * TimePosition or ClientMarker copies Position and TimePosition onto the client marker whenever
 * one is attached. Binding and unbinding client channels goes through that client marker, and
 * unbinding also prunes the inherited value dictionary under its reader-writer lock. Displayed
 * values are scaled with each acquisition interpreter's scale factor and offset. A Position
 * property updater sub-member can drive Position from acquired data, and while it references an
 * interpreter the marker's position properties are read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model;
public class Marker : TwinCAT.Measurement.ControlBaseModels.MarkerTable.BaseMarker, TwinCAT.Measurement.ProjectBase.Interfaces.IHighlightable, IValueToTimestampCollector, IScopeMemberInternal, IScopeContainerMemberInternal, IScopeMember
{
    /// <summary>
    /// Optional filter asked before binding or unbinding a channel. When it is null every channel
    /// is accepted; when set, a false result skips that channel.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    internal DelCheckConnection CheckConnection;
    private long _TimePosition;
    private TwinCAT.Scope2.ScopeClient.DisplayGroupMarker _ClientMarker;
    private bool _DisableNameCheck;
    private bool _SuppressMessages;
    /// <summary>
    /// Hard-coded defaults are applied first, and only overwritten from the user settings when
    /// ScopeProjectBase.UseUserSettings is on. Name, Title, Suffix, HelpString and Visible are set
    /// last, so they never come from user settings.
    /// </summary>
    public Marker()
    {
        lockStartup = new object();
        this._HelpString = "ScopeView_ScopeNode";
        this.DisplayColor = Color.Plum;
        this.ValuePrecision = 4;
        this.Orientation = TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Vertical;
        if (ScopeProjectBase.UseUserSettings)
        {
            this.DisplayColor = ScopeUserSettings.Instance.Marker.DisplayColor;
            this.Bandwidth = ScopeUserSettings.Instance.Marker.Bandwidth;
            this.Locked = ScopeUserSettings.Instance.Marker.Locked;
            this.ValuePrecision = ScopeUserSettings.Instance.Marker.ValuePrecision;
            this.ShowPosition = ScopeUserSettings.Instance.Marker.ShowPosition;
            this.ShowTitle = ScopeUserSettings.Instance.Marker.ShowTitle;
            this.Width = ScopeUserSettings.Instance.Marker.Width;
        }

        this.Name = Properties.Resource.Marker_Marker_Marker;
        this.Title = this.Name;
        this.Suffix = ".svmk";
        this.HelpString = "ScopeView_Marker";
        this.Visible = true;
    }

    protected object lockStartup = new object();
    private string _HelpString = "ScopeView_ScopeNode";
    /// <summary>
    /// Only the base copy constructor runs here, but the field initializers still run first, so
    /// lockStartup and _HelpString are set for the copy.
    /// </summary>
    public Marker(Marker marker) : base(marker)
    {
    }

    /// <summary>
    /// Remove this Marker.
    /// </summary>
    internal event EventHandler _RemoveMarker;

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Style")] [Browsable(true)]
    [ReadOnly(false)]
    [ResourceDisplayName("Marker.Precision")]
    [ResourceDescription("Marker.Precision")]
    public override int ValuePrecision
    {
        get => base.ValuePrecision;
        set => base.ValuePrecision = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Position")]
    [ResourceDisplayName("Marker.Position")]
    [Browsable(true)]
    [Visible(true)]
    [ReadOnly(false)]
    [TypeConverter(typeof(Converter.PositionChannelConverter))]
    public override double Position
    {
        get => base.Position;
        set => base.Position = value;
    }

    /// <summary>
    /// After the base handling, the new Position and the current TimePosition are copied to the
    /// client marker. Without a client marker the change stays local until one is assigned.
    /// </summary>
    protected override void OnPositionChanged(bool changedValue = true)
    {
        base.OnPositionChanged(changedValue);
        if (ClientMarker != null)
        {
            ClientMarker.Position = Position;
            RefreshTimePosition();
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceDisplayName("Marker.BindAxisvalue")]
    [ResourceDescription("Marker.BindAxisvalue")]
    [ResourceCategory("Position")]
    [Browsable(true)]
    [Visible(false)]
    [ReadOnly(false)]
    public override bool AttachToAxis
    {
        get => base.AttachToAxis;
        set => base.AttachToAxis = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Position")]
    [ResourceDisplayName("Marker.TimePosition")]
    [Browsable(true)]
    [Visible(false)]
    [ReadOnly(false)]
    [TypeConverter(typeof(Converter.PositionChannelConverter))]
    public long TimePosition
    {
        get => _TimePosition;
        // The lock serialises concurrent writers. Nothing happens when the value is unchanged or a
        // TimePositionValidating handler cancels; otherwise the order is changing notification,
        // assignment, then changed notification.
        set
        {
            lock (lockStartup)
            {
                if (_TimePosition != value)
                {
                    if (OnTimePositionValidating(value))
                    {
                        OnBeforeTimePositionChanged();
                        _TimePosition = value;
                        OnTimePositionChanged();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any subscriber can veto the new value by setting Cancel on the shared args. With no
    /// subscribers the value is always accepted.
    /// </summary>
    protected internal virtual bool OnTimePositionValidating(long value)
    {
        ValidatingEventArgs args = new ValidatingEventArgs(value);
        TimePositionValidating?.Invoke(this, args);
        return !args.Cancel;
    }

    public event EventHandler<ValidatingEventArgs> TimePositionValidating;
    protected internal virtual void OnBeforeTimePositionChanged()
    {
        RaisePropertyChanging("TimePosition");
    }

    public event EventHandler TimePositionChanged;
    /// <summary>
    /// Subscribers are notified before the property-changed event, and afterwards the new value is
    /// copied to the client marker, if one is attached.
    /// </summary>
    protected internal virtual void OnTimePositionChanged()
    {
        TimePositionChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged("TimePosition", true);
        RefreshTimePosition();
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Common")]
    [ResourceDescription("Marker.Bandwidth")]
    [ResourceDisplayName("Marker.Bandwidth")]
    [Browsable(true)]
    [ReadOnly(false)]
    [TypeConverter(typeof(Converter.BandwidthTimeConverter))]
    public override double Bandwidth
    {
        get => base.Bandwidth;
        set => base.Bandwidth = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Style")]
    [ResourceDescription("Marker.Width")]
    [Browsable(true)]
    [ResourceDisplayName("Marker.Width")]
    [ReadOnly(false)]
    public override int Width
    {
        get => base.Width;
        set => base.Width = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Appearance")] [Browsable(true)]
    [ReadOnly(false)]
    [ResourceDisplayName("Marker.Color")]
    [Description("")]
    [Visible(true)]
    public override Color DisplayColor
    {
        get => base.DisplayColor;
        set => base.DisplayColor = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ReadOnly(false)] [Browsable(true)]
    [ResourceDisplayName("Marker.Visible")]
    [ResourceDescription("Marker.Visible")]
    [ResourceCategory("Common")]
    public override bool Visible
    {
        get => base.Visible;
        set => base.Visible = value;
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceDescription("Marker.Locked")]
    [ResourceCategory("Position")]
    [Browsable(true)]
    [ResourceDisplayName("Marker.Locked")]
    [ReadOnly(false)]
    [Visible(false)]
    public override bool Locked
    {
        get => base.Locked;
        set => base.Locked = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Style")]
    [ResourceDisplayName("Marker.ShowPosition")]
    [Browsable(true)]
    [ReadOnly(false)]
    public override bool ShowPosition
    {
        get => base.ShowPosition;
        set => base.ShowPosition = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Style")] [Browsable(true)]
    [ReadOnly(false)]
    [ResourceDisplayName("Marker.ShowTitle")]
    public override TwinCAT.Measurement.ControlBaseModels.ShowTitleFrom ShowTitle
    {
        get => base.ShowTitle;
        set => base.ShowTitle = value;
    }

    [RefreshProperties(RefreshProperties.All)] [ResourceCategory("Misc")] [Browsable(false)]
    [ReadOnly(false)]
    [XmlIgnore]
    internal TwinCAT.Scope2.ScopeClient.DisplayGroupMarker ClientMarker
    {
        get => _ClientMarker;
        // Each accepted change is recorded as an undoable command holding the old and new client
        // marker. The undo and redo actions repeat the same changing, assign and changed sequence.
        // The command is appended only after the new value has been applied.
        set
        {
            if (_ClientMarker != value)
            {
                TwinCAT.Measurement.ProjectBase.MeasurementCommand mc = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{Title}.ClientMarker <{value}->{_ClientMarker}>", Namespace);
                if (OnClientMarkerValidating(value))
                {
                    mc.PreValue = _ClientMarker;
                    mc.SetValue = value;
                    mc.UndoAction = (preVal) =>
                    {
                        OnBeforeClientMarkerChanged();
                        _ClientMarker = (TwinCAT.Scope2.ScopeClient.DisplayGroupMarker)preVal;
                        OnClientMarkerChanged();
                    };
                    mc.RedoAction = (setVal) =>
                    {
                        OnBeforeClientMarkerChanged();
                        _ClientMarker = (TwinCAT.Scope2.ScopeClient.DisplayGroupMarker)setVal;
                        OnClientMarkerChanged();
                    };
                    // On this direct path the changing notification is raised only when a client
                    // marker was already attached. The undo and redo actions raise it
                    // unconditionally.
                    if (_ClientMarker != null)
                        OnBeforeClientMarkerChanged();
                    _ClientMarker = value;
                    OnClientMarkerChanged();
                    TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(mc);
                }
            }
        }
    }

    protected internal virtual bool OnClientMarkerValidating(TwinCAT.Scope2.ScopeClient.DisplayGroupMarker value)
    {
        ValidatingEventArgs args = new ValidatingEventArgs(value);
        ClientMarkerValidating?.Invoke(this, args);
        return !args.Cancel;
    }

    internal event EventHandler<ValidatingEventArgs> ClientMarkerValidating;
    protected internal virtual void OnBeforeClientMarkerChanged()
    {
        RaisePropertyChanging("ClientMarker");
    }

    internal event EventHandler ClientMarkerChanged;
    /// <summary>
    /// Once a new client marker is in place, it is brought up to date with the current Position and
    /// TimePosition, so a freshly attached marker shows where this marker already is.
    /// </summary>
    protected internal virtual void OnClientMarkerChanged()
    {
        ClientMarkerChanged?.Invoke(this, EventArgs.Empty);
        RaisePropertyChanged("ClientMarker", false);
        if (ClientMarker != null)
        {
            ClientMarker.Position = Position;
            RefreshTimePosition();
        }
    }

    [RefreshProperties(RefreshProperties.All)] [ReadOnly(false)] [Browsable(true)]
    [Visible(true)]
    [ResourceDisplayName("Marker.LineStyle")]
    [ResourceDescription("Marker.LineStyle")]
    [ResourceCategory("Style")]
    [TypeConverter(typeof(Converter.DashStyleConverter))]
    public override System.Drawing.Drawing2D.DashStyle LineStyle
    {
        get => base.LineStyle;
        set => base.LineStyle = value;
    }

    [ResourceCategory("Style")]
    public override string Title
    {
        get => base.Title;
        set => base.Title = value;
    }

    /// <summary>
    /// The first sub-member that is a PropertyUpdater for "Position", or null when there is none.
    /// </summary>
    [XmlIgnore] [ReadOnly(true)] [Browsable(false)] [Visible(false)]
    public PropertyUpdater PositionPropertyUpdater => FirstOrDefault<PropertyUpdater>(x => x.PropertyName.Equals("Position"));
    [XmlIgnore] [Browsable(false)]
    public bool DisableNameCheck
    {
        get => _DisableNameCheck;
        set => _DisableNameCheck = value;
    }

    internal event EventHandler RequestDisconnect;
    /// <summary>
    /// Explicit interface event that forwards subscriptions to the internal RequestDisconnect
    /// event, so both names share one invocation list.
    /// </summary>
    event EventHandler IScopeMemberInternal.RequestDisconnect
    {
        add => RequestDisconnect += value;
        remove => RequestDisconnect -= value;
    }

    [XmlIgnore] [Browsable(false)]
    public ScopeViewState ScopeState => (ScopeViewState)ProjectState;

    [XmlIgnore] [Browsable(false)]
    public string HelpString
    {
        get => _HelpString;
        internal set
        {
            if (HelpString != value)
            {
                _HelpString = value;
            }
        }

    }

    [XmlIgnore] [Browsable(false)]
    public bool SuppressMessages
    {
        get => _SuppressMessages;
        // The container is told only when the flag really changes, so setting the same value twice
        // produces one notification.
        set
        {
            if (value != _SuppressMessages)
            {
                _SuppressMessages = value;
                ScopeMemberContainerBase.OnSuppressMessagesChanged(this);
            }
        }
    }

    /// <summary>
    /// Does nothing until a client marker is attached; callers rely on this to make the push
    /// optional.
    /// </summary>
    protected virtual void RefreshTimePosition()
    {
        if (ClientMarker != null)
            ClientMarker.TimePosition = TimePosition;
    }

    /// <summary>
    /// Adds three toggle commands to the base commands. Each takes a bool and shows the current
    /// state as its checked value. SwitchShowTitle maps true to Both and false to None, and counts
    /// as checked for any ShowTitle other than None.
    /// </summary>
    public override TwinCAT.Measurement.ProjectBase.MenuCommand[] GetCommands()
    {
        List<TwinCAT.Measurement.ProjectBase.MenuCommand> commands = new List<TwinCAT.Measurement.ProjectBase.MenuCommand>(base.GetCommands());
        commands.AddRange(new[]{
            new TwinCAT.Measurement.ProjectBase.MenuCommand("SwitchVisible", (o) => { Visible = (bool)o; }, true, true, Visible),
            new TwinCAT.Measurement.ProjectBase.MenuCommand("SwitchShowTitle", (o) => { ShowTitle = ((bool)o) ? TwinCAT.Measurement.ControlBaseModels.ShowTitleFrom.Both : TwinCAT.Measurement.ControlBaseModels.ShowTitleFrom.None; }, true, true, ShowTitle != TwinCAT.Measurement.ControlBaseModels.ShowTitleFrom.None),
            new TwinCAT.Measurement.ProjectBase.MenuCommand("SwitchLocked", (o) => { Locked = (bool)o; }, true, true, Locked),
        });
        return commands.ToArray();
    }

    /// <summary>
    /// Disabled channels are never bound. Enabled ones are bound through all their scope channels
    /// if CheckConnection is unset or accepts them.
    /// </summary>
    internal void BindChannel(Channel channel)
    {
        if (channel.Enabled)
        {
            if (CheckConnection == null || CheckConnection(this, channel))
            {
                BindChannel(channel.ScopeChannels);
            }
        }
    }

    internal void BindChannel(IEnumerable<TwinCAT.Scope2.ScopeClient.ClientChannel> clientChannels)
    {
        foreach (TwinCAT.Scope2.ScopeClient.ClientChannel clientChannel in clientChannels)
        {
            BindChannel(clientChannel);
        }
    }

    /// <summary>
    /// Without a client marker there is nothing to attach to, so the call is a no-op.
    /// </summary>
    internal virtual void BindChannel(TwinCAT.Scope2.ScopeClient.ClientChannel clientChannel)
    {
        if (ClientMarker != null)
        {
            ClientMarker.AddClientChannel(clientChannel);
        }
    }

    /// <summary>
    /// The channel's entry in ValueDict is dropped only when every bound client channel reported
    /// success. If any stayed bound, for example the count is 2 but only 1 was unbound, the
    /// collected value is kept.
    /// </summary>
    internal void UnbindChannel(Channel channel)
    {
        if (CheckConnection == null || CheckConnection(this, channel))
        {
            int numberOfRemoved = 0;
            if (ClientMarker != null)
            {
                foreach (TwinCAT.Scope2.ScopeClient.ClientChannel clientChannel in channel.BindedChannels)
                {
                    if (UnbindChannel(clientChannel))
                        numberOfRemoved++;
                }
                if (numberOfRemoved == channel.BindedChannels.Count && ValueDict.ContainsKey(channel))
                {
                    ValueDict.Remove(channel);
                }
            }
        }
    }

    internal void UnbindChannel(IEnumerable<TwinCAT.Scope2.ScopeClient.ClientChannel> clientChannels)
    {
        foreach (TwinCAT.Scope2.ScopeClient.ClientChannel clientChannel in clientChannels)
        {
            UnbindChannel(clientChannel);
        }
    }

    /// <summary>
    /// Returns true once the client channel is no longer bound, whether or not it was bound before
    /// the call. Returns false when it is still bound or no client marker is attached.
    /// </summary>
    internal bool UnbindChannel(TwinCAT.Scope2.ScopeClient.ClientChannel clientChannel)
    {
        if (ClientMarker != null)
        {
            if (ClientMarker.IsBind(clientChannel))
            {
                ClientMarker.RemoveClientChannel(clientChannel);
            }
            if (!ClientMarker.IsBind(clientChannel))
            {
                AcquisitionInterpreter ai = null;
                // Repeats the lookup until nothing matches, removing one interpreter key per pass.
                // This removes every interpreter tied to the channel, either directly or through
                // its acquisition, and removing inside the loop avoids changing the key collection
                // while it is being enumerated.
                do
                {
                    ai = ValueDict.Keys
                        .OfType<AcquisitionInterpreter>()
                        .FirstOrDefault(x => (x.ScopeClientChannel ?? x.Acquisition?.ScopeClientChannel) == clientChannel);
                    if (ai != null)
                    {
                        ValueDict.Remove(ai);
                    }
                } while (ai != null);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A primitive value belonging to a member with exactly one interpreter is written as a single
    /// scaled value. Anything else is treated as a per-interpreter dictionary; if the value is not
    /// such a dictionary, the cast yields null and nothing is appended.
    /// </summary>
    protected override void AppendValueString(KeyValuePair<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase, object> value, StringBuilder valueBuilder)
    {
        if (value.Value != null)
        {
            AcquisitionInterpreter ai = GetValues_GetSingleAcquisitionInterpreter(value.Key);
            if (ai != null && value.Value != null && value.Value.GetType().IsPrimitive)
            {
                GetValues_AddValueString(value.Key.Name, value.Value, ai, valueBuilder);
            }
            else
            {
                GetValues_AddMultiValueString(value.Key.Name, value.Value as Dictionary<AcquisitionInterpreter, object>, valueBuilder);
            }
        }
    }

    /// <summary>
    /// Returns an interpreter only when the channel, or the chart layer's reference data, has
    /// exactly one. With zero or several interpreters it returns null, which sends the caller down
    /// the multi-value path.
    /// </summary>
    private AcquisitionInterpreter GetValues_GetSingleAcquisitionInterpreter(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member)
    {
        if (member != null)
        {
            if (member is Channel channel)
            {
                var subMember = channel.SubMember.OfType<AcquisitionInterpreter>();
                if (subMember.Count() == 1)
                {
                    return subMember.FirstOrDefault();
                }
            }
            else if (member is ChartLayer chartLayer && chartLayer.GetSubMember<RefDataCollector, AcquisitionInterpreter>().Count() == 1)
            {
                return chartLayer.GetSubMember<RefDataCollector, AcquisitionInterpreter>().FirstOrDefault();
            }
        }
        return null;
    }

    private void GetValues_AddValueString(string valueName, object value, AcquisitionInterpreter acquisitionInterpreter, StringBuilder valueBuilder)
    {
        // Example: raw value 100 with ScaleFactor 0.5 and Offset 2 becomes 100*0.5+2 = 52; with
        // ValuePrecision 4 the "G4" format then prints 52, and 1234.567 would print 1235.
        double val = Convert.ToDouble(value);
        if (acquisitionInterpreter != null)
        {
            val = val * acquisitionInterpreter.ScaleFactor + acquisitionInterpreter.Offset;
        }
        // The precision format is applied only when the raw value is IFormattable; otherwise the
        // scaled double is printed with default formatting.
        if (value is IFormattable)
        {
            AppendNameAndValue(valueName, val.ToString("G" + ValuePrecision.ToString()), valueBuilder);
        }
        else
        {
            AppendNameAndValue(valueName, val.ToString(), valueBuilder);
        }
    }

    private void GetValues_AddMultiValueString(string valueName, Dictionary<AcquisitionInterpreter, object> values, StringBuilder valueBuilder)
    {
        if (values != null)
        {
            foreach (KeyValuePair<AcquisitionInterpreter, object> acquisitionInterpreterValue in values)
            {
                if (acquisitionInterpreterValue.Value != null)
                {
                    double val;
                    // The value is parsed from its string form using the current culture. If
                    // parsing fails, val stays 0, so the appended number is just the interpreter's
                    // Offset.
                    double.TryParse(acquisitionInterpreterValue.Value.ToString(), out val);
                    val = val * acquisitionInterpreterValue.Key.ScaleFactor + acquisitionInterpreterValue.Key.Offset;
                    AppendNameAndValue(valueName, val.ToString("G" + ValuePrecision.ToString()), valueBuilder);
                }
            }
        }
    }

    [Obsolete("Please use the Method ContainsMemberValue.")]
    public bool ContainsChannelValue(Channel channel)
    {
        return ContainsMemberValue(channel);
    }

    [Obsolete("Please use the Method GetMemberValue.")]
    public object GetChannelValue(Channel channel)
    {
        return GetMemberValue(channel);
    }

    /// <summary>
    /// Waits up to one second for the read lock. It returns null on timeout, when the member's
    /// value is not a per-interpreter dictionary, or when that interpreter has no entry.
    /// </summary>
    public object GetSubInterpreterValue(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member, AcquisitionInterpreter subAcquisitionInterpreter)
    {
        if (valueDictLockObject.TryEnterReadLock(1000))
        {
            try
            {
                if (GetMemberValue(member) is Dictionary<AcquisitionInterpreter, object> dict && dict.ContainsKey(subAcquisitionInterpreter))
                {
                    return dict[subAcquisitionInterpreter];
                }
            }
            finally
            {
                valueDictLockObject.ExitReadLock();
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a 32x32 icon at 96 DPI: the background is filled with DisplayColor and the X or Y
    /// marker image, chosen by Orientation, is drawn over it. The native handle from GetHicon is
    /// released with DestroyIcon after the clone has been assigned to Icon.
    /// </summary>
    protected override void CreateIcon()
    {
        using (Bitmap bitmap = new Bitmap(32, 32))
        {
            bitmap.SetResolution(96, 96);
            using (Graphics bmpGraph = Graphics.FromImage(bitmap))
            {
                Bitmap helpBMP;
                if (Orientation == TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Vertical)
                {
                    helpBMP = Properties.Resource.XMarker;
                }
                else
                {
                    helpBMP = Properties.Resource.YMarker;
                }

                bmpGraph.FillRectangle(new SolidBrush(DisplayColor), 0, 0, 32, 32);
                bmpGraph.DrawImage(helpBMP, new Point(0, 0));

                Icon ico = Icon.FromHandle(bitmap.GetHicon());
                Icon = (Icon)ico.Clone();
                Scope2.Tools.IconHelper.DestroyIcon(ico.Handle);
            }
        }
    }

    #region TFAddValueFunction
    /// <summary>
    /// Add a new marker value
    /// </summary>
    /// <param name="channel">Reference channel to this marker value</param>
    /// <param name="value">Marker value</param>
    public virtual void AddValue(Channel channel, object value)
    {
        AddMemberValue(channel, value);
    }

    /// <summary>
    /// Add a new marker value
    /// </summary>
    /// <param name="chartLayer">Reference channel to this marker value</param>
    /// <param name="value">Marker value</param>
    internal virtual void AddValue(ChartLayer chartLayer, object value)
    {
        AddMemberValue(chartLayer, value);
    }

    /// <summary>
    /// Add a new marker value
    /// </summary>
    /// <param name="acquisition">Reference channel to this marker value</param>
    /// <param name="value">Marker value</param>
    internal virtual void AddValue(Acquisition acquisition, object value)
    {
        AddMemberValue(acquisition, value);
    }

    /// <summary>
    /// The write lock is awaited for at most one second; if it is not obtained, the removal is
    /// skipped. Screens are notified in either case.
    /// </summary>
    internal virtual void RemoveSubValue(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member, AcquisitionInterpreter subAcquisitionInterpreter)
    {
        if (valueDictLockObject.TryEnterWriteLock(1000))
        {
            try
            {
                if (GetMemberValue(member) is Dictionary<AcquisitionInterpreter, object> dict && dict.ContainsKey(subAcquisitionInterpreter))
                {
                    dict.Remove(subAcquisitionInterpreter);
                }
            }
            finally
            {
                valueDictLockObject.ExitWriteLock();
            }
        }
        RaiseNewMarkerValues(); //Update all Screens ...
    }

    #endregion

    /// <summary>
    /// Entering Config or Detached state discards connectable member values. Chart layer values are
    /// kept because ClearValues runs with its default argument.
    /// </summary>
    protected override void OnProjectStateChanged()
    {
        base.OnProjectStateChanged();
        if (ScopeState == ScopeViewState.Config || ScopeState == ScopeViewState.Detached)
        {
            ClearValues();
        }
    }

    /// <summary>
    /// With the default true, only keys that are not ChartLayer are removed; false empties the
    /// whole dictionary. The keys are copied with ToList first, because removing from a Dictionary
    /// while enumerating its Keys throws.
    /// </summary>
    internal virtual void ClearValues(bool onlyConnectableMember = true)
    {
        if (valueDictLockObject.TryEnterWriteLock(1000))
        {
            try
            {
                if (onlyConnectableMember)
                {
                    foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member in this.ValueDict.Keys.Where(x => !(x is ChartLayer)).ToList())
                    {
                        ValueDict.Remove(member);
                    }
                }
                else
                {
                    this.ValueDict.Clear();
                }
            }
            finally
            {
                valueDictLockObject.ExitWriteLock();
            }
        }
        RaiseNewMarkerValues(); //Update all Screens ...
    }

    /// <summary>
    /// Besides the base copy, TimePosition is copied through the backing field, so no validation or
    /// change events fire while copying.
    /// </summary>
    protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org)
    {
        base._SetCopy(org);
        if (org is Marker marker)
        {
            _TimePosition = marker.TimePosition;
            AttachToAxisBrowsable = marker.AttachToAxisBrowsable;
        }
    }

    /// <summary>
    /// Locked is hidden for single-bar charts. Position, Locked and TimePosition become read-only
    /// when a Position property updater references an interpreter, because the updater then
    /// supplies Position.
    /// </summary>
    public override void UpdatePropertyAttributes()
    {
        base.UpdatePropertyAttributes();
        SetBrowsable(InteractionHelper.GetChartType(this) != ChartType.SingleBar, "Locked");
        var prop = SubMember.OfType<PropertyUpdater>().FirstOrDefault(x => x.PropertyName.Equals("Position"));
        SetReadOnly(prop != null && prop.ReferenceAcquisitionInterpreter != null, "Position", "Locked", "TimePosition");
        SetConverter(typeof(Converter.PositionChannelConverter), "Position");
    }

    protected override void OnDisplayColorChanged()
    {
        // The icon is rebuilt before the base notification so that listeners see the recoloured
        // icon.
        this.RefreshIcon(false);
        base.OnDisplayColorChanged();
    }

    /// <summary>
    /// For a new PropertyUpdater the handler subscribes to interpreter changes and calls itself
    /// once to apply the current state. It also routes the updater's values into RefreshValue.
    /// </summary>
    protected override void OnSubMemberAdded(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Added)
    {
        base.OnSubMemberAdded(Added);
        if (Added is PropertyUpdater pup)
        {
            pup.ReferenceAcquisitionInterpreterChanged += new EventHandler(PropertyUpdater_ReferenceAcquisitionInterpreterChanged);
            this.PropertyUpdater_ReferenceAcquisitionInterpreterChanged(pup, EventArgs.Empty);
            pup._PropertySetter = new System.Action<PropertyUpdater, object>(this.RefreshValue);
        }
    }

    /// <summary>
    /// Only "Position" updates are applied, and only when the value's string form parses as a
    /// double; for example "42.5" sets Position to 42.5 and anything unparsable is ignored.
    /// </summary>
    public void RefreshValue(PropertyUpdater propertyUpdater, object setter)
    {
        double val;
        if (propertyUpdater.PropertyName.Equals("Position") && double.TryParse(setter.ToString(), out val))
        {
            Position = val;
        }
    }

    protected override void OnSubMemberRemoved(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Removed)
    {
        base.OnSubMemberRemoved(Removed);
        if (Removed is PropertyUpdater pup)
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method.
            pup.ReferenceAcquisitionInterpreterChanged -= new EventHandler(PropertyUpdater_ReferenceAcquisitionInterpreterChanged);
        }
    }

    /// <summary>
    /// Assigning a reference interpreter locks the marker, but clearing it does not unlock it. In
    /// both cases the property attributes are refreshed so read-only flags follow the updater.
    /// </summary>
    private void PropertyUpdater_ReferenceAcquisitionInterpreterChanged(object sender, EventArgs e)
    {
        if (sender is PropertyUpdater pup && pup.PropertyName.Equals("Position"))
        {
            if (pup.ReferenceAcquisitionInterpreter != null)
            {
                Locked = true;
            }
            OnPropertyAttributesChanged();
        }
    }

    /// <summary>
    /// Linking is offered one way only: for an Acquisition, or an AcquisitionInterpreter in this
    /// marker's namespace, and only if the marker already has a PropertyUpdater to receive the
    /// link.
    /// </summary>
    protected override TwinCAT.Measurement.ProjectBase.InteractionType _PrepaireInteraction(object Element, uint KeyState)
    {
        if (Element is TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mmb)
        {
            if ((Element is Acquisition
                || (Element is AcquisitionInterpreter && mmb.Namespace.Equals(Namespace))
                )
                && SubMember.OfType<PropertyUpdater>().FirstOrDefault() != null
            )
                return TwinCAT.Measurement.ProjectBase.InteractionType.UniDirectional;
        }
        return TwinCAT.Measurement.ProjectBase.InteractionType.None;
    }

    /// <summary>
    /// All elements are written to the first PropertyUpdater, so when several acquisitions or
    /// interpreters are linked at once the last one in the list wins.
    /// </summary>
    protected override void _Link(List<object> Elements)
    {
        PropertyUpdater pup = subMember.OfType<PropertyUpdater>().FirstOrDefault();
        foreach (object element in Elements)
        {
            if (element is Acquisition acquisition)
            {
                if (pup != null)
                {
                    pup.ReusedAcquisitionOrInterpreter = acquisition.Guid;
                }
            }
            else if (element is AcquisitionInterpreter ai)
            {
                if (pup != null)
                {
                    pup.ReusedAcquisitionOrInterpreter = ai.Guid;
                }
            }
        }
    }

    #region pos in %
    /// <summary>
    /// Position is a percentage of the display width. Example: start 1000, width 2000, Position 25
    /// gives 1000 + 2000*0.25 = 1500; the product is truncated toward zero by the cast.
    /// </summary>
    public long CalcTimePosition(long startPosition, long displayWidth)
    {
        return startPosition + (long)(displayWidth * (Position / 100.0));
    }

    //changes the TimePosition depending on the current TimeChartCursor.StartPosition and DisplayWidth
    public void UpdateTimePosition(long startPosition, long displayWidth)
    {
        // Goes through the TimePosition setter, so validation, change events and the client marker
        // update all apply.
        TimePosition = this.CalcTimePosition(startPosition, displayWidth);
    }

    #endregion
    #region Messages
    /// <summary>
    /// The message is logged by the container helper before the base raises it.
    /// </summary>
    protected override void RaiseMessage(string message, TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType type)
    {
        ScopeMemberContainerBase._LogMessage(this, message, type);
        base.RaiseMessage(message, type);
    }

    protected override void OnMemberContentChanged(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase[] add,
        TwinCAT.Measurement.ProjectBase.MeasurementMemberBase[] remove)
    {
        if (add != null)
        {
            // Newly added scope members inherit this marker's SuppressMessages setting before the
            // base handles the change.
            foreach (var item in add.OfType<IScopeMember>())
            {
                item.SuppressMessages = SuppressMessages;
            }
        }
        base.OnMemberContentChanged(add, remove);
    }
    #endregion

    #region IInterpreterIdentifier Members
    /// <summary>
    /// PropertyUpdaters are searched in sub-member order and the first match is returned; null
    /// means none of them knows the guid.
    /// </summary>
    public AcquisitionInterpreter GetInterpeter(Guid guid)
    {
        foreach (PropertyUpdater pup in GetSubMember<PropertyUpdater>())
        {
            if (pup.FindInterpreter(guid, out AcquisitionInterpreter ai))
                return ai;
        }
        return null;
    }

    public bool FindInterpreter(Guid guid, out AcquisitionInterpreter acquisitionInterpreter)
    {
        return ScopeContainerHelper._FindInterpreter(this, guid, out acquisitionInterpreter);
    }
    #endregion

    #region Community
    /// <summary>
    /// Remove this marker object in public.
    /// </summary>
    public void RemoveMarker()
    {
        // Only raises the internal event; the actual removal is done by whoever subscribed to it,
        // and without a subscriber nothing happens.
        _RemoveMarker?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region IHighlightable Members
    void TwinCAT.Measurement.ProjectBase.Interfaces.IHighlightable.Highlight()
    {
        base.Highlight();
    }
    #endregion

    #region IValueToTimestampCollector Members
    /// <summary>
    /// Explicit implementation that reads through the base class member lookup.
    /// </summary>
    object IValueToTimestampCollector.GetMemberValue(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member)
    {
        return base.GetMemberValue(member);
    }
    #endregion

    /// <summary>
    /// Signature of the CheckConnection filter: true lets the given channel be bound or unbound for
    /// this marker.
    /// </summary>
    internal delegate bool DelCheckConnection(Marker marker, Channel channel);
}
