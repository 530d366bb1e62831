using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// The symbols of the selected extension as a tree list, with a name filter; dragging the
    /// selection hands its export description (SymbolExportInfoProvider) to the drop target.
    /// </summary>
    public partial class SymbolTreeListUC : UserControl
    {
        private readonly int _baseColumns;
        private Point _dragStart;

        public SymbolTreeListUC()
        {
            InitializeComponent();
            // Counted after InitializeComponent, so it holds only the columns declared with the
            // list; AdditionalColumns strips back to this count.
            _baseColumns = ((GridView)SymbolTLV.View).Columns.Count;
        }

        public ITargetBrowserExtension Extension { get; set; }

        public string TargetInfo { get; set; }

        internal List<RecordVM> SelectedRecords { get; set; } = new List<RecordVM>();

        /// <summary>
        /// The extension's columns, shown after the list's own.
        /// </summary>
        public List<GridViewColumn> AdditionalColumns
        {
            set
            {
                var columns = ((GridView)SymbolTLV.View).Columns;
                // Removing from the end down to the base count drops the previous extension's
                // columns and keeps the list's own; a null value leaves only those.
                while (columns.Count > _baseColumns)
                    columns.RemoveAt(columns.Count - 1);
                foreach (GridViewColumn column in value ?? new List<GridViewColumn>())
                    columns.Add(column);
            }
        }

        /// <summary>
        /// The export description (XML) of the selected symbols and records.
        /// </summary>
        internal string ExportSelection()
        {
            return new SymbolExportInfoProvider(Extension).ExportInfo(TargetInfo, SelectedRecords, SymbolTLV.SelectedSymbols.ToArray());
        }

        private void tbFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SymbolTLV.Filter = tbFilter.Text;
        }

        private void SymbolTLV_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // GetPosition(null) is used here and in PreviewMouseMove, so the difference is the
            // distance moved since the press.
            _dragStart = e.GetPosition(null);
        }

        private void SymbolTLV_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(null) - _dragStart;
            // A drag starts only with the left button held, an extension set, a selection, and a
            // move reaching the system drag distance on either axis. For example, a move of (3, 1)
            // against minimums of 4 returns.
            if (e.LeftButton != MouseButtonState.Pressed || Extension == null || SymbolTLV.SelectedItems.Count == 0
                || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
                return;
            try
            {
                string info = ExportSelection();
                // Extensions reporting IsVsContext are dragged through DragDropVS2010; all others
                // go through WPF DragDrop.
                var vsExtension = Extension as ITargetBrowserExtensionVs;
                if (vsExtension != null && vsExtension.IsVsContext)
                    new DragDropVS2010().DoDragDrop(SymbolTLV, info, DragDropEffects.Copy);
                else
                    DragDrop.DoDragDrop(SymbolTLV, info, DragDropEffects.Copy);
            }
            catch (Exception ex)
            {
                // Export or drag failures are shown in lblMessage instead of leaving the mouse
                // handler.
                lblMessage.Content = ex.Message;
                lblMessage.Visibility = Visibility.Visible;
            }
        }
    }
}
