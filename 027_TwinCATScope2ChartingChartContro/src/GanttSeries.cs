/*
 * Declares a series type that adds no behaviour of its own: it passes the parent canvas to
 * ExtendedLineSeries, so it draws exactly as that base class does.
 */
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    #region GanttSeries class
    internal class GanttSeries : ExtendedLineSeries
    {
        //--------------------------------------
        // Constructor
        //--------------------------------------
        #region Constructors
        internal GanttSeries(global::TwinCAT.Scope2.Charting.ChartingBase.ChartCanvasBase parent)
            : base(parent)
        {
        }
        #endregion
    }
    #endregion
}
