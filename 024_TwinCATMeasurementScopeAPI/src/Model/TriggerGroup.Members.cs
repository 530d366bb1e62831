namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// The releases of a trigger group, its connected charts and the handling of the events of
    /// its trigger group in the scope client.
    /// </summary>
    public partial class TriggerGroup
    {
        /// <summary>
        /// Asks the project for the recorded values at a time (for the release infos).
        /// </summary>
        internal event EventHandler<FindDataArgs> CollectData;

        /// <summary>
        /// Whether a release adds a comment to the record.
        /// </summary>
        public bool AddComment
        {
            get { return _AddComment; }
            set { Change(nameof(AddComment), _AddComment, value, v => { _AddComment = v; RaisePropertyChanged(nameof(AddComment), true); }); }
        }

        /// <summary>
        /// Whether the action of a release is one of the reports.
        /// </summary>
        public bool IsReportingTriggerEventAction()
        {
            return TriggerAction == TriggerEventAction.REPORT_TRIGGER || TriggerAction == TriggerEventAction.REPORT_DATA || TriggerAction == TriggerEventAction.REPORT_DATA_TRIGGER;
        }

        /// <summary>
        /// The file name (without folder and extension) of the data saved at a release: the group's
        /// name and the local time of the release.
        /// </summary>
        public string GenerateSubSaveFileName(long releaseTime)
        {
            return string.Format("{0}_{1:yyyyMMdd_HHmmss_fff}", Name, DateTime.FromFileTime(releaseTime));
        }

        /// <summary>
        /// Connects the chart to the group unless it was disconnected from it.
        /// </summary>
        internal void TryConnect(Chart chart)
        {
            if (ConnectedCharts != null && !ConnectedCharts.Contains(chart) && DisconnectedChartGuids?.Contains(chart.Guid) != true)
            {
                ConnectedCharts.Add(chart);
            }
        }

        /// <summary>
        /// The releases of the group.
        /// </summary>
        public IEnumerable<TriggerReleaseInfo> GetTriggerReleaseInfos()
        {
            return SubMember.OfType<TriggerReleaseInfo>();
        }

        /// <summary>
        /// Removes every release of the group.
        /// </summary>
        public void ClearTriggerReleaseInfos()
        {
            RemoveMemberRange(GetTriggerReleaseInfos().ToArray());
        }

        /// <summary>
        /// The releases of the group from start to end, both included.
        /// </summary>
        public IEnumerable<TriggerReleaseInfo> GetReleaseInfoRange(long start, long end)
        {
            return GetTriggerReleaseInfos().Where(x => x.ReleaseTime >= start && x.ReleaseTime <= end);
        }

        /// <summary>
        /// Tells the views to take the highlight off every release.
        /// </summary>
        public void RaiseDehighlightAllTriggerInfos()
        {
            DehighlightAllTriggerInfos?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the releases outside the time range.
        /// </summary>
        internal void TrimmTriggerRealesInfos(long start, long end)
        {
            RemoveMemberRange(GetTriggerReleaseInfos().Where(x => x.ReleaseTime < start || x.ReleaseTime > end).ToArray());
        }

        /// <summary>
        /// Takes a chart out of the charts that the group acts on.
        /// </summary>
        internal void RemoveChart(Chart chart)
        {
            if (ConnectedCharts != null && ConnectedCharts.Contains(chart))
            {
                ConnectedCharts.Remove(chart);
            }
        }

        /// <summary>
        /// Adds a chart of the project to the charts that the group acts on, unless the chart was
        /// taken out of them on purpose.
        /// </summary>
        internal void AddMissingChart(Chart chart)
        {
            if (ConnectedCharts != null && !ConnectedCharts.Contains(chart) && (DisconnectedChartGuids == null || !DisconnectedChartGuids.Contains(chart.Guid)))
            {
                ConnectedCharts.Add(chart);
            }
        }

        /// <summary>
        /// Hands files written for a release (exports, sub saves) to the auto delete of the group.
        /// </summary>
        internal void AutoDeleteAddFile(params string[] paths)
        {
            _autoDelete.AddFiles(paths);
        }

        /// <summary>
        /// Asks whether a change of the auto delete that may delete files goes ahead; true when it
        /// is refused. A silent group goes ahead.
        /// </summary>
        protected bool AutoDeleteValidatingMessage()
        {
            if (SuppressMessages)
            {
                return false;
            }

            var answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(
                Properties.Resource.Message_TriggerGroup_AutoDeleteFileLoss_Title,
                Properties.Resource.Message_TriggerGroup_AutoDeleteFileLoss_Message,
                "AutoDeleteFileLoss", StandardAnswers.Yes)) as StandardAnswer;
            return answer != null && answer.Result != StandardAnswers.Yes;
        }

        private void ReportingTripletValue_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ReportingTripletValue), true);
        }

        /// <summary>
        /// Tells the trigger group of the client whether a release clears the charts.
        /// </summary>
        private void _UpdateClearChartInClientGroup()
        {
            if (ClientTriggerGroup != null)
            {
                ClientTriggerGroup.ClearChartWithTrigger = ClearChart;
            }
        }

        /// <summary>
        /// A release of the client's trigger group: noted as a release info of the group.
        /// </summary>
        private void ClientTriggerGroup_TriggerReleasedEvent(object sender, TriggerReleasedEventArgs e)
        {
            var info = new TriggerReleaseInfo() { ReleaseTime = e.Timestamp };
            AddMember(info);
            TriggerReleasedEvent?.Invoke(this, info);
        }

        /// <summary>
        /// The display groups of the charts that the group acts on.
        /// </summary>
        private void ClientTriggerGroup_CollectConnectedDisplayGroups(object sender, UsedDisplayGroupsEventArgs e)
        {
            if (ConnectedCharts == null)
            {
                return;
            }
            e.UseAllDisplayGroups = false;
            foreach (var chart in ConnectedCharts.OfType<ConnectableChart>().Where(x => x.DisplayGroupChart != null))
            {
                e.AddDisplayGroup(chart.DisplayGroupChart);
            }
        }

        private void TriggerGroup_ProjectStateChanged(object sender, EventArgs e)
        {
            _UpdateClearChartInClientGroup();
        }

        /// <summary>
        /// The auto delete asks for the files of earlier releases: those that the releases of
        /// the group name.
        /// </summary>
        private void _autoDelete_AddPreviousFiles(object sender, PreviousFilesArgs e)
        {
            if (e.PreviousFiles == null)
            {
                e.PreviousFiles = new List<string>();
            }
            e.PreviousFiles.AddRange(GetTriggerReleaseInfos().Select(x => x.AbsoluteContentValue).Where(x => !string.IsNullOrEmpty(x) && System.IO.File.Exists(x)));
        }
    }
}
