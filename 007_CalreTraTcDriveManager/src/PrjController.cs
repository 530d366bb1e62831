/*
 * Runs the Drive Manager project operations that need the user: picking an EtherCAT master,
 * confirming that stored drive data will be replaced, and showing the comparison and configuration
 * dialogs. GetCompleteNewDriveLogic validates its inputs, chooses the target master and asks for
 * confirmation; only then does it build a new DriveLogic filled with the drive references found
 * under that master. The selection dialog and the scan dialogs are steps around that method. When
 * silent is set, message boxes become reporter output and questions are treated as accepted. The
 * DTE, package and reporter given to the constructor are shared by all methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Privalix.TcDriveCommon;

using EnvDTE;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcDriveManagerUI.Views;

using Window = System.Windows.Window;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// class for complex funcations of Drive Manager Project
    /// </summary>
    /// <remarks>
    /// Most of the complex functions acquire feedbacks from UI
    /// such as asking a choice to user.
    /// otherwise, DriveLogic class may contain them.
    /// </remarks>
    class PrjController
    {
        /// <summary>
        /// Used to parent the configuration dialog to the IDE main window and, with package, to
        /// build the adapter of each new DriveLogic.
        /// </summary>
        private DTE dte;
        /// <summary>
        /// Taken from the package, so it stays null without one. Every use goes through ?. and
        /// output is then dropped.
        /// </summary>
        private ITcDriveReporter reporter;
        private TcDriveManagerPackage package;

        public PrjController(DTE dte, TcDriveManagerPackage package)
        {
            this.dte = dte;
            this.package = package;

            if (package != null)
                reporter = package.Reporter;
        }

        /// <summary>
        /// Search and return a new DriveLogic Instance from the TwincatProj
        /// </summary>
        internal DriveLogic GetCompleteNewDriveLogic(DriveLogic curDriveLogic, string tcfullpath, int selEtherCATId, bool resumeDMDriveData, bool keepCurEtherCATMaster, bool silent, out bool bCanceled, out DMErrorCode dMError)
        {
            // This code stays in place when no new logic is built and no more specific reason is
            // recorded. That happens when the target master equals the current one or an overwrite
            // question is declined.
            dMError = DMErrorCode.SearchDrives_NoChangIsFound;

            DriveLogic newDriveLogic = null;

            bCanceled = false;

            // Each early failure shows its message in a dialog or, when silent, sends it to the
            // reporter. It then sets bCanceled and returns null with its own error code.
            if (curDriveLogic is null)
            {
                string msg = "Drive logic is null.";

                if (!silent)
                    MessageBox.Show(Application.Current.MainWindow, msg);
                else
                    reporter?.OutputMessage(msg);

                bCanceled = true;
                dMError = DMErrorCode.SearchDrives_DriveLogicIsNull;

                return newDriveLogic;
            }

            if (string.IsNullOrEmpty(tcfullpath))
            {
                string msg = "Twincat project path is empty.";

                if (!silent)
                    MessageBox.Show(Application.Current.MainWindow, msg);
                else
                    reporter?.OutputMessage(msg);

                bCanceled = true;
                dMError = DMErrorCode.SearchDrives_TwinCATProjectpathIsEmpty;

                return newDriveLogic;
            }

            // Missing or empty drive data resets the logic. The same empty state later lets a
            // changed master be taken without any question.
            if (curDriveLogic.DMProj is null || curDriveLogic.DMProj.DriveRefs is null || curDriveLogic.DMProj.DriveRefs.Count == 0)
            {
                curDriveLogic.Reset();
            }

            // find total available EtherCAT masters
            List<TcSmTreeItem> etherCATMasters = curDriveLogic.GetEtherCATMasters(tcfullpath);
            // The current master is needed to honour keepCurEtherCATMaster, to mark and preselect
            // the dialog entry, and to decide whether anything changed.
            TcSmTreeItem curSelEtherCATMaster = curDriveLogic.GetSelectedEtherCATMaster(tcfullpath);
            if (etherCATMasters is null || etherCATMasters.Count == 0)
            {
                string msg = string.Format("No EtherCAT master is found in TwinCAT project '{0}'", tcfullpath);

                if (!silent)
                    MessageBox.Show(Application.Current.MainWindow, msg);
                else
                    reporter?.OutputMessage(msg);

                bCanceled = true;
                dMError = DMErrorCode.SearchDrives_NoEtherCATMasterIsFound;

                return newDriveLogic;
            }

            // get target EtherCAT master tree item
            TcSmTreeItem targetEtherCATMaster = null;

            // If the current master is no longer found by path name, the target stays null. The
            // method then returns null with the initial error code.
            if (keepCurEtherCATMaster)
            {
                if (curSelEtherCATMaster != null && etherCATMasters.FirstOrDefault(e => e.PathName == curSelEtherCATMaster.PathName) != null)
                    targetEtherCATMaster = curSelEtherCATMaster;
            }
            else if (etherCATMasters.Count == 1)
                targetEtherCATMaster = etherCATMasters[0];
            else if (etherCATMasters.Count > 1)
            {
                // Silent mode picks by the configured zero-based index. With three masters, index
                // 2 selects the third one, while index 3 only writes a message and leaves the
                // target null, so the method cancels with SearchDrives_NoEtherCATMasterIsAssigned.
                if (silent)
                {
                    if (selEtherCATId < etherCATMasters.Count)
                        targetEtherCATMaster = etherCATMasters[selEtherCATId];
                    else
                        reporter?.OutputMessage("DefaultEtherCATMasterId is out of the range of the found EtherCAT masters. Please change it in 'Options/TwincAT/Motion/TcDriveManager'.");
                } else
                    targetEtherCATMaster = GetEtherCATMasterFromSelectionDlg(etherCATMasters, curSelEtherCATMaster);

                if (targetEtherCATMaster is null)
                {
                    bCanceled = true;
                    dMError = DMErrorCode.SearchDrives_NoEtherCATMasterIsAssigned;

                    return newDriveLogic;
                }
            }

            // Reached only when a master other than the current one was chosen. With no stored
            // drive references nothing would be overwritten, so no question is asked.
            if (targetEtherCATMaster != null && targetEtherCATMaster != curSelEtherCATMaster)
            {
                bool bConfirmed = (curDriveLogic.DMProj.DriveRefs is null || curDriveLogic.DMProj.DriveRefs.Count == 0);

                // check the target tcproj
                if (!bConfirmed)
                {
                    string curTcPrjFullPath = string.Empty;
                    // The first drive reference with a TcLink stands for the whole project, and
                    // its stored path is resolved against the project directory. With no such
                    // reference the path stays empty and therefore counts as changed.
                    DriveRefType sampleDrvRef = curDriveLogic.DMProj.DriveRefs.FirstOrDefault(d => d.Data != null && d.Data.TcLink != null);

                    if (sampleDrvRef != null)
                        curTcPrjFullPath = DMUtil.GetAbsolutePath(sampleDrvRef.Data.TcLink.TcPrjPath, curDriveLogic.ProjectDirectory);

                    // The comparison ignores case. A different path means the stored drives belong
                    // to another TwinCAT project; in silent mode this stays true and the overwrite
                    // goes ahead without asking.
                    bConfirmed = string.Compare(curTcPrjFullPath, tcfullpath, true) != 0;

                    if (bConfirmed)
                    {
                        if (!silent)
                        {
                            StringBuilder strQuestion = new StringBuilder("The path of TwinCAT project is changed:");
                            strQuestion.AppendLine();
                            strQuestion.AppendFormat("\tcurrent: '{0}'", curTcPrjFullPath);
                            strQuestion.AppendLine();
                            strQuestion.AppendFormat("\tnew: '{0}'", tcfullpath);
                            strQuestion.AppendLine();
                            strQuestion.AppendLine();
                            strQuestion.Append("Do you want to overwrite the current Drive Manager project files?");

                            string question = strQuestion.ToString();

                            bConfirmed = MessageBox.Show(Application.Current.MainWindow, question, "Search drive items in TwinCAT project", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes;

                            // A declined question leaves bConfirmed false, so the build below is
                            // skipped and null is returned with the initial error code.
                            bCanceled = !bConfirmed;
                        }
                    } else
                    {
                        // Within the same project, only a different master path name counts as a
                        // change. With no current master, or a matching path name, nothing changed
                        // and the method returns null with NoError.
                        bConfirmed = (curSelEtherCATMaster != null && targetEtherCATMaster.PathName != curSelEtherCATMaster.PathName);

                        if (bConfirmed)
                        {
                            if (!silent)
                            {
                                StringBuilder strQuestion = new StringBuilder("The selected EtherCAT master is changed:");
                                strQuestion.AppendLine();
                                strQuestion.AppendFormat("\tcurrent: '{0}'", curSelEtherCATMaster.Name);
                                strQuestion.AppendLine();
                                strQuestion.AppendFormat("\tnew: '{0}'", targetEtherCATMaster.Name);
                                strQuestion.AppendLine();
                                strQuestion.AppendLine();
                                strQuestion.Append("Do you want to overwrite the current Drive Manager project files?");
                                strQuestion.AppendLine();
                                strQuestion.AppendLine();
                                strQuestion.AppendLine("Tip! Create an additional Drive Manager project in the same solution to configure drives at a different EtherCAT master.");

                                string question = strQuestion.ToString();

                                bConfirmed = MessageBox.Show(Application.Current.MainWindow, question, "Scan drive items in TwinCAT project", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes;
                            }

                            if (!bConfirmed)
                            {
                                targetEtherCATMaster = curSelEtherCATMaster;
                                bCanceled = true;
                                return newDriveLogic;
                            }
                        } else
                        {
                            dMError = DMErrorCode.NoError;
                            return newDriveLogic;
                        }
                    }
                }

                if (bConfirmed)
                {
                    // The drive references are read through the current logic. They are then added
                    // to a fresh DriveLogic that shares its project directory and reporter and
                    // gets a new adapter over the DTE and package.
                    List<DriveRefType> drvRefs = curDriveLogic.GetDriveRefsFromTwinCATEtherCATMaster(tcfullpath, targetEtherCATMaster, resumeDMDriveData);

                    if (drvRefs != null && drvRefs.Count > 0)
                    {
                        newDriveLogic = new DriveLogic(new TcDM2DTEAdapter(dte, package), curDriveLogic.ProjectDirectory, reporter);
                        newDriveLogic.DMProj.DriveRefs.AddRange(drvRefs);

                        dMError = DMErrorCode.NoError;
                    } else
                    {
                        // Finding no supported drives cancels even though the master change was
                        // confirmed.
                        string msg = string.Format("No supported drives are found in TwinCAT project '{0}'", tcfullpath);

                        if (!silent)
                            MessageBox.Show(Application.Current.MainWindow, msg);
                        else
                            reporter?.OutputMessage(msg);

                        bCanceled = true;
                        dMError = DMErrorCode.SearchDrives_NoSupportedDrivesAreFound;
                    }
                }
            }

            return newDriveLogic;
        }

        /// <summary>
        /// Shows the masters in a modal combo-box dialog and returns the chosen one. It returns
        /// null on cancel or when fewer than two masters are given. The list is sorted in place, so
        /// the caller's list order changes.
        /// </summary>
        private TcSmTreeItem GetEtherCATMasterFromSelectionDlg(List<TcSmTreeItem> etherCATMasters, TcSmTreeItem curSelEtherCATMaster)
        {
            TcSmTreeItem selectedMaster = null;

            if (etherCATMasters != null && etherCATMasters.Count > 1)
            {
                // Enabled masters come first in descending TreeItemId, and disabled ones follow in
                // ascending TreeItemId; a missing id compares as equal. Example: enabled ids 3 and
                // 7 with disabled ids 5 and 2 sort as 7, 3, 2, 5.
                etherCATMasters.Sort(delegate (TcSmTreeItem x, TcSmTreeItem y) {
                    if (x.Disabled == DISABLED_STATE.SMDS_NOT_DISABLED) {
                        if (y.Disabled != DISABLED_STATE.SMDS_NOT_DISABLED)
                            return -1;
                        else
                            return (x.TreeItemId == null || y.TreeItemId == null) ? 0 : y.TreeItemId.Value.CompareTo(x.TreeItemId.Value);
                    }
                    else
                    {
                        if (y.Disabled == DISABLED_STATE.SMDS_NOT_DISABLED)
                            return 1;
                        else {
                            return (x.TreeItemId == null || y.TreeItemId == null) ? 0 : x.TreeItemId.Value.CompareTo(y.TreeItemId.Value);
                        }
                    }
                });

                // Maps each master to its label, which is the name followed by ' [Disabled]' and '
                // -- current --' where they apply. The combo box shows Value and yields the master
                // object, the Key, as SelectedValue.
                Dictionary<TcSmTreeItem, string> selections = new Dictionary<TcSmTreeItem, string>();

                foreach (TcSmTreeItem etherMasterItem in etherCATMasters)
                {
                    StringBuilder prefix = new StringBuilder();
                    prefix.Append(etherMasterItem.Name);

                    if (etherMasterItem.Disabled != DISABLED_STATE.SMDS_NOT_DISABLED)
                        prefix.Append(" [Disabled]");

                    if (curSelEtherCATMaster != null && curSelEtherCATMaster.PathName == etherMasterItem.PathName)
                        prefix.Append(" -- current --");

                    selections.Add(etherMasterItem, prefix.ToString());
                }

                DMSimpleSelectionWindow dlg = new DMSimpleSelectionWindow();
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.Title = "Search drives...";
                dlg.lblDescription.Text = "Choose an EtherCAT Master availble in TwinCAT project.";
                dlg.cmbSeletions.ItemsSource = selections;
                dlg.cmbSeletions.SelectedValuePath = "Key";
                dlg.cmbSeletions.DisplayMemberPath = "Value";
                // Preselects the current master, matched by path name, or the first entry after
                // sorting when there is no current master. If the current master is not in the
                // list, nothing is preselected.
                dlg.cmbSeletions.SelectedValue = (curSelEtherCATMaster != null) ? etherCATMasters.FirstOrDefault(e => e.PathName == curSelEtherCATMaster.PathName) : etherCATMasters[0];
                dlg.Owner = Application.Current.MainWindow;
                dlg.ShowDialog();

                // Only a true DialogResult yields a master; false or an unset result gives null.
                if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    selectedMaster = (TcSmTreeItem)dlg.cmbSeletions.SelectedValue;
            }

            return selectedMaster;
        }

        /// <summary>
        /// Reads the drives under the currently selected master and compares them with the stored
        /// drive references. Returns the comparison rows only when the view model reports a
        /// difference, otherwise null.
        /// </summary>
        internal ObservableCollection<ScanDeviceDrivesCompareItemViewModel> GetDefaultChanges(DriveLogic curDriveLogic, string tcfullpath, bool resumeDMDriveData)
        {
            ObservableCollection<ScanDeviceDrivesCompareItemViewModel> scanDeviceDrivesCompareItemVM = null;
            TcSmTreeItem curSelEtherCATMaster = curDriveLogic.GetSelectedEtherCATMaster(tcfullpath);
 
            List<DriveRefType> drvRefsNew = curDriveLogic.GetDriveRefsFromTwinCATEtherCATMaster(tcfullpath, curSelEtherCATMaster, resumeDMDriveData);
            List<DriveRefType> drvRefsOld = curDriveLogic.DMProj.DriveRefs;

            ScanDeviceDrivesCompareViewModel scanDeviceCompareViewModel = new ScanDeviceDrivesCompareViewModel(curDriveLogic.ProjectDirectory, drvRefsNew, drvRefsOld);

            if (scanDeviceCompareViewModel.HasDifference)
                scanDeviceDrivesCompareItemVM = scanDeviceCompareViewModel.CompareItemVMs;

            return scanDeviceDrivesCompareItemVM;
        }

        /// <summary>
        /// Hosts the comparison view in a modal window centred on the application main window. The
        /// view model gets a reference to the window before it is shown, and the dialog result is
        /// returned unchanged.
        /// </summary>
        internal bool? ShowScanDeviceDrivesCompareDialog(ScanDeviceDrivesCompareViewModel scanDevicesCompareViewModel)
        {
            Window win = new Window();

            ScanDeviceDrivesCompareView scanDevicesCompareView = new ScanDeviceDrivesCompareView();
            scanDevicesCompareView.DataContext = scanDevicesCompareViewModel;
            win.Content = scanDevicesCompareView;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.Title = "Search drives ...";
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = Application.Current.MainWindow;
            scanDevicesCompareViewModel.SelfAsDialog = win;

            return win.ShowDialog();
        }

        internal bool? ShowFirstSettingsAfterScan(DriveLogic driveLogic, bool silent)
        {
            // The override cursor is cleared so the dialog shows normal cursors, and the finally
            // block restores it on every exit path.
            var c = System.Windows.Input.Mouse.OverrideCursor;
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                return ShowScanDeviceResultConfigDialog("Search drives ...", driveLogic, null, silent);
            } finally
            {
                System.Windows.Input.Mouse.OverrideCursor = c;
            }
        }

        internal bool? CheckAndShowConfirmDialogForNewPowersupply(DriveLogic driveLogic, DriveRefType newDrvRef, bool silent)
        {
            var c = System.Windows.Input.Mouse.OverrideCursor;
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = null;

                // Only power supplies and drives that need DC-link settings get the dialog, so
                // null here means no dialog was needed. newDrvRef and its Data must not be null.
                if (newDrvRef.Data.IsPowerSupply || newDrvRef.Data.NeedDCLinkSettings)
                    return ShowScanDeviceResultConfigDialog("New drives ...", driveLogic, newDrvRef, silent);
                else
                    return null;
            } finally
            {
                System.Windows.Input.Mouse.OverrideCursor = c;
            }
        }

        /// <summary>
        /// Returns true in silent mode once initialisation succeeds and the window's result
        /// otherwise. If initialisation or the window throws, it writes the exception to the
        /// reporter and returns null.
        /// </summary>
        private bool? ShowScanDeviceResultConfigDialog(string dialogTitle, DriveLogic targetDrvLogic, DriveRefType targetDrvRef, bool silent)
        {
            try
            {
                bool? dlgRet = false;
                var scanResultVM = new ScanDeviceResultConfigViewModel();
                var task = scanResultVM.Init(targetDrvLogic, targetDrvRef);
                // Waits for the view model's initialisation, keeping the UI dispatcher pumping,
                // before the window is built.
                var initFrame = new System.Windows.Threading.DispatcherFrame();
                // The continuation runs on the thread pool and ends the nested frame, so PushFrame
                // returns on the UI thread. Blocking with GetResult alone could deadlock if Init
                // continues on the dispatcher.
                task.ContinueWith(t => initFrame.Continue = false, TaskScheduler.Default);
                System.Windows.Threading.Dispatcher.PushFrame(initFrame);
                // The task has completed by this point, so this does not block. It rethrows any
                // failure of Init, and the catch below reports it.
                task.GetAwaiter().GetResult();

                if (!silent)
                {
                    Window win = new Window();

                    ScanDeviceResultConfigView scanDeviceResultView = new ScanDeviceResultConfigView();
                    scanDeviceResultView.DataContext = scanResultVM;
                    win.Content = scanDeviceResultView;
                    win.SizeToContent = SizeToContent.WidthAndHeight;
                    // The height limit is the larger of the work-area height and the
                    // virtual-screen height left over by it. Example: a 2160-unit virtual screen
                    // with a 1040-unit work area gives max(1120, 1040) = 1120.
                    win.MaxHeight = Math.Max(SystemParameters.VirtualScreenHeight - SystemParameters.WorkArea.Height, SystemParameters.WorkArea.Height);
                    win.Title = dialogTitle;
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The IDE main window is available only as a native handle, so it becomes the
                    // owner through WindowInteropHelper. This keeps the modal dialog tied to the
                    // IDE window.
                    IntPtr windowHandle = (IntPtr)dte.MainWindow.HWnd;
                    new System.Windows.Interop.WindowInteropHelper(win).Owner = windowHandle;
                    scanResultVM.SelfAsDialog = win;    // both side reference before show modal
                    dlgRet = win.ShowDialog();
                }
                else
                    dlgRet = true;

                return dlgRet;
            } catch(Exception ex)
            {
                reporter?.OutputError(ex.ToString());
            }

            return null;
        }
    }
}
