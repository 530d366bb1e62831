using System;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;


namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
	public class Declarations
	{
		#region Fields
		/// <summary>
		/// Value to set the currentLevel to the ChooseValueTypeSelector
		/// </summary>
		const int ChooseValueType = 0;
		/// <summary>
		/// Value to set the currentLevel to the ScaledValueUnitSelector
		/// </summary>
		const int ScaledValueSelectUnit = 1;
		/// <summary>
		/// Value to set the currentLevel to the TerminalValueTerminalSelector
		/// </summary>
		const int TerminalValueSelectTerminal = 2;
		/// <summary>
		/// Value to set the currentLevel to the TerminalValueTransformationSelector
		/// </summary>
		const int TerminalValueSelectTransformation = 3;
		/// <summary>
		/// Value to set the currentLevel to the TerminalValueUnitSelector
		/// </summary>
		const int TerminalValueSelectUserUnit = 4;
		/// <summary>
		/// Value to set the currentLevel to the SelectPrefix
		/// </summary>
		const int SelectPrefix = 5;
		/// <summary>
		/// Value to set the currentLevel to the UnscaledUnitSelector
		/// </summary>
		const int UnscaledValueSelectUnit = 6;
		#endregion
	}

	public class QuantityScrollData : ScrollData<Unit>
	{
		public QuantityScrollData(Unit data) : base(data)
		{

		}

		/// <summary>
		/// Units whose ReturnText is exactly " () " are listed by symbol, all others by name.
		/// </summary>
		public override string Text
		{
			get
			{
				if (Data.ReturnText.Equals(" () "))
				{
					return Data.Symbol;
				}
				else
				{
					return Data.Name;
				}
			}
		}
	}

	public class TerminalScrollData : ScrollData<Unit>
	{
		public TerminalScrollData(Unit data) : base(data)
		{

		}

		/// <summary>
		/// Without a base unit the entry is "None (extension)". When BaseUnit and BaseUnitValue
		/// print the same, name and symbol are refreshed and the symbol is shown. Otherwise the
		/// base unit's enum name is shown.
		/// </summary>
		public override string Text
		{
			get
			{
				if (Data.BaseUnit.Equals(eUnitBase.UnitOfOne))
				{
					return "None (" + Data.NameExtension + ")";
				}
				else if (Data.BaseUnit.ToString().Equals(Data.BaseUnitValue.ToString()))
				{
					// Reading Text therefore changes Data each time this branch is taken.
					Data.SetNameNSymbol();
					return Data.Symbol + " (" + Data.NameExtension + ")";
				}
				else
				{
					return Data.BaseUnit.ToString() + " (" + Data.NameExtension + ")";
				}
			}
		}
	}
}
