/*
 * Manages the safety page of a drive channel. It loads safety settings through the shared logic
 * object and mirrors each configured safety function as one child view model. It keeps one child
 * selected and active. Adding or removing a function goes through the logic object, followed by a
 * full refresh. The refresh rebuilds the child list in type-then-name order and restores the
 * previous selection by Id when possible.
 */
using System;
using System.Collections.Generic;
using CalreTra.TcDriveManagerUI.ViewModels;
using Privalix.TcDriveUICommon.ViewModels;
using Privalix.TcDriveUICommon;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SafetySettingViewModel:BasicSettingBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Starts as true until Init sets it from the list of supported functions.
        /// </summary>
        private bool bIsSafetySupported = true;

        private ObservableCollection<SafetyFunctionViewModel> safetyFunctionVMs = new ObservableCollection<SafetyFunctionViewModel>();
        private SafetyFunctionViewModel selectedSafetyFunctionVM;

        private ICommand changeSelectedSafetyFunctionVMCommand;
        #endregion
        #region Constructor
        public SafetySettingViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// The remove command ignores any parameter that is not a safety function view model, and
        /// the select command can execute only for one.
        /// </summary>
        public SafetySettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            AddSafetyFunctionCommand = new RelayCommand(new Action<object>(async p => await AddSafetyFunction()));
            RemoveSafetyFunctionCommand = new RelayCommand(new Action<object>(async p =>
            {
                if (p is SafetyFunctionViewModel)
                    await RemoveSafetyFunction(((SafetyFunctionViewModel)p).Id);
            }));
            changeSelectedSafetyFunctionVMCommand = new RelayCommand(p => ChangeSelectedSafetyFunctionVM((SafetyFunctionViewModel)p), p => p is SafetyFunctionViewModel);
        }
        #endregion

        #region Properties
        public SafetySettings SafetySettings
        {
            // Null while no drive channel is available.
            get { return DrvChannel != null ? DrvChannel.SafetySettings : null; }
        }
        #endregion

        #region DMBaseViewModel

        public string Name
        {
            get { return "Safety"; }
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            TcLogic.InitSafetySettings(DrvTree, DrvLogic, DrvData);
            // Supported only when at least one safety function type is offered; HasDetails follows
            // the same flag.
            IsSafetySupported = SafetySettings != null && SafetySettings.SupportedSafetyFunctions != null && SafetySettings.SupportedSafetyFunctions.Count > 0;
            HasDetails = IsSafetySupported;
        }

        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Nothing else is refreshed if the base refresh reports failure.
            bool bRet = await base.RefreshView(eRequestMode);
            if (!bRet)
            {
                return false;
            }
            // RefreshPages already refreshes the selection, so the selected child is refreshed a
            // second time below, after the visibility update.
            await RefreshPages();
            RaisePropertyChanged("AddSafetyFunctionVisibility");
            if (SelectedSafetyFunctionVM != null)
            {
                await SelectedSafetyFunctionVM.RefreshView();
            }
            return true;
        }

        internal async Task RefreshPages()
        {
            try
            {
                // Reloads the settings from the drive tree before the child list is matched
                // against them.
                TcLogic.UpdateSafetySettings(DrvTree);
                if (SafetySettings != null)
                {
                    // The index advances only when nothing was removed, because a removal shifts
                    // the next item into the current slot.
                    for (int i = 0; i < SafetyFunctionVMs.Count; )
                    {
                        SafetyFunctionViewModel safetyFunctionVM = SafetyFunctionVMs[i];
                        if (!SafetySettings.SafetyFunctions.Exists(f => f == safetyFunctionVM.SafetyFunction))
                        {
                            SafetyFunctionVMs.Remove(safetyFunctionVM);
                        }
                        else
                        {
                            ++i;
                        }
                    }
                    foreach (SafetyFunction function in SafetySettings.SafetyFunctions)
                    {
                        // A function counts as new when no child wraps an equal function; each new
                        // child is initialized before it is added.
                        if (SafetyFunctionVMs.FirstOrDefault(p => p.SafetyFunction.Equals(function)) == null)
                        {
                            SafetyFunctionViewModel safetyFunctionVM = new SafetyFunctionViewModel(this, function);
                            safetyFunctionVM.Init(DrvLogic, DrvTree);
                            SafetyFunctionVMs.Add(safetyFunctionVM);
                        }
                    }
                    // Replaced by a new collection sorted by function type and then by name, so
                    // the property setter announces the whole list.
                    SafetyFunctionVMs = new ObservableCollection<SafetyFunctionViewModel>(SafetyFunctionVMs.OrderBy(p => p.SafetyFunction.SafetyFunctionType).ThenBy(p => p.SafetyFunction.Name));
                    if (SafetyFunctionVMs.Count == 0)
                    {
                        SelectedSafetyFunctionVM = null;
                        return;
                    }
                    else
                    {
                        // Id 0 is used when nothing was selected; if no child has the wanted Id,
                        // for example because the selected function was removed, the first child
                        // in sorted order is selected.
                        int nId = SelectedSafetyFunctionVM != null ? SelectedSafetyFunctionVM.Id : 0;
                        SafetyFunctionViewModel safetyFunctionVM = SafetyFunctionVMs.FirstOrDefault(p => p.Id == nId);
                        SelectedSafetyFunctionVM = safetyFunctionVM != null ? safetyFunctionVM : SafetyFunctionVMs.First();
                    }
                    await SelectedSafetyFunctionVM.RefreshView();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so RefreshView still returns true afterwards.
                WriteReport(ex);
            }
        }
        #endregion

        #region Safety properties
        public bool IsSafetySupported
        {
            get { return bIsSafetySupported; }
            set { SetProperty(ref bIsSafetySupported, value); }
        }

        /// <summary>
        /// Not announced by the refresh itself; adding and removing raise it after refreshing.
        /// </summary>
        public bool IsFirstStep
        {
            get
            {
                return SafetyFunctionVMs == null || SafetyFunctionVMs.Count == 0;
            }
        }

        public Visibility AddSafetyFunctionVisibility
        {
            get
            {
                // Reads the settings fresh from the logic object rather than through the
                // SafetySettings property.
                SafetySettings safetySettings = TcLogic.GetSafetySettings(DrvTree);
                // Hidden when settings are missing or every supported function is already
                // configured, for example 2 of 2.
                if (safetySettings == null || safetySettings.SupportedSafetyFunctions == null || safetySettings.SafetyFunctions == null || safetySettings.SafetyFunctions.Count >= safetySettings.SupportedSafetyFunctions.Count)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public ICommand AddSafetyFunctionCommand { get; private set; }
        private async Task AddSafetyFunction()
        {
            if (TcLogic != null)
            {
                // The function is created in the settings, and the full refresh then builds its
                // child view model.
                TcLogic.AddSafetyFunction(DrvTree, DrvData, DrvLogic);
                await RefreshView();
                RaisePropertyChanged("IsFirstStep");
            }
        }

        public ICommand RemoveSafetyFunctionCommand { get; private set; }
        private async Task RemoveSafetyFunction(int nSafetyFunctionId)
        {
            if (TcLogic != null)
            {
                // Removal is by Id; the refresh then drops the matching child and picks a new
                // selection if needed.
                TcLogic.RemoveSafetyFunction(DrvTree, nSafetyFunctionId);
                await RefreshView();
                RaisePropertyChanged("IsFirstStep");
            }
        }

        public ObservableCollection<SafetyFunctionViewModel> SafetyFunctionVMs
        {
            get { return safetyFunctionVMs; }
            set { SetProperty(ref safetyFunctionVMs, value); }
        }

        public SafetyFunctionViewModel SelectedSafetyFunctionVM
        {
            get { return selectedSafetyFunctionVM; }
            set
            {
                if (selectedSafetyFunctionVM != value)
                {
                    // Deactivating the old selection before activating the new one means a switch
                    // never leaves both marked active.
                    if (selectedSafetyFunctionVM != null)
                        selectedSafetyFunctionVM.IsActive = false;

                    selectedSafetyFunctionVM = value;

                    if (selectedSafetyFunctionVM != null)
                        selectedSafetyFunctionVM.IsActive = true;

                    OnPropertyChanged("SelectedSafetyFunctionVM");
                }
            }
        }

        public ICommand ChangeSelectedSafetyFunctionVMCommand
        {
            get { return changeSelectedSafetyFunctionVMCommand; }
        }

        private void ChangeSelectedSafetyFunctionVM(SafetyFunctionViewModel viewModel)
        {
            // A child not yet in the list is appended before selection, and the lookup then
            // returns that same instance.
            if (!SafetyFunctionVMs.Contains(viewModel))
            {
                SafetyFunctionVMs.Add(viewModel);
            }
            SelectedSafetyFunctionVM = SafetyFunctionVMs.FirstOrDefault(vm => vm == viewModel); ;
        }
        #endregion
    }
}
