/*
 * Holds the state the main window banner binds to: a menu toggle, the navigator items in the menu,
 * a delegate for changing the current page, status texts and brushes, a lazily loaded logo, one
 * fixed culture and a drive status view model. RefreschStatus is how drive data reaches the view:
 * it turns a drive's status flags, links and axis state into texts, tooltips and brushes on
 * DrvStatusVM. The NC and I/O properties declared on this class are separate from the same-named
 * ones on DrvStatusVM that RefreschStatus writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using Privalix.TcDriveUICommon.Resources;
using CalreTra.TcDriveManagerUI.Culture;
using System.Globalization;
using System.Collections.ObjectModel;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Windows.Threading;
using System.Windows;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PrivalixBannerViewModel   : ObservableObject
    {
        public PrivalixBannerViewModel()
        {
            this.DrvStatusVM = new DriveStatusViewModel();
            // The culture list holds one entry with the same identifier as SelectedCulture, which
            // has no setter, so only one language can be offered.
            availableCultures = new List<CultureInfo> { new CultureInfo(1033) };  /* 1033: enUS */
        }

        #region Menu
        bool isMenuVisible;
        public bool IsMenuVisible
        {
            get { return isMenuVisible; }
            set { SetProperty(ref isMenuVisible, value); }
        }

        ICommand toggleMenuVisibleCommand;
        public ICommand ToggleMenuVisibleCommand
        {
            get
            {
                if (toggleMenuVisibleCommand == null)
                {
                    // Flips the current value; the command parameter is ignored.
                    toggleMenuVisibleCommand = new RelayCommand(p => { IsMenuVisible = !this.isMenuVisible; });
                }
                return toggleMenuVisibleCommand;
            }
        }

        ObservableCollection<NavigatorTreeViewModel> menuItems = new ObservableCollection<NavigatorTreeViewModel>();
        public ObservableCollection<NavigatorTreeViewModel> MenuItems
        {
            get { return menuItems; }
        }

        ICommand setCurrentPageCommand;
        public ICommand SetCurrentPageCommand
        {
            get
            {
                if (setCurrentPageCommand == null)
                {
                    // The parameter is ignored, and nothing happens while SetCurrentPageAction is
                    // unset, so the banner's owner must assign the action for the command to have
                    // an effect.
                    setCurrentPageCommand = new RelayCommand(p =>
                    {
                        if (this.SetCurrentPageAction != null)
                        {
                            SetCurrentPageAction();
                        }
                    });
                }
                return setCurrentPageCommand;
            }
        }

        public Action SetCurrentPageAction { get; set; }

        #endregion
        #region Status

        string statusText;
        public string StatusText
        {
            get { return statusText; }
            set { SetProperty(ref statusText, value); }
        }

        Brush ioItemStatusBrush;
        public Brush IoItemStatusBrush
        {
            get { return this.ioItemStatusBrush; }
            set { SetProperty(ref ioItemStatusBrush, value); }
        }

        string ioItemInfo;
        public string IoItemInfo
        {
            get { return this.ioItemInfo; }
            set { SetProperty(ref ioItemInfo, value); }
        }
        bool ncItemStatusAvailable;
        public bool NcItemStatusAvailable
        {
            get { return this.ncItemStatusAvailable; }
            set { SetProperty(ref ncItemStatusAvailable, value); }
        }

        Brush ncItemStatusBrush;
        public Brush NcItemStatusBrush
        {
            get { return this.ncItemStatusBrush; }
            set { SetProperty(ref ncItemStatusBrush, value); }
        }

        string ncItemInfo;
        public string NcItemInfo
        {
            get { return this.ncItemInfo; }
            set { SetProperty(ref ncItemInfo, value); }
        }


        #endregion

        #region Settings
        /// <summary>
        /// Loaded on first read and cached; a null result from the picture source is requested
        /// again on the next read.
        /// </summary>
        ImageSource privalixLogoImage;
        public ImageSource PrivalixLogoImage
        {
            get
            {
                if (privalixLogoImage == null)
                {
                    privalixLogoImage = PictureDbBase.GetPrivalixLogo();
                }
                return privalixLogoImage;
            }
        }

        private List<CultureInfo> availableCultures;
        public List<CultureInfo> AvailableCultures
        {
            get { return availableCultures; }
        }

        CultureInfo selCulture = new CultureInfo(1033);
        public CultureInfo SelectedCulture
        {
            get { return selCulture; }
        }
        #endregion

        #region Drive Status
        public DriveStatusViewModel DrvStatusVM { get; private set; }

        /// <summary>
        /// Does nothing unless both the tree and the drive data are given. The online and
        /// description texts, the I/O link and the reset-error flag are updated for any drive. The
        /// axis state and NC link are updated only when the tree is an inverter channel, and for
        /// other trees the NC fields keep their earlier values.
        /// </summary>
        internal void RefreschStatus(IDriveTree DrvTree, TcDMDrive DrvData, string axisState)
        {
            // update drive status
            if (DrvTree != null && DrvData != null)
            {
                this.DrvStatusVM.OnlineText = DrvData.Status.IsDriveOnline ? DriveStatusViewModel.DriveStatus_OnlineText_Online : DriveStatusViewModel.DriveStatus_OnlineText_Offline;

                if (DrvData.Status.IsDriveOnline)
                {
                    this.DrvStatusVM.OnlineTextInfo = Strings.The_drive_is_accessible_for_up;
                }
                else
                {
                    // The offline text starts with the generic message and adds the reported
                    // reason on a new line only when there is one.
                    StringBuilder offlineReason = new StringBuilder(Strings.The_drive_is_not_accessible_1);
                    if (!String.IsNullOrEmpty(DrvData.Status.OfflineReason))
                    {
                        offlineReason.AppendLine();
                        offlineReason.Append(DrvData.Status.OfflineReason);
                    }
                    this.DrvStatusVM.OnlineTextInfo = offlineReason.ToString();
                }

                this.DrvStatusVM.IsOfflineReasonAvailabe = !DrvData.Status.IsDriveOnline && !String.IsNullOrEmpty(DrvData.Status.OfflineReason);
                // Built from the whole offline text, not just the reason. Tabs and line breaks are
                // removed without a replacement, so the two lines "Offline" and "Timeout" become
                // "OfflineTimeout".
                this.DrvStatusVM.OfflineReasonInfo = this.DrvStatusVM.IsOfflineReasonAvailabe ? Regex.Replace(this.DrvStatusVM.OnlineTextInfo.ToString(), "\\t|\\n|\\r", "") : string.Empty;

                // A missing description file takes priority over the description-file flag; when
                // neither is set, both texts are empty.
                this.DrvStatusVM.DescriptionText = DrvData.Status.NoDescription ? DriveStatusViewModel.DriveStatus_DescriptionText_NoDescription 
                    : (DrvData.Status.IsSciDescribed ? DriveStatusViewModel.DriveStatus_DescriptionText_SCI  : string.Empty);
                this.DrvStatusVM.DescriptionTextInfo = DrvData.Status.NoDescription ? Strings.No_description_file_for_this_d 
                    : (DrvData.Status.IsSciDescribed ? string.Format(Strings.This_device_is_described_by_0, DrvData.Status.ScifullPath) : string.Empty);

                this.DrvStatusVM.RefreshEtherCATPhase(DrvData.Status.EtherCATState);

                // io item linked
                this.DrvStatusVM.IoItemInfo = DrvData.Status.IsTcIoItemLinked ? DrvData.TcLink.IoItemPathName : Strings.No_IoItem_linked;
                // An unlinked I/O item shows the placeholder text in gray, and a linked one shows
                // its path name in white.
                this.DrvStatusVM.IoItemStatusBrush = DrvData.Status.IsTcIoItemLinked ? Brushes.White : Brushes.Gray;

                // axis
                if ((DrvTree != null) && (DrvTree is DMInverterChannelType))                    // only for Axis
                {
                    this.DrvStatusVM.AxisStateText = axisState;

                    // nc item linked
                    DMInverterChannelType drvChannelType = (DMInverterChannelType)DrvTree;
                    // Channel id 0 checks the channel A path and any other id checks channel B, so
                    // ids 1 and 2 both use B.
                    bool isLinked = (drvChannelType.ChnId == 0) ? !String.IsNullOrEmpty(DrvData.Status.LinkedTcNcItemPathChnA) : !String.IsNullOrEmpty(DrvData.Status.LinkedTcNcItemPathChnB);

                    this.DrvStatusVM.NcItemStatusAvailable = true;
                    // When linked, the info shows the full path and the short name goes through
                    // GetNcItemShortName; if the path object is missing, the info becomes null.
                    this.DrvStatusVM.NcItemInfo = isLinked ? drvChannelType.TcLink.NcItemPathName?.Value : Strings.No_linked_NCCNC_axis;
                    this.DrvStatusVM.NcItemShortName = isLinked ? GetNcItemShortName(drvChannelType.TcLink.NcItemPathName) : Strings.No_linked_NCCNC_axis;
                    this.DrvStatusVM.NcItemStatusBrush = isLinked ? Brushes.White : Brushes.Gray;
                }

                // resetErrorButton
                this.DrvStatusVM.IsResetErrorEnabled = DriveLogic.IsResetErrorEnabled(DrvTree);
            }
        }

        /// <summary>
        /// Builds a label from a prefix and a shortened path. A known axis type gives a prefix of
        /// the type name and a colon. Otherwise the value's start is compared with the NC and CNC
        /// root names, and if it matches both, the later CNC check wins. With no prefix the full
        /// value is returned unchanged, and a null item returns the no-link text.
        /// </summary>
        private string GetNcItemShortName(TcLinkTypeNcItem linkedNcItem)
        {
            if (linkedNcItem != null)
            {
                string prefix = string.Empty;
                if (linkedNcItem.AxisType != NcCncMcAxisType.Unknown)
                {
                    prefix = string.Format("{0}: ", linkedNcItem.AxisType);
                }
                else if (!String.IsNullOrEmpty(linkedNcItem.Value))
                {
                    if (linkedNcItem.Value.StartsWith(NcCncMcConfig.NcCncRootName_NC))
                    {
                        prefix = "NC: ";
                    }
                    if (linkedNcItem.Value.StartsWith(NcCncMcConfig.NcCncRootName_CNC))
                    {
                        prefix = "CNC: ";
                    }
                }
                
                if (string.IsNullOrEmpty(prefix))
                {
                    return linkedNcItem.Value;
                }

                string shortName = NcCncMcConfig.GetNcCncAxisShortName(linkedNcItem.Value);
                return prefix + shortName;
            }
            return Strings.No_linked_NCCNC_axis;
        }
        #endregion
    }
}
