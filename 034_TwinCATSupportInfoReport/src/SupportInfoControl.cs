/*
 * Switches a WPF control between a side-by-side and a stacked layout of its two child grids,
 * infoGrid and GridControl, whenever its size changes.
 */
using System.Windows;
using System.Windows.Controls;
using TwinCAT.SupportInfoReport.Definition;

namespace TwinCAT.SupportInfoReport {
    /// <summary>
    /// Interaction logic for SupporInfoControl.xaml
    /// </summary>
    public partial class SupportInfoControl : UserControl {

        /// <summary>
        /// Constructor of the SupportInfo Report Window.
        /// </summary>
        public SupportInfoControl() {
            // The XAML content is loaded through CustomComponentInitializer, passing the generated
            // _contentLoaded flag by reference.
            CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "");
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Side-by-side only when width is at least height and at least 1200: 1400x800 gives
            // two columns with the left capped at 800; 1000x800 or 1300x1400 falls through to the
            // stacked layout.
            if (e.NewSize.Height / e.NewSize.Width <= 1) {
                if (e.NewSize.Width >= 1200) {
                    this.MinHeight = 415;
                    mainGrid.RowDefinitions.Clear();
                    mainGrid.ColumnDefinitions.Clear();
                    mainGrid.RowDefinitions.Add(new RowDefinition());
                    ColumnDefinition rec = new ColumnDefinition();
                    rec.MaxWidth = 800;
                    mainGrid.ColumnDefinitions.Add(rec);
                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    Grid.SetRow(infoGrid, 0);
                    Grid.SetRow(GridControl, 0);
                    Grid.SetColumn(infoGrid, 0);
                    Grid.SetColumn(GridControl, 1);

                    return;
                }
            }
            // Stacked layout: a fixed 350-high top row for infoGrid and GridControl below it, with
            // a larger minimum height.
            this.MinHeight = 650;
            mainGrid.RowDefinitions.Clear();
            mainGrid.ColumnDefinitions.Clear();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            RowDefinition rw = new RowDefinition();
            rw.MaxHeight = 350;
            rw.MinHeight = 350;
            mainGrid.RowDefinitions.Add(rw);
            mainGrid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(infoGrid, 0);
            Grid.SetRow(GridControl, 1);
            Grid.SetColumn(infoGrid, 0);
            Grid.SetColumn(GridControl, 0);

        }

    }
}
