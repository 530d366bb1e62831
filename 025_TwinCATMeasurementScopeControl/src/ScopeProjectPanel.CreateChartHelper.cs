/*
 * Extension helpers on ChartControl create a chart for the requested graphic library. GDI and
 * DirectX use their own factories, and every other library value gets an HMI chart. A DirectX
 * chart that fails to construct, or whose canvas reports no DirectX adapter, is passed to the
 * error handler and replaced by a GDI chart.
 */
using System;
using System.Xml.Serialization;
using TwinCAT.Scope2.Charting.ChartingBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static TwinCAT.Measurement.Scope.Control.CreateChartHelper;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// The windows forms panel for a TwinCAT.Measurement.Scope.API.Model.ScopeProject.
    /// </summary>
    public partial class ScopeProjectPanel : ScopeProjectBasePanel
    {
    }

    internal static class CreateChartHelper {


        /// <summary>
        /// Returns the same instance that has just been appended to the control's Charts.
        /// </summary>
        internal static Scope2.Charting.ChartingBase.Chart AddChart(this ChartControl chartControl, GraphicLibrary graphicLibrary, Action<Exception> DxErrorHandler, Action<Exception> DxMemoryError = null) {

            var chart = CreateChart(chartControl, graphicLibrary, DxErrorHandler, DxMemoryError);
            chartControl.Charts.Add(chart);
            return chart;
            
        }

        internal static Scope2.Charting.ChartingBase.Chart CreateChart(this ChartControl chartControl, GraphicLibrary graphicLibrary, Action<Exception> DxErrorHandler, Action<Exception> DxMemoryError = null) {

            Scope2.Charting.ChartingBase.Chart result = null;
            if(graphicLibrary == GraphicLibrary.GDI) {

                result = CreateGDIChart(chartControl);
            }
            else if(graphicLibrary == GraphicLibrary.DirectX) {

                result = CreateDirectXChart(chartControl, DxErrorHandler, DxMemoryError);
                // A null result means DirectX failed and the error has already gone to
                // DxErrorHandler, so GDI is used in its place.
                if (result == null) {

                    result = CreateGDIChart(chartControl);
                }
            }
            else {
                result = CreateHMIChart(chartControl);
            }
            return result;

        }
        static Scope2.Charting.ChartingBase.Chart CreateGDIChart(ChartControl chartControl) {

            return new Scope2.Charting.ChartingBase.Chart(chartControl, Scope2.Charting.ChartControlLib_GDI.ChartFactory.Instance);
        }
        static Scope2.Charting.ChartingBase.Chart CreateDirectXChart(ChartControl chartControl, Action<Exception> ErrorHandler, Action<Exception> DxMemoryError) {

            try {
                var chart = new Scope2.Charting.ChartingBase.Chart(chartControl, Scope2.Charting.ChartControlLib_DX.ChartFactory.Instance, DxMemoryError);
                // A chart can construct yet have no DirectX adapter. It is disposed and turned
                // into an exception, so it takes the same catch path as a constructor failure.
                if ((chart.Canvas as Scope2.Charting.ChartControlLib_DX.DxChartCanvas)?.NoDirectXAdapter == true) {

                    chart.Dispose();
                    throw new ApplicationException("DX-device could not be instantiated. Turn on Chart-Tracing for mor information.");
                }
                return chart;
            }
            catch (Exception ex) {
                // With a null handler, the failure is silent and only the null return signals it.
                ErrorHandler?.Invoke(ex);
                return null;
            }
        }
        static Scope2.Charting.ChartingBase.Chart CreateHMIChart(ChartControl chartControl) { 

            return new Scope2.Charting.ChartControlLib_HMI.HMIChart(chartControl, Scope2.Charting.ChartControlLib_HMI.ChartFactory.Instance);
        }
    }
}
