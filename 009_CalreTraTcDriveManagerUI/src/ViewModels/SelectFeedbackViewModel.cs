/*
 * Lets the user pick a position feedback device from the shared feedback pool, or enter one by
 * hand, and return it as a DMFeedbackType. The constructor stores the supported interface maps and
 * then runs a fixed sequence: it builds the interface name lists for the current kind (rotary or
 * linear), builds one vendor filter per vendor, and rebuilds the vendor-grouped list through
 * UpdateFilteredFeedbacks. Changing the kind, an interface, the single/multiturn filter or a
 * vendor selection rebuilds that list. The search text is only applied lazily when FeedbackGroups
 * is read. Manual mode is offered only when no absolute interface is selected and the relative one
 * is PowerStageEncoder or ConstantFrequency; while in manual mode, filter changes first ask the
 * user to leave it. OnOkButton validates manual input and can store it as an XML file in the
 * manual input pool.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Path = System.IO.Path;
using File = System.IO.File;
using System.Text;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Dialog state for the feedback selection. SelfAsDialog, IsOkButtonEnabled and OnOkButton are
    /// not declared here and come from DMDialogVMBase.
    /// </summary>
    public class SelectFeedbackViewModel : DMDialogVMBase
    {
        #region members
        private DriveLogic drvLogic;
        private FeedbackTypeFeedbackUse feedbackUse;
        private DMFeedbackType selDMFeedback;
        /// <summary>
        /// Supported absolute interfaces per kind. In show-all mode this map is the interface
        /// filter, and it is also the source of the selectable absolute interface names.
        /// </summary>
        private Dictionary<KindType, List<AbsolutePositionInterfaceType>> supportedAbsInterfaces;
        /// <summary>
        /// Supported relative interfaces per kind. It is used the same way as the absolute map, and
        /// also to accept feedbacks that have no absolute interface.
        /// </summary>
        private Dictionary<KindType, List<RelativePositionInterfaceType>> supportedRelInterfaces;
        /// <summary>
        /// Revision of the root drive of the channel. It stays null when the channel or its root is
        /// missing. It is passed to IsFeedbackTypeConsistentForDrive for every candidate feedback.
        /// </summary>
        private string drvProductRevision;

        private bool isShowAllVendor = true;

        // default true for rotary
        private bool isRotary = true;
        private bool isRotaryEnabled = true;
        private bool isLinearSupported;

        /// <summary>
        /// When true, the three-argument Filter accepts any supported interface. When false, the
        /// other overload requires the exact selected interfaces and the single/multiturn filter.
        /// </summary>
        private bool isShowAllInterface = true; // default show all

        /// <summary>
        /// Case-insensitive search pattern in which 'X' acts as a wildcard. It narrows the groups
        /// returned by FeedbackGroups and never rebuilds them.
        /// </summary>
        private string searchFeedbackType = string.Empty;

        /// <summary>
        /// Only read by the exact-interface Filter, so it has no effect while IsShowAllInterface is
        /// true.
        /// </summary>
        private AbsoluteFeedbackPosFilterEnum absoluteFeedbackPosFilter;
        /// <summary>
        /// Caches the name returned by the last getter read. The setter compares the incoming value
        /// against this cache to skip repeats.
        /// </summary>
        private string selAbsoluteInterfaceName;
        private AbsolutePositionInterfaceType selAbsoluteInterface;

        private RelativePositionInterfaceType selRelativeInterface;
        private string selRelativeInterfaceName;

        ICommand selectAllVendorCommand;
        ICommand unselectAllVendorCommand;

        /// <summary>
        /// Rebuilt from scratch by UpdateFilteredFeedbacks; bindings reach it only through the
        /// search-filtered FeedbackGroups.
        /// </summary>
        private ObservableCollection<FeedbackVendorGroupViewModel> feedbackGroups = new ObservableCollection<FeedbackVendorGroupViewModel>();
        /// <summary>
        /// When set, a candidate must either use a BiSS absolute interface with enough clock speed
        /// or have no relative interface. This replaces the normal relative interface check.
        /// </summary>
        private bool onlySupportDigitalFeedback;

        /// <summary>
        /// Written by SelectedDMFeedback and TrySelectFeedback from the currently selected tree
        /// item.
        /// </summary>
        private FeedbackType selFeedbackType;
        ICommand checkIfAFeedbackSelectedCommand;

        // manual input feedback
        #region manual feedback members
        private bool isManualInputPossible;
        private bool isManual;
        ICommand startManualInputCommand;
        ICommand stopManualInputCommand;
        ICommand importManualInputCmd;
        ICommand exportManualInputCmd;
        /// <summary>
        /// Defaults to true. OnOkButton checks it, and TrySaveManualInputFeedback checks it again.
        /// </summary>
        private bool shouldBeSavedInMaualInputPool = true;

        /// <summary>
        /// Feedback edited in manual mode. It is set from the constructor, from an import, or from
        /// a pool list selection, and OnOkButton overwrites it with the validated editor content.
        /// </summary>
        private DMFeedbackType manualDMFeedback;

        /// <summary>
        /// Created lazily by UpateManualInputUI and reused from then on; OnOkButton and export read
        /// from it.
        /// </summary>
        private RelativeFeedbackManualInputViewModel manualFeedbackDataInput;
        private ICommand showManualInputFeedbackListCommand;
        private bool isManualListOpen;

        /// <summary>
        /// Pool files whose kind and both interfaces match the current selection; refilled by
        /// UpdateManualInputFeedbackUIWrapperList.
        /// </summary>
        ObservableCollection<ManualInputFeedbackUIWrapper> mannualInputFeedbackUIWrapperList = new ObservableCollection<ManualInputFeedbackUIWrapper>();
        private ManualInputFeedbackUIWrapper selManualInputFeedbackUIWrapper;
        #endregion manual feedback members
        #endregion members

        #region constructor
        /// <summary>
        /// Creates an instance without drive, interface maps or vendor filters. None of the list
        /// building runs, so VendorFilters and the constructor-created commands stay null.
        /// </summary>
        public SelectFeedbackViewModel()
        {

        }

        /// <summary>
        /// The order of the steps matters. The interface names must be built first because they may
        /// replace the preselected interfaces. VendorFilters must exist before the filtering
        /// queries it. The manual state is decided last, from the interfaces that survived.
        /// </summary>
        public SelectFeedbackViewModel( DriveLogic drvLogic, DMInverterChannelType dmChannel, DMFeedbackType dmfeedback,
                                        Dictionary<KindType, List<AbsolutePositionInterfaceType>> supportedAbsInterfaces,
                                        Dictionary<KindType, List<RelativePositionInterfaceType>> supportedRelInterfaces,
                                        FeedbackTypeFeedbackUse feedbackUse, bool onlySupportDigitalFeedback,
                                        bool isLinearSupported = false )
        {
            this.drvLogic = drvLogic;
            // The null-conditional chain yields a null revision instead of throwing when the
            // channel or its root drive is absent.
            drvProductRevision = dmChannel?.GetRootDMDrive()?.ProductRevision;

            this.selDMFeedback = dmfeedback;
            this.feedbackUse = feedbackUse;
            this.supportedAbsInterfaces = supportedAbsInterfaces;
            this.supportedRelInterfaces = supportedRelInterfaces;

            // These two commands are created eagerly, while the other commands are created on
            // first access of their property.
            ClearSearchCommand = new RelayCommand((p) => { ClearSearch(); });
            TrySelectFeedbackCommand = new RelayCommand((p) => { TrySelectFeedback(); });

            // at start a selection is over implicit over the data
            isRotary = true;
            this.onlySupportDigitalFeedback = onlySupportDigitalFeedback;
            this.isLinearSupported = isLinearSupported;

            // init properties
            if (dmfeedback != null && dmfeedback.FeedbackDatabaseModel != null)
            {
                // Starts from the interfaces and kind of the current feedback. The following name
                // update keeps them only if the supported maps still offer them for that kind.
                selAbsoluteInterface = dmfeedback.FeedbackDatabaseModel.AbsolutePositionInterface;
                selRelativeInterface = dmfeedback.FeedbackDatabaseModel.RelativePositionInterface;
                isRotary = dmfeedback.FeedbackDatabaseModel.Kind == KindType.Item0Rotatory;
            }

            // May replace selAbsoluteInterface and selRelativeInterface with the first supported
            // entry. UpdateFilteredFeedbacks and the manual check below read those replaced
            // values.
            UpdateFeedbackInterfaceNamesOnIsRotaryChanged();

            // Must be created before InitVendorFilters and UpdateFilteredFeedbacks, which both
            // enumerate it.
            VendorFilters = new ObservableCollection<FilterTreeViewModel>();

            InitVendorFilters();

            // update of the feedback list must be done after string array names because of the relation between both via linq query
            UpdateFilteredFeedbacks();

            // init manual input properties
            #region manual input
            if (dmfeedback != null && dmfeedback.IsManualInput)
            {
                // Same rule as in UpdateFilteredFeedbacks. For example, absolute Item0Nointerface
                // with relative ConstantFrequency allows manual input, while any real absolute
                // interface does not.
                IsManualInputPossible = selAbsoluteInterface == AbsolutePositionInterfaceType.Item0Nointerface &&
                                        (selRelativeInterface == RelativePositionInterfaceType.PowerStageEncoder || selRelativeInterface == RelativePositionInterfaceType.ConstantFrequency);
                // Inside this branch dmfeedback.IsManualInput is already true, so manual mode
                // starts exactly when manual input is possible for the restored interfaces.
                IsManualInput = IsManualInputPossible && dmfeedback.IsManualInput;
                if (IsManualInput == true)
                {
                    // The passed-in feedback becomes the manual data, so SelectedDMFeedback
                    // returns it instead of a tree selection.
                    manualDMFeedback = selDMFeedback;
                    // hide vendor list
                    isShowAllInterface = false;

                    // isShowAllInterface was changed through its field just above, so no rebuild
                    // or change notification fired. The list built earlier still reflects
                    // show-all. This call fills the manual editor and enables OK.
                    UpateManualInputUI();
                }
            }
            #endregion manual input
        }
        #endregion constructor

        #region properties
        /// <summary>
        /// A changed value rebuilds the list and clears the search text. The filtering itself reads
        /// only the per-vendor IsSelected flags in VendorFilters.
        /// </summary>
        public bool IsShowAllVendor
        {
            get { return isShowAllVendor; }
            set
            {
                if (SetProperty(ref isShowAllVendor, value))
                {
                    UpdateFilteredFeedbacks();

                    // clear search list
                    SearchFeedbackType = string.Empty;
                }
            }
        }

        public bool IsRotary
        {
            get { return isRotary; }
            set
            {
                // In manual mode with an attached dialog, the user must confirm leaving manual
                // mode. If they cancel, the old value is kept and the bound control is refreshed
                // back to it.
                if ( IfStayWithManualInput(nameof(IsRotary)))
                {
                    return;
                }

                // Runs the follow-up only on an actual change, as reported by SetProperty.
                if (SetProperty(ref isRotary, value))
                {
                    // Must run before the rebuild, because a kind switch can drop the selected
                    // interfaces and replace them with the first ones supported for the new kind.
                    UpdateFeedbackInterfaceNamesOnIsRotaryChanged();

                    UpdateFilteredFeedbacks();

                    // clear search list
                    SearchFeedbackType = string.Empty;
                }
            }
        }

        public bool IsRotaryEnabled
        {
            get { return isRotaryEnabled; }
            set
            {
                SetProperty(ref isRotaryEnabled, value);
            }
        }

        /// <summary>
        /// Fixed by the constructor argument and has no setter.
        /// </summary>
        public bool IsLinearSupported
        {
            get { return isLinearSupported; }
        }

        public bool IsShowAllInterface
        {
            get { return isShowAllInterface; }
            set
            {
                if (SetProperty(ref isShowAllInterface, value))
                {
                    UpdateFilteredFeedbacks();

                    // clear search list
                    SearchFeedbackType = string.Empty;
                }
            }
        }

        /// <summary>
        /// True when at least one supported absolute interface of the current kind is used by a
        /// pool feedback of that kind. It is recomputed only while the pool has such feedbacks.
        /// </summary>
        public bool IsAbsoluteFeedbackAvailable { get; private set; }
        /// <summary>
        /// A change rebuilds the list and clears the search text, but only filters anything when
        /// the exact-interface Filter is in use.
        /// </summary>
        public AbsoluteFeedbackPosFilterEnum AbsoluteFeedbackPosFilter
        {
            get { return absoluteFeedbackPosFilter; }
            set
            {
                if (SetProperty(ref absoluteFeedbackPosFilter, value))
                {
                    UpdateFilteredFeedbacks();
                    SearchFeedbackType = string.Empty;
                }
            }
        }

        /// <summary>
        /// Created on first need and then cleared and refilled in place, so bound views keep the
        /// same collection instance.
        /// </summary>
        public ObservableCollection<string> SupportedAbsoluteInterfaceNames { get; set; }

        /// <summary>
        /// Collects the pool feedbacks of the current kind, then keeps each supported interface for
        /// that kind that at least one of them uses. Example: supported rotary absolute interfaces
        /// are A and B, and rotary pool feedbacks use only B. The names then list just B, and if A
        /// was selected the selection moves to B.
        /// </summary>
        private void UpdateFeedbackInterfaceNamesOnIsRotaryChanged()
        {
            var tempFeedbacks = new List<FeedbackType>();

            // reset the lists in view
            if (FeedbacksPool.Instance.DataSheetList != null)
            {
                foreach (var feedbackFamily in FeedbacksPool.Instance.DataSheetList)
                {
                    var fits = from f in feedbackFamily.Feedbacks where f.IsRotary == isRotary select f;

                    tempFeedbacks.AddRange(fits);
                }
            }

            // With an empty pool or no feedback of this kind, both name lists, the selections and
            // the availability flags all keep their previous values.
            if (tempFeedbacks.Count > 0)
            {

                var checkKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;

                #region Absolute Interface
                // A null or empty absolute map leaves the absolute name list as it was, which may
                // still be null.
                if (supportedAbsInterfaces != null && supportedAbsInterfaces.Count > 0)
                {
                    if (SupportedAbsoluteInterfaceNames == null)
                    {
                        SupportedAbsoluteInterfaceNames = new ObservableCollection<string>();
                    }

                    SupportedAbsoluteInterfaceNames.Clear();

                    // reset the selabsoluteInterface
                    var tempAbsInterfaces = new List<AbsolutePositionInterfaceType>();
                    // A kind missing from the map yields an empty list, which sets
                    // IsAbsoluteFeedbackAvailable to false.
                    if (supportedAbsInterfaces.ContainsKey(checkKind) && supportedAbsInterfaces[checkKind] != null)
                    {
                        foreach (var absItf in supportedAbsInterfaces[checkKind])
                        {
                            // Linear scan of the collected feedbacks for each supported interface;
                            // the first feedback using the interface is enough.
                            if (tempFeedbacks.FirstOrDefault(f => f.AbsolutePosInterface == absItf) != null)
                            {
                                SupportedAbsoluteInterfaceNames.Add(DMUtil.GetXmlEnumName(absItf));
                                tempAbsInterfaces.Add(absItf);
                            }
                        }
                    }

                    // The assignment stores the availability and branches on it in one step. When
                    // nothing is available, the selected absolute interface is left untouched and
                    // no notification is raised.
                    if ((IsAbsoluteFeedbackAvailable = tempAbsInterfaces.Count > 0) == true)
                    {
                        // The previous selection is kept while it is still offered; otherwise the
                        // first offered interface, in map order, is taken.
                        if (!tempAbsInterfaces.Contains(selAbsoluteInterface))
                        {
                            selAbsoluteInterface = tempAbsInterfaces.First();
                        }
                        // Raised so bindings re-read the getter, which derives the name from the
                        // possibly replaced selAbsoluteInterface.
                        RaisePropertyChanged("SelectedAbsoluteInterfaceName");
                    }

                }
                #endregion Absolute Interface

                #region Relative Interface
                // Same procedure as for the absolute interfaces, driven by the relative map and
                // the RelativePosInterface of each feedback.
                if (supportedRelInterfaces != null && supportedRelInterfaces.Count > 0)
                {
                    if (SupportedRelativeInterfaceNames == null)
                    {
                        SupportedRelativeInterfaceNames = new ObservableCollection<string>();
                    }
                    SupportedRelativeInterfaceNames.Clear();

                    var tempRelInterfaces = new List<RelativePositionInterfaceType>();

                    if (supportedRelInterfaces.ContainsKey(checkKind) && supportedRelInterfaces[checkKind] != null)
                    {
                        foreach (var relItf in supportedRelInterfaces[checkKind])
                        {
                            if (tempFeedbacks.FirstOrDefault(f => f.RelativePosInterface == relItf) != null)
                            {
                                SupportedRelativeInterfaceNames.Add(DMUtil.GetXmlEnumName(relItf));
                                tempRelInterfaces.Add(relItf);
                            }
                        }
                    }

                    if ((IsRelativeFeedbackAvailable = tempRelInterfaces.Count > 0) == true)
                    {
                        if (!tempRelInterfaces.Contains(selRelativeInterface))
                        {
                            selRelativeInterface = tempRelInterfaces.First();
                        }
                        RaisePropertyChanged("SelectedRelativeInterfaceName");
                    }
                }

                #endregion Relative Interface
            }

        }

        public string SelectedAbsoluteInterfaceName
        {
            get
            {
                // The name is recomputed from the enum on every read and cached, so the setter's
                // comparison works against the last displayed value.
                selAbsoluteInterfaceName = DMUtil.GetXmlEnumName(selAbsoluteInterface);
                return selAbsoluteInterfaceName;
            }
            set
            {
                if (selAbsoluteInterfaceName == value)
                {
                    return;
                }

                // Skips the change entirely when the user chooses to stay in manual mode.
                if (IfStayWithManualInput(nameof(SelectedAbsoluteInterfaceName)))
                {
                    return;
                }

                selAbsoluteInterfaceName = value;

                // Requires drvLogic, which the parameterless constructor leaves null. Each pair
                // links an absolute interface (Item1) to a relative one (Item2).
                var pairs = drvLogic.GetAvailibleFeedbackInterfaces();

                // Maps the display name back to the enum by comparing it with the XML name of
                // every value. If no value matches, selAbsoluteInterface keeps its old value.
                foreach (var itfType in Enum.GetValues(typeof(AbsolutePositionInterfaceType)))
                {
                    var eAbsInterface = (AbsolutePositionInterfaceType)itfType;
                    if (DMUtil.GetXmlEnumName(eAbsInterface) == selAbsoluteInterfaceName)
                    {
                        selAbsoluteInterface = eAbsInterface;

                        // change the relative feedback to CLCA
                        var suitableFeedbackInterface = pairs.FirstOrDefault(a => a.Item1 == eAbsInterface);
                        if(suitableFeedbackInterface == null)
                        {
                            break;
                        }

                        // A new absolute interface can silently switch the relative one. Both are
                        // then used by the following rebuild.
                        selRelativeInterface = suitableFeedbackInterface.Item2;
                        RaisePropertyChanged("SelectedRelativeInterfaceName");
                        break;
                    }
                }


                // The list is rebuilt after both selections are final, so the exact-interface
                // Filter sees a consistent pair.
                OnPropertyChanged(nameof(SelectedAbsoluteInterfaceName));
                UpdateFilteredFeedbacks();

                // clear search list
                SearchFeedbackType = string.Empty;
            }
        }

        public bool IsRelativeFeedbackAvailable { get; private set; }

        public ObservableCollection<string> SupportedRelativeInterfaceNames { get; set; }

        public string SelectedRelativeInterfaceName
        {
            get
            {
                // Like the absolute getter, the name is derived on each read and cached for the
                // setter's equality check.
                selRelativeInterfaceName = DMUtil.GetXmlEnumName(selRelativeInterface);
                return selRelativeInterfaceName;
            }
            set
            {
                if (selRelativeInterfaceName == value)
                {
                    return;
                }

                if (IfStayWithManualInput(nameof(SelectedRelativeInterfaceName)))
                {
                    return;
                }

                selRelativeInterfaceName = value;

                // Reverse lookup by XML name. An unknown name leaves selRelativeInterface
                // unchanged while still rebuilding the list.
                foreach (var itfType in Enum.GetValues(typeof(RelativePositionInterfaceType)))
                {
                    var eRelInterface = (RelativePositionInterfaceType)itfType;
                    if (DMUtil.GetXmlEnumName(eRelInterface) == selRelativeInterfaceName)
                    {
                        selRelativeInterface = eRelInterface;
                        break;
                    }
                }

                OnPropertyChanged(nameof(SelectedRelativeInterfaceName));
                UpdateFilteredFeedbacks();

                // clear search list
                SearchFeedbackType = string.Empty;
            }
        }

        public ObservableCollection<FilterTreeViewModel> VendorFilters { get; private set; }

        /// <summary>
        /// Adds one selected filter per distinct vendor name across all data sheets. Names are
        /// compared case-insensitively, so "Abc" and "ABC" give one entry spelled as first seen;
        /// empty names are skipped. Toggling a filter later calls UpdateFilteredFeedbacks through
        /// IsSelectedAction.
        /// </summary>
        private void InitVendorFilters()
        {
            if (FeedbacksPool.Instance.DataSheetList != null)
            {
                foreach (var df in FeedbacksPool.Instance.DataSheetList)
                {
                    if (df.Vendor != null)
                    {
                        foreach (var vendor in df.Vendor)
                        {
                            if (!string.IsNullOrEmpty(vendor.Name))
                            {
                                // if already in item source, no need to update
                                if (VendorFilters.FirstOrDefault(v => string.Compare(v.Name, vendor.Name, true) == 0) == null)
                                {
                                    VendorFilters.Add(new FilterTreeViewModel()
                                    {
                                        Name = vendor.Name,
                                        Tag = vendor,
                                        IsSelected = true, // by default always selected since shown in list
                                        IsSelectedAction = UpdateFilteredFeedbacks
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards; selects every vendor filter with a single
        /// rebuild.
        /// </summary>
        public ICommand SelectAllVendorCommand
        {
            get
            {
                if (selectAllVendorCommand == null)
                {
                    selectAllVendorCommand = new RelayCommand(
                        (p) => { SelectAllVendor(true); }
                        );
                }
                return selectAllVendorCommand;
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards; deselects every vendor filter. With no
        /// vendor selected, both Filter overloads reject every feedback, so the list becomes empty.
        /// </summary>
        public ICommand UnselectAllVendorCommand
        {
            get
            {
                if (unselectAllVendorCommand == null)
                {
                    unselectAllVendorCommand = new RelayCommand(
                        (p) => { SelectAllVendor(false); }
                        );
                }
                return unselectAllVendorCommand;
            }
        }

        private void SelectAllVendor(bool selectAll)
        {
            if (VendorFilters != null)
            {
                if (VendorFilters != null)
                {
                    // Invoke per item will extrem slow down the refreshing list.
                    // An update invokation is not necessary here.
                    foreach (var v in VendorFilters)
                    {
                        // Switching the action off around the assignment avoids one rebuild per
                        // vendor. Switching it back on lets later single clicks refresh the list
                        // again.
                        v.ShouldInvokeIsSelectedAction = false;
                        v.IsSelected = selectAll;
                        v.ShouldInvokeIsSelectedAction = true;
                    }
                    // One rebuild after all flags are set replaces the suppressed per-item
                    // rebuilds.
                    UpdateFilteredFeedbacks();
                }
            }
        }

        public string SearchFeedbackType
        {
            get { return searchFeedbackType; }
            set
            {
                // Only notifies. The groups are not rebuilt; readers of FeedbackGroups re-run the
                // search filter against the existing groups.
                if (SetProperty(ref searchFeedbackType, value))
                {
                    RaisePropertyChanged(nameof(FeedbackGroups));
                    RaisePropertyChanged(nameof(IsSearchEnabled));
                }
            }
        }

        public ICommand ClearSearchCommand { get; private set; }
        private void ClearSearch()
        {
            SearchFeedbackType = string.Empty;
        }

        public bool IsSearchEnabled
        {
            get
            {
                // Notified together with FeedbackGroups on every change of the search text.
                return !string.IsNullOrEmpty(searchFeedbackType);
            }
        }


        /// <summary>Grouped collection used for tree building.</summary>
        public IEnumerable<FeedbackVendorGroupViewModel> FeedbackGroups
        {
            get
            {
                // A deferred Where: every enumeration pushes the current search text into each
                // group's ChildrenFilter as a side effect. A group is kept when the search is
                // empty, the group text is empty, any child passes, or its own text matches the
                // pattern.
                return feedbackGroups.Where((vm) =>
                {
                    vm.ChildrenFilter = searchFeedbackType;
                    if (string.IsNullOrEmpty(searchFeedbackType))
                    {
                        return true;
                    }
                    else if (string.IsNullOrEmpty(vm.Text))
                    {
                        return true;
                    }
                    else if (vm.FilteredChildren != null && vm.FilteredChildren.Count() > 0)
                    {
                        return true;
                    }
                    else
                    {

                        // Upper-casing makes the comparison case-insensitive and also turns a
                        // lowercase 'x' into the wildcard 'X'.
                        var fullText = vm.Text.ToUpper();
                        var wildcardText = searchFeedbackType.ToUpper();
                        if (wildcardText.Length > fullText.Length)
                        {
                            // A pattern longer than the text is cut to the text length. For
                            // example, "ABCDEF" against "ABC" compares only "ABC", so a longer
                            // search can still match a short name.
                            wildcardText = wildcardText.Substring(0, fullText.Length);
                        }

                        // Compares position by position, and an 'X' on either side matches any
                        // character. Example: "AXC" against "ABCD" passes (A=A, X wildcard, C=C),
                        // while "ABD" against "ABCD" fails at the third character.
                        for (int i = 0; i < wildcardText.Length; i++)
                        {
                            if (!fullText[i].Equals('X'))
                            {
                                if (!wildcardText[i].Equals('X'))
                                {
                                    if (!fullText[i].Equals(wildcardText[i]))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    return true;
                });
            }
        }

        /// <summary>
        /// The central rebuild. It filters every data sheet with the overload chosen by
        /// isShowAllInterface, groups the survivors by vendor name in key order, restores the
        /// previous selection, and recomputes the OK and manual input states.
        /// </summary>
        private void UpdateFilteredFeedbacks()
        {
            // A deferred query, re-evaluated each time Filter counts or searches it, so it always
            // reflects the current IsSelected flags.
            IEnumerable<string> selVendors = from v in VendorFilters where v.IsSelected select v.Name;

            List<FeedbackType> selFeedbacks = new List<FeedbackType>();
            if (FeedbacksPool.Instance.DataSheetList != null)
            {
                // Show-all mode accepts any supported interface of the kind. The other mode
                // requires the selected pair and the single/multiturn filter.
                if (isShowAllInterface)
                {
                    foreach (var ds in FeedbacksPool.Instance.DataSheetList)
                    {
                        var fits = from fd in ds.Feedbacks
                                   where Filter(fd, selVendors, isRotary)
                                   select fd;
                        selFeedbacks.AddRange(fits);
                    }
                }
                else
                {
                    foreach (var ds in FeedbacksPool.Instance.DataSheetList)
                    {
                        var fits = from fd in ds.Feedbacks
                                   where Filter(fd, selVendors, isRotary, selAbsoluteInterface, absoluteFeedbackPosFilter, selRelativeInterface)
                                   select fd;
                        selFeedbacks.AddRange(fits);
                    }
                }
            }

            // The groups are recreated, so tree expansion and selection are lost apart from the
            // reselection below.
            feedbackGroups.Clear();
            // Vendors are grouped by exact VendorName. Two spellings differing only in case form
            // separate groups, even though the vendor filter treats them as one.
            var query = from feedback in selFeedbacks
                        group feedback by feedback.VendorName into newGroup
                        orderby newGroup.Key
                        select newGroup;
            foreach (var item in query)
            {
                FeedbackVendorGroupViewModel vm = new FeedbackVendorGroupViewModel(item.Key, item.ToList());
                feedbackGroups.Add(vm);
            }
            RaisePropertyChanged(nameof(FeedbackGroups));

            // still select the current selected feedback
            SetSelectionOnTree(selDMFeedback?.DatabaseType);

            // update for ok button
            IsOkButtonEnabled = GetSelectedFeedbackTree() != null;

            // Example: absolute Item0Nointerface with relative PowerStageEncoder makes manual
            // input possible; any other relative interface does not.
            IsManualInputPossible = selAbsoluteInterface == AbsolutePositionInterfaceType.Item0Nointerface && 
                                    (selRelativeInterface == RelativePositionInterfaceType.PowerStageEncoder || selRelativeInterface == RelativePositionInterfaceType.ConstantFrequency);
            if (IsManualInputPossible)
            {
                // The pool list is reloaded only while manual input is possible; otherwise it
                // keeps its last content.
                UpdateManualInputFeedbackUIWrapperList();
            }
        }
        
        /// <summary>
        /// Searches the groups in order, expands and selects the first child with the same
        /// OrderCode, and stops there. A null feedback does nothing. The same target list is passed
        /// by ref to every group.
        /// </summary>
        private void SetSelectionOnTree(FeedbackType feedback)
        {
            if (feedback != null)
            {
                List<FeedbackTreeViewModel> targetChildren = new List<FeedbackTreeViewModel>();
                foreach (var fd in feedbackGroups)
                {
                    // Collect all children of a specific type into this list.
                    fd.LookupTargetChildren(ref targetChildren);
                    if (targetChildren.Count > 0 )
                    {
                        foreach (FeedbackTreeViewModel fbck in targetChildren)
                        {
                            if (fbck.Feedback != null && fbck.Feedback.OrderCode == feedback.OrderCode)
                            {
                                fbck.IsExpanded = true;
                                fbck.IsSelected = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact-interface test. The feedback must suit the drive revision, belong to a selected
        /// vendor (case-insensitive), have the current kind and use exactly the selected absolute
        /// interface. The relative interface and position checks follow. An empty vendor selection
        /// rejects everything.
        /// </summary>
        private bool Filter(FeedbackType fd, IEnumerable<string> selVendors, bool isRotary, 
                                            AbsolutePositionInterfaceType absItfType, AbsoluteFeedbackPosFilterEnum absPosFilter,
                                            RelativePositionInterfaceType relItfType )
        {
            bool ret = false;

            if (DriveLogic.IsFeedbackTypeConsistentForDrive(drvProductRevision, fd) &&
                selVendors != null && selVendors.Count() > 0 && selVendors.FirstOrDefault(s => string.Compare(fd.VendorName, s, true) == 0) != null && // vendor filter
                fd.IsRotary == isRotary &&
                fd.AbsolutePosInterface == absItfType)
            {
                // interface filter
                FeedbackModel feedbackModel = FeedbackPoolExtra.Instance.LookupFromOrderCode(fd.OrderCode);
                if (onlySupportDigitalFeedback)
                {
                    // Digital-only BiSS feedbacks need a known MaxClockSpeed whose ValueInSI is at
                    // least 2000000. Example: 2500000 passes, 1500000 or missing data fails. Any
                    // other interface passes only without a relative interface.
                    if (absItfType == AbsolutePositionInterfaceType.Item5BiSSC || absItfType == AbsolutePositionInterfaceType.BiSSandSerChannel2)
                    {
                        if(feedbackModel != null && feedbackModel.AbsolutePositionData != null 
                            && feedbackModel.AbsolutePositionData.BiSS != null 
                            && feedbackModel.AbsolutePositionData.BiSS.MaxClockSpeed != null)
                        {
                            ret = feedbackModel.AbsolutePositionData.BiSS.MaxClockSpeed.ValueInSI >= 2000000;
                        }
                    }
                    else
                    {
                        ret = fd.RelativePosInterface == RelativePositionInterfaceType.Item0Nointerface;
                    }
                }
                else
                {
                    // Without the digital restriction, the relative interface must equal the
                    // selected one.
                    ret = fd.RelativePosInterface == relItfType;
                }

                if (ret)
                {
                    // absolute feedback position filter for absolute feedback interfaces
                    ret = absPosFilter == AbsoluteFeedbackPosFilterEnum.All;
                    if (!ret && feedbackModel != null)
                    {
                        if (absoluteFeedbackPosFilter == AbsoluteFeedbackPosFilterEnum.Multiturn)
                        {
                            ret = feedbackModel.IsMultiTurn;
                        }
                        else if (absoluteFeedbackPosFilter == AbsoluteFeedbackPosFilterEnum.Singleturn)
                        {
                            ret = !feedbackModel.IsMultiTurn;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Show-all test. It uses the same drive, vendor and kind checks, then accepts any absolute
        /// interface supported for the kind together with a supported relative one. The
        /// single/multiturn filter is never applied here.
        /// </summary>
        private bool Filter(FeedbackType fd, IEnumerable<string> selVendors, bool isRotary)
        {
            bool ret = false;

            if (DriveLogic.IsFeedbackTypeConsistentForDrive(drvProductRevision, fd) &&
                selVendors != null && selVendors.Count() > 0 && selVendors.FirstOrDefault(s => string.Compare(fd.VendorName, s, true) == 0) != null && // vendor filter
                fd.IsRotary == isRotary)
            {
                var checkKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;

                // The kind may be missing from the map or map to null. In that case only the
                // fallback branch below can accept the feedback.
                if (supportedAbsInterfaces != null
                    && supportedAbsInterfaces.ContainsKey(checkKind)
                    && supportedAbsInterfaces[checkKind] != null
                    && supportedAbsInterfaces[checkKind].Contains(fd.AbsolutePosInterface))// interface filter
                {

                    FeedbackModel feedbackModel = FeedbackPoolExtra.Instance.LookupFromOrderCode(fd.OrderCode);
                    if (onlySupportDigitalFeedback)
                    {
                        if (fd.AbsolutePosInterface == AbsolutePositionInterfaceType.Item5BiSSC ||
                            fd.AbsolutePosInterface == AbsolutePositionInterfaceType.BiSSandSerChannel2)
                        {
                            if(feedbackModel != null && feedbackModel.AbsolutePositionData != null 
                                && feedbackModel.AbsolutePositionData.BiSS != null
                                && feedbackModel.AbsolutePositionData.BiSS.MaxClockSpeed != null)
                            {
                                ret = feedbackModel.AbsolutePositionData.BiSS.MaxClockSpeed.ValueInSI >= 2000000;
                            }
                        }
                        else
                        {
                            ret = fd.RelativePosInterface == RelativePositionInterfaceType.Item0Nointerface;
                        }
                    }
                    else
                    {
                        // Without the digital restriction, the feedback's relative interface must
                        // be supported for the kind.
                        ret = supportedRelInterfaces != null && 
                              supportedRelInterfaces.ContainsKey(checkKind) && 
                              supportedRelInterfaces[checkKind] != null &&
                              supportedRelInterfaces[checkKind].Contains(fd.RelativePosInterface);
                    }
                }
                else
                {
                    // if no absolute possible and relative available, "show also it" f.e. for tamagawa 10 bit interpolation
                    ret = fd.AbsolutePosInterface == AbsolutePositionInterfaceType.Item0Nointerface &&
                          supportedRelInterfaces != null &&
                          supportedRelInterfaces.ContainsKey(checkKind) &&
                          supportedRelInterfaces[checkKind] != null &&
                          supportedRelInterfaces[checkKind].Contains(fd.RelativePosInterface);
                }
            }

            return ret;
        }

        /// <summary>
        /// Asks each visible group in turn for its selected item and returns the first one found,
        /// or null. Because it walks FeedbackGroups, it also applies the search filter.
        /// </summary>
        private FeedbackTreeViewModel GetSelectedFeedbackTree()
        {
            FeedbackTreeViewModel selTreeVM = null;
            foreach (var fd in FeedbackGroups)
            {
                fd.GetSelectedTargetType(ref selTreeVM);
                if ( selTreeVM != null)
                {
                    return selTreeVM;
                }
            }
            return null;
        }

        /// <summary>
        /// The dialog result. In manual mode it returns the manual feedback stamped with the
        /// feedback use. Otherwise it builds a new DMFeedbackType from the selected tree item, with
        /// database parameters looked up by order code, on every read. It returns null when nothing
        /// is selected.
        /// </summary>
        public DMFeedbackType SelectedDMFeedback
        {
            get
            {
                if (IsManualInput)
                {
                    manualDMFeedback.FeedbackUse = feedbackUse;
                    return manualDMFeedback;
                }
                else
                {
                    var selTreeVM = GetSelectedFeedbackTree();
                    if (selTreeVM != null && selTreeVM.Feedback != null)
                    {
                        selFeedbackType = selTreeVM.Feedback;
                        return new DMFeedbackType()
                        {
                            FeedbackUse = feedbackUse,
                            DatabaseType = selFeedbackType,
                            DatabaseParameters = DriveLogic.GetFeedbackDatabaseParameters(selFeedbackType.OrderCode)
                        };
                    }
                }

                return null;
            }
        }

        public ICommand TrySelectFeedbackCommand { get; private set; }
        /// <summary>
        /// Closes the dialog with a positive result only when a feedback item is selected and a
        /// dialog window is attached. This path does not run OnOkButton.
        /// </summary>
        private void TrySelectFeedback()
        {
            var selTreeVM = GetSelectedFeedbackTree();
            if (selTreeVM != null && selTreeVM.Feedback != null)
            {
                selFeedbackType = selTreeVM.Feedback;
                if (SelfAsDialog != null)
                {
                    SelfAsDialog.DialogResult = true;
                }
            }
        }

        public ICommand CheckIfAFeedbackSelectedCommand
        {
            get
            {
                if (checkIfAFeedbackSelectedCommand == null)
                {
                    checkIfAFeedbackSelectedCommand = new RelayCommand(
                        (p) =>
                        {
                            // Re-evaluates the OK state from the current tree selection, for
                            // example after the user clicks in the tree.
                            IsOkButtonEnabled = GetSelectedFeedbackTree() != null;
                        });
                }
                return checkIfAFeedbackSelectedCommand;
            }
        }

        // manual input feedback
        #region manual input
        public bool IsManualInputPossible
        {
            // Recomputed by the constructor and by every UpdateFilteredFeedbacks run from the
            // selected interface pair.
            get { return isManualInputPossible; }
            set { SetProperty(ref isManualInputPossible, value); }
        }

        public bool IsManualInput
        {
            get { return isManual; }
            set
            {
                // Only stores the flag. The list rebuild on leaving manual mode is done by
                // StartManualInput.
                SetProperty(ref isManual, value);
            }
        }

        public bool ShouldBeSavedInMaualInputPool
        {
            get { return shouldBeSavedInMaualInputPool; }
            set
            {
                SetProperty(ref shouldBeSavedInMaualInputPool, value);
            }
        }

        public ICommand StartManualInputCommand
        {
            get
            {
                if (startManualInputCommand == null)
                {
                    startManualInputCommand = new RelayCommand(
                        (p) =>
                        {
                            // Does nothing unless manual input is possible for the selected
                            // interfaces.
                            StartManualInput(true);
                        });
                }
                return startManualInputCommand;
            }
        }

        public ICommand StopManualInputCommand
        {
            get
            {
                if (stopManualInputCommand == null)
                {
                    stopManualInputCommand = new RelayCommand(
                        (p) =>
                        {
                            // Leaves manual mode through the same method, which then rebuilds the
                            // list.
                            StartManualInput(false);
                        });
                }
                return stopManualInputCommand;
            }
        }

        public ICommand ImportManualInputCommand
        {
            get
            {
                if (importManualInputCmd == null)
                {
                    importManualInputCmd = new RelayCommand(
                        (p) =>
                        {
                            ImportManualFeedbackData();
                        });
                }
                return importManualInputCmd;
            }
        }

        public ICommand ExportManualInputCommand
        {
            get
            {
                if (exportManualInputCmd == null)
                {
                    exportManualInputCmd = new RelayCommand(
                        (p) =>
                        {
                            ExportManualFeedbackData();
                        });
                }
                return exportManualInputCmd;
            }
        }

        public string ManualInputPoolFullPath
        {
            get
            {
                // Gives the pool directory path, or an empty string when the directory is unknown
                // or does not exist.
                var directory = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Feedback);
                if (directory != null && directory.Exists)
                {
                    return directory.FullName;
                }
                return string.Empty;
            }
        }

        public RelativeFeedbackManualInputViewModel ManualFeedbackDataInput
        {
            get { return manualFeedbackDataInput; }
            set { SetProperty(ref manualFeedbackDataInput, value); }
        }

        /// <summary>
        /// Creates the editor once, then reloads it from manualDMFeedback, the relative interface
        /// and the kind. OK is enabled without validation; OnOkButton validates later.
        /// </summary>
        private void UpateManualInputUI()
        {
            if (ManualFeedbackDataInput == null)
            {
                ManualFeedbackDataInput = new RelativeFeedbackManualInputViewModel();
            }
            ManualFeedbackDataInput.InitResetManualInputs(manualDMFeedback, selRelativeInterface, isRotary);

            IsOkButtonEnabled = true;
        }

        /// <summary>
        /// Returns true when the caller must abandon its change. This only happens in manual mode
        /// with an attached dialog, after the user cancels the prompt. OK leaves manual mode and
        /// lets the change proceed.
        /// </summary>
        private bool IfStayWithManualInput(string cancelPropertyName)
        {
            if ( IsManualInput && ( SelfAsDialog != null ))
            {
                if (MessageBoxResult.OK == MessageBox.Show(Application.Current.MainWindow, "Do you want leave manual inpupt?", Strings.Manual_input, MessageBoxButton.OKCancel))
                {
                    IsManualInput = false;
                }
                else
                {
                    // pool for the changed value to be redisplay
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() => { OnPropertyChanged(cancelPropertyName); })
                        , DispatcherPriority.ContextIdle, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reloads the editor and sets the mode. Leaving manual mode also rebuilds the list, which
        /// recomputes OK from the tree selection after UpateManualInputUI had forced it on.
        /// </summary>
        private void StartManualInput(bool bStart)
        {
            if (IsManualInputPossible)
            {
                UpateManualInputUI();
                IsManualInput = bStart;
                if (bStart == false)
                {
                    UpdateFilteredFeedbacks();
                }
            }
        }

        /// <summary>
        /// In manual mode the base OK handling runs only when the editor validates and yields a
        /// feedback. Saving to the pool happens before it. Outside manual mode the base handling
        /// runs directly.
        /// </summary>
        internal override async Task OnOkButton()
        {
            if (IsManualInput)
            {
                if (manualFeedbackDataInput != null && manualFeedbackDataInput.Validate())
                {
                    // As an out argument, manualDMFeedback is replaced by whatever the editor
                    // outputs, whether or not the call reports success.
                    if (manualFeedbackDataInput.TryGetInputDMFeedbackType(out manualDMFeedback))
                    {
                        if (shouldBeSavedInMaualInputPool)
                        {
                            TrySaveManualInputFeedback();
                        }

                        await base.OnOkButton();
                    }
                }
            }
            else
            {
                await base.OnOkButton();
            }
        }

        /// <summary>
        /// Saves to the pool under the name "vendor ordercode kind", with invalid file name
        /// characters removed. An identical existing file is left alone. A differing one is
        /// overwritten, or with No saved under a name the user picks. If that pick is cancelled,
        /// nothing is saved.
        /// </summary>
        void TrySaveManualInputFeedback()
        {
            try
            {
                // Repeats the checks made by the caller so the method does nothing without a
                // feedback that has database data.
                if (shouldBeSavedInMaualInputPool && manualDMFeedback != null && manualDMFeedback.DatabaseType != null)
                {
                    var directory = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Feedback);
                    if (directory != null && directory.Exists)
                    {
                        // replace all invalid chars
                        var regex = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))),RegexOptions.Compiled);

                        // Example: vendor "Abc", order code "12/34", rotary gives "Abc 12/34
                        // rotary". The regex then removes the slash, giving "Abc 1234 rotary" plus
                        // the feedback extension.
                        string rotary_linear = string.Format("{0} {1} {2}", manualDMFeedback.DatabaseType.VendorName, manualDMFeedback.DatabaseType.OrderCode, (manualDMFeedback.DatabaseType.IsRotary ? "rotary" : "linear"));
                        rotary_linear = regex.Replace(rotary_linear, "");
                        var fileName = rotary_linear + ManualInputPoolPath.FeedbackFileExtension;
                        var fullPath = Path.Combine(directory.FullName, fileName);
                        var shouldSave = !File.Exists(fullPath);
                        if (!shouldSave)
                        {
                            // Reads the existing file back for comparison. An unreadable file
                            // yields null, which is then compared like any other value.
                            var newDMFeedback = ImportManualFeedbackData(fullPath);
                            if (!DMUtil.IsSameDMFeedbackType(this.manualDMFeedback, newDMFeedback))
                            {
                                shouldSave = true;
                                StringBuilder builder = new StringBuilder();
                                builder.AppendLine("The file for the feedback is existed but has different data.");
                                builder.AppendLine(Strings.Choose_Yes_to_overwrite_the_file);
                                builder.AppendLine(Strings.Choose_No_to_save_the_file_as);
                                // Yes keeps the pool path and overwrites the file. No asks for
                                // another file name.
                                if (MessageBox.Show(Application.Current.MainWindow, builder.ToString(), Strings.Manual_input, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    var saveFileDlg = new SaveFileDialog();
                                    saveFileDlg.Title = Strings.Save_file_as;
                                    saveFileDlg.Filter = "DriveManager2 exported feedback data file (*" + ManualInputPoolPath.FeedbackFileExtension + ")|*" + ManualInputPoolPath.FeedbackFileExtension;
                                    saveFileDlg.RestoreDirectory = true;
                                    saveFileDlg.InitialDirectory = directory.FullName;
                                    var fileSelected = saveFileDlg.ShowDialog();
                                    if (fileSelected == true)
                                    {
                                        fullPath = saveFileDlg.FileName;
                                    }
                                    else
                                    {
                                        shouldSave = false;
                                    }
                                }
                            }
                            else
                            {
                                shouldSave = false;
                            }
                        }

                        if (shouldSave)
                        {
                            // Writes the feedback as a "Feedback" XML element, the root name that
                            // the import expects.
                            ExportManualFeedbackData(this.manualDMFeedback, fullPath);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while building the path, reading or asking the user is reported in
                // one error box, and nothing more is saved.
                MessageBox.Show(Application.Current.MainWindow, Strings.Failed_to_save_the_file + "\r\n" + ex.Message, "Save maual input feedback file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads a feedback file chosen by the user. It is accepted only with database data, at
        /// least one parameter, and the current kind and both interfaces. Otherwise the mismatching
        /// fields are listed. Exceptions are swallowed.
        /// </summary>
        private void ImportManualFeedbackData()
        {
            try
            {
                var directory = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Feedback);
                var openFileDlg = new OpenFileDialog();
                openFileDlg.Title = "Load exported feedback file";
                openFileDlg.Filter = "DriveManager2 exported brake resistor data file (*" + ManualInputPoolPath.FeedbackFileExtension + ")|*" + ManualInputPoolPath.FeedbackFileExtension;
                if (directory != null && directory.Exists)
                {
                    openFileDlg.InitialDirectory = directory.FullName;
                }
                var fileSelected = openFileDlg.ShowDialog();
                if (fileSelected == true)
                {
                    var manualDMFdbck = ImportManualFeedbackData(openFileDlg.FileName);
                    
                    // show all informatin
                    if (manualDMFdbck != null && manualDMFdbck.DatabaseType != null && 
                        manualDMFdbck.DatabaseParameters != null 
                        && manualDMFdbck.DatabaseParameters.Count > 0 )
                    {
                        // Only an exact match with the current selection replaces the manual data
                        // and reloads the editor.
                        if ( manualDMFdbck.DatabaseType.IsRotary == IsRotary
                            && manualDMFdbck.DatabaseType.AbsolutePosInterface == selAbsoluteInterface
                            && manualDMFdbck.DatabaseType.RelativePosInterface == selRelativeInterface
                            )
                        {
                            manualDMFeedback = manualDMFdbck;
                            UpateManualInputUI();
                        }
                        else
                        {
                            StringBuilder builder = new StringBuilder("The feedback can not be imported, since it is different from the current settings:\r\n");
                            if (manualDMFdbck.DatabaseType.IsRotary != IsRotary)
                            {
                                builder.AppendLine("Function: " + string.Format("{0}", manualDMFdbck.DatabaseType.IsRotary ? "rotary" : "linear"));
                            }
                            if (manualDMFdbck.DatabaseType.AbsolutePosInterface != selAbsoluteInterface)
                            {
                                builder.AppendLine("Absolute position interface: " + DMUtil.GetXmlEnumName(manualDMFdbck.DatabaseType.AbsolutePosInterface));
                            }
                            if (manualDMFdbck.DatabaseType.RelativePosInterface != selRelativeInterface)
                            {
                                builder.AppendLine("Relative position interface: " + DMUtil.GetXmlEnumName(manualDMFdbck.DatabaseType.RelativePosInterface));
                            }

                            MessageBox.Show(Application.Current.MainWindow, builder.ToString(), Strings.Import, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Parses the file as XML and reads a DMFeedbackType from it when the root is named
        /// "Feedback". A wrong root or any exception returns null.
        /// </summary>
        private DMFeedbackType ImportManualFeedbackData(string fullName)
        {
            try
            {
                XDocument doc = XDocument.Load(fullName);
                if (doc.Root.Name == "Feedback")
                {
                    DMFeedbackType dmFeedback = new DMFeedbackType();
                    dmFeedback.ReadXml(doc.Root);
                    return dmFeedback;
                }
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Exports the validated editor content to a user-chosen file. The suggested name is
        /// "vendor ordercode" without the kind and without invalid file name characters, unlike the
        /// pool name, which includes the kind.
        /// </summary>
        private void ExportManualFeedbackData()
        {
            try
            {
                if (manualFeedbackDataInput != null && manualFeedbackDataInput.Validate())
                {
                    DMFeedbackType dmFeedback = null;
                    if (manualFeedbackDataInput.TryGetInputDMFeedbackType(out dmFeedback))
                    {
                        if (dmFeedback != null && dmFeedback.DatabaseType != null)
                        {
                            var saveFileDlg = new SaveFileDialog();
                            saveFileDlg.Title = "Export brake resistor file";
                            saveFileDlg.Filter = "DriveManager2 exported brake resistor data file (*" + ManualInputPoolPath.FeedbackFileExtension + ")|*" + ManualInputPoolPath.FeedbackFileExtension;
                            saveFileDlg.RestoreDirectory = true;
                            var regex = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))), RegexOptions.Compiled);
                            var fileName = string.Format("{0} {1}", dmFeedback.DatabaseType.VendorName, dmFeedback.DatabaseType.OrderCode);
                            fileName = regex.Replace(fileName, "");
                            var fileFullPath = fileName + ManualInputPoolPath.FeedbackFileExtension;
                            saveFileDlg.FileName = fileFullPath;
                            var fileSelected = saveFileDlg.ShowDialog();
                            if (fileSelected == true)
                            {
                                ExportManualFeedbackData(dmFeedback, saveFileDlg.FileName);
                                MessageBox.Show(Application.Current.MainWindow, string.Format("{0} is successfully saved.", saveFileDlg.FileName), Strings.Export);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show(Application.Current.MainWindow, "Failed to export feedback data.", Strings.Export );
            }
        }

        /// <summary>
        /// Writes the feedback as a single "Feedback" root element. Exceptions are swallowed, so
        /// the caller gets no failure signal.
        /// </summary>
        private void ExportManualFeedbackData(DMFeedbackType dmFeedback, string fullpath)
        {
            try
            {
                XDocument savedDoc = new XDocument();
                savedDoc.Add(dmFeedback.GetXElement("Feedback",true));
                savedDoc.Save(fullpath);
            }
            catch (System.Exception)
            {
                
            }
        }

        public bool HasManualInputFeedbackList { get
            {
                // The lifted comparison on the null-conditional count gives false when the list is
                // null as well as when it is empty.
                return mannualInputFeedbackUIWrapperList?.Count>0;
            } }

        public ICommand ShowManualInputFeedbackListCommand
        {
            get
            {
                if (showManualInputFeedbackListCommand == null)
                {
                    showManualInputFeedbackListCommand = new RelayCommand(
                        (p) =>
                        {
                            // Only opens the list; the choice made there is applied by the
                            // SelectedManualInputFeedbackUIWrapper setter.
                            IsManualInputFeedbackListOpen = true;
                        });

                }
                return showManualInputFeedbackListCommand;
            }
        }
        public bool IsManualInputFeedbackListOpen
        {
            get { return isManualListOpen; }
            set { SetProperty(ref isManualListOpen, value); }
        }

        public ObservableCollection<ManualInputFeedbackUIWrapper> MannualInputFeedbackUIWrapperList { get { return mannualInputFeedbackUIWrapperList; } }

        /// <summary>
        /// Rebuilds the pool list from every file with the feedback extension. It keeps manual
        /// input feedbacks whose kind and both interfaces match the current selection. A failing
        /// file is skipped, and a failure elsewhere leaves the list as far as it got.
        /// </summary>
        private void UpdateManualInputFeedbackUIWrapperList()
        {
            try
            {
                // Clearing first means a missing pool directory results in an empty list rather
                // than stale entries.
                mannualInputFeedbackUIWrapperList.Clear();
                var directory = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Feedback);
                if (directory != null && directory.Exists)
                {
                    var files = directory.GetFiles("*" + ManualInputPoolPath.FeedbackFileExtension);

                    if (files != null)
                    {
                        foreach (var fi in files)
                        {
                            try
                            {
                                var dmFeedback = ImportManualFeedbackData(fi.FullName);
                                if (dmFeedback != null && dmFeedback.IsManualInput && dmFeedback.DatabaseType != null)
                                {
                                    if (dmFeedback.DatabaseType.IsRotary == IsRotary
                                        && dmFeedback.DatabaseType.AbsolutePosInterface == selAbsoluteInterface
                                        && dmFeedback.DatabaseType.RelativePosInterface == selRelativeInterface
                                    )
                                    {
                                        mannualInputFeedbackUIWrapperList.Add(new ManualInputFeedbackUIWrapper(dmFeedback, fi.FullName));
                                    }
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                        }
                    }
                }

                RaisePropertyChanged(nameof(MannualInputFeedbackUIWrapperList));
                RaisePropertyChanged(nameof(HasManualInputFeedbackList));
            }
            catch
            {
                
            }
        }

        public ManualInputFeedbackUIWrapper SelectedManualInputFeedbackUIWrapper
        {
            get { return selManualInputFeedbackUIWrapper; }
            set {
                // Re-selecting the same wrapper, or null while nothing is selected, is ignored.
                // Changing from a wrapper to null is stored.
                if (selManualInputFeedbackUIWrapper != null)
                {
                    if(selManualInputFeedbackUIWrapper.Equals(value))
                    {
                        return;
                    }
                }
                else if(value==null)
                {
                    return;
                }

                selManualInputFeedbackUIWrapper = value;
                OnPropertyChanged(nameof(SelectedManualInputFeedbackUIWrapper));
                // A chosen pool entry replaces the manual data and reloads the editor with the
                // current relative interface and kind; without an editor only the selection is
                // stored.
                if (selManualInputFeedbackUIWrapper != null && manualFeedbackDataInput!=null)
                {
                    // refill the specific manual data to the manual input UI
                    manualDMFeedback = selManualInputFeedbackUIWrapper.DMFeedback;
                    manualFeedbackDataInput.InitResetManualInputs(manualDMFeedback, selRelativeInterface , isRotary);
                }
                // The list closes after every accepted change, including a change to null.
                IsManualInputFeedbackListOpen = false;
            }
        }
        #endregion manual input
        #endregion
    }
}
