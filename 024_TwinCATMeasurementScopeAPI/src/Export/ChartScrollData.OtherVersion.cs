/*
 * Wraps a chart as a scroll item named after the chart, with an icon picked from the chart's
 * concrete type.
 */
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class ChartScrollData : ScrollData<Chart>
    {
        public ChartScrollData(Chart data) :
            base(data)
        {

        }

        public override string IconName
        {
            get
            {
                // The first matching type test wins. Bar and array bar charts share one picture,
                // and any other chart type yields a null icon name.
                if(Data is YTChart)
                    return "ChartYTPicture";
                if(Data is XYChart)
                    return "ChartXYPicture";
                if(Data is ArrayBarChart)
                    return "ChartBarPicture";
                if(Data is DigitalChart)
                    return "ChartDigitalPicture";
                if(Data is BarChart)
                    return "ChartBarPicture";
                return null;
            }
        }

        public override string Text
        {
            get
            {
                return Data.Name;
            }
        }
    }
}
