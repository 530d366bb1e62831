/*
 * Drives the flat-list editor for one sync-manager group of PDO entries: the view binds the
 * available and included entry lists and their selections, and the add, remove and oversampling
 * commands act on the enabled entries of those selections. Each command changes entries through
 * their IsIncluded flag or through SetOversampling. When something changed, the command asks the
 * parent ProcessDataViewModel to save the configuration. The enable and visibility properties are
 * computed from the current selections, so the selection setters raise their change notifications.
 * Oversampling options appear only when the group was created with oversampling support, and the
 * oversampling dialog needs drive and sync-unit cycle times from the parent's TcLogic.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMPdoGroupViewModel : ObservableObject
    {
        /// <summary>
        /// Owner that supplies SaveConfig, TcLogic and DrvTree; each command that changes entries
        /// ends by saving through it.
        /// </summary>
        ProcessDataViewModel parent;

        /// <summary>
        /// sm and name stay fixed for the object's life, and isOversamplingSupported gates both
        /// oversampling commands and is never changed afterwards. All lists start empty and are
        /// filled from outside this class.
        /// </summary>
        public DMPdoGroupViewModel(ProcessDataViewModel parent, int sm, string name, bool isOversamplingSupported)
        {
            this.parent = parent;
            SM = sm;
            GroupName = name;
            this.isOversamplingSupported = isOversamplingSupported;
            PDOList = new ObservableCollection<DMPdoViewModel>();

            AvailableEntryVMs = new ObservableCollection<DMPdoEntryViewModel>();
            IncludedEntryVMs = new ObservableCollection<DMPdoEntryViewModel>();
            // Add and remove commands are created here, while the two oversampling commands below
            // are created lazily on their first get.
            AddEntriesCommand = new RelayCommand(async p => await AddSelecetedEntries());
            RemoveEntriesCommand = new RelayCommand(async p => await RemoveSelecetedEntries());
        }

        public int SM { get; private set; }
        public string GroupName { get; private set; }

        bool isUIExpanded;
        public bool IsUIExpanded
        {
            get
            {
                return isUIExpanded;
            }
            set
            {
                SetProperty(ref isUIExpanded, value);
            }
        }

        public ObservableCollection<DMPdoViewModel> PDOList { get; private set; }

        #region The following properties are used for Flat List View
        /// <summary>
        /// Starts as true, so the flat-list layout is the default.
        /// </summary>
        bool isFlatListView = true;
        public bool IsFlatListView
        {
            get
            {
                return isFlatListView;
            }
            set
            {
                SetProperty(ref isFlatListView, value);
            }
        }

        public ObservableCollection<DMPdoEntryViewModel> AvailableEntryVMs { get; private set; }

        IList selAvailableEntryItems;
        public IList SelectedAvailableEntryItems
        {
            get
            {
                return selAvailableEntryItems;
            }
            set
            {
                // Stores the new selection without an equality check, so every set raises all
                // three notifications; IsAddEntriesEnabled and IsAddOversampleEntryVisible are
                // derived from this list and have no setters of their own.
                selAvailableEntryItems = value;
                OnPropertyChanged(nameof(SelectedAvailableEntryItems));
                RaisePropertyChanged(nameof(IsAddEntriesEnabled));
                RaisePropertyChanged(nameof(IsAddOversampleEntryVisible));
            }
        }

        public ObservableCollection<DMPdoEntryViewModel> IncludedEntryVMs { get; private set; }

        IList selIncludedEntryItems;
        public IList SelectedIncludedEntryItems
        {
            get
            {
                return selIncludedEntryItems;
            }
            set
            {
                // Same pattern as the available selection: IsRemoveEntriesEnabled and
                // IsOversampleEntryVisible depend on this list and are re-raised on every set.
                selIncludedEntryItems = value;
                OnPropertyChanged(nameof(SelectedIncludedEntryItems));
                RaisePropertyChanged(nameof(IsRemoveEntriesEnabled));
                RaisePropertyChanged(nameof(IsOversampleEntryVisible));
            }
        }

        public ICommand AddEntriesCommand { get; private set; }
        public ICommand RemoveEntriesCommand { get; private set; }

        /// <summary>
        /// Counts selected items that are DMPdoEntryViewModel and enabled; items of other types and
        /// disabled entries are ignored, and a null selection counts as 0. Example: three selected
        /// entries with one disabled give 2. The list is passed by ref but only read.
        /// </summary>
        int EnableAddOrRemoveCount(ref IList entryItems)
        {
            if (entryItems == null) return 0;

            int nCount = 0;
            foreach (var item in entryItems)
            {
                if (item is DMPdoEntryViewModel && ((DMPdoEntryViewModel)item).IsEnabled)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        public bool IsAddEntriesEnabled
        {
            get
            {
                return EnableAddOrRemoveCount(ref selAvailableEntryItems) > 0;
            }
        }

        public bool IsRemoveEntriesEnabled
        {
            get
            {
                return EnableAddOrRemoveCount(ref selIncludedEntryItems) > 0;
            }
        }

        /// <summary>
        /// Marks each enabled selected entry as included, then reads the MaxEntryNumberInfo of that
        /// entry's PDO. Entries whose PDO has such info feed a message, one line per PDO; the rest
        /// are counted, and the configuration is saved only when that count is above 0. Example:
        /// two entries of one PDO with info set and one entry of another PDO without it give one
        /// message line and one save.
        /// </summary>
        async Task AddSelecetedEntries()
        {
            try
            {
                if (selAvailableEntryItems != null && selAvailableEntryItems.Count > 0)
                {
                    int ExitentCount = 0;

                    List<DMPdoViewModel> MaxEntryDmPdoVMItems = new List<DMPdoViewModel>();
                    var maxLenSB = new StringBuilder();
                    foreach (var item in selAvailableEntryItems)
                    {
                        var entryVM = item as DMPdoEntryViewModel;
                        if (entryVM.IsEnabled)
                        {
                            entryVM.IsIncluded = true;

                            if (!string.IsNullOrEmpty(entryVM.DMPdoVM.MaxEntryNumberInfo))
                            {
                                // The Contains check keeps a single message line per PDO even when
                                // several of its entries are selected.
                                if (MaxEntryDmPdoVMItems.Contains(entryVM.DMPdoVM) == false)
                                {
                                    MaxEntryDmPdoVMItems.Add(entryVM.DMPdoVM);
                                    maxLenSB.AppendLine($"{entryVM.DMPdoVM.DisplayName}: {entryVM.DMPdoVM.MaxEntryNumberInfo}");
                                }
                            }
                            else
                            {
                                ExitentCount++;
                            }
                        }
                    }
                    if (ExitentCount > 0)
                    {
                        await parent.SaveConfig();
                    }
                    if (maxLenSB.Length > 0)
                    {
                        // The message comes after any save and uses the group name as its caption.
                        MessageBox.Show(Application.Current.MainWindow, maxLenSB.ToString(), GroupName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears IsIncluded on each enabled selected entry and saves only if at least one entry
        /// was changed; disabled entries in the selection stay included.
        /// </summary>
        async Task RemoveSelecetedEntries()
        {
            if (selIncludedEntryItems != null && selIncludedEntryItems.Count > 0)
            {
                int enabledCount = 0;

                foreach (var item in selIncludedEntryItems)
                {
                    var entryVM = item as DMPdoEntryViewModel;
                    if (entryVM.IsEnabled)
                    {
                        entryVM.IsIncluded = false;
                        enabledCount++;
                    }
                }

                if (enabledCount > 0)
                {
                    await parent.SaveConfig();
                }
            }
        }

        bool isOversamplingSupported;
        /// <summary>
        /// True only when exactly one enabled entry is selected in the available list and the group
        /// supports oversampling; one enabled entry plus any number of disabled ones still counts
        /// as one.
        /// </summary>
        public bool IsAddOversampleEntryVisible
        {
            get
            {
                return (EnableAddOrRemoveCount(ref selAvailableEntryItems) == 1) && isOversamplingSupported;
            }
        }

        ICommand addOversampleEntryCmd;
        public ICommand AddOversampleEntryCommand
        {
            get
            {
                if (addOversampleEntryCmd == null)
                {
                    addOversampleEntryCmd = new RelayCommand(async p => await AddOversampleEntry());
                }
                return addOversampleEntryCmd;
            }
        }

        async Task AddOversampleEntry()
        {
            // Re-checks visibility because the command can run after the selection changed. The
            // dialog is shown for the single enabled item in the selection.
            if (IsAddOversampleEntryVisible && ShowOversampleConfigDialog(selAvailableEntryItems.OfType<DMPdoEntryViewModel>().First(e => e.IsEnabled)))
            {
                await parent.SaveConfig();
            }
        }

        public bool IsOversampleEntryVisible
        {
            get
            {
                // The && chain short-circuits, so the cast of item 0 runs only after a count of 1
                // has shown the list is non-null and non-empty. It also requires that first item
                // itself to be enabled, which rules out a selection whose single enabled entry is
                // not at index 0.
                return (EnableAddOrRemoveCount(ref selIncludedEntryItems) == 1) && isOversamplingSupported && ((DMPdoEntryViewModel)selIncludedEntryItems[0]).IsEnabled;
            }
        }

        ICommand oversampleEntryCommand;
        public ICommand OversampleEntryCommand
        {
            get
            {
                if (oversampleEntryCommand == null)
                {
                    oversampleEntryCommand = new RelayCommand(async p => await OversampleEntry());
                }
                return oversampleEntryCommand;
            }
        }

        async Task OversampleEntry()
        {
            // Requires exactly one selected item and oversampling support, but does not check
            // IsEnabled; saves only when the dialog reports a change.
            if (selIncludedEntryItems != null && selIncludedEntryItems.Count == 1 && isOversamplingSupported && ShowOversampleConfigDialog((DMPdoEntryViewModel)selIncludedEntryItems[0]))
            {
                await parent.SaveConfig();
            }
        }

        /// <summary>
        /// Opens a modal oversampling dialog for one entry and returns true only when the user
        /// confirms and the entry's SetOversampling returns true. If the drive and sync-unit cycle
        /// times cannot be read from the parent's TcLogic, no dialog opens and false is returned.
        /// </summary>
        bool ShowOversampleConfigDialog(DMPdoEntryViewModel selItem)
        {
            double drvCycleTime_ns = 0d;
            double synUnitTaskCycleTime_ns = 0d;
            if (parent.TcLogic.GetDriveAndSyncUnitCycleTimeInNS(parent.DrvTree, ref drvCycleTime_ns, ref synUnitTaskCycleTime_ns))
            {
                var oversampleVM = new OversampleConfigViewModel(selItem, drvCycleTime_ns, synUnitTaskCycleTime_ns);
                var dialogW = new Window();
                var view = new OversampleConfigView()
                {
                    DataContext = oversampleVM
                };
                dialogW.Content = view;
                dialogW.Title = string.Format(Strings.Oversampling_settings_for_0, selItem.DisplayName);
                dialogW.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Owned by the main window, so it is centered over it as WindowStartupLocation
                // asks.
                dialogW.Owner = Application.Current.MainWindow;
                dialogW.SizeToContent = SizeToContent.WidthAndHeight;
                oversampleVM.SelfAsDialog = dialogW;
                // ShowDialog blocks until the window closes; a DialogResult left null, as when the
                // window is closed without confirming, counts as cancel.
                dialogW.ShowDialog();
                if (dialogW.DialogResult != null && dialogW.DialogResult.Value)
                {
                    return selItem.SetOversampling(oversampleVM.ShouldOversample, oversampleVM.SelectedOversamplingFactor);
                }
            }
            return false;
        }
        #endregion
    }
}
