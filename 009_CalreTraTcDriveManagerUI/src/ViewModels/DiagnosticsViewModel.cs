/*
 * Builds the diagnostics section of the drive manager UI: a paged view model whose set of pages
 * depends on the drive tree node and its product revision, plus view models that turn one
 * diagnostic message into display strings. Init runs the base initialization, rebuilds the page
 * list and then initializes every page that is a DMBaseViewModel with the same drive logic and
 * tree. RefreshView forwards only to the current page, and only when that page is a
 * DiagnosticBaseViewModel. DiagMessageViewModel fills all its properties once, in its constructor,
 * localizing texts through Extra.GetCultureName, and creates one CauseRemedyViewModel per
 * cause/remedy entry of the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Resources;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    #region Main diagnostic view model
    /// <summary>
    /// Diagnostics container whose pages are chosen per drive node at runtime, with fixed pages in
    /// the designer.
    /// </summary>
    public class DiagnosticsViewModel : DMBaseWithPagesViewModel
    {
        /// <summary>
        /// Page references are kept so the error code page can become the current page and
        /// RefreshView can recognize the software check page; the DSL and description-wrapper
        /// fields stay unassigned when their page is not added.
        /// </summary>
        private DriveErrorCodeMessageViewModel drvErrCodeMsgViewModel;
        private DSLErrorLogViewModel dslErrorLog;
        private CheckSoftwareConfigViewModel checkSoftware;
        private CheckDeviceDescWrapViewModel checkDescWrap;
        private WatchLogViewModel watchLog;

        /// <summary>
        /// Designer-only constructor: there is no parent or drive data, so all five pages are added
        /// unconditionally.
        /// </summary>
        [System.ComponentModel.DesignOnly(true)]
        public DiagnosticsViewModel() : this(null)
        {
            InitDiagnosticPageDesigntime();
        }

        /// <summary>
        /// Only sets name, symbol and command; the runtime pages are created later in Init, once
        /// drive data exists.
        /// </summary>
        public DiagnosticsViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Strings.Diagnostics;
            this.Symbol = PictureDb.GetXamlPic("Diagnostics");

            // The command parameter is ignored; executing it always calls ShowCrossCommunication.
            this.ShowCrossCommunicationCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand((p) => { ShowCrossCommunication(); });
        }

        private void InitDiagnosticPageDesigntime()
        {
            // Any exception while building designer pages is swallowed, so the designer still
            // loads with whatever pages were added.
            try
            {
                this.PageViewModels.Add(this.drvErrCodeMsgViewModel = new DriveErrorCodeMessageViewModel(this));
                this.PageViewModels.Add(this.dslErrorLog = new DSLErrorLogViewModel(this));
                this.PageViewModels.Add(this.checkSoftware = new CheckSoftwareConfigViewModel(this));
                this.PageViewModels.Add(this.checkDescWrap = new CheckDeviceDescWrapViewModel(this));
                this.PageViewModels.Add(this.watchLog = new WatchLogViewModel(this));
                this.CurrentPageViewModel = this.drvErrCodeMsgViewModel;
            }
            catch { }
        }

        /// <summary>
        /// Initializes the specified driveLogic.
        /// </summary>
        /// <param name="driveLogic">The driveLogic.</param>
        /// <param name="idrvTree">The driveTree.</param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // Runs before the page list is rebuilt, because the page choice below reads DrvTree
            // and DrvData.
            base.Init(driveLogic, idrvTree);

            InitDiagnosticPageRuntime();

            // after the drvTree has been set then initialize the page viewmodels
            foreach (IPageViewModel pageVM in this.PageViewModels)
            {
                // Pages that do not derive from DMBaseViewModel are left uninitialized.
                if (pageVM is DMBaseViewModel)
                    (pageVM as DMBaseViewModel).Init(driveLogic, idrvTree);
            }
        }

        private void InitDiagnosticPageRuntime()
        {
            try
            {
                // Clearing first discards the designer pages or pages from an earlier Init, so a
                // repeated Init does not add duplicate pages.
                this.PageViewModels.Clear();

                // drive error codes
                this.PageViewModels.Add(this.drvErrCodeMsgViewModel = new DriveErrorCodeMessageViewModel(this));

                #region Supports DSL error logs
                // The DSL error log page needs three things: an inverter channel node, a product
                // revision matching one of the five family patterns, and Hiperface DSL among its
                // supported commutation feedback interfaces.
                if (this.DrvTree is DMInverterChannelType)
                {
                    if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx) ||
                        Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx) ||
                        Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AMP8xxx) ||
                        Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx) ||
                        Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP72xx))
                    {
                        Dictionary<KindType, List<AbsolutePositionInterfaceType>> absInterfaceTypes;
                        Dictionary<KindType, List<RelativePositionInterfaceType>> relInterfaceTypes;
                        // The out dictionaries are keyed by kind; only the absolute interface
                        // dictionary is used, and a null dictionary means no DSL page.
                        TcLogic.GetSupportedFeedbackInterfaces(this.DrvTree, FeedbackTypeFeedbackUse.Commutation, out absInterfaceTypes, out relInterfaceTypes);
                        if (absInterfaceTypes != null)
                        {
                            foreach (KeyValuePair<KindType, List<AbsolutePositionInterfaceType>> val in absInterfaceTypes)
                            {
                                // The loop breaks on the first kind listing Hiperface DSL, so the
                                // page is added at most once even when several kinds list it.
                                if (val.Value.Contains(AbsolutePositionInterfaceType.Item7HiperfaceDSL))
                                {
                                    this.PageViewModels.Add(this.dslErrorLog = new DSLErrorLogViewModel(this));
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion

                // check software version of device
                if ((this.DrvTree is DMInverterChannelType) || (this.DrvData.IsPowerSupply || this.DrvData.IsChopper))
                {
                    // The software check page is added for inverter channels and for power supply
                    // or chopper devices.
                    this.PageViewModels.Add(this.checkSoftware = new CheckSoftwareConfigViewModel(this));
                }

                // check device-description-wrapper
                if (!(this.DrvTree is DMInverterChannelType))
                {
                    // The description-wrapper check appears only on nodes that are not inverter
                    // channels; for example, a power supply node gets error codes, software check,
                    // wrapper check and watch log, while an inverter channel gets error codes,
                    // optional DSL log, software check and watch log.
                    this.PageViewModels.Add(this.checkDescWrap = new CheckDeviceDescWrapViewModel(this));
                }

                // watch log
                this.PageViewModels.Add(this.watchLog = new WatchLogViewModel(this));
                // The error code page is selected first; when an exception stops the build early,
                // it is reported and the pages added so far remain.
                this.CurrentPageViewModel = this.drvErrCodeMsgViewModel;
            }
            catch (Exception ex) { WriteReport(ex, null, false); }
        }

        /// <summary>
        /// True only when drive data exists and the drive reports online.
        /// </summary>
        public bool IsRefreshEnabled
        {
            get 
            { 
                return this.DrvData != null && this.DrvData.Status.IsDriveOnline; 
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false when the refresh is skipped; otherwise it returns true whether or not
            // the current page actually refreshed.
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                return false;

            if (this.CurrentPageViewModel != null && this.CurrentPageViewModel is DiagnosticBaseViewModel)
            {
                DiagnosticBaseViewModel vmodel = this.CurrentPageViewModel as DiagnosticBaseViewModel;
                // "CheckSoftwareConfigViewModel" cannot be refreshed if drive is online. Before refresh this vm the client has to be disconnected from drive,
                // refreshed and then connected to drive after
                vmodel.IsRefreshEnabled = vmodel == this.checkSoftware || this.IsRefreshEnabled;
                if (vmodel.IsRefreshEnabled)
                    await vmodel.RefreshView(eRequestMode);
            }

            return true;
        }

        /// <summary>
        /// Cross communication is shown only for a node that is not an inverter channel, has drive
        /// data and a TcLink, and for which DriveLogic.MayHasCrossCommunication returns true.
        /// </summary>
        public Visibility CrossCommunicationVisibility
        {
            get
            {
                if (this.DrvData == null || this.DrvTree is DMInverterChannelType || this.DrvData.TcLink == null || !DriveLogic.MayHasCrossCommunication(this.DrvData))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        public ICommand ShowCrossCommunicationCommand { get; private set; }
    }
    #endregion

    /// <summary>Diagnostic message view model</summary>
    public class DiagMessageViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        #region Members

        /// <summary>
        /// Fixed to the invariant culture, so every text lookup below uses the invariant culture's
        /// LCID rather than the UI culture.
        /// </summary>
        private System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.InvariantCulture;
        private DMDiagMessageType dmDigMessage;

        #endregion

        #region Constructors
        /// <summary>Create a new diagnostic parameter view model</summary>
        /// <param name="dmDigMessage">Diagnostic message, which gets mapped on a view model</param>
        public DiagMessageViewModel(DMDiagMessageType dmDigMessage)
        {
            // With a null message every property keeps its default: strings stay null, the flags
            // stay false and CauseRemedyVMs stays null.
            this.dmDigMessage = dmDigMessage;

            if (dmDigMessage != null)
            {
                // Diag-Message > Flags
                if (dmDigMessage.DiagMessage?.Flags != null)
                {
                    // DiagClass
                    this.DiagClass = dmDigMessage.DiagMessage.Flags.DiagClass.ToString();

                    // The class name from the enum is compared case-insensitively to pick an icon;
                    // any other value, or missing flags, gets the undefined symbol.
                    if (string.Compare(this.DiagClass, "information", true) == 0)
                    {
                        this.DiagClassImage = PictureDb.GetXamlPic("Device info");
                    }
                    else if (string.Compare(this.DiagClass, "error", true) == 0)
                    {
                        this.DiagClassImage = PictureDb.GetXamlPic("errorSymbol");
                    }
                    else if (string.Compare(this.DiagClass, "warning", true) == 0)
                    {
                        this.DiagClassImage = PictureDb.GetXamlPic("warningSymbol");
                    }
                    else
                    {
                        this.DiagClassImage = PictureDb.GetXamlPic("undefinedSymbol");
                    }
                }
                else
                {
                    this.DiagClassImage = PictureDb.GetXamlPic("undefinedSymbol");
                }

                // DiagTime
                // Date
                // from control > controlledPC - dmDigMessage.DateTime.ToLongTimeString()
                if (dmDigMessage.DateTime != DateTime.MinValue)
                {
                    this.Date = dmDigMessage.DateTime.ToString();
                    // Milliseconds are appended because the long time pattern stops at seconds;
                    // with an HH:mm:ss pattern, 14:05:09.037 gives "14:05:09 37 ms".
                    this.LongTimeString = string.Format("{0} {1} ms", dmDigMessage.DateTime.ToLongTimeString(), dmDigMessage.DateTime.Millisecond);
                    this.ShortDateString = dmDigMessage.DateTime.ToShortDateString();
                }
                // from drive (TimeStamp value)
                else
                {
                    // Renders days, hours, minutes and seconds, each followed by its literal unit
                    // letter, independent of culture.
                    string formatString = @"d\d\.hh\h\:mm\m\:ss\s";
                    this.Date = string.Empty;
                    this.LongTimeString = dmDigMessage.TimeStamp.ToString(formatString, System.Globalization.CultureInfo.InvariantCulture);
                    this.ShortDateString = string.Empty;
                }

                // MessageText (<Messages>...)
                // Info
                if (dmDigMessage.DiagMessage?.MessageText != null)
                {
                    string messageText = Extra.GetCultureName(dmDigMessage.DiagMessage.MessageText.ToArray(), this.currentCulture.LCID);

                    // The module name is inserted right after the "[SL]" token (four characters
                    // long), then the tokens are replaced; "Fault at [SL]" with module M1 and slot
                    // S2 becomes "Fault at [SL](M1)" and then "Fault at S2(M1)".
                    int pos = messageText.IndexOf("[SL]");

                    if (pos != -1)
                    {
                        messageText = messageText.Insert(pos + 4, string.Format("({0})", dmDigMessage.ModuleName));
                    }

                    messageText = messageText.Replace("[SG]", dmDigMessage.SlotGroupName);
                    messageText = messageText.Replace("[SL]", dmDigMessage.SlotName);

                    // Each '%' together with the character after it is a placeholder; the n-th
                    // placeholder is replaced by the n-th CoE parameter's text, formatted by that
                    // following character.
                    if (-1 != messageText.IndexOf('%'))
                    {
                        StringBuilder sb = new StringBuilder();
                        int index = 0;
                        for (int i = 0; i < messageText.Length; i++)
                        {
                            char c = messageText[i];
                            if (c == '%')
                            {
                                // When there is no parameter for this index, nothing is appended
                                // and the placeholder disappears from the text.
                                if (dmDigMessage.CoeDiagType != null && dmDigMessage.CoeDiagType.CoEDiagParameters != null &&
                                    dmDigMessage.CoeDiagType.CoEDiagParameters.Count > 0 && index < dmDigMessage.CoeDiagType.CoEDiagParameters.Count)
                                {
                                    string inserPara = dmDigMessage.CoeDiagType.CoEDiagParameters[index].GetParameterText(messageText[i + 1].ToString());
                                    sb.Append(inserPara);
                                }
                                // The index advances even when no parameter was inserted, so later
                                // placeholders still map to their own parameter position.
                                index++;
                            }
                            else
                            {
                                // The character directly after a '%' is the format letter and is
                                // not copied; "Value %d high" with one parameter becomes "Value "
                                // + parameter text + " high".
                                if (i == 0)
                                    sb.Append(c);
                                else if (messageText[i - 1] != '%')
                                    sb.Append(c);
                            }
                        }
                        this.DiagMessage = sb.ToString();
                    }
                    else
                    {
                        this.DiagMessage = messageText;
                    }
                }

                // Description
                // DescriptionText
                if (dmDigMessage.DiagMessage?.Description != null)
                {
                    // Unlike the other texts, the description is passed to GetCultureName without
                    // ToArray.
                    this.DescriptionText = Extra.GetCultureName(dmDigMessage.DiagMessage.Description, this.currentCulture.LCID);
                }

                // CauseRemedy
                // CauseRemedyId      
                // CauseRemedyCause
                // CauseRemedyRemedy 

                if (dmDigMessage.DiagMessage?.CauseRemedy != null)
                {
                    // The collection exists only when the message has a CauseRemedy list; an empty
                    // list yields an empty collection with HasCauseRemedy false.
                    this.CauseRemedyVMs = new System.Collections.ObjectModel.ObservableCollection<CauseRemedyViewModel>();
                    foreach (DiagnosticsTypeDiagMessageCauseRemedy item in dmDigMessage.DiagMessage.CauseRemedy)
                    {
                        this.CauseRemedyVMs.Add(new CauseRemedyViewModel(item, this.currentCulture));
                    }
                    this.HasCauseRemedy = this.CauseRemedyVMs.Count > 0;
                }

                // DiagReset
                // DiagResetText
                // DiagResetComment
                StringBuilder sbInfo = new StringBuilder();
                if (dmDigMessage.DiagReset != null)
                {
                    // The label is written whenever DiagReset exists, even when its Text is null;
                    // the separate properties below are set only for non-null parts.
                    sbInfo.AppendLine(string.Concat("[Reset]      ", Extra.GetCultureName(dmDigMessage.DiagReset.Text?.ToArray(), this.currentCulture.LCID)));

                    if (dmDigMessage.DiagReset.Text != null)
                    {
                        this.DiagResetText = Extra.GetCultureName(dmDigMessage.DiagReset.Text.ToArray(), this.currentCulture.LCID);
                    }

                    if (dmDigMessage.DiagReset.Comment != null)
                    {
                        this.DiagResetComment = Extra.GetCultureName(dmDigMessage.DiagReset.Comment.ToArray(), this.currentCulture.LCID);
                    }
                }

                // DiagReaction
                // DiagReactionText
                // DiagReactionComment
                if (dmDigMessage.DiagReaction != null)
                {
                    sbInfo.AppendLine(string.Concat("[Reaction] ", Extra.GetCultureName(dmDigMessage.DiagReaction.Text?.ToArray(), this.currentCulture.LCID)));

                    if (dmDigMessage.DiagReaction.Text != null)
                    {
                        this.DiagReactionText = Extra.GetCultureName(dmDigMessage.DiagReaction.Text.ToArray(), this.currentCulture.LCID);
                    }
                    if (dmDigMessage.DiagReaction.Comment != null)
                    {
                        this.DiagReactionComment = Extra.GetCultureName(dmDigMessage.DiagReaction.Comment.ToArray(), this.currentCulture.LCID);
                    }
                }

                // DiagType
                // DiagTypeText
                // DiagTypeComment
                if (dmDigMessage.DiagType != null)
                {
                    sbInfo.Append(string.Concat("[DiagType]       ", Extra.GetCultureName(dmDigMessage.DiagType.Text?.ToArray(), this.currentCulture.LCID)));

                    if (dmDigMessage.DiagType.Text != null)
                    {
                        this.DiagTypeText = Extra.GetCultureName(dmDigMessage.DiagType.Text.ToArray(), this.currentCulture.LCID);
                    }

                    if (dmDigMessage.DiagType.Comment != null)
                    {
                        this.DiagTypeComment = Extra.GetCultureName(dmDigMessage.DiagType.Comment.ToArray(), this.currentCulture.LCID);
                    }
                }

                this.Info = sbInfo.ToString();
                
                // DiagCode
                this.DiagCode = string.Format("0x{0:X4}", dmDigMessage.DiagCode);

                if (dmDigMessage.CoeDiagType?.ChannelNr != null)
                {
                    // A channel number adds a suffix such as "0x001A @" followed by the channel
                    // text from DriveLogic.GetInvChnText.
                    this.DiagCode += " @" + DriveLogic.GetInvChnText(dmDigMessage.CoeDiagType.ChannelNr.Value);
                }

                // A message counts as channel specific when its slot group id is positive or its
                // CoE data carries a channel number.
                this.IsChannelMessage = (dmDigMessage.SlotGroupId.HasValue && dmDigMessage.SlotGroupId.Value > 0) || dmDigMessage.CoeDiagType?.ChannelNr != null;
            }
        }
        #endregion

        #region Properties

        /// <summary>Get or set diag class</summary>
        public string DiagClass
        {
            get;
            set;
        }
        /// <summary>Get or set diag class image</summary>
        public System.Windows.Media.ImageSource DiagClassImage
        {
            get;
            private set;
        }
        /// <summary>Get or set date information from control pc</summary>
        public string Date
        {
            // Set only for messages with a control PC time; empty for drive timestamps.
            get;
            set;
        }
        /// <summary>Get or set time information from control pc</summary>
        public string LongTimeString
        {
            // Holds either the PC time with milliseconds or the formatted drive timestamp.
            get;
            private set;
        }
        /// <summary>Get or set date information from drive</summary>
        public string ShortDateString
        {
            get;
            // Empty for drive timestamps.
            private set;
        }
        /// <summary>Get or set diagnostic information</summary>
        public string Info
        {
            // Multi-line summary of reset, reaction and type texts built in the constructor.
            get;
            set;
        }
        /// <summary>Get or set description of diagnostic message</summary>
        public string DescriptionText
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag reset</summary>
        public string DiagResetText
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag reset</summary>
        public string DiagResetComment
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag reaction</summary>
        public string DiagReactionText
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag reaction</summary>
        public string DiagReactionComment
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag type</summary>
        public string DiagTypeText
        {
            get;
            set;
        }
        /// <summary>Get or set information about diag type</summary>
        public string DiagTypeComment
        {
            get;
            set;
        }
        /// <summary>Get or set diagnostic code</summary>
        public string DiagCode
        {
            // Hex code, optionally followed by the channel suffix.
            get;
            set;
        }
        /// <summary>Get or set diagnostic message</summary>
        public string DiagMessage
        {
            // Message text after token replacement and placeholder substitution; stays null when
            // the message has no text.
            get;
            set;
        }
        /// <summary>Gets if diagnostic message is channel specific and not general for all channels</summary>
        public bool IsChannelMessage
        {
            get;
            private set;
        }
        /// <summary>Gets cause remedy view models</summary>
        public System.Collections.ObjectModel.ObservableCollection<CauseRemedyViewModel> CauseRemedyVMs { get; private set; }
        /// <summary>Gets or set is there any CauseRemedy</summary>
        public bool HasCauseRemedy { get; set; }
        #endregion
    }

    /// <summary>Cause remedy view model</summary>
    public class CauseRemedyViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        #region Members

        /// <summary>
        /// Source entry; all displayed values are derived from it once, in the constructor.
        /// </summary>
        private DiagnosticsTypeDiagMessageCauseRemedy causeRemedy;
        /// <summary>
        /// Supplies the LCID for cause and remedy lookups; DiagMessageViewModel passes the
        /// invariant culture.
        /// </summary>
        private System.Globalization.CultureInfo currentCulture;

        #endregion

        #region Constructors
        /// <summary>
        /// A null entry leaves Id at 0 and Cause and Remedy at null.
        /// </summary>
        public CauseRemedyViewModel(DiagnosticsTypeDiagMessageCauseRemedy causeRemedy, System.Globalization.CultureInfo currentCulture)
        {
            this.causeRemedy = causeRemedy;
            this.currentCulture = currentCulture;

            if (causeRemedy != null)
            {
                // Id
                this.Id = CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(causeRemedy.Idx);
                // Cause
                if (causeRemedy.Cause != null)
                {
                    // Cause and Remedy are each set only when present, so either can stay null on
                    // its own.
                    this.Cause = Extra.GetCultureName(causeRemedy.Cause.ToArray(), this.currentCulture.LCID);
                }
                // Remedy
                if (causeRemedy.Remedy != null)
                {
                    this.Remedy = Extra.GetCultureName(causeRemedy.Remedy.ToArray(), this.currentCulture.LCID);
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>Gets or set id</summary>
        public int Id { get; set; }
        /// <summary>Gets or set cause</summary>
        public string Cause { get; set; }
        /// <summary>Gets or set remedy</summary>
        public string Remedy { get; set; }

        #endregion
    }
}
