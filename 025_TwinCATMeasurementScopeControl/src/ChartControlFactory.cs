/*
 * Picks the presenter that draws a chart model by testing the chart's runtime type against a fixed
 * chain of model types, building it with the graphics library and memory-error callback.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    public static class ChartControlFactory
    {
        public static ChartControlBase GetChartControl(API.Model.Chart chart, TwinCAT.Scope2.Communications.GraphicLibrary GraphicLib
#pragma warning disable IDE0060 // 删除未使用的参数
            ,
            System.Action<System.Exception> DXMemoryError = null
#pragma warning restore IDE0060 // 删除未使用的参数
            )
        {
            // Stays null when no branch matches, including for a null chart, since every is test
            // is false for null.
            ChartControlBase cControlBase = null;

            // Tests run in this order and the first match wins, so a chart matching several types
            // gets the earlier presenter.
            if (chart is API.Model.YTChart)
            {
                cControlBase = new Presenter.ChartPresenter_YT(GraphicLib, DXMemoryError);
            }
            else if (chart is API.Model.ArrayBarChart)
            {
                cControlBase = new Presenter.ChartPresenter_ArrayBar(GraphicLib, DXMemoryError);
            }
            else if (chart is API.Model.XYChart)
            {
                cControlBase = new Presenter.ChartPresenter_XY(GraphicLib, DXMemoryError);
            }
            else if (chart is API.Model.DigitalChart)
            {
                // Built without the graphics library or callback, as is the XYZ presenter.
                cControlBase = new Presenter.ChartPresenter_Digital();
            }

            else if (chart is API.Model.BarChart)
            {
                cControlBase = new Presenter.ChartPresenter_SingleBar(GraphicLib, DXMemoryError);
            }
            else if (chart is TwinCAT.Analytics.DataScout.YIFusionChart)
            {
                cControlBase = new Presenter.ChartPresenter_YIFusion(GraphicLib, DXMemoryError);
            }
            else if (chart is API.Model.XYZChart)
            {
                cControlBase = new Presenter.ChartPresenter_XYZ();
            }


            return cControlBase;
        }
    }
}
