/*
 * Drives the feed constant page of a load block: editors for the feed constant, both gear ratio
 * sides and the maximum move distance, plus the move style radio buttons and derived summary
 * texts. InitResetEditors binds the view model to a channel and load and must run before the other
 * members have data to show. Every editor is created by NewEditor and shares the
 * SetFeedconstantRelated and GetFeedconstantRelated callbacks, which pick the load property by the
 * editor's Name. A change of value or display unit updates the load, marks the drive dirty and
 * asks the parent view to refresh its NC view. A change of value also runs the axis main helper
 * and refreshes the Feedback2 page.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
   public class NCFeedconstantViewModel : ObservableObject
	{
		#region Fields
		DMBaseViewModel parentVM = null;
		TwinCATLogic localTcLogic = null;
		TcDMDrive drvData = null;
		DMInverterChannelType drvChannel = null;
		InverterChannelTypeBlockLoad curLoad = null;
		/// <summary>
		/// Drive position unit text appended after the feed constant; set in InitResetEditors from
		/// the drive and whether the motor is rotary.
		/// </summary>
		string drvUnitText = string.Empty;

		ObservableCollection<DMComplexEditorViewModel> dmComplexEditors;
		#endregion

		#region Constructors
		/// <summary>
		/// Without a parent, RefreshNcInfo and the Feedback2 page refresh do nothing.
		/// </summary>
		public NCFeedconstantViewModel()
		{

		}

		public NCFeedconstantViewModel(DMBaseViewModel parentVM)
		{
			this.parentVM = parentVM;
		}

		#endregion

		#region Properties

		public ObservableCollection<DMComplexEditorViewModel> DMComplexEditors
		{
			get
			{
				if (dmComplexEditors == null)
				{
					dmComplexEditors = new ObservableCollection<DMComplexEditorViewModel>();
				}
				return dmComplexEditors;
			}
		}

		/// <summary>
		/// Re-syncs unit lists and move style from the load, then re-reads every editor value and
		/// re-raises its unit and info notifications so bindings pick up changes made elsewhere.
		/// </summary>
		public async Task RefreshView()
		{
			if (this.curLoad != null)
			{
				this.FeedconstantMDEditor.SetDisplayUnits(this.curLoad.FeedConstantUnits);
				this.FeedconstantMDEditor.CurrentDisplayUnit = this.curLoad.FeedConstantUnit; // Must after SetDisplayUnits. It has inner reentrancy logic.

				//	Max travel distance
				if (MaxMoveDistanceEditor != null)
					MaxMoveDistanceEditor.CurrentDisplayUnit = curLoad.FeedConstantUnit;

				RefreshMoveStyleUI(curLoad.MoveStyle);
			}

			// 20221108 need to refresh all editors if page change switched
			foreach (var editor in DMComplexEditors)
            {
				await editor.RefreshDisplayValue();
				editor.RaisePropertyChanged(nameof(editor.DisplayUnits));
				editor.RaisePropertyChanged(nameof(editor.CurrentDisplayUnit));
				editor.RaisePropertyChanged(nameof(editor.EditorInfo));
			}

			this.RaisePropertyChanged(nameof(this.IsOnlyLinearMoveAllowed));
			this.RaisePropertyChanged(nameof(this.FeedconstantMotorText));
		}

		public DMComplexEditorViewModel FeedconstantMDEditor { get; private set; }
		public DMComplexEditorViewModel GearRatioLoadSideEditor { get; private set; }
		public DMComplexEditorViewModel GearRatioMotorSideEditor { get; private set; }

		public DMComplexEditorViewModel MaxMoveDistanceEditor { get; private set; }

		/// <summary>
		/// Text shown after the feed constant editor. A rotary motor gets the feed constant
		/// converted to the motor side. A linear motor gets only the drive unit, or nothing when
		/// the feed constant is fixed to a unit.
		/// </summary>
		public string FeedconstantMotorText
		{
			get
			{
				if (this.curLoad != null)
				{
					var belSI = curLoad.FeedConstant;
					if (curLoad.GearRatioLoadSide > 0 && curLoad.GearRatioMotorSide > 0)
					{
						// The load/motor ratio is applied only when both sides are positive: a
						// feed constant of 5 with a 3:1 ratio shows " = 15 <unit> / <drive unit>".
						belSI = (curLoad.FeedConstant * curLoad.GearRatioLoadSide / curLoad.GearRatioMotorSide);
					}
					string beldisp = belSI.ToString(localTcLogic.CurrentCulture);

					if (this.curLoad.IsMotorRotary == false)
					{
						if (this.curLoad.IsFeedConstantFixToUnit == true)
						{
							return string.Empty;
						}
						else
						{
							return string.Format(" / {0}", this.drvUnitText);
						}
					}
					else
					{
						return string.Format(" = {0} {1} / {2}", beldisp, curLoad.FeedConstantUnit, this.drvUnitText);
					}
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Stores the channel and load, then rebuilds the editors in display order: feed constant,
		/// load side, motor side and maximum move distance. With a null logic or load only the
		/// fields are stored.
		/// </summary>
		public void InitResetEditors(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, InverterChannelTypeBlockLoad load)
		{
			this.localTcLogic = tcLogic;
			this.curLoad = load;
			this.drvChannel = drvChannel;
			this.drvData = drvChannel.GetRootDMDrive();

			try
			{
				if (tcLogic != null && this.curLoad != null)
				{
					this.drvUnitText = DriveLogic.GetDrivePositionUnitText(drvData, this.curLoad.IsMotorRotary);

					this.RaisePropertyChanged(nameof(IsGearRatioSupported));
					this.RaisePropertyChanged(nameof(IsOnlyLinearMoveAllowed));

					RefreshMoveStyleUI(curLoad.MoveStyle);

					if (FeedconstantMDEditor != null)
					{
						// Detaches the handler from the previous feed constant editor so the
						// discarded instance no longer pushes unit changes into the load.
						FeedconstantMDEditor.PropertyChanged -= FeedconstantEditor_PropertyChanged;
					}

					DMComplexEditors.Clear();

					ParameterDefinition paraDef = this.curLoad.GetParameterDefinition("FeedConstant");
					if (paraDef != null)
					{
						DMComplexEditors.Add(FeedconstantMDEditor = NewEditor(paraDef.propertyName));
						// A fixed feed constant is shown read-only.
						FeedconstantMDEditor.IsEditorable = (this.curLoad.IsFeedConstantFixed == false);
						if (curLoad.IsFeedConstantFixToUnit)
						{
							// Hide Numerical input and just show "Unit(s) per {unit}"
							FeedconstantMDEditor.IsEditorVisible = false;
							// The custom caption replaces the default "Feed constant =" text from
							// FeedConstantCaption; null restores the default.
							feedconstantCaption = Strings.Scaling_unit;
						}
						else
						{
							feedconstantCaption = null;
						}

                        // 20221208 refresh caption here
						RaisePropertyChanged(nameof(FeedConstantCaption));

						this.FeedconstantMDEditor.SetDisplayUnits(this.curLoad.FeedConstantUnits);

						this.FeedconstantMDEditor.CurrentDisplayUnit = this.curLoad.FeedConstantUnit; // Must after SetDisplayUnits. It has inner reentrancy logic.

						this.FeedconstantMDEditor.PropertyChanged += FeedconstantEditor_PropertyChanged;
						RaisePropertyChanged(nameof(FeedconstantMDEditor));
					}

					paraDef = this.curLoad.GetParameterDefinition(DriveManagerParaNames.GearRatioLoadSide);
					if (paraDef != null)
					{
						DMComplexEditors.Add(GearRatioLoadSideEditor = NewEditor(paraDef.propertyName));
						GearRatioLoadSideEditor.ColUnitWidth = 0;
						GearRatioLoadSideEditor.DisplayValueAlignment = TextAlignment.Center;
						RaisePropertyChanged(nameof(GearRatioLoadSideEditor));
					}

					paraDef = this.curLoad.GetParameterDefinition(DriveManagerParaNames.GearRatioMotorSide);
					if (paraDef != null)
					{
						DMComplexEditors.Add(GearRatioMotorSideEditor = NewEditor(paraDef.propertyName));
						GearRatioMotorSideEditor.ColUnitWidth = 0;
						GearRatioMotorSideEditor.DisplayValueAlignment = TextAlignment.Center;
						RaisePropertyChanged(nameof(GearRatioMotorSideEditor));
					}

					paraDef = this.curLoad.GetParameterDefinition("MaxMoveDistance");
					if (paraDef != null)
					{
						DMComplexEditors.Add(MaxMoveDistanceEditor = NewEditor(paraDef.propertyName));
						MaxMoveDistanceEditor.CurrentDisplayUnit = this.curLoad.FeedConstantUnit;
						// Unlike the gear ratio editors, the distance editor keeps a 50-wide unit
						// column because it always shows the feed constant unit.
						MaxMoveDistanceEditor.ColUnitWidth = 50d;
						RaisePropertyChanged(nameof(MaxMoveDistanceEditor));
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Every editor shares the same callbacks, so the editor's Name decides which load property
		/// is read or written.
		/// </summary>
		private DMComplexEditorViewModel NewEditor(string name)
		{
			return new DMComplexEditorViewModel()
			{
				Name = name,
				SetSIValueCallBack = SetFeedconstantRelated,
				GetSIValueCallBack = GetFeedconstantRelated,
				ColDescriptionWidth = 0d              // label name is not needed, the property caption is notable enough
			};
		}

		/// <summary>
		/// Writes the edited value into the load property matching the editor name and returns
		/// whether it was accepted. False is returned when there is no logic or load, or when an
		/// exception is thrown.
		/// </summary>
		private async Task<bool> SetFeedconstantRelated(DMComplexEditorViewModel editor, double dSetVal)
		{
			bool ret = false;
			try
			{
				if (localTcLogic != null && curLoad != null)
				{
					if (editor.Name == "MaxMoveDistance")
					{
						// A distance of zero or less is rejected and the load keeps its previous
						// value.
						ret = dSetVal > 0;
						if (ret)
						{
							this.curLoad.MaxMoveDistance = dSetVal;
						}
					}
					else
					{
						if (editor.Name == "FeedConstant")
						{
							this.curLoad.FeedConstant = dSetVal;
						}
						else if (editor.Name == DriveManagerParaNames.GearRatioLoadSide)
						{
							// Gear ratios are stored as int, so a fractional input is truncated,
							// e.g. 2.9 becomes 2.
							this.curLoad.GearRatioLoadSide = (int)dSetVal;
						}
						else if (editor.Name == DriveManagerParaNames.GearRatioMotorSide)
						{
							this.curLoad.GearRatioMotorSide = (int)dSetVal;
						}
						ret = true;

						// The block id is taken from the parent block, or 0 when the load's parent
						// is no block.
						int blockNum = ((this.curLoad.Parent is DMInverterChannelTypeBlock) ? ((DMInverterChannelTypeBlock)this.curLoad.Parent).Id : 0);

						AxisMainBuilderHelper.ShowAxisMainResultOutputAndConfigAxisMain(this.localTcLogic, this.drvChannel, blockNum, AxisMainBuilderCause.PositionResolution_Changed, editor.Name);

						// The Feedback2 settings page also depends on these values, so it is
						// refreshed through the parent BasicSettingsViewModel when one is found.
						DMBaseViewModel dmFeedbackVm = parentVM != null ? parentVM.LookupTargetParentVM(typeof(BasicSettingsViewModel)) : null;
						if (dmFeedbackVm != null)
						{
							BasicSettingBaseViewModel blockBSVM = ((BasicSettingsViewModel)dmFeedbackVm).BasicSettingPageViewModels.FirstOrDefault(p => p is Feedback2SettingViewModel);
							if (blockBSVM != null)
							{
								await blockBSVM.RefreshView(TcDMRefreshMode.Normal);
							}
						}
					}
					// Only an accepted change marks the drive dirty and refreshes the NC view.
					if (ret == true)
					{
						this.drvData.SetDirty();
						this.RefreshNcInfo();

						this.RaisePropertyChanged(nameof(FeedconstantMotorText));   // a manual refresh for its own value since motor text depends on feedconstant
					}
				}
			}
			catch (Exception)
			{
				// Do nothing here
			}
			return ret;
		}

		/// <summary>
		/// Reads the load property matching the editor name. Null is returned for an unknown name,
		/// a missing logic or load, or a maximum move distance that is not positive.
		/// </summary>
		private async Task<double?> GetFeedconstantRelated(DMComplexEditorViewModel editor)
		{
			if (localTcLogic != null && curLoad != null)
			{
				if (editor.Name == "FeedConstant")
				{
					return curLoad.FeedConstant;
				}
				else if (editor.Name == DriveManagerParaNames.GearRatioLoadSide)
				{
					return ((double)curLoad.GearRatioLoadSide);
				}
				else if (editor.Name == DriveManagerParaNames.GearRatioMotorSide)
				{
					return ((double)curLoad.GearRatioMotorSide);
				}
				else if (editor.Name == "MaxMoveDistance")
				{
					if (curLoad.MaxMoveDistance > 0)
						return curLoad.MaxMoveDistance;
				}
			}
			return await Task.FromResult<double?>(null);
		}

		/// <summary>
		/// One-line description of the feed setting. A feed constant fixed to a unit shows only the
		/// unit. Equal gear sides skip the ratio. Otherwise the ratio and the motor-side text are
		/// appended.
		/// </summary>
		public string Summary
		{
			get
			{
				if (curLoad != null)
				{
					if (curLoad.IsFeedConstantFixToUnit)
					{
						return string.Format("Unit: {0}", curLoad.FeedConstantUnit);
					}
					// Skip the division if the transmission is direct
					else if (curLoad.GearRatioLoadSide == curLoad.GearRatioMotorSide)
					{
						if (string.IsNullOrEmpty(this.drvUnitText))
						{
							return string.Format(Strings.Feed_constant + ": {0} {1}", curLoad.FeedConstant.ToString(localTcLogic.CurrentCulture), curLoad.FeedConstantUnit);
						}
						else
						{
							return string.Format(Strings.Feed_constant + ": {0} {1} / {2}", curLoad.FeedConstant.ToString(localTcLogic.CurrentCulture), curLoad.FeedConstantUnit, this.drvUnitText);
						}
					}
					else
					{
						// For example, 5 with gears 3 and 1 on a rotary motor gives "Feed
						// constant: 5 × (3 : 1)  = 15 <unit> / <drive unit>".
						return string.Format(Strings.Feed_constant + ": {0} × ({1} : {2}) {3}", 
										curLoad.FeedConstant.ToString(localTcLogic.CurrentCulture),
										curLoad.GearRatioLoadSide,
										curLoad.GearRatioMotorSide,
										this.FeedconstantMotorText);
                    }

				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Reacts only to display unit changes of the feed constant editor: it stores the unit in
		/// the load and lets the distance editor follow it, then refreshes the dependent texts and
		/// the NC view.
		/// </summary>
		private void FeedconstantEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (curLoad != null)
			{
				if (sender is DMComplexEditorViewModel && e.PropertyName == "CurrentDisplayUnit")
				{
					this.curLoad.FeedConstantUnit = this.FeedconstantMDEditor.CurrentDisplayUnit;

					// Skipped if the load has no MaxMoveDistance definition, because that editor is
					// then never created.
					if (this.MaxMoveDistanceEditor != null)
						this.MaxMoveDistanceEditor.CurrentDisplayUnit = this.curLoad.FeedConstantUnit;

					RaisePropertyChanged("FeedconstantMotorText");
					RaisePropertyChanged("Summary");

					this.RefreshNcInfo();
				}
			}
		}

		private void RefreshNcInfo()
		{
			// Only parents that implement IShouldRefreshNCView are told to refresh.
			if (parentVM != null && parentVM is IShouldRefreshNCView)
			{
				((IShouldRefreshNCView)parentVM).RefreshNCRlatedView();
			}
		}

		#endregion



		#region Commands

		public bool IsGearRatioSupported
		{
			get
			{
				// True only when the motor of block 0 is linear synchronous; a null anywhere along
				// the chain gives false.
				bool bIsLinearIntegrated = (this.drvChannel?.Block?[0]?.Motor?.DatabaseType?.ConstructType == ConstrTypeType.SyncLin);
				return (this.curLoad != null)
					&& this.curLoad.IsMotorRotary == true
					&& bIsLinearIntegrated == false;
			}
		}

		public bool IsLinearMoveStyle { get; set; }

		public bool IsOnlyLinearMoveAllowed { get { return this.curLoad?.IsOnlyLinearMoveAllowed == true; } }

		public bool IsRotaryMoveStyle { get; set; }

		// @remember: Always use auto property for two-way binding value. Otherwise binding on UI control will lead to exceptions while null reference.
		ICommand setSelectedLoadMoveStyleCommand;
		public ICommand SetSelectedLoadMoveStyleCommand
		{
			get
			{
				if (setSelectedLoadMoveStyleCommand == null)
				{
					// Executes only for a string parameter, which names the radio button property
					// that was clicked.
					setSelectedLoadMoveStyleCommand = new RelayCommand(async p => await this.SetSelectedLoadMoveStyle((string)p), p => p is string);
				}
				return setSelectedLoadMoveStyleCommand;
			}
		}

		/// <summary>
		/// Maps the clicked radio button's property name to a move style; any other name is
		/// ignored.
		/// </summary>
		private async Task SetSelectedLoadMoveStyle(string propName)
		{
			// RadioButtonList doesn't support enumeration directly so far, use static radio buttons for each valid move style temporarily.
			if (propName == nameof(IsRotaryMoveStyle))
			{
				await SetSelectedLoadMoveStyle(MoveStyle.Rotary);
			}
			else if(propName == nameof(IsLinearMoveStyle))
			{
				await SetSelectedLoadMoveStyle(MoveStyle.Linear);
			}
		}

		/// <summary>
		/// Falls back to Linear when no load is bound.
		/// </summary>
		internal MoveStyle GetSelectedLoadMoveStyle()
		{
			if (curLoad != null)
				return curLoad.MoveStyle;
			else
				return MoveStyle.Linear;
		}

		internal async Task SetSelectedLoadMoveStyle(MoveStyle value)
		{
			try
			{
				// Setting the current style again does nothing and leaves the drive clean.
				if (this.curLoad != null && this.curLoad.MoveStyle != value)
				{
					this.curLoad.MoveStyle = value;

					this.RefreshMoveStyleUI(value);
					// A new move style can change the allowed feed constant units, so the list is
					// reloaded before the current unit is set.
					this.FeedconstantMDEditor.SetDisplayUnits(curLoad.FeedConstantUnits);

					// Notice the order. Type-26 simulater will deny changes in feedconstant unit if moveStyle changed later
					this.FeedconstantMDEditor.CurrentDisplayUnit = this.curLoad.FeedConstantUnit;
					this.FeedconstantMDEditor.RaisePropertyChanged(nameof(FeedconstantMDEditor.DisplayUnits)); // notify update
					this.FeedconstantMDEditor.RaisePropertyChanged(nameof(FeedconstantMDEditor.CurrentDisplayUnit)); // notify update

					//	Update current FeedconstantMDEditor's UNIT
					await this.RefreshView();

					this.drvData.SetDirty();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sets each flag from the style and notifies the bindings so the radio buttons follow the
		/// load.
		/// </summary>
		private void RefreshMoveStyleUI(MoveStyle value)
		{
			this.IsRotaryMoveStyle = value == MoveStyle.Rotary;
			this.RaisePropertyChanged(nameof(IsRotaryMoveStyle));
			this.IsLinearMoveStyle = value == MoveStyle.Linear;
			this.RaisePropertyChanged(nameof(IsLinearMoveStyle));
		}

		/// <summary>
		/// Overriddable caption in NC page.
		/// "Feedconstant" by default on motor side. In case of a fixed-unit motor (e.g. Type 15), this can be overridden.
		/// </summary>
		string feedconstantCaption;
		/// <summary>
		/// Returns the override set in InitResetEditors, otherwise the NC or plain feed constant
		/// caption depending on IsNcAvailable.
		/// </summary>
		public string FeedConstantCaption
		{
			get
			{
				var f = feedconstantCaption;
				if (string.IsNullOrEmpty(f))
				{
					bool isNC = isNcAvailable;
					f = isNC ? Strings.NC_feed_constant + " =" : Strings.Feed_constant + " =";
				}

				return f;
			}
		}

		bool isNcAvailable;
		public bool IsNcAvailable
		{
			get { return isNcAvailable; }
			set
			{
				// The caption depends on this flag, so the caption binding is refreshed only when
				// the value actually changes.
				if (SetProperty(ref isNcAvailable, value))
				{
					OnPropertyChanged(nameof(FeedConstantCaption));
				}
			}
		}

		#endregion
	}
}
