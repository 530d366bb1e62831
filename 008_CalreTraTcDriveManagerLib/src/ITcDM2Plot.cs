using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Provides an interface to a TwinCAT DM2 Scope
    /// </summary>
    public interface ITcDM2Plot
    {
        /// <summary>
        /// The chart control object
        /// </summary>
        /// <param name="DpiAwareness"></param>
        /// <returns></returns>
        object GetChartControl(int DpiAwareness);

        /// <summary>
        /// Set the axis label of chart x axis
        /// </summary>
        /// <param name="name"></param>
        /// <param name="symbol"></param>
        /// <param name="unit"></param>
        /// <param name="chartNr"></param>
        /// <param name="nAxisId"></param>
        void SetXLabel(string name, string symbol = "", string unit = "", int chartNr = 0, int nAxisId = 0);

        /// <summary>
        /// Set the axis label of chart y axis
        /// </summary>
        /// <param name="name"></param>
        /// <param name="symbol"></param>
        /// <param name="unit"></param>
        /// <param name="chartNr"></param>
        /// <param name="secondLine"></param>
        /// <param name="nAxisId"></param>
        void SetYLabel(string name, string symbol = "", string unit = "", int chartNr = 0, bool secondLine = false, int nAxisId = 0);

        /// <summary>
        /// Set the axis label color of the label
        /// </summary>
        /// <param name="labelColorValue"></param>
        void SetLabelColor(int labelColorValue);

        /// <summary>
        /// Enable/disable tooltip of selected chart
        /// </summary>
        /// <param name="active"></param>
        /// <param name="chartNr"></param>
        void SetChartTooltip(bool active = true, int chartNr = 0);

        /// <summary>
        /// Return a list of properties for the scope linelegends
        /// </summary>
        /// <returns></returns>
        List<TcDM2PlotLegend> GetLegends();

        /// <summary>
        /// Plots a line in a scope chart.
        /// </summary>
        /// <param name="x">Values for x axis.</param>
        /// <param name="y">Values for y axis.</param>
        /// <param name="lineStyle">Line style for plot</param>
        /// <param name="hold">The hold.</param>
        /// <param name="chartNr">The chart nr.</param>
        /// <param name="axDescr">The ax descr.</param>
        /// <param name="nAxisId">X axis</param>
        void PlotLine(Vector x, Vector y, TcDM2ScopeGraphLineStyle lineStyle, bool hold = true, int chartNr = 0,
            string axDescr = "", int nAxisId = 0);

        /// <summary>
        /// Plots a line in a scope chart.
        /// </summary>
        /// <param name="x">Values for x axis.</param>
        /// <param name="y">Values for y axis.</param>
        /// <param name="lineColorValue">Color for plot</param>
        /// <param name="dashsytle">Line dashstyle.</param>
        /// <param name="linewidth">The linewidth.</param>
        /// <param name="hold">The hold.</param>
        /// <param name="chartNr">The chart nr.</param>
        /// <param name="axDescr">The ax descr.</param>
        /// <param name="nAxisId">The ax id.</param>
        void PlotLine(Vector x, Vector y, int lineColorValue, TcDM2ScopeDashStyle dashsytle = TcDM2ScopeDashStyle.Solid,
            float linewidth = 1, bool hold = true, int chartNr = 0, string axDescr = "", int nAxisId = 0);

        /// <summary>
        /// Plots as marker in a scope chart.
        /// </summary>
        /// <param name="x">Values for x axis.</param>
        /// <param name="y">Values for y axis.</param>
        /// <param name="markColorValue">Color int value for mark plot</param>
        /// <param name="marksize">The marksize.</param>
        /// <param name="hold">TRUE to hold the axes; FALSE to clear the existing axes.</param>
        /// <param name="chartNr">The nr of the chrt.</param>
        /// <param name="axDescr">The design of the axes.</param>
        /// <param name="nAxisId">The linewidth.</param>
        void PlotMark(Vector x, Vector y, int markColorValue, float marksize = 1,
            bool hold = true, int chartNr = 0, string axDescr = "", int nAxisId = 0);

        /// <summary>
        /// reset DM2 scopeview
        /// </summary>
        void ResetAllCharts();

        /// <summary>
        /// Releases underlying chart and all resources
        /// </summary>
        void Dispose();

    }
}
