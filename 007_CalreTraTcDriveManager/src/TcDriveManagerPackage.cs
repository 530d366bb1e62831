/*
 * Visual Studio package that sets up the extension: it registers a project factory and an editor
 * factory, adds menu commands, creates an output pane and listens for solution events. A range of
 * six dynamic commands lets the user jump from the item selected in Solution Explorer to a linked
 * item. A DM2JumperCmdController does the jump work; it is created lazily when a command's status
 * is queried and dropped whenever a solution finishes opening, so it is rebuilt against the new
 * solution. The constructor switches on the TrackFileSelectionInExplorer setting and QueryClose
 * sets it back to the saved value. InitGlobalSettingsWithOptions copies values from the options
 * page into static defaults.
 */
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerLib;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Project;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.IO;
using Microsoft;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManager
{
    [PackageRegistration(UseManagedResourcesOnly = true), // Indicate that this package uses managed resources only
    InstalledProductRegistration(true, null, null, null), // Indicate that this package is an installed product
    ProvideMenuResource("Menus.ctmenu", 1), // Register menu resources
    ProvideToolWindow(typeof(MyToolWindow)),
    ProvideEditorExtension(typeof(EditorFactory), ".tcdmdrv", 50, ProjectGuid = "{A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3}", TemplateDir = "Templates\\ProjectItems\\DriveManagerProject", NameResourceID = 105, DefaultName = "TcDriveManager2"),
    ProvideKeyBindingTable("405d096b-2b1c-4128-bcc4-9c0dd01098cb", 102),
    ProvideEditorLogicalView(typeof(EditorFactory), VSConstants.LOGVIEWID.Designer_string),
    ProvideProjectItem(typeof(TcDriveManagerProjectFactory), "TwinCAT Drive Manager 2", @"Templates\ProjectItems\DriveManagerProject", 500),
    ProvideProjectFactory(typeof(TcDriveManagerProjectFactory),
        "TwinCAT Drive Manager 2",
        "TwinCAT Drive Manager 2 Files (*.tcdmproj);*.tcdmproj",
        "tcdmproj",
        "tcdmproj",
        @"Templates\Projects\DriveManagerProject",
            SortPriority = 12368,
            FolderGuid = "9C636BA6-732D-469A-B6C1-1459391793C3",
            LanguageVsTemplate = "TwinCAT Drive Manager 2 Project"),
    ProvideObject(typeof(ProjPropertyPage)),
    ProvideOptionPage(typeof(DriveManagerOptionsPage), "TwinCAT\\Motion", "Drive Manager 2", 0, 0, true),
    ProvideProfile(typeof(DriveManagerOptionsPage), "TwinCAT_Motion", "Drive Manager 2", 0, 0, true),
    Guid("76e3d29c-45bf-4fa3-a495-7172ce93be79")]
    public sealed class TcDriveManagerPackage : ProjectPackage, IVsInstalledProduct, IVsSolutionLoadEvents, IDisposable
    {

        //For listening to the solution events
        private IVsSolution _solution;
        // Receives the solution events advised in InitSolutionRelated; kept so it stays referenced
        // until Dispose releases it.
        private SolutionEventsHandler _solutionEventsHandler;
        // Cookie from AdviseSolutionEvents; zero means not advised, and Dispose relies on that to
        // skip UnadviseSolutionEvents.
        private uint _solutionEventsCookie;

        // Null until the first status query of a dynamic item, and set back to null by
        // ResetDM2Jumper; both command handlers must allow for null.
        private DM2JumperCmdController dm2JumperController;

        // Backing field for Reporter; created lazily there and disposed in Dispose.
        private VsReporter vsReporter;

        //Store the old TrackFileSelectionInExplorer setting so that we can restore 
        //this per-session-only value upon exit
        private bool oldTrackFileSelectionInExplorerValue;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public TcDriveManagerPackage()
        {
            //Display solution expansion in Solution Explorer
            TrackCurrentItem(true);
        }

        /// <summary>
        /// This function is called when the user clicks the menu item that shows the 
        /// tool window. See the SetupCommands method to see how the menu item is associated to 
        /// this function using the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void ShowToolWindow(object sender, EventArgs e)
        {
            // Get the instance number 0 of this tool window. This window is single instance so this instance
            // is actually the only one.
            // The last flag is set to true so that if the tool window does not exists it will be created.
            var window = this.FindToolWindow(typeof(MyToolWindow), 0, true);
            // With create set to true a null window or frame means creation failed, so the menu
            // action ends with an exception instead of doing nothing.
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            // Show returns an HRESULT; ThrowOnFailure turns a failing code into an exception.
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // Runs before base.Initialize and every registration below, so its setup is done
            // before any of that code runs.
            AssemblyResolver.Initialize();

            // Must come before RemoveSolutionListenerForProjectReferenceUpdate, because the
            // listener removed there is looked up in the SolutionListeners collection of the base
            // package.
            base.Initialize(); 

            // Removes only the first listener of the project-reference-update type; any other
            // listeners stay registered.
            RemoveSolutionListenerForProjectReferenceUpdate();

            // Register project factory
            RegisterProjectFactory(new TcDriveManagerProjectFactory(this));

            // Register editor factory
            RegisterEditorFactory(new EditorFactory(this));

            // Add command
            SetupCommands();
            // Create output pane
            RegisterOutputPane();

            // Called last; if RegisterOutputPane throws, Initialize stops and no solution events
            // are advised.
            InitSolutionRelated();
        }

        // The LoadSolutionCompleted handler is attached even when IVsSolution is unavailable;
        // solution events are only advised when it is present.
        private void InitSolutionRelated()
        {
            // Ask for IVsSolution in Package.ServiceProvider
            _solution = GetService(typeof(SVsSolution)) as IVsSolution;
            // Dropping the controller on each completed solution load makes the next status query
            // build a new one for the open solution.
            LoadSolutionCompleted += (sender, e) => ResetDM2Jumper();
            if (_solution != null)
            {
                _solutionEventsHandler = new SolutionEventsHandler(this);
                // The cookie is stored so Dispose can unadvise exactly this registration.
                _solution.AdviseSolutionEvents(_solutionEventsHandler, out _solutionEventsCookie);
            }
        }

        public event EventHandler LoadSolutionCompleted;
        // Only the name "OnAfterOpenSolution" raises LoadSolutionCompleted; every other event name
        // is ignored.
        internal void HandleSolutionEvent(string eventName)
        {
            // The null check avoids raising the event when no handler is attached.
            if (eventName == "OnAfterOpenSolution" && LoadSolutionCompleted != null)
                LoadSolutionCompleted(this, EventArgs.Empty);
        }

        // Looks for the first listener that is a SolutionListenerForProjectReferenceUpdate and
        // removes it.
        private void RemoveSolutionListenerForProjectReferenceUpdate()
        {
            foreach (SolutionListener ele in SolutionListeners)
            {
                if (ele is SolutionListenerForProjectReferenceUpdate)
                {
                    // Removing changes the collection being enumerated by foreach.
                    SolutionListeners.Remove(ele);
                    // Leaving the loop straight after Remove keeps the enumerator from moving on
                    // over the changed collection, which would throw.
                    break;
                }
            }
        }

        // If the menu command service is missing, no command is registered and nothing signals the
        // failure.
        private void SetupCommands()
        {
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (null != mcs)
            {
                // Create the command for the menu item.
                CommandID menuCommandID = new CommandID(GuidList.guidTcDriveManagerCmdSet, 256);
                // Command 256 shows the version message box through MenuItemCallback.
                MenuCommand menuItem = new MenuCommand(new EventHandler(MenuItemCallback), menuCommandID );
                mcs.AddCommand( menuItem );


                CommandID toolWndCommandID = new CommandID(GuidList.guidTcDriveManagerCmdSet, 257);
                // Command 257 opens the tool window through ShowToolWindow.
                MenuCommand menuToolWin = new MenuCommand(new EventHandler(ShowToolWindow), toolWndCommandID);
                mcs.AddCommand( menuToolWin );

                // Register an event for the entire command range
                DynamicItemMenuCommand dynamicItemCommand = new DynamicItemMenuCommand(
                    new CommandID(GuidList.guidTcDriveManagerCmdSet, 5376),
                    IsValidDynamicItem,
                    OnInvokedDynamicItem,
                    OnBeforeQueryStatusDynamicItem);
                // One DynamicItemMenuCommand serves the whole range; IsValidDynamicItem decides
                // which ids it accepts, and the matched id reaches both handlers as
                // MatchedCommandId.
                mcs.AddCommand(dynamicItemCommand);
            }
        }

        // Inclusive bounds accept exactly six ids, 5457 to 5462; for example 5456 and 5463 are
        // rejected.
        private bool IsValidDynamicItem(int commandId)
        {
            // Each accepted id maps to one JumperItemType in both handlers below: 5457 IO_Device,
            // 5458 NC_AxisChnA, 5459 NC_AxisChnB, 5460 DM2_Device, 5461 DM2_ChnA, 5462 DM2_ChnB.
            return commandId >= 5457 && commandId <= 5462;
        }

        private void OnInvokedDynamicItem(object sender, EventArgs args)
        {
            // The command that was invoked; its MatchedCommandId picks the destination type below.
            var cmd = sender as DynamicItemMenuCommand;

            // The controller exists only after a status query; if a solution load has just cleared
            // it, the click does nothing.
            if (dm2JumperController == null)
                return;
            // Jump only works correctly when the jump start from DM2, DM2Axis, DM2device
            if (dm2JumperController.JumperStartType == JumperItemType.NONE)
                return;
            // With no destinations there is nothing to jump to, so the method returns before any
            // lookup.
            if (dm2JumperController.JumperDesinations == null || dm2JumperController.JumperDesinations.Count == 0)
                return;
            // The message text is never shown; a non-empty value only records that one of the six
            // id branches ran.
            string onJumperDesintaionExistMsg = null;
            JumperDestination destination = null;
            // Each branch takes the first destination whose end type matches the id; if several
            // share a type, the later ones are ignored.
            if (cmd.MatchedCommandId == 5457)
            {
                onJumperDesintaionExistMsg = "Go to linked IO item";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.IO_Device);
            }
            else if (cmd.MatchedCommandId == 5458)
            {
                onJumperDesintaionExistMsg = "Go to linked NC item for ChnA";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.NC_AxisChnA);
            }
            else if (cmd.MatchedCommandId == 5459)
            {
                onJumperDesintaionExistMsg = "Go to linked NC item for ChnB";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.NC_AxisChnB);
            }
            else if (cmd.MatchedCommandId == 5460)
            {
                onJumperDesintaionExistMsg = "Go to linked DM2 device item";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.DM2_Device);
            }
            else if (cmd.MatchedCommandId == 5461)
            {
                onJumperDesintaionExistMsg = "Go to linked DM2 ChnA item";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.DM2_ChnA);
            }
            else if (cmd.MatchedCommandId == 5462)
            {
                onJumperDesintaionExistMsg = "Go to linked DM2 ChnB item";
                destination =
                    dm2JumperController.JumperDesinations.FirstOrDefault(
                        j => j.JumperEnd == JumperItemType.DM2_ChnB);
            }
            // Jumps only when an id branch matched and a destination of that type exists;
            // otherwise the click has no effect.
            if (destination != null && !string.IsNullOrEmpty(onJumperDesintaionExistMsg))
                dm2JumperController.GotoNode(destination);
        } 

        // Clearing the field forces OnBeforeQueryStatusDynamicItem to build a new controller on
        // its next call.
        internal void ResetDM2Jumper()
        {
            dm2JumperController = null;
        }

        // Runs before a dynamic item is shown; it also refreshes the controller's selection, which
        // the invoke handler then reads.
        private void OnBeforeQueryStatusDynamicItem(object sender, EventArgs args)
        {
            var command = (DynamicItemMenuCommand)sender;
            // Hidden and disabled is the default, so every early return and every unmatched case
            // leaves the item hidden.
            command.Enabled = false;
            command.Visible = false;

            // Zero means no id of the range matched this query.
            if (command.MatchedCommandId == 0)
                return;

            if (dm2JumperController == null)
            {
                // The controller is bound to the Solution Explorer hierarchy window, the solution
                // and the shared Reporter.
                IVsUIHierarchyWindow uiHierarchyWnd = UIHierarchyUtilities.GetUIHierarchyWindow(this,
                    new Guid(ToolWindowGuids.SolutionExplorer));
                dm2JumperController = new DM2JumperCmdController(_solution, uiHierarchyWnd, this.Reporter);
            }
            uint itemId = 0;
            // The selection is read again on every query, so the controller's start type and
            // destinations follow the current selection.
            IVsHierarchy ivsHier = DM2IVsHelper.GetHierarchyOfSelectedItem(this, out itemId);
            // Setting SelectedVsHierarchy is what lets JumperStartType and JumperDesinations be
            // read on the next lines.
            dm2JumperController.SelectedVsHierarchy = new VsHierarchyWraper() { ItemId = itemId, VsHierarchy = ivsHier };

            // When the selected item is not a valid jump start, every dynamic item stays hidden.
            if (dm2JumperController.JumperStartType != JumperItemType.NONE)
            {
                var enable = false;

                if(command.MatchedCommandId == 5457)
                {
                    // Example: with id 5457 and a destination ending at IO_Device, the item is
                    // shown and enabled; without one it stays hidden.
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.IO_Device) != null;
                    command.Enabled = command.Visible = enable;
                }

                if (command.MatchedCommandId == 5458)
                {
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.NC_AxisChnA) != null;
                    command.Enabled = command.Visible = enable;
                }

                if (command.MatchedCommandId == 5459)
                {
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.NC_AxisChnB) != null;
                    command.Enabled = command.Visible = enable;
                }

                if (command.MatchedCommandId == 5460)
                {
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.DM2_Device) != null;
                    command.Enabled = command.Visible = enable;
                }

                if (command.MatchedCommandId == 5461)
                {
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.DM2_ChnA) != null;
                    command.Enabled = command.Visible = enable;
                }

                if (command.MatchedCommandId == 5462)
                {
                    enable = dm2JumperController.JumperDesinations.FirstOrDefault(j => j.JumperEnd == JumperItemType.DM2_ChnB) != null;
                    command.Enabled = command.Visible = enable;
                }

                // Cleared once this query has set the status.
                command.MatchedCommandId = 0;
            }
        }

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the SetupCommands method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // Modification time of the assembly file on disk, shown next to the assembly version.
            DateTime lastWriteTime = File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Show a Message Box with the version information
            IVsUIShell uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));
            // An empty class id is passed to ShowMessageBox.
            Guid clsid = Guid.Empty;
            int result;
            // Shows an OK-only information box with "Version: " and the assembly version, a line
            // break, then "LastWriteTime: " and the file time in the current culture.
            ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(
                       0,
                       ref clsid,
                       "TwinCAT Drive Manager 2",
                       string.Format(CultureInfo.CurrentCulture,
                                     "Version: {0} \r\nLastWriteTime: {1}",
                                     System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                     lastWriteTime),
                       string.Empty,
                       0,
                       OLEMSGBUTTON.OLEMSGBUTTON_OK,
                       OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                       OLEMSGICON.OLEMSGICON_INFO,
                       0,
                       out result));
        }


        /// <summary>
        /// Register output pane
        /// </summary>
        private void RegisterOutputPane()
        {
            // Both failure paths throw, and because this runs inside Initialize, the rest of
            // Initialize is skipped.
            IVsOutputWindow outputWindow = GetService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            Guid paneGuid = GuidList.guidTcDriveManagerOutputPane;
            if (null != outputWindow)
            {
                // The two 1 arguments make the pane visible at creation and have it cleared when
                // the solution closes; any result other than S_OK is treated as failure.
                if (outputWindow.CreatePane(ref paneGuid, "TwinCAT Drive Manager 2", 1, 1) == VSConstants.S_OK)
                {
                    return;
                }
                else
                {
                    throw new InvalidOperationException("Cannot create output pane for TwinCAT Drive Manager 2.");
                }
            }
            else
            {
                throw new InvalidOperationException("Cannot get SVsOutputWindow service.");
            }
        }


        #region IVsInstalledProduct Members


        // The name returned here is the same product name used for the output pane and the message
        // box.
        public override string ProductUserContext
        {
            get { return "TwinCAT Drive Manager 2"; }
        }


        // Public wrapper so that code outside the package can query services through the package's
        // protected GetService.
        public object GetVsService(Type service)
        {
            return base.GetService(service);
        }

        #endregion

        // Releases the reporter and stops solution-event callbacks before the base package cleans
        // up.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (vsReporter != null) {
                    vsReporter.Dispose();
                }

                if (_solutionEventsCookie != 0)
                {
                    // The cookie is reset afterwards so a second Dispose call does not unadvise
                    // twice.
                    _solution.UnadviseSolutionEvents(_solutionEventsCookie);
                    _solutionEventsCookie = 0;
                }
                _solutionEventsHandler = null;
            }

            base.Dispose(disposing);
        }

        public void Dispose()
        {
            Dispose(true);
            // Nothing remains for a finalizer to do after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        // Runs before the package's own close check, so the setting is put back whatever the base
        // implementation decides.
        protected override int QueryClose(out bool canClose)
        {
            //Restore this back to the original state
            TrackCurrentItem(oldTrackFileSelectionInExplorerValue);

            return base.QueryClose(out canClose);
        }

        protected override void OnSaveOptions(string key, Stream stream)
        {            
            // Only forwards to the base implementation; the options stream is not changed here.
            base.OnSaveOptions(key, stream);
        }

        #region General Methods

        // Created on first access and shared, for example with the jumper controller; Dispose
        // releases it only if it was ever created.
        public VsReporter Reporter
        {
            get
            {
                if (vsReporter == null)
                {
                    vsReporter = new VsReporter(this);
                }
                return vsReporter;
            }
        }

        // Saves the current TrackFileSelectionInExplorer value into the backup field, then writes
        // the requested value.
        private void TrackCurrentItem(bool shouldTrack)
        {
            try
            {
                // When DTE is not available the method returns without touching the setting or the
                // backup field.
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                if (dte == null)
                    return;

                // Stops at the first property with the matching name; if none matches, nothing
                // changes.
                foreach (EnvDTE.Property property in dte.get_Properties("Environment", "ProjectsAndSolution"))
                {
                    if (property.Name == "TrackFileSelectionInExplorer")
                    {
                        //Backup this value
                        oldTrackFileSelectionInExplorerValue = (bool)property.Value;
                        // Any exception here, such as a failed cast or a rejected write, is
                        // swallowed, leaving the setting as it was.
                        property.Value = shouldTrack;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Finishing a background solution load is reported under the same name as opening a
        // solution, so it also resets the jumper controller.
        int IVsSolutionLoadEvents.OnAfterBackgroundSolutionLoadComplete()
        {
            HandleSolutionEvent("OnAfterOpenSolution");
            return VSConstants.S_OK;
        }

        int IVsSolutionLoadEvents.OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionLoadEvents.OnBeforeBackgroundSolutionLoadBegins()
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionLoadEvents.OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionLoadEvents.OnBeforeOpenSolution(string pszSolutionFilename)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionLoadEvents.OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle)
        {
            // False lets project batches load without being pushed back to the next idle time.
            pfShouldDelayLoadToNextIdle = false;
            return VSConstants.S_OK;
        }

        // Copies option page values into static defaults used by DriveLogic and
        // TcDriveManagerProjectNode; any exception is swallowed, so assignments already made stay
        // and later ones are skipped.
        internal void InitGlobalSettingsWithOptions(DTE dte)
        {
            try
            {
                // GetDialogPage returns the options page with its stored settings loaded.
                DriveManagerOptionsPage dmOptionsPage = (DriveManagerOptionsPage)this.GetDialogPage(typeof(DriveManagerOptionsPage));

                CalreTra.TcDriveManagerLib.DriveLogic.DefaultTranslatoryFeedConstantValueUnit =
                     dmOptionsPage.DefaultTranslatoryFeedConstantValueUnit;
                CalreTra.TcDriveManagerLib.DriveLogic.DefaultRotatoryFeedConstantValueUnit =
                    dmOptionsPage.DefaultRotatoryFeedConstantValueUnit;
                CalreTra.TcDriveManagerLib.DriveLogic.DefaultLoadMoveStyle =
                    dmOptionsPage.DefaultLoadMoveStyle;

                // May be overridden to true just below when running without UI.
                TcDriveManagerProjectNode.SilentSearchDrives = dmOptionsPage.SilentSearchDrives;
                TcDriveManagerProjectNode.DefaultTwinCATProjetId = dmOptionsPage.DefaultTwinCATProjetId;
                TcDriveManagerProjectNode.DefaultEtherCATMasterId = dmOptionsPage.DefaultEtherCATMasterId;

                // If the command line is called with /NoSplash /NoInteraction and we should not show Main Window
                if (dte.SuppressUI && !dte.MainWindow.Visible) {
                    // This override happens after the option value was copied, so with the UI
                    // suppressed and the main window hidden, drive search is always silent,
                    // whatever the option says.
                    TcDriveManagerProjectNode.SilentSearchDrives = true;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region IVsInstalledProduct interface implementation

        // The splash bitmap and the about box icon both use resource id 400.
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 400;
            return VSConstants.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            pbstrName = "TwinCAT Drive Manager 2";
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "Configuration tool for Privalix drives.";
            return VSConstants.S_OK;
        }

        // Reports the assembly version as the product id; on any exception it returns an empty
        // string with S_FALSE instead of failing.
        public int ProductID(out string pbstrPID)
        {
            try
            {
                pbstrPID = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return VSConstants.S_OK;
            }
            catch (Exception)
            {
                pbstrPID = string.Empty;
                return VSConstants.S_FALSE;
            }
        }
        #endregion
    }
}
