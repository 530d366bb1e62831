/*
 * Edits one controller filter: its type, its configuration values and the parameters that result
 * from them. Configuration editors are built from the parameter block of a FilterWrapper that
 * wraps the filter. Result parameters sit in a collector, and which ones appear depends on the
 * selected filter type. Most work needs the parent to be a ControllerFilterViewModel, which
 * supplies the parameter list, the online state and the plot redraw. An edited value is written
 * into the parameter block, then checked and pushed through TcLogic. The model is then reloaded
 * from actual values, and the editors, plot and activation hint are refreshed in that order.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;
using Privalix.TcDriveUICommon.ViewModels;
using Privalix.TcDriveUICommon;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerUI.Helper;
using Color = System.Drawing.Color;


namespace CalreTra.TcDriveManagerUI.ViewModels
{
	public class FilterConfigViewModel : DMBaseViewModel
	{
		/// <summary>
		/// The filter being edited. Name, FilterWrapper and the line colour are all derived from
		/// it.
		/// </summary>
		private ControllerFilter filter;
		/// <summary>
		/// Selected filter type, which can differ from filter.FilterType until
		/// SetSelectedFilterType writes it into the parameter list.
		/// </summary>
		private ControllerFilterType selFilterType;

		private ObservableCollection<DMComplexEditorViewModel> dmComplexConfigEditors;

		private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

		public FilterConfigViewModel(DMBaseViewModel parentVM,
			ControllerFilter controllerFilter,
			string filterBaseName)
			: base(parentVM)
		{
			filter = controllerFilter;
			// The command runs SetSelectedFilterType, which catches and reports its own
			// exceptions.
			this.SetSelectedFilterTypeCommand = new RelayCommand(async p => await this.SetSelectedFilterType());

			// For example, a base name of "Filter" and Id 2 give "Filter2". controllerFilter is
			// dereferenced here, so it must not be null.
			Name = filterBaseName + filter.Id.ToString();
			this.FilterWrapper = new FilterWrapper(this.filter);
			this.selFilterType = this.filter.FilterType;
		}

		/// <summary>
		/// Steps run in order: load the supported types, build the config editors, redraw the plot,
		/// build the result editors, then initialise the collector. Init returns to its caller at
		/// the first incomplete await, and the remaining steps finish later.
		/// </summary>
		public override async void Init(DriveLogic driveLogic, IDriveTree idrvTree)
		{
			base.Init(driveLogic, idrvTree);
			if (DrvLogic != null)
			{
				this.FilterTypes = new ObservableCollection<ControllerFilterType>(
					DrvLogic.GetSupportedFilterTypes(this.DrvData));

				await this.ResetConfigEditors();
				this.RefreshFilerSet();

				await this.ResetResultEditors();

				this.paraViewExColl.Init(this);
			}
		}

		public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
		{
			if (this.CanIgnoreRefreshView() || DrvLogic == null)
			{
				return false;
			}

			// Resyncs the selection from the filter, dropping any selection that
			// SetSelectedFilterType has not applied yet.
			SelectedFilterType = (Filter != null) ? Filter.FilterType : ControllerFilterType.NoFilter;

			await this.RefreshConfigEditorsDisplayValue();
			this.RefreshFilerSet();

			await this.paraViewExColl.RefreshView(eRequestMode);

			this.RefreshInfoForActivation();

			return true;
		}

		public override async Task<bool> Download()
		{
			try
			{
				if (this.CanIgnoreRefreshView() || DrvLogic == null)
				{
					return false;
				}
				// Downloads only when TcLogic exists and the parent is a
				// ControllerFilterViewModel. In every other case, including a swallowed exception,
				// the method returns false.
				if (TcLogic != null && ParentVM is ControllerFilterViewModel)
				{
					await this.paraViewExColl.Download(true);

					this.RefreshInfoForActivation();

					return true;
				}
			}
			catch
			{
			}
			return false;
		}


		public async Task DownloadFilterParams()
		{

			if (TcLogic != null && ParentVM is ControllerFilterViewModel && Filter != null)
			{
				int nFilterId = Filter.Id;
				List<ParaData> Parameterlist = (ParentVM as ControllerFilterViewModel)?.Parameterlist;
				int? channelId = null;
				if (DrvTree != null && DrvTree is DMInverterChannelType)
				{
					DMInverterChannelType invChn = DrvTree as DMInverterChannelType;
					channelId = invChn.ChnId;
				}
				// A filter set to NoFilter has its type parameter downloaded on its own. After
				// that, the top parameter of the filter group is downloaded. The names are built
				// from the filter Id, so Id 3 appends "3" to each base name.
				if (Filter.FilterType == ControllerFilterType.NoFilter)
				{
					string sFilterName = DriveManagerParaNames.Filter_Type_n + nFilterId.ToString();
					ParaData para = TcLogic.GetParamterPerDMPropName(DrvTree, Parameterlist, sFilterName);
					if (para != null)
					{
						await TcLogic.DownloadParameter(para, channelId, false);
					}
				}

				string sFilterBaseName = DriveManagerParaNames.Filter_n + nFilterId.ToString();
				ParaData filterPara = TcLogic.GetParamterPerDMPropName(DrvTree, Parameterlist, sFilterBaseName);
				if (filterPara != null)
				{
					ParaData topPara = filterPara.GetTopPara();
					if (topPara != null)
					{
						await TcLogic.DownloadParameter(topPara, channelId, false);
					}

				}
			}
		}

		public ControllerFilter Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				// A null value keeps the current filter object and only switches its type to
				// NoFilter.
				if (value == null)
				{

					this.filter.FilterType = ControllerFilterType.NoFilter;
					value = this.filter;
				}

				SetProperty(ref this.filter, value);

				DMInverterChannelType invChn = DrvTree as DMInverterChannelType;
				// Any null in the chain makes the lifted comparison false, so nothing is written.
				// With four filters, Id 3 replaces the entry at index 3 and Id 4 is skipped.
				if ((invChn?.Block[0]?.Controller?.Filters?.Count) > filter.Id)
				{
					invChn.Block[0].Controller.Filters[filter.Id] = value;
				}
				this.FilterWrapper = new FilterWrapper(this.filter);
				// Writes the backing field directly, so no change notification is raised for
				// SelectedFilterType.
				this.selFilterType = this.filter.FilterType;
				List<ParaData> Parameterlist = (ParentVM as ControllerFilterViewModel)?.Parameterlist;
				this.TcLogic.TrySetFilterParameter(this.DrvTree, this.filter, Parameterlist);
			}
		}

		public FilterWrapper FilterWrapper
		{
			get;
			set;
		}

		/// <summary>
		/// Asks the parent to redraw the filter plot. reCal false is used when only graph
		/// visibility changes.
		/// </summary>
		private void RefreshFilerSet(bool reCal = true)
		{
			if (this.filter != null && ParentVM is ControllerFilterViewModel)
			{
				(ParentVM as ControllerFilterViewModel).RefreshFilerPlot(reCal);
			}
		}

		public ObservableCollection<ControllerFilterType> FilterTypes
		{
			get;
			private set;
		}

		public ControllerFilterType SelectedFilterType
		{
			get
			{
				return this.selFilterType;
			}
			set
			{
				SetProperty(ref this.selFilterType, value);
			}
		}

		public ICommand SetSelectedFilterTypeCommand
		{
			get;
			private set;
		}

		public async Task SetSelectedFilterType()
		{
			try
			{
				if (this.filter != null)
				{
					List<ParaData> Parameterlist = (ParentVM as ControllerFilterViewModel)?.Parameterlist;
					if (TcLogic != null && Parameterlist != null)
					{
						// The enum value is written as a double into the type parameter, keyed by
						// the filter.
						this.TcLogic.TrySetDriveManagerParameter(this.DrvTree,
																Parameterlist,
																this.filter,
																DriveManagerParaNames.Filter_Type_n,
																(double)this.selFilterType);
					}
					// The type change rebuilds everything that depends on it: the parameter block,
					// the config editors, the plot, the result editors, and the IsNoFilterSelected
					// notification.
					this.FilterWrapper.ResetParameterBlock();
					await this.ResetConfigEditors();
					RefreshFilerSet();
					await this.ResetResultEditors();
					OnPropertyChanged("IsNoFilterSelected");
				}
			}
			catch (Exception ex)
			{
				WriteReport(ex);
			}
		}

		public bool IsNoFilterSelected
		{
			get
			{
				// True when any type other than NoFilter is selected. Change notification is
				// raised only from SetSelectedFilterType.
				return this.SelectedFilterType != ControllerFilterType.NoFilter;
			}
		}


		public ObservableCollection<DMComplexEditorViewModel> DMComplexConfigEditors
		{
			get
			{
				if (this.dmComplexConfigEditors == null)
				{
					this.dmComplexConfigEditors = new ObservableCollection<DMComplexEditorViewModel>();
				}
				return this.dmComplexConfigEditors;
			}
		}

		private async Task ResetConfigEditors()
		{
			try
			{
				List<ParaData> Parameterlist = (ParentVM as ControllerFilterViewModel)?.Parameterlist;
				if (TcLogic != null && Parameterlist != null)
				{
					// Loads actual values into the filter model before the parameter block is
					// rebuilt, so the new editors show current values.
					await TcLogic.UpdateModelWithPara(DrvTree, Parameterlist, this.Filter, WhichValue.ActValue);
					this.DMComplexConfigEditors.Clear();
					if (this.FilterWrapper != null)
					{
						this.FilterWrapper.ResetParameterBlock();
						if (this.FilterWrapper.CurrentParameterBlock != null)
						{
							ParameterBlock pb = this.FilterWrapper.CurrentParameterBlock;
							// Creates one editor per parameter index, from 0 to NrOfParameters
							// minus 1. Each editor's value is refreshed before it is added. An
							// exception stops the loop silently and leaves the collection partly
							// filled.
							for (int pidx = 0, pmax = pb.NrOfParameters; pidx < pmax; ++pidx)
							{
								Privalix.TcDriveCommon.Systems.ParameterDefinition paradef = this.FilterWrapper.CurrentParameterBlock.GetParameterDefinition((uint)pidx);
								DMComplexEditorViewModel editor = this.NewEditor(paradef, Parameterlist);
								await editor.RefreshDisplayValue();
								this.DMComplexConfigEditors.Add(editor);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		private void ResetConfigEditorsErrorInfo()
		{
			if (this.FilterWrapper != null
					&& this.FilterWrapper.CurrentParameterBlock != null)
			{
				foreach (var editor in this.DMComplexConfigEditors)
				{
					editor.ErrorInfo = string.Empty;
				}
			}
		}

		private async Task RefreshConfigEditorsDisplayValue()
		{
			if (this.FilterWrapper != null
					&& this.FilterWrapper.CurrentParameterBlock != null)
			{
				foreach (var editor in this.DMComplexConfigEditors)
				{
					await editor.RefreshDisplayValue();
				}
			}
		}

		private DMComplexEditorViewModel NewEditor(Privalix.TcDriveCommon.Systems.ParameterDefinition paradef, List<ParaData> _parameters)
		{
			// The editor reads and writes its value only through the two callbacks, which use its
			// Name to look up the parameter in the current block.
			DMComplexEditorViewModel editor = new DMComplexEditorViewModel(paradef.unit)
			{
				Name = paradef.propertyName,
				Description = paradef.name,
				ColDescriptionWidth = 80,
				GetSIValueCallBack = this.GetFilterParaValue,
				SetSIValueCallBack = this.SetFilterParaValue

			};

			return editor;
		}

		private async Task<double?> GetFilterParaValue(DMComplexEditorViewModel editor)
		{
			double? value = null;
			if (this.FilterWrapper != null)
			{
				// Returns null when there is no wrapper. Otherwise it returns the value stored
				// under the editor's Name in the current parameter block.
				value = this.FilterWrapper.CurrentParameterBlock.GetParameter(editor.Name);
			}
			return await Task.FromResult(value);
		}

		public async Task<bool> SetFilterParaValue(DMComplexEditorViewModel editor, double value)
		{
			ControllerFilter newFilter = this.Filter.Clone();
			// The value goes into the parameter block first. UpdateFilter then carries it into the
			// filter, before TcLogic checks it.
			this.FilterWrapper.CurrentParameterBlock.SetObjectParameter(editor.Name, value);
			this.FilterWrapper.UpdateFilter(editor.Name);
			List<ParaData> Parameterlist = (ParentVM as ControllerFilterViewModel)?.Parameterlist;
			if (TcLogic != null && Parameterlist != null)
			{
				// All error texts are cleared first, so only the editor just changed shows the
				// latest verification message.
				this.ResetConfigEditorsErrorInfo();
				VerifyResult vret = this.TcLogic.TrySetFilterParameter(this.DrvTree, this.filter, Parameterlist);
				if (vret != null && !vret.IsValid)
				{
					editor.ErrorInfo = vret.ErrMessage;
				}

				await TcLogic.UpdateModelWithPara(DrvTree, Parameterlist, this.Filter, WhichValue.ActValue);

				this.FilterWrapper.ResetParameterBlock();

				await this.RefreshConfigEditorsDisplayValue();
				this.RefreshFilerSet();

				await this.paraViewExColl.RefreshView();

				this.RefreshInfoForActivation();
			}

			// Returns true even when verification fails. The failure is reported through the
			// editor's ErrorInfo instead.
			return true;
		}

		internal static Color GetFilterLineColor(int filterId)
		{
			// Ids 1 to 7 each get their own colour, and every other id, including 0, falls back to
			// Orange. For example, Id 2 gives Blue and Id 8 gives Orange.
			Color filterLineColor = Color.Orange;
			if (filterId == 1)
			{
				filterLineColor = Color.Green;
			}
			else if (filterId == 2)
			{
				filterLineColor = Color.Blue;
			}
			else if (filterId == 3)
			{
				filterLineColor = Color.Brown;
			}
			else if (filterId == 4)
			{
				filterLineColor = Color.YellowGreen;
			}
			else if (filterId == 5)
			{
				filterLineColor = Color.Aqua;
			}
			else if (filterId == 6)
			{
				filterLineColor = Color.Olive;
			}
			else if (filterId == 7)
			{
				filterLineColor = Color.DarkViolet;
			}
			return filterLineColor;
		}

		private SolidColorBrush lineColorBrush;
		public SolidColorBrush LineColorBrush
		{
			get
			{
				// The brush is built once, on first read, so a later change of Filter does not
				// change its colour.
				if (this.lineColorBrush == null)
				{
					Color filterLineColor = (this.filter != null)
											? GetFilterLineColor(this.filter.Id)
											: Color.Orange;

					// Copies the System.Drawing colour into a WPF colour channel by channel, alpha
					// first.
					this.lineColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(filterLineColor.A, filterLineColor.R, filterLineColor.G, filterLineColor.B));
				}
				return this.lineColorBrush;
			}
		}

		private LegendViewModel legend;
		public LegendViewModel Legend
		{
			get
			{
				if (legend == null)
				{
					// The legend takes a snapshot of Name, the brush and the visibility when it is
					// first read. The handler below copies legend visibility changes back to this
					// view model.
					legend = new LegendViewModel()
					{
						Label = this.Name,
						LabelColor = new SolidColorBrush(Colors.Black),
						LineThickness = 1.0,
						LineColor = this.LineColorBrush,
						IsGraphVisible = this.IsGraphVisible,
					};
					legend.PropertyChanged += legend_PropertyChanged;
				}
				return legend;
			}
		}

		private void legend_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (sender is LegendViewModel)
			{
				LegendViewModel _legend = sender as LegendViewModel;
				// Only IsGraphVisible is taken over from the legend. Other legend property changes
				// are ignored.
				if (e.PropertyName == "IsGraphVisible")
				{
					this.IsGraphVisible = _legend.IsGraphVisible;
				}
			}
		}

		private bool isGraphVisible = true;
		public bool IsGraphVisible
		{
			get
			{
				return this.isGraphVisible;
			}
			set
			{
				// Redraws without recalculation only when the value actually changed.
				if (SetProperty(ref this.isGraphVisible, value))
				{
					RefreshFilerSet(false);
				}
			}
		}

		public DMParaViewModelExCollector ParaViewExColl
		{
			get
			{
				return paraViewExColl;
			}
		}

		/// <summary>
		/// Holds the filter-type result editor. RefreshInfoForActivation reads its ActValue.
		/// </summary>
		private ParaViewModelEx FilterType;

		private async Task ResetResultEditors()
		{
			if (TcLogic != null && ParentVM is ControllerFilterViewModel && Filter != null)
			{
				if (this.paraViewExColl.ParaVMExList != null)
				{
					this.paraViewExColl.ParaVMExList.Clear();
				}

				int? channelId = null;
				if (DrvTree != null && DrvTree is DMInverterChannelType)
				{
					DMInverterChannelType invChn = DrvTree as DMInverterChannelType;
					channelId = invChn.ChnId;
				}

				int nFilterId = this.Filter.Id;

				// PhaseCorrection1stOrder is part of hasHighPass, so the high-pass frequency
				// condition below equals hasHighPass.
				bool hasHighPass = this.SelectedFilterType == ControllerFilterType.PhaseCorrection1stOrder
									|| this.SelectedFilterType == ControllerFilterType.PhaseCorrection2ndOrder;

				// The editors follow SelectedFilterType, not the filter's own type. NoFilter shows
				// only the type. Any other type adds the low-pass frequency. LowPass2ndOrder adds
				// low-pass damping, and either phase correction adds low-pass damping plus both
				// high-pass values, five editors in all.
				this.paraViewExColl.AddParaViewModelEx(
					FilterType = new ParaViewModelEx(DriveManagerParaNames.Filter_Type_n + nFilterId.ToString(), channelId, 0, false, true, false));

				if (SelectedFilterType != ControllerFilterType.NoFilter)
				{
					this.paraViewExColl.AddParaViewModelEx(
						new ParaViewModelEx(DriveManagerParaNames.Filter_LowPassFrequency_n + nFilterId.ToString(), channelId, 0, false, true, false));
				}
				if (SelectedFilterType == ControllerFilterType.LowPass2ndOrder
					|| hasHighPass
					)
				{
					this.paraViewExColl.AddParaViewModelEx(
						new ParaViewModelEx(DriveManagerParaNames.Filter_LowPassDamping_n + nFilterId.ToString(), channelId, 0, false, true, false));
				}

				if (SelectedFilterType == ControllerFilterType.PhaseCorrection1stOrder
					|| hasHighPass
					)
				{
					this.paraViewExColl.AddParaViewModelEx(
						new ParaViewModelEx(DriveManagerParaNames.Filter_HighPassFrequency_n + nFilterId.ToString(), channelId, 0, false, true, false));
				}
				if (hasHighPass)
				{
					this.paraViewExColl.AddParaViewModelEx(
						new ParaViewModelEx(DriveManagerParaNames.Filter_HighPassDamping_n + nFilterId.ToString(), channelId, 0, false, true, false));
				}

				await this.paraViewExColl.RefreshView();

				this.RefreshInfoForActivation();

			}
		}


		#region Info for activation

		private bool isInfoForActivationVisible;
		public bool IsInfoForActivationVisible
		{
			get
			{
				return this.isInfoForActivationVisible;
			}
			set
			{
				SetProperty(ref this.isInfoForActivationVisible, value);
			}
		}

		private string infoForActivation = string.Empty;
		public string InfoForActivation
		{
			get
			{
				return this.infoForActivation;
			}
			set
			{
				SetProperty(ref this.infoForActivation, value);
			}
		}

		private void RefreshInfoForActivation()
		{
			// The hint can show only when the parent is online and the type editor exists.
			// Otherwise it is hidden, but the previous text is kept.
			bool isInfoForActivationVisible = ((ParentVM as ControllerFilterViewModel)?.IsOnline ?? false)
				&& this.FilterType != null;
			string info = this.InfoForActivation;

			if (isInfoForActivationVisible)
			{
				// An empty actual type value selects the activation message.
				if (string.IsNullOrEmpty(this.FilterType.ActValue))
				{
					info = Culture.Strings.Info_Activate_TwinCAT_System_t;
				}
				else
				{
					// Otherwise the hint shows only while some result parameter's actual and set
					// values differ, and the text is cleared when they all match.
					isInfoForActivationVisible = 
						this.paraViewExColl.ParaVMExList.FirstOrDefault(p => p.IsActSetValueNotSame) != null;
					info = isInfoForActivationVisible
						? Culture.Strings.Info_Press_the_central_downloa
						: null;
				}
			}
			this.IsInfoForActivationVisible = isInfoForActivationVisible;
			this.InfoForActivation = info;
		}

		#endregion
	}
}
