using System.Windows.Forms;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /**
     * MeasListBoxItem interface
     * defines a method for drawing a line inside a listbox
     **/
    internal interface IMeasListBoxItem
    {
        /// <summary>
        /// Called from a ListBox DrawItem handler; e supplies the Graphics object and the bounds to
        /// draw into.
        /// </summary>
        void drawItem(DrawItemEventArgs e);
    }
}
