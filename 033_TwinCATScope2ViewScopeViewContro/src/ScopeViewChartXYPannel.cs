/*
 * Provides the toolbar panel for an XY chart by reusing the base chart panel's toolbar controls
 * and showing only the XY pan and zoom modes. The constructor runs designer setup and then hides
 * the plain pan and zoom buttons. Each later mask change runs OnEnabledButtonsChanged, which sets
 * every toolbar item's visibility from the EnabledButtons bit mask and the parent chart's master
 * state, then raises the change notification. Dispose releases the designer container before the
 * base panel disposes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	[Serializable]
	internal class ScopeViewChartXYPannel : ScopeViewChartPannel
	{
		/// <summary>
		/// Designer container released in Dispose; the null check there skips disposal when it was
		/// never assigned.
		/// </summary>
		private System.ComponentModel.IContainer components;

		internal ScopeViewChartXYPannel(ScopeViewControlChart parentChart)
			: base(parentChart)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Hidden right after InitializeComponent so the panel starts in XY-only mode before
            // any mask change; OnEnabledButtonsChanged hides them again on each recompute.
            panModeButton.Visible =false;
            zoomModeButton.Visible =false;
		}

		protected internal override void OnEnabledButtonsChanged ()
		{
			// Each test masks EnabledButtons with one flag and compares the result to that flag,
			// so it is true only when all of the flag's bits are set. The time, scroll and
			// position controls also require ParentChart.IsMaster: a mask holding RunButton on a
			// non-master chart still leaves the start button hidden.
			startDisplayButton.Visible	= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.RunButton) == (int)Communications.ButtonsEnabled.RunButton) && ParentChart.IsMaster;
			stopDisplayButton.Visible	= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.PauseButton) == (int)Communications.ButtonsEnabled.PauseButton) && ParentChart.IsMaster;
			toolStripSeparator1.Visible	= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.Splitter1) == (int)Communications.ButtonsEnabled.Splitter1) && ParentChart.IsMaster;
			displayWidthTextBox.Visible = (((int)EnabledButtons & (int)Communications.ButtonsEnabled.DisplaywidthTextBox) == (int)Communications.ButtonsEnabled.DisplaywidthTextBox) && ParentChart.IsMaster;
			toolStripSeparator2.Visible = (((int)EnabledButtons & (int)Communications.ButtonsEnabled.Splitter2) == (int)Communications.ButtonsEnabled.Splitter2) && ParentChart.IsMaster;
			scrollBigLeftButton.Visible = (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ScrollBackBig) == (int)Communications.ButtonsEnabled.ScrollBackBig) && ParentChart.IsMaster;
			ScrollSmallLeftButton.Visible = (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ScrollBackSmall) == (int)Communications.ButtonsEnabled.ScrollBackSmall) && ParentChart.IsMaster;
			scrollSmallRightButton.Visible = (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ScrollForwardSmall) == (int)Communications.ButtonsEnabled.ScrollForwardSmall) && ParentChart.IsMaster;
			scrollBigRightButton.Visible= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ScrollForwardBig) == (int)Communications.ButtonsEnabled.ScrollForwardBig) && ParentChart.IsMaster;
			toolStripSeparator3.Visible	= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.Splitter3) == (int)Communications.ButtonsEnabled.Splitter3) && ParentChart.IsMaster;
			GoToTextBox.Visible			= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.PositionTextBox) == (int)Communications.ButtonsEnabled.PositionTextBox) && ParentChart.IsMaster;
			toolStripSeparator4.Visible	= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.Splitter4) == (int)Communications.ButtonsEnabled.Splitter4) && ParentChart.IsMaster;
			// Undo, redo and their separator stay hidden in this panel whatever the mask holds.
			undoButton.Visible			= false;
			redoButton.Visible			= false;
			toolStripSeparator5.Visible	= false;

			panModeButton.Visible					= false;
			// XY pan, XY zoom, rescale and overview depend only on the mask, so they also appear
			// on non-master charts; zoom-max-out additionally needs the master chart.
			panModeXYButton.Visible					= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.PanXYButton) == (int)Communications.ButtonsEnabled.PanXYButton);
			zoomModeButton.Visible					= false;
			zoomModeXYButton.Visible				= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ZoomXYButton) == (int)Communications.ButtonsEnabled.ZoomXYButton);
			toolStripButtonRescale.Visible			= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.UnzoomButton) == (int)Communications.ButtonsEnabled.UnzoomButton);
			toolStripButton_ZoomMaxOut.Visible		= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.ZoomOutMaxButton) == (int)Communications.ButtonsEnabled.ZoomOutMaxButton) && ParentChart.IsMaster;
			toolStripButtonOverview.Visible			= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.OverviewButton) == (int)Communications.ButtonsEnabled.OverviewButton);
			// Inverted master condition: this separator and the master label appear only on
			// non-master charts.
			toolStripSeparator12.Visible			= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.Splitter6) == (int)Communications.ButtonsEnabled.Splitter6) && !ParentChart.IsMaster;
			lMaster.Visible							= (((int)EnabledButtons & (int)Communications.ButtonsEnabled.MasterLabel) == (int)Communications.ButtonsEnabled.MasterLabel) && !ParentChart.IsMaster;
			yPanModeButton.Visible					= false;
			yZoomModeButton.Visible					= false;
			// Raised after every visibility assignment so listeners see the final toolbar state.
			FireEnabledButtonsChanged ();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, when disposing is
			// true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base call comes last so this class's container is released before the base
			// panel's own cleanup.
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
