/*
 * Takes content dropped or pasted onto a chart, and members moved from other containers, and turns
 * them into chart members. _Copy sorts each element by kind during its loop. It builds some
 * members at once and only flags others, then adds those after the loop in bulk through the
 * CreateInterpreter, CreateChannels and CreateAxis chain. Live display is paused around the
 * structural changes and restarted or refreshed afterwards. _Move follows the same pattern for
 * members taken out of their parents. Markers are gathered into one MarkerContainer per chart,
 * which _AddMember keeps by merging any second container into the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using static TwinCAT.Measurement.ProjectBase.MeasurementMemberBase;
#pragma warning disable CS1591
namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract partial class Chart : AnchorTimeBase
    {
        #region Copy

        /// <summary>
        /// Kopiert die angegebenen Daten rekursiv in das aktuelle <see cref="Chart"/>.
        /// </summary>
        /// <param name="Elements">Daten, die kopiert werden sollen.</param> 
        /// <param name="UseOneParent">Gibt an, ob die enthaltenen Member in nur ein Elternelement eingefügt
        /// werden sollen bzw. jedes in ein eigenständiges <see cref="AxisGroup"/>-Objekt.</param>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            // The loop classifies the refreshed list returned for this chart's Namespace, not the
            // raw Elements.
            var elements = InteractionHelper.RefreshGuidDropData(Elements, Namespace);
            // Stays null until a channel is accepted; the code after the loop treats null as "no
            // channels to add".
            List<Channel> channels = null;
            // Turns false once a foreign element could not be disconnected. Because of the
            // short-circuit &&, TryDisconnect is then not called again for later elements.
            bool isOwnedElements = true;

            // start decides whether the display is started or refreshed at the end. The other
            // three flags record which element kinds are rebuilt from elements after the loop
            // instead of inside it.
            bool start = false;
            bool DoIntep = false;
            bool doAxisGroup = false;
            bool GetData = false;

            foreach (var elm in elements)
            {
                if (elm is string data1)
                {
                    // Classifies the string; for MemberBaseXML the parsed member comes back
                    // through the out parameter.
                    var type = (StringType)InteractionHelper.GetStringType(data1, out MeasurementMemberBase member);
                    if (type == StringType.TargetBrowserXML)
                    {
                        List<Acquisition> acqs = null;

                        try
                        {
                            // A parse error is reported through Errorhandler and leaves acqs null.
                            // The null-conditional calls below then produce an empty image list
                            // and skip the channel branch.
                            acqs = API.Model.Acquisition.AcquisitionsFromXml(data1, false);
                        }
                        catch (Exception err)
                        {
                            Errorhandler(err);
                        }
                        // Image acquisitions are split off because they become an image marker
                        // instead of channels.
                        var imageAcquisitions = acqs?.Where(x => DataTypeConverter.IsImage(x.DataType)).ToList() ?? new List<Acquisition>();
                        acqs?.RemoveAll(x => imageAcquisitions.Contains(x));
                        if (acqs != null && acqs.Count > 0)
                        {
                            InteractionHelper.SetForceOversampling(acqs, this);

                            // Each remaining acquisition becomes interpreter, then channel, then
                            // axis group. If disconnecting fails, none of them is added and
                            // ownership is marked as lost.
                            if (isOwnedElements && TryDisconnect())
                                AddMemberRange(CreateAxis(CreateChannels(CreateInterpreter(acqs)), UseOneParent));
                            else
                                isOwnedElements = false;
                        }
                        if (imageAcquisitions.Count > 0)
                        {
                            // Reuses the chart's existing marker container or creates one.
                            var ncontainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                            if (ncontainer == null)
                            {
                                ncontainer = new MarkerContainer();
                                AddMember(ncontainer);
                            }
                            // Only the first image acquisition becomes a marker, even when the XML
                            // held several.
                            ncontainer.AddMember(new ImageMarker { ImageAcquisition = imageAcquisitions.FirstOrDefault() });
                        }
                        // Returns at once: later elements are ignored and the post-loop display
                        // handling is skipped, so channels or flags collected earlier are not
                        // added.
                        return;
                    }
                    else if (type == StringType.MemberBaseXML)
                    {
                        Channel ch = member as Channel;
                        if (ch != null)
                        {
                            // The channel is accepted only if every interpreter points to an
                            // allowed acquisition. Otherwise it falls through to the marker test,
                            // which a Channel does not pass, so it is dropped.
                            if (!ch.Any<AcquisitionInterpreter>(x => !IsAllowedAcquisition(x.AcquisitionGUID)))
                            {
                                // Pads the channel with empty interpreters up to
                                // ChannelDimensions. For example, a one-interpreter channel in a
                                // chart with ChannelDimensions 2 gets one empty interpreter; a
                                // channel that already has more is left as is.
                                while (ch.GetSubMember<AcquisitionInterpreter>().Count() < ChannelDimensions)
                                    ch.AddMember(new AcquisitionInterpreter());

                                if (channels == null) channels = new List<Channel>();

                                channels.Add(ch);

                                continue;
                            }
                        }
                        Marker marker = member as Marker;

                        if (marker != null)
                        {
                            // A marker parsed from XML is a fresh object, so it is inserted
                            // without cloning.
                            _CopyMarker(marker, false);

                            continue;
                        }
                    }
                    else if (type == StringType.XML)
                    {
                        try
                        {
                            // Any other XML is tried as a highlight range. Parse failures are
                            // swallowed, so unrelated XML simply has no effect.
                            HighlightChannelRangeDD dd = HighlightChannelRangeDD.Generate(data1);
                            if (dd != null)
                            {
                                HighlightChannelRange(dd);
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
                else if (elm is Channel channel)
                {

                    // Accepted when from the same namespace or after a successful disconnect. A
                    // recursive clone is stored so the source channel stays with its owner.
                    if (channel.Namespace == Namespace || (isOwnedElements && TryDisconnect()))
                    {
                        Channel clone = channel.CloneRecursive() as Channel;
                        if (clone == null)
                            continue;
                        if (channels == null) channels = new List<Channel>();

                        channels.Add(clone);

                        continue;
                    }

                    // A foreign channel that cannot be disconnected aborts the whole copy; foreign
                    // acquisitions, interpreters and axis groups below do the same.
                    isOwnedElements = false;
                    return;
                }
                else if (elm is Sequence seq)
                {
                    // Sequences bypass the channel chain. Each is wrapped as layer, then
                    // RefDataCollector, then interpreter, and added immediately; a foreign
                    // sequence is cloned. _AddMember drops the layer when CanContainsChartLayer is
                    // false.
                    var layer = new ChartLayer();
                    var ref1 = new RefDataCollector();
                    var ProcessVars = new AcquisitionInterpreter();

                    if (seq.Namespace == Namespace)
                    {
                        ProcessVars.Acquisition = seq;
                    }
                    else
                    {
                        ProcessVars.Acquisition = seq.Clone() as Sequence;
                    }

                    ref1.AddMember(ProcessVars);
                    layer.AddMember(ref1);
                    AddMember(layer);
                    continue;
                }
                else if (elm is API.Model.Acquisition data)
                {
                    // An image acquisition goes straight into the marker container, and the loop
                    // continues with the next element.
                    if (DataTypeConverter.IsImage(data.DataType))
                    {
                        var ncontainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                        if (ncontainer == null)
                        {
                            ncontainer = new MarkerContainer();
                            AddMember(ncontainer);
                        }
                        if (ncontainer == null) continue;
                        ncontainer.AddMember(new ImageMarker { ImageAcquisition = data });
                    }
                    else if (data.Namespace == Namespace || (isOwnedElements && TryDisconnect()))
                    {
                        // Only flags are set here; the acquisitions themselves are collected from
                        // elements after the loop.
                        GetData = true;
                        start = true;
                    }
                    else
                    {
                        isOwnedElements = false;
                        return;
                    }
                }
                else if (elm is AcquisitionInterpreter proint)
                {
                    // An interpreter without an acquisition is accepted regardless of its
                    // namespace.
                    if (proint.Acquisition == null || proint.Namespace == Namespace || (isOwnedElements && TryDisconnect()))
                    {
                        DoIntep = true;
                        start = true;
                    }
                    else
                    {
                        isOwnedElements = false;
                        return;
                    }
                }
                else if (elm is AxisGroup ax)
                {
                    if (ax.Namespace == Namespace || (isOwnedElements && TryDisconnect()))
                    {
                        doAxisGroup = true;
                        start = true;
                    }
                    else
                    {
                        isOwnedElements = false;
                        return;
                    }
                }
                else if (elm is Marker fmarker)
                {
                    // A marker object passed directly is cloned by _CopyMarker, so the original
                    // stays where it is.
                    _CopyMarker(fmarker, true);
                }
                else if (elm is TriggerGroup ftriggerGroup)
                {
                    // Trigger groups are never copied. One from this namespace is made visible and
                    // highlighted, and one from another namespace is ignored.
                    if (ftriggerGroup.Namespace.Equals(Namespace))
                    {
                        ftriggerGroup.Visible = true;
                        HighlightTriggerGroup(ftriggerGroup);
                    }
                }
            }
            bool SDisplayed = false;

            // Live display is stopped before members are added; SDisplayed remembers whether it
            // has to be restarted afterwards.
            if ((GetData || DoIntep || channels != null) || doAxisGroup)
            {
                SDisplayed = Live;
                if (Live)
                    StopDisplay(true);
            }

            if (GetData)
            {
                // Image acquisitions already became image markers in the loop and get no channel.
                AddMemberRange(CreateAxis(CreateChannels(CreateInterpreter((from el in elements where el is API.Model.Acquisition && !DataTypeConverter.IsImage(((API.Model.Acquisition)el).DataType) select (API.Model.Acquisition)el).ToList())), UseOneParent));
            }
            if (DoIntep)
            {
                // Interpreters are cloned recursively, and OfType drops any clone that is not an
                // AcquisitionInterpreter.
                AddMemberRange(CreateAxis(CreateChannels((from el in elements where el is AcquisitionInterpreter select ((AcquisitionInterpreter)el).CloneRecursive()).OfType<AcquisitionInterpreter>()), UseOneParent));
            }
            if (channels != null)
            {
                foreach (var item in channels)
                {
                    // The fill-mode validation handler is attached only while the channels are
                    // inserted and removed right after, so it only affects validation raised
                    // during this copy.
                    var sstyle = item.Style?.SubStyle<SeriesStyle>();
                    if (sstyle != null) sstyle.FillModeValidating += SStyle_FillModeValidatingInCopy;
                }
                AddMemberRange(CreateAxis(channels, UseOneParent));
                foreach (var item in channels)
                {
                    var sstyle = item.Style?.SubStyle<SeriesStyle>();
                    if (sstyle != null) sstyle.FillModeValidating -= SStyle_FillModeValidatingInCopy;
                }

                // start is set only if at least one channel was collected.
                if (channels.Any())
                    start = true;
            }
            if (doAxisGroup)
            {
                // Axis groups are added as recursive clones, not as the dragged objects.
                AddMemberRange((from el in elements where el is AxisGroup select ((AxisGroup)el).CloneRecursive()).OfType<AxisGroup>().ToArray());
            }

            // A chart that was live is restarted; otherwise GetDisplay(true) refreshes the
            // display.
            if (start)
            {
                if (SDisplayed)
                {
                    StartDisplay();
                }
                else
                    GetDisplay(true);
            }

        }

        /// <summary>
        /// Handles only TimeMarker and its subclasses; other markers are ignored. An ImageMarker
        /// replaces every image marker already in the container, so at most one remains. When
        /// needClone is false, the passed object itself is inserted.
        /// </summary>
        protected virtual void _CopyMarker(Marker marker, bool needClone)
        {
            if (marker is TimeMarker)
            {
                var ncontainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (ncontainer == null)
                {
                    ncontainer = new MarkerContainer();
                    AddMember(ncontainer);
                }
                if (marker is ImageMarker imarker)
                {
                    var model = imarker;
                    if (ncontainer != null)
                    {
                        var images = ncontainer.SubMember.OfType<ImageMarker>().ToList();
                        ncontainer.RemoveMemberRange(images.ToArray());

                        if (needClone)
                            model = imarker.CloneRecursive() as ImageMarker;

                        ncontainer.AddMember(model);
                    }
                    if (model == null)
                        return;

                    // Aligns playback with this chart: the source marker's Live flag is compared
                    // with the chart's Live flag, and playback on the inserted model is stopped or
                    // started to match.
                    if (imarker.Live && !Live)
                    {
                        model.StopLivePlayback();
                    }
                    else if (!imarker.Live && Live)
                    {
                        model.StartLivePlayback();
                    }
                }
                else
                {
                    if (ncontainer != null)
                    { var model1 = marker as TimeMarker;
                        // Non-image time markers are cloned only when asked and added next to the
                        // existing markers.
                        if (needClone) model1 = model1.CloneRecursive() as TimeMarker;
                        ncontainer.AddMember(model1);}
                    
                }
            }
        }

        /// <summary>
        /// Only types listed in PermittedMarkerMoveTypes are moved, and the check compares the
        /// exact runtime type. The marker is removed from its old parent only when that parent is a
        /// MarkerContainer holding it directly (the false argument).
        /// </summary>
        protected virtual void _MoveMarker(MeasurementMemberContainerBase parentMember, Marker marker)
        {
            if (PermittedMarkerMoveTypes.Contains(marker.GetType()))
            {
                if (parentMember is MarkerContainer con && parentMember.Contains(marker, false))
                {
                    parentMember.RemoveMember(marker);
                }

                var ncontainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (ncontainer == null)
                {
                    ncontainer = new MarkerContainer();
                    AddMember(ncontainer);
                }
                if (marker is ImageMarker imarker)
                {
                    // Re-queries on each pass and removes image markers one by one until none are
                    // left, so the moved image marker is the only one.
                    while (ncontainer.SubMember.OfType<ImageMarker>().Count() > 0)
                    {
                        ncontainer.RemoveMember(ncontainer.SubMember.OfType<ImageMarker>().FirstOrDefault());
                    }
                }
                ncontainer.AddMember(marker);
            }
        }


        protected virtual List<Type> PermittedMarkerMoveTypes
        {
            // Builds a new list on every read; subclasses override it to allow more marker types.
            get { return new List<Type> { typeof(TimeMarker), typeof(ImageMarker) }; }
        }

        /// <summary>
        /// Verschiebt die angegebenen Paare <see cref="MeasurementMemberBase"/> und <see cref="MeasurementMemberContainerBase"/> in das aktuelle Diagramm.
        /// </summary>
        /// <param name="Pairs">Paare, die verschoben werden sollen.</param> 
        protected override void _Move(List<Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>> Pairs, bool UseOneParent = false, int SortPriority = -1)

        {
            // try/finally ensures StopMoving is called for all pairs even when moving throws.
            try
            {
                bool start = false;
                bool moveAxis = false;

                bool moveaxisGroup = false;

                bool SDisplayed = false;

                foreach (var pair in Pairs)
                {
                    // Moving state is set before the element is removed; it is cleared in the
                    // finally block.
                    if (pair.Item2 != null) pair.Item2.StartMoving();

                    switch (pair.Item2)
                    {
                        case Channel _:
                            // Channels and axis groups are detached now and re-added in bulk after
                            // the loop.
                            pair.Item1.RemoveMember(pair.Item2);
                            start = true;
                            moveAxis = true;

                            break;
                        case AxisGroup _:
                            pair.Item1.RemoveMember(pair.Item2);
                            start = true;
                            moveaxisGroup = true;
                            break;

                        case Marker marker:
                            _MoveMarker(pair.Item1, marker);
                            break;
                    }
                }
                SDisplayed = false;
                if ((moveaxisGroup || moveAxis))
                {
                    SDisplayed = Live;
                    if (Live)
                        StopDisplay(true);

                }

                if (moveAxis)
                {
                    // All moved channels pass through CreateAxis, so they get new axis groups: one
                    // shared group or one each, depending on UseOneParent.
                    AddMemberRange(CreateAxis(from x in Pairs.Select(x => x.Item2).OfType<Channel>() select x, UseOneParent));
                }
                if (moveaxisGroup)
                {
                    // Moved axis groups are inserted as the same objects, unlike _Copy, which
                    // inserts clones.
                    AddMemberRange((from p in Pairs let x = p.Item2 where x is AxisGroup select x).OfType<AxisGroup>().ToArray());
                }
                if (start)
                {
                    if (SDisplayed)
                    {
                        StartDisplay();
                    }
                    else
                    {
                        GetDisplay(true);
                    }
                }
            }
            finally
            {
                foreach (var v in (from x in Pairs select x.Item2))
                {
                    v.StopMoving();
                }
            }
        }

        /// <summary>
        /// Verschiebt den angegebenen <see cref="Channel"/> aus dem Quellelement und aktualisiert die Anzeige des betroffenen Diagramms.
        /// </summary> 
        protected override void _Move(MeasurementMemberContainerBase SourceParent, MeasurementMemberBase Element, int SortPriorty = -1)
        {
            // This overload only handles channels; any other element is ignored.
            if (Element is Channel test)
            {
                var start = false;
                // The chart that holds the channel is looked up and may be a different chart. Its
                // display is paused only if the channel is enabled and the chart is live.
                var chart = InteractionHelper.GetChart(test);
                if (test.Enabled)
                {
                    start = chart.Live;
                    if (start)
                        chart.StopDisplay(true);
                }

                // The base implementation performs the actual move between the containers.
                base._Move(SourceParent, Element, SortPriorty);

                if (start)
                {
                    chart.StartDisplay();
                }
                else if (ScopeState > ScopeViewState.Config + 1)
                    chart.GetDisplay(true);
            }
        }

        /// <summary>
        /// UseOneAxis true puts all channels into one group; false gives each channel its own
        /// group, so three channels yield three groups. With true, an empty input still yields one
        /// empty group.
        /// </summary>
        protected virtual AxisGroup[] CreateAxis(IEnumerable<Channel> Channels, bool UseOneAxis)
        {
            if (UseOneAxis)
            {
                var group = new AxisGroup();
                group.AddMemberRange(Channels.ToArray());
                return new[] { group };
            }
            else
                return Channels.Select(x => new AxisGroup(x)).ToArray();
        }
        /// <summary>
        /// The Select is deferred, so new interpreters are created each time the result is
        /// enumerated; CreateAxis enumerates it once through ToArray.
        /// </summary>
        protected virtual IEnumerable<AcquisitionInterpreter> CreateInterpreter(IEnumerable<API.Model.Acquisition> Acquisitions)
        {
            return Acquisitions.Select(x => new AcquisitionInterpreter(x));
        }
        protected virtual IEnumerable<Channel> CreateChannels(IEnumerable<AcquisitionInterpreter> Interpreter)
        {
            return Interpreter.Select(x => new Channel(x));

        }

        #endregion

        /// <summary>
        /// Without UseOneAxis, the additions run inside one undo multi-command titled with the
        /// chart title and the acquisition count, so they can be undone as one step. With
        /// UseOneAxis, the acquisitions are added in one range call with no multi-command.
        /// </summary>
        protected virtual void AddAcquisition(List<API.Model.Acquisition> Acquisitions, bool UseOneAxis)
        {
            MeasurementMultiCommand mcmd = null;
            bool successfully = false;
            try
            {
                if (!UseOneAxis)
                {
                    MeasurementCommand cmd = new MeasurementCommand(Title + "->Add Acquisitions: " + Acquisitions.Count, Namespace);
                    mcmd = UndoRedoManager.Instance.StartMultiCommand(cmd);
                    _AddAcquisitionsToMultipleAxis(Acquisitions);
                }
                else
                    AddMemberRange(Acquisitions.ToArray());
            }
            catch (Exception err)
            {
                successfully = true;
                Errorhandler(err);
            }
            finally
            {
                // The multi-command is closed only if it was started, with the flag set in the
                // catch block.
                if (mcmd != null) UndoRedoManager.Instance.EndMultiCommand(mcmd, successfully);
            }
        }

        /// <summary>
        /// Adds each acquisition as a direct member; subclasses can override how acquisitions are
        /// spread over axes.
        /// </summary>
        protected virtual void _AddAcquisitionsToMultipleAxis(List<API.Model.Acquisition> acquisitions)
        {
            foreach (var item in acquisitions)
            {

                AddMember(item);


            }
        }
        #region Copy Properties

        /// <summary>
        /// Keeps single instances: a new ChartStyle replaces the current Style and a new
        /// OverviewChart replaces the existing one. For marker containers, see below.
        /// </summary>
        protected override void _AddMember(MeasurementMemberBase @add)
        {
            if (@add is ChartStyle && Style != null)
            {
                RemoveMember(Style);
            }


            if (@add is OverviewChart)
            {
                if (SubMember.Any(x => x is OverviewChart))
                {
                    RemoveMember(SubMember.First(x => x is OverviewChart));
                }
            }

            if (@add is AxisGroup)
            {
                // Axis groups get a sort priority one above the highest existing one, or 10 for
                // the first; existing 10 and 12 give 13. While reading XML, a stored priority
                // other than -1 is kept.
                if (!onReadXML || @add.SortPriority == -1)
                {
                    if (Any<AxisGroup>())
                    {
                        @add.SortPriority = (from x in GetSubMember<AxisGroup>() select (int)x.SortPriority).Max() + 1;
                    }
                    else
                        @add.SortPriority = 10;
                }
            }

            // Disallowed member types throw here, before any marker-container merging or
            // insertion.
            if (!IsAllowedMember(@add))
            {
                throw new WrongChildTypeException(this, @add);
            }

            if (@add is MarkerContainer container)
            {
                // When another container already exists, its markers are moved into the new one,
                // and the old container is removed from subMember directly rather than through
                // RemoveMember.
                if (SubMember.OfType<MarkerContainer>().Count() >= 1)
                {
                    var ncontainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                    if (ncontainer != container)
                    {
                        if (ncontainer != null)
                        {
                            var bufferedList = ncontainer.SubMember.OfType<Marker>().ToList();
                            foreach (var item in bufferedList)
                            {
                                ncontainer.RemoveMember(item);
                                container.AddMember(item);
                            }
                            subMember.Remove(ncontainer);
                        }
                    }
                }
                // Matches the rule elsewhere in this class of keeping a single image marker.
                container.ImageAmount = 1;
            }


            // A ChartLayer is dropped silently, with no exception, when the chart cannot hold
            // layers.
            if (@add is ChartLayer && !CanContainsChartLayer)
                return;

            base._AddMember(@add);
        }

        /// <summary>
        /// After the base copy, the chart-specific fields, including the layer end settings, are
        /// taken over, but only when the source is a Chart.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            if (org is Chart)
            {
                Chart orgbase = org as Chart;
                _defaultDisplayWidth = orgbase.DefaultDisplayWidth;
                _assignedCore = orgbase.AssignedCore;
                _masterChart = orgbase.MasterChart;
                _AutoStart = orgbase.AutoStart;
                _ForeColor = orgbase.ForeColor;
                _ShowImageChart = orgbase.ShowImageChart;
                _LayerEndConnectedTimeMember = orgbase._LayerEndConnectedTimeMember;
                _LayerEndConnectedTimeMemberGuid = orgbase._LayerEndConnectedTimeMemberGuid;
                _LayerLength = orgbase._LayerLength;
                _LayerEndTimeRefreshMode = orgbase._LayerEndTimeRefreshMode;
                _LayerEndTimestamp = orgbase._LayerEndTimestamp;
                _LayerEndTriggerGroupOffset = orgbase._LayerEndTriggerGroupOffset;
            }

        }
        #endregion

        #region Properties

        /// <summary>
        /// Auto-starts only when connected, AutoStart is set and the scope is in Record state; the
        /// start itself is retried in the background.
        /// </summary>
        virtual internal void AutoStartDisplay()
        {
            if (!Connected)
                return;
            if (!AutoStart)
                return;
            if (ScopeState != ScopeViewState.Record)
                return;

            AutoStartDisplay_Async(3);
        }

        /// <summary>
        /// The async void call is not awaited by AutoStartDisplay. It checks retrycount times, 100
        /// ms apart, and starts the display whenever the state is Record and the chart is not live;
        /// with 3 that is three checks over about 300 ms. The !Live test keeps later passes from
        /// restarting a running display.
        /// </summary>
        async void AutoStartDisplay_Async(int retrycount = 3)
        {
            await Task.Run(() =>
            {
                for (int i = retrycount; i > 0; i--)
                {
                    if (ScopeState == ScopeViewState.Record && !Live)
                    {
                        StartDisplay();
                    }
                    System.Threading.Thread.Sleep(100);
                }
            });
        }
    }

    #endregion

    #region Clientsupport

    public partial class Chart : IRptCloneInformation
    {
        /// <summary>
        /// Exposes the base error handler as a public member of Chart.
        /// </summary>
        public void Errorhandler(Exception err)
        {
            base.Errorhandler(err);
        }
        /// <summary>
        /// Exposes the base RaiseMessage as a public member of Chart.
        /// </summary>
        public void RaiseMessage(string message, TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType type)
        {
            base.RaiseMessage(message, type);
        }
        /// <summary>
        /// The chart is shown by its Title, for example in lists.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Above Config, the mouse mode is X panning when Y zoom is disabled, XY panning when there
        /// is no master chart, and otherwise Y panning. In Config or below it is NONE, and the
        /// chart is cleared when the state counts as config.
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            try
            {
                if (ScopeState > ScopeViewState.Config)
                {
                    if (ZoomStyle?.YZoom == false)
                        ActiveMouseMode = MouseModes.PANNING_X;
                    else if (CMasterChart == null)
                        ActiveMouseMode = MouseModes.PANNING_XY;
                    else
                        ActiveMouseMode = MouseModes.PANNING_Y;
                }
                else
                    ActiveMouseMode = MouseModes.NONE;
                if (ScopeState.IsConfig())
                    Clear(true);
            }
            catch (Exception err)
            {
                // Errors are logged and passed to Errorhandler but not rethrown, so a failed state
                // change does not propagate.
                Logging.LoggingManager.LogLine(new ScopeLog(Resource.Chart_OnProjectStateChanged_Error_on_Changing_ProjectState, Logging.Severity.Error, null, "Scope View", null, this, Namespace));
                Errorhandler(err);
            }
        }



    }
    #endregion
}
