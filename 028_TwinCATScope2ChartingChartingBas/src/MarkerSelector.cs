using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Borderless popup listing the markers of a crowded header group; a double click on a row
    /// lays renameBox over it to rename the marker.
    /// </summary>
    public class MarkerSelector : Form
    {
        internal MeasListBox markerCollector;
        internal TextBox renameBox;

        public MarkerSelector()
        {
            markerCollector = new MeasListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false };
            renameBox = new TextBox { Visible = false };
            new TextBoxCmHandler(renameBox);
            renameBox.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                    renameBox.Visible = false;
            };
            renameBox.LostFocus += delegate { renameBox.Visible = false; };
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            Text = string.Empty;
            Controls.Add(renameBox);
            Controls.Add(markerCollector);
            renameBox.BringToFront();
        }
    }
}
