using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Model class for DialogContentXCOMM
    /// </summary>
    public class CrossCommunicationViewModel : DMDialogVMBase
    {
        /// <summary>
        /// TcMotion objects coordinator
        /// </summary>
        private DriveLogic drvLogic;

        /// <summary>
        /// Selected drive reference, which will be highlighted when needed
        /// </summary>
        private DriveRefType selDrvRef;

        /// <summary>
        /// The tc drive tree
        /// </summary>
        private IDriveTree drvTree;
        /// <summary>
        /// Constructor
        /// </summary>
        public CrossCommunicationViewModel()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="drvLogic">TcMotion objects coordinator</param>
        /// <param name="drvRef">Drive reference being selected</param>
        /// <param name="drvTree">The tc drive tree</param>
        public CrossCommunicationViewModel(DriveLogic drvLogic, DriveRefType drvRef, IDriveTree drvTree)
        {
            this.drvLogic = drvLogic;
            this.selDrvRef = drvRef;
            this.drvTree = drvTree;

            InitReset();
        }

        /// <summary>
        /// Init drive cross communication
        /// </summary>
        private void InitReset()
        {
            if (drvLogic != null)
            {
                // The tree is rebuilt from scratch on every reset, so all item view models, their
                // highlight and visibility state are recreated.
                var xcomms = drvLogic.BuildEtherCATCrossCommunicationTree(true);

                // When the tree is null or empty the existing items, visibility and repair flag
                // are left untouched.
                if (xcomms != null && xcomms.Count > 0)
                {
                    if (CrossCommunicationItemVMs == null)
                    {
                        CrossCommunicationItemVMs = new ObservableCollection<CrossCommunicationItemViewModel>();
                    }

                    CrossCommunicationItemVMs.Clear();

                    foreach (var xcomm in xcomms)
                    {
                        // Items without followers are not added at the top level; a drive only
                        // appears here if it leads at least one follower.
                        if (xcomm.HasFollowers)  // only those with followers can be grandfather for all XCOMM deeper in the tree
                        {
                            CrossCommunicationItemViewModel childVM = new CrossCommunicationItemViewModel(this, xcomm, selDrvRef);
                            CrossCommunicationItemVMs.Add(childVM);
                        }
                    }

                    // Visibility must be applied before the repair check, since only visible top
                    // items are considered for repair.
                    OnShowAllXCOMMsChanged();

                    var vmInServe = CrossCommunicationItemVMs.Where(c => c.IsVisible); // those in service in the current UI
                    IsRepairVisible = CheckIfShouldRepair(vmInServe);
                    // Raised by hand because the property has a plain private setter that does not
                    // notify.
                    RaisePropertyChanged(nameof(IsRepairVisible));
                }
            }
        }

        /// <summary>
        /// Grand father elements those are all Cross Communciation tree elements with high priority
        /// One XCOMM in a tree can have more than one grand fathers
        /// </summary>
        public ObservableCollection<CrossCommunicationItemViewModel> CrossCommunicationItemVMs { get; private set; }

        #region ShowAllXCOMMs property

        /// <summary>
        /// Flag indicating whether it will show all XCOMM in the tree
        /// The default is only showing the top XCOMM containing the selected drive
        /// </summary>
        public bool ShowAllXCOMMs
        {
            get { return showAllXCOMMs; }
            set
            {
                // The visibility update runs only when the value actually changes.
                if (SetProperty(ref showAllXCOMMs, value))
                {
                    OnShowAllXCOMMsChanged();
                    if (CrossCommunicationItemVMs != null)
                    {
                        IsRepairVisible = CheckIfShouldRepair(CrossCommunicationItemVMs.Where(c => c.IsVisible));
                        RaisePropertyChanged(nameof(IsRepairVisible));
                    }
                }
            }
        }
        private bool showAllXCOMMs;

        /// <summary>
        /// Handling the event of ShowAllXCOMMs property changed with hierarchy
        /// </summary>
        private void OnShowAllXCOMMsChanged()
        {
            if (CrossCommunicationItemVMs != null && CrossCommunicationItemVMs.Count > 0)
            {
                if (!showAllXCOMMs)  // only show top high priority level
                {
                    // If no top item contains the selected drive this is null and every top item
                    // becomes hidden.
                    var xcommVM = LookupTopXCOMMVMwithSelectedDrvRef(CrossCommunicationItemVMs);
                    foreach (var xcommItemVM in CrossCommunicationItemVMs)
                    {
                        xcommItemVM.IsVisible = (xcommItemVM == xcommVM);
                    }
                }
                else
                {
                    foreach (var xcommItemVM in CrossCommunicationItemVMs)
                    {
                        xcommItemVM.IsVisible = true;
                    }
                }
            }
        }
        #endregion ShowAllXCOMMs property

        /// <summary>
        /// Method to lookup top <see cref="CrossCommunicationItemViewModel"/> in the tree
        /// with the selected <see cref="DriveRefType"/>
        /// </summary>
        private CrossCommunicationItemViewModel LookupTopXCOMMVMwithSelectedDrvRef(ObservableCollection<CrossCommunicationItemViewModel> list)
        {
            if (list != null && list.Count > 0)
            {
                // Returns the top item of the list whose subtree holds the selected drive; for
                // nested lists only non-null matters, so any hit below makes the enclosing top
                // item the answer.
                foreach (var item in list) // first search on the same level
                {
                    if (item.CrossCommunicationItemModel.DrvRef == selDrvRef)
                    {
                        return item;
                    }

                    if (item.HasFollowers) // deep search for down levels
                    {
                        if (LookupTopXCOMMVMwithSelectedDrvRef(item.FollowerVMs) != null)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        #region repair

        /// <summary>
        /// Flag indicating whether it is valid to do repair with current tree information
        /// </summary>
        public bool IsRepairVisible { get; private set; }

        /// <summary>
        /// Method to check if exist a valid Cross Communication error to be repaired
        /// </summary>
        private bool CheckIfShouldRepair(IEnumerable<CrossCommunicationItemViewModel> list)
        {
            // Recurses through followers and stops at the first item with an address, link or DC
            // link error.
            if (list != null && list.Count() > 0)
            {
                foreach (var item in list)
                {
                    if (item.HasCrossCommunicationErr || item.HasDcLinkOutConfigErr)
                    {
                        return true;
                    }

                    if (item.HasFollowers) // check down levels
                    {
                        if (CheckIfShouldRepair(item.FollowerVMs))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The command to repair the XCOMM counterpart
        /// </summary>
        public ICommand RepairXCOMMCommand
        {
            get
            {
                if (repairXCOMMCommand == null)
                {
                    repairXCOMMCommand = new RelayCommand((p) =>
                    {
                        RepairXCOMM();
                    });
                }
                return repairXCOMMCommand;
            }
        }
        private ICommand repairXCOMMCommand;

        /// <summary>
        /// Repair XCOMM
        /// </summary>
        internal void RepairXCOMM()
        {
            // Any exception aborts the remaining repairs silently and skips the rebuild.
            try
            {
                // Only visible top items are repaired, with the second argument true; the single
                // item repair below passes false.
                if (drvLogic != null && CrossCommunicationItemVMs != null && CrossCommunicationItemVMs.Count > 0)
                {
                    foreach (var top in CrossCommunicationItemVMs)
                    {
                        if (top.IsVisible)
                        {
                            drvLogic.SetEtherCATCrossCommunication(top.CrossCommunicationItemModel, true, null, true);
                        }
                    }

                    // Connectivity is announced once after all repairs, then the tree is rebuilt
                    // to show the new state.
                    drvLogic.NotifyFieldbusConnectivityChanged(drvTree);

                    InitReset();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Repair XCOMM of specified <see cref="CrossCommunicationItemViewModel"/>
        /// </summary>
        internal void RepairXCOMM(CrossCommunicationItemViewModel xcommItemVM)
        {
            try
            {
                if (drvLogic != null && xcommItemVM != null)
                {
                    drvLogic.SetEtherCATCrossCommunication(xcommItemVM.CrossCommunicationItemModel, false, null, true);

                    drvLogic.NotifyFieldbusConnectivityChanged(drvTree);
                }
                
                // Rebuilt even when the drive logic or item is null, so the view is refreshed
                // anyway.
                InitReset();
            }
            catch
            {
            }
        }

        #endregion repair
    }

    /// <summary>
    /// Model class for each <see cref="XCOMMItem"/>
    /// </summary>
    public class CrossCommunicationItemViewModel : ObservableObject
    {
        /// <summary>
        /// Symbol for the target address
        /// </summary>
        internal static readonly string XCOMM_TargetAddress = "⭱";
        /// <summary>
        /// Symbol for linked process data
        /// </summary>
        internal static readonly string XCOMM_ProcessDataLinked = "⥮";
        /// <summary>
        /// Symbol for the DC link out configuration
        /// </summary>
        internal static readonly string XCOMM_DC_LinkOutConfig = "⎓";

        /// <summary>
        /// The owning <see cref="CrossCommunicationViewModel"/>
        /// </summary>
        private CrossCommunicationViewModel xcommViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public CrossCommunicationItemViewModel()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CrossCommunicationItemViewModel(CrossCommunicationViewModel xcommViewModel, XCOMMItem xcommItem, DriveRefType selDrvRef)
        {
            // The owner is passed on to every follower so each level's repair command reaches the
            // same dialog view model.
            this.xcommViewModel = xcommViewModel;

            if (xcommItem != null)
            {
                CrossCommunicationItemModel = xcommItem;

                // display name
                DisplayName = GetDisplayName(xcommItem);

                // first in the cross communciation definition
                HasPrevious = xcommItem.PreviousXCOMMItem != null;

                // cross communication X
                HasCrossCommunication = HasPrevious && xcommItem.ScheduledXCOMMSetting != null;

                if (xcommItem.ScheduledDcLinkOutConfigWord != null)
                {
                    // The property starts null, so the result begins with a space before the
                    // symbol, e.g. " ⎓ (0x0000001F)".
                    ScheduledDclinkOutConfig = ScheduledDclinkOutConfig + " " + XCOMM_DC_LinkOutConfig + string.Format(" (0x{0:X8})", xcommItem.ScheduledDcLinkOutConfigWord.Value);
                }

                HasDcLinkOutConfig = xcommItem.ScheduledDcLinkOutConfigWord != null;

                // Nullable comparison: a null current word with a scheduled one counts as a
                // mismatch.
                HasDcLinkOutConfigErr = HasDcLinkOutConfig && (xcommItem.ScheduledDcLinkOutConfigWord != xcommItem.CurrentDcLinkOutConfigWord);

                if (HasDcLinkOutConfigErr)
                {
                    // The middle branch cannot be reached here, because an error already requires
                    // a scheduled word.
                    DCLinkOutConfigToolTip =
                        (xcommItem.CurrentDcLinkOutConfigWord != null) ?
                        ((xcommItem.ScheduledDcLinkOutConfigWord != null) ?
                        string.Format("The current DC link out configuration {0} is differt from the scheculded one {1}.",
                            string.Format(" (0x{0:X8})", xcommItem.CurrentDcLinkOutConfigWord.Value),
                            string.Format(" (0x{0:X8})", xcommItem.ScheduledDcLinkOutConfigWord.Value)) :
                        "The scheculded DC link out configuration is empty.")
                        :
                        "The current DC link out configuration is empty.";
                }

                // high light brush
                IsHighLighted = xcommItem.DrvRef == selDrvRef;
                if (IsHighLighted)
                {
                    HighLightBackBrush = System.Windows.Media.Brushes.LightBlue;
                }
                
                if(HasCrossCommunication)
                {
                    // EtherCAT physical address
                    CrossCommunicationHeader = string.Format("{0} {1}", XCOMM_TargetAddress, xcommItem.ScheduledXCOMMSetting.TargetPhysAddr);
                    // target drive
                    CrossCommunicationSummary = GetDisplayName(xcommItem.PreviousXCOMMItem) ?? "";
                    // Set EtherCAT address
                    bool isAddrSet = !(xcommItem.CurrentTargetPhysAddr != null && xcommItem.CurrentTargetPhysAddr.Value == xcommItem.ScheduledXCOMMSetting.TargetPhysAddr);
                    // act EtherCAT address
                    ActualTargetEtherCATAddr = (xcommItem.CurrentTargetPhysAddr != null) ? xcommItem.CurrentTargetPhysAddr.ToString() : string.Empty;
                    SetTargetEtherCATAddr = xcommItem.ScheduledXCOMMSetting.TargetPhysAddr.ToString();
                    // EtherCAT target addreess state
                    AddrStateBrush = isAddrSet ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;

                    // Process data link state
                    bool? isLinked = xcommItem.ScheduledXCOMMSetting.IsProcessDataLinked();
                    // An unknown link state, null, is treated as unlinked and counts as an error.
                    bool isUnlinked = !isLinked.HasValue || !(isLinked.Value);
                    if (isUnlinked)
                    {
                        ActualLinkedStatus = "unlinked";
                        SetLinkedStatus = "scheduled";
                    }
                    else
                    {
                        CrossCommunicationHeader = CrossCommunicationHeader + " " + XCOMM_ProcessDataLinked;
                        ActualLinkedStatus = "linked";
                        SetLinkedStatus = string.Empty;
                    }
                    // The linked variable text is only set when both process data trees are known;
                    // otherwise it stays null.
                    if (xcommItem.ScheduledXCOMMSetting.TagetProcessDataTcTree != null && xcommItem.ScheduledXCOMMSetting.OwnProcessDataTcTree != null)
                    {
                        StringBuilder sbLinked = new StringBuilder(xcommItem.ScheduledXCOMMSetting.OwnProcessDataTcTree.PathName);
                        sbLinked.AppendLine();
                        sbLinked.AppendLine(XCOMM_ProcessDataLinked);
                        sbLinked.Append(xcommItem.ScheduledXCOMMSetting.TagetProcessDataTcTree.PathName);
                        SetLinkedVariableDisplayName = sbLinked.ToString();
                    }

                    // Process data link state brush
                    LinkStateBrush = isUnlinked ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;

                    // Has CrossCommunciation error
                    HasCrossCommunicationErr = isAddrSet || isUnlinked;
                }
                
                // Has any follower
                var followers = xcommItem.GetFollowers();
                // FollowerVMs stays null without followers, which HasFollowers reports as false.
                if (followers != null && followers.Count > 0)
                {
                    // build follower VMs
                    FollowerVMs = new ObservableCollection<CrossCommunicationItemViewModel>();

                    foreach (var follower in followers)
                    {
                        // Recursion builds the whole subtree eagerly; a cycle in the follower
                        // chain would not terminate.
                        CrossCommunicationItemViewModel followerVM = new CrossCommunicationItemViewModel(xcommViewModel, follower, selDrvRef);
                        FollowerVMs.Add(followerVM);
                    }
                }
            }
        }

        #region IsVisible Property

        /// <summary>
        /// Flag indicating whether it should be visible;
        /// Default is true by design
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value); }
        }
        /// <summary>
        /// Items start visible; the owning view model hides them afterwards according to
        /// ShowAllXCOMMs.
        /// </summary>
        private bool isVisible = true;

        #endregion IsVisible Property

        #region model
        /// <summary>
        /// The underlying <see cref="XCOMMItem"/>
        /// </summary>
        internal XCOMMItem CrossCommunicationItemModel { get; private set; }
        #endregion model

        #region common info

        /// <summary>
        /// Display name of <see cref="CrossCommunicationItemModel"/>
        /// </summary>
        public string DisplayName { get; private set; }

        private static string GetDisplayName(XCOMMItem xcommItem)
        {
            if (xcommItem != null)
            {
                // Assumes the tree item is set; a null one throws here, e.g. "Axis1 @1002 'A'"
                // with a port label.
                string displayName = string.Format("{0} @{1}", xcommItem.SmTreeItem.Name, xcommItem.OwnPhysAddr);
                if (xcommItem.AMPPortConfig != null)
                {
                    displayName += (" '" + xcommItem.AMPPortConfig.Label + "'");
                }
                return displayName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Flag indicating whether highlighting
        /// </summary>
        public bool IsHighLighted { get; private set; }
        /// <summary>
        /// High light background brush
        /// </summary>
        public System.Windows.Media.Brush HighLightBackBrush { get; private set; }
        #endregion common info

        #region DC link out

        /// <summary>
        /// Scheduled DCLink out expression
        /// </summary>
        public string ScheduledDclinkOutConfig { get; set; }

        /// <summary>
        /// Flag indicating whether it hash dc link out configured
        /// </summary>
        public bool HasDcLinkOutConfig { get; set; }

        /// <summary>
        /// Flag indicating whether it has communication error
        /// </summary>
        public bool HasDcLinkOutConfigErr { get; set; }

        /// <summary>
        /// Brush to show communication status
        /// </summary>
        public System.Windows.Media.Brush DclinkOutConfigBrush
        {
            // Computed from the error flag without notification, so a later change of the flag is
            // not shown until rebinding.
            get { return HasDcLinkOutConfigErr ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black; }
        }

        /// <summary>
        /// Tool tip to indicate the communication status
        /// </summary>
        public string DCLinkOutConfigToolTip { get; set; }

        #endregion DC link out

        #region cross communication

        /// <summary>
        /// Flag indicating whether the XCOMM has a previous one
        /// </summary>
        public bool HasPrevious { get; private set; }

        /// <summary>
        /// Flag indicating whether it has cross communicaton
        /// </summary>
        public bool HasCrossCommunication { get; private set; }

        /// <summary>
        /// Cross Communication header
        /// </summary>
        public string CrossCommunicationHeader { get; private set; }

        /// <summary>
        /// Cross Communication summary
        /// </summary>
        public string CrossCommunicationSummary { get; private set; }

        /// <summary>
        /// Flag indicating whether it has communication error
        /// </summary>
        public bool HasCrossCommunicationErr { get; private set; }

        /// <summary>
        /// Brush to show communication status
        /// </summary>
        public System.Windows.Media.Brush CrossCommunicationInfoBrush
        {
            get { return HasCrossCommunicationErr ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black; }
        }

        #endregion cross communication

        #region Followers

        /// <summary>
        /// View model of followers
        /// </summary>
        public ObservableCollection<CrossCommunicationItemViewModel> FollowerVMs { get; private set; }

        /// <summary>
        /// Flag indicating whether it has any follower
        /// </summary>
        public bool HasFollowers
        {
            get { return FollowerVMs?.Count > 0; }
        }

        #endregion Followers

        /// <summary>
        /// Actual EtherCAT target address of the current <see cref="CrossCommunicationItemModel"/>
        /// </summary>
        public string ActualTargetEtherCATAddr { get; private set; }

        /// <summary>
        /// Scheduled EtherCAT target address of the current <see cref="CrossCommunicationItemModel"/>
        /// </summary>
        public string SetTargetEtherCATAddr { get; private set; }

        /// <summary>
        /// Brush to show the state of <see cref="ActualTargetEtherCATAddr"/>
        /// </summary>
        public System.Windows.Media.Brush AddrStateBrush { get; private set; }

        /// <summary>
        /// Display name of the linked process data variables of the current <see cref="CrossCommunicationItemViewModel"/>
        /// </summary>
        public string SetLinkedVariableDisplayName { get; private set; }

        /// <summary>
        /// It displays the link state of the <see cref="XCOMMItem"/>
        /// </summary>
        public string ActualLinkedStatus { get; private set; }

        /// <summary>
        /// Scheduled link state of the current <see cref="CrossCommunicationItemViewModel"/>
        /// </summary>
        public string SetLinkedStatus
        {
            get;
            private set;
        }

        public System.Windows.Media.Brush LinkStateBrush { get; private set; }

        /// <summary>
        /// Repair XCOMM
        /// </summary>
        public ICommand RepairXCOMMCommand
        {
            get
            {
                if (repairXCOMMCommand == null)
                {
                    repairXCOMMCommand = new RelayCommand((p) =>
                    {
                        // Delegates to the owner, which repairs just this item and then rebuilds
                        // the whole tree, replacing this view model.
                        xcommViewModel?.RepairXCOMM(this);
                    });
                }
                return repairXCOMMCommand;
            }
        }
        private ICommand repairXCOMMCommand;
    }
}
