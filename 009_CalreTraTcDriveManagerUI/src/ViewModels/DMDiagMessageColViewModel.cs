/*
 * Groups the diagnostic pages for one diagnostic message collection, which may be tied to a single
 * inverter channel, into one view model. Init runs the base setup, builds an optional
 * ongoing-message page and an error-log page over the shared collection model, and then
 * initializes each page. RefreshView refreshes every page, then derives the summary, details
 * visibility and export state from them. SetModel passes a replacement collection to the pages,
 * and Export and WriteToTextWriter write the ongoing section first and the error-log section
 * second. PageViewModels stays null until InitPages finds both TcLogic and a model, so every loop
 * over it checks for null first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using Microsoft.Win32;
using System.Windows;
using CalreTra.TcDriveManagerUI.Culture;
using System.Text.RegularExpressions;
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The base DMDiagMessageColViewModel
    /// </summary>
    public class DMDiagMessageColBaselViewModel : DiagnosticBaseViewModel
    {
        /// <summary>
        /// Channel index given by the creator, or null for a device-wide collection; it is added to
        /// the export file name and used by DriveErrorCodeMessageViewModel to fetch the per-channel
        /// model again.
        /// </summary>
        internal int? ChannelId { get; private set; }

        /// <summary>
        /// The collection model shared with the pages built in InitPages; SetModel replaces it.
        /// </summary>
        protected DMDiagMessageColBase diagMessageColModel;
        public DMDiagMessageColBaselViewModel(DMBaseViewModel parentVM, DMDiagMessageColBase diagMessageColModel, int? channelId)
            : base(parentVM)
        {
            this.diagMessageColModel = diagMessageColModel;
            this.ChannelId = channelId;
        }

        /// <summary>
        /// Sets the diagnostic message collection model
        /// </summary>
        internal virtual void SetModel(DMDiagMessageColBase diagMessageColModel)
        {
            this.diagMessageColModel = diagMessageColModel;
        }
    }

    /// <summary>
    /// ViewModel for DMDiagMessageColModel
    /// </summary>
    public class DMDiagMessageColViewModel : DMDiagMessageColBaselViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DMDiagMessageColViewModel()
            : this(null, null, null)
        {

        }
        
        public DMDiagMessageColViewModel(DMBaseViewModel parentVM, DMDiagMessageColBase diagMessageColModel, int? channelId)
            : base(parentVM, diagMessageColModel, channelId)
        {
            
        }
                
        /// <summary>
        /// Rebinds this view model and every existing page to the new collection so that they all
        /// read the same model; before InitPages has run, only this instance's field changes.
        /// </summary>
        internal override void SetModel(DMDiagMessageColBase diagMessageColModel)
        {
            base.SetModel(diagMessageColModel);
            if (this.PageViewModels != null)
            foreach (DMDiagMessageColBaselViewModel pageVM in this.PageViewModels)
            {
                pageVM.SetModel(diagMessageColModel);
            }
        }

        /// <summary>
        /// View model for DMDriveErrorLog
        /// </summary>
        public DriveErrorLogViewModel ErrorLogVM{ get; private set; }
        /// <summary>
        /// View model for DMOngoingMessage
        /// </summary>
        public DriveOngoingMessageViewModel OngoingMessageVM { get; private set; }
        /// <summary>
        /// Collection of page's view model
        /// </summary>
        public ObservableCollection<DMDiagMessageColBaselViewModel> PageViewModels { get; private set; }

        /// <summary>
        /// Initialize pages
        /// </summary>
        private void InitPages()
        {
            // Pages are built only when both logic and model are present; otherwise PageViewModels
            // stays null and later calls skip their page loops.
            if (this.TcLogic != null && this.diagMessageColModel != null)
            {
                if (this.PageViewModels == null)
                    this.PageViewModels = new ObservableCollection<DMDiagMessageColBaselViewModel>();

                // The ongoing page is added first when the model has an ongoing message, so it
                // becomes the selected page and the source of Summary.
                if (this.diagMessageColModel.OnGoingMessage != null)
                {
                    this.PageViewModels.Add(this.OngoingMessageVM = new DriveOngoingMessageViewModel(this, this.diagMessageColModel, this.ChannelId));
                    (this.OngoingMessageVM as DriveOngoingMessageViewModel).IsResetErrorVisible = true;
                }

                // The error-log page is added whenever this branch runs, and comes second when an
                // ongoing page exists.
                this.PageViewModels.Add(this.ErrorLogVM = new DriveErrorLogViewModel(this, this.diagMessageColModel, this.ChannelId));

                if (this.OngoingMessageVM == null)//hide reset-error button in error-log page if there's no current-error-page
                {
                    // The button shows only when the tree item is not a DMInverterTypeDevice and
                    // the product revision matches one of the three DriveLogic patterns.
                    this.ErrorLogVM.IsResetErrorVisible = !(this.DrvTree is DMInverterTypeDevice)
                        && (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx)
                        || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AMP8xxx)
                        || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx));
                }

                // Selecting through the property also sets IsActive on the first page: the ongoing
                // page if it exists, otherwise the error log.
                this.SelectedPageVM = this.PageViewModels.FirstOrDefault();

                // This is true with two pages and false with one; the change is raised by hand
                // because the auto-property does not raise it.
                this.IsMultiPagesAvailible = this.PageViewModels.Count > 1;
                this.RaisePropertyChanged("IsMultiPagesAvailible");
            }
        }

        public bool IsMultiPagesAvailible { get; set; }

        /// <summary>
        /// Keeps one page active at a time: the setter deactivates the old page, activates the new
        /// one, and does nothing when the same page is assigned again.
        /// </summary>
        public DiagnosticBaseViewModel SelectedPageVM
        {
            get
            {
                return this.selectedPageVM;
            }
            set
            {
                if (this.selectedPageVM == value)
                    return;

                if (this.selectedPageVM != null)
                    this.selectedPageVM.IsActive = false;

                this.selectedPageVM = value;
                if (this.selectedPageVM != null)
                    this.selectedPageVM.IsActive = true;

                this.OnPropertyChanged("SelectedPageVM");
            }
        }
        private DiagnosticBaseViewModel selectedPageVM;

        /// <summary>
        /// Initializes with drie logic and drive tree item
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // Base initialization runs before InitPages, which reads TcLogic, DrvTree and DrvData,
            // and the pages are initialized only after they exist.
            base.Init(driveLogic, idrvTree);
            this.InitPages();

            // PageViewModels is null if InitPages found no TcLogic or model, so this loop is
            // skipped in that case.
            if (this.PageViewModels != null)
                foreach (var plViewModel in this.PageViewModels)
                {
                    plViewModel.Init(driveLogic, idrvTree);
                }
        }

        private ICommand _changePageCommand;
        public ICommand ChangePageCommand
        {
            get
            {
                if (this._changePageCommand == null)
                {
                    // CanExecute allows only page view models, so the cast in the execute lambda
                    // matches the parameter type.
                    this._changePageCommand = new RelayCommand(
                        async p => await this.ChangeViewModel((DMDiagMessageColBaselViewModel)p), (p) => p is DMDiagMessageColBaselViewModel);
                }
                return this._changePageCommand;
            }
        }

        private async Task ChangeViewModel(DMDiagMessageColBaselViewModel viewModel)
        {
            try
            {
                // A page that is not yet in the collection is appended first, so the command can
                // also bring in an outside page before selecting it.
                if (!this.PageViewModels.Contains(viewModel))
                    this.PageViewModels.Add(viewModel);

                this.SelectedPageVM = this.PageViewModels.FirstOrDefault((vm) => vm == viewModel);
                // Any exception from the refresh is swallowed, and the new selection stays in
                // place.
                await this.selectedPageVM.RefreshView();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Refreshes with specified Tc driveMgr5 mode
        /// </summary>
        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Both early exits return false; otherwise the method returns true even when there are
            // no pages.
            if (this.CanIgnoreRefreshView())
                return false;

            if (this.DrvLogic == null)
                return false;

            // Refresh is enabled only while the drive reports online, and stays disabled when the
            // data or status is missing.
            this.IsRefreshEnabled = this.DrvData != null && this.DrvData.Status != null
                ? this.DrvData.Status.IsDriveOnline
                : false;

            if (this.TcLogic != null && this.PageViewModels != null)
            {
                foreach (var pageViewModel in this.PageViewModels)
                {
                    // Each page is marked active only while it refreshes and is then given back
                    // its previous state, so the selection is unchanged afterwards.
                    bool curIsActive = pageViewModel.IsActive;
                    pageViewModel.IsActive = true;
                    await pageViewModel.RefreshView(eRequestMode);
                    pageViewModel.IsActive = curIsActive;
                    // Reset-error enablement is taken again from the tree item on every refresh.
                    pageViewModel.IsResetErrorEnabled = DriveLogic.IsResetErrorEnabled(this.DrvTree);
                }
                
                // The ongoing page's summary is used when that page exists; otherwise the error
                // log's summary is used.
                this.Summary = this.OngoingMessageVM != null ? this.OngoingMessageVM.Summary : this.ErrorLogVM.Summary;
                // Details, their visibility and export all depend on whether at least one page has
                // details.
                this.HasDetails = this.PageViewModels.FirstOrDefault(p => p.HasDetails) != null;
                this.DetailsVisibility = this.HasDetails ? Visibility.Visible : Visibility.Collapsed;
                this.IsExportEnabled = this.HasDetails;
            }
            return true;
        }

        /// <summary>
        /// Called before new type of drive tree item is applied
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            if (this.PageViewModels != null)
            foreach (var pageViewModel in this.PageViewModels)
            {
                pageViewModel.ChangeToCompatibleType(state);
            }
        }

        /// <summary>
        /// Called when drive status is changed.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Counts the triggering conditions, so at most one refresh runs however many
                // match.
                int nCount = 0;

                if (statusProp == "IsDriveOnline")
                {
                    nCount++;
                }

                if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
                {
                    int nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
                    // Channel 0 reacts to the ChnA link path and channel 1 to the ChnB link path.
                    if ((statusProp == "LinkedTcNcItemPathChnA" && nChnId == 0)
                        || (statusProp == "LinkedTcNcItemPathChnB" && nChnId == 1))
                        nCount++;
                }

                if (nCount > 0)
                {
                    await this.RefreshView();
                }
            }
        }

        /// <summary>
        /// Exports to a text file
        /// </summary>
        internal async override Task Export()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Strings.Text_file + " (*.txt)|*.txt|All files (*.*)|*.*";
                saveFileDialog.RestoreDirectory = true;

                // For a drive named "D1" on a channel, the name becomes "D1 Error code and
                // message", then a space and the channel text, with characters that are invalid in
                // file names replaced by '_'.
                string strFileName = string.Format("{0} Error code and message", this.DrvData.Name);

                if (this.ChannelId.HasValue)
                    strFileName += " " + DriveLogic.GetInvChnText(this.ChannelId.Value);

                foreach (char ch in Path.GetInvalidFileNameChars())
                    strFileName = strFileName.Replace(ch, '_');

                saveFileDialog.FileName = strFileName;

                if (saveFileDialog.ShowDialog() == true)
                {
                    // Starts from the offline parameter list and fills it from the device only
                    // while the drive is online.
                    List<ParaData> _parameters = this.TcLogic.GetOfflineParameterlist();

                    if (this.TcLogic != null && this.DrvData.Status.IsDriveOnline)
                        await this.TcLogic.UpdateDeviceInfoWithPara(this.DrvData, _parameters);


                    string delimiter = ";"; // Could be Tab, semiColon, Comma, custom....
                    string fileName = saveFileDialog.FileName;
                    using (TextWriter txtwriter = new StreamWriter(fileName))
                    {
                        // Writes the ongoing section and then the error-log section into the same
                        // writer.
                        await this.WriteToTextWriter(_parameters, delimiter, txtwriter);
                        
                        txtwriter.Flush();
                        txtwriter.Close();
                    }

                    MessageBox.Show(Application.Current.MainWindow, Strings.Succeeded_to_export);
                }
            }
            catch (Exception e)
            {
                // On failure the exception goes to WriteReport and the success message is not
                // shown.
                this.WriteReport(e);
            }
        }

        internal async Task WriteToTextWriter(List<ParaData> _parameters, string delimiter, TextWriter txtwriter)
        {
            if (txtwriter != null)
            {
                // A missing page is skipped; the ongoing section is written synchronously and the
                // error log asynchronously with the parameters.
                if(this.OngoingMessageVM != null)
                {
                    this.OngoingMessageVM.WriteToTextWriter(delimiter, txtwriter);
                }
                if(this.ErrorLogVM != null)
                {
                    await this.ErrorLogVM.WriteToTextWriter(_parameters, delimiter, txtwriter);
                }
            }
        }

    }
}
