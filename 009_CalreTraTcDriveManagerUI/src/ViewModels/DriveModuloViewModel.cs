/*
 * View model for a drive channel's modulo settings: it switches modulo on or off, picks where the
 * drive stores modulo data, and edits the modulo value in two linked forms, raw drive increments
 * and the NC application value. Init must run first; it binds the channel and its Modulo model,
 * builds the extended parameter editors and subscribes to DrvLogic.DataContentChanged. Each setter
 * command writes through TcLogic, re-reads the drive value into drvModulo and copies it back into
 * the bound fields. It then refreshes the parent view when the parent implements
 * IShouldRefreshNCView, and itself otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DriveModuloViewModel : DMBaseViewModel
    {
        public DriveModuloViewModel() : this(null)
        {
        }

        private DMInverterChannelType DrvChannel;
        private DriveModuloType drvModulo;

        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        private bool isExtendedFunc;
        public bool IsExtendedFunc { get => isExtendedFunc; set => SetProperty(ref isExtendedFunc, value); }

        public ParaViewModelEx ModuloReminderNumVM { get; private set; } = null;
        public ParaViewModelEx ModuloReminderDenomVM { get; private set; } = null;
        public ParaViewModelEx ModuloScheduleSaveVM { get; private set; } = null;

        /// <summary>
        /// Builds the three extended editors only when DrvData's ProductRevision matches the
        /// DriveLogic.AX5xxx pattern. Each editor is tied to the channel id when DrvTree is a
        /// DMInverterChannelType, and to null otherwise. All three are registered in paraViewExColl
        /// before its Init, so refreshes and downloads of the collector reach every editor.
        /// </summary>
        void InitEditors()
        {
            IsExtendedFunc = DrvData == null ? false : Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx);
            if (IsExtendedFunc)
            {
                int? nFxId = null;
                if ((DrvTree != null) && (DrvTree is DMInverterChannelType))
                {
                    nFxId = (DrvTree as DMInverterChannelType).ChnId;
                }

                ParaViewModelEx t;
                t = new ParaViewModelEx(DriveManagerParaNames.Modulo_Reminder_Num, nFxId);
                // The numerator and denominator editors hide their display names, while the
                // schedule-save editor below shows its name.
                t.DisplayNameVisibility = Visibility.Collapsed;
                paraViewExColl.AddParaViewModelEx(t);
                this.ModuloReminderNumVM = t;

                t = new ParaViewModelEx(DriveManagerParaNames.Modulo_Reminder_Denom, nFxId);
                t.DisplayNameVisibility = Visibility.Collapsed;
                paraViewExColl.AddParaViewModelEx(t);
                this.ModuloReminderDenomVM = t;

                t = new ParaViewModelEx(DriveManagerParaNames.Modulo_ScheduleSave, nFxId);
                t.DisplayNameVisibility = Visibility.Visible;
                paraViewExColl.AddParaViewModelEx(t);
                this.ModuloScheduleSaveVM = t;

                paraViewExColl.Init(this);
            }
        }

        public DriveModuloViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Drive_modulo_settings;

            SetDriveModuloValueIncCommand = new RelayCommand(async (p) => await SetDriveModuloValueInc());
            SetNcModuloValueCommand = new RelayCommand(async (p) => await SetNcModuloValue());
            SetSelectedModuloDataStorageCommand = new RelayCommand(async (p) => await SetSelectedModuloDataStorage());

            IsActive = true; //for Refresh
        }

        /// <summary>
        /// Int32.MaxValue is also what GetDriveModuloValueInc returns when the drive value cannot
        /// be read, so the field keeps that value until a read succeeds.
        /// </summary>
        private long drvModuloValueInc = Int32.MaxValue;

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // base.Init runs before InitEditors and InitResetModuloDataStorages, both of which
            // read DrvData and DrvTree.
            base.Init(driveLogic, idrvTree);

            if (idrvTree is DMInverterChannelType)
            {
                InitEditors();

                DrvChannel = idrvTree as DMInverterChannelType;
                drvModulo = DrvChannel.Modulo;
                // A channel without a Modulo gets a new one assigned to it, so drvModulo and
                // DrvChannel.Modulo are the same object that later TcLogic reads fill.
                if (drvModulo == null)
                {
                    DrvChannel.Modulo = drvModulo = new DriveModuloType();
                }
                InitResetModuloDataStorages();
            }
            if (DrvLogic != null)
            {
                DrvLogic.DataContentChanged += DrvLogic_DataContentChanged;
            }
        }

        private void DrvLogic_DataContentChanged(object sender, EventArgs e)
        {
            // Only changes raised for this view's own tree are handled. The NC value is recomputed
            // from the current DriveModuloValueInc; the increments themselves are not re-read
            // here.
            DispatchIfNecessary(async () =>
            {
                if (sender == DrvTree)
                {
                    InitResetModuloDataStorages();
                    SelectedModuloDataStorage = await GetSelectedModuloDataStorage();
                    ncModuloValue = GetNcModuloValue();
                    RaisePropertyChanged(nameof(NcModuloValue));
                    RaisePropertyChanged(nameof(NcUnit));
                }
            });
        }

        /// <summary>
        /// Returns true whenever the view may refresh and DrvLogic is set, even if TcLogic is null
        /// and nothing was reloaded.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if ((!CanIgnoreRefreshView() && (DrvLogic != null)))
            {
                if (TcLogic != null)
                {
                    isModuloOn = drvModulo?.IsModuloOn ?? false;
                    OnPropertyChanged(nameof(IsModuloOn));

                    SelectedModuloDataStorage = await GetSelectedModuloDataStorage();
                    // The increments must be read before GetNcModuloValue, which converts
                    // DriveModuloValueInc into the NC value.
                    drvModuloValueInc = await GetDriveModuloValueInc();
                    RaisePropertyChanged(nameof(DriveModuloValueInc));

                    PageInfo = IsModuloOn ? Strings.Drive_modulo_is_configurated_t : string.Empty;
                    ncModuloValue = GetNcModuloValue();
                    RaisePropertyChanged(nameof(NcModuloValue));
                    RaisePropertyChanged(nameof(NcUnit));

                    await paraViewExColl.RefreshView(eRequestMode, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the extended editors only when modulo is on and the section is expanded, and
        /// returns true only in that case. Any exception is swallowed and reported as false.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (!CanIgnoreRefreshView() && (DrvLogic != null))
                {
                    if (IsModuloOn && IsExpanded)
                    {
                        if (paraViewExColl != null)
                        {
                            await paraViewExColl.Download(false);
                        }
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        private bool isExpanded;
        public bool IsExpanded { get => isExpanded; set => SetProperty(ref isExpanded, value); }

        private ObservableCollection<DriveModuloDataStorageMode> moduloDataStorages = new ObservableCollection<DriveModuloDataStorageMode>();
        public ObservableCollection<DriveModuloDataStorageMode> ModuloDataStorages { get => moduloDataStorages; }

        private int nWorkBlock;

        /// <summary>
        /// Rebuilds the storage-mode choices in place so that the bound ObservableCollection
        /// instance stays the same. Function and Function_without_It_required are always offered.
        /// any_Function is added only when the block at index nWorkBlock has a feedback whose use
        /// is any_function; if that lookup throws, the option is left out.
        /// </summary>
        private void InitResetModuloDataStorages()
        {
            IsDriveModuloStorageVisible = TcLogic == null ? false : TcLogic.IsDriveModuloStorageAvailable(DrvTree);
            IsModuloOnVisible = (DrvData != null) && Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx);

            bool hasAnyFunc = false;
            try
            {
                hasAnyFunc = DrvChannel != null && DrvChannel.Block[nWorkBlock].Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.any_function) != null;
            }
            catch { /* no error message here */ }

            moduloDataStorages.Clear();
            moduloDataStorages.Add(DriveModuloDataStorageMode.Function);
            moduloDataStorages.Add(DriveModuloDataStorageMode.Function_without_It_required);
            if (hasAnyFunc)
            {
                moduloDataStorages.Add(DriveModuloDataStorageMode.any_Function);
            }
        }

        private bool isModuloOn;
        public bool IsModuloOn { get => isModuloOn; set => SetProperty(ref isModuloOn, value); }

        private ICommand setModuloOnOffCommand;
        public ICommand SetIsModuloOnCommand
        {
            get
            {
                if (setModuloOnOffCommand == null)
                    setModuloOnOffCommand = new RelayCommand(async (p) => await SetIsModuloOn());
                return setModuloOnOffCommand;
            }
        }

        /// <summary>
        /// isModuloOn already holds the value the view set, and it is written as 1 or 0. Whatever
        /// the outcome, the value is read back from the drive, so a rejected or failed write falls
        /// back to the drive's actual state.
        /// </summary>
        private async Task SetIsModuloOn()
        {
            if ((TcLogic != null) && (drvModulo != null))
            {
                var vret = TcLogic.TrySetDriveManagerParameter(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_IsOn, Convert.ToDouble(isModuloOn));
                if (vret != null)
                {
                    if (vret.IsValid)
                    {
                        AxisMainBuilderHelper.ShowAxisMainResultOutputAndConfigAxisMain(TcLogic, DrvChannel, 0, AxisMainBuilderCause.DriveModulo_OnOff, Strings.Drive_modulo);
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, vret.ErrMessage, Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }

                if (await TcLogic.TryUpdateDMParaWithDrivePara(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_IsOn, WhichValue.SetValue))
                {
                    isModuloOn = drvModulo.IsModuloOn;
                }
            }
            OnPropertyChanged(nameof(IsModuloOn));
            await RefreshSelfAndParentVM(); //due to cyclic command call mechanism is not finished at this point, MyDriveVM is not synced immediately
        }

        /// <summary>
        /// A parent that implements IShouldRefreshNCView handles the refresh instead of this view,
        /// so this view's RefreshView runs only when no such parent exists.
        /// </summary>
        private async Task RefreshSelfAndParentVM()
        {
            if ((ParentVM != null) && (ParentVM is IShouldRefreshNCView))
            {
                await ((IShouldRefreshNCView)ParentVM).RefreshNCRlatedView();
            }
            else
            {
                await RefreshView();
            }
        }

        private enum SetModuloValueOption
        {
            Drive,
            NC,
        }

        public bool IsModuloOnVisible { get; private set; }

        private DriveModuloDataStorageMode drvModuloDataStorageMode;
        public DriveModuloDataStorageMode SelectedModuloDataStorage { get => drvModuloDataStorageMode; set => SetProperty(ref drvModuloDataStorageMode, value); }

        /// <summary>
        /// Falls back to Function when TcLogic is missing or the drive read fails.
        /// </summary>
        private async Task<DriveModuloDataStorageMode> GetSelectedModuloDataStorage()
        {
            if (TcLogic != null)
            {
                if (await TcLogic.TryUpdateDMParaWithDrivePara(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_DataStorage, WhichValue.SetValue))
                {
                    return drvModulo.ModuloDataStorage;
                }
            }
            return DriveModuloDataStorageMode.Function;
        }

        public ICommand SetSelectedModuloDataStorageCommand { get; private set; }
        /// <summary>
        /// Sends the enum value of the mode the view selected, cast to double. Only after a valid
        /// write are the selection and IsModuloOn re-read and the views refreshed; an invalid write
        /// shows the error and leaves the selection unchanged.
        /// </summary>
        private async Task SetSelectedModuloDataStorage()
        {
            if (TcLogic != null && (drvModulo != null))
            {
                VerifyResult vret = TcLogic.TrySetDriveManagerParameter(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_DataStorage, (double)drvModuloDataStorageMode);
                if(vret != null)
                {
                    if(vret.IsValid)
                    {
                        AxisMainBuilderHelper.ShowAxisMainResultOutputAndConfigAxisMain(TcLogic, DrvChannel, 0, AxisMainBuilderCause.DriveModulo_StorageMode, Strings.Drive_modulo_data_storage_mode);

                        SelectedModuloDataStorage = await GetSelectedModuloDataStorage();
                        RaisePropertyChanged(nameof(ModuloDataStorages));

                        if (drvModulo != null)
                        {
                            isModuloOn = drvModulo.IsModuloOn;
                        }
                        OnPropertyChanged(nameof(IsModuloOn));
                        await RefreshSelfAndParentVM(); //due to cyclic command call mechanism is not finished at this point, MyDriveVM is not synced immediately
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, vret.ErrMessage, Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }
            }
        }

        public bool IsDriveModuloStorageVisible { get; private set; }

        public long DriveModuloValueInc { get => drvModuloValueInc; set => SetProperty(ref drvModuloValueInc, value); }

        /// <summary>
        /// The drive's ModuloValue is truncated to long; Int32.MaxValue is the fallback.
        /// </summary>
        private async Task<long> GetDriveModuloValueInc()
        {
            if ((drvModulo != null) && (TcLogic != null))
            {
                if (await TcLogic.TryUpdateDMParaWithDrivePara(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_Value, WhichValue.SetValue))
                {
                    return (long)drvModulo.ModuloValue;
                }
            }
            return Int32.MaxValue;
        }

        public ICommand SetDriveModuloValueIncCommand { get; private set; }
        /// <summary>
        /// An edit in drive increments is first converted into the NC value and then goes through
        /// the same path as an NC edit, so both commands end in a single write through
        /// SetApplicationModuloValue.
        /// </summary>
        private async Task SetDriveModuloValueInc()
        {
            ncModuloValue = GetNcModuloValue();
            await SetNcModuloValue();
        }

        private double ncModuloValue;
        public double NcModuloValue { get => ncModuloValue; set => SetProperty(ref ncModuloValue, value); }

        private double GetNcModuloValue()
        {
            if (TcLogic != null)
            {
                return TcLogic.GetApplicationModuloValue(DrvTree, DriveModuloValueInc);
            }
            return 0;
        }

        public ICommand SetNcModuloValueCommand { get; private set; }
        /// <summary>
        /// The new value is written only while the model reports modulo on. The read-back of
        /// Modulo_Value runs in either case and refreshes both the increments and the NC value, so
        /// the view always shows the drive's value afterwards.
        /// </summary>
        private async Task SetNcModuloValue()
        {
            if (drvModulo == null)
                return;

            if (TcLogic != null)
            {
                if (drvModulo != null)
                {
                    if (drvModulo.IsModuloOn)
                    {
                        var vret = TcLogic.SetApplicationModuloValue(DrvTree, ncModuloValue);
                        if (vret != null)
                        {
                            if (!vret.IsValid)
                            {
                                MessageBox.Show(Application.Current.MainWindow, vret.ErrMessage, Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    }

                    await TcLogic.TryUpdateDMParaWithDrivePara(DrvChannel, drvModulo, DriveManagerParaNames.Modulo_Value, WhichValue.SetValue);
                    drvModuloValueInc = (long)drvModulo.ModuloValue;
                    RaisePropertyChanged(nameof(DriveModuloValueInc));
                    ncModuloValue = GetNcModuloValue();
                    RaisePropertyChanged(nameof(NcModuloValue));

                    await RefreshSelfAndParentVM(); //due to cyclic command call mechanism is not finished at this point, MyDriveVM is not synced immediately
                }
            }
        }

        /// <summary>
        /// Taken from the Load of block 0. A missing link gives null, and an exception, such as one
        /// from an empty Block, gives an empty string.
        /// </summary>
        public string NcUnit
        {
            get
            {
                try
                {
                    return DrvChannel?.Block?[0]?.Load?.FeedConstantUnit;
                }
                catch
                {

                }
                return string.Empty;
            }
        }
    }
}
