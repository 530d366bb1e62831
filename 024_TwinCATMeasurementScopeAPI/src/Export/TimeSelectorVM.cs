namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// Time page of the export wizard: the span of the record to export. Start and end are kept
    /// within the recorded span, and the start never after the end; the whole record by default.
    /// </summary>
    public class TimeSelectorVM : UserControlViewModelBase
    {
        private readonly ScopeProject project;
        private long exportStartTime;
        private long exportEndTime;

        public TimeSelectorVM(ScopeProject Project, Channel[] Channels, ImageMarker[] Images) : base("Time")
        {
            this.functionality = 2;
            this.project = Project;
            this.CanNext = true;
            this.IsReady = true;
            this.SelectedChannels = new ObservableCollection<Channel>(Channels ?? new Channel[0]);
            this.SelectedImages = new ObservableCollection<ImageMarker>(Images ?? new ImageMarker[0]);
            this.InformationText = "Select the timespan to export by resizing rectangle or enter start- and endtime.";
            this.exportStartTime = this.RecordStartTime;
            this.exportEndTime = this.RecordEndTime;
        }

        public event EventHandler<long> ExportStartTimeChanged;
        public event EventHandler<long> ExportEndTimeChanged;

        /// <summary>The client of the record, whose data the page's overview shows.</summary>
        public TwinCAT.Scope2.ScopeClient.TcAdsScopeClient Client => this.project.ScopeClient;

        /// <summary>The graphic library of the project's charts (GDI without a chart).</summary>
        public GraphicLibrary UseGraphic => this.project.SubMember.OfType<Chart>().FirstOrDefault()?.GraphicLibrary ?? GraphicLibrary.GDI;

        public ObservableCollection<Channel> SelectedChannels { get; private set; }

        public ObservableCollection<ImageMarker> SelectedImages { get; private set; }

        public long RecordStartTime => this.project.StartRecordTime;

        public long RecordEndTime => this.project.EndRecordTime;

        /// <summary>Position of the image shown beside the overview (0: none).</summary>
        public long ImagePosition { get; set; }

        public long ExportStartTime
        {
            get { return this.exportStartTime; }
            set
            {
                value = Math.Max(this.RecordStartTime, Math.Min(value, this.exportEndTime));
                if (value != this.exportStartTime)
                {
                    this.exportStartTime = value;
                    this.HasChanges = true;
                    this.RaisePropertyChanged(nameof(this.ExportStartTime));
                    this.ExportStartTimeChanged?.Invoke(this, value);
                }
            }
        }

        public long ExportEndTime
        {
            get { return this.exportEndTime; }
            set
            {
                value = Math.Min(this.RecordEndTime, Math.Max(value, this.exportStartTime));
                if (value != this.exportEndTime)
                {
                    this.exportEndTime = value;
                    this.HasChanges = true;
                    this.RaisePropertyChanged(nameof(this.ExportEndTime));
                    this.ExportEndTimeChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>Hands data of the record to the channel's overview.</summary>
        public void RaiseAddDataToOverview(Channel channel, AddDataYTEventArgs e)
        {
            channel.AddOverviewData(e);
        }

        public void OnSelectedChannelsChanged(object sender, EventList<Channel>.TCollection_Changed_EventArgs<Channel> e)
        {
            Update(this.SelectedChannels, e.Added, e.Removed);
        }

        public void OnSelectedImagesChanged(object sender, EventList<ImageMarker>.TCollection_Changed_EventArgs<ImageMarker> e)
        {
            Update(this.SelectedImages, e.Added, e.Removed);
        }

        /// <summary>
        /// Shows the channels chosen now; a span outside the record (a new record) is set back
        /// to the whole record.
        /// </summary>
        public void RefreshCurrentView(List<Channel> Channels)
        {
            Update(this.SelectedChannels, Channels.Except(this.SelectedChannels).ToArray(), this.SelectedChannels.Except(Channels).ToArray());
            if (this.exportStartTime < this.RecordStartTime || this.exportEndTime > this.RecordEndTime || this.exportEndTime <= this.exportStartTime)
            {
                this.exportStartTime = this.RecordStartTime;
                this.exportEndTime = this.RecordEndTime;
                this.RaisePropertyChanged(string.Empty);
            }
        }

        private static void Update<T>(ObservableCollection<T> list, IEnumerable<T> added, IEnumerable<T> removed)
        {
            foreach (T item in removed)
                list.Remove(item);
            foreach (T item in added.Where(x => !list.Contains(x)))
                list.Add(item);
        }
    }
}
