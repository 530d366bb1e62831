/*
 * Hosts a WPF editor page and view model for one drive node inside a Visual Studio window pane and
 * connects them to the shell. During Initialize, PrivateInit takes the logic object, drive data
 * and tree node from the document data, picks either the channel page or the device base page from
 * the drive flags and the node's runtime type, and then wires selection, status and menu command
 * handlers to whichever view model was built. Selection changes go to the Properties window
 * through one shared SelectionContainer and the ITrackSelection service. OnCreate runs a first
 * refresh and then subscribes to shell frame events; OnClose unsubscribes using the stored cookie,
 * and on-screen changes for this pane are forwarded to the view model.
 */
namespace CalreTra.TcDriveManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using CalreTra.TcDriveManagerUI.ViewModels;
    using CalreTra.TcDriveManagerUI.Views;
    using CalreTra.TcDriveManagerLib;
    using Privalix.TcDriveCommon;
    using EnvDTE;
    using CalreTra.TcDriveBase;
    using System.Windows.Input;
    using SelectionContainer = Microsoft.VisualStudio.Shell.SelectionContainer;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(Microsoft.VisualStudio.TextManager.Interop.IVsTextViewEvents))]
    public sealed class DriveEditorPane : WindowPane, IVsWindowFrameEvents
    {
        /// <summary>
        /// Every command built by addCommand is kept here so DrvStatus_ValueChanged can re-run the
        /// enabled query on all of them when the online state flips.
        /// </summary>
        private List<OleMenuCommand> dm2CmdList = new List<OleMenuCommand>();

        private TcDriveManagerPackage editorPackage;
        private VsReporter reporter;
        private DriveDocumentData docData;
        private DriveLogic drvLogic;
        private DriveRefType drvRef;
        private IDriveTree idrvTree;
        private TcDMDrive drvData;

        internal DMBaseViewModel BaseVM
        {
            get { return this.baseVM; }
        }
        /// <summary>
        /// Assigned by whichever Init editor method runs; stays null when no branch in PrivateInit
        /// matches, which is why the handlers check it before use.
        /// </summary>
        private DMBaseViewModel baseVM = null;
        /// <summary>
        /// Shared by showProperty and PrepareSelectionContainer and created lazily by whichever of
        /// them runs first.
        /// </summary>
        private SelectionContainer selContainer = null;
        private ITrackSelection trackSel = null;

        /// <summary>
        /// Only stores references; the view, view model and commands are built later, in
        /// Initialize.
        /// </summary>
        public DriveEditorPane(TcDriveManagerPackage editorPackage, DriveDocumentData docData)
        : base(null)
        {
            this.editorPackage = editorPackage;
            // With a null package the reporter stays null, and PrivateInit errors are then dropped
            // without output.
            if (editorPackage != null)
            {
                this.reporter = editorPackage.Reporter;
            }
            this.docData = docData;
        }

        private void PrivateInit()
        {
            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveEditorPane));
                // Each field is copied only when its source is non-null, so a missing DrvRef or
                // Data leaves drvData null and no editor gets built below.
                if (this.docData != null)
                {
                    this.drvLogic = this.docData.DrvLogic;
                    if (this.docData.DrvRef != null)
                    {
                        this.drvRef = this.docData.DrvRef;
                        if (this.drvRef.Data != null)
                        {
                            this.drvData = this.drvRef.Data;
                        }
                    }
                    this.idrvTree = this.docData.IDrvTree;
                }
                // Power supply with a TcDMDrive node gets the base editor whether or not it is an
                // axis module, and with a channel node the channel editor. Otherwise an axis
                // module gets the base editor for an inverter device node and the channel editor
                // for a channel node, and a plain drive gets the base editor for a TcDMDrive node.
                // Any other combination leaves baseVM null.
                if (this.drvData != null)
                {
                    if (this.drvData.IsPowerSupply)
                    {
                        if (this.idrvTree is TcDMDrive)
                        {
                            if (this.drvData.IsAxisModule)
                            {
                                this.InitDriveBaseEditor();
                            }
                            else
                            {
                                this.InitDriveBaseEditor();
                            }
                        }
                        else if (this.idrvTree is DMInverterChannelType)
                        {
                            this.InitDriveChannelEditor();

                        }
                    }
                    else
                    {
                        if (this.drvData.IsAxisModule)
                        {
                            if (this.idrvTree is DMInverterTypeDevice)
                            {
                                this.InitDriveBaseEditor();
                            }
                            else if (this.idrvTree is DMInverterChannelType)
                            {
                                this.InitDriveChannelEditor();

                            }
                        }
                        else
                        {
                            if (this.idrvTree is TcDMDrive)
                            {
                                this.InitDriveBaseEditor();
                            }
                        }
                    }
                }

                // Wiring comes after the editor choice because it targets whichever view model was
                // assigned; the status subscription is skipped when DrvData or its Status is null.
                if (this.baseVM != null)
                {
                    this.baseVM.SelectedObjChanged += this.editorControl_SelectedObjChanged;
                    this.baseVM.SelectableObjsChanged += this.editorControl_SelectableObjsChanged;
                    if (this.baseVM.DrvData != null && this.baseVM.DrvData.Status != null)
                    {
                        this.baseVM.DrvData.Status.ValueChanged+= DrvStatus_ValueChanged;
                    }
                }
                // Commands are registered even when no view model exists; onQueryConnect then
                // keeps them disabled.
                this.setupCommands();
            }
            catch (Exception ex)
            {
                // The error is logged if a reporter exists and is otherwise dropped, so Initialize
                // still goes on to PrepareSelectionContainer.
                if (this.reporter != null)
                {
                    this.reporter.OutputError("DriveEditorPane.PrivateInit error: " + ex.ToString());
                }
            }
        }

        private void InitDriveChannelEditor()
        {
            // The cast relies on PrivateInit calling this method only when idrvTree is a
            // DMInverterChannelType; for a drive named Drive1 and channel id 2 the label ends in
            // "@Drive1.Chn2".
            DM2PerfermanceTracer perfTrace =
                new DM2PerfermanceTracer(
                    String.Format("TcDriveManager.DriveEditorPane.InitDriveChannelEditor @{0}.Chn{1}",
                        this.drvData.Name, ((DMInverterChannelType)this.idrvTree).ChnId));
            // BaseVM
            InverterChnPageViewModel chnVM = new InverterChnPageViewModel(null);
            // The model is initialized before it becomes the view's DataContext.
            chnVM.Init(this.drvLogic, this.idrvTree);
            // View
            InverterChnPageView chnView = new InverterChnPageView();
            chnView.DataContext = chnVM;
            // Leaving the page with the mouse runs the invalid-changes check in V_MouseLeave.
            chnView.MouseLeave += V_MouseLeave;
            // Set
            this.baseVM = chnVM;
            this.Content = chnView;
        }

        /// <summary>
        /// Asks only when the view model reports invalid changes; Yes runs a Normal refresh and No
        /// leaves the changes as they are. Exceptions from the awaited calls are not caught in this
        /// async void handler.
        /// </summary>
        private async void V_MouseLeave(object sender, MouseEventArgs e)
        {
            if (baseVM != null && await baseVM.HasInvalidChanges())
            {
                MessageBoxResult result = MessageBox.Show(
                  "There are invalid changes which are not uploaded to device. Want to upload now?",
                  "Refresh?",
                  MessageBoxButton.YesNo
                 );
                if (result == MessageBoxResult.Yes)
                {
                    // Normal lets the view model skip the refresh of hidden pages.
                    await baseVM.RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        /// <summary>
        /// Same steps as InitDriveChannelEditor but with the device base page and without a
        /// performance tracer.
        /// </summary>
        private void InitDriveBaseEditor()
        {
            // BaseVM
            DeviceBaseViewModel drvVm = new DeviceBaseViewModel(null);
            drvVm.Init(this.drvLogic, this.idrvTree);
            // View
            DeviceBaseView drvView = new DeviceBaseView();
            drvView.DataContext = drvVm;
            drvView.MouseLeave += V_MouseLeave;
            // Set
            this.baseVM = drvVm;
            this.Content = drvView;
        }

        /// <summary>
        /// IDs 5121, 5122 and 5123 go to auto upload, upload and download, all with onQueryConnect
        /// as the status query. Without the service no command is registered and dm2CmdList stays
        /// empty.
        /// </summary>
        private void setupCommands()
        {
            // Add our command handlers for menu (commands must exist in the .vsct file)
            IMenuCommandService mcs = base.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (mcs != null)
            {
                addCommand(mcs, GuidList.guidTcDriveManagerCmdSet, 5121, onAutoupload, onQueryConnect);
                addCommand(mcs, GuidList.guidTcDriveManagerCmdSet, 5122, onUpload, onQueryConnect);
                addCommand(mcs, GuidList.guidTcDriveManagerCmdSet, 5123, onDownload, onQueryConnect);
            }
        }


        /// <summary>
        /// Only an IsDriveOnline change from a TcDMDriveStatus sender matters; each stored command
        /// is queried directly so its Enabled flag follows the connection at once. Any exception is
        /// swallowed.
        /// </summary>
        private void DrvStatus_ValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if(sender is TcDMDriveStatus)
                { 
                    if(e.PropertyName == "IsDriveOnline")
                    {
                        foreach (OleMenuCommand cmd in this.dm2CmdList)
                        {
                            this.onQueryConnect(cmd, EventArgs.Empty);
                        }
                    }
                }
            }
            catch
            {
            }
    }

        /// <summary>
        /// Enabled only when a view model exists, it has drive data, and its status reports online;
        /// sender is always an OleMenuCommand here, from the shell or from DrvStatus_ValueChanged.
        /// </summary>
        private void onQueryConnect(object sender, EventArgs e)
        {
            ((OleMenuCommand)sender).Enabled = this.baseVM != null && this.baseVM.DrvData != null && this.baseVM.DrvData.Status.IsDriveOnline;
        }


        /// <summary>
        /// Download asks for confirmation on top of the main window first; the empty catch keeps a
        /// failure in this async void handler from escaping.
        /// </summary>
        private async void onDownload(object sender, EventArgs e)
        {
            try
            {
                if (this.baseVM != null)
                {
                    MessageBoxResult result = MessageBox.Show(
                          System.Windows.Application.Current.MainWindow,
                          "Download all visible parameters, if available?",
                          "Download...",
                          MessageBoxButton.YesNo
                          );
                    if (result == MessageBoxResult.Yes)
                    {
                        await this.baseVM.Download();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Upload runs without confirmation, using the Upload refresh mode instead of the Normal
        /// mode used on creation and mouse leave.
        /// </summary>
        private async void onUpload(object sender, EventArgs e)
        {
            try
            {
                if (this.baseVM != null)
                {
                    await baseVM.RefreshView(TcDMRefreshMode.Upload);
                }
            }
            catch { }
        }

        /// <summary>
        /// Turning auto upload on asks first; turning it off needs no prompt because confirm starts
        /// true. Example: IsAutoUpload false and the answer Yes makes both the flag and the menu
        /// check true; No changes nothing.
        /// </summary>
        private void onAutoupload(object sender, EventArgs e)
        {
            if (this.baseVM != null)
            {
                bool confirm = this.baseVM.IsAutoUpload;
                if (!confirm)
                {
                    MessageBoxResult result = MessageBox.Show(
                System.Windows.Application.Current.MainWindow,
                "Auto upload can slow down the communication, continue?",
                "AutoUpload...",
                MessageBoxButton.YesNo
                );
                    confirm = result == MessageBoxResult.Yes;
                }
                if (confirm)
                {
                    OleMenuCommand cmd = (OleMenuCommand)sender;
                    // The chained assignment gives the menu check and the view model flag the same
                    // negated value, keeping them in step.
                    this.baseVM.IsAutoUpload = cmd.Checked = !this.baseVM.IsAutoUpload;
                }
            }

        }


        /// <summary>
        /// A null queryEvent leaves the command with no status handler; the three calls in
        /// setupCommands all pass onQueryConnect.
        /// </summary>
        private void addCommand(IMenuCommandService mcs, Guid menuGroup, int cmdID, EventHandler commandEvent, EventHandler queryEvent)
        {
            CommandID commandID = new CommandID(menuGroup, cmdID);
            OleMenuCommand commandItem = new OleMenuCommand(commandEvent, commandID);
            if(queryEvent != null)
                commandItem.BeforeQueryStatus += queryEvent;
            mcs.AddCommand(commandItem);

            dm2CmdList.Add(commandItem);                
        }

        /// <summary>
        /// Both selection handlers read the current state from baseVM, which is non-null because
        /// they are subscribed only when it exists, and hand it to showProperty.
        /// </summary>
        private void editorControl_SelectedObjChanged(object sender, EventArgs e)
        {
            try
            {
                object selObj = this.baseVM.SelectedObj;
                object[] selObjs = this.baseVM.SelectableObjs;
                this.showProperty(selObj, selObjs);
            }
            catch { }
        }

        private void editorControl_SelectableObjsChanged(object sender, EventArgs e)
        {
            try
            {
                object selObj = this.baseVM.SelectedObj;
                object[] selObjs = this.baseVM.SelectableObjs;
                this.showProperty(selObj, selObjs);
            }
            catch { }
        }

        /// <summary>
        /// A null selection leaves the container and the Properties window unchanged; otherwise
        /// exactly one object is marked selected, from the given selectable list.
        /// </summary>
        private void showProperty(object selObj, object[] selectableObjs)
        {
            if (this.selContainer == null)
            {
                this.selContainer = new SelectionContainer(true, false);
            }
            if (selObj != null)
            {
                ArrayList selObjs = new ArrayList();
                selObjs.Add(selObj);
                this.selContainer.SelectableObjects = selectableObjs;
                this.selContainer.SelectedObjects = selObjs;
                ITrackSelection tsel = this.TrackSelection;
                if (tsel != null)
                {
                    tsel.OnSelectChange(this.selContainer);
                }
            }
        }

        /// <summary>
        /// Fetched on first use and cached; when the service is unavailable this returns null and
        /// the lookup is retried next time.
        /// </summary>
        private ITrackSelection TrackSelection
        {
            get
            {
                if (this.trackSel == null)
                {
                    this.trackSel = GetService(typeof(ITrackSelection)) as ITrackSelection;
                }
                return this.trackSel;
            }
        }

        /// <summary>
        /// The views assigned in this file are WPF views, so this gives null and the shell hosts
        /// Content itself; only a Windows Forms control as Content is handed over as the window.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return this.Content as System.Windows.Forms.IWin32Window;
            }
        }

        /// <summary>
        /// base.Initialize comes first, then PrivateInit builds the page and commands, then
        /// PrepareSelectionContainer publishes the drive data as the first selection. Exceptions
        /// are swallowed, so the pane can stay without content.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                base.Initialize();
                this.PrivateInit();
                this.PrepareSelectionContainer();
            }
            catch { }
        }

        /// <summary>
        /// Pure pass-through to the base implementation.
        /// </summary>
        public override int LoadUIState(System.IO.Stream stateStream)
        {
            return base.LoadUIState(stateStream);
        }

        /// <summary>
        /// The frame event subscription happens only after the first refresh completes; if the
        /// refresh throws, the catch skips the subscription and the cookie stays 0.
        /// </summary>
        protected override async void OnCreate()
        {
            try
            {
                
                base.OnCreate();
                if (this.baseVM != null)
                {
                    // The first refresh on creation is a normal one, so opening the pane does
                    // not start an upload by itself.
                    await this.baseVM.RefreshView(TcDMRefreshMode.Normal);
                }
                IVsUIShell7 vsUIShell = (IVsUIShell7)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsUIShell));
                _windowFrameEventCookie = vsUIShell.AdviseWindowFrameEvents(this);
            }
            catch { }
        }

        /// <summary>
        /// Unsubscribes with the cookie from OnCreate; a failure goes only to debug output, and
        /// base.OnClose runs either way.
        /// </summary>
        protected override void OnClose()
        {
            try
            {
                IVsUIShell7 vsUIShell = (IVsUIShell7)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsUIShell));
                vsUIShell.UnadviseWindowFrameEvents(_windowFrameEventCookie);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("TcDM2: Failed to unadvise windowframeevents: {0}",ex.Message);
            }

            base.OnClose();
        }


        /// <summary>
        /// Prepares the selection container for the drive object
        /// </summary>
        private void PrepareSelectionContainer()
        {
            // Same lazy creation as in showProperty, so whichever runs first creates the shared
            // container.
            if (this.selContainer == null)
            {
                this.selContainer = new SelectionContainer(true, false);
            }
            // Guarded by docData, not drvData, so the single entry can be null when the document
            // had no drive data; that entry is both the selectable and the selected object.
            if (this.docData != null)
            {
                ArrayList selObjs = new ArrayList();
                selObjs.Add(this.drvData);
                this.selContainer.SelectableObjects = selObjs;
                this.selContainer.SelectedObjects = selObjs;
                ITrackSelection tsel = this.TrackSelection;
                if (tsel != null)
                {
                    tsel.OnSelectChange(this.selContainer);
                }
            }
        }


        // ---- IVsWindowFrameEvents -----

        uint _windowFrameEventCookie;

        // This is called when item is disposed
        protected override void Dispose(bool disposing)
        {
            // The view model is disposed only on managed disposal, base.Dispose runs in both
            // cases, and any exception is swallowed.
            try
            {
                if (this.baseVM != null && disposing)
                {
                    this.baseVM.Dispose();
                }
                base.Dispose(disposing);
            }
            catch
            {
            }
        }

        #region IVsWindowFrameEvents Members
        //interface IVsWindowFrameEvents members
        public void OnFrameCreated(IVsWindowFrame frame)
        {
        }

        public void OnFrameDestroyed(IVsWindowFrame frame)
        {
        }

        public void OnFrameIsVisibleChanged(IVsWindowFrame frame, bool newIsVisible)
        {
            // we dont care... if it is invisible, the target is lost anyway
        }

        /// <summary>
        /// Frame events arrive for frames across the shell, so the state is forwarded only when the
        /// frame's window object is this pane and a view model exists.
        /// </summary>
        public async void OnFrameIsOnScreenChanged(IVsWindowFrame frame, bool newIsOnScreen)
        {
            try
            {
                // e.g. the view goes transparent when the maximized
                if (null != frame)
                {
                    var edtWindow = VsShellUtilities.GetWindowObject(frame);
                    if(null != edtWindow && null != edtWindow.Object && edtWindow.Object == this && null != this.BaseVM)
                    {
                        await this.BaseVM.SetIsOnScreen(newIsOnScreen);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// No-op; only on-screen changes are acted on.
        /// </summary>
        public void OnActiveFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame)
        {
        }

        #endregion
    }
}
