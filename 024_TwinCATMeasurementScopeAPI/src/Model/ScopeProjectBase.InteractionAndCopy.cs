/*
 * Handles the project-level side of menu commands and drag and drop. It routes ADS symbol and
 * index-group changes to every ADS acquisition in the DataPool. For each dropped element it
 * decides whether a copy, a move or nothing is allowed, and then carries out copy and move. Copy
 * and move first turn their elements into pairs of chart type and member, and CreateCharts then
 * groups those pairs either into one chart per type or into several charts. Markers skip that list
 * and go into the project's first MarkerContainer, which is created when none exists. Dropped
 * element lists pass through InteractionHelper.RefreshGuidDropData with this project's Namespace
 * before the base class evaluates, links or copies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using Logging;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Represents a measurement project.
    /// Contains the <see cref="DataPool"/> and ChartGroups
    /// </summary>
    public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember, IDisposable
    {
        /// <summary>
        /// Extends the base command list with project commands. The two ADS commands get the
        /// expression "state is disconnectable and the DataPool holds at least one AdsAcquisition"
        /// as their fourth constructor argument. ExtractConfiguration gets true there only in the
        /// Reply_SVDX state.
        /// </summary>
        public override MenuCommand[] GetCommands()
        {
            // The collection initializer appends to a copy of the base commands, so the base
            // entries keep their order and come first in the returned array.
            return new List<MenuCommand>(base.GetCommands())
            {
                new MenuCommand("ClearErrorList", null),
                new MenuCommand("ChangeIndexGroup", o => ChangeIndexGroupNOffset(o), true, this.ScopeState.IsDisconnectable() && this.GetSubMember<DataPool, AdsAcquisition>().Any(), false),
                new MenuCommand("ChangeAdsSymbol", o => ChangeAdsSymbolName(o), true, this.ScopeState.IsDisconnectable() && this.GetSubMember<DataPool, AdsAcquisition>().Any(), false),
                new MenuCommand("ApplyFullSymbolName", o => { }, true, true, false),
                new MenuCommand("ExtractConfiguration", o => { }, true, this.ScopeState == ScopeViewState.Reply_SVDX, false)
         
                    }.ToArray();
        }

        /// <summary>
        /// Expects a string array whose first two entries are handed to every ADS acquisition in
        /// the DataPool. Any other argument, or an array with fewer than two entries, is ignored
        /// without error.
        /// </summary>
        private void ChangeAdsSymbolName(object o)
        {
            if (o is string[] pair && pair.Length >= 2)
            {
                foreach (var acquisition in GetSubMember<DataPool, AdsAcquisition>())
                {
                    // Entries beyond the second are ignored, so { "A", "B", "C" } behaves like {
                    // "A", "B" }.
                    acquisition.ChangeAdsSymbolName(pair[0], pair[1]);
                }
            }
        }

        /// <summary>
        /// Accepts two argument shapes. A long array of at least two entries passes both values to
        /// each ADS acquisition's ChangeIndexGroupNOffset. A boxed uint sets only IndexGroup on
        /// each of them. Any other type, including an int or a long, does nothing, because the
        /// pattern match needs the exact boxed type.
        /// </summary>
        internal void ChangeIndexGroupNOffset(object o)
        {
            if (o is long[] pair && pair.Length >= 2)
            {
                foreach (var acquisition in GetSubMember<DataPool, AdsAcquisition>())
                {
                    acquisition.ChangeIndexGroupNOffset(pair[0], pair[1]);
                }

            }
            else if (o is uint i)
            {
                foreach (var acquisition in GetSubMember<DataPool, AdsAcquisition>())
                {
                    // This branch writes only IndexGroup and leaves every other field of the
                    // acquisition as it was.
                    acquisition.IndexGroup = i;
                }
            }

        }
        /// <summary>
        /// Raises a message
        /// Writes into <see cref="ScopeLogger"/> too
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">Type of the message.</param>
        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            // The log entry is written before the base class raises the event, so the message is
            // logged even if a subscriber throws. Severity is mapped from the message type by
            // ScopeLogger.
            LoggingManager.LogLine(new ScopeLog(message, ScopeLogger.MesseTypeToSeverity(type), null, "Scope View", null, this, Namespace));
            base.RaiseMessage(message, type);
        }

        /// <summary>
        /// Raises a project message.
        /// Calls <see cref="ScopeProjectBase.RaiseMessage(System.String,TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType)"/>
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">Type of the message.</param>
        public void RaiseProjectMessage(string message, MessageEventArgs.MessageType type)
        {
            // Public entry point for callers outside the class hierarchy. It goes through the
            // overridable RaiseMessage, so messages raised here are also logged.
            RaiseMessage(message, type);
        }

        /// <summary>
        /// Checks whether interaction is possible
        /// </summary>
        /// <param name="Elements">The elements.</param>
        /// <param name="KeyState">State of the key.</param>
        /// <returns><see cref="InteractionType"/></returns>
        protected override InteractionType _PrepaireInteraction(List<object> Elements, uint KeyState)
        {
            // GUID references in the dropped list are refreshed against this project's Namespace
            // before the base class judges them, so the check works on this project's members.
            return base._PrepaireInteraction(InteractionHelper.RefreshGuidDropData(Elements, Namespace), KeyState);
        }

        /// <summary>
        /// Links the elemtns.
        /// </summary>
        /// <param name="Elements">The elements.</param>
        protected override void _Link(List<object> Elements)
        {
            // Links the same refreshed list, so linking and the interaction check see the same
            // elements.
            base._Link(InteractionHelper.RefreshGuidDropData(Elements, Namespace));
        }

        /// <summary>
        /// Refreshes the guid references recursive.
        /// </summary>
        /// <param name="keyValuePairs">The key value pairs.</param>
        protected override void RefreshGUIDReferencesRecursive(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            // Layout is a string that holds member GUIDs as text. Each old GUID in it is replaced
            // by the GUID of the member mapped to it, and then the base class refreshes the
            // members themselves.
            if (!string.IsNullOrEmpty(this.Layout))
            {
                string Form = this.Layout;
                foreach (KeyValuePair<Guid, MeasurementMemberBase> pair in keyValuePairs)
                {
                    // A GUID's text form holds only hex digits and hyphens, so used as a pattern
                    // it matches itself literally. IgnoreCase lets an upper-case copy of the same
                    // GUID in Layout match as well.
                    Regex regex = new Regex(pair.Key.ToString(), RegexOptions.IgnoreCase);
                    if (regex.IsMatch(Form))
                    {
                        // Every occurrence is replaced. If a new GUID equals a key handled later
                        // in the loop, that later pass replaces it again.
                        Form = regex.Replace(Form, pair.Value.Guid.ToString());
                    }
                }
                // Layout is written back only once, after all pairs have been applied.
                this.Layout = Form;
            }
            base.RefreshGUIDReferencesRecursive(keyValuePairs);
        }

        /// <summary>
        /// Checks whether interaction is possible
        /// </summary>
        /// <param name="Element">The element.</param>
        /// <param name="KeyState">State of the key.</param>
        /// <returns>InteractionType</returns>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            // Decides the drop effect for a single element. Strings, charts, axis groups,
            // channels, interpreters, acquisitions and markers each have their own rule. Any case
            // that returns nothing falls through to NoInteraction at the end.
            if (Element is string s)
            {
                switch (InteractionHelper.GetStringType(s, out MeasurementMemberBase member))
                {
                    case StringType.TargetBrowserXML:
                        // Target browser XML is accepted only while the project is in a
                        // disconnectable state. Otherwise the break leads to NoInteraction.
                        if (InteractionHelper.IsDisconnectableState(this))
                        {
                            return InteractionType.Copy;
                        }
                        break;

                    // Event view XML and member XML are always accepted as a copy, whatever the
                    // project state.
                    case StringType.EventViewXML:
                        return InteractionType.Copy;

                    case StringType.MemberBaseXML:
                        return InteractionType.Copy;

                }
            }
            else if (Element is Chart chart)
            {
                // A chart from another project can be copied only in a disconnectable state and
                // only if none of its channels contains an analytics output acquisition.
                if (chart.Namespace != this.Namespace)
                {
                    if (InteractionHelper.IsDisconnectableState(this)
                        && CanInteractChart(chart))
                    {
                        return InteractionType.Copy;
                    }
                }
                else
                {
                    // A chart from this project is copied only while Ctrl is held. Without Ctrl it
                    // falls through to NoInteraction, so charts are never moved.
                    if (InteractionHelper.CtrlPressed(KeyState))
                    {
                        return InteractionType.Copy;
                    }
                }
            }
            else if (Element is AxisGroup || Element is Channel)
            {
                // AxisGroup and Channel both derive from MeasurementMemberBase here, so the cast
                // cannot produce null inside this branch.
                MeasurementMemberBase member = Element as MeasurementMemberBase;
                if (member.Namespace != this.Namespace)
                {
                    if (InteractionHelper.IsDisconnectableState(this) && CanInteractMember(member))
                    {
                        return InteractionType.Copy;
                    }
                }
                else
                {
                    // Inside the same project, Ctrl selects Copy and no modifier selects Move.
                    // Example: dragging a channel to another chart of this project moves it, while
                    // Ctrl plus drag duplicates it.
                    if (InteractionHelper.CtrlPressed(KeyState))
                    {
                        return InteractionType.Copy;
                    }
                    else
                    {
                        return InteractionType.Move;
                    }
                }
            }
            else if (Element is AcquisitionInterpreter int_aq)
            {
                // An interpreter is copied when it comes from another project or Ctrl is held, and
                // only in a disconnectable state. An interpreter from this project without Ctrl
                // gives NoInteraction.
                if (int_aq.Namespace != this.Namespace || InteractionHelper.CtrlPressed(KeyState))
                {
                    if (InteractionHelper.IsDisconnectableState(this))
                    {
                        return InteractionType.Copy;
                    }
                }
            }
            else if (Element is Acquisition acq)
            {
                // Acquisitions with a string data type are refused before any namespace check.
                if (DataTypeConverter.IsString(acq.DataType))
                {
                    return InteractionType.NoInteraction;
                }
                if (acq.Namespace != this.Namespace)
                {
                    // A foreign acquisition is copied only in a disconnectable state, and never if
                    // it is an AnalyticsOutAcquisition.
                    if (InteractionHelper.IsDisconnectableState(this) && !(acq is AnalyticsOutAcquisition))
                    {
                        return InteractionType.Copy;
                    }
                }
                else
                {
                    // An acquisition from this project is always copied, with no state or key
                    // check.
                    return InteractionType.Copy;
                }
            }
            else if (Element is ImageMarker imageMarker)
            {
                // An image marker from another project is always copied, with no state check.
                if (imageMarker.Namespace != this.Namespace)
                {
                    //make Copy to chart
                    return InteractionType.Copy;
                }
                else
                {
                    if (InteractionHelper.CtrlPressed(KeyState))
                    {
                        return InteractionType.Copy;
                    }
                    else
                    {
                        return InteractionType.Move;
                    }
                }
            }
            else if (Element is TimeMarker time)
            {
                // Unlike the other branches, this one masks the keyboard state with
                // KeyStates.CtrlButton itself instead of calling CtrlPressed. A foreign time
                // marker or any drag with Ctrl gives Copy, and everything else gives Move.
                if ((time.Namespace != this.Namespace)
                    || ((InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton))
                {
                    return InteractionType.Copy;
                }
                else
                {
                    return InteractionType.Move;
                }
            }
            return InteractionType.NoInteraction;
        }

        /// <summary>
        /// Dispatches to the matching recursive check. Any other member type is allowed.
        /// </summary>
        private bool CanInteractMember(MeasurementMemberBase member)
        {
            if (member is Chart chart)
            {
                return CanInteractChart(chart);
            }
            else if (member is AxisGroup axis)
            {
                return CanInteractAxisGroup(axis);
            }
            else if (member is Channel channel)
            {
                return CanInteractChannel(channel);
            }
            return true;
        }
        private bool CanInteractChart(Chart chart)
        {
            // A chart passes only if every one of its axis groups passes. A chart with no axis
            // groups passes.
            foreach (AxisGroup axis in chart.SubMember.OfType<AxisGroup>())
            {
                if (!CanInteractAxisGroup(axis))
                {
                    return false;
                }
            }
            return true;
        }
        private bool CanInteractAxisGroup(AxisGroup axisGroup)
        {
            // An axis group passes only if none of its channels holds an analytics output
            // acquisition. An empty axis group passes.
            foreach (Channel channel in axisGroup.SubMember.OfType<Channel>())
            {
                if (!CanInteractChannel(channel))
                {
                    return false;
                }
            }
            return true;
        }
        private bool CanInteractChannel(Channel channel)
        {
            // A channel fails as soon as any of its contained acquisitions is an
            // AnalyticsOutAcquisition.
            return channel.ContainedAcquisitions.OfType<AnalyticsOutAcquisition>().Count() == 0;
        }
        /// <summary>
        /// Defines whether a member can be copied.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        protected virtual bool _Copy_CanCopyMember(MeasurementMemberBase member)
        {
            // Default rule: true exactly when the member belongs to another project's Namespace.
            // Derived classes can override it.
            return member.Namespace != Namespace;
        }
        /// <summary>
        /// Procedure of the "Copy" operation.
        /// </summary>
        /// <param name="Elements">The elements.</param>
        /// <param name="UseOneParent">if set to <c>true</c> [use one parent].</param>
        /// <param name="SortPriority">The sort priority.</param>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            // Collects pairs of a target chart type and the member to place. Markers are added
            // directly instead of being collected here.
            List<Tuple<ChartType, MeasurementMemberBase>> ParentTypesPair = new List<Tuple<ChartType, MeasurementMemberBase>>();
            // Elements are refreshed against this Namespace first, so the type checks below see
            // refreshed data.
            foreach (object o in InteractionHelper.RefreshGuidDropData(Elements, Namespace))
            {
                switch (o)
                {
                    case string s:
                        {
                            switch (InteractionHelper.GetStringType(s))
                            {
                                case StringType.TargetBrowserXML:
                                    {
                                        List<Acquisition> acqs = null;
                                        try
                                        {
                                            // Parse failures are reported through Errorhandler and
                                            // are not thrown again.
                                            acqs = Acquisition.AcquisitionsFromXml(s, preferSequence: false);
                                        }
                                        catch (Exception ex)
                                        {
                                            Errorhandler(ex);
                                        }
                                        if (acqs == null || acqs.Count <= 0)
                                        {
                                            // Null or empty parse results skip only this element,
                                            // and the loop continues with the next one.
                                            continue;
                                        }
                                        foreach (Acquisition acquisition in acqs)
                                        {
                                            // Image acquisitions become image markers in the
                                            // project's first MarkerContainer. Array acquisitions
                                            // without forced oversampling get an ArrayBar chart,
                                            // and everything else gets a YT chart.
                                            if (DataTypeConverter.IsImage(acquisition.DataType))
                                            {
                                                MarkerContainer cont = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                                                if (cont == null)
                                                {
                                                    cont = new MarkerContainer();
                                                    AddMember(cont);
                                                }
                                                cont.AddMember(new ImageMarker() { ImageAcquisition = acquisition });
                                            }
                                            else if (acquisition.IsArray && !acquisition.ForceOversampling)
                                            {
                                                ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ChartType.ArrayBar, acquisition));
                                            }
                                            else
                                            {
                                                ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ChartType.YT, acquisition));
                                            }

                                        }
                                        break;
                                    }
                                case StringType.MemberBaseXML:
                                    {
                                        try
                                        {
                                            // The member is read with this concrete project type's
                                            // assembly passed as an argument. Any exception in
                                            // this case is swallowed, and the element contributes
                                            // nothing.
                                            MeasurementMemberBase member = MeasurementMemberLoader.ReadMemberFromXmlConfig(s, null, GetType().Assembly);
                                            if (member != null)
                                            {
                                                if (member is TimeMarker marker)
                                                {
                                                    var mContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                                                    if (mContainer == null)
                                                    {
                                                        mContainer = new MarkerContainer();
                                                        AddMember(mContainer);
                                                    }

                                                    if (mContainer != null)
                                                    {
                                                        // AttachToAxis is forced to true only while the
                                                        // marker is added to the container, and then set
                                                        // back to the value it had.
                                                        bool keepAttachedToAxis = marker.AttachToAxis;
                                                        if (keepAttachedToAxis == false)
                                                            marker.AttachToAxis = true;
                                                        mContainer.AddMember(marker);
                                                        marker.AttachToAxis = keepAttachedToAxis;
                                                    }

                                                }
                                                else if (member is Channel ch)
                                                {
                                                    // The channel's chart type comes from the usages of
                                                    // its interpreters. With no interpreters it stays
                                                    // YT.
                                                    var interpreters = ch.GetSubMember<AcquisitionInterpreter>().ToList();

                                                    ChartType ct = ChartType.YT;
                                                    if (interpreters.Count > 0)
                                                    {
                                                        // A Z interpreter makes the channel XYZ, and missing
                                                        // Y and X interpreters are added. Example: a channel
                                                        // with X and Z interpreters becomes XYZ and gains
                                                        // one Y interpreter.
                                                        if (interpreters.Any(x => x.Usage == DataUsage.Z))
                                                        {
                                                            ct = ChartType.XYZ;
                                                            if (!interpreters.Any(x => x.Usage == DataUsage.Y))
                                                                ch.AddMember(new AcquisitionInterpreter { Usage = DataUsage.Y });
                                                            if (!interpreters.Any(x => x.Usage == DataUsage.X))
                                                                ch.AddMember(new AcquisitionInterpreter { Usage = DataUsage.X });
                                                        }
                                                        else if (interpreters.Any(x => x.Usage == DataUsage.X))
                                                        {
                                                            // Without Z but with X, the channel becomes XY, and
                                                            // a Y interpreter is added if none exists.
                                                            ct = ChartType.XY;
                                                            if (!interpreters.Any(x => x.Usage == DataUsage.Y))
                                                                ch.AddMember(new AcquisitionInterpreter { Usage = DataUsage.Y });
                                                        }
                                                        else
                                                        {
                                                            // Without X or Z, only the first interpreter's
                                                            // acquisition is looked up by GUID. If that
                                                            // acquisition is an array without forced
                                                            // oversampling, the chart type is ArrayBar. If it is
                                                            // not found, the type stays YT.
                                                            Acquisition acq = AcquisitionByGuid(interpreters[0].AcquisitionGUID);
                                                            if (acq != null)
                                                            {
                                                                if (acq.IsArray && !acq.ForceOversampling)
                                                                    ct = ChartType.ArrayBar;
                                                            }
                                                        }
                                                    }
                                                    ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ct, ch));
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        break;
                                    }
                                case StringType.XML:
                                    {
                                        try
                                        {
                                            // Plain XML is read as highlight data. It creates no
                                            // charts and is applied to every YT chart of the
                                            // project. Exceptions are swallowed.
                                            HighlightChannelRangeDD data = HighlightChannelRangeDD.Generate(s);
                                            if (data != null)
                                            {
                                                foreach (YTChart ytChart in GetSubMember<YTChart>())
                                                {
                                                    ytChart.HighlightChannelRange(data);
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        break;
                                    }
                            }
                            break;
                        }

                    case Chart chart:
                        {
                            // When the hook returns true, the method returns at once. Nothing
                            // collected so far, from this or earlier elements, reaches
                            // CreateCharts.
                            if (_Copy_CanCopyMember(chart))
                            {
                                return;
                            }
                            // The chart is cloned recursively, so the source chart and its members
                            // are not reparented. The pair keeps the source chart's ChartType.
                            Chart newChart = chart.CloneRecursive() as Chart;
                            if (chart.Namespace != this.Namespace)
                            {
                                newChart.MasterChart = Guid.Empty;
                            }
                            ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(chart.ChartType, newChart));
                            break;
                        }

                    case AxisGroup axis:
                        {
                            if (_Copy_CanCopyMember(axis))
                            {
                                return;
                            }
                            // The axis group is cloned recursively. Its chart type comes from
                            // InteractionHelper.GetChartType.
                            ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(InteractionHelper.GetChartType(axis), axis.CloneRecursive()));
                            break;
                        }
                    case Channel channel:
                        {
                            if (_Copy_CanCopyMember(channel))
                            {
                                return;
                            }
                            Channel newChannel = channel.CloneRecursive() as Channel;
                            SeriesStyle seriesStyle = newChannel.Style?.SubStyle<SeriesStyle>();
                            if (seriesStyle != null)
                            {
                                // The clone's series style gets the FillModeValidating handler
                                // only while charts are being built. It is removed again after
                                // CreateCharts.
                                seriesStyle.FillModeValidating += SeriesStyle_FillModeValidating;
                            }
                            ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(InteractionHelper.GetChartType(channel), newChannel));
                            break;
                        }
                    case AcquisitionInterpreter int_aq:
                        {
                            // Only a clone of the interpreter's acquisition is added to the
                            // DataPool. No chart pair is collected for it. An interpreter without
                            // an acquisition ends the whole copy.
                            if (int_aq.Acquisition != null)
                            {
                                DataPool.AddMember((int_aq.Acquisition.Clone() as Acquisition));
                            }
                            else
                            {
                                return;
                            }
                            break;
                        }
                    case Acquisition acq:
                        {
                            // A foreign acquisition is replaced by a clone added to this DataPool.
                            // The later check decides whether it is placed on a chart.
                            if (acq.Namespace != this.Namespace)
                            {
                                acq = acq.Clone() as Acquisition;
                                DataPool.AddMember(acq);
                            }
                            if (acq.Namespace == this.Namespace)
                            {
                                // Sequences get a YIFusion chart. The rest follow the same image,
                                // array and YT rules as target browser acquisitions.
                                if (acq is Sequence)
                                {
                                    ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ChartType.YIFusion, acq));
                                }
                                else if (DataTypeConverter.IsImage(acq.DataType))
                                {
                                    MarkerContainer cont = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                                    if (cont == null)
                                    {
                                        cont = new MarkerContainer();
                                        AddMember(cont);
                                    }
                                    cont.AddMember(new ImageMarker() { ImageAcquisition = acq });
                                }
                                else if (acq.IsArray && !acq.ForceOversampling)
                                {
                                    ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ChartType.ArrayBar, acq));
                                }
                                else
                                {
                                    ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(ChartType.YT, acq));
                                }
                            }
                            else
                            {
                                // An acquisition that is still not in this Namespace ends the
                                // whole copy.
                                return;
                            }
                            break;
                        }
                    case TimeMarker time:
                        {
                            MarkerContainer mContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                            if (mContainer == null)
                            {
                                mContainer = new MarkerContainer();
                                AddMember(mContainer);
                            }

                            if (mContainer != null)
                            {
                                // Same AttachToAxis handling as the XML marker case. Here a clone
                                // is added, and AttachToAxis is set back on the source marker.
                                bool keepAttachedToAxis = time.AttachToAxis;
                                if (keepAttachedToAxis == false)
                                    time.AttachToAxis = true;
                                mContainer.AddMember(time.Clone() as TimeMarker);
                                time.AttachToAxis = keepAttachedToAxis;
                            }
                            break;
                        }
                }
            }
            // More than 50 collected acquisitions force one chart per type. Example: 51 YT
            // acquisitions give one YT chart, not many separate charts.
            if (ParentTypesPair.Where(x => x.Item2 is Acquisition).Count() > 50)
                UseOneParent = true;
            var charts = CreateCharts(ParentTypesPair, UseOneParent);
            // Removes the FillModeValidating handlers added above. Only channels still in the list
            // are visited.
            foreach (Tuple<ChartType, MeasurementMemberBase> pair in ParentTypesPair)
            {
                if (pair.Item2 is Channel newChannel)
                {
                    SeriesStyle seriesStyle = newChannel.Style?.SubStyle<SeriesStyle>();
                    if (seriesStyle != null)
                    {
                        seriesStyle.FillModeValidating -= SeriesStyle_FillModeValidating;
                    }
                }
            }
            if (charts != null)
            {
                foreach (Chart chart in charts)
                {
                    // Data fetching is suspended while the charts are attached, and it is turned
                    // back on only after each chart has been started or displayed once.
                    chart.SuspendGetData = true;
                }
                AddMemberRange(charts);

                foreach (Chart chart in charts)
                {
                    // Charts with AutoStart start displaying. The others get a single
                    // GetDisplay(true) call.
                    if (chart.AutoStart)
                    {
                        chart.StartDisplay();
                    }
                    else
                        chart.GetDisplay(true);
                    chart.SuspendGetData = false;
                }
            }
        }
        /// <summary>
        /// Procedure of the "Move" operation.
        /// </summary>
        protected override void _Move(List<Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>> Pairs, bool UseOneParent = false, int SortPriority = -1)
        {
            // Only axis groups, channels and time markers are moved. Other pairs are marked as
            // moving but are neither removed nor reparented.
            List<Tuple<ChartType, MeasurementMemberBase>> ParentTypesPair = new List<Tuple<ChartType, MeasurementMemberBase>>();
            try
            {
                foreach (Tuple<MeasurementMemberContainerBase, MeasurementMemberBase> pair in Pairs)
                {
                    // Every moved member is marked as moving before anything changes. The finally
                    // block below calls StopMoving on all of them, even if creating charts throws.
                    pair.Item2?.StartMoving();
                    if (pair.Item2 is AxisGroup || pair.Item2 is Channel)
                    {
                        ParentTypesPair.Add(new Tuple<ChartType, MeasurementMemberBase>(InteractionHelper.GetChartType(pair.Item2), pair.Item2));
                        // The member is removed from its old container here and is later placed
                        // into a new chart by CreateCharts.
                        pair.Item1.RemoveMember(pair.Item2);
                    }
                    else if (pair.Item2 is TimeMarker marker)
                    {
                        // Unlike copy, a moved time marker keeps AttachToAxis set to true.
                        marker.AttachToAxis = true;

                        if (pair.Item1 is MarkerContainer)
                        {
                            // The marker is removed from its source only if that source is a
                            // MarkerContainer that directly contains it. Contains is called with
                            // false as its second argument.
                            if (pair.Item1.Contains(marker, false))
                                pair.Item1.RemoveMember(marker);
                        }

                        var mContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                        if (mContainer == null)
                        {
                            mContainer = new MarkerContainer();
                            AddMember(mContainer);
                        }

                        // The marker then goes into this project's first MarkerContainer, which is
                        // created when none exists.
                        mContainer.AddMember(marker);
                    }
                }
                var charts = CreateCharts(ParentTypesPair, UseOneParent);
                if (charts != null)
                {
                    // Unlike copy, moved charts are attached without suspending data fetching.
                    AddMemberRange(charts);
                    foreach (Chart chart in charts)
                    {
                        if (chart.AutoStart)
                        {
                            chart.StartDisplay();
                        }
                        else
                            chart.GetDisplay(true);
                    }
                }
            }
            finally
            {
                foreach (var member in Pairs.Select(x => x.Item2))
                    member.StopMoving();
            }
        }
        /// <summary>
        /// Creates the charts and adds the members to them.
        /// </summary>
        /// <param name="Member">The member.</param>
        /// <returns></returns>
        private Chart[] CreateCharts(List<Tuple<ChartType, MeasurementMemberBase>> Member, bool UseOneParent)
        {
            // Returns null for a null or empty list. Both callers check for null before adding
            // charts.
            if (Member == null || Member.Count == 0)
            {
                return null;
            }
            else if (UseOneParent)
            {
                // UseOneParent gathers members into one chart per ChartType. Otherwise
                // CreateMultipleCharts decides how members are split.
                return CreateOneChartPerType(Member);
            }
            else
            {
                return CreateMultipleCharts(Member);
            }
        }

        /// <summary>
        /// Creates one chart per "ChartType"
        /// </summary>
        /// <param name="Member">The member.</param>
        /// <returns></returns>
        private Chart[] CreateOneChartPerType(List<Tuple<ChartType, MeasurementMemberBase>> Member)
        {
            // Charts in the list are returned unchanged. Axis groups are gathered into one new
            // chart per type. All other members are gathered into one new axis group per type,
            // which then joins the chart of that type.
            List<Chart> charts = new List<Chart>();
            Dictionary<ChartType, Chart> ChartList = new Dictionary<ChartType, Chart>();
            Dictionary<ChartType, AxisGroup> AxisGroupList = new Dictionary<ChartType, AxisGroup>();
            foreach (Tuple<ChartType, MeasurementMemberBase> pair in Member)
            {
                switch (pair.Item2)
                {
                    case Chart chart:
                        charts.Add(chart);
                        break;

                    case AxisGroup axis:
                        if (!ChartList.ContainsKey(pair.Item1))
                        {
                            ChartList.Add(pair.Item1, CreateChart(pair.Item1));
                        }
                        ChartList[pair.Item1].AddMember(axis);
                        break;

                    // The default case covers channels and acquisitions. Example: two YT
                    // acquisitions and one ArrayBar acquisition give two axis groups, one YT and
                    // one ArrayBar, and each goes into its own new chart.
                    default:
                        if (!AxisGroupList.ContainsKey(pair.Item1))
                        {
                            AxisGroupList.Add(pair.Item1, CreateAxisGroup(pair.Item1));
                        }
                        AddAxisGroupSubMember(AxisGroupList[pair.Item1], pair.Item2);
                        break;
                }
            }
            foreach (KeyValuePair<ChartType, AxisGroup> axis in AxisGroupList)
            {
                // A type that has only loose members still gets a chart here. A type that already
                // has a chart for axis groups shares it, so that chart holds both the moved axis
                // groups and the new one.
                if (!ChartList.ContainsKey(axis.Key))
                {
                    ChartList.Add(axis.Key, CreateChart(axis.Key));
                }
                ChartList[axis.Key].AddMember(axis.Value);
            }
            // Charts passed in come first, followed by the new charts in the dictionary's
            // enumeration order.
            charts.AddRange(ChartList.Values);
            return charts.ToArray();
        }

    }
}
