/*
 * Builds the editors of a gearbox inertia dialog from a load block's parameter definitions and
 * writes the edited values back into that load. The constructor stores the load and calls
 * InitResetEditors, which fills DMComplexEditors with the gear ratio and gearbox inertia editors
 * and a computed reflected load inertia editor. The OK command checks the editor values; on
 * success it sets the dialog result on the window held in SelfAsDialog, so that window must be
 * assigned before OK is pressed. calcTotalInertiaMassSI then copies the editor values into the
 * load and recomputes the total inertia from them.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
	public class InertiaMassViewModel : ObservableObject
	{
		DMBaseViewModel ParentVM = null;
		TwinCATLogic TcLogic = null;
		TcDMDrive drvData = null;
		DMInverterChannelType drvChannel = null;
		/// <summary>
		/// Load block that supplies the initial parameter values and that calcTotalInertiaMassSI
		/// writes the edited values back into.
		/// </summary>
		InverterChannelTypeBlockLoad curLoad = null;

		ObservableCollection<MDEditorViewModel> dmComplexEditors;
		public InertiaMassViewModel(DMBaseViewModel parentVM, TwinCATLogic tcLogic, DMInverterChannelType drvChannel, InverterChannelTypeBlockLoad load)
		{
			ParentVM = parentVM;
			TcLogic  = tcLogic;
			this.drvChannel = drvChannel;
			this.drvData = drvChannel.GetRootDMDrive();
			this.curLoad = load;

			// The editors are built here, so the collection is already filled when the view binds
			// to it.
			InitResetEditors();

			this.OkButtonCommand = new RelayCommand(p => OnOk());
		}

		#region Properties

		public ObservableCollection<MDEditorViewModel> DMComplexEditors
		{
			get
			{   if (dmComplexEditors == null)
				{
					dmComplexEditors = new ObservableCollection<MDEditorViewModel>();
				}
				return dmComplexEditors;
			}
		}

		public MDEditorViewModel GearRatioLoadSideEditor { get; private set; }
		public MDEditorViewModel GearRatioMotorSideEditor { get; private set; }
		public MDEditorViewModel GearboxInertiaEditor { get; private set; }
		public MDEditorViewModel LoadInertiaMassReflectedOnGearboxEditor { get; private set; }
		#endregion

		#region Methods
		public void InitResetEditors()
		{
			try
			{
				if (TcLogic != null && this.curLoad != null)
				{
					// Clearing first lets a repeated call rebuild the list without duplicates, but
					// editor properties whose definition is now missing keep their previous
					// instance.
					DMComplexEditors.Clear();
				
					// Each editor is created only when the load defines that parameter; otherwise
					// its property stays null and it is left out of the list.
					ParameterDefinition paraDef = this.curLoad.GetParameterDefinition(DriveManagerParaNames.GearRatioLoadSide);
					if (paraDef != null)
					{
						GearRatioLoadSideEditor = new MDEditorViewModel(
							name: paraDef.propertyName,
							description: "",
							val: curLoad.GetParameter(paraDef.propertyName),
							unit: paraDef.unit);
						// The gear ratio editors hide their unit and description columns and show
						// only the centred number.
						GearRatioLoadSideEditor.ColUnitWidth = 0;
						GearRatioLoadSideEditor.ColDescriptionWidth = 0;
						GearRatioLoadSideEditor.DisplayValueAlignment = TextAlignment.Center;
						DMComplexEditors.Add(GearRatioLoadSideEditor);
					}
				
					paraDef = this.curLoad.GetParameterDefinition(DriveManagerParaNames.GearRatioMotorSide);
					if (paraDef != null)
					{
						GearRatioMotorSideEditor = new MDEditorViewModel(
							name: paraDef.propertyName,
							description: "",
							val: curLoad.GetParameter(paraDef.propertyName),
							unit: paraDef.unit);
						GearRatioMotorSideEditor.ColUnitWidth = 0;
						GearRatioMotorSideEditor.ColDescriptionWidth = 0;
						GearRatioMotorSideEditor.DisplayValueAlignment = TextAlignment.Center;
						DMComplexEditors.Add(GearRatioMotorSideEditor);
					}


					paraDef = this.curLoad.GetParameterDefinition("GearboxInertia");
					if (paraDef != null)
					{
						GearboxInertiaEditor = new MDEditorViewModel(
							name: paraDef.propertyName,
							description: paraDef.name,
							val: curLoad.GetParameter(paraDef.propertyName),
							unit: paraDef.unit);
						GearboxInertiaEditor.DisplayValueAlignment = TextAlignment.Center;
						DMComplexEditors.Add(GearboxInertiaEditor);
					}

					// No direct setting for LoadInertiaPartOnMotorSide. Only a calculated value on-the-fly.
					paraDef = this.curLoad.GetParameterDefinition("LoadInertiaMassReflectedOnGearbox");
					if (paraDef != null)
					{
						int numLoadSide = this.curLoad.GearRatioLoadSide;
						int numMotorSide = this.curLoad.GearRatioMotorSide;

						// Derived by dividing out the squared ratio: LoadInertiaMass 10,
						// GearboxInertia 2 and ratio 2:1 give (10 - 2) / 4 = 2. A zero or negative
						// tooth count yields 0 instead of dividing.
						double motorSideReflected = ((numLoadSide > 0 && numMotorSide > 0)) ? (this.curLoad.LoadInertiaMass - this.curLoad.GearboxInertia) / Math.Pow(((double)numLoadSide / numMotorSide), 2) : 0;

						LoadInertiaMassReflectedOnGearboxEditor = new MDEditorViewModel(
							name: paraDef.propertyName,
							description: paraDef.name,
							val: motorSideReflected,
							unit: paraDef.unit);
						LoadInertiaMassReflectedOnGearboxEditor.DisplayValueAlignment = TextAlignment.Center;
						DMComplexEditors.Add(LoadInertiaMassReflectedOnGearboxEditor);
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Copies the four editor values into the load, then returns gearbox inertia plus the
		/// reflected inertia scaled by the squared gear ratio. Gear ratios are cast to int, so 2.7
		/// becomes 2.
		/// </summary>
		public double calcTotalInertiaMassSI()
		{
			if (curLoad != null)
			{
				this.curLoad.GearRatioMotorSide = (int)this.GearRatioMotorSideEditor.ValueInSI;
				this.curLoad.GearRatioLoadSide = (int)this.GearRatioLoadSideEditor.ValueInSI;
				this.curLoad.GearboxInertia = this.GearboxInertiaEditor.ValueInSI;
				this.curLoad.LoadInertiaMassReflectedOnGearbox = this.LoadInertiaMassReflectedOnGearboxEditor.ValueInSI;

				// Reverses the reflection done at initialisation: gearbox 2, ratio 2:1 and
				// reflected 2 give 2 + 4 × 2 = 10.
				return this.curLoad.GearboxInertia + Math.Pow(((double)curLoad.GearRatioLoadSide / curLoad.GearRatioMotorSide), 2) * curLoad.LoadInertiaMassReflectedOnGearbox;
			}
			else
			{
				return 0;
			}
		}
		#endregion

		#region Commands
		private void OnOk()
		{
			StringBuilder sb = new StringBuilder();

			// All failed checks are gathered into one message, so the user sees every problem at
			// once.
			if ((int)GearRatioMotorSideEditor.ValueInSI <= 0 || (int)GearRatioLoadSideEditor.ValueInSI <= 0)
			{
				sb.AppendLine(Strings.Gear_ratio + ": " + Strings.Value_should_be_greater_than_0);
			}
			if (GearboxInertiaEditor.ValueInSI < 0)
			{
				sb.Append(GearboxInertiaEditor.Description + ": " + Strings.Value_should_be_greater_than_0);
			}
			if (LoadInertiaMassReflectedOnGearboxEditor.ValueInSI < 0)
			{
				sb.Append(LoadInertiaMassReflectedOnGearboxEditor.Description + ": " + Strings.Value_should_be_greater_than_0);
			}

			if (sb.Length > 0)
			{
				MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Strings.Calculate_total_inertia
					, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			else
			{
				// Setting DialogResult on a window shown with ShowDialog closes it and returns
				// true to the caller.
				SelfAsDialog.DialogResult = true;
			}
		}
		public ICommand OkButtonCommand { private set; get; }


		Window selfAsDialog;
		public Window SelfAsDialog { get { return selfAsDialog; } set { selfAsDialog = value; } }
		#endregion
	}
}
