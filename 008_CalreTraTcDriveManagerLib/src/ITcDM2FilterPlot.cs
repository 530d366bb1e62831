using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Provides an interface to the Filter designer bode control
    /// </summary>
    public interface ITcDM2FilterPlot
    {
        /// <summary>
        /// the exposed Bode TcScopeGraphCtrl  control
        /// </summary>
        object FilterDesignerPlotCtrl { get; }

        /// <summary>
        /// Makes Filterchart to visible or hidden
        /// </summary>
        /// <param name="visible"></param>
        void SetFilterSetsVisible(bool visible);

       /// <summary>
        /// add or update selected filters to Filter Bodeplot for visualization
       /// </summary>
        /// <param name="filterName">the name of the set of filter</param>
        /// <param name="doubleCoeffArray">the array of coeefficients of filter transfer function</param>
        /// <param name="lineColorValue">the color of the graph</param> 
        /// <param name="visible">visibility of the set of filter</param>
        void UpdateFilterSet(string filterName, double[] doubleCoeffArray, int lineColorValue, bool visible);

        /// <summary>
        /// Refresh filter plot after updateing new filter set
        /// </summary>
        void RefreshPlot();

        /// <summary>
        /// Return a list of properties for the bode plot linelegends
        /// </summary>
        /// <returns></returns>
        List<TcDM2PlotLegend> GetLegends();

        /// <summary>
        /// Releases underlying chart and all resources
        /// </summary>
        void Dispose();
    }
}
