namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Export;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// How a scope project answers its trigger groups, charts and markers, and its auto save.
    /// </summary>
    public partial class ScopeProject
    {
        #region Trigger groups

        private void TriggerGroup_ResolveExportPath(object sender, ResolvePathArgs e)
        {
            e.ResolvedPath = GetSubSaveFolder(e.Path);
        }

        private void TriggerGroup_CheckAcquisitionExistence(object sender, CheckAcquisitionExistenceArgs e)
        {
            e.AcquisitionExists = DataPool != null && DataPool.SubMember.OfType<Acquisition>().Any(x => _GetAcquisitionSymbolName(x) == e.AcquisitionSymbolName);
        }

        private void TriggerGroup_GetChartsInProject(object sender, ProjectChartsArgs e)
        {
            e.Charts = SubMember.OfType<Chart>().ToArray();
        }

        private void TriggerGroup_BeforeConnectedChartsChanged(object sender, EventArgs e)
        {
            if (sender is TriggerGroup group && group.ConnectedCharts != null)
            {
                group.ConnectedCharts.CollectionChanged -= ConnectedCharts_CollectionChanged;
                group.ConnectedCharts.ValidateNewItem -= ConnectedCharts_ValidateNewItem;
                group.ConnectedCharts.ValidateAnyChange -= ConnectedCharts_ValidateAnyChange;
            }
        }

        private void TriggerGroup_ConnectedChartsChanged(object sender, EventArgs e)
        {
            if (sender is TriggerGroup group && group.ConnectedCharts != null)
            {
                group.ConnectedCharts.CollectionChanged += ConnectedCharts_CollectionChanged;
                group.ConnectedCharts.ValidateNewItem += ConnectedCharts_ValidateNewItem;
                group.ConnectedCharts.ValidateAnyChange += ConnectedCharts_ValidateAnyChange;
            }
        }

        private void TriggerGroup_BeforeDisconnectedChartGuidsChanged(object sender, EventArgs e)
        {
            if (sender is TriggerGroup group && group.DisconnectedChartGuids != null)
            {
                group.DisconnectedChartGuids.CollectionChanged -= DisconnectedChartGuids_CollectionChanged;
                group.DisconnectedChartGuids.ValidateNewItem -= DisconnectedChartGuids_ValidateNewItem;
                group.DisconnectedChartGuids.ValidateAnyChange -= ConnectedCharts_ValidateAnyChange;
            }
        }

        private void TriggerGroup_DisconnectedChartGuidsChanged(object sender, EventArgs e)
        {
            if (sender is TriggerGroup group && group.DisconnectedChartGuids != null)
            {
                group.DisconnectedChartGuids.CollectionChanged += DisconnectedChartGuids_CollectionChanged;
                group.DisconnectedChartGuids.ValidateNewItem += DisconnectedChartGuids_ValidateNewItem;
                group.DisconnectedChartGuids.ValidateAnyChange += ConnectedCharts_ValidateAnyChange;
            }
        }

        /// <summary>
        /// A chart that a trigger group no longer acts on is remembered as taken out on purpose;
        /// one that it acts on again is forgotten there.
        /// </summary>
        private void ConnectedCharts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TriggerGroup group = GetTriggerGroups().FirstOrDefault(x => x.ConnectedCharts == sender);
            if (group?.DisconnectedChartGuids == null || onReadXML || isCloning)
            {
                return;
            }
            foreach (Chart chart in e.OldItems?.OfType<Chart>() ?? Enumerable.Empty<Chart>())
            {
                if (Contains(chart, true) && !group.DisconnectedChartGuids.Contains(chart.Guid))
                {
                    group.DisconnectedChartGuids.Add(chart.Guid);
                }
            }
            foreach (Chart chart in e.NewItems?.OfType<Chart>() ?? Enumerable.Empty<Chart>())
            {
                group.DisconnectedChartGuids.Remove(chart.Guid);
            }
        }

        /// <summary>
        /// A trigger group acts only on charts of its project.
        /// </summary>
        private void ConnectedCharts_ValidateNewItem(object sender, ValidatingEventArgs e)
        {
            e.Cancel = !(e.Value is Chart chart) || !SubMember.Contains(chart);
        }

        /// <summary>
        /// The charts of a trigger group change only while the project is configured.
        /// </summary>
        private void ConnectedCharts_ValidateAnyChange(object sender, ValidatingEventArgs e)
        {
            if (ScopeState == ScopeViewState.Running || ScopeState == ScopeViewState.Record)
            {
                e.Cancel = true;
            }
        }

        private void DisconnectedChartGuids_ValidateNewItem(object sender, ValidatingEventArgs e)
        {
            e.Cancel = !(e.Value is Guid guid) || (sender as ICollection<Guid>)?.Contains(guid) == true;
        }

        private void DisconnectedChartGuids_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(null, true);
        }

        /// <summary>
        /// The server of the directory a trigger set watches: the scope server's system when it
        /// uses the server's file system, else this system.
        /// </summary>
        private void RefreshServerSystem(DirectoryTriggerSet triggerSet)
        {
            triggerSet.ObservedSystem = triggerSet.UseServerFileSystem ? MainServer : AmsNetId.Local;
        }

        private void RefreshServerSystems(TriggerGroup group = null)
        {
            foreach (var triggerSet in (group != null ? new[] { group } : GetTriggerGroups()).SelectMany(x => x.SubMember.OfType<DirectoryTriggerSet>()))
            {
                RefreshServerSystem(triggerSet);
            }
        }

        #endregion

        #region Charts and markers

        private void Connectable_ChannelBindingChanged(object sender, ChannelBindedArgs e)
        {
            foreach (var interpreter in e.Channel.SubMember.OfType<AcquisitionInterpreter>())
            {
                RefreshAllMarkerWithAcquisition(interpreter);
            }
        }

        /// <summary>
        /// Asks the marker tables that show the interpreter's values to show them again.
        /// </summary>
        private void RefreshAllMarkerWithAcquisition(AcquisitionInterpreter interpreter)
        {
            foreach (var container in GetMarkerContainer(false)?.SubMember.OfType<MarkerControlStyle>().SelectMany(x => x.SubMember.OfType<MarkerTable_Container>()) ?? Enumerable.Empty<MarkerTable_Container>())
            {
                container.RaiseUpdateRelatedValue();
            }
        }

        /// <summary>
        /// A chart shows no more than the record time.
        /// </summary>
        private void CheckChartDisplayWidth(Chart chart)
        {
            if (UseRecordTime > 0 && chart.DisplayWidth > UseRecordTime)
            {
                chart.DisplayWidth = UseRecordTime;
            }
        }

        /// <summary>
        /// During a record the charts show no more than the record time.
        /// </summary>
        private void RefreshHistoricDisplayWidth(List<Chart> charts)
        {
            foreach (Chart chart in charts)
            {
                CheckChartDisplayWidth(chart);
            }
        }

        /// <summary>
        /// Binds a time marker of the project to the marker display group of the client, which
        /// picks the values at the marker.
        /// </summary>
        private void BindProjectMarker(TimeMarker marker)
        {
            if (MarkerDisplayGroup != null && marker.ClientMarker == null && !(marker is ImageMarker))
            {
                marker.ClientMarker = new DisplayGroupMarker();
                MarkerDisplayGroup.BindMarker(marker.ClientMarker);
            }
        }

        /// <summary>
        /// Creates the marker display group of a connected project and binds the time markers.
        /// </summary>
        private void InitProjectMarker()
        {
            if (ScopeClient == null)
            {
                return;
            }
            if (MarkerDisplayGroup == null)
            {
                MarkerDisplayGroup = ScopeClient.CreateGroup(scopeDisplayModes.XT);
            }
            foreach (TimeMarker marker in GetMarkerContainer(false)?.SubMember.OfType<TimeMarker>() ?? Enumerable.Empty<TimeMarker>())
            {
                BindProjectMarker(marker);
            }
        }

        private void AddTimeMarker()
        {
            GetMarkerContainer(true).AddMember(new TimeMarker());
        }

        private void AddImageMarker()
        {
            GetMarkerContainer(true).AddMember(new ImageMarker());
        }

        /// <summary>
        /// Adds a marker table for each chart that has none.
        /// </summary>
        private void AddChartsToMarkerWindow()
        {
            foreach (Chart chart in SubMember.OfType<Chart>().Where(x => x.RefControlStyle == null).ToList())
            {
                CreateMarkerTable(chart);
            }
        }

        #endregion

        #region Export and auto save

        /// <summary>
        /// Fills the channels and images of an export that takes all of them: those of the
        /// trigger group's charts, or of the project.
        /// </summary>
        private void AddChannelsAndImagesToExportConfig(ExportConfiguration config, TriggerGroup group = null)
        {
            IEnumerable<Chart> charts = group?.ConnectedCharts?.ToList() ?? SubMember.OfType<Chart>().ToList();
            if (config.IncludeAllChannels)
            {
                config.Channels = charts.SelectMany(x => x.Channels).Distinct().ToList();
            }
            if (config.IncludeAllImages)
            {
                config.Images = GetMarkerContainer(false)?.SubMember.OfType<ImageMarker>().ToList() ?? new List<ImageMarker>();
            }
        }

        /// <summary>
        /// Gives a copy for an export the path it is saved to and the client of the record.
        /// </summary>
        internal void SetExternalPathes(string path, TcAdsScopeClient client = null)
        {
            FilePath = path;
            if (client != null)
            {
                ScopeClient = client;
            }
        }

        private ScopeProject _CloneForExport()
        {
            var project = (ScopeProject)CloneRecursive();
            project.SuppressMessages = true;
            return project;
        }

        /// <summary>
        /// Handing out the recorded data needs the licence of the data files.
        /// </summary>
        private void _GetRecordData_CheckLicense()
        {
            ValidateFeatureInter(Features.ExportScope);
        }

        private Stream _GetRecordData_CreateStream(byte[] data)
        {
            return new MemoryStream(data, false);
        }

        /// <summary>
        /// The file name of the auto save mask with its placeholders filled: {SCOPE} the project's
        /// name, {…} the time in that format.
        /// </summary>
        private string ResolveAutoSaveFileName()
        {
            string name = AutoSaveFileNameMask.Replace("{SCOPE}", Name);
            DateTime time = EndRecordTime > 0 ? DateTime.FromFileTime(EndRecordTime) : DateTime.Now;
            return Regex.Replace(name, @"\{([^}]*)\}", m => time.ToString(m.Groups[1].Value));
        }

        /// <summary>
        /// Saves the record as a data file in the auto save folder.
        /// </summary>
        private void AutoSaveData(bool restart)
        {
            string folder = GetSubSaveFolder(AutoSavePath);
            Directory.CreateDirectory(folder);
            SaveData(Path.Combine(folder, ResolveAutoSaveFileName() + ScopeExtendedDataFileExtention));
        }

        /// <summary>
        /// Exports the record with the auto save's export settings into the auto save folder.
        /// </summary>
        private void AutoExport(bool restart)
        {
            ExportConfiguration config = AutoSaveExportConfiguration;
            if (config == null)
            {
                return;
            }
            string folder = GetSubSaveFolder(AutoSavePath);
            Directory.CreateDirectory(folder);
            config.FilePath = Path.Combine(folder, ResolveAutoSaveFileName() + config.Format_Properties.Extension);
            Export(config);
        }

        /// <summary>
        /// The folder of a trigger group's sub saves.
        /// </summary>
        private string GetSubSaveFolder(TriggerGroup group)
        {
            return GetSubSaveFolder(group.SubSavePath);
        }

        /// <summary>
        /// Makes sure that the folder of a trigger group's sub saves exists.
        /// </summary>
        private void CheckSubSaveFolder(TriggerGroup group, int count)
        {
            string folder = GetSubSaveFolder(group);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Removes the folder of a trigger group's sub saves when it holds nothing.
        /// </summary>
        private void RemoveSubSaveFolder(TriggerGroup group)
        {
            string folder = GetSubSaveFolder(group);
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
            {
                Directory.Delete(folder);
            }
        }

        /// <summary>
        /// The folders that auto saved images may be in.
        /// </summary>
        private string[] _ImageAutoDelete_CollectAllPossibleDirectories()
        {
            string folder = GetSubSaveFolder(AutoSavePath);
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new string[0] : Directory.GetDirectories(folder);
        }

        /// <summary>
        /// The files (or, for exports into folders, the folders) that auto saves may have written.
        /// </summary>
        private string[] _AutoDelete_CollectAllPossibleMember(out bool dirOnly)
        {
            string folder = GetSubSaveFolder(AutoSavePath);
            dirOnly = AutoSaveMode == AutoSaveModes.Export && AutoSaveExportConfiguration?.Format == ExportFormat.DAT;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return dirOnly ? Directory.GetDirectories(folder) : Directory.GetFiles(folder);
        }

        #endregion
    }
}
