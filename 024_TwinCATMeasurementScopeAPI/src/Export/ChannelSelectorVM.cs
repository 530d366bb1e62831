using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.ControlBaseModels;
using System;
using TwinCAT.Measurement.Extensibility.Interop;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// This class represents the main view of the <see cref="ChannelSelectorVM"/>.
    /// </summary>
    public class ChannelSelectorVM : UserControlViewModelBase
    {
        /// <summary>
        /// Current measurement project.
        /// </summary>
        private readonly ScopeProject Project;
        /// <summary>
        /// ListScroll view of included channels.
        /// </summary>
        private ListScrollControlVM includedChannelsVM;
        /// <summary>
        /// ListScroll view of excluded channels.
        /// </summary>
        private ListScrollControlVM excludedChannelsvm;
        /// <summary>
        /// Button move all to Excluded.
        /// </summary>
        private ICommand btn_ExAll;
        /// <summary>
        /// Button move selected to Excluded.
        /// </summary>
        private ICommand btn_ExSel;
        /// <summary>
        /// Button move selected to Included.
        /// </summary>
        private ICommand btn_InSel;
        /// <summary>
        /// Button move all to Included.
        /// </summary>
        private ICommand btn_InAll;

        #region ctor
        /// <summary>
        /// Create a new instance of <see cref="ChannelSelectorVM"/>.
        /// </summary>
        /// <param name="Project">Current measurement project.</param>
        public ChannelSelectorVM(ScopeProject Project)
            : base("Channels")
        {
            // The page starts with every exportable channel included, so it is ready and the user
            // can move on at once.
            this.CanNext = true;
            this.functionality = 1;
            this.IsReady = true;

            this.Project = Project;

            this.IncludedChannelsVM = new ListScrollControlVM();
            this.ExcludedChannelsVM = new ListScrollControlVM();
            this.Btn_ExAll = new RelayCommand((object o) =>
            {
                this.ExcludeAll();
            });
            this.Btn_ExSel = new RelayCommand((object o) =>
            {
                this.ExcludeSelected();
            });
            this.Btn_InAll = new RelayCommand((object o) =>
            {
                this.IncludeAll();
            });
            this.Btn_InSel = new RelayCommand((object o) =>
            {
                this.IncludeSelected();
            });
            // Only the included list is filled at the start. The excluded list starts empty.
            this.InitList(this.IncludedChannelsVM);
            this.InformationText = Properties.Resource.Export_Wizard_ChannelSelector_Information;
        }

        /// <summary>
        /// Initialize a given <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="listVM"></param>
        private void InitList(ListScrollControlVM listVM)
        {
            // A null list is ignored rather than treated as an error.
            if (listVM == null)
                return;
            // Clearing first means a repeated call rebuilds the list instead of adding duplicates.
            listVM.DataList.Clear();
            foreach (Chart chart in this.Project.SubMember.OfType<Chart>())
            {
                int chartchannelCount = 0;
                ChartScrollData csData = new ChartScrollData(chart);
                foreach (AxisGroup axis in chart.SubMember.OfType<AxisGroup>())
                {
                    int axischannelCount = 0;
                    AxisScrollData asData = new AxisScrollData(axis);
                    foreach (Channel channel in axis.SubMember.OfType<Channel>())
                    {
                        // Only enabled channels that have at least one acquisition can be
                        // exported. Disabled or empty channels never appear in either list.
                        if (channel.Enabled && channel.AcquisitionCount > 0)
                        {
                            ChannelScrollData cData = new ChannelScrollData(channel);
                            asData.Children.Add(cData);
                            chartchannelCount++;
                            axischannelCount++;
                        }
                    }
                    // Axes and charts with no exportable channel are left out, so the tree never
                    // shows empty groups.
                    if (axischannelCount > 0)
                    {
                        csData.Children.Add(asData);
                    }
                }
                if (chartchannelCount > 0)
                {
                    listVM.DataList.Add(csData);
                }
            }
        }
        #endregion

        #region property
        /// <summary>
        /// ListScroll to show included channels.
        /// </summary>
        public ListScrollControlVM IncludedChannelsVM
        {
            get
            {
                return includedChannelsVM;
            }
            set
            {
                if (includedChannelsVM != value)
                {
                    includedChannelsVM = value;
                    this.RaisePropertyChanged("IncludedChannelsVM");
                }
            }
        }

        /// <summary>
        /// ListScroll to show excluded channels.
        /// </summary>
        public ListScrollControlVM ExcludedChannelsVM
        {
            get
            {
                return excludedChannelsvm;
            }
            set
            {
                if (excludedChannelsvm != value)
                {
                    excludedChannelsvm = value;
                    this.RaisePropertyChanged("ExcludedChannelsVM");
                }
            }
        }

        /// <summary>
        /// Command to EXclude all listed channels.
        /// </summary>
        public ICommand Btn_ExAll
        {
            get
            {
                return btn_ExAll;
            }
            set
            {
                if (btn_ExAll != value)
                {
                    btn_ExAll = value;
                }
            }
        }

        /// <summary>
        /// Command to EXclude only selected channel.
        /// </summary>
        public ICommand Btn_ExSel
        {
            get
            {
                return btn_ExSel;
            }
            set
            {
                if (btn_ExSel != value)
                {
                    btn_ExSel = value;
                }
            }
        }

        /// <summary>
        /// Command to INclude only selected channel.
        /// </summary>
        public ICommand Btn_InSel
        {
            get
            {
                return btn_InSel;
            }
            set
            {
                if (btn_InSel != value)
                {
                    btn_InSel = value;
                }
            }
        }

        /// <summary>
        /// Command to INclude all channels.
        /// </summary>
        public ICommand Btn_InAll
        {
            get
            {
                return btn_InAll;
            }
            set
            {
                if (btn_InAll != value)
                {
                    btn_InAll = value;
                }
            }
        }

        /// <summary>
        /// List of included channels.
        /// </summary>
        public List<Channel> SelectedChannels
        {
            // Builds a new list on every read, flattening the included tree in chart, axis,
            // channel order. Editing the returned list does not change the selection.
            get
            {
                List<Channel> ret = new List<Channel>();
                foreach (ChartScrollData csData in this.IncludedChannelsVM.DataList)
                {
                    foreach (AxisScrollData aData in csData.Children)
                    {
                        foreach (ChannelScrollData chanData in aData.Children)
                            ret.Add(chanData.Data);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Save settings in scope memory after page is leaved.
        /// </summary>
        protected override void SaveCurrentState()
        { }
        #endregion

        #region Intern functionality
        /// <summary>
        /// Move selected objects to included list.
        /// </summary>
        private void IncludeSelected()
        {
            // The selection is copied to an array because moving items changes the lists being
            // enumerated.
            IScrollData[] dataList = this.ExcludedChannelsVM.SelectedItems.ToArray();
            foreach (IScrollData sdata in dataList)
            {
                // An item is skipped when one of its ancestors is also selected. Moving the
                // ancestor already carries the item, so moving it again would add it twice.
                if (!this.ExcludedChannelsVM.SelectedItems.ToList().Exists(
                    x => this.IsParent(x, sdata)))
                    this.MoveScrollData(sdata, this.ExcludedChannelsVM, this.IncludedChannelsVM);
            }
            // Next is possible only while at least one chart group is still included.
            this.IsReady = this.IncludedChannelsVM.DataList.Count > 0;
            return;
        }

        /// <summary>
        /// Move all objects to included list.
        /// </summary>
        private void IncludeAll()
        {
            // Clears the excluded list, then rebuilds the included list from the project. This
            // also brings back channels that were moved out earlier.
            this.ExcludedChannelsVM.DataList.Clear();
            this.InitList(this.IncludedChannelsVM);
            this.IsReady = true;
        }

        /// <summary>
        /// Move selected objects to excluded list.
        /// </summary>
        private void ExcludeSelected()
        {
            IScrollData[] dataList = this.IncludedChannelsVM.SelectedItems.ToArray();
            foreach (IScrollData sdata in dataList)
            {
                // The ancestor check works as in IncludeSelected. IsReady is not recalculated
                // here, so emptying the included list by selection leaves it unchanged.
                if (!this.IncludedChannelsVM.SelectedItems.ToList().Exists(
                    x => this.IsParent(x, sdata)))
                    this.MoveScrollData(sdata, this.IncludedChannelsVM, this.ExcludedChannelsVM);
            }
        }

        /// <summary>
        /// Move all objects to excluded list.
        /// </summary>
        private void ExcludeAll()
        {
            // Clears the included list, then rebuilds the excluded list from the project. Nothing
            // is left to export, so the page is not ready.
            this.IncludedChannelsVM.DataList.Clear();
            this.InitList(this.ExcludedChannelsVM);
            this.IsReady = false;
        }

        /// <summary>
        /// Returns true only when parent is a chart or axis node whose model directly or indirectly
        /// contains child's model. Charts never have a parent, and channels are never a parent.
        /// </summary>
        private bool IsParent(IScrollData parent, IScrollData child)
        {
            if (child is ChartScrollData)
                return false;
            if (parent is ChannelScrollData)
                return false;
            if (child is ChannelScrollData)
            {
                ChannelScrollData childChannel = child as ChannelScrollData;
                if (parent is AxisScrollData)
                {
                    // The check is against the project model, not the displayed children, so it
                    // holds even for a node that sits in the other list.
                    return ((AxisScrollData)parent).Data.SubMember.Contains(childChannel.Data);
                }
                else if (parent is ChartScrollData)
                {
                    return ((ChartScrollData)parent).Data.SubMember.OfType<AxisGroup>().Any(
                        x => x.SubMember.Contains(childChannel.Data));
                }
            }
            else if (child is AxisScrollData)
            {
                if (parent is ChartScrollData)
                {
                    return ((ChartScrollData)parent).Data.SubMember.Contains(((AxisScrollData)child).Data);
                }
            }
            return false;
        }

        /// <summary>
        /// Move a given <see cref="ChartScrollData"/> with all <see cref="AxisScrollData"/>s and <see cref="ChannelScrollData"/>s.
        /// </summary>
        /// <param name="csData"><see cref="ChartScrollData"/> to move.</param>
        /// <param name="sourceList">List to move from.</param>
        /// <param name="targetList">List to move to.</param>
        private void MoveScrollData(ChartScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            this.RemoveScrollData(csData, sourceList);
            this.AddScrollData(csData, targetList);
        }

        /// <summary>
        /// Move a given <see cref="AxisScrollData"/> with all <see cref="ChannelScrollData"/>s.
        /// </summary>
        /// <param name="asData"><see cref="AxisScrollData"/> to move.</param>
        /// <param name="sourceList">List to move from.</param>
        /// <param name="targetList">List to move to.</param>
        private void MoveScrollData(AxisScrollData asData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            this.RemoveScrollData(asData, sourceList);
            this.AddScrollData(asData, targetList);
        }

        /// <summary>
        /// Move a given <see cref="ChannelScrollData"/>.
        /// </summary>
        /// <param name="csData"><see cref="ChannelScrollData"/> to move.</param>
        /// <param name="sourceList">List to move from.</param>
        /// <param name="targetList">List to move to.</param>
        private void MoveScrollData(ChannelScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            this.RemoveScrollData(csData, sourceList);
            this.AddScrollData(csData, targetList);
        }

        /// <summary>
        /// Dispatches to the typed overload. Any other IScrollData type is ignored.
        /// </summary>
        private void MoveScrollData(IScrollData sData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            if (sData is ChartScrollData)
            {
                this.MoveScrollData((ChartScrollData)sData, sourceList, targetList);
            }
            else if (sData is AxisScrollData)
            {
                this.MoveScrollData((AxisScrollData)sData, sourceList, targetList);
            }
            else if (sData is ChannelScrollData)
            {
                this.MoveScrollData((ChannelScrollData)sData, sourceList, targetList);
            }
        }

        /// <summary>
        /// Add all childs of a given <see cref="ChartScrollData"/> to <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="sd"><see cref="ChartScrollData"/> to add.</param>
        /// <param name="list"><see cref="ListScrollControlVM"/> to add Scrolldata to.</param>
        private void AddScrollData(ChartScrollData sd, ListScrollControlVM list)
        {
            // Charts are matched by model, not by node. If the chart already exists in the target,
            // its axes are merged into it so the chart never appears twice.
            ChartScrollData currentChartScrollData = list.DataList.OfType<ChartScrollData>().FirstOrDefault(
                x => x.Data == sd.Data);
            if (currentChartScrollData != null)
            {
                foreach (AxisScrollData asData in sd.Children.OfType<AxisScrollData>())
                {
                    this.AddScrollData(asData, currentChartScrollData);
                }
            }
            else
            {
                // The moved node is reused as is, with its children still attached.
                list.DataList.Add(sd);
            }
        }

        /// <summary>
        /// Add all childs of a given <see cref="AxisScrollData"/> to <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="sd"><see cref="AxisScrollData"/> to add.</param>
        /// <param name="list"><see cref="ListScrollControlVM"/> to add Scrolldata to.</param>
        private void AddScrollData(AxisScrollData sd, ListScrollControlVM list)
        {
            // First() throws if no chart in the project contains this axis.
            Chart currentChart = this.Project.SubMember.OfType<Chart>().First(
                x => x.SubMember.Contains(sd.Data));
            ChartScrollData currentChartScrollData = list.DataList.OfType<ChartScrollData>().FirstOrDefault(
                x => x.Data == currentChart);
            // Reuses the existing chart node in the target if there is one. Otherwise a new chart
            // node is created around the axis.
            if (currentChartScrollData != null)
            {
                this.AddScrollData(sd, currentChartScrollData);
            }
            else
            {
                ChartScrollData csData = new ChartScrollData(currentChart);
                csData.Children.Add(sd);
                list.DataList.Add(csData);
            }

        }

        /// <summary>
        /// Add all childs of a given <see cref="ChannelScrollData"/> to <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="sd"><see cref="ChannelScrollData"/> to add.</param>
        /// <param name="list"><see cref="ListScrollControlVM"/> to add Scrolldata to.</param>
        private void AddScrollData(ChannelScrollData sd, ListScrollControlVM list)
        {
            // Finds the channel's chart and axis in the project model. First() throws if the
            // channel is no longer in the project.
            Chart currentChart = this.Project.SubMember.OfType<Chart>().First(
                x => x.SubMember.OfType<AxisGroup>().Any(
                    y => y.SubMember.Contains(sd.Data)));
            ChartScrollData currentChartScrollData = list.DataList.OfType<ChartScrollData>().FirstOrDefault(
                x => x.Data == currentChart);
            if (currentChartScrollData != null)
            {
                this.AddScrollData(sd, currentChartScrollData);
            }
            else
            {
                ChartScrollData csData = new ChartScrollData(currentChart);
                AxisGroup axis = currentChart.SubMember.OfType<AxisGroup>().First(
                    x => x.SubMember.Contains(sd.Data));
                AxisScrollData newAsData = new AxisScrollData(axis);
                csData.Children.Add(newAsData);
                newAsData.Children.Add(sd);
                list.DataList.Add(csData);
            }
        }

        /// <summary>
        /// Add a given <see cref="AxisScrollData"/> to a given <see cref="ChartScrollData"/>.
        /// </summary>
        /// <param name="sd"><see cref="AxisScrollData"/> to add.</param>
        /// <param name="csData"><see cref="ChartScrollData"/> to add <see cref="AxisScrollData"/> to.</param>
        private void AddScrollData(AxisScrollData sd, ChartScrollData csData)
        {
            // An axis already present in the chart node gets only the channels it lacks. Otherwise
            // the whole axis node is attached.
            AxisScrollData currentAxisScrollData = csData.Children.OfType<AxisScrollData>().FirstOrDefault(
                x => x.Data == sd.Data);
            if (currentAxisScrollData != null)
            {
                foreach (ChannelScrollData childData in sd.Children.OfType<ChannelScrollData>())
                {
                    this.AddScrollData(childData, currentAxisScrollData);
                }
            }
            else
            {
                csData.Children.Add(sd);
            }
        }

        /// <summary>
        /// Add a given <see cref="ChannelScrollData"/> to a given <see cref="ChartScrollData"/>.
        /// </summary>
        /// <param name="sd"><see cref="ChannelScrollData"/> to add.</param>
        /// <param name="csData"><see cref="ChartScrollData"/> to add <see cref="ChannelScrollData"/> to.</param>
        private void AddScrollData(ChannelScrollData sd, ChartScrollData csData)
        {
            // First() here runs before the null check below, so it throws if the chart has no axis
            // containing the channel, even when a matching axis node exists.
            AxisGroup currentAxis = csData.Data.SubMember.OfType<AxisGroup>().First(
                x => x.SubMember.Contains(sd.Data));
            // The axis node is matched by model contents, not by node, so the channel joins the
            // existing axis.
            AxisScrollData currentAxisScrollData = csData.Children.OfType<AxisScrollData>().FirstOrDefault(
                x => x.Data.SubMember.Contains(sd.Data));
            if (currentAxisScrollData != null)
            {
                this.AddScrollData(sd, currentAxisScrollData);
            }
            else
            {
                AxisScrollData asData = new AxisScrollData(currentAxis);
                asData.Children.Add(sd);
                csData.Children.Add(asData);
            }
        }

        /// <summary>
        /// Add a given <see cref="ChannelScrollData"/> to a given <see cref="AxisScrollData"/>.
        /// </summary>
        /// <param name="sd"><see cref="ChannelScrollData"/> to add.</param>
        /// <param name="asData"><see cref="AxisScrollData"/> to add <see cref="ChannelScrollData"/> to.</param>
        private void AddScrollData(ChannelScrollData sd, AxisScrollData asData)
        {
            // Duplicates are found by the channel model, which keeps a channel from appearing
            // twice under one axis.
            if (!asData.Children.OfType<ChannelScrollData>().Any(x => x.Data == sd.Data))
            {
                asData.Children.Add(sd);
            }
        }

        /// <summary>
        /// Remove a given <see cref="ChartScrollData"/> from a given <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="csData"><see cref="ChartScrollData"/> to remove.</param>
        /// <param name="list">List to remove from.</param>
        private void RemoveScrollData(ChartScrollData csData, ListScrollControlVM list)
        {
            // Removes by reference, so only this exact node is removed. Its children move with it.
            list.DataList.Remove(csData);
        }

        /// <summary>
        /// Remove a given <see cref="AxisScrollData"/> from a given <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="asData"><see cref="AxisScrollData"/> to remove.</param>
        /// <param name="list">List to remove from.</param>
        private void RemoveScrollData(AxisScrollData asData, ListScrollControlVM list)
        {
            Chart currentChart = this.Project.SubMember.OfType<Chart>().First(
                x => x.SubMember.Contains(asData.Data));
            // If the chart is not in this list, nothing happens.
            ChartScrollData currentChartScrollData = list.DataList.OfType<ChartScrollData>().FirstOrDefault(
                x => x.Data == currentChart);
            if (currentChartScrollData != null)
            {
                // Removes the node by reference. The empty chart node is then dropped so no empty
                // group is left behind.
                currentChartScrollData.Children.Remove(asData);
                if (currentChartScrollData.Children.Count == 0)
                {
                    list.DataList.Remove(currentChartScrollData);
                }
            }
        }

        /// <summary>
        /// Remove a given <see cref="ChannelScrollData"/> from a given <see cref="ListScrollControlVM"/>.
        /// </summary>
        /// <param name="csData"><see cref="ChannelScrollData"/> to remove.</param>
        /// <param name="list">List to remove from.</param>
        private void RemoveScrollData(ChannelScrollData csData, ListScrollControlVM list)
        {
            Chart currentChart = this.Project.SubMember.OfType<Chart>().First(
                x => x.SubMember.OfType<AxisGroup>().Any(
                    y => y.SubMember.Contains(csData.Data)));
            AxisGroup currentAxis = currentChart.SubMember.OfType<AxisGroup>().First(
                x => x.SubMember.Contains(csData.Data));
            ChartScrollData currentChartScrollData = list.DataList.OfType<ChartScrollData>().FirstOrDefault(
                x => x.Data == currentChart);
            // The axis node is found by model. The channel node itself is then removed by
            // reference.
            AxisScrollData currentAxisScrollData = currentChartScrollData != null ? currentChartScrollData.Children.OfType<AxisScrollData>().FirstOrDefault(
                x => x.Data == currentAxis) : null;
            if (currentAxisScrollData != null)
            {
                currentAxisScrollData.Children.Remove(csData);
                // Removal cascades upward: an emptied axis is removed, then an emptied chart, so
                // the tree stays free of empty groups.
                if (currentAxisScrollData.Children.Count == 0)
                {
                    currentChartScrollData.Children.Remove(currentAxisScrollData);
                    if (currentChartScrollData.Children.Count == 0)
                    {
                        list.DataList.Remove(currentChartScrollData);
                    }
                }
            }
        }
        #endregion
    }
}
