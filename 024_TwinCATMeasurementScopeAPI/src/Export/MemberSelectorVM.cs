/*
 * Wizard-page view model that splits the project's exportable members (charts, axes, channels and
 * image markers) between an included tree list and an excluded tree list. InitList builds the full
 * tree from the project, and UsedFormat decides whether channels, images or both take part. The
 * four button commands and the default-selection logic move nodes between the lists through
 * MoveScrollData, which removes a node from one list and merges it into the other, keeping the
 * chart/axis nesting and text order. SelectedChannels and SelectedImages read the result back, and
 * SetIsReady recomputes IsReady and InformationText after every change.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Export.Diadem;
    using TwinCAT.Measurement.Extensibility.Interop;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Measurement.Scope.API.Helper;

    public partial class MemberSelectorVM : UserControlViewModelBase
    {
        /// <summary>
        /// Model whose hierarchy every parent lookup below searches, through its direct SubMember,
        /// to find the chart or axis group that owns a node's data.
        /// </summary>
        private readonly ScopeProject Project;
        /// <summary>
        /// Set only by the constructors that take default collections. When true, turning the
        /// matching include-all flag on reapplies the defaults instead of including everything, and
        /// the Selected* getters read the included tree instead of the whole project.
        /// </summary>
        private bool setChannelDefaultSelection;
        private bool setImageDefaultSelection;
        /// <summary>
        /// Snapshots made with ToList, so later changes to the caller's enumerable do not alter the
        /// default selection.
        /// </summary>
        private ReadOnlyCollection<Channel> defaultSelectedChannels;
        private ReadOnlyCollection<ImageMarker> defaultSelectedImages;
        private bool _EnableIncludeAllMember;
        private bool _IncludeAllChannels;
        private bool _IncludeAllImages;
        private ExportFormat _UsedFormat;
        private ICommand _Btn_ExAll;
        private ICommand _Btn_ExSel;
        private ICommand _Btn_InSel;
        private ICommand _Btn_InAll;

        /// <summary>
        /// InitList runs with UsedFormat still at its default enum value. A later UsedFormat
        /// assignment rebuilds the lists only if it changes which member kinds are used.
        /// </summary>
        public MemberSelectorVM(ScopeProject Project, bool EnableIncludeAllMember, bool IncludeAllChannels, bool IncludeAllImages)
            : base("Member Chooser")
        {
            _IncludeAllChannels = IncludeAllChannels;
            _IncludeAllImages = IncludeAllImages;
            _EnableIncludeAllMember = EnableIncludeAllMember;
            CanNext = true;
            functionality = 1;
            this.Project = Project;
            // Both lists allow multi-select. The excluded list starts empty, so initially every
            // eligible member is included.
            IncludedMembersVM = new ListScrollControlVM();
            IncludedMembersVM.ConvSelMode = WizardBase.ConversationSelectionMode.SelectMultiple;
            ExcludedMembersVM = new ListScrollControlVM();
            ExcludedMembersVM.ConvSelMode = WizardBase.ConversationSelectionMode.SelectMultiple;
            // InitList must run before SetIsReady, because SetIsReady reads SelectedChannels and
            // SelectedImages from the included list.
            InitList(IncludedMembersVM);
            SetIsReady();
        }

        /// <summary>
        /// Chains with images forced to include-all, then narrows the images to the defaults. A
        /// null defaultSelectedImages throws from ToList.
        /// </summary>
        public MemberSelectorVM(ScopeProject Project, bool EnableIncludeAllMember, bool IncludeAllChannels, IEnumerable<ImageMarker> defaultSelectedImages)
            : this(Project, EnableIncludeAllMember, IncludeAllChannels, true)
        {
            setImageDefaultSelection = true;
            this.defaultSelectedImages = defaultSelectedImages.ToList().AsReadOnly();
            // Runs after the chained constructor has filled the included list; the refresh only
            // moves nodes between the two lists, so it needs the full tree to exist.
            refreshDefaultSelection();
        }

        /// <summary>
        /// Mirror of the image-default constructor: channels are forced to include-all, then
        /// narrowed to the given channels.
        /// </summary>
        public MemberSelectorVM(ScopeProject Project, bool EnableIncludeAllMember, IEnumerable<Channel> defaultSelectedChannels, bool IncludeAllImages)
            : this(Project, EnableIncludeAllMember, true, IncludeAllImages)
        {
            setChannelDefaultSelection = true;
            this.defaultSelectedChannels = defaultSelectedChannels.ToList().AsReadOnly();
            refreshDefaultSelection();
        }

        /// <summary>
        /// Both kinds have defaults, so refreshDefaultSelection takes the full path that narrows
        /// channels and images in one pass.
        /// </summary>
        public MemberSelectorVM(ScopeProject Project, bool EnableIncludeAllMember, IEnumerable<Channel> defaultSelectedChannels, IEnumerable<ImageMarker> defaultSelectedImages)
            : this(Project, EnableIncludeAllMember, true, true)
        {
            setChannelDefaultSelection = true;
            this.defaultSelectedChannels = defaultSelectedChannels.ToList().AsReadOnly();
            setImageDefaultSelection = true;
            this.defaultSelectedImages = defaultSelectedImages.ToList().AsReadOnly();
            refreshDefaultSelection();
        }

        /// <summary>
        /// Clears and rebuilds a list as chart nodes holding axis nodes, which hold channel nodes,
        /// plus chart-level image nodes. Project-level images are appended as top-level nodes after
        /// all charts. Event charts are skipped, and a chart node is kept only if something was
        /// added under it. For example, a chart whose only axis has two disabled channels and no
        /// images ends with add at 0 and is left out.
        /// </summary>
        private void InitList(ListScrollControlVM listVM)
        {
            if (listVM == null) return;
            listVM.DataList.Clear();
            foreach (Chart chart in Project.GetOrderedSubMember<Chart>())
            {
                if (chart is EventChart) continue;
                // add counts every child placed under this chart (channels and images). add2
                // counts channels per axis, so an axis with no eligible channel is not added.
                int add = 0;
                ChartScrollData cSD = new ChartScrollData(chart);
                if (UseChannels)
                {
                    foreach (AxisGroup axis in chart.GetOrderedSubMember<AxisGroup>())
                    {
                        int add2 = 0;
                        AxisScrollData aSD = new AxisScrollData(axis);
                        foreach (Channel channel in axis.GetOrderedSubMember<Channel>())
                        {
                            // Only enabled channels with at least one acquisition are listed.
                            if (channel.Enabled && channel.AcquisitionCount > 0)
                            {
                                ChannelScrollData cSD2 = new ChannelScrollData(channel);
                                aSD.Children.Add(cSD2);
                                add++;
                                add2++;
                            }
                        }
                        if (add2 > 0)
                        {
                            cSD.Children.Add(aSD);
                        }
                    }
                }
                if (UseImages)
                {
                    foreach (MarkerContainer container in chart.GetOrderedSubMember<MarkerContainer>())
                    {
                        foreach (ImageMarker imageMarker in container.GetOrderedSubMember<ImageMarker>())
                        {
                            cSD.Children.Add(new ImageScrollData(imageMarker));
                            add++;
                        }
                    }
                }
                if (add > 0)
                {
                    listVM.DataList.Add(cSD);
                }
            }
            // Images in project-level marker containers have no chart parent, so they sit directly
            // in the top-level list.
            if (UseImages)
            {
                foreach (MarkerContainer container in Project.GetOrderedSubMember<MarkerContainer>())
                {
                    foreach (ImageMarker imageMarker in container.GetOrderedSubMember<ImageMarker>())
                    {
                        listVM.DataList.Add(new ImageScrollData(imageMarker));
                    }
                }
            }
        }

        /// <summary>
        /// JPEG exports images only, SVD exports both channels and images, and every other format
        /// exports channels only.
        /// </summary>
        private bool UseChannels { get { return UsedFormat != ExportFormat.JPEG; } }

        private bool UseImages { get { return UsedFormat == ExportFormat.JPEG || UsedFormat == ExportFormat.SVD; } }

        #region INotifyPropertyChanged

        /// <summary>
        /// Gates the value IncludeAllChannels reports, but not IncludeAllImages.
        /// </summary>
        public bool EnableIncludeAllMember
        {
            get { return _EnableIncludeAllMember; }
            set
            {
                if (_EnableIncludeAllMember != value)
                {
                    _EnableIncludeAllMember = value;
                    EnableIncludeAllMemberChanged();
                }
            }
        }

        private void EnableIncludeAllMemberChanged()
        {
            RaisePropertyChanged("EnableIncludeAllMember");
        }

        /// <summary>
        /// The getter reports false whenever EnableIncludeAllMember is false, while the field keeps
        /// its own value. The setter compares against the field, so setting true while disabled
        /// stores it and raises the change, but IncludeAllChannelsChanged then sees false and
        /// changes no list.
        /// </summary>
        public bool IncludeAllChannels
        {
            get { return _IncludeAllChannels && EnableIncludeAllMember; }
            set
            {
                if (_IncludeAllChannels != value)
                {
                    _IncludeAllChannels = value;
                    IncludeAllChannelsChanged();
                }
            }
        }

        /// <summary>
        /// Turning the flag on reapplies the channel defaults when they exist, or else moves
        /// everything back to included. Turning it off leaves both lists as they are and only
        /// re-evaluates readiness.
        /// </summary>
        private void IncludeAllChannelsChanged()
        {
            RaisePropertyChanged("IncludeAllChannels");
            if (IncludeAllChannels)
            {
                if (setChannelDefaultSelection)
                {
                    refreshDefaultSelection_ChannelsOnly();
                }
                else
                {
                    IncludeAll();
                }
            }
            SetIsReady();
        }

        /// <summary>
        /// Unlike IncludeAllChannels, this value is not combined with EnableIncludeAllMember.
        /// </summary>
        public bool IncludeAllImages
        {
            get { return _IncludeAllImages; }
            set
            {
                if (_IncludeAllImages != value)
                {
                    _IncludeAllImages = value;
                    IncludeAllImagesChanged();
                }
            }
        }

        private void IncludeAllImagesChanged()
        {
            RaisePropertyChanged("IncludeAllImages");
            if (IncludeAllImages)
            {
                if (setImageDefaultSelection)
                {
                    refreshDefaultSelection_ImagesOnly();
                }
                else
                {
                    IncludeAll();
                }
            }
            SetIsReady();
        }

        /// <summary>
        /// Captures the old channel and image usage before storing the new value, so
        /// UsedFormatChanged can tell whether the member kinds changed. The setter raises the
        /// change even when the value is the same.
        /// </summary>
        public ExportFormat UsedFormat
        {
            get { return _UsedFormat; }
            set
            {
                bool useChannelsWas = UseChannels;
                bool useImagesWas = UseImages;
                _UsedFormat = value;
                UsedFormatChanged(useChannelsWas, useImagesWas);
            }
        }

        /// <summary>
        /// Text becomes "Channel - Images" for SVD, "Images" for JPEG and "Channel" otherwise. The
        /// lists are rebuilt and the defaults reapplied only when the set of used kinds changes, so
        /// switching between two channel-only formats keeps the user's split.
        /// </summary>
        private void UsedFormatChanged(bool oldUseChannels, bool oldUseImages)
        {
            RaisePropertyChanged("UsedFormat");
            Text = string.Join(" - ", MenuTitleParts());
            if (oldUseChannels != UseChannels || oldUseImages != UseImages)
            {
                IncludeAll();
                refreshDefaultSelection();
            }
            SetIsReady();
        }

        private IEnumerable<string> MenuTitleParts()
        {
            if (UseChannels) yield return "Channel";
            if (UseImages) yield return "Images";
        }

        private ListScrollControlVM _IncludedMembersVM;
        private ListScrollControlVM _ExcludedMembersVM;
        
        public ListScrollControlVM IncludedMembersVM
        {
            get { return _IncludedMembersVM; }
            set
            {
                if (_IncludedMembersVM != value)
                {
                    _IncludedMembersVM = value;
                    RaisePropertyChanged("IncludedMembersVM");
                }
            }
        }

        public ListScrollControlVM ExcludedMembersVM
        {
            get { return _ExcludedMembersVM; }
            set
            {
                if (_ExcludedMembersVM != value)
                {
                    _ExcludedMembersVM = value;
                    RaisePropertyChanged("ExcludedMembersVM");
                }
            }
        }

        /// <summary>
        /// Each button command is created on first access and then cached, so every binding gets
        /// the same instance.
        /// </summary>
        public ICommand Btn_ExAll
        {
            get
            {
                if (_Btn_ExAll == null)
                {
                    _Btn_ExAll = new NoParameterCommand(ExcludeAll);
                }
                return _Btn_ExAll;
            }
        }

        public ICommand Btn_ExSel
        {
            get
            {
                if (_Btn_ExSel == null)
                {
                    _Btn_ExSel = new NoParameterCommand(ExcludeSelected);
                }
                return _Btn_ExSel;
            }
        }

        public ICommand Btn_InSel
        {
            get
            {
                if (_Btn_InSel == null)
                {
                    _Btn_InSel = new NoParameterCommand(IncludeSelected);
                }
                return _Btn_InSel;
            }
        }

        public ICommand Btn_InAll
        {
            get
            {
                if (_Btn_InAll == null)
                {
                    _Btn_InAll = new NoParameterCommand(IncludeAll);
                }
                return _Btn_InAll;
            }
        }

        #endregion INotifyPropertyChanged

        /// <summary>
        /// With include-all on and no channel defaults, this returns every channel under every
        /// non-event chart's axis groups, without InitList's Enabled and acquisition filter.
        /// Otherwise it walks the included tree chart → axis → channel. A new list is built on
        /// every call.
        /// </summary>
        public List<Channel> SelectedChannels
        {
            get
            {
                if (IncludeAllChannels && !setChannelDefaultSelection)
                {
                    return Project.GetSubMember<Chart>(x => !(x is EventChart)).GetSubMember<AxisGroup>().GetSubMember<Channel>().ToList();
                }
                List<Channel> res = new List<Channel>();
                foreach (ChartScrollData cData in IncludedMembersVM.DataList.OfType<ChartScrollData>())
                {
                    foreach (AxisScrollData aData in cData.Children.OfType<AxisScrollData>())
                    {
                        // Axis nodes here hold only channel nodes, because InitList and the
                        // AddScrollData overloads put nothing else under an axis.
                        foreach (ChannelScrollData chData in aData.Children)
                        {
                            res.Add(chData.Data);
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// The whole-project path lists project-level images first, then chart-level images. The
        /// tree path lists chart-level images first, then top-level images, in tree order.
        /// </summary>
        public List<ImageMarker> SelectedImages
        {
            get
            {
                List<ImageMarker> res = new List<ImageMarker>();
                if (IncludeAllImages && !setImageDefaultSelection)
                {
                    res.AddRange(Project.SubMember.OfType<MarkerContainer>().SelectMany((MarkerContainer x) => x.SubMember.OfType<ImageMarker>()));
                    res.AddRange(Project.SubMember.OfType<Chart>().SelectMany((Chart x) => x.SubMember.OfType<MarkerContainer>()).SelectMany((MarkerContainer x) => x.SubMember.OfType<ImageMarker>()));
                }
                else
                {
                    res.AddRange(IncludedMembersVM.DataList.OfType<ChartScrollData>().SelectMany((ChartScrollData x) => x.Children.OfType<ImageScrollData>().Select((ImageScrollData y) => y.Data)).ToList());
                    res.AddRange(IncludedMembersVM.DataList.OfType<ImageScrollData>().Select((ImageScrollData x) => x.Data).ToList());
                }
                return res;
            }
        }

        /// <summary>
        /// SVD is ready when any channel or image is chosen or either include-all flag is on. JPEG
        /// needs images. Channel-only formats need ScopeProjectBase.TryValidateSimpleExport to
        /// accept the chosen channels, and on failure the message depends on the current license.
        /// With no channels chosen, readiness falls back to IncludeAllChannels.
        /// </summary>
        private void SetIsReady()
        {
            if (UsedFormat == ExportFormat.SVD)
            {
                IsReady = IncludeAllChannels || SelectedChannels.Count > 0 || IncludeAllImages || SelectedImages.Count > 0;
                InformationText = Resource.Export_Wizard_ChannelSelector_Information;
            }
            else if (UsedFormat == ExportFormat.JPEG)
            {
                IsReady = IncludeAllImages || SelectedImages.Count > 0;
                InformationText = Resource.Export_Wizard_ChannelSelector_Information;
            }
            else
            {
                if (SelectedChannels.Count > 0)
                {
                    if (ScopeProjectBase.TryValidateSimpleExport(SelectedChannels))
                    {
                        IsReady = true;
                        InformationText = Resource.Export_Wizard_ChannelSelector_Information;
                    }
                    else
                    {
                        IsReady = false;
                        if (ScopeProjectBase.GetScopeLicense() == ScopeLicense.ProfessionalTrial)
                        {
                            InformationText = "You can export up to 3 channels from non ADS Source with current productlevel ('Trial')";
                        }
                        else
                        {
                            InformationText = "You cannot export channels from non ADS Source with current productlevel ('Base').";
                        }
                    }
                }
                else
                {
                    IsReady = IncludeAllChannels;
                    InformationText = Resource.Export_Wizard_ChannelSelector_Information;
                }
            }
        }

        /// <summary>
        /// Picks the refresh variant from the kinds that have defaults. With no defaults at all, it
        /// does nothing.
        /// </summary>
        private void refreshDefaultSelection()
        {
            if (setChannelDefaultSelection && setImageDefaultSelection)
            {
                refreshDefaultSelection_Full();
            }
            else if (setChannelDefaultSelection)
            {
                refreshDefaultSelection_ChannelsOnly();
            }
            else if (setImageDefaultSelection)
            {
                refreshDefaultSelection_ImagesOnly();
            }
        }

        private void refreshDefaultSelection_Full()
        {
            refreshDefaultSelection(true, true);
        }

        private void refreshDefaultSelection_ChannelsOnly()
        {
            refreshDefaultSelection(true, false);
        }

        private void refreshDefaultSelection_ImagesOnly()
        {
            refreshDefaultSelection(false, true);
        }

        /// <summary>
        /// Two phases. First, everything in the included list except the defaults is selected and
        /// moved to excluded. Then the defaults are selected in the excluded list and moved back.
        /// The included list ends with just the defaults that exist in the tree, and defaults the
        /// user had excluded earlier come back. The selection calls run only for the flagged kinds.
        /// </summary>
        private void refreshDefaultSelection(bool useChannels, bool useImages)
        {
            if (useChannels) IncludedMembersVM.SelectExceptObjectMember<ChannelScrollData>(defaultSelectedChannels);
            if (useImages) IncludedMembersVM.SelectExceptObjectMember<ImageScrollData>(defaultSelectedImages);
            ExcludeSelected();
            if (useChannels) ExcludedMembersVM.SelectObjectMember<ChannelScrollData>(defaultSelectedChannels);
            if (useImages) ExcludedMembersVM.SelectObjectMember<ImageScrollData>(defaultSelectedImages);
            IncludeSelected();
        }

        /// <summary>
        /// Nothing is kept between wizard steps; the lists themselves hold the state.
        /// </summary>
        protected override void SaveCurrentState()
        {
        }

        /// <summary>
        /// Selected items are copied with ToArray because each move changes the list. An item is
        /// skipped when one of its selected ancestors is also being moved, since moving that
        /// ancestor already carries the whole subtree.
        /// </summary>
        private void IncludeSelected()
        {
            foreach (TwinCAT.Measurement.Extensibility.Interop.IScrollData sdata in ExcludedMembersVM.SelectedItems.ToArray())
            {
                if (!ExcludedMembersVM.SelectedItems.ToList().Exists(x => IsParent(x, sdata)))
                {
                    MoveScrollData(sdata, ExcludedMembersVM, IncludedMembersVM);
                }
            }
            SetIsReady();
        }

        /// <summary>
        /// Empties the excluded list and rebuilds the included list from the project, which
        /// discards any order or selection the user made.
        /// </summary>
        private void IncludeAll()
        {
            ExcludedMembersVM.DataList.Clear();
            InitList(IncludedMembersVM);
            SetIsReady();
        }

        /// <summary>
        /// Same ancestor-skip as IncludeSelected. Excluding a node that holds a default channel or
        /// image, or any channel or image when no defaults exist, switches that kind's include-all
        /// flag off, because the included set is no longer everything. Excluding non-default nodes
        /// during a default refresh leaves the flags on.
        /// </summary>
        private void ExcludeSelected()
        {
            foreach (TwinCAT.Measurement.Extensibility.Interop.IScrollData sdata in IncludedMembersVM.SelectedItems.ToArray())
            {
                if (!IncludedMembersVM.SelectedItems.ToList().Exists(x => IsParent(x, sdata)))
                {
                    MoveScrollData(sdata, IncludedMembersVM, ExcludedMembersVM);
                    if (UseChannels && IncludeAllChannels && ContainsDefaultSelectedChannelScrollData(sdata))
                    {
                        IncludeAllChannels = false;
                    }
                    if (UseImages && IncludeAllImages && ContainsDefaultSelectedImageScrollData(sdata))
                    {
                        IncludeAllImages = false;
                    }
                }
            }
            SetIsReady();
        }

        /// <summary>
        /// Recursive check: true when the node is a default channel (or any channel when no
        /// defaults are set), or when any descendant is. For example, a chart node whose axis holds
        /// a default channel returns true after two levels of recursion.
        /// </summary>
        private bool ContainsDefaultSelectedChannelScrollData(IScrollData scrollData)
        {
            if (scrollData is ChannelScrollData chSData)
            {
                if (!setChannelDefaultSelection || defaultSelectedChannels.Contains(chSData.Data))
                {
                    return true;
                }
            }
            return scrollData.Children.Any(x => ContainsDefaultSelectedChannelScrollData(x));
        }

        /// <summary>
        /// Same recursive check for image nodes against the image defaults.
        /// </summary>
        private bool ContainsDefaultSelectedImageScrollData(IScrollData scrollData)
        {
            if (scrollData is ImageScrollData imSData)
            {
                if (!setImageDefaultSelection || defaultSelectedImages.Contains(imSData.Data))
                {
                    return true;
                }
            }
            return scrollData.Children.Any(x => ContainsDefaultSelectedImageScrollData(x));
        }

        /// <summary>
        /// Clears the included list and rebuilds the full tree into the excluded list, then turns
        /// off the include-all flag of each kind the format uses.
        /// </summary>
        private void ExcludeAll()
        {
            IncludedMembersVM.DataList.Clear();
            InitList(ExcludedMembersVM);
            if (UseChannels) IncludeAllChannels = false;
            if (UseImages) IncludeAllImages = false;
            SetIsReady();
        }

        /// <summary>
        /// Decides nesting from model containment (Project, chart and axis SubMember), except for
        /// images, where the chart node's own Children are checked. Channel and image nodes are
        /// leaves, and chart nodes are never children, so those pairs return false straight away.
        /// </summary>
        private bool IsParent(IScrollData parent, IScrollData child)
        {
            if (child is ChartScrollData) return false;
            if (parent is ChannelScrollData) return false;
            if (parent is ImageScrollData) return false;
            if (child is ChannelScrollData childChannel)
            {
                if (parent is AxisScrollData parentAxis)
                {
                    return parentAxis.Data.SubMember.Contains(childChannel.Data);
                }
                if (parent is ChartScrollData parentChart)
                {
                    // A channel's chart parent is found through the chart's axis groups, because
                    // channels hang under axes, not directly under charts.
                    return parentChart.Data.SubMember.OfType<AxisGroup>().Any(x => x.SubMember.Contains(childChannel.Data));
                }
            }
            else if (child is AxisScrollData childAxis)
            {
                if (parent is ChartScrollData parentChart)
                {
                    return parentChart.Data.SubMember.Contains(childAxis.Data);
                }
            }
            if (child is ImageScrollData childImage)
            {
                if (parent is ChartScrollData parentChart)
                {
                    return parentChart.Children.Contains(childImage);
                }
            }
            return false;
        }

        /// <summary>
        /// Each typed move removes the node from the source list, then merges it into the target
        /// list, creating parent nodes there as needed.
        /// </summary>
        private void MoveScrollData(ChartScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(csData, sourceList);
            AddScrollData(csData, targetList);
        }

        private void MoveScrollData(AxisScrollData asData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(asData, sourceList);
            AddScrollData(asData, targetList);
        }

        private void MoveScrollData(ChannelScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(csData, sourceList);
            AddScrollData(csData, targetList);
        }

        private void MoveScrollData(ImageScrollData csData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            RemoveScrollData(csData, sourceList);
            AddScrollData(csData, targetList);
        }

        /// <summary>
        /// Routes by runtime type to the typed move overloads. A node of any other type is left
        /// where it is.
        /// </summary>
        private void MoveScrollData(IScrollData sData, ListScrollControlVM sourceList, ListScrollControlVM targetList)
        {
            if (sData is ChartScrollData csData)
            {
                MoveScrollData(csData, sourceList, targetList);
            }
            else if (sData is AxisScrollData asData)
            {
                MoveScrollData(asData, sourceList, targetList);
            }
            else if (sData is ChannelScrollData chData)
            {
                MoveScrollData(chData, sourceList, targetList);
            }
            else if (sData is ImageScrollData imData)
            {
                MoveScrollData(imData, sourceList, targetList);
            }
        }

        /// <summary>
        /// If the target already has a node for the same chart, the moved chart's axis and image
        /// children are merged into it one by one. Otherwise the whole chart node is inserted in
        /// sorted position.
        /// </summary>
        private void AddScrollData(ChartScrollData sd, ListScrollControlVM list)
        {
            ChartScrollData currentChart = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == sd.Data);
            if (currentChart != null)
            {
                foreach (IScrollData isData in sd.Children.OfType<IScrollData>())
                {
                    if (isData is AxisScrollData asData)
                    {
                        AddScrollData(asData, currentChart);
                    }
                    else if (isData is ImageScrollData imData)
                    {
                        AddScrollData(imData, currentChart);
                    }
                }
            }
            else
            {
                _AddScrollData(sd, list.DataList);
            }
        }

        /// <summary>
        /// Inserts before the first item whose Text compares greater, so a list kept in order stays
        /// in order. For example, adding B to [A, C]: B vs A is not less, B vs C is less, so B goes
        /// to index 1. Equal texts go after existing ones, and an empty list just gets Add.
        /// </summary>
        private void _AddScrollData(IScrollData sd, IScrollDataCollection list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IScrollData iData = list[i];
                if (ContentStringComparer.CompareStrings(sd.Text, iData.Text) < 0)
                {
                    list.Insert(i, sd);
                    return;
                }
            }
            list.Add(sd);
        }

        /// <summary>
        /// Finds the owning chart in the project; First throws if no chart owns the axis. If the
        /// target has no node for that chart, the axis is wrapped in a new chart node, which is
        /// inserted sorted.
        /// </summary>
        private void AddScrollData(AxisScrollData sd, ListScrollControlVM list)
        {
            Chart currentChart = Project.SubMember.OfType<Chart>().First(x => x.SubMember.Contains(sd.Data));
            ChartScrollData ChartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
            if (ChartSD != null)
            {
                AddScrollData(sd, ChartSD);
            }
            else
            {
                ChartScrollData newChartSD = new ChartScrollData(currentChart);
                newChartSD.Children.Add(sd);
                _AddScrollData(newChartSD, list.DataList);
            }
        }

        /// <summary>
        /// Resolves the owning chart and axis group from the model, so a channel moved alone is
        /// rebuilt in the target as chart → axis → channel when no matching chart node exists.
        /// </summary>
        private void AddScrollData(ChannelScrollData sd, ListScrollControlVM list)
        {
            Chart currentChart = Project.SubMember.OfType<Chart>().First(x => x.SubMember.OfType<AxisGroup>().Any(y => y.SubMember.Contains(sd.Data)));
            ChartScrollData chartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
            if (chartSD != null)
            {
                AddScrollData(sd, chartSD);
            }
            else
            {
                ChartScrollData newChartSD = new ChartScrollData(currentChart);
                AxisGroup currentAxis = currentChart.SubMember.OfType<AxisGroup>().First(x => x.SubMember.Contains(sd.Data));
                AxisScrollData newAxisSD = new AxisScrollData(currentAxis);
                newChartSD.Children.Add(newAxisSD);
                newAxisSD.Children.Add(sd);
                _AddScrollData(newChartSD, list.DataList);
            }
        }

        /// <summary>
        /// A project-level image is appended to the end of the top-level list without sorting. A
        /// chart-level image goes under its chart node, which is created and inserted sorted when
        /// missing.
        /// </summary>
        private void AddScrollData(ImageScrollData sd, ListScrollControlVM list)
        {
            if (Project.SubMember.OfType<MarkerContainer>().Any(x => x.SubMember.Contains(sd.Data)))
            {
                list.DataList.Add(sd);
            }
            else
            {
                Chart currentChart = Project.SubMember.OfType<Chart>().FirstOrDefault(x => x.SubMember.OfType<MarkerContainer>().Any(y => y.SubMember.Contains(sd.Data)));
                ChartScrollData chartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
                if (chartSD == null)
                {
                    chartSD = new ChartScrollData(currentChart);
                    _AddScrollData(chartSD, list.DataList);
                }
                if (chartSD != null)
                {
                    AddScrollData(sd, chartSD);
                }
            }
        }

        /// <summary>
        /// When the target chart already has this axis, each channel is merged separately so
        /// duplicates are skipped. Otherwise the whole axis node is inserted sorted.
        /// </summary>
        private void AddScrollData(AxisScrollData sd, ChartScrollData csData)
        {
            AxisScrollData axisScroll = csData.Children.OfType<AxisScrollData>().FirstOrDefault(x => x.Data == sd.Data);
            if (axisScroll != null)
            {
                foreach (ChannelScrollData childSD in sd.Children.OfType<ChannelScrollData>())
                {
                    AddScrollData(childSD, axisScroll);
                }
            }
            else
            {
                _AddScrollData(sd, csData.Children);
            }
        }

        /// <summary>
        /// The axis group comes from the chart model, and the axis node is matched by which axis
        /// contains the channel. If no such node exists, a new axis node wrapping the channel is
        /// inserted.
        /// </summary>
        private void AddScrollData(ChannelScrollData sd, ChartScrollData csData)
        {
            AxisGroup axisGroup = csData.Data.SubMember.OfType<AxisGroup>().First(x => x.SubMember.Contains(sd.Data));
            AxisScrollData axisScroll = csData.Children.OfType<AxisScrollData>().FirstOrDefault(x => x.Data.SubMember.Contains(sd.Data));
            if (axisScroll != null)
            {
                AddScrollData(sd, axisScroll);
            }
            else
            {
                AxisScrollData newAxisSD = new AxisScrollData(axisGroup);
                newAxisSD.Children.Add(sd);
                _AddScrollData(newAxisSD, csData.Children);
            }
        }

        /// <summary>
        /// Skips a channel whose data is already under this axis, so merging the same subtree twice
        /// adds no duplicates.
        /// </summary>
        private void AddScrollData(ChannelScrollData sd, AxisScrollData asData)
        {
            if (!asData.Children.OfType<ChannelScrollData>().Any(x => x.Data == sd.Data))
            {
                _AddScrollData(sd, asData.Children);
            }
        }

        /// <summary>
        /// Same duplicate check for images under a chart node.
        /// </summary>
        private void AddScrollData(ImageScrollData sd, ChartScrollData csData)
        {
            if (!csData.Children.OfType<ImageScrollData>().Any(x => x.Data == sd.Data))
            {
                _AddScrollData(sd, csData.Children);
            }
        }

        /// <summary>
        /// Removes the whole chart node, and with it all of its children.
        /// </summary>
        private void RemoveScrollData(ChartScrollData csData, ListScrollControlVM list)
        {
            list.DataList.Remove(csData);
        }

        /// <summary>
        /// After removing the axis, an empty chart node is dropped too, so no list keeps a chart
        /// with nothing under it.
        /// </summary>
        private void RemoveScrollData(AxisScrollData asData, ListScrollControlVM list)
        {
            Chart currentChart = Project.SubMember.OfType<Chart>().First(x => x.SubMember.Contains(asData.Data));
            ChartScrollData chartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
            if (chartSD != null)
            {
                chartSD.Children.Remove(asData);
                if (chartSD.Children.Count == 0)
                {
                    list.DataList.Remove(chartSD);
                }
            }
        }

        /// <summary>
        /// Removal cascades upward. For example, in a chart with one axis holding one channel,
        /// removing that channel empties the axis node, which is removed, and then the chart node,
        /// which is removed too. If the list has no matching chart or axis node, nothing changes.
        /// </summary>
        private void RemoveScrollData(ChannelScrollData csData, ListScrollControlVM list)
        {
            Chart currentChart = Project.SubMember.OfType<Chart>().First(x => x.SubMember.OfType<AxisGroup>().Any(y => y.SubMember.Contains(csData.Data)));
            AxisGroup currentAxis = currentChart.SubMember.OfType<AxisGroup>().First(x => x.SubMember.Contains(csData.Data));
            ChartScrollData chartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
            AxisScrollData axisSD = chartSD?.Children.OfType<AxisScrollData>().FirstOrDefault(x => x.Data == currentAxis);
            if (axisSD != null)
            {
                axisSD.Children.Remove(csData);
                if (axisSD.Children.Count == 0)
                {
                    chartSD.Children.Remove(axisSD);
                    if (chartSD.Children.Count == 0)
                    {
                        list.DataList.Remove(chartSD);
                    }
                }
            }
        }

        /// <summary>
        /// A project-level image is removed from the top-level list if it is present there. A
        /// chart-level image is removed from its chart node, and the chart node is removed once it
        /// has no children left.
        /// </summary>
        private void RemoveScrollData(ImageScrollData csData, ListScrollControlVM list)
        {
            if (Project.SubMember.OfType<MarkerContainer>().Any(x => x.SubMember.Contains(csData.Data)))
            {
                if (list.DataList.OfType<ImageScrollData>().Contains(csData))
                {
                    list.DataList.Remove(csData);
                }
            }
            else
            {
                Chart currentChart = Project.SubMember.OfType<Chart>().FirstOrDefault(x => x.SubMember.OfType<MarkerContainer>().Any(y => y.SubMember.Contains(csData.Data)));
                ChartScrollData chartSD = list.DataList.OfType<ChartScrollData>().FirstOrDefault(x => x.Data == currentChart);
                if (chartSD != null && chartSD.Children.Contains(csData))
                {
                    chartSD.Children.Remove(csData);
                    if (chartSD.Children.Count == 0)
                    {
                        RemoveScrollData(chartSD, list);
                    }
                }
            }
        }
    }
}
