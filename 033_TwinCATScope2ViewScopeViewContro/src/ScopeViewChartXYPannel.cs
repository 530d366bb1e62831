using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	/// <summary>
	/// X-Y variant of the chart toolbar: it keeps only the XY pan and zoom mode buttons and hides
	/// undo, redo and the one-axis pan and zoom controls whatever flags are set.
	/// </summary>
	[Serializable]
	internal class ScopeViewChartXYPannel : ScopeViewChartPannel
	{
		private System.ComponentModel.IContainer components;

		internal ScopeViewChartXYPannel(ScopeViewControlChart parentChart)
			: base(parentChart)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Hidden here as well as in OnEnabledButtonsChanged, so the one-axis buttons stay
            // hidden before the first flag change arrives.
            panModeButton.Visible =false;
            zoomModeButton.Visible =false;
		}

		protected internal override void OnEnabledButtonsChanged ()
		{
			// Display, scroll and go-to items need both their flag bit and a master chart; on a
			// non-master chart they stay hidden even when the flag is set.
			startDisplayButton.Visible	= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.StartDisplay) == (int)ScopeViewControlChart.ChartPannelButtons.StartDisplay) && ParentChart.IsMaster;
			stopDisplayButton.Visible	= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.StopDisplay) == (int)ScopeViewControlChart.ChartPannelButtons.StopDisplay) && ParentChart.IsMaster;
			toolStripSeparator1.Visible	= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.StartStopSeparator1) == (int)ScopeViewControlChart.ChartPannelButtons.StartStopSeparator1) && ParentChart.IsMaster;
			displayWidthTextBox.Visible = (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.DisplayWidth) == (int)ScopeViewControlChart.ChartPannelButtons.DisplayWidth) && ParentChart.IsMaster;
			toolStripSeparator2.Visible = (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.Separator2) == (int)ScopeViewControlChart.ChartPannelButtons.Separator2) && ParentChart.IsMaster;
			scrollBigLeftButton.Visible = (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ScrollBigLeft) == (int)ScopeViewControlChart.ChartPannelButtons.ScrollBigLeft) && ParentChart.IsMaster;
			ScrollSmallLeftButton.Visible = (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ScrollSmallLeft) == (int)ScopeViewControlChart.ChartPannelButtons.ScrollSmallLeft) && ParentChart.IsMaster;
			scrollSmallRightButton.Visible = (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ScrollSmallRight) == (int)ScopeViewControlChart.ChartPannelButtons.ScrollSmallRight) && ParentChart.IsMaster;
			scrollBigRightButton.Visible= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ScrollBigRight) == (int)ScopeViewControlChart.ChartPannelButtons.ScrollBigRight) && ParentChart.IsMaster;
			toolStripSeparator3.Visible	= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.Separator3) == (int)ScopeViewControlChart.ChartPannelButtons.Separator3) && ParentChart.IsMaster;
			GoToTextBox.Visible			= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.GoTo) == (int)ScopeViewControlChart.ChartPannelButtons.GoTo) && ParentChart.IsMaster;
			toolStripSeparator4.Visible	= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.Separator4) == (int)ScopeViewControlChart.ChartPannelButtons.Separator4) && ParentChart.IsMaster;
			undoButton.Visible			= false;
			redoButton.Visible			= false;
			toolStripSeparator5.Visible	= false;

			panModeButton.Visible					= false;
			// Unlike the display and scroll items, the XY pan, XY zoom, rescale and overview
			// buttons ignore IsMaster and follow their flag alone.
			panModeXYButton.Visible					= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.PanModeButton) == (int)ScopeViewControlChart.ChartPannelButtons.PanModeButton);
			zoomModeButton.Visible					= false;
			zoomModeXYButton.Visible				= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ZoomModeButton) == (int)ScopeViewControlChart.ChartPannelButtons.ZoomModeButton);
			toolStripButtonRescale.Visible			= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.RescaleButton) == (int)ScopeViewControlChart.ChartPannelButtons.RescaleButton);
			toolStripButton_ZoomMaxOut.Visible		= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.ZoomMaxOutButton) == (int)ScopeViewControlChart.ChartPannelButtons.ZoomMaxOutButton) && ParentChart.IsMaster;
			toolStripButtonOverview.Visible			= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.OverviewButton) == (int)ScopeViewControlChart.ChartPannelButtons.OverviewButton);
			// The inverse rule applies here: the separator and master label show only on a
			// non-master chart, so a master chart never shows them.
			toolStripSeparator12.Visible			= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.Separator12) == (int)ScopeViewControlChart.ChartPannelButtons.Separator12) && !ParentChart.IsMaster;
			lMaster.Visible							= (((int)EnabledButtons & (int)ScopeViewControlChart.ChartPannelButtons.LabelMaster) == (int)ScopeViewControlChart.ChartPannelButtons.LabelMaster) && !ParentChart.IsMaster;
			yPanModeButton.Visible					= false;
			yZoomModeButton.Visible					= false;
			// Runs only after every Visible value is set, so anything reacting to the event sees
			// the finished toolbar.
			FireEnabledButtonsChanged ();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Runs whether or not disposing is true, so base cleanup happens even from a
			// finalizer-style call.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopeViewChartPannel));
			this.SuspendLayout();
			// 
			// ScopeViewChartXYPannel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "ScopeViewChartPannel";
			this.Size = new System.Drawing.Size(771, 227);
			this.toolStripTimes.ResumeLayout(false);
			this.toolStripTimes.PerformLayout();
			this.toolStripOps.ResumeLayout(false);
			this.toolStripOps.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
