/*
 * Builds and maintains a scope project's tree of charts, axis groups, channels, data pools and
 * marker containers, and checks exports against the loaded licence. New members are wired to
 * project-wide settings as they arrive, and their removal undoes that wiring. An incoming data
 * pool is merged into the existing one instead of being added. Event handlers keep GUID references
 * between interpreters, acquisitions and charts resolved to live objects. The static simple-export
 * checks pick a licence feature from the number of distinct non-ADS acquisitions being exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using TwinCAT;
using TwinCAT.Ads;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model.Reporting;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.SystemService;
using TwinCAT.Measurement;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.PlugInFramework;
using TwinCAT.Services;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// contains all Variables and measure-functions
    /// </summary>
    public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember
    {
        #region Functions

        /// <summary>
        /// create multiple charts
        /// </summary>
        /// <param name="Member">list of Member(User/Member)</param>
        /// <returns></returns>
        Chart[] CreateMultipleCharts(List<Tuple<ChartType, MeasurementMemberBase>> Member)
        {
            // Each tuple yields at most one chart. A member that is already a Chart is used as is,
            // and a null member is skipped. Any other member gets a new chart of the tuple's type
            // and is wrapped by AddChartSubMember, so a member that is not an axis group, channel
            // or acquisition still yields an empty chart.
            List<Chart> charts = new List<Chart>();
            foreach (Tuple<ChartType, MeasurementMemberBase> item in Member)
            {
                MeasurementMemberBase memb = item.Item2;
                if (memb as Chart != null)
                {
                    charts.Add(memb as Chart);
                    continue;
                }
                if (memb == null)
                    continue;
                Chart c = CreateChart(item.Item1);
                AddChartSubMember(c, memb);
                charts.Add(c);
            }
            return charts.ToArray();
        }

        /// <summary>
        /// Maps each ChartType to its concrete chart class, with SingleBar giving a BarChart, and
        /// throws ArgumentException for any other value. It is virtual, so a derived project can
        /// return its own chart classes.
        /// </summary>
        protected virtual Chart CreateChart(ChartType type)
        {
            switch (type)
            {
                case ChartType.YT:
                    return new YTChart();
                case ChartType.XY:
                    return new XYChart();
                case ChartType.ArrayBar:
                    return new ArrayBarChart();
                case ChartType.Digital:
                    return new DigitalChart();
                case ChartType.SingleBar:
                    return new BarChart();
                default:
                    throw new ArgumentException(string.Format(Properties.Resource.Chart_CreateChart_Invalild_ChartType___0_, type));
            }
        }

        /// <summary>
        /// The chart type is ignored here and a plain AxisGroup is always returned. The parameter
        /// lets overrides choose per type.
        /// </summary>
        protected virtual AxisGroup CreateAxisGroup(ChartType type)
        {
            return new AxisGroup();
        }

        /// <summary>
        /// Brings a member to the level a chart holds. An axis group is added directly, a channel
        /// is wrapped in a new axis group, and an acquisition is wrapped in a new channel and then
        /// a new axis group. Members of any other type are silently ignored.
        /// </summary>
        protected virtual void AddChartSubMember(Chart chart, MeasurementMemberBase member)
        {
            if (member as AxisGroup != null)
            {
                chart.AddMember(member);
            }
            else if (member as Channel != null)
            {
                chart.AddMember(new AxisGroup(member as Channel));
            }
            else if (member as Acquisition != null)
            {
                chart.AddMember(new AxisGroup(new Channel(member as Acquisition)));
            }
        }

        /// <summary>
        /// Same wrapping one level lower: a channel is added as is and an acquisition gets a new
        /// Channel. Other member types are ignored.
        /// </summary>
        protected virtual void AddAxisGroupSubMember(AxisGroup axis, MeasurementMemberBase member)
        {
            if (member as Channel != null)
            {
                axis.AddMember(member as Channel);
            }
            else if (member as Acquisition != null)
            {
                axis.AddMember(new Channel(member as Acquisition));
            }
        }


        /// <summary>
        /// The base runs first so isCloning already holds the new state. Each start of cloning
        /// opens an initializing phase and each end closes it.
        /// </summary>
        protected override void OnIsCloningChanged()
        {
            base.OnIsCloningChanged();
            if (isCloning)
                StartInitalizing();
            else
                EndInitalizing();
        }

        /// <summary>
        /// The base update runs before the project-wide settings are pushed onto added members.
        /// Added scope members inherit SuppressMessages, and added charts get the shared command
        /// sync object and timeout.
        /// </summary>
        protected override void OnMemberContentChanged(MeasurementMemberBase[] add, MeasurementMemberBase[] remove)
        {
            base.OnMemberContentChanged(add, remove);
            if (add != null)
            {
                foreach (IScopeMember m in add.OfType<IScopeMember>())
                    m.SuppressMessages = SuppressMessages;
                foreach (Chart c in add.OfType<Chart>())
                {
                    c.ExternalCmdSync = extCmdSync;
                    c.ExternalCmdSyncTimeout = extCmdSyncTimeout;
                }
                // Every marker container added is attached to every chart in the project. Its time
                // markers also go to each chart's overview chart, where one exists, so markers
                // show in both views.
                foreach (MarkerContainer mark  in add.OfType<MarkerContainer>())
                {
                    foreach (Chart c in SubMember.OfType<Chart>())
                    {
                        c.AddMarkerContainer(mark);
                        foreach (TimeMarker m in mark.SubMember.OfType<TimeMarker>())
                            if (c.OverviewChart != null)
                                c.OverviewChart.AddMarker(m);
                                
                    }
                }
            }

            if (remove != null)
            {
                // Removed charts lose the shared sync object and get timeout 0, so they no longer
                // reference the project's command sync.
                foreach (Chart c in remove.OfType<Chart>())
                {
                    c.ExternalCmdSync = null;
                    c.ExternalCmdSyncTimeout = 0;
                }

                // Undoes the marker wiring in reverse: time markers leave the overview charts
                // before the container is detached from each chart.
                foreach (MarkerContainer mark in remove.OfType<MarkerContainer>())
                {
                    foreach (Chart c in SubMember.OfType<Chart>())
                    {
                        foreach (TimeMarker m in mark.SubMember.OfType<TimeMarker>())
                            c.OverviewChart?.RemoveMarker(m);
                        c.RemoveMarkerContainer(mark);
                    }
                }
            }
        }

        /// <summary>
        /// The load runs inside an initializing phase, and the inner finally ends that phase even
        /// when the base load throws. FilePath is set only after a successful load, and the data
        /// pool's file handle is then cleared. Any failure is logged as a Scope View error and
        /// rethrown.
        /// </summary>
        protected override void _SetFromFile(string filePath)
        {
            try
            {
                try
                {
                    this.StartInitalizing();
                    base._SetFromFile(filePath);
                    base.FilePath = filePath;
                    _DataPool?.ClearFileHandle();
                }
                finally
                {
                    EndInitalizing();
                }
            }
            catch (Exception ex)
            {
                Logging.LoggingManager.LogLine(new ScopeLog("Error in SetFromFile", Logging.Severity.Error, null, "Scope View", null, this, this.Namespace));
                throw ex;
            }
        }

        /// <summary>
        /// A project keeps a single data pool. When one already exists, the incoming pool is not
        /// added; its members are moved into the existing pool, which then takes the incoming
        /// pool's name. ToArray snapshots the list because acquisitions are removed from the
        /// incoming pool during the loop. An acquisition is dropped when one with the same target
        /// already exists. For example, if the pool holds target A and the incoming pool holds A
        /// and B, only B is added. Non-acquisition members are added without this check.
        /// </summary>
        public override void AddMember(MeasurementMemberBase add)
        {
            if (add as DataPool != null && _DataPool != null)
            {
                foreach (MeasurementMemberBase item in (add as DataPool).SubMember.ToArray())
                {
                    if(item is Acquisition acq)
                    {
                        (add as DataPool).RemoveMember(item);
                        if (!_DataPool.SubMember.OfType<Acquisition>().Any(x => x.HasSameTarget(acq)))
                        {
                            _DataPool.AddMember(acq);
                        }
                    }
                    else
                    {
                        _DataPool.AddMember(item);
                    }
                }
                _DataPool.Name = add.Name;
            }
            else
            {
                base.AddMember(add);
            }
        }

        /// <summary>
        /// Disallowed member types throw WrongChildTypeException before anything is changed.
        /// </summary>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            if (!this.IsAllowedMember(add))
                throw new WrongChildTypeException(this, add);

            // Outside initialization, a new chart is placed after all existing charts. For
            // example, if the existing charts have priorities 0 and 3, the new one gets 4. The
            // first chart, and every chart added while initializing, such as on file load, keeps
            // its own SortPriority.
            if (!IsInitializing && add is Chart)
            {
                if (SubMember.Any(x => x is Chart))
                {
                    add.SortPriority = SubMember.OfType<Chart>().Select(x => x.SortPriority).Max() + 1;
                }
            }
            base._AddMember(add);
        }

        /// <summary>
        /// Whitelist of direct child types checked by _AddMember. It is virtual, so derived
        /// projects can allow more types.
        /// </summary>
        protected virtual bool IsAllowedMember(MeasurementMemberBase add)
        {
            return add is Chart || add is DataPool || add is MarkerContainer || add is Comment || add is CommentGroup || add is ScopeReportingConfiguration;
        }

        protected override void WriteXml(XmlWriter writer, bool qualifyAssembly)
        {
            // Raised before serialization so listeners can refresh the layout before it is
            // written.
            RaiseRefreshLayout();
            base.WriteXml(writer, qualifyAssembly);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base copy runs first. Layout and view detail level are copied only when the
            // source is also a ScopeProjectBase.
            base._SetCopy(org);
            ScopeProjectBase scopeProject = org as ScopeProjectBase;
            if (scopeProject != null)
            {
                _Layout = scopeProject.Layout;
                _viewDetailLevel = scopeProject.ViewDetailLevel;
            }
        }

        /// <summary>
        /// CheckName may return a different name than the one proposed. In that case the checked
        /// name is assigned directly and the pending change is cancelled, so the member ends up
        /// with the corrected name rather than the proposed one.
        /// </summary>
        private void Member_NameValidating(object sender, ValidatingEventArgs e)
        {
            if (sender is MeasurementMemberBase && e.Value != null)
            {
                string name = this.CheckName(sender as MeasurementMemberBase, e.Value.ToString());
                if (name != e.Value.ToString())
                {
                    (sender as MeasurementMemberBase).Name = name;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Resolves an interpreter's acquisition link to an acquisition held in the data pool. If
        /// the current acquisition's Guid equals the stored GUID, the first pool acquisition with
        /// the same target is taken, which may be the same object. Otherwise the pool is searched
        /// by GUID. The first match wins and ends the handler.
        /// </summary>
        private void AcquisitionInterpreter_AcquisitionGUIDChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter ai = sender as AcquisitionInterpreter;
            if (_DataPool != null)
            {
                foreach (Acquisition acq in DataPool.SubMember.OfType<Acquisition>())
                {
                    if (ai.Acquisition != null && ai.AcquisitionGUID == ai.Acquisition.Guid)
                    {
                        if (acq.HasSameTarget(ai.Acquisition))
                        {
                            ai.Acquisition = acq;
                            return;
                        }
                    }
                    else if (acq.Guid == ai.AcquisitionGUID)
                    {
                        ai.Acquisition = acq;
                        return;
                    }
                }
            }
            



            //Link for AI is invalid, try to fix them!
            if (ai.Acquisition != null && ai.Acquisition.Guid == ai.AcquisitionGUID)
            {
                //Fix broken target links without deleting them.
                DataPool.AddMember(ai.Acquisition);
                // AddMember may not keep the acquisition in the pool. In that case the interpreter
                // is relinked to the first pool acquisition with the same target, or to null if
                // there is none.
                if (!DataPool.Contains(ai.Acquisition, false))
                    ai.Acquisition = DataPool.SubMember.OfType<Acquisition>().FirstOrDefault(x => x.HasSameTarget(ai.Acquisition));
            }
        }

        private void Member_AddToMarkerWindow(object sender, EventArgs e)
        {
            // Only a MeasurementMemberBase sender gets a marker table; other senders are ignored.
            MeasurementMemberBase mmb = sender as MeasurementMemberBase;
            if (mmb != null)
                this.CreateMarkerTable(mmb);
        }

        private void Member_CollectAllMarker(object sender, MarkerCollectionEventArgs e)
        {
            // Appends the markers of every marker container in the project to the caller's
            // collection, leaving its existing entries in place.
            e.Markers.AddRange(subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()));
        }

        private void Chart_MasterChartChanged(object sender, EventArgs e)
        {
            // An empty MasterChart GUID clears the resolved reference. Otherwise the chart with
            // the matching Guid becomes CMasterChart. If no chart matches, the previous reference
            // is left unchanged.
            if ((sender as Chart).MasterChart == Guid.Empty)
            {
                (sender as Chart).CMasterChart = null;
                return;
            }
            foreach (Chart c in SubMember.OfType<Chart>())
            {
                if (c.Guid == (sender as Chart).MasterChart)
                    (sender as Chart).CMasterChart = c;
            }
        }

        private void AcquisitionInterpreterRefencer_InterpreterGUIDValidating(object sender, ValidatingEventArgs e)
        {
            // Always cancels, so every value validated through this handler is rejected.
            e.Cancel = true;
        }



        private void AcquisitionInterpreter_AcquisitionGUIDValidating(object sender, ValidatingEventArgs e)
        {
            // Always cancels, so a new acquisition GUID offered through this validation is never
            // accepted.
            e.Cancel = true;
        }

        private void ADSAcquisitions_ValidateSymbolChange(object sender, ValidatingEventArgs e)
        {
            // A licence without the ADS-symbol-change feature blocks the change and raises a
            // warning. With the feature, the change is allowed.
            bool ok = TryValidateFeatureInter(Features.ChangeADSSymbol);
            if (!ok)
                RaiseMessage(Properties.Resource.ScopeProject_ADSAcquisitions_ValidateSymbolChange_Changing_ADS_Symbol_canceled__because_of_invalid_Licence_, MessageEventArgs.MessageType.Warning);
            e.Cancel = !ok;
        }

        private void ValidateReusedAcquisitionOrInterpreterGuid(object sender, ValidatingEventArgs e)
        {
            // Only acquisition/interpreter referencers are checked, and a value that is not a Guid
            // is let through unchecked.
            if (sender is IAcquisitionInterpreterRefencer)
            {
                Guid guid;
                if (e.Value is Guid)
                    guid = (Guid)e.Value;
                else
                    return;
                Acquisition acq = GetAcquistionOrInterpreter(guid) as Acquisition;
                
                // A GUID resolving to an image-typed acquisition is refused for every sender whose
                // exact type is not ImageMarker, so subclasses of ImageMarker are refused too. A
                // GUID resolving to an interpreter yields null from the cast and is allowed.
                if (acq != null && DataTypeConverter.IsImage(acq.DataType) && sender.GetType() != typeof(ImageMarker))
                    e.Cancel = true;

            }
        }

        private void ChannelColorItem_DisplayColorChanged(object sender, EventArgs e)
        {
            // Clearing the cached set of used channel colours stops a stale colour set from being
            // reused after a display colour changes.
            _usedChannelColors = null;
        }

        private void MarkerColorItem_DisplayColorChanged(object sender, EventArgs e)
        {
            // Same as for channels, for the cached set of used marker colours.
            _usedMarkerColors = null;
        }

        private void IAcquisitionInterpreterReferencer_ReusedAcquisitionOrInterpreterChanged(object sender, EventArgs e)
        {
            IAcquisitionInterpreterRefencer air = sender as IAcquisitionInterpreterRefencer;
            if (air != null)
            {
                // An empty GUID clears the reference, but the lookup below still runs with that
                // empty GUID.
                if (air.AcquisitionOrInterpreter == Guid.Empty)
                {
                    air.ReferencedAcquisitionInterpreter = null;
                }
                // A GUID naming an interpreter is referenced directly. A GUID naming a bare
                // acquisition gets a new interpreter as a child of the referencer, unless a child
                // already interprets that acquisition. In that case the reference is not
                // reassigned.
                MeasurementMemberBase mmb =  GetAcquistionOrInterpreter(air.AcquisitionOrInterpreter);

                AcquisitionInterpreter ai = mmb as AcquisitionInterpreter;
                if (ai != null)
                {
                    air.ReferencedAcquisitionInterpreter = ai;
                }
                else if (mmb is Acquisition acq)
                {
                    if (!air.SubMember.OfType<AcquisitionInterpreter>().Any(x => x.IsInterpretingAcquistion(acq)))
                    {
                        AcquisitionInterpreter newAi = new AcquisitionInterpreter() { Acquisition = acq };
                        air.AddMember(newAi);
                        air.ReferencedAcquisitionInterpreter = newAi;
                    }
                }
            }
        }

        /// <summary>
        /// Invoked before an <see cref="AcquisitionInterpreter.Acquisition"/>' is replaced by another one
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ai_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            // Applies only to a non-visible AnalyticsOutAcquisition. It becomes visible again once
            // no other interpreter outside event charts refers to it. For example, if the
            // references are this interpreter plus one inside an EventChart, both are removed from
            // the list, the count is 0 and the acquisition is shown.
            if (sender is AcquisitionInterpreter ai && ai.Acquisition != null && ai.Acquisition is AnalyticsOutAcquisition && ai.Acquisition.VSHierarchySettings != HierarchyVisibility.Visible)
            {
                List<AcquisitionInterpreter> interpreterRefs = GetAcquisitionRefs(ai.Acquisition).ToList();
                List<EventChart> eventCharts = SubMember.OfType<EventChart>().ToList();
                interpreterRefs.RemoveAll(x => x == ai || eventCharts.Any(y => y.Contains(x, true)));
                if (interpreterRefs.Count == 0)
                    ai.Acquisition.VSHierarchySettings = HierarchyVisibility.Visible;
            }

                
        }

        protected virtual void Ai_AcquisitionChanged(object sender, EventArgs e)
        {
            // The counterpart after the swap: a visible new acquisition is hidden as soon as any
            // chart that is not an event chart contains this interpreter.
            if (sender is AcquisitionInterpreter ai && ai.Acquisition != null && ai.Acquisition.VSHierarchySettings == HierarchyVisibility.Visible)
            {
                if (SubMember.OfType<Chart>().Where(x => !(x is EventChart)).FirstOrDefault(x => x.Contains(ai, true)) != null)
                    ai.Acquisition.VSHierarchySettings = HierarchyVisibility.Hidden;
            }


            // Marker tables that read values from this interpreter are told to refresh. A single
            // container checks its one value, a pair container checks either element, and other
            // container kinds are skipped.
            if (sender is AcquisitionInterpreter scopeAcquisitionAi)
            {
                foreach (MarkerTable_Container item in AllTableContainer())
                {
                    switch (item)
                    {
                        case MarkerTable_SingleContainer single:
                            if (IsUsedInContainer(single.UsedValue, scopeAcquisitionAi))
                                item.RaiseUpdateRelatedValue();
                            break;
                        case MarkerTable_PairContainer pair:
                            if (IsUsedInContainer(pair.FirstElement, scopeAcquisitionAi) || IsUsedInContainer(pair.SecondElement, scopeAcquisitionAi))
                                item.RaiseUpdateRelatedValue();
                            break;

                    }
                }
            }
        }

        #region ValidateExport

        /// <summary>
        /// Validates the ExportConfiguration based on The Loaded License and throws an Exception if the export is invalid
        /// </summary>
        /// <param name="config"></param>
        protected void ValidateExport(ExportConfiguration config)
        {
            // The export tool running at the FREE product level skips every licence check below.
            if (SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == Tc3ScopeExportToolProductName
                && TryValidateFeature(ScopeServerProductLevel.FREE))
                return;


            // Exporting images needs its own feature on top of the format check below.
            if (config.Images.Count > 0)
                ValidateFeature(Features.ExportImages);
            switch (config.Format)
            {
                case ExportFormat.SVD:
                    ValidateFeatureInter(Features.ExportScope);
                    break;
                case ExportFormat.Event:
                case ExportFormat.BIN:
                case ExportFormat.CSV:
                    // Event, BIN and CSV are licensed by the number of non-ADS acquisitions
                    // exported rather than by a format feature.
                    ValidateSimpleExport(config.Channels);
                    break;
                case ExportFormat.TDMS:
                case ExportFormat.DAT:
                    ValidateFeatureInter(Features.ExportDiadem);
                    break;
                case ExportFormat.DataBaseServer:
                    // A database export writing CSV is licensed like a plain CSV export. Every
                    // other database type needs the Diadem feature, as do unlisted formats.
                    if (config.Format_Properties is DataBaseProperties dbP
                        && dbP.Type == DataBaseProperties.DataBaseType.CSV)
                    {
                        ValidateSimpleExport(config.Channels);
                        break;
                    }
                    ValidateFeatureInter(Features.ExportDiadem);
                    break;
                default:
                    ValidateFeatureInter(Features.ExportDiadem);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Converts a licence failure into false. Any exception other than
        /// InvalidProductLevelException still propagates.
        /// </summary>
        internal static bool TryValidateSimpleExport(IEnumerable<Channel> Channels)
        {
            try
            {
                ValidateSimpleExport(Channels);
                return true;
            }
            catch (InvalidProductLevelException)
            {
                return false;
            }
        }

        internal static int GetNonAdsChannelCount(IEnumerable<Channel> Channels)
        {
            // Counts distinct acquisitions, not channels. For example, two channels sharing one
            // non-ADS acquisition and each also holding ADS acquisitions give a count of 1.
            return Channels.SelectMany(x => x.ContainedAcquisitions).Distinct().Where(x => !(x is AdsAcquisition)).Count();
        }

        internal static bool TryValidateSimpleExport(int NonADSCount)
        {
            try
            {
                ValidateSimpleExport(NonADSCount);
                return true;
            }
            catch (InvalidProductLevelException)
            {
                return false;
            }
        }

        internal static void ValidateSimpleExport(IEnumerable<Channel> Channels)
        {
            ValidateSimpleExport(GetNonAdsChannelCount(Channels));
        }

        private static void ValidateSimpleExport(int NonADSCount)
        {           
            // 0 or fewer non-ADS acquisitions needs ExportADS, 1 to 3 needs the up-to-3 feature,
            // and 4 or more needs the larger feature. ValidateFeature throws when the feature is
            // not licensed.
            if (NonADSCount <= 0)
                ValidateFeature(Features.ExportADS);
            else if (NonADSCount <= 3)
                ValidateFeature(Features.ExportNonADSUpTo3Channels);
            else
                ValidateFeature(Features.ExportNonADSMoreThen3Channels);
            
        }


        #endregion    
    }

}
