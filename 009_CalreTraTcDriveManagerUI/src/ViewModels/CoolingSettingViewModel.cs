using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Model class for data binding
    /// </summary>
    public class CoolingSettingViewModel : DeviceBasicSettingBaseViewModel
    {
        /// <summary>
        /// Parameterless constructor for the designer or XAML; it has no parent view model.
        /// </summary>
        public CoolingSettingViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Represents a seamless colleciton of parameter view models
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Constructor
        /// </summary>
        public CoolingSettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            // Selection and reset controls are hidden for this page, and it starts active.
            SelectVisibility = System.Windows.Visibility.Hidden;
            ResetVisibility = System.Windows.Visibility.Hidden;
            IsActive = true;
            
            // init command binding
            SetIsFanAppliedCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await SetIsFanApplied());
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get 
            {
                return Culture.Strings.Cooling;
            }
        }

        /// <summary>
        /// Initialize viewmodel by connecting it with an appropriate code level tc object coordinator.
        /// And initialize the selection/expansion/detailed expansion status
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="driveTree"></param>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            // Editors and the collector are set up only when a drive logic exists; without it the
            // fan properties stay null and the null-conditional reads below pass null on.
            if (DrvLogic != null)
            {
                ApplyFanText = DrvLogic.GetApplyFanText(DrvData);
                
                // Editors must be created before the collector is initialised, because the
                // collector is initialised with this view model after the three parameters have
                // been added to it.
                InitEditors();
                paraViewExColl.Init(this);
            }
        }

        /// <summary>
        /// <see cref="DMBaseViewModel.RefreshView"/>
        /// </summary>
        /// <param name="eRequestMode"></param>
        /// <returns></returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await paraViewExColl.RefreshView(eRequestMode, false);

            // Read after the parameter refresh so the flag reflects the freshly read fan behaviour
            // value rather than the previous one.
            IsFanApplied = GetIsFanApplied();

            // Summary is cleared to null rather than left stale when the fan is not applied, so a
            // refresh after switching the fan off removes the earlier text.
            Summary = (IsFanApplied) ? Culture.Strings.Fan_is_applied : null;

            return true;
        }

        /// <summary>
        /// Download data in the UI controls to target
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> Download()
        {
            // Any exception from the download is swallowed and reported as false, so callers see a
            // failed download rather than an exception.
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false; 

                // Parameter values are downloaded only while the details panel is shown; with it
                // hidden the method still returns true without writing anything.
                if (DetailsVisibility == Visibility.Visible)
                {
                    await paraViewExColl.Download(false);
                }

                return true;
            }
            catch
            {
            }

            return false;
        }

        #region fan configurations
        /// <summary>
        /// The fan behaviour view model
        /// </summary>
        public ParaViewModelEx Fanbehaviour { get; private set; }
        /// <summary>
        /// The fan switch on level view model
        /// </summary>
        public ParaViewModelEx FanSwitchOnLevel { get; private set; }
        /// <summary>
        /// The fan switch on temperature view model
        /// </summary>
        public ParaViewModelEx FanSwitchOnTemperature { get; private set; }

        #endregion fan configurations

        #region private functions
        /// <summary>
        /// Initialize the editors
        /// </summary>
        void InitEditors()
        {
            Fanbehaviour = new ParaViewModelEx(DriveManagerParaNames.FanZB8610_Behaviour, null);
            paraViewExColl.AddParaViewModelEx(Fanbehaviour);

            FanSwitchOnLevel = new ParaViewModelEx(DriveManagerParaNames.Fan_SwitchOnLevel, null);
            paraViewExColl.AddParaViewModelEx(FanSwitchOnLevel);

            FanSwitchOnTemperature = new ParaViewModelEx(DriveManagerParaNames.Fan_SwitchOnTemperature, null);
            paraViewExColl.AddParaViewModelEx(FanSwitchOnTemperature);

            // Subscribed once per call; calling Init again would add the three parameters and this
            // handler a second time.
            paraViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;
        }

        /// <summary>
        /// Handles the <see cref="DMParaViewModelExCollector.ParaExViewModelPropertyChanged"/> event
        /// </summary>
        /// <param name="sender"><see cref="ParaViewModelEx"/></param>
        /// <param name="e"></param>
        void paraViewExColl_ParaExViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of SetValue on the fan behaviour parameter affects whether the fan
            // counts as applied; the other two fan parameters are ignored here.
            if (sender is ParaViewModelEx && e.PropertyName == "SetValue" && sender == Fanbehaviour)
            {
                RaisePropertyChanged("IsFanApplied");
            }
        }
        #endregion private functions

        #region ApplyFanText Property
        /// <summary>
        /// The fan turn on condition text
        /// </summary>
        public string ApplyFanText
        {
            get { return applyFanText; }
            set { SetProperty(ref applyFanText, value); }
        }
        private string applyFanText;
        #endregion ApplyFanText Property

        #region IsFanApplied Property
        /// <summary>
        /// The flag indicates if fan settings is applied
        /// </summary>
        public bool IsFanApplied
        {
            get { return isFanApplied; }
            set { SetProperty(ref isFanApplied, value); }
        }
        private bool isFanApplied;
        /// <summary>
        /// Gets the fan applied setting in the view model
        /// </summary>
        /// <returns></returns>
        private bool GetIsFanApplied()
        {
            if (TcLogic != null)
            {
                return TcLogic.IsFanApplied(DrvTree, Fanbehaviour?.ParaData);
            }

            return false;
        }

        /// <summary>
        /// Command to set if fan is applied
        /// </summary>
        public ICommand SetIsFanAppliedCommand { get; private set; }

        /// <summary>
        /// Applies fan on off in the view model
        /// </summary>
        /// <returns></returns>
        private async Task SetIsFanApplied()
        {
            if (TcLogic != null)
            {
                // The current field value is passed, which the command's binding has already set,
                // so it is the state the user just chose rather than a freshly read one.
                if (TcLogic.ApplyFanOnOff(DrvTree, Fanbehaviour?.ParaData, isFanApplied))
                {
                    // For these two helper types a power settings change is raised on the drive
                    // logic instead of refreshing this view directly.
                    if (TcLogic.TcDriveHelper is EL70xxTcHelper || TcLogic.TcDriveHelper is ELNewStepperDriveHelper)
                    {
                        DrvLogic.RaisePowerSettingsChanged(DrvTree);
                    }
                    else
                    {
                        await RefreshView();
                    }
                }
            }
        }
        #endregion IsFanApplied Property
    }
}
