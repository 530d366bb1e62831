namespace TwinCAT.Measurement.Scope.Control
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using Chart = TwinCAT.Measurement.Scope.API.Model.Chart;

    #endregion Using directives

    /// <summary>
    /// Base class for all curve creator view models
    /// </summary>
    public abstract class CurveCreatorVM : ColorViewModelBase
    {
        #region private Fields

        /// <summary>
        /// private field <see cref="_channelVisibleChange"/>
        /// </summary>
        private bool _channelVisibleChange;
        /// <summary>
        /// private field <see cref="_project"/>
        /// </summary>
        private DataScoutProject _project;
        /// <summary>
        /// private field <see cref="_loading"/>
        /// </summary>
        private bool _loading;
        /// <summary>
        /// private field <see cref="_canRemoveCurves"/>
        /// </summary>
        private bool _canRemoveCurves;
        /// <summary>
        /// private field <see cref="_legendModifiable"/>
        /// </summary>
        private bool _legendModifiable;
        /// <summary>
        /// private field <see cref="_LegendSelectable"/>
        /// </summary>
        private bool _LegendSelectable;
        /// <summary>
        /// private field <see cref="_canOverride"/>
        /// </summary>
        private bool _canOverride;
        /// <summary>
        /// private field <see cref="_ExportOnlyVisible"/>
        /// </summary>
        private bool _ExportOnlyVisible;
        /// <summary>
        /// private field <see cref="_chartPanel"/>
        /// </summary>
        private ChartPanel _chartPanel;
        /// <summary>
        /// private field <see cref="_saveAndCloseCommand"/>
        /// </summary>
        private RelayCommand _saveAndCloseCommand;
        /// <summary>
        /// private field <see cref="_overrideAndCloseCommand"/>
        /// </summary>
        private RelayCommand _overrideAndCloseCommand;
        /// <summary>
        /// private field <see cref="_exportedElements"/>
        /// </summary>
        private ObservableCollection<SequenceDataSource> _exportedElements;
        /// <summary>
        /// private field <see cref="_readOnlyExportedElements"/>
        /// </summary>
        private ReadOnlyObservableCollection<SequenceDataSource> _readOnlyExportedElements;
        /// <summary>
        /// private field <see cref="_legendItems"/>
        /// </summary>
        private ObservableCollection<LegendElement> _legendItems;
        /// <summary>
        /// private field <see cref="_readOnlyLegendItems"/>
        /// </summary>
        private ReadOnlyObservableCollection<LegendElement> _readOnlyLegendItems;

        #endregion private Fields

        #region abstract Methods

        /// <summary>
        /// Export the modified <see cref="Channel"/>s and their <see cref="Sequence"/>s into a given or newly created <see cref="SequenceDataSource"/>.
        /// </summary>
        /// <returns>True if succeded. False otherwise.</returns>
        protected abstract bool Export();

        /// <summary>
        /// Modified the existing <see cref="Project"/> or <see cref="Axis"/>Items with the modified ones.
        /// </summary>
        /// <returns>True if succeded. False otherwise.</returns>
        protected abstract bool Override();

        #endregion abstract Methods

        #region ctor

        /// <summary>
        /// initialize a new instance of <see cref="CurveCreatorVM"/>.
        /// </summary>
        protected CurveCreatorVM()
            : base()
        {
            // Explicit start state; Close is the only place that sets it to true.
            this._Closed = false;

            this.ExportOnlyVisible = false;

            this._exportedElements = new ObservableCollection<SequenceDataSource>();
            this._readOnlyExportedElements = new ReadOnlyObservableCollection<SequenceDataSource>(this._exportedElements);

            this._legendItems = new ObservableCollection<LegendElement>();
            this._readOnlyLegendItems = new ReadOnlyObservableCollection<LegendElement>(this._legendItems);

            this.InitCommands();
        }

        #endregion ctor

        #region event Closed

        /// <summary>
        /// Is the window closed.
        /// </summary>
        internal bool _Closed
        {
            get;
            private set;
        }

        /// <summary>
        /// Request the curve creator window to close.
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// Has the user to select a new <see cref="SampleTime"/> to restretch the given <see cref="FusionChannel"/>.
        /// </summary>
        internal event EventHandler<EditChannelStretchEventArgs> ShowSampleTimeSelection;

        /// <summary>
        /// Raise the <see cref="ShowSampleTimeSelection"/> event. 
        /// </summary>
        /// <param name="eventArgs">Given EventArgs.</param>
        internal void RaiseShowSampleTimeSelection(EditChannelStretchEventArgs eventArgs)
        {
            if (this.ShowSampleTimeSelection != null)
            {
                this.ShowSampleTimeSelection(this, eventArgs);
            }
        }

        #endregion event Closed

        #region public Properties

        #region Project

        /// <summary>
        /// property <see cref="Project"/> with get, set
        /// </summary>
        public DataScoutProject Project
        {
            get
            {
                return this._project;
            }
            set
            {
                // Reassigning the same project does nothing, so handlers are never attached twice.
                if (this._project != value)
                {
                    // Handlers are detached while the old project is still set; the change hook
                    // then attaches them to the new one, so no chart keeps a handler from an
                    // earlier project.
                    this.OnBeforeProjectChanged();
                    this._project = value;
                    this.OnProjectChanged();
                }
            }
        }

        /// <summary>
        /// Raised before <see cref="Project"/> changed
        /// </summary>
        private void OnBeforeProjectChanged()
        {
            // Here the legend is cleared; the change hook rebuilds it from the new project.
            foreach (LegendElement legendElement in this.LegendItems.ToArray())
            {
                this.RemoveLegendElement(legendElement);
            }
            this.RemoveContextMenus();
            if (this.Project != null)
            {
                foreach (Chart chart in this.Project.GetSubMember<Chart>())
                {
                    chart.ActiveMouseModeChanged -= this.Chart_ActiveMouseModeChanged;
                    // Called once per chart although one call is enough; Project is still set here
                    // because this runs before the field is replaced.
                    this._UpdateLegendSelectable();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="Project"/> changed
        /// </summary>
        private void OnProjectChanged()
        {
            this.RaisePropertyChanged("Project");
            // With a null project UpdateLegend removes and disposes every legend element.
            this.UpdateLegend();
            this.UpdateContextMenus();
            if (this.Project != null)
            {
                foreach (Chart chart in this.Project.GetSubMember<Chart>())
                {
                    chart.ActiveMouseModeChanged += this.Chart_ActiveMouseModeChanged;
                    this._UpdateLegendSelectable();
                }
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// property <see cref="Loading"/> with get, set
        /// </summary>
        public bool Loading
        {
            get
            {
                return this._loading;
            }
            set
            {
                if (this._loading != value)
                {
                    this._loading = value;
                    this.OnLoadingChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="Loading"/> changed.
        /// </summary>
        private void OnLoadingChanged()
        {
            this.RaisePropertyChanged("Loading");
        }

        #endregion

        #region CanRemoveCurves

        /// <summary>
        /// property <see cref="CanRemoveCurves"/> with get; protected set
        /// </summary>
        public bool CanRemoveCurves
        {
            get
            {
                return this._canRemoveCurves;
            }
            protected set
            {
                if (this._canRemoveCurves != value)
                {
                    this._canRemoveCurves = value;
                    this.OnCanRemoveCurvesChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="CanRemoveCurves"/> changed.
        /// </summary>
        private void OnCanRemoveCurvesChanged()
        {
            this.RaisePropertyChanged("CanRemoveCurves");
            // New legend elements are created with the current flag values in AddChannelToLegend;
            // this loop updates the ones that already exist.
            foreach (LegendElement legendElement in this.LegendItems)
            {
                legendElement.CanBeDeleted = this.CanRemoveCurves;
            }
        }

        #endregion

        #region LegendModifiable

        /// <summary>
        /// property <see cref="LegendModifiable"/> with get; protected set
        /// </summary>
        public bool LegendModifiable
        {
            get
            {
                return this._legendModifiable;
            }
            protected set
            {
                if (this._legendModifiable != value)
                {
                    this._legendModifiable = value;
                    this.OnLegendModifiableChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="LegendModifiable"/> changed.
        /// </summary>
        private void OnLegendModifiableChanged()
        {
            this.RaisePropertyChanged("LegendModifiable");
            foreach (LegendElement legendElement in this.LegendItems)
            {
                legendElement.CanBeModified = this.LegendModifiable;
            }
        }

        #endregion

        #region LegendSelectable

        /// <summary>
        /// property <see cref="LegendSelectable"/> with get; set
        /// </summary>
        public bool LegendSelectable
        {
            get
            {
                return this._LegendSelectable;
            }
            set
            {
                if (this._LegendSelectable != value)
                {
                    this._LegendSelectable = value;
                    this.OnLegendSelectableChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="LegendSelectable"/> changed.
        /// </summary>
        private void OnLegendSelectableChanged()
        {
            this.RaisePropertyChanged("LegendSelectable");
            foreach (LegendElement legendElement in this.LegendItems)
            {
                legendElement.IsSelectable = this.LegendSelectable;
            }
        }

        #endregion

        #region CanOverride

        /// <summary>
        /// property <see cref="CanOverride"/> with get; protected set
        /// </summary>
        public bool CanOverride
        {
            get
            {
                return this._canOverride;
            }
            protected set
            {
                if (this._canOverride != value)
                {
                    this._canOverride = value;
                    this.OnCanOverrideChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="CanOverride"/> changed.
        /// </summary>
        private void OnCanOverrideChanged()
        {
            this.RaisePropertyChanged("CanOverride");

        }

        #endregion

        #region ExportOnlyVisible

        /// <summary>
        /// property <see cref="ExportOnlyVisible"/> with get; set
        /// </summary>
        public bool ExportOnlyVisible
        {
            get
            {
                return this._ExportOnlyVisible;
            }
            set
            {
                if (this._ExportOnlyVisible != value)
                {
                    this._ExportOnlyVisible = value;
                    this.OnExportOnlyVisibleChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="ExportOnlyVisible"/> changed.
        /// </summary>
        private void OnExportOnlyVisibleChanged()
        {
            this.RaisePropertyChanged("ExportOnlyVisible");

        }

        #endregion

        #region ChartPanel

        /// <summary>
        /// property <see cref="ChartPanel"/> with get; set
        /// </summary>
        public ChartPanel ChartPanel
        {
            get
            {
                return this._chartPanel;
            }
            set
            {
                if (this._chartPanel != value)
                {
                    // OnBeforeChartPanelChanged dereferences the old panel, so it runs only when
                    // there is one.
                    if (this._chartPanel != null)
                    {
                        this.OnBeforeChartPanelChanged();
                    }
                    this._chartPanel = value;
                    this.OnChartPanelChanged();
                }
            }
        }

        /// <summary>
        /// Raised before <see cref="ChartPanel"/> changed
        /// </summary>
        private void OnBeforeChartPanelChanged()
        {
            this._chartPanel.StartExactSpacingChanges -= _chartPanel_StartExactSpacingChanges;
        }

        /// <summary>
        /// Raised If the <see cref="ChartPanel"/>  changed
        /// </summary>
        public event EventHandler ChartPanelChanged;

        /// <summary>
        /// Raised after <see cref="ChartPanel"/> changed.
        /// </summary>
        private void OnChartPanelChanged()
        {
            if (this._chartPanel != null)
            {
                this._chartPanel.TextColor = ConvertColor(this.TextColor);
                this._chartPanel.TextBoxBackColor = ConvertColor(this.EditorColor);
                this._chartPanel.BackColor = ConvertColor(this.BackgroundColor);
                this._chartPanel.GridSplitColor = ConvertColor(this.GridSplitColor);
                this._chartPanel.HotColor = ConvertColor(this.HotColor);
                this._chartPanel.SelectedColor = ConvertColor(this.SelectedColor);
                // This handler replaces the panel's own exact-spacing handling with the sample
                // time dialog; see _chartPanel_StartExactSpacingChanges.
                this._chartPanel.StartExactSpacingChanges += this._chartPanel_StartExactSpacingChanges;
            }


            if (this.ChartPanelChanged != null)
            {
                this.ChartPanelChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ChartPanel");
        }

        #endregion

        #region SaveAndCloseCommand

        /// <summary>
        /// property <see cref="SaveAndCloseCommand"/> with get, set
        /// </summary>
        public RelayCommand SaveAndCloseCommand
        {
            get
            {
                return this._saveAndCloseCommand;
            }
            set
            {
                if (this._saveAndCloseCommand != value)
                {
                    this._saveAndCloseCommand = value;
                    this.OnSaveAndCloseCommandChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="SaveAndCloseCommand"/> changed.
        /// </summary>
        private void OnSaveAndCloseCommandChanged()
        {
            this.RaisePropertyChanged("SaveAndCloseCommand");
        }

        #endregion

        #region OverrideAndCloseCommand

        /// <summary>
        /// property <see cref="OverrideAndCloseCommand"/> with get, set
        /// </summary>
        public RelayCommand OverrideAndCloseCommand
        {
            get
            {
                return this._overrideAndCloseCommand;
            }
            set
            {
                if (this._overrideAndCloseCommand != value)
                {
                    this._overrideAndCloseCommand = value;
                    this.OnOverrideAndCloseCommandChanged();
                }
            }
        }

        /// <summary>
        /// Raised after <see cref="OverrideAndCloseCommand"/> changed.
        /// </summary>
        private void OnOverrideAndCloseCommandChanged()
        {
            this.RaisePropertyChanged("OverrideAndCloseCommand");
        }
        #endregion

        #region readonly
        /// <summary>
        /// property <see cref="ExportedElements"/> with get; 
        /// </summary>
        public ReadOnlyObservableCollection<SequenceDataSource> ExportedElements
        {
            get
            {
                return this._readOnlyExportedElements;
            }
        }

        /// <summary>
        /// property <see cref="LegendItems"/> with get; 
        /// </summary>
        public ReadOnlyObservableCollection<LegendElement> LegendItems
        {
            get
            {
                return this._readOnlyLegendItems;
            }
        }

        #endregion
        #endregion public Properties

        #region protected Properties
        /// <summary>
        /// property <see cref="ExportChannels"/> with get; 
        /// </summary>
        protected IEnumerable<FusionChannel> ExportChannels
        {
            get
            {
                // Evaluated lazily on every enumeration, so it reflects the legend and the
                // visibility flag as they are at that moment.
                if (this.Project != null)
                {
                    // With ExportOnlyVisible off every FusionChannel is exported; when it is on,
                    // hidden ones are skipped. Channels of other types are always left out.
                    foreach (LegendElement legendElement in this.LegendItems.Where(x => (x.Visible || !this.ExportOnlyVisible) && x.Channel is FusionChannel))
                    {
                        yield return legendElement.Channel as FusionChannel;
                    }
                }
            }
        }

        /// <summary>
        /// property <see cref="Sequences"/> with get; 
        /// </summary>
        protected IEnumerable<Sequence> Sequences
        {
            get
            {
                if (this.Project != null)
                {
                    List<Sequence> returnedSequences = new List<Sequence>();
                    foreach (FusionChannel exportChannel in this.ExportChannels)
                    {
                        foreach (Sequence seq in exportChannel.GetSubMember<AcquisitionInterpreter>().Select(x => x.Acquisition).OfType<Sequence>())
                        {
                            // A sequence shared by several exported channels is yielded only once,
                            // at its first occurrence.
                            if (!returnedSequences.Contains(seq))
                            {
                                returnedSequences.Add(seq);
                                yield return seq;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// initialize commands
        /// </summary>
        private void InitCommands()
        {
            this.SaveAndCloseCommand = new RelayCommand(
                x =>
                {
                    // The window closes only when Export returns true; on false it stays open and
                    // the user's edits are kept.
                    if (this.Export())
                    {
                        this.Close();
                    }
                }
                );
            this.OverrideAndCloseCommand = new RelayCommand(
              x =>
              {
                  if (this.Override())
                  {
                      this.Close();
                  }
              }
              );
        }

        /// <summary>
        /// Close this view
        /// </summary>
        protected virtual void Close()
        {
            // _Closed is set before CloseWindow is raised, so handlers already see the window as
            // closed.
            this._Closed = true;
            if (this.CloseWindow != null)
            {
                this.CloseWindow(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get all <see cref="Channel"/>s from the given <see cref="Project"/> for populating the <see cref="LegendItems"/>
        /// </summary>
        protected virtual void UpdateLegend()
        {
            if (this.Project != null)
            {
                foreach (Chart chart in this.Project.SubMember.OfType<Chart>())
                {
                    foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                    {
                        foreach (Channel channel in axisGroup.SubMember.OfType<Channel>())
                        {
                            this.AddChannelToLegend(channel);
                        }
                    }
                }
                this._UpdateLegendSelectable();
            }
            else
            {
                foreach (LegendElement legendElement in this.LegendItems.ToArray())
                {
                    this.RemoveLegendElement(legendElement);
                }
            }
        }

        /// <summary>
        /// Add <see cref="Channel.AddItemsToContextMenu"/> event handler
        /// </summary>
        protected virtual void UpdateContextMenus()
        {
            if (this.Project != null)
            {
                foreach (Chart chart in this.Project.SubMember.OfType<Chart>())
                {
                    foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                    {
                        foreach (Channel channel in axisGroup.SubMember.OfType<Channel>())
                        {
                            channel.AddItemsToContextMenu += this.Channel_AddItemsToContextMenu;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove <see cref="Channel.AddItemsToContextMenu"/> event handler
        /// </summary>
        protected virtual void RemoveContextMenus()
        {
            if (this.Project != null)
            {
                foreach (Chart chart in this.Project.SubMember.OfType<Chart>())
                {
                    foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                    {
                        foreach (Channel channel in axisGroup.SubMember.OfType<Channel>())
                        {
                            channel.AddItemsToContextMenu -= this.Channel_AddItemsToContextMenu;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete a <see cref="Channel"/> and all its <see cref="Sequence"/>s from the given <see cref="Project"/>. 
        /// </summary>
        /// <param name="channel">Given <see cref="Channel"/></param>
        private void DeleteChannel(Channel channel)
        {
            // Deleting is allowed only with a project and while CanRemoveCurves is set; the
            // context menu and legend requests both pass through here.
            if (this.Project != null && this.CanRemoveCurves)
            {
                AxisGroup parent = null;
                foreach (Chart chart in this.Project.SubMember.OfType<Chart>())
                {
                    foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                    {
                        // No break here: if several axis groups contain the channel, the last one
                        // found becomes the parent.
                        if (axisGroup.Contains(channel, false))
                        {
                            parent = axisGroup;
                        }
                    }
                }

                // A channel that no axis group contains is ignored and no undo step is recorded.
                if (parent != null)
                {
                    // One undo step covers the channel and all its sequences, so undo restores
                    // both at once.
                    MeasurementCommand cmd = new MeasurementCommand("Channel " + channel.Name + " deleted", this.Project.Namespace + "Data");

                    // The sequences are captured before _deleteChannel removes them from the data
                    // pool, because afterwards the channel's acquisitions can no longer be found
                    // there.
                    cmd.PreValue = new Tuple<Channel, List<Sequence>, AxisGroup>(channel, channel.ContainedAcquisitions.OfType<Sequence>().ToList(), parent);
                    cmd.SetValue = new Tuple<Channel, AxisGroup>(channel, parent);
                    cmd.UndoAction =
                        x =>
                        {
                            Tuple<Channel, List<Sequence>, AxisGroup> cmdVal = x as Tuple<Channel, List<Sequence>, AxisGroup>;
                            if (cmdVal != null)
                            {
                                // Undo wraps each saved sequence in a new AcquisitionInterpreter
                                // and re-adds the channel to its former axis group and to the
                                // legend. The sequences are put back into the data pool as well.
                                foreach (Acquisition Sequence in cmdVal.Item2)
                                {
                                    if (!this.Project.DataPool.Contains(Sequence, false))
                                    {
                                        this.Project.DataPool.AddMember(Sequence);
                                    }
                                    AcquisitionInterpreter acquisitionInterpret = new AcquisitionInterpreter();
                                    acquisitionInterpret.Acquisition = Sequence;
                                    cmdVal.Item1.AddMember(acquisitionInterpret);
                                }
                                cmdVal.Item3.AddMember(channel);
                                this.AddChannelToLegend(channel);
                            }
                        };
                    cmd.RedoAction =
                        x =>
                        {
                            Tuple<Channel, AxisGroup> cmdVal = x as Tuple<Channel, AxisGroup>;
                            if (cmdVal != null)
                            {
                                this._deleteChannel(cmdVal.Item1, cmdVal.Item2);
                            }
                        };

                    // The delete runs at once and the command is appended only afterwards, so the
                    // manager records a change that has already been applied.
                    this._deleteChannel(channel, parent);
                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        protected virtual void _deleteChannel(Channel channel, AxisGroup parent)
        {
            //Remove all sequences
            foreach (Sequence acquisitionSingle in channel.ContainedAcquisitions.OfType<Sequence>())
            {
                // A sequence is removed only when the data pool really holds it, so running this a
                // second time on redo causes no failure.
                if (this.Project.DataPool.Contains(acquisitionSingle, false))
                {
                    this.Project.DataPool.RemoveMember(acquisitionSingle);
                }
            }

            //Remove channel
            if (parent.Contains(channel, false))
            {
                parent.RemoveMember(channel);
            }
            this.RemoveChannelFromLegend(channel);
        }

        /// <summary>
        /// Visibility handler of a channel.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="visibility"></param>
        private void SetChannelVisibility(Channel channel, bool visibility)
        {
            if (channel != null && channel.Style != null)
            {
                // While _setChannelVisibility is writing Style.Visible, a visibility change fed
                // back from the legend would come in here; the flag stops it from recording a
                // second undo step.
                if (!this._channelVisibleChange)
                {
                    MeasurementCommand cmd = new MeasurementCommand("Channel " + channel.Name + " visibility changed", this.Project.Namespace + "Data");
                    cmd.PreValue = new Tuple<Channel, bool>(channel, channel.Style.Visible);
                    cmd.SetValue = new Tuple<Channel, bool>(channel, visibility);
                    cmd.UndoAction =
                        x =>
                        {
                            Tuple<Channel, bool> cmdVal = x as Tuple<Channel, bool>;
                            if (cmdVal != null)
                            {
                                if (cmdVal.Item1 != null)
                                {
                                    this._setChannelVisibility(cmdVal.Item1, cmdVal.Item2);
                                }
                            }
                        };
                    cmd.RedoAction =
                        x =>
                        {
                            Tuple<Channel, bool> cmdVal = x as Tuple<Channel, bool>;
                            if (cmdVal != null)
                            {
                                if (cmdVal.Item1 != null)
                                {
                                    this._setChannelVisibility(cmdVal.Item1, cmdVal.Item2);
                                }
                            }
                        };
                    // The change is applied first and then recorded, which matches DeleteChannel.
                    this._setChannelVisibility(channel, visibility);
                    UndoRedoManager.Instance.Append(cmd);
                }

            }
        }

        /// <summary>
        /// Visibility handler of a channel.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="visibility"></param>
        /// <remarks> This methods allows to by passed undo/redo behaviour given be _SetChannelVisibility</remarks>
        protected virtual void _setChannelVisibility(Channel channel, bool visibility)
        {
            if (!this._channelVisibleChange)
            {
                // The flag stays set only while Style.Visible is written, so re-entrant calls
                // during that write are ignored. It is not reset if the setter throws.
                this._channelVisibleChange = true;
                if (channel != null && channel.Style != null)
                {
                    channel.Style.Visible = visibility;
                }
                this._channelVisibleChange = false;
            }
        }

        /// <summary>
        /// Add the given <see cref="FusionChannel"/> to the legend if possible
        /// </summary>
        /// <param name="channel">Given <see cref="FusionChannel"/></param>
        protected virtual void AddChannelToLegend(Channel channel)
        {
            LegendElement element = new LegendElement(channel, this.LegendModifiable, this.CanRemoveCurves, this.LegendSelectable);
            this.AddLegendElement(element);
        }

        /// <summary>
        /// Remove the given <see cref="FusionChannel"/> from the legend if possible
        /// </summary>
        /// <param name="channel">Given <see cref="FusionChannel"/></param>
        protected virtual void RemoveChannelFromLegend(Channel channel)
        {
            LegendElement element = this.LegendItems.FirstOrDefault(x => x.Channel == channel);
            if (element != null)
            {
                this.RemoveLegendElement(element);
            }
        }

        /// <summary>
        /// Add the given <see cref="LegendElement"/> to the internal collection.
        /// </summary>
        /// <param name="element">Given <see cref="LegendElement"/></param>
        protected virtual void AddLegendElement(LegendElement element)
        {
            // Adding the same element again does not attach its handlers twice, which would cause
            // a double delete or visibility command.
            if (!this.LegendItems.Contains(element))
            {
                element.Delete += Element_Delete;
                element.SetVisibility += Element_SetVisibility;
                element.CopyColors(this);
                this._legendItems.Add(element);
            }
        }

        /// <summary>
        /// Remove the given <see cref="LegendElement"/> from the internal collection.
        /// </summary>
        /// <param name="element">Given <see cref="LegendElement"/></param>
        protected virtual void RemoveLegendElement(LegendElement element)
        {
            if (this.LegendItems.Contains(element))
            {
                element.Delete -= Element_Delete;
                element.SetVisibility -= Element_SetVisibility;
                // The element is taken out of the collection and unhooked before Dispose, so
                // bindings never see a disposed item in the list.
                this._legendItems.Remove(element);
                element.Dispose();
            }
        }

        /// <summary>
        /// Add a given <see cref="SequenceDataSource"/> to the internal collection.
        /// </summary>
        /// <param name="export">Given <see cref="SequenceDataSource"/></param>
        protected virtual void AddExport(SequenceDataSource export)
        {
            this._exportedElements.Add(export);
        }

        /// <summary>
        /// Find a folder for saving the exported channels.
        /// </summary>
        /// <param name="originalFilePath">Original file path of the existing <see cref="Project"/>.</param>
        /// <returns>Returns an empty string if no path was found or the given folder path.</returns>
        protected virtual string FindFolderPath(string originalFilePath)
        {
            // An empty string from the question means no usable folder, so Directory.Exists fails
            // and the folder browser opens instead.
            string exportFolder = this.GetExportFolderFromOriginalFilePath(originalFilePath);    //GetExportFolderFromOriginalFilePath uses the MessageBox
            //The orogial path may not work because we are talking about online files.
            if (!System.IO.Directory.Exists(exportFolder))
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.SelectedPath = originalFilePath;
                // If the browser is cancelled the value from the question is returned as it is,
                // which can be an empty string or a folder that does not exist.
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    exportFolder = folderBrowserDialog.SelectedPath;
                }
            }
            return exportFolder;
        }

        /// <summary>
        /// Ask the user if they want to save the edited channels separately.
        /// </summary>
        /// <param name="originalFilePath">Original file path of the existing <see cref="Project"/>.</param>
        /// <returns>Returns an empty string if no path was found or the given folder path.</returns>
        protected virtual string GetExportFolderFromOriginalFilePath(string originalFilePath)
        {
            IAnswer answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new Question<SequenceExportLocations>(
                "Export to",
                "Channels will be exported as analytics files.\r\nWhere do you want to save the files?", SequenceExportLocations.ProjectPath ,"CurveCreatorExport", "", SequenceExportLocations.CustomPath));
            // Compares the numeric value of the answer with 1 rather than an enum member; only
            // that value keeps the original path, every other answer yields an empty string.
            if ((int)answer.Result == 1)
            {
                return originalFilePath;
            }
            else
            {
                return "";
            }
        }

        protected virtual void _AskExportOnlyVisible(Type connectedQuestionerType)
        {
            // The user is asked only when at least one legend item is hidden; otherwise the choice
            // makes no difference.
            if (this.LegendItems.Any(x => !x.Visible))
            {
                IAnswer answ = QuestionerManager.Instance[connectedQuestionerType].AskQuestion(new Question<StandardAnswers>("Visible Export Handling", "Export only visible channels?", StandardAnswers.Cancel, "ExportOnlyVisibleCC", "", StandardAnswers.OK));
                // Answer value 1 turns ExportOnlyVisible on; any other answer turns it off. The
                // flag stays as it was when every legend item is visible, since no question is
                // asked then.
                this.ExportOnlyVisible = ((int)answ.Result == 1);
            }
        }

        /// <summary>
        /// Auto stretches the <see cref="FusionChannel"/>s if necessary.
        /// </summary>
        protected void autoStrechSlowData()
        {
            if (this.Project?.DataPool != null)
            {
                // Distinct sample times over the whole data pool; with zero or one value nothing
                // has to be stretched and no question is asked.
                List<uint> sampleTimes = this.Project?.DataPool.GetSubMember<Sequence>().Select(x => x.SampleTime).Distinct().ToList();
                if (sampleTimes.Count > 1)
                {
                    var res = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(TwinCAT.Measurement.Scope.API.Properties.Resource.Message_CC_DifferentSampletimes_Title, TwinCAT.Measurement.Scope.API.Properties.Resource.Message_CC_DifferentSampletimes_Text, "AutoStrechSlowChannelsCC", StandardAnswers.Yes)) as StandardAnswer;
                    // Any answer except an explicit No, including a null answer, goes on with the
                    // stretch.
                    if (res != null && res.Result == StandardAnswers.No)
                    {
                        return;
                    }
                    uint minSampleTime = sampleTimes.Min();

                    Dictionary<uint, double> sampleTimeProportion = new Dictionary<uint, double>();
                    foreach (uint st in sampleTimes)
                    {
                        // Each sample time is stored as a multiple of the fastest one, e.g. times
                        // 1000, 2000 and 5000 give spacings 1.0, 2.0 and 5.0, so slow channels are
                        // stretched to line up with the fastest on a shared index axis.
                        sampleTimeProportion.Add(st, (double)st / minSampleTime);
                    }

                    foreach (FusionChannel fChannel in this.Project.GetSubMember<YIFusionChart, AxisGroup>().GetSubMember<FusionChannel>().Where(x => x.ContainedAcquisitions.Any()))
                    {
                        // Only the first acquisition decides the spacing; its sample time is
                        // always a key, since the dictionary holds every sample time in the data
                        // pool.
                        Acquisition acq = fChannel.ContainedAcquisitions.FirstOrDefault();
                        fChannel.IndexSpacing = sampleTimeProportion[acq.SampleTime];
                    }
                }
            }
        }

        /// <summary>
        /// Shows the window to select a new <see cref="SampleTime"/> for restretch operation.
        /// </summary>
        /// <param name="sampleTime">In case of ogk the <paramref name="sampleTime"/> will contains the new selected sample time. Otherwise it will be 0.</param>
        /// <returns>true == ok</returns>
        protected bool _TrySelectExportSampleTime(out uint sampleTime)
        {
            // Min() throws when no export channel has a sequence, so this must only be called
            // while at least one exported channel holds acquisitions. The dialog starts from the
            // smallest sample time in use.
            EditChannelStretchVM vm = new EditChannelStretchVM(this.ExportChannels, this.Sequences.Select(x => x.SampleTime).Min());
            vm.CopyColors(this);
            EditChannelStretchEventArgs e = new EditChannelStretchEventArgs(vm);

            // The handler is expected to show the dialog modally; Finished is read right after the
            // event returns, so a non-blocking handler would always yield false.
            this.RaiseShowSampleTimeSelection(e);

            if ((e?.EditChannelStretchVM != null) && e.EditChannelStretchVM.Finished)
            {
                // Only reached when the view model is non-null, so the 10000 fallback never
                // applies here; the result is the base sample time the user chose in the dialog.
                sampleTime = (e?.EditChannelStretchVM == null) ? 10000 : e.EditChannelStretchVM.BaseSampleTime;
                return true;
            }
            else
            {
                sampleTime = 0;
                return false;
            }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // The field is checked because the base constructor can trigger a color update before
            // this constructor has created the collection.
            if (this._legendItems != null)
            {
                foreach (LegendElement legendItem in this._legendItems)
                {
                    legendItem.CopyColors(this);
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose, which would detach handlers and dispose the project
            // twice.
            if (!this.IsDisposed)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    // A copy is enumerated because RemoveLegendElement changes the underlying
                    // collection.
                    foreach (LegendElement legendElement in this.LegendItems.ToList())
                    {
                        this.RemoveLegendElement(legendElement);
                    }

                    if (this.Project != null)
                    {
                        // RefFilePath is cleared on every file sequence before the project is
                        // disposed.
                        foreach (IotFileSequence ioTFileSequence in this.Project.DataPool.SubMember.OfType<IotFileSequence>())
                        {
                            ioTFileSequence.RefFilePath = null;
                        }
                    }

                    this.Project?.Dispose();
                    // Setting Project to null runs the before-change hooks on the old project,
                    // which is already disposed at this point, and then clears the legend.
                    this.Project = null;
                    this.ChartPanel?.Dispose();
                    // Setting ChartPanel to null unhooks StartExactSpacingChanges from the old
                    // panel and raises ChartPanelChanged with a null panel.
                    this.ChartPanel = null;
                }

            }
        }
        #endregion

        #region eventHandler
        /// <summary>
        /// Called when click on delete legend element
        /// </summary>
        /// <param name="sender">Triggering <see cref="LegendElement"/></param>
        /// <param name="e">EventArgs</param>
        private void Element_Delete(object sender, EventArgs e)
        {
            LegendElement element = sender as LegendElement;
            if (element != null)
            {
                if (element.Channel != null)
                {
                    this.DeleteChannel(element.Channel);
                }
            }
        }

        /// <summary>
        /// Called when the visibility of a  legend element changed
        /// </summary>
        /// <param name="sender">Triggering <see cref="LegendElement"/></param>
        /// <param name="e">EventArgs</param>
        private void Element_SetVisibility(object sender, EventArgs e)
        {
            LegendElement element = sender as LegendElement;
            if (element != null)
            {
                this.SetChannelVisibility(element.Channel, element.Visible);
            }
        }

        /// <summary>
        /// Called when context menu opens on curve
        /// </summary>
        /// <param name="sender">Triggering <see cref="Channel"/></param>
        /// <param name="e">EventArgs</param>
        private void Channel_AddItemsToContextMenu(object sender, EventArgs e)
        {
            var handler = e as ContextMenuEventArgs;
            if (handler != null)
            {
                Channel channel = sender as Channel;
                if (channel != null)
                {
                    if (this.CanRemoveCurves)
                    {
                        ContextMenuItem deleteItem = new ContextMenuItem();
                        deleteItem.Name = "Delete " + channel.Name;
                        deleteItem.ReferencedMethod = (x, y) =>
                        {
                            this.DeleteChannel(channel);
                        };
                        handler.MenuContextItems.Add(deleteItem);
                    }

                    // Show/Hide is offered only for channels that have a style and appear in the
                    // legend.
                    if (channel.Style != null && this.LegendItems.Any(x => x.Channel == channel))
                    {
                        ContextMenuItem setVisibilityItem = new ContextMenuItem();
                        // The label comes from the visibility when the menu opens; the click
                        // toggles whatever value is current then.
                        setVisibilityItem.Name = channel.Style.Visible ? "Hide " + channel.Name : "Show " + channel.Name;
                        setVisibilityItem.ReferencedMethod = (x, y) =>
                        {

                            // The legend is checked again when the item is clicked, because the
                            // channel may have been deleted after the menu was built.
                            if (this.LegendItems.FirstOrDefault(l => l.Channel == channel) != null)
                            {
                                this.SetChannelVisibility(channel, !channel.Style.Visible);
                            }
                        };
                        handler.MenuContextItems.Add(setVisibilityItem);
                    }
                }
            }

        }

        protected virtual void _chartPanel_StartExactSpacingChanges(object sender, ExactSpacingArgs e)
        {
            // Marked as handled so the chart panel does not run its own spacing editor as well.
            e.Handled = true;
            EditChannelStretchVM vm = new EditChannelStretchVM(this.ExportChannels);
            vm.CopyColors(this);
            this.RaiseShowSampleTimeSelection(new EditChannelStretchEventArgs(vm));
        }

        /// <summary>
        /// Called when the mouse mode of the Chart changed.
        /// </summary>
        /// <param name="sender"><see cref="Chart"/></param>
        /// <param name="e"><see cref="EventArgs"/></param>
        private void Chart_ActiveMouseModeChanged(object sender, EventArgs e)
        {
            this._UpdateLegendSelectable();
        }

        /// <summary>
        /// Updates <see  cref="LegendSelectable"/>
        /// </summary>
        private void _UpdateLegendSelectable()
        {
            // Legend rows are selectable only while some chart is in channel-select mode. This
            // throws if Project is null; every caller in this class checks for a project first.
            this.LegendSelectable = this.Project.Any<Chart>(x => x.ActiveMouseMode == MouseModes.SELECT);
        }
        #endregion eventHandler
    }

}
