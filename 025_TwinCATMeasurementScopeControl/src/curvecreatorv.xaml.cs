/*
 * Shows the chart panel of a CurveCreatorVM inside ChartHost and follows that view model through
 * data context changes. Handlers move from the old view model to the new one, a ChartPanelChanged
 * event swaps the hosted panel, and a ShowSampleTimeSelection event opens a modal
 * EditChannelStretchV dialog over the containing window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    ///  CurveCreator - Control
    /// </summary>
    public partial class CurveCreatorV : UserControl
    {
        #region Constructor

        /// <summary>
        /// CurveCreatorView
        /// </summary>
        public CurveCreatorV()
        {
            InitializeComponent();
            return;
        }

        #endregion
    }

    public partial class CurveCreatorV : UserControl
    {
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dataContextOld = e.OldValue as CurveCreatorVM;
            if (dataContextOld != null)
            {
                dataContextOld.ChartPanelChanged -= VM_ChartPanelChanged;
                dataContextOld.ShowSampleTimeSelection -= ChartCurveCreatorVM_ShowSampleTimeSelection;
                // Emptying the host detaches the old panel, so a context that is not a
                // CurveCreatorVM leaves ChartHost empty.
                this.ChartHost.Child = null;
            }

            var dataContextNew = e.NewValue as CurveCreatorVM;
            if (dataContextNew != null)
            {
                dataContextNew.ChartPanelChanged += VM_ChartPanelChanged;
                this.ChartHost.Child = dataContextNew.ChartPanel;
                dataContextNew.ShowSampleTimeSelection += ChartCurveCreatorVM_ShowSampleTimeSelection;
            }
            return;
        }

        private void ChartCurveCreatorVM_ShowSampleTimeSelection(object sender, EditChannelStretchEventArgs e)
        {
            var cecsv = new EditChannelStretchV(e.EditChannelStretchVM);
            // ShowDialog blocks until the dialog closes, and its edits reach the caller through
            // the view model passed in the event args.
            cecsv.Owner = Window.GetWindow(this);
            cecsv.ShowDialog();
            return;
        }

        private void VM_ChartPanelChanged(object sender, EventArgs e)
        {
            // A sender that is not a CurveCreatorVM is ignored and the current panel stays.
            var vmCurveCreator = sender as CurveCreatorVM;
            if (vmCurveCreator != null)
            {
                this.ChartHost.Child = vmCurveCreator.ChartPanel;
            }
            return;
        }
    }
}
