/*
 * Hosts an overview chart of the scope inside a WPF user control and relays the chart's rectangle
 * to and from other listeners. The chart is created in the constructor but placed into
 * overViewHost only when that host loads, filling it. A finished pan of the chart's rectangle is
 * re-raised as RectangleResized. ResizeRectangle moves the rectangle to given start and end times,
 * and channel list changes are passed straight to the chart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaktionslogik für TimeSelectorV.xaml
    /// </summary>
    public partial class TimeSelectorV : UserControl
    {
        private ScopeViewChartDynamicOverview overview;

        internal event EventHandler<OverViewRectangleChangedEventArgs> RectangleResized;

        private ScopeViewControl scope;
        
        public TimeSelectorV(ScopeViewControl scope)
        {
            InitializeComponent();
            this.scope = scope;
            this.overview = new ScopeViewChartDynamicOverview(scope);
            overview.RectanglePanningFinished += OnOverviewRectangleResized;
        }

        public void SelectedChannelsChanged(object sender, TwinCAT.Scope2.Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            this.overview.ChannelsChanged(e);
        }
        
        private void overViewHost_Loaded(object sender, RoutedEventArgs e)
        {
            this.overview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.overViewHost.Child = overview;
        }


        internal void OnOverviewRectangleResized(object sender, OverViewRectangleChangedEventArgs e)
        {
            if (this.RectangleResized != null)
                this.RectangleResized(sender, e);
        }

        internal void ResizeRectangle(object sender, OverViewRectangleChangedEventArgs e)
        {
            this.overview.SetRectangle(e.RectangleStart,e.RectangleEnd);
        }
    }
}
