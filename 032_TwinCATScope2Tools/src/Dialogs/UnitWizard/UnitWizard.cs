using System;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
	/*Enum to determine the VALUE of selected object*/
	public enum ValueTypes
	{
		/// <summary>
		/// No Value type is selected
		/// </summary>
		None = 0,
		/// <summary>
		/// Scaled Value type is selected
		/// </summary>
		ScaledValue = 1,
		/// <summary>
		/// UnScaled Value type is selected
		/// </summary>
		UnScaledValue = 2,
		/// <summary>
		/// Terminal Value type is selected
		/// </summary>
		TerminalValue = 3
	}

	/*Enum to set the active tab in Unit Dictionary*/
	public enum DictionaryTabs
	{
		/// <summary>
		/// No tabs are set
		/// </summary>
		None = 0,

		/// <summary>
		/// Base units are selected
		/// </summary>
		BaseUnits = 1,

		/// <summary>
		/// Source units are selected
		/// </summary>
		SourceUnits = 2,

		/// <summary>
		/// Transformation tabs are selected
		/// </summary>
		Transformations = 3,

		/// <summary>
		/// User unit tab is selected
		/// </summary>
		UserUnits = 4
	}
}
