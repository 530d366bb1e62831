using System;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase.Helper;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class ChartScrollControl : UserControl
    {		
        #region Components

        private System.ComponentModel.IContainer components;
        private ChartControl chartControl;
        #endregion

        #region Constructor

        public ChartScrollControl()
        {
            InitializeComponent();
            chartControl.PreferredSizeChanged += ChartScrollControl_SizeChanged;
        }

        #endregion

        public bool ZoomModeKeyPressed { get { return ControlExtension.ZoomModeKeyPressed(ModifierKeys); } }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // we want Mousewheel zoom for the chart control, but propagate the delta to the parent even if we have no scrollbar that can handle it,
            // for zoom mode we handle it here by not calling the base anymore
            if (!ZoomModeKeyPressed)
                base.OnMouseWheel(e);
        }

        #region Properties

        public ChartControl ChartControl { get { return chartControl; } }
        #endregion

        private void ChartScrollControl_SizeChanged(object sender, EventArgs e)
        {
            ChartControl.Size = CalculateChartControlSize();
            ChartControl.DefaultMouseWheelZoom = !HorizontalScroll.Visible && !VerticalScroll.Visible;
        }

        private Size CalculateChartControlSize()
        {
            if (Size.Width >= ChartControl.MinimumSize.Width && Size.Height >= ChartControl.MinimumSize.Height)
            {
                HorizontalScroll.Visible = false;
                VerticalScroll.Visible = false;
                return Size;
            }
            if (Size.Width - SystemInformation.VerticalScrollBarWidth  >= ChartControl.MinimumSize.Width)
            {
                HorizontalScroll.Visible = false;
                VerticalScroll.Visible = true;
                return new Size(Size.Width - SystemInformation.VerticalScrollBarWidth , ChartControl.MinimumSize.Height);
            }
            if (Size.Height - SystemInformation.HorizontalScrollBarHeight >= ChartControl.MinimumSize.Height)
            {
                HorizontalScroll.Visible = true;
                VerticalScroll.Visible = false;
                return new Size(ChartControl.MinimumSize.Width, Size.Height - SystemInformation.HorizontalScrollBarHeight);
            }
            HorizontalScroll.Visible = true;
            VerticalScroll.Visible = true;
            return ChartControl.MinimumSize;
        }

        #region Disposing
        /// <summary> 
        /// Bereinigen der verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Designer-generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            chartControl = new ChartControl();
            SuspendLayout();

            chartControl.AlignChartCanvas = CanvasAlignment.NoAlignment;
            chartControl.AllowDrop = true;
            chartControl.AutoRefresh = true;
            chartControl.AutoRefreshMarkerPos = false;
            chartControl.BackColor = Color.Red;
            chartControl.GradientBackground = false;
            chartControl.GradientBackgroundValue = 0.85F;
            chartControl.LayoutCharts = ChartControl.ChartLayout.Horizontal;
            chartControl.LayoutSuspended = false;
            chartControl.Location = new Point(0, 0);
            chartControl.Name = "chartControl";
            chartControl.ResizeableCharts = false;
            chartControl.TabIndex = 0;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            Controls.Add(chartControl);
            Name = "ChartScrollControl";
            Size = new Size(458, 367);
            SizeChanged += ChartScrollControl_SizeChanged;
            ResumeLayout(false);
        }
        #endregion

    }
}
