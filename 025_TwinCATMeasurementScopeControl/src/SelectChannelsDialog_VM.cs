using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// View model of <see cref="SelectChannelsDialog"/>: the channels of a data file (analytics
    /// files: a .tas file or a folder holding one; a CSV file: the columns of its header after the
    /// time) as a tree of <see cref="Channels_VM"/>, the given channels ticked. OK or Cancel ends the
    /// dialog with <see cref="ControlResult"/>; <see cref="GetSelectedChannels"/> gives the ticked ones.
    /// </summary>
    public class SelectChannelsDialog_VM : ModelBase
    {
        private ICommand okCommand;
        private ICommand cancelCommand;

        public SelectChannelsDialog_VM(string filePath, List<string> selectedChannels)
        {
            FilePath = filePath;
            PathType = ChannelSelectionHelper.GetPathType(filePath);
            var selected = selectedChannels ?? new List<string>();
            Channels = new ObservableCollection<Channels_VM>();
            switch (PathType)
            {
                case PathType.AlyFile:
                case PathType.AlyFileDirectory:
                    string folder = PathType == PathType.AlyFile ? Path.GetDirectoryName(filePath) : filePath;
                    using (var source = new IoTFileSource(new IoTFileSourceConfiguration(folder, Enumerable.Empty<string>()), long.MinValue, long.MaxValue))
                    {
                        source.Init();
                        foreach (IHierarchyChannel channel in source.Channels)
                            Channels.Add(Create(channel, selected));
                    }
                    break;
                case PathType.CSV:
                    string header = File.ReadLines(filePath).FirstOrDefault() ?? string.Empty;
                    foreach (string name in header.Split(header.Contains(';') ? ';' : ',').Skip(1).Where(x => x.Length > 0))
                        Channels.Add(new Channels_VM(name, selected.Contains(name)));
                    break;
                default:
                    RaiseMessage("No channels to select in " + filePath, MessageType.Warning);
                    break;
            }
        }

        public string FilePath { get; }

        public PathType PathType { get; }

        /// <summary>The channels of the file (a structure as a container of its members).</summary>
        public ObservableCollection<Channels_VM> Channels { get; }

        /// <summary>How the dialog ended (None while open).</summary>
        public DialogResult ControlResult { get; private set; }

        /// <summary>Raised when OK or Cancel ends the dialog.</summary>
        public event EventHandler FinishView;

        public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(x => Finish(DialogResult.OK)));

        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new RelayCommand(x => Finish(DialogResult.Cancel)));

        public void SelectAll()
        {
            foreach (Channels_VM channel in Channels)
                channel.IsSelected = true;
        }

        public List<string> GetSelectedChannels()
        {
            return Channels.SelectMany(x => x.GetSelectedChannels()).ToList();
        }

        private void Finish(DialogResult result)
        {
            ControlResult = result;
            RaisePropertyChanged(nameof(ControlResult));
            FinishView?.Invoke(this, EventArgs.Empty);
        }

        private static Channels_VM Create(IHierarchyChannel channel, List<string> selected)
        {
            if (channel.SubChannels.Count == 0)
                return new Channels_VM(channel.FullName, channel.Name, false, selected.Contains(channel.FullName));
            return new Channels_VM(channel.FullName, channel.Name, channel.SubChannels.Select(x => Create(x, selected)).ToList());
        }
    }
}
