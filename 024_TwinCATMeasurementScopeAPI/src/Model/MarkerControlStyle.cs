/*
 * Keeps a marker table's rows in step with the Chart or AxisGroup it references. The rows are
 * MarkerTable_SingleContainer entries for channels, acquisition interpreters, chart layers and
 * markers, plus pair rows that the base class builds. AutoFill builds the rows in bulk.
 * OnReferencedMemberChanged subscribes to the chart's content changes and to each axis group's
 * EnabledChanged. Those handlers then add rows when a group is enabled and remove its rows when it
 * is disabled. AddedMember and UpdateSelection keep rows current as project members are added or
 * removed, and GetLoadType maps the row element names back to types when loading XML.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.Xml;
    using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.Scope.API.Properties;
    
    /// <summary>
    /// TwinCAT Measurement Scope marker control style
    /// </summary>
    [Serializable()]
    public class MarkerControlStyle :
        BaseMarkerControlStyle,
        IScopeMember,
        IScopeContainerMemberInternal,
        IScopeMemberInternal
    {
        #region Members

        /// <summary>
        /// Handed on to every IScopeMember added to this container (see OnMemberContentChanged), so
        /// one setting silences the whole subtree.
        /// </summary>
        bool _SuppressMessages;
        string _HelpString = @"ScopeView_ScopeNode";
        bool _DisableNameCheck = false;

        #endregion

        #region constructor

        public MarkerControlStyle()
        {
            // Both constructors run Init after any base copy, so Name is always reset and user
            // settings, when enabled, override copied values.
            this.Init();
            
        }

        public MarkerControlStyle(MarkerControlStyle scopeMarkerControlStyle)
            :base(scopeMarkerControlStyle)
        {
            this.Init();
        }

        void Init()
        {
            // Name is set before the user-settings copy, so a name held in the settings copy can
            // replace it.
            this.Name = Resource.MarkerControlStyle_MarkerControlStyle_Marker_Control_Style;
            if (ScopeProjectBase.UseUserSettings)
            {
                // Copies the globally stored marker style into this instance, giving new tables
                // the user's last saved layout.
                this._SetCopy(ScopeUserSettings.Instance.MarkerControlStyle);
            }
        }

        #endregion

        #region [properties]


		/// <summary>
        /// Gets the scope state.
        /// </summary>
        /// <value>
        /// The scope state.
        /// </value>
        [XmlIgnore()]
        [Browsable(false)]
        public new ScopeViewState ScopeState 
        { 
            get 
            {
                // A direct cast: a ProjectState of another type throws InvalidCastException, while
                // null yields null.
                return (ScopeViewState)ProjectState;
            }
        }

        /// <summary>
        /// Gets the help string.
        /// </summary>
        /// <value>
        /// The help string.
        /// </value>
        [XmlIgnore()]
        [Browsable(false)]
        public string HelpString
        {
            get
            {
                return _HelpString;
            }
            internal set
            {
                // The backing field is written only when the value actually differs.
                if (HelpString != value)
                {
                    _HelpString = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [suppress messages].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [suppress messages]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore()]
        [Browsable(false)]
        public bool SuppressMessages
        {
            get
            {
                return _SuppressMessages;
            }
            set
            {
                // The container base is notified only on a real change, so setting the same value
                // twice raises no second notification.
                if (value != _SuppressMessages)
                {
                    _SuppressMessages = value;
                    ScopeMemberContainerBase.OnSuppressMessagesChanged(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether verify that duplicate names are to be permitted.
        /// </summary>
        /// <remarks>
        /// This property describes the function to check for unique names.
        /// default is false.
        /// </remarks>
        [XmlIgnore()]
        [Browsable(false)]
        public bool DisableNameCheck
        {
            get { return _DisableNameCheck; }
            set { _DisableNameCheck = value; }
        }

        #endregion
        
        #region [Events]

        ///<summary>
        /// event when request from parent to disconnect of the application
        ///</summary>
        internal event EventHandler RequestDisconnect;
        #region [IScopeMemberInternal.RequestDisconnect]
        /// <summary>
        /// Explicit interface implementation that forwards add/remove to the internal event, so
        /// subscribers through IScopeMemberInternal and internal code share one invocation list.
        /// </summary>
        event EventHandler IScopeMemberInternal.RequestDisconnect
        {
            add
            {
                RequestDisconnect += value;
            }
            remove
            {
                RequestDisconnect -= value;
            }
        }
        #endregion

        #endregion

        #region event related methods and functions
        /// <summary>
        /// Adds one Used row per channel, or one per interpreter when a channel has more than one.
        /// Example: a channel with two interpreters gives two interpreter rows and no channel row;
        /// a channel with zero or one gives a single channel row. It does not check for existing
        /// rows, so callers filter first when rows may already exist.
        /// </summary>
        void AddChannels(List<Channel> channels)
        {
            foreach (Channel channel in channels)
            {
                // Only counts above one split the channel; a single interpreter is shown through
                // its channel.
                if (channel.SubMember.OfType<AcquisitionInterpreter>().Count() > 1)
                {
                    foreach (AcquisitionInterpreter acquisitionInterpreter in channel.SubMember.OfType<AcquisitionInterpreter>())
                    {
                        this.AddMember(new MarkerTable_SingleContainer() { UsedValue = acquisitionInterpreter, Type = MarkerTable_ChooserType.Used });
                    }
                }
                else
                {
                    this.AddMember(new MarkerTable_SingleContainer() { UsedValue = channel, Type = MarkerTable_ChooserType.Used });
                }
            }
        }




        /// <summary>
        /// Adds the rows for each layer through AddChartLayer, which skips rows already present by
        /// Guid.
        /// </summary>
        void AddChartLayers(IEnumerable<ChartLayer> chartLayers)
        {
            foreach (ChartLayer chartLayer in chartLayers)
            {
                AddChartLayer(chartLayer);
            }
        }

        /// <summary>
        /// Rows come from each RefDataCollector of the layer; a layer with no collectors gets no
        /// row.
        /// </summary>
        void AddChartLayer(ChartLayer chartLayer)
        {
            foreach (RefDataCollector refDataCollector in chartLayer.GetSubMember<RefDataCollector>())
            {
                if (refDataCollector.SubMember.OfType<AcquisitionInterpreter>().Count() > 1)
                {
                    foreach (AcquisitionInterpreter acquisitionInterpreter in refDataCollector.SubMember.OfType<AcquisitionInterpreter>())
                    {
                        // Guid comparison keeps the same interpreter from being added twice when
                        // several collectors or repeated calls reach it.
                        if (!this.Any<MarkerTable_SingleContainer>(x => x.GuidUsedValue == acquisitionInterpreter.Guid))
                        {
                            this.AddMember(new MarkerTable_SingleContainer() { UsedValue = acquisitionInterpreter, Type = MarkerTable_ChooserType.Used });
                        }
                    }
                }
                else if (!this.Any<MarkerTable_SingleContainer>(x => x.GuidUsedValue == chartLayer.Guid))
                {
                    this.AddMember(new MarkerTable_SingleContainer() { UsedValue = chartLayer, Type = MarkerTable_ChooserType.Used });
                }
            }
        }




        /// <summary>
        /// Adds a row for a newly appeared marker, then refreshes difference rows if
        /// AutoMarkerDiffs is on.
        /// </summary>
        internal void AddMarkerToAutoTable(Marker marker)
        {
            // Null markers and markers that already have a row (by Guid) are ignored, and no diff
            // refresh happens in that case.
            if (marker == null || this.Any<MarkerTable_SingleContainer>(x => x.GuidUsedValue == marker.Guid))
                return;
            

            // PropertyUpdaterMarker instances never get a table row, matching the filter in
            // AutoFill.
            if (marker is PropertyUpdaterMarker)
            {
                return;
            }

            // SortPriority is the marker's index among all referenced markers minus 1000. Example:
            // the third marker (index 2) gets -998; a marker not in that list gets -1 - 1000 =
            // -1001. The negative offset keeps marker rows in reference order.
            MarkerTable_SingleContainer comp = new MarkerTable_SingleContainer() { UsedValue = marker, Type = MarkerTable_ChooserType.Marker, SortPriority = GetAllReferencedMarkers().ToList().IndexOf(marker) - 1000 };


            if (!this.SubMember.OfType<MarkerTable_SingleContainer>().Any(x => x.UsedValue == marker || x.GuidUsedValue == marker.Guid))
            {
                this.AddMember(comp);
            }

            // Runs whenever the marker passed the early checks, even if the row test below found a
            // match and nothing was added.
            if (this.AutoMarkerDiffs)
            {
                this.AutoFillMarkerDiffs();
            }
        }

        /// <summary>
        /// Collects all referenced markers.
        /// </summary>
        protected override void CollectAllReferencedMarkers(ref List<BaseMarker> markers)
        {
            // A null list is replaced with a new one, so callers may pass null and still receive a
            // result through the ref parameter.
            if (markers == null)
            {
                markers = new List<BaseMarker>();
            }
            // With no referenced member, or one that is neither Chart nor AxisGroup, the list is
            // returned unchanged.
            if (this.ReferencedMember != null)
            {
                Chart chart = this.ReferencedMember as Chart;
                if (chart != null)
                {
                    foreach (Marker marker in chart.GetAllMarker(true,true))
                    {
                        markers.Add(marker);
                    }
                }
                else
                {
                    AxisGroup axisGroup = this.ReferencedMember as AxisGroup;
                    // A disabled AxisGroup contributes no markers, which matches AutoFill skipping
                    // its channels.
                    if (axisGroup != null && axisGroup.Enabled)
                    {
                        foreach (Marker marker in axisGroup.GetAllMarker(true))
                        {
                            markers.Add(marker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike AddChannels, this adds a single row for the channel itself, without splitting by
        /// interpreter, and only when no row holds the same instance or Guid.
        /// </summary>
        internal void AddChannelToAutoTable(Channel channel)
        {
            MarkerTable_SingleContainer comp = new MarkerTable_SingleContainer() { UsedValue = channel, Type = MarkerTable_ChooserType.Used };

            if (!this.SubMember.OfType<MarkerTable_SingleContainer>().Any(x => x.UsedValue == channel || x.GuidUsedValue == channel.Guid))
            {
                this.AddMember(comp);
            }
        }

        /// <summary>
        /// method to add a chart layer from a scope container to the marker control style
        /// </summary>
        internal void AddChartLayerToAutoTable(ChartLayer chartLayer)
        {
            // Goes through the same Guid checks as AutoFill, so calling it for an already shown
            // layer adds nothing.
            AddChartLayer(chartLayer);
        }

        /// <summary>
        /// A member added to the project gets its row when the table shows the member that holds it.
        /// </summary>
        internal void AddedMember(MeasurementMemberBase member)
        {
            // Members outside the referenced container are ignored, and so is everything when the
            // reference is not a container at all.
            if (!(this.ReferencedMember is MeasurementMemberContainerBase referenced) || !referenced.Contains(member, true))
                return;
            // Only markers and channels get rows here; other member types are ignored.
            if (member is Marker marker)
                AddMarkerToAutoTable(marker);
            else if (member is Channel channel)
                AddChannelToAutoTable(channel);
        }

        /// <summary>
        /// The rows that show the removed member show the next one instead, or go when there is none.
        /// </summary>
        internal void UpdateSelection(MeasurementMemberBase removed, MeasurementMemberBase next)
        {
            // ToList takes a snapshot first, because RemoveMemberRange changes SubMember and would
            // otherwise break the enumeration.
            foreach (var row in this.SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue == removed).ToList())
            {
                // With a replacement the row keeps its place and settings; with none it is
                // removed.
                if (next != null)
                    row.UsedValue = next;
                else
                    this.RemoveMemberRange(new MeasurementMemberBase[] { row });
            }
        }
        #endregion

        #region Overrides of ScopeGroupContainer

        /// <summary>
        /// Called when [before referenced measurement member changed].
        /// </summary>
        protected override void OnBeforeReferencedMemberChanged()
        {
            // Mirrors OnReferencedMemberChanged: every handler and back reference set there is
            // removed here, so the old reference stops driving this table.
            base.OnBeforeReferencedMemberChanged();
            Chart chart = ReferencedMember as Chart;
            if (chart != null)
            {
                foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                {
                    // Without unsubscribing, enabling or disabling groups of the old chart would
                    // still add or remove rows in this table.
                    axisGroup.EnabledChanged -= AxisGroup_EnabledChanged;
                }
                chart.MemberContentChanged -= Chart_MemberContentChanged;
                // Clearing the back reference prevents the old chart from pointing at a style that
                // no longer follows it.
                chart.RefControlStyle = null;
            }
            else
            {
                AxisGroup axisGroup = ReferencedMember as AxisGroup;
                if (axisGroup != null)
                {
                    axisGroup.EnabledChanged -= AxisGroup_EnabledChanged;
                    axisGroup.RefControlStyle = null;
                }
            }
        }

        /// <summary>
        /// Called when [referenced measurement member changed].
        /// </summary>
        protected override void OnReferencedMemberChanged()
        {
            base.OnReferencedMemberChanged();
            if (this.ReferencedMember != null)
            {
                // The Guid is stored along with the reference, so it can be found again after
                // serialization.
                this.ReferencedMemberGuid = ReferencedMember.Guid;
                Chart chart = ReferencedMember as Chart;
                if (chart != null)
                {
					chart.RefControlStyle = this;
                    // Subscribing to content changes lets axis groups added later get their
                    // EnabledChanged handler through Chart_MemberContentChanged.
                    chart.MemberContentChanged += Chart_MemberContentChanged;

                    // Axis groups present now are subscribed directly; later ones come through
                    // Chart_MemberContentChanged.
                    foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                    {
                        axisGroup.EnabledChanged += AxisGroup_EnabledChanged;
                    }
                }
                else
                {
                    AxisGroup axisGroup = ReferencedMember as AxisGroup;
                    if (axisGroup != null)
                    {
						axisGroup.EnabledChanged += AxisGroup_EnabledChanged;
                        axisGroup.RefControlStyle = this;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [bind marker in rows changed].
        /// </summary>
        protected override void OnBindMarkerInRowsChanged()
        {
            base.OnBindMarkerInRowsChanged();
            // When messages are suppressed, the orientation change applies only to this instance
            // and the user is not asked.
            if (!this.SuppressMessages)
            {
                // A yes/no question with No as its default; a result that is not a StandardAnswer
                // counts as no.
                var answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(Resource.Message_MarkerControl_ChangeOrientation_Title, Resource.Message_MarkerControl_ChangeOrientation_Message, "MarkerTableChangeOrientation", StandardAnswers.No)) as StandardAnswer;
                if (answer != null && answer.Result == StandardAnswers.Yes)
                {
                    ((ScopeUserSettings.Instance.MarkerControlStyle as BaseMarkerControlStyle).MarkerInRows) = base.MarkerInRows;
                    ScopeUserSettings.Instance.Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Charts the member content changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ContentChangedArgs{MeasurementMemberBase}"/> instance containing the event data.</param>
        private void Chart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Keeps EnabledChanged subscriptions in step with the chart's axis groups as they are
            // added or removed; either list may be null.
            if (e.Added != null)
            {
                foreach (AxisGroup axisGroup in e.Added.OfType<AxisGroup>())
                {
                    axisGroup.EnabledChanged += AxisGroup_EnabledChanged;
                }
            }
            if (e.Removed != null)
            {
                foreach (AxisGroup axisGroup in e.Removed.OfType<AxisGroup>())
                {
                    axisGroup.EnabledChanged -= AxisGroup_EnabledChanged;
                }
            }
        }

        /// <summary>
        /// Axis group enabled changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AxisGroup_EnabledChanged(object sender, System.EventArgs e)
        {
            // Events from anything other than an AxisGroup are ignored.
            AxisGroup axisGroup = sender as AxisGroup;
            if (axisGroup != null)
            {
                if (axisGroup.Enabled)
                {
                    // Only channels that no row holds by instance are passed on, since AddChannels
                    // itself does not check for existing rows.
                    AddChannels(axisGroup.SubMember.OfType<Channel>().Where(x => !this.SubMember.OfType<MarkerTable_SingleContainer>().Any(y => y.UsedValue == x)).ToList());
                    List<Marker> markers = axisGroup.GetAllMarker(true);
                    foreach (Marker marker in markers.Where(x => !this.SubMember.OfType<MarkerTable_SingleContainer>().Any(y => y.UsedValue == x)))
                    {
                        // SortPriority uses the index in this group's marker list, so ordering is
                        // relative to this group rather than to all referenced markers.
                        this.AddMember(new MarkerTable_SingleContainer() { UsedValue = marker, Type = MarkerTable_ChooserType.Marker, SortPriority = markers.IndexOf(marker) - 1000 });
                    }

                    // add new MarkerTable_SingleContainer differences
                    if (this.AutoMarkerDiffs)
                    {
                        this.AutoFillMarkerDiffs();
                    }
                }
                else
                {
                    // Each channel is handled together with its interpreters, because rows may
                    // hold either one depending on how AddChannels split them.
                    foreach (Channel channel in axisGroup.Channels)
                    {
                        foreach (MeasurementMemberBase element in channel.SubMember.OfType<AcquisitionInterpreter>().Prepend<MeasurementMemberBase>(channel))
                        {
                            // Both single rows and pair rows that reference the element are
                            // removed; ToArray snapshots them before SubMember changes.
                            this.RemoveMemberRange(this.SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue == element).ToArray());
                            this.RemoveMemberRange(this.SubMember.OfType<MarkerTable_PairContainer>().Where(x => x.FirstElement == element || x.SecondElement == element).ToArray());
                        }
                    }
                    // GetAllMarker(false) here, not true as when enabling, so the set of markers
                    // removed may differ from the set added.
                    foreach (Marker marker in axisGroup.GetAllMarker(false))
                    {
                        this.RemoveMemberRange(this.SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue == marker).ToArray());
                        this.RemoveMemberRange(this.SubMember.OfType<MarkerTable_PairContainer>().Where(x => x.FirstElement == marker || x.SecondElement == marker).ToArray());
                    }
                }
            }
        }
        #endregion Overrides of ScopeGroupContainer


        #region Overrides of ScopeMemberContainerBase

        /// <summary>
        /// Applies the automatic fill.
        /// </summary>
        public override void AutoFill()
        {
            // The base fill runs first; rows added below come after whatever it produced.
            base.AutoFill();
            Chart chart = this.ReferencedMember as Chart;
            if (chart != null)
            {
                // Only channels of enabled axis groups are added, and layers are then added with
                // Guid checks that skip rows already present.
                AddChannels(chart.GetSubMember<AxisGroup>(x => x.Enabled).GetSubMember<Channel>().ToList());
                AddChartLayers(chart.GetSubMember<ChartLayer>());
            }
            else
            {
                AxisGroup axisGroup = this.ReferencedMember as AxisGroup;
                if (axisGroup != null && axisGroup.Enabled)
                    this.AddChannels(axisGroup.SubMember.OfType<Channel>().ToList());
            }

            // PropertyUpdaterMarker is filtered before indexing, so SortPriority counts only the
            // markers that get rows. Example: markers [A, P, B] with P filtered give A -1000 and B
            // -999.
            List<BaseMarker> markers = GetAllReferencedMarkers().Where(x => !(x is PropertyUpdaterMarker)).ToList();
            // Marker rows here are added without a check for existing rows.
            foreach (Marker marker in markers.OfType<Marker>()) 
            {
                this.AddMember(new MarkerTable_SingleContainer() { UsedValue = marker, Type = MarkerTable_ChooserType.Marker, SortPriority = markers.IndexOf(marker) - 1000 });
            }

            //add new MarkerTable_SingleContainer differences
            if (this.AutoMarkerDiffs)
            {
                this.AutoFillMarkerDiffs();
            }
        }

        #region Private Methods

        /// <summary>
        /// Overrides RaiseMessage
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"> MessageType </param>
        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            // The message is logged by the container base first and then raised through the normal
            // path.
            ScopeMemberContainerBase._LogMessage(this, message, type);
            base.RaiseMessage(message, type);
        }
        #endregion

        /// <summary>
        /// Called when [member content changed].
        /// </summary>
        /// <param name="add">The add.</param>
        /// <param name="remove">The remove.</param>
        protected override void OnMemberContentChanged(MeasurementMemberBase[] add, MeasurementMemberBase[] remove)
        {
            // Newly added IScopeMember children take on this container's SuppressMessages before
            // the base handles the change; removed members are left as they are.
            if (add != null)
            {
                foreach (var scopeMember in add.OfType<IScopeMember>())
                {
                    scopeMember.SuppressMessages = this.SuppressMessages;
                }
            }

            base.OnMemberContentChanged(add, remove);
        }
        #endregion


        #region [old obsolete interpreter methods]
        /// <summary>
        /// Always returns null; no lookup is done.
        /// </summary>
        public AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            return null;
        }

        /// <summary>
        /// Always reports failure with a null interpreter.
        /// </summary>
        public bool FindInterpreter(Guid guid, out AcquisitionInterpreter acquisitionInterpreter)
        {
            acquisitionInterpreter = null;
            return false;
        }
        #endregion

        protected override bool GetLoadType(XmlReader reader, out Assembly asmbl, out Type type)
        {
            // Row element names map straight to the row types in their own assembly; any other
            // element is resolved by the base implementation.
            if (reader.Name == "MarkerTable_SingleContainer")
            {
                type = typeof(MarkerTable_SingleContainer);
                asmbl = type.Assembly;
                return true;
            }
            if (reader.Name == "MarkerTable_PairContainer")
            {
                type = typeof(MarkerTable_PairContainer);
                asmbl = type.Assembly;
                return true;
            }


            return base.GetLoadType(reader, out asmbl, out type);
        }
    }
}
