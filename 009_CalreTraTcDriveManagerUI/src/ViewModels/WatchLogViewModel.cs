namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Privalix.TcDriveUICommon.ViewModels;
    using Culture;
    using TcDriveManagerLib;
    /// <summary>
    /// Watch Log View Model
    /// </summary>
    public class WatchLogViewModel : DiagnosticBaseViewModel
    {
        /// <summary>
        /// Poll period in milliseconds. It is used until a watch log supplies its own value through
        /// UpdateIntervals.
        /// </summary>
        private double updateWatchLogInterval = 500;
        private WatchLogItemViewModel seletedWathLogitemVM;
        private TcDMDriveWatchLog watchlog;
        private bool bCurUpdateWatchLogTimerOn;
        private bool isUpdatingWatchLog;
        private bool resumeAfterUpdate;
        private DispatcherTimer updateWatchLogTimer;
        private ICommand resetToDefaultCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchLogViewModel"/> class.
        /// </summary>
        public WatchLogViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchLogViewModel"/> class.
        /// </summary>
        /// <param name="parentVM">The parent vm.</param>
        public WatchLogViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Watch_window;
            this.WatchLogItemVMs = new ObservableCollection<WatchLogItemViewModel>();
            RemoveSelectedWatchLogItemCommand = new RelayCommand(
                async p =>
                {
                    await this.RemoveSelectedWatchLogItem();
                });
            this.RefreshVisibility = Visibility.Collapsed;
            this.ExportVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the watch log item VMs.
        /// </summary>
        /// <value>
        /// The watch log item VMs.
        /// </value>
        public ObservableCollection<WatchLogItemViewModel> WatchLogItemVMs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the selected wathlogitem VM.
        /// </summary>
        /// <value>
        /// The selected wathlogitem VM.
        /// </value>
        public WatchLogItemViewModel SeletedWathLogitemVM
        {
            get
            {
                return this.seletedWathLogitemVM;
            }

            set
            {
                // IsRemovable depends only on the selection, so it is re-announced whenever the
                // selection changes.
                if (this.SetProperty(ref this.seletedWathLogitemVM, value)) // if changed
                {
                    RaisePropertyChanged(nameof(this.IsRemovable));
                }
            }
        }

        #region method
        /// <summary>
        /// Initializes the specified drive logic.
        /// </summary>
        /// <param name="driveLogic">The drive logic.</param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // Nothing is set up unless all four are present. Without a watch log,
            // StartUpdateWatchLogTimer never starts polling.
            if (this.DrvLogic != null && this.DrvData != null && this.DrvTree != null && this.TcLogic != null)
            {
                if (this.DrvData.WatchLog == null)
                {
                    this.DrvData.WatchLog = this.DrvLogic.NewWatchLog(this.DrvData, this.TcLogic.ProtocalType);
                }

                watchlog = this.DrvData.WatchLog;
                // An inverter channel keeps its own watch log, which replaces the drive-level one
                // assigned just above.
                if (this.DrvTree is DMInverterChannelType)
                {
                    if (((DMInverterChannelType)this.DrvTree).WatchLog == null)
                    {
                        ((DMInverterChannelType)this.DrvTree).WatchLog = this.DrvLogic.NewWatchLog(this.DrvTree, TcLogic.ProtocalType);
                    }

                    watchlog = ((DMInverterChannelType)this.DrvTree).WatchLog;
                }
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        /// <param name="eRequestMode">The e request mode.</param>
        /// <returns>
        /// true: 当刷新ui成功时；false: 当刷新ui失败时
        /// </returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }

                if (this.DrvData != null)
                {
                    // The drive's online state controls both the details and the polling: online
                    // starts the timer and offline stops it.
                    this.HasDetails = this.DrvData.Status.IsDriveOnline;
                    if (this.HasDetails)
                    {
                        // Polling still runs while the page is inactive. UpdateList then clears
                        // the items because the details are not visible.
                        this.DetailsVisibility = this.IsActive ? Visibility.Visible : Visibility.Collapsed;
                        this.StartUpdateWatchLogTimer();
                    }
                    else
                    {
                        this.StopUpdateWatchLogTimer();
                        this.DetailsVisibility = Visibility.Collapsed;
                    }

                    // Starting or stopping the timer changes IsTimerHold, so the binding is told
                    // to re-read it.
                    RaisePropertyChanged(nameof(this.IsTimerHold));
                }

                return true;
            }
            catch
            {
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// Changes to compatible type.
        /// </summary>
        /// <param name="state">The state.</param>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            // Remembers whether polling was running before the type change so that it can be
            // resumed once the change ends.
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                if (this.updateWatchLogTimer != null && !this.IsTimerHold)
                {
                    this.bCurUpdateWatchLogTimerOn = true;
                    this.StopUpdateWatchLogTimer();
                }
            }
            else
            {
                if (this.bCurUpdateWatchLogTimerOn)
                {
                    this.StartUpdateWatchLogTimer();
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Stops polling so that ticks no longer reach this instance after it is disposed.
            this.StopUpdateWatchLogTimer();
        }

        /// <summary>
        /// ブロック状態が変更されたので、各Pageを更新する
        /// </summary>
        /// <param name="tcDMDriveStatus">The tc dm drive statu.</param>
        /// <param name="statusProp">The status property.</param>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Only changes to the online flag matter to this page. Other status properties are
            // ignored.
            if (tcDMDriveStatus != null && statusProp == "IsDriveOnline")
            {
                await this.RefreshView();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is time hold.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is time hold; otherwise, <c>false</c>.
        /// </value>
        public bool IsTimerHold
        {
            get
            {
                // Paused means the timer exists, is stopped and will not resume after a running
                // update. Before the first start the timer is null, so this reads false.
                return this.updateWatchLogTimer != null && (!this.updateWatchLogTimer.IsEnabled) && !(this.isUpdatingWatchLog && this.resumeAfterUpdate);
            }

            set
            {
                if (this.updateWatchLogTimer != null)
                {
                    // Has no effect until the timer has been created. Setting true stops polling
                    // and setting false resumes it.
                    if (this.isUpdatingWatchLog)
                    {
                        if (this.resumeAfterUpdate != (!value))
                        {
                            this.resumeAfterUpdate = !value;
                            OnPropertyChanged(nameof(this.IsTimerHold));
                        }
                    }
                    else if (this.updateWatchLogTimer.IsEnabled != (!value))
                    {
                        this.updateWatchLogTimer.IsEnabled = !value;
                        OnPropertyChanged(nameof(this.IsTimerHold));
                    }
                }
            }
        }

        /// <summary>
        /// Initialize watch log update
        /// </summary>
        private void InitUpdateWatchLogTimer()
        {
            this.updateWatchLogTimer = new DispatcherTimer();
            // The interval is truncated to whole milliseconds, so 250.7 becomes 250.
            this.updateWatchLogTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)this.updateWatchLogInterval);
            this.updateWatchLogTimer.Tick += this.updateWatchLogTimer_Tick;
        }

        /// <summary>
        /// Updates the watch log list on each timer tick.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArg">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void updateWatchLogTimer_Tick(object sender, EventArgs eventArg)
        {
            // Stopping the timer while awaiting the update keeps ticks from overlapping. The timer
            // restarts afterwards, even if the update throws, unless it was stopped meanwhile.
            this.StopUpdateWatchLogTimer();
            this.isUpdatingWatchLog = true;
            this.resumeAfterUpdate = true;
            try
            {
                await this.UpdateList();
            }
            catch (Exception)
            {
            }
            this.isUpdatingWatchLog = false;
            if (this.resumeAfterUpdate)
            {
                this.StartUpdateWatchLogTimer();
            }
        }

        /// <summary>
        /// Stops watch log timer
        /// </summary>
        private void StopUpdateWatchLogTimer()
        {
            this.resumeAfterUpdate = false;
            if (this.updateWatchLogTimer != null && this.updateWatchLogTimer.IsEnabled)
            {
                this.updateWatchLogTimer.Stop();
            }
        }

        public double UpdateIntervals
        {
            get
            {
                // Every read pulls the current value from the watch log, so the cached field
                // follows it.
                if (this.watchlog != null)
                {
                    this.updateWatchLogInterval = this.watchlog.UpdateIntervalInMs;
                }

                return this.updateWatchLogInterval;
            }

            set
            {
                if (this.updateWatchLogInterval != value)
                {
                    if (this.watchlog != null)
                    {
                        this.watchlog.UpdateIntervalInMs = this.updateWatchLogInterval = value;
                    }

                    if (this.updateWatchLogTimer != null)
                    {
                        // A running timer picks up the new interval without being restarted.
                        this.updateWatchLogTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)this.updateWatchLogInterval);
                    }
                }
            }
        }

        /// <summary>
        /// Start watch log timer
        /// </summary>
        private void StartUpdateWatchLogTimer()
        {
            if (this.isUpdatingWatchLog)
            {
                this.resumeAfterUpdate = true;
                return;
            }

            if (this.updateWatchLogTimer == null)
            {
                this.InitUpdateWatchLogTimer();
            }

            if (this.updateWatchLogTimer != null && this.watchlog != null)
            {
                // Polling stays off while refreshes are being ignored. The timer is still created
                // so that a later call can start it.
                if (this.CanIgnoreRefreshView())
                {
                    return;
                }

                if (!this.updateWatchLogTimer.IsEnabled)
                {
                    this.updateWatchLogTimer.Start();
                }
            }
        }

        /// <summary>
        /// Updates the list.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task UpdateList()
        {
            try
            {
                // When the details are hidden the list is emptied. It is rebuilt on the first tick
                // after they become visible again.
                if (this.DetailsVisibility != Visibility.Visible)
                {
                    this.WatchLogItemVMs.Clear();
                    return;
                }

                if (this.TcLogic != null)
                {
                    await this.TcLogic.UpdateWatchLog(watchlog);
                    if (watchlog.WathLogItems != null && watchlog.WathLogItems.Count > 0)
                    {
                        foreach (TcDMDriveWatchLogItem watchlogItem in watchlog.WathLogItems)
                        {
                            // Items are matched by reference. An existing view model is updated in
                            // place, so its selection and hex setting survive each tick.
                            WatchLogItemViewModel vm = this.WatchLogItemVMs.FirstOrDefault(w => w.WatchLogItem == watchlogItem);
                            if (vm == null)
                            {
                                vm = new WatchLogItemViewModel(watchlogItem);
                                vm.PropertyChanged += WatchItemVM_PropertyChanged;
                                this.WatchLogItemVMs.Add(vm);
                            }
                            else
                            {
                                vm.RefreshView(watchlogItem);
                            }
                        }

                        // The index advances only when nothing was removed, because Remove shifts
                        // the later items down.
                        for (int i = 0; i < this.WatchLogItemVMs.Count;)
                        {
                            WatchLogItemViewModel vm = this.WatchLogItemVMs[i];
                            if (!watchlog.WathLogItems.Contains(vm.WatchLogItem))
                            {
                                this.WatchLogItemVMs.Remove(vm);
                                // Unsubscribes so that the removed view model no longer calls back
                                // into this page.
                                vm.PropertyChanged -= WatchItemVM_PropertyChanged;
                            }
                            else
                            {
                                ++i;
                            }
                        }
                    }
                    else
                    {
                        this.WatchLogItemVMs.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Watches the item vm property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private async void WatchItemVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only acts while paused. While polling, the next tick re-reads values in the new
                // format anyway.
                if (this.IsTimerHold && sender is WatchLogItemViewModel)
                {
                    WatchLogItemViewModel watchItemVM = (WatchLogItemViewModel)sender;

                    if (e.PropertyName == nameof(WatchLogItemViewModel.ShowValueInHex))
                    {
                        if (this.TcLogic != null)
                        {
                            await this.TcLogic.UpdateWatchLog(this.watchlog);
                        }

                        watchItemVM.RefreshView(watchItemVM.WatchLogItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region remove
        /// <summary>
        /// Gets a value indicating whether this instance is removable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is removable; otherwise, <c>false</c>.
        /// </value>
        public bool IsRemovable
        {
            get { return this.seletedWathLogitemVM != null; }
        }

        /// <summary>
        /// Gets the remove selected watch Log item command.
        /// </summary>
        /// <value>
        /// The remove selected watch Log item command.
        /// </value>
        public ICommand RemoveSelectedWatchLogItemCommand { get; private set; }

        /// <summary>
        /// Removes the selected watch Log item.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task RemoveSelectedWatchLogItem()
        {
            // Removal and reset are allowed only while polling is paused, so that a tick does not
            // rebuild the list at the same time.
            if (IsTimerHold && !this.isUpdatingWatchLog)
            {
                if (this.seletedWathLogitemVM != null)
                {
                    if (watchlog.WathLogItems != null && watchlog.WathLogItems.Count > 0)
                    {
                        // The item is removed from the watch log itself. UpdateList then drops its
                        // view model because the log no longer contains it.
                        if (watchlog.WathLogItems.Remove(this.seletedWathLogitemVM.WatchLogItem))
                        {
                            await this.UpdateList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the reset to default command.
        /// </summary>
        /// <value>
        /// The reset to default command.
        /// </value>
        public ICommand ResetToDefaultCommand
        {
            get
            {
                if (this.resetToDefaultCommand == null)
                {
                    this.resetToDefaultCommand = new RelayCommand(
                        async p =>
                        {
                            await this.ResetToDefaultWatchLog();
                        });
                }

                return this.resetToDefaultCommand;
            }
        }

        /// <summary>
        /// Resets to default watch Log.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task ResetToDefaultWatchLog()
        {
            if (IsTimerHold && !this.isUpdatingWatchLog)
            {
                if (this.TcLogic != null)
                {
                    // Replaces the watch log with a fresh one from the drive logic. For other tree
                    // types the current watch log is kept and the list is only refreshed.
                    if (this.DrvTree is TcDMDrive)
                    {
                        watchlog = this.DrvData.WatchLog = this.DrvLogic.NewWatchLog(this.DrvTree, this.TcLogic.ProtocalType);
                    }
                    else if (this.DrvTree is DMInverterChannelType)
                    {
                        watchlog = ((DMInverterChannelType)this.DrvTree).WatchLog = this.DrvLogic.NewWatchLog(this.DrvTree, this.TcLogic.ProtocalType);
                    }

                    await this.UpdateList();
                }
            }
        }
        #endregion
    }
}
