/*
 * Lets the user split the scope's enabled channels into an included tree and an excluded tree,
 * each grouped chart > axis > channel. The included tree starts out holding every enabled channel.
 * Four commands move either everything or the selected nodes between the two trees. A move takes a
 * node out of the source tree, pruning parents that are left empty, and merges it into the target
 * tree, reusing chart and axis nodes that match the same model object. SelectedChannels flattens
 * the included tree, and CanNext is true only while that tree has content. The scroll-data classes
 * at the end give each node its text, icon and colour.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Drawing;

using TwinCAT.Scope2.Communications;

using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.Extensibility.Interop;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Wizard page for the channels to export. The included list is the result it hands on.
    /// </summary>
    public class ChannelSelectorVM : UserControlViewModelBase
    {
        #region Variables
        /// <summary>
        /// The scope that InitList reads its charts, axes and channels from.
        /// </summary>
        ScopeViewControl scope;
        #endregion

        #region Constructor
        public ChannelSelectorVM(ScopeViewControl scope)
            : base("Channels")
        {
            this.functionality = 1;
            base.CanNext = true;
            this.scope = scope;
            IncludedChannelsVM = new ListScrollControlVM();
            ExcludedChannelsVM = new ListScrollControlVM();


            Btn_ExAll = new RelayCommand(o => ExcludeAll());
            Btn_ExSel = new RelayCommand(o => ExcludeSelected());
            Btn_InAll = new RelayCommand(o => IncludeAll());
            Btn_InSel = new RelayCommand(o => IncludeSelected());


            // Only the included list is filled at the start; the excluded list starts empty.
            InitList(IncludedChannelsVM);
            InformationText = "Multiselect elements by pressing the Ctrl-Key. You have to include at least one channel.";
        }

        /// <summary>
        /// Rebuilds the list from the current scope. A channel is listed only if its acquisition is
        /// non-null and not disabled. Axes with no listed channel and charts with no listed axis
        /// are left out, so every node in the tree has at least one channel below it.
        /// </summary>
        void InitList(ListScrollControlVM listVM)
        {
            #region check incoming arguments
            if (listVM == null)
                return;

            #endregion
            listVM.DataList.Clear();
            foreach (ScopeViewControlChart chart in scope.Charts)
            {
                int channelCountChart = 0;

                ChartScrollData chartScrollData = new ChartScrollData(chart);

                foreach (ScopeViewControlYAxis yAxis in chart.Axes)
                {
                    int channelCountAxis = 0;

                    AxisScrollData axisScrollData = new AxisScrollData(yAxis);

                    foreach (ScopeViewControlChannel channel in yAxis.Channels)
                    {
                        if (channel.Acquisition != null && !channel.Acquisition.Disabled)
                        {
                            ChannelScrollData chScrollData = new ChannelScrollData(channel);
                            axisScrollData.Children.Add(chScrollData);

                            channelCountChart++;
                            channelCountAxis++;
                        }
                    }
                    // The counters keep empty axis and chart nodes out of the tree. The remove
                    // methods keep the same rule by pruning.
                    if (channelCountAxis > 0)
                        chartScrollData.Children.Add(axisScrollData);
                }
                if (channelCountChart > 0)
                    listVM.DataList.Add(chartScrollData);
            }
        }
        #endregion

        #region Properties

        ListScrollControlVM includedChannelsVM;
        public ListScrollControlVM IncludedChannelsVM
        {
            get
            {
                return this.includedChannelsVM;
            }
            set
            {
                if (this.includedChannelsVM != value)
                {
                    this.includedChannelsVM = value;
                    base.RaisePropertyChanged("IncludedChannelsVM");
                }
            }
        }

        ListScrollControlVM excludedChannelsvm;
        public ListScrollControlVM ExcludedChannelsVM
        {
            get
            {
                return this.excludedChannelsvm;
            }
            set
            {
                if (this.excludedChannelsvm != value)
                {
                    this.excludedChannelsvm = value;
                    base.RaisePropertyChanged("ExcludedChannelsVM");
                }
            }
        }

        ICommand btn_ExAll;
        public ICommand Btn_ExAll
        {
            get
            {
                return this.btn_ExAll;
            }
            set
            {
                if (this.btn_ExAll != value)
                {
                    this.btn_ExAll = value;
                }
            }
        }

        ICommand btn_ExSel;
        public ICommand Btn_ExSel
        {
            get
            {
                return this.btn_ExSel;
            }
            set
            {
                if (this.btn_ExSel != value)
                {
                    this.btn_ExSel = value;
                }
            }
        }

        ICommand btn_InSel;
        public ICommand Btn_InSel
        {
            get
            {
                return this.btn_InSel;
            }
            set
            {
                if (this.btn_InSel != value)
                {
                    this.btn_InSel = value;
                }
            }
        }

        ICommand btn_InAll;
        public ICommand Btn_InAll
        {
            get
            {
                return this.btn_InAll;
            }
            set
            {
                if (this.btn_InAll != value)
                {
                    this.btn_InAll = value;
                }
            }
        }
        /// <summary>
        /// Builds a new list on each get by walking the included tree in its display order. The
        /// casts rely on the tree shape being exactly chart &gt; axis &gt; channel; any other node
        /// type would throw InvalidCastException.
        /// </summary>
        public List<ScopeViewControlChannel> SelectedChannels
        {
            get
            {
                List<ScopeViewControlChannel> selectedChannels = new List<ScopeViewControlChannel>();

                foreach (IScrollData chart in IncludedChannelsVM.DataList)
                {
                    foreach (IScrollData axis in ((ChartScrollData)chart).Children)
                    {
                        foreach (ChannelScrollData channel in ((AxisScrollData)axis).Children)
                        {
                            selectedChannels.Add(channel.Data);
                        }
                    }
                }
                return selectedChannels;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The selection lives only in the two lists, so this refresh, the reset and the save below
        /// are all empty.
        /// </summary>
        public override void RefreshCurrentView()
        {
        }

        public override void ResetToOldState()
        {
        }

        protected override void SaveCurrentState()
        {
        }
        /// <summary>
        /// Moves the selected excluded nodes into the included tree. The selection is copied to an
        /// array first because moving nodes changes the lists it comes from.
        /// </summary>
        void IncludeSelected()
        {
            IScrollData[] selectedItems = ExcludedChannelsVM.SelectedItems.ToArray();

            for (int i = 0; i < selectedItems.Length; ++i)
            {
                IScrollData sdata = selectedItems[i];

                // A node whose chart or axis is also selected is skipped, because moving that
                // ancestor already carries the node with it. For example, selecting chart C and
                // its axis Y1 moves C once, with Y1 inside it.
                bool isParentSelected = ExcludedChannelsVM.SelectedItems.Any(x => IsParent(x, sdata));

                if (!isParentSelected)
                    MoveScrollData(sdata, ExcludedChannelsVM, IncludedChannelsVM);
            }
            #region set CanNext
            // Next is allowed only while at least one chart, and so at least one channel, stays
            // included.
            base.CanNext = IncludedChannelsVM.DataList.Count > 0;
            #endregion
        }

        /// <summary>
        /// verifies, whether the given parent have a child chart, axis or channel
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <returns>returns true if parent is parent to child</returns>
        bool IsParent(IScrollData parent, IScrollData child)
        {
            #region
            //if the the candidate for a child is a chart, then it cannot have any parent
            if (child is ChartScrollData)
                return false;

            //if the the candidate for a parent is a channel, then it cannot have any child
            if (parent is ChannelScrollData)
                return false;
            #endregion

            // Matches compare the underlying model objects, not the wrappers, so wrappers from
            // either list or from a rebuild still match. For example, a channel on axis Y1 of
            // chart C gives true for a wrapper of Y1 or of C, and false for any other axis or
            // chart.
            if (child is ChannelScrollData)
            {
                ChannelScrollData chScrollData = child as ChannelScrollData;

                if (parent is AxisScrollData)
                    return (parent as AxisScrollData).Data == chScrollData.Data.ParentAxis;

                if (parent is ChartScrollData)
                    return (parent as ChartScrollData).Data == chScrollData.Data.ParentAxis.ParentChart;
            }
            else if (child is AxisScrollData)
            {
                if (parent is ChartScrollData)
                    return (parent as ChartScrollData).Data == (child as AxisScrollData).Data.ParentChart;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the included tree from the scope with new wrappers instead of moving nodes
        /// back, which drops any earlier state of the nodes. CanNext is set to true without
        /// checking how many channels were found.
        /// </summary>
        void IncludeAll()
        {
            ExcludedChannelsVM.DataList.Clear();
            InitList(IncludedChannelsVM);
            base.CanNext = true;
        }

        /// <summary>
        /// Mirror of IncludeSelected: the snapshot and the ancestor check work the same way, with
        /// source and target swapped.
        /// </summary>
        void ExcludeSelected()
        {
            IScrollData[] selectedItems = IncludedChannelsVM.SelectedItems.ToArray();

            for (int i = 0; i < selectedItems.Length; ++i)
            {
                IScrollData sdata = selectedItems[i];

                bool isParentSelected = IncludedChannelsVM.SelectedItems.Any(x => IsParent(x, sdata));

                if (!isParentSelected)
                    MoveScrollData(sdata, IncludedChannelsVM, ExcludedChannelsVM);
            }
            #region set CanNext
            base.CanNext = IncludedChannelsVM.DataList.Count > 0;
            #endregion
        }

        /// <summary>
        /// Mirror of IncludeAll. Nothing is left included, so Next is turned off.
        /// </summary>
        void ExcludeAll()
        {
            IncludedChannelsVM.DataList.Clear();
            InitList(ExcludedChannelsVM);
            base.CanNext = false;
        }

        #region MoveScrollData
        /// <summary>
        /// Each typed move removes the wrapper from the source and then merges that same wrapper,
        /// children and all, into the target.
        /// </summary>
        void MoveScrollData(ChartScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(csData, sourceList);
            AddScrollData(csData, targetList);
        }

        void MoveScrollData(AxisScrollData asData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(asData, sourceList);
            AddScrollData(asData, targetList);
        }

        void MoveScrollData(ChannelScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(csData, sourceList);
            AddScrollData(csData, targetList);
        }

        /// <summary>
        /// Chooses the typed overload from the runtime type; the as-cast gives the argument a
        /// static type that binds to it. An IScrollData of any other type is left where it is.
        /// </summary>
        void MoveScrollData(IScrollData sData, ListScrollControlVM sourceList, ListScrollControlVM targetList) 
        {
            if (sData is ChartScrollData)
                MoveScrollData(sData as ChartScrollData, sourceList, targetList);
            else if (sData is AxisScrollData)
                MoveScrollData(sData as AxisScrollData, sourceList, targetList);
            else if (sData is ChannelScrollData)
                MoveScrollData(sData as ChannelScrollData, sourceList, targetList);
        }
        #endregion

        #region AddScrollData
        /// <summary>
        /// If the target already has a node for the same chart, each axis of the incoming node is
        /// merged into it and the incoming node itself is dropped. Otherwise the whole node is
        /// added. For example, moving chart C with axis Y2 into a list that holds C with Y1 leaves
        /// one C holding Y1 and Y2.
        /// </summary>
        void AddScrollData(ChartScrollData sd, ListScrollControlVM list)
        {
            foreach (ChartScrollData csData in list.DataList)
            {
                if (csData.Data == sd.Data) 
                {
                    foreach (AxisScrollData asData in sd.Children)
                        AddScrollData(asData, csData);
                    return;
                }
            }
            list.DataList.Add(sd);
        }

        /// <summary>
        /// Finds the top-level node of the axis's chart and merges into it. If there is none, a new
        /// chart node is made that holds only this axis.
        /// </summary>
        void AddScrollData(AxisScrollData sd, ListScrollControlVM list)
        {
            foreach (ChartScrollData csData in list.DataList)
            {
                if (csData.Data == sd.Data.ParentChart)
                {
                    AddScrollData(sd, csData);
                    return;
                }
            }
            ChartScrollData csD = new ChartScrollData(sd.Data.ParentChart);
            csD.Children.Add(sd);
            list.DataList.Add(csD);
        }

        /// <summary>
        /// If the channel's chart is missing from the list, new chart and axis wrappers are built
        /// around the single channel, so the chart &gt; axis &gt; channel shape holds.
        /// </summary>
        void AddScrollData(ChannelScrollData sd, ListScrollControlVM list)
        {
            foreach (ChartScrollData csData in list.DataList)
            {
                if (csData.Data == sd.Data.ParentAxis.ParentChart)
                {
                    AddScrollData(sd, csData);
                    return;
                }
            }
            ChartScrollData csD = new ChartScrollData(sd.Data.ParentAxis.ParentChart);
            AxisScrollData asD = new AxisScrollData(sd.Data.ParentAxis);
            csD.Children.Add(asD);
            asD.Children.Add(sd);
            list.DataList.Add(csD);
        }

        /// <summary>
        /// An existing node for the same axis takes the incoming channels one by one, with
        /// duplicates skipped. Otherwise the incoming axis node is attached as it is.
        /// </summary>
        void AddScrollData(AxisScrollData sd, ChartScrollData csData) 
        {
            foreach (AxisScrollData asData in csData.Children)
            {
                if (asData.Data == sd.Data)
                {
                    foreach (ChannelScrollData chData in sd.Children)
                        AddScrollData(chData, asData);
                    return;
                }
            }
            csData.Children.Add(sd);
        }

        /// <summary>
        /// Merges into the chart node's matching axis node, or makes a new axis node that holds
        /// only this channel.
        /// </summary>
        void AddScrollData(ChannelScrollData sd, ChartScrollData csData) 
        {
            foreach (AxisScrollData asData in csData.Children)
            {
                if (asData.Data == sd.Data.ParentAxis)
                {
                    AddScrollData(sd, asData);
                    return;
                }
            }
            AxisScrollData asD = new AxisScrollData(sd.Data.ParentAxis);
            asD.Children.Add(sd);
            csData.Children.Add(asD);
        }

        /// <summary>
        /// A channel whose model is already listed under the axis is ignored, so merging never
        /// lists a channel twice.
        /// </summary>
        void AddScrollData(ChannelScrollData sd, AxisScrollData asData)
        {
            foreach (ChannelScrollData acData in asData.Children) 
            {
                if (acData.Data == sd.Data)
                    return;
            }
            asData.Children.Add(sd);
        }
        #endregion

        #region RemoveScrollData
        /// <summary>
        /// A chart node sits only at the top level, so removing it there also takes away all its
        /// axes and channels.
        /// </summary>
        void RemoveScrollData(ChartScrollData csData, ListScrollControlVM list)
        {
            list.DataList.Remove(csData);
        }

        /// <summary>
        /// Finds the axis's chart by model, removes the axis node, and removes the chart too once
        /// it has no axes left. If the chart is not in the list, nothing happens.
        /// </summary>
        void RemoveScrollData(AxisScrollData asData, ListScrollControlVM list)
        {
            foreach (ChartScrollData csData in list.DataList)
            {
                if (csData.Data == asData.Data.ParentChart)
                {
                    csData.Children.Remove(asData);
                    if (csData.Children.Count == 0)
                        list.DataList.Remove(csData);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the channel and prunes upward. If it was the last channel of axis Y1, Y1 is
        /// removed; if Y1 was then the last axis of chart C, C is removed as well.
        /// </summary>
        void RemoveScrollData(ChannelScrollData csData, ListScrollControlVM list)
        {
            foreach (ChartScrollData ccData in list.DataList)
            {
                if (ccData.Data == csData.Data.ParentAxis.ParentChart)
                {
                    foreach (AxisScrollData acData in ccData.Children)
                    {
                        if (acData.Data == csData.Data.ParentAxis)
                        {
                            acData.Children.Remove(csData);
                            if (acData.Children.Count == 0)
                            {
                                ccData.Children.Remove(acData);
                                if (ccData.Children.Count == 0)
                                    list.DataList.Remove(ccData);
                            }
                            return;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }


    #region UIelements
    /// <summary>
    /// Tree node for a chart: its text is the chart name and its icon key depends on the chart
    /// type. MultiValuesArray gives a null key, and unlisted types fall back to the base icon.
    /// </summary>
    public class ChartScrollData : ScrollData<ScopeViewControlChart>
    {
        public ChartScrollData(ScopeViewControlChart data) : base(data) { }

        #region IScrollData Members
        public override string Text
        {
            get
            {
                return this.data.Name;
            }
        }
        public override string IconName
        {
            get
            {
                switch (data.ChartType)
                {
                    case scopeDisplayModes.XT:
                        return "ChartPicture";
                    case scopeDisplayModes.XY:
                        return "ChartXYPicture";
                    case scopeDisplayModes.MultiValuesArray:
                        return null;
                    case scopeDisplayModes.ARRAY:
                        return "ChartArrayPicture";
                    default:
                        return base.IconName;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Tree node for an axis. The icon is chosen by the type of the axis's parent chart, so axes
    /// match their chart's kind.
    /// </summary>
    public class AxisScrollData : ScrollData<ScopeViewControlYAxis>
    {
        public AxisScrollData(ScopeViewControlYAxis data) : base(data) { }

        #region IScrollData Members
        public override string Text
        {
            get
            {
                return this.data.Name;
            }
        }
        public override string IconName
        {
            get
            {
                switch (data.ParentChart.ChartType)
                {
                    case scopeDisplayModes.XT:
                        return "Y_AxisPicture";
                    case scopeDisplayModes.XY:
                        return "XY_AxisPicture";
                    case scopeDisplayModes.MultiValuesArray:
                        return null;
                    case scopeDisplayModes.ARRAY:
                        return "ArrayAxisPicture";
                    default:
                        return base.IconName;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Tree node for a channel: it always has the channel icon and is tinted with the channel's
    /// colour.
    /// </summary>
    public class ChannelScrollData : ScrollData<ScopeViewControlChannel> 
    {
        public ChannelScrollData(ScopeViewControlChannel data) : base(data) { }

        #region IScrollData Members
        public override string Text
        {
            get
            {
                return this.data.Name;
            }
        }

        public override string IconName
        {
            get
            {
                return "ChannelPicture";
            }
        }

        public override global::System.Drawing.Color IconBackground
        {
            get
            {
                // ColorValue is read as a packed ARGB integer by Color.FromArgb.
                return Color.FromArgb(Data.Style.ColorValue);
            }
        }
        #endregion
    }
    #endregion
}
