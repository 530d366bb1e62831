/*
 * Presents the motor brake setting of one drive channel block. Init picks a mode from the drive's
 * product revision. Revisions matching the ELJP74xx or ELJP70xx patterns hide select and scan, and
 * ELJP70xx additionally switches to a plain holding-brake toggle. Other revisions get a
 * MotorBrakeControlViewModel, which is initialized, refreshed, switched to compatible types and
 * disposed along with this one. RefreshView wraps the current block's brake in a BrakeViewModel,
 * then UpdateInfoUI compares it with the brake read back from the drive. The comparison sets
 * Summary, PageInfo and an optional reaction, which OnInfoReaction carries out by taking over the
 * read brake.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Summary description for Brake setting
    /// </summary>
    public class BrakeSettingViewModel : BasicSettingBaseViewModel
    {
        #region Constructor

        public BrakeSettingViewModel()
            : this(null)
        {
        }

        public BrakeSettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.Name = Strings.Brake;
            this.SelectVisibility = Visibility.Visible;
        }

        #endregion Constructor

        #region fileds

        /// <summary>
        /// Stays at its default 0 in this class, so block 0 is the one read in RefreshView and
        /// passed to the drive calls.
        /// </summary>
        private int currentBlockId;
        private DMInverterChannelTypeBlock workBlock;
        /// <summary>
        /// Brake read from the drive by the last UpdateInfoUI; OnInfoReaction hands this same
        /// object over, so the reaction acts on whatever that refresh read.
        /// </summary>
        private DMBrakeType startuplistBrake;
        private BrakeViewModel selectedBrake;
        private bool isSimplySetting = false;
        /// <summary>
        /// Cache for the holding-brake toggle: the getter refreshes it from TcLogic in simple mode,
        /// and the setter updates it only when TcLogic accepts the write.
        /// </summary>
        private bool hasSimpylHoldingBrake = false;

        #endregion fileds

        #region Public Properties

        public MotorBrakeControlViewModel MotorBrakeControlVM { get; private set; }

        #endregion Public Properties

        #region Override for BasicSettingBaseViewModel

        /// <summary>
        /// if first time is true, you need to populate your stuff to lists, selected items etc
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="driveTree"></param>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            if (this.DrvData != null)
            {
                //ELJP7400系统中独立配置抱闸数据
                if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP74xx)
                    || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP70xx))
                {
                    // Both revision patterns hide the list selection and scan buttons and create
                    // no MotorBrakeControlVM; every later use of that property checks it for null.
                    this.SelectVisibility = Visibility.Collapsed;
                    this.ScanVisibility = Visibility.Collapsed;

                    if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP70xx))
                    {
                        // Only the ELJP70xx pattern gets simple mode, in which UpdateInfoUI shows
                        // just the holding-brake flag instead of comparing brake types.
                        this.IsSimplySetting = true;
                        this.HasDetails = true;
                    }
                }
                else
                {
                    //ELJP7400系统外通过设置轴-电源供电互联来设置抱闸数据
                    this.MotorBrakeControlVM = new MotorBrakeControlViewModel(this);
                    // Receives the same drive logic and tree; RefreshView, ChangeToCompatibleType
                    // and Dispose later forward to this child.
                    this.MotorBrakeControlVM.Init(driveLogic, driveTree);
                }
            }
        }

        /// <summary>
        /// Changes raised by other trees are ignored; being async void, the caller can neither
        /// await the refresh nor catch its exceptions.
        /// </summary>
        public override async void DriveDataContentChanged(Object sender)
        {
            if (sender == this.DrvTree)
            {
                await this.RefreshView(TcDMRefreshMode.Normal);
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false and changes nothing while DrvLogic is null or the base says the
            // refresh can be skipped.
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }

            await base.RefreshView(eRequestMode);

            if (this.DrvChannel != null)
            {
                if (this.DrvChannel.Block != null && this.DrvChannel.Block.Count > 0)
                {
                    // The non-empty check above guarantees that index 0, the value currentBlockId
                    // keeps, exists.
                    this.workBlock = this.DrvChannel.Block[this.currentBlockId];
                    if (this.workBlock != null
                        && this.workBlock.Brake != null && this.workBlock.Brake.DatabaseType != null)
                    {
                        // A new BrakeViewModel is built only when none exists or the block now
                        // holds a different brake object (compared by reference), so an unchanged
                        // brake keeps its view model.
                        if (this.selectedBrake == null || (this.selectedBrake != null && this.selectedBrake.DMBrake != this.workBlock.Brake))
                        {
                            this.SelectedBrake = new BrakeViewModel(this.workBlock.Brake);
                        }
                    }
                    else
                    {
                        // A block brake without a database type is treated the same as no brake.
                        this.SelectedBrake = null;
                    }

                    // Runs only when the channel has blocks; otherwise Summary and PageInfo keep
                    // their previous values.
                    await UpdateInfoUI();
                }

                if (this.MotorBrakeControlVM != null)
                {
                    // Forwarded with the same mode after this view's own data is updated, and only
                    // when a channel exists.
                    await this.MotorBrakeControlVM.RefreshView(eRequestMode);
                }
            }

            // Returns true even when the channel or its blocks are missing; false comes only from
            // the early exit.
            return true;
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (this.MotorBrakeControlVM != null)
            {
                this.MotorBrakeControlVM.ChangeToCompatibleType(state);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.MotorBrakeControlVM != null)
            {
                this.MotorBrakeControlVM.Dispose();
            }
        }

        #endregion Override for BasicSettingBaseViewModel

        /// <summary>
        /// Update sum string
        /// </summary>
        /// <returns></returns>
        private async Task UpdateInfoUI()
        {
            // Simple mode reads nothing else from the drive; the summary reflects only the
            // holding-brake flag, whose getter queries TcLogic.
            if (this.IsSimplySetting)
            {
                this.Summary = this.HasSimplyHoldingBrake ? Culture.Strings.A_holding_brake_is_set_to_use : string.Empty;
            }
            else
            {
                // Reads the block's brake from the drive's set values; the result feeds the
                // comparison below and is the data OnInfoReaction takes over.
                this.startuplistBrake = await this.DrvLogic.TryGetMotorBrakeFromDrive(this.TcLogic, this.DrvChannel, this.currentBlockId, CalreTra.TcDriveManagerLib.WhichValue.SetValue);
                if (this.selectedBrake != null && this.selectedBrake.DMBrake != null && this.selectedBrake.DMBrake.DatabaseType != null)
                {
                    this.Summary = string.Format("{0}: {1}", this.selectedBrake.Info, this.selectedBrake.Name);
                    this.HasDetails = true;

                    if (this.startuplistBrake != null && this.startuplistBrake.DatabaseType != null)
                    {
                        // Differing brake types produce a black warning with a take-over reaction;
                        // equal types clear the info and reaction.
                        if (this.selectedBrake.DMBrake.DatabaseType.BrakeType != this.startuplistBrake.DatabaseType.BrakeType)
                        {
                            this.PageInfo = string.Format(Strings.A_different_motor_brake_type_0 + "\r\n\r\n" + Strings.To_get_more_details_go_to_page, startuplistBrake.DatabaseType.BrakeType);
                            this.InfoReactionText = Strings.Take_data_in_startuplist_as_se;
                            this.HasInfoReaction = true;
                            this.PageInfo += "\r\n\r\n" + string.Format(Strings.Or_if_you_are_really_sure_clic, this.InfoReactionText);
                            this.PageInfoColor = Brushes.Black;
                        }
                        else
                        {
                            ResetPageInfoAndReaction();
                        }
                    }
                    else
                    {
                        // A brake is selected but the drive read gives nothing usable: a dark
                        // goldenrod note without a reaction, plus a reset hint only when reset is
                        // enabled.
                        this.PageInfo = string.Format(Strings.No_data_for_the_scannedselecte_1 + "\r\n\r\n" + Strings.To_get_more_details_go_to_page, this.selectedBrake.Name);
                        this.HasInfoReaction = false;
                        this.InfoReactionText = string.Empty;
                        if (this.IsResetEnabled)
                        {
                            this.PageInfo += "\r\n\r\n" + Strings.Or_click_Reset_to_delete_the_s_1;
                        }
                        this.PageInfoColor = Brushes.DarkGoldenrod;

                    }
                }
                else
                {
                    this.Image = null;
                    this.HasDetails = false;
                    this.DetailsVisibility = Visibility.Collapsed;

                    // No brake is selected but the drive reports one: the summary shows the
                    // drive's brake type and the reaction offers to take it over.
                    if (this.startuplistBrake != null && this.startuplistBrake.DatabaseType != null)
                    {
                        this.Summary = string.Format("{0}", startuplistBrake.DatabaseType.BrakeType);
                        this.PageInfo = Strings.Motor_brake_seems_configured_b + "\r\n\r\n" + Strings.To_get_more_details_go_to_page;
                        this.InfoReactionText = Strings.Take_data_in_startuplist_as_se;
                        this.HasInfoReaction = true;
                        this.PageInfo += "\r\n\r\n" + string.Format(Strings.Or_if_you_are_really_sure_clic, this.InfoReactionText);
                        this.PageInfoColor = Brushes.Black;
                    }
                    else
                    {
                        this.Summary = string.Empty;
                        ResetPageInfoAndReaction();
                    }
                }
            }
        }

        internal override void OnInfoReaction()
        {
            if (this.HasInfoReaction)
            {
                try
                {
                    // Passes the brake from the last UpdateInfoUI, with the startup list as its
                    // source; the popup closes only when this call returns without throwing.
                    CheckMotorBrakeConfig.TakeOverMotorBrake(this.Name, this.DrvLogic, this.DrvChannel, this.currentBlockId, startuplistBrake, CompareSourceEnum.Startuplist, true);
                    this.IsPageInfoReactionOpen = false;
                }
                catch (Exception ex)
                {
                    this.WriteReport(ex);
                }
                finally
                {
                    // Clears any cursor override in every case, whether the take-over succeeded or
                    // failed.
                    Mouse.OverrideCursor = null;
                }
            }
        }

        #region Properties

        public BrakeViewModel SelectedBrake
        {
            get { return this.selectedBrake; }
            set { this.SetProperty(ref this.selectedBrake, value); }
        }

        public bool IsSimplySetting
        {
            get { return this.isSimplySetting; }
            set { this.SetProperty(ref this.isSimplySetting, value); }
        }

        public bool HasSimplyHoldingBrake
        {
            get
            {
                // In simple mode each read queries TcLogic again and overwrites the cache;
                // otherwise, or without TcLogic, the cached value is returned.
                if (this.IsSimplySetting && this.TcLogic != null)
                {
                    this.hasSimpylHoldingBrake = this.TcLogic.HasSimplyHoldingBrake(this.DrvTree);
                }

                return hasSimpylHoldingBrake;
            }

            set
            {
                // An unchanged value returns early, so there is neither a drive write nor a change
                // notification.
                if (this.hasSimpylHoldingBrake == value)
                {
                    return;
                }

                // Writes to the drive first; if the write reports failure, the cache and summary
                // stay as they were, but the notification below still fires so bindings re-read
                // the getter.
                if (this.TcLogic.SetSimplyHoldingBrake(this.DrvTree, value))
                {
                    this.hasSimpylHoldingBrake = value;
                    this.Summary = this.hasSimpylHoldingBrake ? Culture.Strings.A_holding_brake_is_set_to_use : string.Empty;
                }
                OnPropertyChanged("HasSimplyHoldingBrake");
            }
        }

        #endregion Properties
    }
}
