/*
 * Keeps a scope project's members wired to one another as they join or leave any level of the
 * project tree. A member added to the project directly arrives through OnSubMemberAdded, and one
 * added deeper arrives through the SubMemberContentChanged handler. Both paths walk its subtree
 * children first and hand each member to AddedMember, which dispatches by type to an Added handler
 * that assigns colors, subscribes events, resolves GUID references and fills marker tables.
 * Removal runs the other way: the removed member and then every member below it go through
 * OnSubMemberRemoved, which unsubscribes and releases resources per type. A display color of Plum
 * is treated as not yet chosen and is replaced from the free channel or marker color pool.
 */
using System;
using System.Drawing;
using System.Linq;
using TwinCAT.Ads;



using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;


using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using System.Windows.Forms;
using TwinCAT.Utilities;




using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;

namespace TwinCAT.Measurement.Scope.API.Model
{
	/// <summary>
	/// Implementation of the ScopeProject Object-Model for the TwinCAT Measurement Scope Solution
	/// </summary>
	public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember, IDisposable
  {
    /// <summary>
    /// A project of the given file version; it hears of the members that join or leave any
    /// container below it.
    /// </summary>
    protected ScopeProjectBase(Version version, bool handleExceptions)
      : base(version, handleExceptions)
    {
      // Registers this instance in the ProjectTable under its Namespace, then subscribes the relay
      // that passes membership changes of nested containers on to the same add and remove logic
      // that direct members get.
      ProjectTable.Instance[Namespace] = this;
      SubMemberContentChanged += ScopeProjectBase_SubMemberContentChanged;
    }

    /// <summary>
    /// Copy constructor: the copy registers itself under its Namespace and subscribes its own
    /// relay, just as the other constructor does, so the copy receives its own later membership
    /// changes.
    /// </summary>
    protected ScopeProjectBase(ScopeProjectBase org)
      : base(org)
    {
      ProjectTable.Instance[Namespace] = this;
      SubMemberContentChanged += ScopeProjectBase_SubMemberContentChanged;
    }

    /// <summary>
    /// Backing field of SuppressMessages; like the property, it is not written to XML.
    /// </summary>
    private bool _SuppressMessages;

    /// <summary>
    /// Whether questions and messages of the project and its members are answered silently.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    [System.ComponentModel.Browsable(false)]
    public bool SuppressMessages
    {
      get { return _SuppressMessages; }
      set
      {
        // Only a real change notifies the containers, so assigning the current value again raises
        // no second notification.
        if (value != _SuppressMessages)
        {
          _SuppressMessages = value;
          ScopeMemberContainerBase.OnSuppressMessagesChanged(this);
        }
      }
    }

    /// <summary>
    /// Fixed help key for the project node; it is excluded from XML and hidden from property grids.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    [System.ComponentModel.Browsable(false)]
    public string HelpString
    {
      get { return "ScopeView_ScopeNode"; }
    }

    #region Event_Handler

    #region Validationn Events

    #region Channels

    protected virtual void AddedChannel(Channel channel)
    {
      ValidateFeatureInter(Features.NewChannel);
      // Plum marks a color not yet chosen, so such a channel gets the next free channel color. Any
      // other color is recorded as taken, but only when the used-color collection exists, so that
      // later channels avoid it.
      if (channel.DisplayColor == System.Drawing.Color.Plum)
      {
        channel.DisplayColor = GetFreeChannelColor();
      }
      else if (_usedChannelColors != null)
      {
        AddUsedChannelColor(channel.DisplayColor);
      }

      channel.DisplayColorChanged += ChannelColorItem_DisplayColorChanged;
      // These validating handlers are temporary: until AddedChannelCompleted removes them, any
      // attempt to enable the channel and any fill mode change is cancelled. A style without a
      // series substyle gets only the enable guard.
      channel.EnabledValidating += Channel_EnabledValidating;
      var seriesStyle = channel.Style?.SubStyle<SeriesStyle>();
      if (seriesStyle != null)
      {
        seriesStyle.FillModeValidating += SeriesStyle_FillModeValidating;
      }
      // The first marker control style of the project's marker container acts as the global one,
      // and each marker table below it gets the channel so it can resolve a GUID that may point at
      // it.
      var markerContainer = FirstOrDefault<MarkerContainer>();

      if (markerContainer != null)
      {
        var GlobalMarkerControlStyle = markerContainer.FirstOrDefault<MarkerControlStyle>();

        if (GlobalMarkerControlStyle != null)
        {
          foreach (var table in GlobalMarkerControlStyle.GetSubMember<MarkerTable_Container>())
          {
            table.SetElementForGuid(channel);
          }
        }
      }

      // For auto tables, the channel is looked up in the first direct chart with ChannelDimensions
      // 1 that contains it, then in that chart's first axis group containing it. Only if that axis
      // group is enabled does the channel join the auto tables referencing that chart or axis
      // group. Example: channel X in enabled axis group A of chart C joins a table referencing C
      // but not one referencing chart D.
      if (markerContainer != null)
      {
        var dependency = subMember.OfType<Chart>().Where(x => x.Contains(channel, true) && x.ChannelDimensions == 1).FirstOrDefault();
        MeasurementMemberContainerBase axisGroupOrChart = null;
        if (dependency != null)
        {
          axisGroupOrChart = dependency.SubMember.OfType<AxisGroup>().Where(x => x.Contains(channel, true)).FirstOrDefault();
        }
        var axisGroup = axisGroupOrChart as AxisGroup;
        if (axisGroup != null && axisGroup.Enabled)
        {
          var autoTables = markerContainer.SubMember.OfType<MarkerControlStyle>().Where(x => x.ReferencedMember != null);
          foreach (var autoTable in autoTables)
          {
            if (autoTable.ReferencedMember == dependency || autoTable.ReferencedMember == axisGroup)
            {
              autoTable.AddChannelToAutoTable(channel);
            }
          }
        }
      }

      // Apart from the auto tables, every marker control style in any direct marker container is
      // told about the new channel.
      var markerContainers = subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>());
      foreach (var item in markerContainers)
      {
        item.AddedMember(channel);
      }
    }

    /// <summary>
    /// An chan was added completed. An chan is added by file or be tried to add by security reason completed.
    /// </summary>
    /// <param name="Channel"></param>
    protected virtual void AddedChannelCompleted(Channel Channel)
    {
      // Undoes the temporary subscriptions made in AddedChannel; after this the project no longer
      // cancels enabling the channel or changing its fill mode.
      Channel.EnabledValidating -= Channel_EnabledValidating;
      var seriesStyle = Channel.Style?.SubStyle<SeriesStyle>();
      if (seriesStyle != null)
      {
        seriesStyle.FillModeValidating -= SeriesStyle_FillModeValidating;
      }
    }

    /// <summary>
    /// Disables a freshly added channel that its chart rejects. The check runs only when a direct
    /// chart contains the channel, the channel is enabled and the scope state is above Invalid.
    /// Setting Enabled to false passes Channel_EnabledValidating, which cancels only true.
    /// </summary>
    protected virtual void CheckAddedChannel(Channel channel)
    {
      var chart = this.SubMember.OfType<Chart>().Where(x => x.Contains(channel, true)).FirstOrDefault();
      if (chart != null && channel.Enabled && ScopeState > ScopeViewState.Invalid && !chart.TryValidate(channel))
      {
        channel.Enabled = false;
      }
    }

    /// <summary>
    /// Cancels every fill mode change while a channel is being added.
    /// </summary>
    protected virtual void SeriesStyle_FillModeValidating(object sender, ValidatingEventArgs e)
    {
      e.Cancel = true;
    }

    /// <summary>
    /// Cancels only attempts to set Enabled to true; disabling goes through, and a value that is
    /// not a bool is left alone.
    /// </summary>
    protected virtual void Channel_EnabledValidating(object sender, ValidatingEventArgs e)
    {
      if ((e.Value is bool value) && value)
      {
        e.Cancel = true;
      }
    }

    #endregion Channels

    #region Digital Style

   




    #endregion Digital Style

    #region Acquisition

    /// <summary>
    /// Remembers the pool as the project's data pool and lets it ask the project whether an
    /// acquisition is still in use; a null pool is ignored.
    /// </summary>
    protected virtual void AddedDataPool(DataPool dataPool)
    {
      if (dataPool != null)
      {
        _DataPool = dataPool;
        dataPool.IsAcquisitionUsed += new DataPool.DelIsAcquisitionUsed(IsAcquisitionUsed);
      }
    }

    protected virtual void AddedAcquisition(Acquisition acquisition)
    {
      // Binds the new acquisition to each interpreter pair that GetSubInterpreter reports for the
      // project, with one SetAcquisition call per pair, before the type-specific wiring below.
      foreach (var t in GetSubInterpreter(this))
      {
        SetAcquisition(t.Item1, t.Item2, acquisition);
      }

      if (acquisition is AdsAcquisition adsacq)
      {
        AddedAdsAcquisition(adsacq);
      }

      if (acquisition is Sequence sequence)
      {
        AddedSequence(sequence);
      }

      // Name relation info is created only for members added outside XML reading, and only if none
      // exists yet, so loading a file does not create a second one.
      if (onReadXML == false)
        if (acquisition.SubMember.Any(x => x is NameRelationInfo) == false)
        {
          acquisition.CreateNameRelationInfo();
        }
    }

    protected virtual void AddedSequence(Sequence sequence)
    {
      // Loads data only for an empty sequence, one with SampleCount 0, that has a source: a data
      // file path, or a reference file path on an IoT file sequence. A sequence that already holds
      // samples is not reloaded.
      if (sequence != null && sequence.SampleCount == 0)
      {
        if (!string.IsNullOrEmpty(sequence.DataFilePath) ||
            (sequence is IotFileSequence iotFileSequence && !string.IsNullOrEmpty(iotFileSequence.RefFilePath)))
        {
          sequence.LoadData(false);
        }
      }
    }

    private void AddedAdsAcquisition(AdsAcquisition adsacq)
    {
      // All four properties that identify the target share one validating handler, so a change of
      // index group, index offset, target port or symbol name is checked the same way.
      adsacq.IndexGroupValidating += new EventHandler<ValidatingEventArgs>(ADSAcquisitions_ValidateSymbolChange);
      adsacq.IndexOffsetValidating += new EventHandler<ValidatingEventArgs>(ADSAcquisitions_ValidateSymbolChange);
      adsacq.TargetPortValidating += new EventHandler<ValidatingEventArgs>(ADSAcquisitions_ValidateSymbolChange);
      adsacq.SymbolNameValidating += new EventHandler<ValidatingEventArgs>(ADSAcquisitions_ValidateSymbolChange);
    }

    #endregion Acquisition

    #region AcquisitionInterpreter

    protected virtual void AddedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
    {
      // Counts the interpreter's use of its acquisition once; the ReferenceCounted flag keeps an
      // interpreter that is added again from raising the count a second time.
      if (acquisitionInterpreter.Acquisition != null && !acquisitionInterpreter.ReferenceCounted)
      {
        acquisitionInterpreter.Acquisition.ReferenceCount++;
        acquisitionInterpreter.ReferenceCounted = true;
      }

      acquisitionInterpreter.AcquisitionGUIDChanged += AcquisitionInterpreter_AcquisitionGUIDChanged;

      // A missing or stale acquisition is resolved at once by running the GUID change handler
      // directly, as if the GUID had just changed.
      if (acquisitionInterpreter.Acquisition == null || acquisitionInterpreter.Acquisition.Guid != acquisitionInterpreter.AcquisitionGUID)
      {
        AcquisitionInterpreter_AcquisitionGUIDChanged(acquisitionInterpreter, EventArgs.Empty);
      }

      // An acquisition not yet in the data pool is merged. If the pool already holds one with the
      // same target, the interpreter is pointed at that one by GUID and the duplicate loses its
      // icon. Otherwise it is added, and if the pool still does not directly contain it, the
      // interpreter takes the pool's acquisition with the same target.
      if (acquisitionInterpreter.Acquisition != null && !DataPool.SubMember.Contains(acquisitionInterpreter.Acquisition))
      {
        if (DataPool.FindAcquistionWithSameTarget(acquisitionInterpreter.Acquisition, out Acquisition foundAcquisition))
        {
          acquisitionInterpreter.Acquisition.Icon = null;
          acquisitionInterpreter.AcquisitionGUID = foundAcquisition.Guid;
        }
        else
        {
          DataPool.AddMember(acquisitionInterpreter.Acquisition);
          if (!DataPool.Contains(acquisitionInterpreter.Acquisition, false))
          {
            acquisitionInterpreter.Acquisition = DataPool.AcquisitionWithSameTarget(acquisitionInterpreter.Acquisition);
          }
        }
      }
      //Handle Environment VS Hierarchy//
      acquisitionInterpreter.VSHierarchySettings = GetHierarchyVisibility(acquisitionInterpreter, null);

      acquisitionInterpreter.BeforeAcquisitionChanged += Ai_BeforeAcquisitionChanged;
      acquisitionInterpreter.AcquisitionChanged += Ai_AcquisitionChanged;

      // Running the change handler once after subscribing brings the project up to date with the
      // acquisition the interpreter holds now.
      Ai_AcquisitionChanged(acquisitionInterpreter, EventArgs.Empty);
      if (onReadXML == false)
      {
        if (acquisitionInterpreter.SubMember.Any(x => x is NameRelationInfo) == false)
        {
          acquisitionInterpreter.CreateNameRelationInfo();
        }
      }
    }

    #endregion AcquisitionInterpreter

    #region DigitalStyle

    protected virtual void AddedDigitalStyle(DigitalStyle digitalStyle)
    {
      // Digital styles draw from and record into the same channel color pool as channels and
      // shapes.
      if (digitalStyle.DisplayColor == System.Drawing.Color.Plum)
      {
        digitalStyle.DisplayColor = GetFreeChannelColor();
      }
      else if (_usedChannelColors != null)
      {
        AddUsedChannelColor(digitalStyle.DisplayColor);
      }

      digitalStyle.DisplayColorChanged += ChannelColorItem_DisplayColorChanged;
    }

    #endregion DigitalStyle

    #region Marker

    protected virtual void AddedMarker(Marker marker)
    {
      // Markers draw from a separate marker color pool; a color that is not Plum is not recorded
      // anywhere here.
      if (marker.DisplayColor == Color.Plum)
      {
        marker.DisplayColor = GetFreeMarkerColor();
      }

      marker.DisplayColorChanged += MarkerColorItem_DisplayColorChanged;

      var markerContainer = subMember.OfType<MarkerContainer>().FirstOrDefault();
      if (markerContainer != null)
      {
        // Finds which member holds the marker. It is the project if the project's own marker
        // container holds it directly, otherwise the first chart whose marker container holds it,
        // otherwise the first axis group in that chart whose marker container holds it. The search
        // stops at the first match.
        MeasurementMemberContainerBase container = null;
        if (markerContainer.Contains(marker, false))
        {
          container = this;
        }
        else
        {
          foreach (var chart in this.SubMember.OfType<Chart>())
          {
            if (chart.SubMember.OfType<MarkerContainer>().Any(x => x.Contains(marker, true)))
            {
              container = chart;
            }
            else
            {
              foreach (var axisGroup in chart.SubMember.OfType<AxisGroup>())
              {
                if (axisGroup.SubMember.OfType<MarkerContainer>().Any(x => x.Contains(marker, true)))
                {
                  container = axisGroup;
                  break;
                }
              }
            }
            if (container != null)
            {
              break;
            }
          }
        }

        // Auto tables are not filled while XML is being read.
        if (!onReadXML)
        {
          var autoTables = markerContainer.SubMember.OfType<MarkerControlStyle>().Where(x => x.ReferencedMember != null);
          foreach (var autoTable in autoTables)
          {
            // An auto table takes the marker when its referenced member is the marker's holder,
            // lies below it, or is a chart containing it. Example: a marker in axis group A of
            // chart C joins tables referencing A or C; a marker held by the project joins tables
            // referencing any chart or axis group.
            if (autoTable.ReferencedMember != container && !container.Contains(autoTable.ReferencedMember, true))
            {
              if ((autoTable.ReferencedMember is Chart chart) == false || chart.Contains(container, true) == false)
              {
                continue;
              }
            }
            // A marker inside a disabled axis group is kept out of the table, while a marker in no
            // axis group is added.
            var autoMarkerToFind = subMember.OfType<Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>()).Where(x => x.Contains(marker, true)).FirstOrDefault();
            if (autoMarkerToFind == null || autoMarkerToFind.Enabled)
            {
              autoTable.AddMarkerToAutoTable(marker);
            }
          }
        }

        // As for channels, each marker table under the global marker control style gets the marker
        // so it can resolve a GUID that may point at it.
        var GlobalMarkerControlStyle = markerContainer.FirstOrDefault<MarkerControlStyle>();
        if (GlobalMarkerControlStyle != null)
        {
          foreach (var table in GlobalMarkerControlStyle.GetSubMember<MarkerTable_Container>())
          {
            table.SetElementForGuid(marker);
          }
        }
      }
      // Every marker control style in any direct marker container is told about the marker,
      // whether or not XML is being read.
      var markerContainers = subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>());
      foreach (var item in markerContainers)
      {
        item.AddedMember(marker);
      }
    }

    protected virtual void AddedMarkerTableContainer(MarkerTable_Container container)
    {
      // The container resolves element GUIDs through the project; the handler is in place before
      // the container is refreshed once.
      container.ElementGuidChanged += Container_ElementGuidChanged;
      _RefreshMarkerTableContainer(container);
    }

    void Container_ElementGuidChanged(object sender, ElementGUIDEventArgs e)
    {
      // Looks up the element with the given GUID in the project and hands it back through the
      // event args.
      e.Element = InteractionHelper.FindElement(this, e.ElementGuid);
    }

    #endregion Marker

    #region MarkerControl

    protected virtual void AddedMarkerControlStyle(MarkerControlStyle markerControlStyle)
    {
      // Resolves a missing or stale reference by GUID among the direct charts and their axis
      // groups. The loops do not stop at a hit, so with duplicate GUIDs the last match wins. An
      // axis group added after the style is resolved by AddedAxisGroup instead.
      if (markerControlStyle.ReferencedMember == null ||
          markerControlStyle.ReferencedMember.Guid != markerControlStyle.ReferencedMemberGuid)
      {
        foreach (Chart chart in this.SubMember.OfType<Chart>())
        {
          if (chart.Guid == markerControlStyle.ReferencedMemberGuid)
          {
            markerControlStyle.ReferencedMember = chart;
          }
          foreach (var axisGroup in chart.SubMember.OfType<AxisGroup>())
          {
            if (axisGroup.Guid == markerControlStyle.ReferencedMemberGuid)
            {
              markerControlStyle.ReferencedMember = axisGroup;
            }
          }
        }
      }
    }

    #endregion MarkerControl

    #region Shape

    protected virtual void AddedShape(ScopeShape scopeShape)
    {
      // Shapes share the channel color pool; a color that is already chosen is added straight to
      // the used colors rather than through AddUsedChannelColor.
      if (scopeShape.DisplayColor == Color.Plum)
      {
        scopeShape.DisplayColor = GetFreeChannelColor();
      }
      else if (_usedChannelColors != null)
      {
        _usedChannelColors.Add(scopeShape.DisplayColor);
      }

      scopeShape.DisplayColorChanged += ChannelColorItem_DisplayColorChanged;
    }
    #endregion Shape


    #region OverviewChart

    protected virtual void AddedOverviewChart(OverviewChart overviewChart)
    {
      // Copies every time marker of the project's first marker container into the overview chart
      // and skips those it already has, so a repeated add creates no duplicates.
      var markerContainer = subMember.OfType<MarkerContainer>().FirstOrDefault();
      if (markerContainer != null)
      {
        foreach (var timeMarker in markerContainer.SubMember.OfType<TimeMarker>())
        {
          if (!overviewChart.Markers.Contains(timeMarker))
          {
            overviewChart.AddMarker(timeMarker);
          }
        }
      }
    }

    #endregion OverviewChart

    protected virtual void AddedAxisGroup(AxisGroup axisGroup)
    {
      // Subscribes the marker window events and completes each marker control style whose
      // reference GUID names this axis group, which covers styles added before the axis group.
      axisGroup.AddToMarkerWindow += Member_AddToMarkerWindow;
      axisGroup.CollectAllMarker += Member_CollectAllMarker;

      var markerControlStyles = subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>());
      foreach (var markerControlStyle in markerControlStyles)
      {
        if (markerControlStyle.ReferencedMemberGuid == axisGroup.Guid)
        {
          markerControlStyle.ReferencedMember = axisGroup;
        }
      }
    }

    protected virtual void AddedChartLayer(ChartLayer chartLayer)
    {
      // Registers the layer with the auto marker tables and keeps that registration in step as
      // RefDataCollectors come and go.
      _AddChartLayerInAutoMarkerTables(chartLayer);
      chartLayer.MemberContentChanged += ChartLayer_MemberContentChanged;
    }

    private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      if (sender is ChartLayer chartLayer)
      {
        if (e.Added.OfType<RefDataCollector>().Any())
        {
          _AddChartLayerInAutoMarkerTables(chartLayer);
        }
        if (e.Removed.OfType<RefDataCollector>().Any())
        {
          // The layer leaves the auto tables only when its last RefDataCollector is gone.
          if (!chartLayer.Any<RefDataCollector>())
          {
            _CleanChartLayerFromAutoMarkerTables(chartLayer);
          }
        }
      }
    }

    protected void AddedAnchorTimeMember(AnchorTimeBase chartLayer)
    {
      // Only an anchor with a connected time member GUID needs its member looked up.
      if (chartLayer.ConnectedTimeMemberGuid != Guid.Empty)
      {
        _RefreshMemberIfEqual(chartLayer);
      }
    }

    protected void _RefreshMemberIfEqual(AnchorTimeBase anchorTimeBaseMember)
    {
      // Searches for the anchor's connected member in a fixed order: trigger modules under trigger
      // groups, each module's release infos, all time markers, then direct charts. The first
      // member for which the anchor's own refresh reports a match ends the search.
      foreach (var triggerModule in GetSubMember<TriggerModule, TriggerGroup>())
      {
        if (anchorTimeBaseMember._RefreshMemberIfEqual(triggerModule))
        {
          return;
        }
        foreach (var trigger in triggerModule.GetTriggerReleaseInfos())
        {
          if (anchorTimeBaseMember._RefreshMemberIfEqual(trigger))
          {
            return;
          }
        }
      }
      foreach (var member in this.GetAllMarker<TimeMarker>(true, true))
      {
        if (anchorTimeBaseMember._RefreshMemberIfEqual(member))
        {
          return;
        }
      }
      foreach (var member in GetSubMember<Chart>())
      {
        if (anchorTimeBaseMember._RefreshMemberIfEqual(member))
        {
          return;
        }
      }
    }

    #region BaseOverride
    /// <summary>
    /// A member that joins the project directly is announced with all the members below it.
    /// </summary>
    protected override void OnSubMemberAdded(MeasurementMemberBase Added)
    {
      base.OnSubMemberAdded(Added);
      AddedWithSubMembers(Added);
    }

    /// <summary>
    /// Members that join or leave a container below the project are announced to the project
    /// as if they were its own, each with the members below it.
    /// </summary>
    private void ScopeProjectBase_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
    {
      // A member removed from the project itself is left to the override, but the members below it
      // are still removed one by one in pre-order. Example: removing chart C, which holds axis
      // group A with channel X, runs OnSubMemberRemoved for A and then for X.
      foreach (var removed in e.Removed)
      {
        if (e.Container != this)
        {
          OnSubMemberRemoved(removed);
        }
        foreach (var member in Below(removed))
        {
          OnSubMemberRemoved(member);
        }
      }
      // Members added to the project's own list are skipped here because OnSubMemberAdded already
      // wires them with their subtree.
      if (e.Container != this)
      {
        foreach (var added in e.Added)
        {
          AddedWithSubMembers(added);
        }
      }
    }

    private void AddedWithSubMembers(MeasurementMemberBase Added)
    {
      // The members below come first, so a channel is checked with its interpreters bound.
      foreach (var member in (Added as MeasurementMemberContainerBase)?.GetSubMember() ?? Enumerable.Empty<MeasurementMemberBase>())
      {
        AddedWithSubMembers(member);
      }
      AddedMember(Added);
    }

    /// <summary>
    /// Lazy pre-order walk over all members below the given one, not including it; a member that is
    /// not a container yields nothing.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<MeasurementMemberBase> Below(MeasurementMemberBase member)
    {
      foreach (var sub in (member as MeasurementMemberContainerBase)?.GetSubMember() ?? Enumerable.Empty<MeasurementMemberBase>())
      {
        yield return sub;
        foreach (var inner in Below(sub))
          yield return inner;
      }
    }

    /// <summary>
    /// Hands a member that joined the project to the handler of its kind; the counterpart of
    /// <see cref="OnSubMemberRemoved"/>.
    /// </summary>
    private void AddedMember(MeasurementMemberBase Added)
    {
      // Every member gets name validation, and OnSubMemberRemoved unsubscribes it again.
      Added.NameValidating += new EventHandler<ValidatingEventArgs>(Member_NameValidating);
      // Anchor handling is separate from the chain below, so an anchor that is also one of those
      // kinds gets both treatments.
      if (Added is AnchorTimeBase anchorTimeMember)
      {
        AddedAnchorTimeMember(anchorTimeMember);
      }
      // Only the first matching type in this chain is handled, so the order matters for a member
      // matching several. A channel runs through AddedChannel, the check and AddedChannelCompleted
      // in that order, so the temporary validating handlers are active exactly while the check
      // runs.
      if (Added is Chart)
      {
        AddedChart(Added as Chart);
      }
      else if (Added is OverviewChart)
      {
        AddedOverviewChart(Added as OverviewChart);
      }
      else if (Added is Acquisition)
      {
        AddedAcquisition(Added as Acquisition);
      }
      else if (Added is AcquisitionInterpreter)
      {
        AddedAcquisitionInterpreter(Added as AcquisitionInterpreter);
      }
      else if (Added is Channel)
      {
        AddedChannel(Added as Channel);
        CheckAddedChannel(Added as Channel);
        AddedChannelCompleted(Added as Channel);
      }
      else if (Added is DigitalStyle)
      {
        AddedDigitalStyle(Added as DigitalStyle);
      }
      else if (Added is MarkerTable_Container)
      {
        AddedMarkerTableContainer(Added as MarkerTable_Container);
      }
      else if (Added is MarkerControlStyle)
      {
        AddedMarkerControlStyle(Added as MarkerControlStyle);
      }
      else if (Added is Marker)
      {
        AddedMarker(Added as Marker);
      }
      else if (Added is ScopeShape)
      {
        AddedShape(Added as ScopeShape);
      }
      else if (Added is AxisGroup)
      {
        AddedAxisGroup(Added as AxisGroup);
      }
      else if (Added is ChartLayer)
      {
        AddedChartLayer(Added as ChartLayer);
      }
      else if (Added is DataPool)
      {
        AddedDataPool(Added as DataPool);
      }
    }

    /// <summary>
    /// Wires a chart that joined the project to it; <see cref="RemovedChart"/> unwires it.
    /// </summary>
    protected virtual void AddedChart(Chart chart)
    {
      chart.MasterChartChanged += Chart_MasterChartChanged;
      chart.AddToMarkerWindow += Member_AddToMarkerWindow;
      chart.CollectAllMarker += Member_CollectAllMarker;
    }

    protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
    {
      // Only a call made while the lock is free takes it; a call made while it is held leaves it
      // alone. As a result, RemoveAcquistionIfEmpty runs once, after the base removal, and only in
      // the call that took the lock.
      bool lockAcq = false;
      if (LockRemoveAcquistions == false)
      {
        lockAcq = true;
        LockRemoveAcquistions = true;
      }
      Removed.NameValidating -= new EventHandler<ValidatingEventArgs>(Member_NameValidating);

      if (Removed is IAcquisitionInterpreterRefencer aridRemovedRef)
      {
        RemovedAcqInterpreterReferencer(aridRemovedRef);
      }
      // A removed layer releases its layer window model.
      if (Removed is ChartLayerBase removedLayer)
      {
        if (removedLayer != null)
        {
          removedLayer.LayerWindowModel?.Dispose();
        }
      }
      if (Removed is Chart)
      {
        RemovedChart(Removed as Chart);
      }
      else if (Removed is Acquisition)
      {
        RemovedAcquisition(Removed as Acquisition);
      }
      else if (Removed is AcquisitionInterpreter)
      {
        RemovedAcquisitionInterpreter(Removed as AcquisitionInterpreter);
      }
      else if (Removed is Channel)
      {
        RemovedChannel(Removed as Channel);
      }
      else if (Removed is DigitalStyle)
      {
        RemovedDigitalStyle(Removed as DigitalStyle);
      }
      else if (Removed is MarkerTable_Container)
      {
        RemovedMarkerTableContainer(Removed as MarkerTable_Container);
      }
      else if (Removed is Marker)
      {
        RemovedMarker(Removed as Marker);
      }
      else if (Removed is ScopeShape)
      {
        RemovedShape(Removed as ScopeShape);
      }
      else if (Removed is AxisGroup)
      {
        RemovedAxisGroup(Removed as AxisGroup);
      }
      else if (Removed is ChartLayer)
      {
        RemovedChartLayer(Removed as ChartLayer);
      }
      else if (Removed is DataPool)
      {
        RemovedDataPool(Removed as DataPool);
      }
      // The base removal runs after the type handlers, and the check for an acquisition left empty
      // runs after the base removal.
      base.OnSubMemberRemoved(Removed);
      if (lockAcq)
      {
        RemoveAcquistionIfEmpty(Removed);
        LockRemoveAcquistions = false;
      }
    }

    internal virtual void RemovedAcqInterpreterReferencer(IAcquisitionInterpreterRefencer acquisitionInterpreterRefencer)
    {
      // Unsubscribes the referencer and then clears its interpreter reference with the GUID
      // validating handler attached only for that assignment; the finally block detaches the
      // handler even if the assignment throws.
      acquisitionInterpreterRefencer.AcquisitionOrInterpreterChanged -= new EventHandler(IAcquisitionInterpreterReferencer_ReusedAcquisitionOrInterpreterChanged);
      acquisitionInterpreterRefencer.AcquisitionOrInterpreterValidating -= new EventHandler<ValidatingEventArgs>(ValidateReusedAcquisitionOrInterpreterGuid);

      if (acquisitionInterpreterRefencer.ReferencedAcquisitionInterpreter != null)
      {
        try
        {
          acquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuidValidating += new EventHandler<ValidatingEventArgs>(AcquisitionInterpreterRefencer_InterpreterGUIDValidating);
          acquisitionInterpreterRefencer.ReferencedAcquisitionInterpreter = null;
        }
        finally
        {
          acquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuidValidating -= new EventHandler<ValidatingEventArgs>(AcquisitionInterpreterRefencer_InterpreterGUIDValidating);
        }
      }
    }

    protected virtual void RemovedChart(Chart chart)
    {
      // Mirrors AddedChart: disposes the chart's settings model, clears the project callbacks the
      // chart holds and unsubscribes the chart's events.
      chart.ChartSettingsModel?.Dispose();
      chart.GetTriggerGroupsFromProject = null;

      chart.GetMarkerContainerFromProject = null;
      chart.GetMarkerImageSpace = null;
      chart.ContainsImageAcquisition = null;
      chart.GetRecordTime = null;
      chart.MasterChartChanged -= Chart_MasterChartChanged;
      chart.AddToMarkerWindow -= Member_AddToMarkerWindow;

      chart.CollectAllMarker -= Member_CollectAllMarker;
    }
    #endregion BaseOverride
    #endregion Validationn Events
    #endregion Event_Handler
  }
}
