/*
 * View model behind a drive channel's scaling page. It lets the user pick or type the drive
 * position resolution and shows derived values for linear synchronous motors. It also shows a
 * speed range editor on matching terminals, and it lists, flags and saves NC axis parameters.
 * Modulo, position offset and feed-constant pages are child view models, created or updated from
 * here. Init must run first: it sets DrvChannel, creates the children and subscribes to drive
 * events. Every refresh then runs RefreshView → RefreshDataUI (load) → RefreshNCRlatedView
 * (resolution, extra infos, NC list). Changes are written through TcLogic, and the affected views
 * are refreshed after each write.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Resources;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
	/// <summary>
	/// This class implements a view model which represent the "Scaling" view.
	/// </summary>
	public class ScalingViewModel : DMBaseViewModel, IShouldRefreshNCView
	{
		/// <summary>
		/// Set in Init only when the drive tree node is an inverter channel; many methods below
		/// treat null as "no channel" and skip their work.
		/// </summary>
		private DMInverterChannelType DrvChannel;
		private bool isModuloSupported;
		/// <summary>
		/// Lazily created by ExtraInfos; filled by RefreshExtraInfos only for linear synchronous
		/// motors.
		/// </summary>
		private ObservableCollection<DMLabelViewModel> extraInfos; // for SM mptor
		private bool isExtraInfoVisible;
		private string posResolutionExtraInfo; // for 74xx(51xx)
		/// <summary>
		/// Load of block 0 last seen by RefreshLoadUI. The feed-constant editors are re-initialised
		/// only when this reference changes, and IsLoadAvailable and DrvPosResoGearPartText read
		/// it.
		/// </summary>
		private InverterChannelTypeBlockLoad curLoad;
		/// <summary>
		/// Block index passed to GetNcAxisDefWrapper and UpdateNcAxisDefWrapperConfig, so every NC
		/// lookup in this class targets the same block.
		/// </summary>
		private int nWorkBlock;

		/// <summary>
		/// Chains to the main constructor with no parent view model.
		/// </summary>
		public ScalingViewModel()
			: this(null)
		{ }

		public ScalingViewModel(DMBaseViewModel parentVM)
			: base(parentVM)
		{
			this.Name = Strings.Scaling;
			this.Symbol = PictureDb.GetXamlPic("Scaling");

			// Created here, not in RefreshNCView, so the bound collection instance never changes;
			// refreshes only clear and refill it.
			this.NCParaItemVMs = new ObservableCollection<NCParaItemViewModel>();
			this.SaveNcSettingsCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await SaveNcSettings());

			// Defaults to rotary until RefreshDrivePositionResolutionView asks TcLogic, so the
			// caption and unit start in rotary form.
			this.IsDrvPosRevRotary = true;
			this.NcFeedconstantVM = new NCFeedconstantViewModel(this);
			// CanExecute accepts only string parameters, which bool.Parse turns into the select
			// flag; "True" or "False" in any case work, other strings throw.
			this.SelectAllNcParaItemsCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await SelectAllNcParaItems(bool.Parse((string)p)), (p) => p is string);
		}

		#region for NC

		#region SaveCommand
		public ICommand SaveNcSettingsCommand { get; private set; }

		/// <summary>
		/// Asks the user to confirm, saves the staged NC changes through TcLogic and can activate
		/// the configuration. Returns true only when the user confirmed and SaveNcParameter
		/// succeeded. When nothing is changed or a dependency is null, no dialog appears, nothing
		/// is refreshed and false is returned. SetIsNcXXInverted relies on that false to refresh on
		/// its own.
		/// </summary>
		private async Task<bool> SaveNcSettings(string ncWrapperItemName = null)
		{
			bool bSaved = false;
			if (this.DrvLogic != null && this.NCWrapper != null && this.NCWrapper.IsAnyItemChanged && TcLogic != null)
			{
				// Ask whether activate changes after saving NC settings.

				var dlg = new DMSimpleSelectionWindow();
				dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				dlg.Title = Strings.NC_settings;
				dlg.lblDescription.Text = Strings.Save_the_modified_NCConfigurat;
				dlg.lblDescription.FontSize = 16;
				dlg.cmbSeletions.Visibility = Visibility.Collapsed;

				// The "activate" option is offered only when TcLogic reports the target as
				// started.
				dlg.chkOption.Visibility = TcLogic.IsTargetTwinCATStarted() ? Visibility.Visible : Visibility.Collapsed;
				dlg.chkOptionText.Text = Strings.Activate_the_CurrentConfig_fil;
				dlg.Owner = Application.Current.MainWindow;
				dlg.ShowDialog();

				// A dialog closed without a result is treated like cancel: nothing is saved, but
				// the views below are still refreshed.
				if (dlg.DialogResult.HasValue)
				{
					if (dlg.DialogResult.Value)
					{
						bSaved = TcLogic.SaveNcParameter(this.DrvTree, this.NCWrapper, ncWrapperItemName);

						if (bSaved)
						{
							// When saving succeeds but activation is not chosen, the user is
							// warned that the changes are not yet downloaded.
							if (dlg.chkOption.IsChecked == true)
							{
								// Activate system configuration after saving.
								TcLogic.ActiveConfiguration(false);
							}
							else if (dlg.chkOption.IsChecked != true)
							{
								// Notify user that the modifications have not yet been downloaded.
								StringBuilder minfo = new StringBuilder();
								minfo.AppendLine(Strings.The_modifications_has_not_yet_);
								minfo.AppendLine(Strings.Please_download_the_modificati);
								MessageBox.Show(
									Application.Current.MainWindow,
									minfo.ToString(),
									Strings.NC_settings,
									MessageBoxButton.OK,
									MessageBoxImage.Warning);
							}
						}
					}
				}
				// Runs after any dialog outcome so the NC list, modulo and position offset pages
				// show the state after the save attempt.
				await RefreshNCView();
				if (this.DriveModulo != null)
				{
					await this.DriveModulo.RefreshView(TcDMRefreshMode.Normal);
				}
				if (this.PositionOffsetVM != null)
				{
					await this.PositionOffsetVM.RefreshView(TcDMRefreshMode.Normal);
				}
			}
			return bSaved;
		}
		#endregion

		#endregion for NC

		#region Init/Navigation
		/// <summary>
		/// base.Init must run first; InitEditors and the checks below read DrvLogic, DrvData and
		/// DrvTree. Child pages exist only when DrvLogic reports support for this tree node, and
		/// they get the same logic and tree.
		/// </summary>
		public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
		{
			base.Init(driveLogic, driveTree);

			this.InitEditors();

			this.IsModuloSupported = (this.DrvLogic != null) ? this.DrvLogic.IsModuloSupported(driveTree) : false;
			if (this.IsModuloSupported)
			{
				this.DriveModulo = new DriveModuloViewModel(this);
				this.DriveModulo.Init(driveLogic, driveTree);
			}

			if (this.IsPositionOffsetSupported)
			{
				this.PositionOffsetVM = new PositionOffsetViewModel(this);
				this.PositionOffsetVM.Init(driveLogic, driveTree);
			}

			if (driveTree is DMInverterChannelType)
			{
				this.DrvChannel = (DMInverterChannelType)driveTree;
			}

			if (this.DrvLogic != null)
			{
				// Each of these three drive events leads to a refresh of this page; see the
				// handlers below.
				this.DrvLogic.FieldbusConnectivityChanged += this.DrvLogic_FieldbusConnectivityChanged;
				this.DrvLogic.PowerSettingsChanged += this.DrvLogic_PowerSettingsChanged;
				this.DrvLogic.DataContentChanged += this.DrvLogic_DataContentChanged;
			}
        }

		/// <summary>
		/// Offers the existing child pages as navigator nodes. A node is marked selected only while
		/// this page is active and that child is expanded.
		/// </summary>
		public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
		{
			var navigatorInfos = new List<NavigatorTreeViewModel>();

			if (DriveModulo != null)
			{
				navigatorInfos.Add(new NavigatorTreeViewModel(DriveModulo) { IsSelected = this.IsActive && this.DriveModulo.IsExpanded});
			}

			if (PositionOffsetVM != null)
			{
				navigatorInfos.Add(new NavigatorTreeViewModel(PositionOffsetVM) { IsSelected = this.IsActive && this.PositionOffsetVM.IsExpanded });
			}
			return navigatorInfos;
		}

		/// <summary>
		/// Selecting a child page from the navigator expands it; a page that matches neither child
		/// is ignored.
		/// </summary>
		protected override void FindAndSelectPage(DMBaseViewModel page)
		{
			if (page != null)
			{
				if (page == this.DriveModulo)
				{
					this.DriveModulo.IsExpanded = true;
				}
				if (page == this.PositionOffsetVM)
				{
					this.PositionOffsetVM.IsExpanded = true;
				}
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// PositionOffsetVM is disposed together with this page; DriveModulo is not disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (this.PositionOffsetVM != null)
			{
				this.PositionOffsetVM.Dispose();
			}
		}
		#endregion

		#region Modulo

		/// <summary>
		/// Gets and sets a value indicates if "Modulo" Pages are supported for current select target device.
		/// </summary>
		public bool IsModuloSupported
		{
			get { return this.isModuloSupported; }
			set { SetProperty(ref this.isModuloSupported, value); }
		}

		/// <summary>
		/// Gets the view model of the "Modulo" part.
		/// </summary>
		public DriveModuloViewModel DriveModulo { get; private set; }
        #endregion

        #region Position Offset

        /// <summary>
        /// Asked of DrvLogic on every read and raises no change notification; Init reads it once to
        /// decide whether to create PositionOffsetVM.
        /// </summary>
        public bool IsPositionOffsetSupported
		{
			get
			{
				if (this.DrvLogic == null) { return false; }
				return this.DrvLogic.IsPositionOffsetSupported(this.DrvTree);
			}
		}

		/// <summary>
		/// Gets the PositionOffsetViewModel.
		/// </summary>
		public PositionOffsetViewModel PositionOffsetVM { get; private set; }

		#endregion

		#region Feed Constant

		/// <summary>
		/// Gets the NCFeedconstantViewModel.
		/// </summary>
		public NCFeedconstantViewModel NcFeedconstantVM { get; private set; }

		#endregion

		#region For SM Drive - Speed & Position

		/// <summary>
		/// Gets the view models which describe extra information, maybe calculated result.
		/// </summary>
		public ObservableCollection<DMLabelViewModel> ExtraInfos
		{
			get
			{
				if (this.extraInfos == null)
				{
					this.extraInfos = new ObservableCollection<DMLabelViewModel>();
				}

				return this.extraInfos;
			}
		}

		/// <summary>
		/// Gets and sets a value indicates if the extra information is visible.
		/// </summary>
		public bool IsExtraInfoVisible
		{
			get { return this.isExtraInfoVisible; }
			set { SetProperty(ref this.isExtraInfoVisible, value); }
		}

		public string PosResolutionExtraInfo
		{
			get { return this.posResolutionExtraInfo; }
			set { SetProperty(ref this.posResolutionExtraInfo, value); }
		}

		/// <summary>
		/// Only recomputes the hint area (ExtraInfos, IsExtraInfoVisible, PosResolutionExtraInfo)
		/// from selPosResolution. It does not write anything to the drive, and it needs
		/// RefreshDrivePositionResolutionView to have set selPosResolution first.
		/// </summary>
		private void RefreshExtraInfos()
		{
			if (this.DrvData == null) { return; }

			// SM Drive
			if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx))
			{
				if (this.DrvChannel != null && this.DrvChannel.Block != null && this.DrvChannel.Block.Count > 0)
				{
					var blk = this.DrvChannel.Block[0];
					var motor = blk.Motor;

					// 'FeedBackUse' will always be set to 0 by NC-PTP
					DMFeedbackType feedPosInc = null;
					DMFeedbackType feedPosAbs = null;

					if (blk.Feedback != null)
					{
						// The feedback with use Commutation supplies the Feedback 1 resolution;
						// feedPosAbs is looked up but not read below.
						feedPosInc = blk.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);

						// 'FeedBackUse' can not be 2 ( = Speed ) for AX8xxx
						feedPosAbs = blk.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2);
					}

					if (motor != null && motor.SynchronAcMotorDatabase != null)
					{
						// Extra values are shown only for linear synchronous motors. When hidden,
						// ExtraInfos keeps its old entries, because it is cleared only on the
						// visible path.
						this.IsExtraInfoVisible = motor.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLin;
						if (this.IsExtraInfoVisible)
						{
							this.ExtraInfos.Clear();

							if (this.selPosResolution != null)
							{
								// The range is 2^31 increments divided by the resolution and
								// scaled by 1e-6. Example: resolution 1000 gives 2147483648 / 1000
								// * 1e-6 ≈ 2.147, shown as "±2.147…" m.
								double travelRange = 1u << 31;
								travelRange = travelRange / this.selPosResolution.Value * 1e-6;

								this.ExtraInfos.Add(new DMLabelViewModel() { DisplayName = "Possible travel range", DisplayValue = "±" + travelRange.ToString(this.TcLogic.CurrentCulture), DisplayUnit = "m" });

								if (motor.SynchronAcMotorDatabase.PolePairLength != null)
								{
									// Example: a pole pair length of 0.032 (SI) and resolution
									// 1000 give 0.032 * 1e6 * 1000 = 32,000,000, rounded for
									// display.
									var incPolePitch = motor.SynchronAcMotorDatabase.PolePairLength.ValueInSI * 1e+6 * this.selPosResolution.Value;
									this.ExtraInfos.Add(new DMLabelViewModel() { DisplayName = "Inc / pole pitch", DisplayValue = Math.Round(incPolePitch).ToString(this.TcLogic.CurrentCulture) });
								}

								// Resolution is numerator over denominator, and the denominator is
								// used only when positive. Example: 20e-6 / 4 = 5e-6, shown as 5
								// µm.
								if (feedPosInc != null && feedPosInc.FeedbackDatabaseModel != null && feedPosInc.FeedbackDatabaseModel.AbsolutePositionData.LinearResolutionNumerator != null)
								{
									var incEnc1 = feedPosInc.FeedbackDatabaseModel.AbsolutePositionData.LinearResolutionNumerator.ValueInSI;
									if (feedPosInc.FeedbackDatabaseModel.AbsolutePositionData.LinearResolutionDenominator != null)
									{
										var deno = feedPosInc.FeedbackDatabaseModel.AbsolutePositionData.LinearResolutionDenominator.ValueInSI;
										if (deno > 0)
										{
											incEnc1 = incEnc1 / deno;
										}
									}

									this.ExtraInfos.Add(new DMLabelViewModel() { DisplayName = string.Format("Feedback 1 '{0}' resolution", feedPosInc.FeedbackDatabaseModel.GeneralOrderCode), DisplayValue = (incEnc1 * 1e+6).ToString(this.TcLogic.CurrentCulture), DisplayUnit = "µm" });
								}
							}
						}
					}
					else
					{
						this.IsExtraInfoVisible = false;
					}
				}
				else
				{
					this.IsExtraInfoVisible = false;
				}

				// The precision hint shows only together with the computed values, and is null
				// otherwise.
				this.PosResolutionExtraInfo = this.IsExtraInfoVisible ? "For maximal precision increase 'drive linear position resolution' as high as possible.\r\nBeware that the pyhsical travel range has to be covered by the 'Possible travel range'" : null;
			}
			else
			{
				if (this.selPosResolution != null)
				{
					// Item1 says whether to show a warning and Item2 holds its text. When no
					// resolution is selected, the previous warning state is left as it is.
					var resv = this.TcLogic.GetSetPositionResolutionWarning(this.DrvChannel, this.selPosResolution.Value);
					this.IsExtraInfoVisible = resv.Item1;
					this.PosResolutionExtraInfo = this.IsExtraInfoVisible ? resv.Item2 : string.Empty;
				}
			}
		}

        /// <summary>
        /// Reloads the resolution choices and the current value from the drive, then raises change
        /// notifications for properties that have no notifying setter. The order matters.
        /// selPosResolution must be re-read before IsDrvPosRevRotary is computed from it. Caption
        /// and unit are raised after IsDrvPosRevRotary, because both read it.
        /// </summary>
        private void RefreshDrivePositionResolutionView()
		{
			this.SupportedPosResolutionsDic = this.TcLogic.GetSupportedPositionResolutionsDic(this.DrvChannel);

			// update for 74xx(51xx)
			if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP74xx))
			{
				// On these terminals the BLDC commutation type decides the editor. The two listed
				// "128 Div3" types switch to free entry (IsFixedPosResolutionList false), filled
				// with the value read from the drive; all others keep the fixed list.
				var bldcType = ((EL74xxTcHelper)this.TcLogic.TcDriveHelper).GetBLDCCommutationType(this.DrvChannel, WhichValue.SetValue);
				this.IsFixedPosResolutionList = (bldcType != EL74xxTcHelper.BLDCCommutationType.Hamming128Div3 && bldcType != EL74xxTcHelper.BLDCCommutationType.Inband_Delta_Sin_128_Div3);
				if (!this.IsFixedPosResolutionList)
				{
					this.DirectPosResolution = this.GetDirectPosResolution();
                }
			}
            this.RaisePropertyChanged("SupportedPosResolutionsDic");
			this.RaisePropertyChanged("IsPosResolutionAvailible");

			// Writes the field directly so the setter does not overwrite ori_selPosResolution,
			// which is kept for rolling back a failed set.
			this.selPosResolution = this.GetSelectedPosResolution();

            this.RaisePropertyChanged("SelectedPosResolution");
			this.IsDrvPosRevRotary = (this.TcLogic != null) ? this.TcLogic.IsDrivePositionResolutionRotary(this.DrvTree, this.SelectedPosResolution) : true;

			this.RaisePropertyChanged("IsDrvPosRevRotary");
			this.RaisePropertyChanged("PosResolutionCaption");

			this.RaisePropertyChanged("DrvPosResoGearPartText");
			this.RaisePropertyChanged("PosResolutionUnit");
		}

		#endregion For SM Drive - Speed & Position	

		#region General Methods

		/// <summary>
		/// Refreshes in dependency order: speed range parameters, then load and feed constant, then
		/// resolution/extra infos/NC list, then position offset. Any exception is swallowed and
		/// reported as false, as is an ignorable refresh or a missing DrvLogic.
		/// </summary>
		public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
		{
			try
			{
				if (this.CanIgnoreRefreshView() || this.DrvLogic == null) { return false; }

				if (this.DrvLogic != null)
				{
					await this.paraViewExColl?.RefreshView(eRequestMode);

					await this.RefreshDataUI();
					await this.RefreshNCRlatedView();

					if (this.PositionOffsetVM != null)
					{
						await this.PositionOffsetVM.RefreshView(eRequestMode);
					}
				}

				return true;
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Downloads the speed range only where it is supported, then position offset and modulo if
		/// those pages exist. Returns false when skipped or when any step throws, leaving earlier
		/// steps already downloaded.
		/// </summary>
		public override async Task<bool> Download()
		{
			try
			{
				if (this.CanIgnoreRefreshView() || this.DrvLogic == null) { return false; }

				// downlaod speed for 71xx
				if (this.IsSpeedRangeSupported)
				{
					await this.paraViewExColl?.Download();
				}

				// Downlaod Position offset if that page exist
				if (this.PositionOffsetVM != null)
				{
					await this.PositionOffsetVM.Download();
				}

				// Downlaod DriveModulo if that page exist
				if (this.DriveModulo != null)
				{
					await this.DriveModulo.Download();
				}

				return true;
			}
			catch
			{ }

			return false;
		}
		#endregion General Methods

		#region ChangeToCompatibleType

		/// <summary>
		/// Declared async void, so callers cannot await the final refresh. Every state is forwarded
		/// to the child pages, but only Completed re-initialises the feed-constant editors with the
		/// current load and refreshes this page.
		/// </summary>
		public override async void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
		{
			base.ChangeToCompatibleType(state);

			if (this.DriveModulo != null)
			{
				this.DriveModulo.ChangeToCompatibleType(state);
			}
			if (this.PositionOffsetVM != null)
			{
				this.PositionOffsetVM.ChangeToCompatibleType(state);
			}

			if (state == ChangeToCompatibleTypeState.Completed)
			{
				if (this.NcFeedconstantVM != null)
				{
					this.NcFeedconstantVM.InitResetEditors(this.TcLogic, this.DrvChannel, this.curLoad);
				}
				await this.RefreshView();
			}
		}

		#endregion ChangeToCompatibleType

		#region PLC/NC

		public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
		{
			if (this.DrvChannel != null && tcDMDriveStatus != null)
			{
				// A change of the linked NC item path matters only for this channel: path A for
				// channel 0, path B for channel 1. It leads to a full refresh.
				if (((statusProp == nameof(tcDMDriveStatus.LinkedTcNcItemPathChnA) && this.DrvChannel.ChnId == 0) ||
					(statusProp == nameof(tcDMDriveStatus.LinkedTcNcItemPathChnB) && this.DrvChannel.ChnId == 1)))
				{
					await this.RefreshView();
				}
				else if (statusProp == nameof(tcDMDriveStatus.IsDriveOnline) || statusProp == nameof(tcDMDriveStatus.EtherCATState))
				{
					// Online or EtherCAT state changes only rebuild the NC list, and only when the
					// page is not ignoring refreshes.
					if (!this.CanIgnoreRefreshView())
					{
						await RefreshNCView();
					}
				}
			}
		}
		#endregion PLC/NC

		#region Load

		/// <summary>
		/// Tracks the load of block 0 while a motor with a database type is configured; without a
		/// motor, curLoad is cleared and PageInfo says no motor is configured. Without a channel or
		/// blocks, curLoad and PageInfo stay as they were. IsLoadAvailable is raised on every path.
		/// </summary>
		private async Task RefreshLoadUI()
		{
			if (this.DrvChannel != null && this.DrvChannel.Block != null && this.DrvChannel.Block.Count > 0)
			{
				bool isMotorLoaded = (this.DrvChannel.Block[0].Motor != null && this.DrvChannel.Block[0].Motor.DatabaseType != null);
				if (isMotorLoaded)
				{
					// Compares references, so the editors are re-initialised only when a different
					// load object appears, not when the same load's values change.
					if (this.curLoad != this.DrvChannel.Block[0].Load)
					{
						this.curLoad = this.DrvChannel.Block[0].Load;
						this.NcFeedconstantVM.InitResetEditors(this.TcLogic, this.DrvChannel, this.curLoad);
					}

					if (this.curLoad != null)
					{
						await this.NcFeedconstantVM.RefreshView();
					}
				}
				else
				{
					this.curLoad = null;
				}

				this.PageInfo = isMotorLoaded ? string.Empty : Strings.No_motor_is_configured;
			}
			this.RaisePropertyChanged("IsLoadAvailable");
		}

		private string ncInfo = string.Empty;
		public string NCInfo
		{
			get { return this.ncInfo; }
			private set
			{
				// HasNCInfo is derived from NCInfo, so it is raised only when the value actually
				// changed.
				if (SetProperty(ref this.ncInfo, value))
				{
					RaisePropertyChanged("HasNCInfo");
				}
			}
		}

		public bool HasNCInfo
		{
			get { return !string.IsNullOrEmpty(this.NCInfo); }
		}
		#endregion Load

		#region Revice & Motor

		//8.6.1. Check encoder resolutions for Rotary/Linear --> Init Extra Information viewmodel
		private bool isFixedPosResolutionList = true;
		/// <summary>
		/// Holds the speed range editor when InitEditors adds one. Otherwise it stays empty, and
		/// Refresh/Download on it are still called through RefreshView.
		/// </summary>
		private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
		/// <summary>
		/// DrvPosResoGearPartText depends on curLoad, so it is raised after RefreshLoadUI may have
		/// replaced the load.
		/// </summary>
		private async Task RefreshDataUI()
		{
			if (CanIgnoreRefreshView()) { return; }

			await this.RefreshLoadUI();

			this.RaisePropertyChanged("DrvPosResoGearPartText");
		}

		private void DrvLogic_DataContentChanged(object sender, EventArgs e)
		{
			DispatchIfNecessary(async () =>
			{
				await this.RefreshView();
			});

		}
		/// <summary>
		/// Refreshes when the changed tree's root drive is this channel's power supply drive. It
		/// also refreshes when that root drive is this drive itself and the drive needs DC-link
		/// settings. Senders that are not IDriveTree are ignored.
		/// </summary>
		private void DrvLogic_PowerSettingsChanged(object sender, EventArgs e)
		{
			DispatchIfNecessary(async () =>
			{
				if (sender is IDriveTree)
				{
					TcDMDrive drv = IDriveTreeHelper.GetRootDMDrive(sender as IDriveTree);
					if (drv == this.DrvLogic.GetPowerSupplyDrive(this.DrvTree) ||
						(this.DrvData.NeedDCLinkSettings && (this.DrvData == drv)))
					{
						await this.RefreshView();
					}
				}
			});

		}
		/// <summary>
		/// Only connectivity changes of this page's own drive reference, tree node or drive data
		/// trigger a refresh.
		/// </summary>
		private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
		{
			DispatchIfNecessary(async () =>
			{
				if (sender == this.DrvRef || sender == this.DrvTree || sender == DrvData)
				{
					await this.RefreshView();
				}
			});

		}

		/// <summary>
		/// Bound views learn of changes only through the explicit notification at the end of
		/// RefreshLoadUI.
		/// </summary>
		public bool IsLoadAvailable
		{
			get
			{
				return (this.curLoad != null);
			}
		}

		/// <summary>
		/// Gets or sets a value indicate if position resolution is rotary.
		/// </summary>
		public bool IsDrvPosRevRotary { get; set; }

		/// <summary>
		/// Gets a value indicating if the position resolution is availible.
		/// </summary>
		public bool IsPosResolutionAvailible
		{
			get
			{
				return (this.SupportedPosResolutionsDic != null && this.SupportedPosResolutionsDic.Count > 0);
			}
		}

		/// <summary>
		/// Starts true (fixed list) and is switched only for the EL74xx commutation types checked
		/// in RefreshDrivePositionResolutionView.
		/// </summary>
		public bool IsFixedPosResolutionList
		{
			get
			{
				return this.isFixedPosResolutionList;
			}
			set
			{
				SetProperty(ref this.isFixedPosResolutionList, value);
			}
		}

		/// <summary>
		/// Gets or sets the direct resolution value in [inc / motor revolution]
		/// </summary>
		private int? nDirectPosResolution;
		public int? DirectPosResolution
		{
			get
			{
				return this.nDirectPosResolution;
			}
			set
			{
				SetProperty(ref this.nDirectPosResolution, value);
			}
		}

		private ICommand setDirectPosResolutionCommand;
		/// <summary>
		/// Gets the command to setting position resolution.
		/// </summary>
		public ICommand SetDirectPosResolutionCommand
		{
			get
			{
				if (this.setDirectPosResolutionCommand == null)
				{
					this.setDirectPosResolutionCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await this.SetDirectPosResolution());
				}

				return this.setDirectPosResolutionCommand;
			}
		}

		/// <summary>
		/// Reads the resolution as numerator and denominator but returns only the numerator,
		/// truncated to int; e.g. 1048576.0 gives 1048576. Null when TcLogic is missing or the read
		/// fails.
		/// </summary>
		private int? GetDirectPosResolution()
		{
			double dblNumerator = 0.0;
			double dblDenominator = 1.0;
			if (this.TcLogic != null && this.TcLogic.GetPositionResolutionNumDenom(this.DrvChannel, ref dblNumerator, ref dblDenominator))
			{
				return (int)dblNumerator;
			}

			return null;
		}

		/// <summary>
		/// Writes the typed resolution. On failure it shows the error, if one is available, and
		/// reloads the drive's value so the text box does not keep the rejected number. NC list and
		/// modulo are refreshed in every case, because both depend on the resolution.
		/// </summary>
		private async Task SetDirectPosResolution()
		{
			if (this.TcLogic != null && nDirectPosResolution != null)
			{
				var result = this.TcLogic.TrySetPositionResolution(this.DrvChannel, (double)this.nDirectPosResolution);
				if (result == null || !result.IsValid)
				{
					if (result == null || !result.IsValid)
					{
						if (result != null)
						{
							MessageBox.Show(
								Application.Current.MainWindow,
								result.ErrMessage, this.Name,
								MessageBoxButton.OK,
								MessageBoxImage.Error);
						}
						this.nDirectPosResolution = this.GetDirectPosResolution();
						this.RaisePropertyChanged("DirectPosResolution");
                    }
                }
			}

            await this.RefreshNCView();

            //Once the motor resolution changes, the Modulo watchwindow shuold refresh.
            if (this.DriveModulo != null)
			{
				await this.DriveModulo.RefreshView(TcDMRefreshMode.Normal);
			}
		}

        #endregion

        #region Speed & Position Resolution

        /// <summary>
        /// Gets the posible speed resolutions in [inc / motor revolution].
        /// </summary>
        public Dictionary<double, string> SupportedPosResolutionsDic { get; private set; }

		/// <summary>
		/// Gets setting the selected speed resolution in [inc / motor revolution].
		/// </summary>
		private double? selPosResolution;

		/// <summary>
		/// Holds the value before the last setter call, so SetSelectedPosResolution can restore it
		/// when TcLogic rejects the new one.
		/// </summary>
		private double? ori_selPosResolution;
		public double? SelectedPosResolution
		{
			get
			{
				return this.selPosResolution;
			}
			set
			{
				ori_selPosResolution = this.selPosResolution;
				SetProperty(ref this.selPosResolution, value);
			}
		}

		/// <summary>
		/// Falls back to the current field value when TcLogic is missing or the read fails, so a
		/// failed read keeps the last selection.
		/// </summary>
		private double? GetSelectedPosResolution()
		{
			if (this.TcLogic != null)
			{
				double dblNumerator = 0.0;
				double dblDenominator = 1.0;
				if (this.TcLogic.GetPositionResolutionNumDenom(this.DrvChannel, ref dblNumerator, ref dblDenominator))
				{
					this.selPosResolution = dblNumerator;
				}
			}

			return this.selPosResolution;
		}

		private ICommand setSelectedPosResolutionCommand;

		/// <summary>
		/// Gets the command of setting the selected position resolution.
		/// </summary>
		public ICommand SetSelectedPosResolutionCommand
		{
			get
			{
				if (this.setSelectedPosResolutionCommand == null)
				{
					this.setSelectedPosResolutionCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await this.SetSelectedPosResolution());
				}

				return this.setSelectedPosResolutionCommand;
			}
		}

		/// <summary>
		/// Applies the value the setter just stored. On rejection it restores the previous value,
		/// and it raises SelectedPosResolution so the list shows the value in force. Extra infos,
		/// NC list and modulo are then recomputed. All exceptions are swallowed.
		/// </summary>
		private async Task SetSelectedPosResolution()
		{
			try
			{
				if (this.TcLogic != null && this.selPosResolution.HasValue)
				{
					var result = this.TcLogic.TrySetPositionResolution(this.DrvChannel, this.selPosResolution.Value);
					if (result == null || !result.IsValid)
					{
						if (result != null)
						{
							MessageBox.Show(
								Application.Current.MainWindow,
								result.ErrMessage, this.Name,
								MessageBoxButton.OK,
								MessageBoxImage.Error);
						}
						this.selPosResolution = this.ori_selPosResolution;
                    }
				}

                this.RaisePropertyChanged("SelectedPosResolution");

                this.RefreshExtraInfos();

                await this.RefreshNCView();

				//Once the motor resolution changes, the Modulo watchwindow shuold refresh.
				if (this.DriveModulo != null)
				{
					await this.DriveModulo.RefreshView(TcDMRefreshMode.Normal);
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Gets extra text about for gear ratio.
		/// </summary>
		public string DrvPosResoGearPartText
		{
			get
			{
				// Shown only when modulo storage is enabled and both gear sides are at least 1.
				if (this.DrvChannel != null && this.DrvChannel.Modulo != null && (this.DrvChannel.Modulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled) &&
					this.curLoad != null && this.curLoad.GearRatioLoadSide >= 1 && this.curLoad.GearRatioMotorSide >= 1)
				{
					// Example: load side 3 and motor side 1 give "× (3 : 1)"; equal sides give
					// null because the ratio is 1:1.
					if (this.curLoad.GearRatioLoadSide != this.curLoad.GearRatioMotorSide)
						return string.Format("×" + " ({0} : {1})", this.curLoad.GearRatioLoadSide, this.curLoad.GearRatioMotorSide);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets caption of Position Resolution Rotation
		/// </summary>
		public string PosResolutionCaption
		{
			get
			{
				if (this.IsDrvPosRevRotary)
				{
					return Strings.Drive_rotational_position_reso;
				}
				else
				{
					return Strings.Drive_linear_position_resolution;
				}
			}
		}

		/// <summary>
		/// Gets text of position resolution unit.
		/// </summary>
		public string PosResolutionUnit
		{
			get
			{
				if (this.DrvData == null)
				{
					return string.Empty;
				}

				// The unit text comes from DriveLogic, for rotary or linear as IsDrvPosRevRotary
				// says, so it must be raised after that flag changes.
				return string.Format("Inc / {0}", DriveLogic.GetDrivePositionUnitText(this.DrvData, this.IsDrvPosRevRotary));
			}
		}

		#endregion Speed & Position Resolution

		#region For 71xx(55xx), 7501

		/// <summary>
		/// Gets the ParaViewModelEx of Speed Range.
		/// </summary>
		public ParaViewModelEx Speedrange
		{
			get;
			private set;
		}

		/// <summary>
		/// Adds a speed range editor only for drives matching the ELJP70xx pattern, passing the
		/// channel id when the tree node is a channel. Init calls this right after base.Init; other
		/// drives get no editor and no property-change subscription.
		/// </summary>
		private void InitEditors()
		{
			// Speed Range
			IsSpeedRangeSupported = Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP70xx);
			if (IsSpeedRangeSupported)
			{
				int? nChn = null;
				if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
				{
					nChn = (this.DrvTree as DMInverterChannelType).ChnId;
				}

				var paraEx = new ParaViewModelEx(DriveManagerParaNames.Stepper_Speedrange, nChn)
				{
					DisplayName = Strings.Speed_range,
					Alignment = Orientation.Horizontal
				};

				Speedrange = paraEx;

				this.paraViewExColl.AddParaViewModelEx(paraEx);

				this.paraViewExColl.Init(this);
                this.paraViewExColl.ParaExViewModelPropertyChanged += this.ParaViewExColl_ParaExViewModelPropertyChanged;
            } 
        }

        /// <summary>
        /// Only a new SetValue on the speed range editor changes NC values, so only that property
        /// rebuilds the NC list.
        /// </summary>
        private async void ParaViewExColl_ParaExViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ParaViewModelEx)
			{
				if (e.PropertyName == "SetValue" && sender == this.Speedrange)
				{
                    await this.RefreshNCView();
				}
			}
		}

		private bool isSpeedRangeSupported;
		public bool IsSpeedRangeSupported
		{
			get
			{
				return this.isSpeedRangeSupported;
			}
			set
			{
				SetProperty(ref this.isSpeedRangeSupported, value);
			}
		}

		private bool isNcEncDirInverted;
		/// <summary>
		/// Gets and sets a value indicates if the direction of NC encoder is inverted or not.
		/// </summary>
		public bool IsNcEncDirectionInverted
		{
			get { return this.isNcEncDirInverted; }
			set { SetProperty(ref this.isNcEncDirInverted, value); }
		}

		private bool isNcEncDirectionInvertable;
		/// <summary>
		/// Gets and sets a value indicates if direction of NC encoder should ne set.
		/// </summary>
		public bool IsNcEncDirectionInvertable
		{
			get { return this.isNcEncDirectionInvertable; }
			set { SetProperty(ref this.isNcEncDirectionInvertable, value); }
		}

		/// <summary>
		/// Reads the saved (Old) value of an NC direction item. A bool item is used as is. An enum
		/// item counts as inverted for any value other than 1 (normal). A missing wrapper, a
		/// missing item or a null value all give false.
		/// </summary>
		private bool GetIsNcXXInverted(string ncWrapperItemName)
		{
			if (this.NCWrapper != null)
			{
				var item = this.NCWrapper.Items.FirstOrDefault(p => p.Path == ncWrapperItemName);
				if (item != null)
				{
					if (item is NcAxisDefWrapperBoolParaItem)
					{
						var boolItem = (NcAxisDefWrapperBoolParaItem)item;
						if (boolItem.OldValue == null)
						{
							return false;
						}

						return boolItem.OldValue.Value;
					}
					else if (item is NcAxisDefWrapperEnumParaItem)
					{
						var enumItem = (NcAxisDefWrapperEnumParaItem)item;
						if (enumItem.OldValue == null)
						{
							return false;
						}

						const uint NORMAL_DIRECIOTN = 1;
						return (enumItem.OldValue.Value.EnumValue != NORMAL_DIRECIOTN);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Writes the online value of an NC direction item: the flag for bool items, 2 or 1 for
		/// enum items. It then saves at once through SaveNcSettings for just that item. When
		/// nothing was saved, the NC list is refreshed here so it shows the pending change.
		/// Exceptions are swallowed.
		/// </summary>
		private async Task SetIsNcXXInverted(string ncWrapperItemName, bool isInverted)
		{
			try
			{
				if (this.NCWrapper != null)
				{
					var item = this.NCWrapper.Items.FirstOrDefault(p => p.Path == ncWrapperItemName);
					if (item != null)
					{
						bool bModified = false;

						if (item is NcAxisDefWrapperBoolParaItem)
						{
							this.NCWrapper.SetParameter(ncWrapperItemName, NcAxisDefWrapper.NCWhichValue.OnlineValue, isInverted);
							bModified = true;
						}
						else if (item is NcAxisDefWrapperEnumParaItem)
						{
							const uint NORMAL_DIRECIOTN = 1;
							const uint REVERSED_DIRECIOTN = 2;
							this.NCWrapper.SetParameter(ncWrapperItemName, NcAxisDefWrapper.NCWhichValue.OnlineValue, isInverted ? REVERSED_DIRECIOTN : NORMAL_DIRECIOTN);
							bModified = true;
						}

						if (bModified)
						{
							// Save NC configuration immediately
							var bDownloaded = await this.SaveNcSettings(ncWrapperItemName);

							// If not downloaded, RefreshView now
							if (!bDownloaded)
							{
								await RefreshNCView();
							}
						}
					}
				}
			}
			catch
			{ }
		}

		private ICommand setIsNcEncDirectionInvertedCommand;
		public ICommand SetIsNcEncDirectionInvertedCommand
		{
			get
			{
				if (this.setIsNcEncDirectionInvertedCommand == null)
				{
					// Passes the backing field, so the toggle's binding must have updated
					// IsNcEncDirectionInverted before the command runs.
					this.setIsNcEncDirectionInvertedCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await this.SetIsNcXXInverted(NcAxisDefWrapper.Encoder_EncParam_Inverse, this.isNcEncDirInverted));
				}

				return this.setIsNcEncDirectionInvertedCommand;
			}
		}

		private bool isNcDrvPolarityInverted;
		/// <summary>
		/// Gets and sets a value indicates if the moto drection of NC encoder is inverted or not.
		/// </summary>
		public bool IsNcDrvMotorPolarityInverted
		{
			get { return this.isNcDrvPolarityInverted; }
			set { SetProperty(ref this.isNcDrvPolarityInverted, value); }
		}

		private bool isNcDrvMotorPolarityInvertable;
		/// <summary>
		/// Gets and sets a value indicates if polarity of NC drive should ne set.
		/// </summary>
		public bool IsNcDrvMotorPolarityInvertable
		{
			get { return this.isNcDrvMotorPolarityInvertable; }
			set { SetProperty(ref this.isNcDrvMotorPolarityInvertable, value); }
		}

		private ICommand setIsNcDrvMotorPolarityInvertedCommand;
		public ICommand SetIsNcDrvMotorPolarityInvertedCommand
		{
			get
			{
				if (this.setIsNcDrvMotorPolarityInvertedCommand == null)
				{
					this.setIsNcDrvMotorPolarityInvertedCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async (p) => await this.SetIsNcXXInverted(NcAxisDefWrapper.Drive_DrvParam_Inverse, this.isNcDrvPolarityInverted));
				}

				return this.setIsNcDrvMotorPolarityInvertedCommand;
			}
		}

		#endregion For 71xx(55xx), 7501

		#region for NC

		/// <summary>
		/// Asked of TcLogic on every access with the current channel and block, so each use may get
		/// a fresh lookup; null without TcLogic.
		/// </summary>
		private NcAxisDefWrapper NCWrapper
		{
			get
			{
				if (this.TcLogic != null)
				{
					return this.TcLogic.GetNcAxisDefWrapper(this.DrvChannel, nWorkBlock);
				}

				return null;
			}
		}

        private bool GetIsNcAvailable()
		{
			return NCWrapper != null;
        }

		private bool isNcAvailable;
		public bool IsNcAvailable
		{
			get
			{
				return this.isNcAvailable;
			}
			set
			{
				SetProperty(ref this.isNcAvailable, value);
			}
		}

		/// <summary>
		/// Resolution first so RefreshExtraInfos and the NC calculation see the current
		/// selPosResolution. NC availability is set on both this page and the feed-constant page
		/// before the NC list is rebuilt. Exceptions are swallowed.
		/// </summary>
		public async Task RefreshNCRlatedView()
		{
			try
			{
				// page IDV_Inverter_NC_Scaling
				RefreshDrivePositionResolutionView();// KeySet: DriveLogic.IsDrivePositionResolutionRotary
				RefreshExtraInfos();

				// page IDV_Inverter_NC_with_2_Encoders
				this.NcFeedconstantVM.IsNcAvailable = IsNcAvailable = GetIsNcAvailable();

                await RefreshNCView();

				// page DV_Inverter_PP_DirectMode_HEIDENHAIN
				if (this.DriveModulo != null)
				{
					await this.DriveModulo.RefreshView(TcDMRefreshMode.Normal);
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Rebuilds the NC parameter list from the wrapper and recomputes the direction flags, the
		/// changed-parameter info and the motor speed texts. It needs both DrvLogic and TcLogic and
		/// does nothing otherwise.
		/// </summary>
		private async Task RefreshNCView()
		{
			if (this.DrvLogic != null && this.TcLogic != null)
			{
				TreeItem resultNcPara = null;
				NcAxisDefWrapper resultNcWrapper = null;

				List<NCParaItemViewModel> ncParaItemVMs = new List<NCParaItemViewModel>();

				if (this.NCWrapper != null)
				{
					// MotorVstar tool calc start -->
					(resultNcWrapper, resultNcPara) = this.TcLogic.UpdateNcAxisDefWrapperConfig(this.DrvTree, nWorkBlock, this.DrvLogic.GetEffectiveUmainForMotorControl(this.DrvTree), true, 1.0); // MotorVstar tool calc			
					//end <--                   

					foreach (INcAxisDefWrapperParaItemGeneric item in NCWrapper.Items)
					{
						if (item.IsUIVisible)
						{
							NCParaItemViewModel itemvm = new NCParaItemViewModel(this.NCWrapper, item);
							ncParaItemVMs.Add(itemvm);
						}
					}

					// NC encoder direction
					this.IsNcEncDirectionInvertable = this.NCWrapper.Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.Encoder_EncParam_Inverse) != null;
					if (this.isNcEncDirectionInvertable)
					{
						this.IsNcEncDirectionInverted = this.GetIsNcXXInverted(NcAxisDefWrapper.Encoder_EncParam_Inverse);
					}

					// NC drive direction
					this.IsNcDrvMotorPolarityInvertable = this.NCWrapper.Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.Drive_DrvParam_Inverse) != null;
					if (this.IsNcDrvMotorPolarityInvertable)
					{
						this.IsNcDrvMotorPolarityInverted = this.GetIsNcXXInverted(NcAxisDefWrapper.Drive_DrvParam_Inverse);
					}
				}

				// Runs before the bound collection is replaced, so the old rows are compared with
				// the new ones to list changed names.
				this.UpateNCInfo(ncParaItemVMs);

				foreach (NCParaItemViewModel itemvm in NCParaItemVMs)
				{
					// Old rows are detached before removal so they no longer update NCInfo.
					itemvm.IsParaItemSelectedChanged -= this.itemvm_IsParaItemSelectedChanged;
				}

				this.NCParaItemVMs.Clear();
				foreach (NCParaItemViewModel item in ncParaItemVMs)
				{
					this.NCParaItemVMs.Add(item);
					item.IsParaItemSelectedChanged += this.itemvm_IsParaItemSelectedChanged;
				}

				// MotorVstar tool calc start -->
				if (resultNcWrapper != null && resultNcPara != null)
				{
					// The rows already exist at this point, so each one is told to re-read its
					// values after the online update.
					await this.TcLogic.UpdateNcAxisDefWrapperOnlineValue(resultNcWrapper, resultNcPara);
					foreach (NCParaItemViewModel itemvm in NCParaItemVMs)
					{
						itemvm.RefreshView();
					}
				}
				//end <--				

				// Motor Vstar
				string powerInfo = GetPowerSupplyText();
				// Double.Epsilon makes zero or negative maxima count as "no value", leaving the
				// text empty. Numbers use the invariant culture.
				this.MotorMaxSpeedForNc = (NCWrapper != null && NCWrapper.MotorVmaxForNc > Double.Epsilon) ?
					string.Format(Strings.Motor_maximal_speed_for_NC_2_0_1, NCWrapper.MotorVmaxForNc.ToString(System.Globalization.CultureInfo.InvariantCulture), NCWrapper.MotorVeloUnit, powerInfo) :
					string.Empty;

				//Show warning text only when a motor is configured. Use the rated speed as a hint for who wants to configure a system without any drives (e.g. V_max_mot_sys = c * 662.5 rev/s)
				if (this.DrvChannel != null && this.DrvChannel.Block != null && this.DrvChannel.Block.Count > 0 &&
					this.DrvChannel.Block[0].Motor != null && this.DrvChannel.Block[0].Motor.DatabaseType != null)
				{
					this.MotorMaxSpeedForNcWarning =
						(this.NCWrapper != null && this.NCWrapper.MotorVThermalMaxForNc != null) ?
						 string.Empty :
						 string.Format(Strings.Nominal_speed_can_not_be_reach, powerInfo);
				}
				else
				{
					this.MotorMaxSpeedForNcWarning = string.Empty;
				}
			}
		}

		/// <summary>
		/// Recomputes NCInfo when a row's selection changes.
		/// </summary>
		private void itemvm_IsParaItemSelectedChanged(object sender, EventArgs e)
		{
			if (sender is NCParaItemViewModel)
			{
				this.UpateNCInfo(this.NCParaItemVMs.ToList());
			}
		}

		/// <summary>
		/// For each current row, finds a row with the same Name in itemvmlist and lists the name
		/// once for a differing unit and once for a differing value, so it can appear twice. Called
		/// with NCParaItemVMs itself, each row matches itself when names are unique and no names
		/// are listed. NCInfo is empty unless the wrapper has changed items.
		/// </summary>
		private void UpateNCInfo(List<NCParaItemViewModel> itemvmlist)
		{
			StringBuilder sbParaItemChanged = new StringBuilder();
			if (this.NCParaItemVMs != null)
			{
				foreach (NCParaItemViewModel curitemvm in this.NCParaItemVMs)
				{
					NCParaItemViewModel itemvm = itemvmlist.FirstOrDefault(p => p.Name == curitemvm.Name);

					if (itemvm != null)
					{
						if (itemvm.NewUnit != curitemvm.NewUnit)
							sbParaItemChanged.AppendLine(itemvm.Name);
						if (itemvm.NewValue != curitemvm.NewValue)
							sbParaItemChanged.AppendLine(itemvm.Name);
					}
				}
			}

			StringBuilder sbNcInfo = new StringBuilder();
			if (sbParaItemChanged.Length > 0)
			{
				sbNcInfo.AppendLine(Strings.The_following_NC_parameter_mod);
				sbNcInfo.AppendLine(sbParaItemChanged.ToString());
			}

			sbNcInfo.AppendLine(Strings.Click_Save_NC_parameters_to_ap);

			this.NCInfo = (this.NCWrapper != null && this.NCWrapper.IsAnyItemChanged) ? sbNcInfo.ToString() : string.Empty;
		}

		public ObservableCollection<NCParaItemViewModel> NCParaItemVMs { get; private set; }

		public ICommand SelectAllNcParaItemsCommand { get; set; }

		/// <summary>
		/// Handlers are detached first so setting IsSelected does not recompute NCInfo once per
		/// row; RefreshNCView then rebuilds the rows and attaches handlers to the new ones.
		/// </summary>
		private async Task SelectAllNcParaItems(bool bSelect)
		{
			foreach (NCParaItemViewModel itemvm in NCParaItemVMs)
			{
				itemvm.IsParaItemSelectedChanged -= this.itemvm_IsParaItemSelectedChanged;
				itemvm.IsSelected = bSelect;
			}
			await RefreshNCView();
		}
		#endregion for NC

		#region Vstar
		private string motorVmaxForNc;
		public string MotorMaxSpeedForNc
		{
			get { return this.motorVmaxForNc; }
			set { SetProperty(ref this.motorVmaxForNc, value); }
		}

		private string motorVmaxForNcWarning;
		public string MotorMaxSpeedForNcWarning
		{
			get { return this.motorVmaxForNcWarning; }
			set
			{
				if (SetProperty(ref this.motorVmaxForNcWarning, value))
				{
					RaisePropertyChanged("IsMotorMaxSpeedForNcWarningVisible");
				}
			}
		}

		public bool IsMotorMaxSpeedForNcWarningVisible
		{
			get { return !string.IsNullOrEmpty(this.MotorMaxSpeedForNcWarning); }
		}

		/// <summary>
		/// Builds the supply text used in the speed messages. Example: 400 with PHASE_3_AC gives
		/// "400 V AC"; PHASE_1_DC gives "… V DC"; other types leave "400 V " without a suffix.
		/// Without a supply drive, a drive needing DC-link settings gives its maximum allowed main
		/// voltage, e.g. "48 V DC". Otherwise null.
		/// </summary>
		private string GetPowerSupplyText()
		{
			var psu = this.DrvLogic.GetPowerSupplyDrive(this.DrvTree);

			if (psu != null && psu.Infeed != null && psu.Infeed.PowerSupplyMains != null)
			{
				StringBuilder psinfo = new StringBuilder();
				psinfo.Append(psu.Infeed.PowerSupplyMains.MainVoltage.ToString(System.Globalization.CultureInfo.InvariantCulture));
				psinfo.Append(" V ");
				if (psu.Infeed.PowerSupplyMains.PowerSupplyType == MainSupplyType.PHASE_1_AC || psu.Infeed.PowerSupplyMains.PowerSupplyType == MainSupplyType.PHASE_3_AC)
				{
					psinfo.Append("AC");
				}
				else if (psu.Infeed.PowerSupplyMains.PowerSupplyType == MainSupplyType.PHASE_1_DC)
				{
					psinfo.Append("DC");
				}

				return psinfo.ToString();
			}
			else if (this.DrvData.NeedDCLinkSettings)
			{
				StringBuilder psinfo = new StringBuilder();
				psinfo.Append(this.DrvData.Inverter.Device.MaxAllowedMainVoltage.ToString(System.Globalization.CultureInfo.InvariantCulture));
				psinfo.Append(" V DC");
				return psinfo.ToString();
			}

			return null;
		}
		#endregion Vstar
	}
}
