/*
 * Builds and maintains a tree of scroll-data view models (chart, then axis group, then channel)
 * that holds only the channels in a filtered set. The constructor copies the given channels into
 * an observable collection, subscribes to its changes, and then builds the initial tree by walking
 * the project's charts and axis groups. Later additions and removals in FilterdChannels update the
 * tree in place instead of rebuilding it. Chart and axis nodes exist only while they hold at least
 * one channel node.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Linq;
    using TF6420DBSrv.Errors;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.WizardBase;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Extensibility.Interop;

    public partial class DBTableCreate : ModelBase
    {
        private ScopeProject Project;
        private ObservableCollection<Channel> _FilterdChannels;

        public DBTableCreate(ScopeProject Project, Channel[] FilteredChannels)
        {
            this.Project = Project;
            // The field must be set before InitFilteredConfiguration runs, because the filter in
            // that method reads it through the FilterdChannels property.
            _FilterdChannels = new ObservableCollection<Channel>(FilteredChannels);
            // Channels passed to the constructor raise no CollectionChanged event, so
            // InitFilteredConfiguration builds their nodes; only later edits reach the handler.
            _FilterdChannels.CollectionChanged += _FilterdChannels_CollectionChanged;
            InitFilteredConfiguration();
        }

        private void InitFilteredConfiguration()
        {
            FilteredConfiguration = new ListScrollControlVM();

            foreach (Chart c in Project.SubMember.OfType<Chart>())
            {
                ChartScrollData chartScrollData = new ChartScrollData(c);

                foreach (AxisGroup a in c.SubMember.OfType<AxisGroup>())
                {
                    AxisScrollData axisScrollData = new AxisScrollData(a);

                    foreach (Channel chan in a.SubMember.OfType<Channel>().Where(x=>FilterdChannels.Contains(x)))
                    {
                        axisScrollData.Children.Add(new ChannelScrollData(chan));
                    }
                    // An axis group with no filtered channel is left out, and a chart whose axis
                    // groups are all left out is dropped at the next check.
                    if (axisScrollData.Children.Count > 0)
                    {
                        chartScrollData.Children.Add(axisScrollData);
                    }
                }
                if (chartScrollData.Children.Count > 0)
                {
                    FilteredConfiguration.DataList.Add(chartScrollData);
                }
            }
        }

        public ObservableCollection<Channel> FilterdChannels
        {
            get { return _FilterdChannels; }
        }

        private void _FilterdChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace change carries both lists, so the old channel is removed before the new
            // one is added. A Reset, as raised by Clear, carries neither list and leaves the tree
            // as it is.
            if (e.OldItems != null)
            {
                foreach (Channel chan in e.OldItems.OfType<Channel>())
                {
                    ChannelRemoved(chan);
                }
            }
            if (e.NewItems != null)
            {
                foreach (Channel chan in e.NewItems.OfType<Channel>())
                {
                    ChannelAdded(chan);
                }
            }
        }

        /// <summary>
        /// Finds the first chart and axis group in project order whose group contains the channel.
        /// It then reuses their existing nodes, or creates them when missing, and appends a channel
        /// node. If no group contains the channel, nothing is added.
        /// </summary>
        private void ChannelAdded(Channel chan)
        {
            Chart chart = null;
            AxisGroup axisGroup = null;
            bool found = false;

            foreach (Chart c in Project.SubMember.OfType<Chart>())
            {
                foreach (AxisGroup a in c.SubMember.OfType<AxisGroup>())
                {

                    if (a.Contains(chan, false))
                    {
                        found = true;
                        axisGroup = a;
                        break;
                    }
                }
                if (found)
                {
                    chart = c;
                    break;
                }
            }
            if (found)
            {

                ChartScrollData cSD = null;
                foreach (ChartScrollData c in FilteredConfiguration.DataList.OfType<ChartScrollData>())
                {
                    if (c.Data == chart)
                    {
                        cSD = c;
                        break;
                    }
                }
                if (cSD == null)
                {
                    cSD = new ChartScrollData(chart);
                    // A chart node created here is appended at the end, so its position can differ
                    // from the chart's position in the project.
                    FilteredConfiguration.DataList.Add(cSD);
                }

                AxisScrollData aSD = null;
                foreach (AxisScrollData a in cSD.Children.OfType<AxisScrollData>())
                {
                    if (a.Data == axisGroup)
                    {
                        aSD = a;
                        break;
                    }
                }
                if (aSD == null)
                {
                    aSD = new AxisScrollData(axisGroup);
                    cSD.Children.Add(aSD);
                }
                aSD.Children.Add(new ChannelScrollData(chan));
            }
        }

        /// <summary>
        /// Removes the first channel node whose data is the channel, then prunes its axis node and
        /// chart node if they become empty. For example, removing the only channel of the only axis
        /// in a chart removes all three nodes.
        /// </summary>
        private void ChannelRemoved(Channel chan)
        {
            bool found = false;
            foreach (IScrollData c in FilteredConfiguration.DataList)
            {
                foreach (IScrollData a in c.Children)
                {
                    foreach (ChannelScrollData chanSD in a.Children.OfType<ChannelScrollData>())
                    {
                        if (chanSD.Data == chan)
                        {
                            a.Children.Remove(chanSD);
                            found = true;
                            break;
                        }
                    }
                    if (a.Children.Count == 0)
                    {
                        c.Children.Remove(a);
                    }
                    // Once the channel is found, both loops break right after the removals, so no
                    // enumeration continues over a collection that has just changed.
                    if (found)
                    {
                        break;
                    }
                }
                if (c.Children.Count == 0)
                {
                    FilteredConfiguration.DataList.Remove(c);
                }
                if (found)
                {
                    break;
                }   
            }

        }

        private ListScrollControlVM _FilteredConfiguration;
        
        public ListScrollControlVM FilteredConfiguration
        {
            get { return _FilteredConfiguration; }
            // The setter compares references and notifies only when a different instance is
            // assigned.
            set { if (_FilteredConfiguration != value) { _FilteredConfiguration = value; RaisePropertyChanged("FilteredConfiguration"); } }
        }
    }
}
