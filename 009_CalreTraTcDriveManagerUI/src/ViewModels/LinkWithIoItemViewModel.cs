/*
 * Lets a user link the root drive of a drive tree to an EtherCAT IO item in a TwinCAT project,
 * unlink it, or create a new IO item and link to it. The constructor reads the drive refs
 * currently found under the project's EtherCAT master once and keeps them in curDrvRefsiInTwinCAT.
 * Every later query (available items, name uniqueness, item creation) works from that snapshot,
 * not from a fresh read. The code treats a TcDMDrive root and a DMInverterTypeDevice child
 * differently: roots match top-level TwinCAT drive refs, while inverter devices match children of
 * their parent power drive's TwinCAT entry. IoItemViewModel wraps one TcLinkType for display in
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class LinkWithIoItemViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Gives access to the project's drive refs, the project directory and the TwinCAT system
        /// manager; every operation below goes through it.
        /// </summary>
        private DriveLogic drvLogic;
        private IDriveTree drvTree;
        /// <summary>
        /// Only checked for null in UpateUI, which does nothing while this is null; its members are
        /// not called here.
        /// </summary>
        private TwinCATLogic twinCATLogic;
        /// <summary>
        /// Snapshot of the drive refs found under the selected EtherCAT master, taken once in Init
        /// and reused by all later lookups.
        /// </summary>
        private List<DriveRefType> curDrvRefsiInTwinCAT;
        private IoItemViewModel selIoItem;
        private string newIoItemName;
        /// <summary>
        /// TwinCAT project path as stored in the link, possibly relative; it is resolved against
        /// the project directory before use, and it stays empty when no project was found or
        /// chosen.
        /// </summary>
        private string curTcPath = string.Empty;
        
        public LinkWithIoItemViewModel()
            : base()
        { }

        /// <summary>
        /// Leaves the view model uninitialised, with no commands or item list, when either the
        /// drive logic or the drive tree is null.
        /// </summary>
        public LinkWithIoItemViewModel(DriveLogic drvLogic, TwinCATLogic tclogic, IDriveTree drvTree)
        {
            this.drvLogic = drvLogic;
            this.drvTree = drvTree;
            this.twinCATLogic = tclogic;
            if(this.drvLogic!=null && this.drvTree!=null)
                this.Init();
       }

        /// <summary>
        /// The TwinCAT snapshot is taken first because the refresh run by UpateUI filters against
        /// it, and the collection must exist before that refresh clears and fills it.
        /// </summary>
        private void Init()
        {
            curDrvRefsiInTwinCAT = GetCurrentDriveRefInTwinCAT();

            this.UnlinkCurrentIoItemCommand = new RelayCommand((p) => { this.UnlinkCurrentIoItem(); });
            this.LinkIoItemCommand = new RelayCommand((p) => { this.LinkSelectedIoItem(); });
            this.NewAndLinkIoItemCommand = new RelayCommand((p) => { this.NewAndLinkIoItem(); });
            
            AvailableIoItems = new ObservableCollection<IoItemViewModel>();
            UpateUI();
        }

        /// <summary>
        /// Rebuilds CurrentIoItem from the root drive's current link and raises change
        /// notifications for the properties that depend on it, then recomputes the list of linkable
        /// items.
        /// </summary>
        private void UpateUI()
        {
            if (this.twinCATLogic != null)
            {
                this.CurrentIoItem = new IoItemViewModel(IDriveTreeHelper.GetRootDMDrive(this.drvTree).TcLink);
                RaisePropertyChanged("CurrentIoItem");
                RaisePropertyChanged("UnlinkVisibility");
                RaisePropertyChanged("IsLinkEnabled");
                RefreshAvailableIoItems();
                if (CurrentIoItem == null)
                {
                    NewIoItemName = IDriveTreeHelper.GetRootDMDrive(this.drvTree).Name;
                }
            }
        }    

        /// <summary>
        /// Prefers the TwinCAT path already used by any drive ref in the project, so all drives
        /// stay in one TwinCAT project. Only when no ref has one does it fall back to the solution,
        /// which may show a selection dialog.
        /// </summary>
        private List<DriveRefType> GetCurrentDriveRefInTwinCAT()
        {
           
            DriveRefType existDriveRefInTwinCAT = this.drvLogic.DMProj.DriveRefs.FirstOrDefault(
                d => d.Data != null && d.Data.TcLink != null && !string.IsNullOrEmpty(d.Data.TcLink.TcPrjPath));
            if (existDriveRefInTwinCAT != null)
                curTcPath = existDriveRefInTwinCAT.Data.TcLink.TcPrjPath;
            else
                curTcPath = GetTcPathInSolution();

            // Returns the drive refs under the EtherCAT master chosen for that project, as
            // reported by DriveLogic.
            string tcPath  = DMUtil.GetAbsolutePath(curTcPath, this.drvLogic.ProjectDirectory);
            TcSmTreeItem tcEtherCATMasterItem = this.drvLogic.GetSelectedEtherCATMaster(tcPath);
            return drvLogic.GetDriveRefsFromTwinCATEtherCATMaster(tcPath, tcEtherCATMasterItem,true);
        }

        #region Common

        /// <summary>
        /// Fills AvailableIoItems with the TwinCAT drive refs that fit this drive and that no
        /// project drive already links to. If the drive tree is neither a TcDMDrive nor a
        /// DMInverterTypeDevice, or the snapshot is null, the list stays empty.
        /// </summary>
        private void RefreshAvailableIoItems()
        {
            AvailableIoItems.Clear();

            List<DriveRefType> existDrvRefs= new List<DriveRefType>();
            // For a root drive, a candidate is a top-level TwinCAT ref with the root's order code
            // for which no project drive ref has the same order code and the same IoItemPathName,
            // compared case-insensitively.
            if (this.drvTree is TcDMDrive)
            {
                TcDMDrive root = (TcDMDrive)this.drvTree;
                if (this.drvLogic.DMProj != null && curDrvRefsiInTwinCAT != null)
                {
                    foreach (DriveRefType topDrvRef in curDrvRefsiInTwinCAT)
                    {
                        DriveRefType drvRef = this.drvLogic.DMProj.DriveRefs.FirstOrDefault(d => d.Data != null && d.Data.DataBaseType.OrderCode == topDrvRef.Data.DataBaseType.OrderCode
                            && d.Data.TcLink != null && topDrvRef.Data != null && topDrvRef.Data.TcLink != null && string.Compare(d.Data.TcLink.IoItemPathName, topDrvRef.Data.TcLink.IoItemPathName, true) == 0);
                        // Example: TwinCAT holds two slaves of the root's order code at paths A
                        // and B, and the project already links a drive to A; only B is offered.
                        if (drvRef == null && topDrvRef.Data.DataBaseType.OrderCode == root.DataBaseType.OrderCode) 
                        {
                            existDrvRefs.Add(topDrvRef);
                        }
                    }
                }
            }
            else if (this.drvTree is DMInverterTypeDevice)
            {
                DriveRefType refroot = drvLogic.LookupDriveRef(this.drvTree);
                if(refroot!=null && curDrvRefsiInTwinCAT != null)
                {
                    DriveRefType powerDriveRef = refroot.Parent;
                    if (powerDriveRef != null && powerDriveRef.Data != null && powerDriveRef.Data.TcLink != null)
                    {
                        DriveRefType topDriveRef = curDrvRefsiInTwinCAT.FirstOrDefault(d => d.Data.DataBaseType.OrderCode == powerDriveRef.Data.DataBaseType.OrderCode &&
                            d.Data.TcLink.IoItemPathName == powerDriveRef.Data.TcLink.IoItemPathName);
                        if (topDriveRef != null)
                        {
                            foreach(DriveRefType childDrvRef in topDriveRef.Items)
                            {
                                // A child is excluded when a sibling under the project's power
                                // drive already links to the same path, compared
                                // case-insensitively; otherwise it is offered only if its order
                                // code equals this device's.
                                DriveRefType drvRef = powerDriveRef.Items.FirstOrDefault(d => d.Data != null && d.Data.DataBaseType.OrderCode == childDrvRef.Data.DataBaseType.OrderCode
                                      && d.Data.TcLink != null && childDrvRef.Data != null && childDrvRef.Data.TcLink != null && string.Compare(d.Data.TcLink.IoItemPathName, childDrvRef.Data.TcLink.IoItemPathName, true) == 0);
                                if (drvRef == null && childDrvRef.Data.DataBaseType.OrderCode == refroot.Data.DataBaseType.OrderCode)
                                {
                                    
                                    existDrvRefs.Add(childDrvRef);
                                }
                            }
                        }
                    }
                }
            }

            if(existDrvRefs.Count>0)
            {
                foreach (DriveRefType existDrvRef in existDrvRefs)
                    AvailableIoItems.Add(new IoItemViewModel(existDrvRef.Data.TcLink));
            }
        }

       
        public IoItemViewModel CurrentIoItem { get; private set; }


        /// <summary>
        /// Hides the unlink action when there is no link or the link has no IO item path.
        /// </summary>
        public Visibility UnlinkVisibility
        {

            get
            {
                if (CurrentIoItem == null || string.IsNullOrEmpty(CurrentIoItem.PathName))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        
        public ICommand UnlinkCurrentIoItemCommand { get; private set; }
        /// <summary>
        /// Clears only the IO item part of the root's link (path, Info, previous port); TcPrjPath,
        /// ItemId and ObjectId are left as they are. UpateUI then rebuilds the current item and the
        /// candidate list.
        /// </summary>
        private void UnlinkCurrentIoItem()
        {
          
            TcDMDrive drv = IDriveTreeHelper.GetRootDMDrive(this.drvTree);
            if(drv!=null && drv.TcLink!=null)
            {
                drv.TcLink.IoItemPathName = string.Empty;
                drv.TcLink.Info = null;
                drv.TcLink.SelectedPreviousPort = null;
                UpateUI();
            }
         }

        public ObservableCollection<IoItemViewModel> AvailableIoItems { get; private set; }

        
        /// <summary>
        /// SetProperty returns true only when the value actually changed, and only then is
        /// IsLinkEnabled re-announced so the link button follows the selection.
        /// </summary>
        public IoItemViewModel SelectedIoItem
        {
            get
            {
                return selIoItem;
            }
            set
            {
                if (this.SetProperty(ref selIoItem, value))
                {
                    OnPropertyChanged("IsLinkEnabled");
                }

            }
        }

        public bool IsLinkEnabled
        {
            get
            {
                return (this.selIoItem != null);
            }
        }

        public ICommand LinkIoItemCommand { get; private set; }
        /// <summary>
        /// Links only when the selected item carries a TwinCAT project path. The link is cloned so
        /// that later edits to the root's link do not change the item shown in the list. If the
        /// view model is hosted as a dialog, the dialog then closes with a true result.
        /// </summary>
        private void LinkSelectedIoItem()
        {
            if (selIoItem != null
                && !string.IsNullOrEmpty(this.selIoItem.TcLink.TcPrjPath))
            {
                IDriveTreeHelper.GetRootDMDrive(this.drvTree).TcLink = this.selIoItem.TcLink.Clone();
                UpateUI();
                if (this.SelfAsDialog != null)
                    this.SelfAsDialog.DialogResult = true;
            }
        }
        #endregion

        #region NewIoItem
        /// <summary>
        /// A duplicate name is rejected. The message box is shown and a change is still raised for
        /// the old value, so the bound text box reverts to the last accepted name. An empty value
        /// is always accepted, since the uniqueness check is skipped for it.
        /// </summary>
        public string NewIoItemName
        {
            get
            {
                return newIoItemName;
            }
            set
            {
                if (newIoItemName == value)
                    return;
                
                if(!string.IsNullOrEmpty(value) && !IsDriveNameUnique(value))
                {
                    MessageBox.Show(Application.Current.MainWindow,"Same name already existed, give a unique name.");
                    OnPropertyChanged("NewIoItemName");
                }
                else
                {
                    newIoItemName = value;
                    OnPropertyChanged("NewIoItemName");
                }
            }
        }

        public ICommand NewAndLinkIoItemCommand { get; private set; }
        /// <summary>
        /// Creates a new IO item in the TwinCAT configuration and points the root drive's link at
        /// it. Nothing happens unless a name and a TwinCAT path are set. Any exception along the
        /// way is shown in a message box instead of propagating.
        /// </summary>
        private void NewAndLinkIoItem()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.newIoItemName)
                    && !string.IsNullOrEmpty(curTcPath) )
                {
                    if (this.drvTree is TcDMDrive)
                    {
                        if (drvLogic.LookupDriveRef(this.drvTree) != null && !string.IsNullOrEmpty(this.newIoItemName))
                        {
                            TcDMDrive root = IDriveTreeHelper.GetRootDMDrive(this.drvTree);
                            // Needs a product revision for the new item and at least one TwinCAT
                            // drive ref; the first one serves as the anchor for placing the new
                            // item.
                            if (!string.IsNullOrEmpty(root.ProductRevision) && curDrvRefsiInTwinCAT != null && curDrvRefsiInTwinCAT.Count > 0)
                            {
                                string tcPath = DMUtil.GetAbsolutePath(curTcPath, drvLogic.ProjectDirectory);
                                TcSysManager sysmanager = drvLogic.GetTcSysManager(tcPath);
                                if (sysmanager != null && curDrvRefsiInTwinCAT[0].Data != null && curDrvRefsiInTwinCAT[0].Data.TcLink != null
                                    && !string.IsNullOrEmpty(curDrvRefsiInTwinCAT[0].Data.TcLink.IoItemPathName))
                                {
                                    TcSmTreeItem tcEtherCATitem = sysmanager.LookupTreeItem(curDrvRefsiInTwinCAT[0].Data.TcLink.IoItemPathName);
                                    if (tcEtherCATitem != null)
                                    {

                                        // The new item is created under the parent of the first
                                        // existing drive's item, so it becomes a sibling of the
                                        // existing drives.
                                        TcSmTreeItem ioItem = tcEtherCATitem.Parent.CreateChild(this.newIoItemName, 9099, "", root.ProductRevision);
                                        if (ioItem != null)
                                        {
                                            // The link records the project path as stored
                                            // (possibly relative), the new item's path, and, when
                                            // the tree item can be read, its ids plus the slave's
                                            // Info and previous port.
                                            if (root.TcLink == null)
                                                root.TcLink = new TcLinkType();
                                            root.TcLink.TcPrjPath = curTcPath;
                                            root.TcLink.IoItemPathName = ioItem.PathName;
                                            TreeItem treeItem = ioItem.GetTreeItem();
                                            if (treeItem != null)
                                            {
                                                root.TcLink.ItemId = treeItem.ItemId;
                                                root.TcLink.ObjectId = treeItem.ObjectId;
                                                root.TcLink.Info = treeItem.EtherCAT.Slave.Info;
                                                root.TcLink.SelectedPreviousPort = treeItem.EtherCAT.Slave.SelectedPreviousPort;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else if (this.drvTree is DMInverterTypeDevice)
                    {
                        DriveRefType refRoot = drvLogic.LookupDriveRef(this.drvTree);
                        if (refRoot != null && curDrvRefsiInTwinCAT != null)
                        {
                            
                            TcDMDrive root = IDriveTreeHelper.GetRootDMDrive(this.drvTree);
                            DriveRefType powerDriveRef = refRoot.Parent;
                            if (powerDriveRef != null && powerDriveRef.Data != null && powerDriveRef.Data.TcLink != null)
                            {

                                // Same parent lookup as in RefreshAvailableIoItems: the power
                                // drive's TwinCAT entry is matched by order code and exact path
                                // name.
                                DriveRefType topDriveRef = curDrvRefsiInTwinCAT.FirstOrDefault(d => d.Data.DataBaseType.OrderCode == powerDriveRef.Data.DataBaseType.OrderCode &&
                            d.Data.TcLink.IoItemPathName == powerDriveRef.Data.TcLink.IoItemPathName);
                                if (topDriveRef != null)
                                {
                                    string tcPath = DMUtil.GetAbsolutePath(curTcPath, drvLogic.ProjectDirectory);
                                    TcSysManager sysmanager = drvLogic.GetTcSysManager(tcPath);
                                    if (sysmanager != null)
                                    {
                                        
                                        TcSmTreeItem tcEtherCATitem = !string.IsNullOrEmpty(topDriveRef.Data.TcLink.IoItemPathName)? sysmanager.LookupTreeItem(topDriveRef.Data.TcLink.IoItemPathName):null;
                                        if (tcEtherCATitem != null)
                                        {

                                            // Unlike the root-drive case, the new item is created
                                            // directly under the power drive's own IO item, as its
                                            // child.
                                            TcSmTreeItem ioItem = tcEtherCATitem.CreateChild(this.newIoItemName, 9099, "", root.ProductRevision);
                                            if (ioItem != null)
                                            {
                                                if (root.TcLink == null)
                                                    root.TcLink = new TcLinkType();
                                                root.TcLink.TcPrjPath = curTcPath;
                                                root.TcLink.IoItemPathName = ioItem.PathName;
                                                TreeItem treeItem = ioItem.GetTreeItem();
                                                if (treeItem != null)
                                                {
                                                    root.TcLink.ItemId = treeItem.ItemId;
                                                    root.TcLink.ObjectId = treeItem.ObjectId;
                                                    root.TcLink.Info = treeItem.EtherCAT.Slave.Info;
                                                    root.TcLink.SelectedPreviousPort = treeItem.EtherCAT.Slave.SelectedPreviousPort;
                                                }
                                            }

                                        }
                                    }

                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message);
            }
        }

        /// <summary>
        /// Compares names case-insensitively against the same scope a new item would join: the
        /// top-level TwinCAT drive refs for a root drive, or the power drive's TwinCAT children for
        /// an inverter device. Refs without a name are ignored. If no scope can be found, the name
        /// counts as unique.
        /// </summary>
        private bool IsDriveNameUnique(string drivename)
        {
            bool bUnique = true;
            if (this.drvTree is TcDMDrive)
            {
                bUnique = curDrvRefsiInTwinCAT.FirstOrDefault(d => d.Data != null && !string.IsNullOrEmpty(d.Data.Name) && string.Compare(d.Data.Name, drivename, true)==0) == null;
            }
            else if (this.drvTree is DMInverterTypeDevice)
            {
                DriveRefType refRoot = drvLogic.LookupDriveRef(this.drvTree);
                if (refRoot != null && curDrvRefsiInTwinCAT != null)
                {

                    DriveRefType powerDriveRef = refRoot.Parent;
                    if (powerDriveRef != null && powerDriveRef.Data != null && powerDriveRef.Data.TcLink != null)
                    {

                        DriveRefType topDriveRef = curDrvRefsiInTwinCAT.FirstOrDefault(d => d.Data.DataBaseType.OrderCode == powerDriveRef.Data.DataBaseType.OrderCode &&
                    d.Data.TcLink.IoItemPathName == powerDriveRef.Data.TcLink.IoItemPathName);
                        if (topDriveRef != null)
                        {
                            bUnique = topDriveRef.Items.FirstOrDefault(d => d.Data != null && !string.IsNullOrEmpty(d.Data.Name) && string.Compare(d.Data.Name, drivename, true) == 0) == null;
                            
                        }
                    }
                }
            }
            return bUnique;
        }
        #endregion

        #region TcPath

        /// <summary>
        /// Returns the only TwinCAT project in the solution, or asks the user to choose when there
        /// are several. With none, or when the dialog is cancelled or closed without confirming,
        /// the result is an empty string.
        /// </summary>
        private string GetTcPathInSolution()
        {
            List<string> tclist = this.drvLogic.GetTcPathsInSolution();
            string bestTcPath = string.Empty;
            if (tclist.Count == 1)
                bestTcPath = tclist.FirstOrDefault();
            else if (tclist.Count > 1)
            {
                DMSimpleSelectionWindow dlg = new DMSimpleSelectionWindow();
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.Title = "Selection window";
                dlg.lblDescription.Text = "Choose the target TwinCAT project.";
                dlg.cmbSeletions.ItemsSource = tclist;
                dlg.Owner = Application.Current.MainWindow;

                // ShowDialog is modal, so this call blocks until the user closes the window, which
                // can happen during construction of the view model.
                dlg.ShowDialog();
                if (dlg.DialogResult.HasValue)
                {
                    if (dlg.DialogResult.Value == true)
                    {
                        bestTcPath = dlg.cmbSeletions.SelectedItem as string;
                    }
                }
            }

            return bestTcPath;
        }
        #endregion

        
    }

    /// <summary>
    /// Read-only display wrapper around a TcLinkType; Name and PathName are copied once at
    /// construction and do not follow later changes to the link.
    /// </summary>
    public class IoItemViewModel
    {
        private TcLinkType tclink;
        /// <summary>
        /// A null link yields null Name and PathName. Name is taken from Info only when Info is
        /// present, so a link cleared by unlinking shows no name.
        /// </summary>
        public IoItemViewModel(TcLinkType tclink)
        {
            this.tclink = tclink;
            if(tclink!=null)
            {
                if (tclink.Info != null)
                    this.Name = tclink.Info.Name;
                this.PathName = tclink.IoItemPathName;
            }
        }

        public TcLinkType TcLink { get { return tclink; } }
        public string Name { get; set; }
        public string PathName { get; set; }
    }
}
