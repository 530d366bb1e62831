/*
 * Exposes the report settings through a facade that keeps no state of its own. Every property
 * reads and writes the matching property of ScopeUserSettings.Instance.ReportOptionMember on each
 * access, so values reflect edits, undo and redo made through any other path at once. Its
 * attributes carry their own resource keys, separate from those on ReportOptionMember.
 */
using System.Drawing;

namespace TwinCAT.Measurement.Scope.API
{
	public class ReportOptions
	{
		/// <summary>
		/// A property grid bound to this class shows these resource keys, not the ones declared on
		/// ReportOptionMember.
		/// </summary>
		[ResourceCategory("Behaviour"), ResourceDisplayName("ReportOptions.ShowChartTimebar/Toolbar"), ResourceDescription("ReportOptions.ShowChartTimebar/Toolbar")]
		public bool ShowBars
		{
			// Looks up the shared settings instance on every get rather than caching it.
			get { return ScopeUserSettings.Instance.ReportOptionMember.ShowBars; }
			// Goes through ReportOptionMember's setter, so the value can be vetoed by validation
			// and is recorded for undo; assigning the current value does nothing.
			set { ScopeUserSettings.Instance.ReportOptionMember.ShowBars = value; }
		}

		[ResourceCategory("Behaviour"), ResourceDisplayName("ReportOptions.UseCustomColor"), ResourceDescription("ReportOptions.UseCustomColor")]
		public bool UseCustomColor
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.UseCustomColor; }
			set { ScopeUserSettings.Instance.ReportOptionMember.UseCustomColor = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.BorderBackgroundColor")]
		public Color BorderBackground
		{
			// The color is returned by value; changing the returned Color does not alter the
			// stored setting.
			get { return ScopeUserSettings.Instance.ReportOptionMember.BorderBackground; }
			// Each color assignment that differs from the stored one adds a separate undo entry.
			set { ScopeUserSettings.Instance.ReportOptionMember.BorderBackground = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.ChartBackgroundColor")]
		public Color ChartBackground
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.ChartBackground; }
			set { ScopeUserSettings.Instance.ReportOptionMember.ChartBackground = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.XAxisColor")]
		public Color XAxisColor
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.XAxisColor; }
			set { ScopeUserSettings.Instance.ReportOptionMember.XAxisColor = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.XGridColor")]
		public Color XGridColor
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.XGridColor; }
			set { ScopeUserSettings.Instance.ReportOptionMember.XGridColor = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.YAxisColor")]
		public Color YAxisColor
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.YAxisColor; }
			set { ScopeUserSettings.Instance.ReportOptionMember.YAxisColor = value; }
		}

		[ResourceCategory("Color"), ResourceDisplayName("ReportOptions.YGridColor")]
		public Color YGridColor
		{
			get { return ScopeUserSettings.Instance.ReportOptionMember.YGridColor; }
			set { ScopeUserSettings.Instance.ReportOptionMember.YGridColor = value; }
		}

		[ResourceCategory("Behaviour"), ResourceDisplayName("ReportOptions.ExportRawDatatoReport"), ResourceDescription("ReportOptions.ExportRawDatatoReport")]
		public bool ExportRawData
		{
			// Same read-through as the other properties here; no local copy exists to get out of
			// step.
			get { return ScopeUserSettings.Instance.ReportOptionMember.ExportRawData; }
			set { ScopeUserSettings.Instance.ReportOptionMember.ExportRawData = value; }
		}
	}
}
