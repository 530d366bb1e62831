/*
 * Shows a chart as a wizard list entry named after the chart, with an icon chosen by the chart's
 * concrete type.
 */
using WizardBaseNS = TwinCAT.Measurement.WizardBase;
using ModelNS = TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Export
{
   public class ChartScrollData : WizardBaseNS.ScrollData<ModelNS.Chart>
   {
      public ChartScrollData(ModelNS.Chart data) : base(data)
      {
      }

      #region properties ------------------------------------------------------
      public override string IconName
      {
         get
         {
            // Types are tested in this order and the first match wins; array bar charts and bar
            // charts share one icon, and any other chart type yields null.
            if (this.Data is ModelNS.YTChart)
            {
               return "ChartYTPicture";
            }
            else if (this.Data is ModelNS.XYChart)
            {
               return "ChartXYPicture";
            }
            else if (this.Data is ModelNS.ArrayBarChart)
            {
               return "ChartBarPicture";
            }
            else if (this.Data is ModelNS.DigitalChart)
            {
               return "ChartDigitalPicture";
            }
            else if (this.Data is ModelNS.BarChart)
            {
               return "ChartBarPicture";
            }
            else if (this.Data is ModelNS.XYZChart)
            {
               return "ChartXYZPicture";
            }
            return null;
         }
      }

      public override string Text
      {
         get
         {
            return this.Data.Name;
         }
      }
      #endregion
   }
}
